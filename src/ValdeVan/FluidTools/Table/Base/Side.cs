/*
 * Four sides, numbered Left 0, Top 1, Right 2 and Bottom 3.
 */
namespace ValdeVan.FluidTools.Table.Base
{
    public enum Side
    {
        Left = 0,
        Top,
        Right,
        Bottom
    }
}
