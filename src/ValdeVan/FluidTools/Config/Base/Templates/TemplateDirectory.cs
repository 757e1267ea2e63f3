using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
	/// <summary>
	/// Eine Template-Directory.
	/// </summary>
	public class TemplateDirectory : ITemplateItem
	{
		private String path;
		/// <summary>
		/// Der Pfad des Verzeichnisses, welches Vorlagen enthaelt.
		/// </summary>
		public String Path
		{
			get
			{
				return this.path;
			}
			set
			{
				// The %MyDocuments% prefix is expanded on assignment, so Path always holds the
				// expanded form.
				this.path = ReplaceFolderVariables(value);
			}
		}

		/// <summary>
		/// Die Dateimasken fuer die Eintraege.
		/// </summary>
		public String FileMask
		{ get; set; }

		/// <summary>
		/// Der angezeigte Name der Directory.
		/// </summary>
		protected String m_DisplayName;

		/// <summary>
		/// Der angezeigte Name der Directory.
		/// </summary>
		public String DisplayName
		{
			get
			{
				// An explicit display name wins; otherwise the last folder name of Path is used.
				if (!String.IsNullOrEmpty(m_DisplayName))
					return m_DisplayName;
				try
				{
					String str = new DirectoryInfo(Path).Name;
					if (str != null)
						return str;
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.WriteLine("Exception in TemplateDirectory.DisplayName.get: " + e.Message);
				}
				// Falls back to the raw Path, which may be null, when no folder name can be built.
				return Path;
			}
			set
			{
				this.m_DisplayName = value;
			}
		}

		/// <summary>
		/// Gibt an, ob auch in Unterverzeichnissen nach Vorlagen gesucht wird.
		/// </summary>
		public Boolean SearchSubdirectories
		{ get; set; }

		/// <summary>
		/// Gibt an, ob die Template-Directory verfuegbar ist.
		/// </summary>
		public Boolean Available
		{ get; set; }

		/// <summary>
		/// Gibt an, ob die Directory mit all ihren Unterelementen aufgeklappt sein soll.
		/// </summary>
		public Boolean Expanded
		{ get; set; }

		/// <summary>
		/// False, falls das Verzeichnis nicht entfernt werden kann.
		/// </summary>
		protected Boolean m_Fixed;

		/// <summary>
		/// Wird das Verzeichnis durch Fluid Tools gemanagt?
		/// </summary>
		public virtual Boolean Fixed
		{
			get
			{
				// ReadOnly always implies Fixed regardless of the stored flag.
				return this.ReadOnly || this.m_Fixed;
			}
			set
			{
				this.m_Fixed = value;
			}
		}

		/// <summary>
		/// Nur-Lesende Templates?
		/// </summary>
		public virtual Boolean ReadOnly
		{ get; set; }

		/// <summary>
		/// Wird das Verzeichnis ausgeblendet?
		/// </summary>
		public virtual Boolean Hidden
		{ get; set; }

		/// <summary>
		/// Erstellt eine neue Instanz.
		/// </summary>
		/// <param name="path">Der Pfad des Verzeichnisses.</param>
		/// <param name="fileMask">Die Dateimasken.</param>
		public TemplateDirectory(String path, String fileMask)
		{
			this.Path		= path;
			this.FileMask	= fileMask;
			// New directories search subdirectories unless this is turned off afterwards.
			this.SearchSubdirectories = true;
		}

		/// <summary>
		/// Erstellt eine neue Instanz und kopiert Werte aus einer schon vorhanden.
		/// </summary>
		protected TemplateDirectory(TemplateDirectory copy) : this(copy.Path, copy.FileMask)
		{
			// This copies the computed DisplayName, so a derived name becomes an explicit one in
			// the copy. m_Fixed is copied directly, so the stored flag matches the original.
			this.DisplayName= copy.DisplayName;
			this.m_Fixed	= copy.m_Fixed;
			this.SearchSubdirectories = copy.SearchSubdirectories;
			this.Available	= copy.Available;
			this.Expanded	= copy.Expanded;
			this.ReadOnly	= copy.ReadOnly;
			this.Hidden		= copy.Hidden;
		}

		/// <summary>
		/// Erstellt eine Kopie der Template-Directory.
		/// </summary>
		/// <returns>Die Kopie der Template-Directory.</returns>
		public virtual ITemplateItem CreateCopy()
		{
			ITemplateItem copy = new TemplateDirectory(this);
			return copy;
		}

		/// <summary>
		/// Vergleicht diese Template-Directory mit einer anderen auf Gleichheit.
		/// </summary>
		/// <param name="other">Die andere Template-Directory.</param>
		/// <returns>True, wenn alle Member des einen Objektes denen des anderen
		/// gleich sind, ansonsten False.</returns>
		public virtual Boolean IsEqualTo(ITemplateItem other)
		{
			try
			{
				TemplateDirectory dirCopy = other as TemplateDirectory;
				if (dirCopy == null)
					return false;
				// Fixed and ReadOnly are compared through their virtual getters, so overrides
				// affect equality.
				if (this == dirCopy)
					return true;
				if (!String.Equals(this.Path, dirCopy.Path, StringComparison.Ordinal))
					return false;
				if (!String.Equals(this.FileMask, dirCopy.FileMask, StringComparison.Ordinal))
					return false;
				if (!String.Equals(this.DisplayName, dirCopy.DisplayName, StringComparison.Ordinal))
					return false;
				if (!(this.SearchSubdirectories == dirCopy.SearchSubdirectories))
					return false;
				if (!(this.Available == dirCopy.Available))
					return false;
				if (!(this.Expanded == dirCopy.Expanded))
					return false;
				if (!(this.Fixed == dirCopy.Fixed))
					return false;
				if (!(this.ReadOnly == dirCopy.ReadOnly))
					return false;
				if (!(this.Hidden == dirCopy.Hidden))
					return false;
				return true;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateDirectory.IsEqualTo: " + e.Message);
			}
			return false;
		}

		/// <summary>
		/// Erstellt den vollstaendigen Pfadnamen, indem ggf. vordefinierte
		/// Variablen und relative Pfade beruecksichtigt werden.
		/// </summary>
		/// <param name="basePath">Der Basispfad.</param>
		/// <returns>Der ermittelte Pfadname.</returns>
		public virtual String GetFullPath(String basePath)
		{
			try
			{
				if (!String.IsNullOrEmpty(basePath) && !String.IsNullOrEmpty(this.Path))
				{
					// Relative paths and paths starting with '.' are resolved against basePath;
					// rooted paths are returned unchanged.
					if (!System.IO.Path.IsPathRooted(this.Path) || this.Path.StartsWith("."))
					{
						// Example: basePath "C:\Base" with Path ".\tpl" gives "C:\Base\tpl".
						return System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, this.Path));
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateDirectory.GetFullPath: " + e.Message);
			}
			return this.Path;
		}

		/// <summary>
		/// Ersetzt speziellen Pfad durch Variablen
		/// </summary>
		/// <returns>Der Pfad mit den eingesetzten Variablen.</returns>
		public String RestoreFolderVariables()
		{
			try
			{
				String restoredPath = Path;
				if (!String.IsNullOrEmpty(Path))
				{
					// This reverses ReplaceFolderVariables so paths are stored as %MyDocuments%
					// instead of the user's folder.
					String str = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					if (Path.StartsWith(str))
					{
						// Replace swaps every occurrence, not only the leading prefix.
						restoredPath = Path.Replace(str, "%MyDocuments%");
					}
				}
				return restoredPath;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in PathOption.RestoreFolderVariables: " + e.Message);
			}
			return Path;
		}

		/// <summary>
		/// Prueft die Verfuegbarkeit der Directory.
		/// </summary>
		/// <param name="basePath">Der Basispfad.</param>
		public virtual void CheckAvailability(String basePath)
		{
			try
			{
				// Reset first so a failure or empty path always leaves the directory marked
				// unavailable.
				this.Available = false;
				if (String.IsNullOrEmpty(this.Path))
					return;
				String fullPath = GetFullPath(basePath);
				if (Directory.Exists(fullPath))
				{
					this.Available = true;
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateDirectory.CheckAvailability: " + e.Message);
			}
		}

		/// <summary>
		/// Erstellt den Tooltip-Text.
		/// </summary>
		/// <param name="basePath">Der Basispfad.</param>
		/// <returns>Der Tooltip-Text.</returns>
		public virtual String CreateToolTipInfo(String basePath)
		{
			try
			{
				return this.GetFullPath(basePath);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateFile.CreateToolTipInfo: " + e.Message);
			}
			return String.Empty;
		}

        /// <summary>
        /// Searches for template files in a directory and all subdirectories
        /// </summary>
        /// <param name="basePath">Der Basispfad</param>
        /// <param name="templateItemService">Der ITemplateItemService</param>
        /// <param name="backgroundWorker">Darueber kann das Suchen gegebenenfalls
        /// abgebrochen werden</param>
        /// <returns>Die Liste der Fundstuecke</returns>
        public virtual List<SimpleTreeNode<ITemplateItem>> FindTemplates(
            String basePath, ITemplateItemService templateItemService, BackgroundWorker backgroundWorker)
        {
            try
            {
                // A directory already marked Available is not checked again, so a folder deleted
                // since then reaches the enumeration and is caught below.
                if (!Available)
                    CheckAvailability(basePath);
                if (Available)
                {
                    String templDir = GetFullPath(basePath);
                    DirectoryInfo directoryInfo = new DirectoryInfo(templDir);
                    return FindAndAddTemplates(directoryInfo, FileMask, SearchSubdirectories, ReadOnly, backgroundWorker, templateItemService);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in TemplateDirectory.FindTemplates: " + ex.Message);
            }

            // Every failure path returns an empty list, never null.
            return new List<SimpleTreeNode<ITemplateItem>>(0);
        }

        /// <summary>
        /// Searches for templates in a directory and, if requested, all sub-directories.
        /// </summary>
        /// <param name="directory">DirectoryInfo-Object containing information about the current directory</param>
        /// <param name="fileMask">FileMasks used to search for templates</param>
        /// <param name="searchInSubdirectories">Whether sub-directories are searched as well</param>
        /// <param name="readOnly">Whether the found templates are read-only</param>
        /// <param name="backgroundWorker">BackgroundWorker used to cancel the search</param>
        /// <param name="templateItemService">Service used to validate and name the templates</param>
        /// <returns>The tree nodes of the found templates and sub-directories</returns>
        private List<SimpleTreeNode<ITemplateItem>> FindAndAddTemplates(DirectoryInfo directory, String fileMask, Boolean searchInSubdirectories, Boolean readOnly, BackgroundWorker backgroundWorker, ITemplateItemService templateItemService)
        {
            if (directory == null)
                return new List<SimpleTreeNode<ITemplateItem>>(0);

            // Keine Dateimask gesetzt?
            if (String.IsNullOrEmpty(fileMask))
                return new List<SimpleTreeNode<ITemplateItem>>(0);

            List<SimpleTreeNode<ITemplateItem>> list = new List<SimpleTreeNode<ITemplateItem>>();
            try
            {
                // Schleife ueber alle im File-Filter gefundenen Dateien
                String[] allFilter = fileMask.Split(new Char[]{ ';' });
                foreach (String filter in allFilter)
                {
                    try
                    {
                        foreach (FileInfo fileInfo in directory.EnumerateFiles(filter))
                        {
                            // Soll die Suche abgebrochen werden?
                            if (backgroundWorker != null && backgroundWorker.CancellationPending)
                                break;

                            if (templateItemService.IsValidTemplate(fileInfo.FullName))
                            {
                                String displayName = templateItemService.GetTemplateName(fileInfo.FullName);
                                TemplateSubFile templFile = new TemplateSubFile(fileInfo.FullName)
                                {
                                    DisplayName = displayName,
                                    ReadOnly = readOnly,
                                    Fixed = readOnly,
                                    Available = true
                                };

                                list.Add(new SimpleTreeNode<ITemplateItem>(templFile));
                            }
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Zugriff auf das Verzeichnis ist nicht moeglich
                    }
                }

                // Unterverzeichnisse durchsuchen
                if (searchInSubdirectories && (backgroundWorker == null || !backgroundWorker.CancellationPending))
                {
                    try
                    {
                        foreach (DirectoryInfo subDirectoryInfo in directory.EnumerateDirectories())
                        {
                            // Recursion passes the same settings down; there is no depth limit, so
                            // it follows the whole tree.
                            List<SimpleTreeNode<ITemplateItem>> subList = FindAndAddTemplates(subDirectoryInfo, fileMask, searchInSubdirectories, readOnly, backgroundWorker, templateItemService);

							// Subdirectories without templates are left out, so the tree contains
							// only branches that lead to files.
							if (subList.Count > 0)
							{
                                TemplateSubDirectory templateSubDirectory = new TemplateSubDirectory(subDirectoryInfo.FullName, fileMask)
                                {
                                    Available = true
                                };
                              
                                SimpleTreeNode<ITemplateItem> templateSubDirectoryNode = new SimpleTreeNode<ITemplateItem>(templateSubDirectory);

                                foreach (SimpleTreeNode<ITemplateItem> subTemplateNodeItem in subList)
                                {
                                    templateSubDirectoryNode.Children.Add(subTemplateNodeItem);
                                    // Parent and child links are both set so the tree can be
                                    // navigated in either direction.
                                    subTemplateNodeItem.Parent = templateSubDirectoryNode;
                                }

                                list.Add(templateSubDirectoryNode);
							}

                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Zugriff auf das Verzeichnis ist nicht moeglich
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception in TemplateDirectory.FindAndAddTemplates: " + e.Message);
            }

            return list;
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
                        // Only a leading %MyDocuments% triggers expansion, but Replace then
                        // replaces every occurrence.
                        m_PathExport = m_PathExport.Replace("%MyDocuments%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    }
                }
                return m_PathExport;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception in TemplateDirectory.ReplaceFolderVariables: " + e.Message);
            }
            return value;
        }
    }
}
