using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;

namespace ValdeVan.FluidTools.Config.Base
{
	/// <summary>
	/// Type Converter fuer Parameter vom Typ List&lt;WindowState&gt;.
	/// </summary>
	public class WindowStateListConverter : TypeConverter
	{
		// *** STATIC MEMBERS ************************************************

		/// <summary>
		/// Trennzeichen fuer die verschiedenen WindowState-Eintraege.
		/// </summary>
		private static String EntrySeparator = "|";

		// *** TYPE CONVERTER ************************************************

		/// <summary>
		/// Prueft, ob ein String in einen List&lt;WindowState&gt;-Objekt
		/// konvertiert werden kann.
		/// </summary>
		/// <param name="context">Der Kontext.</param>
		/// <param name="sourceType">Quellendatentyp.</param>
		/// <returns>Prueft, ob ein String in einen List&lt;WindowState&gt;-Objekt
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
		/// Prueft, ob ein List&lt;WindowState&gt;-Objekt in einen String
		/// konvertiert werden kann.
		/// </summary>
		/// <param name="context">Der Kontext.</param>
		/// <param name="destinationType">Ziel-Datentyp.</param>
		/// <returns>Prueft, ob ein List&lt;WindowState&gt;-Objekt in einen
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
		/// Konvertiert einen String in einen WindowState-Eintrag
		/// </summary>
		/// <param name="context">Der Kontext</param>
		/// <param name="culture">CultureInfo zur Konvertierung.</param>
		/// <param name="value">Der zu konvertierende String</param>
		/// <returns>Der WindowState-Eintrag aus dem String.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			String str = value as String;
			if (str == null)
			{
				return base.ConvertFrom(context, culture, value);
			}
			List<WindowState> list = new List<WindowState>();

			// Empty entries are skipped, so "" or a trailing '|' produce no extra WindowState.
			String[] ws_list = str.Split(new String[]{ EntrySeparator }, StringSplitOptions.RemoveEmptyEntries);
			foreach (String ws_entry in ws_list)
			{
				WindowState state = new WindowState();

				// Einzelne Eintraege splitten und Window-State zusammenstellen
				String[] ws_values = ws_entry.Split(new Char[]{ ';' });

				// Each entry needs at least eleven fields; fewer makes the indexing below throw.
				state.FileName = ws_values[0];
				int loc_x, loc_y;
				// A field that fails to parse leaves the property at its default instead of
				// failing the whole list.
				if (Int32.TryParse(ws_values[1], out loc_x) && Int32.TryParse(ws_values[2], out loc_y))
				{
					state.Location = new Point(loc_x, loc_y);
				}
				int size_width, size_height;
				if (Int32.TryParse(ws_values[3], out size_width) && Int32.TryParse(ws_values[4], out size_height))
				{
					state.Size = new Size(size_width, size_height);
				}
				int focus_x, focus_y;
				if (Int32.TryParse(ws_values[5], out focus_x) && Int32.TryParse(ws_values[6], out focus_y))
				{
					state.FocusPoint = new Point(focus_x, focus_y);
				}
				Boolean minimized;
				// Boolean.TryParse accepts "True"/"False" as written by ConvertTo, in any letter
				// case.
				if (Boolean.TryParse(ws_values[7], out minimized))
				{
					state.Minimized = minimized;
				}
				Boolean maximized;
				if (Boolean.TryParse(ws_values[8], out maximized))
				{
					state.Maximized = maximized;
				}
				int zoom;
				if (Int32.TryParse(ws_values[9], out zoom))
				{
					state.Zoom = zoom;
				}
				int show_index;
				if (Int32.TryParse(ws_values[10], out show_index))
				{
					state.ShowIndex = show_index;
				}

				list.Add(state);
			}

			return list;
		}

		/// <summary>
		/// Konvertiert einen WindowState-Eintag in einen String.
		/// </summary>
		/// <param name="context">Der Kontext.</param>
		/// <param name="culture">CultureInfo zur Konvertierung.</param>
		/// <param name="value">Der zu konvertierende WindowState-Eintrag.</param>
		/// <param name="destinationType">Ziel-Datentyp.</param>
		/// <returns>Der String entsprechend dem WindowState-Eintrag.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			List<WindowState> windowStateList = value as List<WindowState>;
			if (destinationType != typeof(System.String) || windowStateList == null)
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			// Field order here must match the indexes read in ConvertFrom. Example:
			// "a.dwg;10;20;800;600;0;0;False;True;100;1".
			String s = String.Join(EntrySeparator, Array.ConvertAll(windowStateList.ToArray(),
				delegate(WindowState x)
				{
					// Numbers are formatted with the current culture, matching Int32.TryParse on
					// read only while the culture stays the same.
					return String.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}", x.FileName, x.Location.X,
						 x.Location.Y, x.Size.Width, x.Size.Height, x.FocusPoint.X, x.FocusPoint.Y, x.Minimized, x.Maximized,
						 x.Zoom, x.ShowIndex);
				}
				));

			return s;
		}
	}
}
