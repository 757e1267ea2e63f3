/*
 * Writes one drawing component, with everything it owns, as a nested XML element through the
 * class's shared output writer, and then repeats the same for each child component. The start
 * element's name depends on the component's object type, or on whether it has a text box. Most
 * attributes are written only when they differ from a default value, so a reader has to assume
 * those defaults when an attribute is missing. If `_f475a_` is not set, the method goes on to
 * write child elements: per-type sections, designation data, measuring and link data, user
 * attributes, connectors and nested components. The element is then closed. All attributes of the
 * component element are written before its first child element is started, because any attribute
 * written after that would land on the child instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// The maps are keyed by component and supply per-component strings that are written as
        /// attributes or passed to the flex-list and static-table writers. `connector_index_map` is
        /// keyed by connector ID and decides which connectors are written at all.
        /// `save_selection_flag` controls whether the selection state is saved here and in user
        /// attributes.
        /// </summary>
        private void XMLWriteComponent(FTComponent component, Dictionary<FTComponent,string> supply_map, Dictionary<FTComponent,string> mod_map, Dictionary<FTComponent,string> flext_list_map, Dictionary<FTComponent, string> static_table_map, Dictionary<long, int> connector_index_map, bool save_selection_flag)
        {
            // The branches are tested in order and the first match picks the element name. The
            // text-box test comes after the six specific types. A Table or Cable that also has a
            // text box therefore still gets its own element name. A component of a later type,
            // such as `_e15b_`, gets `_f4573_` whenever its `text_box` is non-null.
            if(component.ObjType == FTObject.ObjectType._ec8_)
            {
            this.WriteStartElem(_f4645_);
            }

            else if (component.ObjType == FTObject.ObjectType.Table)
            {
            this.WriteStartElem(_f4646_);
            }
            else if (component.ObjType == FTObject.ObjectType.connlink)
            {
            this.WriteStartElem(_f464c_);
            }
            else if (component.ObjType == FTObject.ObjectType.TerminalStrip)
            {
                this.WriteStartElem(_f4650_);
            }
            else if (component.ObjType == FTObject.ObjectType._e160_)
            {
                this.WriteStartElem(_f4652_);
            }
            else if (component.ObjType == FTObject.ObjectType.Cable)
            {
                this.WriteStartElem(_f45aa_);
            }
            else if (component.GraphProps.text_box != null)
            {
            this.WriteStartElem(_f4573_);
            }
            else if (component.ObjType == FTObject.ObjectType._e15b_)
            {
            // The element name depends on `_f38a6_`. The `_f4647_` flag is written only when
            // `_f38aa_` is set, so its absence means false.
            this.WriteStartElem(component._f38a6_ ? _f4575_ : _f4574_);
            if (component._f38aa_) this.XMLWriteAttribute(_f4647_, true);
            }
            else if (component.ObjType == FTObject.ObjectType._e161_)
            {
            this.WriteStartElem(_f464b_);
            }
            else if (component.ObjType == FTObject.ObjectType._e162_)
            {
            this.WriteStartElem(_f4649_);
            }
            else if (component.ObjType == FTObject.ObjectType._e163_)
            {
            this.WriteStartElem(_f464a_);
            }
            else if (component.ObjType == FTObject.ObjectType._e164_)
            {
            this.WriteStartElem(_f46f5_);
            }
            else this.WriteStartElem(_f4570_);
            // Object IDs are written with an "O" prefix. For example, ID 42 becomes "O42". The
            // same prefix is used for every object reference later in this method.
            this.WriteStringAttribute(_f45cf_, "O" + component.ID.ToString());
            // The origin and extent are always written, including zero values, unlike most
            // attributes below.
            this.XMLWriteAttribute(_f4543_, component.GraphProps.origin.X);
            this.XMLWriteAttribute(_f4544_, component.GraphProps.origin.Y);
            this.XMLWriteAttribute(_f4554_, component.GraphProps.extent.Width);
            this.XMLWriteAttribute(_f4555_, component.GraphProps.extent.Height);
            // For a component whose parent_object is a connector, visibility comes from _f3544_ instead
            // of visible. In both cases the attribute is written only when the value is false, so
            // its absence means visible.
            if (component.parent_object != null && component.parent_object is FTConnector)
            {
                if (!component.GraphProps._f3544_) this.XMLWriteAttribute(_f462f_, false);
            }
            else
            {
                if (!component.GraphProps.visible) this.XMLWriteAttribute(_f462f_, false);
            }
            // The flag attributes that follow are each written only when they are set.
            if (component.GraphProps._f3ff_) this.XMLWriteAttribute(_f46f0_, true);
            // The selection state is saved only when the caller asks for it and the component is
            // actually in the Selected highlight state.
            if (save_selection_flag && component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected) this.XMLWriteAttribute(_f4630_, true);
            // Symbols is treated as the default z-location and is not written. The z-order is
            // written as an int only when it is non-zero.
            if (component.GraphProps.z_location != FTComponent.ComponentGraphics.ZLocation.Symbols) this.XMLWriteAttribute(_f4699_, component.GraphProps.z_location);
            if (component.GraphProps.z_order != 0) this.XMLWriteAttribute(_f46d3_, (int)component.GraphProps.z_order);
            // The master device ID is written only when it is positive, so 0 and negative values
            // are both treated as absent.
            if (component.master_device_id > 0) this.XMLWriteAttribute(_f45b0_, component.master_device_id);
            if (!string.IsNullOrEmpty(component._f1ca5_)) this.WriteStringAttribute(_f45af_, component._f1ca5_);
            // The IDs of the items in `_f395a_` are copied into an array in list order and written
            // as one attribute. An empty but non-null list still writes the attribute with no IDs.
            if(component._f395a_ != null)
            {
                long[] TermList = new long[component._f395a_.Count];
                for(int i=0; i< TermList.Length; i++) TermList[i] = component._f395a_[i].ID;
                this.XMLWriteAttribute(_f46e8_, TermList);
            }
            // For a cross-reference object, the `_f46a0_` attribute is always written, as an empty
            // string when there is no external reference. Its presence therefore marks the
            // component as a cross-reference even when the reference itself is blank.
            if(component.is_cross_reference_object)
            {
                if (!string.IsNullOrEmpty(component.external_reference)) this.WriteStringAttribute(_f46a0_, component.external_reference);
                else this.WriteStringAttribute(_f46a0_, "");
                if (component._f34ee_) this.XMLWriteAttribute(_f46a1_, true);
                if(component._f38a9_) this.XMLWriteAttribute(_f46a2_, true);
            }
            // This attribute uses a literal name rather than one of the class's name fields.
            if(!string.IsNullOrEmpty(component.Name))this.WriteStringAttribute("fs4-name", component.Name);
            // `_f3406_` is dereferenced here without a null check. Its own null check only comes
            // later, inside the `_f475a_` block.
            if (!string.IsNullOrEmpty(component._f3406_.MoName)) this.WriteStringAttribute(_f45d2_, component._f3406_.MoName);
            // Scale defaults to 1 and rotation to 0. A value that `FTCompare.IsEqual` treats as
            // equal to the default is omitted. For example, a `scale_x` of 1.0 writes nothing,
            // while 2.0 writes `_f4588_`.
            if (!FTCompare.IsEqual(component.GraphProps.scale_x, 1f)) this.XMLWriteAttribute(_f4588_, component.GraphProps.scale_x);
            if (!FTCompare.IsEqual(component.GraphProps.scale_y, 1f)) this.XMLWriteAttribute(_f4589_, component.GraphProps.scale_y);
            if (!FTCompare.IsEqual(component.GraphProps.rotation, 0f)) this.XMLWriteAttribute(_f4564_, component.GraphProps.rotation);
            // The original scale factors are written only for components with `_f38a6_` set, and
            // again only when they differ from 1.
            if(component._f38a6_)
            {
                if (!FTCompare.IsEqual(component.GraphProps.orig_scale_x, 1f)) this.XMLWriteAttribute(_f474e_, component.GraphProps.orig_scale_x);
                if (!FTCompare.IsEqual(component.GraphProps.orig_scale_y, 1f)) this.XMLWriteAttribute(_f474f_, component.GraphProps.orig_scale_y);
            }
            if(component._f3891_ != null)this.XMLWriteAttribute(_f45b2_, component._f3891_.ID);
            // Transparent is the default color, so the color attribute appears only for a visible
            // color.
            if (!FTCompare.ColorEqual(component.GraphProps.color, System.Drawing.Color.Transparent)) this.XMLWriteAttribute(_f4548_, component.GraphProps.color);
            // This block is skipped for `_e15b_` components unless `_f38a6_` is set. Such
            // components never get supply, module, text-box or name attributes from it.
            if (component.ObjType != FTObject.ObjectType._e15b_ || component._f38a6_)
            {
                // Both maps are optional. A missing map, a missing key and an empty value all
                // produce no attribute.
                if (supply_map != null && supply_map.ContainsKey(component))
                {
                    string supply = supply_map[component];
                    if (!string.IsNullOrEmpty(supply)) this.WriteStringAttribute(_f458e_, supply);
                }
                if (mod_map != null && mod_map.ContainsKey(component))
                {
                    string moName = mod_map[component];
                    if (!string.IsNullOrEmpty(moName)) this.WriteStringAttribute(_f46ef_, moName);
                }
                if (component.GraphProps.text_box != null)
                {
                    // The dialog-element flag is written only when true. The attribute-ID array,
                    // the lines and the attribute-ID lists are each written only when non-empty.
                    if(component.GraphProps.text_box.IsDialogElement)
                    {
                        this.XMLWriteAttribute(_f4620_, component.GraphProps.text_box.IsDialogElement);
                        if (component.GraphProps.text_box.attributeIds != null && component.GraphProps.text_box.attributeIds.Length != 0) this.XMLWriteAttribute(_f4590_, component.GraphProps.text_box.attributeIds);
                        // The text lines are joined with "\n" into one attribute value. For
                        // example, lines "A" and "B" become "A\nB".
                        if (component.GraphProps.text_box.lines != null && component.GraphProps.text_box.lines.Length != 0) this.WriteStringAttribute(_f45e0_, string.Join("\n", component.GraphProps.text_box.lines));
                        if (component.GraphProps.text_box.attributeIdLists != null && component.GraphProps.text_box.attributeIdLists.Length != 0) this.XMLWriteAttribute(_f4738_, component.GraphProps.text_box.attributeIdLists);
                    }
                    // The frame style is written for every text box, whether it is a dialog
                    // element or not.
                    this.WriteTextFrameStyle(component.GraphProps.text_box.FrameStyle);
                    // `_f359d_` is written only when false, and WordWrap only when true. Each
                    // attribute stands for a departure from its default.
                    if (!component.GraphProps.text_box._f359d_) this.XMLWriteAttribute(_f4689_, component.GraphProps.text_box._f359d_);
                    if (component.GraphProps.text_box.WordWrap) this.XMLWriteAttribute(_f468a_, component.GraphProps.text_box.WordWrap);
                    // `_f388d_` is written only when it is positive.
                    if (component._f388d_ > 0) this.XMLWriteAttribute(_f4705_, component._f388d_);
                }
                
                // When `_f475a_` is set, the non-empty Name is written again under `_f46a6_`, in
                // addition to the "fs4-name" attribute above.
                if (this._f475a_ && component.Name != null && component.Name.Length > 0)this.WriteStringAttribute(_f46a6_, component.Name);
            }
            // The layer is always written, even for components that skip the block above.
            this.XMLWriteAttribute(_f462d_, component.GraphProps.layer);
            // When `_f475a_` is set, everything from here to the end of the block is skipped. The
            // component element then carries only the attributes above and is closed with no
            // children. No nested components are written in that case.
            if (!this._f475a_)
            {
                if (!component.display_in_parts_lists) this.XMLWriteAttribute(_f4645_, component.display_in_parts_lists);
                // The per-type settings below are written as child elements. The `tricon_style` is
                // written for `_e159_` only when it is non-zero.
                if (component.ObjType == FTObject.ObjectType._e159_)
                {
                    if(component.GraphProps.tricon_style != 0)this.XMLWriteAttribute(_f4550_, component.GraphProps.tricon_style);
                }
                else if (component.ObjType == FTObject.ObjectType._ec8_)
                {
                    // For `_ec8_` components, the parts-list settings are exported only when the
                    // text box and its settings both exist.
                    if(component.GraphProps.text_box != null && component.GraphProps.text_box.PartsListSettings != null)
                        this.Ser_EnvelopeExport(component.GraphProps.text_box.PartsListSettings, _f4641_);
                }
                else if (component.ObjType == FTObject.ObjectType.Table)
                {
                    // For a Table, the text box's `text_type` selects which table content is
                    // written. Because `text_type` holds one value, at most one of the five typed
                    // writers runs. The two ConnectionList variants are told apart only by their
                    // element name.
                    if(component.GraphProps.text_box != null && component.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType.TerminalAssignmentDiagram && component.GraphProps.text_box.TerminalAssignmentDiagram != null)
                        this.Ser_TermSelectOutput(component.GraphProps.text_box.TerminalAssignmentDiagram, _f4642_);
                    if(component.GraphProps.text_box != null && component.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType.CableMap && component.GraphProps.text_box.CableMap != null)
                        this.Ser_CableSelectOutput(component.GraphProps.text_box.CableMap, _f4657_);
                    if (component.GraphProps.text_box != null && component.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType.CableList && component.GraphProps.text_box.CableList != null)
                        this.Ser_CableListOutput(component.GraphProps.text_box.CableList, _f4658_);
                    if (component.GraphProps.text_box != null && component.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType._e188_ && component.GraphProps.text_box.ConnectionList != null)
                        this.Ser_ConnectionListOutput(component.GraphProps.text_box.ConnectionList, _f4659_);
                    if (component.GraphProps.text_box != null && component.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType._e187_ && component.GraphProps.text_box.ConnectionList != null)
                        this.Ser_ConnectionListOutput(component.GraphProps.text_box.ConnectionList, _f465a_);
                    if (component.GraphProps.text_box != null && component.GraphProps.text_box.text_type == FTComponent.ComponentGraphics.FTTextBox.TextType.SwitchingElementsTable && component.GraphProps.text_box.SwitchingElementsTable != null)
                        this.Ser_SwitchingTableOutput(component.GraphProps.text_box.SwitchingElementsTable, _f4643_);
                    // The flex-list and static-table writers depend on separate flags rather than
                    // on `text_type`. Each needs its entry in the corresponding map, which is
                    // looked up here without a null check on the map.
                    if (component.GraphProps.text_box != null && component.GraphProps.text_box.IsFlexList && component.GraphProps.text_box._f35ae_ != null && flext_list_map.ContainsKey(component))
                        this.Ser_FlexListOutput(component.GraphProps.text_box._f35ae_, flext_list_map[component], _f4701_);
                    if (component.GraphProps.text_box != null && component.GraphProps.text_box._f35ba_ && component.GraphProps.text_box._f35ad_ != null && static_table_map.ContainsKey(component))
                        this.Ser_AtaticTableOutput(component.GraphProps.text_box._f35ad_, static_table_map[component], _f4708_);
                }

                if (component._f3406_ != null)
                {
                    // The `_f4667_` element is written only when at least one of three flags
                    // differs from its default. The defaults are `_f1582_` false, `_f3844_` true
                    // and `_f1584_` true. Inside the element, each attribute appears only for the
                    // non-default value.
                    if (component._f3406_._f1582_ || !component._f3406_._f3844_ || !component._f3406_._f1584_)
                    {
                        this.WriteStartElem(_f4667_);
                        if (component._f3406_._f1582_) this.XMLWriteAttribute(_f45ee_, component._f3406_._f1582_);
                        if (!component._f3406_._f3844_) this.XMLWriteAttribute(_f4686_, component._f3406_._f3844_);
                        if (!component._f3406_._f1584_) this.XMLWriteAttribute(_f4685_, component._f3406_._f1584_);
                        this.output.WriteEndElement();
                    }
                }
                // Each parameter in the `_f3406_` parameter dictionary is written by `_f492e_`, in
                // the dictionary's enumeration order.
                if (component._f3406_.Parameter != null)
                {
                    foreach (FTKB.FTClass.FTParameter p in component._f3406_.Parameter.Values) this._f492e_(p);
                }
                // The display lines are written only when they differ from the stored lines. When
                // they are identical, a reader can take them from the lines attribute.
                if (component.GraphProps.text_box != null && component.GraphProps.text_box.displayLines != null && !FTCompare.StringArrayEqual(component.GraphProps.text_box.lines, component.GraphProps.text_box.displayLines))
                {
                    this.WriteStartElem(_f4569_);
                    this.WriteString(_f4568_, component.GraphProps.text_box.displayLines);
                    this.output.WriteEndElement();
                }
                // `_f2276_` is written as the `_f45cf_` attribute of its own child element.
                if (component.GraphProps.text_box != null && component.GraphProps.text_box._f2276_ != null)
                {
                    this.WriteStartElem(_f4691_);
                    this.WriteStringAttribute(_f45cf_, component.GraphProps.text_box._f2276_);
                    this.output.WriteEndElement();
                }
                // The designation section is opened when any DKI text field or the designation is
                // set, or when `DKI._f3913_` is positive. It is also always opened for `_e161_`,
                // connlink, TerminalStrip, Cable and `_e160_` components, even if all those values
                // are empty.
                if (component.designation != null || component.DKI.sym_name != null || component.DKI.domain != null || component.DKI.part_nr != null || component.DKI.description != null || component.DKI._f3913_ > 0 || component.ObjType == FTObject.ObjectType._e161_ || component.ObjType == FTObject.ObjectType.connlink || component.ObjType == FTObject.ObjectType.TerminalStrip || component.ObjType == FTObject.ObjectType.Cable || component.ObjType == FTObject.ObjectType._e160_)
                {
                    this.WriteStartElem(_f45fa_);
                    // Each DKI value becomes its own child element, with the text stored in the
                    // `_f45e0_` attribute. Null or empty values produce no element.
                    if (!string.IsNullOrEmpty(component.DKI.sym_name))
                    {
                        this.output.WriteStartElement(_f45fd_);
                        this.output.WriteAttributeString(_f45e0_, component.DKI.sym_name);
                        this.output.WriteEndElement();
                    }
                    if (!string.IsNullOrEmpty(component.DKI.domain))
                    {
                        this.output.WriteStartElement(_f45f3_);
                        this.output.WriteAttributeString(_f45e0_, component.DKI.domain);
                        this.output.WriteEndElement();
                    }
                    if (!string.IsNullOrEmpty(component.DKI.part_nr))
                    {
                        this.output.WriteStartElement(_f45fc_);
                        this.output.WriteAttributeString(_f45e0_, component.DKI.part_nr);
                        this.output.WriteEndElement();
                    }
                    // Unlike the fields above, `_f1c1c_` is only checked for null. An empty string
                    // still produces an element with an empty value.
                    if (component.DKI._f1c1c_ != null)
                    {
                        this.output.WriteStartElement(_f45ab_);
                        this.output.WriteAttributeString(_f45e0_, component.DKI._f1c1c_);
                        this.output.WriteEndElement();
                    }
                    if (component.designation != null)
                    {
                        this.output.WriteStartElement(_f45fe_);
                        this.output.WriteAttributeString(_f45e0_, component.designation);
                        // The label component is referenced by its "O"-prefixed ID, next to the
                        // designation text.
                        if (component.label_component != null)
                            this.output.WriteAttributeString(_f45d3_, "O" + component.label_component.ID.ToString());
                        // The blueprint and `_f319f_` flags are each written only for their
                        // non-default value: true for blueprint, false for `_f319f_`.
                        if (component._f340c_.cm_id != null)
                        {
                            if (component._f340c_.blueprint_object)
                                this.XMLWriteAttribute(_f4603_, true);
                            if (!component._f340c_._f319f_)
                                this.XMLWriteAttribute(_f4602_, false);
                            // When the `in`, `circ` and `loc` identifiers are not inherited, the
                            // attribute is always written, empty if necessary. An empty attribute
                            // therefore means an explicit blank, and a missing one means
                            // inherited.
                            if (!component._f340c_.inherited_in)
                            {
                                if (!string.IsNullOrEmpty(component._f340c_.in_id))
                                    this.output.WriteAttributeString(_f4604_, component._f340c_.in_id);
                                else
                                    this.output.WriteAttributeString(_f4604_, "");
                            }
                            if (!component._f340c_.inherited_circ)
                            {
                                if (!string.IsNullOrEmpty(component._f340c_.circ_id))
                                    this.output.WriteAttributeString(_f4605_, component._f340c_.circ_id);
                                else
                                    this.output.WriteAttributeString(_f4605_, "");
                            }
                            if (component._f340c_.cm_id != null)
                                this.output.WriteAttributeString(_f4606_, component._f340c_.cm_id);
                            // The prefix and postfix are skipped only when they equal the
                            // one-character string containing the null character. An empty string
                            // is still written.
                            if (component._f340c_.cm_pre != "\0")
                                this.output.WriteAttributeString(_f4609_, component._f340c_.cm_pre);
                            if (component._f340c_.cm_post != "\0")
                                this.output.WriteAttributeString(_f460a_, component._f340c_.cm_post);
                            if (!component._f340c_.inherited_loc)
                            {
                                if (!string.IsNullOrEmpty(component._f340c_.loc_id))
                                    this.output.WriteAttributeString(_f4607_, component._f340c_.loc_id);
                                else
                                    this.output.WriteAttributeString(_f4607_, "");
                            }
                            // The designating system is written only when it is not Standard. The
                            // designation ID is written only when positive, and `_f1ca4_` only
                            // when non-empty.
                            if(component._f340c_.designating_system != FTComponent.DesignatingSystem.Standard)
                            {
                                this.WriteCompDesignatingSystem(_f4608_, component._f340c_.designating_system);
                            }
                            if(component._f340c_.designation_id > 0)this.XMLWriteAttribute(_f45ad_, component._f340c_.designation_id);
                            if (!string.IsNullOrEmpty(component._f340c_._f1ca4_)) this.WriteStringAttribute(_f45ac_, component._f340c_._f1ca4_);
                        }
                        this.output.WriteEndElement();
                    }
                    if (!string.IsNullOrEmpty(component.DKI.description))
                    {
                        // When `OptionFlag3` is on, the description is translated into the program
                        // language and stored back on the component before it is written. This
                        // call changes the component's data as well as the output.
                        if (SharedResources.OptionFlag3)
                            component.DKI.description = SharedResources.TransLang(component.DKI.description, SharedResources.language_program);
                        this.output.WriteStartElement(_f4612_);
                        this.output.WriteAttributeString(_f45e0_, component.DKI.description);
                        this.output.WriteEndElement();
                    }
                    // The DKI object itself is enumerated as a sequence of component attributes.
                    // Each attribute is written inside the designation element after the fixed
                    // fields.
                    foreach (FTComponent.ComponentAttribute user_attrib in component.DKI)
                    {
                        this.XMLWriteUserAttribute(user_attrib, save_selection_flag);
                    }
                    this.output.WriteEndElement();
                }
                // The `_f394c_` block writes `mo_class` when non-null, and each boolean only when
                // true. The symbol requirements are written only when there is at least one.
                if (component._f394c_ != null)
                {
                    this.WriteStartElem(_f460b_);
                    if (component._f394c_.mo_class != null)
                    {
                        this.output.WriteStartElement(_f4576_);
                        this.WriteStringAttribute(_f45e0_, component._f394c_.mo_class);
                        this.output.WriteEndElement();
                    }
                    if (component._f394c_._f3878_)
                    {
                        this.output.WriteStartElement(_f460c_);
                        this.XMLWriteAttribute(_f45e0_, component._f394c_._f3878_);
                        this.output.WriteEndElement();
                    }
                    if (component._f394c_.manually_selected)
                    {
                        this.output.WriteStartElement(_f460d_);
                        this.XMLWriteAttribute(_f45e0_, component._f394c_.manually_selected);
                        this.output.WriteEndElement();
                    }
                    if (component._f394c_.is_super_class)
                    {
                        this.output.WriteStartElement(_f4750_);
                        this.XMLWriteAttribute(_f45e0_, component._f394c_.is_super_class);
                        this.output.WriteEndElement();
                    }
                    if (component._f394c_.symbol_requirements != null && component._f394c_.symbol_requirements.Count > 0)
                    {
                        this.output.WriteStartElement(_f4744_);
                        this._f48b6_(component._f394c_.symbol_requirements);
                        this.output.WriteEndElement();
                    }
                    this.output.WriteEndElement();
                }
                // The measuring section is written only when the component has measuring data with
                // a parameter, and `_f3944_` has a string mapping. That mapping supplies the
                // `_f4576_` value at the next element.
                if (component._e164_ != null && component._e164_.param != null && FTComponent.MeasuringMappings.MeasuringStringMapping.ContainsKey(component._e164_._f3944_))
                {
                    this.WriteStartElem(_f46f6_);
                    this.XMLWriteAttribute(_f454c_, component._e164_._f3942_);
                    this.XMLWriteAttribute(_f46f7_, component._e164_.ShowUnit);
                    this.XMLWriteAttribute(_f46f8_, component._e164_._f3943_);
                    // `_f3948_` is written only when false. `_f3947_` is then written only when
                    // true, so `_f3947_` never appears while `_f3948_` is true.
                    if (!component._e164_._f3948_)
                    {
                        this.XMLWriteAttribute(_f4712_, component._e164_._f3948_);
                        if (component._e164_._f3947_) this.XMLWriteAttribute(_f4713_, component._e164_._f3947_);
                    }
                    this.output.WriteStartElement(_f4576_);
                    this.WriteStringAttribute(_f45e0_, FTComponent.MeasuringMappings.MeasuringStringMapping[component._e164_._f3944_]);
                    this.output.WriteEndElement();
                    this.output.WriteStartElement(_f46f9_);
                    // The unit converter is built from "s" and turns `_f394a_`, together with the
                    // unit string for `_f394b_`, into the written value. The raw `_f394b_` is also
                    // stored as `_f4685_`.
                    FTKB.FTClass.FTUnit.UnitKind02 unitValue = new FTKB.FTClass.FTUnit.UnitKind02("s");
                    this.XMLWriteAttribute(_f45e0_, unitValue.GetUnitValue(component._e164_._f394a_, FTConvert.GetUnitTimeStr(component._e164_._f394b_)));
                    this.XMLWriteAttribute(_f4685_, component._e164_._f394b_);
                    this.output.WriteEndElement();
                    // The connector references are written as attributes named con1, con2 and so
                    // on, numbered from the array position plus one. An entry is written only when
                    // its ID is positive, appears in `connector_index_map`, and belongs to a
                    // connector of some key in `supply_map`. Entries that fail any test leave a
                    // gap in the numbering. For example, if only position 2 matches, only "con3"
                    // is written.
                    if (component._e164_._f393f_ > 0)
                    {
                        this.output.WriteStartElement(_f45d4_);
                        try
                        {
                            for (int i = 0; i < component._e164_._f393d_.Length; i++)
                            {
                                long fid = component._e164_._f393d_[i];
                                if(fid > 0)
                                {
                                    // The key loop is a linear search for `fid` in the map's keys.
                                    // It stops at the first match whether or not a connector is
                                    // then found.
                                    foreach(long keyid in connector_index_map.Keys)
                                    {
                                        if(fid == keyid)
                                        {
                                            FTConnector con_test= null;
                                            // The connector is found by scanning every connector
                                            // of every component in `supply_map` until one has a
                                            // matching ID. The value written is the owning
                                            // component's "O"-prefixed ID, then a dot, then
                                            // `_f2d74_`.
                                            foreach (FTComponent name in supply_map.Keys)
                                            {
                                                foreach(FTConnector t in name.GetAllConnectors())
                                                {
                                                    if(t.ID == fid)
                                                    {
                                                        con_test = t;
                                                        break;
                                                    }
                                                }
                                                if (con_test != null) break;
                                            }
                                            if (con_test != null)
                                            {
                                                this.WriteStringAttribute("con" + (i + 1).ToString(), "O" + con_test.component.ID.ToString() + "." + con_test._f2d74_);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                        // Any exception thrown while writing the references is swallowed by the
                        // empty catch above. This element is still closed here, so the output
                        // stays well formed, though some references may be missing.
                        this.output.WriteEndElement();
                    }
                    // The measuring parameter is written after the connector element and inside
                    // the measuring element, which is closed next.
                    this._f492e_(component._e164_.param);
                    this.output.WriteEndElement();
                }
                // In the connlink section, `_f2858_` and `show_level` are written only when true,
                // visible only when false, and level only when it is not 1. The designation and
                // label are written only when non-empty.
                if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                {
                    this.WriteStartElem(_f464f_);
                    if (component.connlink._f2858_)
                    {
                        this.output.WriteStartElement(_f46cd_);
                        this.XMLWriteAttribute(_f45e0_, component.connlink._f2858_);
                        this.output.WriteEndElement();
                    }
                    if (!component.connlink.visible)
                    {
                        this.output.WriteStartElement(_f46cf_);
                        this.XMLWriteAttribute(_f45e0_, component.connlink.visible);
                        this.output.WriteEndElement();
                    }
                    if (component.connlink.show_level)
                    {
                        this.output.WriteStartElement(_f4726_);
                        this.XMLWriteAttribute(_f45e0_, component.connlink.show_level);
                        this.output.WriteEndElement();
                    }
                    if (!string.IsNullOrEmpty(component.connlink.designation))
                    {
                        this.output.WriteStartElement(_f4612_);
                        this.output.WriteAttributeString(_f45e0_, component.connlink.designation);
                        this.output.WriteEndElement();
                    }
                    // A source or destination pin is written only when that end refers to an
                    // object with a positive ID. Only the pin is written here, not the object ID.
                    if (component.connlink.source.object_id > 0)
                    {
                        this.output.WriteStartElement(_f46c9_);
                        this.output.WriteAttributeString(_f45d4_, component.connlink.source.pin);
                        this.output.WriteEndElement();
                    }
                    if (component.connlink.destination.object_id > 0)
                    {
                        this.output.WriteStartElement(_f46ca_);
                        this.output.WriteAttributeString(_f45d4_, component.connlink.destination.pin);
                        this.output.WriteEndElement();
                    }
                    if (!string.IsNullOrEmpty(component.connlink.label))
                    {
                        this.output.WriteStartElement(_f4650_);
                        this.output.WriteAttributeString(_f45e0_, component.connlink.label);
                        this.output.WriteEndElement();
                    }
                    if (component.connlink.level != 1)
                    {
                        this.output.WriteStartElement(_f4581_);
                        this.XMLWriteAttribute(_f45e0_, component.connlink.level);
                        this.output.WriteEndElement();
                    }
                    this.output.WriteEndElement();
                }
                // Each terminal of a terminal strip becomes an element with its name, label and
                // "O"-prefixed terminal ID. The ID is omitted when it is not positive.
                if (component.ObjType == FTObject.ObjectType.TerminalStrip && component.TerminalStrip != null)
                {
                    this.WriteStartElem(_f4651_);
                    if (component.TerminalStrip.terminals != null)
                    {
                        foreach (FTComponent.Symbol.Terminal t in component.TerminalStrip.terminals)
                        {
                            this.output.WriteStartElement(_f464c_);
                            if (!string.IsNullOrEmpty(t.name))
                            {
                                this.WriteStringAttribute(_f45e0_, t.name);
                            }
                            if (t.terminal_id > 0) this.WriteStringAttribute(_f464d_, "O" + t.terminal_id.ToString());
                            if (!string.IsNullOrEmpty(t.label))
                            {
                                this.WriteStringAttribute(_f4612_, t.label);
                            }
                            this.output.WriteEndElement();
                        }
                    }
                    this.output.WriteEndElement();
                }
                // `_f2450_` is written only when it is greater than 1, so 1 acts as the default.
                // Cable links with a non-positive `_fd30_` are skipped entirely.
                if (component.ObjType == FTObject.ObjectType._e160_ && component._e160_ != null)
                {
                    this.WriteStartElem(_f4653_);
                    if(component._e160_._f2450_ > 1)this.XMLWriteAttribute(_f465c_, component._e160_._f2450_);
                    if (component._e160_.cables != null)
                    {
                        foreach (FTComponent.CableLinks.CableLink c in component._e160_.cables)
                        {
                            if (c._fd30_ > 0)
                            {
                                this.output.WriteStartElement(_f45aa_);
                                if (!string.IsNullOrEmpty(c._fd3e_))
                                {
                                    this.WriteStringAttribute(_f45e0_, c._fd3e_);
                                }
                                if (c._fd30_ > 0) this.WriteStringAttribute(_f4654_, "O" + c._fd30_.ToString());
                                this.output.WriteEndElement();
                            }
                        }
                    }
                    this.output.WriteEndElement();
                }
                if (component.ObjType == FTObject.ObjectType.Cable && component.Cable != null)
                {
                    this.WriteStartElem(_f4655_);
                    // `_f390b_` is written only when false. Each wire entry always produces an
                    // element, even when its `_f196b_` reference is not positive and no attribute
                    // is written.
                    if(!component.Cable._f390b_)this.XMLWriteAttribute(_f46d2_, component.Cable._f390b_);
                    if (!string.IsNullOrEmpty(component.Cable._f390c_))
                    {
                        this.output.WriteStartElement(_f4652_);
                        this.output.WriteAttributeString(_f45e0_, component.Cable._f390c_);
                        this.output.WriteEndElement();
                    }
                    if (component.Cable.wires != null)
                    {
                        foreach(FTComponent.WireGroup.WireGroupEntry w in component.Cable.wires)
                        {
                            this.output.WriteStartElement(_f465b_);
                            if (w._f196b_ > 0) this.WriteStringAttribute(_f465d_, "O" + w._f196b_.ToString());
                            this.output.WriteEndElement();
                        }
                    }
                    this.output.WriteEndElement();
                }
                // For `_e163_` circuit items, the color, start, end, `_f2dd6_` and `_f2ddb_` are
                // always written. The remaining flags are written only for their non-default
                // value: true for the first four, false for `_f13d4_` and `_f2ddf_`.
                if (component.ObjType == FTObject.ObjectType._e163_ && component.GraphProps.circuit_item != null)
                {
                    this.WriteStartElem(_f4656_);
                    this.XMLWriteAttribute(_f4548_, component.GraphProps.circuit_item.color);
                    if(!FTCompare.IsTransparent(component.GraphProps.circuit_item._f2dd5_))this.XMLWriteAttribute(_f4556_, component.GraphProps.circuit_item._f2dd5_);
                    this.XMLWriteAttribute(_f455f_, component.GraphProps.circuit_item.start);
                    this.XMLWriteAttribute(_f4560_, component.GraphProps.circuit_item.end);
                    this.XMLWriteAttribute(_f454a_, component.GraphProps.circuit_item._f2dd6_);
                    this.XMLWriteAttribute(_f4549_, component.GraphProps.circuit_item._f2ddb_);
                    if (component.GraphProps.circuit_item._f2ddd_) this.XMLWriteAttribute(_f46fd_, component.GraphProps.circuit_item._f2ddd_);
                    if (component.GraphProps.circuit_item._f2dd8_) this.XMLWriteAttribute(_f468b_, component.GraphProps.circuit_item._f2dd8_);
                    if (component.GraphProps.circuit_item._f161_) this.XMLWriteAttribute(_f454b_, component.GraphProps.circuit_item._f161_);
                    if (component.GraphProps.circuit_item._f2dde_) this.XMLWriteAttribute(_f454c_, component.GraphProps.circuit_item._f2dde_);
                    if (!component.GraphProps.circuit_item._f13d4_) this.XMLWriteAttribute(_f454d_, component.GraphProps.circuit_item._f13d4_);
                    if (!component.GraphProps.circuit_item._f2ddf_) this.XMLWriteAttribute(_f454e_, component.GraphProps.circuit_item._f2ddf_);
                    if (!string.IsNullOrEmpty(component.GraphProps.circuit_item._f2dd9_)) this.WriteStringAttribute(_f4614_, component.GraphProps.circuit_item._f2dd9_);
                    if(component.GraphProps.circuit_item.components != null && component.GraphProps.circuit_item.components.Count > 0)
                    {
                        // Each traced component is written as an element with the same name as a
                        // plain component. It carries `_f103f_` as its value and its "O"-prefixed
                        // `_f23d_` as a reference, followed by its entries.
                        foreach(FTCircuit.StateDiagram.TracedComponent i in component.GraphProps.circuit_item.components)
                        {
                            this.WriteStartElem(_f4570_);
                            this.WriteStringAttribute(_f45e0_, i._f103f_);
                            this.WriteStringAttribute(_f45d2_, "O" + i._f23d_.ToString());
                            if (i.entries != null)
                            {
                                foreach(FTCircuit.StateDiagram.TracedComponent.TraceEntry c in i.entries)
                                {
                                    // Null entries and entries with an empty `_f529_` are skipped.
                                    // For the rest, the color is written unless black, active
                                    // unless true, thickness unless zero, and style unless it is
                                    // the standard line.
                                    if(c != null && !string.IsNullOrEmpty(c._f529_))
                                    {
                                        this.WriteStartElem(_f45db_);
                                        this.WriteStringAttribute(_f45cf_, c._f529_);
                                        if (!FTCompare.ColorEqual(c.color, Color.Black)) this.XMLWriteAttribute(_f4548_, c.color);
                                        if(!c.active)this.XMLWriteAttribute(_f462f_, c.active);
                                        if(!FTCompare.IsZero(c.thickness))this.XMLWriteAttribute(_f4547_, c.thickness);
                                        if(c.style != LineStyle.STY_STDLINE) this.XMLWriteAttribute(_f4550_, c.style);
                                        this.output.WriteEndElement();
                                    }
                                }
                            }
                            this.output.WriteEndElement();
                        }
                    }
                    
                    this.output.WriteEndElement();
                }
                // A non-null `UserAttributes` collection always produces its wrapper element, even
                // when it is empty.
                if (component.UserAttributes != null)
                {
                    this.WriteStartElem(_f45fb_);
                    foreach (FTComponent.ComponentAttribute user_attrib in component.UserAttributes)
                    {
                        this.XMLWriteUserAttribute(user_attrib, save_selection_flag);
                    }
                    this.output.WriteEndElement();
                }
                if (component.event_handlers != null && component.event_handlers.Count > 0)
                {
                    this.WriteStartElem(_f4669_);
                    // Each event handler is written by `_f492f_` inside one wrapper element, which
                    // is written only when the list has entries.
                    foreach (FTComponent.JumpLink e in component.event_handlers) this._f492f_(e);
                    this.output.WriteEndElement();
                }
                if (component.GraphProps._f353d_ != null && component.GraphProps._f353d_.Count > 0)
                {
                    this.WriteStartElem(_f467b_);
                    // The items are joined with AppendLine, so each item, including the last, is
                    // followed by a line break. For example, "a" and "b" give "a", break, "b",
                    // break. The whole text is written as a single CDATA section.
                    System.Text.StringBuilder lines = new System.Text.StringBuilder();
                    foreach (string item in component.GraphProps._f353d_)
                    {
                        lines.AppendLine(item);
                    }
                    this.output.WriteCData(lines.ToString());
                    this.output.WriteEndElement();
                }
                // `connectors_by_name` starts empty and is shared across every `_f492a_` call for
                // this component only. Connectors whose ID is not in `connector_index_map` are not
                // written.
                Dictionary<string, FTConnector> connectors_by_name = new Dictionary<string, FTConnector>(component.ConnectorCount);
                foreach (FTConnector connector in component.GetAllConnectors())
                {
                    if(connector_index_map.ContainsKey(connector.ID))this._f492a_(connector,connector_index_map[connector.ID], connectors_by_name, save_selection_flag);
                }
                // Child components in `_f388a_` are written recursively with the same maps and
                // flag. They are nested inside this component's element, because the call comes
                // before this element is closed.
                if (component._f388a_ != null && component._f388a_.Count > 0)
                {
                    foreach (FTComponent shComponent in component._f388a_) this.XMLWriteComponent(shComponent, supply_map, mod_map, flext_list_map,static_table_map, connector_index_map, save_selection_flag);
                }
            }
            // This closes the element opened by whichever start-element branch matched at the top.
            // Every child element opened above has already been closed.
            this.output.WriteEndElement();
        }
    }
}
