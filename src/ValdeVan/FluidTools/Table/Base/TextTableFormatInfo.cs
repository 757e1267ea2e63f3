/*
 * Holds optional text format values, each with a Has... property that reports whether it is set.
 * Unset means Color.Empty for colors, a null or empty family, a non-positive size, or a style that
 * was never assigned.
 */
using System;
using System.Drawing;

namespace ValdeVan.FluidTools.Table.Base
{
	public class TextTableFormatInfo
	{
		protected double m_FontSizeInPoints;
		protected FontStyle m_FontStyle;
		protected bool m_HasFontStyle;

		public Color FontColor { get; set; }
		public Color BorderColor { get; set; }
		public string FontFamily { get; set; }
		public double FontSizeInPoints
		{
			get
			{
				return m_FontSizeInPoints;
			}
			set
			{
				// Non-positive values are ignored, so the constructor's -1 leaves the field at 0
				// and HasFontSize false. A positive size, once set, cannot be cleared again.
				if (value > 0.0)
				{
					m_FontSizeInPoints = value;
				}
			}
		}
		public FontStyle FontStyle
		{
			get
			{
				return m_FontStyle;
			}
			set
			{
				m_FontStyle = value;
				// FontStyle has no unset value of its own, since Regular is 0, so a flag records
				// that a style was assigned.
				m_HasFontStyle = true;
			}
		}
		public bool InheritDefaultsValues { get; set; }

		public bool HasFontColor { get { return FontColor != Color.Empty; } }
		public bool HasBorderColor { get { return BorderColor != Color.Empty; } }
		public bool HasFontFamily { get { return !String.IsNullOrEmpty(FontFamily); } }
		public bool HasFontSize { get { return FontSizeInPoints > 0.0; } }
		public bool HasFontStyle { get { return m_HasFontStyle; } }


		public TextTableFormatInfo()
		{
			this.FontColor = Color.Empty;
			this.BorderColor = Color.Empty;
			this.FontFamily = null;
			this.FontSizeInPoints = -1.0;
			this.InheritDefaultsValues = true;
		}


	}
}
