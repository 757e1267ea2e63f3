using System.Drawing;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// The style values Table2D.ApplyUniformStyle gives to the whole table. Setting a value marks
	/// it as to be changed; values never set are left as they are.
	/// </summary>
	public class StyleChangeParams
	{
		private Color m_FontColor;
		private Color m_BorderColor;
		private string m_FontFamily;
		private double m_FontSize;
		private FontStyle m_FontStyle;

		public Color FontColor { get { return m_FontColor; } set { m_FontColor = value; ChangeFontColor = true; } }
		public Color BorderColor { get { return m_BorderColor; } set { m_BorderColor = value; ChangeBorderColor = true; } }
		public string FontFamily { get { return m_FontFamily; } set { m_FontFamily = value; ChangeFontFamily = true; } }
		public double FontSize { get { return m_FontSize; } set { m_FontSize = value; ChangeFontSize = true; } }
		public FontStyle FontStyle { get { return m_FontStyle; } set { m_FontStyle = value; ChangeFontStyle = true; } }

		public bool ChangeFontColor { get; private set; }
		public bool ChangeBorderColor { get; private set; }
		public bool ChangeFontFamily { get; private set; }
		public bool ChangeFontSize { get; private set; }
		public bool ChangeFontStyle { get; private set; }

		/// <summary>
		/// Whether a font size change also scales row heights and column widths by the same factor.
		/// </summary>
		public bool ScaleRowsAndColumns { get; set; } = true;
	}

	/// <summary>
	/// The distinct style values found in a table (Table2D.CollectUsedTableStyles).
	/// </summary>
	public class UsedTableStyles
	{
		public System.Collections.Generic.List<Color> FontColors { get; } = new System.Collections.Generic.List<Color>();
		public System.Collections.Generic.List<Color> BorderColors { get; } = new System.Collections.Generic.List<Color>();
		public System.Collections.Generic.List<string> FontFamilies { get; } = new System.Collections.Generic.List<string>();
		public System.Collections.Generic.List<double> FontSizes { get; } = new System.Collections.Generic.List<double>();
		public System.Collections.Generic.List<FontStyle> FontStyles { get; } = new System.Collections.Generic.List<FontStyle>();
	}

	/// <summary>
	/// Outcome of Table2D.CheckSubTableInsertion.
	/// </summary>
	public enum InsertionResult
	{
		Success,
		InvalidArguments,
		InvalidInsertionPosition,
		NotPossibleWithMergedCells,
		NotEnoughSpaceAtTarget
	}
}
