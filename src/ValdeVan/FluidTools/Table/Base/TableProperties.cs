using ValdeVan.Common.Extensions;
using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Table.Base
{
  /// <summary>
  /// Encapsulates all the table properties including both printing and display 
  /// appearance information.
  /// </summary>
  public class TableProperties
  {
    #region Drawing- and scaling properties

    #region DrawingLayer

    /// <summary>
    /// Gets or sets the drawing layer for the table.
    /// </summary>
    /// <value>The drawing layer.</value>
    public int DrawingLayer
    {
      get { return _layer; }
      set
      {
        // Layers outside 0 to 255 fall back to 1, not to the nearest bound; e.g. 300 becomes 1.
        if ((value < 0) || (value > 255))
          _layer = 1;
        else
          _layer = value;
      }
    }
    /// <summary>
    /// Internal property backing.
    /// </summary>
    private int _layer;

    #endregion


    #region PrintCellBackground

    /// <summary>
    /// Gets or sets a value indicating whether to draw cell's background while printing
    /// </summary>
    public bool PrintCellBackground { get; set; }

    #endregion


    #region PrintText

    /// <summary>
    /// Gets or sets a value indicating whether to print cell text too.
    /// </summary>
    public bool PrintText { get; set; }

    #endregion


    #region ScaleX

    /// <summary>
    /// Gets or sets the horizontal scale value.
    /// </summary>
    public double ScaleX { get; set; }

    #endregion


    #region ScaleY

    /// <summary>
    /// Gets or sets the vertical scale value.
    /// </summary>
    public double ScaleY { get; set; }

    #endregion


    #region SpaceBetweenText

    /// <summary>
    /// Gets or sets the space between text in pixels.
    /// </summary>
    public double SpaceBetweenText { get; set; }

    #endregion


    #region DrawingMargin

    /// <summary>
    /// Gets or sets the margin used in layout.
    /// </summary>
    public int DrawingMargin
    {
      get { return _margin; }
      set
      {
        // Negative margins are stored as 0.
        if (value <= 0)
          _margin = 0;
        else
          _margin = value;
      }
    }
    /// <summary>
    /// Internal property backing.
    /// </summary>
    private int _margin;

    #endregion


    #region ImageSpacing & ImagePosition

    /// <summary>
    /// Gets or sets the image spacing value.
    /// </summary>
    public double ImageSpacing { get; set; }

    /// <summary>
    /// Gets or sets the image position value.
    /// </summary>
    public int ImagePosition { get; set; }

    #endregion


    #region FontSizeFactor

    /// <summary>
    /// Factor that is multiplied by the current text font size.
    /// </summary>
    public double FontSizeFactor
    {
      get { return _fontSizeFactor; }
      set
      {
        // The factor is clamped to 0.01 through 10; e.g. 0 becomes 0.01 and 25 becomes 10, so text
        // never shrinks to zero size.
        if (value <= 0.01)
          _fontSizeFactor = 0.01;
        else if (value <= 10.0)
          _fontSizeFactor = value;
        else
          _fontSizeFactor = 10.0;
      }

    }
    /// <summary>
    /// Internal property backing.
    /// </summary>
    private double _fontSizeFactor;

    #endregion


    #region AdditionalLineSpaceFactor

    /// <summary>
    /// Gets or sets the additional line space factor.
    /// </summary>
    public double AdditionalLineSpaceFactor
    {
      get { return _addLinespaceFactor; }
      set
      {
        // Extra line space is clamped to 0 through 10, so negative values never reduce spacing.
        if (value <= 0.0)
          _addLinespaceFactor = 0.0;
        else if (value <= 10)
          _addLinespaceFactor = value;
        else
          _addLinespaceFactor = 10;
      }

    }

    /// <summary>
    /// Internal property backing.
    /// </summary>
    private double _addLinespaceFactor;

    #endregion


    #region AdditionalCellSpaceFactor

    /// <summary>
    /// Gets or sets the additional cell space factor.
    /// </summary>
    public double AdditionalCellSpaceFactor
    {
      get { return _addCellspaceFactor; }
      set
      {
        // Extra cell space is clamped to 0 through 10, like the line space factor.
        if (value <= 0.0)
          _addCellspaceFactor = 0.0;
        else if (value <= 10)
          _addCellspaceFactor = value;
        else
          _addCellspaceFactor = 10;
      }
    }

    /// <summary>
    /// Internal property backing.
    /// </summary>
    private double _addCellspaceFactor;

    #endregion

    #endregion


    #region Constructors

    // Shared instance with default property values
    public static readonly TableProperties Default = new TableProperties();

    /// <summary>
    /// Both print flags keep their default false; all other values are set through the clamping
    /// setters.
    /// </summary>
    public TableProperties()
    {
      DrawingLayer = 1;
      ScaleX = 1.0;
      ScaleY = 1.0;
      SpaceBetweenText = 0.0;
      DrawingMargin = 0;
      ImagePosition = 0;
      AdditionalLineSpaceFactor = 0.0;
      AdditionalCellSpaceFactor = 0.0;
      FontSizeFactor = 1.0;
      ImageSpacing = 0.0;
    }

    #endregion


    #region Copy constructor, CreateCopy() & IsEqualTo(TableProperties other)

    /// <summary>
    /// Values are copied through the setters; they were already clamped, so the copy matches the
    /// source.
    /// </summary>
    protected TableProperties(TableProperties copy)
    {
      DrawingLayer = copy.DrawingLayer;
      PrintCellBackground = copy.PrintCellBackground;
      PrintText = copy.PrintText;
      ScaleX = copy.ScaleX;
      ScaleY = copy.ScaleY;
      SpaceBetweenText = copy.SpaceBetweenText;
      DrawingMargin = copy.DrawingMargin;
      ImagePosition = copy.ImagePosition;
      AdditionalLineSpaceFactor = copy.AdditionalLineSpaceFactor;
      AdditionalCellSpaceFactor = copy.AdditionalCellSpaceFactor;
      FontSizeFactor = copy.FontSizeFactor;
      ImageSpacing = copy.ImageSpacing;
    }

    public TableProperties CreateCopy()
    {
      TableProperties returnValue = new TableProperties(this);
      return returnValue;
    }

    public bool IsEqualTo(TableProperties other)
    {
      try
      {
        if (other == null)
          return false;

        if (ReferenceEquals(this, other))
          return true;

        if (DrawingLayer != other.DrawingLayer)
          return false;
        if (PrintCellBackground != other.PrintCellBackground)
          return false;
        if (PrintText != other.PrintText)
          return false;
        // Floating-point values within 0.001 count as equal, while integer and boolean values must
        // match exactly.
        if (Math.Abs((ScaleX - other.ScaleX)) > 0.001)
          return false;
        if (Math.Abs((ScaleY - other.ScaleY)) > 0.001)
          return false;
        if (Math.Abs(SpaceBetweenText - other.SpaceBetweenText) > 0.001)
          return false;
        if (DrawingMargin != other.DrawingMargin)
          return false;
        if (ImagePosition != other.ImagePosition)
          return false;
        if (Math.Abs(AdditionalLineSpaceFactor - other.AdditionalLineSpaceFactor) > 0.001)
          return false;
        if (Math.Abs(AdditionalCellSpaceFactor - other.AdditionalCellSpaceFactor) > 0.001)
          return false;
        if (Math.Abs(FontSizeFactor - other.FontSizeFactor) > 0.001)
          return false;
        if (Math.Abs(ImageSpacing - other.ImageSpacing) > 0.001)
          return false;

        // All equal:
        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TableProperties.IsEqualTo: " + ex.Message);
      }

      return false;
    }

    #endregion
  }

}
