using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.Table.Base
{
    /// <summary>
    /// Base model of one table cell: spans, alignment, an optional own style layered over the row
    /// style, borders, padding and a background image. Subclasses supply the content and how it is
    /// copied, saved and loaded.
    /// </summary>
    public abstract class CellBase : IVisitableByTableVisitor
    {
        // Special style of this cell; null if the cell has no own style.

        protected CellStyle _cellStyle;


        ///************************* Section: Abstract Methods *************************///

        /// <summary>
        /// Creates a deep copy of this cell.
        /// </summary>
        /// <returns>Deep copy of this cell.</returns>
        public abstract CellBase CreateCopy();

        /// <summary>
        /// Returns a copy of Content for the copy constructor, so a copied cell does not share its
        /// content object with the source.
        /// </summary>
        public abstract object CopyContent();

        /// <summary>
        /// Called last by Save, after spans, padding and borders have been written to cellNode.
        /// </summary>
        protected abstract bool AppendContent(XmlNode cellNode, bool exportInternalLinkReferences);

        protected abstract void LoadContent(XmlNode cellNode);

        public abstract void Accept(ITableVisitor visitor);


        ///************************* Section: Properties *************************///

        /// <summary>
        /// Gets or sets the Table2D instance that owns this Cell
        /// </summary>
        public Table2D OwnerTable { get; set; }


        /// <summary>
        /// Falls back to (0, 0) when the cell has no owner table or the table does not report a
        /// position for it, so a detached cell looks like it sits in the first row and column.
        /// </summary>
        public Position Position
        {
            get
            {
                // Recomputed on every read; Row and Column each call this getter again.
                Position position;
                if (OwnerTable != null && OwnerTable.GetCellPosition(this, out position))
                    return position;
                return new Position(0, 0);
            }
        }

        public int Row => Position.Row;

        public int Column => Position.Column;



        /// <summary>
        /// Gets or sets the row span of the Cell. The RowSpan is always greater than or equal to 1
        /// </summary>
        public int RowSpan { get; private set; }

        /// <summary>
        /// Gets or sets the column span of the Cell. The ColSpan is always greater than or equal to 1
        /// </summary>
        public int ColSpan { get; private set; }

        /// <summary>
        /// Returns the width of this Cell by adding together all column width affected by this cell
        /// </summary>
        public double Width
        {
            get
            {
                if (OwnerTable == null)
                    return 0;

                double width = 0;
                // Sums the widths of every column the cell spans, starting at its own column. For
                // example, a cell at column 2 with ColSpan 3 adds the widths of columns 2, 3 and
                // 4, so 40 + 60 + 50 gives 150.
                for (int i = 0; i < ColSpan; i++)
                    width += OwnerTable.Columns[Column + i].Width;
                return width;
            }
        }

        /// <summary>
        /// Returns the height of this Cell by adding together all row heights affected by this cell
        /// </summary>
        public double Height
        {
            get
            {
                if (OwnerTable == null)
                    return 0;

                double height = 0;
                // Same rule as Width, but for rows: RowSpan rows are added, starting at the cell's
                // own row.
                for (int i = 0; i < RowSpan; i++)
                    height += OwnerTable.Rows[Row + i].Height;
                return height;
            }
        }

        /// <summary>
        /// Returns whether this cell is a merged cell (including vertically and horizontally merged cells)
        /// </summary>
        public bool IsMergedCell
            => RowSpan > 1 || ColSpan > 1;

        /// <summary>
        /// Gets or sets the value of this TableCell
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// Gets or sets the horizontal alignment of this Cell
        /// </summary>
        public PositioningAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Gets or sets the vertical alignment of this Cell
        /// </summary>
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Gets or sets the flag for this cell if the content is a link.
        /// </summary>
        public bool IsLink { get; set; }

        /// <summary>
        /// image in cell background
        /// </summary>
        public CellImage BackgroundImage { get; set; }

        /// <summary>
        /// Getting or setting for current effective CellStyle object.
        /// The original row style will not be modified by the changes of the styles of a cell.
        /// </summary>
        public CellStyle CellStyle {
            // Reading this property creates an empty own style on demand, which makes HasCellStyle
            // true from then on. Code that only wants to look at the style should use
            // GetEffectiveCellStyle or check HasCellStyle first.
            get { return _cellStyle ?? (_cellStyle = new CellStyle()); }
            // Assigning null is ignored, so once a cell has its own style this setter can never
            // remove it.
            set { if (value != null) _cellStyle = value; }
        }

        /// <summary>
        /// Returns true, if a special style for this cell is defined.
        /// </summary>
        public bool HasCellStyle => _cellStyle != null;

        /// <summary>
        /// additional area around the text
        /// </summary>
        public CellSpacing Padding { get; set; }

        /// <summary>
        /// borders of the cell
        /// </summary>
        public readonly CellBorderCollection Borders = new CellBorderCollection();


        ///************************* Section: Constructors *************************///

        protected CellBase()
        {
            // Both spans start at 1; Resize and the single-span defaults in Save and Load rely on
            // 1 being the smallest span.
            RowSpan = 1;
            ColSpan = 1;
            Content = null;
            // Left and Middle are the defaults that AddStyles leaves out of the XML and that
            // LoadStyles falls back to, so all three places must agree.
            HorizontalAlignment = PositioningAlignment.Left;
            VerticalAlignment = VerticalAlignment.Middle;

        }

        /// <summary>
        /// Deep copy: style, background image, borders and padding are cloned, while the owner
        /// table is shared. The copy reports the source's position only if the table knows about
        /// this new instance.
        /// </summary>
        protected CellBase(CellBase copy)
        {
            OwnerTable = copy.OwnerTable;

            if (copy._cellStyle != null) _cellStyle = copy._cellStyle.CreateCopy();
            RowSpan = copy.RowSpan;
            ColSpan = copy.ColSpan;
            // Uses the source's CopyContent, so each subclass decides how deep the content copy
            // goes.
            Content = copy.CopyContent();
            IsLink = copy.IsLink;
            HorizontalAlignment = copy.HorizontalAlignment;
            VerticalAlignment = copy.VerticalAlignment;

            if (copy.BackgroundImage != null) BackgroundImage = copy.BackgroundImage.CreateCopy();

            // Assigning a readonly field is only possible inside a constructor; this replaces the
            // empty collection the field initializer created.
            Borders = copy.Borders.CreateCopy();

            if (copy.Padding != null) Padding = copy.Padding.CreateCopy();
        }

        ///************************* Section: Methods *************************///


        public void AdoptBordersFrom(CellBase cell)
        {
            if (cell == null)
                return;

            try
            {
                if (cell.Borders.HasLeftBorder)
                    Borders.Left = cell.Borders.Left;
                if (cell.Borders.HasRightBorder)
                    Borders.Right = cell.Borders.Right;
                if (cell.Borders.HasTopBorder)
                    Borders.Top = cell.Borders.Top;
                if (cell.Borders.HasBottomBorder)
                    Borders.Bottom = cell.Borders.Bottom;

            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.AdoptBordersFrom: " + exception.Message);
            }
        }

        /// <summary>
        ///  Return the effective CellStyle object for this cell.
        /// </summary>
        /// <returns>
        /// returns a new or the cell style object; nothing (null) if an error occurs
        /// </returns>
        public CellStyle GetEffectiveCellStyle()
        {
            // Four cases: own style only gives a copy of it; row style only gives the row's style;
            // both give a new style with the row style merged in first and the cell style merged
            // over it; with neither, an empty style comes back. Returns null on an exception, and
            // the FontColor, BackgroundColor and border color helpers do not check for that.
            try
            {
                // This path indexes Rows[Row] without the bounds check used further down.
                if (_cellStyle == null && OwnerTable != null)
                    return OwnerTable.Rows[Row].GetEffectiveCellStyle();
                if (_cellStyle != null && OwnerTable == null)
                    return _cellStyle.CreateCopy();
                
                CellStyle theCellStyle = new CellStyle((string)null);
                if(OwnerTable != null && OwnerTable.Rows.Count > Row)
                {
                    CellStyle theRowStyle = OwnerTable.Rows[Row].GetEffectiveCellStyle();
                    theCellStyle.MergeStyles(theRowStyle);
                }
                // Merged after the row style, so values set on the cell are applied over the row's
                // values.
                theCellStyle.MergeStyles(_cellStyle);
                return theCellStyle;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.: " + exception.Message);
            }

            return null;
        }

        /// <summary>
        /// Resize this cell by changing ColSpan and RowSpan
        /// </summary>
        /// <param name="newRowSpan">New row span</param>
        /// <param name="newColSpan">New column span</param>
        public void Resize(int newRowSpan, int newColSpan)
        {
            // A span of zero or less becomes 1. Nothing checks that the new span stays inside the
            // table, which Width and Height rely on.
            RowSpan = newRowSpan > 0 ? newRowSpan : 1;
            ColSpan = newColSpan > 0 ? newColSpan : 1;
        }

        /// <summary>
        /// Compares the provided CellBase object with this cell instance.
        /// </summary>
        /// <param name="other">Cell to compare this cell to.</param>
        /// <param name="checkPosition">Set true to check if the two cells are in the same position.</param>
        /// <returns>Returns True if the provided Cell is equal to this cell.</returns>
        public virtual bool IsEqualTo(CellBase other, bool checkPosition = true)
        {
            // Content is compared with object.Equals, so reference-type content only counts as
            // equal if its type overrides Equals. IsLink and BackgroundImage are not part of the
            // comparison.
            try
            {
                if (other == null)
                    return false;
                if (other == this)
                    return true;

                // If requested, check if the two cells are in the same position
                if ((checkPosition) && Row != other.Row) return false;
                if ((checkPosition) && Column != other.Column) return false;

                if (RowSpan != other.RowSpan) return false;
                if (ColSpan != other.ColSpan) return false;
                if (!Equals(Content, other.Content)) return false;

                // A cell with no own style and a cell with an own style never match, even when
                // that style is empty.
                if ((_cellStyle == null && other._cellStyle != null) || (_cellStyle != null && other._cellStyle == null)) return false;
                if (_cellStyle != null && !_cellStyle.IsEqualTo(other._cellStyle)) return false;
                if (HorizontalAlignment != other.HorizontalAlignment) return false;
                if (VerticalAlignment != other.VerticalAlignment) return false;
                if (!Borders.IsEqualTo(other.Borders)) return false;
                if ((Padding == null && other.Padding != null) || (Padding != null && other.Padding == null)) return false;
                if ((Padding!= null) && !Padding.IsEqualTo(other.Padding)) return false;

            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.IsEqualTo(CellBase, bool): " + exception.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a XML Element and adds the Cell object
        /// </summary>
        /// <param name="circDoc">XML document used to create a XML element.</param>
        /// <returns>XML Cell Element representing the TableCell.</returns>
        public XmlElement Save(XmlDocument circDoc, int colSpanOffset, bool exportInternalLinkReferences)
        {
            // colSpanOffset changes only the written span, not ColSpan itself. If the adjusted
            // span is 0 or less the cell is not written at all and null is returned. For example,
            // ColSpan 2 with offset -2 is skipped, and with offset -1 it is written without a
            // colspan attribute.
            if (ColSpan + colSpanOffset <= 0)
            {
                return null;
            }

            XmlElement result = circDoc.CreateElement(XmlTags.Cell);
            // Any exception from here on is only traced, and the element is still returned,
            // possibly with only some of its parts written.
            try
            {
                // Spans of 1 are left out, which matches the default of 1 that Load uses.
                if (RowSpan != 1)
                {
                    result.AddAttribute(XmlTags.RowSpan, RowSpan);
                }
                if (ColSpan + colSpanOffset != 1)
                {
                    result.AddAttribute(XmlTags.ColSpan, ColSpan + colSpanOffset);
                }

                if (Padding != null)
                {
                    Padding.Save(result, XmlTags.Padding);
                }
                Borders.Save(result);
                AppendContent(result, exportInternalLinkReferences);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.Save: " + exception.Message);
            }

            return result;
        }

        /// <summary>
        /// Loads the information pertaining to a TableCell object from the XML description.
        /// </summary>
        /// <param name="cellNode">XML element which is the current starting node relative to the actual definition of collumn and column span.</param>
        public void Load(XmlNode cellNode)
        {
            try
            {
                // Read as given, with no check for values below 1. Resize is what enforces the
                // minimum of 1.
                RowSpan = cellNode.GetAttributeAsInt(XmlTags.RowSpan, 1);
                ColSpan = cellNode.GetAttributeAsInt(XmlTags.ColSpan, 1);

                Padding = CellSpacing.Load(cellNode, XmlTags.Padding);
                // Replaces all four borders, so borders already on the cell are never kept
                // alongside the loaded ones.
                Borders.Load(cellNode);

                LoadContent(cellNode);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in CellBase.Load: " + e.Message);
            }
        }

        // add attributes for special cell style to cell node
        protected virtual void AddStyles(XmlNode node)
        {
            try
            {
                if (node == null || node.OwnerDocument == null)
                    return;

                if (_cellStyle != null) _cellStyle.Save(node);
                if (HorizontalAlignment != PositioningAlignment.Left)
                    node.AddAttribute(XmlTags.HAlign, (string)HorizontalAlignment);
                if (VerticalAlignment != VerticalAlignment.Middle)
                    node.AddAttribute(XmlTags.VAlign, (string)VerticalAlignment);
                if (IsLink)
                    node.AddAttribute(XmlTags.IsLink, IsLink);

                // export background image
                if (BackgroundImage != null)
                {
                    // For a resource the reference attribute holds the resource identifier;
                    // otherwise it holds the file path. LoadBackgroundImage tells the two apart by
                    // looking for a binary entry with that identifier in the document.
                    if (BackgroundImage.IsResource)
                        node.AddAttribute(XmlTags.BackgroundImage, BackgroundImage.ResourceIdent);
                    else
                        node.AddAttribute(XmlTags.BackgroundImage, BackgroundImage.FilePath);

                    if (!string.IsNullOrEmpty(BackgroundImage.FilePath))
                        node.AddAttribute(XmlTags.BackgroundImagePath, BackgroundImage.FilePath);

                    if (BackgroundImage.SizeMode != ImageAlignment.Zoom)
                        node.AddAttribute(XmlTags.BackgroundImageSizeMode, (string)BackgroundImage.SizeMode);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.AddStyles: " + exception.Message);
            }
        }

        // load special cell style from cell node
        protected virtual void LoadStyles(XmlNode node)
        {
            try
            {
                if (node == null || node.OwnerDocument == null)
                    return;

                // The style is kept only when it differs from the default, so a node with no style
                // attributes leaves _cellStyle as it was; it is not reset to null.
                CellStyle style = new CellStyle();
                style.Load(node);
                if (!style.IsEqualTo(CellStyle.DefaultStyle))
                    _cellStyle = style;

                HorizontalAlignment = (PositioningAlignment)node.GetAttributeAsString(XmlTags.HAlign, (string)PositioningAlignment.Left);
                VerticalAlignment = (VerticalAlignment)node.GetAttributeAsString(XmlTags.VAlign, (string)VerticalAlignment.Middle);
                IsLink = node.GetAttributeAsBool(XmlTags.IsLink, false);
                LoadBackgroundImage(node);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.LoadStyles: " + exception.Message);
            }
        }

        /// <summary>
        /// Searches the whole document for a binary-data entry whose ident matches the reference
        /// exactly (case counts). If one is found the image is a resource; if not, the reference is
        /// taken as a file path.
        /// </summary>
        private void LoadBackgroundImage(XmlNode node)
        {
            try
            {
                if (node == null)
                    return;
                if (node.OwnerDocument == null)
                    return;

                string image = node.GetAttributeAsString(XmlTags.BackgroundImage, "");
                // With no reference attribute the current BackgroundImage is left unchanged.
                if (string.IsNullOrEmpty(image))
                    return;

                string path = node.GetAttributeAsString(XmlTags.BackgroundImagePath, "");

                ImageAlignment sizeMode = (ImageAlignment)node.GetAttributeAsString(XmlTags.BackgroundImageSizeMode, (string)ImageAlignment.Zoom);

                string xpath = "//section[@type='binary-data']/binary";

                XmlNode plugin = null;
                foreach (XmlNode binary in node.OwnerDocument.SelectNodes(xpath))
                {
                    if (string.Equals(binary.Attributes?[XmlTags.Ident]?.Value, image, StringComparison.Ordinal))
                    {
                        plugin = binary;
                        break;
                    }
                }
                CellImage backgroundImage;

                if (plugin != null)
                {
                    backgroundImage = new CellImage
                    {
                        SizeMode = sizeMode,
                        IsResource = true,
                        ResourceIdent = image,
                        FilePath = path
                    };
                }
                else
                {
                    backgroundImage = new CellImage
                    {
                        SizeMode = sizeMode,
                        IsResource = false,
                        FilePath = image,
                    };
                }
                BackgroundImage = backgroundImage;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.LoadBackgroundImage: " + exception.Message);
            }
        }

        /// <summary>
        /// The getter reads the effective (merged) style, while the setter writes to the cell's own
        /// style.
        /// </summary>
        public Color FontColor
        {
            get
            {
                return GetEffectiveCellStyle().FontColor;
            }
            set
            {
                // Setting the default color on a cell without its own style does nothing, so no
                // own style gets created just to hold a default value. Colors are compared by
                // ARGB, which ignores whether a color is named.
                if (_cellStyle == null && value.ToArgb() == CellStyle.DefaultStyle.FontColor.ToArgb())
                    return;

                CellStyle.FontColor = value;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return GetEffectiveCellStyle().FillColor;
            }
            set
            {
                // Same rule as FontColor, using the default fill color.
                if (_cellStyle == null && value.ToArgb() == CellStyle.DefaultStyle.FillColor.ToArgb())
                    return;

                CellStyle.FillColor = value;
            }
        }


        /// <summary>
        /// Transparent, compared by ARGB, means that no border color is set, so the border color
        /// from the effective style is used instead.
        /// </summary>
        public Color GetEffectiveBorderColor(Color borderColor)
        {
            Color effectiveColor;
            // try cell color
            if (borderColor.ToArgb() != Color.Transparent.ToArgb())
                effectiveColor = borderColor;
            else
                // try style color
                effectiveColor = GetEffectiveCellStyle().BorderColor;

            return effectiveColor;
        }

        /// <summary>
        /// Stores an absolute path, resolved against the current directory, as a non-resource
        /// image. Returns false when Path.GetFullPath rejects the name. The file is not checked to
        /// exist.
        /// </summary>
        public bool SetBackgroundImage(string imageFileName)
        {
            try
            {
                BackgroundImage = new CellImage
                {
                    SizeMode = ImageAlignment.Zoom,
                    FilePath = Path.GetFullPath(imageFileName),
                    IsResource = false
                };
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.SetBackgroundImage: " + exception.Message);
                return false;
            }
        }

        public void RemoveBackgroundImage()
        {
            try
            {
                BackgroundImage = null;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBase.RemoveBackgroundImage: " + exception.Message);
            }
        }

        ///************************* Section: Static members *************************///
        
        /// <summary>
        /// Helper class to cache the strings used In the XML description.
        /// </summary>
        private static class XmlTags
        {
            // Cell item tags
            public const string Cell = "cell";         
            public const string RowSpan = "rowspan";
            public const string ColSpan = "colspan";

            // Style node
            public const string HAlign = "halign";
            public const string VAlign = "valign";
            public const string IsLink = "is-link";

            // background image (must be grouped together)
            public const string BackgroundImage = "background-image"; // reference element
            public const string Section = "section";
            public const string Type = "type";
            public const string BinaryData = "binary-data";
            public const string Binary = "binary";
            public const string Ident = "ident";
            public const string BackgroundImageSizeMode = "bg-image-size-mode";
            public const string BackgroundImagePath = "bg-image-path"; // relative path to *.jpg, *.jpeg or *.png in resources!

            public const string Padding = "padding";
        }
    }
}
