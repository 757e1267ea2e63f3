/*
 * Length units numbered from zero, millimetres through feet, plus Unit_Modul.
 */
namespace FTLib
{
    public enum FTUnitLength : int
    {
        Unit_mm = 0,
        Unit_cm = 1,
        Unit_dm = 2,
        Unit_m = 3,
        Unit_in = 4,
        Unit_ft = 5,
        Unit_Modul = 6
    }
}
