/*
 * Records drawing primitives as small data records and later replays them, in the order they were
 * added, to one of three targets: a GDI+ Graphics, the SVG text builder SharedResources.SVG, or
 * the PDF writer SharedResources.PdfDocument. The primitives are lines, polylines, rectangles,
 * ellipses, arcs, filled and gradient shapes, text and images. Each Add method turns its inputs
 * into integer coordinates and captures colors and scroll-offset-adjusted matrices at that moment.
 * It then appends the record both to the ordered items list and to a per-type list held in a
 * Hashtable. Draw picks one target per call and shifts everything by the caller's position minus
 * reference_x and reference_y. Clear and Draw share SharedResources.DrawLock, and Clear disposes
 * recorded images, while pens, brushes and fonts held by records are not disposed here.
 */
namespace FTLib
{
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Web;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

/// <summary>
/// Add methods take no lock; only Clear and Draw hold SharedResources.DrawLock while they read or
/// empty the records.
/// </summary>
public class DisplayList : IDisposable
{
    public RectangleD viewRect;
    /// <summary>
    /// Polyline and polygon outline points are stored multiplied by this factor to keep one decimal
    /// of sub-pixel position, and replays divide by it again. For example 12.34 is stored as 123,
    /// drawn on screen at 12 and written to SVG or PDF as 12.3. The SVG and PDF replays and
    /// AddPolygon(PointF) use a literal 10, so changing this constant alone would make them
    /// disagree.
    /// </summary>
    private const int PointScale = 10;
    /// <summary>
    /// Subtracted from the position passed to Draw, and every output adds the resulting offset to
    /// stored coordinates. With Draw(g, 100, 50) and reference 20, 10, a line stored at (5,5) lands
    /// at (85,45).
    /// </summary>
    public int reference_x, reference_y;
    public double l_scale_x, l_scale_y;
    public double l_trans_x;
    /// <summary>
    /// Factor in the font height computed for SVG and PDF text; on-screen text uses the font and
    /// matrix as recorded and does not read it.
    /// </summary>
    public double l_text_scale;
    public double l_rot;
    public double l_trans_y;
    /// <summary>
    /// Reset to 0.0 by Clear(true), and so by Dispose.
    /// </summary>
    public double zoom;
    public Color color;

    // === IDisposable === ***************************************************
    public void Dispose()
    {
	    // Passing true empties every record, disposes recorded images and the cached bitmap, and
	    // zeroes zoom; pens, brushes, fonts and matrices held by records are not disposed here.
	    Clear(true);
    }

    ~DisplayList() // destructor
    {
	    // Runs Clear on the finalizer thread, which then takes SharedResources.DrawLock like any
	    // other Clear.
	    Dispose();
    }
    // === END IDisposable === ***********************************************

    private Hashtable lists = new Hashtable();
    /// <summary>
    /// One line segment in integer view units. matrix stays null unless the matrix overload of
    /// AddLine got a non-identity matrix or a scroll offset was active, and only the PDF replay
    /// applies it.
    /// </summary>
    public struct LineData
    {
        public Pen pen;
        public int x1, y1, x2, y2;
        public Matrix matrix;
    }
    /// <summary>
    /// Chain of points stored in units of 1/PointScale. AddPolygon closes the chain by repeating
    /// its first point, so this type also holds polygon outlines.
    /// </summary>
    public struct PolylineData
    {
        public Pen pen;
        public Point[] points;
    }
    /// <summary>
    /// Filled triangle. The screen replay paints with brush, while SVG and PDF use color, the ARGB
    /// value captured at add time, so a brush changed afterwards shows its new color on screen
    /// only.
    /// </summary>
    public struct TriangleData
    {
        public Brush brush;
        public int color;
        public int x1, y1, x2, y2, x3, y3;
    }
    /// <summary>
    /// Outline rectangle given by two corners; replays draw a width of x2 - x1 and a height of y2 -
    /// y1 from the first corner, so x2 and y2 are end edges like Rectangle.Right and Bottom.
    /// </summary>
    public struct RectangleData
    {
        public Pen pen;
        public int x1, y1, x2, y2;
    }
    /// <summary>
    /// Same brush and color split as TriangleData; matrix is read only by the PDF replay.
    /// </summary>
    public struct FilledRectangleData
    {
        public SolidBrush brush;
        public int color;
        public int x1, y1, x2, y2;
        public Matrix matrix;
    }
    /// <summary>
    /// Two ARGB colors and a LinearGradientMode. The screen replay builds a new LinearGradientBrush
    /// from this rectangle on each Draw, so a zero width or height makes that item fail.
    /// </summary>
    public struct GradientRectangleData
    {
        public int color1;
        public int color2;
        public LinearGradientMode direction;
        public int x1, y1, x2, y2;
        public Matrix matrix;
    }
    /// <summary>
    /// Same brush and color split as TriangleData; points are whole view units, not scaled by
    /// PointScale.
    /// </summary>
    public struct FilledPolygonData
    {
        public Brush brush;
        public int color;
        public Point[] points;
    }
    /// <summary>
    /// Polygon filled by a linear gradient whose extent is rect and whose direction is angle in
    /// degrees; points are whole view units, not tenths.
    /// </summary>
    public struct GradientPolygonData
    {
        public int color1;
        public int color2;
        public float angle;
        public Rectangle rect;
        public Point[] points;
        public Matrix matrix;
    }
    /// <summary>
    /// Ellipse outline given by its bounding box. points is filled only when
    /// SharedResources.OptionFlag6 is set at add time, as a closed ring that follows the outline.
    /// </summary>
    public struct EllipseData
    {
        public Pen pen;
        public int x, y, w, h;
        public Point[] points;
    }
    /// <summary>
    /// Elliptical arc in a bounding box; angles are in degrees as GDI+ DrawArc takes them, measured
    /// clockwise from the positive x axis on the y-down view.
    /// </summary>
    public struct ArcData
    {
        public Pen pen;
        public int x, y, w, h;
        public float startAngle;
        public float sweepAngle;
        public Point[] points;
    }
    /// <summary>
    /// Same brush and color split as TriangleData, with an optional sampled ring in points as in
    /// EllipseData.
    /// </summary>
    public struct FilledEllipseData
    {
        public SolidBrush brush;
        public int color;
        public int x, y, w, h;
        public Point[] points;
    }
    /// <summary>
    /// One text run. x and y already include the scroll offset and matrix removes it again. color
    /// feeds plain SVG and PDF text, while HTML text and the screen use brush.
    /// </summary>
    public struct TextData
    {
        public bool isHtml;                  // HTML text
        public int linkPage;                 // internal link target page
        public string externalLink;          // external link
        public string str;
        public Font font;
        public SolidBrush brush;
        public StringFormat format;
        public int color;
        public int x, y;
        public Matrix matrix; // to transform the reference to screen coordinates
    }
    /// <summary>
    /// Reference type, so items and the per-type list share the same instance, and Clear disposes
    /// it once through the image list.
    /// </summary>
    public class ImageData : IDisposable
    {
        // === IDisposable === ***************************************************
        public void Dispose()
		    {
			    // A second Dispose does nothing because bmp is null after the first.
			    if (bmp != null)
            bmp.Dispose();
          bmp = null;
		    }

		    ~ImageData() // destructor
		    {
			    Dispose();
		    }
		    // === END IDisposable === ***********************************************

        public Bitmap bmp;
        /// <summary>
        /// Set only by the file overload of AddImage; the PDF replay tries this path before falling
        /// back to bmp.
        /// </summary>
        public string file;
        /// <summary>
        /// A w and h of 0 stand for the bitmap's own pixel size.
        /// </summary>
        public int x, y, w, h;
    }
    
    /// <summary>
    /// Every record in the order added; all Draw outputs except the OptionFlag6 line path replay
    /// from this list, so later items paint over earlier ones. Structs are boxed copies, so
    /// changing a local after adding has no effect.
    /// </summary>
    private List<object> items = new List<object>();
    /// <summary>
    /// Fixed order in which the OptionFlag6 screen path walks the per-type lists; that path acts
    /// only on the line list.
    /// </summary>
    static private List<Type> types = new List<Type>(){typeof(List<TriangleData>), typeof(List<FilledRectangleData>), typeof(List<FilledPolygonData>), typeof(List<FilledEllipseData>), typeof(List<LineData>), typeof(List<PolylineData>), typeof(List<RectangleData>), typeof(List<EllipseData>), typeof(List<TextData>), typeof(List<ImageData>)};
    /// <summary>
    /// Disposed and set to null by Clear; Draw paints to the Graphics only while this is null.
    /// </summary>
    private Bitmap bitmap = null;
    
