/*
 * Imports a DXF drawing as a circuit. The file is read as alternating group-code and value lines,
 * and each entity's coordinates, radii, angles, flags and style are collected into scratch arrays.
 * When the next code-0 record arrives, the previous entity is handed to a helper. After the
 * end-of-file record, the collected blocks become the circuit's components. A nested static class
 * wraps a native geometry library, choosing 32- or 64-bit entry points and moving the working
 * directory around native calls, and it triangulates polygons. FileDictionary holds either a
 * WinForms open dialog or a save dialog, picked at construction, and forwards properties and
 * ShowDialog to it.
 */
using FTLib;
using FTLib.OS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
namespace FTLib
{
	public partial class DXF
	{
		/// <summary>
		/// The delegate fields start out bound to the 32-bit imports, and only CallInit rebinds
		/// them to the 64-bit exports. In a 64-bit process, CallInit has to run before CallUpdate,
		/// or update goes to the 32-bit library.
		/// </summary>
		public static class CircuitImportGeom
		{
			[DllImport("FTGeom32.dll", EntryPoint = "init", CallingConvention = CallingConvention.Cdecl)]
			public static extern int init_32(String x);
			/// <summary>
			/// P/Invoke resolves a library on the first call, so routing calls through these
			/// delegates keeps the library of the other bitness from being loaded.
			/// </summary>
			private static init_delegate init = new init_delegate(CircuitImportGeom.init_32);

			[DllImport("FTGeom32.dll", EntryPoint = "update", CallingConvention = CallingConvention.Cdecl)]
			public static extern double update_32(int a);
			private static update_delegate update = new update_delegate(CircuitImportGeom.update_32);

			[DllImport("FTGeom32.dll", EntryPoint = "poly", CallingConvention = CallingConvention.Cdecl)]
			public static extern unsafe int poly_32(double* values, int n, double* output);
			private static unsafe poly_delegate poly = new poly_delegate(CircuitImportGeom.poly_32);


			[DllImport("FTGeom64.dll", EntryPoint = "init", CallingConvention = CallingConvention.Cdecl)]
			public static extern int init_64(String x);
			[DllImport("FTGeom64.dll", EntryPoint = "update", CallingConvention = CallingConvention.Cdecl)]
			public static extern double update_64(int a);
			[DllImport("FTGeom64.dll", EntryPoint = "poly", CallingConvention = CallingConvention.Cdecl)]
			public static extern unsafe int poly_64(double* values, int n, double* output);

			private delegate int init_delegate(string x);
			private delegate double update_delegate(int a);
			private unsafe delegate int poly_delegate(double* values, int n, double* output);

			/// <summary>
			/// The working directory is moved to SharedResources.BinPath for the native call and
			/// then put back, so anything the library resolves relative to the current directory is
			/// found in the bin folder.
			/// </summary>
			public static double CallUpdate(int x)
			{
				string oricwd = System.IO.Directory.GetCurrentDirectory();
				System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);
				double retVal = update(x);
				System.IO.Directory.SetCurrentDirectory(oricwd);
				return retVal;
			}

			/// <summary>
			/// Rebinds all three delegates in a 64-bit process, then calls init and restores the
			/// caller's working directory.
			/// </summary>
			public static unsafe int CallInit(String x)
			{
				if (Environment.Is64BitProcess)
				{
					init = new init_delegate(init_64);
					update = new update_delegate(update_64);
					poly = new poly_delegate(poly_64);
				}
				string oricwd = System.IO.Directory.GetCurrentDirectory();
				// The relative name tests the current working directory and checks for the 32-bit
				// file name even in a 64-bit process. When that file is absent, the executable's
				// folder becomes the working directory for the call.
				if (!System.IO.File.Exists("FTGeom32.dll"))
				{
					//when called from data exchange we do not have a chance to change directory
					System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(Application.ExecutablePath));
				}
				int retval = init(x);
				System.IO.Directory.SetCurrentDirectory(oricwd);
				return retval;
			}

