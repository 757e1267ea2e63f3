/*
 * Draws one sketch primitive of a component layer and tests it for hits: it renders circles,
 * ellipses and arcs with GDI+, finds points on an ellipse outline at a given angle, and checks
 * whether a line segment hits the primitive. Each method reads the primitive's own fields (centre
 * x1/y1, radii r1 and _f35f9_, axis rotation _f35fb_, polyline arrays _f3600_/_f3601_) and
 * combines them with the caller's scale, stretch, rotation and offset values. DrawCircle pushes
 * the centre forward through scale, axis rotation, stretch and component rotation into screen
 * pixels. HitTest works the other way: it rotates the test line back into the shape's unrotated
 * frame and, for curves, rotates the hit points forward again. DrawCircle and HitTest skip a
 * rotation when angle times PrecisionFactor truncates to 0, and skip a scale when it truncates to
 * 100.
 */
using System;
using System.Drawing;
using System.Collections;
using ContainsOptions = FTLib.FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions;

namespace FTLib
{
//________________________________________________________________________________________________
//
//  Complement to FTComponent class
//________________________________________________________________________________________________

public partial class FTComponent: FTObject , IEnumerable
{
public partial class  ComponentGraphics
	{
	public partial class GraphicsLayer
	{
		#region sketch structure
		public partial struct GraphicPrimitive
		{
			//____________________________________________________________________________
			/// <summary>
			/// Draw the circle, the ellipse or the arc of the sketch
			/// </summary>
			/// <returns>true when the shape was drawn</returns>
			public bool DrawCircle(Graphics g, PointD ori_point, PointD ref_point, PointD stretchOrigin, double hStretch, double hScale, double vStretch, double vScale,
				double c_rotation, double rotation, double zoom, PointF location, double axisRotation, double widthScale, double heightScale, double thickness, double beg_a = 0, double endA = 360)
			{

				// Works on local copies of centre and radii, so the struct's fields are not
				// changed. Returns true only when it drew something. It returns false for an
				// ellipse tilted off a multiple of 90 degrees, and for a partial arc of an ellipse
				// or of a filled circle; none of these is drawn here.
				double x = x1;
				double y = y1;
				double rx = r1;
				double ry = _f35f9_;

				// Centre and radius are scaled together, so the shape grows about the sketch
				// origin rather than about its own centre.
				if((int)(widthScale * PrecisionFactor) != 100)
				{
					x *= widthScale;
					rx *= widthScale;
				}

				if ((int)(heightScale * PrecisionFactor) != 100)
				{
					y *= heightScale;
					ry *= heightScale;

				}

				double tmp;
				// Only the centre is rotated, about the sketch origin. tmp keeps the old x because
				// the y formula still needs it after x is overwritten. The radii are not rotated;
				// the axis swap below handles quarter turns.
				if ((int)(axisRotation * PrecisionFactor) != 0){
					tmp = x;
					x = FTObject.RotateCoordinate(1, axisRotation, tmp, y);
					y = FTObject.RotateCoordinate(0, axisRotation, tmp, y);
				}
				// Stretch works in a frame shifted by stretchOrigin and then shifts back. For
				// example, x 10, origin 5 and hStretch 2 give (10 + 5) * 2 - 5 = 25.
				if ((int)(hStretch * PrecisionFactor) != 100)
				{
					x	 =	 (x + stretchOrigin.X)*hStretch - stretchOrigin.X;
					rx *= hStretch;
				}
				if ((int)(vStretch * PrecisionFactor) != 100)
				{
					y =  (y + stretchOrigin.Y)*vStretch - stretchOrigin.Y;
					ry *= vStretch;
				}
				if ((int)(c_rotation * PrecisionFactor) != 0)
				{
					tmp = x;
					// Component rotation uses the same shifted frame as the stretch, and tmp again
					// supplies the pre-rotation x for the y formula.
					x = FTObject.RotateCoordinate(1, c_rotation, x + stretchOrigin.X, y + stretchOrigin.Y) - stretchOrigin.X;
					y = FTObject.RotateCoordinate(0, c_rotation, tmp + stretchOrigin.X, y + stretchOrigin.Y) - stretchOrigin.Y;
				}
				// The start angle takes both rotations so the arc turns with the shape. endA comes
				// in as a sweep and leaves as a positive sweep: _RAD2 is the absolute end, and a
				// negative sweep wraps. For example, start 30 and endA -90 give _RAD2 -60 and
				// sweep 270. A sweep of 0 also becomes 360 and is drawn as a full ellipse.
				beg_a += c_rotation + axisRotation;

				double _RAD2 = beg_a+endA;
				endA = beg_a < _RAD2? _RAD2 - beg_a: 360 + (_RAD2 - beg_a);

				// GDI+ ellipse calls are axis-aligned, so only a circle, or an ellipse turned by a
				// whole number of quarter turns, can be drawn this way.
				if(FTCompare.IsEqual(rx, ry) || FTCompare.IsEqual((c_rotation + axisRotation) %90, 0))
				{
					Pen pen = SharedResources.GetPen(zoom, color, thickness, LineStyle.STY_STDLINE);
					// Adds the origin, reference and stretch-origin offsets, scales by zoom, then
					// adds location, which is already in pixels.
					double x_position = (x + ori_point.X + ref_point.X + stretchOrigin.X)* zoom + location.X;
					double y_position = (y + ori_point.Y + ref_point.Y + stretchOrigin.Y)* zoom + location.Y;
					// y_height holds the horizontal semi-axis (from rx) and y_width the vertical
					// one.
					double y_height = rx * zoom;
					double y_width = ry* zoom;
					// After an odd number of quarter turns the axes trade places. For example, rx
					// 20 and ry 10 rotated 90 degrees are drawn 10 wide and 20 tall.
					if (!FTCompare.IsEqual((c_rotation + axisRotation) %180, 0))
					{
						double tmp_width = y_width;
						y_width = y_height;
						y_height = tmp_width;
					}

					//painting end
					if (FTCompare.IsEqual(endA, 360))
					{
						// The fill is painted before the outline so the outline stays on top. A
						// transparent fill colour skips the brush entirely.
						if (!FTCompare.ColorEqual(_f2dd5_, Color.Transparent))
						{
							SolidBrush brush = SharedResources.GetBrush(_f2dd5_);
							// The bounding box starts at centre minus the semi-axes and is twice
							// the semi-axes in size.
							FillEllipse(g, brush,
								x_position - y_height,
								y_position - y_width,
								y_height * 2d,
								y_width * 2d);
						}

						DrawEllipse(g, pen,
							x_position - y_height,
							y_position - y_width,
							y_height * 2d,
							y_width * 2d);
						return true;
					}
					else if (FTCompare.IsEqual(rx, ry) && FTCompare.ColorEqual(_f2dd5_, Color.Transparent))
					{
							// The start is mirrored to 360 - beg_a and the sweep is negated. This
							// turns the counter-clockwise angles used here into the clockwise ones
							// of a y-down screen. For example, start 30 and sweep 90 are passed as
							// 330 and -90.
							DrawArc(g, pen,
						x_position - y_height,
						y_position - y_width,
						y_height * 2d,
						y_width * 2d,
						360d - beg_a,
						-endA);
						return true;
					}
				}
				// Reached for shapes none of the branches above can draw.
				return false;
			} // DrawCircle

