using System;
using System.Collections.Generic;

namespace FTComponentLibrary
{
    /// <summary>
    /// A component of the component library whose parameters XMLInOut.28 (XMLGroupInOut.writeXML) writes as knowledge-base
    /// class elements. Only the parameter model that writer reads is here.
    /// </summary>
    public class FTCircuitComponent
    {
        public class FTCircuitComponentParameter
        {
            public enum ValueType { INT, FLOAT, BOOLEAN, STRING, SYMBOL }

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
}
