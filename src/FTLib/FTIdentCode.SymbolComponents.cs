/*
 * Resolves which graphic components should represent a part in a plan, and attaches designation
 * text labels to components. GetSymbolComponents tries a fixed chain of sources and returns the
 * first non-empty result. The order is: an explicit symbol name, the part-number remapping table,
 * ident-code assembly for the CxAE plan types, the IMX variant lookup, the catalog symbol, and
 * finally lookups by part number and ident. Along the way it fills in a missing part number or
 * ident from the other and builds a log of failed lookups. The imx instance and DbsCache are
 * shared state, both created lazily on first use. AddDesignationText creates a framed or unframed
 * text component, links it both ways to its component and adds it to the caller's insertion list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValdeVan.FluidTools.Network;

namespace FTLib
{
    public partial class FTIdentCode
    {
        /// <summary>
        /// When _f388a_ is set, copies attributes from a child first, then adds a label only if the
        /// component has none, so repeated calls never create a second label.
        /// </summary>
        private async Task AddDesignationText(FTProject Project, FTComponent comp,
           FTCircuit.ComponentList<FTComponent> all_inserted_comps_and_texts, bool frame_designation)
        {
            if (comp._f388a_ != null)
            {
                // new cc must have the FROM port connections and compatible attributes of the old cc
                foreach (FTComponent comp2 in comp._f38b4_)
                {
                    // Picks the first child that is a component with at least one connector and is
                    // either not a blueprint object or has a designation_id below 1; break stops
                    // at that first match.
                    if ((comp2.ObjType == FTObject.ObjectType.Component) &&
                        (comp2.ConnectorCount > 0) &&
                        ((comp2._f340c_.blueprint_object == false) || (comp2._f340c_.designation_id < 1)))
                    {
                        // Assigns a clone rather than the child's own attribute object.
                        comp._f340c_ = comp2._f340c_.Clone();
                        break;
                    }
                }
            }

            // add designation text
            if (comp.label_component == null)
            {
                // Right/bottom alignment anchors the text at the corner computed below rather than
                // at the box's top-left.
                FTComponent.ComponentGraphics._f354f_ halign = FTComponent.ComponentGraphics._f354f_.Right;
                FTComponent.ComponentGraphics._f3550_ valign = FTComponent.ComponentGraphics._f3550_.Bottom;

                FTComponent comp2 = new FTComponent(FTObject.ObjectType.Text, comp._f3891_, true);
                comp2.GraphProps.extent.Width = 10;
                comp2.GraphProps.extent.Height = 10;
                // Shifting the origin by the full 10x10 extent makes the box end at the anchor
                // point, e.g. anchor (100,50) gives origin (90,40).
                comp2.GraphProps.origin = comp._f346f_(comp._f3954_);
                comp2.GraphProps.origin.Offset(-comp2.GraphProps.extent.Width, -comp2.GraphProps.extent.Height);
                comp2.GraphProps.layer = comp.GraphProps.layer;
                comp2.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
                // Displayed text is the designation followed by FTConst.DotObjectID.
                var essen = new string[] { comp.designation + FTConst.DotObjectID };
                comp2.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(essen,
                    FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18e_, 0,
                    Color.Black, halign, valign, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                // Ties the text box to the owning component's ID.
                comp2.GraphProps.text_box.attributeIds = new long[] { comp.ID };
                comp2.GraphProps.text_box.FrameStyle = frame_designation ? FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect : FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                // Two-way link; the label_component check above relies on this assignment to skip
                // components already labelled.
                comp.label_component = comp2;
                comp2.parent_object = comp;
                // The label is only collected here; inserting it is left to the caller.
                all_inserted_comps_and_texts.Add(comp2);
            }
        }

        /// <summary>
        /// Returns the components (or null), the part number, which may have been looked up from
        /// the ident, and the accumulated log; any exception yields (null, part_number, null).
        /// </summary>
        private async Task<( FTCircuit.ComponentList<FTComponent>, string, string )> GetSymbolComponents(string symbol_name,
            string part_number, string ident_cat, string ident_cat2, string plan_type)
        {
            string details_log = "";
            try
            {
                // IMX is initialized once and reused on later calls.
                if (imx == null)
                {
                    imx = await InitializeIMX();
                }

                if (plan_type == null)
                {
                    // A missing plan type falls back to _f3bdc_, which also makes CXAE true.
                    plan_type = _f3bdc_;
                }
                // Strips semicolons from both ends only, e.g. "abc;" becomes "abc".
                plan_type = plan_type.Trim(';');
                // CXAE selects the ident-code rewriting block further down.
                bool CXAE = (plan_type == _f3bdc_) || (plan_type == _f3bdb_);

                // Idents are upper-cased before every lookup below.
                if (ident_cat != null) ident_cat = ident_cat.ToUpper();
                if (ident_cat2 != null) ident_cat2 = ident_cat2.ToUpper();

                FTCircuit circuit = null;
                FTCircuit.ComponentList<FTComponent> all_comps_to_return = null;
                bool found = false;
                bool overwritten_in_mapping = false;
                bool only_ID_set = false;

                // wegen Fehler/Ungenauigkeit des IMX-Systems für die Liste der Varianten/Ersetzungen 
                // werden die Teilekatalog-Daten zwischengespeichert (einfache Tabelle reicht)
                if ((DbsCache == null) || (DbsCache.Count < 1))
                {
                    // The cache is built only when null or empty; entries are keyed by _f2831_, so
                    // a later duplicate key overwrites an earlier one, and an empty dbList leaves
                    // it empty so the rebuild is retried on each call.
                    if (DbsCache == null)
                        DbsCache = new Dictionary<string, XMLInOut.DkiDbStruct>();
                    foreach (XMLInOut.DkiDbStruct db in dbList)
                        DbsCache[db._f2831_] = db;
                }

                if (!string.IsNullOrEmpty(symbol_name))
                {
                    // A symbol found by name wins over all other sources; a miss is only logged
                    // and the search continues.
                    if ((circuit = _f1359_(symbol_name)) != null)
                    {
                        // if no additional symbol name mapping in any symbol library
                        return (circuit.Components, part_number, details_log);
                    }

                    details_log += ("Symbol " + symbol_name + " not found in any symbol library. ");
                }

                // davon ausgehen, dass part_number in DbsCache eindeutig ist
                if (string.IsNullOrEmpty(ident_cat))
                {
                    // Takes the ident from the catalog entry; when both type and ident1 are set,
                    // ident1 wins because it is assigned last.
                    if (!string.IsNullOrEmpty(part_number) && DbsCache.ContainsKey(part_number))
                    {
                        XMLInOut.DkiDbStruct db = DbsCache[part_number];
                        if (!string.IsNullOrEmpty(db.type)) // IMX-Kategorie
                            ident_cat = db.type;
                        if (!string.IsNullOrEmpty(db.ident1)) // IMX-Kategorie
                            ident_cat = db.ident1;
                    }
                }

                // only ID is given, but no partno -> search partno for ID
                if ((!string.IsNullOrEmpty(ident_cat) || !string.IsNullOrEmpty(ident_cat2))
                       && string.IsNullOrEmpty(part_number))
                {
                    // Reverse lookup; only_ID_set records that the part number came from the
                    // ident, which later decides whether ident assembly runs.
                    string pno = await GetMISPartNumber(ident_cat, ident_cat2);
                    if (!string.IsNullOrEmpty(pno))
                    {
                        part_number = pno;
                        only_ID_set = true;
                    }
                }

                // part number in remapping table -> one or more symbols
                if (!string.IsNullOrEmpty(part_number) && SharedResources.PartNoRemapping.ContainsKey(part_number))
                {
                    // Mapped symbols are collected into one list; overwritten_in_mapping later
                    // suppresses the catalog symbol step even if nothing matched.
                    SharedResources.PartNoMapping map = SharedResources.PartNoRemapping[part_number];
                    if (map.HasMappings) // any symbol defined?
                    {
                        FTCircuit.ComponentList<FTComponent> mapped_comps = new FTCircuit.ComponentList<FTComponent>();
                        overwritten_in_mapping = true;

                        double symbol_turn = 0;
                        // The value returned by each AppendClonedComponents call is passed into
                        // the next one, so symbols are appended in mapping order with a running
                        // turn value.
                        foreach (SharedResources.PartNoMapping.MappingEntry sym in map.Mappings)
                        {
                            // Only entries for the current plan type with a positive SortOrder and
                            // a symbol name are used.
                            if (sym.Domain == plan_type && sym.SortOrder > 0 && (!string.IsNullOrEmpty(sym.SymbolName)))
                            {
                                // The special name X_VARIANTS means the symbols come from IMX or
                                // from ident assembly instead of a symbol library.
                                if (sym.SymbolName == "X_VARIANTS") // X_VARIANTS, plan types split
                                {
                                    // When _f5718_ accepts the part number, components come from
                                    // _f13ae_ keyed by plan type, and empty lists are ignored.
                                    if (imx._f5718_(part_number))
                                    {
                                        found = true;

                                        Dictionary<string, FTCircuit.ComponentList<FTComponent>> comps =
                                            null;
                                        string details_log2 = null;
                                        var res = await _f13ae_(ident_cat, ident_cat2, part_number);
                                        (comps, details_log2) = res;
                                        details_log += details_log2;

                                        if (comps != null && comps.ContainsKey(plan_type) && comps[plan_type].Count > 0)
                                            symbol_turn = FTIdentCode.AppendClonedComponents(mapped_comps, comps[plan_type], symbol_turn);
                                    }
                                    else
                                    {
                                        // Assembles from ident_cat first and from ident_cat2 only
                                        // if that returned null; details_log2 holds the log of the
                                        // last call made.
                                        string details_log2 = "";
                                        if (!String.IsNullOrEmpty(ident_cat))
                                            all_comps_to_return = AssembleIdentCode(ident_cat, false, 1.0,
                                                "P", out details_log2, false);
                                        if (all_comps_to_return == null && !String.IsNullOrEmpty(ident_cat2))
                                            all_comps_to_return = AssembleIdentCode(ident_cat2, false, 1.0,
                                                "P", out details_log2, false);
                                        details_log += (details_log2);

                                        symbol_turn = FTIdentCode.AppendClonedComponents(mapped_comps, all_comps_to_return, symbol_turn);
                                    }
                                }
                                else if ((circuit = _f1359_(sym.SymbolName)) != null)
                                {
                                    symbol_turn = FTIdentCode.AppendClonedComponents(mapped_comps, circuit.Components, symbol_turn);
                                }
                                else
                                {
                                    details_log += ("Symbol " + sym.SymbolName + " for part number " + part_number + " not found in any symbol library. ");
                                }
                            } // correct domain / plan type
                        }

                        // An empty mapping result falls through to the later sources instead of
                        // returning.
                        if (mapped_comps.Count > 0)
                            return (mapped_comps, part_number, details_log);
                        else
                            details_log += ("No symbols for domain " + plan_type + " found in part number mapping.");
                    }
                }

                // Umschreibung für CxAE
                if (CXAE)
                {
                    string details_log2 = "";
                    // Setting found here stops the generic IMX lookup below from running again for
                    // CxAE plan types.
                    found = true;
                    Dictionary<string, FTCircuit.ComponentList<FTComponent>> comps2 = null;

                    if (plan_type == _f3bdb_)
                    {
                        if (!String.IsNullOrEmpty(ident_cat))
                            all_comps_to_return = AssembleIdentCode(ident_cat.StartsWith("%") ? ident_cat : "%" + ident_cat, false, 1.0,
                                "P", out details_log2, false);
                        if (all_comps_to_return == null && !String.IsNullOrEmpty(ident_cat2))
                            all_comps_to_return = AssembleIdentCode(ident_cat2.StartsWith("%") ? ident_cat2 : "%" + ident_cat2, false, 1.0,
                                "P", out details_log2, false);
                        details_log += (details_log2);
                        if (all_comps_to_return != null)
                            return (all_comps_to_return, part_number, details_log);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(part_number))
                        {
                            // For the other CxAE type, IMX is asked first; unlike the other IMX
                            // calls, an empty list for the plan type is still returned.
                            var res = await _f13ae_(ident_cat, ident_cat2, part_number);
                            (comps2, details_log2) = res;
                            details_log += details_log2;
                            if (comps2 != null && comps2.ContainsKey(plan_type))
                                return (comps2[plan_type], part_number, details_log);
                        }

                        // Assembly is skipped only when the part number was derived from the ident
                        // and _f5718_ accepts it.
                        if (!only_ID_set || !imx._f5718_(part_number))  // cable symbols are not in copied IMX cache
                        {
                            string details_log_ = "";
                            if (!String.IsNullOrEmpty(ident_cat))
                                all_comps_to_return = AssembleIdentCode(ident_cat.TrimStart('%'), false, 1.0,
                                    "P", out details_log_, false);
                            if (all_comps_to_return == null && !String.IsNullOrEmpty(ident_cat2))
                                all_comps_to_return = AssembleIdentCode(ident_cat2.TrimStart('%'), false, 1.0,
                                    "P", out details_log_, false);

                            details_log += (details_log_);

                            if (all_comps_to_return != null)
                                return (all_comps_to_return, part_number, details_log);
                        }
                    }
                }

                // Generic IMX lookup, reached only when no earlier branch set found and a part
                // number is known.
                if (circuit == null && !found && !string.IsNullOrEmpty(part_number))
                {
                    found = true;
                    Dictionary<string, FTCircuit.ComponentList<FTComponent>> comps = null;
                    string details_log2 = null;
                    var res = await _f13ae_(ident_cat, ident_cat2, part_number);
                    (comps, details_log2) = res;
                    details_log += details_log2;
                    if (comps != null && comps.ContainsKey(plan_type) && comps[plan_type].Count > 0)  // unified table
                        return (comps[plan_type], part_number, details_log);
                }

                // The catalog symbol is used only for _f3bdd_, when no remapping applied and CXAE
                // is false.
                if ((plan_type == _f3bdd_) && !overwritten_in_mapping && (!string.IsNullOrEmpty(part_number)) && !CXAE)
                {
                    if (DbsCache.ContainsKey(part_number))
                    {
                        XMLInOut.DkiDbStruct db = DbsCache[part_number];
                        // Uses db.sym when _f489c_ is false or no ident is known; a missing symbol
                        // is only logged.
                        if (!db._f489c_ || string.IsNullOrEmpty(ident_cat))  // $DP does not want symbol$ nor $No + Ident known -> use Part+$$DP
                        {
                            if ((circuit = _f1359_(db.sym)) != null)
                            {
                                return (circuit.Components, part_number, details_log);
                            }

                            details_log += "Symbol " + db.sym + " for part number " + part_number + " not found in any symbol library. ";
                        }
                    }
                }
                
                // Last lookups, for _f3bdc_ and _f3bdd_: first by part number, then by ident, each
                // with the CXAE flag.
                if (plan_type == _f3bdc_ || plan_type == _f3bdd_)
                {
                    if ((circuit = _f3bf4_(part_number, CXAE)) != null)
                        return (circuit.Components, part_number, details_log);
                    if ((circuit = _f135a_(ident_cat, CXAE)) != null)
                        return (circuit.Components, part_number, details_log);
                }

                // Each failed lookup above sets circuit back to null, so the result here is
                // usually whatever all_comps_to_return holds, possibly null.
                if (circuit != null)
                    all_comps_to_return = circuit.Components; // or else take what comes next

                return (all_comps_to_return, part_number, details_log);
            }
            catch
            {

            }
            // Reached only after the catch has swallowed an exception; the log is then null rather
            // than empty.
            return (null, part_number, null);
        }
    }
}
