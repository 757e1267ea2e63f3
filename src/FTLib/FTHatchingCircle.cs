/*
 * Represents a circle for hatching. It is built from a center and radius, or from the cx, cy and r
 * attributes of an XML "circle" element, and is written back in that same form. Line intersections
 * are handed to an FTHatchingArc that spans 0 to 360 degrees. The y value is negated both when
 * read and when written, so the XML y axis runs opposite to the internal one and a round trip
 * restores the stored center.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;




namespace FTLib
{
    public class FTHatchingCircle : FTHatchingShape
    {
        public const string ElementName = "circle";

        
        public Vector3D Center { get; set; }

       
        public double Radius { get; set; }

        public FTHatchingCircle(Vector3D center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        public FTHatchingCircle(XmlNode circNode)
        {
            // A missing or unparsable cx leaves x at 0, because GetAttributeValue yields 0.0 on
            // failure.
            double x; GetAttributeValue(circNode, "cx", out x);
            // Only a parsed cy is negated; otherwise y stays 0. For example, cy="5" gives an
            // internal Y of -5.
            double y; if (GetAttributeValue(circNode, "cy", out y)) y *= -1.0;
            // Unlike the coordinates, a missing or unparsable radius falls back to 1.0 rather than
            // 0.
            double radius; if (!GetAttributeValue(circNode, "r", out radius)) radius = 1.0;
            Center = new Vector3D(x, y);
            this.Radius = radius;
        }

        public override Vector3D GetCenter()
        {
            return this.Center;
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
                // Exceptions from the arc, including from its constructor, are caught below and
                // reported as ExceptionOccurred.
                FTHatchingArc arc = new FTHatchingArc(this.Center, Radius, 0.0, 360.0);
                return arc.CalculateIntersectionPoints(line, intersections);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingCircle.CalculateIntersectionPoints: " + ex.Message);
                return HatchIntersectionStatus.ExceptionOccurred;
            }
        }

        #endregion

        public override XmlElement ToXmlElement(XmlDocument doc)
        {
            // With no document, the result is a bare element owned by a new document, with no
            // attributes.
            if (doc == null)
                return new XmlDocument().CreateElement(ElementName);

            XmlElement element = doc.CreateElement(ElementName);

            try
            {
                XmlAttribute xmlAtt0 = doc.CreateAttribute("cx");
                XmlAttribute xmlAtt1 = doc.CreateAttribute("cy");
                XmlAttribute xmlAtt2 = doc.CreateAttribute("r");

                xmlAtt0.Value = this.Center.X.ToString(CultureInfo.InvariantCulture);
                xmlAtt1.Value = (this.Center.Y * -1.0).ToString(CultureInfo.InvariantCulture);
                xmlAtt2.Value = Radius.ToString(CultureInfo.InvariantCulture);

                element.Attributes.Append(xmlAtt0);
                element.Attributes.Append(xmlAtt1);
                element.Attributes.Append(xmlAtt2);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingCircle.ToXmlElement: " + ex.Message);
            }

            return element;
        }
    }
}
