/*
 * Declares checking and listing unit names and converting a double value from one unit to another.
 */
namespace ValdeVan.FluidTools.Config.Base
{
    using System;

    public interface IUnitConverter
    {
        bool IsSupportedUnit(string unit);
        string[] GetSupportedUnits();

        double Convert(double value, string sourceUnit, string targetUnit);
    }
}
