/*
 * Recognises a percent sign followed by word characters, such as "%name". The whole match, percent
 * sign included, is kept as fixed display text.
 */
using System.Text.RegularExpressions;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Implementation which detects predefined variables (e.g. %name); just returns the variable text to display.
    /// </summary>
    internal class FlexListRegexChainPredefinedVariables : FlexListCellFragmentParser
    {
        #region Fields

        /// <summary>
        /// Matching stops at the first non-word character, so "%name." yields "%name".
        /// </summary>
        private static readonly Regex m_PredefinedVariablesRegex = new Regex(
            @"%\w+");

        #endregion

        #region Methods

        protected override Regex GetRegex()
        {
            var regex = m_PredefinedVariablesRegex;
            return regex;
        }

        protected override IFlexListCellFragment CreateFragmentForMatch(Match match)
        {
            IFlexListCellFragment retFragment = new FlexListCellFragmentFixedText(match.Value);
            return retFragment;
        }

        #endregion
    }
}
