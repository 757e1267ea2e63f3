/*
 * Checks the options configuration library end to end. A shared XML definition from Define builds
 * an option collection whose values are saved and loaded through SettingsAccessor over XML files,
 * streams and the current user's registry. Option pages are then read from XML, enhanced with
 * those options' values and bounds, or built and read back. A template tree is found on disk and
 * round-tripped as an option. Registry and folder tests use a fresh GUID-named key or folder and
 * delete it in finally, so runs do not see each other's data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using ValdeVan.FluidTools.Config.Base;
using ValdeVan.FluidTools.Config.Base.IO;
using ValdeVan.FluidTools.Config.Base.Options;
using ValdeVan.FluidTools.Config.Base.OptionsPage;
using ValdeVan.FluidTools.Config.Base.OptionsPageBuilder;
using ValdeVan.FluidTools.Config.Base.Templates;
using Xunit;

namespace FluidTools.Tests.Config
{
    public class SettingsTests
    {
        /// <summary>
        /// Four options with defaults abc, 5, true and a. Count is bounded to 0..10 and Mode is
        /// limited to a, b and c. The tests fall back to these defaults whenever a value is refused
        /// or absent.
        /// </summary>
        const string Definitions =
            "<fluidtools-options><section type='option-definition'>" +
            "<option ident='Name' type='string'>abc</option>" +
            "<option ident='Count' type='int' min='0' max='10'>5</option>" +
            "<option ident='Show' type='bool'>true</option>" +
            "<option ident='Mode' type='string' value-range='a,b,c'>a</option>" +
            "</section></fluidtools-options>";

        /// <summary>
        /// The definition load is asserted, so a broken definition fails every test that uses it
        /// instead of leaving options undefined. PageTests uses it too.
        /// </summary>
        internal static OptionsCollection Define()
        {
            var options = new OptionsCollection();
            Assert.True(options.LoadDefinition(new MemoryStream(Encoding.UTF8.GetBytes(Definitions)), null));
            return options;
        }

        /// <summary>
        /// Writes a values file whose creator attribute names a program. It sets Count 7, Show
        /// false and Mode z, which lies outside Mode's range, and it leaves Name out.
        /// </summary>
        static string ValuesFile(string creator)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<fluidtools-options creator='" + creator + "'><section type='option-values'>" +
                "<option ident='Count'>7</option><option ident='Show'>false</option><option ident='Mode'>z</option>" +
                "</section></fluidtools-options>");
            return file;
        }

        [Fact]
        public void OptionsDefinedFromXmlAreReadBackFromASettingsFile()
        {
            var options = Define();
            // The creator "FluidDraw 5" differs from the AppName set below, yet the load succeeds.
            // SettingsFileOfAnotherProgramIsRefused shows that "OtherTool 2" does not.
            var reader = new SettingsAccessor().ReadFromXmlFile(ValuesFile("FluidDraw 5"));
            reader.AppName = "FluidDraw Professional";
            Assert.True(options.LoadValues(reader));
            Assert.Equal("7", options["Count"].GetValue());
            Assert.Equal("false", options["Show"].GetValue());
            // Name is absent from the file and keeps its defined default.
            Assert.Equal("abc", options["Name"].GetValue());
            // "z" lies outside the value range and is refused.
            Assert.Equal("a", options["Mode"].GetValue());
        }

        [Fact]
        public void SettingsFileOfAnotherProgramIsRefused()
        {
            var options = Define();
            var reader = new SettingsAccessor().ReadFromXmlFile(ValuesFile("OtherTool 2"));
            reader.AppName = "FluidDraw Professional";
            // A refused file makes LoadValues report false.
            Assert.False(options.LoadValues(reader));
            // Count stays at its default 5, so no value of the refused file gets through.
            Assert.Equal("5", options["Count"].GetValue());
        }

        [Fact]
        public void OptionsWrittenToXmlAreReadAgain()
        {
            var options = Define();
            options["Name"].SetNewValue("x y");
            options["Count"].SetNewValue("9");
            var stream = new MemoryStream();
            var writer = new SettingsAccessor().WriteToXmlStream(stream);
            // The writer's AppName is the one the reader must be given below for the load to be
            // accepted.
            writer.AppName = "FluidDraw";
            Assert.True(options.SaveValues(writer));

            var again = Define();
            // The writer leaves the stream at its end, so it must be rewound or the reader finds
            // nothing.
            stream.Position = 0;
            var reader = new SettingsAccessor().ReadFromXmlStream(stream);
            reader.AppName = "FluidDraw";
            Assert.True(again.LoadValues(reader));
            Assert.Equal("x y", again["Name"].GetValue());
            Assert.Equal("9", again["Count"].GetValue());
            // IsEqualTo compares the options' values, so the round trip matches until Show is
            // changed.
            Assert.True(again.IsEqualTo(options));
            again["Show"].SetNewValue("false");
            Assert.False(again.IsEqualTo(options));
        }

        [Fact]
        public void DefaultsAreNotSavedWhenOnlyChangedValuesAreAsked()
        {
            var options = Define();
            options["Show"].SetNewValue("false");
            var stream = new MemoryStream();
            // The true argument saves only values that differ from their defaults, so Show alone
            // is written while Name, Count and Mode keep theirs.
            Assert.True(options.SaveValues(new SettingsAccessor().WriteToXmlStream(stream), true));
            var doc = new XmlDocument();
            // GetString keeps a byte order mark, if the writer put one, as a U+FEFF character
            // ahead of the root, and it is stripped before parsing.
            doc.LoadXml(Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));
            var idents = doc.SelectNodes("//section[@type='option-values']/option").Cast<XmlNode>().Select(n => n.Attributes["ident"].Value);
            Assert.Equal(new[] { "Show" }, idents.ToArray());
        }

        [Fact]
        public void OptionsWrittenToTheRegistryAreReadAgain()
        {
            // A fresh key under the current user, removed in finally. The false argument keeps the
            // cleanup from throwing when a failure came before the key was made.
            string key = @"Software\FluidToolsTests\Config" + Guid.NewGuid().ToString("N");
            try
            {
                var options = Define();
                options["Show"].SetNewValue("false");
                options["Count"].SetNewValue("3");
                Assert.True(options.SaveValues(new SettingsAccessor().WriteToRegistry(key)));

                var again = Define();
                Assert.True(again.LoadValues(new SettingsAccessor().ReadFromRegistry(key)));
                Assert.Equal("false", again["Show"].GetValue());
                Assert.Equal("3", again["Count"].GetValue());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void LegacyRegistryLayoutIsMapped()
        {
            string key = @"Software\FluidToolsTests\Legacy" + Guid.NewGuid().ToString("N");
            try
            {
                // The older layout keeps its values in a Default subkey under older names.
                using (var defaults = Registry.CurrentUser.CreateSubKey(key + @"\Default"))
                {
                    defaults.SetValue("ComponentLibraryX", "120");
                    defaults.SetValue("UnitSystem", "MetricBar");
                }
                // The options use the newer names, and the legacy reader must map onto them.
                var options = new OptionsCollection(new IOption[] { new IntegerOption("ComponentLibraryWindowX", 0), new StringOption("UnitSystem") });
                Assert.True(options.LoadValues(new SettingsAccessor().ReadLegacySettingsFromRegistry(key)));
                // ComponentLibraryX is read as ComponentLibraryWindowX.
                Assert.Equal("120", options["ComponentLibraryWindowX"].GetValue());
                // The stored value MetricBar gains the prefix UnitSystem to give
                // UnitSystemMetricBar.
                Assert.Equal("UnitSystemMetricBar", options["UnitSystem"].GetValue());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }
    }

    public class OptionRuleTests
    {
        [Fact]
        public void BoundsComeFromTheDefinitionAndAMissingBoundIsReported()
        {
            var doc = new XmlDocument();
            // Only a minimum is defined.
            doc.LoadXml("<option ident='N' type='int' min='3'>4</option>");
            var n = (IntegerOption)OptionFactory.CreateFromXmlDefinition(doc.DocumentElement, null);
            Assert.True(n.HasMinimum());
            Assert.False(n.HasMaximum());
            // With only a minimum, "MinMax" gives just "3". The absent maximum reads as an empty
            // string rather than failing.
            Assert.Equal("3", n.GetValue("MinMax"));
            Assert.Equal("", n.GetValue("Max"));

            var d = new DoubleOption("D", 1.0, 0.5, 2.0);
            // With both bounds, "MinMax" is written as min .. max, with 2.0 as "2".
            Assert.Equal("0.5 .. 2", d.GetValue("MinMax"));
            Assert.Equal(2.0, d.GetMaximum());
        }

        class MillimetreConverter : IUnitConverter
        {
            public bool IsSupportedUnit(string unit) => unit == "mm" || unit == "cm";
            public string[] GetSupportedUnits() => new[] { "mm", "cm" };
            /// <summary>
            /// Going from mm to cm divides by 10, and the reverse multiplies by 10.
            /// </summary>
            public double Convert(double value, string sourceUnit, string targetUnit) =>
                sourceUnit == targetUnit ? value : (sourceUnit == "mm" ? value / 10 : value * 10);
        }

        [Fact]
        public void MeasureUnitsConvertTheValueAndStayDefault()
        {
            // 10 mm, bounded to 0..100 mm.
            var m = new MeasureOption("Len", 10, "mm", 0, 100, new MillimetreConverter());
            // A unit alone converts the current value, so 10 mm becomes 1 cm. That is still the
            // default quantity, so the option remains default.
            Assert.True(m.SetNewValue("cm"));
            Assert.Equal(1.0, m.Value.Value);
            Assert.True(m.IsDefault());
            // A comma is accepted as the decimal separator. The value is shown with a point, and
            // 25 mm is no longer the default.
            Assert.True(m.SetNewValue("2,5cm"));
            Assert.Equal("2.5 cm", m.GetValue());
            Assert.False(m.IsDefault());
            // The bounds follow the unit: 0..100 mm gives 0 .. 10 in cm.
            Assert.Equal("0 .. 10", m.GetValue("MinMax"));
        }

        class MetreConverter : IUnitConverter
        {
            public bool IsSupportedUnit(string unit) => unit == "m" || unit == "mm";
            public string[] GetSupportedUnits() => new[] { "m", "mm" };
            /// <summary>
            /// Going from m to mm multiplies by 1000, and the reverse divides.
            /// </summary>
            public double Convert(double value, string sourceUnit, string targetUnit) =>
                sourceUnit == targetUnit ? value : (sourceUnit == "m" ? value * 1000 : value / 1000);
        }

        [Fact]
        public void MeasureTextKeepsTheLongerUnitThatEndsInAShorterOne()
        {
            var m = new Measure(1, "m", new MetreConverter());
            // "10mm" also ends in m, so parsing must pick the longer unit mm, not m with the
            // number "10m".
            Assert.True(m.SetNewValue("10mm"));
            Assert.Equal(new object[] { 10.0, "mm" }, new object[] { m.Value, m.Unit });
        }
    }

    public class PageTests
    {
        [Fact]
        public void OptionsPageIsReadFromXmlAndEnhanced()
        {
            // The cells refer to options of Define, and Count's enabled attribute names the option
            // Show.
            const string dialog = "<fluidtools-options><section type='option-dialog'><page ident='General'><group><row>" +
                "<cell type='checkbox' option='Show'/><cell type='spin' option='Count' enabled='Show'/>" +
                "<cell type='combobox' option='Mode'/></row></group></page></section></fluidtools-options>";
            var pages = OptionsPageCollection.ReadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(dialog)));
            var page = pages["General"].Data.InnerXmlNode;

            // Enhancement puts each option's value into its cell's text. It copies the
            // definition's min, max and value-range onto the cell and replaces enabled='Show' with
            // Show's value.
            var enhanced = OptionsPageEnhancement.GetEnhancedPageDefinition(page, SettingsTests.Define(), null);
            var show = enhanced.SelectSingleNode("//cell[@option='Show']");
            var count = enhanced.SelectSingleNode("//cell[@option='Count']");
            Assert.Equal("true", show.InnerText);
            Assert.Equal("5", count.InnerText);
            Assert.Equal("0", count.Attributes["min"].Value);
            Assert.Equal("10", count.Attributes["max"].Value);
            // enabled was the option name Show and now holds that option's value true.
            Assert.Equal("true", count.Attributes["enabled"].Value);
            Assert.Equal("a,b,c", enhanced.SelectSingleNode("//cell[@option='Mode']").Attributes["value-range"].Value);
        }

        [Fact]
        public void XmlBuilderWritesAPageThatReadsBack()
        {
            var builder = new XmlBuilder();
            var page = builder.AddPage("General");
            page.DisplayName = "General settings";
            var row = page.Body.AddGroup("Drawing").AddRow();
            row.AddCheckBox("Show", "Show grid");
            row.AddNumericUpDown("Count");
            var stream = new MemoryStream();
            // The page, its group and row and two cells are written as XML to the stream.
            Assert.True(builder.WriteToStream(stream));

            // A fresh stream over the written bytes, so the writer's position does not matter.
            var pages = OptionsPageCollection.ReadFromStream(new MemoryStream(stream.ToArray()));
            var read = pages["General"].Data;
            Assert.Equal("General settings", read.DisplayName);
            // The group's name is written as its text attribute, and AddCheckBox writes a checkbox
            // cell.
            Assert.Equal("checkbox", read.InnerXmlNode.SelectSingleNode("//group[@text='Drawing']/row/cell[@option='Show']").Attributes["type"].Value);
            // AddNumericUpDown is written as a cell of type spin.
            Assert.NotNull(read.InnerXmlNode.SelectSingleNode("//cell[@type='spin' and @option='Count']"));
        }
    }

    public class TemplateTests
    {
        [Fact]
        public void TemplateTreeFindsTemplateFilesInAFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "templates" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only the .frm file matches the mask, and the .txt file is the one that must be left
            // out.
            File.WriteAllText(Path.Combine(dir, "a.frm"), "");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "");
            try
            {
                var tree = new TemplateTree("Frames", "*.frm");
                tree.AddChild(new TemplateDirectory(dir, "*.frm"));
                // Refresh fills the tree from the folder.
                tree.Refresh(dir);
                var files = tree.AllNodes.Select(n => n.Data).OfType<TemplateFile>().ToList();
                Assert.Single(files);
                // The display name is the file name without its extension.
                Assert.Equal("a", files[0].DisplayName);
                Assert.Equal("*.frm", tree.RootData.FilterText);

                // Written as a settings option and read back, the tree keeps its folders and patterns.
                var options = new OptionsCollection(new IOption[] { new TemplateTreeOption("Frames", tree) });
                var stream = new MemoryStream();
                Assert.True(options.SaveValues(new SettingsAccessor().WriteToXmlStream(stream)));
                // The tree starts from a different folder and mask, so the asserts prove that
                // loading replaced it.
                var again = new OptionsCollection(new IOption[] { new TemplateTreeOption("Frames", "x", "*.x") });
                stream.Position = 0;
                Assert.True(again.LoadValues(new SettingsAccessor().ReadFromXmlStream(stream)));
                var read = ((TemplateTreeOption)again["Frames"]).Value;
                Assert.Equal("*.frm", read.RootData.FilterText);
                // The loaded tree holds exactly one folder node, and it keeps the mask *.frm.
                Assert.Equal("*.frm", read.AllNodes.Select(n => n.Data).OfType<TemplateDirectory>().Single().FileMask);
            }
            finally
            {
                // The test folder is removed recursively together with its two files.
                Directory.Delete(dir, true);
            }
        }
    }
}
