/*
 * Keeps the links between a project's circuits, components, connectors and wires up to date, and
 * expands description patterns into display text. The objects table maps an ID to its object, and
 * the negated ID to the circuit that holds it. The references table maps reference strings to sets
 * of object IDs. GetConnectorReference builds strings that FindReferencedConnector can later take
 * apart to find a connector again. Work on components, wires and circuits stops early when the
 * BackgroundWorker asks for cancellation. Each public method catches its own exceptions and
 * returns whatever result it had reached.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Refreshes the clones in comps from newer data. A linked internal connector is refreshed
        /// from the plug component stored under its master_device_id ID. Any other component is refreshed
        /// from the newest power connector whose master_device_id points back to it. Returns the same
        /// collection, and sets changed only when an update reports a change.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> AddRelatedOutgoingInterconnectComponents(FTCircuit.ComponentList<FTComponent> comps,
            FTCircuit ref_circ,
            FTProject prj,
            Hashtable objects,
            ref bool changed,
            System.ComponentModel.BackgroundWorker worker)
        {
            // Circuits to scan: every circuit of the project when one is given, otherwise just
            // ref_circ.
            var _ul_circs = new List<FTCircuit>();
            // Keyed by master_device_id. Each value comes from Clone, and later data is merged
            // into that stored object, never into the component it was taken from.
            var _ul_pwrcons = new Dictionary<long, FTComponent>();
            // The lock is held only while gathering. The merge into comps further down runs after
            // it has been released.
            lock (FTProject.SyncRoot)
            {
                try
                {
                    bool hasProject = prj != null;
                    if (hasProject)
                    {
                        // prj._f4252_ is enumerated as circuits. Every one of them is scanned, not
                        // only ref_circ.
                        foreach (FTCircuit c in prj._f4252_)
                        {
                            _ul_circs.Add(c);
                        }
                    }
                    else
                    {
                        _ul_circs.Add(ref_circ);
                    }

                    foreach (FTCircuit c in _ul_circs)
                    {
                        foreach (FTComponent comp in c.Components)
                        {
                            // On cancellation comps is returned without any merge. Returning from
                            // inside the lock statement still releases FTProject.SyncRoot.
                            bool cancelled = worker != null && worker.CancellationPending;
                            if (cancelled)
                            {
                                return comps;
                            }

                            // objects maps negative IDs to the owning circuit, so -master_device_id leads to
                            // the circuit of the component that comp points to. Only components
                            // whose target lies in ref_circ are gathered. A zero or negative
                            // master_device_id is skipped.
                            bool belongsToCircuit = comp.master_device_id > 0 && objects.ContainsKey(-comp.master_device_id) && objects[-comp.master_device_id] == ref_circ;
                            if (belongsToCircuit)
                            {
                                // The first component seen for a given master_device_id is stored
                                // as a clone. Any later one only merges into that clone.
                                bool isNew = !_ul_pwrcons.ContainsKey(comp.master_device_id);
                                if (isNew)
                                {
                                    _ul_pwrcons[comp.master_device_id] = comp.Clone(true, true, true);
                                }
                                else
                                {
                                    // Example: a clone stored with _f3388_ 5 meets a component
                                    // with _f3388_ 8 for the same master_device_id, so the clone
                                    // is updated from it. A later component with _f3388_ 8 or less
                                    // is ignored.
                                    bool isNewer = _ul_pwrcons[comp.master_device_id]._f3388_ < comp._f3388_;
                                    if (isNewer)
                                    {
                                        _ul_pwrcons[comp.master_device_id]._f34e9_(comp, true);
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

            // Any exception while gathering ends the scan silently. The merge below still runs
            // with the entries gathered up to that point.
            try
            {
                foreach (FTComponent comp in comps)
                {
                    // _f3529_ marks an internal connector here. Only those with a positive
                    // master_device_id take the plug branch. Every other component is matched by
                    // its own ID.
                    bool isLinkedInternal = comp._f3529_ && comp.master_device_id > 0;
                    if (isLinkedInternal)
                    {
                        // The positive key gives the object itself, not its circuit. Anything
                        // other than an FTComponent under that key is skipped.
                        bool hasPlugComponent = objects.ContainsKey(comp.master_device_id) && objects[comp.master_device_id] is FTComponent;
                        if (hasPlugComponent)
                        {
                            var _ul_plug_con = (FTComponent)objects[comp.master_device_id];
                            // Strictly greater. With equal _f3388_ values nothing is merged.
                            bool plugIsNewer = _ul_plug_con._f3388_ > comp._f3388_;
                            if (plugIsNewer)
                            {
                                // comp.changed and the caller's changed flag are raised only when
                                // _f34e9_ returns true. A merge that reports no difference leaves
                                // both as they were.
                                bool updated = comp._f34e9_(_ul_plug_con, true);
                                if (updated)
                                {
                                    comp.changed = true;
                                    changed = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Example: a component with ID 42 gets data from the clone stored under
                        // master_device_id 42, but only when its own _f3388_ is lower than the
                        // clone's.
                        bool powerIsNewer = _ul_pwrcons.ContainsKey(comp.ID) && comp._f3388_ < _ul_pwrcons[comp.ID]._f3388_;
                        if (powerIsNewer)
                        {
                            bool updated = comp._f34e9_(_ul_pwrcons[comp.ID], true);
                            if (updated)
                            {
                                comp.changed = true;
                                changed = true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // The returned collection is always the comps argument itself.
            return comps;
        }

        /// <summary>
        /// For each wire line, works out which connectors its two ends lead to. It stores their
        /// IDs, the chosen target, a reference string, and the derived page values on the wire's
        /// end data. The first connector of a line fills SecondEnd and the second fills FirstEnd, or
        /// the other way round when the wire is reversed. Returns comps unchanged, and sets changed
        /// when a stored connector ID differs.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> AddMissingReferences(FTCircuit.ComponentList<FTComponent> comps,
            FTCircuit circ,
            FTProject prj,
            Hashtable objects,
            FTObject.IdTextDictionary references,
            FTLine[] wire_lines,
            PageDivisionData divider,
            FTComponent[] pot_tri_cons,
            ref bool changed,
            System.ComponentModel.BackgroundWorker worker)
        {
            {
                try
                {
                    // Scratch cache for FindConnectedConnectors, sized by the component count.
                    Dictionary<long, List<FTConnector>> _ul_adj_cache = new Dictionary<long, List<FTConnector>>(comps.Count);

                    // Any exception inside this loop ends the processing of all remaining lines.
                    // Lines already handled keep their updates.
                    foreach (FTLine l in wire_lines)
                    {
                        bool cancelled = worker != null && worker.CancellationPending;
                        if (cancelled)
                        {
                            return comps;
                        }

                        // Cleared for every wire line, so connector results found for one line are
                        // never reused for the next.
                        _ul_adj_cache.Clear();

                        // The two ends of the line are its own connector and that connector's
                        // connection, in that order. The order decides which end record each one
                        // writes.
                        var _ul_startEndCons = new List<FTConnector>(2);
                        FTConnector _ul_startCon = l.connector;
                        _ul_startEndCons.Add(_ul_startCon);
                        _ul_startEndCons.Add(_ul_startCon.connection);

                        // side 0 writes SecondEnd and side 1 writes FirstEnd. A reversed wire starts
                        // at -1, which swaps the mapping: the start connector then writes FirstEnd
                        // and its partner, at side 0, writes SecondEnd.
                        int side = 0;
                        // side is fixed here, before the loop. A _f342a_ call made further down
                        // for this line does not change the mapping for the current pass.
                        bool reversed = l.Wire._f2858_;
                        if (reversed)
                        {
                            side = -1;
                        }

                        foreach (FTConnector con in _ul_startEndCons)
                        {
                            // Only connectors on components of type _e159_ go through the
                            // connection search. Any other connector is its own single candidate.
                            bool isDirect = !(con.component.ObjType == FTObject.ObjectType._e159_);
                            List<FTConnector> pot_adj;

                            if (isDirect)
                            {
                                pot_adj = new List<FTConnector>(1);
                                pot_adj.Add(con);
                            }
                            else
                            {
                                // Both dictionaries are built fresh for every searched connector
                                // and handed to FindConnectedConnectors.
                                var _ul_handled_props = new Dictionary<string, bool>();
                                var _ul_req_tri_ops = new Dictionary<string, List<FTComponent>>();

                                // When the caller passes null, the list comes from circ._f1973_ on
                                // first need. Because the parameter itself is assigned, later
                                // connectors and lines reuse it, unless _f1973_ returned null.
                                bool noTriCons = pot_tri_cons == null;
                                if (noTriCons)
                                {
                                    pot_tri_cons = circ._f1973_(FTObject.Domain.NA, false, -1, prj);
                                }
                                bool hasTriCons = pot_tri_cons != null;
                                if (hasTriCons)
                                {
                                    // Groups components by the comment of their PotentialTarget
                                    // attribute. Two components both commented "K" end up in one
                                    // list under "K". Components with no comment are left out.
                                    foreach (FTComponent cc in pot_tri_cons)
                                    {
                                        string triKey = cc.GetAttributeComment(FTConst.PotentialTarget);
                                        bool hasTriKey = !string.IsNullOrEmpty(triKey);
                                        if (hasTriKey)
                                        {
                                            List<FTComponent> _ul_conl = null;
                                            bool knownKey = _ul_req_tri_ops.ContainsKey(triKey);
                                            if (knownKey)
                                            {
                                                _ul_conl = _ul_req_tri_ops[triKey];
                                            }
                                            else
                                            {
                                                _ul_req_tri_ops.Add(triKey, _ul_conl = new List<FTComponent>(1));
                                            }
                                            _ul_conl.Add(cc);
                                        }
                                    }
                                }

                                // The search starts from con.connection, the connector on the far
                                // side of con, not from con itself.
                                pot_adj = FindConnectedConnectors(
                                                con.connection,
                                                _ul_adj_cache,
                                                _ul_handled_props,
                                                _ul_req_tri_ops,
                                                null,
                                                false,
                                                false,
                                                false,
                                                true);
                            }

                            bool hasAdjacent = pot_adj.Count > 0;
                            if (hasAdjacent)
                            {
                                // The wire's direction is set only while neither end has a
                                // target_reference, which in practice means only before any target
                                // has been resolved.
                                bool noTargets = l.Wire.FirstEnd.target_reference == null && l.Wire.SecondEnd.target_reference == null;
                                if (noTargets)
                                {
                                    // Example: start connector at (0,10) and its partner at (0,0).
                                    // Then |dy| 10 > |dx| 0 and Y 10 > 0, so _f342a_(true) is
                                    // called. With (5,0) and (0,0) the wire counts as horizontal,
                                    // and X 5 > 0 triggers the same call.
                                    bool isVertical = Math.Abs(l.connector.Center.Y - l.connector.connection.Center.Y) > Math.Abs(l.connector.Center.X - l.connector.connection.Center.X);
                                    if (isVertical)
                                    {
                                        bool isBelow = l.connector.Center.Y > l.connector.connection.Center.Y;
                                        if (isBelow)
                                        {
                                            l.Wire._f342a_(true);
                                        }
                                    }
                                    else
                                    {
                                        bool isRight = l.connector.Center.X > l.connector.connection.Center.X;
                                        if (isRight)
                                        {
                                            l.Wire._f342a_(true);
                                        }
                                    }
                                }

                                // Per the mapping above, side 0 fills SecondEnd and any other
                                // value fills FirstEnd.
                                bool isFirstSide = side == 0;
                                if (isFirstSide)
                                {
                                    // Example: a stored array [5,7] and one candidate give a new
                                    // long[1] holding 0. Since 0 differs from the candidate's ID,
                                    // changed is set in the loop below.
                                    bool resize = l.Wire.SecondEnd._f342e_ == null || !(l.Wire.SecondEnd._f342e_.Length == pot_adj.Count);
                                    if (resize)
                                    {
                                        l.Wire.SecondEnd._f342e_ = new long[pot_adj.Count];
                                    }

                                    FTConnector _ul_con = null;

                                    // Only changes in these candidate IDs raise changed. Writing
                                    // target, target_id or the reference string further down does
                                    // not.
                                    for (int j = 0; j < l.Wire.SecondEnd._f342e_.Length; j++)
                                    {
                                        bool differs = !(l.Wire.SecondEnd._f342e_[j] == pot_adj[j].ID);
                                        if (differs)
                                        {
                                            changed = true;
                                            l.Wire.SecondEnd._f342e_[j] = pot_adj[j].ID;
                                        }

                                        // If several candidates matched target_id, the last one
                                        // wins. The checks below may still replace it.
                                        bool isTarget = l.Wire.SecondEnd.target_id == pot_adj[j].ID;
                                        if (isTarget)
                                        {
                                            _ul_con = pot_adj[j];
                                        }
                                    }

                                    // A single candidate is always chosen, even over one found
                                    // through target_id.
                                    bool single = pot_adj.Count == 1;
                                    if (single)
                                    {
                                        _ul_con = pot_adj[0];
                                    }

                                    // target_reference is used only when nothing was chosen above.
                                    // The search prefers a connector among the candidates.
                                    bool lookup = _ul_con == null && !string.IsNullOrEmpty(l.Wire.SecondEnd.target_reference);
                                    if (lookup)
                                    {
                                        _ul_con = FTCircuit.FindReferencedConnector(objects, references, l.Wire.SecondEnd.target_reference, pot_adj);
                                    }

                                    bool found = _ul_con != null;
                                    if (found)
                                    {
                                        // target shows the connector's designation. For components
                                        // of type _e15a_, the connlink designation is shown
                                        // instead when it is present.
                                        l.Wire.SecondEnd.target_id = _ul_con.ID;
                                        l.Wire.SecondEnd.target = _ul_con.designation;
                                        bool useComponentDesignation = _ul_con.component.ObjType == FTObject.ObjectType._e15a_ && _ul_con.component.connlink != null && !string.IsNullOrEmpty(_ul_con.component.connlink.designation);
                                        if (useComponentDesignation)
                                        {
                                            l.Wire.SecondEnd.target = _ul_con.component.connlink.designation;
                                        }

                                        // The negated connector ID gives the connector's circuit.
                                        // With no circuit entry, the reference string and page
                                        // values are left unchanged.
                                        bool hasCircuit = objects.ContainsKey(-_ul_con.ID) && objects[-_ul_con.ID] is FTCircuit;
                                        if (hasCircuit)
                                        {
                                            FTCircuit _ul_elcirc = (FTCircuit)objects[-_ul_con.ID];
                                            bool otherCircuit = _ul_elcirc != circ;
                                            if (otherCircuit)
                                            {
                                                // A connector in another circuit gets a full path
                                                // reference that FindReferencedConnector can resolve
                                                // later.
                                                l.Wire.SecondEnd.target_reference = GetConnectorReference(prj, _ul_con, _ul_elcirc);
                                            }
                                            else
                                            {
                                                // A connector in the same circuit gets a short form.
                                                // Example: component ID 120 and _f2d74_ 3 give
                                                // "O120.3".
                                                l.Wire.SecondEnd.target_reference = "O" + _ul_con.component.ID.ToString() + "." + _ul_con._f2d74_;
                                            }
                                            // The page values come from the connector's own
                                            // circuit, not from circ.
                                            l.Wire.SecondEnd._f342b_ = _f2fb7_(_ul_con.component, _ul_elcirc.PageDivision);
                                            l.Wire.SecondEnd._f342c_ = _ul_elcirc._f2e25_;
                                        }
                                    }
                                }
                                else
                                {
                                    // Same as the block above, for the FirstEnd end.
                                    bool resize = l.Wire.FirstEnd._f342e_ == null || !(l.Wire.FirstEnd._f342e_.Length == pot_adj.Count);
                                    if (resize)
                                    {
                                        l.Wire.FirstEnd._f342e_ = new long[pot_adj.Count];
                                    }

                                    FTConnector _ul_con = null;

                                    for (int j = 0; j < l.Wire.FirstEnd._f342e_.Length; j++)
                                    {
                                        bool differs = !(l.Wire.FirstEnd._f342e_[j] == pot_adj[j].ID);
                                        if (differs)
                                        {
                                            changed = true;
                                            l.Wire.FirstEnd._f342e_[j] = pot_adj[j].ID;
                                        }

                                        bool isTarget = l.Wire.FirstEnd.target_id == pot_adj[j].ID;
                                        if (isTarget)
                                        {
                                            _ul_con = pot_adj[j];
                                        }
                                    }

                                    bool single = pot_adj.Count == 1;
                                    if (single)
                                    {
                                        _ul_con = pot_adj[0];
                                    }

                                    bool lookup = _ul_con == null && !string.IsNullOrEmpty(l.Wire.FirstEnd.target_reference);
                                    if (lookup)
                                    {
                                        _ul_con = FTCircuit.FindReferencedConnector(objects, references, l.Wire.FirstEnd.target_reference, pot_adj);
                                    }

                                    bool found = _ul_con != null;
                                    if (found)
                                    {
                                        l.Wire.FirstEnd.target_id = _ul_con.ID;
                                        l.Wire.FirstEnd.target = _ul_con.designation;
                                        bool useComponentDesignation = _ul_con.component.ObjType == FTObject.ObjectType._e15a_ && _ul_con.component.connlink != null && !string.IsNullOrEmpty(_ul_con.component.connlink.designation);
                                        if (useComponentDesignation)
                                        {
                                            l.Wire.FirstEnd.target = _ul_con.component.connlink.designation;
                                        }

                                        bool hasCircuit = objects.ContainsKey(-_ul_con.ID) && objects[-_ul_con.ID] is FTCircuit;
                                        if (hasCircuit)
                                        {
                                            FTCircuit _ul_elcirc = (FTCircuit)objects[-_ul_con.ID];
                                            bool otherCircuit = _ul_elcirc != circ;
                                            if (otherCircuit)
                                            {
                                                // Full path reference, as for SecondEnd.
                                                l.Wire.FirstEnd.target_reference = GetConnectorReference(prj, _ul_con, _ul_elcirc);
                                            }
                                            else
                                            {
                                                // Same short form as for SecondEnd, for example
                                                // "O120.3".
                                                l.Wire.FirstEnd.target_reference = "O" + _ul_con.component.ID.ToString() + "." + _ul_con._f2d74_;
                                            }
                                            l.Wire.FirstEnd._f342b_ = _f2fb7_(_ul_con.component, _ul_elcirc.PageDivision);
                                            l.Wire.FirstEnd._f342c_ = _ul_elcirc._f2e25_;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no adjacent connector, this end's candidate list and
                                // display target are cleared. target_id and the reference string are
                                // left as they were.
                                bool isFirstSide = side == 0;
                                if (isFirstSide)
                                {
                                    // The next statement clears the SecondEnd candidates, so any
                                    // candidate IDs stored before are lost without raising
                                    // changed.
                                    l.Wire.SecondEnd._f342e_ = null;
                                    l.Wire.SecondEnd.target = null;
                                }
                                else
                                {
                                    l.Wire.FirstEnd._f342e_ = null;
                                    l.Wire.FirstEnd.target = null;
                                }
                            }

                            // Moves to the next end: 0 then 1 normally, or -1 then 0 for a
                            // reversed wire.
                            side++;
                        }
                    }
                }
                catch { }
            }

            // comps itself is never modified here. Only the wire end data of the lines changes.
            return comps;
        }

        /// <summary>
        /// Builds a path reference from the project's dotted path to elcirc, the component's
        /// designation, and either the connector designation before DotObjectID or _f2d74_ after
        /// it. Example: path "A.B", component "X1" with no connlink, connector "3" gives "A.B.X1.3"
        /// followed by DotObjectID.
        /// </summary>
        public static string GetConnectorReference(FTProject prj, FTConnector tcon, FTCircuit elcirc)
        {
            try
            {
                bool hasProject = prj != null;
                if (hasProject)
                {
                    // Everything up to the component designation is always present. Exactly one of
                    // the two additions below applies, because their conditions are complements of
                    // each other.
                    string str = prj._f4252_.GetDottedPath(elcirc) + "." + tcon.component.designation;
                    bool addDesignation = tcon.component.connlink == null && !string.IsNullOrEmpty(tcon.designation);
                    if (addDesignation)
                    {
                        str += "." + tcon.designation;
                    }

                    str += FTConst.DotObjectID;
                    // Components with a connlink, and connectors without a designation, are
                    // identified by _f2d74_ after the DotObjectID marker.
                    bool addNumber = tcon.component.connlink != null || string.IsNullOrEmpty(tcon.designation);
                    if (addNumber)
                    {
                        str += "." + tcon._f2d74_;
                    }

                    return str;
                }
            }
            catch
            {
            }

            // Returns null when there is no project or when building the string throws.
            return null;
        }

        /// <summary>
        /// Finds a connector from a reference string. It first looks the whole string up in
        /// references. If that fails and DotObjectID sits in the middle of the string, it splits
        /// the string there and finds the connector by ident on the referenced components.
        /// Otherwise it prefers a connector in candidates, then any referenced connector. Returns
        /// null if nothing fits or on exception.
        /// </summary>
        private static FTConnector FindReferencedConnector(Hashtable objects, FTObject.IdTextDictionary references, string reference, List<FTConnector> candidates)
        {
            FTConnector _ul_elcon = null;
            try
            {
                var _ul_refs = references.GetValue(reference);
                // The split is tried only when the full string is unknown and DotObjectID appears
                // inside it but not at its end. If the full string is unknown and cannot be split,
                // the else branch finds no refs and null is returned.
                bool splitReference = _ul_refs == null && !reference.EndsWith(FTConst.DotObjectID) && reference.Contains(FTConst.DotObjectID);
                if (splitReference)
                {
                    int separatorIndex = reference.IndexOf(FTConst.DotObjectID);
                    // str1 keeps the text up to and including DotObjectID. str2 skips one more
                    // character, the dot that GetConnectorReference puts before _f2d74_. Example:
                    // "A.X1" + DotObjectID + ".3" gives str2 "3".
                    string str1 = reference.Substring(0, separatorIndex + FTConst.DotObjectID.Length);
                    string str2 = reference.Substring(separatorIndex + FTConst.DotObjectID.Length + 1);
                    _ul_refs = references.GetValue(str1);
                    bool hasRefs = _ul_refs != null && _ul_refs.Count > 0;
                    if (hasRefs)
                    {
                        // The first referenced component that has a connector matching str2 wins,
                        // in the dictionary's enumeration order. candidates plays no part in this
                        // branch.
                        foreach (long objid in _ul_refs.Keys)
                        {
                            bool isComponent = objects.ContainsKey(objid) && objects[objid] is FTComponent;
                            if (isComponent)
                            {
                                var _ul_comp = (FTComponent)objects[objid];
                                _ul_elcon = _ul_comp.FindConnectorByIdent(str2);
                                bool found = _ul_elcon != null;
                                if (found)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    bool hasRefs = _ul_refs != null && _ul_refs.Count > 0;
                    if (hasRefs)
                    {
                        // Candidates take priority: the first referenced connector that is also in
                        // the list is returned at once.
                        bool hasCandidates = candidates != null;
                        if (hasCandidates)
                        {
                            foreach (long objid in _ul_refs.Keys)
                            {
                                bool isCandidate = objects.ContainsKey(objid) && objects[objid] is FTConnector && candidates.Contains((FTConnector)objects[objid]);
                                if (isCandidate)
                                {
                                    _ul_elcon = (FTConnector)objects[objid];
                                    return _ul_elcon;
                                }
                            }
                        }

                        // Fallback when candidates is null or none of them matched: the first
                        // referenced object that is an FTConnector.
                        foreach (long objid in _ul_refs.Keys)
                        {
                            bool isConnector = objects.ContainsKey(objid) && objects[objid] is FTConnector;
                            if (isConnector)
                            {
                                _ul_elcon = (FTConnector)objects[objid];
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception makes the result null, even if a connector had already been found.
                _ul_elcon = null;
            }

            return _ul_elcon;
        }

        /// <summary>
        /// Re-anchors every circuit of the project to the component or connector it belongs to and
        /// refreshes its description and _f2d02_. It then clears one-sided _f398a_ cross links on
        /// connectors in comps. Finally it queues the IDs of required connectors that have no live
        /// target into related_comps_to_be_added. Returns true when anything was changed or queued.
        /// </summary>
        public static bool UpdateCircuitReferences(Dictionary<string, SymbolSpec> specs,
            FTCircuit.ComponentList<FTComponent> comps,
            FTCircuit ref_circ,
            List<long> related_comps_to_be_added,
            FTProject prj,
            FTObject.IdTextDictionary references,
            FTProject.ReferenceTree ref_tree,
            Hashtable objects,
            System.ComponentModel.BackgroundWorker worker)
        {
            bool changed = false;
            {
                // While ref_circ._f2d04_ is set, nothing is done and false is returned.
                bool isLocked = ref_circ._f2d04_;
                if (isLocked)
                {
                    return false;
                }

                try
                {
                    bool hasCircuits = prj != null && prj._f4252_ != null;
                    if (hasCircuits)
                    {
                        // If either table is missing, both are collected again from the project.
                        // The parameters are not ref, so the caller does not receive the rebuilt
                        // tables.
                        bool collect = references == null || objects == null;
                        if (collect)
                        {
                            prj.CollectReferences(ref_circ, out ref_tree, out references, true, true, true, true, true, false, false, true, false);
                            objects = prj.CollectObjectIDs(ref_circ);
                        }
                        // Maps each connector ID to the first circuit anchored on it. The
                        // requirement check further down relies on this map, so the circuit pass
                        // must run first.
                        var _ul_conset = new Dictionary<long, FTCircuit>();
                        // Circuits come from the tree returned by _f424a_. When it is null, the
                        // circuit pass is skipped and _ul_conset stays empty.
                        FTTreeNode _ul_cirtns = prj._f4252_._f424a_();
                        bool hasTree = _ul_cirtns != null;
                        if (hasTree)
                        {
                            foreach (FTCircuit c in _ul_cirtns)
                            {
                                // Cancellation returns false even when earlier circuits were
                                // already modified.
                                bool cancelled = worker != null && worker.CancellationPending;
                                if (cancelled)
                                {
                                    return false;
                                }

                                // Saved so that a change to _f2d02_ can be detected after this
                                // circuit has been processed.
                                string old_desig = c._f2d02_;

                                // && binds tighter than ||, so an ID that is positive and known
                                // counts as unresolved only when its object is neither a component
                                // nor a connector.
                                bool unresolved = c._f2d01_ <= 0 || !objects.ContainsKey(c._f2d01_) || !(objects[c._f2d01_] is FTComponent) && !(objects[c._f2d01_] is FTConnector);
                                if (unresolved)
                                {
                                    bool hasDesignation = !string.IsNullOrEmpty(c._f2d02_);
                                    if (hasDesignation)
                                    {
                                        // The circuit is found again by looking up its _f2d02_
                                        // with DotObjectID appended.
                                        Dictionary<long, string> _ul_rcom = references.GetValue(c._f2d02_ + FTConst.DotObjectID);
                                        bool hasRefs = _ul_rcom != null && _ul_rcom.Count > 0;
                                        if (hasRefs)
                                        {
                                            foreach (long comobjid in _ul_rcom.Keys)
                                            {
                                                bool known = objects.ContainsKey(comobjid);
                                                if (known)
                                                {
                                                    bool isComponent = objects[comobjid] is FTComponent;
                                                    if (isComponent)
                                                    {
                                                        FTComponent match_plug_comp = (FTComponent)objects[comobjid];
                                                        bool hasComponent = match_plug_comp != null;
                                                        if (hasComponent)
                                                        {
                                                            // With a connector name in _f2d03_, the circuit is
                                                            // anchored to that connector of the component, but
                                                            // only if the component has it. Otherwise the
                                                            // component itself becomes the anchor.
                                                            bool hasConnectorName = !string.IsNullOrEmpty(c._f2d03_);
                                                            if (hasConnectorName)
                                                            {
                                                                FTConnector match_plug_con = match_plug_comp.FindConnectorByIdent(c._f2d03_);
                                                                bool hasConnector = match_plug_con != null;
                                                                if (hasConnector)
                                                                {
                                                                    c._f2d01_ = match_plug_con.ID;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                c._f2d01_ = match_plug_comp.ID;
                                                            }
                                                            // The search stops at the first component found,
                                                            // even when the named connector was missing on it
                                                            // and the anchor stayed unresolved.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Determine the main object the circuit is connected to: a component or a connector.
                                bool isResolved = c._f2d01_ > 0 && objects.ContainsKey(c._f2d01_);
                                // A positive known ID whose object is neither a component nor a
                                // connector passes this test but matches neither branch below, so
                                // it is kept unchanged.
                                if (isResolved)
                                {
                                    string comp_name_str = null;
                                    bool isComponent = objects[c._f2d01_] is FTComponent;
                                    if (isComponent)
                                    {
                                        FTComponent comp = (FTComponent)objects[c._f2d01_];

                                        // Circuits connected to internal connectors are invalid.
                                        bool isInternal = comp._f3529_;
                                        if (isInternal)
                                        {
                                            c._f2d01_ = 0;
                                        }
                                        else
                                        {
                                            comp_name_str = comp.designation;

                                            // When the description is missing we must set it. The same way if the object for which the description was generated
                                            // changed its name (and thus its designation).
                                            bool needsUpdate = string.IsNullOrEmpty(c._f2d02_) || c.description != comp_name_str;
                                            if (needsUpdate)
                                            {
                                                c.description = comp_name_str;
                                                // A Hashtable returns null for a missing key, so
                                                // ref_ecirc is null when the component has no
                                                // circuit entry.
                                                FTCircuit ref_ecirc = (FTCircuit)objects[-comp.ID];
                                                c._f2d02_ = FTCircuit.PrefixWithCircuitName(c, prj, comp, ref_ecirc, comp.designation);

                                                changed = true;

                                                // IsChanged is set under the circuit's own lock, since
                                                // other threads may read the circuit.
                                                lock (c)
                                                {
                                                    c.IsChanged = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Only the first circuit anchored on a given connector is
                                        // processed. Later circuits pointing at the same connector
                                        // keep their ID and description as they are.
                                        bool isNewConnector = objects[c._f2d01_] is FTConnector && !_ul_conset.ContainsKey(c._f2d01_);
                                        if (isNewConnector)
                                        {
                                            _ul_conset.Add(c._f2d01_, c);

                                            FTConnector tcon = (FTConnector)objects[c._f2d01_];
                                            // A connector that already leads to a live object
                                            // through target_id cannot also anchor a circuit.
                                            bool isLinked = tcon._f39a5_ != null && tcon._f39a5_.target_id > 0 && objects.ContainsKey(tcon._f39a5_.target_id);
                                            if (isLinked)
                                            {
                                                // Resetting the ID to 0 leaves the circuit
                                                // unanchored. The unresolved path above can
                                                // re-anchor it through its _f2d02_ on a later run.
                                                c._f2d01_ = 0;
                                            }
                                            else
                                            {
                                                FTComponent comp = tcon.component;
                                                bool isInternal = comp._f3529_;
                                                if (isInternal)
                                                {
                                                    c._f2d01_ = 0;
                                                }
                                                else
                                                {
                                                    comp_name_str = tcon.designation;

                                                    // Create a generic designation when it is missing.
                                                    bool noName = string.IsNullOrEmpty(comp_name_str);
                                                    if (noName)
                                                    {
                                                        // A connector without a designation is named by its
                                                        // _f2d74_ value.
                                                        comp_name_str = tcon._f2d74_;
                                                    }

                                                    // When the description is previously generated with the component's designation
                                                    // and connector number as a prefix, remove it as this will cause the duplication.
                                                    bool hasPrefix = !string.IsNullOrEmpty(comp.designation) && !string.IsNullOrEmpty(comp_name_str) && comp_name_str.StartsWith(comp.designation);
                                                    if (hasPrefix)
                                                    {
                                                        // Example without a separator: component "X1" and
                                                        // name "X12" leave "2", which is used as it is. A
                                                        // name of "X1." leaves ".", which trims to an empty
                                                        // string, so nothing is replaced.
                                                        string designat = comp_name_str.Substring(comp.designation.Length);
                                                        // Leading separators are trimmed when the
                                                        // remainder contains a separator. For
                                                        // example, with component "X1", the name "X1.3"
                                                        // leaves ".3", which becomes "3".
                                                        bool hasSeparator = designat.IndexOfAny(".-:_,;*+/\\|".ToCharArray()) >= 0;
                                                        if (hasSeparator)
                                                        {
                                                            designat = designat.TrimStart(".-:_,;*+/\\|".ToCharArray());
                                                        }

                                                        bool notEmpty = designat.Length > 0;
                                                        if (notEmpty)
                                                        {
                                                            // The stripped name is written back to the connector
                                                            // as well, so the connector itself is renamed.
                                                            tcon.designation = comp_name_str = designat;
                                                        }
                                                    }

                                                    // If a circuit references a connector, we want a string mentioning its origin: the component it belongs to.
                                                    FTCircuit ref_ecirc = (FTCircuit)objects[-comp.ID];
                                                    // The default description joins the component
                                                    // designation and the connector name, for example
                                                    // "X1.3".
                                                    String desc = comp.designation + "." + comp_name_str;
                                                    try
                                                    {
                                                        // Components whose _f340c_ is flagged
                                                        // blueprint_object get a detailed designation. That
                                                        // also requires their circuit to be known.
                                                        bool useDetailed = comp._f340c_.blueprint_object && ref_ecirc != null;
                                                        if (useDetailed)
                                                        {
                                                            string circdesign = ref_ecirc._f2e49_(prj, FTComponent.DesignatingSystem.Electric);
                                                            // Every non-word character is removed from the
                                                            // connector name, so "3-A" becomes "3A".
                                                            comp_name_str = Regex.Replace(comp_name_str, @"[\W]", "");
                                                            desc = FTComponent.DetailedDesignation.FormatString(circdesign, "", "", comp.designation, comp._f340c_, "\0", comp_name_str, "\0", "", null, "", null);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        // If FormatString threw after the Regex step, this
                                                        // fallback uses the already stripped name.
                                                        desc = comp.designation + "." + comp_name_str;
                                                    }


                                                    // When the description is missing we must set it. The same way if the object for which the description was generated
                                                    // changed its name (and thus its designation).
                                                    bool needsUpdate = string.IsNullOrEmpty(c._f2d02_) || c.description != desc;
                                                    if (needsUpdate)
                                                    {
                                                        // An empty desc still replaces description, but it
                                                        // leaves _f2d02_ and the changed flags alone.
                                                        bool hasDesc = !string.IsNullOrEmpty(desc);
                                                        if (hasDesc)
                                                        {
                                                            c.description = desc;
                                                            c._f2d02_ = FTCircuit.PrefixWithCircuitName(c, prj, comp, ref_ecirc, comp.designation);

                                                            changed = true;

                                                            lock (c)
                                                            {
                                                                c.SetChangedFlag();
                                                                c.IsChanged = true;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Let's discard the old value.
                                                            c.description = desc;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // An ID that is zero, negative or unknown is normalised to 0.
                                    c._f2d01_ = 0;
                                }

                                // Covers circuits without an anchor whose _f2d02_ differs from the
                                // value saved at the start of this iteration.
                                bool designationChanged = c._f2d01_ < 1 && old_desig != c._f2d02_;
                                if (designationChanged)
                                {
                                    changed = true;

                                    lock (c)
                                    {
                                        c.IsChanged = true;
                                    }
                                }
                            }
                        }

                        {
                            // tcons is passed to GetAllConnectors for every component in comps.
                            List<FTConnector> tcons = new List<FTConnector>();
                            foreach (FTComponent tcomp in comps)
                            {
                                bool cancelled = worker != null && worker.CancellationPending;
                                if (cancelled)
                                {
                                    return false;
                                }

                                foreach (FTConnector tcon in tcomp.GetAllConnectors(tcons))
                                {
                                    // _f398a_ must be positive, and it must name a known object.
                                    // That object must be a connector with its own _f39a5_.
                                    bool hasCrossRef = tcon._f39a5_ != null && tcon._f39a5_._f398a_ > 0 && objects.ContainsKey(tcon._f39a5_._f398a_);
                                    if (hasCrossRef)
                                    {
                                        bool isConnector = objects[tcon._f39a5_._f398a_] is FTConnector;
                                        if (isConnector)
                                        {
                                            FTConnector refcon = (FTConnector)objects[tcon._f39a5_._f398a_];
                                            bool refHasLink = refcon._f39a5_ != null;
                                            if (refHasLink)
                                            {
                                                try
                                                {
                                                    // The negated ID gives the referenced connector's
                                                    // circuit. If the cast fails, or the entry is
                                                    // missing so the call runs on null, the catch skips
                                                    // the flag and the pairing check below still runs.
                                                    FTCircuit crosscirc = (FTCircuit)objects[-tcon._f39a5_._f398a_];
                                                    bool otherCircuit = crosscirc != ref_circ;
                                                    if (otherCircuit)
                                                    {
                                                        crosscirc.SetChangedFlag();
                                                    }
                                                }
                                                catch
                                                {
                                                }

                                                // When the referenced connector links back to this
                                                // one through target_id, this side's _f398a_ is
                                                // cleared. The pairing is then kept only on the
                                                // other connector.
                                                bool pointsBack = refcon._f39a5_.target_id == tcon.ID;
                                                if (pointsBack)
                                                {
                                                    tcon._f39a5_._f398a_ = 0;
                                                    changed = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Second pass over comps: the connectors that a component's symbol
                            // requires must lead somewhere.
                            foreach (FTComponent kv in comps)
                            {
                                bool cancelled = worker != null && worker.CancellationPending;
                                if (cancelled)
                                {
                                    return false;
                                }

                                // Internal components and components without a symbol name are
                                // skipped.
                                bool hasSymbol = !kv._f3529_ && kv.DKI != null && !string.IsNullOrEmpty(kv.DKI.sym_name);
                                if (hasSymbol)
                                {
                                    // Only the lookup in specs uses the upper-cased name. The
                                    // compatibility key below uses sym_name as written.
                                    string name = kv.DKI.sym_name.ToUpper();
                                    SymbolSpec comp_req = null;
                                    // Requirements stored on the component itself take precedence
                                    // over the shared spec for its symbol.
                                    bool hasOwnRequirements = kv._f394c_ != null && kv._f394c_.symbol_requirements != null;
                                    if (hasOwnRequirements)
                                    {
                                        comp_req = new SymbolSpec();
                                        comp_req.requirements = kv._f394c_.symbol_requirements;
                                    }
                                    else
                                    {
                                        bool hasSpec = specs.ContainsKey(name);
                                        if (hasSpec)
                                        {
                                            comp_req =  specs[name];
                                        }
                                    }

                                    bool hasRequirement = comp_req != null;
                                    if (hasRequirement)
                                    {
                                        bool hasRequirements = comp_req.requirements != null && comp_req.requirements.Count > 0;
                                        if (hasRequirements)
                                        {
                                            foreach (SymbolRequirement crq in comp_req.requirements)
                                            {
                                                // Requirements without a connector name are ignored.
                                                bool hasConnectorName = !string.IsNullOrEmpty(crq.connector);
                                                if (hasConnectorName)
                                                {
                                                    FTConnector crc_con = kv.FindConnectorByIdent(crq.connector);
                                                    bool notFound = crc_con == null;
                                                    if (notFound)
                                                    {
                                                        // When the connector is not found under the required
                                                        // ident, CompatConnectionMapping can supply another
                                                        // ident, looked up as sym_name, a dot, and the
                                                        // required ident.
                                                        bool hasMapping = SymbolSpec.CompatConnectionMapping.ContainsKey(kv.DKI.sym_name + "." + crq.connector);
                                                        if (hasMapping)
                                                        {
                                                            crc_con = kv.FindConnectorByIdent(SymbolSpec.CompatConnectionMapping[kv.DKI.sym_name + "." + crq.connector]);
                                                        }
                                                    }
                                                    bool hasLink = crc_con != null && crc_con._f39a5_ != null;
                                                    if (hasLink)
                                                    {
                                                        // A connector is queued when its target is unset or
                                                        // unknown and no circuit was anchored on it in the
                                                        // first pass. Connectors with no _f39a5_ are never
                                                        // queued.
                                                        bool isMissing = (crc_con._f39a5_.target_id < 1 || !objects.ContainsKey(crc_con._f39a5_.target_id)) && !_ul_conset.ContainsKey(crc_con.ID);
                                                        if (isMissing)
                                                        {
                                                            // related_comps_to_be_added is filled in place.
                                                            // Queuing alone is enough to make the method return
                                                            // true.
                                                            related_comps_to_be_added.Add(crc_con.ID);
                                                            changed = true;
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
                }
                catch
                {
                }
            }
            // An exception anywhere ends the work silently and returns whatever changed held at
            // that moment.
            return changed;
        }

        /// <summary>
        /// Expands placeholders that sit inside square-bracket groups. A group holding %PG%, %ID%,
        /// %PN%, %CL%, %RW%, %TO% or %TC% is dropped whole when its value is empty. Otherwise the
        /// brackets go and the value is put in place. Placeholders outside brackets are not
        /// replaced. The result goes through TrimEscapedLineBreaks.
        /// </summary>
        public static string ExpandDescriptionPattern(string desc_pat, bool designated, string id, string pg, string place, string column, string row, string to, string tc)
        {
            try
            {
                // A null or empty pattern skips all expansion and falls through to the id-based
                // return at the end.
                bool hasPattern = desc_pat != null && desc_pat.Length > 0;
                if (hasPattern)
                {
                    {
                        // For designated objects, place and page groups are removed before any
                        // value could fill them.
                        bool isDesignated = designated;
                        if (isDesignated)
                        {
                            // When designated and not applicable remove place aspects (of format "[...%PN%...%PG%...]!
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%PN%[^\[\]]*?\]", "");
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%PG%[^\[\]]*?\]", "");
                        }

                        // Once no % remains, every later step would find nothing, so the text is
                        // returned early. The same check follows each placeholder.
                        bool done = !desc_pat.Contains("%");
                        if (done)
                        {
                            return TrimEscapedLineBreaks(desc_pat);
                        }

                        // An empty page value removes every bracket group that contains %PG%.
                        bool noPage = pg == null || pg.Length < 1;
                        if (noPage)
                        {
                            // When no page number given (and not applicable!) remove aspect (of format "[...%PG%...]!
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%PG%[^\[\]]*?\]", "");
                        }
                        else
                        {
                            // Example: "[Page %PG%] [ID %ID%]" with pg "4" becomes "Page 4 [ID
                            // %ID%]". With an empty id the next step then gives "Page 4 ".
                            desc_pat = Regex.Replace(desc_pat, @"\[(?<pre>[^\[\]]*?)%PG%(?<post>[^\[\]]*?)\]", "${pre}" + pg + "${post}");
                        }

                        done = !desc_pat.Contains("%");
                        if (done)
                        {
                            return TrimEscapedLineBreaks(desc_pat);
                        }

                        // The ID group is handled the same way as the page group.
                        bool noId = id == null || id.Length < 1;
                        if (noId)
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%ID%[^\[\]]*?\]", "");
                        }
                        else
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[(?<pre>[^\[\]]*?)%ID%(?<post>[^\[\]]*?)\]", "${pre}" + id + "${post}");
                        }

                        done = !desc_pat.Contains("%");
                        if (done)
                        {
                            return TrimEscapedLineBreaks(desc_pat);
                        }

                        // Place groups, %PN%. When designated they were already removed above.
                        bool noPlace = place == null || place.Length < 1;
                        if (noPlace)
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%PN%[^\[\]]*?\]", "");
                        }
                        else
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[(?<pre>[^\[\]]*?)%PN%(?<post>[^\[\]]*?)\]", "${pre}" + place + "${post}");
                        }

                        done = !desc_pat.Contains("%");
                        if (done)
                        {
                            return TrimEscapedLineBreaks(desc_pat);
                        }

                        // Column groups, %CL%.
                        bool noColumn = column == null || column.Length < 1;
                        if (noColumn)
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%CL%[^\[\]]*?\]", "");
                        }
                        else
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[(?<pre>[^\[\]]*?)%CL%(?<post>[^\[\]]*?)\]", "${pre}" + column + "${post}");
                        }

                        done = !desc_pat.Contains("%");
                        if (done)
                        {
                            return TrimEscapedLineBreaks(desc_pat);
                        }

                        // Row groups, %RW%.
                        bool noRow = row == null || row.Length < 1;
                        if (noRow)
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%RW%[^\[\]]*?\]", "");
                        }
                        else
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[(?<pre>[^\[\]]*?)%RW%(?<post>[^\[\]]*?)\]", "${pre}" + row + "${post}");
                        }

                        done = !desc_pat.Contains("%");
                        if (done)
                        {
                            return TrimEscapedLineBreaks(desc_pat);
                        }

                        // %TO% groups.
                        bool noTo = to == null || to.Length < 1;
                        if (noTo)
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%TO%[^\[\]]*?\]", "");
                        }
                        else
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[(?<pre>[^\[\]]*?)%TO%(?<post>[^\[\]]*?)\]", "${pre}" + to + "${post}");
                        }

                        done = !desc_pat.Contains("%");
                        if (done)
                        {
                            return TrimEscapedLineBreaks(desc_pat);
                        }

                        // %TC% is the last placeholder. Any % still left after this step stays in
                        // the returned text.
                        bool noTc = tc == null || tc.Length < 1;
                        if (noTc)
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[[^\[\]]*?%TC%[^\[\]]*?\]", "");
                        }
                        else
                        {
                            desc_pat = Regex.Replace(desc_pat, @"\[(?<pre>[^\[\]]*?)%TC%(?<post>[^\[\]]*?)\]", "${pre}" + tc + "${post}");
                        }
                    }

                    // Reached after all seven placeholders have been handled.
                    return TrimEscapedLineBreaks(desc_pat);
                }
            }
            catch
            {
            }

            // Used for an empty pattern or after an exception: returns id, or "<?>" when id is
            // null or empty.
            return id == null || id.Length < 1 ? "<?>" : id;
        }

        /// <summary>
        /// Removes repeated two-character backslash-n sequences (a literal backslash and n, not a
        /// newline character) from both ends. Example: "\n\nA\n" becomes "A".
        /// </summary>
        private static string TrimEscapedLineBreaks(string text)
        {
            // The trailing sequences are removed first, then the leading ones.
            while (text.EndsWith("\\n"))
            {
                text = text.Substring(0, text.Length - 2);
            }

            while (text.StartsWith("\\n"))
            {
                text = text.Substring(2);
            }

            return text;
        }
    }
}
