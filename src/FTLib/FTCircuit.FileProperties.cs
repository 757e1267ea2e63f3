using System.Collections.Generic;
using System.ComponentModel;

namespace FTLib
{
    /// <summary>
    /// Circuit properties that the circuit file's reader (XMLInOut.CircuitReader Import_FT2) and writer
    /// (XMLInOut.CircuitWriter writefile) keep and that no other member holds: plain values with the defaults
    /// the reader and writer assume (a value the writer leaves out when it equals the default).
    /// </summary>
    public partial class FTCircuit
    {
        public enum NumberingMode { Individual }
        public enum DimensionDisplay { Individual, All }
        public enum LabelDisplay { Individual }
        public enum SymbolLocation { None }

        // drawing properties (writer's properties section)
        public string author = null;
        public string company = null;
        public long created = 0;
        public string title = null;
        public string drawing_number = null;
        public string project_id = null;
        public string sheet_id = null;
        public string linked_file = null;
        public string database_connection = null;
        public string database_table = null;
        public string database_key = null;
        public bool database_auto_update = true;
        public bool database_read_only = false;
        public bool translate = false;
        public bool inherit_properties = true;

        // view settings
        public bool show_grid = false;
        public bool snap_to_grid = false;
        public bool show_border = true;
        public bool show_junctions = true;
        public NumberingMode numbering_mode = NumberingMode.Individual;
        public int label_mode = 0;
        public int wire_style = 0;
        public bool show_description = false;
        public bool show_pin_numbers = false;
        public bool show_device_tags = true;
        public bool show_tube_labels = true;
        public DimensionDisplay dimension_display = DimensionDisplay.Individual;
        public LabelDisplay label_display = LabelDisplay.Individual;
        public SymbolLocation symbol_location = SymbolLocation.None;

        // reader's header values
        public string standard_name = null;
        public string scheme_name = null;
        public string font_path = null;
        public string project_path = null;
        public string project_name = null;
        public string project_page = null;
        public bool project_inherit = true;
        public bool project_locked = false;
        public string style_name = null;
        public bool use_style = false;
        public string copyright = null;
        public string user_data = "";
        public string circuit_type = "";
        public string circuit_subtype = "";
        public long next_id = 0;
        public string fault_key = null;
        public string evaluation_xml = null;

        // state
        public bool read_only = false;
        public bool allow_edit = true;
        public bool is_protected = false;
        public bool has_linked_data = false;
        public bool is_clipboard_copy = false;

        // file version flags (writefile takes the highest that is set; FTProject asks each circuit for _f3252_)
        public bool needs_version10a = false;
        public bool _f3252_ = false;

        /// <summary>
        /// Points every connector of the components back at its component, which the label
        /// references (component designation + connector) read.
        /// </summary>
        public static void AssignOwners(ComponentList<FTComponent> components)
        {
            if (components == null)
                return;
            foreach (FTComponent comp in components)
                foreach (FTConnector con in comp.GetAllConnectors())
                    con.component = comp;
        }

        /// <summary>
        /// True when a component carries a module (its model's _f3849_ data), so writefile writes
        /// the modules section.
        /// </summary>
        public bool has_modules
        {
            get
            {
                if (Components != null)
                    foreach (FTComponent comp in Components)
                        if (comp._f3406_ != null && comp._f3406_._f3849_ != null)
                            return true;
                return false;
            }
        }

        /// <summary>
        /// True when a flex-list text box carries a list definition, so writefile writes the list
        /// definitions section.
        /// </summary>
        public bool has_lists
        {
            get
            {
                if (Components != null)
                    foreach (FTComponent comp in Components)
                        if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsFlexList && comp.GraphProps.text_box._f35ae_ != null
                            && comp.GraphProps.text_box._f35ae_.definition != null)
                            return true;
                return false;
            }
        }
            // members the readable reader (XMLInOut.CircuitReader) and writer (XMLInOut.CircuitWriter) use that
        // no piece of FTCircuit holds (checked: no twin under another name).

        /// <summary>
        /// A symbol definition of the circuit's symbol-definitions section: a named symbol with its
        /// label placement and its variants (scale, rotation, offset and text mapping each).
        /// </summary>
        public class SymbolDefinition
        {
            public class Variant
            {
                public string name = null;
                public double scale_x = 1.0, scale_y = 1.0, rotation = 0.0, x = 0.0, y = 0.0;
                public Dictionary<string, string> TextMapping = null;
            }

            public string name;
            public string comment = "";
            public string group = null;
            public bool visible = true;
            public double offset_x = 0.0, offset_y = 0.0;
            public double anchor_x = 0.5, anchor_y = 0.5;
            public double text_height = 3.0, spacing = 0.25, text_offset = -2.0;
            public Variant[] variants = null;

