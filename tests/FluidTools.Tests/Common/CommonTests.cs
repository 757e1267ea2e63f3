/*
 * Checks the common library's string, XPath, XML-attribute and tree helpers with xUnit facts. Each
 * fact builds its input in memory and asserts the exact output, including what empty, null,
 * malformed or unparsable input gives. No state is shared between the test classes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;
using Xunit;

namespace FluidTools.Tests.Common
{
    public class DelimitedStringTests
    {
        [Fact]
        public void JoinEscapesDelimitersAndBackslashesAndSplitReversesIt()
        {
            // Each ';' inside an item gets a backslash and each backslash is doubled before the
            // items are joined with ';'. So "a;b" becomes a\;b and c\d becomes c\\d.
            var joined = DelimitedString.Join(';', "a;b", "c\\d", "e");
            Assert.Equal("a\\;b;c\\\\d;e", joined);
            Assert.Equal(new[] { "a;b", "c\\d", "e" }, DelimitedString.Split(joined, ';'));
        }

        [Fact]
        public void SplitKeepsOrDropsEmptyItemsAndGivesNothingForEmptySource()
        {
            // By default, two delimiters in a row give an empty item between them.
            Assert.Equal(new[] { "a", "", "b" }, DelimitedString.Split("a;;b", ';'));
            Assert.Equal(new[] { "a", "b" }, DelimitedString.Split("a;;b", ';', StringSplitOptions.RemoveEmptyEntries));
            // An empty source gives no items at all, not one empty item.
            Assert.Empty(DelimitedString.Split("", ';'));
            // A trailing backslash escapes past the end: the whole split fails to an empty array.
            Assert.Empty(DelimitedString.Split("a\\", ';'));
        }
    }

    public class StringHelperTests
    {
        [Fact]
        public void QuotedSplitKeepsSeparatorsInsideQuotes()
        {
            // The quotes stay part of the item, so the middle item is "b,c" with its quote marks.
            Assert.Equal(new[] { "a", "\"b,c\"", "d" }, StringHelper.QuotedSplit("a,\"b,c\",d", ',', StringSplitOptions.None));
            // An unclosed quote runs to the end, so the comma after it does not split.
            Assert.Equal(new[] { "a", "\"b,c" }, StringHelper.QuotedSplit("a,\"b,c", ',', StringSplitOptions.None));
        }

        [Fact]
        public void QuotedSplitEmptyItems()
        {
            Assert.Equal(new[] { "a", "", "b" }, StringHelper.QuotedSplit("a,,b", ',', StringSplitOptions.None));
            // The trailing separator would add an empty item, and RemoveEmptyEntries drops it
            // together with the one between the commas.
            Assert.Equal(new[] { "a", "b" }, StringHelper.QuotedSplit("a,,b,", ',', StringSplitOptions.RemoveEmptyEntries));
            // A null source is taken like an empty one: no items and no exception.
            Assert.Empty(StringHelper.QuotedSplit(null, ',', StringSplitOptions.None));
        }
    }

    public class XPathFilterHelperTests
    {
        [Fact]
        public void LiteralsSelectTheValueTheyQuote()
        {
            var doc = new XmlDocument();
            // The four values cover no quote, an apostrophe, double quotes and both kinds. The
            // last must be written with &apos; inside the single-quoted XML attribute.
            doc.LoadXml("<r><i n=\"plain\"/><i n=\"it's\"/><i n='say \"x\"'/><i n='a&apos;b\"c'/></r>");
            foreach (var value in new[] { "plain", "it's", "say \"x\"", "a'b\"c" })
            {
                // XPath 1.0 literals have no escape, so a value holding both quote kinds cannot be
                // one quoted literal. The test only proves that whatever ToXPathLiteral builds
                // selects the matching node.
                var node = doc.SelectSingleNode("/r/i[@n=" + XPathFilterHelper.ToXPathLiteral(value) + "]");
                Assert.NotNull(node);
                Assert.Equal(value, node.Attributes["n"].Value);
            }
            // A null value gives the empty literal rather than throwing.
            Assert.Equal("''", XPathFilterHelper.ToXPathLiteral(null));
        }
    }

    public class XmlNodeExtensionsTests
    {
        private enum Shape { Round, Square }

        [Fact]
        public void WrittenAttributesReadBackAndBadOnesGiveTheDefault()
        {
            var doc = new XmlDocument();
            var node = doc.AppendChild(doc.CreateElement("n"));
            Assert.True(node.AddAttribute("s", "text"));
            Assert.True(node.AddAttribute("d", 1.5));
            Assert.True(node.AddAttribute("big", 1e20));   // written as "1E+20"
            Assert.True(node.AddAttribute("i", 42));
            Assert.True(node.AddAttribute("b", true));
            Assert.True(node.AddAttribute("e", Shape.Square));
            Assert.True(node.AddAttribute("c", Color.FromArgb(255, 16, 32, 48)));

            Assert.Equal("text", node.GetAttributeAsString("s", "x"));
            Assert.Equal(1.5, node.GetAttributeAsDouble("d", 0));
            // Reading the exponent form back restores the same double.
            Assert.Equal(1e20, node.GetAttributeAsDouble("big", 0));
            Assert.Equal(42, node.GetAttributeAsInt("i", 0));
            Assert.True(node.GetAttributeAsBool("b", false));
            Assert.Equal(Shape.Square, (Shape)node.GetAttributeAsEnum("e", Shape.Round));
            // ARGB values are compared because Color equality also weighs a color's name and
            // known-color state, not only its channels.
            Assert.Equal(Color.FromArgb(255, 16, 32, 48).ToArgb(), node.GetAttributeAsColor("c", Color.Empty).ToArgb());

            // "text" does not parse as an int, so the given default 7 comes back.
            Assert.Equal(7, node.GetAttributeAsInt("s", 7));
            Assert.Equal(Shape.Round, (Shape)node.GetAttributeAsEnum("s", Shape.Round));
            Assert.Equal("dflt", node.GetAttribute("missing", "dflt"));
            // XmlDocument has no attribute collection, so writing an attribute on the document
            // itself reports false.
            Assert.False(doc.AddAttribute("x", "y"));
        }
    }

    public class SimpleTreeNodeTests
    {
        [Fact]
        public void EnumerationIsPreOrderWithLevels()
        {
            var root = new SimpleTreeNode<string>("r");
            var a = root.AddChild("a");
            a.AddChild("a1");
            root.AddChild("b");
            // Enumeration is pre-order: a node comes before its children, and the whole subtree of
            // a comes before b.
            Assert.Equal(new[] { "r", "a", "a1", "b" }, root.Select(n => n.Data).ToArray());
            Assert.Equal(new[] { 0, 1, 2, 1 }, root.Select(n => n.Level).ToArray());
            Assert.True(root.IsRoot);
            // a has the child a1, so it is not a leaf.
            Assert.False(a.IsLeaf);
        }

        [Fact]
        public void SortableNodesSortTheGivenLevel()
        {
            var root = new SortableSimpleTreeNode<int>(0);
            var a = root.AddChild(2);
            a.AddChild(9); a.AddChild(5);
            root.AddChild(1);
            // Orders nodes by their data only.
            var byData = Comparer<ISimpleTreeNode<int>>.Create((x, y) => x.Data.CompareTo(y.Data));
            // Sorting level 1 sorts the children of the level-1 nodes: a's 9, 5 become 5, 9. The
            // root's children 2, 1 stay in their order.
            root.SortChildren(1, byData);
            Assert.Equal(new[] { 0, 2, 5, 9, 1 }, root.Select(n => n.Data).ToArray());
            // Sorting level 0 reorders the root's children, 1 before 2, and each child's subtree
            // moves with it.
            root.SortChildren(0, byData);
            Assert.Equal(new[] { 0, 1, 2, 5, 9 }, root.Select(n => n.Data).ToArray());
        }
    }
}
