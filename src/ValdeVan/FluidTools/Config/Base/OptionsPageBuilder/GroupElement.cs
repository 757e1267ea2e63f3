/*
 * Base for items written as one XML element. WriteTo opens the element named at construction, then
 * writes each stored attribute, then the style, then whatever a subclass adds through
 * WriteAdditioanlContent, and closes the element. Row uses this to write its cells. Nothing is
 * written with a null writer or an empty element name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
  public abstract class GroupElement
  {
    #region public properties

    /// <summary>
    /// Gets or sets a style to use at this row.
    /// </summary>
    public Style Style { get { return _style ?? (_style = new Style()); } set { _style = value; } }

    #endregion

    protected GroupElement(string xmlElementName) {
      _xmlElementName = xmlElementName;
    }

    #region Public methods

    internal void WriteTo(XmlWriter writer)
    {
      if (writer == null)
        return;

      if (string.IsNullOrEmpty(_xmlElementName))
        return;

      writer.WriteStartElement(_xmlElementName);
      foreach (var kv in _attributes)
      {
        // Null or empty values are skipped, so SetAttribute(name, null) keeps the name stored but
        // leaves it out of the output; Row.SpareHeight does this for 0.
        if (!string.IsNullOrEmpty(kv.Value))
          writer.WriteAttributeString(kv.Key, kv.Value);
      }

      // Reads the field, not the Style property, so an element with no style never creates an
      // empty one.
      if (_style != null)
        _style.WriteTo(writer, XmlTags.Style);

      // Subclass content comes after all attributes because XmlWriter rejects attributes once
      // child content is written.
      WriteAdditioanlContent(writer);
      writer.WriteEndElement();
    }
    #endregion

    internal virtual void WriteAdditioanlContent(XmlWriter writer) { }

    #region Private fields
    private Style _style;
    private readonly string _xmlElementName;
    private static class XmlTags
    {
      // For reasons of easyness we use the same tag for all XmlElements.
      public static string Style = "style";
    }
    #endregion
    
    #region Attribute stuff

    protected void SetAttribute(string name, string value)
    {
      // Null or empty names are ignored; a repeated name replaces the earlier value.
      if (!String.IsNullOrEmpty(name))
        _attributes[name] = value;
    }

    protected string GetAttribute(string name)
    {
      if (!String.IsNullOrEmpty(name))
        return _attributes[name];
      else
        return null;
    }

    private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>(2);
    #endregion
  }
}
