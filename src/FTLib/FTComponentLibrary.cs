using System;
using System.Collections.Generic;

namespace FTComponentLibrary
{
    /// <summary>
    /// A component of the component library whose parameters XMLInOut.KnowledgeBaseWriter (XMLGroupInOut.writeXML) writes as knowledge-base
    /// class elements. Only the parameter model that writer reads is here.
    /// </summary>
    public class FTCircuitComponent
    {
        // The component's own data as XMLInOut.ExportConfigAndLibrary (_f497d_) reads it from an old library: its name, its super classes and
        // its parameters (slots).
        public string name;
        public List<FTCircuitComponent> _f3c23_ = null;
        public List<FTCircuitComponentParameter> Slot = new List<FTCircuitComponentParameter>();

        /// <summary>
        /// The first value of the parameter (slot) with this name as text; null when the component has none.
        /// </summary>
        public string GetSlotString(string slot_name)
        {
            foreach (FTCircuitComponentParameter p in Slot)
                if (p.name == slot_name)
                    return p.values.Count > 0 && p.values[0] != null ? p.values[0].ToString() : null;
            return null;
        }

        public class FTCircuitComponentParameter
        {
            public enum ValueType { INT, FLOAT, BOOLEAN, STRING, SYMBOL, NONE }   // NONE: a slot whose type its class leaves open (XMLInOut.ExportConfigAndLibrary merges it)

            /// <summary>
            /// A named value attached to a parameter; written as a facet element that refers back to its parameter.
            /// </summary>
            public class Facet
            {
                public string name;
                public ValueType type;
                public List<object> values = new List<object>();
                public int int_value;
                public double float_value;
                public bool boolean_value;
            }

            public string name;
            public ValueType type;
            public List<object> values = new List<object>();
            public int int_value;
            public double float_value;
            public bool boolean_value;
            public List<Facet> facets;
            /// <summary>
            /// Keyed settings of the parameter (MoName, VALUECLASS, RESET, PICTURE_..., USER_SWITCH ...).
            /// </summary>
            public Dictionary<string, string> settings = new Dictionary<string, string>();
            public bool output;

            /// <summary>
            /// The setting stored under key; null when the parameter has none.
            /// </summary>
            public string getValue(string key)
            {
                string value;
                return settings.TryGetValue(key, out value) ? value : null;
            }

            public bool isOutput()
            {
                return output;
            }

            /// <summary>
            /// True when the setting under key is "true" or "yes" (any case).
            /// </summary>
            public bool trueOrYes(string key)
            {
                string value = getValue(key);
                return value != null && (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase));
            }
        }
    }

    /// <summary>
    /// An old component library: its components, the root XMLInOut.ExportConfigAndLibrary (_f497d_) rebuilds the class tree from.
    /// </summary>
    public class FTCircuitComponentLibrary
    {
        public List<FTCircuitComponent> _f40b6_ = new List<FTCircuitComponent>();
    }
}
