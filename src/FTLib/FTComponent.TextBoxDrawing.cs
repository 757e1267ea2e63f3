/*
 * Renders a text box and the GraphicsLayer caching and hatching helpers it shares state with. Draw
 * either paints the text straight onto the target Graphics or, when caching is allowed, renders it
 * once into a transparent bitmap held by _fe7c_ and reuses that bitmap while matchCache accepts
 * the current zoom, scale, rotation and colour. After the text, Draw strokes an optional outline
 * (ellipse, rounded rectangle, stadium or rectangle) on the target in device coordinates,
 * axis-aligned or rotated. Export settings on SharedResources are set at the start of Draw and
 * reset at its end. GraphicsLayer holds the matching cache test and cache reset for layers, and
 * regenerates hatch lines by serialising a one-component circuit and handing it to Hatching.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Label = System.Windows.Forms.Label;
using File = System.IO.File;
using System.IO.Compression;


namespace FTLib
{
    public partial class FTComponent : FTObject, IEnumerable
    {
        public partial class ComponentGraphics
        {
            public partial class FTTextBox
            {
                /// <summary>
                /// Frame styles for a text box; Draw strokes an outline for any value other than
                /// None, and which outline it strokes is decided by IsEllipseFrame, IsStyledText
                /// and IsStadiumShape rather than by this value directly.
                /// </summary>
                public enum TextFrameStyle
                {
                    None = 0,
                    Default = 1,
                    Rect = 2,
                    Ellipse = 3,
                    _e18a_ = 4,
                    StadiumShape = 5,
                    // Readable name used by FTComponent.RealExtent (IsStyledText: the rounded-corner frame of FTComponent.GraphicsExtents).
                    StyledText = _e18a_
                }

                /// <summary>
                /// Kinds of text a box can hold; the readable names below are aliases of the
                /// numbered members, and Draw treats TerminalAssignmentDiagram, CableMap, CableList
                /// and SwitchingElementsTable as table texts.
                /// </summary>
                public enum TextType
                {
                    Normal = 0,
                    _e186_ = 1,
                    _ec8_ = 2,
                    TerminalAssignmentDiagram = 3,
                    CableMap = 4,
                    CableList = 5,
                    _e187_ = 6,
                    _e188_ = 7,
                    SwitchingElementsTable = 8,
                    FlexList = 9,
                    _e189_ = 10,
                    // Readable name used by FTComponent.RealExtent (one identifier: ObjectType._ec8_ is the parts list object too).
                    PartsList = _ec8_,
                    // The other readable names of FTComponent.RealExtent, by the order of its IsX properties
                    // (DialogElement, PartsList, TerminalAssignmentDiagram, FlexList, FlexListEmptyLine, CableMap,
                    // CableList, ConnectionList, SwitchingElement, SwitchingElementsTable) against this enum's order.
                    DialogElement = _e186_,
                    ConnectionList = _e187_,
                    SwitchingElement = _e188_,
                    FlexListEmptyLine = _e189_
                }

                public enum _f35b5_
                {
                    _f65d_ = 0,
                    _e18b_ = 1,
                    _e18c_ = 2,
                    _e18d_ = 3,
                    _e18e_ = 4,
                    _e18f_ = 5,
                    _e190_ = 6,
                    Dimension = 7,
                    _e160_ = 8
                }

                public struct _s2b_
                {
                    public bool _f2daa_;
                    public SizeF _f13db_;
                    public double[][] _f359b_;
                    public double[] scale;
                    public double w;
                    public double h;
                    public double height;
                    public Bitmap _f359c_;
                }

                /// <summary>
                /// ori_point and box_size are in model units and become device pixels through value
                /// * zoom + offset; scale_x and scale_y stretch the box about its centre; a
                /// Transparent override_color means the box's own colour is used; a negative
                /// line_width means the standard line width; use_cache allows the bitmap cache in
                /// _fe7c_.
                /// </summary>
                public void Draw(System.Drawing.Graphics g, PointD ori_point, SizeD box_size,
                    double scale_x, double scale_y, double rotation, double zoom, PointF offset,
                    Color override_color, double line_width, bool use_cache)
                {
                    // With no text lines nothing is drawn, not even the frame, and the export
                    // settings set further down are never touched.
                    if (lines == null || lines.Length < 1)
                        return;

                    Pen pen = SharedResources.BlackPen;
                    SolidBrush brush = SharedResources.BlackBrush;
                    double left = ori_point.X;
                    double top = ori_point.Y;
                    double right = ori_point.X + box_size.Width;
                    double bottom = ori_point.Y + box_size.Height;

                    // Local copy of the font height, so that scaling below changes only this
                    // call's value and not the field.
                    double height = this.height;

                    // Text is painted directly when caching is off or when both DPI values are at
                    // least 200, so a high-resolution target is never served from a bitmap built
                    // at screen resolution.
                    bool direct_draw = !use_cache || (g.DpiX >= 200 && g.DpiY >= 200);

                    // Large boxes skip the cache to avoid huge bitmaps; for example, a 400 by 300
                    // box at zoom 1 gives 120000, which is over the limit, so it is drawn
                    // directly.
                    if (!direct_draw && box_size.Width * box_size.Height  * zoom > 100000)
                        direct_draw = true;

                    // A page index is handed to the PDF export only when a PDF document is open,
                    // _f35b1_ is not negative and it differs from the document's current page
                    // count.
                    if (_f35b1_ >= 0 && SharedResources.PdfDocument != null && _f35b1_ != SharedResources.PdfDocument.PageCount)
                        SharedResources.ExportPageIndex = _f35b1_;
                    
                    if (_f35b0_ != null && SharedResources.PdfDocument != null)
                        SharedResources.ExportFileName = _f35b0_;

                    // The text is rebuilt when drawing directly or when matchCache rejects the
                    // current zoom, scales, rotation and colour; otherwise this whole block is
                    // skipped and only the cached bitmap is drawn further down.
                    if (direct_draw || !matchCache(zoom, scale_x, scale_y, rotation, color))
                    {
                        // The stale cached image is cleared before a new one is rendered, so the
                        // cache never holds images built with two different parameter sets.
                        if (_fe7c_ != null)
                        {
                            _fe7c_.Clear(true);
                        }

                        // The truncation to int means a scale only counts as 100 once it is
                        // multiplied by PrecisionFactor, so tiny deviations do not trigger rescaling. The
                        // box is scaled about its centre; for example, left 10, right 30 and scale
                        // 2 become -0 and 40.
                        if ((int)(scale_x * PrecisionFactor) != 100)
                        {
                            double center_x = (left + right) / 2.0;
                            left = center_x - (center_x - left) * scale_x;
                            right = center_x - (center_x - right) * scale_x;
                        }

                        if ((int)(scale_y * PrecisionFactor) != 100)
                        {
                            double center_y = (top + bottom) / 2.0;
                            top = center_y - (center_y - top) * scale_y;
                            bottom = center_y - (center_y - bottom) * scale_y;
                            // The font height follows the vertical scale only; a horizontal
                            // stretch widens the box but keeps the glyph size.
                            height *= scale_y;
                        }

                        // A Transparent override colour means "no override", so the text keeps the
                        // box's own colour.
                        SolidBrush brush2 = SharedResources.GetBrush(FTCompare.ColorEqual(override_color, Color.Transparent) ? color : override_color);

                        double box_width = right - left;
                        double box_height = bottom - top;

                        // Unrotated sizes; with a rotation they are replaced below by the bounding
                        // box of the turned corners, and the bitmap and centring maths use these
                        // values.
                        double width = Math.Abs(box_width);
                        double height2 = Math.Abs(box_height);

                        bool flip_x = false;
                        bool flip_y = false;
                        GraphicsState state = null;
                        Matrix matrix = null;

                        // A transform matrix is only built when there is a rotation or a negative
                        // box size; its four corner points give the axis-aligned bounding width
                        // and height.
                        if (FTCompare.IsEqual(rotation, 0) == false || box_width < 0 || box_height < 0)
                        {
                            matrix = new Matrix();

                            PointD[] points = RotateRectangle(new RectangleD(left, top, box_width, box_height), rotation);

                            double min_x = Math.Min(Math.Min(points[0].X, points[1].X),
                                Math.Min(points[2].X, points[3].X));
                            double max_x = Math.Max(Math.Max(points[0].X, points[1].X),
                                Math.Max(points[2].X, points[3].X));
                            width = Math.Abs(max_x - min_x);

                            double min_y = Math.Min(Math.Min(points[0].Y, points[1].Y),
                                Math.Min(points[2].Y, points[3].Y));
                            double max_y = Math.Max(Math.Max(points[0].Y, points[1].Y),
                                Math.Max(points[2].Y, points[3].Y));
                            height2 = Math.Abs(max_y - min_y);
                        }
                        else
                        {
                            if (box_width < 0)
                            {
                                box_width = -box_width;
                                left = right;
                                flip_x = true;
                            }

                            if (box_height < 0)
                            {
                                box_height = -box_height;
                                top = bottom;
                                height = -height;
                                flip_y = true;
                            }
                        }

                        double x_frame_size = 0;
                        double y_frame_size = 0;

                        // Parts lists pass their leading values as horizontal and vertical padding
                        // to the text primitive; every other text passes zero.
                        bool is_list = IsPartsList;

                        if (is_list)
                        {
                            x_frame_size = PartsListSettings.leading_below;
                            y_frame_size = PartsListSettings.leading_above;
                        }

                        // Table texts are kept out of both text-drawing paths below and out of the
                        // frame drawing as well.
                        bool table_text = text_type == TextType.TerminalAssignmentDiagram ||
                            text_type == TextType.CableMap ||
                            text_type == TextType.CableList ||
                            text_type == TextType.SwitchingElementsTable;

                        if (table_text)
                        {

                        }
                        else if (direct_draw)
                        {
                            // In direct drawing the matrix is built in device coordinates, so the
                            // pivot is the box centre already multiplied by zoom and shifted by
                            // offset.
                            if (matrix != null)
                            {
                                // GDI+ treats positive angles as clockwise on a y-down surface, so
                                // the angle is negated before rotating; the scroll offset is
                                // appended after the rotation so it moves the already-rotated
                                // text.
                                if (!FTCompare.IsEqual(rotation, 0))
                                    matrix.RotateAt((float)-rotation, new PointF(
                                        (float)((left + box_width / 2.0) * zoom + offset.X),
                                        (float)((top + box_height / 2.0) * zoom + offset.Y)),
                                        MatrixOrder.Append);

                                matrix.Translate(
                                    (float)(-SharedResources.ScrollOffset.X),
                                    (float)(-SharedResources.ScrollOffset.Y),
                                    MatrixOrder.Append);

                                // The state is saved before the transform is replaced, so that the
                                // Restore after the text puts the caller's transform back.
                                state = g.Save();
                                g.Transform = matrix;
                            }

                            // text_x is the horizontal anchor measured from the bounding box's
                            // left edge; for an unrotated box with left 10 and width 100, the
                            // drawn x becomes 60 for centred text, 10 for Left and 110 for Right,
                            // since left + box_width/2 - width/2 is the bounding box's left edge.
                            double text_x = width / 2.0;
                            double text_y = height2 / 2.0 - box_height / 2.0;

                            if (halign == _f354f_.Left)
                                text_x = width / 2.0 - box_width / 2.0;
                            else if (halign == _f354f_.Right)
                                text_x = box_width + (width / 2.0 - box_width / 2.0);

                            // RTF boxes keep their content in lines[0] and render it through an
                            // FTPreviewer.
                            if (IsRtf)
                            {
                                // The previewer is created once with the box size at that moment
                                // and then reused on every later draw; a border flag is set when
                                // the RTF holds the \brdrs\cellx control words of a bordered table
                                // cell.
                                if (_f35af_ == null)
                                {
                                    bool has_borders = lines[0].Contains(@"\brdrs\cellx");
                                    _f35af_ = new FTPreviewer((int)box_width, (int)box_height, has_borders);
                                    _f35af_.renderString(lines[0]);
                                }

                                // The previewer's zoom and print call depend on the target DPI;
                                // above 299 DPI the zoom is rescaled to a 96 DPI base, so zoom 2
                                // at 600 DPI becomes 0.32.
                                if (g.DpiY < 96)
                                {
                                    _f35af_.zoom(zoom, false);
                                    _f35af_.print(g,
                                        (int)((left + box_width / 2.0 - width / 2.0 + text_x) * zoom + offset.X),
                                        (int)((top + box_height / 2.0 - height2 / 2.0 + text_y) * zoom + offset.Y),
                                        false,true);
                                }
                                else if (g.DpiY > 299)
                                {
                                    _f35af_.zoom(zoom * 96.0 / g.DpiY, true);
                                    _f35af_.print(g,
                                        (int)((left + box_width / 2.0 - width / 2.0 + text_x) * zoom + offset.X),
                                        (int)((top + box_height / 2.0 - height2 / 2.0 + text_y) * zoom + offset.Y),
                                        false,false);
                                }
                                else
                                {
                                    _f35af_.zoom(zoom, false);
                                    _f35af_.print(g,
                                        (int)((left + box_width / 2.0 - width / 2.0 + text_x) * zoom + offset.X),
                                        (int)((top + box_height / 2.0 - height2 / 2.0 + text_y) * zoom + offset.Y),
                                        false, false);
                                }
                            }
                            else
                            {
                                // With ellipsis set, wrapping is forced on and one column as wide
                                // as the box is passed; otherwise wrapping and column indices come
                                // from the parts-list settings and are off for other texts. Parts
                                // lists also get a frame colour (the override if set) and a header
                                // background.
                                if (ellipsis)
                                    GraphicsLayer.GraphicPrimitive._f3644_(g, matrix, brush2,
                                        (left + box_width / 2.0 - width / 2.0 + text_x) * zoom + offset.X,
                                        (top + box_height / 2.0 - height2 / 2.0 + text_y) * zoom + offset.Y,
                                        box_width * zoom, box_height * zoom, font_name, height * zoom,
                                        halign, valign, font_style, lines, ref _f35c3_, false, true, WordWrap,
                                        x_frame_size, y_frame_size,
                                        IsPartsList ? FTCompare.ColorEqual(override_color, Color.Transparent) ? PartsListSettings.frame_color : override_color : Color.Transparent,
                                        IsPartsList ? PartsListSettings.header_bg_color : Color.Transparent,
                                        line_width,
                                        new int[]{ (int)(box_width * zoom) });
                                else
                                    GraphicsLayer.GraphicPrimitive._f3644_(g, matrix, brush2,
                                        (left + box_width / 2.0 - width / 2.0 + text_x) * zoom + offset.X,
                                        (top + box_height / 2.0 - height2 / 2.0 + text_y) * zoom + offset.Y,
                                        box_width * zoom, box_height * zoom, font_name, height * zoom,
                                        halign, valign, font_style, lines, ref _f35c3_, false, IsPartsList ? PartsListSettings.wrap_text: false, WordWrap,
                                        x_frame_size, y_frame_size,
                                        IsPartsList ? FTCompare.ColorEqual(override_color, Color.Transparent) ? PartsListSettings.frame_color : override_color : Color.Transparent,
                                        IsPartsList ? PartsListSettings.header_bg_color : Color.Transparent,
                                        line_width,
                                        IsPartsList ? PartsListSettings.column_indices : null);
                            }

                            // Restores the transform saved above; state is only non-null when a
                            // matrix was applied.
                            if (state != null)
                                g.Restore(state);
                        }
                        else
                        {
                            // Cached path: the render context is cleared first so primitives drawn
                            // while filling the bitmap are not collected into it.
                            SharedResources.RenderContext = null;
                            // The bitmap covers the bounding box in pixels, with one extra pixel
                            // on each axis to cover the truncation to int; a width of 50.6 at zoom
                            // 2 gives 101 + 1 = 102 pixels.
                            Bitmap bitmap = new Bitmap((int)(width * zoom) + 1, (int)(height2 * zoom) + 1);

                            using (Graphics g2 = Graphics.FromImage(bitmap))
                            {
                                // The bitmap starts fully transparent, so only the text pixels
                                // (and any background fill) cover what lies below when it is
                                // composited.
                                g2.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                                g2.Clear(Color.Transparent);

                                if (matrix != null)
                                {
                                    // Inside the bitmap the pivot is the bitmap's own centre with
                                    // no offset, because the bitmap is placed at its device
                                    // position only later.
                                    matrix.RotateAt((float)-rotation, new PointF(
                                        (float)(width / 2.0 * zoom),
                                        (float)(height2 / 2.0 * zoom)),
                                        MatrixOrder.Append);
                                    state = g2.Save();
                                    g2.Transform = matrix;
                                }

                                // Same anchor rule as the direct path, but in bitmap-local
                                // coordinates, without left, top and offset.
                                double text_x = width / 2.0;
                                double text_y = height2 / 2.0 - box_height / 2.0;

                                if (halign == _f354f_.Left)
                                    text_x = width / 2.0 - box_width / 2.0;
                                else if (halign == _f354f_.Right)
                                    text_x = box_width + (width / 2.0 - box_width / 2.0);

                                // With _f35b2_ set the box background is painted: the box's own
                                // back colour if it has one, else the overlay colour when
                                // OptionFlag1 is set. Under rotation FillRectangle goes through
                                // the rotated transform and fills only the turned box; without
                                // rotation Clear fills the whole bitmap, which then matches the
                                // box.
                                if (_f35b2_)
                                {
                                    if (!FTCompare.IsEqual(rotation, 0))
                                    {
                                        if (!FTCompare.ColorEqual(backColor, Color.Transparent))
                                            g2.FillRectangle(SharedResources.GetBrush(backColor),
                                                (int)((width / 2.0 - box_width / 2.0) * zoom),
                                                (int)((height2 / 2.0 - box_height / 2.0) * zoom),
                                                (int)(box_width * zoom), (int)(box_height * zoom));
                                        else if (_f35b2_ && SharedResources.OptionFlag1)
                                            g2.FillRectangle(SharedResources.GetBrush(SharedResources.OverlayColor),
                                                (int)((width / 2.0 - box_width / 2.0) * zoom),
                                                (int)((height2 / 2.0 - box_height / 2.0) * zoom),
                                                (int)(box_width * zoom), (int)(box_height * zoom));
                                    }
                                    else if (!FTCompare.ColorEqual(backColor, Color.Transparent))
                                        g2.Clear(backColor);
                                    else if (_f35b2_ && SharedResources.OptionFlag1)
                                        g2.Clear(SharedResources.OverlayColor);
                                }

                                if (IsRtf)
                                {
                                    // Same lazy creation of the previewer as in the direct path;
                                    // the two paths share the same _f35af_ instance.
                                    if (_f35af_ == null)
                                    {
                                        bool has_borders = lines[0].Contains(@"\brdrs\cellx");
                                        _f35af_ = new FTPreviewer((int)box_width, (int)box_height, has_borders);
                                        _f35af_.renderString(lines[0]);
                                    }

                                    _f35af_.zoom(zoom, false);

                                    // The rendered RTF image is kept in cachedPrintImage and
                                    // reused; it is only built once, at the target's DPI, with
                                    // white made transparent so it does not hide the background.
                                    if (_f35af_.cachedPrintImage != null)
                                    {
                                        g2.DrawImage(_f35af_.cachedPrintImage, (int)(text_x * zoom), (int)(text_y * zoom));
                                    }
                                    else
                                    {
                                        Bitmap rtf_bitmap = _f35af_.getBitmap(g.DpiX, g.DpiY);
                                        rtf_bitmap.MakeTransparent(Color.White);
                                        g2.DrawImage(rtf_bitmap, (int)(text_x * zoom), (int)(text_y * zoom));
                                        _f35af_.cachedPrintImage = rtf_bitmap;
                                    }
                                }
                                else
                                {
                                    if (ellipsis)
                                    {
                                        Color col_trans = Color.Transparent;

                                        // Same text primitive call as in the direct path, but in
                                        // bitmap-local coordinates.
                                        GraphicsLayer.GraphicPrimitive._f3644_(g2, matrix, brush2,
                                             text_x * zoom,
                                             text_y * zoom,
                                             box_width * zoom, box_height * zoom, font_name, height * zoom,
                                             halign, valign, font_style, lines, ref _f35c3_, false, true, WordWrap,
                                             x_frame_size, y_frame_size,
                                             IsPartsList ? PartsListSettings.frame_color : col_trans,
                                             IsPartsList ? FTCompare.ColorEqual(override_color, Color.Transparent) ? PartsListSettings.frame_color : override_color : Color.Transparent,
                                             line_width,
                                             new int[] { (int)(box_width * zoom) });
                                    }
                                    else
                                    {
                                        Color col_trans = Color.Transparent;
                                        GraphicsLayer.GraphicPrimitive._f3644_(g2, matrix, brush2,
                                             text_x * zoom,
                                             text_y * zoom,
                                             box_width * zoom, box_height * zoom, font_name, height * zoom,
                                             halign, valign, font_style, lines, ref _f35c3_, false, IsPartsList ? PartsListSettings.wrap_text : false, WordWrap,
                                             x_frame_size, y_frame_size,
                                             IsPartsList ? FTCompare.ColorEqual(override_color, Color.Transparent) ? PartsListSettings.frame_color : override_color : Color.Transparent,
                                             IsPartsList ? PartsListSettings.header_bg_color : col_trans,
                                             line_width,
                                             IsPartsList ? PartsListSettings.column_indices : null);
                                    }
                                }

                                if (state != null)
                                    g2.Restore(state);

                                if (flip_x)
                                    bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);

                                if (flip_y)
                                    bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

                                // With a cache object the bitmap is stored at its device position
                                // together with the parameters it was built with; l_trans_y,
                                // l_trans_x and l_text_scale hold rotation, scale_x and scale_y,
                                // the same slots GraphicsLayer._f35a0_ compares against parent
                                // rotation and parent scales.
                                if (_fe7c_ != null)
                                {
                                    _fe7c_.AddImage(bitmap,
                                        (int)((left + box_width / 2.0 - width / 2.0) * zoom + offset.X),
                                        (int)((top + box_height / 2.0 - height2 / 2.0) * zoom + offset.Y));
                                    _fe7c_.zoom = zoom;
                                    _fe7c_.color = color;
                                    _fe7c_.l_trans_y = rotation;
                                    _fe7c_.l_trans_x = scale_x;
                                    _fe7c_.l_text_scale = scale_y;
                                    // The origin's device position is kept with the cached image.
                                    _fe7c_.reference_x = (int)(ori_point.X * zoom + offset.X);
                                    _fe7c_.reference_y = (int)(ori_point.Y * zoom + offset.Y);
                                }
                                else
                                {
                                    // Without a cache the bitmap is drawn at once; its resolution
                                    // is set to the target's DPI because DrawImage at a point
                                    // sizes the image by its physical size, and a DPI mismatch
                                    // would stretch it.
                                    bitmap.SetResolution(g.DpiX, g.DpiY);
                                    g.DrawImage(bitmap,
                                        (int)((left + box_width / 2.0 - width / 2.0) * zoom + offset.X),
                                        (int)((top + box_height / 2.0 - height2 / 2.0) * zoom + offset.Y));
                                }
                            }
                        }

                        // A frame is drawn for non-table texts whose frame style is not None, or
                        // for parts lists with a visible frame colour; it goes onto the target
                        // itself, not into the cached bitmap.
                        if (!table_text && (FrameStyle != TextFrameStyle.None || (IsPartsList && !FTCompare.ColorEqual(PartsListSettings.frame_color, Color.Transparent))))
                        {
                            // Any exception while drawing the frame is swallowed, so the final
                            // cache draw and the export reset below still run.
                            try
                            {
                                // A negative line width selects the standard width; the result is
                                // in device pixels, so a width of 0.25 at zoom 4 gives a 1 pixel
                                // pen.
                                double pen_width = (line_width < 0 ? SharedResources.StandardLineWidth : line_width) * zoom;

                                // Parts lists stroke their frame in the parts-list frame colour
                                // and other texts in the box colour, unless an override colour is
                                // given.
                                Pen myPen = IsPartsList ?
                                    SharedResources.GetPen(zoom, FTCompare.ColorEqual(override_color, Color.Transparent) ? PartsListSettings.frame_color : override_color, pen_width, LineStyle.STY_STDLINE) :
                                    SharedResources.GetPen(zoom, FTCompare.ColorEqual(override_color, Color.Transparent) ? color : override_color, pen_width, LineStyle.STY_STDLINE);

                                // In cached mode the render context points at the cache only when
                                // OptionFlag7 is set, and is cleared otherwise; the final step of
                                // Draw then draws whichever one is set.
                                if (!direct_draw)
                                {
                                    SharedResources.RenderContext = SharedResources.OptionFlag7 ? _fe7c_ : null;
                                }

                                // The frame is worked out again from the unmodified origin and
                                // size, scaled about the box centre and mapped to device pixels;
                                // origin 10, width 20 and scale 2 give a 40-unit frame starting at
                                // 0.
                                double frame_width = box_size.Width * scale_x;
                                double frame_height = box_size.Height * scale_y;
                                RectangleD frame = new RectangleD(
                                    ((ori_point.X + box_size.Width / 2.0 - frame_width / 2.0) * zoom + offset.X),
                                    ((ori_point.Y + box_size.Height / 2.0 - frame_height / 2.0) * zoom + offset.Y),
                                    frame_width * zoom, frame_height * zoom);
                                // Orientation picks the stadium outline: a wide box gets
                                // semicircular ends left and right, while a tall box falls into
                                // the rounded-rectangle branch, whose radius of half the shorter
                                // side gives semicircular ends at top and bottom.
                                bool landscape = Math.Abs(frame.Width) >= Math.Abs(frame.Height);

                                if (IsEllipseFrame)
                                {
                                    PointD[] ellipse_points;
                                    // Only a rotation that is a multiple of 360 or exactly 180
                                    // uses the axis-aligned shapes, since an ellipse turned by 180
                                    // degrees is unchanged; any other angle is drawn as a polyline
                                    // of points from GetEllipsePoints.
                                    if (FTCompare.IsEqual((rotation % 360), 0) || FTCompare.IsEqual(rotation, 180))
                                    {
                                        GraphicsLayer.GraphicPrimitive.DrawEllipse(g, myPen, frame.X, frame.Y, frame.Width, frame.Height);
                                    }
                                    else
                                    {
                                        ellipse_points = GeometryMath.GetEllipsePoints(zoom, frame, scale_x, scale_y, rotation);
                                        GraphicsLayer.GraphicPrimitive.DrawLines(g, myPen, ellipse_points);
                                    }
                                }
                                else if (IsStyledText || (IsStadiumShape && !landscape))
                                {
                                    RectangleD rect = frame;
                                    rect.CorrectSize();

                                    double radius;

                                    PointD[] corners;

                                    // Corner radius is half the shorter side, capped at 8 pixels
                                    // per zoom step for styled text; a 100 by 30 frame at zoom 1
                                    // gives min(15, 8) = 8.
                                    radius = Math.Min(rect.Width / 2, rect.Height / 2);
                                    if (IsStyledText)
                                        radius = Math.Min(radius, 8 * zoom);

                                    if (FTCompare.IsEqual((rotation % 360), 0) || FTCompare.IsEqual(rotation, 180))
                                    {
                                        // Four quarter arcs in GDI+ angles, measured clockwise
                                        // from the x axis (top-left starting at 180, bottom-left
                                        // at 90, top-right at 270, bottom-right at 0), joined by
                                        // four straight edges that start and end one radius in
                                        // from each corner.
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, rect.X, rect.Y, 2 * radius, 2 * radius, 180, 90);
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, rect.X, rect.Bottom - 2 * radius, 2 * radius, 2 * radius, 90, 90);
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, rect.Right - 2 * radius, rect.Y, 2 * radius, 2 * radius, 270, 90);
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, rect.Right - 2 * radius, rect.Bottom - 2 * radius, 2 * radius, 2 * radius, 0, 90);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, rect.X + radius, rect.Y, rect.Right - radius, rect.Y);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, rect.X + radius, rect.Bottom, rect.Right - radius, rect.Bottom);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, rect.X, rect.Y + radius, rect.X, rect.Bottom - radius);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, rect.Right, rect.Y + radius, rect.Right, rect.Bottom - radius);
                                    }
                                    else
                                    {
                                        // For other angles the points are used by index: 0 to 3
                                        // are arc centres, each turned into a bounding square by
                                        // subtracting the radius, and 4 to 11 are the endpoints of
                                        // the four edges. The arc start angles are reduced by the
                                        // rotation.
                                        corners = GeometryMath.GetBevelRectPoints(frame, rect, radius, rotation);

                                        double corner1_x = corners[0].X;
                                        double corner1_y = corners[0].Y;
                                        double corner2_x = corners[1].X;
                                        double corner2_y = corners[1].Y;
                                        double corner3_x = corners[2].X;
                                        double corner3_y = corners[2].Y;
                                        double corner4_x = corners[3].X;
                                        double corner4_y = corners[3].Y;

                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, corner1_x - radius, corner1_y - radius, 2 * radius, 2 * radius, 180 - rotation, 90);
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, corner2_x - radius, corner2_y - radius, 2 * radius, 2 * radius, 90 - rotation, 90);
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, corner3_x - radius, corner3_y - radius, 2 * radius, 2 * radius, 270 - rotation, 90);
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, corner4_x - radius, corner4_y - radius, 2 * radius, 2 * radius, 0 - rotation, 90);

                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, corners[4].X, corners[4].Y, corners[5].X, corners[5].Y);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, corners[6].X, corners[6].Y, corners[7].X, corners[7].Y);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, corners[8].X, corners[8].Y, corners[9].X, corners[9].Y);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, corners[10].X, corners[10].Y, corners[11].X, corners[11].Y);
                                    }
                                }
                                else if (IsStadiumShape && landscape)
                                {
                                    RectangleD rect = frame;
                                    rect.CorrectSize();
                                    // The landscape stadium's radius is half the height, so each
                                    // end is one half-circle sweeping 180 degrees, the left one
                                    // from 90 and the right one from 270.
                                    double radius = rect.Height / 2;

                                    if (FTCompare.IsEqual((rotation % 360), 0) || FTCompare.IsEqual(rotation, 180))
                                    {
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, rect.X, rect.Y, rect.Height, rect.Height, 90, 180);
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, rect.Right - 2 * radius, rect.Y, rect.Height, rect.Height, 270, 180);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, rect.X + radius, rect.Y, rect.Right - radius, rect.Y);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, rect.X + radius, rect.Bottom, rect.Right - radius, rect.Bottom);
                                    }
                                    else
                                    {
                                        // Points 0 and 1 are the two arc centres and 2 to 5 are
                                        // the endpoints of the top and bottom edges, for the
                                        // rotated stadium.
                                        PointD[] corners = GeometryMath.GetSlantedRectPoints(frame, rect, radius, rotation);

                                        double arc1_x = corners[0].X;
                                        double arc1_y = corners[0].Y;
                                        double arc2_x = corners[1].X;
                                        double arc2_y = corners[1].Y;

                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, arc1_x - radius, arc1_y - radius, 2 * radius, 2 * radius, 90 - rotation, 180);
                                        GraphicsLayer.GraphicPrimitive.DrawArc(g, myPen, arc2_x - radius, arc2_y - radius, 2 * radius, 2 * radius, 270 - rotation, 180);

                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, corners[2].X, corners[2].Y, corners[3].X, corners[3].Y);
                                        GraphicsLayer.GraphicPrimitive.DrawLine(g, myPen, corners[4].X, corners[4].Y, corners[5].X, corners[5].Y);
                                    }
                                }
                                else
                                {
                                    if (FTCompare.IsEqual((rotation % 360), 0) || FTCompare.IsEqual(rotation, 180))
                                    {
                                        GraphicsLayer.GraphicPrimitive.DrawRectangle(g, myPen, frame);
                                    }
                                    else
                                    {
                                        // For a rotated plain rectangle the four turned corners
                                        // are joined, and the first point is repeated so the
                                        // outline closes.
                                        PointD[] corners = RotateRectangle(frame, rotation);
                                        PointF[] outline = new PointF[] {
                                            corners[0].ToPointF(), corners[1].ToPointF(),
                                            corners[2].ToPointF(), corners[3].ToPointF(),
                                            corners[0].ToPointF() };
                                        GraphicsLayer.GraphicPrimitive.DrawLines(g, myPen, outline);
                                    }
                                }

                                // The render context is only cleared here outside PDF and SVG
                                // export; during export it stays set so the step below can still
                                // draw and clear it.
                                if (SharedResources.PdfDocument == null && SharedResources.SVG == null)
                                {
                                    SharedResources.RenderContext = null;
                                }
                            }
                            catch
                            { }
                        }
                    }

                    // Last step: a cached text draws its stored bitmap at the origin's device
                    // position, otherwise any collected render context is drawn at 0,0 and then
                    // emptied.
                    if (!direct_draw && _fe7c_ != null)
                    {
                        _fe7c_.Draw(g, (int)(ori_point.X * zoom + offset.X), (int)(ori_point.Y * zoom + offset.Y));
                    }
                    else if (SharedResources.RenderContext != null)
                    {
                        SharedResources.RenderContext.Draw(g, 0, 0);
                        SharedResources.RenderContext.Clear();
                    }

                    // Export page and file name are reset after every box, so each box must set
                    // them again through _f35b1_ and _f35b0_.
                    SharedResources.ExportPageIndex = 0;
                    SharedResources.ExportFileName = null;
                }

            }

            public partial class GraphicsLayer
            {
                public string name;

                private RectangleD extent;

                public override string ToString()
                {
                    // A layer without a name shows as "?".
                    return name != null ? name : "?";
                }

                /// <summary>
                /// Assigning the connector array also points each non-null connector's layer back
                /// at this layer, so connectors set through this property always know their owner.
                /// </summary>
                public FTConnector[] _f36d1_
                {
                    get { return _f36d0_; }
                    set
                    {
                        _f36d0_ = value;
                        if (_f36d0_ != null)
                            foreach (FTConnector con in _f36d0_)
                                if (con != null)
                                    con.layer = this;
                    }
                }

                /// <summary>
                /// Returns true when the given connector is in this layer's connector array, and
                /// false when there is no array.
                /// </summary>
                public bool _f36d2_(FTConnector con)
                {
                    if (_f36d0_ != null)
                        foreach (FTConnector layer_con in _f36d1_)
                            if (layer_con == con)
                                return true;

                    return false;
                }

                /// <summary>
                /// The layer's cached image is only valid when OptionFlag7 is on and the stored
                /// zoom, the layer's own scales and rotation, and the parent scales and rotation
                /// all match within FTCompare tolerance; the parent values sit in the l_trans_x,
                /// l_text_scale and l_trans_y slots.
                /// </summary>
                public bool _f35a0_(double zoom, double parent_scale_x, double parent_scale_y, double parent_rotation)
                {
                    return _fe7c_ != null && SharedResources.OptionFlag7 &&
                        FTCompare.IsEqual(_fe7c_.zoom, zoom) &&
                        FTCompare.IsEqual(_fe7c_.l_scale_x, _f247_) &&
                        FTCompare.IsEqual(_fe7c_.l_scale_y, _f248_) &&
                        FTCompare.IsEqual(_fe7c_.l_trans_x, parent_scale_x) &&
                        FTCompare.IsEqual(_fe7c_.l_text_scale, parent_scale_y) &&
                        FTCompare.IsEqual(_fe7c_.l_rot, rotation) &&
                        FTCompare.IsEqual(_fe7c_.l_trans_y, parent_rotation);
                }

                /// <summary>
                /// Invalidates the layer: it empties the cached image and resets _f36d6_, so the
                /// next draw starts afresh.
                /// </summary>
                public void _f359f_()
                {
                    if (_fe7c_ != null)
                    {
                        _fe7c_.Clear(true);
                    }

                    _f36d6_ = false;
                }

                /// <summary>
                /// Rebuilds the hatch lines. Old ones are removed first, so a layer whose Hatching
                /// is null ends up with none; after any rebuild the cache is invalidated, because
                /// the cached image would still show the old hatching.
                /// </summary>
                public void _f36db_(double sx, double sy, double r, double unit_scale, bool fill_pie)
                {
                    RemoveHatchLines();

                    if (Hatching != null)
                    {
                        Hatching hatching = new Hatching();

                        // The hatch generator takes serialised circuit XML, so a clone of this
                        // layer is wrapped in a throwaway circuit holding one component.
                        FTCircuit circuit = new FTCircuit(null);
                        circuit.Components = new FTCircuit.ComponentList<FTComponent>();

                        FTComponent comp = new FTComponent(ObjectType.Component);
                        comp.GraphProps.Layers = new GraphicsLayer[1];
                        comp.GraphProps.Layers[0] = Clone(true, false);

                        // The component only takes the given scale and rotation when the
                        // hatching's flags ask for them; otherwise the hatch area is computed from
                        // the unscaled, unrotated layer.
                        if (Hatching._f1213_)
                        {
                            comp.GraphProps.scale_x = sx;
                            comp.GraphProps.scale_y = sy;
                        }

                        if (Hatching._f1214_)
                        {
                            comp.GraphProps.rotation = r;
                        }

                        circuit.Components.Add(comp);

                        ArrayList list = new ArrayList(1);
                        list.Add(circuit);

                        XMLInOut xml = new XMLInOut(null);
                        string str = xml.mk_output_buffer(list, true);

                        // The spacing is multiplied by 4 and by unit_scale, so a spacing of 2.5
                        // with unit_scale 1 gives 10. The second set of lines is only made when
                        // _f35f0_ is set, and uses its own angle and spacing.
                        LineSegmentD[] lines1 = hatching.CreateHatching(str, Hatching.angle, Hatching.spacing * 4 * unit_scale, fill_pie);
                        LineSegmentD[] lines2 = Hatching._f35f0_ ? hatching.CreateHatching(str, Hatching._f35ec_, Hatching._f35eb_ * 4 * unit_scale, fill_pie) : null;

                        int hatching_count = lines1.Length;

                        if (lines2 != null)
                        {
                            hatching_count += lines2.Length;
                        }

                        // One primitive per hatch segment: the first set fills indices 0 to
                        // lines1.Length - 1, and the optional second set follows straight after
                        // it.
                        GraphicPrimitive[] hatch_lines = new GraphicPrimitive[hatching_count];


                        for ( int i =0; i < lines1.Length; i++)
                        {
                            hatch_lines[i] = new GraphicPrimitive();
                            // Lines of the first set take the main thickness, colour and style,
                            // with no end caps.
                            hatch_lines[i].AddLine(lines1[i].p1.X, lines1[i].p1.Y, lines1[i].p2.X, lines1[i].p2.Y,
                                Hatching.thickness, Hatching.col, Hatching.style, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE, true);
                        }

                        if (lines2 != null)
                        {
                            for (int i = 0; i < lines2.Length; i++)
                            {
                                hatch_lines[i + lines1.Length] = new GraphicPrimitive();
                                // Lines of the second set take their own thickness, colour and
                                // style fields.
                                hatch_lines[i + lines1.Length].AddLine(lines2[i].p1.X, lines2[i].p1.Y, lines2[i].p2.X, lines2[i].p2.Y,
                                Hatching._f35ef_, Hatching._f35ed_, Hatching._f35ee_, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE, true);
                            }
                        }

                        // The new primitives are handed to the layer in one call, after both sets
                        // are complete.
                        _f36f8_(hatch_lines);
                    }

                    _f359f_();
                }
            }
        }
    }
}
