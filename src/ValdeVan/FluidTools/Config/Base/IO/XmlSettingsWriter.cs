/*
 * Turns a sequence of options into an XML settings tree and writes it to one of three targets: a
 * caller-supplied XmlWriter, a stream, or a file. ToXmlElement builds a root element with a single
 * option-values section, stores that section in m_OutputRootNode, and then lets every option call
 * back into the matching Visit overload through Accept. Each Visit appends an XML comment
 * describing the option, followed by an option element that holds the value or child items.
 * Template trees are written recursively by a static method that other code can also call with its
 * own flags.
 */
using ValdeVan.Common;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.Options;
using ValdeVan.FluidTools.Config.Base.Templates;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.IO
{
	/// <summary>
	/// Writer for a Xml formatted options data structure.
	/// </summary>
	public class XmlSettingsWriter : XmlSettingsReaderAndWriter, IOptionsWriter, IIntegerOptionVisitor, IDoubleOptionVisitor, IMeasureOptionVisitor, IPathOptionVisitor,
		IWindowStateListOptionVisitor, IComponentLibraryStateListOptionVisitor, IDatabaseStateListOptionVisitor, ITranslationTableStateListOptionVisitor, IStringDictionaryOptionVisitor, ITemplateTreeOptionVisitor
	{
			//==========================================================================================
			// Attributes

		/// <summary>
		/// Gets or sets the name of the application writing the settings.
		/// </summary>
		/// <value>The name of the application.</value>
		public string AppName { get; set; }

		/// <summary>
		/// Gets or sets the version of the file format.
		/// </summary>
		/// <value>The version of the file format.</value>
		public string FormatVersion { get; set; }

		/// <summary>
		/// Gets or sets the version written to the settings root.
		/// </summary>
		/// <value>The version.</value>
		public string Version { get; set; }

		public bool Enabled { get; set; }

		/// <summary>
		/// Wraps m_FileName, the same field the constructor sets and WriteToFile saves to.
		/// </summary>
		public string FileName { get { return m_FileName; } set { m_FileName = value; } }

		public bool SaveDefaultValues { get; set; }

		/// <summary>
		/// Stream target, used only when no XmlWriter was given.
		/// </summary>
		protected Stream m_Stream;

		protected XmlWriterSettings m_XmlWriterSettings;

		/// <summary>
		/// Caller-owned writer; when set, it takes precedence over the stream and the file name.
		/// </summary>
		protected XmlWriter m_XmlWriter;

		protected string m_FileName;

		/// <summary>
		/// The section element that every Visit overload appends to; it is set by ToXmlElement
		/// before any option is visited and is replaced on each save.
		/// </summary>
		protected XmlNode m_OutputRootNode;

		/// <summary>
		/// Passed through to the document Save extension when writing to a file.
		/// </summary>
		protected bool m_SaveCompressed;

			//==========================================================================================
			// Constructor(s)

		protected internal XmlSettingsWriter(string fileName, Stream stream, XmlWriter xmlWriter, XmlWriterSettings xmlWriterSettings, bool saveCompressed)
		{
			// Any of the three targets may be null; SaveValuesFrom decides which one is used at
			// save time.
			m_FileName = fileName;
			m_Stream = stream;
			m_XmlWriter = xmlWriter;
			m_XmlWriterSettings = xmlWriterSettings;
			m_SaveCompressed = saveCompressed;

			// Default root version attribute; setting Version to null or empty later leaves the
			// attribute out of the output.
			Version = "0.3";
		}

			//==========================================================================================
			// Methods

		public virtual bool SaveValuesFrom(IEnumerable<IOption> options)
		{
			// The targets are tried in a fixed order: XmlWriter first, then stream, then file
			// name. The first one that is present decides the result, even when it fails. With no
			// target at all, the method returns false.
			try
			{
				if (m_XmlWriter != null)
				{
					return WriteToXmlWriter(options);
				}

				if (m_Stream != null)
				{
					return WriteToStream(options);
				}

				if (!string.IsNullOrEmpty(m_FileName))
				{
					return WriteToFile(options);
				}
			}
			catch (Exception e)
			{
				// The WriteTo methods catch their own exceptions, so this mainly covers failures
				// outside them.
				Trace.WriteLine("Exception in XmlSettingsWriter.SaveValuesFrom: " + e.Message);
			}
			return false;
		}

		protected virtual bool WriteToStream(IEnumerable<IOption> options)
		{
			try
			{
				var doc = new XmlDocument();
				var root = ToXmlElement(doc, options);
				// Disposing the created writer at the end of the using block flushes the element
				// into m_Stream; whether the stream itself is closed follows m_XmlWriterSettings.
				using (var xmlWr = XmlWriter.Create(m_Stream, m_XmlWriterSettings))
				{
					// The root is never appended to doc here, and an unattached element can still
					// be serialized; no XML declaration is written on this path.
					root.WriteTo(xmlWr);
				}
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.WriteToStream(): " + e.Message);
			}
			return false;
		}

		protected virtual bool WriteToXmlWriter(IEnumerable<IOption> options)
		{
			try
			{
				var doc = new XmlDocument();
				var root = ToXmlElement(doc, options);
				// The writer is neither flushed nor disposed here, because the caller owns it and
				// controls when output is completed.
				root.WriteTo(m_XmlWriter);
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.WriteToXmlWriter(): " + e.Message);
			}
			return false;
		}

		protected virtual bool WriteToFile(IEnumerable<IOption> options)
		{
			try
			{
				var doc = new XmlDocument();
				// Only the file path gets an explicit utf-8 declaration, because here the whole
				// document is saved rather than a single element.
				var xmlDec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
				doc.AppendChild(xmlDec);
				var root = ToXmlElement(doc, options);
				doc.AppendChild(root);

				// The result comes from the Save extension, so a failed save that does not throw
				// still yields false.
				return doc.Save(m_FileName, m_SaveCompressed);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.WriteToFile(): " + e.Message);
			}
			return false;
		}

		/// <summary>
		/// Returns the root even if building fails partway through; the catch below logs the error
		/// and leaves whatever options were already appended.
		/// </summary>
		protected virtual XmlElement ToXmlElement(XmlDocument doc, IEnumerable<IOption> options)
		{
			var settingsNode = doc.CreateElement(XmlSettingsReader.XmlTags.Root);
			try
			{
				// Each of the three root attributes is written only when its property is
				// non-empty.
				if (!string.IsNullOrEmpty(AppName))
				{
					settingsNode.AddAttribute(XmlSettingsReader.XmlTags.Creator, AppName);
				}

				if (!string.IsNullOrEmpty(FormatVersion))
				{
					settingsNode.AddAttribute(XmlSettingsReader.XmlTags.Format, FormatVersion);
				}

				if (!string.IsNullOrEmpty(Version))
				{
					settingsNode.AddAttribute(XmlSettingsReader.XmlTags.Version, Version);
				}

				var sectionNode = doc.CreateElement(XmlSettingsReader.XmlTags.Section);
				sectionNode.AddAttribute(XmlSettingsReader.XmlTags.Type, XmlSettingsReader.XmlTags.OptionValues);

				settingsNode.AppendChild(sectionNode);

				// This must be assigned before the loop: the Visit overloads return without
				// writing anything while m_OutputRootNode is null.
				m_OutputRootNode = sectionNode;

				foreach (var option in options)
				{
					// Double dispatch: each option calls the Visit overload for its own type, and
					// that overload appends to m_OutputRootNode.
					option.Accept(this);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.ToXmlElement: " + e.Message);
			}
			return settingsNode;
		}

		/// <summary>
		/// Returns the new element so callers can add attributes or child items to it. It returns
		/// null, and appends nothing, when the parent, its owner document or the ident is missing.
		/// </summary>
		protected virtual XmlNode AppendOption(XmlNode xmlNode, string ident, string value, bool visible)
		{
			if (xmlNode == null
				|| xmlNode.OwnerDocument == null
				|| string.IsNullOrEmpty(ident))
			{
				return null;
			}

			var newNode = xmlNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Option);
			newNode.AddAttribute(XmlSettingsReader.XmlTags.Ident, ident);
			// The Visible attribute is written only for hidden options, so a missing attribute
			// means the option is visible.
			if (!visible)
			{
				newNode.AddAttribute(XmlSettingsReader.XmlTags.Visible, visible);
			}
			newNode.InnerText = value;
			xmlNode.AppendChild(newNode);
			return newNode;
		}

		public virtual void Visit<T>(GenericOption<T> option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				// The comment text is built by joining fragments that each end in a space. For an
				// option with Ident "Speed" it begins " Speed type=\"…\" default-value=\"…\" ",
				// and a value-range part is added only when the option has a range.
				var comment = CreateOptionIdentAndTypeInfo(option);
				comment += CreateDefaultValueInfo(option);
				comment += CreateValueRangeInfo(option);

				// The comment is appended before the option element, so in the section it sits as
				// the preceding sibling of the element it describes.
				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				AppendOption(m_OutputRootNode, option.Ident, option.GetValue(), option.Visible);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(GenericOption): " + e.Message);
			}
		}

		public virtual void Visit<T>(ConstrainedGenericOption<T> option)
			where T : IComparable<T>
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateOptionIdentAndTypeInfo(option);
				comment += CreateDefaultValueInfo(option);
				comment += CreateValueRangeInfo(option);
				// Unlike the integer, double and measure paths, constrained options always get
				// both min and max in the comment.
				comment += CreateConstraintInfo(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				AppendOption(m_OutputRootNode, option.Ident, option.GetValue(), option.Visible);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(ConstrainedGenericOption): " + e.Message);
			}
		}

		public virtual void Visit(IntegerOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}

			try
			{
				// Min and max appear in the comment only when the option defines them.
				var comment = CreateIntegerOptionInfoString(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				AppendOption(m_OutputRootNode, option.Ident, option.GetValue(), option.Visible);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(IntegerOption): " + e.Message);
			}
		}

		public virtual void Visit(DoubleOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateDoubleOptionInfoString(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				AppendOption(m_OutputRootNode, option.Ident, option.GetValue(), option.Visible);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(DoubleOption): " + e.Message);
			}
		}

		public virtual void Visit(MeasureOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateUnitOptionInfoString(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				// The number is formatted with the invariant culture, so the decimal separator is
				// always '.', whatever the current locale. The unit goes into a separate attribute
				// instead of the element text.
				var newNode = AppendOption(m_OutputRootNode, option.Ident, option.Value.Value.ToString(CultureInfo.InvariantCulture), option.Visible);
				newNode.AddAttribute(XmlSettingsReader.XmlTags.Unit, option.Value.Unit);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(MeasureOption): " + e.Message);
			}
		}

		public virtual void Visit(WindowStateListOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateOptionIdentAndTypeInfo(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				// List-like options pass null text and carry their data as child Item elements.
				var newNode = AppendOption(m_OutputRootNode, option.Ident, null, option.Visible);

				// Each window state becomes one Item element holding all of its geometry, scroll,
				// zoom and flag values as attributes, so an empty list leaves an empty option
				// element.
				foreach (var state in option.Value)
				{
					var windowNode = m_OutputRootNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Item);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.FileName, state.FileName);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.X, state.Location.X);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.Y, state.Location.Y);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.Width, state.Size.Width);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.Height, state.Size.Height);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.ScrollX, state.FocusPoint.X);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.ScrollY, state.FocusPoint.Y);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.Minimized, state.Minimized);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.Maximized, state.Maximized);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.Zoom, state.Zoom);
					windowNode.AddAttribute(XmlSettingsReader.XmlTags.ShowIndex, state.ShowIndex);

					newNode.AppendChild(windowNode);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(WindowStateListOption): " + e.Message);
			}
		}

		public virtual void Visit(ComponentLibraryStateListOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateOptionIdentAndTypeInfo(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				var newNode = AppendOption(m_OutputRootNode, option.Ident, null, option.Visible);

				foreach (var state in option.Value)
				{
					var databaseNode = m_OutputRootNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Item);
					databaseNode.AddAttribute(XmlSettingsReader.XmlTags.FileName, state.FileName);

					// A null folder list is skipped, and so is each null or empty folder name
					// inside it; every remaining name becomes a Folder child element with the name
					// as its text.
					if (state.m_RemoveCluster != null)
					{
						foreach (var folderName in state.m_RemoveCluster)
						{
							if (string.IsNullOrEmpty(folderName))
							{
								continue;
							}
							var subNode = m_OutputRootNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Folder);
							subNode.InnerText = folderName;
							databaseNode.AppendChild(subNode);
						}
					}
					newNode.AppendChild(databaseNode);
				}

			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(ComponentLibraryStateListOption): " + e.Message);
			}
		}

		public virtual void Visit(DatabaseStateListOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateOptionIdentAndTypeInfo(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				var newNode = AppendOption(m_OutputRootNode, option.Ident, null, option.Visible);

				// Only the file name of each state is persisted.
				foreach (var state in option.Value)
				{
					var databaseNode = m_OutputRootNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Item);
					databaseNode.AddAttribute(XmlSettingsReader.XmlTags.FileName, state.FileName);
					newNode.AppendChild(databaseNode);
				}

			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(DatabaseStateListOption): " + e.Message);
			}
		}

		public virtual void Visit(TranslationTableStateListOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateOptionIdentAndTypeInfo(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				var newNode = AppendOption(m_OutputRootNode, option.Ident, null, option.Visible);

				foreach (var state in option.Value)
				{
					var databaseNode = m_OutputRootNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Item);
					databaseNode.AddAttribute(XmlSettingsReader.XmlTags.FileName, state.FileName);
					newNode.AppendChild(databaseNode);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(TranslationTableStateListOption): " + e.Message);
			}
		}

		public void Visit(StringDictionaryOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateOptionIdentAndTypeInfo(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				var newNode = AppendOption(m_OutputRootNode, option.Ident, null, option.Visible);

				// Each dictionary entry becomes an Item element with Key and Value attributes; the
				// order of entries follows the dictionary's enumeration.
				foreach (var kvp in option.Value)
				{
					var itemNode = m_OutputRootNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Item);
					itemNode.AddAttribute(XmlSettingsReader.XmlTags.Key, kvp.Key);
					itemNode.AddAttribute(XmlSettingsReader.XmlTags.Value, kvp.Value);
					newNode.AppendChild(itemNode);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(StringDictionaryOption): " + e.Message);
			}
		}

		public virtual void Visit(PathOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateOptionIdentAndTypeInfo(option);
				// The "Variable" detail is used for both the default shown in the comment and the
				// stored value, so both are written in the same form.
				comment += CreateDefaultValueInfo(option, "Variable");

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				AppendOption(m_OutputRootNode, option.Ident, option.GetValue("Variable"), option.Visible);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(PathOption): " + e.Message);
			}
		}

		public virtual void Visit(TemplateTreeOption option)
		{
			if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
			{
				return;
			}
			try
			{
				var comment = CreateOptionIdentAndTypeInfo(option);

				m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(comment));

				// A null node from AppendOption makes WriteTemplateTreeOption return immediately.
				var node = AppendOption(m_OutputRootNode, option.Ident, null, option.Visible);
				// Both flags are false here, so availability is never written, and directory
				// children are not written either. Folder children are still written, because
				// folders always recurse.
				WriteTemplateTreeOption(node, option.Value.Root, false, false);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Exception in XmlSettingsWriter.Visit(TemplateTreeOption): " + e.Message);
			}
		}

		/// <summary>
		/// Writes one tree node under optionNode and recurses into its children. Boolean attributes
		/// are generally written only when true, so a missing attribute means false. The three type
		/// checks below are separate ifs rather than else-ifs, so data matching more than one type
		/// gets an element for each match.
		/// </summary>
		public static void WriteTemplateTreeOption(
		  XmlNode optionNode,
		  ISimpleTreeNode<ITemplateItem> node,
		  bool includeAvailablility,
		  bool includeSubDirsAndSubFiles)
		{
			if (optionNode == null)
			{
				return;
			}
			if (node == null || node.Data == null)
			{
				return;
			}

			if (node.Data is TemplateFile templateFile)
			{
				// Sub-files get their own tag so the two kinds can be told apart when the file is
				// read back.
				var fileNode = templateFile is TemplateSubFile ?
					optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.SubFile) :
					optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.File);
				// The path is written after RestoreFolderVariables rather than as a raw property.
				fileNode.AddAttribute(XmlSettingsReader.XmlTags.Path, templateFile.RestoreFolderVariables());
				fileNode.AddAttribute(XmlSettingsReader.XmlTags.DisplayName, templateFile.DisplayName);
				// Available is written only when the caller asks for it and the value is true.
				if (includeAvailablility && templateFile.Available)
				{
					fileNode.AddAttribute(XmlSettingsReader.XmlTags.Available, templateFile.Available);
				}
				if (templateFile.ReadOnly)
				{
					fileNode.AddAttribute(XmlSettingsReader.XmlTags.ReadOnly, templateFile.ReadOnly);
				}
				if (templateFile.Hidden)
				{
					fileNode.AddAttribute(XmlSettingsReader.XmlTags.Hidden, templateFile.Hidden);
				}
				if (templateFile.Fixed)
				{
					fileNode.AddAttribute(XmlSettingsReader.XmlTags.Fixed, templateFile.Fixed);
				}
				optionNode.AppendChild(fileNode);
			}

			if (node.Data is TemplateDirectory templateDirectory)
			{
				XmlNode directoryNode;
				// The subtype checks run in this order and the first match picks the tag; any
				// other directory type falls back to the plain Directory tag.
				if (templateDirectory is TemplateSubDirectory)
				{
					directoryNode = optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.SubDirectory);
				}
				else if (templateDirectory is TemplateInstDirectory)
				{
					directoryNode = optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.InstDirectory);
				}
				else if (templateDirectory is TemplateUserDirectory)
				{
					directoryNode = optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.UserDirectory);
				}
				else if (templateDirectory is TemplateProject)
				{
					directoryNode = optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Project);
				}
				else
				{
					directoryNode = optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.Directory);
				}
				directoryNode.AddAttribute(XmlSettingsReader.XmlTags.Path, templateDirectory.RestoreFolderVariables());
				directoryNode.AddAttribute(XmlSettingsReader.XmlTags.FilePattern, templateDirectory.FileMask);
				if (templateDirectory.SearchSubdirectories)
				{
					directoryNode.AddAttribute(XmlSettingsReader.XmlTags.IncludeSubDirs, templateDirectory.SearchSubdirectories);
				}
				directoryNode.AddAttribute(XmlSettingsReader.XmlTags.DisplayName, templateDirectory.DisplayName);
				if (templateDirectory.Expanded)
				{
					directoryNode.AddAttribute(XmlSettingsReader.XmlTags.Expanded, templateDirectory.Expanded);
				}
				if (includeAvailablility && templateDirectory.Available)
				{
					directoryNode.AddAttribute(XmlSettingsReader.XmlTags.Available, templateDirectory.Available);
				}
				// Fixed and ReadOnly are never written for subdirectories, even when they are set.
				if (templateDirectory.Fixed && !(templateDirectory is TemplateSubDirectory))
				{
					directoryNode.AddAttribute(XmlSettingsReader.XmlTags.Fixed, templateDirectory.Fixed);
				}
				if (templateDirectory.ReadOnly && !(templateDirectory is TemplateSubDirectory))
				{
					directoryNode.AddAttribute(XmlSettingsReader.XmlTags.ReadOnly, templateDirectory.ReadOnly);
				}
				if (templateDirectory.Hidden)
				{
					directoryNode.AddAttribute(XmlSettingsReader.XmlTags.Hidden, templateDirectory.Hidden);
				}
				optionNode.AppendChild(directoryNode);
				// Directory children are written only when includeSubDirsAndSubFiles is true;
				// otherwise only the directory element itself is written.
				if (includeSubDirsAndSubFiles && node.Children != null && node.Children.Count > 0)
				{
					foreach (var child in node.Children)
					{
						WriteTemplateTreeOption(directoryNode, child, includeAvailablility, includeSubDirsAndSubFiles);
					}
				}
			}

			if (node.Data is TemplateFolder templateFolder)
			{
				XmlNode folderNode;
				// A root folder stores its filter text and, only when availability is requested
				// and the search directory is non-empty, that directory. It never writes ReadOnly
				// or Hidden.
				if (templateFolder is TemplateRootFolder rootFolder)
				{
					folderNode = optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.VirtualRootFolder);
					folderNode.AddAttribute(XmlSettingsReader.XmlTags.DisplayName, rootFolder.DisplayName);
					folderNode.AddAttribute(XmlSettingsReader.XmlTags.DefaultFilePattern, rootFolder.FilterText);
					if (includeAvailablility && !string.IsNullOrEmpty(rootFolder.SearchDirectory))
					{
						folderNode.AddAttribute(XmlSettingsReader.XmlTags.AdditionalFileFilter, rootFolder.SearchDirectory);
					}
					if (templateFolder.Expanded)
					{
						folderNode.AddAttribute(XmlSettingsReader.XmlTags.Expanded, templateFolder.Expanded);
					}
				}
				else
				{
					folderNode = optionNode.OwnerDocument.CreateElement(XmlSettingsReader.XmlTags.VirtualFolder);
					folderNode.AddAttribute(XmlSettingsReader.XmlTags.DisplayName, templateFolder.DisplayName);
					if (templateFolder.Expanded)
					{
						folderNode.AddAttribute(XmlSettingsReader.XmlTags.Expanded, templateFolder.Expanded);
					}
					if (templateFolder.ReadOnly)
					{
						folderNode.AddAttribute(XmlSettingsReader.XmlTags.ReadOnly, templateFolder.ReadOnly);
					}
					if (templateFolder.Hidden)
					{
						folderNode.AddAttribute(XmlSettingsReader.XmlTags.Hidden, templateFolder.Hidden);
					}
				}
				optionNode.AppendChild(folderNode);
				// Folder children are always recursed, and both flags are passed on unchanged, so
				// a directory nested inside a folder still follows includeSubDirsAndSubFiles.
				if (node.Children != null && node.Children.Count > 0)
				{
					foreach (var child in node.Children)
					{
						WriteTemplateTreeOption(folderNode, child, includeAvailablility, includeSubDirsAndSubFiles);
					}
				}
			}
		}

		protected string CreateOptionIdentAndTypeInfo(IOption option)
		{
			// The leading and trailing spaces keep the text apart from the comment delimiters and
			// from the next fragment.
			var info = string.Format(" {0} type=\"{1}\" ", option.Ident, option.GetTypeName());
			return info;
		}

		/// <summary>
		/// detail is passed straight to GetDefaultValue; the path option uses it, while the other
		/// callers leave it null.
		/// </summary>
		protected string CreateDefaultValueInfo(IOption option, string detail = null)
		{
			var info = string.Format("default-value=\"{0}\" ", option.GetDefaultValue(detail));
			return info;
		}

		protected string CreateIntegerOptionInfoString(IntegerOption option)
		{
			var retVal = CreateOptionIdentAndTypeInfo(option);
			retVal += CreateDefaultValueInfo(option);

			if (option.HasMinimum())
			{
				// string.Format without a provider uses the current culture here, unlike the
				// invariant-culture value written for measure options.
				retVal += string.Format("min=\"{0}\" ", option.GetMinimum());
			}

			if (option.HasMaximum())
			{
				retVal += string.Format("max=\"{0}\" ", option.GetMaximum());
			}

			retVal += CreateValueRangeInfo(option);
			return retVal;
		}

		protected string CreateDoubleOptionInfoString(DoubleOption option)
		{
			var retVal = CreateOptionIdentAndTypeInfo(option);
			retVal += CreateDefaultValueInfo(option);

			if (option.HasMinimum())
			{
				retVal += string.Format("min=\"{0}\" ", option.GetMinimum());
			}

			if (option.HasMaximum())
			{
				retVal += string.Format("max=\"{0}\" ", option.GetMaximum());
			}

			retVal += CreateValueRangeInfo(option);
			return retVal;
		}

		protected string CreateUnitOptionInfoString(MeasureOption option)
		{
			var retVal = CreateOptionIdentAndTypeInfo(option);
			retVal += CreateDefaultValueInfo(option);

			if (option.HasMinimum())
			{
				retVal += string.Format("min=\"{0}\" ", option.GetMinimum());
			}

			if (option.HasMaximum())
			{
				retVal += string.Format("max=\"{0}\" ", option.GetMaximum());
			}

			retVal += CreateValueRangeInfo(option);
			return retVal;
		}

		/// <summary>
		/// Returns an empty string when the option has no value range, so the comment simply has no
		/// value-range part.
		/// </summary>
		protected string CreateValueRangeInfo<T>(GenericOption<T> option)
		{
			var valueRange = option.GetValueRangeAsCommaSeparatedString();
			if (!string.IsNullOrEmpty(valueRange))
			{
				return string.Format("value-range=\"{0}\" ", valueRange);
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Both bounds are formatted unconditionally, using the current culture.
		/// </summary>
		protected string CreateConstraintInfo<T>(ConstrainedGenericOption<T> option)
			where T : IComparable<T>
		{
			var retVal = string.Empty;
			retVal += string.Format("min=\"{0}\" ", option.GetMinimum());
			retVal += string.Format("max=\"{0}\" ", option.GetMaximum());
			return retVal;
		}


	}
}
