/*
 * Keeps a tree of template items under one TemplateRootFolder root in step with template files on
 * disk, with a user template directory and a recently added folder for files the user picks.
 * Structural changes and snapshots go through one lock object. AllNodes hands out a fresh list of
 * visible nodes, and the refresh, lookup and copy methods loop over that list, so the tree can
 * change while they run. Refresh has each non-structural item check its availability, then
 * rebuilds directory nodes from FindTemplates using the current item service. Many methods catch
 * exceptions, write the message to Trace, and fall back to null, false, an empty string or no
 * action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
  /// <summary>
  /// The tree's Data always sits on a root node whose own Data is a TemplateRootFolder, or a copy
  /// of one. RootData and the filter string methods rely on that root folder.
  /// </summary>
  [TypeConverter(typeof(TemplatePropertiesEditorConverter))]
  public class TemplateTree
  {
    /// <summary>Optional service for additional control of items.
    /// This property is initially set to null.</summary>
    public ITemplateItemService ItemService { get { return m_ItemService ?? m_DefaultItemService; } set { m_ItemService = value; } }
    public bool UsingDefaultService { get { return m_ItemService != null; } }

    /// <summary>
    /// Created with null data; every constructor then sets Data. SetUserTemplateDirectory can
    /// replace this whole node, so a node taken earlier from Root or Child may belong to a tree
    /// that is no longer in use.
    /// </summary>
    private SimpleTreeNode<ITemplateItem> m_RootNode = new SimpleTreeNode<ITemplateItem>(null);
    /// <summary>
    /// Monitor locks are reentrant, so methods that hold this lock can still read AllNodes, which
    /// takes it again on the same thread, without deadlocking.
    /// </summary>
    private readonly object _treeNodeAccessLock = new object();

    public TemplateTree(string productName, string rootDir)
    {
      m_RootNode.Data = new TemplateRootFolder(productName, rootDir);
    }

    public TemplateTree(string productName, string rootDir, string fileTypeFilter)
    {
      m_RootNode.Data = new TemplateRootFolder(productName, rootDir, fileTypeFilter);
    }


    /// <summary>
    /// Create a Copy
    /// </summary>
    /// <param name="copy"></param>
    protected TemplateTree(TemplateTree copy)
    {
      // Copy ItemService property:
      ItemService = copy.ItemService;

      // Copy root node with data:
      m_RootNode.Data = copy.Root.Data.CreateCopy();

      // Copy the tree structure
      // Traverse
      foreach (var childNode in copy.Child)
      {
        AddTreeNodeRecFromOtherBranchRec(m_RootNode, childNode);
      }
    }

    /// <summary>
    /// Creates and adds a copy of a node-tree from another node-tree (or the same tree).
    /// The Data objects are copied (ITemplateItem.CreateCopy).
    /// </summary>
    /// <param name="parent">Target parent node</param>
    /// <param name="treeNodeToCopy">Branch containing data objects to copy</param>
    /// <returns></returns>
    public void AddTreeNodeRecFromOtherBranchRec(ISimpleTreeNode<ITemplateItem> parent, ISimpleTreeNode<ITemplateItem> treeNodeToCopy)
    {
      // AddChild returns the new node, which becomes the parent for the next level. The recursion
      // goes as deep as the copied branch, and every Data is a fresh CreateCopy, so the two
      // branches share no items.
      var newParentNode = parent.AddChild(treeNodeToCopy.Data.CreateCopy());

      // Recursively copy subitems:
      foreach (var treeNodeToCopyFromFromOtherBranch in treeNodeToCopy.Children)
      {
        AddTreeNodeRecFromOtherBranchRec(newParentNode, treeNodeToCopyFromFromOtherBranch);
      }
    }

    /// <summary>
    /// Service method.
    /// </summary>
    /// <returns></returns>
    public TemplateTree CreateCopy()
    {
      // The copy constructor reads ItemService through its getter. So a tree with no service of
      // its own gives its copy the shared default as an explicit service. After that, Renamable on
      // the copy asks that service instead of returning false.
      var mru = new TemplateTree(this);
      return mru;
    }

    #region ------ Hierarchy -------------------

    public ISimpleTreeNode<ITemplateItem> Root { get { return m_RootNode; } }

    public TemplateRootFolder RootData { get { return m_RootNode.Data as TemplateRootFolder; } }

    // Child access
    public ICollection<ISimpleTreeNode<ITemplateItem>> Child { get { return m_RootNode.Children; } set { m_RootNode.Children = value; } }
    /// <summary>
    /// Appends straight to the root's children without taking the lock.
    /// </summary>
    public ISimpleTreeNode<ITemplateItem> AddChild(ITemplateItem data) { return m_RootNode.AddChild(data); }

    public IList<ISimpleTreeNode<ITemplateItem>> AllNodes
    {
      get
      {
        try
        {
          // The list is built under the lock and returned as a new object, so callers can iterate
          // it while nodes are added or removed elsewhere.
          lock (_treeNodeAccessLock)
          {
            var res = new List<ISimpleTreeNode<ITemplateItem>>();
            foreach (var node in m_RootNode)
            {
              // Only the hidden node itself is left out; its descendants still appear if they are
              // not hidden. CopyAllFiles, in contrast, drops a hidden node's whole subtree.
              if (node.Data != null && node.Data.Hidden) { continue; }  // skip hidden nodes
              res.Add(node);
            }
            return res;
          }
        }
        catch (Exception ex)
        {
          Trace.WriteLine("Exception in TemplateTree.AllNodes_get: " + ex.Message);
        }
        // Reached only after an exception. IsEqualTo then fails when it builds a list from null,
        // and returns false.
        return null;
      }
    }
    #endregion // Hierarchy 


    public bool IsEqualTo(TemplateTree other)
    {
      try
      {
        if (other == null){return false;}
        if (ReferenceEquals(this, other)){return true;}

        // Root data is compared only when this tree's root has data; a null root here skips the
        // check.
        if (Root.Data != null && !Root.Data.IsEqualTo(other.Root.Data)) return false;

        // The comparison is positional. Both trees must list the same number of visible nodes in
        // the same order, with equal levels and equal data. The same children in a different
        // sibling order compare as unequal.
        var treeNodesCopy = new List<ISimpleTreeNode<ITemplateItem>>(AllNodes);
        var otherTreeNodesCopy = new List<ISimpleTreeNode<ITemplateItem>>(other.AllNodes);

        if (treeNodesCopy.Count != otherTreeNodesCopy.Count){return false;}

        for (int i = 0; i < treeNodesCopy.Count; ++i)
        {

          if (treeNodesCopy[i].Level != otherTreeNodesCopy[i].Level){return false;}
          if (treeNodesCopy[i].Data == null && otherTreeNodesCopy[i].Data != null){return false;}
          if (treeNodesCopy[i].Data != null && otherTreeNodesCopy[i].Data == null){return false;}
          if (treeNodesCopy[i].Data != null && !treeNodesCopy[i].Data.IsEqualTo(otherTreeNodesCopy[i].Data)){return false;}
        }
        return true; // All equal
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.IsEqualTo: " + ex.Message);
      }
      return false;
    }


    public void Refresh(string basePath, BackgroundWorker backgroundWorker = null)
    {
      try
      {
        lock (_treeNodeAccessLock)
        {
          // The snapshot is taken before the loop. Nodes that RefreshAndExpandDirectory creates in
          // this pass are therefore not visited again.
          foreach (var simpleTreeNode in AllNodes)
          {
            if (backgroundWorker != null && backgroundWorker.CancellationPending)
              break;

            // not structure (root, subfolder and classexpansion are obligatory) -> skip it
            if (simpleTreeNode.Data == null) continue;
            // Sub-directories and sub-files are not refreshed on their own; they come back as
            // children when their parent directory is rebuilt.
            if (simpleTreeNode.Data is TemplateSubDirectory) continue;
            if (simpleTreeNode.Data is TemplateSubFile) continue;

            simpleTreeNode.Data.CheckAvailability(basePath);
            RefreshAndExpandDirectory(simpleTreeNode, basePath, backgroundWorker);
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.Refresh: " + ex.Message);
      }
    }

    public void RefreshUserTemplateDirectory(string basePath, BackgroundWorker backgroundWorker = null)
    {
      try
      {
        lock (_treeNodeAccessLock)
        {
          // Stops at the first visible TemplateUserDirectory in AllNodes order and refreshes only
          // that node.
          foreach (var simpleTreeNode in AllNodes)
          {
            if (backgroundWorker != null && backgroundWorker.CancellationPending)
              break;
            var templateUserDirectory = simpleTreeNode.Data as TemplateUserDirectory;
            if (templateUserDirectory != null)
            {
              RefreshAndExpandDirectory(simpleTreeNode, basePath, backgroundWorker);
              return; // Only one UserFolder is possible.
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.RefreshUserTemplateDirectory: " + ex.Message);
      }
    }

    public void RefreshAndExpandDirectory(ISimpleTreeNode<ITemplateItem> directoryTreeNode, string basePath, BackgroundWorker backgroundWorker = null)
    {
      try
      {
        var templateDirectory = directoryTreeNode.Data as TemplateDirectory;
        // Sub-directories never run a search themselves; their content comes from the
        // FindTemplates result of the directory above them.
        if (templateDirectory != null && !(templateDirectory is TemplateSubDirectory))
        {
          lock (_treeNodeAccessLock)
          {
            // reset all subnodes
            directoryTreeNode.Children.Clear();
            // Children are cleared before the search. If FindTemplates throws, the node stays
            // empty until the next refresh.
            var templateList = templateDirectory.FindTemplates(basePath, ItemService, backgroundWorker);

            foreach (var item in templateList)
            {
              directoryTreeNode.Children.Add(item);
              // FindTemplates returns tree nodes, not items. Each is attached here and its Parent
              // is pointed back at the directory node.
              item.Parent = directoryTreeNode;
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.RefreshAndExpandDirectory: " + ex.Message);
      }
    }

    public void AddNewRecentlyAddedItem(string fileName, string displayname)
    {
      // Same lookup or insert as FindOrCreateSubNode, with the resulting node discarded.
      FindOrCreateSubNode(fileName, displayname);
    }

    public ISimpleTreeNode<ITemplateItem> FindOrCreateSubNode(string fileName, string displayname)
    {
      try
      {
        lock (_treeNodeAccessLock)
        {
          var userNode = GetUserTemplateDirectoryNode();
          if (userNode != null)
          {
            var userData = userNode.Data as TemplateUserDirectory;
            if (userData != null)
            {
              // If there is no user directory, its path is empty, or fileName is empty, control
              // skips to the recently added folder below.
              if (!string.IsNullOrEmpty(userData.Path) && !string.IsNullOrEmpty(fileName))
              {
                // Enumerating the user node walks its whole subtree, hidden items included. A file
                // already listed anywhere under it is reused by a case-insensitive file name
                // match.
                foreach (var subtreenode in userNode)
                {
                  if (subtreenode.Data == null) continue;

                  var tdata = subtreenode.Data as TemplateFile;
                  if (tdata == null) { continue; }

                  if (string.Equals(fileName, tdata.FileName, StringComparison.OrdinalIgnoreCase))
                  {
                    if (!string.Equals(displayname, tdata.DisplayName))
                      tdata.DisplayName = displayname;

                    return subtreenode; // success
                  }
                }

                // Example: user path C:\T and file C:\T\a\b\x.tpl give dirname C:\T\a\b and
                // subpath \a\b. A file directly in C:\T gives an empty subpath and goes straight
                // under the user node.
                var dirname = Path.GetDirectoryName(fileName);
                if (dirname.StartsWith(userData.Path))
                {
                  var subpath = dirname.Substring(userData.Path.Length);
                  if (string.IsNullOrEmpty(subpath))
                  { // This should be the standard case
                    return userNode.AddChild(new TemplateSubFile(fileName)
                    {
                      DisplayName = displayname,
                      Fixed = false,
                      Available = true
                    });
                  }

                  // The leading separator makes the first entry empty; splitting \a\b gives "",
                  // "a", "b", and the empty entries are skipped below.
                  var dirarr = subpath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                  if (dirarr != null && dirarr.Length > 0)
                  {
                    var tempTreeNode = userNode;
                    for (int i = 0; i < dirarr.Length; ++i)
                    {
                      if (string.IsNullOrEmpty(dirarr[i])) continue;

                      bool found = false;
                      foreach (var node in tempTreeNode.Children)
                      {
                        var subdir = node.Data as TemplateSubDirectory;
                        // Existing sub-directories are matched by exact, case-sensitive display
                        // name against the path segment. A missing one is created with the user
                        // directory's file mask.
                        if (subdir != null && string.Equals(dirarr[i], subdir.DisplayName))
                        {
                          tempTreeNode = node;
                          found = true;
                          break;
                        }
                      }
                      if (!found) // Create subdirectory
                      {
                        // Attention: Recursion not possible, because nesting must be as long as the tree line of the path.
                        tempTreeNode = tempTreeNode.AddChild(new TemplateSubDirectory(dirarr[i], userData.FileMask));
                      }
                      // Every directory on the path is expanded, so the new file is visible in the
                      // view.
                      if (!tempTreeNode.Data.Expanded)
                        tempTreeNode.Data.Expanded = true;
                    }

                    // The file is added under the deepest directory reached, which for
                    // C:\T\a\b\x.tpl is the node for b.
                    return tempTreeNode.AddChild(new TemplateSubFile(fileName)
                    {
                      DisplayName = displayname,
                      Fixed = false,
                      Available = true
                    });
                  }
                }
              }
            }
          }
          // Other Directories
          ISimpleTreeNode<ITemplateItem> recentlyAddedNode = null;
          // There is no break, so when several folders carry this display name, the last one in
          // AllNodes order is used.
          foreach (var node in AllNodes)
          {
            var folder = node.Data as TemplateFolder;
            if (folder == null) continue;

            if (!string.Equals(folder.DisplayName, "~LabelRecentlyAdded", StringComparison.Ordinal))
              continue;

            recentlyAddedNode = node;
          }

          if (recentlyAddedNode == null)
          {
            // Created as a top-level child of the root. A fresh folder is empty, so the duplicate
            // search in the else branch is skipped.
            recentlyAddedNode = AddChild(new TemplateFolder("~LabelRecentlyAdded"));
          }
          else
          {
            foreach (var subtreenode in recentlyAddedNode)
            {
              if (subtreenode.Data == null) continue;

              var tdata = subtreenode.Data as TemplateFile;
              if (tdata == null) { continue; }

              if (string.Equals(fileName, tdata.FileName, StringComparison.OrdinalIgnoreCase))
              {
                if (!string.Equals(displayname, tdata.DisplayName))
                  tdata.DisplayName = displayname;

                return subtreenode; // success
              }
            }
          }

          // Entries here are plain TemplateFile items, not TemplateSubFile, and Fixed is left at
          // its default.
          var node01 = recentlyAddedNode.AddChild(new TemplateFile(fileName)
          {
            DisplayName = displayname,
            Available = true
          });

          if (!recentlyAddedNode.Data.Expanded)
            recentlyAddedNode.Data.Expanded = true;

          return node01;
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.AddNewRecentlyAddedItem: " + ex.Message);
      }
      return null;
    }

    public bool Renamable(ITemplateItem templateItem)
    {
      try
      {
        // Read-only items are never renamable; folders otherwise always are; any other item type
        // falls through to false.
        if (templateItem.ReadOnly) { return false; }
        if (templateItem is TemplateFolder) { return true; }
        var templateFile = templateItem as TemplateFile;
        if (templateFile != null)
        {
          if (!templateFile.Available) { return false; }
          // Uses the field, not the property, so the shared default service is never asked. A tree
          // without its own service reports no file as renamable.
          if (m_ItemService == null) { return false; }
          return m_ItemService.Renamable(templateFile.FileName); // Ask Service
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.Renamable: " + ex.Message);
      }
      return false;
    }

    public bool ContainsHiddenItems(ISimpleTreeNode<ITemplateItem> topNode)
    {
      try
      {
        if (topNode != null)
        {
          // Checks every node the enumeration of topNode yields, and returns true at the first
          // hidden one.
          foreach (var node in topNode)
          {
            if (node.Data != null && node.Data.Hidden)
            {
              return true;
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.ContainsHiddenItems: " + ex.Message);
      }
      return false;
    }

    public string CreateSaveFileDialogFilterString()
    {
      // "Workcell (.wkc)|*.wkc|Best (.best)|*.best|GUI (.cfg)|*.cfg|All (.*)|*.*";
      try
      {
        // Example: display name Workcell and filter *.wkc give "Workcell
        // (*.wkc)|*.wkc|~FileTypeAllFiles (*.*)|*.*". That is pairs of description and pattern
        // separated by '|', as file dialogs expect. A null RootData throws here and the method
        // returns an empty string.
        return string.Format("{0} ({1})|{1}|{2} (*.*)|*.*", RootData.DisplayName, RootData.FilterText, "~FileTypeAllFiles");
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.CreateSaveFileDialogFilterString: " + ex.Message);
      }
      return string.Empty;
    }

    public string CreateOpenFileDialogFilterString()
    {
      try
      {
        var openFileFilterString = CreateSaveFileDialogFilterString();

        if (!string.IsNullOrEmpty(RootData.SearchDirectory))
        {
          // "SW Package (*.swpkg)|*.swpkg#...#SW Package (*.swpkg;*.ver.txt)|*.swpkg;*.ver.txt"
          //"Workcell (.wkc)|*.wkc|Best (.best)|*.best|GUI (.cfg)|*.cfg|All (.*)|*.*";
          // I. Make Filestring
          var sOpenFileTypesForOpen = "";
          // SearchDirectory holds '#'-separated "description|pattern" entries. For
          // "Pkg|*.swpkg#Bad", the first becomes "Pkg (*.swpkg)|*.swpkg|" and "Bad" is skipped
          // because it has no pattern part.
          var openFileTypesForOpenArray = RootData.SearchDirectory.Split('#');
          foreach (var openFileFilter in openFileTypesForOpenArray)
          {
            if (string.IsNullOrEmpty(openFileFilter)) { continue; }
            var openStringArr = openFileFilter.Split('|');
            if (openStringArr.Length < 2) { continue; }
            sOpenFileTypesForOpen += string.Format("{0} ({1})|{1}|", openStringArr[0], openStringArr[1]);
          }

          // II. Extend filestring with these extensions 
          if (!string.IsNullOrEmpty(sOpenFileTypesForOpen))
          {
            // Inserting before the all-files label keeps that entry last. The example gives
            // "Workcell (*.wkc)|*.wkc|Pkg (*.swpkg)|*.swpkg|~FileTypeAllFiles (*.*)|*.*".
            openFileFilterString = openFileFilterString.Insert(openFileFilterString.IndexOf("~FileTypeAllFiles"), sOpenFileTypesForOpen);
          }
        }
        return openFileFilterString;
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.CreateOpenFileDialogFilterString: " + ex.Message);
      }
      return string.Empty;
    }

    public string GetDefaultExt()
    {
      try
      {
        if (string.IsNullOrEmpty(RootData.FilterText)) { return string.Empty; }
        // Takes the first non-empty ';' entry and removes the asterisks. Example: "*.wkc;*.best"
        // gives ".wkc".
        var filterArr = RootData.FilterText.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        if (filterArr.Length > 0)
        {
          return filterArr[0].Replace("*", "");
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.GetDefaultExt: " + ex.Message);
      } 
      return string.Empty;
    }

    public TemplateUserDirectory GetUserTemplateDirectory()
    {
      try
      {
        lock (_treeNodeAccessLock)
        {
          foreach (var node in AllNodes)
          {
            var data = node.Data as TemplateUserDirectory;
            if (data != null)
            {
              return data;
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.GetUserTemplateDirectory: " + ex.Message);
      }
      return null;
    }

    public void SetUserTemplateDirectory(string directoryPath, string fileTypeFilter, string displayName)
    {
      try
      {
        // An existing user directory is updated in place, and only the non-blank arguments are
        // applied. This step runs outside the lock.
        var userTemplateDirectory = GetUserTemplateDirectory();
        if (userTemplateDirectory != null)
        {
          if (!string.IsNullOrWhiteSpace(directoryPath))
          {
            userTemplateDirectory.Path = directoryPath;
          }
          if (!string.IsNullOrWhiteSpace(fileTypeFilter))
          {
            userTemplateDirectory.FileMask = fileTypeFilter;
          }
          if (!string.IsNullOrWhiteSpace(displayName))
          {
            userTemplateDirectory.DisplayName = displayName;
          }
          return;
        }
        lock (_treeNodeAccessLock)
        {
          var userFolder = new TemplateUserDirectory(directoryPath, fileTypeFilter) { DisplayName = displayName };
          // Find Instrumentation Folder and insert after it, otherwise at the end of the list
          var hasInserted = false;
          // The tree is rebuilt from copies instead of inserting into the existing child
          // collection. Every item in the new tree is therefore a new object, and earlier node and
          // item references no longer belong to it.
          var newRootNode = new SimpleTreeNode<ITemplateItem>(m_RootNode.Data.CreateCopy());

          foreach (var childNode in m_RootNode.Children)
          {
            AddTreeNodeRecFromOtherBranchRec(newRootNode, childNode);

            // Only top-level children are checked. The user folder lands right after an
            // instrumentation directory at that level, or is appended at the end if there is none.
            if (childNode.Data is TemplateInstDirectory)
            {
              newRootNode.AddChild(userFolder);
              hasInserted = true;
            }
          }
          if (!hasInserted)
          {
            newRootNode.AddChild(userFolder);
          }

          // The new root is swapped in while the lock is held, so readers that take the lock see
          // either the old tree or the complete new one.
          m_RootNode = newRootNode;
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.SetUserTemplateDirectory: " + ex.Message);
      }
    }

    public IList<TemplateFile> CopyAllInstrumentationFiles()
    {
      lock (_treeNodeAccessLock)
      {
        var resultFiles = new List<TemplateFile>();
        // For each visible instrumentation directory, its whole subtree is walked, hidden files
        // included. The list is new, but its entries are the tree's own item objects, so changes
        // made to them show in the tree.
        foreach (var simpleTreeNode in AllNodes)
        {
          var instDir = simpleTreeNode.Data as TemplateInstDirectory;
          if (instDir != null)
          {
            foreach (var treeNode in simpleTreeNode)
            {
              var treeData = treeNode.Data as TemplateFile;
              if (treeData != null)
              {
                resultFiles.Add(treeData);
              }
            }
          }
        }
        return resultFiles;
      }
    }

    public IList<TemplateFile> CopyAllFiles()
    {
      lock (_treeNodeAccessLock)
      {
        // The lazy iterator is consumed into a list here, so the whole walk runs while the lock is
        // held. The entries are the tree's own items.
        var resultFiles = new List<TemplateFile>(CopyAllFiles(m_RootNode));
        return resultFiles;
      }
    }

    public bool IsTemplateDisplayNameUsed(string templateDisplayName, string templatePath)
    {
      if (string.IsNullOrWhiteSpace(templateDisplayName)) { return false; }
      lock (_treeNodeAccessLock)
      {
        foreach (var subtreenode in AllNodes)
        {
          var tdata = subtreenode.Data as TemplateFile;
          // A clash needs an equal, case-sensitive display name on a file at a different full
          // path. Example: with "Pump" stored at C:\T\pump.tpl, checking ("Pump", "C:\T\pump.tpl")
          // gives false and ("Pump", "C:\T\other.tpl") gives true. templatePath must already be a
          // full path, because only the stored file name goes through GetFullPath.
          if (tdata != null && 
            string.Equals(tdata.DisplayName, templateDisplayName) &&
            !string.Equals(Path.GetFullPath(tdata.FileName), templatePath, StringComparison.OrdinalIgnoreCase)
            )
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Find first node "UserDirectory"... there was a hint, there could exist another user directory, but userdirectories may be collapsed to one directory,
    /// so the node is unique.
    /// </summary>
    /// <returns></returns>
    private ISimpleTreeNode<ITemplateItem> GetUserTemplateDirectoryNode()
    {
      try
      {
        // Takes no lock itself; FindOrCreateSubNode calls it while holding the lock, and AllNodes
        // locks in any case. Hidden user directories are not found.
        foreach (var node in AllNodes)
        {
          var data = node.Data as TemplateUserDirectory;
          if (data != null)
          {
            return node;
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.GetUserTemplateDirectoryNode: " + ex.Message);
      }
      return null;
    }

    /// <summary>
    /// Find first node "InstrumentationDirectory".
    /// </summary>
    /// <returns></returns>
    private ISimpleTreeNode<ITemplateItem> GetInstTemplateDirectoryNode()
    {
      try
      {
        foreach (var node in AllNodes)
        {
          var data = node.Data as TemplateInstDirectory;
          if (data != null)
          {
            return node;
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in TemplateTree.GetInstTemplateDirectoryNode: " + ex.Message);
      }
      return null;
    }

    private IEnumerable<TemplateFile> CopyAllFiles(ISimpleTreeNode<ITemplateItem> node)
    {
      if (node == null){yield break;}
      // A hidden node cuts off its whole subtree, so files under a hidden folder are never
      // returned.
      if (node.Data != null && node.Data.Hidden){yield break;}

      var file = node.Data as TemplateFile;
      
      // Check node itself
      if (file != null)
      {
        yield return file;
      }

      // Recursively check children.
      if (node.Children != null)
      {
        // Children
        foreach (var childNode in node.Children)
        {
          // Nested iterators yield the files depth-first, each node before its children, in child
          // collection order.
          foreach (var child in CopyAllFiles(childNode))
          {
            // Return all children
            yield return child;
          }
        }
      }
    }


    /// <summary>Optional service for additional control of items.
    /// This property is initially set to null.</summary>
    private ITemplateItemService m_ItemService;
    
    /// <summary>Optional service for additional control of items.
    /// This is the default itemservice constant. It is used when the property ItemService is null.</summary>
    protected static readonly ITemplateItemService m_DefaultItemService = new DefaultTemplateItemService();

  }
}
