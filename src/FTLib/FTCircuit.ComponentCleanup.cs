/*
 * Indexes components and lines by designation and prunes a component list before further
 * processing, all as static helpers on FTCircuit. _f3201_, _f3204_ and _f3205_ fill caller-owned
 * dictionaries: lines under a key made by _f2d33_, components under their own and their
 * connectors' designations, and terminal strips under terminal ids. The _f3202_ overloads hit-test
 * a point or a segment against a component's drawn layers after mapping it into the component's
 * unrotated, unscaled frame. The public _fXXXX_ passes change the list they are given and return
 * that same list; most check BackgroundWorker cancellation between components and swallow
 * exceptions, so an interrupted or failing pass keeps whatever changes it had already made.
 * _f320c_ gathers project references and hands them to ComputeBindingList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ValdeVan.FluidTools;
using System.Runtime.InteropServices;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Groups the lines attached to one component's connectors by the key _f2d33_ makes from
        /// each line's designation, adding to the caller's dictionary across calls. When circ_lines
        /// is given, it also collects the IDs of those lines. connectorBuffer is passed straight to
        /// GetAllConnectors.
        /// </summary>
        private static void _f3201_(FTComponent comp, Dictionary<string, List<FTLine>> designations, List<FTConnector> connectorBuffer, HashSet<long> circ_lines = null)
        {
            // Only visible components count, excluding type _e15b_ and any whose ConnectorCount is zero
            // or negative.
            if ((comp.GraphProps.visible) && (comp.ObjType != FTObject.ObjectType._e15b_) && (comp.ConnectorCount > 0))
            {
                foreach (FTConnector conn in comp.GetAllConnectors(connectorBuffer))
                {
                    // A connector counts only when it is connected and its line has a non-null
                    // _f340c_ with blueprint_object set. The lists do not check for duplicates, so
                    // a line reached through several connectors is listed once per connector.
                    if ((conn.connection != null) && (conn.line != null) && (conn.line._f340c_ != null) && (conn.line._f340c_.blueprint_object))
                    {
                        if (circ_lines != null)
                        {
                            // The HashSet keeps each line ID once, however many connectors lead to
                            // it.
                            circ_lines.Add(conn.line.ID);
                        }

                        // Designations that _f2d33_ maps to the same key share one list.
                        string key = _f2d33_(conn.line.designation);
                        if (!designations.ContainsKey(key))
                        {
                            designations[key] = new List<FTLine>() { conn.line };
                        }
                        else
                        {
                            designations[key].Add(conn.line);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when tri has ObjType _e159_ and its center hits something drawn in one
        /// of comp's layers. Any exception, from any layer, ends the search with false.
        /// </summary>
        private static bool _f3202_(FTComponent tri, FTComponent comp)
        {
            // Check if the triangle center hits the component body
            try
            {
                if ((tri.ObjType == FTObject.ObjectType._e159_))
                {
                    // A hit is recognised by comparing _f3579_'s result with this
                    // default-constructed primitive: any result that differs from it counts as a
                    // hit.
                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive rezult = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive(); ;
                    List<PointD> points = new List<PointD>();
                    FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions cache = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(false, false, false, false, false, false, false);
                    // Tolerance handed to _f3579_, in the same units as the component's
                    // coordinates.
                    double search_distance = 5;

                    {
                        foreach (FTComponent.ComponentGraphics.GraphicsLayer lr in comp.GraphProps.Layers)
                        {
                            // p1 is built afresh for each layer because UnRotateAt changes it in
                            // place; reusing it would apply the inverse transform once per layer.
                            PointD p1 = new PointD(tri.GraphProps.center.X, tri.GraphProps.center.Y); ;
                            // The inverse transform is skipped only when rotation is zero and both
                            // scales equal 1 under FTCompare's tolerance; otherwise the point is
                            // mapped back about comp's center into the frame the layers are drawn
                            // in.
                            if ((!FTCompare.IsZero(comp.GraphProps.rotation)) || (!FTCompare.IsEqual(comp.GraphProps.scale_x, 1f)) || (!FTCompare.IsEqual(comp.GraphProps.scale_y, 1f)))
                            {
                                p1.UnRotateAt(comp.GraphProps.center, comp.GraphProps.rotation, comp.GraphProps.scale_x, comp.GraphProps.scale_y);
                            }

                            int unused;
                            FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive rez = lr._f3579_(p1, comp.GraphProps.center, out _, out unused, search_distance, cache);
                            // The first layer that hits decides; later layers are not searched.
                            if (!rez.Equals(rezult))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Segment overload. Both end points are mapped into comp's unrotated, unscaled frame and
        /// the resulting segment is tested layer by layer. It returns true on the first hit and
        /// false when nothing is hit or an exception is thrown.
        /// </summary>
        private static bool _f3202_(LineSegmentD l, FTComponent comp)
        {
            // Check if the line intersects the component body       
            try
            {
                {
                    {
                        List<PointD> points = new List<PointD>();
                        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive rezult = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive(); ;
                        FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions cache = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(false, false, false, false, false, false, false);
                        double search_distance = 5;

                        List<LineSegmentD> lines = new List<LineSegmentD>();

                        foreach (FTComponent.ComponentGraphics.GraphicsLayer lr in comp.GraphProps.Layers)
                        {
                            PointD p1 = l.p1;
                            PointD p2 = l.p2;
                            // Same condition as in the point overload: both ends are transformed
                            // only when comp is rotated or scaled.
                            if ((!FTCompare.IsZero(comp.GraphProps.rotation)) || (!FTCompare.IsEqual(comp.GraphProps.scale_x, 1f)) || (!FTCompare.IsEqual(comp.GraphProps.scale_y, 1f)))
                            {
                                p1.UnRotateAt(comp.GraphProps.center, comp.GraphProps.rotation, comp.GraphProps.scale_x, comp.GraphProps.scale_y);
                                p2.UnRotateAt(comp.GraphProps.center, comp.GraphProps.rotation, comp.GraphProps.scale_x, comp.GraphProps.scale_y);
                            }

                            lines.Clear();
                            // A new segment is built from the transformed end points, and that is
                            // what each layer tests.
                            LineSegmentD l2 = new LineSegmentD(p1, p2);
                            int unused;
                            FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive rez = lr._f3579_(l2, comp.GraphProps.center, out _, out unused, true, 1, search_distance, cache);
                            if (!rez.Equals(rezult))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Indexes one component for designation lookups. A terminal strip first registers its
        /// terminal ids, whatever its designation. Then a designated blueprint component is listed
        /// under its normalized key and also under each connector designation. Connector
        /// designations are used as they stand, without _f2d33_, so they can end up as keys beside
        /// the normalized ones. A given component is listed at most once per key.
        /// </summary>
        private static void _f3204_(Dictionary<string, ComponentList<FTComponent>> designations, Dictionary<long, ComponentList<FTComponent>> terminal_references, FTComponent comp)
        {
            if (comp.ObjType == FTObject.ObjectType.TerminalStrip)
            {
                // This runs before the designation test, so a terminal strip without a designation
                // still enters terminal_references.
                _f3205_(comp, terminal_references);
            }


            if (!string.IsNullOrEmpty(comp.designation))
            {
                string key = _f2d33_(comp.designation);
                // Components whose _f340c_.blueprint_object is false are never indexed by
                // designation.
                if (comp._f340c_.blueprint_object)
                {
                    // Only components for which display_in_parts_lists holds, or _f3529_ does not, are indexed.
                    if ((comp.display_in_parts_lists) || (!comp._f3529_))
                    {
                        if (!designations.ContainsKey(key))
                        {
                            designations.Add(key, new ComponentList<FTComponent>());
                        }
                        ComponentList<FTComponent> ref_comps = designations[key];
                        // Repeated calls for the same component leave each list unchanged.
                        if (!ref_comps.Contains(comp))
                        {
                            ref_comps.Add(comp);
                        }

                        foreach (FTConnector conn in comp.GetAllConnectors())
                        {
                            // Only connectors with a non-null _f39a5_ and a non-empty designation
                            // add keys.
                            if ((conn._f39a5_ != null) && (!string.IsNullOrEmpty(conn.designation)))
                            {
                                // Connectors whose _f39a5_ has _f3988_ set add no key of their
                                // own.
                                if (conn._f39a5_._f3988_)
                                {
                                    continue;
                                }

                                if (!designations.ContainsKey(conn.designation))
                                {
                                    designations.Add(conn.designation, new ComponentList<FTComponent>());
                                }
                                ref_comps = designations[conn.designation];
                                if (!ref_comps.Contains(comp))
                                {
                                    ref_comps.Add(comp);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each positive terminal_id of a terminal strip to the strips that contain it; ids of
        /// zero or below are ignored. An exception leaves any ids added before it in place.
        /// </summary>
        private static void _f3205_(FTComponent comp, Dictionary<long, ComponentList<FTComponent>> terminal_references)
        {
            try
            {
                if ((comp.ObjType == FTObject.ObjectType.TerminalStrip) && (comp.TerminalStrip != null)
                    && (comp.TerminalStrip.terminals != null))
                {
                    foreach (FTComponent.Symbol.Terminal terminal in comp.TerminalStrip.terminals)
                    {
                        if (terminal.terminal_id > 0)
                        {
                            if (!terminal_references.ContainsKey(terminal.terminal_id))
                            {
                                terminal_references.Add(terminal.terminal_id, new ComponentList<FTComponent>());
                            }
                            ComponentList<FTComponent> ref_comps = terminal_references[terminal.terminal_id];
                            // Each strip is listed at most once per id, even if it repeats a
                            // terminal id.
                            if (!ref_comps.Contains(comp))
                            {
                                ref_comps.Add(comp);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes unconnected, non-mechanical connectors that lie outside the component's extent
        /// on either axis, and records their IDs in comps.deleted_ids. With extent width 20,
        /// reference_x 5 and offset 18, the position 23 is greater than 20 and the connector is
        /// removed. A position of -23 is removed too, because Math.Abs is used.
        /// </summary>
        public static ComponentList<FTComponent> _f3206_(ComponentList<FTComponent> comps, BackgroundWorker worker)
        {
            List<FTConnector> connectorBuffer = new List<FTConnector>();

            foreach (FTComponent comp in comps)
            {
                try
                {
                    // On cancellation the list comes back with the components already handled
                    // changed and the rest untouched.
                    if ((worker != null) && (worker.CancellationPending))
                    {
                        return comps;
                    }
                    // The connectors to remove are gathered first and removed only after the scan,
                    // so _f3968_ does not run while GetAllConnectors' result is being enumerated.
                    var remove_connectors = new List<FTConnector>(100);
                    foreach (FTConnector conn in comp.GetAllConnectors(connectorBuffer))
                        if ((conn.connection == null) && (conn.domain != FTObject.Domain.Mechanical))
                            if ((Math.Abs(conn.layer.reference_x + conn.GraphProps._f3997_.X) > comp.GraphProps.extent.Width) ||
                                (Math.Abs(conn.layer.reference_y + conn.GraphProps._f3997_.Y) > comp.GraphProps.extent.Height))
                                remove_connectors.Add(conn);
                    foreach (FTConnector conn in remove_connectors)
                    {
                        comp._f3968_(conn);
                        // Each removed connector's ID is added to the list's deleted_ids.
                        comps.deleted_ids.Add(conn.ID);
                    }
                }
                catch
                {
                }
            }
            return comps;
        }

        /// <summary>
        /// For each unconnected ElectricLabel or PropElectricLabel connector that has a designation
        /// but no label_component, and whose _f39a5_ has _f3986_ false, asks _f380c_ to create a
        /// text component. The new texts are appended to comps. changed is set to true when at
        /// least one is created and is never set back to false.
        /// </summary>
        public static ComponentList<FTComponent> _f3207_(ComponentList<FTComponent> comps, FTCircuit ref_circ, ref Boolean changed, BackgroundWorker worker, bool textOption1, bool textOption2)
        {
            try
            {
                ComponentList<FTComponent> new_comps = new ComponentList<FTComponent>();
                List<FTConnector> connectorBuffer = new List<FTConnector>();

                foreach (FTComponent comp in comps)
                {
                    try
                    {
                        if ((worker != null) && (worker.CancellationPending))
                        {
                            // A cancel here returns before the append below, so texts made so far
                            // are dropped, although changed may already be true.
                            return comps;
                        }
                        foreach (FTConnector conn in comp.GetAllConnectors(connectorBuffer))
                        {
                            if (conn.connection == null)
                            {
                                if ((conn.domain == FTObject.Domain.ElectricLabel || conn.domain == FTObject.Domain.PropElectricLabel)
                                    && (conn._f39a5_ != null) && (!conn._f39a5_._f3986_))
                                {
                                    if (!string.IsNullOrEmpty(conn.designation))
                                    {
                                        if (conn.label_component == null)
                                        {
                                            // auto create property text
                                            {
                                                bool createFlag = true;
                                                // A shallow clone of ref_circ is made for each text.
                                                // Its History and bitmap are cleared, and its
                                                // Components is set to a list built from comps, so
                                                // that _f380c_ sees the components being processed.
                                                FTCircuit circ = (FTCircuit)ref_circ.MemberwiseClone();
                                                circ.History = null;
                                                circ._f2da6_.bmp = null;
                                                circ.Components = new ComponentList<FTComponent>(comps);
                                                FTComponent newcomp = FTComponent._f380c_(circ, conn, conn.designation, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None, createFlag, textOption1, textOption2, 0);
                                                if (newcomp != null)
                                                {
                                                    new_comps.Add(newcomp);
                                                    // Both the new component and the caller's flag are
                                                    // marked as changed.
                                                    changed = newcomp.changed = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // New texts are appended only after the loop, because adding to comps inside the
                // foreach would change the collection being enumerated.
                if ((new_comps != null) && (new_comps.Count > 0))
                {
                    comps.AddRange(new_comps);
                }
            }
            catch
            {
            }
            return comps;
        }

        /// <summary>
        /// Removes from each component's UserAttributes every attribute whose name matches the id
        /// of an attribute in DKI._f3914_. worker is not consulted.
        /// </summary>
        public static ComponentList<FTComponent> _f3209_(ComponentList<FTComponent> comps, BackgroundWorker worker)
        {
            try
            {
                foreach (FTComponent comp in comps)
                {
                    Dictionary<string, Boolean> propList = new Dictionary<string, Boolean>();
                    if ((comp.DKI != null) && (comp.DKI._f3914_ != null))
                    {
                        foreach (FTComponent.ComponentAttribute attr in comp.DKI._f3914_)
                        {
                            // Dictionary.Add throws on a repeated id. The outer catch then ends
                            // the whole pass, so later components keep their attributes.
                            propList.Add(attr.id, true);
                        }
                    }
                    if (propList.Count > 0)
                    {
                        // Matches are collected first and removed afterwards, because removing
                        // from UserAttributes while enumerating it would throw.
                        List<FTComponent.ComponentAttribute> removeAttributes = new List<FTComponent.ComponentAttribute>();
                        if (comp.UserAttributes != null)
                        {
                            foreach (FTComponent.ComponentAttribute attrib in comp.UserAttributes)
                            {
                                if (propList.ContainsKey(attrib.name))
                                {
                                    removeAttributes.Add(attrib);
                                }
                            }
                            foreach (FTComponent.ComponentAttribute attr in removeAttributes)
                            {
                                comp.UserAttributes.Remove(attr);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return comps;
        }

        // Remove hidden connector texts that sit at their automatic layout position
        public static ComponentList<FTComponent> _f320a_(ComponentList<FTComponent> comps, FTKB kb, BackgroundWorker worker)
        {
            try
            {
                ComponentList<FTComponent> remove_texts = new ComponentList<FTComponent>();
                List<FTConnector> connectorBuffer = new List<FTConnector>();

                foreach (FTComponent comp in comps)
                {
                    try
                    {
                        // Only components of ObjType Component are examined. Other kinds are
                        // skipped before the cancellation check.
                        if (comp.ObjType != FTObject.ObjectType.Component)
                        {
                            continue;
                        }
                        if ((worker != null) && (worker.CancellationPending))
                        {
                            return comps;
                        }

                        foreach (FTConnector conn in comp.GetAllConnectors(connectorBuffer))
                        {
                            // For a component with _f34ff_ set, the analogue text connector is
                            // hidden when nothing is connected to it.
                            if ((comp._f34ff_) && (conn == comp.GetAnalogueTextConnector()) && (conn.connection == null))
                            {
                                conn.GraphProps.visible = false;
                            }

                            // Label connectors, and connectors whose _f39a5_ has _f3986_ set, keep
                            // their texts.
                            if ((conn.domain == FTObject.Domain.ElectricLabel || conn.domain == FTObject.Domain.PropElectricLabel)
                                || ((conn._f39a5_ != null) && (conn._f39a5_._f3986_)))
                            {
                                continue;
                            }

                            // Only labels that are hidden and have _f3544_ false are candidates
                            // for removal.
                            if ((conn.label_component != null) && (!conn.label_component.GraphProps.visible) && (!conn.label_component.GraphProps._f3544_))
                            {

                                FTComponent txt = conn.label_component;
                                // txt x and y delta
                                double txtxdelta = txt.GraphProps.origin.X - conn.Center.X;
                                double txtydelta = txt.GraphProps.origin.Y - conn.Center.Y;
                                // The offset is moved from the text's origin to its alignment
                                // anchor: a Right-aligned text adds its full width and a
                                // Center-aligned one half of it. Origin X 100, connector center X
                                // 90 and width 30, Right-aligned, gives 10 + 30 = 40.
                                if (txt.GraphProps.text_box.halign == FTComponent.ComponentGraphics._f354f_.Right)
                                {
                                    txtxdelta += txt.GraphProps.extent.Width;
                                }
                                if (txt.GraphProps.text_box.halign == FTComponent.ComponentGraphics._f354f_.Center)
                                {
                                    txtxdelta += (txt.GraphProps.extent.Width / 2);
                                }
                                if (txt.GraphProps.text_box.valign == FTComponent.ComponentGraphics._f3550_.Bottom)
                                {
                                    txtydelta += txt.GraphProps.extent.Height;
                                }

                                if (txt.GraphProps.text_box.valign == FTComponent.ComponentGraphics._f3550_.Center)
                                {
                                    txtydelta += (txt.GraphProps.extent.Height / 2);
                                }

                                // These starting values are overwritten by the out parameters of
                                // _f346f_.
                                FTComponent.ComponentGraphics._f354f_ horizontal_align = FTComponent.ComponentGraphics._f354f_.Right;
                                FTComponent.ComponentGraphics._f3550_ vertical_align = FTComponent.ComponentGraphics._f3550_.Center;

                                // automatic layout of text inserted connector texts will be exactly at the same position
                                double xdelta = 10;
                                string dt = "?";
                                // _f346f_ returns the automatic label position for this connector
                                // together with the alignment it would use.
                                PointD p1 = comp._f346f_(kb, conn, out horizontal_align, out vertical_align, ref dt, false, comps._fea7_);
                                // The automatic position is moved by 10 for Right or Bottom
                                // alignment and by 5 for Center. Auto position (120, 50) with
                                // Right and Center becomes (130, 55).
                                if (horizontal_align == FTComponent.ComponentGraphics._f354f_.Right)
                                {
                                    p1.X += xdelta;
                                }
                                else if (horizontal_align == FTComponent.ComponentGraphics._f354f_.Center)
                                {
                                    p1.X += xdelta / 2;
                                }
                                if (vertical_align == FTComponent.ComponentGraphics._f3550_.Bottom)
                                {
                                    p1.Y += xdelta;
                                }
                                else if (vertical_align == FTComponent.ComponentGraphics._f3550_.Center)
                                {
                                    p1.Y += xdelta / 2;
                                }

                                // Both sides are compared after rounding. Continuing the example,
                                // a text at origin (100, 50), Right-aligned with width 30 and
                                // Center-aligned with height 10, anchors at (130, 55), which
                                // matches, so the text is removed.
                                if ((Math.Round(p1.X) == Math.Round(txtxdelta + conn.Center.X))
                                    && (Math.Round(p1.Y) == Math.Round(txtydelta + conn.Center.Y)))
                                {
                                    // The connector's link is cleared here; the text itself is
                                    // taken out of comps after the loop.
                                    conn.label_component = null;
                                    remove_texts.Add(txt);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // Removal waits until enumeration of comps is over.
                if ((remove_texts != null) && (remove_texts.Count > 0))
                {
                    foreach (FTComponent txt in remove_texts)
                    {
                        comps.Remove(txt);
                    }
                }
            }
            catch
            {
            }

            return comps;
        }

        // Remove references of not visible components from components
        public static ComponentList<FTComponent> _f320b_(ComponentList<FTComponent> comps, BackgroundWorker worker)
        {
            try
            {
                ComponentList<FTComponent> remove_components = new ComponentList<FTComponent>();

                // componentSet answers membership tests for the list. lineSet holds every line
                // reached from a listed component's connector. map_id_to_comps finds components by
                // ID during removal.
                var componentSet = new Hashtable(comps.Count);
                var map_id_to_comps = new Dictionary<long, FTComponent>();
                var lineSet = new Hashtable(comps.Count * 4);


                List<FTConnector> connectorBuffer = new List<FTConnector>();

                foreach (FTComponent comp in comps)
                {
                    map_id_to_comps[comp.ID] = comp;
                    componentSet.Add(comp, true);

                    foreach (FTConnector conn in comp.GetAllConnectors(connectorBuffer))
                        if (conn.line != null)
                            lineSet[conn.line] = true;
                }

                foreach (FTComponent comp in comps)
                {
                    if ((worker != null) && (worker.CancellationPending))
                    {
                        return comps;
                    }

                    Boolean removeRef = false;

                    // A parent_object is cleared when it points to a component outside the list,
                    // to a connector with no component or whose component is outside the list, or
                    // to a line not in lineSet. A component that loses its parent this way is
                    // removed further down.
                    if (comp.parent_object != null)
                    {
                        if ((comp.parent_object is FTComponent) && (!componentSet.ContainsKey((FTComponent)comp.parent_object)))
                        {
                            comp.parent_object = null;
                        }
                        else if ((comp.parent_object is FTConnector) && (((FTConnector)comp.parent_object).component == null))
                        {
                            comp.parent_object = null;
                        }
                        else if ((comp.parent_object is FTConnector) && (!componentSet.ContainsKey(((FTConnector)comp.parent_object).component)))
                        {
                            comp.parent_object = null;
                        }
                        else if ((comp.parent_object is FTLine) && (!lineSet.ContainsKey((FTLine)comp.parent_object)))
                        {
                            comp.parent_object = null;
                        }
                        if (comp.parent_object == null)
                        {
                            removeRef = true;
                        }
                    }

                    // _f388b_ and _f3891_ are cleared when they point outside the list.
                    if (comp._f388b_ != null)
                    {
                        if ((comp._f388b_ != null) && (!componentSet.ContainsKey(comp._f388b_)))
                        {
                            comp._f388b_ = null;
                        }
                    }

                    if (comp._f3891_ != null)
                    {
                        if ((comp._f3891_ != null) && (!componentSet.ContainsKey(comp._f3891_)))
                        {
                            comp._f3891_ = null;
                        }
                    }

                    if ((comp.label_component != null) && (!componentSet.ContainsKey(comp.label_component)))
                    {
                        comp.label_component = null;
                    }

                    // Attribute texts on the component, and on the lines of its connectors, lose
                    // their text_component when it is not in the list.
                    foreach (FTComponent.ComponentAttribute attribTxt in comp._f344f_)
                    {
                        if ((attribTxt.text_component != null) && (!componentSet.ContainsKey(attribTxt.text_component)))
                        {
                            attribTxt.text_component = null;
                        }
                    }

                    foreach (FTConnector conn in comp.GetAllConnectors(connectorBuffer))
                    {
                        if ((conn.label_component != null) && (!componentSet.ContainsKey(conn.label_component)))
                        {
                            conn.label_component = null;
                        }

                        if (conn.line != null)
                        {
                            foreach (FTComponent.ComponentAttribute attribTxt in conn.line._f344f_)
                            {
                                if ((attribTxt.text_component != null) && (!componentSet.ContainsKey(attribTxt.text_component)))
                                {
                                    attribTxt.text_component = null;
                                }
                            }
                        }
                    }

                    // A hidden component with no parent is removed unless it is a terminal strip,
                    // has ObjType _e160_, or still has a non-null _f3891_.
                    if ((!comp.GraphProps.visible)
                        && (comp.parent_object == null)
                        && (comp.ObjType != FTObject.ObjectType.TerminalStrip)
                        && (comp.ObjType != FTObject.ObjectType._e160_)
                        && (comp._f3891_ == null))
                    {
                        remove_components.Add(comp);
                    }
                    else
                    {
                        if (removeRef)
                        {
                            remove_components.Add(comp);
                        }
                    }
                }

                // componentSet was built before anything was removed. References that other
                // components hold to components removed here are therefore not cleared by this
                // pass.
                foreach (FTComponent remove_comp in remove_components)
                {
                    // A removed component is also taken out of its GroupParent's _f388a_. When
                    // _f388d_ names a listed component's ID, it is taken out of that component's
                    // _f388c_ as well.
                    if (remove_comp.GroupParent != null)
                        remove_comp.GroupParent._f388a_.Remove(remove_comp);
                    if ((remove_comp._f388d_ > 0) && (map_id_to_comps.ContainsKey(remove_comp._f388d_)))
                    {
                        FTComponent comp = map_id_to_comps[remove_comp._f388d_];
                        if (comp._f388c_ != null)
                            comp._f388c_.Remove(remove_comp);
                    }
                    comps.Remove(remove_comp);
                }
            }
            catch
            {
            }

            return comps;
        }

        /// <summary>
        /// Collects project references and header texts for a new FTCircuit built from
        /// ref_circ._f12fb_, then returns what ComputeBindingList builds from comps and those
        /// references.
        /// </summary>
        public static LabelParts _f320c_(ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, DrawingLayer[] Layers, bool option, BackgroundWorker worker)
        {
            FTProject.ReferenceTree prj_references;
            FTObject.IdTextDictionary prj_headers_info;
            prj.CollectReferences(new FTCircuit(ref_circ._f12fb_), out prj_references, out prj_headers_info, true, true, true, true, true, false, false, false, false);
            LabelParts _result = ComputeBindingList(comps, ref_circ, prj, prj_headers_info, prj_references, prj.GetComponentCircuits(), Layers, option, worker);
            return _result;
        }

        /// <summary>
        /// Joins with ", " the designations of connectors whose _f39a5_ is non-null and has _f3986_
        /// false. When there are none, or an exception is thrown, it returns a single space
        /// instead.
        /// </summary>
        private static string _f320d_(FTComponent c)
        {
            try
            {
                {
                    // collect the designations of the connector labels
                    {
                        List<string> conn_designations = new List<string>();
                        foreach (FTConnector conn in c.GetAllConnectors())
                        {
                            if ((conn._f39a5_ != null) && (!conn._f39a5_._f3986_))
                            {
                                conn_designations.Add(conn.designation);
                            }
                        }

                        if (conn_designations.Count > 0)
                        {
                            return string.Join(", ", conn_designations.ToArray());
                        }
                    }
                }
            }
            catch
            {
            }
            return " ";
        }

        /// <summary>
        /// Adds the entry and marks both its text_translation and its text as already added, so either string
        /// can be recognized as a duplicate later. Null strings are not recorded.
        /// </summary>
        private static void AddUniqueHeader(LabelJob id_header_entry, List<LabelJob> headerEntries, Dictionary<string, bool> added_header_strings)
        {
            // The entry is always appended; checking added_header_strings for duplicates is up to
            // the caller.
            headerEntries.Add(id_header_entry);
            if (id_header_entry.text_translation != null)
            {
                added_header_strings[id_header_entry.text_translation] = true;
            }

            if (id_header_entry.text != null)
            {
                added_header_strings[id_header_entry.text] = true;
            }
        }
    }
}
