/*
 * Reads parts, languages, profiles, texts and display colors out of Access .mdb files through OLE
 * DB, and turns the rows into lists and lookups for the rest of the program. File locations come
 * from values under a machine registry key, and a per-user setting can turn database access off.
 * Every reader goes through the private OpenDatabase, which resolves the path, builds the
 * connection in con and fills the dataSet field that the caller then walks, so each reader must
 * finish with dataSet before its next OpenDatabase call. The connection string and a failure flag
 * are static and shared by all instances: a switch from Jet to ACE stays in force, and once
 * neither provider can list any table, every later open returns false. MakeXmlDb chains many
 * ReadPartColumns calls into one dictionary keyed by part number and sorts the result by part
 * number.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using static FTLib.XMLInOut;
using AppRegistry = FTLib.Win32;

namespace FTLib
{
    /// <summary>
    /// One instance holds one connection and one DataSet at a time. Every reader overwrites both
    /// through OpenDatabase and then reads dataSet at once. No other per-instance state is kept.
    /// </summary>
    public class AdoDb
    {

        // *******************************************************************
        // Constructor

        #region public AdoDb()

        public AdoDb()
        {

        }

        #endregion

        
        // *******************************************************************
        // Basics

        #region private bool OpenDatabase()

	    private static bool lastConnectFailed = false; // previous try to connect was failed

		/// <summary>
		/// Returns the names of the file's user tables, meaning schema rows whose TABLE_TYPE is
		/// exactly "TABLE", which leaves out system tables and views. Any failure, such as a
		/// provider that is not installed or a file it cannot read, is swallowed and gives an empty
		/// list. OpenDatabase treats that empty list as the signal to try the other provider.
		/// </summary>
		private static List<string> GetTableNames(OleDbConnection connection)  // all tables
		{
			List<string> reval = new List<string>();

			try
			{
				// The connection is opened explicitly because the schema query needs an open
				// connection, unlike DataAdapter.Fill, which opens a closed connection by itself.
				connection.Open();
				// grab the schema
				System.Data.DataTable schema = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, null });

				// loop through the schema
				for (int i = 0; i < schema.Rows.Count; i++)
				{
					// check for the TABLE - we don't want to fill this list with a bunch of system tables!
					if (schema.Rows[i]["TABLE_TYPE"].ToString() == "TABLE")
					{
						// add the TABLE to the list.
						reval.Add(schema.Rows[i]["TABLE_NAME"].ToString());
					}
				}
				connection.Close();
			}
			catch
			{
			}

			return reval;

		}


		/// <summary>
		/// Jet 4.0 connection string, used when the process is 32-bit. {0} takes the .mdb path and
		/// {1} the database password, both filled by string.Format in OpenDatabase.
		/// </summary>
		internal const string conString_32 = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Jet OLEDB:Database Password={1}";
        /// <summary>
        /// ACE 12.0 form of the same string. It is used for 64-bit processes, and as the fallback
        /// when Jet reads no tables at all.
        /// </summary>
        internal const string conString_64 = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Jet OLEDB:Database Password={1}";

        /// <summary>
        /// Static and mutable: OpenDatabase can switch it from Jet to ACE. That switch then holds
        /// for every instance for the rest of the process, and nothing in this class switches it
        /// back.
        /// </summary>
        internal static string conString = Environment.Is64BitProcess ? conString_64 : conString_32;
        /// <summary>
        /// A fixed en-US format keeps the parsing of prices and numeric limits independent of the
        /// user's culture. ReadPartColumns first turns a comma into a dot, so "12,5" and "12.5"
        /// both give 12.5.
        /// </summary>
        static NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
        /// <summary>
        /// Connection built by the latest OpenDatabase call. MakeXmlAccessoryDb opens it directly,
        /// while the other readers leave opening to the DataAdapter.
        /// </summary>
        private OleDbConnection con; 
        /// <summary>
        /// Result of the latest successful fill, holding the table named after the db_name
        /// argument. Each filling OpenDatabase replaces it with a new DataSet, so callers must read
        /// it before opening again.
        /// </summary>
        private DataSet dataSet;

        /// <summary>
        /// Machine-wide key whose values give the database folders and files: BinDirectory,
        /// ADOUserTableDirectory, KernelMDB, UserGroupsMDB, UserPartsMDB and UserBasketsMDB.
        /// </summary>
        public const string MachineRegistryPath = @"SOFTWARE\Zallevia\xDKI\App";
        /// <summary>
        /// Per-user settings key. Its DB value can turn all database access off; see OpenDatabase.
        /// </summary>
        public const string UserSettingsRegistryPath = @"Software\ValdeVan\FluidDraw\Settings";

		/// <summary>
		/// Makes a value fit inside a double-quoted Access SQL literal by doubling each double
		/// quote, so a"b becomes a""b. A null value stays null, and callers put the result between
		/// double quotes.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Central open-and-fill step for every reader. It checks the shared failure flag and the
		/// user's DB switch, then resolves the file from a registry folder and builds the
		/// connection. It then either returns at once (return_connection) or fills dataSet with sql
		/// into a table named db_name. With show_error_message false it first lists the tables and
		/// fills only when db_name is among them, which also drives the Jet-to-ACE retry. With true
		/// it fills directly and shows any exception in a message box.
		/// </summary>
		private bool OpenDatabase(string reg_key, string mdbPath, string sql, string db_name, out string resolvedPath, bool show_error_message, bool return_connection)
        {
			// Callers that show resolvedPath see this placeholder when the method leaves before
			// the path is resolved, for example when the failure flag or the DB switch stops it.
			resolvedPath = "?";

			// Once an attempt has ended with no readable tables under either provider, every later
			// call on any instance returns here. It returns without touching the registry or the
			// file.
			if (lastConnectFailed) return false; // previous try to connect was failed

            try
            {
                // When the user settings key is absent, database use stays on.
                RegistryKey userKey = AppRegistry.OpenSubKey(UserSettingsRegistryPath);
                if (userKey != null)
                {
                    bool uses_database = true;
                    // The default is "True" when the DB value is missing. A value that
                    // bool.TryParse cannot read, such as "yes", sets uses_database to false and so
                    // also turns the database off.
                    bool.TryParse((string)userKey.GetValue("DB", uses_database.ToString()), out uses_database);
                    userKey.Close();
                    if (!uses_database)
                    {
                        return false;
                    }
                }

				// With a registry value name, mdbPath is taken as relative to the folder stored
				// under that name. With null, mdbPath is used as given, and a missing machine key
				// also leaves it unchanged.
				if (reg_key != null)
				{
					RegistryKey key = AppRegistry.OpenSubKey(MachineRegistryPath);
					if (key != null)
					{
						// A missing value gives an empty folder, and Path.Combine then returns
						// mdbPath alone, relative to the working directory. If mdbPath is already
						// rooted, Path.Combine returns it unchanged.
						string reg_path = (string)key.GetValue(reg_key, "");
						key.Close();
						mdbPath = Path.Combine(reg_path, mdbPath);
					}
				}

				// From here on, callers see the actual path in resolvedPath, also when the file
				// turns out to be missing.
				resolvedPath = mdbPath;

				// A missing file never reaches the provider loop, so it does not set the failure
				// flag.
				if (File.Exists(mdbPath))
				{
					try
					{
						// The loop tries the current provider first. If no tables can be read it
						// switches once from Jet to ACE and retries. A second miss leaves the loop
						// and marks the connection as failed.
						while (true)
						{
							string con_str = string.Format(conString, mdbPath, 0x293A4.ToString("X"));
							con = new OleDbConnection(con_str + con_str[16]);

							// MakeXmlAccessoryDb asks only for the connection and runs its own
							// reader. No table check or fill is done here, so a provider that
							// cannot read the file is not detected at this point.
							if (return_connection) return true;

							// The table listing is skipped when errors are to be shown. tableNames
							// then stays null, which is why the condition below tests
							// show_error_message first.
							List<string> tableNames = show_error_message ? null : GetTableNames(con);
							if (show_error_message || tableNames.Contains(db_name))
							{
								// Erase any existing data.

								using (OleDbDataAdapter dadapter = new OleDbDataAdapter(sql, con))
								{
									dataSet = new DataSet();
									// Fill opens and closes the connection itself and names the
									// filled table db_name. The readers iterate dataSet.Tables and
									// so see only this table.
									dadapter.Fill(dataSet, db_name);
								}

								return true;
							}
							else
							{
								// Tables were listed, so the provider can read the file, but the
								// wanted table is absent. A retry with the other provider would
								// not change that, so the failure flag is not set.
								if (tableNames.Count > 0) return false; // file opened, table absent
								// Only an empty table list reaches this line. Under Jet, the
								// string switches to ACE and the loop runs again; when ACE is
								// already in use, the loop ends.
								if (conString == conString_32) conString = conString_64; else break;
							}
						}

						// The field is never reset in this class, so from now on the early return
						// at the top stops every call, including calls for other files.
						lastConnectFailed = true; // try to connect failed
						return false;
					}
					catch (Exception ex)
					{
						// Only exceptions from building the connection or from Fill land here.
						// They do not set the failure flag, so the next call tries again.
						if (show_error_message)
						{
							MessageBox.Show("Error: " + ex.Message);
						}
						return false;
					}
				}
				else
				{
					// Missing files found through a registry folder stay silent. Only an explicit,
					// non-empty path is reported, so the null that a failed Get...File lookup
					// returns gives no message.
					if (reg_key == null && !String.IsNullOrEmpty(mdbPath))
					{
						MessageBox.Show("File not found:\n" + mdbPath);
					}
				}
			}
			catch
			{
			}

			// Registry errors and any other exception outside the inner block end here as false,
			// with no message.
			return false;
		}


		/// <summary>
		/// Shorthand that shows errors: it skips the table check, fills directly and reports
		/// exceptions in a message box.
		/// </summary>
		bool OpenDatabase(string reg_key, string mdbPath, string sql, string db_name)
        {
            string resolvedPath;
            return OpenDatabase(reg_key, mdbPath, sql, db_name, out resolvedPath, true, false);
        }

        
        /// <summary>
        /// Shorthand that lets the caller choose between the checked path with provider retry
        /// (false) and the direct fill with messages (true).
        /// </summary>
        bool OpenDatabase(string reg_key, string mdbPath, string sql, string db_name, bool show_error_message)
        {
            string resolvedPath;
            return OpenDatabase(reg_key, mdbPath, sql, db_name, out resolvedPath, show_error_message, false);
        }

		#endregion

		// *******************************************************************
		// Xml db reader

		#region public string ReadDataVersion()

		public string ReadDataVersion() // read data file version
		{
			// Looks for the META row whose trimmed key equals the fixed project key and returns a
			// cleaned version string from its value, or "0".
			try
			{
				// Opened without messages, so a missing META table returns false quietly, and an
				// unreadable file triggers the provider retry.
				if (OpenDatabase("BinDirectory", "data\\tables\\ado\\DKI3RUN_2K.mdb", "SELECT [KEY_], [VALUE_] FROM META", "META", false))
				{
					foreach (System.Data.DataTable table in dataSet.Tables)
					{
						foreach (System.Data.DataRow row in table.Rows)
						{
							// Only the two-column result of the query is used, with the key in
							// column 0 and the value in column 1.
							if (table.Columns.Count == 2)
							{
								if (row[0].ToString().Trim() == "xDKI_DataProject")
								{
									string s = row[1].ToString();
									if (!String.IsNullOrEmpty(s))
									{
										// Cuts any non-digit prefix before the first run of digits
										// followed by an uppercase letter; the rest of the value
										// is kept. Example: "abc123X-7" becomes "123X-7". Without
										// such a run, the value stays as it is.
										s = Regex.Replace(s, @"^\D*(?<v>\d+[A-Z])", "${v}");
										// Results shorter than four characters are skipped and the
										// scan goes on with later rows. With no usable row, the
										// method falls through to "0".
										if (!String.IsNullOrEmpty(s) && s.Length >= 4) return s;
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}

			return "0";
		}

		#endregion


		// *******************************************************************
		// Xml db reader

		#region public LanguageInfo[] ReadLanguages()

		public LanguageInfo[] ReadLanguages()
		{
			try
			{
				List<LanguageInfo> reval = new List<LanguageInfo>();

				// Uses the shorthand that shows errors, so there is no table check. Only rows with
				// INUSE_=1 are read.
				if (OpenDatabase("BinDirectory", "data\\tables\\ado\\DKI3RUN_2K.mdb", "SELECT [LNGID_], [NAMELNG_] FROM X_LANGUAGES WHERE (INUSE_=1)", "X_LANGUAGES"))
				{
					foreach (System.Data.DataTable table in dataSet.Tables)
					{
						foreach (System.Data.DataRow row in table.Rows)
						{
							if (table.Columns.Count == 2)
							{
								LanguageInfo item = new LanguageInfo();
								item.ident = row[0].ToString();
								item.name = row[1].ToString();
								// Rows with an empty id or name are dropped. displayName is left
								// null here, so ToString gives null until a caller sets it.
								if (!String.IsNullOrEmpty(item.ident) && !String.IsNullOrEmpty(item.name)) reval.Add(item);
							}
						}
					}
				}
				else
				{
					// Null, not an empty array, means the database could not be read. MakeXmlDb
					// treats null and empty the same way.
					return null;
				}

				if (reval.Count > 1)
				{
					// Sorted by ident with culture-aware String.Compare; for example, "de" comes
					// before "en".
					reval.Sort(LanguageInfo.Compare);
				}

				return reval.ToArray();

			}
			catch
			{
			}

			return null;
		}

		

		/// <summary>
		/// One language row: ident holds the LNGID_ value used in the text queries, and name holds
		/// NAMELNG_. displayName is only what ToString returns.
		/// </summary>
		public struct LanguageInfo
		{
			public string ident;
			public string name;
			public string displayName;

			public override string ToString()
			{
				return displayName;
			}

			/// <summary>
			/// Orders by ident alone; name and displayName play no part. ReadLanguages passes it as
			/// a Comparison&lt;LanguageInfo&gt;.
			/// </summary>
			static public int Compare(LanguageInfo sx, LanguageInfo sy)
			{
				try
				{
					return String.Compare(sx.ident, sy.ident);
				}
				catch
				{
				}

				try
				{
					return String.Compare(sx.ident, sy.ident);
				}
				catch
				{
				}

				return 0; // Equal
			}
		}


		#endregion

		// *******************************************************************
		// Xml db reader

		#region public int ReadKernelVersion()

		public int ReadKernelVersion()
        {
           
            try
            {
                // Three locations are tried in order, and the first index of zero or more is
                // returned: the file from GetKernelFile, the kernel file under the user table
                // folder, then the one under the bin folder.
                string path_to_kernel_mdb = GetKernelFile();

               
                // With a null registry name, the path is used as it is. If GetKernelFile returned
                // null, OpenDatabase returns false without a message and this call gives -1.
                int index = ReadKernelVersion(null, path_to_kernel_mdb);
                if (index >= 0)
                {
                    return index;
                }

				index = ReadKernelVersion("ADOUserTableDirectory", "ado\\Kernel\\xDKIKernel_2K.mdb");    // check user folder
                if (index >= 0)
                {
                    return index;
                }

                // The last result is returned unchanged, so it is -1 when none of the three files
                // yields a value.
                return ReadKernelVersion("BinDirectory", "data\\tables\\ado\\Kernel\\xDKIKernel_2K.mdb");

            }
            catch
            {
            }

            return -1;
        }


        /// <summary>
        /// Reads the profile ids of the fixed user name in the query, then returns the
        /// sysPartNoSubsetID value of the first of those profiles, in the user's order, whose value
        /// parses as an integer. Both queries use the same file and the error-showing shorthand.
        /// Example: PROFILEIDS_ "P2;P1" with profile rows (P1,"3") and (P2,"x") checks P2 first,
        /// cannot parse "x", then matches P1 and returns 3.
        /// </summary>
        int ReadKernelVersion(string DataPath, string MdbPath)  // returns the kernel version index 0, 1, 2, 3, ... or -1
        {
			try
			{
				// read users info
				if (OpenDatabase(DataPath, MdbPath, "SELECT U_USER.PROFILEIDS_ FROM U_USER WHERE (((U_USER.USERNAME_)=\"shop1\"))", "U_USER"))  // DKI3USER_2K.mdb
				{
						// The enumerator keeps the user query's tables, even though the second
						// OpenDatabase below replaces the dataSet field.
						foreach (System.Data.DataTable table in dataSet.Tables)
					{
						foreach (System.Data.DataRow row in table.Rows)
						{
							if (table.Columns.Count >= 1)
							{

								// The ids are stored as one semicolon-separated string. An empty
								// field gives one empty id, which matches only a profile row whose
								// id is also empty.
								string[] profile_ids = row[0].ToString().Split(';');

								// read profiles info
								if (OpenDatabase(DataPath, MdbPath, "SELECT U_PROFILE.PROFILEID_, U_PROFILE.APROFILEVALUE_ FROM U_PROFILE WHERE (((U_PROFILE.APROFILEKEY_)=\"sysPartNoSubsetID\"))", "U_PROFILE")) // DKIProfiles_2K.mdb
								{
									// The profile query runs once per user row. If a user row
									// finds no matching profile, the loop moves on to the next
									// user row, and -1 is returned in the end.
									foreach (System.Data.DataTable profileTable in dataSet.Tables)
									{
										// Profile ids drive the outer loop, so the user's own
										// order decides which match wins, not the row order of
										// U_PROFILE.
										foreach (string profile_id in profile_ids)
										{
											foreach (System.Data.DataRow profileRow in profileTable.Rows)
											{
												if (profileTable.Columns.Count >= 2)
												{
													string profileId = profileRow[0].ToString();
													string profileValue = profileRow[1].ToString();

													if (profile_id == profileId)
													{
														int subsetId;

														// A non-numeric value is skipped rather than ending
														// the search.
														if (int.TryParse(profileValue, out subsetId))
														{
															return subsetId;
														}
													}
												}
											}
										}
									}
								}
								else
								{
									// A failed profile query ends the search at once with -1.
									return -1;
								}

							}
						}
					}
				}
				else
				{
					return -1;
				}
			}
			catch
			{
			}

			return -1;
        }

		#endregion

        
        // *******************************************************************
        // Xml db reader

        #region public string GetKernelFile()

        public string GetKernelFile()
        {
            // get xDKIKernel_2K.mdb
            RegistryKey key; 
            string ret;

            try
            {
				// First choice: an explicit file path in the KernelMDB value.
				key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    ret = (string)key.GetValue("KernelMDB", "");
                    key.Close();

                    // File.Exists returns false for an empty or null path, so a missing value just
                    // falls through.
                    if (File.Exists(ret))
                    {
                        return ret;
                    }
                }


                // The key is opened again for each step, because each step closes it after reading
                // one value.
                key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    ret = (string)key.GetValue("ADOUserTableDirectory", "");
                    key.Close();

                    // ADOUserTableDirectory may itself name a file. Otherwise it is treated as a
                    // folder, and three nested places are tried, deepest first.
                    if (File.Exists(ret))
                    {
                        return ret;
                    }

					// When the value is empty, Path.Combine returns only the relative part, so
					// these checks run against the working directory.
					if (File.Exists(Path.Combine(ret, "ado\\Kernel\\xDKIKernel_2K.mdb")))
					{
						return Path.Combine(ret, "ado\\Kernel\\xDKIKernel_2K.mdb");
					}

					if (File.Exists(Path.Combine(ret, "Kernel\\xDKIKernel_2K.mdb")))
					{
						return Path.Combine(ret, "Kernel\\xDKIKernel_2K.mdb");
					}

					if (File.Exists(Path.Combine(ret, "xDKIKernel_2K.mdb")))
                    {
                        return Path.Combine(ret, "xDKIKernel_2K.mdb");
                    }
                }

                // Last choice: the install folder, which may again be a file itself or a folder
                // searched from the deepest candidate up to the folder itself.
                key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    string bin_dir = (string)key.GetValue("BinDirectory", "");
                    key.Close();

                    if (File.Exists(bin_dir))
                    {
                        return bin_dir;
                    }

					string table_path = Path.Combine(bin_dir, "data\\tables\\ado\\xDKIKernel_2K.mdb");
                    if (File.Exists(table_path))
                    {
                        return table_path;
                    }

					table_path = Path.Combine(bin_dir, "tables\\ado\\xDKIKernel_2K.mdb");
					if (File.Exists(table_path))
					{
						return table_path;
					}

					table_path = Path.Combine(bin_dir, "ado\\xDKIKernel_2K.mdb");
					if (File.Exists(table_path))
					{
						return table_path;
					}

					table_path = Path.Combine(bin_dir, "xDKIKernel_2K.mdb");
                    if (File.Exists(table_path))
                    {
                        return table_path;
                    }

                }

                
            }
            catch
            {
            }

            // Null when no candidate exists or the registry cannot be read. Callers pass that null
            // on to OpenDatabase, which then returns false without a message.
            return null;
        }



        /// <summary>
        /// Finds the user groups database. It tries the UserGroupsMDB value as a full path, then
        /// BinDirectory as a file, then three places in that folder from deepest to shallowest. It
        /// returns null when none exists, and ReadUserLineColors then returns null.
        /// </summary>
        public string GetUserGroupsFile()
        {
            RegistryKey key;
            string ret;


            try
            {
				key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    ret = (string)key.GetValue("UserGroupsMDB", "");
                    key.Close();
                    if (File.Exists(ret))
                    {
                        return ret;
                    }
                }

				key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    string bin_dir = (string)key.GetValue("BinDirectory", "");
                    key.Close();
                    if (File.Exists(bin_dir))
                    {
                        return bin_dir;
                    }

					string table_path = Path.Combine(bin_dir, "data\\tables\\ado\\DKI3UserGroups_2K.mdb");
                    if (File.Exists(table_path))
                    {
                        return table_path;
                    }

					table_path = Path.Combine(bin_dir, "ado\\DKI3UserGroups_2K.mdb");
					if (File.Exists(table_path))
					{
						return table_path;
					}

                    table_path = Path.Combine(bin_dir, "DKI3UserGroups_2K.mdb");
                    if (File.Exists(table_path))
                    {
                        return table_path;
                    }

                }


            }
            catch
            {
            }

            return null;
        }





        /// <summary>
        /// Finds the user parts database. It tries the UserPartsMDB value, then
        /// ADOUserTableDirectory as a file, then its ADO subfolder, then the folder itself. It
        /// returns null when nothing is found.
        /// </summary>
        public string GetUserPartsFile()
        {
            RegistryKey key;
            string ret;


            try
            {
				key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    ret = (string)key.GetValue("UserPartsMDB", "");
                    key.Close();
                    if (File.Exists(ret))
                    {
                        return ret;
                    }
                }

				key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    string USER_ADO = (string)key.GetValue("ADOUserTableDirectory", "");
                    key.Close();
                    
					if (File.Exists(USER_ADO))
                    {
                        return USER_ADO;
                    }


					// Path.Combine with three parts joins the folder, the ADO subfolder and the
					// file name in one step.
					string table_path = Path.Combine(USER_ADO, "ADO", "DKI3UserParts_2K.mdb");
                    if (File.Exists(table_path))
                    {
                        return table_path;
                    }

					table_path = Path.Combine(USER_ADO, "DKI3UserParts_2K.mdb");
					if (File.Exists(table_path))
					{
						return table_path;
					}
                }


            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same search as GetUserPartsFile, but for the baskets file. When no baskets file exists,
        /// it returns the kernel database under the user folder instead, trying ADO\Kernel before
        /// Kernel.
        /// </summary>
        public string GetUserBasketsFile()
        {
            RegistryKey key;
            string ret;


            try
            {
				key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    ret = (string)key.GetValue("UserBasketsMDB", ""); // obsolete, but works on old configurations
                    key.Close();
                    if (File.Exists(ret))
                    {
                        return ret;
                    }
                }

				key = AppRegistry.OpenSubKey(MachineRegistryPath);
                if (key != null)
                {
                    string USER_ADO = (string)key.GetValue("ADOUserTableDirectory", "");
                    key.Close();

					if (File.Exists(USER_ADO))
                    {
                        return USER_ADO;
                    }

					string table_path = Path.Combine(USER_ADO, "ADO", "DKI3UserBaskets_2K.mdb");
                    if (File.Exists(table_path))
                    {
                        return table_path;
                    }

                    table_path = Path.Combine(USER_ADO, "DKI3UserBaskets_2K.mdb");
                    if (File.Exists(table_path))
                    {
                        return table_path;
                    }

                    table_path = Path.Combine(USER_ADO, "ADO\\Kernel\\xDKIKernel_2K.mdb");
                    if (File.Exists(table_path))
                    {
                        return table_path;
                    }

					table_path = Path.Combine(USER_ADO, "Kernel\\xDKIKernel_2K.mdb");
					if (File.Exists(table_path))
					{
						return table_path;
					}

				}
            }
            catch
            {
            }

            return null;
        }


        #endregion

        
        // *******************************************************************
        // Xml db reader

        #region public List<string> ReadWebshopProperties()

        public List<string> ReadWebshopProperties(string mdbFile)  // Webshop menu item properties for current profile
        {
            try
            {
                List<string> result = new List<string>();

                string resolvedPath;
                // Opened with errors shown, so there is no table check, and "DB" only names the
                // filled table. resolvedPath is kept for the failure message below.
                if (OpenDatabase(null, mdbFile, @"select * from U_WEBSHOP_PROPERTIES", "DB", out resolvedPath, true, false))  // DKIProfile_2K.mdb
                {
                    foreach (System.Data.DataTable table in dataSet.Tables)
                    {
                        ArrayList list = new ArrayList();
                        foreach (System.Data.DataRow row in table.Rows)
                        {
                            if (table.Columns.Count > 0)
                            {
                                String str = "";
                                foreach (System.Data.DataColumn column in table.Columns)
                                {
                                    // Each row becomes one string of all its column values, each
                                    // followed by a tab, so every line ends in a tab and DBNull
                                    // values give empty fields. The whole line then goes through
                                    // FTConvert.stringFromDbf.
                                    str += row[column] + "\t";
                                }
                                result.Add(FTConvert.stringFromDbf(str));    
                            }
                        }
                    }
                }
                else
                {
                    // Unlike most readers, this one reports a failed open to the user, showing the
                    // path OpenDatabase resolved, or "?".
                    MessageBox.Show("Connection failed.\n" + resolvedPath);
                    return null;
                }

                return result;

            }
            catch
            {
            }
            return null;
        }


        #endregion

        
        // *******************************************************************
        // Xml db reader

        #region public List<string> ReadWebshop()

        public List<string> ReadWebshop(string mdbFile)
        {
            try
            {
                List<string> result = new List<string>();

                // Rows come back ordered by EXTERNALPOS_. Entry 0 of the result is a header line
                // of column names, and each later entry is one row.
                if (OpenDatabase(null, mdbFile, @"select * from U_WEBSHOP ORDER BY EXTERNALPOS_", "DB"))  
                {
                    foreach (System.Data.DataTable table in dataSet.Tables)
                    {

                        // The header holds the column names, each followed by a tab, so its fields
                        // line up with the row fields. It is added without stringFromDbf.
                        String str = "";
                        foreach (System.Data.DataColumn column in table.Columns)
                        {
                            str += column.ToString() + "\t";
                        }
                        result.Add(str);

                        foreach (System.Data.DataRow row in table.Rows)
                        {
                            if (table.Columns.Count > 0)
                            {
                                str = "";
                                foreach (System.Data.DataColumn column in table.Columns)
                                {
                                    str += row[column] + "\t";
                                }
                                result.Add(FTConvert.stringFromDbf(str));    
                            }
                        }
                    }
                }
                else
                {
                    // No message here; the caller only sees null.
                    return null;
                }

                return result;

            }
            catch
            {
            }
            return null;
        }


        #endregion

        #region public List<DkiDbStruct._c274_> ReadUserPartNumbers()
        
        /// <summary>
        /// Reads customer part numbers from U_PROKT in the user parts file into _c274_ entries,
        /// copying ID1_ and ID2_ as strings. Returns null when no file is found or it cannot be
        /// opened.
        /// </summary>
        public List<DkiDbStruct._c274_> ReadUserPartNumbers()
        {
            try
            {

                List<DkiDbStruct._c274_> result = new List<DkiDbStruct._c274_>();
                string mdbPath = GetUserPartsFile();

                if (OpenDatabase(null, mdbPath, @"select * from U_PROKT", "U_PROKT"))  
                {
                    foreach (System.Data.DataTable table in dataSet.Tables)
                    {
                        // A table that lacks either key column yields no entries but still counts
                        // as a successful read, so the result is an empty list.
                        if (table.Columns.Contains("PARTNO_") && table.Columns.Contains("CUSTNO_"))
                        {
                            foreach (System.Data.DataRow row in table.Rows)
                            {
                                // Both PARTNO_ and CUSTNO_ must hold strings, so rows with DBNull
                                // in either are skipped.
                                if (table.Columns.Count > 0 && row["PARTNO_"] is string && row["CUSTNO_"] is string)
                                {
                                    DkiDbStruct._c274_ row_elem = new DkiDbStruct._c274_();
                                    row_elem._f4874_ = row["PARTNO_"].ToString();

                                    // Only the customer number goes through
                                    // FTConvert.stringFromDbf; the part number is copied raw.
                                    row_elem._f4875_ = FTConvert.stringFromDbf(row["CUSTNO_"].ToString());
                                    row_elem.ident1 = row["ID1_"].ToString();
                                    row_elem.ident2 = row["ID2_"].ToString();

                                    result.Add(row_elem);
                                }
                            }
                        }
                    }
                }
                else
                {
                    return null;
                }

                return result;
            }
            catch
            {

            }

            return null; // failed
        }

        #endregion

        #region public List<DkiDbStruct> ReadUserLineColors()


        /// <summary>
        /// Builds per-part display entries from two tables of the user groups file. U_PROGS maps a
        /// group text id to a font color and a background color, kept separately for normal and
        /// special groups. U_PROGR gives each part a normal and a special group id, and every part
        /// with at least one real group becomes an entry with the matching colors. lang decides
        /// which row wins when one text id appears more than once.
        /// </summary>
        public List<DkiDbStruct> ReadUserLineColors(string lang)
        {
            try
            {
                string UserGroupsFile = GetUserGroupsFile();
                List<DkiDbStruct> reval = new List<DkiDbStruct>();

                if (OpenDatabase(null, UserGroupsFile, "select * from U_PROGS", "U_PROGS"))  
                {
                    Dictionary<string, Color> normalFontColors = new Dictionary<string, Color>();
                    Dictionary<string, Color> normalBackColors = new Dictionary<string, Color>();
                    Dictionary<string, Color> specialFontColors = new Dictionary<string, Color>();
                    Dictionary<string, Color> specialBackColors = new Dictionary<string, Color>();

                    

                    foreach (System.Data.DataTable table in dataSet.Tables)
                    {
                        // Column that holds the group key: FORMATID_ when the table has it along
                        // with the other three columns, otherwise TEXTID_.
                        string textid = "TEXTID_";

                        if (table.Columns.Contains("GROUPCOLUMN_") && table.Columns.Contains("FORMATID_") && table.Columns.Contains("FONTCOLOR_") && table.Columns.Contains("BACKGROUNDCOLOR_"))
                        {
                            textid = "FORMATID_";
                        }

                        if (table.Columns.Contains("GROUPCOLUMN_") && table.Columns.Contains(textid) && table.Columns.Contains("FONTCOLOR_") && table.Columns.Contains("BACKGROUNDCOLOR_"))
                        {
                            foreach (System.Data.DataRow row in table.Rows)
                            {
                                // All four values must be strings, so rows with DBNull in any of
                                // them are skipped.
                                if (table.Columns.Count > 0 && row[textid] is string && row["GROUPCOLUMN_"] is string && row["FONTCOLOR_"] is string && row["BACKGROUNDCOLOR_"] is string)
                                {
                                    if (row["GROUPCOLUMN_"].ToString() == "GROUPNORMAL_")
                                    {
                                        try
                                        {
                                            string textId = row[textid].ToString();
                                            // The first character of the stored color is dropped
                                            // and "FF" is prefixed for full opacity. Example:
                                            // "#10A0C0" becomes "FF10A0C0", which int.Parse with
                                            // HexNumber reads as the bit pattern 0xFF10A0C0, so
                                            // Color.FromArgb gives alpha 255, red 0x10, green 0xA0
                                            // and blue 0xC0. A bad value makes the row's catch
                                            // skip it.
                                            Color fontColor = Color.FromArgb(int.Parse("FF" + row["FONTCOLOR_"].ToString().Substring(1), System.Globalization.NumberStyles.HexNumber));
                                            Color backColor = Color.FromArgb(int.Parse("FF" + row["BACKGROUNDCOLOR_"].ToString().Substring(1), System.Globalization.NumberStyles.HexNumber));

                                            // The first row for a text id sets its color; a later
                                            // row for the same id replaces it only when its LNGID_
                                            // equals lang. Example: rows (T1, de, red) then (T1,
                                            // en, blue) leave T1 blue for lang "en" and red for
                                            // lang "fr".
                                            if (!normalFontColors.ContainsKey(textId))
                                            {
                                                normalFontColors.Add(textId, fontColor);
                                            }
                                            else
                                            {
                                                if (row["LNGID_"] != null && row["LNGID_"] is string && row["LNGID_"].ToString() == lang)
                                                {
                                                    normalFontColors[textId] = fontColor;
                                                }
                                            }

                                            if (!normalBackColors.ContainsKey(textId))
                                            {
                                                normalBackColors.Add(textId, backColor);
                                            }
                                            else
                                            {
                                                if (row["LNGID_"] != null && row["LNGID_"] is string && row["LNGID_"].ToString() == lang)
                                                {
                                                    normalBackColors[textId] = backColor;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }

                                    }
                                    else if (row["GROUPCOLUMN_"].ToString() == "GROUPSPECIAL_")
                                    {
                                        // Same rules as for the normal group, kept in separate
                                        // dictionaries so one text id can have different normal
                                        // and special colors.
                                        try
                                        {
                                            string textId = row[textid].ToString();
                                            Color fontColor = Color.FromArgb(int.Parse("FF" + row["FONTCOLOR_"].ToString().Substring(1), System.Globalization.NumberStyles.HexNumber));
                                            Color backColor = Color.FromArgb(int.Parse("FF" + row["BACKGROUNDCOLOR_"].ToString().Substring(1), System.Globalization.NumberStyles.HexNumber));

                                            if (!specialFontColors.ContainsKey(textId))
                                            {
                                                specialFontColors.Add(textId, fontColor);
                                            }
                                            else
                                            {
                                                if (row["LNGID_"] != null && row["LNGID_"] is string && row["LNGID_"].ToString() == lang)
                                                {
                                                    specialFontColors[textId] = fontColor;
                                                }
                                            }

                                            if (!specialBackColors.ContainsKey(textId))
                                            {
                                                specialBackColors.Add(textId, backColor);
                                            }
                                            else
                                            {
                                                if (row["LNGID_"] != null && row["LNGID_"] is string && row["LNGID_"].ToString() == lang)
                                                {
                                                    specialBackColors[textId] = backColor;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }

                                    }
                                }
                            }
                        }

                    }

                    
                    // Second query on the same file. The color dictionaries are already built, so
                    // replacing dataSet here loses nothing. If this open fails, the method returns
                    // an empty list rather than null.
                    if (OpenDatabase(null, UserGroupsFile, "select * from U_PROGR", "U_PROGR"))  
                    {
                        foreach (System.Data.DataTable table in dataSet.Tables)
                        {
                            if (table.Columns.Contains("PARTNO_") && table.Columns.Contains("GROUPNORMAL_") && table.Columns.Contains("GROUPSPECIAL_"))
                            {
                                foreach (System.Data.DataRow row in table.Rows)
                                {
                                    if (table.Columns.Count > 0 && row["PARTNO_"] is string && row["GROUPNORMAL_"] is string && row["GROUPSPECIAL_"] is string)
                                    {
                                        string normal_tooltip_text = row["GROUPNORMAL_"].ToString();
                                        string special_tooltip_text = row["GROUPSPECIAL_"].ToString();

                                        // A group value counts only when it is not empty and not
                                        // "-"; parts with neither kind of group are left out.
                                        if ((normal_tooltip_text.Length > 0 && normal_tooltip_text != "-") || (special_tooltip_text.Length > 0 && special_tooltip_text != "-"))
                                        {
                                            DkiDbStruct entry = new DkiDbStruct();
                                            // Colors start transparent and the normal text starts
                                            // empty, so a group id missing from the color tables
                                            // leaves transparent colors instead of failing.
                                            entry._f2dd5_ = entry.bg_color_s = entry.color = entry.color_s = Color.Transparent;
                                            entry._f48a1_ = "";
                                            entry.partno = row["PARTNO_"].ToString();

                                            if (normal_tooltip_text.Length > 0 && normal_tooltip_text != "-")
                                            {
                                                try
                                                {
                                                    // The normal group id itself is stored and also used
                                                    // as the key into the normal color dictionaries,
                                                    // where it is matched against the TEXTID_ or
                                                    // FORMATID_ values read above.
                                                    entry._f48a1_ = normal_tooltip_text;

                                                    if (normalFontColors.ContainsKey(normal_tooltip_text))
                                                    {
                                                        entry.color = normalFontColors[normal_tooltip_text];
                                                    }

                                                    if (normalBackColors.ContainsKey(normal_tooltip_text))
                                                    {
                                                        entry._f2dd5_ = normalBackColors[normal_tooltip_text];
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }


                                            if (special_tooltip_text.Length > 0 && special_tooltip_text != "-")
                                            {
                                                try
                                                {
                                                    // info_id_s is set only when a special group exists;
                                                    // otherwise it keeps the value a new DkiDbStruct
                                                    // starts with.
                                                    entry.info_id_s = special_tooltip_text;

                                                    if (specialFontColors.ContainsKey(special_tooltip_text))
                                                    {
                                                        entry.color_s = specialFontColors[special_tooltip_text];
                                                    }

                                                    if (specialBackColors.ContainsKey(special_tooltip_text))
                                                    {
                                                        entry.bg_color_s = specialBackColors[special_tooltip_text];
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }

                                            reval.Add(entry);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                else
                {
                    return null;
                }

                return reval;

            }
            catch
            {
            }
            return null;
        }

        #endregion


        // *******************************************************************
        // private

        #region public int ReadPartColumns()

        public int ReadPartColumns(Dictionary<string, DkiDbStruct> DkiList, string sql, string mdbPath, string db_name, int[] col_index)
        {
            // Merges one query result into DkiList, keyed by part number. col_index maps each
            // result column to a field code: column i of a row goes to code col_index[i]. Code 0
            // is the part number, which picks or creates the item, and codes 1 to 18 each write
            // one field; columns beyond col_index are ignored. col_index must begin with 0 so that
            // item is set before the other columns are written. Returns the dictionary size after
            // the merge, or 0 on an exception.
            try
            {
                // The file is looked up under BinDirectory with errors shown, so there is no table
                // check; db_name only names the filled table.
                if (OpenDatabase("BinDirectory", mdbPath, sql, db_name )) // w/o checking
                {
                    foreach (System.Data.DataTable table in dataSet.Tables)
                    {
                        // item carries over from column to column within a row, and each row's
                        // column 0 sets it anew.
                        DkiDbStruct item = null;

                        foreach (System.Data.DataRow row in table.Rows)
                        {
                            int i = 0;
                            foreach (System.Data.DataColumn column in table.Columns)
                            {
                                if (i >= col_index.Length) break;   // more columns than indexes

                                int col = col_index[i++];
                                string value = row[column].ToString();

                                if (col == 0)
                                {
                                    // A part already in the dictionary is updated, so several
                                    // queries and several rows feed one item, and for scalar
                                    // fields the last row wins.
                                    if (DkiList.ContainsKey(value))
                                    {
                                        item = DkiList[value];
                                    }
                                    else
                                    {
                                        // New items are set up by Init and get _f489d_ = 1 before
                                        // the part number is stored.
                                        item = new DkiDbStruct();

                                        item.Init();

                                        item._f489d_ = 1;  // part no
                                        item.partno = value;
                                        DkiList.Add(value, item);
                                    }
                                }
                                else if (col == 1)
                                {
                                    item.sym = value;
                                }
                                else if (col == 2)
                                {
                                    item.type = value;
                                }
                                else if (col == 3)
                                {
                                    // Unparseable text falls back to a fixed value: packaging unit
                                    // 1, list price -1, and 0 for the other numbers. Example:
                                    // "1.234,5" becomes "1.234.5", fails to parse and takes the
                                    // fallback.
                                    try { item.packaging_unit = double.Parse(value.Replace(',', '.'), numberFormat); }
                                    catch { item.packaging_unit = 1; }
                                }
                                else if (col == 4)
                                {
                                    try { item.list_price = double.Parse(value.Replace(',', '.'), numberFormat); }
                                    catch { item.list_price = -1; }
                                }
                                else if (col == 5)
                                {
                                    item._f4885_ = value;
                                }
                                else if (col == 6)
                                {
                                    item.article_designation = value;
                                }
                                else if (col == 7)
                                {
                                    item.other_info = value;
                                }
                                else if (col == 8)
                                {
                                    item.quantity_unit = value;
                                }
                                else if (col == 9)
                                {
                                    try { item._f4884_ = double.Parse(value.Replace(',', '.'), numberFormat); }
                                    catch { item._f4884_ = 0; }
                                }
                                else if (col == 10)
                                {
                                    item._f4886_ = value;    // Spannungsbereich
                                }
                                else if (col == 11)
                                {
                                    try { item._f4887_ = double.Parse(value.Replace(',', '.'), numberFormat); }
                                    catch { item._f4887_ = 0; }
                                }
                                else if (col == 12)
                                {
                                    try { item._f4888_ = double.Parse(value.Replace(',', '.'), numberFormat); }
                                    catch { item._f4888_ = 0; }
                                }
                                else if (col == 13)
                                {
                                    try { item._f4889_ = double.Parse(value.Replace(',', '.'), numberFormat); }
                                    catch { item._f4889_ = 0; }
                                }
                                else if (col == 14)
                                {
                                    item._f488a_ = value;
                                }
                                else if (col == 15)
                                {
                                    // Stored as a flag that is true only for that exact code and
                                    // false for any other value, including a later row with
                                    // another code.
                                    item._f1e91_ = (value == "ME_000005");
                                }
                                else if (col == 16)
                                {
                                    try
                                    {
                                        // Subset ids accumulate across rows without duplicates,
                                        // and non-integer values are dropped. Example: rows
                                        // (100,"2"), (100,"5"), (100,"2") give subset_ids [2, 5].
                                        int subset = int.Parse(value);

                                        if (item.subset_ids == null || !item.subset_ids.Contains(subset))
                                        {
                                            if (item.subset_ids == null) item.subset_ids = new List<int>();

                                            item.subset_ids.Add(subset);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                else if (col == 17) // Technologie
                                {
                                    // Only "FACE" sets this flag; other values never clear it.
                                    if (value == "FACE") item._f489c_ = true;   // QP
                                }
                                else if (col == 18) // Image section
                                {
                                    // Stored upper-cased.
                                    item.image = value?.ToUpper();
                                }
                            }
                        }
                    }
                }
                else
                {

                }

                // Counts every part in the dictionary, including parts added by earlier calls. The
                // count is returned even when the open failed.
                return DkiList.Count;

            }
            catch
            {

            }

            return 0; // failed
        }

        #endregion


        #region private TextTranslations ReadProgramText()

        /// <summary>
        /// Translations of one program text id: texts maps a language ident to its text.
        /// </summary>
        public struct TextTranslations
        {
            public string ident;
            public Hashtable texts;
        }


        /// <summary>
        /// Runs one X_PROGRAMSTRINGS query per language for the given text id and stores each
        /// returned text under the language ident. Languages with no row are simply absent from
        /// texts. If a language has two rows, Hashtable.Add throws on the second one, and the
        /// method returns a default TextTranslations with ident and texts both null.
        /// </summary>
        private TextTranslations ReadProgramText(string text, LanguageInfo[] langs)
        {
            try
            {

                TextTranslations result = new TextTranslations();
                result.texts = new Hashtable(langs.Length);
                result.ident = text;

                foreach (LanguageInfo lang in langs)
                {
                    // Both values are escaped with EscapeSql because they sit inside double-quoted
                    // Access literals.
                    string sql = @"SELECT X_PROGRAMSTRINGS.TXT_ FROM X_PROGRAMSTRINGS WHERE (((X_PROGRAMSTRINGS.TEXTID_)=""" + EscapeSql(text) + @""") AND ((X_PROGRAMSTRINGS.LNGID_)=""" + EscapeSql(lang.ident) + @"""))";

					if (OpenDatabase("BinDirectory", "data\\tables\\ado\\DKI3RUN_2K.mdb", sql, "X_PROGRAMSTRINGS"))
                    {
                        foreach (System.Data.DataTable table in dataSet.Tables)
                        {
                            foreach (System.Data.DataRow row in table.Rows)
                            {
                                if (table.Columns.Count == 1)
                                {
                                    result.texts.Add(lang.ident, row[0].ToString());
                                }
                            }
                        }
                    }
                }

                return result;

            }
            catch
            {
            }

            return new TextTranslations(); // failed

        }

        #endregion

		// *******************************************************************
		// Accessory text db reader

		#region public List<DkiDbStruct> MakeXmlAccessoryDb()

		public List<DkiDbStruct> MakeXmlAccessoryDb()
		{
			// Builds one item per main part that lists its accessories. The join pairs each part
			// with every accessory whose interface matches one of the part's interfaces, and rows
			// arrive sorted by main part number.
			try
			{
				string sql = @"SELECT X_PARTS.PARTNO_ AS Hauptkomponente, X_ACCESSORIES2.PARTNO_ AS Zubehoerkomponente FROM X_PARTS, X_ACCESSORIES1, X_ACCESSORIES2 WHERE (((X_PARTS.PARTNO_)=[X_ACCESSORIES1].[PARTNO_]) AND ((X_ACCESSORIES1.INTERFACE_)=[X_ACCESSORIES2].[INTERFACE_])) ORDER BY X_PARTS.PARTNO_ ASC; ";
				// Asks only for the connection, with errors hidden, and then reads the result with
				// a DataReader instead of a DataSet.
				if (OpenDatabase("BinDirectory", "data\\tables\\ado\\DKI3RUN_2K.mdb", sql, "X_PARTS", out _, false, true))
				{
					OleDbCommand cmd = new OleDbCommand(sql, this.con);
					// The connection from OpenDatabase is not open yet; it is opened here and
					// closed after the reader is done.
					con.Open();
					Dictionary<string, DkiDbStruct> new_db = new Dictionary<string, DkiDbStruct>();
					DkiDbStruct item = null;
					OleDbDataReader r = cmd.ExecuteReader();
					List<string> subpartnos = new List<string>();
					Dictionary<string, string> acc_parts = new Dictionary<string, string>();
					while (r.Read())
					{
						string partNo = r[0].ToString();
						string accessoryPartNo = r[1].ToString();
						// Because rows are ordered by part number, repeats of a seen part arrive
						// together and extend the list being collected.
						if (new_db.ContainsKey(partNo))
						{
							item = new_db[partNo];

							subpartnos.Add(accessoryPartNo);
						}
						else
						{
							// A new part number closes the previous item: its accessory list is
							// sorted and joined with ";" into a signature.
							if (item != null && subpartnos.Count > 0)
							{
								item.quantity_unit = "STK";

								subpartnos.Sort();
								string sig = String.Join(";", subpartnos.ToArray());
								// Items that share an identical accessory set point to the first
								// part with that set, marked by a leading "*". Example: part 100
								// with accessories B and A gets "A;B", and part 200 with A and B
								// then gets "*100".
								if (acc_parts.ContainsKey(sig))
								{
									item.accessory_part_nos = "*" + acc_parts[sig];
								}
								else
								{
									item.accessory_part_nos = sig;
									acc_parts.Add(sig, item.partno);
								}
							}
							subpartnos.Clear();

							// Each new item is set up as in ReadPartColumns: Init, then _f489d_ =
							// 1, then the part number.
							item = new DkiDbStruct();

							item.Init();

							item._f489d_ = 1;  // part no
							item.partno = r[0].ToString();

							new_db.Add(item.partno, item);

							subpartnos.Add(accessoryPartNo);
						}
					}
					r.Close();
					con.Close();

					// The last part has no following row to close it, so the same closing step
					// runs once more after the loop.
					if (item != null && subpartnos.Count > 0)
					{
						item.quantity_unit = "STK";

						subpartnos.Sort();
						string sig = String.Join(";", subpartnos.ToArray());
						if (acc_parts.ContainsKey(sig))
						{
							item.accessory_part_nos = "*" + acc_parts[sig];
						}
						else
						{
							item.accessory_part_nos = sig;
							acc_parts.Add(sig, item.partno);
						}
					}

					DkiDbStruct[] items = new DkiDbStruct[new_db.Values.Count];
					new_db.Values.CopyTo(items, 0);
					List<DkiDbStruct> list = new List<DkiDbStruct>(items);
					// Same numeric-first order as MakeXmlDb uses.
					list.Sort(new PartNoComparer());
					return list;
				}

			}
			catch
			{
			}

			return null;
		}

		#endregion

        #region public List<DkiDbStruct> MakeXmlDb()

        /// <summary>
        /// Builds the full parts list for one language by running a series of ReadPartColumns
        /// queries into one dictionary keyed by part number, then sorting it. lang_string must be
        /// one of the in-use language idents, or the result is null. Each query adds fields, and
        /// any query can create a part that earlier queries lacked, for example a part present only
        /// in the price table.
        /// </summary>
        public List<DkiDbStruct> MakeXmlDb(string lang_string, bool readUserPrices)
        {
            try
            {

                // require lang
                bool langFound = false;
                // ReadLanguages returns null on failure, and both null and an empty array end the
                // build.
                LanguageInfo[] langs = ReadLanguages();
                if (langs == null || langs.Length < 1)
                {
                    return null;
                }
                foreach (LanguageInfo s in langs)
                {
                    if (s.ident == lang_string)
                    {
                        langFound = true; 
                        break;
                    }
                }
                if (!langFound)
                {
                    return null;
                }

                Dictionary<string, DkiDbStruct> new_db = new Dictionary<string, DkiDbStruct>();

                string sql = @"SELECT [PARTNO_], [TYPE_], [PACKINGUNIT_] FROM X_PARTS"; 
				// Base rows: part number, type and packing unit.
				int partscount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", "X_PARTS", new int[] {
                    0, // part no
					2, // type
					3, // factor
                });
                // User prices come from a separate file: code 4 is the list price and code 9 fills
                // _f4884_.
                if (readUserPrices)
                {
                    sql = @"SELECT [PARTNO_], [VK_], [XVK_] FROM U_PROPR";
					int pricecount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3UserPrices_2K.mdb", "DKI3UserPrices_2K", new int[] {
                        0, // part no
						4, // price
						9, // xprice
					});
                }

                sql = @"SELECT [X_PARTNOXYNO].[PARTNO_], [X_PARTNOXYNO].[XYNO_] FROM X_PARTNOXYNO WHERE ((([X_PARTNOXYNO].[THEME_])=""SYM""))";
				int symcount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", "SYM", new int[] {
                    0, // part no
                    1, // sym
                });

				// The themes BNN, BTX and ME each join part numbers to product strings in the
				// chosen language. Their texts fill article_designation, other_info and
				// quantity_unit, in that order.
				string theme = "BNN";
                sql = @"SELECT [X_PARTNOXYNO].[PARTNO_], [X_PRODUCTSTRINGS].[TXT_] FROM X_PARTNOXYNO INNER JOIN X_PRODUCTSTRINGS ON [X_PARTNOXYNO].[XYNO_]=[X_PRODUCTSTRINGS].[XYNO_] WHERE ((([X_PARTNOXYNO].[THEME_])=""" + theme + @""") And (([X_PRODUCTSTRINGS].[LNGID_])=""" + EscapeSql(lang_string) + @"""))";
				int bnncount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", theme, new int[] {
                    0, // part no
                    6, // info1
                });

                theme = "BTX";
                sql = @"SELECT [X_PARTNOXYNO].[PARTNO_], [X_PRODUCTSTRINGS].[TXT_] FROM X_PARTNOXYNO INNER JOIN X_PRODUCTSTRINGS ON [X_PARTNOXYNO].[XYNO_]=[X_PRODUCTSTRINGS].[XYNO_] WHERE ((([X_PARTNOXYNO].[THEME_])=""" + theme + @""") And (([X_PRODUCTSTRINGS].[LNGID_])=""" + EscapeSql(lang_string) + @"""))";
				int btxcount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", theme, new int[] {
                    0, // part no
                    7, // info2
                });

                theme = "ME";
                sql = @"SELECT [X_PARTNOXYNO].[PARTNO_], [X_PRODUCTSTRINGS].[TXT_] FROM X_PARTNOXYNO INNER JOIN X_PRODUCTSTRINGS ON [X_PARTNOXYNO].[XYNO_]=[X_PRODUCTSTRINGS].[XYNO_] WHERE ((([X_PARTNOXYNO].[THEME_])=""" + theme + @""") And (([X_PRODUCTSTRINGS].[LNGID_])=""" + EscapeSql(lang_string) + @"""))";
				int mecount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", theme, new int[] {
                    0, // part no
                    8, // info3
                });

                // Finally we need all info3 value ranges (info3 -> values)
                sql = @"SELECT [X_PARTNOXYNO].[PARTNO_], [X_PARTNOXYNO].[XYNO_] FROM X_PARTNOXYNO WHERE ((([X_PARTNOXYNO].[THEME_])=""" + theme + @"""))"; // X_PARTNOXYNO / X_PARTNOVALUES
				// Same theme again, without the language join: each part's ME XYNO_ sets or clears
				// the flag in code 15.
				int mexynocount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", theme, new int[] {
                    0, // part no
                    15, // unit flag
                });

                sql = @"SELECT [PARTNO_], [NAME_], [VALMIN_], [VALMAX_], [STEP_], [UNITID_] FROM X_PARTNOVALUES";
				// The theme string only names the filled table here; the rows come from
				// X_PARTNOVALUES and fill codes 10 to 14. A part with several value rows keeps the
				// values of its last row.
				int valuescount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", theme, new int[] {
                    0, // part no
                    10, // NAME_
					11, // VALMIN_
                    12, // VALMAX_
                    13, // STEP_
                    14, // UNITID_
				});

				sql = @"SELECT [PARTNO_], [SUBSETID_] FROM X_PARTNOSUBSET";
				// Adds every subset id listed for a part, via code 16.
				int subsetcount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", "X_PARTNOSUBSET", new int[] {
					0, // part no
					16, // Subset ID
				});

				// read parts side sketches
				theme = "BTN";
				sql = @"SELECT [X_PARTNOXYNO].[PARTNO_], [X_PARTNOXYNO].[XYNO_] FROM X_PARTNOXYNO WHERE ((([X_PARTNOXYNO].[THEME_])=""" + theme + @"""))";
				// BTN rows set _f489c_ only when XYNO_ is FACE.
				int btncount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", theme, new int[] {
					0, // part no
					17, // BTN XYNO_ (unused)
				});

				// read parts images of symbols and parts (sym-models only)
				theme = "PIC";
				sql = @"SELECT [X_PARTNOXYNO].[PARTNO_], [X_PARTNOXYNO].[XYNO_] FROM X_PARTNOXYNO WHERE ((([X_PARTNOXYNO].[THEME_])=""" + theme + @"""))";
				// PIC rows store their XYNO_ upper-cased in image.
				int piccount = ReadPartColumns(new_db, sql, "data\\tables\\ado\\DKI3RUN_2K.mdb", theme, new int[] {
					0, // part no
					18, // PIC XYNO_
				});

                // The values are copied into an array and a list only so they can be sorted.
                DkiDbStruct[] items = new DkiDbStruct[new_db.Values.Count];
                new_db.Values.CopyTo(items, 0);
				List<DkiDbStruct> list = new List<DkiDbStruct>(items);
                list.Sort(new PartNoComparer());
                return list;

            }
            catch
            {
            }

            return null;
        }


		/// <summary>
		/// Orders parts numerically when both part numbers parse as int, and otherwise by
		/// culture-aware string comparison. Example: "20" and "100" compare as 20 - 100 = -80, so
		/// 20 comes first, while "A1" and "100" fall back to String.Compare.
		/// </summary>
		class PartNoComparer : IComparer<DkiDbStruct>
		{
			public int Compare(DkiDbStruct sx, DkiDbStruct sy)
			{
				try
				{
					int ix = int.Parse(sx.partno);
					int iy = int.Parse(sy.partno);
					return ix - iy;
				}
				catch
				{
				}

				try
				{
					return String.Compare(sx.partno, sy.partno);
				}
				catch
				{
				}

				return 0; // Equal
			}
		}
		#endregion

    }

}
