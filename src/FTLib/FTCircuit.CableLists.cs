/*
 * Builds cable-list tables for a circuit page. For each component whose text box is a cable list,
 * it gathers the cable components of the project or page, resolves each wire's two end components
 * to identifiers, and turns the result into tab-separated rows. The rows are paged and merged into
 * the cable-list.xml template by repeating its row block once per row. The template is then
 * rendered by FTTable.TableRenderer and imported back as a temporary circuit through XMLInOut.
 * That circuit goes to _f2f9b_ together with a shared new_comps list, whose contents are appended
 * to the input list only after all tables are processed. Components, lines, connectors and
 * circuits are all looked up in the objects hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace FTLib {
    public partial class FTCircuit {
        #region GenerateCableList
        /// <summary>
        /// Returns comps, extended by whatever the per-table rendering added, or null when worker
        /// reports a cancellation. objects must map component IDs to components, line IDs to
        /// FTLine, connector IDs to FTConnector and negated component IDs to circuits, as read
        /// below. prj and worker may be null, since the code checks both before use.
        /// </summary>
        private static ComponentList<FTComponent> _f2fc2_(ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, Hashtable objects, SharedResources.TranslationTable translations, BackgroundWorker worker) {
            // Placeholder written into the ident column of a row whose cable component is missing
            // or has no designation.
            const string NO_IDENT = "-";
            // With the "zz" prefix and D8 format this gives the sort field "zz99999999" for such
            // rows, while normal rows get zero-padded numbers starting at "00000001".
            const int LAST_SORT_INDEX = 99999999;

            try {
                // ARGB value of the shared red brush, used later as the fill colour of wire-number
                // cells on rows flagged in warning_ident.
                int argb = SharedResources.RedBrush.Color.ToArgb();
                // Maps the ID of each component of type _e160_ that has a non-null _e160_ to the
                // circuit that holds it; these IDs are the cables that can appear in a list.
                Dictionary<long, FTCircuit> circuits = new Dictionary<long, FTCircuit> ();
                // Maps a cable-map table's source_id to the circuit holding that table; only the
                // first circuit seen for a source_id is kept, and source_id values of zero or
                // below are ignored.
                Dictionary<long, FTCircuit> maps = new Dictionary<long, FTCircuit>();
                // Other project circuits are scanned only when prj has a circuit collection and
                // _f2dc7_ accepts ref_circ; otherwise only ref_circ contributes cables and maps.
                bool in_project = prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ);
                if (in_project) {
                    foreach (FTCircuit circ in prj._f4252_) {
                        // ref_circ is skipped here because it is scanned separately below, so its
                        // components are not added twice.
                        if (circ != ref_circ) {
                            foreach (FTComponent comp in circ.Components) {
                                if (comp.ObjType == FTObject.ObjectType._e160_ && comp._e160_ != null) {
                                    // Dictionary.Add throws on a repeated component ID; the outer
                                    // catch then returns comps without any table being built.
                                    circuits.Add(comp.ID, circ);
                                } else if (comp.ObjType == FTObject.ObjectType.Table && comp.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType.CableMap && comp.GraphProps.text_box.CableMap != null) {
                                    if (comp.GraphProps.text_box.CableMap.source_id > 0 && !maps.ContainsKey(comp.GraphProps.text_box.CableMap.source_id)) {
                                        maps.Add(comp.GraphProps.text_box.CableMap.source_id, circ);
                                    }
                                }
                            }
                        }
                    }
                }

                // The reference page is scanned unconditionally, so a page outside any project
                // still lists its own cables.
                foreach (FTComponent comp in ref_circ.Components) {
                    if (comp.ObjType == FTObject.ObjectType._e160_ && comp._e160_ != null) {
                        circuits.Add(comp.ID, ref_circ);
                    } else if (comp.ObjType == FTObject.ObjectType.Table && comp.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType.CableMap && comp.GraphProps.text_box.CableMap != null) {
                        // Because project circuits are scanned first, a cable map on another
                        // circuit wins over one on ref_circ for the same source_id.
                        if (comp.GraphProps.text_box.CableMap.source_id > 0 && !maps.ContainsKey(comp.GraphProps.text_box.CableMap.source_id)) {
                            maps.Add(comp.GraphProps.text_box.CableMap.source_id, ref_circ);
                        }
                    }
                }

                // Snapshot of the collected cable-component IDs; it is passed to _f2fc8_, whose
                // result sets the order in which cables are visited for every table.
                long[] circuit_keys = new long[circuits.Keys.Count];
                circuits.Keys.CopyTo(circuit_keys, 0);
                // Components produced for all tables collect here and are added to comps only
                // after the loop, so comps is not modified while it is being enumerated.
                ComponentList<FTComponent> new_comps = new ComponentList<FTComponent>();
                foreach (FTComponent comp in comps) {
                    // An exception while building one table abandons only that table; the loop
                    // moves on to the next component.
                    try {
                        if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsCableList && comp.GraphProps.text_box.CableList != null) {
                            // Cancellation is checked once per cable-list table, before any work
                            // on it. Returning null skips the final AddRange, so tables already
                            // processed contribute nothing.
                            if (worker != null && worker.CancellationPending)
                                return null;

                            // When circuit_ids (circuit IDs) is set, titles is rebuilt from it as
                            // page names; otherwise, if only titles is set, the IDs are recovered
                            // from the names below. The two lists are kept in step either way.
                            if (comp.GraphProps.text_box.CableList.covered_circuits.circuit_ids != null) {
                                // An existing titles list is cleared rather than replaced, so its
                                // contents are rebuilt from circuit_ids on every call.
                                if (comp.GraphProps.text_box.CableList.covered_circuits.titles == null) {
                                    comp.GraphProps.text_box.CableList.covered_circuits.titles = new List<string>();
                                } else {
                                    comp.GraphProps.text_box.CableList.covered_circuits.titles.Clear();
                                }
                                if (prj != null && prj._f4252_ != null) {
                                    foreach (FTCircuit circ in prj._f4252_) {
                                        // A failure while reading one circuit's path skips that
                                        // circuit only.
                                        try {
                                            if (comp.GraphProps.text_box.CableList.covered_circuits.circuit_ids.Contains(circ.ID)) {
                                                comp.GraphProps.text_box.CableList.covered_circuits.titles.Add(prj._f4252_.GetDottedPagePath(circ));
                                            }
                                        } catch { }
                                    }
                                }
                                try {
                                    // ref_circ's title is added from _f2e24_ only when it is
                                    // outside the project, since project circuits were already
                                    // covered by the loop above.
                                    if ((prj == null || !prj._f2dc7_(ref_circ)) && comp.GraphProps.text_box.CableList.covered_circuits.circuit_ids.Contains(ref_circ.ID)) {
                                        comp.GraphProps.text_box.CableList.covered_circuits.titles.Add(ref_circ._f2e24_);
                                    }
                                } catch { }
                            } else if (comp.GraphProps.text_box.CableList.covered_circuits.titles != null) {
                                // A fresh ID list is created, so IDs are recomputed from the
                                // current titles rather than appended to old ones.
                                comp.GraphProps.text_box.CableList.covered_circuits.circuit_ids = new List<long>();
                                if (prj != null && prj._f4252_ != null) {
                                    foreach (FTCircuit circ in prj._f4252_) {
                                        try {
                                            // A page matches on either of the two names produced
                                            // by GetDottedPagePath and GetDottedPath, so lists stored under either
                                            // form resolve.
                                            if (comp.GraphProps.text_box.CableList.covered_circuits.titles.Contains(prj._f4252_.GetDottedPagePath(circ))) {
                                                comp.GraphProps.text_box.CableList.covered_circuits.circuit_ids.Add(circ.ID);
                                            } else if (comp.GraphProps.text_box.CableList.covered_circuits.titles.Contains(prj._f4252_.GetDottedPath(circ))) {
                                                comp.GraphProps.text_box.CableList.covered_circuits.circuit_ids.Add(circ.ID);
                                            }
                                        } catch { }
                                    }
                                }
                                try {
                                    // For a page outside the project, either its _f2e24_ or its
                                    // description may match a stored title.
                                    if ((prj == null || !prj._f2dc7_(ref_circ)) && (comp.GraphProps.text_box.CableList.covered_circuits.titles.Contains(ref_circ._f2e24_) || comp.GraphProps.text_box.CableList.covered_circuits.titles.Contains(ref_circ.description))) {
                                        comp.GraphProps.text_box.CableList.covered_circuits.circuit_ids.Add(ref_circ.ID);
                                    }
                                } catch { }
                            }
                            // Everything below reads the list settings through this local alias.
                            CableList fT_CableList = comp.GraphProps.text_box.CableList;
                            {
                                // rows, row_attributes and warning_ident are parallel lists: entry
                                // i of each belongs to the same output row.
                                List<string> rows = new List<string>();
                                // The capacity is only a hint; a cable may yield several rows or
                                // none.
                                List<Dictionary<string, string>> row_attributes = new List<Dictionary<string, string>>(circuits.Count);
                                List<bool> warning_ident = new List<bool>();
                                // Numbering runs across all cables of this table, so the first row
                                // of the second cable continues after the last row of the first.
                                int sort_index = 1;
                                // Each key is read twice from objects: the positive ID gives the
                                // cable component, and the negated ID gives the circuit it sits
                                // on, which the selection filter below compares against ref_circ
                                // and the list's settings.
                                foreach (long comp_key in _f2fc8_(circuit_keys, objects)) {
                                    FTComponent cable_comp = (FTComponent)objects[comp_key];
                                    FTCircuit circuit = (FTCircuit)objects[-comp_key];

                                    // Filter: only the active page, or only pages selected in the
                                    // list's settings, depending on selection.
                                    if (fT_CableList.covered_circuits.selection == FlexListAttribs.CircuitSelection.this_circuit && circuit != ref_circ)
                                        continue;
                                    else if (fT_CableList.covered_circuits.selection == FlexListAttribs.CircuitSelection.user_select && !fT_CableList.covered_circuits.ContainsCircuit(circuit, prj))
                                        continue;

                                    // Attribute values of the cable, keyed by the attribute id
                                    // when present and otherwise by its name; on a repeated key
                                    // the first value is kept. Only the cable's first emitted row
                                    // receives this dictionary, and later rows get empty ones, so
                                    // attribute columns appear once per cable.
                                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                                    if (cable_comp != null && cable_comp.designation != null) {
                                        for (int k = 0; k < cable_comp._f344f_.Length; k++) {
                                            if (cable_comp._f344f_[k].id != null) {
                                                if (!dictionary.ContainsKey(cable_comp._f344f_[k].id)) {
                                                    dictionary.Add(cable_comp._f344f_[k].id, cable_comp._f344f_[k].value);
                                                }
                                            } else {
                                                if (!dictionary.ContainsKey(cable_comp._f344f_[k].name)) {
                                                    dictionary.Add(cable_comp._f344f_[k].name, cable_comp._f344f_[k].value);
                                                }
                                            }
                                        }

                                        // The cable-map page is shown by circuit_number, then the
                                        // description, else left empty.
                                        string map_page = "";
                                        // A cable without a matching cable map, or whose map entry
                                        // is null, leaves map_page empty.
                                        if (maps.ContainsKey(cable_comp.ID)) {
                                            FTCircuit cable_map = maps[cable_comp.ID];
                                            if (cable_map != null) {
                                                // Example: circuit_number "5" gives map page "5"; an
                                                // empty number with description "Power" gives
                                                // "Power".
                                                map_page = cable_map.circuit_number;
                                                if (string.IsNullOrEmpty(map_page))
                                                    map_page = cable_map.description;
                                                if (string.IsNullOrEmpty(map_page))
                                                    map_page = "";
                                            }
                                        }
                                        // num counts the entries of every linked component's wires
                                        // list whose _f196b_ is positive and resolves to an FTLine
                                        // in objects. main_wire is not part of this count.
                                        // Example: two linked components with 3 and 2 such wires
                                        // give num 5.
                                        int num = 0;
                                        foreach (FTComponent.CableLinks.CableLink ss in cable_comp._e160_.cables) {
                                            if (objects.ContainsKey(ss._fd30_) && objects[ss._fd30_] is FTComponent) {
                                                FTComponent comp_z = (FTComponent)objects[ss._fd30_];
                                                if (comp_z.Cable != null && comp_z.Cable.wires != null) {
                                                    foreach (FTComponent.WireGroup.WireGroupEntry wire in comp_z.Cable.wires) {
                                                        if (wire._f196b_ > 0 && objects.ContainsKey(wire._f196b_) && objects[wire._f196b_] is FTLine) {
                                                            num++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Cable-level columns (designation, _f2450_, num,
                                        // translated description and map page) are filled only on
                                        // the first emitted row of each cable; following rows
                                        // leave them blank.
                                        bool first_row = true;
                                        // Wires are grouped by their external and internal
                                        // identifier pair, joined with a tab. Each distinct pair
                                        // becomes at most one row, so several wires between the
                                        // same two components share a row.
                                        Dictionary<string, List<FTComponent.WireGroup.WireGroupEntry>> ident_pairs = new Dictionary<string, List<FTComponent.WireGroup.WireGroupEntry>>();
                                        foreach (FTComponent.CableLinks.CableLink ss in cable_comp._e160_.cables) {
                                            if (objects.ContainsKey(ss._fd30_) && objects[ss._fd30_] is FTComponent) {
                                                FTComponent comp_z = (FTComponent)objects[ss._fd30_];
                                                // These are declared per linked component, not per
                                                // wire, so when _f38af_ returns null the value from
                                                // the previous wire of the same component carries
                                                // over.
                                                string ext_ident = "";
                                                string int_ident = "";
                                                // A linked component contributes only when its Cable
                                                // has a wires list or a main_wire.
                                                if (comp_z.Cable != null && (comp_z.Cable.wires != null || comp_z.Cable.main_wire != null)) {
                                                    // wires is only null-checked with _f3908_ in the
                                                    // condition above; a null wires list starts empty here.
                                                    List<FTComponent.WireGroup.WireGroupEntry> wires = comp_z.Cable.wires != null ? new List<FTComponent.WireGroup.WireGroupEntry>(comp_z.Cable.wires) : new List<FTComponent.WireGroup.WireGroupEntry>();
                                                    if (comp_z.Cable.main_wire != null) {
                                                        // main_wire is appended to the copy, so the cable's
                                                        // own wires list is left unchanged.
                                                        wires.Add(comp_z.Cable.main_wire);
                                                    }
                                                    foreach (FTComponent.WireGroup.WireGroupEntry wire in wires) {
                                                        // Entries whose _f196b_ is not positive or does not
                                                        // resolve to an FTLine are skipped and add no pair.
                                                        if (wire._f196b_ > 0L && objects.ContainsKey(wire._f196b_) && objects[wire._f196b_] is FTLine) {
                                                            FTLine line = (FTLine)objects[wire._f196b_];
                                                            if (line.Wire != null) {
                                                                // Internal end: _f2858_ decides which side of the
                                                                // line's connector pair is taken. If the wire entry
                                                                // names a different connector for that side (_f3905_
                                                                // when _f2858_ is set, otherwise _f3906_) and
                                                                // objects holds it as an FTConnector, that
                                                                // connector's component is used instead.
                                                                FTComponent comp_r = line.Wire._f2858_ ? line.connector.component : line.connector.connection.component;
                                                                if (line.Wire._f2858_ && wire._f3905_ != line.connector.ID && objects.ContainsKey(wire._f3905_)) {
                                                                    FTConnector connector = objects[wire._f3905_] as FTConnector;
                                                                    if (connector != null) {
                                                                        comp_r = connector.component;
                                                                    }
                                                                } else if (!line.Wire._f2858_ && wire._f3906_ != line.connector.connection.ID && objects.ContainsKey(wire._f3906_)) {
                                                                    FTConnector connector = objects[wire._f3906_] as FTConnector;
                                                                    if (connector != null) {
                                                                        comp_r = connector.component;
                                                                    }
                                                                }
                                                                // When _f38b5_ is set, the reported component is
                                                                // whatever GetGroupRoot returns.
                                                                if (comp_r._f38b5_) {
                                                                    comp_r = comp_r.GetGroupRoot();
                                                                }

                                                                // When the end's target_id is listed in its own
                                                                // _f342e_, that connector's component overrides the
                                                                // end found above.
                                                                bool b_1 = false;
                                                                // b_1 is set only when target_id occurs in _f342e_;
                                                                // a null _f342e_ leaves b_1 false, and the end found
                                                                // above stands.
                                                                if (line.Wire.FirstEnd._f342e_ != null) {
                                                                    foreach (long id in line.Wire.FirstEnd._f342e_) {
                                                                        if (line.Wire.FirstEnd.target_id == id) {
                                                                            b_1 = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (b_1) {
                                                                    // The override applies only if target_id resolves to
                                                                    // an FTConnector; otherwise the earlier end is kept
                                                                    // even though b_1 is set.
                                                                    if (objects.ContainsKey(line.Wire.FirstEnd.target_id) && objects[line.Wire.FirstEnd.target_id] is FTConnector) {
                                                                        comp_r = ((FTConnector)objects[line.Wire.FirstEnd.target_id]).component;
                                                                        if (comp_r._f38b5_) {
                                                                            comp_r = comp_r.GetGroupRoot();
                                                                        }
                                                                    }
                                                                }

                                                                if (comp_r != null) {
                                                                    // A null identifier from _f38af_ leaves int_ident
                                                                    // unchanged.
                                                                    string ident = comp_r._f38af_();
                                                                    if (ident != null) {
                                                                        int_ident = ident;
                                                                    }
                                                                }

                                                                // The external end mirrors the internal one: it
                                                                // takes the opposite side of the connector pair, and
                                                                // the wire entry's other connector field may
                                                                // override it.
                                                                FTComponent comp_z1 = line.Wire._f2858_ ? line.connector.connection.component : line.connector.component;
                                                                if (line.Wire._f2858_) {
                                                                    FTConnector connector = null;
                                                                    if (wire._f3906_ != line.connector.connection.ID && objects.ContainsKey(wire._f3906_)) {
                                                                        connector = objects[wire._f3906_] as FTConnector;
                                                                        if (connector != null) {
                                                                            comp_z1 = connector.component;
                                                                        }
                                                                    }
                                                                } else {
                                                                    FTConnector connector = null;
                                                                    if (wire._f3905_ != line.connector.ID && objects.ContainsKey(wire._f3905_)) {
                                                                        connector = objects[wire._f3905_] as FTConnector;
                                                                        if (connector != null) {
                                                                            comp_z1 = connector.component;
                                                                        }
                                                                    }
                                                                }
                                                                // As for the internal end, the group root is applied
                                                                // before the SecondEnd override and again after it.
                                                                if (comp_z1._f38b5_) {
                                                                    comp_z1 = comp_z1.GetGroupRoot();
                                                                }

                                                                bool b_2 = false;
                                                                if (line.Wire.SecondEnd._f342e_ != null) {
                                                                    foreach (long id in line.Wire.SecondEnd._f342e_) {
                                                                        if (line.Wire.SecondEnd.target_id == id) {
                                                                            b_2 = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (b_2) {
                                                                    if (objects.ContainsKey(line.Wire.SecondEnd.target_id) && objects[line.Wire.SecondEnd.target_id] is FTConnector) {
                                                                        comp_z1 = ((FTConnector)objects[line.Wire.SecondEnd.target_id]).component;
                                                                        if (comp_z1._f38b5_) {
                                                                            comp_z1 = comp_z1.GetGroupRoot();
                                                                        }
                                                                    }
                                                                }

                                                                // ext_ident stays empty when no identifier is found,
                                                                // which still yields a key such as "\tK1".
                                                                if (comp_z1 != null) {
                                                                    string ident = comp_z1._f38af_();
                                                                    if (ident != null) {
                                                                        ext_ident = ident;
                                                                    }
                                                                }
                                                                // Example: ext "X1" and int "K3" give the key
                                                                // "X1\tK3"; a second wire between the same
                                                                // components is added to that key's list instead of
                                                                // creating a new key.
                                                                if (!ident_pairs.ContainsKey(ext_ident + "\t" + int_ident))
                                                                    ident_pairs[ext_ident + "\t" + int_ident] = new List<FTComponent.WireGroup.WireGroupEntry>(1);
                                                                ident_pairs[ext_ident + "\t" + int_ident].Add(wire);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Repeats are blanked: an identifier equal to the one on
                                        // the previous key is emitted empty. Example: keys
                                        // "X1\tK1", "X1\tK2", "X2\tK2" give rows (X1,K1), (,K2),
                                        // (X2,). last_ext and last_int start empty, so an empty
                                        // identifier stays blank.
                                        string last_ext = "";
                                        string last_int = "";
                                        foreach (string comb in ident_pairs.Keys) {
                                            // Split yields exactly two parts as long as neither
                                            // identifier contains a tab.
                                            string[] ab = comb.Split('\t');
                                            string ident = ab[0];
                                            string int_ident = ab[1];
                                            if (ident == last_ext)
                                                ident = "";
                                            else
                                                last_ext = ab[0];
                                            if (int_ident == last_int)
                                                int_ident = "";
                                            else
                                                last_int = ab[1];
                                            // A key whose two parts both end up empty, such as
                                            // "\t" from a wire with no identifiers at either end,
                                            // produces no row and does not use a sort index or
                                            // clear first_row.
                                            if (!string.IsNullOrEmpty(ident) || !string.IsNullOrEmpty(int_ident)) {
                                                string fb = string.Format("{0:D8}", sort_index++);
                                                // Field order: sort key, designation, _f2450_, num,
                                                // translated DKI text, external ident, internal
                                                // ident, map page. The template loop reads them by
                                                // index 1 to 7. SecurityElement.Escape turns XML
                                                // special characters such as < and & into entities
                                                // and leaves tabs intact, so the row can still be
                                                // split and placed into the XML template.
                                                rows.Add(System.Security.SecurityElement.Escape(fb + "\t" + (first_row ? TrimTabs(cable_comp.designation) : "") + "\t" + (first_row ? cable_comp._e160_._f2450_.ToString() : "") + "\t" + (first_row ? num.ToString() : "") + "\t" + (first_row ? TrimTabs(cable_comp.DKI._f3912_(translations)) : "") + "\t" + ident + "\t" + int_ident + "\t" + (first_row ? map_page : "")));
                                                row_attributes.Add(dictionary);

                                                // A row is flagged when more wires were found than
                                                // _f2450_, which later colours its wire-number and
                                                // used-wire-number cells. Example: _f2450_ 4 and num
                                                // 5 flags every row of that cable.
                                                warning_ident.Add(num > cable_comp._e160_._f2450_);
                                                first_row = false;
                                                // Later rows of the same cable get an empty
                                                // attribute dictionary, so attribute-based cells
                                                // come out blank on them.
                                                dictionary = new Dictionary<string, string>();
                                            }
                                        }
                                    } else {
                                        // Fallback row with only two fields. When it is filled
                                        // into the template, cable-ident gets "-", attribute cells
                                        // find no key and become empty, and the other columns are
                                        // emptied because fields.Length is not above 7.
                                        string empty_ident = NO_IDENT;
                                        rows.Add(string.Format("zz{0:D8}", LAST_SORT_INDEX) + "\t" + empty_ident);
                                        row_attributes.Add(dictionary);
                                        warning_ident.Add(false);
                                    }
                                }
                                // Set when a later page is being produced; after rendering it
                                // decides whether an emptied page gets a placeholder group.
                                bool append_xml_data = false;
                                // row_count holds the total before paging, so it reflects the
                                // whole list whichever page is shown.
                                fT_CableList.row_count = rows.Count;
                                if (fT_CableList.rows_per_page > 0) {
                                    // list_page_index 0 is the first page and skips nothing.
                                    if (ref_circ.list_page_index > 0) {
                                        // Paging: page list_page_index skips list_page_index times rows_per_page rows.
                                        // Example: page 2 with 10 rows per page skips 20.
                                        int skip = ref_circ.list_page_index * fT_CableList.rows_per_page;
                                        // A page beyond the end leaves no rows, so the template's
                                        // row block is written once and not repeated.
                                        if (skip > rows.Count) {
                                            rows.Clear();
                                        } else {
                                            rows.RemoveRange(0, skip);
                                            row_attributes.RemoveRange(0, skip);
                                            warning_ident.RemoveRange(0, skip);
                                        }
                                        append_xml_data = true;
                                    }
                                    // Example: 25 rows, 10 per page, page index 1. Ten rows are
                                    // skipped, 15 remain, and the last 5 are cut off, leaving rows
                                    // 11 to 20 of the full list.
                                    if (rows.Count > fT_CableList.rows_per_page) {
                                        int count = rows.Count;
                                        int num = fT_CableList.rows_per_page;
                                        // Keeps at most rows_per_page rows on this page.
                                        rows.RemoveRange(num, count - num);
                                        row_attributes.RemoveRange(num, count - num);
                                    }
                                }

                                // Absolute values, so a mirrored table still gets positive export
                                // scales.
                                double sx = Math.Abs(comp.GraphProps.scale_x);
                                double sy = Math.Abs(comp.GraphProps.scale_y);
                                // The template is processed one line at a time and tags are
                                // matched by plain text, so each tag searched for below must sit
                                // on a single line.
                                string path = Path.Combine(SharedResources.TemplatePath, "cable-list.xml");
                                FTCircuit temp_circ = null;
                                // Page identifier passed to TransDoc when translating ~ tokens in
                                // the template.
                                string page_ident = ref_circ._f2e4f_(prj);

                                // Row-repeat state: ref_num1 is the current row index, or -1
                                // outside the row block; ref_num2 is the template index to jump
                                // back to for the next row.
                                int ref_num2 = -1;
                                // Index of the template line being processed, not a sort key.
                                int sort = 0;
                                int ref_num1 = -1;
                                string[] contents = SharedResources.ReadTemplateLines(path);
                                // The filled template is written to memory and rendered from
                                // there; rendering and import happen inside this block while the
                                // stream is still open.
                                using (MemoryStream stream = new MemoryStream())
                                using (StreamWriter writer = new StreamWriter(stream)) {
                                    bool in_styles = false;
                                    // An empty template makes contents[0] throw, and the per-table
                                    // catch absorbs the exception.
                                    for (; ; ) {
                                        string line_text = contents[sort];

                                        // Checked first, so the closing tag of the skipped styles
                                        // section is itself not written.
                                        if (in_styles && line_text.Contains("</section>")) {
                                            in_styles = false;
                                            sort++;
                                            continue;
                                        }

                                        // The template's own styles section is dropped from its
                                        // opening tag up to its closing tag; generated styles take
                                        // its place just before the tables section.
                                        if (in_styles || line_text.Contains("<section type=\"styles\"")) {
                                            in_styles = true;
                                            sort++;
                                            continue;
                                        }

                                        // Translates the first ~token on the line through TransDoc
                                        // and replaces every occurrence of it. Lines with
                                        // content="~ are left alone because there the token names
                                        // a cable attribute.
                                        if (line_text.Contains("~") && !line_text.Contains("content=\"~")) {
                                            Match match = Regex.Match(line_text, @"(~\w*)");
                                            if (match.Success && match.Groups.Count > 1) {
                                                line_text = line_text.Replace(match.Groups[1].ToString(), SharedResources.TransDoc(match.Groups[1].ToString(), page_ident, false));
                                            }
                                        }
                                        // The generated head and default styles take the list's
                                        // font, style and colours. Their height is fixed at 8, and
                                        // the real size comes through the table's scale
                                        // attributes.
                                        if (line_text.Contains("<section type=\"tables\"")) {
                                            writer.WriteLine("<section type=\"styles\">");
                                            StringBuilder sb = new StringBuilder();
                                            writer.Write("<style name=\"head\" ");
                                            sb.Append("font=\"" + fT_CableList.font_name + "\" ");
                                            sb.Append("height=\"8\" ");
                                            sb.Append("style=\"" + XMLInOut.FontStyleToString(fT_CableList.font_style) + "\" ");
                                            // Colours are written as eight hex digits in ARGB
                                            // order; for example, opaque black gives #FF000000.
                                            sb.Append("color=\"" + string.Format("#{0:X8}", fT_CableList.fore_color.ToArgb()) + "\" ");
                                            // Only the head style gets a fill colour, taken from
                                            // header_bg_color.
                                            sb.Append("fill-color=\"" + string.Format("#{0:X8}", fT_CableList.header_bg_color.ToArgb()) + "\" ");
                                            sb.Append("grid-color=\"" + string.Format("#{0:X8}", fT_CableList.frame_color.ToArgb()) + "\" ");
                                            sb.Append("auto-wrap=\"true\" ");
                                            writer.Write(sb);
                                            writer.WriteLine("/>");
                                            sb = new StringBuilder();
                                            writer.Write("<style name=\"default\" ");
                                            sb.Append("font=\"" + fT_CableList.font_name + "\" ");
                                            sb.Append("height=\"8\" ");
                                            sb.Append("style=\"" + XMLInOut.FontStyleToString(fT_CableList.font_style) + "\" ");
                                            sb.Append("color=\"" + string.Format("#{0:X8}", fT_CableList.fore_color.ToArgb()) + "\" ");
                                            sb.Append("grid-color=\"" + string.Format("#{0:X8}", fT_CableList.frame_color.ToArgb()) + "\" ");
                                            sb.Append("auto-wrap=\"true\" ");
                                            writer.Write(sb);
                                            writer.WriteLine("/>");
                                            writer.WriteLine("</section>");
                                            writer.WriteLine(line_text);
                                            sort++;
                                            continue;
                                        }

                                        // Scaling attributes are inserted right after "<table ".
                                        // Example: font_size 10 gives scale 1.25, so scale_x 2
                                        // yields exp-scale-x 2.5, and leading_below 0.2 yields
                                        // cell-space 2.
                                        if (line_text.Contains("<table ")) {
                                            SizeF fontScale = new SizeF(fT_CableList.font_size, fT_CableList.font_size);
                                            double cell_space = fT_CableList.leading_below * fontScale.Width;
                                            double line_space = fT_CableList.leading_above * fontScale.Height;
                                            double scale = fT_CableList.font_size / 8.0;
                                            line_text = line_text.Replace("<table ", "<table " + string.Format(SharedResources.NumberFormat, "exp-scale-x=\"{0}\" exp-scale-y=\"{1}\" line-space=\"{2}\" cell-space=\"{3}\" ", sx * scale, sy * scale, line_space, cell_space));
                                            writer.WriteLine(line_text);
                                            sort++;
                                            continue;
                                        }

                                        // The first line carrying template="cable-list" marks the
                                        // repeated row block. The jump target is the line before
                                        // it because sort is incremented after the jump. With no
                                        // rows the block is written once, with its var attributes
                                        // stripped.
                                        if (ref_num2 < 0 && line_text.Contains("template=\"cable-list\"") && rows != null && rows.Count > 0) {
                                            ref_num1 = 0;
                                            ref_num2 = sort - 1;
                                        }

                                        // Each </row starts the next row; while rows remain, sort
                                        // jumps back so the block is written again. Example: with
                                        // three rows the block is written three times, and at the
                                        // third </row ref_num1 reaches 3, becomes -1, and
                                        // processing continues past the block.
                                        if (ref_num1 >= 0 && line_text.Contains("</row")) {
                                            if ((ref_num1 = ref_num1 + 1) >= rows.Count) {
                                                ref_num1 = -1;
                                            } else {
                                                sort = ref_num2;
                                            }
                                        }
                                        if (ref_num1 >= 0) {
                                            string[] fields = rows[ref_num1].Split('\t');
                                            if (fields.Length > 1) {
                                                // var_name is the placeholder text replaced in the
                                                // line; it is "#" unless the line names another one
                                                // in a var attribute.
                                                string var_name = "#";
                                                if (line_text.Contains("var=\"")) {
                                                    Match match = Regex.Match(line_text, @"var\s*=\s*""(.*?)""");
                                                    if (match.Success && match.Groups.Count > 1) {
                                                        var_name = match.Groups[1].ToString();
                                                    }
                                                }
                                                if (line_text.Contains("content=\"")) {
                                                    // cable-ident cells receive field 1: the designation
                                                    // on a cable's first row, blank on its later rows,
                                                    // and "-" on a fallback row.
                                                    if (line_text.Contains("content=\"cable-ident\"")) {
                                                        line_text = line_text.Replace(var_name, fields[1]);
                                                    } else if (line_text.Contains("content=\"~")) {
                                                        // The whole content value, including its leading ~,
                                                        // is the key looked up in the row's attribute
                                                        // dictionary; a missing key leaves the cell empty.
                                                        string attr_value = "";
                                                        Dictionary<string, string> dictDesc = row_attributes[ref_num1];
                                                        Match match = Regex.Match(line_text, @"content\s*=\s*""(.*?)""");
                                                        if (match.Success && match.Groups.Count > 1) {
                                                            string str1 = match.Groups[1].ToString();
                                                            if (dictDesc.ContainsKey(str1)) {
                                                                attr_value = dictDesc[str1];
                                                            }
                                                        }
                                                        line_text = line_text.Replace(var_name, attr_value);
                                                    } else {
                                                        // Fields 2 to 7 need a full row; a fallback row
                                                        // empties these cells instead.
                                                        if (fields.Length > 7) {
                                                            if (line_text.Contains("content=\"wire-number\"")) {
                                                                line_text = line_text.Replace(var_name, fields[2]);
                                                                if (warning_ident[ref_num1]) {
                                                                    // Flagged rows get the red fill on their text
                                                                    // element by inserting a fill-color attribute after
                                                                    // "<text ".
                                                                    line_text = line_text.Replace("<text ", string.Format("<text fill-color=\"#{0:X8}\" ", argb));
                                                                }
                                                            }
                                                            if (line_text.Contains("content=\"used-wire-number\"")) {
                                                                line_text = line_text.Replace(var_name, fields[3]);
                                                                if (warning_ident[ref_num1]) {
                                                                    line_text = line_text.Replace("<text ", string.Format("<text fill-color=\"#{0:X8}\" ", argb));
                                                                }
                                                            }
                                                            if (line_text.Contains("content=\"comp-descr\"")) {
                                                                line_text = line_text.Replace(var_name, fields[4]);
                                                            }
                                                            if (line_text.Contains("content=\"ext-comp-ident\"")) {
                                                                line_text = line_text.Replace(var_name, fields[5]);
                                                            }
                                                            if (line_text.Contains("content=\"int-comp-ident\"")) {
                                                                line_text = line_text.Replace(var_name, fields[6]);
                                                            }
                                                            if (line_text.Contains("content=\"page-path\"")) {
                                                                line_text = line_text.Replace(var_name, fields[7]);
                                                            }
                                                        } else {
                                                            line_text = line_text.Replace(var_name, "");
                                                        }
                                                    }
                                                    // The var attribute is removed once its placeholder
                                                    // has been filled, so the written line no longer
                                                    // carries it.
                                                    line_text = Regex.Replace(line_text, @"var\s*=\s*"".*?""", "");
                                                }
                                            }
                                        } else {
                                            if (line_text.Contains("content=\"")) {
                                                // Outside the row block var attributes are stripped
                                                // as well, and placeholders such as "#" are left in
                                                // place.
                                                line_text = Regex.Replace(line_text, @"var\s*=\s*"".*?""", "");
                                            }
                                        }
                                        writer.WriteLine(line_text);
                                        // Reaching the end of the template is the normal exit from
                                        // the loop.
                                        if ((sort = sort + 1) >= contents.Length) {
                                            break;
                                        }
                                    }
                                    // Flushing and rewinding let the renderer read the whole
                                    // document from the start.
                                    writer.Flush();
                                    stream.Position = 0;
                                    FTTable.TableRenderer renderer = new FTTable.TableRenderer();
                                    // A null result from Render leaves temp_circ null, and nothing
                                    // is handed on for this table.
                                    MemoryStream stream2 = renderer.Render(stream, false);
                                    if (stream2 != null) {
                                        XMLInOut xml = new XMLInOut(null);
                                        xml._f475c_ = true;
                                        if (xml.open_stream(stream2)) {
                                            temp_circ = xml.Import_FT2(null, null);
                                        }
                                    }
                                }
                                if (temp_circ != null) {
                                    // On a later page with no rows left, the imported components
                                    // are replaced by a placeholder component and a group
                                    // containing it, both list instances created with comps'
                                    // _fea7_ value.
                                    if (append_xml_data && rows.Count < 1) {
                                        FTComponent group = new FTComponent(FTObject.ObjectType._e15b_);
                                        group._f38a6_ = true;
                                        FTComponent placeholder = new FTComponent(FTObject.ObjectType.Component);
                                        group._f388a_ = new ComponentList<FTComponent>(1, comps._fea7_);
                                        group._f388a_.Add(placeholder);
                                        placeholder.GroupParent = group;
                                        temp_circ.Components = new ComponentList<FTComponent>(2, comps._fea7_);
                                        temp_circ.Components.Add(placeholder);
                                        temp_circ.Components.Add(group);
                                    }
                                    // new_comps is passed along; whatever it holds afterwards is
                                    // appended to comps once all tables are done.
                                    _f2f9b_(ref_circ, new_comps, comp, sx, sy, temp_circ, false);
                                }
                            }
                        }
                    } catch { }
                }
                // An empty new_comps leaves comps untouched.
                if (new_comps.Count > 0) {
                    comps.AddRange(new_comps);
                }
            } catch { }
            // The same list instance passed in is returned, possibly extended.
            return comps;
        }
        #endregion GenerateCableList
    }
}
