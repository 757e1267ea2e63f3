/*
 * Lays out, measures and draws text for a graphic primitive using GDI+. _f3644_ draws a block of
 * lines and tab-separated columns inside a box. It can wrap lines to the box width, mirror the
 * text for negative sizes, fill and rule the cells, and shorten overlong cells with an ellipsis.
 * It records sizes and per-character widths in a caller-held draw cache that it marks valid for
 * the box and font height it was drawn at. DrawString draws one aligned string at a point, _f364d_
 * measures the primitive's own stored lines to get a bounding rectangle around an anchor point,
 * and Draw forwards to a longer overload.
 */
using ValdeVan.FluidTools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Runtime.Caching;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Linq;

namespace FTLib
{
public partial class FTComponent : FTObject, IEnumerable
    {

        # region > > > Component Graphics < < <

        public partial class ComponentGraphics
        {
            public partial class GraphicsLayer
            {
                public partial struct GraphicPrimitive
                {
                    # region > > > Render Drawing String < < <

                    /// <summary>
                    /// The sign of w mirrors the text horizontally and a negative height flips it
                    /// vertically. Text is wrapped first if asked, then split into tab columns,
                    /// measured, decorated and drawn column by column. draw_cache is passed by ref
                    /// so its flag, sizes and width arrays persist for the caller. Exceptions
                    /// inside are swallowed, so a failed draw leaves the picture incomplete rather
                    /// than throwing.
                    /// </summary>
                    public static void _f3644_(Graphics e, Matrix myMatrix, SolidBrush brush, double x1, double y1, double w, double h, string font_name, double height, FTComponent.ComponentGraphics._f354f_ halign, FTComponent.ComponentGraphics._f3550_ valign, FontStyle attribs, string[] text, ref FTComponent.ComponentGraphics.FTTextBox._s2b_ draw_cache, bool do_stretch, bool ldots, bool do_wrap, double x_offset, double y_offset, Color lattice_colour, Color fill_colour, double lattice_thickness, int[] custom_widths)
                    {
                        // Nothing is drawn for a null or empty line array, and the cache is left
                        // untouched.
                        if (text == null || text.Length < 1)
                            return;
                        // A zero font height or a zero-sized box would give zero or infinite
                        // scales later, so the call returns before doing any work.
                        if (FTCompare.IsEqual(height, 0) || FTCompare.IsEqual(w, 0) || FTCompare.IsEqual(h, 0))
                            return;

                        // Wrapping builds a new line list and only replaces text after every line
                        // succeeds, so an exception here leaves the original unwrapped lines in
                        // place.
                        if (do_wrap)
                        {
                            try
                            {
                                StringFormat stringFormat = new StringFormat();
                                Font font = null;

                                stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                                SizeF available_dimensions = new SizeF((float)Math.Abs(w) * 10.0F, (float)Math.Abs(h) * 10.0F);
                                // The absolute height is used because a negative height only
                                // signals a vertical flip, which is handled after wrapping.
                                font = SharedResources.GetFont(e, font_name, Math.Abs(height), attribs);
                                List<string> text_plus = new List<string>();
                                foreach (string str_line in text)
                                {
                                    if (StringUtil.IsAnyCharacterRightToLeft(str_line))
                                        stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                                    else
                                        stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

                                    // Lines already narrower than the box width are kept whole.
                                    // Only longer lines go through the character-by-character
                                    // split below.
                                    SizeF cdim = e.MeasureString(str_line, font);
                                    if (cdim.Width < Math.Abs(w))
                                    {
                                        text_plus.Add(str_line);
                                        continue;
                                    }

                                    // The line is consumed from the front: candidate grows one
                                    // character at a time until it reaches the width or the text
                                    // runs out, then becomes one output line.
                                    string to_test = str_line;
                                    while (to_test.Length > 0)
                                    {
                                        // Each output line starts with at least one character, so
                                        // a single character wider than the box still becomes its
                                        // own line and the loop always advances.
                                        string candidate = to_test.Substring(0, 1);
                                        to_test = to_test.Substring(1);
                                        int lastSpacePos = -1;
                                        int pos = 0;
                                        while (true)
                                        {
                                            SizeF cdN = e.MeasureString(candidate, font);
                                            // Measuring is repeated after every added character,
                                            // so a long line costs roughly one MeasureString call
                                            // per character.
                                            if (cdN.Width >= Math.Abs(w) || to_test.Length < 1)
                                            {
                                                // Example with "ab cd": the space is recorded at
                                                // candidate index 2. If "ab c" is too wide, "c" plus
                                                // the remaining "d" goes back to to_test as "cd" and
                                                // "ab" is emitted, so the space itself is dropped. A
                                                // space at index 0 is never used as a break because
                                                // the test is lastSpacePos > 0.
                                                if (lastSpacePos > 0 && to_test.Length > 0)
                                                {
                                                    to_test = candidate.Substring(lastSpacePos + 1) + to_test;
                                                    candidate = candidate.Substring(0, lastSpacePos);
                                                    lastSpacePos = -1;
                                                }
                                                text_plus.Add(candidate);
                                                break;
                                            }
                                            else
                                            {
                                                string c0 = to_test.Substring(0, 1);
                                                candidate += c0;
                                                to_test = to_test.Substring(1);
                                                pos++;
                                                // pos matches the index of the added character
                                                // within candidate, so lastSpacePos can be used
                                                // directly in Substring.
                                                if (c0 == " ")
                                                    lastSpacePos = pos;
                                            }
                                        }
                                    }
                                }
                                text = text_plus.ToArray();
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // izoom is 1 normally and -1 when the height is negative. It later drives
                        // both the vertical flip transform and the direction in which rows
                        // advance.
                        float izoom = 1;
                        if (height < 0)
                        {
                            height = -height;
                            izoom = -1;
                        }
                        // The cache is considered stale when the box size or font height differs
                        // from what was stored at the end of the last successful draw.
                        if (draw_cache._f2daa_ && (draw_cache.w != w || draw_cache.h != h || draw_cache.height != height))
                            draw_cache._f2daa_ = false;
                        // The cached object held in _f359c_ is disposed and cleared whenever the
                        // flag is not set. After that the flag is cleared before drawing, and it
                        // is set true again only if the whole draw completes.
                        if (!draw_cache._f2daa_ && draw_cache._f359c_ != null)
                        {
                            draw_cache._f359c_.Dispose();
                            draw_cache._f359c_ = null;
                        }
                        draw_cache._f2daa_ = false;
                        try
                        {
                            StringFormat stringFormat = new StringFormat();
                            Font font = null;

                            // This is the default alignment. It is recomputed per cell further
                            // down when right-to-left text is found.
                            if (halign == ComponentGraphics._f354f_.Left)
                                stringFormat.Alignment = StringAlignment.Near;
                            else
                                if (halign == ComponentGraphics._f354f_.Right)
                                stringFormat.Alignment = StringAlignment.Far;
                            else
                                stringFormat.Alignment = StringAlignment.Center;

                            int lines = text.Length;

                            // Vertical alignment is applied only for a single line. Multi-line
                            // text keeps the default top line alignment and places each row
                            // explicitly.
                            if (lines == 1)
                            {
                                if (valign == ComponentGraphics._f3550_.Top)
                                    stringFormat.LineAlignment = StringAlignment.Near;
                                else
                                    if (valign == ComponentGraphics._f3550_.Bottom)
                                    stringFormat.LineAlignment = StringAlignment.Far;
                                else
                                    stringFormat.LineAlignment = StringAlignment.Center;
                            }

                            int maxCols = 0;
                            // Each line is split on tabs into columns. maxCols is the widest row,
                            // so shorter rows simply have no cell in the trailing columns.
                            List<string[]> str_a1 = new List<string[]>(lines);
                            for (int x = 0; x < lines; x++)
                            {
                                string[] cols;
                                // A null line becomes one empty cell, so it still takes up a row
                                // but draws nothing.
                                if (text[x] == null)
                                    cols = new string[] { "" };
                                else
                                    cols = text[x].Split(new[] { '\t' });
                                str_a1.Add(cols);
                                if (cols.Length > maxCols)
                                    maxCols = cols.Length;
                            }

                            // col_widths holds the widest measured cell per column. Their sum
                            // becomes the natural text width that the box width is divided among.
                            float[] col_widths = new float[maxCols];

                            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                            SizeF available_dimensions = new SizeF((float)Math.Abs(w) * 10.0F, (float)Math.Abs(h) * 10.0F);

                            SizeF fdims;
                            // When _f2daa_ is set, the stored total size is taken as is and no
                            // columns are measured.
                            if (draw_cache._f2daa_)
                            {
                                fdims = draw_cache._f13db_;
                            }
                            else
                            {
                                font = SharedResources.GetFont(e, font_name, height, attribs);
                                for (int row = 0; row < lines; row++)
                                {
                                    string[] cols = str_a1[row];
                                    for (int col = 0; col < cols.Length; col++)
                                    {
                                        SizeF mvcinfo = e.MeasureString(cols[col], font);
                                        if (mvcinfo.Width > col_widths[col])
                                            col_widths[col] = mvcinfo.Width;
                                    }
                                }
                                try
                                {
                                    // Custom widths replace measured ones only when ellipsis
                                    // trimming is on and exactly one width is given per column.
                                    // Entries of zero or less keep the measured width.
                                    if (ldots && custom_widths != null && custom_widths.Length == maxCols)
                                        for (int col = 0; col < maxCols; col++)
                                            if (custom_widths[col] > 0)
                                                col_widths[col] = custom_widths[col];
                                }
                                catch (Exception)
                                {
                                    // Invalid custom column widths not much we can do.
                                }
                                // Only Width of fdims is filled, as the sum of column widths. Its
                                // height stays zero and is not used below.
                                fdims = new SizeF();
                                for (int col = 0; col < maxCols; col++)
                                    fdims.Width += col_widths[col];
                                draw_cache._f13db_ = fdims;
                            }

                            GraphicsState save = null;
                            bool fiddly = false;
                            // Math.Sign reduces this to -1 or 1 because w is non-zero here. -1
                            // means a negative w and a horizontal mirror. Actual sizing is done
                            // per column through pcol_dim instead.
                            double scale_factor = Math.Sign(w / fdims.Width);
                            if (!FTCompare.IsEqual(scale_factor, 1) || !FTCompare.IsEqual(izoom, 1))
                            {
                                Matrix mx;
                                // With no caller matrix a fresh identity matrix is used and the
                                // graphics state is saved so it can be restored afterwards. A
                                // caller matrix is cloned so the original is not altered.
                                if (myMatrix == null)
                                {
                                    mx = new Matrix();
                                    fiddly = true;
                                }
                                else
                                    mx = myMatrix.Clone();
                                // Prepending translate, scale, translate reflects points about
                                // (x1, y1) before the existing transform. For example, scale -1
                                // maps x1+10 to x1-10, so mirrored text grows leftwards from the
                                // same anchor.
                                mx.Translate((float)x1, (float)y1, MatrixOrder.Prepend);
                                mx.Scale((float)scale_factor, izoom, MatrixOrder.Prepend);
                                mx.Translate((float)-x1, (float)-y1, MatrixOrder.Prepend);

                                if (fiddly)
                                    save = e.Save();
                                e.Transform = mx;
                            }

                            try
                            {
                                // The fill is drawn only when a row is less than four font heights
                                // tall. For example, h 30 over 3 lines with height 8 gives 10 <
                                // 32, so it is filled. The rectangle is one row tall at y1.
                                if (!FTCompare.ColorEqual(fill_colour, Color.Transparent) && Math.Abs(h / lines) < height * 4.0)
                                {
                                    SolidBrush ib = SharedResources.GetBrush(fill_colour);
                                    double vx = x1, vy = y1;
                                    if (halign == ComponentGraphics._f354f_.Center)
                                        vx -= w / 2.0;
                                    if (halign == ComponentGraphics._f354f_.Right)
                                        vx -= w;
                                    // vx is shifted left by the full width or half of it so the
                                    // fill lines up with right or centred alignment, where x1 is
                                    // the anchor edge or middle.
                                    FillRectangle(e, ib, (float)vx, (float)vy, (float)Math.Abs(w), (float)Math.Abs(h / lines));
                                }
                                if (!FTCompare.ColorEqual(lattice_colour, Color.Transparent))
                                {
                                    System.Drawing.Pen ipen = SharedResources.GetPen(lattice_colour, lattice_thickness);
                                    // Horizontal rules go between rows only, starting one row
                                    // below y1 and stepping by izoom times the row height so they
                                    // follow a vertical flip.
                                    double vy = y1 + (izoom * (h / lines));
                                    for (int rpt = 1; rpt < lines; rpt++)
                                    {
                                        // Any row whose text starts with "¶" gets no rule above
                                        // it, which visually merges it with the previous row.
                                        if (text[rpt] == null || !text[rpt].StartsWith("¶"))
                                            DrawLine(e, ipen, (float)x1, (float)vy, (float)(x1 + Math.Abs(w)), (float)vy);
                                        vy += izoom * (h / lines);
                                    }
                                    // Vertical rules are placed in proportion to measured widths.
                                    // For example, columns of 30 and 70 with |w| 200 put the
                                    // single divider at x1 + 60.
                                    double vx = x1 + ((col_widths[0] / fdims.Width) * Math.Abs(w));
                                    for (int cpt = 1; cpt < maxCols; cpt++)
                                    {
                                        DrawLine(e, ipen, (float)vx, (float)y1, (float)vx, (float)(y1 + Math.Abs(h)));
                                        vx += col_widths[cpt] / fdims.Width * Math.Abs(w);
                                    }
                                }

                                // Non-zero offsets are given in half-character units. They are
                                // multiplied by half the width and height of "Wg" in the current
                                // font.
                                if (!FTCompare.IsZero(x_offset) || !FTCompare.IsZero(y_offset))
                                {
                                    SizeF d = e.MeasureString("Wg", font);
                                    x_offset *= d.Width / 2.0F;
                                    y_offset *= d.Height / 2.0F;
                                }

                                // pcol_x_orig is the running left edge of the current column
                                // relative to x1. It only increases, and mirroring is left to the
                                // transform.
                                double pcol_x_orig = 0;
                                for (int pcol = 0; pcol < maxCols; pcol++)
                                {
                                    // pcol_dim is this column's share of w, signed like w. For
                                    // example, widths 30 and 70 with w -200 give -60 and -140.
                                    double pcol_dim = col_widths[pcol] / fdims.Width * w;

                                    double[][] char_widths;
                                    double[] char_scales;
                                    // When _f2daa_ is set, the per-row widths and scales come from
                                    // the cache. Otherwise GetTextScale computes them for this
                                    // column and the cache fields are overwritten.
                                    if (draw_cache._f2daa_)
                                    {
                                        char_widths = draw_cache._f359b_;
                                        char_scales = draw_cache.scale;
                                    }
                                    else
                                    {
                                        if (font == null)
                                            font = SharedResources.GetFont(e, font_name, height, attribs);
                                        char_widths = new double[lines][];
                                        char_scales = new double[lines];
                                        for (int prow = 0; prow < lines; prow++)
                                        {
                                            // Rows missing this column, or with an empty cell,
                                            // keep a null width array and a zero scale and are
                                            // skipped when drawing.
                                            if (str_a1[prow].Length > pcol && str_a1[prow][pcol].Length > 0)
                                            {
                                                char_scales[prow] = GetTextScale(e, pcol_dim, halign, str_a1[prow][pcol], font, stringFormat, available_dimensions, scale_factor, out double[] temporal_array);
                                                // Without stretching, a scale above 1 is capped, so
                                                // short text keeps its natural size while long text
                                                // can still be compressed.
                                                if (!do_stretch && char_scales[prow] > 1.0)
                                                    char_scales[prow] = 1.0;
                                                char_widths[prow] = temporal_array;
                                            }
                                        }
                                        draw_cache._f359b_ = char_widths;
                                        draw_cache.scale = char_scales;
                                    }

                                    // This block draws the column's cells. pcol_x_orig advances
                                    // only inside it.
                                    if (!draw_cache._f2daa_ || draw_cache._f359c_ == null)
                                    {
                                        if (font == null)
                                            font = SharedResources.GetFont(e, font_name, height, attribs);
                                        double fvy = y1;
                                        // For a single line the baseline point moves down by h or
                                        // h/2 to match the Far or Center line alignment set
                                        // earlier, with izoom reversing the direction when
                                        // flipped.
                                        if (lines == 1)
                                        {
                                            if (valign == _f3550_.Bottom)
                                                fvy += izoom * h;
                                            else if (valign == _f3550_.Center)
                                                fvy += izoom * h / 2;
                                        }
                                        double fvx = x1 + pcol_x_orig;
                                        for (int frow = 0; frow < lines; frow++)
                                        {
                                            if (str_a1[frow].Length > pcol && str_a1[frow][pcol].Length > 0)
                                            {
                                                string picture = str_a1[frow][pcol];
                                                // A cell holding only "¶" draws as a blank, which
                                                // together with the skipped rule acts as a
                                                // continuation marker.
                                                if (picture.Length == 1)
                                                    picture = picture.Replace("¶", " ");

                                                // text_length is the sum of this cell's
                                                // per-character widths from GetTextScale and is
                                                // later multiplied by the row scale to give the
                                                // drawn width.
                                                double text_length = char_widths[frow][0];
                                                for (int tl = 1; tl < picture.Length; tl++)
                                                {
                                                    text_length += char_widths[frow][tl];
                                                }

                                                if (ldots)
                                                {
                                                    try
                                                    {
                                                        // Trimming starts only when the text is more than
                                                        // 10% wider than the column, so slightly long text
                                                        // is left to the scale instead.
                                                        if (picture.Length > 1 && text_length > pcol_dim * 1.1)
                                                        {
                                                            text_length = char_widths[frow][0];
                                                            for (int tl = 1; tl < picture.Length; tl++)
                                                            {
                                                                // Example with widths of 10 and a column of 35: the
                                                                // running total reaches 40 at tl = 4, so "abcdefgh"
                                                                // becomes "ab...". At tl = 2 or less, or with no
                                                                // visible text, it is cut to tl characters without
                                                                // dots.
                                                                if (text_length > Math.Abs(pcol_dim))
                                                                {
                                                                    if (tl > 2 && has_visible_text(picture))
                                                                        picture = picture.Substring(0, tl - 2) + "...";
                                                                    else
                                                                        picture = picture.Substring(0, tl);
                                                                    // The shortened cell is measured again so its scale
                                                                    // and widths match the new string. The loop ends at
                                                                    // the first cut.
                                                                    char_scales[frow] = GetTextScale(e, pcol_dim, halign, picture, font, stringFormat, available_dimensions, scale_factor, out double[] temporal_array);
                                                                    char_widths[frow] = temporal_array;
                                                                    break;
                                                                }
                                                                text_length += char_widths[frow][tl];
                                                            }
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // May have fallen over the end of the array. If so just send everything in hoping that things don't look too bad.
                                                    }
                                                }

                                                // For right-to-left text the alignment is swapped,
                                                // so that Left still anchors the text at the visual
                                                // left edge of the cell once the direction flag
                                                // reverses Near and Far.
                                                if (StringUtil.IsAnyCharacterRightToLeft(picture))
                                                {
                                                    stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                                                    if (halign == ComponentGraphics._f354f_.Left)
                                                        stringFormat.Alignment = StringAlignment.Far;
                                                    else
                                                        if (halign == ComponentGraphics._f354f_.Right)
                                                        stringFormat.Alignment = StringAlignment.Near;
                                                    else
                                                        stringFormat.Alignment = StringAlignment.Center;
                                                }
                                                else
                                                {
                                                    stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
                                                    if (halign == ComponentGraphics._f354f_.Left)
                                                        stringFormat.Alignment = StringAlignment.Near;
                                                    else
                                                        if (halign == ComponentGraphics._f354f_.Right)
                                                        stringFormat.Alignment = StringAlignment.Far;
                                                    else
                                                        stringFormat.Alignment = StringAlignment.Center;
                                                }

                                                // The drawn width passed is the natural width times
                                                // the row scale, and the per-character widths and
                                                // scale are handed on so DrawStringSpaced can space
                                                // each glyph.
                                                DrawStringSpaced(e, brush, fvx + x_offset, fvy + y_offset, text_length * char_scales[frow], halign, picture, font, stringFormat, char_widths[frow], char_scales[frow]);
                                            }
                                            // The row step is taken for every row, including
                                            // skipped empty cells, so rows stay on a fixed grid of
                                            // h / lines.
                                            fvy += izoom * (h / lines);
                                        }

                                        // The absolute value is added because mirroring is already
                                        // done by the transform, and adding a signed width would
                                        // double the flip.
                                        pcol_x_orig += Math.Abs(pcol_dim);
                                    }
                                }
                            }
                            finally
                            {
                                // The saved state is restored when the method created its own
                                // matrix. Otherwise the caller's matrix is put back, even if no
                                // transform was applied.
                                if (save != null)
                                    e.Restore(save);
                                else if (myMatrix != null)
                                    e.Transform = myMatrix;
                            }

                            // The cache is marked valid, with the box size and positive font
                            // height it was built for, only after the draw finishes without an
                            // exception. The size check at the top depends on these values.
                            draw_cache._f2daa_ = true;
                            draw_cache.w = w;
                            draw_cache.h = h;
                            draw_cache.height = height;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    /// <summary>
                    /// Unlike _f3644_, this draws at a point and lets StringFormat alignment place
                    /// the text relative to that point. Nothing is drawn while _f32bc_ is set, and
                    /// exceptions are swallowed.
                    /// </summary>
                    public static void DrawString(Graphics e, Brush brush, double x, double y, string font_name, double height, FTComponent.ComponentGraphics._f354f_ halign, FTComponent.ComponentGraphics._f3550_ valign, FontStyle attribs, string text)
                    {
                        if (_f32bc_)
                            return;

                        try
                        {
                            Font font = SharedResources.GetFont(e, font_name, height, attribs);
                            StringFormat stringFormat = new StringFormat();
                            if (halign == ComponentGraphics._f354f_.Left)
                                stringFormat.Alignment = StringAlignment.Near;
                            else
                                if (halign == ComponentGraphics._f354f_.Right)
                                stringFormat.Alignment = StringAlignment.Far;
                            else
                                stringFormat.Alignment = StringAlignment.Center;

                            if (valign == _f3550_.Top)
                                stringFormat.LineAlignment = StringAlignment.Near;
                            else
                                if (valign == _f3550_.Bottom)
                                stringFormat.LineAlignment = StringAlignment.Far;
                            else
                                stringFormat.LineAlignment = StringAlignment.Center;

                            e.DrawString(text, font, brush, (float)x, (float)y, stringFormat);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    # endregion

                    # region > > > Measure and Draw < < <

                    /// <summary>
                    /// Returns this primitive's text bounds anchored at point, and also sets w, h,
                    /// x1, y1 and the per-line widths in _f96c_. It returns an empty rectangle when
                    /// there are no lines or on any exception.
                    /// </summary>
                    public RectangleD _f364d_(PointD point)
                    {
                        if (_f2f81_ == null)
                            return new RectangleD();

                        // With neither a reference device nor a background image, a 1000 by 100
                        // bitmap is created once and kept in SharedResources so later calls can
                        // measure against it.
                        try
                        {
                            // If no visible printer/drawingarea is available find another way to derive the font dimensions.
                            if (SharedResources.reference_device == null && SharedResources.BackgroundImage == null)
                                SharedResources.BackgroundImage = new Bitmap(1000, 100);
                            using (Graphics ographics = SharedResources.reference_device == null ? Graphics.FromImage(SharedResources.BackgroundImage) : SharedResources.reference_device.CreateGraphics())
                            {

                                // The absolute font height is used so a negative height, which
                                // only marks a flip, measures the same as a positive one.
                                Font font = SharedResources.GetFont(ographics, font_name, Math.Abs(_f10d9_), _f242_);
                                w = 0;
                                h = 0;
                                if (font != null)
                                {
                                    StringFormat stringFormat = new StringFormat();
                                    if (_f35b3_ == ComponentGraphics._f354f_.Left)
                                        stringFormat.Alignment = StringAlignment.Near;
                                    else
                                        if (_f35b3_ == ComponentGraphics._f354f_.Right)
                                        stringFormat.Alignment = StringAlignment.Far;
                                    else
                                        stringFormat.Alignment = StringAlignment.Center;

                                    if (_f35b4_ == _f3550_.Top)
                                        stringFormat.LineAlignment = StringAlignment.Near;
                                    else
                                        if (_f35b4_ == _f3550_.Center)
                                        stringFormat.LineAlignment = StringAlignment.Center;
                                    else
                                        if (_f35b4_ == _f3550_.Bottom)
                                        stringFormat.LineAlignment = StringAlignment.Far;

                                    int lines = _f2f81_.Length;
                                    // _f96c_ is rebuilt on every call with one width per stored
                                    // line.
                                    _f96c_ = new double[lines];
                                    for (int lin = 0; lin < lines; lin++)
                                    {
                                        SizeF available_dimensions = new SizeF((float)Math.Abs(x2 - x1) * 10.0F, (float)Math.Abs(y2 - y1) * 10.0F);
                                        SizeF cdim = ographics.MeasureString(_f2f81_[lin], font);
                                        // Each line's width is its measured width scaled by
                                        // |_f35c9_|. The overall width is the widest line.
                                        _f96c_[lin] = cdim.Width * Math.Abs(_f35c9_);
                                        if (_f96c_[lin] > w)
                                            w = _f96c_[lin];
                                        h += cdim.Height;
                                        if (lin < lines - 1)
                                            h += (_f35ff_ - 1) * cdim.Height * 0.4;
                                    }

                                    // A negative _f35c9_ reverses left and right anchoring, so
                                    // Left with a negative factor anchors like Right and puts x1
                                    // at x - w. Anything not Left or Right centres the box on x.
                                    double x = point.X, y = point.Y;
                                    if ((_f35c9_ >= 0 && _f35b3_ == ComponentGraphics._f354f_.Left) || (_f35c9_ < 0 && _f35b3_ == ComponentGraphics._f354f_.Right))
                                        x1 = x;
                                    else
                                        if ((_f35c9_ >= 0 && _f35b3_ == ComponentGraphics._f354f_.Right) || (_f35c9_ < 0 && _f35b3_ == ComponentGraphics._f354f_.Left))
                                        x1 = x - w;
                                    else
                                        x1 = x - w / 2;

                                    // A negative _f10d9_ likewise swaps top and bottom anchoring.
                                    // For example, Top with a negative height puts y1 at y - h.
                                    if ((_f10d9_ >= 0 && _f35b4_ == _f3550_.Top) || (_f10d9_ < 0 && _f35b4_ == _f3550_.Bottom))
                                        y1 = y;
                                    else
                                        if ((_f10d9_ >= 0 && _f35b4_ == _f3550_.Bottom) || (_f10d9_ < 0 && _f35b4_ == _f3550_.Top))
                                        y1 = y - h;
                                    else
                                        y1 = y - h / 2;
                                }
                                // If the font could not be obtained, w and h are zero and x1 and
                                // y1 keep the values they had before the call.
                                return new RectangleD(x1, y1, w, h);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        return new RectangleD();
                    }

                    /// <summary>
                    /// Passes the arguments to the longer Draw overload, inserting a (0, 0) point,
                    /// a 1.0 before each scale and 0.0 before rotation, and returns that overload's
                    /// result.
                    /// </summary>
                    public bool Draw(System.Drawing.Graphics g, PointD ori_point, PointD ref_point, double scale_x, double scale_y, double rotation, double zoom, System.Drawing.PointF origin, FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options)
                    {
                        bool rtnbool = Draw(g, ori_point, ref_point, new PointD(0, 0), 1.0, scale_x, 1.0, scale_y, 0.0, rotation, zoom, origin, options);
                        return rtnbool;
                    }

                    # endregion

                }
            }
        }
        #endregion
    }
}
