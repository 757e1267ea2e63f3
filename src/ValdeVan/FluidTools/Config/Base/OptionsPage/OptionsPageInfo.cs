/*
 * Static helpers that query a page's XML fragment, such as OptionsPage.InnerXmlNode. They check
 * whether the page references an option, gather enabled and visible criteria by option prefix, map
 * cells to the options they enable or disable for given values, and list option idents under a
 * prefix. Each method runs an XPath over the node and catches exceptions, traces them, and returns
 * false, null or what it built so far instead of throwing. The class is abstract and every member
 * shown is static.
 */
using System;
using System.Collections.Generic;
using ValdeVan.Common.Extensions;
using System.Diagnostics;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
    public abstract class OptionsPageInfo
    {
        #region Constants and Enums
        /// <summary>
        /// Only some of these names are used. The other queries write their element and attribute
        /// names as literals.
        /// </summary>
        protected static class XmlTags
        {
            public static string Ident          = "ident";
            public static string DisplayName    = "display-name";
            public static string HelpLinkRef    = "help-link-ref";
            public static string Option         = "option";
            public static string Page           = "page";
            public static string Group          = "group";
            public static string Row            = "row";
        }
        #endregion

        #region Public static methods
        /// <summary>
        /// Checks whether the provided 'page' XML node contains any cells with the specified 'option'.
        /// </summary>
        public static bool Contains (XmlNode pageXmlNode, string option) {
            // A null or empty option returns false without running a query.
            if (string.IsNullOrEmpty(option) == true) {
                return false;
            }
            if (pageXmlNode == null) {
                return false;
            }
            try {
                // Prefix match: "A.B" also matches "A.BC". The option is inserted into the quoted
                // XPath literal as is, so an apostrophe in it makes the expression invalid, and
                // that exception is caught and reported as false. A leading // starts the search
                // at the root of the tree that pageXmlNode belongs to.
                string xPath = $"//*[starts-with(@{OptionsPageInfo.XmlTags.Option},'{option}')]";
                XmlNode node = pageXmlNode.SelectSingleNode(xPath);
                if (node != null) {
                    return true;
                }
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageInfo.Contains: "+e.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns the text after the last dot, or "" when there is no dot. For example,
        /// "Edit.ShowOptions.AddInfoOption1" gives "AddInfoOption1", and "A." gives "".
        /// </summary>
        public static string ExtractOptionIdentLeaf (string ident) {
            string identLeaf = "";
            if (string.IsNullOrEmpty(ident) == false  &&  ident.Contains(".") == true) {
                identLeaf = ident.Substring(ident.LastIndexOf('.') + 1);
            }
            return identLeaf;
        }

        /// <summary>
        /// Creates a two-dimensional dictionary of all 'cell' elements taken from 'pageXmlNode' that
        /// have an 'option' and 'enabled' attribute set, in which the key is the option in the
        /// 'option' attribute without the leaf.
        /// For instance:
        /// &lt;cell option="Edit.ShowOptions.AddInfoOption1" enabled="OtherTab.OptionA"/&gt;
        /// has a key "Edit.ShowOptions" and stores the grabbed info as { "OtherTab.OptionA" }.
        /// </summary>
        public static Dictionary<string, List<EnabledMappingCriterion>> CollectOptionMappingForEnabledProperty (XmlNode pageXmlNode) {
            try {
                var dict = new Dictionary<string, List<EnabledMappingCriterion>>();

                // In XPath, a comparison on a missing attribute is false, so cells without an
                // enabled attribute are excluded, as are cells whose value is exactly 'true' or
                // 'false'.
                string xPath = "//cell[@enabled != 'true' and @enabled != 'false']";
                XmlNodeList nodes = pageXmlNode.SelectNodes(xPath);

                foreach (XmlNode node in nodes) {
                    var sourceIdent = node.GetAttributeAsString(OptionsPageInfo.XmlTags.Option, string.Empty);
                    if (string.IsNullOrEmpty(sourceIdent)) {
                        continue;
                    }
                    var mappingText = node.GetAttributeAsString("enabled", string.Empty);
                    if (string.IsNullOrEmpty(mappingText)) {
                        continue;
                    }
                    // Cells whose text cannot be parsed into a criterion are skipped.
                    var mapping = EnabledMappingCriterion.Create(sourceIdent, mappingText);
                    if (mapping == null) {
                        continue;
                    }
                    var key = mapping.Ident;
                    // The key is the criterion's Ident without its last segment. For example,
                    // "Edit.ShowOptions.AddInfoOption1" gives "Edit.ShowOptions", and an ident
                    // without a dot is used whole.
                    if (key.Contains("."))
                        key = key.Substring(0, key.LastIndexOf('.'));
                    if (dict.ContainsKey(key))
                        dict[key].Add(mapping);
                    else
                        dict.Add(key, new List<EnabledMappingCriterion>() { mapping });

                    // The same criterion object is filed a second time under the prefix of its
                    // LeftIdent. It can therefore sit in two lists, or twice in one list when both
                    // prefixes are equal.
                    var slaveKey = mapping.LeftIdent;
                    if (!string.IsNullOrEmpty(mapping.LeftIdent)) {
                        if (slaveKey.Contains("."))
                            slaveKey = slaveKey.Substring(0, slaveKey.LastIndexOf('.'));
                        if (dict.ContainsKey(slaveKey))
                            dict[slaveKey].Add(mapping);
                        else
                            dict.Add(slaveKey, new List<EnabledMappingCriterion>() { mapping });
                    }
                }
                // A null pageXmlNode throws inside the try, so the result is null rather than an
                // empty dictionary.
                return dict;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageInfo.CollectOptionMappingForEnabledProperty: "+e.Message);
            }
            return null;
        }

        /// <summary>
        /// Creates a two-dimensional dictionary of all 'option' elements taken from 'pageXmlNode' that
        /// have an 'ident' and 'visible' attribute set.
        /// </summary>
        public static Dictionary<string, List<EnabledMappingCriterion>> CollectOptionMappingForVisibleProperty (XmlNode pageXmlNode) {
            try {
                var dict = new Dictionary<string, List<EnabledMappingCriterion>>();

                // Same shape as the enabled variant, but it reads option elements under
                // option-mapping, using their ident and visible attributes instead of cell
                // attributes.
                string xPath = "//option-mapping/option[@visible != 'true' and @visible != 'false']";
                XmlNodeList nodes = pageXmlNode.SelectNodes(xPath);

                foreach (XmlNode node in nodes) {
                    var sourceIdent = node.GetAttributeAsString("ident", string.Empty);
                    if (string.IsNullOrEmpty(sourceIdent)) {
                        continue;
                    }
                    var mappingText = node.GetAttributeAsString("visible", string.Empty);
                    if (string.IsNullOrEmpty(mappingText)) {
                        continue;
                    }
                    var mapping = EnabledMappingCriterion.Create(sourceIdent, mappingText);
                    if (mapping == null) {
                        continue;
                    }
                    var key = mapping.Ident;
                    if (key.Contains("."))
                        key = key.Substring(0, key.LastIndexOf('.'));
                    if (dict.ContainsKey(key))
                        dict[key].Add(mapping);
                    else
                        dict.Add(key, new List<EnabledMappingCriterion>() { mapping });

                    var slaveKey = mapping.LeftIdent;
                    if (!string.IsNullOrEmpty(mapping.LeftIdent)) {
                        if (slaveKey.Contains("."))
                            slaveKey = slaveKey.Substring(0, slaveKey.LastIndexOf('.'));
                        if (dict.ContainsKey(slaveKey))
                            dict[slaveKey].Add(mapping);
                        else
                            dict.Add(slaveKey, new List<EnabledMappingCriterion>() { mapping });
                    }
                }
                return dict;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageInfo.CollectOptionMappingForVisibleProperty: "+e.Message);
            }
            return null;
        }

        /// <summary>
        /// Goes through 'pageXmlNode' and grabs all 'cell' element with attributes 'enable' and 'disable', parses
        /// them to activation specifications and maps their options to those specifications.
        /// </summary>
        public static Dictionary<string, OptionActivationInfo> DetermineActivationOptionMapping (XmlNode pageXmlNode) {
            // Stays null until a cell yields parsed info, so callers get null both when nothing
            // matches and when the first query throws. It is declared outside the try, so an
            // exception part-way still returns the entries built so far.
            Dictionary<string, OptionActivationInfo> mapping = null;
            try {
                string xPath = "//cell[@enable or @disable]";
                XmlNodeList nodes = pageXmlNode.SelectNodes(xPath);
                foreach (XmlNode node in nodes) {
                    var optionIdent = node.GetAttributeAsString("option", string.Empty);
                    if (string.IsNullOrEmpty(optionIdent)) {
                        continue;
                    }

                    var enableInfoStr = node.GetAttributeAsString("enable", string.Empty);
                    // A missing attribute reads as an empty string, which ParseActivationInfo
                    // turns into null.
                    var enableInfo = ParseActivationInfo(enableInfoStr);
                    var disableInfoStr = node.GetAttributeAsString("disable", string.Empty);
                    var disableInfo = ParseActivationInfo(disableInfoStr);

                    if (enableInfo != null  ||  disableInfo != null) {
                        if (mapping == null) {
                            mapping = new Dictionary<string, OptionActivationInfo>();
                        }
                        // A later cell with the same option ident replaces the earlier entry.
                        // Outer keys keep their case, while inner idents are lowercased by the
                        // parser.
                        mapping[optionIdent] = new OptionActivationInfo() {OptionsToEnable = enableInfo, OptionsToDisable = disableInfo};
                    }
                }
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageInfo.DetermineActivationOptionMapping: "+e.Message);
            }
            return mapping;
        }

        /// <summary>
        /// Goes through 'pageXmlNode' and compiles a list of options that will be needed for calculations of
        /// 'option'. This are all idents of options starting with 'option'. For instance all idents starting
        /// with "Drawing.Edit.ShowOptions.CustomInfoLegend." if 'option' is "Drawing.Edit.ShowOptions.CustomInfoLegend.RowColumn.Value".
        /// </summary>
        public static List<string> CollectAllUsedOptionIdentifiersForOption (XmlNode pageXmlNode, string option) {
            // The result is never null: an empty option or a failed query gives an empty list.
            var idents = new List<string>();
            try {
                if (string.IsNullOrEmpty(option) == false) {
                    // Matches the option exactly or followed by a dot. "A.B" matches "A.B" and
                    // "A.B.C" but not "A.BC". Results come in document order and duplicates are
                    // kept.
                    string xPath = $"//cell[@option='{option}' or starts-with(@option,'{option}.')]";
                    XmlNodeList nodes = pageXmlNode.SelectNodes(xPath);
                    foreach (XmlNode node in nodes) {
                        idents.Add(node.GetAttributeAsString("option", string.Empty));
                    }
                }
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageInfo.CollectAllUsedOptionIdentifiersForOption: "+e.Message);
            }
            return idents;
        }
        #endregion


        /// <summary>
        /// Either dictionary may be null when its attribute is absent or cannot be parsed. Keys are
        /// lowercased option idents, and values are the raw strings after the colon.
        /// </summary>
        public class OptionActivationInfo {
            public Dictionary<string, List<string>> OptionsToEnable { get; set; }
            public Dictionary<string, List<string>> OptionsToDisable { get; set; }
        }

        #region Private static methods
        /// <summary>
        /// Parses an activation info string in the format "ident1:true,false;ident2:true"
        /// </summary>
        private static Dictionary<string, List<string>> ParseActivationInfo(string activationInfoString) {
            // Returns null for empty input, and also when no entry parses.
            if (string.IsNullOrEmpty(activationInfoString)) {
                return null;
            }
            Dictionary<string, List<string>> res = null;
            try {
                char[] delimiters = ";".ToCharArray();
                // Example: "a:true,false;B:1" gives {"a": ["true","false"], "b": ["1"]}. Empty
                // segments from ";;" are dropped.
                string[] splittedInfo = activationInfoString.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                foreach(string info in splittedInfo) {
                    delimiters = ":".ToCharArray();
                    string[] infoParts = info.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                    // Entries that do not split into exactly two non-empty parts are ignored, for
                    // example "a", "a:" or "a:b:c".
                    if (infoParts.Length == 2) {
                        // Lowercased with invariant culture, so callers must lowercase idents
                        // before looking them up.
                        string ident = infoParts[0].ToLowerInvariant();
                        delimiters = ",".ToCharArray();
                        string[] activationValues = infoParts[1].Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                        if (activationValues.Length > 0) {
                            if (res == null) {
                                res = new Dictionary<string, List<string>>();
                            }
                            // Values are not trimmed, so "a: x" stores " x". A repeated ident
                            // replaces its earlier list.
                            res[ident] = new List<string>(activationValues);
                        }
                    }
                }
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageInfo.ParseActivationInfo: "+e.Message);
            }
            return res;
        }
        #endregion
    }
}
