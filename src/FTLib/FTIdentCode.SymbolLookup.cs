/*
 * Finds library circuits by part number, type code or symbol file name. Each lookup is backed by a
 * dictionary cache, filled by walking the symbol project trees the first time the cache is empty;
 * a call with "dummy" starts that walk. Once a cache holds any entry it is treated as complete, so
 * a miss returns null without searching the trees. The static helpers work on circuits being
 * inserted or prepared. They move a component's attribute text and identification label onto a
 * global object and number group members, merge a single pending component into an inserted one,
 * and apply symbol specifications. They also build a copy of a circuit with variant text mapping,
 * and turn dotted text references into IDs and connector links.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace FTLib
{
    public partial class FTIdentCode
    {
        #region Symbol coding

        #region code internal symbols
        /// <summary>
        /// Finds a circuit by part number in the FD or DKI part-number cache, chosen by useFdCache,
        /// comparing upper-cased keys. Null or empty input returns null. Exceptions are not caught
        /// here, because the try has only an empty finally.
        /// </summary>
        public FTCircuit _f3bf4_(string part_nr, bool useFdCache = false)
        {
            if ((part_nr != null) && (part_nr.Length >= 1))
            {
                try
                {
                    if (useFdCache)
                    {
                        // When the chosen cache is empty, a lookup of "dummy" with the same flag
                        // runs first. The check for "dummy" keeps that call from starting yet
                        // another one.
                        if ((PartNoCacheFD.Count < 1) && (part_nr != "dummy"))
                        {
                            _f3bf4_("dummy", true);
                        }
                        if (PartNoCacheFD.ContainsKey(part_nr.ToUpper()))
                        {
                            return PartNoCacheFD[part_nr.ToUpper()];
                        }
                    }
                    else
                    {
                        if ((PartNoCacheDKI.Count < 1) && (part_nr != "dummy"))
                        {
                            _f3bf4_("dummy", false);
                        }
                        if (PartNoCacheDKI.ContainsKey(part_nr.ToUpper()))
                        {
                            return PartNoCacheDKI[part_nr.ToUpper()];
                        }
                    }
                    // The trees are searched only while the chosen cache is still empty. Once it
                    // holds any entry, a miss in the cache returns null without a walk.
                    if (symbolTrees != null
                        && ((useFdCache && PartNoCacheFD.Count < 1) || (!useFdCache && PartNoCacheDKI.Count < 1)))
                    {
                        foreach (FTProject prj in symbolTrees)
                        {
                            // Projects are tried in symbolTrees order, and the first one that
                            // yields a match wins.
                            FTCircuit found = FindCircuitByPartNumber(part_nr, prj._f4252_, useFdCache);

                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }
                finally
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Recursive depth-first walk of a tree node. Each circuit's description is upper-cased and
        /// split on ";". Every token starting with "F" in FD mode, or with "D" otherwise, is stored
        /// in the matching type cache under the token without that letter. Example: "Fabc;Dxyz"
        /// stores "ABC" in TypeCacheFD or "XYZ" in TypeCacheDKI. A later circuit with the same key
        /// overwrites the earlier entry. Any exception, such as a null tree, is swallowed and gives
        /// null.
        /// </summary>
        private FTCircuit _f135a_(string type, FTTreeNode tree, bool useFdCache)
        {
            if ((type != null) && (type.Length >= 1))
            {
                try
                {
                    if (tree.Circuits != null)
                    {
                        foreach (FTCircuit circ in tree.Circuits)
                        {
                            if (!string.IsNullOrEmpty(circ.description))
                            {
                                string[] types = circ.description.ToUpper().Split(";".ToCharArray());
                                foreach (string tp in types)
                                {
                                    if (useFdCache)
                                    {
                                        if (tp.StartsWith("F"))
                                        {
                                            TypeCacheFD[tp.Substring(1)] = circ;
                                        }
                                    }
                                    else
                                    {
                                        if (tp.StartsWith("D"))
                                        {
                                            TypeCacheDKI[tp.Substring(1)] = circ;
                                        }
                                    }
                                    // The match test uses the whole token, prefix letter included,
                                    // and ignores case. So type "fabc" matches token "FABC" while
                                    // "abc" does not. Returning here also stops the cache from
                                    // being filled any further.
                                    if (string.Compare(tp, type, true) == 0)
                                    {
                                        return circ;
                                    }
                                }
                            }
                        }
                    }
                    // Child nodes are searched after this node's own circuits, and the first match
                    // in any subtree ends the walk.
                    if (tree.TreeNodes != null)
                    {
                        foreach (FTTreeNode tree_node in tree.TreeNodes)
                        {
                            FTCircuit found = _f135a_(type, tree_node, useFdCache);
                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Public type lookup with the same shape as the part-number lookup: it fills the chosen
        /// type cache once, then answers from it with an upper-cased key. Cache keys drop the "F"
        /// or "D" prefix, so in FD mode "abc" finds a circuit whose description contains "Fabc".
        /// Exceptions propagate, since the finally is empty.
        /// </summary>
        public FTCircuit _f135a_(string type, bool useFdCache = false)
        {
            if ((type != null) && (type.Length >= 1))
            {
                try
                {
                    if (useFdCache)
                    {
                        // The "dummy" walk covers every circuit of every project unless an
                        // exception or a token equal to "dummy" ends it early. Afterwards the
                        // cache holds every prefixed token of the chosen kind.
                        if ((TypeCacheFD.Count < 1) && (type != "dummy"))
                        {
                            _f135a_("dummy", true);
                        }
                        if (TypeCacheFD.ContainsKey(type.ToUpper()))
                        {
                            return TypeCacheFD[type.ToUpper()];
                        }
                    }
                    else
                    {
                        if ((TypeCacheDKI.Count < 1) && (type != "dummy"))
                        {
                            _f135a_("dummy", false);
                        }
                        if (TypeCacheDKI.ContainsKey(type.ToUpper()))
                        {
                            return TypeCacheDKI[type.ToUpper()];
                        }
                    }

                    // This direct walk runs only when the "dummy" walk found no prefixed token at
                    // all. Here matches use the full token, as in the private overload.
                    if (symbolTrees != null
                        && ((useFdCache && TypeCacheFD.Count < 1) || (!useFdCache && TypeCacheDKI.Count < 1)))
                    {
                        foreach (FTProject prj in symbolTrees)
                        {
                            FTCircuit found = _f135a_(type, prj._f4252_, useFdCache);

                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }
                finally
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Recursive depth-first walk that stores every circuit in SymNameCache under its
        /// lower-cased file name without extension. It returns the first circuit whose file name
        /// without extension equals symbolName, exactly or ignoring case. Circuits without a file
        /// name are not cached and cannot match. Exceptions are swallowed and give null.
        /// </summary>
        private FTCircuit _f1359_(string symbolName, FTTreeNode tree)
        {
            if ((symbolName != null) && (symbolName.Length >= 1))
            {
                try
                {
                    if (tree.Circuits != null)
                    {
                        foreach (FTCircuit circ in tree.Circuits)
                        {
                            if (!string.IsNullOrEmpty(circ.file_name))
                            {
                                SymNameCache[Path.GetFileNameWithoutExtension(circ.file_name).ToLower()] = circ;
                            }
                            if (Path.GetFileNameWithoutExtension(circ.file_name) == symbolName)
                            {
                                return circ;
                            }
                            // The null-conditional covers circuits without a file name, whose name
                            // without extension is null.
                            if (Path.GetFileNameWithoutExtension(circ.file_name)?.ToLower() == symbolName.ToLower())
                            {
                                return circ;
                            }
                        }
                    }
                    if (tree.TreeNodes != null)
                    {
                        foreach (FTTreeNode tree_node in tree.TreeNodes)
                        {
                            FTCircuit found = _f1359_(symbolName, tree_node);
                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Case-insensitive symbol-name lookup through lower-cased keys. When SymNameCache is
        /// empty, one "dummy" walk fills it, and later calls answer from the cache. Null or empty
        /// input returns null.
        /// </summary>
        public FTCircuit _f1359_(string symbolName)
        {
            if ((symbolName != null) && (symbolName.Length >= 1))
            {
                try
                {
                    if ((SymNameCache.Count < 1) && (symbolName != "dummy"))
                    {
                        _f1359_("dummy");
                    }
                    if (SymNameCache.ContainsKey(symbolName.ToLower()))
                    {
                        return SymNameCache[symbolName.ToLower()];
                    }

                    if (symbolTrees != null && SymNameCache.Count < 1)
                    {
                        // The projects are walked in reverse order on a copy, so symbolTrees keeps
                        // its own order. In the filling walk later writes overwrite earlier ones.
                        // A name found in several projects therefore ends up cached from the
                        // project earliest in symbolTrees.
                        List<FTProject> projects = new List<FTProject>(symbolTrees);
                        projects.Reverse();
                        foreach (FTProject prj in projects)
                        {
                            FTCircuit found = _f1359_(symbolName, prj._f4252_);

                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }
                finally
                {
                }
            }

            return null;
        }

        #endregion
        /// <summary>
        /// Counts components that take part in designation. A component counts if it is a real
        /// component with at least one connector, is either not a blueprint object or has no
        /// designation ID yet, and has no DKI or a DKI whose build is not 2. Counting stops at the
        /// second hit, so the result is 0, 1 or 2. Example: five qualifying components give 2.
        /// </summary>
        public static int _f2130_(FTCircuit.ComponentList<FTComponent> comp_copy)
        {
            int n = 0;
            foreach (FTComponent component in comp_copy)
            {
                if (component.ObjType == FTObject.ObjectType.Component
                        && component.ConnectorCount > 0
                        && (!component._f340c_.blueprint_object || component._f340c_.designation_id < 1L))
                {
                    if (component.DKI == null || component.DKI.build != 2)
                    {
                        ++n;
                        if (n > 1)
                        {
                            break;
                        }
                    }
                }
            }
            return n;
        }
        #region label assignment
        /// <summary>
        /// Takes the first DKI attribute of comp that has a text component with a text box and
        /// turns that text into a standalone object, bound to global_object when one is given. If
        /// the text has no label yet, an identification text is created for it. For a group, the
        /// members are numbered and comp's own designation data is reset. Runs only while
        /// comp._f38a6_ is set, and swallows every exception. Returns the new identification text,
        /// or null if none was made.
        /// </summary>
        public static FTComponent _f2131_(FTComponent comp, DesignationFormat c_fmt, FTComponent global_object)
        {
            FTComponent idText = null;
            if (comp != null && comp.DKI != null && comp._f38a6_)
            {
                try
                {
                    foreach (FTComponent.ComponentAttribute attribute in comp.DKI)
                    {
                        if (attribute == null || attribute.text_component == null)
                        {
                            continue;
                        }
                        FTComponent attributeText = attribute.text_component;
                        if (attributeText.GraphProps.text_box == null)
                        {
                            continue;
                        }
                        // The attribute gives up its text component here; from now on the text
                        // exists as its own object.
                        attribute.text_component = null;
                        // Without a global object, the attribute text itself becomes the owner
                        // that the new label refers to.
                        FTComponent owner = global_object != null ? global_object : attributeText;
                        // A global object not yet marked as blueprint takes over comp's DKI, user
                        // attributes, parts-list flag, designation and detailed designation. It is
                        // then marked as a blueprint with a default cm_id and the standard
                        // designating system. A global object already marked is used as it is.
                        if (global_object != null && !global_object._f340c_.blueprint_object)
                        {
                            owner.DKI = comp.DKI;
                            owner.UserAttributes = comp.UserAttributes;
                            owner.display_in_parts_lists = comp.display_in_parts_lists;
                            owner.designation = comp.designation;
                            owner._f340c_ = comp._f340c_;
                            owner._f340c_.blueprint_object = true;
                            owner._f340c_.cm_id = owner.GetDefaultDesignation();
                            owner._f340c_.designating_system = FTComponent.DesignatingSystem.Standard;
                        }
                        attributeText.parent_object = null;
                        attributeText.display_in_parts_lists = false;
                        // Bound to a global object, the text loses its own designation links and
                        // points at that object through master_device_id.
                        if (global_object != null)
                        {
                            attributeText._f340c_.designation_id = 0L;
                            attributeText._f340c_._f1ca4_ = null;
                            attributeText._f340c_.description = null;
                            attributeText._f340c_.inherited_object = null;
                            attributeText.master_device_id = global_object.ID;
                            attributeText._f34e9_(global_object, false);
                            // The text box's first variable line becomes the global designation
                            // and the attribute id joined by a dot, for example "K1" and "TYPE"
                            // give "K1.TYPE". A missing attribute is skipped, and a failure such
                            // as an empty line array is ignored.
                            try
                            {
                                FTComponent.ComponentAttribute globalAttribute = global_object.DKI.GetAttribute(attribute.id);
                                if (globalAttribute != null)
                                {
                                    attributeText.GraphProps.text_box.variableLines[0] = global_object.designation + "." + globalAttribute.id;
                                    attributeText.GraphProps.text_box.attributeIds[0] = globalAttribute.ID;
                                }
                            }
                            catch
                            {
                            }
                        }
                        // The new identification text is 10 by 10 on comp's layer, placed at the
                        // point comp._f346f_ returns for comp._f3954_. It shows the owner's
                        // designation followed by FTConst.DotObjectID and refers to the owner's ID
                        // through attributeIds. Its frame is a rectangle when comp._f34b8_ is true
                        // for c_fmt, otherwise none.
                        if (attributeText.label_component == null)
                        {
                            idText = new FTComponent(FTObject.ObjectType.Text, comp._f3891_, true);
                            idText.GraphProps.extent.Width = 10d;
                            idText.GraphProps.extent.Height = 10d;
                            idText.GraphProps.origin = comp._f346f_(comp._f3954_);
                            idText.GraphProps.layer = comp.GraphProps.layer;
                            idText.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
                            string[] lines = new string[] { owner.designation + FTConst.DotObjectID };
                            idText.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(lines,
                                FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18e_, 0d, Color.Black,
                                FTComponent.ComponentGraphics._f354f_.Right,
                                FTComponent.ComponentGraphics._f3550_.Bottom,
                                FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                            idText.GraphProps.text_box.attributeIds = new long[] { owner.ID };
                            idText.GraphProps.text_box.FrameStyle = comp._f34b8_(c_fmt)
                                ? FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect
                                : FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                            idText.display_in_parts_lists = false;
                            // When the owner is the attribute text, the new text becomes its label
                            // and child. When the owner is the global object, the only link is
                            // master_device_id.
                            if (ReferenceEquals(owner, attributeText))
                            {
                                attributeText.label_component = idText;
                                idText.parent_object = attributeText;
                            }
                            else
                            {
                                idText.master_device_id = owner.ID;
                            }
                        }
                        if (comp._f388a_ != null && comp._f388a_.Count > 0)
                        {
                            try
                            {
                                // Numbers members per base designation in sorted order. Example:
                                // three members with base "K" become "K1", "K2" and "K3". Members
                                // flagged _f3529_ are skipped here and then copy the number of the
                                // member they refer to through master_device_id.
                                Dictionary<string, int> counters = new Dictionary<string, int>();
                                // Members come from comp._f38b4_, copied into a new list and
                                // sorted with OriginXComparer, so the numbering follows that
                                // order. Members without a designation ID are bound to the owner
                                // before they are numbered.
                                FTCircuit.ComponentList<FTComponent> members = new FTCircuit.ComponentList<FTComponent>(comp._f38b4_);
                                members.Sort(new OriginXComparer());
                                Dictionary<long, string> numbered = new Dictionary<long, string>();
                                foreach (FTComponent member in members)
                                {
                                    member.display_in_parts_lists = false;
                                    if (member._f340c_.designation_id < 1L)
                                    {
                                        member._f340c_.designation_id = owner.ID;
                                    }
                                    if (!member._f3529_ && !string.IsNullOrEmpty(member._f340c_.cm_id))
                                    {
                                        if (!counters.ContainsKey(member._f340c_.cm_id))
                                        {
                                            counters.Add(member._f340c_.cm_id, 0);
                                        }
                                        int count = counters[member._f340c_.cm_id];
                                        count++;
                                        counters[member._f340c_.cm_id] = count;
                                        member._f340c_.cm_id += count.ToString();
                                        numbered[member.ID] = member._f340c_.cm_id;
                                    }
                                }
                                // This pass runs after every number has been given, so a flagged
                                // member gets its referenced member's number wherever the two sit
                                // in the sorted list. A flagged member whose reference was not
                                // numbered keeps its cm_id.
                                foreach (FTComponent member in members)
                                {
                                    if (member._f3529_ && numbered.ContainsKey(member.master_device_id))
                                    {
                                        member._f340c_.cm_id = numbered[member.master_device_id];
                                    }
                                }
                                // After numbering, comp gives up its designation. Clearing _f38a6_
                                // also stops this method from acting on comp again, the
                                // designation becomes "?", and its detailed designation, user
                                // attributes and DKI are replaced by empty ones. If numbering
                                // throws, these resets are skipped.
                                comp._f38a6_ = false;
                                comp.designation = "?";
                                comp._f340c_ = new FTComponent.DetailedDesignation();
                                comp.UserAttributes = null;
                                comp.DKI = new FTComponent.DkiAttributes();
                            }
                            catch
                            {
                            }
                        }
                        // The detached attribute text and the new identification text, which may
                        // be null, are both added to the group returned by comp._f3829_.
                        if (comp._f388a_ != null)
                        {
                            FTComponent group = comp._f3829_();
                            if (group != null)
                            {
                                group._f34db_(attributeText);
                                group._f34db_(idText);
                            }
                        }
                        // Only the first attribute that passes the checks above is processed.
                        break;
                    }
                }
                catch
                {
                }
            }
            return idText;
        }

        /// <summary>
        /// Merges a single pending component into the inserted copy. When the copy holds exactly
        /// one top-level designated component and exactly one component is pending, the pending
        /// component's attributes move onto that component, and the pending label or identification
        /// text is dropped. Every exception is swallowed.
        /// </summary>
        public void _f212b_(ref double offsetX, FTCircuit.ComponentList<FTComponent> all_inserted_comps_and_texts, ref FTComponent global_object,
                            FTComponent id_text, string customFormat, FTCircuit.ComponentList<FTComponent> comp_copy, ref double offsetY,
                            FTCircuit.ComponentList<FTComponent> pendingComps, string lang, int layer)
        {
            try
            {
                // The global object's ID is saved before global_object may be set to null below,
                // because it is needed to re-point items at the end.
                long? previousId = global_object?.ID;
                List<FTComponent> designated = new List<FTComponent>();
                // Only components with no parent and a non-empty designation count as candidates.
                foreach (FTComponent candidate in comp_copy)
                {
                    if (candidate.ObjType == FTObject.ObjectType.Component
                            && candidate.parent_object == null
                            && !string.IsNullOrEmpty(candidate.designation))
                    {
                        designated.Add(candidate);
                    }
                }
                // The merge needs exactly one candidate on each side and a pending DKI whose
                // _f3914_ is set. It also needs a pending label or an identification text to
                // remove; otherwise nothing changes.
                if (designated.Count == 1 && pendingComps.Count == 1
                        && pendingComps[0].DKI != null && pendingComps[0].DKI._f3914_ != null
                        && (pendingComps[0].label_component != null || id_text != null))
                {
                    designated[0].DKI = pendingComps[0].DKI.Clone(true);
                    designated[0].display_in_parts_lists = pendingComps[0].display_in_parts_lists;
                    if (pendingComps[0].label_component != null)
                    {
                        all_inserted_comps_and_texts.Remove(pendingComps[0].label_component);
                    }
                    // With an identification text, that text is removed from the inserted items
                    // and from its group. The global object's DKI, if there is one, replaces the
                    // DKI just copied. The caller's global_object is then cleared through the ref
                    // parameter, and the component's designation ID and _f1ca4_ are reset.
                    if (id_text != null)
                    {
                        all_inserted_comps_and_texts.Remove(id_text);
                        if (id_text.GroupParent != null)
                        {
                            id_text.GroupParent._f388a_.Remove(id_text);
                        }
                        if (global_object != null)
                        {
                            designated[0].DKI = global_object.DKI.Clone(true);
                        }
                        global_object = null;
                        designated[0]._f340c_.designation_id = 0L;
                        designated[0]._f340c_._f1ca4_ = null;
                    }
                    // The pending component is removed before _f1eb6_ is called, so that call gets
                    // the list without it. A negative layer means the designated component's own
                    // layer is used.
                    pendingComps.Remove(pendingComps[0]);
                    if (layer < 0)
                    {
                        layer = designated[0].GraphProps.layer;
                    }
                    _f1eb6_(pendingComps, designated[0], layer, customFormat, lang, null);
                    // Items that pointed at the former global object through designation_id now
                    // point at the designated component. With no global object previousId is null,
                    // the comparison with a long is false for every item, and nothing changes.
                    foreach (FTComponent item in all_inserted_comps_and_texts)
                    {
                        if (item._f340c_.designation_id == previousId)
                        {
                            item._f340c_.designation_id = designated[0].ID;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #region code reference designations

        #region köra igång
        /// <summary>
        /// Applies SharedResources.SymbolSpecification to a circuit. Each component whose DKI
        /// sym_name has an entry takes the designation from it, and its label, if any, shows that
        /// designation as its only line. A second pass then recalculates text bounds for all text
        /// components, after every label has changed. Each component has its own try, so one
        /// failure skips only that component.
        /// </summary>
        public static void _f3bf6_(FTCircuit circuit)
        {
            try
            {
                foreach (FTComponent comp in circuit.Components)
                {
                    try
                    {
                        if (comp.DKI != null && comp.DKI.sym_name != null
                                && SharedResources.SymbolSpecification.ContainsKey(comp.DKI.sym_name))
                        {
                            comp.designation = SharedResources.SymbolSpecification[comp.DKI.sym_name].designation;
                            if (comp.label_component != null)
                            {
                                comp.label_component.GraphProps.text_box.lines = new string[] { comp.designation };
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                foreach (FTComponent comp in circuit.Components)
                {
                    try
                    {
                        if (comp.ObjType == FTObject.ObjectType.Text)
                        {
                            comp.GraphProps.GetTextBounds();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a copy of the circuit with the first symbol variant's per-layer text mapping
        /// applied. A circuit without variants, or any exception, returns the input circuit itself.
        /// </summary>
        public static FTCircuit _f3bf7_(FTCircuit circuit)
        {
            try
            {
                if (circuit._f2d9e_ != null && circuit._f2d9e_.Count > 0)
                {
                    FTCircuit mappedCircuit = new FTCircuit((FTKB)null, circuit.Clone(true, true, true));
                    Dictionary<string, Dictionary<string, string>> labelMapping = null;
                    FTCircuit.SymbolVariant mappingSet = circuit._f2d9e_[0];
                    if (mappingSet != null && mappingSet.layer_placements != null)
                    {
                        // The mapping is keyed by each placement's _f2d9c_, which is matched
                        // against layer names below. A duplicate key makes Add throw, which ends
                        // in the outer catch and returns the input circuit.
                        labelMapping = new Dictionary<string, Dictionary<string, string>>(mappingSet.layer_placements.Length);
                        foreach (FTCircuit.SymbolVariant.LayerPlacement mapping in mappingSet.layer_placements)
                        {
                            labelMapping.Add(mapping._f2d9c_, mapping.TextMapping);
                        }
                    }
                    // Only visible layers that have primitives are rebuilt. Each primitive is
                    // cloned, and the layer gets the new array at the end.
                    foreach (var comp in mappedCircuit.Components)
                    {
                        foreach (var l in comp.GraphProps.Layers)
                        {
                            if (l.visible && l.get_prim_count > 0)
                            {
                                List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> primClone =
                                    new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();

                                foreach (var prim in l.Primitives)
                                {
                                    var cprim = prim.Clone();
                                    if (prim.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
                                    {
                                        FTConnector textConnection = null;
                                        var designation = prim.text;
                                        // A text primitive with a positive _f3fc_ refers to a
                                        // connector of the copied circuit, which first takes the
                                        // unmapped text in _f2d74_.
                                        if (prim._f3fc_ > 0)
                                        {
                                            textConnection = mappedCircuit._ff33_(prim._f3fc_);
                                            if (textConnection != null)
                                                textConnection._f2d74_ = designation;
                                        }

                                        string[] designations = new string[] { prim.text };
                                        if (labelMapping != null)
                                        {
                                            if (labelMapping.ContainsKey(l.name))
                                            {
                                                var lblMap = labelMapping[l.name];
                                                if (lblMap != null && lblMap.ContainsKey(prim.text))
                                                {
                                                    // The mapped text may use the two characters
                                                    // backslash and n as line breaks. For example a
                                                    // mapped value written as A\nB becomes the lines "A"
                                                    // and "B".
                                                    string txtCandidate = designation = lblMap[designation];
                                                    txtCandidate = txtCandidate.Replace("\\n", "\n");
                                                    designations = txtCandidate.Split(new char[] { '\n' });

                                                    // With a connector, the text moves onto it. Its
                                                    // designation takes the first line, and its offset
                                                    // is the text position minus the connector position.
                                                    if (textConnection != null)
                                                    {
                                                        textConnection.designation = designations[0];
                                                        textConnection._f39ac_ = new PointD(prim.x1 - textConnection.GraphProps._f3997_.X, prim.y1 - textConnection.GraphProps._f3997_.Y);

                                                            // The alignment code follows a numeric keypad
                                                            // layout: top row 7, 8, 9, middle row 4, 5, 6,
                                                            // bottom row 1, 2, 3, from left to right. Any other
                                                            // alignment pair leaves the code as it was.
                                                            if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Left
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Top)
                                                            textConnection._f39ab_ = 7;
                                                        if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Center
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Top)
                                                            textConnection._f39ab_ = 8;
                                                        if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Right
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Top)
                                                            textConnection._f39ab_ = 9;

                                                        if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Left
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Center)
                                                            textConnection._f39ab_ = 4;
                                                        if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Center
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Center)
                                                            textConnection._f39ab_ = 5;
                                                        if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Right
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Center)
                                                            textConnection._f39ab_ = 6;

                                                        if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Left
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Bottom)
                                                            textConnection._f39ab_ = 1;
                                                        if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Center
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Bottom)
                                                            textConnection._f39ab_ = 2;
                                                        if (prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Right
                                                         && prim._f35b4_ == FTComponent.ComponentGraphics._f3550_.Bottom)
                                                            textConnection._f39ab_ = 3;
                                                        // Electric label connectors get new connector data
                                                        // marked with the solenoid-valve-coil target string
                                                        // and its description.
                                                        if (textConnection.domain == FTObject.Domain.ElectricLabel)
                                                        {
                                                            textConnection._f39a5_ = new FTConnector.ConnectorData();
                                                            textConnection._f39a5_ = new FTConnector.ConnectorData();
                                                            textConnection._f39a5_._f154a_ = "solenoid-valve-coil-target";
                                                            textConnection._f39a5_.description = "~ElectricValveActuation";
                                                        }
                                                        // Clearing designation drops the text primitive,
                                                        // since its text now lives on the connector.
                                                        designation = null;
                                                    }
                                                    else
                                                    {
                                                        // Without a connector, the cloned primitive shows
                                                        // the mapped lines, and _f364d_ is called with the
                                                        // clone's own _f1167_ and _f1175_ values.
                                                        cprim._f2f81_ = designations;
                                                        cprim._f364d_(new PointD(cprim._f1167_, cprim._f1175_));
                                                    }
                                                }
                                            }
                                        }
                                        // Text primitives are kept only with non-empty text;
                                        // unmapped ones keep their original text. Non-text
                                        // primitives are always kept.
                                        if (designation != null && designation.Length > 0)
                                        {
                                            primClone.Add(cprim);
                                        }
                                    }
                                    else
                                    {
                                        primClone.Add(cprim);
                                    }
                                }
                                l.SetPrimitives(primClone.ToArray());
                            }
                        }
                    }
                    return mappedCircuit;
                }
            }
            catch
            {
            }
            return circuit;
        }
        /// <summary>
        /// Resolves two dotted text references on each component, _f1ca4_ and _f1ca5_, of the form
        /// name or name.connector, against the components' _f352a_ values. It turns them into IDs
        /// and connector links and then clears them. Returns false for a null or empty list, or on
        /// any exception, which can leave some components resolved and others not; true otherwise.
        /// </summary>
        public static bool _f13a9_(FTCircuit.ComponentList<FTComponent> comps)
        {
            try
            {
                if (comps == null || comps.Count < 1)
                {
                    return false;
                }
                // Index of components by _f352a_; a later component with the same value replaces
                // an earlier one.
                Dictionary<string, FTComponent> values = new Dictionary<string, FTComponent>();
                foreach (FTComponent value in comps)
                {
                    if (value._f352a_ != null)
                    {
                        values[value._f352a_] = value;
                    }
                }
                foreach (FTComponent comp in comps)
                {
                    if (comp._f340c_._f1ca4_ != null)
                    {
                        string[] array_dependant_designation = comp._f340c_._f1ca4_.Split(new char[1]
                        {
                        '.'
                        });
                        // Only the first two dot-separated parts are used: "K1.A1.X" gives the
                        // name "K1" and the connector "A1".
                        string text = array_dependant_designation[0];
                        string text2 = ((array_dependant_designation.Length > 1) ? array_dependant_designation[1] : null);
                        if (values.TryGetValue(text, out FTComponent value2))
                        {
                            // For _f1ca4_, this component's own virtual connector is pointed at
                            // the target component and at the target's named connector.
                            if (text2 != null)
                            {
                                FTConnector ftConnector = value2.FindConnectorByIdent(text2);
                                if (ftConnector != null)
                                {
                                    FTConnector ftConnector2 = comp.FindVirtualConnector();
                                    if (ftConnector2 != null)
                                    {
                                        ftConnector2._f39a5_._f3989_ = value2.ID;
                                        ftConnector2._f39a5_.target_id = ftConnector.ID;
                                    }
                                }
                            }
                            comp._f340c_.designation_id = value2.ID;
                        }
                        // The reference is cleared whether or not its target was found, so an
                        // unresolved reference is dropped.
                        comp._f340c_._f1ca4_ = null;
                    }
                    if (comp._f1ca5_ == null)
                    {
                        continue;
                    }
                    string[] array_binded_texts = comp._f1ca5_.Split(new char[1]
                    {
                    '.'
                    });
                    string text3 = array_binded_texts[0];
                    string text4 = ((array_binded_texts.Length > 1) ? array_binded_texts[1] : null);
                    // For _f1ca5_ the link runs the other way: the target's named connector is
                    // pointed at this component's virtual connector.
                    if (values.TryGetValue(text3, out FTComponent value3))
                    {
                        if (text4 != null)
                        {
                            FTConnector ftConnector3 = value3.FindConnectorByIdent(text4);
                            if (ftConnector3 != null)
                            {
                                FTConnector ftConnector4 = comp.FindVirtualConnector();
                                // Without a virtual connector, one is prepared. An existing "E"
                                // connector is reused only if it is an electric label with no
                                // connector data; otherwise a hidden electric label "E" at (0, 0)
                                // is added on the first graphics layer. It gets connector data
                                // with _f3986_ set, the component's MO class becomes
                                // "universal-interface", and the target records a requirement for
                                // one such symbol at the named connector.
                                if (ftConnector4 == null)
                                {
                                    FTConnector ftConnector5 = null;
                                    ftConnector5 = comp.FindConnectorByIdent("E");
                                    if (ftConnector5 == null || ftConnector5.domain != FTObject.Domain.ElectricLabel || ftConnector5._f39a5_ != null)
                                    {
                                        ftConnector5 = new FTConnector(FTObject.Domain.ElectricLabel);
                                        ftConnector5._f2d74_ = "E";
                                        ftConnector5.GraphProps._f3997_ = new PointD(0.0, 0.0);
                                        comp.AddConnector(comp.GraphProps.Layers[0], ftConnector5);
                                        ftConnector5.GraphProps.visible = false;
                                    }
                                    ftConnector5._f39a5_ = new FTConnector.ConnectorData();
                                    ftConnector5._f39a5_._f3986_ = true;
                                    if (comp._f394c_ == null)
                                    {
                                        comp._f394c_ = new FTComponent.MORelationship();
                                    }
                                    comp._f394c_.mo_class = "universal-interface";
                                    if (value3._f394c_ == null)
                                    {
                                        value3._f394c_ = new FTComponent.MORelationship();
                                    }
                                    if (value3._f394c_.symbol_requirements == null)
                                    {
                                        value3._f394c_.symbol_requirements = new List<SymbolRequirement>();
                                    }
                                    value3._f394c_.symbol_requirements.Add(new SymbolRequirement
                                    {
                                        symbol = comp.DKI.sym_name,
                                        connector = ftConnector3._f2d74_,
                                        count = 1,
                                        mo_class = "universal-interface"
                                    });
                                    ftConnector5._f39a5_.description = "~ElectricContact";
                                    // The virtual connector is looked up again after "E" has been
                                    // prepared. If it is still not found, no link is made, but
                                    // designation_id is still set below.
                                    ftConnector4 = comp.FindVirtualConnector();
                                }
                                if (ftConnector4 != null)
                                {
                                    if (ftConnector3._f39a5_ == null)
                                    {
                                        ftConnector3._f39a5_ = new FTConnector.ConnectorData();
                                    }
                                    ftConnector3._f39a5_._f154a_ = "universal-interface-target";
                                    ftConnector3._f39a5_._f3989_ = comp.ID;
                                    ftConnector3._f39a5_.target_id = ftConnector4.ID;
                                }
                            }
                            comp._f340c_.designation_id = value3.ID;
                        }
                        else
                        {
                            // Without a connector part, the reference only sets master_device_id to the
                            // target, not the binding ID.
                            comp.master_device_id = value3.ID;
                        }
                    }
                    // As with _f1ca4_, this reference is cleared even when its target was not
                    // found.
                    comp._f1ca5_ = null;
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        #region perform circuit object dependancy assignment - 1000
        /// <summary>
        /// Fills sym_lib_graphics from every circuit of every symbol project, keyed by lower-cased
        /// file name without extension. It acts only while the dictionary is empty. Later projects
        /// overwrite earlier ones with the same name, and circuits with a blank file name are
        /// skipped. Each circuit has its own try, so one failure skips only that entry.
        /// </summary>
        private void _f13a5_()
        {
            try
            {
                if (sym_lib_graphics.Count < 1)
                {
                    if (symbolTrees != null)
                    {
                        foreach (FTProject prj in symbolTrees)
                        {
                            foreach (FTCircuit circuit in prj._f4252_)
                            {
                                try
                                {
                                    if (!string.IsNullOrWhiteSpace(circuit.file_name))
                                    {
                                        sym_lib_graphics[Path.GetFileNameWithoutExtension(circuit.file_name).ToLower()] = circuit;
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
            catch
            {
            }
        }
        #endregion
        #endregion
        #endregion
        #endregion

    }
}
