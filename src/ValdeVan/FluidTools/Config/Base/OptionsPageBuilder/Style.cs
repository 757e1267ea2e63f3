using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
  /// <summary>
  /// This class is used to describe a single style that is inherited from the original <see cref="Group"/> 
  /// up to this <see cref="Row"/>. Any of the options may be left uninitialized and will then be inherited
  /// from the parent <see cref="Group"/>. Setting a value other than null to it indicates that the
  /// corresponding option overrides the inheritance.
  /// </summary>
  public class Style
  {
    /// <summary>
    /// Attribute names written on the element that carries this style.
    /// </summary>
    private static class XmlTags
    {
      public static string FontFamily = "font-family";
      public static string FontSize = "font-size";
      public static string FontStyle = "font-style";
      public static string Color = "color";
      public static string BackColor = "back-color";
      public static string BorderColor = "border-color";
      public static string BorderSize = "border-size";
      public static string Border = "border";
      public static string ContentAlignment = "align";
    }

    #region Public properties

    /// <summary>
    /// The identification of this style.
    /// </summary>
    public string Ident { get; set; }

    /// <summary>
    /// Specifies inside spaces between the items in this instance.
    /// </summary>
    public Margin Margin { get { return _margin ?? (_margin = new Margin()); } set { _margin = value; } }
    private Margin _margin;

    /// <summary>
    /// Specifies additional spaces around the items in this instance.
    /// </summary>
    public Padding Padding { get { return _padding ?? (_padding = new Padding()); } set { _padding = value; } }
    private Padding _padding;

    /// <summary>
    /// The name of the font familiy to use. Setting a value of this property to empty or null means to
    /// inherit the parent setting (usually the page setting).
    /// </summary>
    public string FontFamily { get; set; }

    /// <summary>
    /// The size of the font to use. Setting a value of this property to null means to
    /// inherit the parent setting (usually the page setting).
    /// </summary>
    public double? FontSize { get; set; }

    /// <summary>
    /// The font attributes like bold, etc. Setting a value of this property to null means to
    /// inherit the parent setting (usually the page setting).
    /// </summary>
    public FontStyle? FontStyle { get; set; }

    /// <summary>
    /// The foreground color to use. Setting a value of this property to null means to
    /// inherit the parent setting (usually the page setting).
    /// </summary>
    public Color? Color { get; set; }

    /// <summary>
    /// The background color to use. Setting a value of this property to null means to
    /// inherit the parent setting (usually the page setting).
    /// </summary>
    public Color? BackColor { get; set; }

    /// <summary>
    /// The border color to use. Setting a value of this property to null means to
    /// inherit the parent setting (usually the page setting).
    /// </summary>
    public Color? BorderColor { get; set; }

    /// <summary>
    /// The size of the border. Setting a value of this property to null means to
    /// inherit the parent setting (usually the page setting).
    /// </summary>
    public double? BorderSize { get; set; }

    /// <summary>
    /// The borders to draw for any cell in this instance. Setting a value of this property to null means to
    /// inherit the parent setting (usually the page setting).
    /// </summary>
    public CellBorder? BordersToDraw { get; set; }

    public ContentAlignment? ContentAlignment { get; set; }

    #endregion

    #region Ctors

    public Style() : this(null) { }

    /// <summary>
    /// Ident becomes the attribute named by the caller of WriteTo; a null or empty Ident writes no
    /// such attribute.
    /// </summary>
    public Style(string ident)
    {
      Ident = ident;
    }

    #endregion

    #region Content methods

    /// <summary>
    /// attributeNameForIdent lets a page write the ident as "ident" and a group element write it as
    /// "style".
    /// </summary>
    internal virtual void WriteTo(XmlWriter writer, string attributeNameForIdent)
    {
      if (writer == null)
        return;

      if (!string.IsNullOrEmpty(Ident))
        writer.WriteAttributeString(attributeNameForIdent, Ident);

      if (!string.IsNullOrEmpty(FontFamily))
        writer.WriteAttributeString(XmlTags.FontFamily, FontFamily);
      if (FontSize != null)
        writer.WriteAttributeString(XmlTags.FontSize, FontSize.Value.ToString(CultureInfo.InvariantCulture));

      // Enum names are lowercased; for combined flags the comma-separated list, e.g. "bold,
      // italic", is lowercased as a whole.
      if (FontStyle != null)
        writer.WriteAttributeString(XmlTags.FontStyle, FontStyle.ToString().ToLowerInvariant());

      if (Color != null)
        writer.WriteAttributeString(XmlTags.Color, ConvertColorToHexString(Color.Value));

      if (BackColor != null)
        writer.WriteAttributeString(XmlTags.BackColor, ConvertColorToHexString(BackColor.Value));

      if (BorderColor != null)
        writer.WriteAttributeString(XmlTags.BorderColor, ConvertColorToHexString(BorderColor.Value));

      if (BorderSize != null)
        writer.WriteAttributeString(XmlTags.BorderSize, BorderSize.Value.ToString(CultureInfo.InvariantCulture));

      if (BordersToDraw != null)
        writer.WriteAttributeString(XmlTags.Border, BordersToDraw.ToString().ToLowerInvariant());

      if (ContentAlignment != null)
        writer.WriteAttributeString(XmlTags.ContentAlignment, ContentAlignment.ToString().ToLowerInvariant());

      // Margin and padding are written only if they were set or read through their properties,
      // which create them on first read.
      if (_margin != null)
        _margin.WriteTo(writer);

      if (_padding != null)
        _padding.WriteTo(writer);
    }

    #endregion

    #region Protected methods

    protected string ConvertColorToHexString(Color valueToConvert)
    {
      // ARGB order with alpha first. For example, opaque red is written as #FFFF0000.
      return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", valueToConvert.A, valueToConvert.R, valueToConvert.G, valueToConvert.B);
    }
    #endregion

    /// <summary>
    /// Flags: values combine bitwise. For example, Top | Left = 5, and All = 15.
    /// </summary>
    [Flags]
    public enum CellBorder
    {
      None = 0,
      Top = 1,
      Bottom = 2,
      Left = 4,
      Right = 8,
      Horizontal = Top | Bottom,
      Vertical = Left | Right,
      All = Top | Bottom | Left | Right
    }
  }
}
