/*
 * Writes part records as indented XML, gzip-compressed into memory and then written to the target
 * file in one final write, so the file is only created once the whole document has been built. The
 * full writer can instead split a record set between two narrower writers, which between them
 * cover the full writer's attributes. The same code also extracts zip archives, loads part-number
 * mappings into SharedResources.PartNoRemapping and marks the selected mapping per series, and
 * reads symbol updates. The writers share the instance field output and the mapping reader shares
 * input, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Collections.Concurrent;

namespace FTLib
{
	public partial class XMLInOut
	{
		/// <summary>
		/// With save_lang_common_data false, every attribute of each record goes into one file.
		/// With it true, the record is split: _f48ab_ writes everything except article_designation,
		/// other_info and quantity_unit, and _f48ac_ writes only the part number and those three.
		/// </summary>
		public bool _f48a8_(List<DkiDbStruct> _f1860_, string _f48a3_, string filename, bool save_lang_common_data = false)
		{
			if (save_lang_common_data)
			{
				// The second file is only produced for names holding "_DE.", e.g. "parts_DE.xml"
				// also yields "parts_xx.xml"; its success is not checked, and only the second
				// write's result is returned.
				if (filename.Contains("_DE."))
					_f48ab_(_f1860_, _f48a3_, filename.Replace("_DE.", "_xx."));
				return _f48ac_(_f1860_, _f48a3_, filename);
			}
			bool zip = true;
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
			try
			{
				// GZipStream is created with leaveOpen true, so closing it later finishes the
				// compressed data without disposing memoryStream, whose buffer is still needed.
				MemoryStream memoryStream = null;
				GZipStream gZipStream = null;
				if (filename != null)
				{
					if (zip)
					{
						memoryStream = new MemoryStream();
						gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true);
					}

					if (zip)
					{
						// output is an instance field, not a local; a second writer call on the
						// same instance would replace it mid-document.
						output = XmlWriter.Create(gZipStream, xmlWriterSettings);
					}
					else
					{
						output = XmlWriter.Create(filename, xmlWriterSettings);
					}
					output.WriteStartDocument();

					WriteStartElem(_f468f_);

					// A null list still yields a document with an empty root element and returns
					// true, but without the header attributes.
					if (_f1860_ != null)
					{

						if (program_name != null) WriteStringAttribute(_f4596_, program_name);
						if (file_version != null) WriteStringAttribute(_f4597_, file_version);
						// Only values of four or more characters are written; "1.0" would be
						// dropped, "1.00" kept.
						if (_f48a3_ != null && _f48a3_.Length >= 4)
							WriteStringAttribute(_f4598_, _f48a3_);

						WriteDatabaseID(filename);

						// Each attribute is emitted only when it differs from its default
						// (list_price -1, packaging_unit 1, zero or empty values), so a reader
						// must treat absent attributes as those defaults. All attributes come
						// before any child element because XmlWriter rejects attributes once
						// element content has started.
						foreach (DkiDbStruct entry in _f1860_)
						{
							WriteStartElem(_f468d_);
							WriteStringAttribute(_f45fc_, entry.partno);
							if (entry.sym != null && entry.sym.Length > 0)
								WriteStringAttribute(_f45fd_, entry.sym);
							if (entry.list_price != -1)
								XMLWriteAttribute(_f468c_, entry.list_price);
							if (entry._f489c_)
								XMLWriteAttribute(_f46e5_, entry._f489c_);
							if (entry._f4884_ != 0)
								XMLWriteAttribute(_f4693_, entry._f4884_);
							if (entry._f4887_ != 0)
								XMLWriteAttribute(_f4694_, entry._f4887_);
							if (entry._f4888_ != 0)
								XMLWriteAttribute(_f4695_, entry._f4888_);
							if (entry._f4889_ != 0)
								XMLWriteAttribute(_f4696_, entry._f4889_);
							if (entry._f4886_ != null && entry._f4886_.Length > 0)
								WriteStringAttribute(_f4697_, entry._f4886_);
							if (entry._f488a_ != null && entry._f488a_.Length > 0)
								WriteStringAttribute(_f4698_, entry._f488a_);

							if (entry.type != null && entry.type.Length > 0)
								WriteStringAttribute(_f4576_, entry.type);
							if (entry.ident1 != null && entry.ident1.Length > 0)
								WriteStringAttribute(_f45cf_, entry.ident1);
							if (entry.packaging_unit != 1)
								XMLWriteAttribute(_f468e_, entry.packaging_unit);

							if (entry.article_designation != null && entry.article_designation.Length > 0)
								WriteStringAttribute(_f45fe_, entry.article_designation);
							if (entry.other_info != null && entry.other_info.Length > 0)
								WriteStringAttribute(_f4612_, entry.other_info);

							// A null value also differs from "STK" and reaches XMLWriteAttribute.
							if (entry.quantity_unit != "STK")
								WriteStringAttribute(_f4685_, entry.quantity_unit);

							if (!string.IsNullOrEmpty(entry.image))
								WriteStringAttribute(_f46a6_, entry.image);

							// Written only when false; an absent attribute therefore means true.
							if (!entry._f1e91_)
								XMLWriteAttribute(_f4621_, entry._f1e91_);

							// The list is written only when it holds more than one value or a
							// single non-zero value. A list with exactly one zero, or an empty
							// list, is left out.
							if (entry.subset_ids != null && (entry.subset_ids.Count > 1 || entry.subset_ids.Count == 1 && entry.subset_ids[0] != 0))
							{
								// The ids are joined with semicolons, e.g. [3, 7] becomes "3;7"
								// and [5] becomes "5", while [0] or an empty list writes nothing.
								string[] strs = new string[entry.subset_ids.Count];
								int i = 0;
								foreach (int val in entry.subset_ids)
									strs[i++] = val.ToString();
								WriteStringAttribute(_f4622_, string.Join(";", strs));
							}

							if (!string.IsNullOrEmpty(entry.accessory_part_nos))
								WriteStringAttribute(_f46d4_, entry.accessory_part_nos);

							// Only the first two strings of each array are written; arrays with
							// fewer than two are skipped. An exception from one pair is swallowed
							// so the remaining pairs are still attempted.
							if (entry._f1e99_ != null && entry._f1e99_.Count > 0)
							{
								WriteStartElem(_f45df_);
								foreach (string[] vals in entry._f1e99_)
									try
									{
										if (vals != null && vals.Length > 1)
										{
											WriteStartElem(_f45de_);
											WriteStringAttribute(_f45ee_, vals[0]);
											WriteStringAttribute(_f45e0_, vals[1]);
											output.WriteEndElement();
										}
									}
									catch { }
								output.WriteEndElement();
							}

							// Adjusters without a value in _f4875_ are skipped entirely. Each
							// child reuses the element name _f45fc_, and ident2 uses a literal
							// attribute name.
							if (entry._f16f7_ != null && entry._f16f7_.Count > 0)
							{
								WriteStartElem(_f46d9_);
								foreach (DkiDbStruct._c274_ adjuster in entry._f16f7_)
									try
									{
										if (!string.IsNullOrEmpty(adjuster._f4875_))
										{
											WriteStartElem(_f45fc_);
											if (!string.IsNullOrEmpty(adjuster._f4874_))
												WriteStringAttribute(_f46da_, adjuster._f4874_);
											WriteStringAttribute(_f46db_, adjuster._f4875_);
											if (!string.IsNullOrEmpty(adjuster.ident1))
												WriteStringAttribute(_f45cf_, adjuster.ident1);
											if (!string.IsNullOrEmpty(adjuster.ident2))
												WriteStringAttribute("ident2", adjuster.ident2);
											output.WriteEndElement();
										}
									}
									catch { }
								output.WriteEndElement();
							}
							// Closes the record element, after its attribute and child content.
							output.WriteEndElement();
						}
					}
					output.WriteEndElement();

					output.WriteEndDocument();
					output.Flush();
					// Closing the XmlWriter pushes its buffered text into the gzip stream; the
					// gzip stream must be closed next so its final block is written before
					// memoryStream.Length is read.
					output.Close();
					if (zip)
					{
						gZipStream.Close();

						// GetBuffer can return more bytes than were written, so Length bounds the
						// write. File.Create replaces any existing file, and WriteThrough asks the
						// OS to write through its cache.
						FileStream fileStream = File.Create(filename, (int)memoryStream.Length, FileOptions.WriteThrough);
						fileStream.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
						fileStream.Flush();
						fileStream.Close();
					}
					return true;
				}
			}
			catch
			{
				// Any exception while building or writing reports false; a failure before
				// File.Create leaves an existing file untouched.
				return false;
			}
			// Reached only when filename is null.
			return false;
		}

		/// <summary>
		/// Same layout and rules as the full writer, but leaves out article_designation, other_info
		/// and quantity_unit.
		/// </summary>
		public bool _f48ab_(List<DkiDbStruct> _f1860_, string _f48a3_, string filename)
		{
			bool zip = true;
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
			try
			{
				MemoryStream memoryStream = null;
				GZipStream gZipStream = null;
				if (filename != null)
				{
					if (zip)
					{
						memoryStream = new MemoryStream();
						gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true);
					}

					if (zip)
					{
						output = XmlWriter.Create(gZipStream, xmlWriterSettings);
					}
					else
					{
						output = XmlWriter.Create(filename, xmlWriterSettings);
					}
					output.WriteStartDocument();

					WriteStartElem(_f468f_);

					if (_f1860_ != null)
					{

						if (program_name != null) WriteStringAttribute(_f4596_, program_name);
						if (file_version != null) WriteStringAttribute(_f4597_, file_version);
						if (_f48a3_ != null && _f48a3_.Length >= 4)
							WriteStringAttribute(_f4598_, _f48a3_);

						WriteDatabaseID(filename);

						foreach (DkiDbStruct entry in _f1860_)
						{
							WriteStartElem(_f468d_);
							WriteStringAttribute(_f45fc_, entry.partno);
							if (entry.sym != null && entry.sym.Length > 0)
								WriteStringAttribute(_f45fd_, entry.sym);
							if (entry.list_price != -1)
								XMLWriteAttribute(_f468c_, entry.list_price);
							if (entry._f489c_)
								XMLWriteAttribute(_f46e5_, entry._f489c_);
							if (entry._f4884_ != 0)
								XMLWriteAttribute(_f4693_, entry._f4884_);
							if (entry._f4887_ != 0)
								XMLWriteAttribute(_f4694_, entry._f4887_);
							if (entry._f4888_ != 0)
								XMLWriteAttribute(_f4695_, entry._f4888_);
							if (entry._f4889_ != 0)
								XMLWriteAttribute(_f4696_, entry._f4889_);
							if (entry._f4886_ != null && entry._f4886_.Length > 0)
								WriteStringAttribute(_f4697_, entry._f4886_);
							if (entry._f488a_ != null && entry._f488a_.Length > 0)
								WriteStringAttribute(_f4698_, entry._f488a_);

							if (entry.type != null && entry.type.Length > 0)
								WriteStringAttribute(_f4576_, entry.type);
							if (entry.ident1 != null && entry.ident1.Length > 0)
								WriteStringAttribute(_f45cf_, entry.ident1);
							if (entry.packaging_unit != 1)
								XMLWriteAttribute(_f468e_, entry.packaging_unit);

							if (!string.IsNullOrEmpty(entry.image))
								WriteStringAttribute(_f46a6_, entry.image);

							if (!entry._f1e91_)
								XMLWriteAttribute(_f4621_, entry._f1e91_);

							if (entry.subset_ids != null && (entry.subset_ids.Count > 1 || entry.subset_ids.Count == 1 && entry.subset_ids[0] != 0))
							{
								string[] strs = new string[entry.subset_ids.Count];
								int i = 0;
								foreach (int val in entry.subset_ids)
									strs[i++] = val.ToString();
								WriteStringAttribute(_f4622_, string.Join(";", strs));
							}

							if (!string.IsNullOrEmpty(entry.accessory_part_nos))
								WriteStringAttribute(_f46d4_, entry.accessory_part_nos);

							if (entry._f1e99_ != null && entry._f1e99_.Count > 0)
							{
								WriteStartElem(_f45df_);
								foreach (string[] vals in entry._f1e99_)
									try
									{
										if (vals != null && vals.Length > 1)
										{
											WriteStartElem(_f45de_);
											WriteStringAttribute(_f45ee_, vals[0]);
											WriteStringAttribute(_f45e0_, vals[1]);
											output.WriteEndElement();
										}
									}
									catch { }
								output.WriteEndElement();
							}

							if (entry._f16f7_ != null && entry._f16f7_.Count > 0)
							{
								WriteStartElem(_f46d9_);
								foreach (DkiDbStruct._c274_ adjuster in entry._f16f7_)
									try
									{
										if (!string.IsNullOrEmpty(adjuster._f4875_))
										{
											WriteStartElem(_f45fc_);
											if (!string.IsNullOrEmpty(adjuster._f4874_))
												WriteStringAttribute(_f46da_, adjuster._f4874_);
											WriteStringAttribute(_f46db_, adjuster._f4875_);
											if (!string.IsNullOrEmpty(adjuster.ident1))
												WriteStringAttribute(_f45cf_, adjuster.ident1);
											if (!string.IsNullOrEmpty(adjuster.ident2))
												WriteStringAttribute("ident2", adjuster.ident2);
											output.WriteEndElement();
										}
									}
									catch { }
								output.WriteEndElement();
							}
							output.WriteEndElement();
						}
					}
					output.WriteEndElement();

					output.WriteEndDocument();
					output.Flush();
					output.Close();
					if (zip)
					{
						gZipStream.Close();

						FileStream fileStream = File.Create(filename, (int)memoryStream.Length, FileOptions.WriteThrough);
						fileStream.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
						fileStream.Flush();
						fileStream.Close();
					}
					return true;
				}
			}
			catch
			{
				return false;
			}
			return false;
		}
		/// <summary>
		/// Writes only partno, article_designation, other_info and quantity_unit per record; each
		/// record element has no children.
		/// </summary>
		public bool _f48ac_(List<DkiDbStruct> _f1860_, string _f48a3_, string filename)
		{
			bool zip = true;
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
			try
			{
				MemoryStream memoryStream = null;
				GZipStream gZipStream = null;
				if (filename != null)
				{
					if (zip)
					{
						memoryStream = new MemoryStream();
						gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true);
					}

					if (zip)
					{
						output = XmlWriter.Create(gZipStream, xmlWriterSettings);
					}
					else
					{
						output = XmlWriter.Create(filename, xmlWriterSettings);
					}
					output.WriteStartDocument();

					WriteStartElem(_f468f_);

					if (_f1860_ != null)
					{

						if (program_name != null) WriteStringAttribute(_f4596_, program_name);
						if (file_version != null) WriteStringAttribute(_f4597_, file_version);
						if (_f48a3_ != null && _f48a3_.Length >= 4)
							WriteStringAttribute(_f4598_, _f48a3_);

						WriteDatabaseID(filename);

						foreach (DkiDbStruct entry in _f1860_)
						{
							WriteStartElem(_f468d_);
							WriteStringAttribute(_f45fc_, entry.partno);
							if (entry.article_designation != null && entry.article_designation.Length > 0)
								WriteStringAttribute(_f45fe_, entry.article_designation);
							if (entry.other_info != null && entry.other_info.Length > 0)
								WriteStringAttribute(_f4612_, entry.other_info);

							// A null quantity unit also differs from "STK" and is passed on to
							// WriteStringAttribute.
							if (entry.quantity_unit != "STK")
								WriteStringAttribute(_f4685_, entry.quantity_unit);
							output.WriteEndElement();
						}
					}
					output.WriteEndElement();

					output.WriteEndDocument();
					output.Flush();
					output.Close();
					if (zip)
					{
						gZipStream.Close();

						FileStream fileStream = File.Create(filename, (int)memoryStream.Length, FileOptions.WriteThrough);
						fileStream.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
						fileStream.Flush();
						fileStream.Close();
					}
					return true;
				}
			}
			catch
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// Extracts the archive into a folder named after it, e.g. "parts.zip" into folder_path
		/// "out" gives "out/parts", and returns that path only if files landed directly in it.
		/// </summary>
		public string _f48ad_(string zip_file, string folder_path)
		{
			try
			{
				string dir_name = Path.Combine(folder_path, Path.GetFileNameWithoutExtension(zip_file));
				try
				{
					// ExtractToDirectory throws if a file to extract already exists in the target;
					// that and any other error give null, and whatever was extracted is left on
					// disk.
					ZipFile.ExtractToDirectory(zip_file, dir_name);
					// An archive holding only subdirectories returns null even though extraction
					// succeeded.
					if (Directory.GetFiles(dir_name).Length > 0)
						return dir_name;
				}
				catch
				{
				}
			}
			catch
			{
			}
			return null;
		}
		/// <summary>
		/// Returns false for a null file or when OpenInput fails; otherwise the old remapping is
		/// cleared before parsing, so a load replaces rather than merges, and a parse error leaves
		/// the map partly filled.
		/// </summary>
		public bool _f48ae_(string file, bool clear_all)
		{
			try
			{
				if (file == null)
					return false;
				if (OpenInput(file))
				{
					SharedResources.PartNoRemapping.Clear();
					return _f48ae_();
				}
			}
			catch
			{
			}
			return false;
		}
		/// <summary>
		/// Scans top-level elements for X_PART_NUMBER_MAPPING, skipping all others, and stops at
		/// the first end tag met at that level.
		/// </summary>
		private bool _f48ae_()
		{
			bool copied_ok = true;
			try
			{
				while (input.Read())
				{
					if (input.NodeType == XmlNodeType.Element)
					{
						if (input.Name == "X_PART_NUMBER_MAPPING")
						{
							if (!input.IsEmptyElement)
							{
								SharedResources.PartNoMapping series = null;

								string str1 = null, str2 = null, str3 = null;
								bool designation_is_fixed = false, global_obj = false;
								// Defaults used when the child element is missing or empty: object
								// id "1", parent id "0", sort order "90", empty domain.
								string object_id = "1", parent_id = "0", sortorder = "90", domain = "";
								while (input.Read())
								{
									if (input.NodeType == XmlNodeType.Element)
									{
										if (input.Name == "PART_NUMBER_")
										{
											if (!input.IsEmptyElement)
												str1 = input.ReadString();
										}
										else
										if (input.Name == "SYMBOL_NAME_")
										{
											if (!input.IsEmptyElement)
												str2 = input.ReadString();
										}
										else
										if (input.Name == "DESIGNATION_")
										{
											if (!input.IsEmptyElement)
												str3 = input.ReadString();
										}
										else
										if (input.Name == "IS_FIX_DESIGNATION_")
										{
											if (!input.IsEmptyElement)
												designation_is_fixed = (input.ReadString() == "1");
										}
										else
										if (input.Name == "OBJECT_ID_")
										{
											if (!input.IsEmptyElement)
												object_id = input.ReadString();
										}
										else
										if (input.Name == "PARENT_ID_")
										{
											if (!input.IsEmptyElement)
												parent_id = input.ReadString();
										}
										else
										if (input.Name == "SORTORDER_")
										{
											if (!input.IsEmptyElement)
												sortorder = input.ReadString();
										}
										else
										if (input.Name == "DOMAIN_")
										{
											if (!input.IsEmptyElement)
												domain = input.ReadString();
										}
										else
										if (input.Name == "GLOBAL_OBJECT_")
										{
											if (!input.IsEmptyElement)
												global_obj = (input.ReadString() == "1");
										}
										else
											SkipElement();
									}
									else
									if (input.NodeType == XmlNodeType.EndElement)
									{
										// The first end tag at this level closes the current
										// mapping element.
										break;
									}
								}
								// Mappings without a part number or symbol name are dropped.
								// Repeated part numbers add to the same series, which keeps the
								// symbol name of the first mapping that created it.
								if (!string.IsNullOrEmpty(str1) && !string.IsNullOrEmpty(str2))
								{
									if (SharedResources.PartNoRemapping.ContainsKey(str1))
										series = SharedResources.PartNoRemapping[str1];
									else
									{
										SharedResources.PartNoRemapping[str1] = series = new SharedResources.PartNoMapping(str2);
									}

									// Ids, sort order and domain are upper-cased so later
									// comparisons are not affected by case.
									SharedResources.PartNoMapping.MappingEntry mapping = new SharedResources.PartNoMapping.MappingEntry(str2, str3, designation_is_fixed, object_id.ToUpper(), parent_id.ToUpper(), sortorder.ToUpper(), domain.ToUpper(), global_obj);
									series.AddMapping(mapping);
								}
							}
						}
						else
							SkipElement();
					}
					else
					if (input.NodeType == XmlNodeType.EndElement)
					{
						break;
					}
				}

				// For each series, the first mapping with a positive SortOrder is selected,
				// together with the directly following mappings that share that SortOrder; the
				// walk stops at the first mapping that differs once a selection exists. E.g. sort
				// orders 0, 90, 90, 50 select the two 90 entries; 0 is passed over and 50 ends the
				// walk.
				foreach (SharedResources.PartNoMapping series in SharedResources.PartNoRemapping.Values)
				{
					int selected_sort_order = -1;
					if (series.HasMappings)
						foreach (SharedResources.PartNoMapping.MappingEntry item in series.Mappings)
						{
							if (selected_sort_order < 0 || item.SortOrder == selected_sort_order)
							{
								if (item.SortOrder > 0)
								{
									item.Selected = true;
									selected_sort_order = item.SortOrder;
								}
							}
							else break;
						}
				}
			}
			catch
			{
				copied_ok = false;
			}
			// input is closed and cleared whatever the outcome, so another read needs a fresh
			// OpenInput.
			input.Close();
			input = null;
			return copied_ok;
		}

		/// <summary>
		/// Opens the file read-only while still letting other readers open it, and passes the
		/// stream to XMLReadSymbolSpecs; the stream is disposed once that call returns. A null file
		/// or any exception gives null.
		/// </summary>
		public Dictionary<string, SymbolSpec> XMLReadSymUpdates(String file, Dictionary<string, String> sym_updates, Dictionary<string, Dictionary<string, string>> _f1b69_)
		{
			try
			{
				if (file == null)
					return null;

				using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
					return XMLReadSymbolSpecs(stream, sym_updates, _f1b69_);
			}
			catch
			{
			}
			return null;
		}
	}
}
