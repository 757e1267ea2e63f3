/*
 * Refreshes cross-reference data on a list of circuit components. It covers contact designations
 * taken from related components, terminal-strip and cable labels on wired components, assignment
 * tables, cable user attributes, and line designations with their source and target connectors.
 * Each Refresh method changes the components in place and raises both the component's changed flag
 * and the caller's ref changed flag. It returns the same list, except that RefreshLineDesignations
 * returns null on cancellation. The terminal and cable passes follow one sequence: gather strip or
 * cable-definition components with their circuit's designation settings, reset duplicated ids,
 * then copy labels onto the components those ids point to. Exceptions are swallowed, so a pass
 * that fails partway still returns the partly updated list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FTLib
{
    public partial class FTCircuit
    {
        // refresh attribute values of circuit components
        public static FTCircuit.ComponentList<FTComponent> RefreshContactDesignations(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, System.Collections.Hashtable objectIds, FTObject.IdTextDictionary references, ref bool changed, System.ComponentModel.BackgroundWorker worker)
        {
            // Any exception thrown inside ends the pass silently, and comps is returned with the
            // components processed so far already updated.
            try {
                // With the DetailedDesignation feature off, nothing is touched and comps comes
                // back unchanged.
                if (SharedResources.IsFeatureEnabled(SharedResources.Features.DetailedDesignation)) {
                    foreach (FTComponent comp in comps) {
                        // Cancellation is checked before each component, so components earlier in
                        // the list keep their refreshed values.
                        if ((worker != null) && worker.CancellationPending) {
                            return comps;
                        }	
                        // refresh contact designation
                        long relation_id = comp.master_device_id;
                        // A positive master_device_id that exists as a key in objectIds means the
                        // related object is already known, so its designation is pulled in.
                        // Otherwise the else branch tries to find a master by designation.
                        if ((relation_id > 0) && objectIds.ContainsKey(relation_id))
                        {
                            // objectIds is a Hashtable keyed by id, so the indexer returns object
                            // and needs the type test below.
                            object objRelation = objectIds[relation_id];
                            if (objRelation is FTComponent)
                            {
                                FTComponent relatedRelay = (FTComponent)objRelation;
                                // The parent circuit is stored under the negated id. For relation
                                // 42, the related component sits under key 42 and its circuit
                                // under key -42. A missing key gives null from the Hashtable
                                // indexer, which the next check handles. A non-circuit entry makes
                                // the cast throw into the outer catch.
                                FTCircuit parentCirc = (FTCircuit)objectIds[-relation_id];
                                if (parentCirc != null) {
                                    string designation = relatedRelay.designation;                                    
                                    // The related component's designation is prefixed through
                                    // PrefixWithCircuitName, given both the reference circuit and
                                    // the related component's own circuit.
                                    string refinedDesignation = FTCircuit.PrefixWithCircuitName(ref_circ, prj, relatedRelay, parentCirc, designation);
                                    // Writing only on a difference keeps unchanged components from
                                    // being flagged as changed.
                                    if (refinedDesignation != comp._f1ca5_) {
                                        comp._f1ca5_ = refinedDesignation;
                                        comp.changed = changed = true;
                                    }
                                }                           
                            }
                        }
                        else if (!string.IsNullOrEmpty(comp._f1ca5_))
                        {
                            // get all components with same designation
                            Dictionary<long, string> refs = references.GetValue(comp._f1ca5_ + FTConst.DotObjectID);
                            // The lookup key is the component's own _f1ca5_ followed by
                            // FTConst.DotObjectID. The keys of the returned dictionary are treated
                            // as object ids, and a null or empty result leaves master_device_id
                            // untouched.
                            if ((refs != null) && (refs.Count > 0))                            
                            {
                                // The first id, in dictionary order, whose object is an
                                // FTComponent with null _f1ca5_ and _f3878_ false becomes the
                                // master. Later candidates are ignored.
                                foreach (long refId in refs.Keys)
                                {
                                    // get basic relation - where current component is on coil side
                                    if (objectIds.ContainsKey(refId) && objectIds[refId] is FTComponent)
                                    {
                                        FTComponent othercoil = (FTComponent)objectIds[refId];
                                        if ((othercoil._f1ca5_ == null) && !othercoil._f3878_)
                                        {
                                            // Only the link is stored here: _f1ca5_ and the
                                            // changed flags are not updated in this call. The
                                            // designation is refreshed only when the method runs
                                            // again and the first branch applies.
                                            comp.master_device_id = othercoil.ID;
                                            break;
                                        }
                                    }
                                }                                
                            }
                        }		
                    }
                }
            }
            catch {}
            return comps;
        }

        // refresh attribute values of circuit sub-components and components
        public static FTCircuit.ComponentList<FTComponent> RefreshTerminalReferences(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ, bool force, FTProject prj, System.Collections.Hashtable objectIds, ref bool changed, SharedResources.TranslationTable translations, System.ComponentModel.BackgroundWorker worker)
        {
            // The outer try covers every step, so an exception in any stage skips all later stages
            // and comps is returned as it stands.
            try
            {
                // Without a caller-supplied map, one is built project-wide when the project has
                // _f4252_, or else from ref_circ alone. It is only read in the terminal-assignment
                // stage at the end.
                if (objectIds == null)
                {
                    if (prj != null && prj._f4252_ != null)
                    {
                        objectIds = prj.CollectObjectIDs(ref_circ);
                    }
                    else
                    {
                        objectIds = ref_circ.CollectObjectIDs();
                    }
                }
                // The reference circuit's designation format and its _f2e52_, _f2e53_ and _f2e54_
                // strings are computed once. They serve as the properties of local strips and as
                // the reference-side arguments to _f341a_.
                DesignationFormat ref_circ_df = ref_circ.FindDesignationFormat(prj);
                string ref_circ_sec = ref_circ._f2e52_(prj);
                string ref_circ_loc = ref_circ._f2e53_(prj);
                string ref_circ_func = ref_circ._f2e54_(prj);
                // gather terminal strips - take care of all circs of project
                System.Collections.Hashtable hTerminalStripProps = new System.Collections.Hashtable();
                // Strips are gathered from every circuit of the project only when the project has
                // _f4252_ and _f2dc7_ accepts ref_circ. Otherwise only strips inside comps are
                // considered.
                if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
                {

                    foreach (FTCircuit circ in prj._f4252_)
                    {
                        // Circuits with _f2d04_ set contribute no strips.
                        if (circ._f2d04_) continue;
                        if ((worker != null) && worker.CancellationPending)
                        {
                            // No component has been modified yet at this point, so returning here
                            // leaves comps exactly as passed in.
                            return comps;
                        }
                        if (circ.Components != null)
                        {
                            // The property array is built lazily, at most once per circuit, and
                            // shared by every strip of that circuit. Circuits without strips never
                            // compute their designation format.
                            object[] terminalProps = null;
                            foreach (FTComponent comp in circ.Components)
                            {
                                if (comp.ObjType == FTObject.ObjectType.TerminalStrip)
                                {
                                    if (terminalProps == null)
                                    {
                                        DesignationFormat circ_df = circ.FindDesignationFormat(prj);
                                        string circ_sec = circ._f2e52_(prj);
                                        string circ_loc = circ._f2e53_(prj);
                                        string circ_funct = circ._f2e54_(prj);
                                        // The slot order format, _f2e52_, _f2e53_, _f2e54_ is
                                        // relied on by the index reads in the labelling loop
                                        // below.
                                        terminalProps = new object[] { circ_df, circ_sec, circ_loc, circ_funct };
                                    }
                                    // The key is the strip component object itself; the same
                                    // object is later used to fetch these properties again.
                                    hTerminalStripProps.Add(comp, terminalProps);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // In local mode every strip shares one array holding the reference circuit's
                    // own properties.
                    object[] terminalProps = new object[] { ref_circ_df, ref_circ_sec, ref_circ_loc, ref_circ_func };
                    foreach (FTComponent comp in comps)
                    {
                        if (comp.ObjType == FTObject.ObjectType.TerminalStrip)
                        {
                            hTerminalStripProps.Add(comp, terminalProps);
                        }
                    }
                }
                // terminalIDs holds every positive terminal_id seen so far across all gathered
                // strips. A repeat is recorded under the strip where it reappears. If strip A
                // lists 7 and strip B later lists 7 too, the mapping gets B's ID with {7} and A
                // keeps its terminal. Which strip counts as first follows Hashtable enumeration
                // order, which is unspecified.
                HashSet<long> terminalIDs = new HashSet<long>();
                Dictionary<long, HashSet<long>> terminalStripMapping = new Dictionary<long, HashSet<long>>();
                foreach (FTComponent comp in hTerminalStripProps.Keys)
                {
                    if (comp.TerminalStrip != null && comp.TerminalStrip.terminals != null)
                    {
                        foreach (FTComponent.Symbol.Terminal term in comp.TerminalStrip.terminals)
                        {
                            // A terminal_id of zero or less means the terminal is unassigned and
                            // takes no part in duplicate detection.
                            if (term.terminal_id > 0)
                            {
                                // has already been occured once? => duplicated terminal
                                if (terminalIDs.Contains(term.terminal_id))
                                {
                                    // store duplicated terminal for reference removal
                                    if (!terminalStripMapping.ContainsKey(comp.ID))
                                    {
                                        // Sets are created on first duplicate only, so strips
                                        // without duplicates have no entry in the mapping.
                                        terminalStripMapping.Add(comp.ID, new HashSet<long>());
                                    }
                                    HashSet<long> mappedResources = terminalStripMapping[comp.ID];
                                    if (!mappedResources.Contains(term.terminal_id))
                                    {
                                        mappedResources.Add(term.terminal_id);
                                    }
                                }
                                else
                                {
                                    terminalIDs.Add(term.terminal_id);
                                }
                            }
                        }
                    }
                }
                // terminalsClone maps a strip ID to the same component object whose terminals were
                // reset, not to a copy. The labelling loop reads it in place of the gathered
                // entry.
                Dictionary<long, FTComponent> terminalsClone = new Dictionary<long, FTComponent>();
                foreach (FTComponent comp in comps)
                {
                    // Only strips inside comps are reset. Duplicates recorded for strips of other
                    // circuits stay in the mapping without effect.
                    if (comp.ObjType == FTObject.ObjectType.TerminalStrip && comp.TerminalStrip != null && comp.TerminalStrip.terminals != null)
                    {
                        if (terminalStripMapping.ContainsKey(comp.ID))
                        {
                            // duplicated entries, reset reference and add terminal strip to clone dict for replacement
                            HashSet<long> ctrlSet = terminalStripMapping[comp.ID];
                            // iTermIdx is incremented before the test, so it is the 1-based
                            // position: a reset third terminal gets label "3".
                            int iTermIdx = 0;
                            foreach (FTComponent.Symbol.Terminal term in comp.TerminalStrip.terminals)
                            {
                                iTermIdx++;
                                // The set holds ids, not positions. If one strip lists id 7 twice
                                // and no strip before it had 7, both of its terminals with 7 are
                                // reset.
                                if (ctrlSet.Contains(term.terminal_id))
                                {
                                    // resetting all settings of this terminal
                                    term.terminal_id = 0;
                                    // Resetting leaves the terminal unassigned (id 0), enabled,
                                    // unnamed and labelled by position.
                                    term.enabled = true;
                                    term.name = null;
                                    term.label = iTermIdx.ToString();
                                    comp.changed = changed = true;
                                    // Recorded per strip ID; assigning by indexer tolerates
                                    // several resets on the same strip.
                                    terminalsClone[comp.ID] = comp;
                                }
                            }
                        }
                    }
                }
                // set terminal strip reference on components wired to a terminal
                foreach (FTComponent comp2 in comps)
                {
                    // Components of type _e15a_ are checked against every terminal of every
                    // gathered strip. The first terminal whose terminal_id equals the component's
                    // ID links them.
                    if (comp2.ObjType == FTObject.ObjectType._e15a_)
                    {
                        foreach (FTComponent stripCand in hTerminalStripProps.Keys)
                        {
                            // stripCand is kept separately because the property lookup below must
                            // use the original Hashtable key.
                            FTComponent terminalStrip = stripCand;
                            // When the strip had terminals reset, the entry from terminalsClone is
                            // used. Reset terminals carry id 0 and so no longer match any
                            // component.
                            if (terminalsClone.ContainsKey(terminalStrip.ID))
                            {
                                terminalStrip = terminalsClone[terminalStrip.ID];
                            }
                            if (terminalStrip.TerminalStrip != null && terminalStrip.TerminalStrip.terminals != null)
                            {
                                foreach (FTComponent.Symbol.Terminal term in terminalStrip.TerminalStrip.terminals)
                                {
                                    if (term.terminal_id == comp2.ID)
                                    {
                                        if (comp2.connlink == null)
                                        {
                                            // connlink is created on demand, and its label always
                                            // takes the strip's plain designation.
                                            comp2.connlink = new FTComponent.TargetDesignation();
                                        }
                                        comp2.connlink.label = terminalStrip.designation;

                                        // For blueprint objects the display label is composed by
                                        // _f341a_ from the strip's circuit properties, the
                                        // reference circuit's properties and its circuit_number.
                                        // Otherwise the plain designation is shown.
                                        if (terminalStrip._f340c_.blueprint_object)
                                        {
                                            // The array is fetched with stripCand, the key under
                                            // which it was stored during gathering.
                                            object[] terminalProps = (object[])hTerminalStripProps[stripCand];
                                            DesignationFormat circ_df = (DesignationFormat)terminalProps[0];
                                            string circ_sec = (string)terminalProps[1];
                                            string circ_loc = (string)terminalProps[2];
                                            string circ_funct = (string)terminalProps[3];

                                            comp2.connlink.display_label = terminalStrip._f341a_(circ_df, terminalStrip._f340c_._f319f_, circ_sec, circ_loc, circ_funct, ref_circ_sec, ref_circ_loc, ref_circ_func, ref_circ.circuit_number);
                                        }
                                        else
                                        {
                                            comp2.connlink.display_label = terminalStrip.designation;
                                        }
                                        // The note is derived from the strip's DKI through _f3912_
                                        // with the supplied translation table.
                                        comp2.connlink.note = terminalStrip.DKI._f3912_(translations);
                                        // update text box with new designation
                                        string designation = comp2.GetAttributeValue(FTConst.TerminalStripDesignation);
                                        // The TerminalStripDesignation attribute is rewritten only
                                        // when it is missing or differs from display_label, so
                                        // unchanged components stay unflagged.
                                        if ((designation == null) || (designation != comp2.connlink.display_label))
                                        {
                                            comp2.SetAttribute(FTConst.TerminalStripDesignation, comp2.connlink.display_label, "");
                                            comp2.changed = changed = true;
                                        }
                                        // This break leaves only the terminal loop. The strip loop
                                        // goes on, so a later strip that also lists this component
                                        // overwrites the connlink and the last match wins.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // terminal assignment
                foreach (FTComponent comp2 in comps)
                {
                    // The per-table try keeps one failing table from stopping the others; its
                    // exceptions are swallowed.
                    try
                    {
                        // Only Table components whose text box carries a TerminalAssignmentDiagram
                        // are handled.
                        if (comp2.ObjType == FTObject.ObjectType.Table && comp2.GraphProps.text_box != null && comp2.GraphProps.text_box.TerminalAssignmentDiagram != null)
                        {
                            FTCircuit.GenericAttribs assignment = comp2.GraphProps.text_box.TerminalAssignmentDiagram;
                            // A positive reference_id found in objectIds refreshes the stored name
                            // from that component's designation. Otherwise a non-empty name is
                            // resolved back to an id.
                            if ((assignment.reference_id > 0) && objectIds.ContainsKey(assignment.reference_id))
                            {
                                if (objectIds[assignment.reference_id] is FTComponent)
                                {
                                    // A non-component entry under that id leaves the assignment
                                    // unchanged. Neither branch sets any changed flag.
                                    assignment.reference_name = ((FTComponent)objectIds[assignment.reference_id]).designation;
                                }
                            }
                            else if (!string.IsNullOrEmpty(assignment.reference_name))
                            {
                                // The first gathered strip with an equal designation wins, in
                                // Hashtable enumeration order.
                                foreach (FTComponent comp3 in hTerminalStripProps.Keys)
                                {
                                    if (comp3.designation == assignment.reference_name)
                                    {
                                        assignment.reference_id = comp3.ID;
                                        break;
                                    }
                                }                                    
                            }
                        }
                    }
                    catch {}
                }
            }
            catch {}
            // Also reached after any swallowed exception, returning comps with whatever updates
            // were made.
            return comps;
        }

        /// <summary>
        /// Applies the terminal-reference sequence to components of type _e160_ and their cable
        /// links. It gathers definitions, resets duplicated _fd30_ ids and drops links repeated by
        /// _fd3e_. It then labels Cable components, syncs their user attributes, and resolves
        /// CableMap tables. Cancellation during gathering returns comps before any component is
        /// modified.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> RefreshCableReferences(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ, bool force, FTProject prj, System.Collections.Hashtable objectIds, ref bool changed, SharedResources.TranslationTable translations, System.ComponentModel.BackgroundWorker worker)
        {
            try
            {
                if (objectIds == null)
                {
                    if (prj != null && prj._f4252_ != null)
                    {
                        objectIds = prj.CollectObjectIDs(ref_circ);
                    }
                    else
                    {
                        objectIds = ref_circ.CollectObjectIDs();
                    }
                }
                DesignationFormat ref_circ_df = ref_circ.FindDesignationFormat(prj);
                string ref_circ_sec = ref_circ._f2e52_(prj);
                string ref_circ_loc = ref_circ._f2e53_(prj);
                string ref_circ_func = ref_circ._f2e54_(prj);
                // gather cables - take care of all circs of project
                Dictionary<FTComponent, object[]> hCableProps = new Dictionary<FTComponent, object[]>();
                // Gathering is project-wide under the same condition as for terminal strips,
                // otherwise limited to comps.
                if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
                {

                    foreach (FTCircuit circ in prj._f4252_)
                    {
                        // Circuits with _f2d04_ set are skipped during gathering.
                        if (circ._f2d04_) continue;
                        if ((worker != null) && worker.CancellationPending)
                        {
                            return comps;
                        }
                        if (circ.Components != null)
                        {
                            // As with strips, one lazily built property array is shared by all
                            // definitions of a circuit.
                            object[] cableProps = null;
                            foreach (FTComponent comp in circ.Components)
                            {
                                if (comp.ObjType == FTObject.ObjectType._e160_)
                                {
                                    if (cableProps == null)
                                    {
                                        DesignationFormat circ_df = circ.FindDesignationFormat(prj);
                                        string circ_sec = circ._f2e52_(prj);
                                        string circ_loc = circ._f2e53_(prj);
                                        string circ_funct = circ._f2e54_(prj);
                                        cableProps = new object[] { circ_df, circ_sec, circ_loc, circ_funct };
                                    }
                                    // Dictionary.Add keys each definition component to its
                                    // circuit's properties for the labelling stage.
                                    hCableProps.Add(comp, cableProps);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // In local mode every definition uses the reference circuit's properties.
                    object[] cableProps = new object[] { ref_circ_df, ref_circ_sec, ref_circ_loc, ref_circ_func };
                    foreach (FTComponent comp in comps)
                    {
                        if (comp.ObjType == FTObject.ObjectType._e160_)
                        {
                            hCableProps.Add(comp, cableProps);
                        }
                    }
                }

                // ids tracks positive _fd30_ values across all definitions. designations tracks
                // _fd3e_ of links without a positive _fd30_. duplicates collects links whose
                // non-empty _fd3e_ was already seen.
                HashSet<long> ids = new HashSet<long>();
                HashSet<string> designations = new HashSet<string>();
                List<FTComponent.CableLinks.CableLink> duplicates = new List<FTComponent.CableLinks.CableLink>();
                // key: theoretical cable component id; value: ids of referenced cable components
                Dictionary<long, HashSet<long>> cablesStochMapping = new Dictionary<long, HashSet<long>>();

                foreach (FTComponent comp in hCableProps.Keys)
                {
                    if (comp._e160_ != null && comp._e160_.cables != null)
                    {
                        foreach (FTComponent.CableLinks.CableLink cable in comp._e160_.cables)
                        {
                            // A positive _fd30_ uses the same first-occurrence-wins duplicate
                            // detection as terminal ids, recorded under the definition where it
                            // repeats.
                            if (cable._fd30_ > 0)
                            {
                                // has already been occured once? => duplicated cable
                                if (ids.Contains(cable._fd30_))
                                {
                                    // store duplicated cable for reference removal
                                    if (!cablesStochMapping.ContainsKey(comp.ID))
                                    {
                                        cablesStochMapping.Add(comp.ID, new HashSet<long>());
                                    }
                                    HashSet<long> mappedResources = cablesStochMapping[comp.ID];
                                    if (!mappedResources.Contains(cable._fd30_))
                                    {
                                        mappedResources.Add(cable._fd30_);
                                    }
                                }
                                else
                                {
                                    ids.Add(cable._fd30_);
                                }
                            }
                            else
                            {
                                // remove doubles by designation
                                if (!string.IsNullOrEmpty(cable._fd3e_) && designations.Contains(cable._fd3e_))
                                {
                                    duplicates.Add(cable);
                                }
                                // Added unconditionally, but null or empty texts never count as
                                // duplicates because of the check above.
                                designations.Add(cable._fd3e_);
                            }
                        }
                        // Removal happens after the link scan so the collection is not modified
                        // while it is being enumerated. Failures here are swallowed without
                        // stopping the outer loop.
                        try
                        {
                            foreach (FTComponent.CableLinks.CableLink cable in duplicates)
                            {
                                comp._e160_.cables.Remove(cable);
                            }
                        }
                        catch { }
                    }
                }
                // cableClones maps a definition ID to the same component whose links were reset,
                // consulted by the labelling loop.
                Dictionary<long, FTComponent> cableClones = new Dictionary<long, FTComponent>();
                foreach (FTComponent comp in comps)
                {
                    if (comp.ObjType == FTObject.ObjectType._e160_ && comp._e160_ != null && comp._e160_.cables != null)
                    {
                        if (cablesStochMapping.ContainsKey(comp.ID))
                        {
                            // duplicated entries, reset reference and add cable to clone dict for replacement
                            HashSet<long> ctrlSet = cablesStochMapping[comp.ID];
                            // Only definitions inside comps are reset. A reset link gets _fd30_ 0
                            // and a null _fd3e_, so it no longer points at any cable.
                            foreach (FTComponent.CableLinks.CableLink cable in comp._e160_.cables)
                            {
                                // resetting all settings of this cable
                                if (ctrlSet.Contains(cable._fd30_))
                                {
                                    cable._fd30_ = 0;
                                    cable._fd3e_ = null;
                                    comp.changed = changed = true;
                                    cableClones[comp.ID] = comp;
                                }
                            }
                        }
                    }
                }

                // Only Cable components with a Cable object are labelled, and those with _f390b_
                // set are left alone.
                foreach (FTComponent comp in comps)
                {
                    if (comp.ObjType == FTObject.ObjectType.Cable && comp.Cable != null)
                    {
                        if (comp.Cable._f390b_) continue;
                        bool bRefreshed = false;
                        // A cable matches a definition when one of its links has _fd30_ equal to
                        // the cable's ID.
                        foreach (FTComponent comp2 in hCableProps.Keys)
                        {
                            FTComponent theoCable = comp2;
                            if (cableClones.ContainsKey(theoCable.ID))
                            {
                                theoCable = cableClones[theoCable.ID];
                            }
                            if (theoCable._e160_ != null && theoCable._e160_.cables != null)
                            {
                                foreach (FTComponent.CableLinks.CableLink cable in theoCable._e160_.cables)
                                {
                                    if (cable._fd30_ == comp.ID)
                                    {
                                        if (comp.Cable == null)
                                        {
                                            comp.Cable = new FTComponent.WireGroup();
                                        }
                                        // _f390c_ always gets the plain definition designation.
                                        // label gets either the composed blueprint label or the
                                        // same plain designation.
                                        comp.Cable._f390c_ = theoCable.designation;

                                        if (theoCable._f340c_.blueprint_object)
                                        {
                                            // Properties are read by comp2, the dictionary key, in
                                            // the fixed order format, _f2e52_, _f2e53_, _f2e54_.
                                            object[] cableProps = (object[])hCableProps[comp2];
                                            DesignationFormat circ_df = (DesignationFormat)cableProps[0];
                                            string circ_sec = (string)cableProps[1];
                                            string circ_loc = (string)cableProps[2];
                                            string circ_funct = (string)cableProps[3];
                                            comp.Cable.label = theoCable._f341a_(circ_df, theoCable._f340c_._f319f_, circ_sec, circ_loc, circ_funct, ref_circ_sec, ref_circ_loc, ref_circ_func, ref_circ.circuit_number);
                                        }
                                        else
                                        {
                                            comp.Cable.label = theoCable.designation;
                                        }
                                        // update text box with new designation
                                        string designation = comp.GetAttributeValue(FTConst.CableBundleDesignation);
                                        // The CableBundleDesignation attribute is rewritten only
                                        // when missing or different from the label.
                                        if ((designation == null) || (designation != comp.Cable.label))
                                        {
                                            comp.SetAttribute(FTConst.CableBundleDesignation, comp.Cable.label, "");
                                            comp.changed = changed = true;
                                        }

                                        // User attributes are synced from the matching definition,
                                        // and any change flags the cable.
                                        if (UpdateCableUserAttributes(comp, theoCable))
                                        {
                                            comp.changed = changed = true;
                                        }

                                        bRefreshed = true;
                                        // This break leaves only the link loop. Later definitions
                                        // listing the same cable are still visited and overwrite
                                        // the label and attributes.
                                        break;
                                    }
                                }
                            }
                        }
                        // When no definition references the cable, the attribute sync runs with
                        // null, which only clears the DKI description.
                        if (!bRefreshed)
                        {
                            if (UpdateCableUserAttributes(comp, null))
                            {
                                comp.changed = changed = true;
                            }
                        }
                    }
                }

                // cable assignment
                foreach (FTComponent comp in comps)
                {
                    // The per-table try isolates failures between tables.
                    try
                    {
                        // Only Table components whose text box carries a CableMap are handled.
                        if (comp.ObjType == FTObject.ObjectType.Table && comp.GraphProps.text_box != null && comp.GraphProps.text_box.CableMap != null)
                        {
                            FTCircuit.CircuitAttribs assignment = comp.GraphProps.text_box.CableMap;
                            // A resolvable positive source_id refreshes source_name from that
                            // component's designation. Otherwise the name is resolved to an id.
                            if ((assignment.source_id > 0) && objectIds.ContainsKey(assignment.source_id))
                            {
                                if (objectIds[assignment.source_id] is FTComponent)
                                {
                                    assignment.source_name = ((FTComponent)objectIds[assignment.source_id]).designation;
                                }
                            }
                            else
                            {
                                // Unlike the terminal pass there is no empty-name check. A null
                                // source_name matches the first definition whose designation is
                                // also null.
                                foreach (FTComponent comp2 in hCableProps.Keys)
                                {
                                    if (comp2.designation == assignment.source_name)
                                    {
                                        assignment.source_id = comp2.ID;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }

            }
            catch { }
            return comps;
        }

        /// <summary>
        /// Makes the cable's user attributes follow theoCable's and returns true when anything
        /// changed, also setting cable.changed. With theoCable null it only clears the DKI
        /// description. For example, if theoCable has A and B and the cable has A with the same id
        /// and value, plus C and CableBundleDesignation, then B is added, C is removed, and the
        /// result is true.
        /// </summary>
        public static bool UpdateCableUserAttributes(FTComponent cable, FTComponent theoCable)
        {
            bool bChanged = false;
            // CableBundleDesignation is always kept, so the designation attribute written by
            // RefreshCableReferences survives the removal step.
            Dictionary<string, bool> dPersistentAttributes = new Dictionary<string, bool>
            {
                { FTConst.CableBundleDesignation, true },
            };
            if (theoCable != null)
            {
                // Each definition attribute is looked up on the cable by name through _f3420_.
                foreach (FTComponent.ComponentAttribute theoCableAttr in theoCable._f344f_)
                {
                    FTComponent.ComponentAttribute cableAttr = cable._f3420_(theoCableAttr.name);
                    // A missing attribute triggers DKI._f391a_ first, then a clone made with
                    // Clone(true) is added.
                    if (cableAttr == null)
                    {
                        cable.DKI._f391a_();
                        cable.changed = bChanged = true;
                        cable.UserAttributes.Add(theoCableAttr.Clone(true));
                    }
                    else if (cableAttr.id != theoCableAttr.id)
                    {
                        // The same name with a different id replaces the attribute entirely with a
                        // fresh clone.
                        cable.changed = bChanged = true;
                        cable.UserAttributes.Remove(cableAttr);
                        cable.UserAttributes.Add(theoCableAttr.Clone(true));
                    }
                    else
                    {
                        // The same id with a different value updates it in place, carrying over
                        // comment and _f3880_.
                        if (cableAttr.value != theoCableAttr.value)
                        {
                            cable.changed = bChanged = true;
                            cable.SetAttribute(theoCableAttr.name, theoCableAttr.value, theoCableAttr.comment, theoCableAttr._f3880_);
                        }
                    }
                    // remember attribute so it is not removed below
                    if (!dPersistentAttributes.ContainsKey(theoCableAttr.name))
                    {
                        // Every definition attribute name is recorded so it survives the removal
                        // pass below.
                        dPersistentAttributes.Add(theoCableAttr.name, true);
                    }
                }
            }
            List<FTComponent.ComponentAttribute> removals = new List<FTComponent.ComponentAttribute>();
            // The description is cleared on every call, with or without a definition.
            if (!string.IsNullOrEmpty(cable.DKI.description))
            {
                cable.DKI.description = null;
                cable.changed = bChanged = true;
            }
            // Without a definition no attributes are removed, so a cable no longer referenced
            // keeps its attributes.
            if (theoCable != null)
            {
                // Removals are collected first so UserAttributes is not modified while being
                // enumerated.
                foreach (FTComponent.ComponentAttribute cableAttr in cable.UserAttributes)
                {
                    if (!dPersistentAttributes.ContainsKey(cableAttr.name))
                    {
                        removals.Add(cableAttr);
                    }
                }
                if (removals.Count > 0)
                {
                    cable.changed = bChanged = true;
                    foreach (FTComponent.ComponentAttribute removal in removals)
                    {
                        if (removal.text_component != null)
                        {
                            // An attached text component is hidden before its attribute is
                            // removed.
                            removal.text_component.GraphProps.visible = false;
                        }
                        cable.UserAttributes.Remove(removal);
                    }
                }
            }
            return bChanged;
        }

        // refresh line designations and set line connectors from pinnable connectors				
        public static FTCircuit.ComponentList<FTComponent> RefreshLineDesignations(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, ref bool changed, System.ComponentModel.BackgroundWorker worker)
        {
            try
            {
                // Keyed by a string that GetLastConnector matches against a component's
                // PotentialTarget attribute comment. It is project-wide under the same condition
                // as the other passes, otherwise it covers ref_circ only.
                Dictionary<string, List<FTComponent>> pot_comps = null;
                if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
                {
                    pot_comps = prj._f4252_.GetPotentialComps();
                }
                else
                {
                    pot_comps = ref_circ.GetPotentialComps();
                }
                Dictionary<long, bool> lLastConnectors = new Dictionary<long, bool>();
                // The same list instance is passed to every GetAllConnectors call.
                List<FTConnector> collectedConnectors = new List<FTConnector>();
                // loop through all comps
                foreach (FTComponent comp in comps)
                {
                    if ((worker != null) && worker.CancellationPending)
                    {
                        // Unlike the other passes, cancellation here returns null rather than
                        // comps, so callers must expect null.
                        return null;
                    }
                    // Components with _f38aa_ set are skipped, and so are connectors without a
                    // line.
                    if (!comp._f38aa_)
                    {
                        foreach (FTConnector outer in comp.GetAllConnectors(collectedConnectors))
                        {
                            FTLine line = outer.line;
                            if (line != null)
                            {
                                // refresh source and target connectors	
                                FTConnector source = null;
                                FTConnector target = null;
                                try
                                {	// these vars could contain invalid components (i.e. deleted) resulting in exception - simply catch it
                                    // Source comes from the line's own connector and target from
                                    // that connector's connection, each resolved through _f326d_.
                                    // An exception keeps whatever was resolved before it.
                                    source = _f326d_(comps, line.connector, pot_comps, prj, null);
                                    target = _f326d_(comps, line.connector.connection, pot_comps, prj, null);
                                    if (pot_comps != null)
                                    {	// extensions only in cable diagrams							
                                        // The source is followed along the chain of circuit
                                        // terminals. The target is followed only when it is not
                                        // null.
                                        source = GetLastConnector(comps, pot_comps, source, prj);
                                        lLastConnectors.Clear();
                                        if (target != null)
                                        {
                                            target = GetLastConnector(comps, pot_comps, target, prj);
                                        }
                                    }
                                }
                                catch { }
                                // _f340e_ runs even after a swallowed exception, with source and
                                // target passed once more through _f326d_. It reports changes
                                // through the same ref flag.
                                line._f340e_(_f326d_(comps, source, pot_comps, prj, null), _f326d_(comps, target, pot_comps, prj, null), ref_circ, prj, ref changed);
                                // When _f2f1d_ is set, the designation is recomputed by _f341d_
                                // and written only on a difference. The owning component, not the
                                // line, is flagged.
                                if (line._f2f1d_)
                                {
                                    string refinedDesignation = line._f341d_();
                                    if (refinedDesignation != line.designation)
                                    {
                                        line.designation = refinedDesignation;
                                        comp.changed = changed = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch {}
            return comps;
        }

        // get last connector in chain
        private static FTConnector GetLastConnector(FTCircuit.ComponentList<FTComponent> comps, Dictionary<string, List<FTComponent>> pot_comps, FTConnector line_src_target_con, FTProject prj)
        {
            // Follows connectors for as long as the current one belongs to a circuit terminal.
            // Each step jumps, through the PotentialTarget comment, to the first other component
            // sharing that key and then to the connection of its first connected connector.
            try
            {
                // The visited set is new for each call and keyed by connector ID, so the walk ends
                // when a connector repeats. With no jump target, connector 5 is recorded, seen
                // again on the next pass and returned. With a jump from 5 to a non-terminal
                // connector 9, the while condition ends the walk at 9.
                Dictionary<long, bool> lLastConnectors = new Dictionary<long, bool>(pot_comps.Count);
                while (line_src_target_con.component.is_circuit_terminal)
                {
                    FTComponent comp = line_src_target_con.component;
                    string connectionBranchDesignation = comp.GetAttributeComment(FTConst.PotentialTarget);
                    if (!string.IsNullOrEmpty(connectionBranchDesignation) && pot_comps.ContainsKey(connectionBranchDesignation))
                    {
                        foreach (FTComponent virtualComp in pot_comps[connectionBranchDesignation])
                        {
                            if (virtualComp.ID != comp.ID)
                            {
                                List<FTConnector> virtualConnectors = virtualComp.GetConnectedConnectors();
                                if (virtualConnectors != null && virtualConnectors.Count > 0)
                                {
                                    line_src_target_con = _f326d_(comps, virtualConnectors[0].connection, pot_comps, prj, null);
                                }
                                // The search stops at the first other component even if it has no
                                // connected connectors. The connector then stays the same and the
                                // revisit check ends the walk.
                                break;
                            }
                        }
                    }
                    if (lLastConnectors.ContainsKey(line_src_target_con.ID))
                    {    // circular element
                        break;
                    }
                    lLastConnectors.Add(line_src_target_con.ID, true);
                }
            }
            catch { }
            // An exception, for instance from a connector without a component, is swallowed and
            // returns the connector reached so far.
            return line_src_target_con;
        }
    }
}
