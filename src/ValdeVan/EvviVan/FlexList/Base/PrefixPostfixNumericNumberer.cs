using ValdeVan.FluidTools.FlexList.Base.IO;
using System;
using System.Linq;
using System.Diagnostics;

namespace ValdeVan.EvviVan.FlexList.Base
{
    /// <summary>
    /// Maps a 1-based position to a string of prefix, zero-padded numeral and postfix, and back;
    /// position 0 stands for "no number".
    /// </summary>
    public class PrefixPostfixNumericNumberer : INumeralSystem
    {
        public static readonly PrefixPostfixNumericNumberer Default = new PrefixPostfixNumericNumberer();

        private string _prefix;
        private string _postfix;

        /// <summary>
        /// Portion of the structured number preceding the numeral.
        /// </summary>
        /// <value>Can be empty, although not null. Defaults to an empty string.</value>
        public string Prefix
        {
            // A null stored value reads back as empty, so callers never see null.
            get { return _prefix ?? String.Empty; }
            set { _prefix = value; }
        }
        /// <summary>
        /// Portion of the structured number following the numeral.
        /// </summary>
        /// <value>Can be empty, although not null. Defaults to an empty string.</value>
        public string Postfix
        {
            get { return _postfix ?? String.Empty; }
            set { _postfix = value; }
        }
        /// <summary>
        /// First value assigned.
        /// </summary>
        /// <value>Must be greater than or equal to 1. Defaults to 1.</value>
        public int StartValue { get; set; } = 1;
        /// <summary>
        /// Increment.
        /// </summary>
        /// <value>Can be any positive or negative value, but not zero. Defaults to 1.</value>
        public int Increment { get; set; } = 1;
        /// <summary>
        /// Number of digits in numeral, with zero padding.
        /// </summary>
        /// <value>Can be zero or greater; zero means no zero padding is applied. Defaults to zero.</value>
        public int Digits { get; set; } = 0;

        public PrefixPostfixNumericNumberer() { }
        /// <summary>
        /// Copies through the properties, so a null prefix or postfix becomes empty in the copy.
        /// </summary>
        protected PrefixPostfixNumericNumberer(PrefixPostfixNumericNumberer copy)
        {
            Prefix = copy.Prefix;
            Postfix = copy.Postfix;
            StartValue = copy.StartValue;
            Increment = copy.Increment;
            Digits = copy.Digits;
        }
        public INumeralSystem CreateCopy()
        {
            INumeralSystem numberer = new PrefixPostfixNumericNumberer(this);
            return numberer;
        }

        /// <summary>
        /// Gets the integer for a previously created structured number.
        /// </summary>
        /// <returns>Returns -1 if the structured number does not match the prefix or postfix
        /// or if an exception occured, 0 if no number was passed, and the unsigned integer for a valid structured number.</returns>
        public int GetInteger(string numeral)
        {
            // Null or empty input means "no number" and maps to position 0, not to the failure
            // value -1.
            if (String.IsNullOrEmpty(numeral)) return 0;

            try
            {
                string integerString = numeral;
                if (!String.IsNullOrEmpty(Prefix)) 
                {
                    // StartsWith without a comparison argument uses the current culture, not an
                    // ordinal match.
                    if (integerString.StartsWith(Prefix)) integerString = integerString.Substring(Prefix.Length);
                    else return -1;
                }
                if (!String.IsNullOrEmpty(Postfix))
                {
                    if (integerString.EndsWith(Postfix)) integerString = integerString.Substring(0, integerString.Length - Postfix.Length);
                    else return -1;
                }

                Int32 amount;
                // Inverse of GetNumeral: with start 10 and increment 5, "15" gives (15-10)/5+1 =
                // 2. Integer division truncates, so "17" also gives 2.
                if (Int32.TryParse(integerString, out amount)) return (amount - StartValue) / Increment + 1;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in PrefixPostFixNumericNumberer.GetInteger: " + e.Message);
            }

            // Reached when the remaining text is not an integer, as with "A12" and prefix "B", or
            // on an exception.
            return -1;
        }
        /// <summary>
        /// Gets a structured number from an integer.
        /// </summary>
        /// <returns>Returns the structured number, or null if an exception occured.</returns>
        public string GetNumeral(int integer)
        {
            // Position 0 gives an empty string, matching GetInteger returning 0 for empty input.
            if (integer == 0) return String.Empty;
            if (integer < 0) return null;

            try
            {
                // With start 10, increment 5 and position 3: (3-1)*5+10 = 20; Digits 4 makes it
                // "0020".
                Int32 amount = (integer - 1) * Increment + StartValue;
                // A "D" format keeps the minus sign on a negative value, so "-0005" is possible
                // with a negative increment.
                string numeral = amount.ToString("D" + Digits);
                if (!String.IsNullOrEmpty(Prefix)) numeral = numeral.Insert(0, Prefix);
                if (!String.IsNullOrEmpty(Postfix)) numeral += Postfix;
                return numeral;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in PrefixPostFixNumericNumberer.GetNumeral: " + e.Message);
            }

            return null;
        }

        public string GetExample()
        {
            string example = String.Empty;
            // Builds the first five numerals, e.g. "1, 2, 3, 4, 5, ..." with defaults.
            for (int i = 1; i < 6; ++i) example += GetNumeral(i) + ", ";
            example += "...";
            return example;
        }

        string INumeralSystem.GetName()
        {
            return GetExample();
        }

        public bool IsEqualTo(INumeralSystem other)
        {
            try
            {
                if (other == null) return false;
                if (this == other) return true;
                PrefixPostfixNumericNumberer otherPrefixPostFixNumberer = other as PrefixPostfixNumericNumberer;
                if (otherPrefixPostFixNumberer == null) return false;

                // Getters return empty for null, so a null and an empty prefix compare as equal.
                if (!Object.Equals(Prefix, otherPrefixPostFixNumberer.Prefix)) return false;
                if (!Object.Equals(Postfix, otherPrefixPostFixNumberer.Postfix)) return false;
                if (StartValue != otherPrefixPostFixNumberer.StartValue) return false;
                if (Increment != otherPrefixPostFixNumberer.Increment) return false;
                if (Digits != otherPrefixPostFixNumberer.Digits) return false;
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in PrefixPostFixNumericNumberer.IsEqualTo: " + e.Message);
            }

            return false;
        }
    }
}
