/*
 * Finds the point on one drawing primitive that a target position should snap to, for a cursor
 * position near it. FindSnapPoint switches on the primitive's type and takes the cursor, and for
 * some types the target, out of the caller's rotation and the shape's own _f35fb_ rotation, so the
 * geometry can be worked in an unrotated frame. For each shape it builds candidate points, appends
 * them to the caller's candidates list, and reports the nearest one, rotated back where the shape
 * is rotated. TestCandidate does the accept-and-rank step for circles and ellipses, and
 * RotateOffset turns their axis offsets by _f35fb_. For polylines, FindSnapPoint loads the segment
 * into the shared x1, y1, x2, y2 fields and then zeroes them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace FTLib
{
    public partial class FTComponent : FTObject, IEnumerable {
        public partial class ComponentGraphics {
            public partial class GraphicsLayer {
                public partial struct GraphicPrimitive {
                    /// <summary>
                    /// Newton iteration on the quartic a4·x⁴+a3·x³+a2·x²+a1·x+a0, starting from x.
                    /// Both the polynomial and its derivative are evaluated in Horner form. Each
                    /// step is scaled by relax. When |p(x)| drops below tolerance, the loop stops
                    /// and the number of steps taken is written back to iterations; otherwise
                    /// iterations keeps its input value. Example: x⁴−16 from x=3 with relax 1 gives
                    /// z=65 and slope 108, so the next x is 3−65/108 ≈ 2.398.
                    /// </summary>
                    private double RefineQuarticRoot(double x, double a4, double a3, double a2, double a1, double a0, double relax, ref int iterations, double tolerance) {
                        double a;
                        double b;
                        double c;
                        int i;
                        // Derivative coefficients 4·a4, 3·a3 and 2·a2, computed once outside the
                        // loop.
                        a = 4.0 * a4;
                        b = 3.0 * a3;
                        c = 2.0 * a2;
                        for (i = 0; i < iterations; i++) {
                            double z = x * (x * (x * (a4 * x + a3) + a2) + a1) + a0;
                            // Convergence is tested on the residual |p(x)|, not on the step size.
                            if (Math.Abs(z) < tolerance) {
                                iterations = i;
                                break;
                            }
                            // The step divides by the derivative 4a4x³+3a3x²+2a2x+a1, in Horner
                            // form with the factors set above.
                            x -= relax * z / (x * (x * (a * x + b) + c) + a1);
                        }
                        return x;
                    }

                    /// <summary>
                    /// Accepts a candidate point and ranks it for the circle and ellipse cases. It
                    /// returns true only when the candidate both passes _f368e_ and becomes the new
                    /// best.
                    /// </summary>
                    private bool TestCandidate(PointD candidate, PointD point, PointD pref, double rotation, double offsetX, double offsetY, double scaleX, double scaleY, bool check_outside, List<PointD> candidates, double tolerance, ComponentGraphics.GraphicsLayer.DrawOptions options, ref double mindist, ref PointD best) {
                        PointD hit;
                        bool hitFlag;
                        int hitSegment;
                        // A candidate is rejected unless _f368e_ succeeds and the hit it reports
                        // equals the candidate itself under FTCompare.IsEqual.
                        if (!(_f368e_(candidate, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, out hit, out hitFlag, out hitSegment, tolerance, options) && FTCompare.IsEqual(hit, candidate))) {
                            return false;
                        }
                        // Every accepted candidate is recorded, even when it is not closer than
                        // the current best.
                        candidates.Add(candidate);
                        double dist = FTCompare.Distance(point, candidate);
                        // Distance is measured from the caller's unrotated cursor point. The
                        // comparison is strict, so on a tie the candidate tested first keeps the
                        // best slot. mindist and best carry over between calls, so a run of calls
                        // keeps the nearest.
                        if (dist < mindist) {
                            mindist = dist;
                            best = candidate;
                            return true;
                        }
                        return false;
                    }

                    /// <summary>
                    /// Applies the component's own rotation _f35fb_ to an offset measured from the
                    /// centre. It does nothing when (int)(_f35fb_ * PrecisionFactor) is zero, the same test
                    /// used elsewhere before rotating.
                    /// </summary>
                    private void RotateOffset(ref double x, ref double y) {
                        if ((int)(_f35fb_ * PrecisionFactor) != 0) {
                            double rotX = FTObject.RotateCoordinate(1, _f35fb_, x, y);
                            double rotY = FTObject.RotateCoordinate(0, _f35fb_, x, y);
                            // Both rotated values are computed from the original x and y before
                            // either is overwritten. Assigning x first would feed the new x into
                            // the y rotation.
                            x = rotX;
                            y = rotY;
                        }
                    }

                    /// <summary>
                    /// Returns true and sets hit_point to the snap point when one is found;
                    /// otherwise hit_point is default. Shape coordinates map to world space as pref
                    /// + local·scale + offset. candidates receives every point considered. index
                    /// selects the polyline segment from index−1 to index, so for polylines it must
                    /// be at least 1.
                    /// </summary>
                    public bool FindSnapPoint(PointD point, PointD target, PointD pref, double rotation, double offsetX, double offsetY, double scaleX, double scaleY, bool check_outside, out PointD hit_point, List<PointD> candidates, int index, double tolerance, ComponentGraphics.GraphicsLayer.DrawOptions options) {
                        double i, j, refX, refY;
                        double a, b, c, d, e;
                        i = point.X;
                        j = point.Y;
                        refX = pref.X;
                        refY = pref.Y;
                        // Each option flag that is off replaces its transform part with the
                        // identity: rotation 0, scale 1, offset 0.
                        a = options.ApplyRotation ? rotation : 0.0;
                        b = options.ApplyScale ? scaleX : 1.0;
                        c = options.ApplyScale ? scaleY : 1.0;
                        d = options.ApplyOffset ? offsetX : 0.0;
                        e = options.ApplyOffset ? offsetY : 0.0;
                        // Types not listed below fall through to the false result at the end.
                        switch (type) {
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line:
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline: {
                                // The int cast skips rotations that are zero after scaling by
                                // PrecisionFactor, the same test used for every rotation below.
                                // The cursor is turned by −a about pref plus the offset.
                                if ((int)(a * PrecisionFactor) != 0) {
                                    double rotX = FTObject.RotateCoordinate(1, -a, i - refX - d, j - refY - e) + refX + d;
                                    double rotY = FTObject.RotateCoordinate(0, -a, i - refX - d, j - refY - e) + refY + e;
                                    i = rotX;
                                    j = rotY;
                                }
                                // The segment endpoints are copied into the instance fields
                                // x1..y2, so the transform below can treat a polyline segment like
                                // a Line.
                                if (type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline) {
                                    x1 = _f3600_[index - 1];
                                    y1 = _f3601_[index - 1];
                                    x2 = _f3600_[index];
                                    y2 = _f3601_[index];
                                }
                                // Segment endpoints in world space, with scale and offset applied.
                                double lx1 = refX + x1 * b + d;
                                double ly1 = refY + y1 * c + e;
                                double lx2 = refX + x2 * b + d;
                                double ly2 = refY + y2 * c + e;
                                PointD p = new PointD(target.X, target.Y);
                                double x = p.X;
                                double y = p.Y;
                                // The shared endpoint fields are cleared once their values are in
                                // lx1..ly2.
                                if (type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline) {
                                    double zero = 0.0;
                                    y2 = zero;
                                    x2 = zero;
                                    y1 = zero;
                                    x1 = zero;
                                }
                                // Vertical and horizontal segments are handled first, so the
                                // general branch never divides by a zero slope or a zero
                                // reciprocal slope.
                                if (FTCompare.IsEqual(lx1, lx2)) {        // Vertical
                                    x = lx1;
                                } else if (FTCompare.IsEqual(ly1, ly2)) { // Horizontal
                                    y = ly1;
                                } else {
                                    // General case: the target is projected onto the line y =
                                    // slope·x + yoffset along the perpendicular through it.
                                    double slope = (ly2 - ly1) / (lx2 - lx1);
                                    double yoffset = ly1 - slope * lx1;
                                    // The perpendicular has slope −1/slope, and newy is its
                                    // intercept. Equating the two lines gives x = (newy −
                                    // yoffset)/(slope + 1/slope). Example: segment (0,0)–(2,2) and
                                    // target (2,0) give slope 1, newy 2, x 1, y 1, so the snap
                                    // point is (1,1).
                                    double newy = y + 1.0 / slope * x;
                                    x = (newy - yoffset) / (slope + 1.0 / slope);
                                    y = yoffset + slope * x;
                                }
                                // The projected point counts only if it lies within the segment's
                                // bounding box, which for a point on the line means within the
                                // segment itself. There is no tolerance check in this case.
                                // Example: vertical x=3 from y 0 to 4 with target (7,2) snaps to
                                // (3,2).
                                if (x >= Math.Min(lx1, lx2) && x <= Math.Max(lx1, lx2) && y >= Math.Min(ly1, ly2) && y <= Math.Max(ly1, ly2)) {
                                    hit_point = new PointD(x, y);
                                    candidates.Add(hit_point);
                                    return true;
                                }
                                break;
                            }
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle:
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.FilledRectangle:
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text: {
                                // tx and ty are the target, turned below into the rectangle's
                                // unrotated frame.
                                PointD tp = new PointD(target.X, target.Y);
                                double tx = tp.X;
                                double ty = tp.Y;
                                double ax;
                                double ay;
                                // The caller's rotation is removed from the cursor first, then the
                                // shape's own rotation _f35fb_ from both the cursor and the target,
                                // so the edges below are axis-aligned.
                                if ((int)(a * PrecisionFactor) != 0) {
                                    double ax1 = FTObject.RotateCoordinate(1, -a, i - refX - d, j - refY - e) + refX + d;
                                    double ay2 = FTObject.RotateCoordinate(0, -a, i - refX - d, j - refY - e) + refY + e;
                                    i = ax1;
                                    j = ay2;
                                }
                                // The pivot for the shape's own rotation is pref plus _f1167_,
                                // _f1175_ and the offset. Both the cursor and the target are
                                // turned by −_f35fb_ about it.
                                if ((int)(_f35fb_ * PrecisionFactor) != 0) {
                                    ax = FTObject.RotateCoordinate(1, -_f35fb_, i - refX - _f1167_ - d, j - refY - _f1175_ - e) + refX + _f1167_ + d;
                                    ay = FTObject.RotateCoordinate(0, -_f35fb_, i - refX - _f1167_ - d, j - refY - _f1175_ - e) + refY + _f1175_ + e;
                                    i = ax;
                                    j = ay;
                                    double ax4;
                                    double ay4;
                                    ax4 = FTObject.RotateCoordinate(1, -_f35fb_, tx - refX - _f1167_ - d, ty - refY - _f1175_ - e) + refX + _f1167_ + d;
                                    ay4 = FTObject.RotateCoordinate(0, -_f35fb_, tx - refX - _f1167_ - d, ty - refY - _f1175_ - e) + refY + _f1175_ + e;
                                    tx = ax4;
                                    ty = ay4;
                                }
                                // Axis-aligned box in world units, with w and h scaled like x1 and
                                // y1. Min and max are used below because a negative scale can swap
                                // the edges.
                                double left = refX + x1 * b + d;
                                double top = refY + y1 * c + e;
                                double right = left + w * b;
                                double bottom = top + h * c;
                                // Pivot used to turn the chosen point back by +_f35fb_. It applies
                                // scale to _f1167_ and _f1175_.
                                double centerX = refX + _f1167_ * b + d;
                                double centerY = refY + _f1175_ * c + e;
                                hit_point = default(PointD);
                                double bestX = 0.0;
                                double bestY = 0.0;
                                // Only a candidate closer than twice the tolerance to the cursor
                                // can win. If none is, the case ends with false.
                                double mindist = 2.0 * tolerance;
                                bool found = false;
                                // Candidates are the target's projections onto the four edge
                                // lines: left and right at the target's y, top and bottom at its
                                // x.
                                double[] candX = { left, right, tx, tx };
                                double[] candY = { ty, ty, top, bottom };
                                for (int n = 0; n < 4; n++) {
                                    double cx = candX[n];
                                    double cy = candY[n];
                                    // Projections that fall outside the box are dropped. The kept
                                    // ones are recorded in world orientation, while distances are
                                    // measured in the unrotated frame. Example: box 0..10 by 0..5
                                    // with target (4,2) gives (0,2), (10,2), (4,0) and (4,5). A
                                    // cursor at (4,0.1) with tolerance 1 picks (4,0).
                                    if (cx >= Math.Min(left, right) && cx <= Math.Max(left, right) && cy >= Math.Min(top, bottom) && cy <= Math.Max(top, bottom)) {
                                        if ((int)(_f35fb_ * PrecisionFactor) != 0) {
                                            double rotCornX = FTObject.RotateCoordinate(1, _f35fb_, cx - centerX, cy - centerY);
                                            double rotCornY = FTObject.RotateCoordinate(0, _f35fb_, cx - centerX, cy - centerY);
                                            candidates.Add(new PointD(rotCornX + centerX, rotCornY + centerY));
                                        } else {
                                            candidates.Add(new PointD(cx, cy));
                                        }
                                        double dist = FTCompare.Distance(new PointD(i, j), new PointD(cx, cy));
                                        if (dist < mindist) {
                                            bestX = cx;
                                            bestY = cy;
                                            mindist = dist;
                                            found = true;
                                        }
                                    }
                                }
                                // The winning point is turned back by +_f35fb_ about the centre,
                                // so hit_point matches the world-space entry added to candidates.
                                if (found) {
                                    if ((int)(_f35fb_ * PrecisionFactor) != 0) {
                                        double x = FTObject.RotateCoordinate(1, _f35fb_, bestX - centerX, bestY - centerY);
                                        double y = FTObject.RotateCoordinate(0, _f35fb_, bestX - centerX, bestY - centerY);
                                        hit_point = new PointD(x + centerX, y + centerY);
                                    } else {
                                        hit_point = new PointD(bestX, bestY);
                                    }
                                    return true;
                                }
                                break;
                            }
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Circle:
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Arc: {
                                if ((int)(a * PrecisionFactor) != 0) {
                                    double rotX = FTObject.RotateCoordinate(1, -a, i - refX - d, j - refY - e) + refX + d;
                                    double rotY = FTObject.RotateCoordinate(0, -a, i - refX - d, j - refY - e) + refY + e;
                                    i = rotX;
                                    j = rotY;
                                }
                                // Centre of the circle or arc in world space. Its extent along
                                // each axis is r1 and _f35f9_, scaled.
                                double centerX = refX + x1 * b + d;
                                double centerY = refY + y1 * c + e;
                                // Those are the axis lengths of the ellipse
                                double axisX = r1 * b;
                                double axisY = _f35f9_ * c;
                                // Offset from the centre to the target. Its direction picks the
                                // rim points tested below.
                                PointD rel = new PointD(target.X - centerX, target.Y - centerY);
                                double relX = rel.X;
                                double relY = rel.Y;
                                double offX, offY;
                                // TestCandidate only improves best for points closer to the cursor
                                // than twice the tolerance.
                                double mindist = 2.0 * tolerance;
                                PointD best = default(PointD);
                                bool found = false;
                                // A target straight above or below the centre tests both ends of
                                // the vertical axis. A target level with the centre tests both
                                // ends of the horizontal axis. The cursor side only sets which end
                                // is tried first.
                                if (FTCompare.IsEqual(relX, 0f)) {
                                    // Intersection with vertical axis
                                    offX = 0.0;
                                    offY = (j < centerY) ? -axisY : axisY;
                                    found |= TestCandidate(new PointD(offX + centerX, offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                    found |= TestCandidate(new PointD(offX + centerX, -offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                }
                                if (FTCompare.IsEqual(relY, 0f)) {
                                    // Intersection with horizontal axis
                                    offX = (i < centerX) ? -axisX : axisX;
                                    offY = 0.0;
                                    found |= TestCandidate(new PointD(offX + centerX, offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                    found |= TestCandidate(new PointD(-offX + centerX, offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                }
                                if (found) {
                                    hit_point = best;
                                    return true;
                                }
                                // Otherwise the rim point is taken along the ray from the centre
                                // towards the target, together with its opposite point.
                                if (!FTCompare.IsEqual(relX, 0f) && !FTCompare.IsEqual(relY, 0f)) {
                                    double slope = relY / relX;
                                    // Simplifies to axisX/√(1+slope²) and slope·axisX/√(1+slope²),
                                    // a point at distance axisX in the target's direction.
                                    // Example: axisX 5 and rel (3,4) give slope 4/3 and the point
                                    // (3,4).
                                    offX = 1.0 / (1.0 + slope * slope) * Math.Sqrt(axisX * axisX * (1.0 + slope * slope));
                                    offY = slope / (1.0 + slope * slope) * Math.Sqrt(axisX * axisX * (1.0 + slope * slope));
                                    // Both signs are tested next, so flipping by the cursor side
                                    // changes only the order of the two tests.
                                    if (i < centerX) {
                                        offX = -offX;
                                        offY = -offY;
                                    }
                                    found |= TestCandidate(new PointD(offX + centerX, offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                    found |= TestCandidate(new PointD(-offX + centerX, -offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                    if (found) {
                                        hit_point = best;
                                        return true;
                                    }
                                }
                                break;
                            }
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Ellipse:
                            case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.EllipticArc: {
                                if ((int)(a * PrecisionFactor) != 0) {
                                    double x = FTObject.RotateCoordinate(1, -a, i - refX - d, j - refY - e) + refX + d;
                                    double y2 = FTObject.RotateCoordinate(0, -a, i - refX - d, j - refY - e) + refY + e;
                                    i = x;
                                    j = y2;
                                }
                                // The cursor and the target are turned by −_f35fb_ about pref plus
                                // x1, y1 and the offset, so the ellipse axes line up with x and y.
                                // Any axis offset found is later turned back by RotateOffset.
                                if ((int)(_f35fb_ * PrecisionFactor) != 0) {
                                    double x3 = FTObject.RotateCoordinate(1, -_f35fb_, i - refX - x1 - d, j - refY - y1 - e) + refX + x1 + d;
                                    double y3 = FTObject.RotateCoordinate(0, -_f35fb_, i - refX - x1 - d, j - refY - y1 - e) + refY + y1 + e;
                                    i = x3;
                                    j = y3;
                                    double x4 = FTObject.RotateCoordinate(1, -_f35fb_, target.X - refX - x1 - d, target.Y - refY - y1 - e) + refX + x1 + d;
                                    double y4 = FTObject.RotateCoordinate(0, -_f35fb_, target.X - refX - x1 - d, target.Y - refY - y1 - e) + refY + y1 + e;
                                    target.X = x4;
                                    target.Y = y4;
                                }
                                double centerX = refX + x1 * b + d;
                                double centerY = refY + y1 * c + e;
                                double axisX = r1 * b;
                                double axisY = _f35f9_ * c;
                                PointD rel = new PointD(target.X - centerX, target.Y - centerY);
                                double relX = rel.X;
                                double relY = rel.Y;
                                double mindist = 2.0 * tolerance;
                                PointD best = default(PointD);
                                bool found = false;
                                // Same axis-end tests as the circle case. Each offset is rotated
                                // into the shape's orientation before being added to the centre.
                                if (FTCompare.IsEqual(relX, 0f)) {
                                    // Intersection with vertical axis
                                    for (int n = 0; n < 2; n++) {
                                        double offX = 0.0;
                                        double offY = (n == 0) ? -axisY : axisY;
                                        RotateOffset(ref offX, ref offY);
                                        found |= TestCandidate(new PointD(offX + centerX, offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                    }
                                }
                                if (FTCompare.IsEqual(relY, 0f)) {
                                    // Intersection with horizontal axis
                                    for (int n = 0; n < 2; n++) {
                                        double offX = (n == 0) ? -axisX : axisX;
                                        double offY = 0.0;
                                        RotateOffset(ref offX, ref offY);
                                        found |= TestCandidate(new PointD(offX + centerX, offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                    }
                                }
                                if (found) {
                                    hit_point = best;
                                    return true;
                                }
                                // General case: candidates are the points of the ellipse whose
                                // normal passes through the target, which are the feet of
                                // perpendiculars from the target to the ellipse. They are found as
                                // roots of a quartic.
                                if (!FTCompare.IsEqual(relX, 0f) && !FTCompare.IsEqual(relY, 0f)) {
                                    int count = 0;
                                    double[] roots = new double[4];
                                    // last starts at −2·axisX, outside the ellipse's x range for a
                                    // positive axisX, so the first real root is never rejected by
                                    // the equality check below.
                                    double last = -2.0 * axisX;
                                    int deg = 4;
                                    double[] real = new double[4];
                                    double[] imag = new double[4];
                                    try {
                                        double[] ci = new double[5];
                                        // Quartic coefficients for the normalised x coordinate of
                                        // a foot point. Each root is scaled by axisX below to give
                                        // the x offset from the centre.
                                        ci[4] = axisY * axisY * axisY * axisY - 2.0 * axisY * axisY * axisX * axisX + axisX * axisX * axisX * axisX;
                                        ci[3] = -2.0 * relX * axisX * axisX * axisX + 2.0 * axisY * axisY * relX * axisX;
                                        ci[2] = 2.0 * axisY * axisY * axisX * axisX - axisX * axisX * axisX * axisX + relY * relY * axisY * axisY + axisX * axisX * relX * relX - axisY * axisY * axisY * axisY;
                                        ci[1] = 2.0 * relX * axisX * axisX * axisX - 2.0 * axisY * axisY * relX * axisX;
                                        ci[0] = -axisX * axisX * relX * relX;
                                        // If the solver throws, the snap attempt ends with false
                                        // and a default hit_point.
                                        GeometryMath.SolvePolynomialRoots(deg, ci, ref real, ref imag);
                                    } catch {
                                        hit_point = default(PointD);
                                        return false;
                                    }
                                    for (int k = 0; k < 4; k++) {
                                        // Roots with a non-zero imaginary part are complex and
                                        // give no point on the ellipse, so they are skipped.
                                        if (!FTCompare.IsEqual(imag[k], 0f)) {
                                            continue;
                                        }
                                        double rootX = axisX * real[k];
                                        // A repeated real root, whether equal to the previous one
                                        // or to any stored earlier one, would test the same point
                                        // twice, so it is skipped.
                                        if (FTCompare.IsEqual(last, rootX)) {
                                            continue;
                                        }
                                        bool duplicate = false;
                                        for (int m = 0; m < count; m++) {
                                            if (FTCompare.IsEqual(rootX, roots[m])) {
                                                duplicate = true;
                                                break;
                                            }
                                        }
                                        if (duplicate) {
                                            continue;
                                        }
                                        last = rootX;
                                        roots[count++] = rootX;
                                        double offX = rootX;
                                        // Requiring the normal at (x, y), with direction
                                        // (x/axisX², y/axisY²), to pass through rel gives y = relY
                                        // / (1 + axisX²(relX − x)/(axisY²·x)).
                                        double offY = relY / (1.0 + axisX * axisX * (relX - rootX) / (axisY * axisY * rootX));
                                        RotateOffset(ref offX, ref offY);
                                        found |= TestCandidate(new PointD(offX + centerX, offY + centerY), point, pref, rotation, offsetX, offsetY, scaleX, scaleY, check_outside, candidates, tolerance, options, ref mindist, ref best);
                                        // roots holds four entries, so the loop stops once four
                                        // distinct real roots are stored.
                                        if (count >= 4) {
                                            break;
                                        }
                                    }
                                    if (found) {
                                        hit_point = best;
                                        return true;
                                    }
                                }
                                break;
                            }
                        }
                        // Reached when no case produced a point within range, or when the type has
                        // no snap rule.
                        hit_point = default(PointD);
                        return false;
                    }
                }
            }
        }
    }
}
