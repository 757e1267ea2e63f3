/*
 * Turns quoted text into a fixed-text fragment holding only what lies between the quotes.
 */
using System.Text.RegularExpressions;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Implementation which detects strings in quote; just returns the content of the quotes to display.
    /// </summary>
    internal class FlexListRegexChainItemCellFragmentTextInQuotes : FlexListCellFragmentParser
    {
        #region Fields

        /// <summary>
        /// The lazy body stops at the next quote, so "a" "b" gives two matches. Three quotes in a
        /// row match the first alternative and yield a single quote as content.
        /// </summary>
        private static readonly Regex m_TextInQuotesRegex = new Regex(
            @"""(""|.*?)""");

        #endregion

        #region Methods

        protected override Regex GetRegex()
        {
            var regex = m_TextInQuotesRegex;
            return regex;
        }

        protected override IFlexListCellFragment CreateFragmentForMatch(Match match)
        {
            IFlexListCellFragment retFragment;
            if (match.Groups.Count == 2)
            {
                // Group 1 is the content, for example abc for "abc".
                retFragment = new FlexListCellFragmentFixedText(match.Groups[1].Value);
            }
            else
            {
                retFragment = new FlexListCellFragmentFixedText(match.Value);
            }
            return retFragment;
        }

        #endregion
    }
}