			//____________________________________________________________________________
			/// <summary>
			/// Calculate the stretched point, need to be transform to text location
			/// </summary>
			public PointD GetStretch(double angle, double hScale, double vScale)
			{
				// Applies the axis rotation by default.
				return GetStretch(angle, hScale, vScale, true);
			}
			public PointD GetStretch(double angle, double hScale, double vScale, Boolean consider_axis_rot)
			{
				//Find the radius
				double hDim = r1 * hScale;
				// Returns the point where a ray from the centre at angle degrees meets the ellipse
				// with semi-axes r1*hScale and _f35f9_*vScale. Angles run counter-clockwise with y
				// pointing down, so 90 gives a point above the centre. Quarter angles get exact
				// values because tan has no finite value at 90 and 270.
				double vDim = _f35f9_ * vScale;

				// The general formula works on magnitudes; the signs of the scales are put back
				// afterwards.
				double hMod = Math.Abs(hDim);
				double vMod = Math.Abs(vDim);

				double x;
				double y;
				if (FTCompare.IsEqual(angle,0))
				{
					x = hDim;
					y = 0;
				}
				/* Handle 90 degrees */
				else if ( FTCompare.IsEqual(angle, 90) )
				{
					x = 0;
					y = -vDim;
				}
				else if ( FTCompare.IsEqual(angle, 180) )
				{
					x = -hDim;
					y = 0;
				}
				// Handle 270 degrees 
				else if (FTCompare.IsEqual(angle, 270))
				{
					x = 0;
					y = vDim;
				}
				else
				{
					//
					// Verify then manipulate to retrive the answer
					//
					double k= (-Math.Tan(angle * Math.PI / 180));
					// Solving y = k*x together with x^2/h^2 + y^2/v^2 = 1 gives x = h*v / sqrt(v^2
					// + h^2*k^2), which equals the form below. For example, h = v = 10 and angle
					// 45 give k = -1, x = 100/200 * sqrt(200) ≈ 7.07 and y ≈ -7.07.
					x = hMod * vMod / (( vMod * vMod + hMod * hMod * k * k)) * Math.Sqrt(hMod * hMod * k * k + vMod * vMod);
					y = hMod * vMod * k / ((vMod * vMod + hMod * hMod * k * k)) * Math.Sqrt(hMod * hMod * k * k + vMod * vMod);
					// tan repeats every 180 degrees, so the formula always yields the right-hand
					// point. Angles strictly between 90 and 270 flip both coordinates to the left
					// half.
					if (angle > 90 && angle <270)
					{
						x = -x;
						y = -y;
					}
					// A negative scale mirrors the ellipse, which taking the absolute values hid.
					if (hScale < 0)
					{
						x = -x;
					}

					if (vScale < 0){
						y = -y;
					}


					//line equation x = hMod * vMod / ( sqrt( hMod*hMod * tan^2(angle) + vMod*vMod ));
				}
				// Unlike DrawCircle and HitTest, this skip test uses FTCompare.IsEqual rather than
				// PrecisionFactor truncation.
				if(consider_axis_rot && !FTCompare.IsEqual(_f35fb_,0))
				{
					double new_x = FTObject.RotateCoordinate(1, _f35fb_, x, y);
					double new_y = FTObject.RotateCoordinate(0, _f35fb_, x, y);

					x = new_x;
					y = new_y;

				}

				PointD text = new PointD(x, y);

				return text;
			}

