/*
 * Presents one table row as a position-number entry, reading the position number, the user-defined
 * flag and the identifying criteria from column indexes handed down by the cache. Create checks
 * each index against the table before building an entry and returns null otherwise, which is how
 * the cache skips unusable rows. Criteria decide validity, which needs every mandatory column
 * filled, and matching, which compares mandatory and optional columns ignoring case.
 */
using System;
using System.Linq;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class StaticPosNoCacheEntry : StaticPosNoCacheRow
    {
        private readonly int m_PosNoIndex;
        private readonly int[] m_MandatoryCriteriaIndexes;
        private readonly int[] m_OptionalCriteriaIndexes;
        private readonly int m_UserDefIndex;
        /// <summary>
        /// Reads an empty string when the cell has no content; the setter writes into the
        /// position-number column.
        /// </summary>
        public string m_PosNo { 
            get {
                string temp = this.GetContent(m_PosNoIndex) ?? "";
                return temp;
            }
            set
            {
                SetContent(m_PosNoIndex, value);
            }
        }

        /// <summary>
        /// Any non-empty content in the flag column counts as true; the setter writes "true" or an
        /// empty string, so assigning false clears the cell.
        /// </summary>
        public bool UserDefined { 
            get {
                bool userDefined = !string.IsNullOrEmpty(GetContent(m_UserDefIndex));
                return userDefined;
            } 
            set
            {
                SetContent(m_UserDefIndex, value ? "true" : "");
            }
        }

        /// <summary>
        /// True as soon as one result cell carries at least one object ID; false without cells or
        /// when no result cell does.
        /// </summary>
        public bool AllCellsStatic {
            get {
                if (this.m_Cells == null)
                    return false;
                foreach (var tmpCell in m_Cells)
                {
                    var c = tmpCell as FlexListResultCell;
                    if (c == null)
                        continue;
                    if (c.FtObjectIDs != null &&  c.FtObjectIDs.Length > 0)
                    {
                        return true;
                    }
                }
                return false;
            } 
        }

        /// <summary>
        /// Returns null when the table is missing, the row lies outside the rows, or any index lies
        /// outside the columns; null index arrays are accepted.
        /// </summary>
        public static StaticPosNoCacheEntry Create(FlexListView flexListView, int row, int posNoIndex, int[] mandatoryCriteriaIndexes,
                    int[] optionalCriteriaIndexes, int userDefIndex)
        {
            if (flexListView == null)
                return null;
            if (row < 0 || row >= flexListView.Rows.Count)
                return null;
            if (posNoIndex < 0 || posNoIndex >= flexListView.Columns.Count)
                return null;
            if (mandatoryCriteriaIndexes != null)
                foreach (var n in mandatoryCriteriaIndexes)
                    if (n < 0 || n >= flexListView.Columns.Count)
                        return null;
            if (optionalCriteriaIndexes != null)
                foreach (var n in optionalCriteriaIndexes)
                    if (n < 0 || n >= flexListView.Columns.Count)
                        return null;
            if (userDefIndex < 0 || userDefIndex >= flexListView.Columns.Count)
                return null;
            return new StaticPosNoCacheEntry(flexListView, row, posNoIndex, mandatoryCriteriaIndexes,
                    optionalCriteriaIndexes, userDefIndex);
        }

        protected StaticPosNoCacheEntry(FlexListView flexListView, int row, int posNoIndex, int[] mandatoryCriteriaIndexes,
                    int[] optionalCriteriaIndexes, int userDefIndex) 
            : base(flexListView, row)
        {
            m_PosNoIndex = posNoIndex;
            m_MandatoryCriteriaIndexes = mandatoryCriteriaIndexes;
            m_OptionalCriteriaIndexes = optionalCriteriaIndexes;
            m_UserDefIndex = userDefIndex;
        }

        /// <summary>
        /// Valid only when every mandatory column has non-empty content; an exception yields false.
        /// </summary>
        public bool ContainsValidCriteria()
        {
            try
            {
                //mandatory criteria: none must be empty
                bool atLeastOnEmpty = false;
                foreach (var criteria in m_MandatoryCriteriaIndexes)
                {
                    bool empty = string.IsNullOrEmpty(GetContent(criteria));
                    if (empty)
                    {
                        atLeastOnEmpty = true;
                        break;
                    }
                }
                return !atLeastOnEmpty;
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCacheEntry.ContainsValidCriteria: " + E.Message);
            }
            return false;
        }

        /// <summary>
        /// This entry's index arrays are used for both sides, and those columns are compared
        /// ordinally ignoring case, so "ab" equals "AB". Position number and flag are not compared,
        /// so with no criteria any non-null other matches.
        /// </summary>
        public bool IsEqualTo(StaticPosNoCacheEntry other)
        {
            if (other == null)
                return false;
            if (m_MandatoryCriteriaIndexes != null)
            {
                foreach (var index in m_MandatoryCriteriaIndexes)
                {
                    if (!string.Equals(GetContent(index), other.GetContent(index), StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }
            if (m_OptionalCriteriaIndexes != null)
            {
                foreach (var index in m_OptionalCriteriaIndexes)
                {
                    if (!string.Equals(GetContent(index), other.GetContent(index), StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }
            //success...
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + (UserDefined ? " UserDef." : "");
        }

        /// <summary>
        /// Remove data for cells which are out of range.
        /// This may be necessary if the number of columns changes!
        /// </summary>
        internal void RemoveDataForCellsOutsideValidColumnRange()
        {
            // Sets to null every column that is not the position-number, flag or a criteria
            // column. Example: five columns, position 0, flag 4, mandatory {1} and no optional
            // ones clear columns 2 and 3.
            if (m_Cells == null)
                return;
            for (int colIndex = 0; colIndex < m_Cells.Count; colIndex++)
            {
                if (IsValidColumnIndex(colIndex))
                    continue;
                //column is out of range
                //-> we have to remove the data!
                SetContent(colIndex, null);
            }
        }

        private bool IsValidColumnIndex(int column)
        {
            if (m_Cells == null)
                return false;
            if (column < 0 || column >= m_Cells.Count)
                return false;
            if (column == m_PosNoIndex)
                return true;
            if (column == m_UserDefIndex)
                return true;
            if (m_MandatoryCriteriaIndexes != null)
            {
                foreach (var tmp in m_MandatoryCriteriaIndexes)
                    if (column == tmp)
                        return true;
            }
            if (m_OptionalCriteriaIndexes != null)
            {
                foreach (var tmp in m_OptionalCriteriaIndexes)
                    if (column == tmp)
                        return true;
            }
            return false;
        }
    }
}
