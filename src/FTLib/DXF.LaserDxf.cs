/*
 * Copies a DXF template line by line into the shared output list and, right after each line
 * starting with "ENTITIES", emits the circuit's graphics as polylines. Every visible primitive of
 * every component layer becomes polygons in one of three lists: stroked outlines, filled shapes
 * and text glyph contours, with caps and dash patterns added through AddLineCaps,
 * AddStyledPolyline and _f3b20_. The bounds are then recomputed from those polygons, an output
 * scale is chosen, and all polygons are converted to Clipper integer polygons, merged by repeated
 * simplification and handed to AddPolyline. X_WEIGHT and the MIN/MAX fields are instance state set
 * here and read by the helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using _s45_ = ClipperLib.IntPoint;
using _c246_ = ClipperLib.Clipper;

namespace FTLib
{
	public partial class DXF
	{
		/// <summary>
		/// Returns true after the output file is written; any exception, including a missing
		/// template file, ends the method with false before anything is written.
		/// </summary>
		public bool GenerateDxf(string filename, FTCircuit circuit, string laser_template, double scale, FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options, long id, double targetWidth, double targetHeight, double line_cap_scal_x, double line_cap_scal_y, bool reverseOrder, bool clean_polys)
		{
			try
			{
				// X_WEIGHT is a quarter of the scale, e.g. scale 2 gives 0.5; it weights
				// thickness, cap positions and dash lengths.
				X_WEIGHT = scale / 4d;
				FTCircuit._f3212_(circuit.Components);
				// These first bounds come from the circuit extent and only place components
				// through offsetX/offsetY; they are replaced by the real drawing bounds after all
				// geometry is built.
				RectangleD extent = circuit.GetRealExtent();
				MIN_X = extent.Left;
				MIN_Y = extent.Top;
				MAX_X = extent.Left + extent.Width;
				MAX_Y = extent.Top + extent.Height;
				// Running handle value passed by reference to AddPolyline for each emitted
				// contour.
				int handle = 1000;

				string[] templateLines = File.ReadAllLines(laser_template);
				foreach (string line in templateLines)
				{
					// The ENTITIES line itself is copied first, so the geometry follows it
					// directly; a template with several such lines gets the geometry once after
					// each.
					output.Add(line);
					if (!line.StartsWith("ENTITIES"))
						continue;

					var outlines = new List<List<PointD>>();
					var filled = new List<List<PointD>>();
					var textPolygons = new List<List<PointD>>();

					foreach (FTComponent component in circuit.Components)
					{
						if (component.GraphProps.Layers.Length == 0)
							continue;

						// Centers the component horizontally on the extent, e.g. left 10, width
						// 100, center.X 60 gives 60 - 10 - 50 = 0.
						double offsetX = component.GraphProps.center.X - MIN_X - (MAX_X - MIN_X) / 2d;
						// Example: top 0, height 50, center.Y 30 gives 30 + 0 - 50 - 20 = -40.
						double offsetY = component.GraphProps.center.Y + MIN_Y - (MAX_Y - MIN_Y) - 20d;

						foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in component.GraphProps.Layers)
						{
							if (!layer.visible || layer.Primitives == null || layer.Primitives.Length == 0)
								continue;

							// The mapping is stored on the shared options object per layer, so the
							// text case reads the current layer's mapping; with no TextMappings,
							// TextMapping keeps whatever the caller set.
							if (options.TextMappings != null)
							{
								if (options.TextMappings.ContainsKey(layer.name))
									options.TextMapping = options.TextMappings[layer.name];
								else
									options.TextMapping = null;
							}

							double refX = layer.reference_x;
							double refY = layer.reference_y;
							double layerScaleX = layer._f247_;
							double layerScaleY = layer._f248_;

							foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive prim in layer.Primitives)
							{
								// Example: thickness 3 with X_WEIGHT 0.5 gives 0.5; an override
								// replaces the primitive value, and the result is never below
								// 0.01.
								double thickness = prim.thickness * X_WEIGHT / 3d;
								if (options.LineThicknessOverride > 0d)
									thickness = options.LineThicknessOverride * X_WEIGHT / 3d;
								thickness = Math.Max(thickness, 0.01);

								// Each cap size grows with _fea7_ by its own factor, e.g. _fea7_
								// 1, capScale 1, thickness 0.5 gives cap1 = 5.6 * 1.4 + 0.5 =
								// 8.34.
								double capScale = Math.Max(line_cap_scal_x, line_cap_scal_y);
								double cap1 = (5d * options._fea7_ + 0.6) * capScale * 1.4 + thickness;
								double cap2 = (0.5 * options._fea7_ + 0.6) * capScale * 1.4 + thickness;
								double cap3 = (6d * options._fea7_ + 0.6) * capScale * 1.4 + thickness;
								double cap4 = (1.5 * options._fea7_ + 0.6) * capScale * 1.4 + thickness;
								double cap5 = (8d * options._fea7_ + 0.6) * capScale * 1.4 + thickness;
								double cap6 = (4d * options._fea7_ + 0.6) * capScale * 1.4 + thickness;

								switch (prim.shape_type)
								{
									case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line:
										{
											// These endpoints are in weighted space with Y flipped
											// against MAX_Y and feed only the caps and their
											// angle; the stroked segment itself uses the
											// layer-scaled points built below.
											double x1 = (offsetX + refX + prim.x1) * X_WEIGHT;
											double y1 = (MAX_Y - refY - offsetY - prim.y1) * X_WEIGHT;
											double x2 = (offsetX + refX + prim.x2) * X_WEIGHT;
											double y2 = (MAX_Y - refY - offsetY - prim.y2) * X_WEIGHT;

											var points = new List<PointD>(2);
											points.Add(new PointD(prim.x1 * layerScaleX + refX + offsetX, prim.y1 * layerScaleY + refY + offsetY));
											points.Add(new PointD(prim.x2 * layerScaleX + refX + offsetX, prim.y2 * layerScaleY + refY + offsetY));
											AddStyledPolyline(filled, thickness, points, prim.style, capScale);

											// Negated direction of the segment in degrees, passed
											// to both cap calls.
											double angle = -Math.Atan2(-y2 + y1, x2 - x1) * 180d / Math.PI;
											if (prim._f345a_ != LineEndCap.CAP_NONE)
												_f3b20_(false, capScale, outlines, filled, prim._f345a_, thickness, x1, y1, cap1, cap2, cap3, cap4, cap5, cap6, angle, true);
											if (prim._f345b_ != LineEndCap.CAP_NONE)
												_f3b20_(false, capScale, outlines, filled, prim._f345b_, thickness, x2, y2, cap1, cap2, cap3, cap4, cap5, cap6, angle, false);
										}
										break;

									case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle:
										{
											// A shape counts as filled unless its colour is
											// Transparent or White.
											bool fill = IsFillColor(prim._f2dd5_);
											var rect = new RectangleD(prim.x1, prim.y1, prim.w, prim.h);
											// Filled rectangles grow by half the thickness on
											// every side, so width and height each grow by the
											// full thickness.
											if (fill)
												rect.Inflate(thickness / 2d, thickness / 2d);

											double left = rect.X + refX + offsetX;
											double top = rect.Y + refY + offsetY;
											var topLeft = new PointD(left, top);
											// Five points, the last repeating the first, so the
											// rectangle is a closed ring.
											var corners = new List<PointD>(5);
											corners.Add(topLeft);
											corners.Add(new PointD(left + rect.Width, top));
											corners.Add(new PointD(left + rect.Width, top + rect.Height));
											corners.Add(new PointD(left, top + rect.Height));
											corners.Add(topLeft);

											if (!fill)
												AddStyledPolyline(outlines, thickness, corners, prim.style, capScale);
											else
												filled.Add(corners);
										}
										break;

									case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Circle:
									case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Ellipse:
										{
											bool fill = IsFillColor(prim._f2dd5_);
											double centerX = prim.x1 + refX + offsetX;
											double centerY = prim.y1 + refY + offsetY;
											double radiusX = prim.r1;
											double radiusY = prim._f35f9_;

											// Point count grows with the radii, e.g. radii 2 and 2
											// give GridSize + 32.
											int segments = SharedResources.GridSize + (int)(radiusX * 8d + radiusY * 8d);
											double step = 6.440264939859075 / segments;
											if (fill)
											{
												radiusX += thickness;
												radiusY += thickness;
											}

											var points = new List<PointD>(segments);
											double angle = 0d;
											for (int n = 0; n < segments; n++)
											{
												points.Add(new PointD(centerX + radiusX * Math.Cos(angle), centerY + radiusY * Math.Sin(angle)));
												angle += step;
											}
											// The ring is reversed and then closed by repeating
											// its first point.
											points.Reverse();
											points.Add(points[0]);

											if (!fill)
												AddStyledPolyline(outlines, thickness, points, prim.style, capScale);
											else
												filled.Add(points);
										}
										break;

									case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Arc:
									case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.EllipticArc:
										{
											bool fill = IsFillColor(prim._f2dd5_);
											double centerX = prim.x1 + refX + offsetX;
											double centerY = prim.y1 + refY + offsetY;
											double radiusX = prim.r1;
											double radiusY = prim._f35f9_;
											if (fill)
											{
												radiusX += thickness;
												radiusY += thickness;
											}

											double start = prim._f2eef_;
											double end = prim.end;
											double origStart = start;
											double origEnd = end;
											// A negative X radius mirrors the arc horizontally,
											// e.g. start 10, end 80 becomes 100 to 170.
											if (radiusX < 0d)
											{
												radiusX = -radiusX;
												start = 180d - origEnd;
												end = 180d - origStart;
											}
											// A negative Y radius only loses its sign; otherwise
											// the angles are mirrored vertically, e.g. 100 to 170
											// becomes 190 to 260.
											if (radiusY < 0d)
											{
												radiusY = -radiusY;
											}
											else
											{
												double mirroredStart = start;
												start = 360d - end;
												end = 360d - mirroredStart;
											}

											// Sweep wraps across zero, e.g. start 350, end 10
											// gives 20.
											double sweep = start < end ? end - start : 360d + (end - start);
											// Step divides by segments - 1 so the first and last
											// points land on the start and end of the sweep.
											int segments = SharedResources.GridSize + (int)(radiusX * 6d + radiusY * 6d);
											double angle, step;
											// Circular arcs step evenly in degrees converted to
											// radians; elliptic arcs take their start and end
											// parameters from the X and Y of the range returned by
											// _f3602_, adding a full turn when that range runs
											// backwards so the step stays positive.
											if (FTCompare.IsEqual(radiusX, radiusY))
											{
												angle = start * Math.PI / 180d;
												step = sweep * Math.PI / 180d / (segments - 1);
											}
											else
											{
												PointD range = FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive._f3602_(radiusX, radiusY, start, end);
												angle = range.X;
												step = (range.Y - range.X) / (segments - 1);
												if (step < 0d)
													step = (2d * Math.PI + (range.Y - range.X)) / (segments - 1);
											}

											var points = new List<PointD>(segments);
											for (int n = 0; n < segments; n++)
											{
												points.Add(new PointD(centerX + radiusX * Math.Cos(angle), centerY + radiusY * Math.Sin(angle)));
												angle += step;
											}
											// Reversed before the caps are placed, so AddLineCaps
											// sees the last generated point as the arc's first
											// point.
											points.Reverse();
											AddLineCaps(outlines, filled, prim, thickness, capScale, cap1, cap2, cap3, cap4, cap5, cap6, points);

											// A filled arc is closed only after the caps were
											// computed from its open ends.
											if (fill)
											{
												points.Add(points[0]);
												filled.Add(points);
											}
											else
												AddStyledPolyline(outlines, thickness, points, prim.style, capScale);
										}
										break;

									case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline:
										{
											bool fill = IsFillColor(prim._f2dd5_);
											// X and Y come from the parallel arrays _f3600_ and
											// _f3601_, each scaled by the layer scale.
											var points = new List<PointD>(prim._f3600_.Length);
											for (int n = 0; n < prim._f3600_.Length; n++)
												points.Add(new PointD(prim._f3600_[n] * layerScaleX + refX + offsetX, prim._f3601_[n] * layerScaleY + refY + offsetY));

											// Filled polylines are closed only when they are not
											// already closed.
											if (fill && !points[0].Equals(points[points.Count - 1]))
												points.Add(points[0]);

											AddLineCaps(outlines, filled, prim, thickness, capScale, cap1, cap2, cap3, cap4, cap5, cap6, points);

											if (fill)
												filled.Add(points);
											else
												AddStyledPolyline(outlines, thickness, points, prim.style, capScale);
										}
										break;

									case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text:
										{
											double textX = offsetX + refX + prim.x1;
											double textY = offsetY + refY + prim.y1;
											double textX2 = offsetX + refX + prim.x2;
											double textY2 = offsetY + refY + prim.y2;
											// Font size scales with line_cap_scal_y and 1.4 rather
											// than X_WEIGHT.
											double fontSize = prim._f10d9_ * line_cap_scal_y * 1.4;
											RectangleD textExtent = prim.GetRealExtent(0d, 1d, 1d, false);
											// Height of one text line, e.g. an extent 30 high with
											// 3 lines gives 10.
											double lineHeight = textExtent.Height / prim._f2f81_.Length;

											var format = new StringFormat();
											FTComponent.ComponentGraphics._f354f_ hAlign = prim._f35b3_;
											FTComponent.ComponentGraphics._f3550_ vAlign = prim._f35b4_;

											// The anchor X becomes x1, the midpoint of x1 and x2,
											// or x2 for left, center and right.
											if (hAlign == FTComponent.ComponentGraphics._f354f_.Left)
												format.Alignment = StringAlignment.Near;
											if (hAlign == FTComponent.ComponentGraphics._f354f_.Center)
											{
												format.Alignment = StringAlignment.Center;
												textX = (textX + textX2) / 2d;
											}
											if (hAlign == FTComponent.ComponentGraphics._f354f_.Right)
											{
												format.Alignment = StringAlignment.Far;
												textX = textX2;
											}

											if (vAlign == FTComponent.ComponentGraphics._f3550_.Top)
												format.LineAlignment = StringAlignment.Near;
											if (vAlign == FTComponent.ComponentGraphics._f3550_.Center)
											{
												format.LineAlignment = StringAlignment.Center;
												// A centered block moves up by half its extra lines,
												// e.g. 3 lines of height 10 shift by 10.
												textY = (textY + textY2) / 2d - (prim._f2f81_.Length - 1) * lineHeight / 2d;
											}
											if (vAlign == FTComponent.ComponentGraphics._f3550_.Bottom)
											{
												// Bottom alignment anchors at y2 and negates the
												// line height, so later lines stack upward from
												// there.
												textY = textY2;
												lineHeight = -lineHeight;
												format.LineAlignment = StringAlignment.Far;
											}

											double lineOffset = 0d;
											// lineOffset grows by lineHeight after each line and
											// is added to every glyph Y of that line.
											foreach (string textLine in prim._f2f81_)
											{
												string text = textLine;
												if (options.TextMapping != null && options.TextMapping.ContainsKey(text))
													text = options.TextMapping[text];

												FontFamily family;
												// If the named family cannot be created, a fixed
												// family name is used instead.
												try
												{
													family = new FontFamily(prim.font_name);
												}
												catch
												{
													family = new FontFamily("Zallevia");
												}

												// Glyph contours are produced at the origin and
												// moved to the anchor afterwards.
												List<PointF[]> glyphs = GetPathPointsForString(text, family, (int)prim._f242_, (float)fontSize, new PointF(0f, 0f), format);
												foreach (PointF[] glyph in glyphs)
												{
													// With a nonzero _f35fb_, each point, its Y shifted
													// by the line offset, goes through RotateCoordinate
													// with the negated value, and the results overwrite
													// the glyph array in place.
													if (!FTCompare.IsZero(prim._f35fb_))
													{
														for (int n = 0; n < glyph.Length; n++)
														{
															PointF p = glyph[n];
															double rotatedX = RotateCoordinate(1, -prim._f35fb_, p.X, p.Y + lineOffset);
															double rotatedY = RotateCoordinate(0, -prim._f35fb_, p.X, p.Y + lineOffset);
															glyph[n].X = (float)rotatedX;
															glyph[n].Y = (float)rotatedY;
														}
													}
													else
													{
														for (int n = 0; n < glyph.Length; n++)
															glyph[n].Y += (float)lineOffset;
													}

													var points = new List<PointD>(glyph.Length);
													for (int n = 0; n < glyph.Length; n++)
														points.Add(new PointD(textX + glyph[n].X, textY + glyph[n].Y));
													// Text contours are added as they are, without
													// stroking or closing.
													textPolygons.Add(points);
												}
												lineOffset += lineHeight;
											}
										}
										break;
								}
							}
						}
					}

					// The bounds are reset and widened over every generated polygon, so the fit
					// below uses the real drawing.
					MIN_X = MIN_Y = double.MaxValue;
					MAX_X = MAX_Y = double.MinValue;
					UpdateBounds(outlines);
					UpdateBounds(filled);
					UpdateBounds(textPolygons);

					double outputScale = X_WEIGHT;
					// Example: drawing 100 wide, 50 high, target 200 by 200 gives fitX 2, fitY 4,
					// scale 2; then MIN_Y moves by (100 - 200) / 2 / 2 = -25, centering the 50
					// units in the 100 available.
					if (targetWidth > 0d && targetHeight > 0d)
					{
						double fitX = targetWidth / (MAX_X - MIN_X);
						double fitY = targetHeight / (MAX_Y - MIN_Y);
						outputScale = Math.Min(fitX, fitY);
						try
						{
							if (fitX > fitY)
								MIN_X += ((MAX_X - MIN_X) * fitY - (MAX_X - MIN_X) * fitX) / 2d / outputScale;
							else
								MIN_Y += ((MAX_Y - MIN_Y) * fitX - (MAX_Y - MIN_Y) * fitY) / 2d / outputScale;
						}
						catch
						{
						}
					}

					// Coordinates are multiplied by this factor to become Clipper integer points
					// and divided by it again afterwards.
					double precision = 100000d;
					var intPolygons = new List<List<_s45_>>(outlines.Count + filled.Count + textPolygons.Count);
					// Outline and filled polygons are forced to one winding; text keeps the
					// winding it was generated with, so under the non-zero fill rule oppositely
					// wound contours such as letter holes can still cancel.
					ToIntPolygons(outlines, intPolygons, precision, clean_polys, true, true);
					ToIntPolygons(filled, intPolygons, precision, clean_polys, true, true);
					ToIntPolygons(textPolygons, intPolygons, precision, clean_polys, false, false);

					int lastCount = 0;
					// Simplification repeats until one pass leaves the polygon count unchanged.
					while (true)
					{
						intPolygons = _c246_.SimplifyPolygons(intPolygons, ClipperLib.PolyFillType.pftNonZero);
						if (lastCount == intPolygons.Count)
							break;
						lastCount = intPolygons.Count;
					}

					// The outlines list is reused to hold the merged result, each contour scaled
					// back and closed by repeating its first point.
					outlines.Clear();
					foreach (List<_s45_> intPolygon in intPolygons)
					{
						var points = new List<PointD>(intPolygon.Count + 1);
						outlines.Add(points);
						foreach (_s45_ p in intPolygon)
							points.Add(new PointD(p.X / precision, p.Y / precision));
						points.Add(points[0]);
					}

					foreach (List<PointD> polygon in outlines)
					{
						if (reverseOrder)
							polygon.Reverse();
						// The last point is duplicated again before the contour is written.
						polygon.Add(polygon[polygon.Count - 1]);
						AddPolyline(polygon, outputScale, ref handle);
					}
				}

				// The output is written only after every template line was processed.
				File.WriteAllLines(filename, output.ToArray());
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static bool IsFillColor(Color color)
		{
			return !color.Equals(Color.Transparent) && !color.Equals(Color.White);
		}

		/// <summary>
		/// The start cap uses the first two points and sits on the first; the end cap uses the last
		/// two and sits on the last, so points needs at least two entries when a cap is set. Unlike
		/// the Line case, the angle here is not negated.
		/// </summary>
		private void AddLineCaps(List<List<PointD>> all_outline_polygons, List<List<PointD>> all_filled_polygons, FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive prim, double thickness, double capScale, double cap1, double cap2, double cap3, double cap4, double cap5, double cap6, List<PointD> points)
		{
			if (prim._f345a_ != LineEndCap.CAP_NONE)
			{
				double x1 = points[0].X;
				double y1 = points[0].Y;
				double x2 = points[1].X;
				double y2 = points[1].Y;
				double angle = Math.Atan2(-y2 + y1, x2 - x1) * 180d / Math.PI;
				_f3b20_(true, capScale, all_outline_polygons, all_filled_polygons, prim._f345a_, thickness, x1, y1, cap1, cap2, cap3, cap4, cap5, cap6, angle, true);
			}
			if (prim._f345b_ != LineEndCap.CAP_NONE)
			{
				int last = points.Count - 1;
				double x1 = points[last - 1].X;
				double y1 = points[last - 1].Y;
				double x2 = points[last].X;
				double y2 = points[last].Y;
				double angle = Math.Atan2(-y2 + y1, x2 - x1) * 180d / Math.PI;
				_f3b20_(true, capScale, all_outline_polygons, all_filled_polygons, prim._f345b_, thickness, x2, y2, cap1, cap2, cap3, cap4, cap5, cap6, angle, false);
			}
		}

		/// <summary>
		/// Each point is multiplied by precision; with normalize_orientation, polygons are reversed
		/// until Clipper's Orientation equals filled_orientation. Cleaning uses distance 1.415 in
		/// scaled units, and polygons left empty are dropped.
		/// </summary>
		private static void ToIntPolygons(List<List<PointD>> all_polygons, List<List<_s45_>> int_polys, double precision, bool clean_polys, bool normalize_orientation, bool filled_orientation)
		{
			foreach (List<PointD> polygon in all_polygons)
			{
				var intPolygon = new List<_s45_>(polygon.Count);
				foreach (PointD p in polygon)
					intPolygon.Add(new _s45_(p.X * precision, p.Y * precision));

				if (normalize_orientation)
				{
					if (!filled_orientation && _c246_.Orientation(intPolygon))
						intPolygon.Reverse();
					else if (filled_orientation && !_c246_.Orientation(intPolygon))
						intPolygon.Reverse();
				}

				if (clean_polys)
					intPolygon = _c246_.CleanPolygon(intPolygon, 1.415);

				if (intPolygon.Count > 0)
					int_polys.Add(intPolygon);
			}
		}

		/// <summary>
		/// Only widens the MIN/MAX fields, so callers must reset them first.
		/// </summary>
		private void UpdateBounds(List<List<PointD>> polygons)
		{
			foreach (List<PointD> polygon in polygons)
			{
				foreach (PointD p in polygon)
				{
					if (p.X < MIN_X)
						MIN_X = p.X;
					if (p.X > MAX_X)
						MAX_X = p.X;
					if (p.Y < MIN_Y)
						MIN_Y = p.Y;
					if (p.Y > MAX_Y)
						MAX_Y = p.Y;
				}
			}
		}

		/// <summary>
		/// Dash lengths grow with thickness, e.g. X_WEIGHT 0.5, thickness 0.5, scal 1 gives 16, so
		/// dots become 48 on and 48 off. Each dash piece, or the whole polyline for any other
		/// style, becomes one wall outline through GetWallAxis.
		/// </summary>
		private void AddStyledPolyline(List<List<PointD>> all_polygons, double thickness, List<PointD> points, LineStyle style, double scal)
		{
			scal *= X_WEIGHT * thickness / 0.05 * 2d * 1.6;
			double[] pattern = null;
			if (style == LineStyle.STY_DOT)
				pattern = new double[] { 3d * scal, 3d * scal };
			else if (style == LineStyle.STY_DASH)
				pattern = new double[] { 12d * scal, 3d * scal };
			else if (style == LineStyle.STY_DASHDOT)
				pattern = new double[] { 24d * scal, 3d * scal, 3d * scal, 3d * scal };

			if (pattern != null)
			{
				List<PointD[]> pieces = PolylineSplitter.Split(points.ToArray(), pattern);
				foreach (PointD[] piece in pieces)
					all_polygons.Add(GetWallAxis(piece, thickness));
			}
			else
			{
				all_polygons.Add(GetWallAxis(points, thickness));
			}
		}
	}
}
