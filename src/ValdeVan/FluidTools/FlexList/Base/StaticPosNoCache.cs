/*
 * Keeps a table of position-number entries, one per row from the table's position row onward.
 * Chosen columns hold the position number, the criteria that identify an entry, and a user-defined
 * flag. Update re-evaluates the list definition into a fresh table and drops rows whose mandatory
 * criteria are empty. It then carries the flag and any position number from matching old rows into
 * that table, appends unmatched kept rows, swaps the table in and sorts it. Entries are created
 * against the current table and a row index each time the cache is enumerated, so replacing
 * m_CacheContent leaves earlier entries tied to the old table. Many methods catch exceptions,
 * write them to the trace and carry on with an empty, false or unchanged result.
 */
using ValdeVan.FluidTools.Table.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class StaticPosNoCache : IEnumerable<StaticPosNoCacheEntry>
    {
        /// <summary>
        /// Table holding header rows and one row per entry; when it is null the cache has no
        /// entries, and the methods here return 0, an empty list, null or nothing for it.
        /// </summary>
        protected FlexListView m_CacheContent;

        /// <summary>
        /// Column indexes into m_CacheContent for the position number, the identifying criteria and
        /// the user-defined flag; StaticPosNoCacheEntry.Create returns null for a row when any of
        /// them lies outside the column range, and the enumerator then skips that row.
        /// </summary>
        public int m_PosNoIndex { get; set; }
        public int[] m_MandatoryCriteriaIndexes { get; set; }
        public int[] m_OptionalCriteriaIndexes { get; set; }
        public int m_UserDefIndex { get; set; }

        /// <summary>
        /// Counts table rows minus header rows, which need not equal how many entries the
        /// enumerator yields, since enumeration starts at the position row and skips rows whose
        /// indexes Create rejects.
        /// </summary>
        public int Count => GetNumberOfEntries();

        public StaticPosNoCache(FlexListView cacheContent, int posNo, int[] mandatoryCriteria, int[] optionalCriteria, int userDef)
        {
            this.m_CacheContent = cacheContent;
            m_PosNoIndex = posNo;
            m_MandatoryCriteriaIndexes = mandatoryCriteria;
            m_OptionalCriteriaIndexes = optionalCriteria;
            m_UserDefIndex = userDef;
        }

        /// <summary>
        /// A cache built this way has no table and reports zero entries until Update sets one.
        /// </summary>
        public StaticPosNoCache(int posNo, int[] mandatoryCriteria, int[] optionalCriteria, int userDef)
            : this(null, posNo, mandatoryCriteria, optionalCriteria, userDef)
        { }

        /// <summary>
        /// The index arrays are assigned by reference, so the copy and the original share them;
        /// only the table is duplicated, through its own CreateCopy.
        /// </summary>
        protected StaticPosNoCache(StaticPosNoCache copy)
        {
            try
            {
                m_PosNoIndex = copy.m_PosNoIndex;
                m_MandatoryCriteriaIndexes = copy.m_MandatoryCriteriaIndexes;
                m_OptionalCriteriaIndexes = copy.m_OptionalCriteriaIndexes;
                m_UserDefIndex = copy.m_UserDefIndex;
                if (copy.m_CacheContent == null)
                    this.m_CacheContent = null;
                else
                    this.m_CacheContent = copy.m_CacheContent.CreateCopy();
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache2.ctor(StaticPosNoCache2): " + E.Message);
            }
        }

        public StaticPosNoCache CreateCopy()
        {
            StaticPosNoCache copy = new StaticPosNoCache(this);
            return copy;
        }

        /// <summary>
        /// Settings are compared first: position and flag column indexes, then both index arrays
        /// element by element in order, with two null arrays counting as equal. With
        /// compareOnlyUserDefinedAndUnusedEntries the content is judged only by the persist strings
        /// of user-defined entries and of entries without object IDs; otherwise the whole tables
        /// are compared. Any exception yields false.
        /// </summary>
        public bool IsEqualTo(StaticPosNoCache other, bool compareOnlyUserDefinedAndUnusedEntries = false)
        {
            try
            {
                if (other == null)
                    return false;
                if (this == other)
                    return true;
                if (m_PosNoIndex != other.m_PosNoIndex)
                    return false;
                if (m_MandatoryCriteriaIndexes == null && other.m_MandatoryCriteriaIndexes != null)
                    return false;
                if (m_MandatoryCriteriaIndexes != null && other.m_MandatoryCriteriaIndexes == null)
                    return false;
                if (m_MandatoryCriteriaIndexes != null)
                {
                    if (m_MandatoryCriteriaIndexes.Length != other.m_MandatoryCriteriaIndexes.Length)
                        return false;
                    for (int i = 0; i < m_MandatoryCriteriaIndexes.Length; i++)
                    {
                        if (m_MandatoryCriteriaIndexes[i] != other.m_MandatoryCriteriaIndexes[i])
                            return false;
                    }
                }
                if (m_OptionalCriteriaIndexes == null && other.m_OptionalCriteriaIndexes != null)
                    return false;
                if (m_OptionalCriteriaIndexes != null && other.m_OptionalCriteriaIndexes == null)
                    return false;
                if (m_OptionalCriteriaIndexes != null)
                {
                    if (m_OptionalCriteriaIndexes.Length != other.m_OptionalCriteriaIndexes.Length)
                        return false;
                    for (int i = 0; i < m_OptionalCriteriaIndexes.Length; i++)
                    {
                        if (m_OptionalCriteriaIndexes[i] != other.m_OptionalCriteriaIndexes[i])
                            return false;
                    }
                }
                if (m_UserDefIndex != other.m_UserDefIndex)
                    return false;
                if (compareOnlyUserDefinedAndUnusedEntries)
                {
                    List<string> contentA = CollectStringRepresentationOfUserDefinedAndUnusedEntries();
                    List<string> contentB = other.CollectStringRepresentationOfUserDefinedAndUnusedEntries();
                    // Order is ignored here: each string of this cache only has to appear
                    // somewhere in the other list of the same length.
                    if (contentA.Count != contentB.Count)
                        return false;
                    foreach (string el in contentA)
                    {
                        if (!contentB.Contains(el))
                            return false;
                    }
                }
                else
                {
                    // Without the flag, both caches must either lack a table or hold tables with
                    // equal entry counts that the table's own IsEqualTo accepts.
                    if (m_CacheContent == null && other.m_CacheContent != null)
                        return false;
                    if (m_CacheContent != null && other.m_CacheContent == null)
                        return false;
                    if (m_CacheContent != null)
                    {
                        if (this.Count != other.Count)
                            return false;
                        if (!m_CacheContent.IsEqualTo(other.m_CacheContent))
                            return false;
                    }
                }
                return true;
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache.IsEqualTo: " + E.Message);
            }
            return false;
        }

        /// <summary>
        /// Each current entry is looked up in the freshly evaluated content by its criteria. When
        /// it is found and the entry is user-defined or carryOverCurrentlyUnusedEntries is set, the
        /// flag moves over and a non-empty old position number fills an empty new one. An entry
        /// that is not found survives, trimmed to its key columns, only under that same condition.
        /// Example: an old row with criteria A, flag set and number 7, plus a new row A with no
        /// number, gives a new row A that is flagged and has number 7.
        /// </summary>
        public void Update(FlexListDefinition m_ListDefinition, IFlexListObject rootObject, bool carryOverCurrentlyUnusedEntries)
        {
            try
            {
                StaticPosNoCache newContent = EvaluateList(m_ListDefinition, rootObject);
                // Incomplete evaluated rows are dropped before matching; TryGetEntry also rejects
                // an old entry with an empty mandatory criterion, so only complete rows are
                // paired.
                newContent.RemoveEntriesWithInvalidCriteria();
                if (this.Count > 0)
                {
                    // Runs over the old table, which stays m_CacheContent until the swap below,
                    // while matches and appended rows go into newContent's table.
                    foreach (StaticPosNoCacheEntry entry in this)
                    {
                        StaticPosNoCacheEntry newEntry;
                        if (newContent.TryGetEntry(entry, out newEntry))
                        {
                            if (entry.UserDefined || carryOverCurrentlyUnusedEntries)
                            {
                                newEntry.UserDefined = entry.UserDefined;
                                string other = entry.m_PosNo;
                                string compare = newEntry.m_PosNo;
                                // A position number already present in the new row is kept instead
                                // of the old one.
                                if (!string.IsNullOrEmpty(other) && string.IsNullOrEmpty(compare))
                                {
                                    newEntry.m_PosNo = other;
                                }
                            }
                        }
                        else if (entry.UserDefined || carryOverCurrentlyUnusedEntries)
                        {
                            // All but the position-number, flag and criteria columns are cleared
                            // before the row is copied into the new table.
                            entry.RemoveDataForCellsOutsideValidColumnRange();
                            newContent.AppendEntry(entry);
                        }
                    }
                }
                // Only the table is taken over; this cache's column indexes stay, and EvaluateList
                // built newContent with these same indexes.
                this.m_CacheContent = newContent.m_CacheContent;
                // Sorting by the view's sort criteria at index 0 replaces the table once more.
                Sort(m_ListDefinition.View.Sorting.GetCriteriaFor(0));
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache2.Update: " + E.Message);
            }
        }

        /// <summary>
        /// Runs the list evaluator and wraps its result table in a new cache with this cache's
        /// column indexes; returns null when there is no definition or evaluation throws. Being
        /// virtual, a derived class can replace how fresh content is produced.
        /// </summary>
        internal virtual StaticPosNoCache EvaluateList(FlexListDefinition m_ListDefinition, IFlexListObject rootObject)
        {
            if (m_ListDefinition == null)
                return null;
            try
            {
                FlexListResult result = FlexListEvaluator.Evaluate(new FlexListEvaluationParams() { ListDefinition = m_ListDefinition, RootObject = rootObject });
                StaticPosNoCache source = new StaticPosNoCache(result.Table, m_PosNoIndex, m_MandatoryCriteriaIndexes, m_OptionalCriteriaIndexes, m_UserDefIndex);
                return source;
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache2.EvaluateList: " + E.Message);
            }
            return null;
        }

        /// <summary>
        /// Linear search for the first entry whose mandatory and optional criteria equal those of
        /// what, ignoring case; a probe with an empty mandatory criterion never matches.
        /// </summary>
        internal bool TryGetEntry(StaticPosNoCacheEntry what, out StaticPosNoCacheEntry result)
        {
            result = null;
            try
            {
                if (what == null)
                    return false;
                if (!what.ContainsValidCriteria())
                    return false;
                foreach (StaticPosNoCacheEntry entry in this)
                {
                    if (entry.IsEqualTo(what))
                    {
                        result = entry;
                        return true;
                    }
                }
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache.TryGetEntry: " + E.Message);
            }
            return false;
        }

        /// <summary>
        /// The row is deleted only when cacheEntry.IsCreatedFor accepts the current table, so a row
        /// index taken before Sort or Update replaced the table is not applied to the new one.
        /// </summary>
        public void Remove(StaticPosNoCacheEntry cacheEntry)
        {
            try
            {
                if (this.m_CacheContent == null)
                    return;
                if (!cacheEntry.IsCreatedFor(this.m_CacheContent))
                    return;
                int row = cacheEntry.Row;
                this.m_CacheContent.Rows.RemoveAt(row);
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache2.Remove: " + E.Message);
            }
        }

        /// <summary>
        /// removes inconsistent entries from cache content
        /// </summary>
        public void RemoveEntriesWithInvalidCriteria()
        {
            if (m_CacheContent == null)
            {
                return;
            }
            // Rows above the position row are not entries and are never removed; without a
            // position row nothing is checked.
            int start = m_CacheContent.GetPositionRowIndex();
            if (start == -1)
                return;
            for (int r = start; r < m_CacheContent.Rows.Count; r++)
            {
                StaticPosNoCacheEntry entry = StaticPosNoCacheEntry.Create(m_CacheContent, r, m_PosNoIndex, m_MandatoryCriteriaIndexes,
                    m_OptionalCriteriaIndexes, m_UserDefIndex);
                // User-defined rows stay even with an empty mandatory criterion, and rows whose
                // indexes Create rejects are kept as well.
                if (entry != null && !entry.UserDefined && !entry.ContainsValidCriteria())
                {
                    m_CacheContent.Rows.RemoveAt(r);
                    // Stepping back re-examines the row that moved into index r after the removal;
                    // without it, the row directly after each removed one would be skipped.
                    r--;
                }
            }
        }

        /// <summary>
        /// create an entry for a static position number that is located after the cache content
        /// return this entry (returns null in the case of failure)
        /// </summary>
        public StaticPosNoCacheEntry CreateEntryAfterCache()
        {
            if (m_CacheContent == null)
            {
                return null;
            }
            // The new last row gets one result cell per column, each built from that row's main
            // cell taken as a TextCell. The entry over it is flagged user-defined, so Update keeps
            // it even when evaluation does not produce it.
            m_CacheContent.Rows.Add();
            int curEntry = m_CacheContent.Rows.Count - 1;
            for (int curCol = 0; curCol < m_CacheContent.Columns.Count; curCol++)
            {
                m_CacheContent.SetCell(curEntry, curCol, new FlexListResultCell(m_CacheContent.GetMainCell(curEntry, curCol) as TextCell));
            }
            var res = StaticPosNoCacheEntry.Create(m_CacheContent, curEntry, m_PosNoIndex, m_MandatoryCriteriaIndexes,
                m_OptionalCriteriaIndexes, m_UserDefIndex);
            res.UserDefined = true;
            return res;
        }

        public int GetNumberOfEntries()
        {
            try
            {
                if (this.m_CacheContent == null)
                    return 0;
                // Example: 5 rows with 1 header row give 4 entries.
                return this.m_CacheContent.Rows.Count - this.m_CacheContent.GetNumberOfHeaderRows();
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache2.GetNumberOfEntries: " + E.Message);
            }
            return 0;
        }

        /// <summary>
        /// Collects the position-number addresses of each entry in which at least one result cell
        /// carries object IDs, which is what AllCellsStatic tests; on failure an empty list is
        /// returned.
        /// </summary>
        public List<long> CollectContributionIds()
        {
            try
            {
                List<long> result = new List<long>();
                foreach (StaticPosNoCacheEntry entry in this)
                {
                    if (entry.AllCellsStatic)
                        result.AddRange(entry.GetPosNoAddresses());
                }
                return result;
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache.: " + E.Message);
            }
            return new List<long>(0);
        }

        public override string ToString()
        {
            string temp = string.Format("Number of entries: {0}", Count);
            return temp;
        }

        /// <summary>
        /// inserts an empty column at insertionIndex (column index starts at 0)
        /// </summary>
        /// <param name="insertionIndex">index of the position where the column is inserted (columns starts at 0)</param>
        internal void InsertColumnAt(int insertionIndex)
        {
            InsertColumnAt(insertionIndex, null);
        }

        /// <summary>
        /// inserts a column at insertionIndex (column index starts at 0)
        /// </summary>
        /// <param name="insertionIndex">index of the position where the column is inserted (columns starts at 0)</param>
        /// <param name="insertValue">the values to write into the new column, row by row -> if NULL, nothing is written</param>
        internal void InsertColumnAt(int insertionIndex, List<string> insertValue)
        {
            if (this.m_CacheContent == null)
                return;
            try
            {
                // The new column is inserted empty; values are then written from row 0, header
                // rows included, one per row, and writing stops at the first row index the table
                // rejects, so surplus values are dropped.
                this.m_CacheContent.Columns.Insert(insertionIndex, null, null);
                if (insertValue != null)
                {
                    for (int r = 0; r < insertValue.Count; r++)
                    {
                        if (!this.m_CacheContent.Rows.IsValid(r))
                            break;
                        CellBase cell = this.m_CacheContent.GetMainCell(r, insertionIndex);
                        cell.Content = insertValue[r];
                    }
                }
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache.InsertColumnAt: " + E.Message);
            }
        }

        internal void RemoveColumnAt(int columnToRemove)
        {
            RemoveColumnAt(columnToRemove, null);
        }

        /// <summary>
        /// When preservedColumnContent is given, it is cleared and refilled with the removed cells'
        /// contents in the order the dictionary enumerates them; content that is not a string
        /// becomes null.
        /// </summary>
        internal void RemoveColumnAt(int columnToRemove, List<string> preservedColumnContent)
        {
            if (this.m_CacheContent == null)
                return;
            try
            {
                //create tmp cell container to store removed column contents
                Dictionary<Position, CellBase> tmpCacheCtn = preservedColumnContent == null
                    ? null
                    : new Dictionary<Position, CellBase>();
                this.m_CacheContent.Columns.RemoveAt(columnToRemove, tmpCacheCtn);
                if (tmpCacheCtn != null)
                {
                    preservedColumnContent.Clear();
                    foreach (var r in tmpCacheCtn)
                    {
                        preservedColumnContent.Add(r.Value.Content as string);
                    }
                }
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache.RemoveColumnAt: " + E.Message);
            }
        }

        internal void ExchangeColumns(int fromIndex, int toIndex)
        {
            if (this.m_CacheContent == null)
                return;
            try
            {
                // After the table exchanges the columns, the contents of both columns are swapped
                // again in every row except the position row, so that row is affected only by the
                // table's own exchange.
                this.m_CacheContent.ExchangeColumns(fromIndex, toIndex);
                int posNoRowIndex = this.m_CacheContent.GetPositionRowIndex();
                for (int myRow = 0; myRow < this.m_CacheContent.Rows.Count; myRow++)
                {
                    if (myRow == posNoRowIndex)
                    {
                        continue;
                    }
                    object help = this.m_CacheContent.GetMainCell(myRow, toIndex).Content;
                    this.m_CacheContent.GetMainCell(myRow, toIndex).Content = this.m_CacheContent.GetMainCell(myRow, fromIndex).Content;
                    this.m_CacheContent.GetMainCell(myRow, fromIndex).Content = help;
                }
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache.ExchangeColumns: " + E.Message);
            }
        }

        /// <summary>
        /// Yields entries lazily, from the position row to the last row, so the table is read at
        /// enumeration time. Rows whose indexes Create rejects are skipped, and a missing table or
        /// position row yields nothing.
        /// </summary>
        public IEnumerator<StaticPosNoCacheEntry> GetEnumerator()
        {
            if (this.m_CacheContent == null)
                yield break;
            int startRow = this.m_CacheContent.GetPositionRowIndex();
            if (startRow == -1)
                yield break;
            for (int rowIndex = startRow; rowIndex < this.m_CacheContent.Rows.Count; rowIndex++)
            {
                StaticPosNoCacheEntry entry = StaticPosNoCacheEntry.Create(this.m_CacheContent, rowIndex, m_PosNoIndex, m_MandatoryCriteriaIndexes,
                    m_OptionalCriteriaIndexes, m_UserDefIndex);
                if (entry != null)
                    yield return entry;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Sorts the content of this cache content.
        /// </summary>
        internal void Sort(FlexListSortCriteriaList flexListSortCriteria)
        {
            try
            {
                if (this.m_CacheContent != null && Count > 0)
                {
                    // Sorts a snapshot of the entries with StaticPosNoCacheEntry2Comparer, then
                    // fills a new table sized like the old one. List.Sort is not stable, so
                    // entries that compare equal may change order.
                    List<StaticPosNoCacheEntry> entries = new List<StaticPosNoCacheEntry>(this);
                    entries.Sort(new StaticPosNoCacheEntry2Comparer(flexListSortCriteria));
                    FlexListView newCacheContent = new FlexListView(this.m_CacheContent.Rows.Count,
                        this.m_CacheContent.Columns.Count);
                    //copy header
                    for (int row = 0; row < this.m_CacheContent.GetNumberOfHeaderRows(); row++)
                    {
                        // Header rows get a fresh header cell style but share their cell objects
                        // with the old table; entry rows below receive copies of the sorted
                        // entries' cells, starting right after the headers.
                        newCacheContent.Rows[row].CellStyle = this.m_CacheContent.CreateHeaderCellStyle();
                        for (int col = 0; col < this.m_CacheContent.Columns.Count; col++)
                        {
                            //no clone because of static values
                            newCacheContent.SetCell(row, col, this.m_CacheContent.GetMainCell(row, col));
                        }
                    }
                    //copy rows
                    int startCopyAtRow = this.m_CacheContent.GetNumberOfHeaderRows();
                    for (int run = 0; run < entries.Count; run++)
                    {
                        for (int col = 0; col < this.m_CacheContent.Columns.Count; col++)
                        {
                            newCacheContent.SetCell(startCopyAtRow, col, entries[run].GetCell(col).CreateCopy());
                        }
                        startCopyAtRow++;
                    }
                    // Entries created before this line still refer to the replaced table.
                    this.m_CacheContent = newCacheContent;
                }
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache2.Sort: " + E.Message);
            }
        }

        /// <summary>
        /// Copies each cell of item into a new last row, for as many columns as this table has;
        /// item may belong to another table, as it does in Update.
        /// </summary>
        internal void AppendEntry(StaticPosNoCacheEntry item)
        {
            if (this.m_CacheContent == null || item == null)
                return;
            this.m_CacheContent.Rows.Add();
            int appendIndex = this.m_CacheContent.Rows.Count - 1;
            for (int col = 0; col < this.m_CacheContent.Columns.Count; col++)
            {
                this.m_CacheContent.SetCell(appendIndex, col, item.GetCell(col).CreateCopy());
            }
        }

        /// <summary>
        /// Returns persist strings of entries that are user-defined or have no result cell with
        /// object IDs; IsEqualTo compares caches through this list.
        /// </summary>
        internal List<string> CollectStringRepresentationOfUserDefinedAndUnusedEntries()
        {
            try
            {
                if (this.m_CacheContent == null)
                    return new List<string>(0);
                if (this.m_CacheContent.GetPositionRowIndex() == -1)
                    return new List<string>(0);
                List<string> result = new List<string>();
                foreach (StaticPosNoCacheEntry entry in this)
                {
                    if (entry.UserDefined || !entry.AllCellsStatic)
                    {
                        string tmp = entry.ToPersistString();
                        result.Add(tmp);
                    }
                }
                return result;
            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Exception in StaticPosNoCache.CollectStringRepresentationOfUserDefinedAndUnusedEntries: " + E.Message);
            }
            return new List<string>(0);
        }
    }
}
