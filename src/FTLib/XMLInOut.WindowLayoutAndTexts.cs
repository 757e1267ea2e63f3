/*
 * Reads and writes two kinds of XML for the program: window layout files, plain or
 * gzip-compressed, and multilingual string tables. A layout is built by _f4864_, which uses
 * _f4867_ for each docking panel. It is loaded by _f4868_, which opens the file through _f4839_,
 * decodes panels with _f4869_, returns projects and windows through out lists, and writes panel,
 * dock and main-window settings straight into Options.ProgramOptions. String tables are written by
 * _f486a_ through the shared output writer and its helpers _f486b_ and _f486c_, then reformatted
 * with regular expressions; _f486d_ reads them back through the shared input reader into
 * per-language dictionaries. Because input and output are instance fields, reads and writes on one
 * instance must not overlap, and program_name and file_version are both written into layouts and
 * replaced when one is loaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;
namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Gives a component a parameter list when its _f3406_ has none, meaning the list is null
        /// or has no entries. The class is looked up first by alias using component.Name, then by
        /// _f3406_.MoName, and CopyParamList of the first class found is assigned. A null component
        /// or _f3406_, or a component that already has at least one parameter, is left unchanged.
        /// Any exception from the lookups is swallowed, so the caller never sees a failure.
        /// </summary>
        private void _f4838_(FTComponent component)
        {
            try
            {
                if (component != null && component._f3406_ != null)
                {
                    if (component._f3406_.Parameter == null || component._f3406_.Parameter.Count < 1)
                    {
                        FTKB.FTClass comp_class_desc = null;
                        if (component.Name != null)
                        {
                            comp_class_desc = _f12fb_.GetClassByAlias(component.Name);
                        }
                        // This is reached both when Name is null and when the alias lookup found
                        // nothing, so MoName serves as the fallback key.
                        if (comp_class_desc == null)
                        {
                            comp_class_desc = _f12fb_.GetClass(component._f3406_.MoName);
                        }
                        // If neither lookup finds a class, the parameter list stays null or empty.
                        if (comp_class_desc != null)
                        {
                            component._f3406_.Parameter = comp_class_desc.CopyParamList();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens a layout file, plain or gzip-compressed, and returns the parsed document, or null
        /// on any failure. On success the creator and version attributes of the root replace
        /// program_name and file_version, but only when they are present and non-empty.
        /// </summary>
        private XmlDocument _f4839_(string filename)
        {
            try
            {
                XmlDocument document = null;
                // The using block releases the raw file stream whether loading ends normally or
                // throws.
                using (Stream fileStream = File.OpenRead(filename))
                {
                    Stream st = fileStream;
                    bool compressed = false;
                    // Compression is decided by IsGZipStream on the raw file stream before any wrapper
                    // is created, so plain and compressed layouts share one loader.
                    if (IsGZipStream(fileStream))
                    {
                        compressed = true;
                    }
                    if (compressed)
                    {
                        // With leaveOpen false, the gzip wrapper owns the file stream, and closing
                        // the wrapper closes the file stream as well.
                        st = new System.IO.Compression.GZipStream(fileStream,
                            System.IO.Compression.CompressionMode.Decompress, false);
                        compressed = true;
                    }
                    document = new XmlDocument();
                    document.Load(st);
                    // Only the gzip wrapper needs closing here; in the plain case st is the file
                    // stream itself, which the using block releases.
                    if (compressed)
                    {
                        if (st != null)
                            st.Close();
                        if (st != null)
                            st.Dispose();
                    }
                }
                // Child 0 is expected to be the XML declaration that _f4864_ writes, which makes
                // child 1 the root element. A missing attribute gives null through ?. and leaves
                // the current field value in place.
                string creator = document.ChildNodes[1].Attributes["creator"]?.Value;
                string version = document.ChildNodes[1].Attributes["version"]?.Value;
                if (!string.IsNullOrEmpty(creator))
                    this.program_name = creator;
                if (!string.IsNullOrEmpty(version))
                    this.file_version = version;
                return document;
            }
            catch
            {
            }
            // Reached after any exception, such as an unreadable file, invalid XML or a document
            // whose second child is not an element with attributes.
            return null;
        }

        public bool _f4852_(string filename, string title)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Reads a titled properties block and returns it, or null if no block is found or an error
        /// occurs. The block is an _f459a_ element whose _f4576_ attribute equals _f461f_. Its
        /// _f48c2_ attribute becomes the Title, and each non-blank text node that follows is passed
        /// to _f4849_ of the new Properties.
        /// </summary>
        public XMLInOut._c270_.Properties _f4853_(string filename)
        {
            try
            {
                XMLInOut._c270_.Properties properties = null;
                // With a null filename, the reader already held in input is used as it is and left
                // open afterwards. With a filename, a new reader is opened and then closed at the
                // end, and null is returned if opening fails.
                if (filename != null)
                {
                    if (!OpenInput(filename))
                        return null;
                }
                try
                {
                    while (input.Read())
                    {
                        if (input.NodeType == XmlNodeType.Element)
                        {
                            // The _f4576_ attribute is read with "" as the fallback, so an element
                            // without that attribute does not match.
                            if (input.Name == _f459a_ &&
                                ReadString(_f4576_, "") == _f461f_)
                            {
                                // Properties is created only for a matching element that has
                                // attributes. A non-blank text node met before such an element
                                // finds properties null, the exception is caught below, and the
                                // result becomes null.
                                if (input.HasAttributes)
                                {
                                    string title = ReadString(_f48c2_, null);

                                    properties = new XMLInOut._c270_.Properties();
                                    properties.Title = title;

                                    // A self-closing element has no content, so reading stops with
                                    // only the title set.
                                    if (input.IsEmptyElement)
                                        break;
                                }
                            }
                        }
                        else if (input.NodeType == XmlNodeType.Text)
                        {
                            // ReadContentAsString moves the reader past the text, so the
                            // EndElement test below sees the node that follows the text rather
                            // than the text itself.
                            string text = input.ReadContentAsString();
                            if (!string.IsNullOrWhiteSpace(text))
                            {
                                properties._f4849_(text);
                            }
                        }
                        // The first end tag of any element ends the scan, so only content up to
                        // the first closing tag is collected.
                        if (input.NodeType == XmlNodeType.EndElement)
                        {
                            break;
                        }
                    }
                }
                catch
                {
                    // A read error discards the partly built result instead of returning it.
                    properties = null;
                }
                if (filename != null)
                {
                    input.Close();
                    input = null;
                }
                return properties;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Builds the layout document in memory and, when filename is non-null, saves it either
        /// plain or gzip-compressed. It returns true even when nothing is saved because filename is
        /// null, and false only when building or saving throws. The root carries program_name and
        /// file_version, and every section is an _f459a_ element identified by its _f4576_ value.
        /// _f4868_ matches these same literal kind strings, so renaming a kind on one side stops it
        /// from loading.
        /// </summary>
        public bool _f4864_(string filename, List<string> projects,
            List<XMLInOut.LayoutWindow> windows, bool compress)
        {
            try
            {
                XmlDocument document;
                XmlDeclaration xmlDeclaration;
                document = new XmlDocument();
                xmlDeclaration =
                    document.CreateXmlDeclaration("1.0", "utf-8", null);
                document.AppendChild(xmlDeclaration);

                XmlElement root, section, item;
                root = document.CreateElement("fluidtools-window-layout");
                root.SetAttribute(_f4596_, program_name);
                root.SetAttribute(_f4597_, file_version);
                document.AppendChild(root);

                section = document.CreateElement(_f459a_);
                section.SetAttribute(_f4576_, "projects");
                // Projects are written in list order, and duplicates or empty paths are written as
                // given; a null list throws and makes the method return false.
                foreach (string project in projects)
                {
                    item = document.CreateElement(_f4614_);
                    item.SetAttribute(_f45ee_, project);
                    section.AppendChild(item);
                }
                root.AppendChild(section);

                section = document.CreateElement(_f459a_);
                section.SetAttribute(_f4576_, "windows");
                // Each window becomes one _f4614_ item. Optional attributes are left out at their
                // default values, so the loader's defaults apply: zero for _f1a5b_ and _f1a5c_,
                // false for minimized, maximized and topmost, and show-index only when it is
                // greater than zero.
                foreach (XMLInOut.LayoutWindow window in windows)
                {
                    item = document.CreateElement(_f4614_);
                    item.SetAttribute(_f45ee_, window.file);
                    item.SetAttribute(_f4523_, window.position.X.ToString());
                    item.SetAttribute(_f4526_, window.position.Y.ToString());
                    item.SetAttribute(_f4554_, window.size.Width.ToString());
                    item.SetAttribute(_f4555_, window.size.Height.ToString());
                    if (window._f1a5b_ != 0)
                        item.SetAttribute(_f458a_, window._f1a5b_.ToString());
                    if (window._f1a5c_ != 0)
                        item.SetAttribute(_f458b_, window._f1a5c_.ToString());
                    if (window.minimized)
                        item.SetAttribute("minimized", "true");
                    if (window.maximized)
                        item.SetAttribute("maximized", "true");
                    // Zoom is always written, so the loader's default of 100 applies only to files
                    // that lack the attribute.
                    item.SetAttribute("zoom", window.zoom.ToString());
                    if (window._f2229_ > 0)
                        item.SetAttribute("show-index", window._f2229_.ToString());
                    if (window.topmost)
                        item.SetAttribute("topmost", "true");
                    section.AppendChild(item);
                }
                root.AppendChild(section);

                section = document.CreateElement(_f459a_);
                section.SetAttribute(_f4576_, "component-library");
                _f4867_(section,
                    Options.ProgramOptions.ComponentLibraryDock,
                    Options.ProgramOptions.ComponentLibraryTopMost,
                    Options.ProgramOptions.ComponentLibraryWindow);
                // rect-size is the only attribute this panel has beyond the shared ones that
                // _f4867_ writes, and _f4868_ reads it back only for the component-library kind.
                section.SetAttribute("rect-size", Options.ProgramOptions.ComponentLibrarySymbolSize.Value.ToString());
                root.AppendChild(section);

                section = document.CreateElement(_f459a_);
                section.SetAttribute(_f4576_, "project-tree");
                _f4867_(section,
                    Options.ProgramOptions.ProjectTreeDock,
                    Options.ProgramOptions.ProjectTreeTopMost,
                    Options.ProgramOptions.ProjectTree);
                root.AppendChild(section);

                section = document.CreateElement(_f459a_);
                section.SetAttribute(_f4576_, "object-browser");
                _f4867_(section,
                    Options.ProgramOptions.ObjectBrowserTreeDock,
                    Options.ProgramOptions.ObjectBrowserTreeTopMost,
                    Options.ProgramOptions.ObjectBrowserTree);
                root.AppendChild(section);

                section = document.CreateElement(_f459a_);
                section.SetAttribute(_f4576_, "main-window");
                // Unlike the panels, the main window always writes maximized as "true" or "false",
                // which bool.TryParse accepts on load.
                section.SetAttribute("maximized", Options.ProgramOptions.WindowMaximized.Value ? "true" : "false");
                section.SetAttribute(_f4523_, Options.ProgramOptions.Window.Value.Location.X.ToString());
                section.SetAttribute(_f4526_, Options.ProgramOptions.Window.Value.Location.Y.ToString());
                section.SetAttribute(_f4554_, Options.ProgramOptions.Window.Value.Size.Width.ToString());
                section.SetAttribute(_f4555_, Options.ProgramOptions.Window.Value.Size.Height.ToString());
                root.AppendChild(section);

                section = document.CreateElement(_f459a_);
                section.SetAttribute(_f4576_, "left-dock");
                section.SetAttribute(_f4554_, Options.ProgramOptions.LeftDockWidth.Value.ToString());
                section.SetAttribute("tab", Options.ProgramOptions.LeftDockActiveTab.Value.ToString());
                root.AppendChild(section);

                section = document.CreateElement(_f459a_);
                section.SetAttribute(_f4576_, "right-dock");
                section.SetAttribute(_f4554_, Options.ProgramOptions.RightDockWidth.Value.ToString());
                section.SetAttribute("tab", Options.ProgramOptions.RightDockActiveTab.Value.ToString());
                root.AppendChild(section);

                // A null filename builds the document but writes nothing.
                if (filename != null)
                {
                    if (!compress)
                        document.Save(filename);
                    else
                    {
                        // FileMode.Create truncates any existing file before the compressed data
                        // is written.
                        using (FileStream fileStream = new System.IO.FileStream(filename,
                            System.IO.FileMode.Create, System.IO.FileAccess.Write)
                        )
                        {
                            // The nested using statements dispose the gzip stream before the file
                            // stream, so the compressed data is flushed before the file closes.
                            using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(fileStream,
                                System.IO.Compression.CompressionMode.Compress)
                            )
                            {
                                document.Save(gzip);
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Writes the shared panel attributes. Dock is encoded as _f4523_ for "Left", _f4525_ for
        /// "Right" and _f4537_ for any other value, including null. Topmost is written only when
        /// true, followed by the rectangle as the same four position and size attributes used for
        /// windows. _f4869_ decodes these with the same constants, so the two methods must change
        /// together. An exception leaves the section with whatever attributes were already set and
        /// is swallowed.
        /// </summary>
        private static void _f4867_(XmlElement section, ValdeVan.FluidTools.Config.Base.Options.StringOption Dock,
            ValdeVan.FluidTools.Config.Base.Options.BooleanOption TopMost, ValdeVan.FluidTools.Config.Base.Options.RectangleOption Rect)
        {
            try
            {
                if (Dock.Value == "Left")
                {
                    section.SetAttribute("dock", _f4523_);
                }
                else if (Dock.Value == "Right")
                {
                    section.SetAttribute("dock", _f4525_);
                }
                else
                {
                    section.SetAttribute("dock", _f4537_);
                }
                if (TopMost.Value)
                {
                    section.SetAttribute("topmost", _f4516_);
                }
                // The constant used for the Left dock value is also the X attribute name; the two
                // sit in different attributes, so they do not collide.
                section.SetAttribute(_f4523_, Rect.Value.Location.X.ToString());
                section.SetAttribute(_f4526_, Rect.Value.Location.Y.ToString());
                section.SetAttribute(_f4554_, Rect.Value.Size.Width.ToString());
                section.SetAttribute(_f4555_, Rect.Value.Size.Height.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads a layout written by _f4864_. Projects and windows come back through the out lists,
        /// while panel, dock and main-window sections are written straight into
        /// Options.ProgramOptions in file order, and unknown kinds are ignored. The out lists are
        /// created before any check, so callers always get lists back, empty on early failure.
        /// False is returned for a blank or missing filename, or when _f4839_ returns null and the
        /// first ChildNodes access throws into the outer catch.
        /// </summary>
        public bool _f4868_(string filename, out List<string> projects,
            out List<XMLInOut.LayoutWindow> windows)
        {
            projects = new List<string>();
            windows = new List<XMLInOut.LayoutWindow>();
            if (string.IsNullOrWhiteSpace(filename) ||
                !File.Exists(filename))
                return false;
            try
            {
                XmlDocument document = _f4839_(filename);
                foreach (XmlNode sectionNode in document.ChildNodes[1])
                {
                    if (sectionNode.Name == _f459a_)
                    {
                        // Each section has its own try, so a section with no _f4576_ attribute or
                        // with bad data is skipped while the rest still load. Options assigned
                        // before such a failure stay assigned.
                        try
                        {
                            string kind = sectionNode.Attributes[_f4576_].Value;
                            if (kind == "projects")
                            {
                                if (sectionNode.HasChildNodes)
                                {
                                    foreach (XmlNode projectNode in sectionNode.ChildNodes)
                                    {
                                        if (projectNode.Name == _f4614_)
                                        {
                                            XmlAttribute fileAttribute = projectNode.Attributes[_f45ee_];
                                            if (fileAttribute != null)
                                            {
                                                projects.Add(fileAttribute.Value);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (kind == "windows")
                            {
                                if (sectionNode.HasChildNodes)
                                {
                                    XMLInOut.LayoutWindow topmostWindow = null;
                                    foreach (XmlNode windowNode in sectionNode.ChildNodes)
                                    {
                                        if (windowNode.Name == _f4614_)
                                        {
                                            XmlAttribute fileAttribute = windowNode.Attributes[_f45ee_];
                                            // Items without a file attribute are dropped. Every
                                            // other attribute is optional and keeps its default
                                            // when it is missing or is not a valid integer or
                                            // boolean.
                                            if (fileAttribute != null)
                                            {
                                                XMLInOut.LayoutWindow window = new XMLInOut.LayoutWindow();
                                                window.file = fileAttribute.Value;
                                                window.zoom = 100;
                                                int number;
                                                if (int.TryParse(windowNode.Attributes[_f4523_]?.Value, out number))
                                                    window.position.X = number;
                                                if (int.TryParse(windowNode.Attributes[_f4526_]?.Value, out number))
                                                    window.position.Y = number;
                                                if (int.TryParse(windowNode.Attributes[_f4554_]?.Value, out number))
                                                    window.size.Width = number;
                                                if (int.TryParse(windowNode.Attributes[_f4555_]?.Value, out number))
                                                    window.size.Height = number;
                                                if (int.TryParse(windowNode.Attributes[_f458a_]?.Value, out number))
                                                    window._f1a5b_ = number;
                                                if (int.TryParse(windowNode.Attributes[_f458b_]?.Value, out number))
                                                    window._f1a5c_ = number;
                                                if (int.TryParse(windowNode.Attributes["zoom"]?.Value, out number))
                                                    window.zoom = number;
                                                if (int.TryParse(windowNode.Attributes["show-index"]?.Value, out number))
                                                    window._f2229_ = number;
                                                bool flag;
                                                if (bool.TryParse(windowNode.Attributes["minimized"]?.Value, out flag))
                                                    window.minimized = flag;
                                                if (bool.TryParse(windowNode.Attributes["maximized"]?.Value, out flag))
                                                    window.maximized = flag;
                                                // The non-short-circuit & still gives the right
                                                // result because a failed TryParse sets flag to
                                                // false. When several items are flagged, the last
                                                // one flagged is kept.
                                                if (bool.TryParse(windowNode.Attributes["topmost"]?.Value, out flag) & flag)
                                                    topmostWindow = window;
                                                windows.Add(window);
                                            }
                                        }
                                    }

                                    // The topmost window has already been added in its place in
                                    // file order, and is appended once more here, so it appears
                                    // twice and is the last entry.
                                    if (topmostWindow != null)
                                    {
                                        windows.Add(topmostWindow);
                                    }
                                }
                            }
                            else if (kind == "component-library")
                            {
                                string dock;
                                bool topMost;
                                // The current option rectangle is passed in as the starting value,
                                // so coordinates missing from the file keep the current position
                                // or size.
                                Rectangle rect = _f4869_(sectionNode,
                                    out dock,
                                    out topMost,
                                    Options.ProgramOptions.ComponentLibraryWindow.Value);
                                // Dock and topmost are always overwritten: a missing or
                                // unrecognised dock becomes "None", and a missing topmost becomes
                                // false.
                                Options.ProgramOptions.ComponentLibraryDock.Value = dock;
                                Options.ProgramOptions.ComponentLibraryTopMost.Value = topMost;
                                Options.ProgramOptions.ComponentLibraryWindow.Value = rect;
                                int number;
                                if (int.TryParse(sectionNode.Attributes["rect-size"]?.Value, out number))
                                    Options.ProgramOptions.ComponentLibrarySymbolSize.Value = number;
                            }
                            else if (kind == "project-tree")
                            {
                                string dock;
                                bool topMost;
                                Rectangle rect = _f4869_(sectionNode,
                                    out dock,
                                    out topMost,
                                    Options.ProgramOptions.ProjectTree.Value);
                                Options.ProgramOptions.ProjectTreeDock.Value = dock;
                                Options.ProgramOptions.ProjectTreeTopMost.Value = topMost;
                                Options.ProgramOptions.ProjectTree.Value = rect;
                            }
                            else if (kind == "object-browser")
                            {
                                string dock;
                                bool topMost;
                                Rectangle rect = _f4869_(sectionNode,
                                    out dock,
                                    out topMost, Options.ProgramOptions.ObjectBrowserTree.Value);
                                Options.ProgramOptions.ObjectBrowserTreeDock.Value = dock;
                                Options.ProgramOptions.ObjectBrowserTreeTopMost.Value = topMost;
                                Options.ProgramOptions.ObjectBrowserTree.Value = rect;
                            }
                            else if (kind == "left-dock")
                            {
                                int number;
                                // Each dock section holds only a width and an active tab index,
                                // and each is applied only when it parses as an integer.
                                if (int.TryParse(sectionNode.Attributes[_f4554_]?.Value, out number))
                                    Options.ProgramOptions.LeftDockWidth.Value = number;
                                if (int.TryParse(sectionNode.Attributes["tab"]?.Value, out number))
                                    Options.ProgramOptions.LeftDockActiveTab.Value = number;
                            }
                            else if (kind == "right-dock")
                            {
                                int number;
                                if (int.TryParse(sectionNode.Attributes[_f4554_]?.Value, out number))
                                    Options.ProgramOptions.RightDockWidth.Value = number;
                                if (int.TryParse(sectionNode.Attributes["tab"]?.Value, out number))
                                    Options.ProgramOptions.RightDockActiveTab.Value = number;
                            }
                            else if (kind == "main-window")
                            {
                                bool maximized;
                                if (bool.TryParse(sectionNode.Attributes["maximized"]?.Value, out maximized))
                                    Options.ProgramOptions.WindowMaximized.Value = maximized;
                                // Rectangle is a struct, so rect is a copy, and the edits reach
                                // the option only through the assignment at the end of this
                                // branch.
                                Rectangle rect = Options.ProgramOptions.Window.Value;
                                int number;
                                if (int.TryParse(sectionNode.Attributes[_f4523_]?.Value, out number))
                                    rect.X = number;
                                if (int.TryParse(sectionNode.Attributes[_f4526_]?.Value, out number))
                                    rect.Y = number;
                                if (int.TryParse(sectionNode.Attributes[_f4554_]?.Value, out number))
                                    rect.Width = number;
                                if (int.TryParse(sectionNode.Attributes[_f4555_]?.Value, out number))
                                    rect.Height = number;
                                Options.ProgramOptions.Window.Value = rect;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // True means the file was parsed; it does not mean every section was applied.
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Decodes the panel attributes written by _f4867_. dock starts as "None" and becomes
        /// "Left" or "Right" only on an exact match with _f4523_ or _f4525_, so _f4537_ and any
        /// other value read back as "None". rect arrives by value, and each coordinate is replaced
        /// only when its attribute parses. For example, with rect (0,0,200,300) and a node carrying
        /// only the X attribute set to 40, the result is (40,0,200,300). An exception stops further
        /// updates, but rect is still returned with the changes made so far.
        /// </summary>
        private static System.Drawing.Rectangle _f4869_(System.Xml.XmlNode node, out string dock, out bool top_most, System.Drawing.Rectangle rect)
        {
            dock = "None";
            top_most = false;
            try
            {
                if (node.Attributes["dock"]?.Value == _f4523_)
                {
                    dock = "Left";
                }
                if (node.Attributes["dock"]?.Value == _f4525_)
                {
                    dock = "Right";
                }
                if (bool.TryParse(node.Attributes["topmost"]?.Value, out bool top_most_test))
                {
                    top_most = top_most_test;
                }
                if (int.TryParse(node.Attributes[_f4523_]?.Value, out int x_test))
                {
                    rect.X = x_test;
                }
                if (int.TryParse(node.Attributes[_f4526_]?.Value, out x_test))
                {
                    rect.Y = x_test;
                }
                if (int.TryParse(node.Attributes[_f4554_]?.Value, out x_test))
                {
                    rect.Width = x_test;
                }
                if (int.TryParse(node.Attributes[_f4555_]?.Value, out x_test))
                {
                    rect.Height = x_test;
                }
            }
            catch
            {
            }
            return rect;
        }

        /// <summary>
        /// Writes a multilingual string table to filename. The _f4593_ root holds a prog-langs
        /// element listing the idents from progLangs, followed by three sections: the first and
        /// third written by _f486b_ and the second by _f486c_. Output goes through the shared
        /// output writer, after which the file is reread and rewritten with regular expressions to
        /// change its line layout. Returns true on success and false on any exception.
        /// </summary>
        public bool _f486a_(string filename,
            List<string> strings1, string[] langs1,
            List<string> strings2, string[] langs2,
            List<string> strings3, string[] langs3,
            AdoDb.LanguageInfo[] progLangs)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "";
                // With empty IndentChars and NewLineOnAttributes, every attribute starts on its
                // own unindented line; the regex pass below pulls some of them back together.
                settings.NewLineOnAttributes = true;
                output = XmlWriter.Create(filename, settings);
                output.WriteStartDocument();
                WriteStartElem(_f4593_);
                WriteStartElem("prog-langs");
                // Idents are joined with commas and the trailing comma is trimmed, so idents A and
                // B give "A,B", and an empty progLangs gives an empty attribute.
                string str = "";
                foreach (AdoDb.LanguageInfo pl in progLangs)
                {
                    str += pl.ident + ",";
                }
                WriteStringAttribute("lang-ids-p", str.TrimEnd(','));
                output.WriteEndElement();
                _f486b_(_f4512_, langs1, strings1);
                _f486c_(_f4513_, langs2, strings2);
                _f486b_(_f4511_, langs3, strings3);

                output.WriteEndElement();
                output.WriteEndDocument();
                output.Flush();
                output.Close();
                // The file is reread only after Close, so all written text has reached it.
                string xml = File.ReadAllText(filename);
                // Puts each "<text" start tag on one line with its first attribute; for example,
                // "<text" followed by a line break and a="x" becomes "<text a="x"". The next two
                // replacements likewise move lang-ids-p and lang-ids up onto the line before them.
                xml = Regex.Replace(xml, "<text[\r\n]+", "<text ");
                xml = Regex.Replace(xml, "[\r\n]+lang-ids-p=", " lang-ids-p=");
                xml = Regex.Replace(xml, "[\r\n]+lang-ids=", " lang-ids=");
                // Every self-closing tag has its "/>" moved onto a new line of its own.
                xml = Regex.Replace(xml, " />", "\r\n/>");
                // The reformatted text replaces the writer's file and is written as UTF-8.
                File.WriteAllText(filename, xml, Encoding.UTF8);
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Writes one section element named section whose _f4515_ and lang-ids-p attributes both
        /// hold the comma-joined string_langs; for example, {"ENUS","DE"} gives "ENUS,DE". Each
        /// entry of strings then becomes a _f4568_ element with the string under _f45cf_ and one
        /// attribute per language, named by the language code and holding
        /// SharedResources.TransDoc(str, lang, false). Elements are opened with WriteStartElem and
        /// closed through output, so output must be the open writer that _f486a_ sets up.
        /// </summary>
        private void _f486b_(string section,
            string[] string_langs, List<string> strings)
        {
            WriteStartElem(section);
            {
                string langIds = "";
                foreach (string lang in string_langs)
                {
                    langIds += lang + ",";
                }
                WriteStringAttribute(_f4515_, langIds.TrimEnd(','));
            }
            {
                string langIds = "";
                foreach (string lang in string_langs)
                {
                    langIds += lang + ",";
                }
                WriteStringAttribute("lang-ids-p", langIds.TrimEnd(','));
            }
            foreach (string str in strings)
            {
                WriteStartElem(_f4568_);
                WriteStringAttribute(_f45cf_, str);
                foreach (string lang in string_langs)
                {
                    string value = null;
                    value = SharedResources.TransDoc(str, lang, false);
                    // A translation that still starts with "~" is written as an empty value
                    // instead.
                    if (value.StartsWith("~"))
                        value = "";
                    WriteStringAttribute(lang, value);
                }
                output.WriteEndElement();
            }
            output.WriteEndElement();
        }

        /// <summary>
        /// Works like _f486b_ but writes only the _f4515_ language list, with no lang-ids-p. A
        /// string starting with "~" is stored under _f45cf_ and gets every language column. Any
        /// other string is stored under _f459d_ and gets every language column except "DE". For
        /// example, with langs {"ENUS","DE"}, "~abc" gets ENUS and DE attributes, while "abc" gets
        /// only ENUS.
        /// </summary>
        private void _f486c_(string section,
            string[] langs, List<string> strings)
        {
            WriteStartElem(section);
            {
                string langIds = "";
                foreach (string lang in langs)
                {
                    langIds += lang + ",";
                }
                WriteStringAttribute(_f4515_, langIds.TrimEnd(','));
            }

            foreach (string str in strings)
            {
                WriteStartElem(_f4568_);
                if (str.StartsWith("~"))
                {
                    WriteStringAttribute(_f45cf_, str);
                }
                else
                {
                    WriteStringAttribute(_f459d_, str);
                }
                foreach (string lang in langs)
                {
                    // This test keeps the DE attribute only for strings that start with "~".
                    if (str.StartsWith("~") || lang != "DE")
                    {
                        string value = null;
                        value = SharedResources.TransDoc(str, lang, false);
                        if (value.StartsWith("~"))
                            value = "";
                        WriteStringAttribute(lang, value);
                    }
                }
                output.WriteEndElement();
            }
            output.WriteEndElement();
        }

        /// <summary>
        /// Parses a string table held in embedded_str into strings, which maps language codes to
        /// dictionaries of key to text. Only languages already present as keys in strings are
        /// filled, and other language attributes are ignored. An existing key in a language
        /// dictionary is never overwritten, so the first occurrence wins. Returns true whenever the
        /// stream could be opened, even if parsing stopped early on an error, and false if
        /// open_stream fails or setup throws.
        /// </summary>
        public bool _f486d_(string embedded_str, Dictionary<string, SharedResources.LanguageDictionary> strings)
        {
            try
            {
                var stream = new MemoryStream(Encoding.ASCII.GetBytes(embedded_str));
                if (stream != null)
                {
                    if (open_stream(stream))
                    {
                        try
                        {
                            while (input.Read())
                            {
                                // Only content under the _f4593_ root is read, and an end tag met
                                // before that root ends the scan.
                                if (input.NodeType == XmlNodeType.Element && input.Name == _f4593_)
                                {
                                    while (input.Read())
                                    {
                                        if (input.NodeType == XmlNodeType.Element)
                                        {
                                            // Any element whose name contains "-strings" is
                                            // treated as a table section. Other elements are
                                            // skipped through SkipElement.
                                            if (input.Name.Contains("-strings"))
                                            {
                                                if (!input.IsEmptyElement)
                                                {
                                                    string langIds = "ENUS,DE";
                                                    if (input.HasAttributes)
                                                        langIds = ReadString(_f4515_, langIds);
                                                    while (input.Read())
                                                    {
                                                        if (input.NodeType == XmlNodeType.Element)
                                                        {
                                                            if (input.Name == _f4568_)
                                                            {
                                                                if (input.HasAttributes)
                                                                {
                                                                    // Rows without a _f45cf_ attribute are skipped,
                                                                    // including the rows that _f486c_ writes under
                                                                    // _f459d_.
                                                                    string str0 = ReadString(_f45cf_, null);
                                                                    if (str0 != null)
                                                                    {
                                                                        // Every attribute of the row is tried as a language
                                                                        // code, including the key attribute itself; each
                                                                        // value is read back by the attribute's own name,
                                                                        // and names that are not keys of strings are passed
                                                                        // over.
                                                                        for (int i = 0; i < input.AttributeCount; i++)
                                                                        {
                                                                            input.MoveToAttribute(i);

                                                                            string lang = input.Name;
                                                                            string strValue = ReadString(lang, null);
                                                                            if (strings.ContainsKey(lang) && strValue != null)
                                                                            {
                                                                                var lang_strings = strings[lang];
                                                                                if (!lang_strings.ContainsKey(str0))
                                                                                    lang_strings.Add(str0, strValue);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else SkipElement();
                                                        }
                                                        else if (input.NodeType == XmlNodeType.EndElement)
                                                        {
                                                            // An end tag other than "text" closes the section
                                                            // and returns control to the root loop; "text" end
                                                            // tags belong to rows that have content and are
                                                            // stepped over.
                                                            if (input.Name != "text")
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                            else SkipElement();
                                        }
                                        else if (input.NodeType == XmlNodeType.EndElement)
                                        {
                                            // The root's end tag stops reading.
                                            break;
                                        }
                                    }
                                }
                                else if (input.NodeType == XmlNodeType.EndElement)
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }
                        // The reader is closed and cleared whether or not parsing finished, so a
                        // later call can open input again.
                        input.Close();
                        input = null;
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Loads a table file into a new dictionary with an initial capacity of 1000 and returns it
        /// along with the prog-langs list; the three string lists and their language arrays are
        /// discarded.
        /// </summary>
        public Dictionary<string, SharedResources.LanguageDictionary> _f486d_(string filename, out AdoDb.LanguageInfo[] progLangs)
        {
            return _f486d_(filename, new Dictionary<string, SharedResources.LanguageDictionary>(1000), out progLangs, out var strings1, out var langs1, out var strings2, out var langs2, out var strings3, out var langs3, false, false, null, false);
        }
        /// <summary>
        /// Merges a table file into the given strings dictionary, then appends each strings2 entry
        /// that starts with "~" to current_sym_strings unless it is already there, so repeated
        /// calls add no duplicates.
        /// </summary>
        public Dictionary<string, SharedResources.LanguageDictionary> _f486d_(string filename, Dictionary<string, SharedResources.LanguageDictionary> strings, List<string> current_sym_strings)
        {
            var result = _f486d_(filename, strings, out var progLangs, out var strings1, out var langs1, out var strings2, out var langs2, out var strings3, out var langs3, true, true, null, false);
            foreach (string str in strings2)
            {
                if (str.StartsWith("~") && !current_sym_strings.Contains(str))
                    current_sym_strings.Add(str);
            }
            return result;
        }
        /// <summary>
        /// Behaves the same as the overload above, but also hands back the prog-langs list through
        /// progLangs.
        /// </summary>
        public Dictionary<string, SharedResources.LanguageDictionary> _f486d_(string filename, Dictionary<string, SharedResources.LanguageDictionary> strings, List<string> current_sym_strings, out AdoDb.LanguageInfo[] progLangs)
        {
            var result = _f486d_(filename, strings, out progLangs, out var strings1, out var langs1, out var strings2, out var langs2, out var strings3, out var langs3, true, true, null, false);
            foreach (string str in strings2)
            {
                if (str.StartsWith("~") && !current_sym_strings.Contains(str))
                    current_sym_strings.Add(str);
            }
            return result;
        }
        /// <summary>
        /// Loads a table file into a new dictionary with a capacity of 1000 and returns the three
        /// string lists and their language arrays, passing filter on with the load.
        /// </summary>
        public Dictionary<string, SharedResources.LanguageDictionary> _f486d_(string filename,
                    out List<string> strings1, out string[] langs1,
                    out List<string> strings2, out string[] langs2,
                    out List<string> strings3, out string[] langs3,
                    string filter, out AdoDb.LanguageInfo[] progLangs)
        {
            return _f486d_(filename, new Dictionary<string, SharedResources.LanguageDictionary>(1000),
                out progLangs, out strings1, out langs1, out strings2, out langs2,
                out strings3, out langs3, true, false, filter, false);
        }
    }
}
