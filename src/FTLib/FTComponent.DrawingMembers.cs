using System;
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        public partial class ComponentGraphics
        {
            /// <summary>
            /// Set when the component's outline was loaded from a Flash (.swf) file instead of a
            /// bitmap (FT.LoadCircuit).
            /// </summary>
            public bool _f3546_ = false;

            // Margins around the part (file attributes "margin-left", "margin-right", "margin-top",
            // "margin-bottom", default 0; XMLInOut.ComponentReader), added by GetRealExtent when IncludeMargins is set.
            public double _f3557_ = 0;
            public double _f3558_ = 0;
            public double _f3559_ = 0;
            public double _f355a_ = 0;

            /// <summary>
            /// One item of a product label (label_items); no member of it is read or written.
            /// </summary>
            public class LabelItem
            {
            }

            public partial class GraphicsLayer
            {
                public partial struct GraphicPrimitive
                {
                    /// <summary>
                    /// The dpi drawing sizes are laid out for: pens are widened by DpiX / ReferenceDpi on
                    /// finer devices, as the program scales by DpiX / 96 elsewhere (dpi_scale, the RTF
                    /// preview's 96 / dpi).
                    /// </summary>
                    private const double ReferenceDpi = 96.0;

                    /// <summary>
                    /// Draws the primitive. The transform is the one DrawPolyLine and DrawCircle apply
                    /// (their parameters come in the same order): the layer's scale and rotation
                    /// (l_scale_x/_y, l_rotation), then the component's stretch about con_point
                    /// (c_scale_x/_y) and its rotation (c_rotation), then (local + ori_point +
                    /// ref_point + con_point) * zoom + offset. Lines, polylines and boxes go through
                    /// DrawPolyLine (fill, style, end caps); circles, ellipses and arcs through
                    /// DrawCircle, and where it cannot draw them (a tilted ellipse, a filled or
                    /// elliptic arc) as a polygon of GetStretch points; images are drawn into the
                    /// box's device rectangle; texts with DrawString, turned by the text's own and
                    /// the drawing's rotations. Hidden primitives (_f35fc_) and markers (construction
                    /// points) draw nothing. Returns true when something was drawn.
                    /// </summary>
                    public bool Draw(Graphics g, PointD ori_point, PointD ref_point, PointD con_point, double c_scale_x, double l_scale_x,
                        double c_scale_y, double l_scale_y, double c_rotation, double l_rotation, double zoom, PointF offset, DrawOptions options)
                    {
                        if (_f35fc_)
                            return false;
                        try
                        {
                            switch (type)
                            {
                                case ShapeType.Line:
                                    DrawPolyLine(g, ori_point, ref_point, con_point, c_scale_x, c_scale_y, c_rotation, zoom, offset, options, l_scale_x, l_scale_y, l_rotation,
                                        new double[] { x1, x2 }, new double[] { y1, y2 }, color, Color.Transparent, thickness, style, _f345a_, _f345b_, 0, false);
                                    return true;
                                case ShapeType.Polyline:
                                    if (_f3600_ == null || _f3601_ == null || _f3600_.Length < 2)
                                        return false;
                                    DrawPolyLine(g, ori_point, ref_point, con_point, c_scale_x, c_scale_y, c_rotation, zoom, offset, options, l_scale_x, l_scale_y, l_rotation,
                                        _f3600_, _f3601_, color, _f2dd5_, thickness, style, _f345a_, _f345b_, 0, false);
                                    return true;
                                case ShapeType.Rectangle:
                                    DrawPolyLine(g, ori_point, ref_point, con_point, c_scale_x, c_scale_y, c_rotation, zoom, offset, options, l_scale_x, l_scale_y, l_rotation,
                                        new double[] { x1, x2, x2, x1, x1 }, new double[] { y1, y1, y2, y2, y1 }, color, _f2dd5_, thickness, style, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE, 0, false);
                                    return true;
                                case ShapeType.FilledRectangle:
                                    {
                                        string file = image_link;
                                        if (string.IsNullOrEmpty(file))
                                        {
                                            DrawPolyLine(g, ori_point, ref_point, con_point, c_scale_x, c_scale_y, c_rotation, zoom, offset, options, l_scale_x, l_scale_y, l_rotation,
                                                new double[] { x1, x2, x2, x1, x1 }, new double[] { y1, y1, y2, y2, y1 }, color, _f2dd5_, thickness, style, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE, 0, false);
                                            return true;
                                        }
                                        PointD p1 = ToDevice(x1, y1, ori_point, ref_point, con_point, c_scale_x, c_scale_y, c_rotation, zoom, offset, l_scale_x, l_scale_y, l_rotation);
                                        PointD p2 = ToDevice(x2, y2, ori_point, ref_point, con_point, c_scale_x, c_scale_y, c_rotation, zoom, offset, l_scale_x, l_scale_y, l_rotation);
                                        DrawImage(g, Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y), file);
                                        return true;
                                    }
                                case ShapeType.Circle:
                                case ShapeType.Ellipse:
                                case ShapeType.Arc:
                                case ShapeType.EllipticArc:
                                    {
                                        bool arc = type == ShapeType.Arc || type == ShapeType.EllipticArc;
                                        double start = arc ? _f2eef_ : 0.0;
                                        double sweep = arc ? end - _f2eef_ : 360.0;
                                        if (arc && sweep <= 0.0)
                                            sweep += 360.0;
                                        if ((FTCompare.IsEqual(r1, _f35f9_) || (int)(_f35fb_ * PrecisionFactor) == 0)
                                            && DrawCircle(g, ori_point, ref_point, con_point, c_scale_x, l_scale_x, c_scale_y, l_scale_y, c_rotation, l_rotation, zoom, offset,
                                                l_rotation, l_scale_x, l_scale_y, thickness, start, sweep))
                                            return true;
                                        int steps = Math.Max(SharedResources.GridSize, 4) * 4;
                                        bool pie = arc && !FTCompare.ColorEqual(_f2dd5_, Color.Transparent);
                                        int count = steps + 1 + (pie ? 2 : 0);
                                        double[] xs = new double[count], ys = new double[count];
                                        int n = 0;
                                        if (pie)
                                        {
                                            xs[n] = x1;
                                            ys[n++] = y1;
                                        }
                                        for (int i = 0; i <= steps; i++)
                                        {
                                            PointD p = GetStretch(start + sweep * i / steps, 1.0, 1.0, true);
                                            xs[n] = x1 + p.X;
                                            ys[n++] = y1 + p.Y;
                                        }
                                        if (pie)
                                        {
                                            xs[n] = x1;
                                            ys[n++] = y1;
                                        }
                                        DrawPolyLine(g, ori_point, ref_point, con_point, c_scale_x, c_scale_y, c_rotation, zoom, offset, options, l_scale_x, l_scale_y, l_rotation,
                                            xs, ys, color, _f2dd5_, thickness, style, arc && !pie ? _f345a_ : LineEndCap.CAP_NONE, arc && !pie ? _f345b_ : LineEndCap.CAP_NONE, 0, false);
                                        return true;
                                    }
                                case ShapeType.Text:
                                    {
                                        if (_f2f81_ == null || _f2f81_.Length == 0)
                                            return false;
                                        // A symbol text is no text box: each line is drawn at the text's anchor
                                        // (_f1167_, _f1175_) with its alignment, one row of h / lines apart, over
                                        // its own measured width (_f96c_), so that an export records it.
                                        PointD a = ToDevice(_f1167_, _f1175_, ori_point, ref_point, con_point, c_scale_x, c_scale_y, c_rotation, zoom, offset, l_scale_x, l_scale_y, l_rotation);
                                        double sx = Math.Abs(l_scale_x * c_scale_x), sy = Math.Abs(l_scale_y * c_scale_y);
                                        double rot = _f35fb_ + l_rotation + c_rotation;
                                        double row = h * zoom * sy / _f2f81_.Length;
                                        double first = _f35b4_ == _f3550_.Top ? 0 : _f35b4_ == _f3550_.Bottom ? 1 - _f2f81_.Length : (1 - _f2f81_.Length) / 2.0;
                                        System.Drawing.Drawing2D.GraphicsState state = g.Save();
                                        try
                                        {
                                            using (System.Drawing.Drawing2D.Matrix matrix = g.Transform)
                                            {
                                                if ((int)(rot * PrecisionFactor) != 0)
                                                    matrix.RotateAt((float)-rot, new PointF((float)a.X, (float)a.Y));
                                                g.Transform = matrix;
                                                for (int i = 0; i < _f2f81_.Length; ++i)
                                                    DrawString(g, matrix, SharedResources.GetBrush(color), a.X, a.Y + row * (first + i), (_f96c_ != null && i < _f96c_.Length ? _f96c_[i] : w) * zoom * sx, row,
                                                        font_name, _f10d9_ * zoom * sy, _f35b3_, _f35b4_, _f242_, _f2f81_[i], false, false);
                                            }
                                        }
                                        finally
                                        {
                                            g.Restore(state);
                                        }
                                        return true;
                                    }
                            }
                        }
                        catch
                        {
                        }
                        return false;
                    }

                    /// <summary>
                    /// Device position of a local point, with the transform of DrawPolyLine.
                    /// </summary>
                    private static PointD ToDevice(double px, double py, PointD ori_point, PointD ref_point, PointD con_point, double c_scale_x, double c_scale_y,
                        double c_rotation, double zoom, PointF offset, double l_scale_x, double l_scale_y, double l_rotation)
                    {
                        if ((int)(l_scale_x * PrecisionFactor) != 100)
                            px *= l_scale_x;
                        if ((int)(l_scale_y * PrecisionFactor) != 100)
                            py *= l_scale_y;
                        if ((int)(l_rotation * PrecisionFactor) != 0)
                        {
                            double x = px;
                            px = RotateCoordinate(1, l_rotation, x, py);
                            py = RotateCoordinate(0, l_rotation, x, py);
                        }
                        if ((int)(c_scale_x * PrecisionFactor) != 100)
                            px = (px + con_point.X) * c_scale_x - con_point.X;
                        if ((int)(c_scale_y * PrecisionFactor) != 100)
                            py = (py + con_point.Y) * c_scale_y - con_point.Y;
                        if ((int)(c_rotation * PrecisionFactor) != 0)
                        {
                            double x = px;
                            px = RotateCoordinate(1, c_rotation, x + con_point.X, py + con_point.Y) - con_point.X;
                            py = RotateCoordinate(0, c_rotation, x + con_point.X, py + con_point.Y) - con_point.Y;
                        }
                        return new PointD((px + ori_point.X + ref_point.X + con_point.X) * zoom + offset.X, (py + ori_point.Y + ref_point.Y + con_point.Y) * zoom + offset.Y);
                    }
                }
            }

            public partial class FTTextBox
            {
                /// <summary>
                /// The drawing parameters a cached rendering of the box was made with (matchCache
                /// compares them with the current ones).
                /// </summary>
                private class TextCache
                {
                    public double zoom;
                    public double mx;
                    public double my;
                    public double rot;
                    public System.Drawing.Color color;
                }

                /// <summary>
                /// The cached rendering itself: dropped (valid = false, bitmap released) whenever the
                /// text or the cache is invalidated.
                /// </summary>
                private struct RenderCache
                {
                    public bool valid;
                    public System.Drawing.Bitmap bitmap;
                }

                /// <summary>
                /// Attribute a variable text line refers to (variableAttribute); no member is read.
                /// </summary>
                public class AttributeReference
                {
                }
            }
        }

        /// <summary>
        /// Connectors handed out by this component's enumerator so far (GetEnumerator, FTComponent.Types).
        /// </summary>
        public int EnumeratedConnectorCount = 0;

        /// <summary>
        /// Collects every nested member of comp (members of members too) into comps, parents first,
        /// the same order _f38b4_ walks them in.
        /// </summary>
        private static void _f38bb_(FTComponent comp, List<FTComponent> comps)
        {
            if (comp._f388a_ == null)
                return;
            foreach (FTComponent member in comp._f388a_)
            {
                comps.Add(member);
                _f38bb_(member, comps);
            }
        }

        /// <summary>
        /// Adds a copy of the first layer of comp (a valve body part or actuator symbol) to the layers
        /// being composed, moved right by x, and returns the copy so the caller can shift it further
        /// or look up its connectors (ComposeSide, ComposeGraphics).
        /// </summary>
        private static ComponentGraphics.GraphicsLayer AppendAligned(List<ComponentGraphics.GraphicsLayer> layers, FTComponent comp, double x)
        {
            ComponentGraphics.GraphicsLayer layer = comp.GraphProps.Layers[0].Clone(true, true);
            layer.reference_x += x;
            layers.Add(layer);
            return layer;
        }

        /// <summary>
        /// Appends every layer of a body (valve position or dome) at x, then moves x past the body's
        /// width so the next body follows it, and counts the body in index.
        /// </summary>
        private static void AppendBody(FTComponent body, List<ComponentGraphics.GraphicsLayer> layers, ref double x, ref int index)
        {
            foreach (ComponentGraphics.GraphicsLayer layer in body.GraphProps.Layers)
            {
                if (layer == null)
                    continue;
                ComponentGraphics.GraphicsLayer copy = layer.Clone(true, true);
                copy.reference_x += x;
                layers.Add(copy);
            }
            x += body.GraphProps.extent.Width;
            index++;
        }
    }
}
