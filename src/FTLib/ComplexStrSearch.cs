/*
 * Finds dictionary lines that resemble each search string, scores them with a recursive
 * gram-by-gram similarity, and returns the best matches for each search item as strings prefixed
 * with the score. A search_s call fills shared state through Init, then one or more SSearch
 * workers scan row ranges of the same dictionary. The file overload splits the rows across
 * thread-pool work items and waits for all of them before merging. Each SSearch keeps its own 64K
 * result cache, reset after every dictionary row, while the no-good prefix set is static per
 * language and shared by all workers under a lock. Results are formatted as a three-digit score, a
 * space and the line, so sorting the strings orders them by score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.ComponentModel;

// ******** Dictionary Auto Search / Auto Spell **********

namespace FTLib
{
    public partial class ComplexStrSearch : IDisposable
    {
        //---------- Auto Search support ------------------------
        private string[] Dictionary = null;
        /// <summary>
        /// Items are matched one after another, and Search returns one result list per item in the
        /// same order.
        /// </summary>
        private string[] Search_items = null;
        /// <summary>
        /// Only CancellationPending is read: Search polls it every 100 dictionary rows, and a
        /// pending cancel makes Search and the file overload of search_s return null.
        /// </summary>
        private BackgroundWorker cancel_flag = null;
        /// <summary>
        /// Threshold for the final score, also used to prune the recursion in Compare; both
        /// search_s overloads set 90 through Init.
        /// </summary>
        private int Similarity = 85;

        /// <summary>
        /// Per-language sets of packed prefix pairs whose grams scored nothing; being static, one
        /// set is shared by every instance and thread using that language.
        /// </summary>
        private static Dictionary<ulong, bool> Nogoods_d = new Dictionary<ulong, bool>();
        private static Dictionary<ulong, bool> Nogoods_e = new Dictionary<ulong, bool>();

        /// <summary>
        /// Scores for pairs of single-byte grams, indexed by the low bytes of the two characters.
        /// </summary>
        private static byte[,] pval_e = null;
        private static byte[,] pval_d = null;

        /// <summary>
        /// Open-addressed gram-pair tables: a slot with val 0 ends a probe, and Compare accepts a
        /// stored pair in either order.
        /// </summary>
        private static sdx4[] pval_4gram_d = null;
        private static sdx4[] pval_4gram_e = null;

        /// <summary>
        /// After Init this refers to one of the static sets rather than to the dictionary created
        /// here.
        /// </summary>
        private Dictionary<ulong, bool> Nogoods = new Dictionary<ulong, bool>();
        private byte[,] pval = pval_d;
        private sdx4[] pval_4gram = null;

        /// <summary>
        /// One gram pair and its score; Compare matches grams shorter than four characters against
        /// '\0' in the unused positions.
        /// </summary>
        private struct sdx4
		{
            public char ca1, ca2, ca3, ca4;
            public char cb1, cb2, cb3, cb4;
            public byte val;

            public sdx4(int a1, int a2, int a3, int a4, int b1, int b2, int b3, int b4, byte v)
            {
               ca1=(char)a1;  ca2=(char)a2;  ca3=(char)a3;  ca4=(char)a4;
                cb1=(char)b1; cb2=(char)b2; cb3=(char)b3; cb4=(char)b4;
                val=v;
            }
        }

        public ComplexStrSearch()
        {
            LoadTables();
        }

        /// <summary>
        /// Must run before any SSearch is created: it selects the German or English tables and the
        /// no-good set that Compare reads, and stores the inputs that Search walks.
        /// </summary>
        private void Init(string[] dic, string[] si, int sim,bool german, BackgroundWorker cf)
        {
            Dictionary = dic;
            Similarity = sim;

            bool de = german;

            if (de)
            {
                Nogoods=Nogoods_d;
                pval = pval_d;
                pval_4gram = pval_4gram_d;
            }
            else
            {
                Nogoods=Nogoods_e;
                pval = pval_e;
                pval_4gram = pval_4gram_e;
            }

            Search_items = si;
            cancel_flag = cf;
        }

        /// <summary>
        /// Reuses Dispose; its catch-all keeps exceptions from escaping on the finalizer thread.
        /// </summary>
        ~ComplexStrSearch()
        {
            Dispose();
        }

        public void Dispose()
        {
            try
            {
                Dictionary = null;
                Similarity = 85;
                Search_items = null;
                cancel_flag = null;

                // After Init, Nogoods points at a static set, so clearing it empties the cache for
                // every instance of that language; the lock matches the one Compare takes.
                lock (Nogoods)
                {
                    Nogoods.Clear();
                }
            }
            catch {}
        }

        /// <summary>
        /// Single-threaded search over the whole array; the search items are used as given, and the
        /// new BackgroundWorker is never cancelled.
        /// </summary>
        public string[][] search_s(string[] dictionary, string[] search_items, int max_result)
        {
            Init(dictionary, search_items, 90, true, new BackgroundWorker());

            SSearch SSearchd = new SSearch(this, 0, dictionary.Length - 1);
            List<string>[] search_results = SSearchd.Search();

            string[][] result = new string[search_results.Length][];

            // Sort ascending by the score prefix, drop the lowest entries beyond max_result, then
            // reverse so the best comes first: scores 088, 091, 097 with max_result 2 become 097,
            // 091.
            for (int k = 0; k < search_results.Length; k++)
            {
                search_results[k].Sort();

                if (search_results[k].Count > max_result)
                {
                	search_results[k].RemoveRange(0,search_results[k].Count-max_result);
                }
                search_results[k].Reverse();
                result[k] = search_results[k].ToArray();
            }

            return result;
        }

        /// <summary>
        /// Multi-threaded search over a text file read with the system default encoding; returns
        /// null on cancellation or on any exception, including a worker that produced no result.
        /// </summary>
        public string[][] search_s(string dic_file, string[] search_items, int max_result, BackgroundWorker cf)
        {
            try
            {
                List<string> lst = new List<string>(search_items.Length);
                foreach(string si in search_items)
                {
                    // Search items are uppercased, while dictionary lines are compared as read.
                    string s1 = si.ToUpperInvariant();
                    lst.Add(s1);
                }

                string[] si2 = lst.ToArray();

                int minThreadCount, completionPortCores;
                System.Threading.ThreadPool.GetMinThreads(out minThreadCount, out completionPortCores);
                // Uses the pool's minimum worker count, doubled when it is 8 or less: a minimum of
                // 4 gives 8 work items, and 12 stays 12.
                int ThreadCount = minThreadCount > 8 ? minThreadCount:minThreadCount*2;
                // WaitHandle.WaitAll accepts at most 64 handles, and each work item contributes
                // one.
                if (ThreadCount > 64) ThreadCount = 64; // Max. 64 Threads

                SSearchThreadArgs[] TreadArgs = new SSearchThreadArgs[ThreadCount];
                string[] dic = File.ReadAllLines(dic_file, Encoding.Default);

                Init(dic, si2, 90, true, cf);

                for (int i = 0; i < ThreadCount; i++)
                {
                    SSearchThreadArgs arg = new SSearchThreadArgs();
                    TreadArgs[i] = arg;
                    // Each range holds dic.Length / ThreadCount rows and the last range also takes
                    // the remainder: 1003 lines over 8 items gives 125 rows each, with rows 875 to
                    // 1002 for the last. With fewer lines than items, the earlier ranges end one
                    // before their start and stay empty.
                    arg._StartRow = i * (dic.Length / ThreadCount);

                    if (i == ThreadCount - 1)
                    {
                        arg._EndRow = dic.Length - 1;
                    }
                    else
                    {
                        arg._EndRow = arg._StartRow + (dic.Length / ThreadCount) - 1;
                    }

                    arg._Result = null;
                    // All work items read the dictionary, items and tables that Init stored on
                    // this instance.
                    arg._ssearch = this;
                }

                AutoResetEvent[] TreadEvents = new AutoResetEvent[TreadArgs.Length];

                int TreadArgIndex = 0;

                foreach (SSearchThreadArgs ta in TreadArgs)
                {
                    // SFullSearchMethod sets each event whether or not its search succeeded, so
                    // WaitAll returns once every range is done.
                    System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(SFullSearchMethod), ta);
                    TreadEvents[TreadArgIndex++] = ta._isTreadFinished;
                }

                try
                {
                    WaitHandle[] waitHandles = TreadEvents;
                    WaitHandle.WaitAll(waitHandles);
                }
                catch
                {
                    return null;
                }

                // Workers that saw the cancel returned early with null results, so nothing is
                // merged.
                if (cf.CancellationPending)
                {
                    return null;
                }

                List<string>[] results = new List<string>[si2.Length];

                for (int j = 0; j < si2.Length; j++)
                {
                    results[j] = new List<string>();
                }

                // Results are merged in range order; a null _Result from a failed worker makes
                // AddRange throw, and the outer catch returns null.
                for (int TreadNumber = 0; TreadNumber < ThreadCount; TreadNumber++)
                {
                    for (int ResultNumber = 0; ResultNumber < si2.Length; ResultNumber++)
                    {
                        results[ResultNumber].AddRange(TreadArgs[TreadNumber]._Result[ResultNumber]);
                    }
                }

                string[][] result = new string[results.Length][];

                for (int k = 0; k < results.Length; k++)
                {
                    results[k].Sort();

                    if (results[k].Count > max_result)
                    {
                    	results[k].RemoveRange(0,results[k].Count-max_result);
                    }
                    results[k].Reverse();
                    result[k] = results[k].ToArray();
                }

                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Hand-off for one work item: the row range going in, the per-item result lists coming
        /// out, and the event signalled on completion.
        /// </summary>
        private class SSearchThreadArgs
        {
            public AutoResetEvent _isTreadFinished = new AutoResetEvent(false);
            public int _StartRow = 0;
            public int _EndRow = 0;
            public ComplexStrSearch _ssearch = null;
            public List<string>[] _Result = null;
        }

        /// <summary>
        /// Thread-pool entry point; any exception becomes a null _Result, so the completion event
        /// is always set.
        /// </summary>
        private static void SFullSearchMethod(Object TreadArgs)
        {
            SSearchThreadArgs _arg = (SSearchThreadArgs)TreadArgs;

            try
            {
                SSearch SSearchd = new SSearch(_arg._ssearch, _arg._StartRow, _arg._EndRow);
                List<string>[] search_results = SSearchd.Search();
                _arg._Result = search_results;
            }
            catch
            {
                _arg._Result = null;
            }

            _arg._isTreadFinished.Set();
        }

        private partial class SSearch
        {
            /// <summary>
            /// First and last dictionary rows this worker scans, both inclusive.
            /// </summary>
            private int _StartRow;
            private int DicEnd;

            /// <summary>
            /// Cache entry for one subproblem; both fields are stored plus one, so a zeroed entry
            /// reads as never computed.
            /// </summary>
            public struct ResultStruct
            {
                public float _ri_sim_up;
                public float _ri_sim_res;
            }

            /// <summary>
            /// Longest gram, in characters, that Compare builds from either string.
            /// </summary>
            private readonly int NbrSelect = 4;
            /// <summary>
            /// Length of the whole current search item; Compare's pruning threshold uses this
            /// field, not its same-named parameter holding the remaining length.
            /// </summary>
            private int _Search_length = 0;
            /// <summary>
            /// Counts the _Result_Data slots written during the current dictionary row, so only
            /// those slots are reset afterwards instead of all 65536.
            /// </summary>
            private int _Result_Addr_Count = 0;
            private int[] _Result_Addr = new int[65536];
            /// <summary>
            /// Compare results keyed by the remaining lengths of both strings, which identify a
            /// suffix pair within one dictionary row.
            /// </summary>
            private ResultStruct[] _Result_Data = new ResultStruct[65536];
            private ComplexStrSearch _cSearch = null;

            /// <summary>
            /// Each worker gets its own instance, so the cache arrays are never shared between
            /// threads.
            /// </summary>
            public SSearch(ComplexStrSearch ssd, int start, int end)
            {
                _cSearch = ssd;

                _StartRow = start;
                DicEnd = end;
            }

            // ********* 64K Table Data Compare.

            private unsafe float Compare(char* _Search_str_p_backup, int _Search_length,
                char* _Dic_Token_p_backup, int _Dic_length, 
                float sim_up, int sp, int dp, int result_idx)
            {
                // Returns the best score for matching the remaining search characters against the
                // remaining dictionary characters. It tries every pair of 1-4 character grams
                // taken from both fronts, scores the pair, and adds the best score of the rest by
                // recursion. sim_up is the score collected so far, sp and dp count the characters
                // consumed, and result_idx is the cache slot for this call's result.
                float sim_max = 0.0f;
            
                // ******** Make Connect ID 
                int _DivNumber = NbrSelect;
                // Grams are capped at four characters and at the remaining length, so a
                // 2-character remainder tries grams of 2 and 1.
                if (_DivNumber > _Search_length) _DivNumber = _Search_length;

                int _Dic_DivNumber = NbrSelect;
                if (_Dic_DivNumber > _Dic_length) _Dic_DivNumber = _Dic_length;
                // ******** Make Connect ID
                char* _Search_str_p = _Search_str_p_backup;
                // Packs the leading characters of each side into one key; with the search key
                // shifted 32 bits left, the prefix pair becomes the no-good lookup key val48.
                ulong mynogood = *_Search_str_p++;
                for (int _Search_ix = 1; _Search_ix < _DivNumber; _Search_ix++)
                {
                    mynogood = (mynogood << 8) | (uint)(*_Search_str_p++ & 0xff);
                }

                char* _Dic_Token_p = _Dic_Token_p_backup;
                ulong dicnogood = *_Dic_Token_p++;
                for (int _Dic_ix = 1; _Dic_ix < _Dic_DivNumber; _Dic_ix++)
                {
                    dicnogood = (dicnogood << 8) | (uint)(*_Dic_Token_p++ & 0xff);
                }

                ulong val48 = mynogood << 32 | dicnogood;

                bool local_ret = true;

                bool known_nogood;
                // Nogoods is shared across threads, so reads and writes both lock it.
                lock (_cSearch.Nogoods)
                {
                    known_nogood = _cSearch.Nogoods.ContainsKey(val48);
                }

                // check no_good
                if (!known_nogood)
                {
                    // Cross Compare
                    for (int _DivNumber_ix = _DivNumber; _DivNumber_ix >= 1; _DivNumber_ix--)
                    {
                        float _sim = 0.00f;
                        // Number of search characters left after taking this gram.
                        int _pos = _Search_length - _DivNumber_ix;
                        char* _Search_str_p_tmp;

                        // ******** Make Search ID (BitConvert: 4 byte max).
                        _Search_str_p_tmp = _Search_str_p_backup;
                        // Only the low byte of each character goes into the packed gram, giving up
                        // to four bytes in a uint.
                        uint _tmp_x = ((uint)(*_Search_str_p_tmp++) & 0xff);
                        for (int _Search_ix = 1; _Search_ix < _DivNumber_ix; _Search_ix++)
                        {
                            _tmp_x = (_tmp_x << 8) | ((uint)(*_Search_str_p_tmp++) & 0xff);
                        }

                        _Search_str_p_tmp = _Search_str_p_backup;
                        // The same gram as separate characters, padded with '\0', for matching
                        // sdx4 entries.
                        char _tmp_XC1 = (*_Search_str_p_tmp++);
                        char _tmp_XC2 = _DivNumber_ix >= 2 ? (*_Search_str_p_tmp++) : '\0';
                        char _tmp_XC3 = _DivNumber_ix >= 3 ? (*_Search_str_p_tmp++) : '\0';
                        char _tmp_XC4 = _DivNumber_ix >= 4 ? (*_Search_str_p_tmp++) : '\0';

                        for (int _Dic_DivNumber_ix = _Dic_DivNumber; _Dic_DivNumber_ix >= 1; _Dic_DivNumber_ix--)
                        {
                            _sim = 0.00f;

                            // ******** Make Search ID (BitConvert: 4 byte max).
                            _Search_str_p_tmp = _Dic_Token_p_backup;
                            uint _tmp_y = ((uint)(*_Search_str_p_tmp++) & 0xff);
                            for (int _Dic_ix = 1; _Dic_ix < _Dic_DivNumber_ix; _Dic_ix++)
                            {
                                _tmp_y = (_tmp_y << 8) | ((uint)(*_Search_str_p_tmp++) & 0xff);
                            }

                            // Direct Compare
                            if (_tmp_x == _tmp_y)
                            {
                                // Identical grams score 100 per search character, so two matching
                                // characters give 200.
                                _sim = 100 * _DivNumber_ix;
                            }
                            else if (_tmp_x < 256 && _tmp_y < 256)
                            {
                                // Both values below 256 means single-byte grams, which are scored
                                // from the pval table.
                                _sim = _cSearch.pval[_tmp_x, _tmp_y];
                            }
                            else
                            {
                                // Remap
                                uint _hash = _tmp_x * _tmp_y % 64013u;

                                // The gram pair is hashed by product modulo 64013 and probed
                                // linearly until a slot with val 0; a match in either order scores
                                // val per search character.
                                if (_cSearch.pval_4gram[_hash].val > 0)
                                {
                                    _Search_str_p_tmp = _Dic_Token_p_backup;
                                    char _tmp_YC1 = (*_Search_str_p_tmp++);
                                    char _tmp_YC2 = _Dic_DivNumber_ix >= 2 ? (*_Search_str_p_tmp++) : '\0';
                                    char _tmp_YC3 = _Dic_DivNumber_ix >= 3 ? (*_Search_str_p_tmp++) : '\0';
                                    char _tmp_YC4 = _Dic_DivNumber_ix >= 4 ? (*_Search_str_p_tmp++) : '\0';

                                    while (_cSearch.pval_4gram[_hash].val > 0)
                                    {
                                        sdx4 ss = _cSearch.pval_4gram[_hash];

                                        if (ss.ca1 == _tmp_XC1 && ss.ca2 == _tmp_XC2 && ss.ca3 == _tmp_XC3 && ss.ca4 == _tmp_XC4
                                            && ss.cb1 == _tmp_YC1 && ss.cb2 == _tmp_YC2 && ss.cb3 == _tmp_YC3 && ss.cb4 == _tmp_YC4)
                                        {
                                            _sim = ss.val * _DivNumber_ix;
                                            break;
                                        }

                                        if (ss.cb1 == _tmp_XC1 && ss.cb2 == _tmp_XC2 && ss.cb3 == _tmp_XC3 && ss.cb4 == _tmp_XC4
                                            && ss.ca1 == _tmp_YC1 && ss.ca2 == _tmp_YC2 && ss.ca3 == _tmp_YC3 && ss.ca4 == _tmp_YC4)
                                        {
                                            _sim = ss.val * _DivNumber_ix;
                                            break;
                                        }

                                        _hash += 1;
                                    }
                                }
                            }

                            // Any scored gram pair clears local_ret, so this prefix pair is not
                            // marked no-good.
                            if (_sim > 0) local_ret = false;

                            // Recursion happens only while characters remain on both sides and the
                            // consumed counts stay within four of each other: after 3 search and 8
                            // dictionary characters the gap is 5, so that branch is skipped.
                            if (_pos > 0)
                            {
                                int _tmp_i_b = _Dic_length - _Dic_DivNumber_ix;

                                if (_tmp_i_b > 0 && !(Math.Abs(sp + _DivNumber_ix - dp - _Dic_DivNumber_ix) > 4))
                                {
                                    // The cache key packs both remaining lengths, with the search
                                    // length in the high byte.
                                    uint _cmp_fdx = (uint)((_pos << 8) | _tmp_i_b) % 65536;

                                    // ************ 64K-Cache Logic
                                    if (_Result_Data[_cmp_fdx]._ri_sim_up >= sim_up + 1)
                                    {
                                        // A result computed under an equal or higher running score
                                        // was pruned no more strictly, so it is reused here after
                                        // removing the plus-one offset.
                                        _sim += _Result_Data[_cmp_fdx]._ri_sim_res - 1;
                                    }
                                    else
                                    {
                                        // Calculate
                                        if (sim_up + _sim + _pos * 100 >= _cSearch.Similarity * this._Search_length)
                                        {
                                            // Pruning: recurse only if a perfect 100 for each
                                            // remaining search character could still reach
                                            // Similarity times the item length. With Similarity 90
                                            // and a 5-character item the bar is 450, so sim_up
                                            // 100, _sim 80 and 2 remaining characters (380) stop
                                            // here.
                                            _sim += Compare(_Search_str_p_backup + _DivNumber_ix, _pos,
                                                _Dic_Token_p_backup + _Dic_DivNumber_ix, _tmp_i_b,
                                                sim_up + _sim, sp + _DivNumber_ix, dp + _Dic_DivNumber_ix, (int)_cmp_fdx);
                                        }
                                    }
                                }
                            }

                            // Keeps the best total over all gram-length splits.
                            if (_sim > sim_max) sim_max = _sim;
                        }
                    }

                    // No gram pair of any length scored, so later calls with the same leading
                    // characters take the shortcut below.
                    if (local_ret)
                    {
                        lock (_cSearch.Nogoods)
                        {
                            _cSearch.Nogoods[val48] = true;
                        }
                    }
                }
                else
                {
                    // Known no-good: gram scoring is skipped and contributes 0, but shorter
                    // suffixes are still explored with sim_up unchanged.
                    for (int _DivNumber_ix = _DivNumber; _DivNumber_ix >= 1; _DivNumber_ix--)
                    {
                        int _pos = _Search_length - _DivNumber_ix;

                        if (_pos > 0)
                        {
                            for (int _Dic_DivNumber_ix = _Dic_DivNumber; _Dic_DivNumber_ix >= 1; _Dic_DivNumber_ix--)
                            {
                                float _sim = 0.00f;
                                int _tmp_i_b = _Dic_length - _Dic_DivNumber_ix;

                                if (_tmp_i_b > 0 && !(Math.Abs(sp + _DivNumber_ix - dp - _Dic_DivNumber_ix) > 4))
                                {
                                    uint _cmp_fdx = (uint)((_pos << 8) | _tmp_i_b) % 65536;

                                    // ************ 64K-Cache Logic
                                    if (_Result_Data[_cmp_fdx]._ri_sim_up >= sim_up + 1)
                                    {
                                        _sim = _Result_Data[_cmp_fdx]._ri_sim_res - 1;
                                    }
                                    else
                                    {
                                        // Calculate
                                        if (sim_up + _pos * 100 >= _cSearch.Similarity * this._Search_length)
                                        {
                                            _sim = Compare(_Search_str_p_backup + _DivNumber_ix, _pos,
                                                _Dic_Token_p_backup + _Dic_DivNumber_ix, _tmp_i_b, sim_up,
                                                sp + _DivNumber_ix, dp + _Dic_DivNumber_ix, (int)_cmp_fdx);
                                        }
                                    }
                                }

                                if (_sim > sim_max) sim_max = _sim;
                            }
                        }
                    }
                }
            
                // Cache Hash Setting
                if (_Result_Data[result_idx]._ri_sim_up < sim_up + 1)
                {
                    // Records the slot so Search can reset it after this dictionary row; an entry
                    // is overwritten only when this call ran under a higher running score.
                    _Result_Addr[_Result_Addr_Count++] = result_idx;   // Cache-Clean List

                    _Result_Data[result_idx]._ri_sim_up = sim_up + 1;
                    _Result_Data[result_idx]._ri_sim_res = sim_max + 1;
                }

                return sim_max;
            }

            /// <summary>
            /// Scans rows _StartRow through DicEnd for each search item and returns one list of
            /// formatted matches per item, or null once a cancel is seen.
            /// </summary>
            public List<string>[] Search()
            {
                List<string>[] words = new List<string>[_cSearch.Search_items.Length];

                int hnx = 0;
                foreach (string search_item in _cSearch.Search_items)
                {
                    List<string> lst = new List<string>();

                    _Search_length = search_item.Length;

                    // Items of two characters or fewer get an empty list.
                    if (_Search_length > 2)
                    {
                        for (int _Search_Position = _StartRow; _Search_Position <= DicEnd; _Search_Position++)
                        {
                            // ********* Cache-Clean.
                            _Result_Addr_Count = 0;

                            // Polling only every 100 rows keeps locking on the shared
                            // BackgroundWorker rare.
                            if (_Search_Position % 100 == 0)
                            {
                                lock (_cSearch.cancel_flag)
                                {
                                    if (_cSearch.cancel_flag.CancellationPending)
                                    {
                                        return null;
                                    }
                                }
                            }

                            string dictionary_item = _cSearch.Dictionary[_Search_Position];

                            // A prefix match skips scoring and gets 100 minus a fifth of the extra
                            // length, so a 4-character item starting an 8-character line scores
                            // floor(99.2) = 99.
                            if (dictionary_item.StartsWith(search_item))
                            {
                                float s = 100.0f - (dictionary_item.Length - search_item.Length) / 5f;
                                lst.Add(string.Format("{0:D3} {1}", (int)Math.Floor(s), dictionary_item));
                                continue;
                            }

                            // Containment elsewhere in the line starts from 95, with the same
                            // length penalty.
                            if (dictionary_item.Contains(search_item))
                            {
                                float s = 95.0f - (dictionary_item.Length - search_item.Length) / 5f;
                                lst.Add(string.Format("{0:D3} {1}", (int)Math.Floor(s), dictionary_item));
                                continue;
                            }

                            // Skips lines shorter than half the item; with integer arithmetic, a
                            // 3-character line still allows items of up to 6 characters.
                            if (search_item.Length > dictionary_item.Length * 4 / 2)
                            {
                                continue;
                            }

                            // The string overload of Compare gives the similarity score, which is
                            // lowered by a fifth of the length difference before the threshold
                            // check.
                            float result_similarity = Compare(search_item, dictionary_item) - Math.Abs(dictionary_item.Length - search_item.Length) / 5f;

                            if (result_similarity >= _cSearch.Similarity)
                            {
                                lst.Add(string.Format("{0:D3} {1}", (int)Math.Floor(result_similarity), dictionary_item));
                            }

                            // Resets the cache slots recorded during this row to zeroed entries,
                            // which read as empty because of the plus-one offset.
                            while (_Result_Addr_Count >= 0)
                            {
                                _Result_Data[_Result_Addr[_Result_Addr_Count--]] = new ResultStruct();
                            }
                        }
                    }

                    words[hnx++] = lst;
                }

                return words;
            }
        }
    }
}
