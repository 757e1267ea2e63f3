/*
 * Finds points on a shape primitive near a cursor position for hit-testing and snapping, in three
 * variants: GetYPoint projects the cursor onto the outline, _f36a0_ picks endpoints or corners and
 * adds them to a caller's snap list, and _f36a2_ tests markers. Each method starts the same way:
 * DrawOptions decide whether rotation, scale and offset apply, and the cursor is then turned by
 * the negated angles so that the shape can be treated as unrotated. Shape positions are built as
 * pref plus the scaled local coordinates plus the offset. Polyline segments are chosen by index
 * and loaded into the struct's x1, y1, x2 and y2 fields, which are zeroed again after use. Each
 * method reports success through its bool result, with a default PointD as hit_point on failure.
 */
using System;
using System.Collections.Generic;
using ValdeVan.FluidTools;

namespace FTLib
{
    public partial class FTComponent
    {
        public partial class ComponentGraphics
        {
            public partial class GraphicsLayer
            {
                public partial struct GraphicPrimitive
                {
                    /// <summary>
                    /// Projects the cursor onto the outline of a line, polyline segment, box, text
                    /// box, circle, arc, ellipse or elliptic arc and returns true with that point.
                    /// For boxes the point lies on a box edge, and for round shapes on the curve at
                    /// or near the cursor's X. Any other shape type, a bad polyline index or an
                    /// exception gives false and a default hit_point.
                    /// </summary>
                    public bool GetYPoint(PointD point, PointD pref, double rotation, double offset_x, double offset_y, double factor_x, double factor_y, bool check_outside, out PointD hit_point, int index, DrawOptions options)
                    {
                        // Any exception in the shape math, such as an out-of-range index into
                        // _f3601_, is caught by the empty catch below, and the method then returns
                        // false.
                        try
                        {
                            double px = point.X, py = point.Y;
                            double cx = pref.X, cy = pref.Y;
                            // A cleared option flag turns that transform into an identity: the
                            // angle becomes 0, the scale 1 and the offset 0. A zero angle then
                            // fails every rotation check below, so no rotation is done.
                            double angle = options.ApplyRotation ? rotation : 0;
                            double scale_x = options.ApplyScale ? factor_x : 1;
                            double scale_y = options.ApplyScale ? factor_y : 1;
                            double origin_x = options.ApplyOffset ? offset_x : 0;
                            double origin_y = options.ApplyOffset ? offset_y : 0;
                            switch (type)
                            {
                                case ShapeType.Line:
                                case ShapeType.Polyline:
                                    {
                                        // index picks the segment from vertex index-1 to vertex
                                        // index, so valid values run from 1 to Length-1. For four
                                        // vertices that is 1, 2 or 3; 0 or 4 returns false at
                                        // once.
                                        if (type == ShapeType.Polyline && (index < 1 || index >= _f3600_.Length))
                                        {
                                            hit_point = new PointD();
                                            return false;
                                        }

                                        // The check truncates to int, so angle times PrecisionFactor must
                                        // reach at least one in magnitude before the cursor is
                                        // moved by the negated angle; smaller angles leave the
                                        // cursor as given.
                                        if ((int)(angle * PrecisionFactor) != 0)
                                        {
                                            // Both new coordinates are computed from the old px
                                            // and py before either is assigned. This turns the
                                            // cursor about the reference point plus offset, so the
                                            // segment below can be handled in its unrotated frame.
                                            double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                            double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                            px = temp_px;
                                            py = temp_py;
                                        }

                                        if (type == ShapeType.Polyline)
                                        {
                                            // The vertices are copied into the struct fields so
                                            // that the shared line code below can read them.
                                            // _f3601_ is read at the same index, so it must be at
                                            // least as long as _f3600_.
                                            x1 = _f3600_[index - 1];
                                            y1 = _f3601_[index - 1];
                                            x2 = _f3600_[index];
                                            y2 = _f3601_[index];
                                        }
                                        // World position is pref plus the local value times scale
                                        // plus offset. For example cx 100, x1 2, scale_x 3 and
                                        // origin_x 5 give 111.
                                        double type_x1 = cx + x1 * scale_x + origin_x;
                                        double type_y1 = cy + y1 * scale_y + origin_y;
                                        double type_x2 = cx + x2 * scale_x + origin_x;
                                        double type_y2 = cy + y2 * scale_y + origin_y;
                                        if (type == ShapeType.Polyline)
                                        {
                                            // Since this is a struct method, these writes change
                                            // the instance the call runs on, so after a polyline
                                            // call its x1, y1, x2 and y2 hold zero.
                                            y2 = x2 = y1 = x1 = 0;
                                        }

                                        // The endpoints are swapped so that type_x1 is the smaller
                                        // X. The Y values move with them so that each pair stays
                                        // together.
                                        if (type_x1 > type_x2)
                                        {
                                            double t = type_x1; type_x1 = type_x2; type_x2 = t; t = type_y1; type_y1 = type_y2; type_y2 = t;
                                        }

                                        // px is clamped into the segment's X range. With ends at X
                                        // 0 and 10, px -4 gives 0, px 12 gives 10 and px 6 stays
                                        // 6.
                                        double x3 = px > type_x1 ? (px < type_x2 ? px : type_x2) : type_x1;
                                        double y3;
                                        // A vertical segment has no finite slope, so X is pinned
                                        // to the segment and py is clamped between the lower and
                                        // upper Y instead.
                                        if (FTCompare.IsEqual(type_x1, type_x2))
                                        {
                                            x3 = type_x1;
                                            y3 = py > System.Math.Min(type_y1, type_y2) ? (py < System.Math.Max(type_y1, type_y2) ? py : System.Math.Max(type_y1, type_y2)) : System.Math.Min(type_y1, type_y2);
                                        }
                                        else
                                        {
                                            // This is the line through both ends, evaluated at the
                                            // clamped X. For ends (0,0) and (10,5) and a cursor at
                                            // (4,9): x3 is 4, m is 0.5, bx is 0 and y3 is 2.
                                            double m = (type_y2 - type_y1) / (type_x2 - type_x1); double bx = type_y1 - m * type_x1;
                                            y3 = bx + m * x3;
                                        }

                                        // The point stays in the frame the cursor was turned into,
                                        // and is not turned back by angle.
                                        hit_point = new PointD(x3, y3);
                                        return true;
                                    }
                                case ShapeType.Rectangle:
                                case ShapeType.FilledRectangle:
                                case ShapeType.Text:
                                    {
                                        if ((int)(angle * PrecisionFactor) != 0)
                                        {
                                            double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                            double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                            px = temp_px;
                                            py = temp_py;
                                        }

                                        // The box spans from the scaled (x1,y1) by w and h times
                                        // their scales. For w 10, h 4, scale 1 and a zero base,
                                        // that is X 0 to 10 and Y 0 to 4.
                                        double type_x1 = cx + x1 * scale_x + origin_x;
                                        double type_y1 = cy + y1 * scale_y + origin_y;
                                        double type_x2 = type_x1 + w * scale_x;
                                        double type_y2 = type_y1 + h * scale_y;
                                        // Same clamp as for lines. A result equal to either X
                                        // bound means the cursor lies at or beyond a side edge.
                                        double x3 = px > type_x1 ? (px < type_x2 ? px : type_x2) : type_x1;
                                        double y3;
                                        // On a side edge the Y is clamped into the box height. For
                                        // the box above, a cursor at (-3,2) gives (0,2).
                                        if (FTCompare.IsEqual(x3, type_x1))
                                        {
                                            x3 = type_x1;
                                            y3 = py > type_y1 ? (py < type_y2 ? py : type_y2) : type_y1;
                                        }
                                        else if (FTCompare.IsEqual(x3, type_x2))
                                        {
                                            x3 = type_x2;
                                            y3 = py > type_y1 ? (py < type_y2 ? py : type_y2) : type_y1;
                                        }
                                        else
                                        {
                                            // With X strictly inside, the nearer of the top and
                                            // bottom edges is chosen. This distance is measured
                                            // from the point argument as given, not the turned
                                            // cursor. For the box above, a cursor at (5,1) is 1
                                            // from (5,0) and 3 from (5,4), so the result is (5,0).
                                            y3 = FTCompare.Distance(point, new PointD(x3, type_y1)) < FTCompare.Distance(point, new PointD(x3, type_y2)) ? type_y1 : type_y2;
                                        }

                                        hit_point = new PointD(x3, y3);
                                        return true;
                                    }
                                case ShapeType.Circle:
                                case ShapeType.Arc:
                                    {
                                        if ((int)(angle * PrecisionFactor) != 0)
                                        {
                                            double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                            double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                            px = temp_px;
                                            py = temp_py;
                                        }
                                        // Both axes use r1 here; the circle's radius along X is
                                        // rx, and rx also sets the top and bottom below.
                                        double type_x1 = cx + x1 * scale_x + origin_x;
                                        double type_y1 = cy + y1 * scale_y + origin_y;
                                        double rx = r1 * scale_x;
                                        double ry = r1 * scale_y;
                                        double x3, y3;
                                        // A cursor directly above or below the center maps to the
                                        // top or bottom of the curve, with x3 and y3 kept as
                                        // offsets from the center.
                                        if (FTCompare.IsEqual(px, type_x1))
                                        {
                                            x3 = 0;
                                            y3 = py < type_y1 ? -rx : rx;
                                        }
                                        else if (px <= type_x1 - rx)
                                        {
                                            x3 = -rx; y3 = 0;
                                        }
                                        else if (px >= type_x1 + rx)
                                        {
                                            x3 = rx; y3 = 0;
                                        }
                                        else
                                        {
                                            // Inside the span, y3 equals the square root of rx
                                            // squared minus x3 squared. With center (0,0), r1 5
                                            // and a cursor at (3,-6), x3 is 3 and y3 is 4.
                                            x3 = px - type_x1;
                                            y3 = System.Math.Sqrt(rx * rx * (1 - x3 * x3 / (rx * rx)));
                                            double x1t = x3 - point.X + type_x1, y1t = y3 - point.Y + type_y1;
                                            double x2t = x3 - point.X + type_x1, y2t = -y3 - point.Y + type_y1;
                                            // The two tests differ only in the sign of y3, so the
                                            // negative root wins exactly when point.Y is below
                                            // type_y1. In the example the cursor Y -6 is below 0,
                                            // so the hit becomes (3,-4).
                                            if (FTCompare.Distance(new PointD(x2t + type_x1, y2t + type_y1), point) < FTCompare.Distance(new PointD(x1t + type_x1, y1t + type_y1), point))
                                            {
                                                x1t = x2t;
                                                y3 = -y3;
                                            }
                                        }

                                        // The offsets found above are turned back into world
                                        // coordinates by adding the center.
                                        hit_point = new PointD(x3 + type_x1, y3 + type_y1);
                                        return true;
                                    }
                                case ShapeType.Ellipse:
                                case ShapeType.EllipticArc:
                                    {
                                        // The cursor is first turned back by _f35fb_ about cx + x1
                                        // + origin, using the unscaled x1, and then by angle about
                                        // the reference point. The ellipse below can then be
                                        // solved as axis-aligned.
                                        if ((int)(_f35fb_ * PrecisionFactor) != 0)
                                        {
                                            double temp_px = FTObject.RotateCoordinate(1, -_f35fb_, px - cx - x1 - origin_x, py - cy - y1 - origin_y) + cx + x1 + origin_x;
                                            double temp_py = FTObject.RotateCoordinate(0, -_f35fb_, px - cx - x1 - origin_x, py - cy - y1 - origin_y) + cy + y1 + origin_y;
                                            px = temp_px;
                                            py = temp_py;
                                        }
                                        // Both checks truncate the angle times PrecisionFactor to an int,
                                        // so values that scale to less than one in magnitude skip
                                        // this step.
                                        if ((int)(angle * PrecisionFactor) != 0)
                                        {
                                            double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                            double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                            px = temp_px;
                                            py = temp_py;
                                        }

                                        // The center is built as in the other cases; rx comes from
                                        // r1 and ry from _f35f9_, each with its own axis scale.
                                        double type_x1 = cx + x1 * scale_x + origin_x;
                                        double type_y1 = cy + y1 * scale_y + origin_y;
                                        double rx = r1 * scale_x;
                                        double ry = _f35f9_ * scale_y;
                                        double x3, y3;
                                        // The edge cases match the circle's, except that top and
                                        // bottom use ry.
                                        if (FTCompare.IsEqual(px, type_x1))
                                        {
                                            x3 = 0;
                                            y3 = py < type_y1 ? -ry : ry;
                                        }
                                        else if (px <= type_x1 - rx)
                                        {
                                            x3 = -rx; y3 = 0;
                                        }
                                        else if (px >= type_x1 + rx)
                                        {
                                            x3 = rx; y3 = 0;
                                        }
                                        else
                                        {
                                            // This loop searches for an x3 on the ellipse whose
                                            // point, turned by _f35fb_ and moved to the center,
                                            // has the same X as the point argument. It starts from
                                            // the cursor's offset from the center.
                                            const double step = 0.001; int iter = 0;
                                            x3 = px - type_x1;
                                            while (true)
                                            {
                                                // This is the upper half of the ellipse equation at
                                                // x3; the loop below may flip it to the lower half.
                                                y3 = System.Math.Sqrt(ry * ry * (1 - x3 * x3 / (rx * rx)));
                                                // x1t is the turned candidate's X plus the center,
                                                // minus point.X; it is zero when the candidate lines
                                                // up with the point. The mirrored candidate (x3,-y3)
                                                // gives x2t.
                                                double x1t = FTObject.RotateCoordinate(1, _f35fb_, x3, y3) - point.X + type_x1;
                                                double y1t = FTObject.RotateCoordinate(0, _f35fb_, x3, y3) - point.Y + type_y1;
                                                double x2t = FTObject.RotateCoordinate(1, _f35fb_, x3, -y3) - point.X + type_x1;
                                                double y2t = FTObject.RotateCoordinate(0, _f35fb_, x3, -y3) - point.Y + type_y1;

                                                // The same sign test as the circle case decides
                                                // which half-ellipse candidate is kept. x1t follows
                                                // that choice.
                                                if (FTCompare.Distance(new PointD(x2t + type_x1, y2t + type_y1), point) < FTCompare.Distance(new PointD(x1t + type_x1, y1t + type_y1), point))
                                                {
                                                    x1t = x2t;
                                                    y3 = -y3;
                                                }
                                                // The loop has converged once the X mismatch is
                                                // under 1E-8.
                                                if (System.Math.Abs(x1t) < 1E-8) break;
                                                // A forward difference with a step of 0.001
                                                // estimates how the mismatch changes with x3.
                                                var dx = x3 + step;
                                                // If the probe would pass the ellipse's X extent,
                                                // the search stops on that extreme with y3 at 0.
                                                if (System.Math.Abs(dx) >= System.Math.Abs(rx))
                                                {
                                                    x3 = System.Math.Sign(x3) * System.Math.Abs(rx);
                                                    y3 = 0;
                                                    break;
                                                }
                                                var y3_1 = System.Math.Sqrt(ry * ry * (1 - dx * dx / (rx * rx)));
                                                var x1s = FTObject.RotateCoordinate(1, _f35fb_, dx, y3_1) - point.X + type_x1;
                                                var y1s = FTObject.RotateCoordinate(0, _f35fb_, dx, y3_1) - point.Y + type_y1;
                                                var x2s = FTObject.RotateCoordinate(1, _f35fb_, dx, -y3_1) - point.X + type_x1;
                                                var y2s = FTObject.RotateCoordinate(0, _f35fb_, dx, -y3_1) - point.Y + type_y1;
                                                if (FTCompare.Distance(new PointD(x2s + type_x1, y2s + type_y1), point) < FTCompare.Distance(new PointD(x1s + type_x1, y1s + type_y1), point))
                                                {
                                                    x1s = x2s;
                                                    y3_1 = -y3_1;
                                                }
                                                // This is a halved Newton step: the slope is (x1s -
                                                // x1t) / step. For x1t 0.4 and x1s 0.4004 the slope
                                                // is 0.4, so x3 falls by 0.4 / 0.4 / 2 = 0.5.
                                                x3 = x3 - x1t / ((x1s - x1t) / step) / 2.0;
                                                if (System.Math.Abs(x3) >= System.Math.Abs(rx))
                                                {
                                                    x3 = System.Math.Sign(x3) * System.Math.Abs(rx);
                                                    y3 = 0;
                                                    break;
                                                }
                                                // iter is tested before it is incremented, so the
                                                // loop ends after at most 102 passes and keeps the
                                                // last x3 and y3.
                                                if (iter++ > 100) break;
                                            }
                                        }

                                        // Every branch, the edge cases included, comes here. The
                                        // offset is turned by _f35fb_ about the center before the
                                        // center is added; the angle turn is not undone.
                                        if ((int)(_f35fb_ * PrecisionFactor) != 0)
                                        {
                                            double temp_x3 = FTObject.RotateCoordinate(1, _f35fb_, x3, y3);
                                            double temp_y3 = FTObject.RotateCoordinate(0, _f35fb_, x3, y3);
                                            x3 = temp_x3;
                                            y3 = temp_y3;
                                        }
                                        hit_point = new PointD(x3 + type_x1, y3 + type_y1);
                                        return true;
                                    }
                            }
                        }
                        catch { }
                        // This point is reached after a caught exception or when the shape type
                        // has no case above.
                        hit_point = new PointD();
                        return false;
                    }

