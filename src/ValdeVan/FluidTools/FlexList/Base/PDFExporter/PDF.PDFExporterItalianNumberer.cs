/*
 * Converts between positive integers and bijective base-26 letter numerals, where 1 is A, 26 is Z,
 * 27 is AA and 28 is AB. GetInteger and GetNumeral invert each other for positive values. Zero
 * corresponds to the empty string, and invalid input gives -1 or null. GetSample builds a preview
 * sequence from GetNumeral, and the interface's GetName returns that preview. No instance holds
 * any settings, so copying just makes a new object, and equality depends only on the type.
 */
using ValdeVan.FluidTools.FlexList.Base.IO;
using System;

namespace ValdeVan.FluidTools.FlexList.Base.PDFExporter
{
    public class AlphabeticNumberer : INumeralSystem
    {
        readonly string m_Base = "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; //26 letters

        public AlphabeticNumberer()
        {
        }

        /// <summary>
        /// Backs CreateCopy; there is no per-instance state to carry over.
        /// </summary>
        protected AlphabeticNumberer(AlphabeticNumberer copy)
        {
        }

        public INumeralSystem CreateCopy()
        {
            return new AlphabeticNumberer(this);
        }

        /// <summary>
        /// Reads the text from its last character, weighting each letter by its index plus one
        /// times 26 to the power of its position. "AB" gives 2*1 + 1*26 = 28. Null or empty input
        /// returns 0, and any character outside A-Z returns -1.
        /// </summary>
        public int GetInteger(string numeral)
        {
            try
            {
                if (string.IsNullOrEmpty(numeral))
                    return 0;

                // Upper-casing lets lowercase input such as "ab" also give 28.
                numeral = numeral.ToUpper();
                int acc = 0;
                for (int i = 0; i < numeral.Length; ++i)
                {
                    char c = numeral[numeral.Length - 1 - i];
                    int index = m_Base.IndexOf(c);
                    if (index < 0)
                        return -1;
                    acc += (index + 1) * (int)Math.Pow(m_Base.Length, i);
                }
                return acc;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Exception in AlphabeticNumberer.GetInteger: {ex.Message}");
            }
            return -1;
        }

        /// <summary>
        /// Zero maps to the empty string and negative values to null, matching GetInteger, where
        /// empty input gives 0.
        /// </summary>
        public string GetNumeral(int integer)
        {
            if (integer == 0)
                return string.Empty;
            if (integer < 0)
                return null;

            try
            {
                string str = string.Empty;
                var quotient = (double)integer;
                double divisor = m_Base.Length;
                int rest = 0;
                // Limits the loop to 99 passes, one per output letter.
                int innerLoopProtection = 99;
                while (true)
                {
                    // Each pass removes the lowest letter of the bijective form. For 28:
                    // ceiling(28/26)-1 = 1 and rest = 28-26-1 = 1, giving 'B'. The quotient 1 then
                    // gives ceiling(1/26)-1 = 0 and rest 0, giving 'A', so the result is "AB". For
                    // 26, a single pass gives rest 25, which is "Z".
                    double prevQuotient = Math.Ceiling(quotient / divisor) - 1.0;
                    rest = (int)(quotient - (prevQuotient * divisor)) - 1;
                    quotient = prevQuotient;
                    // A rest outside 0-25 adds no letter for that pass instead of indexing outside
                    // m_Base.
                    if (rest >= 0 && rest < m_Base.Length)
                    {
                        str = str.Insert(0, m_Base[rest].ToString());
                    }
                    innerLoopProtection--;
                    if (!(quotient > 0.0 && innerLoopProtection > 0))
                        break;
                }

                if (innerLoopProtection < 0)
                    return null;

                return str;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Exception in AlphabeticNumberer.GetNumeral: {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Samples values around each 26-letter rollover, producing "A, B, C, ... Z, AA, AB, ...
        /// AZ, BA, BB, ... ".
        /// </summary>
        public string GetSample()
        {
            string str = string.Empty;
            str += GetNumeral(1);
            str += ", ";
            str += GetNumeral(2);
            str += ", ";
            str += GetNumeral(3);
            str += ", ... ";
            str += GetNumeral(26);
            str += ", ";
            str += GetNumeral(27);
            str += ", ";
            str += GetNumeral(28);
            str += ", ... ";
            str += GetNumeral(52);
            str += ", ";
            str += GetNumeral(53);
            str += ", ";
            str += GetNumeral(54);
            str += ", ... ";
            return str;
        }

        /// <summary>
        /// Through the interface, the sample sequence is what callers get as the name.
        /// </summary>
        string INumeralSystem.GetName()
        {
            return GetSample();
        }

        /// <summary>
        /// Returns false for null and for any INumeralSystem that is not an AlphabeticNumberer.
        /// Every AlphabeticNumberer, including a separate instance, compares as equal.
        /// </summary>
        public bool IsEqualTo(INumeralSystem other)
        {
            try
            {
                if (other == null)
                    return false;
                if (this == other)
                    return true;
                var itNumOther = other as AlphabeticNumberer;

                if (itNumOther == null)
                    return false;

                // Numberer is static at the moment, so always return true
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Exception in AlphabeticNumberer.IsEqualTo: {ex.Message}");
            }
            return false;
        }
    }
}
