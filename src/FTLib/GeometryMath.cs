/*
 * Finds the real and complex roots of a real polynomial, intersects lines and segments with each
 * other, with circles and with axis-aligned ellipses, does simple angle arithmetic in degrees, and
 * builds outline point sets for slanted, bevelled and elliptical shapes. SolvePolynomialRoots is
 * the public entry to the root finder. lapr1 runs Muller's method: it evaluates with
 * InvokePolynom, takes each step from btsolve, and deflates the polynomial in place after every
 * root. The cached machine epsilon and its square and root set the tolerances for that search. The
 * shape builders fill point arrays and rotate them about the parent rectangle's center through
 * FTObject.RotatePoints.
 */
using System;
using System.Linq;

namespace FTLib
{
    public class GeometryMath
    {
        /// <summary>
        /// Cached result of macheps; holds 0 until the first call computes it.
        /// </summary>
        private static double machineEpsilon;
        /// <summary>
        /// Field initializers run in textual order, so this flag must be declared before the two
        /// fields below. If it came after them, it would still read false when they call macheps,
        /// and both would be built from an epsilon of 0.
        /// </summary>
        private static bool machineEpsilonPending = true;
        /// <summary>
        /// Used by lapr1 as its threshold for "zero": a coefficient or polynomial value with
        /// magnitude below eps squared counts as zero.
        /// </summary>
        private static double machineEpsilonSquared = macheps() * macheps();
        /// <summary>
        /// Used by lapr1 to decide whether a root is complex: it is complex when its imaginary part
        /// exceeds sqrt(eps) times its real part.
        /// </summary>
        private static double machineEpsilonRoot = sqrt(macheps());

        /// <summary>
        /// Computes the spacing of doubles at 1.0 once, then returns the cached value on every
        /// later call.
        /// </summary>
        private static double macheps()
        {
            if (machineEpsilonPending)
            {
                machineEpsilon = 1.0;
                // Halves the value until adding it to 1.0 no longer changes 1.0. The last value
                // that still mattered is twice the one that ends the loop, so it is doubled back;
                // with IEEE 754 doubles this gives 2^-52.
                while (1.0 + machineEpsilon > 1.0)
                {
                    machineEpsilon *= 0.5;
                }
                machineEpsilon *= 2.0;
                machineEpsilonPending = false;
            }
            return machineEpsilon;
        }

        private static double sqrt(double x)
        {
            return Math.Sqrt(x);
        }

        /// <summary>
        /// Sum of the absolute real and imaginary parts, used in place of the complex modulus; it
        /// is never smaller than the modulus and is cheaper to compute.
        /// </summary>
        private static double abssum(double a, double b)
        {
            return abs(a) + abs(b);
        }

        private static double abs(double x)
        {
            return Math.Abs(x);
        }

        private static double min(double x, double y)
        {
            return Math.Min(x, y);
        }

        private static double max(double x, double y)
        {
            return Math.Max(x, y);
        }

        private static double power(double a, double b)
        {
            return Math.Pow(a, b);
        }

