/*
 * Static helpers for GDI+ bitmaps: map a file extension to an ImageFormat, copy pixel memory to
 * and from byte arrays, trace the outlines of non-white pixel runs, reduce 24bpp images to indexed
 * depths, gray or recolour images, and shrink image files on disk. Most pixel routines lock the
 * bitmap, work on its Scan0 memory or a copy of it, and unlock it, reading 24bpp pixels as blue,
 * green, red byte triples. GetHatchOutlines drives a pipeline: it collects horizontal runs, chains
 * their ends across neighbouring rows with FindClosestLine, adds uncovered run edges through
 * AddEdgeSegment, joins chains with MergePolygons and thins them with SimplifyPoints. The static
 * fields color_map, packedBits and value are shared across calls. ConvertToDepth creates and
 * discards the colour cache around each conversion and uses the two packing fields, which
 * SetPackedPixel also uses.
 */
using ValdeVan.FluidTools.Network;
using FTIdent;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Timer = System.Timers.Timer;

#nullable disable

namespace FTLib
{
        /// <summary>
    /// This class extracts some routines for computations with bitmaps to reduce
    /// code duplication.
    /// </summary>
    public static class BitmapUtilities
    {
        /// <summary>
        /// Cache from a colour's ARGB value to its chosen palette index. ConvertToDepth creates it
        /// before a conversion and sets it back to null afterwards. GetNearestPaletteIndex reads it
        /// without a null check, so that lookup only works while a conversion is running.
        /// </summary>
        private static Dictionary<int, byte> color_map;
        /// <summary>
        /// Number of bits already shifted into value for the output byte being built; it returns to
        /// 0 each time a byte is written out.
        /// </summary>
        private static int packedBits;
        /// <summary>
        /// Output byte being assembled during indexed packing. Each pixel's index is shifted in
        /// from the right, so the first pixel of the byte ends up in the highest bits.
        /// </summary>
        private static byte value;

        #region public utilities

        #region static class
        /// <summary>
        /// checks to ensure the file extension is an acceptable image extension, if true format
        /// is set with corresponding ImageFormat enum.
        /// </summary>
        /// <param name="ext">File extension inspected.</param>
        /// <param name="format">ImageFormat enum value if successful.</param>
        /// <returns>True on success.</returns>
        public static bool TryGetImageFormat(string ext, out ImageFormat format)
        {
            // Assigned first so the out parameter holds Bmp on every path, including the false
            // returns.
            format = ImageFormat.Bmp;

            try
            {
                // Upper-casing makes the match case-insensitive, e.g. "jpeg" and "Tif" both match.
                // The extension is compared without a leading dot, so ".png" falls through to
                // false. A null ext throws here and ends in the catch, which also returns false.
                ext = ext.ToUpper();
                if (ext == "BMP")
                    format = ImageFormat.Bmp;
                else if (ext == "GIF")
                    format = ImageFormat.Gif;
                else if (ext == "PNG")
                    format = ImageFormat.Png;
                else if (ext == "TIF" || ext == "TIFF")
                    format = ImageFormat.Tiff;
                else if (ext == "JPG" || ext == "JPEG")
                    format = ImageFormat.Jpeg;
                else if (ext == "WMF")
                    format = ImageFormat.Wmf;
                else
                    return false;
                return true;
            }
            catch
            {
            }
            return false;
        }
        #endregion //static class

        #region public utilities

