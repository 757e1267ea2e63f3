using System;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// How a table is placed and exported in a drawing: layer, anchoring, scale, rotation, rows per
	/// page, repeated header rows and the font and spacing factors. Table2D writes only the values
	/// that differ from Default and reads missing ones back as Default.
	/// </summary>
	public class DisplayProperties
	{
		public static readonly DisplayProperties Default = new DisplayProperties();

		public int DrawingLayer { get; set; }
		public bool AnchorRight { get; set; }
		public bool AnchorBottom { get; set; }
		public double ScaleX { get; set; } = 1.0;
		public double ScaleY { get; set; } = 1.0;
		public double Rotation { get; set; }
		/// <summary>
		/// Rows per exported page; 0 exports all rows.
		/// </summary>
		public int NumberOfRows { get; set; }
		public double RowHeightForExport { get; set; }
		/// <summary>
		/// Number of top rows repeated on every exported page.
		/// </summary>
		public int RepeatRows { get; set; }
		public double FontSizeFactor { get; set; } = 1.0;
		public double AdditionalLineSpaceFactor { get; set; }
		public double AdditionalCellSpaceFactor { get; set; }
		/// <summary>
		/// The table's header is shown, and it is shown in the drawing frame's foreground (FTLib's text
		/// box label placement reads both, as for its other tables' header_visible / show_in_cc_fg).
		/// </summary>
		public bool HeaderVisible { get; set; }
		public bool ShowInFrameForeground { get; set; }

		public DisplayProperties CreateCopy()
		{
			return (DisplayProperties)MemberwiseClone();
		}

		public bool IsEqualTo(DisplayProperties other)
		{
			if (other == null)
				return false;
			return DrawingLayer == other.DrawingLayer && AnchorRight == other.AnchorRight && AnchorBottom == other.AnchorBottom
				&& ScaleX == other.ScaleX && ScaleY == other.ScaleY && Rotation == other.Rotation
				&& NumberOfRows == other.NumberOfRows && RowHeightForExport == other.RowHeightForExport && RepeatRows == other.RepeatRows
				&& FontSizeFactor == other.FontSizeFactor && AdditionalLineSpaceFactor == other.AdditionalLineSpaceFactor
				&& AdditionalCellSpaceFactor == other.AdditionalCellSpaceFactor
				&& HeaderVisible == other.HeaderVisible && ShowInFrameForeground == other.ShowInFrameForeground;
		}
	}
}
