/*
 * Holds one FlexListView row as a list of its main cells, taken once at construction, and reads
 * and writes cell content through that list. Create checks the view and the row index before the
 * protected constructor fetches one main cell per column. It also gathers the distinct FtObjectIDs
 * of FlexListResultCell cells as PosNo addresses and can clear them. ToPersistString and ToString
 * serialize the contents together with those addresses. SetContent and ClearPosNoAddresses act on
 * the held cell objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValdeVan.FluidTools.Table;
using ValdeVan.FluidTools.Table.Base;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class StaticPosNoCacheRow
    {
        /// <summary>
        /// Source view; IsCreatedFor compares it with == against the view passed in.
        /// </summary>
        private FlexListView m_FlexListView;
        protected List<CellBase> m_Cells;

        // returns the zero-based index of the Row of the first cell, or -1 if there is no cell.
        public int Row
        {
            get
            {
                if (m_Cells != null)
                {
                    // Null entries are skipped, so the row comes from the first non-null cell.
                    foreach (var cell in m_Cells)
                    {
                        if (cell != null)
                            return cell.Row;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Gives -1 only when m_Cells is null; the constructor fills it with one entry per view
        /// column.
        /// </summary>
        public int ColumnCount => m_Cells?.Count ?? -1;

        /// <summary>
        /// Returns null instead of throwing for a null view or for a row outside 0 to Rows.Count-1,
        /// for example row 5 in a five-row view.
        /// </summary>
        public static StaticPosNoCacheRow Create(FlexListView flexListView, int row)
        {
            if (flexListView == null)
                return null;

            if (row < 0 || row >= flexListView.Rows.Count)
                return null;

            return new StaticPosNoCacheRow(flexListView, row);
        }

        protected StaticPosNoCacheRow(FlexListView flexListView, int row)
        {
            m_FlexListView = flexListView;

            // The cells are fetched once here, so later changes to the view's rows or columns do
            // not change which cells this object holds.
            m_Cells = new List<CellBase>(m_FlexListView.Columns.Count);
            for (int i = 0; i < m_FlexListView.Columns.Count; i++)
                m_Cells.Add(flexListView.GetMainCell(row, i));
        }

        // Indicates whether an instance of this class was created for the specified FlexListView.
        public bool IsCreatedFor(FlexListView flexListView)
        {
            var result = (m_FlexListView == flexListView);
            return result;
        }                

        public CellBase GetCell(int column)
        {
            if (m_Cells == null)
                return null;

            if (column < 0 || column >= m_Cells.Count)
                return null;

            return m_Cells[column];
        }

        /// Returns the visible item Content for the specified column or an empty string when the specified column is not available.
        public string GetContent(int column)
        {
            var cell = GetCell(column);
            if (cell == null)
                return "";

            // Content that is not a string, such as a number, gives an empty string rather than
            // its text.
            return (cell.Content as string ?? "");
        }

        /// Sets the visible item Content for the specified column.
        public void SetContent(int column, string content)
        {
            var cell = GetCell(column);
            if (cell == null)
                return;

            // A column out of range or holding a null cell is ignored without any error.
            cell.Content = content;
        }

        /// Returns the visible item Content of every column in an array of strings.
        public string[] GetContents()
        {
            if (m_Cells == null)
                return new string[] { };

            // The array length equals ColumnCount; null cells and non-string content become empty
            // strings.
            var values = new string[m_Cells.Count];
            for (int i = 0; i < m_Cells.Count; i++)
                values[i] = GetContent(i);

            return values;
        }

        /// <summary>
        /// Joins the column contents with "#|#" and, when any addresses exist, appends one more
        /// "#|#" field holding them separated by spaces. Cells "A" and "B" with IDs 7 and 9 give
        /// "A#|#B#|#7 9".
        /// </summary>
        public string ToPersistString()
        {
            if (m_Cells == null)
                return string.Empty;

            var ret = string.Join("#|#", GetContents());

            // persist PosNo address
            if (GetPosNoAddresses() != null && GetPosNoAddresses().Count > 0)
                ret += "#|#" + string.Join(" ", Array.ConvertAll(GetPosNoAddresses().ToArray(), item => item.ToString()));

            return ret;
        }

        /// <summary>
        /// Walks the FlexListResultCell cells in column order and drops duplicates with a linear
        /// Contains check, so IDs 7,9 in one cell and 9,3 in another give 7,9,3.
        /// </summary>
        public List<long> GetPosNoAddresses()
        {
            if (m_Cells == null)
                return new List<long>(0);

            var lst = new List<long>();
            foreach (var cell in m_Cells)
            {
                var resultCell = cell as FlexListResultCell;
                if (resultCell == null)
                    continue;
                if (resultCell.FtObjectIDs == null || resultCell.FtObjectIDs.Length == 0)
                    continue;
                foreach (var address in resultCell.FtObjectIDs)
                {
                    if (!lst.Contains(address))
                        lst.Add(address);
                }
            }
            return lst;
        }

        // clears all PosNo addresses
        public void ClearPosNoAddresses()
        {
            if (m_Cells == null)
                return;

            foreach (var cell in m_Cells)
            {
                var resultCell = cell as FlexListResultCell;
                if (resultCell == null)
                    continue;
                // Non-empty ID arrays are replaced by an empty array rather than null, so
                // GetPosNoAddresses then skips them.
                if (resultCell.FtObjectIDs != null && resultCell.FtObjectIDs.Length > 0)
                    resultCell.FtObjectIDs = new long[0];
            }
        }

        /// <summary>
        /// Produces text such as Content: 'A',null,''{7 9}. Content is cast to string, so a cell
        /// with non-string content, or a null cell, throws, and the catch returns an empty string.
        /// </summary>
        public override string ToString()
        {
            try
            {
                if (m_Cells == null)
                    return "Content: null";
                if (m_Cells.Count == 0)
                    return "Content: empty";

                string ret = "";
                for (int i = 0; i < m_Cells.Count; i++)
                {
                    if (ret.Length > 0)
                        ret += ",";
                    if (m_Cells[i].Content == null)
                        ret += "null";
                    else if ((string)m_Cells[i].Content == string.Empty)
                        ret += "''";
                    else
                        ret += "'" + m_Cells[i].Content + "'";
                }

                // add PosNo addresses
                ret += "{";
                if (GetPosNoAddresses() != null && GetPosNoAddresses().Count > 0)
                    ret += string.Join(" ", Array.ConvertAll(GetPosNoAddresses().ToArray(), item => item.ToString()));
                ret += "}";

                return "Content: " + ret;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Exception in StaticPosNoCacheRow.ToString: {ex.Message}");
            }
            return "";
        }
    }
}
