/*
 * Describes a numeric textbox cell built on TextCellXmlBase. It replaces the base type with
 * "num-textbox" and adds a min-max-tooltip flag that is stored as the value "true" or left unset.
 */
using System;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class NumTextBoxCellXml : TextCellXmlBase
    {
        #region Properties

        public bool MinMaxTooltip
        {
            get
            {
                String minMaxTooltip = GetAttribute(XmlTags.MinMaxTooltip);
                // The compare ignores case, so "TRUE" also counts. A missing attribute is null,
                // compares unequal and reads as false.
                bool isTrue =
                    String.Equals(minMaxTooltip, "true", StringComparison.OrdinalIgnoreCase);

                if (isTrue)
                    return true;

                return false;
            }

            set
            {
                // Clearing the flag passes null rather than "false", so only the true case leaves
                // an attribute value.
                if (value)
                    SetAttribute(XmlTags.MinMaxTooltip, "true");
                else
                    SetAttribute(XmlTags.MinMaxTooltip, null);
            }
        }


        #endregion Properties



        #region Construction


        public NumTextBoxCellXml(string option, int colSpan)
            : base(option, colSpan)
        {
            // The base constructor has already set Type to "textbox". This line runs after it and
            // replaces that value, so the written type is "num-textbox".
            Type = "num-textbox";
        }


        public NumTextBoxCellXml(string option)
            : this(option, 0)
        {
        }


        #endregion // Construction


        #region Nested Types


        static class XmlTags
        {
            public static string MinMaxTooltip = "min-max-tooltip";
        }


        #endregion // Nested Types
    }
}
