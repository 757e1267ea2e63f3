/*
 * Lazily filters a sequence of options down to those whose IsSerializable flag is set. The check
 * runs again on each enumeration, so flags changed later take effect, and a null base sequence
 * yields an empty sequence.
 */
using System.Collections.Generic;

using ValdeVan.FluidTools.Config.Base.Options;


namespace ValdeVan.FluidTools.Config.Base
{
	/// <summary>
	///  Wrapper class that only returns options marked as serializable.
	/// </summary>
	class SerializableOptionsCollection : IEnumerable<IOption>
	{
		private IEnumerable<IOption> m_BaseOptions;

		public SerializableOptionsCollection(IEnumerable<IOption> baseOptions)
		{
			m_BaseOptions = baseOptions;
		}

		public IEnumerator<IOption> GetEnumerator()
		{
			if (m_BaseOptions == null)
				yield break;

			foreach (var option in m_BaseOptions)
			{
				if (!option.IsSerializable)
					continue;
				yield return option;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			var enumerator = GetEnumerator();
			return enumerator;
		}
	}
}
