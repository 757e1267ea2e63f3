/*
 * Represents an axis-aligned rectangle for hatching, stored as a top-left corner with a width and
 * height. The rectangle extends downward from TopLeft.Y in internal coordinates. To intersect it
 * with a hatching line, it builds its four edges as FTHatchingLineSegment objects and gathers the
 * points each edge reports. It reads and writes an XML "rect" element, negating y in both
 * directions as the other shapes do.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;



namespace FTLib
{
    public class FTHatchingRectangle : FTHatchingShape
    {
        public const string ElementName = "rect";

        public Vector3D TopLeft { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public FTHatchingRectangle(Vector3D topLeft, double width, double height)
        {
            TopLeft = topLeft;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Reads x1 and y1 for the top-left corner, with y negated and 0 when missing. Reads width
        /// and height, each defaulting to 1.0 when missing or unparsable.
        /// </summary>
        public FTHatchingRectangle(XmlNode circNode)
        {
            double x; GetAttributeValue(circNode, "x1", out x);
            double y; if (GetAttributeValue(circNode, "y1", out y)) y *= -1.0;
            double width; if (!GetAttributeValue(circNode, "width", out width)) width = 1.0;
            double height; if (!GetAttributeValue(circNode, "height", out height)) height = 1.0;
            TopLeft = new Vector3D(x, y);
            Width = width;
            Height = height;
        }

        public override Vector3D GetCenter()
        {
            // Example: a TopLeft of (0,10) with Width 4 and Height 6 gives a center of (2,7).
            return new Vector3D(TopLeft.X + Width / 2.0, TopLeft.Y - Height / 2.0);
        }

        #region Custom classes

        public override HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLine line, List<Vector3D> intersections)
        {
            if (line == null)
                return HatchIntersectionStatus.InvalidArguments;

            if (intersections == null)
                return HatchIntersectionStatus.InvalidArguments;

            try
            {
                // The edges run in order: bottom from left to right, right side upward, top from
                // right to left, left side downward. Together they form a closed loop from the
                // bottom-left corner.
                List<FTHatchingLineSegment> boxLines = new List<FTHatchingLineSegment>();
                boxLines.Add(new FTHatchingLineSegment(new Vector3D(TopLeft.X, TopLeft.Y - Height), new Vector3D(TopLeft.X + Width, TopLeft.Y - Height)));
				boxLines.Add(new FTHatchingLineSegment(new Vector3D(TopLeft.X + Width, TopLeft.Y - Height), new Vector3D(TopLeft.X + Width, TopLeft.Y)));
				boxLines.Add(new FTHatchingLineSegment(new Vector3D(TopLeft.X + Width, TopLeft.Y), new Vector3D(TopLeft.X, TopLeft.Y)));
				boxLines.Add(new FTHatchingLineSegment(new Vector3D(TopLeft.X, TopLeft.Y), new Vector3D(TopLeft.X, TopLeft.Y - Height)));

                // Points go into a local list first. If an edge lies on the line and
                // UnlimitedIntersections is returned, the caller's list is left unchanged.
                List<Vector3D> boxPoints = new List<Vector3D>();
                foreach (FTHatchingLineSegment boxLine in boxLines)
				{
					if (boxLine.CalculateIntersectionPoints(line, boxPoints) == HatchIntersectionStatus.UnlimitedIntersections)
                        return HatchIntersectionStatus.UnlimitedIntersections;
                }

                // A line through a corner is found by both edges that meet there, because the
                // segment check accepts parameters slightly outside 0 to 1. The same point can
                // therefore appear twice, and EraseDuplicates can merge such points.
                foreach (Vector3D boxPoint in boxPoints)
                {
                    intersections.Add(boxPoint);
                }

                return HatchIntersectionStatus.OK;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingRectangle.CalculateIntersectionPoints: " + ex.Message);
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
                XmlAttribute xmlAtt2 = doc.CreateAttribute("width");
                XmlAttribute xmlAtt3 = doc.CreateAttribute("height");

                xmlAtt0.Value = TopLeft.X.ToString(CultureInfo.InvariantCulture);
                xmlAtt1.Value = (TopLeft.Y * -1.0).ToString(CultureInfo.InvariantCulture);
                xmlAtt2.Value = Width.ToString(CultureInfo.InvariantCulture);
                xmlAtt3.Value = Height.ToString(CultureInfo.InvariantCulture);

                element.Attributes.Append(xmlAtt0);
                element.Attributes.Append(xmlAtt1);
                element.Attributes.Append(xmlAtt2);
                element.Attributes.Append(xmlAtt3);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingRectangle.ToXmlElement: " + ex.Message);
            }

            return element;
        }
    }
}
