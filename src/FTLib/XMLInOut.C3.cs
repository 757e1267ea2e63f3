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
        }
    }
}
