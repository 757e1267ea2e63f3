/*
 * Designation positions: Default is zero, and the eight compass directions are numbered one to
 * eight.
 */
namespace FTLib
{
    public enum DesignationPos
    {
        N = 1,
        Default = 0,
        E = 2,
        S = 3,
        W = 4,
        NE = 5,
        NW = 6,
        SE = 7,
        SW = 8
    }
}
