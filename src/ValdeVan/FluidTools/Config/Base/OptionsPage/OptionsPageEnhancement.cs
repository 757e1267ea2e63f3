/*
 * Turns the XML definition of an options page into a filled-in copy driven by the current option
 * values. GetEnhancedPageDefinition runs the steps in a fixed order. Each step deep-clones its
 * input, so the caller's node is left unchanged, and returns null on failure, which the next step
 * passes on as null. Hidden options are removed first. Cells then receive values, value lists and
 * min/max references. EvaluateAttributes then replaces option idents in attributes with option
 * values and strips the quotes from literals. Translation and the indeterminate flag come last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
  /// <summary/>
  public abstract class OptionsPageEnhancement
  {
    /// <summary>
    /// Enhance offline page with values and min, max and value-range attributes
    /// </summary>
    public static XmlNode GetEnhancedPageDefinition(XmlNode pageNode, OptionsCollection Options, Common.IContentTranslator translator)
    {
      // A null options collection is not rejected here; each option-based step returns its input
      // unchanged when the collection is null or empty.
      if (pageNode == null) return null;
      try
      {
        // Removal runs first so that later steps never look up or fill cells that will not be
        // shown.
        XmlNode clonedNode = RemoveHiddenOptions(pageNode, Options);
        clonedNode = AddValues(clonedNode, Options);
        // These two steps add attributes before EvaluateAttributes runs: the quoted value lists
        // are later unquoted as literals, while the unquoted "X.Min" and "X.Max" references are
        // looked up as option idents.
        clonedNode = AddValueRangeAndValueNamesAttribute(clonedNode, Options);
        clonedNode = AddMinMaxAttribute(clonedNode, Options);
        clonedNode = EvaluateAttributes(clonedNode, Options);
        // Translation follows evaluation so it sees the final texts, including value-names added
        // above with their quotes already stripped.
        clonedNode = TranslateTildeTexts(clonedNode, translator);
        // This step runs last so that EvaluateAttributes never tries to resolve the indeterminate
        // attribute as an option ident.
        clonedNode = AddIndeterminateAttribute(clonedNode, Options);
        return clonedNode;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in OptionsPageEnhancement.GetEnhancedPageDefinition: " + ex.Message); }
      return null;
    }
    /// <summary>
    /// EvaluateAttributes leaves these attributes as written and does not resolve them as option
    /// idents.
    /// </summary>
    private static List<String> _filterAttributes = new List<string>() { @"type", @"option", @"col-span" };
    /// <summary>
    /// These attributes have their values passed through the translator by TranslateTildeTexts.
    /// </summary>
    private static List<String> _tildeTextAttributes = new List<String>() { @"text", @"value-names", @"error-message", @"tooltip", @"cue-banner" };

    #region Constructors...
    /// <summary/>
    protected OptionsPageEnhancement() { }
    #endregion

    #region Methods...
    /// <summary/>
    public static XmlNode AddIndeterminateAttribute(XmlNode pageXmlNode, OptionsCollection options)
    {
      if (pageXmlNode == null) { return null; }
      // A null or empty collection returns the same node, not a copy.
      if (options == null || options.Count == 0) { return pageXmlNode; }
      try
      {
        XmlNode clonedNode = pageXmlNode.CloneNode(true);
        // In XPath, a cell without a type attribute fails @type != 'label', so such cells are
        // skipped along with label cells; the same filter is used for values and value lists.
        string xpath = @"//cell[@type != 'label' and @option]";
        var cellDefinitions = clonedNode.SelectNodes(xpath);
        foreach (XmlNode cellDefinition in cellDefinitions)
        {
          String ident = cellDefinition.GetAttributeAsString(@"option", String.Empty);
          IOption option = options[ident];
          // Only indeterminate options gain the attribute; all other cells get nothing, not a
          // false value.
          if (option.Indeterminate) { cellDefinition.AddAttribute(@"indeterminate", true); }
        }
        return clonedNode;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in OptionsPageEnhancement.AddIndeterminateAttribute: " + ex.Message); }
      return null;
    }
    /// <summary/>
    public static XmlNode AddMinMaxAttribute(XmlNode pageXmlNode, OptionsCollection options)
    {
      if (pageXmlNode == null) { return null; }
      if (options == null || options.Count == 0) { return pageXmlNode; }
      try
      {
        XmlNode clonedNode = pageXmlNode.CloneNode(true);
        // get all num-textboxes and spins where no min and max attribute supplied
        string xpath = @"//cell[(@type='num-textbox' or @type='spin') and @option and (not(@min) or not(@max))]";
        // Cells that already have both bounds are not selected, so bounds written in the page are
        // never overwritten.
        var cellDefinitions = clonedNode.SelectNodes(xpath);
        foreach (XmlNode cellDefinition in cellDefinitions)
        {
          String ident = cellDefinition.GetAttributeAsString(@"option", String.Empty);
          IOption option = options[ident];
          // try to add missing attributes
          if (ident.Contains(@"."))
          {
            // if we have complex option e.g. OptionA.X add just OptionA to limit detection
            ident = ident.Substring(0, ident.LastIndexOf('.'));
          }
          // add missing min / max attributes
          if (cellDefinition.Attributes[@"min"] == null)
          {
            // This adds a reference, not a number: for ident "OptionA.X" the cell gets min
            // "OptionA.Min", which EvaluateAttributes later looks up in the options collection.
            cellDefinition.AddAttribute(@"min", ident + @".Min");
          }
          if (cellDefinition.Attributes[@"max"] == null)
          {
            cellDefinition.AddAttribute(@"max", ident + @".Max");
          }
        }
        return clonedNode;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in OptionsPageEnhancement.AddMinMaxAttribute: " + ex.Message); }
      return null;
    }
    /// <summary/>
    public static XmlNode AddValueRangeAndValueNamesAttribute(XmlNode pageXmlNode, OptionsCollection options)
    {
      if (pageXmlNode == null) { return null; }
      if (options == null || options.Count == 0) { return pageXmlNode; }
      try
      {
        XmlNode clonedNode = pageXmlNode.CloneNode(true);
        string xpath = @"//cell[@type != 'label' and @option]";
        var cellDefinitions = clonedNode.SelectNodes(xpath);
        foreach (XmlNode cellDefinition in cellDefinitions)
        {
          String ident = cellDefinition.GetAttributeAsString(@"option", String.Empty);
          IOption option = options[ident];
          // Only list-based options get range and name lists, and an empty list adds no
          // attribute.
          IListBasedOption constrained = option as IListBasedOption;
          if (constrained != null)
          {
            // insert with TypeConverter
            var valueRange = constrained.GetValueRangeAsCommaSeparatedString();
            // The single quotes make EvaluateAttributes treat the list as a literal and only strip
            // the quotes.
            if (!String.IsNullOrEmpty(valueRange)) { cellDefinition.AddAttribute(@"value-range", @"'" + valueRange + @"'"); }
          }
          // The option is cast a second time, so both attributes are added for the same list-based
          // options.
          constrained = option as IListBasedOption;
          if (constrained != null)
          {
            // insert with TypeConverter
            var valueNames = constrained.GetValueNamesAsCommaSeparatedString();
            if (!String.IsNullOrEmpty(valueNames)) { cellDefinition.AddAttribute(@"value-names", @"'" + valueNames + @"'"); }
          }
        }
        return clonedNode;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in OptionsPageEnhancement.AddValueRangeAndValueNamesAttribute: " + ex.Message); }
      return null;
    }
    /// <summary/>
    public static XmlNode AddValues(XmlNode pageXmlNode, OptionsCollection options)
    {
      if (pageXmlNode == null) { return null; }
      if (options == null || options.Count == 0) { return pageXmlNode; }
      try
      {
        XmlNode clonedNode = pageXmlNode.CloneNode(true);
        string xpath = @"//cell[@type != 'label' and @option]";
        var cellDefinitions = clonedNode.SelectNodes(xpath);
        foreach (XmlNode cellDefinition in cellDefinitions)
        {
          String ident = cellDefinition.GetAttributeAsString(@"option", String.Empty);
          IOption option = options[ident];
          string detail = OptionsPageInfo.ExtractOptionIdentLeaf(ident);
          // The option's text value, read with the detail part of the ident, becomes the cell's
          // inner text and replaces any text already there.
          String value = option.GetValue(detail);
          cellDefinition.InnerText = value;
        }
        return clonedNode;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in OptionsPageEnhancement.AddValues: " + ex.Message); }
      return null;
    }
    /// <summary/>
    public static XmlNode EvaluateAttributes(XmlNode pageXmlNode, OptionsCollection options)
    {
      if (pageXmlNode == null) { return null; }
      if (options == null || options.Count == 0) { return pageXmlNode; }
      try
      {
        XmlNode clonedNode = pageXmlNode.CloneNode(true);
        // Every cell is examined, labels included, because any attribute may refer to an option.
        string xpath = @"//cell";
        var cellDefinitions = clonedNode.SelectNodes(xpath);
        foreach (XmlNode node in cellDefinitions)
        {
          foreach (XmlAttribute attr in node.Attributes)
          {
            if (_filterAttributes.Contains(attr.Name)) { continue; }
            else
            {
              string attrValue = attr.Value;
              // if starts with ' and ends with '. then remove ' attributes
              if (!String.IsNullOrEmpty(attrValue) && attrValue.StartsWith(@"'") && attrValue.EndsWith(@"'"))
              { attr.Value = attrValue.Substring(1, attrValue.Length - 2); }
              else
              {
                // An unquoted value is taken as an option ident; when the lookup yields a
                // NullOption, the attribute keeps its written value.
                IOption option = options[attrValue];
                if (option is NullOption) { continue; }
                string detail = OptionsPageInfo.ExtractOptionIdentLeaf(attrValue);
                String value = option.GetValue(detail);
                // if ident attribute is called enabled and if option is indeterminate always disable control
                if (String.Equals(attr.Name, @"enabled", StringComparison.OrdinalIgnoreCase))
                {
                  if (option.Indeterminate)
                  {
                    // An indeterminate option always disables the control, so enabled="OptA"
                    // becomes "false" when OptA is indeterminate.
                    value = @"false";
                  }
                }
                attr.Value = value;
              }
            }
          }
        }
        return clonedNode;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in OptionsPageEnhancement.EvaluateAttributes: " + ex.Message); }
      return null;
    }

    /// <summary/>
    public static XmlNode RemoveHiddenOptions(XmlNode pageXmlNode, OptionsCollection options)
    {
      if (pageXmlNode == null) { return null; }
      if (options == null || options.Count == 0) { return pageXmlNode; }
      try
      {
        XmlNode clonedNode = pageXmlNode.CloneNode(true);
        // Any element with an option attribute can be removed here, not only cells.
        string xpath = @"//*[@option]";
        var optionDefinitions = clonedNode.SelectNodes(xpath).Cast<XmlNode>().ToList();
        // The selected nodes are copied into a list first, so removing nodes while looping does
        // not skip any entries.
        foreach (XmlNode optionNode in optionDefinitions)
        {
          string ident = optionNode.GetAttributeAsString(@"option", String.Empty);
          IOption option = options[ident];
          // check if option is visible
          if (option.Visible) { continue; }
          else
          {   // figure out if we need to go hide option - and in doing so it's group
            // A hidden NullOption is left in place, so only options of other types are removed.
            if (option is NullOption) { continue; }
            optionNode.ParentNode.RemoveChild(optionNode);
          }
        }
        // check cell and group nodes that have no children or children without group definition and remove them too
        RemoveChildlessNodes(clonedNode);
        return clonedNode;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in OptionsPageEnhancement.RemoveHiddenOptions: " + ex.Message); }
      return null;
    }
    /// <summary/>
    public static XmlNode TranslateTildeTexts(XmlNode pageXmlNode, Common.IContentTranslator translator)
    {
      if (pageXmlNode == null) { return null; }
      // Without a translator the page is returned unchanged; the options collection plays no part
      // in this step.
      if (translator == null) { return pageXmlNode; }
      try
      {
        XmlNode clonedNode = pageXmlNode.CloneNode(true);
        foreach (var attributeName in _tildeTextAttributes)
        {
          string xpath = @"//*[@" + attributeName + @"]/@" + attributeName;
          var textAttributes = clonedNode.SelectNodes(xpath);

          foreach (XmlNode textAttribute in textAttributes)
          {
            textAttribute.Value = translator.TranslateTildeText(textAttribute.Value);
          }
        }
        return clonedNode;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in OptionsPageEnhancement.TranslateTildeTexts: " + ex.Message); }
      return null;
    }

    /// <summary>
    /// Walks the tree depth-first, pruning children before judging the parent, and returns whether
    /// the caller should remove this node.
    /// </summary>
    private static bool RemoveChildlessNodes(XmlNode node)
    {
      // Going from the last child down keeps the indices of unvisited children valid after a
      // removal.
      if (node.HasChildNodes) { for (int i = node.ChildNodes.Count - 1; i >= 0; i--) { if (RemoveChildlessNodes(node.ChildNodes[i])) { node.RemoveChild(node.ChildNodes[i]); } } }
      if (node.LocalName == @"row")
      {   // row
        // A row is dropped once all of its children have been pruned.
        return !node.HasChildNodes;
      }
      else if (node.LocalName == @"group")
      {   // group
        if (!node.HasChildNodes) { return true; }
        // search children for cell that doesn't start with Internal
        string xpath = @".//cell[not(starts-with(@option, 'Internal'))]";
        // A group survives only if some descendant cell has an option that does not start with
        // "Internal"; a cell with no option attribute also counts, because starts-with on a
        // missing attribute is false.
        XmlNode result = node.SelectSingleNode(xpath);
        return result == null;
      }
      // Any other element, cells included, is never removed here, and the result for the root node
      // is ignored.
      return false;
    }
    #endregion
  }
}
