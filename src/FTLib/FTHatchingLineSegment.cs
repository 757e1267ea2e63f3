using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;


namespace FTLib
{
    public class FTHatchingLineSegment : FTHatchingShape
    {
        public const string ElementName = "line";

        public Vector3D A { get; set; }

        public Vector3D B { get; set; }

        public FTHatchingLineSegment(Vector3D a, Vector3D b)
        {
            A = a;
            B = b;
        }

        /// <summary>
        /// A missing x1 or y1 becomes 0, a missing x2 or y2 copies the first point, and Y values
        /// read from the XML are negated.
        /// </summary>
        public FTHatchingLineSegment(XmlNode circNode)
        {
            double a; GetAttributeValue(circNode, "x1", out a);
            double b; if (GetAttributeValue(circNode, "y1", out b)) b *= -1.0;
            double c; if (!GetAttributeValue(circNode, "x2", out c)) c = a;
            double d; if (!GetAttributeValue(circNode, "y2", out d)) d = b; else d *= -1.0;
            A = new Vector3D(a, b);
            B = new Vector3D(c, d);
        }

        public override Vector3D GetCenter()
        {
            return new Vector3D(A.X + (B.X - A.X) / 2.0, A.Y + (B.Y - A.Y) / 2.0);
        }

        #region Custom classes

        /// <summary>
        /// Solves A + t(B - A) = line point. Only t is bounded, because the hatch line is infinite.
        /// </summary>
        public override HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLine line, List<Vector3D> intersections)
        {
            if (line == null)
                return HatchIntersectionStatus.InvalidArguments;

            if (intersections == null)
                return HatchIntersectionStatus.InvalidArguments;

            try
            {
                // point on the line
                Vector3D a = A;

                // vector in direction of the line
                Vector3D b = B - A;

                // point on the other line
                Vector3D c = line.StartPoint;

                // unary vector in direction of the other line
                Vector3D d = line.Direction;

                // calculate cross product of the two direction vectors
                double denominator = b.Y * d.X - b.X * d.Y;

                // b is as long as the segment, so the threshold is scaled by that length: as in
                // FTHatchingLine, lines within about 0.57 degrees count as parallel.
                if (Math.Abs(denominator) < 0.01 * b.Length)
                {
                    // lines are parallel
                    // calculate cross product of line's direction vector with connection of the two points
                    double scalar = (a - c).X * b.Y - (a - c).Y * b.X;
                    // A collinear overlap returns UnlimitedIntersections and adds no points.
                    if (Math.Abs(scalar) < 0.01)
                        return HatchIntersectionStatus.UnlimitedIntersections;
                    else
                        return HatchIntersectionStatus.OK;
                }

                Vector3D e = c - a;
                double nominator = e.Y * d.X - e.X * d.Y;

                // calculate the intersection point
                double scalar1 = nominator / denominator;

                // A small tolerance around [0,1] keeps hits exactly at the endpoints, so a line
                // through a corner is reported by both edges that meet there.
                if (scalar1 >= -1e-5 && scalar1 <= 1.00001)
                {
                    Vector3D intersection = a + scalar1 * b;
                    intersections.Add(intersection);
                }

                return HatchIntersectionStatus.OK;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingLineSegment.CalculateIntersectionPoints: " + ex.Message);
                return HatchIntersectionStatus.ExceptionOccurred;
            }
        }

        /// <summary>
        /// Segment-segment version: t on this segment and u on the other must both fall in [0,1]
        /// within 1e-4.
        /// </summary>
        public HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLineSegment line, List<Vector3D> intersections)
        {
            if (line == null)
                return HatchIntersectionStatus.InvalidArguments;

            if (intersections == null)
                return HatchIntersectionStatus.InvalidArguments;

            try
            {
                // point on the line
                Vector3D a = A;

                // vector in direction of the line
                Vector3D b = B - A;

                // point on the other line
                Vector3D c = line.A;

                // vector in direction of the other line
                Vector3D d = line.B - line.A;

                // calculate cross product of the two direction vectors
                double denominator = b.Y * d.X - b.X * d.Y;

                // b and d are as long as the segments, so the threshold is scaled by both lengths:
                // as in FTHatchingLine, lines within about 0.57 degrees count as parallel.
                if (Math.Abs(denominator) < 0.01 * b.Length * d.Length)
                {
                    // lines are parallel
                    // calculate cross product of line's direction vector with connection of the two points
                    double scalar = (a - c).X * b.Y - (a - c).Y * b.X;
                    if (Math.Abs(scalar) < 0.01)
                        return HatchIntersectionStatus.UnlimitedIntersections;
                    else
                        return HatchIntersectionStatus.OK;
                }

                Vector3D e = c - a;
                double nominator = e.Y * d.X - e.X * d.Y;

                // calculate the intersection point
                double scalar1 = nominator / denominator;
                // u is the parameter along the other segment, found with the same cross-product
                // denominator.
                double scalar2 = (e.Y * b.X - e.X * b.Y) / denominator;

                if ((scalar1 >= -0.0001 && scalar1 <= 1.0001) && (scalar2 >= -0.0001 && scalar2 <= 1.0001))
                {
                    Vector3D intersection = a + scalar1 * b;
                    intersections.Add(intersection);
                }

                return HatchIntersectionStatus.OK;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingLine.CalculateIntersectionPoints: " + ex.Message);
                return HatchIntersectionStatus.ExceptionOccurred;
            }
        }
        #endregion

        public override XmlElement ToXmlElement(XmlDocument doc)
        {
            if (doc == null)
                return new XmlDocument().CreateElement(ElementName);

            XmlElement element = doc.CreateElement(ElementName);

            try
            {
                XmlAttribute xmlAtt0 = doc.CreateAttribute("x1");
                XmlAttribute xmlAtt1 = doc.CreateAttribute("y1");
                XmlAttribute xmlAtt2 = doc.CreateAttribute("x2");
                XmlAttribute xmlAtt3 = doc.CreateAttribute("y2");

                xmlAtt0.Value = A.X.ToString(CultureInfo.InvariantCulture);
                // Y is negated on output to match the negation done when reading.
                xmlAtt1.Value = (A.Y * -1.0).ToString(CultureInfo.InvariantCulture);
                xmlAtt2.Value = B.X.ToString(CultureInfo.InvariantCulture);
                xmlAtt3.Value = (B.Y * -1.0).ToString(CultureInfo.InvariantCulture);

                element.Attributes.Append(xmlAtt0);
                element.Attributes.Append(xmlAtt1);
                element.Attributes.Append(xmlAtt2);
                element.Attributes.Append(xmlAtt3);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingLineSegment.ToXmlElement: " + ex.Message);
            }

            return element;
        }

    }
}
