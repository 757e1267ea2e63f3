using System;
using System.Collections.Generic;
using System.Drawing;

namespace FTTable
{
    public class TerminalLink // cable line or bridge (plug) between terminals
    {
      public enum Type {  Bridge, Cable  };

      /// <summary>
      /// Cable form: level is always 0 and Terminals holds levels.
      /// </summary>
      public TerminalLink(Color color, List<int> positions)
      {
        m_type = Type.Cable;
        m_level = 0;
        m_color = color;
        // The list is stored as given, not copied, so later changes by the caller show up here.
        m_positions = positions;
      }

      /// <summary>
      /// Bridge form: Terminals holds the positions on the given level.
      /// </summary>
      public TerminalLink(int level, Color color, List<int> positions)
      {
        m_type = Type.Bridge;
        m_level = level;
        m_color = color;
        m_positions = positions;
      }

      public Type LinkType { get { return m_type; } }
      public int Level { get { return m_level; } }  // position level for "type" Bridge
      public Color Color { get { return m_color; } }  // Color
      public List<int> Terminals { get { return m_positions; } }  // position or levels

      private Type m_type;
      private int m_level;
      private List<int> m_positions;
      private Color m_color;
    }

    public class PinRow
    {
      public enum Type { Normal, Break, Html };

      /// <summary>
      /// Which of the pin, link and HTML fields are used depends on the row type; all may be null.
      /// </summary>
      public PinRow(Type type, string pin1, String pin2, String pin3, String link, String htmlText)
      {
        m_type = type;
        m_pin1 = pin1;
        m_pin2 = pin2;
        m_pin3 = pin3;
        m_link = link;
        m_htmlText = htmlText;   // html text
      }

      public Type RowType { get { return m_type; } set { m_type = value; } }
      public string Pin1 { get { return m_pin1; } set { m_pin1 = value; } }
      public string Pin2 { get { return m_pin2; } set { m_pin2 = value; } }
      public string Pin3 { get { return m_pin3; } set { m_pin3 = value; } }
      public string Link { get { return m_link; } set { m_link = value; } }
      public string HtmlText { get { return m_htmlText; } set { m_htmlText = value; } }

      private Type m_type;
      private string m_pin1;
      private string m_pin2;
      private string m_pin3;
      private string m_link;
      private string m_htmlText;
    }
}
