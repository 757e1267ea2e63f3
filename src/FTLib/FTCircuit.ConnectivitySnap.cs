using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
	// Snap helpers of FindConnectivity (FTCircuit.Connectivity). Points of the static components are stored
	// through AddSnapPoint, in the space shifted by -5.0 that connector origins use; shape points are
	// given relative to the component's centre and are scaled and turned by the component.
	public partial class FTCircuit
	{
		/// <summary>
		/// Page position of a point given relative to the component's centre. before_move uses the
		/// values saved before the move (as FTConnector._f39c7_ does for the pins being moved).
		/// </summary>
		private static PointD ComponentPointToPage(FTComponent comp, double x, double y, bool before_move)
		{
			FTComponent.ComponentGraphics gp = comp.GraphProps;
			PointD center = before_move ? gp.centerBeforeMove : gp.center;
			double angle = before_move ? gp.rotationBeforeMove : gp.rotation;
			double dx = x * (before_move ? gp.scaleXBeforeMove : gp.scale_x);
			double dy = y * (before_move ? gp.scaleYBeforeMove : gp.scale_y);
			if ((int)(angle * FTComponent.ComponentGraphics.PrecisionFactor) != 0)
			{
				double rx = FTObject.RotateCoordinate(1, angle, dx, dy);
				double ry = FTObject.RotateCoordinate(0, angle, dx, dy);
				dx = rx;
				dy = ry;
			}
			return new PointD(center.X + dx, center.Y + dy);
		}

		/// <summary>
		/// Stores the point (x, y) of a static component as a snap point and registers its lines.
		/// </summary>
		private static void _f2eeb_(FTComponent comp, double x, double y, Dictionary<int, bool> h_comp_pos, Dictionary<int, bool> v_comp_pos, Dictionary<PointD, bool> static_comp_points)
		{
			AddSnapPoint(h_comp_pos, v_comp_pos, static_comp_points, ComponentPointToPage(comp, x, y, false));
		}

		/// <summary>
		/// Grid snap of one page point: takes the distance to the nearest grid line on each axis
		/// (in 1/10000 units, signed as FindNearestOffset gives it) where it is below the best so
		/// far; origin_on_grid is set when the grid gave the best distance on an axis.
		/// </summary>
		private static void _f2ee7_(PointD point, double g, ref double off_h, ref double off_v, ref double minh, ref double minv, ref bool origin_on_grid)
		{
			double dh = (point.X - Math.Round(point.X / g) * g) * 10000;
			double dv = (point.Y - Math.Round(point.Y / g) * g) * 10000;
			if (Math.Abs(dh) < minh)
			{
				minh = Math.Abs(dh);
				off_h = dh;
				origin_on_grid = true;
			}
			if (Math.Abs(dv) < minv)
			{
				minv = Math.Abs(dv);
				off_v = dv;
				origin_on_grid = true;
			}
		}

		/// <summary>
		/// Snap of one shape point (x, y) of a component being moved: the point at the offset is
		/// tested against the static X and Y lines and against the grid.
		/// </summary>
		private static void SnapShapePoint(FTComponent comp, double x, double y, double off_x, double off_y, double g, ArrayList h_pos_coords, ArrayList v_pos_coords, ref double minh, ref double minv, ref double off_h, ref double off_v)
		{
			PointD point = ComponentPointToPage(comp, x, y, true) + new SizeD(off_x, off_y);
			FindNearestOffset(ref minh, ref off_h, h_pos_coords, (int)((point.X - 5.0) * 10000));
			FindNearestOffset(ref minv, ref off_v, v_pos_coords, (int)((point.Y - 5.0) * 10000));
			bool on_grid = false;
			_f2ee7_(point, g, ref off_h, ref off_v, ref minh, ref minv, ref on_grid);
		}

		/// <summary>
		/// Gathers the snap targets of one shape of a static component by the snap modes: end points
		/// (ends, vertices, corners), mid points of its edges, its centre, and for Intersection its
		/// straight edges as a polyline sample in the shifted page space. Without a layer the shape is
		/// the component's box (text).
		/// </summary>
		private static void _f2eee_(SnapModes highlight, Dictionary<int, bool> h_comp_pos, Dictionary<int, bool> v_comp_pos, Dictionary<PointD, bool> static_comp_points, List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> samples, FTComponent comp, FTComponent.ComponentGraphics.GraphicsLayer lyr, FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive pr)
		{
			List<PointD> points = new List<PointD>();
			bool closed = false;
			PointD? center = null;
			if (lyr == null)
			{
				double w2 = comp.GraphProps.extent.Width / 2, h2 = comp.GraphProps.extent.Height / 2;
				points.Add(new PointD(-w2, -h2));
				points.Add(new PointD(w2, -h2));
				points.Add(new PointD(w2, h2));
				points.Add(new PointD(-w2, h2));
				closed = true;
				center = new PointD(0, 0);
			}
			else
			{
				switch (pr.shape_type)
				{
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line:
						points.Add(new PointD(pr.x1, pr.y1));
						points.Add(new PointD(pr.x2, pr.y2));
						break;
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline:
						if (pr._f3600_ != null && pr._f3601_ != null)
						{
							for (int i = 0; i < pr._f3600_.Length && i < pr._f3601_.Length; i++)
								points.Add(new PointD(pr._f3600_[i], pr._f3601_[i]));
						}
						break;
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle:
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.FilledRectangle:
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text:
						points.Add(new PointD(pr.x1, pr.y1));
						points.Add(new PointD(pr.x2, pr.y1));
						points.Add(new PointD(pr.x2, pr.y2));
						points.Add(new PointD(pr.x1, pr.y2));
						closed = true;
						center = new PointD((pr.x1 + pr.x2) / 2, (pr.y1 + pr.y2) / 2);
						break;
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Circle:
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Arc:
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Ellipse:
					case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.EllipticArc:
						center = new PointD(pr.x1, pr.y1);
						break;
				}
			}
			if ((highlight & SnapModes.EndPoint) != 0)
			{
				foreach (PointD p in points) _f2eeb_(comp, p.X, p.Y, h_comp_pos, v_comp_pos, static_comp_points);
			}
			int edges = closed ? points.Count : points.Count - 1;
			if ((highlight & SnapModes.MidPoint) != 0)
			{
				for (int i = 0; i < edges; i++)
				{
					PointD a = points[i], b = points[(i + 1) % points.Count];
					_f2eeb_(comp, (a.X + b.X) / 2, (a.Y + b.Y) / 2, h_comp_pos, v_comp_pos, static_comp_points);
				}
			}
			if ((highlight & SnapModes.Center) != 0 && center.HasValue)
			{
				_f2eeb_(comp, center.Value.X, center.Value.Y, h_comp_pos, v_comp_pos, static_comp_points);
			}
			if ((highlight & SnapModes.Intersection) != 0 && edges > 0)
			{
				int count = closed ? points.Count + 1 : points.Count;
				double[] xs = new double[count], ys = new double[count];
				for (int i = 0; i < count; i++)
				{
					PointD p = ComponentPointToPage(comp, points[i % points.Count].X, points[i % points.Count].Y, false);
					xs[i] = p.X - 5.0;
					ys[i] = p.Y - 5.0;
				}
				FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive sample = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
				sample._f3605_(xs, ys, pr.thickness, pr._f3292_, Color.Empty, pr.style, default(LineEndCap), default(LineEndCap));
				samples.Add(sample);
			}
		}
		/// <summary>
		/// Called by _f2d3c_ for a connector that has a connection, after the undo state was taken
		/// (the terminal itself is swapped only on an unconnected connector). What it does is not in
		/// the first commit; it changes nothing.
		/// </summary>
		public void _f2f46_(bool value)
		{
		}
	}
}
