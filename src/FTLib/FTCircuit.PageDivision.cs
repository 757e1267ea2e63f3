/*
 * Finds the drawing-frame border strips in a circuit's components and builds a single ruler
 * component, designated "$DIV_RULER_COMP", that carries the row and column labels of the page
 * division. The list overload of _f1b45_ drives this work. It reads a ruler left by an earlier
 * run, marked borders, or frame geometry found by a size heuristic. It then makes the ruler's
 * graphics either by importing XML built from the layout options, or by drawing lines and text
 * with AddRowLabels and AddColumnLabels. The ruler stores the division key and the "outer:inner"
 * border extents, and a later call reads them back through TryReadExtents. The other members merge
 * user attribute names, shift a copied page division, and read page settings from XML. Most
 * failures are caught and produce defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;

namespace FTLib;

public partial class FTCircuit
{
  /// <summary>
  /// Adds to UserAttributes the attribute names listed in qualifying frame text boxes, with empty
  /// value strings. Names already present are never added twice. If an exception occurs, the method
  /// stops quietly and keeps any names it has already added.
  /// </summary>
  public void _f2eb6_(FTCircuit.ComponentList<FTComponent> frame_comps)
  {
    try
    {
      // Works as a set of names already in UserAttributes or already added here; the bool value is
      // never read.
      Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
      if (this.UserAttributes != null)
      {
        foreach (FTComponent.ComponentAttribute userAttribute in this.UserAttributes)
        {
          if (!dictionary.ContainsKey(userAttribute.name))
            dictionary.Add(userAttribute.name, true);
        }
      }
      foreach (FTComponent frameComp in frame_comps)
      {
        // Only text boxes with _f35b6_ set and no parent_object contribute attribute names.
        if (frameComp.GraphProps.text_box != null && frameComp.GraphProps.text_box.IsDialogElement && frameComp.parent_object == null)
        {
          foreach (string attrib in frameComp.GraphProps.text_box.variableLines)
          {
            if (!dictionary.ContainsKey(attrib) && !attrib.StartsWith("%"))
            {
              // The list is created only when the first new name appears, so UserAttributes stays
              // null if nothing qualifies.
              if (this.UserAttributes == null)
                this.UserAttributes = new List<FTComponent.ComponentAttribute>();
              this.UserAttributes.Add(new FTComponent.ComponentAttribute(attrib, "", ""));
              dictionary.Add(attrib, true);
            }
          }
        }
      }
    }
    catch
    {
    }
  }

  /// <summary>
  /// Replaces PageDivision with a clone of pd and shifts its grid. If pd is null, nothing changes.
  /// </summary>
  public void _f2eb7_(PageDivisionData pd, LayoutData fd, double offsetX, double offsetY)
  {
    if (pd == null)
      return;
    // The offset is dropped when fd is given with use_border_margin false.
    if (fd != null && !fd.use_border_margin)
      offsetX = offsetY = 0.0;
    // Mode is kept across the clone, so the previous value survives replacement from pd.
    PageDivisionData.DivisionMode savedValue = this.PageDivision.Mode;
    this.PageDivision = pd.Clone();
    this.PageDivision.Mode = savedValue;
    // Every column position moves by offsetX and every row position by offsetY; for example,
    // columns {0, 100, 200} with offsetX 10 become {10, 110, 210}.
    for (int index = 0; index < this.PageDivision.ColumnPositions.Length; ++index)
      this.PageDivision.ColumnPositions[index] += offsetX;
    for (int index = 0; index < this.PageDivision.RowPositions.Length; ++index)
      this.PageDivision.RowPositions[index] += offsetY;
  }

  /// <summary>
  /// Passes the text through SharedResources.TransProgText. The list overload uses it on the
  /// generated XML just before import.
  /// </summary>
  public static string _f1b45_(string text)
  {
    string str = SharedResources.TransProgText(text);
    return str;
  }

  /// <summary>
  /// Builds a "rows" or "columns" element from the labels and tab stops. n tab stops bound n−1
  /// bands, so fixed-number is tabs.Length−1; for example, {0, 42.5, 85} gives 2. If an exception
  /// occurs, the partly filled element is still returned.
  /// </summary>
  private static XmlElement CreateDivisionElement(
    XmlDocument xml,
    string elem_name,
    string height,
    string[] descriptions,
    bool IsDescendingOrder,
    double[] tabs)
  {
    // The en-US format writes "." as the decimal separator whatever the current culture is, so
    // "42.5" never becomes "42,5".
    NumberFormatInfo nfo = new CultureInfo("en-US", false).NumberFormat;
    XmlElement xmlElement = xml.CreateElement(elem_name);
    try
    {
      xmlElement.SetAttribute("fixed-number", (tabs.Length - 1).ToString());
      xmlElement.SetAttribute("numbering-scheme", PageDivisionData.GetCountModeString(descriptions));
      // For descending order the first item is the last label: labels {A, B, C} give "C",
      // otherwise "A".
      xmlElement.SetAttribute("first-item", IsDescendingOrder ? descriptions[descriptions.Length - 1] : descriptions[0]);
      xmlElement.SetAttribute("descending-order", IsDescendingOrder ? "true" : "false");
      StringBuilder stringBuilder = new StringBuilder();
      foreach (double tab in tabs)
        stringBuilder.Append(tab.ToString("G", nfo) + " ");
      // Each value is followed by a space, so Trim removes the trailing one: "0 42.5 85".
      xmlElement.SetAttribute("tab-stops", stringBuilder.ToString().Trim());
      xmlElement.SetAttribute("font", SharedResources.FontName);
      xmlElement.SetAttribute("height", height);
    }
    catch
    {
    }
    return xmlElement;
  }

  /// <summary>
  /// Copies the string's UTF-16 code units into a byte array, two bytes per char, in memory order.
  /// A null string throws, which is caught, and an empty array is returned.
  /// </summary>
  private static byte[] GetBytes(string str)
  {
    try
    {
      byte[] dst = new byte[str.Length * 2];
      Buffer.BlockCopy(str.ToCharArray(), 0, dst, 0, dst.Length);
      return dst;
    }
    catch
    {
    }
    return new byte[0];
  }

  /// <summary>
  /// Returns true when the first "options" element has add-outer-margin-to-drawingarea set to true.
  /// Otherwise it falls back to show-folding-marks. If the element is missing or a value does not
  /// parse, the result is false, because TryParse writes false on failure.
  /// </summary>
  public static bool ShowFoldingMarks(XmlDocument xml)
  {
    bool result = false;
    try
    {
      XmlNodeList elementsByTagName = xml.GetElementsByTagName("options");
      string addMargin = elementsByTagName[0].Attributes["add-outer-margin-to-drawingarea"]?.Value;
      if (!string.IsNullOrEmpty(addMargin))
        bool.TryParse(addMargin, out result);
      if (!result)
      {
        string foldingMarks = elementsByTagName[0].Attributes["show-folding-marks"]?.Value;
        if (!string.IsNullOrEmpty(foldingMarks))
          bool.TryParse(foldingMarks, out result);
      }
    }
    catch
    {
    }
    return result;
  }

  /// <summary>
  /// Reads the first drawing-size element's width, height and unit from a settings fragment. A
  /// missing required attribute makes .Value throw, which is caught, and the method returns false.
  /// A width or height that does not parse also returns false and leaves size empty. The defaults
  /// are mm and not landscape.
  /// </summary>
  public static bool _f2ebb_(
    string settingsXml,
    out SizeD size,
    out FTUnitLength unit,
    out bool landscape)
  {
    size = new SizeD();
    unit = FTUnitLength.Unit_mm;
    landscape = false;
    try
    {
      // The fragment may hold several top-level elements, so it is wrapped in one root element
      // with an XML declaration to make LoadXml accept it.
      settingsXml = $"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<fluidtools2>\n{settingsXml}</fluidtools2>";
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml(settingsXml);
      XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("drawing-size");
      string widthStr = elementsByTagName[0].Attributes["width"].Value;
      string heightStr = elementsByTagName[0].Attributes["height"].Value;
      string unitStr = elementsByTagName[0].Attributes["unit"].Value;
      double width = 0.0;
      double height = 0.0;
      if (double.TryParse(widthStr, NumberStyles.Float, SharedResources.NumberFormat, out width) && double.TryParse(heightStr, NumberStyles.Float, SharedResources.NumberFormat, out height))
        size = new SizeD(width, height);
      else
        return false;
      // landscape is optional: a missing attribute throws on .Value and is treated as false,
      // without failing the whole read.
      try
      {
        string landscapeStr = elementsByTagName[0].Attributes["landscape"].Value;
        bool.TryParse(landscapeStr, out landscape);
      }
      catch
      {
        landscape = false;
      }
      unit = FTConvert.GetFTUnitLength(unitStr);
      return true;
    }
    catch
    {
    }
    return false;
  }

  /// <summary>
  /// Changes comps in place and returns the same list. It may remove small border items, strip
  /// border primitives from larger components, and add or update the ruler component. All errors
  /// are swallowed, so a failure partway through leaves whatever changes were already made.
  /// </summary>
  public static FTCircuit.ComponentList<FTComponent> _f1b45_(
    FTCircuit.ComponentList<FTComponent> comps,
    FTCircuit ref_circ)
  {
    try
    {
      // && binds tighter than ||. So the method returns unchanged when the auto-border feature is
      // off and there are no layout options, or when ref_circ is null, or when its _f2e34_ flag is
      // false.
      if (!SharedResources.IsFeatureEnabled(SharedResources.Features.AutoDrawingFrameBorders) && string.IsNullOrEmpty(ref_circ._f2e2d_.layout_options) || ref_circ == null || !ref_circ._f2e34_)
        return comps;
      try
      {
        PageDivisionData pageDivision = ref_circ.PageDivision.Clone();
        // Top and left start at 500 and bottom and right at 0. This lets the minimum and maximum
        // searches below replace them, and lets the inner-edge checks treat 500 and 0 as "not
        // found".
        double outerTop = 500.0;
        double innerTop = 500.0;
        double outerLeft = 500.0;
        double innerLeft = 500.0;
        double outerBottom = 0.0;
        double innerBottom = 0.0;
        double outerRight = 0.0;
        double innerRight = 0.0;
        bool hasTop = false;
        bool hasLeft = false;
        bool hasBottom = false;
        bool hasRight = false;
        // This key is stored in the ruler's DKI.description, so an unchanged page division can be
        // spotted on the next call.
        string divisionKey = pageDivision.ToString();
        FTComponent rulerComp = null;
        foreach (FTComponent comp in comps)
        {
          if (comp.GraphProps.layer == 0 && comp.designation == "$DIV_RULER_COMP")
          {
            // The ruler already matches the current division, so there is nothing to rebuild.
            // Otherwise the stored extents are read back, and a side whose attribute is missing or
            // malformed is marked as absent.
            if (comp.DKI.description == divisionKey)
              return comps;
            rulerComp = comp;
            hasTop = FTCircuit.TryReadExtents(comp, "pd-top", ref outerTop, ref innerTop);
            hasLeft = FTCircuit.TryReadExtents(comp, "pd-left", ref outerLeft, ref innerLeft);
            hasBottom = FTCircuit.TryReadExtents(comp, "pd-bottom", ref outerBottom, ref innerBottom);
            hasRight = FTCircuit.TryReadExtents(comp, "pd-right", ref outerRight, ref innerRight);
            break;
          }
        }
        bool foundOuter = false;
        bool foundInner = false;
        foreach (FTComponent comp in comps)
        {
          // Marked borders take priority over guessing. The OUTER and INNER values are compared
          // without regard to case, and finding both turns on all four sides.
          if (comp.GraphProps.layer == 0 && comp.ObjType == FTObject.ObjectType._e15c_)
          {
            string attributeValue = comp.GetAttributeValue("$DRAWINGFRAME_BORDER");
            if (!string.IsNullOrEmpty(attributeValue))
            {
              RectangleD extent = comp.GraphProps.GetRealExtent();
              if (attributeValue.ToUpper() == "OUTER")
              {
                outerTop = extent.Top;
                outerLeft = extent.Left;
                outerBottom = extent.Bottom;
                outerRight = extent.Right;
                foundOuter = true;
              }
              else if (attributeValue.ToUpper() == "INNER")
              {
                innerTop = extent.Top;
                innerLeft = extent.Left;
                innerBottom = extent.Bottom;
                innerRight = extent.Right;
                foundInner = true;
              }
              if (foundOuter & foundInner)
              {
                hasTop = hasLeft = hasBottom = hasRight = true;
                break;
              }
            }
          }
        }
        List<FTComponent> removable = new List<FTComponent>();
        if (rulerComp == null)
        {
          bool autoFolding = false;
          // The geometric heuristic runs only when no ruler exists and the marked borders are
          // incomplete. When a ruler exists, removable stays empty and only the ruler is rebuilt.
          if (!foundOuter || !foundInner)
          {
            List<FTComponent> wideComps = new List<FTComponent>();
            List<FTComponent> tallComps = new List<FTComponent>();
            foreach (FTComponent comp in comps)
            {
              if (comp.GraphProps.layer == 0 && !comp._f38a8_ && comp.GraphProps.Layers != null && comp.GraphProps.Layers.Length != 0)
              {
                RectangleD bounds = comp.GraphProps._f357e_();
                // Components wider than 500 set the outer top and bottom, and those taller than
                // 500 set the outer left and right. These components are kept as candidates for
                // the inner edges.
                if (bounds.Width > 500.0)
                {
                  if (bounds.Top < outerTop)
                    outerTop = bounds.Top;
                  if (bounds.Bottom > outerBottom)
                    outerBottom = bounds.Bottom;
                  wideComps.Add(comp);
                }
                if (bounds.Height > 500.0)
                {
                  if (bounds.Left < outerLeft)
                    outerLeft = bounds.Left;
                  if (bounds.Right > outerRight)
                    outerRight = bounds.Right;
                  tallComps.Add(comp);
                }
              }
            }
            foreach (FTComponent comp in wideComps)
            {
              RectangleD extent = comp.GraphProps._f357e_();
              // An inner edge must lie more than 5 inside the outer one. For example, with
              // outerTop 10, a top at 12 is ignored and a top at 20 becomes innerTop.
              if (extent.Top > outerTop + 5.0 && extent.Top < innerTop)
                innerTop = extent.Top;
              if (extent.Bottom < outerBottom - 5.0 && extent.Bottom > innerBottom)
                innerBottom = extent.Bottom;
              if (FTCompare.IsZero(comp.GraphProps.rotation) && FTCompare.IsEqual(comp.GraphProps.scale_x, 1f) && FTCompare.IsEqual(comp.GraphProps.scale_y, 1f))
              {
                foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in comp.GraphProps.Layers)
                {
                  foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive prim in layer.Primitives)
                  {
                    if (prim.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line && FTCompare.IsEqual(prim.y1, prim.y2))
                    {
                      // Turns a primitive's local y into drawing coordinates. For example,
                      // origin.Y −100, extent height 200, reference_y 0 and y1 25 give 25. This is
                      // done only for components without rotation or scaling, where the formula
                      // holds.
                      double lineY = comp.GraphProps.origin.Y + comp.GraphProps.extent.Height / 2.0 + layer.reference_y + prim.y1;
                      if (lineY > outerTop + 5.0 && lineY < innerTop)
                        innerTop = lineY;
                      if (lineY < outerBottom - 5.0 && lineY > innerBottom)
                        innerBottom = lineY;
                    }
                  }
                }
              }
            }
            foreach (FTComponent comp in tallComps)
            {
              RectangleD extent = comp.GraphProps._f357e_();
              if (extent.Left > outerLeft + 5.0 && extent.Left < innerLeft)
                innerLeft = extent.Left;
              if (extent.Right < outerRight - 5.0 && extent.Right > innerRight)
                innerRight = extent.Right;
              if (FTCompare.IsZero(comp.GraphProps.rotation) && FTCompare.IsEqual(comp.GraphProps.scale_x, 1f) && FTCompare.IsEqual(comp.GraphProps.scale_y, 1f))
              {
                foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in comp.GraphProps.Layers)
                {
                  foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive prim in layer.Primitives)
                  {
                    if (prim.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line && FTCompare.IsEqual(prim.x1, prim.x2))
                    {
                      double lineX = comp.GraphProps.origin.X + comp.GraphProps.extent.Width / 2.0 + layer.reference_x + prim.x1;
                      if (lineX > outerLeft + 5.0 && lineX < innerLeft)
                        innerLeft = lineX;
                      if (lineX < outerRight - 5.0 && lineX > innerRight)
                        innerRight = lineX;
                    }
                  }
                }
              }
            }
            try
            {
              foreach (FTComponent comp in comps)
              {
                RectangleD extent = comp.GraphProps._f357e_();
                // If a dialog text component extends more than 20 below innerBottom, autoFolding
                // suppresses the bottom border strip.
                if (extent.Bottom - 20.0 > innerBottom && comp.ObjType == FTObject.ObjectType.Text && comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsDialogElement)
                {
                  autoFolding = true;
                  break;
                }
              }
            }
            catch
            {
            }
            // A strip counts only when it is narrower than 50. Top and left must also have inner
            // edges under 50, and bottom and right inner edges over 500. For example, outerTop 10
            // and innerTop 20 turn on top, and outerBottom 580 with innerBottom 570 turns on
            // bottom.
            hasTop = outerTop < innerTop && innerTop < 50.0;
            hasLeft = outerLeft < innerLeft && innerLeft < 50.0;
            hasBottom = !autoFolding && (outerBottom > innerBottom && innerBottom > 500.0 && outerBottom - innerBottom < 50.0);
            hasRight = outerRight > innerRight && innerRight > 500.0 && outerRight - innerRight < 50.0;
            if (hasTop | hasLeft | hasBottom | hasRight)
            {
              foreach (FTComponent comp in comps)
              {
                if (comp.GraphProps.layer == 0 && !comp._f38a8_)
                {
                  RectangleD extent = comp.GraphProps._f357e_();
                  // A small component (under 50 by 50) is removed whole if its centre lies in an
                  // active strip; only the first matching side is needed.
                  if (extent.Width < 50.0 && extent.Height < 50.0)
                  {
                    if (hasLeft && extent.Left + extent.Width / 2.0 <= innerLeft)
                      removable.Add(comp);
                    else if (hasTop && extent.Top + extent.Height / 2.0 <= innerTop)
                      removable.Add(comp);
                    else if (hasRight && extent.Left + extent.Width / 2.0 >= innerRight)
                      removable.Add(comp);
                    else if (hasBottom && extent.Top + extent.Height / 2.0 >= innerBottom)
                      removable.Add(comp);
                  }
                  else if (FTCompare.IsZero(comp.GraphProps.rotation) && FTCompare.IsEqual(comp.GraphProps.scale_x, 1f) && FTCompare.IsEqual(comp.GraphProps.scale_y, 1f))
                  {
                    foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in comp.GraphProps.Layers)
                    {
                      if (layer.get_prim_count > 0)
                      {
                        List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> removedPrims = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
                        foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive prim in layer.Primitives)
                        {
                          // In larger components without rotation or scaling, only small line and
                          // text primitives whose midpoint lies in an active strip are collected.
                          // The same drawing-coordinate formula is used as above.
                          if (prim.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line || prim.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
                          {
                            double y1 = comp.GraphProps.origin.Y + comp.GraphProps.extent.Height / 2.0 + layer.reference_y + prim.y1;
                            double y2 = comp.GraphProps.origin.Y + comp.GraphProps.extent.Height / 2.0 + layer.reference_y + prim.y2;
                            double x1 = comp.GraphProps.origin.X + comp.GraphProps.extent.Width / 2.0 + layer.reference_x + prim.x1;
                            double x2 = comp.GraphProps.origin.X + comp.GraphProps.extent.Width / 2.0 + layer.reference_x + prim.x2;
                            double width = Math.Abs(x2 - x1);
                            double height = Math.Abs(y2 - y1);
                            if (width < 50.0 && height < 50.0)
                            {
                              if (hasLeft && (x1 + x2) / 2.0 <= innerLeft)
                                removedPrims.Add(prim);
                              else if (hasTop && (y1 + y2) / 2.0 <= innerTop)
                                removedPrims.Add(prim);
                              else if (hasRight && (x1 + x2) / 2.0 >= innerRight)
                                removedPrims.Add(prim);
                              else if (hasBottom && (y1 + y2) / 2.0 >= innerBottom)
                                removedPrims.Add(prim);
                            }
                          }
                        }
                        // The collected primitives go to _f3723_, and _f359f_ is then called on
                        // the layer, only when something was collected.
                        if (removedPrims.Count > 0)
                        {
                          layer._f3723_(removedPrims);
                          layer._f359f_();
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // Removal and ruler creation happen only when at least one side was found. With no sides,
        // comps is returned unchanged apart from any primitives already stripped.
        if (hasTop | hasLeft | hasBottom | hasRight)
        {
          foreach (FTComponent comp in removable)
            comps.Remove(comp);
          if (rulerComp == null)
          {
            rulerComp = new FTComponent(FTObject.ObjectType.Component);
            rulerComp.designation = "$DIV_RULER_COMP";
            comps.Add(rulerComp);
          }
        }
        if (hasTop | hasLeft | hasBottom | hasRight)
        {
          FTComponent.ComponentGraphics.GraphicsLayer rulerLayer = rulerComp.GraphProps.FindLayer("$DIV_RULER");
          if (rulerLayer == null)
            rulerLayer = rulerComp.GraphProps.AddLayer("$DIV_RULER");
          rulerComp.GraphProps.origin = new PointD(0.0, 0.0);
          // The ruler sits at the origin, and its size covers both the last division position and
          // the outer frame edge.
          double rulerHeight = Math.Max(pageDivision.RowPositions[pageDivision.RowPositions.Length - 1], outerBottom);
          double rulerWidth = Math.Max(pageDivision.ColumnPositions[pageDivision.ColumnPositions.Length - 1], outerRight);
          rulerComp.GraphProps.extent = new SizeD(rulerWidth, rulerHeight);
          rulerComp.GraphProps.layer = 0;
          // When layout options exist, the ruler graphics come from importing a rewritten copy of
          // them. Otherwise they are drawn directly in the else branch.
          if (!string.IsNullOrEmpty(ref_circ._f2e2d_.layout_options))
          {
            try
            {
              string xml = $"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<fluidtools2>\n{ref_circ._f2e2d_.layout_options}</fluidtools2>";
              XmlDocument xmlDocument = new XmlDocument();
              xmlDocument.LoadXml(xml);
              XmlNodeList pageDivisionNodes = xmlDocument.GetElementsByTagName("page-division");
              bool showFoldingMarks = FTCircuit.ShowFoldingMarks(xmlDocument);
              // With folding marks, the ruler is anchored at the outer frame's top-left corner
              // instead of at the origin.
              if (showFoldingMarks)
                rulerComp.GraphProps.origin = new PointD(outerLeft, outerTop);
              string rowHeight;
              try
              {
                // If the rows node or its height is missing, "55%" is used; the columns lookup
                // below does the same.
                rowHeight = pageDivisionNodes[0].SelectSingleNode("rows").Attributes["height"].Value;
              }
              catch
              {
                rowHeight = "55%";
              }
              string columnHeight;
              try
              {
                columnHeight = pageDivisionNodes[0].SelectSingleNode("columns").Attributes["height"].Value;
              }
              catch
              {
                columnHeight = "55%";
              }
              // RemoveAll clears both the children and the attributes of page-division. The rows
              // and columns built from the current division then replace them.
              pageDivisionNodes[0].RemoveAll();
              pageDivisionNodes[0].AppendChild(FTCircuit.CreateDivisionElement(xmlDocument, "rows", rowHeight, pageDivision.RowLabels, pageDivision.RowsDescending, pageDivision.RowPositions));
              pageDivisionNodes[0].AppendChild(FTCircuit.CreateDivisionElement(xmlDocument, "columns", columnHeight, pageDivision.ColumnLabels, pageDivision.ColumnsDescending, pageDivision.ColumnPositions));
              XmlNodeList drawingSizeNodes = xmlDocument.GetElementsByTagName("drawing-size");
              string widthStr = drawingSizeNodes[0].Attributes["width"].Value;
              string heightStr = drawingSizeNodes[0].Attributes["height"].Value;
              string unitStr = drawingSizeNodes[0].Attributes["unit"].Value;
              string landscapeStr = drawingSizeNodes[0].Attributes["landscape"].Value;
              // Page size is converted to mm, matching the mm unit written to outer-margin below.
              double pageWidth = FTConvert.LengthValue2mm(double.Parse(widthStr, SharedResources.NumberFormat), FTConvert.GetFTUnitLength(unitStr));
              double pageHeight = FTConvert.LengthValue2mm(double.Parse(heightStr, SharedResources.NumberFormat), FTConvert.GetFTUnitLength(unitStr));
              bool landscape = landscapeStr.ToUpper() == "TRUE";
              // In landscape the width and height are swapped.
              if (landscape)
              {
                double swap = pageWidth;
                pageWidth = pageHeight;
                pageHeight = swap;
              }
              XmlNodeList outerMarginNodes = xmlDocument.GetElementsByTagName("outer-margin");
              outerMarginNodes[0].Attributes["unit"].Value = FTConvert.GetUnitLengthStr(FTUnitLength.Unit_mm);
              if (showFoldingMarks)
              {
                // The right and bottom margins are the page size minus a quarter of the outer
                // extent. For example, pageWidth 297 and outerRight 1000 give 297 − 250 = 47.
                outerMarginNodes[0].Attributes["right"].Value = string.Format(SharedResources.NumberFormat, "{0:G}", pageWidth - outerRight / 4.0);
                outerMarginNodes[0].Attributes["bottom"].Value = string.Format(SharedResources.NumberFormat, "{0:G}", pageHeight - outerBottom / 4.0);
              }
              else
              {
                // Without folding marks the left and top margins are 0, and the span outer−inner
                // is used. For example, 297 − (1010 − 10) / 4 = 47.
                outerMarginNodes[0].Attributes["left"].Value = string.Format(SharedResources.NumberFormat, "{0:G}", 0);
                outerMarginNodes[0].Attributes["top"].Value = string.Format(SharedResources.NumberFormat, "{0:G}", 0);
                outerMarginNodes[0].Attributes["right"].Value = string.Format(SharedResources.NumberFormat, "{0:G}", pageWidth - (outerRight - outerLeft) / 4.0);
                outerMarginNodes[0].Attributes["bottom"].Value = string.Format(SharedResources.NumberFormat, "{0:G}", pageHeight - (outerBottom - outerTop) / 4.0);
              }
              if (pageDivision.CADLCompatibility)
              {
                // bool.ToString writes "True". The attribute is added after RemoveAll, so it
                // survives.
                XmlAttribute skipAttribute = xmlDocument.CreateAttribute("skip-i-o");
                bool skip = true;
                skipAttribute.Value = skip.ToString();
                pageDivisionNodes[0].Attributes.Append(skipAttribute);
              }
              string outerXml = xmlDocument.OuterXml;
              XMLInOut xmlInOut = new XMLInOut(ref_circ._f12fb_);
              // The rewritten XML goes through _f1b45_, is encoded as UTF-8, and is imported as a
              // circuit.
              string converted = FTCircuit._f1b45_(outerXml);
              xmlInOut.open_stream(Encoding.UTF8.GetBytes(converted));
              FTCircuit rulerCircuit = xmlInOut.Import_FT2((string) null, (string) null);
              // Only an import that yields exactly one component supplies the primitives and
              // extent for the ruler's first layer. Any other result calls _f36f6_ on that layer.
              if (rulerCircuit != null && rulerCircuit.Components != null && rulerCircuit.Components.Count == 1)
              {
                FTComponent source = rulerCircuit.Components[0];
                rulerComp.GraphProps.Layers[0].SetPrimitives(source.GraphProps.Layers[0].Primitives);
                rulerComp.GraphProps.extent = source.GraphProps.extent;
              }
              else
                rulerComp.GraphProps.Layers[0]._f36f6_();
            }
            catch
            {
            }
          }
          else
          {
            List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> rulerPrims = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
            // The label text height is two thirds of the top strip's depth, or of the bottom
            // strip's depth if there is no top strip. For example, innerTop 25 and outerTop 10
            // give 10.
            double textHeight = hasTop ? (innerTop - outerTop) * 2.0 / 3.0 : (outerBottom - innerBottom) * 2.0 / 3.0;
            // The offsets subtract half the ruler extent, because primitive positions are relative
            // to the ruler's centre while the ruler sits at the origin.
            if (hasTop)
              FTCircuit.AddColumnLabels(outerTop, innerTop, textHeight, outerTop - rulerComp.GraphProps.extent.Height / 2.0, pageDivision, rulerComp, rulerPrims);
            if (hasBottom)
              FTCircuit.AddColumnLabels(innerBottom, outerBottom, textHeight, innerBottom - rulerComp.GraphProps.extent.Height / 2.0, pageDivision, rulerComp, rulerPrims);
            if (hasLeft)
              FTCircuit.AddRowLabels(outerLeft, innerLeft, textHeight, outerLeft - rulerComp.GraphProps.extent.Width / 2.0, pageDivision, rulerComp, rulerPrims);
            if (hasRight)
              FTCircuit.AddRowLabels(innerRight, outerRight, textHeight, innerRight - rulerComp.GraphProps.extent.Width / 2.0, pageDivision, rulerComp, rulerPrims);
            rulerLayer.SetPrimitives(rulerPrims);
          }
          rulerComp._f2dae_();
          // Storing the key lets the next call with the same division return early.
          rulerComp.DKI.description = divisionKey;
          // Each active side is saved as "outer:inner", for example "10:25", for TryReadExtents to
          // read back later. For an inactive side, _f3449_ is called with its key instead.
          if (hasTop)
            rulerComp.SetAttribute("pd-top", string.Format(SharedResources.NumberFormat, "{0}:{1}", outerTop, innerTop), (string) null);
          else
            rulerComp._f3449_("pd-top");
          if (hasLeft)
            rulerComp.SetAttribute("pd-left", string.Format(SharedResources.NumberFormat, "{0}:{1}", outerLeft, innerLeft), (string) null);
          else
            rulerComp._f3449_("pd-left");
          if (hasBottom)
            rulerComp.SetAttribute("pd-bottom", string.Format(SharedResources.NumberFormat, "{0}:{1}", outerBottom, innerBottom), (string) null);
          else
            rulerComp._f3449_("pd-bottom");
          if (hasRight)
            rulerComp.SetAttribute("pd-right", string.Format(SharedResources.NumberFormat, "{0}:{1}", outerRight, innerRight), (string) null);
          else
            rulerComp._f3449_("pd-right");
        }
      }
      catch
      {
      }
    }
    catch
    {
    }
    return comps;
  }

  /// <summary>
  /// Parses "outer:inner" into ext1 and ext2; for example, "10:25" gives 10 and 25 and returns
  /// true. Any other form returns false. A failed parse still writes 0 to the ref argument it was
  /// parsing into.
  /// </summary>
  private static bool TryReadExtents(FTComponent comp, string attr_name, ref double ext1, ref double ext2)
  {
    try
    {
      string attributeValue = comp.GetAttributeValue(attr_name);
      if (!string.IsNullOrEmpty(attributeValue))
      {
        string[] strArray = attributeValue.Split(':');
        if (strArray != null && strArray.Length == 2 && double.TryParse(strArray[0], NumberStyles.Float, SharedResources.NumberFormat, out ext1) && double.TryParse(strArray[1], NumberStyles.Float, SharedResources.NumberFormat, out ext2))
          return true;
      }
    }
    catch
    {
    }
    return false;
  }

  /// <summary>
  /// Draws one label per band between consecutive row positions, so n positions give n−1 labels.
  /// Each label is centred across the strip, whose width is ext2−ext1, starting at x. A separator
  /// line is drawn at the start of each band except the first. A missing label ends the loop
  /// quietly and keeps the primitives already added.
  /// </summary>
  private static void AddRowLabels(
    double ext1,
    double ext2,
    double textHeight,
    double x,
    PageDivisionData pd,
    FTComponent new_comp,
    List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> prims)
  {
    try
    {
      int index = 0;
      while (index < pd.RowPositions.Length - 1)
      {
        // The y values move into the ruler's centre-relative frame. For example, rows {0, 100,
        // 200} with height 200 put band 0's label at −50, band 1's line at 0 and its label at 50.
        double y1 = -new_comp.GraphProps.extent.Height / 2.0 + pd.RowPositions[index];
        double y2 = -new_comp.GraphProps.extent.Height / 2.0 + (pd.RowPositions[index] + pd.RowPositions[index + 1]) / 2.0;
        if (index > 0)
        {
          FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive line = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
          line.AddLine(x, y1, x + (ext2 - ext1), y1, SharedResources.StandardLineWidth, Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
          prims.Add(line);
        }
        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive label = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
        label.AddText(new PointD(x + (ext2 - ext1) / 2.0, y2), SharedResources.FontName, FontStyle.Regular, textHeight, ADJUSTMENTTYPE.ADJ_CENTER, ADJUSTMENTTYPE.ADJ_CENTER, 0.0, Color.Black, Color.Transparent, new string[1]
        {
          pd.RowLabels[index]
        });
        prims.Add(label);
        ++index;
      }
    }
    catch
    {
    }
  }

  /// <summary>
  /// Like AddRowLabels but across columns. Each label is centred on its band's horizontal midpoint
  /// and on the strip's depth from y. A vertical separator is drawn at each band start after the
  /// first.
  /// </summary>
  private static void AddColumnLabels(
    double ext1,
    double ext2,
    double textHeight,
    double y,
    PageDivisionData pd,
    FTComponent new_comp,
    List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> prims)
  {
    try
    {
      int index = 0;
      while (index < pd.ColumnPositions.Length - 1)
      {
        // The x values are shifted by half the ruler width, into the same centre-relative frame as
        // the row labels.
        double x1 = -new_comp.GraphProps.extent.Width / 2.0 + pd.ColumnPositions[index];
        double x2 = -new_comp.GraphProps.extent.Width / 2.0 + (pd.ColumnPositions[index] + pd.ColumnPositions[index + 1]) / 2.0;
        if (index > 0)
        {
          FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive line = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
          line.AddLine(x1, y, x1, y + (ext2 - ext1), SharedResources.StandardLineWidth, Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
          prims.Add(line);
        }
        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive label = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
        label.AddText(new PointD(x2, y + (ext2 - ext1) / 2.0), SharedResources.FontName, FontStyle.Regular, textHeight, ADJUSTMENTTYPE.ADJ_CENTER, ADJUSTMENTTYPE.ADJ_CENTER, 0.0, Color.Black, Color.Transparent, new string[1]
        {
          pd.ColumnLabels[index]
        });
        prims.Add(label);
        ++index;
      }
    }
    catch
    {
    }
  }
}
