/*
 * Adds three settings to the shared column properties: a heading, a subentry function name and an
 * auto-wrap flag. These settings are carried through creation, copying, XML save and load, and
 * equality. Every override runs the base class step first and stops with false if that step fails.
 * Save writes only values that differ from their defaults, and Load restores those same defaults
 * when an attribute is absent, so a save followed by a load keeps the values.
 */
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Table.Base;
using System;
using System.Diagnostics;
using System.Xml;

namespace ValdeVan.FluidTools.FlexList.Base
{
  public class FlexListColumnProperties : ColumnProperties
  {
    private string _Heading;
    /// <summary>
    /// The getter never returns null, because a null field is turned into "" on read and a null
    /// assignment is stored as "". The same rule applies to SubentryFunction.
    /// </summary>
    public string Heading { get { return _Heading ?? (_Heading = ""); } set { _Heading = value ?? ""; } }

    private string _SubentryFunction;
    public string SubentryFunction { get { return _SubentryFunction ?? (_SubentryFunction = ""); } set { _SubentryFunction = value ?? ""; } }

    public bool AutoWrap { get; set; }

    public FlexListColumnProperties() { }

    /// <summary>
    /// Used by CreateCopy. The base constructor copies the inherited settings before the three
    /// local values are copied.
    /// </summary>
    protected FlexListColumnProperties(FlexListColumnProperties columnProperties)
      : base(columnProperties)
    {
      Heading = columnProperties.Heading;
      AutoWrap = columnProperties.AutoWrap;
      SubentryFunction = columnProperties.SubentryFunction;
    }

    #region IColumnProperties

    /// <summary>
    /// Reimplements @see ValdeVan.FluidTools.Table.Base.ColumnProperties.Create(). 
    /// </summary>
    /// <returns>New instance</returns>
    public override IColumnProperties Create()
    {
      // Returns a new instance with default values, not a copy of this one.
      IColumnProperties result = new FlexListColumnProperties();
      return result;
    }

    /// <summary>
    /// Reimplements @see ValdeVan.FluidTools.Table.Base.ColumnProperties.CreateCopy(). 
    /// </summary>
    /// <returns>copy of column properties</returns>
    public override IColumnProperties CreateCopy()
    {
      IColumnProperties result = new FlexListColumnProperties(this);
      return result;
    }

    #endregion IColumnProperties

    #region ITableXMLSerializable 

    /// <summary>
    /// These attribute names are shared by Save and Load, so renaming one stops existing XML from
    /// loading that value.
    /// </summary>
    private static class XmlTags
    {
      public const string Heading = "heading";
      public const string AutoWrap = "auto-wrap";
      public const string SubentryFunction = "group-func";
    }

    /// <summary>
    /// Reimplements @see  ValdeVan.FluidTools.Table.Base.ColumnProperties.Save(...). 
    /// </summary>
    /// <param name="sourceNode">target node</param>
    /// <returns>True, if successfull; False otherwise</returns>
    public override bool Save(XmlNode sourceNode)
    {
      try
      {
        // If the base attributes cannot be written, none of this class's attributes are added.
        if (!base.Save(sourceNode))
        return false;

        // Empty strings and a false flag are left out of the XML. Load turns their absence back
        // into "" and false.
        if (!String.IsNullOrEmpty(_Heading))
          sourceNode.AddAttribute(FlexListColumnProperties.XmlTags.Heading, _Heading);

        if (AutoWrap)
          sourceNode.AddAttribute(FlexListColumnProperties.XmlTags.AutoWrap, AutoWrap);

        if (!String.IsNullOrEmpty(_SubentryFunction))
          sourceNode.AddAttribute(FlexListColumnProperties.XmlTags.SubentryFunction, _SubentryFunction);

        return true;
      }
      catch (Exception ex)
      {
        // Any attribute written before the exception stays on the node, and the method returns
        // false.
        Trace.WriteLine("Exception in FlexListColumnProperties.Save: " + ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Reimplements @see ValdeVan.FluidTools.Table.Base.ColumnProperties.Load(...). 
    /// </summary>
    /// <param name="sourceNode">source column node</param>
    /// <returns>True, if successfull; False otherwise</returns>
    public override bool Load(XmlNode sourceNode)
    {
      try
      {
        if (!base.Load(sourceNode))
          return false;

        // Each missing attribute falls back to the value that Save leaves out, so an older node
        // without these attributes still loads.
        this.Heading = sourceNode.GetAttributeAsString(FlexListColumnProperties.XmlTags.Heading, "");

        this.AutoWrap = sourceNode.GetAttributeAsBool(FlexListColumnProperties.XmlTags.AutoWrap, false);

        this.SubentryFunction = sourceNode.GetAttributeAsString(FlexListColumnProperties.XmlTags.SubentryFunction, "");

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in FlexListColumnProperties.Load: " + ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Reimplements @see ValdeVan.FluidTools.Table.Base.ColumnProperties.IsEqualTo(...). 
    /// </summary>
    /// <param name="columnProperties">object to be compared</param>
    /// <returns>True, if both objects are equal; False otherwise</returns>
    public override bool IsEqualTo(IColumnProperties columnProperties)
    {
      try
      {
        // Only another FlexListColumnProperties can be equal, so a plain base instance with the
        // same base values is not.
        FlexListColumnProperties other = columnProperties as FlexListColumnProperties;
        if (other == null)
          return false;

        if (this == other)
          return true;

        if (!base.IsEqualTo(other))
          return false;

        // This is an ordinal, case-sensitive comparison. Because the getters normalise null to "",
        // a heading that was never set equals an empty one.
        if (!String.Equals(this.Heading, other.Heading))
          return false;

        if (this.AutoWrap != other.AutoWrap)
        {
          return false;
        }

        if (!String.Equals(this.SubentryFunction, other.SubentryFunction))
          return false;

        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in FlexListColumnProperties.IsEqualTo: " + ex.Message);
      }

      return false;
    }
    #endregion ITableXMLSerializable
  }
}
