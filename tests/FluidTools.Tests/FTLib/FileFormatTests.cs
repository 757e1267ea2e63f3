/*
 * Round-trip tests for the circuit file format. Most tests build the shared two-component fixture,
 * write it with XMLInOut.writefile into a temp directory, read it back with Import_FT2, and
 * compare the parts that matter. Several tests edit the written bytes or text between writing and
 * reading, by inserting sections, renaming an attribute or cutting the file short, to check how
 * the reader copes. Unreadable input is expected to come back as null rather than as an exception.
 * Tests that change process-wide SharedResources state restore it in a finally block.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    public class FileFormatTests
    {
        /// <summary>
        /// Builds the fixture that AssertSameCircuit checks: pump P1 at its default origin and
        /// cylinder A1 moved to (100, 10), with connector 0 of each joined by a line whose points
        /// are (20, 20) and (110, 20).
        /// </summary>
        static FTCircuit SmallCircuit(FTKB kb)
        {
            var circ = new FTCircuit(kb);
            var pump = FTLibTestData.Component("P1", "pump", "P");
            var cyl = FTLibTestData.Component("A1", "cyl", "A");
            cyl.GraphProps.origin = new PointD(100, 10);
            circ.Components.Add(pump);
            circ.Components.Add(cyl);
            FTLibTestData.Con(pump, 0).Connect(FTLibTestData.Con(cyl, 0), new[] { new PointD(20, 20), new PointD(110, 20) }, false, false);
            return circ;
        }

        /// <summary>
        /// Checks the read circuit against the fixture: the same designations, P1's single
        /// connector still joined to A1, A1's origin X back at 100 to six decimals, and the line's
        /// point X values 20 and 110 in order.
        /// </summary>
        static void AssertSameCircuit(FTCircuit written, FTCircuit read)
        {
            Assert.NotNull(read);
            // Both sides are sorted so the comparison does not depend on the order in which
            // components are read.
            Assert.Equal(written.Components.Select(c => c.designation).OrderBy(d => d), read.Components.Select(c => c.designation).OrderBy(d => d));
            FTComponent pump = read.Components.Single(c => c.designation == "P1");
            FTConnector con = pump.GetAllConnectors().Single();
            Assert.NotNull(con.connection);
            Assert.Equal("A1", con.connection.component.designation);
            Assert.Equal(100.0, con.connection.component.GraphProps.origin.X, 6);
            // Either end of a connection can hold the line, so P1's connector is tried first and
            // its partner second.
            FTLine line = con.line ?? con.connection.line;
            Assert.Equal(new[] { 20.0, 110.0 }, line.GraphProps.point.Select(p => p.X));
        }

        /// <summary>
        /// The three cases give plain XML, gzip, and gzip with a password. The third case expects
        /// FTENC even though gzip is true, so the password decides the outer format ahead of
        /// compression.
        /// </summary>
        [Theory]
        [InlineData(false, null)]
        [InlineData(true, null)]
        [InlineData(true, "secret")]
        public void CircuitIsWrittenAndReadBack(bool gzip, string password)
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "test.circ");
            FTCircuit circ = SmallCircuit(kb);
            circ.password = password;
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, gzip, false, null));

            // For gzip, the first byte 0x1f is not above 0x7f, so nothing is skipped and the magic
            // bytes stay at the front.
            byte[] head = File.ReadAllBytes(file).SkipWhile(b => b > 0x7f).Take(5).ToArray();   // past a UTF-8 BOM
            if (password != null) Assert.Equal("FTENC", System.Text.Encoding.ASCII.GetString(head));
            else if (gzip) Assert.Equal(new byte[] { 0x1f, 0x8b }, head.Take(2));
            else Assert.Equal("<?xml", System.Text.Encoding.ASCII.GetString(head));

            // The callback hands the reader the test's password, which is null in the unencrypted
            // cases.
            var xio = new XMLInOut(kb) { FTFileEncrypted = (x, f) => password };
            AssertSameCircuit(circ, xio.Import_FT2(file, Path.GetDirectoryName(file)));
            // A wrong password must make Import_FT2 return null instead of a circuit with garbled
            // content.
            if (password != null)
                Assert.Null(new XMLInOut(kb) { FTFileEncrypted = (x, f) => "wrong" }.Import_FT2(file, Path.GetDirectoryName(file)));
        }

        [Fact]
        public void PageDivisionIsWrittenAndReadBack()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "division.circ");
            FTCircuit circ = SmallCircuit(kb);
            circ.PageDivision.AutoDivide(1050, 630, false);   // 6 columns, 4 rows: not a new division's 8 by 8
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));

            PageDivisionData read = new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file)).PageDivision;
            // Comparing the string forms checks that the 6 by 4 count survives the file, which a
            // reader falling back to the default division would fail.
            Assert.Equal(circ.PageDivision.ToString(), read.ToString());
        }

        [Fact]
        public void MechanicalJunctionStaysAJunctionOnSaveAndOpen()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "junction.circ");
            var circ = new FTCircuit(kb);
            // Two mechanical junctions joined by a straight line from (50, 50) to (150, 50). After
            // reading, exactly two components must still have the MultiPin object type.
            FTComponent a = circ.AddJunction(FTObject.Domain.MechanicalLabel, 50, 50, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null);
            FTComponent b = circ.AddJunction(FTObject.Domain.MechanicalLabel, 150, 50, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null);
            a.GetAllConnectors()[0].Connect(b.GetAllConnectors()[0], new[] { new PointD(50, 50), new PointD(150, 50) }, false, false);
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));

            FTCircuit read = new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file));
            Assert.Equal(2, read.Components.Count(c => c.ObjType == FTObject.ObjectType.MultiPin));
        }

        [Fact]
        public void SymbolEditorFileGivesItsHostTheFileNameAsSymbolName()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "EN_Valve.circ");
            var circ = new FTCircuit(kb) { description = "EN_Valve" };   // the file's own name: not stored
            circ.Components.Add(FTLibTestData.Component("V1", "valve", "P"));
            // The writer is given the Symbol Editor program name and file version 1.7. The
            // description is set to the file name, and read back, the single component's sym_name
            // must equal that name without the directory or extension.
            Assert.True(new XMLInOut(kb) { program_name = "Symbol Editor", file_version = "1.7" }.writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));

            FTComponent host = new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file)).Components.Single();
            Assert.Equal("EN_Valve", host.DKI.sym_name);
        }

        /// <summary>
        /// P1 gets the reserved RefLocation attribute and a user attribute Hose=DN10. Read back
        /// with and without read_ids, only Hose may remain, and attrib_id_mapping must not keep an
        /// id mapped to null for the dropped one.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UnnamedReservedAttributeIsDroppedWithItsId(bool read_ids)
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "attributes.circ");
            FTCircuit circ = SmallCircuit(kb);
            FTComponent pump = circ.Components.Single(c => c.designation == "P1");
            pump.SetAttribute(FTConst.RefLocation, "1/A", "");
            pump.SetAttribute("Hose", "DN10", "");
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));

            var xio = new XMLInOut(kb) { read_ids = read_ids };
            FTCircuit read = xio.Import_FT2(file, Path.GetDirectoryName(file));
            AssertSameCircuit(circ, read);
            Assert.Equal("DN10", read.Components.Single(c => c.designation == "P1").UserAttributes.Single().value);
            Assert.DoesNotContain(null, xio.attrib_id_mapping.Values);
        }

        [Fact]
        public void FailedSaveLeavesTheFileClosed()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "failed.circ");
            FTCircuit circ = SmallCircuit(kb);
            circ.title = "Plant\vNorth";   // a line break pasted from a word processor: no XML character
            // gzip is on. The title's vertical tab cannot be written as XML, so writefile must
            // report false instead of throwing.
            Assert.False(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, true, false, null));
            // Opening with FileShare.None throws while any handle from the failed write is still
            // open, so this line is the real check.
            new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void InheritedCircuitAttributeIsSavedWithoutATemplate()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "inherited.circ");
            FTCircuit circ = SmallCircuit(kb);
            // With _f2e2d_ cleared, the only user attribute is flagged inherited, and the test
            // passes when writefile still succeeds.
            circ._f2e2d_ = null;
            circ.UserAttributes = new List<FTComponent.ComponentAttribute> { new FTComponent.ComponentAttribute("Plant", "North", "") { inherited = true } };
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));
        }

        [Fact]
        public void LineLabelPointsAtTheLineReadBack()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "linelabel.circ");
            FTCircuit circ = SmallCircuit(kb);
            // Components[0] is the pump, added first, so this is the fixture's single line.
            FTLine line = FTLibTestData.Con(circ.Components[0], 0).line;
            var label = new FTComponent(FTObject.ObjectType.Text);
            label.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox { lines = new[] { "L1" } };
            circ.Components.Add(label);
            line.designation = "L1";
            // The line is linked to a free text component showing "L1".
            line.label_component = label;
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));

            FTConnector con = new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file)).Components.Single(c => c.designation == "P1").GetAllConnectors().Single();
            FTLine read = con.line ?? con.connection.line;
            // After reading, the label's attributeIds must hold exactly the ID the read line has,
            // so the link is restored against the line as read.
            Assert.Equal(new[] { read.ID }, read.label_component.GraphProps.text_box.attributeIds);
        }

        [Fact]
        public void PixelsOfAnOddWidthComeBackUnsheared()
        {
            // 5 pixels of 3 bytes: each row is padded from 15 to 16 bytes.
            using (var image = new Bitmap(5, 3, PixelFormat.Format24bppRgb))
            {
                // Red grows with x and green with y, so a pixel read from a shifted byte offset
                // differs from the original.
                for (int x = 0; x < 5; x++)
                    for (int y = 0; y < 3; y++)
                        image.SetPixel(x, y, Color.FromArgb(40 * x, 80 * y, 10));
                // GetBytes gives padded rows here: 3 rows of 16 bytes, 48 bytes in all.
                byte[] padded = BitmapUtilities.GetBytes(image);
                // Row y is taken from offset 16*y for 15 bytes, giving 45 unpadded bytes. If
                // GetBitmap read this as padded, row 1 would start one byte late and row 2 two
                // bytes late, shearing the picture, so both layouts must give the original pixels.
                byte[] rows = Enumerable.Range(0, 3).SelectMany(y => padded.Skip(16 * y).Take(15)).ToArray();
                foreach (byte[] pixels in new[] { padded, rows })
                    using (Bitmap read = BitmapUtilities.GetBitmap(pixels, 5, 3, PixelFormat.Format24bppRgb))
                    {
                        Assert.NotNull(read);
                        for (int x = 0; x < 5; x++)
                            for (int y = 0; y < 3; y++)
                                Assert.Equal(image.GetPixel(x, y), read.GetPixel(x, y));
                    }
            }
        }

        [Fact]
        public void SymbolRuleAndUsDesignationAreWrittenAndReadBack()
        {
            string file = Path.Combine(FTLibTestData.TempDir(), "symbols.xml");
            // The spec carries _f3d38_ "SV" and a two-entry connector mapping, both checked after
            // reading.
            var spec = new SymbolSpec { designation = "V", _f3d38_ = "SV", connector_mapping = new Dictionary<string, string> { { "1", "P" }, { "2", "T" } } };
            Dictionary<string, SymbolSpec> before = SharedResources.SymbolSpecification;
            SharedResources.SymbolSpecification = new Dictionary<string, SymbolSpec> { { "TEST_RULE_VALVE", spec } };
            // The write reads the shared SymbolSpecification dictionary, so it runs while the test
            // dictionary is swapped in. The finally block puts the previous dictionary back for
            // other tests.
            try { Assert.True(new XMLInOut()._f48b5_(file)); }
            finally { SharedResources.SymbolSpecification = before; }

            using (var stream = File.OpenRead(file))
            {
                // Read back from a stream with the two optional arguments null, then looked up by
                // the key it was stored under.
                SymbolSpec read = new XMLInOut().XMLReadSymbolSpecs(stream, null, null)["TEST_RULE_VALVE"];
                Assert.Equal("SV", read._f3d38_);
                Assert.Equal(spec.connector_mapping, read.connector_mapping);
            }
        }

        [Fact]
        public void BadFileGivesNull()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string dir = FTLibTestData.TempDir();
            string file = Path.Combine(dir, "bad.circ");
            File.WriteAllText(file, "this is no circuit");
            // Text that is not XML and a path that does not exist must both give null.
            Assert.Null(new XMLInOut(kb).Import_FT2(file, dir));
            Assert.Null(new XMLInOut(kb).Import_FT2(Path.Combine(dir, "missing.circ"), dir));
        }

        [Fact]
        public void TruncatedProjectGivesNull()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "cut.fdprj");
            // A project with one tree node holding the fixture circuit. It is written and read
            // once whole, so the later null can only come from the cut.
            var project = new FTProject(new FTTreeNode(null) { text = "P", Circuits = new List<FTCircuit> { SmallCircuit(kb) } });
            Assert.True(new XMLInOut(kb)._f495c_(file, project, false, null));
            Assert.NotNull(new XMLInOut(kb).XMLReadProject(file, null));

            byte[] data = File.ReadAllBytes(file);
            File.WriteAllBytes(file, data.Take(data.Length - 4).ToArray());   // the root's end tag broken off
            Assert.Null(new XMLInOut(kb).XMLReadProject(file, null));
        }

        [Fact]
        public void FileCutShortGivesNull()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "cut.circ");
            Assert.True(new XMLInOut(kb).writefile(file, SmallCircuit(kb), Path.GetDirectoryName(file), false, false, false, null));
            string text = File.ReadAllText(file);
            File.WriteAllText(file, text.Substring(0, text.IndexOf("A1")));   // broken off in the second component
            // The unterminated document must give null rather than a partly filled circuit.
            Assert.Null(new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file)));
        }

        [Fact]
        public void SymbolDefinitionWithAVariantWithoutDescriptionIsRead()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "definitions.circ");
            Assert.True(new XMLInOut(kb).writefile(file, SmallCircuit(kb), Path.GetDirectoryName(file), false, false, false, null));
            string text = File.ReadAllText(file), section = XMLInOut._f459a_;
            // The section is inserted before the last end tag, so it sits inside the root element.
            // D1 has a variant without a description and D2 has no variant at all, and both names
            // must be read in order.
            File.WriteAllText(file, text.Insert(text.LastIndexOf("</"), $"<{section} {XMLInOut._f4576_}=\"symbol-definitions\">" +
                $"<symbol-definition {XMLInOut._f45ee_}=\"D1\"><variant x=\"1\" /></symbol-definition><symbol-definition {XMLInOut._f45ee_}=\"D2\" /></{section}>"));
            FTCircuit read = new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file));
            Assert.Equal(new[] { "D1", "D2" }, read.symbol_definitions.Select(d => d.name));
        }

        [Fact]
        public void SectionsFollowedDirectlyByTheNextTagAreAllRead()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "compact.circ");
            FTCircuit circ = SmallCircuit(kb);
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));
            string text = File.ReadAllText(file), section = XMLInOut._f459a_, type = XMLInOut._f4576_, list = XMLInOut._f46ff_;
            // A list definition, an embedded graphic and an evaluation, each with no whitespace before the next tag.
            File.WriteAllText(file, text.Insert(text.IndexOf($"<{section} {type}=\"{XMLInOut._f4591_}\""),
                $"<{section} {type}=\"{XMLInOut._f46fe_}\"><{list} {XMLInOut._f45cf_}=\"list1\"><x /></{list}></{section}><{section} {type}=\"evaluation\"><e /></{section}>"
                + $"<{section} {type}=\"{XMLInOut._f467c_}\"><{XMLInOut._f467e_} {XMLInOut._f45cf_}=\"g1\" {XMLInOut._f4681_}=\"3\">AQID</{XMLInOut._f467e_}></{section}>"));
            AssertSameCircuit(circ, new XMLInOut(kb).Import_FT2(file, Path.GetDirectoryName(file)));
        }

        [Fact]
        public void PrintablePartNumberIsReadWithoutAName()
        {
            FTKB kb = FTLibTestData.KnowledgeBase();
            string file = Path.Combine(FTLibTestData.TempDir(), "partnumber.circ");
            FTCircuit circ = SmallCircuit(kb);
            circ.Components.Single(c => c.designation == "P1").Name = "PN-7";
            Assert.True(new XMLInOut(kb).writefile(file, circ, Path.GetDirectoryName(file), false, false, false, null));
            // The written name attribute is renamed to _f46a6_, so the part number is stored only
            // under that name. With _f475a_ set, the reader must still fill Name with PN-7.
            File.WriteAllText(file, File.ReadAllText(file).Replace("fs4-name=", XMLInOut._f46a6_ + "="));

            FTCircuit read = new XMLInOut(kb) { _f475a_ = true }.Import_FT2(file, Path.GetDirectoryName(file));
            Assert.Equal("PN-7", read.Components.Single(c => c.designation == "P1").Name);
        }
    }
}
