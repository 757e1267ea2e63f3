namespace FTLib
{
    /// <summary>
    /// Line styles of primitives, lines and layers. The low byte (STY_BITMASK) holds the dash
    /// style; STY_FLAT_END and STY_FLAT_JOIN are flags OR-ed on top of it (XML attributes
    /// "line-end" and "line-join" = "flat"). Files store the style by name, not by value.
    /// </summary>
    public enum LineStyle
    {
        STY_NOLINE = 0,
        STY_STDLINE = 1,
        STY_DASH = 2,
        STY_DOT = 3,
        STY_DASHDOT = 4,
        STY_DIAGONAL = 5,
        STY_XOR = 6,
        STY_STD_END_CORRECTION = 7,
        STY_NO_VALUE = 8,

        // Curve styles named by FTConvert.CArStypeToLineStyle ("Line", "Point", "Cross").
        Line = 9,
        Point = 10,
        Cross = 11,

        STY_BITMASK = 0xFF,
        STY_FLAT_END = 0x100,
        STY_FLAT_JOIN = 0x200
    }
}
