// Stand-in for the Clipper 6 polygon library (ClipperLib): IntPoint, PolyFillType and the three
// static Clipper calls of FTLib's DXF export (src/FTLib/DXF.LaserDxf.cs), handed on to Clipper2.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    /// <summary>A polygon vertex in integer coordinates (the caller scales its doubles first).</summary>
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(double x, double y)
        {
            X = (long)System.Math.Round(x);
            Y = (long)System.Math.Round(y);
        }
    }

    /// <summary>Which regions of overlapping polygons count as filled.</summary>
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    public static class Clipper
    {
        /// <summary>True when the polygon's signed area is not negative.</summary>
        public static bool Orientation(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.IsPositive(ToPath(poly));
        }

        /// <summary>Merges the polygons into non-overlapping ones: the union of all of them under the
        /// fill rule.</summary>
        public static List<List<IntPoint>> SimplifyPolygons(List<List<IntPoint>> polys, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            var paths = new Paths64(polys.Count);
            foreach (List<IntPoint> poly in polys)
                paths.Add(ToPath(poly));
            Paths64 union = Clipper2Lib.Clipper.Union(paths, ToFillRule(fillType));
            var result = new List<List<IntPoint>>(union.Count);
            foreach (Path64 path in union)
                result.Add(ToPolygon(path));
            return result;
        }

        /// <summary>Drops the vertices that lie within distance of the line through their neighbours
        /// (duplicates and nearly collinear points); an empty list when fewer than three remain.</summary>
        public static List<IntPoint> CleanPolygon(List<IntPoint> path, double distance = 1.415)
        {
            Path64 cleaned = Clipper2Lib.Clipper.SimplifyPath(ToPath(path), distance, true);
            return cleaned.Count < 3 ? new List<IntPoint>() : ToPolygon(cleaned);
        }

        private static Path64 ToPath(List<IntPoint> poly)
        {
            var path = new Path64(poly.Count);
            foreach (IntPoint p in poly)
                path.Add(new Point64(p.X, p.Y));
            return path;
        }

        private static List<IntPoint> ToPolygon(Path64 path)
        {
            var poly = new List<IntPoint>(path.Count);
            foreach (Point64 p in path)
                poly.Add(new IntPoint { X = p.X, Y = p.Y });
            return poly;
        }

        private static FillRule ToFillRule(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.pftNonZero: return FillRule.NonZero;
                case PolyFillType.pftPositive: return FillRule.Positive;
                case PolyFillType.pftNegative: return FillRule.Negative;
                default: return FillRule.EvenOdd;
            }
        }
    }
}
