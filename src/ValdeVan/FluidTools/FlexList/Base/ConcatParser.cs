/*
 * Works like the combine function, but for a balanced "concat(...)" call. The text inside the
 * outer parentheses is parsed again from the chain root. Sub-fragments that evaluate to nothing
 * but ";" are discarded, and the rest are wrapped in a ConcatFragmentList. Failures are traced and
 * produce the empty fixed-text fragment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// The concat function
    /// </summary>
    internal class ConcatParser :
        FlexListCellFragmentParser
    {
        #region Methods
        private static readonly string FunctionName = "concat";
        public static readonly Regex m_ConcatOperationRegex = new Regex(@"
			concat				 # The name of the function
			\(					  # First '('
				(?:				 
				[^()]			   # Match all non-parentheses
				|
				(?<open> \( )	   # Match '(', and capture into 'open'
				|
				(?<-open> \) )	  # Match ')', and delete the 'open' capture
				)+
				(?(open)(?!))	   # Fails if 'open' stack isn't empty!
			\)					  # Last ')'
			",
            RegexOptions.IgnorePatternWhitespace);

        protected override Regex GetRegex()
        {
            var regex = m_ConcatOperationRegex;
            return regex;
        }

        protected override IFlexListCellFragment CreateFragmentForMatch(Match match)
        {
            // FunctionName.Length + 1 skips "concat(", and taking the length minus 8 also drops
            // the closing ")". So "concat(x;y)" gives "x;y".
            try
            {
                //trim the one '(' at the start and the last ')'
                var fragment = Root.Parse(match.Value.Substring(FunctionName.Length + 1, match.Value.Length - (FunctionName.Length + 2)));
                var fragments = new List<IFlexListCellFragment>();
                foreach (var fr in fragment.SubFragments)
                {
                    var result = new FlexListCellFragmentEvaluationResult();
                    // Evaluated without row parameters, so property fragments return early, add no
                    // text and are kept. Only pieces that evaluate to ";" on their own are
                    // removed.
                    fr.Evaluate(null, ref result);
                    //remove fragments wich are empty, because the one should only contain the seperator
                    if (!String.Equals(result.GetText(), ";", StringComparison.Ordinal))
                    {
                        fragments.Add(fr);
                    }
                }
                return new ConcatFragmentList(fragments);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in ConcatParser.CreateFragmentForMatch: " + ex.Message);
            }
            // Only reached when parsing or evaluating threw.
            return FlexListCellFragmentFixedText.Empty;
        }
        #endregion
    }
}
