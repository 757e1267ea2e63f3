using System;
using System.Collections.Generic;
using ValdeVan.FluidTools.FlexList.Base;

namespace ValdeVan.FluidTools.FlexList.Base
{

    /// <summary>
    /// Entry point that turns a list definition into a result table. It never throws: any failure
    /// is traced and yields a result whose Table is still unset.
    /// </summary>
    public class FlexListEvaluator
    {
        /// <summary>
        /// Performs an evaluation of the flex list definition based on the given parameters.
        /// </summary>
        public static FlexListResult Evaluate(FlexListEvaluationParams param)
        {
            // The result is created before the try so that every early return and every caught
            // exception still hands back a non-null result.
            FlexListResult result = new FlexListResult();

            try
            {
                if (param == null)
                    return result;
                if (param.ListDefinition == null)
                    return result;

                // The root object is initialized before any selection runs, because the object
                // selections below start from it.
                if (param.RootObject != null)
                    param.RootObject.Initialize();

                // This enumerable is iterated twice, once for the header objects and once for the
                // rows. Both passes must therefore walk the same tree in the same order.
                IEnumerable<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>> flexListObjectEnumerator = GetResultObjectListEnumerator(param.ListDefinition, param.RootObject, param.circuitIDs);
                // The header table is built from the first object node alone, so header
                // placeholders always resolve against that node's objects.
                FlexListView intermediateResultTable = CreateIntermediateResultTable(param.ListDefinition.View, flexListObjectEnumerator, param.ContentTranslator, param.DkiLanguage);

                ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> intermediateResultRowTreeRoot = BuildInitialIntermediateResult(param.ListDefinition.View, flexListObjectEnumerator, param.ContentTranslator, param.DkiLanguage);
                // Grouping may replace the tree with a flat list of grouped rows. When grouping
                // does not apply, the same root comes back unchanged.
                ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> groupedIntermediateList = GroupIntermediateList(param.ListDefinition, intermediateResultRowTreeRoot);

                // The grouped list is sorted again here. Grouping sorts before it groups, but the
                // rows it produces still need ordering by the same criteria.
                SortIntermediateList(param.ListDefinition, groupedIntermediateList);

                FillResultTableWithEvaluationResult(param.ListDefinition, intermediateResultTable, groupedIntermediateList);
                

                // The position row height is set only after all rows are filled.
                intermediateResultTable.Display.RowHeightForExport = param.ListDefinition.View.GetPositionRowHeight();
                result.Table = intermediateResultTable;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListEvaluator.Evaluate: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Gets an instance of an enumerable which enables the evaluation of the flex list.
        /// </summary>
        /// <param name="flexListDefinition">Flex list definition which specifies objects which shall be evaluated.</param>
        /// <param name="rootObject"></param>
        /// <param name="circuitIDs"></param>
        /// <returns>Flex list enumerable which evaluates a given flex list.</returns>
        private static IEnumerable<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>> GetResultObjectListEnumerator(FlexListDefinition flexListDefinition, IFlexListObject rootObject, long[] circuitIDs)
        {
            ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]> flexListObjectTree = SelectObjects(flexListDefinition, rootObject, circuitIDs);
            // The returned enumerable wraps a tree that is selected once here. Iterating it again
            // does not run the selection again.
            return GetObjectIterator(flexListDefinition, flexListObjectTree);
        }

        /// <summary>
        /// Gets a flex list view object which represents the intermediate flex list result table.
        /// </summary>
        private static FlexListView CreateIntermediateResultTable(FlexListView flexListDefinitionView, IEnumerable<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>> objectIterator, ValdeVan.Common.IContentTranslator translator, string dkiLanguage)
        {
            if (flexListDefinitionView == null)
                return null;

            // The new view starts with zero rows and the same column count as the definition view.
            // Header and data rows are appended afterwards.
            FlexListView intermediateResult = (FlexListView)flexListDefinitionView.Create(0, flexListDefinitionView.Columns.Count);
            intermediateResult.CopyStylesFrom(flexListDefinitionView);
            intermediateResult.CopyDisplayPropertiesFrom(flexListDefinitionView);
            // Columns are copied one by one so that the result table does not share column
            // instances with the definition.
            for (int column = 0; column < intermediateResult.Columns.Count; ++column)
                intermediateResult.Columns[column] = (FlexListColumnProperties)flexListDefinitionView.Columns[column].CreateCopy();
            InsertHeaderRows(intermediateResult, flexListDefinitionView);

            IFlexListObject[] headerObjects = null;
            // Only the first node is taken; the loop exists to read one element. With no objects,
            // headerObjects stays null and header placeholders are evaluated without objects.
            foreach (ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]> objectNode in objectIterator)
            {
                headerObjects = objectNode.Data;
                break;
            }
            ReplaceHeaderContent(intermediateResult, headerObjects, translator, dkiLanguage);
            return intermediateResult;
        }

