/*
 * Turns a result cell whose text describes a plug or cable connection into structured data. On
 * construction, the text is parsed once into a link type, a terminal strip and position, and up to
 * five plug names; the text content is then cleared. Export writes only a link-cell element
 * carrying the type. Equality compares the parsed fields before the inherited ID, content-info and
 * text comparison.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Table.Base;

namespace ValdeVan.FluidTools.FlexList.Base
{
	/// <summary>
	/// Represents a link connectors
	/// </summary>
	public class FlexListResultLinkPlugCell : FlexListResultCell
	{
		private enum LinkType { plug, cable }

		private static class XmlTags
		{
			public static string LinkCell = "link-cell";
			public static string Type = "type";
		}

		private LinkType m_LinkType;


		#region Constructing/Disposing
		public FlexListResultLinkPlugCell(FlexListResultCell template)
			: base(template)
		{
			// Five slots, indexed by the numbers 0 to 4 that ParseCellContent searches for. The
			// array must exist before parsing fills it.
			PlugNames = new string[5];
			ParseCellContent();

			// Clear text content after parsing is finished
			Content = null;
		}

		protected FlexListResultLinkPlugCell(FlexListResultLinkPlugCell copy)
			: base(copy)
		{
			m_LinkType = copy.m_LinkType;
			TerminalStrip = copy.TerminalStrip;
			TerminalPos = copy.TerminalPos;

			PlugNames = new string[5];
			for (int i = 0; i < copy.PlugNames.Length; ++i)
				PlugNames[i] = copy.PlugNames[i];
		}

		public override CellBase CreateCopy()
		{
			return new FlexListResultLinkPlugCell(this);
		}
		#endregion

		#region Properties
		public string TerminalStrip { get; private set; }
		public string TerminalPos { get; set; }
		public string[] PlugNames { get; private set; }

		public bool IsElectricalPlug
		{
			get { return m_LinkType == LinkType.plug; }
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Does not call the base export, so neither the text node nor the object-ID attributes are
		/// written for this cell. A missing parent or owner document returns false.
		/// </summary>
		protected override bool AppendContent(XmlNode parent, bool exportInternalLinkReferences)
		{
			try
			{
				if(parent == null || ReferenceEquals(parent.OwnerDocument, null))
					return false;

				XmlNode xmlLinkNode = parent.OwnerDocument.CreateElement(XmlTags.LinkCell);
				xmlLinkNode.AddAttribute(XmlTags.Type, LinkTypeToString(m_LinkType));

				parent.AppendChild(xmlLinkNode);

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListResultLinkPlugCell.AppendContent: " + ex.Message);
			}

			return false;
		}

		public override bool IsEqualTo(CellBase other, bool checkPosition = true)
		{
			try
			{
				FlexListResultLinkPlugCell _other = other as FlexListResultLinkPlugCell;
				if (_other == null)
					return false;

				if (ReferenceEquals(_other, this))
					return true;

				if (m_LinkType != _other.m_LinkType)
					return false;

				if (!string.Equals(TerminalStrip, _other.TerminalStrip, StringComparison.Ordinal))
					return false;

				if (!string.Equals(TerminalPos, _other.TerminalPos, StringComparison.Ordinal))
					return false;

				for (int i = 0; i < PlugNames.Length; ++i)
				{
					if (!string.Equals(PlugNames[i], _other.PlugNames[i], StringComparison.Ordinal))
						return false;
				}

				return base.IsEqualTo(other, checkPosition);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListResultLinkPlugCell.IsEqualTo: " + ex.Message);
			}

			return false;
		}
		#endregion

		#region Private methods
		#region Cell parsing
		private static readonly Regex m_TerminalStripRegex = new Regex(@"(?<TerminalStrip>[^%]+?):(?<TerminalPos>[0-9]+):");

		private void ParseCellContent()
		{
			try
			{
				string content = Content as string;
				if (string.IsNullOrEmpty(content))
					return;

				// Otherwise the link type stays at its default, plug, because the field has not
				// been assigned before this point.
				if (content.Contains("WIRELINK"))
					m_LinkType = LinkType.cable;

				// Parse terminal strip and position "-X1:3:"
				Match match = m_TerminalStripRegex.Match(content);
				if (match.Success)
				{
					// For "-X1:3:", the lazy strip group stops at the first colon that is followed
					// by digits and another colon. This gives strip "-X1" and position "3".
					TerminalStrip = match.Groups["TerminalStrip"].Value.Trim();
					TerminalPos = match.Groups["TerminalPos"].Value.Trim();
				}

				// Parse plug names "(1)X11:1 (2)X8:1 (3)4432R-J01T04"
				for (int i = 0; i < 5; ++i)
				{
					int start = content.IndexOf(String.Format("({0})", i));
					if (start == -1)
						continue;

					// A plug entry runs from its "(n)" marker up to the next '(' anywhere, or to
					// the end of the text. For "(1)X11:1 (2)X8:1", slot 1 gets "(1)X11:1 ", with
					// the marker and trailing space kept.
					int end = content.IndexOf('(', start+1);
					if (end == -1)
						end = content.Length;

					if (end > start)
					{
						string plugInfo = content.Substring(start, end - start);
						PlugNames[i] = plugInfo;
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListResultLinkPlugCell.ParseCellContent: " + ex.Message);
			}
		}
		#endregion

		private string LinkTypeToString(LinkType linkType)
		{
			LinkType _linkType = linkType;

			switch (_linkType)
			{
				case LinkType.plug:
					return "plug";
				case LinkType.cable:
					return "cable";

				// Any value outside the two members falls back to "plug".
				default:
					return "plug";
			}
		}
		#endregion
	}
}
