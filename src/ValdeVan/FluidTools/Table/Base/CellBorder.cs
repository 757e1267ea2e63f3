using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.Table.Base
{
    /// <summary>
    /// Represents a border of a cell, with its color and its (geometric) thickness.
    /// </summary>
    public class CellBorder
    {
        /// <summary>
        /// The default border; a transparent border of thickness 0.6.
        /// </summary>
        public static readonly CellBorder Default = new CellBorder(Color.Transparent,
                                                                   0.6f);
        /// <summary>
        /// The no-border constant; a transparent (not existing?) border of thickness zero.
        /// </summary>
        public static readonly CellBorder NoBorder = new CellBorder(Color.Transparent,
                                                                    0);

        /// <summary>
        /// The element name itself is given by the caller of Save and Load.
        /// </summary>
        private static class XmlTags
        {
            public const string Thickness = "thickness";
            public const string Color = "color";
        }

        /// <summary>
        /// Gets or sets the color of this border.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the (geometric) thickness of this border.
        /// </summary>
        public float Thickness { get; set; }

        /// <summary>
        /// Creats a default instance, i.e. a transparent (non-existing?) border of thickness zero.
        /// </summary>
        public CellBorder()
            : this(Color.Transparent,
                   0)
        { }

        /// <summary>
        /// Creates an instance with the specified color and thickness.
        /// </summary>
        /// <param name="color">The color of the new border.</param>
        /// <param name="thickness">The thickness of the new border.</param>
        public CellBorder(Color color, float thickness)
        {
            Color = color;
            Thickness = thickness;
        }

        /// <summary>
        /// Creates an instance as copy of <paramref name="cellBorder"/>.
        /// </summary>
        /// <param name="cellBorder">The border to copy.</param>
        protected CellBorder(CellBorder cellBorder)
            : this(cellBorder.Color,
                   cellBorder.Thickness)
        { }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        public CellBorder CreateCopy()
        {
            // The copy takes only the color and the thickness, by way of the protected copy
            // constructor.
            var copy = new CellBorder(this);
            return copy;
        }

        /// <summary>
        /// Tests whether this instance has the same value as <paramref name="other"/>.
        /// </summary>
        /// <param name="other">The object to compare this one with.</param>
        /// <returns>True if the value of both objects is the same, false otherwise.</returns>
        public bool IsEqualTo(CellBorder other)
        {
            // Two borders count as equal when their colors have the same ARGB value and their
            // thicknesses differ by at most 0.001. For example, thicknesses of 0.6 and 0.6005 are
            // equal. The ARGB comparison also treats a named color and an unnamed color with the
            // same value as equal.
            try
            {
                if (other == null)
                {
                    return false;
                }

                // This is a reference comparison. The == operator is not overloaded in this class,
                // so it checks for the same instance.
                if (other == this)
                {
                    return true;
                }

                if (Color.ToArgb() != other.Color.ToArgb())
                {
                    return false;
                }

                if (Math.Abs(Thickness - other.Thickness) > 0.001)
                {
                    return false;
                }

                return true;
            }
            catch (Exception exc)
            {
                Trace.WriteLine($"Exception in CellBorder.IsEqualTo: {exc.Message}");
            }
            return false;
        }

        /// <summary>
        /// Saves this border to an XML node.
        /// </summary>
        /// <param name="node">The node to save the border to.</param>
        /// <param name="name">The name of the XML sub-node to save the border to.</param>
        public void Save(XmlNode node,
                         string name)
        {
            try
            {
                if (node == null)
                {
                    return;
                }

                var doc = node.OwnerDocument;
                if (doc == null)
                {
                    return;
                }

                // Thickness and color are each left out when they match Default, which is 0.6 and
                // transparent. Load fills in a missing value from Default, so the border comes
                // back with the same value.
                var settings = doc.CreateElement(name);

                // only save thickness if necessary
                if (Math.Abs(Thickness - Default.Thickness) > 0.001)
                {
                    settings.AddAttribute(XmlTags.Thickness,
                                          (double) Thickness);
                }

                // only save color if necessary
                if (Color.ToArgb() != Default.Color.ToArgb())
                {
                    settings.AddAttribute(XmlTags.Color,
                                          Color);
                }

                node.AppendChild(settings);
            }
            catch (Exception exc)
            {
                Trace.WriteLine($"Exception in CellBorder.Save: {exc.Message}");
            }
        }

        /// <summary>
        /// Loads a border.
        /// </summary>
        /// <param name="parentNode">The parent node to look for the border data.</param>
        /// <param name="name">The name of the XML node containing the border data.</param>
        /// <returns>The loaded border, or null if loading failed.</returns>
        public static CellBorder Load(XmlNode parentNode,
                                      string name)
        {
            try
            {
                var borderNode = parentNode.SelectSingleNode(name);
                if (borderNode != null)
                {
                    // The parameterless constructor gives thickness 0, but both values are set
                    // here, and an absent attribute falls back to Default. An element with no
                    // attributes therefore loads as a 0.6 transparent border, not as NoBorder.
                    var border = new CellBorder();

                    border.Thickness = (float) borderNode.GetAttributeAsDouble(XmlTags.Thickness,
                                                                               Default.Thickness);

                    border.Color = borderNode.GetAttributeAsColor(XmlTags.Color,
                                                                  Default.Color);

                    return border;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine($"Exception in CellBorder.Load: {exc.Message}");
            }
            // Returns null when no element has the given name, so the caller can tell a missing
            // border from a default one. A null parentNode also ends up here, because the
            // exception it raises is caught and traced.
            return null;
        }
    }
}
