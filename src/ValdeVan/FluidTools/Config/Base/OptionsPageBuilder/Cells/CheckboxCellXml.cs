/*
 * Describes a checkbox cell of type "checkbox" with a "text" attribute and an optional
 * "appearance" attribute. AppearanceButton maps true to appearance="button" and false to passing
 * null for that attribute, so only the exact string "button" reads back as true.
 */
using System;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class CheckboxCellXml : OptionCellXml
    {
        #region Properties

        public string Text
        {
            get { return GetAttribute(XmlTags.Text); }
            set { SetAttribute(XmlTags.Text, value); }
        }


        public bool AppearanceButton
        {
            get
            {
                String appearance = GetAttribute(XmlTags.Appearance);
                // This is a case-sensitive compare, so "Button" or a missing attribute both give
                // false. The flag checks in the spin and textbox cells compare without regard to
                // case.
                if (appearance == XmlTags.Button)
                    return true;

                return false;
            }

            set
            {
                // Writing false passes null instead of a value, so appearance="false" is never
                // written.
                if (value)
                    SetAttribute(XmlTags.Appearance, XmlTags.Button);
                else
                    SetAttribute(XmlTags.Appearance, null);
            }
        }


        #endregion Properties



        #region Construction


        public CheckboxCellXml(string option, string text, int colSpan)
            : base("checkbox", option, colSpan)
        {
            Text = text;
        }


        /// <summary>
        /// A colSpan of 0 leaves the cell without a col-span attribute.
        /// </summary>
        public CheckboxCellXml(string option, string text)
            : this (option, text, 0)
        {
        }


        #endregion // Construction


        #region Nested Types


        protected static class XmlTags
        {
            public static string Text = "text";
            public static string Appearance = "appearance";
            public static string Button = "button";
        }


        #endregion // Nested Types
    }
}
