using System;
using System.Collections.Generic;
using System.Xml;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.FlexList.Base
{
	/// <summary>
	/// Keeps sort criteria per level; each level number maps to its own list of sort columns.
	/// </summary>
	public class FlexListSorting
	{
		#region Private fields
		#region Member variables
		private readonly Dictionary<int, FlexListSortCriteriaList> m_Levels = new Dictionary<int, FlexListSortCriteriaList>();
		#endregion 
		#endregion

		#region Public interface
		#region Public properties
		public IDictionary<int, FlexListSortCriteriaList> Levels
		{
			get { return m_Levels; }
		}

		/// <summary>
		/// True when no level holds any criteria, including levels whose lists are present but
		/// empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				try
				{
					if (m_Levels == null)
						return true;

					foreach (System.Collections.Generic.KeyValuePair<int, FlexListSortCriteriaList> levelPair in m_Levels)
					{
						if (null != levelPair.Value && 0 < levelPair.Value.Count)
							return false;
					}
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine("Exception in FlexListSorting.IsEmpty: " + ex.Message);
				}

				return true;
			}
		}
		#endregion 

		#region Public methods
		#region Constructing/disposing
		public FlexListSorting()
		{
		}

		/// <summary>
		/// Copies each level's list deeply; a null list would throw here.
		/// </summary>
		protected FlexListSorting(FlexListSorting copy)
		{
			foreach (KeyValuePair<int, FlexListSortCriteriaList> pair in copy.Levels)
				Levels.Add(pair.Key, pair.Value.CreateCopy());
		}

		public FlexListSorting CreateCopy()
		{
			return new FlexListSorting(this);
		}

		public bool IsEqualTo(FlexListSorting other)
		{
			try
			{
				if (other == null)
					return false;

				if (ReferenceEquals(other, this))
					return true;

				// Equal only when both have the same level keys and each level's list matches in
				// order.
				if (Levels.Count != other.Levels.Count)
					return false;

				foreach (KeyValuePair<int, FlexListSortCriteriaList> pair in Levels)
				{
					FlexListSortCriteriaList otherCriteria;
					if (!other.Levels.TryGetValue(pair.Key, out otherCriteria))
						return false;

					if (!pair.Value.IsEqualTo(otherCriteria))
						return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSorting.IsEqualTo: " + ex.Message);
			}

			return false;
		}
		#endregion

		#region Save/load
		/// <summary>
		/// Saves sorting to the specified <paramref name="sortingNode"/> node
		/// </summary>
		/// <param name="sortingNode">The parent node to save to</param>
		/// <returns>True on success</returns>
		public bool Save(XmlNode sortingNode)
		{
			try
			{
				if (sortingNode == null || sortingNode.OwnerDocument == null)
					return false;

				// Returns false when nothing was written, for example when there are no levels or
				// all are null, even though no error happened.
				bool somethingSaved = false;
				foreach (KeyValuePair<int, FlexListSortCriteriaList> sortCriteriaPair in Levels)
				{
					if (sortCriteriaPair.Value == null)
						continue;

					XmlNode xmlLevelNode = sortingNode.OwnerDocument.CreateElement(XmlTags.Level);
					xmlLevelNode.AddAttribute(XmlTags.Index, sortCriteriaPair.Key);

					if (sortCriteriaPair.Value.Save(xmlLevelNode))
					{
						sortingNode.AppendChild(xmlLevelNode);
						somethingSaved = true;
					}
				}

				return somethingSaved;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSorting.Save: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Loads sorting from the specified <paramref name="xmlNode"/> node
		/// </summary>
		/// <param name="xmlNode">The parent node to load from</param>
		/// <returns>True on success</returns>
		public bool Load(XmlNode xmlNode)
		{
			try
			{
				if (xmlNode == null)
					return false;

				XmlNodeList levelList = xmlNode.SelectNodes(XmlTags.Level);
				if (levelList != null && 0 < levelList.Count)
				{
					foreach (XmlNode xmlLevelNode in levelList)
					{
						// A level with no index attribute loads as level 0; a repeated index
						// replaces the earlier level.
						int index = xmlLevelNode.GetAttributeAsInt(XmlTags.Index, 0);
						FlexListSortCriteriaList sortCriteriaList = new FlexListSortCriteriaList();
						if (sortCriteriaList.Load(xmlLevelNode))
							Levels[index] = sortCriteriaList;
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSorting.Load: " + ex.Message);
			}
			return false;
		}
		#endregion

		#region Generic sort validation
		/// <summary>
		/// Returns the valid sort criteria for the specified level.
		/// </summary>
		/// <remarks>
		/// The method searches a valid level from the specified level backwards (up to 0), 
		/// if <paramref name="searchForParentCriteria"/> is set to true and criteria is found.
		/// If no criteria found <c>null</c> is returned.
		/// </remarks>
		/// <param name="level">The access level</param>
		/// <param name="searchForParentCriteria">specifies if to search the sorting criteria in a parent level</param>
		/// <returns>The sorting criteria list at the specified level or <paramref name="level"/> being parent</returns>
		public FlexListSortCriteriaList GetCriteriaFor(int level, bool searchForParentCriteria = false)
		{
			try
			{
				if (0 <= level)
				{
					// A level that is present but holds an empty list is returned as it is and
					// stops the search.
					if (Levels.ContainsKey(level))
						return Levels[level];

					if (searchForParentCriteria)
						return GetCriteriaFor(level - 1, true);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListSorting.GetCriteriaFor: " + ex.Message);
			}
			return null;
		}
		#endregion
		#endregion
		#endregion

		#region XmlTags
		private static class XmlTags
		{
			public static string Sorting = "sorting";
			public static string Level = "level";
			public static string Index = "index";
		}
		#endregion
	}
}
