using System;
using System.Collections.Generic;

namespace FTLib
{
    // Members that the readable reader XMLInOut.CircuitReader and CheckWarnings (FTCircuit.Warnings) use on a line and that no
    // piece of FTLine holds under any name (plain members of the type their uses show).
    public partial class FTLine
    {
        /// <summary>
        /// Custom properties of the line (XMLInOut.CircuitReader hands them from the pending line to the connected one).
        /// </summary>
        public Dictionary<string, string> properties = null;

        /// <summary>
        /// Link of the line to a target object (same shape as the component's link; XMLInOut.CircuitReader copies it).
        /// </summary>
        public FTComponent.LinkInfo link_info = new FTComponent.LinkInfo();

        /// <summary>
        /// The line exists only while it is being edited (XMLInOut.CircuitReader: "transient" attribute, default false).
        /// </summary>
        public bool transient = false;

        /// <summary>
        /// Only lines carrying a flowing medium (pneumatic or hydraulic) show a flow direction; XMLInOut.CircuitReader turns
        /// the flag off for the others whatever the file says.
        /// </summary>
        public bool supports_flow_direction
        {
            get { return (IsPneumatic || IsHydraulic); }
        }

        /// <summary>
        /// The bridge object the line belongs to (FTCircuit.ConnectorSearch's connection search passes such lines only when asked to
        /// search through bridges); null for an ordinary line. Nothing in the first commit sets it.
        /// </summary>
        public FTComponent bridge = null;

        public partial class LineGraphics
        {
            public bool closed = false;               // the point list is a closed polygon (CheckWarnings checks last to first)
            public bool show_flow_direction = false;  // "flow-direction" attribute
            public bool show_crossing = false;        // "crossing" attribute
        }
    }
}
