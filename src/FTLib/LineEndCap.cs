namespace FTLib
{
    /// <summary>
    /// Line end styles. CAP_NONE is 1 and no member uses 0, so a zero value matches no member.
    /// </summary>
    public enum LineEndCap
    {
        CAP_ARROW1 = 2,
        CAP_ARROW1R = 9,
        CAP_ARROW2 = 3,
        CAP_ARROW2R = 10,
        CAP_ARROW3 = 4,
        CAP_ARROW3R = 11,
        CAP_BLIND_PLUG0 = 5,
        CAP_BLIND_PLUG1 = 6,
        CAP_BLIND_PLUG2 = 7,
        CAP_NO_VALUE = 8,
        CAP_NONE = 1,
        CAP_ROUND = 12 // set on closed shapes (FTComponent.ShapeCreation); the file writer stores no attribute for it
    }
}
