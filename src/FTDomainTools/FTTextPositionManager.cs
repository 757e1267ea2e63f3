using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Globalization;


namespace FTDomainTools
{
  public class FTTextPositionManager
  {
    public class FTTextPosition
    {
      public long ID;
      public double x;
      public double y;
      public string font;
      public Alignment alignment;

      /// <summary>
      /// the label text
      /// </summary>
      public string label;

      public override string ToString()
      {
        String res = "{ID: " + ID + " # " + label + " # " + x + ";" + y + " " + alignment + "}";
        return res;
      }
    }

    public class FTConnector
    {
      public long ID;
      public double x;
      public double y;
      public Domain domain;
      public string MoGateMapping;

      public override String ToString()
      {
        String res = "[" + ID + "] " + domain + " (" + x + ";" + y + ")";
        return res;
      }
    }

    public class FTComponent
    {
      public long ID;
      public string symbolName;
      public double width;
      public double height;
      public string t_designation_pos;
      public string t_connectors;
      public Domain domain;
      public FTConnector[] connectors;
    }

    public class FTConnectorLabel
    {
      public long ID;
      public string label;

      public override String ToString()
      {
        String res = "[" + ID + "] " + label;
        return res;
      }
    }

    /// <summary>
    /// text position as defined in the knowledge base
    /// </summary>
    private class TextPosition
    {
      public double x;
      public double y;
      public string label;

      public override string ToString()
      {
        String res = "{" + (ComputeAlignment ? "relative: " : "") + x + ";" + y + "}";
        return res;
      }

      /// <summary>
      /// true if the position is relative to the component's bounding box
      /// </summary>
      public bool ComputeAlignment = false;
    }

    [Flags]
    public enum Alignment
    {
      Left = 1,
      CenterH = 2,
      Right = 4,
      Top = 8,
      CenterV = 16,
      Bottom = 32,
      Center = 18,
    }

    public enum Domain
    {
      P = 0,
      H = 1,
      E = 2,
      Other = 3,
    }

    public static string errors = "";

    #region text position management


    /// <summary>
    /// symbol name (lowercase) to array of positions (component first then connectors)
    /// </summary>
    private Dictionary<string, TextPosition[]> textPosOfSymbol = new Dictionary<string, TextPosition[]>();

    /// <summary>
    /// create a new text position management object; load domain knowledge base if specified
    /// </summary>
    /// <param name="domainKbStream">if not null, the stream is taken to read the domain know-base</param>
    public FTTextPositionManager(Stream domainKbStream)
    {
      // errors is static, so each new manager clears messages shared by all instances.
      errors = "";
      textPosOfSymbol = new Dictionary<string, TextPosition[]>();

      if (domainKbStream != null)
        loadDomainKB(domainKbStream);
    }

    private double m_scale = 1.0;

