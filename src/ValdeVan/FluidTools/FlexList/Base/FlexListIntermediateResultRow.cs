/*
 * Holds one evaluated list row as parallel arrays indexed by cell: display text, content info, the
 * object ids behind each cell and the raw evaluation results, along with the objects the row was
 * built from. The sized constructor allocates all four arrays at the same length. The getters turn
 * null arrays and out-of-range indexes into empty values, so callers need not check bounds.
 * ToString renders the row as text for tracing.
 */
using System;
using System.Linq;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class FlexListIntermediateResultRow
    {
        public IFlexListObject[] RowObjects
        {
            get;
            set;
        }

        /// <summary>
        /// [{NumberOfRowColumns}]
        /// </summary>
        public string[] Content
        {
            get;
            set;
        }

        /// <summary>
        /// [{NumberOfRowColumns}]
        /// </summary>
        public string[] ContentInfo
        {
            get;
            set;
        }

        /// <summary>
        /// [{NumberOfRowColumns}][{dynamic}]
        /// </summary>
        public long[][] ContentObjectIds
        {
            get;
            set;
        }

        internal FlexListCellFragmentEvaluationResult[] EvaluationResults
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves every array null; the getters then return empty values.
        /// </summary>
        public FlexListIntermediateResultRow()
        {
        }

        /// <summary>
        /// A size of zero or less allocates nothing, so Content and the other arrays stay null
        /// rather than becoming empty arrays.
        /// </summary>
        public FlexListIntermediateResultRow(int size)
        {
            if (size > 0)
            {
                Content = new string[size];
                ContentInfo = new string[size];
                ContentObjectIds = new long[size][];
                EvaluationResults = new FlexListCellFragmentEvaluationResult[size];
            }
        }

        public string GetContent(int index)
        {
            if (Content == null)
            {
                return string.Empty;
            }
            if (Content.Length == 0)
            {
                return string.Empty;
            }
            // Example: with 3 cells, indexes -1 and 3 both return an empty string, while a null
            // entry within range is returned as null.
            if (index < 0 || !(index < Content.Length))
            {
                return string.Empty;
            }

            return Content[index];
        }

        public string GetContentInfo(int index)
        {
            if (ContentInfo == null)
            {
                return string.Empty;
            }
            if (ContentInfo.Length == 0)
            {
                return string.Empty;
            }
            if (index < 0 || !(index < ContentInfo.Length))
            {
                return string.Empty;
            }

            return ContentInfo[index];
        }

        /// <summary>
        /// Returns the shared empty array instead of null when there is no array or the index is
        /// out of range. An entry that was never set inside the range is still returned as null.
        /// </summary>
        public long[] GetContentObjectIds(int index)
        {
            if (ContentObjectIds == null)
            {
                return m_EmptyLongArray;
            }
            if (ContentObjectIds.Length == 0)
            {
                return m_EmptyLongArray;
            }
            if (index < 0 || !(index < ContentObjectIds.Length))
            {
                return m_EmptyLongArray;
            }

            return ContentObjectIds[index];
        }

        /// <summary>
        /// One zero-length instance shared by all rows; having no elements, it cannot be altered
        /// through any caller, and ToString recognises it by reference.
        /// </summary>
        static readonly long[] m_EmptyLongArray = new long[0];

        public override string ToString()
        {
            try
            {
                if (Content == null)
                {
                    return "Content: null";
                }

                if (Content.Length == 0)
                {
                    return "Content: empty";
                }

                string rowText = "";
                // Example: a cell "a" with ids 1 and 2 followed by an empty cell with no ids gives
                // "Content: 'a'{1 2},'empty'{}".
                for (int j = 0; j < Content.Length; j++)
                {
                    if (rowText.Length > 0)
                    {
                        rowText += ",";
                    }
                    if (Content[j] == null)
                    {
                        rowText += "'null'";
                    }
                    else if (Content[j] == string.Empty)
                    {
                        rowText += "'empty'";
                    }
                    else
                    {
                        rowText += "'" + Content[j] + "'";
                    }

                    rowText += "{";
                    // This is a reference comparison, so only the shared empty array skips the
                    // join; any other zero-length array joins to nothing and prints the same empty
                    // braces.
                    if (GetContentObjectIds( j) != m_EmptyLongArray)
                    {
                        rowText += string.Join(" ", Array.ConvertAll<long, string>(GetContentObjectIds( j), item => item.ToString()));
                    }
                    rowText += "}";
                }

                return "Content: " + rowText;
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListIntermediateResultRow.ToString: " + e1.Message);
            }

            // Reached only after an exception, which is traced before an empty string is returned.
            return "";
        }
    }
}
