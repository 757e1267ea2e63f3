using System;
using System.Diagnostics;
using System.Drawing;
// ReSharper disable UnusedAutoPropertyAccessor.Local
// ReSharper disable ClassNeverInstantiated.Local

namespace ValdeVan.FluidTools.Table.Base
{
  /// <summary>
  /// Draws 'Back' images technique wise. Supported techniques are Zoom and Stretch
  /// for now. Zoom is default value.
  /// </summary>
  public abstract class ImageAlignment
  {

    #region CalculateImageSize abstract method

    /// <summary>
    /// Calculates the size of scaled image (width, height)
    /// according to draw technique and space
    /// </summary>
    /// <param name="originalImageSize">The original image's size</param>
    /// <param name="maxSize">The max size.</param>
    /// <returns>size of draw</returns>
    public abstract Size CalculateImageSize(Size originalImageSize, Size maxSize);

    #endregion


    #region Properties

    /// <summary>
    /// Name of the image alignment
    /// </summary>
    private string Name;

    #endregion


    #region Constructors

    /// <summary>
    /// Initializes ImageAlignment with its name.
    /// </summary>
    private ImageAlignment(string name)
    {
      Name = name;
    }

    #endregion


    #region Parse-method

    /// <summary>
    /// Parses the specified input.
    /// </summary>
    /// <param name="input">The input.</param>
    /// <returns>Stretch if the input names it, otherwise Zoom.</returns>
    public static ImageAlignment Parse(string input)
    {
      // Only a case-insensitive match to "stretch" gives Stretch; null, empty or any other text
      // gives Zoom.
      if (String.Equals(input, Stretch.Name, StringComparison.OrdinalIgnoreCase))
        return Stretch;

      return Zoom;
    }

    #endregion


    #region Static fields with concrete instances

    /// <summary>
    /// Static 'ZoomMethod' image drawer
    /// </summary>
    public readonly static ImageAlignment Zoom = new ZoomMode();

    /// <summary>
    /// Static 'Stretch' image drawer
    /// </summary>
    public readonly static ImageAlignment Stretch = new StretchMode();

    #endregion


    #region Descendants



    #region ZoomMode

    /// <summary>
    /// Derived class that represents 'Zoom' technique in image drawing
    /// </summary>
    private class ZoomMode : ImageAlignment
    {

      /// <summary>
      /// Constructors of ZoomMode image drawer
      /// </summary>
      public ZoomMode() : base("zoom") { }

      /// <summary>
      /// Calculates the size of scaled image (width, height) 
      /// according to 'Zoom' draw technique and space
      /// </summary>
      /// <param name="originalImageSize">The original image's size</param>
      /// <param name="maxSize">The max size.</param>
      /// <returns>size of draw</returns>
      public override Size CalculateImageSize(Size originalImageSize, Size maxSize)
      {
        Size returnValue = maxSize;
        try
        {
          // Each ratio says how much the image must scale to fill that side of the space; the
          // smaller one keeps the aspect ratio and fits both sides.
          double hRatio = (double)maxSize.Height / (double)originalImageSize.Height;
          double wRatio = (double)maxSize.Width / (double)originalImageSize.Width;
          double ratio = Math.Min(hRatio, wRatio);

          // Example: a 400x200 image in 100x100 space gives ratios 0.5 and 0.25, so 0.25 applies
          // and the result is 100x50.
          returnValue.Width = (int)(originalImageSize.Width * ratio);
          // Truncation can reach 0 for very thin images, so each side is kept at least 1 pixel.
          if (returnValue.Width < 1)
            returnValue.Width = 1;
          returnValue.Height = (int)(originalImageSize.Height * ratio);
          if (returnValue.Height < 1)
            returnValue.Height = 1;
        }
        catch (Exception ex)
        {
          // Floating-point division by a zero side does not throw, so a zero original size does
          // not reach this handler.
          Trace.WriteLine("Exception in ZoomMode.CalculateImageSize: " + ex.Message);
        }

        return returnValue;
      }
    }

    #endregion


    #region StretchMode

    /// <summary>
    /// Derived class that represents 'Stretch' technique in image drawing
    /// </summary>
    private class StretchMode : ImageAlignment
    {
      /// <summary>
      /// Creates stretch image drawer
      /// </summary>
      public StretchMode() : base("stretch") { }

      /// <summary>
      /// Calculates the size of scaled image (width, height) 
      /// according to 'Stretch' draw technique and space
      /// </summary>
      /// <param name="originalImageSize">The original image's size</param>
      /// <param name="maxSize">The max size.</param>
      /// <returns>size of draw</returns>
      public override Size CalculateImageSize(Size originalImageSize, Size maxSize)
      {
        //returns max size but, horizontal and vertical distinct
        Size returnValue = maxSize;
        // Stretch ignores the original size and fills the whole space, which can distort the
        // aspect ratio.
        return returnValue;
      }
    }

    #endregion


    #region ToString() & implicit operators

    /// <summary>
    /// Converts an <see cref="ImageAlignment"/> instance to string.
    /// </summary>
    /// <returns>Name of the alignment.</returns>
    public override string ToString()
    {
      string returnValue = Name;
      return returnValue;
    }

    /// <summary>
    /// Implicit conversion to string type. Enables comparisons like
    ///		if (alignment == "zoom") {...}
    /// </summary>
    /// <param name="alignment">Instance to convert to</param>
    public static implicit operator string(ImageAlignment alignment)
    {
      // A null alignment throws here rather than giving null.
      string returnValue = alignment.ToString();
      return returnValue;
    }

    /// <summary>
    /// Implicit conversion from string value to ImageAlignment value.
    /// Input that does not name an alignment results in Zoom.
    /// </summary>
    /// <param name="input">Input to convert from.</param>
    public static implicit operator ImageAlignment(string input)
    {
      // Any text that is not "stretch" converts to Zoom, so misspelt names silently become Zoom.
      ImageAlignment returnValue = Parse(input);
      return returnValue;
    }

    #endregion



    #endregion

  }
}
