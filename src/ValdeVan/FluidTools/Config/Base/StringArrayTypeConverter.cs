/*
 * Converts between a string array and one "|"-delimited string. Reading and writing go through the
 * same delimiter helper, and empty entries are asked to be kept on reading.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ValdeVan.FluidTools.Config.Base
{
	public class StringArrayTypeConverter : TypeConverter
	{
		static private char m_Delimiter = '|';

		/// <summary>
		/// string -> string[]
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// string[] -> string
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			var serializedValue = value as string;
			// Returns null instead of deferring to the base converter, so non-string input
			// produces no error.
			if (serializedValue == null)
				return null;

			// StringSplitOptions.None is passed to keep empty entries, so the number of elements
			// matches the number of delimiters plus one.
			string[] parts = ValdeVan.Common.DelimitedString.Split(serializedValue, m_Delimiter, StringSplitOptions.None);
			return parts;
		}

		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value,
		                                 Type destinationType)
		{
			var items = value as string[];
			// destinationType is not checked; any string array is joined, and any other value
			// gives null.
			if (items == null)
				return null;

			return ValdeVan.Common.DelimitedString.Join(m_Delimiter, items);
		}
	}
}
