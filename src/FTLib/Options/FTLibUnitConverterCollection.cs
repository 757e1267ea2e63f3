using System;
using ValdeVan.FluidTools.Config.Base;

namespace FTLib.Options
{
    /// <summary>
    /// Registers one converter per physical quantity. Adding a quantity means adding its converter
    /// here.
    /// </summary>
    public class FTLibUnitConverterCollection : UnitConverterCollection
    {
        public FTLibUnitConverterCollection() : base()
        {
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
    /// All converters share one contract: an empty, null or unrecognised unit on either side
    /// returns the value unchanged instead of throwing.
    /// </summary>
    public class FTLibLengthUnitConverter : UnitConverter
    {
        /// <summary>
        /// Length units are checked after trimming and lower-casing, so " MM " and "mm" are treated
        /// alike by this check.
        /// </summary>
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsLengthUnit(unit.Trim().ToLowerInvariant());
        }
        public string[] GetSupportedUnits() => FTConvert.GetLengthUnits();
        /// <summary>
        /// Both units are validated before the lookup, so Value2Value only receives units the check
        /// accepted. For a value of 5 with an unknown unit, 5 is returned.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            // Convert passes the unit strings as given to the lookup; the trimming and case change
            // apply only inside IsUnitSupported.
            return FTConvert.Value2Value(value, FTConvert.GetFTUnitLength(sourceUnit), FTConvert.GetFTUnitLength(targetUnit));
        }
    }
    public class FTLibTemperatureUnitConverter : UnitConverter
    {
        /// <summary>
        /// Temperature units are upper-cased before the check, unlike length, which is lower-cased.
        /// </summary>
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsTemperatureUnit(unit.Trim().ToUpperInvariant());
        }
        public string[] GetSupportedUnits() => FTConvert.GetTemperatureUnits();
        /// <summary>
        /// An unsupported unit on either side returns the input value unchanged, so a failed
        /// conversion cannot be told apart from a same-unit conversion.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitTemperature(sourceUnit), FTConvert.GetFTUnitTemperature(targetUnit));
        }
    }
    public class FTLibPressureUnitConverter : UnitConverter
    {
        /// <summary>
        /// Pressure and the following quantities only trim the unit, so case must match what
        /// FTConvert expects.
        /// </summary>
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsPressureUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetPressureUnits();
        /// <summary>
        /// Same guard-then-convert pattern: unsupported units on either side yield the value
        /// unchanged.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitPressure(sourceUnit), FTConvert.GetFTUnitPressure(targetUnit));
        }
    }
    public class FTLibDensityUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsDensityUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetDensityUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitDensity(sourceUnit), FTConvert.GetFTUnitDensity(targetUnit));
        }
    }
    public class FTLibKinematicViscosityUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsKinematicViscosityUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetKinematicViscosityUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitKinematicViscosity(sourceUnit), FTConvert.GetFTUnitKinematicViscosity(targetUnit));
        }
    }
    public class FTLibSpecificHeatUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsSpecificHeatUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetSpecificHeatUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitSpecificHeat(sourceUnit), FTConvert.GetFTUnitSpecificHeat(targetUnit));
        }
    }
    public class FTLibAccelerationUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsAccelerationUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetAccelerationUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitAcceleration(sourceUnit), FTConvert.GetFTUnitAcceleration(targetUnit));
        }
    }
    public class FTLibVelocityUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsVelocityUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetVelocityUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitVelocity(sourceUnit), FTConvert.GetFTUnitVelocity(targetUnit));
        }
    }
    public class FTLibForceUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsForceUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetForceUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitForce(sourceUnit), FTConvert.GetFTUnitForce(targetUnit));
        }
    }
    public class FTLibCurrentUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsCurrentUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetCurrentUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitCurrent(sourceUnit), FTConvert.GetFTUnitCurrent(targetUnit));
        }
    }
    public class FTLibVoltageUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsVoltageUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetVoltageUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitVoltage(sourceUnit), FTConvert.GetFTUnitVoltage(targetUnit));
        }
    }
    public class FTLibMassUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsMassUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetMassUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitMass(sourceUnit), FTConvert.GetFTUnitMass(targetUnit));
        }
    }
    public class FTLibVolumeUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsVolumeUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetVolumeUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitVolume(sourceUnit), FTConvert.GetFTUnitVolume(targetUnit));
        }
    }
    public class FTLibFlowRateUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsFlowRateUnit(unit.Trim());
        }
        /// <summary>
        /// Flow rate is the only unit list requested with an argument; the list returned depends on
        /// it.
        /// </summary>
        public string[] GetSupportedUnits() => FTConvert.GetFlowRateUnits(true);
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitFlowRate(sourceUnit), FTConvert.GetFTUnitFlowRate(targetUnit));
        }
    }
    public class FTLibPercentUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsPercentUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetPercentUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitPercent(sourceUnit), FTConvert.GetFTUnitPercent(targetUnit));
        }
    }
    public class FTLibRpmUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsRpmUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetRpmUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitRpm(sourceUnit), FTConvert.GetFTUnitRpm(targetUnit));
        }
    }
    public class FTLibTimeUnitConverter : UnitConverter
    {
        public bool IsUnitSupported(string unit)
        {
            if (String.IsNullOrEmpty(unit))
                return false;
            else
                return FTConvert.IsTimeUnit(unit.Trim());
        }
        public string[] GetSupportedUnits() => FTConvert.GetTimeUnits();
        /// <summary>
        /// Same guard-then-convert pattern as the other converters.
        /// </summary>
        public double Convert(double value, string sourceUnit, string targetUnit)
        {
            if (!IsUnitSupported(sourceUnit))
                return value;

            if (!IsUnitSupported(targetUnit))
                return value;

            return FTConvert.Value2Value(value, FTConvert.GetFTUnitTime(sourceUnit), FTConvert.GetFTUnitTime(targetUnit));
        }
    }

}
