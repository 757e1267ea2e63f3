/*
 * Holds an ordered list of unit converters, filled by derived classes through m_ConverterList, and
 * looks up the first one that supports a given unit. When no converter matches, or when a
 * converter throws, the lookup returns the shared NullUnitConverter instead of null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base
{
	public abstract class UnitConverterCollection : IEnumerable<IUnitConverter>
	{
		/// <summary>
		/// One shared instance serves every collection, so callers never need a null check on the
		/// result of FindConverterFor.
		/// </summary>
		public static readonly IUnitConverter Empty = new NullUnitConverter();

		protected List<IUnitConverter> m_ConverterList = new List<IUnitConverter>();

		public IUnitConverter FindConverterFor(string unit)
		{
			try
			{
				foreach (var conv in m_ConverterList)
				{
					// The first match in list order wins, so the order in which derived classes
					// add converters decides which one handles a unit that several support.
					if (conv.IsSupportedUnit(unit))
						return conv;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in UnitConverterCollection.FindConverterFor: " + ex.Message);
			}
			return Empty;
		}

		public IEnumerator<IUnitConverter> GetEnumerator()
		{
			var enu = (IEnumerator<IUnitConverter>)m_ConverterList.GetEnumerator();
			return enu;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			var enu = GetEnumerator();
			return enu;
		}
	}
}
