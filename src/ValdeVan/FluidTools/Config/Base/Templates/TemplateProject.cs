/*
 * Reads a project file, either plain or GZip-compressed XML, and turns its contents into a tree of
 * template items. FindTemplates first confirms the file exists through CheckAvailability. The
 * file-level FindAndAddTemplates then opens the file and decompresses it if needed. The
 * reader-level overload walks the XML, recursing into nested circuits sections, and
 * FixDisplayNames then asks the template item service for display names. The project always
 * reports ReadOnly as true, while Fixed is a settable flag that copies carry over.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
  public class TemplateProject : TemplateDirectory
  {
    #region Properties

    public override bool ReadOnly
    {
      get
      {
        bool readOnly = true;
        return (readOnly);
      }
      // The setter is empty, so the project stays read-only whatever is assigned.
      set { }
    }

    public override bool Fixed
    {
      get { return (m_Fixed); }
      set { m_Fixed = value; }
    }

    #endregion
    #region Constructor

    public TemplateProject(string fileName) : base(fileName, null)
    {

    }

    protected TemplateProject(TemplateProject copy) : base(copy)
    {
      // Copies the settable Fixed flag so the copy reports the same value as the source.
      Fixed = copy.Fixed;
    }

    #endregion
    #region Public methods

    public override ITemplateItem CreateCopy()
    {
      ITemplateItem copy = new TemplateProject(this);
      return (copy);
    }

    public override bool IsEqualTo(ITemplateItem other)
    {
      try
      {
        var otherTemplateProject = other as TemplateProject;
        if (otherTemplateProject == null) return (false);
        #region object references are equal
        if (ReferenceEquals(this, otherTemplateProject)) return (true);
        #endregion

        return (base.IsEqualTo(other));
      }
      catch (Exception exc)
      {
        Trace.WriteLine("Exception in TemplateProject.IsEqualTo: " + exc.Message);
      }
      return (false);
    }

    public override void CheckAvailability(string basePath)
    {
      try
      {
        // Available is reset first, so an empty Path, a missing file or an exception all leave the
        // project marked unavailable.
        Available = false;
        if (string.IsNullOrEmpty(Path)) return;
        string fullPath = GetFullPath(basePath);
        if (File.Exists(fullPath)) Available = true;
      }
      catch (Exception exc)
      {
        Trace.WriteLine("Exception in TemplateProject.CheckAvailability: " + exc.Message);
      }
    }

    public override List<SimpleTreeNode<ITemplateItem>> FindTemplates(string basePath, ITemplateItemService templateItemService, BackgroundWorker backgroundWorker)
    {
      try
      {
        // A project already marked available is not rechecked; if the file has vanished since, the
        // File.Exists check in FindAndAddTemplates returns an empty list instead.
        if (!Available) CheckAvailability(basePath);
        if (Available && (templateItemService != null))
        {
          string fullPath = GetFullPath(basePath);
          List<SimpleTreeNode<ITemplateItem>> result = FindAndAddTemplates(fullPath, templateItemService, backgroundWorker);
          FixDisplayNames(result, templateItemService);
          return (result);
        }
      }
      catch (Exception exc)
      {
        Trace.WriteLine("Exception in TemplateProject.FindTemplates: " + exc.Message);
      }
      // An unavailable project, a null service or an exception all yield an empty list, never
      // null.
      return (new List<SimpleTreeNode<ITemplateItem>>(0));
    }

    private List<SimpleTreeNode<ITemplateItem>> FindAndAddTemplates(string fullPath, ITemplateItemService templateItemService, BackgroundWorker backgroundWorker)
    {
      List<SimpleTreeNode<ITemplateItem>> result = new List<SimpleTreeNode<ITemplateItem>>();
      try
      {
        if (string.IsNullOrEmpty(fullPath)) return (new List<SimpleTreeNode<ITemplateItem>>(0));
        if (templateItemService == null) return (new List<SimpleTreeNode<ITemplateItem>>(0));
        if (!File.Exists(fullPath)) return (new List<SimpleTreeNode<ITemplateItem>>(0));
        FileInfo fileInfo = new FileInfo(fullPath);
        // The file's read-only attribute is passed down and becomes the ReadOnly value of items
        // built from properties sections.
        bool isOurFileReadOnly = fileInfo.IsReadOnly;
        XmlReaderSettings settings = new XmlReaderSettings
        {
          IgnoreComments = true,
          IgnoreProcessingInstructions = true,
          IgnoreWhitespace = true
        };
        using (FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
        {
          Stream stream = null;
          if (fs.IsGZipCompressed())
          {
            // leaveOpen is true, so the FileStream's using block is what closes the file.
            stream = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress, true);
          }
          else
          {
            stream = fs;
          }
          using (XmlReader reader = XmlReader.Create(stream, settings))
          {
            result = FindAndAddTemplates(reader, isOurFileReadOnly, templateItemService, backgroundWorker);
          }
        }
      }
      catch (Exception exc)
      {
        Trace.WriteLine("Exception in TemplateProject.FindAndAddTemplates: " + exc.Message);
      }
      // If parsing throws, result still holds the empty list created at the start, so no partial
      // results are returned.
      return (result);
    }

    private List<SimpleTreeNode<ITemplateItem>> FindAndAddTemplates(XmlReader reader, bool isProjectReadOnly,
      ITemplateItemService templateItemService, BackgroundWorker backgroundWorker)
    {
      List<SimpleTreeNode<ITemplateItem>> result = new List<SimpleTreeNode<ITemplateItem>>();
      bool circuitsDone = false;
      string nextFileName = string.Empty;
      // In a recursive call the reader sits on the opening section element, so the end element at
      // this same depth closes exactly that section and ends the call.
      int depth = reader.Depth;
      while (reader.Read())
      {
        // On cancellation, reading stops and the nodes gathered so far are returned.
        if ((backgroundWorker != null) && backgroundWorker.CancellationPending) break;
        if ((reader.Name == "section") && (reader.NodeType == XmlNodeType.EndElement) && (reader.Depth == depth)) break;
        if (reader.NodeType != XmlNodeType.Element) continue;
        // Within one call, the first circuits section is only flagged. Its content is read by this
        // same loop, so its items land flat in this level's result. Each later circuits section is
        // read by a recursive call and wrapped in a subdirectory.
        if ((reader.Name == "section") && string.Equals(reader.GetAttribute("type"), "circuits"))
        {
          if (!circuitsDone)
          {
            circuitsDone = true;
          }
          else
          {
            string name = reader.GetAttribute("name");
            // An empty element has no end tag, so recursing into it would read past its siblings
            // until the document ends; it gets no children instead.
            List<SimpleTreeNode<ITemplateItem>> children = reader.IsEmptyElement ? new List<SimpleTreeNode<ITemplateItem>>() : FindAndAddTemplates(reader, isProjectReadOnly, templateItemService, backgroundWorker);
            // The children are cleared only after the section has been read, so the reader still
            // moves past its content.
            if (!string.IsNullOrEmpty(name) && name.Contains("~ObjectsToBePlaced")) { children.Clear(); }
            if (children.Count > 0)
            {
              // The section's name attribute becomes the subdirectory path, with no display name.
              TemplateSubDirectory item = new TemplateSubDirectory(name, null) {Available = true};
              var parent = new ValdeVan.Common.SimpleTreeNode<ITemplateItem>(item);
              foreach (var child in children)
              {
                parent.Children.Add(child);
                child.Parent = parent;
              }
              result.Add(parent);
            }
          }
        }
        if (reader.Name == "file")
        {
          // The name is kept until the next file element and pairs with the following properties
          // section.
          nextFileName = reader.GetAttribute("name");
        }
        if ((reader.Name == "section") && string.Equals(reader.GetAttribute("type"), "properties"))
        {
          string name = reader.GetAttribute("name");
          // A "~VirtualObjects" marker in either the section name or the pending file name
          // suppresses the item, and clearing nextFileName also keeps later properties sections
          // from reusing it.
          if ((!string.IsNullOrEmpty(name) && name.Contains("~VirtualObjects")) ||
               (!string.IsNullOrEmpty(nextFileName) && nextFileName.Contains("~VirtualObjects")))
          {
            nextFileName = null;
            name = null;
          }
          if (!string.IsNullOrEmpty(nextFileName))
          {
            // The item path joins the project path and the file name with '|', for example "p.prj"
            // and "a.xml" give "p.prj|a.xml"; the section's name attribute is the display name.
            TemplateSubFile item = new TemplateSubFile(Path + "|" + nextFileName) {DisplayName = name, ReadOnly = isProjectReadOnly, Available = true};
            result.Add(new ValdeVan.Common.SimpleTreeNode<ITemplateItem>(item));
          }
        }
        if (reader.Name == "file-ref")
        {
          string filePath = reader.GetAttribute("src");
          // A src that starts with one separator but not two gets the project file's directory
          // prepended. With '\' as separator, Path "C:\proj\x.prj" and src "\t.xml" give
          // "C:\proj\t.xml".
          if (!string.IsNullOrEmpty(filePath) && (filePath.Length > 1) && (filePath[0] == System.IO.Path.DirectorySeparatorChar) && (filePath[1] != System.IO.Path.DirectorySeparatorChar))
          {
            filePath = filePath.Insert(0, System.IO.Path.GetDirectoryName(Path));
          }
          TemplateSubFile item = new TemplateSubFile(filePath) {Available = true};
          result.Add(new ValdeVan.Common.SimpleTreeNode<ITemplateItem>(item));
        }
      }
      return (result);
    }

    private void FixDisplayNames(List<SimpleTreeNode<ITemplateItem>> result, ITemplateItemService templateItemService)
    {
      // Each node yielded by the top-level nodes' enumerators is visited, and only TemplateFile
      // items are renamed.
      if (result.Count == 0) return;
      foreach (var resultItem in result)
      {
        foreach (ISimpleTreeNode<ITemplateItem> child in resultItem)
        {
          var childFile = child.Data as TemplateFile;
          if (childFile == null) continue;
          #region file has no path or hidden file
          if (string.IsNullOrEmpty(childFile.FileName)) continue;
          // File names containing '|', as built for embedded entries above, are skipped and keep
          // their section names.
          if (childFile.FileName.Contains("|")) continue;
          #endregion

          string displayName = templateItemService.GetTemplateName(childFile.FileName);
          // The service's name replaces the current one only when it is non-empty.
          if (!string.IsNullOrEmpty(displayName))
          {
            childFile.DisplayName = displayName;
          }
        }
      }
    }
    #endregion
  }
}
