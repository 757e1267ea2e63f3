/*
 * Stores an ordered list of 2D points as a hatching shape, and reads and writes them through a
 * space-separated "x,y" points attribute with the Y value negated in both directions. To intersect
 * a hatching line, it turns consecutive points into FTHatchingLineSegment edges, adds a closing
 * edge when isClosing is set and the ends differ, and collects each edge's hits.
 * ReplaceAllIntersectionsWithPolygonPoints calls ReplaceNextPolygonIntersectionWithPoints over and
 * over; each call asks GetNextInnerIntersection for the first crossing between two of the
 * polyline's own edges and inserts that point. GetNextInnerIntersection and
 * IdentifyIntersectingEdges both use CalculateIntersection, which scans edges from a given index.
 * All of them share the one _polygonPoints list, so indices found by one call hold only until the
 * next insertion.
 */
namespace FTLib
{
  using System;
  using System.Collections.Generic;
  using System.Xml;

  /// <summary>
  /// Object that represents a polyline used for hatching
  /// </summary>
  public class FTHatchingPolyline : FTHatchingShape
  {
    /// <summary>
    /// List of polygon points.
    /// </summary>
    private List<Vector3D> _polygonPoints;

    /// <summary>
    /// XML element name
    /// </summary>
    public const string XmlElementName = "polyline";

