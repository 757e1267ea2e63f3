namespace ValdeVan.FluidTools.FlexList.Base
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Xml;
    using ValdeVan.Common.Extensions;
    using ValdeVan.FluidTools.Table.Base;

    /// <summary>
    /// This is an array of cells that can be accessed by a row and column index. It has the matching row 
    /// and column properties with the cell styles. The style support is provided by the base class. The table structure
    /// is provided by the Table2D - class. The FlexListView is a subclass with additional functionality.
    /// </summary>
    public class FlexListView : Table2D
    {
        public string HeaderStyleName
        {
            get
            {
                // This name marks header rows. Every header test in this class compares against
                // it, so changing it breaks recognition of the header rows in saved tables.
                string style_head = "head";
                return style_head;
            }
        }

        /// <summary>
        /// The sorting is a member and a property. This way it is possible to make a sorting object for every table,
        /// but still create new one's when need.
        /// </summary>
        private FlexListSorting sorting = null;
        public FlexListSorting Sorting
        {
            get
            {
                FlexListSorting rval = sorting;
                if (rval == null)
                {
                    // The getter creates sorting lazily, so Sorting never returns null. Code that
                    // must not create an object reads the sorting field instead.
                    rval = (sorting = new FlexListSorting());
                }

                return rval;
            }
            set { sorting = value; }
        }

        /// <summary>
        /// The default constructor.
        /// Note that the default constructor really creates 2 rows, because we need the additional row
        /// to display the position. The number of data rows and columns is still 1x1 though.
        /// The object also replaces the default column properties with FlexListColumnProperties-objects that
        /// provide additional information and functionality.
        /// </summary>
        public FlexListView() : this(2, 1)
        {
            // The header cell refers to the first column with a one-based reference, and row 1
            // holds the template for that column.
            GetMainCell(0, 0).Content = "column[1]";
            GetMainCell(1, 0).Content = "row-id";
            (Columns[0] as FlexListColumnProperties).Heading = "~ColumnHeaderItemPos";
        }

        /// <summary>
        /// For flexlist we need special columns properties that can do something else than
        /// column properties in an ordinary table. So we must
        /// create FlexListColumnProperties objects instead of the standard ColumnProperties objects that are provided
        /// by the base class (Table2D).
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        public FlexListView(int rows, int columns) :
            base(rows, columns, new FlexListColumnProperties(), null)
        {
            //// We need to re-initialize the first row to indicate it is the header!
            if (rows > 0)
            {
                // Only the first row is marked as header. Every row after it counts as the
                // position row or as data.
                Rows[0].CellStyle = new CellStyle(HeaderStyleName)
                {
                    FillColor = Color.LightGray
                };
            }
        }

        protected FlexListView(FlexListView flexListView) : base(flexListView) 
        {
            // This check is always true because the getter creates the sorting object on demand,
            // so the copy always gets its own sorting.
            if (flexListView.Sorting != null)
            {
                Sorting = flexListView.Sorting.CreateCopy();
            }
        }

        /// <summary>
        /// Create a copy of the current flex list view. This will also copy the additional sorting object.
        /// </summary>
        public new FlexListView CreateCopy()
        {
            return new FlexListView(this);
        }

        /// <summary>
        /// The interface in the base class specifies this method to create a new Table2D
        /// with the specified number of rows and columns. So we have to return our FlexListView - class type here.
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        public new FlexListView Create(int rows, int columns)
        {
            try
            {
                return new FlexListView(rows, columns);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.Create: " + exc.Message);
            }

            return null;
        }

        /// <summary>
        /// This will check if the provided row index is located within the header and returns true
        /// if so. Please note we only check if  it is in the header based upon the style of any
        /// cell. But really the header should always be above your data, but flexlist does not enforce this.
        /// </summary>
        /// <param name="rowIndex">Row index of row to test.</param>
        /// <returns>True if the specified row is declared as a header row false otherwise.</returns>
        public bool IsHeaderRow(int rowIndex)
        {
            try
            {
                // Header rows are marked only by the "head" style, not by their position. Any row
                // carrying that style counts, wherever it sits.
                return Rows != null && Rows.IsValid(rowIndex) && Rows[rowIndex].HasCellStyle(HeaderStyleName);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.IsHeaderRow: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// Determine the heading style used for the header rows. This function is only provided
        /// as a convenience, so there's one place to change colors for the header.
        /// </summary>
        public CellStyle CreateHeaderCellStyle()
        {
            return new CellStyle(HeaderStyleName) { FillColor = Color.LightGray };
        }

        /// <summary>
        /// This determines the index of the position row, which is the first row that
        /// does not have the header style.
        /// The row index is returned. If the evaluation fails or there are no rows, -1 is returned.
        /// </summary>
        public int GetPositionRowIndex()
        {
            try
            {
                for (int index = 0; index < Rows.Count; index++)
                {
                    // The position row is the first row without the header style. Every lookup of
                    // the template row depends on this, so styling that row as header moves the
                    // template.
                    if (!Rows[index].HasCellStyle(HeaderStyleName))
                    {
                        return index;
                    }
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetPositionRowIndex: " + exc.Message);
            }

            return -1;
        }

        /// <summary>
        /// This functions determines the position row height which is the height of the
        /// first row in the table that does not have the header style.
        /// The row height is returned. If the evaluation fails or there are no rows, 0 is returned.
        /// </summary>
        public double GetPositionRowHeight()
        {
            try
            {
                int rowIndex = GetPositionRowIndex();

                if (rowIndex >= 0)
                {
                    return Rows[rowIndex].Height;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetPositionRowHeight: " + exc.Message);
            }

            return 0;
        }

        /// <summary>
        /// This is a convenience function used from code. If the position row does not exist the function
        /// will return a zero length array - not null.
        /// </summary>
        /// <returns></returns>
        public string[] GetPositionRowTemplate()
        {
            try
            {
                int rowIndex = GetPositionRowIndex();

                if (rowIndex >= 0)
                {
                    // Cells that are not main cells stay null in the result.
                    string[] result = new string[Columns.Count];

                    for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
                    {
                        if (IsValidMainCell(rowIndex, columnIndex))
                        {
                            result[columnIndex] = (string)GetMainCell(rowIndex, columnIndex).Content;
                        }
                    }

                    return result;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetPositionRowTemplate: " + exc.Message);
            }

            return new string[0];
        }

        /// <summary>
        /// This is a convenience function used from code. The cells must be copied, so that
        /// the original template is not changed.
        /// If the position row does not exist the function will return a zero length array - not null.
        /// </summary>
        public FlexListResultCell[] GetPositionRowCells()
        {
            try
            {
                int rowIndex = GetPositionRowIndex();

                if (rowIndex >= 0)
                {
                    FlexListResultCell[] result = new FlexListResultCell[Columns.Count];

                    for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
                    {
                        if (IsValidMainCell(rowIndex, columnIndex))
                        {
                            // The template cell is copied, so setting the format below leaves the
                            // table's template unchanged.
                            TextCell cell = GetMainCell(rowIndex, columnIndex).CreateCopy() as TextCell;

                            if (cell != null)
                            {
                                result[columnIndex] = new FlexListResultCell(cell);

                                if (Columns[columnIndex] is FlexListColumnProperties columnProperties)
                                {
                                    result[columnIndex].CellStyle.Autowrap = columnProperties.AutoWrap;
                                }
                            }
                        }
                    }

                    return result;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetPositionRowCells: " + exc.Message);
            }

            return new FlexListResultCell[0];
        }

        /// <summary>
        /// This is a convenience function used from code. The function will return the current
        /// list of column headings. If a column has no heading, a default label with the
        /// column name is used for it.
        /// </summary>
        public List<string> GetAllColumnHeadings()
        {
            try
            {
                List<string> result = new List<string>();

                for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
                {
                    string heading = "";

                    if (Columns[columnIndex] is FlexListColumnProperties columnLabel)
                    {
                        heading = columnLabel.Heading;
                    }

                    if (string.IsNullOrEmpty(heading))
                    {
                        // Example: a column at index 0 without a heading is labeled "~LabelColumn
                        // A".
                        heading = $"~LabelColumn {GetColumnName(columnIndex)}";
                    }

                    result.Add(heading);
                }

                return result;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetAllColumnHeadings: " + exc.Message);
            }

            return new List<string>(0);
        }

        /// <summary>
        /// This is a convenience function used from code. The function will return the current list of group
        /// functions. If there are no functions, the list will still have an entry for every column,
        /// but the strings will be null.
        /// </summary>
        public string[] GetGroupFunctions()
        {
            try
            {
                string[] functions = new string[Columns.Count];

                for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
                {
                    if (Columns[columnIndex] is FlexListColumnProperties columnProperties)
                    {
                        functions[columnIndex] = columnProperties.SubentryFunction;
                    }
                }

                return functions;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetGroupFunctions: " + exc.Message);
            }

            return new string[0];
        }

        public int GetNumberOfHeaderRows()
        {
            try
            {
                int count = 0;

                for (int index = 0; index < Rows.Count; index++)
                {
                    if (Rows[index].HasCellStyle(HeaderStyleName))
                    {
                        count++;
                    }
                }

                return count;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetNumberOfHeaderRows: " + exc.Message);
            }
            return 0;
        }

        public double GetHeightOfHeaderRows()
        {
            try
            {
                double height = 0.0;

                for (int index = 0; index < Rows.Count; index++)
                {
                    if (Rows[index].HasCellStyle(HeaderStyleName))
                    {
                        height += Rows[index].Height;
                    }
                }

                return height;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetHeightOfHeaderRows: " + exc.Message);
            }
            return 0.0;
        }

        /// <summary>
        /// This member function of Table2D  is also overridden here, because we need to make sure that
        /// references to this column are updated.
        /// </summary>
        /// <param name="columnIndexOfColumnThatWasRemoved"></param>
        public override void AfterColumnRemoval(int columnIndexOfColumnThatWasRemoved)
        {
            // Templates and sort rules must be renumbered after the base table has removed the
            // column, otherwise they would point one column too far to the right.
            ShiftColumnReferences(columnIndexOfColumnThatWasRemoved, -1);
            ShiftSortingReferences(columnIndexOfColumnThatWasRemoved, -1);
        }

        public override void AfterColumnInsertion(int columnIndexOfNewColumn)
        {
            try
            {
                // References are shifted before the new template is written, so the new
                // "column[n]" is not itself shifted.
                ShiftColumnReferences(columnIndexOfNewColumn, 1);
                ShiftSortingReferences(columnIndexOfNewColumn, 1);

                // Set the box template:
                int positionRowIndex = GetPositionRowIndex();
                // The template for the new column goes into the row just above the position row,
                // which is the last header row when headers come first. With no position row this
                // gives -2, and the validity check skips it.
                Position position = new Position(positionRowIndex - 1, columnIndexOfNewColumn);

                if (IsValidPosition(position))
                {
                    // Column references are one-based, so a column inserted at index 3 gets
                    // "column[4]".
                    GetMainCell(position).Content = $"column[{columnIndexOfNewColumn + 1}]";
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.AfterColumnInsertion: " + exc.Message);
            }
        }

        /// <summary>
        /// This function is used from code when columns are added to the table.
        /// </summary>
        public void AddNewPropertyColumn(string columnLabel, string axiomContent)
        {
            AddNewPropertyColumn(columnLabel, axiomContent, null);
        }

        public void AddNewPropertyColumn(string columnLabel, string axiomContent, string templateFuction)
        {
            try
            {
                Columns.Add();

                SetupPropertyColumn(Columns.Count - 1, columnLabel, axiomContent, templateFuction);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.AddNewPropertyColumn: " + exc.Message);
            }
        }

        /// <summary>
        /// This function is used from code when a column is inserted in the table.
        /// </summary>
        public void InsertNewPropertyColumn(int index, string columnLabel, string axiomContent)
        {
            InsertNewPropertyColumn(index, columnLabel, axiomContent, null);
        }

        public void InsertNewPropertyColumn(int index, string columnLabel, string axiomContent, string templateFuction)
        {
            try
            {
                if (index < 0)
                {
                    index = 0;
                }
                else if (index > Columns.Count)
                {
                    index = Columns.Count;
                }

                // Index is clamped to 0..Count, so Count appends at the end.
                Columns.Insert(index, null);
                SetupPropertyColumn(index, columnLabel, axiomContent, templateFuction);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.InsertNewPropertyColumn: " + exc.Message);
            }
        }

        /// <summary>
        /// Sets heading, group function and template content of the column at the index.
        /// </summary>
        private void SetupPropertyColumn(int index, string columnLabel, string axiomContent, string templateFuction)
        {
            if (!Columns.IsValidColumn(index))
            {
                return;
            }

            // The cast throws for columns that are not FlexListColumnProperties. The exception
            // goes to the caller's catch after the column has already been added.
            FlexListColumnProperties columnProperties = (FlexListColumnProperties) Columns[index];
            columnProperties.Heading = columnLabel;
            columnProperties.SubentryFunction = templateFuction;
            SetColumnContent(index, axiomContent);
        }

        /// <summary>
        /// This will correct the references to columns in the content of the header cells.
        /// </summary>
        /// <param name="colummToCheck">The index of the column to see if it has been changed.</param>
        /// <param name="shift">Flag to indicate if the column index was set to a lower value by -1,
        /// or a higher by 1.</param>
        private void ShiftColumnReferences(int colummToCheck, int shift)
        {
            try
            {
                foreach (CellBase cell in GetHeaderCells())
                {
                    string content = cell.Content as string;
                    if (!string.IsNullOrEmpty(content))
                    {
                        cell.Content = ReplaceColumnReference(content, colummToCheck, shift);
                    }
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.ShiftColumnReferences: " + exc.Message);
            }
        }

        /// <summary>
        /// This will correct the references to columns in our sorting list. If a reference to a column
        /// has been removed we will also remove the sorting reference.
        /// </summary>
        /// <param name="colummToCheck">The index of the column to see if it has been changed.</param>
        /// <param name="shift">Flag to indicate if the column index was set to a lower value by -1,
        /// or a higher by 1.</param>
        private void ShiftSortingReferences(int colummToCheck, int shift)
        {
            try
            {
                if (sorting != null)
                {
                    foreach (FlexListSortCriteriaList sortCriteria in sorting.Levels.Values)
                    {
                        int index = 0;
                        // The do-while reads sortCriteria[0] before checking the count, so an
                        // empty criteria list throws and is caught below, which skips the
                        // remaining levels.
                        do
                        {
                            // A criterion for the removed column is dropped only while its level
                            // keeps more than one entry, so a level is never emptied. The last
                            // criterion stays and keeps the removed index.
                            if (sortCriteria[index].ColumnIndex == colummToCheck && shift == -1 &&
                                sortCriteria.Count > 1)
                            {
                                // We remove the reference to the column that has been removed.
                                sortCriteria.RemoveAt(index);
                            }
                            else
                            {
                                index++;
                            }
                        } while (index < sortCriteria.Count);

                        // Criteria above the changed column move by the shift. On insertion, a
                        // criterion at exactly the inserted index also moves up, because the old
                        // column now sits one place to the right.
                        foreach (FlexListSortColumnInfo sortRule in sortCriteria)
                        {
                            if (sortRule.ColumnIndex > colummToCheck)
                            {
                                sortRule.ColumnIndex += shift;
                            }

                            if (sortRule.ColumnIndex == colummToCheck && shift == 1)
                            {
                                sortRule.ColumnIndex += shift;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.ShiftColumnReferences: " + exc.Message);
            }
        }

        /// <summary>
        /// This is the function to provide all distinct cells that are in the header rows.
        /// </summary>
        public IEnumerable<CellBase> GetHeaderCells()
        {
            // The list is built completely before yielding, so callers can change cell contents
            // while they iterate.
            List<CellBase> result = new List<CellBase>();

            for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
            {
                if (Rows[rowIndex].HasCellStyle(HeaderStyleName))
                {
                    for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
                    {
                        CellBase cell = GetMainCell(rowIndex, columnIndex);
                        // Merged cells return the same instance for several positions, so
                        // duplicates are dropped to make sure each cell's references are shifted
                        // only once.
                        if (!result.Contains(cell))
                        {
                            result.Add(cell);
                        }
                    }
                }
            }

            foreach (CellBase cell in result)
            {
                yield return cell;
            }
        }

        /// <summary>
        /// This will check instances of column references in the string and adjust them so they match the
        /// current column. This function is static to allow it to be used in other contexts when needed.
        /// </summary>
        public static string ReplaceColumnReference(string toMatch, int colummToCheck, int shift)
        {
            if (!string.IsNullOrEmpty(toMatch))
            {
                string result = toMatch;

                try
                {
                    int startIndex = 0;

                    // Find all references column[number]:
                    while (startIndex != -1 && startIndex < result.Length)
                    {
                        startIndex = result.IndexOf("column[", startIndex);
                        if (startIndex != -1)
                        {
                            int closeIndex = result.IndexOf("]", startIndex);
                            if (closeIndex != -1)
                            {
                                string number =
                                    result.Substring(
                                        startIndex + "column[".Length,
                                        closeIndex - startIndex - "column[".Length);
                                if (int.TryParse(number, out int indexNumber))
                                {
                                    // Only references strictly above the column index are
                                    // renumbered. References use one-based numbers (column[1] is
                                    // index 0), so for removal of index 2 a "column[3]" is the
                                    // removed column itself and is left as is, while "column[4]"
                                    // becomes "column[3]".
                                    if (indexNumber > colummToCheck)
                                    {
                                        int newNumber = indexNumber + shift;
                                        // The string is rebuilt around the new number, and the
                                        // closing bracket position is reused below. This still
                                        // works when the digit count changes, because scanning
                                        // only moves forward and the text before closeIndex is not
                                        // touched again.
                                        result = result.Substring(0, startIndex) +
                                            "column[" + newNumber +
                                            "]" + result.Substring(closeIndex + 1);
                                    }
                                }
                            }

                            // Scanning continues after the closing bracket. When no bracket
                            // follows, the search stops, so a trailing "column[" without a close
                            // is left untouched.
                            startIndex = closeIndex == -1 ? -1 : closeIndex + 1;
                        }
                    }

                    return result;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("Exception in FlexListView.ReplaceColumnReference: " + exc.Message);
                }

                // A failure while rewriting returns null rather than the input, so callers may get
                // their content replaced by null.
                return null;
            }
            // Null or empty input is returned unchanged.
            return toMatch;
        }

        /// <summary>
        /// This changes the position of the specified two columns. This requires moving the columns themselves
        /// as well as all content as well as the sorting rules.
        /// </summary>
        /// <param name="indexA">The index of the first column that is exchanged.</param>
        /// <param name="indexB">The index of the second column that is exchanged.</param>
        public void ExchangeColumns(int indexA, int indexB)
        {
            try
            {
                if (!Columns.IsValidColumn(indexA) || !Columns.IsValidColumn(indexB))
                {
                    return;
                }

                // We just swap the references to the two columns as well as the content
                IColumnProperties column = Columns[indexB];
                Columns[indexB] = Columns[indexA];
                Columns[indexA] = column;

                // Swap content of our templates.
                int positionRowIndex = GetPositionRowIndex();
                // Only the position row cells are swapped here. Header cells that hold "column[n]"
                // references are not renumbered, and with no position row the index is -1, which
                // throws into the catch after the column properties have already been swapped.
                object templateStorage = GetMainCell(positionRowIndex, indexB).Content;
                GetMainCell(positionRowIndex, indexB).Content = GetMainCell(positionRowIndex, indexA).Content;
                GetMainCell(positionRowIndex, indexA).Content = templateStorage;

                // Swap sorting rules that match one of the columns:
                if (sorting != null)
                {
                    foreach (FlexListSortCriteriaList sortCriteria in sorting.Levels.Values)
                    {
                        foreach (FlexListSortColumnInfo sortRule in sortCriteria)
                        {
                            // The else branch keeps a rule that was just set to indexB from being
                            // swapped straight back.
                            if (sortRule.ColumnIndex == indexA)
                            {
                                sortRule.ColumnIndex = indexB;
                            }
                            else if (sortRule.ColumnIndex == indexB)
                            {
                                sortRule.ColumnIndex = indexA;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.ExchangeColumns: " + exc.Message);
            }
        }

        /// <summary>
        /// This function combines the content of the specified columns into a new position axiom in the leftmost column of the
        /// ones to combine. The other columns will be removed from the table.
        /// </summary>
        public void CombineColumns(List<int> columnsToCombine, string newColumnHeading, CombinationMethod combinationMethod, string separatorForConcatenation)
        {
            try
            {
                // We require the table to have at least two columns, and the columns to combine to have at least two entries either:
                if (Columns == null || Columns.Count < 2)
                {
                    return;
                }

                if (columnsToCombine == null || columnsToCombine.Count < 2)
                {
                    return;
                }

                // For making things easier, we sort the list of columns to combine ascendingly:
                columnsToCombine.Sort();

                // If the new heading is provided, we store it in the first column from the list:
                if (!string.IsNullOrEmpty(newColumnHeading))
                {
                    ((FlexListColumnProperties) Columns[columnsToCombine[0]]).Heading = newColumnHeading;
                }

                // First we get a list of all the contents:
                List<string> contents = new List<string>();
                string[] templateRow = GetPositionRowTemplate();

                foreach (int index in columnsToCombine)
                {
                    // Indices outside the template row are skipped here, but an out-of-range first
                    // entry still makes the heading cast and the removal throw into the catch.
                    if (index < 0 || index >= templateRow.Length)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(templateRow[index]))
                    {
                        contents.Add(templateRow[index]);
                    }
                }

                // We now add a new cell to the axiom that calculate the combined value. We add this cell to the
                // first column of the list.
                {
                    // Setup the axiom string for the template:
                    string axiom;
                    if (combinationMethod == CombinationMethod.CombineFunction)
                    {
                        // Example: templates "a" and "b" give "combine(a;b)". Empty templates are
                        // left out, so the separators only join non-empty parts.
                        axiom = $"combine({string.Join(";", contents.ToArray())})";
                    }
                    else
                    {
                        axiom = "";
                        for (int index = 0; index < contents.Count; index++)
                        {
                            axiom += contents[index];
                            if (index < contents.Count - 1)
                            {
                                // The separator is written as a quoted literal between the parts:
                                // "a", "b" with " - " gives a" - "b. The separator is not escaped.
                                axiom += "\"" + separatorForConcatenation + "\"";
                            }
                        }
                    }

                    // And now, store the axiom in the first columns' position cell:
                    SetColumnContent(columnsToCombine[0], axiom);

                    // Remove the unneeded columns from the table:
                    for (int index = columnsToCombine.Count - 1; index > 0; index--)
                    {
                        // Index 0 stays, so the combined column keeps the lowest index. Each
                        // removal triggers AfterColumnRemoval through the base table, which
                        // renumbers references to the removed columns.
                        Columns.RemoveAt(columnsToCombine[index]);
                    }
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.CombineColumns: " + exc.Message);
            }
        }

        /// <summary>
        /// Returns the heading of the column at the index. The function can only return a non-null string,
        /// if the passed parameters are valid.
        /// </summary>
        public string GetColumnHeading(int columnIndex)
        {
            try
            {
                if (Columns == null || !Columns.IsValidColumn(columnIndex))
                {
                    return null;
                }

                return ((FlexListColumnProperties) Columns[columnIndex]).Heading;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetColumnHeading: " + exc.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns the axiom of the column at the index. The function can only return a non-null string,
        /// if the passed parameters are valid.
        /// </summary>
        public string GetColumnContent(int columnIndex)
        {
            try
            {
                if (Columns == null)
                {
                    return null;
                }

                if (!Columns.IsValidColumn(columnIndex))
                {
                    return null;
                }

                int rowIndex = GetPositionRowIndex();
                Position position = new Position(rowIndex, columnIndex);

                if (IsValidPosition(position))
                {
                    return GetMainCell(position).Content as string;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetColumnContent: " + exc.Message);
            }

            return null;
        }

        /// <summary>
        /// Sets the content of the appropriate cell.
        /// </summary>
        public void SetColumnContent(int columnIndex, string content)
        {
            try
            {
                int rowIndex = GetPositionRowIndex();
                Position position = new Position(rowIndex, columnIndex);

                if (IsValidPosition(position))
                {
                    GetMainCell(position).Content = content;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.SetColumnContent: " + exc.Message);
            }
        }

        /// <summary>
        /// As the flex list view has special requirements for its export, there is also a special
        /// export class. We must keep the logic encapsulated in our own object to allow for simple
        /// changes.
        /// </summary>
        public override bool ToCsv(TextTableExportParams exportParams)
        {
            try
            {
                FlexListExporter flexListCsvExport = new FlexListExporter(this);
                return flexListCsvExport.ExportAsCsv(exportParams);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.ToCsv: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// This function attempts to move the row divider at the specified location. If the row divider is not located at the specified
        /// point, we will try to find the row which is closest to the mouse position.
        /// </summary>
        public override bool MoveRowDivider(Point point, int epsilon, int distance, bool maintainHeightOfHeader)
        {
            try
            {
                int rowDividerIndex = Rows.GetIndexOfRow(point, epsilon);

                if (rowDividerIndex == -1)
                {
                    // We use the current table rendering to determine where the mouse is (if the mouse
                    // was over the header, the content may not be there.):
                    double heightOfHeader = GetHeightOfHeaderRows();

                    if (point.Y <= heightOfHeader)
                    {
                        // The row has a fixed size so there's nothing we can do here.
                        return false;
                    }

                    double positionRowHeight = GetPositionRowHeight();
                    // Past the header, the row is estimated from the height of the position row
                    // alone. A zero position height divides to infinity, the cast then gives an
                    // undefined int, and the following index checks fail into the catch.
                    double numberOfRows = (point.Y - heightOfHeader) / positionRowHeight;
                    rowDividerIndex = (int) Math.Floor(numberOfRows);
                }

                // Ok, so let's first try to grow the current row, unless we're going to reduce the
                // size of the header.
                double effectiveDistance = distance;
                // A point below the last row still resizes the last row, but with less effect.
                // Example: with 5 rows and an index of 6, the diminisher is 6 - 5 + 2 = 3, so a
                // distance of 30 becomes 10.
                if (rowDividerIndex > Rows.Count - 1)
                {
                    // Beyond the last row, the distance is reduced the farther away the location is:
                    double diminisher = (rowDividerIndex - Rows.Count + 2);
                    effectiveDistance /= diminisher;
                    rowDividerIndex = Rows.Count - 1;
                }

                // OK:
                int rowIndex = rowDividerIndex;
                IRowProperties rowToGrow = Rows[rowIndex];
                double height = rowToGrow.Height;
                // Rows are never resized to a height of 10 or less.
                if (height + effectiveDistance <= 10)
                {
                    return false;
                }

                int nextVisibleRow = -1;
                for (int index = rowIndex + 1; index < Rows.Count; index++)
                {
                    if (Rows.IsValid(index) && Rows[index].Visible)
                    {
                        nextVisibleRow = index;
                        break;
                    }
                }

                // When keeping the header height fixed, growing a row takes the same amount from
                // the next visible header row, which must stay at 10 or more. This only applies
                // while that row's index is below the header count, so it assumes the header rows
                // come first.
                if (maintainHeightOfHeader && Rows.IsValid(nextVisibleRow) && nextVisibleRow < GetNumberOfHeaderRows())
                {
                    int rowIndexToShrink = nextVisibleRow;
                    IRowProperties rowToShrink = Rows[rowIndexToShrink];
                    double shrinkedRowHeightThenReachesMinimum = rowToShrink.Height - effectiveDistance;

                    if (shrinkedRowHeightThenReachesMinimum >= 10)
                    {
                        // OK:
                        rowToGrow.Height = height + effectiveDistance;
                        rowToShrink.Height = rowToShrink.Height - effectiveDistance;
                    }
                    else
                    {
                        // Sorry, the row is already at its minimum size:
                        return false;
                    }
                }
                else
                {
                    rowToGrow.Height = height + effectiveDistance;
                }

                return true;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.MoveRowDivider: " + exc.Message);
            }

            return false;
        }

        public bool IsEqualTo(FlexListView other)
        {
            try
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(other, this))
                {
                    return true;
                }

                // Sorting comparison goes through the lazy getter, so comparing can create empty
                // sorting objects on both tables.
                if (!Sorting.IsEqualTo(other.Sorting))
                {
                    return false;
                }

                if (!Display.IsEqualTo(other.Display))
                {
                    return false;
                }

                return base.IsEqualTo(other);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.Equals: " + exc.Message);
            }

            return false;
        }

        protected override void AppendAdditionalSections(XmlDocument circDoc, XmlNode parentNode, bool excludeHiddenColumns)
        {
            try
            {
                if (circDoc == null || parentNode == null)
                {
                    return;
                }

                if (Sorting == null)
                {
                    return;
                }

                // Create the xml fragment for the sorting "section":
                XmlNode sortingSection = circDoc.CreateElement(XmlTags.Section);
                sortingSection.AddAttribute(XmlTags.Type, XmlTags.Sorting);

                // The section is appended only when Save reports success. Otherwise no sorting
                // section is written at all.
                bool equal = Sorting.Save(sortingSection);

                if (equal)
                {
                    // Only append the sorting section when it was saved.
                    parentNode.AppendChild(sortingSection);
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.AppendAdditionalSections: " + exc.Message);
            }
        }

        protected override bool LoadAdditionalSections(XmlNode parentNode)
        {
            try
            {
                string sectionQuery = $"{XmlTags.Section}" + $"[@{XmlTags.Type}='{XmlTags.Sorting}']";

                XmlNode sortingSection = parentNode.SelectSingleNode(sectionQuery);
                if (sortingSection != null)
                {
                    FlexListSorting sortingFromLdoc = new FlexListSorting();
                    // A section that fails to load keeps the current sorting, and the method still
                    // reports success.
                    if (sortingFromLdoc.Load(sortingSection))
                    {
                        Sorting = sortingFromLdoc;
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.LoadAdditionalSections: " + exc.Message);
            }

            return false;
        }

        protected override void AppendAdditionalTableData(XmlNode tableNode, int rowIndex, int columnIndex)
        {
            try
            {
                TerminalLinkHelper helper = new TerminalLinkHelper(this);
                // Terminal links are collected per row, so a new helper is built for every cell.
                helper.CollectTerminalLinkInformation(rowIndex);

                XmlNode node = helper.CreateTerminalLinksNode(tableNode.OwnerDocument, rowIndex, columnIndex);
                if (node != null && node.HasChildNodes)
                {
                    tableNode.AppendChild(node);
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.AppendAdditionalTableData: " + exc.Message);
            }
        }

        private string GetColumnName(int index)
        {
            string result = "";
            try
            {
                // Only two letters are produced, so an index beyond the two-letter range ends in
                // the catch and returns whatever was built so far.
                if (index >= "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)
                {
                    // Two-letter names use the first letter's position minus one: index 27 gives
                    // 27 / 26 - 1 = 0, so "A", then 27 % 26 = 1, so "B", giving "AB". Index 26
                    // gives "AA".
                    result += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[index / "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length - 1].ToString();
                }

                result += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[index % "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length].ToString();
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FlexListView.GetColumnName: " + exc.Message);
            }
            return result;
        }

        private static class XmlTags
        {
            public static string Section = "section";
            public static string Type = "type";
            public static string Sorting = "sorting";
            public static string Links = "links";
            public static string Link = "link";
            public static string Plug = "plug";
            public static string Cable = "cable";
            public static string Level = "level";
            public static string Positions = "positions";
        }

        public enum CombinationMethod
        {
            CombineFunction,
            ConcatenationWithSeparator,
        }

        /// <summary>
        /// If a reference row height is set, the export range is reduced until its rows fit into the height
        /// available for the requested number of rows. At least one row is always exported.
        /// </summary>
        protected override Range DetermineEffectiveExportRange(int firstRow, int numRowsToExport, bool areTopRowsToRepeat)
        {
            // This modification to the export parameters is done only if there's a reference row height:
            if (!areTopRowsToRepeat && numRowsToExport > 0 && Display.RowHeightForExport > 0)
            {
                if (!Rows.IsValid(firstRow))
                {
                    // An invalid first row yields an empty range marked with -1 rows.
                    return new Range(-1, 0, -1, 0);
                }

                int startRow = firstRow;
                int endRow = (Rows.Count - 1);
                if (numRowsToExport > 0 && Rows.IsValid(startRow + numRowsToExport - 1))
                {
                    endRow = (startRow + numRowsToExport - 1);
                }

                // Example: 10 rows with a reference height of 20 allow 200. Rows are dropped from
                // the end until the range height fits, or until one row remains.
                double maximum = (numRowsToExport * Display.RowHeightForExport);
                bool found = false;
                Range newRange;
                do
                {
                    newRange = new Range(startRow, 0, endRow, (Columns.Count > 0) ? (Columns.Count - 1) : 0);

                    // Checking this equality makes sure that at least one row is always going to be printed:
                    newRange = CorrectRangeSoThatItFullyContainsMergedCells(newRange);
                    // Stopping once endRow equals startRow means at least one row is always
                    // exported, even if it is taller than the maximum.
                    if (endRow == startRow)
                    {
                        found = true;
                    }
                    else
                    {
                        double height = GetRangeHeight(newRange);
                        if (height > maximum)
                        {
                            endRow = (endRow - 1);
                        }
                        else
                        {
                            found = true;
                        }
                    }
                } while (!found);

                return newRange;
            }

            return base.DetermineEffectiveExportRange(firstRow, numRowsToExport, areTopRowsToRepeat);
        }

        /// <summary>
        /// Sums up the heights of the valid rows within the range.
        /// </summary>
        private double GetRangeHeight(Range range)
        {
            double height = 0.0;
            for (int rowIndex = range.StartRow; rowIndex <= range.EndRow; rowIndex++)
            {
                if (Rows.IsValid(rowIndex))
                {
                    height += Rows[rowIndex].Height;
                }
            }

            return height;
        }
    }
}
