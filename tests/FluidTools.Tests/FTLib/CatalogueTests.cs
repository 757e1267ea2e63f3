/*
 * Round-trip and loading tests for the parts catalogue and the knowledge base. Parts are built
 * with Part, passed to _f48a8_, and read back with XMLReadDkiDb. The read parts are then compared
 * with the written ones through their Fields text, so any field that changes makes the sequences
 * differ. Knowledge-base tests write a small XML file and check which classes make_FT_KB keeps.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    public class CatalogueTests
    {
        static XMLInOut.DkiDbStruct Part(string partno, string sym, string type)
        {
            // The three fields are set after Init, so any value Init gives them is replaced here,
            // while every other field keeps what Init gave it.
            var part = new XMLInOut.DkiDbStruct();
            part.Init();
            part.partno = partno;
            part.sym = sym;
            part.type = type;
            return part;
        }

        /// <summary>
        /// Fields joins every compared field with "|" and list members with ";", so a list of 3, 0,
        /// 7 becomes "3;0;7"; a null list and an empty list both give an empty segment.
        /// </summary>
        static string Fields(XMLInOut.DkiDbStruct p) => string.Join("|", p.partno, p.sym, p.type, p.ident1, p.list_price, p._f4884_,
            p.packaging_unit, p.article_designation, p.quantity_unit, p._f1e91_, p.image, p.subset_ids == null ? "" : string.Join(";", p.subset_ids), p.accessory_part_nos,
            p._f1e99_ == null ? "" : string.Join(";", p._f1e99_.Select(a => a[0] + "=" + a[1])),
            p._f16f7_ == null ? "" : string.Join(";", p._f16f7_.Select(a => a._f4874_ + "=" + a._f4875_ + "/" + a.ident1 + "/" + a.ident2)));

        [Fact]
        public void CatalogueWithAttributesAndAccessoriesIsWrittenAndReadBack()
        {
            var valve = Part("1001", "valve_4_3", "4/3 valve");
            valve.ident1 = "V43";
            valve.list_price = 12.5;
            valve.packaging_unit = 2;
            valve.quantity_unit = "M";
            valve._f1e91_ = false;
            valve.image = "valve.png";
            // The zero between 3 and 7 and the order of the members are both checked, because
            // Fields joins the ids in list order.
            valve.subset_ids = new List<int> { 3, 0, 7 };
            valve.accessory_part_nos = "2001;2002";
            valve._f1e99_ = new List<string[]> { new[] { "DN6", "size 6" }, new[] { "DN10", "size 10" } };
            valve._f16f7_ = new List<XMLInOut.DkiDbStruct._c274_> { new XMLInOut.DkiDbStruct._c274_("p", "pressure", "A", "B") };
            var parts = new List<XMLInOut.DkiDbStruct> { valve, Part("2001", "plug", "plug"), Part("2002", "seal", "seal") };

            string file = Path.Combine(FTLibTestData.TempDir(), "parts.db");
            Assert.True(new XMLInOut()._f48a8_(parts, "2024", file));
            List<XMLInOut.DkiDbStruct> read = new XMLInOut().XMLReadDkiDb(file, false, false);

            // Sequence equality also checks that the three parts come back in the order they were
            // written.
            Assert.Equal(parts.Select(Fields), read.Select(Fields));
        }

        [Fact]
        public void PartWithAnEmptySubsetListIsSaved()
        {
            var valve = Part("1001", "valve_4_3", "4/3 valve");
            valve.subset_ids = new List<int>();
            var parts = new List<XMLInOut.DkiDbStruct> { valve };

            string file = Path.Combine(FTLibTestData.TempDir(), "parts_DE.db");
            Assert.True(new XMLInOut()._f48a8_(parts, "2024", file));
            Assert.Equal(parts.Select(Fields), new XMLInOut().XMLReadDkiDb(file, false, false).Select(Fields));
            new XMLInOut()._f48a8_(parts, "2024", file, true);   // also writes the copy without language data
            // The copy's name is the file name with "_DE." replaced, so "parts_DE.db" gives
            // "parts_xx.db"; the copy must hold just the one part.
            Assert.Equal("1001", new XMLInOut().XMLReadDkiDb(file.Replace("_DE.", "_xx."), false, false).Single().partno);
        }

        [Fact]
        public void OlderClassIsSkippedWithItsChildren()
        {
            string file = Path.Combine(FTLibTestData.TempDir(), "fluidtools.xml");
            // Valve appears twice, with version 200 first and then version 100, and the older
            // entry nests a Spool class.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><fluidtools><section type=\"library-classes\">"
                + "<class ident=\"Valve\" version=\"200\"/><class ident=\"Valve\" version=\"100\"><class ident=\"Spool\"/></class>"
                + "<class ident=\"Pump\"/></section></fluidtools>");
            FTKB kb = new XMLInOut().make_FT_KB(file);

            // The version-200 Valve must survive and the nested Spool must be gone, while Pump,
            // which sits after the skipped subtree, must still be loaded.
            Assert.Equal(200, kb.GetClass("Valve").version);
            Assert.NotNull(kb.GetClass("Pump"));
            Assert.Null(kb.GetClass("Spool"));
        }
    }
}
