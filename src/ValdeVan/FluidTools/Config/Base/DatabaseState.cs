using System;

namespace ValdeVan.FluidTools.Config.Base
{
	public class DatabaseState
	{
		// The filename of the tranformation to be applied
		public string FileName	{ get; set; }

		/// <summary>
		/// Serializable default constructor
		/// </summary>
		public DatabaseState()
		{
		}

		/// <summary>
		/// Copy constructor (hidden) - use the public method CreateCopy instead
		/// </summary>
		/// <param name="copy"></param>
		protected DatabaseState(DatabaseState copy)
		{
			// Only the file name is copied, as the state has no other data.
			FileName = copy.FileName;
		}

		//only use when necessary, e.g. modify. Use readonly property when reading!
		public DatabaseState CreateCopy()
		{
			// Returns an independent instance that can be edited without affecting this one.
			var copy = new DatabaseState(this);
			return copy;
		}

		/// <summary>
		/// Compares the current and the specified object for equality
		/// </summary>
		/// <param name="other">
		/// A <see cref="DatabaseState"/>
		/// </param>
		/// <returns>
		/// True, if instances are equal; false otherwise
		/// </returns>
		public bool IsEqualTo(DatabaseState other)
		{
			try
			{
				if (other == null)
					return false;

				if (ReferenceEquals(other, this))
					return true;

				// File names are compared ordinally, so a difference in case means unequal. Two
				// null names count as equal.
				if (!string.Equals(FileName, other.FileName, StringComparison.Ordinal))
					return false;

				return true;
			}
			catch (Exception ex)
			{
				// Any exception is logged and the states are treated as unequal.
				System.Diagnostics.Trace.WriteLine("Exception in DatabaseState.IsEqualTo(DatabaseState): " + ex.Message);
			}
			return false;
		}
	}
}
