using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;

using ValdeVan.Common.Extensions;

using FontStyle = System.Drawing.FontStyle;

namespace ValdeVan.FluidTools.Table.Base
{
	#region class CellStyle

	/// <summary>
	/// Contains the style of a specific cell.
	/// </summary>
	public class CellStyle
	{
		/// <summary>
		/// Attribute names used by Save and Load; changing one makes stored documents load with
		/// default values for that setting.
		/// </summary>
		private static class XmlTags
		{
			public const string Name = "name";
			public const string Color = "color";
			public const string FillColor = "fill-color";
			public const string GridColor = "grid-color";
			public const string Autowrap = "auto-wrap";

			public const string FontFamily = "font";
			public const string FontSizeInCm = "height";
			public const string FontStyle = "style";
		}

		private string _name;
		public string Name
		{
			// Never returns null: a null name is stored as an empty string on first read.
			get { return _name ?? (_name = ""); }
			protected set { _name = value ?? ""; }
		}

		public Color FontColor { get; set; }
		public Color FillColor { get; set; }
		public Color BorderColor { get; set; }
		public bool Autowrap { get; set; }

		private string _fontFamily;
		public string FontFamily
		{
			get { return _fontFamily ?? (_fontFamily = ""); }
			set { _fontFamily = value ?? ""; }
		}
		public double FontSizeInCm { get; set; }
		public FontStyle FontStyle { get; set; }

		/// <summary>
		/// Reference values for saving and merging: a setting equal to its value here counts as
		/// "not set" and is neither written nor merged.
		/// </summary>
		public static readonly CellStyle DefaultStyle = new CellStyle();

		public CellStyle()
		{
			FontColor = Color.Transparent;
			FillColor = Color.Transparent;
			BorderColor = Color.Transparent;
			FontStyle = FontStyle.Regular;
		}

		public CellStyle(string name)
			: this()
		{
			Name = name;
		}

		/// <summary>
		/// Copies every setting, Name included; CreateCopy relies on this to give an independent
		/// instance.
		/// </summary>
		protected CellStyle(CellStyle rhs)
		{
			Name = rhs.Name;
			FontColor = rhs.FontColor;
			FillColor = rhs.FillColor;
			BorderColor = rhs.BorderColor;
			Autowrap = rhs.Autowrap;
			FontFamily = rhs.FontFamily;
			FontSizeInCm = rhs.FontSizeInCm;
			FontStyle = rhs.FontStyle;
		}

		public CellStyle CreateCopy()
		{
			return new CellStyle(this);
		}

