namespace FTLib
{
    // Members of ComplexStrSearch that ComplexStrSearch.cs calls and the first commit does not hold.
    public partial class ComplexStrSearch
    {
        /// <summary>
        /// Sets up the per-language similarity tables once for all instances. The table values
        /// (single-character and 4-gram similarity scores for German and English) are data the
        /// first commit does not hold, so the tables are created empty: no two different
        /// characters count as similar, and the 4-gram table has no entry (a slot with val 0 ends
        /// its probe chain at once). Equal characters still score 100 each in Compare.
        /// </summary>
        private void LoadTables()
        {
            lock (Nogoods_d)
            {
                if (pval_d == null)
                {
                    pval_d = new byte[256, 256];
                    pval_e = new byte[256, 256];
                    // Compare's hash is taken modulo 64013.
                    pval_4gram_d = new sdx4[64013];
                    pval_4gram_e = new sdx4[64013];
                }
            }
        }

        private partial class SSearch
        {
            /// <summary>
            /// Similarity of two whole strings in per cent of the search term: the table compare
            /// scores up to 100 per search character (its threshold is Similarity times the search
            /// length). Its result is cached under the slot of the two remaining lengths, as the
            /// recursive calls do.
            /// </summary>
            private unsafe float Compare(string search_item, string dictionary_item)
            {
                fixed (char* search = search_item, dictionary = dictionary_item)
                {
                    int slot = ((search_item.Length << 8) | dictionary_item.Length) % 65536;
                    return Compare(search, search_item.Length, dictionary, dictionary_item.Length, 0.0f, 0, 0, slot) / search_item.Length;
                }
            }
        }
    }
}
