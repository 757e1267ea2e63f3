using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Table.Base;


namespace ValdeVan.FluidTools.FlexList.Base
{
  public class FlexListDefinition
  {
    //=========================================================================
    /// <summary>
    /// Consts
    /// </summary>
    private static class XmlTags
    {
      // Elements/Attributes
      public static string Fluidtools = "fluidtools2";
      public static string Creator = "creator";
      public static string Version = "version";
      public static string CreatorName = "FluidTools Listdesigner";
      public static string VersionNumber = "1.0";

      public static string Section = "section";
      public static string Type = "type";
      public static string ListDefinitions = "list-definitions";

      public static string ListDefinition = "list-definition";
      public static string Ident = "ident";
      public static string Name = "name";
      public static string Comment = "comment";    // element!
      public static string SideBySide = "side-by-side";
      public static string GroupResult = "group-result";
      public static string SortResult = "sort-result";
      public static string IncompleteSubSelections = "incomplete-sub-selections";
      public static string ObjectSelection = "object-selection";
      public static string View = "view";
      public static string Properties = "properties";
      public static string SimplifiedQuickFilter = "simplified-quick-filter";
      public static string HidePageSelection = "hide-page-selection";
      public static string DefaultIncludedFiles = "default-included-files";
      public static string AllFiles = "all-files";
      public static string CurrentFile = "current-file";
      public static string ExcludeGlobalObjects = "exclude-global-objects";
    };

    //=========================================================================
    /// <summary>
    /// Fields
    /// </summary>
    private bool _fileOption;
    private bool _sideBySide;
    private string _ident;
    private string _name;
    private string _comment;
    private bool _groupResult;
    private bool _sortResult;





    //=========================================================================
    /// <summary>
    /// public properties
    /// </summary>
    public string Ident
    {
      // A null backing value is replaced by "" on first read, so the getter never returns null.
      get { return _ident ?? (_ident = ""); }
      set { _ident = value; }
    }
    public string Name
    {
      get { return _name ?? (_name = ""); }
      set { _name = value; }
    }
    public string Comment
    {
      get { return _comment ?? (_comment = ""); }
      set { _comment = value; }
    }
    public bool SideBySide
    {
      get { return _sideBySide; }
      set
      {
        _sideBySide = value;
        // Changing side-by-side mode raises ObjectSelectionChanged because it changes how the
        // selections combine and whether grouping is allowed.
        OnObjectSelectionChanged();
      }
    }
    public bool IncompleteSubSelections { get; set; }

    public FlexListObjectSelectionCollection ObjectSelections { get; protected set; }
    public FlexListView View { get; set; }
    ///<summary>Returns the table (may be null at some point of the programm's lifecycle!).</summary>
    public Table2D Table
    {
      get
      {
        var table = View;
        return table;
      }
    }

    public bool GroupResult
    {
      get { return _groupResult; }
      set
      {
        // Grouping is stored only while the definition is groupable; a true value is dropped to
        // false otherwise. Loading therefore has to set SideBySide and the object selections
        // before GroupResult.
        if (value && IsGroupable)
          _groupResult = true;
        else
          _groupResult = false;
      }
    }
    public bool IsGroupable
    {
      get
      {
        try
        {
          // Side-by-side lists are always groupable. Otherwise the list is groupable only when no
          // selection has sub selections, and an empty selection list also counts as groupable.
          if (SideBySide)
            return true;

          // only one object selected but this doesn't have sub selections
          var hasSubSelections = false;
          foreach (var selection in ObjectSelections)
          {
            if (selection.SubSelections.Count > 0)
            {
              hasSubSelections = true;
              break;
            }
          }
          if (!hasSubSelections)
            return true;
        }
        catch (Exception e1)
        {
          Trace.WriteLine("Exception in FlexListDefinition.IsGroupable: " + e1.Message);
        }

        return false;
      }
    }
    public bool SortResult
    {
      get { return _sortResult; }
      set { _sortResult = value; }
    }

    public bool SimplifiedQuickFilter { get; set; }
    // hide or show the page selection.
    // show is the default.
    public bool HidePageSelection { get; set; }
    // if true, all files are included by default, otherwise only the current file.
    public bool IncludeAllFilesByDefault { get; set; }
    // if true, global objects are excluded if they have no relationship
    // in this report.
    public bool ExcludeGlobalObjects { get; set; }


