using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Xml;
using ValdeVan.Common.Extensions;


namespace ValdeVan.FluidTools.Table.Base
{
    /// <summary>
    /// Encapsulates a collection of <code>IColumnProperties</code> and provides methods to manage it.
    /// This collection does not allow to insert/delete elements at will, since they are always associated with
    /// big behind-the-scenes procedures and carry complex implications on behalf of <code>Table2D</code>.
    /// </summary>
    public class ColumnCollection : IList<IColumnProperties>
    {
        #region XML tags

        private static class XmlTags
        {
            public const string Columns = "columns";
            public const string Column = "column";
        }

        #endregion

        /// <summary>
        /// The table is changed directly by Insert and RemoveAt, so the column list and the table
        /// cells stay in step.
        /// </summary>
        private readonly Table2D m_OwnerTable;
        private readonly IColumnProperties m_ColumnPropertiesImplementation;
        private readonly List<IColumnProperties> m_Columns = new List<IColumnProperties>();

        /// <summary>
        /// Constructs an instance with the given total width and initial size.
        /// </summary>
        /// <param name="ownerTable">The instance that owns this collection of columns.</param>
        /// <param name="columnPropertiesImplementation">The "generic" object from which we are going to create new instances to add dynamically 
        /// in the collection.</param>
        /// <param name="initialSize">The initial size of the collection, i.e, how many <code>IColumnProperties</code> instances we should create
        /// automatically and add in the collection upon initialization.</param>
        public ColumnCollection(Table2D ownerTable, IColumnProperties columnPropertiesImplementation, int initialSize)
        {
            m_OwnerTable = ownerTable;
            // Prototype for new columns; when none is given, ColumnProperties is used.
            m_ColumnPropertiesImplementation = columnPropertiesImplementation ?? new ColumnProperties();

            for (int i = 0; i < initialSize; i++)
            {
                m_Columns.Add(m_ColumnPropertiesImplementation.Create());
            }
        }

        /// <summary>
        /// Returns the sum of the widths of all the individual column properties.
        /// </summary>
        public double SumOfWidths
        {
            get
            {
                double sum = 0.0;

                foreach (IColumnProperties prop in m_Columns)
                {
                    sum += prop.Width;
                }

                return sum;
            }
        }

        #region IList<IColumnProperties> Members

        /// <summary>
        /// Validates the index of a column.
        /// </summary>
        /// <param name="index">The column index to validate</param>
        /// <returns><code>true</code> if <code>index</code> is a valid column index, <code>false</code> otherwise.</returns>
        public bool IsValidColumn(int index)
        {
            return ((index >= 0) && (index < m_Columns.Count));
        }

        /// <summary>
        /// Gets the index of a specific column
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf(IColumnProperties item)
        {
            return m_Columns.IndexOf(item);
        }

        public bool Contains(IColumnProperties item)
        {
            return m_Columns.Contains(item);
        }

        /// <summary>
        /// Returns the number of columns.
        /// </summary>
        public int Count
        {
            get { return m_Columns.Count; }
        }

