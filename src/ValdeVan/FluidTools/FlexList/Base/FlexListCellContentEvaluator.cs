/*
 * Turns one row of cell fragments into a display row. Every fragment is evaluated against one
 * shared parameter set, built from the row's objects, the object index, the column set, the
 * language and the unknown-property flag. Its text, content info, object ids and raw result then
 * fill the slots at the fragment's index. A null fragment array gives null, and a null fragment
 * gives an empty cell.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.FlexList.Base
{
    internal class FlexListCellContentEvaluator
    {
        public static FlexListIntermediateResultRow ReplacePropertyNamesWithValues(
            IFlexListCellFragment[] positionRowCellFragments,
            IFlexListObject[] currentRowObjectList,
            int currentObjectIndex,
            ValdeVan.FluidTools.Table.Base.ColumnCollection viewColumns,
            bool replaceUnknownPropertiesWithEmptyString,
            IContentTranslator translator,
            string dkiLanguage)
        {
            if (positionRowCellFragments == null)
            {
                return null;
            }

            // Bereite eine Zeile f√ºr die Listendarstellung vor.

            FlexListIntermediateResultRow row = new FlexListIntermediateResultRow(positionRowCellFragments.Length);
            row.RowObjects = currentRowObjectList;

            try
            {
                // One parameter object is shared by all fragments, so each fragment sees the same
                // objects and index; only the result object is created per cell.
                FlexListCellFragmentEvaluationParameters owner = new FlexListCellFragmentEvaluationParameters()
                {
                    Objects = currentRowObjectList,
                    ObjectIndex = currentObjectIndex,
                    ViewColumns = viewColumns,
                    Flag = replaceUnknownPropertiesWithEmptyString,
                    Language = dkiLanguage
                };

                for (int i = 0; i < positionRowCellFragments.Length; i++)
                {
                    // A null fragment gets empty text, but its ContentInfo, ContentObjectIds and
                    // EvaluationResults slots stay null.
                    if ( positionRowCellFragments[i] == null)
                    {
                        row.Content[i] = string.Empty;
                        continue;
                    }

                    // A fresh result per cell keeps the ids and text of one fragment out of the
                    // next.
                    FlexListCellFragmentEvaluationResult evaluatedCellFragment = new FlexListCellFragmentEvaluationResult();
                    positionRowCellFragments[i].Evaluate( owner, ref evaluatedCellFragment);

                    row.Content[i] = evaluatedCellFragment.GetText(translator);
                    row.ContentInfo[i] = evaluatedCellFragment.CreateContentInfo(translator);
                    row.ContentObjectIds[i] = evaluatedCellFragment.ObjectIds.ToArray();
                    row.EvaluationResults[i] = evaluatedCellFragment;
                }
            }
            catch (Exception e1)
            {
                // If a fragment throws, the exception is only traced and the partly filled row is
                // still returned; cells from the failing index onward keep their null defaults.
                System.Diagnostics.Trace.WriteLine("Exception in FlexListCellContentEvaluator.ReplacePropertyNamesWithValues: " + e1.Message);
            }

            return row;
        }
    }
}