        /// <summary>
        /// gets a byte array representation of the specified bitmap with an optional output buffer.
        /// </summary>
        /// <param name="srcImage">Source image to be represented as a byte array.</param>
        /// <param name="buffer">Optional output buffer used to hold the bytes. Will be resized for
        /// image if necessary.</param>
        /// <returns>Byte array representing the specified image.</returns>
        public static byte[] GetBytes(Bitmap srcImage, byte[] buffer)
        {
            // Any exception, such as a null image or a failed LockBits, is swallowed and the
            // method returns null.
            try
            {
                //lock the image buffer
                int width = srcImage.Width;
                int height = srcImage.Height;
                BitmapData bitmapData = srcImage.LockBits(new Rectangle(0, 0, width, height),
                    ImageLockMode.ReadOnly, srcImage.PixelFormat);
                // Rebuilds the Scan0 address through a 64-bit or 32-bit integer to match the
                // process's pointer size; the address itself is unchanged.
                IntPtr srcPtr = new IntPtr(Environment.Is64BitProcess ?
                    bitmapData.Scan0.ToInt64() : bitmapData.Scan0.ToInt32());

                //copy the bitmap buffer
                int stride = bitmapData.Stride;
                // The copy covers whole strides, so row padding is included. A 24bpp image 10
                // pixels wide has 30 pixel bytes per row but a stride of 32, so a height of 5
                // gives 160 bytes, not 150.
                int len = bitmapData.Stride * height;
                // The caller's buffer is reused only when its length is exactly len; otherwise a
                // new array is made. Callers must therefore use the returned array rather than the
                // one they passed in.
                if (buffer == null || buffer.Length != len)
                    buffer = new byte[len];
                Marshal.Copy(srcPtr, buffer, 0, len);
                // Unlocking after the copy returns the pixel memory to GDI+; the returned array is
                // separate from the bitmap.
                srcImage.UnlockBits(bitmapData);
                return buffer;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// gets a byte representation of the specified bitmap.
        /// </summary>
        /// <param name="srcImage">Source image.</param>
        /// <returns>Byte array representing the specified image.</returns>
        public static byte[] GetBytes(Bitmap srcImage)
        {
            //lock the image buffer
            try
            {
                int width = srcImage.Width;
                int height = srcImage.Height;
                BitmapData bitmapData = srcImage.LockBits(new Rectangle(0, 0, width, height),
                    ImageLockMode.ReadOnly, srcImage.PixelFormat);
                IntPtr srcPtr = new IntPtr(Environment.Is64BitProcess ?
                    bitmapData.Scan0.ToInt64() : bitmapData.Scan0.ToInt32());

                //copy the bitmap buffer
                int stride = bitmapData.Stride;
                int len = bitmapData.Stride * height;
                // Unlike the other overload, this one always allocates a fresh array of stride
                // times height bytes.
                byte[] buffer = new byte[len];
                Marshal.Copy(srcPtr, buffer, 0, len);
                srcImage.UnlockBits(bitmapData);
                return buffer;
            }
            catch
            {
            }
            return null;
        }
        #endregion //static class

        #region BITMAP CONVERSION UTILITIES

        /// <summary>
        /// Builds a new bitmap of the given size and pixel format from raw row bytes. It returns
        /// null when the byte count fits neither row layout or when anything throws, such as a zero
        /// width or height, which the Bitmap constructor rejects.
        /// </summary>
        public static Bitmap GetBitmap(byte[] pixels, int width, int height, PixelFormat pixel_format)
        {
            try
            {
                //assure that the byte count matches the dimensions/pixel format, with rows packed
                //or padded to four bytes as GetBytes gives them
                int row = (width * SharedResources.GetBitsPerPixel(pixel_format) + 7) / 8;
                // Example: width 10 in a 24bpp format gives row = (240 + 7) / 8 = 30 bytes, padded
                // to (30 + 3) & ~3 = 32. With height 5, only arrays of 150 or 160 bytes are
                // accepted and any other length returns null.
                if (pixels.Length == row * height || pixels.Length == ((row + 3) & ~3) * height)
                {
                    Bitmap bitmap = new Bitmap(width, height, pixel_format);

                    //lock the image buffer
                    BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
                    // The loop below steps through the source by pixels.Length / height, which is
                    // the packed or padded row size matched by the check above. The destination
                    // steps by the bitmap's own stride. Only the row bytes are copied, so the
                    // bitmap's padding is left as allocated.
                    IntPtr ptr = new IntPtr(Environment.Is64BitProcess ?
                        data.Scan0.ToInt64() : data.Scan0.ToInt32());

                    //copy the buffer row by row, as the bitmap's rows are its stride apart
                    for (int y = 0; y < height; y++)
                        Marshal.Copy(pixels, y * (pixels.Length / height), ptr + y * data.Stride, row);
                    bitmap.UnlockBits(data);
                    return bitmap;
                }
            }
            catch { }
            return null;
        }
        #endregion //BITMAP CONVERSION UTILITIES

        #region IMAGE COMPUTATIONAL UTILITIES

        /// <summary>
        /// Returns the outlines of the image's non-white areas as point arrays, or null for a null
        /// image or fewer than two runs. Pixels are read as 3-byte blue, green, red triples at row
        /// * stride + x * 3, so a 24bpp layout is assumed whatever the PixelFormat says.
        /// </summary>
        public static Point[][] GetHatchOutlines(Bitmap srcImage)
        {
            if (srcImage == null)
                return null;
            List<Line> new_lines = new List<Line>();
            List<List<Point>> polygons = new List<List<Point>>();
            int isx = srcImage.Width;
            int isy = srcImage.Height;
            BitmapData bitmapData = srcImage.LockBits(new Rectangle(0, 0, isx, isy),
                    ImageLockMode.ReadOnly, srcImage.PixelFormat);
            IntPtr srcPtr = new IntPtr(Environment.Is64BitProcess ?
                bitmapData.Scan0.ToInt64() : bitmapData.Scan0.ToInt32());

            //copy the bitmap buffer
            int stride = bitmapData.Stride;
            int len = bitmapData.Stride * isy;
            byte[] buffer = new byte[len];
            Marshal.Copy(srcPtr, buffer, 0, len);
            srcImage.UnlockBits(bitmapData);

            // Counts the runs found in each row, so the per-row arrays below can be sized exactly.
            int[] lineVisits = new int[isy];
            for (int row = 0; row < isy; row++)
            {
                Point p1 = new Point(0, row);
                // col holds the previous pixel's colour. Starting each row at white means a run
                // touching the left edge still starts at x = 0.
                Color col = Color.White;
                for (int col_index = 0; col_index < isx; col_index++)
                {
                    int index = (row * stride) + (col_index * 3);

                    //omitted code for Alpha blending
                    Color cur_col = Color.FromArgb(buffer[index + 2], buffer[index + 1], buffer[index + 0]);

                    // Any pixel that is not exactly opaque white (255, 255, 255) counts as part of
                    // a run.
                    if (cur_col.ToArgb() != Color.White.ToArgb())
                    {
                        if (col.ToArgb() == Color.White.ToArgb())
                            p1 = new Point(col_index, row);
                    }
                    else
                    {
                        if (col.ToArgb() != Color.White.ToArgb())
                        {
                            // A run ends at the first white pixel after it, so p2.X is one past
                            // the last coloured pixel: in a row W N N W the run is recorded from
                            // (1, y) to (3, y). A run that reaches the right edge has no white
                            // pixel after it and is not recorded.
                            Line ln = new Line(p1, new Point(col_index, row));
                            new_lines.Add(ln);
                            lineVisits[row]++;
                        }
                    }
                    col = cur_col;
                }
            }
            int nlines = new_lines.Count;
            if (new_lines.Count < 2)
                return null;
            // Groups the runs by row. Because new_lines is in scan order, each row's array is
            // ordered left to right.
            Line[][] hatch_line_list = new Line[isy][];
            for (int row = 0; row < isy; row++)
            {
                hatch_line_list[row] = new Line[lineVisits[row]];
                int vl = 0;
                foreach (Line ln in new_lines)
                {
                    if (ln.p1.Y == row)
                        hatch_line_list[row][vl++] = ln;
                }
            }
            {
                // Tracks which run endpoints already belong to a chain, indexed by pixel position.
                VisitedPoints point_comp = new VisitedPoints(isy, isx);
                List<Point> list = new List<Point>();
                int cur_line = 0;
                bool left = true;
                // The first chain begins with run 0, listed as p2 then p1, and continues from the
                // left ends of neighbouring runs. Only p1 is marked visited here, so p2 can still
                // be picked up later from the right side.
                Line line = new_lines[0];
                Point p = line.p1;
                point_comp.Add(p);

                list.Add(new_lines[0].p2);
                list.Add(p);
                // Runs until the restart search below finds no unvisited endpoint.
                for (; true;)
                {
                    // cur_line < 0 means the previous chain has closed. The scan takes the first
                    // run in scan order with an unvisited p1 (walking left ends) or, failing that,
                    // an unvisited p2 (walking right ends), and starts a new chain there.
                    if (cur_line < 0)
                    {
                        for (int i_max = 0; i_max < nlines; i_max++)
                        {
                            if (!point_comp.ContainsKey(new_lines[i_max].p1))
                            {
                                cur_line = i_max;
                                line = new_lines[i_max];
                                p = line.p1;
                                left = true;
                                list.Add(p);
                                point_comp.Add(p);
                                break;
                            }
                            if (!point_comp.ContainsKey(new_lines[i_max].p2))
                            {
                                cur_line = i_max;
                                line = new_lines[i_max];
                                p = line.p2;
                                left = false;
                                list.Add(p);
                                point_comp.Add(p);
                                break;
                            }
                        }
                        // No unvisited endpoint is left: the last chain is kept if it has at least
                        // two points, and tracing ends.
                        if (cur_line < 0)
                        {
                            if (list.Count > 1)
                                polygons.Add(list);
                            break;
                        }
                    }

                    // A step first looks for an unvisited endpoint on the current side within 8
                    // pixels horizontally, in the rows just above, at or below. If none is found,
                    // it switches to the other side and allows only 4 pixels. When both fail, the
                    // chain is stored if longer than one point, and cur_line = -1 forces the
                    // restart search on the next pass.
                    if (!FindClosestLine(hatch_line_list, 8, nlines, point_comp, list, left, ref cur_line, ref line, ref p))
                    {
                        left = !left;
                        if (!FindClosestLine(hatch_line_list, 4, nlines, point_comp, list, left, ref cur_line, ref line, ref p))
                        {
                            cur_line = -1;
                            if (list.Count > 1)
                                polygons.Add(list);
                            list = new List<Point>();
                        }
                    }
                }

                // For every run, the parts not covered by a run in the row above (dir -1) and the
                // row below (dir 1) are offered to the chains as edge segments.
                for (int line_num = 0; line_num < nlines; line_num++)
                {
                    AddEdgeSegment(new_lines, nlines, -1, new_lines[line_num], polygons);
                    AddEdgeSegment(new_lines, nlines, 1, new_lines[line_num], polygons);
                }

                while (MergePolygons(polygons));
                {
                    // MergePolygons is called until it reports no merge; this block then runs once
                    // to build the result.
                    List<Point[]> outlines = new List<Point[]>();
                    foreach (List<Point> poly in polygons)
                    {
                        // Chains are thinned, and one that collapses to a single point is dropped.
                        List<Point> points_I_like = SimplifyPoints(poly);
                        if (points_I_like.Count > 1)
                            outlines.Add(points_I_like.ToArray());
                    }
                    //return the single segment lines
                    foreach (Line ln in new_lines)
                        if ((ln.p1.Y % 8) == 0)
                            outlines.Add(new Point[] { ln.p1, ln.p2 });
                    // Besides the traced outlines, the result also holds each run on a row whose
                    // index is a multiple of 8 as a two-point segment, e.g. rows 0, 8 and 16 but
                    // not row 12.
                    return outlines.ToArray();
                }
            }
        }
        /// <summary>
        /// Removes redundant points in two phases and returns a new list. The input list is not
        /// modified, because the first pass already builds its own list.
        /// </summary>
        private static List<Point> SimplifyPoints(List<Point> points)
        {
            List<Point> ret_points = points;
            // Each pass reads the previous pass's result through points = ret_points, and the loop
            // ends only when a pass removes nothing. Since every pass either shrinks the list or
            // stops, it terminates.
            for (; ; points = ret_points)
            {
                int nPoints = points.Count;
                ret_points = new List<Point>();
                // Index of the last point consumed by a triple. If it stays -1, there were fewer
                // than three points and every point is copied through unchanged.
                int skipped_pts = -1;

                Point prev_pt = new Point(-1, -1);
                // Points are taken in non-overlapping triples. The first and last of each triple
                // are kept unless equal to the point just added. The middle one is dropped when
                // all three share an x, share a y, or it lies on their integer midpoint. Examples:
                // (0,0), (0,5), (0,9) loses (0,5); (0,0), (3,3), (6,6) loses (3,3). The
                // shared-axis test does not look at the order along the axis.
                for (int index = 0; index < nPoints - 2; index += 3)
                {
                    Point p1 = points[index];
                    if (prev_pt != p1)
                        ret_points.Add(prev_pt = p1);
                    Point p2 = points[index + 1];
                    Point p3 = points[index + 2];
                    if (prev_pt != p2)
                    {
                        if (!(p1.X == p2.X && p2.X == p3.X
                            || p1.Y == p2.Y && p2.Y == p3.Y
                            || (new Point((p1.X + p3.X) / 2, (p1.Y + p3.Y) / 2) == p2)))
                            ret_points.Add(prev_pt = p2);
                    }
                    if (prev_pt != p3)
                        ret_points.Add(prev_pt = p3);
                    skipped_pts = index + 2;
                }
                // Points left over when the count is not a multiple of three are copied unchanged.
                for (int p_index = skipped_pts + 1; p_index < nPoints; p_index++)
                    ret_points.Add(points[p_index]);
                if (ret_points.Count == points.Count)
                    break;
            }
            //now check for colinear points
            for (int i = 0; i < ret_points.Count - 2; i++)
            {
                // Second phase: a middle point is removed only when the three points lie on one
                // vertical or horizontal line and it sits between the other two. For example,
                // (2,0), (2,4), (2,7) loses (2,4), but (2,0), (2,7), (2,4) keeps all three.
                Point p1 = ret_points[i];
                Point p2 = ret_points[i + 1];
                Point p3 = ret_points[i + 2];
                if (p1.X == p2.X && p2.X == p3.X && ((p1.Y >= p2.Y && p2.Y >= p3.Y) || (p1.Y <= p2.Y && p2.Y <= p3.Y)))
                {
                    ret_points.RemoveAt(i + 1);
                    // After a removal the scan restarts from the first point, so newly adjacent
                    // triples are checked again.
                    i = -1;
                }
                else if (p1.Y == p2.Y && p2.Y == p3.Y && ((p1.X >= p2.X && p2.X >= p3.X) || (p1.X <= p2.X && p2.X <= p3.X)))
                {
                    ret_points.RemoveAt(i + 1);
                    i = -1;
                }
            }
            return ret_points;
        }
        /*  This function is supposed to combine polygons that have a common or matching
            *  segment, with the direction of one reversed
            */
        private static bool MergePolygons(List<List<Point>> shape_polygons)
        {
            // Each call joins at most one pair. It finds the first chain whose start or end lies
            // within one pixel of another chain's start or end, splices them, removes one from the
            // list and returns true at once. Returning right after Remove is required, since
            // continuing the foreach over a modified List would throw. Each true result removes
            // one chain, so the caller's loop ends. Every chain here has at least two points, so
            // the first and last indexes are in range.
            foreach (List<Point> poly1 in shape_polygons)
            {
                /* first attempt it with the first point in poly1
                    */
                Point p1 = poly1[0];
                // Another chain ends near poly1's start: poly1 is appended after it, keeping both
                // directions.
                List<Point> p2 = FindPolygonEndingNear(p1, shape_polygons, poly1);
                if (p2 != null)
                {
                    p2.AddRange(poly1);
                    shape_polygons.Remove(poly1);
                    return true;
                }
                // Another chain starts near poly1's start: it is reversed in place so that its
                // start becomes its end, then poly1 is appended.
                p2 = FindPolygonStartingNear(p1, shape_polygons, poly1);
                if (p2 != null)
                {
                    p2.Reverse();
                    p2.AddRange(poly1);
                    shape_polygons.Remove(poly1);
                    return true;
                }
                /* check the end of poly1 now
                    */
                p1 = poly1[poly1.Count - 1];
                // Another chain ends near poly1's end: it is reversed and appended to poly1, which
                // then holds the joined chain.
                p2 = FindPolygonEndingNear(p1, shape_polygons, poly1);
                if (p2 != null)
                {
                    p2.Reverse();
                    poly1.AddRange(p2);
                    shape_polygons.Remove(p2);
                    return true;
                }
                // Another chain starts near poly1's end: it is appended to poly1 as it is.
                p2 = FindPolygonStartingNear(p1, shape_polygons, poly1);
                if (p2 != null)
                {
                    poly1.AddRange(p2);
                    shape_polygons.Remove(p2);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first chain other than skip (compared by reference) whose first point is
        /// within one pixel of p on both axes: (5,5) matches (6,4) but not (7,5). Passing null
        /// skips nothing.
        /// </summary>
        private static List<Point> FindPolygonStartingNear(Point p, List<List<Point>> shape_polygons, List<Point> skip)
        {
            foreach (List<Point> poly in shape_polygons)
            {
                if (poly != skip)
                {
                    Point p2 = poly[0];
                    if (Math.Abs(p2.X - p.X) < 2 && Math.Abs(p2.Y - p.Y) < 2)
                        return poly;
                }
            }
            return null;
        }
        /// <summary>
        /// Same test as FindPolygonStartingNear, applied to each chain's last point.
        /// </summary>
        private static List<Point> FindPolygonEndingNear(Point p, List<List<Point>> shape_polygons, List<Point> skip)
        {
            foreach (List<Point> poly in shape_polygons)
            {
                if (poly != skip)
                {
                    Point p2 = poly[poly.Count - 1];
                    if (Math.Abs(p2.X - p.X) < 2 && Math.Abs(p2.Y - p.Y) < 2)
                        return poly;
                }
            }
            return null;
        }
        /// <summary>
        /// Trims a run against the runs in the row at line.p1.Y + dir so that only its uncovered
        /// part remains, then attaches that part to any chain ending or starting near it. The
        /// return value is true only when the run was split in two; the callers ignore it.
        /// </summary>
        private static bool AddEdgeSegment(List<Line> new_lines, int i_max, int dir, Line line, List<List<Point>> shape_polygons)
        {
            int x1 = line.p1.X;
            int x2 = line.p2.X;
            for (int i = 0; i < i_max; i++)
            {
                Line l = new_lines[i];
                if (line.p1.Y + dir == l.p1.Y)
                {
                    // The neighbour covers the whole span, so nothing of this edge is exposed.
                    if (x1 >= l.p1.X && x2 <= l.p2.X)
                        return false;
                    // The neighbour overlaps the right part, so the span is cut back to end just
                    // before the neighbour starts. For example, span 2..10 against 8..12 becomes
                    // 2..7.
                    if (x1 < l.p1.X && x2 > l.p1.X && x2 <= l.p2.X)
                        x2 = l.p1.X - 1;
                    // The neighbour overlaps the left part, so the span now begins just after the
                    // neighbour ends.
                    if (x2 > l.p2.X && x1 < l.p2.X && x1 >= l.p1.X)
                        x1 = l.p2.X + 1;
                    // The neighbour lies strictly inside the span, so both exposed sides are
                    // handled by recursion and the rest of this call is skipped. For example, span
                    // 2..20 against 8..12 yields 2..7 and 13..20, each checked again against all
                    // runs.
                    if (x1 < l.p1.X && x2 > l.p2.X)
                    {
                        AddEdgeSegment(new_lines, i_max, dir, new Line(new Point(x1, line.p1.Y), new Point(l.p1.X - 1, line.p2.Y)), shape_polygons);
                        AddEdgeSegment(new_lines, i_max, dir, new Line(new Point(l.p2.X + 1, line.p1.Y), new Point(x2, line.p2.Y)), shape_polygons);
                        return true;
                    }
                }
            }
            /* add it to the shape_polygon entry
                */
            if ((x2 - x1) > 1)
            {
                // Only spans wider than one pixel reach this point. For each of the four chain
                // ends near p1 or p2, the segment is added in the order whose far point is
                // farther, by FTCompare.Distance, from the chain's point next to that end, so the
                // chain keeps extending outward. The four checks are independent, so one segment
                // can be attached to several chains or to none.
                Point p1 = new Point(x1, line.p1.Y);
                Point p2 = new Point(x2, line.p2.Y);
                List<Point> poly;
                if ((poly = FindPolygonEndingNear(p1, shape_polygons, null)) != null
                    && FTCompare.Distance(poly[poly.Count - 2], p2) > FTCompare.Distance(poly[poly.Count - 2], p1))
                {
                    poly.Add(p1);
                    poly.Add(p2);
                }
                if ((poly = FindPolygonStartingNear(p1, shape_polygons, null)) != null
                    && FTCompare.Distance(poly[1], p2) > FTCompare.Distance(poly[1], p1))
                {
                    poly.Insert(0, p1);
                    poly.Insert(0, p2);
                }
                if ((poly = FindPolygonEndingNear(p2, shape_polygons, null)) != null
                    && FTCompare.Distance(poly[poly.Count - 2], p1) > FTCompare.Distance(poly[poly.Count - 2], p2))
                {
                    poly.Add(p2);
                    poly.Add(p1);
                }
                if ((poly = FindPolygonStartingNear(p2, shape_polygons, null)) != null
                    && FTCompare.Distance(poly[1], p1) > FTCompare.Distance(poly[1], p2))
                {
                    poly.Insert(0, p2);
                    poly.Insert(0, p1);
                }
            }
            // Reached both after attaching and when the span was covered or too narrow.
            return false;
        }
        /// <summary>
        /// This finds the closest line
        /// </summary>
        private static bool FindClosestLine(Line[][] hatch_line_list, int dist, int i_max, VisitedPoints done,
           List<Point> poly, bool left, ref int lineIndex, ref Line foundLine, ref Point point)
        {
            // closest_d starts at 100, so only endpoints fewer than 100 pixels away horizontally
            // are candidates. The dist argument, 8 or 4 from the caller, then decides whether the
            // best one is accepted.
            double closest_d = 100;
            int closest_index = 0;
            int closest_row = 0;
            /*
                * The hatching was scanned from top to bottom
                * we need to look up one row and down one row to find
                * a matching end of a hatching line.
                */
            for (int i = Math.Max(0, point.Y - 1); i <= point.Y + 1 && i < hatch_line_list.Length; i++)
            {
                // Candidates are the unvisited endpoints on the chosen side (p1 for left, p2 for
                // right) of runs in rows point.Y - 1 to point.Y + 1, clamped to the image. Only
                // horizontal distance is measured, a candidate equal to point is ignored, and ties
                // keep the first found, upper rows first and left to right.
                for (int j = 0; j < hatch_line_list[i].Length; j++)
                {
                    Line l = hatch_line_list[i][j];
                    if ((left && !done.ContainsKey(l.p1)) || (!left && !done.ContainsKey(l.p2)))
                    {
                        Point p = left ? l.p1 : l.p2;
                        if (p != point)
                        {
                            double d = Math.Abs(p.X - point.X);
                            if (d < closest_d)
                            {
                                closest_d = d;
                                closest_index = j;
                                closest_row = i;
                                // A distance under 2 ends the scan of the current row early; the
                                // remaining rows are still searched.
                                if (d < 2)
                                    break;
                            }
                        }
                    }
                }
            }

            // On success the endpoint is added to the chain, marked visited, and becomes the new
            // current point through the ref parameter. Example: from (10,5) on the left side, a
            // run in row 6 starting at (13,6) is 3 away and is taken under either bound.
            if (closest_d < dist)
            {
                Line close_line = hatch_line_list[closest_row][closest_index];
                Point p = left ? close_line.p1 : close_line.p2;
                poly.Add(point = p);
                foundLine = close_line;
                done.Add(p);
                // lineIndex receives the run's index within its row, not its index in new_lines;
                // the caller only tests it for being negative.
                lineIndex = closest_index;
                return true;
            }
            return false;
        }
        #endregion //BITMAP COMPUTATIONAL UTILITIES

        #region BITMAP TRANSFORMATION/FILTERS
        /// <summary>
        /// converts the specified image to a specified depth, supporting 8, 4, and 1.
        /// Use a clone if possible for subtle quality
        /// </summary>
        /// <param name="srcImage">Source image to be converted.</param>
        /// <param name="destDepth">Destination image depth; only supports 8, 4, and 1.</param>
        /// <returns>Bitmap with bit depth specified; srcImage will be cloned when the depth or format is unsupported</returns>
        public static Bitmap ConvertToDepth(Bitmap srcImage, int destDepth)
        {
            // A null image gives null. Depths above 8 and sources that are not 24bpp come back as
            // an unchanged clone.
            if (srcImage == null)
                return null;
            if (destDepth > 8 || srcImage.PixelFormat != PixelFormat.Format24bppRgb)
                return (Bitmap)srcImage.Clone();

            color_map = new Dictionary<int, byte>();
            // A depth of 1 or less selects 1bpp, 2 to 4 selects 4bpp, and 5 to 8 selects 8bpp.
            PixelFormat pixelFormat = PixelFormat.Format1bppIndexed;
            if (destDepth > 4)
                pixelFormat = PixelFormat.Format8bppIndexed;
            else if (destDepth > 1)
                pixelFormat = PixelFormat.Format4bppIndexed;

            int width = srcImage.Width;
            int height = srcImage.Height;
            Bitmap destImage = new Bitmap(width, height, pixelFormat);

            //lock both image buffers
            BitmapData destData = destImage.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, destImage.PixelFormat);
            IntPtr destPtr = new IntPtr(Environment.Is64BitProcess ?
                destData.Scan0.ToInt64() : destData.Scan0.ToInt32());
            ColorPalette destPalette = destImage.Palette;
            // Index used for black by the 1-bit path: 0 when the new bitmap's first palette entry
            // is black, otherwise 1. The deeper paths search the whole palette instead.
            byte dest_black_index = (byte)((destPalette.Entries[0].ToArgb() == Color.Black.ToArgb()) ? 0 : 1);

            int destStride = destData.Stride;
            BitmapData srcData = srcImage.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, srcImage.PixelFormat);
            IntPtr srcPtr = new IntPtr(Environment.Is64BitProcess ?
                srcData.Scan0.ToInt64() : srcData.Scan0.ToInt32());

            int srcStride = srcData.Stride;
            unsafe
            {
                byte* dest = (byte*)destPtr.ToPointer();
                byte* srcBase = (byte*)srcPtr.ToPointer();

                // Source rows are walked by stride, and each pixel is read as three bytes in blue,
                // green, red order.
                for (int y = 0; y < height; ++y)
                {
                    int srcrow = y * srcStride;
                    byte* src = srcBase + srcrow;
                    for (int x = 0; x < width; ++x)
                    {
                        byte b = *src++;
                        byte g = *src++;
                        byte r = *src++;

                        Color col = Color.FromArgb(r, g, b);
                        // 1-bit output uses a brightness threshold. Deeper output uses the nearest
                        // palette entry, cached per colour in color_map.
                        byte dest_index = (destDepth <= 1) ? GetMonochromeIndex(dest_black_index, col)
                            : GetNearestPaletteIndex(destPalette, col);
                        // Bytes per pixel as a fraction, e.g. 0.5 for depth 4, used to turn x into
                        // a byte offset.
                        double pix = (double)destDepth / 8;

                        // Indexes are packed from the high bits down. Example for depth 4: index 3
                        // at x = 0 gives value 0x03 with 4 bits. Index 10 at x = 1 then gives 0x3A
                        // with 8 bits, which is written at offset y * stride + (int)(1 * 0.5), the
                        // row's first byte.
                        value = (byte)(value << destDepth | dest_index);
                        packedBits += destDepth;
                        if (packedBits == 8 || x == width - 1)
                        {
                            // At the end of a row, a partly filled byte is shifted left so its
                            // pixels sit in the high bits. For example, width 10 at 1 bit leaves 2
                            // bits, which are shifted by 6 and written into byte (int)(9 * 0.125)
                            // = 1. packedBits and value are reset, so every row starts on a fresh
                            // byte.
                            value <<= 8 - packedBits;
                            dest[((int)(y * destStride + x * pix))] = value;
                            packedBits = 0;
                            value = (byte)0x00;
                        }
                    }
                }
            }

            // Both bitmaps are unlocked only after the loop, since the raw pointers are valid only
            // while the bitmaps are locked.
            srcImage.UnlockBits(srcData);
            destImage.UnlockBits(destData);
            // The cache is dropped so the next conversion starts empty.
            color_map.Clear();
            color_map = null;
            return destImage;
        }

        /// <summary>
        /// Draws the image onto a new bitmap through a colour matrix, so every output red, green
        /// and blue channel becomes 0.3 R + 0.59 G + 0.11 B while alpha passes through. For
        /// example, pure red (255, 0, 0) becomes a gray of about 77. The new bitmap uses the
        /// Bitmap(width, height) default format, 32bpp ARGB, whatever the source format.
        /// </summary>
        public static Bitmap ToGrayscale(Bitmap original)
        {
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);
            using (Graphics g = Graphics.FromImage(newBitmap))
            {
                // -- For removing hue and saturation: set the color saturation to 0 --
                // Create the grayscale ColorMatrix
                ColorMatrix colorMatrix = new ColorMatrix(
                   new float[][]
                   {
                                        new float[]{0.3f, 0.3f, 0.3f, 0, 0},
                                        new float[]{0.59f, 0.59f, 0.59f, 0, 0},
                                        new float[]{0.11f, 0.11f, 0.11f, 0, 0},
                                        new float[]{0, 0, 0, 1, 0},
                                        new float[]{0, 0, 0, 0, 1}
                   });

                // Create some image attributes
                ImageAttributes attributes = new ImageAttributes();

                // Set the color matrix attribute
                attributes.SetColorMatrix(colorMatrix);

                // Draw the original image on the new image
                // using the grayscale color matrix
                g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
                   0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

                // Returning inside the using disposes only the Graphics; the new bitmap goes to
                // the caller.
                return newBitmap;
            }
        }

        /// <summary>
        /// Recolours an image by chaining exact-match ReplaceColor calls, each working on the
        /// previous call's result, so a pair only sees colours still present after the pairs above
        /// it. ReplaceColor only handles 24bpp and 32bpp ARGB, so other formats come back as
        /// unchanged clones. In 32bpp images a pixel must also be fully opaque to match these
        /// colours. Each call returns a new bitmap.
        /// </summary>
        public static Bitmap ApplyBlueTheme(Bitmap bmp)
        {
            Bitmap bmp2 = ReplaceColor(bmp, Color.FromArgb(255, 255, 255, 153), Color.FromArgb(255, 206, 229, 241));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 255, 204, 102), Color.FromArgb(255, 145, 204, 235));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 204, 153, 51), Color.FromArgb(255, 0, 145, 220));

            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 255, 204, 51), Color.FromArgb(255, 206, 229, 241));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 255, 204, 102), Color.FromArgb(255, 206, 229, 241));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 204, 204, 51), Color.FromArgb(255, 145, 204, 235));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 204, 204, 102), Color.FromArgb(255, 0, 153, 204));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 204, 153, 0), Color.FromArgb(255, 0, 145, 220));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 204, 153, 51), Color.FromArgb(255, 0, 145, 220));

            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 153, 102, 0), Color.FromArgb(255, 0, 120, 215));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 153, 102, 51), Color.FromArgb(255, 0, 120, 215));
            bmp2 = ReplaceColor(bmp2, Color.FromArgb(255, 153, 102, 102), Color.FromArgb(255, 0, 153, 204));
            return bmp2;
        }

        public static Bitmap ToAverageGrayscale(Bitmap srcImage)
        {
            // A null image gives null, and any format other than 24bpp comes back as an unchanged
            // clone.
            if (srcImage == null)
                return null;
            if (srcImage.PixelFormat != PixelFormat.Format24bppRgb)
                return (Bitmap)srcImage.Clone();

            PixelFormat pixelFormat = PixelFormat.Format24bppRgb;

            int width = srcImage.Width;
            int height = srcImage.Height;
            Bitmap destImage = new Bitmap(width, height, pixelFormat);

            //lock both image buffers
            BitmapData destData = destImage.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, destImage.PixelFormat);
            IntPtr destPtr = new IntPtr(Environment.Is64BitProcess ?
                destData.Scan0.ToInt64() : destData.Scan0.ToInt32());

            //allocate the dest bitmap buffer
            int destStride = destData.Stride;
            int destLen = destData.Stride * height;
            byte[] destBuffer = new byte[destLen];

            //lock the source image buffer
            BitmapData srcData = srcImage.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, srcImage.PixelFormat);
            IntPtr srcPtr = new IntPtr(Environment.Is64BitProcess ?
                srcData.Scan0.ToInt64() : srcData.Scan0.ToInt32());

            //copy the buffer
            int srcStride = srcData.Stride;
            int srcLen = srcData.Stride * height;
            byte[] srcBuffer = new byte[srcLen];
            // The source is copied out and unlocked early. The result is built in destBuffer and
            // copied into the destination in one step.
            Marshal.Copy(srcPtr, srcBuffer, 0, srcLen);
            srcImage.UnlockBits(srcData);

            for (int row = 0; row < height; row++)
                for (int col = 0; col < width; col++)
                {
                    //omitted code for Alpha blending
                    int index = (row * srcStride) + (col * 3);
                    byte R = srcBuffer[index + 2];
                    byte G = srcBuffer[index + 1];
                    byte B = srcBuffer[index + 0];
                    // Each pixel becomes the truncated mean of its channels, e.g. (30, 60, 90)
                    // gives 60 and (1, 1, 2) gives 1. The source index is reused for the
                    // destination because both bitmaps are 24bpp and the same width, so they share
                    // one stride. Padding bytes stay zero.
                    destBuffer[index + 2] = destBuffer[index + 1] = destBuffer[index + 0]
                        = (byte)((R + G + B) / 3);
                }

            Marshal.Copy(destBuffer, 0, destPtr, destBuffer.Length);
            destImage.UnlockBits(destData);
            return destImage;
        }

        public static Bitmap ReplaceColor(Bitmap srcImage, Color col1, Color col2)
        {
            // Returns a copy in which every pixel exactly equal to col1 is replaced by col2. A
            // null image gives null. Equal colours (by FTCompare.ColorEqual), or any format other
            // than 24bpp and 32bpp ARGB, give an unchanged clone.
            if (srcImage == null)
                return null;
            if (FTCompare.ColorEqual(col1, col2))
                return (Bitmap)srcImage.Clone();
            if (srcImage.PixelFormat != PixelFormat.Format24bppRgb && srcImage.PixelFormat != PixelFormat.Format32bppArgb)
                return (Bitmap)srcImage.Clone();

            PixelFormat pixelFormat = srcImage.PixelFormat;
            int width = srcImage.Width;
            int height = srcImage.Height;

            byte A1 = col1.A;
            byte R1 = col1.R;
            byte G1 = col1.G;
            byte B1 = col1.B;

            byte A2 = col2.A;
            byte R2 = col2.R;
            byte G2 = col2.G;
            byte B2 = col2.B;

            Bitmap destImage = new Bitmap(width, height, pixelFormat);

            //lock the dest image buffer
            BitmapData destData = destImage.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, destImage.PixelFormat);
            IntPtr destPtr = new IntPtr(Environment.Is64BitProcess ?
                destData.Scan0.ToInt64() : destData.Scan0.ToInt32());

            //lock the source image buffer
            BitmapData srcData = srcImage.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, srcImage.PixelFormat);
            IntPtr srcPtr = new IntPtr(Environment.Is64BitProcess ?
                srcData.Scan0.ToInt64() : srcData.Scan0.ToInt32());

            // Source and destination share a format and width, so one stride serves both buffers.
            int stride = srcData.Stride;
            unsafe
            {
                byte* srcBase = (byte*)srcPtr.ToPointer();
                byte* destBase = (byte*)destPtr.ToPointer();
                if (pixelFormat == PixelFormat.Format32bppArgb)
                {
                    for (int row = 0; row < height; row++)
                        for (int col = 0; col < width; col++)
                        {
                            int index = (row * stride) + (col * 4);
                            byte A = *(srcBase + index + 3);
                            byte R = *(srcBase + index + 2);
                            byte G = *(srcBase + index + 1);
                            byte B = *(srcBase + index + 0);

                            // In 32bpp images a pixel matches when all four channels equal col1,
                            // or when both its alpha and col1's alpha are 0. A transparent col1
                            // therefore catches every fully transparent pixel whatever its colour.
                            // Non-matching pixels are copied, so the destination holds the whole
                            // image.
                            if ((A == 0 && A1 == 0)
                                || (R == R1 && G == G1 && B == B1 && A == A1))
                            {
                                *(destBase + index + 3) = A2;
                                *(destBase + index + 2) = R2;
                                *(destBase + index + 1) = G2;
                                *(destBase + index + 0) = B2;
                            }
                            else
                            {
                                *(destBase + index + 3) = A;
                                *(destBase + index + 2) = R;
                                *(destBase + index + 1) = G;
                                *(destBase + index + 0) = B;
                            }
                        }
                }
                else
                {
                    // The 24bpp path compares red, green and blue only: col1's alpha is ignored
                    // and col2's alpha is not written.
                    for (int row = 0; row < height; row++)
                        for (int col = 0; col < width; col++)
                        {
                            int index = (row * stride) + (col * 3);
                            byte R = *(srcBase + index + 2);
                            byte G = *(srcBase + index + 1);
                            byte B = *(srcBase + index + 0);

                            if (R == R1 && G == G1 && B == B1)
                            {
                                *(destBase + index + 2) = R2;
                                *(destBase + index + 1) = G2;
                                *(destBase + index + 0) = B2;
                            }
                            else
                            {
                                *(destBase + index + 2) = R;
                                *(destBase + index + 1) = G;
                                *(destBase + index + 0) = B;
                            }
                        }
                }
            }
            srcImage.UnlockBits(srcData);
            destImage.UnlockBits(destData);
            return destImage;
        }
        #endregion //BITMAP TRANSFORMATION/FILTERS
        #endregion //public utilities

        #region static class private methods
        private static byte GetMonochromeIndex(byte blackIndex, Color color)
        {
            // Weighted brightness of the colour, e.g. (100, 120, 140) gives 29.9 + 70.44 + 15.96 =
            // 116.3, truncated to 116.
            byte gray = (byte)(0.299 * color.R + 0.587 * color.G + 0.114 * color.B);//grayscale;
            // A brightness above 127, or an exactly transparent colour, selects the non-black
            // index 1 - blackIndex; the 116 in the example above maps to black.
            return (gray > 127 || color.ToArgb() == Color.Transparent.ToArgb())
                ? (byte)(1 - blackIndex) : blackIndex;
        }
        /// <summary>
        /// determines the index of a particular color within a color palette
        /// </summary>
        /// <param name="palette">Color palette to search through.</param>
        /// <param name="color">Color to look up in palette.</param>
        /// <returns>Index of the nearest match in the specified palette.</returns>
        private static byte GetNearestPaletteIndex(ColorPalette palette, Color color)
        {
            // Results are cached per ARGB value in color_map, so each distinct colour searches the
            // palette once per conversion.
            int argb = color.ToArgb();
            if (color_map.ContainsKey(argb))
                return color_map[argb];

            /* the palette entry with the smallest 3D color distance wins;
             * equal distances are decided by the smallest largest-channel offset.
             */
            int closest_dist = int.MaxValue;
            // The smallest squared RGB distance wins. On equal distances, an entry with a smaller
            // largest-channel offset replaces the current best, and an exact match stops the
            // search. Example: for (10, 10, 10), entries (0, 0, 0) and (20, 20, 20) both score 300
            // and 10, so the earlier entry is kept.
            int best_dist = int.MaxValue;
            byte index = 0;
            for (int i = 0; i < palette.Entries.Length; i++)
            {
                int dist = GetColorDistanceSquared(color, palette.Entries[i]);
                if (dist < closest_dist)
                {
                    closest_dist = dist;
                    best_dist = GetMaxChannelDistance(color, palette.Entries[i]);
                    index = (byte)i;
                    if (dist == 0)
                        break;
                }
                else if (dist == closest_dist)
                {
                    int new_dist = GetMaxChannelDistance(color, palette.Entries[i]);
                    if (new_dist < best_dist)
                    {
                        closest_dist = dist;
                        best_dist = new_dist;
                        index = (byte)i;
                    }
                }
            }
            color_map.Add(argb, index);
            return index;
        }
        /// <summary>
        /// Computes the "2 distance" between two colors, that being the maximum of the R, G or B parts
        /// </summary>
        /// <param name="a">First color</param>
        /// <param name="b">Second color</param>
        /// <returns>Computed largest color offset</returns>
        private static int GetMaxChannelDistance(Color a, Color b)
        {
            // Channel differences lie between 0 and 255, so the byte conversions cannot overflow;
            // the result is the largest of the three.
            byte b_dist = Convert.ToByte(Math.Abs((short)a.B - (short)b.B));
            byte g_dist = Convert.ToByte(Math.Abs((short)a.G - (short)b.G));
            byte r_dist = Convert.ToByte(Math.Abs((short)a.R - (short)b.R));
            int max_dist = Math.Max(r_dist, Math.Max(b_dist, g_dist));
            return max_dist;
        }
        /// <summary>
        /// Computes the 3D distance between 2 colors
        /// </summary>
        /// <param name="a">First color</param>
        /// <param name="b">Second color</param>
        private static int GetColorDistanceSquared(Color a, Color b)
        {
            int dist_b = a.B - b.B;
            int dist_g = a.G - b.G;
            int dist_r = a.R - b.R;
            // Squared distance without a square root; at most 3 * 255 * 255 = 195075, well within
            // int.
            int distance = dist_r * dist_r + dist_b * dist_b + dist_g * dist_g;
            return distance;
        }
        private static unsafe void SetPackedPixel(int x, int y, byte index, byte* data, int stride, int width, int pixelSize)
        {
            // Packs one index into the shared value and packedBits fields the same way
            // ConvertToDepth's loop does. A byte is written when 8 bits are filled or x is the
            // row's last pixel. Pixels of a row must therefore arrive left to right, starting with
            // packedBits at 0.
            double pix = (double)pixelSize / 8;
            value = (byte)(value << pixelSize | index);
            packedBits += pixelSize;
            if (packedBits == 8 || x == width - 1)
            {
                value <<= 8 - packedBits;
                data[((int)(y * stride + x * pix))] = value;
                packedBits = 0;
                value = 0x00;
            }
        }
        /// <summary>
        /// returns the codec for the specified format
        /// </summary>
        /// <param name="format">Image format to retrieve codec.</param>
        /// <returns>Codec info if found for image format.</returns>
        private static ImageCodecInfo GetCodec(ImageFormat format)
        {
            // Scans the installed decoders for one whose FormatID equals the format's Guid; null
            // when none matches.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
                if (codec.FormatID == format.Guid)
                    return codec;
            return null;
        }
        #endregion //static class private methods


        #region change directory photos
        /// <summary>
        /// resizes the image files, if possible using the input width and height values. The
        /// aspect ratio will be retained and a temporary image will be saved with a "jpg" extension
        /// if a temporary file is successfully saved, the original image files will be replaced.
        /// </summary>
        /// <param name="files">File paths of images to process.</param>
        /// <param name="ww">Desired image width in screen pixels.</param>
        /// <param name="hh">Desired image height in screen pixels.</param>
        /// <param name="set_progress_val">Percentage of completion callback action.</param>
        /// <param name="cancelToken">Cancellation token for operation.</param>
        /// <returns>False if the operation was cancelled; otherwise true.</returns>

        public static bool ResizeImageFiles(string[] files, float ww, float hh,
            CProgressDialog.SetProgressBarValueDelegate set_progress_val, CancellationToken cancelToken)
        {
            // fileIndex feeds the progress value and the upper limit checked at the bottom of the
            // loop.
            var fileIndex = 0;
            foreach (string file in files)
            {

                try
                {
                    // Progress is reported before each file, so with 4 files the values are 0, 25,
                    // 50 and 75.
                    set_progress_val?.Invoke(fileIndex * 100 / files.Length);

                    string temp_path = null;
                    // Cancellation is checked once per file, before it is opened. Returning false
                    // leaves the files already handled as they are.
                    if (cancelToken.IsCancellationRequested)
                        return false;

                    // A file that cannot be loaded throws here; the outer catch skips it and moves
                    // on to the next one.
                    using (Bitmap bmp = new Bitmap(file))
                    {
                        if (bmp != null)
                        {
                            float wscalefac = ww;
                            float hscalefac = hh;
                            // Fits the image inside ww by hh, keeping its aspect ratio. Example:
                            // 4000 x 3000 into 800 x 800 gives 4000 / 800 = 5 > 3000 / 800 = 3.75.
                            // The height becomes 3000 * 800 / 4000 = 600, so the target is 800 x
                            // 600.
                            if ((float)bmp.Width / wscalefac > (float)bmp.Height / hscalefac)
                            {
                                hscalefac = (float)bmp.Height * wscalefac / (float)bmp.Width;
                            }
                            else
                            {
                                wscalefac = (float)bmp.Width * hscalefac / (float)bmp.Height;
                            }
                            // Only images larger than the fitted size are rewritten; one that
                            // already fits is skipped with continue.
                            if (wscalefac < bmp.Width || hscalefac < bmp.Height)
                            {
                                // The temporary JPEG goes to the system temp folder under the
                                // file's base name.
                                temp_path = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file)) + ".jpg";
                                using (Bitmap temp_bmp = new Bitmap(bmp, (int)wscalefac, (int)hscalefac))
                                {
                                    // The scaled image is drawn onto a 24bpp RGB bitmap before
                                    // encoding, so the JPEG is saved from a format with no alpha
                                    // channel.
                                    using (Bitmap jpgBmp = new Bitmap((int)wscalefac, (int)hscalefac, PixelFormat.Format24bppRgb))
                                    {
                                        using (Graphics g = Graphics.FromImage(jpgBmp))
                                        {
                                            g.DrawImage(temp_bmp, 0, 0);
                                        }
                                        // JPEG encoder parameter - set JPEG quality:
                                        ImageCodecInfo ici = GetCodec(ImageFormat.Jpeg);
                                        // JPEG quality is set to 50 on the encoder's 0 to 100
                                        // scale.
                                        System.Drawing.Imaging.Encoder ic = System.Drawing.Imaging.Encoder.Quality;
                                        EncoderParameters ep = new EncoderParameters(1);
                                        EncoderParameter qualityParam = new EncoderParameter(ic, 50L);
                                        ep.Param[0] = qualityParam;

                                        jpgBmp.Save(temp_path, ici, ep); //save to a temporary file
                                    }
                                }
                            }
                            else
                                continue;
                        }
                    }
                    try
                    {
                        if (temp_path != null)
                        {
                            //check if the new image non-empty and smaller than the original and replace
                            FileInfo orig_info = new FileInfo(file);
                            FileInfo temp_info = new FileInfo(temp_path);
                            // The original is overwritten only when the JPEG is smaller in bytes,
                            // and it keeps its path and extension; otherwise the temporary file is
                            // deleted. Failures here are swallowed.
                            if (orig_info.Length > temp_info.Length)
                                File.Copy(temp_path, file, true);
                            else
                                File.Delete(temp_path);
                        }
                    }
                    catch { }
                }
                catch { }
                // The postfix check compares the counter's value before incrementing it, so the
                // loop breaks once that value exceeds 100000.
                if (fileIndex++ > 100000)
                    break;
            }
            // Returns true whenever no cancellation was seen, even if individual files failed and
            // were skipped.
            return true;
        }

        #endregion

        /// <summary>
        /// Grid of flags, one per pixel, marking endpoints already placed in a chain. Points are
        /// indexed [Y, X], so a point outside the size given to the constructor throws
        /// IndexOutOfRangeException.
        /// </summary>
        private class VisitedPoints
        {
            private bool[,] done;

            public VisitedPoints(int height, int width)
            {
                done = new bool[height, width];
            }

            public void Add(Point p)
            {
                done[p.Y, p.X] = true;
            }

            public bool ContainsKey(Point p)
            {
                return done[p.Y, p.X];
            }
        }
    }
}
