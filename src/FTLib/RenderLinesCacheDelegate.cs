namespace FTLib
{
    using System.Collections.Generic;

    /// <summary>
    /// Hands the lines a DisplayList recorded to a cache renderer (SharedResources.RenderLinesCache),
    /// with the offset to draw them at.
    /// </summary>
    public delegate void RenderLinesCacheDelegate(List<DisplayList.LineData> lines, int x, int y);
}
