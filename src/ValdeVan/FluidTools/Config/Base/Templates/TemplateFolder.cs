using System;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
	/// <summary>
	/// Ordner, um andere Template-Eintraege in der Template-Verwaltung anzeigen zu koennen.
	/// </summary>
	public class TemplateFolder : ITemplateItem
	{
		/// <summary>
		/// Der angezeigte Name der Directory.
		/// </summary>
		public String DisplayName
		{ get; set; }

		/// <summary>
		/// Der Ordner ist immer verfuegbar.
		/// </summary>
		public Boolean Available
		{
			get
			{
				// Folders exist only in the template tree, so they are always available and writes
				// are ignored.
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gibt an, ob der Folder in der Vorlagen-Verwaltung ausgeklappt ist.
		/// </summary>
		public Boolean Expanded
		{ get; set; }

		/// <summary>
		/// Der Ordner gilt genau dann als fest, wenn er nur lesend ist.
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
		/// Ist der Ordner nur lesend?
		/// </summary>
		public virtual Boolean ReadOnly
		{ get; set; }

		/// <summary>
		/// Wird der Ordner ausgeblendet?
		/// </summary>
		public virtual Boolean Hidden
		{ get; set; }

		/// <summary>
		/// Erstellt eine neue Instanz.
		/// </summary>
		/// <param name="displayName">Der Anzeigename des Ordners.</param>
		public TemplateFolder(String displayName)
		{
			this.DisplayName = displayName;
		}

		/// <summary>
		/// Erstellt eine neue Instanz und kopiert Werte aus einer schon vorhanden.
		/// </summary>
		protected TemplateFolder(TemplateFolder copy) : this(copy.DisplayName)
		{
			// Available and Fixed are not copied because both are derived.
			this.Expanded = copy.Expanded;
			this.ReadOnly = copy.ReadOnly;
			this.Hidden = copy.Hidden;
		}

		/// <summary>
		/// Erstellt eine Kopie des Objektes.
		/// </summary>
		/// <returns>Die Kopie des Objektes.</returns>
		public virtual ITemplateItem CreateCopy()
		{
			ITemplateItem copy = new TemplateFolder(this);
			return copy;
		}

		/// <summary>
		/// Vergleicht dieses Template-Folder mit einem anderen auf Gleichheit.
		/// </summary>
		/// <param name="other">Das andere Template-Folder.</param>
		/// <returns>True, wenn alle Member des einen Objektes denen des anderen
		/// gleich sind, ansonsten False.</returns>
		public virtual Boolean IsEqualTo(ITemplateItem other)
		{
			try
			{
				TemplateFolder folderCopy = other as TemplateFolder;
				if (folderCopy == null)
					return false;
				if (this == folderCopy)
					return true;
				// Equality depends only on the folder's own settings, not on any child entries.
				if (!String.Equals(this.DisplayName, folderCopy.DisplayName, StringComparison.Ordinal))
					return false;
				if (!(this.Expanded == folderCopy.Expanded))
					return false;
				if (!(this.Fixed == folderCopy.Fixed))
					return false;
				if (!(this.ReadOnly == folderCopy.ReadOnly))
					return false;
				if (!(this.Hidden == folderCopy.Hidden))
					return false;
				return true;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateFolder.IsEqualTo: " + e.Message);
			}
			return false;
		}


		/// <summary>
		/// Prueft die Verfuegbarkeit des Ordners.
		/// </summary>
		/// <param name="basePath">Der Basispfad.</param>
		public void CheckAvailability(String basePath)
		{
		}

		/// <summary>
		/// Erstellt den Tooltip-Text.
		/// </summary>
		/// <param name="basePath">Der Basispfad.</param>
		/// <returns>Der Tooltip-Text.</returns>
		public virtual String CreateToolTipInfo(String basePath)
		{
			// Folders have no path, so the tooltip is always empty.
			String toolTipInfo = String.Empty;
			return toolTipInfo;
		}
	}
}
