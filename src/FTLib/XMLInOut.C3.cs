using System.Collections.Generic;
using FTCircuitComponentParameter = FTComponentLibrary.FTCircuitComponent.FTCircuitComponentParameter;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// The data of one group of the tree XMLInOut.28 writes as nested class elements: its name ("root" for the top,
        /// which is not written itself), the icon and comment of its type, its parameters and its sub-groups.
        /// </summary>
        private partial class XMLGroupInOut
        {
            public string name;
            public string _f1cae_;   // type icon
            public string _f1f29_;   // type comment
            public List<FTCircuitComponentParameter> _f49d8_ = new List<FTCircuitComponentParameter>();
            public List<XMLGroupInOut> _f497f_ = new List<XMLGroupInOut>();

            /// <summary>
            /// The first parameter of this group with the given name; null when there is none.
            /// </summary>
            public FTCircuitComponentParameter getParameter(string parameter_name)
            {
                foreach (FTCircuitComponentParameter p in _f49d8_)
                {
                    if (p.name == parameter_name)
                        return p;
                }
                return null;
            }

            /// <summary>
            /// Number of values of the named parameter; 0 when the group has no such parameter.
            /// </summary>
            public int getCounter(string parameter_name)
            {
                FTCircuitComponentParameter p = getParameter(parameter_name);
                return p == null ? 0 : p.values.Count;
            }

            /// <summary>
            /// Integer value of the named parameter; 0 when the group has no such parameter.
            /// </summary>
            public int getIntValue(string parameter_name)
            {
                FTCircuitComponentParameter p = getParameter(parameter_name);
                return p == null ? 0 : p.int_value;
            }

            /// <summary>
            /// The value at index of the named parameter as an integer (index counted as getCounter counts); 0 when there is none.
            /// </summary>
            public int getIntValue(string parameter_name, int index)
            {
                FTCircuitComponentParameter p = getParameter(parameter_name);
                if (p == null || index < 0 || index >= p.values.Count)
                    return 0;
                return System.Convert.ToInt32(p.values[index], System.Globalization.CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Names of the parameters removeParametersThatCanBeCalculated drops. Which names they are is product data that
            /// no file of the first commit holds: the list is empty.
            /// </summary>
            private static readonly List<string> _f4980_ = new List<string>();
        }
    }
}
