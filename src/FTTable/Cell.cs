using System;

namespace FTTable
{
	/// <summary>
	/// Base of the table cells (text, link, contact cells and nested tables). A cell builds its
	/// primitives in UpdateRenderings, in coordinates local to the cell.
	/// </summary>
	public class Cell : StyledCell
	{
		/// <summary>
		/// Text margins of the cell. A value below -0.5 means unset, so the cell style's margin
		/// applies (see Table.fixTable).
		/// </summary>
		public double MarginTop = -1d, MarginLeft = -1d, MarginRight = -1d, MarginBottom = -1d;

		/// <summary>
		/// Drawn size, set by PrepareDraw: the widths and heights of the spanned columns and rows
		/// as the table reports them, so a cell covered by a merge or lying in a hidden row
		/// measures 0.
		/// </summary>
		public double PixelWidth { get; private set; }
		public double PixelHeight { get; private set; }

		public Cell()
		{
		}

		/// <summary>
		/// Drops the primitives of the previous drawing and measures the cell.
		/// </summary>
		protected void PrepareDraw()
		{
			ClearRenderings();

			Table table = ParentTable;
			if (table == null)
			{
				PixelWidth = Width;
				PixelHeight = Height;
				return;
			}

			double width = 0, height = 0;
			for (int column = Column; column < Column + ColumnSpan; ++column)
				width += table.GetColumnWidth(column);
			for (int row = Row; row < Row + RowSpan; ++row)
				height += table.GetRowHeight(row);
			PixelWidth = width;
			PixelHeight = height;
		}
	}
}
