namespace FTLib
{
    using System.Collections.Generic;

    // The cache renderers SharedResources holds next to RenderLinesCache (RenderLinesCacheDelegate.cs):
    // each hands one kind of item a DisplayList recorded to the renderer, with the offset to draw them at.
    // No caller invokes them yet; the item types are DisplayList's own, by name (an alpha fill is a filled item
    // whose colour carries the alpha).
    public delegate void RenderLineCacheDelegate(List<DisplayList.LineData> lines, int x, int y);
    public delegate void RenderFillTriangleCacheDelegate(List<DisplayList.TriangleData> triangles, int x, int y);
    public delegate void RenderRectangleCacheDelegate(List<DisplayList.RectangleData> rectangles, int x, int y);
    public delegate void RenderFillRectangleCacheDelegate(List<DisplayList.FilledRectangleData> rectangles, int x, int y);
    public delegate void RenderAlphaRectangleCacheDelegate(List<DisplayList.FilledRectangleData> rectangles, int x, int y);
    public delegate void RenderFillPolygonCacheDelegate(List<DisplayList.FilledPolygonData> polygons, int x, int y);
    public delegate void RenderEllipseCacheDelegate(List<DisplayList.EllipseData> ellipses, int x, int y);
    public delegate void RenderFillEllipseCacheDelegate(List<DisplayList.FilledEllipseData> ellipses, int x, int y);
    public delegate void RenderAlphaEllipseCacheDelegate(List<DisplayList.FilledEllipseData> ellipses, int x, int y);
    public delegate void RenderTexteCacheDelegate(List<DisplayList.TextData> texts, int x, int y);
    public delegate void RenderBitmapCacheDelegate(List<DisplayList.ImageData> images, int x, int y);
}
