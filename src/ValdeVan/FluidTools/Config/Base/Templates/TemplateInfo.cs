using System;
using System.Drawing;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
	/// <summary>
	/// Informationen zu einer bestimmten Template-Datei (meist falls vorhanden
	/// BOM-Informationen, Blattformat und Preview-Image.
	/// </summary>
	public class TemplateInfo
	{
		/// <summary>
		/// Enum mit den verschiedenen Kategorien, Reihenfolge = Kategorien-Reihenfolge.
		/// </summary>
		public enum Category
		{
			/// <summary>
			/// The declaration order of the members sets the order in which categories are shown.
			/// </summary>
			General,
			Date,
			Attributes
		}
		/// <summary>
		/// Ablage der Informationen.
		/// </summary>
		private Dictionary<TemplateInfo.Category, Dictionary<String, String>> keyValuePairs =
			new Dictionary<TemplateInfo.Category, Dictionary<String, String>>();

		/// <summary>
		/// Setzt ein String-Property.
		/// </summary>
		/// <param name="key">Der Schluessel.</param>
		/// <param name="value">Der Wert.</param>
		/// <param name="category">Die Kategorie.</param>
		public void Add(String key, String value, TemplateInfo.Category category)
		{
			try
			{
				// Empty or null keys are ignored silently.
				if (String.IsNullOrEmpty(key))
					return;
				if (!keyValuePairs.ContainsKey(category))
				{
					keyValuePairs[category] = new Dictionary<String, String>();
				}
				// An existing key in the same category is overwritten, not duplicated.
				keyValuePairs[category][key] = value;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateInfo.Add: " + e.Message);
			}
		}

		/// <summary>
		/// Liefert das Dictionary mit Informationen fuer die angegebene Kategorie zurueck.
		/// </summary>
		/// <param name="category">Die Kategorie.</param>
		/// <returns>Das Dictionary mit Informationen fuer die angegebene Kategorie.</returns>
		public Dictionary<String, String> GetDictionaryFor(TemplateInfo.Category category)
		{
			try
			{
				if (keyValuePairs.ContainsKey(category))
				{
					// This returns the stored dictionary itself, so changes by callers change this
					// info.
					return keyValuePairs[category];
				}
				else
				{
					// A missing category gives a fresh empty dictionary; adding to it does not
					// store anything here.
					return new Dictionary<String, String>(0);
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TemplateInfo.GetDictionaryFor: " + e.Message);
			}
			return null;
		}
	}
}
