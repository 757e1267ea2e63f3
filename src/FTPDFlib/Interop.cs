using System;
using System.Runtime.InteropServices;

namespace FTPDFlib
{
	/// <summary>
	/// The gdi32 functions FTPdfDoc and FontResolver call. Mono maps gdi32 to libgdiplus, which has
	/// none of them; there a font handle stays with its owner and every text counts as covered by
	/// the wanted font.
	/// </summary>
	internal static class Interop
	{
		/// <summary>SelectObject's error value, (HGDIOBJ)-1.</summary>
		internal static readonly UIntPtr HGDI_ERROR = new UIntPtr(UIntPtr.Size == 8 ? ulong.MaxValue : uint.MaxValue);

		private const uint GDI_ERROR = 0xFFFFFFFF;
		private const uint GGI_MARK_NONEXISTING_GLYPHS = 1;

		private static readonly bool isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

		[DllImport("gdi32.dll")]
		internal static extern UIntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("gdi32.dll")]
		internal static extern uint GetFontData(IntPtr hdc, uint dwTable, uint dwOffset, byte[] lpvBuffer, uint cbData);

		[DllImport("gdi32.dll", EntryPoint = "SelectObject")]
		private static extern IntPtr SelectFont(IntPtr hdc, IntPtr hfont);

		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		private static extern bool DeleteObjectGdi(IntPtr hObject);

		[DllImport("gdi32.dll")]
		private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		private static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		private static extern uint GetGlyphIndicesW(IntPtr hdc, string lpstr, int c, [Out] ushort[] pgi, uint fl);

		internal static bool DeleteObject(IntPtr hObject)
		{
			return isWindows && DeleteObjectGdi(hObject);
		}

		/// <summary>True when the font of the HFONT has a glyph for every character of the text.</summary>
		internal static bool FontHasAllGlyphs(string text, IntPtr hFont)
		{
			if (!isWindows || string.IsNullOrEmpty(text))
				return true;

			IntPtr hdc = CreateCompatibleDC(IntPtr.Zero);
			try
			{
				IntPtr old_font = SelectFont(hdc, hFont);
				ushort[] indices = new ushort[text.Length];
				uint count = GetGlyphIndicesW(hdc, text, text.Length, indices, GGI_MARK_NONEXISTING_GLYPHS);
				SelectFont(hdc, old_font);
				return count != GDI_ERROR && Array.IndexOf(indices, (ushort)0xFFFF) < 0;
			}
			finally
			{
				DeleteDC(hdc);
			}
		}
	}
}
