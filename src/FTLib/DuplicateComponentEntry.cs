/*
 * Plain record of four strings and an integer count, kept as public fields without logic.
 */
using System.Windows.Forms;
using static FTLib.FTComponent.ComponentGraphics;

namespace FTLib
{
    public class DuplicateComponentEntry
    {
        public string symbol;

        public string connector;

        public int count;

        public string label;

        public string tag;
    }
}
