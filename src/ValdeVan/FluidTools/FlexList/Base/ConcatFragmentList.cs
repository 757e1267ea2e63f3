/*
 * Runs each child fragment in list order with a fresh result, and appends every non-empty child
 * result onto the caller's result, so the outputs join with nothing between them. An exception
 * stops the remaining children and is only traced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// This fragment gathers evaluation results of its child fragments in order with no delimiter in between.
    /// </summary>
    class ConcatFragmentList : FlexListCellFragmentList
    {
        public ConcatFragmentList(IEnumerable<IFlexListCellFragment> fragments) : base(fragments) { }

        public override void Evaluate(FlexListCellFragmentEvaluationParameters param, ref FlexListCellFragmentEvaluationResult result)
        {
            try
            {
                // A null or empty list leaves the result unchanged.
                bool hasFragments = m_Fragments != null && m_Fragments.Count > 0;
                if (hasFragments)
                {
                    foreach (IFlexListCellFragment subFragment in m_Fragments)
                    {
                        // Each child gets its own result so that empty outputs can be dropped
                        // before they reach the caller's result.
                        FlexListCellFragmentEvaluationResult subResult = new();
                        subFragment.Evaluate(param, ref subResult);
                        if (!subResult.IsEmpty)
                            result.Append(subResult);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in FlexListCellFragmentList.Evaluate: " + e.Message);
            }
        }

        public override IEnumerable<IFlexListCellFragment> SubFragments
        {
            get
            {
                // Yields only this fragment itself, not its children.
                yield return this;
            }
        }

        protected override string GetDebugName()
        {
            return "Concat";
        }
    }
}
