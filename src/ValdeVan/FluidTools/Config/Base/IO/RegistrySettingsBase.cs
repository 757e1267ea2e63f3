/*
 * Holds the naming scheme shared by RegistrySettingsReader and RegistrySettingsWriter, so a value
 * written under a name is looked up again under the same name. Most names are built by adding a
 * postfix to an option's identifier or to a numbered prefix such as "Window2". The numbered
 * helpers take a zero-based index and return one-based names.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
	public abstract class RegistrySettingsBase
	{
        protected static readonly string ValuePostfix = "Value";
        protected static readonly string UnitPostfix = "Unit";

        protected static readonly string PointXPostfix = "X";
        protected static readonly string PointYPostfix = "Y";
        protected static readonly string SizeWidthPostfix = "Width";
        protected static readonly string SizeHeigntPostfix = "Height";

        protected static readonly string WindowStatePrefix = "Window";
        protected static readonly string ScrollXPostfix = "ScrollX";
        protected static readonly string ScrollYPostfix = "ScrollY";
        protected static readonly string MinimizedPostfix = "Minimized";
        protected static readonly string MaximizedPostfix = "Maximized";
        protected static readonly string ShowIndexPostfix = "ShowIndex";
        protected static readonly string ZoomPostfix = "Zoom";

        protected static readonly string FileName = "FileName";
        
        /// <summary>
        /// Turns a zero-based index into a one-based name: index 0 gives "Tab1" and index 2 gives
        /// "Tab3".
        /// </summary>
        protected static string GetTabName(int index)
        {
            return string.Concat("Tab", index + 1);
        }

        /// <summary>
        /// Uses the same one-based numbering as GetTabName: index 0 gives "ExpandedFolder1".
        /// </summary>
        protected static string GetExpandedFolderName(int index)
        {
            return string.Concat("ExpandedFolder", index + 1);
        }

        protected static readonly string DatabaseStatePrefix = "Database";
        protected static readonly string TranslationTableStatePrefix = "TransTable";

        protected static readonly string KeyPostfix = "Key";

	}
}
