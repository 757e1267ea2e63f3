/*
 * Wraps the static FTConvert routines for seventeen physical quantities as UnitConverter
 * implementations and registers one instance of each in a collection. Every converter follows the
 * same pattern: IsSupportedUnit rejects null or empty strings and otherwise asks FTConvert whether
 * the trimmed unit belongs to its quantity. Convert runs that check on both units and, only if
 * both pass, maps each string through the matching GetFTUnit lookup and hands the number to
 * FTConvert.Value2Value. An unknown unit raises no error here; the input number comes back
 * unchanged. The converters keep no state between calls.
 */
using System;
using ValdeVan.FluidTools.Config.Base;
using UnitConverter = ValdeVan.FluidTools.Config.Base.IUnitConverter;

namespace FTLib.Options
{
    /// <summary>
    /// Converter set preloaded with the FTLib converters; the base constructor runs first, then the
    /// seventeen instances are appended to the inherited m_ConverterList in the order shown.
    /// </summary>
    public class FTLibUnitConverterCollection : UnitConverterCollection
    {
        public FTLibUnitConverterCollection() : base()
        {
            // Each quantity gets its own new instance, so supporting another quantity takes a
            // class below plus one Add call here.
            m_ConverterList.Add(new FTLibLengthUnitConverter());
            m_ConverterList.Add(new FTLibTemperatureUnitConverter());
            m_ConverterList.Add(new FTLibPressureUnitConverter());
            m_ConverterList.Add(new FTLibDensityUnitConverter());
            m_ConverterList.Add(new FTLibKinematicViscosityUnitConverter());
            m_ConverterList.Add(new FTLibSpecificHeatUnitConverter());
            m_ConverterList.Add(new FTLibAccelerationUnitConverter());
            m_ConverterList.Add(new FTLibVelocityUnitConverter());
            m_ConverterList.Add(new FTLibForceUnitConverter());
            m_ConverterList.Add(new FTLibCurrentUnitConverter());
            m_ConverterList.Add(new FTLibVoltageUnitConverter());
            m_ConverterList.Add(new FTLibMassUnitConverter());
            m_ConverterList.Add(new FTLibVolumeUnitConverter());
            m_ConverterList.Add(new FTLibFlowRateUnitConverter());
            m_ConverterList.Add(new FTLibPercentUnitConverter());
            m_ConverterList.Add(new FTLibRpmUnitConverter());
            m_ConverterList.Add(new FTLibTimeUnitConverter());
        }
    }

