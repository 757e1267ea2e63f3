namespace FTLib
{
    // Member of FTComponent that FTIdentCode.SymbolSet sets and the first commit does not hold.
    public partial class FTComponent
    {
        /// <summary>
        /// Whether the component may be selected on its own; FTIdentCode.SymbolSet clears it on the parts of
        /// a symbol attached to a host connector. Nothing in the first commit reads it.
        /// </summary>
        public bool Selectable = true;
    }
}
