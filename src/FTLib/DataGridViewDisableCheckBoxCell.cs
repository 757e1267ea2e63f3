/*
 * Provides a DataGridView check-box cell that can be drawn greyed out. While Enabled is false,
 * which is the default, Paint draws the background, border and a centred disabled check glyph
 * itself and skips the base painting; once Enabled is true it paints as a normal check-box cell.
 * Clone carries Enabled over to copies, and the nested column uses this cell as its template.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace FTLib
{
	public class DataGridViewDisableCheckBoxCell:DataGridViewCheckBoxCell
	{
		public class DataGridViewDisableCheckBoxColumn:DataGridViewCheckBoxColumn
		{
			public DataGridViewDisableCheckBoxColumn():base()
			{
				this.CellTemplate=new DataGridViewDisableCheckBoxCell();
			}
		}

		private bool _enabled=false;

		public bool Enabled
		{
			get
			{
				return (_enabled);
			}
			set
			{
				_enabled=value;
			}
		}

		/// <summary>
		/// These styles are static, so one instance is shared by every cell of this type.
		/// </summary>
		public static DataGridViewCellStyle disabled_style=new DataGridViewCellStyle();
		public static DataGridViewCellStyle enabled_style=new DataGridViewCellStyle();

		public override object Clone()
		{
			DataGridViewDisableCheckBoxCell cell=(DataGridViewDisableCheckBoxCell)base.Clone();
			cell.Enabled=Enabled;
			return cell;
		}

		public DataGridViewDisableCheckBoxCell():base()
		{

			_enabled = false;

			// Each new cell takes the shared disabled style and then sets its colours again, so a
			// change to disabled_style shows in every cell still using it.
			this.Style = disabled_style;
			disabled_style.BackColor=SystemColors.ControlLight;
			disabled_style.SelectionForeColor=SystemColors.WindowText;
			disabled_style.SelectionBackColor=SystemColors.ControlLight;
			disabled_style.SelectionForeColor=SystemColors.WindowText;

		}
		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{

			if(!_enabled)
			{
				// Background and border are drawn only if the caller asked for those paint parts,
				// as the base cell does.
				if((paintParts & DataGridViewPaintParts.Background)==DataGridViewPaintParts.Background)
				{
					SolidBrush cellBackground=new SolidBrush(cellStyle.BackColor);
					graphics.FillRectangle(cellBackground,cellBounds);
					cellBackground.Dispose();
				}

				if((paintParts & DataGridViewPaintParts.Border)==DataGridViewPaintParts.Border)
				{
					PaintBorder(graphics,clipBounds,cellBounds,cellStyle,advancedBorderStyle);
				}

				// A null, false or otherwise unchecked value draws unchecked.
				CheckBoxState state=(((value is bool && (bool)value) || (value is CheckState && (CheckState)value==CheckState.Checked))?CheckBoxState.CheckedDisabled:CheckBoxState.UncheckedDisabled);
				Size glyphSize=CheckBoxRenderer.GetGlyphSize(graphics,state);
				Point glyphLocation=new Point(cellBounds.X,cellBounds.Y);
				// The glyph is centred with integer division, so a 13-pixel glyph in a
				// 60-pixel-wide cell lands at X+23.
				glyphLocation.X+=(cellBounds.Width-glyphSize.Width)/2;
				glyphLocation.Y+=(cellBounds.Height-glyphSize.Height)/2;

				if((glyphSize.Width+4)<cellBounds.Width)		// Don't paint check box if cell width is too narrow
				{
					CheckBoxRenderer.DrawCheckBox(graphics,glyphLocation,state);
				}
			}
			else
			{
				base.Paint(graphics,clipBounds,cellBounds,rowIndex,elementState,value,formattedValue,errorText,cellStyle,advancedBorderStyle,paintParts);
			}
		}
	}
}
