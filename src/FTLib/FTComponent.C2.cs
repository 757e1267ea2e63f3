using System.Collections.Generic;

namespace FTLib
{
    /// <summary>
    /// Component values that the circuit file's reader (XMLInOut.13 Import_FT2) and writer
    /// (XMLInOut.21 writefile) keep and no other member holds.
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

        public partial class ComponentGraphics
        {
            public bool saved_visible = true;   // a connector label's stored visibility while the circuit's dimension display decides what shows

            public partial class FTTextBox
            {
                public string[] references = null;     // the reference texts a label shows ("designation.attribute", ...); their ids are attributeIds
                public bool is_reference = false;
                public bool is_parts_list_text = false;
            }
        }
    }
}
