/*
 * Callback that reports a value for two controller axes through out val and returns a bool.
 */
namespace FTLib
{
    public delegate bool GetWheel(int controllerNumber, int axis1, int axis2, out double val);
}