        /// <summary>
        /// Returns false, since this collection allows to modify the individual column properties.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the number of columns (from start to end, inclusive) that have visibility set to false (so, are "hidden").
        /// </summary>
        /// <param name="start">Where to start counting (first column number is 0).</param>
        /// <param name="end">Where to end counting (last column number is GetNumberOfColumns() - 1)</param>
        /// <returns>The number of hidden columns from start to end, or 0 to indicate an error.</returns>
        public int GetNumberOfHiddenColumnsBetween(int start, int end)
        {
            try
            {
                // An invalid start or end gives 0, the same as a range with no hidden columns.
                if (!IsValidColumn(start))
                {
                    return 0;
                }
                if (!IsValidColumn(end))
                {
                    return 0;
                }

                int noh = 0;
                for (int i = start; i <= end; i++)
                {
                    if (!m_Columns[i].Visible)
                    {
                        noh++;
                    }
                }

                return noh;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in ColumnCollection.GetNumberOfHiddenColumnsBetween: " + ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Returns the index of the column where the given point lies.
        /// </summary>
        /// <param name="point">The X coordinate is the only important coordinate.</param>
        /// <param name="epsilon">Allowed correction.</param>
        /// <returns>The column where this point lies or -1 in case of error.</returns>
        public int GetColumnFromPoint(Point point, int epsilon)
        {
            if (m_Columns == null || m_Columns.Count == 0) return -1;
            if (epsilon < 0) return -1;
            // Only column boundaries count as hits. Example: widths 10 and 20, X 29, epsilon 2
            // gives 1, because the boundary at 30 is in [27, 31]; X 15 gives -1.
            if ((point.X + epsilon < 0) || (point.Y + epsilon < 0)) return -1;

            double l = (double) point.X - epsilon;
            double r = (double) point.X + epsilon;

            // ends is the right edge of column collumn - 1; the loop walks the edges from left to
            // right.
            double ends = m_Columns[0].Width;
            int collumn = 1;

            do
            {
                if ((l <= ends) && (ends <= r))
                    return collumn - 1;

                if (collumn < m_Columns.Count)
                    ends += m_Columns[collumn].Width;

                collumn++;
            } while (collumn <= m_Columns.Count);

            return -1;
        }

        /// <summary>
        /// Appends a new <code>IColumnProperties</code> to the collection: this method will create a new object
        /// based on the most recently added instance.
        /// </summary>
        public IColumnProperties Add()
        {
            // Neither properties nor preserved cells are given, so the new column copies the width
            // of its neighbour on the left.
            return Insert(m_Columns.Count, null, null);
        }

        /// <summary>
        /// <code>IList</code> implementation: appends a new column, which is a copy of the given parameters, at the end of the collection.
        /// </summary>
        /// <param name="item">The object which we should copy in order to create the new <code>IColumnProperties</code> that we ought to insert
        /// in the collection.</param>
        public void Add(IColumnProperties item)
        {
            Insert(m_Columns.Count, item);
        }

        /// <summary>
        /// <code>IList</code> implementation: inserts a new column, which is a copy of the given parameters, at a specific position. It also copies the cells of the 
        /// column <b>on its left</b> (if the new column that we want to insert is the first one, then it copies the cell that lies to its right).
        /// </summary>
        /// <param name="index">The position where we want to insert this new <code>IColumnProperties</code>.</param>
        /// <param name="item">The object which we should copy in order to create the new <code>IColumnProperties</code> that we ought to insert
        /// in the collection.</param>
        public void Insert(int index, IColumnProperties item)
        {
            Insert(index, item, null);
        }

        /// <summary>
        /// Same as the previous method, with an additional parameter: the dictionary of preserved cells. The internal use 
        /// does not take into account this parameter: it is used when undoing a deletion that would leave the table empty in
        /// a given direction.
        /// </summary>
        /// <param name="index">The position where we want to insert this new <code>IColumnProperties</code>.</param>
        /// <param name="columnProperties">The object which we should copy in order to create the new <code>IColumnProperties</code> that we ought to insert
        /// in the collection.</param>
        /// <param name="preservedCells">A cells that we want reinstated.</param>
        public IColumnProperties Insert(int index, IColumnProperties columnProperties, Dictionary<Position, CellBase> preservedCells)
        {
            try
            {
                // The column properties are copied first, so the column list and the cells stay
                // independent of the argument.
                IColumnProperties column = ShallowCopyOfColumnProperties(index, columnProperties);

                // The column goes into the list before the cells are fixed, because the fix
                // methods read m_Columns.Count with the new column already counted.
                m_Columns.Insert(index, column);
                
                // The order matters: first the merges are moved one column to the right, then
                // merges that span the new column are widened, and only then are new cells made
                // for the positions that are still free.
                FixMergedCellsUsingPreviousColumn(index);
                FixMergedCellsBeingSplitIfNecessary(index);

                CreateCellAtNewInsertedColumn(index, preservedCells);
                // Any exception leaves the column already inserted and returns null; nothing is
                // rolled back.
                m_OwnerTable.AfterColumnInsertion(index);

                return column;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in ColumnCollection.Insert: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns a copy of the <code>IColumnProperties</code> that we want to insert; this (shallow) copy is either obtained from the parameter, or
        /// derived: it need not be and actually should not be a pointer to the original.
        /// </summary>
        /// <param name="index">The location, where in the collection we should insert the return value.</param>
        /// <param name="columnProperties">The object whose copy we should return.</param>
        /// <returns>A copy of the <code>IColumnProperties</code>.</returns>
        private IColumnProperties ShallowCopyOfColumnProperties(int index, IColumnProperties columnProperties)
        {
            IColumnProperties column;
            if (columnProperties != null)
            {
                column = columnProperties.CreateCopy();
            }
            else
            {
                column = m_ColumnPropertiesImplementation.Create();
                // Takes the width of the column that was moved right by the insert; when
                // appending, it takes the width of the last column.
                if (IsValidColumn(index))
                {
                    column.Width = m_Columns[index].Width;
                }
                else if (IsValidColumn(index - 1))
                {
                    column.Width = m_Columns[index - 1].Width;
                }
            }

            return column;
        }

        /// <summary>
        /// Updates already-existing merged cells so that the next column (if present), already existing at the given index, uses
        /// the characteristics of the new column being inserted at "index".
        /// </summary>
        /// <param name="index">The index where we want to insert the new column.</param>
        private void FixMergedCellsUsingPreviousColumn(int index)
        {
            // The new column is last, so no cells sit to its right and none need shifting.
            if (index == m_Columns.Count - 1)
            {
                // The new column has been appended to the right border of the table: no existing
                // cell is interested by the restriction applied below.
                return;
            }

            for (int row = 0; row < m_OwnerTable.Rows.Count; ++row)
            {
                // Goes from right to left, so each cell is shifted into the free column on its
                // right before its own place gets overwritten.
                for (int col = m_Columns.Count - 1; col > index; --col)
                {
                    m_OwnerTable.MoveCell(row, col - 1, row, col);
                }
            }
        }

        /// <summary>
        /// Keeps the consitency of the table by performing potential splits of merged cells that would span exatcly along the newly inserted
        /// column, so that the inserted column gets appended to its left AND its right.
        /// </summary>
        /// <param name="index">The index where we insert the new column.</param>
        private void FixMergedCellsBeingSplitIfNecessary(int index)
        {
            // Only a column with other columns on both sides can fall inside a merged cell.
            if (index <= 0 || index >= m_Columns.Count - 1)
            {
                // Only applies when inserting a column in the middle of the table 
                return;
            }

            int row = 0;

            do
            {
                CellBase cell = m_OwnerTable.GetMainCell(row, index - 1);

                if (cell != null)
                {
                    // Example: a merge starting at column 1 with ColSpan 3 covers columns 1 to 3;
                    // inserting at 2 falls inside it, so the merge is extended to column 4, taking
                    // in the new column.
                    if (cell.IsMergedCell && cell.ColSpan > 1 && index < (cell.Column + cell.ColSpan))
                    {
                        // If we want to insert a column in the middle of an already merged cell(the expresison in if is equivalent
                        // to saying "there exists an intersection between this merged cell and the allowed column insertion" (end - start intersection)
                        m_OwnerTable.Merge(new Range(cell.Row, cell.Column, (cell.Row + cell.RowSpan - 1), (cell.Column + cell.ColSpan)));
                    }

                    // Skips the rows covered by this merged cell, so each main cell is looked at
                    // only once.
                    row += cell.RowSpan;
                }
                else
                {
                    row++;
                }
            } while (row < m_OwnerTable.Rows.Count);
        }

        /// <summary>
        /// Upon a new column insertion, a new empty cell needs to be created at the given index for every row in the table.
        /// The cells which we need to create are created with the default size of <code>TextCell</code>, unless the dictionary <code>preservedCells</code>
        /// contains an entry <code>(row, index) v</code>, where <code>row</code> is any valid value for the row index, and <code>v</code> is a 
        /// <code>CellBase</code>.
        /// </summary>
        /// <param name="index">The index at which we inserted a new <code>IColumnProperties</code>.</param>
        /// <param name="preservedCells">Optional (can be <code>null</code>) cells to be inserted.</param>
        private void CreateCellAtNewInsertedColumn(int index, Dictionary<Position, CellBase> preservedCells)
        {
            // in this case we only need to reinsert the preserved cells
            if (preservedCells != null && preservedCells.Count > 0)
            {
                // Preserved cells replace the new blank cells completely; no borders are taken
                // from neighbours in this case.
                foreach (KeyValuePair<Position, CellBase> kvp in preservedCells)
                {
                    m_OwnerTable.SetCell(kvp.Key, kvp.Value);
                }

                return;
            }

            for (int row = 0; row < m_OwnerTable.Rows.Count; ++row)
            {
                Position cellPosition = new Position(row, index);

                // Skips positions already covered by a merged cell that was widened across the new
                // column.
                if (!m_OwnerTable.IsValidMainCell(cellPosition))
                {
                    // This cell is already used as part of a merged cell: there is already a physical space associated to it.
                    continue;
                }

                CellBase cell = new TextCell();

                int inheritingIndex = -1;
                if (index > 0)
                {
                    inheritingIndex = index - 1;
                }
                else if (index < m_Columns.Count - 2)
                {
                    inheritingIndex = index + 1;
                }

                if (inheritingIndex >= 0)
                {
                    CellBase previousCell = m_OwnerTable.GetMainCell(row, inheritingIndex);
                    cell.AdoptBordersFrom(previousCell);
                }

                m_OwnerTable.SetCell(row, index, cell);
            }
        }

        /// <summary>
        /// Removes the given column from the collection.
        /// </summary>
        /// <param name="item">The column to remove.</param>
        public bool Remove(IColumnProperties item)
        {
            int index = m_Columns.IndexOf(item);

            if (index == -1)
            {
                return false;
            }

            RemoveAt(index);

            return true;
        }

        /// <summary>
        /// <code>IList</code> implementation: removes the <code>IColumnProperties</code> at the given index, if any, and updates
        /// any cell that was using it. The cells that just got invalidated are removed as well, and all adjacent cells that use the
        /// column being deleted are updated.
        /// No cells are preserved.
        /// </summary>
        /// <param name="index">The index at which we want to remove a column.</param>
        public void RemoveAt(int index)
        {
            RemoveAt(index, null);
        }

        /// <summary>
        /// Same as the previous method, with the subtlety of preserved cells: this kind of call can only be used internally. It is used to
        /// keep track of all the deleted cells upon deletion of the last column of a table. These cells are then reinserted in the table upon
        /// reinsertion of the column: the method <code>Insert()</code> takes actually a last parameter for this purpose.
        /// </summary>
        /// <param name="index">The index at which we want to remove a column.</param>
        /// <param name="preservedCells">A dictionary of cells to be preserved.</param>
        public void RemoveAt(int index, Dictionary<Position, CellBase> preservedCells)
        {
            try
            {
                if (!IsValidColumn(index))
                {
                    return;
                }

                // Copies are taken before the merges are changed, so they keep the spans the cells
                // had before the deletion.
                PreserveDeletedCells(index, preservedCells);

                UpdateMergedCellsAfterDeletion(index);
                UpdateClonedCellsUponDeletion(index);

                // The properties are removed only after the cells have been shifted, because the
                // shift loop uses the old column count.
                m_Columns.RemoveAt(index);

                m_OwnerTable.RemoveNonAccessibleCells();

                m_OwnerTable.AfterColumnRemoval(index);

                // Just in case... (you never know)
                if (m_OwnerTable.Selection != null)
                {
                    m_OwnerTable.Selection.Validate();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in ColumnCollection.RemoveAt: " + ex.Message);
            }
        }

        /// <summary>
        /// Preserves all the main cells that belong to the given column.
        /// </summary>
        /// <param name="index">The index of the column that we want to delete. It is not checked to be a valid index.</param>
        /// <param name="preservedCells">A cell dictionary. Can have any previous value; if <code>null</code>, nothing is preserved.</param>
        private void PreserveDeletedCells(int index, IDictionary<Position, CellBase> preservedCells)
        {
            if (preservedCells == null)
            {
                return;
            }

            int row = 0;

            CellBase currentMainCell;

            do
            {
                currentMainCell = m_OwnerTable.GetMainCell(row, index);

                // Dictionary.Add throws if a cell at the same position is already in
                // preservedCells, so the dictionary has to start free of those keys.
                preservedCells.Add(new Position(currentMainCell.Row, currentMainCell.Column), currentMainCell.CreateCopy());

                row += currentMainCell.RowSpan;
            } while (row < m_OwnerTable.Rows.Count);
        }

        /// <summary>
        /// Upon deletion of the <code>IColumnProperties</code> at the given index, updates all the merged cells that include this
        /// column, splitting them when needed, and decreasing their width in all cases.
        /// </summary>
        /// <param name="index">The column that is going to be deleted.</param>
        private void UpdateMergedCellsAfterDeletion(int index)
        {
            int row = 0;

            do
            {
                CellBase cell = m_OwnerTable.GetMainCell(row, index);

                // A merged cell that is one column wide loses nothing else, so it is left as it
                // is.
                bool cellIsMerged = cell.IsMergedCell && (cell.ColSpan > 1);
                if (cellIsMerged)
                {
                    bool cellStartsAtColumn = cell.Column == index;
                    if (cellStartsAtColumn)
                    {
                        // We are going to delete the first column of "cell": we want to update the width of this cell understanding that
                        // a whole RowSpan x (ColumnSpan - 1) cell is being inserted at the next column.
                        CellBase newCell = cell.CreateCopy();
                        // When the deleted column is the first one of the merge, the rest of it is
                        // placed one column to the right with one column less; the following shift
                        // brings it back to the deleted index.
                        newCell.Resize(cell.RowSpan, cell.ColSpan - 1);

                        m_OwnerTable.SetCell(cell.Row, index + 1, newCell);
                        
                    }
                    else
                    {
                        cell.Resize(cell.RowSpan, cell.ColSpan - 1);
                    }
                }
                row += cell.RowSpan;
            } while (row < m_OwnerTable.Rows.Count);
        }

        /// <summary>
        /// Updates all the cells on every row and moves them all to the cells on their left. Every row contains 1 additional cell upon call of this method
        /// (if such an additional cell does not exist, this method will create a new cell following the pattern of the original cell at
        /// the previous index, if any, or at the following index).
        /// </summary>
        /// <param name="index">The index of the <code>IColumnProperties</code> that is going to be deleted.</param>
        private void UpdateClonedCellsUponDeletion(int index)
        {
            for (int row = 0; row < m_OwnerTable.Rows.Count; ++row)
            {
                // Goes from left to right, so each cell moves into the place its left neighbour
                // has just left.
                for (int col = index; col < m_Columns.Count; ++col)
                {
                    m_OwnerTable.MoveCell(row, col + 1, row, col);
                }
            }
        }

        /// <summary>
        /// Clears the whole collection of <code>IColumnProperties</code>.
        /// </summary>
        public void Clear()
        {
            // Only the properties list is cleared; the table cells are not touched.
            m_Columns.Clear();
        }

        /// <summary>
        /// Gets or sets the <code>IColumnProperties</code> at a specific index of the collection.
        /// </summary>
        /// <param name="index">An index pointing at an <code>IColumnProperties</code>.</param>
        /// <returns>The <code>IColumnProperties</code> at <code>index</code>.</returns>
        public IColumnProperties this[int index]
        {
            get { return m_Columns[index]; }
            // Replaces the properties without changing any cells, unlike Insert and RemoveAt.
            set { m_Columns[index] = value; }
        }

        /// <summary>
        /// Copies the whole collection of <code>IColumnProperties</code> to an array.
        /// </summary>
        /// <param name="array">The array in which to copy all the elements of this collection.</param>
        /// <param name="arrayIndex">Index into which start copying.</param>
        public void CopyTo(IColumnProperties[] array, int arrayIndex)
        {
            m_Columns.CopyTo(array, arrayIndex);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Gets an enumerator for this collection.
        /// </summary>
        /// <returns>An enumerator for this collection.</returns>
        public IEnumerator<IColumnProperties> GetEnumerator()
        {
            return m_Columns.GetEnumerator();
        }

        /// <summary>
        /// Gets a <code>IEnumerator</code>.
        /// </summary>
        /// <returns>A <code>IEnumerator</code>.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region XML related

        /// <summary>
        /// Saves the current columns properties in XML format.
        /// </summary>
        /// <param name="parentNode">The parent XML node that will contain the column properties.</param>
        /// <param name="excludeHiddenColumns">Whether to excludes or not the columns that are currently hidden.</param>
        public void Save(XmlNode parentNode, bool excludeHiddenColumns)
        {
            try
            {
                XmlElement columnsElement = parentNode.OwnerDocument.CreateElement(XmlTags.Columns);
                parentNode.AppendChild(columnsElement);

                for (int i = 0; i < m_Columns.Count; ++i)
                {
                    // With hidden columns left out, the saved column count can be lower than the
                    // count of cells per row.
                    if (excludeHiddenColumns && (!m_Columns[i].Visible))
                    {
                        continue;
                    }

                    XmlElement columnElement = parentNode.OwnerDocument.CreateElement(XmlTags.Column);
                    m_Columns[i].Save(columnElement);

                    columnsElement.AppendChild(columnElement);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in ColumnCollection.Save: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads a set of column properties from an XML document.
        /// </summary>
        /// <param name="parentNode">The parent XML node that contains the actual column properties to be loaded.</param>
        /// <returns>True if loading completed successfully, false otherwise.</returns>
        public bool Load(XmlNode parentNode)
        {
            try
            {
                XmlNodeList nodeList = parentNode.SelectNodes(XmlTags.Columns + "/" + XmlTags.Column);

                if (nodeList != null && nodeList.Count > 0)
                {
                    // The existing columns are cleared only when the node has at least one column,
                    // so a node without columns leaves the collection as it is and still returns
                    // true.
                    Clear();

                    foreach (XmlNode column in nodeList)
                    {
                        IColumnProperties item = m_ColumnPropertiesImplementation.Create();
                        if (item.Load(column))
                        {
                            // Add goes through Insert, so for each loaded column the table also
                            // gets the matching cells and border fix-ups; a column whose Load
                            // fails is skipped.
                            Add(item);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in ColumnCollection.Load: " + ex.Message);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Checks whether this ColumnCollection's settings are equal to those of another ColumnCollection.
        /// </summary>
        /// <param name="other">The other ColumnCollection whose settings to compare with those of this ColumnCollection.</param>
        /// <returns>True if the internal settings of this ColumnCollection are equal to those of the other ColumnCollection.</returns>
        public bool IsEqualTo(ColumnCollection other)
        {
            try
            {
                if (other == null)
                {
                    return false;
                }
                else if (this == other)
                {
                    return true;
                }
                else if (m_Columns.Count != other.m_Columns.Count)
                {
                    return false;
                }

                for (int i = 0; i < m_Columns.Count; ++i)
                {
                    // Columns are compared in order, so the same columns in another order count as
                    // different.
                    if (!m_Columns[i].IsEqualTo(other.m_Columns[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in ColumnCollection.IsEqualTo: " + ex.Message);
            }

            return false;
        }
    }
}
