/*
 * Static helpers on FTCircuit prepare component graphics and text. `_f31a5_` splits a text into
 * lines and resizes a text box's per-line arrays to match. `PrefixWithCircuitName` puts a
 * circuit's dotted path in front of a name. `_f31a9_` runs two passes over a component list: it
 * first refreshes some components, then recomputes every extent. The largest routine, `_f31d3_`,
 * works on components of type `_e159_` while holding `FTProject.SyncRoot`. For each one it resets
 * and re-snaps the connector offsets by `tricon_style`, shifts the attached line points by however
 * much an offset moved, and rebuilds layer 0 from short stub lines or a direction arrow. The
 * list-processing methods return null when their BackgroundWorker asks to cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Drawing;
using FTLib;


namespace FTLib
{
    // $RNR$ \cond
    public partial class FTCircuit
    {

        // adjust text strings (to auto-expand)
        private static bool _f31a5_(FTComponent comp, ref string[] lines, string text)
        {
            // Any exception gives false, even if `lines` was already reassigned before the
            // failure.
            try {
                bool text_change = false;
                // The test looks for the two-character escape backslash-n, not a real newline, or
                // for an input that already holds several lines. For example, "A\\nB" becomes
                // "A\nB" and splits into ["A","B"].
                if (text.Contains("\\n") || lines.Length > 1) {
                    string foo1 = text.Replace("\\n", "\n");
                    string[] fooTextArray = foo1.Split(('\n'));
                    lines = fooTextArray;
                    // The first entry of `variableLines` is copied into every new line slot. An
                    // empty array throws here and the method returns false.
                    string fooText = comp.GraphProps.text_box.variableLines[0];
                    string[] foo2 = new string[fooTextArray.Length];
                    for (int i = 0; i < fooTextArray.Length; i++) {
                        foo2[i] = fooText;
                    }
                    comp.GraphProps.text_box.variableLines = foo2;
                    // The first attribute id is repeated once per line, so `attributeIds` stays
                    // the same length as `variableLines`.
                    Int64 fooType = comp.GraphProps.text_box.attributeIds[0];
                    Int64[] foo3 = new Int64[fooTextArray.Length];
                    for (int i = 0; i < fooTextArray.Length; i++) {
                        foo3[i] = fooType;
                    }
                    comp.GraphProps.text_box.attributeIds = foo3;
                    text_change = true;
                }
                // The result is true whenever the split branch ran, even if the line count stayed
                // the same.
                return text_change;
            } catch { return false; }
        }
        // prefix name with the circuit's name unless it is the reference circuit
        private static string PrefixWithCircuitName(FTCircuit ref_circ, FTProject prj, FTComponent c, FTCircuit c_circ, string name)
        {
            // The cast to object makes this a reference comparison, so any overloaded equality on
            // FTCircuit is skipped. A null circuit returns the name unchanged.
            if (c_circ == null || (object)c_circ == (object)ref_circ) {
                return name;
            }
            else {
                // With dotted path "Top.Sub" and name "K1" the result is "Top.Sub.K1".
                return prj._f4252_.GetDottedPath(c_circ) + "." + name;
            }
        }
        /// <summary>
        /// The second loop starts only after every component has been through the first loop, so
        /// extents are measured after the `_f38bf_` calls. On cancellation the method returns null,
        /// not a partly processed list. Otherwise it returns the same list instance.
        /// </summary>
        public static ComponentList<FTComponent> _f31a9_(ComponentList<FTComponent> comps, System.ComponentModel.BackgroundWorker worker)
        {
            foreach (FTComponent c in comps) {
                if (c.ObjType == FTObject.ObjectType._e15b_ && c._f388a_ != null) {
                    c._f38bf_();
                }
                // Cancellation is checked after each component in both passes.
                if (worker != null && worker.CancellationPending) {
                    return null;
                }
            }
            // All seven flags of the DrawOptions are set, and the same instance is used for every
            // extent in the second pass.
            FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions whatToIgnore = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
            foreach (FTComponent c in comps) {
                // The extent comes from `GetRealExtent` and is stored back through `_f3580_` on
                // the same GraphProps.
                c.GraphProps._f3580_(c.GraphProps.GetRealExtent(whatToIgnore));
                if (worker != null && worker.CancellationPending) {
                    return null;
                }
            }
            return comps;
        }
        // check connector intersection with line
        private static bool _f31ab_(double p1, double p2, double q1, double q2)
        {
            // Both ranges are put in order first, so callers may pass their endpoints in either
            // order.
            double p1tmp = (p1 < p2) ? p1 : p2;
            double p2tmp = (p1 > p2) ? p1 : p2;
            double q1tmp = (q1 < q2) ? q1 : q2;
            double q2tmp = (q1 > q2) ? q1 : q2;
            // Overlap counts only when it is larger than 3 units at each end. For p=(0,10) and
            // q=(8,20): 10 <= 8+3, so false. For p=(0,20) and q=(8,30): neither test holds, so
            // true.
            if (p2tmp <= q1tmp + 3 || p1tmp >= q2tmp - 3)
                return false;
            else
                return true;
        }
        // Draw the arrow inside triconnector that indicates direction
        private static void _f31d2_(List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> shapes, FTComponent.ComponentGraphics.TriConStyle style)
        {
            // The arrow is 12 units long, runs through the component's local origin and carries
            // the arrowhead at its end point. INTL draws (6,0)→(-6,0), pointing left. Any other
            // style leaves all four values at zero.
            double startX = 0, startY = 0, endX = 0, endY = 0;
            if (style == FTComponent.ComponentGraphics.TriConStyle.INTL) { startX = 6; endX = -6; }
            if (style == FTComponent.ComponentGraphics.TriConStyle.INTR) { startX = -6; endX = 6; }
            if (style == FTComponent.ComponentGraphics.TriConStyle.INTT) { startY = 6; endY = -6; }
            if (style == FTComponent.ComponentGraphics.TriConStyle.INTB) { startY = -6; endY = 6; }
            FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive shape = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
            shape.AddLine(startX, startY, endX, endY, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_ARROW3);
            shapes.Add(shape);
        }
        /// <summary>
        /// `modified` is set only when a connector offset changes. A layer rebuild that follows
        /// only from a style difference calls `_f2dae_` but leaves `modified` false.
        /// </summary>
        public static ComponentList<FTComponent> _f31d3_(ComponentList<FTComponent> comps, out bool modified, System.ComponentModel.BackgroundWorker worker)
        {
            modified = false;

            // One list is reused for every component and cleared at the start of each matching
            // component.
            List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> trishape = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>(2);

            try {
                // The lock spans the whole loop. Returning null on cancellation still releases it,
                // because the lock statement exits through its finally block.
                lock (FTProject.SyncRoot) {
                    // This list is shared by the `GetAllConnectors` calls of every component in
                    // the pass, not created anew for each component.
                    List<FTConnector> alreadyConnected = new List<FTConnector>();

                    foreach (FTComponent comp in comps) {
                        if (worker != null && worker.CancellationPending) {
                            return null;
                        }
                        // Exceptions are swallowed per component, so a failure on one component
                        // does not stop the rest.
                        try {
                            if (comp.ObjType == FTObject.ObjectType._e159_) {
                                trishape.Clear();
                                // Later code reads and writes `Layers[0]`, so at least one layer
                                // must exist first.
                                if (comp.GraphProps.Layers.Length < 1) {
                                    comp.GraphProps.AddLayer("default");
                                }
                                foreach (FTConnector conn in comp.GetAllConnectors(alreadyConnected)) {
                                    // The center is rounded to whole units, so the side tests
                                    // below compare integers.
                                    int tricon_x = (int)Math.Round(comp.GraphProps.center.X);
                                    int tricon_y = (int)Math.Round(comp.GraphProps.center.Y);
                                    // The old offset is saved and the offset is reset to (0,0).
                                    // Each pass recomputes it from scratch, and the saved value
                                    // shows whether it moved.
                                    PointD fooX = conn.GraphProps._f3997_;
                                    conn.GraphProps._f3997_ = new PointD(0, 0);
                                    FTComponent.ComponentGraphics.TriConStyle style = comp.GraphProps.tricon_style;
                                    // An unconnected connector keeps a zero offset. It counts as a
                                    // change only if it had a non-zero offset before. INT styles
                                    // still get their arrow, and `continue` skips snapping and
                                    // line moving.
                                    if (conn.connection == null) {
                                        if (!FTCompare.IsEqual(fooX, conn.GraphProps._f3997_)) {
                                            comp.changed = modified = true;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.INTL
                                            || style == FTComponent.ComponentGraphics.TriConStyle.INTR
                                            || style == FTComponent.ComponentGraphics.TriConStyle.INTT
                                            || style == FTComponent.ComponentGraphics.TriConStyle.INTB) {
                                            _f31d2_(trishape, style);
                                        }
                                        continue;
                                    }
                                    PointD connpt = conn._f39ba_();
                                    int conn_x = (int)Math.Round(connpt.X);
                                    int conn_y = (int)Math.Round(connpt.Y);
                                    // snap connector to center position
                                    if (Math.Abs(conn_x + fooX.X - tricon_x) > 6 || Math.Abs(conn_y + fooX.Y - tricon_y) > 6) {
                                        // p1 and p2 are the ends of a stub line relative to the
                                        // center. All zeros means no stub is drawn.
                                        double p1_x = 0, p1_y = 0, p2_x = 0, p2_y = 0;
                                        // The S/N styles move the offset ±6 on X when the
                                        // connector is on the side the style names. The stub runs
                                        // from (0,±6) to (±6,0). SNW with the connector on the
                                        // left gives offset X = -6 and a line (0,6)→(-6,0).
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.SNW && conn_x < tricon_x) {
                                            conn.GraphProps._f3997_.X = 6 - 12;
                                            p1_y = 6; p2_x = 6 - 12;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.SNE && conn_x > tricon_x) {
                                            conn.GraphProps._f3997_.X = 12 - 6;
                                            p1_y = 6; p2_x = 12 - 6;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.SWE && conn_x > tricon_x) {
                                            conn.GraphProps._f3997_.X = 12 - 6;
                                            p1_y = 6; p2_x = 12 - 6;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.SEW && conn_x < tricon_x) {
                                            conn.GraphProps._f3997_.X = 6 - 12;
                                            p1_y = 6; p2_x = 6 - 12;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.NSW && conn_x < tricon_x) {
                                            conn.GraphProps._f3997_.X = 6 - 12;
                                            p1_y = 6 - 12; p2_x = 6 - 12;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.NSE && conn_x > tricon_x) {
                                            conn.GraphProps._f3997_.X = 12 - 6;
                                            p1_y = 6 - 12; p2_x = 12 - 6;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.NWE && conn_x > tricon_x) {
                                            conn.GraphProps._f3997_.X = 12 - 6;
                                            p1_y = 6 - 12; p2_x = 12 - 6;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.NEW && conn_x < tricon_x) {
                                            conn.GraphProps._f3997_.X = 6 - 12;
                                            p1_y = 6 - 12; p2_x = 6 - 12;
                                        }
                                        // The W/E styles mirror this on the other axis: the offset
                                        // moves ±6 on Y when the connector is below or above, and
                                        // the stub runs from (±6,0) to (0,±6).
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.WES && conn_y > tricon_y) {
                                            conn.GraphProps._f3997_.Y = 12 - 6;
                                            p1_x = 6 - 12; p2_y = 6;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.WEN && conn_y < tricon_y) {
                                            conn.GraphProps._f3997_.Y = 6 - 12;
                                            p1_x = 6 - 12; p2_y = 6 - 12;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.WSN && conn_y < tricon_y) {
                                            conn.GraphProps._f3997_.Y = 6 - 12;
                                            p1_x = 6 - 12; p2_y = 6 - 12;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.WNS && conn_y > tricon_y) {
                                            conn.GraphProps._f3997_.Y = 12 - 6;
                                            p1_x = 6 - 12; p2_y = 6;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.EWS && conn_y > tricon_y) {
                                            conn.GraphProps._f3997_.Y = 12 - 6;
                                            p1_x = 6; p2_y = 6;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.EWN && conn_y < tricon_y) {
                                            conn.GraphProps._f3997_.Y = 6 - 12;
                                            p1_x = 6; p2_y = 6 - 12;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.ESN && conn_y < tricon_y) {
                                            conn.GraphProps._f3997_.Y = 6 - 12;
                                            p1_x = 6; p2_y = 6 - 12;
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.ENS && conn_y > tricon_y) {
                                            conn.GraphProps._f3997_.Y = 12 - 6;
                                            p1_x = 6; p2_y = 6;
                                        }
                                        // INT styles only move the offset 6 units toward the
                                        // connector's side and set no stub, so the arrow branch
                                        // further down draws them.
                                        if ((style == FTComponent.ComponentGraphics.TriConStyle.INTL
                                            || style == FTComponent.ComponentGraphics.TriConStyle.INTR) && conn_x < tricon_x) {
                                            conn.GraphProps._f3997_.X = 6 - 12;
                                        }
                                        if ((style == FTComponent.ComponentGraphics.TriConStyle.INTL
                                            || style == FTComponent.ComponentGraphics.TriConStyle.INTR) && conn_x > tricon_x) {
                                            conn.GraphProps._f3997_.X = 12 - 6;
                                        }
                                        if ((style == FTComponent.ComponentGraphics.TriConStyle.INTT
                                            || style == FTComponent.ComponentGraphics.TriConStyle.INTB) && conn_y < tricon_y) {
                                            conn.GraphProps._f3997_.Y = 6 - 12;
                                        }
                                        if ((style == FTComponent.ComponentGraphics.TriConStyle.INTT
                                            || style == FTComponent.ComponentGraphics.TriConStyle.INTB) && conn_y > tricon_y) {
                                            conn.GraphProps._f3997_.Y = 12 - 6;
                                        }
                                        // BR styles set both offset axes. For BRS with the
                                        // connector on the left: X = -6, Y = 6 whenever `conn_y`
                                        // differs from the center, and the stub is (-6,0)→(0,6).
                                        // If `conn_x` equals the center's X, no stub is set.
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.BRS) {
                                            if (conn_x < tricon_x) { conn.GraphProps._f3997_.X = 6 - 12; p1_x = 6 - 12; p2_y = 12 - 6; }
                                            if (conn_x > tricon_x) { conn.GraphProps._f3997_.X = 12 - 6; p1_x = 12 - 6; p2_y = 12 - 6; }
                                            if (conn_y > tricon_y || conn_y < tricon_y) { conn.GraphProps._f3997_.Y = 12 - 6; }
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.BRN) {
                                            if (conn_x < tricon_x) { conn.GraphProps._f3997_.X = 6 - 12; p1_x = 6 - 12; p2_y = 6 - 12; }
                                            if (conn_x > tricon_x) { conn.GraphProps._f3997_.X = 12 - 6; p1_x = 12 - 6; p2_y = 6 - 12; }
                                            if (conn_y > tricon_y || conn_y < tricon_y) { conn.GraphProps._f3997_.Y = 6 - 12; }
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.BRE) {
                                            if (conn_y < tricon_y) { conn.GraphProps._f3997_.Y = 6 - 12; p1_y = 6 - 12; p2_x = 12 - 6; }
                                            if (conn_y > tricon_y) { conn.GraphProps._f3997_.Y = 12 - 6; p1_y = 6; p2_x = 12 - 6; }
                                            if (conn_x > tricon_x || conn_x < tricon_x) { conn.GraphProps._f3997_.X = 12 - 6; }
                                        }
                                        if (style == FTComponent.ComponentGraphics.TriConStyle.BRW) {
                                            if (conn_y < tricon_y) { conn.GraphProps._f3997_.Y = 6 - 12; p1_y = 6 - 12; p2_x = 6 - 12; }
                                            if (conn_y > tricon_y) { conn.GraphProps._f3997_.Y = 12 - 6; p1_y = 6; p2_x = 6 - 12; }
                                            if (conn_x > tricon_x || conn_x < tricon_x) { conn.GraphProps._f3997_.X = 6 - 12; }
                                        }
                                        // One non-zero endpoint is enough for a stub. With no
                                        // stub, the INT styles fall back to the arrow.
                                        if (!FTCompare.IsZero(p1_x) || !FTCompare.IsZero(p1_y) || !FTCompare.IsZero(p2_x) || !FTCompare.IsZero(p2_y)) {
                                            FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive shape = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
                                            shape.AddLine(p1_x, p1_y, p2_x, p2_y, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
                                            trishape.Add(shape);
                                        } else {
                                            if (style == FTComponent.ComponentGraphics.TriConStyle.INTL
                                                || style == FTComponent.ComponentGraphics.TriConStyle.INTR
                                                || style == FTComponent.ComponentGraphics.TriConStyle.INTT
                                                || style == FTComponent.ComponentGraphics.TriConStyle.INTB) {
                                                _f31d2_(trishape, style);
                                            }
                                        }
                                    }
                                    // The move equals old offset minus new offset. Going from
                                    // (0,0) to (-6,0) gives `connmove_x` = 6.
                                    if (!FTCompare.IsEqual(fooX, conn.GraphProps._f3997_)) {
                                        double connmove_x = fooX.X - conn.GraphProps._f3997_.X;
                                        double connmove_y = fooX.Y - conn.GraphProps._f3997_.Y;
                                        // For the connector's own line, every point except index 0
                                        // is shifted by the move. Otherwise only the last point of
                                        // the connected partner's line is shifted, by the negated
                                        // move. In both cases `_f34a1_` runs afterwards on the
                                        // line that changed.
                                        if (conn.line != null) {
                                            for (int i = 1; i < conn.line.GraphProps.point.Count; i++) {
                                                conn.line.GraphProps.point[i] = new PointD(conn.line.GraphProps.point[i].X + connmove_x, conn.line.GraphProps.point[i].Y + connmove_y);
                                            }
                                            conn.line._f34a1_();
                                        } else {
                                            // `pt_n` is the last index. An empty point list throws
                                            // here, and the per-component catch absorbs it.
                                            int pt_n = conn.connection.line.GraphProps.point.Count - 1;
                                            conn.connection.line.GraphProps.point[pt_n] = new PointD(conn.connection.line.GraphProps.point[pt_n].X - connmove_x, conn.connection.line.GraphProps.point[pt_n].Y - connmove_y);
                                            conn.connection.line._f34a1_();
                                        }
                                        comp.changed = modified = true;
                                    }
                                }
                                {
                                    // Layer 0 is rewritten only if the primitive count differs or
                                    // one primitive differs in order, so an unchanged component is
                                    // not touched.
                                    bool changed = false;
                                    if (trishape.Count != comp.GraphProps.Layers[0].get_prim_count) {
                                        changed = true;
                                    } else {
                                        for (int i = 0; i < trishape.Count; i++) {
                                            if (!FTCompare.PrimitiveEqual(trishape[i], comp.GraphProps.Layers[0].Primitives[i])) {
                                                changed = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (changed) {
                                        if (trishape.Count > 0) {
                                            comp.GraphProps.Layers[0].SetPrimitives(trishape);
                                        } else {
                                            // When no shapes were built, `_f36f6_` runs on layer 0
                                            // instead of setting an empty list.
                                            comp.GraphProps.Layers[0]._f36f6_();
                                        }
                                        comp._f2dae_();
                                    }
                                }
                            }
                        } catch { }
                    }
                }
            } catch { }
            // The same list comes back even when exceptions were swallowed. Null is returned only
            // on cancellation.
            return comps;
        }
    }
    // $RNR$ \endcond
}
