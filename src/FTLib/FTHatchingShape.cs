/*
 * Defines the base for hatching shapes. Each shape reports a center, serializes itself to XML and
 * intersects itself with an FTHatchingLine, returning a HatchIntersectionStatus. The static
 * helpers parse numeric XML attributes for the XML-reading constructors and thin out
 * near-identical intersection points.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;




namespace FTLib
{
	public abstract class FTHatchingShape
	{
        /// <summary>
        /// Result of intersecting a shape with a hatching line.
        /// </summary>
        public enum HatchIntersectionStatus
        {
            OK,
            InvalidArguments,
            UnlimitedIntersections,
            ExceptionOccurred
        }

        /// <summary>
        /// Keeps the first point of each group and removes later points whose X and Y both lie
        /// within threshold of it; this is a square test, not a distance. Matching is not
        /// transitive: with a threshold of 0.1, the list (0,0), (0.08,0), (0.16,0) becomes (0,0),
        /// (0.16,0). An exception is only traced, which can leave the list partly thinned.
        /// </summary>
        static public void EraseDuplicates(List<Vector3D> listWithDuplicates, double threshold)
        {
            if (listWithDuplicates == null ||
                listWithDuplicates.Count == 0)
                return;

            try
            {
                for (int i = 0; i < listWithDuplicates.Count; i++)
                {
                    for (int j = i + 1; j < listWithDuplicates.Count; )
                    {
                        if (Math.Abs(listWithDuplicates[i].X - listWithDuplicates[j].X) <= threshold &&
                            Math.Abs(listWithDuplicates[i].Y - listWithDuplicates[j].Y) <= threshold)
                            listWithDuplicates.RemoveAt(j);
                        else
                            ++j;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingShape.EraseDuplicates: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false with a value of 0.0 when the node has no attributes, the attribute is
        /// absent, parsing fails or an exception occurs (for example, from a null node).
        /// NumberStyles.Any with the invariant culture also accepts forms such as "1,000" (read as
        /// 1000) or "1e3".
        /// </summary>
        static public bool GetAttributeValue(XmlNode node, string attribute, out double value)
        {
            try
            {
                if (node.Attributes != null)
                {
                    XmlAttribute xmlAtt = node.Attributes[attribute];
                    if (xmlAtt != null)
                        return double.TryParse(xmlAtt.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingShape.GetAttributeValue: " + ex.Message);
            }

            value = 0.0;
            return false;
        }

        protected string GetAttributeValue(XmlNode node, string attribute)
        {
            try
            {
                if (node.Attributes != null)
                {
                    XmlAttribute xmlAtt = node.Attributes[attribute];
                    if (xmlAtt != null)
                        return xmlAtt.Value;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTHatchingShape.GetAttributeValue: " + ex.Message);
            }

            return "";
        }

        public abstract Vector3D GetCenter();
          
        public abstract XmlElement ToXmlElement(XmlDocument doc);

        /// <summary>
        /// The overrides here append points to the caller's list without clearing it. They return
        /// InvalidArguments for a null line or list.
        /// </summary>
        public abstract HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLine line, List<Vector3D> intersections);
       
    }
}
