/*
 * Holds the element and value names used to read and write settings. XmlTags gives the current XML
 * names and LegacyXmlTags the older ones, and RegistryEntries reuses the legacy names.
 */
using ValdeVan.FluidTools.Config.Base;
using ValdeVan.FluidTools.Config.Base.IO;
using ValdeVan.FluidTools.Config.Base.Options;

namespace FTLib.Options
{
    internal static class FTSettingsReaderWriterConsts
    {
        /// <summary>
        /// Current XML names, lower-case and hyphenated, so they differ from the legacy spelling,
        /// for example line-style against LineStyle.
        /// </summary>
        public static class XmlTags
        {
            public static string Layer = "layer";
            public static string Description = "description";
            public static string Color = "color";
            public static string LineStyle = "line-style";
            public static string PenWidth = "pen-width";
            public static string Visible = "visible";
            public static string Editable = "editable";
            public static string Ident = "ident";
            public static string Name = "name";
            public static string Show = "show";
            public static string Frame = "frame";
            public static string FrameType = "frame-type";
            public static string DesignationPos = "designation-pos";
            public static string Tag = "tag";
        }
        /// <summary>
        /// Registry value names of a drawing layer: the prefix and the layer index give the
        /// description ("Layer12"), a suffix gives each further field ("Layer12Color",
        /// "Layer12Visible"), the same names the older settings files used (LegacyXmlTags).
        /// </summary>
        public static class RegistryEntries
        {
            public static string NamerPrefix = LegacyXmlTags.Layer;
            public static string NamerLineStyle = LegacyXmlTags.LineStyle;
            public static string NamerPenWidth = LegacyXmlTags.PenWidth;
            public static string NamerColor = LegacyXmlTags.Color;
            public static string NamerVisible = LegacyXmlTags.Visible;
            public static string NamerEditable = LegacyXmlTags.Editable;
        }
        #region LegacyXmlTags
        /// <summary>
        /// Older names, capitalised with no separators; RegistryEntries takes its values from these
        /// fields.
        /// </summary>
        public static class LegacyXmlTags
        {
            public static string Layer = "Layer";
            public static string LineStyle = "LineStyle";
            public static string PenWidth = "PenWidth";
            public static string Color = "Color";
            public static string Visible = "Visible";
            public static string Editable = "Editable";
        }
        #endregion
    }
}
