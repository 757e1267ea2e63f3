/*
 * Builds table objects, saves and reopens circuits and projects through MainForm, runs the project
 * update (MainForm.Reports) and reads back the cell texts it placed. TableObject makes a bare
 * table of a given text type, CellTexts lists the texts grouped under that table sorted by Y and
 * then X, and Ink counts dark pixels so a test can show that drawing changed. The order is always
 * the same: build, save, open, find the table again, update, then read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FluidTools;
using FTLib;
using ValdeVan.FluidTools.FlexList.Base;
using ValdeVan.FluidTools.Table.Base;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    /// <summary>Table objects and the generated tables the project update places, through the program's joins.</summary>
    public class TableObjectTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Program.Start runs before every test here
        /// and sets up Program.Kb and the data files the tests use.
        /// </summary>
        public TableObjectTests()
        {
            Program.Start(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>A table object of the given text type at (20, y), as the circuit reader makes one.</summary>
        internal static FTComponent TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType type, double y = 20)
        {
            var table = new FTComponent(FTObject.ObjectType.Table, null, false);
            table.GraphProps.origin = new PointD(20, y);
            table.GraphProps.extent = new SizeD(40, 20);
            // One empty text line with a regular font at left/top alignment; only the text type
            // passed in differs between tables.
            table.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new[] { "" }, SharedResources.FontName, 3.5, FontStyle.Regular, 0.0, Color.Black,
                FTComponent.ComponentGraphics._f354f_.Left, FTComponent.ComponentGraphics._f3550_.Top, type);
            return table;
        }

        /// <summary>The texts the update placed in the table's frame, row by row.</summary>
        internal static List<string> CellTexts(FTCircuit circuit, FTComponent table) =>
            circuit.Components.Where(c => c.GroupParent != null && c.GroupParent == table._f388b_ && c.GraphProps.text_box != null)
                .OrderBy(c => c.GraphProps.origin.Y).ThenBy(c => c.GraphProps.origin.X).Select(c => c.GraphProps.text_box.lines[0]).ToList();

        /// <summary>
        /// Counts pixels darker than half brightness in a 400 by 300 rendering, so a test can
        /// compare the circuit's drawing before and after the update.
        /// </summary>
        static int Ink(FTCircuit circuit)
        {
            Bitmap bitmap = circuit.GetBitmap(null, 400, 300, 0);
            int ink = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f) ink++;
            return ink;
        }

        [Fact]
        public void StaticTableIsKeptOnSaveAndOpenAndDrawnAsATable()
        {
            var cells = new Table2D(2, 2);
            for (int r = 0; r < 2; r++)
                for (int c = 0; c < 2; c++)
                    cells.GetMainCell(r, c).Content = "r" + r + "c" + c;
            var circuit = new FTCircuit(Program.Kb);
            FTComponent table = TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType._e189_);
            // The 2 by 2 grid holds "r0c0" to "r1c1", one text per cell.
            table.GraphProps.text_box._f35ad_ = new FTCircuit.Table { table = cells };
            circuit.Components.Add(table);

            string file = Path.Combine(FTLibTestData.TempDir(), "table.circ");
            Assert.True(MainForm.SaveCircuit(circuit, file, null));
            // The circuit is reopened from the file, so the checks below test what was written and
            // read back rather than the objects built in memory.
            circuit = MainForm.OpenCircuit(file, null);
            table = circuit.Components.Single(c => c.ObjType == FTObject.ObjectType.Table);
            Assert.True(table.GraphProps.text_box._f35ba_);
            Assert.Equal("r1c1", table.GraphProps.text_box._f35ad_.table.GetMainCell(1, 1).Content);

            // Ink is measured before the update so that any later increase comes from the table
            // the update placed.
            int before = Ink(circuit);
            MainForm.Reports(MainForm.ProjectOf(circuit), circuit).ToList();
            // Four texts in row-major order show one placed text for each cell of the grid.
            Assert.Equal(new[] { "r0c0", "r0c1", "r1c0", "r1c1" }, CellTexts(circuit, table));
            Assert.True(Ink(circuit) > before);
        }

        [Fact]
        public void ProjectUpdatePlacesThePartsListTableWithOneRowPerPart()
        {
            var page1 = new FTCircuit(Program.Kb);
            FTComponent a = page1.AddJunction(FTObject.Domain.Pneumatic, 10, 10, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null);
            FTComponent b = page1.AddJunction(FTObject.Domain.Pneumatic, 60, 10, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null);
            // Joining the two pneumatic junctions creates the line that later shows up as the
            // pneumatic-line row of the parts list.
            a.GetAllConnectors()[0].Connect(b.GetAllConnectors()[0], new[] { new PointD(0, 0), new PointD(50, 0) }, false, false);
            page1.Components.Add(FTLibTestData.Component("1V1", "valve", "P"));
            page1.Components.Add(FTLibTestData.Component("1A1", "cylinder", "A"));

            var definition = new FlexListDefinition();
            // The parts list layout comes from the shipped partslist.fdrpt definition, which must
            // load.
            Assert.True(definition.Load(MainForm.DataFile("lst", "partslist.fdrpt")));
            var page2 = new FTCircuit(Program.Kb);
            FTComponent table = TableObject(FTComponent.ComponentGraphics.FTTextBox.TextType.FlexList);
            table.GraphProps.text_box._f35ae_ = new FTCircuit.FlexList { definition = definition };
            // all_circuits lets the table on page2 list the parts and the line from page1.
            table.GraphProps.text_box._f35ae_.flexList.selection = FTCircuit.FlexListAttribs.CircuitSelection.all_circuits;
            page2.Components.Add(table);

            var project = new FTProject(new FTTreeNode(null) { text = "P", Circuits = new List<FTCircuit> { page1, page2 } }) { _f1de1_ = true };
            string file = Path.Combine(FTLibTestData.TempDir(), "parts.fdprj");
            Assert.True(MainForm.SaveProject(project, file));
            project = MainForm.OpenProject(file, null);
            // After reopening, the table's page is the last circuit of the project.
            page2 = project._f4252_.Cast<FTCircuit>().Last();
            table = page2.Components.Single(c => c.ObjType == FTObject.ObjectType.Table);
            MainForm.Reports(project, page2).ToList();

            // Three columns: position, designation, type; the heading, then the two parts and the line.
            List<string> texts = CellTexts(page2, table);
            // Twelve texts are four rows of three: texts[4] and texts[7] are the designations of
            // rows 1 and 2 (3 × row + 1), and texts[5], texts[8] and texts[11] are the types of
            // rows 1 to 3.
            Assert.Equal(12, texts.Count);
            Assert.Equal(new[] { "1V1", "1A1" }, new[] { texts[4], texts[7] });
            Assert.Equal(new[] { "main-component", "main-component", "pneumatic-line" }, new[] { texts[5], texts[8], texts[11] });
        }
    }
}
