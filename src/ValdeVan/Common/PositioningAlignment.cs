/*
 * Models horizontal alignment as a closed set of named singletons: Left, Center and Right. Each
 * one computes where a box of a given width starts inside a span. Every instance registers itself
 * in a static list when it is constructed, and Parse looks names up in that list. The implicit
 * conversions let an alignment be stored as its name and read back. Unknown or null names parse as
 * Left.
 */
using System.Collections.Generic;

namespace ValdeVan.Common
{
    //----------------------------------------------------------------------------------
    public abstract class PositioningAlignment
    {
        /// <summary>
        /// The name returned by ToString and matched by Parse.
        /// </summary>
        string m_Name;

        //------------------------------------------------------------------------------
        static List<PositioningAlignment> s_Alignments = new List<PositioningAlignment>();

        //------------------------------------------------------------------------------
        public static readonly PositioningAlignment Left = new LeftAligned();

        //------------------------------------------------------------------------------
        public static readonly PositioningAlignment Center = new Centered();

        //------------------------------------------------------------------------------
        public static readonly PositioningAlignment Right = new RightAligned();

        //------------------------------------------------------------------------------
        public abstract double CalcTopLeftX(double leftX, double rightX, double width);

        //------------------------------------------------------------------------------
        PositioningAlignment(string name)
        {
            m_Name = name;
            // Static field initializers run in textual order, and s_Alignments is assigned before
            // Left, Center and Right, so the list already exists when each of them adds itself
            // here. The private constructor limits the set to the three nested classes.
            s_Alignments.Add(this);
        }

        //------------------------------------------------------------------------------
        public static PositioningAlignment Parse(string input)
        {
            // The comparison ignores case, so "CENTER" returns Center.
            foreach (var alignment in s_Alignments)
            {
                var isEqual = string.Equals(input, alignment.m_Name, System.StringComparison.OrdinalIgnoreCase);
                if (isEqual)
                    return alignment;
            }

            return Left;
        }

        //------------------------------------------------------------------------------
        public override string ToString()
        {
            var ret = m_Name;
            return ret;
        }

        //------------------------------------------------------------------------------
        public static implicit operator string(PositioningAlignment alignment)
        {
            var ret = alignment.ToString();
            return ret;
        }

        //------------------------------------------------------------------------------
        public static implicit operator PositioningAlignment(string input)
        {
            // Lets a string such as "right" be assigned directly to an alignment, going through
            // Parse and its fallback to Left.
            var ret = Parse(input);
            return ret;
        }
        //------------------------------------------------------------------------------
        class LeftAligned : PositioningAlignment
        {
            internal LeftAligned()
                : base("left")
            {
            }

            //------------------------------------------------------------------------------
            public override double CalcTopLeftX( double leftX, double rightX, double width )
            {
                var ret = leftX;
                return ret;
            }
        }

        //------------------------------------------------------------------------------
        class Centered : PositioningAlignment
        {
            internal Centered()
                : base("center")
            {
            }

            //------------------------------------------------------------------------------
            public override double CalcTopLeftX( double leftX, double rightX, double width )
            {
                // Centers the width in the span: leftX 10, rightX 110 and width 40 give 10 + (100
                // - 40) / 2 = 40. A width larger than the span gives a start left of leftX.
                var ret = ( leftX + ( ( rightX - leftX - width ) / 2 ) );
                return ret;
            }
        }

        //------------------------------------------------------------------------------
        class RightAligned : PositioningAlignment
        {
            internal RightAligned()
                : base("right")
            {
            }

            //------------------------------------------------------------------------------
            public override double CalcTopLeftX( double leftX, double rightX, double width )
            {
                // Puts the right edge on rightX: rightX 110 and width 40 give 70.
                var ret = ( rightX - width );
                return ret;
            }
        }
    }
}
