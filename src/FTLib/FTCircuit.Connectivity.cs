/*
 * Computes a snap correction for components being dragged. It lines their connector pins and shape
 * points up with the pins, wire segments, shape points and grid positions of the other visible
 * components on the active page. It also returns guide segments for the rows and columns that
 * snapped. FindConnectivity first gathers target x and y coordinates from the static components
 * into sets keyed at 1/10000 resolution, and AddSnapPoint feeds extra points into the same sets.
 * Each moving point then goes through FindNearestOffset, which binary-searches the sorted keys,
 * and grid helpers, keeping the closest match per axis below a threshold. The winning offsets are
 * applied to off_x and off_y, and points sharing a snapped row or column are collected at 0.1
 * resolution into guide segments.
 */
#region Using directives

using System;
using System.Drawing;

using System.Collections;
using System.Collections.Generic;

using System.Xml;

using IO = System.IO;
using XML = System.Xml;


#endregion

namespace FTLib {
    /// <summary>
    /// Class representing a circuit diagram.
    /// </summary>
    public partial class FTCircuit {

        #region Public Methods

        /// <summary>
        /// Corrects off_x and off_y so the moved components in comp_list land on the nearest target
        /// within display_g, separately per axis, and returns true when at least one guide array
        /// was built. h_adjacent receives horizontal guides and v_adjacent vertical ones.
        /// Exceptions inside are swallowed, and the result then reflects whichever guides were
        /// assigned before the failure.
        /// </summary>
        public bool FindConnectivity(
          List<FTComponent> comp_list,
          ref double off_x,
          ref double off_y,
          out LineSegmentD[] h_adjacent,
          out LineSegmentD[] v_adjacent,
          double g,
          double border,
          out bool origin_on_grid,
          SnapModes highlight,
          long active_page_id,
          List<PointD> additional_points = null)
        {
            // Outputs start as null and false so the early return and any swallowed exception
            // leave a defined state; the return value is derived from the two arrays alone.
            v_adjacent = h_adjacent = null;
            origin_on_grid = false;
            // Returns before off_x or off_y are touched, so the drag proceeds unsnapped.
            if (comp_list.Count > _f2e1d_) return false; // too many components; takes too long...

            try {
                // The snap threshold is the grid spacing when Grid snapping is on, otherwise
                // border.
                double display_g = ((highlight & SnapModes.Grid) == SnapModes.Grid) ? g : border;
                // minh and minv hold the best absolute distance so far in 1/10000 units; starting
                // at the threshold means only candidates strictly closer than display_g are
                // accepted. off_h and off_v hold the matching signed distance, moving point minus
                // target.
                double minh = display_g * 10000;
                double minv = display_g * 10000;
                double off_h = 0.0;
                double off_v = 0.0;
                
                // Guide rows and columns at 0.1 resolution: v_pos and v_pos_max map an x key to
                // the smallest and largest y on that column, h_pos and h_pos_max map a y key to
                // the smallest and largest x on that row.
                Dictionary<int, double> v_pos = new Dictionary<int, double>(this.Components.Count);
                Dictionary<int, double> v_pos_max = new Dictionary<int, double>(this.Components.Count);
                Dictionary<int, double> h_pos = new Dictionary<int, double>(this.Components.Count);
                Dictionary<int, double> h_pos_max = new Dictionary<int, double>(this.Components.Count);
                // Used as sets: h_comp_pos collects target x values and v_comp_pos target y
                // values, both multiplied by 10000 and truncated; static_comp_points holds target
                // points and edit_comp_points the unmoved pin points of comp_list.
                Dictionary<int, bool> h_comp_pos = new Dictionary<int, bool>(this.Components.Count);
                Dictionary<int, bool> v_comp_pos = new Dictionary<int, bool>(this.Components.Count);
                Dictionary<PointD, bool> static_comp_points = new Dictionary<PointD, bool>(this.Components.Count);
                Dictionary<PointD, bool> edit_comp_points = new Dictionary<PointD, bool>(comp_list.Count);
                
                // Later reused at 0.1 resolution for the origin_on_grid test.
                int h0 = 0;
                int v0 = 0;
                
                // With a single component whose ConnectorCount is 1, its _f3969_ pin without the
                // offset becomes the reference origin (h0, v0); its uses below add the offset.
                // Otherwise the origin stays at 0,0 and the search starts from the offset alone.
                if (comp_list.Count == 1) {
                    FTComponent _source_cmp = comp_list[0];
                    if (_source_cmp.ConnectorCount == 1) {
                        FTConnector pin = _source_cmp._f3969_();
                        if (pin != null) {
                            PointD p = pin._f39c7_;
                            // The cast truncates: a pin at X 1.23456 gives 12345, the same scaling
                            // as the target keys.
                            int p1 = (int)(p.X * 10000.0);
                            int p2 = (int)(p.Y * 10000.0);
                            h0 = p1;
                            v0 = p2;
                        }
                    }
                }
                
                // Primitives collected by _f2eee_; in this method they serve only the Intersection
                // pass over static geometry.
                List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> samples = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>(this.Components.Count * 4);
                // Buffer reused across every GetAllConnectors call.
                List<FTConnector> conn_buffer = new List<FTConnector>();
                
                foreach (FTComponent comp in this.Components) {
                    // The layer index comes from _f38b1_() when _f38b5_ is set, otherwise from the
                    // component; an index outside 0 to 255 or a hidden layer contributes no
                    // targets.
                    int gl = comp._f38b5_ ? comp._f38b1_().GraphProps.layer : comp.GraphProps.layer;
                    if (gl < 0 || gl > 255 || (this.DrawingLayers.Layers[gl] != null && !this.DrawingLayers.Layers[gl].visible)) continue;
                    // Only components on active_page_id qualify; components without a page are
                    // used only when active_page_id is 0 or less.
                    if (comp._f3891_!=null && comp._f3891_.ID != active_page_id) continue;
                    if (comp._f3891_==null && active_page_id>0) continue;

                    // Moved components are excluded so they cannot snap to themselves, as are
                    // _e164_ objects.
                    if (comp.ObjType != FTObject.ObjectType._e164_ && !comp_list.Contains(comp)) {
                        if ((highlight & SnapModes.Connector) != 0) {
                            foreach (FTConnector pin in comp.GetAllConnectors(conn_buffer)) {
                                if (!pin.GraphProps.visible) continue;
                                // Keys are truncated rather than rounded, matching the truncated
                                // keys computed for moving points.
                                int gx = (int)(pin.Origin.X * 10000);
                                int gy = (int)(pin.Origin.Y * 10000);
                                if (!static_comp_points.ContainsKey(pin.Origin)) static_comp_points.Add(pin.Origin, true);
                                if (!h_comp_pos.ContainsKey(gx)) h_comp_pos.Add(gx, true);
                                if (!v_comp_pos.ContainsKey(gy)) v_comp_pos.Add(gy, true);
                                // Wire segments count only when the wire leads to a component that
                                // is not itself being moved, since that geometry would shift with
                                // the drag.
                                if (pin.line != null && pin.connection != null && pin.connection.component != null && !comp_list.Contains(pin.connection.component)) {
                                    foreach (LineSegmentD v in pin.line) {
                                        // Segment coordinates are pin-relative; offsetting by the
                                        // pin origin gives absolute end points.
                                        v.Offset(pin.Origin);
                                        if (!static_comp_points.ContainsKey(v.p1)) static_comp_points.Add(v.p1, true);
                                        if (!static_comp_points.ContainsKey(v.p2)) static_comp_points.Add(v.p2, true);

                                        // A segment with equal X ends is vertical and may add its
                                        // x as a column target, gated by _f3480_; any other
                                        // segment may add its y as a row target, gated by _f3481_.
                                        if (FTCompare.IsEqual(v.p1.X, v.p2.X)) {
                                            if (pin.line._f3480_(v.p1.X + 5.0)) {
                                              gx = (int)(v.p1.X * 10000);
                                              if (!h_comp_pos.ContainsKey(gx)) h_comp_pos.Add(gx, true);
                                            }
                                        }
                                        else {
                                            if (pin.line._f3481_(v.p1.Y + 5.0)) {
                                              gy = (int)(v.p1.Y * 10000);
                                              if (!v_comp_pos.ContainsKey(gy)) v_comp_pos.Add(gy, true);
                                            }
                                        }
                                    }
                                }
                            }
                            if (comp.ObjType == FTObject.ObjectType._e15a_) {
                                // _e15a_ objects also offer their center, stored shifted by -5.0
                                // on both axes like the points from AddSnapPoint.
                                PointD point = new PointD(comp.GraphProps.center.X - 5.0, comp.GraphProps.center.Y - 5.0);
                                int gx = (int)(point.X * 10000);
                                int gy = (int)(point.Y * 10000);
                                if (!static_comp_points.ContainsKey(point)) static_comp_points.Add(point, true);
                                if (!h_comp_pos.ContainsKey(gx)) h_comp_pos.Add(gx, true);
                                if (!v_comp_pos.ContainsKey(gy)) v_comp_pos.Add(gy, true);
                            }
                        }
                        // Shape targets are gathered for any nonzero snap mode; _f2eee_ receives
                        // the mode, the target sets and samples for each primitive.
                        if (highlight != 0) {
                            // Gather border data for snapping H-cell and V-cell boundaries to components...
                            try {
                                // Each branch indexes Layers[0] and Primitives[0] and may throw on
                                // empty data. The surrounding empty catch then drops the rest of
                                // this component's snap targets without stopping the loop.
                                if (comp.IsConnectionLine) _f2eee_(highlight, h_comp_pos, v_comp_pos, static_comp_points, samples, comp, comp.GraphProps.Layers[0], comp.GraphProps.Layers[0].Primitives[0]);
                                if (comp.ObjType == FTObject.ObjectType._e15d_) _f2eee_(highlight, h_comp_pos, v_comp_pos, static_comp_points, samples, comp, comp.GraphProps.Layers[0], comp.GraphProps.Layers[0].Primitives[0]);
                                if (comp.ObjType == FTObject.ObjectType._e161_) {
                                    // _e161_ objects need at least two primitives and EndPoint
                                    // mode; the first point of each of the first two primitives is
                                    // added through _f2eeb_.
                                    if (comp.GraphProps.Layers[0].get_prim_count > 1 && (highlight & SnapModes.EndPoint) != 0) {
                                        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr = comp.GraphProps.Layers[0].Primitives[0];
                                        _f2eeb_(comp, pr.x1, pr.y1, h_comp_pos, v_comp_pos, static_comp_points);
                                        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr2 = comp.GraphProps.Layers[0].Primitives[1];
                                        _f2eeb_(comp, pr2.x1, pr2.y1, h_comp_pos, v_comp_pos, static_comp_points);
                                    }
                                }
                                
                                // Plain components with _f38a8_ unset contribute every primitive
                                // of every layer except those flagged _f35f7_.
                                if (comp.ObjType == FTObject.ObjectType.Component && !comp._f38a8_) {
                                    foreach (FTComponent.ComponentGraphics.GraphicsLayer lyr in comp.GraphProps.Layers) {
                                        if (lyr.get_prim_count > 0) {
                                            foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr in lyr.Primitives) {
                                                if (pr._f35f7_) continue;
                                                _f2eee_(highlight, h_comp_pos, v_comp_pos, static_comp_points, samples, comp, lyr, pr);
                                            }
                                        }
                                    }
                                }
                                if (comp.ObjType == FTObject.ObjectType._e15c_ || comp.ObjType == FTObject.ObjectType.Bitmap) {
                                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr = comp.GraphProps.Layers[0].Primitives[0];
                                    _f2eee_(highlight, h_comp_pos, v_comp_pos, static_comp_points, samples, comp, comp.GraphProps.Layers[0], pr);
                                }
                                // Text, and any component with a text box, is passed with a null
                                // layer and an empty primitive.
                                if (comp.ObjType == FTObject.ObjectType.Text || comp.GraphProps.text_box!=null) {
                                    _f2eee_(highlight, h_comp_pos, v_comp_pos, static_comp_points, samples, comp, null, new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive());
                                }
                                if (comp.ObjType == FTObject.ObjectType._e15e_) {
                                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr = comp.GraphProps.Layers[0].Primitives[0];
                                    _f2eee_(highlight, h_comp_pos, v_comp_pos, static_comp_points, samples, comp, comp.GraphProps.Layers[0], pr);
                                }
                            }
                            catch {}
                        }
                    }
                }
                
                // All-false drawing options for the _f370b_ intersection call.
                FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions flags = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(false, false, false, false, false, false, false);
                // Extra points form a polyline: EndPoint adds each vertex, MidPoint each segment
                // midpoint, Intersection each crossing of segment j with segments k from j onward.
                // An exception abandons the remaining points but keeps those already added.
                try {
                    if (additional_points != null) {
                        if (highlight != 0) {
                            for (int j = 0; j < additional_points.Count; j++) {
                                PointD v = additional_points[j];
                                if ((highlight & SnapModes.EndPoint) != 0) AddSnapPoint(h_comp_pos, v_comp_pos, static_comp_points, v);
                                if ((highlight & SnapModes.MidPoint) != 0 && j < additional_points.Count - 1) {
                                    PointD v2 = additional_points[j + 1];
                                    AddSnapPoint(h_comp_pos, v_comp_pos, static_comp_points, new PointD((v.X + v2.X) / 2, (v.Y + v2.Y) / 2));
                                }
                                if ((highlight & SnapModes.Intersection) != 0 && j < additional_points.Count - 1) {
                                    PointD v2 = additional_points[j + 1];
                                    LineSegmentD z = new LineSegmentD(v, v2);
                                    // k starts at j, so each segment is also tested against itself
                                    // and against the next segment, which shares a vertex with it.
                                    for (int k = j; k < additional_points.Count - 1; k++) {
                                        PointD v3 = additional_points[k];
                                        PointD v4 = additional_points[k + 1];
                                        LineSegmentD z2 = new LineSegmentD(v3, v4);
                                        if (z.IntersectsWith(z2)) {
                                            PointD pop = GeometryMath.IntersectLines(z, z2);
                                            AddSnapPoint(h_comp_pos, v_comp_pos, static_comp_points, new PointD(pop));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }

                // Samples are wrapped in a temporary one-layer component, and _f370b_ is called
                // with the current origin (h0 and v0 back in drawing units plus the offset) and
                // display_g; a found point is added, shifted by +5.0, through _f2eeb_.
                if ((highlight & SnapModes.Intersection) != 0) {
                    if (samples.Count > 1) {
                        List<PointD> intersect_list = new List<PointD>();
                        FTComponent samples1 = new FTComponent(FTObject.ObjectType.Component);
                        samples1.GraphProps.AddLayer("default");
                        samples1.GraphProps.Layers[0]._f36f8_(samples.ToArray());

                        PointD point;
                        List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> list = samples1.GraphProps.Layers[0]._f370b_(new PointD(((double)h0) / 10000 + off_x, ((double)v0) / 10000 + off_y), new PointD(0, 0), out point, intersect_list, display_g, flags);

                        if (list != null && list.Count > 0) _f2eeb_(samples1, point.X + 5.0, point.Y + 5.0, h_comp_pos, v_comp_pos, static_comp_points);
                    }
                }
                // Sorted so FindNearestOffset can binary-search them.
                ArrayList h_pos_coords = new ArrayList(h_comp_pos.Keys);
                ArrayList v_pos_coords = new ArrayList(v_comp_pos.Keys);
                h_pos_coords.Sort();
                v_pos_coords.Sort();
                
                // Each visible pin of a moved component is tested at its dragged position; the
                // running minima keep the closest x match and the closest y match over all pins,
                // independently.
                foreach (FTComponent comp in comp_list) {
                    foreach (FTConnector con in comp.GetAllConnectors(conn_buffer)) {
                        if (!con.GraphProps.visible) continue;
                        PointD point = con._f39c7_ + new SizeD(off_x, off_y);
                        // The unmoved point is stored, and the offset is re-applied once the
                        // correction is known.
                        if (!edit_comp_points.ContainsKey(con._f39c7_)) edit_comp_points.Add(con._f39c7_, true);
                        int gx = (int)(point.X * 10000);
                        int gy = (int)(point.Y * 10000);
                        FindNearestOffset(ref minh, ref off_h, h_pos_coords, gx);
                        FindNearestOffset(ref minv, ref off_v, v_pos_coords, gy);
                        // In Grid mode _f2ee7_ receives the center of the pin's extent and the
                        // same running minima, so it can replace the target match and can set
                        // origin_on_grid.
                        if ((highlight & SnapModes.Grid) == SnapModes.Grid) _f2ee7_(new PointD(point.X + con.GraphProps.extent.Width / 2, point.Y + con.GraphProps.extent.Height / 2), g, ref off_h, ref off_v, ref minh, ref minv, ref origin_on_grid);
                    }

                    // Only top-level components offer shape points in Grid mode; grouped members
                    // are skipped.
                    if ((highlight & SnapModes.Grid) == SnapModes.Grid && comp.GroupParent == null) {
                        if (comp.ObjType == FTObject.ObjectType._e15b_) {
                            // _e15b_ uses its size before the move, giving four corners at plus or
                            // minus half width and half height.
                            double bz = comp.GraphProps.extentBeforeMove.Width / 2.0;
                            double cb = comp.GraphProps.extentBeforeMove.Height / 2.0;
                            SnapShapePoint(comp, -bz, -cb, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                            SnapShapePoint(comp, bz, -cb, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                            SnapShapePoint(comp, -bz, cb, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                            SnapShapePoint(comp, bz, cb, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                        }
                        else {
                            // A missing layer or primitive throws, and the empty catch skips the
                            // rest of this component.
                            try {
                                if (comp.IsConnectionLine) {
                                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr = comp.GraphProps.Layers[0].Primitives[0];
                                    SnapShapePoint(comp, pr.x1, pr.y1, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, pr.x2, pr.y2, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                }
                                if (comp.ObjType == FTObject.ObjectType._e161_) {
                                    if (comp.GraphProps.Layers[0].get_prim_count > 1) {
                                        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr = comp.GraphProps.Layers[0].Primitives[0];
                                        SnapShapePoint(comp, pr.x1, pr.y1, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr2 = comp.GraphProps.Layers[0].Primitives[1];
                                        SnapShapePoint(comp, pr2.x1, pr2.y1, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    }
                                }
                                if (comp.ObjType == FTObject.ObjectType._e15c_ || comp.ObjType == FTObject.ObjectType.Bitmap) {
                                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr = comp.GraphProps.Layers[0].Primitives[0];
                                    SnapShapePoint(comp, pr.x1, pr.y1, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, pr.x2, pr.y2, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, pr.x1, pr.y2, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, pr.x2, pr.y1, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                }
                                // Text-like objects use the four corners of their current extent.
                                if (comp.ObjType == FTObject.ObjectType.Text || comp.GraphProps.text_box!=null || comp.ObjType == FTObject.ObjectType._e163_ || comp.ObjType == FTObject.ObjectType._e162_) {
                                    SnapShapePoint(comp, -comp.GraphProps.extent.Width / 2, -comp.GraphProps.extent.Height / 2, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, comp.GraphProps.extent.Width / 2, comp.GraphProps.extent.Height / 2, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, -comp.GraphProps.extent.Width / 2, +comp.GraphProps.extent.Height / 2, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, +comp.GraphProps.extent.Width / 2, -comp.GraphProps.extent.Height / 2, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                }
                                // _e15e_ offers its first point plus four points at plus or minus
                                // _f35f9_ in y and plus or minus r1 in x.
                                if (comp.ObjType == FTObject.ObjectType._e15e_) {
                                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr = comp.GraphProps.Layers[0].Primitives[0];
                                    SnapShapePoint(comp, pr.x1, pr.y1, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, pr.x1, pr.y1 + pr._f35f9_, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, pr.x1, pr.y1 - pr._f35f9_, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, pr.x1 + pr.r1, pr.y1, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                    SnapShapePoint(comp, pr.x1 - pr.r1, pr.y1, off_x, off_y, g, h_pos_coords, v_pos_coords, ref minh, ref minv, ref off_h, ref off_v);
                                }
                            }
                            catch {}
                        }
                    }
                }
                // Snap to grid based edit/static component wires and pins.
                if (minh < display_g * 10000 || minv < display_g * 10000) {
                    // Each axis is corrected only if its own best match beat the threshold, so one
                    // axis can snap while the other stays free.
                    bool minimize = minh < display_g * 10000, minimize2 = minv < display_g * 10000;
                    if (minimize) {
                        // off_h is the moving point minus the target in 1/10000 units, so the
                        // correction is its negation. Example: a pin at x 12.3456 (key 123456)
                        // nearest to target 123400 gives off_h 56; off_x drops by 0.0056 and the
                        // pin lands on 12.34.
                        off_h = -off_h / 10000;
                        off_x += off_h;
                    }
                    if (minimize2) {
                        off_v = -off_v / 10000;
                        off_y += off_v;
                    }
                    // Each moved pin at its corrected position starts a row keyed by its y when y
                    // snapped, and a column keyed by its x when x snapped, with min and max both
                    // set to that pin; the first pin per key wins.
                    foreach (PointD v in edit_comp_points.Keys) {
                        PointD point = v + new SizeD(off_x, off_y);
                        int gx = (int)System.Math.Round(point.X * 10, 0);
                        int gy = (int)System.Math.Round(point.Y * 10, 0);
                        if (minimize2 && !h_pos.ContainsKey(gy)) {
                            h_pos.Add(gy, point.X);
                            h_pos_max.Add(gy, point.X);
                        }
                        if (minimize && !v_pos.ContainsKey(gx)) {
                            v_pos.Add(gx, point.Y);
                            v_pos_max.Add(gx, point.Y);
                        }
                    }
                    // Converts the origin from 1/10000 units, offset included, to the 0.1
                    // resolution of the guide keys.
                    double max = (h0 + off_x * 10000) / 1000, may = (v0 + off_y * 10000) / 1000;
                    // Math.Round rounds halves to even by default; nudging away from zero by 1e-10
                    // makes 2.5 round to 3 and -2.5 to -3.
                    h0 = (int)System.Math.Round(max + System.Math.Sign(max) * 1e-10); // Avoid rounding issues...
                    v0 = (int)System.Math.Round(may + System.Math.Sign(may) * 1e-10);
                    // Static points on a snapped row or column stretch that guide's extent; points
                    // on any other row or column are ignored.
                    foreach (PointD v in static_comp_points.Keys) {
                        int gx = (int)System.Math.Round(v.X * 10);
                        int gy = (int)System.Math.Round(v.Y * 10);
                        if (gx == h0 && gy == v0) origin_on_grid = true; // Indicates whether the origin is on a grid position.
                        if (minimize2 && h_pos.ContainsKey(gy)) {
                            // Since a guide's min never exceeds its max, a point below the min
                            // cannot also lie above the max, so else-if is enough.
                            if (v.X < (double)h_pos[gy])
                                h_pos[gy] = v.X;
                            else if (v.X > (double)h_pos_max[gy])
                                h_pos_max[gy] = v.X;
                        }
                        if (minimize && v_pos.ContainsKey(gx)) {
                            if (v.Y < (double)v_pos[gx])
                                v_pos[gx] = v.Y;
                            else if (v.Y > (double)v_pos_max[gx])
                                v_pos_max[gx] = v.Y;
                        }
                    }
                    // Column keys divide by 10 back to drawing units; each guide is vertical at
                    // that x, spans min to max y, and is shifted by +5.0 on both axes.
                    if (v_pos.Count > 0) {
                        v_adjacent = new LineSegmentD[v_pos.Count];
                        int ix = 0;
                        foreach (int gx in v_pos.Keys) {
                            double x = gx / 10.0;
                            v_adjacent[ix++] = new LineSegmentD(new PointD(x + 5.0, (double)v_pos[gx] + 5.0), new PointD(x + 5.0, (double)v_pos_max[gx] + 5.0));
                        }
                    }
                    // Row guides likewise run horizontally at the row's y from min to max x; the
                    // loop variable holds a y key despite its name.
                    if (h_pos.Count > 0) {
                        h_adjacent = new LineSegmentD[h_pos.Count];
                        int ix = 0;
                        foreach (int gx in h_pos.Keys) {
                            double x = gx / 10.0;
                            h_adjacent[ix++] = new LineSegmentD(new PointD((double)h_pos[gx] + 5.0, x + 5.0), new PointD((double)h_pos_max[gx] + 5.0, x + 5.0));
                        }
                    }
                }
            }
            catch { }
            // A false result does not mean off_x and off_y are unchanged; a correction can be
            // applied without producing any guide.
            return v_adjacent != null || h_adjacent != null;
        }

        /// <summary>
        /// Registers an extra snap target after shifting it by -5.0 on both axes, storing the point
        /// and its x and y keys scaled by 10000 and truncated.
        /// </summary>
        private static void AddSnapPoint(Dictionary<int, bool> h_comp_pos, Dictionary<int, bool> v_comp_pos, Dictionary<PointD, bool> static_comp_points, PointD v) {
            v.Offset(-5.0, -5.0);

            // Duplicates are detected on the shifted point; a point already present adds no keys.
            if (!static_comp_points.ContainsKey(v)) {
                static_comp_points.Add(v, true);
                
                int xx = (int)(v.X * 10000);
                int yy = (int)(v.Y * 10000);
                if (!h_comp_pos.ContainsKey(xx)) h_comp_pos.Add(xx, true);
                if (!v_comp_pos.ContainsKey(yy)) v_comp_pos.Add(yy, true);
            }
        }
        
        /// <summary>
        /// Finds the entry of sorted pos nearest to v and, if its distance beats min_abs, stores
        /// the signed difference v minus target in temp and its size in min_abs. Callers share
        /// these across many calls to keep the overall best; an empty pos leaves both unchanged.
        /// </summary>
        private static void FindNearestOffset(ref double min_abs, ref double temp, ArrayList pos, int v) {
            // With more than two entries, a binary search narrows to neighbours with pos[left] < v
            // <= pos[right], or to the first or last pair when v lies outside the range.
            if (pos.Count > 2) {
                int left = 0, right = pos.Count - 1;
                while (left < right - 1) {
                    int mid = (left + right) / 2;
                    if (v > (int)pos[mid])
                        left = mid;
                    else
                        right = mid;
                }
                // Example: pos 100, 200, 300, 400 and v 260 narrow to 200 and 300; dl is 60 and dr
                // is -40, so mn is -40, meaning the target lies 40 above v. Equal distances pick
                // the right neighbour.
                double dl = v - (int)pos[left], dr = v - (int)pos[right];
                double mn = System.Math.Abs(dl) < System.Math.Abs(dr) ? dl : dr;
                // The comparison is strict, so a tie with an earlier best keeps the earlier match.
                if (System.Math.Abs(mn) < min_abs) {
                    temp = mn;
                    min_abs = System.Math.Abs(temp);
                }
            }
            else {
                // Up to two entries are scanned directly under the same strict comparison.
                foreach (int v1 in pos) {
                    double dif;
                    if ((dif = System.Math.Abs(v - v1)) < min_abs) {
                        min_abs = dif;
                        temp = v - v1;
                    }
                }
            }
        }

        #endregion
    }
}
