/*
 * Defines a closed set of eight compass-point alignments. Each one is a singleton built by a
 * private nested subclass, which registers itself in a static list under a short name. Parse
 * searches that list without regard to case and falls back to NorthWest. The implicit conversions
 * to and from string go through ToString and Parse, so a string can be used wherever an Alignment
 * is expected.
 */
using System;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base.PDFExporter
{
    public class Alignment
    {
        private string m_Name;

        /// <summary>
        /// Must stay above the instance fields below. Static fields initialize in textual order,
        /// and each constructor adds itself to this list, so the list has to exist first.
        /// </summary>
        static List<Alignment> s_Items = new List<Alignment>();

        public static readonly Alignment North = new NorthAlignment();
        public static readonly Alignment NorthEast = new NorthEastAlignment();
        public static readonly Alignment East = new EastAlignment();
        public static readonly Alignment SouthEast = new SouthEastAlignment();
        public static readonly Alignment South = new SouthAlignment();
        public static readonly Alignment SouthWest = new SouthWestAlignment();
        public static readonly Alignment West = new WestAlignment();
        public static readonly Alignment NorthWest = new NorthWestAlignment();

        /// <summary>
        /// Private, so only the nested subclasses can create instances, and registration happens
        /// once, while the static fields initialize.
        /// </summary>
        private Alignment(string name)
        {
            m_Name = name;

            s_Items.Add(this);
        }

        /// <summary>
        /// Compares the input against each short name, ignoring case, so "ne" returns NorthEast.
        /// Null, empty or unknown input such as "center" returns NorthWest.
        /// </summary>
        public static Alignment Parse(string input)
        {
            foreach (var item in s_Items)
            {
                if (string.Equals(input, item.m_Name, System.StringComparison.OrdinalIgnoreCase))
                    return item;
            }

            return NorthWest;
        }

        public override string ToString()
        {
            return this.m_Name;
        }

        public static implicit operator string(Alignment alignment)
        {
            return alignment.ToString();
        }

        /// <summary>
        /// Lets text such as "SW" be assigned straight to an Alignment; text that is not recognized
        /// becomes NorthWest through Parse.
        /// </summary>
        public static implicit operator Alignment(string input)
        {
            return Parse(input);
        }

        /// <summary>
        /// Each nested subclass only supplies the short name; the eight static fields above hold
        /// the instances.
        /// </summary>
        private class NorthAlignment : Alignment
        {
            internal NorthAlignment() : base("N")
            {
            }
        }

        private class NorthEastAlignment : Alignment
        {
            internal NorthEastAlignment() : base("NE")
            {
            }
        }

        private class EastAlignment : Alignment
        {
            internal EastAlignment() : base("E")
            {
            }
        }

        private class SouthEastAlignment : Alignment
        {
            internal SouthEastAlignment() : base("SE")
            {
            }
        }

        private class SouthAlignment : Alignment
        {
            internal SouthAlignment() : base("S")
            {
            }
        }

        private class SouthWestAlignment : Alignment
        {
            internal SouthWestAlignment() : base("SW")
            {
            }
        }

        private class WestAlignment : Alignment
        {
            internal WestAlignment() : base("W")
            {
            }
        }

        private class NorthWestAlignment : Alignment
        {
            internal NorthWestAlignment() : base("NW")
            {
            }
        }
    }
}
