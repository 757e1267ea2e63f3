/*
 * Defines a fixed set of frame shapes as registered singletons named "none", "rect",
 * "rounded-rect", "stadium" and "ellipse". Private nested subclasses add themselves to a static
 * list, Parse matches those names ignoring case and falls back to None, and the implicit
 * conversions map between a shape and its name.
 */
using System;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base.PDFExporter
{
    public class FrameShape
    {
        private string m_Name;

        /// <summary>
        /// Must stay above the static instance fields: they initialize in textual order, and each
        /// constructor appends itself here.
        /// </summary>
        static List<FrameShape> s_Items = new List<FrameShape>();

        public static readonly FrameShape None = new NoneShape();
        public static readonly FrameShape Rectangle = new RectangleShape();
        public static readonly FrameShape RoundedRectangle = new RoundedRectangleShape();
        public static readonly FrameShape Stadium = new StadiumShape();
        public static readonly FrameShape Ellipse = new EllipseShape();

        private FrameShape(string name)
        {
            m_Name = name;

            s_Items.Add(this);
        }

        /// <summary>
        /// Only the full hyphenated name matches, so "Rounded-Rect" returns RoundedRectangle, while
        /// "roundedrect", null or empty input returns None.
        /// </summary>
        public static FrameShape Parse(string input)
        {
            foreach (var item in s_Items)
            {
                if (string.Equals(input, item.m_Name, System.StringComparison.OrdinalIgnoreCase))
                    return item;
            }

            return None;
        }

        public override string ToString()
        {
            return this.m_Name;
        }

        /// <summary>
        /// Converts to the registry name, so Stadium becomes "stadium", which Parse maps back to
        /// the same instance.
        /// </summary>
        public static implicit operator string(FrameShape alignment)
        {
            return alignment.ToString();
        }

        public static implicit operator FrameShape(string input)
        {
            return Parse(input);
        }

        private class NoneShape : FrameShape
        {
            internal NoneShape() : base("none")
            {
            }
        }

        private class RectangleShape : FrameShape
        {
            internal RectangleShape() : base("rect")
            {
            }
        }

        private class RoundedRectangleShape : FrameShape
        {
            internal RoundedRectangleShape() : base("rounded-rect")
            {
            }
        }

        private class StadiumShape : FrameShape
        {
            internal StadiumShape() : base("stadium")
            {
            }
        }

        private class EllipseShape : FrameShape
        {
            internal EllipseShape() : base("ellipse")
            {
            }
        }
    }
}
