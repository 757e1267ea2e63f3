/*
 * Lazily filters a sequence of options, yielding every option except those that are both flagged
 * to hide at runtime and currently visible. The filter runs again on each enumeration, so it
 * reflects the current state of the base options, and a null base sequence yields nothing.
 */
using System.Collections.Generic;

using ValdeVan.FluidTools.Config.Base.Options;


namespace ValdeVan.FluidTools.Config.Base
{
	/// <summary>
	///  Wrapper class that skips options which are hidden at runtime while being visible.
	/// </summary>
	class HideRuntimeBaseOptionsCollection : IEnumerable<IOption>
	{
		private IEnumerable<IOption> m_BaseOptions;

		public HideRuntimeBaseOptionsCollection(IEnumerable<IOption> baseOptions)
		{
			m_BaseOptions = baseOptions;
		}

		public IEnumerator<IOption> GetEnumerator()
		{
			if (m_BaseOptions == null)
				yield break;

			foreach (var option in m_BaseOptions)
			{
				// An option that hides at runtime but is not visible is still yielded.
				if (option.HideAtRuntime() && option.Visible)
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
