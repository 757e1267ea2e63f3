#region Using directives

using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using FTools;

using TextItem = FTools.Element.TextElement;

#endregion

namespace FTTable
{
	/// <summary>
	/// Summary description for TextBoxCell.
	/// </summary>
	public class TextBoxCell : Cell
	{
		/// <summary>
		/// Shared across all instances, so every new cell takes the next number: the first cell
		/// created gets 1.
		/// </summary>
		private static int s_counter = 0;
		private int m_id;

		private TextItem m_textItem;

		public TextItem TextData { get { return m_textItem; } }
		
		public string Text { get { return m_textItem.Text; } set { m_textItem.Text = value; } }
		public string FontName { get { return m_textItem.FontName; } set { m_textItem.FontName = value; } }
		public string LinkTarget { get { return m_textItem.LinkTarget; } set { m_textItem.LinkTarget = value; } }
		public double FontHeight { get { return m_textItem.FontHeight; } set { m_textItem.FontHeight = value; } }
		public FontStyle FontStyle { get { return m_textItem.FontStyle; } set { m_textItem.FontStyle = value; } }
		public Color FontColor { get { return m_textItem.FontColor; } set { m_textItem.FontColor = value; } }
		public Color FillColor { get { return m_textItem.FillColor; } set { m_textItem.FillColor = value; } }
		public TextItem.Alignment Alignment { get { return m_textItem.TextAlignment; } set { m_textItem.TextAlignment = value; } }
		public bool WordWrap { get { return m_textItem.WordWrap; } set { m_textItem.WordWrap = value; } }
		public bool ClipText { get { return m_textItem.ClipText; } set { m_textItem.ClipText = value; } }

		public string Format { get { return m_textItem.Format; } set { m_textItem.Format = value; } }
		public bool IsLink { get { return m_textItem.IsLink; } set { m_textItem.IsLink = value; } }
		public string DataField { get { return m_textItem.DataField; } set { m_textItem.DataField = value; } }
		public string DataSource { get { return m_textItem.DataSource; } set { m_textItem.DataSource = value; } }

		public string Tag, ToolTip;
		/// <summary>
		/// The "content" and "var" attributes of the table file's text element, kept for writing
		/// the table back.
		/// </summary>
		public string Content, Variable;

		public TextBoxCell(int row, int column)
		{
			// Ids are unique only within this process and are not tied to row or column.
			m_id = ++s_counter;
			m_properties.Row = row;
			m_properties.Column = column;

			// A null font name and a font height of -1 mean "take it from the cell style" (see the
			// fallbacks in Draw). Black text and a transparent fill are the defaults that also
			// defer to the style.
			m_textItem = new TextItem(0, 0, 0, 0, "", null, -1, FontStyle.Regular, TextItem.Alignment.None, false, Color.Black, Color.Transparent, 1, false, false, null, "", null, null);
		}

		/// <summary>
		/// True when drawing the cell shows anything: text, a background image, a fill, own
		/// borders or a selection mark.
		/// </summary>
		public bool HasContent()
		{
			if (!string.IsNullOrEmpty(Text) || LinkTarget != null || Selected || RubberMarked)
				return true;
			if (FillColor != Color.Transparent || CellStyle.FillColor != Color.Transparent)
				return true;
			return Properties.TopBorder != null || Properties.LeftBorder != null || Properties.RightBorder != null || Properties.BottomBorder != null;
		}

		public override void UpdateRenderings()
		{
			PrepareDraw();
			
			// A cell with no pixel area draws nothing, not even its borders.
			if ((PixelWidth == 0) || (PixelHeight == 0))
				return;
			
			if (!HasContent()) // empty cell
				return;

			Style style = CellStyle;

			if (m_textItem != null)
			{
				Color fillColor = m_textItem.FillColor;
				// A transparent item fill defers to the style. If both are transparent, no
				// background is painted.
				if (fillColor == Color.Transparent) fillColor = style.FillColor;
				if (fillColor != Color.Transparent)
				{
					DrawRectangle(0, 0, Width, Height, DashStyle.Solid, Color.Transparent, fillColor, 1);
				}

				string fontName = m_textItem.FontName != null ? m_textItem.FontName : style.FontName;
				// Any height of -0.5 or more counts as set, so 0 is kept as a real height. Only
				// negative values fall back to the style.
				double fontHeight = m_textItem.FontHeight > -0.5 ? m_textItem.FontHeight : style.FontHeight;
				// Each item value wins only when it differs from its default. Setting Regular, no
				// alignment, black or no wrap on the item therefore still shows the style's value.
				FontStyle fontStyle = m_textItem.FontStyle != FontStyle.Regular ? m_textItem.FontStyle : style.FontStyle;
				TextItem.Alignment alignment = m_textItem.TextAlignment != 0 ? m_textItem.TextAlignment : style.Alignment;
				Color fontColor = m_textItem.FontColor != Color.Black ? m_textItem.FontColor : style.FontColor;
				// Transparent is the style's "unset" marker: with no colour set anywhere the text is
				// black, as in ConnectorDescriptionCell, not invisible.
				if (fontColor == Color.Transparent) fontColor = Color.Black;
				bool wordWrap = m_textItem.WordWrap ? m_textItem.WordWrap : style.WordWrap;
				
				DrawText(m_textItem.X, m_textItem.Y, m_textItem.Width, m_textItem.Height, m_textItem.Text, fontName, fontHeight, fontStyle, alignment, wordWrap, fontColor, fillColor, m_textItem.Margin, m_textItem.ClipText, m_textItem.IsLink, m_textItem.LinkTarget, m_textItem.Format, m_textItem.DataField, m_textItem.DataSource);
			}

			// While a rubber band is active, a cell is shaded when exactly one of Selected and
			// RubberMarked is set, so dragging over an already marked cell unmarks it visually.
			// Otherwise either flag shades it.
			if ((Element.RubberBandActive && !Selected && RubberMarked) || (!Element.RubberBandActive && (Selected || RubberMarked)) || (Element.RubberBandActive && Selected && !RubberMarked))
			{
				// Half-transparent grey, so the text underneath stays readable.
				Color markColor = Color.FromArgb(128, 128, 128, 128);
				DrawRectangle(0, 0, Width, Height, DashStyle.Solid, Color.Transparent, markColor, 2);
			}

			DrawBorders(style);
		}
	}
}
