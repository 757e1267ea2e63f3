/*
 * Models an axis-aligned elliptical arc as a hatching boundary. CalculateIntersectionPoints solves
 * the line–ellipse equation in coordinates relative to Center, with a separate branch for vertical
 * lines, and keeps crossings whose polar angle lies in the radian range. When UseAngleRange is
 * set, the arc is closed by its chord or by two radii to Center, using endpoints from
 * GetEllipsePoint. GetEllipsePoint measures the same polar angle, so those endpoints agree with
 * the range test. FTHatchingEllipse reuses this class for a whole ellipse, and XML reading and
 * writing negate y and convert degrees.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Globalization;

namespace FTLib
{
    public class FTHatchingEllipseArc : FTHatchingShape
    {
        public const string XmlTag = "ellipse-arc";

        // In textbox coordinates
        public Vector3D Center { get; set; }

        public double XRadius { get; set; }

        public double YRadius { get; set; }

        // Angles in radians
        public double StartAngle { get; set; }

        public double EndAngle { get; set; }

        // If this is true, the arc is closed, so that intersections with its closing
        // chord (or with its two radii) are counted as well.
        public bool UseAngleRange { get; set; }

        // If this is true, the arc is closed through its center by the two radii
        // instead of by the chord between its endpoints.
        public bool CountCenterIntersections { get; set; }

        /// <summary>
        /// Takes degrees and stores radians, so 180 becomes π. UseAngleRange stays false, so only
        /// the arc itself is intersected; FTHatchingEllipse builds its full ellipse through this
        /// constructor.
        /// </summary>
        public FTHatchingEllipseArc(Vector3D center, double xRadius, double yRadius, double startAngleDegrees, double endAngleDegrees)
        {
            this.Center = center;
            this.XRadius = xRadius;
            this.YRadius = yRadius;

            this.StartAngle = Math.PI * startAngleDegrees / 180.0;
            this.EndAngle = Math.PI * endAngleDegrees / 180.0;
        }

        /// <summary>
        /// cy is negated only when present. rx and ry default to 1, and start and end default to 0
        /// degrees. UseAngleRange is turned on, so arcs read from XML are closed by their chord.
        /// </summary>
        public FTHatchingEllipseArc(XmlNode circNode)
        {
            double cx;
            GetAttributeValue(circNode, "cx", out cx);
            double cy;
            if (GetAttributeValue(circNode, "cy", out cy))
                cy = -cy;
            double rx;
            if (!GetAttributeValue(circNode, "rx", out rx))
                rx = 1;
            double ry;
            if (!GetAttributeValue(circNode, "ry", out ry))
                ry = 1;
            double start;
            if (!GetAttributeValue(circNode, "start", out start))
                start = 0.0;
            double end;
            if (!GetAttributeValue(circNode, "end", out end))
                end = 0.0;

            this.Center = new Vector3D(cx, cy);
            this.XRadius = rx;
            this.YRadius = ry;

            this.StartAngle = Math.PI * (start / 180.0);
            this.EndAngle = Math.PI * (end / 180.0);

            this.UseAngleRange = true;
        }

        /// <summary>
        /// Returns the arc's start point, not Center; for rx=2 and ry=1 at the origin with
        /// StartAngle 0 it is (2,0).
        /// </summary>
        public override Vector3D GetCenter()
        {
            // The origin corresponds to the startAngle point on the ellipse
            Vector3D point = GetEllipsePoint(this.StartAngle);
            return point;
        }

        /// <summary>
        /// Appends crossings to intersectionPoints without clearing it. Returns InvalidArguments
        /// for null inputs, OK even when nothing is found, and ExceptionOccurred after tracing an
        /// exception.
        /// </summary>
        public override FTHatchingShape.HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLine line, List<Vector3D> intersectionPoints)
        {
            if (line == null)
                return FTHatchingShape.HatchIntersectionStatus.InvalidArguments;

            if (intersectionPoints == null)
                return FTHatchingShape.HatchIntersectionStatus.InvalidArguments;

            try
            {
                // Assume that dx and dy are not both zero

                // Uses the intersection solution here:
                // http://math.stackexchange.com/questions/451330/calculating-intersection-of-a-straight-line-and-ellipse
                // X: set xm = 0 for this calculation, and replace b with yRadius, add xOffset to x at the end
                double lineSlope, b, c, d, disc, factor, xi_1, xi_2, yi_1, yi_2;
                // For a non-vertical line, with x and y measured from Center, the line is y = m·x
                // + b with m = lineSlope. Substituting into x²/rx² + y²/ry² = 1 gives c·x² +
                // 2·rx²·m·b·x + rx²(b² − ry²) = 0 with c = ry² + rx²·m². That discriminant reduces
                // to 4·rx²·ry²·(c − b²), so d = c − b² decides whether the line meets the ellipse.
                if (line.Direction.X != 0)
                {
                    lineSlope = line.Direction.Y / line.Direction.X;
                    b = (line.StartPoint.Y - this.Center.Y) - (line.StartPoint.X - this.Center.X) * lineSlope;
                    c = this.YRadius * this.YRadius + this.XRadius * this.XRadius * lineSlope * lineSlope;
                    d = c - (b * b);
                    // Because d ≤ 0 includes tangency, a line that only touches the ellipse adds
                    // no point.
                    if (d <= 0)
                        // no intersections
                        return FTHatchingShape.HatchIntersectionStatus.OK;

                    // disc is the midpoint −rx²·m·b/c of the two roots and factor·√d is half their
                    // distance. Example: rx=2, ry=1, Center at the origin and a horizontal line
                    // through it give m=0, b=0, c=1, d=1, disc=0 and factor=2, so x is −2 and 2
                    // with y=0.
                    disc = -1 * this.XRadius * this.XRadius * lineSlope * b / c;
                    factor = this.XRadius * this.YRadius / c;
                    xi_1 = (disc - factor * Math.Sqrt(d));
                    xi_2 = (disc + factor * Math.Sqrt(d));
                    yi_1 = lineSlope * xi_1 + b;
                    yi_2 = lineSlope * xi_2 + b;
                }
                else
                {
                    // With Direction.X zero the line is vertical at x = b relative to Center, and
                    // the ellipse equation gives y² = ry²(1 − b²/rx²), computed here as d.
                    // Example: rx=2, ry=1, b=1 gives d=0.75 and y=±0.866.
                    b = (line.StartPoint.X - this.Center.X);
                    d = ((this.XRadius * this.XRadius * this.YRadius * this.YRadius) - (this.YRadius * this.YRadius * b * b)) / (this.XRadius * this.XRadius);
                    if (d <= 0)
                        // no intersections
                        return FTHatchingShape.HatchIntersectionStatus.OK;

                    xi_1 = xi_2 = b;
                    yi_1 = Math.Sqrt(d);
                    yi_2 = -1 * yi_1;
                }
                
                // Angles are taken about Center from the center-relative solutions and mapped from
                // (−π, π] to [0, 2π). In the horizontal example polar1 is π and polar2 is 0.
                double polar1 = Math.Atan2(yi_1, xi_1);
                if (polar1 < 0)
                    polar1 += 2 * Math.PI;
                double polar2 = Math.Atan2(yi_2, xi_2);
                if (polar2 < 0)
                    polar2 += 2 * Math.PI;

                // This is the same inclusive test as the circular arc: a range whose StartAngle
                // exceeds EndAngle wraps through 0. Passing points are shifted back by Center into
                // textbox coordinates.
                if (this.StartAngle <= this.EndAngle)
                {
                    if (polar1 >= this.StartAngle && polar1 <= this.EndAngle)
                        intersectionPoints.Add(new Vector3D(xi_1 + this.Center.X, yi_1 + this.Center.Y));
                    if (polar2 >= this.StartAngle && polar2 <= this.EndAngle)
                        intersectionPoints.Add(new Vector3D(xi_2 + this.Center.X, yi_2 + this.Center.Y));
                }
                else
                {
                    if (polar1 >= this.StartAngle || polar1 <= this.EndAngle)
                        intersectionPoints.Add(new Vector3D(xi_1 + this.Center.X, yi_1 + this.Center.Y));
                    if (polar2 >= this.StartAngle || polar2 <= this.EndAngle)
                        intersectionPoints.Add(new Vector3D(xi_2 + this.Center.X, yi_2 + this.Center.Y));
                }

                // The closure works as in the circular arc: two radii to Center when
                // CountCenterIntersections is set, otherwise the chord. EraseDuplicates, with
                // tolerance 0.001, merges points found twice where the line meets an endpoint or
                // Center, and it runs only in this branch.
                if (true == this.UseAngleRange)
                {
                    // Test arc endpoints
                    Vector3D arcStart = this.GetEllipsePoint(this.StartAngle);
                    Vector3D arcEnd = this.GetEllipsePoint(this.EndAngle);
                    if (this.CountCenterIntersections)
                    {
                        // Close the arc through its center
                        FTHatchingLineSegment startRadius = new FTHatchingLineSegment(arcStart, this.Center);
                        FTHatchingLineSegment endRadius = new FTHatchingLineSegment(this.Center, arcEnd);
                        List<Vector3D> startRadiusPoints = new List<Vector3D>();
                        FTHatchingShape.HatchIntersectionStatus startRadiusStatus = startRadius.CalculateIntersectionPoints(line, startRadiusPoints);
                        List<Vector3D> endRadiusPoints = new List<Vector3D>();
                        FTHatchingShape.HatchIntersectionStatus endRadiusStatus = endRadius.CalculateIntersectionPoints(line, endRadiusPoints);
                        // If either radius reports UnlimitedIntersections, the points from both
                        // radii are dropped.
                        if (startRadiusStatus != FTHatchingShape.HatchIntersectionStatus.UnlimitedIntersections && endRadiusStatus != FTHatchingShape.HatchIntersectionStatus.UnlimitedIntersections)
                        {
                            intersectionPoints.AddRange(startRadiusPoints);
                            intersectionPoints.AddRange(endRadiusPoints);
                        }
                    }
                    else
                    {
                        // Close the arc by the chord between its endpoints
                        FTHatchingLineSegment chord = new FTHatchingLineSegment(arcStart, arcEnd);
                        // The chord's status is ignored and its points are appended directly.
                        chord.CalculateIntersectionPoints(line, intersectionPoints);
                    }

                    // Remove duplicate intersection points
                    FTHatchingShape.EraseDuplicates(intersectionPoints, 0.001);
                }

                return FTHatchingShape.HatchIntersectionStatus.OK;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FTHatchingEllipseArc.CalculateIntersectionPoints: " + exc.Message);
                return HatchIntersectionStatus.ExceptionOccurred;
            }
        }

        /// <summary>
        /// A null doc yields a bare element. Otherwise it writes cx, the negated cy, rx, ry and the
        /// angles in degrees, all with the invariant culture. Attributes are appended only after
        /// all are built, so an exception while building them leaves the element without any.
        /// </summary>
        public override XmlElement ToXmlElement(XmlDocument doc)
        {
            if (doc == null)
            {
                XmlDocument newDoc = new XmlDocument();
                return newDoc.CreateElement(XmlTag);
            }

            XmlElement circleElement = doc.CreateElement(XmlTag);

            try
            {
                XmlAttribute cxAttribute = doc.CreateAttribute("cx");
                cxAttribute.Value = this.Center.X.ToString(CultureInfo.InvariantCulture);
                XmlAttribute cyAttribute = doc.CreateAttribute("cy");
                cyAttribute.Value = (this.Center.Y * -1.0).ToString(CultureInfo.InvariantCulture);
                XmlAttribute rxAttribute = doc.CreateAttribute("rx");
                rxAttribute.Value = this.XRadius.ToString(CultureInfo.InvariantCulture);
                XmlAttribute ryAttribute = doc.CreateAttribute("ry");
                ryAttribute.Value = this.YRadius.ToString(CultureInfo.InvariantCulture);                
                XmlAttribute startAttribute = doc.CreateAttribute("start");
                startAttribute.Value = (this.StartAngle * 180.0 / Math.PI).ToString(CultureInfo.InvariantCulture);
                XmlAttribute endAttribute = doc.CreateAttribute("end");
                endAttribute.Value = (this.EndAngle * 180.0 / Math.PI).ToString(CultureInfo.InvariantCulture);

                circleElement.Attributes.Append(cxAttribute);
                circleElement.Attributes.Append(cyAttribute);
                circleElement.Attributes.Append(rxAttribute);
                circleElement.Attributes.Append(ryAttribute);
                circleElement.Attributes.Append(startAttribute);
                circleElement.Attributes.Append(endAttribute);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FTHatchingEllipseArc.ToXmlElement: " + exc.Message);
            }

            return circleElement;
        }

        /// <summary>
        /// Returns the point of the ellipse at polar angle θ seen from Center, using the polar form
        /// r(θ) = minor / √(1 − e²·cos²θ) with e the eccentricity. This matches the Atan2 angles of
        /// the range test rather than the parametric angle. Example: rx=2 and ry=1 give e=√3/2, so
        /// θ=0 gives r=2 and the point (2,0), and θ=π/2 gives r=1 and the point (0,1).
        /// </summary>
        private Vector3D GetEllipsePoint(double polarAngle)
        {
            if (this.XRadius >= this.YRadius)
            {
                // X radius is the major axis, Y is the minor
                double eccentricity = Math.Sqrt(this.XRadius * this.XRadius - this.YRadius * this.YRadius) / this.XRadius;
                // Equal radii take this branch with e=0, which gives a circle of radius YRadius.
                double radius = this.YRadius / Math.Sqrt(1 - Math.Pow(eccentricity, 2) * Math.Pow(Math.Cos(polarAngle), 2));
                Vector3D polarPoint = new Vector3D(radius * Math.Cos(polarAngle), radius * Math.Sin(polarAngle));
                Vector3D point = polarPoint + this.Center;
                return point;
            }
            else
            {
                // Y radius is the major axis, X is the minor
                double eccentricity = Math.Sqrt(this.YRadius * this.YRadius - this.XRadius * this.XRadius) / this.YRadius;
                double radius = this.XRadius / Math.Sqrt(1 - Math.Pow(eccentricity, 2) * Math.Pow(Math.Sin(polarAngle), 2));
                Vector3D polarPoint = new Vector3D(radius * Math.Cos(polarAngle), radius * Math.Sin(polarAngle));
                Vector3D point = polarPoint + this.Center;
                return point;
            }
        }
    }
}
