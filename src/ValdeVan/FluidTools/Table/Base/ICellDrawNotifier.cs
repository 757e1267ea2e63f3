/*
 * Declares an event carrying CellDrawnEventArgs, raised when a cell has been drawn.
 */
using System;

namespace ValdeVan.FluidTools.Table.Base
{
    public interface ICellDrawNotifier
    {
        event EventHandler<CellDrawnEventArgs> CellDrawn;
    }
}
