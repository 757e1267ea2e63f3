/*
 * Exercises FTIdentCode members that run without a knowledge base and with a null first
 * constructor argument. Three tests cover finding a sheet by symbol name across projects and
 * preparing symbol specs, moving pending label data when no global object exists, and binding a
 * label to a relay's connector.
 */
using System.Collections.Generic;
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    /// <summary>The symbol lookup and symbol sheet preparation of FTIdentCode that run without its licence check.</summary>
    public class IdentCodeTests
    {
        [Fact]
        public void SymbolSearchAndSheetPreparationPassOverPartsWithoutNames()
        {
            // A sheet without a file name (as one read from a stream) ahead of the sheet sought is passed over.
            var unnamed = new FTCircuit((FTKB)null) { file_name = null };
            var valve = new FTCircuit((FTKB)null) { file_name = "symbols/valve_4_3.circ" };
            var project = new FTProject(new FTTreeNode(null) { Circuits = new List<FTCircuit> { unnamed, valve } });
            var lookup = new FTIdentCode(null, new List<FTProject> { project }, new List<XMLInOut.DkiDbStruct>(), false);
            // The upper-case symbol name matches the sheet whose file name is
            // symbols/valve_4_3.circ, so the lookup ignores the directory, the extension and
            // letter case.
            Assert.Same(valve, lookup._f1359_("VALVE_4_3"));

            // A connector without a name does not stop the preparation: every spec is also kept under its "_N" key.
            FTComponent part = FTLibTestData.Component("V1", "valve", "A", null);
            part.DKI.sym_name = "valve_4_3";
            valve.Components.Add(part);
            var specs = new Dictionary<string, SymbolSpec> { ["VALVE_4_3"] = new SymbolSpec { con_descr_pos = new Dictionary<string, ConnectorTextPos> { ["A"] = new ConnectorTextPos() } } };
            FTIdentCode._f130c_(new FTProject(new FTTreeNode(null) { Circuits = new List<FTCircuit> { valve } }), specs);
            // The "_N" key must hold the very same SymbolSpec object, not a copy.
            Assert.Same(specs["VALVE_4_3"], specs["VALVE_4_3_N"]);
        }

        [Fact]
        public void LabelListMovesPendingDataWithoutAGlobalObject()
        {
            FTComponent valve = FTLibTestData.Component("V1", "valve", "A");
            var pending = new FTComponent(FTObject.ObjectType.Component) { DKI = new FTComponent.DkiAttributes { _f3914_ = new List<FTComponent.ComponentAttribute>() } };
            var idText = new FTComponent(FTObject.ObjectType.Text);
            var inserted = new FTCircuit.ComponentList<FTComponent> { valve, idText };
            FTComponent global = null;
            double x = 0, y = 0;
            // With global null, the call must still remove the id text from the inserted list.
            new FTIdentCode(null, new List<FTProject>(), new List<XMLInOut.DkiDbStruct>(), false)
                ._f212b_(ref x, inserted, ref global, idText, "ID", new FTCircuit.ComponentList<FTComponent> { valve }, ref y, new FTCircuit.ComponentList<FTComponent> { pending }, "en", 1);
            Assert.DoesNotContain(idText, inserted);
        }

        [Fact]
        public void BoundLabelReusesItsHiddenElectricConnector()
        {
            FTComponent relay = FTLibTestData.Component("K1", "relay", "A");
            relay._f352a_ = "K1";
            FTComponent label = FTLibTestData.Component("L1", "label");
            var e = new FTConnector(FTObject.Domain.ElectricLabel) { _f2d74_ = "E" };
            label.AddConnector(label.GraphProps.Layers[0], e);
            label._f1ca5_ = "K1.A";
            // The relay's _f352a_ "K1" and the label's _f1ca5_ "K1.A" are matched, and the call
            // must report success. The label's existing electric connector e is then reused rather
            // than a new one being made.
            Assert.True(FTIdentCode._f13a9_(new FTCircuit.ComponentList<FTComponent> { relay, label }));
            Assert.Same(e, label.FindVirtualConnector());
        }
    }
}
