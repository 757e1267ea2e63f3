/*
 * Callback that reports a controller button's value through out val and returns a bool.
 */
namespace FTLib
{
    public delegate bool GetVal(int controllerNumber, int buttonNumber, out double val);
}
