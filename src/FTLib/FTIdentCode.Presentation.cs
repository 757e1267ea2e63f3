using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FTLib
{
	// Members and types that FTIdentCode.AssembleAndExport's GetIdentCodePDF / GetIdentCodeProject use and the first
	// commit does not hold (the presentation model of the ident-code PDF). Written from their uses
	// only; both methods stay behind the refusing licence gate of their callers.
	public partial class FTIdentCode
	{
		/// <summary>
		/// The project an ident-code circuit is presented in: the project template read from its file
		/// when it exists (as FTIdentCode.AggregatorFiles reads the libraries), else an empty project, with the
		/// circuit added as its page. The language is handed over as the first commit calls it;
		/// nothing shows a use of it here.
		/// </summary>
		internal static FTProject _f212e_(FTCircuit circ, string prj_template, string lang)
		{
			FTProject prj = (!string.IsNullOrEmpty(prj_template) && File.Exists(prj_template) ? new XMLInOut(null).XMLReadProject(prj_template) : null) ?? new FTProject();
			if (circ != null)
			{
				prj.Add(circ);
			}
			return prj;
		}

		/// <summary>
		/// Saves the presentation: the evaluated page text is written to the project's index file and
		/// returned. The front-page data, plan type, branch, single-file switch, plan name and PDF page
		/// are what the first commit hands over; nothing shows another use of them here.
		/// </summary>
		internal static string 先儲存圖檔並處理共用元件(FTProject.FTProjectFrontpageData frontpageData, string plan_type, string branch, bool save_single_file, string text, ref string str_optional_plan_name, string tmp_index_filename, FTProject prj, FTCircuit pdf_circ)
		{
			if (!string.IsNullOrEmpty(tmp_index_filename))
			{
				File.WriteAllText(tmp_index_filename, text ?? "", new UTF8Encoding(true));
			}
			return text;
		}
	}

	/// <summary>
	/// File helpers of the presentation code.
	/// </summary>
	public static class FTFunctions
	{
		/// <summary>
		/// Writes the text to a new file in the temporary folder, named after the given name with the
		/// given extension, and returns its path.
		/// </summary>
		public static string WriteTempFile(string name, string contents, string extension)
		{
			string file_name = Path.Combine(Path.GetTempPath(), name + "_" + Guid.NewGuid().ToString("N") + "." + extension);
			File.WriteAllText(file_name, contents ?? "", new UTF8Encoding(true));
			return file_name;
		}
	}

	/// <summary>
	/// A text being built (the template macros handed to FTProject.EvalTemplateText).
	/// </summary>
	public class XString
	{
		private readonly StringBuilder text;

		public XString(string text)
		{
			this.text = new StringBuilder(text ?? "");
		}

		public XString Append(string value)
		{
			text.Append(value);
			return this;
		}

		public override string ToString()
		{
			return text.ToString();
		}
	}

	/// <summary>
	/// Settings of one presentation output: the extensions of the plan files and the application
	/// name written into the output.
	/// </summary>
	public class OdtInputOutputs
	{
		public string all_plans_extension = null;
		public string appname = null;
	}

	/// <summary>
	/// The bar table of a presented project, with its title.
	/// </summary>
	public class FTPBarTable
	{
		public string Title;

		public FTPBarTable(string title)
		{
			Title = title;
		}
	}

	/// <summary>
	/// A file name with the print settings of the file it names (page size, last page, back side).
	/// </summary>
	public class FTFilename
	{
		public enum OutputFormatPDF { Large }

		/// <summary>
		/// A page size given by its name ("A4", "A3" ...).
		/// </summary>
		public class PageSizeByName
		{
			public string Name;

			public PageSizeByName(string name)
			{
				Name = name;
			}
		}

		/// <summary>
		/// A PostScript input file to convert. No PostScript interpreter is part of the program, so
		/// the conversion gives no file and says so in its error text.
		/// </summary>
		public class InputFileBackup
		{
			public string FileName;

			public InputFileBackup(string file_name)
			{
				FileName = file_name;
			}

			public IEnumerable<string> ConvertThisFromPS2PDF(bool preview, OutputFormatPDF format, bool deleteinputfile, int preview_dpi, bool iszoomto50, bool page_size_cancel, bool isAtomic, string output_file, out string error, out IEnumerable<string> messages)
			{
				error = "No PostScript to PDF converter: " + FileName;
				messages = new string[0];
				return new string[0];
			}
		}

		public string FileName;
		public bool IsTemporary;
		public PageSizeByName PageSize = null;
		public bool DoLastPage = false;
		public int Backside = 0;

		public FTFilename(string file_name, bool is_temporary = false)
		{
			FileName = file_name;
			IsTemporary = is_temporary;
		}

		/// <summary>
		/// The file as a PDF document when it is one (it begins with "%PDF-"), else nothing.
		/// </summary>
		public IEnumerable<FTPdfXLD.文件_c2bf_> TryParseAsPDF
		{
			get
			{
				if (FileName != null && File.Exists(FileName))
				{
					byte[] head = new byte[5];
					int count;
					using (FileStream stream = File.OpenRead(FileName))
					{
						count = stream.Read(head, 0, head.Length);
					}
					if (count == head.Length && Encoding.ASCII.GetString(head) == "%PDF-")
					{
						return new FTPdfXLD.文件_c2bf_[] { new FTPdfXLD.文件_c2bf_(FileName) };
					}
				}
				return new FTPdfXLD.文件_c2bf_[0];
			}
		}
	}

	/// <summary>
	/// PDF documents of the presentation code.
	/// </summary>
	public static class FTPdfXLD
	{
		/// <summary>
		/// A PDF document on disk.
		/// </summary>
		public class 文件_c2bf_
		{
			private readonly string file_name;

			public 文件_c2bf_(string file_name)
			{
				this.file_name = file_name;
			}

			/// <summary>
			/// The document's full path.
			/// </summary>
			public string 取檔名完整路徑()
			{
				return Path.GetFullPath(file_name);
			}

			/// <summary>
			/// The DXF export of the document. The program holds no PDF to DXF converter: null.
			/// </summary>
			public string _c2bb_(string path, string part_number, string default_fname, string text, int x, int y, string AppName, string AppTitle, bool SaveSeparatedSettingsAfterSaved)
			{
				return null;
			}
		}
	}

	/// <summary>
	/// The electrical text block whose text GetIdentCodePDF hands to the PDF's DXF export.
	/// </summary>
	public class FTElektrikText
	{
		public string text = string.Empty;

		public static FTElektrikText _f171b_(bool create)
		{
			return new FTElektrikText();
		}

		public string _f5088_()
		{
			return text;
		}
	}
}