        /// <summary>
        /// Fills the result position list with the top content rows (objects) and the according substypes (relations).
        /// </summary>
        /// <param name="flexListView">Flex list view that determines, how the rows and columns are styled.</param>
        /// <param name="objectIterator">An iterator to traverse over all objects.</param>
        /// <returns>The root node of the intermediate result list.</returns>
        private static ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> BuildInitialIntermediateResult(FlexListView flexListView, IEnumerable<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>> objectIterator, ValdeVan.Common.IContentTranslator translator, string dkiLanguage)
        {
            // The root holds null data and stands for no row. Only its descendants become table
            // rows.
            ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> intermediateListRoot = new ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow>(null);
            try
            {
                string[] columnTemplate = flexListView.GetPositionRowTemplate();
                FlexListCellFragmentFactory evaluator = new FlexListCellFragmentFactory();
                IFlexListCellFragment[] columnFragments = evaluator.CreateFragment(columnTemplate);

                // If the position row template yields no fragments, no rows are built and an empty
                // root is returned.
                if (columnFragments.Length > 0)
                {
                    // A running row counter, shared by reference across the whole recursion, so
                    // row indices are numbered in traversal order over all depths.
                    int newRow = 0;
                    foreach (ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]> flexListObjectNode in objectIterator)
                    {
                        ProcessObjectNode(intermediateListRoot, flexListObjectNode, flexListView, columnFragments, ref newRow, translator, dkiLanguage);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListEvaluator.BuildInitialIntermediateResult: " + ex.Message);
            }
            return intermediateListRoot;
        }

        /// <summary>
        /// Processes the content of an object node and its children.
        /// </summary>
        /// <param name="iIntermediateListNode">The following intermediate list node where the child node will be added.</param>
        /// <param name="flexListObjectNode">The object node whose content to process.</param>
        /// <param name="flexListView">View with the table layout.</param>
        /// <param name="positionRowCellFragments">Instance containing the fragments of the ROOT-level content.</param>
        private static void ProcessObjectNode(ValdeVan.Common.ISimpleTreeNode<FlexListIntermediateResultRow> iIntermediateListNode,
                                                ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]> flexListObjectNode,
                                                FlexListView flexListView,
                                                IFlexListCellFragment[] positionRowCellFragments,
                                                ref int currentRowIndex,
                                                ValdeVan.Common.IContentTranslator translator,
                                                string dkiLanguage)
        {
            try
            {
                // Evaluates the position row template against this node's objects.
                FlexListIntermediateResultRow currentRow = FlexListCellContentEvaluator.ReplacePropertyNamesWithValues(positionRowCellFragments, flexListObjectNode.Data, currentRowIndex, flexListView.Columns, true, translator, dkiLanguage);
                // A null row drops both this node and its entire subtree. The counter does not
                // advance for a null row.
                if (currentRow != null)
                {
                    ValdeVan.Common.ISimpleTreeNode<FlexListIntermediateResultRow> newIntermediateListNode = iIntermediateListNode.AddChild(currentRow);
                    // The index advances before the children are visited, so a parent always gets
                    // a lower index than its descendants.
                    ++currentRowIndex;
                    foreach (ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]> child in flexListObjectNode.Children)
                    {
                        ProcessObjectNode(newIntermediateListNode, child, flexListView, positionRowCellFragments, ref currentRowIndex, translator, dkiLanguage);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListEvaluator.ProcessObjectNode: " + ex.Message);
            }
        }

        /// <summary>
        /// Groups the given intermediate result list.
        /// </summary>
        /// <param name="flexListDefinition">Flex list definition which associates the grouping conditions.</param>
        /// <param name="intermediateListRoot">The initial intermediate list which to group.</param>
        /// <returns>A grouped intermediate result list or, if the list could not be grouped, the given initial list.</returns>
        private static ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> GroupIntermediateList(FlexListDefinition flexListDefinition, ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> intermediateListRoot)
        {

            try
            {
                // Grouping needs all three: a definition, grouping requested, and a definition
                // that reports itself as groupable.
                if (flexListDefinition != null && flexListDefinition.GroupResult && flexListDefinition.IsGroupable)
                {
                    // For groupable lists, sorting is needed right here, so sort the list first.
                    SortIntermediateList(flexListDefinition, intermediateListRoot);
                    // Convert the initial intermediate list into a list.
                    List<FlexListIntermediateResultRow> intermediateList = new List<FlexListIntermediateResultRow>();
                    // Only the direct children of the root are flattened. Deeper rows of the tree
                    // take no part in grouping and are not carried over.
                    foreach (ValdeVan.Common.ISimpleTreeNode<FlexListIntermediateResultRow> node in intermediateListRoot.Children)
                    {
                        intermediateList.Add(node.Data);
                    }
                    // Get the group result list.
                    List<FlexListIntermediateResultRow> groupedResult = ValdeVan.FluidTools.FlexList.Base.FlexListIntermediateResultRowGrouper.Group(intermediateList, flexListDefinition.View.GetGroupFunctions());
                    // Convert the grouped result list into a tree list.
                    ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> groupedIntermediateListRoot = new ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow>(null);
                    foreach (FlexListIntermediateResultRow row in groupedResult)
                    {
                        groupedIntermediateListRoot.AddChild(row);
                    }
                    // The grouped tree is flat: every grouped row is a direct child of a new null
                    // root.
                    return groupedIntermediateListRoot;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListEvaluator.GroupIntermediateList: " + ex.Message);
            }
            // Return the ungrouped list.
            return intermediateListRoot;
        }

        /// <summary>
        /// Sorts the intermediate result list.
        /// </summary>
        /// <param name="flexListDefinition">Flex list definition which contains the sorting informations.</param>
        /// <param name="intermediateListRoot">The intermediate result list which should be sorted.</param>
        private static void SortIntermediateList(FlexListDefinition flexListDefinition, ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> intermediateListRoot)
        {
            try
            {
                if (flexListDefinition == null || !flexListDefinition.SortResult)
                    return;
                if (flexListDefinition.View.Sorting == null || flexListDefinition.View.Sorting.Levels.Count == 0)
                    return;
                // A root without children has nothing to order.
                if (intermediateListRoot == null || intermediateListRoot.IsLeaf)
                    return;
                int maximumLevel = 0;
                // Enumerating the root walks every node, so this finds the deepest level present
                // in the tree.
                foreach (ValdeVan.Common.ISimpleTreeNode<FlexListIntermediateResultRow> parent in intermediateListRoot)
                {
                    if (parent.Level > maximumLevel)
                        maximumLevel = parent.Level;
                }
                // "Horizontal sorting": Sort each level by its sorting level.
                for (int level = 0; level < maximumLevel; ++level)
                {
                    FlexListSortCriteriaList criteria = flexListDefinition.View.Sorting.GetCriteriaFor(level, true);
                    if (criteria.Count > 0)
                        intermediateListRoot.SortChildren(level, new ValdeVan.FluidTools.FlexList.Base.MultiColumnTreeNodeComparer(criteria));
                    // Else: No sorting criteria given.
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListEvaluator.SortIntermediateList: " + ex.Message);
            }
        }

        /// <summary>
        /// Fills the given flex list view with the provided intermediateListRoot.
        /// </summary>
        /// <param name="flexListDefinition">Flex list definition which specifies the cell appearance.</param>
        /// <param name="resultTable">Flex list view which to fill.</param>
        /// <param name="intermediateListRoot">The hierarchical intermediate list which to add as rows to the the flex list view.</param>
        private static void FillResultTableWithEvaluationResult(FlexListDefinition flexListDefinition, FlexListView resultTable, ValdeVan.Common.SortableSimpleTreeNode<FlexListIntermediateResultRow> intermediateListRoot)
        {
            try
            {
                // Without a view there is no position row to copy styles from, so the table keeps
                // only its header rows.
                if (flexListDefinition == null || flexListDefinition.View == null)
                    return;
                FlexListView smallFlexListView = flexListDefinition.View;
                // The position row of the definition view serves as the style pattern for every
                // data row.
                int positionRowIndex = smallFlexListView.GetPositionRowIndex();
                ValdeVan.FluidTools.Table.Base.IRowProperties stylePatternPositionRow = smallFlexListView.Rows[positionRowIndex];
                FlexListResultCell[] stylePatternPositionRowCells = smallFlexListView.GetPositionRowCells();
                // One dictionary is reused for every row and cleared at the start of each. It is
                // filled with the cells of exactly one row before insertion.
                Dictionary<ValdeVan.FluidTools.Table.Base.Position, ValdeVan.FluidTools.Table.Base.CellBase> newRow = new Dictionary<ValdeVan.FluidTools.Table.Base.Position, ValdeVan.FluidTools.Table.Base.CellBase>();
                // Insert the evaluation result into the output table.
                foreach (ValdeVan.Common.ISimpleTreeNode<FlexListIntermediateResultRow> intermediateNode in intermediateListRoot)
                {
                    // The null root carries no row data.
                    if (intermediateNode.IsRoot)
                        continue;
                    // The new row always goes at the end of the table, so its index equals the
                    // current row count, header rows included.
                    int row = resultTable.Rows.Count;
                    newRow.Clear();
                    for (int column = 0; column < resultTable.Columns.Count; ++column)
                    {
                        // Replace column properties and push them into the table
                        if (stylePatternPositionRowCells[column] != null)
                        {
                            FlexListResultCell insertCell = (FlexListResultCell)stylePatternPositionRowCells[column].CreateCopy();
                            string cellContent = intermediateNode.Data.Content[column];
                            if (!string.IsNullOrEmpty(cellContent))
                            {
                                // Numbers the row relative to the position row. For example, with
                                // the position row at index 2 in the definition, the first data
                                // row at table index 2 gets ID 1 and the next gets ID 2.
                                cellContent = cellContent.Replace("%%ROWID%%", (row - positionRowIndex + 1).ToString());
                            }

                            insertCell.Content = cellContent;
                            // Binding text properties are optional per row. Cell properties are
                            // expected for every column.
                            if (intermediateNode.Data.ContentInfo != null)
                                insertCell.ContentInfo = intermediateNode.Data.ContentInfo[column];
                            insertCell.FtObjectIDs = intermediateNode.Data.ContentObjectIds[column];

                            // Wrapping must come after the content is set, because the decision
                            // depends on the final content.
                            insertCell = GetHyperlinkAwareCell(insertCell);

                            newRow.Add(new ValdeVan.FluidTools.Table.Base.Position(row, column), insertCell);
                        }
                    }
                    resultTable.Rows.Insert(resultTable.Rows.Count, stylePatternPositionRow, newRow);
                    // The style depends on the row's source objects, so it is applied after
                    // insertion, once the row index exists.
                    SetRowStyle(flexListDefinition, resultTable, intermediateNode.Data.RowObjects, row);
                    // The height is measured after content and style are in place.
                    AdjustRowHeight(resultTable, row);
                }
            }
            catch (Exception ex)
            {
                // An exception here stops the fill. Rows added before it stay in the table.
                System.Diagnostics.Trace.WriteLine("Exception in FlexListEvaluator.FillResultTableWithEvaluationResult: " + ex.Message);
            }
        }

        /// <summary>
        /// Modifies the given row's height so that the contents of its visible text cells fit.
        /// </summary>
        /// <param name="resultTable">FlexListView which to modify.</param>
        /// <param name="row">Index of the row which to modify.</param>
        private static void AdjustRowHeight(FlexListView resultTable, int row)
        {
            // Starts from the row's current height, so the row only grows unless it exceeds the
            // cap.
            double height = resultTable.Rows[row].Height;
            for (int column = 0; column < resultTable.Columns.Count; ++column)
            {
                // Hidden columns do not affect the row height.
                if (!resultTable.Columns[column].Visible)
                    continue;
                ValdeVan.FluidTools.Table.Base.TextCell textCell = resultTable.GetMainCell(row, column) as ValdeVan.FluidTools.Table.Base.TextCell;
                if (textCell != null)
                    height = Math.Min(5000, Math.Max(height, textCell.EstimateHeightOfContents()));
            }
            resultTable.Rows[row].Height = height;
        }

        /// <summary>
        /// Sets the row style of the given row in the given result table based on the source objects given.
        /// </summary>
        /// <param name="resultTable">The flex list view which to modify row styles from.</param>
        /// <param name="rowSourceObjects">Array of data objects which represent the current row.</param>
        /// <param name="row">Index of the row which to modify.</param>
        private static void SetRowStyle(FlexListDefinition flexListDefinition, FlexListView resultTable, IFlexListObject[] rowSourceObjects, int row)
        {
            try
            {
                ValdeVan.FluidTools.Table.Base.CellStyle rowStyle = null;
                // Groupable lists alternate the "even" and "odd" styles by table row index. Header
                // rows count toward that parity.
                if (flexListDefinition.IsGroupable)
                {
                    if (row % 2 == 0)
                    {
                        rowStyle = resultTable.GetStyle("even");
                    }
                    else
                    {
                        rowStyle = resultTable.GetStyle("odd");
                    }
                }
                else
                {
                    string rowObjectClassName = null;
                    // Other lists take the style named after the class of the first source object.
                    // With no first object the name stays null.
                    if (rowSourceObjects != null && rowSourceObjects[0] != null)
                    {
                        rowObjectClassName = rowSourceObjects[0].ObjectClass.Name;
                    }
                    rowStyle = resultTable.GetStyle(rowObjectClassName);
                }

                // If no style matches, the row keeps the style copied from the position row
                // pattern.
                if (rowStyle != null)
                {
                    resultTable.Rows[row].CellStyle = rowStyle;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListEvaluator.SetRowStyle: " + ex.Message);
            }
        }

        /// <summary>
        /// Gets a list of selected objects in a hierarchical tree structure.
        /// </summary>
        /// <param name="flexListDefinition">The flex list definition to use.</param>
        /// <param name="rootObject"></param>
        /// <param name="circuitIDs"></param>
        /// <returns>A list of selected simple objects in a hierarchical tree structure.</returns>
        private static ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]> SelectObjects(FlexListDefinition flexListDefinition, IFlexListObject rootObject, long[] circuitIDs)
        {
            try
            {
                // Create the initial list by running through the object selection instances.
                List<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>> flexListObjectSelections = new System.Collections.Generic.List<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>>();
                // Each object selection produces its own tree from the same root object and
                // settings.
                foreach (FlexListObjectSelection fselectobj in flexListDefinition.ObjectSelections)
                {
                    flexListObjectSelections.Add(fselectobj.SelectObjects(rootObject, flexListDefinition.IncompleteSubSelections, false, circuitIDs, flexListDefinition.ExcludeGlobalObjects));
                }
                // Merge partial trees into one tree.
                if (flexListObjectSelections.Count > 1)
                {
                    // Later selections are merged into the first non-null one by moving their top-level nodes
                    // under that tree's root, with the parents reset to match. The order of
                    // the selections is kept.
                    for (int objectIndex = 1; objectIndex < flexListObjectSelections.Count; ++objectIndex)
                    {
                        if (flexListObjectSelections[objectIndex] != null)
                        {
                            if (flexListObjectSelections[0] == null)
                            {
                                flexListObjectSelections[0] = flexListObjectSelections[objectIndex];
                                continue;
                            }
                            foreach (ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]> node in flexListObjectSelections[objectIndex].Children)
                            {
                                flexListObjectSelections[0].Children.Add(node);
                                node.Parent = flexListObjectSelections[0];
                            }
                        }
                    }
                }
                // With no selections the result is null, and the iterators receive a null tree.
                return flexListObjectSelections.Count > 0 ? flexListObjectSelections[0] : null;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListEvaluator.SelectObjects: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Gets an iterator for a given object tree.
        /// </summary>
        /// <param name="flexListDefinition">Flex list definition which stores the global settings.</param>
        /// <param name="flexListObjectTree">The object tree from which to get the iterator.</param>
        /// <returns>An iterator for the given flex list object tree.</returns>
        private static IEnumerable<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>> GetObjectIterator(FlexListDefinition flexListDefinition, ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]> flexListObjectTree)
        {
            // Side-by-side lists are walked left to right; all others are walked in portrait
            // order.
            return (flexListDefinition != null && flexListDefinition.SideBySide) ? (IEnumerable<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>>)new LeafNodesEnumerator(flexListObjectTree) :
                                                                                   (IEnumerable<ValdeVan.Common.ISimpleTreeNode<IFlexListObject[]>>)new AllNodesEnumerator(flexListObjectTree);
        }

        #region Content and layout handling.

        /// <summary>
        /// Replaces format words in header content according to the translator.
        /// </summary>
        /// <param name="intermediateResult">Flex list view, sets header values.</param>
        /// <param name="headerObjects">Objects whose values are used for the header content.</param>
        private static void ReplaceHeaderContent(FlexListView intermediateResult, IFlexListObject[] headerObjects, ValdeVan.Common.IContentTranslator translator, string dkiLanguage)
        {
            if (intermediateResult == null) return;

            FlexListCellFragmentFactory fragmentFactory = new FlexListCellFragmentFactory();
            // Every cell of the header table is evaluated, including cells without placeholders.
            foreach (ValdeVan.FluidTools.Table.Base.CellBase cell in intermediateResult.MainCells)
            {
                IFlexListCellFragment cellEvaluator = fragmentFactory.CreateFragment(cell.Content as string);
                // Each cell is evaluated as a one-fragment row, so index 0 of the result holds
                // that cell's content.
                FlexListIntermediateResultRow resultRow = FlexListCellContentEvaluator.ReplacePropertyNamesWithValues(new IFlexListCellFragment[] { cellEvaluator }, headerObjects,
                                                                                                                        0, intermediateResult.Columns, false, translator, dkiLanguage);
                cell.Content = resultRow.Content[0];
            }
        }

        /// <summary>
        /// Adds the header rows of the given view to the 
        /// intermediateResult table (Result table of this position list).
        /// </summary>
        /// <param name="intermediateResult">Flex list view, modify from this.</param>
        /// <param name="view">Flex list view, reference for layout suggestions.</param>
        private static void InsertHeaderRows(FlexListView intermediateResult, FlexListView view)
        {
            if (intermediateResult == null || view == null) return;

            // Seek for rows marked with the header cell style.
            int firstIndex = 99999, lastIndex = 0;
            for (int row = 0; row < view.Rows.Count; row++)
            {
                if (view.Rows[row].HasCellStyle(view.HeaderStyleName))
                {
                    if (row < firstIndex)
                        firstIndex = row;
                    if (row > lastIndex)
                        lastIndex = row;
                }
            }
            if (firstIndex <= lastIndex)
            {
                // Rows are inserted at index 0 from last to first, so they end up in their
                // original order. Unmarked rows lying between two header rows are copied as well.
                for (int row = lastIndex; row >= firstIndex; --row)
                {
                    intermediateResult.Rows.Insert(0, view.Rows[row], null);
                }
                ValdeVan.FluidTools.Table.Base.Table2D subTable = view.GetSubTable(firstIndex, 0, lastIndex, view.Columns.Count - 1);
                // The row insertion copies the row layout only. The cell contents of that row
                // range are copied here, anchored at the top-left corner.
                intermediateResult.InsertSubTable(subTable, new ValdeVan.FluidTools.Table.Base.Position(0, 0), false);
            }
        }
        #endregion

        #region Cell content styling.

        /// <summary>
        /// Enables hyperlink usage with FlexListResultCell instances by returning a wrapper cell for hyperlinks or the same instance passed.
        /// </summary>
        /// <param name="flexListResultCell">FlexListResultCell to return or wrap.</param>
        /// <returns>The same cell object if flexListResultCell isn't hyperlink-related or a wrapper if it is.</returns>
        public static FlexListResultCell GetHyperlinkAwareCell(FlexListResultCell flexListResultCell)
        {
            // Non-string or empty content never needs a hyperlink wrapper.
            string text = flexListResultCell.Content as string;
            if (string.IsNullOrEmpty(text))
                return flexListResultCell;

            // Only these two placeholders cause a wrapper to be created. Any other content returns
            // the same instance.
            if (text.Contains("%%LINKPLUG%%") || text.Contains("%%WIRELINK%%"))
            {
                return new FlexListResultLinkPlugCell(flexListResultCell);
            }
            else
            {
                return flexListResultCell;
            }
        }


        #endregion
    }
}




namespace ValdeVan.FluidTools.FlexList.Base
{
    #region MultiColumnTreeNodeComparer

    /// <summary>
    /// Compares array of string in a multi-column fashion.
    /// </summary>
    public class MultiColumnArrayComparer : System.Collections.Generic.IComparer<string[]>
    {
        /// <summary>
        /// Stays null when the constructor receives null. Such a comparer treats every pair of
        /// equal-length arrays as equal.
        /// </summary>
        private readonly List<FlexListSortColumnInfo> m_SortColumnInfo;
        private readonly System.StringComparison m_StringComparisonOptions;

        /// <summary>
        /// Initializes a new instance of MultiColumnArrayComparer using the current culture for comparison.
        /// </summary>
        /// <param name="sortColumnInfo">Collection of sort column info.</param>
        public MultiColumnArrayComparer(System.Collections.Generic.IEnumerable<FlexListSortColumnInfo> sortColumnInfo)
        {
            if (sortColumnInfo != null)
                m_SortColumnInfo = new System.Collections.Generic.List<FlexListSortColumnInfo>(sortColumnInfo);
            // The culture setting is applied after the list is built. The overloaded constructor
            // then overrides it.
            m_StringComparisonOptions = System.StringComparison.CurrentCulture;
        }

        /// <summary>
        /// Creates a new comparer instance.
        /// </summary>
        /// <param name="sortColumnInfo"></param>
        /// <param name="options"></param>
        public MultiColumnArrayComparer(System.Collections.Generic.IEnumerable<FlexListSortColumnInfo> sortColumnInfo, System.StringComparison options) : this(sortColumnInfo)
        {
            m_StringComparisonOptions = options;
        }


        public int Compare(string[] x, string[] y)
        {
            try
            {
                if (object.ReferenceEquals(x, y))
                    return 0;
                // A null array sorts before any non-null array.
                if (x == null && y != null)
                    return -1;
                else if (x != null && y == null)
                    return 1;
                // Arrays of different length are ordered by length only, and the shorter array
                // comes first. Column values are compared only when the lengths match.
                if (x.Length != y.Length)
                    return x.Length.CompareTo(y.Length);
                if (m_SortColumnInfo == null || m_SortColumnInfo.Count == 0)
                    return 0;

                // Criteria are applied in list order. The first one that tells the arrays apart
                // decides the result.
                foreach (FlexListSortColumnInfo sortCi in m_SortColumnInfo)
                {
                    int column = sortCi.ColumnIndex;
                    // Column indices outside the array are skipped rather than failing.
                    if (column < 0 || !(column < x.Length))
                        continue;
                    int result;

                    if (sortCi.Descending)
                    {
                        // For descending order the operands are swapped instead of negating the
                        // result.
                        result = sortCi.SortOrder.Compare(y[column], x[column], m_StringComparisonOptions);
                    }
                    else
                    {
                        result = sortCi.SortOrder.Compare(x[column], y[column], m_StringComparisonOptions);
                    }

                    if (result != 0)
                        return result;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in MultiColumnArrayComparer.Compare: " + ex.Message);
            }
            // Also the result after an exception, so a failing comparison treats both sides as
            // equal.
            return 0;
        }
    }

    /// <summary>
    /// Compares tree nodes of FlexListIntermediateResultRow by their contents in a multi-column fashion.
    /// </summary>
    public class MultiColumnTreeNodeComparer : System.Collections.Generic.IComparer<ValdeVan.Common.ISimpleTreeNode<FlexListIntermediateResultRow>>
    {
        /// <summary>
        /// Internal comparer instance to use for comparing string arrays.
        /// </summary>
        private MultiColumnArrayComparer m_MultiArrayColumnComparer;

        /// <summary>
        /// Initializes a new instance of MultiColumnTreeNodeComparer using the current culture for comparison.
        /// </summary>
        /// <param name="sortColumnInfo">Collection of sort column info.</param>
        public MultiColumnTreeNodeComparer(System.Collections.Generic.IEnumerable<FlexListSortColumnInfo> sortColumnInfo)
        {
            m_MultiArrayColumnComparer = new MultiColumnArrayComparer(sortColumnInfo);
        }

        /// <summary>
        /// Creates a new instance of <see cref="MultiColumnTreeNodeComparer"/>.
        /// </summary>
        /// <param name="sortColumnInfo"></param>
        /// <param name="options"></param>
        public MultiColumnTreeNodeComparer(System.Collections.Generic.IEnumerable<FlexListSortColumnInfo> sortColumnInfo, System.StringComparison options)
        {
            m_MultiArrayColumnComparer = new MultiColumnArrayComparer(sortColumnInfo, options);
        }

        /// <summary>
        /// Uses the MultiColumnArrayComparer instance to compare the contents of the nodes.
        /// </summary>
        /// <param name="x">Left hand side node.</param>
        /// <param name="y">Right hand side node.</param>
        /// <returns></returns>
        public int Compare(ValdeVan.Common.ISimpleTreeNode<FlexListIntermediateResultRow> x, ValdeVan.Common.ISimpleTreeNode<FlexListIntermediateResultRow> y)
        {
            try
            {
                if (object.ReferenceEquals(x, y))
                    return 0;
                if (x == null && y != null)
                    return -1;
                else if (x != null && y == null)
                    return 1;
                else
                    return m_MultiArrayColumnComparer.Compare(x.Data.Content, y.Data.Content);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in MultiColumnTreeNodeComparer.Compare: " + ex.Message);
            }
            return 0;
        }
    }
    #endregion
}



namespace ValdeVan.FluidTools.FlexList.Base
{

    /// <summary>
    /// Compares strings so that runs of digits are compared by numeric value. For example, "item9"
    /// sorts before "item10".
    /// </summary>
    public static class NaturalComparer
    {

        public static int Compare(string strA, string strB, System.Globalization.CultureInfo culture, System.Globalization.CompareOptions options)
        {
            try
            {
                System.Globalization.CompareInfo cmp = culture.CompareInfo;
                int iA = 0;
                int iB = 0;

                // firstDiff keeps a weaker, tie-breaking difference, and lastLoop records which
                // kind was stored. It is returned only when everything else compares equal.
                int firstDiff = 0;
                int lastLoop = 0;
                while (iA < strA.Length && iB < strB.Length)
                {
                    bool isDigitA = char.IsDigit(strA[iA]);
                    bool isDigitB = char.IsDigit(strB[iB]);
                    if (isDigitA != isDigitB)
                    {
                        // A digit is facing a non-digit. The rest of both strings is compared by
                        // culture from these positions on.
                        return cmp.Compare(strA, iA, strB, iB, options);
                    }
                    else if (!isDigitA && !isDigitB)
                    {
                        // Finds the end of each non-digit run. The run starts one character in,
                        // since the current character is already known not to be a digit.
                        int jA = iA + 1;
                        int jB = iB + 1;

                        while (jA < strA.Length && !char.IsDigit(strA[jA])) jA++;
                        while (jB < strB.Length && !char.IsDigit(strB[jB])) jB++;

                        int currentDiff = cmp.Compare(strA, iA, jA - iA, strB, iB, jB - iB, options);
                        if (currentDiff != 0)
                        {
                            string text1 = strA.Substring(iA, jA - iA);
                            string text2 = strB.Substring(iB, jB - iB);
                            // Appending "1" and "2" in both orders tests whether the difference
                            // between the two texts decides the order on its own. If both probes
                            // give the same answer, it does, and it is returned right away.
                            // Otherwise the difference is weaker than the suffixes and is only
                            // kept as a tie-breaker.
                            if (cmp.Compare(text1 + "1", text2 + "2", options) == cmp.Compare(text1 + "2", text2 + "1", options))
                            {
                                return cmp.Compare(strA, iA, strB, iB, options);
                            }
                            else if (lastLoop < 1)
                            {
                                firstDiff = currentDiff;
                                lastLoop = 1;
                            }
                        }

                        iA = jA;
                        iB = jB;
                    }
                    else
                    {
                        // Subtracting the digit's numeric value gives the zero of the same digit
                        // script. For example, '7' minus 7 gives '0', and this also holds in other
                        // Unicode digit blocks.
                        char zeroA = (char)(strA[iA] - (int)char.GetNumericValue(strA[iA]));
                        char zeroB = (char)(strB[iB] - (int)char.GetNumericValue(strB[iB]));

                        // Leading zeros are skipped, so "007" and "7" reach the same significant
                        // digits.
                        int jA = iA;
                        while (jA < strA.Length && strA[jA] == zeroA) jA++;
                        int jB = iB;
                        while (jB < strB.Length && strB[jB] == zeroB) jB++;

                        int diffCount = 0;
                        do
                        {
                            isDigitA = jA < strA.Length && char.IsDigit(strA[jA]);
                            isDigitB = jB < strB.Length && char.IsDigit(strB[jB]);

                            int number1 = isDigitA ? (int)char.GetNumericValue(strA[jA]) : 0;
                            int number2 = isDigitB ? (int)char.GetNumericValue(strB[jB]) : 0;

                            // A digit from a different script than this run's zero ends the run.
                            if (isDigitA && strA[jA] - number1 != zeroA) isDigitA = false;
                            if (isDigitB && strB[jB] - number2 != zeroB) isDigitB = false;

                            if (isDigitA && isDigitB)
                            {
                                // Only the first differing digit is remembered. If the runs have
                                // equal length, it decides the order.
                                if (number1 != number2 && diffCount == 0)
                                {
                                    diffCount = (number1 < number2) ? -1 : 1;
                                }
                                jA++;
                                jB++;
                            }
                        } while (isDigitA && isDigitB);

                        // The longer run of significant digits is the larger number. For example,
                        // in "9" against "10" the 9-side ends first, so it returns -1.
                        if (isDigitA != isDigitB)
                        {
                            return isDigitA ? 1 : -1;
                        }
                        if (diffCount != 0)
                        {
                            return diffCount;
                        }

                        // The lengths include the leading zeros skipped above.
                        int xLen = jA - iA;
                        int yLen = jB - iB;
                        if (xLen != yLen)
                        {
                            // Numbers are equal in value here, and the run with more leading zeros
                            // sorts first. For example, "a02" sorts before "a2".
                            return (xLen > yLen) ? -1 : 1;
                        }

                        // Equal numbers written in different digit scripts leave a weak
                        // difference. It is used only if no text difference was stored first.
                        if (zeroA != zeroB && lastLoop < 2)
                        {
                            firstDiff = cmp.Compare(strA, iA, 1, strB, iB, 1, options);
                            lastLoop = 2;
                        }

                        iA = jA;
                        iB = jB;
                    }
                }

                // When one string is a prefix of the other in this sense, the one with characters
                // left over is greater.
                if (iA < strA.Length || iB < strB.Length)
                {
                    return iA < strA.Length ? 1 : -1;
                }
                else if (firstDiff != 0)
                {
                    return firstDiff;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in NaturalComparer.: " + ex.Message);
            }
            // Equal strings return 0, and so does any exception, for example a null argument.
            return 0;
        }

        public static int Compare(string strA, string strB, System.StringComparison stringComparison)
        {
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            // IgnoreCase with the current culture is the default for any comparison value not
            // listed below.
            System.Globalization.CompareOptions options = System.Globalization.CompareOptions.IgnoreCase;

            System.StringComparison sc = stringComparison;
            switch (sc)
            {
                // Maps each StringComparison value onto a culture and compare options for the
                // natural comparison.
                case System.StringComparison.CurrentCulture:
                    options = System.Globalization.CompareOptions.None;
                    break;
                case System.StringComparison.CurrentCultureIgnoreCase:
                    break;
                case System.StringComparison.InvariantCulture:
                    cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
                    options = System.Globalization.CompareOptions.None;
                    break;
                case System.StringComparison.InvariantCultureIgnoreCase:
                    cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
                    options = System.Globalization.CompareOptions.IgnoreCase;
                    break;
                // Ordinal options keep the current culture, but ordinal options do not consult it.
                case System.StringComparison.Ordinal:
                    options = System.Globalization.CompareOptions.Ordinal;
                    break;
                case System.StringComparison.OrdinalIgnoreCase:
                    options = System.Globalization.CompareOptions.OrdinalIgnoreCase;
                    break;
            }
            int result = Compare(strA, strB, cultureInfo, options);
            return result;

        }
    }
}
