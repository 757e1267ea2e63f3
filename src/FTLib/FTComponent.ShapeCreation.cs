/*
 * Configures a GraphicPrimitive struct in place as one kind of shape: polyline, rectangle, image
 * rectangle, circle, ellipse, arc, elliptic arc, text or marker. Every setter returns true. Each
 * setter writes only the fields its kind uses, so other fields keep whatever the struct held
 * before. The setters normalize geometry so stored sizes and radii are nonnegative, and they turn
 * ellipses and elliptic arcs with equal radii into circles and arcs. Convenience overloads turn
 * corner pairs or rectangles into an origin plus a size and forward to the full setter. The static
 * cap drawer builds an arrowhead or blind-plug shape in local coordinates, passes it through three
 * rotate-and-scale stages, moves it onto the line end and draws it through GDI+ or the shared
 * render context.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace FTLib
{
    public partial class FTComponent : FTObject, IEnumerable
    {
        public partial class ComponentGraphics
        {
            public partial class GraphicsLayer
            {
                public partial struct GraphicPrimitive
                {
                    /// <summary>
                    /// Sets the struct up as a polyline from parallel coordinate arrays, with end
                    /// caps for the first and last points.
                    /// </summary>
                    public bool _f3605_(double[] x, double[] y, double line_width, Color fg_color,
                        Color fill_color, LineStyle line_style, LineEndCap start, LineEndCap end)
                    {
                        type = ShapeType.Polyline;
                        int num = x.Length;
                        // Only the array references are stored, so later changes the caller makes
                        // to x or y show up in this primitive.
                        _f3600_ = x;
                        _f3601_ = y;
                        thickness = line_width;
                        _f3292_ = fg_color;
                        // Only the fill colour goes through NormalizeColor here; the outline
                        // colour is kept exactly as given.
                        _f2dd5_ = SharedResources.NormalizeColor(fill_color);
                        style = line_style;
                        _f345a_ = start;
                        _f345b_ = end;
                        return true;
                    }

                    /// <summary>
                    /// Plain-fill overload: passes the fill colour as both gradient colours and
                    /// uses no gradient direction.
                    /// </summary>
                    public bool _f3606_(PointD p, SizeD s, double line_width,
                        Color fg_color, Color fill_color, LineStyle line_style) => _f3606_(p, s, line_width, fg_color, fill_color, fill_color, line_style, GratientDirection.None);

                    /// <summary>
                    /// Full rectangle setter. It stores the top-left corner and a nonnegative size,
                    /// two fill colours and a gradient direction.
                    /// </summary>
                    public bool _f3606_(PointD p, SizeD s, double line_width,
                        Color fg_color, Color fill_color, Color bg_col2, LineStyle line_style, GratientDirection lin_grad = GratientDirection.None)
                    {
                        type = ShapeType.Rectangle;
                        x1 = p.X;
                        y1 = p.Y;
                        w = s.Width;
                        // A negative width is folded into the origin so w stays nonnegative, e.g.
                        // p.X = 10 and Width = -4 give x1 = 6 and w = 4, which covers the same
                        // span.
                        if (w < 0.0)
                        {
                            x1 += w;
                            w = 0.0 - w;
                        }
                        h = s.Height;
                        // The height is handled the same way, with the negative part moved into
                        // y1.
                        if (h < 0.0)
                        {
                            y1 += h;
                            h = 0.0 - h;
                        }
                        thickness = line_width;
                        _f3292_ = fg_color;
                        _f2dd5_ = SharedResources.NormalizeColor(fill_color);
                        // The second fill colour is normalized too, so both gradient ends go
                        // through the same colour handling.
                        bg_color2 = SharedResources.NormalizeColor(bg_col2);
                        style = line_style;
                        _f35f8_ = lin_grad;
                        return true;
                    }

                    /// <summary>
                    /// Two-corner overload: the size is p2 minus p1 and may be negative, e.g. p1
                    /// (5,5), p2 (2,8) give size (-3,3), which the full setter stores as x1 = 2, w
                    /// = 3.
                    /// </summary>
                    public bool _f3606_(PointD p1, PointD p2, double line_width, Color fg_color,
                        Color fill_color, LineStyle line_style) =>
                        _f3606_(p1, new SizeD(p2.X - p1.X, p2.Y - p1.Y), line_width, fg_color, fill_color, fill_color, line_style, GratientDirection.None);

                    /// <summary>
                    /// Forwards the rectangle's Origin and Extent, with the fill as both gradient
                    /// colours.
                    /// </summary>
                    public bool _f3606_(RectangleD r, double line_width, Color fg_color, Color fill_color,
                        LineStyle line_style) =>
                        _f3606_(r.Origin, r.Extent, line_width, fg_color, fill_color, fill_color, line_style, GratientDirection.None);

                    /// <summary>
                    /// Sets the struct up as a FilledRectangle that refers to an image file. The
                    /// size is normalized the same way as for a plain rectangle.
                    /// </summary>
                    public bool _f3607_(string image_file, PointD p, SizeD s, bool link, string source_path = null)
                    {
                        type = ShapeType.FilledRectangle;
                        x1 = p.X;
                        y1 = p.Y;
                        w = s.Width;
                        if (w < 0.0)
                        {
                            x1 += w;
                            w = 0.0 - w;
                        }
                        h = s.Height;
                        if (h < 0.0)
                        {
                            y1 += h;
                            h = 0.0 - h;
                        }
                        _f103e_ = link;
                        image_link = image_file;
                        // The source path is stored only when it is non-empty and the
                        // SaveImageSourcePath option is on; otherwise _f35f5_ keeps its earlier
                        // value.
                        if (!string.IsNullOrEmpty(source_path) && FTLib.Options.ProgramOptions.SaveImageSourcePath.Value)
                        {
                            _f35f5_ = source_path;
                        }
                        // The outline colour is forced to transparent, so only the image content
                        // gives the shape its look.
                        _f3292_ = Color.Transparent;
                        return true;
                    }

                    /// <summary>
                    /// Two-corner overload; a negative extent from reversed corners is normalized
                    /// by the main setter.
                    /// </summary>
                    public bool _f3607_(string image_file, PointD p1, PointD p2, bool link, string source_path = null) => _f3607_(image_file, p1, new SizeD(p2.X - p1.X, p2.Y - p1.Y), link, source_path);

                    /// <summary>
                    /// Sets the struct up as a circle centred at p. The visible flag is stored
                    /// inverted in _f35fc_.
                    /// </summary>
                    public bool _f3608_(PointD p, double rad, double line_width, Color fg_color,
                        Color fill_color, LineStyle line_style, bool visible = true)
                    {
                        type = ShapeType.Circle;
                        x1 = p.X;
                        y1 = p.Y;
                        r1 = Math.Abs(rad);
                        // The second radius field is given the same value, so code that reads both
                        // radii sees a circle as an ellipse with equal axes.
                        _f35f9_ = r1;
                        thickness = line_width;
                        _f3292_ = fg_color;
                        _f2dd5_ = SharedResources.NormalizeColor(fill_color);
                        style = line_style;
                        // Closed curves get round caps at both ends whatever the caller's style.
                        _f345a_ = _f345b_ = LineEndCap.CAP_ROUND;
                        _f35fc_ = !visible;
                        return true;
                    }

                    public bool _f3609_(PointD p, double rad1, double rad2, double rot_ang, double line_width,
                        Color fg_color, Color fill_color, LineStyle line_style, bool visible = true)
                    {
                        // A negative radius is stored as its absolute value on each axis.
                        type = ShapeType.Ellipse;
                        x1 = p.X;
                        y1 = p.Y;
                        r1 = Math.Abs(rad1);
                        _f35f9_ = Math.Abs(rad2);
                        // When the two radii compare equal through FTCompare.AngleEqual, the type
                        // becomes Circle, but the rotation angle below is still stored.
                        if (FTCompare.AngleEqual(r1, _f35f9_))
                        {
                            type = ShapeType.Circle;
                        }
                        _f35fb_ = rot_ang;
                        thickness = line_width;
                        _f3292_ = fg_color;
                        _f2dd5_ = SharedResources.NormalizeColor(fill_color);
                        style = line_style;
                        _f345a_ = _f345b_ = LineEndCap.CAP_ROUND;
                        _f35fc_ = !visible;
                        return true;
                    }

                    /// <summary>
                    /// Sets the struct up as a circular arc whose start and end angles are in
                    /// degrees, as the 360 and 180 offsets show.
                    /// </summary>
                    public bool _f360a_(PointD p, double rad, double start_ang, double end_ang, double line_width,
                        Color fg_color, Color fill_color, LineStyle line_style, LineEndCap start, LineEndCap end_c,
                        bool visible = true)
                    {
                        type = ShapeType.Arc;
                        x1 = p.X;
                        y1 = p.Y;
                        r1 = rad;
                        _f35f9_ = rad;
                        _f2eef_ = start_ang;
                        end = end_ang;
                        // A negative radius is made positive and both angles are shifted by 180
                        // degrees, e.g. rad = -5, start 30, end 90 give r1 = 5, start 210, end
                        // 270. The arc is drawn on the opposite side of the centre.
                        if (rad < 0.0)
                        {
                            r1 = 0.0 - r1;
                            _f35f9_ = 0.0 - _f35f9_;
                            _f2eef_ = 360.0 - (180.0 - start_ang);
                            end = 360.0 - (180.0 - end_ang);
                        }
                        thickness = line_width;
                        _f3292_ = fg_color;
                        _f2dd5_ = SharedResources.NormalizeColor(fill_color);
                        style = line_style;
                        _f345a_ = start;
                        _f345b_ = end_c;
                        _f35fc_ = !visible;
                        return true;
                    }

                    /// <summary>
                    /// Sets the struct up as an elliptic arc. The sign of each radius mirrors the
                    /// sweep, and equal radii reduce it to a circular arc.
                    /// </summary>
                    public bool _f360b_(PointD p, double rad1, double rad2,
                        double start_ang, double end_ang, double rot_ang, double line_width, Color fg_color,
                        Color fill_color, LineStyle line_style, LineEndCap start, LineEndCap end_c,
                        bool visible = true)
                    {
                        type = ShapeType.EllipticArc;
                        x1 = p.X;
                        y1 = p.Y;
                        r1 = rad1;
                        _f35f9_ = rad2;
                        _f2eef_ = start_ang;
                        end = end_ang;
                        // A negative first radius mirrors the arc across the vertical axis by
                        // swapping and reflecting the angles, e.g. start 30, end 90 become start
                        // 90, end 150.
                        if (r1 < 0.0)
                        {
                            r1 = 0.0 - r1;
                            _f2eef_ = 180.0 - end_ang;
                            end = 180.0 - start_ang;
                        }
                        // start_ang and end_ang are reloaded from the values already adjusted
                        // above, so a second flip builds on the first. For example 90..150
                        // reflected across the horizontal axis becomes 210..270.
                        if (_f35f9_ < 0.0)
                        {
                            start_ang = _f2eef_;
                            end_ang = end;
                            _f35f9_ = 0.0 - _f35f9_;
                            _f2eef_ = 360.0 - end_ang;
                            end = 360.0 - start_ang;
                        }
                        // Equal radii make the rotation redundant, so it is added to both angles
                        // and then cleared. The arc is stored as a plain Arc.
                        if (FTCompare.IsEqual(r1, _f35f9_))
                        {
                            bool flag = FTCompare.IsZero(rot_ang);
                            if (!flag)
                            {
                                _f2eef_ += rot_ang;
                                // The loops only pull values of 360 or more down into range, e.g.
                                // 350 + 20 = 370 becomes 10; angles that end up negative are left
                                // as they are.
                                while (_f2eef_ >= 360.0)
                                {
                                    _f2eef_ -= 360.0;
                                }
                                end += rot_ang;
                                while (end >= 360.0)
                                {
                                    end -= 360.0;
                                }
                                rot_ang = 0.0;
                            }
                            type = ShapeType.Arc;
                        }
                        // For a true elliptic arc this is the caller's rotation; for a converted
                        // arc it is 0.
                        _f35fb_ = rot_ang;
                        thickness = line_width;
                        _f3292_ = fg_color;
                        _f2dd5_ = SharedResources.NormalizeColor(fill_color);
                        style = line_style;
                        _f345a_ = start;
                        _f345b_ = end_c;
                        _f35fc_ = !visible;
                        return true;
                    }

                    /// <summary>
                    /// Sets the struct up as text: font, style, height, alignment, rotation, the
                    /// two stretch factors, the colours, the lines of text and a flags word.
                    /// </summary>
                    public bool AddText(PointD p, string fnt_name, FontStyle f_attribs, double height,
                        _f354f_ hadj, _f3550_ vadj, double rot_ang, double t_stretch, double l_stretch,
                        Color fg_color, Color fill_color, string[] txt, long text_flags)
                    {
                        type = ShapeType.Text;
                        font_name = fnt_name;
                        _f242_ = f_attribs;
                        _f10d9_ = height;
                        _f35b3_ = hadj;
                        _f35b4_ = vadj;
                        _f2f81_ = txt;
                        _f35fb_ = rot_ang;
                        _f35c9_ = t_stretch;
                        _f35ff_ = l_stretch;
                        // Unlike the shape setters, text also passes its foreground colour through
                        // NormalizeColor.
                        _f3292_ = SharedResources.NormalizeColor(fg_color);
                        _f2dd5_ = SharedResources.NormalizeColor(fill_color);
                        _f3fc_ = text_flags;
                        // The insertion point is not assigned directly here; it goes to _f364d_
                        // after every other text field has been set.
                        _f364d_(p);
                        return true;
                    }

                    /// <summary>
                    /// Simpler overload: converts the ADJUSTMENTTYPE values with
                    /// ToHorizontalAdjustment and ToVerticalAdjustment and uses stretch factors of
                    /// 1.0 and no text flags.
                    /// </summary>
                    public bool AddText(PointD p, string fnt_name, FontStyle attribs, double height,
                        ADJUSTMENTTYPE hadj, ADJUSTMENTTYPE vadj, double rot_ang,
                        Color fg_color, Color fill_color, string[] txt) => AddText(p, fnt_name, attribs, height,
                        ToHorizontalAdjustment(hadj), ToVerticalAdjustment(vadj), rot_ang, 1.0, 1.0, fg_color, fill_color, txt, 0L);

                    /// <summary>
                    /// Sets the struct up as a marker that holds only a position, a colour and a
                    /// comment string; thickness, style and the other shape fields are left
                    /// unchanged.
                    /// </summary>
                    public bool _f360c_(PointD p, Color col, string str)
                    {
                        type = ShapeType.Marker;
                        x1 = p.X;
                        y1 = p.Y;
                        color = col;
                        comment = str;
                        return true;
                    }

                    /// <summary>
                    /// Draws an end-cap decoration at point: arrow styles 1–3 and their reversed
                    /// forms, or blind plugs 0–2. Other cap values draw nothing. The shape is built
                    /// around the origin, scaled and rotated in three stages (arrow_rot with
                    /// l_scale, then l_rot with scale, then rot), and finally moved onto point.
                    /// </summary>
                    public static void _f1fb3_(Graphics e, Pen ori_pen, Color color, PointD point,
                        LineEndCap cap, double scale_x, double scale_y, double l_scale_x, double l_scale_y,
                        double thickness, double zoom, double arrow_rot, double rot, double l_rot,
                        bool reverse, bool non_uniform, double cap_scale)
                    {
                        // With uniform scaling both scale factors take the larger magnitude but
                        // keep their own sign, e.g. scale_x = 2, scale_y = -3 become 3 and -3. The
                        // arrow angle is first corrected for the original ratio.
                        if (!non_uniform)
                        {
                            arrow_rot = GeometryMath.AngleFromRatio(arrow_rot, Math.Abs(scale_x), Math.Abs(scale_y));
                            double num = Math.Max(Math.Abs(scale_x), Math.Abs(scale_y));
                            scale_x = Math.Sign(scale_x) * num;
                            scale_y = Math.Sign(scale_y) * num;
                        }
                        double x = point.X;
                        double y = point.Y;
                        double num2 = Math.Abs(scale_x);
                        double num3 = Math.Abs(scale_y);
                        Pen pen = ori_pen;
                        // A dashed pen, or one with flat end caps, is replaced by a pen from
                        // SharedResources.GetPen with the same colour and width for the outline
                        // and plug strokes.
                        if (pen.DashStyle != DashStyle.Solid || pen.EndCap == LineCap.Flat)
                        {
                            pen = SharedResources.GetPen(ori_pen.Color, ori_pen.Width);
                        }
                        thickness = Math.Max(1.0, thickness);
                        // The thickness used from here on is the pen width divided by zoom, e.g.
                        // width 3 at zoom 1.5 gives 2.
                        thickness = pen.Width / zoom;
                        bool reverse2 = false;
                        // With FluidDrawV6 enabled, each reversed arrow style is turned into its
                        // base style plus reverse2. Without it, those styles match neither branch
                        // below and nothing is drawn.
                        if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6))
                        {
                            switch (cap)
                            {
                                case LineEndCap.CAP_ARROW1R:
                                    cap = LineEndCap.CAP_ARROW1;
                                    reverse2 = true;
                                    break;
                                case LineEndCap.CAP_ARROW2R:
                                    cap = LineEndCap.CAP_ARROW2;
                                    reverse2 = true;
                                    break;
                                case LineEndCap.CAP_ARROW3R:
                                    cap = LineEndCap.CAP_ARROW3;
                                    reverse2 = true;
                                    break;
                            }
                        }
                        // All three arrow styles share one layout: a length num6 along the line
                        // and a half-width num7 across it, both later multiplied by the zoom-based
                        // factors num4 and num5.
                        if (cap == LineEndCap.CAP_ARROW1 || cap == LineEndCap.CAP_ARROW2 ||
                            cap == LineEndCap.CAP_ARROW3)
                        {
                            double num4 = zoom;
                            double num5 = zoom;
                            // Negating both factors mirrors the whole head through the anchor
                            // point, so the arrow points the other way along the line.
                            if (reverse)
                            {
                                num4 = 0.0 - num4;
                                num5 = 0.0 - num5;
                            }
                            double num6 = SizeFactor;
                            double num7 = SizeFactor;
                            // When SizeFactor's magnitude is over 10, the method returns before
                            // drawing any arrow.
                            if (Math.Abs(SizeFactor) > 10.0)
                            {
                                return;
                            }
                            // ARROW1 and ARROW3 choose both dimensions. ARROW2 sets only the
                            // length and keeps SizeFactor as the half-width; ARROW1 widens a
                            // little below zoom 2.
                            if (cap == LineEndCap.CAP_ARROW1)
                            {
                                num6 = MarkerSize;
                                num7 = HalfFactor;
                                if (zoom < 2.0)
                                {
                                    num7 += 0.2;
                                }
                            }
                            if (cap == LineEndCap.CAP_ARROW2)
                            {
                                num6 = CapLength;
                            }
                            if (cap == LineEndCap.CAP_ARROW3)
                            {
                                num6 = CapWidth;
                                num7 = CapHalfWidth;
                            }
                            // Cap size is scaled first and then enlarged by the stroke thickness
                            // in local units, e.g. length 4 with cap_scale 1, thickness 2 and num2
                            // = 1 gives 6.
                            num6 *= cap_scale;
                            num7 *= cap_scale;
                            num6 += thickness / num2;
                            num7 += thickness / num3;
                            // A stroke no wider than one local unit on both axes gets a plain
                            // filled triangle, e.g. thickness 0.5, zoom 1.5, scale 1 gives 0.75. A
                            // wider stroke, e.g. 2 × 1.5 = 3, takes the blunt-tipped form in the
                            // else branch.
                            if (thickness * Math.Abs(num4) / num2 <= 1.0 && thickness * Math.Abs(num5) / num3 <= 1.0)
                            {
                                // Entries left unassigned stay (0,0). In the normal form, index 1
                                // is the tip at the anchor point; index 3 is overwritten later to
                                // close the polygon.
                                PointD[] array = new PointD[4];
                                // Each stage skips its rotation when the angle times
                                // PrecisionFactor truncates to zero; then it only scales.
                                if ((int)(arrow_rot * PrecisionFactor) != 0)
                                {
                                    // In the reverse2 form the base lies across the anchor point
                                    // and the tip sits num6 behind it, the opposite of the normal
                                    // form.
                                    if (reverse2)
                                    {
                                        array[0].X = FTObject.RotateCoordinate(1, arrow_rot, 0.0, (0.0 - num7) * num5) * l_scale_x;
                                        array[0].Y = FTObject.RotateCoordinate(0, arrow_rot, 0.0, (0.0 - num7) * num5) * l_scale_y;
                                        array[1].X = FTObject.RotateCoordinate(1, arrow_rot, (0.0 - num6) * num4, 0.0) * l_scale_x;
                                        array[1].Y = FTObject.RotateCoordinate(0, arrow_rot, (0.0 - num6) * num4, 0.0) * l_scale_y;
                                        array[2].X = FTObject.RotateCoordinate(1, arrow_rot, 0.0, num7 * num5) * l_scale_x;
                                        array[2].Y = FTObject.RotateCoordinate(0, arrow_rot, 0.0, num7 * num5) * l_scale_y;
                                    } else
                                    {
                                        array[0].X = FTObject.RotateCoordinate(1, arrow_rot, (0.0 - num6) * num4, (0.0 - num7) * num5) * l_scale_x;
                                        array[0].Y = FTObject.RotateCoordinate(0, arrow_rot, (0.0 - num6) * num4, (0.0 - num7) * num5) * l_scale_y;
                                        array[2].X = FTObject.RotateCoordinate(1, arrow_rot, (0.0 - num6) * num4, num7 * num5) * l_scale_x;
                                        array[2].Y = FTObject.RotateCoordinate(0, arrow_rot, (0.0 - num6) * num4, num7 * num5) * l_scale_y;
                                    }
                                } else if (reverse2)
                                {
                                    array[0].Y = 0.0 - num7 * num5 * l_scale_y;
                                    array[1].X = 0.0 - num6 * num4 * l_scale_x;
                                    array[2].Y = num7 * num5 * l_scale_y;
                                } else
                                {
                                    // Normal form: the two base corners sit num6 behind the anchor
                                    // point, num7 to each side, and the tip stays at the origin.
                                    array[0].X = 0.0 - num6 * num4 * l_scale_x;
                                    array[0].Y = 0.0 - num7 * num5 * l_scale_y;
                                    array[2].X = 0.0 - num6 * num4 * l_scale_x;
                                    array[2].Y = num7 * num5 * l_scale_y;
                                }
                                // Second stage: rotate by l_rot, then multiply by the main scale
                                // factors.
                                PointD[] array2 = new PointD[4];
                                if ((int)(l_rot * PrecisionFactor) != 0)
                                {
                                    array2[0].X = FTObject.RotateCoordinate(1, l_rot, array[0].X, array[0].Y) * scale_x;
                                    array2[0].Y = FTObject.RotateCoordinate(0, l_rot, array[0].X, array[0].Y) * scale_y;
                                    array2[1].X = FTObject.RotateCoordinate(1, l_rot, array[1].X, array[1].Y) * scale_x;
                                    array2[1].Y = FTObject.RotateCoordinate(0, l_rot, array[1].X, array[1].Y) * scale_y;
                                    array2[2].X = FTObject.RotateCoordinate(1, l_rot, array[2].X, array[2].Y) * scale_x;
                                    array2[2].Y = FTObject.RotateCoordinate(0, l_rot, array[2].X, array[2].Y) * scale_y;
                                } else
                                {
                                    array2[0].X = array[0].X * scale_x;
                                    array2[0].Y = array[0].Y * scale_y;
                                    array2[1].X = array[1].X * scale_x;
                                    array2[1].Y = array[1].Y * scale_y;
                                    array2[2].X = array[2].X * scale_x;
                                    array2[2].Y = array[2].Y * scale_y;
                                }
                                // Final stage: rotate by rot and add the anchor point, converting
                                // to the float points that GDI+ drawing uses.
                                PointF[] array3 = new PointF[4];
                                if ((int)(rot * PrecisionFactor) != 0)
                                {
                                    array3[0].X = (float)(x + FTObject.RotateCoordinate(1, rot, array2[0].X, array2[0].Y));
                                    array3[0].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array2[0].X, array2[0].Y));
                                    array3[1].X = (float)(x + FTObject.RotateCoordinate(1, rot, array2[1].X, array2[1].Y));
                                    array3[1].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array2[1].X, array2[1].Y));
                                    array3[2].X = (float)(x + FTObject.RotateCoordinate(1, rot, array2[2].X, array2[2].Y));
                                    array3[2].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array2[2].X, array2[2].Y));
                                } else
                                {
                                    array3[0].X = (float)(x + array2[0].X);
                                    array3[0].Y = (float)(y + array2[0].Y);
                                    array3[1].X = (float)(x + array2[1].X);
                                    array3[1].Y = (float)(y + array2[1].Y);
                                    array3[2].X = (float)(x + array2[2].X);
                                    array3[2].Y = (float)(y + array2[2].Y);
                                }
                                // The fourth point repeats the first so the polygon is explicitly
                                // closed.
                                array3[3] = array3[0];
                                FillPolygon(e, SharedResources.GetBrush(color), array3);
                            } else
                            {
                                // Thick-stroke form: five points in which the tip is cut off by
                                // two points spaced by the stroke width, so the filled head does
                                // not come to a point narrower than the line.
                                PointD[] array4 = new PointD[5];
                                if ((int)(arrow_rot * PrecisionFactor) != 0)
                                {
                                    if (reverse2)
                                    {
                                        array4[0].X = FTObject.RotateCoordinate(1, arrow_rot, 0.0, (0.0 - num7) * num5) * l_scale_x;
                                        array4[0].Y = FTObject.RotateCoordinate(0, arrow_rot, 0.0, (0.0 - num7) * num5) * l_scale_y;
                                        array4[1].X = FTObject.RotateCoordinate(1, arrow_rot, (0.0 - num6) * num4, 0.0 - thickness / scale_x / 2.5 * num5) * l_scale_x;
                                        array4[1].Y = FTObject.RotateCoordinate(0, arrow_rot, (0.0 - num6) * num4, 0.0 - thickness / scale_x / 2.5 * num5) * l_scale_y;
                                        array4[2].X = FTObject.RotateCoordinate(1, arrow_rot, (0.0 - num6) * num4, thickness / scale_x / 2.5 * num5) * l_scale_x;
                                        array4[2].Y = FTObject.RotateCoordinate(0, arrow_rot, (0.0 - num6) * num4, thickness / scale_x / 2.5 * num5) * l_scale_y;
                                        array4[3].X = FTObject.RotateCoordinate(1, arrow_rot, 0.0, num7 * num5) * l_scale_x;
                                        array4[3].Y = FTObject.RotateCoordinate(0, arrow_rot, 0.0, num7 * num5) * l_scale_y;
                                    } else
                                    {
                                        // Points 1 and 2 lie at the tip's position, offset across
                                        // the line by thickness divided by scale_x and then by
                                        // 2.5, times num5.
                                        array4[0].X = FTObject.RotateCoordinate(1, arrow_rot, (0.0 - num6) * num4, (0.0 - num7) * num5) * l_scale_x;
                                        array4[0].Y = FTObject.RotateCoordinate(0, arrow_rot, (0.0 - num6) * num4, (0.0 - num7) * num5) * l_scale_y;
                                        array4[1].X = FTObject.RotateCoordinate(1, arrow_rot, 0.0, 0.0 - thickness / scale_x / 2.5 * num5) * l_scale_x;
                                        array4[1].Y = FTObject.RotateCoordinate(0, arrow_rot, 0.0, 0.0 - thickness / scale_x / 2.5 * num5) * l_scale_y;
                                        array4[2].X = FTObject.RotateCoordinate(1, arrow_rot, 0.0, thickness / scale_x / 2.5 * num5) * l_scale_x;
                                        array4[2].Y = FTObject.RotateCoordinate(0, arrow_rot, 0.0, thickness / scale_x / 2.5 * num5) * l_scale_y;
                                        array4[3].X = FTObject.RotateCoordinate(1, arrow_rot, (0.0 - num6) * num4, num7 * num5) * l_scale_x;
                                        array4[3].Y = FTObject.RotateCoordinate(0, arrow_rot, (0.0 - num6) * num4, num7 * num5) * l_scale_y;
                                    }
                                } else if (reverse2)
                                {
                                    array4[0].Y = 0.0 - num7 * num5 * l_scale_y;
                                    array4[1].X = 0.0 - num6 * num4 * l_scale_x;
                                    array4[1].Y = 0.0 - thickness / scale_x / 2.48 * num5 * l_scale_y;
                                    array4[2].X = 0.0 - num6 * num4 * l_scale_x;
                                    array4[2].Y = thickness / scale_x / 2.48 * num5 * l_scale_y;
                                    array4[3].Y = num7 * num5 * l_scale_y;
                                } else
                                {
                                    array4[0].X = 0.0 - num6 * num4 * l_scale_x;
                                    array4[0].Y = 0.0 - num7 * num5 * l_scale_y;
                                    array4[1].X = 0.0;
                                    array4[1].Y = 0.0 - thickness / scale_x / 2.48 * num5 * l_scale_y;
                                    array4[2].X = 0.0;
                                    array4[2].Y = thickness / scale_x / 2.48 * num5 * l_scale_y;
                                    array4[3].X = 0.0 - num6 * num4 * l_scale_x;
                                    array4[3].Y = num7 * num5 * l_scale_y;
                                }
                                // Same second stage as the thin form, applied to four points.
                                PointD[] array5 = new PointD[5];
                                if ((int)(l_rot * PrecisionFactor) != 0)
                                {
                                    array5[0].X = FTObject.RotateCoordinate(1, l_rot, array4[0].X, array4[0].Y) * scale_x;
                                    array5[0].Y = FTObject.RotateCoordinate(0, l_rot, array4[0].X, array4[0].Y) * scale_y;
                                    array5[1].X = FTObject.RotateCoordinate(1, l_rot, array4[1].X, array4[1].Y) * scale_x;
                                    array5[1].Y = FTObject.RotateCoordinate(0, l_rot, array4[1].X, array4[1].Y) * scale_y;
                                    array5[2].X = FTObject.RotateCoordinate(1, l_rot, array4[2].X, array4[2].Y) * scale_x;
                                    array5[2].Y = FTObject.RotateCoordinate(0, l_rot, array4[2].X, array4[2].Y) * scale_y;
                                    array5[3].X = FTObject.RotateCoordinate(1, l_rot, array4[3].X, array4[3].Y) * scale_x;
                                    array5[3].Y = FTObject.RotateCoordinate(0, l_rot, array4[3].X, array4[3].Y) * scale_y;
                                } else
                                {
                                    array5[0].X = array4[0].X * scale_x;
                                    array5[0].Y = array4[0].Y * scale_y;
                                    array5[1].X = array4[1].X * scale_x;
                                    array5[1].Y = array4[1].Y * scale_y;
                                    array5[2].X = array4[2].X * scale_x;
                                    array5[2].Y = array4[2].Y * scale_y;
                                    array5[3].X = array4[3].X * scale_x;
                                    array5[3].Y = array4[3].Y * scale_y;
                                }
                                // Same final stage as the thin form: rotate by rot and translate
                                // onto point.
                                PointF[] array6 = new PointF[5];
                                if ((int)(rot * PrecisionFactor) != 0)
                                {
                                    array6[0].X = (float)(x + FTObject.RotateCoordinate(1, rot, array5[0].X, array5[0].Y));
                                    array6[0].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array5[0].X, array5[0].Y));
                                    array6[1].X = (float)(x + FTObject.RotateCoordinate(1, rot, array5[1].X, array5[1].Y));
                                    array6[1].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array5[1].X, array5[1].Y));
                                    array6[2].X = (float)(x + FTObject.RotateCoordinate(1, rot, array5[2].X, array5[2].Y));
                                    array6[2].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array5[2].X, array5[2].Y));
                                    array6[3].X = (float)(x + FTObject.RotateCoordinate(1, rot, array5[3].X, array5[3].Y));
                                    array6[3].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array5[3].X, array5[3].Y));
                                } else
                                {
                                    array6[0].X = (float)(x + array5[0].X);
                                    array6[0].Y = (float)(y + array5[0].Y);
                                    array6[1].X = (float)(x + array5[1].X);
                                    array6[1].Y = (float)(y + array5[1].Y);
                                    array6[2].X = (float)(x + array5[2].X);
                                    array6[2].Y = (float)(y + array5[2].Y);
                                    array6[3].X = (float)(x + array5[3].X);
                                    array6[3].Y = (float)(y + array5[3].Y);
                                }
                                // Closing point, used by both the fill and the outline below.
                                array6[4] = array6[0];
                                FillPolygon(e, SharedResources.GetBrush(color), array6);
                                // The outline runs from one base corner through the midpoint of
                                // the cut-off tip to the other base corner and back, so a pointed
                                // edge is stroked over the blunt fill.
                                PointF[] array7 = new PointF[4];
                                array7[0] = array6[0];
                                array7[1] = new PointF((array6[1].X + array6[2].X) / 2f, (array6[1].Y + array6[2].Y) / 2f);
                                array7[2] = array6[3];
                                array7[3] = array6[4];
                                DrawLines(e, pen, array7);
                            }
                        } else if (cap == LineEndCap.CAP_BLIND_PLUG0 || cap == LineEndCap.CAP_BLIND_PLUG1 || cap == LineEndCap.CAP_BLIND_PLUG2)
                        {
                            // Blind plugs are a single stroke across the line end. Half-length is
                            // 2.5 for PLUG1, 1.875 for PLUG0 and 3.75 for PLUG2, before cap_scale.
                            double num8 = 2.5;
                            if (cap == LineEndCap.CAP_BLIND_PLUG0)
                            {
                                num8 = 1.875;
                            } else if (cap == LineEndCap.CAP_BLIND_PLUG2)
                            {
                                num8 = 3.75;
                            }
                            num8 *= cap_scale;
                            // Half the stroke thickness is added only when LineWidthFactor is
                            // exactly 1. For example, PLUG1 with cap_scale 1, thickness 1.5 and
                            // num2 = 1 gives 3.25, which is ±4.875 after the zoom of 1.5.
                            if (FTCompare.IsEqual(SharedResources.LineWidthFactor, 1f))
                            {
                                num8 += thickness / num2 / 2.0;
                            }
                            // The segment runs along the local y axis through the anchor point, so
                            // it crosses the line end at a right angle before any rotation.
                            PointD[] array8 = new PointD[2];
                            if ((int)(arrow_rot * PrecisionFactor) != 0)
                            {
                                array8[0].X = FTObject.RotateCoordinate(1, arrow_rot, 0.0, (0.0 - num8) * zoom) * l_scale_x;
                                array8[0].Y = FTObject.RotateCoordinate(0, arrow_rot, 0.0, (0.0 - num8) * zoom) * l_scale_y;
                                array8[1].X = FTObject.RotateCoordinate(1, arrow_rot, 0.0, num8 * zoom) * l_scale_x;
                                array8[1].Y = FTObject.RotateCoordinate(0, arrow_rot, 0.0, num8 * zoom) * l_scale_y;
                            } else
                            {
                                array8[0].X = 0.0;
                                array8[0].Y = 0.0 - num8 * zoom * l_scale_y;
                                array8[1].X = 0.0;
                                array8[1].Y = num8 * zoom * l_scale_y;
                            }
                            PointD[] array9 = new PointD[2];
                            if ((int)(l_rot * PrecisionFactor) != 0)
                            {
                                array9[0].X = FTObject.RotateCoordinate(1, l_rot, array8[0].X, array8[0].Y) * scale_x;
                                array9[0].Y = FTObject.RotateCoordinate(0, l_rot, array8[0].X, array8[0].Y) * scale_y;
                                array9[1].X = FTObject.RotateCoordinate(1, l_rot, array8[1].X, array8[1].Y) * scale_x;
                                array9[1].Y = FTObject.RotateCoordinate(0, l_rot, array8[1].X, array8[1].Y) * scale_y;
                            } else
                            {
                                array9[0].X = array8[0].X * scale_x;
                                array9[0].Y = array8[0].Y * scale_y;
                                array9[1].X = array8[1].X * scale_x;
                                array9[1].Y = array8[1].Y * scale_y;
                            }
                            // After the same three transform stages as the arrows, the two float
                            // end points go to DrawLine with the possibly replaced pen.
                            PointF[] array10 = new PointF[2];
                            if ((int)(rot * PrecisionFactor) != 0)
                            {
                                array10[0].X = (float)(x + FTObject.RotateCoordinate(1, rot, array9[0].X, array9[0].Y));
                                array10[0].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array9[0].X, array9[0].Y));
                                array10[1].X = (float)(x + FTObject.RotateCoordinate(1, rot, array9[1].X, array9[1].Y));
                                array10[1].Y = (float)(y + FTObject.RotateCoordinate(0, rot, array9[1].X, array9[1].Y));
                            } else
                            {
                                array10[0].X = (float)(x + array9[0].X);
                                array10[0].Y = (float)(y + array9[0].Y);
                                array10[1].X = (float)(x + array9[1].X);
                                array10[1].Y = (float)(y + array9[1].Y);
                            }
                            DrawLine(e, pen, array10[0], array10[1]);
                        }
                    }

                    /// <summary>
                    /// Short overload: unit scales, thickness 1, zoom 1.5, no rotations and
                    /// cap_scale 1; only reverse and non_uniform come from the caller.
                    /// </summary>
                    public static void _f1fb3_(Graphics e, Pen pen, Color color,
                        PointD point, LineEndCap cap, bool reverse, bool non_uniform) => _f1fb3_(e, pen, color, point, cap, 1.0, 1.0, 1.0, 1.0, 1.0, 1.5, 0.0, 0.0, 0.0, reverse, non_uniform, 1.0);

                    /// <summary>
                    /// Draws one line segment with its end coordinates rounded, sending it to the
                    /// shared render context when one is set and to the Graphics object otherwise.
                    /// </summary>
                    public static void DrawLine(Graphics e, Pen pen, double x1, double y1,
                        double x2, double y2)
                    {
                        if (SharedResources.RenderContext != null)
                        {
                            // The render context receives integer coordinates plus the Graphics
                            // object's current transform. Math.Round rounds halves to even, so 2.5
                            // becomes 2 and 3.5 becomes 4.
                            SharedResources.RenderContext.AddLine(pen, (int)Math.Round(x1), (int)Math.Round(y1),
                                (int)Math.Round(x2), (int)Math.Round(y2), e.Transform);
                        } else
                        {
                            e.DrawLine(pen, (float)Math.Round(x1), (float)Math.Round(y1), (float)Math.Round(x2), (float)Math.Round(y2));
                        }
                    }
                }
            }
        }
    }
}
