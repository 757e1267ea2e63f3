using System.Collections.Generic;

namespace FTLib
{
    public partial class FTComponent
    {
        public partial class ComponentGraphics
        {
            /// <summary>
            /// Takes the step-chart (grafcet) markers out of a label and records their character
            /// ranges in the six lists its two callers pass. The marker syntax is not in the first
            /// commit, so no marker is recognised: the text comes back as given and the lists stay
            /// empty, and both callers then draw it as plain text.
            /// </summary>
            internal static string parse_grafcet_text(string text, List<int> range1, List<int> range2, List<int> range3, List<int> range4, List<int> range5, List<int> range6)
            {
                return text;
            }
        }
    }
}
