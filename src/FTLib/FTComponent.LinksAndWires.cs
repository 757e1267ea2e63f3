using System;
using System.Collections.Generic;

namespace FTLib
{
    // Members that FTCircuit.Warnings (CheckWarnings), .BindingList (ComputeBindingList) and .CloneAndSelection (Clone, selection)
    // read and that no piece of FTComponent holds under any name (plain members).
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        /// <summary>
        /// Link of a component to its owner object (FTCircuit.SetOwnerId sets it when a clone is
        /// rebound to its owner; CheckWarnings compares owner_id with the wire's component).
        /// </summary>
        public class ComponentLink
        {
            public bool is_linked = false;
            public long owner_id = 0;
        }

        /// <summary>
        /// Numeric link target (0 or less = no link; Clone remaps it to the clone's ID).
        /// </summary>
        public class LinkInfo
        {
            public long target_id = 0;
        }

        /// <summary>
        /// Plug data of a hydraulic/pneumatic plug (position from 1 and the plug's designation).
        /// </summary>
        public class PlugInfo
        {
            public int position = 0;
            public string designation = null;
        }

        /// <summary>
        /// Application settings of a component (confinement: the component may be confined).
        /// </summary>
        public class AppInfo
        {
            public bool confinement = false;
        }

        public long sub_project_id = 0;          // sub-project this component refers to (0 = none)
        public ComponentLink link = new ComponentLink();
        public string link_name = null;          // name pairing the two ends of a divided page connection
        public bool is_copy = false;
        public bool is_locked = false;
        public bool has_body = false;
        public bool is_collidable = true;        // takes part in the superimposed-objects check
        public bool is_part = false;             // part of a top component (GetGroupRoot)
        public PlugInfo plug = null;
        public FTCircuit.ComponentList<FTComponent> connector_list = null;
        public FTCircuit.ComponentList<FTComponent> cable_list = null;
        public FTCircuit.ComponentList<FTComponent> connected_to = null;
        public FTComponent end_component = null;
        public LinkInfo link_info = new LinkInfo();
        public long iid = 0;                     // referenced object ID (0 = none; Clone remaps it)
        public bool removes_unused_connectors = false;
        public AppInfo App = null;
        public bool confined = false;
        public bool suppressed = false;

        /// <summary>
        /// A text that belongs to a pin: its owner is a connector (as FTCircuit.Drawing/.ComponentCleanup/.SelectionAndAttributes test parent_object).
        /// </summary>
        public bool IsPinAttribute => parent_object is FTConnector;

        /// <summary>
        /// The connectors of this component that carry wire data.
        /// </summary>
        public List<FTConnector> GetWireConnectors()
        {
            List<FTConnector> result = new List<FTConnector>();
            foreach (FTConnector conn in GetAllConnectors())
            {
                if (conn.wire_info != null)
                    result.Add(conn);
            }
            return result;
        }

        /// <summary>
        /// The model keeps no group state per component, so it never reports a change.
        /// </summary>
        public bool IsGroupStateChanged(FTCircuit circ, FTProject prj)
        {
            return false;
        }

        /// <summary>
        /// The model keeps no variant state per component, so it never reports a change.
        /// </summary>
        public bool IsVariantStateChanged(FTCircuit circ, FTProject prj)
        {
            return false;
        }

        public partial class ComponentGraphics
        {
            public partial class FTTextBox
            {
                public bool is_protected = false;   // protected text (CheckWarnings looks in its display lines for unresolved links)
                public bool follows_owner = false;  // moves/selects together with its owner component
            }
        }

        public partial class WireGroup
        {
            public bool is_external = false;        // a cable outside the drawing (no cable ID needed)
        }
    }
}
