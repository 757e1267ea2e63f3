/*
 * Orders entries for the cache's Sort by the given sort columns in turn, with the first non-zero
 * result deciding. Nulls come first, and entries with fewer columns come before those with more.
 * Each in-range sort column is then compared through its SortOrder with this comparer's string
 * comparison, with the arguments swapped for descending and null content read as empty. Without
 * sort columns, or when an exception occurs, entries compare equal.
 */
using ValdeVan.FluidTools.Table.Base;
using System;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base
{
    class StaticPosNoCacheEntry2Comparer : IComparer<StaticPosNoCacheEntry>
    {
        private readonly List<FlexListSortColumnInfo> m_SortColumnInfo;
        private readonly StringComparison m_StringComparison;
        public StaticPosNoCacheEntry2Comparer(IEnumerable<FlexListSortColumnInfo> sortColumnInfo)
        {
            if (sortColumnInfo != null)
            {
                m_SortColumnInfo = new List<FlexListSortColumnInfo>(sortColumnInfo);
            }
            // Current culture is the default; the second constructor overrides it.
            m_StringComparison = StringComparison.CurrentCulture;
        }

        public StaticPosNoCacheEntry2Comparer(IEnumerable<FlexListSortColumnInfo> sortColumnInfo, StringComparison options)
            : this(sortColumnInfo)
        {
            m_StringComparison = options;
        }

        public int Compare(StaticPosNoCacheEntry x, StaticPosNoCacheEntry y)
        {
            try
            {
                if (x == y)
                    return 0;
                if (x == null && y != null)
                    return -1;
                if (x != null && y == null)
                    return 1;
                if (x.ColumnCount != y.ColumnCount)
                    return x.ColumnCount.CompareTo(y.ColumnCount);
                if (m_SortColumnInfo == null || m_SortColumnInfo.Count == 0)
                    return 0;
                foreach (FlexListSortColumnInfo criteriaToSortBy in m_SortColumnInfo)
                {
                    int columnToSortBy = criteriaToSortBy.ColumnIndex;
                    // Sort columns outside the entry's columns are skipped rather than failing the
                    // comparison.
                    if (columnToSortBy < 0 || columnToSortBy >= x.ColumnCount)
                        continue;
                    //values are valid
                    int stringCompare;
                    if (criteriaToSortBy.Descending)
                        stringCompare = criteriaToSortBy.SortOrder.Compare(y.GetContent(columnToSortBy) ?? "", x.GetContent(columnToSortBy) ?? "", this.m_StringComparison);
                    else
                        stringCompare = criteriaToSortBy.SortOrder.Compare(x.GetContent(columnToSortBy) ?? "", y.GetContent(columnToSortBy) ?? "", this.m_StringComparison);
                    if (stringCompare != 0)
                        return stringCompare;
                }
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCacheEntry2Comparer.Compare: " + E.Message);
            }
            return 0;
        }
    }
}