    /// <summary>
    /// Gets polygon points array
    /// </summary>
    public Vector3D[] PolygonPoints
    {
      // Builds a new array on every call with ToArray, so resizing the array or replacing its
      // entries does not change the stored list.
      get
      {
        Vector3D[] result = _polygonPoints.ToArray();
        return result;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the polyline is closed.
    /// </summary>
    public bool isClosing
    {
      // Left false by the array constructor and set to true by the XML constructor. It decides
      // whether a last-to-first edge takes part in intersection tests. ToXmlElement does not write
      // it.
      get;
      set;
    }

    /// <summary>
    /// Initializes a new instance of the FTHatchingPolyline class.
    /// </summary>
    /// <param name="polygonPoints">The points of the new polyline.</param>
    public FTHatchingPolyline(Vector3D[] polygonPoints)
    {
      // Copies the points one by one into a fresh list. A null argument gives an empty polyline
      // rather than a null list.
      this._polygonPoints = new List<Vector3D>();

      if (polygonPoints != null)
      {
        foreach (var point in polygonPoints)
        {
          this._polygonPoints.Add(point);
        }
      }
    }

    /// <summary>
    /// Clone FTHatchingPolyline 
    /// </summary>
    /// <returns></returns>
    public FTHatchingPolyline Clone()
    {
      // PolygonPoints returns a new array, so the clone gets its own list. Inserting points into
      // one polyline does not shift the other's points.
      FTHatchingPolyline plCopy = new FTHatchingPolyline(this.PolygonPoints);
      plCopy.isClosing = this.isClosing;

      return plCopy;
    }

    /// <summary>
    /// Initializes a new instance of the FTHatchingPolyline class from XmlNode
    /// </summary>
    /// <param name="circNode"></param>
    public FTHatchingPolyline(XmlNode circNode)
    {
      this._polygonPoints = new List<Vector3D>();

      string pointsStr = this.GetAttributeValue(circNode, "points");
      // Pairs are separated by single spaces and the two values by a comma. For example, "10,20
      // 30,-5" is stored as (10,-20) and (30,5). A pair without exactly two comma-separated parts,
      // such as "1,2,3" or an empty piece from a double space, is skipped.
      string[] pointsVal = pointsStr.Split(' ');

      if (pointsVal.Length > 0)
      {
        foreach (string pair in pointsVal)
        {
          string[] pointValues = pair.Split(',');
          if (pointValues.Length == 2)
          {
            double px = 0;
            if (!double.TryParse(pointValues[0], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out px))
            {
              // An unparseable X value becomes 0 instead of dropping the point.
              px = 0;
            }

            double py = 0;
            if (double.TryParse(pointValues[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out py))
            {
              // Stored Y is the negated file value, so the Y axis of the XML point list is flipped
              // on read. ToXmlElement negates Y back when writing.
              py *= -1;
            }
            else
            {
              // An unparseable Y value becomes 0, and no negation is applied to it.
              py = 0;
            }
            this._polygonPoints.Add(new Vector3D(px, py));
          }
        }
      }

      // Every polyline read from XML is treated as closed, because the attribute has no field for
      // it.
      this.isClosing = true;
    }

    public Vector3D GetPolygonPoint(int index)
    {
      // An index outside 0..Count-1 returns a default Vector3D instead of throwing, so callers
      // cannot tell a miss from a real point equal to that default.
      if (this._polygonPoints != null && index >= 0 && index < this._polygonPoints.Count)
      {
        var result = this._polygonPoints[index];
        return result;
      }

      var result1 = new Vector3D();
      return result1;
    }

    public override Vector3D GetCenter()
    {
      // Returns the first point, not an average of the points. An empty list gives a default
      // Vector3D.
      if (this._polygonPoints != null && this._polygonPoints.Count > 0)
      {
        var result = this._polygonPoints[0];
        return result;
      }

      var result1 = new Vector3D();
      return result1;
    }

    /// <summary>
    /// Calculate intersection points for Line and Polyline
    /// </summary>
    /// <returns>a flag indicating intersection status</returns>
    public override HatchIntersectionStatus CalculateIntersectionPoints(FTHatchingLine line, List<Vector3D> intersections)
    {
      if (line == null)
      {
        return HatchIntersectionStatus.InvalidArguments;
      }

      if (intersections == null)
      {
        return HatchIntersectionStatus.InvalidArguments;
      }

      try
      {
        List<FTHatchingLineSegment> edges = new List<FTHatchingLineSegment>();
        // Makes Count-1 open edges: point i to point i+1.
        for (int i = 0; i < this._polygonPoints.Count - 1; ++i)
        {
          edges.Add(new FTHatchingLineSegment(this._polygonPoints[i], this._polygonPoints[i + 1]));
        }

        // The closing edge is added only when the last and first points differ exactly in X or Y,
        // so a list that already repeats its first point gets no zero-length edge. On an empty
        // list, the index Count-1 throws, and the catch returns ExceptionOccurred.
        if (this.isClosing == true && (this._polygonPoints[this._polygonPoints.Count - 1].X != this._polygonPoints[0].X || this._polygonPoints[this._polygonPoints.Count - 1].Y != this._polygonPoints[0].Y))
        {
          edges.Add(new FTHatchingLineSegment(this._polygonPoints[this._polygonPoints.Count - 1], this._polygonPoints[0]));
        }

        // Hits are gathered here first and copied only after every edge succeeds, so an exception
        // leaves the caller's list untouched.
        List<Vector3D> localIntersections = new List<Vector3D>();

        HatchIntersectionStatus result = HatchIntersectionStatus.OK;
        foreach (FTHatchingLineSegment edge in edges)
        {
          // An edge reporting UnlimitedIntersections marks the result, but the loop keeps going,
          // so the single-point hits of the other edges are still collected.
          if (edge.CalculateIntersectionPoints(line, localIntersections) == HatchIntersectionStatus.UnlimitedIntersections)
          {
            result = HatchIntersectionStatus.UnlimitedIntersections;
          }
        }

        foreach (Vector3D intersection in localIntersections)
        {
          intersections.Add(intersection);
        }

        return result;
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in FTHatchingPolyline.CalculateIntersectionPoints : " + ex.Message);
        return HatchIntersectionStatus.ExceptionOccurred;
      }
    }

    /// <summary>
    /// Gets XmlElement with shape parameters
    /// </summary>
    /// <returns>XmlElement</returns>
    public override XmlElement ToXmlElement(XmlDocument doc)
    {
      // A null document gives a bare element from a throwaway document, with no points attribute.
      if (doc == null)
      {
        doc = new XmlDocument();
        XmlElement emptyMainElement1 = doc.CreateElement(XmlElementName);
        return emptyMainElement1;
      }

      XmlElement mainElement = doc.CreateElement(XmlElementName);
      try
      {
        XmlAttribute pointsAttribute = doc.CreateAttribute("points");

        if (this._polygonPoints != null && this._polygonPoints.Count > 0)
        {
          bool isFirst = true;
          foreach (Vector3D p in this._polygonPoints)
          {
            if (!isFirst)
            {
              pointsAttribute.Value += " ";
            }

            // Writes each point as "x,-y" in invariant culture, which undoes the negation done on
            // read. For example, a stored (10,-20) becomes "10,20".
            pointsAttribute.Value = pointsAttribute.Value + p.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + (0 - p.Y).ToString(System.Globalization.CultureInfo.InvariantCulture);
            isFirst = false;
          }
        }

        mainElement.Attributes.Append(pointsAttribute);
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in FTHatchingPolyline.ToXmlElement: " + ex.Message);
      }

      return mainElement;
    }

    public bool ReplaceAllIntersectionsWithPolygonPoints()
    {
      bool result = false;
      try
      {
        // The cap is fixed from the starting count. For example, 5 points allow 50 counted
        // replacements. ReplaceNextPolygonIntersectionWithPoints is evaluated before the cap
        // check, so it runs once more when the cap is reached.
        int maxIterations = this._polygonPoints.Count * 10;
        int i = 0;
        while (this.ReplaceNextPolygonIntersectionWithPoints() && i < maxIterations)
        {
          // The result is true only if at least one replacement happened inside the loop.
          result = true;
          ++i;
        }
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in FTHatchingPolyline.ReplaceAllIntersectionsWithPolygonPoints: " + ex.Message);
      }

      return result;
    }

    public bool IdentifyIntersectingEdges(FTHatchingShape hatchingLine, out int firstEdgeStart, out int firstEdgeEnd, out int secondEdgeStart, out int secondEdgeEnd)
    {
      firstEdgeStart = firstEdgeEnd = secondEdgeStart = secondEdgeEnd = 0;

      try
      {
        // Any shape other than FTHatchingLineSegment falls through and returns false with all four
        // indices at 0.
        if (hatchingLine is FTHatchingLineSegment)
        {
          FTHatchingLineSegment line = hatchingLine as FTHatchingLineSegment;
          int polygonIndex = 0;
          // The first search scans the polygon edges from index 0.
          if (this.CalculateIntersection(line, polygonIndex, out firstEdgeStart, out firstEdgeEnd, out var intersectionPoint))
          {
            if (firstEdgeEnd != 0)
            {
              polygonIndex = firstEdgeEnd;
            }
            else
            {
              // A first hit on the closing edge (end index 0) is rejected, because its end cannot
              // start the second search.
              return false;
            }

            // The second search starts at the first edge's end index, which is the next edge along
            // the list.
            if (this.CalculateIntersection(line, polygonIndex, out secondEdgeStart, out secondEdgeEnd, out intersectionPoint))
            {
              Vector3D PointS = line.A;
              Vector3D PointAL1 = this._polygonPoints[firstEdgeStart];
              Vector3D PointAL2 = this._polygonPoints[firstEdgeEnd];

              // This is the 2D cross product of the edge direction with (line.A - edge start). It
              // is negative when line.A lies clockwise of the edge.
              double value = (PointAL2.X - PointAL1.X) * (PointS.Y - PointAL1.Y) - (PointAL2.Y - PointAL1.Y) * (PointS.X - PointAL1.X);

              // Swapping the start and end indices leaves line.A on the non-negative side of each
              // returned edge. For example, edge (0,0)->(1,0) with line.A at (0,-1) gives 1*(-1) -
              // 0*0 = -1, so the pair is reversed.
              if (value < 0)
              {
                int tempInt = firstEdgeStart;
                firstEdgeStart = firstEdgeEnd;
                firstEdgeEnd = tempInt;
              }

              PointAL1 = this._polygonPoints[secondEdgeStart];
              PointAL2 = this._polygonPoints[secondEdgeEnd];

              value = (PointAL2.X - PointAL1.X) * (PointS.Y - PointAL1.Y) - (PointAL2.Y - PointAL1.Y) * (PointS.X - PointAL1.X);

              if (value < 0)
              {
                int tempInt = secondEdgeStart;
                secondEdgeStart = secondEdgeEnd;
                secondEdgeEnd = tempInt;
              }

              return true;
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in FTTriangulate.IdentifyIntersectingEdges: " + ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Replaces next intersection between hatching line and
    /// polygon by the pair of polygon points
    /// </summary>
    /// <returns>flag indicating successful replace</returns>
    private bool ReplaceNextPolygonIntersectionWithPoints()
    {
      try
      {
        int firstIndexInInters;
        int secondIndexInInters;
        int firstIndex;
        int secondIndex;
        Vector3D intersectionPoint;
        // firstIndexInInters and secondIndexInInters are the crossing segment's own indices;
        // firstIndex and secondIndex are the crossed edge's indices.
        if (this.GetNextInnerIntersection(out firstIndexInInters, out secondIndexInInters, out firstIndex, out secondIndex, out intersectionPoint))
        {
          int addedPoints = 0;

          ShPoint2DComparer comparer = new ShPoint2DComparer(3);

          // The first insertion splits the crossing segment. It is skipped when the segment's
          // start point already matches the crossing under ShPoint2DComparer.
          if (comparer.Compare(this._polygonPoints[firstIndexInInters], intersectionPoint) != 0)
          {
            this._polygonPoints.Insert(secondIndexInInters, intersectionPoint);
            addedPoints = 1;
          }

          // This index is read from the list after any first insertion has shifted it.
          if (comparer.Compare(this._polygonPoints[secondIndex], intersectionPoint) != 0)
          {
            if (secondIndex != 0)
            {
              // Adding addedPoints makes up for the earlier insertion, so the point lands just
              // before the crossed edge's end. For example, P0..P3 with P0-P1 crossing P2-P3 at X
              // gives P0,X,P1,P2,X,P3.
              this._polygonPoints.Insert(secondIndex + addedPoints, intersectionPoint);
            }
            else
            {
              // A crossed closing edge (end index 0) gets the point appended, which places it
              // between the last point and the first.
              this._polygonPoints.Add(intersectionPoint);
            }
          }

          return true;
        }

        return false;
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in FTHatchingPolyline.ReplaceNextPolygonIntersectionWithPoints: " + ex.Message);
        return false;
      }
    }

    private bool GetNextInnerIntersection(out int firstIndexInInters, out int secondIndexInInters, out int firstIndex, out int secondIndex, out Vector3D intersectionPoint)
    {
      firstIndexInInters = secondIndexInInters = firstIndex = secondIndex = 0;
      intersectionPoint = new Vector3D();
      // Fewer than four points returns false without searching.
      if (this._polygonPoints.Count < 4)
      {
        return false;
      }

      try
      {
        // Each segment i to i+1 is tested only against edges starting at i+1 or later, so each
        // pair is checked once and the first crossing found is returned.
        for (int i = 0; i < this._polygonPoints.Count - 1; ++i)
        {
          FTHatchingLineSegment line = new FTHatchingLineSegment(this._polygonPoints[i], this._polygonPoints[i + 1]);

          firstIndexInInters = i;
          secondIndexInInters = i + 1;

          if (this.CalculateIntersection(line, i + 1, out firstIndex, out secondIndex, out intersectionPoint))
          {
            return true;
          }
        }

        return false;
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in FTHatchingPolyline.GetNextInnerIntersection: " + ex.Message);
      }

      return false;
    }

    private bool CalculateIntersection(FTHatchingLineSegment line, int startingPolygonIndex, out int edgeStartIndex, out int edgeEndIndex, out Vector3D intersectionPoint)
    {
      edgeStartIndex = edgeEndIndex = 0;
      intersectionPoint = new Vector3D();
      try
      {
        // The edge indices are overwritten on each pass, so they have meaning only when true is
        // returned.
        for (int i = startingPolygonIndex; i < this._polygonPoints.Count; ++i)
        {
          FTHatchingLineSegment polyEdge = null;

          if (i < this._polygonPoints.Count - 1)
          {
            polyEdge = new FTHatchingLineSegment(this._polygonPoints[i], this._polygonPoints[i + 1]);
            edgeStartIndex = i;
            edgeEndIndex = i + 1;
          }
          else
          {
            // The last index stands for the closing edge, which is used only when the polyline is
            // closed and its ends differ.
            if (this.isClosing == true)
            {
              if (this._polygonPoints[this._polygonPoints.Count - 1].X != this._polygonPoints[0].X || this._polygonPoints[this._polygonPoints.Count - 1].Y != this._polygonPoints[0].Y)
              {
                polyEdge = new FTHatchingLineSegment(this._polygonPoints[this._polygonPoints.Count - 1], this._polygonPoints[0]);
                edgeStartIndex = this._polygonPoints.Count - 1;
                edgeEndIndex = 0;
              }
            }
          }

          if (polyEdge != null)
          {
            List<Vector3D> intersections = new List<Vector3D>();

            // Only the OK status with exactly one point is accepted, so edges with no hit or any
            // other status are skipped.
            if (line.CalculateIntersectionPoints(polyEdge, intersections) == HatchIntersectionStatus.OK)
            {
              if (intersections.Count == 1)
              {
                bool isOnPolygon = false;
                ShPoint2DComparer comparer = new ShPoint2DComparer(3);
                foreach (Vector3D point in this._polygonPoints)
                {
                  // A hit that matches any existing point under ShPoint2DComparer is ignored by
                  // default, so shared vertices do not count as crossings.
                  if (comparer.Compare(point, intersections[0]) == 0)
                  {
                    isOnPolygon = true;
                    break;
                  }
                }

                if (isOnPolygon)
                {
                  // Except when the hit equals line.A alone and lies on neither end of the edge;
                  // that touch is kept.
                  if (comparer.Compare(line.A, intersections[0]) == 0 && comparer.Compare(line.B, intersections[0]) != 0 && comparer.Compare(polyEdge.A, intersections[0]) != 0 && comparer.Compare(polyEdge.B, intersections[0]) != 0)
                  {
                    isOnPolygon = false;
                  }

                  // Also kept when the hit equals only the edge's end point B and neither end of
                  // the line.
                  if (comparer.Compare(polyEdge.B, intersections[0]) == 0 && comparer.Compare(polyEdge.A, intersections[0]) != 0 && comparer.Compare(line.A, intersections[0]) != 0 && comparer.Compare(line.B, intersections[0]) != 0)
                  {
                    isOnPolygon = false;
                  }
                }

                if (!isOnPolygon)
                {
                  intersectionPoint = intersections[0];
                  return true;
                }
              }
            }
          }
        }

        return false;
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in FTHatchingPolyline.CalculateIntersection: " + ex.Message);
      }

      return false;
    }
  }
}
