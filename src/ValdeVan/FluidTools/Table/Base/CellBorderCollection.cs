/*
 * Holds the four optional borders of a table cell and carries them through copying, XML export and
 * import, comparison and color queries. Each side stays null until it is read or set. A side
 * counts as present only when its field is non-null and its thickness is above zero. Save writes
 * only the present sides, and Load clears all four before it reads the "borders" child. The Has
 * checks and the color methods read the fields directly, but the Left/Right/Top/Bottom getters
 * create a default border on first read, so IsEqualTo, which uses the getters, stores defaults in
 * sides that were unset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.Table.Base
{
    public class CellBorderCollection
    {
        /// <summary>
        /// Backing fields for the four sides; null means that side has never been read through its
        /// getter or has been cleared.
        /// </summary>
        private CellBorder _left;

        private CellBorder _right;

        private CellBorder _top;

        private CellBorder _bottom;

        /// <summary>
        /// Gets or sets the left border of a cell.
        /// </summary>
        public CellBorder Left
        {
            // Creating the border on first read lets callers set properties without a null check.
            // The read stores the new border in the field, so HasLeftBorder then depends on the
            // new border's thickness instead of staying false because the field is null.
            get { return _left ?? (_left = new CellBorder()); }
            // Null returns the side to the unset state. The assigned instance is stored by
            // reference, not copied.
            set { _left = value; }
        }

        /// <summary>
        /// A zero or negative thickness counts as no border, so Save skips that side even though
        /// the object exists.
        /// </summary>
        public bool HasLeftBorder => _left != null && _left.Thickness > 0;

        public CellBorder Right
        {
            get { return _right ?? (_right = new CellBorder()); }
            set { _right = value; }
        }

        public bool HasRightBorder => _right != null && _right.Thickness > 0;

        public CellBorder Top
        {
            get { return _top ?? (_top = new CellBorder()); }
            set { _top = value; }
        }

        public bool HasTopBorder => _top != null && _top.Thickness > 0;

        public CellBorder Bottom
        {
            get { return _bottom ?? (_bottom = new CellBorder()); }
            set { _bottom = value; }
        }

        public bool HasBottomBorder => _bottom != null && _bottom.Thickness > 0;
        
        /// <summary>
        /// Starts with all four sides unset.
        /// </summary>
        public CellBorderCollection()
        {
            
        }

        /// <summary>
        /// Each non-null side gets its own CreateCopy and null sides stay null, so the copy shares
        /// no border objects with the source. If a CreateCopy throws, the sides already copied are
        /// kept, the rest stay null, and the error only goes to trace.
        /// </summary>
        protected CellBorderCollection(CellBorderCollection copy)
        {
            try
            {
                if (copy._left != null)
                    _left = copy._left.CreateCopy();
                if (copy._right != null)
                    _right = copy._right.CreateCopy();
                if (copy._top != null)
                    _top = copy._top.CreateCopy();
                if (copy._bottom != null)
                    _bottom = copy._bottom.CreateCopy();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in CellBorderCollection.ctor(CellBorderCollection): " + e.Message);
            }
        }

        /// <summary>
        /// CellBase's copy constructor uses this to give the copied cell its own borders.
        /// </summary>
        public CellBorderCollection CreateCopy()
        {
            var cellBorderCollection = new CellBorderCollection(this);
            return cellBorderCollection;
        }

        public void Save(XmlNode node)
        {
            try
            {
                // An XmlDocument passed directly has no OwnerDocument, so saving onto the document
                // itself writes nothing.
                if (node == null || node.OwnerDocument == null)
                    return;

                // When no side is visible, no empty "borders" element is written, and a later Load
                // finds no child and leaves every side null.
                if (!HasLeftBorder && !HasRightBorder && !HasTopBorder && !HasBottomBorder)
                    return;

                XmlElement borders = node.OwnerDocument.CreateElement(XmlTags.borders);
                // Uses the fields, which the Has checks have already proven non-null, so saving
                // never triggers the getters' lazy creation.
                if (HasLeftBorder)
                    _left.Save(borders, XmlTags.left);
                if (HasRightBorder)
                    _right.Save(borders, XmlTags.right);
                if (HasTopBorder)
                    _top.Save(borders, XmlTags.top);
                if (HasBottomBorder)
                    _bottom.Save(borders, XmlTags.bottom);

                // The element is attached only after all sides are written. If a side's Save
                // throws, the partly filled element is dropped and the node stays unchanged.
                node.AppendChild(borders);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBorderCollection.Save: " + exception.Message);
            }
        }

        public bool Load(XmlNode parentNode)
        {
            try
            {
                // Clearing first means a node without "borders" removes any earlier borders
                // instead of keeping them. The chained assignment runs right to left, and every
                // setter receives null.
                Bottom = Left = Right = Top = null;

                // A bare name selects only a direct child called "borders". A null parentNode
                // throws here, and the method then returns false.
                XmlNode borders = parentNode.SelectSingleNode(XmlTags.borders);
                if (borders == null)
                    return true;

                // Each side is replaced by whatever CellBorder.Load returns for its child name, so
                // the Has checks afterwards depend on that result.
                Left = CellBorder.Load(borders, XmlTags.left);
                Right = CellBorder.Load(borders, XmlTags.right);
                Top = CellBorder.Load(borders, XmlTags.top);
                Bottom = CellBorder.Load(borders, XmlTags.bottom);
                // Returns true both when no "borders" child exists and after a full load; false
                // means an exception was traced and the sides may be only partly reset.
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBorderCollection.Load: " + exception.Message);
            }

            return false;
        }

        public bool IsEqualTo(CellBorderCollection other)
        {
            try
            {
                if (other == null)
                    return false;
                if (other == this)
                    return true;

                // Presence is compared first, then the borders through the getters. When Left is
                // unset in both collections, both Has checks are false, and the getters then
                // create a default Left in each, which are compared.
                if (HasLeftBorder != other.HasLeftBorder) return false;
                if (!Left.IsEqualTo(other.Left)) return false;
                if (HasRightBorder != other.HasRightBorder) return false;
                if (!Right.IsEqualTo(other.Right)) return false;
                if (HasTopBorder != other.HasTopBorder) return false;
                if (!Top.IsEqualTo(other.Top)) return false;
                if (HasBottomBorder != other.HasBottomBorder) return false;
                if (!Bottom.IsEqualTo(other.Bottom)) return false;
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBorderCollection.IsEqualTo: " + exception.Message);
            }

            return false;
        }

        /// <summary>
        /// All four sides receive the same instance, so changing one side's properties later
        /// changes every side. Passing null clears all four.
        /// </summary>
        public void SetAllBorders(CellBorder newBorder)
        {
            Left = newBorder;
            Right = newBorder;
            Top = newBorder;
            Bottom = newBorder;
        }

        /// <summary>
        /// Each set side whose color differs from CellBorder.Default's color by ARGB value is reset
        /// to that color. Returns true if at least one side changed; unset sides stay null.
        /// </summary>
        public bool ResetBorderColors()
        {
            try
            {
                bool result = false;
                if (_left != null && _left.Color.ToArgb() != CellBorder.Default.Color.ToArgb())
                {
                    _left.Color = CellBorder.Default.Color;
                    result = true;
                }
                if (_right != null && _right.Color.ToArgb() != CellBorder.Default.Color.ToArgb())
                {
                    _right.Color = CellBorder.Default.Color;
                    result = true;
                }
                if (_top != null && _top.Color.ToArgb() != CellBorder.Default.Color.ToArgb())
                {
                    _top.Color = CellBorder.Default.Color;
                    result = true;
                }
                if (_bottom != null && _bottom.Color.ToArgb() != CellBorder.Default.Color.ToArgb())
                {
                    _bottom.Color = CellBorder.Default.Color;
                    result = true;
                }
                return result;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBorderCollection.: " + exception.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns the distinct non-default colors of the set sides in the order left, right, top,
        /// bottom, or whatever was gathered before an exception. The default check compares ARGB
        /// values, but List.Contains uses Color equality, which also compares names. Color.Red and
        /// FromArgb(255, 255, 0, 0) can therefore both appear.
        /// </summary>
        public List<System.Drawing.Color> GetUsedBorderColors()
        {
            List<System.Drawing.Color> list = new List<System.Drawing.Color>();

            try
            {
                // fill list with used colors for borders
                if (_left != null && (_left.Color.ToArgb() != CellBorder.Default.Color.ToArgb()))
                {
                    if(!list.Contains(_left.Color))
                    {
                        list.Add(_left.Color);
                    }
                }
                if (_right != null && (_right.Color.ToArgb() != CellBorder.Default.Color.ToArgb()))
                {
                    if(!list.Contains(_right.Color))
                    {
                        list.Add(_right.Color);
                    }
                }
                if (_top != null && (_top.Color.ToArgb() != CellBorder.Default.Color.ToArgb()))
                {
                    if(!list.Contains(_top.Color))
                    {
                        list.Add(_top.Color);
                    }
                }
                if (_bottom != null && (_bottom.Color.ToArgb() != CellBorder.Default.Color.ToArgb()))
                {
                    if(!list.Contains(_bottom.Color))
                    {
                        list.Add(_bottom.Color);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellBorderCollection.GetUsedBorderColors: " + exception.Message);
            }

            return list;
        }

        /// <summary>
        /// Tag names: "borders" wraps one child for each present side, named left, right, top or
        /// bottom.
        /// </summary>
        private static class XmlTags
        {
            // Cell item tags
            public const string cell = "cell";
            public const string rowspan = "rowspan";
            public const string colspan = "colspan";

            // Style node
            public const string color = "color";
            public const string halign = "halign";
            public const string valign = "valign";

            // borders
            public const string borders = "borders";
            public const string left = "left";
            public const string right = "right";
            public const string top = "top";
            public const string bottom = "bottom";

            // for background image
            public const string Type = "type";
            public const string BinaryData = "binary-data";
            public const string Binary = "binary";
            public const string Ident = "ident";
            public const string BackgroundImageSizeMode = "bg-image-size-mode";
        }
    }
}
