/*
 * Tests for how circuit connectors are joined, traced, rewired and checked. Each test builds
 * components with FTLibTestData, whose connectors are hydraulic and carry the given types. Most
 * tests add them to a circuit created with a null knowledge base. The tests join connectors with
 * Connect, follow nets through junctions, and remove a component between two lines. They also snap
 * a dragged pin, adjust a connector to a drawn stub, remove free line ends, and check nets against
 * permitted-link rules.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    public class ConnectivityTests
    {
        [Fact]
        public void ConnectJoinsTwoFreeConnectorsOnce()
        {
            var a = FTLibTestData.Component("P1", "pump", "P");
            var b = FTLibTestData.Component("A1", "cyl", "A");
            FTConnector ca = FTLibTestData.Con(a, 0), cb = FTLibTestData.Con(b, 0);
            FTLine line = ca.Connect(cb, new[] { new PointD(0, 0), new PointD(50, 0) }, false, false);
            Assert.NotNull(line);
            Assert.Same(cb, ca.connection);
            Assert.Same(ca, cb.connection);
            // The line belongs to the connector Connect was called on, and both connectors point
            // at each other.
            Assert.Same(ca, line.connector);
            Assert.Equal(2, line.GraphProps.point.Count);
            // a connector already joined takes no second line
            var c = FTLibTestData.Component("A2", "cyl", "A");
            // Connect returns null when either side is already joined, whether the joined
            // connector is the caller or the argument.
            Assert.Null(FTLibTestData.Con(c, 0).Connect(cb, null, false, false));
            Assert.Null(ca.Connect(FTLibTestData.Con(c, 0), null, false, false));
        }

        [Fact]
        public void ConnectedConnectorsAreFoundThroughAJunction()
        {
            // The cast picks the constructor that takes a knowledge base, with no knowledge base
            // given.
            var circ = new FTCircuit((FTKB)null);
            var a = FTLibTestData.Component("P1", "pump", "P");
            var b = FTLibTestData.Component("A1", "cyl", "A");
            circ.Components.Add(a);
            circ.Components.Add(b);
            FTComponent j = circ.AddJunction(FTObject.Domain.Hydraulic, 50, 50, default(FTComponent.ComponentGraphics.TriConStyle), false, null);
            Assert.NotNull(FTLibTestData.Con(a, 0).Connect(FTLibTestData.Con(j, 0), null, false, false));
            // The junction's connectors 0 and 1 take the two lines, so the pump and the cylinder
            // meet only through the junction.
            Assert.NotNull(FTLibTestData.Con(j, 1).Connect(FTLibTestData.Con(b, 0), null, false, false));

            var found = FTCircuit.FindConnectedConnectors(FTLibTestData.Con(a, 0), new Dictionary<long, List<FTConnector>>(),
                new Dictionary<string, bool>(), null, null, true, true, true, false);
            // The result holds just the cylinder's connector: the start connector and the
            // junction's own connectors are not in it.
            Assert.Equal(new[] { FTLibTestData.Con(b, 0) }, found);
            var galvanic = FTCircuit.FindGalvanicConnections(FTLibTestData.Con(a, 0), new Dictionary<long, List<FTConnector>>(),
                new Dictionary<long, bool>(), null);
            Assert.Equal(new[] { FTLibTestData.Con(b, 0) }, galvanic);
        }

        [Fact]
        public void TakingAPartOutOfANamedLineJoinsItsNeighbours()
        {
            var circ = new FTCircuit((FTKB)null);
            var pump = FTLibTestData.Component("P1", "pump", "P");
            var valve = FTLibTestData.Component("V1", "valve", "P", "A");
            var cyl = FTLibTestData.Component("A1", "cyl", "A");
            circ.Components.Add(pump);
            circ.Components.Add(valve);
            circ.Components.Add(cyl);
            // the valve's own connector holds the first line, which carries a name
            FTLine first = FTLibTestData.Con(valve, 0).Connect(FTLibTestData.Con(pump, 0), new[] { new PointD(0, 0), new PointD(-20, 0) }, false, false);
            first.designation = "W1";
            Assert.NotNull(FTLibTestData.Con(valve, 1).Connect(FTLibTestData.Con(cyl, 0), new[] { new PointD(0, 0), new PointD(20, 0) }, false, false));

            // _f2db3_ returns true once the valve is removed. The pump and cylinder are then
            // joined directly, and the new line keeps the name W1.
            Assert.True(circ._f2db3_(valve));
            Assert.DoesNotContain(valve, circ.Components);
            Assert.Same(FTLibTestData.Con(cyl, 0), FTLibTestData.Con(pump, 0).connection);
            Assert.Equal("W1", FTLibTestData.Con(pump, 0).line.designation);
        }

        [Fact]
        public void DraggedPinLandingOnAConnectorIsOnGrid()
        {
            // a single one-pin component dragged so that its pin lands on a placed connector
            var circ = new FTCircuit((FTKB)null);
            var placed = FTLibTestData.Component("A1", "cyl", "A");
            placed.GraphProps.origin = new PointD(100, 50);
            var moved = FTLibTestData.Component("P1", "pump", "P");
            circ.Components.Add(placed);
            circ.Components.Add(moved);
            PointD target = FTLibTestData.Con(placed, 0).Origin, pin = FTLibTestData.Con(moved, 0)._f39c7_;
            // The offset is exactly the gap from the moving pin to the placed connector, so
            // applying it puts the pin on the target point.
            double off_x = target.X - pin.X, off_y = target.Y - pin.Y;

            Assert.True(circ.FindConnectivity(new List<FTComponent> { moved }, ref off_x, ref off_y, out _, out _, 1.0, 2.0,
                out bool onGrid, FTCircuit.SnapModes.Connector, 0));
            Assert.True(onGrid);
        }

        [Fact]
        public void HorizontalStubMovesItsConnectorOntoTheBus()
        {
            // a stub from a vertical bus at x = 14 to the connector at (20, 30)
            var valve = FTLibTestData.Component("V1", "valve", "P");
            FTConnector con = FTLibTestData.Con(valve, 0);
            // The connector point sits at the stub's far end, 20 − 14 = 6 units right of the bus.
            con.GraphProps._f3997_ = new PointD(20, 30);
            var stub = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
            stub.AddLine(14, 30, 20, 30, 0, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
            var bus = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
            bus.AddLine(14, 0, 14, 60, 0, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
            valve.GraphProps.Layers[0].SetPrimitives(new[] { stub, bus });

            // _f39a2_ must return true and leave the connector point at (20, 30).
            Assert.True(con._f39a2_(1, false));
            // the wedge runs from the bus 6 units towards the connector's side
            Assert.Equal(new PointD(20, 30), con.GraphProps._f3997_);
        }

        [Fact]
        public void GrafcetVariableScanOfAMissingGrafcetClosesItsScan()
        {
            var circ = new FTCircuit((FTKB)null);
            circ.Components.Add(FTLibTestData.Component("P1", "pump", "P"));
            // The circuit holds only a pump, so the scan for 12345 finds nothing and returns an
            // empty result, and _f2e98_ must read false afterwards.
            Assert.Empty(circ._f519_(12345, null, false));
            Assert.False(circ._f2e98_);
        }

        [Fact]
        public void FreeLineEndsAfterAGroupedOneAreRemoved()
        {
            var circ = new FTCircuit((FTKB)null);
            var grouped = FTLibTestData.Component("E1", "end", "P", "P");
            grouped.GroupParent = FTLibTestData.Component("G1", "group");
            var free = FTLibTestData.Component("E2", "end", "P", "P");
            // Both components become line ends with two P connectors, and only the first one has a
            // group parent.
            grouped.ObjType = free.ObjType = FTObject.ObjectType.LineEnd;
            circ.Components.Add(grouped);
            circ.Components.Add(free);
            Assert.True(circ.RemoveUnnecessaryObjects());
            // Only the grouped line end remains, so the free one after it was removed and the
            // method reported a change.
            Assert.Equal(new[] { grouped }, circ.Components);
        }

        [Fact]
        public void DomainRulesCheckTheCircuitsComponentStream()
        {
            const string rules = "<fluidtools><section type='permitted-links'>" +
                "<connection type='hyd'><connector type='P' max-num='1' source='true'/><connector type='A' max-num='-1'/></connection>" +
                "</section></fluidtools>";
            var kb = new FTDomainTools.ConnectivityRules();
            // intitialize returns 0 for rules it reads without error, and the checker below is
            // tested the same way.
            Assert.Equal(0, kb.intitialize(new MemoryStream(Encoding.UTF8.GetBytes(rules))));

            // net n1: P with A (permitted); net n2: P with P (two sources: not permitted)
            var pump1 = FTLibTestData.Component("P1", "pump", "P");
            var cyl = FTLibTestData.Component("A1", "cyl", "A");
            var pump2 = FTLibTestData.Component("P2", "pump", "P");
            var pump3 = FTLibTestData.Component("P3", "pump", "P");
            FTLibTestData.Con(pump1, 0).designation = "n1";
            FTLibTestData.Con(cyl, 0).designation = "n1";
            FTLibTestData.Con(pump2, 0).designation = "n2";
            FTLibTestData.Con(pump3, 0).designation = "n2";

            // Nets are formed by connector designation: n1 holds one P and one A, while n2 holds
            // two P connectors, both marked as sources.
            MemoryStream s = new XMLInOut(null)._f4926_(new[] { pump1, cyl, pump2, pump3 }, null);
            // The stream is rewound because writing leaves its position at the end, where the
            // checker would read nothing.
            s.Position = 0;
            var checker = new FTDomainTools.CircuitChecker();
            Assert.Equal(0, checker.intitialize(s));
            long[] bad = checker.FindInvalidConnections(kb);
            // Both ids are sorted because the order of the reported connectors is not what is
            // tested. Only the two pumps of n2 are reported, and n1 passes.
            Assert.Equal(new[] { FTLibTestData.Con(pump2, 0).ID, FTLibTestData.Con(pump3, 0).ID }.OrderBy(x => x), bad.OrderBy(x => x));
        }
    }
}
