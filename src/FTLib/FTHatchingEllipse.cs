/*
 * Models a full axis-aligned ellipse as a hatching boundary. Intersection work is handed to an
 * FTHatchingEllipseArc spanning 0 to 360 degrees, built with the constructor that leaves
 * UseAngleRange false, so no chord or radii are added. The XML constructor and ToXmlElement
 * convert between the cx, cy, rx and ry attributes and textbox coordinates by negating y.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Globalization;

namespace FTLib
{
    public class FTHatchingEllipse : FTHatchingShape
    {
        public const string XmlTag = "ellipse";

        public Vector3D Center { get; set; }

        public double XRadius { get; set; }

        public double YRadius { get; set; }

        public FTHatchingEllipse(Vector3D center, double xRadius, double yRadius)
        {
            Center = center;
            XRadius = xRadius;
            YRadius = yRadius;
        }

        /// <summary>
        /// cy is negated only when present, mirroring ToXmlElement, and a missing rx or ry defaults
        /// to 1. No angle attributes are read.
        /// </summary>
        public FTHatchingEllipse(XmlNode circNode)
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

            this.Center = new Vector3D(cx, cy);
            this.XRadius = rx;
            this.YRadius = ry;
        }

        /// <summary>
        /// Unlike the two arc shapes, which return their start point, this returns Center itself.
        /// </summary>
        public override Vector3D GetCenter()
        {
            return this.Center;
        }

        public override FTHatchingShape.HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLine line, List<Vector3D> intersectionPoints)
        {
            try
            {
                // The range 0 to 360 degrees becomes 0 to 2π, and every angle mapped into [0, 2π)
                // satisfies it, so both crossings are kept. Null arguments are checked by the arc,
                // which returns InvalidArguments.
                FTHatchingEllipseArc sweptEllipse = new FTHatchingEllipseArc(this.Center, this.XRadius, this.YRadius, 0, 360);
                return sweptEllipse.CalculateIntersectionPoints(line, intersectionPoints);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FTHatchingEllipse.CalculateIntersectionPoints: " + exc.Message);
                return HatchIntersectionStatus.ExceptionOccurred;
            }            
        }

        /// <summary>
        /// A null doc yields a bare element. Otherwise it writes cx, the negated cy, rx and ry with
        /// the invariant culture. An exception while creating the attributes is traced, and the
        /// element is returned without them.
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

                circleElement.Attributes.Append(cxAttribute);
                circleElement.Attributes.Append(cyAttribute);
                circleElement.Attributes.Append(rxAttribute);
                circleElement.Attributes.Append(ryAttribute);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in FTHatchingEllipse.ToXmlElement: " + exc.Message);
            }

            return circleElement;
        }
    }
}