			/// <summary>
			/// Returns null for a null list, fewer than three points, zero area, no triangles, or
			/// any exception. A clockwise list is reversed in place, so the caller's list can come
			/// back reordered.
			/// </summary>
			public static List<PointD[]> CallPoly(List<PointD> points)
			{
				try
				{
					if (points == null || points.Count < 3)
						return null;

					double doubleArea = 0.0;
					for (int i = 0; i < points.Count; i++)
					{
						// Shoelace sum over consecutive pairs, including the closing edge from the
						// last point back to the first. Only the sign and near-zero test below use
						// it.
						int next = (i + 1) % points.Count;
						doubleArea = doubleArea + (points[i].X * points[next].Y - points[next].X * points[i].Y);
					}
					// Worked example: for (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1 and 0,
					// giving a sum of 2, so the order is kept. The same square listed the other
					// way sums to -2 and is reversed, so triangulation always gets
					// counterclockwise input.
					if (FTCompare.IsZero(doubleArea))
						return null;
					if (doubleArea < 0)
						points.Reverse(0, points.Count);

					List<CPoint> list2 = new List<CPoint>();
					for (int i = 0; i < points.Count; i++)
						list2.Add(new CPoint(points[i].X, points[i].Y));
					List<CPoint> list3 = null;
					FTTriangulate.Process(list2, out list3);

					// The triangulator's output is a flat list in which each run of three points
					// forms one triangle. With 6 points this gives 2 triangles, and integer
					// division drops any leftover points.
					int triangleCount = list3.Count / 3;
					if (triangleCount > 0)
					{
						List<PointD[]> triangles = new List<PointD[]>(triangleCount);
						for (int it = 0; it < triangleCount; it++)
						{
							CPoint p1 = list3[it * 3];
							CPoint p2 = list3[it * 3 + 1];
							CPoint p3 = list3[it * 3 + 2];
							PointD[] triangle = new PointD[3];
							triangle[0].X = p1.x();
							triangle[0].Y = p1.y();
							triangle[1].X = p2.x();
							triangle[1].Y = p2.y();
							triangle[2].X = p3.x();
							triangle[2].Y = p3.y();
							triangles.Add(triangle);
						}
						return triangles;
					}
				}
				catch
				{ }
				return null;
			}
		}


		/// <summary>
		/// Uses en-US without user overrides, so '.' is the decimal separator on any machine
		/// locale.
		/// </summary>
		private static NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;

		/// <summary>
		/// One parsed entity, with indexed coordinate, radius and flag arrays taken from the group
		/// codes.
		/// </summary>
		class id_object
		{
			public ObjType obj;
			public int command;

			public int x1, y1;
			public double[] x;
			public double[] y;
			public double[] z;

			public double[] r;
			public double rot;
			public int[] flags;

			public System.Drawing.Color color;
			public string text;
			public string name;
			public string layer;
			public int[] c1;
			public int[] c2;
			public int[] n1;
			public int[] n2;
			// Room reserved for the vertex index records of a polyline (flag 64), set by _f3b4f_.
			public int _f37bc_;
			public LineStyle LineStyle;
			public TextType textstyle;
			public string textsizestr;
			public bool hidden;
		};

		/// <summary>
		/// A named block with a base point, a numeric position and its list of entities. Open seeds
		/// the pending list with an empty-named block at position 0.
		/// </summary>
		class id_block
		{
			public string name;
			public double x;
			public double y;
			public double z;
			public long pos;
			public ArrayList objs = new ArrayList();
		};

		//----------------------------
		// DXF command enumeration
		//----------------------------
		enum ObjType
		{
			/// <summary>
			/// Open starts with OBJ_OTHER, so the first code-0 flush receives this value before any
			/// entity has been read.
			/// </summary>
			OBJ_OTHER = 0,
			OBJ_SECTION,
			OBJ_TEXT,
			OBJ_LINE,
			OBJ_CIRCLE,
			OBJ_ARC,
			OBJ_POLYLINE,
			OBJ_VERTEX,
			OBJ_LWPOLYLINE,
			OBJ_ATTRIB,
			OBJ_SEQEND,
			OBJ_SOLID,
			OBJ_BLOCK,
			OBJ_LAYER,
			OBJ_ENDBLK,
			OBJ_INSERT,
			OBJ_TABLE,
			OBJ_EOF,
			OBJ_ATTDEF,
		};

		enum TextType
		{
			/// <summary>
			/// Open defaults the text style to TEXT_NORMAL until a code-7 record sets it.
			/// </summary>
			TEXT_OTHER = 0,
			TEXT_NORMAL,
			TEXT_BOLD
		};

		//------------------------------
		// Convert string to int
		//------------------------------
		private static int ParseInt(string text)
		{
			// The text is parsed as a double and then truncated toward zero, so "3.9" gives 3 and
			// "-2.5" gives -2. Commas become points, so "1,000" reads as 1.0 and gives 1, not
			// 1000. Any parse failure, including null text, yields 0.
			try
			{
				return (int)double.Parse(text.Replace(',', '.'), numberFormat);
			}
			catch
			{
				return 0;
			}
		}

		//------------------------------
		// Convert string to double
		//------------------------------
		private static double ParseDouble(string text)
		{
			// Uses the same comma handling as ParseInt. A malformed value becomes 0, and a
			// coordinate then becomes just the negative offset.
			try
			{
				return double.Parse(text.Replace(',', '.'), numberFormat);
			}
			catch
			{
				return 0;
			}
		}

		//==============================================================
		// Process file...
		//==============================================================
		public FTCircuit Open(string filename, FTKB Kb, double scale, bool option1, bool option2, bool showHiddenLayers)
		{
			// Returns null for a missing file, a bad first line, an entity the flush helper
			// rejects, or any exception.
			if (!File.Exists(filename))
			{
				return null;
			}

			try
			{
				//-----------------------
				// Save options.
				//-----------------------
				flagB = option1;
				flagC = option2;
				flagD = showHiddenLayers;

				//-----------------------
				// Открыть файл.
				//-----------------------
				System.Text.Encoding encoding = FTConvert.GetEncodingFromLang(SharedResources.language_program, Encoding.Default);
				// The encoding is chosen from the program language, with Encoding.Default as the
				// fallback.
				string[] file_arr = File.ReadAllLines(filename, encoding);

				int header;
				// The first line must be the integer 0 or 999. An empty file throws on index 0
				// here, and the outer catch then returns null.
				if (!int.TryParse(file_arr[0].Trim(), out header) || ((header != 0) && (header != 999)))
					return null;

				bool done = false;
				// Subscripted group codes index these arrays, for example 10 to 15 map to x[0]
				// through x[5].
				double[] x = new double[16];
				double[] y = new double[16];
				double[] angle = new double[16];
				double[] r = new double[16];
				int[] flags = new int[16];
				System.Drawing.Color col = System.Drawing.Color.Black;
				string txt = "";
				string name = "";
				string layer = "";
				string textsizestr = "";
				ObjType obj = ObjType.OBJ_OTHER;
				LineStyle LineStyle = LineStyle.STY_NOLINE;
				TextType textstyle = TextType.TEXT_NORMAL;
				// Per-call state is reset, and the pending list starts with a fresh root block at
				// position 0.
				countB = 0;
				pendingItems = new ArrayList(1000);
				cur_block = new id_block();
				pendingItems.Add(cur_block);
				cur_block.pos = 0;
				int point_index = 0;
				int line_index = 0;

				//-----------------------
				// Read group code / value pairs.
				//-----------------------
				while (!done)
				{
					// Codes sit on even lines and values on the following odd lines. The break
					// fires only when a code line has no value line after it.
					string code_line = file_arr[line_index++];
					if (line_index >= file_arr.Length)
						break;
					string value = file_arr[line_index++].Trim();

					int gcode;
					try
					{
						gcode = int.Parse(code_line.Trim());
					}
					catch
					{
						// A non-numeric code becomes -1, which matches no case, so that pair is
						// ignored.
						gcode = -1;
					}

					switch (gcode)
					{
						case 0:
							// A code-0 record starts a new entity, so the entity built so far is
							// flushed first. If the helper returns false, the whole import is
							// abandoned.
							if (!_f3b4f_(obj, x, y, angle, r, flags, col, layer, txt, name, LineStyle, textstyle, textsizestr))
								return null;
							obj = _f3b54_(value);
							if (obj == ObjType.OBJ_EOF)
							{
								done = true;
								// This break leaves only the switch, and done stops the while
								// loop.
								break;
							}
							// New arrays are allocated instead of cleared, so any reference the
							// helper kept is not overwritten. Text, name, layer and text style are
							// not reset, so an entity without those codes inherits the previous
							// entity's values. The line style resets to STY_STDLINE, not the
							// initial STY_NOLINE.
							x = new double[16];
							y = new double[16];
							angle = new double[16];
							r = new double[16];
							flags = new int[16];
							LineStyle = LineStyle.STY_STDLINE;
							col = System.Drawing.Color.Black;
							textsizestr = "";
							break;

						case 1:
							txt = value;
							break;

						case 2:
							name = value;
							break;

						case 6:
							LineStyle = _f3b55_(value);
							break;

						case 7:
							textstyle = _f3b56_(value);
							textsizestr = value;
							break;

						case 8:
							layer = value;
							break;

						case 10:
							// Coordinates are shifted by the offsets. For a lightweight polyline,
							// code 10 stores x at point_index, and code 20 stores y and then
							// advances the index. Each x therefore has to come before its y, and
							// vertices beyond the array length are dropped.
							x[0] = ParseDouble(value) - valueX;
							if (obj == ObjType.OBJ_LWPOLYLINE && point_index < valuesA.Length)
								valuesA[point_index] = x[0];
							break;

						case 11:
						case 12:
						case 13:
						case 14:
						case 15:
							x[gcode - 10] = ParseDouble(value) - valueX;
							break;

						case 20:
							y[0] = ParseDouble(value) - valueY;
							if (obj == ObjType.OBJ_LWPOLYLINE && point_index < valuesB.Length)
								valuesB[point_index++] = y[0];
							break;

						case 21:
						case 22:
						case 23:
						case 24:
						case 25:
							y[gcode - 20] = ParseDouble(value) - valueY;
							break;

						case 40:
						case 41:
						case 42:
							// Codes 40 to 42 map to r[0] through r[2], and codes 50 to 53 map to
							// angle[0] through angle[3] below.
							r[gcode - 40] = ParseDouble(value);
							break;

						case 50:
						case 51:
						case 52:
						case 53:
							angle[gcode - 50] = ParseDouble(value);
							break;

						case 62:
							// A negative colour number marks an off layer in DXF, and such
							// entities become transparent unless hidden layers are shown.
							// int.Parse is used directly, so a non-integer value throws and Open
							// returns null.
							if (!flagD && int.Parse(value) < 0)
								col = System.Drawing.Color.Transparent;
							else
								col = System.Drawing.Color.Black;
							break;

						case 66:
							// The flags layout is: codes 70 to 74 in indices 0 to 4, code 230 in
							// index 5, code 66 in index 6 and code 67 in index 7.
							flags[6] = ParseInt(value);
							break;

						case 67:
							flags[7] = ParseInt(value);
							break;

						case 70:
						case 71:
						case 72:
						case 73:
						case 74:
							flags[gcode - 70] = ParseInt(value);
							break;

						//----------------------
						// Number of LWPOLYLINE vertices
						//----------------------
						case 90:
							if (obj == ObjType.OBJ_LWPOLYLINE)
							{
								// The vertex count is clamped to the range from 2 to EntityLimit,
								// so a count of 1 becomes 2. The vertex arrays are reallocated at
								// that size and the write index restarts at 0.
								int count = ParseInt(value);
								if (count < 2)
									count = 2;
								if (count > EntityLimit)
									count = EntityLimit;
								valuesA = new double[count];
								valuesB = new double[count];
								point_index = 0;
							}
							break;

						case 230:
							flags[5] = ParseInt(value);
							break;
					}
				}

				//--------------------
				// Evaluate...
				//--------------------
				FTCircuit circuit = new FTCircuit(Kb);
				// Builds components from the collected blocks, passing the scale and the literal
				// arguments 0, 0 and 1.
				circuit.Components = save_fluidsim_blocks(scale, 0, 0, 1);

				//-------------------
				// Заполнить описание.
				//-------------------
				circuit.description = Path.GetFileNameWithoutExtension(filename);
				circuit.SetChangedFlag();
				return circuit;
			}
			catch
			{ }
			return null;
		}
	}

	/// <summary>
	/// Holds at most one dialog, chosen by the constructor. The nested types shadow the WinForms
	/// dialog names, so WinForms types must be fully qualified inside this class.
	/// </summary>
	public class FileDictionary : IDisposable
	{
		public FTLib.Controls._f40c5_ PreviewControl
		{
			get; set;
		}

		public FTLib.OS._f3b7f_ OsDialog
		{
			get; set;
		}

		public OpenFileDialog OpenDialog = null;

		public SaveFileDialog SaveDialog = null;

		/// <summary>
		/// Prefers the open dialog, then the save dialog, and returns Cancel when neither exists,
		/// for example after a failed construction or after Dispose.
		/// </summary>
		public DialogResult ShowDialog(System.Windows.Forms.Control parent)
		{
			if (OpenDialog != null)
				return OpenDialog.m_ofd.ShowDialog(parent);
			else if (SaveDialog != null)
			{
				try
				{
					System.Windows.Forms.SaveFileDialog thing = SaveDialog.m_sfd;

					// Example: FileName C:\Data\a.ft with InitialDirectory C:\Data becomes a.ft,
					// so the dialog opens in InitialDirectory with just the name prefilled. The
					// comparison ignores case.
					if (!string.IsNullOrEmpty(thing.FileName) 
						&& string.Compare(Path.GetDirectoryName(thing.FileName), thing.InitialDirectory, true) == 0)
					{
						thing.FileName = Path.GetFileName(thing.FileName);
					}
					else
						if (string.IsNullOrEmpty(thing.InitialDirectory) && string.Compare(Path.GetDirectoryName(thing.FileName), Directory.GetCurrentDirectory(), true) == 0)
					{ //allow any arb filename selected
						thing.FileName = Path.GetFileName(thing.FileName);
					}
				}
				catch { }
				return SaveDialog.m_sfd.ShowDialog(parent);
			}
			return DialogResult.Cancel;
		}

		#region IDisposable Members

		/// <summary>
		/// Setting the fields to null makes repeated calls harmless. The explicit interface version
		/// below does the same work for calls made through IDisposable, such as a using statement.
		/// </summary>
		public void Dispose()
		{
			if (OpenDialog != null)
				OpenDialog.m_ofd.Dispose();
			OpenDialog = null;
			if (SaveDialog != null)
				SaveDialog.m_sfd.Dispose();
			SaveDialog = null;
		}

		void IDisposable.Dispose()
		{
			if (OpenDialog != null)
				OpenDialog.m_ofd.Dispose();
			OpenDialog = null;
			if (SaveDialog != null)
				SaveDialog.m_sfd.Dispose();
			SaveDialog = null;
		}


		#endregion


		#region Construction

		/// <summary>
		/// A save dialog or an open dialog is created depending on is_save_box, and the title is
		/// applied only when it is non-empty. Exceptions are swallowed and can leave both fields
		/// null.
		/// </summary>
		public FileDictionary(XMLInOut.GetBitmapFromFileDelegate PreviewCallback, bool is_save_box, string title= "")
		{
			try
			{
				if (is_save_box)
				{
					SaveDialog = new SaveFileDialog();
					SaveDialog.m_sfd = new System.Windows.Forms.SaveFileDialog();
					if (!string.IsNullOrEmpty(title))
					{
						SaveDialog.m_sfd.Title = title;
					}
				}
				else
				{
					OpenDialog = new OpenFileDialog();
					OpenDialog.m_ofd = new System.Windows.Forms.OpenFileDialog();
					if (!string.IsNullOrEmpty(title))
					{
						OpenDialog.m_ofd.Title = title;
					}
				}
			}
			catch
			{
			}


		}
		#endregion Construction
		#region Nested Types

		/// <summary>
		/// A pass-through to m_ofd, which the FileDictionary constructor sets. Before that, every
		/// property access throws NullReferenceException.
		/// </summary>
		public class OpenFileDialog
		{
			public System.Windows.Forms.OpenFileDialog m_ofd;

			public string FileName
			{
				get
				{
					return m_ofd.FileName;
				}
				set
				{
					m_ofd.FileName = value;
				}
			}

			public string[] FileNames
			{
				get
				{
					return m_ofd.FileNames;
				}
			}

			public bool AddExtension
			{
				get
				{
					return m_ofd.AddExtension;
				}
				set
				{
					m_ofd.AddExtension = value;
				}
			}

			public bool Multiselect
			{
				get
				{
					return m_ofd.Multiselect;
				}
				set
				{
					m_ofd.Multiselect = value;
				}
			}

			public string DefaultExt
			{
				get
				{
					return m_ofd.DefaultExt;
				}
				set
				{
					m_ofd.DefaultExt = value;
				}
			}

			public string Filter
			{
				get
				{
					return m_ofd.Filter;
				}
				set
				{
					m_ofd.Filter = value;
				}
			}

			public string InitialDirectory
			{
				get
				{
					return m_ofd.InitialDirectory;
				}
				set
				{
					m_ofd.InitialDirectory = value;
				}
			}

		}
		/// <summary>
		/// The same pass-through pattern as the open wrapper, over m_sfd, which has no Multiselect
		/// property.
		/// </summary>
		public class SaveFileDialog
		{
			public System.Windows.Forms.SaveFileDialog m_sfd;

			public string FileName
			{
				get
				{
					return m_sfd.FileName;
				}
				set
				{
					m_sfd.FileName = value;
				}
			}

			public string[] FileNames
			{
				get
				{
					return m_sfd.FileNames;
				}
			}

			public bool AddExtension
			{
				get
				{
					return m_sfd.AddExtension;
				}
				set
				{
					m_sfd.AddExtension = value;
				}
			}

			public string DefaultExt
			{
				get
				{
					return m_sfd.DefaultExt;
				}
				set
				{
					m_sfd.DefaultExt = value;
				}
			}

			public string Filter
			{
				get
				{
					return m_sfd.Filter;
				}
				set
				{
					m_sfd.Filter = value;
				}
			}

			public string InitialDirectory
			{
				get
				{
					return m_sfd.InitialDirectory;
				}
				set
				{
					m_sfd.InitialDirectory = value;
				}
			}
		} 

		#endregion Types
	}
}
