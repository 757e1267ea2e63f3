/*
 * Exercises FTConvert: converting values between units of one kind, mapping unit strings to unit
 * values and back, and what happens when a unit string is unknown, null, mixed-case or padded.
 */
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    public class UnitConversionTests
    {
        [Fact]
        public void ValueConvertsBetweenUnitsOfOneKind()
        {
            // One foot is 30.48 cm; the last argument is the number of decimal places compared.
            Assert.Equal(30.48, FTConvert.Value2Value(1.0, FTUnitLength.Unit_ft, FTUnitLength.Unit_cm), 9);
            // The target unit can also be given as a string, here "in".
            Assert.Equal(1.0, FTConvert.Value2Value(25.4, FTUnitLength.Unit_mm, "in"), 9);
            // Only six decimals are compared because the expected psi figure is itself rounded.
            Assert.Equal(14.5037738, FTConvert.Value2Value(1.0, FTUnitPressure.Unit_bar, FTUnitPressure.Unit_psi), 6);
            Assert.Equal(1.5, FTConvert.Value2Value(90.0, FTUnitTime.Unit_s, FTUnitTime.Unit_min), 9);
            Assert.Equal(2.0, FTConvert.Value2Value(2000.0, FTUnitVolume.Unit_cm3, FTUnitVolume.Unit_l), 9);
            // 60 rpm is one turn per second, which is 2π rad/s.
            Assert.Equal(2.0 * System.Math.PI, FTConvert.Value2Value(60.0, FTUnitRot.Unit_rpm, FTUnitRot.Unit_rad_s), 9);
            // there and back again gives the value it started from
            double psi = FTConvert.Value2Value(6.3, FTUnitPressure.Unit_MPa, FTUnitPressure.Unit_psi);
            // Converting there and back must give the starting value to nine decimals.
            Assert.Equal(6.3, FTConvert.Value2Value(psi, FTUnitPressure.Unit_psi, FTUnitPressure.Unit_MPa), 9);
            double gal = FTConvert.Value2Value(10.0, FTUnitFlow.Unit_l_min, FTUnitFlow.Unit_us_gal_min);
            Assert.Equal(10.0, FTConvert.Value2Value(gal, FTUnitFlow.Unit_us_gal_min, FTUnitFlow.Unit_l_min), 9);
        }

        [Fact]
        public void UnitStringsRoundTripAndUnknownFallsBack()
        {
            // Each listed unit string must parse to a unit whose string is that same text.
            foreach (string s in FTConvert.GetUnitLengthListAll())
                Assert.Equal(s, FTConvert.GetUnitLengthStr(FTConvert.GetFTUnitLength(s)));
            foreach (string s in FTConvert.GetUnitPressureList())
                Assert.Equal(s, FTConvert.GetUnitPressureStr(FTConvert.GetFTUnitPressure(s)));
            foreach (string s in FTConvert.GetUnitVolumeList())
                Assert.Equal(s, FTConvert.GetUnitVolumeStr(FTConvert.GetFTUnitVolume(s)));
            // parsing trims and ignores case, except "M" (module) against "m" (metre)
            Assert.Equal(FTUnitPressure.Unit_MPa, FTConvert.GetFTUnitPressure(" mpa "));
            // Only "M" is case-sensitive: upper case means the module unit, lower case the metre.
            Assert.Equal(FTUnitLength.Unit_Modul, FTConvert.GetFTUnitLength("M"));
            Assert.Equal(FTUnitLength.Unit_m, FTConvert.GetFTUnitLength("m"));
            // an unknown or missing unit falls back to the kind's base unit
            Assert.Equal(FTUnitLength.Unit_mm, FTConvert.GetFTUnitLength("furlong"));
            Assert.Equal(FTUnitPressure.Unit_bar, FTConvert.GetFTUnitPressure(null));
            Assert.Equal(FTUnitTime.Unit_s, FTConvert.GetFTUnitTime("fortnight"));
            // The unknown target "furlong" falls back to mm, so 2.0 mm comes out unchanged.
            Assert.Equal(2.0, FTConvert.Value2Value(2.0, FTUnitLength.Unit_mm, "furlong"), 9);
        }

        [Fact]
        public void MicrofaradAndInchValuesKeepTheirUnit()
        {
            Assert.Equal(FTUnitCapacitance.Unit_uF, FTConvert.GetFTUnitCapacitance("\u00b5F"));
            Assert.Equal(4.7, FTConvert.Value2Value(4.7, FTUnitCapacitance.Unit_uF, "\u00b5F"), 9);
            // One inch gives 25.4 mm.
            Assert.Equal(25.4, FTConvert.inch2Length(1.0, FTUnitLength.Unit_mm), 9);
        }
    }
}
