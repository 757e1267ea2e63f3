/*
 * Base for the cell classes. It builds a "cell" element through GroupElement and exposes its
 * attributes (type, option, enabled, enable, disable, col-span, tooltip, max-width-group) as
 * properties over GetAttribute and SetAttribute. Subclasses pass their type string to the
 * constructor and add properties of their own in the same style. Type can be set only from this
 * class or a subclass, and Option only from this class. ColSpan differs from the rest: it keeps
 * its value in a field and writes the attribute as a side effect.
 */
using System;
using System.Globalization;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class OptionCellXml : GroupElement
    {
        /// <summary>
        /// Holds the cached column span. ColSpan's getter returns this field rather than the
        /// attribute, and 0 stands for no span.
        /// </summary>
        int _colSpanValue = 0;

        #region Properties

        public string Type
        {
            get { return GetAttribute(XmlTags.Type); }
            protected set { SetAttribute(XmlTags.Type, value); }
        }


        public string Option
        {
            get { return GetAttribute(XmlTags.Option); }
            private set { SetAttribute(XmlTags.Option, value); }
        }


        /// <summary>
        /// Enabled, Enable and Disable map to three separate attributes. Their values are stored as
        /// given, with no parsing or checks.
        /// </summary>
        public String Enabled
        {
            get { return GetAttribute(XmlTags.Enabled); }
            set { SetAttribute(XmlTags.Enabled, value); }
        }

        public String Enable
        {
            get
            {
                return GetAttribute(XmlTags.Enable);
            }

            set
            {
                SetAttribute(XmlTags.Enable, value);
            }
        }

        public String Disable
        {
            get
            {
                return GetAttribute(XmlTags.Disable);
            }

            set
            {
                SetAttribute(XmlTags.Disable, value);
            }
        }

        public int ColSpan
        {
            get
            {
                return _colSpanValue;
            }

            set
            {
                // Values of 0 or below clamp to 0. For example, ColSpan = -3 stores 0 and passes
                // null for the attribute, while ColSpan = 2 stores 2 and writes col-span="2".
                if (value > 0)
                {
                    _colSpanValue = value;
                }
                else
                {
                    _colSpanValue = 0;
                }

                if (_colSpanValue > 0)
                {
                    // The invariant culture keeps the written number independent of the current
                    // culture.
                    SetAttribute(
                        XmlTags.ColSpan, _colSpanValue.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    SetAttribute(XmlTags.ColSpan, null); // Remove
                }
            }
        }

        /// <summary>
        /// ToolTip and MaxWidthGroup are plain string pass-throughs to their attributes.
        /// </summary>
        public String ToolTip
        {
            get
            {
                return GetAttribute(XmlTags.ToolTip);
            }

            set
            {
                SetAttribute(XmlTags.ToolTip, value);
            }
        }

        public String MaxWidthGroup
        {
            get
            {
                return GetAttribute(XmlTags.MaxWidthGroup);
            }

            set
            {
                SetAttribute(XmlTags.MaxWidthGroup, value);
            }
        }

        #endregion Properties


        #region Construction


        public OptionCellXml(string xmlTypeIdentfier, string option, int colSpan)
            : base("cell")
        {
            // Type is set before Option and col-span. Subclasses such as NumTextBoxCellXml
            // overwrite Type afterwards in their own constructors.
            Type = xmlTypeIdentfier;
            Option = option;

            // For 0 or less the setter is skipped, so the field stays 0 and no col-span attribute
            // is touched.
            if (colSpan > 0)
                ColSpan = colSpan;
        }


        public OptionCellXml(string xmlTypeIdentfier, string option) : this (xmlTypeIdentfier, option, 0)
        {
        }


        #endregion // Construction


        #region Nested Types


        static class XmlTags
        {
            public static string Type = "type";
            public static string Option = "option";
            public static string Enabled = "enabled";
            public static string Enable = "enable";
            public static string Disable = "disable";
            public static string ColSpan = "col-span";
            public static string ToolTip = "tooltip";
            public static string MaxWidthGroup = "max-width-group";
        }


        #endregion // Nested Types
    }
}
