/*
 * Evaluates to the class names of every object in the current row, joined with ", ", for example
 * "Person, Address".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Fragment which returns the class names of all objects of the current row, separated by comma.
    /// </summary>
    internal class FlexListCellFragmentObjects : IFlexListCellFragment
    {
        public void Evaluate(FlexListCellFragmentEvaluationParameters param,
            ref FlexListCellFragmentEvaluationResult result)
        {
            try
            {
                if (param == null)
                {
                    // With no parameters nothing is appended, so the combine and concat parsers
                    // can evaluate this fragment without row data.
                    return;
                }

                var allObjectNames = "";
                foreach (IFlexListObject obj in param.Objects)
                {
                    if (!String.IsNullOrEmpty(allObjectNames))
                    {
                        allObjectNames += ", ";
                    }
                    allObjectNames += obj.ObjectClass.Name;
                }
                result.Append(FlexListPropertyValue.Create(allObjectNames));
            }
            catch (Exception ex)
            {
                // An exception while reading class names leaves the result without this fragment's
                // text.
                Trace.WriteLine("Exception in FlexListCellFragmentObjects.Evaluate: " + ex.Message);
            }
        }
        public IEnumerable<IFlexListCellFragment> SubFragments
        {
            // Yields only itself, so inside a combination it counts as one fragment.
            get { yield return this; }
        }
    }
}
