/*
 * Reads one component element from the shared XML reader into an FTComponent and returns it, or
 * returns null when the element has no attributes. The element name sets a first object type. The
 * start tag's attributes then fill in identity, library linking, placement, graphics and model
 * data. A child loop hands connectors, table definitions, parameters, attribute blocks and nested
 * components to the other reader methods, and calls itself for nested components. Afterwards,
 * text-like elements whose first primitive is text become text boxes, and typed components with a
 * designation are registered in the caller's maps and list. Every attribute read must come before
 * the child loop, because reading children moves the reader off the start tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using System.IO.Compression;
using System.ComponentModel.Composition;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// The reader must be on the component's start element. The maps passed in are shared by
        /// every component of one read, including nested calls. _f49d0_ supplies graphics by key,
        /// mod_map supplies model entries by name, sym_lib_graphics supplies library symbols by
        /// lower-case reference and _f49d1_ supplies file-name replacements. _f49d2_, components,
        /// _f49d3_, _f48e7_ and logo_box_refs collect the results. flex_list_map and
        /// static_table_map go only to the table readers, and old_designation_mapping is only
        /// passed on to Parse_Attributes and the nested call.
        /// </summary>
        FTComponent _f4825_(Dictionary<string, FTComponent.ComponentGraphics> _f49d0_, Dictionary<string, string> flex_list_map, Dictionary<string, string> static_table_map, Dictionary<string, FTComponent.ModelParameters._c1af_> mod_map, Dictionary<string, FTComponent> _f49d2_, FTCircuit.ComponentList<FTComponent> components, List<_s5c_> _f49d3_, List<_s5d_> _f48e7_, Dictionary<long, long> logo_box_refs, Dictionary<string, FTCircuit> sym_lib_graphics, Dictionary<string, string> _f49d1_, Dictionary<string, string> old_designation_mapping)
        {
            // Without attributes nothing is read and null is returned. The reader is not advanced,
            // so it stays on this element.
            if (input.HasAttributes)
            {
                // The type Component set here survives only if the element name matches none of
                // the names below, no model name overrides it later and no library symbol replaces
                // the object.
                FTComponent _f48f4_ = new FTComponent(FTObject.ObjectType.Component);
                // _f4997_ to _f499e_ are filled by typed child elements and, after the child loop,
                // at most one of them is attached to a table text box, chosen in a fixed order.
                // _f4996_ goes only to the _ec8_ text box.
                FTCircuit.SelectedAttribsList _f4996_ = null;
                FTCircuit.GenericAttribs _f4997_ = null;
                FTCircuit.CircuitAttribs _f4998_ = null;
                FTCircuit.CableList _f4999_ = null;
                FTCircuit.ConnectionList _f499a_ = null, _f499b_ = null;
                FTCircuit.SwitchingElementsTable _f499c_ = null;
                FTCircuit.FlexList _f499d_ = null;
                FTCircuit.Table _f499e_ = null;
                // Parameter set for this component, fetched from _f12fb_ once the attributes are
                // read. Connector labels and texts are resolved against it. It stays null when
                // _f12fb_ is null or GetClass returns null.
                FTKB.FTClass par = null;
                // Both values are filled from child elements and reach the text box only when this
                // element is turned into one.
                string[] svg_vendor_description_languages = null;
                string linked_designation = null;
                // This designation drives the connector index redirect, the legacy designation
                // copy and the registration at the end. An absent attribute gives the empty
                // string, which prevents registration.
                string this_designation = ReadString(_f45cf_, "");
                // Set only for the first old-drawing element name. The second one sets _f38a6_
                // instead and still reads the nested blocks.
                bool is_old_drawing = false;
                // Old drawings skip text, detail, enclosure, terminal, cable, line-style and the
                // other nested blocks below.
                if (input.Name == _f4574_) { _f48f4_.ObjType = FTObject.ObjectType._e15b_; is_old_drawing = true; }
                else if (input.Name == _f4575_) { _f48f4_.ObjType = FTObject.ObjectType._e15b_; _f48f4_._f38a6_ = true; _f48f4_._f38aa_ = ReadBoolAttribute(_f4647_, false); }
                else if (input.Name == _f4573_) _f48f4_.ObjType = FTObject.ObjectType.Text;
                else if (input.Name == _f4645_) _f48f4_.ObjType = FTObject.ObjectType._ec8_;
                else if (input.Name == _f4646_) _f48f4_.ObjType = FTObject.ObjectType.Table;
                else if (input.Name == _f464c_) _f48f4_.ObjType = FTObject.ObjectType.connlink;
                else if (input.Name == _f4650_) _f48f4_.ObjType = FTObject.ObjectType.TerminalStrip;
                else if (input.Name == _f4652_) _f48f4_.ObjType = FTObject.ObjectType._e160_;
                else if (input.Name == _f45aa_) _f48f4_.ObjType = FTObject.ObjectType.Cable;
                else if (input.Name == _f464b_) _f48f4_.ObjType = FTObject.ObjectType._e161_;
                else if (input.Name == _f4649_) _f48f4_.ObjType = FTObject.ObjectType._e162_;
                else if (input.Name == _f464a_) _f48f4_.ObjType = FTObject.ObjectType._e163_;
                else if (input.Name == _f46f5_) _f48f4_.ObjType = FTObject.ObjectType._e164_;

                // Sub components read their designation text from the value attribute, and their
                // text box later gets the _e186_ type and is split into lines.
                var is_sub_component = ReadBoolAttribute(_f4620_);
                // This placeholder stays when the element is not a sub component. The parts-list
                // and table text boxes below still use it as their line text.
                string det_component_designation = "<...>";
                // When the value attribute is absent, the designation falls back to the
                // placeholder.
                if (is_sub_component)
                    det_component_designation = ReadString(_f45e0_, det_component_designation);
                // The frame style is read only when frames are enabled and defaults to a
                // rectangle. Otherwise there is no frame.
                var show_details_frame = ReadBoolAttribute(_f4623_) ? ReadTextFrameStyle("frame-type", FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect) : FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
                // Both flags go straight to the text box: the border flag into _f359d_ and the
                // marked flag into WordWrap.
                var show_det_comp_border = ReadBoolAttribute(_f4689_, true);
                var show_det_comp_marked = ReadBoolAttribute(_f468a_, false);
                // A non-empty name turns a text element whose first primitive is text into a
                // bitmap instead of a text box.
                var det_comp_bg_image_name = ReadString("bg-image");
                // Both arrays stay null unless they are read below. They end up on the text box as
                // attribute IDs and attribute ID lists.
                long[] connector_indices = null;
                long[][] thread_indices = null;
                // Both formats read thread indices as well. An empty thread array is normalised to
                // null so later checks only need a null test.
                if (read_ids || _f4758_)
                {
                    // The array may be absent, so every later use tests it for null first.
                    connector_indices = ReadLongArray(_f4590_);
                    thread_indices = _f47d9_(_f4738_);
                    if (thread_indices != null && thread_indices.Length < 1)
                        thread_indices = null;
                    // An index equal to this element's designation without its first character is
                    // redirected to the new component's ID. For example, designation "X42" turns
                    // index 42 into the component's ID.
                    if (!read_ids && connector_indices != null && this_designation != null && this_designation.Length > 1)
                    {
                        // The comparison is done on text. Index 42 matches designation "X42" but
                        // not "X042".
                        for (int i = 0; i < connector_indices.Length; ++i)
                            if (connector_indices[i].ToString() == this_designation.Substring(1))
                                connector_indices[i] = _f48f4_.ID;
                    }
                    // The link mapping gets the indices only under _f4763_ in this branch, but
                    // always in the other branch.
                    if (_f4763_ && connector_indices != null)
                        link_mapping[_f48f4_] = connector_indices;
                }
                else
                {
                    // In this branch only the connector indices are read, so the thread indices
                    // stay null.
                    connector_indices = ReadLongArray(_f4590_);
                    if (connector_indices != null)
                        link_mapping[_f48f4_] = connector_indices;
                }

                // Only Text elements carry this value. The type tested here is still the one taken
                // from the element name, before any model name changes it.
                if (_f48f4_.ObjType == FTObject.ObjectType.Text)
                    _f48f4_._f388d_ = ReadLongAttribute(_f4705_);

                // With _f475a_ set, a non-empty printable part number becomes the component's
                // name. Empty or missing values leave the name alone.
                if (_f475a_)
                {
                    string printable_part_no = ReadString(_f46a6_);
                    if (!string.IsNullOrEmpty(printable_part_no))
                        _f48f4_.Name = printable_part_no;
                }

                // A key that is not in the graphics map is ignored, and the component keeps the
                // graphics it was created with.
                var graph_props_key = ReadString(_f458e_, "");
                if (graph_props_key != null && graph_props_key.Length > 0)
                {
                    if (_f49d0_.ContainsKey(graph_props_key))
                    {
                        var cg = _f49d0_[graph_props_key];
                        _f48f4_.GraphProps = cg;
                        // Connectors of the shared graphics are pointed back at this component
                        // unless _f475c_ is set.
                        if (!_f475c_)
                            foreach (var cc in _f48f4_.GetAllConnectors())
                                cc.component = _f48f4_;
                    }
                }

                // An empty model key, or one not in mod_map, leaves the model entry unchanged.
                var my_mod = ReadString(_f46ef_, "");
                if (my_mod != null && my_mod.Length > 0 && mod_map.ContainsKey(my_mod))
                {
                    _f48f4_._f3406_._f3849_ = mod_map[my_mod];
                    // Entries with a version below 1 are discarded, so the component ends up with
                    // no entry at all.
                    if (_f48f4_._f3406_._f3849_.version < 1)
                        _f48f4_._f3406_._f3849_ = null;
                }

                // A failure partway through this guarded block keeps every value set before it and
                // skips the rest of the block. Reading then goes on with the attributes after it.
                if (legacy_format)
                {
                    try
                    {
                        // An empty reference skips linking entirely. The NA branch below runs only
                        // when the library map exists and a non-empty reference is not in it.
                        var linked_symbol_ref = ReadString("symbol-lib-ref", "");
                        // Library keys are looked up in lower case, so the reference matches
                        // regardless of case.
                        if (sym_lib_graphics != null && linked_symbol_ref.Length > 0)
                            if (sym_lib_graphics.ContainsKey(linked_symbol_ref.ToLower()))
                            {
                                // Clones of the library entry are used so the cached library
                                // graphics are never changed by later moves or renames.
                                var linked_components = sym_lib_graphics[linked_symbol_ref.ToLower()].Clone(true, true, true);
                                // Every clone joins the component list, so the other parts of the
                                // library symbol stay alongside the one chosen below.
                                components.AddRange(linked_components);
                                FTComponent sym_comp = null;
                                foreach (var lc in linked_components)
                                {
                                    // Non-null user attribute lists on the clones are replaced by
                                    // empty lists. Null lists stay null.
                                    if (lc.UserAttributes != null) lc.UserAttributes = new List<FTComponent.ComponentAttribute>();
                                    // Among matching candidates, the one with the highest count
                                    // for the pneumatic kind wins. On a tie the first one found is
                                    // kept.
                                    if ((lc.ObjType == FTObject.ObjectType.Component && !lc._f38b5_ || lc._f38a6_) && lc._f38d5_ && (string.IsNullOrEmpty(lc.DKI.sym_name) || lc.DKI.sym_name == linked_symbol_ref || lc.GroupParent == null) && (sym_comp == null || lc._f3967_(FTObject.Domain.Pneumatic) > sym_comp._f3967_(FTObject.Domain.Pneumatic)))
                                        sym_comp = lc;
                                }

                                // When no clone qualifies, the newly created component is kept and
                                // none of the clones is removed from the list.
                                if (sym_comp != null)
                                {
                                    // From here on the chosen clone is the component being read,
                                    // so all later attributes and children apply to it.
                                    _f48f4_ = sym_comp;
                                    // Parks the library symbol at X = -100000 relative to its own
                                    // origin. The move by the read origin further down is also
                                    // relative, so without an origin attribute the symbol stays
                                    // parked there.
                                    _f48f4_.GetGroupRoot()._f38c7_(-100000 - _f48f4_.GetGroupRoot().GraphProps.origin.X, 0);
                                    // The symbol name takes the reference exactly as it is written
                                    // in the file, not the lower-case lookup key.
                                    _f48f4_.DKI.sym_name = linked_symbol_ref;
                                    // The chosen symbol becomes this component, so it leaves the
                                    // list here. It is added back only at registration, and only
                                    // when it has a designation and a type other than NA.
                                    components.Remove(sym_comp);
                                }
                            }
                            else
                            {
                                // A missing library symbol marks the component NA, which keeps it
                                // out of registration further down. The reference is recorded in
                                // the shared missing-symbol table.
                                _f48f4_.ObjType = FTObject.ObjectType.NA;
                                // A repeated missing reference only sets the same key again, so
                                // each reference appears once in the table.
                                SharedResources.symbols_missing[linked_symbol_ref] = true;
                            }

                        // This inner guard stops a failure in the designation reads from skipping
                        // the position, margin and dock attributes that follow.
                        try
                        {
                            _f48f4_._f352a_ = this_designation;
                            // The sub and secondary references are independent. Both may be
                            // present, and each one sets blueprint_object.
                            var sub_of_designation = ReadString("sub-of", "");
                            if (!string.IsNullOrEmpty(sub_of_designation))
                            {
                                _f48f4_._f340c_.blueprint_object = true;
                                _f48f4_._f340c_._f1ca4_ = sub_of_designation;
                            }

                            var secondary_of_designation = ReadString("secondary-of", "");
                            if (!string.IsNullOrEmpty(secondary_of_designation))
                            {
                                _f48f4_._f340c_.blueprint_object = true;
                                _f48f4_._f1ca5_ = secondary_of_designation;
                                // This false may be changed by the parts-list rule further down:
                                // it is kept only when _f3529_ is set, and otherwise the attribute
                                // decides.
                                _f48f4_.display_in_parts_lists = false;
                            }
                        }
                        catch { }
                        var ver_pos = ReadDoubleAttribute("vertical-position", 0);
                        // Another example: 1.0 gives -1200, and -0.5 gives 1500 because the
                        // integer part is 0 and the fraction -0.5 times 3000 is negated.
                        if (ver_pos != 0)
                        {
                            // Integer steps count 1200 units and the fractional part is scaled by
                            // 3000, upward being negative. For example, 2.5 gives -(2*1200 +
                            // 0.5*3000) = -3900.
                            var py = -(((int)ver_pos) * 600 * 2 + (ver_pos - ((int)ver_pos)) * 1500.0 * 2);
                            // The shift is relative, so subtracting the current origin Y lands the
                            // origin exactly on the computed position.
                            _f48f4_.GetGroupRoot()._f38c7_(0, py - _f48f4_.GraphProps.origin.Y);
                        }

                        // The flag is only ever set here, never cleared, so a false attribute
                        // keeps an existing page break.
                        var page_break = ReadBoolAttribute("page-break");
                        if (page_break)
                            _f48f4_.GraphProps._f3552_ = true;
                        // Absent margins give 0 and replace any margin the object had, including
                        // one on a library clone.
                        _f48f4_.GraphProps._f3557_ = ReadDoubleAttribute("margin-left", 0);
                        _f48f4_.GraphProps._f3558_ = ReadDoubleAttribute("margin-right", 0);
                        _f48f4_.GraphProps._f3559_ = ReadDoubleAttribute("margin-top", 0);
                        _f48f4_.GraphProps._f355a_ = ReadDoubleAttribute("margin-bottom", 0);

                        // Dock values other than these three leave the dock setting unchanged.
                        var dock = ReadString("dock", "");
                        if (!string.IsNullOrEmpty(dock))
                        {
                            if (dock == "left") _f48f4_.GraphProps.dock = ADJUSTMENTTYPE.ADJ_LEFT;
                            if (dock == "right") _f48f4_.GraphProps.dock = ADJUSTMENTTYPE.ADJ_RIGHT;
                            if (dock == "smart-left") _f48f4_.GraphProps.dock = ADJUSTMENTTYPE.ADJ_SMART_LEFT;
                        }

                        // An empty description keeps the existing one, so a library clone's
                        // description survives.
                        var description = ReadString(_f4612_, "");
                        if (!string.IsNullOrEmpty(description))
                            _f48f4_.DKI.description = description;
                    }
                    catch { }
                }

                // Under read_ids the component's ID comes from the file. Otherwise it keeps the ID
                // given at creation, which the connector index redirect above used.
                if (read_ids)
                {
                    // A one-character designation gives an empty string here, which fails to parse
                    // and so keeps the current ID.
                    var link_part = ReadString(_f45cf_, "");
                    // The ID is the designation without its first character, for example "X17"
                    // gives 17. If parsing fails, the existing ID stays.
                    if (link_part.Length > 0)
                        try
                        { _f48f4_.ID = long.Parse(link_part.Substring(1)); }
                        catch { }
                }

                // Enclosure regions always get false. A component with _f3529_ set keeps an
                // existing false. All others take the attribute, which defaults to true.
                if (_f48f4_.ObjType == FTObject.ObjectType.connlink)//Components.EnclosureRegion
                    _f48f4_.display_in_parts_lists = false;
                else if (_f48f4_._f3529_ && !_f48f4_.display_in_parts_lists)
                    _f48f4_.display_in_parts_lists = false;
                else
                    _f48f4_.display_in_parts_lists = ReadBoolAttribute(_f4645_, true);

                // Library-linked components are moved as a whole, so connectors and children
                // follow the new origin. Otherwise only the origin values are set.
                if (legacy_format)
                {
                    // The offset is the read value minus the current origin, so the whole group
                    // lands on the read position. For example, origin X 20 and a read X of 50 move
                    // the group by 30.
                    _f48f4_.GetGroupRoot()._f38c7_(ReadDoubleAttribute(_f4543_, _f48f4_.GraphProps.origin.X) - _f48f4_.GraphProps.origin.X, ReadDoubleAttribute(_f4544_, _f48f4_.GraphProps.origin.Y) - _f48f4_.GraphProps.origin.Y);
                }
                else
                {
                    // Without a library link the origin values are simply overwritten. Absent
                    // attributes keep the current values.
                    _f48f4_.GraphProps.origin.X = ReadDoubleAttribute(_f4543_, _f48f4_.GraphProps.origin.X);
                    _f48f4_.GraphProps.origin.Y = ReadDoubleAttribute(_f4544_, _f48f4_.GraphProps.origin.Y);
                }
                // The extent defaults to the current size, so shared or library graphics keep
                // their size when the file leaves it out.
                _f48f4_.GraphProps.extent.Width = ReadDoubleAttribute(_f4554_, _f48f4_.GraphProps.extent.Width);
                _f48f4_.GraphProps.extent.Height = ReadDoubleAttribute(_f4555_, _f48f4_.GraphProps.extent.Height);

                // Both scales default to 1.0 when absent.
                _f48f4_.GraphProps.scale_x = ReadZeroDoubleAttribute(_f4588_, 1.0);
                _f48f4_.GraphProps.scale_y = ReadZeroDoubleAttribute(_f4589_, 1.0);

                // Original scales are read only when _f38a6_ is set, which the second old-drawing
                // name or a chosen library clone can supply.
                if (_f48f4_._f38a6_)
                {
                    _f48f4_.GraphProps.orig_scale_x = ReadZeroDoubleAttribute(_f474e_, 1.0);
                    _f48f4_.GraphProps.orig_scale_y = ReadZeroDoubleAttribute(_f474f_, 1.0);
                }

                // Rotation, layer and visibility fall back to fixed values (0, layer 1, visible),
                // not to the current graphics, unlike the extent and snap values.
                _f48f4_.GraphProps.rotation = ReadDoubleAttribute(_f4564_, 0.0);
                _f48f4_.GraphProps.layer = ReadIntegerAttribute(_f462d_, 1);
                _f48f4_.GraphProps.visible = ReadBoolAttribute(_f462f_, true);
                _f48f4_.GraphProps._f3ff_ = ReadBoolAttribute(_f46f0_, false);
                // Snap values default to the current ones, so absent attributes leave them
                // untouched.
                _f48f4_.GraphProps.snap_left = ReadIntegerAttribute(_f470b_, _f48f4_.GraphProps.snap_left);
                _f48f4_.GraphProps.snap_top = ReadIntegerAttribute(_f470c_, _f48f4_.GraphProps.snap_top);
                _f48f4_.GraphProps.snap_right = ReadIntegerAttribute(_f470d_, _f48f4_.GraphProps.snap_right);
                _f48f4_.GraphProps.snap_bottom = ReadIntegerAttribute(_f470e_, _f48f4_.GraphProps.snap_bottom);
                // Terminal strips and the _e160_ type are always hidden, whatever the visible
                // attribute says.
                if (_f48f4_.ObjType == FTObject.ObjectType.TerminalStrip || _f48f4_.ObjType == FTObject.ObjectType._e160_)
                    _f48f4_.GraphProps.visible = false;
                // Only a true attribute changes the highlight state. False leaves the current
                // state as it is.
                if (ReadBoolAttribute(_f4630_, false))
                    _f48f4_.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
                // Colour, z-location and z-order are always overwritten, with transparent, Symbols
                // and 0 as their defaults. The z-order integer is cast straight to the enum.
                _f48f4_.GraphProps.color = ReadColorAttribute(_f4548_, Color.Transparent);
                _f48f4_.GraphProps.z_location = ReadCompZLocation(_f4699_, FTComponent.ComponentGraphics.ZLocation.Symbols);
                _f48f4_.GraphProps.z_order = (FTComponent.ComponentGraphics._f3551_)ReadIntegerAttribute(_f46d3_, 0);
                // Only positive IDs are recorded in the map.
                var _pb_r_s_id = ReadLongAttribute(_f45b2_, 0);
                // This is keyed by component ID. Dictionary.Add throws if the same ID is added
                // twice.
                if (_pb_r_s_id > 0) logo_box_refs.Add(_f48f4_.ID, _pb_r_s_id);
                // A non-empty value goes into _f1ca5_, the same field the legacy secondary
                // reference writes. Because this runs later, it wins when both are present.
                var _naked_s2d_text_width = ReadString(_f45af_, "");
                if (!string.IsNullOrEmpty(_naked_s2d_text_width))
                {
                    _f48f4_._f1ca5_ = _naked_s2d_text_width;
                    // A stored text width also decrements the counter _f3388_ once per component
                    // read.
                    _f48f4_._f3388_--;
                }

                // The master device ID is read only when either ID flag is set. Otherwise the
                // current value stays.
                if (read_ids || _f4758_)
                    _f48f4_.master_device_id = ReadLongAttribute(_f45b0_, 0);

                // Any non-null result, even an empty one, marks the component as a cross-reference
                // object.
                _f48f4_.external_reference = ReadString(_f46a0_);
                if (_f48f4_.external_reference != null)
                {
                    _f48f4_.is_cross_reference_object = true;
                    // Both cross-reference flags are read only for cross-reference objects. Other
                    // components keep their current values.
                    _f48f4_._f34ee_ = ReadBoolAttribute(_f46a1_, false);
                    _f48f4_._f38a9_ = ReadBoolAttribute(_f46a2_, false);
                }

                // This overwrites any printable part number set earlier; without the attribute
                // that number stays.
                _f48f4_.Name = ReadString("fs4-name", _f48f4_.Name);

                // The parameter set is fetched before the model name is known. It is fetched again
                // below only if this first call returned null.
                par = _f12fb_?.GetClass(_f48f4_);
                // An empty model name triggers the shape test below, which can supply a fixed
                // model name.
                var _my_mo_name = ReadString(_f45d2_, "");
                try
                {
                    // The test needs a 12 by 12 extent and exactly four connectors. A missing
                    // layer or connector throws inside the guard and leaves the name empty.
                    if (string.IsNullOrEmpty(_my_mo_name))
                        if (_f48f4_.GraphProps.extent.Width == 12 && _f48f4_.GraphProps.extent.Height == 12 && _f48f4_.GraphProps != null && _f48f4_.ConnectorCount == 4)
                        {
                            // Each of the four connector slots of layer 0 must be
                            // ElectricSinglePole and sit at the default PointD position. The first
                            // slot that fails ends the test.
                            bool is_n_pole = true;
                            for (int i = 0; i < 4; ++i)
                                if (_f48f4_.GraphProps.Layers[0]._f36d1_[i].domain != FTObject.Domain.ElectricSinglePole)
                                {
                                    is_n_pole = false;
                                    break;
                                }
                                else if (_f48f4_.GraphProps.Layers[0]._f36d1_[i].GraphProps._f3997_ != default(PointD))
                                {
                                    is_n_pole = false;
                                    break;
                                }
                            if (is_n_pole)
                                _my_mo_name = "ET.Interface.MultiPin";
                        }
                }
                catch { }
                // Both a model name from the file and the shape-derived one take this path.
                if (_my_mo_name != null && _my_mo_name.Length > 0)
                {
                    // The retry of GetClass below runs after MoName has been assigned.
                    _f48f4_._f3406_.MoName = _my_mo_name;
                    if (par == null)
                        par = _f12fb_?.GetClass(_f48f4_);
                    // _f4838_ runs while the type is still the one taken from the element name.
                    // The type is then replaced by the one derived from the model name.
                    _f4838_(_f48f4_);

                    // The model name decides the final object type and overrides the element-name
                    // mapping.
                    _f48f4_.ObjType = FTObject.GetObjectType(_my_mo_name);
                    // The tri-connector style is read only when the model name maps to _e159_.
                    if (_f48f4_.ObjType == FTObject.ObjectType._e159_)
                        _f48f4_.GraphProps.tricon_style = ReadTriConStyle(_f4550_, FTComponent.ComponentGraphics.TriConStyle.Normal);
                }

                // Each listed ID becomes a separate entry pairing this component with that ID.
                var broken_by = ReadLongArray(_f46e8_);
                // An ID listed twice produces two entries.
                if (broken_by != null)
                    foreach (var cid in broken_by)
                        _f48e7_.Add(new _s5d_(_f48f4_, cid));

                // Empty elements skip the child loop, but the text-box conversion and registration
                // below still run.
                if (!input.IsEmptyElement)
                {
                    // The counter starts at 1, so the first generated name is tmp1.
                    int inc = 1;
                    // Maps display names to connectors of this component. The map is local, so
                    // names are unique only within one component element.
                    var fcons = new Dictionary<string, FTConnector>(10);
                    // Reads child elements until the component's end element. Unrecognised
                    // children go to SkipElement.
                    while (input.Read())
                    {
                        if (input.NodeType == XmlNodeType.Element)
                        {
                            // For a connector element, its properties are read from the attributes
                            // first. Then either its children are read or, for an empty element,
                            // texts are taken from the parameter set.
                            if (input.Name == _f456f_)
                            {
                                // Stays null when the element has no attributes or no connector
                                // matches. In that case the nested connector settings are skipped.
                                FTConnector ccp = null;
                                if (input.HasAttributes)
                                {
                                    #region connector properties
                                    // cpv is the connector's layer name and dspv the display name
                                    // to assign. Only when they are equal can the renaming below
                                    // happen.
                                    var cpv = ReadString(_f45d4_, "");
                                    var dspv = ReadString(_f45cf_, "");
                                    try
                                    {
                                        // Renaming only happens when the stored display name
                                        // equals the connector name and a model name is already
                                        // known. Any exception leaves the names as read.
                                        if (cpv == dspv && _f48f4_._f3406_ != null && _f48f4_._f3406_.MoName != null)
                                        {
                                            // Only layer names starting with CON are candidates
                                            // for renaming.
                                            if (cpv.StartsWith("CON"))
                                            {
                                                // Only names with exactly one dot are handled. For
                                                // example "CON.1" qualifies and "CON.1.2" does not.
                                                var cpva = cpv.Split(new char[] { '.' });
                                                if (cpva.Length == 2)
                                                {
                                                    // If no connector has this layer name, nothing is
                                                    // renamed or moved.
                                                    ccp = _f48f4_.FindConnectorByLayerName(cpv);
                                                    if (ccp != null)
                                                    {
                                                        // The position is saved so it can be restored if the
                                                        // connector does not end up flagged.
                                                        var pos_ = ccp.GraphProps._f3997_;
                                                        // DirectionalValve is tested first, so a model name
                                                        // containing both words is handled as a valve.
                                                        if (_f48f4_._f3406_.MoName.Contains("DirectionalValve"))
                                                        {
                                                            // For directional valves "CON.n" becomes "Cn", for
                                                            // example "CON.2" gives "C2". A connector at Y = ±18
                                                            // is moved to ±24.
                                                            dspv = "C" + cpva[1];
                                                            if (FTCompare.IsEqual(ccp.GraphProps._f3997_.Y, -18))
                                                            {
                                                                ccp.GraphProps._f3997_.Y = -24;
                                                                // _f39aa_ is set only when _f39a2_(1, false) returns
                                                                // true. Without it, the move and rename are undone
                                                                // further down.
                                                                if (ccp._f39a2_(1, false))
                                                                    ccp._f39aa_ = true;
                                                            }
                                                            else if (FTCompare.IsEqual(ccp.GraphProps._f3997_.Y, 18))
                                                            {
                                                                ccp.GraphProps._f3997_.Y = 24;
                                                                if (ccp._f39a2_(1, false))
                                                                    ccp._f39aa_ = true;
                                                            }
                                                        }
                                                        else if (_f48f4_._f3406_.MoName.Contains("Actuator"))
                                                        {
                                                            // Actuator connector 1 becomes "A" and connector 2
                                                            // becomes "B". Only the position +18 is moved, to
                                                            // 24.
                                                            if (cpva[1] == "1")
                                                            {
                                                                // Actuator connectors other than 1 and 2 keep their
                                                                // names.
                                                                dspv = "A";
                                                                if (FTCompare.IsEqual(ccp.GraphProps._f3997_.Y, 18))
                                                                {
                                                                    ccp.GraphProps._f3997_.Y = 24;
                                                                    if (ccp._f39a2_(1, false))
                                                                        ccp._f39aa_ = true;
                                                                }
                                                            }
                                                            else if (cpva[1] == "2")
                                                            {
                                                                dspv = "B";
                                                                if (FTCompare.IsEqual(ccp.GraphProps._f3997_.Y, 18))
                                                                {
                                                                    ccp.GraphProps._f3997_.Y = 24;
                                                                    if (ccp._f39a2_(1, false))
                                                                        ccp._f39aa_ = true;
                                                                }
                                                            }
                                                        }
                                                        // if connector has not been renamed then it was not moved => dont rename
                                                        if (!ccp._f39aa_)
                                                        {
                                                            // Unless the connector was flagged as renamed, both
                                                            // the original name and the original position are
                                                            // put back.
                                                            dspv = cpv;
                                                            ccp.GraphProps._f3997_ = pos_;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                    // A missing visibility value reads as 0 and turns neither flag
                                    // on. The flags are only ever set here, never cleared.
                                    var vi = ReadIntegerAttribute(_f45ae_, 0);
                                    // Empty or already-used display names are replaced by "tmp1",
                                    // "tmp2" and so on. The counter is shared by all connectors of
                                    // this component, so the names stay unique within it.
                                    while (dspv.Length < 1 || fcons.ContainsKey(dspv))
                                        dspv = "tmp" + (inc++).ToString();

                                    // dspv is never empty after the loop above, so only an empty
                                    // layer name blocks this step.
                                    if (cpv != null && cpv.Length > 0 && dspv != null && dspv.Length > 0)
                                    {
                                        // The connector is looked up again by layer name, so ccp
                                        // is set here even when no renaming happened above.
                                        ccp = _f48f4_.FindConnectorByLayerName(cpv);
                                        if (ccp != null)
                                        {
                                            // The display name is stored even when it was
                                            // generated or restored above.
                                            ccp._f2d74_ = dspv;
                                            if (!fcons.ContainsKey(dspv))
                                                fcons.Add(dspv, ccp);
                                            // Bit 0 of the visibility value turns on show_p and
                                            // bit 1 turns on show_q. For example, 3 turns on both
                                            // and 2 only show_q.
                                            if ((vi & 1) == 1)
                                                ccp.show_p = true;
                                            if ((vi & 2) == 2)
                                                ccp.show_q = true;
                                        }
                                    }
                                    #endregion

                                }

                                // This inner loop consumes the connector's children and stops at
                                // the connector's own end element.
                                if (!input.IsEmptyElement)
                                    while (input.Read())
                                    {
                                        // Only the connector data element is handled. Every other
                                        // child of the connector is skipped.
                                        if (input.NodeType == XmlNodeType.Element)
                                        {
                                            if (input.Name == _f4610_)
                                            {
                                                if (ccp != null)
                                                {
                                                    // Connector data is created on first use, with
                                                    // _f3987_ false, before _f481f_ fills it.
                                                    if (ccp._f39a5_ == null)
                                                    {
                                                        ccp._f39a5_ = new FTConnector.ConnectorData();
                                                        ccp._f39a5_._f3987_ = false;
                                                    }
                                                    // _f481f_ reads up to the data element's end tag, so
                                                    // this inner loop resumes at the next sibling.
                                                    _f481f_(ccp);
                                                    // The label text is resolved against the parameter
                                                    // set obtained before the child elements were read.
                                                    ccp._f39a5_._f3988_ = ccp._f3988_(par);
                                                }
                                                else
                                                    SkipElement();
                                            }
                                            else
                                                SkipElement();
                                        }
                                        else if (input.NodeType == XmlNodeType.EndElement) break;
                                    }
                                else
                                {
                                    // Texts are pulled from the parameter set only when the
                                    // connector element has no children. A connector with children
                                    // gets its label from the nested element instead.
                                    if (par != null)
                                    {
                                        // Each of the three slot lists is scanned from index 0
                                        // until GetSlotString returns null.
                                        int i = 0;
                                        string con_text = null;
                                        // Entries have the form "connector:value". Entries that do
                                        // not split into exactly two parts, including values that
                                        // contain a colon, are ignored. The first entry matching
                                        // this connector wins.
                                        while ((con_text = par.GetSlotString(_f45f5_, i++)) != null)//cross-connections
                                        {
                                            var con_text_a = con_text.Split(new char[] { ':' });
                                            // Only the entry whose ident matches this connector is
                                            // applied. For example, "P:supply" sets supply on
                                            // connector P.
                                            if (con_text_a.Length == 2)
                                                if (_f48f4_.FindConnectorByIdent(con_text_a[0]) == ccp)
                                                {
                                                    if (ccp._f39a5_ == null)
                                                        ccp._f39a5_ = new FTConnector.ConnectorData();
                                                    ccp._f39a5_._f154a_ = con_text_a[1];
                                                    break;
                                                }
                                        }
                                        i = 0;
                                        // Descriptions use the same connector:value format and
                                        // first-match rule as the cross-connection slot.
                                        while ((con_text = par.GetSlotString(_f45f7_, i++)) != null)//descriptions
                                        {
                                            var con_text_a = con_text.Split(new char[] { ':' });
                                            if (con_text_a.Length == 2)
                                                if (_f48f4_.FindConnectorByIdent(con_text_a[0]) == ccp)
                                                {
                                                    if (ccp._f39a5_ == null)
                                                        ccp._f39a5_ = new FTConnector.ConnectorData();
                                                    ccp._f39a5_.description = con_text_a[1];
                                                    break;
                                                }
                                        }
                                        i = 0;
                                        // Open-connector warnings use the same format. The value
                                        // part is read as a boolean.
                                        while ((con_text = par.GetSlotString("warning-open-connector", i++)) != null)//open conn warn
                                        {
                                            var con_text_a = con_text.Split(new char[] { ':' });
                                            if (con_text_a.Length == 2)
                                                if (_f48f4_.FindConnectorByIdent(con_text_a[0]) == ccp)
                                                {
                                                    if (ccp._f39a5_ == null)
                                                        ccp._f39a5_ = new FTConnector.ConnectorData();
                                                    // bool.Parse accepts only true or false, in any
                                                    // letter case.
                                                    ccp._f39a5_._f398c_ = bool.Parse(con_text_a[1]);
                                                    break;
                                                }
                                        }
                                    }
                                }
                            }
                            else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4641_)
                            {
                                // Parts-list settings are read only for _ec8_ objects with
                                // content. The other definition kinds need the Table type.
                                if (!input.IsEmptyElement)
                                    if (_f48f4_.ObjType == FTObject.ObjectType._ec8_)
                                        _f4996_ = _f48b7_();
                            }
                            else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4642_)
                            {
                                // Each definition kind is chosen by the type attribute on the
                                // shared element name. The flag passed on is true when read_ids or
                                // _f4758_ is set.
                                if (!input.IsEmptyElement)
                                    if (_f48f4_.ObjType == FTObject.ObjectType.Table)
                                        _f4997_ = ReadComponentDefinition(read_ids || _f4758_);
                            }
                            else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4643_)
                            {
                                if (!input.IsEmptyElement)
                                    if (_f48f4_.ObjType == FTObject.ObjectType.Table)
                                        _f499c_ = ReadPlotDefinition(read_ids || _f4758_);
                            }
                            else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4657_)
                            {
                                if (!input.IsEmptyElement)
                                    if (_f48f4_.ObjType == FTObject.ObjectType.Table)
                                        _f4998_ = ReadDirectoryDefinition(read_ids || _f4758_);
                            }
                            else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4658_)
                            {
                                if (!input.IsEmptyElement)
                                    if (_f48f4_.ObjType == FTObject.ObjectType.Table)
                                        _f4999_ = ReadParameterDefinition(read_ids || _f4758_);
                            }
                            else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4659_)
                            {
                                if (!input.IsEmptyElement)
                                    if (_f48f4_.ObjType == FTObject.ObjectType.Table)
                                        _f499a_ = ReadValueDefinition(read_ids || _f4758_);
                            }
                            else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f465a_)
                            {
                                if (!input.IsEmptyElement)
                                    if (_f48f4_.ObjType == FTObject.ObjectType.Table)
                                        _f499b_ = ReadValueDefinition(read_ids || _f4758_);
                            }
                            else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4701_)
                            {
                                // Unlike the other kinds, the flex list is read even when the
                                // element is empty, and it uses the shared flex list map.
                                if (_f48f4_.ObjType == FTObject.ObjectType.Table)
                                {
                                    _f499d_ = ReadFlexListDefinition(flex_list_map, read_ids || _f4758_);
                                }
                            }
                            else if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6) && input.Name == _f459a_ && ReadString(_f4576_, "") == _f4708_)
                            {
                                // The static table kind is recognised only while the FluidDrawV6
                                // feature is enabled. Otherwise the element falls through to the
                                // branches below.
                                if (!input.IsEmptyElement)
                                    if (_f48f4_.ObjType == FTObject.ObjectType.Table)
                                    {
                                        _f499e_ = ReadStaticTableDefinition(static_table_map, read_ids || _f4758_);
                                    }
                            }
                            else if (input.Name == _f4667_)
                            {
                                // All three flags are overwritten only when the element has
                                // attributes.
                                if (input.HasAttributes)
                                {
                                    _f48f4_._f3406_._f1582_ = ReadBoolAttribute(_f45ee_, false);
                                    _f48f4_._f3406_._f3844_ = ReadBoolAttribute(_f4686_, true);
                                    _f48f4_._f3406_._f1584_ = ReadBoolAttribute(_f4685_, true);
                                }
                            }
                            else if (input.Name == _f45db_ || input.Name == _f45dc_ || input.Name == _f45e6_ || input.Name == _f45e7_)
                            {
                                // _f4838_ runs on the component before every parameter element, so
                                // each lookup sees the state it leaves.
                                _f4838_(_f48f4_);
                                var par_des = ReadString(_f45cf_, "");
                                // The parameter is found by designation. Unknown designations are
                                // skipped without error.
                                var kbpar = _f48f4_._f3406_.FindParameter(par_des);
                                if (kbpar != null)
                                {
                                    // Server name and URL may be null when absent. Either one
                                    // being non-blank is enough.
                                    var opc_server_name = ReadString("opc-server-name");
                                    var opc_server_url = ReadString("opc-server-url");

                                    // OPC data is attached only when a server name or URL is
                                    // present. Factor defaults to 1, offset to 0 and active to
                                    // true.
                                    if (!string.IsNullOrWhiteSpace(opc_server_name) || !string.IsNullOrWhiteSpace(opc_server_url))
                                    {
                                        var opcd = new FTKB.FTClass.FTParameter.OpcData();
                                        opcd.server_name = opc_server_name;
                                        opcd.server_url = opc_server_url;
                                        opcd.variable_name = ReadString("opc-var");
                                        opcd.factor = ReadDoubleAttribute("opc-factor", 1.0);
                                        opcd.offset = ReadDoubleAttribute("opc-offset", 0.0);
                                        opcd.active = ReadBoolAttribute("opc-active", true);
                                        kbpar.opc_data = opcd;
                                    }

                                    var link_to_catalog = ReadString(_f4584_);
                                    if (!string.IsNullOrWhiteSpace(link_to_catalog))
                                    {
                                        // The catalog link, the controller limits and stepwise
                                        // control are set together, and only for a non-blank link.
                                        kbpar._f161d_ = link_to_catalog;
                                        // Catalog bounds default to NaN when absent.
                                        kbpar.controller_min = ReadDoubleAttribute(_f45ea_, double.NaN);
                                        kbpar.controller_max = ReadDoubleAttribute(_f45eb_, double.NaN);
                                        // Stepwise control is stored as 1 or 0.
                                        kbpar.stepwise_control = ReadBoolAttribute(_f46f1_) ? 1 : 0;
                                    }

                                    // A blank value keeps the existing setting.
                                    var editable_from_panel = ReadString(_f45e9_);
                                    if (!string.IsNullOrWhiteSpace(editable_from_panel))
                                        kbpar._f1619_ = editable_from_panel;

                                    // The stored flag is the inverse of the attribute, which
                                    // defaults to true, so the default result is false.
                                    kbpar.HasDisplayValue = !ReadBoolAttribute(_f46e6_, true);

                                    // The unit string read here goes with the value, the slider
                                    // limits and the display value set below.
                                    var par_value = ReadString(_f4685_, "");
                                    // The type checks are separate ifs, not else-ifs, so each
                                    // matching check sets its own value.
                                    if (kbpar is FTKB.FTClass.FTParameterReal)
                                    {
                                        // A missing value reads as 0.0.
                                        kbpar.SetValue(ReadDoubleAttribute(_f45e0_, 0.0), par_value);
                                        // When the slider limits are missing, the parameter's own
                                        // minimum and maximum for the given unit are used.
                                        kbpar.SetSliderMinValue(ReadDoubleAttribute(_f45ec_, kbpar.GetMinValue(par_value)), par_value);
                                        kbpar.SetSliderMaxValue(ReadDoubleAttribute(_f45ed_, kbpar.GetMaxValue(par_value)), par_value);
                                        ((FTKB.FTClass.FTParameterReal)kbpar).SetDisplayValue(ReadDoubleAttribute("recommended", 0.0), par_value);

                                        // The second unit defaults to the primary one, so when it
                                        // is absent the comparison below is false and no second
                                        // value is set.
                                        var rpar_value = ReadString(_f473e_, par_value);
                                        // A second value is applied only when its unit differs
                                        // from the primary unit.
                                        if (rpar_value != par_value)
                                            kbpar.SetValue(ReadDoubleAttribute(_f473d_, 0.0), rpar_value);
                                    }
                                    // Int and bool values default to 0 and false. The bool value
                                    // is set without a unit.
                                    if (kbpar is FTKB.FTClass.FTParameterInt)
                                        kbpar.SetValue(ReadIntegerAttribute(_f45e0_, 0), par_value);
                                    if (kbpar is FTKB.FTClass.FTParameterBool)
                                        kbpar.SetValue(ReadBoolAttribute(_f45e0_, false));
                                    if (kbpar is FTKB.FTClass.FTParameterString)
                                    {
                                        // String values default to the empty string.
                                        var par_valueS = ReadString(_f45e0_, "") as string;
                                        kbpar.SetValue(par_valueS);
                                    }
                                }
                            }
                            else if (input.Name == _f460b_)
                            {
                                // The relationship object is created even when the element is
                                // empty, so an empty element still leaves a default relationship
                                // on the component.
                                if (_f48f4_._f394c_ == null)
                                    _f48f4_._f394c_ = new FTComponent.MORelationship();
                                if (!input.IsEmptyElement)
                                    _f481e_(_f48f4_);
                            }
                            else if (input.Name == _f45fa_ && !is_old_drawing)
                            {//text
                                // Text and detail blocks both go to Parse_Attributes, which reads
                                // up to the block's end element.
                                if (!input.IsEmptyElement)
                                    Parse_Attributes(_f48f4_, _f49d3_, old_designation_mapping);
                            }
                            else if (input.Name == _f4569_)
                            {
                                // The languages read here become the text box's display lines
                                // later.
                                if (!input.IsEmptyElement)
                                    svg_vendor_description_languages = ReadStringArray(_f4568_);
                            }
                            else if (input.Name == _f4691_)
                                linked_designation = ReadString(_f45cf_);
                            else if (input.Name == _f45fb_ && !is_old_drawing)
                            {//detail
                                if (!input.IsEmptyElement)
                                    Parse_Attributes(_f48f4_, _f49d3_, old_designation_mapping);
                            }
                            else if (legacy_format && input.Name == "text-display" && !is_old_drawing)
                            {//text-display
                                // Outside the legacy format, these display and terminator elements
                                // fall through to the branches below.
                                if (!input.IsEmptyElement)
                                    _f4815_(_f48f4_, 10.0, 8.0);
                            }
                            else if (legacy_format && input.Name == "terminators" && !is_old_drawing)
                            {
                                if (!input.IsEmptyElement)
                                    _f4816_(_f48f4_, _f49d3_);
                            }
                            else if (input.Name == _f464f_ && !is_old_drawing)
                            {//enclosure_region
                                // The target designation object is created before
                                // Parse_Attributes, so its designation, label, pins and flags can
                                // be filled. It exists even for an empty element.
                                _f48f4_.connlink = new FTComponent.TargetDesignation();
                                if (!input.IsEmptyElement)
                                    Parse_Attributes(_f48f4_, _f49d3_, old_designation_mapping);
                            }
                            else if (input.Name == _f4651_ && !is_old_drawing)
                            {//terminal_strip
                                // The terminal list is replaced only for a non-empty element. An
                                // empty one leaves a new symbol with its default terminals.
                                _f48f4_.TerminalStrip = new FTComponent.Symbol();
                                if (!input.IsEmptyElement)
                                    _f48f4_.TerminalStrip.terminals = _f4803_();
                            }
                            else if (input.Name == _f4653_ && !is_old_drawing)
                            {//splice
                                _f48f4_._e160_ = new FTComponent.CableLinks();
                                if (input.HasAttributes || !input.IsEmptyElement)
                                {
                                    // The count defaults to 1 when attributes exist but the count
                                    // attribute is missing.
                                    if (input.HasAttributes)
                                        _f48f4_._e160_._f2450_ = ReadIntegerAttribute(_f465c_, 1);
                                    // Cables are read only for an element with content. Otherwise
                                    // the new CableLinks keeps whatever cable list its constructor
                                    // gives it.
                                    if (!input.IsEmptyElement)
                                        _f48f4_._e160_.cables = XMLReadCables(); //xml reader for cables
                                }
                            }
                            else if (input.Name == _f4655_ && !is_old_drawing)
                            {//cable
                                _f48f4_.Cable = new FTComponent.WireGroup();
                                // This flag is read from the cable element's start tag before
                                // _f480f_ reads its children into the new wire group.
                                _f48f4_.Cable._f390b_ = ReadBoolAttribute(_f46d2_, true);
                                if (!input.IsEmptyElement)
                                    _f480f_(_f48f4_.Cable);
                            }
                            else if (input.Name == _f4656_ && !is_old_drawing)
                            {//linestyle
                                // A new state diagram replaces any earlier one. Without attributes
                                // it keeps the constructor's values, not the defaults listed here.
                                _f48f4_.GraphProps.circuit_item = new FTCircuit.StateDiagram();
                                if (input.HasAttributes)
                                {
                                    // Defaults: blue colour, transparent second colour, start 0,
                                    // end 100, 10.0 and 0.01 for the two spacing values.
                                    _f48f4_.GraphProps.circuit_item.color = ReadColorAttribute(_f4548_, Color.Blue);
                                    _f48f4_.GraphProps.circuit_item._f2dd5_ = ReadColorAttribute(_f4556_, Color.Transparent);
                                    _f48f4_.GraphProps.circuit_item.start = ReadDoubleAttribute(_f455f_, 0.0);
                                    _f48f4_.GraphProps.circuit_item.end = ReadDoubleAttribute(_f4560_, 100.0);
                                    _f48f4_.GraphProps.circuit_item._f2dd6_ = ReadDoubleAttribute(_f454a_, 10.0);
                                    _f48f4_.GraphProps.circuit_item._f2ddb_ = ReadDoubleAttribute(_f4549_, 0.01);
                                    _f48f4_.GraphProps.circuit_item._f2ddd_ = ReadBoolAttribute(_f46fd_, false);
                                    _f48f4_.GraphProps.circuit_item._f2dd8_ = ReadBoolAttribute(_f468b_, false);
                                    _f48f4_.GraphProps.circuit_item._f161_ = ReadBoolAttribute(_f454b_, false);
                                    _f48f4_.GraphProps.circuit_item._f2dde_ = ReadBoolAttribute(_f454c_, false);
                                    _f48f4_.GraphProps.circuit_item._f13d4_ = ReadBoolAttribute(_f454d_, true);
                                    _f48f4_.GraphProps.circuit_item._f2ddf_ = ReadBoolAttribute(_f454e_, true);
                                    _f48f4_.GraphProps.circuit_item._f2dd9_ = ReadString(_f4614_);
                                }
                                // Children of the line-style element are read into the same state
                                // diagram after its attributes.
                                if (!input.IsEmptyElement)
                                    _f4807_(_f48f4_.GraphProps.circuit_item);
                            }
                            else if (input.Name == _f46f6_ && !is_old_drawing)
                            {
                                if (!input.IsEmptyElement)
                                {
                                    // Only a non-empty element creates the values object, so an
                                    // empty element leaves _e164_ as it was.
                                    _f48f4_._e164_ = new FTComponent.ComponentValues(null, FTObject.Domain.NA);
                                    // The current defaults are captured, overridden by any
                                    // attributes, and reapplied after _f480a_. This way the
                                    // attribute values win over anything set while reading the
                                    // children.
                                    var sbox_show_desig = _f48f4_._e164_._f3942_;
                                    var sbox_show_sign = _f48f4_._e164_.ShowUnit;
                                    var sbox_show_app_desc = _f48f4_._e164_._f3943_;
                                    var sbox_show_command = _f48f4_._e164_._f3948_;
                                    var sbox_show_command_desc = _f48f4_._e164_._f3947_;
                                    if (input.HasAttributes)
                                    {
                                        sbox_show_desig = ReadBoolAttribute(_f454c_, sbox_show_desig);
                                        sbox_show_sign = ReadBoolAttribute(_f46f7_, sbox_show_sign);
                                        sbox_show_app_desc = ReadBoolAttribute(_f46f8_, sbox_show_app_desc);
                                        sbox_show_command = ReadBoolAttribute(_f4712_, sbox_show_command);
                                        sbox_show_command_desc = ReadBoolAttribute(_f4713_, sbox_show_command_desc);
                                    }
                                    // _f480a_ gets the designation map, which holds the components
                                    // registered so far in this read.
                                    _f480a_(_f48f4_._e164_, _f49d2_);
                                    _f48f4_._e164_._f3942_ = sbox_show_desig;
                                    _f48f4_._e164_.ShowUnit = sbox_show_sign;
                                    _f48f4_._e164_._f3943_ = sbox_show_app_desc;
                                    _f48f4_._e164_._f3948_ = sbox_show_command;
                                    _f48f4_._e164_._f3947_ = sbox_show_command_desc;
                                }
                            }
                            else if (input.Name == _f4669_)
                            {//file_stamp
                                if (!input.IsEmptyElement)
                                    _f4821_(_f48f4_);
                            }
                            else if (input.Name == _f467b_)
                            {//time_stamp
                                if (!input.IsEmptyElement)
                                    _f4823_(_f48f4_);
                            }
                            else if (input.Name == _f4570_ || input.Name == _f4573_ || input.Name == _f4574_ || input.Name == _f4575_ || input.Name == _f4645_ || input.Name == _f4646_ || input.Name == _f464b_ || input.Name == _f4649_ || input.Name == _f464c_ || input.Name == _f4650_ || input.Name == _f45aa_ || input.Name == _f4652_)
                            {
                                // A nested element needs attributes and a non-empty designation to
                                // be read.
                                if (input.HasAttributes)
                                {
                                    string the_linked_desig = ReadString(_f45cf_, "");
                                    if (the_linked_desig != null && the_linked_desig.Length > 0)
                                    {
                                        // Nested line elements are read recursively with the same
                                        // shared maps. They are kept only when they carry a
                                        // designation. The nested call registers them itself as
                                        // well.
                                        var new_line_comp = _f4825_(_f49d0_, flex_list_map, static_table_map, mod_map, _f49d2_, components, _f49d3_, _f48e7_, logo_box_refs, sym_lib_graphics, _f49d1_, old_designation_mapping);
                                        // The nested list is created when the first nested
                                        // component is read.
                                        if (_f48f4_._f388a_ == null)
                                            _f48f4_._f388a_ = new FTCircuit.ComponentList<FTComponent>();
                                        // The nested result is added even when the recursive call
                                        // left it unregistered, for example as NA.
                                        _f48f4_._f388a_.Add(new_line_comp);
                                    }
                                }
                            }
                            else
                                SkipElement();
                        }
                        else if (input.NodeType == XmlNodeType.EndElement)
                            break;
                    }
                }

                // Runs after all child elements are read, before text elements are turned into
                // text boxes.
                _f490c_(_f48f4_);

                // After the child loop the reader sits on this element's end tag, or still on the
                // start tag of an empty element. Either way input.Name is the component's element
                // name, so these tests use it rather than the object type.
                if (_f48f4_.GraphProps.Layers != null && _f48f4_.GraphProps.Layers.Length > 0)
                {
                    // Only text elements whose first primitive is text are turned into a text box.
                    // Their layers are then emptied.
                    if (input.Name == _f4573_)
                    {
                        var l0 = _f48f4_.GraphProps.Layers[0];
                        var gpp = l0.Primitives;
                        if (gpp != null)
                            if (gpp[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
                            {
                                var sub2d = gpp[0];
                                // With a background image, the element becomes a bitmap filling
                                // its extent, centred on the origin. For example, a 40 x 20 extent
                                // gives corners (-20,-10) and (20,10).
                                if (!string.IsNullOrEmpty(det_comp_bg_image_name))
                                {
                                    // The type becomes Bitmap and no text box is created, while
                                    // the layers are kept.
                                    _f48f4_.ObjType = FTObject.ObjectType.Bitmap;
                                    var w = _f48f4_.GraphProps.extent.Width; var h = _f48f4_.GraphProps.extent.Height;
                                    var filename = det_comp_bg_image_name;
                                    var fn_out = filename;
                                    var this_ignore_svg_replace = true;
                                    // A file name found in the mapping is replaced, and SVG
                                    // replacement is then allowed. Unmapped names keep replacement
                                    // suppressed.
                                    if (_f49d1_ != null && fn_out.Length > 0 && _f49d1_.ContainsKey(fn_out))
                                    {
                                        filename = _f49d1_[fn_out];
                                        this_ignore_svg_replace = false;
                                    }
                                    // An empty file name leaves the primitive unchanged.
                                    if (filename.Length > 0)
                                        gpp[0]._f3607_(filename, new PointD(-w / 2, -h / 2), new PointD(w / 2, h / 2), this_ignore_svg_replace, null);
                                }
                                else
                                {
                                    // The text box takes its font and layout from the first text
                                    // primitive. Sub components get the _e186_ type.
                                    _f48f4_.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(sub2d._f2f81_, sub2d.font_name, sub2d._f10d9_, sub2d._f242_, sub2d._f35fb_, sub2d._f3292_, sub2d._f35b3_, sub2d._f35b4_, is_sub_component ? FTComponent.ComponentGraphics.FTTextBox.TextType._e186_ : FTComponent.ComponentGraphics.FTTextBox.TextType.Normal);
                                    _f48f4_.GraphProps.text_box.backColor = sub2d._f2dd5_;
                                    _f48f4_.GraphProps.text_box.FrameStyle = show_details_frame;
                                    _f48f4_.GraphProps.text_box._f359d_ = show_det_comp_border;
                                    _f48f4_.GraphProps.text_box.WordWrap = show_det_comp_marked;
                                    // The split happens only for sub components with non-empty
                                    // primitive text. Other text boxes keep the lines the
                                    // constructor gives them.
                                    try
                                    {
                                        // Detail texts show the designation read from the element,
                                        // split into lines at '\n'.
                                        if (is_sub_component && sub2d._f2f81_ != null && sub2d._f2f81_.Length > 0)
                                            _f48f4_.GraphProps.text_box.lines = det_component_designation.Split(new char[] { '\n' });
                                    }
                                    catch
                                    { _f48f4_.GraphProps.text_box.lines = new string[] { det_component_designation }; }

                                    // The text box takes over the connector and thread indices
                                    // read at the start, which may be null.
                                    _f48f4_.GraphProps.text_box.attributeIds = connector_indices;
                                    _f48f4_.GraphProps.text_box.attributeIdLists = thread_indices;

                                    if (svg_vendor_description_languages != null)
                                        _f48f4_.GraphProps.text_box.displayLines = svg_vendor_description_languages;
                                    if (linked_designation != null) _f48f4_.GraphProps.text_box._f2276_ = linked_designation;

                                    // The layer is released before the array is emptied, so the
                                    // text box is the only remaining graphics.
                                    l0._f36f6_();
                                    _f48f4_.GraphProps.Layers = new FTComponent.ComponentGraphics.GraphicsLayer[0];
                                }
                            }
                    }
                    else if (input.Name == _f4645_)
                    {
                        // Parts-list elements use the same first-primitive test as text elements
                        // but never become bitmaps.
                        var l0 = _f48f4_.GraphProps.Layers[0];
                        var gpp = l0.Primitives;
                        if (gpp != null)
                            if (gpp[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
                            {
                                var sub2d = gpp[0];
                                // Parts-list texts always use the _ec8_ type and a single line,
                                // never split at line breaks.
                                _f48f4_.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(sub2d._f2f81_, sub2d.font_name, sub2d._f10d9_, sub2d._f242_, sub2d._f35fb_, sub2d._f3292_, sub2d._f35b3_, sub2d._f35b4_, FTComponent.ComponentGraphics.FTTextBox.TextType._ec8_);
                                if (sub2d._f2f81_ != null && sub2d._f2f81_.Length > 0)
                                    _f48f4_.GraphProps.text_box.lines = new string[] { det_component_designation };
                                // Parts-list settings are attached only when the child loop read
                                // them.
                                if (_f4996_ != null)
                                    _f48f4_.GraphProps.text_box.PartsListSettings = _f4996_;
                                l0._f36f6_();
                                _f48f4_.GraphProps.Layers = new FTComponent.ComponentGraphics.GraphicsLayer[0];
                            }
                    }
                    else if (input.Name == _f4646_)
                    {
                        // Table elements need their first primitive to be text. Otherwise no text
                        // box is made and the layers stay.
                        var l0 = _f48f4_.GraphProps.Layers[0];
                        var gpp = l0.Primitives;
                        if (gpp != null)
                            if (gpp[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
                            {
                                // The first non-null table in this fixed order decides the text
                                // type. The assignment below follows the same order, so the type
                                // and the attached table always match.
                                var ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType.Normal;
                                if (gpp[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
                                {
                                    if (_f4997_ != null)
                                        ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType.TerminalAssignmentDiagram;
                                    else if (_f499c_ != null)
                                        ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType.SwitchingElementsTable;
                                    else if (_f4998_ != null)
                                        ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType.CableMap;
                                    else if (_f4999_ != null)
                                        ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType.CableList;
                                    else if (_f499a_ != null)
                                        ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType._e188_;
                                    else if (_f499b_ != null)
                                        ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType._e187_;
                                    else if (_f499d_ != null)
                                        ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType.FlexList;
                                    else if (_f499e_ != null)
                                        ctbp = FTComponent.ComponentGraphics.FTTextBox.TextType._e189_;

                                    var sub2d = gpp[0];
                                    // The text type chosen above is passed to the constructor.
                                    _f48f4_.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(sub2d._f2f81_, sub2d.font_name, sub2d._f10d9_, sub2d._f242_, sub2d._f35fb_, sub2d._f3292_, sub2d._f35b3_, sub2d._f35b4_, ctbp);
                                    try
                                    {
                                        if (sub2d._f2f81_ != null && sub2d._f2f81_.Length > 0)
                                            _f48f4_.GraphProps.text_box.lines = det_component_designation.Split(new char[] { '\n' });
                                    }
                                    catch
                                    { _f48f4_.GraphProps.text_box.lines = new string[] { det_component_designation }; }
                                    if (_f4997_ != null)
                                        _f48f4_.GraphProps.text_box.TerminalAssignmentDiagram = _f4997_;
                                    else if (_f499c_ != null)
                                        _f48f4_.GraphProps.text_box.SwitchingElementsTable = _f499c_;
                                    else if (_f4998_ != null)
                                        _f48f4_.GraphProps.text_box.CableMap = _f4998_;
                                    else if (_f4999_ != null)
                                        _f48f4_.GraphProps.text_box.CableList = _f4999_;
                                    else if (_f499a_ != null)
                                        _f48f4_.GraphProps.text_box.ConnectionList = _f499a_;
                                    else if (_f499b_ != null)
                                        _f48f4_.GraphProps.text_box.ConnectionList = _f499b_;
                                    else if (_f499d_ != null)
                                        _f48f4_.GraphProps.text_box._f35ae_ = _f499d_;
                                    else if (_f499e_ != null)
                                        _f48f4_.GraphProps.text_box._f35ad_ = _f499e_;

                                    l0._f36f6_();
                                    _f48f4_.GraphProps.Layers = new FTComponent.ComponentGraphics.GraphicsLayer[0];
                                }
                            }
                    }
                }

                // Only typed components with a designation are registered. A later element with
                // the same designation replaces the earlier map entry.
                if (_f48f4_.ObjType != FTObject.ObjectType.NA)
                    if (!string.IsNullOrEmpty(this_designation))
                    {
                        // The index assignment replaces an earlier entry instead of throwing on a
                        // duplicate designation.
                        _f49d2_[this_designation] = _f48f4_;
                        // Numbers above the int range fail TryParse and are not indexed, even
                        // though the ID parsing above uses long.
                        try
                        {
                            // Designations like "X12" are also indexed by their numeric part, 12.
                            // Non-numeric ones are only in the designation map.
                            if (this_designation.Length > 1 && int.TryParse(this_designation.Substring(1), out var i))
                                comp_id_mapping[i] = _f48f4_;
                        }
                        catch { }
                        // Nested components were already added by their own recursive calls, so
                        // the list receives them before their parent.
                        components.Add(_f48f4_);
                    }

                try
                {
                    // This naming runs after registration and after the connector loop's renaming,
                    // so only connectors that still have no display name get a slot-based one.
                    if (_f48f4_._f3406_ != null && _f48f4_._f3406_.MoName != null && _f48f4_._f3406_.MoName.Contains("DirectionalValve"))
                    {
                        foreach (var cp in _f48f4_.GetAllConnectors())
                        {
                            // Unnamed directional-valve connectors get "C" plus their 1-based slot
                            // in the layer. For example, the third slot becomes "C3".
                            if (string.IsNullOrEmpty(cp._f2d74_))
                                if (cp.layer != null && cp.layer._f36d0_ != null)
                                    for (int i = 0; i < cp.layer._f36d0_.Length; ++i)
                                        if (cp.layer._f36d0_[i] == cp)
                                        { cp._f2d74_ = "C" + (i + 1); break; }
                        }
                    }
                }
                catch { }
                // The component is returned even when it was not registered, for example when it
                // is NA or has no designation.
                return _f48f4_;
            }
            // Elements without attributes produce no component.
            return null;
        }
    }//class XMLInOut
}//namespace FTLib
