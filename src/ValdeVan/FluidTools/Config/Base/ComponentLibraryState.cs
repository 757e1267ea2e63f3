using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base
{
	// Capsulates all changable state of a Library in a serializable manner
	public class ComponentLibraryState
	{
		// The filename of the tranformation to be applied
		public string FileName	{ get; set; }

		// A list of clusters to be removed from the treeview
		public List<string>	m_RemoveCluster { get; set; }

		/// <summary>
		/// Serializable default constructor
		/// </summary>
		public ComponentLibraryState()
		{
			// The list starts empty rather than null, so a state built from text can append
			// clusters to it directly.
			m_RemoveCluster       = new List<string>();
		}

		/// <summary>
		/// Copy constructor (hidden) - use the public method CreateCopy instead
		/// </summary>
		/// <param name="copy"></param>
		protected ComponentLibraryState(ComponentLibraryState copy)
		{
			FileName = copy.FileName;
			// Copies the list, so that editing the copy's clusters leaves the source untouched. A
			// null list stays null in the copy.
			if (copy.m_RemoveCluster != null) m_RemoveCluster       = new List<string>(copy.m_RemoveCluster);
		}

		//only use when necessary, e.g. modify. Use readonly property when reading!
		public ComponentLibraryState CreateCopy()
		{
			// Returns an independent instance whose cluster list can be changed without affecting
			// this one.
			var copy = new ComponentLibraryState(this);
			return copy;
		}

		/// <summary>
		/// Compares the current and the specified object for equality
		/// </summary>
		/// <param name="other">
		/// A <see cref="ComponentLibraryState"/>
		/// </param>
		/// <returns>
		/// True, if instances are equal; false otherwise
		/// </returns>
		public bool IsEqualTo(ComponentLibraryState other)
		{
			try
			{
				if (other == null)
					return false;

				if (ReferenceEquals(other, this))
					return true;

				if (!string.Equals(FileName, other.FileName, StringComparison.Ordinal))
					return false;

				if (m_RemoveCluster == null && other.m_RemoveCluster != null)
					return false;

				if (m_RemoveCluster != null && other.m_RemoveCluster == null)
					return false;

				// Both lists are known non-null here, because the two checks above return when
				// only one of them is null.
				if (m_RemoveCluster != null && m_RemoveCluster.Count != other.m_RemoveCluster.Count)
					return false;

				if (m_RemoveCluster != null && other.m_RemoveCluster != null)
				{
					// Clusters are compared by position, so the same names in a different order
					// count as unequal.
					for (int i = 0; i < other.m_RemoveCluster.Count; ++i)
					{
						if (!string.Equals(m_RemoveCluster[i], other.m_RemoveCluster[i], StringComparison.Ordinal))
							return false;
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				// Any exception is logged and the states are treated as unequal.
				Trace.WriteLine("Exception in ComponentLibraryState.IsEqualTo(ComponentLibraryState): " + ex.Message);
			}
			return false;
		}

	}
}