    /// <summary>
    /// Determines text position information from knowledge-base
    /// </summary>
    /// <param name="component">component to be analysed</param>
    /// <param name="scale">scale applied to all offsets</param>
    /// <param name="useDomainKB">if true, consider knowledge-base, otherwise use simple heuristics.</param>
    /// <returns>text positions (component first, then connectors); null on error</returns>
    public FTTextPosition[] determineTextPositions(FTComponent component, double scale, bool useDomainKB)
    {
      FTTextPosition[] textPositions = null;

      m_scale = scale;
      string m_symbolName = component.symbolName;

      // The knowledge base is bypassed only when the symbol is unknown; a known symbol keeps its
      // stored entry even if per-component strings are given.
      if (useDomainKB && !String.IsNullOrEmpty(component.t_designation_pos)
        && !String.IsNullOrEmpty(component.t_connectors)
        && (String.IsNullOrEmpty(component.symbolName) 
          || !textPosOfSymbol.TryGetValue(component.symbolName.ToLowerInvariant(), out var tmp)))
      {
        // Case I: Parameter useDomainKb, t_designation_pos and t_connectors are loaded, but component name is undefined or not in knowledge-base
        // ==> generate dummy knowledge-base entry by using parameters

        component.symbolName = "@XYZ_53784!";
        // A syntax error in either string yields null, and symbolName is restored.
        try
        {
          loadDomainKBEntry(component.symbolName, component.domain, "", "", component.t_designation_pos,
            component.t_connectors);
        }
        catch
        {
          component.symbolName = m_symbolName;
          return null;
        }
      }

      try
      {
        if (component.connectors == null)
        {
          // component only has ID-text
          textPositions = determineOnlyIdTextPosition(component, useDomainKB);
        }
        else
        {
          textPositions = new FTTextPosition[component.connectors.Length + 1];
          for (int i = 0; i < textPositions.Length; ++i)
            textPositions[i] = new FTTextPosition();
          // Component ID text and positions of (domain) connector labels

          if (useDomainKB && !String.IsNullOrEmpty(component.symbolName)
            && textPosOfSymbol.TryGetValue(component.symbolName.ToLowerInvariant(), out var ftTextPositions)
            && ftTextPositions != null && ftTextPositions.Length == component.connectors.Length + 1)
          {
            // Case II: use the position defined by knowledge-base

            textPositions = determineTextPositions(component, textPositions, ftTextPositions);
          }
          else
          {
            determineComponentIdTextPosition(component, textPositions[0]);

            for (int connIndex = 0; connIndex < component.connectors.Length; ++connIndex)
              determineConnectorLabelTextPosition(component, connIndex, textPositions[connIndex + 1]);
          }
        }
      }
      catch
      {
        // Any failure yields null; the original symbol name is put back first.
        component.symbolName = m_symbolName;
        textPositions = null;
      }

      component.symbolName = m_symbolName;      // restore symbolName
      return textPositions;
    }

    /// <summary>
    /// font name for text blocks
    /// </summary>
    private static string defaultFont = "Arial";

    #region determine default position

    /// <summary>
    /// scale for default offsets for text position (used when knowledge-base does not determine position)
    /// </summary>
    private static double _defaultOffsetScale
    {
      get
      {
        const double scale = 1.0; 
        return scale;
      }
    }

    /// <summary>
    /// Gets a default position for the component(id)-text 
    /// </summary>
    /// <param name="component"></param>
    /// <param name="textPosition">output param; text position object to be completed</param>
    private void determineComponentIdTextPosition(FTComponent component, FTTextPosition textPosition)
    {
      textPosition.ID = component.ID;

      double width = component.width;
      double height = component.height;

      if (component.domain == Domain.E)
      {
        // electric component, ID on right & center
        textPosition.x = width + scale(3);    // offset
        textPosition.y = 0.5 * height;
        textPosition.alignment = Alignment.Left | Alignment.CenterV;
      }
      else
      {
        // Non-electric default places text just left of and below the box origin, anchored
        // Right|Bottom.
        textPosition.x = 0    // offset & ID-center default positions are NOT centered at component shape!
          - scale(1);
        textPosition.y = scale(4);
        textPosition.alignment = Alignment.Right | Alignment.Bottom;
      }
      textPosition.font = defaultFont;
    }

    /// <summary>
    /// Computes a position for the component(id) text when component has NO connectors;
    /// uses either knowledge-base or heuristic rules.
    /// </summary>
    /// <param name="component">component (that has no connectors)</param>
    /// <param name="useDomainKB">if true, consider knowledge-base; otherwise use pure heuristics</param>
    /// <returns>a text position</returns>
    private FTTextPosition[] determineOnlyIdTextPosition(FTComponent component, bool useDomainKB)
    {
      var textPositions = new FTTextPosition[1];
      textPositions[0] = new FTTextPosition();

      TextPosition[] ftTextPositions = null;

      if (useDomainKB && !String.IsNullOrEmpty(component.symbolName)
          && textPosOfSymbol.TryGetValue(component.symbolName.ToLowerInvariant(), out ftTextPositions)
          && ftTextPositions != null && ftTextPositions.Length != 0)
      {
        textPositions =  determineTextPositions(component, textPositions, ftTextPositions);
      }
      else
        determineComponentIdTextPosition(component, textPositions[0]);

      return textPositions;
    }

