using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ValdeVan.FluidTools.Config.Base
{
	public class Measure : IComparable<Measure>
	{
		public double Value { get; set; }

		protected string m_Unit;
		public string Unit
		{
			get { return m_Unit; }
			set
			{
				try
				{
					if (value == null)
						return;
					// Setting the same unit again, ignoring case, neither converts the value nor
					// changes its stored spelling.
					if (String.Equals(value, m_Unit, StringComparison.OrdinalIgnoreCase))
						return;
					// quit, if we're using a converter and the target unit is unknown
					if (UnitConverter != null && !UnitConverter.IsSupportedUnit(value))
						return;
					// convert to the new unit
					if (UnitConverter != null && m_Unit != null)
					{
						// The value is converted only when a previous unit exists. The first
						// assignment just records the unit.
						var convertedValue = UnitConverter.Convert(Value, m_Unit, value);
						Value = convertedValue;
					}

					// With no converter, any non-null unit is accepted without converting the
					// value.
					m_Unit = value;
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Exception in Measure.Unit: " + ex.Message);
				}
			}
		}

		public IUnitConverter UnitConverter { get; protected set; }

		public Measure(double value, string unit, IUnitConverter unitConverter)
		{
			// UnitConverter is still null at this point, so the unit is stored as given with no
			// conversion or check.
			Unit = unit;
			Value = value;
			UnitConverter = unitConverter;
		}

		protected Measure(Measure copy)
		{
			Value = copy.Value;
			// UnitConverter is not yet copied here, so the unit is taken over without conversion.
			Unit = copy.Unit;
			UnitConverter = copy.UnitConverter;
		}

		//only use when necessary, e.g. modify. Use readonly property when reading!
		public Measure CreateCopy()
		{
			var copy = new Measure(this);
			return copy;
		}

		public bool IsEqualTo(Measure other)
		{
			try
			{
				var otherMeasure = other;
				if (otherMeasure == null)
					return false;

				if (ReferenceEquals(otherMeasure, this))
					return true;

				// Values are compared exactly, with no tolerance, unlike CompareTo.
				if (Value != otherMeasure.Value)
					return false;

				if (!string.Equals(Unit, otherMeasure.Unit, StringComparison.Ordinal))
					return false;

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Measure.IsEqualTo(Measure): " + ex.Message);
			}
			return false;
		}

		public int CompareTo(Measure other)
		{
			try
			{
				var thisValue = Value;
				var otherValue = other.Value;

				if (!string.Equals(Unit, other.Unit))
				{
					// Converts a temporary copy into this unit, so other keeps its own unit and
					// value.
					var otherConvertedValue = new Measure(other.Value, other.Unit, other.UnitConverter ?? UnitConverter);
					otherConvertedValue.Unit = Unit;
					otherValue = otherConvertedValue.Value;
				}

				// WARNING: Potential difficulties if the value is too high
				// to compare the "double" values directly, thus using a very small epsilon
				// for equality tests!
				if (Math.Abs(thisValue - otherValue) < 0.00001)
					return 0;

				if (thisValue < otherValue)
					return -1;

				return 1;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Measure.CompareTo: " + ex.Message);
			}
			// A null other or a failed conversion is logged and reported as equal.
			return 0;
		}

		public bool SetNewValue(string value)
		{
			try
			{
				// empty value is treated special, to prevent errors
				// when changing edit control layout to single "textbox"
				if (string.IsNullOrEmpty(value))
					return false;
				var trimmedValue = value.Trim();
				if (string.IsNullOrEmpty(trimmedValue))
				{
					return false;
				}

				// Try the simple case: some number without a unit
				double newValue;
				// The invariant culture makes "1.5" parse the same on every system. The unit stays
				// unchanged.
				if (Double.TryParse(trimmedValue, NumberStyles.Number, CultureInfo.InvariantCulture, out newValue))
				{
					Value = newValue;
					return true;
				}

				// Value does not consist of a number, try to find one
				if (UnitConverter == null)
				{
					return false;
				}

				if (!UnitConverter.IsSupportedUnit(trimmedValue))
				{ // a unit outside our unit scheme

					// Try to find a known unit inside the string and parse the remainder as number

					foreach (string unit in UnitConverter.GetSupportedUnits())
					{
						// Example: for "10mm" with unit "mm", the copy is first set to unit "mm"
						// and then to value "10".
						string remainder;
						if (trimmedValue.EndsWith(unit, StringComparison.Ordinal))
							remainder = trimmedValue.Substring(0, trimmedValue.Length - unit.Length);
						else if (trimmedValue.StartsWith(unit, StringComparison.Ordinal))
							remainder = trimmedValue.Substring(unit.Length);
						else
							continue;
						var result = CreateCopy();
						// The first call sets the unit and the second parses the number, despite
						// their names.
						bool valueSet = result.SetNewValue(unit);
						bool unitSet = result.SetNewValue(remainder);
						if (valueSet && unitSet)
						{
							Unit = result.Unit;
							Value = result.Value;
							return true;
						}
					}
					return false;
				}
				else
				{ // a unit from our unit scheme
					// A bare known unit converts the current value into that unit.
					Unit = trimmedValue;
					return true;
				}

			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Measure.SetNewValue: " + ex.Message);
			}
			return false;
		}

		public override string ToString()
		{
			return string.Format("{0} {1}", Value.ToString(System.Globalization.CultureInfo.InvariantCulture), Unit ?? "");
		}
	}
}
