using System;
using ValdeVan.FluidTools.FlexList.Base.IO;

namespace ValdeVan.FluidTools.Table.Base
{
    /// <summary>
    /// Raised after each cell is drawn.
    /// </summary>
    public interface ICellDrawNotifier
    {
        event EventHandler<CellDrawnEventArgs> CellDrawn;
    }
}
