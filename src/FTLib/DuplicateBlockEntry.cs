/*
 * Plain record of a type and three pin strings, all public fields.
 */
using System.Windows.Forms;

namespace FTLib
{
    public class DuplicateBlockEntry
    {
        public string type;

        public string pin1;

        public string pin2;

        public string pin3;
    }
}
