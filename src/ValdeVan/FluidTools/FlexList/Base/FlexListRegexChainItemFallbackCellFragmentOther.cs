using System.Text.RegularExpressions;


namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// This is the last parser which simply takes all strings, and wraps it into a  cell fragment, which returns that string for display.
    /// </summary>
    internal class FlexListRegexChainItemFallbackCellFragmentOther : FlexListCellFragmentParser
    {
        #region Methods

        /// <summary>
        /// Overrides the matching step entirely, so any string reaching this parser becomes literal
        /// text, including an empty one.
        /// </summary>
        public override IFlexListCellFragment Parse(string value)
        {
            var fragment = new FlexListCellFragmentFixedText(value);
            return fragment;
        }
        protected override IFlexListCellFragment CreateFragmentForMatch(Match match)
        {
            IFlexListCellFragment ret = null;
            return ret;
        }
        /// <summary>
        /// Never consulted, because CreateFragment is overridden.
        /// </summary>
        protected override Regex GetRegex()
        {
            Regex ret = null;
            return ret;
        }
        #endregion
    }
}
