/*
 * Computes the geometry of one drawing primitive, where the shape type tag decides which fields
 * Draw, Scale, Move and GetRealExtent read. Draw rotates the stored coordinates about the origin
 * by the component rotation and hands them to the matching output call. Scale and Move change the
 * fields in place and return false when nothing changed or the type has no case. GetRealExtent
 * builds an axis-aligned bounding box from the scaled and rotated shape without changing it. Scale
 * can switch the tag between Circle and Ellipse, or between Arc and EllipticArc, so later calls
 * follow the new tag. Arc angles are in degrees.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Windows.Forms;

namespace FTLib
{
	/// <summary>
	/// Description of FT Component
	/// </summary>
	public partial class FTComponent : FTObject, IEnumerable
	{
		#region Intern classes
		
		public partial class ComponentGraphics
		{
			public partial class GraphicsLayer
			{
				public partial struct GraphicPrimitive
				{
					/// <summary>
					/// Selects which fields of the primitive carry meaning. Draw has no branch for
					/// FilledRectangle or None and returns true for them without output.
					/// </summary>
					public enum ShapeType
					{
						None,
						Line,
						Polyline,
						Rectangle,
						FilledRectangle,
						Circle,
						Arc,
						Ellipse,
						EllipticArc,
						Text,
						Marker
					}
					public enum GratientDirection
					{
						None,
						E,
						NE,
						N,
						NW,
						W,
						SW,
						S,
						SE
					}
					
					private static double SizeFactor = 1.2000000000000002;
					private static double MarkerSize = 5;
					private static double HalfFactor = 0.5;
					private static double CapLength = 6;
					private static double CapWidth = 8;
					private static double CapHalfWidth = 4;
					
					
					/// <summary>
					/// Each branch passes its points through RotateCoordinate, with selector 1 for
					/// X and 0 for Y, by rotation degrees about the origin. The tests are separate
					/// ifs on one tag, so at most one branch runs, and the result is always true.
					/// </summary>
					public bool Draw( double rotation )
					{
					
						// Circle, Arc, Ellipse and EllipticArc share one centre, x1/y1, rotated
						// once for whichever call follows.
						if ( type == ShapeType.Circle || type == ShapeType.Arc || type == ShapeType.Ellipse || type == ShapeType.EllipticArc ) {
							double x = FTObject.RotateCoordinate( 1, rotation, x1, y1 );
							double y = FTObject.RotateCoordinate( 0, rotation, x1, y1 );
							
							if ( type == ShapeType.Circle || type == ShapeType.Ellipse ) {
								// When r1 and _f35f9_ compare equal, the shape is drawn as a
								// circle of radius r1 even if its tag is Ellipse. Otherwise the
								// ellipse call also receives _f35f9_ and a tilt.
								if ( FTCompare.IsEqual( r1, _f35f9_ )) {
									_f3608_( new PointD( x, y ), r1, thickness, _f3292_, _f2dd5_, style, true );
								} else {
									// The tilt is _f35fb_ plus rotation, reduced by 360 while it
									// is at or above 360. For example, 300 + 90 = 390 becomes 30.
									// Negative sums are passed unchanged.
									double angle = _f35fb_ + rotation;
									while ( angle >= 360 )
										angle -= 360;
									
									_f3609_( new PointD( x, y ), r1, _f35f9_, angle, thickness, _f3292_, _f2dd5_, style, true );
								}
							}
							
							if ( type == ShapeType.Arc || type == ShapeType.EllipticArc ) {
								if ( FTCompare.IsEqual( r1, _f35f9_ )) {
									// The start and end angles are offset by the rotation for the
									// circular-arc call.
									double s = _f2eef_ + rotation;
									double e = end + rotation;
									
									// These loops reduce the stored start and end fields in place,
									// so drawing an arc changes the primitive's own angles.
									while ( _f2eef_ >= 360 )
										_f2eef_ -= 360;
									
									while ( end >= 360 )
										end -= 360;
									
									_f360a_( new PointD( x, y ), r1, s, e, thickness, _f3292_, _f2dd5_, style, _f345a_, _f345b_, true );
								} else {
									double angle = _f35fb_ + rotation;
									while ( angle >= 360 )
										angle -= 360;
									
									// The elliptic arc receives the stored start and end without
									// the rotation offset. Rotation reaches it only through the
									// tilt angle computed above.
									_f360b_( new PointD( x, y ), r1, _f35f9_, _f2eef_, end, angle, thickness, _f3292_, _f2dd5_, style, _f345a_, _f345b_, true );
								}
							}
						}
						
						// Only the marker position is rotated. color and comment are passed
						// through unchanged.
						if ( type == ShapeType.Marker ) {
							double x1n = FTObject.RotateCoordinate( 1, rotation, x1, y1 );
							double y1n = FTObject.RotateCoordinate( 0, rotation, x1, y1 );
							
							_f360c_( new PointD( x1n, y1n ), color, comment );
						}
						
						// Both endpoints are rotated independently, and a line keeps its caps
						// _f345a_ and _f345b_.
						if ( type == ShapeType.Line ) {
							double x1n = FTObject.RotateCoordinate( 1, rotation, x1, y1 );
							double y1n = FTObject.RotateCoordinate( 0, rotation, x1, y1 );
							double x2n = FTObject.RotateCoordinate( 1, rotation, x2, y2 );
							double y2n = FTObject.RotateCoordinate( 0, rotation, x2, y2 );
							
							AddLine( new PointD( x1n, y1n ), new PointD( x2n, y2n ), thickness, _f3292_, style, _f345a_, _f345b_ );
						}
						
						if ( type == ShapeType.Polyline ) {
							// _f3600_ and _f3601_ are parallel arrays of X and Y values. The count
							// comes from the X array, so the Y array must be at least as long or
							// the loop throws IndexOutOfRangeException.
							int count = _f3600_.Length;
							PointD[] points = new PointD[count];
							
							for ( int i = 0; i < count; ++i ) {
								double px = _f3600_[i];
								double py = _f3601_[i];
								
								points[i].X = FTObject.RotateCoordinate( 1, rotation, px, py );
								points[i].Y = FTObject.RotateCoordinate( 0, rotation, px, py );
							}
							
							_f3605_( points, thickness, _f3292_, _f2dd5_, style, _f345a_, _f345b_ );
						}
						
						if ( type == ShapeType.Rectangle ) {
							// The corners go in the order (x1,y1), (x1,y2), (x2,y2), (x2,y1). A
							// fifth point repeats the first so the polyline call draws a closed
							// outline.
							PointD[] corners = new PointD[5];
							
							corners[0].X = FTObject.RotateCoordinate( 1, rotation, x1, y1 );
							corners[0].Y = FTObject.RotateCoordinate( 0, rotation, x1, y1 );
							corners[1].X = FTObject.RotateCoordinate( 1, rotation, x1, y2 );
							corners[1].Y = FTObject.RotateCoordinate( 0, rotation, x1, y2 );
							corners[2].X = FTObject.RotateCoordinate( 1, rotation, x2, y2 );
							corners[2].Y = FTObject.RotateCoordinate( 0, rotation, x2, y2 );
							corners[3].X = FTObject.RotateCoordinate( 1, rotation, x2, y1 );
							corners[3].Y = FTObject.RotateCoordinate( 0, rotation, x2, y1 );
							corners[4].X = corners[0].X;
							corners[4].Y = corners[0].Y;
							
							// Caps are forced to none because a closed outline has no free ends.
							_f3605_( corners, thickness, _f3292_, _f2dd5_, style, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE );
						}
						
						if ( type == ShapeType.Text ) {
							// Text is placed at _f1167_/_f1175_ rather than x1/y1. Its angle is
							// _f35fb_ plus rotation, reduced the same way as the ellipse tilt.
							double ox = _f1167_;
							double oy = _f1175_;
							
							double tx = FTObject.RotateCoordinate( 1, rotation, ox, oy );
							double ty = FTObject.RotateCoordinate( 0, rotation, ox, oy );
							
							double angle = _f35fb_ + rotation;
							while ( angle >= 360 )
								angle -= 360;
							
							AddText( new PointD( tx, ty ), font_name, _f242_, _f10d9_, _f35b3_, _f35b4_, angle, _f35c9_, _f35ff_, _f3292_, _f2dd5_, _f2f81_, _f3fc_ );
						}
						
						return true;
					}
					
					
					/// <summary>
					/// Returns false with no change when both factors equal 1 under
					/// FTCompare.IsEqual, or when the type is None. A negative factor mirrors the
					/// shape, and the radii are kept non-negative through Math.Abs.
					/// </summary>
					public bool Scale( double scaleX, double scaleY )
					{
						
						if ( FTCompare.IsEqual( scaleX, 1 ) && FTCompare.IsEqual( scaleY, 1 ) )
							return false;
							
						switch ( type ) {
							case ShapeType.Marker:
								x1 *= scaleX;
								y1 *= scaleY;
								break;
							
							case ShapeType.Line:
								x1 *= scaleX;
								y1 *= scaleY;
								x2 *= scaleX;
								y2 *= scaleY;
								break;
							
							case ShapeType.Polyline:
								// Both coordinate arrays are scaled over the X array's length, so
								// they must match in length.
								for ( int i = 0; i < _f3600_.Length; ++i ) {
									_f3600_[i] *= scaleX;
									_f3601_[i] *= scaleY;
								}
								break;

							case ShapeType.Rectangle:
							case ShapeType.FilledRectangle:
								x1 *= scaleX;
								y1 *= scaleY;
								w *= scaleX;
								h *= scaleY;
								break;
							
							// Uneven scaling turns a circle into an ellipse. For example, r1 = 10
							// scaled by (2, 1) gives radii 20 and 10, and the tag becomes Ellipse.
							case ShapeType.Circle:
								x1 *= scaleX;
								y1 *= scaleY;
								
								r1 = Math.Abs( r1 * scaleX );
								_f35f9_ = Math.Abs( _f35f9_ * scaleY );
								
								if ( !FTCompare.AngleEqual( r1, _f35f9_ ) )
									type = ShapeType.Ellipse;
								break;
							
							// An ellipse whose radii come out equal becomes a Circle. For example,
							// radii 20 and 10 scaled by (0.5, 1) give 10 and 10.
							case ShapeType.Ellipse:
								x1 *= scaleX;
								y1 *= scaleY;
								
								r1 = Math.Abs( r1 * scaleX );
								_f35f9_ = Math.Abs( _f35f9_ * scaleY );
								
								if ( FTCompare.AngleEqual( r1, _f35f9_ ) )
									type = ShapeType.Circle;
								break;
							
							case ShapeType.Arc:
								x1 *= scaleX;
								y1 *= scaleY;
							
								r1 = Math.Abs( r1 * scaleX );
								_f35f9_ = Math.Abs( _f35f9_ * scaleY );
								
								// Negative factors also mirror the start and end angles, so the
								// arc keeps covering the same part of the reflected curve.
								MirrorArcAngles( scaleX, scaleY );
								
								if ( !FTCompare.IsEqual( r1, _f35f9_ ) )
									type = ShapeType.EllipticArc;
								break;
							
							case ShapeType.EllipticArc:
								x1 *= scaleX;
								y1 *= scaleY;
								
								r1 = Math.Abs( r1 * scaleX );
								_f35f9_ = Math.Abs( _f35f9_ * scaleY );
								
								MirrorArcAngles( scaleX, scaleY );
								
								// The circular-arc drawing path ignores _f35fb_, so on the change
								// back to Arc the tilt is folded into start and end and then
								// cleared. For example, start 30, end 120 and tilt 300 become
								// start 330, end 60 (420 - 360) and tilt 0.
								if ( FTCompare.IsEqual( r1, _f35f9_ ) ) {
									if ( !FTCompare.IsZero( _f35fb_ ) ) {
										_f2eef_ += _f35fb_;
										while ( _f2eef_ >= 360 )
											_f2eef_ -= 360;
										
										end += _f35fb_;
										while ( end >= 360 )
											end -= 360;
										
										_f35fb_ = 0;
									}
									
									type = ShapeType.Arc;
								}
								break;
							
							// Text height _f10d9_ follows only the Y factor. _f364d_ then receives
							// the anchor _f1167_/_f1175_, which Scale itself leaves unchanged.
							case ShapeType.Text:
								x1 *= scaleX;
								y1 *= scaleY;
								w *= scaleX;
								h *= scaleY;
								_f10d9_ *= scaleY;
								_f364d_( new PointD( _f1167_, _f1175_ ) );
								break;
							
							default:
								return false;
						}
						
						return true;
					}
					
					
					/// <summary>
					/// Mirroring in X maps an angle a to 180 - a, written as 540 - a above 180 so
					/// the result stays between 0 and 360. Mirroring in Y maps a to 360 - a. Each
					/// mirror reverses the direction of travel, so start and end are swapped
					/// afterwards. Example: an arc from 0 to 90 mirrored in X gives 180 and 90,
					/// which the swap turns into 90 to 180. A Y mirror then gives 270 and 180,
					/// which swap to 180 to 270, the same as a half turn.
					/// </summary>
					private void MirrorArcAngles( double scaleX, double scaleY )
					{
					
						if ( scaleX < 0 ) {
							if ( _f2eef_ <= 180 )
								_f2eef_ = 180 - _f2eef_;
							else
								_f2eef_ = 540 - _f2eef_;
							
							if ( end <= 180 )
								end = 180 - end;
							else
								end = 540 - end;
							
							double temp = _f2eef_;
							_f2eef_ = end;
							end = temp;
						}
						
						if ( scaleY < 0 ) {
							_f2eef_ = 360 - _f2eef_;
							end = 360 - end;
							
							double temp = _f2eef_;
							_f2eef_ = end;
							end = temp;
						}
					}
					
					/// <summary>
					/// Applies the same factor on both axes, with the same return rules as the
					/// two-factor overload.
					/// </summary>
					public bool Scale( double scale )
					{
						return Scale( scale, scale );
					}
					
					
					/// <summary>
					/// Returns false when both offsets are zero under FTCompare.IsEqual, or when
					/// the type is None.
					/// </summary>
					public bool Move( double dx, double dy )
					{
						if ( FTCompare.IsEqual( dx, 0 ) && FTCompare.IsEqual( dy, 0 ) )
							return false;
						
						switch ( type ) {
							case ShapeType.Marker:
								x1 += dx;
								y1 += dy;
								break;
							
							case ShapeType.Line:
								x1 += dx;
								y1 += dy;
								x2 += dx;
								y2 += dy;
								break;
							
							case ShapeType.Polyline:
								for ( int i = 0; i < _f3600_.Length; ++i ) {
									_f3600_[i] += dx;
									_f3601_[i] += dy;
								}
								break;
								
							case ShapeType.Circle:
							case ShapeType.Arc:
							case ShapeType.Ellipse:
							case ShapeType.EllipticArc:
							case ShapeType.Rectangle:
							case ShapeType.FilledRectangle:
								// For these types only x1 and y1 are shifted.
								x1 += dx;
								y1 += dy;
								break;
							
							case ShapeType.Text:
								x1 += dx;
								y1 += dy;
								break;

							default:
								return false;
						}
						
						return true;
					}
					
					/// <summary>
					/// Returns the box of the shape after scaling each coordinate by scaleX and
					/// scaleY and then rotating the result by rotation about the origin. For arcs,
					/// hatching counts as a fill.
					/// </summary>
					public RectangleD GetRealExtent( double rotation, double scaleX, double scaleY, bool hatching )
					{
						switch ( type ) {
							case ShapeType.Marker:
								{
									double ox = x1 * scaleX;
									double oy = y1 * scaleY;
									// Rotations that round to zero after scaling by PrecisionFactor count
									// as none, which skips the trigonometry for tiny angles.
									if ( (int)( rotation * PrecisionFactor ) != 0 ) {
										double ox1 = FTObject.RotateCoordinate( 1, rotation, ox, oy );
										double oy1 = FTObject.RotateCoordinate( 0, rotation, ox, oy );
										return new RectangleD( ox1, oy1, 1, 1 );
									} else
										return new RectangleD( ox, oy, 1, 1 );
								}

							case ShapeType.Line:
								{
									double ox = x1 * scaleX;
									double oy = y1 * scaleY;
									double px = x2 * scaleX;
									double py = y2 * scaleY;
									if ( (int)( rotation * PrecisionFactor ) != 0 ) {
										double ox1 = FTObject.RotateCoordinate( 1, rotation, ox, oy );
										double oy1 = FTObject.RotateCoordinate( 0, rotation, ox, oy );
										double px1 = FTObject.RotateCoordinate( 1, rotation, px, py );
										double py1 = FTObject.RotateCoordinate( 0, rotation, px, py );
										double t1 = Math.Min( ox1, px1 );
										double t2 = Math.Max( ox1, px1 );
										double t3 = Math.Min( oy1, py1 );
										double t4 = Math.Max( oy1, py1 );
										return new RectangleD( t1, t3, t2 - t1, t4 - t3 );
									} else
										return new RectangleD( Math.Min( ox, px ), Math.Min( oy, py ), Math.Abs( px - ox ), Math.Abs( py - oy ) );
								}
							
							case ShapeType.Polyline:
								{
									// Reads element 0 before the loop, so an empty coordinate
									// array throws IndexOutOfRangeException.
									double px = _f3600_[0] * scaleX;
									double py = _f3601_[0] * scaleY;
									if ( (int)( rotation * PrecisionFactor ) != 0 ) {
										px = FTObject.RotateCoordinate( 1, rotation, _f3600_[0] * scaleX, _f3601_[0] * scaleY );
										py = FTObject.RotateCoordinate( 0, rotation, _f3600_[0] * scaleX, _f3601_[0] * scaleY );
									}
									
									double minx = px, maxx = px;
									double miny = py, maxy = py;
									
									for ( int i = 1; i < _f3600_.Length; ++i ) {
										double qx = _f3600_[i] * scaleX;
										double qy = _f3601_[i] * scaleY;
										
										if ( (int)( rotation * PrecisionFactor ) != 0 ) {
											qx = FTObject.RotateCoordinate( 1, rotation, _f3600_[i] * scaleX, _f3601_[i] * scaleY );
											qy = FTObject.RotateCoordinate( 0, rotation, _f3600_[i] * scaleX, _f3601_[i] * scaleY );
										}
										
										// The box starts at the first point and grows as later
										// points fall outside it.
										if ( qx < minx )
											minx = qx;
										
										else if ( qx > maxx )
											maxx = qx;
										
										if ( qy < miny )
											miny = qy;
										
										else if ( qy > maxy )
											maxy = qy;
									}
									return new RectangleD( minx, miny, maxx - minx, maxy - miny );
								}

							case ShapeType.Rectangle:
							case ShapeType.FilledRectangle:
							case ShapeType.Text:
								{
									// Rectangle and Text use the corners x1/y1 and x2/y2 after
									// scaling, while their own tilt _f35fb_ turns around the pivot
									// _f1167_/_f1175_.
									double ax1 = x1 * scaleX;
									double ay1 = y1 * scaleY;
									double ax2 = x2 * scaleX;
									double ay2 = y2 * scaleY;
									
									// The tilt turns all four corners, and ax1 through ay2 are
									// replaced by the bounding box of the result. The rotation
									// step below then rotates the corners of that box, so with
									// both angles set the result is a box of a box and can be
									// larger than the shape.
									if ( (int)( _f35fb_ * PrecisionFactor ) != 0 ) {
										double firstx = FTObject.RotateCoordinate( 1, _f35fb_, ax1 - _f1167_, ay1 - _f1175_ ) + _f1167_;
										double firsty = FTObject.RotateCoordinate( 0, _f35fb_, ax1 - _f1167_, ay1 - _f1175_ ) + _f1175_;
										
										double secondx = FTObject.RotateCoordinate( 1, _f35fb_, ax2 - _f1167_, ay2 - _f1175_ ) + _f1167_;
										double secondy = FTObject.RotateCoordinate( 0, _f35fb_, ax2 - _f1167_, ay2 - _f1175_ ) + _f1175_;
										
										double thirdx = FTObject.RotateCoordinate( 1, _f35fb_, ax2 - _f1167_, ay1 - _f1175_ ) + _f1167_;
										double thirdy = FTObject.RotateCoordinate( 0, _f35fb_, ax2 - _f1167_, ay1 - _f1175_ ) + _f1175_;
										
										double fourthx = FTObject.RotateCoordinate( 1, _f35fb_, ax1 - _f1167_, ay2 - _f1175_ ) + _f1167_;
										double fourthy = FTObject.RotateCoordinate( 0, _f35fb_, ax1 - _f1167_, ay2 - _f1175_ ) + _f1175_;
										
										ax1 = Math.Min( Math.Min( firstx, secondx ), Math.Min( thirdx, fourthx ) );
										ax2 = Math.Max( Math.Max( firstx, secondx ), Math.Max( thirdx, fourthx ) );
										
										ay1 = Math.Min( Math.Min( firsty, secondy ), Math.Min( fourthy, thirdy ) );
										ay2 = Math.Max( Math.Max( firsty, secondy ), Math.Max( fourthy, thirdy ) );
									}
									
									if ( (int)( rotation * PrecisionFactor ) != 0 ) {
										double ax1n = FTObject.RotateCoordinate( 1, rotation, ax1, ay1 );
										double ay1n = FTObject.RotateCoordinate( 0, rotation, ax1, ay1 );
										double ax2n = FTObject.RotateCoordinate( 1, rotation, ax2, ay2 );
										double ay2n = FTObject.RotateCoordinate( 0, rotation, ax2, ay2 );
										double bx2n = FTObject.RotateCoordinate( 1, rotation, ax2, ay1 );
										double by2n = FTObject.RotateCoordinate( 0, rotation, ax2, ay1 );
										double bx1n = FTObject.RotateCoordinate( 1, rotation, ax1, ay2 );
										double by1n = FTObject.RotateCoordinate( 0, rotation, ax1, ay2 );
										
										double t11 = Math.Min( Math.Min( ax1n, ax2n ), Math.Min( bx2n, bx1n ) );
										double t12 = Math.Max( Math.Max( ax1n, ax2n ), Math.Max( bx2n, bx1n ) );
										
										double t21 = Math.Min( Math.Min( ay1n, ay2n ), Math.Min( by2n, by1n ) );
										double t22 = Math.Max( Math.Max( ay1n, ay2n ), Math.Max( by2n, by1n ) );
										
										return new RectangleD( t11, t21, t12 - t11, t22 - t21 );
									} else
										return new RectangleD( Math.Min( ax1, ax2 ), Math.Min( ay1, ay2 ), Math.Abs( ax2 - ax1 ), Math.Abs( ay2 - ay1 ) );
								}
							
							case ShapeType.Circle:
							case ShapeType.Ellipse:
								{
									double ox = x1 * scaleX;
									double oy = y1 * scaleY;
									// With rotation or tilt, the outline is sampled at 2000 steps
									// of π/1000. Each sample goes through the radii, then the
									// tilt, then the scale, then the centre offset, and finally
									// the rotation. The rotated centre seeds the minimum and
									// maximum values.
									if ( (int)( rotation * PrecisionFactor ) != 0 || (int)( _f35fb_ * PrecisionFactor ) != 0 ) {
										double ox1 = FTObject.RotateCoordinate( 1, rotation, ox, oy );
										double oy1 = FTObject.RotateCoordinate( 0, rotation, ox, oy );
										double px1 = ox1;
										double py1 = oy1;
										
										for ( double t = 0; t < 2 * Math.PI; t += Math.PI / 1000 ) {
											double rx = r1 * Math.Cos( t );
											double ry = -_f35f9_ * Math.Sin( t );
											double rx1 = ox + FTObject.RotateCoordinate( 1, _f35fb_, rx, ry ) * scaleX;
											double ry1 = oy + FTObject.RotateCoordinate( 0, _f35fb_, rx, ry ) * scaleY;
											double rx2 = FTObject.RotateCoordinate( 1, rotation, rx1, ry1 );
											double ry2 = FTObject.RotateCoordinate( 0, rotation, rx1, ry1 );
											
											if ( rx2 < ox1 )
												ox1 = rx2;
											else if ( rx2 > px1 )
												px1 = rx2;
											
											if ( ry2 < oy1 )
												oy1 = ry2;
											else if ( ry2 > py1 )
												py1 = ry2;
										}
										return new RectangleD( ox1, oy1, px1 - ox1, py1 - oy1 );
									} else {
										// Without rotation or tilt, the box is the centre plus and
										// minus each radius times its scale, taken as absolute
										// values so that negative scales still give a positive
										// size.
										double pr1 = r1 * scaleX;
										double pr2 = _f35f9_ * scaleY;
										
										return new RectangleD(
											ox - Math.Abs( r1 * scaleX ),
											oy - Math.Abs( _f35f9_ * scaleY ),
											Math.Abs( 2 * pr1 ),
											Math.Abs( 2 * pr2 )
										);
									}
								}
							
							case ShapeType.Arc:
							case ShapeType.EllipticArc:
								{
									double ox = x1 * scaleX;
									double oy = y1 * scaleY;
									double pr1 = r1 * scaleX;
									double pr2 = _f35f9_ * scaleY;
									
									// The start and end points are offsets from the centre; the
									// code below adds ox/oy to them. GetRaw is used when the
									// scaled radii are equal, and GetStretch otherwise.
									PointD startPoint = FTCompare.IsEqual( pr1, pr2 ) ? GetRaw( _f2eef_, 1, 1 ) : GetStretch( _f2eef_, 1, 1, false);
									PointD endPoint = FTCompare.IsEqual( pr1, pr2 ) ? GetRaw( end, 1, 1 ) : GetStretch( end, 1, 1, false);
									
									if ( (int)( rotation * PrecisionFactor ) != 0 || (int)( _f35fb_ * PrecisionFactor ) != 0 || scaleX < 0 || scaleY < 0 ) {
										// Acos of the X offset over |r1| gives a parameter between
										// 0 and π. Angles past 180 degrees are mapped to 2π minus
										// that value. For example, a start of 270 gives acos(0) =
										// π/2, which becomes 3π/2.
										double catm = Math.Acos( startPoint.X / Math.Abs( r1 ) );
										double caem = Math.Acos( endPoint.X / Math.Abs( r1 ) );
										
										if ( _f2eef_ > 180 )
											catm = 2 * Math.PI - catm;
										if ( end > 180 )
											caem = 2 * Math.PI - caem;
										
										// An arc that wraps through 0 gets its end moved up by 2π
										// so the loop runs forward. For example, start 300 and end
										// 30 degrees sweep from 5π/3 to 13π/6.
										if ( catm > caem )
											caem += 2 * Math.PI;
										
										// Large opposite values are used as seeds so the first
										// sample replaces them.
										double px1, py1 = px1 = 100000;
										double px2, py2 = px2 = -100000;
										
										// When the fill _f2dd5_ is not transparent, or hatching is
										// on, and _f35fc_ is false, the rotated centre seeds the
										// box so the filled area reaching the centre is covered.
										if ( ( !FTCompare.ColorEqual( _f2dd5_, Color.Transparent ) || hatching ) && !_f35fc_ ) {
											px1 = px2 = FTObject.RotateCoordinate( 1, rotation, ox, oy );
											py1 = py2 = FTObject.RotateCoordinate( 0, rotation, ox, oy );
										}
										
										for ( double angle = catm; angle <= caem; angle += Math.PI / 1000 ) {
											double ex = r1 * Math.Cos( angle );
											double ey = -_f35f9_ * Math.Sin( angle );
											double sx = ox + FTObject.RotateCoordinate( 1, _f35fb_, ex, ey ) * scaleX;
											double sy = oy + FTObject.RotateCoordinate( 0, _f35fb_, ex, ey ) * scaleY;
											double rx = FTObject.RotateCoordinate( 1, rotation, sx, sy );
											double ry = FTObject.RotateCoordinate( 0, rotation, sx, sy );
											if ( rx < px1 )
												px1 = rx;
											
											if ( rx > px2 )
												px2 = rx;
											
											if ( ry < py1 )
												py1 = ry;
											
											if ( ry > py2 )
												py2 = ry;
										}
										return new RectangleD( px1, py1, px2 - px1, py2 - py1 );
									} else {
										double left;
										double right;
										double top;
										double bottom;
										
										// On this axis-aligned path, an arc with start no greater
										// than end does not cross 0 degrees. Each side of the box
										// then reaches the full radius only when its direction
										// (180 left, 90 top, 270 bottom) lies inside the span.
										// Example: 45 to 200 includes 180 and 90, so left = ox -
										// pr1 and top = oy - pr2, while bottom uses the endpoint Y
										// values.
										if ( _f2eef_ <= end ) {
											if ( _f2eef_ <= 180 && end >= 180 )
												left = ox - pr1;
											else
												left = ox + Math.Min( startPoint.X, endPoint.X );
											
											right = ox + Math.Max( startPoint.X, endPoint.X );
											
											if ( _f2eef_ <= 90 && end >= 90 )
												top = oy - pr2;
											else
												top = oy + Math.Min( startPoint.Y, endPoint.Y );
											
											if ( _f2eef_ <= 270 && end >= 270 )
												bottom = oy + pr2;
											else
												bottom = oy + Math.Max( startPoint.Y, endPoint.Y );
										} else {
											// A wrapping arc, such as 300 to 60, always passes 0
											// degrees, so right is always ox + pr1. The other
											// sides reach the full radius when either end covers
											// their direction.
											if ( _f2eef_ <= 180 || end >= 180 )
												left = ox - pr1;
											else
												left = ox + Math.Min( startPoint.X, endPoint.X );
											
											right = ox + pr1;
											
											if ( _f2eef_ <= 90 || end >= 90 )
												top = oy - pr2;
											else
												top = oy + Math.Min( startPoint.Y, endPoint.Y );
											
											if ( _f2eef_ <= 270 || end >= 270 )
												bottom = oy + pr2;
											else
												bottom = oy + Math.Max( startPoint.Y, endPoint.Y );
										}
										
										// A filled arc also stretches the box to include the
										// centre point.
										if ( ( !FTCompare.ColorEqual( _f2dd5_, Color.Transparent ) || hatching ) && !_f35fc_ ) {
											left = Math.Min( left, ox );
											top = Math.Min( top, oy );
											right = Math.Max( right, ox );
											bottom = Math.Max( bottom, oy );
										}
										return new RectangleD( left, top, right - left, bottom - top );
									}
								}
						}
						
						// Types with no case, which is only None, give an empty box at the origin.
						return new RectangleD( 0, 0, 0, 0 );
					}
				}
			}
		}
		#endregion
	}
}