    //=========================================================================
    /// <summary>
    /// ctors
    /// </summary>
    public FlexListDefinition() : this(new FlexListView())
    {
    }
    private FlexListDefinition(FlexListView view)
    {
      // These two options default to true, which differs from the false defaults used when loading
      // attributes that are absent.
      SimplifiedQuickFilter = true;
      IncludeAllFilesByDefault = true;

      View = view;

      ObjectSelections = new FlexListObjectSelectionCollection();
      ObjectSelections.CollectionChanged += OnObjectSelectionsCollectionChanged;
    }
    /// <summary>
    /// The view is copied first through the chained ctor, so the copy never shares the source's
    /// view instance.
    /// </summary>
    protected FlexListDefinition(FlexListDefinition source) : this(source.View.CreateCopy())
    {
      try
      {
        _ident = source.Ident;
        _name = source.Name;
        _comment = source.Comment;
        // Writing the field instead of the property keeps ObjectSelectionChanged from firing
        // during the copy.
        _sideBySide = source.SideBySide;
        // The backing field is written directly, which skips the IsGroupable check in the setter;
        // the copy keeps GroupResult even before its selections are added.
        _groupResult = source.GroupResult;
        _sortResult = source.SortResult;
        SimplifiedQuickFilter = source.SimplifiedQuickFilter;
        HidePageSelection = source.HidePageSelection;
        IncompleteSubSelections = source.IncompleteSubSelections;
        IncludeAllFilesByDefault = source.IncludeAllFilesByDefault;
        ExcludeGlobalObjects = source.ExcludeGlobalObjects;

        for (int i = 0; i < source.ObjectSelections.Count; i++)
          ObjectSelections.Add(source.ObjectSelections[i].CreateCopy());
      }
      catch(Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.ctor(FlexListDefinition): " + e1.Message);
      }
    }


    //=========================================================================
    /// <summary>
    /// Creates and returns a copy.
    /// Uses the copy ctor FlexListDefinition(source).
    /// </summary>
    public FlexListDefinition CreateCopy()
    {
      var copy = new FlexListDefinition(this);
      return copy;
    }




    //=========================================================================
    /// <summary>
    /// Event raised when the object selection changed.
    /// </summary>
    public event EventHandler ObjectSelectionChanged;
    protected virtual void OnObjectSelectionChanged()
    {
      var handler = ObjectSelectionChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }



    //=========================================================================
    private void OnObjectSelectionsCollectionChanged(object sender, EventArgs e)
    {
      OnObjectSelectionChanged();
    }


    /////////////////////////////////////////////////////////////////////////////
    // Load/Save

    //=========================================================================
    /// <summary>
    /// Save
    /// </summary>
    public bool Save(string fileName)
    {
      // Reuses the option captured by the most recent Load(Stream); it is false when nothing has
      // been loaded.
      return Save(fileName, _fileOption);
    }
    public bool Save(string fileName, bool fileOption)
    {
      try
      {
        var doc = new XmlDocument();
        var decl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
        doc.AppendChild(decl);

        var root = CreateRootElement(doc);
        doc.AppendChild(root);

        var section = CreateSection(doc, XmlTags.ListDefinitions);
        root.AppendChild(section);
        {
          var child = ToXmlElement(doc);
          section.AppendChild(child);
        }

        // An empty properties section is always written after the list-definitions section.
        section = CreatePropertiesSection(doc);
        root.AppendChild(section);

        // The Save(fileName, fileOption) overload is an extension in this code base; it is not the
        // standard XmlDocument.Save.
        return doc.Save(fileName, fileOption);
      }
      catch(Exception e)
      {
        Trace.WriteLine("Exception in FlexListDefinition.Save(file): " + e.Message);
      }

      return false;
    }
    private static XmlElement CreateRootElement(XmlDocument doc)
    {
      var root = doc.CreateElement(XmlTags.Fluidtools);
      root.AddAttribute(XmlTags.Creator, XmlTags.CreatorName);
      root.AddAttribute(XmlTags.Version, XmlTags.VersionNumber);
      return root;
    }
    private static XmlElement CreateSection(XmlDocument doc, string type)
    {
      var section = doc.CreateElement(XmlTags.Section);
      section.AddAttribute(XmlTags.Type, type);
      return section;
    }
    private static XmlElement CreatePropertiesSection(XmlDocument doc)
    {
      var section = doc.CreateElement(XmlTags.Section);
      section.AddAttribute(XmlTags.Type, XmlTags.Properties);
      return section;
    }

