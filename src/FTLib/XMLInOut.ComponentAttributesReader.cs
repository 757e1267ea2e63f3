/*
 * Reads the child elements of component, connector and related XML sections from the shared
 * `input` reader into the model objects. Each method loops over child nodes, acts on the element
 * names it knows, passes unknown elements to SkipElement and stops at the first EndElement at its
 * own level, so it must start on the start tag of a non-empty enclosing element and ends on that
 * element's closing tag. Parse_Attributes fills a component's DKI data, designation settings,
 * connlink fields and attributes, and adds identity references to the caller's list. The other
 * methods fill class and symbol requirements, connector settings, event handlers and repair-data
 * lines. The read_ids and _f4758_ flags decide whether stored IDs are taken from the file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using FTIdent;

namespace FTLib
{
    public partial class XMLInOut
    {
        // this is for input
        void Parse_Attributes(FTComponent component, List<_s5c_> _f49d3_, Dictionary<string, string> old_designation_mapping)
        {
            // Known elements are read only from their attributes and never advanced past, so they
            // are expected to be empty; text or child content inside one would make its EndElement
            // end this loop early.
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f45fc_)
                        component.DKI.part_nr = ReadString(_f45e0_, "");
                    else if (input.Name == _f45fd_)
                        component.DKI.sym_name = ReadString(_f45e0_, "");
                    else if (input.Name == _f45f3_)
                        component.DKI.domain = ReadString(_f45e0_, "");
                    else if (input.Name == _f45fe_)
                    {
                        // Every setting of the designation element is held in attributes of that
                        // one element, so all of them are read here while the reader is still on
                        // it.
                        component.designation = ReadString(_f45e0_, "");
                        string ident = ReadString(_f45d3_, "");
                        // A non-empty identity reference here is queued with a null attribute,
                        // which sets it apart from the per-attribute references added further
                        // down.
                        if (ident != null && ident.Length > 0)
                        {
                            _s5c_ relation = new _s5c_(component, null, ident);
                            _f49d3_.Add(relation);
                        }
                        component._f340c_.blueprint_object = ReadBoolAttribute(_f4603_, false);
                        component._f340c_._f319f_ = ReadBoolAttribute(_f4602_, true);
                        string func = ReadString(_f4604_, null);
                        // inherited_in is true only when the attribute is missing; a present but
                        // empty value gives false and leaves in_id as it was, e.g. func = ""
                        // clears the flag without setting an ID.
                        component._f340c_.inherited_in = func == null;
                        if (func != null && func.Length > 0)
                            component._f340c_.in_id = func;
                        string behaviour = ReadString(_f4605_, null);
                        component._f340c_.inherited_circ = behaviour == null;
                        if (behaviour != null && behaviour.Length > 0)
                            component._f340c_.circ_id = behaviour;
                        // Missing and empty both default to "" and leave cm_id unchanged, and no
                        // inherited flag exists for this value.
                        string termId = ReadString(_f4606_, "");
                        if (termId != null && termId.Length > 0)
                            component._f340c_.cm_id = termId;
                        // Unlike the IDs, only null is filtered here, so a present empty attribute
                        // overwrites cm_pre (and cm_post below) with "".
                        string product = ReadString(_f4609_, null);
                        if (product != null)
                            component._f340c_.cm_pre = product;
                        string symbol = ReadString(_f460a_, null);
                        if (symbol != null)
                            component._f340c_.cm_post = symbol;
                        string termKey = ReadString(_f4607_, null);
                        component._f340c_.inherited_loc = termKey == null;
                        if (termKey != null && termKey.Length > 0)
                            component._f340c_.loc_id = termKey;
                        FTComponent.DesignatingSystem ds = ReadCompDesignatingSystem(_f4608_, FTComponent.DesignatingSystem.Standard);
                        component._f340c_.designating_system = ds;
                        string beta = ReadString(_f45ac_, "");
                        if (!string.IsNullOrEmpty(beta))
                            component._f340c_._f1ca4_ = beta;
                        // When neither flag is set, designation_id keeps its current value; when
                        // one is set but the attribute is missing, it becomes 0.
                        if (read_ids || _f4758_)
                        {
                            component._f340c_.designation_id = ReadLongAttribute(_f45ad_, 0L);
                        }
                    }
                    else if (input.Name == _f4612_)
                    {
                        // The same element name goes to the connlink's designation for connlink
                        // components with a connlink object, and to the DKI description for every
                        // other component.
                        if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                            component.connlink.designation = ReadString(_f45e0_, "");
                        else
                            component.DKI.description = ReadString(_f45e0_, "");
                    }
                    else if (input.Name == _f45ab_)
                    {
                        // The default is null, so a missing value attribute clears any earlier
                        // value instead of leaving it.
                        component.DKI._f1c1c_ = ReadString(_f45e0_, null);
                    }
                    else if (input.Name == _f4650_)
                    {
                        // This and the following connlink elements are ignored for other
                        // components; no field is touched and nothing is skipped, because the
                        // element is expected to be empty.
                        if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                            component.connlink.label = ReadString(_f45e0_, "");
                    }
                    else if (input.Name == _f46c9_)
                    {
                        if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                            component.connlink.source.pin = ReadString(_f45d4_, "");
                    }
                    else if (input.Name == _f46ca_)
                    {
                        if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                            component.connlink.destination.pin = ReadString(_f45d4_, "");
                    }
                    else if (input.Name == _f46cd_)
                    {
                        if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                            component.connlink._f2858_ = ReadBoolAttribute(_f45e0_, false);
                    }
                    else if (input.Name == _f46cf_)
                    {
                        if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                            component.connlink.visible = ReadBoolAttribute(_f45e0_, true);
                    }
                    else if (input.Name == _f4726_)
                    {
                        if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                            component.connlink.show_level = ReadBoolAttribute(_f45e0_, false);
                    }
                    else if (input.Name == _f4581_)
                    {
                        // level falls back to 1 when the attribute is missing.
                        if (component.ObjType == FTObject.ObjectType.connlink && component.connlink != null)
                            component.connlink.level = ReadIntegerAttribute(_f45e0_, 1);
                    }
                    else if (input.Name == _f45de_ && input.HasAttributes)
                    {
                        string name = ReadString(_f45cf_, "");
                        string unit = ReadString(_f45ee_, "");
                        string val = ReadString(_f45e0_, "");
                        string editable = ReadString(_f4624_, "");
                        FTComponent.ComponentAttribute ca = null;
                        // Named attributes go through DKI.SetAttribute; unnamed ones become user
                        // attributes unless their unit equals FTConst.RefLocation.
                        if (!string.IsNullOrEmpty(name))
                        {
                            ca = component.DKI.SetAttribute(name, unit, val, editable);
                        }
                        else if (unit != FTConst.RefLocation)
                        {
                            // The user-attribute list is created lazily, so it stays null for
                            // components without unnamed attributes.
                            if (component.UserAttributes == null)
                                component.UserAttributes = new List<FTComponent.ComponentAttribute>();
                            string ret = ReadString(_f45d1_, "");
                            // A value starting with "~" replaces the unit as the attribute key,
                            // e.g. ret = "~x" gives unit "~x"; other values are read and ignored.
                            if (ret.StartsWith("~"))
                                unit = ret;
                            ca = new FTComponent.ComponentAttribute(unit, val, editable);
                            ca._f3884_ = ReadBoolAttribute(_f4625_, false);
                            component.UserAttributes.Add(ca);
                        }
                        // When neither branch above ran, the attribute is dropped together with
                        // its ID and identity reference.
                        if (ca == null)
                            continue;
                        // With read_ids, the file's ID is applied and the attribute's current ID
                        // is the fallback; otherwise the file ID is only recorded so that later
                        // references can be resolved.
                        if (read_ids)
                        {
                            ca.ID = ReadLongAttribute(_f45d0_, ca.ID);
                        }
                        else
                        {
                            long attr_ID = ReadLongAttribute(_f45d0_, -1L);
                            // -1 marks a missing ID, and 0 is skipped too; a repeated ID
                            // overwrites the earlier mapping, so the last attribute read wins.
                            if (attr_ID > 0)
                                attrib_id_mapping[attr_ID] = ca;
                        }
                        // This reference carries both the component and the attribute, so the
                        // identity can later be tied to this attribute.
                        string ident = ReadString(_f45d3_, "");
                        if (ident != null && ident.Length > 0)
                        {
                            _s5c_ ri = new _s5c_(component, ca, ident);
                            _f49d3_.Add(ri);
                        }
                    }
                    else
                    {
                        // skip over unknown elements
                        SkipElement();
                    }
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Collects the symbol-requirement entries of a container element into a new list, which is
        /// empty when there are no entries; count defaults to 1, and entries without attributes are
        /// ignored rather than skipped.
        /// </summary>
        List<SymbolRequirement> _f481d_()
        {
            List<SymbolRequirement> variations = new List<SymbolRequirement>();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f457a_)
                    {
                        if (input.HasAttributes)
                        {
                            SymbolRequirement variation = new SymbolRequirement();
                            variation.mo_class = ReadString(_f460f_, null);
                            variation.symbol = ReadString(_f45ee_, "");
                            variation.connector = ReadString(_f456f_, "");
                            variation.count = ReadIntegerAttribute(_f4571_, 1);
                            variation._f3d36_ = ReadString(_f4572_, null);
                            variations.Add(variation);
                        }
                    }
                    else
                    {
                        // skip over unknown elements
                        SkipElement();
                    }
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            // A fresh list is returned on each call, so the caller replaces any earlier
            // requirements instead of adding to them.
            return variations;
        }

        /// <summary>
        /// Fills the component's _f394c_ class-selection settings, each from the value attribute of
        /// its own element; elements without attributes leave their field unchanged.
        /// </summary>
        void _f481e_(FTComponent component)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4576_)
                    {
                        if (input.HasAttributes)
                            component._f394c_.mo_class = ReadString(_f45e0_, "");
                    }
                    else if (input.Name == _f460c_)
                    {
                        if (input.HasAttributes)
                            component._f394c_._f3878_ = ReadBoolAttribute(_f45e0_, false);
                    }
                    else if (input.Name == _f460d_)
                    {
                        if (input.HasAttributes)
                            component._f394c_.manually_selected = ReadBoolAttribute(_f45e0_, false);
                    }
                    else if (input.Name == _f4750_)
                    {
                        if (input.HasAttributes)
                            component._f394c_.is_super_class = ReadBoolAttribute(_f45e0_, false);
                    }
                    else if (input.Name == _f4744_)
                    {
                        // A self-closing container has no EndElement of its own, so calling
                        // _f481d_ on it would read on into the parent's content and stop at the
                        // parent's end tag; in that case the existing requirements are kept.
                        if (!input.IsEmptyElement)
                            component._f394c_.symbol_requirements = _f481d_();
                    }
                    else
                    {
                        // skip over unknown elements
                        SkipElement();
                    }
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Fills the connector's _f39a5_ settings from child elements, in the same way as the
        /// component methods, with each value taken from that element's value attribute.
        /// </summary>
        void _f481f_(FTConnector con)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4576_)
                    {
                        if (input.HasAttributes)
                            con._f39a5_._f154a_ = ReadString(_f45e0_, "");
                    }
                    else if (input.Name == _f4522_)
                    {
                        if (input.HasAttributes)
                            con._f39a5_._f398b_ = ReadString(_f45e0_, _f4523_) == _f4525_ ? false : true;
                    }
                    else if (input.Name == _f462e_)
                    {
                        if (input.HasAttributes)
                            con._f39a5_.editable = ReadBoolAttribute(_f45e0_, false);
                    }
                    else if (input.Name == _f4602_)
                    {
                        if (input.HasAttributes)
                            con._f39a5_._f319f_ = ReadBoolAttribute(_f45e0_, true);
                    }
                    else if (input.Name == _f4727_)
                    {
                        if (input.HasAttributes)
                            con._f39a5_._f3987_ = ReadBoolAttribute(_f45e0_, false);
                    }
                    else if (input.Name == _f4612_)
                    {
                        if (input.HasAttributes)
                            con._f39a5_.description = ReadString(_f45e0_, "");
                    }
                    else if (input.Name == _f4611_)
                    {
                        if (input.HasAttributes)
                        {
                            con._f39a5_._f3986_ = ReadBoolAttribute(_f45e0_, false);
                            // When the flag is set, the connector takes the owning component's
                            // designation right away.
                            if (con._f39a5_._f3986_)
                            {
                                // Any exception, such as one from a null component, is swallowed
                                // so the flag stays set and parsing goes on with the designation
                                // unchanged.
                                try
                                {
                                    con.designation = con.component.designation;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    else if (input.Name == _f46cb_)
                    {
                        // The reference text is always stored, and the numeric target ID is added
                        // only when IDs are read.
                        string network = ReadString(_f45e0_, "");
                        con._f39a5_.target_reference = network;
                        if (read_ids || _f4758_)
                        {
                            con._f39a5_.target_id = ReadLongAttribute(_f46c9_, 0L);
                        }
                        string sidenr = ReadString(_f46cc_, "");
                        if (!string.IsNullOrEmpty(sidenr))
                        {
                            try
                            {
                                // The first character is dropped and the rest is parsed, e.g.
                                // "S12" gives 12; "S" leaves "" and a non-numeric rest fails to
                                // parse, and both fall back to 0.
                                con._f39a5_._f3989_ = long.Parse(sidenr.Substring(1));
                            }
                            catch
                            {
                                con._f39a5_._f3989_ = 0;
                            }
                        }
                    }
                    else
                    {
                        // skip over unknown elements
                        SkipElement();
                    }
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Builds the component's event handlers from entries that have trigger, action and
        /// function attributes; each trigger and action value is mapped by comparing it with a
        /// fixed set of names.
        /// </summary>
        void _f4821_(FTComponent component)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f466a_)
                    {
                        if (input.HasAttributes)
                        {
                            // get the attributes of an eventlistener entry
                            string mouseEvent = ReadString(_f4576_, null);
                            string mouseBtn = ReadString(_f467a_, null);
                            string functionName = ReadString(_f45d2_, null);
                            // The function name falls back to a second attribute when the first
                            // one is missing.
                            if (functionName == null)
                                functionName = ReadString(_f4678_, null);
                            
                            // Entries missing any of the three values are dropped without an
                            // error.
                            if (mouseEvent != null && mouseBtn != null && functionName != null)
                            {
                                // define the trigger for the eventlistener to start
                                FTComponent.JumpLink.JumpTrigger btnEvent = FTComponent.JumpLink.JumpTrigger.None;
                                // A trigger value that matches none of the known names stays None,
                                // and the entry is not added at the check below.
                                if (mouseEvent == _f466b_)
                                    btnEvent = FTComponent.JumpLink.JumpTrigger._e194_;
                                else if (mouseEvent == _f466c_)
                                    btnEvent = FTComponent.JumpLink.JumpTrigger._e195_;
                                else if (mouseEvent == _f466d_)
                                    btnEvent = FTComponent.JumpLink.JumpTrigger._e196_;
                                else if (mouseEvent == _f466e_)
                                    btnEvent = FTComponent.JumpLink.JumpTrigger._e197_;
                                else if (mouseEvent == _f466f_)
                                    btnEvent = FTComponent.JumpLink.JumpTrigger._e198_;

                                // An unmatched action value likewise stays None and drops the
                                // entry.
                                FTComponent.JumpLink.JumpAction btnFunction = FTComponent.JumpLink.JumpAction.None;
                                if (mouseBtn == _f4670_)
                                    btnFunction = FTComponent.JumpLink.JumpAction.GotoObject;
                                else if (mouseBtn == _f4671_)
                                    btnFunction = FTComponent.JumpLink.JumpAction.GotoPage;
                                else if (mouseBtn == _f4672_)
                                    btnFunction = FTComponent.JumpLink.JumpAction.ObjectProperties;
                                else if (mouseBtn == _f4673_)
                                    btnFunction = FTComponent.JumpLink.JumpAction.PageProperties;
                                else if (mouseBtn == _f4674_)
                                    btnFunction = FTComponent.JumpLink.JumpAction.DisplayToolTip;

                                // Both mappings have to succeed; the functionName test repeats the
                                // earlier null check.
                                if (btnEvent != FTComponent.JumpLink.JumpTrigger.None && btnFunction != FTComponent.JumpLink.JumpAction.None && functionName != null)
                                {
                                    // setup the new eventlistener and add it to the components eventlistener collection
                                    FTComponent.JumpLink evHandler = new FTComponent.JumpLink(btnEvent, functionName, btnFunction);
                                    // The list is created on the first valid handler, so
                                    // components without handlers keep a null list.
                                    if (component.event_handlers == null)
                                        component.event_handlers = new List<FTComponent.JumpLink>();
                                    component.event_handlers.Add(evHandler);
                                }
                            }
                        }
                    }
                    else
                    {
                        // skip over unknown elements
                        SkipElement();
                    }
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Reads the CDATA content of the element into the component's repair-data lines; text and
        /// other node types are passed over.
        /// </summary>
        void _f4823_(FTComponent component)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.CDATA)
                {
                    try
                    {
                        // Outer newlines, tabs and spaces are trimmed so the leading and trailing
                        // line breaks of the CDATA block give no empty first or last entry.
                        string value = input.Value.Trim("\n\r\t ".ToCharArray());
                        // Splitting on '\n' and '\r' as separate characters keeps empty entries,
                        // so "a\r\nb" yields "a", "", "b".
                        string[] lines = value.Split("\n\r".ToCharArray());
                        List<string> repair_data = new List<string>(lines);
                        // Each CDATA section replaces the list, so with several sections only the
                        // last one is kept.
                        component.GraphProps._f353d_ = repair_data;
                    }
                    catch
                    {
                    }
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }
    }
}
