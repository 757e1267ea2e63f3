using System.Collections.Generic;
using System.Xml;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Reads one symbol element (the reader stands on it) into a new ComponentGraphics: each
        /// symbol-layer child becomes a layer named by its ident, as WritePictureLayer writes it,
        /// and its content is read by _f47e8_. Import_FT2 (as Parse_Symbol_Graphics) and the
        /// clipboard reader _f4922_ call it.
        /// </summary>
        private FTComponent.ComponentGraphics _f4800_(List<_s5b_> _f48e9_, Dictionary<string, string> _f49d1_, Dictionary<string, string> old_designation_mapping)
        {
            FTComponent.ComponentGraphics graphics = new FTComponent.ComponentGraphics();
            if (input.IsEmptyElement)
                return graphics;
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f458c_)
                    {
                        FTComponent.ComponentGraphics._c1a8_ layer = graphics.AddLayer(ReadString(_f45cf_, ""));
                        layer.description = ReadString(_f4612_, "");
                        if (!input.IsEmptyElement)
                            _f47e8_(graphics, layer, _f48e9_, _f49d1_, old_designation_mapping);
                    }
                    else
                        SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return graphics;
        }

        /// <summary>
        /// Reads the terminal elements of a terminal-strip-data element, as XMLWriteComponent
        /// writes them: name in value, the terminal's component as "O" + id in term-ref, label in
        /// description.
        /// </summary>
        private FTComponent.Symbol.Terminal[] _f4803_()
        {
            List<FTComponent.Symbol.Terminal> terminals = new List<FTComponent.Symbol.Terminal>();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f464c_)
                    {
                        FTComponent.Symbol.Terminal terminal = new FTComponent.Symbol.Terminal();
                        terminal.name = ReadString(_f45e0_, null);
                        terminal.terminal_id = ObjectIdFromRef(ReadString(_f464d_, ""));
                        terminal.label = ReadString(_f4612_, null);
                        terminals.Add(terminal);
                    }
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return terminals.ToArray();
        }

        /// <summary>
        /// Reads the cable elements of a cable-bundle-data element, as XMLWriteComponent writes
        /// them: name in value, the cable component as "O" + id in cable-ref.
        /// </summary>
        private List<FTComponent._c1bc_._c1bd_> XMLReadCables()
        {
            List<FTComponent._c1bc_._c1bd_> cables = new List<FTComponent._c1bc_._c1bd_>();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f45aa_)
                    {
                        FTComponent._c1bc_._c1bd_ cable = new FTComponent._c1bc_._c1bd_();
                        cable._fd3e_ = ReadString(_f45e0_, null);
                        cable._fd30_ = ObjectIdFromRef(ReadString(_f4654_, ""));
                        cables.Add(cable);
                    }
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return cables;
        }

        /// <summary>
        /// Reads the content of a cable-data element, as XMLWriteComponent writes it: the bundle
        /// name (cable-bundle, in value) and one wire element per wire, its line as "O" + id in
        /// wire-ref; a wire without a line keeps its place in the list.
        /// </summary>
        private void _f480f_(FTComponent._c1ba_ cable)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4652_)
                        cable._f390c_ = ReadString(_f45e0_, null);
                    else if (input.Name == _f465b_)
                    {
                        FTComponent._c1ba_._c1bb_ wire = new FTComponent._c1ba_._c1bb_();
                        long id = ObjectIdFromRef(ReadString(_f465d_, ""));
                        if (id > 0)
                            wire._f196b_ = id;
                        cable.wires.Add(wire);
                    }
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// The id of an object reference written as "O" + id; 0 when there is none.
        /// </summary>
        private static long ObjectIdFromRef(string reference)
        {
            long id;
            if (reference != null && reference.Length > 1 && long.TryParse(reference.Substring(1), out id))
                return id;
            return 0;
        }

        /// <summary>
        /// Writes the attributes shown automatically on new components, one attribute element
        /// each, as XMLReadAutoAttribDisplay reads them: a component attribute by its plc-mapping
        /// ident, a user attribute by name.
        /// </summary>
        private void _f4939_(List<FTCircuit._c15d_> attrs)
        {
            if (attrs == null)
                return;
            foreach (FTCircuit._c15d_ attr in attrs)
            {
                WriteStartElem(_f45de_);
                if (attr._f2d29_)
                    WriteStringAttribute(_f45ee_, attr._f2e_);
                else
                    WriteStringAttribute(_f45cf_, attr._f2e_);
                if (attr.show)
                    XMLWriteAttribute(_f472d_, true);
                WriteTextFrameStyle(attr._f2d28_);
                if (attr.pos != DesignationPos.S)
                    XMLWriteAttribute(_f460e_, attr.pos);
                output.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the file elements of a circuits element, as Ser_EnvelopeExport and
        /// Ser_DisplayFileList write them: each page's title in src and, when written, its circuit
        /// id in file-id (the writers give either every page an id or none).
        /// </summary>
        private void _f48da_(List<string> titles, List<long> circuit_ids)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4616_)
                    {
                        titles.Add(ReadString(_f459d_, ""));
                        string id = ReadString(_f4599_, null);
                        if (id != null)
                            circuit_ids.Add(ReadLongAttribute(_f4599_, 0L));
                    }
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Reads the attributes of a list's formatting element (properties), as the Ser_ writers
        /// of XMLInOut.18 write them; an absent attribute keeps the list's default.
        /// </summary>
        private void ReadListFormatting(ref string font_name, ref double font_size, ref System.Drawing.FontStyle font_style, ref System.Drawing.Color fore_color,
            ref double leading_above, ref double leading_below, ref System.Drawing.Color frame_color, ref System.Drawing.Color header_bg_color,
            ref bool header_on, ref int rows_per_page, ref bool header_visible, ref bool show_in_cc_fg)
        {
            font_name = ReadString(_f456a_, font_name);
            font_size = ReadDoubleAttribute(_f4555_, font_size);
            font_style = ReadFontStyleAttribute(_f4550_, font_style);
            fore_color = ReadColorAttribute(_f4548_, fore_color);
            leading_above = ReadDoubleAttribute(_f46a8_, leading_above);
            leading_below = ReadDoubleAttribute(_f46a9_, leading_below);
            frame_color = ReadColorAttribute(_f454f_, frame_color);
            header_bg_color = ReadColorAttribute(_f4558_, header_bg_color);
            header_on = ReadBoolAttribute(_f46aa_, header_on);
            rows_per_page = ReadIntegerAttribute(_f45e5_, rows_per_page);
            string areas = ReadString(_f4521_, "");
            if (areas.Contains(_f4525_))
                header_visible = true;
            if (areas.Contains(_f4528_))
                show_in_cc_fg = true;
        }

        /// <summary>
        /// Reads the pages a list covers (the circuits element), as Ser_DisplayFileList writes
        /// them: list-all for every page, else the listed pages.
        /// </summary>
        private void ReadListPages(FTCircuit.FlexListAttribs pages)
        {
            if (ReadString(_f465f_, "") == _f4660_)
                pages.selection = FTCircuit.FlexListAttribs.CircuitSelection.all_circuits;
            else if (!input.IsEmptyElement)
            {
                pages.selection = FTCircuit.FlexListAttribs.CircuitSelection.user_select;
                List<string> titles = new List<string>();
                List<long> circuit_ids = new List<long>();
                _f48da_(titles, circuit_ids);
                pages.titles = titles;
                if (circuit_ids.Count == titles.Count)
                    pages.circuit_ids = circuit_ids;
                return;
            }
            SkipElement();
        }

        /// <summary>
        /// Terminal assignment diagram settings (section terminal-assignment-diagram), as
        /// Ser_TermSelectOutput writes them. read_ids: the ids in the file are kept (not used here).
        /// </summary>
        private FTCircuit.GenericAttribs _f48cc_(bool read_ids)
        {
            FTCircuit.GenericAttribs list = new FTCircuit.GenericAttribs();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4650_)
                    {
                        list.reference_name = ReadString(_f45e0_, null);
                        list.reference_id = ReadLongAttribute(_f4590_, 0L);
                    }
                    else if (input.Name == _f4615_)
                        list.template = ReadString(_f4614_, null);
                    else if (input.Name == _f461f_)
                        ReadListFormatting(ref list.font_name, ref list.font_size, ref list.font_style, ref list.fore_color, ref list.leading_above, ref list.leading_below,
                            ref list.frame_color, ref list.header_bg_color, ref list.header_on, ref list._f11f3_, ref list.header_visible, ref list.show_in_cc_fg);
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return list;
        }

        /// <summary>
        /// Cable map settings (section cable-map), as Ser_CableSelectOutput writes them.
        /// </summary>
        private FTCircuit.CircuitAttribs _f48cd_(bool read_ids)
        {
            FTCircuit.CircuitAttribs list = new FTCircuit.CircuitAttribs();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f45aa_)
                    {
                        list.source_name = ReadString(_f45e0_, null);
                        list.source_id = ReadLongAttribute(_f4590_, 0L);
                    }
                    else if (input.Name == _f461f_)
                        ReadListFormatting(ref list.font_name, ref list.font_size, ref list.font_style, ref list.fore_color, ref list.leading_above, ref list.leading_below,
                            ref list.frame_color, ref list.header_bg_color, ref list.header_on, ref list._f11f3_, ref list.header_visible, ref list.show_in_cc_fg);
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return list;
        }

        /// <summary>
        /// Cable list settings (section cable-list), as Ser_CableListOutput writes them.
        /// </summary>
        private FTCircuit.CableList _f48ce_(bool read_ids)
        {
            FTCircuit.CableList list = new FTCircuit.CableList();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4613_)
                    {
                        ReadListPages(list._f2df5_);
                        continue;
                    }
                    if (input.Name == _f461f_)
                    {
                        double font_size = list.font_size;
                        bool header_on = true;
                        ReadListFormatting(ref list.font_name, ref font_size, ref list.font_style, ref list.fore_color, ref list.leading_above, ref list.leading_below,
                            ref list.frame_color, ref list.header_bg_color, ref header_on, ref list._f11f3_, ref list.header_visible, ref list.show_in_cc_fg);
                        list.font_size = (float)font_size;
                    }
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return list;
        }

        /// <summary>
        /// Tube or wiring list settings (sections tube-list, wiring-list), as
        /// Ser_ConnectionListOutput writes them.
        /// </summary>
        private FTCircuit.ConnectionList _f48d7_(bool read_ids)
        {
            FTCircuit.ConnectionList list = new FTCircuit.ConnectionList();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4613_)
                    {
                        ReadListPages(list._f2df6_);
                        continue;
                    }
                    if (input.Name == _f4615_)
                        list.template = ReadString(_f4614_, null);
                    else if (input.Name == _f461f_)
                    {
                        bool header_on = true;
                        ReadListFormatting(ref list.font_name, ref list.font_size, ref list.font_style, ref list.fore_color, ref list.leading_above, ref list.leading_below,
                            ref list.frame_color, ref list.header_bg_color, ref header_on, ref list._f11f3_, ref list.header_visible, ref list.show_in_cc_fg);
                    }
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return list;
        }

        /// <summary>
        /// Switching elements table settings (section switching-elements-table), as
        /// Ser_SwitchingTableOutput writes them (grid colour in grid-color).
        /// </summary>
        private FTCircuit.SwitchingElementsTable _f48db_(bool read_ids)
        {
            FTCircuit.SwitchingElementsTable list = new FTCircuit.SwitchingElementsTable();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f461f_)
                    {
                        double leading_above = 0, leading_below = 0;
                        System.Drawing.Color header_bg_color = System.Drawing.Color.LightGray;
                        bool header_on = true;
                        int rows_per_page = 0;
                        ReadListFormatting(ref list.font_name, ref list.font_size, ref list.font_style, ref list.fore_color, ref leading_above, ref leading_below,
                            ref list._f244_, ref header_bg_color, ref header_on, ref rows_per_page, ref list.header_visible, ref list.show_in_cc_fg);
                    }
                    SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return list;
        }
    }
}
