/*
 * Models an unbounded hatching line as a start point plus a direction built from an angle in
 * degrees. The other shapes intersect with it by reading StartPoint and Direction. Its own
 * intersection method solves for the crossing of two such lines and appends that point to the
 * caller's list. It serializes as an XML "line" element with Y negated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;

namespace FTLib
{
    public class FTHatchingLine : FTHatchingShape
    {
        public const string ElementName = "line";

        /// <summary>
        /// The angles 0, 90, 180 and 270 take fixed unit vectors, so horizontal and vertical lines
        /// get exact zero components; Math.Cos of 90 degrees in radians gives about 6e-17 rather
        /// than 0. Any other value, including 360 or a negative angle, goes through the
        /// trigonometric path.
        /// </summary>
        public FTHatchingLine(Vector3D startVector, double degrees)
        {
            StartPoint = startVector;
            if (degrees == 0.0)
            {
                Direction = new Vector3D(1.0, 0.0);
                return;
            }
            if (degrees == 90.0)
            {
                Direction = new Vector3D(0.0, 1.0);
                return;
            }
            if (degrees == 180.0)
            {
                Direction = new Vector3D(-1.0, 0.0);
                return;
            }
            if (degrees == 270.0)
            {
                Direction = new Vector3D(0.0, -1.0);
                return;
            }
            // Converts degrees to radians. For example, 45 degrees gives a Direction of (0.7071,
            // 0.7071), which has unit length.
            double num = 3.141592653589793 * degrees / 180.0;
            Direction = new Vector3D(Math.Cos(num), Math.Sin(num));
        }

        public Vector3D StartPoint { get; set; }

        public Vector3D Direction { get; set; }

        public override Vector3D GetCenter()
        {
            return StartPoint;
        }

        public override HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLine line, List<Vector3D> intersections)
        {
            if (line == null)
                return HatchIntersectionStatus.InvalidArguments;

            if (intersections == null)
                return HatchIntersectionStatus.InvalidArguments;

            try
            {
                // point on the line
                Vector3D a = StartPoint;

                // unary vector in direction of the line
                Vector3D b = Direction;

                // point on the other line
                Vector3D c = line.StartPoint;

                // unary vector in direction of the other line
                Vector3D d = line.Direction;

                // calculate cross product of the two direction vectors
                double denominator = b.Y * d.X - b.X * d.Y;

                // For unit directions, such as the constructor makes, the size of the denominator
                // is the sine of the angle between the lines. Lines within about 0.57 degrees of
                // each other therefore count as parallel.
                if (Math.Abs(denominator) < 0.01)
                {
                    // lines are parallel
                    // calculate cross product of line's direction vector with connection of the two points
                    double scalar = (a - c).X * b.Y - (a - c).Y * b.X;
                    // scalar is the cross product of the offset between the start points with this
                    // line's direction. With a unit direction, that is the distance of the other
                    // start point from this line. Below 0.01 the lines count as the same line;
                    // otherwise parallel lines add no point but still return OK.
                    if (Math.Abs(scalar) < 0.01)
                        return HatchIntersectionStatus.UnlimitedIntersections;
                    else
                        return HatchIntersectionStatus.OK;
                }

                // This solves a + t*b = c + s*d for t, where t is left unbounded so the point may
                // lie before either start point. Example: this line from (0,0) at 0 degrees and
                // the other from (2,3) at 90 degrees give denominator = 0*0 - 1*1 = -1 and e =
                // (2,3). Then nominator = 3*0 - 2*1 = -2 and t = 2, so the point is (2,0).
                Vector3D e = c - a;
                double nominator = e.Y * d.X - e.X * d.Y;

                // calculate the intersection point
                double scalar1 = nominator / denominator;
                Vector3D intersection = a + scalar1 * b;
                intersections.Add(intersection);

                return HatchIntersectionStatus.OK;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingLine.CalculateIntersectionPoints: " + ex.Message);
                return HatchIntersectionStatus.ExceptionOccurred;
            }
        }

        public override XmlElement ToXmlElement(XmlDocument doc)
        {
            if (doc == null)
                return new XmlDocument().CreateElement(ElementName);

            XmlElement element = doc.CreateElement(ElementName);

            try
            {
                XmlAttribute xmlAtt0 = doc.CreateAttribute("x1");
                XmlAttribute xmlAtt1 = doc.CreateAttribute("y1");
                // The second end is StartPoint + Direction, so the element describes a segment one
                // direction length long. It uses the same x1/y1/x2/y2 form that
                // FTHatchingLineSegment reads and writes.
                XmlAttribute xmlAtt2 = doc.CreateAttribute("x2");
                XmlAttribute xmlAtt3 = doc.CreateAttribute("y2");

                xmlAtt0.Value = StartPoint.X.ToString(CultureInfo.InvariantCulture);
                xmlAtt1.Value = (StartPoint.Y * -1.0).ToString(CultureInfo.InvariantCulture);
                xmlAtt2.Value = (StartPoint + Direction).X.ToString(CultureInfo.InvariantCulture);
                xmlAtt3.Value = ((StartPoint + Direction).Y * -1.0).ToString(CultureInfo.InvariantCulture);

                element.Attributes.Append(xmlAtt0);
                element.Attributes.Append(xmlAtt1);
                element.Attributes.Append(xmlAtt2);
                element.Attributes.Append(xmlAtt3);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingLine.ToXmlElement: " + ex.Message);
            }

            return element;
        }

        public override string ToString()
        {
            return string.Format("line: {0} -> {1}", StartPoint, Direction);
        }
    }
}
