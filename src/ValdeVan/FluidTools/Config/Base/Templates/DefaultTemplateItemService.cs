using System;
using System.IO;
using System.Drawing;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
	/// <summary>
	/// Default-Implementierung der ITemplateItemService-Schnittstelle und Basisklasse
	/// fuer Inventor-, AutoCAD- bzw. sonstige individuelle Implementierungen.
	/// </summary>
	public class DefaultTemplateItemService : ITemplateItemService
	{
		/// <summary>
		/// Sammelt alle noetige Template-Informationen fuer die angegebene Datei wie
		/// gewisse Properties, Preview-Image und/oder Vorlage-Beschreibung (falls
		/// verfuegbar) zusammen.
		/// </summary>
		/// <param name="fileName">Der Dateiname der Template-Datei.</param>
		/// <returns>Die Template-Informationen.</returns>
		public virtual TemplateInfo CollectTemplateInfo(String fileName)
		{
			// Returns an empty info object, never null, so callers can query categories without a
			// null check.
			TemplateInfo info = new TemplateInfo();
			// Default-Implementierung: Nichts tun
			return info;
		}

		/// <summary>
		/// Erzeugt ein Preview-Image zu der angegebenen Template-Datei.
		/// Wird automatisch von GetTemplateInfo(String) aufgerufen, kann aber
		/// auch bei Bedarf einzeln aufgerufen werden; in dem Fall ist auch auf
		/// einem Mac-Client noch COM-Interop zum Server unter Windows noetig.
		/// </summary>
		/// <param name="fileName">Der Name der Template-Datei.</param>
		/// <param name="size">Die Groesse des Preview-Images.</param>
		/// <returns>Das Preview-Image oder null, falls zu dieser Datei kein
		/// Preview erzeugt werden kann.
		/// <para>
		/// ACHTUNG: Da die Bitmap .NET-seitig erzeugt wird, muss sie per CopyOnWrite auf
		/// einen Format32bppArgb oder eine aehnliche Pixelstruktur konvertiert werden,
		/// ansonsten stuert der Off-Screen-Renderer des FT-Servers nach etwa 10 Aufrufen
		/// wegen einer schlechten Pixelstruktur mit StatusCode 0x80004005 (E_FAIL).
		/// <br/>
		/// Also, etwa in dieser Form:
		/// Bitmap result = new Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        /// using (Graphics g = Graphics.FromImage(result))
        /// g.DrawImage(bmp, 0, 0);
        /// return result;
		/// </para></returns>
		public virtual Bitmap CreatePreview(String fileName, Size size)
		{
			// Default-Implementierung: Kein Preview moeglich
			Bitmap preview = null;
			// Overrides that return a bitmap must convert it to Format32bppArgb as described in
			// the remarks above.
			return preview;
		}

		/// <summary>
		/// Liefert einen "schoenen" Namen fuer die Vorlagendatei.
		/// </summary>
		/// <param name="fileName">Name der Vorlagendatei.</param>
		/// <returns>Ein Name entsprechend der Vorlagen-Datei.</returns>
		public virtual String GetTemplateName(String fileName)
		{
			try
			{
				// Any failure, such as a null name or invalid path characters, is logged and null
				// is returned.
				return Path.GetFileNameWithoutExtension(fileName);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in DefaultTemplateItemService.GetTemplateName: " + e.Message);
			}
			return null;
		}

		/// <summary>
		/// Entscheidet, ob es sich bei der angegebenen Datei um eine
		/// gueltige CAD-Vorlage handelt.
		/// </summary>
		/// <param name="fileName">Der Name der zu untersuchenden Datei.</param>
		/// <returns>True, falls es sich um eine gueltige CAD-Vorlage handelt,
		/// ansonsten False.</returns>
		public virtual Boolean IsValidTemplate(String fileName)
		{
			try
			{
				// Only checks that the file exists; the extension or contents are not examined
				// here.
				if (File.Exists(fileName))
					return true;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in DefaultTemplateItemService.IsValidTemplate: " + e.Message);
			}
			return false;
		}

		/// <summary>
		/// Entscheidet, ob die angegebene Datei umbenennbar ist.
		/// </summary>
		/// <param name="fileName">Der Dateiname.</param>
		/// <returns>True, falls die Datei umbenannt werden kann, ansonsten False.</returns>
		public virtual Boolean Renamable(String fileName)
		{
			// The base service never allows renaming; derived services override this together with
			// RenameTemplate.
			Boolean renamable = false;
			return renamable;
		}

		/// <summary>
		/// Benennt die angegebene Datei um.
		/// </summary>
		/// <param name="fileName">Der Dateiname.</param>
		/// <param name="name">Der neue Dateiname.</param>
		/// <returns>True, bei Erfolg, ansonsten False.</returns>
		public virtual Boolean RenameTemplate(String fileName, String name)
		{
			Boolean success = false;
			return success;
		}

		/// <summary>
		/// Entscheidet darueber, ob von der aktuellen Vorlage eine Kopie gespeichert
		/// werden kann.
		/// </summary>
		/// <returns>True, falls die aktuelle Vorlage gespeichert werden kann, ansonsten
		/// False.</returns>
		public Boolean CanCreateNewTemplate()
		{
			Boolean available = false;
			return available;
		}

		/// <summary>
		/// Erstellt eine neue Vorlage.
		/// </summary>
		/// <returns>Die erstellte Vorlagendatei.</returns>
		public TemplateFile CreateNewTemplate()
		{
			TemplateFile file = null;
			return file;
		}
	}
}
