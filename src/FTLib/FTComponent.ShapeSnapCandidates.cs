/*
 * Computes snap points on one drawn primitive near a cursor: segment midpoints for lines and
 * polylines, the centre and edge midpoints of rectangles and text, the centre, axis ends and box
 * corners of circles and ellipses, and tangent points from a given target to circles and ellipses.
 * Each method first reduces the placement transform to what DrawOptions enables (rotation, scale
 * and offset about pref). It then turns the cursor back by that rotation and, for most shapes, by
 * the primitive's own rotation _f35fb_, so candidates can be built in the primitive's unturned
 * frame. Candidates are appended to the caller's _f2ef6_ list, and in the first two methods a
 * candidate is a hit when it lies strictly closer than _f2edf_ to the cursor. The tangent method
 * instead returns the nearer of its two tangent points with no distance limit. A result is turned
 * back into the drawn orientation and returned through hit_point with true; otherwise hit_point is
 * default and the result is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FTLib {
	public partial class FTComponent : FTObject, IEnumerable {
		public partial class ComponentGraphics {
			public partial class GraphicsLayer {
				public partial struct GraphicPrimitive {
					/// <summary>
					/// The type switch picks the candidates: one midpoint for a line or polyline
					/// segment, five points for rectangles, filled rectangles and text, and the
					/// centre plus four axis ends for circles, arcs, ellipses and elliptic arcs.
					/// Any other type falls through to a false result.
					/// </summary>
					public bool _f36a3_(PointD point, PointD pref, double rotation, double _fdcd_, double _fdce_, double _f247_, double _f248_, bool check_outside, out PointD hit_point, List<PointD> _f2ef6_, int index, double _f2edf_, DrawOptions options) {
						double x = point.X;
						double y = point.Y;
						double refX = pref.X;
						double refY = pref.Y;
						// Each disabled part of the transform becomes its identity value (rotation
						// 0, scale 1, offset 0), so the formulas below need no separate branches.
						double theta = options.ApplyRotation ? rotation : 0;
						double scaleX = options.ApplyScale ? _f247_ : 1;
						double scaleY = options.ApplyScale ? _f248_ : 1;
						double offsetX = options.ApplyOffset ? _fdcd_ : 0;
						double offsetY = options.ApplyOffset ? _fdce_ : 0;
						switch (type) {
						case ShapeType.Line:
						case ShapeType.Polyline:
							{
								// The rotation is skipped when theta times PrecisionFactor truncates to
								// zero, so angles whose scaled value has magnitude below one count
								// as no rotation.
								if ((int)(theta * PrecisionFactor) != 0) {
									// The cursor is turned by -theta about (refX + offsetX, refY +
									// offsetY), undoing the placement rotation so it can be
									// compared with endpoints that are only scaled and offset; the
									// selector-1 result is stored as x and the selector-0 result
									// as y.
									var rotX = FTObject.RotateCoordinate(1, -theta, x - refX - offsetX, y - refY - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -theta, x - refX - offsetX, y - refY - offsetY);
									x = rotX + refX + offsetX;
									y = rotY + refY + offsetY;
								}
								// For a polyline, index picks the segment from vertex index - 1 to
								// vertex index in _f3600_/_f3601_, so index must be at least 1 and
								// below the vertex count; loading them into x1..y2 lets the shared
								// endpoint formulas below serve both types.
								if (type == ShapeType.Polyline) {
									this.x1 = _f3600_[index - 1];
									this.y1 = _f3601_[index - 1];
									this.x2 = _f3600_[index];
									this.y2 = _f3601_[index];
								}
								double x1 = refX + this.x1 * scaleX + offsetX;
								double y1 = refY + this.y1 * scaleY + offsetY;
								double x2 = refX + this.x2 * scaleX + offsetX;
								double y2 = refY + this.y2 * scaleY + offsetY;
								// The loaded segment is cleared after use, so after this call a
								// polyline's x1, y1, x2 and y2 read zero rather than the last
								// segment.
								if (type == ShapeType.Polyline) {
									this.y2 = 0;
									this.x2 = 0;
									this.y1 = 0;
									this.x1 = 0;
								}
								// Only the midpoint is a candidate; for example scaled endpoints
								// (0, 0) and (4, 2) give (2, 1). It is appended to _f2ef6_ before
								// the range test, so the list gets it even on a miss.
								double hit_x = (x1 + x2) / 2;
								double hit_y = (y1 + y2) / 2;
								_f2ef6_.Add(new PointD(hit_x, hit_y));
								// The comparison is strict, so a cursor exactly _f2edf_ away does
								// not snap.
								if (FTCompare.Distance(new PointD(x, y), new PointD(hit_x, hit_y)) < _f2edf_) {
									hit_point = new PointD(hit_x, hit_y);
									return true;
								}
								break;
							}
						case ShapeType.Rectangle:
						case ShapeType.FilledRectangle:
						case ShapeType.Text:
							{
								// The placement rotation theta is undone first about pref, then the
								// shape's own rotation _f35fb_ about the pivot _f1167_, _f1175_,
								// which reverses the order in which they were applied.
								if ((int)(theta * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -theta, x - refX - offsetX, y - refY - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -theta, x - refX - offsetX, y - refY - offsetY);
									x = rotX + refX + offsetX;
									y = rotY + refY + offsetY;
								}
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -_f35fb_, x - refX - _f1167_ - offsetX, y - refY - _f1175_ - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -_f35fb_, x - refX - _f1167_ - offsetX, y - refY - _f1175_ - offsetY);
									x = rotX + refX + _f1167_ + offsetX;
									y = rotY + refY + _f1175_ + offsetY;
								}
								// Corners are built axis-aligned in the unturned frame: x2 is x1
								// plus w scaled by scaleX, y2 is y1 plus h scaled by scaleY, and
								// the pivot is scaled and offset the same way as the corners.
								double x1 = refX + this.x1 * scaleX + offsetX;
								double y1 = refY + this.y1 * scaleY + offsetY;
								double x2 = x1 + this.w * scaleX;
								double y2 = y1 + this.h * scaleY;
								double pivotX = refX + _f1167_ * scaleX + offsetX;
								double pivotY = refY + _f1175_ * scaleY + offsetY;
								// The out parameter must be assigned before any return, so it
								// starts as default and stays so on a miss.
								hit_point = default;
								PointD cursor = new PointD(x, y);
								bool found = false;
								// Five candidates are tried in order: centre, middle of the y1
								// edge, middle of the y2 edge, middle of the x1 edge, middle of
								// the x2 edge. Each is appended turned by _f35fb_ about the pivot,
								// as drawn, but compared unturned with the turned-back cursor. A
								// later hit overwrites an earlier one, so with x1 = 0, x2 = 10, y1
								// = 0, y2 = 2 and a large _f2edf_ the x2 edge middle (10, 1) wins.
								PointD candidate = new PointD((x1 + x2) / 2, (y1 + y2) / 2);
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									_f2ef6_.Add(new PointD(rotX + pivotX, rotY + pivotY));
								}
								else _f2ef6_.Add(candidate);
								if (FTCompare.Distance(cursor, candidate) < _f2edf_) {
									hit_point = candidate;
									found = true;
								}
								candidate = new PointD((x1 + x2) / 2, y1);
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									_f2ef6_.Add(new PointD(rotX + pivotX, rotY + pivotY));
								}
								else _f2ef6_.Add(candidate);
								if (FTCompare.Distance(cursor, candidate) < _f2edf_) {
									hit_point = candidate;
									found = true;
								}
								candidate = new PointD((x1 + x2) / 2, y2);
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									_f2ef6_.Add(new PointD(rotX + pivotX, rotY + pivotY));
								}
								else _f2ef6_.Add(candidate);
								if (FTCompare.Distance(cursor, candidate) < _f2edf_) {
									hit_point = candidate;
									found = true;
								}
								candidate = new PointD(x1, (y1 + y2) / 2);
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									_f2ef6_.Add(new PointD(rotX + pivotX, rotY + pivotY));
								}
								else _f2ef6_.Add(candidate);
								if (FTCompare.Distance(cursor, candidate) < _f2edf_) {
									hit_point = candidate;
									found = true;
								}
								candidate = new PointD(x2, (y1 + y2) / 2);
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, candidate.X - pivotX, candidate.Y - pivotY);
									_f2ef6_.Add(new PointD(rotX + pivotX, rotY + pivotY));
								}
								else _f2ef6_.Add(candidate);
								if (FTCompare.Distance(cursor, candidate) < _f2edf_) {
									hit_point = candidate;
									found = true;
								}
								// The stored hit is still in the unturned frame, so it is turned
								// by _f35fb_ about the pivot to match the point that was listed in
								// _f2ef6_.
								if (found) {
									double dx = hit_point.X - pivotX;
									double dy = hit_point.Y - pivotY;
									if ((int)(_f35fb_ * PrecisionFactor) != 0) {
										var rotX = FTObject.RotateCoordinate(1, _f35fb_, dx, dy);
										var rotY = FTObject.RotateCoordinate(0, _f35fb_, dx, dy);
										dx = rotX;
										dy = rotY;
									}
									hit_point = new PointD(dx + pivotX, dy + pivotY);
									return true;
								}
								break;
							}
						case ShapeType.Circle:
						case ShapeType.Arc:
						case ShapeType.Ellipse:
						case ShapeType.EllipticArc:
							{
								if ((int)(theta * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -theta, x - refX - offsetX, y - refY - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -theta, x - refX - offsetX, y - refY - offsetY);
									x = rotX + refX + offsetX;
									y = rotY + refY + offsetY;
								}
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -_f35fb_, x - refX - x1 - offsetX, y - refY - y1 - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -_f35fb_, x - refX - x1 - offsetX, y - refY - y1 - offsetY);
									x = rotX + refX + x1 + offsetX;
									y = rotY + refY + y1 + offsetY;
								}
								// a and b are r1 and _f35f9_ scaled per axis; the four axis-end
								// candidates sit at these offsets along the unturned x and y axes
								// from the centre.
								double centerX = refX + x1 * scaleX + offsetX;
								double centerY = refY + y1 * scaleY + offsetY;
								double a = r1 * scaleX;
								double b = _f35f9_ * scaleY;
								PointD cursor = new PointD(x, y);
								double snapX = 0;
								double snapY = 0;
								bool found = false;
								// The centre is always appended and tested against the turned-back
								// cursor; a hit there leaves the snap offset at (0, 0).
								_f2ef6_.Add(new PointD(centerX, centerY));
								if (FTCompare.Distance(cursor, new PointD(centerX, centerY)) < _f2edf_) {
									snapX = 0;
									snapY = 0;
									found = true;
								}
								// Each axis end is built as an offset from the centre, turned by
								// _f35fb_, and kept only when _f368e_ returns true and hands back
								// the same point. Unlike the centre, it is tested against the
								// original point, because the candidate is already in the drawn
								// orientation.
								double X = -a;
								double Y = 0;
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
									X = rotX;
									Y = rotY;
								}
								var candidateLeft = new PointD(X + centerX, Y + centerY);
								// Every _f368e_ call overwrites hit_point, which is why the result
								// is rebuilt from snapX and snapY at the end instead of being read
								// from hit_point.
								if (_f368e_(candidateLeft, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidateLeft)) {
									_f2ef6_.Add(candidateLeft);
									if (FTCompare.Distance(point, candidateLeft) < _f2edf_) {
										snapX = X;
										snapY = Y;
										found = true;
									}
								}
								X = a;
								Y = 0;
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
									X = rotX;
									Y = rotY;
								}
								var candidateRight = new PointD(X + centerX, Y + centerY);
								if (_f368e_(candidateRight, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidateRight)) {
									_f2ef6_.Add(candidateRight);
									if (FTCompare.Distance(point, candidateRight) < _f2edf_) {
										snapX = X;
										snapY = Y;
										found = true;
									}
								}
								X = 0;
								Y = -b;
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
									X = rotX;
									Y = rotY;
								}
								var candidateTop = new PointD(X + centerX, Y + centerY);
								if (_f368e_(candidateTop, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidateTop)) {
									_f2ef6_.Add(candidateTop);
									if (FTCompare.Distance(point, candidateTop) < _f2edf_) {
										snapX = X;
										snapY = Y;
										found = true;
									}
								}
								X = 0;
								Y = b;
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
									X = rotX;
									Y = rotY;
								}
								var candidateBottom = new PointD(X + centerX, Y + centerY);
								if (_f368e_(candidateBottom, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidateBottom)) {
									_f2ef6_.Add(candidateBottom);
									if (FTCompare.Distance(point, candidateBottom) < _f2edf_) {
										snapX = X;
										snapY = Y;
										found = true;
									}
								}
								// Later hits overwrite earlier ones, so the order centre, left,
								// right, top, bottom settles which point wins; snapX and snapY are
								// already turned, so only the centre is added back.
								if (found) {
									hit_point = new PointD(snapX + centerX, snapY + centerY);
									return true;
								}
								break;
							}
						}
						// Reached by unhandled types and by misses; hit_point may still hold a
						// value left by an _f368e_ call, so it is reset to default here.
						hit_point = default;
						return false;
					}
					/// <summary>
					/// Offers the four corners at (±a, ±b) around a circle, arc, ellipse or
					/// elliptic arc, with the same transform handling as the axis ends in _f36a3_;
					/// other types return false. No _f368e_ filter is applied, so all four corners
					/// are appended to _f2ef6_, turned by _f35fb_ about the centre.
					/// </summary>
					public bool _f36a6_(PointD point, PointD pref, double rotation, double _fdcd_, double _fdce_, double _f247_, double _f248_, out PointD hit_point, List<PointD> _f2ef6_, int index, double _f2edf_, DrawOptions options) {
						double x = point.X;
						double y = point.Y;
						double refX = pref.X;
						double refY = pref.Y;
						double theta = options.ApplyRotation ? rotation : 0;
						double scaleX = options.ApplyScale ? _f247_ : 1;
						double scaleY = options.ApplyScale ? _f248_ : 1;
						double offsetX = options.ApplyOffset ? _fdcd_ : 0;
						double offsetY = options.ApplyOffset ? _fdce_ : 0;
						switch (type) {
						case ShapeType.Circle:
						case ShapeType.Arc:
						case ShapeType.Ellipse:
						case ShapeType.EllipticArc:
							{
								if ((int)(theta * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -theta, x - refX - offsetX, y - refY - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -theta, x - refX - offsetX, y - refY - offsetY);
									x = rotX + refX + offsetX;
									y = rotY + refY + offsetY;
								}
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -_f35fb_, x - refX - x1 - offsetX, y - refY - y1 - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -_f35fb_, x - refX - x1 - offsetX, y - refY - y1 - offsetY);
									x = rotX + refX + x1 + offsetX;
									y = rotY + refY + y1 + offsetY;
								}
								double centerX = refX + x1 * scaleX + offsetX;
								double centerY = refY + y1 * scaleY + offsetY;
								double a = r1 * scaleX;
								double b = _f35f9_ * scaleY;
								double snapX = 0;
								double snapY = 0;
								bool found = false;
								// Corners go in the order (a, b), (a, -b), (-a, b), (-a, -b); the
								// last one within _f2edf_ wins.
								double X = a;
								double Y = b;
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
									X = rotX;
									Y = rotY;
								}
								_f2ef6_.Add(new PointD(centerX + X, centerY + Y));
								// The cursor turned back (x, y) is tested against the unturned
								// corner, while the list gets the turned corner that is shown.
								if (FTCompare.Distance(new PointD(x, y), new PointD(centerX + a, centerY + b)) < _f2edf_) {
									snapX = X;
									snapY = Y;
									found = true;
								}
								X = a;
								Y = -b;
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
									X = rotX;
									Y = rotY;
								}
								_f2ef6_.Add(new PointD(centerX + X, centerY + Y));
								if (FTCompare.Distance(new PointD(x, y), new PointD(centerX + a, centerY - b)) < _f2edf_) {
									snapX = X;
									snapY = Y;
									found = true;
								}
								X = -a;
								Y = b;
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
									X = rotX;
									Y = rotY;
								}
								_f2ef6_.Add(new PointD(centerX + X, centerY + Y));
								if (FTCompare.Distance(new PointD(x, y), new PointD(centerX - a, centerY + b)) < _f2edf_) {
									snapX = X;
									snapY = Y;
									found = true;
								}
								X = -a;
								Y = -b;
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
									var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
									X = rotX;
									Y = rotY;
								}
								_f2ef6_.Add(new PointD(centerX + X, centerY + Y));
								if (FTCompare.Distance(new PointD(x, y), new PointD(centerX - a, centerY - b)) < _f2edf_) {
									snapX = X;
									snapY = Y;
									found = true;
								}
								// snapX and snapY already hold the turned corner offset, so the
								// returned point matches the one appended to _f2ef6_.
								if (found) {
									hit_point = new PointD(snapX + centerX, snapY + centerY);
									return true;
								}
								break;
							}
						}
						// Reached by other types and when no corner is within range.
						hit_point = default;
						return false;
					}
					/// <summary>
					/// Finds the points on a circle, arc, ellipse or elliptic arc whose tangent
					/// line passes through the target _f23a5_, appends those accepted by _f368e_ to
					/// _f2ef6_, and returns the one nearer the cursor. It returns false for other
					/// types, for a target at the centre, and when the target lies inside the curve
					/// so no tangent exists.
					/// </summary>
					public bool _f36a7_(PointD point, PointD _f23a5_, PointD pref, double rotation, double _fdcd_, double _fdce_, double _f247_, double _f248_, bool check_outside, out PointD hit_point, List<PointD> _f2ef6_, int index, double _f2edf_, DrawOptions options) {
						double x = point.X;
						double y = point.Y;
						double refX = pref.X;
						double refY = pref.Y;
						double theta = options.ApplyRotation ? rotation : 0;
						double scaleX = options.ApplyScale ? _f247_ : 1;
						double scaleY = options.ApplyScale ? _f248_ : 1;
						double offsetX = options.ApplyOffset ? _fdcd_ : 0;
						double offsetY = options.ApplyOffset ? _fdce_ : 0;
						switch (type) {
						case ShapeType.Circle:
						case ShapeType.Arc:
							{
								// Only the placement rotation is undone for a cursor in this
								// branch; _f35fb_ is not used for circles and arcs.
								if ((int)(theta * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -theta, x - refX - offsetX, y - refY - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -theta, x - refX - offsetX, y - refY - offsetY);
									x = rotX + refX + offsetX;
									y = rotY + refY + offsetY;
								}
								double centerX = refX + x1 * scaleX + offsetX;
								double centerY = refY + y1 * scaleY + offsetY;
								double a = r1 * scaleX;
								// A tangent point T satisfies T·v = a², with v the target's offset
								// from the centre; together with |T| = a this gives two solutions.
								var toTarget = new PointD(_f23a5_.X - centerX, _f23a5_.Y - centerY);
								double cv_x = toTarget.X;
								double cv_y = toTarget.Y;
								// When v lies on the x axis, T.x = a² / cv_x and T.y = ±sqrt(a² -
								// T.x²); for a = 5 and v = (10, 0) this gives T.x = 2.5 and T.y =
								// ±4.33. A negative o means |cv_x| < a, the target is inside, and
								// the method falls through to false.
								if (FTCompare.IsEqual(cv_y, 0)) {
									if (!FTCompare.IsEqual(cv_x, 0)) {
										double hx = a * a / cv_x;
										double o = a * a - hx * hx;
										if (o >= 0) {
											double hy = FTCompare.IsEqual(o, 0) ? 0 : System.Math.Sqrt(o);
											double upperY = hy;
											double lowerY = -hy;
											var candidate = new PointD(hx + centerX, upperY + centerY);
											if (_f368e_(candidate, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidate)) {
												_f2ef6_.Add(candidate);
											}
											candidate = new PointD(hx + centerX, lowerY + centerY);
											if (_f368e_(candidate, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidate)) {
												_f2ef6_.Add(candidate);
											}
											// Both tangent points are offered to _f368e_, but the
											// returned one is chosen only by distance to the
											// cursor; a tie keeps the upper point.
											if (FTCompare.Distance(new PointD(x, y), new PointD(hx + centerX, lowerY + centerY)) < FTCompare.Distance(new PointD(x, y), new PointD(hx + centerX, upperY + centerY))) {
												upperY = lowerY;
											}
											hit_point = new PointD(hx + centerX, upperY + centerY);
											return true;
										}
									}
								}
								else {
									// Substituting y = (a² - x·cv_x) / cv_y into x² + y² = a²
									// gives a quadratic in x whose discriminant is a² times dd,
									// and dd = cv_y²(cv_x² + cv_y² - a²) is negative only when the
									// target is inside the circle. For a = 5 and v = (0, 10), dd =
									// 7500 and s2 ≈ 173.2, giving (-4.33, 2.5) and (4.33, 2.5).
									double dd = -a * a * cv_y * cv_y + cv_y * cv_y * cv_y * cv_y + cv_x * cv_x * cv_y * cv_y;
									if (dd >= 0) {
										double s2 = FTCompare.IsEqual(dd, 0) ? 0 : 2 * System.Math.Sqrt(dd);
										double cx0 = a * (2 * cv_x * a - s2) / (2 * (cv_y * cv_y + cv_x * cv_x));
										double cy0 = (a * a - cx0 * cv_x) / cv_y;
										double cx1 = a * (2 * cv_x * a + s2) / (2 * (cv_y * cv_y + cv_x * cv_x));
										double cy1 = (a * a - cx1 * cv_x) / cv_y;
										var candidate = new PointD(cx0 + centerX, cy0 + centerY);
										if (_f368e_(candidate, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidate)) {
											_f2ef6_.Add(candidate);
										}
										candidate = new PointD(cx1 + centerX, cy1 + centerY);
										if (_f368e_(candidate, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidate)) {
											_f2ef6_.Add(candidate);
										}
										// A tie keeps the first solution (cx0, cy0).
										if (FTCompare.Distance(new PointD(x, y), new PointD(cx1 + centerX, cy1 + centerY)) < FTCompare.Distance(new PointD(x, y), new PointD(cx0 + centerX, cy0 + centerY))) {
											cx0 = cx1;
											cy0 = cy1;
										}
										hit_point = new PointD(cx0 + centerX, cy0 + centerY);
										return true;
									}
								}
								// A target at the centre or inside the circle reaches here and
								// gives false.
								break;
							}
						case ShapeType.Ellipse:
						case ShapeType.EllipticArc:
							{
								if ((int)(theta * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -theta, x - refX - offsetX, y - refY - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -theta, x - refX - offsetX, y - refY - offsetY);
									x = rotX + refX + offsetX;
									y = rotY + refY + offsetY;
								}
								// The target is turned back by _f35fb_ along with the cursor, so
								// the tangent points can be solved for an axis-aligned ellipse and
								// turned forward afterwards.
								if ((int)(_f35fb_ * PrecisionFactor) != 0) {
									var rotX = FTObject.RotateCoordinate(1, -_f35fb_, x - refX - x1 - offsetX, y - refY - y1 - offsetY);
									var rotY = FTObject.RotateCoordinate(0, -_f35fb_, x - refX - x1 - offsetX, y - refY - y1 - offsetY);
									x = rotX + refX + x1 + offsetX;
									y = rotY + refY + y1 + offsetY;
									var targetX = FTObject.RotateCoordinate(1, -_f35fb_, _f23a5_.X - refX - x1 - offsetX, _f23a5_.Y - refY - y1 - offsetY) + refX + x1 + offsetX;
									var targetY = FTObject.RotateCoordinate(0, -_f35fb_, _f23a5_.X - refX - x1 - offsetX, _f23a5_.Y - refY - y1 - offsetY) + refY + y1 + offsetY;
									_f23a5_.X = targetX;
									_f23a5_.Y = targetY;
								}
								double centerX = refX + x1 * scaleX + offsetX;
								double centerY = refY + y1 * scaleY + offsetY;
								double a = r1 * scaleX;
								double b = _f35f9_ * scaleY;
								var toTarget = new PointD(_f23a5_.X - centerX, _f23a5_.Y - centerY);
								double cv_x = toTarget.X;
								double cv_y = toTarget.Y;
								// With cv_y zero the tangent points are x = a² / cv_x and y =
								// ±b·sqrt(cv_x² - a²) / cv_x; for a = 4, b = 2, v = (8, 0) this
								// gives x = 2 and y = ±1.732, and 4/16 + 3/4 = 1 confirms it is on
								// the ellipse. A negative o means the target is inside and the
								// method returns false.
								if (FTCompare.IsEqual(cv_y, 0)) {
									if (!FTCompare.IsEqual(cv_x, 0)) {
										double hx = a * a / cv_x;
										double o = -a * a + cv_x * cv_x;
										if (o >= 0) {
											double hy = FTCompare.IsEqual(o, 0) ? 0 : b * System.Math.Sqrt(o) / cv_x;
											double upperY = hy;
											double lowerY = -hy;
											double X = hx;
											double Y = upperY;
											double otherX = hx, otherY = lowerY;
											if ((int)(_f35fb_ * PrecisionFactor) != 0) {
												var rotX = FTObject.RotateCoordinate(1, _f35fb_, X, Y);
												var rotY = FTObject.RotateCoordinate(0, _f35fb_, X, Y);
												X = rotX;
												Y = rotY;
											}
											var candidate = new PointD(X + centerX, Y + centerY);
											if (_f368e_(candidate, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidate)) {
												_f2ef6_.Add(candidate);
											}
											if ((int)(_f35fb_ * PrecisionFactor) != 0) {
												var rotX = FTObject.RotateCoordinate(1, _f35fb_, otherX, otherY);
												var rotY = FTObject.RotateCoordinate(0, _f35fb_, otherX, otherY);
												otherX = rotX;
												otherY = rotY;
											}
											candidate = new PointD(otherX + centerX, otherY + centerY);
											if (_f368e_(candidate, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidate)) {
												_f2ef6_.Add(candidate);
											}
											// The nearer point is picked in the unturned frame
											// against the turned-back cursor, then turned by
											// _f35fb_ so the returned point matches the listed
											// candidate.
											if (FTCompare.Distance(new PointD(x, y), new PointD(hx + centerX, lowerY + centerY)) < FTCompare.Distance(new PointD(x, y), new PointD(hx + centerX, upperY + centerY))) {
												upperY = lowerY;
											}
											if ((int)(_f35fb_ * PrecisionFactor) != 0) {
												var rotX = FTObject.RotateCoordinate(1, _f35fb_, hx, upperY);
												var rotY = FTObject.RotateCoordinate(0, _f35fb_, hx, upperY);
												hx = rotX;
												upperY = rotY;
											}
											hit_point = new PointD(hx + centerX, upperY + centerY);
											return true;
										}
									}
								}
								else {
									// Tangent points satisfy x·cv_x / a² + y·cv_y / b² = 1 on the
									// ellipse; substituting gives a quadratic in x, and dd =
									// cv_y²(a²·cv_y² + b²·cv_x² - a²·b²) is negative only when the
									// target lies inside the ellipse. cy0 and cy1 come back from
									// that line equation, which needs cv_y nonzero, as this branch
									// guarantees.
									double dd = -a * a * cv_y * cv_y * b * b + a * a * cv_y * cv_y * cv_y * cv_y + b * b * cv_x * cv_x * cv_y * cv_y;
									if (dd >= 0) {
										double s2 = FTCompare.IsEqual(dd, 0) ? 0 : 2 * System.Math.Sqrt(dd);
										double cx0 = a * a * (2 * b * b * cv_x - s2) / (2 * (a * a * cv_y * cv_y + b * b * cv_x * cv_x));
										double cy0 = b * b * (1 - cx0 * cv_x / (a * a)) / cv_y;
										double cx1 = a * a * (2 * b * b * cv_x + s2) / (2 * (a * a * cv_y * cv_y + b * b * cv_x * cv_x));
										double cy1 = b * b * (1 - cx1 * cv_x / (a * a)) / cv_y;
										double firstX = cx0;
										double firstY = cy0;
										double secondX = cx1;
										double secondY = cy1;
										if ((int)(_f35fb_ * PrecisionFactor) != 0) {
											var rotX = FTObject.RotateCoordinate(1, _f35fb_, firstX, firstY);
											var rotY = FTObject.RotateCoordinate(0, _f35fb_, firstX, firstY);
											firstX = rotX;
											firstY = rotY;
										}
										var candidate = new PointD(firstX + centerX, firstY + centerY);
										if (_f368e_(candidate, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidate)) {
											_f2ef6_.Add(candidate);
										}
										if ((int)(_f35fb_ * PrecisionFactor) != 0) {
											var rotX = FTObject.RotateCoordinate(1, _f35fb_, secondX, secondY);
											var rotY = FTObject.RotateCoordinate(0, _f35fb_, secondX, secondY);
											secondX = rotX;
											secondY = rotY;
										}
										candidate = new PointD(secondX + centerX, secondY + centerY);
										if (_f368e_(candidate, pref, rotation, _fdcd_, _fdce_, _f247_, _f248_, check_outside, out hit_point, out _, out _, _f2edf_, options) && FTCompare.IsEqual(hit_point, candidate)) {
											_f2ef6_.Add(candidate);
										}
										// The comparison uses the unturned points and a tie keeps
										// the first solution; only the winner is turned for the
										// result.
										if (FTCompare.Distance(new PointD(x, y), new PointD(cx1 + centerX, cy1 + centerY)) < FTCompare.Distance(new PointD(x, y), new PointD(cx0 + centerX, cy0 + centerY))) {
											cx0 = cx1;
											cy0 = cy1;
										}
										if ((int)(_f35fb_ * PrecisionFactor) != 0) {
											var rotX = FTObject.RotateCoordinate(1, _f35fb_, cx0, cy0);
											var rotY = FTObject.RotateCoordinate(0, _f35fb_, cx0, cy0);
											cx0 = rotX;
											cy0 = rotY;
										}
										hit_point = new PointD(cx0 + centerX, cy0 + centerY);
										return true;
									}
								}
								break;
							}
						}
						// Reached by other types, a target at the centre, or a target inside the
						// ellipse.
						hit_point = default;
						return false;
					}
				}
			}
		}
	}
}