    //=========================================================================
    /// <summary>
    /// WriteTo(Stream)
    /// </summary>
    public bool WriteTo(Stream stream, XmlWriterSettings settings = null)
    {
      try
      {
        var doc = new XmlDocument();
        var root = ToXmlElement(doc);

        using (var writer = XmlWriter.Create(stream, settings))
        {
          root.WriteTo(writer);
        }
        
        return true;
      }
      catch (Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.WriteTo(Stream): " + e1.Message);
      }

      return false;
    }
    public bool WriteTo(XmlWriter writer)
    {
      try
      {
        var doc = new XmlDocument();
        var root = ToXmlElement(doc);

        root.WriteTo(writer);

        return true;
      }
      catch (Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.WriteTo(XmlWriter): " + e1.Message);
      }

      return false;
    }

    //=========================================================================
    /// <summary>
    /// ToXmlDocument()
    /// </summary>
    public XmlElement ToXmlElement(XmlDocument doc)
    {
      var flexlistDefinition = doc.CreateElement(XmlTags.ListDefinition);

      try
      {
        if (!string.IsNullOrEmpty(Ident))
          flexlistDefinition.AddAttribute(XmlTags.Ident, Ident);
        if (!string.IsNullOrEmpty(Name))
          flexlistDefinition.AddAttribute(XmlTags.Name, Name);
        // Boolean attributes are written only when true, and loading reads a missing attribute as
        // false.
        if (SideBySide)
          flexlistDefinition.AddAttribute(XmlTags.SideBySide, SideBySide);
        if (GroupResult)
          flexlistDefinition.AddAttribute(XmlTags.GroupResult, GroupResult);
        if (SortResult)
          flexlistDefinition.AddAttribute(XmlTags.SortResult, SortResult);
        if (IncompleteSubSelections)
          flexlistDefinition.AddAttribute(XmlTags.IncompleteSubSelections, IncompleteSubSelections);
        // SimplifiedQuickFilter defaults to true in the constructor, but an absent attribute loads
        // as false, so a false value still round-trips correctly.
        if (SimplifiedQuickFilter)
          flexlistDefinition.AddAttribute(XmlTags.SimplifiedQuickFilter, SimplifiedQuickFilter);
        if (HidePageSelection)
          flexlistDefinition.AddAttribute(XmlTags.HidePageSelection, HidePageSelection);
        if (ExcludeGlobalObjects)
          flexlistDefinition.AddAttribute(XmlTags.ExcludeGlobalObjects, ExcludeGlobalObjects);

        // This attribute is always written. Loading treats anything other than "current-file"
        // (case-insensitive) as all files.
        if (IncludeAllFilesByDefault)
          flexlistDefinition.AddAttribute(XmlTags.DefaultIncludedFiles, XmlTags.AllFiles);
        else
          flexlistDefinition.AddAttribute(XmlTags.DefaultIncludedFiles, XmlTags.CurrentFile);

        if (!string.IsNullOrEmpty(Comment))
        {
          // The comment is stored as a child element rather than an attribute, and an empty
          // comment is omitted.
          var comment = doc.CreateElement(XmlTags.Comment);
          comment.InnerText = Comment;
          flexlistDefinition.AppendChild(comment);
        }

        if (ObjectSelections != null && ObjectSelections.Count > 0)
        {
          foreach (var selection in ObjectSelections)
          {
            var node = selection.Save(doc);
            flexlistDefinition.AppendChild(node);
          }
        }

        if (View != null)
        {
          var viewNode = View.ToXmlElement(doc, XmlTags.View);
          if (viewNode != null)
            flexlistDefinition.AppendChild(viewNode);
        }
      }
      catch(Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.Save: " + e1.Message);
      }

      return flexlistDefinition;
    }


    //=========================================================================
    /// <summary>
    /// Loads the flexlist definition from the specified file.
    /// </summary>
    public bool Load(string fileName)
    {
      try
      {
        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
          return Load(stream);
        }
      }
      catch (Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.Load(file): " + e1.Message);
      }

      return false;
    }

