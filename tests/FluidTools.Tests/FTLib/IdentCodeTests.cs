using System.Collections.Generic;
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    /// <summary>The symbol lookup and symbol sheet preparation of FTIdentCode that run without its licence check.</summary>
    public class IdentCodeTests
    {
        [Fact]
        public void SymbolSearchPassesOverSheetsWithoutNames()
        {
            // A sheet without a file name (as one read from a stream) ahead of the sheet sought is passed over.
            var unnamed = new FTCircuit((FTKB)null) { file_name = null };
            var valve = new FTCircuit((FTKB)null) { file_name = "symbols/valve_4_3.circ" };
            var project = new FTProject(new FTTreeNode(null) { Circuits = new List<FTCircuit> { unnamed, valve } });
            var lookup = new FTIdentCode(null, new List<FTProject> { project }, new List<XMLInOut.DkiDbStruct>(), false);
            Assert.Same(valve, lookup._f1359_("VALVE_4_3"));
        }
    }
}