        /// <summary>
        /// Horner evaluation at the complex point xre + i*xim of the polynomial with leading
        /// coefficient zren and lower coefficients zre[n-1] down to zre[iu]. zre[iu] is the
        /// constant term, so a deflated polynomial is evaluated by raising iu. The value is
        /// returned in fre + i*fim.
        /// </summary>
        private static void InvokePolynom(int n, int iu, double[] zre, double zren, double xre, double xim, ref double fre, ref double fim)
        {
            fre = zren;
            fim = 0.0;
            // A real argument takes the cheaper loop, and fim stays 0.
            if (xim == 0.0)
            {
                for (int i = n; i-- > iu; )
                {
                    fre = fre * xre + zre[i];
                }
            }
            else
            {
                for (int i = n; i-- > iu; )
                {
                    double tmp = fre;
                    fre = fre * xre - fim * xim + zre[i];
                    fim = tmp * xim + xre * fim;
                }
            }
        }
        /// <summary>
        /// Returns in t the root of the complex quadratic a*h^2 + b*h + c = 0, using the form h =
        /// 2c / (-b ± sqrt(b^2 - 4ac)). The sign is chosen so the denominator has the larger
        /// modulus, which avoids cancellation. tr and ti first hold a*c as scratch.
        /// </summary>
        private static void btsolve(double ar, double ai, double br, double bi, double cr, double ci, ref double tr, ref double ti)
        {
            double sr, si, tmp;
            double g, h;
            sr = br * br - bi * bi;
            si = 2.0 * br * bi;
            tr = ar * cr - ai * ci;
            ti = ar * ci + ai * cr;
            // (sr, si) now holds the discriminant b^2 - 4ac.
            sr -= 4.0 * tr;
            si -= 4.0 * ti;
            g = sqrt(sr * sr + si * si);
            tmp = g + sr;
            // Principal complex square root from the modulus g: the real part is sqrt((g + Re)/2)
            // and the imaginary part is sqrt((g - Re)/2). Each is clamped to 0 when rounding makes
            // its argument non-positive.
            if (tmp > 0.0)
            {
                tmp = sqrt(tmp * 0.5);
            }
            else
            {
                tmp = 0.0;
            }
            h = g - sr;
            if (h > 0.0)
            {
                h = sqrt(h * 0.5);
            }
            else
            {
                h = 0.0;
            }
            // The imaginary part of the root takes the sign of the discriminant's imaginary part.
            if (si < 0.0)
            {
                h = -h;
            }
            // g is Re(root * conj(b)). When it is positive, the root and b point the same way, so
            // the root is negated; sqrt - b then adds magnitudes instead of cancelling.
            g = tmp * br + h * bi;
            if (g > 0.0)
            {
                tmp = -tmp;
                h = -h;
            }
            sr = tmp - br;
            si = h - bi;
            g = sr * sr + si * si;
            // A zero denominator yields a zero step rather than a division by zero.
            if (g == 0.0)
            {
                tr = 0.0;
                ti = 0.0;
            }
            else
            {
                tr = 2.0 * (cr * sr + ci * si) / g;
                ti = 2.0 * (ci * sr - cr * si) / g;
            }
        }
        /// <summary>
        /// Muller root search. a[0..n] holds the coefficients, with a[0] the constant term and a[n]
        /// the leading one; zreal and zimag need at least n slots. Found roots fill slots 0..ind-1,
        /// and slots ind..n-1 hold the lower coefficients of the deflated polynomial, whose leading
        /// coefficient stays t. Returns 0 on success, 1 on invalid input or a zero leading
        /// coefficient, and 2 when a root needs more than ITERMAX iterations.
        /// </summary>
        private static int lapr1(int n, double[] a, int scaleit, ref double[] zreal,
         ref double[] zimag, double START,
        int ITERMAX)
        {
            double eps = macheps();
            double zero = machineEpsilonSquared;
            double sqreps = machineEpsilonRoot;
            double s, t, xi, e;
            int nz;
            double start;
            double x0r, x0i, x1r, x1i, x2r, x2i;
            double h1r, h1i, h2r, h2i;
            double f0r, f0i, f1r, f1i, f2r, f2i;
            double fd1r, fd1i, fd2r, fd2i;
            double tr, ti, sr, si, den;
            double qar, qai, qbr, qbi;
            double sum, prod;
            // check validity
            if (zreal == null || zimag == null || a == null)
            {
                return 1;
            }
            for (int i = 0; i < n; i++)
            {
                zreal[i] = a[i];
                zimag[i] = 0.0;
            }
            // A zero leading coefficient would make the degree wrong and t a divisor of zero, so
            // it is rejected.
            if (n <= 0 || Math.Abs(a[n]) <= 0.0)
            {
                return 1;
            }
            s = 0.0;
            // The scaling path makes the polynomial monic up to sign and substitutes x = s*y,
            // where s bounds the roots. For example, with x^2 - 4 (a = [-4, 0, 1]), e = 4^(1/2) =
            // 2, so s = 2, and zreal[0] becomes -4/2^2 = -1, giving y^2 - 1. Its roots ±1 are
            // multiplied by s into ±2 when stored.
            if (scaleit != 0)
            {
                xi = Math.Abs(a[n]);
                for (int i = 0; i < n; i++)
                {
                    if (zreal[i] != 0.0)
                    {
                        zreal[i] /= xi;
                        // This is the n-i-th root of the ratio to the leading coefficient; s ends
                        // as the largest of these. Zero coefficients are skipped, so an all-zero
                        // lower part leaves s at 0 and no rescaling.
                        e = power(Math.Abs(zreal[i]), 1.0 / (n - i));
                        s = max(s, e);
                    }
                }
                t = a[n] / xi;
                if (s != 1.0 && s != 0.0)
                {
                    xi = 1.0;
                    for (int i = n - 1; i >= 0; i--)
                    {
                        xi *= s;
                        zreal[i] /= xi;
                    }
                }
            }
            else
            {
                // Without scaling, s = 1 leaves stored roots unchanged, and t keeps the raw
                // leading coefficient.
                s = 1.0;
                t = a[n];
            }
            // Start zero finding
            int ind = 0;
            // ind counts the roots found so far, and the constant term of the current polynomial
            // is zreal[ind].
            do
            {
                // restart check
                while (Math.Abs(zreal[ind]) < zero)
                {
                    // A vanishing constant term means x = 0 is a root, so it is stored directly
                    // and the degree drops by one.
                    zreal[ind] = zimag[ind] = 0.0;
                    ind++;
                    if (ind == n - 1)
                    {
                        break;
                    }
                }
                // The remaining polynomial is linear, t*x + zreal[n-1], so its root -zreal[n-1]/t
                // (times s) is written directly. For example, after deflating x^2 - 3x + 2 by the
                // root 1, zreal[1] is -2 and t is 1, which gives the root 2.
                if (ind >= n - 1)
                {
                    zreal[n - 1] *= -s / t;
                    zimag[n - 1] = 0.0;
                    return 0;
                }
                // The three starting points are -start, start and 0. With scaling, start is 1/128
                // of the largest remaining coefficient; otherwise the caller's START is used.
                if (scaleit != 0)
                {
                    start = 0.0;
                    for (int i = n - 1; i >= ind; i--)
                    {
                        start = max(start, Math.Abs(zreal[i]));
                    }
                    start /= 128.0;
                }
                else
                {
                    start = START;
                }
                nz = 0;
                x0r = -start;
                x0i = 0.0;
                x1r = start;
                x1i = 0.0;
                x2r = 0.0;
                x2i = 0.0;
                h1r = x1r - x0r;
                h1i = 0.0;
                h2r = x2r - x1r;
                h2i = 0.0;
                f0r = t;
                f0i = 0.0;
                f1r = f0r;
                f1i = 0.0;
                // Evaluates the real starting values f0 = p(-start) and f1 = p(start) together by
                // Horner. f2 = p(0) is simply the constant term.
                for (int i = n; i > ind; )
                {
                    f0r = f0r * x0r + zreal[--i];
                    f1r = f1r * x1r + zreal[i];
                }
                f2r = zreal[ind];
                f2i = 0.0;
                fd1r = (f1r - f0r) / h1r;
                fd1i = 0.0;
                // loop
                do
                {
                    // f0 is only set from the start, so this test only catches a starting point
                    // that is already a root. That point is accepted as x2 without iterating.
                    if (abssum(f0r, f0i) < zero || abssum(f1r, f1i) < zero)
                    {
                        if (abssum(f0r, f0i) < zero)
                        {
                            x1r = x0r;
                            x1i = x0i;
                            f1r = f0r;
                            f1i = f0i;
                        }
                        x2r = x1r;
                        x2i = x1i;
                        f2r = f1r;
                        f2i = f1i;
                        break;
                    }
                    // fd2 is the complex divided difference (f2 - f1)/h2. qa is the second divided
                    // difference, and qb is the slope of the interpolating parabola at x2. The
                    // next step h2 is the root of qa*h^2 + qb*h + f2 nearest zero.
                    den = h2r * h2r + h2i * h2i;
                    tr = f2r - f1r;
                    ti = f2i - f1i;
                    fd2r = (tr * h2r + ti * h2i) / den;
                    fd2i = (ti * h2r - tr * h2i) / den;
                    tr = fd2r - fd1r;
                    ti = fd2i - fd1i;
                    sr = h1r + h2r;
                    si = h1i + h2i;
                    den = sr * sr + si * si;
                    qar = (tr * sr + ti * si) / den;
                    qai = (ti * sr - tr * si) / den;
                    qbr = h2r * qar - h2i * qai + fd2r;
                    qbi = h2r * qai + h2i * qar + fd2i;
                    h1r = h2r;
                    h1i = h2i;
                    // When the parabola degenerates to all-zero coefficients, a fixed step of 0.5
                    // moves the search off the flat spot.
                    if (qar != 0.0 || qai != 0.0 || qbr != 0.0 || qbi != 0.0)
                    {
                        btsolve(qar, qai, qbr, qbi, f2r, f2i, ref h2r, ref h2i);
                    }
                    else
                    {
                        h2r = 0.5;
                        h2i = 0.0;
                    }
                    // The points shift one place: x2 becomes x1, and the new x2 is x2 + h2.
                    x1r = x2r;
                    x1i = x2i;
                    x2r += h2r;
                    x2i += h2i;
                    f1r = f2r;
                    f1i = f2i;
                    fd1r = fd2r;
                    fd1i = fd2i;
                    InvokePolynom(n, ind, zreal, t, x2r, x2i, ref f2r, ref f2i);
                    // halve the step while the value grows
                    for (int i = 0; abssum(f2r, f2i) > n * abssum(f1r, f1i); )
                    {
                        // Each halving moves x2 back by half the current step, with at most 11
                        // halvings per iteration. After that the grown value is accepted and the
                        // iteration continues.
                        if (i > 10)
                        {
                            break;
                        }
                        i++;
                        h2r *= 0.5;
                        h2i *= 0.5;
                        x2r -= h2r;
                        x2i -= h2i;
                        InvokePolynom(n, ind, zreal, t, x2r, x2i, ref f2r, ref f2i);
                    }
                    nz++;
                    // The count covers only the current root, since nz is reset before each
                    // search.
                    if (nz > ITERMAX)
                    {
                        return 2;
                    }
                }
                while (abssum(f2r, f2i) > zero && abssum(h2r, h2i) > eps * abssum(x2r, x2i));
                // The iteration stops when |f2| falls below eps^2 or the step falls below eps
                // relative to |x2|. The previous point is kept if its value was smaller.
                if (abssum(f1r, f1i) < abssum(f2r, f2i))
                {
                    x2r = x1r;
                    x2i = x1i;
                }
                // check for lin factor
                if (Math.Abs(x2i) > sqreps * Math.Abs(x2r))
                {
                    // A complex root and its conjugate are divided out together through the real
                    // quadratic x^2 - sum*x - prod, where sum = 2*Re and prod = -|x|^2. This uses
                    // the synthetic-division recurrence b_i = a_i + sum*b_{i+1} + prod*b_{i+2},
                    // running from the top down to ind+2.
                    sum = x2r + x2r;
                    prod = -x2r * x2r - x2i * x2i;
                    zreal[n - 1] += sum * t;
                    zreal[n - 2] += sum * zreal[n - 1] + prod * t;
                    for (int i = n - 3; i > ind + 1; i--)
                    {
                        zreal[i] += sum * zreal[i + 1] + prod * zreal[i + 2];
                    }
                    x2r *= s;
                    x2i *= s;
                    // The conjugate pair fills slots ind and ind+1, scaled back by s, and two
                    // coefficient slots are consumed.
                    zreal[ind + 1] = x2r;
                    zimag[ind + 1] = x2i;
                    zreal[ind] = x2r;
                    zimag[ind] = -x2i;
                    ind += 2;
                }
                else
                {
                    // A real root divides out the linear factor (x - x2) by synthetic division;
                    // any small imaginary part is dropped.
                    zreal[n - 1] += t * x2r;
                    for (int i = n - 2; i > ind; i--)
                    {
                        zreal[i] += zreal[i + 1] * x2r;
                    }
                    zreal[ind] = x2r * s;
                    zimag[ind] = 0.0;
                    ind++;
                }
            } while (ind < n); // loop to restart
            return 0;
        }
        /// <summary>
        /// Finds all n roots of a[0] + a[1]x + ... + a[n]x^n into zreal/zimag, without scaling,
        /// starting from ±0.125 and allowing 500 iterations per root. The return codes are those of
        /// lapr1.
        /// </summary>
        public static int SolvePolynomialRoots(int n, double[] a,
         ref double[] zreal, ref double[] zimag)
        {
            return lapr1(n, a, 0, ref zreal, ref zimag, 0.125, 500);
        }


