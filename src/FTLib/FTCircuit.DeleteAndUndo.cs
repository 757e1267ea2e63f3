/*
 * Draws dotted guide lines between connectors that share a formatted designation, and computes
 * screen-space polygons for component direction arrows and bit bars. It deletes selected
 * connector-attached components and selected lines, and keeps an undo/redo history. Deleted lines
 * are cached in DeletedLines under the key from MakeLineKey, so RestoreDeletedLine can hand back
 * the same line object when a line with the same endpoints is created again. RecordUndoState
 * consumes pending_undo_data into History[CurrentLevel] and advances CurrentLevel and MarkedLevel.
 * RestoreLevel and RedoLevel first save the live state into the current slot, then swap in the
 * target slot, reloading components or project from files when the slot holds none. MarkedLevel
 * bounds how far redo and operation names reach.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace FTLib;

/// <summary>
/// Represents the diagram / circuit containing all GUI components
/// </summary>
public partial class FTCircuit
{
    /// <summary>
    /// Does nothing unless ShowWires is set. Each qualifying component contributes the screen
    /// position of its virtual connector to the group for its formatted designation, and every
    /// group with two or more points becomes one dotted polyline.
    /// </summary>
    public void DrawWireGuides(Graphics g, PointD origin, double zoom)
    {
        if (ShowWires)
        {
            // Keyed by designation after SharedResources.FormatLabel, so connectors mapping to the
            // same key share one guide line.
            Dictionary<string, List<PointF>> wireConnectors = [];

            // Populate wire connectors dictionary
            foreach (FTComponent c in Components)
            {
                // The try is per component, so an exception only skips the component that raised
                // it and the other components are still collected.
                try
                {
                    // Components with no _f3406_ or with an empty MoName never take part in
                    // guides.
                    if (c._f3406_ == null || string.IsNullOrEmpty(c._f3406_.MoName))
                    {
                        continue;
                    }

                    // When _f38b5_ is set, the layer comes from the object returned by _f38b1_()
                    // rather than from the component's own graphics.
                    int layer = c._f38b5_ ? c._f38b1_().GraphProps.layer : c.GraphProps.layer;
                    // Layers outside 0..255 are skipped before DrawingLayers.Layers is indexed. A
                    // null entry in the layer table counts as visible; only a present entry with
                    // visible false hides the connector.
                    if (layer < 0 || layer > 255 || (DrawingLayers.Layers[layer] != null && !DrawingLayers.Layers[layer].visible))
                    {
                        continue;
                    }

                    FTConnector? k;
                    // Only the virtual connector of a component is used, and only when its
                    // designation is non-empty.
                    if ((k = c.FindVirtualConnector()) != null)
                    {
                        string des = k.designation;
                        if (!string.IsNullOrEmpty(des))
                        {
                            des = SharedResources.FormatLabel(des);

                            List<PointF> lst;
                            if (wireConnectors.ContainsKey(des))
                            {
                                lst = wireConnectors[des];
                            }
                            else
                            {
                                wireConnectors.Add(des, lst = new List<PointF>());
                            }
                            PointD center = k.Center;
                            // Model coordinates become screen coordinates as value times zoom plus
                            // origin. For example, center X 10 with zoom 2 and origin X 5 gives
                            // 25.
                            lst.Add(new PointF((float)(center.X * zoom + origin.X), (float)(center.Y * zoom + origin.Y)));
                        }
                    }
                }
                catch { }
            }

            // Draw wire connecting lines
            if (wireConnectors.Count > 0)
            {
                foreach (List<PointF> l in wireConnectors.Values)
                {
                    // A designation found on only one connector draws nothing.
                    if (l.Count > 1)
                    {
                        // Sorting by X makes the polyline run left to right instead of zig-zagging
                        // in collection order.
                        l.Sort((a, b) => Math.Sign(a.X - b.X));
                        // The capacity is three times the count because each point can add up to
                        // two elbow points plus itself.
                        List<PointF> pts = new List<PointF>(l.Count * 3);
                        PointF prev = l[0];
                        pts.Add(prev);
                        // The first pass compares l[0] with itself and is skipped, so l[0] is not
                        // added twice. Exact duplicate points are skipped in the same way.
                        foreach (PointF pt in l)
                        {
                            if (prev == pt)
                            {
                                continue;
                            }

                            // When both X and Y differ by more than half a pixel, two elbow points
                            // at the middle X turn the segment into an orthogonal step. For
                            // example, prev (0,0) and pt (10,6) add (5,0), (5,6), then (10,6).
                            if (Math.Abs(prev.X - pt.X) > 0.5 && Math.Abs(prev.Y - pt.Y) > 0.5)
                            {
                                pts.Add(new PointF((prev.X + pt.X) / 2, prev.Y));
                                pts.Add(new PointF((prev.X + pt.X) / 2, pt.Y));
                            }
                            pts.Add(pt);
                            prev = pt;
                        }
                        // The dot pen width is StandardLineWidth scaled by zoom, so the guides
                        // thicken when zoomed in.
                        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLines(g, SharedResources.GetPen(Color.Black, SharedResources.StandardLineWidth * zoom, LineStyle.STY_DOT), pts.ToArray());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compute the point locations for drawing the direction arrow of a component.
    /// </summary>
    /// <param name="comp">FTComponent to evaluate</param>
    /// <param name="zoom">Zoom factor</param>
    /// <param name="offsetX">Horizontal drawing offset</param>
    /// <param name="offsetY">Vertical drawing offset</param>
    /// <param name="arrowHead">Out: 4 point locations (to be drawn as polygon) representing the arrow head.</param>
    /// <param name="draw_arrow_points">Out: 2 point locations (to be drawn as line) representing the arrow shaft.</param>
    /// <returns>True if the arrow shall be drawn.</returns>
    public bool GetArrowPoints(FTComponent comp, double zoom, double offsetX, double offsetY, out PointF[] arrowHead, out PointF[] draw_arrow_points)
    {
        try
        {
            // Because && binds tighter than ||, scope All always qualifies. Scope Individual
            // qualifies only when connlink is visible.
            if (comp.connlink.visible && _f2d0f_ == ApplyScope.Individual || _f2d0f_ == ApplyScope.All)
            {
                bool reversed = comp.connlink._f2858_;
                // A negative scale_y mirrors the component vertically, so the arrow direction is
                // flipped again to stay visually consistent.
                if (comp.GraphProps.scale_y < 0)
                {
                    reversed = !reversed;
                }

                // The sign of arrHeight decides which way the head points, since it is used as the
                // vertical offset of the head's base from the tip.
                double arrHeight = reversed ? -8 : 8; // Vertical height(px) of arrow
                double arrWidth = 2;                // Horizontal width(px) of arrow

                arrHeight *= _fea7_;
                arrWidth *= _fea7_;

                // b is the component's screen-space bounds from _f357c_ for the given offset and
                // zoom. The arrow is built from the corners of this rectangle after rotation.
                Rectangle b = comp.GraphProps._f357c_(offsetX, offsetY, zoom);
                RectangleD r = new RectangleD(b);
                // Per the existing note, the vertical inflate of -5*zoom insets the rectangle; the
                // shaft runs between two of its rotated corners.
                r.Inflate(0 * zoom, -5 * zoom); // Inset arrow in X for longer; outset for shorter

                // RotateRectangle yields the corners. Indices 2 and 3 serve as the shaft ends, and
                // they are swapped for 1 and 0 when scale_x is negative, so a horizontal mirror
                // keeps the shaft on the same visual side.
                PointD[] pts = FTObject.RotateRectangle(r, comp.GraphProps.rotation);

                // Avoid Source/Drain labels
                int top_left = 2, top_right = 3;
                if (comp.GraphProps.scale_x < 0)
                {
                    top_left = 1;   // left_right inverted
                    top_right = 0;
                }

                draw_arrow_points = new PointF[2];
                draw_arrow_points[0] = pts[top_left].ToPointF();
                draw_arrow_points[1] = pts[top_right].ToPointF();

                // Inflating back by 2*zoom gives a net inset of 3*zoom for the head corners, which
                // is less than the 5*zoom inset used for the shaft.
                r.Inflate(0, 2 * zoom); // Reset inset to outset --- For polygon

                pts = FTObject.RotateRectangle(r, comp.GraphProps.rotation);

                // The tip sits at the top_left corner when reversed and at the top_right corner
                // otherwise, so the head always lands on the end the arrow points to.
                PointD top = new PointD(reversed ? pts[top_left] : pts[top_right]);

                // Polygon points
                PointD[] pa = new PointD[3]; pa[0] = pa[1] = pa[2] = top;
                // The two base points sit arrWidth to either side of the tip and 0.8*arrHeight
                // along the shaft direction, both rotated with the component. pa[1] stays at the
                // tip.
                pa[0].Offset(FTObject.RotatePoint(comp.GraphProps.rotation, new PointD(-arrWidth * zoom, arrHeight * zoom * 0.8)));
                pa[2].Offset(FTObject.RotatePoint(comp.GraphProps.rotation, new PointD(arrWidth * zoom, arrHeight * zoom * 0.8)));

                // The fourth point repeats the first so the head is a closed outline.
                arrowHead = new PointF[4]; arrowHead[0] = pa[0].ToPointF(); arrowHead[1] = pa[1].ToPointF(); arrowHead[2] = pa[2].ToPointF(); arrowHead[3] = arrowHead[0]; // Arrow head
                return true;
            }
        }
        catch { }

        // Reached when the scope condition fails or any step throws. Both outputs are null and the
        // caller is told not to draw.
        arrowHead = null!;
        draw_arrow_points = null!; // Do not show arrow
        return false;
    }

    /// <summary>
    /// Returns the four screen corners of the bar for one bit in one row, rotated about the
    /// component's screen center.
    /// </summary>
    public PointF[] GetBitPolygon(FTComponent comp, int bit, double row, double amplitude, double zoom, double offsetX, double offsetY)
    {
        PointF[] pa = new PointF[4];
        try
        {
            double lineLength = 6 * comp.GraphProps.scale_x;                             // SCH line length (px)
            // barLength is the right edge and lineLength the left inset, so the bar width is
            // 12*amplitude*scale_x before scaling. For example, amplitude 1 with scale_x 1 spans
            // -6 to 6; amplitude 0.5 spans -6 to 0.
            double barLength = 12 * amplitude * comp.GraphProps.scale_x - lineLength;    // SCH segment length (px)
            double lineHeight = 6 * comp.GraphProps.scale_y;                             // SCH vertical height (px)

            // All three sizes are scaled by _fea7_ and zoom together, so the bar proportions stay
            // fixed.
            lineHeight *= _fea7_ * zoom;
            lineLength *= _fea7_ * zoom;
            barLength *= _fea7_ * zoom;

            Rectangle b = comp.GraphProps._f357c_(offsetX, offsetY, zoom);
            PointD center = new PointD(b.Left + b.Width / 2, b.Top + b.Height / 2);

            PointD[] pt = new PointD[4]; pt[0] = pt[1] = pt[2] = pt[3] = center;

            // Bits are spaced 18 units apart, and the -72+9 term centers the positions. Bit 0
            // lands at -63 and bit 7 at +63 before scaling.
            double binOffset = (18 * bit - 72 + 9) * zoom * comp.GraphProps.scale_x * _fea7_;
            // Rows are spaced 15 units apart vertically, scaled by scale_y, zoom and _fea7_.
            double strOffset = 15 * row * zoom * comp.GraphProps.scale_y * _fea7_;
            // The corners run bottom-left, top-left, top-right, bottom-right in unrotated space.
            // Each corner is rotated by the component rotation and then added to the center.
            pt[0].Offset(FTObject.RotatePoint(comp.GraphProps.rotation, new PointD(-lineLength + binOffset, lineHeight + strOffset)));
            pt[1].Offset(FTObject.RotatePoint(comp.GraphProps.rotation, new PointD(-lineLength + binOffset, -lineHeight + strOffset)));
            pt[2].Offset(FTObject.RotatePoint(comp.GraphProps.rotation, new PointD(barLength + binOffset, -lineHeight + strOffset)));
            pt[3].Offset(FTObject.RotatePoint(comp.GraphProps.rotation, new PointD(barLength + binOffset, lineHeight + strOffset)));

            pa[0] = pt[0].ToPointF();
            pa[1] = pt[1].ToPointF();
            pa[2] = pt[2].ToPointF();
            pa[3] = pt[3].ToPointF();
        }
        catch { }
        // If an exception occurs, any corner not yet assigned keeps the default PointF of (0,0).
        return pa;
    }

    /// <summary>
    /// After this call, RestoreDeletedLine finds no match and returns each passed line unchanged.
    /// </summary>
    public void ClearDeletedLines()
    {
        DeletedLines.Clear();
    }

    /// <summary>
    /// A deleted line with the same endpoint key is reused: it takes the new line's ID, points,
    /// connector and label_component, back-pointers are moved to it, and the passed line loses label_component.
    /// Without a match the passed line is returned unchanged.
    /// </summary>
    public FTLine RestoreDeletedLine(FTLine line)
    {
        // A key is only produced when the line has a connector with a connection, so unconnected
        // lines never match. A reused entry stays in DeletedLines after it is returned.
        try
        {
            string key;
            if ((key = MakeLineKey(line)) != null && DeletedLines.ContainsKey(key))
            {
                FTLine l = DeletedLines[key];
                l.ID = line.ID;
                l.GraphProps.point = line.GraphProps.point;
                l.connector = line.connector;
                l.label_component = line.label_component;
                if (l.label_component != null)
                {
                    l.label_component.parent_object = l;
                }
                line.label_component = null;
                // The new line's connector is pointed at the reused object, so later lookups
                // through the connector reach the restored line.
                line.connector.line = l;

                return l;
            }
        }
        catch { }
        return line;
    }

    /// <summary>
    /// With checkOnly, returns true at the first selected connector that qualifies, before _f39a4_
    /// runs or any group is changed, and returns false if none does. Otherwise it acts on every
    /// qualifying connector and reports whether anything changed.
    /// </summary>
    public bool DeleteSelectedComponents(bool checkOnly)
    {
        bool res = false;
        try
        {
            HashSet<FTComponent> dl_ = new HashSet<FTComponent>();

            List<FTConnector> conns = new List<FTConnector>();
            Dictionary<int, List<FTConnector>> conn_dists = new Dictionary<int, List<FTConnector>>();
            Dictionary<FTConnector, PointD> conn_nodes = new Dictionary<FTConnector, PointD>();
            // _f2e45_ fills conn_dists and conn_nodes from Components. _f39bd_ then uses these
            // maps to decide which component belongs to a selected connector.
            _f2e45_(Components, ref conn_dists, ref conn_nodes);
            foreach (FTComponent c in Components)
            {
                // The same conns list is passed to every GetAllConnectors call.
                FTConnector[] list = c.GetAllConnectors(conns);
                foreach (FTConnector conn in list)
                {
                    FTConnector con;
                    if ((con = conn) != null)
                    {
                        // Only selected connectors that have no connection are handled here;
                        // connected ones are handled by DeleteSelectedLines.
                        if (con.GraphProps.state == FTConnector.ConnectorGraphics.State.Selected && con.connection == null)
                        {

                            if (con._f39aa_)
                            {
                                if (checkOnly)
                                    return true;

                                con._f39a4_();
                                res = true;
                            }

                            FTComponent? vc;
                            if ((vc = con._f39bd_(Components, conn_dists, conn_nodes)) != null)
                            {
                                if (checkOnly)
                                    return true;

                                // The found component is removed from its group's _f388a_. A group
                                // left with fewer than two members is queued for deletion, and the
                                // connector's component is detached from it.
                                if (con.component.GroupParent != null)
                                {
                                    if (con.component.GroupParent._f388a_.Contains(vc))
                                    {
                                        con.component.GroupParent._f388a_.Remove(vc);
                                        if (con.component.GroupParent._f388a_.Count < 2)
                                        {
                                            dl_.Add(con.component.GroupParent);

                                            con.component.GroupParent = null;
                                            con.component.GraphProps.parent_graphics = null;
                                        }
                                    }
                                }

                                dl_.Add(vc);
                                // The connector loses its terminator once the component attached
                                // to it is queued for deletion.
                                con.terminator = FTConnector.TerminatorType.None;
                                res = true;
                            }
                        }
                    }
                }
            }
            if (checkOnly) return false;
            // Deletion is deferred until the enumeration of Components is finished. The HashSet
            // also keeps a component reached from several connectors from being deleted twice.
            foreach (FTComponent co in dl_)
            {
                Delete(co);
            }
        }
        catch { }
        return res;
    }

    /// <summary>
    /// With checkOnly, returns true at the first selected line-related connector and false if there
    /// is none. Otherwise each selected connection is cut, its line is cached for reuse and its IDs
    /// are recorded. Endpoint components left with no connections are then removed.
    /// </summary>
    public bool DeleteSelectedLines(bool checkOnly)
    {
        bool res = false;
        try
        {
            List<FTComponent> delete_comps = new List<FTComponent>(2);
            List<FTConnector> conns = new List<FTConnector>();
            foreach (FTComponent c in Components)
            {
                FTConnector[] list = c.GetAllConnectors(conns);
                foreach (var conn in list)
                {
                    FTConnector? con;
                    if ((con = conn) != null)
                    {
                        // Enable selecting first or second connector of a line end:
                        if (con.component.ObjType == FTObject.ObjectType.LineEnd && con.GraphProps.state == FTConnector.ConnectorGraphics.State.Selected)
                        {
                            if (checkOnly) return true;

                            FTConnector c1 = con.component.GraphProps.Layers[0]._f36d1_[0];
                            FTConnector c2 = con.component.GraphProps.Layers[0]._f36d1_[1];
                            con = c1.connection != null ? c1 : c2; // There should always be a connection to an attached line

                            con.GraphProps.state = FTConnector.ConnectorGraphics.State.Selected;
                        }

                        // A connector qualifies when it is selected and connected, or when it owns
                        // a line that is selected.
                        if (con.GraphProps.state == FTConnector.ConnectorGraphics.State.Selected && con.connection != null ||
                            con.line != null && con.line.GraphProps.state == FTLine.LineGraphics.State.Selected)
                        {
                            if (checkOnly) return true;

                            FTConnector mine = con;
                            // A connection without a line means the line is owned by the partner
                            // connector, so the partner is used instead.
                            if (mine!.connection != null && mine.line == null)
                            {
                                mine = mine.connection;
                            }

                            if (mine.line != null)
                            {
                                try
                                {
                                    string key;
                                    // The key must be computed while the line still has its
                                    // connector and connection, because MakeLineKey reads both.
                                    // The connector and points are cleared only after that.
                                    if ((key = MakeLineKey(mine.line)) != null)
                                    {
                                        mine.line.connector = null;
                                        if (mine.line.GraphProps.point != null)
                                        {
                                            mine.line.GraphProps.point.Clear();
                                        }

                                        // When more than 32 entries are held, the whole cache is
                                        // dropped before adding, so it never exceeds 33 entries.
                                        if (DeletedLines.Count > 32)
                                        {
                                            DeletedLines.Clear(); // make space
                                        }

                                        // The indexer overwrites any earlier line cached under the
                                        // same endpoint key.
                                        DeletedLines[key] = mine.line;
                                    }
                                }
                                catch { }

                                FTComponent fromComp = mine.component;
                                FTComponent? toComp = null;
                                if (mine.connection != null)
                                {
                                    toComp = mine.connection.component;
                                    try
                                    {
                                        // On components with _f34ff_ set, a connector mapped to
                                        // GC_T_A is hidden once its connection is removed, on each
                                        // end separately.
                                        if (fromComp._f34ff_ == true && mine.MoGateMapping == "GC_T_A")
                                        {
                                            mine.GraphProps.visible = false;
                                        }

                                        if (toComp._f34ff_ == true && mine.connection.MoGateMapping == "GC_T_A")
                                        {
                                            mine.connection.GraphProps.visible = false;
                                        }
                                    }
                                    catch { }

                                    // The partner's back-link is cleared here. The own link is
                                    // cleared after the IDs are recorded, so the connection is
                                    // broken from both sides.
                                    mine.connection.connection = null;
                                }

                                try
                                {
                                    // The IDs of the line and of every item in its _f344f_ are
                                    // appended to deleted_ids.
                                    Components.deleted_ids.Add(mine.line.ID); // Track deleted components for entity update and possible UNDO
                                    foreach (var a in mine.line._f344f_)
                                    {
                                        Components.deleted_ids.Add(a.ID); // Track deleted components for entity update and possible UNDO
                                    }
                                }
                                catch { }

                                mine.connection = null;
                                mine.line = null;

                                res = true;

                                // An endpoint component of type _e159_ with no remaining
                                // connections, not _f38b5_ and not in a group is queued for
                                // removal.
                                if (fromComp != null && fromComp.ObjType == FTObject.ObjectType._e159_ && fromComp.GetConnectedConnectors().Count < 1 && !fromComp._f38b5_)
                                {
                                    if (fromComp.GroupParent == null)
                                    {
                                        delete_comps.Add(fromComp);
                                    }
                                }

                                if (toComp != null && toComp.ObjType == FTObject.ObjectType._e159_ && toComp.GetConnectedConnectors().Count < 1 && !toComp._f38b5_)
                                {
                                    if (toComp.GroupParent == null)
                                    {
                                        delete_comps.Add(toComp);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (checkOnly) return false;
            // Removal waits until the enumeration of Components is finished.
            foreach (FTComponent c in delete_comps)
            {
                Components.Remove(c);
            }
        }
        catch { }
        return res;
    }

    // Line -> string
    public static string? MakeLineKey(FTLine line)
    {
        // Returns null when the line, its connector or the connector's connection is missing.
        try
        {
            if (line != null && line.connector != null && line.connector.connection != null)
            {
                FTConnector c = line.connector;
                // An end on an _e159_ component is identified by the component ID; any other end
                // uses its connector ID.
                long a = c.component.ObjType == FTObject.ObjectType._e159_ ? c.component.ID : c.ID;
                long b = c.connection.component.ObjType == FTObject.ObjectType._e159_ ? c.connection.component.ID : c.connection.ID;
                // Putting the smaller ID first gives the same key whichever end owns the line. For
                // example, a 42 and b 7 give "7_42".
                if (a < b)
                {
                    return a.ToString() + "_" + b.ToString();
                }
                else
                {
                    return b.ToString() + "_" + a.ToString();
                }
            }
        }
        catch { }
        return null;
    }

    // Sets FTProject object of current level if its components are set
    public bool SetProjectAtCurrentLevel(FTProject prj, bool setDirty)
    {
        // The project is stored in slot CurrentLevel-1, the most recently recorded state, and only
        // if that slot holds components.
        int level = CurrentLevel - 1;
        if (History![level].Components != null)
        {
            History[level]._f2e67_ = prj;
            return true;
        }
        return false;
    }

    public long GetTimestampAt(int level)
    {
        try
        {
            // Returns -1 for a missing history or a level outside the array.
            if (History != null && History.Length > 0 && level >= 0 && level < History.Length)
            {
                return History[level].timestamp;
            }
        }
        catch { }
        return -1;
    }

    public long UndoTimestamp
    {
        get
        {
            try
            {
                // This is the timestamp of the slot just below CurrentLevel, which requires
                // CurrentLevel to be at least 1 and below the array length.
                if (History != null && History.Length > 0 && CurrentLevel > 0 && CurrentLevel < History.Length)
                {
                    return History[CurrentLevel - 1].timestamp;
                }
            }
            catch { }
            return -1;
        }
    }

    public long CurrentLevelTimestamp
    {
        get
        {
            try
            {
                if (History != null && History.Length > 0 && CurrentLevel >= 0 && CurrentLevel < History.Length)
                {
                    // Returns the slot's _f2e6a_, which RecordUndoState fills from
                    // linkedTimestamp, not the slot's own timestamp.
                    return History[CurrentLevel]._f2e6a_;
                }
            }
            catch { }
            return -1;
        }
    }

    public int FindLevelBefore(long timestamp) // Find level for a given timestamp (approximation)
    {
        try
        {
            if (History != null && History.Length > 0 && ValidCount > 0)
            {
                int result = -1;
                // Scans downward from the top valid level and stops at the first level older than
                // the given timestamp. For example, timestamps [10,20,30] with ValidCount 3 and
                // timestamp 15 give 1. A timestamp above all of them gives -1.
                for (int i = ValidCount - 1; i >= 0; --i)
                {
                    if (History[i].timestamp >= timestamp)
                        result = i;
                    else
                        return result;
                }
                return result;
            }
        }
        catch { }
        return -1;
    }

    public int FindLevelAfter(long timestamp) // Find level for a given timestamp (approximation)
    {
        try
        {
            if (History != null && History.Length > 0)
            {
                int result = -1;
                // Scans upward over used levels and returns the first index whose timestamp is at
                // least the given one. For example, [10,20,30] with 15 gives 1. If every timestamp
                // is smaller, the result is UsedCount.
                for (int i = 0; i < UsedCount; ++i)
                {
                    if (History[i].timestamp < timestamp)
                        result = i;
                    else
                        return result + 1;
                }
                return result + 1;
            }
        }
        catch { }
        return -1;
    }

    public int RecordUndoState(string? operation, bool setDirty, bool undoFlag = false, long linkedTimestamp = -1, bool restoreFlag = false, bool redoFlag = false)
    {
        try
        {
            // Nothing is recorded, and -1 is returned, while _f2d21_ is not None.
            if (_f2d21_ != _f2d20_.None)
                return -1;
            // The history array is created lazily with MaxHistory slots.
            if (History == null) History = new UndoState[MaxHistory];
            // Recording needs pending_undo_data, which is consumed below. Without it the call
            // returns -1 and the history is unchanged.
            if (CurrentLevel < 0 || CurrentLevel >= History.Length || pending_undo_data == null)
                return -1;
            // When the current slot is the last one, the oldest slot's files are deleted and every
            // slot shifts down by one. For example, with 10 slots and CurrentLevel 9, slot 0 is
            // dropped and recording goes into slot 8.
            if (CurrentLevel == History.Length - 1)
            {
                if (History[0].circuit_file != null && File.Exists(History[0].circuit_file))
                    File.Delete(History[0].circuit_file);
                if (History[0].project_file != null && File.Exists(History[0].project_file))
                    File.Delete(History[0].project_file);

                for (int level = 1; level < History.Length; level++)
                    History[level - 1] = History[level];
                --CurrentLevel;
            }

            // Each recorded level gets a fresh serial number, which keeps timestamps rising with
            // index; the Find and Newest lookups rely on this.
            History[CurrentLevel].timestamp = SharedResources.NextSerialNumber;
            History[CurrentLevel]._f2e6a_ = linkedTimestamp;
            History[CurrentLevel].Components = pending_undo_data._f2f04_;
            History[CurrentLevel]._fea7_ = pending_undo_data._fea7_;
            History[CurrentLevel]._f2e3b_ = pending_undo_data._f2e3b_;
            History[CurrentLevel]._f2e6b_ = pending_undo_data._f2e6b_;
            History[CurrentLevel]._f2da1_ = pending_undo_data._f2da1_;
            History[CurrentLevel]._f2e68_ = operation;
            // The dirty flag is stored before setDirty is applied, so the level keeps the flag as it was
            // before this change.
            History[CurrentLevel]._f2037_ = IsChanged;
            History[CurrentLevel]._f1c74_ = undoFlag;
            History[CurrentLevel]._f1c75_ = restoreFlag;
            History[CurrentLevel]._f2e69_ = redoFlag;
            pending_undo_data = null;
            if (setDirty)
                IsChanged = true;

            // Files of the current and all later slots are deleted. Later slots are also emptied,
            // so recording a new state discards any redo beyond it.
            for (int level = CurrentLevel; level < MaxHistory; ++level)
            {
                if (History[level].circuit_file != null && File.Exists(History[level].circuit_file))
                    File.Delete(History[level].circuit_file);
                if (History[level].project_file != null && File.Exists(History[level].project_file))
                    File.Delete(History[level].project_file);

                if (level > CurrentLevel)
                {
                    History[level].Components = null;
                    History[level]._f2e68_ = null;
                    History[level].circuit_file = null;
                    History[level].project_file = null;
                    History[level]._f2037_ = false;
                    History[level]._f2e3b_ = null;
                    History[level]._f2e6b_ = false;
                    History[level]._f2da1_ = true;
                }
            }
            // CurrentLevel and MarkedLevel both advance. The new current slot is filled only when
            // RestoreLevel or RedoLevel saves the live state into it.
            return MarkedLevel = ++CurrentLevel;
        }
        catch { }
        // If an exception occurs, MarkedLevel is returned unchanged.
        return MarkedLevel;
    }

    public string? GetOperationName(int i)
    {
        try
        {
            // Only levels below MarkedLevel have names, so states past the redo limit report null.
            if (History == null || i < 0 || i >= History.Length || i >= MarkedLevel)
                return null;
            return History[i]._f2e68_;
        }
        catch { }
        return null;
    }

    public string? GetOperationText(int i)
    {
        string? desc;
        try
        {
            if ((desc = GetOperationName(i)) != null)
            {
                // The stored name is translated with TransProg and trailing periods are removed.
                return SharedResources.TransProg(desc).TrimEnd('.');
            }
        }
        catch { }
        return null;
    }

    public void CollectEarlierStates(Dictionary<long, CircuitLevel> entries, int count)
    {
        try
        {
            // Walks down from the top valid level and adds at most count entries keyed by
            // timestamp, overwriting any existing key. A count of 0 adds nothing.
            for (int i = ValidCount - 1; i >= 0 && count-- > 0; i--)
            {
                entries[History![i].timestamp] = new CircuitLevel(i, History[i]._f2e6a_, this);
            }
        }
        catch { }
    }

    public long OldestTimestamp
    {
        get
        {
            if (History != null && History.Length > 0)
                return History[0].timestamp;
            return -1;
        }
    }

    public void CollectLaterStates(Dictionary<long, CircuitLevel> entries, long min_timestamp, int count)
    {
        try
        {
            // Examines at most count slots from ValidCount up to UsedCount. A skipped slot older
            // than min_timestamp still uses up one of the count.
            for (int i = ValidCount; i < UsedCount && count-- > 0; i++)
            {
                if (History![i].timestamp >= min_timestamp)
                    entries[History[i].timestamp] = new CircuitLevel(i, History[i]._f2e6a_, this);
            }
        }
        catch { }
    }

    public void MarkCurrentLevel()
    {
        // MarkedLevel limits RedoLevel and GetOperationName, so marking at the current level
        // removes all redo reach.
        MarkedLevel = CurrentLevel;
    }

    public long NewestTimestamp
    {
        get
        {
            if (History != null && History.Length > 0)
            {
                long last_timestamp = 0;
                // Stops at the first slot whose timestamp is not greater than the highest seen,
                // because timestamps rise with index. It returns 0 when slot 0's timestamp is not
                // positive.
                for (int i = 0; i < History.Length; ++i)
                {
                    if (History[i].timestamp > last_timestamp)
                        last_timestamp = History[i].timestamp;
                    else
                        return last_timestamp;
                }
                return last_timestamp;
            }
            return -1;
        }
    }

    public long PreviousLevelTimestamp
    {
        get
        {
            try
            {
                // Same range rule as UndoTimestamp: the slot below CurrentLevel, with CurrentLevel
                // from 1 to length-1.
                if (History != null && History.Length > 0 && CurrentLevel > 0 && CurrentLevel < History.Length)
                {
                    return History[CurrentLevel - 1].timestamp;
                }
            }
            catch { }
            return -1;
        }
    }

    public int RestoreLevel(int new_level, string? path, ref FTProject project, out bool undoFlag, out bool restoreFlag)
    {
        undoFlag = false;
        restoreFlag = false;
        // Returns -1 when there is no history or no level below the current one.
        if (History == null || CurrentLevel < 1)
            return -1;
        // The swap of Components and the history slots happens under a lock on this instance.
        lock (this)
        {
            ComponentList<FTComponent> bak_Components = Components;
            try
            {
                // The live state is saved into the current slot first, so a later redo or restore
                // can return to it.
                History[CurrentLevel].Components = Components;
                History[CurrentLevel]._fea7_ = _fea7_;
                History[CurrentLevel]._f2037_ = IsChanged;
                History[CurrentLevel]._f2e67_ = project;
                History[CurrentLevel]._f2e3b_ = _f2e3b_;
                History[CurrentLevel]._f2e6b_ = _f2d07_;
                History[CurrentLevel]._f2da1_ = DrawingLayers._f2da1_;
                // CurrentLevel is set to new_level inside the index expression, so every following
                // History[CurrentLevel] refers to the target slot.
                Components = History[CurrentLevel = new_level].Components;
                _f2e3b_ = History[CurrentLevel]._f2e3b_;
                _f2d07_ = History[CurrentLevel]._f2e6b_;
                // The restored layer value goes to _f2d08_; the value saved above came from
                // DrawingLayers._f2da1_.
                _f2d08_ = History[CurrentLevel]._f2da1_;
                undoFlag = History[CurrentLevel]._f1c74_;
                restoreFlag = History[CurrentLevel]._f1c75_;
                project = History[CurrentLevel]._f2e67_;
                // project_file is a file path; the project is loaded from it by _f2e77_ when not in
                // memory.
                if (project == null && History[CurrentLevel].project_file != null)
                {
                    project = _f2e77_(CurrentLevel, path);
                }
                // A slot without components in memory is loaded with _f2e76_. If that also yields
                // null, the previous live components are kept.
                if (Components == null)
                {
                    Components = _f2e76_(CurrentLevel);
                }
                if (Components == null)
                {
                    Components = bak_Components;
                }
                SharedResources.AssignGroupId(Components);
                _fea7_ = History[new_level]._fea7_;
                // The circuit counts as changed unless the restored level is the saved one.
                IsChanged = CurrentLevel != SavedLevel;
                RequiresRedraw = true;
                // The restored list is passed through _f1b45_ and its result becomes the live
                // component list.
                Components = _f1b45_(Components, this);
                SetChangedFlag();
            }
            catch
            {
                // If any step throws, the live component list is put back.
                Components = bak_Components;
            }
        }
        return CurrentLevel;
    }

    /// <summary>
    /// Restores with no path and discards the project and both flags.
    /// </summary>
    public int RestoreLevel(int new_level)
    {
        FTProject? project = null;
        return RestoreLevel(new_level, null!, ref project, out bool undoFlag, out bool restoreFlag);
    }

    public ComponentList<FTComponent> RevertPendingChanges()
    {
        // Puts back the components and _fea7_ captured in pending_undo_data and consumes it.
        // Returns null when nothing is pending.
        if (pending_undo_data != null)
        {
            Components = pending_undo_data._f2f04_;
            _fea7_ = pending_undo_data._fea7_;
            pending_undo_data = null;
            return Components;
        }
        return null!;
    }

    public void ClearPendingUndo()
    {
        // Until new pending data is set, RecordUndoState returns -1.
        pending_undo_data = null; // Discard pending undo data (when change of state is undone)
    }

    public int RedoLevel(int new_level, string? path, ref FTProject project, out bool undoFlag, out bool redoFlag)
    {
        undoFlag = false;
        redoFlag = false;
        // Redo is refused past MarkedLevel or to the level already current.
        if (History == null || CurrentLevel >= MarkedLevel || new_level == CurrentLevel)
            return -1;
        lock (this)
        {
            ComponentList<FTComponent> bak_Components = Components;
            try
            {
                History[CurrentLevel].Components = Components;
                History[CurrentLevel]._fea7_ = _fea7_;
                History[CurrentLevel]._f2037_ = IsChanged;
                History[CurrentLevel]._f2e67_ = project;
                History[CurrentLevel]._f2e3b_ = _f2e3b_;
                History[CurrentLevel]._f2e6b_ = _f2d07_;
                History[CurrentLevel]._f2da1_ = DrawingLayers._f2da1_;
                // redoFlag is read from the level being left, before the switch, whereas undoFlag
                // comes from the target level.
                redoFlag = History[CurrentLevel]._f2e69_;
                Components = History[CurrentLevel = new_level].Components;
                _f2e3b_ = History[CurrentLevel]._f2e3b_;
                _f2d07_ = History[CurrentLevel]._f2e6b_;
                _f2d08_ = History[CurrentLevel]._f2da1_;
                undoFlag = History[CurrentLevel]._f1c74_;
                project = History[CurrentLevel]._f2e67_;
                if (project == null && History[CurrentLevel].project_file != null)
                {
                    project = _f2e77_(CurrentLevel, path);
                }
                if (Components == null)
                {
                    Components = _f2e76_(CurrentLevel);
                }
                if (Components == null)
                {
                    Components = bak_Components;
                }
                SharedResources.AssignGroupId(Components);
                _fea7_ = History[new_level]._fea7_;
                IsChanged = CurrentLevel != SavedLevel;
                RequiresRedraw = true;
                Components = _f1b45_(Components, this);
                SetChangedFlag();
            }
            catch
            {
                Components = bak_Components;
            }
        }
        return CurrentLevel;
    }

    /// <summary>
    /// Redoes with no path and discards the project and both flags.
    /// </summary>
    public int RedoLevel(int new_level)
    {
        FTProject? project = null;
        return RedoLevel(new_level, null!, ref project, out bool undoFlag, out bool redoFlag);
    }
} // FTCircuit
