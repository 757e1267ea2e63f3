using System;
using System.Drawing;

namespace ValdeVan.FluidTools.Table.Base
{
  /// <summary>
  /// Event args for cell drawn events. Contains information about the
  /// location of the cell physically drawn on a bitmap.
  /// </summary>
  public class CellDrawnEventArgs : EventArgs
  {
    /// <summary>
    /// Gets or sets the extents of the drawn cell.
    /// </summary>
    /// <value>The extents of the drawn cell.</value>
    public RectangleF CellRegion { get; set; }
  }
}
