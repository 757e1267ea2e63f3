using System;
using System.Collections.Generic;

namespace FTLib
{
	public partial class FTConnector
	{
		/// <summary>
		/// Obstacle optimiser of Connect: the route just laid (line's points, relative to Center) crossed
		/// obstacles too much, so its inner points are moved around the obstacle rectangles by the
		/// recursive search _f3a01_ (cost = path length + 1000 per unit of overlap, _f39f1_). The first and
		/// the last point stay on the connectors. The route is replaced only by a cheaper one.
		/// The search gets what it reads: the obstacles unsorted and sorted four ways (DescendingXComparer .. AscendingBottomComparer,
		/// for _f39f4_ .. _f39f7_), and the 16 x 16 collision grid of _f3a00_ (cells of 2500 units, widened
		/// by 2), each cell listing the obstacles it overlaps, ended by an all-zero rectangle (null: none).
		/// </summary>
		public unsafe void _f3a01_(SetStatusTextDelegate set_status_text, List<RectangleD> obstacles)
		{
			try
			{
				if (line == null || line.GraphProps.point == null || obstacles == null || obstacles.Count < 1)
					return;
				List<PointD> pts = line.GraphProps.point;
				int len = pts.Count;
				if (len < 3)
					return;
				int count = obstacles.Count;
				PointD center = Center;
				PointD[] points = new PointD[len];
				PointD[] best_points = new PointD[len];
				for (int i = 0; i < len; i++)
					points[i] = new PointD(center.X + pts[i].X, center.Y + pts[i].Y);
				RectangleD[] rects = obstacles.ToArray();
				RectangleD[] sorted_left = obstacles.ToArray();
				Array.Sort(sorted_left, new DescendingXComparer());
				RectangleD[] sorted_right = obstacles.ToArray();
				Array.Sort(sorted_right, new AscendingRightComparer());
				RectangleD[] sorted_top = obstacles.ToArray();
				Array.Sort(sorted_top, new DescendingYComparer());
				RectangleD[] sorted_bottom = obstacles.ToArray();
				Array.Sort(sorted_bottom, new AscendingBottomComparer());

				const int grid_res = 16;
				int width = grid_res * 1250 * 2, height = grid_res * 1250 * 2;
				int[] cell_start = new int[grid_res * grid_res];
				List<RectangleD> cells = new List<RectangleD>();
				int cell_index = 0;
				for (int i = 0; i < grid_res; i++)
				{
					for (int j = 0; j < grid_res; j++)
					{
						double cx = i * width / grid_res - 2, cy = j * height / grid_res - 2;
						double cw = width / grid_res + 4, ch = height / grid_res + 4;
						cell_start[cell_index] = -1;
						foreach (RectangleD rect in rects)
						{
							if (rect.X <= cx + cw && rect.X + rect.Width >= cx && rect.Y <= cy + ch && rect.Y + rect.Height >= cy)
							{
								if (cell_start[cell_index] < 0)
									cell_start[cell_index] = cells.Count;
								cells.Add(rect);
							}
						}
						if (cell_start[cell_index] >= 0)
							cells.Add(new RectangleD());
						cell_index++;
					}
				}
				RectangleD[] cell_rects = cells.Count > 0 ? cells.ToArray() : new RectangleD[1];

				fixed (PointD* p_array = points, p_best_points = best_points)
				fixed (RectangleD* p_rects = rects, p_left = sorted_left, p_right = sorted_right, p_top = sorted_top, p_bottom = sorted_bottom, p_cells = cell_rects)
				{
					RectangleD** rect_grid = stackalloc RectangleD*[grid_res * grid_res];
					for (int c = 0; c < grid_res * grid_res; c++)
						rect_grid[c] = cell_start[c] >= 0 ? p_cells + cell_start[c] : null;
					double cost = _f39f1_(p_array, len, p_rects, count);
					double best_res = cost;
					_f3a01_(p_array, len, 1, p_rects, count, 0, new CostTable(10000), true, ref best_res, p_best_points, cost, _f39f0_(p_array, len),
						rect_grid, p_left, p_right, count, p_top, p_bottom, count);
					if (best_res < cost)
					{
						for (int i = 0; i < len; i++)
							pts[i] = new PointD(p_best_points[i].X - center.X, p_best_points[i].Y - center.Y);
					}
				}
			}
			catch
			{
			}
		}
	}
}
