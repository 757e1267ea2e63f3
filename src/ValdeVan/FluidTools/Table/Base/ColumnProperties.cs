using ValdeVan.Common.Extensions;
using System;
using System.Diagnostics;
using System.Xml;

namespace ValdeVan.FluidTools.Table.Base
{
  /// <summary>
  /// Encapsulates the layout logic for a column.
  /// </summary>
  public class ColumnProperties : IColumnProperties
  {

    #region Auto- and Backing properties


    /// <summary>
    /// Whether the column is visible or not.
    /// </summary>
    /// <value>
    ///   <c>true</c> if visible; otherwise, <c>false</c>. Default is <c>true</c>.
    /// </value>
    public bool Visible { get; set; }


    #region Width

    /// <summary>
    /// Width value of the column.
    /// </summary>
    private double _width;

    /// <summary>
    /// Gets or sets the width of the column.
    /// </summary>
    /// <value>
    /// Width of the column, or <c>0</c> if the column is invisible.
    /// </value>
    public double Width
    {
      // A hidden column reports width 0 while keeping its stored width, so making it visible again
      // restores the old width.
      get { return Visible ? _width : 0; }
      set
      {
        // Values below MinimumWidth are raised to it, so the stored width is never under 10; e.g.
        // setting 4 stores 10, setting 250 stores 250.
        _width = (value >= MinimumWidth) ? value : MinimumWidth;
      }
    }


    /// <summary>
    /// Gets or sets the tag.
    /// </summary>
    /// <value>The tag.</value>
    public object Tag { get; set; }

    #endregion


    #region Static "XML Tags" class


    /// <summary>
    /// XML tag definitions for ColumnProperties.
    /// </summary>
    private static class XmlTags
    {
      /// <summary>
      /// XML attribute tag for the width of the column.
      /// </summary>
      public const string Width = "width";
      /// <summary>
      /// XML attribute tag for the column visibility.
      /// </summary>
      public const string Visible = "visible";
    }

    #endregion

    #endregion


    #region Read-only properties and constants

    #region MinimumWidth

    /// <summary>
    /// Gets the minimum width of the column.
    /// </summary>
    /// <value>The minimum width.</value>
    public static double MinimumWidth { get; } = 10;

    #endregion


    #region DefaultWidth

    /// <summary>
    /// Gets the default width of the column.
    /// </summary>
    /// <value>The default width.</value>
    public static double DefaultWidth { get; } = 100;

    #endregion

    #endregion


    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ColumnProperties"/> class.
    /// </summary>
    public ColumnProperties()
    {
      Width = DefaultWidth;
      Visible = true;
    }

    #endregion


    /// <summary>
    /// Creates this column properties.
    /// </summary>
    /// <returns>New empty ColumnProperties object.</returns>
    public virtual IColumnProperties Create()
    {
      IColumnProperties returnValue = new ColumnProperties();
      return returnValue;
    }


    #region Copy constructor, Copy(), IsEqual()

    /// <summary>
    /// Copy constructor only to be used in CreateCopy()!
    /// For copying instance use <see cref="CreateCopy"/> instead.
    /// </summary>
    /// <param name="copy">Instance to create a copy of.</param>
    protected ColumnProperties(ColumnProperties copy)
    {
      Visible = copy.Visible;
      // Copies the backing field rather than Width, because Width reads 0 for a hidden column and
      // would lose the stored width.
      _width = copy._width;
      // Tag is copied by reference, so the copy shares the same tag object.
      Tag = copy.Tag;
    }

    /// <summary>
    /// Creates a copy of this instance.
    /// </summary>
    /// <returns>
    /// New <see cref="ColumnProperties"/> with the same properties.
    /// </returns>
    public virtual IColumnProperties CreateCopy()
    {
      IColumnProperties returnValue = new ColumnProperties(this);
      return returnValue;
    }

    #endregion


    #region Save() & Load()

    /// <summary>
    /// Saves the properties to an XML node.
    /// </summary>
    /// <param name="propertiesNode">The properties node.</param>
    /// <returns>
    /// <c>true</c> on success.
    /// </returns>
    public virtual bool Save(XmlNode propertiesNode)
    {
      // Without an owner document the node cannot create attributes, so saving stops here and
      // reports failure.
      if (propertiesNode.OwnerDocument == null)
        return false;
      try
      {
        // ReSharper disable once PossibleNullReferenceException
        propertiesNode.AddAttribute(XmlTags.Width, _width);
        // Visibility is written only when false; Load treats a missing attribute as visible, so
        // the default round-trips without it.
        if (!Visible)
        {
          propertiesNode.AddAttribute(XmlTags.Visible, Visible);
        }
        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in ColumnProperties.Save: " + ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Loads the properties from an XML node.
    /// </summary>
    /// <param name="propertiesNode">The properties node.</param>
    /// <returns>
    /// <c>true</c> on success.
    /// </returns>
    public virtual bool Load(XmlNode propertiesNode)
    {
      try
      {
        // A missing width falls back to DefaultWidth, and any loaded value still passes through
        // the MinimumWidth clamp.
        Width = propertiesNode.GetAttributeAsDouble(XmlTags.Width, DefaultWidth);
        // Width is assigned before Visible, but the setter ignores Visible, so the order does not
        // change the stored width.
        Visible = propertiesNode.GetAttributeAsBool(XmlTags.Visible, defaultValue: true);
        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in RowProperties.Load: " + ex.Message);
      }
      return false;
    }

    #endregion


    #region bool IsEqualTo(IColumnProperties other)

    /// <summary>
    /// Determines whether the other column properties has the same actual properties.
    /// This is different from the reference equality, which simply checks if the other
    /// properties is the same instance.
    /// </summary>
    /// <param name="other">The other ColumnProperties.</param>
    /// <returns>
    /// <c>true</c> if the actual properties of both properties are equal.
    /// </returns>
    public virtual bool IsEqualTo(IColumnProperties other)
    {
      try
      {
        // Only ColumnProperties instances can match; any other implementation, or null, compares
        // unequal.
        if (!(other is ColumnProperties properties))
          return false;

        if (ReferenceEquals(this, properties))
          return true;

        // Widths within 0.001 count as equal, so rounding left by XML save and load does not make
        // settings look changed.
        if (Math.Abs((_width - properties._width)) > 0.001)
          return false;
        if (Visible != properties.Visible)
          return false;
        // Tags are compared with object.Equals, so reference types without their own equality must
        // be the same instance.
        if (!Equals(Tag, properties.Tag))
          return false;

        // All equal:
        return true;
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in ColumnProperties.IsEqualTo: " + ex.Message);
      }

      return false;
    }

    #endregion
  }
}
