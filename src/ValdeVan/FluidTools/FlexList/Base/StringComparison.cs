/*
 * Registers three strategies for comparing strings: natural, plain string and decimal. Each is a
 * singleton nested subclass with an internal name and a display key. Parse accepts either form,
 * ignoring case, and falls back to Natural. The implicit conversions use the internal name, so a
 * method round-trips through a string. Every strategy implements Test, which checks a value
 * against one or two filter conditions joined by AND, and Compare for ordering. The work is passed
 * on to FilterOperator, NaturalComparer, string.Compare or DecimalComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public abstract class ComparisonMethod
    {
        /// <summary>
        /// Exposes the registry list itself, which holds Natural, String and Decimal in declaration
        /// order.
        /// </summary>
        public static IList<ComparisonMethod> All => s_Items;
        private string m_Name;

        public string DisplayName { get; }

        /// <summary>
        /// Initializes before the three instances below, since static fields initialize in textual
        /// order and each constructor appends itself here.
        /// </summary>
        static List<ComparisonMethod> s_Items = new List<ComparisonMethod>();

        /// <summary>Natural is like alphabetic but considers numeric words to compare with mathematical logic.</summary>
        public static readonly ComparisonMethod Natural = new NaturalComparison();

        public static readonly ComparisonMethod String = new AlphabeticComparison();
        public static readonly ComparisonMethod Decimal = new DecimalComparison();

        /// <summary>
        /// Every instance is appended to s_Items, including any made later through the public
        /// nested constructors, so All and Parse also see those.
        /// </summary>
        private ComparisonMethod(string name, string displayName)
        {
            m_Name = name;
            DisplayName = displayName;
            s_Items.Add(this);
        }

        /// <summary>
        /// Checks the internal name and then the display key of each item in turn, so both
        /// "decimal" and "~ModeNumber" return Decimal. Unknown or null input returns Natural.
        /// </summary>
        public static ComparisonMethod Parse(string input)
        {
            foreach (var item in s_Items)
            {
                if (string.Equals(input, item.m_Name, System.StringComparison.OrdinalIgnoreCase))
                    return item;
                if (string.Equals(input, item.DisplayName, System.StringComparison.OrdinalIgnoreCase))
                    return item;
            }

            return Natural;
        }

        public override string ToString()
        {
            return this.m_Name;
        }

        public static implicit operator string(ComparisonMethod alignment)
        {
            return alignment.ToString();
        }

        public static implicit operator ComparisonMethod(string input)
        {
            return Parse(input);
        }

        /// <summary>
        /// The value must satisfy op1 against value1 and, unless op2 is FilterOperator.Undefined,
        /// also op2 against value2.
        /// </summary>
        public abstract bool Test(
            string value,
            FilterOperator op1, string value1,
            FilterOperator op2, string value2,
            System.StringComparison stringComparison);

        public abstract int Compare(
            string x,
            string y,
            System.StringComparison stringComparison);

        /// <summary>
        /// Registered as "natural" with display key "~ModeDefault", and also the fallback for
        /// Parse.
        /// </summary>
        public class NaturalComparison : ComparisonMethod
        {
            public NaturalComparison() : base("natural", "~ModeDefault")
            {
            }

            public override bool Test(
                string value,
                FilterOperator op1, string value1,
                FilterOperator op2, string value2,
                System.StringComparison stringComparison)
            {
                if (op1.DoNaturalStringComparison(value, value1, stringComparison))
                {
                    // An Undefined op2 means a filter with one condition, so the first test alone
                    // decides; otherwise both conditions must hold.
                    if (op2 != FilterOperator.Undefined)
                    {
                        if (op2.DoNaturalStringComparison(value, value2, stringComparison))
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }

            public override int Compare(string x, string y, System.StringComparison stringComparison)
            {
                return NaturalComparer.Compare(x, y, stringComparison);
            }
        }

        public class AlphabeticComparison : ComparisonMethod
        {
            public AlphabeticComparison() : base("string", "~ModeAlphabetic")
            {
            }

            public override bool Test(
                string value,
                FilterOperator op1, string value1,
                FilterOperator op2, string value2,
                System.StringComparison stringComparison)
            {
                // Uses the same AND logic as NaturalComparison, but with a plain string comparison
                // against each operand.
                if (op1.DoStringComparison(value, value1, stringComparison))
                {
                    if (op2 != FilterOperator.Undefined)
                    {
                        if (op2.DoStringComparison(value, value2, stringComparison))
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }

            public override int Compare(string x, string y, System.StringComparison stringComparison)
            {
                // Whether ordering is ordinal or culture-aware, and case-sensitive or not, follows
                // the caller's stringComparison argument.
                return string.Compare(x, y, stringComparison);
            }
        }

        public class DecimalComparison : ComparisonMethod
        {
            public DecimalComparison() : base("decimal", "~ModeNumber")
            {
            }

            public override bool Test(
                string value,
                FilterOperator op1, string value1,
                FilterOperator op2, string value2,
                System.StringComparison stringComparison)
            {
                // The stringComparison argument is not passed on; DoDecimalStringComparison
                // receives only the two strings.
                if (op1.DoDecimalStringComparison(value, value1))
                {
                    if (op2 != FilterOperator.Undefined)
                    {
                        if (op2.DoDecimalStringComparison(value, value2))
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }

            public override int Compare(string x, string y, System.StringComparison stringComparison)
            {
                // stringComparison is not used here; ordering comes entirely from DecimalComparer.
                return DecimalComparer.Compare(x, y);
            }
        }
    }
}
