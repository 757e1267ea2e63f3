/*
 * Turns font glyphs into point lists through GDI+ paths, offsets a polyline to either side of its
 * centre line, and writes polylines as DXF LWPOLYLINE group-code text. Text is added to a
 * GraphicsPath, and each subpath is copied into its own PointF array. GetWallAxis walks the
 * polyline forward and back so one pass yields both offset sides. AddPolyline appends strings to
 * the class's output list, using the shared MIN_X, MIN_Y and numberFormat and a handle counter
 * passed by ref.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace FTLib
{
	public partial class DXF
	{
		#region Text

		//获取GraphicsPath的所有PathPoints，如果是复合路径，分段为每一个单独的路径
		private static List<PointF[]> GetPathPointsOfAllSubPaths(GraphicsPath graphicsPath)
		{
			List<PointF[]> paths = new List<PointF[]>();

			try
			{
				if (graphicsPath != null)
				{
					// PathPoints is read once so that the start and end indices from the iterator
					// index into this same array.
					PointF[] graphicsPathPoints = graphicsPath.PathPoints;
					GraphicsPathIterator graphicsPathIterator = new GraphicsPathIterator(graphicsPath);
					for (int i = 0; i < graphicsPathIterator.SubpathCount; i++)
					{
						graphicsPathIterator.NextSubpath(out int startIndex, out int endIndex, out bool isClosed);
						List<PointF> newPath = new List<PointF>();
						// endIndex is inclusive, so every point of the subpath is copied.
						for (int j = startIndex; j <= endIndex; j++)
						{
							newPath.Add(graphicsPathPoints[j]);
						}
						// A closed subpath gets its start point repeated at the end, so a closed
						// square of 4 points yields 5.
						if (isClosed)
						{
							newPath.Add(graphicsPathPoints[startIndex]);
						}
						paths.Add(newPath.ToArray());
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is only traced, so the caller gets the subpaths collected before
				// the failure, possibly none.
				Trace.WriteLine("Exception in Main.GetPathPointsOfAllSubPaths: " + ex.Message);
			}
			return paths;
		}

		//获取指定字符的路径点，如果字符是复合路径，分段为每一个单独的路径
		private static List<PointF[]> GetPathPointsForCharacter(char singleChar, FontFamily fontFamily, int fontStyle, float emSize, PointF origin, StringFormat format)
		{
			try
			{
				using (GraphicsPath graphicsPath = new GraphicsPath())
				{
					// The path is disposed when the using block ends, after its points have been
					// copied into the returned arrays.
					graphicsPath.AddString(singleChar.ToString(), fontFamily, fontStyle, emSize, origin, format);
					return GetPathPointsOfAllSubPaths(graphicsPath);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Main.GetPathPointsForCharacter: " + ex.Message);
			}
			// Reached only after an exception, so a failure gives an empty list rather than null.
			return new List<PointF[]>();
		}

		//获取指定字符串的路径点，如果是复合路径，分段为每一个单独的路径
		private static List<PointF[]> GetPathPointsForString(string text, FontFamily fontFamily, int fontStyle, float emSize, PointF origin, StringFormat format)
		{
			try
			{
				using (GraphicsPath graphicsPath = new GraphicsPath())
				{
					graphicsPath.AddString(text, fontFamily, fontStyle, emSize, origin, format);
					return GetPathPointsOfAllSubPaths(graphicsPath);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Main.GetPathPointsForCharacter: " + ex.Message);
			}
			return new List<PointF[]>();
		}
		#endregion

		/// <summary>
		/// 輸入原始點，礙厚度，輸出軸線
		/// Enter the original point, thickness, and output the axis
		/// </summary>
		/// <param name="ori_pts"></param>
		/// <param name="width"></param>
		/// <returns></returns>
		private List<PointD> GetWallAxis(List<PointD> ori_pts, double width)
		{
			List<PointD> pts = GetWallAxis(ori_pts.ToArray(), width);

			return pts;
		}

		private static bool FloatEqual(double x, double y)
		{
			// Values count as equal when they differ by less than 1e-8.
			bool isEqual = Math.Abs(x - y) < 0.00000001;
			return isEqual;
		}
		private List<PointD> GetWallAxis(PointD[] ori_pts, double width)
		{
			// The given thickness is halved, because each side is offset by half of it.
			width /= 2;
			//插入一個點，以獲取最接近輸入點的輸出
			//Insert a point to get the output closest the input point
			List<PointD> temp = new List<PointD>(ori_pts);
			// A copy of the second point is put in front, so the input needs at least two points.
			temp.Insert(0, new PointD(temp[1].X, temp[1].Y));

			List<PointD> temp1 = new List<PointD>();
			temp1.AddRange(temp);
			temp.Reverse();
			temp.RemoveAt(0);
			// For input A,B,C this gives B,A,B,C,B,A,B: the path out and back, so the second half
			// offsets the other side.
			temp1.AddRange(temp);

			List<PointD> new_pts = new List<PointD>();
			//默認丟棄第一個軸
			for (int ii = 1; ii < temp1.Count - 1; ++ii)
			{
				LineSegmentD seg0 = new LineSegmentD(temp1[ii - 1], temp1[ii]);
				LineSegmentD seg1 = new LineSegmentD(temp1[ii], temp1[ii + 1]);

				double my_x = temp1[ii].X;
				double my_y = temp1[ii].Y;
				double angle0 = Math.Atan2(seg0.p2.Y - seg0.p1.Y, seg0.p2.X - seg0.p1.X) * 180.0 / Math.PI;


				// The offset (0, -width) goes through RotateCoordinate at each segment's angle,
				// and both end points of that segment are shifted by it.
				double D_x0 = RotateCoordinate(1, angle0, 0, -width);
				double D_y0 = RotateCoordinate(0, angle0, 0, -width);

				double angle1 = Math.Atan2(seg1.p2.Y - seg1.p1.Y, seg1.p2.X - seg1.p1.X) * 180.0 / Math.PI;
				double D_x1 = RotateCoordinate(1, angle1, 0, -width);
				double D_y1 = RotateCoordinate(0, angle1, 0, -width);

				LineSegmentD _New_seg0 = new LineSegmentD(
					new PointD(temp1[ii - 1].X + D_x0, temp1[ii - 1].Y + D_y0),
					new PointD(my_x + D_x0, my_y + D_y0)
					);

				LineSegmentD _New_seg1 = new LineSegmentD(
					new PointD(my_x + D_x1, my_y + D_y1),
					new PointD(temp1[ii + 1].X + D_x1, temp1[ii + 1].Y + D_y1)
					);

				PointD Cross = GeometryMath.IntersectLines(_New_seg0, _New_seg1);

				// The first vertex, the last vertex, the turnaround vertex ((7-1)/2 = 3 for 7
				// points), parallel axis-aligned segments, and an intersection lying off either
				// offset segment (0.001 tolerance) each keep both offset end points.
				if (ii == 1 || ii == temp1.Count - 2 || ii == (temp1.Count - 1) / 2 || (
					FloatEqual(_New_seg0.p2.X, _New_seg0.p1.X) &&
					FloatEqual(_New_seg1.p2.X, _New_seg1.p1.X)) || (
					FloatEqual(_New_seg0.p2.Y, _New_seg0.p1.Y) &&
					FloatEqual(_New_seg1.p2.Y, _New_seg1.p1.Y)) ||
					!_New_seg0.Contains(Cross, 0.001) || !_New_seg1.Contains(Cross, 0.001))
				{
					new_pts.Add(new PointD(my_x + D_x0, my_y + D_y0));
					new_pts.Add(new PointD(my_x + D_x1, my_y + D_y1));
					continue;
				}

				// With thickness 10 the half width is 5, so a crossing within 5 × 1.414 × 1.2 ≈
				// 8.49 of the vertex is used as a single corner.
				if (FTCompare.Distance(temp1[ii], Cross) < (width * Math.Sqrt(2.0) * 1.2))
				{
					new_pts.Add(Cross);
					continue;
				}

				LineSegmentD seg0_Ori = new LineSegmentD(
					new PointD(temp1[ii - 1].X, temp1[ii - 1].Y),
					new PointD(my_x, my_y)
					);
				LineSegmentD seg1_Ori = new LineSegmentD(
					new PointD(my_x, my_y),
					new PointD(temp1[ii + 1].X, temp1[ii + 1].Y)
					);

				PointD C0 = GeometryMath.IntersectLines(seg0_Ori, _New_seg1);
				PointD C1 = GeometryMath.IntersectLines(_New_seg0, seg1_Ori);

				// The corner is split in two only when both crossings with the original segments
				// lie nearer their far end points than Cross does.
				bool _New_Flag =
					FTCompare.Distance(C0, temp1[ii - 1]) < FTCompare.Distance(Cross, temp1[ii - 1]) &&
					FTCompare.Distance(C1, temp1[ii + 1]) < FTCompare.Distance(Cross, temp1[ii + 1]);

				if (_New_Flag)
				{
					double C1x = RotateCoordinate(1, -angle0, C1.X - my_x, C1.Y - my_y);
					double C1y = RotateCoordinate(0, -angle0, C1.X - my_x, C1.Y - my_y);

					// The along-segment distance from the vertex is capped at the half width, and
					// the point is rotated back into place.
					if (Math.Abs(C1x) > width)
					{
						C1x = Math.Sign(C1x) * width;
						C1.X = RotateCoordinate(1, angle0, C1x, C1y) + my_x;
						C1.Y = RotateCoordinate(0, angle0, C1x, C1y) + my_y;
					}

					double C0x = RotateCoordinate(1, -angle1, C0.X - my_x, C0.Y - my_y);
					double C0y = RotateCoordinate(0, -angle1, C0.X - my_x, C0.Y - my_y);

					if (Math.Abs(C0x) > width)
					{
						C0x = Math.Sign(C0x) * width;
						C0.X = RotateCoordinate(1, angle1, C0x, C0y) + my_x;
						C0.Y = RotateCoordinate(0, angle1, C0x, C0y) + my_y;
					}

					new_pts.Add(C1);
					new_pts.Add(C0);
				}
				else
				{
					new_pts.Add(Cross);
				}

			}
			//刪除最後一個軸
			new_pts.RemoveAt(new_pts.Count - 1);
			return new_pts;
		}

		/// <summary>
		/// Writes the Polyline to the DXF-string
		/// </summary>
		private void AddPolyline(List<PointD> points, double scale, ref int n)
		{
			const string strLayer = "250";

			// The current n is written as the entity handle, and the caller's counter then moves
			// on by one.
			string strLine = string.Concat(
				"  0\nLWPOLYLINE\n  5\n", n++,
				"\n100\nAcDbEntity\n  8\n",
				"EBENE_1",
				"\n 62\n",
				strLayer,
				"\n100\nAcDbPolyline"
				);

			// Group 90 holds the vertex count, and one 10/20 pair follows per point.
			strLine += string.Concat("\n 66\n", 1, "\n 90\n", points.Count);
			output.Add(strLine);
			//針對Polyline中的每一個點
			foreach (var p in points)
			{
				// Y is subtracted from MIN_Y, so the downward screen Y axis is flipped for DXF
				// output.
				double x = (p.X - MIN_X) * scale;
				double y = (MIN_Y - p.Y) * scale;

				strLine = string.Format(numberFormat, " 10\n{0}\n 20\n{1}", x, y);
				output.Add(strLine);
			}
		}
	}
}
