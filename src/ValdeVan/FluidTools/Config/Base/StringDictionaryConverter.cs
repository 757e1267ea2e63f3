using System;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Generic;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.Config.Base
{
	/// <summary>
	/// Type Converter fuer Parameter vom Typ Dictionary&lt;String, String&gt;.
	/// </summary>
	public class StringDictionaryConverter : TypeConverter
	{
		// *** STATIC MEMBERS *****************************************************

		/// <summary>
		/// Trennzeichen zwischen Schluessel und Wert eines Eintrags.
		/// </summary>
		private static char KeyValueSeparator = ';';

		/// <summary>
		/// Trennzeichen fuer einzelne Eintraege der Liste.
		/// </summary>
		private static char EntrySeparator = '|';

		// *** TYPE CONVERTER *****************************************************

		/// <summary>
		/// Prueft, ob ein String in ein Dictionary&lt;String, String&gt;-Objekt
		/// konvertiert werden kann.
		/// </summary>
		/// <param name="context">Der Kontext.</param>
		/// <param name="sourceType">Quellendatentyp.</param>
		/// <returns>Prueft, ob ein String in ein Dictionary&lt;String, String&gt;-Objekt
		/// konvertiert werden kann.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(System.String))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Prueft, ob ein Dictionary&lt;String, String&gt;-Objekt in einen String
		/// konvertiert werden kann.
		/// </summary>
		/// <param name="context">Der Kontext.</param>
		/// <param name="destinationType">Ziel-Datentyp.</param>
		/// <returns>Prueft, ob ein Dictionary&lt;String, String&gt;-Objekt in einen
		/// String konvertiert werden kann.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(System.String))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Konvertiert einen String in ein Dictionary&lt;String, String&gt;.
		/// </summary>
		/// <param name="context">Der Kontext.</param>
		/// <param name="culture">CultureInfo zur Konvertierung.</param>
		/// <param name="value">Der zu konvertierende String.</param>
		/// <returns>Das Dictionary aus dem String.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			String str = value as String;
			if (str == null)
			{
				return base.ConvertFrom(context, culture, value);
			}

			// Einzelne Eintraege splitten
			Dictionary<String, String> list = new Dictionary<String, String>();
			// Empty entries are dropped, so an empty string or stray separators yield an empty
			// dictionary rather than an error.
			String[] entries = DelimitedString.Split(str, EntrySeparator, StringSplitOptions.RemoveEmptyEntries);
			foreach (String entry in entries)
			{
				// Each entry must split into at least two parts; an entry without a key/value
				// separator makes values[1] throw.
				String[] values = DelimitedString.Split(entry, KeyValueSeparator, StringSplitOptions.None);
				// Add throws on a duplicate key, so a string repeating a key cannot be read back.
				list.Add(values[0], values[1]);
			}
			return list;
		}

		/// <summary>
		/// Konvertiert ein Dictionary&lt;String, String&gt; in einen String.
		/// </summary>
		/// <param name="context">Der Kontext.</param>
		/// <param name="culture">CultureInfo zur Konvertierung.</param>
		/// <param name="value">Das zu konvertierende Dictionary.</param>
		/// <param name="destinationType">Ziel-Datentyp.</param>
		/// <returns>Der String entsprechend dem Dictionary.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			Dictionary<String, String> urlList = value as Dictionary<String, String>;
			if (destinationType != typeof(System.String) || urlList == null)
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			List<String> valueList = new List<String>();
			foreach (KeyValuePair<String, String> urlItem in urlList)
			{
				// Key and value are joined with ';' and entries with '|', e.g. {a:1, b:2} becomes
				// "a;1|b;2" if DelimitedString adds no escaping.
				valueList.Add(DelimitedString.Join(KeyValueSeparator, new String[] { urlItem.Key, urlItem.Value }));
			}
			String s = DelimitedString.Join(EntrySeparator, valueList.ToArray());
			return s;
		}
	}
}