    //=========================================================================
    /// <summary>
    /// Loads the flexlist definition from the specified stream.
    /// </summary>
    public bool Load(Stream stream)
    {
      try
      {
        var doc = new XmlDocument();
        // Stores the file option so that a later Save(fileName) writes with the same option.
        if (!doc.Load(stream, out _fileOption))
          return false;

        // The first list-definition element anywhere in the document is used, and any later ones
        // are ignored.
        var xpath = $"//{XmlTags.ListDefinition}";
        var definition = doc.SelectSingleNode(xpath);
        if (definition != null)
        {
          return Load(definition);
        }
      }
      catch (Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.Load(stream): " + e1.Message);
      }

      return false;
    }

    //=========================================================================
    public bool Load(XmlNode definitionNode)
    {
      try
      {
        if (definitionNode != null)
        {
          Ident = definitionNode.GetAttributeAsString(XmlTags.Ident, "");
          Name = definitionNode.GetAttributeAsString(XmlTags.Name, "");
          // SideBySide is set before GroupResult because the GroupResult setter depends on
          // IsGroupable. GroupResult is applied after the selections are loaded, so IsGroupable
          // sees the loaded selections.
          SideBySide = definitionNode.GetAttributeAsBool(XmlTags.SideBySide, false);
          var groupResult = definitionNode.GetAttributeAsBool(XmlTags.GroupResult, false);
          SortResult = definitionNode.GetAttributeAsBool(XmlTags.SortResult, false);
          IncompleteSubSelections = definitionNode.GetAttributeAsBool(XmlTags.IncompleteSubSelections, false);
          SimplifiedQuickFilter = definitionNode.GetAttributeAsBool(XmlTags.SimplifiedQuickFilter, false);
          HidePageSelection = definitionNode.GetAttributeAsBool(XmlTags.HidePageSelection, false);
          ExcludeGlobalObjects = definitionNode.GetAttributeAsBool(XmlTags.ExcludeGlobalObjects, false);
          // A missing attribute defaults to all files.
          var s = definitionNode.GetAttributeAsString(XmlTags.DefaultIncludedFiles, XmlTags.AllFiles);
          if (string.Equals(s, XmlTags.CurrentFile, StringComparison.OrdinalIgnoreCase))
            IncludeAllFilesByDefault = false;
          else
            IncludeAllFilesByDefault = true;

          var xpath = XmlTags.Comment;
          var node = definitionNode.SelectSingleNode(xpath);
          // When there is no comment element, Comment keeps its previous value.
          if (node != null)
            Comment = node.InnerText;

          xpath = XmlTags.ObjectSelection;
          var selectionNode = definitionNode.SelectNodes(xpath);
          // Existing selections are replaced only when the XML contains at least one; otherwise
          // the current ones are kept. Selections that fail to load are skipped.
          if (selectionNode != null && selectionNode.Count > 0)
          {
            ObjectSelections.Clear();
            foreach (XmlNode chlidNode in selectionNode)
            {
              var selection = new FlexListObjectSelection();
              if (selection.Load(chlidNode))
                ObjectSelections.Add(selection);
            }
          }

          GroupResult = groupResult;

          xpath = XmlTags.View;
          var viewNode = definitionNode.SelectSingleNode(xpath);
          if (viewNode != null)
            View.Load(viewNode);

          return true;
        }
      }
      catch(Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.Load(XmlNode): " + e1.Message);
      }

      return false;
    }

    
    //=========================================================================
    /// <summary>
    /// Returns true if the file can be loaded for the ListDefinition.
    /// </summary>
    public static bool IsValidListDefinition(string fileName)
    {
      try
      {
        if (string.IsNullOrEmpty(fileName))
          return false;
        if (!File.Exists(fileName))
          return false;

        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
          return IsValidListDefinition(stream);
        }
      }
      catch (Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.IsValidListDefinition(fileName): " + e1.Message);
      }

