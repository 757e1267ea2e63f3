/*
 * Describes a button cell. Its type attribute is fixed to "button", and the displayed text is kept
 * in a "text" attribute that the Text property reads and writes.
 */
namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class ButtonCellXml : OptionCellXml
    {
        #region Properties

        public string Text
        {
            get { return GetAttribute(XmlTags.Text); }
            set { SetAttribute(XmlTags.Text, value); }
        }

        #endregion Properties



        #region Construction


        public ButtonCellXml(string option, string text, int colSpan)
            : base("button", option, colSpan)
        {
            // Runs after the base constructor has already written the type, option and any
            // col-span attribute.
            Text = text;
        }


        /// <summary>
        /// A colSpan of 0 means the base constructor writes no col-span attribute.
        /// </summary>
        public ButtonCellXml(string option, string text)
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
