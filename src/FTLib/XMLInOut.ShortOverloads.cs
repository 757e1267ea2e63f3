using System.Collections.Generic;
using System.IO;

namespace FTLib
{
	// The shorter forms in which FTIdentCode.AggregatorFiles/.Imx call these readers; each passes on what the
	// full form takes as "none" (no open circuits, no password, no list to extend, no worker, no
	// symbol updates or attribute maps: the readers skip each of them when null).
	public partial class XMLInOut
	{
		public FTProject XMLReadProject(string filename)
		{
			return XMLReadProject(filename, null);
		}

		public static byte[] _f4779_(string filename)
		{
			return _f4779_(filename, null);
		}

		public List<XMLInOut.DkiDbStruct> XMLReadDkiDb(string filename, bool set_default_sub_id, bool force_same_version)
		{
			return XMLReadDkiDb(filename, set_default_sub_id, force_same_version, null, null);
		}

		public Dictionary<string, SymbolSpec> XMLReadSymbolSpecs(Stream stream)
		{
			return XMLReadSymbolSpecs(stream, null, null);
		}

		// The tag of an automatically displayed attribute text in the settings file (Options/
		// FTOption.cs): kept as the text the file holds; an absent or empty attribute keeps the
		// current value.
		public static string ParseStringElement_AppTag(string value, string current)
		{
			return string.IsNullOrEmpty(value) ? current : value;
		}

		public static string CreateStringElementFromAppTag(string tag)
		{
			return tag ?? string.Empty;
		}
	}
}
