/*
 * Models vertical alignment as a closed set of named singletons: Top, Middle and Bottom. Each one
 * computes the top Y coordinate of a box of a given height inside a vertical span. Every instance
 * adds itself to a static list in its constructor, and Parse matches names in that list ignoring
 * case. The implicit conversions turn an alignment into its name and back. Names that match
 * nothing, including null, parse as Top.
 */
using System.Collections.Generic;

namespace ValdeVan.Common
{
    //----------------------------------------------------------------------------------
    public abstract class VerticalAlignment
    {
        /// <summary>
        /// Holds the name returned by ToString and compared by Parse.
        /// </summary>
        string m_Name;

        //------------------------------------------------------------------------------
        static List<VerticalAlignment> s_Alignments = new List<VerticalAlignment>();

        //------------------------------------------------------------------------------
        public static readonly VerticalAlignment Top = new TopAligned();

        //------------------------------------------------------------------------------
        public static readonly VerticalAlignment Middle = new MiddleAligned();

        //------------------------------------------------------------------------------
        public static readonly VerticalAlignment Bottom = new BottomAligned();

        //------------------------------------------------------------------------------
        public abstract double CalcTopLeftY(double topY, double bottomY, double height);

        //------------------------------------------------------------------------------
        VerticalAlignment(string name)
        {
            m_Name = name;
            // s_Alignments is initialized before Top, Middle and Bottom because static field
            // initializers run in textual order; if the list were declared after them, this call
            // would find it null. The private constructor limits instances to the nested classes.
            s_Alignments.Add( this );
        }

        //------------------------------------------------------------------------------
        public static VerticalAlignment Parse(string input)
        {
            foreach (var alignment in s_Alignments)
            {
                var isEqual = string.Equals(input, alignment.m_Name, System.StringComparison.OrdinalIgnoreCase);
                if (isEqual)
                    return alignment;
            }
            // The fallback for unknown names, so Parse never returns null.
            return Top;
        }

        //------------------------------------------------------------------------------
        public override string ToString()
        {
            var ret = m_Name;
            return ret;
        }

        //------------------------------------------------------------------------------
        public static implicit operator string( VerticalAlignment alignment )
        {
            // Gives names such as "middle", which Parse maps back to the same instance.
            var ret = alignment.ToString();
            return ret;
        }

        //------------------------------------------------------------------------------
        public static implicit operator VerticalAlignment( string input )
        {
            var ret = Parse( input );
            return ret;
        }

        //------------------------------------------------------------------------------
        private class TopAligned : VerticalAlignment
        {
            internal TopAligned()
                : base("top")
            {
            }

            //------------------------------------------------------------------------------
            public override double CalcTopLeftY( double topX, double bottomY, double height)
            {
                // The top edge is the span's top coordinate, whatever the height.
                var ret = topX;
                return ret;
            }
        }

        //------------------------------------------------------------------------------
        private class MiddleAligned : VerticalAlignment
        {
            internal MiddleAligned()
                : base("middle")
            {
            }

            //------------------------------------------------------------------------------
            public override double CalcTopLeftY( double topY, double bottomY, double height)
            {
                // Example: topY 0, bottomY 50 and height 20 give 0 + (50 - 0 - 20) / 2 = 15. A
                // height larger than the span places the top above topY.
                var ret = ( topY + ( ( bottomY - topY - height ) / 2 ) );
                return ret;
            }
        }

        //------------------------------------------------------------------------------
        private class BottomAligned : VerticalAlignment
        {
            internal BottomAligned()
                : base("bottom")
            {
            }

            //------------------------------------------------------------------------------
            public override double CalcTopLeftY( double topY, double bottomY, double height )
            {
                // Puts the bottom edge on bottomY: bottomY 50 and height 20 give 30.
                var ret = ( bottomY - height );
                return ret;
            }
        }
    }
}
