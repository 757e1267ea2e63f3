/*
 * Finds the points where the circuit's connection lines cross one another and indexes them by row
 * and by column, so each row or column lookup gives its crossing points in a fixed sorted order.
 * Lines are first spread into a grid of 100-unit cells, and only lines that share a cell are
 * tested against each other. Three further members work on whole components instead: one runs
 * _f3935_ over a component list and flags changes, one picks the text frame style for the object
 * ID display, and one forwards to a wider _f316d_ overload with a fresh ReferenceTree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Policy;
using System.Windows.Forms;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Returns true only when at least one crossing is found, after filling the four ref
        /// dictionaries. With no crossings it returns false and leaves them untouched. If an
        /// exception is thrown, all four are set to null. hasDirectLines is only ever set to true
        /// here, never reset, so callers must clear it beforehand.
        /// </summary>
        public bool _f3154_(long scope, ref Dictionary<int, List<Point>> rowsForward, ref Dictionary<int, List<Point>> rowsBackward, ref Dictionary<int, List<Point>> columnsForward, ref Dictionary<int, List<Point>> columnsBackward, ref bool hasDirectLines)
        {
            try
            {
                List<Point> crossings = new List<Point>();
                // Maps a grid cell, meaning coordinates divided by 100, to every line whose
                // bounding box reaches into that cell.
                Dictionary<Point, List<Line>> cells = new Dictionary<Point, List<Line>>();
                List<FTConnector> connectors = new List<FTConnector>();
                foreach (FTComponent component in Components)
                {
                    if (!_fea2_(component, scope))
                    {
                        continue;
                    }
                    foreach (FTConnector connector in component.GetAllConnectors(connectors))
                    {
                        // Connectors without a line draw nothing that could cross, so they are
                        // skipped.
                        if (connector.line == null)
                        {
                            continue;
                        }
                        // With _f3458_ set, the connection is treated as one straight segment
                        // between the centers of this connector and the one it connects to,
                        // ignoring any stored bends.
                        if (connector.line.GraphProps._f3458_)
                        {
                            hasDirectLines = true;
                            LineSegmentD segment = new LineSegmentD(connector.Center, connector.connection.Center);
                            Line line = segment.ToLine();
                            int minX = Math.Min(line.p1.X, line.p2.X);
                            int maxX = Math.Max(line.p1.X, line.p2.X);
                            int minY = Math.Min(line.p1.Y, line.p2.Y);
                            int maxY = Math.Max(line.p1.Y, line.p2.Y);
                            // Every cell in the line's bounding box gets the line. For example,
                            // (150,20) to (320,250) covers cellX 1..3 and cellY 0..2, so nine
                            // cells. Integer division truncates toward zero, so -50 and 50 both
                            // land in cell 0.
                            for (int cellX = minX / 100; cellX <= maxX / 100; cellX++)
                            {
                                for (int cellY = minY / 100; cellY <= maxY / 100; cellY++)
                                {
                                    Point cell = new Point(cellX, cellY);
                                    if (!cells.ContainsKey(cell))
                                    {
                                        cells.Add(cell, new List<Line>());
                                    }
                                    cells[cell].Add(line);
                                }
                            }
                        }
                        else
                        {
                            // Each index from 1 up to _f3473_ minus one yields one segment of the
                            // routed line through _f347e_.
                            for (int index = 1; index < connector.line._f3473_; index++)
                            {
                                LineSegmentD part = connector.line._f347e_(index);
                                LineSegmentD segment = new LineSegmentD(part.p1, part.p2);
                                Line piece = segment.ToLine();
                                int width = Math.Abs(piece.p1.X - piece.p2.X);
                                int height = Math.Abs(piece.p1.Y - piece.p2.Y);
                                // Zero-length segments are dropped, because they have no extent to
                                // cross anything.
                                if (width > 0 || height > 0)
                                {
                                    int left = Math.Min(piece.p1.X, piece.p2.X);
                                    int right = Math.Max(piece.p1.X, piece.p2.X);
                                    int top = Math.Min(piece.p1.Y, piece.p2.Y);
                                    int bottom = Math.Max(piece.p1.Y, piece.p2.Y);
                                    // Each end is pulled in by 2 along every axis the segment
                                    // spans, so segments that merely touch at a shared end or bend
                                    // fall outside each other's box. For example,
                                    // (100,50)-(300,50) becomes (102,50)-(298,50).
                                    if (width > 0)
                                    {
                                        left += 2;
                                        right -= 2;
                                    }
                                    if (height > 0)
                                    {
                                        top += 2;
                                        bottom -= 2;
                                    }
                                    // The piece is rebuilt from the shrunken box corners, and
                                    // these new coordinates are what get bucketed and later
                                    // intersected.
                                    piece = new Line(left, top, right, bottom);
                                    for (int cellX = left / 100; cellX <= right / 100; cellX++)
                                    {
                                        for (int cellY = top / 100; cellY <= bottom / 100; cellY++)
                                        {
                                            Point cell = new Point(cellX, cellY);
                                            if (!cells.ContainsKey(cell))
                                            {
                                                cells.Add(cell, new List<Line>());
                                            }
                                            cells[cell].Add(piece);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                foreach (Point cell in cells.Keys)
                {
                    List<Line> lines = cells[cell];
                    // A cell holding a single line cannot produce a crossing. Cells with more
                    // lines have every unordered pair tested once.
                    if (lines.Count > 1)
                    {
                        for (int first = 0; first < lines.Count; first++)
                        {
                            Line firstLine = lines[first];
                            for (int second = first + 1; second < lines.Count; second++)
                            {
                                Line secondLine = lines[second];
                                // The intersection point counts only if it lies inside both lines'
                                // bounding boxes, with the edges included. This check limits the
                                // hit to the actual segments.
                                PointD hit = GeometryMath.IntersectLines(firstLine, secondLine);
                                bool onFirst = hit.X >= Math.Min(firstLine.p1.X, firstLine.p2.X)
                                    && hit.X <= Math.Max(firstLine.p1.X, firstLine.p2.X)
                                    && hit.Y >= Math.Min(firstLine.p1.Y, firstLine.p2.Y)
                                    && hit.Y <= Math.Max(firstLine.p1.Y, firstLine.p2.Y);
                                if (onFirst)
                                {
                                    bool onSecond = hit.X >= Math.Min(secondLine.p1.X, secondLine.p2.X)
                                        && hit.X <= Math.Max(secondLine.p1.X, secondLine.p2.X)
                                        && hit.Y >= Math.Min(secondLine.p1.Y, secondLine.p2.Y)
                                        && hit.Y <= Math.Max(secondLine.p1.Y, secondLine.p2.Y);
                                    if (onSecond)
                                    {
                                        crossings.Add(hit.ToPoint());
                                    }
                                }
                            }
                        }
                    }
                }
                if (crossings.Count > 0)
                {
                    // Three sorted copies plus crossings itself give four orderings. PointComparerX and
                    // PointComparerY are constructed with signed direction pairs, and each order fills one
                    // of the four index dictionaries.
                    List<Point> byRowForward = new List<Point>(crossings);
                    List<Point> byRowBackward = new List<Point>(crossings);
                    List<Point> byColumnForward = new List<Point>(crossings);
                    byRowForward.Sort(new PointComparerX(1, 1));
                    byRowBackward.Sort(new PointComparerX(-1, 1));
                    byColumnForward.Sort(new PointComparerY(1, 1));
                    crossings.Sort(new PointComparerY(1, -1));
                    // New dictionaries are created only when rowsForward is null, sized at three
                    // times the crossing count. Otherwise the new points are appended to the
                    // dictionaries the caller passed in.
                    if (rowsForward == null)
                    {
                        rowsForward = new Dictionary<int, List<Point>>(crossings.Count * 3);
                        rowsBackward = new Dictionary<int, List<Point>>(crossings.Count * 3);
                        columnsForward = new Dictionary<int, List<Point>>(crossings.Count * 3);
                        columnsBackward = new Dictionary<int, List<Point>>(crossings.Count * 3);
                    }
                    // rowsForward is keyed by Y. Points are added in the byRowForward order, so
                    // each row's list keeps that sorted order.
                    foreach (Point point in byRowForward)
                    {
                        if (!rowsForward.ContainsKey(point.Y))
                        {
                            rowsForward[point.Y] = new List<Point>
                            {
                                point
                            };
                        }
                        else
                        {
                            rowsForward[point.Y].Add(point);
                        }
                    }
                    // Same grouping by Y, but the lists follow the byRowBackward order.
                    foreach (Point point in byRowBackward)
                    {
                        if (!rowsBackward.ContainsKey(point.Y))
                        {
                            rowsBackward[point.Y] = new List<Point>
                            {
                                point
                            };
                        }
                        else
                        {
                            rowsBackward[point.Y].Add(point);
                        }
                    }
                    // columnsForward is keyed by X and keeps the byColumnForward order within each
                    // column.
                    foreach (Point point in byColumnForward)
                    {
                        if (!columnsForward.ContainsKey(point.X))
                        {
                            columnsForward[point.X] = new List<Point>
                            {
                                point
                            };
                        }
                        else
                        {
                            columnsForward[point.X].Add(point);
                        }
                    }
                    // columnsBackward is filled from crossings itself, which was sorted in place
                    // above.
                    foreach (Point point in crossings)
                    {
                        if (!columnsBackward.ContainsKey(point.X))
                        {
                            columnsBackward[point.X] = new List<Point>
                            {
                                point
                            };
                        }
                        else
                        {
                            columnsBackward[point.X].Add(point);
                        }
                    }
                    return true;
                }
            }
            catch
            {
                // On any exception all four outputs are cleared so callers cannot use half-filled
                // tables. hasDirectLines keeps whatever value it had reached.
                rowsForward = null;
                rowsBackward = null;
                columnsForward = null;
                columnsBackward = null;
            }
            return false;
        }

        /// <summary>
        /// When ref_circ has _f2d04_ or IsVirtualObjects set, comps is returned untouched.
        /// Otherwise each component is processed and the list is then passed through _f1b45_, whose
        /// result is returned. A null return means the worker asked to cancel. anyChanged is only
        /// ever set to true, never cleared.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> _f315e_(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ, ref bool anyChanged, System.ComponentModel.BackgroundWorker worker)
        {
            bool flag = ref_circ._f2d04_ || ref_circ.IsVirtualObjects;
            FTCircuit.ComponentList<FTComponent> result;
            if (flag)
            {
                result = comps;
            }
            else
            {
                foreach (FTComponent ft in comps)
                {
                    // Cancellation is checked before each component, so work stops between
                    // components. The worker may be null, which disables the check.
                    bool flag2 = worker != null && worker.CancellationPending;
                    if (flag2)
                    {
                        result = null;
                        return result;
                    }
                    // Short-circuit evaluation means _f3935_ runs only for components with neither
                    // _f38aa_ nor _f38b5_ set. A true result marks the component changed and sets
                    // anyChanged.
                    bool flag3 = !ft._f38aa_ && !ft._f38b5_ && ft._f3935_(ref_circ.PageDivision, ref_circ.description);
                    if (flag3)
                    {
                        ft.changed = (anyChanged = true);
                    }
                }
                // _f1b45_ runs only after every component was visited without a cancellation.
                comps = _f1b45_(comps, ref_circ);
                result = comps;
            }
            return result;
        }

        /// <summary>
        /// Starts from Rect when framed is true and None otherwise. The result is replaced by the
        /// style of the first auto attribute display for ObjectID that is not a user attribute. A
        /// Default style is mapped back to the framed-based choice, so framed=false with a Default
        /// entry gives None.
        /// </summary>
        public FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle _f316c_(bool framed, FTProject prj)
        {
            FTCircuit ref_circ = this;
            FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle result = framed ? FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect : FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
            try
            {
                // Any exception during the search is swallowed, and the method returns whatever
                // result held at that moment.
                foreach (FTCircuit.AttributeDisplay ee in ref_circ.FindCircuitAutoAttributeDisplay(prj))
                {
                    bool flag = ee.attrib_name == FTConst.ObjectID && !ee.is_user_attrib;
                    if (flag)
                    {
                        result = ee._f2d28_;
                        bool flag2 = ee._f2d28_ == FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default;
                        if (flag2)
                        {
                            bool flag3 = framed;
                            if (flag3)
                            {
                                result = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect;
                            }

                            else
                            {
                                result = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                            }
                        }
                        // Only the first matching display is used; later matches are ignored.
                        break;
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Supplies a new, empty ReferenceTree and null for two other arguments, and returns
        /// exactly what the wider _f316d_ overload returns, including its effect on anyChanged.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> _f316d_(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, FTComponent[] pot_tri_cons, ref bool anyChanged, System.ComponentModel.BackgroundWorker worker)
        {
            FTProject.ReferenceTree rt = new FTProject.ReferenceTree();
            FTCircuit.ComponentList<FTComponent> result = _f316d_(comps, ref_circ, prj, null, null, rt, pot_tri_cons, ref anyChanged, worker);
            return result;
        }
    }
}