                    /// <summary>
                    /// Picks the endpoint, corner or arc end nearest the cursor as hit_point. Every
                    /// candidate it finds is appended to snap_points, which must be non-null and is
                    /// never cleared. Lines and boxes always succeed, arcs only when the nearer end
                    /// is within tolerance, and other types fail.
                    /// </summary>
                    public bool _f36a0_(PointD point, PointD pref, double rotation, double offset_x, double offset_y, double factor_x, double factor_y, bool check_outside, out PointD hit_point, List<PointD> snap_points, int index, double tolerance, DrawOptions options)
                    {
                        double px = point.X, py = point.Y;
                        double cx = pref.X, cy = pref.Y;
                        double angle = options.ApplyRotation ? rotation : 0;
                        double scale_x = options.ApplyScale ? factor_x : 1;
                        double scale_y = options.ApplyScale ? factor_y : 1;
                        double origin_x = options.ApplyOffset ? offset_x : 0;
                        double origin_y = options.ApplyOffset ? offset_y : 0;
                        switch (type)
                        {
                            case ShapeType.Line:
                            case ShapeType.Polyline:
                                {
                                    // The same segment-index rule as in GetYPoint: index must be
                                    // from 1 to Length-1.
                                    if (type == ShapeType.Polyline && (index < 1 || index >= _f3600_.Length))
                                    {
                                        hit_point = new PointD();
                                        return false;
                                    }

                                    if ((int)(angle * PrecisionFactor) != 0)
                                    {
                                        double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                        double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                        px = temp_px;
                                        py = temp_py;
                                    }

                                    // The segment is loaded into the struct fields and zeroed
                                    // again after use, as in GetYPoint.
                                    if (type == ShapeType.Polyline)
                                    {
                                        x1 = _f3600_[index - 1];
                                        y1 = _f3601_[index - 1];
                                        x2 = _f3600_[index];
                                        y2 = _f3601_[index];
                                    }
                                    double type_x1 = cx + x1 * scale_x + origin_x;
                                    double type_y1 = cy + y1 * scale_y + origin_y;
                                    double type_x2 = cx + x2 * scale_x + origin_x;
                                    double type_y2 = cy + y2 * scale_y + origin_y;
                                    if (type == ShapeType.Polyline)
                                    {
                                        y2 = x2 = y1 = x1 = 0;
                                    }

                                    if (type_x1 > type_x2)
                                    {
                                        double t = type_x1; type_x1 = type_x2; type_x2 = t; t = type_y1; type_y1 = type_y2; type_y2 = t;
                                    }
                                    double x3, y3;
                                    // The nearer end wins, and on a tie the right-hand end does,
                                    // because the test is strict. No tolerance applies, so lines
                                    // always return true.
                                    if (FTCompare.Distance(new PointD(px, py), new PointD(type_x1, type_y1)) < FTCompare.Distance(new PointD(px, py), new PointD(type_x2, type_y2)))
                                    {
                                        x3 = type_x1;
                                        y3 = type_y1;
                                    }
                                    else
                                    {
                                        x3 = type_x2;
                                        y3 = type_y2;
                                    }
                                    // After the swap, the left end is always added first and the
                                    // right end second.
                                    snap_points.Add(new PointD(type_x1, type_y1));
                                    snap_points.Add(new PointD(type_x2, type_y2));

                                    hit_point = new PointD(x3, y3);
                                    return true;
                                }
                            case ShapeType.Rectangle:
                            case ShapeType.FilledRectangle:
                            case ShapeType.Text:
                                {
                                    // The cursor is first moved by the negated angle about the
                                    // reference point, then by the negated _f35fb_ about the
                                    // pivot given by _f1167_ and _f1175_, so that corners can be
                                    // picked on the unrotated box.
                                    if ((int)(angle * PrecisionFactor) != 0)
                                    {
                                        double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                        double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                        px = temp_px;
                                        py = temp_py;
                                    }
                                    if ((int)(_f35fb_ * PrecisionFactor) != 0)
                                    {
                                        double temp_px = FTObject.RotateCoordinate(1, -_f35fb_, px - cx - _f1167_ - origin_x, py - cy - _f1175_ - origin_y) + cx + _f1167_ + origin_x;
                                        double temp_py = FTObject.RotateCoordinate(0, -_f35fb_, px - cx - _f1167_ - origin_x, py - cy - _f1175_ - origin_y) + cy + _f1175_ + origin_y;
                                        px = temp_px;
                                        py = temp_py;
                                    }
                                    // type_x3 and type_y3 are the scaled pivot used to turn the
                                    // corners back. The cursor turn above used the unscaled
                                    // _f1167_ and _f1175_ added to cx and cy.
                                    double type_x1 = cx + x1 * scale_x + origin_x;
                                    double type_y1 = cy + y1 * scale_y + origin_y;
                                    double type_x2 = type_x1 + w * scale_x;
                                    double type_y2 = type_y1 + h * scale_y;
                                    var type_x3 = cx + _f1167_ * scale_x + origin_x;
                                    var type_y3 = cy + _f1175_ * scale_y + origin_y;

                                    // The corners are tried in order: 1 is (x1,y1), 2 is (x2,y2),
                                    // 3 is (x1,y2) and 4 is (x2,y1), with strict tests so that
                                    // ties keep the earlier corner. For box X 0..10, Y 0..4 and a
                                    // cursor at (9,1), corner 2 at about 3.16 beats corner 1 at
                                    // about 9.06, and corner 4 at about 1.41 then wins.
                                    double x3 = type_x1;
                                    double y3 = type_y1;
                                    int corner = 1;
                                    if (FTCompare.Distance(new PointD(px, py), new PointD(type_x2, type_y2)) < FTCompare.Distance(new PointD(px, py), new PointD(x3, y3)))
                                    {
                                        x3 = type_x2;
                                        y3 = type_y2;
                                        corner = 2;
                                    }
                                    if (FTCompare.Distance(new PointD(px, py), new PointD(type_x1, type_y2)) < FTCompare.Distance(new PointD(px, py), new PointD(x3, y3)))
                                    {
                                        x3 = type_x1;
                                        y3 = type_y2;
                                        corner = 3;
                                    }
                                    if (FTCompare.Distance(new PointD(px, py), new PointD(type_x2, type_y1)) < FTCompare.Distance(new PointD(px, py), new PointD(x3, y3)))
                                    {
                                        x3 = type_x2;
                                        y3 = type_y1;
                                        corner = 4;
                                    }
                                    // These hold the two corners not stored in type_x1..type_y2,
                                    // so that all four can be turned the same way.
                                    var _1x = type_x1;
                                    var _1y = type_y2;
                                    var _2x = type_x2;
                                    var _2y = type_y1;
                                    // All four corners are turned by _f35fb_ about the scaled
                                    // pivot, so that the snap points and the result lie on the
                                    // drawn, rotated box.
                                    if ((int)(_f35fb_ * PrecisionFactor) != 0)
                                    {
                                        double temp_x = FTObject.RotateCoordinate(1, _f35fb_, type_x1 - type_x3, type_y1 - type_y3);
                                        double temp_y = FTObject.RotateCoordinate(0, _f35fb_, type_x1 - type_x3, type_y1 - type_y3);
                                        type_x1 = temp_x + type_x3;
                                        type_y1 = temp_y + type_y3;

                                        temp_x = FTObject.RotateCoordinate(1, _f35fb_, type_x2 - type_x3, type_y2 - type_y3);
                                        temp_y = FTObject.RotateCoordinate(0, _f35fb_, type_x2 - type_x3, type_y2 - type_y3);
                                        type_x2 = temp_x + type_x3;
                                        type_y2 = temp_y + type_y3;

                                        temp_x = FTObject.RotateCoordinate(1, _f35fb_, _1x - type_x3, _1y - type_y3);
                                        temp_y = FTObject.RotateCoordinate(0, _f35fb_, _1x - type_x3, _1y - type_y3);
                                        _1x = temp_x + type_x3;
                                        _1y = temp_y + type_y3;

                                        temp_x = FTObject.RotateCoordinate(1, _f35fb_, _2x - type_x3, _2y - type_y3);
                                        temp_y = FTObject.RotateCoordinate(0, _f35fb_, _2x - type_x3, _2y - type_y3);
                                        _2x = temp_x + type_x3;
                                        _2y = temp_y + type_y3;
                                    }
                                    // Snap points are added in corner order 1, 2, 3, 4.
                                    snap_points.Add(new PointD(type_x1, type_y1));
                                    snap_points.Add(new PointD(type_x2, type_y2));
                                    snap_points.Add(new PointD(_1x, _1y));
                                    snap_points.Add(new PointD(_2x, _2y));
                                    // The corner chosen in the unrotated frame is returned at its
                                    // turned position.
                                    if (corner == 1)
                                    {
                                        x3 = type_x1;
                                        y3 = type_y1;
                                    }
                                    else if (corner == 2)
                                    {
                                        x3 = type_x2;
                                        y3 = type_y2;
                                    }
                                    else if (corner == 3)
                                    {
                                        x3 = _1x;
                                        y3 = _1y;
                                    }
                                    else if (corner == 4)
                                    {
                                        x3 = _2x;
                                        y3 = _2y;
                                    }
                                    hit_point = new PointD(x3, y3);
                                    return true;
                                }
                            case ShapeType.Arc:
                                {
                                    if ((int)(angle * PrecisionFactor) != 0)
                                    {
                                        double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                        double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                        px = temp_px;
                                        py = temp_py;
                                    }
                                    // rx and ry are computed but the arc ends below come from
                                    // GetRaw, offset from this center.
                                    double type_x1 = cx + x1 * scale_x + origin_x;
                                    double type_y1 = cy + y1 * scale_y + origin_y;
                                    double rx = r1 * scale_x;
                                    double ry = r1 * scale_y;

                                    // GetRaw's result is added to the center, so _st and _en
                                    // become world positions of the arc's _f2eef_ point and its
                                    // end.
                                    var _st = GetRaw(_f2eef_, scale_x, scale_y);
                                    _st.X += type_x1; _st.Y += type_y1;
                                    var _en = GetRaw(end, scale_x, scale_y);
                                    _en.X += type_x1; _en.Y += type_y1;

                                    // Both ends are added before the tolerance test, so the list
                                    // grows even when the cursor misses.
                                    snap_points.Add(_st);
                                    snap_points.Add(_en);

                                    // The end is used only when it is strictly nearer; a tie keeps
                                    // the start.
                                    if (FTCompare.Distance(new PointD(px, py), _en) < FTCompare.Distance(new PointD(px, py), _st)) _st = _en;

                                    // The cursor must be strictly closer than tolerance. Otherwise
                                    // the case breaks out and the method returns false.
                                    if (FTCompare.Distance(new PointD(px, py), _st) < tolerance)
                                    {
                                        var x3 = _st.X;
                                        var y3 = _st.Y;
                                        hit_point = new PointD(x3, y3);
                                        return true;
                                    }

                                    break;
                                }
                            case ShapeType.EllipticArc:
                                {
                                    // This is the same two-step turn of the cursor as GetYPoint's
                                    // ellipse case: first by _f35fb_ about the unscaled x1, y1
                                    // position, then by angle.
                                    if ((int)(_f35fb_ * PrecisionFactor) != 0)
                                    {
                                        double temp_px = FTObject.RotateCoordinate(1, -_f35fb_, px - cx - x1 - origin_x, py - cy - y1 - origin_y) + cx + x1 + origin_x;
                                        double temp_py = FTObject.RotateCoordinate(0, -_f35fb_, px - cx - x1 - origin_x, py - cy - y1 - origin_y) + cy + y1 + origin_y;
                                        px = temp_px;
                                        py = temp_py;
                                    }
                                    if ((int)(angle * PrecisionFactor) != 0)
                                    {
                                        double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                        double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                        px = temp_px;
                                        py = temp_py;
                                    }
                                    double type_x1 = cx + x1 * scale_x + origin_x;
                                    double type_y1 = cy + y1 * scale_y + origin_y;
                                    double rx = r1 * scale_x;
                                    double ry = _f35f9_ * scale_y;
                                    // GetStretch gives the start and end as unrotated offsets from
                                    // the center.
                                    PointD _st = GetStretch(_f2eef_, scale_x, scale_y, false);
                                    PointD _en = GetStretch(end, scale_x, scale_y, false);
                                    var _1x = _st.X;
                                    var _1y = _st.Y;
                                    var _2x = _en.X;
                                    var _2y = _en.Y;

                                    // _1 and _2 are the turned copies of the start and end. With
                                    // no _f35fb_ turn they equal _st and _en.
                                    if ((int)(_f35fb_ * PrecisionFactor) != 0)
                                    {
                                        _1x = FTObject.RotateCoordinate(1, _f35fb_, _st.X, _st.Y);
                                        _1y = FTObject.RotateCoordinate(0, _f35fb_, _st.X, _st.Y);
                                        _2x = FTObject.RotateCoordinate(1, _f35fb_, _en.X, _en.Y);
                                        _2y = FTObject.RotateCoordinate(0, _f35fb_, _en.X, _en.Y);
                                    }

                                    // The snap points use the turned positions and are added
                                    // whether or not the cursor hits.
                                    snap_points.Add(new PointD(_1x + type_x1, _1y + type_y1));
                                    snap_points.Add(new PointD(_2x + type_x1, _2y + type_y1));

                                    // The nearness test uses the unturned offsets because the
                                    // cursor was also turned back by _f35fb_. On a swap, the
                                    // turned copy is swapped with it.
                                    if (FTCompare.Distance(new PointD(px, py), new PointD(_en.X + type_x1, _en.Y + type_y1)) < FTCompare.Distance(new PointD(px, py), new PointD(_st.X + type_x1, _st.Y + type_y1)))
                                    {
                                        _st = _en;
                                        _1x = _2x;
                                        _1y = _2y;
                                    }

                                    // A hit needs a distance strictly under tolerance, and it
                                    // returns the turned position of the nearer end.
                                    if (FTCompare.Distance(new PointD(px, py), new PointD(_st.X + type_x1, _st.Y + type_y1)) < tolerance)
                                    {
                                        hit_point = new PointD(_1x + type_x1, _1y + type_y1);
                                        return true;
                                    }
                                    break;
                                }
                        }
                        hit_point = new PointD();
                        return false;
                    }

