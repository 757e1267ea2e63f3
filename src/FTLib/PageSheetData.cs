/*
 * Holds page sheet size and margin data as value-type structs whose lengths are stored in the unit
 * named by their unit field. Properties without a suffix read and write millimetres through
 * FTConvert, the Inch properties read inches, and the Px properties turn inches into pixels at 4
 * pixels per millimetre. SetDefault puts each struct into a known starting state.
 */
namespace FTLib
{
	public struct PageSheetData
	{
		public double margin_left;
		public double margin_top;
		public double margin_right;
		public double margin_bottom;

		public double width;
		public double height;
		public bool landscape;
		public bool use_frame;

		public FTUnitLength unit;
		public WriteBackToken sheet_style;

		public PageSheetData Clone()
		{
			PageSheetData c = (PageSheetData)MemberwiseClone();
			return c;
		}

		/// <summary>
		/// Reads width converted from unit to millimetres; the setter converts a millimetre value
		/// back into unit, so the stored figure keeps its unit.
		/// </summary>
		public double Width
		{
			get
			{
				return FTConvert.LengthValue2mm(width, unit);
			}

			set
			{
				width = FTConvert.mm2Length(value, unit);
			}
		}

		public double WidthInch
		{
			get
			{
				return FTConvert.LengthValue2inch(width, unit);
			}
		}

		/// <summary>
		/// Inches times 25.4 is millimetres, so this is 4 pixels per millimetre: a 210 mm width
		/// gives 840.
		/// </summary>
		public double WidthPx
		{
			get
			{
				return WidthInch * 25.4 * 4;
			}
		}

		public double Height
		{
			get
			{
				return FTConvert.LengthValue2mm(height, unit);
			}

			set
			{
				height = FTConvert.mm2Length(value, unit);
			}
		}

		public double HeightInch
		{
			get
			{
				return FTConvert.LengthValue2inch(height, unit);
			}
		}

		public double HeightPx
		{
			get
			{
				return HeightInch * 25.4 * 4;
			}
		}


		/// <summary>
		/// In landscape the width and height swap roles, so the A4 default becomes 1188 x 840
		/// instead of 840 x 1188.
		/// </summary>
		public SizeD GetSizePx()
		{
			if (landscape)
			{
				return new SizeD(HeightPx, WidthPx);
			}
			else
			{
				return new SizeD(WidthPx, HeightPx);
			}
		}

		/// <summary>
		/// Sets A4 portrait in millimetres with margins of 10 on each side and the frame on;
		/// sheet_style is left as it was.
		/// </summary>
		public void SetDefault()
		{
			margin_left = 10;
			margin_top = 10;
			margin_right = 10;
			margin_bottom = 10;

			width = 210;
			height = 297;
			landscape = false;
			use_frame = true;
			unit = FTUnitLength.Unit_mm;
		}
	}

	/// <summary>
	/// Same storage pattern as the sheet size: each of the four sides is kept in unit and exposed
	/// in millimetres, inches and pixels.
	/// </summary>
	public struct PageMarginData
	{
		public double left;
		public double top;
		public double right;
		public double bottom;

		public FTUnitLength unit;

		public double Left
		{
			get
			{
				return FTConvert.LengthValue2mm(left, unit);
			}

			set
			{
				left = FTConvert.mm2Length(value, unit);
			}
		}

		public double LeftInch
		{
			get
			{
				return FTConvert.LengthValue2inch(left, unit);
			}
		}

		/// <summary>
		/// Converts the stored value to inches first, so the result is in pixels for any stored
		/// unit.
		/// </summary>
		public double LeftPx
		{
			get
			{
				return LeftInch * 25.4 * 4;
			}
		}

		public double Top
		{
			get
			{
				return FTConvert.LengthValue2mm(top, unit);
			}

			set
			{
				top = FTConvert.mm2Length(value, unit);
			}
		}

		public double TopInch
		{
			get
			{
				return FTConvert.LengthValue2inch(top, unit);
			}
		}


		public double TopPx
		{
			get
			{
				return TopInch * 25.4 * 4;
			}
		}

		public double Right
		{
			get
			{
				return FTConvert.LengthValue2mm(right, unit);
			}

			set
			{
				right = FTConvert.mm2Length(value, unit);
			}
		}

		public double RightInch
		{
			get
			{
				return FTConvert.LengthValue2inch(right, unit);
			}
		}

		public double RightPx
		{
			get
			{
				return RightInch * 25.4 * 4;
			}
		}

		public double Bottom
		{
			get
			{
				return FTConvert.LengthValue2mm(bottom, unit);
			}

			set
			{
				bottom = FTConvert.mm2Length(value, unit);
			}
		}

		public double BottomInch
		{
			get
			{
				return FTConvert.LengthValue2inch(bottom, unit);
			}
		}

		public double BottomPx
		{
			get
			{
				return BottomInch * 25.4 * 4;
			}
		}

		/// <summary>
		/// Zero on every side, in millimetres.
		/// </summary>
		public void SetDefault()
		{
			left = 0;
			top = 0;
			right = 0;
			bottom = 0;
			unit = FTUnitLength.Unit_mm;
		}

		public PageMarginData Clone()
		{
			PageMarginData newmgn = (PageMarginData)this.MemberwiseClone();
			return newmgn;
		}
	}
}
