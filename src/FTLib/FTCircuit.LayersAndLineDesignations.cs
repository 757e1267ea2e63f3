/*
 * Covers three operations on the circuit's Components. The first resets highlight state on
 * components whose layer is out of range or locked, along with their connectors and attached
 * lines. The second takes the list from _f2f0a_ and removes those components, and the label
 * components of lines their cable wires point to, from Components. It also unhooks each one from a
 * group parent that is not itself in the list. The third gives a line a designation no other line
 * or component already uses, by counting a number up from 1 until the result is free.
 */
using ValdeVan;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FTComponent = FTLib.FTComponent;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Sets a component, its connectors and their lines back to Normal when its layer is
        /// outside 0..255, or its layer entry exists and is not editable, or _f38b2_ rejects it.
        /// </summary>
        public void _f2f0e_()
        {
            // Passed to each GetAllConnectors call in place of a new list per component.
            List<FTConnector> connector_buffer = new List<FTConnector>();

            foreach (FTComponent comp in Components)
            {
                bool not_editable = false;
                // When _f38b5_ is set, the layer comes from the component returned by _f38b1_
                // rather than from this component's own GraphProps.
                int layer = comp._f38b5_ ? comp._f38b1_().GraphProps.layer : comp.GraphProps.layer;
                // The range test runs first, so Layers is only indexed with 0..255; a null layer
                // entry counts as editable.
                if (layer < 0 || layer > 255 || (DrawingLayers.Layers[layer] != null && !DrawingLayers.Layers[layer].editable))
                {
                    not_editable = true;
                }
                // Only components with a non-empty _f388a_ go through _f38b2_, and its result can
                // only mark the component not editable, never clear that flag.
                if (comp._f388a_ != null && comp._f388a_.Count > 0)
                {
                    if (!comp._f38b2_(DrawingLayers.Layers)) not_editable = true;
                }
                if (not_editable)
                {
                    comp.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Normal;
                    foreach (FTConnector cnt in comp.GetAllConnectors(connector_buffer))
                    {
                        cnt.GraphProps.state = FTConnector.ConnectorGraphics.State.Normal;
                        // Connectors without a line have nothing more to reset.
                        if (cnt.line != null)
                        {
                            cnt.line.GraphProps.state = FTLine.LineGraphics.State.Normal;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the list from _f2f0a_ after taking its members out of Components; returns null
        /// if _f2f0a_ returns null or anything outside the inner try blocks throws.
        /// </summary>
        public ComponentList<FTComponent> _f2f10_(bool include_logo_box_comps, bool keep_lines)
        {
            try
            {
                ComponentList<FTComponent> copied_comps = this._f2f0a_(true, keep_lines, include_logo_box_comps);
                if (copied_comps != null)
                {
                    // IDs of the returned components, used below to tell whether a group parent is
                    // itself in the list.
                    HashSet<long> copy_ids_set = new HashSet<long>();
                    foreach (FTComponent copied_comp in copied_comps)
                    {
                        copy_ids_set.Add(copied_comp.ID);
                    }
                    List<FTComponent> list_comps_to_remove_again = new List<FTComponent>();
                    // The ID-to-object table is built once, before any removal, so wire references
                    // still resolve while the loop removes components.
                    Hashtable copied_objects_ids = CollectObjectIDs();
                    foreach (FTComponent copied_comp in copied_comps)
                    {
                        // An error while scanning the cable is swallowed so the component is still
                        // removed below.
                        try
                        {
                            if (copied_comp.Cable != null)
                            {
                                foreach (FTComponent.WireGroup.WireGroupEntry wire in copied_comp.Cable.wires)
                                {
                                    // Wire IDs of zero or less are skipped; only IDs that map to
                                    // an FTLine with a label component add that label for removal.
                                    if (wire._f196b_ > 0 && copied_objects_ids.ContainsKey(wire._f196b_))
                                    {
                                        if (copied_objects_ids[wire._f196b_] is FTLine)
                                        {
                                            FTLine line = (FTLine)copied_objects_ids[wire._f196b_];
                                            if (line.label_component != null)
                                            {
                                                list_comps_to_remove_again.Add(line.label_component);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        Components.Remove(copied_comp);
                        try
                        {
                            // The member link is dropped only when the parent is not in the list,
                            // so groups whose parent is in the list keep their structure.
                            if (copied_comp.GroupParent != null && copied_comp.GroupParent._f388a_ != null && !copy_ids_set.Contains(copied_comp.GroupParent.ID) && copied_comp.GroupParent._f388a_.Contains(copied_comp))
                            {
                                copied_comp.GroupParent._f388a_.Remove(copied_comp);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Label components are removed after the main loop, once every cable has been
                    // scanned.
                    foreach (FTComponent comp_again in list_comps_to_remove_again)
                    {
                        Components.Remove(comp_again);
                    }
                }
                return copied_comps;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Gives the line a designation missing from _f237e_, which collects the circuit's
        /// designations and, optionally, the project's line designations; a set passed in by the
        /// caller is added to and also checked.
        /// </summary>
        public void _f2f12_(FTLine _ffcd_, string copied_designation, FTProject prj, bool consider_project, HashSet<string> _f237e_ = null)
        {
            // Nothing changes unless the feature and both enumeration options are on.
            if (!SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7)) return;
            if (!FTLib.Options.ProgramOptions.AutoDesignationEnumeration.Value ||
                !FTLib.Options.ProgramOptions.AutoDesignationEnumLinesV7.Value) return;

            try
            {
                string prefix = null;
                // Keeps the text between leading digits and trailing digits or underscores, e.g.
                // "K12" gives "K"; an all-digit input such as "12" gives an empty prefix, and then
                // the line is left unchanged.
                prefix = Regex.Replace(copied_designation, @"^[\d]*(?<pre>.*?)[\d_]*$", "${pre}", RegexOptions.RightToLeft);
                if (prefix != null && prefix.Length > 0)
                {
                    if (_f237e_ == null) _f237e_ = new HashSet<string>();
                    foreach (FTComponent comp in Components)
                    {
                        // Component designations join the set only when the _f3878_, _f3489_ and
                        // _f3529_ flags allow it.
                        if ((!comp._f3878_ || comp._f3489_) && !comp._f3529_)
                            _f237e_.Add(comp.designation);

                        foreach (FTConnector cnt in comp.GetAllConnectors())
                        {
                            // The target line is left out so its current designation does not
                            // block itself.
                            if (cnt.line != null && cnt.line != _ffcd_)
                            {
                                FTLine line = cnt.line;
                                if (!String.IsNullOrEmpty(line.designation))
                                    _f237e_.Add(line.designation);
                            }
                        }
                    }
                    // Lines from the project's components are added only when asked for and when
                    // _f2dc7_ accepts this circuit.
                    if (consider_project && prj != null && prj._f4252_ != null && prj._f2dc7_(this))
                    {
                        FTComponent[] all_project_members = prj._f4252_.GetAllComponents();
                        if (all_project_members != null)
                        {
                            foreach (FTComponent comp in all_project_members)
                            {
                                foreach (FTConnector cnt in comp.GetAllConnectors())
                                {
                                    if (cnt.line != null)
                                    {
                                        FTLine line = cnt.line;
                                        if (!String.IsNullOrEmpty(line.designation))
                                            _f237e_.Add(line.designation);
                                    }
                                }
                            }
                        }
                    }
                    // Blueprint lines build the designation from the format string and the line's
                    // parts; other lines just get prefix plus number.
                    if (_ffcd_._f340c_.blueprint_object)
                    {
                        string project_part1 = _f2e52_(prj);
                        string project_part2 = _f2e53_(prj);
                        string project_part3 = _f2e54_(prj);
                        DesignationFormat designation_format = FindDesignationFormat(prj);
                        // Parts marked as inherited are refreshed from the project before
                        // formatting.
                        if (_ffcd_._f340c_.inherited_in) _ffcd_._f340c_.in_id = project_part1;
                        if (_ffcd_._f340c_.inherited_circ) _ffcd_._f340c_.circ_id = project_part2;
                        if (_ffcd_._f340c_.inherited_loc) _ffcd_._f340c_.loc_id = project_part3;
                        string number_part = _ffcd_._f340c_.cm_id;
                        string format_string = designation_format.fluidic;
                        if (_ffcd_._f340c_.designating_system == FTComponent.DesignatingSystem.Electric)
                        {
                            format_string = designation_format.electric;
                        }
                        else if (_ffcd_._f340c_.designating_system == FTComponent.DesignatingSystem.UserDefined)
                        {
                            format_string = designation_format.utility;
                        }
                        
                        if (format_string == null)
                        {
                            format_string = SharedResources.CustomLangFileName;
                            if (_ffcd_._f340c_.designating_system == FTComponent.DesignatingSystem.Electric)
                            {
                                format_string = SharedResources.CustomDbFileName;
                            }
                            else if (_ffcd_._f340c_.designating_system == FTComponent.DesignatingSystem.UserDefined)
                            {
                                format_string = SharedResources.CustomTemplateFileName;
                            }
                        }
                        // no_brackets puts the counter before the prefix ("1M") rather than after
                        // it ("M1").
                        bool number_first = designation_format.no_brackets;
                        // Starting at 2 makes the first number tried count - 1 = 1.
                        int count = 2;
                        string new_designation = FTComponent.DetailedDesignation.FormatString(format_string, _ffcd_._f340c_.in_id, _ffcd_._f340c_.circ_id, _ffcd_._f340c_.description, _ffcd_._f340c_.inherited_object, _ffcd_._f340c_.cm_pre, number_part, _ffcd_._f340c_.cm_post, _ffcd_._f340c_.loc_id, null, circuit_number);
                        // With a %CM% token, only the number part changes; e.g. cm_id "M7" yields
                        // prefix "M", and the candidates are "M1", "M2" and so on until the
                        // formatted result is not in the set.
                        if (format_string != null && format_string.Contains("%CM%"))
                        {
                            prefix = Regex.Replace(_ffcd_._f340c_.cm_id, @"^[\d]*(?<pre>.*?)[\d_]*$", "${pre}", RegexOptions.RightToLeft);
                            do
                            {
                                if (number_first)
                                {
                                    new_designation = FTComponent.DetailedDesignation.FormatString(format_string, _ffcd_._f340c_.in_id, _ffcd_._f340c_.circ_id, _ffcd_._f340c_.description, _ffcd_._f340c_.inherited_object, _ffcd_._f340c_.cm_pre, number_part = (count - 1).ToString() + prefix, _ffcd_._f340c_.cm_post, _ffcd_._f340c_.loc_id, null, circuit_number);
                                }
                                else
                                {
                                    new_designation = FTComponent.DetailedDesignation.FormatString(format_string, _ffcd_._f340c_.in_id, _ffcd_._f340c_.circ_id, _ffcd_._f340c_.description, _ffcd_._f340c_.inherited_object, _ffcd_._f340c_.cm_pre, number_part = prefix + (count - 1).ToString(), _ffcd_._f340c_.cm_post, _ffcd_._f340c_.loc_id, null, circuit_number);
                                }
                                // The loop stops after about 100000 tries and keeps the last
                                // candidate, even if it is taken.
                                if (count++ > 100000) break;
                            } while (_f237e_.Contains(new_designation));
                        }
                        else
                        {
                            // Without %CM%, the number is appended to cm_id and that text alone
                            // becomes the designation, e.g. cm_id "A" gives "A_2", then "A_3".
                            while (_f237e_.Contains(new_designation))
                            {
                                new_designation = number_part = _ffcd_._f340c_.cm_id + "_" + count.ToString();
                                if (count++ > 100000) break;
                            }
                        }
                        _ffcd_.designation = new_designation;
                        // cm_id keeps the number part that was actually used, so later formatting
                        // gives the same designation.
                        _ffcd_._f340c_.cm_id = number_part;
                    }
                    else
                    {
                        // Non-blueprint path: with prefix "K", the candidates "K1", "K2" and so on
                        // are tried in order, and the first free one is used.
                        string new_designation = _ffcd_.designation;
                        int count = 2;
                        do
                        {
                            new_designation = prefix + (count - 1).ToString();
                            // Same iteration cap as the blueprint path.
                            if (count++ > 100000) break;
                        } while (_f237e_.Contains(new_designation));
                        _ffcd_.designation = new_designation;
                    }
                }
            }
            catch
            {
            }
        }
    }
}
