/*
 * Turns a symbol described in XML into parallel hatch segments clipped to its outline. The XML
 * overloads of CreateHatching parse the symbol-layer whose ident matches SymbolLayer and the
 * component's rotation and scale, and the symbol overload starts from a ready symbol. Both then
 * start the sweep at the first shape's center and add lines outward on both sides. Each line keeps
 * only the stretches between crossings whose midpoints lie inside the outline. Results come back
 * as shapes, as XML element strings or as LineSegmentD values with Y negated. Most steps catch
 * exceptions, write them to Trace and return an empty or partial result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace FTLib
{
    public class Hatching
    {
        #region Properties
        public int MaxIterations { get; set; }        
        public int MaxEmptyIterations { get; set; }
        public string SymbolLayer { get; set; }
        /// <summary>
        /// Offset of the hatch lines (FTTriangulate doubles it); nothing in the first commit reads it or gives it a value
        /// other than the default (a plain member for a member code uses and no file holds).
        /// </summary>
        public double Offset { get; set; }
        #endregion

        #region Hatching Calculation Methods

        #region CreateHatching()
        /// <summary>
        /// With these defaults a sweep draws at most 1000 lines, each side ends after more than 5
        /// empty lines in a row, and only symbol-layer elements with ident "default" are read.
        /// </summary>
        public Hatching()
        {
            MaxIterations = 1000;
            MaxEmptyIterations = 5;
            SymbolLayer = "default";
        }               
        #endregion

        #region CreateHatching()

        /// <summary>
        /// Returns the hatching as LineSegmentD values. A spacing of zero or less gives an empty
        /// array without parsing, and any exception also yields an empty array.
        /// </summary>
        public LineSegmentD[] CreateHatching(string symbolXml, // symbol input data
                                                double degrees, // angle in degrees
                                                double spacing, // spacing in millimetres                                            
                                                bool connectEndPointsViaCenter) // connect end points via center to create arc in arc
        {
            try
            {
                LineSegmentD[] hatchingLines = new LineSegmentD[] {};

                if (spacing <= 0)
                {
                    return hatchingLines;
                }                

                FTHatchingSymbol hatchingSymbol = new FTHatchingSymbol();

                // create hatching
                List<FTHatchingShape> hatching = CreateHatching(symbolXml, degrees, spacing, connectEndPointsViaCenter, ref hatchingSymbol);               
                hatchingLines = CreateLineDOutput(hatching);                                                

                return hatchingLines;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.CreateHatching(short): " + ex.Message);
            }

            return new LineSegmentD[] {};
        }

        /// <summary>
        /// Returns each hatch shape as an XML element string. Each ref argument is overwritten only
        /// when the caller passes a non-null object, so passing null opts out of receiving the
        /// parsed symbol or the shape list.
        /// </summary>
        public string[] CreateHatching(string symbolXml, // symbol input data
                                                double degrees, // angle in degrees
                                                double spacing, // spacing in millimetres
                                                bool connectEndPointsViaCenter, // connect end points via center
                                                ref FTHatchingSymbol outrefSymbol, // instance of FTHatchingSymbol keeping all needed geometry
                                                ref List<FTHatchingShape> outrefHatching) // all shape elements - keeping all geometry and points needed for generating hatching (optional)
        {
            string[] hatchStrings = new string[] { };

            if (spacing <= 0)
            {
                return hatchStrings;
            }

            try
            {
                FTHatchingSymbol hatchingSymbol = new FTHatchingSymbol();

                // create hatching
                List<FTHatchingShape> hatching = CreateHatching(symbolXml, degrees, spacing, connectEndPointsViaCenter, ref hatchingSymbol);

                // prepare out references                             
                hatchStrings = CreateXmlOutput(hatching);

                if (outrefSymbol != null)
                {
                    outrefSymbol = hatchingSymbol;
                }

                if (outrefHatching != null)
                {
                    outrefHatching = hatching;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in string[] Hatching.CreateHatching(short): " + ex.Message);
            }

            return hatchStrings;
        }

        /// <summary>
        /// Parses the XML, starts the sweep at the first parsed shape's center and returns the
        /// clipped segments. outrefSymbol receives the parsed symbol only when it is not null. An
        /// exception leaves the empty list or whatever CalculateHatching had returned.
        /// </summary>
        public List<FTHatchingShape> CreateHatching(string symbolXml, // symbol input data
                                                double degrees, // angle in degrees
                                                double spacing, // spacing in millimetres
                                                bool connectEndPointsViaCenter, // connect end points via center
                                                ref FTHatchingSymbol outrefSymbol) // instance of FTHatchingSymbol keeping all needed geometry                                               
        {
            // list of shapes for hatching
            List<FTHatchingShape> hatching = new List<FTHatchingShape>();

            try
            {
                // parse XML input string to symbol
                FTHatchingSymbol hatchingSymbol = ParseXmlInput(symbolXml, connectEndPointsViaCenter);

                // define start point for hatching
                Vector3D startPoint = DefineStartPoint(hatchingSymbol);

                // create hatching
                hatching = CalculateHatching(hatchingSymbol, startPoint, degrees, spacing);

                if (outrefSymbol != null)
                {
                    outrefSymbol = hatchingSymbol;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.CreateHatching(long): " + ex.Message);
            }

            return hatching;            
        }        

        /// <summary>
        /// This variant takes an already built symbol and skips parsing. It has no spacing check of
        /// its own, so callers pass a positive spacing.
        /// </summary>
        public List<FTHatchingShape> CreateHatching(FTHatchingSymbol symbol, // instance of FTHatchingSymbol keeping all needed geometry
                                                double degrees, // angle in degrees
                                                double spacing) // spacing in millimetres
        {
            List<FTHatchingShape> hatching = new List<FTHatchingShape>();

            try
            {
                // define start point for hatching
                Vector3D startPoint = DefineStartPoint(symbol);

                // create hatching
                hatching = CalculateHatching(symbol, startPoint, degrees, spacing);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.CreateHatching(List<FTHatchingShape>, double, double): " + ex.Message);
            }

            return hatching;            
        }        
        #endregion

        #region ParseXmlInput()
        /// <summary>
        /// Builds the symbol from every child of each matching symbol-layer. Element names other
        /// than the seven handled shapes are ignored. A null string gives an empty symbol. An
        /// exception keeps whatever shapes were added before it.
        /// </summary>
        private FTHatchingSymbol ParseXmlInput(string symbolXml, // symbol input data
                                     bool connectEndPointsViaCenter) // if hatch should draw a connecting line between 2 end points of an arc, or should it draw line to the arc's center
        {
            FTHatchingSymbol symbol = new FTHatchingSymbol();

            if (symbolXml == null)
            {
                return symbol;
            }           

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(symbolXml);

                // XML paths: //symbol-layer[@ident="default"]/line
                //            //symbol-layer[@ident="default"]/rect
                //            //symbol-layer[@ident="default"]/circle

                XmlNodeList nodeListSymbolLayers = xmlDoc.SelectNodes("//symbol-layer");

                if (nodeListSymbolLayers.Count > 0)
                {
                    foreach (XmlNode nodeLayer in nodeListSymbolLayers)
                    {
                        // Layers are skipped unless IsDefaultSymbolLayer matches. Several matching
                        // layers all add to the same outline.
                        if (!IsDefaultSymbolLayer(nodeLayer))
                        {
                            continue;
                        }

                        foreach (XmlNode nodeShape in nodeLayer.ChildNodes)
                        {
                            // FTHatchingShape type defines the family of shape elements

                            string shapeElementName = nodeShape.LocalName;

                            // Matching is on LocalName, so a namespace prefix on the element does
                            // not matter.
                            switch (shapeElementName)
                            {                                    
                                case "line":
                                    symbol.Outline.Add(new FTHatchingLineSegment(nodeShape));
                                    break;                                                                                                                       
                                case "rect":
                                    symbol.Outline.Add(new FTHatchingRectangle(nodeShape));
                                    break;

                                case "circle":
                                    symbol.Outline.Add(new FTHatchingCircle(nodeShape));
                                    break;

                                case "arc":
                                    symbol.Outline.Add(new FTHatchingArc(nodeShape));
                                    break;

                                case "ellipse":
                                    symbol.Outline.Add(new FTHatchingEllipse(nodeShape));
                                    break;

                                case "ellipse-arc":
                                    symbol.Outline.Add(new FTHatchingEllipseArc(nodeShape));
                                    break;

                                case "polyline":
                                    symbol.Outline.Add(new FTHatchingPolyline(nodeShape));
                                    break;
                            }
                        }
                    }

                    // flatten out shapes that were not affected by the connectViaPointCenter and don't cause trouble in hatching calculations 
                    // if there are more than 1 shape, otherwise leave as it is

                    if (symbol.Outline.Count > 1)
                    {
                        // With several shapes, arc-like shapes have their closing (UseAngleRange, isClosing) cleared.
                        foreach (FTHatchingShape shape in symbol.Outline)
                        {
                            if (shape is FTHatchingArc)
                            {
                                // flatten out
                                ((FTHatchingArc)shape).UseAngleRange = false;
                            }
                            if (shape is FTHatchingEllipseArc)
                            {
                                // flatten out
                                ((FTHatchingEllipseArc)shape).UseAngleRange = false;
                            }
                            if (shape is FTHatchingPolyline)
                            {
                                // flatten out
                                ((FTHatchingPolyline)shape).isClosing = false;
                            }
                        }
                    } else
                    {
                        // ignore most of the shapes
                        foreach (FTHatchingShape shape in symbol.Outline)
                        {
                            // This branch runs with zero or one shape. Only then does
                            // connectEndPointsViaCenter reach an arc, as CountCenterIntersections,
                            // and a lone polyline keeps its isClosing.
                            if (shape is FTHatchingArc)
                            {
                                ((FTHatchingArc)shape).CountCenterIntersections = connectEndPointsViaCenter;
                            }
                            if (shape is FTHatchingEllipseArc)
                            {
                                ((FTHatchingEllipseArc)shape).CountCenterIntersections = connectEndPointsViaCenter;
                            }
                        }
                    }
                }

                // This is read whether or not any layer matched. Only the first component element
                // is used. An attribute for which GetAttributeValue returns false leaves its
                // default: rotation 0, scale 1.
                XmlNode nodeComponent = xmlDoc.SelectSingleNode("//component");
                if (nodeComponent != null)
                {                    
                    double rotation;
                    if (FTHatchingShape.GetAttributeValue(nodeComponent, "rotation", out rotation))
                    {
                        symbol.Rotation = rotation;
                    }

                    double scaleX;
                    if (FTHatchingShape.GetAttributeValue(nodeComponent, "scale-x", out scaleX))
                    {
                        symbol.ScaleX = scaleX;
                    }

                    double scaleY;
                    if (FTHatchingShape.GetAttributeValue(nodeComponent, "scale-y", out scaleY))
                    {
                        symbol.ScaleY = scaleY;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.ParseXmlInput: " + ex.Message);
            }

            return symbol;
        }

        /// <summary>
        /// The ident is compared with the SymbolLayer property, not a fixed string, and case is
        /// ignored, so ident "DEFAULT" matches the default setting. Layers without child nodes or
        /// without an ident attribute never match.
        /// </summary>
        private bool IsDefaultSymbolLayer(XmlNode node)
        {
            try
            {
                if (node.HasChildNodes && node.Attributes != null && node.Attributes["ident"] != null &&
                    string.Equals(node.Attributes["ident"].Value, SymbolLayer, StringComparison.OrdinalIgnoreCase))
                {
                    return true;                    
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.IsDefaultSymbolLayer: " + ex.Message);
            }
            return false;
        }
        #endregion

        #region DefineStartPoint()
        /// <summary>
        /// The sweep origin is the center of the first outline shape only. A null symbol or an
        /// empty outline gives a default-constructed Vector3D.
        /// </summary>
        private Vector3D DefineStartPoint(FTHatchingSymbol symbol)
        {
            Vector3D startPoint = new Vector3D();

            try
            {
                if (symbol == null || symbol.Outline.Count == 0)
                {
                    return startPoint;
                }

                return symbol.Outline[0].GetCenter();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.DefineStartPoint: " + ex.Message);
            }

            return startPoint;
        }
        #endregion

        #region CalculateHatching()
        /// <summary>
        /// Step 0 is a line through startPoint, and steps 1, 2 and so on move it sideways by
        /// spacing each. Lines stop on one side after more than MaxEmptyIterations consecutive
        /// lines meet no shape. The sweep then restarts at step 1 on the other side and ends under
        /// the same condition there. MaxIterations caps the total over both sides.
        /// </summary>
        private List<FTHatchingShape> CalculateHatching(FTHatchingSymbol symbol, Vector3D startPoint, double degrees, double spacing)
        {
            // create hatching
            List<FTHatchingShape> hatching = new List<FTHatchingShape>();

            try
            {
                int step = 0;
                bool directionPositive = true;

                int iterations = 0, iterationsFor2ForColumns = 0;
                while (iterations < MaxIterations)
                {
                    var line = CreateHatchingLine(startPoint, degrees, spacing, step, directionPositive,
                                                   symbol.Rotation,
                                                   symbol.ScaleX,
                                                   symbol.ScaleY);
                    List<Vector3D> intersectionPoints = new List<Vector3D>();

                    foreach (FTHatchingShape shape in symbol.Outline)
                    {
                        // for each element in hatching symbol, count and collect crossing points 
                        shape.CalculateIntersectionPoints(line, intersectionPoints);
                    }

                    // A duplicate crossing would shift the pairing below by one and turn an inside
                    // stretch into a gap.
                    FTHatchingShape.EraseDuplicates(intersectionPoints, 0.001);

                    // A single crossing neither resets nor advances the empty-line counter, and no
                    // segment is made from it.
                    if (intersectionPoints.Count > 1)
                    {
                        // Sorting with ShPoint2DComparer lets consecutive entries be paired.
                        intersectionPoints.Sort(new ShPoint2DComparer(5));

                        // Pairs are (0,1), (2,3) and so on, and with an odd count the last point
                        // is left unpaired. Example: a line across a ring of two concentric
                        // circles gives four points. The pairs cover the two ring parts, and the
                        // hole between points 1 and 2 is never tested.
                        for (int i = 0; i < intersectionPoints.Count - 1; i += 2)
                        {
                            Vector3D middlePoint = new Vector3D((intersectionPoints[i].X + intersectionPoints[1 + i].X) / 2.0,
                                                          (intersectionPoints[i].Y + intersectionPoints[1 + i].Y) / 2.0);
                            // The midpoint test drops pairs that span outside the outline, which
                            // happens when the sorted crossings do not alternate between entry and
                            // exit.
                            if (IsPointInsideSymbol(symbol.Outline, middlePoint))
                            {
                                hatching.Add(new FTHatchingLineSegment(intersectionPoints[i], intersectionPoints[1 + i]));
                            }
                        }
                        iterationsFor2ForColumns = 0;
                    }
                    else if (intersectionPoints.Count == 0)
                    {
                        iterationsFor2ForColumns++;
                    }

                    // With MaxEmptyIterations 5 the counter reaches 6 on the sixth empty line in a
                    // row. On the positive side this flips the direction and restarts at step 1,
                    // because step 0 was already drawn. On the negative side it ends the loop.
                    if (iterationsFor2ForColumns > MaxEmptyIterations)
                    {
                        if (directionPositive)
                        {
                            directionPositive = false;                           
                            step = 1;
                            iterationsFor2ForColumns = 0;
                        } else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Step only advances when the direction is not switching, so after a
                        // switch the next line drawn is step 1.
                        step++;
                    }

                    // This counts every pass on both sides, so MaxIterations bounds the whole
                    // sweep rather than each side.
                    iterations++;
                }                
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.CalculateHatching: " + ex.Message);
            }

            return hatching;
        }

        /// <summary>
        /// Builds hatch line number step. The angle is taken relative to the component rotation.
        /// The direction is divided by the scales and renormalized so the line shows at degrees
        /// once the component scale is applied. Example: if 45° gives (0.707, 0.707), ScaleX 2 and
        /// ScaleY 1 turn it into (0.354, 0.707), normalized to about (0.447, 0.894).
        /// </summary>
        private FTHatchingLine CreateHatchingLine(Vector3D startPoint, double degrees, double spacing, int step, 
                                               bool directionPositive, double outlineRotation, double outlineScaleX, double outlineScaleY)
        {
            FTHatchingLine line = new FTHatchingLine(startPoint, degrees - outlineRotation);

            var newUnitVector = new Vector3D(line.Direction.X / outlineScaleX, line.Direction.Y / outlineScaleY);

            newUnitVector.Normalize();            
            line.Direction = newUnitVector;            

            // Step 3: Define the attractor for our new (shifted) start point            
            Vector3D attractor = new Vector3D();

            // Step 3a: Find the orthogonal attractor vector V' for our step vector            
            if (directionPositive)
            {
                // The positive side moves along the direction turned a quarter left, (-y, x). The
                // negative side uses the opposite vector.
                attractor.X = -1 * line.Direction.Y;
                attractor.Y = line.Direction.X;
            }
            else
            {
                attractor.X = line.Direction.Y;
                attractor.Y = -1 * line.Direction.X;
            }

            // Step 3b: scale it by k*spacing (where k - number of stepas made so far)            
            attractor.Scale(step * spacing / attractor.Length);

            // Step 3c: apply scaling of a hatching component to V'
            attractor.X /= Math.Abs(outlineScaleX);
            attractor.Y /= Math.Abs(outlineScaleY);

            // Step 4: Make a hatching line by moving start point along V'
            Vector3D shiftedStartPoint = new Vector3D(startPoint.X + attractor.X,
                                                startPoint.Y + attractor.Y);

            // The shift is step × spacing along the perpendicular, then divided per axis by the
            // absolute scales. Example: step 3, spacing 5 and perpendicular (-0.894, 0.447) give
            // (-13.4, 6.7), and ScaleX 2, ScaleY 1 reduce that to (-6.7, 6.7). Step 0 gives no
            // shift.
            line.StartPoint = shiftedStartPoint;

            return line;
        }

        /// <summary>
        /// Ray-casting test: a line is cast through point and only crossings at or right of it are
        /// counted, and an odd count means inside. Example: a midpoint inside a rectangle has only
        /// the right edge at X ≥ point.X, so the count is 1 and the point is inside.
        /// </summary>
        private bool IsPointInsideSymbol(List<FTHatchingShape> symbol,
                                         Vector3D point)
        {
            if (symbol == null || symbol.Count == 0)
            {
                return false;
            }

            try
            {
                bool pointOnBorder = false;

                int tryCount = 0;
                Random random = new Random();

                // If any shape reports UnlimitedIntersections, the line runs along a border and
                // its count is not used, so the test retries. After three such tries false is
                // returned.
                while (!pointOnBorder && tryCount < 3)
                {
                    pointOnBorder = true;

                    // cast random vector. 
                    // cast vector along X only for 1st try
                    FTHatchingLine vector;
                    if (tryCount == 0)
                    {
                        vector = new FTHatchingLine(point, 0);
                    }
                    else
                    {
                        // Retries use a random angle below 60°, so the line still heads rightward
                        // and the X ≥ point.X filter keeps one half of it.
                        vector = new FTHatchingLine(point,
                                                    random.NextDouble() * 60.0);
                    }

                    // intersect vector with all lines and curves
                    List<Vector3D> intersectionPoints = new List<Vector3D>();                    
                    foreach (FTHatchingShape shape in symbol)
                    {
                        if (shape.CalculateIntersectionPoints(vector, intersectionPoints) == FTHatchingShape.HatchIntersectionStatus.UnlimitedIntersections)
                        {
                            pointOnBorder = false;
                        }
                    }

                    // count how many intersections are to the right from the origin of vector
                    int counter = 0;
                    foreach (Vector3D p in intersectionPoints)
                    {
                        if (p.X >= point.X)
                        {
                            counter++;
                        }
                    }

                    if (pointOnBorder)
                    {
                        return ((counter % 2) == 0 ? false : true);
                    }

                    tryCount++;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.IsPointInsideSymbol: " + ex.Message);
            }

            return false;
        }
        #endregion

        #region OUTPUT
        #region CreateXmlOutput()        
        /// <summary>
        /// Each shape's ToXmlElement result becomes its OuterXml string, in hatching order, with
        /// one array slot per shape.
        /// </summary>
        private string[] CreateXmlOutput(List<FTHatchingShape> hatching)
        {
            string[] hatchingStrOut = new string[hatching.Count];

            try {
                XmlDocument nodeofIllustratedProduct = new XmlDocument(); // just to have the scope of creating XML elements
                List<XmlElement> elements = new List<XmlElement>();
                foreach (FTHatchingShape ln in hatching)
                {
                    elements.Add(ln.ToXmlElement(nodeofIllustratedProduct));
                }

                for (var i1 = 0; i1 < elements.Count; i1++)
                {
                    hatchingStrOut[i1] = elements[i1].OuterXml;
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.CreateXmlOutput : " + ex.Message);
            }

            return hatchingStrOut;
        }
        #endregion

        #region CreateLineDOutput()
        /// <summary>
        /// Only FTHatchingLineSegment shapes are converted, and any other shape type is skipped.
        /// Both Y values are negated, so a segment from (2, 3) to (4, 5) becomes (2, -3) to (4,
        /// -5).
        /// </summary>
        private LineSegmentD[] CreateLineDOutput(List<FTHatchingShape> hatching)
        {
            LineSegmentD[] hatchingLines = new LineSegmentD[] { };

            try
            {                
                List<LineSegmentD> hatchingLinesList = new List<LineSegmentD>();

                foreach (FTHatchingShape shape in hatching)
                {
                    if (shape is FTHatchingLineSegment)
                    {
                        FTHatchingLineSegment lineSegment = shape as FTHatchingLineSegment;  // LineDLib works opposite to hatching code

                        // [ '<Line XStart="0" YStart="0" XEnd="3" YEnd="3" LineType="MAIN_LINE"/>' ]

                        hatchingLinesList.Add(new LineSegmentD(lineSegment.A.X, -lineSegment.A.Y, lineSegment.B.X, -lineSegment.B.Y));
                    }
                }

                hatchingLines = hatchingLinesList.ToArray();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in Hatching.CreateLineDOutput : " + ex.Message);
            }

            return hatchingLines;
        }
        #endregion
        #endregion

        #endregion
    }   
}
