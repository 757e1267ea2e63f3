/*
 * Holds the settings of one Table2D row: a clamped height, a visibility flag and an optional cell
 * style that is registered with the owner table. Height reads as 0 while the row is hidden, but
 * the stored value is kept, and that stored value is what Save, the copy constructor and IsEqualTo
 * use. Assigning a style through CellStyle or OwnerTable pushes it into the table via
 * AddOrUpdateStyle. Load instead looks the style up by name in the table, so OwnerTable has to be
 * set before Load. GetEffectiveCellStyle combines the table's style with the row's.
 */
using System;
using System.Xml;
using ValdeVan.Common.Extensions;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Table.Base
{
    public class RowProperties : IRowProperties
    {
        /// <summary>
        /// Stored height, at least MinimumHeight when written through Height; the copy constructor
        /// copies it as is.
        /// </summary>
        private double m_height;
        public double Height
        {
            get
            {
                // A hidden row reports 0, while m_height keeps its value for when the row is shown
                // again.
                if (Visible)
                {
                    return m_height;
                }

                return 0;
            }
            set
            {
                // Clamps to MinimumHeight: setting 5 stores 10, setting 25 stores 25.
                m_height = (value >= MinimumHeight) ? value : MinimumHeight;
            }
        }

        protected Table2D m_OwnerTable;
        public Table2D OwnerTable { 
            get
            {
                return m_OwnerTable;
            }
            set
            {
                m_OwnerTable = value;

                // Registers an already assigned, named style with the new table, so the table
                // knows the style this row refers to.
                if (m_OwnerTable != null && m_cellStyle != null && !string.IsNullOrEmpty(m_cellStyle.Name))
                {
                    m_OwnerTable.AddOrUpdateStyle(m_cellStyle);
                }
            }
        }

        public static double MinimumHeight { get; } = 10.0;
        public static double DefaultHeight { get; } = 20.0;

        public bool Visible { get; set; }

        private CellStyle m_cellStyle;
        public CellStyle CellStyle { 
            get
            {
                return m_cellStyle;
            }
            set
            {
                m_cellStyle = value;

                // Without an owner table the style is only kept here; it is registered once
                // OwnerTable is set.
                if (m_OwnerTable != null)
                {
                    m_OwnerTable.AddOrUpdateStyle(m_cellStyle);
                }
            }
        }

        public RowProperties(Table2D ownerTable)
        {
            m_OwnerTable = ownerTable;
            // Goes through the setter, so DefaultHeight passes the same clamp as any other value.
            Height = DefaultHeight;
            Visible = true;
        }

        /// <summary>
        /// Virtual factory; a derived class can override it, like CreateCopy, to return its own
        /// type.
        /// </summary>
        public virtual IRowProperties Create(Table2D ownerTable)
        {
            IRowProperties instance = new RowProperties(ownerTable);
            return instance;
        }

        ////----------------------------------------------------------------------
        protected RowProperties(RowProperties rowProperties)
        {
            // The copy gets no owner table, so the style copy assigned below is not registered
            // with any table until OwnerTable is set.
            this.Visible = rowProperties.Visible;
            // Copies the raw height, bypassing both the clamp and the Visible check in Height.
            this.m_height = rowProperties.m_height;
            if (rowProperties.m_cellStyle != null)
            {
                this.CellStyle = rowProperties.m_cellStyle.CreateCopy();
            }
        }

        ////----------------------------------------------------------------------
        public virtual IRowProperties CreateCopy()
        {
            IRowProperties instance = new RowProperties(this);
            return instance;
        }

        ////----------------------------------------------------------------------

        private static class XmlTags
        {
            public const string Style = "style";
            public const string Height2 = "height";
            public const string Visible = "visible";
        }

        public bool Save(XmlNode node)
        {
            // A node with no owner document, such as an XmlDocument itself, is rejected with
            // false.
            if (node.OwnerDocument == null)
            {
                return false;
            }

            try
            {
                if (m_cellStyle != null)
                {
                    // Only the style name is written; Load resolves it back through the owner
                    // table.
                    node.AddAttribute(XmlTags.Style, m_cellStyle.Name);
                }

                // The raw height is saved even for hidden rows, so it survives a hide, save and
                // load.
                node.AddAttribute(XmlTags.Height2, m_height);

                // Visible is written only when false, matching Load's default of true.
                if (Visible == false)
                {
                    node.AddAttribute(XmlTags.Visible, Visible);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in RowProperties.Save: " + exception.Message);
                return false;
            }

            return true;
        }

        //--------------------------------------------------------------
        public bool Load(XmlNode node)
        {
            try
            {
                var styleName = node.GetAttributeAsString(XmlTags.Style, "");
                // Without an owner table the current style is left unchanged; the field is set
                // directly, so AddOrUpdateStyle is not called here.
                if (OwnerTable != null) { m_cellStyle = OwnerTable.GetStyle(styleName); }

                // Uses the setter, so a stored value below MinimumHeight is raised to it, and a
                // missing attribute gives DefaultHeight.
                Height = node.GetAttributeAsDouble(XmlTags.Height2, DefaultHeight);
                Visible = node.GetAttributeAsBool(XmlTags.Visible, true);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in RowProperties.Load: " + exception.Message);
                return false;
            }

            return true;
        }
        public CellStyle GetEffectiveCellStyle()
        {
            try
            {
                // When only one of the two styles exists, a copy of that style is returned
                // directly.
                if (m_cellStyle == null && OwnerTable != null)
                {
                    return OwnerTable.CellStyle.CreateCopy();
                }

                if (m_cellStyle != null && OwnerTable == null)
                {
                    return m_cellStyle.CreateCopy();
                }

                // Reached when both styles exist or neither does: the table style is merged first
                // and the row style after it into a fresh CellStyle.
                CellStyle e = new CellStyle(null);

                if (OwnerTable != null)
                {
                    CellStyle tableStyle = OwnerTable.CellStyle;
                    e.MergeStyles(tableStyle);
                }

                e.MergeStyles(m_cellStyle);
                return e;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in RowProperties.GetEffectiveCellStyle: " + exception.Message);
            }

            // Any failure yields null, so callers must handle a null style.
            return null;
        }

        //--------------------------------------------------------------
        public bool HasCellStyle(string name)
        {
            try
            {
                if (m_cellStyle == null)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(name))
                {
                    return false;
                }
                // Ordinal and case-insensitive, so "Header" matches "header".
                if (name.Equals(m_cellStyle.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in RowProperties.HasCellStyle: " + exception.Message);
            }

            return false;
        }
        //--------------------------------------------------------------
        public bool IsEqualTo(IRowProperties rowProperties)
        {
            try
            {
                // Only RowProperties instances can compare equal; null or another IRowProperties
                // implementation gives false.
                RowProperties other = rowProperties as RowProperties;

                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                if (this.Visible != other.Visible)
                {
                    return false;
                }

                // Stored heights are compared with a 0.001 tolerance, so 20.0 and 20.0005 count as
                // equal and hidden rows still differ by height; OwnerTable is not compared.
                if (Math.Abs(m_height - other.m_height) > 0.001)
                {
                    return false;
                }

                // Two null styles count as equal, while one null and one set do not.
                if (m_cellStyle == null && other.m_cellStyle != null)
                {
                    return false;
                }
                if (m_cellStyle != null && other.m_cellStyle == null)
                {
                    return false;
                }
                if (m_cellStyle != null && !m_cellStyle.IsEqualTo(other.m_cellStyle))
                {
                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in RowProperties.IsEqualTo: " + exception.Message);
            }
            return false;
        }
    }
}
