/*
 * Evaluates its child fragments in order as a fallback chain and keeps only the first result with
 * non-empty text; children after that one are never evaluated. IsEmpty works on trimmed text, so a
 * whitespace-only result counts as empty.
 */
using System;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base
{
	internal class FlexListCellFragmentCombination:FlexListCellFragmentList
	{

		#region Constuctors

		public FlexListCellFragmentCombination(IEnumerable<IFlexListCellFragment> fragments) : base(fragments)
		{
		}

		#endregion

		#region Overridden methods

		public override void Evaluate(FlexListCellFragmentEvaluationParameters param, ref FlexListCellFragmentEvaluationResult result)
		{
			try
			{
				if ((m_Fragments != null) && (m_Fragments.Count > 0))
				{
					foreach (var fragment in m_Fragments)
					{
						// Evaluate each item on its own.
						var r = new FlexListCellFragmentEvaluationResult();
						// Each child writes into a fresh result, so a failed attempt leaves
						// nothing behind in the shared result.
						fragment.Evaluate(param, ref r);

						// As soon as an item is evaluated not empty,
						// append to the result and end.
						if (!r.IsEmpty)
						{
							result.Append(r);
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentList.Evaluate: " + ex.Message);
			}
		}

		public override System.Collections.Generic.IEnumerable<IFlexListCellFragment> SubFragments
		{
			get
			{
				// Returns itself rather than its children, so a parser that flattens sub-fragments
				// keeps the combination whole.
				yield return this;
			}
		}

		protected override string GetDebugName()
		{
			return "Combine";
		}

		#endregion
	}
}
