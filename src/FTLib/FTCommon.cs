/*
 * Double-precision geometry values (point, interval, size and rectangle) with conversions to the
 * float and integer System.Drawing types, plus a 2-D affine matrix. Equality on the structs uses
 * absolute tolerances, 1e-8 per axis for points and 1e-6 for sizes and rectangles, and their hash
 * codes round to the matching number of decimals. PointD leaves the trigonometry of its rotations
 * to FTObject.RotateCoordinate, and RectangleD tests intersection and containment through
 * RectangleF, so those tests run at float precision. AffineTransform maps a point as x' = a·x +
 * c·y + tx and y' = b·x + d·y + ty.
 */
using System;
using System.Drawing;


namespace FTLib
{
    /// <summary>
    /// Offset, RotateAt and UnRotateAt change the point in place, so calling them on a copy, such
    /// as a value returned by a property, leaves the source unchanged.
    /// </summary>
    public struct PointD
    {
        public override string ToString()
        {
            return string.Format("({0};{1})", x, y);
        }
        private double x;
        private double y;

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }

        public float XF { get { return (float)x; } }
        public float YF { get { return (float)y; } }

        public PointF ToPointF()
        {
            return new PointF((float)x, (float)y);
        }

        public Point ToPoint()
        {
            // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
            return new Point((int)Math.Round(x, 0), (int)Math.Round(y, 0));
        }

        public PointD(PointF p)
        {
            this.x = p.X;
            this.y = p.Y;
        }

        public PointD(PointD p)
        {
            // Assigning to this copies both coordinates at once.
            this = p;
        }

        public PointD(double px, double py)
        {
            this.x = px;
            this.y = py;
        }

        public static PointD operator +(PointD pt, PointD p2)
        {
            return new PointD(pt.X + p2.X, pt.Y + p2.Y);
        }

        public static PointD operator -(PointD pt, PointD p2)
        {
            return new PointD(pt.X - p2.X, pt.Y - p2.Y);
        }

        public static PointD operator +(PointD pt, SizeD p2)
        {
            return new PointD(pt.X + p2.Width, pt.Y + p2.Height);
        }

        public static PointD operator -(PointD pt, SizeD p2)
        {
            return new PointD(pt.X - p2.Width, pt.Y - p2.Height);
        }

        static public bool operator ==(PointD p1, PointD p2)
        {
            // Equal when each axis differs by less than 1e-8; for example, (1, 2) and (1 + 5e-9,
            // 2) are equal.
            return Math.Abs(p1.X - p2.X) < 1e-8 && Math.Abs(p1.Y - p2.Y) < 1e-8;
        }

        static public bool operator !=(PointD p1, PointD p2)
        {
            return !(p1 == p2);
        }

        public override bool Equals(object obj)
        {
            // The exact type check makes a boxed PointF or any other type unequal, even if it has
            // the same coordinates.
            if (obj == null || GetType() != obj.GetType())
                return false;

            PointD p = (PointD)obj;
            return (this == p);
        } // Equals()

        public bool Equals(PointD other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            // Rounds to 8 decimals to match the 1e-8 scale that == uses.
            return (Math.Round(this.X, 8), Math.Round(this.Y, 8)).GetHashCode();
        }

        public void Offset(PointD p)
        {
            x += p.X;
            y += p.Y;
        }

        public void Offset(Point p)
        {
            x += p.X;
            y += p.Y;
        }

        public void Offset(double ox, double oy)
        {
            x += ox;
            y += oy;
        }

        public void Offset(SizeD p)
        {
            x += p.Width;
            y += p.Height;
        }

        public void Offset(Size p)
        {
            x += p.Width;
            y += p.Height;
        }

        /// <summary>
        /// Moves the point so that c becomes the origin, rotates it, and moves it back. The first
        /// argument of RotateCoordinate selects the result: 1 feeds x and 0 feeds y. Exceptions are
        /// swallowed.
        /// </summary>
        public void RotateAt(PointD c, double angle)
        {
            try
            {
                double xx = x - c.X;
                double yy = y - c.Y;
                x = FTObject.RotateCoordinate(1, angle, xx, yy) + c.X;
                y = FTObject.RotateCoordinate(0, angle, xx, yy) + c.Y;
            }
            catch { }
        }

