/*
 * Tests the domain tools: connectivity rules loaded from XML and checked against a small circuit,
 * text positions taken from a symbol knowledge base, four tables joined into domain XML, and the
 * ordering of layout items. Each test builds its input from inline XML strings wrapped in UTF-8
 * memory streams, so no files are read. The circuit tests share the Rules and Circuit constants,
 * and their loaders assert that intitialize returns 0. A broken load therefore fails at the helper
 * rather than in a later assertion.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FTDomainTools;
using Xunit;

namespace FluidTools.Tests.DomainTools
{
    public class CircuitCheckerTests
    {
        // One permitted link: a single source P (max-num 1) with any number of A; valve and coil
        // may share a designation.
        const string Rules =
            "<fluidtools><section type='permitted-links'>" +
            "<connection type='hyd'><connector type='P' max-num='1' source='true'/><connector type='A' max-num='-1'/></connection>" +
            "<component-connection><component type='valve'/><component type='coil'/></component-connection>" +
            "</section></fluidtools>";

        // Net n1 joins P 11 with A 21 (allowed); net n2 joins A 22 with P 31 and P 32 (two P, too many).
        const string Circuit =
            "<circuit>" +
            "<component type='pump' internal-ID='1' designation='P1'><connector type='P' internal-ID='11' designation='n1'/></component>" +
            "<component type='cyl' internal-ID='2' designation='A1'><connector type='A' internal-ID='21' designation='n1'/><connector type='A' internal-ID='22' designation='n2'/></component>" +
            "<component type='pump' internal-ID='3' designation='P1'><connector type='P' internal-ID='31' designation='n2'/><connector type='P' internal-ID='32' designation='n2'/></component>" +
            "<component type='pump' internal-ID='4' designation='P1' is-secondary-element='true'/>" +
            "<component type='valve' internal-ID='5' designation='Y1'/>" +
            "<component type='coil' internal-ID='6' designation='Y1'/>" +
            "<component type='pump' internal-ID='7' designation='P1'/>" +
            "</circuit>";

        /// <summary>
        /// Each call returns a new stream at position zero, so a string can be loaded again without
        /// rewinding.
        /// </summary>
        static Stream Xml(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        static ConnectivityRules LoadRules()
        {
            var kb = new ConnectivityRules();
            // A return of 0 means success; the connector-without-type case below expects -1.
            Assert.Equal(0, kb.intitialize(Xml(Rules)));
            return kb;
        }

        static CircuitChecker LoadCircuit()
        {
            var checker = new CircuitChecker();
            Assert.Equal(0, checker.intitialize(Xml(Circuit)));
            return checker;
        }

        [Fact]
        public void RulesAreLoaded()
        {
            var kb = LoadRules();
            Assert.Equal(1, kb.ConnectionCount);
            Assert.Equal(2, kb.ConnectorCount);
            // The connectors are expected in the order A, P, not in the order the rule writes
            // them.
            Assert.Equal(new[] { "A", "P" }, kb.Connections[0].Connectors.Select(c => c.Type));
            // Same instance, not just equal content: valve and coil resolve to one shared group
            // object.
            Assert.Same(kb.ComponentGroups["valve"], kb.ComponentGroups["coil"]);
            // The P slot allows at most one P, so P is compatible only with A.
            Assert.Equal(new[] { "A" }, kb.GetCompatibleTypes("P"));
            Assert.Equal(new[] { "P" }, kb.GetCompatibleTypes("A"));
            // An unknown type gives null rather than an empty list.
            Assert.Null(kb.GetCompatibleTypes("X"));
            // A connector without a type fails the load.
            Assert.Equal(-1, new ConnectivityRules().intitialize(Xml("<fluidtools><section type='permitted-links'><connection><connector/></connection></section></fluidtools>")));
            // A connection written as an empty element keeps the next connection and its connectors.
            var rules = new ConnectivityRules();
            // The empty <connection type='x'/> must not swallow the connection that follows it.
            Assert.Equal(0, rules.intitialize(Xml("<fluidtools><section type='permitted-links'><connection type='x'/>" +
                "<connection type='hyd'><connector type='P'/></connection></section></fluidtools>")));
            // The empty element counts as a connection with 0 connectors, and the next one keeps
            // its single P.
            Assert.Equal(new[] { 0, 1 }, rules.Connections.Select(c => c.Count));
        }

        [Fact]
        public void InvalidConnectionsAreTheNetsNoRuleAccepts()
        {
            // In net n1, P 11 and A 21 fit the rule. In net n2, connectors 22, 31 and 32 hold two
            // P against max-num 1, so every connector of n2 is reported.
            var invalid = LoadCircuit().FindInvalidConnections(LoadRules());
            Assert.Equal(new long[] { 22, 31, 32 }, invalid.OrderBy(id => id));
        }

        [Fact]
        public void DuplicateDesignationsSkipSecondaryAndGroupedComponents()
        {
            // P1 is held by components 1, 3, 4 and 7. Component 4 is secondary and is skipped. The
            // valve and coil share Y1 but belong to one component group, so neither is reported.
            var duplicates = LoadCircuit().FindDuplicateDesignations(LoadRules());
            Assert.Equal(new long[] { 1, 3, 7 }, duplicates.OrderBy(id => id));
        }

        [Fact]
        public void ConnectableConnectorsComeFromTheRulesOfTheConnectorType()
        {
            var checker = LoadCircuit();
            var kb = LoadRules();
            // The P slot allows one P, so a P connects only to A connectors.
            Assert.Equal(new long[] { 21, 22 }, checker.FindConnectableConnectors(11, kb).OrderBy(id => id));
            // Every other connector is expected. Unlike GetCompatibleTypes("A"), this list also
            // holds A 22, and the A slot sets no limit (max-num -1).
            Assert.Equal(new long[] { 11, 22, 31, 32 }, checker.FindConnectableConnectors(21, kb).OrderBy(id => id));
            // ID 1 is a component, not a connector, so there is no result.
            Assert.Null(checker.FindConnectableConnectors(1, kb));
            Assert.Null(checker.FindConnectableConnectors(999, kb));
        }
    }

    public class FTTextPositionManagerTests
    {
        [Fact]
        public void TextPositionsComeFromTheKnowledgeBase()
        {
            const string kb =
                "<fluidtools><section type='symbol-specification'>" +
                "<symbol name='Valve' domain='p' designation='1V' designation-pos='ne' connectors='P,s;T,12/-8'/>" +
                "</section></fluidtools>";
            var manager = new FTTextPositionManager(new MemoryStream(Encoding.UTF8.GetBytes(kb)));
            // The symbol name differs in case from the knowledge base's "Valve" and must still
            // match. The connectors are listed 12 first, yet the expected output pairs P with 11
            // and T with 12, in that order.
            var component = new FTTextPositionManager.FTComponent
            {
                ID = 1, symbolName = "VALVE", width = 40, height = 20, domain = FTTextPositionManager.Domain.P,
                connectors = new[]
                {
                    new FTTextPositionManager.FTConnector { ID = 12, x = 30, y = 20 },
                    new FTTextPositionManager.FTConnector { ID = 11, x = 10, y = 20 },
                },
            };

            // Worked numbers at scale 2: the designation "ne" goes to x = 40 + 2 = 42, y = -2. P
            // under "s" goes to (10, 20 + 2) = (10, 22). T's "12/-8" becomes 9 and -6 units, times
            // 2 gives 18 and -12, so (30 + 18, 20 - 12) = (48, 8).
            var positions = manager.determineTextPositions(component, 2.0, true);

            // "ne" is relative to the box: right of it, anchored at the bottom; "12/-8" is 0.75 units
            // per step from the connector, all offsets scaled by 2.
            Assert.Equal(new object[] { 1L, 42.0, -2.0, "1V", FTTextPositionManager.Alignment.Left | FTTextPositionManager.Alignment.Bottom },
                new object[] { positions[0].ID, positions[0].x, positions[0].y, positions[0].label, positions[0].alignment });
            Assert.Equal(new object[] { 11L, 10.0, 22.0, "P", FTTextPositionManager.Alignment.CenterH | FTTextPositionManager.Alignment.Top },
                new object[] { positions[1].ID, positions[1].x, positions[1].y, positions[1].label, positions[1].alignment });
            Assert.Equal(new object[] { 12L, 48.0, 8.0, "T", FTTextPositionManager.Alignment.Left | FTTextPositionManager.Alignment.Bottom },
                new object[] { positions[2].ID, positions[2].x, positions[2].y, positions[2].label, positions[2].alignment });
        }
    }

    public class SymbolDataConverterTests
    {
        static MemoryStream Xml(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void BuildDomainXmlJoinsTheFourTables()
        {
            // The four streams are symbols, unplaced symbols, contact images and rules. The
            // leading "~" is dropped from symbol names, is_secondary_element_ 1 becomes "true",
            // and R1 is looked up in the rule table, so its function's arguments give rule="A,B".
            var result = SymbolDataConverter.BuildDomainXml(
                Xml("<t><r><symbol_name_>~Valve</symbol_name_><domain_>p</domain_><comp_type_>valve</comp_type_><rule_>R1</rule_><is_secondary_element_>1</is_secondary_element_></r></t>"),
                Xml("<t><r><symbol_name_>Valve</symbol_name_><required_symbol_>~Coil</required_symbol_><quantity_>2</quantity_></r></t>"),
                Xml("<t><r><contact_type_>NO</contact_type_><contact_symbol_>S2</contact_symbol_><order_>2</order_></r>" +
                    "<r><contact_type_>NO</contact_type_><contact_symbol_>S1</contact_symbol_><pin1_>13</pin1_><order_>1</order_></r></t>"),
                Xml("<t><r><rule_>R1</rule_><function_>replaceconnectortexts(A,B)</function_></r></t>"));

            // Contact symbols come out sorted by order_, S1 before S2. pin1 appears only where a
            // row has it, and the empty tables produce no attributes.
            Assert.Equal(
                "<fluidtools>" +
                "<section type=\"symbol-specification\"><symbol name=\"Valve\" domain=\"p\" comp-type=\"valve\" rule=\"A,B\" is-secondary-element=\"true\" /></section>" +
                "<section type=\"unplaced-symbols-map\"><symbol name=\"Valve\"><required-symbol name=\"Coil\" quantity=\"2\" /></symbol></section>" +
                "<section type=\"contact-image-map\"><contact type=\"NO\"><contact-symbol type=\"S1\" pin1=\"13\" /><contact-symbol type=\"S2\" /></contact></section>" +
                "</fluidtools>",
                XElement.Load(result).ToString(SaveOptions.DisableFormatting));
            // An unplaced row without its required symbol voids the whole result.
            Assert.Null(SymbolDataConverter.BuildDomainXml(null, Xml("<t><r><symbol_name_>Valve</symbol_name_></r></t>"), null, null));
        }
    }

    public class LayoutItemTests
    {
        [Fact]
        public void SortGroupsRowsThenOrdersAlongTheDirection()
        {
            var items = new[]
            {
                new LayoutItem(1, 0, 0, 10, 10),
                new LayoutItem(2, 100, 10, 10, 10),
                new LayoutItem(3, 50, 200, 10, 10),
                new LayoutItem(4, -20, 30, 10, 10),
            };
            // Items 1, 2 and 4 (y from 0 to 30) are expected as one row ordered by x (-20, 0,
            // 100). Item 3 at y 200 forms a later row.
            Assert.Equal(new long[] { 4, 1, 2, 3 }, LayoutItem.Sort(items, LayoutItem.Direction.LeftRightTopBottom).Select(i => i.ID));
            // The reverse direction turns both orders around: the bottom row first, then right to
            // left.
            Assert.Equal(new long[] { 3, 2, 1, 4 }, LayoutItem.Sort(items, LayoutItem.Direction.RightLeftBottomTop).Select(i => i.ID));
            // Sort returns a new sequence and leaves the input array in its original order.
            Assert.Equal(new long[] { 1, 2, 3, 4 }, items.Select(i => i.ID));
        }
    }
}