    /// <summary>
    /// Length lower-cases the trimmed unit with invariant culture for its membership check, so " M
    /// " and "m" are judged alike there; temperature upper-cases instead, and the remaining
    /// converters trim but keep case.
    /// </summary>
    public class FTLibLengthUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            // Null and empty both return false before any FTConvert call, so Trim is never reached
            // on null; a string of spaces passes this test and reaches the lookup trimmed to
            // empty.
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitLength(unit.Trim().ToLowerInvariant());
        }
        /// <summary>
        /// Uses the ListAll variant of the length list, unlike the plain List calls that most other
        /// converters here make.
        /// </summary>
        public string[] GetSupportedUnits() => FTConvert.GetUnitLengthListAll();
        /// <summary>
        /// Worked case: Convert(12.5, null, "m") fails the source check and returns 12.5, and
        /// Convert(12.5, "m", "") fails the target check and also returns 12.5, so a caller that
        /// must know whether a conversion took place has to call IsSupportedUnit itself.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            // Source is checked before target; either failure returns the input untouched, so no
            // GetFTUnit lookup ever receives a rejected string.
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            // Convert passes the unit strings as given to the lookup; the trimming and case change
            // apply only inside IsSupportedUnit.
            return FTConvert.Value2Value(value, FTConvert.GetFTUnitLength(sourceUnit), FTConvert.GetFTUnitLength(targetUnit));
        }
    }
    /// <summary>
    /// Temperature upper-cases the trimmed unit for the membership check, so a lower-case unit is
    /// tested in its upper-case form.
    /// </summary>
    public class FTLibTemperatureUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitTemperature(unit.Trim().ToUpperInvariant());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitTemperatureList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            // GetFTUnitTemperature receives the original strings, not the trimmed upper-case form
            // that passed the check.
            return FTConvert.Value2Value(value, FTConvert.GetFTUnitTemperature(sourceUnit), FTConvert.GetFTUnitTemperature(targetUnit));
        }
    }
    /// <summary>
    /// Pressure, like every converter after it, trims the unit for the check but passes its case
    /// through unchanged.
    /// </summary>
    public class FTLibPressureUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitPressure(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitPressureList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            // Value2Value takes the number plus the two looked-up units; this call shape recurs in
            // every converter, with only the lookup family changing.
            return FTConvert.Value2Value(value, FTConvert.GetFTUnitPressure(sourceUnit), FTConvert.GetFTUnitPressure(targetUnit));
        }
    }
    /// <summary>
    /// Density follows the trim-only check of pressure.
    /// </summary>
    public class FTLibDensityUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitDensity(unit.Trim());
        }
        /// <summary>
        /// Returned list comes straight from FTConvert; nothing here filters or copies it.
        /// </summary>
        public string[] GetSupportedUnits() => FTConvert.GetUnitDensityList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitDensity(sourceUnit), FTConvert.GetFTUnitDensity(targetUnit));
        }
    }
    /// <summary>
    /// Kinematic viscosity uses the FTConvert KinematicViscosity family for check, list and lookup.
    /// </summary>
    public class FTLibKinematicViscosityUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitKinematicViscosity(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitKinematicViscosityList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitKinematicViscosity(sourceUnit), FTConvert.GetFTUnitKinematicViscosity(targetUnit));
        }
    }
    /// <summary>
    /// Specific heat uses the FTConvert SpecificHeat family for check, list and lookup.
    /// </summary>
    public class FTLibSpecificHeatUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitSpecificHeat(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitSpecificHeatList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitSpecificHeat(sourceUnit), FTConvert.GetFTUnitSpecificHeat(targetUnit));
        }
    }
    /// <summary>
    /// Acceleration is backed by the FTConvert Dynamic family: ContainsInUnitDynamic for the check,
    /// GetFTUnitDynamic for the lookup and GetUnitDynamicm_ss for the list.
    /// </summary>
    public class FTLibAccelerationUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitDynamic(unit.Trim());
        }
        /// <summary>
        /// Unlike most converters here, the supported list comes from a method without the List
        /// suffix.
        /// </summary>
        public string[] GetSupportedUnits() => FTConvert.GetUnitDynamicm_ss();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitDynamic(sourceUnit), FTConvert.GetFTUnitDynamic(targetUnit));
        }
    }
    /// <summary>
    /// Velocity maps onto the FTConvert Speed family rather than a method named for velocity.
    /// </summary>
    public class FTLibVelocityUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitSpeed(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitSpeedList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitSpeed(sourceUnit), FTConvert.GetFTUnitSpeed(targetUnit));
        }
    }
    /// <summary>
    /// Force uses the FTConvert Force family with the trim-only check.
    /// </summary>
    public class FTLibForceUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitForce(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitForceList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitForce(sourceUnit), FTConvert.GetFTUnitForce(targetUnit));
        }
    }
    /// <summary>
    /// Current uses the FTConvert Current family with the trim-only check.
    /// </summary>
    public class FTLibCurrentUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitCurrent(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitCurrentList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitCurrent(sourceUnit), FTConvert.GetFTUnitCurrent(targetUnit));
        }
    }
    /// <summary>
    /// Voltage uses the FTConvert Voltage family with the trim-only check.
    /// </summary>
    public class FTLibVoltageUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitVoltage(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitVoltageList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitVoltage(sourceUnit), FTConvert.GetFTUnitVoltage(targetUnit));
        }
    }
    /// <summary>
    /// Mass uses the FTConvert Mass family with the trim-only check.
    /// </summary>
    public class FTLibMassUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitMass(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitMassList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitMass(sourceUnit), FTConvert.GetFTUnitMass(targetUnit));
        }
    }
    /// <summary>
    /// Volume uses the FTConvert Volume family with the trim-only check.
    /// </summary>
    public class FTLibVolumeUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitVolume(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitVolumeList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitVolume(sourceUnit), FTConvert.GetFTUnitVolume(targetUnit));
        }
    }
    /// <summary>
    /// Flow rate maps onto the FTConvert Flow family.
    /// </summary>
    public class FTLibFlowRateUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitFlow(unit.Trim());
        }
        /// <summary>
        /// The flag passed to GetUnitFlowList is fixed at true here, so callers always receive that
        /// one variant of the list.
        /// </summary>
        public string[] GetSupportedUnits() => FTConvert.GetUnitFlowList(true);
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitFlow(sourceUnit), FTConvert.GetFTUnitFlow(targetUnit));
        }
    }
    /// <summary>
    /// Percent maps onto the FTConvert Efficiency family, so its supported units and factors are
    /// those FTConvert keeps for efficiency.
    /// </summary>
    public class FTLibPercentUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitEfficiency(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitEfficiencyList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitEfficiency(sourceUnit), FTConvert.GetFTUnitEfficiency(targetUnit));
        }
    }
    /// <summary>
    /// RPM maps onto the FTConvert Rot family for check, list and lookup.
    /// </summary>
    public class FTLibRpmUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitRot(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitRotList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitRot(sourceUnit), FTConvert.GetFTUnitRot(targetUnit));
        }
    }
    /// <summary>
    /// Time uses the FTConvert Time family and is the last converter the collection registers.
    /// </summary>
    public class FTLibTimeUnitConverter : UnitConverter
    {
        public bool IsSupportedUnit(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.ContainsInUnitTime(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetUnitTimeList();
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsSupportedUnit(sourceUnit))
                return value;

            if (!IsSupportedUnit(targetUnit))
                return value;

            // As in every converter, an unsupported source or target never reaches this line, so
            // GetFTUnitTime sees only strings that passed the trimmed check.
            return FTConvert.Value2Value(value, FTConvert.GetFTUnitTime(sourceUnit), FTConvert.GetFTUnitTime(targetUnit));
        }
    }

}
