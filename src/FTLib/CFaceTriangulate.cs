using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace FTLib
{
    /// <summary>
    /// Class implementing a 2D ear cutting algorithm to triangulate a beam surface.
    /// </summary>
    internal class CFaceTriangulate
    {
        /// <summary>
        /// Triangulates a polyline of points in the x-y plane.
        /// </summary>
        /// <param name="contour">Points of the contour.</param>
        /// <param name="result">Coordinates of the polygon triangulation.</param>
        public static bool Process(List<CPoint> contour, out List<CPoint> result)
        {
            // Ear cutting over an index ring V. Output is a flat list of points, three per
            // triangle. Fails for fewer than 3 points, and also when a full sweep of 2*nv tries
            // finds no ear, which happens with self-intersecting or degenerate input. Triangles
            // found before that failure remain in result.
            result = new List<CPoint>();

            int n = contour.Count;

            if (n < 3)
                return false;

            int[] V = new int[n];


            // Orients the index ring counter-clockwise so the convexity test in CalculateTriangle
            // can require a nonnegative cross product. Zero area is treated as clockwise.
            if (0.0 < CalculateArea(contour))
            {
                for (int v = 0; v < n; v++)
                    V[v] = v;
            }
            else
            {
                for (int v = 0; v < n; v++)
                    V[v] = (n - 1) - v;
            }


            int nv = n;
            // Stall guard: reset after every ear cut. Running out means two full rounds passed
            // without finding an ear.
            int count = 2 * nv;

            int numResultTriangles = 0;

            for (int m = nv - 1; 2 < nv;)
            {
                if (0 >= (count--))
                    return false;

                int u = m;
                if (nv <= u)
                    u = 0;

                m = u + 1;
                if (nv <= m)
                    m = 0;

                int w = m + 1;
                if (nv <= w)
                    w = 0;

                if (CalculateTriangle(contour, u, m, w, nv, V))
                {
                    // u, m, w index V, not contour. V maps them back to original point indexes.
                    int a = V[u], b = V[m], c = V[w];
                    result.Add(contour[a]);
                    result.Add(contour[b]);
                    result.Add(contour[c]);
                    numResultTriangles++;

                    int s, t;
                    // Removes the middle vertex m of the ear from the ring by shifting the tail
                    // left. The entries past nv are left unchanged and not used again.
                    for (s = m, t = m + 1; t < nv; s++, t++)
                        V[s] = V[t];
                    nv--;
                    count = 2 * nv;
                }
            }

            return true;
        }

        /// <summary>
        /// Calculates the area of the input polyline.
        /// 
        /// The area is positive for counter clockwise polylines
        /// and negative for clockwise polylines.
        /// </summary>
        /// <param name="contour">Polyline contour</param>
        private static double CalculateArea(List<CPoint> contour)
        {
            int n = contour.Count;
            double area = 0.0;
            // Shoelace sum over each edge (p,q), with p starting at the last point to close the
            // ring. Example: the unit square (0,0),(1,0),(1,1),(0,1) gives 1.0.
            for (int p = n - 1, q = 0; q < n; p = q++)
            {
                area += contour[p].x() * contour[q].y() - contour[q].x() * contour[p].y();
            }
            return (area * 0.5);
        }


        private static bool InsideTriangle(double Ax, double Ay, double Bx, double By, double Cx, double Cy, double Px, double Py)
        {
            // Points that coincide exactly with a corner are not counted as inside, so repeated
            // vertices do not block an ear. Points on an edge do count, because zero cross
            // products pass.
            if (Ax == Px && Ay == Py || Bx == Px && By == Py || Cx == Px && Cy == Py)
                return false;

            // The triangle is ABC, P is the point to test.
            // For each edge the cross product of the edge and the vector from its start to P is computed.
            // If all three are >= 0, then P is inside the triangle.

            // AB
            double ABvec_x = Bx - Ax;
            double ABvec_y = By - Ay;
            
            // BC
            double BCvec_x = Cx - Bx;
            double BCvec_y = Cy - By;

            // CA
            double CAvec_x = Ax - Cx;
            double CAvec_y = Ay - Cy;

            double APvec_x = Px - Ax;
            double APvec_y = Py - Ay;

            double BPvec_x = Px - Bx;
            double BPvec_y = Py - By;

            double CPvec_x = Px - Cx;
            double CPvec_y = Py - Cy;

            double ABP = (ABvec_x * APvec_y - ABvec_y * APvec_x);
            double BCP = (BCvec_x * BPvec_y - BCvec_y * BPvec_x);
            double CAP = (CAvec_x * CPvec_y - CAvec_y * CPvec_x);

            // if ABP is negative, the point P is on the outside of edge AB.
            if (ABP < 0.0)
                return false;
            // if BCP is negative, the point P is on the outside of edge BC.
            if (BCP < 0.0)
                return false;
            // if CAP is negative, the point P is on the outside of edge CA.
            if (CAP < 0.0)
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether a triangle is built from three consecutive points in the polyline.
        /// 
        /// A polyline's vertex V[i] is an ear if the open linear component with terminal points V[i -1] and V[i + 1] forms a triangle containing the interior of the polyline. Consequently, none of the other vertices of the polyline can lie within this triangle. The same definition of ear can be applied to the vertices of a simple polygon's boundary.
        /// </summary>
        /// <param name="contour">Polyline contour.</param>
        private static bool CalculateTriangle(List<CPoint> contour, int u, int v, int w, int n, int[] V)
        {
            double Ax, Ay;
            double Bx, By;
            double Cx, Cy;


            Ax = contour[V[u]].x();
            Ay = contour[V[u]].y();
            
            Bx = contour[V[v]].x();
            By = contour[V[v]].y();

            Cx = contour[V[w]].x();
            Cy = contour[V[w]].y();


            // The v' th is concave, hence V[v] is not an ear.
            if ((Bx - Ax) * (Cy - Ay) - (By - Ay) * (Cx - Ax) < 0.0)
                return false;


            // No other point of the polyline may lie inside the triangle.
            for (int v2 = 0; v2 < n; v2++)
            {
                if ((v2 == u) || (v2 == v) || (v2 == w))
                    continue;

                double Px, Py;
                Px = contour[V[v2]].x();
                Py = contour[V[v2]].y();

                if (InsideTriangle(Ax, Ay, Bx, By, Cx, Cy, Px, Py))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Struct representing vectors in the x-y plane.
    /// </summary>
    public struct Vector3D
    {
        /// <summary>
        /// x component of the vector.
        /// </summary>
        public double X;

        /// <summary>
        /// y component of the vector.
        /// </summary>
        public double Y;

        /// <summary>
        /// Constructor for vectors.
        /// </summary>
        /// <param name="x">x coordinate of the vector.</param>
        /// <param name="y">y coordinate of the vector.</param>
        public Vector3D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Copy constructor for vectors.
        /// </summary>
        /// <param name="vector">Source vector.</param>
        public Vector3D(Vector3D vector)
        {
            X = vector.X;
            Y = vector.Y;
        }

        /// <summary>
        /// Length of the vector.
        /// </summary>
        public double Length
        {
            get
            {
                double length = Math.Sqrt(X * X + Y * Y);
                return length;
            }
        }

        /// <summary>
        /// Scales the vector to a length of 1.0.
        /// </summary>
        public void Normalize()
        {
            // A zero vector gives NaN components.
            double length = this.Length;
            this.X /= length;
            this.Y /= length;
        }


        /// <summary>
        /// Scales coordinates X and Y by a constant value.
        /// </summary>
        /// <param name="scalarFactor">scalar factor.</param>
        public void Scale(double scalarFactor)
        {
            this.X *= scalarFactor;
            this.Y *= scalarFactor;
        }

        /// <summary>
        /// Adds two vectors.
        /// </summary>
        /// <param name="v1">First vector.</param>
        /// <param name="v2">Second vector.</param>
        public static Vector3D operator +(Vector3D v1, Vector3D v2)
        {
            Vector3D v = new Vector3D(v1.X + v2.X, v1.Y + v2.Y);
            return v;
        }

        /// <summary>
        /// Subtracts two vectors.
        /// </summary>
        /// <param name="v1">First vector.</param>
        /// <param name="v2">Second vector.</param>
        public static Vector3D operator -(Vector3D v1, Vector3D v2)
        {
            Vector3D v = new Vector3D(v1.X - v2.X, v1.Y - v2.Y);
            return v;
        }

        /// <summary>
        /// Inverts a vector.
        /// </summary>
        public static Vector3D operator -(Vector3D v)
        {
            Vector3D v2 = new Vector3D(-1.0 * v.X, -1.0 * v.Y);
            return v2;
        }

        /// <summary>
        /// Scales a vector given a constant scale factor.
        /// </summary>
        /// <param name="scalarFactor">Scalar factor.</param>
        /// <param name="v">Vector.</param>
        public static Vector3D operator *(double scalarFactor, Vector3D v)
        {
            Vector3D v2 = new Vector3D(scalarFactor * v.X, scalarFactor * v.Y);
            return v2;
        }

        /// <summary>
        /// Computes the dot product of two vectors.
        /// </summary>
        /// <param name="v1">Vector.</param>
        /// <param name="v2">Vector.</param>
        public static double operator *(Vector3D v1, Vector3D v2)
        {
            double cosinus = v1.X * v2.X + v1.Y * v2.Y;
            return cosinus;
        }

        /// <summary>
        /// Scale down vector components by a constant scale factor.
        /// </summary>
        /// <param name="v">Source vector.</param>
        /// <param name="scalarFactor">Scale factor</param>
        public static Vector3D operator /(Vector3D v, double scalarFactor)
        {
            Vector3D v2 = new Vector3D(v.X / scalarFactor, v.Y / scalarFactor);
            return v2;
        }


        /// <summary>
        /// To string.
        /// </summary>
        public override string ToString()
        {
            string str;
            str = string.Format("({0}/{1})", this.X.ToString(CultureInfo.InvariantCulture),
                                             this.Y.ToString(CultureInfo.InvariantCulture));
            return str;
        }
    }


    /// <summary>
    /// Orders vectors by X and then Y after rounding each to DecimalsForComparison places. A result
    /// of 0 is used throughout as tolerant point equality. Math.Round uses banker's rounding, so
    /// values straddling a rounding boundary can compare unequal even when they are close.
    /// </summary>
    public class V3Comparer : IComparer<Vector3D>
    {
        /// <summary>
        /// Number of decimal places to consider during comparison.
        /// </summary>
        public int DecimalsForComparison { get; set; }


        public V3Comparer(int decimals)
        {
            DecimalsForComparison = decimals;
        }

        /// <summary>
        /// Compares two vectors by their rounded X and then their rounded Y coordinates.
        /// </summary>
        public int Compare(Vector3D p1, Vector3D p2)
        {
            double p1X = Math.Round(p1.X, DecimalsForComparison);
            double p2X = Math.Round(p2.X, DecimalsForComparison);

            if (p1X > p2X)
                return 1;
            else if (p1X < p2X)
                return -1;
            else
            {
                double p1Y = Math.Round(p1.Y, DecimalsForComparison);
                double p2Y = Math.Round(p2.Y, DecimalsForComparison);

                if (p1Y > p2Y)
                    return 1;
                else if (p1Y < p2Y)
                    return -1;
                else
                    return 0;
            }
        }
    }
}
