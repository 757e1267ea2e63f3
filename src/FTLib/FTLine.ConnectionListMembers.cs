using System;

namespace FTLib
{
    // Members that FTCircuit.ConnectionLists (connection lists) uses on a line and that no piece of FTLine holds under any
    // name (plain members of the type their uses show).
    public partial class FTLine
    {
        // The list row of a turned line (GraphProps._f3452_) swaps its ends, as the line's own references do
        // (FTLine.cs swaps both ends for turned lines).
        public bool flip_ends = true;

        // Nothing in the files sets it: a line whose list row is not swapped for a reversed wire.
        public bool center = false;
    }
}
