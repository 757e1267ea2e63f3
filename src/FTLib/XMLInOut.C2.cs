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
        /// An enum attribute stored by its member name (case ignored); absent or unknown keeps the
        /// default.
        /// </summary>
        private T GetEnumAttr<T>(string internal_name, T default_value) where T : struct
        {
            T value;
            string text = ReadString(internal_name, null);
            if (!string.IsNullOrEmpty(text) && System.Enum.TryParse(text, true, out value))
                return value;
            return default_value;
        }

        /// <summary>
        /// The connector a "component-ident.connector-ident" reference names (the form connections
        /// and wire ends are written in), or null.
        /// </summary>
        private FTConnector Find_Connector_By_Reference(string reference, Dictionary<string, FTComponent> components)
        {
            if (string.IsNullOrEmpty(reference) || reference.IndexOf('.') < 1)
                return null;
            FTComponent comp = FindComponent(components, reference.Substring(0, reference.IndexOf('.')));
            return comp != null ? comp.FindConnectorByIdent(reference.Substring(reference.IndexOf('.') + 1)) : null;
        }
    }
}
