/*
 * Loads an option-dialog definition from XML into a tree of OptionsPage nodes and answers queries
 * over that tree. ReadFromFile and ReadFromStream create a collection and call Load. Load finds
 * each page element of the option-dialog section and builds it recursively, with any nested pages,
 * under a hidden root that wraps OptionsPage.Empty. Each page keeps its own copy of its XML: its
 * attributes, the shared styles, and its non-page children. The enumerator yields only visible
 * non-root pages, and the indexer and FindFirstPageWith search through it. Both return a node
 * wrapping Empty when nothing matches. Page visibility can be set by ident or derived from an
 * OptionsCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
    public class OptionsPageCollection : IEnumerable<ISimpleTreeNode<IOptionsPage>>
    {
        #region Constants and Enums
        /// <summary>
        /// Element and attribute names used in the XPath expressions and attribute reads below.
        /// </summary>
        protected static class XmlTags
        {
            public static string Section = "section";
            public static string Type = "type";
            public static string OptionDialog = "option-dialog";


            public static string Version = "version";
            public static string View = "view";
            public static string Page = "page";
            public static string Styles = "styles";
            public static string Ident = "ident";
            public static string DisplayName = "display-name";
            public static string HelpLinkRef = "help-link-ref";
            public static string Option = "option";
            public static string Group = "group";
            public static string Row = "row";
        }
        #endregion


        #region Public helpers
        /// <summary>
        /// When this is true, the enumerator yields nothing, so every lookup returns the Empty
        /// node.
        /// </summary>
        public bool IsEmpty {
            get {
                return (_rootNode == null)  ||  (_rootNode.Children.Count == 0);
            }
        }
        public ISimpleTreeNode<IOptionsPage> RootNode {
            get {
                return _rootNode;
            }
        }
        /// <summary>
        /// Counts only direct children of the root, so visible nested sub-pages are not included,
        /// and children with null Data are not counted.
        /// </summary>
        public int VisiblePageCount {
            get {
                int count = 0;
                foreach (ISimpleTreeNode<IOptionsPage> node in _rootNode.Children) {
                    if ((node.Data != null)  &&  (node.Data.Visible == true)) {
                        ++count;
                    }
                }
                return count;
            }
        }
        #endregion


        public OptionsPageCollection() {
            
        }

        #region Public methods
        /// <summary>
        /// Returns an empty collection for a null or empty file name, and null if opening the file
        /// throws. The bool result of Load is not checked, so a document that fails part-way still
        /// produces a collection with the pages added before the failure.
        /// </summary>
        public static OptionsPageCollection ReadFromFile(string fileName) {
            try {
                var defs = new OptionsPageCollection();
                if (string.IsNullOrEmpty(fileName) == false) {
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
                        defs.Load(stream);
                    }
                }
                return defs;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsViewDefinition.ReadFromFile: "+e.Message);
            }
            return null;
        }

        /// <summary>
        /// Same contract as ReadFromFile. The stream is read but not disposed, so the caller still
        /// owns it.
        /// </summary>
        public static OptionsPageCollection ReadFromStream(Stream stream) {
            try {
                var defs = new OptionsPageCollection();
                if (stream != null) {
                    defs.Load(stream);
                }
                return defs;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsViewDefinition.ReadFromStream: "+e.Message);
            }
            return null;
        }

        /// <summary>
        /// Adds the page as a direct child of the root, not under another page, and returns null
        /// for a null page.
        /// </summary>
        public ISimpleTreeNode<IOptionsPage> Add(IOptionsPage page) {
            var newNode = (page == null  ||  RootNode == null) ? null : RootNode.AddChild(page);
            return newNode;
        }

        /// <summary>
        /// Gets the tree node for the page with the given ident. If no page with the given ident exists,
        /// an empty tree node with Data equal to OptionsPage.Empty is returned.
        /// </summary>
        public ISimpleTreeNode<IOptionsPage> this[string ident] {
            get {
                // A null or empty ident gets a new node wrapping the shared Empty page, so callers
                // can read Data without a null check.
                if (string.IsNullOrEmpty(ident)) {
                    return new SimpleTreeNode<IOptionsPage>(OptionsPage.Empty);
                }
                try {
                    // Searches only what the enumerator yields, so hidden pages are never found.
                    // The match is case-sensitive and ordinal, unlike SetVisibilityFor, and with
                    // duplicate idents the first page enumerated wins.
                    foreach (ISimpleTreeNode<IOptionsPage> node in this) {
                        if (node.Data == null) {
                            continue;
                        }
                        if (string.Equals(ident, node.Data.Ident, StringComparison.Ordinal) == true) {
                            return node;
                        }
                    }
                }
                catch (Exception e) {
                    Trace.WriteLine("Exception in OptionsPageCollection[ident]: "+e.Message);
                }
                return new SimpleTreeNode<IOptionsPage>(OptionsPage.Empty);
            }
        }

        /// <summary>
        /// Iterates through all pages and checks if they contain an option with the given option ident 
        /// (e.g. Internal_BuildPdf_DrawingName_Visible). The ident check could be optimized for performance,
        /// but in this case it's probably not worth the effort because the number of pages is low anyway.
        /// </summary>
        /// <param name="option"></param>
        public ISimpleTreeNode<IOptionsPage> FindFirstPageWith(IOption option) {
            // Matching goes through OptionsPageInfo.Contains, which uses a prefix test, so the
            // ident "A.B" also matches a page whose cell has option "A.BC". Hidden pages are
            // skipped.
            if (option == null  ||  string.IsNullOrEmpty(option.Ident)) {
                return new SimpleTreeNode<IOptionsPage>(OptionsPage.Empty);
            }
            try {
                foreach (ISimpleTreeNode<IOptionsPage> node in this) {
                    if (node.Data == null  ||  node.Data.InnerXmlNode == null) {
                        continue;
                    }
                    if (OptionsPageInfo.Contains(node.Data.InnerXmlNode, option.Ident) == true) {
                        return node;
                    }
                }
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageCollection.FindFirstPageWith: "+e.Message);
            }
            return new SimpleTreeNode<IOptionsPage>(OptionsPage.Empty);
        }

        public IEnumerator<ISimpleTreeNode<IOptionsPage>> GetEnumerator() {
            if (IsEmpty) {
                yield break;
            }
            // The enumeration of the root node can include the root itself, so it is skipped
            // explicitly, together with nodes without data and hidden pages.
            foreach (ISimpleTreeNode<IOptionsPage> node in _rootNode) {
                if (node.IsRoot == true) {
                    continue;
                }
                if (node.Data == null) {
                    continue;
                }
                if (node.Data.Visible == false) {
                    continue;
                }
                yield return node;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Sets the visibility property on all pages with the specified ident to the specified value.
        /// </summary>
        public void SetVisibilityFor(string pageIdent, bool visible) {
            try {
                // This should usually be only one page.
                foreach (ISimpleTreeNode<IOptionsPage> node in _rootNode) {
                    if (node.Data == null) {
                        continue;
                    }
                    if (string.Equals(node.Data.Ident, pageIdent, StringComparison.OrdinalIgnoreCase) == true) {
                        node.Data.Visible = visible;
                    }
                }
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageCollection.SetVisibilityFor: "+e.Message);
            }
        }

        /// <summary>
        /// Updates the Visible properties of the pages based on the visibility
        /// properties of the contained options.
        /// </summary>
        public void UpdatePageVisibilityBasedOn (OptionsCollection options) {
            if (options == null) {
                return;
            }
            try {
                // The root's Empty page has a null InnerXmlNode, so the check below skips it and
                // the shared sentinel is never changed here.
                foreach (ISimpleTreeNode<IOptionsPage> node in _rootNode) {
                    if (node.Data == null  ||  node.Data.InnerXmlNode == null) {
                        continue;
                    }
                    // Any earlier visibility, including one set by SetVisibilityFor, is
                    // overwritten. A page whose fragment references no qualifying option ends up
                    // hidden.
                    bool showPage = false;

                    // Selects elements with an option attribute below row or group children of the
                    // page, either directly or inside page-body. For example, <page><row><cell
                    // option="A.B"/></row></page> selects the cell.
                    string xPath = "./row//*[@option] | ./group//*[@option] | ./page-body/row//*[@option] | ./page-body/group//*[@option]";
                    XmlNodeList nodes = node.Data.InnerXmlNode.SelectNodes(xPath);
                    foreach (XmlNode xmlNode in nodes) {
                        var ident = xmlNode.GetAttributeAsString(OptionsPageCollection.XmlTags.Option, string.Empty);
                        // Options whose ident starts with "Internal" never keep a page shown, so a
                        // page that references only such options becomes hidden.
                        if (ident != null  &&  ident.StartsWith("Internal")) {
                            continue;
                        }
                        var option = options[ident];
                        // One visible option is enough to show the page. A NullOption result also
                        // keeps the page shown.
                        if (option.Visible || option is NullOption) {
                            showPage = true;
                            break;
                        }
                    }
                    node.Data.Visible = showPage;
                }
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageCollection.UpdatePageVisibilityBasedOn: "+e.Message);
            }
        }
        #endregion


        #region Private methods
        /// <summary>
        /// Returns false if the document load reports failure, and false on any exception, which is
        /// traced rather than thrown.
        /// </summary>
        private bool Load (Stream stream) {
            try {
                var document = new XmlDocument();
                bool encodingOk;
                if (document.Load(stream, out encodingOk) == false) {
                    return false;
                }
                // Takes the first styles element found under any section whose type is
                // option-dialog. It may be null, and then pages get no styles copy.
                string xPathSection = $"//{OptionsPageCollection.XmlTags.Section}[@{OptionsPageCollection.XmlTags.Type}='{OptionsPageCollection.XmlTags.OptionDialog}']/{OptionsPageCollection.XmlTags.Styles}";
                XmlNode stylesNode = document.SelectSingleNode(xPathSection);
                
                // Only page elements that are direct children of the section are handled here.
                // Pages nested inside pages are reached through recursion.
                xPathSection = $"//{OptionsPageCollection.XmlTags.Section}[@{OptionsPageCollection.XmlTags.Type}='{OptionsPageCollection.XmlTags.OptionDialog}']/{OptionsPageCollection.XmlTags.Page}";
                XmlNodeList nodes = document.SelectNodes(xPathSection);
                foreach (XmlNode node in nodes) {
                    // The first page that fails stops the load, but pages added before it stay in
                    // the tree.
                    if (CreateAndAppendPageFromXmlDefinition(_rootNode, node, stylesNode) == false) {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageCollection.Load: "+e.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns false for a null node or a missing ident, which aborts the whole load. The tree
        /// node is added before its children are processed, so after a failure deeper down a partly
        /// built page remains attached.
        /// </summary>
        private bool CreateAndAppendPageFromXmlDefinition (ISimpleTreeNode<IOptionsPage> parentNode, XmlNode xmlNode, XmlNode stylesNode) {
            if (xmlNode == null) {
                return false;
            }
            try {
                string ident = xmlNode.GetAttributeAsString(OptionsPageCollection.XmlTags.Ident, string.Empty);
                if (string.IsNullOrEmpty(ident) == true) {
                    return false;
                }
                // CloneNode(false) copies the element with its attributes but without children.
                // Body content is appended below, so the page's fragment does not include its
                // nested pages.
                var page = new OptionsPage(ident) {
                    DisplayName = xmlNode.GetAttributeAsString(OptionsPageCollection.XmlTags.DisplayName, string.Empty), 
                    HelpLinkRef = xmlNode.GetAttributeAsString(OptionsPageCollection.XmlTags.HelpLinkRef, string.Empty), 
                    InnerXmlNode = xmlNode.CloneNode(false)
                };
                if (stylesNode != null) {
                    // Each page gets its own deep copy of the styles, placed before its body
                    // content.
                    page.InnerXmlNode.AppendChild(stylesNode.CloneNode(true));
                }

                ISimpleTreeNode<IOptionsPage> node = parentNode.AddChild(page);
                foreach (XmlNode childNode in xmlNode.ChildNodes) {
                    // The comparison uses LocalName, so a namespace prefix does not matter. Text
                    // and comment nodes go to the else branch and are copied along with the
                    // elements.
                    if (childNode.LocalName == OptionsPageCollection.XmlTags.Page) {
                        if (CreateAndAppendPageFromXmlDefinition(node, childNode, stylesNode) == false) {
                            return false;
                        }
                    }
                    else {
                        page.InnerXmlNode.AppendChild(childNode.CloneNode(true));
                    }
                }
                return true;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in OptionsPageCollection.CreateAndAppendPageFromXmlDefinition: "+e.Message);
            }
            return false;
        }
        #endregion


        /// <summary>
        /// Hidden root wrapping the shared Empty page. Every loaded or added page sits below it.
        /// </summary>
        private ISimpleTreeNode<IOptionsPage> _rootNode = new SimpleTreeNode<IOptionsPage>(OptionsPage.Empty);
    }
}