    /// <summary>
    /// Coordinates are stored as given. The matrix is cloned so the caller may change or dispose
    /// its own, and the negative scroll offset is prepended, so each point is shifted back by the
    /// offset before the caller's transform applies. With an identity matrix and zero offset
    /// nothing is stored, and the PDF replay draws the line untransformed.
    /// </summary>
    public void AddLine(Pen pen, int x1, int y1, int x2, int y2, Matrix matrix)
    {
        LineData pd = new LineData();
        pd.x1 = x1;
        pd.y1 = y1;
        pd.x2 = x2;
        pd.y2 = y2;
        pd.pen = pen;
        if (matrix != null)
        {
          if (!FTCompare.IsIdentity(matrix) || SharedResources.ScrollOffset.X != 0 || SharedResources.ScrollOffset.Y != 0)
          {
              pd.matrix = matrix.Clone();
              pd.matrix.Translate(-SharedResources.ScrollOffset.X, -SharedResources.ScrollOffset.Y, System.Drawing.Drawing2D.MatrixOrder.Prepend);
          }
        }
        // The per-type list is created on first use of this type and reused after that; Clear
        // empties it but keeps the Hashtable entry.
        List<LineData> l;
        if (lists.ContainsKey(typeof(List<LineData>)))
          l = (List<LineData>)lists[typeof(List<LineData>)];
        else
          lists.Add(typeof(List<LineData>), l = new List<LineData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Rounds with Math.Round's default to-even rule, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    public void AddLine(Pen pen, double x1, double y1, double x2, double y2)
    {
        LineData pd = new LineData();
        pd.x1 = (int)Math.Round(x1);
        pd.y1 = (int)Math.Round(y1);
        pd.x2 = (int)Math.Round(x2);
        pd.y2 = (int)Math.Round(y2);
        pd.pen = pen;
        List<LineData> l;
        if (lists.ContainsKey(typeof(List<LineData>)))
          l = (List<LineData>)lists[typeof(List<LineData>)];
        else
          lists.Add(typeof(List<LineData>), l = new List<LineData>());
        l.Add(pd);
        items.Add(pd);
    }
    
    /// <summary>
    /// Stores the points as they are, with no matrix.
    /// </summary>
    public void AddLine(Pen pen, Point p1, Point p2)
    {
        LineData pd = new LineData();
        pd.x1 = p1.X;
        pd.y1 = p1.Y;
        pd.x2 = p2.X;
        pd.y2 = p2.Y;
        pd.pen = pen;
        List<LineData> l;
        if (lists.ContainsKey(typeof(List<LineData>)))
          l = (List<LineData>)lists[typeof(List<LineData>)];
        else
          lists.Add(typeof(List<LineData>), l = new List<LineData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// The casts truncate toward zero rather than round, so 3.9 becomes 3 and -3.9 becomes -3,
    /// unlike the double overload.
    /// </summary>
    public void AddLine(Pen pen, PointF p1, PointF p2)
    {
        LineData pd = new LineData();
        pd.x1 = (int)p1.X;
        pd.y1 = (int)p1.Y;
        pd.x2 = (int)p2.X;
        pd.y2 = (int)p2.Y;
        pd.pen = pen;
        List<LineData> l;
        if (lists.ContainsKey(typeof(List<LineData>)))
          l = (List<LineData>)lists[typeof(List<LineData>)];
        else
          lists.Add(typeof(List<LineData>), l = new List<LineData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// x and y are read in pairs up to x.Length, so y must be at least as long as x. Each
    /// coordinate is scaled by PointScale and rounded, so 1.234 is stored as 12.
    /// </summary>
    public void AddPolyline(Pen pen, double[] x, double[] y)
    {
        PolylineData pd;
        int nr = x.Length;
        pd.points = new Point[nr];
        for (int i = 0; i < nr; i++)
        {
            pd.points[i] = new Point((int)Math.Round(x[i] * PointScale), (int)Math.Round(y[i] * PointScale));
        }
        pd.pen = pen;
        List<PolylineData> l;
        if (lists.ContainsKey(typeof(List<PolylineData>)))
          l = (List<PolylineData>)lists[typeof(List<PolylineData>)];
        else
          lists.Add(typeof(List<PolylineData>), l = new List<PolylineData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Same scaling as the double overload; an empty array gives an empty chain.
    /// </summary>
    public void AddPolyline(Pen pen, PointF[] points)
    {
        PolylineData pd;
        int nr = points.Length;
        pd.points = new Point[nr];
        for (int i = 0; i < nr; i++)
        {
            pd.points[i] = new Point((int)Math.Round(points[i].X * PointScale), (int)Math.Round(points[i].Y * PointScale));
        }
        pd.pen = pen;
        List<PolylineData> l;
        if (lists.ContainsKey(typeof(List<PolylineData>)))
          l = (List<PolylineData>)lists[typeof(List<PolylineData>)];
        else
          lists.Add(typeof(List<PolylineData>), l = new List<PolylineData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Integer input is multiplied by PointScale exactly, so (3,4) is stored as (30,40) and replays
    /// on whole pixels.
    /// </summary>
    public void AddPolyline(Pen pen, Point[] points)
    {
        PolylineData pd;
        int nr = points.Length;
        pd.points = new Point[nr];
        for (int i = 0; i < nr; i++)
        {
            pd.points[i] = new Point(points[i].X * PointScale, points[i].Y * PointScale);
        }
        pd.pen = pen;
        List<PolylineData> l;
        if (lists.ContainsKey(typeof(List<PolylineData>)))
          l = (List<PolylineData>)lists[typeof(List<PolylineData>)];
        else
          lists.Add(typeof(List<PolylineData>), l = new List<PolylineData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Stores an outline, not a fill, as a PolylineData with one extra point copying the first, so
    /// 3 corners become 4 points. An empty array throws when the first point is read for the
    /// closing copy.
    /// </summary>
    public void AddPolygon(Pen pen, Point[] points)
    {
        PolylineData pd;
        int nr = points.Length;
        pd.points = new Point[nr + 1];
        for (int i = 0; i < nr; i++)
        {
            pd.points[i] = new Point(points[i].X * PointScale, points[i].Y * PointScale);
        }
        pd.points[nr] = new Point(points[0].X * PointScale, points[0].Y * PointScale);
        pd.pen = pen;
        List<PolylineData> l;
        if (lists.ContainsKey(typeof(List<PolylineData>)))
          l = (List<PolylineData>)lists[typeof(List<PolylineData>)];
        else
          lists.Add(typeof(List<PolylineData>), l = new List<PolylineData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Scales with a literal 10 that matches PointScale, rounding as in AddPolyline, and closes the
    /// chain the same way as the Point overload.
    /// </summary>
    public void AddPolygon(Pen pen, PointF[] points)
    {
        PolylineData pd;
        int nr = points.Length;
        pd.points = new Point[nr + 1];
        for (int i = 0; i < nr; i++)
        {
            pd.points[i] = new Point((int)Math.Round(points[i].X*10), (int)Math.Round(points[i].Y*10));
        }
        pd.points[nr] = new Point((int)Math.Round(points[0].X*10), (int)Math.Round(points[0].Y*10));
        pd.pen = pen;
        List<PolylineData> l;
        if (lists.ContainsKey(typeof(List<PolylineData>)))
          l = (List<PolylineData>)lists[typeof(List<PolylineData>)];
        else
          lists.Add(typeof(List<PolylineData>), l = new List<PolylineData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Captures the brush color as ARGB now for SVG and PDF, while keeping the brush itself for
    /// screen drawing.
    /// </summary>
    public void AddFilledTriangle(SolidBrush brush, int x1, int y1, int x2, int y2, int x3, int y3)
    {
        TriangleData pd;
        pd.x1 = x1;
        pd.y1 = y1;
        pd.x2 = x2;
        pd.y2 = y2;
        pd.x3 = x3;
        pd.y3 = y3;
        pd.brush = brush;
        pd.color = brush.Color.ToArgb();
        List<TriangleData> l;
        if (lists.ContainsKey(typeof(List<TriangleData>)))
          l = (List<TriangleData>)lists[typeof(List<TriangleData>)];
        else
          lists.Add(typeof(List<TriangleData>), l = new List<TriangleData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Takes two corners; replays use x2 - x1 and y2 - y1 as the size, so swapped corners give a
    /// negative size.
    /// </summary>
    public void AddRectangle(Pen pen, int x1, int y1, int x2, int y2)
    {
        RectangleData pd;
        pd.x1 = x1;
        pd.y1 = y1;
        pd.x2 = x2;
        pd.y2 = y2;
        pd.pen = pen;
        List<RectangleData> l;
        if (lists.ContainsKey(typeof(List<RectangleData>)))
          l = (List<RectangleData>)lists[typeof(List<RectangleData>)];
        else
          lists.Add(typeof(List<RectangleData>), l = new List<RectangleData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Turns the Rectangle's position and size into corner form.
    /// </summary>
    public void AddRectangle(Pen pen, Rectangle rect)
    {
        RectangleData pd;
        pd.x1 = rect.X;
        pd.y1 = rect.Y;
        pd.x2 = rect.X + rect.Width;
        pd.y2 = rect.Y + rect.Height;
        pd.pen = pen;
        List<RectangleData> l;
        if (lists.ContainsKey(typeof(List<RectangleData>)))
          l = (List<RectangleData>)lists[typeof(List<RectangleData>)];
        else
          lists.Add(typeof(List<RectangleData>), l = new List<RectangleData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Each value is truncated after the sum is formed, so an X of 0.6 and a Width of 1.6 give x1 0
    /// and x2 2, a width of 2.
    /// </summary>
    public void AddRectangle(Pen pen, RectangleD rect)
    {
        RectangleData pd;
        pd.x1 = (int)rect.X;
        pd.y1 = (int)rect.Y;
        pd.x2 = (int)(rect.X + rect.Width);
        pd.y2 = (int)(rect.Y + rect.Height);
        pd.pen = pen;
        List<RectangleData> l;
        if (lists.ContainsKey(typeof(List<RectangleData>)))
          l = (List<RectangleData>)lists[typeof(List<RectangleData>)];
        else
          lists.Add(typeof(List<RectangleData>), l = new List<RectangleData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Stores the matrix under the same rules as the matrix overload of AddLine: cloned and shifted
    /// by the negative scroll offset, and only when it is not identity or an offset is active.
    /// </summary>
    public void AddGradientRectangle(Color col1, Color col2, LinearGradientMode dir, int x1, int y1, int x2, int y2,Matrix matrix)
    {
        GradientRectangleData pd = new GradientRectangleData();
        pd.x1 = x1;
        pd.y1 = y1;
        pd.x2 = x2;
        pd.y2 = y2;
        pd.color1 = col1.ToArgb();
        pd.color2 = col2.ToArgb();
        pd.direction = dir;

        if (matrix != null)
        {
          if (!FTCompare.IsIdentity(matrix) || SharedResources.ScrollOffset.X != 0 || SharedResources.ScrollOffset.Y != 0)
          {
              pd.matrix = matrix.Clone();
              pd.matrix.Translate(-SharedResources.ScrollOffset.X, -SharedResources.ScrollOffset.Y, System.Drawing.Drawing2D.MatrixOrder.Prepend);
          }
        }

        List<GradientRectangleData> l;
        if (lists.ContainsKey(typeof(List<GradientRectangleData>)))
          l = (List<GradientRectangleData>)lists[typeof(List<GradientRectangleData>)];
        else
          lists.Add(typeof(List<GradientRectangleData>), l = new List<GradientRectangleData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// The struct is declared without new here, and C# needs every field assigned before the value
    /// is used, which is why matrix is set to null explicitly.
    /// </summary>
    public void AddGradientRectangle(Color col1, Color col2, LinearGradientMode dir, Rectangle rect)
    {
        GradientRectangleData pd;
        pd.x1 = rect.X;
        pd.y1 = rect.Y;
        pd.x2 = rect.X + rect.Width;
        pd.y2 = rect.Y + rect.Height;
        pd.color1 = col1.ToArgb();
        pd.color2 = col2.ToArgb();
        pd.direction = dir;
        pd.matrix = null;
        List<GradientRectangleData> l;
        if (lists.ContainsKey(typeof(List<GradientRectangleData>)))
          l = (List<GradientRectangleData>)lists[typeof(List<GradientRectangleData>)];
        else
          lists.Add(typeof(List<GradientRectangleData>), l = new List<GradientRectangleData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Declared without new like the gradient overload above, so matrix must be assigned null
    /// before the record can be stored.
    /// </summary>
    public void AddFilledRectangle(SolidBrush brush, Rectangle rect)
    {
        FilledRectangleData pd;
        pd.x1 = rect.X;
        pd.y1 = rect.Y;
        pd.x2 = rect.X + rect.Width;
        pd.y2 = rect.Y + rect.Height;
        pd.brush = brush;
        pd.color = brush.Color.ToArgb();
        pd.matrix = null;
        List<FilledRectangleData> l;
        if (lists.ContainsKey(typeof(List<FilledRectangleData>)))
          l = (List<FilledRectangleData>)lists[typeof(List<FilledRectangleData>)];
        else
          lists.Add(typeof(List<FilledRectangleData>), l = new List<FilledRectangleData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Created with new, so matrix starts as null and is set only under the same conditions as in
    /// the matrix overload of AddLine.
    /// </summary>
    public void AddFilledRectangle(SolidBrush brush, int x1, int y1, int x2, int y2, Matrix matrix)
    {
        FilledRectangleData pd = new FilledRectangleData();
        pd.x1 = x1;
        pd.y1 = y1;
        pd.x2 = x2;
        pd.y2 = y2;
        pd.brush = brush;
        pd.color = brush.Color.ToArgb();
        if (matrix != null)
        {
          if (!FTCompare.IsIdentity(matrix) || SharedResources.ScrollOffset.X != 0 || SharedResources.ScrollOffset.Y != 0)
          {
              pd.matrix = matrix.Clone();
              pd.matrix.Translate(-SharedResources.ScrollOffset.X, -SharedResources.ScrollOffset.Y, System.Drawing.Drawing2D.MatrixOrder.Prepend);
          }
        }
        List<FilledRectangleData> l;
        if (lists.ContainsKey(typeof(List<FilledRectangleData>)))
          l = (List<FilledRectangleData>)lists[typeof(List<FilledRectangleData>)];
        else
          lists.Add(typeof(List<FilledRectangleData>), l = new List<FilledRectangleData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Rectangle.Right and Bottom are X + Width and Y + Height, so this matches the corner form of
    /// the other overloads.
    /// </summary>
    public void AddFilledRectangle(SolidBrush brush, Rectangle rect, Matrix matrix)
    {
        AddFilledRectangle(brush, rect.Left, rect.Top, rect.Right, rect.Bottom, matrix);
    }

    /// <summary>
    /// Points are rounded to whole units without PointScale, matching FilledPolygonData. rotation
    /// is kept as a float angle that the screen replay passes to LinearGradientBrush.
    /// </summary>
    public void AddGradientPolygon(Color col1, Color col2, PointF[] points, RectangleD rect, double rotation)
    {
        GradientPolygonData pd = new GradientPolygonData();
        int nr = points.Length;
        pd.points = new Point[nr];
        for (int i = 0; i < nr; i++)
        {
            pd.points[i] = new Point((int)Math.Round(points[i].X), (int)Math.Round(points[i].Y));
        }
        pd.color1 = col1.ToArgb();
        pd.color2 = col2.ToArgb();
        pd.rect = rect.ToRectangle();
        pd.angle = (float)rotation;
        List<GradientPolygonData> l;
        if (lists.ContainsKey(typeof(List<GradientPolygonData>)))
          l = (List<GradientPolygonData>)lists[typeof(List<GradientPolygonData>)];
        else
          lists.Add(typeof(List<GradientPolygonData>), l = new List<GradientPolygonData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Three points, or four whose last repeats the first, are stored as a TriangleData; anything
    /// else becomes a FilledPolygonData of rounded, unscaled points. For example
    /// (0,0),(10,0),(0,10),(0,0) becomes a triangle.
    /// </summary>
    public void AddFilledPolygon(SolidBrush brush, double[] x, double[] y)
    {
        if (x.Length == 3 || (x.Length == 4 && x[0] == x[3] && y[0] == y[3]))
            AddFilledTriangle(brush, (int)Math.Round(x[0]), (int)Math.Round(y[0]), (int)Math.Round(x[1]), (int)Math.Round(y[1]), (int)Math.Round(x[2]), (int)Math.Round(y[2]));
        else
        {
            FilledPolygonData pd;
            int nr = x.Length;
            pd.points = new Point[nr];
            for (int i = 0; i < nr; i++)
            {
                pd.points[i] = new Point((int)Math.Round(x[i]), (int)Math.Round(y[i]));
            }
            pd.brush = brush;
            pd.color = brush.Color.ToArgb();
            List<FilledPolygonData> l;
            if (lists.ContainsKey(typeof(List<FilledPolygonData>)))
              l = (List<FilledPolygonData>)lists[typeof(List<FilledPolygonData>)];
            else
              lists.Add(typeof(List<FilledPolygonData>), l = new List<FilledPolygonData>());
            l.Add(pd);
            items.Add(pd);
        }
    }
    
    /// <summary>
    /// Splits the points into x and y arrays and reuses the double overload, so the triangle
    /// shortcut and rounding are the same.
    /// </summary>
    public void AddFilledPolygon(SolidBrush brush, PointD[] points)
    {
        double[] x = new double[points.Length];
        double[] y = new double[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            x[i] = points[i].X;
            y[i] = points[i].Y;
        }
        AddFilledPolygon(brush, x, y);
    }

    /// <summary>
    /// Same triangle shortcut; the closing check compares floats exactly, so a fourth point off by
    /// any fraction stays on the polygon path.
    /// </summary>
    public void AddFilledPolygon(SolidBrush brush, PointF[] points)
    {
        if (points.Length == 3 || (points.Length == 4 && points[0].X == points[3].X && points[0].Y == points[3].Y))
            AddFilledTriangle(brush, (int)Math.Round(points[0].X), (int)Math.Round(points[0].Y), (int)Math.Round(points[1].X), (int)Math.Round(points[1].Y), (int)Math.Round(points[2].X), (int)Math.Round(points[2].Y));
        else
        {
            FilledPolygonData pd;
            int nr = points.Length;
            pd.points = new Point[nr];
            for (int i = 0; i < nr; i++)
            {
                pd.points[i] = new Point((int)Math.Round(points[i].X), (int)Math.Round(points[i].Y));
            }
            pd.brush = brush;
            pd.color = brush.Color.ToArgb();
            List<FilledPolygonData> l;
            if (lists.ContainsKey(typeof(List<FilledPolygonData>)))
              l = (List<FilledPolygonData>)lists[typeof(List<FilledPolygonData>)];
            else
              lists.Add(typeof(List<FilledPolygonData>), l = new List<FilledPolygonData>());
            l.Add(pd);
            items.Add(pd);
        }
    }

    /// <summary>
    /// Stores the caller's array itself rather than a copy, so changing that array later changes
    /// what is drawn.
    /// </summary>
    public void AddFilledPolygon(SolidBrush brush, Point[] points)
    {
        if (points.Length == 3 || (points.Length == 4 && points[0].X == points[3].X && points[0].Y == points[3].Y))
            AddFilledTriangle(brush, points[0].X, points[0].Y, points[1].X, points[1].Y, points[2].X, points[2].Y);
        else
        {
            FilledPolygonData pd;
            pd.points = points;
            pd.brush = brush;
            pd.color = brush.Color.ToArgb();
            List<FilledPolygonData> l;
            if (lists.ContainsKey(typeof(List<FilledPolygonData>)))
              l = (List<FilledPolygonData>)lists[typeof(List<FilledPolygonData>)];
            else
              lists.Add(typeof(List<FilledPolygonData>), l = new List<FilledPolygonData>());
            l.Add(pd);
            items.Add(pd);
        }
    }

    /// <summary>
    /// The bounding box is stored as given and drawn that way by every replay.
    /// </summary>
    public void AddEllipse(Pen pen, int x, int y, int w, int h)
    {
        EllipseData pd = new EllipseData();
        pd.x= x;
        pd.y = y;
        pd.w = w;
        pd.h = h;
        pd.pen = pen;
        
        // With SharedResources.OptionFlag6 set, the outline is also sampled as nr segments plus a
        // closing point. nr is GridSize times the larger radius over 10, but at least 16. For
        // example GridSize 10 with w 100 and h 60 gives radii 50 and 30 and 50 segments of 7.2
        // degrees.
        if (SharedResources.OptionFlag6)
        {
            double rh = w / 2;
            double rv = h / 2;
            double cx = x + rh;
            double cy = y + rv;
            
            int nr = (int)(SharedResources.GridSize * Math.Max(rh, rv) / 10);
            if (nr < 16)
                nr = 16;
            double alpha = 2 * Math.PI / nr;
            pd.points = new Point[nr+1];
            double angle = 0.0;
            for (int i = 0; i < nr; i++)
            {
                pd.points[i].X = (int)(cx + rh * Math.Cos(angle));
                pd.points[i].Y = (int)(cy + rv * Math.Sin(angle));
                angle += alpha;
            }
            // Repeating the first point closes the ring.
            pd.points[nr] = pd.points[0];
        }
        
        List<EllipseData> l;
        if (lists.ContainsKey(typeof(List<EllipseData>)))
          l = (List<EllipseData>)lists[typeof(List<EllipseData>)];
        else
          lists.Add(typeof(List<EllipseData>), l = new List<EllipseData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// Angles are narrowed to float for GDI+ and PDF use; the sign of the sweep gives the
    /// direction, and the SVG replay turns it into its sweep flag.
    /// </summary>
    public void AddArc(Pen pen, int x, int y, int w, int h, double startAngle, double sweepAngle)
    {
        ArcData pd = new ArcData();
        pd.x = x;
        pd.y = y;
        pd.w = w;
        pd.h = h;
        pd.startAngle = (float)startAngle;
        pd.sweepAngle = (float)sweepAngle;
        pd.pen = pen;
        List<ArcData> l;
        if (lists.ContainsKey(typeof(List<ArcData>)))
          l = (List<ArcData>)lists[typeof(List<ArcData>)];
        else
          lists.Add(typeof(List<ArcData>), l = new List<ArcData>());
        l.Add(pd);
        items.Add(pd);
    }
    
    /// <summary>
    /// Works like AddEllipse, including the OptionFlag6 ring, with the brush color also captured as
    /// ARGB for export.
    /// </summary>
    public void AddFilledEllipse(SolidBrush brush, int x, int y, int w, int h)
    {
        FilledEllipseData pd = new FilledEllipseData();
        pd.x= x;
        pd.y = y;
        pd.w = w;
        pd.h = h;
        pd.brush = brush;
        pd.color = brush.Color.ToArgb();
        
        if (SharedResources.OptionFlag6)
        {
            double rh = w / 2;
            double rv = h / 2;
            double cx = x + rh;
            double cy = y + rv;
            
            int nr = (int)(SharedResources.GridSize * Math.Max(rh, rv) / 10);
            if (nr < 16)
                nr = 16;
            double alpha = 2 * Math.PI / nr;
            pd.points = new Point[nr+1];
            double angle = 0.0;
            for (int i = 0; i < nr; i++)
            {
                pd.points[i].X = (int)(cx + rh * Math.Cos(angle));
                pd.points[i].Y = (int)(cy + rv * Math.Sin(angle));
                angle += alpha;
            }
            pd.points[nr] = pd.points[0];
        }
        
        List<FilledEllipseData> l;
        if (lists.ContainsKey(typeof(List<FilledEllipseData>)))
          l = (List<FilledEllipseData>)lists[typeof(List<FilledEllipseData>)];
        else
          lists.Add(typeof(List<FilledEllipseData>), l = new List<FilledEllipseData>());
        l.Add(pd);
        items.Add(pd);
    }

    /// <summary>
    /// matrix must not be null, since it is cloned unconditionally. The stored point is the rounded
    /// position plus the scroll offset, and the prepended translation removes that offset again, so
    /// under the matrix the point maps where the unshifted position would. With offset (0, 40) and
    /// y 100, y is stored as 140 and enters the matrix as 100.
    /// </summary>
    public void AddText(string str, Font font, SolidBrush brush, double x, double y, StringFormat format, Matrix matrix, bool isHtml) // HTML text
    {
        TextData pd;
        pd.str = str;
        pd.x = (int)Math.Round(x) + SharedResources.ScrollOffset.X;
        pd.y = (int)Math.Round(y) + SharedResources.ScrollOffset.Y;
        pd.font = font;
        pd.brush = brush;
        pd.format = format;
        pd.color = brush.Color.ToArgb();
        pd.matrix = matrix.Clone();
        // The link targets are captured when the text is added, so later changes to
        // SharedResources.ExportPageIndex and ExportFileName do not affect text that was already recorded.
        pd.linkPage = SharedResources.ExportPageIndex;
        pd.externalLink = SharedResources.ExportFileName;
        pd.isHtml = isHtml;
        if (SharedResources.ScrollOffset.X != 0 || SharedResources.ScrollOffset.Y != 0)
            pd.matrix.Translate(-SharedResources.ScrollOffset.X, -SharedResources.ScrollOffset.Y, System.Drawing.Drawing2D.MatrixOrder.Prepend);
        List<TextData> l;
        if (lists.ContainsKey(typeof(List<TextData>)))
          l = (List<TextData>)lists[typeof(List<TextData>)];
        else
          lists.Add(typeof(List<TextData>), l = new List<TextData>());
        l.Add(pd);
        items.Add(pd);
    }
    
    /// <summary>
    /// Plain text, without HTML handling.
    /// </summary>
    public void AddText(string str, Font font, SolidBrush brush, double x, double y, StringFormat format, Matrix matrix)
    {
        AddText(str, font, brush, x, y, format, matrix, false);
    }

    /// <summary>
    /// The list takes ownership of bmp: Clear and Dispose dispose it, so it must stay valid until
    /// then and must not be disposed by the caller.
    /// </summary>
    public void AddImage(Bitmap bmp, double x, double y)
    {
        ImageData pf = new ImageData();
        pf.bmp = bmp;
        pf.x = (int)Math.Round(x);
        pf.y = (int)Math.Round(y);
        // Zero width and height make each replay use the bitmap's own pixel size.
        pf.w = 0;
        pf.h = 0;
        List<ImageData> l;
        if (lists.ContainsKey(typeof(List<ImageData>)))
          l = (List<ImageData>)lists[typeof(List<ImageData>)];
        else
          lists.Add(typeof(List<ImageData>), l = new List<ImageData>());
        l.Add(pf);
        items.Add(pf);
    }

    /// <summary>
    /// Size is rounded like the position. The screen replay uses the natural size only when both w
    /// and h are zero, while SVG falls back separately for each dimension.
    /// </summary>
    public void AddImage(Bitmap bmp, double x, double y, double w, double h)
    {
        ImageData pf = new ImageData();
        pf.bmp = bmp;
        pf.x = (int)Math.Round(x);
        pf.y = (int)Math.Round(y);
        pf.w = (int)Math.Round(w);
        pf.h = (int)Math.Round(h);
        List<ImageData> l;
        if (lists.ContainsKey(typeof(List<ImageData>)))
          l = (List<ImageData>)lists[typeof(List<ImageData>)];
        else
          lists.Add(typeof(List<ImageData>), l = new List<ImageData>());
        l.Add(pf);
        items.Add(pf);
    }

    /// <summary>
    /// Keeps the file path so the PDF replay can embed the file and use bmp only if that fails.
    /// </summary>
    public void AddImage(string fileName, Bitmap bmp, double x, double y, double w, double h)
    {
        ImageData pf = new ImageData();
        pf.file = fileName;
        pf.bmp = bmp;
        pf.x = (int)Math.Round(x);
        pf.y = (int)Math.Round(y);
        pf.w = (int)Math.Round(w);
        pf.h = (int)Math.Round(h);
        List<ImageData> l;
        if (lists.ContainsKey(typeof(List<ImageData>)))
          l = (List<ImageData>)lists[typeof(List<ImageData>)];
        else
          lists.Add(typeof(List<ImageData>), l = new List<ImageData>());
        l.Add(pf);
        items.Add(pf);
    }

    /// <summary>
    /// Holds SharedResources.DrawLock so a Draw in progress finishes before records vanish. Each
    /// per-type list is emptied but stays in the Hashtable for reuse, and image records are
    /// disposed first, which also disposes their bitmaps.
    /// </summary>
    public void Clear(bool reset_params = false)
    {
        lock(SharedResources.DrawLock)
        {
            // The Hashtable stores lists as object, so type tests pick the matching generic Clear.
            foreach (Object l in lists.Values)
            {
              if (l is List<LineData>)         // line list
                  ((List<LineData>)l).Clear();
              else if (l is List<TriangleData>)    // triangle list
                  ((List<TriangleData>)l).Clear();
              else if (l is List<ImageData>)   // image list
              {
                  List<ImageData> l1 = (List<ImageData>)l;
                  foreach (ImageData pf in l1)
                      pf.Dispose();
                  l1.Clear();
              }
              else if (l is List<PolylineData>)    // polyline list
                  ((List<PolylineData>)l).Clear();
              else if (l is List<RectangleData>)    // rectangle list
                  ((List<RectangleData>)l).Clear();
              else if (l is List<FilledRectangleData>)    // filled rectangle list
                  ((List<FilledRectangleData>)l).Clear();
              else if (l is List<FilledPolygonData>)    // filled polygon list
                  ((List<FilledPolygonData>)l).Clear();
              else if (l is List<GradientRectangleData>)    // gradient rectangle list
                  ((List<GradientRectangleData>)l).Clear();
              else if (l is List<GradientPolygonData>)    // gradient polygon list
                  ((List<GradientPolygonData>)l).Clear();
              else if (l is List<EllipseData>)    // ellipse list
                  ((List<EllipseData>)l).Clear();
              else if (l is List<ArcData>)    // arc list
                  ((List<ArcData>)l).Clear();
              else if (l is List<FilledEllipseData>)    // filled ellipse list
                  ((List<FilledEllipseData>)l).Clear();
              else if (l is List<TextData>)    // string list
                  ((List<TextData>)l).Clear();
            }
            // Emptying items is what stops records from being drawn, since every Draw path except
            // the OptionFlag6 line path replays from it.
            items.Clear();
            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
            // Only Clear(true), as called by Dispose, resets zoom; a plain Clear keeps it.
            if (reset_params)
              zoom = 0.0;
        }
    }

    /// <summary>
    /// Each FTPDF helper below does nothing unless the _f32af_ check passes and
    /// SharedResources.PdfDocument is non-null.
    /// </summary>
    private static void FTPDFresetGraphicsState()
    {
        // Draw calls this before setting an item's matrix and again after each PDF item.
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.ResetGraphics();
        }
    }
    
    /// <summary>
    /// Flattens the 3x3 matrix row by row into nine values. Draw fills it as a b 0, c d 0, e f 1
    /// from the six GDI+ Matrix elements, so the translation sits in the third row.
    /// </summary>
    private static void FTPDFsetTransformationMatrix(double[,] M)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
            {
                double[] values = new double[9];

                values[0] = M[0, 0];
                values[1] = M[0, 1];
                values[2] = M[0, 2];
                values[3] = M[1, 0];
                values[4] = M[1, 1];
                values[5] = M[1, 2];
                values[6] = M[2, 0];
                values[7] = M[2, 1];
                values[8] = M[2, 2];
                SharedResources.PdfDocument.SetTransformationMatrix(values);
            }
        }
    }
    
    /// <summary>
    /// Passes the pen width as is, in the same units as the PDF coordinates.
    /// </summary>
    private static void FTPDFsetLineWidth(double width)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.SetLineWidth(width);
        }
    }
    
    private static void FTPDFsetLineDash([MarshalAs(UnmanagedType.LPStr)]string dashString)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
        }
    }
    
    /// <summary>
    /// Components are fractions from 0 to 1; callers divide bytes by 255, so a red of 255 becomes
    /// 1.0 and an alpha of 128 about 0.5.
    /// </summary>
    private static void FTPDFsetColorStroke(double r, double g, double b, double a)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.SetStrokeColor(r, g, b, a);
        }
    }
    
    private static void FTPDFsetColorFill(double r, double g, double b, double a)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.SetFillColor(r, g, b, a);
        }
    }
    
    /// <summary>
    /// fontsize is the height computed by Draw, and the style flags are 1 or 0.
    /// </summary>
    private static void FTPDFuseFont(string tmpDir, string fontName, double fontsize, int bold, int italic, int underline, int strikeout)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.UseFont(fontName, fontsize, bold, italic, underline, strikeout);
        }
    }
    
    private static void FTPDFplayMetaFile(string filename, double x, double y, double scaleX, double scaleY)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.DrawMetafile(filename, x, y, scaleX, scaleY);
        }
    }
    
    private static void FTPDFdrawLine(double x1, double y1, double x2, double y2)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.DrawLine(x1, y1, x2, y2);
        }
    }
    
    /// <summary>
    /// points holds x and y values as flattened pairs.
    /// </summary>
    private static void FTPDFdrawPolyline(double[] points, int count)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.DrawPolyline(points);
        }
    }
    
    /// <summary>
    /// A hairline width of 0.01 is set before each fill, so filled shapes get a thin outline in the
    /// stroke color, which Draw sets to the fill color.
    /// </summary>
    private static void FTPDFdrawPolygon(double[] points, int count)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
            {
                SharedResources.PdfDocument.SetLineWidth(0.01);
                SharedResources.PdfDocument.DrawPolygon(points);
            }
        }
    }
    
    /// <summary>
    /// Returns the writer's result, or false when the feature check fails or no document is open.
    /// </summary>
    private static bool FTPDFdrawImage(Bitmap bmp, double x, double y, double width, double height)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                return SharedResources.PdfDocument.DrawImage(bmp, x, y, width, height);
        }
        return false;
    }

    /// <summary>
    /// Files whose pixel format is neither 24-bit RGB nor 32-bit ARGB are first re-encoded as PNG
    /// into a temporary file, which is deleted after drawing. Errors while loading or converting
    /// are ignored and the original path is passed on.
    /// </summary>
    private static bool FTPDFdrawImage(string fileName, double x, double y, double width, double height)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
            {
                string tempFile = null;
                try
                {                    
                    if (fileName != null && File.Exists(fileName))
                    {
                        // The using block releases the loaded image before the writer reads the
                        // file.
                        using (var img = new Bitmap(fileName))
                        {
                            if (img.PixelFormat != PixelFormat.Format24bppRgb && img.PixelFormat != PixelFormat.Format32bppArgb)
                            {
                                fileName = tempFile = SharedResources.GetTempFileName();
                                img.Save(fileName, ImageFormat.Png); // replace file with PNG image
                            }
                        }
                    }
                }
                catch
                {
                }
                // Runs even when the file was missing or unreadable; the writer's result is
                // returned so Draw can fall back to the bitmap.
                bool drawn = SharedResources.PdfDocument.DrawImage(fileName, x, y, width, height);
                try
                {
                    if (tempFile != null)
                        File.Delete(tempFile);
                }
                catch
                {
                }
                return drawn;
            }
        }
        return false;
    }

    /// <summary>
    /// Bounds are passed as left, top, right and bottom corners rather than a size.
    /// </summary>
    private static void FTPDFdrawArc(double left, double top, double right, double bottom, double startAngle, double sweepAngle)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.DrawArc(left, top, right, bottom, startAngle, sweepAngle);
        }
    }
    
    private static void FTPDFDrawEllipse(double left, double top, double right, double bottom)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.DrawEllipse(left, top, right, bottom);
        }
    }
    
    /// <summary>
    /// The vertical code comes before the horizontal one; Draw passes b, then a.
    /// </summary>
    private static void FTPDFwriteText(double x, double y, [MarshalAs(UnmanagedType.LPWStr)]string text, int valign, int halign)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.DrawText(x, y, text, valign, halign);
        }
    }

    private static void FTPDFwriteTextLink(double x, double y, [MarshalAs(UnmanagedType.LPWStr)] string text, int valign, int halign, int target_page)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.DrawTextLink(x, y, text, valign, halign, target_page);
        }
    }

    private static void FTPDFwriteTextExternalLink(double x, double y, [MarshalAs(UnmanagedType.LPWStr)] string text, int valign, int halign, string external_link)
    {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Reserved10))
        {
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.DrawTextExternalLink(x, y, text, valign, halign, external_link);
        }
    }
    
    /// <summary>
    /// Only DashStyle.Custom pens change the PDF dash; pens with other dash styles leave the
    /// writer's current setting.
    /// </summary>
    private void PdfSetDashPattern(Pen pen)
    {
        if (pen != null && pen.DashStyle == DashStyle.Custom)
        {
            try
            {
            double penWidth = pen.Width;
            // Thin pens count as width 1, so dashes never shrink below their pattern lengths
            // before the other factors apply.
            if (penWidth < 1.0)
                penWidth = 1.0;
            double[] pattern = new double[pen.DashPattern.Length];
            for (int i = 0; i < pen.DashPattern.Length; i++)
            {
                float f = pen.DashPattern[i];
                // Each dash length is scaled by the pen width, divided by SharedResources.ZoomFactor,
                // multiplied by 0.96/1.34 and rounded to two decimals. For example, with a pattern
                // value of 3, a width of 2 and a divisor of 1, the result is 3*2*0.96/1.34, which
                // is 4.3. A thrown exception leaves the writer's current dash setting as it was.
                pattern[i] = Math.Round(f * penWidth / SharedResources.ZoomFactor * 0.96 / 1.34, 2);
            }
            
            if (SharedResources.PdfDocument != null)
                SharedResources.PdfDocument.SetCustomLineDash(pattern, 0.0);
            }
            catch
            {
                
            }
        }
    }
    
    /// <summary>
    /// True sets round caps and joins, false sets flat caps with miter joins. With no PDF document
    /// open the calls throw, the exception is swallowed, and nothing is set.
    /// </summary>
    private void PdfSetLineStyle(bool round)
    {
        try
        {        
        if (round)
        {
            SharedResources.PdfDocument.SetLineCap(LineCap.Round);
            SharedResources.PdfDocument.SetLineJoin(LineJoin.Round);
        }
        else
        {
            SharedResources.PdfDocument.SetLineCap(LineCap.Flat);
            SharedResources.PdfDocument.SetLineJoin(LineJoin.Miter);
        }
        }
        catch
        {
            
        }
    }
    
    /// <summary>
    /// Measures the whole string as one character range inside a 1000 by 1000 layout box. It
    /// returns the region's right edge, which includes any leading offset, together with its
    /// height. Longer text wraps inside that box, and any exception, for example from a null
    /// string, gives an empty size.
    /// </summary>
    public static SizeF MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
    {
    	try
    	{        
        System.Drawing.StringFormat format     = new System.Drawing.StringFormat();
        System.Drawing.RectangleF   rect       = new System.Drawing.RectangleF( 0, 0, 1000, 1000 );
        System.Drawing.CharacterRange[]  ranges     = { new System.Drawing.CharacterRange( 0, text.Length ) };
        System.Drawing.Region[]    regions    = new System.Drawing.Region[1];

        format.SetMeasurableCharacterRanges( ranges );

        regions    = graphics.MeasureCharacterRanges( text, font, rect, format );
        rect       = regions[0].GetBounds( graphics );

        return new System.Drawing.SizeF(rect.Right + 0, rect.Height + 0);
    	}
    	catch
    	{
    		
    	}
    	return default(SizeF);
    }
    
    public static string SvgColor(int col)
    {
        // Alpha is masked off, so 0x80112233 becomes #112233 and then #123.
        string result = ShortenHexColor(string.Format("#{0:X6}", col & 0x00FFFFFF));
        return result;
    }
    
    public static string SvgEncode(string str)
    {
        // HtmlEncode escapes angle brackets, ampersands and quotes, so the string can sit inside
        // an SVG text element.
        string result = HttpUtility.HtmlEncode(str);
        return result;
    }
    
    public static string SvgColor(Color col)
    {
        string result = ShortenHexColor(string.Format("#{0:X6}", col.ToArgb() & 0x00FFFFFF));
        return result;
    }

    /// <summary>
    /// Shortens #RRGGBB to #RGB when each pair repeats its digit, so #FF00CC becomes #F0C while
    /// #FF01CC stays. Input shorter than seven characters throws inside the try and is returned
    /// unchanged.
    /// </summary>
    public static string ShortenHexColor(string str)
    {
        try
		{
            if (str[1] == str[2] && str[3] == str[4] && str[5] == str[6])
                return "#" + str[1].ToString() + str[3].ToString() + str[5].ToString();
        }
        catch
        {
        }
        return str;
    }

    /// <summary>
    /// Handles custom pens only. The pen width, scaled by ExportScaleX and at least 1, multiplies
    /// each dash, which is then divided by ZoomFactor and rounded to a whole number. Pattern 3,1
    /// with width 2 and both factors 1 gives stroke-dasharray of 6,2, with a trailing space so it
    /// joins to other attributes.
    /// </summary>
    public static string SvgDashArray(Pen pen)
    {
        if (pen.DashStyle == DashStyle.Custom)
        {
            double w = pen.Width * SharedResources.ExportScaleX;
            if (w < 1.0)
                w = 1.0;
            StringBuilder f = new StringBuilder();
            f.Append("stroke-dasharray=\"");
            foreach (float l in pen.DashPattern)
            {
                double dash = Math.Round(l * w / SharedResources.ZoomFactor);
                f.Append(dash.ToString(SharedResources.NumberFormat) + ",");
            }
            return f.ToString().Trim(",".ToCharArray()) + "\" ";
        }
        // Other dash styles give an empty string, so solid lines get no dash attribute.
        return "";
    }

    /// <summary>
    /// Width is multiplied by both export scales. Results up to 1.001 write no stroke-width,
    /// leaving SVG's default of 1, and width 2 with scales 1 and 1.5 gives a stroke-width of 3.
    /// Round caps are added unless flatCap is set.
    /// </summary>
    public static string SvgStrokeWidth(double width, bool flatCap)
    {
        width *= SharedResources.ExportScaleY;
        string cap = flatCap ? "" : "stroke-linecap=\"round\" ";
        width *= SharedResources.ExportScaleX;
        return (width <= 1.001 ? cap : cap + "stroke-width=\"" + Math.Round(width, 3).ToString(SharedResources.NumberFormat) + "\" ");
    }

    public static string SvgLineJoin()
    {
        string join = "stroke-linejoin=\"round\" ";
        return join;
    }

    /// <summary>
    /// Converts degrees to radians. Because y grows downward, larger angles move clockwise on
    /// screen as GDI+ arc angles do, and at 90 degrees the point is the bottom of the ellipse at
    /// centerY + radiusY.
    /// </summary>
    private PointD PointOnEllipse(double centerX, double centerY, double radiusX, double radiusY, double angleInDegrees)
    {
        double ret = angleInDegrees * Math.PI / 180;
        PointD l = new PointD(centerX + radiusX * Math.Cos(ret), centerY + radiusY * Math.Sin(ret));
        return l;
    }     
    
    /// <summary>
    /// Writes all records once to exactly one target: the SVG builder if SharedResources.SVG is
    /// set, else the PDF writer if a document is open, else the Graphics while no cached bitmap
    /// exists. clipRect applies only to the Graphics output, and only when both its width and
    /// height are positive.
    /// </summary>
    public void Draw(Graphics g, int x, int y, RectangleD clipRect = new RectangleD())
    {
        // High-quality smoothing is turned on only when OptionFlag13 is set and dpi_scale is below
        // 1.5; otherwise the Graphics keeps its current mode.
        if (SharedResources.OptionFlag13 && SharedResources.dpi_scale < 1.5)
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

        // This shares the lock with Clear so items cannot change during a replay. Any exception
        // in the SVG or PDF output ends the whole replay silently.
        lock (SharedResources.DrawLock)
        {
        try
        {
        if (SharedResources.SVG != null)
        {
            // Output SVG
            int x1 = x - this.reference_x;
            int y1 = y - this.reference_y;
            // Every SVG coordinate and size is multiplied by ExportScaleX; ExportScaleY is read
            // only inside SvgStrokeWidth.
            foreach (Object o in items)
            {
                if (o is FilledPolygonData)
                {
					FilledPolygonData l = (FilledPolygonData)o;
					int nr = l.points.Length;
					// Written as a polyline with a fill, which SVG fills as if closed; a zero
					// stroke width keeps the outline from enlarging the shape.
					double[] points = new double[nr*2];
					for (int i = 0; i < nr; i++)
					{
						points[2*i] = (x1 + l.points[i].X) * SharedResources.ExportScaleX;
						points[2*i+1] = (y1 + l.points[i].Y) * SharedResources.ExportScaleX;
					}
					StringBuilder s = new StringBuilder();
					for (int i = 0; i < points.Length/2; i++)
					{
						s.Append(points[2*i].ToString(SharedResources.NumberFormat) + " ");
						s.Append(points[2*i+1].ToString(SharedResources.NumberFormat) + " ");
					}
					SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<polyline points=\"{0}\" stroke=\"{1}\" fill=\"{2}\" stroke-width=\"0\" />", s.ToString().Trim(" ".ToCharArray()), SvgColor(l.color), SvgColor(l.color)));
                }
                else if (o is FilledRectangleData)
                {
					FilledRectangleData l = (FilledRectangleData)o;
					SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" stroke=\"{4}\" fill=\"{5}\" stroke-width=\"0\" />", (x1 + l.x1) * SharedResources.ExportScaleX, (y1 + l.y1) * SharedResources.ExportScaleX, (l.x2 - l.x1) * SharedResources.ExportScaleX, (l.y2 - l.y1) * SharedResources.ExportScaleX, SvgColor(l.color), SvgColor(l.color)));
                }
                else if (o is TriangleData)	// filled triangle
                {
					TriangleData l = (TriangleData)o;
					// The captured ARGB value gives both stroke and fill, with a zero stroke
					// width, like the filled polygon.
					Color col = Color.FromArgb(l.color);
					double[] points = new double[6];
					points[0] = (x1 + l.x1) * SharedResources.ExportScaleX;
					points[1] = (y1 + l.y1) * SharedResources.ExportScaleX;
					points[2] = (x1 + l.x2) * SharedResources.ExportScaleX;
					points[3] = (y1 + l.y2) * SharedResources.ExportScaleX;
					points[4] = (x1 + l.x3) * SharedResources.ExportScaleX;
					points[5] = (y1 + l.y3) * SharedResources.ExportScaleX;
					StringBuilder s = new StringBuilder();
					for (int i = 0; i < points.Length/2; i++)
					{
						s.Append(points[2*i].ToString(SharedResources.NumberFormat) + " ");
						s.Append(points[2*i+1].ToString(SharedResources.NumberFormat) + " ");
					}
					SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<polyline points=\"{0}\" stroke=\"{1}\" fill=\"{2}\" stroke-width=\"0\" />", s.ToString().Trim(" ".ToCharArray()), SvgColor(col), SvgColor(col)));
                }
                else if (o is FilledEllipseData)
                {
					FilledEllipseData l = (FilledEllipseData)o;
					Color col = Color.FromArgb(l.color);
					double left = l.x * SharedResources.ExportScaleX;
		            double top = l.y * SharedResources.ExportScaleX;
		            double width = l.w * SharedResources.ExportScaleX;
		            double height = l.h * SharedResources.ExportScaleX;
		            // Sides equal within FTCompare.IsEqual's tolerance give a circle element,
		            // otherwise an ellipse. Both centers add the scaled view offset to the scaled
		            // corner plus the radius, so a 20 by 20 box at (10,10) with zero offset and
		            // scale 1 gives a circle at (20,20) with r 10.
		            if (FTCompare.IsEqual(width, height))
		            {
						double radiusX = width / 2;
						double radiusY = height / 2;
						double centerX = x1 * SharedResources.ExportScaleX + left + radiusX;
				        double centerY = y1 * SharedResources.ExportScaleX + top + radiusY;
						SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<circle cx=\"{0}\" cy=\"{1}\" r=\"{2}\" stroke=\"{3}\" fill=\"{4}\" stroke-width=\"0\" />", centerX, centerY, radiusX, SvgColor(col), SvgColor(col)));
					}
					else
					{
						double radiusX = width / 2;
						double radiusY = height / 2;
						double centerX = x1 * SharedResources.ExportScaleX + left + radiusX;
		        		double centerY = y1 * SharedResources.ExportScaleX + top + radiusY;
						SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<ellipse cx=\"{0}\" cy=\"{1}\" rx=\"{2}\" ry=\"{3}\" stroke=\"{4}\" fill=\"{5}\" stroke-width=\"0\" />", centerX, centerY, radiusX, radiusY, SvgColor(col), SvgColor(col)));
					}
                }
                else if (o is RectangleData)	// rectangle
                {
					RectangleData l = (RectangleData)o;
					Color col = l.pen.Color;
					// Drawn without fill; the stroke attributes come from the shared helpers, each
					// ending with a space.
					SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" stroke=\"{4}\" fill=\"none\" {5}{6}{7}/>", (x1 + l.x1) * SharedResources.ExportScaleX, (y1 + l.y1) * SharedResources.ExportScaleX, (l.x2 - l.x1) * SharedResources.ExportScaleX, (l.y2 - l.y1) * SharedResources.ExportScaleX, SvgColor(col), SvgStrokeWidth((double)l.pen.Width, false), SvgLineJoin(), SvgDashArray(l.pen)));
                }
                else if (o is EllipseData)	// ellipse
                {
					EllipseData l = (EllipseData)o;
					Color col = l.pen.Color;
					double left = l.x * SharedResources.ExportScaleX;
		            double top = l.y * SharedResources.ExportScaleX;
		            double width = l.w * SharedResources.ExportScaleX;
		            double height = l.h * SharedResources.ExportScaleX;
		            if (FTCompare.IsEqual(width, height))
		            {
						double radiusX = width / 2;
						double radiusY = height / 2;
						double centerX = x1 * SharedResources.ExportScaleX + left + radiusX;
				        double centerY = y1 * SharedResources.ExportScaleX + top + radiusY;
						SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<circle cx=\"{0}\" cy=\"{1}\" r=\"{2}\" stroke=\"{3}\" fill=\"none\" {4}{5}/>", centerX, centerY, radiusX, SvgColor(col), SvgStrokeWidth((double)l.pen.Width, false), SvgDashArray(l.pen)));
					}
					else
					{
						double radiusX = width / 2;
						double radiusY = height / 2;
						double centerX = x1 * SharedResources.ExportScaleX + left + radiusX;
		        		double centerY = y1 * SharedResources.ExportScaleX + top + radiusY;
						SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<ellipse cx=\"{0}\" cy=\"{1}\" rx=\"{2}\" ry=\"{3}\" stroke=\"{4}\" fill=\"none\" {5}{6}/>", centerX, centerY, radiusX, radiusY, SvgColor(col), SvgStrokeWidth((double)l.pen.Width, false), SvgDashArray(l.pen)));
					}
                }
                else if (o is ArcData)	// arc
                {
					ArcData l = (ArcData)o;
					Color col = l.pen.Color;
					float sweep = l.sweepAngle;
					float start = l.startAngle;
					double left = l.x * SharedResources.ExportScaleX;
		            double top = l.y * SharedResources.ExportScaleX;
		            double width = l.w * SharedResources.ExportScaleX;
		            double height = l.h * SharedResources.ExportScaleX;
					// The path starts at the angle start and ends at start+sweep; the variable
					// names are the other way round. The large-arc flag is 1 for a sweep beyond 180
					// degrees either way, and the sweep flag is 1 for a positive (clockwise) sweep.
					PointD startPoint = PointOnEllipse(x1 * SharedResources.ExportScaleX + left + width / 2, y1 * SharedResources.ExportScaleX + top + height / 2, width / 2, height / 2, start + sweep);
					PointD endPoint = PointOnEllipse(x1 * SharedResources.ExportScaleX + left + width / 2, y1 * SharedResources.ExportScaleX + top + height / 2, width / 2, height / 2, start);
					// For a start of 0 and a sweep of 90, the path moves from the rightmost point
					// to the bottom point with large-arc 0 and sweep 1, the same quarter that GDI+
					// DrawArc draws.
					SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<path d=\"M {0} {1} A {2} {3} 0 {4} {10} {5} {6}\" stroke=\"{7}\" fill=\"none\" {8}{9}/>", endPoint.X, endPoint.Y, width / 2, height / 2, Math.Abs(sweep) > 180 ? 1 : 0, startPoint.X, startPoint.Y, SvgColor(col), SvgStrokeWidth((double)l.pen.Width, false), SvgDashArray(l.pen), sweep > 0 ? 1 : 0));
                }
                else if (o is LineData)	// line
                {
					LineData l = (LineData)o;
					// flatCap is true when the pen's end cap is Flat, which leaves out the round
					// linecap attribute.
					SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" {5}{6}/>", (x1 + l.x1) * SharedResources.ExportScaleX, (y1 + l.y1) * SharedResources.ExportScaleX, (x1 + l.x2) * SharedResources.ExportScaleX, (y1 + l.y2) * SharedResources.ExportScaleX, SvgColor(l.pen.Color), SvgStrokeWidth((double)l.pen.Width, l.pen.EndCap == System.Drawing.Drawing2D.LineCap.Flat), SvgDashArray(l.pen)));
                }
                else if (o is PolylineData)	// polyline
                {
					PolylineData l = (PolylineData)o;
					Color col = l.pen.Color;
					int nr = l.points.Length;
					double[] points = new double[nr*2];
					for (int i = 0; i < nr; i++)
					{
						// Stored tenths are divided by 10.0 here, so no precision is lost: 123
						// becomes 12.3 before scaling.
						points[2*i] = (x1 + l.points[i].X / 10.0) * SharedResources.ExportScaleX;
						points[2*i+1] = (y1 + l.points[i].Y/10.0) * SharedResources.ExportScaleX;
					}
					StringBuilder s = new StringBuilder();
					for (int i = 0; i < points.Length/2; i++)
					{
						s.Append(points[2*i].ToString(SharedResources.NumberFormat) + " ");
						s.Append(points[2*i+1].ToString(SharedResources.NumberFormat) + " ");
					}
					SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<polyline points=\"{0}\" stroke=\"{1}\" fill=\"none\" {2}{3}{4}/>", s.ToString().Trim(" ".ToCharArray()), SvgColor(col), SvgStrokeWidth(l.pen.Width, l.pen.EndCap == System.Drawing.Drawing2D.LineCap.Flat), SvgLineJoin(), SvgDashArray(l.pen)));
                }
                else if (o is TextData)	// string
                {
					TextData l = (TextData)o;
					// transform normalized position to pixel position in view
					Matrix m = l.matrix.Clone();
					// Appending the view offset moves the text after its own transform, so the
					// offset applies in view space.
					m.Translate(x1, y1, MatrixOrder.Append);
					float alignX = 0.0F;
					if (l.format.Alignment == StringAlignment.Far)
					{	// right aligned
						alignX = -alignX;
					}
					float dy = 0.0F;
					if (l.format.LineAlignment == StringAlignment.Far)
					{
						dy = - dy;
					}
					PointF p = new PointF(l.x + alignX, l.y + dy);
					PointF[] points = new PointF[1];
					points[0] = p;
					// Export font height is size times 100 times l_text_scale over ZoomPercent
					// times dpi_scale, so a 10-point font with l_text_scale 1, ZoomPercent 100 and
					// dpi_scale 1 gives 10.
					double fontHeight = l.font.Size * 100.0 * l_text_scale / SharedResources.ZoomPercent * SharedResources.dpi_scale;
					
					string s = "";
					// The first six matrix elements are rounded to four places; an identity result
					// writes no transform attribute.
					for (int k = 0; k < 6; k++)
                        s += Math.Round(m.Elements[k], 4).ToString(SharedResources.NumberFormat) + ",";
                    string matrix_str = "";
                    if (s != "1,0,0,1,0,0,")
                        matrix_str = " transform=\"matrix(" + s.Trim(",".ToCharArray()) + ")\"";
                    
					string anchor = "";
					// The x nudge is a quarter of the font height for left-aligned text, minus 1.3
					// times that for right-aligned text, and 0 for centered text; with height 10
					// these are 2, -2 and 0.
					int textDx = (int)(fontHeight / 4);
					if (l.format.Alignment == StringAlignment.Far)
					{	// right aligned
	                    anchor = "text-anchor=\"end\" ";
	                    textDx = -(int)(textDx * 1.3);
					}
					else if (l.format.Alignment == StringAlignment.Center)
					{	// mid aligned
	                    anchor = "text-anchor=\"middle\" ";
	                    textDx = 0;
					}
					
					string baseline = "";
					// The y nudge moves the top-anchored GDI+ position to an SVG baseline. It is
					// 1.2 heights plus 1 for top alignment, minus a third plus 1 for bottom, and a
					// half minus 1 for center, so height 10 gives 13, -4 and 4.
					int textDy = (int)Math.Round(fontHeight * 1.2 + 1);
					if (l.format.LineAlignment == StringAlignment.Far)
					{
						textDy = - (int)Math.Round(fontHeight / 3 + 1);
					}
					else if (l.format.LineAlignment == StringAlignment.Center)
					{
						textDy = (int)Math.Round(fontHeight / 2 - 1);
					}
					
					// Font size is 1.35 times the computed height times ExportScaleX, to one
					// decimal, so height 10 at scale 1 gives 13.5. Bold, italic and underline or
					// strike-through become separate attributes.
					string style = string.Format(SharedResources.NumberFormat, "font-size=\"{0:G}\" font-family=\"" + l.font.Name + "\" ", Math.Round(fontHeight * 1.35 * SharedResources.ExportScaleX, 1));
					if (l.font.Bold) style += "font-weight=\"bold\" ";
					if (l.font.Italic) style += "font-style=\"italic\" ";
					if (l.font.Underline && l.font.Strikeout)
						style += "text-decoration=\"underline line-through\" ";
					else if (l.font.Underline)
						style += "text-decoration=\"underline\" ";
					else if (l.font.Strikeout)
						style += "text-decoration=\"line-through\" ";
						
					// HTML text is drawn by DrawSvgString with the unrounded matrix and
					// RenderContext.zoom; plain text is encoded and written as one text element in
					// the color captured at add time.
					if (l.isHtml)	// HTML text enabled
					    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawSvgString(SharedResources.SVG, l.str, l.font, style, l.brush.Color, points[0].X, points[0].Y, anchor, baseline, l.format, (SharedResources.RenderContext.zoom), matrix_str, m);
					else
						SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<text x=\"{0:G}\" y=\"{1:G}\" {2}{3}{4}fill=\"{5}\"{6}>{7}</text>", (points[0].X + textDx) * SharedResources.ExportScaleX, (points[0].Y + textDy) * SharedResources.ExportScaleX, style, anchor, baseline, SvgColor(l.color), matrix_str, SvgEncode(l.str)));
                }
                else if (o is ImageData)
                {
                    ImageData f = (ImageData)o;
					// The bitmap is the same object the screen replay draws, so its resolution is
					// set to the Graphics DPI only while encoding and restored afterwards.
					float dpiX = f.bmp.HorizontalResolution;
					float dpiY = f.bmp.VerticalResolution;
					f.bmp.SetResolution(g.DpiX, g.DpiY);
					try
					{
					using (MemoryStream ms = new MemoryStream())
					{
                        f.bmp.Save(ms, ImageFormat.Png);
                        byte[] ba = ms.GetBuffer();
                        if (ba != null && ba.Length > 0)
                        {
                            string base64string = Convert.ToBase64String(ba);
                            
                            // A zero width or height falls back to the bitmap's pixel size,
                            // separately for each dimension.
                            int imgW = f.w > 0 ? f.w : f.bmp.Width;
                            int imgH = f.h > 0 ? f.h : f.bmp.Height;
                            
		                    SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<image x=\"{0:G}\" y=\"{1:G}\" width=\"{2:G}\" height=\"{3:G}\" xlink:href=\"data:image/png;base64,{4}\" />", (x1 + f.x) * SharedResources.ExportScaleX, (y1 + f.y) * SharedResources.ExportScaleX, imgW * SharedResources.ExportScaleX, imgH * SharedResources.ExportScaleX, base64string));
						}
					}
					}
					catch
					{
					}
					
					f.bmp.SetResolution(dpiX, dpiY);
	            }
            }
            }
            else if (SharedResources.PdfDocument != null)
            {
                // PDF output
                int x1 = x - this.reference_x;
                // Unlike SVG, no export scale is applied; each branch sets its own colors and
                // widths and ends with FTPDFresetGraphicsState.
                int y1 = y - this.reference_y;
				foreach (Object o in items)
					if (o is FilledPolygonData)	// polygon
					{	// the last point = the first one
						FilledPolygonData l = (FilledPolygonData)o;
						Color col = Color.FromArgb(l.color);
						// Stroke and fill share one color, so the hairline outline from
						// FTPDFdrawPolygon matches the fill.
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						FTPDFsetColorFill(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						int nr = l.points.Length;
						double[] points = new double[nr * 2];
						for (int i = 0; i < nr; i++)
						{
							points[2*i] = x1 + l.points[i].X;
							points[2*i+1] = y1 + l.points[i].Y;
						}
						FTPDFdrawPolygon(points, nr);
						FTPDFresetGraphicsState();
					}
					else if (o is FilledRectangleData)	// filled rectangle
					{
						FilledRectangleData l = (FilledRectangleData)o;
						Matrix m = null;
						// When a matrix was stored, it is cloned, the view offset is appended, and
						// the result is sent as the PDF transform after a reset and before the
						// corners are drawn.
						if (l.matrix != null)
						{
						  m = l.matrix.Clone();
						  m.Translate(x1, y1, MatrixOrder.Append);
						  FTPDFresetGraphicsState();
						  double[,] matrix2 = new double[3,3];
						  matrix2[0,0] = m.Elements[0]; matrix2[0,1] = m.Elements[1]; matrix2[0,2] = 0.0;
						  matrix2[1,0] = m.Elements[2]; matrix2[1,1] = m.Elements[3]; matrix2[1,2] = 0.0;
						  matrix2[2,0] = m.Elements[4]; matrix2[2,1] = m.Elements[5]; matrix2[2,2] = 1.0;
						  FTPDFsetTransformationMatrix(matrix2);
						}
						Color col = Color.FromArgb(l.color);
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						FTPDFsetColorFill(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						// Four corners in order top-left, top-right, bottom-right, bottom-left on
						// the y-down page.
						double[] points = new double[8];
						points[0] = x1 + l.x1;
						points[1] = y1 + l.y1;
						points[2] = x1 + l.x2;
						points[3] = points[1];
						points[4] = points[2];
						points[5] = y1 + l.y2;
						points[6] = points[0];
						points[7] = points[5];
						FTPDFdrawPolygon(points, 4);
						FTPDFresetGraphicsState();
					}
				    else if (o is TriangleData)	// triangle
					{	// the last point = the first one
						TriangleData l = (TriangleData)o;
						Color col = Color.FromArgb(l.color);
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						FTPDFsetColorFill(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						double[] points = new double[6];
						points[0] = x1 + l.x1;
						points[1] = y1 + l.y1;
						points[2] = x1 + l.x2;
						points[3] = y1 + l.y2;
						points[4] = x1 + l.x3;
						points[5] = y1 + l.y3;
						FTPDFdrawPolygon(points, 3);
						FTPDFresetGraphicsState();
					}
					else if (o is FilledEllipseData)	// filled ellipse
					{
						FilledEllipseData l = (FilledEllipseData)o;
						Color col = Color.FromArgb(l.color);
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						FTPDFsetColorFill(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						// Ellipse bounds are passed as corners: right is x plus w and bottom is y
						// plus h, all shifted by the view offset.
						FTPDFDrawEllipse(x1 + l.x, y1 + l.y, x1 + l.x + l.w, y1 + l.y + l.h);
						FTPDFresetGraphicsState();
					}
                    else if (o is RectangleData)	// rectangle
					{
						RectangleData l = (RectangleData)o;
						Color col = l.pen.Color;
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						FTPDFsetLineWidth(l.pen.Width);
						PdfSetDashPattern(l.pen);
						// Cap and join follow SharedResources.RoundLineCaps for every stroked PDF
						// item, not the pen's own caps.
						PdfSetLineStyle(SharedResources.RoundLineCaps);
						// Five points with the first repeated at the end, so the polyline closes
						// the outline.
						double[] points = new double[10];
						points[0] = x1 + l.x1;
						points[1] = y1 + l.y1;
						points[2] = x1 + l.x2;
						points[3] = points[1];
						points[4] = points[2];
						points[5] = y1 + l.y2;
						points[6] = points[0];
						points[7] = points[5];
						points[8] = points[0];
						points[9] = points[1];
						FTPDFdrawPolyline(points, 5);
						FTPDFsetLineDash("[] 0");
						FTPDFresetGraphicsState();
					}
					else if (o is EllipseData)	// ellipse
					{
						EllipseData l = (EllipseData)o;
						Color col = l.pen.Color;
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
                        // The fill is white with alpha 0, so only the stroke shows.
                        FTPDFsetColorFill(1.0, 1.0, 1.0, 0.0);
						FTPDFsetLineWidth(l.pen.Width);
						PdfSetDashPattern(l.pen);
						PdfSetLineStyle(SharedResources.RoundLineCaps);
						FTPDFDrawEllipse(x1 + l.x, y1 + l.y, x1 + l.x + l.w, y1 + l.y + l.h);
						FTPDFsetLineDash("[] 0");
						FTPDFresetGraphicsState();
					}
					else if (o is ArcData)	// arc
					{
						ArcData l = (ArcData)o;
						Color col = l.pen.Color;
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
                        FTPDFsetColorFill(1.0, 1.0, 1.0, 0.0);
						FTPDFsetLineWidth(l.pen.Width);
						PdfSetDashPattern(l.pen);
						PdfSetLineStyle(SharedResources.RoundLineCaps);
		                double left = l.x;
		                double top = l.y;
		                double width = l.w;
		                double height = l.h;
						// Arc bounds become corners as for ellipses, and the angles are passed in
						// degrees as recorded.
						FTPDFdrawArc(x1 + left, y1 + top, x1 + left + width, y1 + top + height, l.startAngle, l.sweepAngle);
						FTPDFsetLineDash("[] 0");
						FTPDFresetGraphicsState();
					}
					else if (o is LineData)	// line
					{
						LineData l = (LineData)o;
						Matrix m = null;
						// Uses the same matrix steps as the filled rectangle branch above.
						if (l.matrix != null)
						{
						  m = l.matrix.Clone();
						  m.Translate(x1, y1, MatrixOrder.Append);
						  FTPDFresetGraphicsState();
						  double[,] matrix2 = new double[3,3];
						  matrix2[0,0] = m.Elements[0]; matrix2[0,1] = m.Elements[1]; matrix2[0,2] = 0.0;
						  matrix2[1,0] = m.Elements[2]; matrix2[1,1] = m.Elements[3]; matrix2[1,2] = 0.0;
						  matrix2[2,0] = m.Elements[4]; matrix2[2,1] = m.Elements[5]; matrix2[2,2] = 1.0;
						  FTPDFsetTransformationMatrix(matrix2);
						}						
						Color col = l.pen.Color;
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						FTPDFsetLineWidth(l.pen.Width);
						PdfSetDashPattern(l.pen);
						PdfSetLineStyle(SharedResources.RoundLineCaps);
						FTPDFdrawLine(x1 + l.x1, y1 + l.y1, x1 + l.x2, y1 + l.y2);
						FTPDFsetLineDash("[] 0");
						FTPDFresetGraphicsState();
					}
					else if (o is PolylineData)	// polyline
					{
						PolylineData l = (PolylineData)o;
						Color col = l.pen.Color;
						FTPDFsetColorStroke(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
						FTPDFsetLineWidth(l.pen.Width);
						PdfSetDashPattern(l.pen);
						PdfSetLineStyle(SharedResources.RoundLineCaps);
						int nr = l.points.Length;
						double[] points = new double[nr * 2];
						for (int i = 0; i < nr; i++)
						{
							// Tenths are divided back into view units before the offset is added,
							// so 123 becomes 12.3.
							points[2*i] = (x1 + l.points[i].X / 10.0);
							points[2*i+1] = (y1 + l.points[i].Y / 10.0);
						}
						FTPDFdrawPolyline(points, nr);
						FTPDFsetLineDash("[] 0");
						FTPDFresetGraphicsState();
					}
					else if (o is TextData)	// string
					{
		                TextData l = (TextData)o;
		                // transform normalized position to pixel position in view
		                Matrix m = l.matrix.Clone();
		                m.Translate(x1, y1, MatrixOrder.Append);
                        Color col = Color.FromArgb(l.color);
                        float alignX = 0.0F;
		                // a and b encode the horizontal and vertical alignment as 0 for near, 1
		                // for center and 2 for far, and go to the writer as halign and valign.
		                int a = 0;
		                if (l.format.Alignment == StringAlignment.Far)
		                {	// right aligned
			                a = 2;
		                    alignX = -alignX;
		                }
		                else if (l.format.Alignment == StringAlignment.Center)
		                {	// mid aligned
			                a = 1;
		                }
                        float dy = 0.0F;
		                int b = 0;
		                if (l.format.LineAlignment == StringAlignment.Far)
		                {
						    b = 2;
				            dy = - dy;
		                }
		                else if (l.format.LineAlignment == StringAlignment.Center)
		                {
							b = 1;
		                }
		                PointF p = new PointF(l.x + alignX, l.y + dy);
		                PointF[] points = new PointF[1];
		                points[0] = p;
		                // Same font height formula as the SVG branch, passed to the writer as the
		                // font size.
		                double fontHeight = l.font.Size * 100.0 * l_text_scale / SharedResources.ZoomPercent * SharedResources.dpi_scale;

		                // The reset comes before the font and transform are set, so they apply to
		                // this text alone.
		                FTPDFresetGraphicsState();
		                String s = l.font.Name;
		                FTPDFuseFont(Path.GetTempPath(), s, fontHeight, l.font.Bold ? 1 : 0, l.font.Italic ? 1 : 0, l.font.Underline ? 1 : 0, l.font.Strikeout ? 1 : 0);
		                double[,] matrix = new double[3,3];
		                matrix[0,0] = m.Elements[0]; matrix[0,1] = m.Elements[1]; matrix[0,2] = 0.0;
                        matrix[1,0] = m.Elements[2]; matrix[1,1] = m.Elements[3]; matrix[1,2] = 0.0;
                        matrix[2,0] = m.Elements[4]; matrix[2,1] = m.Elements[5]; matrix[2,2] = 1.0;
                        FTPDFsetTransformationMatrix(matrix);
                        
                        if (l.isHtml)	// HTML text
						    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawPdfString(SharedResources.PdfDocument, l.str, l.font, l.brush.Color, points[0].X, points[0].Y, a, b, l.format, (SharedResources.RenderContext.zoom), m);
						else
						{
						    FTPDFsetColorFill(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
							// An external link recorded at add time takes precedence; otherwise a
							// page number above 0 makes an internal link, and 0 or less writes
							// plain text.
							if (l.externalLink != null)		// external link
							{
    							FTPDFwriteTextExternalLink(points[0].X, points[0].Y, l.str, b, a, l.externalLink);
						    }
						    else if (l.linkPage > 0)
						    {
							    FTPDFwriteTextLink(points[0].X, points[0].Y, l.str, b, a, l.linkPage);
						    }
						    else
						    {
							    FTPDFwriteText(points[0].X, points[0].Y, l.str, b, a);
						    }
						    FTPDFresetGraphicsState();
						}
					}
                    else if (o is ImageData)
                    {
                        try
                        {
                            ImageData f = (ImageData)o;
                            bool drawn = false;
                            try
                            {                                
                                // The file is tried first when the record has one. An exception or
                                // a false result falls back to the bitmap, drawn at the Graphics
                                // DPI, with its resolution restored afterwards.
                                if (f.file != null)
                                    drawn = FTPDFdrawImage(f.file, x1 + f.x, y1 + f.y, f.w, f.h);
                            }
                            catch
                            {
                                drawn = false;
                            }
                            if (!drawn && f.bmp != null)
                            {
                                float dpiX = f.bmp.HorizontalResolution;
                                float dpiY = f.bmp.VerticalResolution;
                                f.bmp.SetResolution(g.DpiX, g.DpiY);
					            FTPDFdrawImage(f.bmp, x1 + f.x, y1 + f.y, f.w, f.h);
					            f.bmp.SetResolution(dpiX, dpiY);
                            }
                        }
                        catch
                        {
                        }
                    }
            }
            else if (bitmap == null)
            {   // output to a graphics area
                // With OptionFlag6 set, only the per-type line list is handed to
                // SharedResources.RenderLinesCache with zero offsets, and only when that delegate
                // is set. No other record is drawn in this branch, and the items list is not read.
                if (SharedResources.OptionFlag6)
                {
                    foreach (Type t in types)
                    {
                    	if (lists.ContainsKey(t))
                        if (t == typeof(List<LineData>))
                        {   // lines
                            List<LineData> l = (List<LineData>)lists[t];
                            if (SharedResources.RenderLinesCache != null)
					            SharedResources.RenderLinesCache(l, 0, 0);
                        }
                    }
                }
                else
                {
                    int x1 = x - reference_x;
                    int y1 = y - reference_y;
				    // A default clipRect has zero size, so no clip is set and the Graphics keeps
				    // its own clip.
				    bool clip = clipRect.Width > 0.0 && clipRect.Height > 0.0;
				    if (clip)
				        g.SetClip(new RectangleD(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height).ToRectangle());
				foreach(Object o in items)
				{
                    // Exact type comparison on the boxed value's runtime type picks the branch.
                    Type t = o.GetType();
                    // A failing item, for example a zero-size gradient rectangle or a disposed
                    // brush, skips only itself, so the rest is drawn and the clip is reset.
                    try
                    {
                    if (t == typeof(LineData))
                    {   // lines
                        LineData l = (LineData)o;
                        try
                        {
                            // The inner try lets a failing line, for example one with a disposed
                            // pen, skip quietly before the outer handler is reached.
                            g.DrawLine(l.pen, x1 + l.x1, y1 + l.y1, x1 + l.x2, y1 + l.y2);
                        }
                        catch
                        {
                        }
                    }
                    else if (t == typeof(PolylineData))
                    {   // connected lines
                            PolylineData l = (PolylineData)o;
                            int nr = l.points.Length;
                            Point[] points = new Point[nr];
                            for (int i = 0; i < nr; i++)
                            {
                                // Integer division by PointScale truncates toward zero, so 123
                                // gives 12 and -123 gives -12; screen polylines drop the tenths
                                // kept for export.
                                points[i] = new Point(x1 + l.points[i].X / PointScale, y1 + l.points[i].Y / PointScale);
                            }
                            try
							{                        	
	                            g.DrawLines(l.pen, points);
							}
							catch
							{
								
							}
                    }
                    else if (t == typeof(TriangleData))
                    {
                            TriangleData l = (TriangleData)o;
                            g.FillPolygon(l.brush, new Point[] {
                                new Point(x1 + l.x1, y1 + l.y1),
                                new Point(x1 + l.x2, y1 + l.y2),
                                new Point(x1 + l.x3, y1 + l.y3)});
                    }
                    else if (t == typeof(RectangleData))
                    {
                            RectangleData l = (RectangleData)o;
                            g.DrawRectangle(l.pen, new Rectangle(new Point(x1 + l.x1, y1 + l.y1), new Size(l.x2 - l.x1, l.y2 - l.y1)));
                    }
                    else if (t == typeof(FilledRectangleData))
                    {
                            FilledRectangleData l = (FilledRectangleData)o;
                            if (l.brush.Color.A == 255)
                            {	// not transparent color, draw directly
                                g.FillRectangle(l.brush, new Rectangle(new Point(x1 + l.x1, y1 + l.y1), new Size(l.x2 - l.x1, l.y2 - l.y1)));
                            }
                            if (l.brush.Color.A != 255)
                            {
                                g.FillRectangle(l.brush, new Rectangle(new Point(x1 + l.x1, y1 + l.y1), new Size(l.x2 - l.x1, l.y2 - l.y1)));
                            }
                    }
                    else if (t == typeof(GradientRectangleData))
                    {
                            GradientRectangleData l = (GradientRectangleData)o;
                            // A new brush sized to the fill rectangle is created and disposed for
                            // each item; a zero width or height makes the constructor throw, and
                            // only this item is skipped.
                            using (var b = new LinearGradientBrush(new Rectangle(new Point(x1 + l.x1, y1 + l.y1), new Size(l.x2 - l.x1, l.y2 - l.y1)), Color.FromArgb(l.color1), Color.FromArgb(l.color2), l.direction))
                            {
                                g.FillRectangle(b, new Rectangle(new Point(x1 + l.x1, y1 + l.y1), new Size(l.x2 - l.x1, l.y2 - l.y1)));
                            }
                    }
                    else if (t == typeof(GradientPolygonData))
                    {
                            GradientPolygonData l = (GradientPolygonData)o;
                            Rectangle rc = l.rect;
                            // move rect to plot area
                            rc.Offset(x1, y1);
                            // The gradient rectangle is moved into the view by the same offset as
                            // the points, and angle is in degrees.
                            using (var b = new LinearGradientBrush(rc, Color.FromArgb(l.color1), Color.FromArgb(l.color2), l.angle))
                            {
                                int nr = l.points.Length;
                                Point[] polygon = new Point[nr];
                                for (int i = 0; i < nr; i++)
                                {
                                    polygon[i] = new Point(x1 + l.points[i].X, y1 + l.points[i].Y);
                                }
                                g.FillPolygon(b, polygon);
                            }
                    }
                    else if (t == typeof(FilledPolygonData))
                    {
                            FilledPolygonData l = (FilledPolygonData)o;
                            int nr = l.points.Length;
                            Point[] points = new Point[nr];
                            for (int i = 0; i < nr; i++)
                            {
                                // Filled polygon points are whole view units, not tenths, so only
                                // the offset is added.
                                points[i] = new Point(x1 + l.points[i].X, y1 + l.points[i].Y);
                            }
                            g.FillPolygon(l.brush, points);
                    }
                    else if (t == typeof(EllipseData))
                    {
                            EllipseData l = (EllipseData)o;
                            g.DrawEllipse(l.pen, x1 + l.x, y1 + l.y, l.w, l.h);
                    }
                    else if (t == typeof(ArcData))
                    {
                            ArcData l = (ArcData)o;
                            g.DrawArc(l.pen, x1 + l.x, y1 + l.y, l.w, l.h, l.startAngle, l.sweepAngle);
                    }
                    else if (t == typeof(FilledEllipseData))
                    {
                            FilledEllipseData l = (FilledEllipseData)o;
                            if (l.brush.Color.A == 255)
                            {	// not transparent color, draw directly
                                g.FillEllipse(l.brush, x1 + l.x, y1 + l.y, l.w, l.h);
                            }
                            if (l.brush.Color.A != 255)
                            {
                                g.FillEllipse(l.brush, x1 + l.x, y1 + l.y, l.w, l.h);
                            }
                    }
                    else if (t == typeof(TextData))
                    {
                            TextData l = (TextData)o;
					        // The record's matrix plus the view offset is multiplied into a copy
					        // of the current transform. Multiply's default Prepend order applies
					        // the text matrix first and the existing transform second. The
					        // Graphics state is saved before and restored after, so later items
					        // see the original transform.
					        GraphicsState state = null;
					        Matrix oldTransform = g.Transform;
					        Matrix newTransform = oldTransform.Clone();
					        Matrix lastMatrix = null;
					        Matrix textMatrix = l.matrix.Clone();
					        textMatrix.Translate(x1, y1, MatrixOrder.Append);
					        if (textMatrix != null && (lastMatrix == null || !textMatrix.Equals(lastMatrix)))
					        {
						        lastMatrix = textMatrix;
						        if (state == null)
							        state = g.Save();
						        newTransform = oldTransform.Clone();
						        newTransform.Multiply(textMatrix);
						        g.Transform = newTransform;
					        }
                            // HTML text goes through DrawGrafcetString; both paths draw at the
                            // stored x and y, in the text matrix's input space, with the recorded
                            // format.
                            if (l.isHtml)	// HTML text
                                FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawGrafcetString(g, l.str, l.font, l.brush, l.x, l.y, l.format);
						    else
                                g.DrawString(l.str, l.font, l.brush, l.x, l.y, l.format);
                            if (state != null)
                                g.Restore(state);
                    }
                    else if (t == typeof(ImageData))
                    {
                            ImageData f = (ImageData)o;
                            // The resolution is set to the Graphics DPI so DrawImage does not
                            // rescale by the bitmap's own DPI, then restored.
                            float dpiX = f.bmp.HorizontalResolution;
                            float dpiY = f.bmp.VerticalResolution;
                            f.bmp.SetResolution(g.DpiX, g.DpiY);
                            // When both sizes are zero, the image is drawn at the bitmap's own
                            // size; otherwise w and h are used as given.
                            if (FTCompare.IsZero(f.w) && FTCompare.IsZero(f.h))
                                g.DrawImage(f.bmp, x1 + f.x, y1 + f.y);
                            else
                                g.DrawImage(f.bmp, x1 + f.x, y1 + f.y, f.w, f.h);
					        f.bmp.SetResolution(dpiX, dpiY);
                    }
                    }
                    catch
                    {
                    }
				    }
				    // The clip is reset only when one was set, after all items are drawn.
				    if (clip)
				        g.ResetClip();
                }
            }
        }
        catch
        {
        }
        }
    }
}
}
