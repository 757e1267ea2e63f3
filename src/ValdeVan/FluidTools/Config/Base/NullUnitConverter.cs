/*
 * Implements a unit converter that supports no unit, returns values unchanged and lists no units;
 * UnitConverterCollection hands it out as the fallback when no converter matches.
 */
using System;


namespace ValdeVan.FluidTools.Config.Base
{
	public class NullUnitConverter : IUnitConverter
	{
		public bool IsSupportedUnit(string unit)
		{
			bool convertible = false;

			return convertible;
		}

		public double Convert(double value, string sourceUnit, string targetUnit)
		{
			double result = value;

			return result;
		}

		public string[] GetSupportedUnits()
		{
			string[] result = new string[0];

			return result;
		}
	}
}
