using System.Collections.Generic;
using System.Xml;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Reads one symbol element (the reader stands on it) into a new ComponentGraphics: each
        /// symbol-layer child becomes a layer named by its ident, as WritePictureLayer writes it,
        /// and a text child (a text box's text item, as writefile writes it) a layer of its own;
        /// the content of either is read by _f47e8_. Import_FT2 (as Parse_Symbol_Graphics) and the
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
                    if (input.Name == _f458c_ || input.Name == _f4568_)
                    {
                        FTComponent.ComponentGraphics.GraphicsLayer layer = graphics.AddLayer(ReadString(_f45cf_, ""));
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
        private List<FTComponent.CableLinks.CableLink> XMLReadCables()
        {
            List<FTComponent.CableLinks.CableLink> cables = new List<FTComponent.CableLinks.CableLink>();
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f45aa_)
                    {
                        FTComponent.CableLinks.CableLink cable = new FTComponent.CableLinks.CableLink();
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
        private void _f480f_(FTComponent.WireGroup cable)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4652_)
                        cable._f390c_ = ReadString(_f45e0_, null);
                    else if (input.Name == _f465b_)
                    {
                        FTComponent.WireGroup.WireGroupEntry wire = new FTComponent.WireGroup.WireGroupEntry();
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
        private void _f4939_(List<FTCircuit.AttributeDisplay> attrs)
        {
            if (attrs == null)
                return;
            foreach (FTCircuit.AttributeDisplay attr in attrs)
            {
                WriteStartElem(_f45de_);
                if (attr.is_user_attrib)
                    WriteStringAttribute(_f45ee_, attr.attrib_name);
                else
                    WriteStringAttribute(_f45cf_, attr.attrib_name);
                if (attr.show)
                    XMLWriteAttribute(_f472d_, true);
                WriteTextFrameStyle(attr._f2d28_);
                if (attr.pos != DesignationPos.S)
                    XMLWriteAttribute(_f460e_, attr.pos);
                output.WriteEndElement();
            }
        }

        /// <summary>A string attribute in the writers' XMLWriteAttribute form (WriteStringAttribute).</summary>
        private bool XMLWriteAttribute(string internal_name, string value)
        {
            return WriteStringAttribute(internal_name, value);
        }

        /// <summary>A string list attribute, space-separated (the form ReadStringArray splits).</summary>
        private bool XMLWriteAttribute(string internal_name, string[] value)
        {
            return WriteStringAttribute(internal_name, string.Join(" ", value));
        }

        /// <summary>An enum attribute by its member name, the form GetEnumAttr reads back.</summary>
        private bool XMLWriteAttribute(string internal_name, System.Enum value)
        {
            return WriteStringAttribute(internal_name, value.ToString());
        }

        /// <summary>Text written as the given attribute of the current element (empty text: nothing).</summary>
        private void WritePCData(string internal_name, string text)
        {
            if (!string.IsNullOrEmpty(text))
                WriteStringAttribute(internal_name, text);
        }

        /// <summary>
        /// Name/value pairs as attribute elements (name, value), the form of the circuit's custom
        /// properties.
        /// </summary>
        private void XMLWriteProperties(Dictionary<string, string> properties)
        {
            if (properties == null)
                return;
            foreach (KeyValuePair<string, string> property in properties)
            {
                WriteStartElem(_f45de_);
                WriteStringAttribute(_f45ee_, property.Key);
                WriteStringAttribute(_f45e0_, property.Value);
                output.WriteEndElement();
            }
        }

        /// <summary>
        /// The circuit's string table as text-mapping elements (name = the string, value = its
        /// replacement), the form writefile writes a callout item's text mapping in.
        /// </summary>
        private void WriteStringTable(Dictionary<string, string> table)
        {
            if (table == null)
                return;
            foreach (KeyValuePair<string, string> entry in table)
            {
                WriteStartElem(_f4644_);
                WriteStringAttribute(_f45ee_, entry.Key);
                WriteStringAttribute(_f45e0_, entry.Value);
                output.WriteEndElement();
            }
        }

        /// <summary>
        /// Text displays of the legacy format (_f4815_ and the con1-line/con2-line elements) and the
        /// connector texts, collected while reading and handed to FTFlow.ArrangeFlow at the end of
        /// Import_FT2 (the legacy conversion).
        /// </summary>
        private List<_c26d_> connector_lines = new List<_c26d_>();
        private List<ConnectorText> line_texts = new List<ConnectorText>();

        /// <summary>
        /// Reads the traced objects of a state-diagram element (the reader stands on it), as
        /// XMLWriteComponent writes them: one _f4570_ element per object (name in value, "O" + id in
        /// _f45d2_) with one _f45db_ element per entry (ident, color, visible = active, pen width,
        /// style; the defaults are the ones the writer leaves out).
        /// </summary>
        private void _f4807_(FTCircuit.StateDiagram diagram)
        {
            FTCircuit.StateDiagram.TracedComponent traced = null;
            int depth = 0;
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    bool empty = input.IsEmptyElement;
                    if (depth == 0 && input.Name == _f4570_)
                    {
                        traced = new FTCircuit.StateDiagram.TracedComponent();
                        traced._f103f_ = ReadString(_f45e0_, null);
                        traced._f23d_ = ObjectIdFromRef(ReadString(_f45d2_, ""));
                        diagram.components.Add(traced);
                        if (!empty)
                            depth++;
                    }
                    else if (depth == 1 && input.Name == _f45db_ && traced != null)
                    {
                        FTCircuit.StateDiagram.TracedComponent.TraceEntry entry = new FTCircuit.StateDiagram.TracedComponent.TraceEntry();
                        entry._f529_ = ReadString(_f45cf_, null);
                        entry.color = ReadColorAttribute(_f4548_, entry.color);
                        entry.active = ReadBoolAttribute(_f462f_, entry.active);
                        entry.thickness = ReadDoubleAttribute(_f4547_, entry.thickness);
                        entry.style = ReadLineStyle(_f4550_, entry.style);
                        traced.entries.Add(entry);
                        if (!empty)
                            SkipElement();
                    }
                    else
                        SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                {
                    if (depth == 0)
                        break;
                    depth--;
                }
            }
        }

        /// <summary>
        /// Reads the children of a virtual-meter element (the reader stands on it), as
        /// XMLWriteComponent writes them: the measured kind (type element, its value the
        /// MeasuringStringMapping name), the interval (value in the unit given, kept in seconds),
        /// the connector references con1..con3 ("O" + component id + "." + connector ident, kept in
        /// _f393e_ for the relinking after the whole file is read and resolved here when the
        /// component is already known) and the parameter.
        /// </summary>
        private void _f480a_(FTComponent.ComponentValues meter, Dictionary<string, FTComponent> components)
        {
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f4576_)
                    {
                        string kind = ReadString(_f45e0_, null);
                        foreach (KeyValuePair<FTComponent.MeasuringMappings.MeasuringKind, string> mapping in FTComponent.MeasuringMappings.MeasuringStringMapping)
                            if (mapping.Value == kind)
                                meter._f3944_ = mapping.Key;
                    }
                    else if (input.Name == _f46f9_)
                    {
                        meter._f394b_ = ReadFTUnitTime(_f4685_, meter._f394b_);
                        FTKB.FTClass.FTUnit.UnitKind02 unit = new FTKB.FTClass.FTUnit.UnitKind02(FTConvert.GetUnitTimeStr(meter._f394b_));
                        meter._f394a_ = unit.GetUnitValue(ReadDoubleAttribute(_f45e0_, unit.GetUnitValue(meter._f394a_, FTConvert.GetUnitTimeStr(meter._f394b_))), "s");
                    }
                    else if (input.Name == _f45d4_)
                    {
                        for (int i = 0; i < meter._f393e_.Length; i++)
                        {
                            string reference = ReadString("con" + (i + 1).ToString(), null);
                            if (string.IsNullOrEmpty(reference))
                                continue;
                            meter._f393e_[i] = reference;
                            FTConnector con = Find_Connector_By_Reference(reference, components);
                            if (con != null)
                                meter._f393d_[i] = con.ID;
                        }
                    }
                    else if (meter.param != null && ReadString(_f45cf_, null) == meter.param.name)
                    {
                        meter.param.SetValue(ReadDoubleAttribute(_f45e0_, 0.0), ReadString(_f4685_, ""));
                    }
                    if (!input.IsEmptyElement)
                        SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Legacy text-display / terminators elements and the faults section: their
        /// content format is in no file of the first commit (no writer writes them), so their
        /// content is skipped (the reader stands on the element) and nothing is recorded.
        /// </summary>
        private void _f4815_(FTObject owner, double default_height, double default_spacing)
        {
            SkipElement();
        }

        private void _f4816_(FTComponent component, List<_s5c_> labels)
        {
            SkipElement();
        }

        private FaultData.Scenario Parse_Fault_Data()
        {
            FaultData.Scenario scenario = new FaultData.Scenario();
            if (!input.IsEmptyElement)
                SkipElement();
            return scenario;
        }

        /// <summary>
        /// Refreshes a circuit's symbols after a read (the update_symbols switch) through
        /// FTCircuit.UpdateSymbolDefinitions.
        /// </summary>
        private void Update_Symbols(FTCircuit circuit)
        {
            bool read_from_selected_file = false;
            FTCircuit.UpdateSymbolDefinitions(circuit.Components, circuit, ref read_from_selected_file, null);
        }

        /// <summary>
        /// The designations of an end-designation entry, one text-mapping element each (name = key,
        /// value = designation), the form WriteStringTable uses.
        /// </summary>
        private void Ser_DeDic_EndDesignation(Dictionary<string, string> designations)
        {
            WriteStringTable(designations);
        }

        /// <summary>
        /// One line-end style of a line list (XMLInOut.ClipboardAndListFiles file_input / line_list_output): its
        /// description and its pen; the defaults are the values file_input assumes for an omitted
        /// attribute.
        /// </summary>
        public class end_point_val
        {
            public string description;
            public LineStyle style = LineStyle.STY_STDLINE;
            public double thickness = SharedResources.StandardLineWidth;
            public LineEndCap start_cap = LineEndCap.CAP_NONE;
            public LineEndCap end_cap = LineEndCap.CAP_NONE;
            public System.Drawing.Color color = System.Drawing.Color.Black;
            public System.Drawing.Color filling_color = System.Drawing.Color.Transparent;

            public end_point_val(string description)
            {
                this.description = description;
            }
        }

        /// <summary>A line of plain text written as the current element's content.</summary>
        private void write_single_line_of_text(string text)
        {
            output.WriteString(text);
        }

        /// <summary>
        /// One parameter of a management item's knowledge-base entry, written as every parameter
        /// is written (_f492e_).
        /// </summary>
        private void Ser_ManageItemDic(FTKB.FTClass.FTParameter parameter)
        {
            _f492e_(parameter);
        }

        /// <summary>
        /// One entry of a connector's metadata element (XMLInOut.ListDefinitionsReader ReadConnectorMetadata, which
        /// nothing calls): its format is in no file of the first commit, so the entry is skipped.
        /// </summary>
        private void ReadMetadataEntry()
        {
            SkipElement();
        }

        /// <summary>
        /// The three free part-database fields FTCircuit.AttributeTexts shows for the column types DkiField1..3
        /// (no part-database file of the first commit carries them: empty unless set).
        /// </summary>
        public partial class DkiDbStruct
        {
            public string Field1 = null;
            public string Field2 = null;
            public string Field3 = null;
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

    public partial class XMLInOut
    {
        // Tag and value names of the readable reader (XMLInOut.CircuitReader Import_FT2) and writer (XMLInOut.CircuitWriter
        // writefile) that match no entry of stat_str. NOTE: the original strings of these constants are
        // not in the first commit; each is given its constant's name in the table's own form (lower-case
        // words joined by '-', without the XMLATT_/XMLTAG_/XMLVAL_SAVE_TYPE_/attr_/tag_/section_ kind).
        private const string XMLVAL_SAVE_TYPE_XML = "xml";
        private const string XMLVAL_SAVE_TYPE_FAULTS = "faults";
        private const string XMLVAL_SAVE_TYPE_SYMBOL_DEFINITIONS = "symbol-definitions";
        private const string XMLTAG_STANDARD = "standard";
        private const string XMLTAG_SCHEME = "scheme";
        private const string XMLTAG_PROJECT = "project";
        private const string XMLTAG_DESIGNATION_STYLE = "designation-style";
        private const string XMLTAG_COLUMNS = "columns";
        private const string XMLTAG_ROWS = "rows";
        private const string XMLTAG_SYMBOL_DEFINITION = "symbol-definition";
        private const string XMLTAG_VARIANT = "variant";
        private const string XMLATT_COPYRIGHT = "copyright";
        private const string XMLATT_SUBTYPE = "subtype";
        private const string XMLATT_NEXT_ID = "next-id";
        private const string XMLATT_SHOW_DESCRIPTION = "show-description";
        private const string XMLATT_PIN_NUMBERS = "pin-numbers";
        private const string XMLATT_DEVICE_TAGS = "device-tags";
        private const string XMLATT_DIMENSIONS = "dimensions";
        private const string XMLATT_SYMBOL_LOCATION = "symbol-location";
        private const string XMLATT_TUBE_LABELS = "tube-labels";
        private const string XMLATT_PROJECT_PATH = "project-path";
        private const string XMLATT_PROJECT_NAME = "project-name";
        private const string XMLATT_PROJECT_PAGE = "project-page";
        private const string XMLATT_LOCKED = "locked";
        private const string XMLATT_STYLE_NAME = "style-name";
        private const string XMLATT_USE_STYLE = "use-style";
        private const string XMLATT_COLUMNS = "columns";
        private const string XMLATT_ROWS = "rows";
        private const string XMLATT_SHOW_LABELS = "show-labels";
        private const string XMLATT_ANCHOR_X = "anchor-x";
        private const string XMLATT_ANCHOR_Y = "anchor-y";
        private const string XMLATT_TEXT_HEIGHT = "text-height";
        private const string XMLATT_SPACING = "spacing";
        private const string XMLATT_TEXT_OFFSET = "text-offset";
        private const string XMLATT_X = "x";
        private const string XMLATT_Y = "y";
        private const string XMLATT_KEY = "key";
        private const string XMLATT_FLOW_DIRECTION = "flow-direction";
        private const string XMLATT_CROSSING = "crossing";
        private const string attr_author = "author";
        private const string attr_company = "company";
        private const string attr_created = "created";
        private const string attr_title = "title";
        private const string attr_drawing_number = "drawing-number";
        private const string tag_project = "project";
        private const string tag_sheet = "sheet";
        private const string tag_linked_file = "linked-file";
        private const string attr_show_grid = "show-grid";
        private const string attr_snap_to_grid = "snap-to-grid";
        private const string attr_show_border = "show-border";
        private const string attr_numbering = "numbering";
        private const string attr_wire_style = "wire-style";
        private const string attr_show_junctions = "show-junctions";
        private const string tag_custom_properties = "custom-properties";
        private const string attr_horizontal = "horizontal";
        private const string attr_vertical = "vertical";
        private const string tag_horizontal = "horizontal";
        private const string tag_vertical = "vertical";
        private const string attr_data = "data";
        private const string tag_database = "database";
        private const string attr_connection = "connection";
        private const string attr_key = "key";
        private const string attr_auto_update = "auto-update";
        private const string attr_translate = "translate";
        private const string section_callouts = "callouts";
        private const string tag_callout = "callout";
        private const string tag_callout_item = "callout-item";
        private const string attr_use_defaults = "use-defaults";
        private const string attr_balloon_size = "balloon-size";
        private const string attr_text_height = "text-height";
        private const string attr_leader_length = "leader-length";
        private const string attr_column_width = "column-width";
        private const string attr_row_height = "row-height";
        private const string attr_spacing = "spacing";
        private const string attr_angle = "angle";
        private const string section_virtual_components = "virtual-components";

        // Management-file reader only (XMLInOut.ListDefinitionsReader, no writer, no table entry) and its unused connector-metadata reader:
        // NOTE: the original strings are not in the first commit; each is given its constant's name in the table's form.
        private const string ATTR_DATA_LENGTH = "data-length";
        private const string TAG_INPUT = "input";
        private const string TAG_METADATA_ENTRY = "metadata-entry";

        // Management-file section (.ListSettingsWriter Ser_ManageItem writes it, .ListDefinitionsReader ReadInstructionHeader reads it) and
        // the profile title (.WindowLayoutAndTexts): NOTE: the original strings are not in the first commit; each is given
        // the name of its readable twin in .ListDefinitionsReader (first commit: ATTR_PASSWORD, ATTR_ENABLED, TAG_LINE ...)
        // in the table's form.
        internal static string _f48be_ = "password";
        internal static string _f48bf_ = "enabled";
        internal static string _f48c0_ = "line";
        internal static string _f48c1_ = "active";
        internal static string _f48c2_ = "title";
        internal static string _f48c3_ = "reference";
        internal static string _f48c4_ = "index";
        internal static string _f48c5_ = "line-foreground-color";
        internal static string _f48c6_ = "line-background-color";
        internal static string _f48c7_ = "size";
        internal static string _f48c8_ = "start";
        internal static string _f48c9_ = "end";
        internal static string _f48e3_ = "instructions";

        // RepairMode values (.StreamsAndEncryption writer, .ReadHelpers reader): NOTE: the original strings are not in the first
        // commit; given the enum members' names (Manual, Automatic) in the table's form.
        internal static string _f47e0_ = "manual";
        internal static string _f47e1_ = "automatic";
    }
}
