/*
 * Handles hit testing and snapping for one graphics layer. It can shift the layer's primitives and
 * connectors, look up or pick connectors, pick primitives by point, line or rectangle, and snap a
 * point to primitives or to a crossing of two primitives. All these picks except FindConnector
 * return an empty result unless the needed collection exists and visible is true. The primitive
 * tests forward the caller's origin o shifted by reference_x/reference_y, plus the layer's
 * rotation, _fdcd_/_fdce_ and _f247_/_f248_, into each primitive's own test, so every primitive is
 * tested with the same placement. The snapping methods keep the candidate closest to the query
 * point, and only if it is closer than tolerance. Several of them add points to the caller's
 * snap_points list, so that list must be non-null.
 */
using FTLib;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.CodeDom;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTLib {
    public partial class FTComponent : FTObject, System.Collections.IEnumerable {
        public partial class ComponentGraphics {
            public partial class GraphicsLayer {
                /// <summary>
                /// Moves each primitive by (dx, dy) and shifts each connector's _f3997_ by the same
                /// amount. It then clears _f36d6_ and returns true only if the layer holds at least
                /// one primitive. The loop bound is get_prim_count, so that count must not exceed
                /// the length of _f36cf_.
                /// </summary>
                public bool _f36ba_(double dx, double dy) {
                    for (int i = 0; i < get_prim_count; i++)
                        _f36cf_[i].Move(dx, dy);

                    // Connectors are optional; with a null collection only the primitives move.
                    if (_f36d1_ != null)
                        foreach (FTConnector connector in _f36d1_)
                            connector.GraphProps._f3997_ += new SizeD(dx, dy);
                    _f36d6_ = false;
                    // The return value depends only on the primitive count, so a layer with
                    // connectors but no primitives still reports false.
                    return get_prim_count > 0;
                }

                /// <summary>
                /// Scans the connectors in order and returns the first one whose domain equals
                /// type, so with duplicates the earliest wins. A null collection, no match, or any
                /// exception thrown during the scan all give null.
                /// </summary>
                public FTConnector FindConnector(FTObject.Domain type) {
                    try {
                        if (_f36d1_ != null)
                            foreach (FTConnector connector in _f36d1_)
                                if (connector.domain == type)
                                    return connector;
                    } catch {
                    }

                    return null;
                }

                /// <summary>
                /// Picks a connector by its centre, which is Origin plus half its extent. For
                /// example, Origin (10, 20) with extent 4 × 6 gives a centre of (12, 23). The first
                /// centre that NearlyEqual accepts within tolerance is returned.
                /// </summary>
                public FTConnector _ff33_(PointD point, PointD o, out PointD hit_point,
                    double tolerance, DrawOptions options) {
                    // hit_point stays (0, 0) only when the layer is hidden or has no connectors.
                    // Otherwise it is overwritten for every connector tested, so on a miss it
                    // holds the last connector's centre.
                    hit_point = new PointD();
                    FTConnector found = null;
                    if (_f36d1_ != null && visible) {
                        // These five fields are saved before being reset to match options. They
                        // are restored after the loop, which the break at the match still reaches,
                        // so the layer keeps its own values after the call.
                        double saved_rotation = rotation,
                            saved_scale_x = _f247_,
                            saved_scale_y = _f248_,
                            saved_offset_x = _fdcd_,
                            saved_offset_y = _fdce_;
                        if (!options.ApplyOffset)
                            _fdcd_ = _fdce_ = 0;
                        if (!options.ApplyRotation)
                            rotation = 0;
                        if (!options.ApplyScale)
                            _f247_ = _f248_ = 1;

                        foreach (FTConnector connector in _f36d1_) {
                            hit_point = new PointD(connector.Origin.X + connector.GraphProps.extent.Width / 2, connector.Origin.Y + connector.GraphProps.extent.Height / 2);
                            if (FTCompare.NearlyEqual(hit_point, point, tolerance)) {
                                found = connector;
                                break;
                            }
                        }

                        rotation = saved_rotation;
                        _f247_ = saved_scale_x;
                        _f248_ = saved_scale_y;
                        _fdcd_ = saved_offset_x;
                        _fdce_ = saved_offset_y;
                    }

                    return found;
                }

                /// <summary>
                /// Collects every connector whose centre lies inside rect, with all four edges
                /// inclusive. For example, with X = 0 and Width = 10, centres with X from 0 through
                /// 10 are kept. The list keeps the collection order and is empty, never null, when
                /// nothing matches.
                /// </summary>
                public List<FTConnector> _f3708_(RectangleD rect, PointD o, DrawOptions options) {
                    List<FTConnector> result = new List<FTConnector>();
                    if (_f36d1_ != null && visible) {
                        double saved_rotation = rotation, saved_scale_x = _f247_, saved_scale_y = _f248_, saved_offset_x = _fdcd_, saved_offset_y = _fdce_;
                        if (!options.ApplyOffset) _fdcd_ = _fdce_ = 0;
                        if (!options.ApplyRotation) rotation = 0;
                        if (!options.ApplyScale) _f247_ = _f248_ = 1;
                        foreach (FTConnector connector in _f36d1_) {
                            PointD center = new PointD(connector.Origin.X + connector.GraphProps.extent.Width / 2, connector.Origin.Y + connector.GraphProps.extent.Height / 2);
                            if ((center.X >= rect.X) && (center.X <= (rect.X + rect.Width)) && (center.Y >= rect.Y) && (center.Y <= (rect.Y + rect.Height)))
                                result.Add(connector);
                        }

                        rotation = saved_rotation;
                        _f247_ = saved_scale_x;
                        _f248_ = saved_scale_y;
                        _fdcd_ = saved_offset_x;
                        _fdce_ = saved_offset_y;
                    }

                    return result;
                }

                /// <summary>
                /// Line hit test: returns the first primitive, in collection order, whose HitTest
                /// accepts line, and HitTest fills hit_point and index. The first match wins even
                /// if a later primitive lies closer.
                /// </summary>
                public GraphicPrimitive _f3579_(LineSegmentD line, PointD o, out PointD hit_point, out int index,
                    bool allow_line_crossing,
                    int max_allowed_poly_intersections, double tolerance, DrawOptions options) {
                    if (_f36cf_ != null && visible)
                        foreach (GraphicPrimitive prim in _f36cf_)
                            if (prim.HitTest(line, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_,
                                _fdce_, _f247_, _f248_, out hit_point, out index, allow_line_crossing,
                                max_allowed_poly_intersections, tolerance, options))
                                return prim;
                    // On a miss the result is a new GraphicPrimitive rather than null, with
                    // hit_point (0, 0) and index 0, so callers cannot detect a miss by a null
                    // check. Any values HitTest wrote to the outputs are replaced here.
                    hit_point = new PointD();
                    index = 0;
                    return new GraphicPrimitive();
                }

                /// <summary>
                /// Tests only the supplied prim, not the layer's collection, with the bounding-box
                /// flag off. The layer must still be visible and have a non-null primitive
                /// collection, or the result is a miss.
                /// </summary>
                public GraphicPrimitive _f3709_(GraphicPrimitive prim, PointD point, PointD o, out PointD hit_point, out int index,
                    double tolerance, DrawOptions options) {
                    bool dummy;
                    if (_f36cf_ != null && visible)
                        if (prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_,
                            _fdce_, _f247_, _f248_, false, out hit_point, out dummy, out index,
                            tolerance, options))
                            return prim;
                    hit_point = new PointD();
                    index = 0;
                    return new GraphicPrimitive();
                }

                /// <summary>
                /// Point hit test where the first primitive accepted by _f368e_ wins, not the
                /// nearest one. The bounding-box argument is false.
                /// </summary>
                public GraphicPrimitive _f3579_(PointD point, PointD o, out PointD hit_point, out int index,
                    double tolerance, DrawOptions options) {
                    if (_f36cf_ != null && visible) {
                        bool dummy;
                        foreach (GraphicPrimitive prim in _f36cf_)
                            if (prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_,
                                _fdce_, _f247_, _f248_, false, out hit_point, out dummy, out index,
                                tolerance, options))
                                return prim;
                    }

                    hit_point = new PointD();
                    index = 0;
                    return new GraphicPrimitive();
                }

                /// <summary>
                /// Returns the primitive whose reported hit point lies nearest to point among all
                /// primitives that accept it. The strict less-than keeps the earlier primitive on a
                /// tie.
                /// </summary>
                public GraphicPrimitive _f3579_(PointD point, PointD o, bool consider_bounding_box, out PointD hit_point,
                    double tolerance, DrawOptions options) {
                    int test_index;
                    if (_f36cf_ != null && visible) {
                        PointD local_hit_point = new PointD();
                        // Starting at 1e7 means a hit whose point lies that far or farther from
                        // point is never chosen.
                        double best_distance = 1e7;
                        GraphicPrimitive result = new GraphicPrimitive();

                        foreach (GraphicPrimitive prim in _f36cf_) {
                            if (prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y),
                                rotation, _fdcd_, _fdce_, _f247_, _f248_,
                                consider_bounding_box, out hit_point, out bool dummy2, out test_index,
                                tolerance, options)) {
                                double test_distance = FTCompare.Distance(point, hit_point);
                                if (test_distance < best_distance) {
                                    best_distance = test_distance;
                                    result = prim;
                                    local_hit_point = hit_point;
                                }
                            }
                        }

                        // When nothing is hit, local_hit_point is still its initial (0, 0) and
                        // result is a fresh GraphicPrimitive.
                        hit_point = local_hit_point;
                        return result;
                    }

                    hit_point = new PointD();
                    return new GraphicPrimitive();
                }

                /// <summary>
                /// Returns every primitive whose extent from GetRealExtent intersects rect, in
                /// collection order. The last argument tells GetRealExtent whether Hatching is set.
                /// </summary>
                public List<GraphicPrimitive> _f370a_(Graphics g, RectangleD rect, PointD o, DrawOptions options) {
                    List<GraphicPrimitive> lista = new List<GraphicPrimitive>();

                    if (_f36cf_ != null && visible) {
                        foreach (GraphicPrimitive prim in _f36cf_) {
                            RectangleD extent = prim.GetRealExtent(0, 1, 1, this.Hatching != null);

                            if (rect.IntersectsWith(new RectangleD(extent.X + _fdcd_ * 0, extent.Y + _fdce_ * 0, extent.Width, extent.Height))) {
                                lista.Add(prim);
                            }
                        }
                    }

                    return lista;
                }

                /// <summary>
                /// Searches for a point where two non-text primitives meet near point. For each
                /// primitive hit near point, every later primitive is tested at that hit spot, and
                /// a matching pair is refined by an iterative search, then verified. A pair is kept
                /// if its meeting point lies closer to point than tolerance and than any earlier
                /// pair. On success the list holds exactly prim1 and prim2; otherwise it is empty
                /// and hit_point is (0, 0).
                /// </summary>
                public List<GraphicPrimitive> _f370b_(PointD point, PointD o, out PointD hit_point,
                    List<PointD> snap_points, double tolerance, DrawOptions options) {
                    int index1 = 0, index2 = 0;
                    if (_f36cf_ != null && visible) {
                        PointD local_hit_point = new PointD();
                        double best_distance = tolerance;
                        List<GraphicPrimitive> result = new List<GraphicPrimitive>(2);
                        // Using j > i tries each unordered pair once, with the earlier primitive
                        // in the collection as prim1.
                        for (int i = 0; i < _f36cf_.Length; i++) {
                            GraphicPrimitive prim1 = _f36cf_[i];
                            if (prim1.shape_type == GraphicPrimitive.ShapeType.Text)
                                continue;
                            if (prim1._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y),
                                rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                out hit_point, out bool dummy1, out index1, tolerance, options)) {
                                // The inner search overwrites hit_point, so prim1's hit spot is
                                // saved here and restored for each j.
                                PointD temp_hit_point = hit_point;
                                for (int j = i + 1; j < _f36cf_.Length; j++) {
                                    hit_point = temp_hit_point;
                                    GraphicPrimitive prim2 = _f36cf_[j];
                                    if (prim2.shape_type == GraphicPrimitive.ShapeType.Text)
                                        continue;
                                    PointD hit_point2 = point;
                                    // prim2 is tested at prim1's hit spot rather than at point, so
                                    // both primitives must pass near the same spot. The Equals
                                    // check stops a primitive from pairing with an equal copy of
                                    // itself.
                                    if (!prim1.Equals(prim2) &&
                                        prim2._f368e_(hit_point,
                                            new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_, _fdce_,
                                            _f247_, _f248_, false,
                                            out hit_point2, out dummy1, out index2, tolerance, options)) {
                                        // Two Line primitives whose x1/y1-to-x2/y2 directions give
                                        // the same Atan2 angle are skipped. Their gap does not
                                        // change along X, so there is no crossing to search for.
                                        if (!((prim1.shape_type == GraphicPrimitive.ShapeType.Line) &&
                                              (prim1.shape_type == prim2.shape_type) &&
                                              FTCompare.IsEqual(Math.Atan2(prim1.y1 - prim1.y2, prim1.x1 - prim1.x2),
                                                  Math.Atan2(prim2.y1 - prim2.y2, prim2.x1 - prim2.x2)))) {
                                            // d1 holds the previous pass's gap. A pass whose gap
                                            // is not smaller than d1 counts as a miss.
                                            double d1 = FTCompare.Distance(hit_point, hit_point2);
                                            double next_x = hit_point.X, temp_x;
                                            PointD upper = hit_point, lower = hit_point;
                                            double delta_h = 0.001, delta_d, prev_distance;
                                            int iterations = 0, misses = 0;
                                            // Each pass projects the current X through prim2
                                            // (giving hit_point) and then through prim1 (giving
                                            // hit_point2) with GetYPoint. It measures the Y gap
                                            // between them and estimates how the gap changes with
                                            // X from samples at X ± delta_h.
                                            do {
                                                temp_x = next_x;
                                                hit_point2.X = temp_x;
                                                prim2.GetYPoint(hit_point2,
                                                    new PointD(o.X + reference_x, o.Y + reference_y),
                                                    rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                    out hit_point, index2, options);
                                                prim1.GetYPoint(hit_point,
                                                    new PointD(o.X + reference_x, o.Y + reference_y),
                                                    rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                    out hit_point2, index1, options);
                                                temp_x = hit_point2.X;

                                                // If prim1 returned a different X than prim2's
                                                // point, that point is projected through prim2 once
                                                // more. If the X values still differ, the two points
                                                // cannot be compared at one X and the search stops.
                                                if (!FTCompare.IsEqual(hit_point.X, hit_point2.X)) {
                                                    prim2.GetYPoint(hit_point2,
                                                        new PointD(o.X + reference_x, o.Y + reference_y),
                                                        rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                        out hit_point, index2, options);
                                                    if (!FTCompare.IsEqual(hit_point.X, hit_point2.X))
                                                        break;
                                                    temp_x = hit_point2.X = hit_point.X;
                                                }

                                                // vert_line_h is prim2's Y minus prim1's Y at a
                                                // shared X, and the search tries to drive it to
                                                // zero.
                                                double vert_line_h = hit_point.Y - hit_point2.Y;
                                                double distance0 = FTCompare.Distance(hit_point, hit_point2);
                                                // Identical points mean the search has converged.
                                                if (FTCompare.IsEqual(hit_point, hit_point2))
                                                    break;
                                                if ((distance0 < tolerance) &&
                                                    (FTCompare.Distance(point, hit_point) > best_distance))
                                                    break; //this corner was not necessary for the snap
                                                // At X + 0.001, upper comes from prim2 and lower
                                                // from prim1, and delta_d is their gap.
                                                temp_x += delta_h;
                                                hit_point2.X = temp_x;
                                                prim2.GetYPoint(hit_point2,
                                                    new PointD(o.X + reference_x, o.Y + reference_y),
                                                    rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                    out upper, index2, options);
                                                hit_point.X = temp_x;
                                                prim1.GetYPoint(hit_point,
                                                    new PointD(o.X + reference_x, o.Y + reference_y),
                                                    rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                    out lower, index1, options);
                                                delta_d = upper.Y - lower.Y;
                                                temp_x -= 2 * delta_h;
                                                hit_point2.X = temp_x;
                                                prim2.GetYPoint(hit_point2,
                                                    new PointD(o.X + reference_x, o.Y + reference_y),
                                                    rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                    out upper, index2, options);
                                                hit_point.X = temp_x;
                                                prim1.GetYPoint(hit_point,
                                                    new PointD(o.X + reference_x, o.Y + reference_y),
                                                    rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                    out lower, index1, options);
                                                prev_distance = upper.Y - lower.Y;
                                                // A gap that barely changes would make the division
                                                // below huge or infinite, so the search stops
                                                // instead.
                                                if (Math.Abs(delta_d - prev_distance) < 1e-8)
                                                    break;
                                                temp_x += delta_h;
                                                // Takes half of a Newton step on the gap. For
                                                // example, with gap −1, delta_d −0.999 and
                                                // prev_distance −1.001, the slope is 0.002 / 0.002 =
                                                // 1, so next_x = x − (−1 / 1) / 2 = x + 0.5.
                                                next_x = temp_x -
                                                         (vert_line_h / ((delta_d - prev_distance) / (2 * delta_h))) /
                                                         2;
                                                // misses is never reset. The search therefore ends
                                                // after 11 non-shrinking passes in total, or at the
                                                // latest on the 102nd pass, because iterations is
                                                // post-incremented before the comparison.
                                                if (distance0 >= d1) misses++;
                                                if ((misses > 10) || (iterations++ > 100))
                                                    break;
                                                d1 = distance0;
                                            } while (true);

                                            // The final X is projected through prim2 and then
                                            // prim1 again, giving the points that are verified
                                            // next.
                                            prim2.GetYPoint(hit_point,
                                                new PointD(o.X + reference_x, o.Y + reference_y),
                                                rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                out hit_point2, index2, options);
                                            prim1.GetYPoint(hit_point2,
                                                new PointD(o.X + reference_x, o.Y + reference_y),
                                                rotation, _fdcd_, _fdce_, _f247_, _f248_, false,
                                                out hit_point, index1, options);
                                            // Both primitives must still accept their points
                                            // within tolerance. These calls overwrite hit_point2,
                                            // hit_point and index1 with what the tests report.
                                            if (prim2._f368e_(hit_point2,
                                                    new PointD(o.X + reference_x, o.Y + reference_y), rotation,
                                                    _fdcd_, _fdce_, _f247_, _f248_, false, out hit_point2,
                                                    out dummy1, out index1, tolerance, options) &&
                                                prim1._f368e_(hit_point,
                                                    new PointD(o.X + reference_x, o.Y + reference_y), rotation,
                                                    _fdcd_, _fdce_, _f247_, _f248_, false,
                                                    out hit_point, out dummy1, out index1, tolerance, options)) {
                                                // Only identical points count as a meeting point.
                                                // The points are then compared again at X +
                                                // STRETCH_MINIMUM.
                                                if (FTCompare.IsEqual(hit_point, hit_point2)) {
                                                    PointD tr1 = new PointD(hit_point.X + STRETCH_MINIMUM, hit_point.Y), tr2 = new PointD(tr1);
                                                    prim2.GetYPoint(tr1,
                                                        new PointD(o.X + reference_x, o.Y + reference_y),
                                                        rotation, _fdcd_, _fdce_,
                                                        _f247_, _f248_, false, out tr2, index2, options);
                                                    prim1.GetYPoint(tr2,
                                                        new PointD(o.X + reference_x, o.Y + reference_y),
                                                        rotation, _fdcd_, _fdce_,
                                                        _f247_, _f248_, false, out tr1, index1, options);
                                                    // The candidate is rejected only when the two
                                                    // shifted projections equal each other but neither
                                                    // equals hit_point; in every other case it goes on
                                                    // to the distance check.
                                                    if (FTCompare.IsEqual(tr1, hit_point)
                                                        || FTCompare.IsEqual(tr2, hit_point)
                                                        || !FTCompare.IsEqual(tr1, tr2)) {
                                                        double distance1 = FTCompare.Distance(point, hit_point);
                                                        // best_distance starts at tolerance, so a meeting
                                                        // point must be strictly closer than tolerance to
                                                        // count.
                                                        if (distance1 < best_distance) {
                                                            best_distance = distance1;
                                                            result.Clear();
                                                            result.Add(prim1);
                                                            result.Add(prim2);
                                                            // Every improving candidate is appended to
                                                            // snap_points, so the list can also hold earlier,
                                                            // farther candidates from this call.
                                                            local_hit_point = hit_point2;
                                                            snap_points.Add(local_hit_point);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // A count above one means a pair was stored. Anything less falls through
                        // to the empty result.
                        if (result.Count > 1) {
                            hit_point = local_hit_point;
                            return result;
                        }
                    }

                    hit_point = new PointD();
                    return new List<GraphicPrimitive>();
                }

                /// <summary>
                /// Each hit primitive's hit point is refined by _f36a0_, and the refined point
                /// nearest to point, if closer than tolerance, decides the single-element result.
                /// The same snap_points list is passed to _f36a0_ for every hit primitive, not only
                /// for the winner.
                /// </summary>
                public List<GraphicPrimitive> _f3718_(PointD point, PointD o, out PointD hit_point,
                    List<PointD> snap_points, double tolerance, DrawOptions options) {
                    int index = 0;
                    if (_f36cf_ != null && visible) {
                        PointD local_hit_point = new PointD();
                        double best_distance = tolerance;
                        List<GraphicPrimitive> result = new List<GraphicPrimitive>(2);
                        for (int i = 0; i < _f36cf_.Length; i++) {
                            GraphicPrimitive prim = _f36cf_[i];
                            if (prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_,
                                _fdce_, _f247_, _f248_, false, out hit_point, out _,
                                out index, tolerance, options)) {
                                prim._f36a0_(hit_point, new PointD(o.X + reference_x, o.Y + reference_y),
                                    rotation, _fdcd_, _fdce_,
                                    _f247_, _f248_, false, out hit_point, snap_points, index, tolerance, options);
                                // Distance is measured from the refined point, so refinement can
                                // move a primitive into or out of tolerance.
                                double distance = FTCompare.Distance(point, hit_point);
                                if (distance < best_distance) {
                                    best_distance = distance;
                                    result.Clear();
                                    result.Add(prim);
                                    local_hit_point = hit_point;
                                }
                            }
                        }

                        // An empty result with hit_point (0, 0) means no refined point came within
                        // tolerance.
                        if (result.Count > 0) {
                            hit_point = local_hit_point;
                            return result;
                        }
                    }

                    hit_point = new PointD();
                    return new List<GraphicPrimitive>();
                }

                /// <summary>
                /// Works like _f3718_ but refines with _f36a2_ and takes no snap_points.
                /// Non-polyline primitives are refined even when their hit test fails, starting
                /// from point itself, while polylines take part only when hit.
                /// </summary>
                public List<GraphicPrimitive> _f3719_(PointD point, PointD o, out PointD hit_point, double tolerance, DrawOptions options) {
                    if (_f36cf_ != null && visible) {
                        PointD local_hit_point = new PointD();
                        double best_distance = tolerance;
                        List<GraphicPrimitive> result = new List<GraphicPrimitive>(2);
                        for (int i = 0; i < _f36cf_.Length; i++) {
                            GraphicPrimitive prim = _f36cf_[i];
                            bool hit = prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_,
                                _fdce_, _f247_, _f248_, false, out hit_point, out _,
                                out _, tolerance, options);
                            if (hit || (prim.shape_type != GraphicPrimitive.ShapeType.Polyline)) {
                                // A failed hit test leaves no usable hit point, so refinement
                                // starts from the query point.
                                if (!hit)
                                    hit_point = point;
                                prim._f36a2_(hit_point, new PointD(o.X + reference_x, o.Y + reference_y),
                                    rotation,
                                    _fdcd_, _fdce_, _f247_, _f248_, out hit_point, tolerance, options);
                                double distance = FTCompare.Distance(point, hit_point);
                                if (distance < best_distance) {
                                    best_distance = distance;
                                    result.Clear();
                                    result.Add(prim);
                                    local_hit_point = hit_point;
                                }
                            }
                        }

                        if (result.Count > 0) {
                            hit_point = local_hit_point;
                            return result;
                        }
                    }

                    hit_point = new PointD();
                    return new List<GraphicPrimitive>();
                }

                /// <summary>
                /// Works like _f3719_ but refines with _f36a3_, which receives temp_points, cleared
                /// for each primitive. good_points then decides which primitives' points reach
                /// snap_points.
                /// </summary>
                public List<GraphicPrimitive> _f371a_(PointD point, PointD o, out PointD hit_point,
                    List<PointD> snap_points, double tolerance, DrawOptions options) {
                    int index = 0;
                    if (_f36cf_ != null && visible) {
                        List<PointD> temp_points = new List<PointD>(), good_points = new List<PointD>();
                        bool has_points = false;
                        PointD point_result = new PointD();
                        double best_distance = tolerance;
                        List<GraphicPrimitive> result = new List<GraphicPrimitive>(2);
                        for (int i = 0; i < _f36cf_.Length; i++) {
                            GraphicPrimitive prim = _f36cf_[i];
                            temp_points.Clear();
                            bool hit = prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y), rotation,
                                _fdcd_, _fdce_, _f247_, _f248_, false, out hit_point, out _,
                                out index, tolerance, options);
                            if (hit || (prim.shape_type != GraphicPrimitive.ShapeType.Polyline)) {
                                if (!hit)
                                    hit_point = point;
                                prim._f36a3_(hit_point, new PointD(o.X + reference_x, o.Y + reference_y),
                                    rotation,
                                    _fdcd_, _fdce_, _f247_, _f248_, false, out hit_point, temp_points,
                                    index, tolerance, options);
                                // Until some primitive wins, best_distance still equals tolerance,
                                // so the points of every hit primitive pile up. After a win, a
                                // primitive that is hit but does not win adds nothing.
                                if (hit && (best_distance >= tolerance)) {
                                    good_points.AddRange(temp_points);
                                    has_points = true;
                                }

                                double distance = FTCompare.Distance(point, hit_point);
                                if (distance < best_distance) {
                                    // A new winner replaces everything gathered so far with its
                                    // own points. For example, with tolerance 1: A is hit at
                                    // refined distance 2, so its points are kept; B then wins at
                                    // 0.5, so only B's points remain; C is hit at 0.8, so it is
                                    // not added.
                                    good_points.Clear();
                                    good_points.AddRange(temp_points);
                                    has_points = true;
                                    best_distance = distance;
                                    result.Clear();
                                    result.Add(prim);
                                    point_result = hit_point;
                                }
                            }
                        }

                        // snap_points is appended once, after the loop. It can receive points even
                        // when no primitive wins, such as a hit primitive whose refined point fell
                        // outside tolerance, while the method still returns an empty list.
                        if (has_points) {
                            snap_points.AddRange(good_points);
                        }

                        if (result.Count > 0) {
                            hit_point = point_result;
                            return result;
                        }
                    }

                    hit_point = new PointD();
                    return new List<GraphicPrimitive>();
                }

                /// <summary>
                /// Same flow as _f371a_, but the hit test passes true in the argument position
                /// where _f3579_ forwards consider_bounding_box, and refinement uses _f36a6_.
                /// </summary>
                public List<GraphicPrimitive> _f371e_(PointD point, PointD o, out PointD hit_point,
                    List<PointD> snap_points, double tolerance, DrawOptions options) {
                    int index = 0;
                    if (_f36cf_ != null && visible) {
                        List<PointD> temp_points = new List<PointD>(), good_points = new List<PointD>();
                        bool has_points = false;
                        PointD point_result = new PointD();
                        double best_distance = tolerance;
                        List<GraphicPrimitive> result = new List<GraphicPrimitive>(2);
                        for (int i = 0; i < _f36cf_.Length; i++) {
                            GraphicPrimitive prim = _f36cf_[i];
                            temp_points.Clear();
                            bool hit = prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_,
                                _fdce_, _f247_, _f248_, true, out hit_point, out _,
                                out index, tolerance, options);
                            if (hit || (prim.shape_type != GraphicPrimitive.ShapeType.Polyline)) {
                                if (!hit)
                                    hit_point = point;
                                prim._f36a6_(hit_point, new PointD(o.X + reference_x, o.Y + reference_y),
                                    rotation,
                                    _fdcd_, _fdce_, _f247_, _f248_, out hit_point, temp_points,
                                    index, tolerance, options);
                                if (hit && (best_distance >= tolerance)) {
                                    good_points.AddRange(temp_points);
                                    has_points = true;
                                }

                                double distance = FTCompare.Distance(point, hit_point);
                                if (distance < best_distance) {
                                    good_points.Clear();
                                    good_points.AddRange(temp_points);
                                    has_points = true;
                                    best_distance = distance;
                                    result.Clear();
                                    result.Add(prim);
                                    point_result = hit_point;
                                }
                            }
                        }

                        // The point-gathering rules are those of _f371a_, so points can be added
                        // here even when the returned list is empty.
                        if (has_points) {
                            snap_points.AddRange(good_points);
                        }

                        if (result.Count > 0) {
                            hit_point = point_result;
                            return result;
                        }
                    }

                    hit_point = new PointD();
                    return new List<GraphicPrimitive>();
                }
            }
        }
    }
}
