/*
 * Draws one of three contact symbols (make, break or changeover) inside a cell, scaled from a
 * fixed 45 × 32 reference box, and writes the contact's labels beside it. UpdateRenderings looks
 * up the "conn-descr" table style, then calls the Draw method that matches the contact type. When
 * several of these cells are stacked in one column, the top cell of the stack draws a dashed
 * vertical line. It runs from its own connection point to the last cell's connection point, and
 * GetConnectionY supplies both ends.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using FTools;

using TextItem = FTools.Element.TextElement;

namespace FTTable
{
	/// <summary>
	/// ConnectorDescription cell is a cell just above the connector symbol, preceding connector symbols.
	/// </summary>
	public class ConnectorDescriptionCell : Cell
	{
		/// <summary>
		/// Its ContactType selects the symbol, and its labels are the texts drawn beside it.
		/// </summary>
		private Contact m_contact;

		public Contact Contact { get { return m_contact; } }

		public ConnectorDescriptionCell(Contact contact) : base()
		{
			m_contact = contact;
		}

		/// <summary>
		/// All symbol coordinates are written in this reference box and scaled by Width/REF_WIDTH
		/// and Height/REF_HEIGHT, so in a 90-wide cell x1 = 15 becomes 30.
		/// </summary>
		private const double REF_HEIGHT = 32;
		private const double REF_WIDTH = 45;
		private const double TEXT_DIVISOR = 3;

		/// <summary>
		/// Draws a left lead at y3 and a diagonal rising from (x1, y3) to (x3, y2), past x2, where
		/// the right lead starts. Label1 is left-aligned and Label2 right-aligned, each in a
		/// 15-unit box from y1.
		/// </summary>
		public void DrawMakeContact(Style style, Color lineColor)
		{
			double fontHeight = style.FontHeight;
			// A negative height means unset; the fallback only sizes textOffset, while DrawText is
			// given style.FontHeight itself.
			if (fontHeight < 0)
				fontHeight = TextItem.FONT_HEIGHT_DEFAULT;
			// A third of the font height, truncated, widens the right label box; a height of 10
			// adds 3.
			int textOffset = (int)(fontHeight / 3);
			double scX = Width / REF_WIDTH;
			double x1 = 15 * scX;
			double x2 = 30 * scX;
			double x3 = 33 * scX;
			double x4 = REF_WIDTH * scX;
			double scY = Height / REF_HEIGHT;
			double y1 = 6 * scY;
			double y2 = 11 * scY;
			double y3 = 21 * scY;
			double textW = 23 * scX;
			double textW0 = 22 * scX;
			double textH = 15 * scY;
			DrawLine(0, y3, x1, y3, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x1, y3, x3, y2, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x2, y3, x4, y3, 1, DashStyle.Solid, lineColor, 1);
			DrawText(0, y1, textW0, textH, Contact.Label1, style.FontName, style.FontHeight, style.FontStyle, TextItem.Alignment.Left | TextItem.Alignment.Bottom, style.WordWrap, style.FontColor, style.FillColor, 2, true, false, null, "", null, null);
			DrawText(textW, y1, textW0+textOffset, textH, Contact.Label2, style.FontName, style.FontHeight, style.FontStyle, TextItem.Alignment.Right | TextItem.Alignment.Bottom, style.WordWrap, style.FontColor, style.FillColor, 2, true, false, null, "", null, null);

		}

		/// <summary>
		/// Same scaling as the make symbol, but the lead sits at y2 and the diagonal falls to y3. A
		/// vertical stub at x2 runs from the right lead down to y4, one unit below the diagonal's
		/// end.
		/// </summary>
		public void DrawBreakContact(Style style, Color lineColor)
		{
			double fontHeight = style.FontHeight;
			if (fontHeight < 0)
				fontHeight = TextItem.FONT_HEIGHT_DEFAULT;
			int textOffset = (int)(fontHeight / 3);
			double scX = Width / REF_WIDTH;
			double x1 = 15 * scX;
			double x2 = 30 * scX;
			double x3 = 33 * scX;
			double x4 = REF_WIDTH * scX;
			double scY = Height / REF_HEIGHT;
			double y1 = 3 * scY;
			double y2 = 18 * scY;
			double y3 = 28 * scY;
			double y4 = 29 * scY;
			double textW = 23 * scX;
			double textW0 = 22 * scX;
			double textH = 15 * scY;
			DrawLine(0, y2, x1, y2, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x1, y2, x3, y3, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x2, y2, x4, y2, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x2, y2, x2, y4, 1, DashStyle.Solid, lineColor, 1);
			DrawText(0, y1, textW0, textH, Contact.Label1, style.FontName, style.FontHeight, style.FontStyle, TextItem.Alignment.Left | TextItem.Alignment.Bottom, style.WordWrap, style.FontColor, style.FillColor, 2, true, false, null, "", null, null);
			DrawText(textW, y1, textW0+textOffset, textH, Contact.Label2, style.FontName, style.FontHeight, style.FontStyle, TextItem.Alignment.Right | TextItem.Alignment.Bottom, style.WordWrap, style.FontColor, style.FillColor, 2, true, false, null, "", null, null);
		}

		/// <summary>
		/// A lower left lead at y4 rises diagonally to y2. An upper right lead at y1 carries a stub
		/// at x2 down to y3, and a lower right lead sits at y4. Label2 is drawn at the cell top
		/// above the upper lead, and Label3 from y1 above the lower one.
		/// </summary>
		public void DrawChangeoverContact(Style style, Color lineColor)
		{
			double fontHeight = style.FontHeight;
			if (fontHeight < 0)
				fontHeight = TextItem.FONT_HEIGHT_DEFAULT;
			int textOffset = (int)(fontHeight / 3);
			double scX = Width / REF_WIDTH;
			double x1 = 15 * scX;
			double x2 = 30 * scX;
			double x3 = 33 * scX;
			double x4 = REF_WIDTH * scX;
			double scY = Height / REF_HEIGHT;
			double y1 = 15 * scY;
			double y2 = 20 * scY;
			double y3 = 25 * scY;
			double y4 = 30 * scY;
			double textW = 23 * scX;
			double textW0 = 22 * scX;
			double textH = 15 * scY;
			DrawLine(0, y4, x1, y4, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x1, y4, x3, y2, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x2, y1, x4, y1, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x2, y1, x2, y3, 1, DashStyle.Solid, lineColor, 1);
			DrawLine(x2, y4, x4, y4, 1, DashStyle.Solid, lineColor, 1);
			DrawText(0, y1, textW0, textH, Contact.Label1, style.FontName, style.FontHeight, style.FontStyle, TextItem.Alignment.Left | TextItem.Alignment.Bottom, style.WordWrap, style.FontColor, style.FillColor, 2, true, false, null, "", null, null);
			DrawText(textW, 0, textW0+textOffset, textH, Contact.Label2, style.FontName, style.FontHeight, style.FontStyle, TextItem.Alignment.Right | TextItem.Alignment.Bottom, style.WordWrap, style.FontColor, style.FillColor, 2, true, false, null, "", null, null);
			DrawText(textW, y1, textW0+textOffset, textH, Contact.Label3, style.FontName, style.FontHeight, style.FontStyle, TextItem.Alignment.Right | TextItem.Alignment.Bottom, style.WordWrap, style.FontColor, style.FillColor, 2, true, false, null, "", null, null);
		}

		/// <summary>
		/// Returns where the dashed line meets this cell's symbol: a per-type value in reference
		/// units scaled by Height/REF_HEIGHT. A 64-high make cell gives 16.8333 × 2 ≈ 33.67; any
		/// other type gives 0.
		/// </summary>
		private double GetConnectionY()
		{
			double scY = Height / REF_HEIGHT;
			double y = 0;
			if (Contact.ContactType == Contact.Type.Make) y = 16.8333333333;
			else if (Contact.ContactType == Contact.Type.Break) y = 22.1666666667;
			else if (Contact.ContactType == Contact.Type.Changeover) y = 25.8333333333;
			return y * scY;
		}

		public override void UpdateRenderings()
		{
			PrepareDraw();

			// Without a "conn-descr" style an empty Style is used, so every setting below falls
			// back to its unset value.
			Style style = ParentTable.GetStyle("conn-descr");
			if (style == null)
				style = new Style("");

			// Transparent is treated as unset, so text and lines fall back to black.
			if (style.FontColor == Color.Transparent)
				style.FontColor = Color.Black;

			Color lineColor = style.GridColor != Color.Transparent ? style.GridColor : Color.Black;

			if (Contact.ContactType == Contact.Type.Make)
				DrawMakeContact(style, lineColor);
			else if (Contact.ContactType == Contact.Type.Break)
				DrawBreakContact(style, lineColor);
			else if (Contact.ContactType == Contact.Type.Changeover)
				DrawChangeoverContact(style, lineColor);

			// While a rubber band is active the cell is shaded when exactly one of Selected and
			// RubberMarked holds; otherwise either one shades it.
			if ((Element.RubberBandActive && !Selected && RubberMarked) || (!Element.RubberBandActive && (Selected || RubberMarked)) || (Element.RubberBandActive && Selected && !RubberMarked))
			{
				Color markColor = Color.FromArgb(128, 128, 128, 128);
				DrawRectangle(0, 0, Width, Height, DashStyle.Solid, Color.Transparent, markColor, 2);
			}

			Table table = ParentTable;

			// dashed line is drawn in the first ConnDescr cell
			if ((Row == 0) || !((table.GetCell(Row - 1, Column)) is ConnectorDescriptionCell))
			{
				// Only the top cell of a run in this column gets here, because the check above
				// skips any cell with a ConnectorDescriptionCell directly above it.
				double y0 = GetConnectionY();

				double yn = Height;
				double h = 0;
				// Walks down the run, adding each following cell's height to yn so yn ends as an
				// offset from this cell's top.
				int r = Row + 1;
				for (; r < table.Rows; ++r)
				{
					Cell cell = table.GetCell(r, Column);
					if (!(cell is ConnectorDescriptionCell))
						break;
					h = cell.Height;
					yn += h;
				}
				// Steps back one cell so r is the run's last row and yn that cell's top edge.
				// Three 30-high cells give yn = 90 − 30 = 60 and r = Row + 2. When the loop runs
				// to the table's end, r is one past the last row before the decrement.
				yn -= h;
				r--;

				// A run of one cell leaves h at 0 and r at Row, so no line is drawn.
				if (r != Row)
				{
					// Adds the last cell's own connection offset so the line ends on its symbol.
					yn += ((ConnectorDescriptionCell)table.GetCell(r, Column)).GetConnectionY();

					DrawLine(Width/2, y0, Width/2, yn, 1, DashStyle.Dash, lineColor, 1);
				}
			}

			DrawBorders(style);
		}
	}
}
