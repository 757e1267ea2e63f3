/*
 * Recognises a balanced "combine(...)" call in cell text and turns its arguments into a single
 * combination fragment. The text between the outer parentheses is cut out of the match and parsed
 * again from the chain root. Each resulting sub-fragment whose own text is just the ";" separator
 * is dropped, and the rest go, in order, to FlexListCellFragmentCombination. Any exception is
 * traced and yields the empty fixed-text fragment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// The combine function
    /// </summary>
    internal class CombineParser : FlexListCellFragmentParser
    {
        #region Methods
        private static readonly string FunctionName = "combine";
        /// <summary>
        /// Balancing groups keep the parentheses paired. For "combine(a) x (b)" the match stops at
        /// "combine(a)", and "combine()" never matches because at least one character is needed
        /// inside. Matching is case-sensitive.
        /// </summary>
        public static   readonly Regex m_CombineOperationRegex = new Regex(@"
			combine				 # The name of the function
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
            var regex = m_CombineOperationRegex;
            return regex;
        }

        protected override IFlexListCellFragment CreateFragmentForMatch(Match match)
        {
            // For "combine(a;b)" the substring starts at 8 and is 3 characters long, giving "a;b".
            try
            {
                //trim the one '(' at the start and the last ')'
                var fragment = Root.Parse(match.Value.Substring(FunctionName.Length + 1, match.Value.Length - (FunctionName.Length + 2)));
                var fragments = new List<IFlexListCellFragment>();
                foreach (var fr in fragment.SubFragments)
                {
                    var result = new FlexListCellFragmentEvaluationResult();
                    // Evaluated with null parameters, so fragments that need row data add no text
                    // of their own. Property fragments return early on null parameters and are
                    // therefore kept.
                    fr.Evaluate(null, ref result);
                    //remove fragments wich are empty, because the one should only contain the seperator
                    if (!String.Equals(result.GetText(), ";", StringComparison.Ordinal))
                    {
                        fragments.Add(fr);
                    }
                }
                return new FlexListCellFragmentCombination(fragments);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in CombineParser.CreateFragmentForMatch: " + ex.Message);
            }
            // Reached only when parsing or evaluating threw.
            return FlexListCellFragmentFixedText.Empty;
        }
        #endregion
    }
}
