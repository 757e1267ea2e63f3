/*
 * Holds a symbol's outline shapes plus the rotation and X/Y scale that hatching applies,
 * defaulting to 0, 1 and 1.
 */
using System.Collections.Generic;

namespace FTLib
{
    public class FTHatchingSymbol
    {
        #region Properties
        public List<FTHatchingShape> Outline { get; set; } = new List<FTHatchingShape>();
        public double Rotation { get; set; } = 0;
        public double ScaleX { get; set; } = 1.0;
        public double ScaleY { get; set; } = 1.0;
        #endregion
    }
}