        /// <summary>
        /// Scales the offset from c before rotating it, so scaling happens in the unrotated frame
        /// around c.
        /// </summary>
        public void RotateAt(PointD c, double angle, double scaleX, double scaleY)
        {
            try
            {
                double xx = (x - c.X) * scaleX;
                double yy = (y - c.Y) * scaleY;

                x = FTObject.RotateCoordinate(1, angle, xx, yy) + c.X;
                y = FTObject.RotateCoordinate(0, angle, xx, yy) + c.Y;
            }
            catch { }
        }

        /// <summary>
        /// Undoes RotateAt with the same arguments by applying the inverse steps in reverse order:
        /// it rotates by -angle and then divides by the scales. If either scale is zero (per
        /// FTCompare.IsZero), the point is left untouched, which avoids a division by zero.
        /// </summary>
        public void UnRotateAt(PointD c, double angle, double scaleX, double scaleY)
        {
            try
            {
                if(!FTCompare.IsZero(scaleX) && !FTCompare.IsZero(scaleY))
                {
                    double xx = x - c.X;
                    double yy = y - c.Y;

                    x = FTObject.RotateCoordinate(1, -angle, xx, yy) / scaleX + c.X;
                    y = FTObject.RotateCoordinate(0, -angle, xx, yy) / scaleY + c.Y;
                }
            }
            catch { }
        }

        /// <summary>
        /// Linear scan that returns a point at once when it lies within 1e-12 of this point.
        /// Otherwise it returns the closest point, and the strict &lt; keeps the earlier of two
        /// equally close points. An empty array gives (0,0); an exception, such as one from a null
        /// array, gives this point.
        /// </summary>
        public PointD GetNearestCoord(PointD[] points)
        {
            try
            {
                double min = Double.MaxValue;
                PointD pn = new PointD();

                foreach (PointD p in points)
                {
                    double dist = FTCompare.Distance(this, p);
                    if (dist < 1e-12)
                    {
                        return p;
                    }
                    else if (dist < min)
                    {
                        min = dist;
                        pn = p;
                    }
                }

                return pn;
            }
            catch { return this; }
        }

