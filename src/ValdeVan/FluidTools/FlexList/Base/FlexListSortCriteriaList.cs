/*
 * Models multi-column sorting for one level. FlexListSortColumnInfo holds a column index, a
 * descending flag and a comparison method, and FlexListSortCriteriaList keeps these entries in
 * order. Both types deep-copy, compare member by member and round-trip through XML: the list
 * writes one "sort-by" child per entry, and each entry stores its values as attributes on that
 * child. New entries and attributes missing on load both use the same defaults (column 0,
 * ascending, Natural), so omitted attributes read back as the values that caused them to be
 * omitted.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.FlexList.Base
{
	// Stores single sorting info
	public class FlexListSortColumnInfo
	{
		#region Constructing/Disposing
		/// <summary>
		/// Every other constructor chains here, so SortOrder starts as Natural and is overwritten
		/// afterwards when a comparison method is passed.
		/// </summary>
		public FlexListSortColumnInfo(int columnIndex)
		{
			ColumnIndex = columnIndex;
			SortOrder = ComparisonMethod.Natural;
		}

		public FlexListSortColumnInfo(int columnIndex, bool descending)
			: this(columnIndex)
		{
			Descending = descending;
		}

		public FlexListSortColumnInfo(int columnIndex, ComparisonMethod comparisonMethod)
			: this(columnIndex)
		{
			SortOrder = comparisonMethod;
		}

		public FlexListSortColumnInfo(int columnIndex, bool descending, ComparisonMethod comparisonMethod)
			: this(columnIndex, descending)
		{
			SortOrder = comparisonMethod;
		}

		public FlexListSortColumnInfo(FlexListSortColumnInfo other)
			: this(other.ColumnIndex, other.Descending, other.SortOrder)
		{
		}
		#endregion


		#region Public interface
		#region Public properties
		public int ColumnIndex { get; set; }
		public bool Descending { get; set; }
		public ComparisonMethod SortOrder { get; set; }
		#endregion 

		#region Public methods
		public FlexListSortColumnInfo CreateCopy()
		{
			return new FlexListSortColumnInfo(this);
		}

		public bool IsEqualTo(FlexListSortColumnInfo other)
		{
			try
			{
				if (other == null)
					return false;

				if (ReferenceEquals(other, this))
					return true;

				if (ColumnIndex != other.ColumnIndex)
					return false;

				if (Descending != other.Descending)
					return false;

				if (!ReferenceEquals(SortOrder, other.SortOrder))
					return false;

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSortColumnInfo.IsEqualTo: " + ex.Message);
			}

			return false;
		}

		#region Save/load
		/// <summary>
		/// Saves sort-critieria data to the specified <paramref name="columnInfoNode"/> node
		/// </summary>
		/// <param name="columnInfoNode">The parent node to save to</param>
		/// <returns>true on success</returns>
		public bool Save(XmlNode columnInfoNode)
		{
			try
			{
				// Passing an XmlDocument itself fails here, because a document's OwnerDocument is
				// null; pass an element instead.
				if (columnInfoNode == null || columnInfoNode.OwnerDocument == null)
					return false;

				columnInfoNode.AddAttribute(XmlTags.ColumnIndex, ColumnIndex);
				// Descending is written only when true, and the order only when it is not Natural.
				// Load restores the same defaults when these attributes are absent.
				if (Descending)
					columnInfoNode.AddAttribute(XmlTags.Descending, Descending);
				if (!ReferenceEquals(SortOrder, ComparisonMethod.Natural))
					columnInfoNode.AddAttribute(XmlTags.SortOrder, (string)SortOrder);

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSortColumnInfo.Save: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Loads sort-criteria data from the specified <paramref name="columnInfoNode"/> node
		/// </summary>
		/// <param name="columnInfoNode">The parent node to load from</param>
		/// <returns>true on success</returns>
		public bool Load(XmlNode columnInfoNode)
		{
			try
			{
				if(columnInfoNode != null)
				{
					ColumnIndex = columnInfoNode.GetAttributeAsInt(XmlTags.ColumnIndex, 0);
					Descending = columnInfoNode.GetAttributeAsBool(XmlTags.Descending, false);
					// The order string converts back through ComparisonMethod's explicit
					// conversion. A missing attribute yields Natural's string form.
					SortOrder = (ComparisonMethod) columnInfoNode.GetAttributeAsString(XmlTags.SortOrder, (string)ComparisonMethod.Natural);

					// Returns true whenever a node is given, even if the node has none of the
					// attributes.
					return true;
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSortColumnInfo.Load: " + ex.Message);
			}
			return false;
		}
		#endregion
		#endregion
		#endregion

		private static class XmlTags
		{
			public static string ColumnIndex = "column";
			public static string Descending = "descending";
			public static string SortOrder = "order";
		}
	}


	public class FlexListSortCriteriaList : List<FlexListSortColumnInfo>
	{
		#region Constructing/disposing
		public FlexListSortCriteriaList()
		{
		}

		protected FlexListSortCriteriaList(FlexListSortCriteriaList collection)
			: this()
		{
			// Each entry is copied with CreateCopy, so the new list shares no entry objects with
			// the source.
			for (int i = 0; i < collection.Count; ++i)
				Add(collection[i].CreateCopy());
		}

		public FlexListSortCriteriaList CreateCopy()
		{
			return new FlexListSortCriteriaList(this);
		}

		public bool IsEqualTo(FlexListSortCriteriaList other)
		{
			try
			{
				if (other == null)
					return false;

				if (ReferenceEquals(other, this))
					return true;

				if (Count != other.Count)
					return false;

				// Entries are compared pairwise by position, so the same entries in a different
				// order count as unequal.
				for (int i = 0; i < Count; ++i)
				{
					if (!other[i].IsEqualTo(this[i]))
						return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSortColumnInfoCollection.IsEqualTo: " + ex.Message);
			}

			return false;
		}

		#region Save/load
		/// <summary>
		/// Saves sorting to the specified <paramref name="listNode"/> node
		/// </summary>
		/// <param name="listNode">The parent node to save to</param>
		/// <returns>True on success</returns>
		public bool Save(XmlNode listNode)
		{
			try
			{
				if (listNode == null || listNode.OwnerDocument == null)
					return false;

				for (int i = 0; i < Count; ++i)
				{
					XmlNode xmlColNode = listNode.OwnerDocument.CreateElement(XmlTags.sortCriteria);
					// An entry whose Save fails is left out of the XML, yet the list still reports
					// success.
					if (this[i].Save(xmlColNode))
						listNode.AppendChild(xmlColNode);
				}

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSortCriteriaList.Save: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Loads sorting from the specified <paramref name="listNode"/> node
		/// </summary>
		/// <param name="listNode">The parent node to load</param>
		/// <returns>true on success</returns>
		public bool Load(XmlNode listNode)
		{
			try
			{
				if (listNode == null)
					return false;

				// Only direct "sort-by" children are read. Loaded entries are appended after any
				// the list already holds, because nothing is cleared first.
				XmlNodeList colList = listNode.SelectNodes(XmlTags.sortCriteria);
				if (colList != null && 0 < colList.Count)
				{
					foreach (XmlNode xmlColInfo in colList)
					{
						// Starts from column 0 with defaults, which Load then overwrites from the
						// node.
						FlexListSortColumnInfo sortColumnInfo = new FlexListSortColumnInfo(0);
						if (sortColumnInfo.Load(xmlColInfo))
							Add(sortColumnInfo);
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSortCriteriaList.Load: " + ex.Message);
			}
			return false;
		}
		#endregion
		#endregion

		private static class XmlTags
		{
			public static string sortCriteria = "sort-by";
		}
	}
}
