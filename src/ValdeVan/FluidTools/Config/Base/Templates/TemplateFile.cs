using System;
using System.IO;

// Externe Verweise
using ValdeVan.Common;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
	/// <summary>
	/// Eine Template-Item-File, falls gewuenscht, dann mit Wasserzeichenunterstuetzung.
	/// Das Typ "File" bezieht sich hierbei nicht auf den CAD-Templatetyp "Datei" (of
	/// whatever), sondern auf ein Excel-Template-File, dem per Optionsdialog eine Vorlage
	/// fuer eine Exceldatei oder ein anders Startfile zugeordnet wird.
	/// </summary>
    public class TemplateFile : ITemplateItem
	{
        private string fileName;
		/// <summary>
		/// Der Dateiname der Vorlage.
		/// </summary>
		public String FileName
		{
			get
			{
				return this.fileName;
			}
			set
			{
				// The %MyDocuments% prefix is expanded on assignment, as in TemplateDirectory.
				this.fileName = ReplaceFolderVariables(value);
			}
		}

		/// <summary>
		/// Der angezeigte Name der Datei.
		/// </summary>
		protected String m_DisplayName;

		/// <summary>
		/// Der angezeigte Name der Datei.
		/// </summary>
		public String DisplayName
		{
			get
			{
				if (!String.IsNullOrEmpty(m_DisplayName))
					return m_DisplayName;
				try
				{
					// FileInfo.Name includes the extension, unlike the name from GetTemplateName.
					String str = new FileInfo(FileName).Name;
					if (str != null)
						return str;
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.WriteLine("Exception in TemplateFile.DisplayName.get: " + e.Message);
				}
				return FileName;
			}
			set
			{
				this.m_DisplayName = value;
			}
		}

		/// <summary>
		/// Die Templatedatei ist verfuegbar.
		/// </summary>
		public Boolean Available
		{ get; set; }

		/// <summary>
		/// Es gibt keine Hierarchien im Templatefile.
		/// </summary>
		public Boolean Expanded
		{
			get
			{
				// Files have no children, so Expanded is always false and writes are ignored.
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Soll die Vorlagendatei nur beim ersetzen der Standarddatei gekopiert werden?
		/// SEE ALSO TemplateFile.ReadOnly
		/// </summary>
		public virtual Boolean Fixed
		{
			get
			{
				// Fixed follows ReadOnly only; its setter ignores the value.
				return this.ReadOnly;
			}
			set
			{
			}
		}

		/// <summary>
		/// Soll die Vorlagendatei als ReadOnly in FT angezeigt werden?
		/// Gegebenenfalls von den erbenden Klasse ueberschreiben lassen.
		/// SEE ALSO TemplateFile.Fixed
		/// </summary>
		public virtual Boolean ReadOnly
		{ get; set; }

		/// <summary>
		/// Wird die Vorlagendatei ausgeblendet?
		/// </summary>
		public virtual Boolean Hidden
		{ get; set; }

		/// <summary>
		/// Erstellt eine neue Instanz.
		/// </summary>
		/// <param name="fileName">Der Dateiname der Vorlage.</param>
		public TemplateFile(String fileName)
		{
			this.FileName = fileName;
		}

		/// <summary>
		/// Erstellt eine neue Instanz und kopiert Werte aus einer schon vorhanden.
		/// </summary>
		protected TemplateFile(TemplateFile copy) : this(copy.FileName)
		{
			// Expanded and Fixed are not copied because both are derived or fixed values.
			this.DisplayName = copy.DisplayName;
			this.Available = copy.Available;
			this.ReadOnly = copy.ReadOnly;
			this.Hidden = copy.Hidden;
		}

		/// <summary>
		/// Erstellt eine Kopie der Vorlagendatei.
		/// </summary>
		/// <returns>Die Kopie der Vorlagendatei.</returns>
		public virtual ITemplateItem CreateCopy()
		{
			ITemplateItem copy = new TemplateFile(this);
			return copy;
		}

		/// <summary>
		/// Vergleicht diese Templatedatei mit einer anderen auf
		/// Gleichheit.
		/// </summary>
		/// <param name="other">Die andere Templatedatei.</param>
		/// <returns>True, wenn alle Member des einen Objektes denen
		/// des anderen gleich sind, ansonsten False.</returns>
		public virtual Boolean IsEqualTo(ITemplateItem other)
		{
			try
			{
				TemplateFile fileCopy = other as TemplateFile;
				if (fileCopy == null)
					return false;
				if (this == fileCopy)
					return true;
				if (!String.Equals(this.FileName, fileCopy.FileName, StringComparison.Ordinal))
					return false;
				if (!String.Equals(this.DisplayName, fileCopy.DisplayName, StringComparison.Ordinal))
					return false;
				if (!(this.Available == fileCopy.Available))
					return false;
				if (!(this.Fixed == fileCopy.Fixed))
					return false;
				if (!(this.ReadOnly == fileCopy.ReadOnly))
					return false;
				if (!(this.Hidden == fileCopy.Hidden))
					return false;
				return true;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateFile.IsEqualTo: " + e.Message);
			}
			return false;
		}

		/// <summary>
		/// Prueft die Verfuegbarkeit der Datei.
		/// </summary>
		/// <param name="basePath">Der Basispfad.</param>
		public void CheckAvailability(String basePath)
		{
			try
			{
				Available = false;
				// A relative FileName is resolved against basePath, as for the tooltip.
				String path = CreateToolTipInfo(basePath);
				if (!String.IsNullOrEmpty(path) && File.Exists(path))
				{
					this.Available = true;
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateFile.CheckAvailability: " + e.Message);
			}
		}

		/// <summary>
		/// Erstellt den Tooltip-Text.
		/// </summary>
		/// <param name="basePath">Der Basispfad.</param>
		/// <returns>Der Tooltip-Text.</returns>
		public String CreateToolTipInfo(String basePath)
		{
			try
			{
				// Invalid characters would make Path methods throw, so the raw name is returned
				// instead.
				if (String.IsNullOrEmpty(basePath)
					|| String.IsNullOrEmpty(FileName)
					|| FileName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
					return FileName;
				if (!String.IsNullOrEmpty(basePath) && !String.IsNullOrEmpty(this.FileName))
				{
					// Relative names or names starting with '.' are resolved against basePath;
					// rooted names are returned as they are.
					if (!System.IO.Path.IsPathRooted(this.FileName) || this.FileName.StartsWith("."))
					{
						return System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, this.FileName));
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateFile.CreateToolTipInfo: " + e.Message);
			}
			return FileName;
		}

		/// <summary>
		/// Ersetzt speziellen Pfad durch Variablen
		/// </summary>
		/// <returns>Der Pfad mit den eingesetzten Variablen.</returns>
		public String RestoreFolderVariables()
		{
			try
			{
				String restoredPath = FileName;
				if (!String.IsNullOrEmpty(FileName))
				{
					String str = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					if (FileName.StartsWith(str))
					{
						restoredPath = FileName.Replace(str, "%MyDocuments%");
					}
				}
				return restoredPath;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateFile.RestoreFolderVariables: " + e.Message);
			}
			return FileName;
		}

		/// <summary>
		/// Ersetzt Verzeichnisvariablen im Ziel.
		/// </summary>
		/// <param name="value">Der Wert.</param>
		/// <returns>Der Pfad fuer den Export.</returns>
		private String ReplaceFolderVariables(String value)
		{
			try
			{
				String m_PathExport = value;
				if (!String.IsNullOrEmpty(m_PathExport))
				{
					if (m_PathExport.StartsWith("%MyDocuments%"))
					{
						m_PathExport = m_PathExport.Replace("%MyDocuments%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
					}
				}
				return m_PathExport;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateFile.ReplaceFolderVariables: " + e.Message);
			}
			return value;
		}
	}
}