        /// <summary>
        /// Converts both Line values to segments and intersects the infinite lines through their
        /// endpoints.
        /// </summary>
        public static PointD IntersectLines(Line l1, Line l2)
        {
            return IntersectLines(new LineSegmentD(l1), new LineSegmentD(l2));
        }
        /// <summary>
        /// Works on the infinite lines through each segment's endpoints, using slope-intercept form
        /// y = kx + b; the result is not checked to lie on either segment. For example, (0,0)-(2,2)
        /// gives k = 1, b = 0, and (0,2)-(2,0) gives k1 = -1, b1 = 2, so x = 2/2 = 1 and the result
        /// is (1, 1).
        /// </summary>
        public static PointD IntersectLines(LineSegmentD l1, LineSegmentD l2)
        {
            PointD pi;
            try
            {
                // Vertical lines have no slope. When both are vertical, no single intersection
                // exists and a parameterless PointD is returned.
                if (FTCompare.IsEqual(l1.p2.X, l1.p1.X))
                {
                    if (FTCompare.IsEqual(l2.p2.X, l2.p1.X))
                    {
                        pi = new PointD();
                    }
                    else
                    {
                        double x, b, k;
                        x = l1.p2.X;
                        k = (l2.p2.Y - l2.p1.Y) / (l2.p2.X - l2.p1.X);
                        b = l2.p1.Y - l2.p1.X * k;
                        pi = new PointD(x, x * k + b);
                    }
                }
                else if (FTCompare.IsEqual(l2.p2.X, l2.p1.X))
                {
                    // Only the second line is vertical, so x is fixed at its X and y comes from
                    // the first line's equation.
                    double x, b, k;

                    x = l2.p2.X;
                    k = (l1.p2.Y - l1.p1.Y) / (l1.p2.X - l1.p1.X);
                    b = l1.p1.Y - l1.p1.X * k;
                    pi = new PointD(x, x * k + b);
                }
                else
                {
                    double x, b, k, b1, k1;
                    k = (l1.p2.Y - l1.p1.Y) / (l1.p2.X - l1.p1.X);
                    k1 = (l2.p2.Y - l2.p1.Y) / (l2.p2.X - l2.p1.X);

                    b = l1.p1.Y - l1.p1.X * k;
                    b1 = l2.p1.Y - l2.p1.X * k1;
                    // Slopes this close are treated as parallel, and the same parameterless PointD
                    // as for two vertical lines is returned.
                    if (Math.Abs(k - k1) < 1e-16)
                    {
                        pi = new PointD();
                    }
                    else
                    {
                        x = (b1 - b) / (k - k1);
                        pi = new PointD(x, x * k + b);
                    }
                }
            }
            catch
            {
                pi = new PointD();
            }
            return pi;
        }

