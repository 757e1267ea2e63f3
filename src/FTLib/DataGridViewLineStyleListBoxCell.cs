using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;


namespace FTLib
{
	/// <summary>
	/// Combo-box cell that previews line styles: "~" entries are translated text, "Width&lt;n&gt;"
	/// entries are drawn as a pen of that width, anything else as a dashed pattern looked up by
	/// name.
	/// </summary>
	public class DataGridViewLineStyleListBoxCell:DataGridViewComboBoxCell
	{

		public class DataGridViewLineStyleListBoxColumn:DataGridViewComboBoxColumn
		{
			public DataGridViewLineStyleListBoxColumn():base()
			{
				this.CellTemplate=new DataGridViewLineStyleListBoxCell();
			}
		}

		public override object Clone()
		{
			DataGridViewLineStyleListBoxCell cell=(DataGridViewLineStyleListBoxCell)base.Clone();
			return cell;
		}

		private static int scale(double x, double dpi_scale)
		{
			return (int)(x * dpi_scale);
		}

		public static void DataGridView_DrawItem(object sender,DrawItemEventArgs e)
		{
			if(sender.GetType()!=(typeof(DataGridViewComboBoxEditingControl)))
				return;

			Graphics g =e.Graphics;
			// Scaling never goes below 1, so layouts on 96 DPI or lower keep their pixel sizes.
			double dpi_scale = Math.Max(1f, e.Graphics.DpiX / 96f);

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
				// Centres against the control height, not the item bounds, so every item row uses
				// the same vertical offset.
				int offsety=e.Bounds.Y+((ComboBox)sender).Height/2-scale(2,dpi_scale);
                TextRenderer.DrawText(e.Graphics, SharedResources.TransProg(strEntry), e.Font, new Point(e.Bounds.X + 2, offsety), ((ComboBox)sender).ForeColor, TextFormatFlags.VerticalCenter);
			}
			else
			{
				int offsety=e.Bounds.Top-1;
				if(strEntry.StartsWith("Width"))
				{
					// The number after "Width" is doubled for the pen; "Width1.5" draws 3 pixels
					// wide. The clamp to 1 below comes after the pen is made, so it does not
					// affect this drawing.
					float width = float.Parse(strEntry.Substring(5), CultureInfo.InvariantCulture) * 2;
					Pen line_pen=(width==1)?new Pen(((ComboBox)sender).ForeColor):new Pen(((ComboBox)sender).ForeColor,width);
					if(width < 1)
					{
						width = 1;
					}
					// The line starts 28 scaled pixels in to leave room for the numeric label
					// drawn at the left.
					e.Graphics.DrawLine(line_pen,e.Bounds.X + scale(28,dpi_scale), offsety + ((ComboBox)sender).Height / 2, ((ComboBox)sender).Width - scale(4,dpi_scale), offsety + ((ComboBox)sender).Height / 2);
					// The label is the raw width divided by 6, rounded to two places: "Width3"
					// shows 0.5.
					double text = Math.Round((float.Parse(strEntry.Substring(5), CultureInfo.InvariantCulture)/6f) ,2);
					StringFormat format = new StringFormat();
					format.LineAlignment = StringAlignment.Center;
					e.Graphics.DrawString(text.ToString(), e.Font, new SolidBrush(((ComboBox)sender).ForeColor), e.Bounds.X+scale(2,dpi_scale), offsety + ((ComboBox)sender).Height / 2, format);
					line_pen.Dispose();
				}
				else
				{
					Pen line_pen = SharedResources.GetPen(1, ((ComboBox)sender).ForeColor, 1, FT.LineStyleParse(strEntry, LineStyle.STY_STDLINE));
				e.Graphics.DrawLine(line_pen, e.Bounds.X + scale(4,dpi_scale), offsety + ((ComboBox)sender).Height / 2, ((ComboBox)sender).Width - scale(4,dpi_scale), offsety + ((ComboBox)sender).Height / 2);
				}
			}
		}

		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, System.Windows.Forms.DataGridViewElementStates elementState, object value, object formattedValue, string errorText, System.Windows.Forms.DataGridViewCellStyle cellStyle, System.Windows.Forms.DataGridViewAdvancedBorderStyle advancedBorderStyle, System.Windows.Forms.DataGridViewPaintParts paintParts)
		{
				// Same minimum-1 DPI factor as the drop-down handler, taken from the cell's
				// graphics.
				double dpi_scale = Math.Max(1f, graphics.DpiX / 96f);

			paintParts &= ~System.Windows.Forms.DataGridViewPaintParts.ContentForeground;

			base.Paint(graphics,clipBounds,cellBounds,rowIndex,elementState,value,formattedValue,errorText,cellStyle,advancedBorderStyle,paintParts);
			
			if(cellBounds.Width > 16)
			{
				try
				{
					bool isAtRight = this.ContentBounds.X > this.ContentBounds.Width / 2;
					string strEntry = this.Value.ToString();

					if(strEntry.StartsWith("~"))
					{
						int offsety = cellBounds.Y + cellBounds.Height / 2;
                        TextRenderer.DrawText(graphics, SharedResources.TransProg(strEntry), cellStyle.Font, new Point(cellBounds.X + this.ContentBounds.X + 2, offsety), cellStyle.ForeColor, TextFormatFlags.VerticalCenter);
					}
					else
					{
						int offsetx=cellBounds.X+scale(4,dpi_scale);
						int offset_y=cellBounds.Y+cellBounds.Height/2;
						// The right end stops 24 scaled pixels short, leaving space for the
						// drop-down button.
						int offsetx1=cellBounds.X+cellBounds.Width-scale(24,dpi_scale);
						int offset_y1=cellBounds.Y+cellBounds.Height/2;

						// A button on the left pushes both ends right by its scaled width, as in
						// the colour cell.
						if(isAtRight)
						{
							offsetx+=scale(20,dpi_scale);
							offsetx1+=scale(20,dpi_scale);
						}
						if(strEntry.StartsWith("Width"))
						{
							float width = float.Parse(strEntry.Substring(5))*2;
							// Unlike the drop-down handler, the minimum width of 1 is applied
							// before the pen is created here.
							if(width<1)
							{
								width=1;
							}
							Pen line_pen=(width==1)?new Pen(cellStyle.ForeColor):new Pen(cellStyle.ForeColor,width);
							graphics.DrawLine(line_pen, offsetx + scale(24,dpi_scale), offset_y, offsetx1, offset_y1);
							double text = Math.Round((float.Parse(strEntry.Substring(5))/6f) ,2);
							StringFormat format = new StringFormat();
							format.LineAlignment = StringAlignment.Center;
							graphics.DrawString(text.ToString(),cellStyle.Font,new SolidBrush(cellStyle.ForeColor), offsetx, offset_y,format);
							line_pen.Dispose();
						}
						else
						{
							Pen line_pen = SharedResources.GetPen(1, cellStyle.ForeColor, 1, FT.LineStyleParse(strEntry, LineStyle.STY_STDLINE));
							graphics.DrawLine(line_pen, offsetx, offset_y, offsetx1, offset_y1);
						}

					}
				}
				catch
				{
				}
			}
		}
	}
}
