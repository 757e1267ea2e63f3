/*
 * Record of a PointD location plus two typed values, as public fields.
 */
using System.Windows.Forms;
using static FTLib.FTComponent.ComponentGraphics;

namespace FTLib
{
    public class DuplicatePipeEntry
    {
        public PointD location;

        public _f354f_ first;

        public _f3550_ second;
    }
}
