/*
 * Splits a closed x-y contour into triangles and returns them as a flat point list, three points
 * per triangle. Process runs the plain ear cut on the whole contour and also a hatching-based
 * split, then keeps one of the two results. In the split, self-intersections of a cloned polyline
 * become vertices. Hatching lines at two angles are cut against the contour, and the edges each
 * line hits are grouped. Groups are reordered into chains, closed chains are taken out and ear-cut
 * one by one, and unclosed groups are merged pair by pair for a bounded number of passes. Each
 * stage catches, traces and swallows its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FTLib
{
    /// <summary>
    /// Provides a class to triangulate a polyline by use of a 2D ear cutting algorithm.
    /// In addition, hatching lines are used to split off partial contours and to apply the ear cutting algorithm to each separately.
    /// </summary>
    public static class FTTriangulate
    {
        /// <summary>
        /// Returns true whenever no exception escapes, even if the ear cut itself returned false.
        /// The caller reads result in groups of three points.
        /// </summary>
        public static bool Process(List<CPoint> contour, out List<CPoint> result)
        {
            result = new List<CPoint>();

            try
            {
                // Calculate triangulate contour.
                bool earCutRet = CFaceTriangulate.Process(contour, out List<CPoint> earCutResult);

                // Calculation by use of hatching lines.
                bool plTriangRet = TriangulatePolyline(contour, out List<CPoint> plTriangResult);

                // Use hatching lines version only if it gives a valid result and the number of vertices is not lower.
                if (plTriangRet && plTriangResult.Count >= earCutResult.Count)
                {
                    // A tie favours the hatching result. For example, 12 points from both paths
                    // (four triangles each) picks the hatching triangles.
                    result = plTriangResult;
                    return true;
                }
                else
                {
                    // Used even when the ear cut stopped early. In that case earCutResult holds
                    // only the triangles cut before CFaceTriangulate.Process gave up, and it is
                    // empty for fewer than three input points.
                    result = earCutResult;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.Process: " + ex.Message);
            }
            // Reached only after an exception, so result is still the empty list created above.
            return false;
        }


        /// <summary>
        /// Ear-cuts each sub-polygon found by hatching and concatenates their triangles into one
        /// flat list.
        /// </summary>
        private static bool TriangulatePolyline(List<CPoint> contour, out List<CPoint> result)
        {
            result = new List<CPoint>();
            try
            {
                List<Vector3D> contour3D = new List<Vector3D>();
                foreach (CPoint pt in contour)
                    contour3D.Add(new Vector3D(pt.x(), pt.y()));
                // FTHatchingPolyline is built from Vector3D points, so the CPoints are copied
                // field by field and converted back to CPoints for each sub-polygon.
                FTHatchingPolyline originalPolyline = new FTHatchingPolyline(contour3D.ToArray());
                originalPolyline.isClosing = true;

                // Compute polygon edge sets
                List<FTHatchingPolyline> validPolygons = DetermineValidPolygonsViaHatching(originalPolyline);

                foreach (FTHatchingPolyline validPolygon in validPolygons)
                {
                    List<CPoint> subContour = new List<CPoint>();

                    foreach (Vector3D vec in validPolygon.PolygonPoints)
                        subContour.Add(new CPoint(vec.X, vec.Y));

                    List<CPoint> subTriangulation = new List<CPoint>();
                    // A sub-polygon whose ear cut returns false contributes nothing, even if some
                    // of its triangles were already cut into subTriangulation.
                    if (CFaceTriangulate.Process(subContour, out subTriangulation))
                    {
                        foreach (CPoint point in subTriangulation)
                            result.Add(point);
                    }
                }
                // True even when no sub-polygon was found. The empty result then wins in Process
                // only if the ear-cut result is also empty.
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.TriangulatePolyline: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Turns the contour into a list of closed sub-polygons. On exception it returns the
        /// polygons gathered so far, which may be none.
        /// </summary>
        private static List<FTHatchingPolyline> DetermineValidPolygonsViaHatching(FTHatchingPolyline originalPolyline)
        {
            List<FTHatchingPolyline> validPolygons = new List<FTHatchingPolyline>();
            // Intersection replacement changes the clone only. The original stays intact for the
            // fallback below and as the outline the hatching lines are built from.
            FTHatchingPolyline polyline = originalPolyline.Clone();
            try
            {
                if (!polyline.ReplaceAllIntersectionsWithPolygonPoints())
                {
                    // If intersections cannot be replaced, the whole contour is the only polygon,
                    // so TriangulatePolyline ear-cuts it just as the plain path does.
                    validPolygons.Add(originalPolyline);
                    return validPolygons;
                }
                // Create hatching lines.
                List<FTHatchingShape> hatchingLines = CalculateHatchingLines(originalPolyline);

                // Determine set of unqieue polygon edges.
                // Each one of these sets is a potential valid polygon.
                List<List<FTTriangulate.EdgeIndexPair>> polygonVertexIndexesList = GetPolygonEdgesEnclosedByHatchingLines(polyline, hatchingLines);

                // Compute point order of the polygon vertices for one grid cell.
                int loopCount = polygonVertexIndexesList.Count * 4;
                // Each pass reorders, extracts closed chains and merges one pair of groups. The
                // bound is four passes per initial group, for example 12 passes for 3 groups.
                int loopIndex = 0;

                // Stops early once every group has been turned into a polygon or merged away.
                // Groups still left after the last pass are discarded.
                while (polygonVertexIndexesList.Count > 0 && loopIndex < loopCount)
                {
                    // Ccompute proper vertex indexes for the polygon lines. 
                    FindCorrectEdgeOrder(polyline, polygonVertexIndexesList);

                    // Copy polygon points to the final polygon list.
                    // Erase this polygon from polygonVertexIndexesList. If no polygons remain, return polygon list.
                    TransformIndexListsToPolylines(polyline, polygonVertexIndexesList, validPolygons);

                    // The last polygon points of polygon list[0] and polygon list[1]
                    // are added to polygon list[0].
                    MergeFirstTwoInvalidIndexLists(polyline, polygonVertexIndexesList);
                    loopIndex++;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.DetermineValidPolygonsViaHatching: " + ex.Message);
            }
            return validPolygons;
        }


        /// <summary>
        /// Builds two sets of hatching lines over the same outline and returns them in one list,
        /// with the 45 set first. On exception the list is empty, or partial if AddRange had
        /// started.
        /// </summary>
        private static List<FTHatchingShape> CalculateHatchingLines(FTHatchingPolyline originalPolyline)
        {
            List<FTHatchingShape> hatchingLines = new List<FTHatchingShape>();
            try
            {
                Hatching hatching = new Hatching();
                // The offset is doubled once on this instance, before either CreateHatching call,
                // so both sets use the doubled value.
                hatching.Offset *= 2.0;
                FTHatchingSymbol cs = new FTHatchingSymbol();
                cs.Outline.Add(originalPolyline);
                List<FTHatchingShape> l1 = new List<FTHatchingShape>();

                l1 = hatching.CreateHatching(cs, 45, 4.0);
                List<FTHatchingShape> l2 = new List<FTHatchingShape>();

                l2 = hatching.CreateHatching(cs, 0.0, 4.0);
                hatchingLines.AddRange(l1);
                hatchingLines.AddRange(l2);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.CalculateHatchingLines: " + ex.Message);
            }
            return hatchingLines;
        }


        /// <summary>
        /// Groups edge pairs: each hatching line that hits the polyline yields two edges, given as
        /// (edgeIdx0, edgeIdx1) and (edgeIdx2, edgeIdx3). Lines sharing an edge are put into the
        /// same group.
        /// </summary>
        private static List<List<FTTriangulate.EdgeIndexPair>> GetPolygonEdgesEnclosedByHatchingLines(
            FTHatchingPolyline polyline, List<FTHatchingShape> _hatchingLines)
        {
            List<List<FTTriangulate.EdgeIndexPair>> polygonVertexIndexesList = new List<List<FTTriangulate.EdgeIndexPair>>();
            try
            {
                for (int i = 0; i < _hatchingLines.Count; i++)
                {
                    int edgeIdx0 = 0, edgeIdx1 = 0, edgeIdx2 = 0, edgeIdx3 = 0;

                    // The hatching line must intersect with the polyline.
                    if (polyline.IdentifyIntersectingEdges(_hatchingLines[i], out edgeIdx0, out edgeIdx1, out edgeIdx2, out edgeIdx3))
                    {
                        // Indicates whether polygon starts a new list.
                        bool foundMatch = false;

                        // Check for each polygon whether one of the four polygon vertex indexes
                        // relates to the polygon contour. If yes, add all four indexes to the
                        // existing list. Else, create new polygon list.
                        for (int row = 0; row < polygonVertexIndexesList.Count && !foundMatch; row++)
                        {
                            // Pairs are ordered. Contains uses EdgeIndexPair.Equals, so (3, 4) and
                            // (4, 3) count as different edges.
                            FTTriangulate.EdgeIndexPair pn = new FTTriangulate.EdgeIndexPair(edgeIdx0, edgeIdx1);
                            FTTriangulate.EdgeIndexPair p01 = new FTTriangulate.EdgeIndexPair(edgeIdx2, edgeIdx3);

                            // Only the first group holding either pair is extended; the row loop
                            // stops once foundMatch is set. If the two pairs sit in two different
                            // groups, those groups stay separate here and may later be joined by
                            // MergeFirstTwoInvalidIndexLists.
                            if (polygonVertexIndexesList[row].Contains(pn))
                            {
                                if (!polygonVertexIndexesList[row].Contains(p01))
                                    polygonVertexIndexesList[row].Add(p01);
                                foundMatch = true;
                            }
                            else if (polygonVertexIndexesList[row].Contains(p01))
                            {
                                if (!polygonVertexIndexesList[row].Contains(pn))
                                    polygonVertexIndexesList[row].Add(pn);
                                foundMatch = true;
                            }
                        }

                        // Neither edge is known yet, so the line starts a new group holding both
                        // its edges in order.
                        if (!foundMatch)
                        {
                            List<FTTriangulate.EdgeIndexPair> newSequence = new List<FTTriangulate.EdgeIndexPair>();
                            newSequence.Add(new FTTriangulate.EdgeIndexPair(edgeIdx0, edgeIdx1));
                            newSequence.Add(new FTTriangulate.EdgeIndexPair(edgeIdx2, edgeIdx3));
                            polygonVertexIndexesList.Add(newSequence);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.GetPolygonEdgesEnclosedByHatchingLines: " + ex.Message);
            }
            return polygonVertexIndexesList;
        }


        /// <summary>
        /// Reorders each group so that each edge's end point is the start point of the edge after
        /// it, where such a follower exists. Points match when their coordinates agree after
        /// rounding to three decimals.
        /// </summary>
        private static void FindCorrectEdgeOrder(FTHatchingPolyline polyline, List<List<FTTriangulate.EdgeIndexPair>> polygonVertexIndexesList)
        {
            try
            {
                V3Comparer v3Comparer = new V3Comparer(3);

                for (int listIdx = 0; listIdx < polygonVertexIndexesList.Count; listIdx++)
                {
                    for (int posApPolyline = 0; posApPolyline < polygonVertexIndexesList[listIdx].Count - 1; posApPolyline++)
                    {
                        // The end point of the current edge. A later edge starting here is a
                        // candidate to follow it.
                        Vector3D vn = polyline.GetPolygonPoint(polygonVertexIndexesList[listIdx][posApPolyline].Second);

                        List<int> matches = new List<int>();
                        for (int i = posApPolyline + 1; i < polygonVertexIndexesList[listIdx].Count; i++)
                        {
                            if (v3Comparer.Compare(vn, polyline.GetPolygonPoint(polygonVertexIndexesList[listIdx][i].First)) == 0)
                                matches.Add(i);
                        }

                        int foundPos = -1;

                        if (matches.Count == 1)
                        {
                            // A single match already sitting at posApPolyline + 1 needs no move.
                            if (matches[0] > posApPolyline + 1)
                                foundPos = matches[0];
                        }
                        else if (matches.Count > 1)
                        {
                            // With several candidates, the one that turns least from the current
                            // direction is chosen. acos of the normalised dot product gives an
                            // angle from 0 to π.
                            Vector3D vInPath = polyline.GetPolygonPoint(polygonVertexIndexesList[listIdx][posApPolyline].Second) -
                                               polyline.GetPolygonPoint(polygonVertexIndexesList[listIdx][posApPolyline].First);
                            double bestangle = 99999.0;
                            int bestpos = 0;
                            for (int i = 0; i < matches.Count; i++)
                            {
                                Vector3D vove = polyline.GetPolygonPoint(polygonVertexIndexesList[listIdx][matches[i]].Second) -
                                    polyline.GetPolygonPoint(polygonVertexIndexesList[listIdx][matches[i]].First);
                                double angle = Math.Acos((vInPath * vove) / (vInPath.Length * vove.Length));
                                // An angle of exactly 0, meaning a straight continuation, is never
                                // chosen. NaN from a zero-length edge fails both tests. For
                                // example, candidates at 90° and 45° choose the 45° edge.
                                if (angle > 0.0 && angle < bestangle)
                                {
                                    bestangle = angle;
                                    bestpos = matches[i];
                                }
                            }
                            // bestpos starts at 0, which is never greater than posApPolyline + 1.
                            // So if no candidate qualified, nothing moves.
                            if (bestpos > posApPolyline + 1)
                                foundPos = bestpos;
                        }

                        if (foundPos > -1)
                        {
                            FTTriangulate.EdgeIndexPair eip = polygonVertexIndexesList[listIdx][foundPos];
                            polygonVertexIndexesList[listIdx].RemoveAt(foundPos);
                            // Moving the chosen edge to directly after the current one builds the
                            // chain step by step. Later positions then continue from it.
                            polygonVertexIndexesList[listIdx].Insert(posApPolyline + 1, eip);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.FindCorrectEdgeOrder: " + ex.Message);
            }
        }


        /// <summary>
        /// Moves each group that forms a closed chain into validPolygons. A group that closes
        /// before its last edge is cut at that point, and the rest is tested again.
        /// </summary>
        private static void TransformIndexListsToPolylines(
            FTHatchingPolyline polyline,
            List<List<FTTriangulate.EdgeIndexPair>> polygonVertexIndexesList,
            List<FTHatchingPolyline> validPolygons)
        {
            try
            {
                // Bounds the loop because a group whose prefix is removed is retried at the same
                // index without i advancing.
                int loopCount = polygonVertexIndexesList.Count * 4;
                int loopIndex = 0;
                int i = 0;
                while (i < polygonVertexIndexesList.Count && loopIndex < loopCount)
                {
                    int closingIndexInPolyline = 0;
                    if (IsClosedPolygon(polyline, polygonVertexIndexesList[i], out closingIndexInPolyline))
                    {
                        List<Vector3D> singlePolygon = new List<Vector3D>();

                        // Both end points of every edge are added, so chained edges A→B, B→C, C→A
                        // give A, B, B, C, C, A. Removing duplicates reduces this to A, B, C, A,
                        // and the repeated start point stays.
                        for (int col = 0; col <= closingIndexInPolyline; col++)
                        {
                            singlePolygon.Add(polyline.GetPolygonPoint(polygonVertexIndexesList[i][col].First));
                            singlePolygon.Add(polyline.GetPolygonPoint(polygonVertexIndexesList[i][col].Second));
                        }
                        EraseConsecutiveDuplicates(singlePolygon);
                        validPolygons.Add(new FTHatchingPolyline(singlePolygon.ToArray()));

                        // For example, a 6-edge group that closes at index 3 keeps edges 4 and 5
                        // as a shorter group at the same index i.
                        if (closingIndexInPolyline == polygonVertexIndexesList[i].Count - 1)
                            polygonVertexIndexesList.RemoveAt(i);
                        else
                            polygonVertexIndexesList[i].RemoveRange(0, closingIndexInPolyline + 1);
                    }
                    else
                        i++;
                    loopIndex++;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.TransformIndexListsToPolylines: " + ex.Message);
            }

        }

        /// <summary>
        /// Is a closed polygon.
        /// </summary>
        /// <param name="polyline">FTHatchingPolyline.</param>
        /// <param name="vertexIndexesList">List of Edge Index Pairs of the four segments of a grid cell.</param>
        /// <param name="closingIndexInPolyline"> Position where vertexIndexesList is closed </param>
        /// <returns>True/False.</returns>
        private static bool IsClosedPolygon(FTHatchingPolyline polyline, List<FTTriangulate.EdgeIndexPair> vertexIndexesList, out int closingIndexInPolyline)
        {
            // Default closing position is the last edge, kept when the chain closes only at its
            // end.
            closingIndexInPolyline = vertexIndexesList.Count - 1;
            try
            {
                Vector3D vStart = polyline.GetPolygonPoint(vertexIndexesList[0].First);
                V3Comparer v3Comparer = new V3Comparer(3);
                for (int i = 0; i < vertexIndexesList.Count - 1; i++)
                {
                    Vector3D v0 = polyline.GetPolygonPoint(vertexIndexesList[i].Second);
                    Vector3D v1 = polyline.GetPolygonPoint(vertexIndexesList[i + 1].First);

                    // Any break in the chain ends the test. The start of edge i + 1 must equal the
                    // end of edge i.
                    if (v3Comparer.Compare(v0, v1) != 0)
                        return false;

                    // Early closing is only checked from edge i + 1 = 2 onward, so the shortest
                    // closed prefix found this way has three edges.
                    if (i > 0)
                    {
                        Vector3D v2 = polyline.GetPolygonPoint(vertexIndexesList[i + 1].Second);
                        if (v3Comparer.Compare(vStart, v2) == 0)
                        {
                            closingIndexInPolyline = i + 1;
                            return true;
                        }
                    }
                }

                Vector3D v21 = vStart;
                Vector3D v22 = polyline.GetPolygonPoint(vertexIndexesList[vertexIndexesList.Count - 1].Second);

                // Reached when no earlier edge closed the chain. The last edge must end at the
                // start point. A single-edge group is tested only here, against its own start.
                if (v3Comparer.Compare(v21, v22) != 0)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.IsClosedPolygon: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Removes the later point of each adjacent pair within 0.001 on both axes and compares
        /// again at the same index. So a run of three near-equal points shrinks to one.
        /// </summary>
        private static void EraseConsecutiveDuplicates(List<Vector3D> _vertices)
        {
            try
            {
                int i = 0;
                // This absolute tolerance differs from the three-decimal rounding in V3Comparer.
                // For example, X values of 0.0004 and 0.0006 are duplicates here, yet they round
                // to 0.000 and 0.001 and compare unequal there.
                Double tolerance = 0.001;
                while (i < _vertices.Count - 1)
                {
                    if (Math.Abs(_vertices[i].X - _vertices[i + 1].X) <= tolerance &&
                        Math.Abs(_vertices[i].Y - _vertices[i + 1].Y) <= tolerance)
                        _vertices.RemoveAt(i + 1);
                    else
                        i++;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.EraseConsecutiveDuplicates: " + ex.Message);
            }
        }


        /// <summary>
        /// Joins the first pair of groups that GetMatchingEdgeLists reports as connected. It
        /// appends the second group's edges that are not already in the first, keeping their order.
        /// Fewer than two groups leaves the list unchanged.
        /// </summary>
        private static void MergeFirstTwoInvalidIndexLists(FTHatchingPolyline polyline, List<List<FTTriangulate.EdgeIndexPair>> polygonVertexIndexesList)
        {
            if (polygonVertexIndexesList.Count < 2)
                return;

            try
            {
                int L1 = 0, L2 = 0;
                GetMatchingEdgeLists(polyline, polygonVertexIndexesList, out L1, out L2);

                for (int posInL2 = 0; posInL2 < polygonVertexIndexesList[L2].Count; posInL2++)
                {
                    FTTriangulate.EdgeIndexPair eip = polygonVertexIndexesList[L2][posInL2];
                    if (!polygonVertexIndexesList[L1].Contains(eip))
                        polygonVertexIndexesList[L1].Add(eip);
                }
                // L2 is always greater than L1, so removing it does not shift L1.
                polygonVertexIndexesList.RemoveAt(L2);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in MergeFirstTwoInvalidIndexLists: " + ex.Message);
            }
        }


        /// <summary>
        /// Searches groups in order, then edges within each group, for the first end point in one
        /// group that equals a start point in any later group. It reports the two group indices. If
        /// nothing matches, or on exception, the defaults 0 and 1 are returned, so the first two
        /// groups are merged.
        /// </summary>
        private static void GetMatchingEdgeLists(FTHatchingPolyline polyline, List<List<FTTriangulate.EdgeIndexPair>> polygonVertexIndexesList, out int _L1, out int secondIndex)
        {
            _L1 = 0;
            secondIndex = 1;
            try
            {
                V3Comparer v3Comparer = new V3Comparer(3);
                for (int firstIndex = 0; firstIndex < polygonVertexIndexesList.Count - 1; firstIndex++)
                {
                    for (int k = 0; k < polygonVertexIndexesList[firstIndex].Count; k++)
                    {
                        Vector3D v11 = polyline.GetPolygonPoint(polygonVertexIndexesList[firstIndex][k].Second);

                        for (int L2 = firstIndex + 1; L2 < polygonVertexIndexesList.Count; L2++)
                        {
                            int k2 = 0;
                            while (k2 < polygonVertexIndexesList[L2].Count)
                            {
                                Vector3D v12 = polyline.GetPolygonPoint(polygonVertexIndexesList[L2][k2].First);
                                if (v3Comparer.Compare(v11, v12) == 0)
                                {
                                    _L1 = firstIndex;
                                    secondIndex = L2;
                                    return;
                                }
                                k2++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FTTriangulate.GetMatchingEdgeLists: " + ex.Message);
            }
        }


        /// <summary>
        /// Auxiliary Class EdgeIndexPair containing pairs of origin and target point indexes.
        /// </summary>
        private class EdgeIndexPair
        {
            /// <summary>
            /// Index of the origin point of an edge.
            /// </summary>
            public int First { get; private set; }

            /// <summary>
            /// Index of the target point of an edge.
            /// </summary>
            public int Second { get; private set; }

            /// <summary>
            /// Constructor initializing the two vertex indexes.
            /// </summary>
            /// <param name="first">First vertex index.</param>
            /// <param name="second">Second vertex index.</param>
            public EdgeIndexPair(int first, int second)
            {
                First = first;
                Second = second;
            }

            /// <summary>
            /// Swaps the two vertex indexes.
            /// </summary>
            public void SwapIndices()
            {
                // Reverses the edge direction. Since Equals compares the indices in order, a
                // swapped pair no longer equals its former value.
                int tmp = First;
                First = Second;
                Second = tmp;
            }

            /// <summary> 
            /// Determines whether objects are equal. 
            /// </summary> 
            public override bool Equals(object obj)
            {
                // Are the references the same? 
                if (ReferenceEquals(this, obj))
                    return true;

                // Is the object null or otherwise no EdgeIndexPair? 
                EdgeIndexPair other = obj as EdgeIndexPair;
                // Covers both a null argument and an object of another type, because the as cast
                // yields null for each.
                if (other == null)
                    return false;

                return (First == other.First) && (Second == other.Second);
            }

            /// <summary> 
            /// Returns hash code. 
            /// </summary> 
            public override int GetHashCode()
            {
                // XOR is symmetric, so (3, 4) and (4, 3) share a hash code but still compare
                // unequal. Equal pairs always hash alike.
                var hashCode = First.GetHashCode() ^ Second.GetHashCode();
                return hashCode;
            }
        }

    }
}
