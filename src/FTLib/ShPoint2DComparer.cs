using System;
using System.Collections.Generic;

namespace FTLib
{
    /// <summary>
    /// Orders hatching points by X, then Y, after rounding both to the given number of decimals,
    /// so points closer than the precision compare as equal (0).
    /// </summary>
    public class ShPoint2DComparer : IComparer<Vector3D>
    {
        private readonly int precision;

        public ShPoint2DComparer(int precision)
        {
            this.precision = precision;
        }

        public int Compare(Vector3D a, Vector3D b)
        {
            int result = Math.Round(a.X, precision).CompareTo(Math.Round(b.X, precision));
            if (result == 0)
                result = Math.Round(a.Y, precision).CompareTo(Math.Round(b.Y, precision));
            return result;
        }
    }
}
