/*
 * Recomputes the derived texts and stored link fields of a circuit's components in one long pass.
 * It returns the same list it was given, or null as soon as the optional BackgroundWorker reports
 * cancellation. The stages run in a fixed order: dimension components, Grafcet step activation
 * slots, cable-to-connection links, terminal-strip slots, potential partner texts, cross-reference
 * labels and connector partner designations. After that, every dialog text box has its variable
 * lines rewritten and resolved, and table attribute links gathered along the way are applied last.
 * The code reads objectIds[id] as the object with that ID and objectIds[-id] as the circuit
 * holding it, and most stages catch and drop per-item exceptions so one bad component does not end
 * the pass.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using System.Linq;
using ValdeVan.FluidTools.Table.Base;

namespace FTLib
{
	public partial class FTCircuit
	{
        /// <summary>
        ///   Refresh dynamic texts (E-Nr./Type.../Libraries.../Properties...) links, cable/cableconnection/terminal references ...</summary>
        /// <param name="comps">
        ///   Component list</param>
        /// <param name="ref_circ">
        ///   Circuit of component list</param>
        /// <param name="prj">
        ///   Project</param>
        /// <param name="references">
        ///   Reference list</param>
        /// <param name="anyChanged">
        ///   Did anything change</param>
        /// <param name="textLinksChanged">
        ///   Did text/cross-reference links change</param>
        /// <param name="cableLinksChanged">
        ///   Did cable/connector/terminal links change</param>
        /// <param name="symbolReferenceChanged">
        ///   Did symbol item reference change</param>
        /// <param name="knowledgeBase">
        ///   Knowledgebase</param>
        public static ComponentList<FTComponent> UpdateTextLinks(ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj,
            FTObject.IdTextDictionary references, FTProject.ReferenceTree ref_tree,
            System.Collections.Hashtable objectIds, Dictionary<long, FTCircuit> componentCircuits,
            FTComponent[] pot_tri_cons, FTKB knowledgeBase, 
            out bool anyChanged, out bool textLinksChanged,
            out bool cableLinksChanged, ref bool symbolReferenceChanged, System.ComponentModel.BackgroundWorker worker)
        {
            // The three out flags have to be assigned before the first possible early return. They
            // start false and are only set to true by the stages in this method, so a caller
            // seeing true knows at least one stage rewrote something. The helper calls that take
            // anyChanged by ref can also touch it.
            anyChanged = false;
            textLinksChanged = false;
            cableLinksChanged = false;
            // pathPrefix stays null when there is no project or prj._f4252_ is null. Otherwise it
            // is the dotted path of ref_circ with a trailing dot, so a path "Plant.Line1" gives
            // "Plant.Line1.". It is only consumed by ResolveTextTokens near the end, when variable
            // lines are expanded.
            string pathPrefix = null;
            if (prj != null && prj._f4252_ != null)
                pathPrefix = prj._f4252_.GetDottedPath(ref_circ) + ".";
            // Before each stage SharedResources.ReleaseTempFile is called with a label naming that
            // stage and false as second argument. These calls pass no component data.
            SharedResources.ReleaseTempFile("update dimension values", false);
            // First stage: every component of ObjectType._e161_ gets _f3924_(true). Cancellation
            // is polled per component. Returning null here leaves the components already handled
            // in their updated state and reports no flags to the caller beyond the initial false
            // values.
            foreach (FTComponent comp in comps)
            {
                if (worker != null && worker.CancellationPending)
                    return null;
                if (comp.ObjType == FTObject.ObjectType._e161_)
                    comp._f3924_(true);
            }
            SharedResources.ReleaseTempFile("update parameter text display attributes", false);
            // Runs only when the Grafcet feature is enabled. In one pass over comps it records,
            // for each enclosed step name, which enclosing steps name it. A second pass writes
            // that list into the matching step's ActivatedByStep slot. Both passes are needed
            // because an enclosing step may come before or after the steps it encloses in the
            // list.
            if (SharedResources.IsFeatureEnabled(SharedResources.Features.Grafcet))
            {
                // Maps an enclosed step name, exactly as written in enclosedSubs, to the
                // comma-joined names of the steps enclosing it. For example, step "5" in
                // sub-grafcet "2" listing "7, 8" yields 7 → "G2.5" and 8 → "G2.5". A later
                // enclosing step "9" that also lists 7 turns the first entry into "G2.5, 9".
                Dictionary<string, string> activatingSteps = new Dictionary<string, string>();
                // Maps a step's "name" parameter to the component. When two steps share a name,
                // the later one in comps overwrites the earlier one, so only that later step
                // receives an ActivatedByStep slot.
                Dictionary<string, FTComponent> stepsByName = new Dictionary<string, FTComponent>();
                foreach (FTComponent comp in comps)
                {
                    if (worker != null && worker.CancellationPending)
                        return null;
                    try
                    {
                        // The _f34fd_ and _f3501_ branches are exclusive: a component tested true
                        // for _f34fd_ is never cleared as a step here. The flags test is a
                        // substring match, so any flags text containing "enclosing" qualifies.
                        if (comp._f34fd_)
                        {
                            string flags = comp._f3406_.GetStringValue("flags");
                            if (!string.IsNullOrEmpty(flags) && flags.Contains("enclosing"))
                            {
                                string enclosedSubs = comp._f3406_.GetStringValue("enclosedSubs");
                                if (!string.IsNullOrEmpty(enclosedSubs))
                                {
                                    string stepName = comp._f3406_.GetStringValue("name");
                                    string subGrafcet = comp._f3406_.GetStringValue("subGrafcet");
                                    // A non-empty subGrafcet qualifies the step name. For example,
                                    // name "3" with subGrafcet "1" becomes "G1.3". Without a
                                    // subGrafcet the bare name is used, which is then what the
                                    // enclosed step's slot will show.
                                    if (!string.IsNullOrEmpty(subGrafcet))
                                        stepName = "G" + subGrafcet + "." + stepName;
                                    // Commas, semicolons and spaces all separate entries, and
                                    // empty entries are dropped. So "7,, 8;9" gives the three
                                    // names 7, 8 and 9. A name listed twice by the same enclosing
                                    // step is appended twice.
                                    string[] subs = enclosedSubs.Split(",; ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    if (subs != null && subs.Length > 0)
                                    {
                                        foreach (string sub in subs)
                                        {
                                            if (activatingSteps.ContainsKey(sub))
                                                activatingSteps[sub] += ", " + stepName;
                                            else
                                                activatingSteps[sub] = stepName;
                                        }
                                    }
                                }
                            }
                        }
                        else if (comp._f3501_)
                        {
                            // The old ActivatedByStep value is blanked for every step that already
                            // has the slot. A step that is no longer enclosed by anything
                            // therefore ends with an empty string instead of a stale list. Steps
                            // whose slot is refilled below get the new value.
                            if (comp.Slots != null && comp.Slots.ContainsKey("ActivatedByStep"))
                                comp.Slots["ActivatedByStep"] = "";
                            string name = comp._f3406_.GetStringValue("name");
                            if (!string.IsNullOrEmpty(name))
                                stepsByName[name] = comp;
                        }
                    }
                    catch
                    {
                    }
                }
                // Only names that match a collected step are written. Names in enclosedSubs with
                // no step of that name are silently skipped. A matched step without a Slots
                // dictionary gets a new one before the slot is added.
                foreach (string sub in activatingSteps.Keys)
                {
                    if (worker != null && worker.CancellationPending)
                        return null;
                    try
                    {
                        if (stepsByName.ContainsKey(sub))
                        {
                            FTComponent step = stepsByName[sub];
                            if (step.Slots == null)
                                step.Slots = new Dictionary<string, string>();
                            if (step.Slots.ContainsKey("ActivatedByStep"))
                                step.Slots["ActivatedByStep"] = activatingSteps[sub];
                            else
                                step.Slots.Add("ActivatedByStep", activatingSteps[sub]);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // The designation format, its three parts, the reference format and the
            // short-reference option are read once from ref_circ. They are reused by SetCables,
            // SetTerminals, the RefLocation text branch and ResolveTextTokens, so all those stages
            // format against the same circuit settings.
            DesignationFormat designationFormat = ref_circ.FindDesignationFormat(prj);
            string designationPart1 = ref_circ._f2e52_(prj);
            string designationPart2 = ref_circ._f2e53_(prj);
            string designationPart3 = ref_circ._f2e54_(prj);
            string referenceFormat = ref_circ._f2e47_(prj);
            bool referenceOption = ref_circ._f2e48_(prj);

            // componentCircuits is looked up from the project only when the caller passed null and
            // the project condition holds. Otherwise a null value stays null and is passed on that
            // way to _f2fff_ and GetItemReferenceText.
            if (componentCircuits == null)
            {
                SharedResources.ReleaseTempFile("GetComponentCircuits", false);
                if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
                    componentCircuits = prj.GetComponentCircuits();
            }
            // The test on prj, prj._f4252_ and prj._f2dc7_(ref_circ) recurs through the method.
            // When it holds, lookups span the whole project; when it fails, only ref_circ and its
            // components are considered.
            if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
            {
                if (objectIds == null || references == null)
                {
                    SharedResources.ReleaseTempFile("CollectReferences start", false);
                    // Runs when either objectIds or references is null, so a caller supplying only
                    // one of them still gets both rebuilt. CollectReferences replaces the incoming
                    // ref_tree and references through its out parameters.
                    prj.CollectReferences(ref_circ, out ref_tree, out references, true, true, true, true, true, false, false, true, false);
                    SharedResources.ReleaseTempFile("CollectReferences end", false);
                    SharedResources.ReleaseTempFile("CollectObjectIDs start", false);
                    objectIds = prj.CollectObjectIDs(ref_circ);
                    SharedResources.ReleaseTempFile("CollectObjectIDs end", false);
                }
            }
            else
            {
                // Without the project condition, references, ref_tree and objectIds are rebuilt
                // from ref_circ alone on every call, and whatever the caller passed for them is
                // replaced. The tree root gets the translated "~AttributeTree" caption.
                references = new FTObject.IdTextDictionary();
                ref_tree = new FTProject.ReferenceTree(SharedResources.TransProg("~AttributeTree"), 0, null, null);
                ref_tree = FTTreeNode.AddCircuitReferences(ref_circ, null, "", references, ref_tree,
                    true, true, true, true, true, true, false, false, null, false);
                objectIds = ref_circ.CollectObjectIDs();
            }
            // circuitSettings is the translation table of ref_circ. It is used for reference
            // descriptions and as the default table when text lines are translated, unless a text
            // box carries its own _f2276_.
            SharedResources.TranslationTable circuitSettings = null;
            circuitSettings = SharedResources.GetTranslationTable(ref_circ, prj);

            SharedResources.ReleaseTempFile("cables", false);
            SharedResources.ReleaseTempFile("switches", false);
            // In project mode (tested here with prj._f2dc7_ only) switchComps comes from
            // prj._f4252_.GetSwitchComps. Otherwise it holds the local components whose _f394c_
            // has knowledge-base relationships, each mapped to ref_circ.
            Dictionary<FTComponent, FTCircuit> switchComps;
            if (prj != null && prj._f2dc7_(ref_circ))
                switchComps = prj._f4252_.GetSwitchComps(worker != null);
            else
            {
                switchComps = new Dictionary<FTComponent, FTCircuit>();
                foreach (FTComponent comp in comps)
                {
                    // Dictionary.Add throws on a repeated key, so a component listed twice in
                    // comps would abort the method here, since this loop is not inside a try.
                    if (comp._f394c_ != null && comp._f394c_.has_kb_relationships)
                        switchComps.Add(comp, ref_circ);
                }
            }
            // _f2fff_ runs before any cable links are rebuilt and receives switchComps and
            // componentCircuits. It may set anyChanged through its ref argument.
            _f2fff_(prj, ref_circ, comps, switchComps, componentCircuits, ref anyChanged, worker);
            SharedResources.ReleaseTempFile("cables", false);
            // cablesByConnection is filled by SetCables. It is keyed by cable-connection component
            // ID, and each value is read below as an inner Hashtable from cable ID to cable
            // component. Its initial capacity is comps.Count.
            Hashtable cablesByConnection = new Hashtable(comps.Count);
            FTCircuit.ComponentList<FTComponent> cableConnections = new FTCircuit.ComponentList<FTComponent>();
            // Components of ObjectType._e160_ are the connection side of cable links. The same
            // name is also used as the FTComponent field holding their CableLinks list, which is
            // reconciled further down.
            foreach (FTComponent comp in comps)
            {
                if (comp.ObjType == FTObject.ObjectType._e160_)
                    cableConnections.Add(comp);
            }
            // Cables without Cable data, or whose Cable._f390b_ is set, are left out. The same
            // exclusion is applied again when deciding whether an existing link has become
            // obsolete.
            FTCircuit.ComponentList<FTComponent> cables = new FTCircuit.ComponentList<FTComponent>();
            foreach (FTComponent comp in comps)
            {
                if (comp.ObjType == FTObject.ObjectType.Cable && comp.Cable != null &&
                    !comp.Cable._f390b_)
                    cables.Add(comp);
            }
            // SetCables is first called with the local cables. When the project condition holds it
            // is called again with the project-wide cable list, into the same cablesByConnection
            // table, so local connections can also be paired with cables from other circuits.
            SetCables(cables.ToArray(), cableConnections.ToArray(), objectIds, cablesByConnection,
                designationFormat, designationPart1, designationPart2, designationPart3, worker);

            if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
            {
                FTComponent[] projectCables = prj._f4252_._f2ff0_(null, worker != null);
                if (projectCables != null && projectCables.Length > 0)
                    SetCables(projectCables, cableConnections.ToArray(), objectIds, cablesByConnection,
                        designationFormat, designationPart1, designationPart2, designationPart3, worker);
            }
            // Reconciles each connection's stored cable list with its pending set. Entries still
            // matching a pending cable are renamed and taken out of the set, stale entries are
            // gathered into obsolete, and cables left in the set become new entries. Removal is
            // deferred until after the loop because the list is being enumerated.
            foreach (FTComponent comp in comps)
            {
                try
                {
                    if (comp.ObjType == FTObject.ObjectType._e160_)
                    {
                        if (comp._e160_ == null)
                            comp._e160_ = new FTComponent.CableLinks();
                        // pendingCables is null when SetCables recorded nothing for this
                        // connection. In that case no entry is re-resolved or added, and only the
                        // obsolete checks below apply to the stored entries.
                        Hashtable pendingCables = (Hashtable)cablesByConnection[comp.ID];
                        System.Collections.Generic.List<FTComponent.CableLinks.CableLink> cableList = comp._e160_.cables;
                        System.Collections.Generic.List<FTComponent.CableLinks.CableLink> obsolete =
                            new System.Collections.Generic.List<FTComponent.CableLinks.CableLink>();
                        foreach (FTComponent.CableLinks.CableLink entry in comp._e160_.cables)
                        {
                            // An entry whose stored ID is not pending is re-resolved by its stored
                            // name plus DotObjectID through references, and the first candidate
                            // that is a Cable component wins. For example, entry "W1" holding ID
                            // 17, with references mapping "W1"+DotObjectID to {42}, switches to 42
                            // if object 42 is a cable.
                            if (entry._fd30_ != 0 && pendingCables != null && !pendingCables.ContainsKey(entry._fd30_))
                            {
                                System.Collections.Generic.Dictionary<long, string> candidates =
                                    references.GetValue(entry._fd3e_ + FTConst.DotObjectID);
                                if (candidates != null && candidates.Count > 0)
                                {
                                    foreach (long candidateId in candidates.Keys)
                                    {
                                        if (objectIds.ContainsKey(candidateId) && objectIds[candidateId] is FTComponent &&
                                            ((FTComponent)objectIds[candidateId]).ObjType == FTObject.ObjectType.Cable)
                                        {
                                            entry._fd30_ = candidateId;
                                            break;
                                        }
                                    }
                                }
                            }
                            // A matched entry gets a fresh name from PrefixWithCircuitName, using
                            // the circuit found at objectIds[-cable.ID]. It is then removed from
                            // the pending set, so the addition step below cannot create a
                            // duplicate entry for the same cable.
                            if (entry._fd30_ > 0 && pendingCables != null && pendingCables.ContainsKey(entry._fd30_))
                            {
                                FTComponent cable = (FTComponent)pendingCables[entry._fd30_];
                                FTCircuit cableCircuit = (FTCircuit)objectIds[-cable.ID];
                                entry._fd3e_ = PrefixWithCircuitName(ref_circ, prj, cable, cableCircuit, cable.designation);
                                pendingCables.Remove(entry._fd30_);
                            }
                            // An entry becomes obsolete in four cases: it has no ID and no name;
                            // its ID is unknown; its ID maps to a non-component; or it maps to
                            // something that is not a usable cable (wrong type, no Cable data, or
                            // _f390b_ set). An entry with a name but ID 0 is kept.
                            if (entry._fd30_ < 1 && string.IsNullOrEmpty(entry._fd3e_))
                                obsolete.Add(entry);
                            else if (entry._fd30_ > 0 && !objectIds.Contains(entry._fd30_))
                                obsolete.Add(entry);
                            else if (entry._fd30_ > 0 && objectIds.Contains(entry._fd30_))
                            {
                                object linked = objectIds[entry._fd30_];
                                if (!(linked is FTComponent))
                                    obsolete.Add(entry);
                                else
                                {
                                    FTComponent linkedComp = (FTComponent)linked;
                                    if (linkedComp.ObjType != FTObject.ObjectType.Cable || linkedComp.Cable == null ||
                                        linkedComp.Cable._f390b_)
                                        obsolete.Add(entry);
                                }
                            }
                        }
                        bool linksChanged = false;
                        // Every cable still pending after matching is appended as a new entry
                        // carrying its ID and circuit-prefixed designation. Each addition sets
                        // cableLinksChanged and anyChanged.
                        if (pendingCables != null && pendingCables.Count > 0)
                        {
                            foreach (FTComponent missing in pendingCables.Values)
                            {
                                FTComponent.CableLinks.CableLink newEntry = new FTComponent.CableLinks.CableLink();
                                newEntry._fd30_ = missing.ID;
                                FTCircuit missingCircuit = (FTCircuit)objectIds[-missing.ID];
                                newEntry._fd3e_ = PrefixWithCircuitName(ref_circ, prj, missing, missingCircuit, missing.designation);
                                cableList.Add(newEntry);
                                cableLinksChanged = linksChanged = true;
                                anyChanged = linksChanged;
                            }
                        }
                        // Obsolete entries are removed only now, after enumeration of the same
                        // list has finished. Each removal also counts as a cable-link change.
                        foreach (FTComponent.CableLinks.CableLink oldEntry in obsolete)
                        {
                            cableList.Remove(oldEntry);
                            cableLinksChanged = linksChanged = true;
                            anyChanged = linksChanged;
                        }
                    }
                }
                catch
                {
                }
            }
            SharedResources.ReleaseTempFile("terminals", false);
            // Filled by SetTerminals: the key is the terminal strip ID, and the value maps
            // terminal ID to terminal component. It is consumed and emptied by the strip-slot
            // reconciliation below.
            Dictionary<long, Dictionary<long, FTComponent>> terminalsByStrip =
                new Dictionary<long, Dictionary<long, FTComponent>>(comps.Count);
            FTCircuit.ComponentList<FTComponent> terminalStrips = new FTCircuit.ComponentList<FTComponent>();
            foreach (FTComponent comp in comps)
            {
                if (comp.ObjType == FTObject.ObjectType.TerminalStrip)
                    terminalStrips.Add(comp);
            }
            FTCircuit.ComponentList<FTComponent> terminals = new FTCircuit.ComponentList<FTComponent>();
            foreach (FTComponent comp in comps)
            {
                // Terminals are the components of ObjectType._e15a_. The same type is what slot
                // re-resolution accepts as a candidate further down.
                if (comp.ObjType == FTObject.ObjectType._e15a_)
                    terminals.Add(comp);
            }
            // The terminal pass follows the same two-call pattern as the cable pass. It first uses
            // the local terminals, then, under the project condition, the project-wide terminals
            // into the same terminalsByStrip table.
            SetTerminals(terminals.ToArray(), terminalStrips.ToArray(), objectIds, terminalsByStrip,
                designationFormat, designationPart1, designationPart2, designationPart3, worker);

            if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
            {
                FTComponent[] projectTerminals = prj._f4252_._f4237_(null, worker != null);
                if (projectTerminals != null && projectTerminals.Length > 0)
                    SetTerminals(projectTerminals, terminalStrips.ToArray(), objectIds, terminalsByStrip,
                        designationFormat, designationPart1, designationPart2, designationPart3, worker);
            }

            // _f3023_ runs after terminals are collected and before strip slots are reconciled. It
            // receives the page division and pot_tri_cons and may set anyChanged.
            _f3023_(comps, ref_circ, prj, objectIds, references,
                ref_circ.PageDivision, pot_tri_cons, ref anyChanged, worker);
            // For each terminal strip, slots of TerminalStrip.terminals are matched against that
            // strip's pending terminals. Each visited slot is reset to enabled and turned off once
            // a terminal claims it, so only unclaimed slots stay enabled. A strip without
            // TerminalStrip data gets an empty Symbol first.
            foreach (FTComponent strip in comps)
            {
                try
                {
                    if (strip.ObjType == FTObject.ObjectType.TerminalStrip)
                    {
                        if (strip.TerminalStrip == null)
                            strip.TerminalStrip = new FTComponent.Symbol();
                        Dictionary<long, FTComponent> pendingTerminals =
                            (terminalsByStrip.ContainsKey(strip.ID) ? terminalsByStrip[strip.ID] : null);
                        foreach (FTComponent.Symbol.Terminal slot in strip.TerminalStrip.terminals)
                        {
                            try
                            {
                                slot.enabled = true;
                                string terminalName = null;
                                // The terminal name is the tail of slot.name from the last
                                // occurrence of the strip designation, used only when that
                                // occurrence is past index 0. For example, slot "=A1-X1:3" with
                                // strip "X1" gives "X1:3", while a slot name starting with "X1"
                                // gives no name.
                                if (!string.IsNullOrEmpty(slot.name) && !string.IsNullOrEmpty(strip.designation))
                                {
                                    int nameIndex = slot.name.LastIndexOf(strip.designation);
                                    if (nameIndex > 0 && nameIndex < slot.name.Length)
                                        terminalName = slot.name.Substring(nameIndex);
                                }
                                // Slots without a terminal_id are matched by that derived name
                                // against the designations of pending terminals. The first equal
                                // designation found sets the slot's terminal_id.
                                if (pendingTerminals != null && slot.terminal_id == 0 && !string.IsNullOrEmpty(terminalName))
                                {
                                    foreach (long terminalId in pendingTerminals.Keys)
                                    {
                                        FTComponent terminal = pendingTerminals[terminalId];
                                        if (terminal.designation == terminalName)
                                        {
                                            slot.terminal_id = terminalId;
                                            break;
                                        }
                                    }
                                }
                                // A slot whose ID is not pending is re-resolved by slot.name plus
                                // DotObjectID through references. The first candidate of
                                // ObjectType._e15a_ is taken, mirroring the cable re-resolution
                                // above.
                                if (slot.terminal_id != 0 && pendingTerminals != null && !pendingTerminals.ContainsKey(slot.terminal_id))
                                {
                                    System.Collections.Generic.Dictionary<long, string> candidates =
                                        references.GetValue(slot.name + FTConst.DotObjectID);
                                    if (candidates != null && candidates.Count > 0)
                                    {
                                        foreach (long candidateId in candidates.Keys)
                                        {
                                            if (objectIds.ContainsKey(candidateId) && objectIds[candidateId] is FTComponent &&
                                                ((FTComponent)objectIds[candidateId]).ObjType ==
                                                FTObject.ObjectType._e15a_)
                                            {
                                                slot.terminal_id = candidateId;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A matched slot takes the terminal's circuit-prefixed designation
                                // as name and its connlink designation as label. The terminal is
                                // then removed from the pending set and the slot is disabled.
                                // strip.changed is not set in this branch.
                                if (slot.terminal_id != 0 && pendingTerminals != null && pendingTerminals.ContainsKey(slot.terminal_id))
                                {
                                    FTComponent terminal = pendingTerminals[slot.terminal_id];
                                    FTCircuit terminalCircuit = (FTCircuit)objectIds[-terminal.ID];
                                    slot.name = PrefixWithCircuitName(ref_circ, prj, terminal, terminalCircuit, terminal.designation);
                                    slot.label = terminal.connlink.designation;
                                    pendingTerminals.Remove(slot.terminal_id);
                                    slot.enabled = false;
                                }
                            }
                            catch
                            {
                            }
                        }
                        // Terminals still pending are placed in ComponentOrderComparer order into
                        // the slot that FindTerminal returns for their connlink. A negative index
                        // leaves the terminal without a slot. Every placement marks the strip and
                        // sets cableLinksChanged and anyChanged.
                        if (pendingTerminals != null && pendingTerminals.Count > 0)
                        {
                            System.Collections.Generic.List<FTComponent> remaining = new System.Collections.Generic.List<FTComponent>(pendingTerminals.Count);
                            remaining.AddRange(pendingTerminals.Values);
                            remaining.Sort(new FTCircuit.ComponentOrderComparer());
                            foreach (FTComponent terminal in remaining)
                            {
                                int slotIndex = strip.TerminalStrip.FindTerminal(terminal.connlink);
                                if (slotIndex >= 0)
                                {
                                    FTComponent.Symbol.Terminal freeSlot = strip.TerminalStrip.terminals[slotIndex];
                                    freeSlot.terminal_id = terminal.ID;
                                    FTCircuit terminalCircuit = (FTCircuit)objectIds[-terminal.ID];
                                    freeSlot.name = PrefixWithCircuitName(ref_circ, prj, terminal, terminalCircuit, terminal.designation);
                                    freeSlot.label = terminal.connlink.designation;
                                    freeSlot.enabled = false;
                                    strip.changed = cableLinksChanged = anyChanged = true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // _f2f89_ receives only the local terminals, after the strip slots have been updated.
            _f2f89_(terminals.ToArray(), ref_circ, prj, worker);
            SharedResources.ReleaseTempFile("potentials", false);
            // Potential texts are grouped over the project-wide list from _f4239_ in project mode,
            // and over ref_circ's own components otherwise.
            FTComponent[] potentialComps = null;
            if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
                potentialComps = prj._f4252_._f4239_(worker != null);
            else
                potentialComps = ref_circ.Components.ToArray();
            if (potentialComps != null && potentialComps.Length > 0)
            {
                Dictionary<string, FTCircuit.ComponentList<FTComponent>> potentialGroups = new Dictionary<string, FTCircuit.ComponentList<FTComponent>>();
                foreach (FTComponent comp in potentialComps)
                {
                    // A component with a positive _f344e_ count for PotentialDesignation is
                    // promoted to circuit terminal. The flag is only set here, never cleared.
                    if (!comp.is_circuit_terminal && comp._f344e_(FTConst.PotentialDesignation) > 0)
                        comp.is_circuit_terminal = true;
                    if (comp.is_circuit_terminal)
                    {
                        // Circuit terminals are grouped by the comment of their PotentialTarget
                        // attribute. Terminals with an empty comment join no group and later get
                        // an empty partner text.
                        string key = comp.GetAttributeComment(FTConst.PotentialTarget);
                        if (!string.IsNullOrEmpty(key))
                        {
                            if (!potentialGroups.ContainsKey(key))
                                potentialGroups.Add(key, new FTCircuit.ComponentList<FTComponent>(1, comps._fea7_));
                            FTCircuit.ComponentList<FTComponent> group = potentialGroups[key];
                            group.Add(comp);
                        }
                    }
                }
                // Each local circuit terminal's PotentialTarget value is recomputed. It becomes ""
                // without a group, "<?>" when the group size is not exactly two, and otherwise the
                // reference text of the other member. For example, group {A, B} gives A the text
                // of B, while a group of three gives "<?>". The value is written only when it
                // differs.
                foreach (FTComponent comp in comps)
                {
                    if (worker != null && worker.CancellationPending)
                        return null;
                    if (comp.is_circuit_terminal)
                    {
                        FTComponent partnerComp = comp._f344d_(FTConst.PotentialTarget);
                        string key = comp.GetAttributeComment(FTConst.PotentialTarget);
                        string partnerText = "";
                        if (!string.IsNullOrEmpty(key) && potentialGroups.ContainsKey(key))
                        {
                            partnerText = "<?>";
                            // With exactly two members, the partner is entry 0 unless that entry
                            // is the component itself, in which case entry 1 is used.
                            if (potentialGroups[key].Count == 2)
                            {
                                FTComponent partner = potentialGroups[key][0];
                                if (partner.ID == comp.ID)
                                    partner = potentialGroups[key][1];
                                partnerText = GetItemReferenceText(prj, ref_circ, partner, true, componentCircuits);
                            }
                        }
                        string currentText = comp.GetAttributeValue(FTConst.PotentialTarget);
                        if (currentText != partnerText)
                        {
                            textLinksChanged = anyChanged = true;
                            comp.SetAttribute(FTConst.PotentialTarget, partnerText, key);
                        }
                    }
                }
            }
            SharedResources.ReleaseTempFile("ross references", false);
            // Cross-reference objects come from the project's triconnector components in project
            // mode, or from ref_circ.GetCrossReferenceObjects() otherwise. They are grouped by
            // external_reference, and objects with an empty reference are left out.
            FTComponent[] crossRefComps = null;
            if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
                crossRefComps = prj._f4252_.GetTriconnectorComponents(worker != null);
            else
                crossRefComps = ref_circ.GetCrossReferenceObjects();
            if (crossRefComps != null && crossRefComps.Length > 0)
            {
                try
                {
                    Dictionary<string, FTCircuit.ComponentList<FTComponent>> crossRefGroups = new Dictionary<string, FTCircuit.ComponentList<FTComponent>>();
                    foreach (FTComponent comp in crossRefComps)
                    {
                        if (!string.IsNullOrEmpty(comp.external_reference))
                        {
                            if (!crossRefGroups.ContainsKey(comp.external_reference))
                                crossRefGroups.Add(comp.external_reference, new FTCircuit.ComponentList<FTComponent>(1, comps._fea7_));
                            FTCircuit.ComponentList<FTComponent> group = crossRefGroups[comp.external_reference];
                            group.Add(comp);
                        }
                    }
                    // For each local cross-reference object that has a label component, the label
                    // is cleared first, so it stays blank unless a partner is found. A dialog
                    // label clears its "Target" attribute after saving it; any other label gets
                    // one empty line and no display lines.
                    foreach (FTComponent comp in comps)
                    {
                        if (worker != null && worker.CancellationPending)
                            return null;
                        if (comp.is_cross_reference_object)
                        {
                            FTComponent labelComp = comp._f3834_();
                            string oldTarget = null;
                            string[] oldTexts = null;
                            if (labelComp != null)
                            {
                                oldTexts = labelComp.GraphProps.text_box.lines;
                                if (labelComp.GraphProps.text_box.IsDialogElement)
                                {
                                    oldTarget = labelComp.GetAttributeValue("Target");
                                    labelComp.SetAttribute("Target", "", "");
                                }
                                else
                                {
                                    labelComp.GraphProps.text_box.lines = new string[] { "" };
                                    labelComp.GraphProps.text_box.displayLines = null;
                                }
                                // The label is only refilled when the object has an
                                // external_reference and _f34ee_ is set, and when a group exists
                                // for that reference.
                                if (!string.IsNullOrEmpty(comp.external_reference) && comp._f34ee_)  // only connected reference objects
                                {
                                    if (crossRefGroups.ContainsKey(comp.external_reference))
                                    {
                                        FTCircuit.ComponentList<FTComponent> group =
                                            crossRefGroups[comp.external_reference];
                                        // With fewer than two members there is no partner and the
                                        // label stays cleared. A change is reported only when the
                                        // label's old first line was non-empty and its first
                                        // variable line does not end with DotRefLocation.
                                        if (group == null || group.Count < 2)
                                        {
                                            if (oldTexts != null && oldTexts.Length > 0 &&
                                                !string.IsNullOrEmpty(oldTexts[0]))
                                            {
                                                if (labelComp.GraphProps.text_box == null ||
                                                    labelComp.GraphProps.text_box.variableLines == null ||
                                                    labelComp.GraphProps.text_box.variableLines.Length < 1 ||
                                                    !labelComp.GraphProps.text_box.variableLines[0].EndsWith(
                                                        FTConst.DotRefLocation)
                                                    )
                                                {
                                                    textLinksChanged = anyChanged = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The partner is the first other member that yields a
                                            // source: its _f3833_() result, or the member itself
                                            // when it has a text box. The loop breaks after the
                                            // first usable source, so in larger groups only one
                                            // member feeds the label.
                                            foreach (FTComponent other in group)
                                            {
                                                if (other.ID != comp.ID)
                                                {
                                                    FTComponent source = other._f3833_();
                                                    if (source == null && other.GraphProps.text_box != null)
                                                        source = other;
                                                    if (source != null)
                                                    {
                                                        // A dialog label's Target is chosen by case. An
                                                        // attribute reference uses GetItemReferenceText. A
                                                        // plain non-cross-reference partner gives its first
                                                        // line. A dialog source gives "Reference", falling
                                                        // back to "Label" when that is empty. Any other
                                                        // source gives its first display line, or its first
                                                        // line when displayLines is null. A change is
                                                        // reported against the saved oldTarget.
                                                        if (labelComp.GraphProps.text_box.IsDialogElement)
                                                        {
                                                            string target;
                                                            if (comp._f38a9_) // attr reference
                                                            {
                                                                labelComp.SetAttribute("Target", target = GetItemReferenceText(
                                                                    prj, ref_circ, source, true, componentCircuits), "");
                                                            }
                                                            else if (source == other && !other.is_cross_reference_object)
                                                            {
                                                                labelComp.SetAttribute("Target",
                                                                    target = source.GraphProps.text_box.
                                                                        lines[0], "");
                                                            }
                                                            else if (source.GraphProps.text_box.IsDialogElement)
                                                            {
                                                                labelComp.SetAttribute("Target",
                                                                    target = source.GetAttributeValue(
                                                                        "Reference"), "");
                                                                if (string.IsNullOrEmpty(target))
                                                                {
                                                                    labelComp.SetAttribute("Target",
                                                                        target =
                                                                            source.GetAttributeValue(
                                                                                "Label"), "");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                target =
                                                                    source.GraphProps.text_box.
                                                                        lines[0];
                                                                if (source.GraphProps.text_box.
                                                                        displayLines != null)
                                                                    target =
                                                                        source.GraphProps.text_box
                                                                            .displayLines[0];
                                                                labelComp.SetAttribute("Target", target,
                                                                    "");
                                                            }
                                                            if (target != oldTarget)
                                                            {
                                                                textLinksChanged = anyChanged = true;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A non-dialog label gets a single line built by the
                                                            // same precedence, without the plain-partner and
                                                            // "Label" fallback cases: GetItemReferenceText, then
                                                            // the source's "Reference", then the source's first
                                                            // line.
                                                            if (comp._f38a9_) // attr reference
                                                            {
                                                                labelComp.GraphProps.text_box.lines =
                                                                    new string[]
                                                                    {
                                                                        GetItemReferenceText(prj, ref_circ, source,
                                                                            true, componentCircuits)
                                                                    };
                                                            }
                                                            else if (source.GraphProps.text_box.IsDialogElement)
                                                            {
                                                                labelComp.GraphProps.text_box.lines =
                                                                    new string[]
                                                                    {
                                                                        source.GetAttributeValue(
                                                                            "Reference")
                                                                    };
                                                            }
                                                            else
                                                            {
                                                                labelComp.GraphProps.text_box.lines =
                                                                    new string[]
                                                                    {
                                                                        source.GraphProps.text_box.
                                                                            lines[0]
                                                                    };
                                                            }
                                                        }
                                                        break;
                                                    }
                                                }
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
            SharedResources.ReleaseTempFile("connectors", false);
            // Collects the info connectors of all non-text components by ID, reusing
            // connectorBuffer across calls. Dictionary.Add throws on a repeated connector ID,
            // outside any try.
            System.Collections.Generic.List<FTConnector> connectorBuffer = new System.Collections.Generic.List<FTConnector>();
            Dictionary<long, FTConnector> connectors = new Dictionary<long, FTConnector>();
            foreach (FTComponent comp in comps)
            {
                if (comp.ObjType == FTObject.ObjectType.Text)
                    continue;
                foreach (FTConnector connector in comp.GetInfoConnectors(connectorBuffer))
                    connectors.Add(connector.ID, connector);
            }
            if (worker != null && worker.CancellationPending)
                return null;
            try
            {
                // Each connector is registered in objectIds under its own ID, so later lookups by
                // target_id, including those in the text pass, find local connectors as well.
                foreach (FTConnector connector in connectors.Values)
                {
                    FTComponent component = connector.component;
                    objectIds[connector.ID] = connector;
                    if (connector._f39a5_ != null)
                    {
                        // The target is re-resolved only when target_id is not positive, unknown,
                        // or not a connector. target_reference plus DotObjectID is looked up, and
                        // the first candidate component whose virtual connector is not this one is
                        // tried. _f3179_ decides whether the link is taken; either way the search
                        // stops at that candidate.
                        if (connector._f39a5_.target_id <= 0 || !objectIds.ContainsKey(connector._f39a5_.target_id) ||
                            !(objectIds[connector._f39a5_.target_id] is FTConnector))
                        {
                            if (!string.IsNullOrEmpty(connector._f39a5_.target_reference))
                            {
                                System.Collections.Generic.Dictionary<long, string> candidates =
                                    references.GetValue(connector._f39a5_.target_reference + FTConst.DotObjectID);
                                if (candidates != null && candidates.Count > 0)
                                {
                                    foreach (long candidateId in candidates.Keys)
                                    {
                                        if (objectIds.ContainsKey(candidateId) && objectIds[candidateId] is FTComponent)
                                        {
                                            FTComponent candidate = (FTComponent)objectIds[candidateId];
                                            FTConnector candidateConnector = candidate.FindVirtualConnector();
                                            if (candidateConnector != null && candidateConnector.ID != connector.ID)
                                            {
                                                if (candidateConnector != null && _f3179_(candidateConnector, connector))
                                                {
                                                    // A newly accepted link gives the owning component a
                                                    // fresh group ID from SharedResources.NextGroupId
                                                    // and stores both the partner connector ID and its
                                                    // component ID.
                                                    connector.component._f3388_ = SharedResources.NextGroupId;
                                                    connector._f39a5_.target_id = candidateConnector.ID;
                                                    connector._f39a5_._f3989_ = candidate.ID;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        {
                            // This block runs for every connector that has _f39a5_. The old
                            // designation and display text are saved, and the display is reset to
                            // null. A connector whose partner cannot be found therefore ends with
                            // a null display, which counts as a change if it had one before.
                            string oldDesignation = connector.designation;
                            string oldDisplay = connector._f39b0_;
                            connector._f39b0_ = null;
                            if (objectIds.ContainsKey(connector._f39a5_.target_id) &&
                                objectIds[connector._f39a5_.target_id] is FTConnector)
                            {
                                FTConnector partner = (FTConnector)objectIds[connector._f39a5_.target_id];
                                try
                                {
                                    FTCircuit partnerCircuit = ref_circ;
                                    // The partner name is its component designation alone when the
                                    // partner's _f3986_ is set, otherwise the component plus
                                    // connector designation, e.g. "K1" and "A1" give "K1.A1".
                                    string partnerName = partner.component.designation;
                                    if (partner._f39a5_ == null || !partner._f39a5_._f3986_)
                                        partnerName = partner.component.designation + "." + partner.designation;
                                    // In project mode _f2f34_ supplies partnerCircuit for the
                                    // target and the name is prefixed with its circuit. Outside a
                                    // project the bare name is stored, and partnerCircuit stays
                                    // ref_circ for the steps below.
                                    if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
                                    {
                                        FTObject partnerObject = prj._f2f34_(connector._f39a5_.target_id, out partnerCircuit);
                                        connector._f39a5_.target_reference =
                                            PrefixWithCircuitName(ref_circ, prj, partner.component, partnerCircuit, partnerName);
                                    }
                                    else
                                        connector._f39a5_.target_reference = partnerName;

                                    // For a _f3986_ partner whose component is a blueprint object,
                                    // the designation comes from _f341a_(false, ...). The display
                                    // is computed only if _f319f_ or _f3987_ is set: _f38f4_ is
                                    // used when cm_id is non-empty, _f341a_ with _f319f_
                                    // otherwise. When neither is set, the display equals the
                                    // designation. Any other partner just lends its connector
                                    // designation.
                                    if (partner._f39a5_ != null && partner._f39a5_._f3986_ &&
                                        partner.component._f340c_ != null && partner.component._f340c_.blueprint_object)
                                    {
                                        bool formatChanged;
                                        connector.designation = partner.component._f341a_(
                                            false, partnerCircuit, ref_circ, prj, out formatChanged);
                                        bool showFull = connector._f39a5_._f319f_ || connector._f39a5_._f3987_;
                                        if (showFull)
                                        {
                                            bool hasDesignation = partner.component._f340c_.blueprint_object &&
                                                           !string.IsNullOrEmpty(partner.component._f340c_.cm_id);
                                            if (hasDesignation)
                                            {
                                                connector._f39b0_ = partner.component._f38f4_(
                                                    connector._f39a5_._f3987_, partnerCircuit, ref_circ, prj,
                                                    out formatChanged);
                                            }
                                            else
                                            {
                                                connector._f39b0_ = partner.component._f341a_(
                                                    connector._f39a5_._f319f_, partnerCircuit, ref_circ, prj,
                                                    out formatChanged);
                                            }
                                        }
                                        else
                                            connector._f39b0_ = connector.designation;
                                    }
                                    else
                                        connector.designation = partner.designation;

                                    // A component with _f3878_ mirrors its partner's component. It
                                    // takes the designation, and its _f340c_ is cloned from the
                                    // partner while keeping its own _f1ca4_ and _f319f_. Each
                                    // inherited flag is cleared and filled from partnerCircuit:
                                    // circ_id from _f2e53_, loc_id from _f2e54_, in_id from
                                    // _f2e52_.
                                    if (connector.component._f3878_)
                                    {
                                        connector.component.designation = connector.designation;
                                        bool oldShowFull = connector.component._f340c_._f319f_;
                                        string oldValue = connector.component._f340c_._f1ca4_;
                                        connector.component._f340c_ = partner.component._f340c_.Clone();
                                        connector.component._f340c_._f1ca4_ = oldValue;
                                        if (connector.component._f340c_.inherited_circ)
                                        {
                                            connector.component._f340c_.inherited_circ = false;
                                            connector.component._f340c_.circ_id =
                                                partnerCircuit._f2e53_(prj);
                                        }
                                        if (connector.component._f340c_.inherited_loc)
                                        {
                                            connector.component._f340c_.inherited_loc = false;
                                            connector.component._f340c_.loc_id =
                                                partnerCircuit._f2e54_(prj);
                                        }
                                        if (connector.component._f340c_.inherited_in)
                                        {
                                            connector.component._f340c_.inherited_in = false;
                                            connector.component._f340c_.in_id =
                                                partnerCircuit._f2e52_(prj);
                                        }
                                        connector.component._f340c_._f319f_ = oldShowFull;
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // Compared against the values saved at the start of the block. Any
                            // difference marks a text-link change and gives the owning component a
                            // fresh group ID.
                            if (oldDesignation != connector.designation || oldDisplay != connector._f39b0_)
                            {
                                textLinksChanged = anyChanged = true;
                                component._f3388_ = SharedResources.NextGroupId;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Back-link pass over every circuit in prj._f4252_. When a connector's _f398a_ names a
            // local connector, that connector gets ConnectorData if missing and is pointed back at
            // the source when its own target is unset or unknown. A change is reported only when
            // target_id actually moved. This pass is not inside a try.
            if (prj != null && prj._f4252_ != null)
            {
                foreach (FTCircuit circuit in prj._f4252_)
                {
                    foreach (FTComponent comp in circuit.Components)
                    {
                        if (comp.ObjType == FTObject.ObjectType.Text)
                            continue;
                        if (worker != null && worker.CancellationPending)
                            return null;
                        foreach (FTConnector connector in comp.GetInfoConnectors(connectorBuffer))
                        {
                            if (connector._f39a5_ != null && connector._f39a5_._f398a_ > 0 &&
                                objectIds.ContainsKey(connector._f39a5_._f398a_))
                            {
                                if (objectIds[connector._f39a5_._f398a_] is FTConnector &&
                                    connectors.ContainsKey(connector._f39a5_._f398a_))
                                {
                                    FTConnector linked = connectors[connector._f39a5_._f398a_];
                                    if (linked._f39a5_ == null)
                                        linked._f39a5_ = new FTConnector.ConnectorData();
                                    long oldPartnerId = linked._f39a5_.target_id;
                                    if (linked._f39a5_.target_id < 1 ||
                                        !objectIds.ContainsKey(linked._f39a5_.target_id))
                                    {
                                        linked._f39a5_.target_id = connector.ID;
                                        linked._f39a5_._f3989_ = connector.component.ID;
                                    }
                                    if (linked._f39a5_.target_id != oldPartnerId)
                                    {
                                        textLinksChanged = anyChanged = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            SharedResources.ReleaseTempFile("parent object", false);
            // _f3026_ and then RefreshContactDesignations run after connector links are settled
            // and before text boxes are resolved. Both receive objectIds and references and may
            // set anyChanged.
            _f3026_(comps, ref_circ, prj, objectIds, references, ref anyChanged, worker);
            SharedResources.ReleaseTempFile("references", false);
            RefreshContactDesignations(comps, ref_circ, prj, objectIds, references, ref anyChanged, worker);
            SharedResources.ReleaseTempFile("static tables", false);
            // Maps a group ID (_f388b_.ID) to the Table of each table component whose text box is
            // of type _e189_ and has _f35ad_. A later table with the same group overwrites an
            // earlier one. Texts inside such a group are treated specially below.
            Dictionary<long, Table> tablesByGroup = new Dictionary<long, FTCircuit.Table>();
            foreach (FTComponent comp in comps)
            {
                try
                {
                    if (comp.ObjType == FTObject.ObjectType.Table && comp.GraphProps.text_box != null &&
                        comp.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType._e189_ &&
                        comp.GraphProps.text_box._f35ad_ != null)
                    {
                        if (comp._f388b_ != null)
                            tablesByGroup[comp._f388b_.ID] = comp.GraphProps.text_box._f35ad_;
                    }
                }
                catch
                {
                }
            }
            
            // Collects, per table, the old and new link of every text part inside that table's
            // group. It is applied once at the end and only under FluidDrawV6.
            Dictionary<Table, UpdatedAttributeLinkInfoCollection> tableLinks = new Dictionary<Table, UpdatedAttributeLinkInfoCollection>();
            
            // separator splits a variable line into several links and rejoins them after
            // rewriting. Cross-reference texts use '\0' instead, so their lines are handled as a
            // single part.
            char separator = ref_circ._f2e60_(prj);
            SharedResources.ReleaseTempFile("text references", false);
            foreach (FTComponent textComp in comps)
            {
                char textSeparator = separator;
                if (textComp.is_cross_reference_object)
                    textSeparator = '\0';

                try
                {
                    // Only dialog-element text boxes with variable lines are resolved here. Each
                    // one has its links rewritten to current names, its values precomputed, and
                    // its displayed lines rebuilt.
                    if (textComp.GraphProps.text_box != null && textComp.GraphProps.text_box.IsDialogElement &&
                        textComp.GraphProps.text_box.variableLines != null)
                    {
                        string[] values = null;
                        if (worker != null && worker.CancellationPending)
                            return null;

                        // A text under an _e161_ parent whose first line ends in
                        // ".~DimensionValueString" skips link rewriting entirely. values stays
                        // null for ResolveTextTokens.
                        if (textComp.parent_object != null &&
                            textComp.parent_object.ObjType == FTObject.ObjectType._e161_ &&
                            textComp.GraphProps.text_box.variableLines.Length > 0 &&
                            textComp.GraphProps.text_box.variableLines[0].EndsWith(".~DimensionValueString"))
                        {
                            values = null;
                        }
                        else
                        {
                            bool designationChanged = false;
                            // When a parent exists and attributeIds does not match the line count,
                            // it is rebuilt at the new length. Lines ending in DotObjectID get the
                            // parent's ID, other lines keep the old ID at the same index, and
                            // extra slots stay 0. Example: old [5], three lines, the second ending
                            // in DotObjectID, parent 9 → [5, 9, 0].
                            if (textComp.parent_object != null &&
                                (textComp.GraphProps.text_box.attributeIds == null ||
                                 textComp.GraphProps.text_box.attributeIds.Length != textComp.GraphProps.text_box.variableLines.Length
                                )
                            )
                            {
                                long[] refs = textComp.GraphProps.text_box.attributeIds;
                                textComp.GraphProps.text_box.attributeIds =
                                    new long[textComp.GraphProps.text_box.variableLines.Length];
                                for (int i = 0; i < textComp.GraphProps.text_box.attributeIds.Length; ++i)
                                {
                                    if (textComp.GraphProps.text_box.variableLines[i].EndsWith(FTConst.DotObjectID))
                                        textComp.GraphProps.text_box.attributeIds[i] = textComp.parent_object.ID;
                                    else if (refs != null && i < refs.Length)
                                        textComp.GraphProps.text_box.attributeIds[i] = refs[i];
                                }
                            }
                            // values is created only when attributeIds and variableLines have the
                            // same length. Entries left null here are the ones not precomputed by
                            // this method.
                            if (textComp.GraphProps.text_box.attributeIds != null &&
                                textComp.GraphProps.text_box.attributeIds.Length ==
                                textComp.GraphProps.text_box.variableLines.Length)
                            {
                                values = new string[textComp.GraphProps.text_box.attributeIds.Length];
                                if (textComp.GraphProps.text_box.attributeIdLists != null)
                                {
                                    // Index i walks attributeIdLists but also indexes
                                    // variableLines and attributeIds. An exception for one line is
                                    // caught, and that line is left unchanged.
                                    for (int i = 0;
                                        i < textComp.GraphProps.text_box.attributeIdLists.Length;
                                        ++i)
                                    {
                                        try
                                        {
                                            StringBuilder builder = new StringBuilder();
                                            int partIndex = 0;
                                            string oldText = textComp.GraphProps.text_box.variableLines[i],
                                                newText = oldText;
                                            // The loop below uses part[0] as the text before a
                                            // link, part[1] as the link and part[2] as the text
                                            // after it.
                                            string[][] parts =
                                                FTComponent.ComponentGraphics.FTTextBox.SplitOnCharQuoted(
                                                    oldText, textSeparator);
                                            // A line is rewritten only when its ID list has
                                            // exactly one entry per part. Otherwise newText stays
                                            // equal to oldText and the line is kept.
                                            if (textComp.GraphProps.text_box.attributeIdLists[i] != null &&
                                                parts.Length == textComp.GraphProps.text_box.attributeIdLists[i].Length)
                                            {
                                                try
                                                {
                                                    // For a single-part line, the part's ID is synced
                                                    // with the line's entry in attributeIds before
                                                    // resolving.
                                                    if (textComp.GraphProps.text_box.attributeIdLists[i].Length == 1)
                                                    {
                                                        textComp.GraphProps.text_box.attributeIdLists[i][0] =
                                                            textComp.GraphProps.text_box.attributeIds[i];
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                // Each part is rebuilt as leading text, new link and
                                                // trailing text, in order. partIndex picks the
                                                // matching ID from the line's ID list.
                                                foreach (string[] part in parts)
                                                {
                                                    string link = part[1];
                                                    builder.Append(part[0]);
                                                    long targetId = textComp.
                                                        GraphProps.text_box.attributeIdLists[i][partIndex++];
                                                    // The Hashtable indexer gives null for an unknown
                                                    // ID. The link is then kept as written and values[i]
                                                    // is not set by this part.
                                                    object target = objectIds[targetId];
                                                    string newLink = link;
                                                    if (target != null)
                                                    {
                                                        string[] linkParts = link.Split('.');
                                                        int linkPartCount = linkParts.Length;
                                                        if (target is FTComponent)
                                                        {
                                                            // For a component target, the new link is its
                                                            // current designation plus the last segment of the
                                                            // old link, prefixed with its circuit. For example,
                                                            // "K1.Coil" whose target is now designated "K2"
                                                            // becomes "K2.Coil", possibly circuit-prefixed.
                                                            FTCircuit targetCircuit = (FTCircuit)objectIds[-targetId];
                                                            FTComponent targetComp = (FTComponent)target;
                                                            string attributeName = linkParts[linkPartCount - 1];
                                                            string fullName = targetComp.designation + "." + attributeName;
                                                            newLink = PrefixWithCircuitName(ref_circ, prj, targetComp, targetCircuit,
                                                                fullName);
                                                            // A RefLocation link displays a formatted location.
                                                            // values[i] starts as "" and is filled only when
                                                            // _f2f1_ splits on a tab into exactly two parts, and
                                                            // only outside unconnected cross-reference groups.
                                                            // For circuit terminals, the potential designation
                                                            // replaces the designation and _f352b_ supplies
                                                            // from/to. The short form applies only within
                                                            // ref_circ and when referenceOption is set.
                                                            if (attributeName == FTConst.RefLocation)
                                                            {
                                                                FTComponent groupRoot = textComp.GetGroupRoot();
                                                                string potentialFrom = null;
                                                                string potentialTo = null;
                                                                values[i] = "";
                                                                if (targetComp._f2f1_ != null)
                                                                {
                                                                    string[] position =
                                                                        targetComp._f2f1_.Split("\t".ToCharArray());
                                                                    if (position.Length == 2)
                                                                    {
                                                                        if (textComp.GroupParent == null ||
                                                                            !groupRoot.is_cross_reference_object ||
                                                                            groupRoot._f34ee_)
                                                                        {
                                                                            string refName =
                                                                                targetComp.designation;
                                                                            if (targetComp.is_circuit_terminal)
                                                                            {
                                                                                refName = targetComp.GetAttributeValue(
                                                                                    FTConst.PotentialDesignation);
                                                                                targetComp._f352b_(out potentialFrom,
                                                                                    out potentialTo);
                                                                            }
                                                                            bool shortForm = false;
                                                                            if (targetCircuit == ref_circ)
                                                                            {
                                                                                if (referenceOption)
                                                                                    shortForm = referenceOption;
                                                                            }
                                                                            values[i] = ExpandDescriptionPattern(referenceFormat, shortForm, refName,
                                                                                targetCircuit.description, targetCircuit.
                                                                                    circuit_number,
                                                                                position[0], position[1], potentialFrom,
                                                                                potentialTo);
                                                                            // When _f31a5_ returns true, the current link and
                                                                            // trailing text are appended and the part loop ends.
                                                                            // Any remaining parts of this line are dropped from
                                                                            // the rebuilt text.
                                                                            if (_f31a5_(textComp, ref values,
                                                                                values[i]))
                                                                            {
                                                                                builder.Append(newLink);
                                                                                builder.Append(part[2]);
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else if (attributeName == FTConst.RefDescription)
                                                            {
                                                                // A RefDescription link shows the target's DKI
                                                                // description translated with circuitSettings. It is
                                                                // empty when the description is null or the text
                                                                // sits in an unconnected cross-reference group.
                                                                FTComponent groupRoot = textComp.GetGroupRoot();
                                                                values[i] = "";
                                                                if (targetComp.DKI.description != null)
                                                                {
                                                                    if (textComp.GroupParent == null ||
                                                                        !groupRoot.is_cross_reference_object ||
                                                                        groupRoot._f34ee_)
                                                                    {
                                                                        values[i] =
                                                                            targetComp.DKI._f3912_(circuitSettings);
                                                                    }
                                                                }
                                                            }
                                                            else if (targetComp._f340c_.blueprint_object)
                                                            {
                                                                // For a blueprint target, showFull is decided by
                                                                // rules applied in order, where later ones win. It
                                                                // starts from the text's _f319f_; the target's own
                                                                // flag applies when the text's parent is the target;
                                                                // inside a table group it is false; and for _f35b6_
                                                                // texts on a virtual-object circuit it is the
                                                                // target's flag.
                                                                bool showFull =
                                                                    (textComp._f340c_ != null
                                                                        ? textComp._f340c_._f319f_
                                                                        : false);
                                                                try
                                                                {
                                                                    if (textComp.parent_object != null &&
                                                                        textComp.parent_object.ID == targetComp.ID)
                                                                    {
                                                                        showFull = targetComp._f340c_._f319f_;
                                                                    }
                                                                    if (textComp.GroupParent != null && tablesByGroup.ContainsKey(textComp.GroupParent.ID))
                                                                        showFull = false;
                                                                    if (textComp._f35b6_ && targetCircuit.IsVirtualObjects)
                                                                        showFull = targetComp._f340c_._f319f_;
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                values[i] = targetComp._f341a_(showFull, targetCircuit,
                                                                    ref_circ, prj, out designationChanged);
                                                            }
                                                            else
                                                            {
                                                                // Any other component shows its plain designation.
                                                                // If GraphProps._f3ff_ is set and a "number"
                                                                // parameter exists, "-" and that number are
                                                                // appended, so "S1" with number 4 shows "S1-4".
                                                                DesignationFormat
                                                                    targetFormat =
                                                                        targetCircuit.FindDesignationFormat(prj);
                                                                values[i] = targetComp.designation;
                                                                if (targetComp.GraphProps._f3ff_)
                                                                {
                                                                    try
                                                                    {
                                                                        if (targetComp._f3406_ != null &&
                                                                            targetComp._f3406_.Parameter != null)
                                                                        {
                                                                            string number =
                                                                                targetComp._f3406_.GetStringValue("number");
                                                                            if (!string.IsNullOrEmpty(number))
                                                                                values[i] += "-" + number;
                                                                        }
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (target is FTComponent.ComponentAttribute)
                                                        {
                                                            // For an attribute target, the owner is read from
                                                            // objectIds[-targetId] and the attribute's id, or
                                                            // its name when id is null, identifies it. values[i]
                                                            // starts as the attribute value. PotentialTarget
                                                            // attributes can end the part loop early through
                                                            // _f31a5_, as in the RefLocation case.
                                                            object owner = objectIds[-targetId];
                                                            FTComponent.ComponentAttribute attribute =
                                                                (FTComponent.ComponentAttribute)target;
                                                            string attributeId = attribute.id != null
                                                                ? attribute.id
                                                                : attribute.name;
                                                            values[i] = attribute.value;
                                                            if (attributeId == FTConst.PotentialTarget)
                                                            {
                                                                if (_f31a5_(textComp, ref values, attribute.value))
                                                                {
                                                                    builder.Append(newLink);
                                                                    builder.Append(part[2]);
                                                                    break;
                                                                }
                                                            }

                                                            if (owner is FTComponent)
                                                            {
                                                                FTComponent ownerComp =
                                                                    (FTComponent)owner;
                                                                try
                                                                {
                                                                    // A link starting with "." that names one of the
                                                                    // text's own attributes is rebound to that
                                                                    // attribute. attributeIds[i] is repointed unless
                                                                    // entry 0 already holds it, and the text itself
                                                                    // becomes the owner used for the new link.
                                                                    if (textComp.ID != ownerComp.ID &&
                                                                        link.StartsWith("."))
                                                                    {
                                                                        string localName = link.Substring(1);
                                                                        foreach (
                                                                            FTComponent.ComponentAttribute
                                                                                ownAttribute in textComp._f344f_)
                                                                        {
                                                                            if ((ownAttribute.id != null &&
                                                                                 ownAttribute.id == localName) ||
                                                                                ownAttribute.name == localName)
                                                                            {
                                                                                if (textComp.GraphProps.text_box.
                                                                                        attributeIds == null ||
                                                                                    textComp.GraphProps.text_box.
                                                                                        attributeIds.Length < 1 ||
                                                                                    !(textComp.GraphProps.text_box
                                                                                        .attributeIds[0] == ownAttribute.ID
                                                                                        )
                                                                                )
                                                                                {
                                                                                    textComp.GraphProps.text_box.
                                                                                        attributeIds[i] = ownAttribute.ID;
                                                                                }
                                                                                ownerComp = textComp;
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                // For owners outside cross-reference groups, the
                                                                // link becomes owner designation, a dot, and the
                                                                // attribute id, prefixed with the owner's circuit.
                                                                // In cross-reference owners, ids ending in
                                                                // "Reference" or "Target" become bare ids, and
                                                                // others keep the old link.
                                                                if (!ownerComp.is_cross_reference_object &&
                                                                    !ownerComp.GetGroupRoot().is_cross_reference_object)
                                                                {
                                                                    FTCircuit ownerCircuit = (FTCircuit)objectIds[
                                                                        -ownerComp.ID];
                                                                    string fullName = ownerComp.designation + "." +
                                                                                     attributeId;
                                                                    newLink = PrefixWithCircuitName(ref_circ, prj, ownerComp,
                                                                        ownerCircuit, fullName);
                                                                }
                                                                else if (attributeId.EndsWith("Reference") ||
                                                                         attributeId.EndsWith("Target"))
                                                                {
                                                                    newLink = attributeId;
                                                                }
                                                            }
                                                            else if (owner is FTLine)
                                                            {
                                                                // A line-owned attribute is named by the line
                                                                // designation plus the attribute id and prefixed
                                                                // with the circuit of the line's connector
                                                                // component.
                                                                FTLine ownerLine = (FTLine)owner;
                                                                FTComponent lineComp = ownerLine.connector.component;
                                                                FTCircuit lineCircuit =
                                                                    (FTCircuit)objectIds[-lineComp.ID];
                                                                string fullName = ownerLine.designation + "." +
                                                                                 attributeId;
                                                                newLink = PrefixWithCircuitName(ref_circ, prj, lineComp, lineCircuit,
                                                                    fullName);
                                                            }
                                                            else if (owner is FTCircuit)
                                                            {
                                                                // A circuit-owned attribute is written bare when the
                                                                // owner is ref_circ. Otherwise it is prefixed with
                                                                // that circuit's dotted path, and an empty path
                                                                // keeps the old link.
                                                                FTCircuit ownerCircuit = (FTCircuit)owner;
                                                                if (ownerCircuit == ref_circ)
                                                                {
                                                                    newLink = attributeId;
                                                                }
                                                                else
                                                                {
                                                                    string path = prj._f4252_.GetDottedPath(ownerCircuit);
                                                                    if (!string.IsNullOrEmpty(path))
                                                                    {
                                                                        newLink = path + "." + attributeId;
                                                                    }
                                                                }
                                                            }
                                                            else if (owner is
                                                                     FTTreeNode)
                                                            {
                                                                // A tree-node-owned attribute is prefixed with the
                                                                // node's dotted path. An empty path keeps the old
                                                                // link.
                                                                FTTreeNode ownerNode = (FTTreeNode)owner;
                                                                string path =
                                                                    prj._f4252_.GetDottedPath(ownerNode);
                                                                if (!string.IsNullOrEmpty(path))
                                                                {
                                                                    newLink = path + "." + attributeId;
                                                                }
                                                            }
                                                        }
                                                        else if (target is FTConnector)
                                                        {
                                                            // A connector target's link becomes component,
                                                            // connector and attribute, e.g. "K1.A1.Label",
                                                            // prefixed with its circuit. The shown value is the
                                                            // connector's display text, except for parentless
                                                            // texts whose connector has a _f3986_ partner on a
                                                            // blueprint component, where _f341a_ gives it.
                                                            FTCircuit connectorCircuit =
                                                                (FTCircuit)objectIds[-targetId];
                                                            FTConnector targetConnector =
                                                                (FTConnector)target;
                                                            FTComponent connectorComp =
                                                                targetConnector.component;
                                                            if (connectorComp != null)
                                                            {
                                                                string attributeName = linkParts[linkPartCount - 1];
                                                                string fullName = connectorComp.designation + "." +
                                                                                 targetConnector.designation + "." +
                                                                                 attributeName;
                                                                newLink = PrefixWithCircuitName(ref_circ, prj, connectorComp, connectorCircuit,
                                                                    fullName);
                                                                bool resolved = false;
                                                                try
                                                                {
                                                                    if (textComp.parent_object == null &&
                                                                        targetConnector._f39a5_ != null &&
                                                                        targetConnector._f39a5_.target_id > 0 &&
                                                                        objectIds.ContainsKey(
                                                                            targetConnector._f39a5_.target_id))
                                                                    {
                                                                        FTObject partnerObject =
                                                                            (FTObject)
                                                                            objectIds[targetConnector._f39a5_.target_id];
                                                                        if (partnerObject is FTConnector)
                                                                        {
                                                                            FTConnector partner =
                                                                                (FTConnector)partnerObject;
                                                                            if (partner._f39a5_ != null &&
                                                                                partner._f39a5_._f3986_)
                                                                            {
                                                                                FTComponent partnerComp =
                                                                                    partner.component;
                                                                                FTCircuit partnerCircuit =
                                                                                    (FTCircuit)objectIds[
                                                                                        -partner.ID];
                                                                                if (partnerComp._f340c_.blueprint_object)
                                                                                {
                                                                                    bool showFull =
                                                                                        (textComp._f340c_ != null
                                                                                            ? textComp._f340c_
                                                                                                ._f319f_
                                                                                            : false);
                                                                                    values[i] = partnerComp._f341a_(
                                                                                        showFull, partnerCircuit, ref_circ,
                                                                                        prj, out designationChanged);
                                                                                    resolved = true;
                                                                                }
                                                                                else
                                                                                {
                                                                                    DesignationFormat partnerFormat =
                                                                                        partnerCircuit.FindDesignationFormat(prj);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                    resolved = false;
                                                                }
                                                                // resolved is set only in the blueprint case and
                                                                // reset by the catch. Every other path falls back to
                                                                // the connector's _f39b0_ display text.
                                                                if (!resolved)
                                                                    values[i] = targetConnector._f39b0_;
                                                            }
                                                        }
                                                        else if (target is FTLine)
                                                        {
                                                            // A line target only gets its link renamed, from the
                                                            // line designation plus the last link segment.
                                                            // values[i] is left as it was.
                                                            FTCircuit lineCircuit =
                                                                (FTCircuit)objectIds[-targetId];
                                                            FTLine targetLine = (FTLine)target;
                                                            FTConnector lineConnector = targetLine.connector;
                                                            if (lineConnector != null)
                                                            {
                                                                FTComponent lineComp =
                                                                    lineConnector.component;
                                                                if (lineComp != null)
                                                                {
                                                                    string attributeName = linkParts[linkPartCount - 1];
                                                                    string fullName = targetLine.designation + "." +
                                                                                     attributeName;
                                                                    newLink = PrefixWithCircuitName(ref_circ, prj, lineComp, lineCircuit,
                                                                        fullName);
                                                                }
                                                            }
                                                        }
                                                        else if (target is FTCircuit)
                                                        {
                                                            // With RightToLeft, group a captures the text after
                                                            // the last dot. For ref_circ only that remains, so
                                                            // "Sub.Page.Title" becomes "Title". For other
                                                            // circuits, the dotted path and that tail are
                                                            // joined. A dotless link gets the path prepended,
                                                            // and in the ref_circ case a dotless link does not
                                                            // match and is kept as is.
                                                            FTCircuit selectedCircuit = (FTCircuit)target;
                                                            if (selectedCircuit == ref_circ)
                                                            {
                                                                newLink =
                                                                    Regex.Replace(link, @"^(.*?)\.(?<a>.*?)$",
                                                                        "${a}",
                                                                        RegexOptions.RightToLeft);
                                                            }
                                                            else
                                                            {
                                                                if (link.Contains("."))
                                                                {
                                                                    newLink = Regex.Replace(link,
                                                                        @"^(.*?)\.(?<a>.*?)$",
                                                                        prj._f4252_.GetDottedPath(selectedCircuit) + ".${a}",
                                                                        RegexOptions.RightToLeft);
                                                                }
                                                                else
                                                                {
                                                                    newLink =
                                                                        prj._f4252_.GetDottedPath(selectedCircuit) + "." +
                                                                        link;
                                                                }
                                                            }
                                                        }
                                                        else if (target is
                                                                 FTTreeNode)
                                                        {
                                                            // Here group a includes the last dot, so a link
                                                            // "Old.Path.Title" becomes the node's dotted path
                                                            // followed by ".Title".
                                                            FTTreeNode targetNode = (FTTreeNode)target;
                                                            if (targetNode != null)
                                                            {
                                                                newLink = Regex.Replace(link,
                                                                    @"^(.*?)(?<a>\..*?)$",
                                                                    prj._f4252_.GetDottedPath(targetNode) + "${a}",
                                                                    RegexOptions.RightToLeft);
                                                            }
                                                        }
                                                    }
                                                    // partIndex was already advanced, so the separator
                                                    // is added only when more parts follow, never after
                                                    // the last part.
                                                    builder.Append(newLink);
                                                    builder.Append(part[2]);
                                                    if (partIndex < parts.Length)
                                                        builder.Append(textSeparator);
                                                    try
                                                    {
                                                        // Inside a table group under FluidDrawV6, the old
                                                        // link, new link and target ID are recorded for the
                                                        // table. This happens when the link changed, or for
                                                        // every part when the table's _f2db8_ is set.
                                                        if (textComp.GroupParent != null && tablesByGroup.ContainsKey(textComp.GroupParent.ID))
                                                        {
                                                            if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6))
                                                            {
                                                                Table table = tablesByGroup[textComp.GroupParent.ID];
                                                                if (link != newLink || table._f2db8_)
                                                                {
                                                                    UpdatedAttributeLinkInfo linkInfo = new UpdatedAttributeLinkInfo(link, newLink, targetId);
                                                                    if (!tableLinks.ContainsKey(table))
                                                                        tableLinks[table] = new UpdatedAttributeLinkInfoCollection();
                                                                    UpdatedAttributeLinkInfoCollection tableLinkList = tableLinks[table];
                                                                    tableLinkList.Add(linkInfo);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                newText = builder.ToString();
                                            }

                                            // The variable line is written back only when the
                                            // rebuilt text differs. That marks both
                                            // textLinksChanged and anyChanged.
                                            if (oldText != newText)
                                            {
                                                textComp.GraphProps.text_box.variableLines[i] = newText;
                                                textLinksChanged = anyChanged = true;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }

                            // ResolveTextTokens gets the precomputed values and may replace the
                            // attributeIds and attributeIdLists arrays through ref. The returned
                            // arrays are stored back on the text box.
                            long[] refIds = textComp.GraphProps.text_box.attributeIds;
                            long[][] partRefIds = textComp.GraphProps.text_box.attributeIdLists;
                            string[] texts =
                                ResolveTextTokens(pathPrefix, references, textComp, textComp.GraphProps.text_box.variableLines,
                                    values, designationFormat, designationPart1, designationPart2, designationPart3, ref_circ.circuit_number, prj,
                                    ref_circ.ID, textSeparator, ref refIds, ref partRefIds);
                            textComp.GraphProps.text_box.attributeIds = refIds;
                            textComp.GraphProps.text_box.attributeIdLists = partRefIds;

                            if (texts != null && texts.Length > 0)
                            {
                                // A text box with _f2276_ gets its own translation table;
                                // otherwise circuitSettings is used. Lines whose variable line
                                // ends in DotObjectID are not passed through _f2e62_.
                                SharedResources.TranslationTable textSettings = circuitSettings;
                                if (textComp.GraphProps.text_box._f2276_ != null)
                                    textSettings = SharedResources.GetTranslationTable(textComp, ref_circ, prj);

                                if (textSettings != null)
                                {
                                    try
                                    {
                                        for (int i = 0; i < texts.Length; ++i)
                                        {
                                            if (textComp.GraphProps.text_box.variableLines[i] != null &&
                                                !textComp.GraphProps.text_box.variableLines[i].EndsWith(FTConst.DotObjectID))
                                            {
                                                texts[i] = _f2e62_(textSettings, texts[i], textSeparator);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }

                            if (texts != null)
                            {
                                // When current lines exist and texts is not shorter, each text
                                // goes through _f2e66_. A RefLocation line whose result contains a
                                // tab keeps its previously displayed line instead, and the text is
                                // marked changed.
                                if (textComp.GraphProps.text_box.lines != null &&
                                    !(texts.Length < textComp.GraphProps.text_box.lines.Length))
                                {
                                    for (int i = 0; i < texts.Length; ++i)
                                    {
                                        if (texts[i] != null)
                                        {
                                            texts[i] = _f2e66_(texts[i], textSeparator);
                                            if (i < textComp.GraphProps.text_box.lines.Length &&
                                                texts[i].Contains("\t") &&
                                                textComp.GraphProps.text_box.lines[i] != null &&
                                                textComp.GraphProps.text_box.variableLines[i].Contains(FTConst
                                                    .DotRefLocation))
                                            {
                                                texts[i] = textComp.GraphProps.text_box.lines[i];
                                                anyChanged = textComp.changed = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < texts.Length; ++i)
                                    {
                                        if (texts[i] != null)
                                            texts[i] = _f2e66_(texts[i], textSeparator);
                                    }
                                }

                                // The comparison runs only while anyChanged is still false for the
                                // whole pass. A missing or differently sized line array marks the
                                // text changed. A differing line sets only anyChanged and leaves
                                // textComp.changed as it was.
                                if (!anyChanged)
                                {
                                    if (textComp.GraphProps.text_box.lines == null ||
                                        texts.Length != textComp.GraphProps.text_box.lines.Length)
                                    {
                                        anyChanged = textComp.changed = true;
                                    }
                                    else
                                    {
                                        for (int i = 0; i < texts.Length; ++i)
                                        {
                                            if (texts[i] !=
                                                textComp.GraphProps.text_box.lines[i])
                                            {
                                                anyChanged = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                // The resolved lines replace the displayed ones whether or not a
                                // difference was detected above.
                                textComp.GraphProps.text_box.lines = texts;
                            }
                            else
                            {
                                // When no texts could be resolved, a text on layer 0 is hidden,
                                // with null lines and no frame. On other layers each variable line
                                // is shown as a placeholder, e.g. "<K1.Label>". A cross-reference
                                // text instead shows "/?.?" for a RefLocation line and "<?>"
                                // otherwise.
                                if (textComp.GraphProps.layer == 0)
                                {
                                    textComp.GraphProps.text_box.lines = null;
                                    textComp.GraphProps.text_box.FrameStyle =
                                        FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                                }
                                else
                                {
                                    int i, count = textComp.GraphProps.text_box.variableLines.Length;
                                    texts = new string[count];
                                    for (i = 0; i < count; ++i)
                                    {
                                        texts[i] = "<" + textComp.GraphProps.text_box.variableLines[i] +
                                                     ">";
                                    }
                                    textComp.GraphProps.text_box.lines = texts;
                                    if (textComp.is_cross_reference_object)
                                    {
                                        if (textComp.GraphProps.text_box.variableLines[0].Contains(
                                            FTConst.DotRefLocation))
                                        {
                                            textComp.GraphProps.text_box.lines = new string[]
                                            {
                                                "/?.?"
                                            };
                                        }
                                        else
                                        {
                                            textComp.GraphProps.text_box.lines = new string[]
                                            {
                                                "<?>"
                                            };
                                        }
                                    }
                                }
                            }
                        }

                        // Text bounds are recomputed when _f359d_ is set, except for texts whose
                        // group parent is a cross-reference object.
                        if (textComp.GroupParent == null || !textComp.GroupParent.is_cross_reference_object)
                        {
                            if (textComp.GraphProps.text_box._f359d_)
                                textComp.GraphProps.GetTextBounds();
                        }
                    }
                }
                catch
                {
                }
            }

            try
            {
                // Under FluidDrawV6, the link changes collected per table are applied using the
                // circuit separator. _f2db8_ is cleared on every table that had entries, even when
                // its table field is null.
                if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6))
                {
                    foreach (Table table in tableLinks.Keys)
                    {
                        if (table.table != null)
                            table.table.UpdateAttributeLinks(tableLinks[table], separator);
                        table._f2db8_ = false;
                    }
                }
            }
            catch
            {
            }

            // The list passed in is returned, with its components updated in place. null is
            // returned only on cancellation.
            return comps;
		}
	}
}
