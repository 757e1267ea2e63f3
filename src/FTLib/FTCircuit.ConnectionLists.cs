/*
 * Builds connection-list tables for text boxes marked as attached or sub-circuit lists, and
 * renders each into a table circuit that is added to the component list. First, a map from cable
 * wire entries to cable IDs is built, and FillPotentialList fills the shared dictionaries
 * attached, subCircs, nodes and nodeBlackList: other project circuits go in first, then ref_circ.
 * Then, for each qualifying component, the method syncs its covered-circuit IDs and titles,
 * gathers one tab-separated row per line, and sorts and pages the rows. It fills an XML table
 * template with them, renders and imports the template as a circuit, and hands that circuit to
 * _f2f9b_. The components hashtable resolves IDs throughout, with negated IDs used as keys for
 * circuits.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace FTLib {

    public partial class FTCircuit {
        /// <summary>
        /// Returns the same comps instance with any generated components appended at the end, or
        /// null if bwRendering asks for cancellation while a list is being built. Errors are
        /// swallowed at several levels: a failure in one circuit lookup, one row end or one
        /// component skips only that part. An outer failure returns comps without this run's
        /// additions, although title and ID lists already rewritten on earlier components stay
        /// changed.
        /// </summary>
        private static ComponentList<FTComponent> CVPostProcess(ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, FTComponent[] cables, Hashtable components, SharedResources.TranslationTable translations, System.ComponentModel.BackgroundWorker bwRendering) {
            try {
                // Both dictionaries are filled only by FillPotentialList; only their keys are read
                // here, copied into circIdsA and circIdsS.
                Dictionary<long, FTCircuit> attached = new Dictionary<long, FTCircuit>();
                Dictionary<long, FTCircuit> subCircs = new Dictionary<long, FTCircuit>();
                // Maps each wire entry's _f196b_ to the ID of the cable component that lists it;
                // it is handed to FillPotentialList.
                Dictionary<long, long> cablesID = new Dictionary<long, long>();
                // nodes is filled by FillPotentialList and later read by FollowPotentialLinks to
                // resolve circuit terminals; nodeBlackList is only passed along to
                // FillPotentialList.
                Dictionary<string, List<FTComponent>> nodes = new Dictionary<string, List<FTComponent>>();
                List<FTConnector> nodeBlackList = new List<FTConnector>();

                // Failures while collecting cables are ignored, so cablesID may be partly filled
                // and processing still continues.
                try {
                    // Cables are looked up only when the caller passes null; an empty array from
                    // the caller is kept as is. With the project condition met, the cables come
                    // from _f4252_._f2ff0_(null, true); otherwise only ref_circ's own cable
                    // components are used.
                    if (cables == null) {
                        if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ)) {
                            cables = prj._f4252_._f2ff0_(null, true);
                        }
                        else {
                            cables = ref_circ.GetCableComponents();
                        }
                    }
                    if (cables != null && cables.Length > 0) {
                        foreach (FTComponent c in cables) {
                            if (c.Cable != null && c.Cable.wires != null) {
                                foreach (FTComponent.WireGroup.WireGroupEntry w in c.Cable.wires) {
                                    // If two cables list the same wire key, the first cable seen
                                    // keeps it.
                                    if (!cablesID.ContainsKey(w._f196b_)) {
                                        cablesID.Add(w._f196b_, c.ID);
                                    }
                                }
                            }
                        }
                    }
                } catch {
                }

                // Uses the same project condition as the cable lookup. Every other project circuit
                // is fed in first, and ref_circ is skipped here so that the single call below adds
                // it exactly once, after the others.
                if (prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ)) {
                    foreach (FTCircuit circ in prj._f4252_) {
                        if (circ != ref_circ) {
                            FillPotentialList(attached, subCircs, cablesID, nodes, nodeBlackList, circ);
                        }
                    }
                }

                FillPotentialList(attached, subCircs, cablesID, nodes, nodeBlackList, ref_circ);

                // The key arrays are built once and shared by every component; isAttached later
                // picks one of the two.
                var circIdsA = new long[attached.Keys.Count];
                attached.Keys.CopyTo(circIdsA, 0);
                var circIdsS = new long[subCircs.Keys.Count];
                subCircs.Keys.CopyTo(circIdsS, 0);

                // New components are collected separately and appended only after the loop, so
                // comps is not changed while the foreach walks it.
                var newcomps = new ComponentList<FTComponent>();

                foreach (FTComponent comp in comps) {
                    // A failure anywhere in one component's list abandons that component only; its
                    // attributes and table may be left half set.
                    try {
                        if (comp.GraphProps.text_box != null && (comp.GraphProps.text_box.attached || comp.GraphProps.text_box.subCircuit) && comp.GraphProps.text_box.ConnectionList != null) {
                            // Cancellation is checked once per qualifying component; returning
                            // null rather than comps tells the caller the run stopped.
                            if (bwRendering != null && bwRendering.CancellationPending) return null;
                            // Keeps circuit_ids and titles in step in one direction only. When IDs
                            // exist, the titles are rebuilt from them; when only titles exist, the
                            // IDs are rebuilt from the titles; when neither exists, nothing
                            // changes.
                            if (comp.GraphProps.text_box.ConnectionList.covered_circuits.circuit_ids != null) {
                                // The existing titles list is reused and cleared instead of
                                // replaced, so any other holder of that list sees the new
                                // contents.
                                if (comp.GraphProps.text_box.ConnectionList.covered_circuits.titles == null) {
                                    comp.GraphProps.text_box.ConnectionList.covered_circuits.titles = new List<string>();
                                }
                                else {
                                    comp.GraphProps.text_box.ConnectionList.covered_circuits.titles.Clear();
                                }
                                if (prj != null && prj._f4252_ != null) {
                                    // Titles follow project circuit order and use the dotted page
                                    // path; a circuit whose path lookup throws is simply left out.
                                    foreach (FTCircuit circ in prj._f4252_) {
                                        try {
                                            if (comp.GraphProps.text_box.ConnectionList.covered_circuits.circuit_ids.Contains(circ.ID)) {
                                                comp.GraphProps.text_box.ConnectionList.covered_circuits.titles.Add(prj._f4252_.GetDottedPagePath(circ));
                                            }
                                        } catch {
                                        }
                                    }
                                }
                                try {
                                    // ref_circ is added by its _f2e24_ only when the project
                                    // condition fails, so it is not looked up through the project
                                    // in that case.
                                    if ((prj == null || prj._f4252_ == null || !prj._f2dc7_(ref_circ)) && comp.GraphProps.text_box.ConnectionList.covered_circuits.circuit_ids.Contains(ref_circ.ID)) {
                                        comp.GraphProps.text_box.ConnectionList.covered_circuits.titles.Add(ref_circ._f2e24_);
                                    }
                                } catch {
                                }
                            }
                            else if (comp.GraphProps.text_box.ConnectionList.covered_circuits.titles != null) {
                                // The IDs are rebuilt from scratch. A title matches a circuit by
                                // either its dotted page path or its dotted path, so titles stored
                                // in either form resolve; for example, a title equal only to
                                // GetDottedPath(circ) still adds circ.ID.
                                comp.GraphProps.text_box.ConnectionList.covered_circuits.circuit_ids = new List<long>();
                                if (prj != null && prj._f4252_ != null) {
                                    foreach (FTCircuit circ in prj._f4252_) {
                                        try {
                                            if (comp.GraphProps.text_box.ConnectionList.covered_circuits.titles.Contains(prj._f4252_.GetDottedPagePath(circ))) {
                                                comp.GraphProps.text_box.ConnectionList.covered_circuits.circuit_ids.Add(circ.ID);
                                            }
                                            else if (comp.GraphProps.text_box.ConnectionList.covered_circuits.titles.Contains(prj._f4252_.GetDottedPath(circ))) {
                                                comp.GraphProps.text_box.ConnectionList.covered_circuits.circuit_ids.Add(circ.ID);
                                            }
                                        } catch {
                                        }
                                    }
                                }
                                try {
                                    // Without the project condition, ref_circ matches when a title
                                    // equals either its _f2e24_ or its description.
                                    if ((prj == null || prj._f4252_ == null || !prj._f2dc7_(ref_circ)) && (comp.GraphProps.text_box.ConnectionList.covered_circuits.titles.Contains(ref_circ._f2e24_) || comp.GraphProps.text_box.ConnectionList.covered_circuits.titles.Contains(ref_circ.description))) {
                                        comp.GraphProps.text_box.ConnectionList.covered_circuits.circuit_ids.Add(ref_circ.ID);
                                    }
                                } catch {
                                }
                            }

                            FTLine line;
                            FTCircuit attached_circ;
                            Dictionary<string, string> attributes;
                            // listSettings is the same ConnectionList object, read later for
                            // fonts, colours and spacing.
                            var listSettings = comp.GraphProps.text_box.ConnectionList;
                            bool isAttached = comp.GraphProps.text_box.attached;
                            // Text boxes flagged attached read the keys gathered in attached; all
                            // others, which here must be flagged subCircuit, read the keys from
                            // subCircs.
                            long[] circIds = isAttached ? circIdsA : circIdsS;

                            // connList and attrbuteLists are parallel: the row at index i in
                            // connList owns the attribute dictionary at index i. The capacity
                            // given is only a starting size.
                            var connList = new List<string>();
                            var attrbuteLists = new List<Dictionary<string, string>>(comps.Count * 4);

                            // Positions are 1-based and stored as the first field of each row,
                            // which is how attributes are found again after sorting.
                            int node_counter = 1;
                            // Each ID from _f2fc8_ is stored under its own key as the line, and
                            // under the negated key as the circuit the line is reported with.
                            foreach (long lineID in _f2fc8_(circIds, components)) {
                                line = (FTLine)components[lineID];
                                attached_circ = (FTCircuit)components[-lineID];

                                // The this_circuit selection keeps only lines of ref_circ, and
                                // user_select keeps only circuits accepted by ContainsCircuit; any
                                // other selection keeps every line.
                                if (comp.GraphProps.text_box.ConnectionList.covered_circuits.selection == FTCircuit.FlexListAttribs.CircuitSelection.this_circuit && attached_circ != ref_circ) {
                                    continue;
                                }

                                if (comp.GraphProps.text_box.ConnectionList.covered_circuits.selection == FTCircuit.FlexListAttribs.CircuitSelection.user_select && !comp.GraphProps.text_box.ConnectionList.covered_circuits.ContainsCircuit(attached_circ, prj)) {
                                    continue;
                                }

                                // A fresh dictionary per line, so attributes never leak between
                                // rows.
                                attributes = new Dictionary<string, string>();

                                // Only designated lines produce full nine-field rows; lines
                                // without a designation produce the short placeholder row in the
                                // else branch.
                                if (line.designation != null) {
                                    // An attribute is keyed by its id when present, otherwise by
                                    // its name; on duplicate keys the first value wins.
                                    foreach (FTComponent.ComponentAttribute a in line._f344f_) {
                                        if (a.id != null) {
                                            if (!attributes.ContainsKey(a.id)) {
                                                attributes.Add(a.id, a.value);
                                            }
                                        }
                                        else {
                                            if (!attributes.ContainsKey(a.name)) {
                                                attributes.Add(a.name, a.value);
                                            }
                                        }
                                    }

                                    string intCircID = attached_circ._f2e24_;
                                    if (string.IsNullOrEmpty(intCircID)) {
                                        intCircID = attached_circ.description;
                                    }
                                    if (string.IsNullOrEmpty(intCircID)) {
                                        intCircID = "";
                                    }

                                    // For sub-circuit lists whose wire has _f2858_ set, the row
                                    // starts from the connector at the other end of the line.
                                    FTConnector start_con = line.connector;
                                    if (!isAttached && line.Wire != null && line.Wire._f2858_) {
                                        start_con = line.connector.connection;
                                    }
                                    // Grouped components are replaced by their group root, so
                                    // identifiers come from the root and not from a member.
                                    FTComponent sourceComp = start_con.component;
                                    if (sourceComp._f38b5_) {
                                        sourceComp = sourceComp.GetGroupRoot();
                                    }
                                    // Circuit terminals are followed through nodes, and
                                    // FollowPotentialLinks may replace both the connector and the
                                    // component through the ref parameters.
                                    if (sourceComp.is_circuit_terminal) {
                                        FollowPotentialLinks(nodes, ref start_con, ref sourceComp);
                                    }
                                    // The start page ID is the _f2e25_ of the circuit stored under
                                    // the negated component ID, plus the first tab-separated part
                                    // of _f2f1_ when it holds a tab. For example, "A" and "3\tx"
                                    // give "A.3"; with no circuit found it stays empty.
                                    string circIDStart = "";
                                    if (components.ContainsKey(-sourceComp.ID) && components[-sourceComp.ID] is FTCircuit) {
                                        try {
                                            FTCircuit sc = (FTCircuit)components[-sourceComp.ID];
                                            circIDStart = sc._f2e25_;
                                            if (sourceComp._f2f1_ != null && sourceComp._f2f1_.Contains("\t")) {
                                                circIDStart = circIDStart + "." + sourceComp._f2f1_.Split("\t".ToCharArray())[0];
                                            }
                                        } catch {
                                        }
                                    }
                                    try {
                                        // For sub-circuit lists, if FirstEnd.target_id is among
                                        // FirstEnd._f342e_, the start connector is looked up by
                                        // that ID in attached_circ and then in components. The
                                        // replacement takes the connector's own component without
                                        // group-root or terminal handling, and circIDStart keeps
                                        // its value from above.
                                        if (!isAttached && line.Wire != null) {
                                            bool found = false;
                                            if (line.Wire.FirstEnd._f342e_ != null) {
                                                foreach (long conn_id in line.Wire.FirstEnd._f342e_) {
                                                    if (line.Wire.FirstEnd.target_id == conn_id) {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (found) {
                                                var new_start_con = attached_circ._ff33_(line.Wire.FirstEnd.target_id);
                                                if (new_start_con == null && components.ContainsKey(line.Wire.FirstEnd.target_id) && components[line.Wire.FirstEnd.target_id] is FTConnector) {
                                                    new_start_con = (FTConnector)components[line.Wire.FirstEnd.target_id];
                                                }
                                                if (new_start_con != null) {
                                                    start_con = new_start_con;
                                                    sourceComp = new_start_con.component;
                                                }
                                            }
                                        }
                                    } catch {
                                    }

                                    // Identifiers are taken only after every replacement above, so
                                    // they describe the final start connector and component.
                                    string compIDStart = sourceComp._f38af_();
                                    string conIDStart = start_con._f398f_();

                                    // The end is the connector joined to the final start
                                    // connector, and it then goes through the same steps as the
                                    // start.
                                    FTConnector end_con = start_con.connection;
                                    FTComponent targetComp = end_con.component;
                                    if (targetComp._f38b5_) {
                                        targetComp = targetComp.GetGroupRoot();
                                    }
                                    if (targetComp.is_circuit_terminal) {
                                        FollowPotentialLinks(nodes, ref end_con, ref targetComp);
                                    }
                                    string circIDEnd = "";
                                    if (components.ContainsKey(-targetComp.ID) && components[-targetComp.ID] is FTCircuit) {
                                        try {
                                            FTCircuit tc = (FTCircuit)components[-targetComp.ID];
                                            circIDEnd = tc._f2e25_;
                                            if (targetComp._f2f1_ != null && targetComp._f2f1_.Contains("\t")) {
                                                circIDEnd = circIDEnd + "." + targetComp._f2f1_.Split("\t".ToCharArray())[0];
                                            }
                                        } catch {
                                        }
                                    }
                                    // Mirrors the start-end lookup, using SecondEnd and
                                    // attached_circ for the end connector.
                                    try {
                                        if (!isAttached && line.Wire != null) {
                                            bool found = false;
                                            if (line.Wire.SecondEnd._f342e_ != null) {
                                                foreach (long conn_id in line.Wire.SecondEnd._f342e_) {
                                                    if (line.Wire.SecondEnd.target_id == conn_id) {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (found) {
                                                var new_end_con = attached_circ._ff33_(line.Wire.SecondEnd.target_id);
                                                if (new_end_con == null && components.ContainsKey(line.Wire.SecondEnd.target_id) && components[line.Wire.SecondEnd.target_id] is FTConnector) {
                                                    new_end_con = (FTConnector)components[line.Wire.SecondEnd.target_id];
                                                }
                                                if (new_end_con != null) {
                                                    end_con = new_end_con;
                                                    targetComp = new_end_con.component;
                                                }
                                            }
                                        }
                                    } catch {
                                    }

                                    string compIDEnd = targetComp._f38af_();
                                    string conIDEnd = end_con._f398f_();

                                    bool isFromWire = line.Wire._f2858_;
                                    if (line.center) {
                                        isFromWire = false;
                                    }

                                    // A swap exchanges the page, component and connector
                                    // identifiers of the two ends together, so the row reads from
                                    // the other end while each triple stays consistent.
                                    if ((line.GraphProps._f3452_ && line.flip_ends) || (isFromWire && line.center)) {
                                        string t = circIDStart;
                                        string t1 = compIDStart;
                                        string t2 = conIDStart;
                                        circIDStart = circIDEnd;
                                        compIDStart = compIDEnd;
                                        conIDStart = conIDEnd;
                                        circIDEnd = t;
                                        compIDEnd = t1;
                                        conIDEnd = t2;
                                    }

                                    // A row is kept if at least one end has an identifier. The
                                    // counter only advances for rows added to both lists, so
                                    // positions stay contiguous and match attrbuteLists indices.
                                    if (!string.IsNullOrEmpty(compIDStart) || !string.IsNullOrEmpty(compIDEnd)) {
                                        string str = string.Format("{0:D8}", node_counter++);
                                        // Field layout, by split index: 0 position, 1 designation,
                                        // 2 translated description, 3 to 5 start page, component
                                        // and connector, 6 to 8 end page, component and connector.
                                        // The template cells ext-comp-* read fields 3 to 5 and
                                        // int-comp-* read fields 6 to 8.
                                        connList.Add(str + "\t" + TrimTabs(line.designation) + "\t" + TrimTabs(line.DKI._f3912_(translations)) + "\t" + circIDStart + "\t" + TrimTabs(compIDStart) + "\t" + TrimTabs(conIDStart) + "\t" + circIDEnd + "\t" + TrimTabs(compIDEnd) + "\t" + TrimTabs(conIDEnd));
                                        attrbuteLists.Add(attributes);
                                        attributes = new Dictionary<string, string>();
                                    }
                                }
                                else {
                                    string s = "-";
                                    // Rows for lines with no designation get a key starting with
                                    // "zz" before their position so that an ordinal sort puts them
                                    // after the zero-padded numbered rows. They carry only two
                                    // fields, so later cell filling treats them as short rows.
                                    connList.Add(string.Format("zz{0:D8}", node_counter++) + "\t" + s); // empty table cell with no desig.
                                    attrbuteLists.Add(attributes);
                                }
                            }

                            try {
                                // Rows are ordered by TabColumnComparer on column 4, the start
                                // component identifier in full rows. Each row is then renumbered
                                // from 1 and its attributes are moved with it. For example, if old
                                // row 2 sorts first, sortedAttributes[0] is attrbuteLists[1] and
                                // that row's first field becomes 00000001.
                                connList.Sort(new TabColumnComparer(4));
                                var sortedAttributes = new List<Dictionary<string, string>>(attrbuteLists.Count);
                                var sortedList = new List<string>(connList.Count);
                                for (int n = 0; n < connList.Count; n++) {
                                    var sa = connList[n].Split("\t".ToCharArray());
                                    // The leading field is the 1-based position assigned when the
                                    // row was built, so it indexes back into attrbuteLists after
                                    // sorting; the "zz" of rows without a designation is trimmed
                                    // off first.
                                    int idx = int.Parse(sa[0].TrimStart('z'));
                                    sortedAttributes.Add(attrbuteLists[idx - 1]);
                                    sa[0] = string.Format("{0:D8}", n + 1);
                                    sortedList.Add(string.Join("\t", sa));
                                }
                                attrbuteLists = sortedAttributes;
                                connList = sortedList;
                            } catch {
                                // The fallback sorts connList alone as whole strings and keeps the
                                // old position fields; attrbuteLists stays in build order.
                                connList.Sort();
                            }

                            bool change_count = false;
                            // row_count holds the full row count before paging trims the list, so
                            // the caller sees the total, not the size of the current page.
                            comp.GraphProps.text_box.ConnectionList.row_count = connList.Count;
                            // rows_per_page of zero or less disables paging, and
                            // ref_circ.list_page_index picks the page shown.
                            if (comp.GraphProps.text_box.ConnectionList.rows_per_page > 0) {
                                if (ref_circ.list_page_index > 0) {
                                    // Drops the rows of the earlier pages: on page list_page_index 2
                                    // with 20 rows per page (rows_per_page), rows 0-39 are removed. If fewer rows exist
                                    // the whole list is cleared. attrbuteLists is only trimmed in
                                    // the else branch, so after Clear it keeps its entries while
                                    // connList is empty.
                                    int removeCount = ref_circ.list_page_index * comp.GraphProps.text_box.ConnectionList.rows_per_page;
                                    if (removeCount > connList.Count) {
                                        connList.Clear();
                                    }
                                    else {
                                        connList.RemoveRange(0, removeCount);
                                        attrbuteLists.RemoveRange(0, removeCount);
                                    }
                                    // change_count records that earlier pages were dropped, which
                                    // later lets an empty page get placeholder components.
                                    change_count = true;
                                }
                                // After the earlier pages are dropped, at most rows_per_page rows are
                                // kept, one page.
                                // Both lists are cut at the same index so they stay
                                // aligned.
                                if (connList.Count > comp.GraphProps.text_box.ConnectionList.rows_per_page) {
                                    int end = connList.Count;
                                    int start = comp.GraphProps.text_box.ConnectionList.rows_per_page;
                                    connList.RemoveRange(start, end - start);
                                    attrbuteLists.RemoveRange(start, end - start);
                                }
                            }

                            // Absolute values are used, so a mirrored (negative) scale of the text
                            // box still gives positive table scales.
                            double dx = Math.Abs(comp.GraphProps.scale_x);
                            double dy = Math.Abs(comp.GraphProps.scale_y);
                            // The default template depends on the list kind: tube-list.xml for
                            // attached lists, wiring-list.xml otherwise. A template name set in
                            // the ConnectionList replaces it and is resolved against the same
                            // template folder.
                            string cl_filename = Path.Combine(SharedResources.TemplatePath, isAttached ? "tube-list.xml" : "wiring-list.xml");
                            try {
                                if (comp.GraphProps.text_box.ConnectionList.template != null) {
                                    cl_filename = Path.Combine(SharedResources.TemplatePath, comp.GraphProps.text_box.ConnectionList.template);
                                }
                            } catch {
                            }

                            FTCircuit tbl = null;

                            // tbl_inst_path is passed to TransDoc for header texts. tbl_inst_tag
                            // marks the template line where row repetition starts, and
                            // tbl_ident_tag marks the cell that receives the designation.
                            string tbl_inst_path = ref_circ._f2e4f_(prj);
                            string tbl_inst_tag = isAttached ? "template=\"tube-list\"" : "template=\"wiring-list\"";
                            string tbl_ident_tag = isAttached ? "content=\"tube-ident\"" : "content=\"wiring-ident\"";
                            // rect_index_cur is the connList row being written, or -1 when rows
                            // are not repeating. cell_index_cur is the template line index, and
                            // table_index_start is the line index that each repetition jumps back
                            // to.
                            int rect_index_cur = -1;
                            int cell_index_cur = 0;
                            int table_index_start = -1;

                            StringBuilder tbl_rows = new StringBuilder();
                            // This is a header grid of 4 rows by 64 columns that records
                            // translated header texts at header_row and header_col; it is
                            // serialized into ~TableHeader afterwards.
                            string[][] spannedContentCells = new string[4][];
                            // header_col is reset at each row start and counts closed or
                            // self-closing cells; header_row counts closed rows and never resets.
                            int header_col = 0;
                            int header_row = 0;
                            string[] strs = SharedResources.ReadTemplateLines(cl_filename);
                            using (var stream = new MemoryStream()) {

                                using (StreamWriter writer = new StreamWriter(stream)) {
                                    bool in_styles = false;
                                    // Tags are recognised by substring tests on each template
                                    // line, not by parsing XML.
                                    while (cell_index_cur < strs.Length) {
                                        string str = strs[cell_index_cur];

                                        if (str.Contains("<row ")) {
                                            header_col = 0;
                                        }

                                        if (str.Contains("</row>")) {
                                            ++header_row;
                                        }

                                        if (str.Contains("</cell>")) {
                                            ++header_col;
                                        }

                                        if (str.Contains("<cell ") && str.EndsWith("/>")) {
                                            ++header_col;
                                        }

                                        // The template's own styles section is dropped from its
                                        // opening tag through its closing tag, because a generated
                                        // styles section is written before the tables section
                                        // instead.
                                        if (in_styles && str.Contains("</section>")) {
                                            in_styles = false;
                                            ++cell_index_cur;
                                            continue;
                                        }
                                        else if (in_styles || str.Contains("<section type=\"styles\"")) {
                                            in_styles = true;
                                            ++cell_index_cur;
                                            continue;
                                        }

                                        // The first ~word outside a content attribute is
                                        // translated by TransDoc. The rowspan and colspan of the
                                        // previous template line (default 1) decide how many grid
                                        // cells are blanked before the text lands in the top-left
                                        // one. For example, rowspan 2 and colspan 3 at row 0,
                                        // column 1 blank [0..1][1..3], then set [0][1]. An empty
                                        // span value parses to 0, so then only the top-left cell
                                        // is set.
                                        if (str.Contains("~") && !str.Contains("content=\"~")) {
                                            var match = System.Text.RegularExpressions.Regex.Match(str, @"(~\w*)");
                                            if (match.Success && match.Groups.Count > 1) {
                                                var repl = SharedResources.TransDoc(match.Groups[1].ToString(), tbl_inst_path, false);
                                                str = str.Replace(match.Groups[1].ToString(), repl);

                                                int rect_index_prev = 1, cell_index_prev = 1;
                                                try {
                                                    if (cell_index_cur > 0 && strs[cell_index_cur - 1] != null) {
                                                        var mrs = System.Text.RegularExpressions.Regex.Match(strs[cell_index_cur - 1], @"rowspan=""(\d*)""");
                                                        if (mrs.Success && mrs.Groups.Count > 1) {
                                                            Int32.TryParse(mrs.Groups[1].ToString(), out rect_index_prev);
                                                        }

                                                        var mcs = System.Text.RegularExpressions.Regex.Match(strs[cell_index_cur - 1], @"colspan=""(\d*)""");
                                                        if (mcs.Success && mcs.Groups.Count > 1) {
                                                            Int32.TryParse(mcs.Groups[1].ToString(), out cell_index_prev);
                                                        }
                                                    }
                                                } catch {
                                                }
                                                for (int n = 0; n < rect_index_prev; n++) {
                                                    if (spannedContentCells[header_row + n] == null) {
                                                        spannedContentCells[header_row + n] = new string[64];
                                                    }
                                                    for (int k = 0; k < cell_index_prev; k++) {
                                                        spannedContentCells[header_row + n][header_col + k] = "";
                                                    }
                                                }
                                                spannedContentCells[header_row][header_col] = repl;
                                            }
                                        }

                                        // Writes two styles, head and default, from the list
                                        // settings, with colours written as 8-digit ARGB hex. Both
                                        // use the fixed height 8, which the table scale below
                                        // stretches to the configured font size.
                                        if (str.Contains("<section type=\"tables\"")) {
                                            writer.WriteLine("<section type=\"styles\">");

                                            StringBuilder sw = new StringBuilder();
                                            writer.Write("<style name=\"head\" ");
                                            sw.Append("font=\"" + listSettings.font_name + "\" ");
                                            sw.Append("height=\"8\" ");
                                            sw.Append("style=\"" + XMLInOut.FontStyleToString(listSettings.font_style) + "\" ");
                                            sw.Append("color=\"" + string.Format("#{0:X8}", listSettings.fore_color.ToArgb()) + "\" ");
                                            sw.Append("fill-color=\"" + string.Format("#{0:X8}", listSettings.header_bg_color.ToArgb()) + "\" ");
                                            sw.Append("grid-color=\"" + string.Format("#{0:X8}", listSettings.frame_color.ToArgb()) + "\" ");
                                            sw.Append("auto-wrap=\"true\" ");
                                            writer.Write(sw);
                                            writer.WriteLine("/>");

                                            sw = new StringBuilder();
                                            writer.Write("<style name=\"default\" ");
                                            sw.Append("font=\"" + listSettings.font_name + "\" ");
                                            sw.Append("height=\"8\" ");
                                            sw.Append("style=\"" + XMLInOut.FontStyleToString(listSettings.font_style) + "\" ");
                                            sw.Append("color=\"" + string.Format("#{0:X8}", listSettings.fore_color.ToArgb()) + "\" ");
                                            sw.Append("grid-color=\"" + string.Format("#{0:X8}", listSettings.frame_color.ToArgb()) + "\" ");
                                            sw.Append("auto-wrap=\"true\" ");
                                            writer.Write(sw);
                                            writer.WriteLine("/>");

                                            writer.WriteLine("</section>");
                                            writer.WriteLine(str);
                                            cell_index_cur++;
                                        }
                                        else {
                                            // With font_size 12, default_scale is 1.5, so a text
                                            // box scale_x of 2 gives exp-scale-x 3. line-space is
                                            // leading_above times the font size and cell-space is
                                            // leading_below times the font size; for example, 0.5
                                            // and 10 give a line-space of 5.
                                            if (str.Contains("<table ")) {
                                                // set table rendering properties
                                                var sz = new System.Drawing.SizeF((float)listSettings.font_size, (float)listSettings.font_size);
                                                double stretch_x = listSettings.leading_below * sz.Width;
                                                double stretch_y = listSettings.leading_above * sz.Height;
                                                double default_scale = listSettings.font_size / 8.0;
                                                // SharedResources.NumberFormat fixes the number format so
                                                // that the decimal separator in the XML does not
                                                // depend on the user's culture.
                                                str = str.Replace("<table ", "<table " + string.Format(SharedResources.NumberFormat, "exp-scale-x=\"{0}\" " + "exp-scale-y=\"{1}\" " + "line-space=\"{2}\" " + "cell-space=\"{3}\" ", dx * default_scale, dy * default_scale, stretch_y, stretch_x));
                                                writer.WriteLine(str);
                                                cell_index_cur++;
                                            }
                                            else {
                                                // Only the first line with the instance tag starts
                                                // repetition, and only when there are rows.
                                                // table_index_start is set to the line before it, so
                                                // the increment at the end of the loop brings each
                                                // later pass back to the tagged line itself.
                                                if (table_index_start < 0 && str.Contains(tbl_inst_tag) && connList != null && connList.Count > 0) {
                                                    rect_index_cur = 0;
                                                    table_index_start = cell_index_cur - 1;
                                                }

                                                // At each closing row the next data row starts. For
                                                // example, with 3 rows the block is written three
                                                // times; after the third closing row the index
                                                // reaches 3, repetition ends, and the rest of the
                                                // template follows once.
                                                if (rect_index_cur >= 0 && str.Contains("</row")) {
                                                    if ((++rect_index_cur) >= connList.Count) {
                                                        rect_index_cur = -1;
                                                    }
                                                    else {
                                                        cell_index_cur = table_index_start;
                                                    }
                                                }

                                                // Inside a repeated block, each content cell's
                                                // marker (# unless the line has a var attribute) is
                                                // replaced with the value its content type selects.
                                                if (rect_index_cur >= 0) {
                                                    var split = connList[rect_index_cur].Split("\t".ToCharArray());
                                                    // Placeholder rows have two fields: the ident cell
                                                    // gets "-", ~ cells get nothing from their empty
                                                    // attributes, and other cells are blanked by the
                                                    // final else, since these rows have fewer than nine
                                                    // fields.
                                                    if (split.Length > 1) {
                                                        string marker = "#";
                                                        if (str.Contains("var=\"")) {
                                                            var match = System.Text.RegularExpressions.Regex.Match(str, @"var\s*=\s*""(.*?)""");
                                                            if (match.Success && match.Groups.Count > 1) {
                                                                marker = match.Groups[1].ToString();
                                                            }
                                                        }

                                                        if (str.Contains("content=\"")) {
                                                            // The designation is XML-escaped for the template,
                                                            // while tbl_rows receives it raw after a newline. So
                                                            // ~TableRows becomes one line per row, starting with
                                                            // a leading newline, and later cells append
                                                            // tab-separated values.
                                                            if (str.Contains(tbl_ident_tag)) {
                                                                str = str.Replace(marker, System.Security.SecurityElement.Escape(split[1]));
                                                                tbl_rows.Append("" + '\n');
                                                                tbl_rows.Append(split[1]);
                                                            }
                                                            else if (str.Contains("content=\"~")) {
                                                                // The whole content value, tilde included, is the
                                                                // lookup key, so content="~Color" reads
                                                                // attributes["~Color"]; a missing key gives an empty
                                                                // cell.
                                                                string ct = "";
                                                                var rowAttributes = attrbuteLists[rect_index_cur];
                                                                var mc = System.Text.RegularExpressions.Regex.Match(str, @"content\s*=\s*""(.*?)""");
                                                                if (mc.Success && mc.Groups.Count > 1) {
                                                                    string key = mc.Groups[1].ToString();
                                                                    if (rowAttributes.ContainsKey(key)) {
                                                                        ct = rowAttributes[key];
                                                                    }
                                                                }
                                                                tbl_rows.Append("" + '\t' + ct);
                                                                str = str.Replace(marker, ct);
                                                            }
                                                            else if (split.Length > 8) {
                                                                // Leading spaces and zeros are trimmed from the
                                                                // position, so 00000012 shows as 12. The position is
                                                                // not written to tbl_rows.
                                                                if (str.Contains("content=\"item-pos\"")) {
                                                                    str = str.Replace(marker, split[0].TrimStart(" 0".ToCharArray()));
                                                                }
                                                                if (str.Contains("content=\"comp-descr\"")) {
                                                                    str = str.Replace(marker, System.Security.SecurityElement.Escape(split[2]));
                                                                    tbl_rows.Append("" + '\t' + split[2]);
                                                                }
                                                                if (str.Contains("content=\"ext-comp-page\"")) {
                                                                    str = str.Replace(marker, System.Security.SecurityElement.Escape(split[3]));
                                                                    tbl_rows.Append("" + '\t' + split[3]);
                                                                }
                                                                if (str.Contains("content=\"ext-comp-ident\"")) {
                                                                    str = str.Replace(marker, System.Security.SecurityElement.Escape(split[4]));
                                                                    tbl_rows.Append("" + '\t' + split[4]);
                                                                }
                                                                if (str.Contains("content=\"ext-comp-con\"")) {
                                                                    str = str.Replace(marker, System.Security.SecurityElement.Escape(split[5]));
                                                                    tbl_rows.Append("" + '\t' + split[5]);
                                                                }
                                                                if (str.Contains("content=\"int-comp-page\"")) {
                                                                    str = str.Replace(marker, System.Security.SecurityElement.Escape(split[6]));
                                                                    tbl_rows.Append("" + '\t' + split[6]);
                                                                }
                                                                if (str.Contains("content=\"int-comp-ident\"")) {
                                                                    str = str.Replace(marker, System.Security.SecurityElement.Escape(split[7]));
                                                                    tbl_rows.Append("" + '\t' + split[7]);
                                                                }
                                                                if (str.Contains("content=\"int-comp-con\"")) {
                                                                    str = str.Replace(marker, System.Security.SecurityElement.Escape(split[8]));
                                                                    tbl_rows.Append("" + '\t' + split[8]);
                                                                }
                                                            }
                                                            else {
                                                                str = str.Replace(marker, "");
                                                            }
                                                            // The var attribute is stripped once its marker has
                                                            // been replaced.
                                                            str = System.Text.RegularExpressions.Regex.Replace(str, @"var\s*=\s*"".*?""", ""); // don't need "var" in rendered circuit anymore
                                                        }
                                                    }
                                                }
                                                else {
                                                    // only process first table, but remove variable references from other tables
                                                    if (str.Contains("content=\"")) {
                                                        // Lines outside the repeated block lose their var
                                                        // attributes, so no table renders leftover variable
                                                        // references.
                                                        str = System.Text.RegularExpressions.Regex.Replace(str, @"var\s*=\s*"".*?""", "");
                                                    }
                                                }
                                                writer.WriteLine(str);
                                                if (++cell_index_cur >= strs.Length) break;
                                            }
                                        }
                                    }
                                    // The buffer must reach the MemoryStream before rewinding.
                                    // Disposing the writer would also close the stream, which is
                                    // why rendering happens inside this using block.
                                    writer.Flush();

                                    stream.Position = 0;
                                    // If rendering or import fails, tbl stays null and only the
                                    // two list attributes are set on comp.
                                    var parser = new FTTable.TableRenderer();
                                    var compressed = parser.Render(stream, false);
                                    if (compressed != null) {
                                        var xmlInOut = new XMLInOut(null);
                                        xmlInOut._f475c_ = true;
                                        if (xmlInOut.open_stream(compressed)) {
                                            tbl = xmlInOut.Import_FT2(null, null);
                                        }
                                    }
                                }
                            }

                            // Grid rows are joined by newlines and cells by tabs. Output stops at
                            // the first empty row slot, and each row stops at its first unset
                            // cell. For example, a row holding "" then "Name" gives a tab followed
                            // by Name.
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0; i < spannedContentCells.Length; i++) {
                                if (spannedContentCells[i] == null) break;
                                for (int k = 0; k < spannedContentCells[i].Length; k++) {
                                    if (spannedContentCells[i][k] == null) break;
                                    if (k > 0) sb.Append("" + '\t');
                                    sb.Append(spannedContentCells[i][k]);
                                }
                                sb.Append('\n');
                            }
                            // Both attributes are written even when no table circuit was produced.
                            comp.SetAttribute("~TableHeader", sb.ToString(), "");
                            comp.SetAttribute("~TableRows", tbl_rows.ToString(), "");
                            if (tbl != null) {
                                // An emptied page (earlier pages dropped and no rows left)
                                // replaces the rendered components with a terminal marked
                                // IsNEPComponent whose group holds one new plain component. The
                                // table circuit then holds just these two.
                                if (change_count && connList.Count < 1) {
                                    FTComponent compt = new FTComponent(FTObject.ObjectType.Terminal);
                                    compt.IsNEPComponent = true;
                                    FTComponent comp1 = new FTComponent(FTObject.ObjectType.Component);
                                    compt._f388a_ = new ComponentList<FTComponent>(1, comps._fea7_);
                                    compt._f388a_.Add(comp1);
                                    comp1.GroupParent = compt;
                                    tbl.Components = new ComponentList<FTComponent>(2, comps._fea7_);
                                    tbl.Components.Add(comp1);
                                    tbl.Components.Add(compt);
                                }
                                // newcomps gains entries only through this call.
                                _f2f9b_(ref_circ, newcomps, comp, dx, dy, tbl, false);
                            }
                        }
                    } catch {
                    }
                }

                // Appended only once all components are done, so a cancellation return never
                // leaves comps partly extended.
                if (newcomps.Count > 0) {
                    comps.AddRange(newcomps);
                }

            } catch {
            }

            // The same list instance passed in is returned, also when an outer error was
            // swallowed.
            return comps;
        }
    }
}
