/*
 * Models a circular arc as a hatching boundary, with a center, a radius and an angle range in
 * radians. It finds where a hatching line crosses the full circle and keeps only crossings whose
 * polar angle about Center lies in that range. When UseAngleRange is set, the arc is also closed,
 * either by the chord between its endpoints or by two radii meeting at Center, and crossings with
 * that closure are added before near-duplicates are merged. GetCirclePoint supplies the endpoints
 * for the closure and for GetCenter. The XML constructor and ToXmlElement convert between
 * attributes in degrees with a negated y and radians in textbox coordinates.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Globalization;

namespace FTLib
{
    public class FTHatchingArc : FTHatchingShape
    {
        /// <summary>
        /// ToXmlElement writes elements under this name; the XML constructor reads cx, cy, r, start
        /// and end from whatever node it is given.
        /// </summary>
        public const string XmlTag = "arc";

        // In textbox coordinates
        public Vector3D Center { get; set; }

        public double Radius { get; set; }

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
        /// Angles come in as degrees and are stored as radians, so 90 becomes π/2. UseAngleRange
        /// and CountCenterIntersections keep their default false, so intersections come from the
        /// arc alone.
        /// </summary>
        public FTHatchingArc(Vector3D center, double radius, double startAngleDegrees, double endAngleDegrees)
        {
            this.Center = center;
            this.Radius = radius;

            this.StartAngle = Math.PI * (startAngleDegrees / 180.0);
            this.EndAngle   = Math.PI * (endAngleDegrees   / 180.0);
        }

        /// <summary>
        /// cy is negated only when present, matching the negation in ToXmlElement so a write and
        /// read keeps the center. A missing r defaults to 1 and missing start and end to 0 degrees;
        /// with both at 0 only a crossing at polar angle exactly 0 passes the range test. Unlike
        /// the other constructor, this one turns on UseAngleRange, so an arc read from XML is
        /// closed by its chord.
        /// </summary>
        public FTHatchingArc(XmlNode circNode)
        {
            double cx;
            GetAttributeValue(circNode, "cx", out cx);
            double cy;
            if (GetAttributeValue(circNode, "cy", out cy))
                cy = -cy;
            double r;
            if (!GetAttributeValue(circNode, "r", out r))
                r = 1.0;
            double start;
            if (!GetAttributeValue(circNode, "start", out start))
                start = 0.0;
            double end;
            if (!GetAttributeValue(circNode, "end", out end))
                end = 0.0;

            this.Center = new Vector3D(cx, cy);
            this.Radius = r;

            this.StartAngle = Math.PI * (start / 180.0);
            this.EndAngle   = Math.PI * (end   / 180.0);

            this.UseAngleRange = true;
        }

        /// <summary>
        /// Returns the arc's start point, not Center; for Center (0,0), Radius 2 and StartAngle π/2
        /// it is (0,2).
        /// </summary>
        public override Vector3D GetCenter()
        {
            // The origin corresponds to the startAngle point on the circle
            Vector3D point = GetCirclePoint(this.StartAngle);
            return point;
        }

        /// <summary>
        /// Appends crossings to intersectionPoints without clearing it first. Returns
        /// InvalidArguments for a null line or list, OK otherwise even when nothing is found, and
        /// ExceptionOccurred after tracing any exception.
        /// </summary>
        public override FTHatchingShape.HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLine line, List<Vector3D> intersectionPoints)
        {
            if (line == null)
                return FTHatchingShape.HatchIntersectionStatus.InvalidArguments;

            if (intersectionPoints == null)
                return FTHatchingShape.HatchIntersectionStatus.InvalidArguments;

            try
            {
                // Uses the intersection solution here: http://mathworld.wolfram.com/Circle-LineIntersection.html
                Vector3D c = this.Center;
                double r = this.Radius;

                Vector3D p = line.StartPoint;
                Vector3D d = line.Direction;

                // Here * between two vectors is a dot product. This solves |p + s·d − c|² = r² for
                // s with the s² coefficient taken as 1, that is with d treated as unit length: t
                // is the vertex −(p−c)·d and product is t² − (|p−c|² − r²), written out expanded
                // below. Example: c=(0,0), r=1, p=(−2,0), d=(1,0) gives t=2 and product=4−(4−1)=1.
                double t   = -1.0 * (p - c) * d;

                double product = t * t - (p * p - 2 * (p * c) + c * c - r * r);
                // A zero discriminant counts as no intersection, so a line that only touches the
                // circle adds no point.
                if (product <= 0)
                {
                    // no intersections
                    return FTHatchingShape.HatchIntersectionStatus.OK;
                }

                // Line intersect solutions
                double s1 = t + Math.Sqrt(product);
                // In the example s1=3 and s2=1, giving the points (1,0) and (−1,0).
                double s2 = t - Math.Sqrt(product);
                Vector3D lineIntersect1 = p + s1 * d;
                Vector3D lineIntersect2 = p + s2 * d;

                // Now we apply the angle range condition
                Vector3D ray1 = lineIntersect1 - c;
                Vector3D ray2 = lineIntersect2 - c;
                // Atan2 returns angles in (−π, π]; adding 2π to negatives maps them to [0, 2π) so
                // they compare with StartAngle and EndAngle. In the example polar1 is 0 and polar2
                // is π.
                double polar1 = Math.Atan2(ray1.Y, ray1.X);
                if (polar1 < 0)
                    polar1 += 2 * Math.PI;
                double polar2 = Math.Atan2(ray2.Y, ray2.X);
                if (polar2 < 0)
                    polar2 += 2 * Math.PI;

                // The test is inclusive at both ends. When StartAngle exceeds EndAngle the range
                // wraps through 0: with 270° and 90° a point passes if its angle is at least 3π/2
                // or at most π/2. Stored angles are not normalised, so an EndAngle of 2π admits
                // every mapped angle from StartAngle up.
                if (this.StartAngle <= this.EndAngle)
                {
                    if (polar1 >= this.StartAngle && polar1 <= this.EndAngle)
                        intersectionPoints.Add(lineIntersect1);
                    if (polar2 >= this.StartAngle && polar2 <= this.EndAngle)
                        intersectionPoints.Add(lineIntersect2);
                }
                else
                {
                    if (polar1 >= this.StartAngle || polar1 <= this.EndAngle)
                        intersectionPoints.Add(lineIntersect1);
                    if (polar2 >= this.StartAngle || polar2 <= this.EndAngle)
                        intersectionPoints.Add(lineIntersect2);
                }

                // A line through an arc endpoint, or through Center where both radii meet, is
                // found twice. EraseDuplicates, with tolerance 0.001, merges such points over the
                // whole list and runs only in this branch.
                if (true == this.UseAngleRange)
                {
                    // Test arc endpoints
                    Vector3D arcStart = this.GetCirclePoint(this.StartAngle);
                    Vector3D arcEnd = this.GetCirclePoint(this.EndAngle);
                    // Two radii meeting at Center close the arc as a sector; otherwise the chord
                    // closes it as a segment.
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
                        // radii are dropped and only the arc's own points remain.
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
                        // The chord's status is ignored and its points go straight into the
                        // caller's list.
                        chord.CalculateIntersectionPoints(line, intersectionPoints);
                    }

                    // Remove duplicate intersection points
                    FTHatchingShape.EraseDuplicates(intersectionPoints, 0.001);
                }

                return FTHatchingShape.HatchIntersectionStatus.OK;
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FTHatchingArc.CalculateIntersectionPoints: " + exc.Message);
                return HatchIntersectionStatus.ExceptionOccurred;
            }  
        }

        /// <summary>
        /// A null doc yields a bare element with no attributes, created in a new document.
        /// Otherwise it writes the center with y negated and the angles back in degrees. The
        /// invariant culture makes '.' the decimal separator in every locale. Attributes are
        /// appended only after all are built, so an exception while building them is traced and the
        /// element is returned without attributes.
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
                XmlAttribute rAttribute = doc.CreateAttribute("r");
                rAttribute.Value = this.Radius.ToString(CultureInfo.InvariantCulture);
                XmlAttribute startAttribute = doc.CreateAttribute("start");
                startAttribute.Value = (this.StartAngle * 180.0 / Math.PI).ToString(CultureInfo.InvariantCulture);
                XmlAttribute endAttribute = doc.CreateAttribute("end");
                endAttribute.Value = (this.EndAngle * 180.0 / Math.PI).ToString(CultureInfo.InvariantCulture);

                circleElement.Attributes.Append(cxAttribute);
                circleElement.Attributes.Append(cyAttribute);
                circleElement.Attributes.Append(rAttribute);
                circleElement.Attributes.Append(startAttribute);
                circleElement.Attributes.Append(endAttribute);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FTHatchingArc.ToXmlElement: " + exc.Message);
            }

            return circleElement;
        }

        /// <summary>
        /// Point at the given angle in radians, Center + Radius·(cos, sin); for Center (1,1),
        /// Radius 2 and angle π it is (−1,1).
        /// </summary>
        private Vector3D GetCirclePoint(double angle)
        {
            Vector3D polarPoint = this.Radius * new Vector3D(Math.Cos(angle), Math.Sin(angle));
            Vector3D point = polarPoint + this.Center;
            return point;
        }
    }
}
