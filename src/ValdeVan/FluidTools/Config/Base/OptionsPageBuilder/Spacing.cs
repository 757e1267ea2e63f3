/*
 * Writes optional spacing for four sides as attributes named from the prefix given at
 * construction. When all four sides are set and equal, one attribute named by the prefix alone
 * carries the value. Otherwise each side that is set gets its own attribute, named by the prefix
 * plus "-left", "-top", "-right" or "-bottom". Unset sides write nothing.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
  public abstract class Spacing
  {
    public Spacing(string attributeName)
    {
      _attributeName = attributeName;
    }

    /// <summary>
    /// Write-only; setting null clears all four sides.
    /// </summary>
    public int? All { set { Left = Right = Top = Bottom = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int? _left = null;
    public int? Left { get { return _left; } set { _left = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int? _top = null;
    public int? Top { get { return _top; } set { _top = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int? _right = null;
    public int? Right { get { return _right; } set { _right = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int? _bottom = null;
    public int? Bottom { get { return _bottom; } set { _bottom = value; } }
    private readonly string _attributeName;

    internal virtual void WriteTo(XmlWriter writer)
    {
      // Without a prefix no attribute names can be formed.
      if (String.IsNullOrEmpty(_attributeName)) return;
      // Example with prefix p: all sides 5 writes p="5"; Left 5 and Top 3 write p-left="5" and
      // p-top="3". All sides null fails the first test and then writes nothing.
      bool allEqual = null != _left && _left == _right && _right == _top && _top == _bottom;
      if (allEqual)
      {
        writer.WriteAttributeString(_attributeName, _left.ToString());
        return;
      }
      if (null != _left) writer.WriteAttributeString(_attributeName + "-" + XmlTags.Left, _left.ToString());
      if (null != _top) writer.WriteAttributeString(_attributeName + "-" + XmlTags.Top, _top.ToString());
      if (null != _right) writer.WriteAttributeString(_attributeName + "-" + XmlTags.Right, _right.ToString());
      if (null != _bottom) writer.WriteAttributeString(_attributeName + "-" + XmlTags.Bottom, _bottom.ToString());
    }

    private static class XmlTags
    {
      public static string Left = "left", Top = "top", Right = "right", Bottom = "bottom";
    }
  }
}
