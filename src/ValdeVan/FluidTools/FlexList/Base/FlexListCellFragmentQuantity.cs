/*
 * Cell fragment that appends the constant value 1 to the result on every evaluation that has
 * parameters, whatever their content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Fragment for quantity cells that always returns a static value of 1.
    /// </summary>
    class FlexListCellFragmentQuantity : IFlexListCellFragment
    {
        public void Evaluate(FlexListCellFragmentEvaluationParameters param, ref FlexListCellFragmentEvaluationResult result)
        {
            try
            {
                // Without parameters the result is left untouched rather than receiving the 1.
                if (param == null)
                    return;

                result.Append(FlexListPropertyValue.Create(1));
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in FlexListCellFragmentQuantity.Evaluate: " + e.Message);
            }
        }

        public IEnumerable<IFlexListCellFragment> SubFragments
        {
            get
            {
                // The fragment has no children and reports only itself.
                yield return this;
            }
        }
    }
}
