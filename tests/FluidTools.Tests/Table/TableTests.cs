/*
 * Tests four pieces of the table code. The Table2D model is checked for XML round trip, merging
 * and splitting through CommandManager with undo and redo, borders and style, CSV export and
 * pasted clipboard text, along with the rule that Create returns null when a command cannot apply.
 * FTTable.TableRenderer output is checked with FTValidate.SchemaValidator, and FTTable.Table
 * reading, saving and reloading are checked separately. CanvasBase rubber-band and click selection
 * are checked by driving its protected mouse handlers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using FTools;
using ValdeVan.FluidTools.Table.Base;
using Xunit;

namespace FluidTools.Tests.Table
{
    public class Table2DTests
    {
        /// <summary>
        /// Each cell holds "r&lt;row&gt;c&lt;col&gt;", so a moved or hidden cell can be spotted by
        /// its text.
        /// </summary>
        private static Table2D MakeTable()
        {
            var table = new Table2D(3, 3);
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    table.GetMainCell(r, c).Content = "r" + r + "c" + c;
            return table;
        }

        [Fact]
        public void TableSavedToXmlLoadsBackEqual()
        {
            var table = MakeTable();
            table.GetMainCell(1, 1).BackgroundColor = Color.Red;
            // The range covers row 0, columns 0 to 1, which is why ColSpan 2 is expected after the
            // reload.
            table.Merge(new Range(0, 0, 0, 1));

            // The result of CreateFromXmlString is used, not the empty table it is called on.
            var loaded = new Table2D(0, 0).CreateFromXmlString(table.WriteToString());

            Assert.Equal(3, loaded.Rows.Count);
            Assert.Equal("r2c2", loaded.GetMainCell(2, 2).Content);
            Assert.Equal(2, loaded.GetMainCell(0, 0).ColSpan);
            Assert.True(loaded.IsEqualTo(table));
        }

        [Fact]
        public void MergeUndoRedoThenSplitAll()
        {
            var table = MakeTable();
            var manager = new CommandManager();
            // A 2×2 block: after the merge (0,0) spans two rows and two columns, and (1,1) becomes
            // a sub cell.
            table.Selection.SelectRange(0, 0, 1, 1);

            manager.ExecuteCommand(MergeCommand.Create(table));
            Assert.Equal(2, table.GetMainCell(0, 0).RowSpan);
            Assert.True(table.IsSubCell(1, 1));

            // The undo must bring back the covered cell's own content, not just reset the spans.
            manager.Undo();
            Assert.Equal(1, table.GetMainCell(0, 0).RowSpan);
            Assert.Equal("r1c1", table.GetMainCell(1, 1).Content);

            manager.Redo();
            Assert.Equal(2, table.GetMainCell(0, 0).ColSpan);

            table.Selection.SelectRange(0, 0, 2, 2);
            // The selection is widened to the whole table before SplitAll, so the redone merge is
            // inside it.
            manager.ExecuteCommand(SplitAllCommand.Create(table));
            Assert.False(table.IsMergedCell(0, 0));
            Assert.False(table.IsSubCell(1, 1));
        }

        [Fact]
        public void BorderAndStyleCommandsUndo()
        {
            var table = MakeTable();
            var manager = new CommandManager();
            table.Selection.SelectRange(0, 0, 1, 1);

            // On the 2×2 selection only the outer edges get borders: (0,0) and (1,0) gain a left
            // border, while (1,1), an inner cell, does not.
            manager.ExecuteCommand(AddBorderCommand.Create(table, BorderFlags.Left | BorderFlags.Top, Color.Blue, 2f));
            Assert.True(table.GetMainCell(0, 0).Borders.HasLeftBorder);
            Assert.Equal(Color.Blue.ToArgb(), table.GetMainCell(1, 0).Borders.Left.Color.ToArgb());
            Assert.False(table.GetMainCell(1, 1).Borders.HasLeftBorder);

            manager.ExecuteCommand(BoldCommand.Create(table));
            Assert.True(table.GetMainCell(1, 1).CellStyle.FontStyle.HasFlag(FontStyle.Bold));
            manager.ExecuteCommand(ChangeBackgroundColorCommand.Create(table, Color.Yellow.ToArgb()));
            Assert.Equal(Color.Yellow.ToArgb(), table.GetMainCell(0, 1).BackgroundColor.ToArgb());

            // Each undo reverts the last command: the background first, then bold, then the
            // borders.
            manager.Undo();
            manager.Undo();
            manager.Undo();
            Assert.False(table.GetMainCell(0, 0).Borders.HasLeftBorder);
            Assert.False(table.GetMainCell(1, 1).CellStyle.FontStyle.HasFlag(FontStyle.Bold));
            Assert.NotEqual(Color.Yellow.ToArgb(), table.GetMainCell(0, 1).BackgroundColor.ToArgb());
        }

        [Fact]
        public void CsvExportWritesVisibleColumnsQuoted()
        {
            var table = MakeTable();
            // The hidden middle column is left out, every field is quoted, and fields are
            // separated by ';'.
            table.Columns[1].Visible = false;
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(table.ToCsv(new TextTableExportParams { FileName = file, Encoding = Encoding.UTF8 }));
                Assert.Equal(new[] { "\"r0c0\";\"r0c2\"", "\"r1c0\";\"r1c2\"", "\"r2c0\";\"r2c2\"" }, File.ReadAllLines(file));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void PastedTextKeepsAnEmptyFirstCell()
        {
            string nl = Environment.NewLine;
            // The leading tab gives an empty first cell, and the trailing newline does not add a
            // third row.
            var table = new Table2D(0, 0).CreateFromClipboardText("\tb" + nl + "c\td" + nl);

            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("", table.GetMainCell(0, 0).Content);
            Assert.Equal("b", table.GetMainCell(0, 1).Content);
            Assert.Equal("d", table.GetMainCell(1, 1).Content);
        }
    }

    public class TableRuleTests
    {
        [Fact]
        public void OverlappingRangesAreNotMerged()
        {
            var table = new Table2D(3, 3);
            table.Selection.SelectRange(0, 0, 1, 1);
            // With true the second range is added to the selection; the two share cell (1,1), so
            // Create returns null instead of a command.
            table.Selection.SelectRange(1, 1, 2, 2, true);
            Assert.False(table.Selection.RangesCanBeMerged);
            Assert.Null(MergeCommand.Create(table));
        }

        [Fact]
        public void CommandsOnAnEmptySelectionAreNotCreated()
        {
            var table = new Table2D(2, 2);
            Assert.True(table.Selection.IsEmpty);
            // With nothing selected every Create returns null, so callers must check the result
            // before ExecuteCommand.
            Assert.Null(MergeCommand.Create(table));
            Assert.Null(SplitAllCommand.Create(table));
            Assert.Null(BoldCommand.Create(table));
            Assert.Null(AddBorderCommand.Create(table, BorderFlags.Left, Color.Black, 1f));
        }

        [Fact]
        public void CsvEscapesQuotesAndKeepsDelimiterAndLineBreaksInOneField()
        {
            var table = new Table2D(1, 2);
            table.GetMainCell(0, 0).Content = "a \"b\";c";
            table.GetMainCell(0, 1).Content = "x" + Environment.NewLine + "y";
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(table.ToCsv(new TextTableExportParams { FileName = file, Encoding = Encoding.UTF8 }));
                // Inner quotes are doubled, the ';' stays inside the quoted field, and the line
                // break becomes a space, so the row stays one line.
                Assert.Equal("\"a \"\"b\"\";c\";\"x y\"", File.ReadAllLines(file).Single());
            }
            finally { File.Delete(file); }
        }
    }

    public class FTTableRenderTests
    {
        /// <summary>
        /// Two equal relative columns; the second row's colspan-2 cell is followed by the empty
        /// cell it covers.
        /// </summary>
        private const string TableXml =
            "<fluidtools><section type='styles'><style name='s' font='Arial' height='10' grid-color='#FF000000'/></section>" +
            "<section type='tables'><table width='200' style='s'>" +
            "<borders><top/><left/><bottom/><right/><inside-vertical/><inside-horizontal/></borders>" +
            "<columns><column width='r1'/><column width='r1'/></columns><rows>" +
            "<row height='20'><cell><text halign='center'>A</text></cell><cell><text>B</text></cell></row>" +
            "<row height='20'><cell colspan='2'><text>C &amp; D</text></cell><cell/></row>" +
            "</rows></table></section></fluidtools>";

        [Fact]
        public void RendersTableToCircuitXmlThatValidates()
        {
            var input = new MemoryStream(Encoding.UTF8.GetBytes(TableXml));
            MemoryStream circ = new FTTable.TableRenderer().Render(input, false);
            Assert.NotNull(circ);

            var doc = new XmlDocument();
            doc.Load(new MemoryStream(circ.ToArray()));
            var boxes = doc.SelectNodes("//text-box");
            // Three text boxes are expected: A, B and the merged "C & D"; the covered cell adds
            // none.
            Assert.Equal(3, boxes.Count);
            Assert.Equal("200", doc.SelectSingleNode("//macro/@width").Value);
            // The borders are expected to come out as line elements in symbol sym0.
            Assert.NotEmpty(doc.SelectNodes("//symbol[@ident='sym0']/symbol-layer/line").Cast<XmlNode>());
            // No colour set anywhere: texts are black (the default, not written), not transparent.
            Assert.Null(doc.SelectSingleNode("//text/@color"));

            // The validator works from the temp folder, and an empty array means the document is
            // valid.
            string[] errors = new FTValidate.SchemaValidator(Path.GetTempPath()).Validate(circ);
            Assert.Empty(errors);
        }

        [Fact]
        public void LinkFromAboveOverAHiddenRowIsDrawn()
        {
            // The cable continues from above (terminal 0) and passes the hidden row 2.
            const string xml =
                "<fluidtools><section type='styles'><style name='s' font='Arial' height='10'/></section>" +
                "<section type='tables'><table width='100' style='s'>" +
                "<columns><column width='r1'/></columns><rows>" +
                "<row height='20'><cell><link-cell/></cell></row>" +
                "<row height='20' visible='false'><cell><link-cell/></cell></row>" +
                "<row height='20'><cell><link-cell/></cell></row>" +
                "</rows><links><link positions='0 2'/></links></table></section></fluidtools>";
            // The link at positions 0 and 2 crosses hidden row 1; the test only requires that
            // Render returns a stream.
            MemoryStream circ = new FTTable.TableRenderer().Render(new MemoryStream(Encoding.UTF8.GetBytes(xml)), false);
            Assert.NotNull(circ);
        }

        [Fact]
        public void ColumnMovedOntoItselfKeepsRowProperties()
        {
            // With one column every move wraps back to that column.
            const string xml =
                "<fluidtools><section type='styles'><style name='s' font='Arial' height='10'/></section>" +
                "<section type='tables'><table width='100' style='s'>" +
                "<columns><column width='r1'/></columns><rows>" +
                "<row height='20'><cell><text>A</text></cell></row>" +
                "<row height='20' visible='false'><cell><text>B</text></cell></row>" +
                "</rows></table></section></fluidtools>";
            FTTable.Table table = FTTable.Table.ReadFrom(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            // _f6645_ is called with (0, 1, true) on a one-column table, and row 1 must stay
            // hidden afterwards.
            table._f6645_(0, 1, true);
            Assert.False(table.GetRowProperties(1).Visible);
        }

        /// <summary>
        /// Wraps the given rows in a one-column table, writes it with _f66a7_ to a MemoryStream and
        /// reads the table back from those bytes.
        /// </summary>
        private static FTTable.Table SavedAndReloaded(string rows)
        {
            string xml = "<fluidtools><section type='styles'><style name='s' font='Arial' height='10'/></section>" +
                "<section type='tables'><table width='100' style='s'><columns><column width='r1'/></columns><rows>" +
                rows + "</rows></table></section></fluidtools>";
            var saved = new MemoryStream();
            FTTable.Table.ReadFrom(new MemoryStream(Encoding.UTF8.GetBytes(xml)))._f66a7_(saved);
            return FTTable.Table.ReadFrom(new MemoryStream(saved.ToArray()));
        }

        [Fact]
        public void HiddenRowKeepsItsHeightOnSaveAndReload()
        {
            FTTable.Table table = SavedAndReloaded("<row height='35' visible='false'><cell><text>A</text></cell></row>");
            Assert.False(table.GetRowProperties(0).Visible);
            // The hidden row's height of 35 must survive the round trip rather than being dropped.
            Assert.Equal(35, table.GetCell(0, 0).Height);
        }

        [Fact]
        public void TextCellKeepsItsBackgroundImageOnSaveAndReload()
        {
            FTTable.Table table = SavedAndReloaded("<row height='20'><cell><text background-image='logo.png'>A</text></cell></row>");
            // The background-image attribute comes back as the cell's LinkTarget.
            Assert.Equal("logo.png", ((FTTable.TextBoxCell)table.GetCell(0, 0)).LinkTarget);
        }

        [Fact]
        public void TableWithAMalformedRowIsNotRead()
        {
            // A row element must hold cells; the rows after it would be lost.
            FTTable.Table table = FTTable.Table.ReadFrom(new MemoryStream(Encoding.UTF8.GetBytes(
                "<fluidtools><section type='tables'><table width='100'><columns><column width='r1'/></columns><rows>" +
                "<row height='20'><cell><text>A</text></cell></row><row/><row height='20'><cell/></row></rows></table></section></fluidtools>")));
            // ReadFrom returns null instead of a table that has only the rows before the bad one.
            Assert.Null(table);
        }

        [Fact]
        public void WritingToAFullStreamFails()
        {
            FTTable.Table table = SavedAndReloaded("<row height='20'><cell><text>A</text></cell></row>");
            // Room for the byte order mark only.
            Assert.Equal(-1, table._f66a7_(new MemoryStream(new byte[3])));
            table.X = 5;
            Assert.Equal(-1, table.WriteTo(new MemoryStream(new byte[3])));
            // A failed WriteTo must leave X as it was.
            Assert.Equal(5, table.X);
        }

        [Fact]
        public void SchemaRejectsAnUnknownElement()
        {
            // A section holding an element the schema does not know must produce at least one
            // error.
            var bad = new MemoryStream(Encoding.UTF8.GetBytes("<fluidtools><section type='x'><polygon/></section></fluidtools>"));
            Assert.NotEmpty(new FTValidate.SchemaValidator(Path.GetTempPath()).Validate(bad));
        }
    }

    public class CanvasRubberBandTests
    {
        /// <summary>
        /// Exposes the protected mouse handlers; "down" and "move" pick theirs, and any other word
        /// means up.
        /// </summary>
        private class TestCanvas : CanvasBase
        {
            public void Mouse(string what, int x, int y)
            {
                // Left button, one click, no wheel delta.
                var args = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                if (what == "down") OnMouseDown(args);
                else if (what == "move") OnMouseMove(args);
                else OnMouseUp(args);
            }
        }

        [Fact]
        public void DraggedRectangleSelectsTheObjectsInside()
        {
            var canvas = new TestCanvas { Width = 400, Height = 400 };
            var inside = new RubberRectangle(50, 50) { Width = 20, Height = 20 };
            var outside = new RubberRectangle(200, 200) { Width = 20, Height = 20 };
            canvas.AddObject(new Element());   // the sheet: root that stretches the band
            canvas.AddObject(inside);
            canvas.AddObject(outside);

            // The drag goes up and to the left, from (150, 150) to (40, 40); the band covers the
            // 20×20 rectangle at (50, 50) but not the one at (200, 200).
            canvas.Mouse("down", 150, 150);
            canvas.Mouse("move", 100, 100);
            canvas.Mouse("move", 40, 40);
            canvas.Mouse("up", 40, 40);

            Assert.True(inside.Selected);
            Assert.False(outside.Selected);
            // Releasing the button must return the shared Element.CurrentMode to Default.
            Assert.Equal(Element.Mode.Default, Element.CurrentMode);
        }

        /// <summary>
        /// Draws one object alone onto a transparent 300×300 bitmap and returns the pixel at the
        /// given point.
        /// </summary>
        private static Color PaintedAt(Element obj, int x, int y)
        {
            using (var bitmap = new Bitmap(300, 300))
            using (var g = Graphics.FromImage(bitmap))
            {
                obj.draw(g, 0, 0, 1, 0);
                return bitmap.GetPixel(x, y);
            }
        }

        [Fact]
        public void ClickAndBandSelectObjectsWhereTheyAreDrawnAndRepaintThem()
        {
            var canvas = new TestCanvas { Width = 300, Height = 300 };
            var near = new RubberRectangle(50, 50) { Width = 20, Height = 20 };
            var far = new RubberRectangle(200, 200) { Width = 20, Height = 20 };
            canvas.AddObject(new Element());
            canvas.AddObject(near);
            canvas.AddObject(far);

            // (210, 210) falls inside far, which is 20×20 at (200, 200).
            canvas.Mouse("down", 210, 210);   // a click on far
            canvas.Mouse("up", 210, 210);
            Assert.False(near.Selected);
            Assert.True(far.Selected);

            // This band starts in empty space, overlaps near only, and must also deselect far.
            canvas.Mouse("down", 10, 10);     // a band from empty space over near only
            canvas.Mouse("move", 60, 60);
            canvas.Mouse("up", 60, 60);
            Assert.True(near.Selected);
            Assert.False(far.Selected);
            // near, now selected, is expected to paint gray at (60, 60); far, no longer selected,
            // leaves (210, 210) fully transparent.
            Assert.Equal(Color.Gray.ToArgb(), PaintedAt(near, 60, 60).ToArgb());
            Assert.Equal(0, PaintedAt(far, 210, 210).A);
        }
    }
}