			//____________________________________________________________________________
			/// <summary>
			/// Get the first vector point from a sketch
			/// </summary>
			public PointD GetRaw(double angle, double hScale, double vScale)
			{
				//Find the radius
				double hDim = r1 * hScale;
				// Unlike GetStretch, angle is used as the ellipse's parameter (cos, sin), not as
				// the direction of a ray. On a non-circular ellipse the two methods therefore give
				// different points. For example, semi-axes 20 and 10 at 45 degrees give (14.14,
				// -7.07) here and (8.94, -8.94) from GetStretch. No axis rotation is applied, and
				// negative scales pass their sign straight through.
				double vDim = _f35f9_ * vScale;

				double x;
				double y;
				if ( FTCompare.IsEqual(angle, 0) )
				{
					x = hDim;
					y = 0;
				}
				/* Handle 90 degrees */
				else if (FTCompare.IsEqual(angle, 90))
				{
					x = 0;
					y = -vDim;
				}
				/* Handle 180 degrees */
				else if (FTCompare.IsEqual(angle, 180))
				{
					x = -hDim;
					y = 0;
				}
				/* Handle 270 degrees */
				else if (FTCompare.IsEqual(angle, 270))
				{
					x = 0;
					y = vDim;
				}
				else
				{ 					
					x = Math.Cos(angle * Math.PI / 180) * hDim;
					y = -Math.Sin(angle * Math.PI / 180) * vDim;
				}

				PointD raw = new PointD(x, y);

				return raw;
			}

