/*
 * Checks DXF import and export through MainForm's static ExportDxf and ImportDxf, either by
 * writing a built circuit and reading it back or by reading hand-written DXF text. Each test works
 * on one temp file of its own; the constructor starts the program and Dispose removes the file.
 * Extent and Centre turn a component's drawn rectangle into the sizes and distances the assertions
 * compare. AssertOnSheetAndDrawn ends each round-trip and import test by checking every
 * component's place and colour.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using FluidTools;
using FTLib;
using Xunit;

namespace FluidTools.Tests.Start
{
    /// <summary>File > Import DXF and Export DXF through the program's joins.</summary>
    public class DxfTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own file name from a
        /// fresh Guid.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "ft-dxf-" + Guid.NewGuid().ToString("N") + ".dxf");

        /// <summary>
        /// Runs before every test, so each one finds the program started from the test assembly's
        /// folder.
        /// </summary>
        public DxfTests() => Program.Start(AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>
        /// File.Delete does not throw when the file is absent, so a test that failed before writing
        /// still disposes.
        /// </summary>
        public void Dispose() => File.Delete(file);

        /// <summary>
        /// The rectangle from _f357b_ is what every size, distance and sheet check below measures.
        /// </summary>
        private static RectangleD Extent(FTComponent c) => c.GraphProps._f357b_();

        private static PointD Centre(FTComponent c) => new PointD(Extent(c).Left + Extent(c).Width / 2, Extent(c).Top + Extent(c).Height / 2);

        /// <summary>Every part lies on the circuit's sheet and is drawn in a colour.</summary>
        private static void AssertOnSheetAndDrawn(FTCircuit circuit)
        {
            foreach (FTComponent c in circuit.Components)
            {
                RectangleD r = Extent(c);
                // The extent must lie within 0 to WidthPx and 0 to HeightPx of the circuit's
                // _f2624_; the rectangle's text becomes the failure message.
                Assert.True(r.Left >= 0 && r.Top >= 0 && r.Left + r.Width <= circuit._f2624_.WidthPx && r.Top + r.Height <= circuit._f2624_.HeightPx, r.ToString());
                // Only layer 0 is checked, and each primitive's _f3292_ alpha must differ from
                // Transparent's, so nothing is drawn invisibly.
                Assert.All(c.GraphProps.Layers[0].Primitives, p => Assert.NotEqual(Color.Transparent.A, p._f3292_.A));
            }
        }

        [Fact]
        public void ExportThenImportKeepsSizesAndDistances()
        {
            var circuit = new FTCircuit(Program.Kb);
            // Junctions at (50,50) and (150,90) sit 100 apart in x and 40 in y, which the round
            // trip must keep.
            FTComponent a = circuit.AddJunction(FTObject.Domain.Pneumatic, 50, 50, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null);
            FTComponent b = circuit.AddJunction(FTObject.Domain.Pneumatic, 150, 90, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null);
            // The points are relative to the line's start, an L of 100 across then 40 down, so its
            // extent should be 100 by 40.
            a.GetAllConnectors()[0].Connect(b.GetAllConnectors()[0], new[] { new PointD(0, 0), new PointD(100, 0), new PointD(100, 40) }, false, false);
            Assert.True(MainForm.ExportDxf(circuit, file));

            FTCircuit back = MainForm.ImportDxf(file);
            Assert.Equal(3, back.Components.Count);
            // The test takes the imported order as the two junctions first and the line last.
            FTComponent a2 = back.Components[0], b2 = back.Components[1], line = back.Components[2];
            Assert.Equal(100, Centre(b2).X - Centre(a2).X, 2);
            Assert.Equal(40, Centre(b2).Y - Centre(a2).Y, 2);
            Assert.Equal(100, Extent(line).Width, 2);
            Assert.Equal(40, Extent(line).Height, 2);
            // The line's top-left must land on the first junction's centre, where its point (0,0)
            // began.
            Assert.Equal(Centre(a2).X, Extent(line).Left, 2);
            Assert.Equal(Centre(a2).Y, Extent(line).Top, 2);
            AssertOnSheetAndDrawn(back);
        }

        [Fact]
        public void PartOfAGroupOnAnotherLayerIsExportedOnTheGroupsLayer()
        {
            // A block VALVE holding one LINE from (0,0) to (20,10), placed once by INSERT at
            // (30,150); each group code is followed by its value.
            File.WriteAllText(file, string.Join("\n",
                "0", "SECTION", "2", "BLOCKS",
                "0", "BLOCK", "8", "0", "2", "VALVE", "70", "0", "10", "0", "20", "0",
                "0", "LINE", "8", "0", "10", "0", "20", "0", "11", "20", "21", "10",
                "0", "ENDBLK", "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "INSERT", "8", "0", "2", "VALVE", "10", "30", "20", "150",
                "0", "ENDSEC", "0", "EOF", ""));
            FTCircuit circuit = MainForm.ImportDxf(file);
            FTComponent part = circuit.Components[0];
            // The group is built by hand: the part is listed in its _f388a_ and points back
            // through GroupParent.
            var group = new FTComponent(FTObject.ObjectType._e15b_) { _f38a6_ = true };
            group._f388a_ = new FTCircuit.ComponentList<FTComponent> { part };
            part.GroupParent = group;
            // Part and group get different layers, so the output shows which one the export
            // writes.
            part.GraphProps.layer = 1;
            group.GraphProps.layer = 2;
            Assert.True(MainForm.ExportDxf(circuit, file));

            // The part's line names a layer (group code 8), the group's one.
            string dxf = File.ReadAllText(file).Replace("\r\n", "\n");
            // Group codes are written right-aligned in three characters, so layer 2 follows the
            // LINE as "  8" then "2".
            Assert.Contains("  0\nLINE\n  8\n2\n", dxf);
            // A group code 8 followed by an empty value would be a layer without a name.
            Assert.DoesNotContain("\n  8\n\n", dxf);
        }

        [Fact]
        public void DrawingInMillimetresComesInAtItsSizeOnTheSheet()
        {
            File.WriteAllText(file, string.Join("\n",
                "0", "SECTION", "2", "BLOCKS",
                "0", "BLOCK", "8", "0", "2", "VALVE", "70", "0", "10", "0", "20", "0",
                "0", "LINE", "8", "0", "10", "0", "20", "0", "11", "20", "21", "10",
                "0", "ENDBLK", "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "INSERT", "8", "0", "2", "VALVE", "10", "30", "20", "150",
                "0", "INSERT", "8", "0", "2", "VALVE", "10", "130", "20", "150",
                "0", "LINE", "8", "0", "10", "20", "20", "100", "11", "180", "21", "100",
                "0", "LINE", "8", "0", "10", "100", "20", "100", "11", "100", "21", "70",
                "0", "CIRCLE", "8", "0", "10", "100", "20", "60", "40", "10",
                "0", "TEXT", "8", "0", "10", "20", "20", "45", "40", "5", "1", "Pump",
                "0", "ENDSEC", "0", "EOF", ""));

            FTCircuit circuit = MainForm.ImportDxf(file);
            // Each INSERT becomes a component, and the loose lines, circle and text come in
            // together as the third.
            Assert.Equal(3, circuit.Components.Count);
            FTComponent first = circuit.Components[0], second = circuit.Components[1], rest = circuit.Components[2];
            // Four circuit units to the millimetre; the drawing's top (y 160 mm) at the sheet's top.
            Assert.Equal(80, Extent(first).Width, 2);
            // The block's line spans 20 by 10 mm, so at 4 units each the first insert is 80 wide
            // and 40 high.
            Assert.Equal(40, Extent(first).Height, 2);
            // The inserts' x values 130 and 30 differ by 100 mm, giving 400.
            Assert.Equal(400, Centre(second).X - Centre(first).X, 2);
            Assert.Equal(0, Extent(first).Top, 2);
            // The loose entities span x 20 to 180 mm, so Left is 20 × 4 = 80 and Width is 160 × 4
            // = 640.
            Assert.Equal(80, Extent(rest).Left, 2);
            Assert.Equal(640, Extent(rest).Width, 2);
            AssertOnSheetAndDrawn(circuit);
        }
    }
}