        /// <summary>
        /// Snaps each coordinate to the nearest thousandth, with halves rounded away from zero by
        /// adding ±0.5 before the int cast. Example: X = 1.23449 gives 1234.49 + 0.5 = 1234.99,
        /// which truncates to 1234; since |1.23449 − 1.234| &lt; 0.0005, X becomes 1.234.
        /// </summary>
        public PointD Round(int nb_deci)
        {
            PointD pt = new PointD();

            double round = X >= 0 ? 0.5 : -0.5;
            int ii = (int)(X * 1000 + round);
            if (Math.Abs(X - ii / 1000.0) < 0.0005)
                pt.x = ii / 1000.0;
            else
                pt.x = x;

            round = Y >= 0 ? 0.5 : -0.5;
            ii = (int)(Y * 1000 + round);
            if (Math.Abs(Y - ii / 1000.0) < 0.0005)
                pt.y = ii / 1000.0;
            else
                pt.y = y;

            return pt;
        }
    } // struct PointD

    /// <summary>
    /// A pair of bounds; nothing keeps Left below Right.
    /// </summary>
    public struct IntervalD
    {
        private double l;
        private double r;

        public double Left { get { return l; } set { l = value; } }
        public double Right { get { return r; } set { r = value; } }

        public override string ToString()
        {
            return string.Format("({0};{1})", l, r);
        }
        public IntervalD(double x1, double x2)
        {
            this.l = x1;
            this.r = x2;
        }
    }

    /// <summary>
    /// Equals allows 1e-6 per dimension, and GetHashCode rounds to 6 decimals to match.
    /// </summary>
    public struct SizeD
    {
        private double w;
        private double h;

        public override string ToString()
        {
            return string.Format("({0};{1})", w, h);
        }

        public double Width { get { return w; } set { w = value; } }
        public double Height { get { return h; } set { h = value; } }

        public float WidthF { get { return (float)w; } }
        public float HeightF { get { return (float)h; } }

        public SizeF ToSizeF()
        {
            return new SizeF((float)w, (float)h);
        }

        public Size ToSize()
        {
            // Banker's rounding again: a width of 0.5 becomes 0.
            return new Size((int)Math.Round(w, 0), (int)Math.Round(h, 0));
        }

        public SizeD(SizeF p)
        {
            this.w = p.Width;
            this.h = p.Height;
        }

        /// <summary>
        /// Takes the point's X as the width and its Y as the height.
        /// </summary>
        public SizeD(PointD p)
        {
            this.w = p.X;
            this.h = p.Y;
        }

        public SizeD(double pw, double ph)
        {
            this.w = pw;
            this.h = ph;
        }

        public static SizeD operator +(SizeD pt, SizeD p2)
        {
            return new SizeD(pt.Width + p2.Width, pt.Height + p2.Height);
        }

        public static SizeD operator -(SizeD pt, SizeD p2)
        {
            return new SizeD(pt.Width - p2.Width, pt.Height - p2.Height);
        }

        public override bool Equals(object other)
        {
            if (other is SizeD)
            {
                SizeD cmp = (SizeD)other;

                return Math.Abs(w - cmp.w) < 1e-6 && Math.Abs(h - cmp.h) < 1e-6;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (Math.Round(this.w, 6), Math.Round(this.h, 6)).GetHashCode();
        }
    }

    /// <summary>
    /// x and y are the top-left corner, also exposed as Left/Top, Location and read-only Origin.
    /// Width and height may be negative until CorrectSize is called.
    /// </summary>
    public struct RectangleD
    {
        private double x;
        private double y;
        private double w;
        private double h;

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }

        public float XF { get { return (float)x; } }
        public float YF { get { return (float)y; } }

        public double Left { get { return x; } set { x = value; } }
        public double Top { get { return y; } set { y = value; } }

        public PointD Location { get { return new PointD(x, y); } set { x = value.X; y = value.Y; } }

        public float LeftF { get { return (float)x; } }
        public float TopF { get { return (float)y; } }
        public PointD Origin { get { return new PointD(x, y); } }

        // taille ...
        public double Width { get { return w; } set { w = value; } }
        public double Height { get { return h; } set { h = value; } }

        public float WidthF { get { return (float)w; } }
        public float HeightF { get { return (float)h; } }

        public SizeD Extent { get { return new SizeD(w, h); } }

        public PointD Center
        {
            get { return new PointD(x + (w) / 2, y + (h) / 2); }
        }

        /// <summary>
        /// Turns negative extents into positive ones without moving the covered area. Example: (10,
        /// 10, -4, 6) becomes (6, 10, 4, 6).
        /// </summary>
        public void CorrectSize()
        {
            if (w < 0)
            {
                x = x + w;
                w = -w;
            }

            if (h < 0)
            {
                y = y + h;
                h = -h;
            }
        }

        public RectangleF ToRectangleF()
        {
            return new RectangleF((float)x, (float)y, (float)w, (float)h);
        }

        public Rectangle ToRectangle()
        {
            return new Rectangle((int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(w), (int)Math.Round(h));
        }

        /// <summary>
        /// Setting Right or Bottom moves the rectangle and keeps its size. Example: with w = 5,
        /// setting Right = 20 makes x = 15.
        /// </summary>
        public double Right
        {
            get { return x + w; }
            set { x = value - w; }
        }
        public double Bottom
        {
            get { return y + h; }
            set { y = value - h; }
        }

        public RectangleD(RectangleF p)
        {
            this.x = p.X;
            this.y = p.Y;
            this.w = p.Width;
            this.h = p.Height;
        }

        public RectangleD(PointD p, SizeD s)
        {
            this.x = p.X;
            this.y = p.Y;
            this.w = s.Width;
            this.h = s.Height;
        }

        /// <summary>
        /// The two corners may be given in any order; the result always has a non-negative size.
        /// </summary>
        public RectangleD(PointD p1, PointD p2)
        {
            x = Math.Min(p1.X, p2.X);
            y = Math.Min(p1.Y, p2.Y);
            w = Math.Abs(p2.X - p1.X);
            h = Math.Abs(p2.Y - p1.Y);
        }

        public RectangleD(double px, double py, double pw, double ph)
        {
            this.x = px;
            this.y = py;
            this.w = pw;
            this.h = ph;
        }

        /// <summary>
        /// Scales position and size together, as a scaling about the origin does.
        /// </summary>
        public static RectangleD operator *(RectangleD r, double s)
        {
            return new RectangleD(r.X * s, r.Y * s, r.Width * s, r.Height * s);
        }

        public override bool Equals(object obj)
        {
            if (obj is RectangleD)
            {
                RectangleD cmp = (RectangleD)obj; ;

                // Each of the four components may differ by up to 1e-6.
                return Math.Abs(x - cmp.x) < 1e-6 && Math.Abs(y - cmp.y) < 1e-6 && Math.Abs(w - cmp.w) < 1e-6 && Math.Abs(h - cmp.h) < 1e-6;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (Math.Round(this.x, 6), Math.Round(this.y, 6), Math.Round(this.w, 6), Math.Round(this.h, 6)).GetHashCode();
        }

        /// <summary>
        /// Works through RectangleF at float precision, where rectangles that only share an edge do
        /// not intersect.
        /// </summary>
        public bool IntersectsWith(RectangleD r)
        {
            RectangleF my = ToRectangleF();
            return my.IntersectsWith(r.ToRectangleF());
        }

        public bool IntersectsWith(RectangleF r)
        {
            RectangleF my = ToRectangleF();
            return my.IntersectsWith(r);
        }

        /// <summary>
        /// RectangleF.Contains counts the left and top edges as inside and the right and bottom
        /// edges as outside.
        /// </summary>
        public bool Contains(PointD p)
        {
            RectangleF my = ToRectangleF();
            return my.Contains(p.ToPointF());
        }

        public double IntersectsWith(Line l)
        {
            return IntersectsWith(new LineSegmentD(l));
        }

        /// <summary>
        /// Returns how much of an axis-aligned segment runs through the rectangle, or 0 for
        /// diagonal or missing segments. The segment's fixed coordinate must lie strictly inside
        /// the rectangle, and a zero-length segment strictly inside counts as 1. Example: Y = 0,
        /// Height = 10 and a vertical segment from y = 5 to y = 15 fails the first three range
        /// tests and returns 10 − 5 = 5.
        /// </summary>
        public double IntersectsWith(LineSegmentD l)
        {
            if (FTCompare.IsEqual(l.p1.X, l.p2.X))
            {
                if (FTCompare.IsEqual(l.p1.Y, l.p2.Y)
                  && l.p1.X > X && l.p1.X < X + Width
                  && l.p1.Y > Y && l.p1.Y < Y + Height)
                    return 1;

                if (l.p1.X > X && l.p1.X < X + Width)
                {
                    double min = Math.Min(l.p1.Y, l.p2.Y);
                    double max = Math.Max(l.p1.Y, l.p2.Y);

                    if (max <= Y || min >= Y + Height)
                        return 0;

                    if (min <= Y && max >= Y + Height)
                        return Height;

                    // The segment crosses only the top edge.
                    if (min <= Y && max >= Y)
                        return max - Y;

                    // The segment crosses only the bottom edge.
                    if (min <= Y + Height && max >= Y + Height)
                        return Y + Height - min;

                    // The segment lies wholly between the top and bottom edges.
                    return max - min;
                }
            }
            else
            {
                // The X values differ here, so the segment is horizontal only if its Y values are
                // equal.
                if (!FTCompare.IsEqual(l.p1.Y, l.p2.Y))
                    return 0;

                if (l.p1.Y > Y && l.p1.Y < Y + Height)
                {
                    double min = Math.Min(l.p1.X, l.p2.X);
                    double max = Math.Max(l.p1.X, l.p2.X);

                    if (max <= X || min >= X + Width)
                        return 0;

                    if (min <= X && max >= X + Width)
                        return Width;

                    if (min <= X && max >= X)
                        return max - X;

                    if (min <= X + Width && max >= X + Width)
                        return X + Width - min;

                    return max - min;
                }
            }
            return 0;
        }

        /// <summary>
        /// Grows the rectangle to the bounding box of both rectangles; both are expected to have
        /// non-negative sizes (see CorrectSize). Example: (0,0,2,2) combined with (1,1,3,3) gives
        /// (0,0,4,4).
        /// </summary>
        public void Combine(RectangleD r)
        {
            // The old right and bottom edges are saved first because x and y change before the new
            // width and height are computed.
            double right = x + w;
            double bottom = y + h;

            x = Math.Min(x, r.x);
            y = Math.Min(y, r.y);
            w = Math.Max(right, r.x + r.w) - x;
            h = Math.Max(bottom, r.y + r.h) - y;
        }

        /// <summary>
        /// Moves every edge outward by the given amount, or inward when it is negative. Example:
        /// (0,0,10,10).Inflate(1,2) gives (-1,-2,12,14).
        /// </summary>
        public void Inflate(double xw, double yw)
        {
            x -= xw;
            y -= yw;
            w += 2 * xw;
            h += 2 * yw;
        }

        public void Inflate(SizeD p)
        {
            x -= p.Width;
            y -= p.Height;
            w += 2 * p.Width;
            h += 2 * p.Height;
        }

        public void Offset(PointD p)
        {
            x += p.X;
            y += p.Y;
        }

        public void Offset(Point p)
        {
            x += p.X;
            y += p.Y;
        }

        public void Offset(double xw, double yw)
        {
            x += xw;
            y += yw;
        }

        public override string ToString()
        {
            return string.Format("x={0:G}, y={1:G}, w={2:G}, h={3:G}", x, y, w, h);
        }
    } // struct RectangleD

    /// <summary>
    /// Stores the matrix [a c tx; b d ty]; a default instance is the identity.
    /// </summary>
    public class AffineTransform
    {
        private double a;
        private double b;
        private double c;
        private double d;
        private double tx;
        private double ty;

        public AffineTransform()
        {
            a = 1.0;
            b = 0.0;
            c = 0.0;
            d = 1.0;
            tx = 0.0;
            ty = 0.0;
        }

        public AffineTransform(double parama, double paramb, double paramc, double paramd, double paramtx, double paramty)
        {
            a = parama;
            b = paramb;
            c = paramc;
            d = paramd;
            tx = paramtx;
            ty = paramty;
        }

        /// <summary>
        /// Every field is a double, so a memberwise copy is fully independent.
        /// </summary>
        public AffineTransform Clone()
        {
            return (AffineTransform)MemberwiseClone();
        }

        /// <summary>
        /// The offset passes through the linear part, so it applies in the input frame. After
        /// Scale(2,2), Translate(1,0) raises tx by 2. TranslateSelf adds the offset directly in the
        /// output frame.
        /// </summary>
        public void Translate(double offsetX, double offsetY)
        {
            tx += a * offsetX + c * offsetY;
            ty += b * offsetX + d * offsetY;
        }

        public void TranslateSelf(double offsetX, double offsetY)
        {
            tx += offsetX;
            ty += offsetY;
        }

        /// <summary>
        /// The angle is in degrees. The rotation is applied to input points before the existing
        /// matrix, and tx and ty are not changed.
        /// </summary>
        public void Rotate(double angle)
        {
            double radAngle = angle / 180 * Math.PI;
            double ss = Math.Sin(radAngle);
            double cc = Math.Cos(radAngle);

            double tmpa = a;
            double tmpb = b;
            double tmpc = c;
            double tmpd = d;

            a = tmpa * cc + tmpc * ss;
            b = tmpb * cc + tmpd * ss;
            c = -tmpa * ss + tmpc * cc;
            d = -tmpb * ss + tmpd * cc;
        }

        /// <summary>
        /// Rotates the output about the origin, translation included. Example: the identity with tx
        /// = 1 and ty = 0 becomes tx ≈ 0 and ty = 1 after Rotate2(90).
        /// </summary>
        public void Rotate2(double angle)
        {
            double radAngle = angle / 180 * Math.PI;
            double ss = Math.Sin(radAngle);
            double cc = Math.Cos(radAngle);

            double tmpa = a;
            double tmpb = b;
            double tmpc = c;
            double tmpd = d;
            double tmptx = tx;
            double tmpty = ty;

            a = tmpa * cc - tmpb * ss;
            b = tmpa * ss + tmpb * cc;
            c = tmpc * cc - tmpd * ss;
            d = tmpc * ss + tmpd * cc;
            tx = tmptx * cc - tmpty * ss;
            ty = tmptx * ss + tmpty * cc;
        }

        /// <summary>
        /// Scales the input axes before the existing matrix; the translation is untouched.
        /// </summary>
        public void Scale(double scaleX, double scaleY)
        {
            this.a *= scaleX;
            this.b *= scaleX;
            this.c *= scaleY;
            this.d *= scaleY;
        }

        /// <summary>
        /// Scales the output axes, translation included, so the whole mapped result is stretched
        /// about the origin.
        /// </summary>
        public void Scale2(double scaleX, double scaleY)
        {
            this.a *= scaleX;
            this.b *= scaleY;
            this.c *= scaleX;
            this.d *= scaleY;
            this.tx *= scaleX;
            this.ty *= scaleY;
        }

        /// <summary>
        /// Overwrites each array element with its transformed point.
        /// </summary>
        public void TransformPoints(PointD[] _points)
        {
            for (int i = 0; i < _points.Length; i++)
            {
                double x = _points[i].X;
                double y = _points[i].Y;
                _points[i] = new PointD(a * x + c * y + tx, b * x + d * y + ty);
            }
        }

        public PointD TransformPoint(PointD pt)
        {
            double x = pt.X;
            double y = pt.Y;
            return new PointD(a * x + c * y + tx, b * x + d * y + ty);
        }
    } // class AffineTransform
}