		public bool Save(XmlNode xmlNode)
		{
			if (xmlNode == null || xmlNode.OwnerDocument == null)
			{
				return false;
			}

			try
			{
				// Name is left out of this flag, so a style that has only a name still returns
				// false.
				bool isStyleDefined = false;

				if (!string.IsNullOrEmpty(Name))
				{
					xmlNode.AddAttribute(XmlTags.Name, Name);
				}
				if (!string.IsNullOrEmpty(FontFamily) && !FontFamily.Equals(DefaultStyle.FontFamily))
				{
					xmlNode.AddAttribute(XmlTags.FontFamily, FontFamily);
					isStyleDefined = true;
				}
				// Font sizes within 0.001 cm of the default count as the default and are not
				// written.
				if (Math.Abs(FontSizeInCm - DefaultStyle.FontSizeInCm) > 0.001)
				{
					xmlNode.AddAttribute(XmlTags.FontSizeInCm, FontSizeInCm);
					isStyleDefined = true;
				}
				if (FontStyle != DefaultStyle.FontStyle)
				{
					xmlNode.AddAttribute(XmlTags.FontStyle, FontStyle);
					isStyleDefined = true;
				}
				// Colours are compared through ToArgb, so a named colour and an equal ARGB value
				// count as the same.
				if (FontColor.ToArgb() != DefaultStyle.FontColor.ToArgb())
				{
					xmlNode.AddAttribute(XmlTags.Color, FontColor);
					isStyleDefined = true;
				}
                if (BorderColor.ToArgb() != DefaultStyle.BorderColor.ToArgb())
				{
					xmlNode.AddAttribute(XmlTags.GridColor, BorderColor);
					isStyleDefined = true;
				}
				if (FillColor.ToArgb() != DefaultStyle.FillColor.ToArgb())
				{
					xmlNode.AddAttribute(XmlTags.FillColor, FillColor);
					isStyleDefined = true;
				}
				if (Autowrap)
				{
					xmlNode.AddAttribute(XmlTags.Autowrap, Autowrap);
					isStyleDefined = true;
				}

				return isStyleDefined;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellStyle.Save: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Each missing attribute falls back to the DefaultStyle value, so a node written by Save
		/// with nothing but defaults loads back as the default style.
		/// </summary>
		public bool Load(XmlNode xmlNode)
		{
			try
			{
				// A null node throws here and is reported through the catch, which returns false.
				Name = xmlNode.GetAttributeAsString(XmlTags.Name, "");
				FontFamily = xmlNode.GetAttributeAsString(XmlTags.FontFamily, DefaultStyle.FontFamily);
				FontSizeInCm = xmlNode.GetAttributeAsDouble(XmlTags.FontSizeInCm, DefaultStyle.FontSizeInCm);
				FontStyle = (FontStyle)xmlNode.GetAttributeAsEnum(XmlTags.FontStyle, DefaultStyle.FontStyle);
				FontColor = xmlNode.GetAttributeAsColor(XmlTags.Color, DefaultStyle.FontColor);
				BorderColor = xmlNode.GetAttributeAsColor(XmlTags.GridColor, DefaultStyle.BorderColor);
				FillColor = xmlNode.GetAttributeAsColor(XmlTags.FillColor, DefaultStyle.FillColor);
				Autowrap = xmlNode.GetAttributeAsBool(XmlTags.Autowrap, DefaultStyle.Autowrap);

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellStyle.Load: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Merges the passed style into this style.
		/// For the parts in the passed style that are set to default or transparent, the style is not modified.
		/// For all other parts this style is modified to match the passed style.
		/// So one can successively merge styles into the same style and result in style that is a combination of
		/// the individual styles with no transparent or default settings if any of the merged styles provides a
		/// non-transparent, non-default setting.
		/// </summary>
		/// <param name="styleToAdd"></param>
		public void MergeStyles(CellStyle styleToAdd)
		{
			if (styleToAdd == null)
			{
				return;
			}
			try
			{
				if (!string.IsNullOrEmpty(styleToAdd.Name))
				{
					Name = styleToAdd.Name;
				}
				if (styleToAdd.FontColor.ToArgb() != DefaultStyle.FontColor.ToArgb())
				{
					FontColor = styleToAdd.FontColor;
				}
                if (styleToAdd.FillColor.ToArgb() != DefaultStyle.FillColor.ToArgb())
                {
                    FillColor = styleToAdd.FillColor;
                }
                if (styleToAdd.BorderColor.ToArgb() != DefaultStyle.BorderColor.ToArgb())
				{
					BorderColor = styleToAdd.BorderColor;
				}
				// Unlike Save, any family that is not empty replaces the current one, even when it
				// equals the default family.
				if (!string.IsNullOrEmpty(styleToAdd.FontFamily))
				{
					FontFamily = styleToAdd.FontFamily;
				}
				if (Math.Abs(styleToAdd.FontSizeInCm - DefaultStyle.FontSizeInCm) > 0.001)
				{
					FontSizeInCm = styleToAdd.FontSizeInCm;
				}
				if (styleToAdd.FontStyle != DefaultStyle.FontStyle)
				{
					FontStyle = styleToAdd.FontStyle;
				}
				// Autowrap is taken from the merged style only when it differs from the default.
				if (styleToAdd.Autowrap != DefaultStyle.Autowrap)
				{
					Autowrap = styleToAdd.Autowrap;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellStyle.MergeStyles: " + ex.Message);
			}
		}

		/// <summary>
		/// Checks whether this CellStyle's settings are equal to those of another CellStyle.
		/// </summary>
		/// <param name="other">The other CellStyle whose settings to compare with those of this CellStyle.</param>
		/// <returns>True if the internal settings of this CellStyle are equal to those of the other CellStyle.</returns>
		public bool IsEqualTo(CellStyle other)
		{
			try
			{
				if (other == null)
				{
					return false;
				}
				else if (this == other)
				{
					return true;
				}
				else if (!string.Equals(Name, other.Name, StringComparison.Ordinal))
				{
					return false;
				}
				else if (FontColor.ToArgb() != other.FontColor.ToArgb())
				{
					return false;
				}
				else if (FillColor.ToArgb() != other.FillColor.ToArgb())
				{
					return false;
				}
				else if (BorderColor.ToArgb() != other.BorderColor.ToArgb())
				{
					return false;
				}
				else if (Autowrap != other.Autowrap)
				{
					return false;
				}
				else if (!string.Equals(FontFamily, other.FontFamily, StringComparison.Ordinal))
				{
					return false;
				}
				else if (Math.Abs(FontSizeInCm - other.FontSizeInCm) > 0.001)
				{
					return false;
				}
				else if (FontStyle != other.FontStyle)
				{
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in CellStyle.IsEqualTo: " + ex.Message);
			}

			return false;
		}
	}

	#endregion
}
