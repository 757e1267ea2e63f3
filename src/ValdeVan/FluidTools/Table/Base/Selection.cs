/*
 * Keeps a Table2D's selection as a list of rectangular ranges plus a focus cell, and raises events
 * when either changes. Every selection method goes through SelectRange. It optionally clears,
 * checks the range against the table, lets the table widen it around merged cells, appends it,
 * moves the focus to the main cell at the start corner and then raises SelectionChanged. Cells,
 * Positions and the row and column queries read the stored ranges, which are never merged with
 * each other. Validate drops ranges the table no longer accepts and clears a focus that has become
 * invalid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Math = System.Math;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Table.Base
{
    public class Selection
    {
        /// <summary>
        /// When this is null, SelectRange adds nothing and Validate removes every range it checks.
        /// </summary>
        private readonly Table2D m_OwnerTable;
        /// <summary>
        /// Kept in insertion order, which lets ReplaceLastSelectedRange treat the last entry as the
        /// most recent range.
        /// </summary>
        private readonly List<Range> m_Ranges = new List<Range>();

        public Pen SelectionPen { get; set; }
        public Color FillColor { get; set; }

        private CellBase m_focusCell;
        public CellBase FocusCell
        {
            get
            {
                // A focus cell whose position the table no longer accepts reads as null, though
                // the field keeps it until Validate or Clear.
                if (m_OwnerTable != null
                    && m_focusCell != null)
                {
                    if (m_OwnerTable.IsValidPosition(m_focusCell.Position) == false)
                    {
                        return null;
                    }
                }
                return m_focusCell;
            }
            private set
            {
                // FocusCellChanged fires only when the value changes, so setting the same cell
                // again is silent.
                bool changed = (m_focusCell != value);
                m_focusCell = value;
                if (changed)
                {
                    OnFocusCellChanged();
                }
            }
        }

        public event EventHandler FocusCellChanged;

        /// <summary>
        /// Returns a copy, so changing the array does not change the selection.
        /// </summary>
        public Range[] Ranges => m_Ranges.ToArray();
        public bool IsEmpty => m_Ranges.Count == 0;

        public event EventHandler SelectionChanged;

        public IEnumerable<CellBase> Cells
        {
            get
            {
                // Lazy: changing the selection during enumeration throws, because the underlying
                // List is modified, and overlapping ranges yield the same cell more than once.
                foreach (Range range in m_Ranges)
                {
                    for (int row = range.StartRow; row <= range.EndRow; row++)
                    {
                        for (int column = range.StartColumn; column <= range.EndColumn; column++)
                        {
                            if (m_OwnerTable.IsValidMainCell(row, column) == false)
                            {
                                continue;
                            }

                            yield return m_OwnerTable.GetMainCell(row, column);
                        }
                    }
                }
            }
        }


        public IEnumerable<Position> Positions
        {
            get
            {
                foreach (Range range in m_Ranges)
                {
                    // Unlike Cells, there is no table check here: every position of every range is
                    // yielded, duplicates included.
                    foreach (Position position in range.Area)
                    {
                        yield return position;
                    }
                }
            }
        }

        public bool RangesCanBeMerged
        {
            get
            {
                try
                {
                    bool returnValue = true;
                    // Checks each position of a range against all later ranges, so the result is
                    // true only when no two ranges share a position. For (0,0)-(1,1) and
                    // (1,1)-(2,2) the shared (1,1) gives false, zero or one range gives true, and
                    // an exception gives false.
                    for (int rangeIndex = 0; rangeIndex < m_Ranges.Count - 1; rangeIndex++)
                    {
                        Range rangeA = m_Ranges[rangeIndex];
                        foreach (Position position in rangeA.Area)
                        {
                            for (int nextRangeIndex = rangeIndex + 1; nextRangeIndex < m_Ranges.Count; nextRangeIndex++)
                            {
                                Range rangeB = m_Ranges[nextRangeIndex];
                                if (rangeB.Contains(position))
                                {
                                    returnValue = false;
                                }
                            }
                        }
                    }

                    return returnValue;
                }
                catch (Exception exception)
                {
                    Trace.WriteLine("Exception in Selection.RangesCanBeMerged: " + exception.Message);
                }

                return false;
            }
        }

        public Selection(Table2D ownerTable)
        {
            this.m_OwnerTable           = ownerTable;
            // Gray with alpha 100 of 255, so the fill is translucent.
            this.FillColor              = Color.FromArgb(100, Color.Gray);
            this.SelectionPen           = new Pen(Color.Blue, 2);
        }

        public void OnFocusCellChanged()
        {
            FocusCellChanged?.Invoke(this, EventArgs.Empty);
        }

        public void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SelectRange(int startRow, int startColumn, int endRow, int endColumn, bool addToExistingSelection = false)
        {
            try
            {
                // Clearing happens before the range is checked, so an invalid range with
                // addToExistingSelection false leaves nothing selected and raises no event.
                if (addToExistingSelection == false)
                {
                    this.Clear();
                }

                if (this.m_OwnerTable == null)
                {
                    return;
                }

                if (this.m_OwnerTable.IsValidRange(startRow, startColumn, endRow, endColumn) == false)
                {
                    return;
                }

                // Sørg for at alle områder i merged cells er med i selekteringen
                Range range = this.m_OwnerTable.CorrectRangeSoThatItFullyContainsMergedCells(new Range(startRow, startColumn, endRow, endColumn));
                // The stored range can be larger than the one requested.
                this.m_Ranges.Add(range);

                // Focus goes to the main cell at the requested start corner and is set before
                // SelectionChanged, so handlers already see the new focus.
                this.FocusCell = this.m_OwnerTable.GetMainCell(startRow, startColumn);
                this.OnSelectionChanged();
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in Selection.SelectRange: " + exception.Message);
            }
        }

        public void SelectCell(Position position, bool addToExistingSelection = false)
        {
            this.SelectRange(position.Row, position.Column, position.Row, position.Column, addToExistingSelection);
        }

        public void SelectCell(int row, int column, bool addToExistingSelection = false)
        {
            this.SelectRange(row, column, row, column, addToExistingSelection);
        }

        public void SelectRange(Range range, bool addToExistingSelection = false)
        {
            this.SelectRange(range.StartRow, range.StartColumn, range.EndRow, range.EndColumn, addToExistingSelection);
        }

        public void Clear()
        {
            // Writes the field directly, so Clear raises neither FocusCellChanged nor
            // SelectionChanged.
            this.m_focusCell = null;
            this.m_Ranges.Clear();
        }

        public List<int> GetSelectedRows()
        {
            List<int> rows = new List<int>();

            try
            {
                if (this.IsEmpty == false)
                {
                    foreach (Position position in this.Positions)
                    {
                        // Keeps distinct rows and then sorts them: positions on rows 3, 1, 3 give
                        // [1, 3], and an empty selection gives an empty list.
                        if (rows.Contains(position.Row) == false)
                        {
                            rows.Add(position.Row);
                        }
                    }

                    rows.Sort();
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in Selection.GetSelectedRows: " + exception.Message);
            }

            return rows;
        }

        public List<int> GetSelectedColumns()
        {
            List<int> columns = new List<int>();

            try
            {
                if (this.IsEmpty == false)
                {
                    foreach (Position position in this.Positions)
                    {
                        if (columns.Contains(position.Column) == false)
                        {
                            columns.Add(position.Column);
                        }
                    }

                    columns.Sort();
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in Selection.GetSelectedColumns: " + exception.Message);
            }

            return columns;
        }

        public void ReplaceLastSelectedRange(int startRow, int startColumn, int endRow, int endColumn)
        {
            try
            {
                // The new range is checked first, so an invalid one leaves the last range in
                // place.
                if (this.m_OwnerTable != null
                    && this.m_OwnerTable.IsValidRange(startRow, startColumn, endRow, endColumn))
                {
                    if (this.m_Ranges != null
                        && this.m_Ranges.Count > 0)
                    {
                        // Earlier ranges are kept because the range is re-added with
                        // addToExistingSelection true; with no ranges this just adds one, and the
                        // focus moves to the new start corner.
                        this.m_Ranges.RemoveAt(m_Ranges.Count - 1);
                    }

                    this.SelectRange(startRow, startColumn, endRow, endColumn, true);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in Selection.ReplaceLastSelectedRange: " + exception.Message);
            }
        }

        public void ReplaceLastSelectedRange(Position start, Position end)
        {
            this.ReplaceLastSelectedRange(start.Row, start.Column, end.Row, end.Column);
        }

        public void Validate()
        {
            if (this.IsEmpty)
            {
                return;
            }

            try
            {
                // The loops counter caps the walk at 100 iterations, so when there are more ranges
                // than that the later ones go unchecked.
                int loops = 0;
                int index = 0;

                do
                {
                    if (m_OwnerTable != null && m_OwnerTable.IsValidRange(m_Ranges[index]) == true)
                    {
                        // The index advances only when a range is kept, because after a removal
                        // the next range shifts into the same index.
                        index += 1;
                    }
                    else
                    {
                        m_Ranges.RemoveAt(index);
                    }

                    loops += 1;
                }
                while (index < m_Ranges.Count && loops < 100);

                // Focus is cleared through the property, so FocusCellChanged fires if there was a
                // focus; SelectionChanged is not raised even when ranges were removed.
                if (IsEmpty == true 
                    || ((m_focusCell != null) 
                        && (m_OwnerTable != null)
                        && (m_OwnerTable.IsValidPosition(m_focusCell.Position) == false)))
                {
                    FocusCell = null;
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in Selection.Validate: " + exception.Message);
            }
        }
    }

}
