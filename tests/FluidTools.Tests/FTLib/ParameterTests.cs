/*
 * Checks two behaviours of the real-valued parameter: its hex output from GetValueString, and that
 * giving a clone a new History leaves the original's history intact.
 */
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    public class ParameterTests
    {
        [Fact]
        public void RealParameterIsShownInHex()
        {
            var p = new FTKB.FTClass.FTParameterReal("p", null, 254.6, 0.0, 1000.0);
            // 254.6 comes out as ff, so the value is rounded to 255 before formatting; code -40
            // gives lower-case digits and -41 upper-case.
            Assert.Equal("ff", p.GetValueString(-40));
            Assert.Equal("FF", p.GetValueString(-41));
        }

        [Fact]
        public void NewHistoryOnACopyKeepsTheSharedHistoryOfTheOriginal()
        {
            var p = new FTKB.FTClass.FTParameterReal("p", null, 1.0, 0.0, 10.0);
            p.History = new FTKB.FTClass.FTParameter.ValueHistory(10);
            p.History.values.Add(new FTKB.FTClass.FTParameter.ValueHistory.Sample(0.5, 1.0));
            FTKB.FTClass.FTParameter copy = p.Clone();
            // This replaces only the copy's History, so p still holds its one sample.
            copy.History = new FTKB.FTClass.FTParameter.ValueHistory(10);
            Assert.Single(p.History.values);
        }
    }
}
