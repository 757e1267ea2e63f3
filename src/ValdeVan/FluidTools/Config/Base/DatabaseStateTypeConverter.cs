/*
 * Converts between a "|"-separated string and a list of database states, keeping only each entry's
 * file name. Any ";"-separated text after a file name is read and then discarded, so both the
 * older and the newer entry layouts load, and ConvertTo writes only file names back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ValdeVan.FluidTools.Config.Base
{

	public class DatabaseStateTypeConverter : TypeConverter
	{
		static private string m_OuterDelimiter = "|";

		/// <summary>
		/// string -> DatabaseState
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
		/// DatabaseState -> string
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
			var serializedState = value as string;
			if (serializedState == null)
				return base.ConvertFrom(context, culture, value);

			// Deserialization in the following formats is possible
			// Format (old): "fileName1|fileName2|fileName3"
			// Format (new): "fileName1;cluster1;cluster2|fileName2;cluster3|fileName3"

			List<DatabaseState> list = new List<DatabaseState>();
			// Empty entries are removed, so a leading, trailing or doubled "|" creates no state.
			string[] stateParts = serializedState.Split(
				new string[] { m_OuterDelimiter },
				StringSplitOptions.RemoveEmptyEntries
			);

			foreach (string part in stateParts)
			{
				DatabaseState state = new DatabaseState();
				// String.Split without options returns at least one element, so sParts[0] exists
				// even for a part with no ";"; for ";x" that first element is the empty string.
				string[] sParts = part.Split(new char[] { ';' });

				// Only the text before the first ";" is kept, so "db1;c1;c2" loads as file name
				// "db1".
				state.FileName = sParts[0];

				list.Add(state);
			}
			return list;
		}

		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value,
		                                 Type destinationType)
		{
			var state = value as List<DatabaseState>;
			if (destinationType != typeof(string) || state == null)
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
			// A list of states "db1" and "db2" becomes "db1|db2"; a null file name is formatted as
			// an empty string.
			return string.Join(m_OuterDelimiter, Array.ConvertAll( state.ToArray(), x => string.Format("{0}", x.FileName) ));
		}
	}
}
