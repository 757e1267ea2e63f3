namespace FTPDFlib
{
	/// <summary>Vertical alignment of text in FTPdfDoc.DrawText, coded 0, 1, 2 as callers pass it.</summary>
	public enum VerticalAlignment
	{
		Top = 0,
		Center = 1,
		Bottom = 2
	}

	/// <summary>Horizontal alignment of text in FTPdfDoc.DrawText, coded 0, 1, 2 as callers pass it.</summary>
	public enum HorizontalAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}
}
