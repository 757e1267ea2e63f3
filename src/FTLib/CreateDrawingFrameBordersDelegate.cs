/*
 * Callback that takes a frame definition string and returns a string.
 */
namespace FTLib
{
    public delegate string CreateDrawingFrameBordersDelegate(string frameDefinition);
}
