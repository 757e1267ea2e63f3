using System;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    /// <summary>
    /// Shared base of the text box cells. Used directly, it produces a plain "textbox" cell;
    /// subclasses change the type afterwards.
    /// </summary>
    public class TextCellXmlBase : OptionCellXml
    {
        #region Public 

        /// <summary>
        /// A null value is passed to SetAttribute, which the other setters use to remove an
        /// attribute.
        /// </summary>
        public string ErrorMessage
        {
            get { return GetAttribute(XmlTags.ErrorMessage); }
            set { SetAttribute(XmlTags.ErrorMessage, value); }
        }

        /// <summary>
        /// CueBanner is the text which must be shown in the control if no text 
        /// has been typed in or placed in the textbox.
        /// </summary>
        public string CueBanner
        {
            get { return GetAttribute(XmlTags.CueBanner); }
            set { SetAttribute(XmlTags.CueBanner, value); }
        }


        /// <summary>
        /// Read back with a case-insensitive match on "true". Setting false removes the attribute,
        /// so the XML never holds "false".
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                String readOnly = GetAttribute(XmlTags.ReadOnly);
                bool isTrue =
                    String.Equals(readOnly, "true", StringComparison.OrdinalIgnoreCase);

                if (isTrue)
                    return true;

                return false;
            }

            set
            {
                if (value)
                    SetAttribute(XmlTags.ReadOnly, "true");
                else
                    SetAttribute(XmlTags.ReadOnly, null);
            }
        }
        #endregion

        #region Construction


        public TextCellXmlBase(string option, int colSpan)
            : base ("textbox", option, colSpan)
        {
        }


        public TextCellXmlBase(string option) 
            : this(option, 0)
        {
        }


        #endregion // Construction


        #region Nested Types


        static class XmlTags
        {
            public static string ErrorMessage = "error-message";

            /// <summary>
            /// CueBanner is the text which must be shown in the control if no text 
            /// has been typed in or placed in the textbox.
            /// </summary>
            public static string CueBanner = "cue-banner";


            public static string ReadOnly = "read-only";
        }


        #endregion // Nested Types
    }
}
