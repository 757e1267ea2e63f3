using System;
using System.Collections.Generic;

namespace FTLib
{
	/// <summary>
	/// Cuts a polyline into the drawn pieces of a dash pattern; the DXF laser export (DXF.LaserDxf
	/// AddStyledPolyline) strokes each piece as a polygon of its own.
	/// </summary>
	public static class PolylineSplitter
	{
		/// <summary>
		/// The pattern holds lengths that alternate drawn, gap, drawn, gap ... and repeats along the
		/// whole polyline, starting with a drawn length at the first point. Returns the drawn pieces
		/// in order; a pattern without length gives the whole polyline as one piece.
		/// </summary>
		public static List<PointD[]> Split(PointD[] points, double[] pattern)
		{
			var pieces = new List<PointD[]>();
			if (points.Length < 2)
				return pieces;
			double total = 0;
			foreach (double length in pattern)
				total += length;
			if (total <= 0)
			{
				pieces.Add(points);
				return pieces;
			}

			int index = 0;
			double left = pattern[0];
			bool drawn = true;
			var current = new List<PointD> { points[0] };
			for (int i = 1; i < points.Length; i++)
			{
				PointD a = points[i - 1];
				PointD b = points[i];
				double length = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
				double pos = 0;
				// Every pattern boundary inside this segment ends a drawn piece or starts one.
				while (length - pos > left)
				{
					pos += left;
					var cut = new PointD(a.X + (b.X - a.X) * pos / length, a.Y + (b.Y - a.Y) * pos / length);
					if (drawn)
					{
						current.Add(cut);
						pieces.Add(current.ToArray());
					}
					else
						current = new List<PointD> { cut };
					drawn = !drawn;
					index = (index + 1) % pattern.Length;
					left = pattern[index];
				}
				left -= length - pos;
				if (drawn)
					current.Add(b);
			}
			if (drawn && current.Count > 1)
				pieces.Add(current.ToArray());
			return pieces;
		}
	}
}
