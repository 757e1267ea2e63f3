using System.Collections.Generic;

namespace FTLib
{
    /// <summary>
    /// Component values that the circuit file's reader (XMLInOut.CircuitReader Import_FT2) and writer
    /// (XMLInOut.CircuitWriter writefile) keep and no other member holds.
    /// </summary>
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        public class SymbolInfo
        {
            public string kind = null;   // symbol kind tag, e.g. "cylinder", "directional-valve", "...-contact"
        }

        public string key = null;
        public bool is_background = false;     // read from the background section
        public bool hidden = false;
        public bool is_virtual = false;        // written in its own section, without ident maps
        public bool is_mirrored = false;
        public bool IsSymbolGroup = false;
        public long ctype_parent_id = 0;
        public List<FTComponent> labels = null;
        public FTComponent Container = null;
        public List<FTComponent> contained = null;
        public SymbolInfo symbol_info = null;

        public int connector_count
        {
            get
            {
                FTConnector[] connectors = GetAllConnectors();
                return connectors == null ? 0 : connectors.Length;
            }
        }

        /// <summary>
        /// The first connector (a junction has only one), or null.
        /// </summary>
        public FTConnector GetFirstConnector()
        {
            FTConnector[] connectors = GetAllConnectors();
            return connectors != null && connectors.Length > 0 ? connectors[0] : null;
        }

        /// <summary>
        /// Records a component whose _f388d_ refers to this one.
        /// </summary>
        public void AddLinked(FTComponent component)
        {
            if (_f388e_ == null)
                _f388e_ = new List<FTComponent>();
            _f388e_.Add(component);
        }

        // members only XMLInOut.CircuitReader/.CircuitWriter use, with no twin under another name.

        /// <summary>Bridge data: its two ends, each a "component.connector" reference and the resolved connector id.</summary>
        public class BridgeData
        {
            public class End
            {
                public string reference = null;
                public long connector_id = 0;
            }

            public End start = new End();
            public End end = new End();
        }

        /// <summary>Harness data: the cables it bundles, each by its component id.</summary>
        public class HarnessData
        {
            public class CableEntry
            {
                public long component_id = 0;
            }

            public List<CableEntry> cables = null;
            public int cable_count { get { return cables == null ? 0 : cables.Count; } }
        }

        public BridgeData Bridge = null;
        public HarnessData Harness = null;

        public bool IsFrame { get { return ObjType == ObjectType.Frame; } }
        public bool IsContainer { get { return ObjType == ObjectType.Group; } }
        public bool IsCylinder { get { return _f3897_ || _f389a_; } }     // pneumatic or hydraulic cylinder (FTComponent.DesignationAndScaling's model tests)
        public bool IsSwivelCylinder { get { return _f3406_ != null && _f3406_.MoName != null && _f3406_.MoName.Contains("Swivel"); } }
        public bool IsReferenceText { get { return GraphProps != null && GraphProps.text_box != null && GraphProps.text_box.is_reference; } }
        public bool IsComment { get { return ObjType == ObjectType.Text && !IsReferenceText; } }

        /// <summary>
        /// The comment of the user attribute with this name (what SetAttribute keeps as its third
        /// value), so setting its value again keeps it; null when there is none.
        /// </summary>
        public string GetAttributeDefinition(string name)
        {
            if (UserAttributes != null)
                foreach (ComponentAttribute attr in UserAttributes)
                    if (attr.name == name)
                        return attr.comment;
            return null;
        }

        /// <summary>The value of the user attribute with this name as a number; 0 when absent or not a number.</summary>
        public long GetLongAttribute(string name)
        {
            long value;
            if (UserAttributes != null)
                foreach (ComponentAttribute attr in UserAttributes)
                    if (attr.name == name)
                        return long.TryParse(attr.value, out value) ? value : 0;
            return 0;
        }

        public partial class ComponentGraphics
        {
            public bool saved_visible = true;   // a connector label's stored visibility while the circuit's dimension display decides what shows
            public FTCircuit.CableData Cable = null;
            public List<string> _f353d_ = null;   // note lines (written as one CDATA block by XMLInOut.ComponentWriter, read back by XMLInOut.ComponentAttributesReader)
            public bool _f3547_ = false;          // set by XMLInOut.LayersAndTreeReader on a component made of two layers whose second is the hidden marked one
            public bool _f3552_ = false;          // "page-break": a page break before this component (XMLInOut.ComponentReader)
            public List<ComponentVariants> variants = null;

            /// <summary>A symbol variant: its options show or hide layers by name.</summary>
            public class ComponentVariants
            {
                public class ComponentVariantOptions
                {
                    public string id = null;
                    public string descr = null;
                    public string show_layers = null;
                    public string hide_layers = null;
                    public bool hide_others = false;
                }

                public string id = null;
                public string descr = null;
                public string default_option = null;
                public List<ComponentVariantOptions> options = null;
            }

            /// <summary>
            /// A parts-list text takes its lines from the text box's variable lines again (the
            /// attributes it shows), when it has them.
            /// </summary>
            public void UpdatePartsListText()
            {
                if (text_box != null && text_box.variableLines != null)
                    text_box.lines = (string[])text_box.variableLines.Clone();
            }

            public partial class FTTextBox
            {
                public string[] references = null;     // the reference texts a label shows ("designation.attribute", ...); their ids are attributeIds
                public bool is_reference = false;
                public bool is_parts_list_text = false;
                public bool _f35ba_ { get { return text_type == TextType._e189_; } }   // the box shows a static table (_f35ad_); XMLInOut.ComponentWriter writes the table only then
                public bool show_evaluated = false;    // writefile writes evaluated_lines instead of lines
                public string[] evaluated_lines = null;
            }
        }
    }
}
