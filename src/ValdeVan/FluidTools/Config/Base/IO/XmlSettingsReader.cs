using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.Options;
using ValdeVan.FluidTools.Config.Base.Templates;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public abstract class XmlSettingsReaderAndWriter
    {
        protected XmlSettingsReaderAndWriter()
        {
        }

        protected static class XmlTags
        {
            public static string Root = "fluidtools-options";
            public static string Section = "section";
            public static string Type = "type";

            public static string OptionValues = "option-values";
            public static string Creator = "creator";
            public static string CreatorVersion = "creator-version";
            public static string Version = "version";
            public static string Format = "format";

            public static string CurrentVersion = "0.2";

            public static string Options = "options";
            public static string Option = "option";
            public static string Ident = "ident";
            public static string Visible = "visible";

            public static string Unit = "unit";

            public static string Item = "item";

            public static string FileName = "filename";

            public static string X = "x";
            public static string Y = "y";
            public static string Width = "width";
            public static string Height = "height";
            public static string ScrollX = "scroll-x";
            public static string ScrollY = "scroll-y";
            public static string Minimized = "minimized";
            public static string Maximized = "maximized";
            public static string ShowIndex = "show-index";
            public static string Zoom = "zoom";

            public static string Folder = "folder";
            public static string Key = "key";
            public static string Value = "value";

            internal static readonly string VirtualRootFolder = "root";
            internal static readonly string VirtualFolder = "node";
            internal static readonly string File = "file";
            internal static readonly string SubFile = "sub-file";
            internal static readonly string Path = "path";
            internal static readonly string DisplayName = "display-name";
            internal static readonly string Directory = "directory";
            internal static readonly string SubDirectory = "sub-directory";
            internal static readonly string InstDirectory = "inst-directory";
            internal static readonly string UserDirectory = "user-directory";
            internal static readonly string Project = "project";
            internal static readonly string FilePattern = "file-pattern";
            internal static readonly string IncludeSubDirs = "include-sub-dirs";
            internal static readonly string DefaultFilePattern = "default-file-pattern";
            internal static readonly string AdditionalFileFilter = "additional-file-filter";
            internal static readonly string Expanded = "expanded";
            internal static readonly string Available = "available";
            internal static readonly string Fixed = "fixed";
            internal static readonly string ReadOnly = "read-only";
            internal static readonly string Hidden = "hidden";
        }
    }

    /// <summary>
    /// Reads special fluidTools XMl settings-files.
    /// </summary>
    public class XmlSettingsReader : XmlSettingsReaderAndWriter, IOptionsReader, IWindowStateListOptionVisitor, IComponentLibraryStateListOptionVisitor,
                                     IDatabaseStateListOptionVisitor, ITranslationTableStateListOptionVisitor, IStringDictionaryOptionVisitor, ITemplateTreeOptionVisitor
    {
        #region m_InputFilename
        /// <summary>
        /// The name of the file to read from.
        /// </summary>
        protected string m_InputFileName;
        #endregion

        #region m_InputStream
        /// <summary>
        /// The stream to read from.
        /// </summary>
        protected Stream m_InputStream;
        #endregion

        #region m_InputFileContainedBOM
        /// <summary>
        /// Determines whether the xml input file contained a BOM.
        /// </summary>
        protected bool m_InputFileContainedBOM;
        #endregion

        #region m_InputDocument
        /// <summary>
        /// The internal document loaded from the xml stream.
        /// </summary>
        protected XmlDocument m_InputDocument;
        #endregion

        #region AppName
        /// <summary>
        /// The name of the application.
        /// </summary>
        public string AppName
        {
            get;
            set;
        }
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Constructor. Accepts an inputstream.
        /// The caller is the owner of this stream and is responsible for destroying it.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="stream"></param>
        protected internal XmlSettingsReader(string fileName, Stream stream)
        {
            this.m_InputFileName = fileName;
            this.m_InputStream = stream;
        }
        #endregion

        #region LoadValuesInto
        /// <summary>
        /// Loads options from an xml file or stream.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public virtual bool LoadValuesInto(OptionsCollection options)
        {
            try
            {
                // if a stream exists then read the xml data from the stream
                // else load the options from the file
                if (m_InputStream != null)
                {
                    return Load(m_InputStream, options);
                }
                else if (!string.IsNullOrEmpty(m_InputFileName))
                {
                    // This stream is opened and disposed here, unlike m_InputStream, which stays
                    // owned by the caller and is never disposed by this class.
                    using (FileStream stream = new FileStream(m_InputFileName, FileMode.Open, FileAccess.Read))
                    {
                        return Load(stream, options);
                    }
                }
                // If there is neither a stream nor a file name, nothing is loaded, and the call
                // still counts as success.
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in XmlSettingsReader.LoadValuesInto: " + ex.Message);
            }
            return false;
        }
        #endregion

        #region Load
        /// <summary>
        /// Loads an xmldocument from stream and validates it.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        protected virtual bool Load(Stream stream, OptionsCollection options)
        {
            try
            {
                // create the XmlDocument
                m_InputDocument = new XmlDocument();
                // and Load from the stream
                if (!m_InputDocument.Load(stream, out m_InputFileContainedBOM))
                {
                    return false;
                }
                // check if the document is valid
                if (!string.IsNullOrEmpty(AppName))
                {
                    string nm = AppName;
                    // Only the first word of the application name is compared, so "Foo Pro" and
                    // "Foo Lite" accept each other's files. An application name without a space is
                    // compared whole.
                    if (nm.Contains(" "))
                    {
                        nm = nm.Substring(0, nm.IndexOf(" "));
                    }
                    // read the creator attribute
                    XmlNode node = m_InputDocument.DocumentElement;
                    // A root element without a creator attribute is treated as written by
                    // "FluidDraw Professional". Such a file passes the check only when the first
                    // word of AppName is "FluidDraw".
                    string creator = node.GetAttributeAsString(XmlTags.Creator, "FluidDraw Professional");
                    string cnm = creator;
                    if (cnm.Contains(" "))
                    {
                        cnm = cnm.Substring(0, cnm.IndexOf(" "));
                    }
                    // The comparison is ordinal and case-sensitive. A mismatch rejects the whole
                    // file before any option is touched, so the collection keeps its previous
                    // values.
                    if (!string.Equals(nm, cnm))
                    {
                        return false;
                    }
                }
                // visit each option in the collection
                foreach (IOption option in options)
                {
                    option.Accept(this);
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in XmlSettingsReader.Load: " + ex.Message);
            }
            return false;
        }
        #endregion

        #region Visit
        #region Generic option.
        /// <summary>
        /// Visits a generic option.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="option"></param>
        public virtual void Visit<T>(GenericOption<T> option)
        {
            // Visit methods do nothing when no document has been loaded. This covers calls made
            // outside Load, or after a failed load.
            if (m_InputDocument == null)
            {
                return;
            }

            // find the settings-node for the given generic option
            XmlNode options = FindValueNode(option);
            if (options == null)
            {
                return;
            }

            // get the visible attribute
            bool visible = options.GetAttributeAsBool(XmlTags.Visible, true);
            option.Visible = visible;

            // get the unit attribute, if any 
            string unit = options.GetAttributeAsString(XmlTags.Unit, string.Empty);
            if (!string.IsNullOrEmpty(unit))
            {
                option.SetNewValue(unit);
            }

            // get the value-text if any
            string val = options.InnerText;
            // An invalid value is traced and ignored. Because the unit was already applied, the
            // option can be left with only its unit changed.
            if (options.HasChildNodes && !option.SetNewValue(val))
            {
                Trace.WriteLine(string.Format("XmlSettingsReader.Load: Invalid value {0} for option {1}.", val, option.Ident));
                return;
            }
        }
        #endregion

        #region WindowState-option.
        /// <summary>
        /// Visits awindowstate option.
        /// </summary>
        /// <param name="option"></param>
        public virtual void Visit(WindowStateListOption option)
        {
            if (m_InputDocument == null)
            {
                return;
            }

            // find the settings-node for the given option
            XmlNode options = FindValueNode(option);
            if (options == null)
            {
                return;
            }

            // get the visible attribute
            bool visible = options.GetAttributeAsBool(XmlTags.Visible, true);
            option.Visible = visible;

            // get the list of items and visit each state
            if (option.Value == null)
            {
                option.Value = new List<WindowState>();
            }
            else
            {
                option.Value.Clear();
            }

            // Every child node becomes an entry, whatever its name, including comment and text
            // nodes. Missing attributes give zeros, an empty file name and a zoom of 100.
            foreach (XmlNode node in options.ChildNodes)
            {
                WindowState state = new WindowState();
                state.FileName = node.GetAttributeAsString(XmlTags.FileName, "");
                state.Location = new System.Drawing.Point(node.GetAttributeAsInt(XmlTags.X, 0), node.GetAttributeAsInt(XmlTags.Y, 0));
                state.Size = new System.Drawing.Size(node.GetAttributeAsInt(XmlTags.Width, 0), node.GetAttributeAsInt(XmlTags.Height, 0));
                state.FocusPoint = new System.Drawing.Point(node.GetAttributeAsInt(XmlTags.ScrollX, 0), node.GetAttributeAsInt(XmlTags.ScrollY, 0));
                state.Minimized = node.GetAttributeAsBool(XmlTags.Minimized, false);
                state.Maximized = node.GetAttributeAsBool(XmlTags.Maximized, false);
                state.Zoom = node.GetAttributeAsInt(XmlTags.Zoom, 100);
                state.ShowIndex = node.GetAttributeAsInt(XmlTags.ShowIndex, 0);
                option.Value.Add(state);
            }
        }
        #endregion

        #region ComponentLibraryState-option.
        /// <summary>
        /// Visits a Componentlibrarystate option.
        /// </summary>
        /// <param name="option"></param>
        public virtual void Visit(ComponentLibraryStateListOption option)
        {
            if (m_InputDocument == null)
            {
                return;
            }

            // find the settings-node for the given option
            XmlNode options = FindValueNode(option);
            if (options == null)
            {
                return;
            }

            // get the visible attribute
            bool visible = options.GetAttributeAsBool(XmlTags.Visible, true);
            option.Visible = visible;

            // get the list of items and visit each state
            if (option.Value == null)
            {
                option.Value = new List<ComponentLibraryState>();
            }
            else
            {
                option.Value.Clear();
            }

            foreach (XmlNode node in options.ChildNodes)
            {
                ComponentLibraryState state = new ComponentLibraryState();
                state.FileName = node.GetAttributeAsString(XmlTags.FileName, "");

                if (node.HasChildNodes)
                {
                    foreach (XmlNode item in node.ChildNodes)
                    {
                        // Only children named exactly "folder" (ordinal, case-sensitive) are read.
                        // Empty folder texts are dropped, so Folders may stay empty.
                        if (!string.Equals(item.Name, XmlTags.Folder, StringComparison.Ordinal))
                        {
                            continue;
                        }

                        string folder = item.InnerText;
                        if (!string.IsNullOrEmpty(folder))
                        {
                            state.m_RemoveCluster.Add(folder);
                        }
                    }
                }
                option.Value.Add(state);
            }
        }
        #endregion

        #region DatabaseState-option.
        /// <summary>
        /// Visits a Databasestate option.
        /// </summary>
        /// <param name="option"></param>
        public virtual void Visit(DatabaseStateListOption option)
        {
            if (m_InputDocument == null)
            {
                return;
            }

            // find the settings-node for the given option
            XmlNode options = FindValueNode(option);
            if (options == null)
            {
                return;
            }

            // get the visible attribute
            bool visible = options.GetAttributeAsBool(XmlTags.Visible, true);
            option.Visible = visible;

            // get the list of items and visit each state
            if (option.Value == null)
            {
                option.Value = new List<DatabaseState>();
            }
            else
            {
                option.Value.Clear();
            }

            // Only the filename attribute is read. Every child node adds a state, even when that
            // attribute is missing.
            foreach (XmlNode node in options.ChildNodes)
            {
                DatabaseState state = new DatabaseState();
                state.FileName = node.GetAttributeAsString(XmlTags.FileName, "");
                option.Value.Add(state);
            }
        }
        #endregion

        #region TranslationTableState-option.
        /// <summary>
        /// Visits a TranslationTableState option.
        /// </summary>
        /// <param name="option"></param>
        public virtual void Visit(TranslationTableStateListOption option)
        {
            if (m_InputDocument == null)
            {
                return;
            }

            // find the settings-node for the given option
            XmlNode options = FindValueNode(option);
            if (options == null)
            {
                return;
            }

            // get the visible attribute
            bool visible = options.GetAttributeAsBool(XmlTags.Visible, true);
            option.Visible = visible;

            // get the list of items and visit each state
            if (option.Value == null)
            {
                option.Value = new List<TranslationTableState>();
            }
            else
            {
                option.Value.Clear();
            }

            foreach (XmlNode node in options.ChildNodes)
            {
                TranslationTableState state = new TranslationTableState();
                state.FileName = node.GetAttributeAsString(XmlTags.FileName, "");
                option.Value.Add(state);
            }
        }
        #endregion

        #region StringDictionary-option.
        /// <summary>
        /// Visits a string dictionary option.
        /// </summary>
        /// <param name="option"></param>
        public void Visit(StringDictionaryOption option)
        {
            if (m_InputDocument == null)
            {
                return;
            }

            // find the settings-node for the given option
            XmlNode options = FindValueNode(option);
            if (options == null)
            {
                return;
            }

            // get the visible attribute
            bool visible = options.GetAttributeAsBool(XmlTags.Visible, true);
            option.Visible = visible;

            // get the list of items and visit each state
            if (option.Value == null)
            {
                option.Value = new Dictionary<string, string>();
            }
            else
            {
                option.Value.Clear();
            }

            foreach (XmlNode node in options.ChildNodes)
            {
                string key = node.GetAttributeAsString(XmlTags.Key, "");
                string val = node.GetAttributeAsString(XmlTags.Value, "");

                // Entries with an empty key are skipped. For duplicate keys the first one in
                // document order wins, for example two "a" entries keep the first value.
                if (!string.IsNullOrEmpty(key) && !option.Value.ContainsKey(key))
                {
                    option.Value.Add(key, val);
                }
            }
        }
        #endregion

        #region TemplateTree-option.
        /// <summary>
        /// Visits a template tree option.
        /// </summary>
        /// <param name="option"></param>
        public void Visit(TemplateTreeOption option)
        {
            if (m_InputDocument == null)
            {
                return;
            }

            // find the settings-node for the given option
            XmlNode options = FindValueNode(option);
            if (options == null)
            {
                return;
            }

            // get the visible attribute
            bool visible = options.GetAttributeAsBool(XmlTags.Visible, true);
            option.Visible = visible;

            // Only the first child is considered, and it must be the root element. A leading
            // comment or whitespace node makes LoadTemplateTree return null, and the existing tree
            // is then kept.
            XmlNode root = options.FirstChild;
            TemplateTree templateTree = LoadTemplateTree(root);
            if (templateTree != null)
            {
                // The service is taken from the old tree before the old tree is replaced, then put
                // on the new one. If the old tree had no initialized service, the new tree gets
                // null.
                ITemplateItemService itemService = null;
                if (option.Value != null && option.Value.UsingDefaultService)
                {
                    itemService = option.Value.ItemService;
                }
                // copy the additional file filter from the default tree
                if (option.Value != null && option.Value.RootData != null && templateTree.RootData != null && templateTree.RootData.SearchDirectory == null)
                {
                    templateTree.RootData.SearchDirectory = option.Value.RootData.SearchDirectory;
                }
                option.Value = templateTree;
                option.Value.ItemService = itemService;
            }
        }

        /// <summary>
        /// Loads the template tree by cloning the given xml tree.
        /// </summary>
        /// <param name="xmlRootNode"></param>
        /// <returns></returns>
        public static TemplateTree LoadTemplateTree(XmlNode xmlRootNode)
        {
            try
            {
                // check if this is a root node
                if (!string.Equals(xmlRootNode.Name, XmlTags.VirtualRootFolder, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                // get informations about the tree
                string displayName = xmlRootNode.GetAttributeAsString(XmlTags.DisplayName, "");
                string filePattern = xmlRootNode.GetAttributeAsString(XmlTags.DefaultFilePattern, "");
                // The default is null, not empty, so the caller can tell a missing attribute from
                // an empty one.
                string fileFilter = xmlRootNode.GetAttributeAsString(XmlTags.AdditionalFileFilter, null);
                bool expanded = xmlRootNode.GetAttributeAsBool(XmlTags.Expanded, false);

                // first create the root tree
                TemplateTree templateTree = new TemplateTree(displayName, filePattern, fileFilter);
                templateTree.RootData.Expanded = expanded;
                // then create the nodes starting recursive with the child nodes
                foreach (XmlNode xmlTreeNode in xmlRootNode.ChildNodes)
                {
                    LoadTemplateTreeStep(xmlTreeNode, templateTree.Root);
                }
                return templateTree;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in XmlSettingsReader.LoadTemplateTree: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Creates a new node contained in the given tree and recursively load nodes contained in it.
        /// </summary>
        /// <param name="xmlTreeNode"></param>
        /// <param name="parentTreeNode"></param>
        public static void LoadTemplateTreeStep(XmlNode xmlTreeNode, ValdeVan.Common.ISimpleTreeNode<ITemplateItem> parentTreeNode)
        {
            // check if this is a file node
            if (string.Equals(xmlTreeNode.Name, XmlTags.File, StringComparison.OrdinalIgnoreCase)
                || string.Equals(xmlTreeNode.Name, XmlTags.SubFile, StringComparison.OrdinalIgnoreCase))
            {
                // get informations about the file
                string path = xmlTreeNode.GetAttributeAsString(XmlTags.Path, "");
                string displayName = xmlTreeNode.GetAttributeAsString(XmlTags.DisplayName, "");
                bool available = xmlTreeNode.GetAttributeAsBool(XmlTags.Available, false);
                bool _fixed = xmlTreeNode.GetAttributeAsBool(XmlTags.Fixed, false);
                bool readOnly = xmlTreeNode.GetAttributeAsBool(XmlTags.ReadOnly, false);
                bool hidden = xmlTreeNode.GetAttributeAsBool(XmlTags.Hidden, false);

                // create the new file node and add it to the tree
                if (!string.IsNullOrEmpty(path))
                {
                    // check also if this is a subfile node
                    bool subFile = string.Equals(xmlTreeNode.Name, XmlTags.SubFile, StringComparison.OrdinalIgnoreCase);
                    TemplateFile templateFile;
                    if (subFile)
                    {
                        templateFile = new TemplateSubFile(path);
                    }
                    else
                    {
                        templateFile = new TemplateFile(path);
                    }
                    templateFile.DisplayName = displayName;
                    templateFile.Available = available;
                    templateFile.ReadOnly = readOnly;
                    templateFile.Fixed = _fixed;
                    templateFile.Hidden = hidden;
                    parentTreeNode.AddChild(templateFile);
                }
            }

            // check if this is a directory node
            if (string.Equals(xmlTreeNode.Name, XmlTags.Directory, StringComparison.OrdinalIgnoreCase)
                || string.Equals(xmlTreeNode.Name, XmlTags.InstDirectory, StringComparison.OrdinalIgnoreCase)
                || string.Equals(xmlTreeNode.Name, XmlTags.UserDirectory, StringComparison.OrdinalIgnoreCase)
                || string.Equals(xmlTreeNode.Name, XmlTags.Project, StringComparison.OrdinalIgnoreCase)
                || string.Equals(xmlTreeNode.Name, XmlTags.SubDirectory, StringComparison.OrdinalIgnoreCase))
            {
                // get informations about the directory
                string path = xmlTreeNode.GetAttributeAsString(XmlTags.Path, "");
                string filePattern = xmlTreeNode.GetAttributeAsString(XmlTags.FilePattern, "");
                bool includeSubDirs = xmlTreeNode.GetAttributeAsBool(XmlTags.IncludeSubDirs, false);
                string displayName = xmlTreeNode.GetAttributeAsString(XmlTags.DisplayName, "");
                bool expanded = xmlTreeNode.GetAttributeAsBool(XmlTags.Expanded, false);
                bool available = xmlTreeNode.GetAttributeAsBool(XmlTags.Available, false);
                bool _fixed = xmlTreeNode.GetAttributeAsBool(XmlTags.Fixed, false);
                bool readOnly = xmlTreeNode.GetAttributeAsBool(XmlTags.ReadOnly, false);
                bool hidden = xmlTreeNode.GetAttributeAsBool(XmlTags.Hidden, false);

                // create the new file node and add it to the tree
                if (!string.IsNullOrEmpty(path))
                {
                    // check also for an InstDirectory node
                    TemplateDirectory templateDir;
                    // The order of these checks decides the concrete type. A plain "directory"
                    // falls through to TemplateDirectory.
                    bool instDir = string.Equals(xmlTreeNode.Name, XmlTags.InstDirectory, StringComparison.OrdinalIgnoreCase);
                    if (instDir)
                    {
                        templateDir = new TemplateInstDirectory(path, filePattern);
                    }
                    else
                    {
                        // check if this is a user directory
                        bool userDir = string.Equals(xmlTreeNode.Name, XmlTags.UserDirectory, StringComparison.OrdinalIgnoreCase);
                        if (userDir)
                        {
                            templateDir = new TemplateUserDirectory(path, filePattern);
                        }
                        else
                        {
                            // check also for a project directory
                            bool project = string.Equals(xmlTreeNode.Name, XmlTags.Project, StringComparison.OrdinalIgnoreCase);
                            if (project)
                            {
                                // A project ignores the file-pattern attribute, although it is
                                // read above.
                                templateDir = new TemplateProject(path);
                            }
                            else
                            {
                                // check also for a subdirectory
                                bool subDir = string.Equals(xmlTreeNode.Name, XmlTags.SubDirectory, StringComparison.OrdinalIgnoreCase);
                                if (subDir)
                                {
                                    templateDir = new TemplateSubDirectory(path, filePattern);
                                }
                                else
                                {
                                    templateDir = new TemplateDirectory(path, filePattern);
                                }
                            }
                        }
                    }
                    templateDir.SearchSubdirectories = includeSubDirs;
                    templateDir.DisplayName = displayName;
                    templateDir.Expanded = expanded;
                    templateDir.Available = available;
                    templateDir.ReadOnly = readOnly;
                    templateDir.Fixed = _fixed;
                    templateDir.Hidden = hidden;
                    // Children are attached to the node returned by AddChild, not to templateDir
                    // itself, so nesting follows what the tree returns.
                    ValdeVan.Common.ISimpleTreeNode<ITemplateItem> newParentTreeNode = parentTreeNode.AddChild(templateDir);
                    // and load the child-nodes as well
                    if (xmlTreeNode.HasChildNodes)
                    {
                        foreach (XmlNode childXmlTreeNode in xmlTreeNode.ChildNodes)
                        {
                            LoadTemplateTreeStep(childXmlTreeNode, newParentTreeNode);
                        }
                    }
                }
            }

            // check if this is a folder node
            if (string.Equals(xmlTreeNode.Name, XmlTags.VirtualFolder, StringComparison.OrdinalIgnoreCase))
            {
                // get informations about the folder
                string displayName = xmlTreeNode.GetAttributeAsString(XmlTags.DisplayName, "");
                bool expanded = xmlTreeNode.GetAttributeAsBool(XmlTags.Expanded, false);
                bool readOnly = xmlTreeNode.GetAttributeAsBool(XmlTags.ReadOnly, false);
                bool hidden = xmlTreeNode.GetAttributeAsBool(XmlTags.Hidden, false);

                // create the new folder node and add it to the tree
                TemplateFolder templateFolder = new TemplateFolder(displayName);
                templateFolder.Expanded = expanded;
                templateFolder.ReadOnly = readOnly;
                templateFolder.Hidden = hidden;
                ValdeVan.Common.ISimpleTreeNode<ITemplateItem> newParentTreeNode = parentTreeNode.AddChild(templateFolder);
                // and load the child-nodes as well
                if (xmlTreeNode.HasChildNodes)
                {
                    foreach (XmlNode childXmlTreeNode in xmlTreeNode.ChildNodes)
                    {
                        LoadTemplateTreeStep(childXmlTreeNode, newParentTreeNode);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region FindValueNode
        /// <summary>
        /// Finds a value-node for the given option.
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        protected virtual XmlNode FindValueNode(IOption option)
        {
            // get the options-node for the optionvalue
            string path = "//" + XmlTags.Section + "[@" + XmlTags.Type + "='" + XmlTags.OptionValues + "']" +
                "/" + XmlTags.Option + "[@" + XmlTags.Ident + "='" + option.Ident + "']";
            // The search covers any depth, and only the first match counts, so a duplicate option
            // element later in the file is ignored.
            XmlNode result = m_InputDocument.SelectSingleNode(path);
            return result;
        }
        #endregion
    }
}