    /// <summary>
    /// Determine default text position for a connector label
    /// </summary>
    /// <param name="component">component</param>
    /// <param name="connIndex">ID of connector (0 = first connector)</param>
    /// <param name="position">output param; text position object</param>
    private void determineConnectorLabelTextPosition(FTComponent component, int connIndex, FTTextPosition position)
    {
      var connector = component.connectors[connIndex];
      position.ID = connector.ID;

      // The CONFDV check is case-sensitive, unlike the lowercase knowledge-base lookup.
      if (component.symbolName == "CONFDV")
      {
        // symbol CONFDV always defines additional connector out-ports, we cannot use default
        // text positions
        double offX = 0;
        double offY = 0;
        string connectorInfo = "";
        bool succ;
        bool isOutPort = true;

        if (connector.MoGateMapping == "PL")
        {
          // The offset comes from the connector compass table (distance _defaultOffsetScale); the
          // error string is a local, so errors here are not recorded.
          ProcessConnectorInfoString("dummy", Domain.P, "s", true,  ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.CenterH | Alignment.Top;
        }
        else if (connector.MoGateMapping == "PR")
        {
          ProcessConnectorInfoString("dummy", Domain.P, "s", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.CenterH | Alignment.Top;
        }
        else if (connector.MoGateMapping == "SEL")
        {
          ProcessConnectorInfoString("dummy", Domain.P, "sw", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.Right | Alignment.Top;
        }
        else if (connector.MoGateMapping == "PLE")
        {
          ProcessConnectorInfoString("dummy", Domain.P, "sw", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.Right | Alignment.Top;
        }
        else if (connector.MoGateMapping == "SER")
        {
          ProcessConnectorInfoString("dummy", Domain.P, "se", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.Left | Alignment.Top;
        }
        else if (connector.MoGateMapping == "PRE")
        {
          ProcessConnectorInfoString("dummy", Domain.P, "se", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.Left | Alignment.Top;
        }
        else if (connector.MoGateMapping == "HL")
        {
          ProcessConnectorInfoString("dummy", Domain.H, "s", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.CenterH | Alignment.Top;
        }
        else if (connector.MoGateMapping == "HR")
        {
          ProcessConnectorInfoString("dummy", Domain.H, "s", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.CenterH | Alignment.Top;
        }
        else if (connector.MoGateMapping == "ML" || connector.MoGateMapping == "Y1")
        {
          ProcessConnectorInfoString("dummy", Domain.Other, "w", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.Right | Alignment.CenterV;
        }
        else if (connector.MoGateMapping == "MR" || connector.MoGateMapping == "Y2")
        {
          ProcessConnectorInfoString("dummy", Domain.Other, "e", true, ref connectorInfo, out offX, out offY, out succ);
          position.alignment = Alignment.Left | Alignment.CenterV;
        }
        else if (connector.MoGateMapping == "CON2.1")
        {
          // Fixed offsets in unscaled units; scale() is applied below, and x stays at the
          // connector.
          offY = 11;
          position.alignment = Alignment.Right | Alignment.Bottom;
          position.label = "2";
        }
        else if (connector.MoGateMapping == "CON2.2")
        {
          offY = -11;
          position.alignment = Alignment.Right | Alignment.Top;
          position.label = "1";
        }
        else if (connector.MoGateMapping == "CON3.1")
        {
          offY = 11;
          position.alignment = Alignment.Right | Alignment.Bottom;
          position.label = "2";
        }
        else if (connector.MoGateMapping == "CON3.2")
        {
          offY = -11;
          position.alignment = Alignment.Right | Alignment.Top;
          position.label = "1";
        }
        else if (connector.MoGateMapping == "CON3.3")
        {
          offY = -11;
          position.alignment = Alignment.Left | Alignment.Top;
          position.label = "3";
        }
        else if (connector.MoGateMapping == "CON4.1")
        {
          offY = 11;
          position.alignment = Alignment.Right | Alignment.Bottom;
          position.label = "4";
        }
        else if (connector.MoGateMapping == "CON4.2")
        {
          offY = -11;
          position.alignment = Alignment.Right | Alignment.Top;
          position.label = "1";
        }
        else if (connector.MoGateMapping == "CON4.3")
        {
          offY = -11;
          position.alignment = Alignment.Left | Alignment.Top;
          position.label = "3";
        }
        else if (connector.MoGateMapping == "CON4.4")
        {
          offY = 11;
          position.alignment = Alignment.Left | Alignment.Bottom;
          position.label = "2";
        }
        else if (connector.MoGateMapping == "CON5.1")
        {
          offY = 11;
          position.alignment = Alignment.Right | Alignment.Bottom;
          position.label = "4";
        }
        else if (connector.MoGateMapping == "CON5.2")
        {
          offY = -11;
          position.alignment = Alignment.Right | Alignment.Top;
          position.label = "5";
        }
        else if (connector.MoGateMapping == "CON5.3")
        {
          offY = -11;
          position.alignment = Alignment.Right | Alignment.Top;
          position.label = "1";
        }
        else if (connector.MoGateMapping == "CON5.4")
        {
          offY = 11;
          position.alignment = Alignment.Right | Alignment.Bottom;
          position.label = "2";
        }
        else if (connector.MoGateMapping == "CON5.5")
        {
          offY = -11;
          position.alignment = Alignment.Left | Alignment.Top;
          position.label = "3";
        }
        else
        {
          // Unknown mappings fall through to the domain defaults below.
          isOutPort = false;
        }

        if (isOutPort)
        {
          position.x = connector.x + scale(offX);
          position.y = connector.y + scale(offY);
          position.font = defaultFont;
          return;
        }
      }

      if (connector.domain == Domain.E)
      {
        position.x = connector.x + scale(_defaultOffsetScale);
        position.y = connector.y;
        position.alignment = Alignment.Left | Alignment.CenterV;
      }
      else if (connector.domain == Domain.Other)
      {
        position.alignment = Alignment.CenterV;
        position.y = connector.y;
        // Label goes outward: pins on the left half get text to their left, the others to their
        // right, 3 scaled units away.
        if (connector.x < component.width / 2)
        {
          position.x = connector.x - scale(3);
          position.alignment |= Alignment.Right;
        }
        else
        {
          position.x = connector.x + scale(3);
          position.alignment |= Alignment.Left;
        }
      }
      else
      {
        position.x = connector.x - scale(_defaultOffsetScale);
        position.y = connector.y;
        position.alignment = Alignment.Right | Alignment.CenterV;
      }

      position.font = defaultFont;
    }

    #endregion



    /// <summary>
    /// reads the string connectorLabelList into a Dictionary
    /// see schema files Generic_Connectors.xsd or MoGate_Connectors.xsd for more on the format of connectorLabelList
    /// </summary>
    /// <param name="connectorLabelList"></param>
    /// <returns>the resulting Dictionary</returns>
    private static Dictionary<string, string[]> readConnectorLabelList(string connectorLabelList)
    {
      // Splitting on both CR and LF turns CRLF into an empty item, which the loop skips.
      string[] connectorLabels = connectorLabelList.Split('\n', '\r');
      char[] sep = { ';' };


      Dictionary<string, string[]> useDefinedConnectorLabels = new Dictionary<string, string[]>();
      try
      {
        foreach (string line in connectorLabels)
        {
          if (line == "")
            continue;

          string[] split = line.Split(sep);

          // The first field is the key and the rest are labels; "A;1;2" maps A to [1, 2]. A
          // repeated key keeps the last line.
          string[] actualLabels = new string[split.Length - 1];
          Array.Copy(split, 1, actualLabels, 0, actualLabels.Length);
          useDefinedConnectorLabels[split[0]] = actualLabels;
        }
      }
      catch
      {
        useDefinedConnectorLabels = null;
      }

      return useDefinedConnectorLabels;
    }


    /// <summary>
    /// compares the position of two connectors to determine their sequence in a label list;
    /// used by the Array.Sort method in determineTextPositions
    /// </summary>
    /// <param name="c1">connector 1</param>
    /// <param name="c2">connector 2</param>    
    /// <returns>in accordance to the IComparer interface</returns>
    private static int compare_connector_pos(FTConnector c1, FTConnector c2)
    {
      // Connectors less than 1 unit apart vertically count as one row and are ordered by x; the
      // cast truncates, so x gaps under 1 compare as equal.
      if (Math.Abs((c1.y - c2.y)) < 1)       // even height --> order along x-axis
        return (int)(c1.x - c2.x);
      else if (c1.y < c2.y)  // c1 located above c2 --> c1 first
        return -1;
      else                     // c1 located below c2 --> c2 first
        return 1;
    }


    /// <summary>
    /// Compute full list of positions of component and connector texts.
    /// Using the positions information from domain knowledge-base
    /// </summary>
    /// <param name="component">component</param>
    /// <param name="textPositions">array of text positions (id component at index 0, connectors label from index 1 to n + 1
    /// assumed)</param>
    /// <param name="userDefinedTextPositions">text position information from knowledge base, first item defines position of
    /// id component, following positions of connector labels. Assumes text-position information for the
    /// connectors are ordered as connectors are ordered.</param>
    /// <returns>text position list (same reference as argument textPositions)</returns>
    private FTTextPosition[] determineTextPositions(FTComponent component,
      FTTextPosition[] textPositions, TextPosition[] userDefinedTextPositions)
    {
      // 1.) ID
      // determine position of ID-component-text

     double x = scale(userDefinedTextPositions[0].x);
      double y = scale(userDefinedTextPositions[0].y);
     double width = component.width;
      double height = component.height;

      // Guess alignment from userDefinedTextPosition 

      // If relative, compute posistion of relative "anchor" point
      Alignment alignment = userDefinedTextPositions[0].ComputeAlignment ? ComputeAlignment(x, y)
        : ComputeAlignment(x - width / 2, y - height / 2);     

      // Center means the text would sit on the anchor itself; it is replaced by Left|Top so the
      // text never overlaps the anchor point symmetrically.
      if (alignment == Alignment.Center)
        alignment = Alignment.Left | Alignment.Top;

      // compute X position
      if ((alignment & Alignment.Right) != 0)
        textPositions[0].x = x;
      else if ((alignment & Alignment.Left) != 0)
        textPositions[0].x = x + (userDefinedTextPositions[0].ComputeAlignment ? width : 0);
      else if ((alignment & Alignment.CenterH) != 0)
        textPositions[0].x = x + (userDefinedTextPositions[0].ComputeAlignment ? width / 2 : 0);


      if ((alignment & Alignment.Bottom) != 0)
        textPositions[0].y = y;
      else if ((alignment & Alignment.Top) != 0)
        textPositions[0].y = y + (userDefinedTextPositions[0].ComputeAlignment ? height : 0);
      else if ((alignment & Alignment.CenterV) != 0)
        textPositions[0].y = y + (userDefinedTextPositions[0].ComputeAlignment ? height / 2 : 0);

      textPositions[0].ID = component.ID;
      textPositions[0].alignment = alignment;
      textPositions[0].font = defaultFont;
      textPositions[0].label = userDefinedTextPositions[0].label;

      // Right|Bottom in relative mode (the "nw" default) gets an extra 5 scaled units downward,
      // moving the text closer to the box top edge.
      if ((alignment & Alignment.Right) != 0 && (alignment & Alignment.Bottom) != 0 && userDefinedTextPositions[0].ComputeAlignment)
        textPositions[0].y += scale(5);

      if (textPositions.Length == 1)
        return textPositions;

      // 2.) connector pins
      // sort them by their position
      FTConnector[] connectors = component.connectors;
      // Sorting reorders component.connectors in place, so the caller's array order changes;
      // knowledge-base entries are matched by this sorted order, not by connector ID.
      Array.Sort(connectors, compare_connector_pos);

      for (int i = 0; i < connectors.Length; ++i)
      {
        // Knowledge-base entries that run out fall back to defaults; note this uses the sorted
        // index, matching the reordered connectors array.
        if (i + 1 >= userDefinedTextPositions.Length)   // use default if no more userDefinedTextPositions available
          determineConnectorLabelTextPosition(component, i, textPositions[i + 1]);
        else
        {
          TextPosition tp = userDefinedTextPositions[i + 1];      // take (i+1) because item 0 is for component id label
          FTTextPosition msp = textPositions[i + 1];

          msp.ID = connectors[i].ID;
          // Connector offsets are always absolute, so alignment follows the offset sign: e.g. 3/0
          // gives Left|CenterV, placing the text to the right of the pin.
          msp.alignment = ComputeAlignment(tp.x, tp.y);
          msp.x = connectors[i].x + scale(tp.x);
          msp.y = connectors[i].y + scale(tp.y);
 
          msp.font = defaultFont;
          msp.label = tp.label;
        }
      }

      return textPositions;
    }


    #endregion


    #region domain knowledge base processing

    /// <summary>
    /// takes a stream to an xml document and loads the FTTextPositionManager-specific domain knowledge base data
    /// </summary>
    private void loadDomainKB(Stream domainKbStream)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(domainKbStream);

      XmlElement xmldoc = doc.DocumentElement;
      // Any other root element is rejected; the stream is read before this check.
      if (xmldoc.Name != "fluidtools")
        throw new Exception();

      XmlNodeList topLevelNodes = xmldoc.SelectNodes("section");

      foreach (XmlNode node in topLevelNodes)
      {
        XmlElement elem = (XmlElement)node;
        string type = elem.GetAttribute("type");
        if (type == "symbol-specification")
        {
          loadSymbolSpecification(elem);
          // Only the first symbol-specification section is loaded.
          break;
        }
      }
    }

    /// <summary>
    /// loads the text positions of all symbols defined in the specification node
    /// </summary>
    /// <param name="symbolSpecNode">the specification xml node</param>
    private void loadSymbolSpecification(XmlElement symbolSpecNode)
    {
      foreach (XmlNode sym in symbolSpecNode.SelectNodes("symbol"))
      {
        loadDomainKBEntry((XmlElement)sym);
      }
    }

    /// <summary>
    /// Process knowledge base symbol definition of an element specified in an <symbol>-xml-element of the knowledge base.
    /// </summary>
    /// <param name="node"> element in knowledge base source corresponding to a symbol definition</param>
    private void loadDomainKBEntry(XmlElement node)
    {
      string symbolName = node.GetAttribute("name");
      List<TextPosition> entry = new List<TextPosition>();

      // 1.) processing of ID label position

      TextPosition idPosition = new TextPosition();
      Domain componentDomain = parseDomain(node.GetAttribute("domain"));

      ProcessConnectorInfoString(symbolName, componentDomain, node.GetAttribute("designation-pos"), false,
        ref errors, out idPosition.x, out idPosition.y, out idPosition.ComputeAlignment);
      idPosition.label = node.GetAttribute("designation");

      entry.Add(idPosition);

      // 2.) initialize positions of label-connector position

      string psStr = node.GetAttribute("connectors");
      // A missing connectors attribute reads as "", so the entry holds only the designation
      // position.
      if (psStr.Trim() != "")
      {
        loadDomainKBEntry(symbolName, psStr, entry);
      }
      
      // A symbol repeated in the file replaces the earlier entry; names are keyed in lowercase.
      if (entry != null)
        textPosOfSymbol[symbolName.ToLowerInvariant()] = entry.ToArray();
    }

    /// <summary>
    /// load text position knowledge-base entry from parameters
    /// </summary>
    /// <param name="symbolName">name of the symbol (e.g, "CONF")</param>
    /// <param name="domain">domain of the component</param>
    /// <param name="compType">type of the component (not evaluated)</param>
    /// <param name="designation">designation text</param>
    /// <param name="compPos">position of the designation text ("n", "nw", ... or "x/y")</param>
    /// <param name="connectors">string defining the positions of the connector label texts
    /// (e.g. "in,w;out,e")</param>
    private void loadDomainKBEntry(string symbolName, Domain domain, string compType, string designation, string compPos, string connectors)
    {
      var entry = new List<TextPosition>();

      TextPosition idPosition = new TextPosition();
      ProcessConnectorInfoString(symbolName, domain, compPos, false,
        ref errors, out idPosition.x, out idPosition.y, out idPosition.ComputeAlignment);
      idPosition.label = designation;

      entry.Add(idPosition);

      // 2.) initialize positions of label-connector position

      if (connectors.Trim() != "")
      {
        loadDomainKBEntry(symbolName, connectors, entry);
      }
      textPosOfSymbol[symbolName.ToLowerInvariant()] = entry.ToArray();
    }


    /// <summary>
    /// helper method for loadDomainKBEntry;
    /// initializes the positions given in psStr (e.g. the label-connector positions)
    /// </summary>
    /// <param name="symbolName">name of the symbol (e.g. CONF; used for error messages)</param>
    /// <param name="psStr">the string containing the unparsed portions</param>
    /// <param name="spl">the list to which the parsed positions will be added</param>
    private void loadDomainKBEntry(string symbolName, string psStr, List<TextPosition> spl)
    {
      string[] dim_drag_objs = psStr.Split(';');
      char[] sep = new char[] { ',' };

      foreach (string dim_drag in dim_drag_objs)
      {
        string[] dd = dim_drag.Split(sep);
        // Each item must be exactly "label,position"; a trailing ';' yields an empty item and
        // fails here.
        if (dd == null || dd.Length != 2)
        {
          errors += "Syntax error (1) in 'connectors' attribute of symbol " + symbolName + "\n";
          throw new Exception();
        }

        TextPosition dds = new TextPosition();
        dds.label = dd[0];

        bool dummy;
        // Domain.E is passed but ignored, since connector defaults are "e" for every domain.
        ProcessConnectorInfoString(symbolName, Domain.E, dd[1], true,
          ref errors, out dds.x, out dds.y, out dummy);

        spl.Add(dds);
      }
    }


    /// <summary>
    /// helper method for loadDomainKBEntry(XmlNode); converts Strings to the domain type
    /// </summary>
    /// <param name="domain">the unparsed string</param>
    /// <returns>the parsed domain</returns>
    private Domain parseDomain(string domain)
    {
      domain = domain.ToLowerInvariant();
      Domain t_domain;
      if (domain == "p")
        t_domain = Domain.P;
      else if (domain == "h")
        t_domain = Domain.H;
      else if (domain == "e")
        t_domain = Domain.E;
      else
        t_domain = Domain.Other;
      return t_domain;
    }

    #endregion
    private static char[] cpChars = "; ".ToCharArray();
    /// <summary>
    /// computes a multiplier to be used for making the default distance between component and connector label distances 
    /// independent from page scaling
    /// </summary>
    /// <param name="offset">pre-scale offset</param>
    /// <returns>offset * scale</returns>
    private double scale(double offset)
    {
      // All offsets go through the scale last passed to determineTextPositions; it is instance
      // state, so concurrent calls with different scales interfere.
      return m_scale * offset;
    }

    /// <summary>
    /// Parses a position string of the knowledge base: either a compass direction
    /// ("n", "ne", "e", "se", "s", "sw", "w", "nw") or an explicit offset "x/y".
    /// </summary>
    /// <param name="symbolName">name of the symbol (used for error messages)</param>
    /// <param name="domain">domain of the component or connector</param>
    /// <param name="posStr">position string; if empty a default depending on the domain is used</param>
    /// <param name="isConnector">true for connector labels, false for the component id text</param>
    /// <param name="errors">error messages are appended to this string</param>
    /// <param name="x">resulting x offset</param>
    /// <param name="y">resulting y offset</param>
    /// <param name="relative">true if the offset is relative to the component's bounding box</param>
    private static void ProcessConnectorInfoString(string symbolName, Domain domain, string posStr, bool isConnector,
      ref string errors, out double x, out double y, out bool relative)
    {
      x = y = Double.NaN;
      // Compass positions for the designation are relative to the bounding box; an explicit "x/y"
      // clears this below.
      relative = !isConnector;

      // The designation uses 3 units straight and 1 diagonally; connector labels use
      // _defaultOffsetScale for both.
      double dist = isConnector ? _defaultOffsetScale : 3;
      double diag = isConnector ? _defaultOffsetScale : 1;

      posStr = posStr.Trim().ToLowerInvariant();
      if (string.IsNullOrEmpty(posStr))
      {
        // Empty designation default is "w" for electric symbols and "nw" otherwise; connector
        // labels default to "e".
        if (domain == Domain.E)
          posStr = isConnector ? "e" : "w";
        else
          posStr = isConnector ? "e" : "nw";
      }

      if (posStr == "n")
      {
        x = 0;
        y = -dist;
      }
      else if (posStr == "ne")
      {
        x = diag;
        y = -diag;
      }
      else if (posStr == "e")
      {
        x = dist;
        y = 0;
      }
      else if (posStr == "se")
      {
        x = diag;
        y = diag;
      }
      else if (posStr == "s")
      {
        x = 0;
        y = dist;
      }
      else if (posStr == "sw")
      {
        x = -diag;
        y = diag;
      }
      else if (posStr == "w")
      {
        x = -dist;
        y = 0;
      }
      else if (posStr == "nw")
      {
        x = -diag;
        y = -diag;
      }
      else
      {
        string[] coords = posStr.Split('/');
        if (coords == null || coords.Length != 2)
        {
          errors += "Syntax error (2) in symbol " + symbolName + "\n";
          throw new Exception();
        }

        // Explicit coordinates are multiplied by 0.75, so "4/-8" becomes (3, -6) before drawing
        // scale.
        x = parseNumber(coords[0]) * 0.75;
        y = parseNumber(coords[1]) * 0.75;
        relative = false;

        // A NaN marks an unparsable or empty coordinate, e.g. "3/" fails here.
        if (Double.IsNaN(x) || Double.IsNaN(y))
        {
          errors += "Syntax error (3) in symbol " + symbolName + "\n";
          throw new Exception();
        }
      }
    }



    /// <summary>
    /// invariant cultural information for floating point number parsing (decimal point = ".", digit separator = ",")
    /// </summary>
    private static NumberFormatInfo nfInfo = new CultureInfo("en-US", false).NumberFormat;

    /// <summary>
    /// Parse a number given in a string whose syntax is given in the schema definition for connector label position in
    /// knowledge-base file
    /// </summary>
    /// <param name="str">string representation of a single coordinate value</param>
    /// <returns>coordinate-value, Nan if not well defined</returns>
    private static double parseNumber(string str)
    {
      double result = Double.NaN;
      if (!string.IsNullOrEmpty(str))
      {
        try
        {
          // Default NumberStyles allow thousands separators, so "1,000" reads as 1000.
          result = Double.Parse(str, nfInfo);
        }
        catch
        {
        }
      }
      return result;
    }

    /// <summary>
    /// Determines an alignment object from text position
    /// </summary>
    /// <param name="x">x-pos</param>
    /// <param name="y">y-pos</param>
    /// <returns>alignment</returns>
    private static Alignment ComputeAlignment(double x, double y)
    {
      Alignment result;
      // NaN gives Center, which callers treat as having no direction.
      if (Double.IsNaN(x) || Double.IsNaN(y))
        result = Alignment.Center;
      else
      {        
        result = 0;
        // Offsets within ±0.5 count as centered on that axis; text on the positive side is
        // Left/Top aligned so it extends away from the anchor.
        if (x > 0.5)
          result |= Alignment.Left;
        else if (x < -0.5)
          result |= Alignment.Right;
        else
          result |= Alignment.CenterH;

        if (y > 0.5)
          result |= Alignment.Top;
        else if (y < -0.5)
          result |= Alignment.Bottom;
        else
          result |= Alignment.CenterV;
      }

      return result;
    }

  }
}
