/*
 * Tests whether a point lies on one graphic primitive within a tolerance and, on a hit, returns
 * the snapped point on the shape. The method first turns the point back by the shared rotation
 * about the reference point, and for some shapes by the primitive's own rotation. It then switches
 * on the shape type and runs one geometric test in that frame: distance to a marker, the
 * perpendicular foot on line segments, projection onto rectangle edges, or radius and focal-sum
 * checks on circles and ellipses. DrawOptions decides whether rotation, scale and offset apply.
 * Setting check_outside extends lines past their ends, lets arcs match beyond their span, and adds
 * bounding-corner hits for circles and ellipses.
 */
using System;
using System.Collections;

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
					/// Returns true on a hit, with hit_point set to the matched point on the shape.
					/// _f2edf_ is the tolerance in every comparison, including the degree
					/// comparisons for arcs. For polylines, index reports the end index of the
					/// closest segment. _f368d_ reports whether the point fell inside the segment
					/// box or the arc span.
					/// </summary>
					public bool _f368e_(PointD point, PointD pref, double rotation, double _fdcd_, double _fdce_, double _f247_, double _f248_, bool check_outside, out PointD hit_point, out bool _f368d_, out int index, double _f2edf_, DrawOptions options)
					{
						var pointX = point.X;
						double pointY = point.Y;
						var refX = pref.X;
						var refY = pref.Y;
						// Options that are switched off fall back to neutral values (rotation 0,
						// scale 1, offset 0), so the formulas below need no separate branches.
						var activeRotation = options.ApplyRotation ? rotation : 0.0;
						var scaleX = options.ApplyScale ? _f247_ : 1.0;
						var scaleY = options.ApplyScale ? _f248_ : 1.0;
						var offsetX = options.ApplyOffset ? _fdcd_ : 0.0;
						var offsetY = options.ApplyOffset ? _fdce_ : 0.0;
						// These outputs are cleared first so that every return path leaves them
						// defined. Only the line and arc cases set them again.
						_f368d_ = false;
						index = 0;
						switch (type)
						{
							case ShapeType.Marker:
							{
								// The cast truncates toward zero, so a rotation whose product with
								// PrecisionFactor is below one in magnitude is skipped. Otherwise
								// the point is turned by the negative angle about (refX + offsetX,
								// refY + offsetY), so the shape can be tested unrotated. The other
								// cases repeat this step.
								if ((int)(activeRotation * PrecisionFactor) != 0)
								{
									double rotatedX = RotateCoordinate(1, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refX + offsetX;
									double rotatedY = RotateCoordinate(0, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refY + offsetY;
									pointX = rotatedX;
									pointY = rotatedY;
								}
								double markerX = refX + x1 * scaleX + offsetX;
								double markerY = refY + y1 * scaleY + offsetY;
								// The test is a strict less-than, so a point exactly one tolerance
								// away does not hit the marker.
								if (FTCompare.Distance(new PointD(pointX, pointY), new PointD(markerX, markerY)) < _f2edf_)
								{
									hit_point = new PointD(markerX, markerY);
									return true;
								}
								break;
							}
							case ShapeType.Line:
							case ShapeType.Polyline:
							{
								if ((int)(activeRotation * PrecisionFactor) != 0)
								{
									double rotatedX = RotateCoordinate(1, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refX + offsetX;
									double rotatedY = RotateCoordinate(0, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refY + offsetY;
									pointX = rotatedX;
									pointY = rotatedY;
								}
								// Segment k runs from array entry k-1 to entry k, so the walk
								// starts at 1. A Line makes exactly one pass using the x1..y2
								// fields.
								index = 1;
								int bestIndex = 0;
								PointD bestPoint = default(PointD);
								// Any candidate within twice the tolerance is remembered, but only
								// one strictly under the tolerance is accepted after the loop.
								double bestDistance = 2.0 * _f2edf_;
								for (; ;)
								{
									_f368d_ = false;
									// For a polyline, the current segment is loaded into this
									// struct's x1, y1, x2, y2 fields, which are reset to 0 just
									// below. After a polyline test they therefore hold 0. The
									// arrays are expected to have equal lengths of at least two.
									if (type == ShapeType.Polyline)
									{
										x1 = _f3600_[index - 1];
										y1 = _f3601_[index - 1];
										x2 = _f3600_[index];
										y2 = _f3601_[index];
									}
									double startX = refX + x1 * scaleX + offsetX;
									double startY = refY + y1 * scaleY + offsetY;
									double endX = refX + x2 * scaleX + offsetX;
									double endY = refY + y2 * scaleY + offsetY;
									if (type == ShapeType.Polyline)
									{
										x1 = (y1 = (x2 = (y2 = 0.0)));
									}
									// The segment's bounding box, widened by the tolerance on
									// every side, gates the test unless check_outside is set.
									if (pointX >= Math.Min(startX, endX) - _f2edf_ && pointX <= Math.Max(startX, endX) + _f2edf_ && pointY >= Math.Min(startY, endY) - _f2edf_ && pointY <= Math.Max(startY, endY) + _f2edf_)
									{
										_f368d_ = true;
									}
									if (_f368d_ || check_outside)
									{
										// Vertical and horizontal segments return at once with an
										// unclamped perpendicular projection. This skips the
										// best-distance search, so in a polyline the first such
										// segment near the point wins.
										if (FTCompare.IsEqual(startX, endX))
										{
											if (FTCompare.NearlyEqual(pointX, startX, _f2edf_))
											{
												hit_point = new PointD(startX, pointY);
												return true;
											}
										}
										else if (FTCompare.IsEqual(startY, endY))
										{
											if (FTCompare.NearlyEqual(pointY, startY, _f2edf_))
											{
												hit_point = new PointD(pointX, startY);
												return true;
											}
										}
										else if (FTCompare.NearlyEqual(pointY, startY + (pointX - startX) * (endY - startY) / (endX - startX), _f2edf_) || FTCompare.NearlyEqual(pointX, startX + (pointY - startY) * (endX - startX) / (endY - startY), _f2edf_))
										{
											// The foot of the perpendicular comes from
											// intersecting the segment's line with the normal
											// through the point. Example: segment (0,0)-(10,10)
											// and point (4,6): slope 1, intercept 0,
											// normalIntercept 10, footX = 10/2 = 5, footY = 5,
											// distance ≈ 1.414.
											double slope = (endY - startY) / (endX - startX);
											double intercept = startY - slope * startX;
											double normalIntercept = pointY + 1.0 / slope * pointX;
											double footX = (normalIntercept - intercept) / (slope + 1.0 / slope);
											// Without check_outside, footX is clamped to the
											// segment's x range, and footY is recomputed from it,
											// so a point beyond an end snaps to that endpoint.
											if (!check_outside)
											{
												if (footX < Math.Min(startX, endX))
												{
													footX = Math.Min(startX, endX);
												}
												if (footX > Math.Max(startX, endX))
												{
													footX = Math.Max(startX, endX);
												}
											}
											double footY = intercept + slope * footX;
											double distance = FTCompare.Distance(new PointD(pointX, pointY), new PointD(footX, footY));
											if (distance < bestDistance)
											{
												bestPoint = new PointD(footX, footY);
												bestIndex = index;
												bestDistance = distance;
											}
										}
									}
									// A Line stops after its single pass. A Polyline stops once
									// the pre-incremented index reaches the array length, so every
									// segment is visited.
									if (type == ShapeType.Line || (type == ShapeType.Polyline && ++index >= _f3600_.Length))
									{
										break;
									}
								}
								if (bestDistance < _f2edf_)
								{
									hit_point = bestPoint;
									index = bestIndex;
									return true;
								}
								break;
							}
							case ShapeType.Rectangle:
							case ShapeType.FilledRectangle:
							case ShapeType.Text:
							{
								// The shape's own rotation _f35fb_ is undone about its origin
								// (_f1167_, _f1175_) after the shared rotation. Below, the hit is
								// rotated forward about originX/originY.
								if ((int)(activeRotation * PrecisionFactor) != 0)
								{
									double rotatedX = RotateCoordinate(1, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refX + offsetX;
									double rotatedY = RotateCoordinate(0, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refY + offsetY;
									pointX = rotatedX;
									pointY = rotatedY;
								}
								if ((int)(_f35fb_ * PrecisionFactor) != 0)
								{
									double unrotatedX = RotateCoordinate(1, -_f35fb_, pointX - refX - _f1167_ - offsetX, pointY - refY - _f1175_ - offsetY) + refX + _f1167_ + offsetX;
									double unrotatedY = RotateCoordinate(0, -_f35fb_, pointX - refX - _f1167_ - offsetX, pointY - refY - _f1175_ - offsetY) + refY + _f1175_ + offsetY;
									pointX = unrotatedX;
									pointY = unrotatedY;
								}
								// The box edges are computed after the point has been turned into
								// the rectangle's unrotated frame. Edges are then tried in the
								// order top, bottom, left, right, and the first match wins.
								double left = refX + x1 * scaleX + offsetX;
								double top = refY + y1 * scaleY + offsetY;
								double right = left + w * scaleX;
								double bottom = top + h * scaleY;
								double originX = refX + _f1167_ * scaleX + offsetX;
								double originY = refY + _f1175_ * scaleY + offsetY;
								bool result = false;
								hit_point = default(PointD);
								// Example: left 0, right 10, top 0, bottom 5, tolerance 1, point
								// (4, 0.5). This matches the top edge, and the hit becomes (4, 0),
								// because 0.5 is nearer to top than to bottom.
								if (FTCompare.NearlyEqual(pointY, top, _f2edf_) && pointX >= left - _f2edf_ && pointX <= right + _f2edf_)
								{
									// A point lying exactly on a vertical side within the box is
									// already on the outline, so it is kept unchanged rather than
									// projected.
									if ((FTCompare.IsEqual(pointX, left) || FTCompare.IsEqual(pointX, right)) && pointY >= top && pointY <= bottom)
									{
										hit_point = new PointD(pointX, pointY);
									}
									else
									{
										hit_point = new PointD(pointX, (Math.Abs(pointY - top) < Math.Abs(pointY - bottom)) ? top : bottom);
									}
									result = true;
								}
								else if (FTCompare.NearlyEqual(pointY, bottom, _f2edf_) && pointX >= left - _f2edf_ && pointX <= right + _f2edf_)
								{
									if ((FTCompare.IsEqual(pointX, left) || FTCompare.IsEqual(pointX, right)) && pointY >= top && pointY <= bottom)
									{
										hit_point = new PointD(pointX, pointY);
									}
									else
									{
										hit_point = new PointD(pointX, (Math.Abs(pointY - top) < Math.Abs(pointY - bottom)) ? top : bottom);
									}
									result = true;
								}
								else if (FTCompare.NearlyEqual(pointX, left, _f2edf_) && pointY >= top - _f2edf_ && pointY <= bottom + _f2edf_)
								{
									if ((FTCompare.IsEqual(pointY, top) || FTCompare.IsEqual(pointY, bottom)) && pointX >= left && pointX <= right)
									{
										hit_point = new PointD(pointX, pointY);
									}
									else
									{
										hit_point = new PointD((Math.Abs(pointX - left) < Math.Abs(pointX - right)) ? left : right, pointY);
									}
									result = true;
								}
								else if (FTCompare.NearlyEqual(pointX, right, _f2edf_) && pointY >= top - _f2edf_ && pointY <= bottom + _f2edf_)
								{
									if ((FTCompare.IsEqual(pointY, top) || FTCompare.IsEqual(pointY, bottom)) && pointX >= left && pointX <= right)
									{
										hit_point = new PointD(pointX, pointY);
									}
									else
									{
										hit_point = new PointD((Math.Abs(pointX - left) < Math.Abs(pointX - right)) ? left : right, pointY);
									}
									result = true;
								}
								else if (FTCompare.NearlyEqual(pointX, (left + right) / 2.0, _f2edf_) && FTCompare.NearlyEqual(pointY, (top + bottom) / 2.0, _f2edf_))
								{
									// The centre counts as a grab point for all three shape types,
									// within the tolerance on each axis.
									hit_point = new PointD((left + right) / 2.0, (top + bottom) / 2.0);
									result = true;
								}
								else if (type == ShapeType.Text)
								{
									// Only Text also accepts a point anywhere inside its box, and
									// the hit snaps to the centre.
									RectangleD bounds = new RectangleD(left, top, right - left, bottom - top);
									if (bounds.Contains(new PointD(pointX, pointY)))
									{
										hit_point = new PointD((left + right) / 2.0, (top + bottom) / 2.0);
										result = true;
									}
								}
								// The hit was found in the unrotated frame, so it is turned
								// forward by _f35fb_ about the scaled origin to land on the drawn
								// shape.
								if (result)
								{
									double x = hit_point.X - originX;
									double y = hit_point.Y - originY;
									if ((int)(_f35fb_ * PrecisionFactor) != 0)
									{
										double turnedX = RotateCoordinate(1, _f35fb_, x, y);
										double turnedY = RotateCoordinate(0, _f35fb_, x, y);
										x = turnedX;
										y = turnedY;
									}
									hit_point = new PointD(x + originX, y + originY);
									return true;
								}
								break;
							}
							case ShapeType.Circle:
							case ShapeType.Arc:
							{
								if ((int)(activeRotation * PrecisionFactor) != 0)
								{
									double rotatedX = RotateCoordinate(1, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refX + offsetX;
									double rotatedY = RotateCoordinate(0, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refY + offsetY;
									pointX = rotatedX;
									pointY = rotatedY;
								}
								double centerX = refX + x1 * scaleX + offsetX;
								double centerY = refY + y1 * scaleY + offsetY;
								double radius = r1 * scaleX;
								// The radius is scaled by scaleX only. The hit requires the
								// point's distance from the centre to be within the tolerance of
								// that radius.
								if (FTCompare.NearlyEqual(FTCompare.Distance(new PointD(pointX, pointY), new PointD(centerX, centerY)), radius, _f2edf_))
								{
									double startAngle = _f2eef_;
									double endAngle = end;
									// Converts atan2 to degrees with the sign flipped. Example: a
									// point straight above the centre in y-down terms, offset
									// (0,-1), gives atan2 = -90°, so angle = 90.
									double angle = -Math.Atan2(pointY - centerY, pointX - centerX) * 360.0 / 2.0 / Math.PI;
									if (type == ShapeType.Circle)
									{
										_f368d_ = true;
									}
									else
									{
										// Negative start and point angles are moved into 0..360.
										// An end of exactly 0 becomes 360, so an arc ending at 0
										// spans up to the full turn.
										if (startAngle < 0.0)
										{
											startAngle += 360.0;
										}
										if (endAngle <= 0.0)
										{
											endAngle += 360.0;
										}
										if (angle < 0.0)
										{
											angle += 360.0;
										}
										// The second clause handles arcs that wrap past 0.
										// Example: start 300, end 60, angle 10 gives !(true &&
										// false), which is inside. Angle 180 gives !(true &&
										// true), which is outside.
										if ((angle >= startAngle - _f2edf_ && angle <= endAngle + _f2edf_) || (startAngle > endAngle && !(angle < startAngle - _f2edf_ && angle > endAngle + _f2edf_)))
										{
											_f368d_ = true;
										}
									}
									if (_f368d_ || check_outside)
									{
										double dx;
										double dy;
										if (FTCompare.IsEqual(pointX, centerX))
										{
											dx = 0.0;
											dy = ((pointY < centerY) ? (-radius) : radius);
										}
										else if (FTCompare.IsEqual(pointY, centerY))
										{
											dx = ((pointX < centerX) ? (-radius) : radius);
											dy = 0.0;
										}
										else
										{
											// Projects the point radially onto the circle: dx =
											// r/√(1+g²) and dy = g·dx. Example: centre (0,0), r 5,
											// point (3,4): g = 4/3, so dx = 3 and dy = 4. The sign
											// is flipped for points left of the centre.
											double gradient = (pointY - centerY) / (pointX - centerX);
											dx = 1.0 / (1.0 + gradient * gradient) * Math.Sqrt(radius * radius * (1.0 + gradient * gradient));
											dy = gradient / (1.0 + gradient * gradient) * Math.Sqrt(radius * radius * (1.0 + gradient * gradient));
											if (pointX < centerX)
											{
												dx = -dx;
												dy = -dy;
											}
										}
										// When the angle lies within tolerance but outside the
										// exact span, the hit snaps to whichever arc endpoint is
										// nearer. The -sin keeps the endpoints consistent with the
										// sign-flipped angle above.
										if (!check_outside && type != ShapeType.Circle && !(angle >= startAngle && angle <= endAngle) && (!(startAngle > endAngle) || (angle < startAngle && angle > endAngle)))
										{
											double arcStartX = Math.Cos(_f2eef_ * Math.PI / 180.0) * radius;
											double arcStartY = -Math.Sin(_f2eef_ * Math.PI / 180.0) * radius;
											double arcEndX = Math.Cos(end * Math.PI / 180.0) * radius;
											double arcEndY = -Math.Sin(end * Math.PI / 180.0) * radius;
											if (FTCompare.Distance(new PointD(arcStartX + centerX, arcStartY + centerY), new PointD(pointX, pointY)) < FTCompare.Distance(new PointD(arcEndX + centerX, arcEndY + centerY), new PointD(pointX, pointY)))
											{
												dx = arcStartX;
												dy = arcStartY;
											}
											else
											{
												dx = arcEndX;
												dy = arcEndY;
											}
										}
										hit_point = new PointD(dx + centerX, dy + centerY);
										return true;
									}
								}
								// With check_outside, the four corners of the square bounding the
								// circle also count as hits.
								if (check_outside)
								{
									if (FTCompare.NearlyEqual(pointX, centerX + radius, _f2edf_) && FTCompare.NearlyEqual(pointY, centerY + radius, _f2edf_))
									{
										hit_point = new PointD(centerX + radius, centerY + radius);
										return true;
									}
									if (FTCompare.NearlyEqual(pointX, centerX - radius, _f2edf_) && FTCompare.NearlyEqual(pointY, centerY + radius, _f2edf_))
									{
										hit_point = new PointD(centerX - radius, centerY + radius);
										return true;
									}
									if (FTCompare.NearlyEqual(pointX, centerX + radius, _f2edf_) && FTCompare.NearlyEqual(pointY, centerY - radius, _f2edf_))
									{
										hit_point = new PointD(centerX + radius, centerY - radius);
										return true;
									}
									if (FTCompare.NearlyEqual(pointX, centerX - radius, _f2edf_) && FTCompare.NearlyEqual(pointY, centerY - radius, _f2edf_))
									{
										hit_point = new PointD(centerX - radius, centerY - radius);
										return true;
									}
								}
								break;
							}
							case ShapeType.Ellipse:
							case ShapeType.EllipticArc:
							{
								// For ellipses, the own rotation is undone before the shared one,
								// about the unscaled x1, y1 position.
								if ((int)(_f35fb_ * PrecisionFactor) != 0)
								{
									double unrotatedX = RotateCoordinate(1, -_f35fb_, pointX - refX - x1 - offsetX, pointY - refY - y1 - offsetY) + refX + x1 + offsetX;
									double unrotatedY = RotateCoordinate(0, -_f35fb_, pointX - refX - x1 - offsetX, pointY - refY - y1 - offsetY) + refY + y1 + offsetY;
									pointX = unrotatedX;
									pointY = unrotatedY;
								}
								if ((int)(activeRotation * PrecisionFactor) != 0)
								{
									double rotatedX = RotateCoordinate(1, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refX + offsetX;
									double rotatedY = RotateCoordinate(0, -activeRotation, pointX - refX - offsetX, pointY - refY - offsetY) + refY + offsetY;
									pointX = rotatedX;
									pointY = rotatedY;
								}
								double centerX = refX + x1 * scaleX + offsetX;
								double centerY = refY + y1 * scaleY + offsetY;
								double radiusX = r1 * scaleX;
								double radiusY = _f35f9_ * scaleY;
								// A point is on the ellipse when its distances to the two foci sum
								// to twice the larger radius. Example: radii 5 and 3 give
								// focalDistance 4 and foci at ±4. The point (5,0) gives distances
								// 1 + 9 = 10 = 2·5.
								double focalDistance = (radiusX >= radiusY) ? Math.Sqrt(radiusX * radiusX - radiusY * radiusY) : Math.Sqrt(radiusY * radiusY - radiusX * radiusX);
								double focus1X = (radiusX >= radiusY) ? (centerX - focalDistance) : centerX;
								double focus2X = (radiusX >= radiusY) ? (centerX + focalDistance) : centerX;
								double focus1Y = (radiusX >= radiusY) ? centerY : (centerY - focalDistance);
								double focus2Y = (radiusX >= radiusY) ? centerY : (centerY + focalDistance);
								if (FTCompare.NearlyEqual(2.0 * Math.Max(radiusX, radiusY), FTCompare.Distance(new PointD(pointX, pointY), new PointD(focus1X, focus1Y)) + FTCompare.Distance(new PointD(pointX, pointY), new PointD(focus2X, focus2Y)), _f2edf_))
								{
									double startAngle = _f2eef_;
									double endAngle = end;
									double angle = -Math.Atan2(pointY - centerY, pointX - centerX) * 360.0 / 2.0 / Math.PI;
									if (type == ShapeType.Ellipse)
									{
										_f368d_ = true;
									}
									else
									{
										if (startAngle < 0.0)
										{
											startAngle += 360.0;
										}
										if (endAngle <= 0.0)
										{
											endAngle += 360.0;
										}
										if (angle < 0.0)
										{
											angle += 360.0;
										}
										if ((angle >= startAngle - _f2edf_ && angle <= endAngle + _f2edf_) || (startAngle > endAngle && !(angle < startAngle - _f2edf_ && angle > endAngle + _f2edf_)))
										{
											_f368d_ = true;
										}
									}
									if (_f368d_ || check_outside)
									{
										double dx;
										double dy;
										if (FTCompare.IsEqual(pointX, centerX))
										{
											dx = 0.0;
											dy = ((pointY < centerY) ? (-radiusY) : radiusY);
										}
										else if (FTCompare.IsEqual(pointY, centerY))
										{
											dx = ((pointX < centerX) ? (-radiusX) : radiusX);
											dy = 0.0;
										}
										else
										{
											double gradient = (pointY - centerY) / (pointX - centerX);
											// This is the radial projection onto the ellipse,
											// equivalent to dx = a·b/√(b² + a²g²). Example: a 5, b
											// 3, g 1 gives dx = dy ≈ 2.57, and 2.57²/25 + 2.57²/9
											// ≈ 1.
											dx = radiusX * radiusY / (radiusY * radiusY + radiusX * radiusX * gradient * gradient) * Math.Sqrt(radiusX * radiusX * gradient * gradient + radiusY * radiusY);
											dy = radiusX * radiusY * gradient / (radiusY * radiusY + radiusX * radiusX * gradient * gradient) * Math.Sqrt(radiusX * radiusX * gradient * gradient + radiusY * radiusY);
											if (pointX < centerX)
											{
												dx = -dx;
												dy = -dy;
											}
										}
										if (!check_outside && type != ShapeType.Ellipse && !(angle >= startAngle && angle <= endAngle) && (!(startAngle > endAngle) || (angle < startAngle && angle > endAngle)))
										{
											// The endpoints come from GetStretch, and the result
											// is multiplied by the scales again before being
											// compared with the point.
											PointD arcStart = GetStretch(_f2eef_, scaleX, scaleY, false);
											var arcStartX = arcStart.X * scaleX;
											double arcStartY = arcStart.Y * scaleY;
											PointD arcEnd = GetStretch(end, scaleX, scaleY, false);
											double arcEndX = arcEnd.X * scaleX;
											double arcEndY = arcEnd.Y * scaleY;
											if (FTCompare.Distance(new PointD(arcStartX + centerX, arcStartY + centerY), new PointD(pointX, pointY)) < FTCompare.Distance(new PointD(arcEndX + centerX, arcEndY + centerY), new PointD(pointX, pointY)))
											{
												dx = arcStartX;
												dy = arcStartY;
											}
											else
											{
												dx = arcEndX;
												dy = arcEndY;
											}
										}
										// The offset is rotated forward by the own rotation, so
										// the returned hit lies on the drawn, rotated ellipse.
										if ((int)(_f35fb_ * PrecisionFactor) != 0)
										{
											double turnedX = RotateCoordinate(1, _f35fb_, dx, dy);
											double turnedY = RotateCoordinate(0, _f35fb_, dx, dy);
											dx = turnedX;
											dy = turnedY;
										}
										hit_point = new PointD(dx + centerX, dy + centerY);
										return true;
									}
								}
								if (check_outside)
								{
									if (FTCompare.NearlyEqual(pointX, centerX + radiusX, _f2edf_) && FTCompare.NearlyEqual(pointY, centerY + radiusY, _f2edf_))
									{
										hit_point = new PointD(centerX + radiusX, centerY + radiusY);
										return true;
									}
									if (FTCompare.NearlyEqual(pointX, centerX - radiusX, _f2edf_) && FTCompare.NearlyEqual(pointY, centerY + radiusY, _f2edf_))
									{
										hit_point = new PointD(centerX - radiusX, centerY + radiusY);
										return true;
									}
									if (FTCompare.NearlyEqual(pointX, centerX + radiusX, _f2edf_) && FTCompare.NearlyEqual(pointY, centerY - radiusY, _f2edf_))
									{
										hit_point = new PointD(centerX + radiusX, centerY - radiusY);
										return true;
									}
									if (FTCompare.NearlyEqual(pointX, centerX - radiusX, _f2edf_) && FTCompare.NearlyEqual(pointY, centerY - radiusY, _f2edf_))
									{
										hit_point = new PointD(centerX - radiusX, centerY - radiusY);
										return true;
									}
								}
								break;
							}
						}
						// Every case that finds no hit breaks out to here, leaving hit_point at
						// its default.
						hit_point = default(PointD);
						return false;
					}
				}
			}
		}
	}
}
