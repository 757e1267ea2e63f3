using System.Collections.Generic;

namespace FTLib
{
    // Members the valve composition (FTComponent.ValveComposition ComposeGraphics) uses and no piece of FTComponent holds under any name
    //. Nothing reaches ComposeGraphics but FT._f3e40_ (_c222_.cs), which itself has no caller.
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        /// <summary>
        /// Compose from the alternate reference bodies (SharedResources.DefaultComponent4) instead of the standard ones
        /// (DefaultComponent3). Nothing sets it in the first commit.
        /// </summary>
        public bool useAlternateBodies = false;

        /// <summary>
        /// A junction that stands for a terminal (FTCircuit.ConnectorSearch: it ends a connection path unless it has a group name).
        /// Nothing in the first commit sets it.
        /// </summary>
        public bool is_terminal = false;

        // Which manual actuator bodies carry a detent and which spool side index each mechanical actuator body gives
        // ("dirL"/"dirR") is product data of the valve templates, keyed by the template body's layer name; it is not in
        // the first commit, so both tables are empty: no body has a detent, every index is 0.
        private static readonly HashSet<string> detentBodies = new HashSet<string>();
        private static readonly Dictionary<string, int> spoolSideIndexes = new Dictionary<string, int>();

        /// <summary>
        /// True when the selected manual actuator (a one-layer body of the reference set) has a detent; a detent on
        /// either side removes both springs.
        /// </summary>
        private static bool HasDetent(FTComponent act_man)
        {
            string body = BodyName(act_man);
            return body != null && detentBodies.Contains(body);
        }

        /// <summary>
        /// Spool side index of the selected mechanical actuator (0 when there is none or the body is not listed).
        /// </summary>
        private static int GroupSpoolSideIndex(FTComponent act_mech)
        {
            string body = BodyName(act_mech);
            int index;
            return (body != null && spoolSideIndexes.TryGetValue(body, out index)) ? index : 0;
        }

        public partial class ComponentGraphics
        {
            public partial class FTTextBox
            {
                // Set on the text boxes a table places (FTCircuit.FlexListTables); such a box is translated on its own even inside a
                // group that is otherwise skipped (FTCircuit.PartsDataAndTranslation). No other name holds it (between _f35ab_ IsRtf and _f35ad_).
                public bool _f35ac_ = false;
            }
        }

        // The layer name of a one-layer body component (how the reference set names its bodies), or null.
        private static string BodyName(FTComponent body)
        {
            if (body == null || body.GraphProps == null || body.GraphProps.Layers == null || body.GraphProps.Layers.Length == 0)
                return null;
            return body.GraphProps.Layers[0].name;
        }
    }
}