            public SymbolDefinition(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// A parts-list callout of the callouts section (a balloon with its items).
        /// </summary>
        public class PartsListCallout
        {
            public class CalloutItem
            {
                public string name = null;
                public float scale_x = 1f, scale_y = 1f, rotation = 0f, offset_x = 0f, offset_y = 0f;
                public Dictionary<string, string> TextMapping = null;
            }

            public string description = null;
            public string comment = null;
            public string style = null;
            public bool use_defaults = true;
            public double balloon_size = 0, text_height = 0, leader_length = 0, column_width = 0, row_height = 0, spacing = 0, angle = 0;
            public List<CalloutItem> items = null;
        }

        /// <summary>
        /// The cores of a cable: each refers to the component it belongs to by id.
        /// </summary>
        public class CableData
        {
            public class Core
            {
                public long component_id = 0;
            }

            public List<Core> components = null;
        }

        /// <summary>
        /// An entry of a list of end designations (terminators / terminal strips; XMLInOut.ListSettingsWriter
        /// Ser_EndDesignationList writes it): its name (an attribute name or an item name), whether
        /// it is shown, whether it is still the default, its designations and their position.
        /// </summary>
        public class EndDesignation
        {
            public string name = null;
            public bool is_attribute = false;
            public bool show = false;
            public bool is_default = true;
            public Dictionary<string, string> designations = null;
            public DesignationPos pos = DesignationPos.S;
        }

        /// <summary>
        /// The container data of a circuit that XMLInOut.KnowledgeBaseWriter (LoadGLVAsync) hands from the passed
        /// circuit to the parsed one: the API version of its components.
        /// </summary>
        public class CircuitContainer
        {
            public string _component_APIVersion = null;
        }

        public CircuitContainer _container = new CircuitContainer();
        public List<SymbolDefinition> symbol_definitions = null;
        public Dictionary<string, string> custom_properties = null;
        public Dictionary<string, string> string_table = null;
        public List<PartsListCallout> callouts = null;

        /// <summary>
        /// True when a text box carries a static table (_f35ba_ with its table, as XMLInOut.ComponentWriter writes
        /// it), so writefile writes the static table definitions section.
        /// </summary>
        public bool has_static_tables
        {
            get
            {
                if (Components != null)
                    foreach (FTComponent comp in Components)
                        if (comp.GraphProps.text_box != null && comp.GraphProps.text_box._f35ba_ && comp.GraphProps.text_box._f35ad_ != null)
                            return true;
                return false;
            }
        }

        /// <summary>
        /// Brings the component list into its normal form after loading: parents and members of
        /// nested components are set again (_f3212_, the hierarchy update).
        /// </summary>
        public static ComponentList<FTComponent> Normalize(ComponentList<FTComponent> components, BackgroundWorker worker)
        {
            if (components != null)
                _f3212_(components);
            return components;
        }

        /// <summary>
        /// Drops the junctions that no connection uses any more (no connected connector and not
        /// kept, the test FTCircuit.DeleteAndUndo applies to line ends); the others stay.
        /// </summary>
        public static ComponentList<FTComponent> MergeJunctions(ComponentList<FTComponent> components, BackgroundWorker worker)
        {
            if (components == null)
                return components;
            List<FTComponent> unused = new List<FTComponent>();
            foreach (FTComponent comp in components)
            {
                if (worker != null && worker.CancellationPending)
                    return components;
                if (comp.ObjType == FTObject.ObjectType._e159_ && comp.GetConnectedConnectors().Count < 1 && !comp._f38b5_)
                    unused.Add(comp);
            }
            foreach (FTComponent comp in unused)
                components.Remove(comp);
            return components;
        }

        /// <summary>
        /// Makes sure every connector's owner is assigned (the reader's comment at its call).
        /// </summary>
        public static void AssertConsistency(ComponentList<FTComponent> components, BackgroundWorker worker)
        {
            AssignOwners(components);
        }

        /// <summary>
        /// True when a component links to another one (a link target or a linked master).
        /// </summary>
        public static bool ContainsLinkedData(ComponentList<FTComponent> components)
        {
            if (components != null)
                foreach (FTComponent comp in components)
                    if ((comp.link_info != null && comp.link_info.target_id > 0) || comp._f388d_ != null)
                        return true;
            return false;
        }

        /// <summary>
        /// Brings the circuit's symbol definitions up to date after a read. What the update takes
        /// them from (a selected definitions file, per the reader's flag) is in no file of the first
        /// commit: the circuit keeps the definitions it was read with and none is read from a file.
        /// </summary>
        public static void UpdateSymbolDefinitions(ComponentList<FTComponent> components, FTCircuit circuit, ref bool read_from_selected_file, BackgroundWorker worker)
        {
            read_from_selected_file = false;
        }

        /// <summary>
        /// The largest number of connectors a component of the circuit has (the port count older
        /// files were limited by).
        /// </summary>
        public int GetLegacyPortCount(FTKB kb)
        {
            int count = 0;
            if (Components != null)
                foreach (FTComponent comp in Components)
                    count = System.Math.Max(count, comp.connector_count);
            return count;
        }

        /// <summary>
        /// Before writing: every connector's owner is set again, so the connections written (the
        /// "component.connector" references) name the component that holds each connector.
        /// </summary>
        public static void update_connections(ComponentList<FTComponent> components, BackgroundWorker worker)
        {
            AssignOwners(components);
        }

        /// <summary>
        /// Before writing: a component's variant list is dropped when no variant is left in it.
        /// </summary>
        public static void update_variants(ComponentList<FTComponent> components)
        {
            if (components == null)
                return;
            foreach (FTComponent comp in components)
                if (comp.GraphProps != null && comp.GraphProps.variants != null && comp.GraphProps.variants.Count == 0)
                    comp.GraphProps.variants = null;
        }
    }
}
