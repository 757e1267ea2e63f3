/*
 * Draws line, shape, image and text-measuring primitives for a component's graphics layer, all as
 * static helpers on GraphicPrimitive. DrawPolyLine takes local coordinates through a fixed chain
 * of scalings, rotations, anchor offsets, zoom and offset. It then hands the device-space points
 * to the lower-level fill, line, dash-end and cap helpers. Each low-level helper records into
 * SharedResources.RenderContext when one is set, and otherwise draws directly on the Graphics,
 * usually after rounding coordinates. The shape helpers share two conventions: a negative width or
 * height is first turned into a positive size at a moved origin, and some of them return early
 * when the static flag _f32bc_ is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;


using System.Drawing;
using FTLib;

using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace FTLib {
    public partial class FTComponent : FTObject, IEnumerable  {

        #region ComponentGraphics

        public partial class ComponentGraphics {

            public partial class GraphicsLayer {

                public partial struct GraphicPrimitive {

                    #region Lines

                    /// <summary>
                    /// Copies the input points and transforms the copies in this order: local
                    /// scale, local rotation, scale and rotation about the connection point, then
                    /// translation by the three anchor points, zoom and offset. It then draws the
                    /// fill, the border, the dash ends and the caps. x_points and y_points are
                    /// expected to have equal length and are not modified.
                    /// </summary>
                    private static void DrawPolyLine(System.Drawing.Graphics g, PointD ori_point, PointD ref_point, PointD con_point,
                        double c_scale_x, double c_scale_y, double c_rotation, double zoom, System.Drawing.PointF offset, DrawOptions options,
                        double l_scale_x, double l_scale_y, double l_rotation, double[] x_points, double[] y_points, Color color, Color fill_color,
                        double thickness, LineStyle style, LineEndCap start_cap, LineEndCap end_cap, double line_value, bool draw_only_caps) {

                        // Every transformation below writes into these copies, so x_points and
                        // y_points keep their original values, and the cap-angle code further down
                        // reads those originals.
                        double[] points_x = (double[])x_points.Clone();
                        double[] points_y = (double[])y_points.Clone();

                        // If scale
                        if ((int)(l_scale_x * PrecisionFactor) != 100) {
                            // The test truncates l_scale_x * PrecisionFactor to an int and
                            // compares it with 100. A scale whose product truncates to exactly 100
                            // skips the loop and leaves the points unscaled.
                            for (int i = 0; i < points_x.Length; i++)
                                points_x[i] *= l_scale_x;
                        }
                        // The y scale is tested and applied independently of x, so the two axes
                        // can be scaled differently.
                        if ((int)(l_scale_y * PrecisionFactor) != 100) {
                            for (int i = 0; i < points_y.Length; i++)
                                points_y[i] *= l_scale_y;
                        }

                        // If relative rotation:
                        if ((int)(l_rotation * PrecisionFactor) != 0) {
                            // Snapshots are needed because each new x and y is computed from both
                            // old coordinates. Rotating in place would feed an already rotated x
                            // into the y formula. RotateCoordinate is called with selector 1 for
                            // the x result and 0 for the y result.
                            double[] x2 = (double[])points_x.Clone();
                            double[] y2 = (double[])points_y.Clone();

                            for (int i = 0; i < points_x.Length; i++) {
                                points_x[i] = RotateCoordinate(1, l_rotation, x2[i], y2[i]);
                                points_y[i] = RotateCoordinate(0, l_rotation, x2[i], y2[i]);
                            }
                        }

                        // If scale with connection:
                        if ((int)(c_scale_x * PrecisionFactor) != 100) {
                            for (int i = 0; i < points_x.Length; i++) {
                                // x' = (x + con.X) * s - con.X, whose fixed point is x = -con.X;
                                // after con_point is added back below, that point lands on
                                // ori_point + ref_point. Example: x = 2, con.X = 3, s = 2 gives (2
                                // + 3) * 2 - 3 = 7.
                                points_x[i] = (points_x[i] + con_point.X) * c_scale_x - con_point.X;
                            }
                        }

                        if ((int)(c_scale_y * PrecisionFactor) != 100) {
                            for (int i = 0; i < points_y.Length; i++) {
                                points_y[i] = (points_y[i] + con_point.Y) * c_scale_y - con_point.Y;
                            }
                        }

                        // If rotation with connection:
                        if ((int)(c_rotation * PrecisionFactor) != 0) {
                            // Same snapshot reason as the local rotation. Each point is shifted by
                            // con_point before rotating and shifted back afterwards, so the
                            // rotation centre is the same fixed point as for the connection
                            // scaling above.
                            double[] x2 = (double[])points_x.Clone();
                            double[] y2 = (double[])points_y.Clone();

                            for (int i = 0; i < points_x.Length; i++) {
                                points_x[i] = RotateCoordinate(1, c_rotation, x2[i] + con_point.X, y2[i] + con_point.Y) - con_point.X;
                                points_y[i] = RotateCoordinate(0, c_rotation, x2[i] + con_point.X, y2[i] + con_point.Y) - con_point.Y;
                            }
                        }

                        // Device coordinate = (point + ori_point + ref_point + con_point) * zoom +
                        // offset. Example: x = 7, ori.X = 1, ref.X = 0, con.X = 3, zoom = 2,
                        // offset.X = 5 gives (7 + 1 + 0 + 3) * 2 + 5 = 27. points_x and points_y
                        // keep the pre-mapping values for the dash ends.
                        double[] d_points_x = new double[points_x.Length], d_points_y = new double[points_y.Length];
                        for (int i = 0; i < points_x.Length; i++) {
                            d_points_x[i] = (points_x[i] + ori_point.X + ref_point.X + con_point.X) * zoom + offset.X;
                            d_points_y[i] = (points_y[i] + ori_point.Y + ref_point.Y + con_point.Y) * zoom + offset.Y;
                        }

                        // A fill needs a non-transparent fill colour and at least three points. No
                        // fill is drawn when only the caps are requested.
                        if (!FTCompare.ColorEqual(fill_color, Color.Transparent) && points_x.Length > 2 && !draw_only_caps) {  // Fill the polygon
                            System.Drawing.SolidBrush brush = SharedResources.GetBrush(fill_color);

                            FillPolygon(g, brush, d_points_x, d_points_y);
                        }

                        // The border is stroked when the fill colour differs from the line colour
                        // or the thickness is positive. So a zero-thickness border in the fill's
                        // own colour is skipped. The requested style is used only when
                        // options._f14dc_ is set; otherwise the pen is a standard line.
                        if (FTCompare.ColorEqual(fill_color, color) == false || thickness > 0) {  // Draw border
                            System.Drawing.Pen pen = SharedResources.GetPen(zoom, color, thickness, options._f14dc_ ? style : LineStyle.STY_STDLINE);

                            // Exceptions from stroking are caught and ignored, so the dash ends
                            // and caps below are still attempted.
                            try {
                                if (!draw_only_caps)
                                    DrawLines(g, pen, d_points_x, d_points_y);
                            }
                            catch {

                            }

                            // For dashed lines, each segment gets an extra short solid piece at
                            // its end point. It is computed from the pre-mapping points, and
                            // DrawDashEnd maps it to device space itself. This also runs when
                            // draw_only_caps is set.
                            if (style == LineStyle.STY_DASH)
                                for (int i = 1; i < points_x.Length; i++) {
                                    double x0 = points_x[i - 1], x1 = points_x[i], y0 = points_y[i - 1], y1 = points_y[i];
                                    DrawDashEnd(g, ref ori_point, ref ref_point, ref con_point, zoom, ref offset, pen, x0, y0, x1, y1);
                                }
                        }

                        // Caps require options._f36e2_, at least two points and a cap on at least
                        // one end. The two-point minimum keeps the index len_ - 1 used below
                        // valid.
                        if (options._f36e2_ && points_x.Length > 1 && (start_cap != LineEndCap.CAP_NONE || end_cap != LineEndCap.CAP_NONE)) {
                            System.Drawing.Pen cap_pen = SharedResources.GetPen(zoom, color, thickness, options._f14dc_ ? style : LineStyle.STY_STDLINE);
                            int len_ = points_x.Length - 1;
                            // The cap positions are the first and last device-space points, so
                            // they follow every transformation applied above.
                            double d_x0 = d_points_x[0], d_y0 = d_points_y[0], d_x2 = d_points_x[len_], d_y2 = d_points_y[points_y.Length - 1];
                            // The angles come from the original, untransformed first and last
                            // segments. Atan2 is negated, so a segment from (0,0) to (1,1) gives
                            // -45. A vertical segment gets -90 when y increases and 90 when it
                            // decreases.
                            double end_angle = 0, start_angle = 0;
                            // Cap angles are in degrees!
                            if (FTCompare.IsEqual(x_points[len_ - 1], x_points[len_]))
                                end_angle = y_points[len_ - 1] < y_points[len_] ? -90 : 90;
                            else
                                end_angle = -Math.Atan2(y_points[len_] - y_points[len_ - 1], x_points[len_] - x_points[len_ - 1]) * 180 / Math.PI;
                            if (FTCompare.IsEqual(x_points[0], x_points[1]))
                                start_angle = y_points[0] < y_points[1] ? -90 : 90;
                            else
                                start_angle = -Math.Atan2(y_points[1] - y_points[0], x_points[1] - x_points[0]) * 180 / Math.PI;

                            // The cap helper receives the local scales as zoom_x and zoom_y and
                            // the display zoom as zoom_xy. Its thickness is thickness / zoom
                            // floored at 0 when options._f36e1_ is set, and 0 otherwise. The flag
                            // passed is true for the start cap and false for the end cap.
                            double zoom_x = l_scale_x;
                            double zoom_y = l_scale_y;
                            double zoom_xy = zoom;
                            if (start_cap != LineEndCap.CAP_NONE)
                                _f1fb3_(g, cap_pen, color, new PointD(d_x0, d_y0), start_cap, c_scale_x, c_scale_y, zoom_x, zoom_y, options._f36e1_ ? Math.Max(0, thickness / zoom_xy) : 0, zoom_xy, start_angle, c_rotation, l_rotation, true, options._f36e7_, options._fea7_);
                            if (end_cap != LineEndCap.CAP_NONE)
                                _f1fb3_(g, cap_pen, color, new PointD(d_x2, d_y2), end_cap, c_scale_x, c_scale_y, zoom_x, zoom_y, options._f36e1_ ? Math.Max(0, thickness / zoom_xy) : 0, zoom_xy, end_angle, c_rotation, l_rotation, false, options._f36e7_, options._fea7_);

                        }
                    }

                    /// <summary>
                    /// Redraws the last 3 local units of the segment (x0, y0) to (x1, y1) as a
                    /// separate short line ending at (x1, y1). Both ends are mapped to device space
                    /// with the same formula as DrawPolyLine, so the piece is 3 * zoom long on
                    /// screen. The ref arguments are only read here.
                    /// </summary>
                    private static void DrawDashEnd(Graphics g, ref PointD ori_point, ref PointD ref_point, ref PointD con_point, double zoom, ref PointF offset, Pen pen, double x0, double y0, double x1, double y1) {

                        // Segments of length 3 or less get no extra piece.
                        if (FTCompare.Distance(new PointD(x0, y0), new PointD(x1, y1)) > 3)
                        {
                            // The clip point lies on the segment, 3 units from (x1, y1) towards
                            // (x0, y0). Vertical lines are handled apart so that the slope below
                            // never divides by zero, and horizontal lines apart so that m is never
                            // zero there.
                            double clip_x, clip_y;

                            // If it is vertical
                            if (FTCompare.IsEqual(x1, x0))
                            {
                                // Clip the line
                                clip_x = x1;
                                // Steps 3 units back towards y0, upwards or downwards depending on
                                // which end is lower.
                                clip_y = y1 + (y0 < y1 ? -3 : 3);
                            }
                            else if (!FTCompare.IsEqual(y1, y0))
                            {
                                // Line equation
                                double m = (y1 - y0) / (x1 - x0);

                                // Compute the x component to clip the line at a length of 3
                                if (x0 < x1)
                                {
                                    // With slope m, a step dx along x covers dx * sqrt(1 + m*m)
                                    // along the line, so dx = 3 / sqrt(1 + m*m). Example: from
                                    // (0,0) to (4,3), m = 0.75, dx = sqrt(9 / 1.5625) = 2.4. That
                                    // gives clip_x = 1.6 and clip_y = 3 + 0.75 * (1.6 - 4) = 1.2,
                                    // exactly 3 units from (4,3).
                                    clip_x = x1 - Math.Sqrt(3d * 3d / (1 + m * m));
                                }
                                else
                                {
                                    // When the segment runs right to left, the clip point lies to
                                    // the right of x1.
                                    clip_x = x1 + Math.Sqrt(3d * 3d / (1 + m * m));
                                }

                                // Compute y after the x component is set or clipped
                                clip_y = y1 + m * (clip_x - x1);

                            }
                            else
                            {
                                // Clip if it is horizontal
                                clip_x = x1 + (x0 < x1 ? -3 : 3);
                                clip_y = y1;
                            }

                            // Draw the line with the clipped dash
                            DrawLine(g, pen,
                                (clip_x + ori_point.X + ref_point.X + con_point.X) * zoom + offset.X,
                                (clip_y + ori_point.Y + ref_point.Y + con_point.Y) * zoom + offset.Y,
                                (x1 + ori_point.X + ref_point.X + con_point.X) * zoom + offset.X,
                                (y1 + ori_point.Y + ref_point.Y + con_point.Y) * zoom + offset.Y);


                        }
                    }

                    // DrawLine with floating-point endpoints
                    public static void DrawLine(Graphics e, Pen pen, PointF p1, PointF p2) {
                        // With a render context the line is recorded with unrounded coordinates.
                        // Otherwise it is drawn on the Graphics with each coordinate rounded to a
                        // whole pixel.
                        if (SharedResources.RenderContext != null) {
                            SharedResources.RenderContext.AddLine(pen, p1.X, p1.Y, p2.X, p2.Y);
                        }
                        else {
                            // Try to make them integer-cordinates
                            e.DrawLine(pen, new PointF((float)Math.Round(p1.X) + 0.0f, (float)Math.Round(p1.Y) + 0.0f), new PointF((float)Math.Round(p2.X) + 0.0f, (float)Math.Round(p2.Y) + 0.0f));
                        }
                    }

                    // DrawLine with PointD endpoints
                    public static void DrawLine(Graphics e, Pen pen, PointD p1, PointD p2) {
                        // Same split as the PointF overload; the PointD values are narrowed to
                        // float only on the Graphics path.
                        if (SharedResources.RenderContext != null) {
                            SharedResources.RenderContext.AddLine(pen, p1.X, p1.Y, p2.X, p2.Y);
                        }
                        else {
                            // Try to make them integer-cordinates
                            e.DrawLine(pen, new PointF((float)Math.Round(p1.X) + 0.0f, (float)Math.Round(p1.Y) + 0.0f), new PointF((float)Math.Round(p2.X) + 0.0f, (float)Math.Round(p2.Y) + 0.0f));
                        }
                    }

                    // DrawLines with floating-point points
                    public static void DrawLines(Graphics e, Pen pen, PointF[] points) {
                        // On the Graphics path the caller's array is overwritten in place with
                        // rounded values. A caller that reuses the array afterwards sees
                        // whole-pixel coordinates.
                        if (SharedResources.RenderContext != null) {
                            SharedResources.RenderContext.AddPolyline(pen, points);
                        }
                        else {

                            // Math.Round rounds halves to even, so 3.5 becomes 4 and 2.5 becomes
                            // 2.
                            for (int i = 0; i < points.Length; i++)
                                points[i] = new PointF((int)Math.Round(points[i].X) + 0.0f, (int)Math.Round(points[i].Y) + 0.0f);

                            // Try to make them integer-cordinates
                            e.DrawLines(pen, points);
                        }
                    }

                    // DrawLines with PointD points
                    public static void DrawLines(Graphics e, Pen pen, PointD[] pointsd) {

                        // Converts to float without rounding into a new local array, so the
                        // caller's PointD array is not changed. The PointF overload then rounds
                        // the values, or passes them unrounded to the render context.
                        PointF[] points = new PointF[pointsd.Length];
                        for (int i = 0; i < pointsd.Length; ++i) {
                            points[i].X = (float)pointsd[i].X;
                            points[i].Y = (float)pointsd[i].Y;
                        }

                        DrawLines(e, pen, points);
                    }

                    // DrawLines with double x_points[] and double y_points[]
                    public static void DrawLines(Graphics e, Pen pen, double[] x_points, double[] y_points) {
                        // Unlike the PointF overload, the Graphics path rounds to one decimal
                        // rather than to whole pixels. y_points is indexed with x_points' length,
                        // so it needs at least as many entries.
                        if (SharedResources.RenderContext != null) {
                            SharedResources.RenderContext.AddPolyline(pen, x_points, y_points);
                        }
                        else {
                            // Construct the PointF structure
                            PointF[] points = new PointF[x_points.Length];
                            for (int i = 0; i < x_points.Length; ++i) {
                                points[i].X = (float)Math.Round(x_points[i], 1) + 0.0f;
                                points[i].Y = (float)Math.Round(y_points[i], 1) + 0.0f;
                            }

                            e.DrawLines(pen, points);
                        }
                    }


                    // FillPolygon for a float points[] array
                    public static void FillPolygon(Graphics e, SolidBrush brush, PointF[] points) {

                        // The render context receives the vertices unrounded.
                        if (SharedResources.RenderContext != null) {
                            SharedResources.RenderContext.AddFilledPolygon(brush, points);
                        }
                        else {
                            // The Graphics path rounds each vertex to one decimal inside the
                            // caller's own array, so the caller sees the rounded values
                            // afterwards.
                            for (int i = 0; i < points.Length; i++) {
                                points[i].X = (float)Math.Round(points[i].X, 1) + 0.0f;
                                points[i].Y = (float)Math.Round(points[i].Y, 1) + 0.0f;
                            }

                            e.FillPolygon(brush, points);
                        }
                    }

                    // FillPolygon for a PointD point_ds[] array
                    public static void FillPolygon(Graphics e, SolidBrush brush, PointD[] points_d) {

                        if (SharedResources.RenderContext != null) {
                            SharedResources.RenderContext.AddFilledPolygon(brush, points_d);
                        }
                        else {
                            // The vertices are rounded to one decimal into a new array, leaving
                            // the caller's PointD array as it was.
                            PointF[] points = new PointF[points_d.Length];
                            for (int i = 0; i < points_d.Length; i++) {
                                points[i].X = (float)Math.Round(points_d[i].X, 1);
                                points[i].Y = (float)Math.Round(points_d[i].Y, 1);
                            }

                            e.FillPolygon(brush, points);
                        }
                    }

                    // FillPolygon for a double x_points[] and double y_points[] arrays
                    public static void FillPolygon(Graphics e, SolidBrush brush, double[] x_points, double[] y_points) {
                        if (SharedResources.RenderContext != null) {
                            SharedResources.RenderContext.AddFilledPolygon(brush, x_points, y_points);
                        }
                        else {
                            // The parallel arrays are combined into a new PointF array at
                            // one-decimal precision. y_points needs at least as many entries as
                            // x_points.
                            PointF[] points = new PointF[x_points.Length];
                            for (int i = 0; i < x_points.Length; i++) {
                                points[i].X = (float)Math.Round(x_points[i], 1);
                                points[i].Y = (float)Math.Round(y_points[i], 1);
                            }

                            e.FillPolygon(brush, points);
                        }
                    }

                    #endregion



                    #region Images

                    /// <summary>
                    /// Draws an image accroding to the specific parameters of the image, the position and width  and height 
                    /// inside a device context.
                    /// </summary>
                    /// <param name="e"> Device context where the image will be drawn </param>
                    /// <param name="x"> x-coordinate position of the image </param>
                    /// <param name="y"> y-coordinate position of the image </param>
                    /// <param name="width"> width of the image</param>
                    /// <param name="height"> height of the image</param>
                    /// <param name="file"> String with the path of the image</param>
                    public static void DrawImage(Graphics e, double x, double y, double width, double height, string file) {

                        // A negative width is turned positive by moving x to the opposite edge: x
                        // = 10, width = -4 becomes x = 6, width = 4. Height is handled the same
                        // way, and the rectangle, ellipse, pie and arc helpers below repeat this
                        // step.
                        if (width < 0) {
                            x += width;
                            width = -width;
                        }
                        if (height < 0) {
                            y += height;
                            height = -height;
                        }

                        // The image loaded from the file is disposed after drawing.
                        try {  // A non-existent image file will produce an exception
                            using (Image img = Image.FromFile(file))
                                e.DrawImage(img, (float)x, (float)y, (float)width, (float)height);
                        }
                        catch {
                        }
                    }



                    public static void DrawRectangle(Graphics e, Pen pen, double x, double y, double width, double height) {
                        if (width < 0) {
                            x += width;
                            width = -width;
                        }
                        if (height < 0) {
                            y += height;
                            height = -height;
                        }

                        // Sizes strictly between 0 and 1 are raised to 1, so hairline rectangles
                        // still cover a pixel, while a zero size stays zero. The rectangle is
                        // recorded as rounded left, top, right and bottom. Example: x = 2.4, width
                        // = 0.3 becomes width 1, giving left 2 and right 3.
                        if (SharedResources.RenderContext != null) {
                            if (width > 0 && width < 1)
                                width = 1;
                            if (height > 0 && height < 1)
                                height = 1;

                            SharedResources.RenderContext.AddRectangle(pen, (int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(x + width), (int)Math.Round(y + height));
                        }
                        else {
                            try {
                                // The Graphics path passes the rounded origin and size; exceptions
                                // are caught and ignored.
                                e.DrawRectangle(pen, (float)Math.Round(x) + 0.0f, (float)Math.Round(y) + 0.0f, (float)Math.Round(width) + 0.0f, (float)Math.Round(height) + 0.0f);
                            }
                            catch {

                            }
                        }
                    }

                    /// <summary>
                    /// Forwards X, Y, Width and Height unchanged, so a negative size is normalised
                    /// by the double overload.
                    /// </summary>
                    public static void DrawRectangle(Graphics e, Pen pen, RectangleD rect) {
                        DrawRectangle(e, pen, rect.X, rect.Y, rect.Width, rect.Height);
                    }

                    public static void FillRectangle(Graphics e, System.Drawing.SolidBrush brush, RectangleD r) {
                        // Forwards Left, Top, Width and Height to the double overload, which does
                        // the normalisation.
                        FillRectangle(e, brush, r.Left, r.Top, r.Width, r.Height);
                    }

                    public static void FillRectangle(Graphics e, SolidBrush brush, double x, double y, double width, double height) {
                        if (width < 0) {
                            x += width;
                            width = -width;
                        }
                        if (height < 0) {
                            y += height;
                            height = -height;
                        }

                        // Same size floor and corner form as DrawRectangle, but the Graphics
                        // transform is recorded along with the corners.
                        if (SharedResources.RenderContext != null) {
                            if (width > 0 && width < 1)
                                width = 1;
                            if (height > 0 && height < 1)
                                height = 1;
                            SharedResources.RenderContext.AddFilledRectangle(brush, (int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(x + width), (int)Math.Round(y + height), e.Transform);
                        }
                        else {
                            try {
                                // Unlike DrawRectangle, the Graphics path does not round the
                                // coordinates.
                                e.FillRectangle(brush, (float)x, (float)y, (float)width, (float)height);
                            }
                            catch {

                            }
                        }
                    }

                    public static void FillGradientRectangle(Graphics e, Color fill_col1, Color fill_col2, LinearGradientMode mode, double x, double y, double width, double height) {
                        if (width < 0) {
                            x += width;
                            width = -width;
                        }
                        if (height < 0) {
                            y += height;
                            height = -height;
                        }

                        // The render context gets the same size floor and corner form as
                        // FillRectangle, together with both colours, the gradient mode and
                        // e.Transform.
                        if (SharedResources.RenderContext != null) {
                            if (width > 0 && width < 1)
                                width = 1;
                            if (height > 0 && height < 1)
                                height = 1;

                            SharedResources.RenderContext.AddGradientRectangle(fill_col1, fill_col2, mode, (int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(x + width), (int)Math.Round(y + height), e.Transform);

                        }
                        else {
                            try {
                                // Here any width or height below 1, zero included, is raised to 1,
                                // because LinearGradientBrush rejects a rectangle with zero width
                                // or height. The brush is disposed once the fill is done.
                                if (width < 1)
                                    width = 1;
                                if (height < 1)
                                    height = 1;

                                RectangleD dimensions = new RectangleD(x, y, width, height);

                                using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(dimensions.ToRectangle(), fill_col1, fill_col2, mode)) {
                                    e.FillRectangle(brush, (float)x, (float)y, (float)width, (float)height);
                                }
                            }
                            catch {

                            }
                        }
                    }

                    /// <summary>
                    /// Fills a polygon with a linear gradient laid over its bounding box. The
                    /// gradient angle in degrees is -(rotation + p_rot) on both paths. Any
                    /// exception raised in the method is caught and ignored.
                    /// </summary>
                    public static void FillGradientPolygon(Graphics e, Color fill_col1, Color fill_col2, PointF[] points, double p_rot, double rotation) {
                        try {
                            // The bounding box starts inverted, so the first point sets all four
                            // limits.
                            float min_x = float.MaxValue;
                            float min_y = float.MaxValue;
                            float max_x = float.MinValue;
                            float max_y = float.MinValue;
                            PointD[] pts = new PointD[points.Length];
                            int iter = 0;
                            foreach (PointF p in points) {
                                pts[iter++] = new PointD(p);

                                if (p.X < min_x)
                                    min_x = p.X;
                                if (p.Y < min_y)
                                    min_y = p.Y;
                                if (p.X > max_x)
                                    max_x = p.X;
                                if (p.Y > max_y)
                                    max_y = p.Y;
                            }


                            // Example: points (1,2), (5,2) and (3,6) give a box at (1,2) that is 4
                            // wide and 4 high.
                            RectangleD r = new RectangleD(min_x, min_y, max_x - min_x, max_y - min_y);

                            rotation += p_rot;
                            // Return if we have to use a shared resource in the SharedResources class.
                            if (SharedResources.RenderContext != null) {
                                SharedResources.RenderContext.AddGradientPolygon(fill_col1, fill_col2, points, r, -rotation);
                                return;
                            }

                            // The LinearGradientBrush angle is in degrees, and the brush is
                            // disposed after the fill.
                            using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(r.ToRectangle(), fill_col1, fill_col2, -(float)rotation)) {
                                e.FillPolygon(brush, points);
                            }


                        }
                        catch {

                        }
                    }



                    #endregion



                    #region Ellipses, arcs and Pies

                    public static void DrawEllipse(Graphics e, Pen pen, double x, double y, double width, double height) {

                        // When the static flag _f32bc_ is set nothing is drawn. The segmented
                        // DrawEllipse, FillEllipse, FillPie and DrawArc check the same flag.
                        if (_f32bc_)
                            return;

                        if (width < 0) {
                            x += width;
                            width = -width;
                        }
                        if (height < 0) {
                            y += height;
                            height = -height;
                        }
                        // Unlike the rectangle helpers, the render context receives the rounded
                        // width and height rather than the right and bottom edges. The x * 0 and y
                        // * 0 terms add nothing.
                        if (SharedResources.RenderContext != null) {
                            if (width > 0 && width < 1)
                                width = 1;
                            if (height > 0 && height < 1)
                                height = 1;
                            SharedResources.RenderContext.AddEllipse(pen, (int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(x * 0 + width), (int)Math.Round(y * 0 + height));
                        }
                        else {
                            try {
                                e.DrawEllipse(pen, (float)x, (float)y, (float)width, (float)height);
                            }
                            catch {

                            }
                        }
                    }

                    /// <summary>
                    /// Approximates an ellipse centred at (x, y) with radii rx and ry by a closed
                    /// polyline of SharedResources.GridSize segments. It draws straight onto the
                    /// Graphics, without the render context and without rounding. Example: a
                    /// GridSize of 4 gives (x+rx, y), (x, y+ry), (x-rx, y), (x, y-ry) and the first
                    /// point again.
                    /// </summary>
                    public static void DrawEllipse(Graphics e, Pen pen, double x, double y, double rx, double ry, double c_rot, double l_rot, double c_scal_x, double c_scal_y, double l_scal_x, double l_scal_y) {

                        if (_f32bc_)
                            return;
                        int segments = SharedResources.GridSize;
                        double d_theta = 2d * Math.PI / segments;
                        PointF[] points = new PointF[segments + 1];

                        double theta = 0;
                        for (int i = 0; i < segments; i++) {
                            points[i].X = (float)(x + rx * Math.Cos(theta));
                            points[i].Y = (float)(y + ry * Math.Sin(theta));

                            theta += d_theta;
                        }
                        // Repeating the first point closes the outline, which is why the array has
                        // segments + 1 entries.
                        points[segments] = points[0];

                        try {
                            e.DrawLines(pen, points);
                        }
                        catch {

                        }
                        
                    }

                    public static void FillEllipse(Graphics e, SolidBrush brush, double x, double y, double width, double height) {

                        if (_f32bc_)
                            return;

                        if (width < 0) {
                            x += width;
                            width = -width;
                        }
                        if (height < 0) {
                            y += height;
                            height = -height;
                        }

                        // Same size floor and width-height form as the render-context path in
                        // DrawEllipse.
                        if (SharedResources.RenderContext != null) {
                            if (width > 0 && width < 1)
                                width = 1;
                            if (height > 0 && height < 1)
                                height = 1;
                            SharedResources.RenderContext.AddFilledEllipse(brush, (int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(x * 0 + width), (int)Math.Round(y * 0 + height));
                        }
                        else {
                            try {
                                e.FillEllipse(brush, (float)x, (float)y, (float)width, (float)height);
                            }
                            catch {

                            }
                        }
                    }

                    /// <summary>
                    /// Draws a pie according to the parameters: device context, brush pen, x-coordinate, y-coordinate, width, height, the start and end angle of the draw.
                    /// For this method radians are not used but angles.
                    /// </summary>
                    /// <param name="e">The Device context reference. </param>
                    /// <param name="brush"> The Brush pen reference. </param>
                    /// <param name="x"> The x-coordinate.</param>
                    /// <param name="y"> The y-coordinate.</param>
                    /// <param name="width"> The width of the pie.</param>
                    /// <param name="height"> The height of the pie.</param>
                    /// <param name="start_angle"> The angle in which the fill pie will start. </param>
                    /// <param name="sweep_angle"> The angle swap relative to the angle start where the fill pie will end.</param>
                    public static void FillPie(Graphics e, Brush brush, double x, double y, double width, double height, double start_angle, double sweep_angle) {

                        if (_f32bc_)
                            return;

                        // Only start angles of 360 or more are reduced here; negative start angles
                        // pass unchanged.
                        while (start_angle >= 360)
                            start_angle -= 360;

                        // Mirroring across the vertical axis maps an angle a to 180 - a and
                        // reverses the sweep. Example: start 30, sweep 60 (30 to 90) becomes start
                        // 150, sweep -60 (150 down to 90).
                        if (width < 0) {
                            x += width;
                            width = -width;

                            sweep_angle = -sweep_angle;
                            start_angle = 180 - start_angle;
                            while (start_angle < 0)
                                start_angle += 360;
                        }
                        // Mirroring across the horizontal axis maps a to 360 - a. Example: start
                        // 30, sweep 60 becomes start 330, sweep -60. With both sizes negative the
                        // steps combine: 30 becomes 150 and then 210, and the sweep returns to 60,
                        // a half-turn.
                        if (height < 0) {
                            y += height;
                            height = -height;
                            sweep_angle = -sweep_angle;
                            start_angle = 360 - start_angle;
                            while (start_angle < 0)
                                start_angle += 360;
                        }
                        // FillPie always draws on the Graphics, even when a render context is set.
                        try {
                            e.FillPie(brush, (float)x, (float)y, (float)width, (float)height, (float)start_angle, (float)sweep_angle);
                        }
                        catch {

                        }
                    }

                    /// <summary>
                    /// Applies the same angle reduction and mirroring as FillPie, then either
                    /// records into the render context or draws on the Graphics.
                    /// </summary>
                    public static void DrawArc(Graphics e, Pen pen, double x, double y, double width, double height, double start_angle, double sweep_angle) {

                        if (_f32bc_)
                            return;

                        while (start_angle >= 360)
                            start_angle -= 360;

                        if (width < 0) {
                            x += width;
                            width = -width;

                            sweep_angle = -sweep_angle;
                            start_angle = 180 - start_angle;
                            while (start_angle < 0)
                                start_angle += 360;
                        }
                        if (height < 0) {
                            y += height;
                            height = -height;
                            sweep_angle = -sweep_angle;
                            start_angle = 360 - start_angle;
                            while (start_angle < 0)
                                start_angle += 360;
                        }

                        if (SharedResources.RenderContext != null) {
                            if (width > 0 && width < 1)
                                width = 1;
                            if (height > 0 && height < 1)
                                height = 1;
                            // The render context receives the rounded width and height with the
                            // angles unrounded.
                            SharedResources.RenderContext.AddArc(pen, (int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(x * 0 + width), (int)Math.Round(y * 0 + height), start_angle, sweep_angle);
                        }
                        else {
                            try {
                                e.DrawArc(pen, (float)x, (float)y, (float)width, (float)height, (float)start_angle, (float)sweep_angle);
                            }
                            catch {

                            }
                        }
                    }

                    /// <summary>
                    /// Gets the accumulated text width and the relative width of each character inside a string.
                    /// </summary>
                    /// <param name="e"> The device context where the text will be accumulated. </param>
                    /// <param name="w"> The width specified in the inputs view object. </param>
                    /// <param name="justification"> The justification of the text. </param>
                    /// <param name="text"> The text containing all the characters that we want to width. </param>
                    /// <param name="drawFont"> The Font object, where we can specify the style. </param>
                    /// <param name="sf"> The StringFormat object. </param>
                    /// <param name="layout_size"> The SizeF layout that specifies the size limit of the text.</param>
                    /// <param name="zoom"> The zoom value that scales the font size.</param>
                    /// <param name="char_width"> The array of characters with their respective width.</param>
                    /// <returns>The scale that fits the text into the given width.</returns>
                    private static double GetTextScale(Graphics e, double w, _f354f_ justification, string text, Font drawFont, StringFormat sf, SizeF layout_size, double zoom, out double[] char_width) {

                        // Measures each character's advance and returns the horizontal scale that
                        // fits the text into width w at the given zoom. char_width receives the
                        // per-character widths.
                        int len_ = text.Length;
                        double total_width = 0;
                        double end_width = 0;
                        char_width = new double[len_];

                        double g_query_width, g_text_width;

                        // Which characters get an advance depends on justification: Left measures
                        // indices 0 to len-2, Right 1 to len-1, and Center all of them. The end
                        // character left out is measured separately below as end_width.
                        int start_all = 0;
                        int end_all = len_ - 1;
                        if (justification == _f354f_.Right) {
                            start_all++;
                            end_all++;
                        }
                        else if (justification == _f354f_.Center)
                            end_all++;

                        for (int i = start_all; i < end_all; i++) {
                            string c_2 = text.Substring(i, 1);
                            string d_2 = c_2 + c_2;
                            string d_3 = d_2 + d_2;

                            // The advance is the width of the character quadrupled minus its width
                            // doubled, halved. This cancels the padding MeasureString adds once
                            // per call. Example: "cc" 20 wide and "cccc" 34 wide gives (34 - 20) /
                            // 2 = 7.
                            g_query_width = e.MeasureString(d_2, drawFont, layout_size, sf).Width;
                            g_text_width = e.MeasureString(d_3, drawFont, layout_size, sf).Width;
                            double diff_w = (g_text_width - g_query_width) / 2;

                            // left_increment:
                            total_width += diff_w;

                            char_width[i] = diff_w;
                        }

                        try {
                            if (justification == _f354f_.Left) {
                                // For Left, the last character is measured alone, padding
                                // included, and becomes end_width.
                                g_query_width = g_text_width = e.MeasureString(text.Substring(len_ - 1, 1), drawFont, layout_size, sf).Width;
                                char_width[len_ - 1] = g_text_width;

                                end_width = g_text_width;
                            }
                            else if (justification == _f354f_.Right) {
                                // For Right, the first character is measured alone and becomes
                                // end_width.
                                g_query_width = g_text_width = e.MeasureString(text.Substring(0, 1), drawFont, layout_size, sf).Width;
                                char_width[0] = g_text_width;

                                end_width = g_text_width;
                            }
                            else {  // This is the tricky part
                                // For Center, half of the two outer advances is taken off the
                                // total, and the mean of their lone widths becomes end_width.
                                // Their char_width entries move halfway towards those lone widths.
                                // Example: advance 6 and lone width 10 give 6 + (10 - 6) / 2 = 8.
                                g_query_width = e.MeasureString(text.Substring(0, 1), drawFont, layout_size, sf).Width;
                                g_text_width = e.MeasureString(text.Substring(len_ - 1, 1), drawFont, layout_size, sf).Width;

                                // Start position offset
                                total_width -= (char_width[0] + char_width[len_ - 1]) / 2;

                                // End of string possition offset.
                                end_width = (g_query_width + g_text_width) / 2;

                                char_width[0] += (g_query_width - char_width[0]) / 2;
                                if (len_ > 1)
                                    char_width[len_ - 1] += (g_text_width - char_width[len_ - 1]) / 2;
                            }
                        }
                        catch {
                            // If measuring the end part throws, as Substring does for an empty
                            // string, the end part counts as zero width.
                            end_width = 0;
                        }

                        total_width += end_width;

                        {
                            // max_width is the sum of the advances without the end part. The scale
                            // is (|w| - end_width) / max_width / |zoom|. Example: w = 100,
                            // end_width = 10, max_width = 45, zoom = 2 gives 90 / 45 / 2 = 1. When
                            // max_width is zero, as for one-character Left or Right text, |zoom|
                            // is returned.
                            double max_width = total_width - end_width;
                            double total_scale = (FTCompare.IsZero(max_width)) ? Math.Abs(zoom) : (Math.Abs(w) - end_width) / max_width / Math.Abs(zoom);

                            return total_scale;
                        }
                    }

                    #endregion
                }
            }
        }
        #endregion

    }
}
