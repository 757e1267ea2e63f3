/*
 * Defines a fixed set of filter comparison operators as singleton objects. Each operator can
 * compare operands as plain strings, natural-ordered strings, decimal strings, integers or
 * doubles. Every singleton adds itself to a shared static list from the base constructor. Parse
 * searches that list by name or symbol and returns Undefined when nothing matches, and the
 * implicit conversions to and from string go through Parse and ToString. A caller picks the
 * comparison method that fits the column data, and each nested class supplies the meaning of its
 * operator for that kind. The numeric overloads that take a string turn the right operand into a
 * number before comparing.
 */
using ValdeVan.FluidTools.Table.Base;

using System;
using System.Collections.Generic;
using System.Globalization;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Abstract with a private constructor, so only the nested classes below can derive from it.
    /// The set of operators is therefore limited to the static fields declared here.
    /// </summary>
    public abstract class FilterOperator
    {
        /// <summary>
        /// The base constructor fills this list as each static field below is initialized. It must
        /// stay declared before those fields: static initializers run in textual order, so
        /// otherwise the list would still be null when the first operator calls Add.
        /// </summary>
        private static List<FilterOperator> _allOperators = new List<FilterOperator>();

        /// <summary>
        /// First in the list, with an empty name and symbol, so Parse returns it for an empty
        /// string as well as for any input that matches nothing. Every comparison it offers returns
        /// false.
        /// </summary>
        public static readonly FilterOperator Undefined = new UndefinedOperator();

        public static readonly FilterOperator EQ = new EqualOperator();

        public static readonly FilterOperator NE = new NotEqualOperator();

        public static readonly FilterOperator EMPTY = new EmptyOperator();

        public static readonly FilterOperator NOTEMPTY = new NotEmptyOperator();

        public static readonly FilterOperator CONTAINS = new ContainsOperator();

        public static readonly FilterOperator NOTCONTAINS = new NotContainsOperator();

        public static readonly FilterOperator LT = new LessThanOperator();

        public static readonly FilterOperator LE = new LessThanOrEqualOperator();

        public static readonly FilterOperator GT = new GreaterThanOperator();

        public static readonly FilterOperator GE = new GreaterThanOrEqualOperator();

        /// <summary>
        /// Lower-case keyword such as "eq". Parse matches on it and ToString returns it, while
        /// Symbol is the other spelling Parse accepts.
        /// </summary>
        private string _name;

        /// <summary>
        /// Returns the same list instance that Parse searches, in declaration order: Undefined
        /// first, then EQ through GE.
        /// </summary>
        public static IList<FilterOperator> All
        {
            get
            {
                IList<FilterOperator> allOperators = _allOperators;
                return allOperators;
            }
        }

        public string Symbol
        {
            get;
        }

        public string DisplayName
        {
            get;
        }

        /// <summary>
        /// Adds the new instance to the shared list as its last step, so the list order equals the
        /// order of the static field initializers.
        /// </summary>
        private FilterOperator(string name, string symbol, string displayName)
        {
            _name = name;
            Symbol = symbol;
            DisplayName = displayName;
            _allOperators.Add(this);
        }

        /// <summary>
        /// Checks each operator in list order, first its name and then its symbol, both ignoring
        /// case, and returns the first hit. For example "GE" and "&gt;=" both give GE, and "&lt;"
        /// gives LT. A null input matches neither, because string.Equals treats null as unequal to
        /// the empty name, so it falls through to Undefined.
        /// </summary>
        public static FilterOperator Parse(string input)
        {
            foreach (FilterOperator filterOperator in _allOperators)
            {
                bool nameMatches = string.Equals(input, filterOperator._name, StringComparison.OrdinalIgnoreCase);
                if (nameMatches)
                {
                    return filterOperator;
                }
                bool symbolMatches = string.Equals(input, filterOperator.Symbol, StringComparison.OrdinalIgnoreCase);
                if (symbolMatches)
                {
                    return filterOperator;
                }
            }
            return Undefined;
        }

        /// <summary>
        /// Returns the name, not the symbol or the display name, so an operator turned into a
        /// string parses back to the same instance.
        /// </summary>
        public override string ToString()
        {
            string name = _name;
            return name;
        }

        /// <summary>
        /// Goes through ToString, so a null operand throws a NullReferenceException instead of
        /// converting to null.
        /// </summary>
        public static implicit operator string(FilterOperator filterOperator)
        {
            string name = filterOperator.ToString();
            return name;
        }

        /// <summary>
        /// Never yields null: Parse turns unknown text into Undefined.
        /// </summary>
        public static implicit operator FilterOperator(string input)
        {
            FilterOperator filterOperator = Parse(input);
            return filterOperator;
        }

        /// <summary>
        /// The five abstract methods each define the operator for one data kind. The string
        /// variants take their StringComparison from the caller, and most overrides of the decimal
        /// variant pass the raw strings to DecimalComparer.Compare.
        /// </summary>
        public abstract bool DoNaturalStringComparison(string leftOperand, string rightOperand, System.StringComparison stringComparison);

        public abstract bool DoStringComparison(string leftOperand, string rightOperand, System.StringComparison stringComparison);

        public abstract bool DoDecimalStringComparison(string leftOperand, string rightOperand);

        public abstract bool DoIntegerComparison(int leftOperand, int rightOperand);

        /// <summary>
        /// Turns a textual right operand into an int before the typed comparison. Null or empty
        /// text compares as 0, and so does text that fails to parse, because TryParse leaves 0 in
        /// its out value. Commas become dots and the text is parsed with the invariant culture, so
        /// "2,0" reads as 2.0 and becomes 2. "2,5" has a non-zero fraction, so it fails as an int
        /// and compares as 0.
        /// </summary>
        public bool DoIntegerComparison(int leftOperand, string rightOperand)
        {
            int rightValue = 0;
            bool hasRightOperand = !string.IsNullOrEmpty(rightOperand);
            if (hasRightOperand)
            {
                int.TryParse(rightOperand.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out rightValue);
            }
            bool result = DoIntegerComparison(leftOperand, rightValue);
            return result;
        }

        public abstract bool DoDoubleComparison(double leftOperand, double rightOperand);

        /// <summary>
        /// Does the same conversion for doubles: null, empty or unparsable text compares as 0.0,
        /// and "3,5" becomes "3.5" and reads as 3.5.
        /// </summary>
        public bool DoDoubleComparison(double leftOperand, string rightOperand)
        {
            double rightValue = 0.0;
            bool hasRightOperand = !string.IsNullOrEmpty(rightOperand);
            if (hasRightOperand)
            {
                double.TryParse(rightOperand.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out rightValue);
            }
            bool result = DoDoubleComparison(leftOperand, rightValue);
            return result;
        }

        /// <summary>
        /// Parse returns this for unknown input. Every comparison returns false, so no value ever
        /// satisfies it.
        /// </summary>
        private class UndefinedOperator : FilterOperator
        {
            internal UndefinedOperator()
                : base("", "", "")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = false;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = false;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = false;
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = false;
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = false;
                return result;
            }
        }

        /// <summary>
        /// Tests equality for every data kind. The natural and plain string variants are identical:
        /// both use string.Equals with the caller's comparison, under which two nulls count as
        /// equal.
        /// </summary>
        private class EqualOperator : FilterOperator
        {
            public EqualOperator()
                : base("eq", "=", "~IsEqualTo")
            { }

            /// <summary>
            /// True when DecimalComparer.Compare reports 0 for the two raw strings.
            /// </summary>
            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = DecimalComparer.Compare(leftOperand, rightOperand) == 0;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = leftOperand == rightOperand;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = leftOperand == rightOperand;
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.Equals(leftOperand, rightOperand, stringComparison);
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.Equals(leftOperand, rightOperand, stringComparison);
                return result;
            }
        }

        /// <summary>
        /// Each method is the exact negation of the matching EqualOperator method, so NE and EQ
        /// never agree for the same operands.
        /// </summary>
        private class NotEqualOperator : FilterOperator
        {
            public NotEqualOperator()
                : base("ne", "<>", "~IsNotEqualTo")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = DecimalComparer.Compare(leftOperand, rightOperand) != 0;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = !(leftOperand == rightOperand);
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = !(leftOperand == rightOperand);
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = !string.Equals(leftOperand, rightOperand, stringComparison);
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = !string.Equals(leftOperand, rightOperand, stringComparison);
                return result;
            }
        }

        /// <summary>
        /// Tests only the left operand, and every method here ignores the right operand.
        /// </summary>
        private class EmptyOperator : FilterOperator
        {
            internal EmptyOperator()
                : base("empty", "{}", "~IsEmpty")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = string.IsNullOrEmpty(leftOperand);
                return result;
            }

            /// <summary>
            /// A numeric value has no empty state, so the double and integer variants always return
            /// false.
            /// </summary>
            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = false;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = false;
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.IsNullOrEmpty(leftOperand);
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.IsNullOrEmpty(leftOperand);
                return result;
            }
        }

        /// <summary>
        /// Mirror of EmptyOperator: text passes when it is neither null nor empty, and every double
        /// or integer value passes.
        /// </summary>
        private class NotEmptyOperator : FilterOperator
        {
            internal NotEmptyOperator()
                : base("notempty", "!{}", "~IsNotEmpty")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = !string.IsNullOrEmpty(leftOperand);
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = true;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = true;
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = !string.IsNullOrEmpty(leftOperand);
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = !string.IsNullOrEmpty(leftOperand);
                return result;
            }
        }

        /// <summary>
        /// Searches for a substring in text. Numbers have no substrings, so the decimal, double and
        /// integer variants test equality instead, just as EQ does.
        /// </summary>
        private class ContainsOperator : FilterOperator
        {
            internal ContainsOperator()
                : base("contains", "[*]", "~Contains")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = DecimalComparer.Compare(leftOperand, rightOperand) == 0;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = leftOperand == rightOperand;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = leftOperand == rightOperand;
                return result;
            }

            /// <summary>
            /// A null or empty operand on either side gives false, so an empty search term matches
            /// nothing even though IndexOf would find it at position 0. For example, "Valve-12"
            /// searched for "ve-1" with OrdinalIgnoreCase gives an IndexOf of 3, so the result is
            /// true.
            /// </summary>
            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool bothOperandsSet = !string.IsNullOrEmpty(leftOperand) && !string.IsNullOrEmpty(rightOperand);
                bool result;
                if (bothOperandsSet)
                {
                    result = leftOperand.IndexOf(rightOperand, stringComparison) >= 0;
                }
                else
                {
                    result = false;
                }

                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool bothOperandsSet = !string.IsNullOrEmpty(leftOperand) && !string.IsNullOrEmpty(rightOperand);
                bool result;
                if (bothOperandsSet)
                {
                    result = leftOperand.IndexOf(rightOperand, stringComparison) >= 0;
                }
                else
                {
                    result = false;
                }

                return result;
            }
        }

        /// <summary>
        /// Each method is the opposite of the matching ContainsOperator method, including the empty
        /// case: when either string is null or empty the result is true.
        /// </summary>
        private class NotContainsOperator : FilterOperator
        {
            internal NotContainsOperator()
                : base("notcontains", "[!*]", "~DoesNotContain")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = DecimalComparer.Compare(leftOperand, rightOperand) != 0;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = !(leftOperand == rightOperand);
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = !(leftOperand == rightOperand);
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool bothOperandsSet = !string.IsNullOrEmpty(leftOperand) && !string.IsNullOrEmpty(rightOperand);
                bool result;
                if (bothOperandsSet)
                {
                    result = leftOperand.IndexOf(rightOperand, stringComparison) < 0;
                }
                else
                {
                    result = true;
                }

                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool bothOperandsSet = !string.IsNullOrEmpty(leftOperand) && !string.IsNullOrEmpty(rightOperand);
                bool result;
                if (bothOperandsSet)
                {
                    result = leftOperand.IndexOf(rightOperand, stringComparison) < 0;
                }
                else
                {
                    result = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Ordering operators sort text with string.Compare and the caller's StringComparison, or
        /// with NaturalComparer for the natural variant. Decimal strings are ordered by
        /// DecimalComparer.
        /// </summary>
        private class LessThanOperator : FilterOperator
        {
            internal LessThanOperator()
                : base("lt", "<", "~LessThan")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = DecimalComparer.Compare(leftOperand, rightOperand) < 0;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = leftOperand < rightOperand;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = leftOperand < rightOperand;
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = NaturalComparer.Compare(leftOperand, rightOperand, stringComparison) < 0;
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                // string.Compare ranks null below any string, so a null left operand is less than
                // any non-null right operand.
                bool result = string.Compare(leftOperand, rightOperand, stringComparison) < 0;
                return result;
            }
        }

        /// <summary>
        /// Equality is tested first and short-circuits, so the natural and plain string variants
        /// are true for equal strings without needing the comparer to return 0.
        /// </summary>
        private class LessThanOrEqualOperator : FilterOperator
        {
            internal LessThanOrEqualOperator()
                : base("le", "<=", "~LesserThanOrEqual")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = DecimalComparer.Compare(leftOperand, rightOperand) <= 0;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                // Gives the same result as <= for ordinary values. When either side is NaN, both
                // tests are false.
                bool result = leftOperand == rightOperand || leftOperand < rightOperand;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = leftOperand <= rightOperand;
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.Equals(leftOperand, rightOperand, stringComparison) || NaturalComparer.Compare(leftOperand, rightOperand, stringComparison) < 0;
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.Equals(leftOperand, rightOperand, stringComparison) || string.Compare(leftOperand, rightOperand, stringComparison) < 0;
                return result;
            }
        }

        /// <summary>
        /// The string variants use the same comparers as LessThanOperator with the sign reversed.
        /// Under string.Compare, a non-null left operand is greater than a null right one.
        /// </summary>
        private class GreaterThanOperator : FilterOperator
        {
            internal GreaterThanOperator()
                : base("gt", ">", "~GreaterThan")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = DecimalComparer.Compare(leftOperand, rightOperand) > 0;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = leftOperand > rightOperand;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = leftOperand > rightOperand;
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = NaturalComparer.Compare(leftOperand, rightOperand, stringComparison) > 0;
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.Compare(leftOperand, rightOperand, stringComparison) > 0;
                return result;
            }
        }

        /// <summary>
        /// As in LessThanOrEqualOperator, equality is checked first and the greater-than comparison
        /// second. So for doubles, 2.0 against 2.0 returns true through the first test.
        /// </summary>
        private class GreaterThanOrEqualOperator : FilterOperator
        {
            internal GreaterThanOrEqualOperator()
                : base("ge", ">=", "~GreaterThanOrEqual")
            { }

            public override bool DoDecimalStringComparison(string leftOperand, string rightOperand)
            {
                bool result = DecimalComparer.Compare(leftOperand, rightOperand) >= 0;
                return result;
            }

            public override bool DoDoubleComparison(double leftOperand, double rightOperand)
            {
                bool result = leftOperand == rightOperand || leftOperand > rightOperand;
                return result;
            }

            public override bool DoIntegerComparison(int leftOperand, int rightOperand)
            {
                bool result = leftOperand >= rightOperand;
                return result;
            }

            public override bool DoNaturalStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.Equals(leftOperand, rightOperand, stringComparison) || NaturalComparer.Compare(leftOperand, rightOperand, stringComparison) > 0;
                return result;
            }

            public override bool DoStringComparison(string leftOperand, string rightOperand, StringComparison stringComparison)
            {
                bool result = string.Equals(leftOperand, rightOperand, stringComparison) || string.Compare(leftOperand, rightOperand, stringComparison) > 0;
                return result;
            }
        }
    }
}
