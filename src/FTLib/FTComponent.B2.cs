using System.Collections.Generic;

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
            // "margin-bottom", default 0; XMLInOut.6), added by GetRealExtent when IncludeMargins is set.
            public double _f3557_ = 0;
            public double _f3558_ = 0;
            public double _f3559_ = 0;
            public double _f355a_ = 0;

            /// <summary>
            /// One item of a product label (label_items); no member of it is read or written.
            /// </summary>
            public class _c1a2_
            {
            }

            public partial class _c1a8_
            {
                public partial struct _s2d_
                {
                    /// <summary>
                    /// Moves the primitive by (dx, dy): its anchor (x1, y1; the centre of circles,
                    /// arcs and ellipses, the corner of boxes and texts), the end point of a line and
                    /// every point of a polyline. Sizes, radii and angles stay. The polyline arrays
                    /// may be shared with the caller that set them (_f3605_), so new ones are made.
                    /// </summary>
                    public void _f36ba_(double dx, double dy)
                    {
                        x1 += dx;
                        y1 += dy;
                        if (type == ShapeType.Line)
                        {
                            x2 += dx;
                            y2 += dy;
                        }
                        else if (type == ShapeType.Polyline && _f3600_ != null && _f3601_ != null)
                        {
                            double[] x = new double[_f3600_.Length];
                            double[] y = new double[_f3601_.Length];
                            for (int i = 0; i < x.Length; i++)
                                x[i] = _f3600_[i] + dx;
                            for (int i = 0; i < y.Length; i++)
                                y[i] = _f3601_[i] + dy;
                            _f3600_ = x;
                            _f3601_ = y;
                        }
                    }
                }
            }
        }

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
        private static ComponentGraphics._c1a8_ AppendAligned(List<ComponentGraphics._c1a8_> layers, FTComponent comp, double x)
        {
            ComponentGraphics._c1a8_ layer = comp.GraphProps.Layers[0].Clone(true, true);
            layer.reference_x += x;
            layers.Add(layer);
            return layer;
        }

        /// <summary>
        /// Appends every layer of a body (valve position or dome) at x, then moves x past the body's
        /// width so the next body follows it, and counts the body in index.
        /// </summary>
        private static void AppendBody(FTComponent body, List<ComponentGraphics._c1a8_> layers, ref double x, ref int index)
        {
            foreach (ComponentGraphics._c1a8_ layer in body.GraphProps.Layers)
            {
                if (layer == null)
                    continue;
                ComponentGraphics._c1a8_ copy = layer.Clone(true, true);
                copy.reference_x += x;
                layers.Add(copy);
            }
            x += body.GraphProps.extent.Width;
            index++;
        }
    }
}
