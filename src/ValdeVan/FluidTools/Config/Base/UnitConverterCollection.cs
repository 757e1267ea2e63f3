using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base
{
	public abstract class UnitConverterCollection : IEnumerable<UnitConverter>
	{
		public static readonly UnitConverter Empty = new NullUnitConverter();

		protected List<UnitConverter> m_ConverterList = new List<UnitConverter>();

		public UnitConverter FindConverterFor(string unit)
		{
			try
			{
				foreach (var conv in m_ConverterList)
				{
					// The first converter in list order that accepts the unit wins.
					if (conv.UnitFrom(unit))
						return conv;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in UnitConverterCollection.FindConverterFor: " + ex.Message);
			}
			// Never returns null. An unknown unit or an exception yields the shared
			// NullUnitConverter instance.
			return Empty;
		}

		public IEnumerator<UnitConverter> GetEnumerator()
		{
			var enu = (IEnumerator<UnitConverter>)m_ConverterList.GetEnumerator();
			return enu;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			var enu = GetEnumerator();
			return enu;
		}
	}
}
