/*
 * Describes a label cell of type "label" whose displayed text is stored in a "text" attribute.
 */
namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class LabelCellXml : OptionCellXml
    {
        #region Properties

        public string Text
        {
            get { return GetAttribute(XmlTags.Text); }
            set { SetAttribute(XmlTags.Text, value); }
        }

        #endregion Properties

        #region Construction


        public LabelCellXml(string option, string text, int colSpan)
            : base("label", option, colSpan)
        {
            // Set after the base constructor has written the type, option and any col-span
            // attribute.
            Text = text;
        }


        public LabelCellXml(string option, string text)
            : this (option, text, 0)
        {
        }


        #endregion // Construction



        #region Nested Types


        protected static class XmlTags
        {
            public static string Text = "text";
        }


        #endregion // Nested Types
    }
}
