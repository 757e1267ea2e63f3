/*
 * Tests a list evaluator against a small in-memory object tree. Item implements IFlexListObject
 * over a class name, an id, a property dictionary and child items. Root puts items under a project
 * node, Definition builds a valve selection with one column per content expression, Evaluate runs
 * FlexListEvaluator, and Rows reads the result table from its position row down. Cases cover
 * saving and loading a definition, column expressions, grouping with sums, filter logic, natural
 * and descending sorting, static position numbers with renumbering and XML storage, and CSV
 * export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValdeVan.FluidTools.FlexList;
using ValdeVan.FluidTools.FlexList.Base;
using ValdeVan.FluidTools.FlexList.Base.PosNo;
using ValdeVan.FluidTools.FlexList.Base.PositionNumbers;
using ValdeVan.FluidTools.Table.Base;
using Xunit;

namespace FluidTools.Tests.FlexList
{
    /// <summary>A small object tree fed to the evaluator (test input).</summary>
    internal class Item : IFlexListObject
    {
        /// <summary>
        /// Matched against request.ObjectClass when children are asked for, and used for both names
        /// of ObjectClass.
        /// </summary>
        private readonly string m_Class;
        public readonly long Id;
        /// <summary>
        /// Filled from the constructor's flat name/value pairs.
        /// </summary>
        public readonly Dictionary<string, string> Props = new Dictionary<string, string>();
        public readonly List<Item> Children = new List<Item>();

        public Item(string objectClass, long id, params string[] nameValuePairs)
        {
            m_Class = objectClass;
            Id = id;
            // Pairs are read two at a time; a trailing name without a value is dropped, and a
            // repeated name keeps its last value.
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
                Props[nameValuePairs[i]] = nameValuePairs[i + 1];
        }

        public FlexListObjectClass ObjectClass => new FlexListObjectClass(m_Class, m_Class, "");
        public object WrappedObject => this;
        /// <summary>
        /// A missing property yields PropertyNotFound rather than an empty value; the language
        /// argument is not used.
        /// </summary>
        public IPropertyValue GetPropertyValue(string propertyName, string dkiLanguage)
            => Props.TryGetValue(propertyName, out var v) ? FlexListPropertyValue.Create(v, Id, propertyName) : FlexListPropertyValue.PropertyNotFound;
        public IEnumerable<FlexListProperty> GetSupportedProperties() => Props.Keys.Select(k => new FlexListProperty { Name = k, DisplayName = k });
        /// <summary>
        /// Only direct children of the requested class are returned; grandchildren are not
        /// searched.
        /// </summary>
        public IEnumerable<IFlexListObject> GetAllSubObjectsOf(FlexListObjectRequest request) => Children.Where(c => c.m_Class == request.ObjectClass);
        public IEnumerable<FlexListObjectClass> GetSupportedSubClasses() => Children.Select(c => c.ObjectClass).Distinct();
        /// <summary>
        /// Returns the first child of that class, or null when there is none.
        /// </summary>
        public IFlexListObject GetDummyObjectFor(FlexListObjectRequest request) => Children.FirstOrDefault(c => c.m_Class == request.ObjectClass);
        public void Initialize() { }
    }

    public class FlexListTests
    {
        private static Item Root(params Item[] children)
        {
            var root = new Item("project", 1);
            root.Children.AddRange(children);
            return root;
        }

        private static FlexListDefinition Definition(params string[] columnContents)
        {
            // Every definition selects valve objects only; each content string is passed as both
            // arguments of AddNewPropertyColumn.
            var definition = new FlexListDefinition { Name = "parts" };
            definition.ObjectSelections.Add(new FlexListObjectSelection("valve"));
            foreach (var content in columnContents)
                definition.View.AddNewPropertyColumn(content, content);
            return definition;
        }

        private static string[][] Rows(FlexListResult result)
        {
            var table = result.Table;
            // Rows above GetPositionRowIndex are skipped, so only data rows come back; column 0
            // holds the position number, and a non-string cell becomes null.
            return Enumerable.Range(table.GetPositionRowIndex(), table.Rows.Count - table.GetPositionRowIndex())
                .Select(r => Enumerable.Range(0, table.Columns.Count).Select(c => table.GetMainCell(r, c).Content as string).ToArray())
                .ToArray();
        }

        private static FlexListResult Evaluate(FlexListDefinition definition, Item root)
            => FlexListEvaluator.Evaluate(new FlexListEvaluationParams { ListDefinition = definition, RootObject = root });

        [Fact]
        public void DefinitionIsSavedAndLoaded()
        {
            var definition = Definition("name");
            definition.SortResult = true;
            // Column 1 is the name column, since column 0 carries the position number; Assert.Same
            // later checks the loaded sort keeps this same Decimal instance.
            definition.View.Sorting.Levels[0] = new FlexListSortCriteriaList { new FlexListSortColumnInfo(1, true, ComparisonMethod.Decimal) };
            definition.ObjectSelections[0].Filter = new Filter("", new List<FlexListFilterCriterion>
                { new FlexListFilterCriterion { Property = "type", Operator1 = FilterOperator.EQ, Value1 = "A" } });
            // GetTempFileName creates the file, which finally deletes whether or not the asserts
            // pass.
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(definition.Save(file));
                var loaded = new FlexListDefinition();
                Assert.True(loaded.Load(file));
                Assert.True(loaded.IsEqualTo(definition));
                Assert.Equal("name", loaded.View.GetColumnContent(1));
                Assert.Equal("A", loaded.ObjectSelections[0].Filter.Criteria[0].Value1);
                Assert.Same(ComparisonMethod.Decimal, loaded.View.Sorting.Levels[0][0].SortOrder);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void EvaluationFillsPropertiesFixedTextCombinedFragmentsAndGroupsQuantities()
        {
            // Four column forms: a plain property, quoted fixed text before a property,
            // combine(label;name) and concat with a literal slash. As the rows show, combine gives
            // the label where one exists (L for B) and the name otherwise (A).
            var definition = Definition("name", "\"V-\"name", "combine(label;name)", "concat(name;\"/\";type)");
            // No Item has a count property, yet the grouped rows show 2 for the two A valves and 1
            // for B, one per object.
            definition.View.AddNewPropertyColumn("count", "quantity", "sum");
            definition.GroupResult = true;
            // The two identical A valves group into one row; the pipe is left out because only
            // valves are selected.
            var root = Root(new Item("valve", 2, "name", "A", "type", "x"), new Item("valve", 3, "name", "A", "type", "x"),
                            new Item("valve", 4, "name", "B", "type", "y", "label", "L"), new Item("pipe", 5, "name", "P"));

            var result = Evaluate(definition, root);
            var rows = Rows(result);

            Assert.Equal(2, rows.Length);
            Assert.Equal(new[] { "1", "A", "V-A", "A", "A/x", "2" }, rows[0]);
            Assert.Equal(new[] { "2", "B", "V-B", "L", "B/y", "1" }, rows[1]);
            // A grouped key cell refers to the objects of every row of its group.
            var nameCell = (FlexListResultCell)result.Table.GetMainCell(result.Table.GetPositionRowIndex(), 2);
            Assert.Equal("V-[O2;O3].name", nameCell.ContentInfo);
            Assert.Equal(new long[] { 2, 3 }, nameCell.FtObjectIDs);
        }

        [Fact]
        public void GroupingKeepsRowsApartWhoseKeyCellsRunTogether()
        {
            var definition = Definition("name", "type");
            definition.View.AddNewPropertyColumn("count", "quantity", "sum");
            definition.GroupResult = true;
            // Joined without a separator, both rows' keys would read abc; grouping must still keep
            // two rows of quantity 1.
            var root = Root(new Item("valve", 2, "name", "ab", "type", "c"), new Item("valve", 3, "name", "a", "type", "bc"));

            var rows = Rows(Evaluate(definition, root));

            Assert.Equal(new[] { "1", "ab", "c", "1" }, rows[0]);
            Assert.Equal(new[] { "2", "a", "bc", "1" }, rows[1]);
        }

        [Fact]
        public void FilterLogicCombinesCriteriaAndMalformedLogicIsReported()
        {
            var criteria = new List<FlexListFilterCriterion>
            {
                new FlexListFilterCriterion { Property = "type", Operator1 = FilterOperator.EQ, Value1 = "x" },
                new FlexListFilterCriterion { Property = "size", Operator1 = FilterOperator.GT, Value1 = "9" },
                new FlexListFilterCriterion { Property = "name", Operator1 = FilterOperator.CONTAINS, Value1 = "b" },
            };
            // The logic refers to criteria by 1-based position: 1 is type = x, 2 is size > 9, 3 is
            // name contains b.
            var filter = new Filter("1 AND (2 OR 3)", criteria);

            // Type X passes 1 despite case; size 10 passes 2 only as a number, since as text 10
            // sorts before 9.
            Assert.True(filter.MeetsCriteria(new Item("valve", 2, "type", "X", "size", "10", "name", "a")));
            // Size 2 fails 2, but Ab contains b, so 3 carries the OR.
            Assert.True(filter.MeetsCriteria(new Item("valve", 3, "type", "x", "size", "2", "name", "Ab")));
            // Fails both 2 and 3, so the OR and the whole filter fail.
            Assert.False(filter.MeetsCriteria(new Item("valve", 4, "type", "x", "size", "2", "name", "a")));
            // Type y fails 1, so the AND fails whatever 2 and 3 give.
            Assert.False(filter.MeetsCriteria(new Item("valve", 5, "type", "y", "size", "10", "name", "b")));
            // Text criteria ignore case, "contains" too.
            Assert.True(filter.MeetsCriteria(new Item("valve", 6, "type", "x", "size", "2", "name", "AB")));
            // Without logic the criteria are ANDed, so this filter differs.
            Assert.False(filter.IsEqualTo(new Filter(null, criteria)));

            // An unclosed parenthesis fails in the parser with MissingClosingParenthesis, while
            // the unknown word XOR already fails in the scanner.
            var error = Assert.Throws<ParseException>(() => new FilterParser(new FilterScanner().Scan("1 AND (2"), criteria).Parse());
            Assert.Contains("MissingClosingParenthesis", error.Message);
            Assert.Throws<ParseException>(() => new FilterScanner().Scan("1 XOR 2"));
            // UpdateEffectiveCriteria reports the same malformed logic by returning false instead
            // of throwing.
            Assert.False(new Filter("1 AND (2", criteria).UpdateEffectiveCriteria());
        }

        [Fact]
        public void SortingOrdersRowsNaturallyAndDescending()
        {
            var definition = Definition("name", "size");
            definition.SortResult = true;
            // Sorting on the size column alone: natural order puts item9 before item10 before
            // item100, so names come out a, b, c.
            definition.View.Sorting.Levels[0] = new FlexListSortCriteriaList { new FlexListSortColumnInfo(2) };
            var root = Root(new Item("valve", 2, "name", "b", "size", "item10"), new Item("valve", 3, "name", "a", "size", "item9"),
                            new Item("valve", 4, "name", "c", "size", "item100"));

            Assert.Equal(new[] { "a", "b", "c" }, Rows(Evaluate(definition, root)).Select(r => r[1]));

            // The true flag makes the name column descending, giving c, b, a.
            definition.View.Sorting.Levels[0] = new FlexListSortCriteriaList { new FlexListSortColumnInfo(1, true) };
            Assert.Equal(new[] { "c", "b", "a" }, Rows(Evaluate(definition, root)).Select(r => r[1]));
        }

        [Fact]
        public void StaticPositionNumbersSurviveRenumberAndSaveLoad()
        {
            // Each part carries the part number and supplier attributes; parts 2 and 4 share P1.
            Item Part(long id, string partNumber) => new Item("main-component", id, "display-in-parts-list", "true",
                "dki-attribute[~DKIPartNumber]", partNumber, "dki-attribute[~DKISupplier]", "S", "designation", "-V" + id);
            var root = Root(Part(2, "P1"), Part(3, "P2"), Part(4, "P1"));
            // The program writes the numbers it is handed into the objects' position number attribute.
            void Apply(Dictionary<long, StaticPosNoProvider.PosNoValue> values)
            {
                foreach (var pair in values)
                    root.Children.First(c => c.Id == pair.Key).Props["user-attribute[~PosNo]"] = pair.Value.Value;
            }
            var provider = new StaticPosNoProvider("~PosNo") { IsEnabled = true };

            // Equal products get equal numbers in steps of 10: both P1 parts get 10, the P2 part
            // 20.
            var numbers = provider.DeterminePositionNumbersFor(new long[] { 2, 3, 4 }, root);
            Assert.Equal(new[] { "10", "20", "10" }, new long[] { 2, 3, 4 }.Select(id => numbers[id].Value));
            Apply(numbers);
            // Item 3 gets the user-defined number 7, and the returned values are written back too.
            Apply(provider.IdentifySameProductsToSetUserDefinedPosNo(3, "7", root));
            // Renumbering keeps 10 for item 2 and leaves item 3 out of its result, so the
            // user-defined 7 stays.
            var renumbered = provider.Renumber(root, new StaticPosNoProvider.RenumberSettings());
            Assert.Equal("10", renumbered[2].Value);
            Assert.False(renumbered.ContainsKey(3));
            Apply(renumbered);

            var stream = new MemoryStream();
            var serializer = new StaticPosNoSerializer();
            // The provider goes through an in-memory XML stream, which must be rewound before
            // loading.
            Assert.True(serializer.WriteToXmlStream(provider, stream));
            stream.Position = 0;
            var loaded = serializer.LoadFromXmlStream(stream, "~PosNo");
            Assert.True(loaded.IsEnabled);
            numbers = loaded.DeterminePositionNumbersFor(new long[] { 2, 3, 4 }, root);
            // The loaded provider gives the same numbers, 7 included, and its cache holds exactly
            // one user-defined entry, addressed to item 3 alone.
            Assert.Equal(new[] { "10", "7", "10" }, new long[] { 2, 3, 4 }.Select(id => numbers[id].Value));
            Assert.True(loaded.Cache.Single(e => e.UserDefined).GetPosNoAddresses().SequenceEqual(new long[] { 3 }));
        }

        [Fact]
        public void CsvExportWritesThePositionRows()
        {
            // The second column is the fixed text x, the same on every row.
            var definition = Definition("name", "\"x\"");
            var result = Evaluate(definition, Root(new Item("valve", 2, "name", "A"), new Item("valve", 3, "name", "B")));
            string file = Path.GetTempFileName();
            try
            {
                // With QuoteQuotes off, each line is a position row joined by semicolons, position
                // number first; the file holds no header line.
                Assert.True(result.Table.ToCsv(new TextTableExportParams { FileName = file, QuoteQuotes = false }));
                Assert.Equal(new[] { "1;A;x", "2;B;x" }, File.ReadAllLines(file));
            }
            finally { File.Delete(file); }
        }
    }
}
