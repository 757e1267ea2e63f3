using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FluidTools;
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    /// <summary>The terminal table, the cable list, the cable map, the wiring list and the tube list the project update places from the templates in tpl/.</summary>
    public class ReportTableTests
    {
        public ReportTableTests()
        {
            Program.Start(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>Saves and opens the circuit, runs the project update on it and gives the texts placed in its table object's frame, row by row.</summary>
        static List<string> UpdatedTableTexts(FTCircuit circuit, string name)
        {
            string file = Path.Combine(FTLibTestData.TempDir(), name);
            Assert.True(MainForm.SaveCircuit(circuit, file, null));
            circuit = MainForm.OpenCircuit(file, null);
            FTComponent table = circuit.Components.Single(c => c.ObjType == FTObject.ObjectType.Table);
            MainForm.Reports(MainForm.ProjectOf(circuit), circuit).ToList();
            return TableObjectTests.CellTexts(circuit, table);
        }

        [Fact]
        public void ProjectUpdatePlacesTheTerminalTableWithOneRowPerTerminal()
        {
            var circuit = new FTCircuit(Program.Kb);
            var strip = new FTComponent(FTObject.ObjectType.TerminalStrip) { designation = "X1" };
            strip.TerminalStrip = new FTComponent.Symbol { terminals = new[] { new FTComponent.Symbol.Terminal(), new FTComponent.Symbol.Terminal(), new FTComponent.Symbol.Terminal() } };
            circuit.Components.Add(strip);
            for (int i = 1; i <= 3; i++)
            {
                var terminal = new FTComponent(FTObject.ObjectType._e15a_);
                terminal.connlink = new FTComponent.TargetDesignation { label = "X1", designation = i.ToString() };
                terminal.GraphProps.origin = new PointD(10 * i, 10);
                terminal.GraphProps.extent = new SizeD(5, 5);
                circuit.Components.Add(terminal);
            }
            FTComponent table = TableObjectTests.TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType.TerminalAssignmentDiagram, 100);
            table.GraphProps.text_box.TerminalAssignmentDiagram.reference_id = strip.ID;
            table.GraphProps.text_box.TerminalAssignmentDiagram.reference_name = "X1";
            circuit.Components.Add(table);

            Assert.Equal(new[] { "X1", "1", "2", "3" }, UpdatedTableTexts(circuit, "terminals.circ"));
        }

        [Fact]
        public void AutoNumberedTerminalTakesTheNextName()
        {
            var circuit = new FTCircuit(Program.Kb);
            var strip = new FTComponent(FTObject.ObjectType.TerminalStrip) { designation = "X1" };
            strip.TerminalStrip = new FTComponent.Symbol { terminals = new[] { new FTComponent.Symbol.Terminal() } };
            var terminal = new FTComponent(FTObject.ObjectType._e15a_) { connlink = new FTComponent.TargetDesignation() };
            circuit.Components.Add(strip);
            circuit.Components.Add(terminal);
            string next = "7";
            circuit.SetTerminalReference("X1", terminal, null, true, ref next, -1, -1, -1, null);
            Assert.Equal("7", terminal.connlink.designation);
            Assert.Equal("8", next);
        }

        /// <summary>K1 wired to A1, A2 and A3 (connectors 14, 24, 34 to X1), the three lines crossed by a stroke of cable W1, and the cable bundle W1 of three cores.</summary>
        static FTCircuit CircuitWithCable(out FTComponent bundle)
        {
            var circuit = new FTCircuit(Program.Kb);
            var k1 = FTLibTestData.Component("K1", "relay");
            var layer = k1.GraphProps.AddLayer("connectors");
            for (int i = 1; i <= 3; i++)
            {
                k1.AddConnector(layer, new FTConnector(FTObject.Domain.Electric) { designation = i + "4" });
                var a = FTLibTestData.Component("A" + i, "lamp");
                a.AddConnector(a.GraphProps.AddLayer("connectors"), new FTConnector(FTObject.Domain.Electric) { designation = "X1" });
                circuit.Components.Add(a);
            }
            circuit.Components.Add(k1);
            for (int i = 0; i < 3; i++)
                k1.GetAllConnectors()[i].Connect(circuit.Components[i].GetAllConnectors()[0], new[] { new PointD(0, 10 * i), new PointD(100, 10 * i) }, false, false);
            // The cable: a stroke across the three lines (y 20 to 40 at x 70), named after the cable W1 it belongs to.
            var cable = new FTComponent(FTObject.ObjectType.Cable) { Cable = new FTComponent.WireGroup { _f390b_ = false, _f390c_ = "W1" } };
            cable.GraphProps.origin = new PointD(65, 10);
            cable.GraphProps.extent = new SizeD(10, 40);
            var stroke = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
            stroke.AddLine(0, -20, 0, 20, 0.5, Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
            cable.GraphProps.AddLayer("cable").SetPrimitives(new[] { stroke });
            circuit.Components.Add(cable);
            bundle = new FTComponent(FTObject.ObjectType._e160_) { designation = "W1", _e160_ = new FTComponent.CableLinks { _f2450_ = 3 } };
            circuit.Components.Add(bundle);
            return circuit;
        }

        [Fact]
        public void ProjectUpdatePlacesTheCableListWithOneRowPerWire()
        {
            var circuit = CircuitWithCable(out _);
            FTComponent table = TableObjectTests.TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType.CableList, 100);
            table.GraphProps.text_box.CableList = new FTCircuit.CableList();
            circuit.Components.Add(table);

            // One row per wire: the cable's name, cores and wires used on its first row, then each wire's two ends (K1 shown once).
            Assert.Equal(new[] { "W1", "3", "3", "K1", "A1", "A2", "A3" }, UpdatedTableTexts(circuit, "cables.circ"));
        }

        [Fact]
        public void ProjectUpdatePlacesTheCableMapWithOneRowPerWire()
        {
            var circuit = CircuitWithCable(out FTComponent bundle);
            FTComponent table = TableObjectTests.TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType.CableMap, 100);
            table.GraphProps.text_box.CableMap = new FTCircuit.CircuitAttribs { source_name = "W1", source_id = bundle.ID };
            circuit.Components.Add(table);

            // The head with the cable and its cores, then one row per wire: its number, the end at the lamp (X1, A1, page path), the end at the relay.
            Assert.Equal(new[] { "W1", "3", "1", "X1", "A1", "1.1", "14", "K1", "1.1", "2", "X1", "A2", "1.1", "24", "K1", "1.1", "3", "X1", "A3", "1.1", "34", "K1", "1.1" },
                UpdatedTableTexts(circuit, "cablemap.circ"));
        }

        [Fact]
        public void ProjectUpdatePlacesTheCableListAndTheWiringListWhenAnIdentifierHoldsAnAmpersand()
        {
            // The & goes into the table's XML escaped, so the table is placed and shows the identifier as written.
            var circuit = CircuitWithCable(out _);
            circuit.Components[0].designation = "A&1";
            FTComponent table = TableObjectTests.TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType.CableList, 100);
            table.GraphProps.text_box.CableList = new FTCircuit.CableList();
            circuit.Components.Add(table);
            Assert.Equal(new[] { "W1", "3", "3", "K1", "A&1", "A2", "A3" }, UpdatedTableTexts(circuit, "cables-amp.circ"));

            var k1 = FTLibTestData.Component("K1", "relay");
            var a1 = FTLibTestData.Component("A&1", "lamp");
            foreach (FTComponent part in new[] { k1, a1, k1, a1 })
                part.AddConnector(part.GraphProps.Layers[0], new FTConnector(FTObject.Domain.Electric));
            Assert.Equal(new[] { "1", "L1", "1.1", "K1", "1.1", "A&1", "2", "L2", "1.1", "K1", "1.1", "A&1" },
                ConnectionListTexts(k1, a1, "L", FTComponent.ComponentGraphics.FTTextBox.TextType.ConnectionList));
        }

        /// <summary>Joins connector i of the first part to connector i of the second by a line named prefix + (i + 1), shown in tube and wiring lists,
        /// adds a connection list table of the given type and gives the texts the update placed in it.</summary>
        static List<string> ConnectionListTexts(FTComponent from, FTComponent to, string prefix, FTComponent.ComponentGraphics.FTTextBox.TextType type)
        {
            var circuit = new FTCircuit(Program.Kb);
            circuit.Components.Add(from);
            circuit.Components.Add(to);
            for (int i = 0; i < 2; i++)
            {
                FTLine line = FTLibTestData.Con(from, i).Connect(FTLibTestData.Con(to, i), new[] { new PointD(0, 10 * i), new PointD(100, 10 * i) }, false, false);
                line.designation = prefix + (i + 1);
                line.display_in_tube_or_wiring_lists = true;
            }
            FTComponent table = TableObjectTests.TableObject(type, 100);
            table.GraphProps.text_box.ConnectionList = new FTCircuit.ConnectionList();
            circuit.Components.Add(table);
            return UpdatedTableTexts(circuit, prefix + ".circ");
        }

        [Fact]
        public void ProjectUpdatePlacesTheWiringListWithOneRowPerLine()
        {
            var k1 = FTLibTestData.Component("K1", "relay");
            var a1 = FTLibTestData.Component("A1", "lamp");
            foreach (FTComponent part in new[] { k1, a1, k1, a1 })
                part.AddConnector(part.GraphProps.Layers[0], new FTConnector(FTObject.Domain.Electric));

            // One row per line: its position, its designation, then page.zone and part at each of its two ends.
            Assert.Equal(new[] { "1", "L1", "1.1", "K1", "1.1", "A1", "2", "L2", "1.1", "K1", "1.1", "A1" },
                ConnectionListTexts(k1, a1, "L", FTComponent.ComponentGraphics.FTTextBox.TextType.ConnectionList));
        }

        [Fact]
        public void ProjectUpdatePlacesTheTubeListWithOneRowPerLine()
        {
            // The tube list is the connection list of the fluid (attached) kind.
            Assert.Equal(new[] { "1", "T1", "1.1", "1V1", "1.1", "1A1", "2", "T2", "1.1", "1V1", "1.1", "1A1" },
                ConnectionListTexts(FTLibTestData.Component("1V1", "valve", "2", "4"), FTLibTestData.Component("1A1", "cylinder", "A", "B"), "T",
                    FTComponent.ComponentGraphics.FTTextBox.TextType._e188_));
        }
    }
}
