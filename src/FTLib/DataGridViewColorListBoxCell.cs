/*
 * Draws colour swatches in DataGridView combo-box cells whose values are hex ARGB strings. Entries
 * that start with "~" are drawn as text passed through SharedResources.TransProg instead.
 * DataGridView_DrawItem is a static handler for the editing control's drop-down items, and Paint
 * draws the closed cell; both read the same two string forms. The nested column class sets this
 * cell as its template, so every cell of such a column uses this painting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace FTLib
{
	public class DataGridViewColorListBoxCell:DataGridViewComboBoxCell
	{

		public class DataGridViewColorListBoxColumn:DataGridViewComboBoxColumn
		{
			public DataGridViewColorListBoxColumn():base()
			{
				this.CellTemplate=new DataGridViewColorListBoxCell();
			}
		}

		public override object Clone()
		{
			DataGridViewColorListBoxCell cell=(DataGridViewColorListBoxCell)base.Clone();
			return cell;
		}
	
		/// <summary>
		/// Only the grid's own combo editing control is handled, and it is matched by exact type,
		/// so subclasses and other combo boxes are ignored. The item area is first filled white,
		/// and a focus frame is drawn one pixel inside it.
		/// </summary>
		public static void DataGridView_DrawItem(object sender,DrawItemEventArgs e)
		{
			if(sender.GetType()!=(typeof(DataGridViewComboBoxEditingControl)))
				return;

            Graphics g = e.Graphics;
			Brush textBrush=SystemBrushes.WindowText;
			bool isItemSelected=(e.State==DrawItemState.Selected);
			bool isOnEditingControl=(e.State==DrawItemState.ComboBoxEdit);

			Rectangle rect=e.Bounds;
			rect.Inflate(-1,-1);
			g.FillRectangle(Brushes.White,e.Bounds);
			if((e.State & DrawItemState.Focus)==DrawItemState.Focus)
			{
				Pen focus_pen=new Pen(Color.FromKnownColor(KnownColor.MenuHighlight));
                g.DrawRectangle(focus_pen,rect);
				focus_pen.Dispose();
			}

			string strEntry;
			// An index of -1 or one out of range falls into the catch and leaves an empty entry,
			// which draws nothing more.
			try
			{
				strEntry=((ComboBox)sender).Items[e.Index].ToString();
			}
			catch
			{
				strEntry="";
			}
			if(strEntry.StartsWith("~"))
			{
				int offsety=e.Bounds.Y+e.Bounds.Height/2+1;
                TextRenderer.DrawText(e.Graphics, SharedResources.TransProg(strEntry), e.Font, new Point(e.Bounds.X + 2, offsety), ((ComboBox)sender).ForeColor, TextFormatFlags.VerticalCenter);
			}
			else if(strEntry!="")
			{
				// The entry is read as a hex int and used directly as ARGB, so "FFFF0000" gives
				// opaque red; an unparsable entry throws out of the handler.
				SolidBrush brush=new SolidBrush(Color.FromArgb(int.Parse(strEntry,System.Globalization.NumberStyles.HexNumber)));
				int offsety=e.Bounds.Top-1;
                e.Graphics.FillRectangle(brush, e.Bounds.X + 4, e.Bounds.Y + 3, e.Bounds.Width - 7, e.Bounds.Height - 5);
				brush.Dispose();
			}
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// Content foreground is masked out so the base draws background, border and drop-down
			// button but not the value text, which is drawn below instead.
			paintParts &= ~DataGridViewPaintParts.ContentForeground;

			base.Paint(graphics,clipBounds,cellBounds,rowIndex,elementState,value,formattedValue,errorText,cellStyle,advancedBorderStyle,paintParts);
			
			if(cellBounds.Width>16)
			{
				// A null value or a non-hex string throws inside this block and is swallowed,
				// leaving only what the base painted.
				try
				{
					Rectangle contentBounds=this.GetContentBounds(rowIndex);
					bool isAtRight=contentBounds.X>contentBounds.Width/2;
					string strEntry=value.ToString();

					if(strEntry.StartsWith("~"))
					{
						int offsety=cellBounds.Y+cellBounds.Height/2;
                        TextRenderer.DrawText(graphics, SharedResources.TransProg(strEntry), cellStyle.Font, new Point(cellBounds.X + contentBounds.X + 2, offsety), cellStyle.ForeColor, TextFormatFlags.VerticalCenter);
					}
					else
					{
						SolidBrush brush=new SolidBrush(Color.FromArgb(int.Parse(value.ToString(),System.Globalization.NumberStyles.HexNumber)));
						int offsety=cellBounds.Y;
						// When the content area starts past half its own width, the swatch begins
						// 20 DPI-scaled pixels in and ends 4 pixels short of the right edge;
						// otherwise it starts 4 pixels in and ends 20 scaled pixels short of the
						// right.
						if(isAtRight)
						{
							graphics.FillRectangle(brush,cellBounds.X+(int)(20*SharedResources.dpi_scale),offsety+4,cellBounds.Width-(int)(20*SharedResources.dpi_scale)-4,cellBounds.Height-8);
						}
						else
						{
							graphics.FillRectangle(brush,cellBounds.X+4,offsety+4,cellBounds.Width-(int)(20*SharedResources.dpi_scale)-4,cellBounds.Height-8); 
						}
						brush.Dispose();
					}
				}
				catch
				{
				}
			}
		}
	}
}
