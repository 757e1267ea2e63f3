/*
 * Range is an immutable rectangle of table cells whose start and end rows and columns are
 * inclusive indices. The constructors sort each axis so the start never exceeds the end, and every
 * property, test and enumerator relies on that ordering. The count properties, the Contains checks
 * and the enumerators derive their results from the four stored bounds. Area and the edge
 * properties build Position values lazily, only when enumerated.
 */
using System;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.Table.Base
{
    public struct Range: IEquatable<Range>
    {
        #region fields

        /// <summary>
        /// After either constructor, m_StartRow &lt;= m_EndRow and m_StartColumn &lt;= m_EndColumn
        /// hold, and nothing can change the fields afterwards. A default(Range) has all four at
        /// zero, which is a one-cell range at 0/0.
        /// </summary>
        readonly int m_StartRow;
        readonly int m_StartColumn;
        readonly int m_EndRow;
        readonly int m_EndColumn;

        #endregion
        #region properties
        /// <summary>
        /// Index of first row.
        /// </summary>
        public int StartRow
        {
            get { return m_StartRow; }
        }

        /// <summary>
        /// Index of first column.
        /// </summary>
        public int StartColumn
        {
            get { return m_StartColumn; }
        }

        /// <summary>
        /// Index of last row.
        /// </summary>
        public int EndRow
        {
            get { return m_EndRow; }
        }

        /// <summary>
        /// Index of last column.
        /// </summary>
        public int EndColumn
        {
            get { return m_EndColumn; }
        }

        /// <summary>
        /// Start position.
        /// </summary>
        public Position Start
        {
            get { return new Position(m_StartRow, m_StartColumn); }
        }

        /// <summary>
        /// End position.
        /// </summary>
        public Position End
        {
            get { return new Position(m_EndRow, m_EndColumn); }
        }

        /// <summary>
        /// Number of rows in the range.
        /// </summary>
        public int RowCount
        {
            // The bounds are inclusive, so rows 2 to 4 give 4 - 2 + 1 = 3, and a single-row range
            // gives 1.
            get { return m_EndRow - m_StartRow + 1; }
        }

        /// <summary>
        /// Number of columns in the range.
        /// </summary>
        public int ColumnCount
        {
            get { return m_EndColumn - m_StartColumn + 1; }
        }
        #endregion
        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Range(int startRow, int startColumn, int endRow, int endColumn)
        {
            // Rows and columns are sorted separately, so the corners may be given in either order.
            // For example, Range(5, 3, 2, 1) becomes rows 2 to 5 and columns 1 to 3, just like
            // Range(2, 1, 5, 3).
            int downRow, upRow;
            if (startRow <= endRow)
            {
                downRow = startRow;
                upRow = endRow;
            }
            else
            {
                downRow = endRow;
                upRow = startRow;
            }

            int downColumn, upColumn;
            if (startColumn <= endColumn)
            {
                downColumn = startColumn;
                upColumn = endColumn;
            }
            else
            {
                downColumn = endColumn;
                upColumn = startColumn;
            }

            m_StartRow = downRow;
            m_StartColumn = downColumn;
            m_EndRow = upRow;
            m_EndColumn = upColumn;
        }

        /// <summary>
        /// Forwards to the index constructor, so two Positions given as opposite corners are
        /// normalized the same way.
        /// </summary>
        public Range(Position Start, Position End) : this(Start.Row, Start.Column, End.Row, End.Column)
        {
        }

        #endregion
        #region standard functions
        public bool Equals(Range other)
        {
            // Both values are already normalized, so a field-by-field compare treats ranges built
            // from swapped corners as equal.
            return m_StartRow == other.StartRow && m_StartColumn == other.StartColumn && m_EndRow == other.EndRow && m_EndColumn == other.EndColumn;
        }

        public override bool Equals(object obj)
        {
            // Boxed values of any other type, and null, return false before any unboxing is
            // attempted.
            return obj is Range && this.Equals((Range)obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the running multiply-add wrap on overflow instead of throwing in a
            // checked build. Because the order of the fields matters, rows 1..2 with columns 3..4
            // hash differently from rows 3..4 with columns 1..2.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + this.StartRow.GetHashCode();
                hash = hash * 23 + this.StartColumn.GetHashCode();
                hash = hash * 23 + this.EndRow.GetHashCode();
                hash = hash * 23 + this.EndColumn.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            // Prints the bounds as row/column pairs, for example "Range 1/2 - 3/4".
            return String.Format("Range {0}/{1} - {2}/{3}", m_StartRow, m_StartColumn, m_EndRow, m_EndColumn);
        }
        #endregion
        #region public methods

        /// <summary>
        /// Check if this range contains the given position
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public bool Contains(Position position)
        {
            // All four bounds are inclusive, so range 1/1 - 3/3 contains (3,3) but not (4,3).
            return position.Row >= m_StartRow && position.Row <= m_EndRow && position.Column >= m_StartColumn && position.Column <= m_EndColumn;
        }

        /// <summary>
        /// Check if this range contains the given row index
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool ContainsRow(int row)
        {
            return row >= m_StartRow && row <= m_EndRow;
        }

        /// <summary>
        /// Check if this range contains the given column index
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public bool ContainsColumn(int column)
        {
            return column >= m_StartColumn && column <= m_EndColumn;
        }
        #endregion
        #region operators
        /// <summary>
        /// Both operators delegate to Equals(Range), so == and != always agree with it.
        /// </summary>
        public static bool operator !=(Range left, Range right)
        {
            return !left.Equals(right);
        }

        public static bool operator ==(Range left, Range right)
        {
            return left.Equals(right);
        }
        #endregion

        public IEnumerable<Position> Area
        {
            get
            {
                // Yields RowCount * ColumnCount positions in row-major order. For range 0/0 - 1/1
                // that is (0,0), (0,1), (1,0), (1,1). Each new enumeration runs the loops again.
                for (int row = m_StartRow; row <= m_EndRow; row++)
                {
                    for (int column = m_StartColumn; column <= m_EndColumn; column++)
                    {
                        yield return new Position(row, column);
                    }
                }
            }
        }

        /// <summary>
        /// Cells in the top row
        /// </summary>
        public IEnumerable<Position> TopRow
        {
            get
            {
                // Walks the columns left to right at the first row. In a one-row range, TopRow and
                // BottomRow yield the same positions, and each corner also appears in LeftColumn
                // or RightColumn.
                for (int column = m_StartColumn; column <= m_EndColumn; column++)
                {
                    yield return new Position(m_StartRow, column);
                }
            }
        }

        /// <summary>
        /// Cells in the bottom row
        /// </summary>
        public IEnumerable<Position> BottomRow
        {
            get
            {
                for (int column = m_StartColumn; column <= m_EndColumn; column++)
                {
                    // Same column walk as TopRow, but fixed at the last row.
                    yield return new Position(m_EndRow, column);
                }
            }
        }

        /// <summary>
        /// Cells in the left column
        /// </summary>
        public IEnumerable<Position> LeftColumn
        {
            get
            {
                for (int row = m_StartRow; row <= m_EndRow; row++)
                {
                    // Walks the rows top to bottom at the first column. In a one-column range,
                    // LeftColumn and RightColumn yield the same positions.
                    yield return new Position(row, m_StartColumn);
                }
            }
        }

        /// <summary>
        /// Cells in the right column
        /// </summary>
        public IEnumerable<Position> RightColumn
        {
            get
            {
                for (int row = m_StartRow; row <= m_EndRow; row++)
                {
                    // Same row walk as LeftColumn, but fixed at the last column.
                    yield return new Position(row, m_EndColumn);
                }
            }
        }
    }
}