        /// <summary>
        /// Returns how many points of the segment lie on the circle: 0, 1 or 2. With one hit, pi1
        /// and pi2 hold the same point.
        /// </summary>
        public static int IntersectLineCircle(LineSegmentD line, PointD center, double radius, out PointD pi1, out PointD pi2)
        {
            pi1 = new PointD();
            pi2 = new PointD();
            double a, b;
            double A, B, C, D;
            try
            {
                a = center.X;
                b = center.Y;
                // The line is written as A*x + B*y = C through both endpoints. D is that equation
                // shifted to the circle's center, so the center's distance to the line is
                // |D|/sqrt(A^2+B^2).
                A = line.p1.Y - line.p2.Y;
                B = line.p2.X - line.p1.X;
                C = line.p2.X * line.p1.Y - line.p1.X * line.p2.Y;
                D = C - A * a - B * b;
                // d is non-negative exactly when that distance is at most the radius. For example,
                // segment (-2,0)-(2,0) with unit circle at the origin gives A = 0, B = 4, D = 0, d
                // = 16, and the points x = ±16/16 = ±1.
                double d = radius * radius * (A * A + B * B) - D * D;
                // The line misses the circle.
                if (d < 0)
                {
                    return 0;
                }
                else if (d < 1e-8)
                {
                    // Below 1e-8 the line is treated as tangent, and the touching point is the
                    // foot of the perpendicular from the center. The threshold is absolute, so it
                    // scales with the coordinates' units.
                    double px, py;
                    px = a + A * D / (A * A + B * B);
                    py = b + B * D / (A * A + B * B);
                    pi2 = pi1 = new PointD(px, py);
                    if (!line.Contains(pi1, 0.001))
                    {
                        return 0;

                    }

                    return 1;
                }
                else
                {
                    double d1 = Math.Sqrt(d);
                    double x1, x2, y1, y2;
                    x1 = a + (A * D + B * d1) / (A * A + B * B);
                    y1 = b + (B * D - A * d1) / (A * A + B * B);
                    pi1 = new PointD(x1, y1);
                    x2 = a + (A * D - B * d1) / (A * A + B * B);
                    y2 = b + (B * D + A * d1) / (A * A + B * B);
                    pi2 = new PointD(x2, y2);
                    // Each point from the infinite line is kept only if the segment contains it
                    // within 0.001. A lone survivor is copied into both out parameters.
                    if (!line.Contains(pi1, 0.001))
                    {
                        if (!line.Contains(pi2, 0.001))
                        {
                            return 0;
                        }
                        pi1 = pi2;
                        return 1;
                    }

                    if (!line.Contains(pi2, 0.001))
                    {
                        pi2 = pi1;
                        return 1;
                    }
                    return 2;
                }
            }
            catch { }
            return 0;
        }
        /// <summary>
        /// Intersects the segment with an axis-aligned ellipse of semi-axes rx and ry about center,
        /// and returns the count found, 0 to 2. Unlike the circle case, a tangent in range returns
        /// 2 with equal points.
        /// </summary>
        public static int IntersectLineEllipse(LineSegmentD line, PointD center, double rx, double ry, out PointD pi1, out PointD pi2)
        {
            pi1 = new PointD();
            pi2 = new PointD();
            bool b1, b2;
            b1 = false; b2 = false;
            try
            {
                // Substitutes P = p1 + t*(p2 - p1) into (x/rx)^2 + (y/ry)^2 = 1, giving A*t^2 +
                // 2B*t + (C - 1) = 0. D is the quarter discriminant.
                double sl1 = rx * rx, sl2 = ry * ry;
                double half_dist_x = line.p2.X - line.p1.X;
                double half_dist_y = line.p2.Y - line.p1.Y;
                double x = line.p1.X - center.X;
                double y = line.p1.Y - center.Y;
                double A = (half_dist_x * half_dist_x) / sl1 + (half_dist_y * half_dist_y) / sl2;
                double B = (half_dist_x * x) / sl1 + (half_dist_y * y) / sl2;
                double C = (x * x) / sl1 + (y * y) / sl2;
                double D = B * B - A * (C - 1);
                if (D >= 0.0)
                {
                    double t1 = (-B - Math.Sqrt(D)) / A;
                    double t2 = (-B + Math.Sqrt(D)) / A;
                    // Only parameters in [0, 1] lie on the segment. For a zero-length segment A is
                    // 0, and t becomes infinite or NaN and is rejected here. For example,
                    // (-4,0)-(4,0) with rx = 2, ry = 1 gives A = 16, B = -8, C = 4, D = 16, t =
                    // 0.25 and 0.75, and the points (-2, 0) and (2, 0).
                    if ((0 <= t1) && (t1 <= 1) && !double.IsNaN(t1))
                    {
                        double a1 = line.p1.X + half_dist_x * t1,
                               a2 = line.p1.Y + half_dist_y * t1;
                        pi1 = new PointD(a1, a2);
                        b1 = (line.Contains(pi1, 0.001));
                    }
                    if ((0 <= t2) && (t2 <= 1) && !double.IsNaN(t2))
                    {
                        double a1 = line.p1.X + half_dist_x * t2,
                               a2 = line.p1.Y + half_dist_y * t2;

                        pi2 = new PointD(a1, a2);
                        b2 = line.Contains(pi2, 0.001);
                    }
                    // When only one side succeeded, its point is copied into the other out
                    // parameter.
                    if (b1 && b2) return 2;
                    else if (b1 && !b2) { pi2 = pi1; return 1; }
                    else if (!b1 && b2) { pi1 = pi2; return 1; }
                }
            }
            catch { }
            return 0;

        }

