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
    /// <summary>The terminal, cable and contact tables the project update places from the templates in tpl/.</summary>
    public class ReportTableTests
    {
        public ReportTableTests()
        {
            Program.Start(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>A table object of the given text type at (20, 100).</summary>
        static FTComponent TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType type)
        {
            var table = new FTComponent(FTObject.ObjectType.Table, null, false);
            table.GraphProps.origin = new PointD(20, 100);
            table.GraphProps.extent = new SizeD(40, 20);
            table.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new[] { "" }, SharedResources.FontName, 3.5, FontStyle.Regular, 0.0, Color.Black,
                FTComponent.ComponentGraphics._f354f_.Left, FTComponent.ComponentGraphics._f3550_.Top, type);
            return table;
        }

        /// <summary>The texts the update placed in the table's frame, row by row.</summary>
        static List<string> CellTexts(FTCircuit circuit, FTComponent table) =>
            circuit.Components.Where(c => c.GroupParent != null && c.GroupParent == table._f388b_ && c.GraphProps.text_box != null)
                .OrderBy(c => c.GraphProps.origin.Y).ThenBy(c => c.GraphProps.origin.X).Select(c => c.GraphProps.text_box.lines[0]).ToList();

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
            FTComponent table = TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType.TerminalAssignmentDiagram);
            table.GraphProps.text_box.TerminalAssignmentDiagram.reference_id = strip.ID;
            table.GraphProps.text_box.TerminalAssignmentDiagram.reference_name = "X1";
            circuit.Components.Add(table);

            string file = Path.Combine(FTLibTestData.TempDir(), "terminals.circ");
            Assert.True(MainForm.SaveCircuit(circuit, file, null));
            circuit = MainForm.OpenCircuit(file, null);
            table = circuit.Components.Single(c => c.ObjType == FTObject.ObjectType.Table);
            MainForm.Reports(MainForm.ProjectOf(circuit), circuit).ToList();
            Console.WriteLine(string.Join("|", CellTexts(circuit, table)));
            Assert.Equal(new[] { "X1", "1", "2", "3" }, CellTexts(circuit, table));
        }
    }
}
