/*
 * Adjustment values, each a separate bit so they can be combined by OR; ADJ_NONE is zero.
 */
namespace FTLib
{
    public enum ADJUSTMENTTYPE
    {
        ADJ_BASELINE = 0x20,
        ADJ_BOTTOM = 8,
        ADJ_CENTER = 0x10,
        ADJ_LEFT = 1,
        ADJ_NONE = 0,
        ADJ_RIGHT = 2,
        ADJ_SHRINK_TO_FIT = 0x40,
        ADJ_SMART_LEFT = 0x80,
        ADJ_TOP = 4
    }
}
