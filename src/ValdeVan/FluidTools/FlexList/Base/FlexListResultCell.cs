/*
 * A text cell of a result table that also carries an array of object IDs and a content-info
 * string. Copies duplicate the ID array, so two cells never share it. On export, the IDs and
 * content info are added as attributes to the text node that the base cell appended. Equality
 * checks the IDs and content info before deferring to the base comparison.
 */
using System;
using System.Xml;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Table.Base;

namespace ValdeVan.FluidTools.FlexList.Base
{
	/// <summary>
	/// Contains info about a FT document in a result table
	/// </summary>
	public class FlexListResultCell : TextCell
	{
		#region Constructing/Disposing
		public FlexListResultCell(TextCell template)
			: base(template)
		{
		}

		protected FlexListResultCell(FlexListResultCell copy)
			: base(copy)
		{
			// The element-by-element copy gives the new cell its own array, so later edits to one
			// cell's IDs do not show in the other. A null array stays null.
			if (copy.m_ObjectIDs != null)
			{
				m_ObjectIDs = new long[copy.m_ObjectIDs.Length];
				for (int i = 0; i < m_ObjectIDs.Length; ++i)
					m_ObjectIDs[i] = copy.m_ObjectIDs[i];
			}
			ContentInfo = copy.ContentInfo;
		}

		
		private long[] m_ObjectIDs = null;


		// Valid iff not empty object id array
		public long[] FtObjectIDs
		{
			// Reading never returns null: a null field is replaced by an empty array and stored.
			// The setter can still put null back.
			get { return m_ObjectIDs ?? (m_ObjectIDs = new long[]{}); }
			set { m_ObjectIDs = value; }
		}

		private static class XmlTags
		{
			public static string ftObjectIDs = "object-ids";
			public static string ContentInfo = "content-info";
		}

		public string ContentInfo { get; set; }
		#endregion

		#region Overrides
		public override CellBase CreateCopy()
		{
			return new FlexListResultCell(this);
		}

		protected override bool AppendContent(XmlNode parent, bool exportInternalLinkReferences)
		{
			try
			{
				if (!base.AppendContent(parent, exportInternalLinkReferences))
					return false;

				// Export the FT object IDs if any
				if (!ReferenceEquals(m_ObjectIDs, null) && 0 < m_ObjectIDs.Length)
				{
					XmlNode xmlTextNode = parent.SelectSingleNode(TextCell.XmlTags.text);
					if (xmlTextNode != null)
					{
						// IDs [12, 34] give "O12;O34": each ID gets an O prefix and the results
						// are joined with semicolons.
						string value = "O" + String.Join(";O", Array.ConvertAll<long, string>(m_ObjectIDs, item => item.ToString()));
						xmlTextNode.AddAttribute(XmlTags.ftObjectIDs, value);

						// Content info is only exported together with object IDs, so a cell with
						// info but no IDs writes neither.
						if (!string.IsNullOrEmpty(ContentInfo))
							xmlTextNode.AddAttribute(XmlTags.ContentInfo, ContentInfo);
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListResultCell.AppendContent: " + ex.Message);
			}
			return false;
		}

		public override bool IsEqualTo(CellBase other, bool checkPosition = true)
		{
			try
			{
				FlexListResultCell _other = other as FlexListResultCell;
				if (_other == null)
					return false;

				if (ReferenceEquals(_other, this))
					return true;

				// Reading through the property makes a null array and an empty one compare equal,
				// since both read as empty.
				if (FtObjectIDs.Length != _other.FtObjectIDs.Length)
					return false;

				for (int i = 0; i < FtObjectIDs.Length; ++i)
				{
					if (FtObjectIDs[i] != _other.FtObjectIDs[i])
						return false;
				}

				if (!string.Equals(ContentInfo, _other.ContentInfo, StringComparison.Ordinal))
					return false;

				return base.IsEqualTo(_other, checkPosition);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListResultCell.IsEqualTo: " + ex.Message);
			}

			return false;
		}
		#endregion
	}
}
