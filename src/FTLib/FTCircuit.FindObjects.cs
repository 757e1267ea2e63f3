/*
 * Finds objects in the circuit by id, designation, terminal, cable or wire reference. It also
 * applies the project's automatic attribute-display entries to new components and lines, moves and
 * copies components, and renders the circuit into bitmaps. The display routines read the display
 * list and designation format from the project. For each component they pick an attribute source:
 * the component itself, or for a group the one component its members point at, resolved by
 * _f2f2a_. Each display entry then goes to _f2d3e_, and collected connector lines go through the
 * line overload of _f2f2b_. Id lookups use ComponentDic; the other searches scan Components
 * linearly, and many of them swallow exceptions and return null, false or a default.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Xml.Serialization;
using System.ComponentModel;
namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Returns the no_brackets flag of the project's designation format; if
        /// FindDesignationFormat throws or returns null, the exception is caught and the result is
        /// false.
        /// </summary>
        public bool _f2f27_(FTProject prj)
        {
            try
            {
                DesignationFormat format = FindDesignationFormat(prj);
                return format.no_brackets;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Finds the first display entry for the ObjectID attribute that is not a user attribute.
        /// It returns that entry's _f2d28_ through style and returns true when its pos is
        /// DesignationPos.Default. With no such entry, or on an exception, style stays Default and
        /// the result is true, so a missing entry counts as a default position.
        /// </summary>
        public bool _f2f28_(FTProject prj, out FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle style)
        {
            style = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default;
            try
            {
                List<AttributeDisplay> displays = FindCircuitAutoAttributeDisplay(prj);

                foreach (AttributeDisplay item in displays)
                {
                    // Only the built-in designation entry counts; a user attribute that happens to
                    // carry the ObjectID name is passed over.
                    if (item.attrib_name == FTConst.ObjectID && !item.is_user_attrib)
                    {
                        style = item._f2d28_;
                        return item.pos == DesignationPos.Default;
                    }
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Same search as _f2f28_ but returns only the frame style, with Default when no built-in
        /// ObjectID entry exists or the lookup throws.
        /// </summary>
        public FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle _f2f29_(FTProject prj)
        {
            try
            {
                List<AttributeDisplay> displays = FindCircuitAutoAttributeDisplay(prj);

                foreach (AttributeDisplay item in displays)
                {
                    if (item.attrib_name == FTConst.ObjectID && !item.is_user_attrib)
                    {
                        return item._f2d28_;
                    }
                }
            }
            catch
            {
            }
            return FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default;
        }

        /// <summary>
        /// Resolves a group to the one component in v_circ that its blueprint members point at.
        /// Only members without a parent_object are considered, and only those whose _f340c_ is a
        /// blueprint object with a designation_id above zero. If two members resolve to different
        /// components the result is ambiguous and null is returned. Example: members resolving to
        /// A, A and nothing give A; members resolving to A then B give null. Null is also returned
        /// when comp._f38a8_ is false, v_circ is null, nothing resolves, or an exception occurs.
        /// </summary>
        private FTComponent _f2f2a_(FTComponent comp, FTCircuit v_circ)
        {
            try
            {
                FTComponent found = null;
                if (comp._f38a8_ && v_circ != null)
                {
                    foreach (FTComponent c in comp._f38b4_)
                    {
                        if (c.parent_object != null)
                            continue;
                        if (c._f340c_.blueprint_object && c._f340c_.designation_id > 0)
                        {
                            // A member whose id is not found in v_circ is ignored rather than
                            // making the result ambiguous.
                            FTComponent candidate = v_circ.FindComponent(c._f340c_.designation_id);
                            if (candidate != null)
                            {
                                if (found == null)
                                {
                                    found = candidate;
                                }
                                else if (found != candidate)
                                {
                                    return null;
                                }
                            }
                        }
                    }
                    // Reached after every member was checked with no conflict; found is still null
                    // if none of them resolved.
                    return found;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Applies the project's automatic attribute displays to each component in new_comps.
        /// Nothing happens on a virtual-objects circuit or when the project has no display entries.
        /// A first pass, run only when keep_existing_text_pos is false, clears the stored origin
        /// and extent of existing texts for shown entries. A second pass sets frame styles on
        /// attached text objects and calls _f2d3e_ once per display entry. With include_lines set,
        /// the connector lines of the handled components are collected and passed to the line
        /// overload at the end. Exceptions are swallowed per text object, per component and for the
        /// whole call.
        /// </summary>
        public void _f2f2b_(ComponentList<FTComponent> new_comps, FTProject prj, bool keep_existing_text_pos, bool add_new_text = true, bool remove_existing_text = false, bool include_lines = false, HashSet<string> exclude_attribs = null, bool include_valve_terminals = false)
        {
            try
            {
                if (IsVirtualObjects)
                    return;
                // TerminatorGroupCache is reached through the FTComponent type itself, so clearing
                // it affects every component, not only those in new_comps.
                FTComponent.TerminatorGroupCache.Clear();
                List<AttributeDisplay> displays = FindCircuitAutoAttributeDisplay(prj);

                if (displays != null && displays.Count > 0)
                {
                    // ref_circ is null when prj is null. In the first pass _f2f2a_ then returns
                    // null, so grouped components are skipped; the second pass checks ref_circ and
                    // keeps the component itself as the source instead.
                    FTCircuit ref_circ = prj?._f4292_(false);
                    if (!keep_existing_text_pos)
                    {
                        foreach (FTComponent comp in new_comps)
                        {
                            FTComponent v_grp = comp;
                            // Only a top-level group (_f38a8_ set, no GroupParent) takes its
                            // attributes from the component its members reference; every other
                            // component is its own source.
                            if (comp._f38a8_ && comp.GroupParent == null)
                                v_grp = _f2f2a_(comp, ref_circ);
                            if (v_grp != null && !comp._f38cb_ && v_grp._f34d3_)
                            {
                                foreach (AttributeDisplay t in displays)

                                {
                                    // Entries named in exclude_attribs are skipped in both passes,
                                    // and hidden entries (show false) get no reset here.
                                    if (exclude_attribs != null && exclude_attribs.Contains(t.attrib_name))
                                        continue;
                                    if (t.show)
                                    {
                                        try


                                        {
                                            FTComponent txt = null;
                                            FTComponent.ComponentAttribute v_attr;
                                            // For an object that is not of type Component and
                                            // lacks _f38a6_, the designation attribute comes from
                                            // its own _f395d_. Otherwise the attribute is looked
                                            // up on the source, via _f3420_ for user attributes or
                                            // via DKI, where a null DKI yields null.
                                            if (comp.ObjType != FTObject.ObjectType.Component && !comp._f38a6_ && t.attrib_name == FTConst.ObjectID)
                                            {
                                                v_attr = comp._f395d_();
                                            }
                                            else
                                            {
                                                v_attr = t.is_user_attrib ? v_grp._f3420_(t.attrib_name) : v_grp.DKI?._f3919_(t.attrib_name);
                                            }
                                            // When the source is another component, the text
                                            // object is looked up on comp by the attribute's ID
                                            // through _f382a_ instead of being taken from
                                            // text_component.
                                            if (v_attr != null)
                                            {
                                                if (v_grp == comp)
                                                    txt = v_attr.text_component;
                                                else
                                                    txt = comp._f382a_(v_attr.ID);
                                            }
                                            else if (t.attrib_name == FTConst.ObjectID)
                                            {
                                                if (v_grp == comp)
                                                    txt = comp.label_component;
                                                else
                                                    txt = comp._f382a_(v_grp.ID);
                                            }
                                            if (txt != null)
                                            {
                                                // The designation of a circuit terminal keeps its
                                                // place. Every other matched text gets origin (-1,
                                                // -1) and an empty extent, so its previous placement
                                                // is discarded.
                                                if (t.attrib_name != FTConst.ObjectID || !comp.is_circuit_terminal)
                                                {
                                                    txt.GraphProps.origin = new PointD(-1, -1);
                                                    txt.GraphProps.extent = new SizeD();
                                                }


                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The format is read once and reused for every Default frame-style decision in
                    // the second pass.
                    DesignationFormat format = FindDesignationFormat(prj);

                    {
                        // Lines gathered from all components are handled together after the loop,
                        // in the recursive call below.
                        List<FTLine> lines = new List<FTLine>();
                        foreach (FTComponent comp in new_comps)
                        {
                            FTComponent v_grp = comp;
                            try


                            {
                                // Text objects with _f35b6_ set and a positive _f388d_ get their
                                // frame style set here. If the text box has exactly one variable
                                // line, only entries whose attribute name ends that line apply.
                                // The loop overwrites FrameStyle each time, so the last applicable
                                // entry in display order wins.
                                if (comp.ObjType == FTObject.ObjectType.Text && comp._f35b6_ && comp._f388d_ > 0)
                                {
                                    foreach (AttributeDisplay t in displays)

                                    {
                                        if (exclude_attribs != null && exclude_attribs.Contains(t.attrib_name))
                                            continue;
                                        if (comp.GraphProps.text_box.variableLines.Length == 1 &&
                                            !comp.GraphProps.text_box.variableLines[0].EndsWith(t.attrib_name))
                                            continue;
                                        FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frame_style =
                                            t._f2d28_;
                                        // A Default entry style is resolved through _f34b8_ and
                                        // the format: Rect when it returns true, otherwise None.
                                        // v_grp still equals comp at this point, so the test runs
                                        // on the text object itself.
                                        if (t._f2d28_ == FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default)
                                        {
                                            if (v_grp._f34b8_(format))
                                                frame_style = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect;
                                            else frame_style = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                                        }

                                        comp.GraphProps.text_box.FrameStyle = frame_style;
                                    }

                                }
                            }
                            catch
                            {
                            }

                            // Unlike the first pass, a null ref_circ or a set _f38cb_ leaves v_grp
                            // as comp instead of skipping the component.
                            if (comp._f38a8_ && comp.GroupParent == null && !comp._f38cb_ && ref_circ != null)
                                v_grp = _f2f2a_(comp, ref_circ);
                            // include_valve_terminals sets _f391c_ on the source's DKI before any
                            // attribute text is generated, and leaves it set.
                            if (include_valve_terminals && v_grp != null && v_grp.DKI != null)
                                v_grp.DKI._f391c_ = true;
                            if (v_grp != null && v_grp._f34d3_)
                            {
                                foreach (AttributeDisplay t in displays)

                                {
                                    if (exclude_attribs != null && exclude_attribs.Contains(t.attrib_name))
                                        continue;
                                    // Mirrors the filter above: an attribute that ends the single
                                    // variable line of this text object was handled by the
                                    // frame-style block, so it is not passed to _f2d3e_ again.
                                    if (comp._f35b6_ && comp.GraphProps.text_box.variableLines.Length == 1 &&
                                        comp.GraphProps.text_box.variableLines[0].EndsWith(t.attrib_name))
                                        continue;
                                    FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frame_style = t._f2d28_;
                                    if (t._f2d28_ == FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default)
                                    {
                                        if (v_grp._f34b8_(format))
                                            frame_style = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect;
                                        else frame_style = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                                    }
                                    // comp is passed as the owner and v_grp as the attribute
                                    // source, with the resolved frame style and the entry's pos.
                                    // The fifth argument is false here and true in the line
                                    // overload.
                                    _f2d3e_(comp, t.attrib_name, t.is_user_attrib, t.show, false, remove_existing_text,
                                        keep_existing_text_pos, true, frame_style, t.pos, v_grp);


                                }

                                if (include_lines)
                                {
                                    // Lines are collected only for components that passed the
                                    // _f34d3_ check. A line connected to two handled components is
                                    // added once for each of them.
                                    foreach (FTConnector conn in comp.GetAllConnectors())
                                    {
                                        if (conn.line != null)
                                        {
                                            lines.Add(conn.line);
                                        }
                                    }
                                }
                            }


                        }

                        if (lines.Count > 0)
                        {
                            // Lines get the same keep and remove settings, with
                            // suppress_questionmark true; exclude_attribs and
                            // include_valve_terminals are not passed on.
                            _f2f2b_(lines, prj, keep_existing_text_pos, remove_existing_text, true);
                        }


                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies automatic attribute displays to lines. For each line and entry it shows or hides
        /// existing attribute text, or for ObjectID without an attribute object the line's label,
        /// and sets its frame. It then calls _f2d3e_ for every entry that is not excluded,
        /// including entries with show and remove_existing_text both false.
        /// </summary>
        public void _f2f2b_(List<FTLine> lines, FTProject prj, bool keep_existing_text_pos = true, bool remove_existing_text = false,
            bool suppress_questionmark = true, HashSet<string> exclude_attribs = null, List<AttributeDisplay> include_attribs = null)
        {
            try
            {
                DesignationFormat format = FindDesignationFormat(prj);
                List<AttributeDisplay> displays = FindCircuitAutoAttributeDisplay(prj);
                // The project's entries are appended to the caller's include_attribs list itself,
                // so that list grows on every call, and its own entries are handled before the
                // project's.
                if (include_attribs != null)
                {
                    if (displays != null)
                        include_attribs.AddRange(displays);
                    displays = include_attribs;
                }

                // An empty display list with no include_attribs means nothing is done for any
                // line.
                if (displays != null && displays.Count > 0)
                {
                    foreach (FTLine v in lines)

                    {
                        foreach (AttributeDisplay t in displays)

                        {
                            // frame_type starts as the entry's own style and is resolved to Rect
                            // or None only in the ObjectID label branch, so _f2d3e_ can still
                            // receive Default for other attributes.
                            FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frame_type = t._f2d28_;
                            if (exclude_attribs != null && exclude_attribs.Contains(t.attrib_name))
                                continue;
                            // Hidden entries are touched only when remove_existing_text is set;
                            // their existing text is then made invisible, not removed.
                            if (t.show ||
                                remove_existing_text)
                            {
                                var v_attr = t.is_user_attrib ? v._f3420_(t.attrib_name) : v.DKI?._f3919_(t.attrib_name);
                                if (v_attr != null)
                                {
                                    if (v_attr.text_component != null)
                                    {
                                        try


                                        {
                                            FTComponent v_txt = v_attr.text_component;
                                            if (t.show)
                                            {
                                                v_txt.GraphProps.visible = true;
                                                // A shown attribute text keeps its current frame
                                                // unless the entry names a style other than Default.
                                                if (t._f2d28_ !=
                                                    FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default)
                                                {
                                                    v_txt.GraphProps.text_box.FrameStyle = t._f2d28_;
                                                }
                                            }
                                            else if (remove_existing_text)
                                            {
                                                v_txt.GraphProps.visible = false;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                else if (t.attrib_name == FTConst.ObjectID)
                                {
                                    // The label frame follows the same Default resolution as
                                    // components: Rect when _f34b8_ accepts the format, otherwise
                                    // None.
                                    if (t._f2d28_ == FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default)
                                    {
                                        if (v._f34b8_(format))
                                            frame_type = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect;
                                        else frame_type = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                                    }
                                    if (v.label_component != null)
                                    {
                                        try


                                        {
                                            FTComponent v_txt = v.label_component;
                                            if (t.show)
                                            {
                                                v_txt.GraphProps.visible = true;
                                                if (frame_type !=
                                                    FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default)
                                                {
                                                    v_txt.GraphProps.text_box.FrameStyle = frame_type;
                                                }
                                            }
                                            else if (remove_existing_text)
                                            {
                                                v_txt.GraphProps.visible = false;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }


                            }

                            _f2d3e_(v, t.attrib_name, t.is_user_attrib, t.show, true, remove_existing_text, keep_existing_text_pos,
                                suppress_questionmark, frame_type);
                        }

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves each component's origin by offset using PointD.Offset. With exclude_drawing_frame,
        /// components on layer 0 or below are left in place. An exception ends the loop, so
        /// components handled before it stay moved.
        /// </summary>
        public static void MoveObjects(ComponentList<FTComponent> new_comps, PointD offset, bool exclude_drawing_frame = false)
        {
            try
            {
                foreach (FTComponent v in new_comps)

                {
                    if (exclude_drawing_frame && v.GraphProps.layer <= 0)
                        continue; // exclude all components from frame layer
                    v.GraphProps.origin.Offset((PointD)offset);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a detached copy of the circuit's components. A new circuit is created with a null
        /// FTKB and given a cloned layer array and a clone of the components, which is then
        /// replaced by the result of _f2f0a_. Cross-reference objects that have a parent are
        /// removed, together with the references held in their group parent's _f388a_ and their
        /// owning device's _f388c_. GroupParent links to components no longer in the copy are
        /// cleared. The final Clone rebuilds connections among the remaining components. Returns
        /// null when _f2f0a_ gives null or an exception occurs.
        /// </summary>
        public ComponentList<FTComponent> _f2f2c_(bool include_logo_box_comps)
        {
            try
            {
                FTCircuit v_circ = new FTCircuit((FTKB)null);
                // Array.Clone gives the copy its own layer array, so replacing entries in it does
                // not change this circuit's array.
                v_circ.DrawingLayers.Layers = (DrawingLayer[]) DrawingLayers.Layers.Clone();
                v_circ.Components = Clone(true, false, true);

                // include_logo_box_comps is passed straight to _f2f0a_, whose result becomes the
                // component list of the copy.
                v_circ.Components = v_circ._f2f0a_(false, false, include_logo_box_comps);
                if (v_circ.Components != null)

                {
                    // Removal happens in a separate loop, so the list is not changed while it is
                    // being enumerated.
                    List<FTComponent> to_delete = new List<FTComponent>();
                    // Remove cross references
                    foreach (FTComponent v_comp in v_circ.Components)

                    {
                        if (v_comp.parent_object != null && v_comp.is_cross_reference_object)
                            to_delete.Add(v_comp);
                        v_comp._f395a_ = null; // break connection to circuit
                    }

                    foreach (FTComponent v_comp in to_delete)

                    {
                        if (v_comp.GroupParent != null && v_comp.GroupParent._f388a_ != null)
                            v_comp.GroupParent._f388a_.Remove(
                                v_comp); // terminal group and valve group have direct references to the new component
                        if (v_comp._f388d_ > 0)
                        {
                            // The owning device is looked up in the copy, so only the copy's
                            // dependency list is edited.
                            var comp1 = v_circ.FindComponent(v_comp._f388d_);
                            if (comp1 != null && comp1._f388c_ != null)
                                comp1._f388c_.Remove(v_comp); // device has a dependency to the new component
                        }

                        // The component is removed only after the group and device references to
                        // it are gone.
                        v_circ.Components.Remove(v_comp);
                    }

                    foreach (FTComponent v_comp in v_circ.Components)

                    {
                        if (v_comp.GroupParent != null && !v_circ.Components.Contains(v_comp.GroupParent))
                            v_comp.GroupParent =
                                null; // for skipped components (cross reference) we may have not all members in the list
                    }


                    return v_circ.Clone(true,
                        true, true); // we have to re-create all connections, because we have copied individual components before
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Id lookup goes through ComponentDic; returns null when Components is null or the id is
        /// absent.
        /// </summary>
        public FTComponent FindComponent(Int64 id)
        {
            try
            {
                if (Components != null)

                {
                    if (Components.ComponentDic.TryGetValue(id, out FTComponent comp))
                        return comp;
                    return null;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Scans for the first component whose designation equals the argument with trailing tab
        /// characters (0x09) trimmed from it. Components with _f3529_ set are skipped, and the
        /// comparison is exact and case-sensitive. Example: "K1\t\t" matches a component designated
        /// "K1". A null argument throws inside the try and yields null.
        /// </summary>
        public FTComponent FindComponent(String designation)
        {
            try
            {
                if (Components != null)

                {
                    designation = designation.TrimEnd((char) 0x09);
                    foreach (FTComponent comp in Components)

                        if (comp._f3529_ == false && comp.designation == designation)
                            return comp;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Finds a connector by id by walking the connectors of every component; one list is
        /// created first and handed to each GetAllConnectors call.
        /// </summary>
        public FTConnector _ff33_(Int64 id)
        {
            try
            {
                if (Components != null)

                {
                    List<FTConnector> connectors = new List<FTConnector>();
                    foreach (FTComponent comp in Components)

                    {
                        foreach (FTConnector conn in comp.GetAllConnectors(connectors))

                            if (conn.ID == id)
                                return conn;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Lines are reached only through connectors, so a line not attached to any connector of a
        /// component in Components is not found.
        /// </summary>
        public FTLine FindLineById(Int64 id)
        {
            try
            {
                if (Components != null)

                {
                    List<FTConnector> connectors = new List<FTConnector>();
                    foreach (FTComponent comp in Components)

                    {
                        foreach (FTConnector conn in comp.GetAllConnectors(connectors))

                            if (conn.line != null && conn.line.ID == id)
                                return conn.line;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the first TerminalStrip component that holds a terminal whose terminal_id equals
        /// ref_id, or null.
        /// </summary>
        public FTComponent _f2f2d_(Int64 ref_id)
        {
            try
            {
                if (Components != null)
                {
                    foreach (FTComponent comp in Components)

                    {
                        if (comp.ObjType != FTObject.ObjectType.TerminalStrip) continue;
                        if (comp.TerminalStrip != null && comp.TerminalStrip.terminals != null)

                        {
                            foreach (FTComponent.Symbol.Terminal terminal in
                                     comp.TerminalStrip.terminals)

                                if (terminal.terminal_id == ref_id)
                                    return comp;
                        }
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Searches TerminalStrip components by designation. A blueprint object matches either on
        /// its stored designation or on the text that _f341a_ builds from the project format, empty
        /// strings and this circuit's circuit_number. Other strips match only on the stored
        /// designation. There is no try block, so exceptions from the format lookup or a null
        /// Components reach the caller.
        /// </summary>
        public FTComponent _f1f89_(string designation, FTProject prj)
        {
            DesignationFormat format = FindDesignationFormat(prj);
            foreach (FTComponent c in Components)
            {
                if (c.ObjType != FTObject.ObjectType.TerminalStrip) continue;
                if (c._f340c_.blueprint_object)
                {
                    if (c.designation == designation)
                        return c;
                    if (c._f341a_(format, true, "", "", "", "", "", "", circuit_number) == designation)
                        return c;
                }
                else
                {
                    if (c.designation == designation)
                        return c;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every object of type _e160_ with exactly this designation; returns null rather
        /// than an empty array when none match.
        /// </summary>
        public FTComponent[] _f1f8b_(string designation)
        {
            try
            {
                var devices = new List<FTComponent>();
                foreach (FTComponent c in Components)
                {
                    if (c.ObjType != FTObject.ObjectType._e160_) continue;
                    if (c.designation == designation)
                        devices.Add(c);
                }

                return devices.Count > 0 ? devices.ToArray() : null;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the first _e160_ object whose cables list has an entry with _fd30_ equal to
        /// ref_id, or null.
        /// </summary>
        public FTComponent _f2f2e_(Int64 ref_id)
        {
            try
            {
                foreach (FTComponent comp in Components)

                {
                    if (comp.ObjType != FTObject.ObjectType._e160_) continue;
                    if (comp._e160_ != null && comp._e160_.cables != null)

                    {
                        foreach (FTComponent.CableLinks.CableLink cable in comp._e160_.cables)

                            if (cable._fd30_ == ref_id)
                                return comp;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the first Cable component with a wire whose _f196b_ equals line_ref_id; _f2f30_
        /// below returns all of them.
        /// </summary>
        public FTComponent _f2f2f_(Int64 line_ref_id)
        {
            try
            {
                foreach (FTComponent comp in Components)

                {
                    if (comp.ObjType != FTObject.ObjectType.Cable) continue;
                    if (comp.Cable != null && comp.Cable.wires != null)

                    {
                        foreach (FTComponent.WireGroup.WireGroupEntry wire in comp.Cable.wires)

                            if (wire._f196b_ == line_ref_id)
                                return comp;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// A cable is added once for each matching wire, so a cable with two wires referencing the
        /// same line appears twice in the result; null is returned when none match.
        /// </summary>
        public FTComponent[] _f2f30_(Int64 line_ref_id)
        {
            try
            {
                var cabs = new List<FTComponent>();
                foreach (FTComponent comp in Components)

                {
                    if (comp.ObjType != FTObject.ObjectType.Cable) continue;
                    if (comp.Cable != null && comp.Cable.wires != null)

                    {
                        foreach (FTComponent.WireGroup.WireGroupEntry wire in comp.Cable.wires)

                            if (wire._f196b_ == line_ref_id)
                                cabs.Add(comp);
                    }
                }

                if (cabs.Count > 0)
                {
                    return cabs.ToArray();
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same designation search as _f1f89_, applied to objects of type _e160_.
        /// </summary>
        public FTComponent _f1f8a_(string designation, FTProject prj)
        {
            DesignationFormat format = FindDesignationFormat(prj);
            foreach (FTComponent c in Components)
            {
                if (c.ObjType != FTObject.ObjectType._e160_) continue;
                if (c._f340c_.blueprint_object)
                {
                    if (c.designation == designation)
                        return c;
                    if (c._f341a_(format, true, "", "", "", "", "", "", circuit_number) == designation)
                        return c;
                }
                else
                {
                    if (c.designation == designation)
                        return c;
                }
            }

            return null;
        }

        /// <summary>
        /// Gathers every component whose master_device_id equals id, or null when none; no try
        /// block guards a null Components.
        /// </summary>
        public FTComponent[] _f2f31_(Int64 id)
        {
            var items = new List<FTComponent>();
            foreach (FTComponent c in Components)
            {
                if (c.master_device_id == id)
                    items.Add(c);
            }

            return items.Count > 0 ? items.ToArray() : null;
        }

        /// <summary>
        /// Gathers, across all components, every connector whose _f39a5_ is set and has target_id
        /// equal to id; null when none.
        /// </summary>
        public FTConnector[] _f2f33_(Int64 id)
        {
            var items = new List<FTConnector>();
            {
                List<FTConnector> connectorList = new List<FTConnector>();
                foreach (FTComponent c in Components)
                {
                    foreach (FTConnector conn in c.GetAllConnectors(connectorList))
                    {
                        if (conn._f39a5_ != null && conn._f39a5_.target_id == id)
                            items.Add(conn);
                    }
                }
            }
            return items.Count > 0 ? items.ToArray() : null;
        }

        /// <summary>
        /// Resolves an id to any object: first a component through ComponentDic, then a connector
        /// or a connector's line by linear scan. Each connector's own id is checked before its
        /// line's, so when ids clash the connector is returned.
        /// </summary>
        public FTObject _f2f34_(Int64 id)
        {
            if (Components.ComponentDic.TryGetValue(id, out FTComponent comp))
                return comp;
            {
                List<FTConnector> connectors = new List<FTConnector>();
                foreach (FTComponent c in Components)

                    foreach (FTConnector conn in c.GetAllConnectors(connectors))
                    {
                        if (conn.ID == id)
                            return conn;
                        if ((conn.line != null) && (conn.line.ID == id))
                            return conn.line;
                    }
            }

            return null;
        }

        /// <summary>
        /// Finds an attribute by ID and returns its owner through ref_obj. For each component its
        /// own _f344f_ list is searched before the lines on its connectors, so a component's
        /// attribute is found before a line attribute with the same ID. Both results are null when
        /// nothing matches.
        /// </summary>
        public FTComponent.ComponentAttribute _f156b_(Int64 id, out FTObject ref_obj)
        {
            List<FTConnector> connectors = new List<FTConnector>();
            foreach (FTComponent c in Components)
            {
                foreach (FTComponent.ComponentAttribute d in c._f344f_)
                    if (d.ID == id)
                    {
                        ref_obj = c;
                        return d;
                    } 

                foreach (FTConnector conn in c.GetAllConnectors(connectors))
                {
                    if (conn.line != null)
                        foreach (FTComponent.ComponentAttribute attr in conn.line._f344f_)
                            if (attr.ID == id)
                            {
                                ref_obj = conn.line;
                                return attr;
                            }
                } 
            }

            ref_obj = null;
            return null;
        }

        /// <summary>
        /// Renders the circuit with highlighting switched off. Visible child objects that have
        /// _f35b6_ and a parent_object are hidden during rendering and made visible again
        /// afterwards. ClearHighlighted runs afterwards only when SetHighlighted returned false.
        /// </summary>
        public Bitmap _f2f35_(Graphics g, int w, int h, double zoom)
        {
            bool previous_state = SetHighlighted(false);
            Bitmap result = null;
            try
            {
                var items = new List<FTComponent>();
                foreach (FTComponent v_comp in Components)

                    if (v_comp._f35b6_ && v_comp.parent_object != null && v_comp.GraphProps.visible)
                    {
                        items.Add(v_comp);
                        v_comp.GraphProps.visible = false;
                    }

                // Uses filter -1, the given zoom, no forced width, default pixel format and
                // update_circ true, with no project or worker.
                result = GetBitmap(g, w, h, -1, zoom, false, 0, true, null, null);

                foreach (FTComponent component in items)

                    component.GraphProps.visible = true;
            }
            catch
            {
            }

            if (!previous_state) ClearHighlighted();
            return result;
        }

        /// <summary>
        /// Forwards with filter -1, no forced width and pixel format index 0, which selects the
        /// default format.
        /// </summary>
        public Bitmap GetBitmap(Graphics g, int w, int h, double zoom, bool update_circ = true)
        {
            return GetBitmap(g, w, h, -1, zoom, false, 0, update_circ, null, null);
        }

        /// <summary>
        /// Draws without a Graphics and with zoom 0, so the drawing is fitted into the given size
        /// with a one-pixel border.
        /// </summary>
        public Bitmap GetBitmap(int w, int h, int format_index)
        {
            return GetBitmap(null, w, h, 0, false, format_index, null);
        }

        // method without width & height
        public Bitmap GetBitmap(int format_index)
        {
            // The bitmap takes the width and height of the rectangle from GetRealExtent().
            Rectangle rect = GetRealExtent().ToRectangle();
            return GetBitmap(null, rect.Width, rect.Height, 0, false, format_index, null);
        }

        public Bitmap GetBitmap(Graphics g, int w, int h, double zoom, bool force_width, int format_index, BackgroundWorker worker)
        {
            return GetBitmap(g, w, h, -1, zoom, force_width, format_index, true, null, worker);
        }

        /// <summary>
        /// Renders the components into a new white bitmap. Without g, a w or h below 1 is replaced
        /// by the extent size; with g, a size of 0 or less takes the visible clip bounds. A
        /// positive zoom is used directly as the scale; otherwise the extent, found with filter_id
        /// and all draw options, is fitted into the bitmap inside a one-pixel border, keeping its
        /// aspect ratio. Returns null when Components is null, when _f2f37_ reports failure (the
        /// bitmap is then disposed), or on any exception.
        /// </summary>
        public Bitmap GetBitmap(Graphics g, int w, int h, long filter_id, double zoom, bool force_width, int format_index, bool update_circ, FTProject prj, BackgroundWorker worker)
        {
            if (Components != null)
            {
                try
                {
                    if (g == null)
                    {
                        if (w < 1 || h < 1)
                        {
                            Rectangle extent = GetRealExtent().ToRectangle();
                            w = extent.Width;
                            h = extent.Height;
                        }
                    }

                    int width = w <= 0 ? (int) g.VisibleClipBounds.Width : w;
                    int height = h <= 0 ? (int) g.VisibleClipBounds.Height : h;
                    FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
                    options._f36de_ = true;
                    RectangleD result = GetRealExtent(filter_id, options);
                    // force_width derives height from the extent's aspect ratio, truncated to int:
                    // width 400 and an extent of 200 x 50 give height 100.
                    if (force_width)
                    {
                        height = (int) (width * result.Height / result.Width);
                    }

                    double scale = 1;
                    double border = 0;
                    Rectangle bitmap_rect = new Rectangle(0, 0, width, height);
                    if (zoom > 0)
                    {
                        scale = zoom;
                    }
                    else
                    {
                        // Fit mode shrinks the target by one pixel on each side: a 102 x 52 bitmap
                        // leaves a 100 x 50 area starting at (1, 1).
                        border = 1;
                        bitmap_rect.Inflate((int)-border, (int)-border);

                        // An extent smaller than one unit in either direction keeps scale 1
                        // instead of dividing by that size.
                        if (result.Height < 1 || result.Width < 1)
                        {
                            scale = 1;
                        }
                        else
                        {
                            // The smaller ratio makes the whole extent fit: a 100 x 50 area with a
                            // 200 x 50 extent gives min(50/50, 100/200) = 0.5.
                            scale = Math.Min(bitmap_rect.Height / result.Height,
                                bitmap_rect.Width / result.Width);
                        }
                    }
                    
                    // A format_index below 1 uses the default Bitmap pixel format; otherwise
                    // SharedResources maps the index to a PixelFormat.
                    Bitmap bmp = format_index < 1 ? new Bitmap(width, height) : new Bitmap(width, height, SharedResources.GetPixelFormat(format_index));
                    using (Graphics g2 = Graphics.FromImage(bmp))
                    {
                        g2.Clear(Color.White);
                        // pos moves the extent's top-left corner to the border and adds half of
                        // the unused area, converted to drawing units. Example with border 1,
                        // scale 0.5, extent X 0 and width 200 in a 100-wide area: x = -(1/0.5 - 0
                        // + (100 - 200*0.5)/0.5/2) = -2.
                        var pos = new SizeD(
                            -(border / scale - result.X +
                              (bitmap_rect.Width - result.Width * scale) / scale / 2),
                            -(border / scale - result.Y +
                              (bitmap_rect.Height - result.Height * scale) /
                              scale / 2));
                        // Drawing uses 0.99 times the scale that pos was computed with. An empty
                        // component list skips drawing and returns a plain white bitmap.
                        if (Components.Count > 0 && !_f2f37_(g2, filter_id, pos, scale * 0.99, false, false, prj, null, worker))
                        {
                            bmp.Dispose();
                            return null;
                        }
                    }
                    return bmp;
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// The result depends only on the component's visibility and _f3962_; filter_id does not
        /// affect it.
        /// </summary>
        static bool _fea2_(FTComponent comp, long filter_id)
        {
            return comp.GraphProps.visible && !comp._f3962_;
        }

        /// <summary>
        /// Forwards with a null project and null in the eighth argument.
        /// </summary>
        public bool _f2f37_(Graphics g, long filter_id, SizeD offset, double scale, bool show_selection, bool use_drawing_cache, BackgroundWorker worker)
        {
            return _f2f37_(g, filter_id, offset, scale, show_selection, use_drawing_cache, null, null, worker);
        }

        public bool _f2f37_(Graphics g, long filter_id, SizeD offset, double scale, bool show_selection, bool use_drawing_cache, FTProject prj, bool draw_flag, BackgroundWorker worker)
        {
            return _f2f37_(g, filter_id, offset, scale, show_selection, use_drawing_cache, prj, null, worker);
        }
    }
}