			#region entities

			/// <summary>
			/// Returns true when line hits this primitive placed at pref, with hit_point set to the
			/// hit. Otherwise it returns false with hit_point empty. options decide whether
			/// rotation, hScale/vScale and the hx/hy offset apply; a disabled one falls back to 0,
			/// 1 or 0. Rather than moving the shape, the test line is rotated by negated angles
			/// into the shape's unrotated frame.
			/// </summary>
			public bool HitTest(LineSegmentD line, PointD pref, double rotation, double hx, double hy, double hScale, double vScale, out PointD hit_point, out int index, bool allow_line_crossing, int max_allowed_poly_intersections, double hitDelta, ContainsOptions options)
			{
				double lineX1 = line.p1.X;
				double lineY1 = line.p1.Y;
				double lineX2 = line.p2.X;
				double lineY2 = line.p2.Y;
				double ref_x = pref.X;
				double ref_y = pref.Y;
				// Stays 0 for markers and rectangles. Lines and polylines set it to the end index
				// of the last segment examined, and curves take whatever _f368e_ reports.
				index = 0;
				double compRot = options.ApplyRotation ? rotation : 0d;
				double scaleX = options.ApplyScale ? hScale : 1.0;
				double scaleY = options.ApplyScale ? vScale : 1.0;
				double extensionX = options.ApplyOffset ? hx : 0d;
				double extensionY = options.ApplyOffset ? hy : 0d;

				hit_point = new PointD();

				switch (type)
				{
					case ShapeType.Marker:
						if ((int)(compRot * PrecisionFactor) != 0)
						{
							// The pivot for the component rotation is pref shifted by the offset,
							// the same pivot used in every branch.
							double new_x1A = FTObject.RotateCoordinate(1, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_x + extensionX;
							double new_y1A = FTObject.RotateCoordinate(0, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_y + extensionY;
							double new_x2A = FTObject.RotateCoordinate(1, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_x + extensionX;
							double new_y2A = FTObject.RotateCoordinate(0, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_y + extensionY;

							lineX1 = new_x1A;
							lineY1 = new_y1A;
							lineX2 = new_x2A;
							lineY2 = new_y2A;
						}

						// A marker is a single point. It counts as hit when it lies within
						// hitDelta of the line.
						double btnX = ref_x + x1 * scaleX + extensionX;
						double btnY = ref_y + y1 * scaleY + extensionY;

						var markerLine = new LineSegmentD(lineX1, lineY1, lineX2, lineY2);
						if (markerLine.Contains(new PointD(btnX, btnY), hitDelta))
						{
							hit_point = new PointD(btnX, btnY);
							return true;
						}
						break;
					case ShapeType.Line:
					case ShapeType.Polyline:
						{
							if ((int)(compRot * PrecisionFactor) != 0)
							{
								double new_x1A = FTObject.RotateCoordinate(1, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_x + extensionX;
								double new_y1A = FTObject.RotateCoordinate(0, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_y + extensionY;
								double new_x2A = FTObject.RotateCoordinate(1, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_x + extensionX;
								double new_y2A = FTObject.RotateCoordinate(0, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_y + extensionY;

								lineX1 = new_x1A;
								lineY1 = new_y1A;
								lineX2 = new_x2A;
								lineY2 = new_y2A;
							}
							// A Line runs the loop body once using x1..y2. A Polyline walks
							// consecutive point pairs for index 1 to Length-1, so it needs at
							// least two points or the first array read is out of range.
							index = 1;
							int intersections = 0;
							do
							{
								if (type == ShapeType.Polyline)
								{
									// The struct's x1..y2 fields serve as scratch for the current
									// polyline segment.
									x1 = _f3600_[index - 1];
									y1 = _f3601_[index - 1];
									x2 = _f3600_[index];
									y2 = _f3601_[index];
								}

								var _x1 = ref_x + x1 * scaleX + extensionX;
								var _y1 = ref_y + y1 * scaleY + extensionY;
								var _x2 = ref_x + x2 * scaleX + extensionX;
								var _y2 = ref_y + y2 * scaleY + extensionY;
								
								if (type == ShapeType.Polyline)
								{
									// The fields are zeroed before the test on every pass, so a
									// polyline's x1..y2 are zero whenever HitTest returns.
									x1 = y1 = x2 = y2 = 0;
								}

								var backgroundLine = new LineSegmentD(lineX1, lineY1, lineX2, lineY2);
								var sketchLine = new LineSegmentD(_x1, _y1, _x2, _y2);
								if (backgroundLine.IntersectsWith(sketchLine))
								{
									hit_point = GeometryMath.IntersectLines(backgroundLine, sketchLine);
									// Two parallel horizontal or vertical segments that intersect
									// overlap, and they count as a hit regardless of the crossing
									// policy.
									if ((backgroundLine.IsHorizontal && sketchLine.IsHorizontal) ||
										(backgroundLine.IsVertical && sketchLine.IsVertical))
										return true;
									//don't count crossings
									if (!allow_line_crossing)
										return true;
									// When crossings are allowed, a Line never reports a plain
									// crossing. A Polyline reports one only once its count exceeds
									// the maximum; for example, a maximum of 1 needs two crossed
									// segments.
									if (type == ShapeType.Polyline)
									{
										//Push out of tolerable region
										if (++intersections > max_allowed_poly_intersections)
											return true;
									}
								}

							} while (type == ShapeType.Polyline && ++index < _f3600_.Length);

							// Falls through to the end, which returns false and clears hit_point.
							break;
						}
					case ShapeType.Rectangle:
					case ShapeType.FilledRectangle:
					case ShapeType.Text:
						{
							// The component rotation is undone first and the axis rotation second,
							// which is the reverse of the order in which they are applied to the
							// shape. _f1167_ and _f1175_ offset the rotation centre.
							if ((int)(compRot * PrecisionFactor) != 0)
							{
								double new_x1A = FTObject.RotateCoordinate(1, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_x + extensionX;
								double new_y1A = FTObject.RotateCoordinate(0, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_y + extensionY;
								double new_x2A = FTObject.RotateCoordinate(1, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_x + extensionX;
								double new_y2A = FTObject.RotateCoordinate(0, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_y + extensionY;

								lineX1 = new_x1A;
								lineY1 = new_y1A;
								lineX2 = new_x2A;
								lineY2 = new_y2A;
							}
							// The axis rotation pivots on pref plus _f1167_/_f1175_ plus the
							// offset, unlike the ellipse branch, which pivots on x1/y1.
							if ((int)(_f35fb_ * PrecisionFactor) != 0)
							{
								double new_x1A = FTObject.RotateCoordinate(1, -_f35fb_, lineX1 - ref_x - _f1167_ - extensionX, lineY1 - ref_y - _f1175_ - extensionY) + ref_x + _f1167_ + extensionX;
								double new_y1A = FTObject.RotateCoordinate(0, -_f35fb_, lineX1 - ref_x - _f1167_ - extensionX, lineY1 - ref_y - _f1175_ - extensionY) + ref_y + _f1175_ + extensionY;
								double new_x2A = FTObject.RotateCoordinate(1, -_f35fb_, lineX2 - ref_x - _f1167_ - extensionX, lineY2 - ref_y - _f1175_ - extensionY) + ref_x + _f1167_ + extensionX;
								double new_y2A = FTObject.RotateCoordinate(0, -_f35fb_, lineX2 - ref_x - _f1167_ - extensionX, lineY2 - ref_y - _f1175_ - extensionY) + ref_y + _f1175_ + extensionY;


								lineX1 = new_x1A;
								lineY1 = new_y1A;
								lineX2 = new_x2A;
								lineY2 = new_y2A;
							}

							// Corners come from x1/y1 and w/h scaled by the same factors, so the
							// rectangle scales about pref.
							double _x = ref_x + x1 * scaleX + extensionX;
							double _y = ref_y + y1 * scaleY + extensionY;
							double dx = _x + w * scaleX;
							double dy = _y + h * scaleY;

							var lineBounds = new LineSegmentD(lineX1, lineY1, lineX2, lineY2);
							var rect_left = new LineSegmentD(_x, _y, _x, dy);
							var rect_right = new LineSegmentD(_x, dy, dx, dy);
							var rect_bottom = new LineSegmentD(dx, dy, dx, _y);
							var rect_top = new LineSegmentD(dx, _y, _x, _y);
							// Edges are tested in a fixed order and the first one intersected
							// wins, so hit_point is on that edge and not necessarily the crossing
							// nearest line.p1.
							if (lineBounds.IntersectsWith(rect_left))
							{
								hit_point = GeometryMath.IntersectLines(lineBounds, rect_left);
								return true;
							}
							else if (lineBounds.IntersectsWith(rect_right))
							{
								hit_point = GeometryMath.IntersectLines(lineBounds, rect_right);
								return true;
							}
							else if (lineBounds.IntersectsWith(rect_bottom))
							{
								hit_point = GeometryMath.IntersectLines(lineBounds, rect_bottom);
								return true;
							}
							else if (lineBounds.IntersectsWith(rect_top))
							{
								hit_point = GeometryMath.IntersectLines(lineBounds, rect_top);
								return true;
							}

							break;
						}
					case ShapeType.Circle:
					case ShapeType.Arc:
						{
							// For a circle, only the component rotation is taken off the line
							// before intersecting.
							if ((int)(compRot * PrecisionFactor) != 0)
							{
								double new_x1A = FTObject.RotateCoordinate(1, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_x + extensionX;
								double new_y1A = FTObject.RotateCoordinate(0, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_y + extensionY;
								double new_x2A = FTObject.RotateCoordinate(1, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_x + extensionX;
								double new_y2A = FTObject.RotateCoordinate(0, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_y + extensionY;

								lineX1 = new_x1A;
								lineY1 = new_y1A;
								lineX2 = new_x2A;
								lineY2 = new_y2A;
							}

							double _x = ref_x + x1 * scaleX + extensionX;
							double _y = ref_y + y1 * scaleY + extensionY;

							// Both semi-axes come from r1, so unequal scaleX and scaleY turn the
							// circle into an axis-aligned ellipse.
							double hDim = r1 * scaleX;
							double vDim = r1 * scaleY;
							var circleBounds = new LineSegmentD(lineX1, lineY1, lineX2, lineY2);
							PointD hitPointLeft, hitPointRight;
							// Yields up to two points, and the count says how many of the out
							// values are meaningful.
							var intersections = GeometryMath.IntersectLineEllipse(circleBounds, new PointD(_x, _y), hDim, vDim, out hitPointLeft, out hitPointRight);
							if (intersections > 0)
							{
								// Each point is rotated forward by _f35fb_ about the unscaled
								// centre offset, then by compRot about the usual pivot. This
								// brings it back to the line's frame before _f368e_ decides
								// whether it counts.
								if ((int)(_f35fb_ * PrecisionFactor) != 0)
								{
									//undo the axis_rotation
									double new_x = FTObject.RotateCoordinate(1, _f35fb_, hitPointLeft.X - ref_x - x1 - extensionX, hitPointLeft.Y - ref_y - y1 - extensionY) + ref_x + x1 + extensionX;
									double new_y = FTObject.RotateCoordinate(0, _f35fb_, hitPointLeft.X - ref_x - x1 - extensionX, hitPointLeft.Y - ref_y - y1 - extensionY) + ref_y + y1 + extensionY;
									hitPointLeft.X = new_x;
									hitPointLeft.Y = new_y;
								}
								if ((int)(compRot * PrecisionFactor) != 0)
								{
									//undo the component_rotation
									double new_x = FTObject.RotateCoordinate(1, compRot, hitPointLeft.X - ref_x - extensionX, hitPointLeft.Y - ref_y - extensionY) + ref_x + extensionX;
									double new_y = FTObject.RotateCoordinate(0, compRot, hitPointLeft.X - ref_x - extensionX, hitPointLeft.Y - ref_y - extensionY) + ref_y + extensionY;
									hitPointLeft.X = new_x;
									hitPointLeft.Y = new_y;
								}
								// _f368e_ overwrites hit_point and index. If it rejects the first
								// point, the second intersection gets its own check.
								if (_f368e_(hitPointLeft, pref, rotation, hx, hy, hScale, vScale, false, out hit_point, out _, out index, hitDelta, options))
									return true;

								//this circle has two intersections with the line, check here
								if (intersections > 1)
								{
									if ((int)(_f35fb_ * PrecisionFactor) != 0)
									{
										//undo the axis_rotation
										double new_x = FTObject.RotateCoordinate(1, _f35fb_, hitPointRight.X - ref_x - x1 - extensionX, hitPointRight.Y - ref_y - y1 - extensionY) + ref_x + x1 + extensionX;
										double new_y = FTObject.RotateCoordinate(0, _f35fb_, hitPointRight.X - ref_x - x1 - extensionX, hitPointRight.Y - ref_y - y1 - extensionY) + ref_y + y1 + extensionY;
										hitPointRight.X = new_x;
										hitPointRight.Y = new_y;
									}
									if ((int)(compRot * PrecisionFactor) != 0)
									{
										//undo the component_rotation
										double new_x = FTObject.RotateCoordinate(1, compRot, hitPointRight.X - ref_x - extensionX, hitPointRight.Y - ref_y - extensionY) + ref_x + extensionX;
										double new_y = FTObject.RotateCoordinate(0, compRot, hitPointRight.X - ref_x - extensionX, hitPointRight.Y - ref_y - extensionY) + ref_y + extensionY;
										hitPointRight.X = new_x;
										hitPointRight.Y = new_y;
									}
									if (_f368e_(hitPointRight, pref, rotation, hx, hy, hScale, vScale, false, out hit_point, out _, out index, hitDelta, options))
										return true;
								}
							}
							break;
						}
					case ShapeType.Ellipse:
					case ShapeType.EllipticArc:
						{
							// The axis rotation is taken off first, about pref plus x1/y1 plus the
							// offset, and the component rotation second. This order is the
							// opposite of the rectangle branch.
							if ((int)(_f35fb_ * PrecisionFactor) != 0)
							{
								double new_x1A = FTObject.RotateCoordinate(1, -_f35fb_, lineX1 - ref_x - x1 - extensionX, lineY1 - ref_y - y1 - extensionY) + ref_x + x1 + extensionX;
								double new_y1A = FTObject.RotateCoordinate(0, -_f35fb_, lineX1 - ref_x - x1 - extensionX, lineY1 - ref_y - y1 - extensionY) + ref_y + y1 + extensionY;
								double new_x2A = FTObject.RotateCoordinate(1, -_f35fb_, lineX2 - ref_x - x1 - extensionX, lineY2 - ref_y - y1 - extensionY) + ref_x + x1 + extensionX;
								double new_y2A = FTObject.RotateCoordinate(0, -_f35fb_, lineX2 - ref_x - x1 - extensionX, lineY2 - ref_y - y1 - extensionY) + ref_y + y1 + extensionY;


								lineX1 = new_x1A;
								lineY1 = new_y1A;
								lineX2 = new_x2A;
								lineY2 = new_y2A;

							}
							if ((int)(compRot * PrecisionFactor) != 0)
							{
								double new_x1B = FTObject.RotateCoordinate(1, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_x + extensionX;
								double new_y1B = FTObject.RotateCoordinate(0, -compRot, lineX1 - ref_x - extensionX, lineY1 - ref_y - extensionY) + ref_y + extensionY;
								double new_x2B = FTObject.RotateCoordinate(1, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_x + extensionX;
								double new_y2B = FTObject.RotateCoordinate(0, -compRot, lineX2 - ref_x - extensionX, lineY2 - ref_y - extensionY) + ref_y + extensionY;

								lineX1 = new_x1B;
								lineY1 = new_y1B;
								lineX2 = new_x2B;
								lineY2 = new_y2B;
							}

							double _x = ref_x + x1 * scaleX + extensionX;
							double _y = ref_y + y1 * scaleY + extensionY;

							double hDim = r1 * scaleX;
							// Unlike the circle branch, the vertical semi-axis comes from _f35f9_,
							// so the ellipse keeps its own proportions before scaling.
							double vDim = _f35f9_ * scaleY;
							var ellipseBounds = new LineSegmentD(lineX1, lineY1, lineX2, lineY2);
							PointD hitPointLeft, hitPointRight;
							var intersections = GeometryMath.IntersectLineEllipse(ellipseBounds, new PointD(_x, _y), hDim, vDim, out hitPointLeft, out hitPointRight);
							if (intersections > 0)
							{
								// Same forward rotation of the hit point as in the circle branch,
								// pivoting on the unscaled centre offset.
								if ((int)(_f35fb_ * PrecisionFactor) != 0)
								{
									//undo the axis_rotation
									double new_x = FTObject.RotateCoordinate(1, _f35fb_, hitPointLeft.X - ref_x - x1 - extensionX, hitPointLeft.Y - ref_y - y1 - extensionY) + ref_x + x1 + extensionX;
									double new_y = FTObject.RotateCoordinate(0, _f35fb_, hitPointLeft.X - ref_x - x1 - extensionX, hitPointLeft.Y - ref_y - y1 - extensionY) + ref_y + y1 + extensionY;
									hitPointLeft.X = new_x;
									hitPointLeft.Y = new_y;
								}
								if ((int)(compRot * PrecisionFactor) != 0)
								{
									//undo the component_rotation
									double new_x = FTObject.RotateCoordinate(1, compRot, hitPointLeft.X - ref_x - extensionX, hitPointLeft.Y - ref_y - extensionY) + ref_x + extensionX;
									double new_y = FTObject.RotateCoordinate(0, compRot, hitPointLeft.X - ref_x - extensionX, hitPointLeft.Y - ref_y - extensionY) + ref_y + extensionY;
									hitPointLeft.X = new_x;
									hitPointLeft.Y = new_y;
								}
								bool intersectionIsSignificant;
								if (_f368e_(hitPointLeft, pref, rotation, hx, hy, hScale, vScale, false, out hit_point, out intersectionIsSignificant, out index, hitDelta, options))
									return true;

								//this ellipse has two intersections with the line, check here
								if (intersections > 1)
								{
									if ((int)(_f35fb_ * PrecisionFactor) != 0)
									{
										//undo the axis_rotation
										double new_x = FTObject.RotateCoordinate(1, _f35fb_, hitPointRight.X - ref_x - x1 - extensionX, hitPointRight.Y - ref_y - y1 - extensionY) + ref_x + x1 + extensionX;
										double new_y = FTObject.RotateCoordinate(0, _f35fb_, hitPointRight.X - ref_x - x1 - extensionX, hitPointRight.Y - ref_y - y1 - extensionY) + ref_y + y1 + extensionY;
										hitPointRight.X = new_x;
										hitPointRight.Y = new_y;
									}
									if ((int)(compRot * PrecisionFactor) != 0)
									{
										//undo the component_rotation
										double new_x = FTObject.RotateCoordinate(1, compRot, hitPointRight.X - ref_x - extensionX, hitPointRight.Y - ref_y - extensionY) + ref_x + extensionX;
										double new_y = FTObject.RotateCoordinate(0, compRot, hitPointRight.X - ref_x - extensionX, hitPointRight.Y - ref_y - extensionY) + ref_y + extensionY;
										hitPointRight.X = new_x;
										hitPointRight.Y = new_y;
									}
									if (_f368e_(hitPointRight, pref, rotation, hx, hy, hScale, vScale, false, out hit_point, out intersectionIsSignificant, out index, hitDelta, options))
										return true;
								}
							}
							break;
						}
					// Shape types not listed above are never hit.
					default:
						hit_point = new PointD();
						return false;
				}
				// Reached after every failed branch, so a false result never carries an
				// intersection point computed along the way.
				hit_point = new PointD();
				return false;
			}

			#endregion
		}
		#endregion
	}
	}
}
}
