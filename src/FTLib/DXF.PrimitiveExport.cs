/*
 * Turns one vector graphic primitive into DXF entity text records and appends them to the shared
 * output list. _f3ae8_ switches on the shape type. When _f2dd5_ is transparent or white, a shape
 * is written as an outline: LINE, CIRCLE, ARC or POLYLINE. Otherwise it is written in filled form:
 * SOLID quadrilaterals via _f3af3_, a wide polyline, or a polygon via _f3b26_. Coordinates are
 * scaled by X_WEIGHT and Y is negated for the Y-up DXF axis; the scaled offset is then added to X
 * and subtracted from Y. Text lines are laid out here and each is written by _f3af4_, arcs and
 * ellipses are sampled into vertices by WriteEllipsePolyline, and end caps are added afterwards
 * through LineEndCapInsert.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using static FTLib.FTComponent;


namespace FTLib
{
	public partial class DXF
	{
		/// <summary>
		/// Writes one primitive. ox and oy arrive unscaled and are scaled here, sx and sy only
		/// scale vertices in the outline Polyline path, and has_hatching forces arcs and elliptic
		/// arcs to be closed back to their start.
		/// </summary>
		private void _f3ae8_(
			ComponentGraphics.GraphicsLayer.GraphicPrimitive prim, LineStyle style,
			string layer, string pen, double ox, double oy,
			double sx, double sy, ComponentGraphics.GraphicsLayer.DrawOptions options,
			bool has_hatching)
		{
			// Alpha is a byte, so only fully transparent primitives are skipped, and they produce
			// no records at all, end caps included.
			if (prim.color.A < 1)
				return;

			double real_ox = ox * X_WEIGHT;
			double real_oy = oy * X_WEIGHT;

			// black is true when _f2dd5_ is transparent or white; each shape case then writes an
			// outline, and otherwise a filled form. Text ignores this flag.
			bool black = FTCompare.ColorEqual(prim._f2dd5_, Color.Transparent) || FTCompare.ColorEqual(prim._f2dd5_, Color.White);

			string s;
			switch (prim.shape_type)
			{
				case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line:
					{
						double prim_x1 = prim.x1 * X_WEIGHT;
						// DXF Y grows upward, so Y is negated before scaling, and for the same
						// reason the offset is later subtracted from Y but added to X.
						double prim_y1 = (- prim.y1) * X_WEIGHT;
						double prim_x2 = prim.x2 * X_WEIGHT;
						double prim_y2 = (- prim.y2) * X_WEIGHT;

						// Group codes: 0 entity type, 8 layer, 62 colour number, and optionally 6
						// linetype; solid lines omit group 6, so the layer's linetype applies.
						s = "  0\nLINE\n  8\n" + layer +
						"\n 62\n" + pen;

						if (style == LineStyle.STY_DASH)
							s += "\n  6\nDASHED";
						else if (style == LineStyle.STY_DOT)
							s += "\n  6\nDOT";
						else if (style == LineStyle.STY_DASHDOT)
							s += "\n  6\nDASHDOT";

						s += String.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}",
							PassThrough(prim_x1 + real_ox), PassThrough(prim_y1 - real_oy),
							PassThrough(prim_x2 + real_ox), PassThrough(prim_y2 - real_oy));

						output.Add(s);

						// Both caps receive the same segment; only the final flag passed to
						// LineEndCapInsert differs between the _f345b_ and _f345a_ calls.
						if (prim._f345b_ != LineEndCap.CAP_NONE)
						{
							s = LineEndCapInsert(prim._f345b_, layer, real_ox, real_oy, prim_x1, prim_y1,
								prim_x2, prim_y2, false);

							output.Add(s);
						}

						if (prim._f345a_ != LineEndCap.CAP_NONE)
						{
							s = LineEndCapInsert(prim._f345a_, layer, real_ox, real_oy, prim_x1, prim_y1,
									prim_x2, prim_y2, true);

							output.Add(s);
						}
					} break;

				case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle:
					{
						// Corners are built in unscaled, Y-down units with the offset already
						// added, so the later calls pass zero offsets; the fifth point repeats the
						// first to close the outline.
						List<PointD> points = new List<PointD>(5);
						double rx1 = prim.x1 + ox;
						double ry1 = prim.y1 + oy;

						PointD p1 = new PointD(rx1, ry1);
						points.Add(p1);

						PointD p2 = new PointD(rx1 + prim.w, ry1);
						points.Add(p2);

						PointD p3 = new PointD(rx1 + prim.w, ry1 + prim.h);
						points.Add(p3);

						PointD p4 = new PointD(rx1, ry1 + prim.h);
						points.Add(p4);

						PointD p5 = p1;
						points.Add(p5);

						if (black)
							WritePolyline(points, prim.style, layer, pen, 0, MAX_Y);
						else
						{
							// A temporary primitive carries the five corners so _f3af3_ can index
							// them. With p0..p4, the call (0,1,2) writes corners p0,p1,p3,p2,
							// which in SOLID's crosswise corner order covers the whole rectangle,
							// and (2,3,0) writes p2,p3,p3,p0, a triangle inside it.
							ComponentGraphics.GraphicsLayer.GraphicPrimitive spline = default(ComponentGraphics.GraphicsLayer.GraphicPrimitive);
							spline._f3600_ = new double[] { p1.X, p2.X, p3.X, p4.X, p5.X };
							spline._f3601_ = new double[] { p1.Y, p2.Y, p3.Y, p4.Y, p5.Y };

							_f3af3_(spline, layer, pen, 0, 0,
								0, 1, 2);

							_f3af3_(spline, layer, pen, 0, 0,
								2, 3, 0);
						}
					} break;

				case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline:
					{
						if (black)
						{
							// Outline polylines are the only shape that applies sx and sy,
							// multiplying each vertex before the offset is added.
							List<PointD> points = new List<PointD>(prim._f3600_.Length);
							for (int i = 0; i < prim._f3600_.Length; ++i)
								points.Add(new PointD(
									prim._f3600_[i] * sx + ox,
									prim._f3601_[i] * sy + oy));

							WritePolyline(points, prim.style, layer, pen, 0, MAX_Y);
						}
						else
						{
							// A five-vertex filled polyline may be a closed axis-aligned
							// rectangle, so consecutive duplicates and the closing repeat are
							// removed first and only the distinct corners are compared.
							if (prim._f3600_.Length == 5)
							{
								List<PointD> points = new List<PointD>(prim._f3600_.Length);
								for (int i = 0; i < prim._f3600_.Length; ++i)
								{
									PointD p = new PointD(
									prim._f3600_[i] + ox,
									prim._f3601_[i] + oy);

									if (i != 0 && FTCompare.IsEqual(p, points[points.Count - 1]))
										continue;

									points.Add(p);
								}

								if (FTCompare.IsEqual(points[0], points[points.Count - 1]))
									points.RemoveAt(points.Count - 1);

								// Example: (0,0),(2,0),(2,1),(0,1),(0,0) reduces to four points
								// and matches this horizontal-first test; the else-if matches the
								// vertical-first order (0,0),(0,1),(2,1),(2,0).
								if (points.Count == 4 &&
									points[0].X == points[3].X && points[1].X == points[2].X &&
									points[0].Y == points[1].Y && points[2].Y == points[3].Y)
								{
									// The SOLIDs read the primitive's raw arrays rather than the
									// deduplicated list, so they rely on indices 0 to 3 being the
									// four corners.
									_f3af3_(prim, layer, pen, real_ox, real_oy, 0, 1, 2);
									_f3af3_(prim, layer, pen, real_ox, real_oy, 2, 3, 0);

									// This break leaves the whole switch, so no end caps are
									// written for rectangles found here; the same holds for the
									// break after _f3b26_ below.
									break;
								}
								else if (points.Count == 4 &&
									points[0].X == points[1].X && points[2].X == points[3].X &&
									points[0].Y == points[3].Y && points[1].Y == points[2].Y)
								{
									_f3af3_(prim, layer, pen, real_ox, real_oy, 0, 1, 2);
									_f3af3_(prim, layer, pen, real_ox, real_oy, 2, 3, 0);

									break;
								}
							}

							// Longer filled polylines, and five-vertex ones that are not
							// rectangles, are deduplicated the same way and passed to _f3b26_ as a
							// polygon, but only if at least three distinct points remain.
							if (prim._f3600_.Length > 4)
							{
								List<PointD> points = new List<PointD>(prim._f3600_.Length);
								for (int i = 0; i < prim._f3600_.Length; ++i)
								{
									PointD p = new PointD(
									prim._f3600_[i] + ox,
									prim._f3601_[i] + oy);

									if (i != 0 && FTCompare.IsEqual(p, points[points.Count - 1]))
										continue;

									points.Add(p);
								}

								if (FTCompare.IsEqual(points[0], points[points.Count - 1]))
									points.RemoveAt(points.Count - 1);

								if (points.Count > 2)
									_f3b26_(points, prim.style, layer, pen, 0, MAX_Y);

								break;
							}

							// Three or four vertices fit one SOLID: with three, _f3af3_ repeats
							// the last corner to make a triangle, and with four it uses index 3 as
							// the remaining corner. Two or fewer vertices write no fill.
							if (prim._f3600_.Length > 2)
								_f3af3_(prim, layer, pen, real_ox, real_oy,
									0, 1, 2);
						}

						// Reached for outline polylines of any length and for filled ones of at
						// most four vertices. A cap needs a segment: _f345b_ uses the last segment
						// and _f345a_ the first.
						if (prim._f3600_.Length > 1)
						{
							if (prim._f345b_ != LineEndCap.CAP_NONE)
							{
								int l = prim._f3600_.Length - 1;
								double prim_x1 = prim._f3600_[l - 1] * X_WEIGHT;
								double prim_y1 = (- prim._f3601_[l - 1]) * X_WEIGHT;
								double prim_x2 = prim._f3600_[l] * X_WEIGHT;
								double prim_y2 = (- prim._f3601_[l]) * X_WEIGHT;

								s = LineEndCapInsert(prim._f345b_, layer, real_ox, real_oy, prim_x1, prim_y1,
									prim_x2, prim_y2, false);

								output.Add(s);
							}

							if (prim._f345a_ != LineEndCap.CAP_NONE)
							{
								double prim_x1 = prim._f3600_[0] * X_WEIGHT;
								double prim_y1 = (- prim._f3601_[0]) * X_WEIGHT;
								double prim_x2 = prim._f3600_[1] * X_WEIGHT;
								double prim_y2 = (- prim._f3601_[1]) * X_WEIGHT;

								s = LineEndCapInsert(prim._f345a_, layer, real_ox, real_oy, prim_x1, prim_y1,
										prim_x2, prim_y2, true);

								output.Add(s);
							}
						}
					} break;

				case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Circle:
					{
						double par_x = prim.x1 * X_WEIGHT;
						double par_y = (- prim.y1) *X_WEIGHT;
						double par_rx = prim.r1 * X_WEIGHT;

						if (black)
						{
							// CIRCLE takes its centre in 10/20 and its radius in 40; only the
							// black case uses this entity.
							s = "  0\nCIRCLE\n  8\n" + layer + "\n 62\n" + pen;

							if (style == LineStyle.STY_DASH)
								s += "\n  6\nDASHED";
							else if (style == LineStyle.STY_DOT)
								s += "\n  6\nDOT";
							else if (style == LineStyle.STY_DASHDOT)
								s += "\n  6\nDASHDOT";

							s += String.Format(numberFormat,
								"\n 10\n{0}\n 20\n{1}\n 40\n{2}",
								par_x + real_ox, par_y - real_oy, par_rx);

							output.Add(s);
						}
						else
						{
							// A filled circle becomes a closed (70=1) polyline of width r (groups
							// 40/41) whose two bulge-1 vertices at centre±r/2 trace a circle of
							// radius r/2, and the width spreads half of r to each side. Example:
							// r=4 puts the vertices 2 units either side of the centre, and the
							// band covers 0 to 4 units out, a full disc.
							s = "  0\nPOLYLINE\n  8\n" + layer + "\n 62\n" + pen;

							s += String.Format(numberFormat, "\n 70\n1\n 66\n1" +
								"\n 40\n{0}\n 41\n{1}" +

								"\n  0\nVERTEX\n  8\n" + layer +
								"\n 10\n{2}\n 20\n{3}\n 42\n1" +
								"\n  0\nVERTEX\n  8\n" + layer +
								"\n 10\n{4}\n 20\n{5}\n 42\n1" +
								"\n  0\nSEQEND\n  8\n" + layer,

								par_rx, par_rx,
								par_x - par_rx/2 + real_ox, par_y - real_oy,
								par_x + par_rx/2 + real_ox, par_y - real_oy);

							output.Add(s);
						}
					} break;

				case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Arc:
					{
						double par_x = prim.x1 * X_WEIGHT;
						double par_y = (- prim.y1) * X_WEIGHT;
						double par_rx = prim.r1 * X_WEIGHT;
						double par_start = prim._f2eef_;
						double par_end = prim.end;

						// ARC takes degrees in 50 (start) and 51 (end), counter-clockwise;
						// hatching or a fill switches to the sampled polyline so the shape can be
						// closed.
						if (black && !has_hatching)
						{
							s = "  0\nARC\n  8\n" + layer + "\n 62\n" + pen;

							if (style == LineStyle.STY_DASH)
								s += "\n  6\nDASHED";
							else if (style == LineStyle.STY_DOT)
								s += "\n  6\nDOT";
							else if (style == LineStyle.STY_DASHDOT)
								s += "\n  6\nDASHDOT";

							s += String.Format(numberFormat,
								"\n 10\n{0}\n 20\n{1}\n 40\n{2}\n 50\n{3}\n 51\n{4}",
								par_x + real_ox, par_y - real_oy, par_rx,
								par_start, par_end);

							output.Add(s);
						}
						else
						{
							WriteEllipsePolyline(par_x, par_y, par_rx, par_rx, par_start, par_end, 0,
							   style, layer, pen, real_ox, real_oy, !black | has_hatching, !black,
							   prim._f35fc_);
						}

						if (prim._f345b_ != LineEndCap.CAP_NONE)
						{
							// Each cap direction comes from the point at the arc angle and the
							// point one degree further on: _f345b_ uses the end angle and _f345a_
							// the start. X uses r1 and Y uses _f35f9_, both scaled.
							double par_arc_x = prim.r1 * X_WEIGHT;
							double par_arc_y = prim._f35f9_ * X_WEIGHT;

							double prim_x1 = par_x +
								Math.Cos(prim.end * Math.PI / 180) * par_arc_x;
							double prim_y1 = par_y +
								Math.Sin(prim.end * Math.PI / 180) * par_arc_y;
							double prim_x2 = par_x +
								Math.Cos((prim.end + 1) * Math.PI / 180) * par_arc_x;
							double prim_y2 = par_y +
								Math.Sin((prim.end + 1) * Math.PI / 180) * par_arc_y;

							s = LineEndCapInsert(prim._f345b_, layer, real_ox, real_oy, prim_x1, prim_y1,
								prim_x2, prim_y2, false);

							output.Add(s);
						}

						if (prim._f345a_ != LineEndCap.CAP_NONE)
						{
							double par_arc_x = prim.r1 * X_WEIGHT;
							double par_arc_y = prim._f35f9_ * X_WEIGHT;

							double prim_x1 = par_x +
								Math.Cos(prim._f2eef_ * Math.PI / 180) * par_arc_x;
							double prim_y1 = par_y +
								Math.Sin(prim._f2eef_ * Math.PI / 180) * par_arc_y;
							double prim_x2 = par_x +
								Math.Cos((prim._f2eef_ + 1) * Math.PI / 180) * par_arc_x;
							double prim_y2 = par_y +
								Math.Sin((prim._f2eef_ + 1) * Math.PI / 180) * par_arc_y;

							s = LineEndCapInsert(prim._f345a_, layer, real_ox, real_oy, prim_x1, prim_y1,
									prim_x2, prim_y2, true);

							output.Add(s);
						}
					} break;

				case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Ellipse:
					{
						double par_x = prim.x1 * X_WEIGHT;
						double par_y = (- prim.y1) * X_WEIGHT;
						double par_rx = prim.r1 * X_WEIGHT;
						double par_ry = prim._f35f9_ * X_WEIGHT;

						// A full ellipse is sampled from 0 to 360 degrees, so it is never closed
						// to its centre; filled ellipses go to _f3b26_ instead of being output as
						// a polyline.
						WriteEllipsePolyline(par_x, par_y, par_rx, par_ry, 0, 360, 0,
							style, layer, pen, real_ox, real_oy, false, !black, prim._f35fc_);
					} break;

				case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.EllipticArc:
					{
						double par_x = prim.x1 * X_WEIGHT;
						double par_y = (- prim.y1) * X_WEIGHT;
						double par_rx = prim.r1 * X_WEIGHT;
						double par_ry = prim._f35f9_ * X_WEIGHT;
						double par_start = prim._f2eef_;
						double par_end = prim.end;
						double par_rot = prim._f35fb_;

						WriteEllipsePolyline(par_x, par_y, par_rx, par_ry, par_start, par_end, par_rot,
							style, layer, pen, real_ox, real_oy, !black | has_hatching, !black,
							prim._f35fc_);

						if (prim._f345b_ != LineEndCap.CAP_NONE)
						{
							// _f3602_ returns a pair whose X and Y WriteEllipsePolyline uses as
							// start and finish angles for Math.Cos and Math.Sin. Widening the
							// range by 0.1 degree on each side yields a second point just past the
							// end, giving the cap the curve's direction there.
							PointD l1 = ComponentGraphics.GraphicsLayer.GraphicPrimitive._f3602_(par_rx, par_ry,
								par_start, par_end);
							PointD l2 = ComponentGraphics.GraphicsLayer.GraphicPrimitive._f3602_(par_rx, par_ry,
								par_start - 0.1, par_end + 0.1);

							PointD v1l1 = new PointD(), v1l2 = new PointD();

							v1l1.X = Math.Cos(l1.Y) * par_rx;
							v1l1.Y = Math.Sin(l1.Y) * par_ry;
							v1l2.X = Math.Cos(l2.Y) * par_rx;
							v1l2.Y = Math.Sin(l2.Y) * par_ry;

							// Rotated by the negated angle exactly as WriteEllipsePolyline rotates
							// its vertices, so the cap points stay on the drawn curve;
							// RotateCoordinate with 1 yields X and with 0 yields Y, both from the
							// unrotated copy.
							if (!FTCompare.IsZero(par_rot))
							{
								PointD nl1 = v1l1;
								v1l1.X = FTObject.RotateCoordinate(1, -par_rot, nl1.X, nl1.Y);
								v1l1.Y = FTObject.RotateCoordinate(0, -par_rot, nl1.X, nl1.Y);
								PointD nl2 = v1l2;
								v1l2.X = FTObject.RotateCoordinate(1, -par_rot, nl2.X, nl2.Y);
								v1l2.Y = FTObject.RotateCoordinate(0, -par_rot, nl2.X, nl2.Y);
							}

							double prim_x1 = par_x + v1l1.X;
							double prim_y1 = par_y + v1l1.Y;
							double prim_x2 = par_x + v1l2.X;
							double prim_y2 = par_y + v1l2.Y;

							s = LineEndCapInsert(prim._f345b_, layer, real_ox, real_oy, prim_x1, prim_y1,
								prim_x2, prim_y2, false);

							output.Add(s);
						}

						if (prim._f345a_ != LineEndCap.CAP_NONE)
						{
							// For the start cap the order is reversed: the first point lies 0.1
							// degree before the start and the second on the start itself.
							PointD l1 = ComponentGraphics.GraphicsLayer.GraphicPrimitive._f3602_(par_rx, par_ry,
								par_start - 0.1, par_end + 0.1);
							PointD l2 = ComponentGraphics.GraphicsLayer.GraphicPrimitive._f3602_(par_rx, par_ry,
								par_start, par_end);

							PointD v1l1 = new PointD(), v1l2 = new PointD();

							v1l1.X = Math.Cos(l1.X) * par_rx;
							v1l1.Y = Math.Sin(l1.X) * par_ry;
							v1l2.X = Math.Cos(l2.X) * par_rx;
							v1l2.Y = Math.Sin(l2.X) * par_ry;

							if (!FTCompare.IsZero(par_rot))
							{
								PointD nl1 = v1l1;
								v1l1.X = FTObject.RotateCoordinate(1, -par_rot, nl1.X, nl1.Y);
								v1l1.Y = FTObject.RotateCoordinate(0, -par_rot, nl1.X, nl1.Y);
								PointD nl2 = v1l2;
								v1l2.X = FTObject.RotateCoordinate(1, -par_rot, nl2.X, nl2.Y);
								v1l2.Y = FTObject.RotateCoordinate(0, -par_rot, nl2.X, nl2.Y);
							}

							double prim_x1 = par_x + v1l1.X;
							double prim_y1 = par_y + v1l1.Y;
							double prim_x2 = par_x + v1l2.X;
							double prim_y2 = par_y + v1l2.Y;

							s = LineEndCapInsert(prim._f345a_, layer, real_ox, real_oy, prim_x1, prim_y1,
									prim_x2, prim_y2, true);

							output.Add(s);
						}
					} break;

				case ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text:
					{
						double text_x1 = prim.x1 * X_WEIGHT;
						double text_y1 = (- prim.y1) * X_WEIGHT;
						double text_x2 = prim.x2 * X_WEIGHT;
						double text_y2 = (- prim.y2) * X_WEIGHT;
						double text_h = prim._f10d9_ * X_WEIGHT;

						var text_align_h = prim._f35b3_;
						var text_align_v = prim._f35b4_;

						// A negative _f35c9_ marks mirrored text, its magnitude capped at 1
						// becomes the width factor, and upside-down text is never produced here.
						bool text_backward = prim._f35c9_ < 0;
						bool text_upside_down = false;
						double text_rel_x = Math.Abs(prim._f35c9_);

						RectangleD pr = prim.GetRealExtent(0, 1, 1, false);
						// Line spacing is the scaled extent height divided equally among the lines
						// of _f2f81_.
						double lineHeight = (pr.Height * X_WEIGHT) / prim._f2f81_.Length;

						if (text_align_v == ComponentGraphics._f3550_.Center)
						{
							// Example: three lines, lineHeight 10, midpoint 0: last_y starts at
							// 0+10+10 = 20 and is lowered before each line, giving 10, 0 and -10,
							// centred on the midpoint.
							double last_y = (text_y1 + text_y2) / 2.0f +
								(prim._f2f81_.Length - 1) * lineHeight / 2.0f + lineHeight;
							foreach (string l in prim._f2f81_)
							{
								string text = l;
								// TextMapping replaces a line only on an exact key match; empty
								// results are skipped but still use up a line's space, and every
								// line is written with pen "7".
								if (options.TextMapping != null && options.TextMapping.ContainsKey(text))
									text = options.TextMapping[text];
								last_y -= lineHeight;
								if (text.Length > 0)
									_f3af4_(layer, "7", text_x1, text_x2, last_y,
										text_h, prim._f35fb_, text_align_h, text_align_v, text,
										real_ox, real_oy, text_backward, text_upside_down,
										Math.Min(1, text_rel_x));
							}
						}
						else if (text_align_v == ComponentGraphics._f3550_.Bottom)
						{
							// Bottom-aligned blocks end on text_y2: with two lines the first sits
							// at text_y2 + lineHeight and the last at text_y2.
							double last_y = text_y2 + prim._f2f81_.Length * lineHeight;
							foreach (string l in prim._f2f81_)
							{
								string text = l;
								if (options.TextMapping != null && options.TextMapping.ContainsKey(text))
									text = options.TextMapping[text];
								last_y -= lineHeight;
								if (text.Length > 0)
									_f3af4_(layer, "7", text_x1, text_x2, last_y,
										text_h, prim._f35fb_, text_align_h, text_align_v, text,
										real_ox, real_oy, text_backward, text_upside_down,
										Math.Min(1, text_rel_x));
							}
						}
						else
						{
							// Top and any other vertical alignment start at text_y1 and step down
							// one lineHeight after each line.
							double last_y = text_y1;
							foreach (string l in prim._f2f81_)
							{
								string text = l;
								if (options.TextMapping != null && options.TextMapping.ContainsKey(text))
									text = options.TextMapping[text];
								if (text.Length > 0)
									_f3af4_(layer, "7", text_x1, text_x2, last_y,
										text_h, prim._f35fb_, text_align_h, text_align_v, text,
										real_ox, real_oy, text_backward, text_upside_down,
										Math.Min(1, text_rel_x));
								last_y -= lineHeight;
							}
						}
					} break;
			}
		}

		/// <summary>
		/// Writes one SOLID from vertex indices i0, i1, i2, scaled and Y-negated. SOLID lists its
		/// third and fourth corners crosswise, so index 3 goes to corner 12/22 and i2 to 13/23.
		/// Index 3 is taken whenever more than three vertices exist, whatever i0 to i2 are; with
		/// exactly three vertices the fourth corner repeats i2, giving a triangle. ox and oy must
		/// already be scaled.
		/// </summary>
		private void _f3af3_(
			ComponentGraphics.GraphicsLayer.GraphicPrimitive prim,
			string layer, string pen, double ox, double oy,
			int i0,
			int i1,
			int i2)
		{
			double x0 = prim._f3600_[ i0 ] * X_WEIGHT;
			double y0 = (- prim._f3601_[ i0 ]) * X_WEIGHT;
			double x1 = prim._f3600_[ i1 ] * X_WEIGHT;
			double y1 = (- prim._f3601_[ i1 ]) * X_WEIGHT;
			double x2 = prim._f3600_[ i2 ] * X_WEIGHT;
			double y2 = (- prim._f3601_[ i2 ]) * X_WEIGHT;
			double x3 = x2;
			double y3 = y2;

			if (prim._f3600_.Length > 3)
			{
				x3 = prim._f3600_[ 3 ] * X_WEIGHT;
				y3 = (- prim._f3601_[ 3 ]) * X_WEIGHT;
			}

			string s = String.Format(numberFormat,
				"  0\nSOLID\n  8\n{0}\n 62\n{1}\n 10\n{2}\n 20\n{3}\n 11\n{4}\n 21\n{5}\n 12\n{6}\n 22\n{7}\n 13\n{8}\n 23\n{9}",
				layer, pen, x0 + ox, y0 - oy, x1 + ox, y1 - oy,
				x3 + ox, y3 - oy, x2 + ox, y2 - oy);

			output.Add(s);
		}

		/// <summary>
		/// Writes one TEXT record; y2 is the line's vertical reference, already scaled and Y-up,
		/// and ox and oy are scaled offsets.
		/// </summary>
		private void _f3af4_(string layer, string pen, double x1, double x2, double y2,
			double h, double rotation,
			ComponentGraphics._f354f_ alignH, ComponentGraphics._f3550_ alignV, string text,
			double ox, double oy, bool backward, bool upsideDown, double widthFactor)
		{
			// A non-null textLayer overrides the caller's layer for every text record.
			h *= textScale;

			if (textLayer != null)
				layer = textLayer;

			// Pairs are replaced before single characters, so a CRLF or LFCR becomes one space
			// rather than two; a raw line break would split the value line and break the
			// group-code/value pairing.
			text = text.Replace("\n\r", " ");
			text = text.Replace("\r\n", " ");
			text = text.Replace("\n", " ");
			text = text.Replace("\r", " ");

			string s = "  0\nTEXT\n  8\n" + layer +
				"\n 62\n" + pen;

			// Group 40 is the height after textScale, 41 the width factor (textWidthRatio times
			// the caller's factor), 1 the string and 7 the style name.
			s += String.Format(numberFormat,
				"\n 40\n{0}\n 41\n{2}\n  1\n{1}\n  7\nSTANDARD",
				h, text, textWidthRatio * widthFactor);

			// Default insertion point for left and bottom text: shifted by the configured offsets
			// and raised by half the height.
			double x = x1 + ox + textInsertOffsetX;
			double y = y2 - oy + h/2 + textInsertOffsetY;

			// Group 71 generation flags: 2 mirrors in X (backward), 4 mirrors in Y (upside down),
			// 6 both.
			if (backward && upsideDown)
				s += "\n 71\n6";
			else if (backward)
				s += "\n 71\n2";
			else if (upsideDown)
				s += "\n 71\n4";

			// Mirrored text runs the other way, so left and right justification swap to keep the
			// text at the same side of its box.
			if (backward)
			{
				if (alignH == ComponentGraphics._f354f_.Left)
					alignH = ComponentGraphics._f354f_.Right;
				else if (alignH == ComponentGraphics._f354f_.Right)
					alignH = ComponentGraphics._f354f_.Left;
			}

			// Group 72 = 1 centres on the midpoint of x1..x2; 2 right-aligns at x2 with the X
			// offset applied inward.
			if (alignH == ComponentGraphics._f354f_.Center)
			{
				s += "\n 72\n1";
				x = x1 + (x2 - x1) / 2 + ox;
			}
			else if (alignH == ComponentGraphics._f354f_.Right)
			{
				s += "\n 72\n2";
				x = x2 + ox - textInsertOffsetX;
			}

			// Group 73 = 3 is top and 2 is middle; bottom alignment keeps the default point with
			// its h/2 lift.
			if (alignV == ComponentGraphics._f3550_.Top)
			{
				s += "\n 73\n3";
				y = y2 - oy - h / 4 - textInsertOffsetY;
			}
			else if (alignV == ComponentGraphics._f3550_.Center)
			{
				s += "\n 73\n2";
				y = y2 - oy;
			}

			if (!FTCompare.IsZero(rotation))
			{
				s += String.Format(numberFormat, "\n 50\n{0}", rotation);
			}

			// When any justification code is set, DXF places the text by the second alignment
			// point 11/21, so the same point is written to both; plain left and bottom text uses
			// only 10/20.
			if (alignH == ComponentGraphics._f354f_.Left &&
				alignV == ComponentGraphics._f3550_.Bottom)
				s += String.Format(numberFormat, "\n 10\n{0}\n 20\n{1}", x, y);
			else
				s += String.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}",
					x, y, x, y);

			output.Add(s);
		}

		/// <summary>
		/// Samples an elliptical arc into POLYLINE vertices. It either outputs the polyline or,
		/// when fill is set, passes the sampled points to _f3b26_ and discards the polyline text.
		/// x1 and y1 give the scaled, Y-up centre, and the angles are in degrees. close joins the
		/// ends only when the span is under 360 degrees, through the centre unless chord is set.
		/// </summary>
		private void WriteEllipsePolyline(
			double x1, double y1, double rx, double ry,
			double startAngle, double end, double rotation,
			LineStyle style, string layer, string pen,
			double ox, double oy, bool close, bool fill, bool chord)
		{
			string s = "  0\nPOLYLINE\n  8\n" + layer + "\n 62\n" + pen;

			if (style == LineStyle.STY_DASH)
				s += "\n  6\nDASHED";
			else if (style == LineStyle.STY_DOT)
				s += "\n  6\nDOT";
			else if (style == LineStyle.STY_DASHDOT)
				s += "\n  6\nDASHDOT";

			// 70=0 leaves the polyline open, since closing uses explicit vertices; 66=1 announces
			// the VERTEX records; zero widths keep it a thin line.
			s += "\n 70\n0\n 66\n1\n 40\n0\n 41\n0";

			PointD pi = ComponentGraphics.GraphicsLayer.GraphicPrimitive._f3602_(rx, ry, startAngle, end);
			double start = pi.X;
			double finish = pi.Y;

			// A is the span in degrees, wrapping across 0: start 300 and end 60 give 360 + (60 -
			// 300) = 120; equal angles give 360.
			double A = startAngle < end ? (end - startAngle) : 360 + (end - startAngle);

			// About one vertex per 3 degrees, clamped to 4..800: a 120-degree span gives 40
			// vertices and a full ellipse 120. The int cast applies to A before the division.
			int points = (int)A / 3;
			if (points < 4)
				points = 4;
			if (points > 800)
				points = 800;

			// Dividing by points-1 lands the last vertex on finish; a negative step means the
			// radian range wraps through zero, so 2π is added to keep stepping forward.
			double inc = (finish - start) / (points - 1);
			if (inc < 0)
				inc = (2 * Math.PI + (finish - start)) / (points - 1);

			double x = start;

			// last_x and last_y keep the first vertex's offset from the centre, used to close the
			// shape back to its start.
			double last_x = 0;
			double last_y = 0;

			List<PointD> ccin = new List<PointD>(points + 2);

			for (int i = 0; i < points; ++i)
			{
				double xx = Math.Cos(x) * rx;
				double yy = Math.Sin(x) * ry;

				if (!FTCompare.IsZero(rotation))
				{
					double nx = xx;
					double ny = yy;
					xx = FTObject.RotateCoordinate(1, -rotation, nx, ny);
					yy = FTObject.RotateCoordinate(0, -rotation, nx, ny);
				}

				if (i == 0)
				{
					last_x = xx;
					last_y = yy;
				}

				// Each vertex has zero bulge, so every segment is straight.
				s += String.Format(numberFormat, "\n  0\nVERTEX\n  8\n{0}\n 10\n{1}\n 20\n{2}\n 42\n{3}\n 70\n2\n 50\n90",
					layer, x1 + xx + ox, y1 + yy - oy, 0);

				x += inc;

				// ccin holds each vertex converted back to unscaled, Y-down units (divided by
				// X_WEIGHT, Y negated), the same space the Polyline case passes to _f3b26_.
				ccin.Add(new PointD((x1 + xx + ox) / X_WEIGHT, (-(y1 + yy - oy)) /X_WEIGHT));
			}

			// Partial spans get a vertex at the centre, forming a pie slice, unless chord is set,
			// and then one back at the first vertex.
			if (close && A < 360)
			{
				if (!chord)
				{
					s += String.Format(numberFormat, "\n  0\nVERTEX\n  8\n{0}\n 10\n{1}\n 20\n{2}\n 42\n{3}\n 70\n2\n 50\n90",
						layer, x1 + ox, y1 - oy, 0);
					ccin.Add(new PointD((x1 + ox) / X_WEIGHT, (-(y1 - oy)) /X_WEIGHT));
				}
				s += String.Format(numberFormat, "\n  0\nVERTEX\n  8\n{0}\n 10\n{1}\n 20\n{2}\n 42\n{3}\n 70\n2\n 50\n90",
					layer, x1 + last_x + ox, y1 + last_y - oy, 0);
				ccin.Add(new PointD((x1 + last_x + ox) / X_WEIGHT, (-(y1 + last_y - oy)) /X_WEIGHT));
			}

			s += "\n  0\nSEQEND\n  8\n" + layer;

			if (fill)
			{
				_f3b26_(ccin, style, layer, pen, 0, MAX_Y);
			}
			else
				output.Add(s);
		}

	}
}
