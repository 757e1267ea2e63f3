/*
 * Finishes a batch of components inserted into an FTCircuit. It first reorders the batch into
 * free, owned and other components, then makes neighbouring components in the batch owners of one
 * another through connector proximity. One pass over the batch then sets layers, fonts and
 * selection, numbers connectors, creates designation labels, and renames components whose
 * designation clashes with the comps dictionary. That dictionary grows as the pass runs, so later
 * components avoid the designations of earlier ones. After the pass, the method connects
 * neighbouring graphics, numbers designations that have no digits per owner, makes label
 * connectors follow renamed designations, and passes cable lines to _f2f12_.
 */
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Prepares newly inserted components: order, layers, fonts, selection, designations and connections
        /// </summary>
        public void _f2f14_(ComponentList<FTComponent> new_comps, bool mark_undesignated,
            bool do_auto_designation, bool consider_project,
            bool set_layer, bool change_selection, FTProject prj
            , bool apply_text_fonts, bool show_hidden_designation_text = false)
        {
            // An exception here is swallowed, and the method goes on with new_comps as it then
            // stands.
            try
            {
                // When the quotation-mark option is off, mark_undesignated is forced to false, so
                // no '?' prefix is added and the marking branch further down creates no label
                // text.
                if (!FTLib.Options.Settings.AddQuotationMarkForFreeInput.Value)
                    mark_undesignated = false;
                // free components first, then those with an owner, then the rest
                List<FTComponent> free_comps = new List<FTComponent>(new_comps.Count);
                List<FTComponent> owned_comps = new List<FTComponent>(new_comps.Count);
                List<FTComponent> other_comps = new List<FTComponent>(new_comps.Count);
                // A component with a non-null _f388a_ goes to the last group whatever its other
                // flags are. Among the rest, a missing blueprint flag or a designation_id below 1
                // counts as free. The grouping is fixed here, so ownership set by the neighbour
                // pass below does not move a component between groups. The order matters because
                // the main loop registers each designation in comps as it goes, so free components
                // claim their designations before owned ones are checked against them.
                foreach (FTComponent comp in new_comps)
                    if (comp._f388a_ != null)
                        other_comps.Add(comp);
                    else if (!comp._f340c_.blueprint_object || comp._f340c_.designation_id < 1)
                        free_comps.Add(comp);
                    else
                        owned_comps.Add(comp);
                // Each component lands in exactly one list, so the sums match and new_comps is
                // rebuilt in place; the caller's list is reordered.
                if (new_comps.Count == free_comps.Count + owned_comps.Count + other_comps.Count)
                {
                    new_comps.Clear();
                    new_comps.AddRange(free_comps);
                    new_comps.AddRange(owned_comps);
                    new_comps.AddRange(other_comps);
                }
            }
            catch { }
            {
                bool merged;
                // _f2d7f_ runs on the reordered batch, with this circuit and the project, before
                // any of the lookup tables below are built from new_comps.
                _f2d7f_(new_comps, this, prj, out merged, null);
                // This stays true unless the circuit's auto attribute display has a built-in
                // (non-user) ObjectID column; a failed lookup also leaves it true. It decides
                // whether the marking branch creates a separate text label for the designation.
                bool second_auto_designation_atr = true;
                // numbers_first decides where the running number goes in each designation built
                // here: for symbol M and count 3 it gives '3M' when true and 'M3' when false.
                bool numbers_first = _f2f27_(prj);
                try
                {
                    List<AttributeDisplay> cols = FindCircuitAutoAttributeDisplay(prj);
                    if (cols != null)
                        foreach (AttributeDisplay col in cols)
                            if (col.attrib_name == FTConst.ObjectID && !col.is_user_attrib)
                                second_auto_designation_atr = false;
                }
                catch { }
                // List of all occupied numbers
                List<int> occupied_suffix = new List<int>();
                // All old components
                Dictionary<string, FTComponent> comps = new Dictionary<string, FTComponent>(Components.Count);
                // New components by ID
                Dictionary<long, FTComponent> comps_by_id = new Dictionary<long, FTComponent>(Components.Count);
                // comps holds designations that are already taken: circuit components that are not
                // _f3529_ and either have _f3878_ false or _f3489_ true. When designations repeat,
                // the first component wins. The dictionary keeps growing during the main loop,
                // which is what keeps designations within one batch apart.
                foreach (FTComponent comp in Components)
                    if ((comp._f3878_ == false || comp._f3489_) && !comp._f3529_ && !comps.ContainsKey(comp.designation))
                        comps.Add(comp.designation, comp);
                // comps_by_id lets the designation code find an owner that was inserted in this
                // same batch; a repeated ID keeps the first component.
                foreach (FTComponent new_comp in new_comps)
                    if (!comps_by_id.ContainsKey(new_comp.ID))
                        comps_by_id.Add(new_comp.ID, new_comp);
                // all_conns is handed to every GetAllConnectors and GetSortedConnectors call below
                // that takes a list.
                List<FTConnector> all_conns = new List<FTConnector>();
                Dictionary<FTConnector, PointD> conn_origins = new Dictionary<FTConnector, PointD>();
                Dictionary<int, List<FTConnector>> sections = new Dictionary<int, List<FTConnector>>();
                // _f2e45_ fills sections and conn_origins from the batch. _f39bd_ uses both to
                // find a neighbouring component, here and in the connection pass at the end, where
                // conn_origins is refilled but sections is reused.
                _f2e45_(new_comps, ref sections, ref conn_origins);

                // In this ownership pass, an undesignated neighbour in the batch becomes owned by
                // the component whose connector found it. The inequality check stops two
                // components from owning each other: if A already has designation_id equal to B's
                // ID, B is not given A's ID. Components drawn like SharedResources.Fitting never
                // claim neighbours.
                foreach (FTComponent comp in new_comps)
                {
                    if (FTCompare.ComponentGraphicsEqual(comp, SharedResources.Fitting))
                        continue;
                    foreach (FTConnector conn in comp.GetAllConnectors(all_conns))
                    {
                        FTComponent near_comp = conn._f39bd_(new_comps, sections, conn_origins);
                        if (near_comp != null
                            && near_comp._f340c_.designation_id < 1 &&
                            new_comps.Contains(near_comp))
                            if (conn.component._f340c_.designation_id != near_comp.ID)
                                near_comp._f340c_.designation_id = conn.component.ID;
                    }
                }
                // add the components of the project to comps
                if (consider_project
                    && prj != null && prj._f4252_ != null
                    && prj._f2dc7_(this))
                {
                    // Project components are added only when consider_project is set and
                    // prj._f2dc7_ accepts this circuit, so designations are then kept unique
                    // across the project. Unlike in the circuit pass, _f3489_ does not admit a
                    // component that has _f3878_ set.
                    FTComponent[] ex_comps = prj._f4252_.GetAllComponents();
                    if (ex_comps != null)
                        foreach (FTComponent ex_comp in ex_comps)
                            if (!ex_comp._f3878_ && !ex_comp._f3529_ && !comps.ContainsKey(ex_comp.designation))
                                comps.Add(ex_comp.designation, ex_comp);
                }

                if (change_selection)
                    _ff36_(); // first, deselect all workspace objects

                // Maps each old designation to the one it received, keeping only the first mapping
                // per old designation. A later component with the same old designation can reuse
                // the rename, and label connectors are rewritten from this map after the loop.
                Dictionary<string, string> changed_designations = new Dictionary<string, string>(new_comps.Count);
                // The three project bases feed the first formatting call. They also overwrite
                // in_id, circ_id and loc_id when those are marked inherited: cm_base goes to
                // in_id, pr_base to circ_id and co_base to loc_id.
                string cm_base = _f2e52_(prj);
                string pr_base = _f2e53_(prj);
                string co_base = _f2e54_(prj);
                DesignationFormat fmt = FindDesignationFormat(prj);

                // Collects each connector target_id already used by components in comps (the
                // circuit and, if added, the project), keeping the first owner. New connectors
                // that point at one of these ids get their target cleared in the loop below.
                Dictionary<long, FTComponent> altered_connectors = new Dictionary<long, FTComponent>(comps.Values.Count);
                foreach (FTComponent comp in comps.Values)
                    foreach (FTConnector conn in comp.GetAllConnectors(all_conns))
                        if (conn._f39a5_ != null && conn._f39a5_.target_id > 0 && !altered_connectors.ContainsKey(conn._f39a5_.target_id))
                            altered_connectors.Add(conn._f39a5_.target_id, comp);

                // The main loop takes one component at a time in the order set above. Because each
                // designation is added to comps at the end of its pass, a component is checked
                // against the designations handed out to those before it.
                foreach (FTComponent comp in new_comps)
                {
                    // change component layers
                    if (set_layer && !DrawingLayers._f2da1_)
                    {
                        comp.GraphProps.layer = DrawingLayers.new_object_layer;
                        foreach (FTConnector comp_conn in comp.GetAllConnectors(all_conns))
                            if (comp_conn.line != null)
                                comp_conn.line.GraphProps.layer = DrawingLayers.new_object_layer;
                    }
                    if (show_hidden_designation_text && comp.label_component != null)
                        comp.label_component.GraphProps.visible = true;


                    #region Designation Format
                    // Three separate try blocks keep a failure on one text box from skipping the
                    // others. Labels get fonts only when they are themselves part of the batch, so
                    // labels of existing components keep their fonts. Bounds are recomputed only
                    // when _f359d_ is set on the text box.
                    if (apply_text_fonts)
                    {
                        try
                        {
                            if (comp.is_cross_reference_object)
                                if (comp.GraphProps.text_box != null)
                                {
                                    comp.GraphProps.text_box.font_name = FTLib.Options.Settings.CrossReferenceFont.Value;
                                    comp.GraphProps.text_box.height = FTLib.Options.Settings.CrossReferenceFontSize.Value;
                                    comp.GraphProps.text_box.font_style = (System.Drawing.FontStyle)FTLib.Options.Settings.CrossReferenceFontStyle.Value;
                                    if (comp.GraphProps.text_box._f359d_)
                                        comp.GraphProps.GetTextBounds();
                                }
                        }
                        catch { }

                        try
                        {
                            if (comp.label_component != null && new_comps.Contains(comp.label_component))
                                if (comp.label_component != null)
                                {
                                    comp.label_component.GraphProps.text_box.font_name = FTLib.Options.Settings.ComponentIDFont.Value;
                                    comp.label_component.GraphProps.text_box.height = FTLib.Options.Settings.ComponentIDFontSize.Value;
                                    comp.label_component.GraphProps.text_box.font_style = (System.Drawing.FontStyle)FTLib.Options.Settings.ComponentIDFontStyle.Value;
                                    if (comp.label_component.GraphProps.text_box._f359d_)
                                        comp.label_component.GraphProps.GetTextBounds();
                                }
                        }
                        catch { }
                        foreach (FTConnector comp_conn in comp.GetAllConnectors(all_conns))
                            try
                            {
                                if (comp_conn.label_component != null && new_comps.Contains(comp_conn.label_component))
                                    if (comp_conn.label_component.GraphProps.text_box != null)
                                    {
                                        comp_conn.label_component.GraphProps.text_box.font_name = FTLib.Options.Settings.ConnectorIDFont.Value;
                                        comp_conn.label_component.GraphProps.text_box.height = FTLib.Options.Settings.ConnectorIDFontSize.Value;
                                        comp_conn.label_component.GraphProps.text_box.font_style = (System.Drawing.FontStyle)FTLib.Options.Settings.ConnectorIDFontStyle.Value;
                                        // Only connector labels have their text cache invalidated
                                        // before the bounds are recomputed.
                                        comp_conn.label_component.GraphProps.text_box.invalidateCache();
                                        if (comp_conn.label_component.GraphProps.text_box._f359d_)
                                            comp_conn.label_component.GraphProps.GetTextBounds();
                                    }
                            }
                            catch { }
                    }
                    #endregion
                    if (change_selection
                        // we select the component only if it is not already selected as a part of another one
                        && (comp._f3891_ == null || !new_comps.Contains(comp._f3891_)))
                        // select comp
                        comp.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;

                    // In connector designation, cnt is shared by all connectors of one component
                    // in GetSortedConnectors order, whichever rule applies. For example, two
                    // electric-plug labels followed by an electric label with symbol M and numbers
                    // last give X1, X2 and M3. Connectors whose _f39a5_ is null or has _f3986_ set
                    // keep their designation.
                    if (!comp._f3529_)
                    {
                        int cnt = 0;
                        foreach (FTConnector conn in comp.GetSortedConnectors(all_conns))
                        {
                            // A target already claimed by a connector of a component in comps is
                            // dropped: the id and _f3989_ go to 0 and the reference to null.
                            if (conn._f39a5_ != null && conn._f39a5_.target_id > 0 && altered_connectors.ContainsKey(conn._f39a5_.target_id))
                            {
                                conn._f39a5_.target_id = 0;
                                conn._f39a5_._f3989_ = 0;
                                conn._f39a5_.target_reference = null;
                            }
                            try
                            {
                                if (conn._f39a5_ != null && !conn._f39a5_._f3986_)
                                    if (conn.domain == FTObject.Domain.ElectricLabel
                                        && conn._f39a5_._f154a_ == "electric-plug"
                                        )
                                        conn.designation = "X" + (++cnt);
                                    else if (string.IsNullOrEmpty(conn.designation)
                                        || ((conn._f39a5_._f154a_ != "controller-interface-target" && conn._f39a5_._f154a_ != "motor-interface-target")
                                        ))
                                    {
                                        // The default symbol comes from the EN 81346-2 option. A
                                        // symbol specification for the component can replace it
                                        // with the designation of the first requirement that
                                        // matches this connector's _f2d74_ and names a known
                                        // symbol. Controller and motor interface targets that
                                        // already have a designation skip this branch and keep it.
                                        string sym_elec = FTLib.Options.Settings.ReferenceDesignationEN81346_2.Value ? "MB" : "M";
                                        try
                                        {
                                            string sym_name = comp.DKI?.sym_name?.ToUpper();
                                            if (sym_name != null)
                                                if (SharedResources.SymbolSpecification.ContainsKey(sym_name))
                                                {
                                                    SymbolSpec sym_spec = SharedResources.SymbolSpecification[sym_name];
                                                    if (sym_spec.requirements != null && sym_spec.requirements.Count > 0)
                                                        foreach (SymbolRequirement requirement in sym_spec.requirements)
                                                            if (requirement.connector == conn._f2d74_)
                                                                if (SharedResources.SymbolSpecification.ContainsKey(requirement.symbol))
                                                                {
                                                                    sym_elec = SharedResources.SymbolSpecification[requirement.symbol].designation;
                                                                    break;
                                                                }
                                                }
                                        }
                                        catch { }
                                        // Only ElectricLabel and PropElectricLabel connectors get
                                        // the symbol and number; other domains keep their
                                        // designation and do not advance cnt.
                                        if (conn.domain == FTObject.Domain.ElectricLabel)
                                            if (numbers_first)
                                                conn.designation = (++cnt) + sym_elec;
                                            else
                                                conn.designation = sym_elec + (++cnt);
                                        else if (conn.domain == FTObject.Domain.PropElectricLabel)
                                            if (numbers_first)
                                                conn.designation = (++cnt) + sym_elec;
                                            else
                                                conn.designation = sym_elec + (++cnt);
                                    }
                            }
                            catch { }
                        }
                    }
                    // is_marked is computed before any renaming, and is used again at the end of
                    // the designation step to carry a '?' part back into cm_id.
                    bool is_marked = comp.designation.StartsWith("?")
                        || (comp._f340c_ != null && comp._f340c_.blueprint_object
                        && !string.IsNullOrEmpty(comp._f340c_.cm_id) && comp._f340c_.cm_id.StartsWith("?"));
                    // A visible designation label is created only when marking is on, and only for
                    // components that are unmarked, have a non-empty designation and no label yet.
                    // Components with _f38b5_ and objects of type _e162_ are excluded.
                    if (mark_undesignated && !string.IsNullOrEmpty(comp.designation) && !is_marked
                        && comp.label_component == null && !comp._f38b5_ && comp.ObjType != FTObject.ObjectType._e162_)
                    {
                        // This applies to components without an owner, or to those with _f38cd_
                        // set. The label text and the components from _f380e_ are separate steps:
                        // the second still runs when second_auto_designation_atr suppresses the
                        // label.
                        if (comp._f340c_.designation_id < 1 || comp._f38cd_)
                        {
                            if (second_auto_designation_atr)
                            {
                                FTComponent.ComponentGraphics._f354f_ direction;
                                FTComponent.ComponentGraphics._f3550_ position;
                                // The label starts 10 by 10. The check after the designation step
                                // rewrites the text of any label still narrower than 11 to the
                                // final designation.
                                FTComponent comp_des = new FTComponent(FTObject.ObjectType.Text, comp._f3891_, false);
                                comp_des.GraphProps.extent.Width = 10;
                                comp_des.GraphProps.extent.Height = 10;
                                direction = FTComponent.ComponentGraphics._f354f_.Right;
                                position = FTComponent.ComponentGraphics._f3550_.Center;
                                // Cable labels sit 5 units above the point from _f3954_ and read
                                // away from the cable centre: right when that point is at or left
                                // of the centre X, left otherwise. Other objects get their origin,
                                // direction and position from _f346f_.
                                if (comp.ObjType == FTObject.ObjectType.Cable)
                                {
                                    comp_des.GraphProps.origin = comp._f346f_(comp._f3954_);

                                    comp_des.GraphProps.origin.Y -= 5;
                                    if (comp_des.GraphProps.origin.X <= comp.GraphProps.center.X)
                                        direction = FTComponent.ComponentGraphics._f354f_.Right;
                                    else
                                        direction = FTComponent.ComponentGraphics._f354f_.Left;
                                }
                                else
                                {
                                    string txt = "?";
                                    comp_des.GraphProps.origin = comp._f346f_(_f12fb_, null, out direction, out position, ref txt,
                                    true,
                                     new_comps._fea7_
                                     );
                                }
                                comp_des.GraphProps.layer = comp.GraphProps.layer;
                                comp_des.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
                                // The text is the designation followed by FTConst.DotObjectID. The
                                // frame is a rectangle only when comp._f34b8_ accepts the
                                // designation format.
                                comp_des.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[] { comp.designation + FTConst.DotObjectID }, FTComponent.ComponentGraphics.FTTextBox._f35b5_._f65d_, 0, Color.Black, direction, position, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                                comp_des.GraphProps.text_box.FrameStyle = comp._f34b8_(fmt) ? FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect : FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                                Components.Add(comp_des);
                                // The two links point both ways: comp.label_component goes to the label
                                // and comp_des.parent_object goes back to the component; both must be
                                // set.
                                comp.label_component = comp_des;
                                comp_des.parent_object = comp;
                            }
                            // Whatever components _f380e_ returns are added to the circuit; null
                            // or an empty array adds nothing.
                            FTComponent[] conns = comp._f380e_
                                (true,
                                new_comps._fea7_
                                , _f12fb_,
                                null);
                            if (conns != null && conns.Length > 0)
                                Components.AddRange(conns);
                        }
                    }
                    // sheet object is not automatically designated
                    if (!comp._f38b5_)
                    {
                        // A component with _f3878_ set and no '?' is only marked, when marking is
                        // on, and passes its designation to its bound connectors; it is not
                        // renamed or added to comps. A _f3878_ component that already starts with
                        // '?' takes neither branch.
                        if (comp._f3878_ && !comp.designation.StartsWith("?"))
                        {
                            if (mark_undesignated && !comp.designation.StartsWith("?"))
                                comp.designation = "?" + comp.designation;
                            foreach (FTConnector comp_conn in comp.GetAllConnectors(all_conns))
                            {
                                if (comp_conn._f39a5_ != null && comp_conn._f39a5_._f3986_)
                                    comp_conn.designation = comp.designation;
                            }
                        }
                        else if (!comp._f3529_ && !comp._f3878_)
                        {
                            string old_designation = comp.designation;
                            string designation;
                            // these are already Designated
                            bool designated = comp._f340c_.blueprint_object
                                && (comp.ObjType != FTObject.ObjectType.Text || comp._f340c_.cm_id?.StartsWith("?") != true);
                            // Blueprint components count as designated, except text objects whose
                            // cm_id begins with '?'; those take the plain renaming branch.
                            if (designated)
                            {
                                #region Designate Already
                                // auto_designate can drop to false below if the prefix regex
                                // throws, which switches the code to the suffix rule.
                                bool auto_designate = do_auto_designation;
                                if (comp._f340c_.inherited_in)
                                    comp._f340c_.in_id = cm_base;
                                if (comp._f340c_.inherited_circ)
                                    comp._f340c_.circ_id = pr_base;
                                if (comp._f340c_.inherited_loc)
                                    comp._f340c_.loc_id = co_base;
                                // With marking on and auto designation off, cm_id gets a leading
                                // '?' once.
                                if (mark_undesignated && !do_auto_designation && comp._f340c_.cm_id?.StartsWith("?") != true)
                                    comp._f340c_.cm_id = "?" + comp._f340c_.cm_id;
                                // format of designation
                                string modified_designation = comp._f340c_.cm_id;
                                // The format string follows the designating system: fluidic by
                                // default, electric or utility otherwise. If the format object has
                                // none for that system, a value from SharedResources, chosen by
                                // the same system, is used.
                                var designationFormat = fmt.fluidic;
                                if (comp._f340c_.designating_system == FTComponent.DesignatingSystem.Electric)
                                {
                                    designationFormat = fmt.electric;
                                }
                                else if (comp._f340c_.designating_system == FTComponent.DesignatingSystem.UserDefined)
                                {
                                    designationFormat = fmt.utility;
                                }
                                if (designationFormat == null)
                                {
                                    designationFormat = SharedResources.CustomLangFileName;
                                    if (comp._f340c_.designating_system == FTComponent.DesignatingSystem.Electric)
                                    {
                                        designationFormat = SharedResources.CustomDbFileName;
                                    }
                                    else if (comp._f340c_.designating_system == FTComponent.DesignatingSystem.UserDefined)
                                    {
                                        designationFormat = SharedResources.CustomTemplateFileName;
                                    }
                                }
                                // The first candidate uses the project bases directly, whatever
                                // the inherited flags; the later calls use the component's own
                                // in_id, circ_id and loc_id.
                                designation = FTComponent.DetailedDesignation.FormatString(designationFormat
                                , cm_base,
                                    pr_base,
                                    comp._f340c_.description,
                                    comp._f340c_.inherited_object,
                                    comp._f340c_.cm_pre,
                                    modified_designation,
                                    comp._f340c_.cm_post,
                                    co_base, null, circuit_number
                                    ,
                                    comp._f2f1_);
                                int i = 2;
                                // Without %CM% in the format, clashes are resolved on the raw
                                // cm_id: if 'V1' is taken it becomes 'V1_2', then 'V1_3', until
                                // comps has no such key or i passes 100000. That unformatted
                                // string then becomes the designation.
                                if (designationFormat == null || !designationFormat.Contains("%CM%"))
                                    while (comps.ContainsKey(designation))
                                    {
                                        designation = modified_designation =
                                            comp._f340c_.cm_id
                                            + "_" + i;
                                        if (i++ > 100000)
                                            break;
                                    }
                                else
                                {
                                    string cf = null;
                                    // Both patterns strip trailing digits and underscores, and the
                                    // numbers-first one also strips leading digits. Under numbers
                                    // first, '12MB3' gives 'MB'; otherwise 'V12' gives 'V' and
                                    // 'V_3' gives 'V'. i stays 2, so numbering later starts from
                                    // 1.
                                    if (auto_designate)
                                        try
                                        {
                                            if (numbers_first)
                                                cf = System.Text.RegularExpressions.Regex.Replace(comp._f340c_.cm_id,
                                                    "^[\\d]*(?<pre>.*?)[\\d_]*$", "${pre}",
                                                    System.Text.RegularExpressions.RegexOptions.RightToLeft);
                                            else
                                                cf = System.Text.RegularExpressions.Regex.Replace(comp._f340c_.cm_id,
                                                            "^(?<pre>.*?)[\\d_]*$", "${pre}",
                                                            System.Text.RegularExpressions.RegexOptions.RightToLeft);
                                        }
                                        catch
                                        {
                                            auto_designate = false;
                                        }
                                    // Under the suffix rule, cf is cm_id without a trailing
                                    // '_digits', plus '_', and i is the trailing number plus one.
                                    // 'V1_4' gives cf 'V1_' and i 5, and 'V1' gives cf 'V1_' and i
                                    // 2. With no trailing digits the parse fails and i stays 2.
                                    if (!auto_designate)
                                        try
                                        {
                                            // remove a numbering suffix such as _0
                                            cf = System.Text.RegularExpressions.Regex.Replace(comp._f340c_.cm_id, "_\\d*$",
                                                    "", System.Text.RegularExpressions.RegexOptions.RightToLeft) + "_";

                                            System.Text.RegularExpressions.Match mtch = System.Text.RegularExpressions.Regex.Match(comp._f340c_.cm_id,
                                                "\\d+$",
                                                System.Text.RegularExpressions.RegexOptions.RightToLeft);
                                            if (mtch.Groups.Count > 0)
                                                if (int.TryParse(mtch.Groups[0].ToString(), out int vl))
                                                    i = vl + 1;
                                        }
                                        catch { }
                                    if (cf == null)
                                        cf = "";
                                    // auto_number is cleared if the bound connector supplies a
                                    // designation or the owner check below succeeds; otherwise the
                                    // loop at the end searches for a free number.
                                    bool auto_number = true;
                                    // If there is a bound connector, take over its designation
                                    try
                                    {
                                        // A bound virtual connector is followed through _f398a_ to
                                        // a connector in this circuit or, failing that, in the
                                        // project. With the DetailedDesignation feature, the
                                        // component becomes owned by that connector's component,
                                        // and copies its _f319f_ only if that component is a
                                        // blueprint object.
                                        FTConnector bconn = comp.FindVirtualConnector();
                                        if (bconn != null && bconn._f39a5_ != null && bconn._f39a5_._f3986_)
                                        {
                                            long new_C_id = bconn._f39a5_._f398a_;
                                            FTConnector linked_conn = _ff33_(new_C_id);

                                            if (linked_conn == null && prj != null)
                                                linked_conn = prj._ff33_(new_C_id);
                                            if (linked_conn != null)
                                            {
                                                if (SharedResources.IsFeatureEnabled(SharedResources.Features.DetailedDesignation))
                                                {
                                                    comp._f340c_.designation_id = linked_conn.component.ID;
                                                    if (linked_conn.component._f340c_.blueprint_object)
                                                        comp._f340c_._f319f_ = linked_conn.component._f340c_._f319f_;
                                                    else
                                                        comp._f340c_._f319f_ = false;
                                                }
                                                if (!string.IsNullOrEmpty(linked_conn.designation))
                                                {
                                                    modified_designation = linked_conn.designation;
                                                    // The connector designation is trimmed to its %CM%
                                                    // part. A first character written before %CM% in the
                                                    // format is dropped, so '-K1' becomes 'K1' under a
                                                    // format containing '-%CM%'. Then a leading copy of
                                                    // the linked component's designation and any
                                                    // separators are removed, so 'A1.K1' under component
                                                    // 'A1' gives 'K1'. An empty remainder keeps the
                                                    // longer text.
                                                    if (modified_designation != null && modified_designation.Length > 1
                                                        && designationFormat.Contains(modified_designation[0] + "%CM%"))
                                                        modified_designation =
                                                            modified_designation.Substring(1);

                                                    if (!string.IsNullOrEmpty(linked_conn.component.designation) &&
                                                        modified_designation.StartsWith(linked_conn.component.designation))
                                                    {
                                                        string temp_par = modified_designation.Substring(linked_conn.component.designation.Length);
                                                        temp_par = temp_par.TrimStart(".-:_,;*+/\\|".ToCharArray());
                                                        if (temp_par.Length > 0)
                                                            modified_designation = temp_par;
                                                    }
                                                    designation = FTComponent.DetailedDesignation.FormatString(designationFormat,
                                                        comp._f340c_.in_id,
                                                        comp._f340c_.circ_id,
                                                        comp._f340c_.description,
                                                        comp._f340c_.inherited_object,
                                                        comp._f340c_.cm_pre,
                                                        modified_designation,
                                                        comp._f340c_.cm_post,
                                                        comp._f340c_.loc_id
                                                        , null,
                                                        circuit_number
                                                        ,
                                                        comp._f2f1_);
                                                    auto_number = false;
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                    bool is_own_designation = comp._f3828_;
                                    try
                                    {
                                        // A component that does not own its designation, and whose
                                        // owner was inserted in the same batch, is renamed under
                                        // that owner using cf plus i-1 (i-1 first when numbers come
                                        // first).
                                        if (!is_own_designation && comps_by_id.TryGetValue(comp._f340c_.designation_id, out FTComponent fam))
                                        {
                                            // The owner's _f340c_ is stored as inherited_object
                                            // and passed to FormatString along with the numbered
                                            // cf.
                                            comp._f340c_.inherited_object = fam._f340c_;
                                            designation = FTComponent.DetailedDesignation.FormatString(designationFormat
                                            , comp._f340c_.in_id,
                                                comp._f340c_.circ_id,
                                                comp._f340c_.description,
                                                comp._f340c_.inherited_object,
                                                comp._f340c_.cm_pre,
                                                modified_designation = numbers_first ? (i - 1) + cf : cf + (i - 1),
                                                comp._f340c_.cm_post,
                                                comp._f340c_.loc_id
                                                , null,
                                                circuit_number, comp._f2f1_);
                                        }
                                    }
                                    catch { }
                                    // The candidate is accepted without numbering only under three
                                    // conditions: the component has an owner (designation_id above
                                    // 0); cm_id already contains a digit or the owner is in this
                                    // batch; and the component owns its designation or the
                                    // candidate is still free.
                                    if (comp._f340c_.designation_id > 0 && (comp._f340c_.cm_id?.IndexOfAny("0123456789".ToCharArray()) >= 0 || comps_by_id.ContainsKey(comp._f340c_.designation_id))
                                        && (is_own_designation || !comps.ContainsKey(designation)))
                                        auto_number = false;
                                    // perform an automatic naming if the connection with other objects has failed
                                    if (auto_number)
                                    {
                                        // Each try uses i-1 and then raises i, so the first
                                        // candidate is cf plus 1 when i is 2. With cf 'V' and 'V1'
                                        // taken, the tries are 'V1', then 'V2', which is free, so
                                        // modified_designation ends as 'V2'. The cap at 100000
                                        // ends the loop even if every candidate is taken.
                                        while (true)
                                        {
                                            if (numbers_first)
                                                designation = FTComponent.DetailedDesignation.FormatString(designationFormat,
                                                comp._f340c_.in_id,
                                                    comp._f340c_.circ_id,
                                                    comp._f340c_.description,
                                                    comp._f340c_.inherited_object,
                                                    comp._f340c_.cm_pre,
                                                    modified_designation = (i - 1) + cf,
                                                    comp._f340c_.cm_post,
                                                    comp._f340c_.loc_id
                                                    , null,
                                                    circuit_number
                                                    ,
                                                    comp._f2f1_);
                                            else
                                                designation = FTComponent.DetailedDesignation.FormatString(designationFormat,
                                                comp._f340c_.in_id,
                                                    comp._f340c_.circ_id,
                                                    comp._f340c_.description,
                                                    comp._f340c_.inherited_object,
                                                    comp._f340c_.cm_pre,
                                                    modified_designation = cf + (i - 1),
                                                    comp._f340c_.cm_post,
                                                    comp._f340c_.loc_id
                                                    , null,
                                                    circuit_number
                                                    ,
                                                    comp._f2f1_);
                                            if (i++ > 100000)
                                                break;
                                            if (!comps.ContainsKey(designation))
                                                break;
                                        }
                                    }
                                }
                                // Every designated path writes back the %CM% part it ended with,
                                // including any '_n' suffix from the no-%CM% loop.
                                comp._f340c_.cm_id = modified_designation;
                                #endregion
                            }
                            else
                            {
                                // A text whose box has exactly one variable line starting with its
                                // own designation and a dot is left unmarked. Anything else,
                                // including no text box, gets the '?' prefix. An error here leaves
                                // the designation as it is.
                                if (mark_undesignated && !comp.designation.StartsWith("?"))
                                {
                                    try
                                    {
                                        if (comp.GraphProps.text_box == null || comp.GraphProps.text_box.variableLines == null || comp.GraphProps.text_box.variableLines.Length != 1
                                        || !comp.GraphProps.text_box.variableLines[0].StartsWith(comp.designation + "."))
                                            comp.designation = "?" + comp.designation;
                                    }
                                    catch
                                    {
                                    }
                                }

                                designation = comp.designation;
                                // Clashes are resolved by adding a '_n' suffix to the base without
                                // its old suffix: if 'P' is taken it gives 'P_2', and if 'P_2' is
                                // taken it gives 'P_3', since the base is then 'P_'.
                                string modified_dwg_des_2 = System.Text.RegularExpressions.Regex.Replace(comp.designation, "_\\d*$",
                                        "",
                                        System.Text.RegularExpressions.RegexOptions.RightToLeft) + "_";
                                int ix = 2;
                                // If the designation is taken, and an earlier component in this
                                // batch with the same old designation was already renamed, and
                                // both components have a virtual connector, this one gets that
                                // same new designation instead of a fresh number.
                                if (comps.ContainsKey(designation) && changed_designations.ContainsKey(old_designation)
                                    && comp.FindVirtualConnector() != null && comps[designation].FindVirtualConnector() != null)
                                    designation = changed_designations[old_designation];
                                else
                                    while (comps.ContainsKey(designation))
                                    {
                                        designation = modified_dwg_des_2 + ix;
                                        if (ix++ > 1000000)
                                            break;
                                    }
                            }

                            // Recording happens even when nothing changed, so an unchanged
                            // designation maps to itself.
                            if (!changed_designations.ContainsKey(old_designation))
                                changed_designations.Add(old_designation, designation);
                            if (old_designation != designation)
                            {
                                // Dialog text lines are rewritten when they start with the old
                                // designation and a dot and _f344e_ rates their remainder above 0.
                                // Replace swaps every occurrence of the old designation plus dot
                                // in such a line.
                                if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsDialogElement && comp.GraphProps.text_box.variableLines != null)
                                {
                                    for (int i = 0; i < comp.GraphProps.text_box.variableLines.Length; i++)
                                    {
                                        string value = comp.GraphProps.text_box.variableLines[i];
                                        if (value.StartsWith(old_designation + ".") && comp._f344e_(value.Substring(old_designation.Length + 1)) > 0)
                                            comp.GraphProps.text_box.variableLines[i] = value.Replace(old_designation + ".", designation + ".");
                                    }
                                }
                                comp.designation = designation;
                                // For marked blueprint components, cm_id becomes the designation
                                // from its first '?' onwards, so '-?V1' gives '?V1'.
                                if (is_marked && comp._f340c_.blueprint_object
                                    && designation.IndexOf('?') >= 0)
                                    comp._f340c_.cm_id = designation.Substring(designation.IndexOf('?'));
                                // Bound connectors follow the new designation. Electric label
                                // connectors among them also lose their target, set to -1 here,
                                // where a taken target above was set to 0.
                                foreach (FTConnector comp_conn in comp.GetAllConnectors(all_conns))
                                {
                                    if (comp_conn._f39a5_ != null && comp_conn._f39a5_._f3986_)
                                    {
                                        comp_conn.designation = comp.designation;
                                        if (comp_conn.domain == FTObject.Domain.ElectricLabel)
                                        {
                                            comp_conn._f39a5_.target_reference = null;
                                            comp_conn._f39a5_._f3989_ = -1;
                                            comp_conn._f39a5_.target_id = -1;
                                        }
                                    }
                                }
                            }
                            // Registers the final designation so each later component in the batch
                            // is checked against it.
                            if ((!comp._f3878_ || comp.designation.StartsWith("?")) && !comp._f3529_
                                && !comps.ContainsKey(comp.designation))
                                comps.Add(comp.designation, comp);
                        }
                    }
                    // Any label narrower than 11, such as the 10-wide label created above if
                    // nothing widened it, gets the final designation as its only line and is
                    // measured again.
                    if (comp.label_component != null && comp.label_component.GraphProps.extent.Width < 11)
                    {
                        comp.label_component.GraphProps.text_box.lines = new string[] { comp.designation };
                        comp.label_component.GraphProps.GetTextBounds();
                    }

                    try
                    {
                        // For Grafcet numbering, the next 'name' is one above the highest numeric
                        // name among circuit components with _f34fd_, starting at 1; names that do
                        // not parse are ignored. Values already given out in this call are skipped
                        // through occupied_suffix. With names 1 and 3 present the result is 4, or
                        // 5 if 4 was given out earlier in this call.
                        if (comp._f3406_ != null && comp._f3406_.MoName != null)
                        {

                            if (SharedResources.IsFeatureEnabled(SharedResources.Features.Grafcet))
                                if (comp._f34fd_)
                                {
                                    //تشکیل مجموعه آدرسها
                                    int serial = 1;
                                    foreach (FTComponent comp2 in Components)
                                        if (comp2._f34fd_)
                                        {
                                            string ind = comp2._f3406_.GetStringValue("name");
                                            int refnum;
                                            if (int.TryParse(ind, out refnum) && refnum >= serial)
                                                serial = refnum + 1;
                                        }
                                    // جستجوی آدرس آزاد
                                    while (occupied_suffix.Contains(serial))
                                        ++serial;
                                    // درج آدرس جدید, یادآوری آدرس آزاد استفاده شده
                                    comp._f3406_.SetParameterValue("name", serial.ToString());
                                    occupied_suffix.Add(serial);
                                }
                        }
                    }
                    catch { }
                }
                #region Connection of graphic objects to each other
                // Origins are refreshed after the designation step and limited to visible
                // connectors of the batch. _f39b4_ then links each connector to its neighbour in
                // the batch, using the sections built at the start.
                conn_origins.Clear();
                foreach (FTComponent comp in new_comps)
                    foreach (FTConnector conn in comp.GetAllConnectors(all_conns))
                        if (conn.GraphProps.visible)
                            conn_origins[conn] = conn.Origin;
                // Determining the close ties
                foreach (FTComponent comp in new_comps)
                    foreach (FTConnector conn in comp.GetAllConnectors(all_conns))
                    {
                        FTComponent near_comp = conn._f39bd_(new_comps, sections, conn_origins);
                        if (near_comp != null && new_comps.Contains(near_comp))
                            conn._f39b4_(near_comp, new_comps, numbers_first, sections, conn_origins);
                    }
                #endregion
                // Number designations without digits per owning component
                Dictionary<long, int> nums = new Dictionary<long, int>();
                // This applies to blueprint components with _f34da_ set whose cm_id is unmarked
                // and has no digit, and that do not own their designation. Components that share
                // an owner count up from 1: two 'V' entries under owner 7 give 'V1' and 'V2', or
                // '1V' and '2V' with numbers first. A component without an owner always gets 1.
                foreach (FTComponent comp in new_comps)
                    if (comp._f34da_ && comp._f340c_.blueprint_object
                        && comp._f340c_.cm_id != null
                        && !comp._f340c_.cm_id.StartsWith("?")
                        )
                        if (comp._f340c_.cm_id.IndexOfAny("0123456789".ToCharArray()) < 0)
                            if (!comp._f3828_)
                            {
                                long id = comp._f340c_.designation_id;
                                if (id > 0)
                                {
                                    int last_num = 1;
                                    if (nums.ContainsKey(id))
                                        last_num = nums[id] + 1;
                                    nums[id] = last_num;
                                    if (numbers_first)
                                        comp._f340c_.cm_id = last_num
                                                + comp._f340c_.cm_id;
                                    else
                                        comp._f340c_.cm_id += last_num;
                                }
                                else if (numbers_first)
                                    comp._f340c_.cm_id = "1" + comp._f340c_.cm_id;
                                else
                                    comp._f340c_.cm_id += "1";
                            }
                // Update connector designations that refer to renamed components
                foreach (FTComponent comp in new_comps)
                    foreach (FTConnector conn in comp.GetAllConnectors(all_conns))
                        if (conn.IsLabel && !string.IsNullOrEmpty(conn.designation))
                            if (changed_designations.ContainsKey(conn.designation))
                                conn.designation = changed_designations[conn.designation];
                // With the FluidDrawV7 feature, each connector line that is designated, unmarked
                // and not flagged _f2f1d_ is passed to _f2f12_ with the cable designations already
                // handled in this call, then added to that set. A failure ends this step silently.
                try
                {
                    if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
                    {
                        var new_item_cables = new HashSet<string>();
                        foreach (FTComponent comp in new_comps)
                        {
                            foreach (FTConnector conn in comp.GetAllConnectors())
                                if (conn.line != null && !conn.line._f2f1d_ && !string.IsNullOrEmpty(conn.line.designation) && !conn.line.designation.StartsWith("?"))
                                {
                                    _f2f12_(conn.line, conn.line.designation, prj, consider_project, new_item_cables);
                                    new_item_cables.Add(conn.line.designation);
                                }
                        }
                    }
                }
                catch { }
            }
        }
    }
}
