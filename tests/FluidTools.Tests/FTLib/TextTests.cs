/*
 * Checks text handling across FTLib. A symbol's text is exported to PDF, read back with PdfSharp
 * and located on the page. A text object's lines must survive an XMLInOut write and Import_FT2
 * read, and a project run through _f1de9_ must fill a to-be-placed page from its reference.
 * Further cases cover line text turning, user data read from a legacy connect element, and
 * attaching a term to a connector. ShownText is the shared PDF helper: it takes the page's content
 * and ToUnicode maps from the PDF document tests and matches each Tf/Td/Tj run to rebuild the
 * shown string and check its position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FluidTools;
using FTLib;
using FTLib.ListAndTables;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    public class TextTests
    {
        [Fact]
        public void SymbolTextIsWrittenIntoThePdfInsideThePage()
        {
            var circ = new FTCircuit(null);
            FTComponent pump = FTLibTestData.Component("1P1", "pump", "P");
            // The first primitive is filled by _f3605_ from two coordinate arrays. The second
            // holds the single text line Pump unit 1P1 in Arial size 5, the only text the page
            // should show.
            var prims = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[2];
            prims[0]._f3605_(new double[] { 0, 20 }, new double[] { 0, 20 }, 1, Color.Black, Color.Transparent, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
            prims[1].AddText(new PointD(0, 0), "Arial", FontStyle.Regular, 5, FTComponent.ComponentGraphics._f354f_.Left, FTComponent.ComponentGraphics._f3550_.Center, 0, 1, 1, Color.Black, Color.Transparent, new[] { "Pump unit 1P1" }, 0);
            pump.GraphProps.AddLayer("symbol").SetPrimitives(prims);
            circ.Components.Add(pump);
            string file = Path.Combine(FTLibTestData.TempDir(), "text.pdf");
            // ExportPdf must report success before the file is opened; Import mode lets PdfSharp
            // read the pages without editing them.
            Assert.True(MainForm.ExportPdf(circ, file));
            PdfPage page = PdfReader.Open(file, PdfDocumentOpenMode.Import).Pages[0];
            // ShownText rebuilds the text glyph by glyph, so equality shows each written glyph
            // code maps back through the font's ToUnicode map.
            Assert.Equal("Pump unit 1P1", ShownText(page, out bool inside));
            Assert.True(inside);
        }

        [Fact]
        public void TextObjectKeepsItsTextOnSaveAndOpen()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "text.circ");
            var circ = new FTCircuit(kb);
            var text = new FTComponent(FTObject.ObjectType.Text);
            text.GraphProps.extent = new SizeD(60, 10);
            text.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new[] { "Pump unit", "1P1" }, "Arial", 5, FontStyle.Regular, 0, Color.Black,
                FTComponent.ComponentGraphics._f354f_.Left, FTComponent.ComponentGraphics._f3550_.Top, FTComponent.ComponentGraphics.FTTextBox.TextType.Normal);
            circ.Components.Add(text);
            // Writer and reader are separate XMLInOut objects, linked only by the file and the
            // shared knowledge base.
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));

            FTComponent read = new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file)).Components.Single();
            Assert.Equal(FTObject.ObjectType.Text, read.ObjType);
            // Both lines must come back in order as two entries, so the break between them is kept
            // and not merged.
            Assert.Equal(new[] { "Pump unit", "1P1" }, read.GraphProps.text_box.lines);
        }

        [Fact]
        public void ProjectUpdateResolvesAPageReference()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            var page = new FTCircuit(kb) { description = "Page1" };
            FTComponent pump = FTLibTestData.Component("1P1", "pump", "P");
            page.Components.Add(pump);
            // A page still to be placed that stands for the pump, known only by its reference.
            var device = new FTCircuit(kb) { _f2d02_ = "P.Pages.Page1.1P1" };
            // The page sits under the Pages node and the device circuit under the
            // FTConst._ObjectsToBePlaced node; the device's _f2d02_ joins, with dots, the node
            // texts P and Pages, the page description Page1 and the pump designation 1P1.
            var root = new FTTreeNode(null) { text = "P", TreeNodes = new List<FTTreeNode> {
                new FTTreeNode(null) { text = "Pages", Circuits = new List<FTCircuit> { page } },
                new FTTreeNode(null) { text = FTConst._ObjectsToBePlaced, Circuits = new List<FTCircuit> { device } } } };
            // _f1de9_ runs with one callback returning true for every call, one doing nothing, no
            // cancellation and a FlexListAdapterFactory. Afterwards the device must hold the
            // pump's ID in _f2d01_ and the pump's designation as its description.
            new FTProject(root)._f1de9_(kb, null, true, (p, c, ids) => true, (p, c, ids) => { }, default(System.Threading.CancellationToken), null, new FlexListAdapterFactory());
            Assert.Equal(pump.ID, device._f2d01_);
            Assert.Equal("1P1", device.description);
        }

        [Fact]
        public void LineTextTurnsAnUpwardLineOnly()
        {
            // a vertical line drawn from the upper pump down to the cylinder, and one drawn upwards
            var circ = new FTCircuit((FTKB)null);
            var pump = FTLibTestData.Component("P1", "pump", "P", "T");
            var cyl = FTLibTestData.Component("A1", "cyl", "A", "B");
            cyl.GraphProps.origin = new PointD(10, 100);
            circ.Components.Add(pump);
            circ.Components.Add(cyl);
            // The two point lists differ only in direction: y 0 to 90 for the first line, y 0 to
            // -90 for the second.
            FTLine down = FTLibTestData.Con(pump, 0).Connect(FTLibTestData.Con(cyl, 0), new[] { new PointD(0, 0), new PointD(0, 90) }, false, false);
            FTLine up = FTLibTestData.Con(cyl, 1).Connect(FTLibTestData.Con(pump, 1), new[] { new PointD(0, 0), new PointD(0, -90) }, false, false);

            // _f3425_ gets the same arguments for both lines, so only direction decides the
            // _f3452_ flag checked next.
            down._f3425_(circ, false, null, false);
            up._f3425_(circ, false, null, false);
            Assert.False(down.GraphProps._f3452_);
            Assert.True(up.GraphProps._f3452_);
        }

        [Fact]
        public void LegacyConnectorLineKeepsItsUserData()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "legacy.circ");
            // The file is built by hand: two symbols with one hydraulic connector each, two
            // components using them, and a connect element whose con1-line carries a user-data
            // attribute.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><fluidtools2 template-version=\"1.0\">"
                + "<section type=\"symbol-graphics\">" + string.Concat(new[] { "sym1", "sym2" }.Select(ident => "<symbol ident=\"" + ident + "\" width=\"20\" height=\"20\">"
                + "<symbol-layer ident=\"connectors\"><connector type=\"hydraulic\" ident=\"1\" cx=\"0\" cy=\"0\" r=\"5\" /></symbol-layer></symbol>")) + "</section><section type=\"circuit-objects\">"
                + "<component ident=\"O1\" x1=\"10\" y1=\"10\" width=\"20\" height=\"20\" symbol-ref=\"sym1\"><connector ident=\"P\" con-ref=\"connectors.1\" /></component>"
                + "<component ident=\"O2\" x1=\"100\" y1=\"10\" width=\"20\" height=\"20\" symbol-ref=\"sym2\"><connector ident=\"A\" con-ref=\"connectors.1\" /></component>"
                + "<connect con1=\"O1.P\" con2=\"O2.A\" points=\"10,10 100,10\"><con1-line><user-data><attribute name=\"Hose\" value=\"DN10\" /></user-data></con1-line></connect>"
                + "</section></fluidtools2>");

            FTCircuit circ = new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file), new Dictionary<string, FTCircuit>());
            // Single requires exactly one connector in the whole circuit to hold user attributes;
            // _f2d74_ must read P, the ident of the O1 connector that con1 names.
            FTConnector con = circ.Components.SelectMany(c => c.GetAllConnectors()).Single(c => c.UserAttributes != null);
            Assert.Equal("P", con._f2d74_);
            Assert.Equal("DN10", con.UserAttributes.Single(a => a.name == "Hose").value);
        }

        [Fact]
        public void TermIsNumberedOnceAgainstItsComponent()
        {
            FTComponent valve = FTLibTestData.Component("V1", "valve", "A");
            valve._f340c_.blueprint_object = true;
            FTComponent term = FTLibTestData.Component("X", "terminal");
            var comps = new FTCircuit.ComponentList<FTComponent> { valve, term };
            // _f39b4_ is called twice with the same term and list; the term's cm_id must read X1
            // after both, so the repeat adds no second number.
            FTLibTestData.Con(valve, 0)._f39b4_(term, comps, false);
            FTLibTestData.Con(valve, 0)._f39b4_(term, comps, false);
            Assert.Equal("X1", term._f340c_.cm_id);
        }

        [Fact]
        public void TermWithoutAFreeConnectorIsStillAttached()
        {
            FTComponent valve = FTLibTestData.Component("V1", "valve", "A");
            FTComponent term = FTLibTestData.Component("X", "terminal");
            var comps = new FTCircuit.ComponentList<FTComponent>();
            // The valve here lacks the blueprint flag and the list starts empty; _f39be_ with
            // Pos.Top must still add the term and give it the valve's GroupParent.
            FTLibTestData.Con(valve, 0)._f39be_(comps, term, FTConnector.Pos.Top);
            Assert.Contains(term, comps);
            Assert.Same(valve.GroupParent, term.GroupParent);
        }

        /// <summary>The text the page shows, glyph by glyph through its fonts' ToUnicode maps; inside tells
        /// whether each glyph's baseline and font height lie within the page.</summary>
        static string ShownText(PdfPage page, out bool inside)
        {
            // One helper maps four-hex-digit glyph codes to characters, the other gives the page's
            // content stream as text.
            Dictionary<string, char> toUnicode = FluidTools.Tests.Pdf.FTPdfDocTests.ToUnicode(page);
            string content = FluidTools.Tests.Pdf.FTPdfDocTests.Content(page);
            // Each match is one run shaped size Tf x y Td <hex> Tj: group 1 is the font size,
            // groups 2 and 3 the position, group 4 the glyph codes. Runs written in another shape
            // do not match and are not counted.
            var shown = Regex.Matches(content, @"([\d.]+) Tf\s+([-\d.]+) ([-\d.]+) Td\s+<([0-9A-F]+)> Tj").Cast<Match>().ToList();
            // The invariant culture is used because PDF numbers are written with a dot.
            Func<Match, int, double> number = (m, i) => double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
            // Example: on a page 842 high, a run at y 800 with size 5 is inside since 805 is at
            // most 842, while one at y 840 is not (845). With no runs at all, All yields true.
            inside = shown.All(m => number(m, 2) >= 0 && number(m, 2) <= page.MediaBox.Width && number(m, 3) >= 0 && number(m, 3) + number(m, 1) <= page.MediaBox.Height);
            // Each hex string is cut into four-digit codes, each looked up in the map in turn; a
            // code absent from the map throws KeyNotFoundException.
            return string.Concat(shown.Select(m => string.Concat(Enumerable.Range(0, m.Groups[4].Length / 4).Select(i => toUnicode[m.Groups[4].Value.Substring(i * 4, 4)]))));
        }
    }
}
