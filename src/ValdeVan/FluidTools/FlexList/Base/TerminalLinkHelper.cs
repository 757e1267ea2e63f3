/*
 * Builds terminal-strip link information for a FlexListView and renders it as XML link elements.
 * CollectTerminalLinkInformation must run first. It numbers terminal rows from 1 at the first
 * link-plug cell, gathers those positions per level under strip:plug-name keys, then adds
 * positions of terminals listed after a '>' in a key. GetWireLinkGroups clusters one level's links
 * into groups by overlapping position ranges. CreateTerminalLinksNode emits one link element per
 * link in the requested row range. Without a prior collection, the per-level array is null; the
 * exception is caught and the links element comes out empty.
 */
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Table.Base;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class TerminalLinkHelper
    {
        #region Structs

        private static class XmlTags
        {
            public static string Links = "links";
            public static string Link = "link";
            public static string Type = "type";
            public static string Plug = "plug";
            public static string Cable = "cable";
            public static string Level = "level";
            public static string Positions = "positions";
            public static string Color = "color";
        }

        /// <summary>
        /// Holds links whose positions overlap, with Min and Max spanning every position added so
        /// far.
        /// </summary>
        public class LinkGroup
        {
            public int Min { get; set; }
            public int Max { get; set; }
            public List<List<int>> Links { get; set; }

            public void Add(List<int> newLink)
            {
                // The first link sets Min and Max from its first element; if that link is empty,
                // both keep their default of 0.
                if (Links == null)
                {
                    Links = new List<List<int>>();
                    Links.Add(newLink);
                    if (newLink.Count > 0)
                    {
                        Min = newLink[0];
                        Max = newLink[0];
                    }
                }
                else
                {
                    Links.Add(newLink);
                }

                // Widens the range: a group at 2..4 that receives the link 1,6 becomes 1..6.
                for (int i = 0; i < newLink.Count; i++)
                {
                    if (newLink[i] < Min)
                        Min = newLink[i];
                    if (newLink[i] > Max)
                        Max = newLink[i];
                }
            }
        }

        #endregion Structs

        private const int MaxLevel = 4; // 0: cable, 1-4: plug:socket

        // level | strip : link terminal -> positions, ...
        Dictionary<string, List<int>>[] m_TerminalLinksOnLevel;

        public TerminalLinkHelper(FlexListView view)
        {
            View = view;
        }

        // The FlexListView for which the link information is calculated.
        public FlexListView View { get; private set; }

        // The Index of the first Row holding a terminal, starting at the export start row.
        public int FirstTerminalRowIndex { get; private set; }

        // Collects all information needed for terminal strip links.
        public void CollectTerminalLinkInformation(int exportStartRowIndex = 0)
        {
            try
            {
                Initialize();

                // Positions below are counted relative to this row.
                FirstTerminalRowIndex = FindFirstTerminalRow(exportStartRowIndex);
                var terminalStripPositions = new Dictionary<string, int>();

                foreach (var pos in View.MainCellPositions)
                {
                    var terminalCell = View.GetMainCell(pos) as FlexListResultLinkPlugCell;
                    if (terminalCell == null)
                        continue;

                    // Store the Position of the terminal strip
                    var stripKey = $"{terminalCell.TerminalStrip}:{terminalCell.TerminalPos}";
                    // Positions start at 1 for the first terminal row: with FirstTerminalRowIndex
                    // 10, row 12 becomes position 3.
                    var posNo = pos.Row - FirstTerminalRowIndex + 1;
                    // A later cell with the same strip:pos key overwrites the earlier position.
                    terminalStripPositions[stripKey] = posNo;

                    // Store the link positions on each level
                    for (int level = 0; level <= MaxLevel; level++)
                    {
                        // PlugNames is read at indexes 0 to MaxLevel, so it needs at least
                        // MaxLevel + 1 entries; a shorter array throws, and the catch below ends
                        // the collection.
                        var linkTerminal = terminalCell.PlugNames[level];
                        if (string.IsNullOrEmpty(linkTerminal))
                            continue;

                        // Cells that name the same link terminal on the same strip and level share
                        // one key, so their positions collect in one list. Rows at positions 2 and
                        // 5 that both name "L1" on strip X1 give "X1:L1" -> [2, 5].
                        var key = $"{terminalCell.TerminalStrip}:{linkTerminal}";
                        if (!m_TerminalLinksOnLevel[level].TryGetValue(key, out List<int> positions))
                            positions = new List<int>();
                        positions.Add(terminalStripPositions[stripKey]);
                        m_TerminalLinksOnLevel[level][key] = positions;
                    }
                }

                // Runs after every cell is gathered, so each strip:pos target already has its
                // position.
                SearchForIncompleteLinksAndCorrectThem(terminalStripPositions);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Exception in TerminalLinkHelper.CollectTerminalLinkInformation: {ex.Message}");
            }
        }

        /// <summary>
        /// Places each link in the first existing group whose Min..Max range contains one of its
        /// positions; otherwise the link starts a new group. The links [1,5], [3,4] and [7,9] give
        /// the groups {[1,5],[3,4]} and {[7,9]}. Groups are not merged later, even when one grows
        /// to overlap another.
        /// </summary>
        public IList<LinkGroup> GetWireLinkGroups(int level)
        {
            try
            {
                var linkQueue = new Queue<List<int>>();
                foreach (var link in GetTerminalLinksOnLevel(level).Values)
                    linkQueue.Enqueue(link);

                var linkGroups = new List<LinkGroup>();
                while (linkQueue.Count > 0)
                {
                    var link = linkQueue.Dequeue();

                    bool added = false;
                    foreach (var linkGroup in linkGroups)
                    {
                        if (IsInRange(link, linkGroup))
                        {
                            linkGroup.Add(link);
                            added = true;
                            break;
                        }
                    }

                    if (!added)
                    {
                        var linkGroup = new LinkGroup();
                        linkGroup.Add(link);
                        linkGroups.Add(linkGroup);
                    }
                }

                return linkGroups;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Exception in TerminalLinkHelper.GetWireLinkGroups: {ex.Message}");
            }
            return new List<LinkGroup>();
        }

        /// <summary>
        /// Emits link elements for every level into a new "links" element. firstRow and lastRow are
        /// absolute row indexes in the view. Returns null for a null document or when an exception
        /// occurs.
        /// </summary>
        public XmlNode CreateTerminalLinksNode(XmlDocument doc, int firstRow, int lastRow)
        {
            try
            {
                if (doc == null)
                    return null;

                var linksNode = doc.CreateElement(XmlTags.Links);

                // Iterate over all levels
                for (int level = 0; level <= MaxLevel; level++)
                {
                    // Recognize wire cross overs where cables are crossing plugs or sockets
                    foreach (var linkGroup in GetWireLinkGroups(level))
                    {
                        // Create red links if there are cross overs
                        bool hasWireCrossOvers = (level > 0) && (linkGroup.Links.Count > 1);
                        foreach (var terminalLink in linkGroup.Links)
                        {
                            // Skip links which are completely before the selected range
                            if (terminalLink.TrueForAll(pos => pos + FirstTerminalRowIndex - 1 < firstRow))
                                continue;

                            // Skip links which are completely after the selected range
                            if ((lastRow > 0) && terminalLink.TrueForAll(pos => pos + FirstTerminalRowIndex - 1 > lastRow))
                                continue;

                            var linkNode = doc.CreateElement(XmlTags.Link);
                            if (level == 0)
                            {
                                linkNode.AddAttribute(XmlTags.Type, XmlTags.Cable);
                            }
                            else
                            {
                                linkNode.AddAttribute(XmlTags.Type, XmlTags.Plug);
                                linkNode.AddAttribute(XmlTags.Level, level);
                                if (hasWireCrossOvers)
                                    linkNode.AddAttribute(XmlTags.Color, "#FFFF0000");
                            }
                            // Sorts the stored list in place, so the collected data itself ends up
                            // in ascending order.
                            terminalLink.Sort();
                            // The positions attribute holds relative positions such as "2;5", not
                            // row indexes.
                            var positionStr = string.Join(";", Array.ConvertAll(terminalLink.ToArray(), x => x.ToString()));
                            linkNode.AddAttribute(XmlTags.Positions, positionStr);
                            linksNode.AppendChild(linkNode);
                        }
                    }
                }
                return linksNode;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Exception in TerminalLinkHelper.CreateTerminalLinksNode: {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Allocates the per-level dictionaries on the first call and clears them on later calls,
        /// so every collection starts empty.
        /// </summary>
        void Initialize()
        {
            if (m_TerminalLinksOnLevel == null)
            {
                m_TerminalLinksOnLevel = new Dictionary<string, List<int>>[MaxLevel + 1];
                for (int i = 0; i <= MaxLevel; i++)
                    m_TerminalLinksOnLevel[i] = new Dictionary<string, List<int>>();
            }
            else
            {
                for (int i = 0; i <= MaxLevel; i++)
                    m_TerminalLinksOnLevel[i].Clear();
            }
        }

        /// <summary>
        /// Scans every column of each row from exportStartRowIndex onward for a link-plug cell. It
        /// returns 0 when none is found or View is null, so positions are then counted from row 0.
        /// </summary>
        int FindFirstTerminalRow(int exportStartRowIndex)
        {
            if (View == null)
                return 0;
            for (int i = exportStartRowIndex; i < View.Rows.Count; i++)
            {
                for (int j = 0; j < View.Columns.Count; j++)
                {
                    var cell = View.GetMainCell(i, j);
                    if (cell is FlexListResultLinkPlugCell)
                        return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// A level outside 0 to MaxLevel gets a fresh empty dictionary, so it yields no groups.
        /// </summary>
        Dictionary<string, List<int>> GetTerminalLinksOnLevel(int level)
        {
            if (level < 0 || level > MaxLevel)
                return new Dictionary<string, List<int>>();

            return m_TerminalLinksOnLevel[level];
        }

        /// <summary>
        /// Only the link's own positions are tested against the group range, so a link [0,10] does
        /// not join a group spanning 3..4 even though it covers it.
        /// </summary>
        static bool IsInRange(List<int> link, LinkGroup linkGroup)
        {
            // Wire link if at least one terminal of the new wire link is inside the range of the linkGroup
            for (int i = 0; i < link.Count; i++)
            {
                if ((link[i] >= linkGroup.Min) && (link[i] <= linkGroup.Max))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Completes links whose key names further terminals after a '&gt;', separated by ';'. Each
        /// such terminal that exists on the same strip gets its position added. For the key
        /// "X1:A&gt;3;4", the positions of "X1:3" and "X1:4" are added when those terminals were
        /// seen.
        /// </summary>
        void SearchForIncompleteLinksAndCorrectThem(Dictionary<string, int> terminalPositions)
        {
            try
            {
                for (int level = 0; level <= MaxLevel; level++)
                {
                    foreach (var link in m_TerminalLinksOnLevel[level])
                    {
                        var linkStart = link.Key.Substring(0, link.Key.IndexOf(':')); // "Strip:Pos"
                        // IndexOf returns -1 when the key has no '>', and adding 1 gives 0, so the
                        // whole key is then taken as the end part.
                        var linkEndPart = link.Key.Substring(link.Key.IndexOf(">") + 1);
                        var linkEndTerminals = linkEndPart.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var linkEndTerminal in linkEndTerminals)
                        {
                            var linkEndTerminalCandidate = $"{linkStart.Trim()}:{linkEndTerminal.Trim()}"; // strip:pos
                            if (terminalPositions.ContainsKey(linkEndTerminalCandidate))
                            {
                                // Each found position is added at most once, and only the list
                                // contents change, which leaves the dictionary being iterated
                                // unmodified.
                                if (link.Value != null && !link.Value.Contains(terminalPositions[linkEndTerminalCandidate]))
                                    link.Value.Add(terminalPositions[linkEndTerminalCandidate]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Exception in TerminalLinkHelper.SearchForIncompleteLinksAndCorrectThem: {ex.Message}");
            }
        }
    }
}
