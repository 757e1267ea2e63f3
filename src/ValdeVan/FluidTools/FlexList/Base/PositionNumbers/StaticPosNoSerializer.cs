/*
 * Reads and writes the position-number settings of a StaticPosNoProvider as one XML section
 * element whose type attribute is position-numbers. On load, LoadFromXmlStream finds that section
 * in a document, and LoadFromXmlNode builds a new provider by filling options, numberer, product
 * criteria, sorting and user-defined entries in that order. Each loader searches by element name
 * below the section, so the order of children in the file does not matter for reading. On save,
 * CreatePositionNumberSection builds the same five children on a detached element of a scratch
 * XmlDocument, and the two write methods then emit that element. Most values that equal the
 * loaders' defaults are left out when saving, and every public method traces exceptions and
 * reports failure as null or false instead of throwing.
 */
using ValdeVan.FluidTools.FlexList.Base.PosNo;
using ValdeVan.FluidTools.FlexList.Base.PDFExporter;
using ValdeVan.FluidTools.FlexList.Base.IO;
using ValdeVan.EvviVan.FlexList.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.FlexList.Base.PositionNumbers
{
    /// <summary>
    /// Holds no state of its own, so one instance can be reused for any number of loads and saves.
    /// </summary>
    public class StaticPosNoSerializer
    {
        public StaticPosNoProvider LoadFromXmlStream(Stream stream,
                                                     string defaultAttributeName)
        {
            // A null stream gives null without touching the document.
            if (stream == null)
            {
                return null;
            }

            try
            {
                var document = new XmlDocument();

                // When the load extension reports failure, null is returned rather than an empty
                // provider.
                if (document.Load(stream, out _) == false)
                {
                    return null;
                }

                // The leading // searches the whole document, and SelectSingleNode takes the first
                // section whose type is position-numbers, so any later sections of that type are
                // ignored.
                var sectionXPath = $"//{XmlTags.Section}[@{XmlTags.Type}='{XmlTags.PositionNumbers}']";
                var sectionNode = document.SelectSingleNode(sectionXPath);

                // A document without such a section also ends in the shared null return below.
                if (sectionNode != null)
                {
                    return LoadFromXmlNode(sectionNode,
                                           defaultAttributeName);
                }
            }
            catch (Exception exc)
            {
                // Only exceptions from parsing and the section lookup reach here, because
                // LoadFromXmlNode catches its own.
                Trace.WriteLine($"Exception in StaticPosNoSerializer.LoadFromXmlStream: {exc.Message}");
            }
            return null;
        }

        public StaticPosNoProvider LoadFromXmlNode(XmlNode node,
                                                   string defaultAttributeName)
        {
            try
            {
                // The provider starts from the defaults its constructor sets for
                // defaultAttributeName, and each loader below only overwrites what its element
                // supplies.
                var provider = new StaticPosNoProvider(defaultAttributeName);
                LoadOptions(node,
                            provider);
                LoadNumberer(node,
                             provider);
                // Product criteria are loaded before user entries, so the cache's column index
                // fields are assigned before LoadUserEntries resets the cache and fills it.
                LoadProdCrits(node,
                              provider);
                LoadSorting(node,
                            provider);
                LoadUserEntries(node,
                                provider);

                return provider;
            }
            catch (Exception exc)
            {
                // An exception in any loader discards the partly filled provider, and the caller
                // gets null.
                Trace.WriteLine($"Exception in StaticPosNoSerializer.LoadFromXmlNode: {exc.Message}");
            }
            return null;
        }

        public bool WriteToXmlStream(StaticPosNoProvider provider,
                                     Stream stream)
        {
            // With null settings XmlWriter.Create uses its default settings.
            return WriteToXmlStream(provider,
                                    stream,
                                    null);
        }

        public bool WriteToXmlStream(StaticPosNoProvider provider,
                                     Stream stream,
                                     XmlWriterSettings settings)
        {
            if (provider == null)
            {
                return false;
            }

            if (stream == null)
            {
                return false;
            }

            try
            {
                var doc = new XmlDocument();
                // The section is built completely before the writer is created, so a failure while
                // building writes nothing to the stream.
                var positionNumberNode = CreatePositionNumberSection(doc,
                                                                     provider);

                // Disposing the writer flushes the element to the stream; with default settings
                // the stream itself stays open for the caller.
                using (var writer = XmlWriter.Create(stream,
                                                     settings))
                {
                    // Only the section element is written, without an XML declaration or an
                    // enclosing document element.
                    positionNumberNode.WriteTo(writer);
                }

                return true;
            }
            catch (Exception exc)
            {
                Trace.WriteLine($"Exception in StaticPosNoSerializer.WriteToXmlStream: {exc.Message}");
            }
            return false;
        }

        /// <summary>
        /// Unlike WriteToXmlStream there is no null check: a null provider makes every append step
        /// return early, so a bare section carrying only its type attribute is written. The writer
        /// belongs to the caller and is neither flushed nor closed here.
        /// </summary>
        public bool WriteTo(StaticPosNoProvider provider,
                            XmlWriter writer)
        {
            try
            {
                var doc = new XmlDocument();
                var posNoNode = CreatePositionNumberSection(doc,
                                                            provider);

                posNoNode.WriteTo(writer);

                return true;
            }
            catch (Exception exc)
            {
                Trace.WriteLine($"Exception in StaticPosNoSerializer.WriteTo(StaticPosNoProvider, XmlWriter): {exc.Message}");
            }
            return false;
        }

        /// <summary>
        /// Exceptions from the append steps are traced and passed on, so that no caller writes a
        /// section that is missing its later children.
        /// </summary>
        private XmlElement CreatePositionNumberSection(XmlDocument doc,
                                                       StaticPosNoProvider provider)
        {
            // The element is created by the document but never attached to it; the append steps
            // rely on that to reach the document through OwnerDocument.
            var positionNumberNode = doc.CreateElement(XmlTags.Section);
            try
            {
                positionNumberNode.AddAttribute(XmlTags.Type,
                                                XmlTags.PositionNumbers);

                AppendOptions(positionNumberNode,
                              provider);

                AppendNumberer(positionNumberNode,
                               provider);

                AppendProductCriteria(positionNumberNode,
                                      provider);

                AppendSortCriteria(positionNumberNode,
                                   provider);

                AppendUserDefAttr(positionNumberNode,
                                  provider);
            }
            catch (Exception exc)
            {
                Trace.WriteLine($"Exception in StaticPosNoSerializer.CreatePositionNumberSection: {exc.Message}");
                throw;
            }
            return positionNumberNode;
        }

        private void AppendOptions(XmlNode parentNode,
                                   StaticPosNoProvider provider)
        {
            if ((parentNode == null)
                || (provider == null))
            {
                return;
            }

            // Each flag is written only when true and each enum only when it differs from
            // NorthWest or Ellipse, because LoadOptions falls back to false, NorthWest and Ellipse
            // for missing attributes.
            var optionsNode = parentNode.OwnerDocument.CreateElement(XmlTags.Options);

            if (provider.IsEnabled)
            {
                optionsNode.AddAttribute(XmlTags.Enabled,
                                         provider.IsEnabled);
            }
            // When the provider uses its default attribute name nothing is saved, and LoadOptions
            // then assigns an empty string to PosNoAttributeName.
            if (!provider.UsesDefaultAttributeName)
            {
                optionsNode.AddAttribute(XmlTags.Attribute,
                                         provider.PosNoAttributeName);
            }
            if (provider.AutoNumberNewObjects)
            {
                optionsNode.AddAttribute(XmlTags.AssignAutomatically,
                                         provider.AutoNumberNewObjects);
            }
            if (provider.KeepUnusedEntries)
            {
                optionsNode.AddAttribute(XmlTags.KeepOldNumbers,
                                         provider.KeepUnusedEntries);
            }
            if (provider.ShowPositionNumbers)
            {
                optionsNode.AddAttribute(XmlTags.DoDisplay,
                                         provider.ShowPositionNumbers);
            }
            if (provider.LabelAlignment != Alignment.NorthWest)
            {
                // Alignment and FrameShape are stored through their string conversions and turned
                // back by the matching casts in LoadOptions.
                optionsNode.AddAttribute(XmlTags.Alignment,
                                         (string) provider.LabelAlignment);
            }
            if (provider.LabelFrameStyle != FrameShape.Ellipse)
            {
                optionsNode.AddAttribute(XmlTags.FrameStyle,
                                         (string) provider.LabelFrameStyle);
            }

            if (optionsNode != null)
            {
                // The options element is appended even when it carries no attributes.
                parentNode.AppendChild(optionsNode);
            }
        }

        private void AppendNumberer(XmlNode parentNode,
                                    StaticPosNoProvider provider)
        {
            if ((parentNode == null)
                || (provider == null))
            {
                return;
            }

            var numbererNode = parentNode.OwnerDocument.CreateElement(XmlTags.Numberer);
            // A generator that is neither alphabetic nor numeric, or null, gives a numberer
            // element without a type, which LoadNumberer reads back as a default numeric numberer.
            var asAlpha = provider.NumberGenerator as AlphabeticNumberer;

            if (asAlpha != null)
            {
                numbererNode.AddAttribute(XmlTags.Type,
                                          XmlTags.Alphabetic);
            }

            var asNum = provider.NumberGenerator as PrefixPostfixNumericNumberer;

            if (asNum != null)
            {
                numbererNode.AddAttribute(XmlTags.Type,
                                          XmlTags.Numeric);

                // A null or empty prefix or postfix is left out and comes back from LoadNumberer
                // as an empty string.
                if (!string.IsNullOrEmpty(asNum.Prefix))
                {
                    numbererNode.AddAttribute(XmlTags.Prefix,
                                              asNum.Prefix);
                }
                if (!string.IsNullOrEmpty(asNum.Postfix))
                {
                    numbererNode.AddAttribute(XmlTags.Postfix,
                                              asNum.Postfix);
                }
                // Numeric settings that equal PrefixPostfixNumericNumberer.Default are left out. LoadNumberer
                // reads those same defaults back, so they survive a round trip. For example, a
                // numberer whose settings are all default is saved as just type="numeric".
                if (asNum.StartValue != PrefixPostfixNumericNumberer.Default.StartValue)
                {
                    numbererNode.AddAttribute(XmlTags.StartNumber,
                                              asNum.StartValue);
                }
                if (asNum.Increment != PrefixPostfixNumericNumberer.Default.Increment)
                {
                    numbererNode.AddAttribute(XmlTags.StepSize,
                                              asNum.Increment);
                }
                if (asNum.Digits != PrefixPostfixNumericNumberer.Default.Digits)
                {
                    numbererNode.AddAttribute(XmlTags.NumOfZeros,
                                              asNum.Digits);
                }
            }

            if (numbererNode != null)
            {
                parentNode.AppendChild(numbererNode);
            }
        }

        private void AppendProductCriteria(XmlNode parentNode,
                                           StaticPosNoProvider provider)
        {
            if ((parentNode == null)
                || (provider == null))
            {
                return;
            }

            var productCriteriaNode = parentNode.OwnerDocument.CreateElement(XmlTags.ProductCriteria);

            // Criteria are written in the provider's order, and LoadProdCrits rebuilds them in
            // document order, so the column order survives a round trip.
            foreach (var criterion in provider.ProductCriteria)
            {
                AppendProductCriterion(productCriteriaNode,
                                       criterion);
            }

            if (productCriteriaNode != null)
            {
                // The product-criteria element is appended even when empty; LoadProdCrits then
                // finds no criterion nodes and keeps the provider's default criteria.
                parentNode.AppendChild(productCriteriaNode);
            }
        }

        private void AppendProductCriterion(XmlElement parentNode,
                                            ProductCriterion criterion)
        {
            if ((parentNode == null)
                || (criterion == null))
            {
                return;
            }

            var criterionNode = parentNode.OwnerDocument.CreateElement(XmlTags.Criterion);

            if (!string.IsNullOrEmpty(criterion.FieldName))
            {
                criterionNode.AddAttribute(XmlTags.Attribute,
                                           criterion.FieldName);
            }
            // A default column header is left out and loads back as an empty ColumnHeader.
            if (!criterion.IsDefaultColumnHeader)
            {
                criterionNode.AddAttribute(XmlTags.Content,
                                           criterion.ColumnHeader);
            }
            if (criterion.IsRequired)
            {
                criterionNode.AddAttribute(XmlTags.Required,
                                           criterion.IsRequired);
            }
            // Width is the one criterion value always written; LoadProdCrits falls back to
            // StaticPosNoProvider.DefaultColumnWidth only when it is missing.
            criterionNode.AddAttribute(XmlTags.Width,
                                       criterion.ColumnWidth);

            if (criterionNode != null)
            {
                parentNode.AppendChild(criterionNode);
            }
        }

        private void AppendSortCriteria(XmlElement parentNode,
                                        StaticPosNoProvider provider)
        {
            if ((parentNode == null)
                || (provider == null))
            {
                return;
            }

            var sortCritList = provider.GetSortCriteria();
            var sortNode = parentNode.OwnerDocument.CreateElement(XmlTags.Sorting);

            // The sort list writes its own content into the sorting element; LoadSorting reads it
            // back with FlexListSortCriteriaList.Load.
            sortCritList.Save(sortNode);

            if (sortNode != null)
            {
                parentNode.AppendChild(sortNode);
            }
        }

        private void AppendUserDefAttr(XmlElement parentNode,
                                       StaticPosNoProvider provider)
        {
            if ((parentNode == null)
                || (provider == null))
            {
                return;
            }

            var userDefAttrNode = parentNode.OwnerDocument.CreateElement(XmlTags.UserDefinedEntries);
            var sb = new StringBuilder();

            // Only user-defined cache entries are saved. Each one becomes a single line: its
            // contents joined with EntryDelimiter by DelimitedString.Join, then
            // Environment.NewLine, so two such entries give two lines.
            foreach (var cachedEntry in provider.Cache)
            {
                if (!cachedEntry.UserDefined)
                {
                    continue;
                }
                sb.Append(DelimitedString.Join(EntryDelimiter,
                                               cachedEntry.GetContents()));
                sb.Append(Environment.NewLine);
            }

            // Without user-defined entries the text is empty, and LoadUserEntries then leaves the
            // cache untouched.
            userDefAttrNode.InnerText = sb.ToString();

            if (userDefAttrNode != null)
            {
                parentNode.AppendChild(userDefAttrNode);
            }
        }

        private void LoadOptions(XmlNode node,
                                 StaticPosNoProvider provider)
        {
            if ((node == null)
                || (provider == null))
            {
                return;
            }

            var optionsXPath = $".//{XmlTags.Options}";
            var optionsNode = node.SelectSingleNode(optionsXPath);

            // A missing options element keeps every option as the provider's constructor set it;
            // when present, each missing attribute takes the same default that AppendOptions
            // leaves out.
            if (optionsNode != null)
            {
                provider.IsEnabled = optionsNode.GetAttributeAsBool(XmlTags.Enabled,
                                                                  false);

                provider.PosNoAttributeName = optionsNode.GetAttributeAsString(XmlTags.Attribute, "");

                provider.AutoNumberNewObjects = optionsNode.GetAttributeAsBool(XmlTags.AssignAutomatically,
                                                                              false);

                provider.KeepUnusedEntries = optionsNode.GetAttributeAsBool(XmlTags.KeepOldNumbers,
                                                                         false);

                provider.ShowPositionNumbers = optionsNode.GetAttributeAsBool(XmlTags.DoDisplay,
                                                                    false);

                provider.LabelAlignment = (Alignment) optionsNode.GetAttributeAsString(XmlTags.Alignment,
                                                                                  (string) Alignment.NorthWest);

                provider.LabelFrameStyle = (FrameShape) optionsNode.GetAttributeAsString(XmlTags.FrameStyle,
                                                                                    (string) FrameShape.Ellipse);
            }
        }

        private void LoadNumberer(XmlNode node,
                                  StaticPosNoProvider provider)
        {
            if ((node == null)
                || (provider == null))
            {
                return;
            }

            var numbererXPath = $".//{XmlTags.Numberer}";
            var numbererNode = node.SelectSingleNode(numbererXPath);

            // Without a numberer element the provider keeps its current NumberGenerator.
            if (numbererNode != null)
            {
                var type = numbererNode.GetAttributeAsString(XmlTags.Type, "");

                INumeralSystem numberer;

                // Only the exact alphabetic type selects the alphabetic numberer; numeric, a
                // missing type or any other value all build a numeric one.
                if (string.Equals(type,
                                  XmlTags.Alphabetic))
                {
                    numberer = new AlphabeticNumberer();
                }
                else
                {
                    // Missing attributes fall back to PrefixPostfixNumericNumberer.Default,
                    // matching what AppendNumberer omits.
                    numberer = new PrefixPostfixNumericNumberer
                    {
                        Prefix = numbererNode.GetAttributeAsString(XmlTags.Prefix, ""),
                        Postfix = numbererNode.GetAttributeAsString(XmlTags.Postfix, ""),
                        StartValue = numbererNode.GetAttributeAsInt(XmlTags.StartNumber,
                                                                     PrefixPostfixNumericNumberer.Default.StartValue),
                        Increment = numbererNode.GetAttributeAsInt(XmlTags.StepSize,
                                                                  PrefixPostfixNumericNumberer.Default.Increment),
                        Digits = numbererNode.GetAttributeAsInt(XmlTags.NumOfZeros,
                                                                       PrefixPostfixNumericNumberer.Default.Digits),
                    };
                }

                provider.NumberGenerator = numberer;
            }
        }

        private void LoadProdCrits(XmlNode node,
                                   StaticPosNoProvider provider)
        {
            if ((node == null)
                || (provider == null))
            {
                return;
            }

            var prodCritXPath = $".//{XmlTags.ProductCriteria}/{XmlTags.Criterion}";
            var prodCritNodes = node.SelectNodes(prodCritXPath);

            // Without criterion nodes the provider's criteria and the cache indices stay as they
            // were.
            if ((prodCritNodes != null)
                && (prodCritNodes.Count > 0))
            {
                // remove default criteria
                while (provider.ProductCriteriaColumnIndices.Length > 1)
                {
                    // Columns are removed from the end until one is left, which the first loaded
                    // criterion then overwrites; a provider with no criterion columns makes the
                    // [0] access below throw, and LoadFromXmlNode returns null.
                    provider.RemoveProductCriterion(provider.ProductCriteriaColumnIndices[provider.ProductCriteriaColumnIndices.Length - 1]);
                }

                var optional = new List<int>();
                for (var i = 0; i < prodCritNodes.Count; ++i)
                {
                    var prodCritNode = prodCritNodes[i];
                    var prodCrit = new ProductCriterion
                    {
                        FieldName = prodCritNode.GetAttributeAsString(XmlTags.Attribute, ""),
                        ColumnHeader = prodCritNode.GetAttributeAsString(XmlTags.Content, ""),
                        IsRequired = prodCritNode.GetAttributeAsBool(XmlTags.Required, false),

                        ColumnWidth = prodCritNode.GetAttributeAsDouble(XmlTags.Width,
                                                                        StaticPosNoProvider.DefaultColumnWidth)
                    };

                    // For example, with three criterion nodes where only the second lacks
                    // required, column [0] is modified, two columns are appended, and just the
                    // second column's index is collected as optional.
                    var isOptionalCrit = !prodCrit.IsRequired;
                    if (i == 0)
                    {
                        provider.ModifyProductCriterion(provider.ProductCriteriaColumnIndices[0],
                                                         prodCrit);
                    }
                    else
                    {
                        provider.AppendProductCriterion(prodCrit);
                    }

                    if (isOptionalCrit)
                    {
                        // The last index is the criterion just placed: after the trimming, index
                        // [0] is also the last one, and appended criteria go to the end.
                        optional.Add(provider.ProductCriteriaColumnIndices[provider.ProductCriteriaColumnIndices.Length - 1]);
                    }
                }

                foreach (var optionalId in optional)
                {
                    // Optional columns are marked through SetProductCriterionRequired once all
                    // criteria are in place.
                    provider.SetProductCriterionRequired(optionalId,
                                         false);
                }

                // The cache's index fields are copied from the provider's column layout as it
                // stands after the rebuild.
                provider.Cache.m_PosNoIndex = provider.PosNoColumnIndex;
                provider.Cache.m_UserDefIndex = provider.UserDefinedColumnIndex;
                provider.Cache.m_MandatoryCriteriaIndexes = provider.RequiredCriteriaColumnIndices;
                provider.Cache.m_OptionalCriteriaIndexes = provider.OptionalCriteriaColumnIndices;
            }
        }

        private void LoadSorting(XmlNode node,
                                 StaticPosNoProvider provider)
        {
            if ((node == null)
                || (provider == null))
            {
                return;
            }

            var sortXPath = $".//{XmlTags.Sorting}";
            var sortNode = node.SelectSingleNode(sortXPath);

            if (sortNode != null)
            {
                var sortCritList = new FlexListSortCriteriaList();
                var loaded = sortCritList.Load(sortNode);
                // If Load reports failure, the provider keeps its existing sort criteria.
                if (loaded)
                {
                    provider.SetSortCriteria(sortCritList);
                }
            }
        }

        private void LoadUserEntries(XmlNode node,
                                     StaticPosNoProvider provider)
        {
            if ((node == null)
                || (provider == null))
            {
                return;
            }

            var userEntriesXPath = $".//{XmlTags.UserDefinedEntries}";
            var userEntriesNode = node.SelectSingleNode(userEntriesXPath);

            if (userEntriesNode == null)
            {
                return;
            }

            var text = userEntriesNode.InnerText;
            // The cache is reset only after confirming there is text, so a missing or empty
            // element keeps any existing entries.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            provider.ResetCache();
            // Trimming and RemoveEmptyEntries drop blank lines, including the line after the last
            // entry's trailing newline from AppendUserDefAttr.
            var data = text.Trim()
                            .Split(new[]
                                   {
                                       Environment.NewLine
                                   },
                                   StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < data.Length; ++i)
            {
                var entry = provider.Cache.CreateEntryAfterCache();
                // The j-th value returned by DelimitedString.Split goes into column j, in the
                // order AppendUserDefAttr joined them from GetContents.
                var values = DelimitedString.Split(data[i],
                                                   EntryDelimiter);
                for (var j = 0; j < values.Length; ++j)
                {
                    entry.SetContent(j,
                                   values[j]);
                }
            }
        }

        /// <summary>
        /// The writer and the loader share this delimiter, so changing it would stop already saved
        /// entry lines from splitting into the same columns.
        /// </summary>
        private static char EntryDelimiter = ';';

        /// <summary>
        /// These strings are the element, attribute and value names of the saved format; the
        /// loaders match them exactly, so changing one means files saved with the old name are no
        /// longer read.
        /// </summary>
        private static class XmlTags
        {
            public static readonly string Section = "section";
            public static readonly string Type = "type";
            public static readonly string PositionNumbers = "position-numbers";

            public static readonly string Options = "options";
            public static readonly string Enabled = "enabled";
            public static readonly string AssignAutomatically = "auto-assign";
            public static readonly string KeepOldNumbers = "keep-old-numbers";
            public static readonly string AssignToExisting = "assign-to-existing";
            public static readonly string Attribute = "attribute";
            public static readonly string Numberer = "numberer";
            public static readonly string Prefix = "prefix";
            public static readonly string Postfix = "postfix";
            public static readonly string StartNumber = "start-no";
            public static readonly string StepSize = "step-size";
            public static readonly string NumOfZeros = "num-of-zeros";
            public static readonly string Alphabetic = "alphabetic";
            public static readonly string Numeric = "numeric";
            public static readonly string ProductCriteria = "product-criteria";
            public static readonly string Criterion = "criterion";
            public static readonly string Content = "content";
            public static readonly string Required = "required";
            public static readonly string Width = "width";
            public static readonly string Sorting = "sorting";
            public static readonly string UserDefinedEntries = "user-defined-entries";
            public static readonly string DoDisplay = "display";
            public static readonly string Alignment = "alignment";
            public static readonly string FrameStyle = "frame-style";
        }
    }
}