        /// <summary>
        /// Returns the direction of la minus the direction of lb, in degrees, without normalizing,
        /// so the result lies in (-360, 360). For example, la along +X and lb along +Y give 0 - 90
        /// = -90.
        /// </summary>
        public static double AngleBetweenSegments(LineSegmentD la, LineSegmentD lb)
        {
            double k, k1, angle;
            try
            {
                k = Math.Atan2(la.p2.Y - la.p1.Y, la.p2.X - la.p1.X);
                k1 = Math.Atan2(lb.p2.Y - lb.p1.Y, lb.p2.X - lb.p1.X);
                angle = (k - k1) * 180 / Math.PI;
            }
            catch
            {
                return 0;
            }
            return angle;
        }

        /// <summary>
        /// Returns 1 to 4 for angles strictly inside a quadrant, and 0 for angles on an axis (0,
        /// 90, 180, 270, 360).
        /// </summary>
        public static int GetQuadrant(double angle)
        {
            // The angle is brought into [0, 360]. 360 itself stays 360 and so returns 0. For
            // example, -30 becomes 330, which is quadrant 4.
            while (angle < 0)
            {
                angle += 360;
            }
            while (angle > 360)
            {
                angle -= 360;
            }
            if (angle > 0 && angle < 90)
            {
                return 1;
            }
            else if (angle > 90 && angle < 180)
            {
                return 2;
            }
            else if (angle > 180 && angle < 270)
            {
                return 3;
            }
            else if (angle > 270 && angle < 360)
            {
                return 4;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Counterclockwise sweep from first to end in degrees, normalized into [0, 360]. For
        /// example, first 350 and end 10 give 10 + 10 = 20. Equal angles give 360, not 0.
        /// </summary>
        public static double AngleDifference(double first, double end)
        {
            double angle;
            if (end > first)
            {
                angle = end - first;
            }
            else
            {
                angle = (360 - first) + end;
            }
            while (angle < 0)
            {
                angle += 360;
            }
            while (angle > 360)
            {
                angle -= 360;
            }
            return angle;
        }

        /// <summary>
        /// Maps an angle on a circle to the direction of the same point after stretching by width
        /// and height, via tan' = tan * height/width. For example, 45 with width 2 and height 1
        /// gives atan(0.5), about 26.57. When width is zero per FTCompare.IsZero, the angle is
        /// returned unchanged.
        /// </summary>
        public static double AngleFromRatio(double angle, double width, double height)
        {

            try
            {
                if (!FTCompare.IsZero(width))
                {
                    while (angle < 0)
                    {
                        angle += 360;
                    }
                    // Angles exactly on an axis and angles of 360 or more are left unchanged,
                    // since no branch matches them.
                    if (angle > 0 && angle < 90)
                    {
                        double tan = Math.Tan(angle * Math.PI / 180);
                        tan *= height / width;
                        angle = Math.Atan(tan) * 180 / Math.PI;

                    }
                    else if ((angle > 90 && angle < 180) ||
                        (angle > 180 && angle < 270))
                    {
                        // Atan only returns values in (-90, 90), so 180 is added to put the result
                        // back in the second or third quadrant. For example, 135 gives atan(-0.5)
                        // + 180, about 153.43.
                        double tan = Math.Tan(angle * Math.PI / 180);
                        tan *= height / width;
                        angle = Math.Atan(tan) * 180 / Math.PI + 180;
                    }
                    else if (angle > 270 && angle < 360)
                    {
                        double tan = Math.Tan(angle * Math.PI / 180);
                        tan *= height / width;
                        angle = Math.Atan(tan) * 180 / Math.PI + 360;
                    }
                }
            }
            catch { }
            return angle;
        }

        /// <summary>
        /// Six points of a slanted rectangle, in pairs inset by r from the left and right edges:
        /// indices 0-1 on the vertical center, 2-3 on the top and 4-5 on the bottom. They are
        /// passed with parent.Center and rotation to FTObject.RotatePoints, whose result is
        /// returned.
        /// </summary>
        public static PointD[] GetSlantedRectPoints(RectangleD parent, RectangleD bounds, double r, double rotation)
        {

            PointD[] points = new PointD[6];

            points[0] = new PointD(bounds.X + r, bounds.Center.Y);
            points[1] = new PointD(bounds.Right - r, bounds.Center.Y);
            points[2] = new PointD(bounds.Left + r, bounds.Top);
            points[3] = new PointD(bounds.Right - r, bounds.Top);
            points[4] = new PointD(bounds.Left + r, bounds.Bottom);
            points[5] = new PointD(bounds.Right - r, bounds.Bottom);
            points = FTObject.RotatePoints(points, parent.Center, rotation);

            return points;
        }

        /// <summary>
        /// Twelve reference points for a bevelled rectangle with corner cut r. Indices 0-3 are the
        /// inner corners inset r on both axes, 4-7 lie on the top and bottom edges inset r
        /// horizontally, and 8-11 lie on the left and right edges inset r vertically. They are
        /// rotated about the parent's center.
        /// </summary>
        public static PointD[] GetBevelRectPoints(RectangleD parent, RectangleD bounds, double r, double rotation)
        {

            PointD[] refPoints = new PointD[]{
                new PointD(bounds.X + r, bounds.Y + r),
                new PointD(bounds.X + r, bounds.Bottom - r),
                new PointD(bounds.Right - r, bounds.Y + r),
                new PointD(bounds.Right - r, bounds.Bottom - r),
                new PointD(bounds.Left + r, bounds.Top),
                new PointD(bounds.Right - r, bounds.Top),
                new PointD(bounds.Left + r, bounds.Bottom),
                new PointD(bounds.Right - r, bounds.Bottom),
                new PointD(bounds.Left, bounds.Top + r),
                new PointD(bounds.Left, bounds.Bottom - r),
                new PointD(bounds.Right, bounds.Top + r),
                new PointD(bounds.Right, bounds.Bottom - r)
            };

            refPoints = FTObject.RotatePoints(refPoints, parent.Center, rotation);
            return refPoints;
        }
        /// <summary>
        /// Samples the ellipse inscribed in parent, with semi-axes of half its width and height, as
        /// a closed polygon rotated about its center. rx and ry affect only the number of samples,
        /// not the shape.
        /// </summary>
        public static PointD[] GetEllipsePoints(double zoom, RectangleD parent, double rx,
                    double ry,
                    double rotation)
        {
            double angle1 = 0.0;
            double half = parent.Width / 2;
            double half1 = parent.Height / 2;
            double delx = 1.0;
            double dely = 1.0;

            PointD c = parent.Center;

            double centerx = c.X;
            c = parent.Center;

            double centery = c.Y;
            // The sample count grows with grid size, zoom, the larger half-extent and the larger
            // of rx and ry; delx and dely are both 1 here. It is truncated to an int and raised to
            // at least 16.
            int color = (int)(SharedResources.GridSize * zoom * Math.Max(half, half1) / 5 * Math.Max(rx, ry) * Math.Max(delx, dely));
            if (color < 16)
            {
                color = 16;
            }
            // The angular step spreads the samples over the full turn. For example, 16 samples
            // give steps of 22.5 degrees and 17 returned points.
            double an = 2 * Math.PI / color;
            double[] outXPoints = new double[color + 1];
            double[] outYPoints = new double[color + 1];
            for (int i = 0; i < color; i++)
            {
                outXPoints[i] = centerx + half * Math.Cos(angle1);
                // The sine is subtracted, so as the angle grows from 0 the points move toward
                // smaller Y first.
                outYPoints[i] = centery - half1 * Math.Sin(angle1);
                angle1 += an;
            }

            // The extra last slot repeats the first point so the outline closes.
            outXPoints[color] = outXPoints[0];
            outYPoints[color] = outYPoints[0];
            PointD[] pc1 = new PointD[outXPoints.Length];
            for (int i = 0; i < outXPoints.Length; i++)
            {
                pc1[i] = new PointD(outXPoints[i], outYPoints[i]);
            }
            pc1 = FTObject.RotatePoints(pc1, parent.Center, rotation);
            return pc1;
        }
    }
}