      return false;
    }

    //=========================================================================
    /// <summary>
    /// Returns true if the data of the stream can be loaded for the list definition.
    /// </summary>
    public static bool IsValidListDefinition(Stream stream)
    {
      try
      {
        var doc = new XmlDocument();
        if (!doc.Load(stream, out _))
          return false;

        var xpath = $"//{XmlTags.ListDefinition}";
        var definition = doc.SelectSingleNode(xpath);
        if (definition != null)
        {
          // general test
          string query = XmlTags.ObjectSelection;
          string query2 = XmlTags.View;
          // A file counts as valid only when its list definition has both an object selection and
          // a view; Load itself does not require either.
          if (definition.SelectSingleNode(query) != null
            && definition.SelectSingleNode(query2) != null)
            return true;
        }
      }
      catch (Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.IsValidListDefinition(stream): " + e1.Message);
      }

      return false;
    }



    //=========================================================================
    /// <summary>
    /// IsEqualTo(other)
    /// </summary>
    public bool IsEqualTo(FlexListDefinition other)
    {
      try
      {
        if (other == null)
          return false;
        if (ReferenceEquals(this, other))
          return true;

        if (!string.Equals(Ident, other.Ident))
          return false;

        if (!string.Equals(Name, other.Name))
          return false;

        // The string getters never return null, so an unset value and an empty one compare as
        // equal.
        if (!string.Equals(Comment, other.Comment))
          return false;

        if (SideBySide != other.SideBySide)
          return false;

        if (GroupResult != other.GroupResult)
          return false;

        if (SortResult != other.SortResult)
          return false;

        if (IncompleteSubSelections != other.IncompleteSubSelections)
          return false;

        if (SimplifiedQuickFilter != other.SimplifiedQuickFilter)
          return false;

        if (HidePageSelection != other.HidePageSelection)
          return false;

        if (ExcludeGlobalObjects != other.ExcludeGlobalObjects)
          return false;

        if (IncludeAllFilesByDefault != other.IncludeAllFilesByDefault)
          return false;


        //
        // ObjectSelection
        //
        if (ObjectSelections == null && other.ObjectSelections != null)
          return false;
        if (ObjectSelections != null && other.ObjectSelections == null)
          return false;
        // Selections are compared pairwise in order, so the same selections in a different order
        // are not equal.
        if (ObjectSelections.Count != other.ObjectSelections.Count)
          return false;

        for (int i = 0; i < ObjectSelections.Count; i++)
        {
          if (!ObjectSelections[i].IsEqualTo(other.ObjectSelections[i]))
            return false;
        }

        //
        // View
        //
        if (View == null && other.View != null)
          return false;
        if (View != null && other.View == null)
          return false;
        if (View != null && !View.IsEqualTo(other.View))
          return false;

        return true;
      }
      catch(Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.IsEqualTo: " + e1.Message);
      }

      return false;
    }




    //=========================================================================
    /// <summary>
    /// Enables the sorting of the result selection.
    /// </summary>
    public void EnableSort()
    {
      try
      {
        // The field is set directly, matching the SortResult setter; View.Sorting is assumed to
        // exist and to have a level 0 slot.
        _sortResult = true;

        if (View.Sorting.IsEmpty)
        {
          var level = new FlexListSortCriteriaList();
          // With no sort criteria yet, one criterion on column 0 is created so that enabling
          // sorting has a visible effect.
          level.Add(new FlexListSortColumnInfo(0));
          View.Sorting.Levels[0] = level;
        }
      }
      catch(Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.: " + e1.Message);
      }
    }

    //=========================================================================
    /// <summary>
    /// Retrieves information about the row or column divider that the specified
    /// point is on.
    /// If none is found, PointOnEdgeResult.None is returned.
    /// </summary>
    public Table2D.PointOnEdgeResult PointOnEdge(Point point, int epsilon)
    {
      if (View == null)
        return Table2D.PointOnEdgeResult.None;

      return View.PointOnEdge(point, epsilon);
    }

    //=========================================================================
    /// <summary>
    /// Moves the specified column divider to a new position.
    /// Basically, the width of the to-be-resized column is changed.
    /// The method will not allow a negative column width nor a width that the column
    /// becomes larger than the total table width.
    ///
    /// This method is based on the result test of "PointOnEdge()".
    ///
    /// The movement is specified by the point where the mouse is down
    /// and the number of pixels to move.
    /// The epsilon is used to control the exact column at the original point. Normally
    /// epsilon is about 3 or 4 pixels.
    ///
    /// If this method returns false, the result is about to be clipped at the left or
    /// right border. (no scrollbars yet!)
    /// </summary>
    public bool MoveColumnDivider(Point point, int epsilon,
      int horzMovement, bool maintainTableWidth)
    {
      if (View == null)
        return false;

      return View.MoveColumnDivider(point, epsilon, horzMovement, maintainTableWidth);
    }

    //=========================================================================
    /// <summary>
    /// Moves the specified row divider to a new position.
    /// Basically, the height of the to-be-resized row is changed.
    /// The method will not allow a negative row height nor a height that the row
    /// becomes larger than the total table height.
    ///
    /// This method is based on the result test of "PointOnEdge()" (0).
    /// The movement is specified by the point where the mouse is down
    /// and the number of pixels to move.
    /// The epsilon is used to control the exact column at the original point. Normally
    /// epsilon is about 3 or 4 pixels.
    /// </summary>
    public bool MoveRowDivider(Point point, int epsilon, int verMovement, bool maintainHeightOfHeader)
    {
      if (View == null)
        return false;

      return View.MoveRowDivider(point, epsilon, verMovement, maintainHeightOfHeader);
    }

    //=========================================================================
    /// <summary>
    /// Apply one change to each cell in the table having the style id that should
    /// be changed. Change parameters can be anything to change in a cell.
    /// These change parameters are not exclusive, so multiple properties can
    /// be changed at the same time (e.g. text alignment, word wrapping).
    ///
    /// Based on the translation table builder, the change parameters are:
    /// - Font
    /// - word wrapping on/off (single line = false)
    /// - horizontal alignment of the text (left,center,right)
    /// - vertical alignment of the text (top,middle,bottom)
    /// </summary>
    public bool ApplyUniformStyle(StyleChangeParams styleChangeParams)
    {
      if (View == null)
        return false;

      return View.ApplyUniformStyle(styleChangeParams);
    }

    //=========================================================================
    /// <summary>
    /// Collected used table styles.
    /// </summary>
    public bool CollectUsedTableStyles(ref UsedTableStyles usedTableStyles)
    {
      if (View == null)
        return false;

      return View.CollectUsedTableStyles(ref usedTableStyles);
    }

    //=========================================================================
    public bool UnifyStyles()
    {
      if (View == null)
        return false;

      return View.UnifyStyles();
    }

    //=========================================================================
    /// <summary>
    /// Collects the different unique values of the property of all valid and included
    /// flexlist objects.
    /// </summary>
    public string[] CollectPropertyValues(FlexListObjectSelection flexListObjectSelection,
      IFlexListObject rootObject, string propertyName)
    {
      try
      {
        if (flexListObjectSelection == null || string.IsNullOrEmpty(propertyName))
          return new string[] { };

        var selection = FindSelection(flexListObjectSelection);
        if (selection == null)
          return new string[] { };

        var tree = selection.SelectObjects(rootObject, false, false, null, false);
        if (tree == null)
          return new string[] { };

        var hash = new HashSet<string>();
        foreach (var node in tree)
        {
          if (node.IsRoot)
            continue;
          if (!node.IsLeaf)
            continue;

          // Only leaf nodes of the selected object tree contribute, and each contributes the
          // property of its first data object. Empty values are skipped and the result is sorted
          // with the default string comparer.
          var value = node.Data[0].GetPropertyValue(propertyName, null).GetValue();
          if (!string.IsNullOrEmpty(value) && !hash.Contains(value))
          {
            hash.Add(value);
          }
        }

        var list = new List<string>(hash);
        list.Sort();
        return list.ToArray();
      }
      catch(Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.CollectPropertyValues: " + e1.Message);
      }

      return new string[] { };
    }

    //=========================================================================
    /// <summary>
    /// IdentifyOnlineShoppingBasketColumns()
    /// </summary>
    internal bool IdentifyOnlineShoppingBasketColumns(out int indexOfPartNumber,
      out int indexOfSupplier, out int indexOfQuantityNumber,
      out int indexOfIdentCode1, out int indexOfIdentCode2)
    {
      indexOfPartNumber = -1;
      indexOfSupplier = -1;
      indexOfQuantityNumber = -1;
      indexOfIdentCode1 = -1;
      indexOfIdentCode2 = -1;
      try
      {
        if (View == null)
          return false;

        // we need at least a PartNumber column
        // the order of columns is part number / version / supplier
        var rowTemplate = View.GetPositionRowTemplate();
        // rowTemplate is indexed per column, so it must hold at least Columns.Count entries. When
        // a marker appears in several columns, the last column containing it wins.
        for (int i = 0; i < View.Columns.Count; i++)
        {
          if (string.IsNullOrEmpty(rowTemplate[i]))
            continue;

          if (rowTemplate[i].Contains("dki-attribute[~DKIPartNumber]"))
            indexOfPartNumber = i;
          if (rowTemplate[i].Contains("user-attribute[~DKISupplier]"))
            indexOfSupplier = i;
          // The quantity cell must match exactly, while the other markers only need to be
          // contained in the cell.
          if (rowTemplate[i] == "quantity")
            indexOfQuantityNumber = i;
          if (rowTemplate[i].Contains("dki-attribute[~DKIIdentCode1]"))
            indexOfIdentCode1 = i;
          if (rowTemplate[i].Contains("dki-attribute[~DKIIdentCode2]"))
            indexOfIdentCode2 = i;
        }

        // A part number column and a supplier column are both required; quantity and the ident
        // codes stay optional at -1.
        if (indexOfPartNumber > -1 && indexOfSupplier > -1)
        {
          return true;
        }
      }
      catch (Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.IdentifyOnlineShoppingBasketColumns: " + e1.Message);
      }

      return false;
    }

    //=========================================================================
    public bool HasOnlineShoppingBasketColumns()
    {
      int value1, value2, value3, value4, value5;
      return IdentifyOnlineShoppingBasketColumns(out value1, out value2, out value3,
        out value4, out value5);
    }

    //=========================================================================
    public void ExchangeUserAttribute(string oldAttributeName, string newAttributeName)
    {
      try
      {
        if (View == null)
          return;
        if (string.IsNullOrEmpty(oldAttributeName))
          return;
        if (string.IsNullOrEmpty(newAttributeName))
          return;

        foreach (var column in View.Columns)
        {
          var flColumn = column as FlexListColumnProperties;
          if (flColumn != null)
          {
            var heading = flColumn.Heading;
            // Headings are compared ordinally, so only an exact, case-sensitive heading is
            // renamed.
            if (string.Equals(heading, oldAttributeName, StringComparison.Ordinal))
              flColumn.Heading = newAttributeName;
          }
        }

        // Cell text is replaced as a plain substring, so any "attribute[...]" ending in the old
        // name is rewritten, including dki- and user- prefixed forms.
        var query = $"attribute[{oldAttributeName}]";
        var replace = $"attribute[{newAttributeName}]";
        foreach (var cell in View.MainCells)
        {
          var content = cell.Content as string;
          if (content != null)
          {
            cell.Content = content.Replace(query, replace);
          }
        }
      }
      catch(Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.ExchangeUserAttribute: " + e1.Message);
      }
    }

    //=========================================================================
    /// <summary>
    /// Cable- and Terminalstrip-Report workaround for FT2.1:
    /// The designation of the cable or terminalstrip was displayed (in case above),
    /// instead of the supplier article of the cable or terminalstrip.
    /// </summary>
    public void CorrectInitialSelectionInCableAndTerminalstripReports(IFlexListObject rootObject)
    {
      if (rootObject == null)
        return;
      if (ObjectSelections == null || ObjectSelections.Count == 0)
        return;
      // Only the first object selection is examined, and only when it has a non-empty filter.
      if (ObjectSelections[0].Filter == null || ObjectSelections[0].Filter.IsEmpty)
        return;

      // Bug #208
      if (!string.Equals(ObjectSelections[0].ObjectClass, "cable")
          && !string.Equals(ObjectSelections[0].ObjectClass, "terminal-strip"))
      {
        return;
      }

      try
      {
        // Criteria[0] is indexed directly, so an empty criteria list throws and ends in the catch
        // below.
        var crit = ObjectSelections[0]?.Filter?.Criteria[0];
        if (crit == null)
          return;
        if (!crit.IsActive)
        {
          // this shouldn't be the case anyway!
          return;
        }
        if (!string.Equals(crit.Property, "designation"))
        {
          // the initial selection is not a designation
          return;
        }
        // Only the placeholder values "-W1" and "-X1" are treated as the initial selection; any
        // other value is left unchanged.
        if (!string.Equals(crit.Value1, "-W1") && !string.Equals(crit.Value1, "-X1"))
        {
          // just not the initial selection, so it should be the user selection
          return;
        }

        // look up the device selection to retrieve the correct initial selection
        var selectionList = new List<FlexListObjectSelection.CriterionValues>(
          ObjectSelections[0].EnumerateCriterionValues(rootObject, null));
        if (selectionList == null || selectionList.Count == 0)
          return;
        if (selectionList[0].Values == null || selectionList[0].Values.Count == 0)
          return;

        foreach (var entry in selectionList)
        {
          // Every pass reads selectionList[0] and never entry, so the loop repeats the same test
          // and assignment once per entry.
          if (!string.Equals(selectionList[0].Criterion.Property, "designation"))
          {
            // initial selection should be a designation
            continue;
          }

          if (string.Equals(selectionList[0].Criterion.Value1, "-W1")
              || string.Equals(selectionList[0].Criterion.Value1, "-X1"))
          {
            // user selection
            ObjectSelections[0].Filter.Criteria[0].Value1 = selectionList[0].Values[0];
          }
        }

      }
      catch (Exception e1)
      {
        Trace.WriteLine("Exception in FlexListDefinition.CorrectInitialSelectionInCableAndTerminalstripReports: " + e1.Message);
      }
    }




    /////////////////////////////////////////////////////////////////////////////
    // Private

    //=========================================================================
    /// <summary>
    /// returns the column for the given point.
    /// overshoot is the area around the column.
    /// if the point is within the range, the column index is returned.
    /// </summary>
    private int GetColumnIndexAtPoint(Point point, int epsilon)
    {
      if (View == null || View.Columns.Count == 0)
        return -1;

      // A negative epsilon would make the left boundary larger than the right one, so no edge
      // could ever match.
      if (epsilon < 0)
        return -1; // epsilon must be bigger than -1!

      // Not within the table!
      if ((point.X + epsilon < 0) || (point.Y + epsilon < 0))
        return -1;

      int leftBoundary = point.X - epsilon;
      int rightBoundary = point.X + epsilon;

      // Widths are rounded up before summing, e.g. columns 10.2 and 20.1 give edges at 11 and 32,
      // and those edges are compared against point.X ± epsilon.
      int totalWidth = (int)Math.Ceiling(View.Columns[0].Width);
      int colIndex = 1; // start by second because we have already added the first!
      while (true)
      {
        // An edge inside the window means the divider to the right of column colIndex-1 was hit,
        // so that column is the one to resize.
        if (leftBoundary <= totalWidth && totalWidth <= rightBoundary)
          return colIndex - 1; // we found our value

        // After the last column no width is added, which lets the final edge be tested once more
        // before colIndex passes Count and -1 is returned.
        if (colIndex < View.Columns.Count)
          totalWidth += (int)Math.Ceiling(View.Columns[colIndex].Width);

        colIndex++;
        if (colIndex > View.Columns.Count)
          return -1; // we have not found anything to resize!
      }
    }

    //=========================================================================
    /// <summary>
    /// Returns the row for the given point.
    /// overshoot is the area around the colunm.
    /// </summary>
    private int GetRowIndexAtPoint(Point point, int epsilon)
    {
      if (View == null || View.Columns.Count == 0)
        return -1;

      if (epsilon < 0)
        return -1; // epsilon must be bigger than -1!

      // Not within the table!
      if ((point.X + epsilon < 0) || (point.Y + epsilon < 0))
        return -1;

      int topBoundary = point.Y - epsilon;
      int bottomBoundary = point.Y + epsilon;

      // Guards only on Columns.Count, so an empty Rows list throws here; the walk then adds row
      // heights until a cumulative edge falls within point.Y ± epsilon.
      int totalHeight = (int)Math.Ceiling(View.Rows[0].Height); // we need the height of the first row!
      int rowIndex = 1; // start by second because we have already added the first!
      while(true)
      {
        // A hit on an edge at or past the last row returns the last row index instead of an
        // out-of-range one.
        if (topBoundary <= totalHeight && totalHeight <= bottomBoundary)
        {
          if (rowIndex < View.Rows.Count)
            return rowIndex - 1; // we found our value

          return View.Rows.Count - 1;
        }

        if (rowIndex < View.Rows.Count)
          totalHeight += (int)Math.Ceiling(View.Rows[rowIndex].Height);
        else
          totalHeight += (int)Math.Ceiling(View.Rows[View.Rows.Count - 1].Height);
        rowIndex++;

        // Stops as soon as the cumulative height reaches the bottom of the window; this is the
        // only exit when no edge matches.
        if (totalHeight >= bottomBoundary)
          return -1; // we have not found anything to resize!
      }
    }

    //=========================================================================
    /// <summary>
    /// Gets the FlexListObjectSelection that exactly matches the given selection.
    /// </summary>
    internal FlexListObjectSelection FindSelection(FlexListObjectSelection selectionToSearch)
    {
      if (ObjectSelections == null)
        return null;

      // Returns the first match from each selection's own search, which may be a nested sub
      // selection rather than a top-level one.
      foreach (var selection in ObjectSelections)
      {
        var result = selection.FindPathTo(selectionToSearch);
        if (result != null)
          return result;
      }
      return null;
    }
  }
}
