/*
 * Describes a spin cell of type "spin" with an optional read-only flag. The flag is written as
 * "true" when set and passed as null when cleared.
 */
using System;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class SpinCellXml : OptionCellXml
    {
        #region Properties

        public bool ReadOnly
        {
            get
            {
                String readOnly = GetAttribute(XmlTags.ReadOnly);
                // The compare ignores case, so "True" reads as true. A missing attribute compares
                // unequal to "true" and reads as false.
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

        #endregion Properties

        #region Construction


        public SpinCellXml(string option, int colSpan)
            : base("spin", option, colSpan)
        {
        }


        public SpinCellXml(string option)
            : this(option, 0)
        {
        }


        #endregion // Construction


        #region Nested Types


        protected static class XmlTags
        {
            public static string ReadOnly = "read-only";
        }


        #endregion // Nested Types
    }
}
