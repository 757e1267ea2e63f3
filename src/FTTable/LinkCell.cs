/*
 * Draws terminal links of one type, bridge or cable, as coloured vertical lines with a dot at each
 * linked terminal row. Only the first LinkCell of a vertical run in a column draws; it collects
 * the row heights of the whole run and paints over all of them. Terminal numbers are 1-based
 * indexes into that run. Bridges are spread across the column by their own Level. Cable links are
 * first grouped by overlapping terminal ranges, and each cable's position within its group sets
 * its horizontal slot.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;

using FTools;

#endregion

namespace FTTable
{
	/// <summary>
	/// Summary description for LinkCell.
	/// </summary>
	public class LinkCell : Cell
	{
		/// <summary>
		/// Only links of this type are drawn by the cell.
		/// </summary>
		private TerminalLink.Type m_type;

		public TerminalLink.Type Type { get { return m_type; } }
		
		public LinkCell(TerminalLink.Type type) : base()
		{
			m_type = type;
		}
		
		/// <summary>
		/// Offset of a terminal row's centre from the run's top; heights [20, 30, 40] and linkNo 3
		/// give 20 + 30 + 20 = 70. The caller keeps linkNo between 1 and the row count.
		/// </summary>
		private static double GetRowCenter(int linkNo, List<double> height)
		{
			double sum = 0;
			int i = 0;
			for (; i < linkNo - 1; ++i)
				sum += height[i];
			sum += height[linkNo-1] / 2;
			return sum;
		}

		private static double GetTotalHeight(List<double> height)
		{
			double sum = 0;
			foreach (double h in height)
				sum += h;
			return sum;
		}

		/// <summary>
		/// Sums the heights of the rows between the first and last listed terminals, clamped to the
		/// run. With terminals [0, 2, 5] and three rows, it adds rows 1 to 3.
		/// </summary>
		private static double GetLinkSpan(TerminalLink link, List<double> height)
		{
			double y = 0;
			int from = link.Terminals[0];
			int to = link.Terminals[link.Terminals.Count-1];
			for (int i = Math.Max(from, 1); i <= Math.Min(to, height.Count); ++i)
				y += height[i-1];
			return y;
		}
		
		public override void UpdateRenderings()
		{
			PrepareDraw();

			Table table = ParentTable;

			// Lower cells of a run only draw borders; the first cell's drawing already covers
			// them.
			if ((Row > 0) && (table.GetCell(Row - 1, Column) is LinkCell))
				DrawBorders(CellStyle);
			else
			{
				double x = 0;
				double columnWidth = table.GetColumnWidth(Column);

				Table linkTable = table.GetLinkTable();

				IList<LinkGroup> wireLinkGroups = null;

				if (m_type == TerminalLink.Type.Bridge)
				{
					if (linkTable.BridgeCount == 0)
					{
						DrawBorders(CellStyle);
						return;
					}
				}
				else
				{
					if (linkTable.CableCount == 0)
					{
						DrawBorders(CellStyle);
						return;
					}
					wireLinkGroups = GetWireLinkGroups(linkTable.Links);
				}

				// Heights of this row and every LinkCell row directly below it; terminal n maps to
				// rowHeights[n − 1].
				List<double> rowHeights = new List<double>(20);
				for (int r = Row; r < table.Rows; ++r)
				{
					if (table.GetCell(r, Column) is LinkCell)
						rowHeights.Add(table.GetRowHeight(r));
					else 
						break;
				}
				
				double xn = 0, yn = 0, y = 0;
				int level = 0;
				foreach (TerminalLink link in linkTable.Links)
				{
					if (link.LinkType != m_type)
						continue;

					if (link.LinkType == TerminalLink.Type.Bridge)
					{
						level = link.Level;
						// Bridges share the column in BridgeCount + 1 equal steps. With width 60
						// and two bridges, levels 1 and 2 sit at x 20 and 40.
						x = columnWidth / (linkTable.BridgeCount + 1);
					}
					else
					{
						int cnt;
						FindWireLinkInGroups(link, wireLinkGroups, out level, out cnt);
						// A cable's slot comes from its group: its 1-based index within that group
						// over the group size plus one.
						x = columnWidth / (cnt + 1);
					}

					xn = level * x;

					Color col = link.Color;
					
					// A negative yn means no dot has been drawn yet for this link.
					yn = -10;
					bool first = true;
					bool skip = false;

					foreach (int linkNo in link.Terminals)
					{
						// A terminal before the run means the link enters from above, so the next
						// dot is joined to the cell's top edge.
						if (linkNo < 1)
						{
							first = false;
							continue;
						}

						// Terminals past the run are skipped here; the check after the loop
						// extends the line to the bottom.
						if (linkNo > rowHeights.Count)
							continue;

						y = GetRowCenter(linkNo, rowHeights);

						// Rows about 0 high get no dot. A zero-height row after the first terminal
						// sets skip, which a later visible dot clears.
						if (rowHeights[linkNo-1] > 0.001)
						{
							DrawCircle(xn, y, 4, 4, DashStyle.Solid, col, col, 2);
							skip = false;

							if (yn > -1)
								DrawLine(xn, yn, xn, y, 3, DashStyle.Solid, col, 2);
							else
							{
								if (!first)
									DrawLine(xn, 0, xn, y, 3, DashStyle.Solid, col, 2);
							}
							yn = y;
						}
						else if (!first)
							skip = true;

						first = false;
					}
					
					// A link whose last in-run terminals are hidden rows still spans visible
					// height, so its line is carried to the run's bottom.
					if (skip && GetLinkSpan(link, rowHeights) > 0.001)
					{
						if (yn < 0.001)
							yn = 0;
						DrawLine(xn, yn, xn, GetTotalHeight(rowHeights), 3, DashStyle.Solid, col, 2);
					}
					else if (link.Terminals.Count>0 && link.Terminals[link.Terminals.Count-1] > rowHeights.Count)
					{
						if (yn < 0.001)
							yn = 0;
						DrawLine(xn, yn, xn, GetTotalHeight(rowHeights), 3, DashStyle.Solid, col, 2);
					}
				}

				DrawBorders(CellStyle);
			}
		}

		/// <summary>
		/// One group of cable links. MinLinkNo and MaxLinkNo span every terminal of its members,
		/// and a member's list index sets its slot.
		/// </summary>
		class LinkGroup
		{
			public int MinLinkNo { get; set; }
			public int MaxLinkNo { get; set; }

			public List<TerminalLink> Links { get; set; }

			public void Add(TerminalLink newLink)
			{
				if (Links == null)
				{
					Links = new List<TerminalLink>();
					Links.Add(newLink);
					MinLinkNo = newLink.Terminals[0];
					MaxLinkNo = newLink.Terminals[0];
				}
				else
					Links.Add(newLink);
				for (int i = 0; i < newLink.Terminals.Count; ++i)
				{
					if (newLink.Terminals[i] < MinLinkNo)
						MinLinkNo = newLink.Terminals[i];
					if (newLink.Terminals[i] > MaxLinkNo)
						MaxLinkNo = newLink.Terminals[i];
				}
			}
		}

		/// <summary>
		/// Puts each cable link into the first group whose range contains any of its terminals,
		/// otherwise into a new group. For example, A [1, 3] starts a group, B [2] joins it, and C
		/// [5, 6] starts a second. On an exception the result is an empty list.
		/// </summary>
		private static IList<LinkGroup> GetWireLinkGroups(List<TerminalLink> terminalLinks)
		{
			try
			{
				// extract all wire links
				Queue<TerminalLink> wireLinks = new Queue<TerminalLink>();

				foreach (TerminalLink link in terminalLinks)
				{
					if (link.LinkType == TerminalLink.Type.Cable)
						wireLinks.Enqueue(link);
				}

				List<LinkGroup> wireLinkGroups = new List<LinkGroup>();
				
				while (wireLinks.Count > 0)
				{
					TerminalLink wireLink = wireLinks.Dequeue();

					bool found = false;
					foreach (LinkGroup linkGroup in wireLinkGroups)
					{
						if (BelongToGroup(wireLink, linkGroup))
						{
							linkGroup.Add(wireLink);
							found = true;
							break;
						}
					}

					if (!found)
					{
						LinkGroup linkGroup = new LinkGroup();
						linkGroup.Add(wireLink);
						wireLinkGroups.Add(linkGroup);
					}
				}

				return wireLinkGroups;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in LinkCell.GetWireLinkGroups: " + ex.Message);
			}
			return new List<LinkGroup>();
		}

		/// <summary>
		/// Only the link's own terminals are tested against the group range; a link whose terminals
		/// all fall outside the range does not match.
		/// </summary>
		private static bool BelongToGroup(TerminalLink wireLink, LinkGroup linkGroup)
		{
			if (linkGroup != null && wireLink != null && wireLink.Terminals != null)
				for (int i = 0; i < wireLink.Terminals.Count; ++i)
					if (((wireLink.Terminals[i] >= linkGroup.MinLinkNo) && (wireLink.Terminals[i] <= linkGroup.MaxLinkNo)))
						return true;
			return false;
		}

		/// <summary>
		/// If the link is not found in any group, level and count stay 1, so it is drawn at the
		/// column's centre.
		/// </summary>
		private static void FindWireLinkInGroups(TerminalLink wireLink, IList<LinkGroup> wireLinkGroups, out int level, out int count)
		{
			level = 1;
			count = 1;

			try
			{
				if (wireLink == null || wireLinkGroups == null)
					return;
				
				foreach (LinkGroup g in wireLinkGroups)
				{
					for (int nlink = 0; nlink < g.Links.Count; ++nlink)
					{
						if (wireLink == g.Links[nlink])
						{
							level = nlink + 1;
							count = g.Links.Count;
							return;
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in LinkCell.FindWireLinkInGroups: " + ex.Message);
			}
		}
	}
}
