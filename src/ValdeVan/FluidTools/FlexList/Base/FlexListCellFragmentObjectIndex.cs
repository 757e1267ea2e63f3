/*
 * A fragment that writes the current object index from the evaluation parameters as text. A null
 * parameter set adds nothing, and the fragment reports itself as its only sub-fragment.
 */
using System;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base
{
	internal class FlexListCellFragmentObjectIndex : IFlexListCellFragment
	{
		#region Overridden methods

		public void Evaluate(FlexListCellFragmentEvaluationParameters param, ref FlexListCellFragmentEvaluationResult result)
		{
			try
			{
				if (param == null)
				{
					return;
				}

				result.Append(FlexListPropertyValue.Create(param.ObjectIndex.ToString()));
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentObjectIndex.Evaluate: " + ex.Message);
			}
		}

		public IEnumerable<IFlexListCellFragment> SubFragments
		{
			get
			{
				yield return this;
			}
		}

		#endregion
	}
}
