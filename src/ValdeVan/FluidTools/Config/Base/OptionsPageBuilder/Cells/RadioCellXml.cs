/*
 * Describes a radio cell of type "radio" with two optional attributes, flow-direction and
 * appearance. FlowDirection keeps the enum value in a field and writes the attribute only for
 * values other than TopDown, so a default cell has no flow-direction attribute. AppearanceButton
 * works like the checkbox version: it writes "button" or passes null.
 */
using System;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class RadioCellXml : OptionCellXml
    {
        #region Properties

        public FlowDirectionType FlowDirection
        {
            get { return _flowDirection; }

            set
            {
                _flowDirection = value;

                // TopDown is treated as the default and passes null. Every other value is written
                // as text.
                if (_flowDirection != FlowDirectionType.TopDown)
                    SetAttribute(XmlTags.FlowDirection, _flowDirection.ToString("g").ToLowerInvariant());
                else
                    SetAttribute(XmlTags.FlowDirection, null); // Remove
            }
        }


        public bool AppearanceButton
        {
            get
            {
                String appearance = GetAttribute(XmlTags.Appearance);
                // This is a case-sensitive compare, so only the exact value "button" reads as
                // true.
                if (appearance == XmlTags.Button)
                    return true;

                return false;
            }

            set
            {
                if (value)
                    SetAttribute(XmlTags.Appearance, XmlTags.Button);
                else
                    SetAttribute(XmlTags.Appearance, null);
            }
        }


        #endregion Properties



        /// <summary>
        /// Starts at TopDown, the enum's first member, which matches the unset attribute. The
        /// FlowDirection getter returns this field and never reads the attribute.
        /// </summary>
        FlowDirectionType _flowDirection;



        #region Construction


        public RadioCellXml(string option, int colSpan)
            : base("radio", option, colSpan)
        {
        }


        public RadioCellXml(string option)
            : this (option, 0)
        {
        }


        #endregion // Construction


        #region Nested Types


        protected static class XmlTags
        {
            public static string FlowDirection = "flow-direction";
            public static string Appearance = "appearance";
            public static string Button = "button";
        }


        public enum FlowDirectionType
        {
            TopDown,
            LeftToRight,
            RightToLeft,
            BottomUp,
        }


        #endregion // Nested Types
    }
}