                    /// <summary>
                    /// Hit-tests a marker: it returns true with the marker's world position when
                    /// the turned cursor lies strictly within tolerance of it. Any other shape type
                    /// gives false.
                    /// </summary>
                    public bool _f36a2_(PointD point, PointD pref, double rotation, double offset_x, double offset_y, double factor_x, double factor_y, out PointD hit_point, double tolerance, DrawOptions options)
                    {
                        double px = point.X, py = point.Y;
                        double cx = pref.X, cy = pref.Y;
                        double angle = options.ApplyRotation ? rotation : 0;
                        double scale_x = options.ApplyScale ? factor_x : 1;
                        double scale_y = options.ApplyScale ? factor_y : 1;
                        double origin_x = options.ApplyOffset ? offset_x : 0;
                        double origin_y = options.ApplyOffset ? offset_y : 0;
                        switch (type)
                        {
                            case ShapeType.Marker:
                                {
                                    if ((int)(angle * PrecisionFactor) != 0)
                                    {
                                        double temp_px = FTObject.RotateCoordinate(1, -angle, px - cx - origin_x, py - cy - origin_y) + cx + origin_x;
                                        double temp_py = FTObject.RotateCoordinate(0, -angle, px - cx - origin_x, py - cy - origin_y) + cy + origin_y;
                                        px = temp_px;
                                        py = temp_py;
                                    }
                                    // The marker position is pref plus the scaled x1, y1 plus the
                                    // offset; the marker has no extent of its own.
                                    var type_x1 = cx + x1 * scale_x + origin_x;
                                    var type_y1 = cy + y1 * scale_y + origin_y;
                                    // The test is strict, so a cursor exactly at the tolerance
                                    // distance misses; with tolerance 3, a distance of 3 fails.
                                    if (FTCompare.Distance(new PointD(px, py), new PointD(type_x1, type_y1)) < tolerance)
                                    {
                                        hit_point = new PointD(type_x1, type_y1);
                                        return true;
                                    }

                                    break;
                                }
                        }
                        // This is reached for a miss or for any shape type other than Marker.
                        hit_point = new PointD();
                        return false;
                    }
                }
            }
        }
    }
}
