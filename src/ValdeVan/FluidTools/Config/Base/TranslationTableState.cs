using System;

namespace ValdeVan.FluidTools.Config.Base
{
	public class TranslationTableState
	{
		// The filename of the translation table
		public string FileName	{ get; set; }

		/// <summary>
		/// Serializable default constructor
		/// </summary>
		public TranslationTableState()
		{
		}

		/// <summary>
		/// Copy constructor (hidden) - use the public method CreateCopy instead
		/// </summary>
		/// <param name="copy"></param>
		protected TranslationTableState(TranslationTableState copy)
		{
			// Only the file name is copied, as the state has no other data.
			FileName = copy.FileName;
		}

		/// <summary>
		/// Returns an independent instance that can be edited without affecting this one.
		/// </summary>
		public TranslationTableState CreateCopy()
		{
			var copy = new TranslationTableState(this);
			return copy;
		}

		/// <summary>
		/// Compares the current and the specified object for equality
		/// </summary>
		/// <param name="other">
		/// A <see cref="TranslationTableState"/>
		/// </param>
		/// <returns>
		/// True, if instances are equal; false otherwise
		/// </returns>
		public bool IsEqualTo(TranslationTableState other)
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
				System.Diagnostics.Trace.WriteLine("Exception in TranslationTableState.IsEqualTo(TranslationTableState): " + ex.Message);
			}
			return false;
		}
	}
}
