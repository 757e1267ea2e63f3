using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace ValdeVan.FluidTools.Table.Base
{
    /// <summary>
    /// Row list of a table; inserting or removing a row also shifts the table's cells and resizes
    /// merged cells so the grid stays consistent.
    /// </summary>
    public class RowCollection : IList<IRowProperties>
    {
        #region fields
        readonly Table2D m_OwnerTable;
        readonly IRowProperties m_RowPropertiesImplementation;
        readonly List<IRowProperties> m_Rows = new List<IRowProperties>();
        #endregion
        #region constructors
        public RowCollection(Table2D ownerTable, IRowProperties rowPropertiesImplementation, int initialSize)
        {
            m_OwnerTable = ownerTable;
            // Without a supplied row implementation, default RowProperties is used as the factory
            // for new rows.
            m_RowPropertiesImplementation = rowPropertiesImplementation ?? new RowProperties(ownerTable);

            for (int i = 0; i < initialSize; i++)
            {
                m_Rows.Add(m_RowPropertiesImplementation.Create(m_OwnerTable));
            }
        }
        #endregion
        #region properties
        /// <summary>
        /// Total height in pts
        /// </summary>
        public double Height
        {
            get
            {
                double height = 0.0;
                foreach (var row in m_Rows)
                {
                    height += row.Height;
                }
                return height;
            }
        }

        /// <summary>
        /// Check if the row with the given index does exist
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool IsValid(int index)
        {
            return index >= 0 && index < m_Rows.Count;
        }

        /// <summary>
        /// Returns the index of the first occurence of a given row
        /// </summary>
        public int IndexOf(IRowProperties item)
        {
            return m_Rows.IndexOf(item);
        }

        /// <summary>
        /// Checks if a row can be found in this collection
        /// </summary>
        public bool Contains(IRowProperties item)
        {
            return m_Rows.Contains(item);
        }

        /// <summary>
        /// Returns the number of rows in this row collection
        /// </summary>
        public int Count
        {
            get { return m_Rows.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the index of the row touched by a given position
        /// </summary>
        public int GetIndexOfRow(Point point, int epsilon)
        {
            // Returns -1 for an empty table, a negative tolerance or a point entirely left of or
            // above the table.
            if (m_Rows == null || m_Rows.Count == 0)
            {
                return -1;
            }
            if (epsilon < 0)
            {
                return -1;
            }
            if ((point.X + epsilon < 0) || (point.Y + epsilon < 0))
            {
                return -1;
            }

            // A row is hit when its bottom border lies within epsilon of Y; e.g. heights 20,30 and
            // Y=49, epsilon 2 hit boundary 50, so index 1 is returned.
            double minY = point.Y - epsilon, maxY = point.Y + epsilon;

            double boundary = m_Rows[0].Height;
            int index = 1;
            while (true)
            {
                if (minY <= boundary && boundary <= maxY)
                {
                    return index - 1;
                }
                if (index < m_Rows.Count)
                {
                    boundary = boundary + m_Rows[index].Height;
                }
                else
                {
                    // Past the last row the boundary keeps growing by the last row's height, so
                    // points below the table can still match a virtual row index at or beyond
                    // Count.
                    boundary = boundary + m_Rows[m_Rows.Count - 1].Height;
                }

                index++;
                // Once the boundary passes maxY no later border can match, which ends the loop.
                if (!(boundary < maxY))
                {
                    return -1;
                }
            }
        }

        #endregion
        #region add
        /// <summary>
        /// Add a new row to the end
        /// </summary>
        public void Add()
        {
            Insert(m_Rows.Count, null);
        }

        /// <summary>
        /// Add a new row (clone the given properties) to the end
        /// <remarks>If the given row properties are null, the default row properties will be used</remarks>
        /// </summary>
        /// <param name="item"></param>
        public void Add(IRowProperties item)
        {
            Insert(m_Rows.Count, item);
        }
        #endregion
        #region insert
        /// <summary>
        /// Insert a new row (with default values -> see constructors) at the given index
        /// All cells of the new row will adopt the borders of an adjacent cell.
        /// </summary>
        /// <param name="index"></param>
        public void Insert(int index, IRowProperties item)
        {
            Insert(index, item, null);
        }
        /// <summary>
        /// Insert a new row (clone the given properties) at the given index.
        /// All cells of the new row will adopt the borders of an adjacent cell.
        /// <remarks>If the given row properties are null, the default row properties will be used</remarks>
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rowProperties"></param>
        public void Insert(int index, IRowProperties rowProperties, Dictionary<Position, CellBase> preservedCells)
        {
            // Order matters: the row is added first so Count already includes it when cells move
            // down, merged cells grow and the new cells are filled.
            try
            {
                IRowProperties newItem = CreateRowProperties(index, rowProperties);
                newItem.OwnerTable = m_OwnerTable;
                m_Rows.Insert(index, newItem);

                MoveCellsDown(index);
                ExtendMergedCells(index);
                InitializeCells(index, preservedCells);
            }
            catch (Exception exception)
            {
                // Failures are only traced, so a failed insert may leave the row list and cell
                // grid partly updated.
                System.Diagnostics.Trace.WriteLine("Exception in RowCollection.Insert: " + exception.Message);
            }
        }

        /// <summary>
        /// Create a new (copied) instance of the given row properties or of the default row properties
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rowProperties"></param>
        private IRowProperties CreateRowProperties(int index, IRowProperties rowProperties)
        {
            IRowProperties result = rowProperties != null ? rowProperties.CreateCopy() : m_RowPropertiesImplementation.Create(m_OwnerTable);
            // Only for default rows, the height is taken from the row now at the index, or else
            // from the row above when appending.
            if (rowProperties == null)
            {
                if (this.IsValid(index))
                {
                    result.Height = m_Rows[index].Height;
                }
                // Use the height of the previous row
                else if (IsValid(index - 1))
                {
                    result.Height = m_Rows[index - 1].Height;
                }
            }
            return result;
        }

        /// <summary>
        /// Initialize a new row at the given index with either the given cells or with default values
        /// </summary>
        /// <param name="index"></param>
        /// <param name="preservedCells"></param>
        void InitializeCells(int index, Dictionary<Position, CellBase> preservedCells)
        {
            // Preserved cells, as gathered by RemoveAt, are written back at their stored positions
            // instead of creating fresh cells.
            if (preservedCells != null && preservedCells.Count > 0)
            {   // Reinsert the preserved cells
                foreach (var cell in preservedCells)
                {
                    m_OwnerTable.SetCell(cell.Key, cell.Value);
                }
            }
            else
            {   // Insert preset cells into the new row
                for (var column = 0; column < m_OwnerTable.Columns.Count; column++)
                {
                    var position = new Position(index, column);
                    // Only main-cell positions get a new cell; positions covered by a merged cell
                    // keep it.
                    if (m_OwnerTable.IsValidMainCell(position))
                    {
                        // Create a new cell and insert it into the table
                        var newCell = new TextCell();
                        // Borders come from the row above, or for index 0 from a row below; with
                        // too few rows no borders are adopted.
                        var sourceRow = -1;
                        if (index > 0)
                        {
                            sourceRow = index - 1;
                        }
                        else if (index < m_Rows.Count - 2)
                        {
                            sourceRow = index + 1;
                        }

                        if (sourceRow >= 0)
                        {
                            var sourceCell = m_OwnerTable.GetMainCell(sourceRow, column);
                            newCell.AdoptBordersFrom(sourceCell);
                        }

                        m_OwnerTable.SetCell(index, column, newCell);
                    }
                }
            }
        }

        /// <summary>
        /// Move cells down when inserting a new row into the table
        /// </summary>
        /// <param name="index"></param>
        void MoveCellsDown(int index)
        {
            // Appending at the end has no cells below to shift.
            if (index == m_Rows.Count - 1)
            {
                return;
            }

            // Runs from the bottom up so each cell moves into a slot already vacated and nothing
            // is overwritten.
            for (int insertedRow = m_Rows.Count - 1; insertedRow > index; insertedRow--)
            {
                for (int column = 0; column < m_OwnerTable.Columns.Count; column++)
                {
                    m_OwnerTable.MoveCell(insertedRow - 1, column, insertedRow, column);
                }
            }
        }

        /// <summary>
        /// Extend merged cells when inserting a new row into the table
        /// </summary>
        /// <param name="index"></param>
        void ExtendMergedCells(int index)
        {
            // Only an insert strictly between existing rows can fall inside a merged cell; the
            // first and the last position never do.
            if (index <= 0 || !(index < m_Rows.Count - 1))
            {
                return;
            }
            // Search all merged cells above the new row and extend them
            int column = 0;
            do
            {
                var cellBase = m_OwnerTable.GetMainCell(index - 1, column);
                if (cellBase != null)
                {
                    // Check if the given cell covered by a merged cell
                    if (cellBase.IsMergedCell && cellBase.RowSpan > 1 && index < cellBase.Row + cellBase.RowSpan)
                    {
                        // Increase the height of the merged cells
                        m_OwnerTable.Merge(new Range(cellBase.Row, cellBase.Column, cellBase.Row + cellBase.RowSpan, cellBase.Column + cellBase.ColSpan - 1));
                    }
                    // Jumping by ColSpan visits each merged cell once per row instead of once per
                    // covered column.
                    column += cellBase.ColSpan;
                }
                else
                {
                    column++;
                }
            } while (column < m_OwnerTable.Columns.Count);

        }
        #endregion
        #region remove
        /// <summary>
        /// Remove the given row from the collection
        /// </summary>
        /// <param name="item"></param>
        public bool Remove(IRowProperties item)
        {
            var index = IndexOf(item);
            if (index == -1)
            {
                return false;
            }
            else
            {
                RemoveAt(index);
                return true;
            }
        }

        /// <summary>
        /// Remove the row with the given index from the collection
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            RemoveAt(index, null);
        }

        /// <summary>
        /// Remove the row with the given index from the collection and preserve cells if possible
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index, Dictionary<Position, CellBase> preservedCells)
        {
            try
            {
                if (!IsValid(index))
                {
                    return;
                }

                // Order matters: cells are copied and merged cells resized before the rows shift
                // up, while the indices still point at the row being removed.
                PreserveDeletedCells(index, preservedCells);
                ResizeMergedCells(index);
                MoveCellsUp(index);
                m_Rows.RemoveAt(index);

                // After the shift, cells that are no longer reachable are dropped and the
                // selection is checked against the smaller grid.
                m_OwnerTable.RemoveNonAccessibleCells();

                if (m_OwnerTable.Selection != null)
                {
                    m_OwnerTable.Selection.Validate();
                }
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.WriteLine("Exception in RowCollection.RemoveAt: " + exception.Message);
            }
        }

        void PreserveDeletedCells(int index, IDictionary<Position, CellBase> preservedCells)
        {
            if (preservedCells == null)
            {   // No chance to preserve the deleted cell content
                return;
            }

            int column = 0;
            do
            {   // Preserve the content of all main cells (not the merged nor sub cells)
                var cellBase = m_OwnerTable.GetMainCell(index, column);
                // Positions are keys, so preserving into a dictionary that already holds a
                // position throws, which is caught and traced in RemoveAt.
                preservedCells.Add(new Position(cellBase.Row, cellBase.Column), cellBase.CreateCopy());
                // Forward to the next logical cell
                column += cellBase.ColSpan;
            } while (column < m_OwnerTable.Columns.Count);
        }

        /// <summary>
        /// Resize merged cells before removing an existing row from the collection
        /// </summary>
        /// <param name="index"></param>
        void ResizeMergedCells(int index)
        {
            int column = 0;

            // As a merged cell may have a  width > 1, a column index may occur multiple times.
            // To avoid multiple operations on the same merged cell, the position attribute is checked.

            do
            {
                var cellBase = m_OwnerTable.GetMainCell(index, column);

                if (cellBase.IsMergedCell && cellBase.RowSpan > 1)
                {
                    // A merged cell starting on the removed row is recreated one row lower with
                    // one row fewer, so it survives the shift up.
                    if (cellBase.Row == index)
                    {   // Create a new merged cell below the selected row with adjusted size
                        var newCell = cellBase.CreateCopy();
                        newCell.Resize(cellBase.RowSpan - 1, cellBase.ColSpan);
                        m_OwnerTable.SetCell(index + 1, cellBase.Column, newCell);
                    }
                    else
                    {   // Resize the merged cell above the selected row
                        // A merged cell starting above the removed row just loses one row of
                        // height.
                        cellBase.Resize(cellBase.RowSpan - 1, cellBase.ColSpan);
                    }
                }
                column += cellBase.ColSpan;
            } while (column < m_OwnerTable.Columns.Count);
        }

        /// <summary>
        /// Move cells up when removing an existing row from the collection
        /// </summary>
        /// <param name="index"></param>
        void MoveCellsUp(int index)
        {
            // Move cells in all colums under the selected row up one row
            for (int selectedRow = index; selectedRow < m_Rows.Count; selectedRow++)
            {
                for (int column = 0; column < m_OwnerTable.Columns.Count; column++)
                {
                    // Reads one row past the old last row, so MoveCell is relied on to handle a
                    // source beyond the grid.
                    m_OwnerTable.MoveCell(selectedRow + 1, column, selectedRow, column);
                }
            }
        }
        #endregion
        /// <summary>
        /// Removes all rows from the collection.
        /// </summary>
        public void Clear()
        {
            // Only the row list is cleared; the table's cells are left untouched.
            m_Rows.Clear();
        }

        public IRowProperties this[int index]
        {
            get
            {
                return m_Rows[index];
            }
            
            set
            {
                // Assigning a row also sets its owner to this table; null is stored without that
                // step.
                m_Rows[index] = value;

                if (m_Rows[index] != null)
                {
                    m_Rows[index].OwnerTable = m_OwnerTable;
                }
            }
        }

        /// <summary>
        /// Copies the rows of this collection starting at the given index in the target array
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(IRowProperties[] array, int arrayIndex)
        {
            m_Rows.CopyTo(array, arrayIndex);
        }

        public IEnumerator<IRowProperties> GetEnumerator()
        {
            var result = (IEnumerator<IRowProperties>)m_Rows.GetEnumerator();
            return result;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            var result = GetEnumerator();
            return result;
        }

        public void Save(XmlNode parentNode)
        {
            try
            {
                Save(parentNode, 0, m_Rows.Count - 1);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception in RowCollection.Save: " + e.Message);
            }
        }

        public void Save(XmlNode parentNode, int startIndex, int endIndex)
        {
            try
            {
                var rowsElement = parentNode.OwnerDocument.CreateElement(XmlTags.Rows);
                parentNode.AppendChild(rowsElement);

                // The rows element is written even when the range is invalid, leaving it empty;
                // endIndex is inclusive.
                if (IsValid(startIndex) && IsValid(endIndex))
                {
                    for (int index = startIndex; index <= endIndex; index++)
                    {
                        var elementRow = parentNode.OwnerDocument.CreateElement(XmlTags.Row);
                        m_Rows[index].Save(elementRow);
                        rowsElement.AppendChild(elementRow);
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception in RowCollection.Save: " + e.Message);
            }
        }

        public bool Load(XmlNode parentNode)
        {
            try
            {
                var rowNodes = parentNode.SelectNodes(XmlTags.Rows + "/" + XmlTags.Row);
                // Existing rows are only replaced when the XML has at least one row; rows that
                // fail to load are skipped.
                if (rowNodes != null && rowNodes.Count > 0)
                {
                    Clear();
                    for (int i = 0; i < rowNodes.Count; i++)
                    {
                        var node = rowNodes[i];
                        var row = m_RowPropertiesImplementation.Create(m_OwnerTable);
                        if (row.Load(node))
                        {
                            // Add inserts a copy of the loaded row, so the table gets new cells
                            // for each row as well.
                            Add(row);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception in RowCollection.Load: " + e.Message);
                return false;
            }
        }

        public bool IsEqualTo(RowCollection other)
        {
            try
            {
                if (other == null)
                {
                    return false;
                }
                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                // Rows are compared in order; equal counts with rows in a different order are
                // unequal.
                if (m_Rows.Count != other.m_Rows.Count)
                {
                    return false;
                }
                for (var index = 0; index < m_Rows.Count; index++)
                {
                    if (!m_Rows[index].IsEqualTo(other.m_Rows[index]))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception in RowCollection.IsEqualTo: " + e.Message);
                return false;
            }
        }

        static class XmlTags
        {
            public const string Rows = "rows";
            public const string Row = "row";
        }
    }
}
