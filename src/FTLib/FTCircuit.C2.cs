using System.Collections.Generic;

namespace FTLib
{
    /// <summary>
    /// Circuit properties that the circuit file's reader (XMLInOut.13 Import_FT2) and writer
    /// (XMLInOut.21 writefile) keep and that no other member holds: plain values with the defaults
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
        public static void AssignOwners(_c15b_<FTComponent> components)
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
    }
}
