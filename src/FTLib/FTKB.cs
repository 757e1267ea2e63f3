/*
 * Keeps a registry of component classes keyed by dotted names, each class holding its own slots
 * and typed parameters and reaching inherited ones through its Father chain. Classes are
 * registered through GetClass with create set, then found by name, by alias, or from a component
 * or line; AddParameter overloads put parameters into the class's own dictionary, and
 * CopyParamList flattens the chain into clones for one instance. Real values are stored in the
 * model unit (MoUnit) and converted to and from a display unit through the FTUnit subclass that
 * GetParameterUnit picks. Parameters given a ValueHistory record timed samples, which the history
 * compacts into unmanaged interval blocks and fits with polynomials where they match within
 * tolerance. A parameter is added to the static GlobalAllParameters registry, under a lock, when
 * it is given a history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace FTLib
{
public partial class FTKB
{
	public DateTime LastWriteTime;

	// The attribute object type FTComponent.RealExtent's text-box parameter record (Parameters.Param.attrObj) is declared with; nothing
	// reads a member of it or creates one (the plainest type the use needs).
	public class Attributes
	{
		public class AttrObj { }
	}

	/// <summary>
	/// Copies the dictionary values into a new array in enumeration order. Any exception yields an
	/// empty array instead of null, so callers can loop over the result without a check.
	/// </summary>
	public FTClass[] AllClasses {
		get {
			try {
				FTClass[] result = new FTClass[Classes.Count];
				Classes.Values.CopyTo(result, 0);
				return result;
			} catch {
				return new FTClass[0];
			}
		}
	}

	public bool HasClasses {
		// Tests for null before reading Count, so it answers false rather than throwing when the
		// dictionary is absent.
		get { return Classes != null && Classes.Count > 0; }
	}

	/// <summary>
	/// Finds or creates the class for ident under father. An existing class is kept unless its
	/// version is lower than the one asked for. With create set, a missing or older class is
	/// replaced by a new one carrying the requested version. Without create, a missing or older
	/// class gives null. A null father throws inside the try and also yields null.
	/// </summary>
	public FTClass GetClass(string ident, FTClass father, int version, bool create) {
		try {
			// Children of the class whose ident is "root" are keyed by their bare ident; deeper
			// classes use the father's dotted name. Example: father name "valve" and ident "check"
			// give the key "valve.check", while a child of root called "valve" is keyed "valve".
			string key = father.ident != "root" ? father.name + "." + ident : ident;
			FTClass cls = Classes.ContainsKey(key) ? Classes[key] : null;
			// The stored class wins when its version equals or exceeds the request. Example:
			// stored version 100 and request 100 return it; a request of 120 falls through to
			// replacement when create is set.
			if (cls != null && !(cls.version < version)) {
				return cls;
			}
			if (create) {
				// The constructor appends the new class to father.Children, so when an older class
				// is replaced the father's list holds both the old and the new object.
				cls = new FTClass(ident, father);
				cls.version = version;
				// Overwrites any older entry under the same key, so later lookups by name return
				// only the newest class.
				Classes[key] = cls;
				return cls;
			}
		} catch { }
		return null;
	}

	/// <summary>
	/// Looks up an exact dotted key. A null name returns null before ContainsKey, which would
	/// otherwise throw for a null key.
	/// </summary>
	public FTClass GetClass(string name) {
		if (name == null || !Classes.ContainsKey(name)) {
			return null;
		}
		return Classes[name];
	}

	/// <summary>
	/// Chooses a display name in order: the entry for the current program language, returned as
	/// stored; then the "title" entry; then the Title field. The last two are passed through
	/// SharedResources.TransProg. Unknown names and any exception give null.
	/// </summary>
	public string GetClassDisplayName(string name) {
		try {
			FTClass cls = GetClass(name);
			if (cls != null) {
				// A language entry found here is returned untranslated, unlike the "title" and
				// Title fallbacks below.
				if (cls.display_names.ContainsKey(SharedResources.language_program)) {
					string text = cls.display_names[SharedResources.language_program];
					if (text != null) {
						return text;
					}
				}
				if (cls.display_names.ContainsKey("title") && cls.display_names.ContainsKey(SharedResources.language_program)) {
					string text = cls.display_names[SharedResources.language_program];
					if (text != null) {
						return SharedResources.TransProg(text);
					}
				}
				// Empty or missing "title" entries are skipped so that the Title field can still
				// supply a name.
				if (cls.display_names.ContainsKey("title") && !string.IsNullOrEmpty(cls.display_names["title"])) {
					string text = cls.display_names["title"];
					if (text != null) {
						return SharedResources.TransProg(text);
					}
				}
				// Last resort before null: the class's own Title, translated.
				if (!string.IsNullOrEmpty(cls.Title)) {
					string text = cls.Title;
					if (text != null) {
						return SharedResources.TransProg(text);
					}
				}
			}
		} catch { }
		return null;
	}

	/// <summary>
	/// Resolves an alias in two passes: first a class whose whole Alias equals it, then a class
	/// whose space-separated Alias contains it as a token. Every non-empty result is cached in
	/// Aliases, misses included as null. A cached miss keeps returning null even if a matching
	/// class is registered later. Null or empty aliases return null and are not cached.
	/// </summary>
	public FTClass GetClassByAlias(string alias) {
		try {
			if (string.IsNullOrEmpty(alias)) {
				return null;
			}
			// Answers from the cache, so a cached null comes back without scanning the classes
			// again.
			if (Aliases.ContainsKey(alias)) {
				return Aliases[alias];
			}
			// Whole-alias matches are tried first, so a class whose entire Alias equals the
			// request is chosen over one that only lists it among several tokens.
			foreach (FTClass cls in Classes.Values) {
				if (cls.Alias == alias) {
					Aliases.Add(alias, cls);
					return cls;
				}
			}
			foreach (FTClass cls in Classes.Values) {
				if (cls.Alias != null) {
					// Splits on single spaces. Example: Alias "pump hp" yields "pump" and "hp", so
					// a request for "hp" finds this class. Doubled spaces give empty parts, which
					// never equal the non-empty request.
					string[] parts = cls.Alias.Split(new char[] { ' ' });
					foreach (string part in parts) {
						if (part == alias) {
							Aliases.Add(alias, cls);
							return cls;
						}
					}
				}
			}
			// Caches the miss so repeated lookups of an unknown alias cost one dictionary probe.
			Aliases.Add(alias, null);
		} catch { }
		return null;
	}

	/// <summary>
	/// A component with an empty Name and a non-null _f3406_ is resolved through _f3406_.MoName as
	/// a dotted class name. Every other component has its Name treated as an alias. Any exception,
	/// such as a null component, gives null.
	/// </summary>
	public FTClass GetClass(FTComponent comp) {
		try {
			return string.IsNullOrEmpty(comp.Name) && comp._f3406_ != null ? GetClass(comp._f3406_.MoName) : GetClassByAlias(comp.Name);
		} catch {
			return null;
		}
	}

	/// <summary>
	/// Lines resolve only through _f3406_.MoName. A line without one, or any exception, gives null.
	/// </summary>
	public FTClass GetClass(FTLine line) {
		try {
			if (line._f3406_ != null) {
				return GetClass(line._f3406_.MoName);
			}
		} catch { }
		return null;
	}

	/// <summary>
	/// Stays null until some caller assigns a dictionary.
	/// </summary>
	public Dictionary<string, FTComponent> Components = null;
	public List<FTCheck> Checks = new List<FTCheck>();
	/// <summary>
	/// Because its ident is "root", classes created with it as father get their bare ident as both
	/// name and registry key.
	/// </summary>
	public FTClass root = new FTClass("root", null);
	/// <summary>
	/// Maps dotted class names to classes. GetClass with create fills it, and AllClasses and
	/// GetClassByAlias scan it.
	/// </summary>
	private Dictionary<string, FTClass> Classes = new Dictionary<string, FTClass>();
	/// <summary>
	/// Cache for GetClassByAlias, holding null for aliases that matched no class.
	/// </summary>
	private Dictionary<string, FTClass> Aliases = new Dictionary<string, FTClass>();

	public partial class FTClass
	{
		/// <summary>
		/// ident is the last name segment, while name is the full dotted path built in the
		/// constructor and used as the registry key.
		/// </summary>
		public string ident;
		public string name;
		public string Category;
		public string Library;
		public string Title;
		public string Symbol;
		public string Alias;
		public string Icon;
		public string Documentation;
		public string HelpTopic;
		public bool IsAbstract = false;
		public bool IsHidden = false;
		/// <summary>
		/// GetClass compares this value against a requested version to decide whether a stored
		/// class is kept or replaced.
		/// </summary>
		public int version = 100;
		public int Level = 2;
		public string domains = "";
		public bool IsSystem = false;
		public string BaseName = null;
		/// <summary>
		/// Slot and parameter lookups without create climb this chain until they reach a class with
		/// no father.
		/// </summary>
		public FTClass Father = null;
		/// <summary>
		/// Created on the first child, so a class with no children keeps null here rather than an
		/// empty list.
		/// </summary>
		public List<FTClass> Children = null;
		/// <summary>
		/// Keyed by a language code or by "title"; read by GetClassDisplayName.
		/// </summary>
		public Dictionary<string, string> display_names = new Dictionary<string, string>();
		public List<Dictionary<string, string>> alias_display_names = new List<Dictionary<string, string>>();
		/// <summary>
		/// Holds only the slots declared on this class; inherited slots are reached through GetSlot
		/// walking the Father chain.
		/// </summary>
		public Dictionary<string, FTSlot> Slot = new Dictionary<string, FTSlot>();
		/// <summary>
		/// Holds only the parameters declared on this class. CollectParams merges in those of the
		/// ancestors, and a name declared here shadows an ancestor's.
		/// </summary>
		public Dictionary<string, FTParameter> Parameter = new Dictionary<string, FTParameter>();

		/// <summary>
		/// Derives the dotted name from the father and registers this class in the father's
		/// Children list. Example: father "hydraulic" (whose own father is root) and id "pump" give
		/// the name "hydraulic.pump"; a root father gives just "pump".
		/// </summary>
		public FTClass(string id, FTClass father) {
			ident = id;
			Father = father;
			name = father != null && father.ident != "root" ? father.name + "." + ident : ident;
			if (father != null) {
				if (father.Children == null) {
					father.Children = new List<FTClass>();
				}
				father.Children.Add(this);
			}
		}

		/// <summary>
		/// Reads only this class's own Parameter dictionary. A missing name throws
		/// KeyNotFoundException, which is swallowed, so inherited or unknown parameters are
		/// silently left unchanged.
		/// </summary>
		public void SetValueMapping(string paramName, Dictionary<string, int> mo_value_mapping) {
			try {
				FTParameter param = Parameter[paramName];
				if (param != null) {
					param.mo_value_mapping = mo_value_mapping;
				}
			} catch { }
		}

		/// <summary>
		/// Sets the kind from a tag string through SetKind, plus the editable and hidden flags.
		/// Returns false for names not declared on this class itself, because the indexer does not
		/// climb the Father chain.
		/// </summary>
		public bool SetParameterTag(string paramName, string tag_str, bool editable, bool hidden) {
			try {
				FTParameter param = Parameter[paramName];
				if (param != null) {
					param.SetKind(tag_str);
					param.Editable = editable;
					param.Hidden = hidden;
					return true;
				}
			} catch { }
			return false;
		}

		/// <summary>
		/// Stores the index on an own parameter. Parameters never given one keep the default of -1.
		/// </summary>
		public bool SetParameterIndex(string paramName, int index) {
			try {
				FTParameter param = Parameter[paramName];
				if (param != null) {
					param.Index = index;
					return true;
				}
			} catch { }
			return false;
		}

		/// <summary>
		/// Converts seconds to whole milliseconds by truncation. Example: 0.25 becomes 250 and
		/// 0.0015 becomes 1. Returns false for parameters that are not real-valued, which have no
		/// latency.
		/// </summary>
		public bool SetParameterLatency(string paramName, double latency) {
			try {
				FTParameter param = Parameter[paramName];
				if (param != null && param is FTParameterReal) {
					((FTParameterReal)param).LatencyMs = (int)(latency * 1000.0);
					return true;
				}
			} catch { }
			return false;
		}

		/// <summary>
		/// Marks an own parameter as logged by setting its flag bit 16. It returns false for names
		/// not declared on this class.
		/// </summary>
		public bool SetParameterLogged(string paramName) {
			try {
				FTParameter param = Parameter[paramName];
				if (param != null) {
					param.Logged = true;
					return true;
				}
			} catch { }
			return false;
		}

		/// <summary>
		/// Only real parameters carry a factor; other types and unknown names return false.
		/// </summary>
		public bool SetParameterFactor(string paramName, double factor) {
			try {
				FTParameter param = Parameter[paramName];
				if (param != null && param is FTParameterReal) {
					((FTParameterReal)param).Factor = factor;
					return true;
				}
			} catch { }
			return false;
		}

		/// <summary>
		/// An own entry is returned through "as", so a name already held by a parameter of another
		/// type yields null rather than a new real parameter. With create, a new parameter with
		/// zero value, min and max goes into this class only. Without create, the search climbs the
		/// fathers and never creates an entry in an ancestor.
		/// </summary>
		private FTParameterReal GetRealParameter(string paramName, string old_param_name, bool create) {
			if (Parameter.ContainsKey(paramName)) {
				return Parameter[paramName] as FTParameterReal;
			}
			if (create) {
				FTParameterReal param = new FTParameterReal(paramName, old_param_name, 0.0, 0.0, 0.0);
				Parameter.Add(paramName, param);
				return param;
			}
			return Father != null ? Father.GetRealParameter(paramName, old_param_name, false) : null;
		}

		/// <summary>
		/// Same lookup rules as the real variant. New integer parameters start at 0 with a 0..0
		/// range.
		/// </summary>
		private FTParameterInt GetIntParameter(string paramName, string old_param_name, bool create) {
			if (Parameter.ContainsKey(paramName)) {
				return Parameter[paramName] as FTParameterInt;
			}
			if (create) {
				FTParameterInt param = new FTParameterInt(paramName, old_param_name, 0, 0, 0);
				Parameter.Add(paramName, param);
				return param;
			}
			return Father != null ? Father.GetIntParameter(paramName, old_param_name, false) : null;
		}

		/// <summary>
		/// Same lookup rules as the real variant. New string parameters start as an empty string.
		/// </summary>
		private FTParameterString GetStringParameter(string paramName, string old_param_name, bool create) {
			if (Parameter.ContainsKey(paramName)) {
				return Parameter[paramName] as FTParameterString;
			}
			if (create) {
				FTParameterString param = new FTParameterString(paramName, old_param_name, "");
				Parameter.Add(paramName, param);
				return param;
			}
			return Father != null ? Father.GetStringParameter(paramName, old_param_name, false) : null;
		}

		/// <summary>
		/// Same lookup rules as the real variant. New boolean parameters start false.
		/// </summary>
		private FTParameterBool GetBoolParameter(string paramName, string old_param_name, bool create) {
			if (Parameter.ContainsKey(paramName)) {
				return Parameter[paramName] as FTParameterBool;
			}
			if (create) {
				FTParameterBool param = new FTParameterBool(paramName, old_param_name, false);
				Parameter.Add(paramName, param);
				return param;
			}
			return Father != null ? Father.GetBoolParameter(paramName, old_param_name, false) : null;
		}

		/// <summary>
		/// Adds own parameters first and then recurses into the father. A name already present is
		/// skipped, so the parameter nearest the class shadows any ancestor's. Entries are keyed by
		/// param.name, not by the dictionary key they came from.
		/// </summary>
		private Dictionary<string, FTParameter> CollectParams(Dictionary<string, FTParameter> param_list) {
			if (Parameter.Count > 0) {
				foreach (FTParameter param in Parameter.Values) {
					if (!param_list.ContainsKey(param.name)) {
						param_list.Add(param.name, param);
					}
				}
			}
			if (Father != null) {
				Father.CollectParams(param_list);
			}
			return param_list;
		}

		/// <summary>
		/// Gives an instance its own parameter set: every parameter visible through the chain is
		/// cloned. Clone deep-copies only the unit. MoUnit, Extras, Opc and mo_value_mapping stay
		/// shared with the class, and a history is shared with its RefCount raised.
		/// </summary>
		public Dictionary<string, FTParameter> CopyParamList() {
			Dictionary<string, FTParameter> collected = new Dictionary<string, FTParameter>();
			CollectParams(collected);
			Dictionary<string, FTParameter> copy = new Dictionary<string, FTParameter>(collected.Count);
			foreach (string key in collected.Keys) {
				FTParameter clone = collected[key].Clone();
				copy.Add(key, clone);
			}
			return copy;
		}

		/// <summary>
		/// Returns the own slot first, then one from the fathers. create adds an empty slot to this
		/// class only; ancestors are searched without create.
		/// </summary>
		public FTSlot GetSlot(string slotName, bool create) {
			if (Slot.ContainsKey(slotName)) {
				return Slot[slotName];
			}
			if (create) {
				FTSlot slot = new FTSlot(slotName);
				Slot.Add(slotName, slot);
				return slot;
			}
			return Father != null ? Father.GetSlot(slotName, false) : null;
		}

		/// <summary>
		/// Returns null when no slot is found up the chain or when the slot is not typed STRING.
		/// </summary>
		public string GetSlotString(string slotName) {
			FTSlot slot = GetSlot(slotName, false);
			return slot != null && slot.type == FTSlot.SlotType.STRING ? slot.StringValue : null;
		}

		/// <summary>
		/// A missing slot or a slot of another type reads as false, so callers cannot tell an
		/// absent flag from a false one.
		/// </summary>
		public bool GetSlotBool(string slotName) {
			FTSlot slot = GetSlot(slotName, false);
			return slot != null && slot.type == FTSlot.SlotType.BOOLEAN ? slot.BoolValue : false;
		}

		/// <summary>
		/// Reads the n-th entry of a string list slot filled by AddSlotString. A negative or
		/// too-large n returns null instead of throwing.
		/// </summary>
		public string GetSlotString(string slotName, int n) {
			FTSlot slot = GetSlot(slotName, false);
			if (slot != null && slot.type == FTSlot.SlotType.STRING && n >= 0 && n < slot.Values.Count) {
				return (string)slot.Values[n];
			}
			return null;
		}

		/// <summary>
		/// Creates the slot on this class when it is not its own, so the value shadows an ancestor
		/// slot of the same name. The StringValue setter replaces any list with this single value.
		/// </summary>
		public void SetSlotString(string slotName, string value) {
			FTSlot slot = GetSlot(slotName, true);
			slot.type = FTSlot.SlotType.STRING;
			slot.StringValue = value;
		}

		/// <summary>
		/// Appends to the slot's list. Example: two calls with "a" and "b" give Values ["a","b"]; a
		/// later SetSlotString collapses the list to one value because the count is not 1.
		/// </summary>
		public void AddSlotString(string slotName, string value) {
			FTSlot slot = GetSlot(slotName, true);
			slot.type = FTSlot.SlotType.STRING;
			slot.Values.Add(value);
		}

		/// <summary>
		/// Creates the slot on this class when needed and replaces its contents with this single
		/// int, typed INT.
		/// </summary>
		public void SetSlotInt(string slotName, int value) {
			FTSlot slot = GetSlot(slotName, true);
			slot.type = FTSlot.SlotType.INT;
			slot.IntValue = value;
		}

		/// <summary>
		/// Creates the slot on this class when needed and replaces its contents with this single
		/// bool, typed BOOLEAN.
		/// </summary>
		public void SetSlotBool(string slotName, bool value) {
			FTSlot slot = GetSlot(slotName, true);
			slot.type = FTSlot.SlotType.BOOLEAN;
			slot.BoolValue = value;
		}

		/// <summary>
		/// Units are set before the values because each setter converts val from unit_str into
		/// MoUnit. With the default plain FTUnit, conversion returns the number unchanged. An empty
		/// unit_str stores the numbers as given. A name already used by a non-real parameter makes
		/// the lookup return null, and the first member access here then throws.
		/// </summary>
		public FTParameterReal AddParameter(string paramName, string old_param_name, string unit_str, string mo_unit_str, double value, double min, double max) {
			FTParameterReal param = GetRealParameter(paramName, old_param_name, true);
			if (!string.IsNullOrEmpty(mo_unit_str)) {
				param.MoUnit = FTUnit.GetParameterUnit(mo_unit_str);
			}
			if (!string.IsNullOrEmpty(unit_str)) {
				param.unit = FTUnit.GetParameterUnit(unit_str);
			}
			// The unit_str passed here makes each setter call unit.SetUnit and then convert into
			// MoUnit, so value, min and max all end up in model units.
			param.SetValue(value, unit_str);
			param.SetMinValue(min, unit_str);
			param.SetMaxValue(max, unit_str);
			return param;
		}

		/// <summary>
		/// Same as the previous overload but also stores a start value, converted the same way, and
		/// raises the HasStartValue flag.
		/// </summary>
		public FTParameterReal AddParameter(string paramName, string old_param_name, string unit_str, string mo_unit_str, double value, double min, double max, double start_value) {
			FTParameterReal param = GetRealParameter(paramName, old_param_name, true);
			if (!string.IsNullOrEmpty(mo_unit_str)) {
				param.MoUnit = FTUnit.GetParameterUnit(mo_unit_str);
			}
			if (!string.IsNullOrEmpty(unit_str)) {
				param.unit = FTUnit.GetParameterUnit(unit_str);
			}
			param.SetValue(value, unit_str);
			param.SetMinValue(min, unit_str);
			param.SetMaxValue(max, unit_str);
			param.SetStartValue(start_value, unit_str);
			param.HasStartValue = true;
			return param;
		}

		/// <summary>
		/// Integer parameters take value, min and max as given, with no unit conversion. The slider
		/// range is not touched here.
		/// </summary>
		public FTParameterInt AddParameter(string paramName, string old_param_name, int value, int min, int max) {
			FTParameterInt param = GetIntParameter(paramName, old_param_name, true);
			param.IntValue = value;
			param.min = min;
			param.max = max;
			return param;
		}

		/// <summary>
		/// Same as the previous overload plus a start value and the HasStartValue flag.
		/// </summary>
		public FTParameterInt AddParameter(string paramName, string old_param_name, int value, int min, int max, int start_value) {
			FTParameterInt param = GetIntParameter(paramName, old_param_name, true);
			param.IntValue = value;
			param.min = min;
			param.max = max;
			param.int_start_val = start_value;
			param.HasStartValue = true;
			return param;
		}

		/// <summary>
		/// Overwrites the value of an existing or newly created own string parameter.
		/// </summary>
		public FTParameterString AddParameter(string paramName, string old_param_name, string value) {
			FTParameterString param = GetStringParameter(paramName, old_param_name, true);
			param.StringValue = value;
			return param;
		}

		/// <summary>
		/// Also records the start value and raises HasStartValue.
		/// </summary>
		public FTParameterString AddParameter(string paramName, string old_param_name, string value, string start_value) {
			FTParameterString param = GetStringParameter(paramName, old_param_name, true);
			param.StringValue = value;
			param.string_start_val = start_value;
			param.HasStartValue = true;
			return param;
		}

		/// <summary>
		/// Overwrites the value of an existing or newly created own boolean parameter.
		/// </summary>
		public FTParameterBool AddParameter(string paramName, string old_param_name, bool value) {
			FTParameterBool param = GetBoolParameter(paramName, old_param_name, true);
			param.BoolValue = value;
			return param;
		}

		/// <summary>
		/// Also records the start value and raises HasStartValue.
		/// </summary>
		public FTParameterBool AddParameter(string paramName, string old_param_name, bool value, bool start_value) {
			FTParameterBool param = GetBoolParameter(paramName, old_param_name, true);
			param.BoolValue = value;
			param.bool_start_val = start_value;
			param.HasStartValue = true;
			return param;
		}

		/// <summary>
		/// Each parameter that is ever given a history is added here, always with the value true.
		/// The dictionary holds strong references, so a registered parameter cannot be
		/// garbage-collected, nor its finalizer run, while it stays in this dictionary.
		/// </summary>
		public static Dictionary<FTParameter, bool> GlobalAllParameters = new Dictionary<FTParameter, bool>();

		public partial class FTUnit
		{
			/// <summary>
			/// Tries the unit families in a fixed order and returns the first whose list contains
			/// unit_str. A string listed in two families therefore goes to the earlier one. Unknown
			/// strings give a plain FTUnit: it returns values unchanged, has a null unit string and
			/// counts as metric.
			/// </summary>
			public static FTUnit GetParameterUnit(string unit_str) {
				if (FTConvert.ContainsInUnitLength(unit_str)) return new LengthUnit(unit_str);
				if (FTConvert.ContainsInUnitTime(unit_str)) return new UnitKind02(unit_str);
				if (FTConvert.ContainsInUnitAngle(unit_str)) return new UnitKind03(unit_str);
				if (FTConvert.ContainsInUnitArea(unit_str)) return new UnitKind04(unit_str);
				if (FTConvert.ContainsInUnitVolume(unit_str)) return new UnitKind05(unit_str);
				if (FTConvert.ContainsInUnitSpeed(unit_str)) return new UnitKind06(unit_str);
				if (FTConvert.ContainsInUnitDynamic(unit_str)) return new UnitKind07(unit_str);
				if (FTConvert.ContainsInUnitForce(unit_str)) return new UnitKind08(unit_str);
				if (FTConvert.ContainsInUnitMass(unit_str)) return new UnitKind09(unit_str);
				if (FTConvert.ContainsInUnitPressure(unit_str)) return new PressureUnit(unit_str);
				if (FTConvert.ContainsInUnitFlow(unit_str)) return new FlowUnit(unit_str);
				if (FTConvert.ContainsInUnitRot(unit_str)) return new UnitKind12(unit_str);
				if (FTConvert.ContainsInUnitEfficiency(unit_str)) return new UnitKind33(unit_str);
				if (FTConvert.ContainsInUnitCurrent(unit_str)) return new UnitKind13(unit_str);
				if (FTConvert.ContainsInUnitVoltage(unit_str)) return new UnitKind14(unit_str);
				if (FTConvert.ContainsInUnitResistance(unit_str)) return new UnitKind15(unit_str);
				if (FTConvert.ContainsInUnitCapacitance(unit_str)) return new UnitKind16(unit_str);
				if (FTConvert.ContainsInUnitInductance(unit_str)) return new UnitKind17(unit_str);
				if (FTConvert.ContainsInUnitFrequency(unit_str)) return new UnitKind18(unit_str);
				if (FTConvert.ContainsInUnitPower(unit_str)) return new UnitKind20(unit_str);
				if (FTConvert.ContainsInUnitApparentPower(unit_str)) return new UnitKind21(unit_str);
				if (FTConvert.ContainsInUnitReactivePower(unit_str)) return new UnitKind22(unit_str);
				if (FTConvert.ContainsInUnitTemperature(unit_str)) return new UnitKind23(unit_str);
				if (FTConvert.ContainsInUnitTorque(unit_str)) return new UnitKind19(unit_str);
				if (FTConvert.ContainsInUnitDensity(unit_str)) return new UnitKind24(unit_str);
				if (FTConvert.ContainsInUnitKinematicViscosity(unit_str)) return new UnitKind25(unit_str);
				if (FTConvert.ContainsInUnitSpecificHeat(unit_str)) return new UnitKind26(unit_str);
				if (FTConvert.ContainsInUnitCompressibility(unit_str)) return new UnitKind27(unit_str);
				if (FTConvert.ContainsInUnitDragCoefficient(unit_str)) return new UnitKind28(unit_str);
				if (FTConvert.ContainsInUnitValveLeakageCoefficient(unit_str)) return new UnitKind29(unit_str);
				if (FTConvert.ContainsInUnitDynamicViscosity(unit_str)) return new UnitKind30(unit_str);
				if (FTConvert.ContainsInUnitInertia(unit_str)) return new UnitKind31(unit_str);
				if (FTConvert.ContainsInUnitGravityAcceleration(unit_str)) return new UnitKind32(unit_str);
				if (FTConvert.ContainsInUnitResistivity(unit_str)) return new UnitKind34(unit_str);
				if (FTConvert.ContainsInUnitVoltageContactRate(unit_str)) return new UnitKind35(unit_str);
				return new FTUnit();
			}
			/// <summary>
			/// Converts a value given in this unit into the target's current unit string. SetValue
			/// uses unit.Convert(val, MoUnit) to store a value, and display code uses
			/// MoUnit.Convert(value, unit) to show it. The base class returns val unchanged.
			/// </summary>
			public virtual double Convert(double val, FTUnit unit) { return GetUnitValue(val, unit.GetUnitString()); }
			/// <summary>
			/// The base has no list of choices, so plain units offer none.
			/// </summary>
			public virtual string[] GetUnitStrings() { return null; }
			/// <summary>
			/// Only FlowUnit uses the pneumatic flag; every other unit ignores it and returns its
			/// normal list.
			/// </summary>
			public virtual string[] GetUnitStrings(bool pneu_units) { return GetUnitStrings(); }
			/// <summary>
			/// Defaults to true, so families without an override are never switched by the
			/// "IsMetric" tests in the unit-system conversions.
			/// </summary>
			public virtual bool IsMetric { get { return true; } }
			public virtual string GetUnitString() { return null; }
			/// <summary>
			/// Replaces the ASCII spellings of a few resistance, capacitance and inductance units
			/// with display forms built from two-byte UTF-16LE sequences. Other strings pass
			/// through unchanged, and a plain FTUnit gives null.
			/// </summary>
			public string GetDisplayUnitString() {
				string text = GetUnitString();
				try {
					if (text == "Ohm") {
						text = Encoding.Unicode.GetString(new byte[] { 0x26, 0x21 });
					} else if (text == "kOhm") {
						text = "k" + Encoding.Unicode.GetString(new byte[] { 0x26, 0x21 });
					} else if (text == "MOhm") {
						text = "M" + Encoding.Unicode.GetString(new byte[] { 0x26, 0x21 });
					} else if (text == "uF") {
						text = Encoding.Unicode.GetString(new byte[] { 0xBC, 0x03 }) + "F";
					} else if (text == "uH") {
						text = Encoding.Unicode.GetString(new byte[] { 0xBC, 0x03 }) + "H";
					}
				} catch { }
				return text;
			}
			/// <summary>
			/// The base ignores the string; subclasses parse it into their enum selection.
			/// </summary>
			public virtual void SetUnit(string unit_str) { }
			public virtual double GetUnitValue(double val, string unit_str) { return val; }
			/// <summary>
			/// A shallow copy is enough because every subclass holds only an enum selection, so the
			/// copy changes independently.
			/// </summary>
			public FTUnit Clone() { return (FTUnit)MemberwiseClone(); }

			/// <summary>
			/// Sets the pattern for the unit subclasses: the constructor and SetUnit parse a string
			/// into SelectedUnit through FTConvert, and GetUnitValue converts from that selection
			/// to a named unit. The field default only lasts until the constructor overwrites it.
			/// Only feet and inches count as non-metric here.
			/// </summary>
			public class LengthUnit : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitLength.Unit_ft && SelectedUnit != FTUnitLength.Unit_in; } }
				public FTUnitLength SelectedUnit = FTUnitLength.Unit_m;
				public LengthUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitLength(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitLength(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitLengthList(); }
				public override string GetUnitString() { return FTConvert.GetUnitLengthStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Time units have no IsMetric override, so unit-system switches leave a time selection
			/// unchanged.
			/// </summary>
			public class UnitKind02 : FTUnit
			{
				public FTUnitTime SelectedUnit = FTUnitTime.Unit_s;
				public UnitKind02(string unit_str) { SelectedUnit = FTConvert.GetFTUnitTime(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitTime(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitTimeList(); }
				public override string GetUnitString() { return FTConvert.GetUnitTimeStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Angle units have no IsMetric override either, so no unit system changes them.
			/// </summary>
			public class UnitKind03 : FTUnit
			{
				public FTUnitAngle SelectedUnit = FTUnitAngle.Unit_deg;
				public UnitKind03(string unit_str) { SelectedUnit = FTConvert.GetFTUnitAngle(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitAngle(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitAngleList(); }
				public override string GetUnitString() { return FTConvert.GetUnitAngleStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Only square inches count as non-metric among area units.
			/// </summary>
			public class UnitKind04 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitArea.Unit_in2; } }
				public FTUnitArea SelectedUnit = FTUnitArea.Unit_cm2;
				public UnitKind04(string unit_str) { SelectedUnit = FTConvert.GetFTUnitArea(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitArea(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitAreaList(); }
				public override string GetUnitString() { return FTConvert.GetUnitAreaStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// UK and US gallons, cubic inches and cubic feet count as non-metric. The extra
			/// constructor takes an enum value directly, with no string parsing.
			/// </summary>
			public class UnitKind05 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitVolume.Unit_UK_gal && SelectedUnit != FTUnitVolume.Unit_US_gal && SelectedUnit != FTUnitVolume.Unit_in3 && SelectedUnit != FTUnitVolume.Unit_ft3; } }
				public FTUnitVolume SelectedUnit = FTUnitVolume.Unit_l;
				public UnitKind05(string unit_str) { SelectedUnit = FTConvert.GetFTUnitVolume(unit_str); }
				public UnitKind05(FTUnitVolume unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitVolume(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitVolumeList(); }
				public override string GetUnitString() { return FTConvert.GetUnitVolumeStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Feet and inches per second and miles per hour count as non-metric.
			/// </summary>
			public class UnitKind06 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitSpeed.Unit_ft_s && SelectedUnit != FTUnitSpeed.Unit_in_s && SelectedUnit != FTUnitSpeed.Unit_mph; } }
				public FTUnitSpeed SelectedUnit = FTUnitSpeed.Unit_m_s;
				public UnitKind06(string unit_str) { SelectedUnit = FTConvert.GetFTUnitSpeed(unit_str); }
				public UnitKind06(FTUnitSpeed unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitSpeed(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitSpeedList(); }
				public override string GetUnitString() { return FTConvert.GetUnitSpeedStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Accelerations in inches or feet per second squared count as non-metric. The choice
			/// list comes from GetUnitDynamicm_ss.
			/// </summary>
			public class UnitKind07 : FTUnit
			{
				public FTUnitDynamic SelectedUnit = FTUnitDynamic.Unit_m_ss;
				public UnitKind07(string unit_str) { SelectedUnit = FTConvert.GetFTUnitDynamic(unit_str); }
				public UnitKind07(FTUnitDynamic unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitDynamic(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitDynamicm_ss(); }
				public override string GetUnitString() { return FTConvert.GetUnitDynamicStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
				public override bool IsMetric { get { return SelectedUnit != FTUnitDynamic.Unit_in_ss && SelectedUnit != FTUnitDynamic.Unit_ft_ss; } }
			}
			/// <summary>
			/// Pound-force is the only non-metric force unit.
			/// </summary>
			public class UnitKind08 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitForce.Unit_lbf; } }
				public FTUnitForce SelectedUnit = FTUnitForce.Unit_N;
				public UnitKind08(string unit_str) { SelectedUnit = FTConvert.GetFTUnitForce(unit_str); }
				public UnitKind08(FTUnitForce unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitForce(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitForceList(); }
				public override string GetUnitString() { return FTConvert.GetUnitForceStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Pounds is the only non-metric mass unit.
			/// </summary>
			public class UnitKind09 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitMass.Unit_lbs; } }
				public FTUnitMass SelectedUnit = FTUnitMass.Unit_kg;
				public UnitKind09(string unit_str) { SelectedUnit = FTConvert.GetFTUnitMass(unit_str); }
				public UnitKind09(FTUnitMass unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitMass(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitMassList(); }
				public override string GetUnitString() { return FTConvert.GetUnitMassStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// psi and inHg count as non-metric. The metric conversion switches pressure to bar or
			/// MPa whatever the current choice.
			/// </summary>
			public class PressureUnit : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitPressure.Unit_psi && SelectedUnit != FTUnitPressure.Unit_inHg; } }
				public FTUnitPressure SelectedUnit = FTUnitPressure.Unit_MPa;
				public PressureUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitPressure(unit_str); }
				public PressureUnit(FTUnitPressure unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitPressure(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitPressureList(); }
				public override string GetUnitString() { return FTConvert.GetUnitPressureStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// The list differs for pneumatic use: GetUnitStrings(bool) passes the flag through,
			/// and the parameterless form asks for the non-pneumatic list.
			/// </summary>
			public class FlowUnit : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitFlow.Unit_uk_gal_min && SelectedUnit != FTUnitFlow.Unit_us_gal_min && SelectedUnit != FTUnitFlow.Unit_cfm && SelectedUnit != FTUnitFlow.Unit_scfm; } }
				public FTUnitFlow SelectedUnit = FTUnitFlow.Unit_l_min;
				public FlowUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitFlow(unit_str); }
				public FlowUnit(FTUnitFlow unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitFlow(unit_str); }
				public override string[] GetUnitStrings(bool pneu_units) { return FTConvert.GetUnitFlowList(pneu_units); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitFlowList(false); }
				public override string GetUnitString() { return FTConvert.GetUnitFlowStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// rpm counts as non-metric and the other rotation unit as metric, which drives the
			/// switching between them.
			/// </summary>
			public class UnitKind12 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitRot.Unit_rpm; } }
				public FTUnitRot SelectedUnit = FTUnitRot.Unit_Rot;
				public UnitKind12(string unit_str) { SelectedUnit = FTConvert.GetFTUnitRot(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitRot(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitRotList(); }
				public override string GetUnitString() { return FTConvert.GetUnitRotStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Electrical units from here on have no IsMetric override, so unit-system switches
			/// leave them as chosen.
			/// </summary>
			public class UnitKind13 : FTUnit
			{
				public FTUnitCurrent SelectedUnit = FTUnitCurrent.Unit_A;
				public UnitKind13(string unit_str) { SelectedUnit = FTConvert.GetFTUnitCurrent(unit_str); }
				public UnitKind13(FTUnitCurrent unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitCurrent(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitCurrentList(); }
				public override string GetUnitString() { return FTConvert.GetUnitCurrentStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind14 : FTUnit
			{
				public FTUnitVoltage SelectedUnit = FTUnitVoltage.Unit_V;
				public UnitKind14(string unit_str) { SelectedUnit = FTConvert.GetFTUnitVoltage(unit_str); }
				public UnitKind14(FTUnitVoltage unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitVoltage(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitVoltageList(); }
				public override string GetUnitString() { return FTConvert.GetUnitVoltageStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// GetDisplayUnitString maps this family's "Ohm", "kOhm" and "MOhm" strings to display
			/// forms.
			/// </summary>
			public class UnitKind15 : FTUnit
			{
				public FTUnitResistance SelectedUnit = FTUnitResistance.Unit_Ohm;
				public UnitKind15(string unit_str) { SelectedUnit = FTConvert.GetFTUnitResistance(unit_str); }
				public UnitKind15(FTUnitResistance unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitResistance(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitResistanceList(); }
				public override string GetUnitString() { return FTConvert.GetUnitResistanceStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// GetDisplayUnitString maps the "uF" string of this family to a display form.
			/// </summary>
			public class UnitKind16 : FTUnit
			{
				public FTUnitCapacitance SelectedUnit = FTUnitCapacitance.Unit_uF;
				public UnitKind16(string unit_str) { SelectedUnit = FTConvert.GetFTUnitCapacitance(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitCapacitance(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitCapacitanceList(); }
				public override string GetUnitString() { return FTConvert.GetUnitCapacitanceStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// GetDisplayUnitString maps the "uH" string of this family to a display form.
			/// </summary>
			public class UnitKind17 : FTUnit
			{
				public FTUnitInductance SelectedUnit = FTUnitInductance.Unit_H;
				public UnitKind17(string unit_str) { SelectedUnit = FTConvert.GetFTUnitInductance(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitInductance(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitInductanceList(); }
				public override string GetUnitString() { return FTConvert.GetUnitInductanceStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind18 : FTUnit
			{
				public FTUnitFrequency SelectedUnit = FTUnitFrequency.Unit_Hz;
				public UnitKind18(string unit_str) { SelectedUnit = FTConvert.GetFTUnitFrequency(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitFrequency(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitFrequencyList(); }
				public override string GetUnitString() { return FTConvert.GetUnitFrequencyStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Foot-pound and inch-pound count as non-metric torque units.
			/// </summary>
			public class UnitKind19 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitTorque.Unit_ft_lb && SelectedUnit != FTUnitTorque.Unit_in_lb; } }
				public FTUnitTorque SelectedUnit = FTUnitTorque.Unit_N_m;
				public UnitKind19(string unit_str) { SelectedUnit = FTConvert.GetFTUnitTorque(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitTorque(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitTorqueList(); }
				public override string GetUnitString() { return FTConvert.GetUnitTorqueStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind20 : FTUnit
			{
				public FTUnitPower SelectedUnit = FTUnitPower.Unit_w;
				public UnitKind20(string unit_str) { SelectedUnit = FTConvert.GetFTUnitPower(unit_str); }
				public UnitKind20(FTUnitPower unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitPower(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitPowerList(); }
				public override string GetUnitString() { return FTConvert.GetUnitPowerStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind21 : FTUnit
			{
				public FTUnitApparentPower SelectedUnit = FTUnitApparentPower.Unit_va;
				public UnitKind21(string unit_str) { SelectedUnit = FTConvert.GetFTUnitApparentPower(unit_str); }
				public UnitKind21(FTUnitApparentPower unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitApparentPower(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitApparentPowerList(); }
				public override string GetUnitString() { return FTConvert.GetUnitApparentPowerStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind22 : FTUnit
			{
				public FTUnitReactivePower SelectedUnit = FTUnitReactivePower.Unit_kvar;
				public UnitKind22(string unit_str) { SelectedUnit = FTConvert.GetFTUnitReactivePower(unit_str); }
				public UnitKind22(FTUnitReactivePower unit) { SelectedUnit = unit; }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitReactivePower(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitReactivePowerList(); }
				public override string GetUnitString() { return FTConvert.GetUnitReactivePowerStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Temperature has no IsMetric override, so unit-system switches keep whichever
			/// temperature unit is selected.
			/// </summary>
			public class UnitKind23 : FTUnit
			{
				public FTUnitTemperature SelectedUnit = FTUnitTemperature.Unit_F;
				public UnitKind23(string unit_str) { SelectedUnit = FTConvert.GetFTUnitTemperature(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitTemperature(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitTemperatureList(); }
				public override string GetUnitString() { return FTConvert.GetUnitTemperatureStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind24 : FTUnit
			{
				public FTUnitDensity SelectedUnit = FTUnitDensity.Unit_kg_m3;
				public UnitKind24(string unit_str) { SelectedUnit = FTConvert.GetFTUnitDensity(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitDensity(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitDensityList(); }
				public override string GetUnitString() { return FTConvert.GetUnitDensityStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind25 : FTUnit
			{
				public FTUnitKinematicViscosity SelectedUnit = FTUnitKinematicViscosity.Unit_cSt;
				public UnitKind25(string unit_str) { SelectedUnit = FTConvert.GetFTUnitKinematicViscosity(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitKinematicViscosity(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitKinematicViscosityList(); }
				public override string GetUnitString() { return FTConvert.GetUnitKinematicViscosityStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind26 : FTUnit
			{
				public FTUnitSpecificHeat SelectedUnit = FTUnitSpecificHeat.Unit_kJ_kg_K;
				public UnitKind26(string unit_str) { SelectedUnit = FTConvert.GetFTUnitSpecificHeat(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitSpecificHeat(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitSpecificHeatList(); }
				public override string GetUnitString() { return FTConvert.GetUnitSpecificHeatStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// The bar-based and psi-based compressibility choices count as non-metric here. Both
			/// unit-system conversions set this family explicitly rather than relying on this test.
			/// </summary>
			public class UnitKind27 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitCompressibility.Unit_bar_min2_l2 && SelectedUnit != FTUnitCompressibility.Unit_psi_min2_ukgal2; } }
				public FTUnitCompressibility SelectedUnit = FTUnitCompressibility.Unit_MPa_min2_l2;
				public UnitKind27(string unit_str) { SelectedUnit = FTConvert.GetFTUnitCompressibility(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitCompressibility(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitCompressibilityList(); }
				public override string GetUnitString() { return FTConvert.GetUnitCompressibilityStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Pound-force-seconds per inch or per foot count as non-metric.
			/// </summary>
			public class UnitKind28 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitDragCoefficient.Unit_lbf_s_in && SelectedUnit != FTUnitDragCoefficient.Unit_lbf_s_ft; } }
				public FTUnitDragCoefficient SelectedUnit = FTUnitDragCoefficient.Unit_N_s_m;
				public UnitKind28(string unit_str) { SelectedUnit = FTConvert.GetFTUnitDragCoefficient(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitDragCoefficient(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitDragCoefficientList(); }
				public override string GetUnitString() { return FTConvert.GetUnitDragCoefficientStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// The UK and US gallon-per-minute-per-psi units count as non-metric.
			/// </summary>
			public class UnitKind29 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitValveLeakageCoefficient.Unit_uk_gal_min_psi && SelectedUnit != FTUnitValveLeakageCoefficient.Unit_us_gal_min_psi; } }
				public FTUnitValveLeakageCoefficient SelectedUnit = FTUnitValveLeakageCoefficient.Unit_l_min_bar;
				public UnitKind29(string unit_str) { SelectedUnit = FTConvert.GetFTUnitValveLeakageCoefficient(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitValveLeakageCoefficient(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitValveLeakageCoefficientList(); }
				public override string GetUnitString() { return FTConvert.GetUnitValveLeakageCoefficientStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Foot-pound and inch-pound per radian-second count as non-metric.
			/// </summary>
			public class UnitKind30 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitDynamicViscosity.Unit_ft_lb_s_rad && SelectedUnit != FTUnitDynamicViscosity.Unit_in_lb_s_rad; } }
				public FTUnitDynamicViscosity SelectedUnit = FTUnitDynamicViscosity.Unit_N_m_s_rad;
				public UnitKind30(string unit_str) { SelectedUnit = FTConvert.GetFTUnitDynamicViscosity(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitDynamicViscosity(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitDynamicViscosityList(); }
				public override string GetUnitString() { return FTConvert.GetUnitDynamicViscosityStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// Pound-square-foot is the only non-metric inertia unit.
			/// </summary>
			public class UnitKind31 : FTUnit
			{
				public override bool IsMetric { get { return SelectedUnit != FTUnitInertia.Unit_lb_ft2; } }
				public FTUnitInertia SelectedUnit = FTUnitInertia.Unit_kg_m2;
				public UnitKind31(string unit_str) { SelectedUnit = FTConvert.GetFTUnitInertia(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitInertia(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitInertiaList(); }
				public override string GetUnitString() { return FTConvert.GetUnitInertiaStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			/// <summary>
			/// The remaining families have no IsMetric override and are left alone by unit-system
			/// switches.
			/// </summary>
			public class UnitKind32 : FTUnit
			{
				public FTUnitGravityAcceleration SelectedUnit = FTUnitGravityAcceleration.Unit_ms2;
				public UnitKind32(string unit_str) { SelectedUnit = FTConvert.GetFTUnitGravityAcceleration(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitGravityAcceleration(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitGravityAccelerationList(); }
				public override string GetUnitString() { return FTConvert.GetUnitGravityAccelerationStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind33 : FTUnit
			{
				public FTUnitEfficiency SelectedUnit = FTUnitEfficiency.Unit_precent;
				public UnitKind33(string unit_str) { SelectedUnit = FTConvert.GetFTUnitEfficiency(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitEfficiency(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitEfficiencyList(); }
				public override string GetUnitString() { return FTConvert.GetUnitEfficiencyStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind34 : FTUnit
			{
				public FTUnitResistivity SelectedUnit = FTUnitResistivity.Unit_Ohm_mm2_m;
				public UnitKind34(string unit_str) { SelectedUnit = FTConvert.GetFTUnitResistivity(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitResistivity(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitResistivityList(); }
				public override string GetUnitString() { return FTConvert.GetUnitResistivityStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
			public class UnitKind35 : FTUnit
			{
				public FTUnitVoltageContactRate SelectedUnit = FTUnitVoltageContactRate.Unit_V_us;
				public UnitKind35(string unit_str) { SelectedUnit = FTConvert.GetFTUnitVoltageContactRate(unit_str); }
				public override void SetUnit(string unit_str) { SelectedUnit = FTConvert.GetFTUnitVoltageContactRate(unit_str); }
				public override string[] GetUnitStrings() { return FTConvert.GetUnitVoltageContactRateList(); }
				public override string GetUnitString() { return FTConvert.GetUnitVoltageContactRateStr(SelectedUnit); }
				public override double GetUnitValue(double val, string unit_str) { return FTConvert.Value2Value(val, SelectedUnit, unit_str); }
			}
		}

		public abstract partial class FTParameter
		{
			/// <summary>
			/// Set from tag strings by SetKind. IsSimpleVariable and IsMeasurable depend on it.
			/// </summary>
			public ParameterKind Kind;
			/// <summary>
			/// Key under which the parameter is stored in a class and merged by CollectParams.
			/// EffectiveName and ToString fall back to it.
			/// </summary>
			public string name;
			public string ShortName;
			public string OldName;
			public string display_name;
			public string constraints;
			public string DialogGroup;
			public string popup;
			public string switch_sound;
			// Controller and OPC link of the parameter, as the circuit file carries it (XMLInOut.ComponentReader reads,
			// XMLInOut.LayerItemWriter writes): "label" (controller input), "alias", "controller-min"/"-max" (NaN =
			// unset), "stepwise-control" (1 when set) and the OPC block (null when the file has none).
			public string _f161d_ = null;
			public string _f1619_ = null;
			public double controller_min = double.NaN;
			public double controller_max = double.NaN;
			public int stepwise_control = 0;
			public OpcData opc_data = null;
			public class OpcData
			{
				public string server_name;	// "opc-server-name"
				public string server_url;	// "opc-server-url"
				public string variable_name;	// "opc-var"
				public double factor = 1.0;
				public double offset = 0.0;
				public bool active = true;
			}

			/// <summary>
			/// Hidden is bit 1 of flags. Because flags starts at 2, a new parameter is editable and
			/// every other flag is clear. Example: setting Hidden on a fresh parameter turns flags
			/// 2 into 3.
			/// </summary>
			public bool Hidden { get { return (flags & 1) == 1; } set { if (value) { flags |= 1; } else { flags &= ~1; } } }
			/// <summary>
			/// Chooses the name to show: a custom name from Extras first, then ShortName, then
			/// name.
			/// </summary>
			public string EffectiveName {
				get {
					if (!string.IsNullOrEmpty(CustomName)) {
						return CustomName;
					}
					if (!string.IsNullOrEmpty(ShortName)) {
						return ShortName;
					}
					return name;
				}
			}
			/// <summary>
			/// Editable is bit 2, the only bit set in the initial flags value.
			/// </summary>
			public bool Editable { get { return (flags & 2) == 2; } set { if (value) { flags |= 2; } else { flags &= ~2; } } }
			/// <summary>
			/// Bits 4, 8, 16 and 32 hold the start-value, display-value, logged and watched flags.
			/// The AddParameter and constructor overloads that take a start value raise bit 4.
			/// </summary>
			public bool HasStartValue { get { return (flags & 4) == 4; } set { if (value) { flags |= 4; } else { flags &= ~4; } } }
			public bool HasDisplayValue { get { return (flags & 8) == 8; } set { if (value) { flags |= 8; } else { flags &= ~8; } } }
			public bool Logged { get { return (flags & 16) == 16; } set { if (value) { flags |= 16; } else { flags &= ~16; } } }
			public bool Watched { get { return (flags & 32) == 32; } set { if (value) { flags |= 32; } else { flags &= ~32; } } }
			/// <summary>
			/// visible is bit 64 and starts cleared, so a new parameter reads as not visible until
			/// set.
			/// </summary>
			public bool visible { get { return (flags & 64) == 64; } set { if (value) { flags |= 64; } else { flags &= ~64; } } }

			/// <summary>
			/// A parameter is simple unless it has a popup or is of kind Parameter or State.
			/// </summary>
			public bool IsSimpleVariable {
				get {
					bool special = !string.IsNullOrEmpty(popup) || Kind == ParameterKind.Parameter || Kind == ParameterKind.State;
					return !special;
				}
			}
			/// <summary>
			/// Only Output, State, Parameter and Const kinds of real, integer or boolean type
			/// qualify, and only when display_name is not null. Variable and Static kinds and
			/// string parameters never qualify.
			/// </summary>
			public bool IsMeasurable {
				get {
					if (Kind == ParameterKind.Output || Kind == ParameterKind.State || Kind == ParameterKind.Parameter || Kind == ParameterKind.Const) {
						if (this is FTParameterReal || this is FTParameterInt || this is FTParameterBool) {
							return display_name != null;
						}
					}
					return false;
				}
			}
			public int GetDefaultResolution() {
				return 10;
			}

			/// <summary>
			/// Extras is created on the first write. Reading without it gives null; writing
			/// allocates Extras even for a null value.
			/// </summary>
			public string Comment {
				get { return Extras == null ? null : Extras.Comment; }
				set { if (Extras == null) { Extras = new ParameterExtras(); } Extras.Comment = value; }
			}
			public string Tooltip {
				get { return Extras == null ? null : Extras.Tooltip; }
				set { if (Extras == null) { Extras = new ParameterExtras(); } Extras.Tooltip = value; }
			}
			/// <summary>
			/// Setting null while Extras is absent returns early, so clearing a name never
			/// allocates Extras.
			/// </summary>
			public string CustomName {
				get { return Extras == null ? null : Extras.CustomName; }
				set {
					if (Extras == null) {
						if (value == null) return;
						Extras = new ParameterExtras();
					}
					Extras.CustomName = value;
				}
			}
			/// <summary>
			/// Reads 0 without Extras, and writing 0 without Extras allocates nothing.
			/// </summary>
			public int DisplayDecimals {
				get { return Extras == null ? 0 : Extras.DisplayDecimals; }
				set {
					if (Extras == null) {
						if (value == 0) return;
						Extras = new ParameterExtras();
					}
					Extras.DisplayDecimals = value;
				}
			}
			/// <summary>
			/// NaN means unset: reads give NaN without Extras, and writing NaN without Extras
			/// allocates nothing.
			/// </summary>
			public double ScaleMin {
				get { return Extras == null ? double.NaN : Extras.ScaleMin; }
				set {
					if (Extras == null) {
						if (double.IsNaN(value)) return;
						Extras = new ParameterExtras();
					}
					Extras.ScaleMin = value;
				}
			}
			/// <summary>
			/// Same NaN-as-unset rule as ScaleMin.
			/// </summary>
			public double ScaleMax {
				get { return Extras == null ? double.NaN : Extras.ScaleMax; }
				set {
					if (Extras == null) {
						if (double.IsNaN(value)) return;
						Extras = new ParameterExtras();
					}
					Extras.ScaleMax = value;
				}
			}

			/// <summary>
			/// Setting a new history releases this parameter's hold on the old one, which is
			/// disposed only once no parameter holds it. The parameter is also registered in
			/// GlobalAllParameters under a lock, since recording can run on another thread.
			/// </summary>
			public ValueHistory History {
				get { return history; }
				set {
					// Releases this parameter's share of the old history before taking the new
					// one. Example: a history shared by a parameter and its clone has RefCount 2;
					// reassigning one of them drops it to 1 without disposing it.
					if (history != null) {
						history.RefCount--;
						if (history.RefCount < 1) {
							history.Dispose();
						}
					}
					history = value;
					if (history != null) {
						history.RefCount++;
						// The History setter can run while recording on another thread uses the
						// registry, so both take this lock.
						lock (FTClass.GlobalAllParameters) {
							if (!FTClass.GlobalAllParameters.ContainsKey(this)) {
								FTClass.GlobalAllParameters.Add(this, true);
							}
						}
					}
				}
			}

			/// <summary>
			/// Prefers display_name; otherwise falls back to the internal name.
			/// </summary>
			public override string ToString() {
				if (!string.IsNullOrEmpty(display_name)) {
					return display_name;
				}
				return name.ToString();
			}

			/// <summary>
			/// MemberwiseClone shares every reference field, so only the unit is deep-copied,
			/// letting the copy switch display units alone. MoUnit, Extras, Opc and
			/// mo_value_mapping remain shared. The copy also holds the same history, so its
			/// RefCount is raised to count it.
			/// </summary>
			public FTParameter Clone() {
				FTParameter copy = (FTParameter)MemberwiseClone();
				copy.unit = unit.Clone();
				if (copy.History != null) {
					copy.History.RefCount++;
				}
				return copy;
			}

			/// <summary>
			/// Releases this parameter's share of its history when the object is collected and
			/// disposes the history once no holder remains. Exceptions are swallowed because a
			/// finalizer must not throw.
			/// </summary>
			~FTParameter() {
				try {
					if (History != null) {
						ValueHistory current = History;
						int count = current.RefCount - 1;
						current.RefCount = count;
						if (count < 1) {
							ValueHistory old = History;
							History = null;
							old.Dispose();
						}
					}
				} catch { }
			}

			/// <summary>
			/// Only the two metric and two imperial systems are handled; any other value of _f33c5_
			/// leaves the units unchanged.
			/// </summary>
			public void ApplyUnitSystem(_f33c5_ unitSystem, bool pneumatic) {
				if (unitSystem == _f33c5_.UnitSystemMetricBar || unitSystem == _f33c5_.UnitSystemMetricMPa) {
					ApplyMetricUnits(unitSystem);
				} else if (unitSystem == _f33c5_.UnitSystemImperialUS || unitSystem == _f33c5_.UnitSystemImperialUK) {
					ApplyImperialUnits(unitSystem, pneumatic);
				}
			}

			/// <summary>
			/// Pressure and compressibility get a unit chosen per metric system even when they are
			/// already metric. The other families listed are switched only when their current
			/// choice is non-metric. Example: a length in "in" becomes cm, while one in mm stays
			/// mm.
			/// </summary>
			private void ApplyMetricUnits(_f33c5_ unitSystem) {
				if (unit is FTUnit.PressureUnit) {
					if (unitSystem == _f33c5_.UnitSystemMetricBar) {
						ChangeUnit(FTConvert.GetUnitPressureStr(FTUnitPressure.Unit_bar));
					} else {
						ChangeUnit(FTConvert.GetUnitPressureStr(FTUnitPressure.Unit_MPa));
					}
				}
				if (unit is FTUnit.UnitKind27) {
					if (unitSystem == _f33c5_.UnitSystemMetricBar) {
						ChangeUnit(FTConvert.GetUnitCompressibilityStr(FTUnitCompressibility.Unit_psi_min2_usgal2));
					} else {
						ChangeUnit(FTConvert.GetUnitCompressibilityStr(FTUnitCompressibility.Unit_MPa_min2_l2));
					}
				}
				// Families whose IsMetric is not overridden always count as metric and are skipped
				// by this block.
				if (!unit.IsMetric) {
					if (unit is FTUnit.LengthUnit) ChangeUnit(FTConvert.GetUnitLengthStr(FTUnitLength.Unit_cm));
					if (unit is FTUnit.UnitKind09) ChangeUnit(FTConvert.GetUnitMassStr(FTUnitMass.Unit_kg));
					if (unit is FTUnit.UnitKind04) ChangeUnit(FTConvert.GetUnitAreaStr(FTUnitArea.Unit_cm2));
					if (unit is FTUnit.FlowUnit) ChangeUnit(FTConvert.GetUnitFlowStr(FTUnitFlow.Unit_l_min));
					if (unit is FTUnit.UnitKind08) ChangeUnit(FTConvert.GetUnitForceStr(FTUnitForce.Unit_N));
					if (unit is FTUnit.UnitKind06) ChangeUnit(FTConvert.GetUnitSpeedStr(FTUnitSpeed.Unit_m_s));
					if (unit is FTUnit.UnitKind05) ChangeUnit(FTConvert.GetUnitVolumeStr(FTUnitVolume.Unit_l));
					if (unit is FTUnit.UnitKind19) ChangeUnit(FTConvert.GetUnitTorqueStr(FTUnitTorque.Unit_N_m));
					if (unit is FTUnit.UnitKind28) ChangeUnit(FTConvert.GetUnitDragCoefficientStr(FTUnitDragCoefficient.Unit_N_s_m));
					if (unit is FTUnit.UnitKind29) ChangeUnit(FTConvert.GetUnitValveLeakageCoefficientStr(FTUnitValveLeakageCoefficient.Unit_l_min_bar));
					if (unit is FTUnit.UnitKind30) ChangeUnit(FTConvert.GetUnitDynamicViscosityStr(FTUnitDynamicViscosity.Unit_N_m_s_rad));
					if (unit is FTUnit.UnitKind31) ChangeUnit(FTConvert.GetUnitInertiaStr(FTUnitInertia.Unit_kg_m2));
					if (unit is FTUnit.UnitKind12) ChangeUnit(FTConvert.GetUnitRotStr(FTUnitRot.Unit_Rot));
				}
			}

			/// <summary>
			/// Compressibility, flow, volume and valve leakage are switched whatever their current
			/// choice. Flow becomes scfm for pneumatic use and cfm otherwise, and volume becomes
			/// cubic inches. The remaining families listed change only while metric. Example:
			/// pressure in bar becomes psi, and one already in psi is left alone.
			/// </summary>
			private void ApplyImperialUnits(_f33c5_ unitSystem, bool pneumatic) {
				if (unit is FTUnit.UnitKind27) {
					if (unitSystem == _f33c5_.UnitSystemImperialUS) {
						ChangeUnit(FTConvert.GetUnitCompressibilityStr(FTUnitCompressibility.Unit_psi_min2_ukgal2));
					} else {
						ChangeUnit(FTConvert.GetUnitCompressibilityStr(FTUnitCompressibility.Unit_bar_min2_l2));
					}
				}
				if (unit is FTUnit.FlowUnit) {
					if (pneumatic) {
						ChangeUnit(FTConvert.GetUnitFlowStr(FTUnitFlow.Unit_scfm));
					} else {
						ChangeUnit(FTConvert.GetUnitFlowStr(FTUnitFlow.Unit_cfm));
					}
				}
				if (unit is FTUnit.UnitKind05) {
					ChangeUnit(FTConvert.GetUnitVolumeStr(FTUnitVolume.Unit_in3));
				}
				if (unit is FTUnit.UnitKind29) {
					if (unitSystem == _f33c5_.UnitSystemImperialUS) {
						ChangeUnit(FTConvert.GetUnitValveLeakageCoefficientStr(FTUnitValveLeakageCoefficient.Unit_us_gal_min_psi));
					} else {
						ChangeUnit(FTConvert.GetUnitValveLeakageCoefficientStr(FTUnitValveLeakageCoefficient.Unit_uk_gal_min_psi));
					}
				}
				// Families with no IsMetric override, such as time or voltage, report metric but
				// have no branch below, so they stay unchanged.
				if (unit.IsMetric) {
					if (unit is FTUnit.PressureUnit) ChangeUnit(FTConvert.GetUnitPressureStr(FTUnitPressure.Unit_psi));
					if (unit is FTUnit.LengthUnit) ChangeUnit(FTConvert.GetUnitLengthStr(FTUnitLength.Unit_in));
					if (unit is FTUnit.UnitKind09) ChangeUnit(FTConvert.GetUnitMassStr(FTUnitMass.Unit_lbs));
					if (unit is FTUnit.UnitKind04) ChangeUnit(FTConvert.GetUnitAreaStr(FTUnitArea.Unit_in2));
					if (unit is FTUnit.UnitKind08) ChangeUnit(FTConvert.GetUnitForceStr(FTUnitForce.Unit_lbf));
					if (unit is FTUnit.UnitKind06) ChangeUnit(FTConvert.GetUnitSpeedStr(FTUnitSpeed.Unit_ft_s));
					if (unit is FTUnit.UnitKind19) ChangeUnit(FTConvert.GetUnitTorqueStr(FTUnitTorque.Unit_ft_lb));
					if (unit is FTUnit.UnitKind28) ChangeUnit(FTConvert.GetUnitDragCoefficientStr(FTUnitDragCoefficient.Unit_lbf_s_ft));
					if (unit is FTUnit.UnitKind30) ChangeUnit(FTConvert.GetUnitDynamicViscosityStr(FTUnitDynamicViscosity.Unit_in_lb_s_rad));
					if (unit is FTUnit.UnitKind31) ChangeUnit(FTConvert.GetUnitInertiaStr(FTUnitInertia.Unit_lb_ft2));
					if (unit is FTUnit.UnitKind12) ChangeUnit(FTConvert.GetUnitRotStr(FTUnitRot.Unit_rpm));
				}
			}

			/// <summary>
			/// Matching is exact and case-sensitive. Any other tag, including null, makes the
			/// parameter a Variable.
			/// </summary>
			public void SetKind(string tag_str) {
				if (tag_str == "output") {
					Kind = ParameterKind.Output;
				} else if (tag_str == "const") {
					Kind = ParameterKind.Const;
				} else if (tag_str == "static") {
					Kind = ParameterKind.Static;
				} else if (tag_str == "parameter") {
					Kind = ParameterKind.Parameter;
				} else if (tag_str == "state") {
					Kind = ParameterKind.State;
				} else {
					Kind = ParameterKind.Variable;
				}
			}

			/// <summary>
			/// Reverses SetKind. Variable yields "VAR", which SetKind maps back to Variable through
			/// its fallback branch, so a write followed by a read gives the same kind.
			/// </summary>
			public string GetKindString() {
				if (Kind == ParameterKind.Output) return "output";
				if (Kind == ParameterKind.Const) return "const";
				if (Kind == ParameterKind.Static) return "static";
				if (Kind == ParameterKind.Parameter) return "parameter";
				if (Kind == ParameterKind.State) return "state";
				return "VAR";
			}

			/// <summary>
			/// The base class supplies neutral defaults, such as false, 0 or null, that each typed
			/// subclass overrides for the members it supports.
			/// </summary>
			public virtual string DataTypeString { get { return "Void"; } }
			public virtual bool ChangeUnit(string unit_str) { return false; }
			public virtual bool IsVector() { return false; }
			public virtual void RefreshValue(double time) { }
			public virtual bool HasChanged() { return false; }
			public virtual void ResetChanged() { }
			public virtual bool ValueEqual(FTParameter p) { return false; }
			public virtual bool SetValue(FTParameter p) { return false; }
			public virtual bool SetValue(int val, string unit_str) { return false; }
			public virtual bool SetValue(double val, string unit_str) { return false; }
			public virtual bool SetValue(double time, double val) { return false; }
			public virtual bool SetValue(double val) { return false; }
			public virtual bool SetValue(int val) { return false; }
			public virtual bool SetValue(double[] val) { return false; }
			public virtual bool SetValue(double time, int val) { return false; }
			public virtual bool SetValue(double time, bool val) { return false; }

			/// <summary>
			/// Entry point the typed setters use to append a sample, with the reduction rules of
			/// RecordValue applied.
			/// </summary>
			public void Record(double time, double val) {
				RecordValue(time, val, true);
			}

			/// <summary>
			/// Returns true only when a sample is appended; false when there is no history or the
			/// point is filtered out. The first three samples are always kept, because filtering
			/// needs earlier points to compare with. Work happens under a lock on the history
			/// object, which guards concurrent readers of the same history.
			/// </summary>
			public bool RecordValue(double time, double val, bool check_reduce) {
				if (History == null) {
					return false;
				}
				lock (History) {
					int count = History.Count;
					if (count > 2) {
						double lastTime = History.t(count - 1);
						double lastValue = History.v(count - 1);
						// Drops isolated spikes: a value above 100000 in magnitude whose slope
						// from the last sample also exceeds 100000. Example: last sample (1.0, 0)
						// and new (1.1, 200000) give a slope of 2000000, so the point is dropped.
						if (Math.Abs(val) > 100000.0 && Math.Abs((lastValue - val) / (lastTime - time)) > 100000.0) {
							return false;
						}
						// Drops exact repeats, where both time and value are within 1e-08 of the
						// last sample.
						if (Math.Abs(time - lastTime) < 1e-08 && Math.Abs(val - lastValue) < 1e-08) {
							return false;
						}
						// Shortens flat runs. When the value equals the last two samples and falls
						// into the same interval slot as the last one, the last sample's time is
						// moved forward instead of adding a point. Example with 10 slots per
						// second: (0.51, 5), (0.53, 5), new (0.57, 5) all share slot 5, so the
						// last time becomes 0.57.
						if (Math.Abs(val - lastValue) < 1e-08 && (int)(time * History.IntervalsPerSecond) == (int)(History.t(count - 1) * History.IntervalsPerSecond)) {
							double previousValue = History.v(count - 2);
							if (Math.Abs(val - previousValue) < 1e-08) {
								History.SetTime(count - 1, time);
								return false;
							}
						}
					}
					History.Add(time, val);
				}
				return true;
			}

			public virtual bool SetValue(string val) { return false; }
			public virtual void SetValue(string text, string unit_str) { }
			public virtual bool SetValue(bool val) { return false; }
			public virtual bool SetMinValue(double val) { return false; }
			public virtual bool SetMinValue(double val, string unit_str) { return false; }
			public virtual bool SetSliderMinValue(double val, string unit_str) { return false; }
			public virtual bool SetMaxValue(double val) { return false; }
			public virtual bool SetMaxValue(double val, string unit_str) { return false; }
			public virtual bool SetSliderMaxValue(double val, string unit_str) { return false; }
			public virtual bool SetStartValue(double val) { return false; }
			public virtual bool SetStartValue(double val, string unit_str) { return false; }
			public virtual double GetMoUnitValue() { return 0.0; }
			public virtual string GetValueString() { return null; }
			public virtual string GetValueString(int decimals) { return GetValueString(); }
			public virtual string GetMeasuringInstrumentValueString(int decimals) { return GetValueString(decimals); }
			public virtual string GetQVValueString(int decimals) { return GetValueString(decimals); }
			public virtual string GetMoUnitValueString(int decimals) { return null; }
			public virtual string GetMinMaxString(string unit_str) { return null; }
			public virtual string GetMinMaxString(string unit_str, int decimals) { return GetMinMaxString(unit_str); }
			public virtual string GetSliderMinString(string unit_str, int decimals) { return null; }
			public virtual string GetSliderMaxString(string unit_str, int decimals) { return null; }
			public virtual double GetValue(string unit_str) { return 0.0; }
			public virtual double GetPreviousValue(string unit_str) { return 0.0; }
			public virtual double GetMoUnitMinValue() { return 0.0; }
			public virtual double GetMoUnitMaxValue() { return 0.0; }
			public virtual double GetMinValue(string unit_str) { return 0.0; }
			public virtual bool IsValueInRange(double tolerance) {
				return GetMoUnitValue() >= GetMoUnitMinValue() - tolerance && GetMoUnitValue() <= GetMoUnitMaxValue() + tolerance;
			}
			public virtual double GetMaxValue(string unit_str) { return 0.0; }
			public virtual double GetSliderMinValue(string unit_str) { return GetMinValue(unit_str); }
			public virtual double GetSliderMaxValue(string unit_str) { return GetMaxValue(unit_str); }
			public virtual double GetSliderMoUnitMinValue() { return GetMoUnitMinValue(); }
			public virtual double GetSliderMoUnitMaxValue() { return GetMoUnitMaxValue(); }

			/// <summary>
			/// Starts at 2, so only Editable is set on a new parameter.
			/// </summary>
			private short flags = 2;
			public string ValueFormat = null;
			/// <summary>
			/// Copied into ParameterEntry.SortOrder when parameter entries are built.
			/// </summary>
			public int SortOrder = 0;
			/// <summary>
			/// Stays -1 until SetParameterIndex assigns an index.
			/// </summary>
			public int Index = -1;
			// Plain members FTCircuit.ComponentList/.ListTypes read and no piece of FTParameter holds: the variable
			// level (1 = variable, 2 = state variable; 0 = neither, as nothing in the first commit sets it), the key name
			// of a parameter-list entry and the parameter class of that entry (no member of it is read anywhere).
			public int _f153e_ = 0;
			public string _f3c97_ = null;
			public ParameterClass _f2dc8_ = null;
			public class ParameterClass { }
			/// <summary>
			/// Set through SetParameterFactor; defaults to 1.0.
			/// </summary>
			public double Factor = 1.0;
			public ParameterExtras Extras = null;
			public OpcBinding Opc = null;
			/// <summary>
			/// Maps state names to integers. FTParameterString searches it in reverse to turn an
			/// integer into a name.
			/// </summary>
			public Dictionary<string, int> mo_value_mapping = null;
			/// <summary>
			/// Display and input unit. Setters switch it to the unit_str they are given and convert
			/// from it into MoUnit.
			/// </summary>
			public FTUnit unit = new FTUnit();
			/// <summary>
			/// Unit in which values are stored. Both units start as plain FTUnit, so numbers pass
			/// unconverted until AddParameter assigns real units.
			/// </summary>
			public FTUnit MoUnit = new FTUnit();
			private ValueHistory history = null;

			/// <summary>
			/// OPC link with identity defaults: factor 1, offset 0, active. Clone copies it flat,
			/// which is enough because every field is a value or a string.
			/// </summary>
			public class OpcBinding
			{
				public string ServerName = null;
				public string ServerUrl = null;
				public string Variable = null;
				public double factor = 1.0;
				public double offset = 0.0;
				public bool active = true;
				public OpcBinding() { }
				public OpcBinding(string _opc_server_name, string _opc_server_url, string _opc_var, double _factor, double _offset, bool _active) {
					ServerName = _opc_server_name;
					ServerUrl = _opc_server_url;
					Variable = _opc_var;
					factor = _factor;
					offset = _offset;
					active = _active;
				}
				public OpcBinding Clone() { return (OpcBinding)MemberwiseClone(); }
			}

			/// <summary>
			/// Rarely used display settings kept apart from the parameter and created on the first
			/// write. Unset scale limits are NaN, and the dead zone defaults to 5.
			/// </summary>
			public class ParameterExtras
			{
				public string CustomName;
				public ParameterExtras Clone() { return (ParameterExtras)MemberwiseClone(); }
				public string Tooltip = null;
				public string Comment = null;
				public int ControllerDeadZone = 5;
				public int DisplayDecimals = 0;
				public double ScaleMin = double.NaN;
				public double ScaleMax = double.NaN;
				public ParameterExtras() { }
			}

			/// <summary>
			/// Recent samples live in the managed "values" list. When time moves on, samples from
			/// slots at or before Memory.IntervalCount are moved into the unmanaged IntervalStore,
			/// one interval per 1/IntervalsPerSecond of time. Parameters holding the history count
			/// themselves in RefCount. Dispose clears the list and frees the unmanaged blocks, and
			/// the finalizer calls Dispose.
			/// </summary>
			public class ValueHistory : IEnumerable, IDisposable
			{
				/// <summary>
				/// Scratch list that Add clears and fills with one slot's samples before compacting
				/// them.
				/// </summary>
				public List<PointD> PendingPoints;
				/// <summary>
				/// Last time passed to Add, Set or SetTime.
				/// </summary>
				public double time;
				public bool Frozen;
				public void Dispose() {
					if (values != null) {
						values.Clear();
					}
					if (Memory != null) {
						Memory.Free();
					}
				}
				public int RefCount = 0;
				/// <summary>
				/// Slot width is 1/IntervalsPerSecond seconds. Example: at 10, the time 0.57 falls
				/// into slot (int)(0.57*10) = 5.
				/// </summary>
				public int IntervalsPerSecond = 10;
				public IntervalStore Memory = new IntervalStore();
				public double StartTime = -1.0;
				public List<Sample> values = new List<Sample>();
				/// <summary>
				/// Start inverted, so the first sample sets both the minimum and the maximum.
				/// </summary>
				public double MinValue = double.MaxValue;
				public double MaxValue = double.MinValue;
				public double DisplayMin = double.MaxValue;
				public double DisplayMax = double.MinValue;
				public double Offset = 0.0;
				public double Scale = 1.0;

				public ValueHistory(int intervals_per_second) { IntervalsPerSecond = intervals_per_second; }
				~ValueHistory() { Dispose(); }

				public void SetRange(int min_tenth, int max_tenth) { }
				public void Reset() { }
				/// <summary>
				/// These index only the recent samples still in the list; compacted intervals
				/// cannot be reached through them.
				/// </summary>
				public Sample Value(int index) { return values[index]; }
				public double t(int index) { return values[index].t; }
				public double v(int index) { return values[index].v; }

				/// <summary>
				/// Builds the polynomial through the nodes in two steps: Newton divided differences
				/// computed in place, then conversion to ascending monomial coefficients. Returns
				/// null when two nodes share an x within 1e-10. Example: (0,1), (1,3), (2,7) give
				/// differences [1,2,1], that is 1+2x+x(x−1), which converts to [1,1,1], meaning
				/// 1+x+x².
				/// </summary>
				private double[] ComputePolynomial(PointD[] points) {
					int n = points.Length - 1;
					double[] diff = new double[n + 1];
					for (int i = 0; i <= n; i++) {
						diff[i] = points[i].Y;
					}
					for (int j = 1; j <= n; j++) {
						for (int i = n; i >= j; i--) {
							double dx = points[i].X - points[i - j].X;
							if (Math.Abs(dx) < 1e-10) {
								return null;
							}
							diff[i] = (diff[i] - diff[i - 1]) / dx;
						}
					}
					double[] coeff = new double[n + 1];
					for (int i = 0; i <= n; i++) {
						coeff[i] = diff[i];
					}
					for (int k = 0; k <= n - 1; k++) {
						for (int i = n - 1; i >= k; i--) {
							coeff[i] = coeff[i] - points[i - k].X * coeff[i + 1];
						}
					}
					return coeff;
				}

				/// <summary>
				/// Sums coefficient i times x to the power i. Example: [1,1,1] at x=2 gives 1+2+4 =
				/// 7.
				/// </summary>
				private static double EvaluatePolynomial(double x, double[] coeff) {
					double sum = coeff[0];
					double power = x;
					for (int i = 1; i < coeff.Length; i++) {
						sum += power * coeff[i];
						power *= x;
					}
					return sum;
				}

				/// <summary>
				/// Reads a stored polynomial, whose first two doubles are the start and end header
				/// written by the polynomial SubInterval constructor, so coefficients start at
				/// index 2. x must be scaled as in CheckInterpolation: (t − slot start) ×
				/// IntervalsPerSecond.
				/// </summary>
				public static double EvaluateStoredPolynomial(double x, double[] coeff) {
					double sum = coeff[2];
					double power = x;
					for (int i = 3; i < coeff.Length; i++) {
						sum += power * coeff[i];
						power *= x;
					}
					return sum;
				}

				/// <summary>
				/// Same evaluation read straight from unmanaged memory; len counts the two header
				/// doubles.
				/// </summary>
				public unsafe static double EvaluateStoredPolynomial(double x, IntPtr coeff_ptr, int len) {
					double* coeff = (double*)coeff_ptr.ToPointer();
					double sum = coeff[2];
					double power = x;
					for (int i = 3; i < len; i++) {
						sum += power * coeff[i];
						power *= x;
					}
					return sum;
				}

				/// <summary>
				/// Compresses points l..r. A run with at most deg+1 points is stored raw. Otherwise
				/// a degree-deg polynomial is fitted through the first point, deg−1 evenly spaced
				/// inner points and the last point, and accepted only if it matches every sample. A
				/// failed fit below degree 6 is retried at degree 6 when there are more than 7
				/// points, then split into two halves at degree 4. A failure at degree 6 or any
				/// exception gives null.
				/// </summary>
				private List<Interval.SubInterval> CheckInterpolation(List<PointD> points, int l, int r, int deg) {
					try {
						int count = r - l + 1;
						// Example: at degree 4, five points are stored raw and six are fitted.
						if (count > deg + 1) {
							PointD[] nodes = new PointD[deg + 1];
							// x values are shifted to the current slot start and scaled by
							// IntervalsPerSecond, so a point inside the slot maps to about 0..1.
							// This keeps the higher powers from growing large.
							double origin = (double)Memory.IntervalCount / (double)IntervalsPerSecond;
							nodes[0] = new PointD((points[l].X - origin) * IntervalsPerSecond, points[l].Y);
							for (int k = 1; k < deg; k++) {
								// Inner nodes are spread by index. Example: l = 0, 20 points,
								// degree 4 picks indexes 5, 10 and 15, besides 0 and 19.
								PointD node = points[l + count * k / deg];
								nodes[k] = new PointD((node.X - origin) * IntervalsPerSecond, node.Y);
							}
							nodes[deg] = new PointD((points[r].X - origin) * IntervalsPerSecond, points[r].Y);
							double[] coeff = ComputePolynomial(nodes);
							bool fits = coeff != null;
							if (fits) {
								for (int m = l; m <= r; m++) {
									double y = EvaluatePolynomial((points[m].X - origin) * IntervalsPerSecond, coeff);
									double error = y - points[m].Y;
									double tolerance = 1e-05;
									// Near zero the tolerance shrinks a hundredfold. Example: a
									// sample with |y| below 1e-04 must be matched within 1e-07
									// instead of 1e-05.
									if (Math.Abs(points[m].Y) < tolerance * 10.0) {
										tolerance /= 100.0;
									}
									if (Math.Abs(error) > tolerance) {
										fits = false;
										break;
									}
									// Gaps longer than 0.001/IntervalsPerSecond are checked inside
									// as well. Example: at 10 slots per second, any gap above
									// 0.0001 s.
									bool wideGap = m > l && points[m].X - points[m - 1].X > 0.001 / IntervalsPerSecond;
									if (wideGap) {
										// Samples the gap in twelve steps and requires the curve
										// to stay within 1e-05 of the right-hand sample's value,
										// so the curve cannot swing between sparse points.
										double step = (points[m].X - points[m - 1].X) / 12.0;
										for (double x = points[m - 1].X; x < points[m].X; x += step) {
											y = EvaluatePolynomial((x - origin) * IntervalsPerSecond, coeff);
											if (Math.Abs(y - points[m].Y) > 1e-05) {
												fits = false;
												break;
											}
										}
										if (!fits) {
											break;
										}
									}
								}
							}
							// A good fit becomes a single polynomial SubInterval whose data is
							// allocated from this history's float blocks.
							if (fits) {
								List<Interval.SubInterval> result = new List<Interval.SubInterval>();
								result.Add(new Interval.SubInterval(coeff, points[l].X, points[r].X, Memory.AllocFloats));
								return result;
							}
							if (deg < 6) {
								if (count > 7) {
									List<Interval.SubInterval> higher = CheckInterpolation(points, l, r, 6);
									if (higher != null) {
										return higher;
									}
								}
								// Splits by count. Example: 9 points give a left half of 4 points
								// and a right half of 5, and each half is stored raw or fitted.
								List<Interval.SubInterval> left = CheckInterpolation(points, l, l + count / 2 - 1, 4);
								List<Interval.SubInterval> right = CheckInterpolation(points, l + count / 2, r, 4);
								left.AddRange(right);
								return left;
							}
							return null;
						}
						return new List<Interval.SubInterval>() { new Interval.SubInterval(points, l, r, Memory.AllocFloats) };
					} catch {
						return null;
					}
				}

				/// <summary>
				/// Widens the value range, then compacts older samples when t is at least two slots
				/// past the last compacted one, and finally appends the new sample. Exceptions are
				/// swallowed, so a failed append leaves the history as it was before that step.
				/// </summary>
				public void Add(double t, double val) {
					try {
						if (val < MinValue) {
							MinValue = val;
						}
						if (val > MaxValue) {
							MaxValue = val;
						}
						time = t;
						// Example at 10 slots per second with IntervalCount 0: a new time of 0.25
						// gives (int)2.5 − 1 = 1 > 0, so compaction runs. Samples at 0.02 and 0.05
						// are then moved into slot 0, and the sample at 0.12 stays in the list.
						if ((int)(t * IntervalsPerSecond) - 1 > Memory.IntervalCount) {
							while (values.Count > 0 && (int)(values[values.Count - 1].t * IntervalsPerSecond) > Memory.IntervalCount) {
								// Empty slots before the oldest kept sample are filled with
								// single-point intervals holding that sample's value, so every
								// slot index has an entry.
								while (Memory.IntervalCount <= (int)(values[0].t * IntervalsPerSecond) - 1) {
									List<PointD> single = new List<PointD>(1);
									single.Add(new PointD((double)Memory.IntervalCount / (double)IntervalsPerSecond, values[0].v));
									Memory.AddInterval(single, values[0].v, values[0].v);
								}
								if (values.Count > 0 && (int)(values[values.Count - 1].t * IntervalsPerSecond) > Memory.IntervalCount) {
									PendingPoints.Clear();
									double low = double.MaxValue;
									double high = double.MinValue;
									for (int i = 0; i < values.Count; i++) {
										// The first sample past the current slot ends the run; the
										// samples before it are removed from the list and
										// compacted into one interval.
										if ((int)(values[i].t * IntervalsPerSecond) > Memory.IntervalCount) {
											if (i > 0) {
												values.RemoveRange(0, i);
												// A fitted result is stored as its subintervals;
												// when fitting gives nothing usable, the raw points
												// are stored instead.
												List<Interval.SubInterval> intervals = CheckInterpolation(PendingPoints, 0, PendingPoints.Count - 1, 4);
												if (intervals != null && intervals.Count > 0) {
													Memory.AddInterval(intervals, low, high, false);
												} else {
													Memory.AddInterval(PendingPoints, low, high);
												}
											}
											break;
										}
										double value = values[i].v;
										if (value < low) {
											low = value;
										}
										if (value > high) {
											high = value;
										}
										PendingPoints.Add(new PointD(values[i].t, value));
									}
								}
							}
						}
						try {
							values.Add(new Sample(t, val));
						} catch (Exception ex) {
							// On running out of memory with more than 100000 samples, only the
							// even-indexed samples are kept. Example: 200001 samples shrink to
							// 100000. The new sample is not added in that case.
							if (ex is OutOfMemoryException && values.Count > 100000) {
								Sample[] reduced = new Sample[values.Count / 2];
								for (int i = 0; i < reduced.Length; i++) {
									reduced[i] = values[i * 2];
								}
								values.Clear();
								values.AddRange(reduced);
							}
						}
					} catch { }
				}

				/// <summary>
				/// Replaces a recent sample in place. MinValue and MaxValue only ever widen, and no
				/// compaction is triggered.
				/// </summary>
				public void Set(int index, double t, double val) {
					if (val < MinValue) {
						MinValue = val;
					}
					if (val > MaxValue) {
						MaxValue = val;
					}
					time = t;
					values[index] = new Sample(t, val);
				}

				/// <summary>
				/// Moves a sample's time while keeping its value; RecordValue uses this to extend
				/// flat runs.
				/// </summary>
				public void SetTime(int index, double t) {
					time = t;
					values[index] = new Sample(t, values[index].v);
				}

				/// <summary>
				/// Replaces a recent sample's value and widens MinValue or MaxValue to include it.
				/// </summary>
				public void SetValueAt(int index, double val) {
					if (val < MinValue) {
						MinValue = val;
					} else if (val > MaxValue) {
						MaxValue = val;
					}
					values[index] = new Sample(values[index].t, val);
				}

				/// <summary>
				/// Counts only the recent samples, not compacted intervals.
				/// </summary>
				public int Count { get { return values.Count; } }

				/// <summary>
				/// Enumerates only the recent samples still in the managed list.
				/// </summary>
				IEnumerator IEnumerable.GetEnumerator() {
					if (values != null) {
						foreach (Sample sample in values) {
							yield return sample;
						}
					}
				}

				/// <summary>
				/// Bump allocator over unmanaged blocks of three kinds, Interval structs,
				/// SubInterval structs and doubles, plus a growable Index array holding one
				/// Interval pointer per compacted slot. Items are never freed one by one; Free
				/// releases every block at once and resets the store.
				/// </summary>
				public class IntervalStore
				{
					/// <summary>
					/// Every block holds BlockSize entries, and 8 entries at the end are left as
					/// slack.
					/// </summary>
					public const int BlockSize = 32000;
					public const int GrowStep = 10000;

					/// <summary>
					/// Starts a new block once fewer than 9 slots remain. With BlockSize 32000 each
					/// block serves 31991 intervals, and the last slots stay unused.
					/// </summary>
					public unsafe IntPtr AllocInterval() {
						if (intervalBlock == IntPtr.Zero || !(intervalUsed + 1 < BlockSize - 8)) {
							int size = Marshal.SizeOf(typeof(Interval));
							intervalBlock = Marshal.AllocHGlobal(BlockSize * size);
							intervalBlocks.Add(intervalBlock);
							intervalUsed = 0;
						}
						IntPtr result = new IntPtr((Interval*)intervalBlock.ToPointer() + intervalUsed);
						intervalUsed++;
						return result;
					}

					/// <summary>
					/// A request larger than BlockSize gets a block twice its size. When a request
					/// does not fit the current block, a fresh block is started and the rest of the
					/// old one is abandoned.
					/// </summary>
					public unsafe IntPtr AllocSubIntervals(int count) {
						if (subBlock == IntPtr.Zero || !(subUsed + count < BlockSize - 8)) {
							int blockCount = BlockSize;
							if (count > BlockSize) {
								blockCount = 2 * count;
							}
							int size = Marshal.SizeOf(typeof(Interval.SubInterval));
							subBlock = Marshal.AllocHGlobal(blockCount * size);
							subBlocks.Add(subBlock);
							subUsed = 0;
						}
						IntPtr result = new IntPtr((Interval.SubInterval*)subBlock.ToPointer() + subUsed);
						subUsed += count;
						return result;
					}

					/// <summary>
					/// Formula: float blocks × 32000 plus SubInterval blocks × 4000. Example: two
					/// float blocks and one SubInterval block give 68000.
					/// </summary>
					public int AllocatedSize {
						get { return (floatBlocks == null ? 0 : floatBlocks.Count * BlockSize) + (subBlocks == null ? 0 : subBlocks.Count * BlockSize / 8); }
					}

					/// <summary>
					/// Hands out runs of 8-byte slots with the same block rules as
					/// AllocSubIntervals; the list of float blocks is created on first use.
					/// </summary>
					public unsafe IntPtr AllocFloats(int count) {
						if (floatBlock == IntPtr.Zero || !(floatUsed + count < BlockSize - 8)) {
							int blockCount = BlockSize;
							if (count > BlockSize) {
								blockCount = 2 * count;
							}
							if (floatBlocks == null) {
								floatBlocks = new List<IntPtr>();
							}
							floatBlock = Marshal.AllocHGlobal(blockCount * 8);
							floatBlocks.Add(floatBlock);
							floatUsed = 0;
						}
						// long* is used only for its 8-byte step, which matches the doubles
						// callers store.
						IntPtr result = new IntPtr((long*)floatBlock.ToPointer() + floatUsed);
						floatUsed += count;
						return result;
					}

					/// <summary>
					/// Grows the index by GrowStep pointers once IntervalCount comes within pointer
					/// size + 8 of capacity, copying the old pointers and freeing the old array.
					/// Example with 8-byte pointers: at 9984 intervals the capacity goes from 10000
					/// to 20000.
					/// </summary>
					public void EnsureIndexCapacity() {
						int size = Marshal.SizeOf(typeof(IntPtr));
						if (IntervalCount >= IndexCapacity - size - 8) {
							IntPtr grown = Marshal.AllocHGlobal((IndexCapacity + GrowStep) * size);
							OS.User32.CopyMemory(grown, Index, (uint)(IndexCapacity * size));
							Marshal.FreeHGlobal(Index);
							Index = grown;
							IndexCapacity += GrowStep;
						}
					}

					/// <summary>
					/// Allocates an Interval, fills its range and flag, copies the subintervals
					/// into allocated memory, then stores the pointer in the next Index slot. The
					/// index is grown first so that the write stays inside the array.
					/// </summary>
					public unsafe void AddInterval(List<Interval.SubInterval> si_list, double min, double max, bool marked) {
						IntPtr entry = AllocInterval();
						Interval* interval = (Interval*)entry.ToPointer();
						interval->Min = min;
						interval->Max = max;
						interval->Marked = marked;
						if (si_list.Count > 0) {
							interval->SetSubIntervals(si_list, AllocSubIntervals);
						}
						EnsureIndexCapacity();
						IntPtr slot = new IntPtr((IntPtr*)Index.ToPointer() + IntervalCount);
						// Writes the single pointer into unmanaged memory through Marshal.Copy.
						Marshal.Copy(new IntPtr[] { entry }, 0, slot, 1);
						IntervalCount++;
					}

					/// <summary>
					/// Stores raw points as one SubInterval of interleaved x,y doubles. Example:
					/// three points give Length 6. An empty list gives a zero data pointer with
					/// Length 0.
					/// </summary>
					public unsafe void AddInterval(List<PointD> points, double min, double max) {
						IntPtr data = IntPtr.Zero;
						int length = points.Count * 2;
						if (length > 0) {
							data = AllocFloats(length);
							double* target = (double*)data.ToPointer();
							for (int i = 0; i < points.Count; i++) {
								*(target + 2 * i) = points[i].X;
								*(target + (2 * i + 1)) = points[i].Y;
							}
						}
						IntPtr subEntry = AllocSubIntervals(1);
						Interval.SubInterval* sub = (Interval.SubInterval*)subEntry.ToPointer();
						sub->Data = data;
						sub->Length = length;
						IntPtr entry = AllocInterval();
						Interval* interval = (Interval*)entry.ToPointer();
						interval->SubIntervals = subEntry;
						interval->SubIntervalCount = 1;
						interval->Min = min;
						interval->Max = max;
						EnsureIndexCapacity();
						IntPtr slot = new IntPtr((IntPtr*)Index.ToPointer() + IntervalCount);
						Marshal.Copy(new IntPtr[] { entry }, 0, slot, 1);
						IntervalCount++;
					}

					/// <summary>
					/// The finalizer frees the unmanaged memory of a store that Dispose never
					/// reached.
					/// </summary>
					~IntervalStore() { Free(); }
					/// <summary>
					/// Frees every block and the index, then zeroes all counters and pointers so
					/// the store reads as empty.
					/// </summary>
					public void Free() {
						foreach (IntPtr block in intervalBlocks) {
							Marshal.FreeHGlobal(block);
						}
						intervalBlocks.Clear();
						foreach (IntPtr block in subBlocks) {
							Marshal.FreeHGlobal(block);
						}
						subBlocks.Clear();
						if (floatBlocks != null) {
							foreach (IntPtr block in floatBlocks) {
								Marshal.FreeHGlobal(block);
							}
							floatBlocks.Clear();
						}
						intervalBlock = IntPtr.Zero;
						intervalUsed = 0;
						subBlock = IntPtr.Zero;
						subUsed = 0;
						floatBlock = IntPtr.Zero;
						floatUsed = 0;
						if (Index != IntPtr.Zero) {
							Marshal.FreeHGlobal(Index);
						}
						Index = IntPtr.Zero;
						IndexCapacity = 0;
						IntervalCount = 0;
					}

					private IntPtr intervalBlock = IntPtr.Zero;
					private int intervalUsed = 0;
					private List<IntPtr> intervalBlocks = new List<IntPtr>();
					private IntPtr subBlock = IntPtr.Zero;
					private int subUsed = 0;
					private List<IntPtr> subBlocks = new List<IntPtr>();
					private IntPtr floatBlock = IntPtr.Zero;
					private int floatUsed = 0;
					private List<IntPtr> floatBlocks = null;
					public int IndexCapacity = 10000;
					/// <summary>
					/// Allocated at construction with room for 10000 interval pointers, matching
					/// IndexCapacity.
					/// </summary>
					public IntPtr Index = Marshal.AllocHGlobal(10000 * Marshal.SizeOf(typeof(IntPtr)));
					public int IntervalCount = 0;
				}

				/// <summary>
				/// One time-value pair. ToString writes both in general format separated by " ; ",
				/// using the current culture.
				/// </summary>
				public struct Sample
				{
					public double t;
					public double v;
					public Sample(double x, double y) { t = x; v = y; }
					public Sample(PointD p) { t = p.X; v = p.Y; }
					public override string ToString() { return string.Format("{0:G} ; {1:G}", t, v); }
				}

				/// <summary>
				/// One compacted slot: a pointer to SubIntervalCount SubIntervals laid out in
				/// unmanaged memory, plus the minimum and maximum of the slot's values.
				/// </summary>
				public struct Interval
				{
					public IntPtr SubIntervals;
					public int SubIntervalCount;
					public double Min;
					public double Max;
					public bool Marked;
					public bool Closed;

					/// <summary>
					/// Copies each SubInterval into one fresh allocator block with StructureToPtr.
					/// Nothing is released first, because the memory is new.
					/// </summary>
					public unsafe void SetSubIntervals(List<SubInterval> sis, get_SubInterval_mem_delegate allocator) {
						SubIntervalCount = sis.Count;
						IntPtr block = allocator(SubIntervalCount);
						int i = 0;
						foreach (SubInterval si in sis) {
							Marshal.StructureToPtr(si, new IntPtr((SubInterval*)block.ToPointer() + i), false);
							i++;
						}
						SubIntervals = block;
					}

					/// <summary>
					/// Single-subinterval variant; it leaves SubIntervalCount as it was.
					/// </summary>
					public unsafe void SetSubIntervals(SubInterval si, get_SubInterval_mem_delegate allocator) {
						IntPtr block = allocator(1);
						Marshal.StructureToPtr(si, new IntPtr(block.ToPointer()), false);
						SubIntervals = block;
					}

					/// <summary>
					/// Data points to doubles in one of two layouts, told apart by the first
					/// double. A polynomial starts with −start−2, then end, then coefficients; a
					/// point list holds interleaved x,y values. Any first value below −1 marks a
					/// polynomial, which holds while stored point times are not below −1.
					/// </summary>
					public struct SubInterval
					{
						public IntPtr Data;
						public int Length;

						public unsafe bool IsPolynomial {
							get {
								double* data = (double*)Data.ToPointer();
								return *data < -1.0;
							}
						}
						/// <summary>
						/// Decodes the start. Example: start 0.3 is stored as −2.3 and read back as
						/// −(−2.3)−2 = 0.3; a point list starts at its first x.
						/// </summary>
						public unsafe double Start {
							get {
								double* data = (double*)Data.ToPointer();
								return *data < -1.0 ? -*data - 2.0 : *data;
							}
						}
						/// <summary>
						/// A polynomial keeps its end in the second double; a point list ends at
						/// its last x. Example: Length 6 (three points) reads data[4].
						/// </summary>
						public unsafe double End {
							get {
								double* data = (double*)Data.ToPointer();
								return *data < -1.0 ? data[1] : data[Length - 2];
							}
						}

						/// <summary>
						/// Copies points l..r as interleaved x,y pairs. Example: l = 2 and r = 4
						/// give Length 6.
						/// </summary>
						public unsafe SubInterval(List<PointD> points, int l, int r, get_float_mem_delegate allocator) {
							int length = (r - l + 1) * 2;
							IntPtr block = allocator(length);
							double* target = (double*)block.ToPointer();
							for (int i = 0; i <= r - l; i++) {
								target[2 * i] = (double)points[l + i].X;
								target[2 * i + 1] = (double)points[l + i].Y;
							}
							Data = block;
							Length = length;
						}

						/// <summary>
						/// Writes the two-double header and then the coefficients, so Length is the
						/// coefficient count plus 2.
						/// </summary>
						public unsafe SubInterval(double[] coeff, double start, double end, get_float_mem_delegate allocator) {
							IntPtr block = allocator(coeff.Length + 2);
							double* target = (double*)block.ToPointer();
							*target = -start - 2.0;
							target[1] = end;
							for (int i = 0; i < coeff.Length; i++) {
								target[i + 2] = coeff[i];
							}
							Data = block;
							Length = coeff.Length + 2;
						}

						/// <summary>
						/// Copies an existing interleaved array; Length counts doubles, not points.
						/// </summary>
						public SubInterval(double[] points, get_float_mem_delegate allocator) {
							IntPtr block = allocator(points.Length);
							Marshal.Copy(points, 0, block, points.Length);
							Data = block;
							Length = points.Length;
						}

						/// <summary>
						/// count is in doubles, so count*8 bytes are copied.
						/// </summary>
						public SubInterval(IntPtr points, int count, get_float_mem_delegate allocator) {
							IntPtr block = allocator(count);
							OS.User32.CopyMemory(block, points, (uint)(count * 8));
							Data = block;
							Length = count;
						}

						/// <summary>
						/// Returns memory for count doubles; IntervalStore.AllocFloats has this
						/// shape.
						/// </summary>
						public delegate IntPtr get_float_mem_delegate(int count);
					}

					/// <summary>
					/// Returns memory for count SubInterval structs;
					/// IntervalStore.AllocSubIntervals has this shape.
					/// </summary>
					public delegate IntPtr get_SubInterval_mem_delegate(int count);
				}
			}

			/// <summary>
			/// Values set by SetKind from the tags "parameter", "const", "static", "state" and
			/// "output"; Variable covers every other tag.
			/// </summary>
			public enum ParameterKind
			{
				Variable = 0,
				Parameter = 1,
				Const = 2,
				Static = 3,
				State = 4,
				Output = 5
			}
		}

		/// <summary>
		/// Describes how a parameter is chosen. The real-parameter constructor gives a slider. The
		/// list constructor takes values, names and per-value event lists, and gives radio buttons
		/// for "radio-button" and a combo box for any other style.
		/// </summary>
		public class ParameterChoice
		{
			public FTParameter param;
			public int[] Values;
			public string[] Names;
			public Dictionary<int, List<string>> enable_events;
			public Dictionary<int, List<string>> disable_events;
			public ChoiceStyle style;

			public ParameterChoice(FTParameterReal p) {
				param = p;
				style = ChoiceStyle.Slider;
			}

			public ParameterChoice(FTParameter p, int[] r, string[] n, string[] enable, string[] disable, string s) {
				param = p;
				Values = r;
				Names = n;
				enable_events = ParseValueEvents(enable);
				disable_events = ParseValueEvents(disable);
				style = s == "radio-button" ? ChoiceStyle.RadioButton : ChoiceStyle.ComboBox;
			}

			/// <summary>
			/// Parses entries of the form "key:name1,name2" into per-key event lists. A boolean key
			/// becomes 1 or 0, and any other key is parsed as an integer. Example:
			/// "true:open,close" gives {1: [open, close]}. Entries that do not split into exactly
			/// two parts are skipped, and any parse failure empties the whole result. A null array
			/// gives an empty dictionary.
			/// </summary>
			public static Dictionary<int, List<string>> ParseValueEvents(string[] action) {
				Dictionary<int, List<string>> events = new Dictionary<int, List<string>>();
				if (action != null) {
					try {
						foreach (string entry in action) {
							string[] parts = entry.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
							if (parts.Length == 2) {
								int key = 0;
								bool flag;
								if (bool.TryParse(parts[0], out flag)) {
									key = flag ? 1 : 0;
								} else {
									key = int.Parse(parts[0]);
								}
								string[] names = parts[1].Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
								if (names.Length != 0) {
									foreach (string eventName in names) {
										if (!events.ContainsKey(key)) {
											events.Add(key, new List<string>());
										}
										events[key].Add(eventName);
									}
								}
							}
						}
					} catch {
						events.Clear();
					}
				}
				return events;
			}

			public enum ChoiceStyle
			{
				Slider = 0,
				RadioButton = 1,
				ComboBox = 2
			}
		}

		public partial class FTParameterReal : FTParameter
		{
			/// <summary>
			/// Value in model units (MoUnit); display code converts it to the current unit.
			/// </summary>
			private double realValue;
			private double min;
			private double max;
			private double slider_min;
			private double slider_max;
			private double real_start_val;
			/// <summary>
			/// Value before the latest set, used by HasChanged, RefreshValue and GetPreviousValue.
			/// </summary>
			private double previous_real_val;
			/// <summary>
			/// Value at the last detected change in the timed setter, which compares against this
			/// rather than against the previous value.
			/// </summary>
			private double last_changed_val;
			/// <summary>
			/// DateTime ticks (100 ns each) of the last latency-gated record.
			/// </summary>
			private long lastRecordTicks = 0L;
			public int LatencyMs = 0;
			/// <summary>
			/// Separate shown value, used by GetDisplayValueString only when HasDisplayValue is
			/// set.
			/// </summary>
			private double displayValue = 0.0;

			/// <summary>
			/// Takes the numbers as already in model units. The slider range starts equal to
			/// min..max, and HasStartValue is raised.
			/// </summary>
			public FTParameterReal(string slotName, string old_slot_name, double val, double minValue, double maxValue, double start_value) {
				name = slotName;
				OldName = old_slot_name;
				realValue = val;
				min = slider_min = minValue;
				max = slider_max = maxValue;
				real_start_val = start_value;
				HasStartValue = true;
			}

			public FTParameterReal(string slotName, string old_slot_name, double val, double minValue, double maxValue) {
				name = slotName;
				OldName = old_slot_name;
				realValue = val;
				min = slider_min = minValue;
				max = slider_max = maxValue;
			}

			/// <summary>
			/// Compares exact doubles, so any difference since the last ResetChanged, set or
			/// refresh counts as a change.
			/// </summary>
			public override bool HasChanged() {
				try {
					if (realValue != previous_real_val) {
						return true;
					}
				} catch { }
				return false;
			}

			public override void ResetChanged() {
				try { previous_real_val = realValue; } catch { }
			}

			/// <summary>
			/// Equal only when both are real parameters with the same unit class, the same unit
			/// string and an exactly equal value.
			/// </summary>
			public override bool ValueEqual(FTParameter p) {
				try {
					if (p is FTParameterReal && unit.GetType() == p.unit.GetType()) {
						FTParameterReal other = (FTParameterReal)p;
						if (realValue != other.realValue || unit.GetUnitString() != other.unit.GetUnitString()) {
							return false;
						}
						return true;
					}
				} catch { }
				return false;
			}

			/// <summary>
			/// Copies the value and the unit choice from a compatible parameter and returns true
			/// only when something differed.
			/// </summary>
			public override bool SetValue(FTParameter p) {
				try {
					if (p is FTParameterReal && unit.GetType() == p.unit.GetType()) {
						FTParameterReal other = (FTParameterReal)p;
						if (realValue != other.realValue || unit.GetUnitString() != other.unit.GetUnitString()) {
							previous_real_val = realValue;
							realValue = other.realValue;
							unit.SetUnit(other.unit.GetUnitString());
							return true;
						}
					}
				} catch { }
				return false;
			}

			/// <summary>
			/// Records the current value when it changed since the last refresh, the history is
			/// empty, LatencyMs is 0, or more than LatencyMs has passed. Example: LatencyMs 250
			/// means 2500000 ticks. With LatencyMs 0 every refresh is passed to Record, which still
			/// filters repeats.
			/// </summary>
			public override void RefreshValue(double time) {
				bool changed = !FTCompare.IsEqual(previous_real_val, realValue);
				previous_real_val = realValue;
				if (History != null) {
					if (changed || History.Count < 1 || LatencyMs == 0 || DateTime.Now.Ticks - lastRecordTicks > LatencyMs * 10000L) {
						if (LatencyMs > 0) {
							lastRecordTicks = DateTime.Now.Ticks;
						}
						Record(time, realValue);
					}
				}
			}

			/// <summary>
			/// Stores a model-unit value and reports whether it differs by FTCompare.IsEqual.
			/// </summary>
			public override bool SetValue(double val) {
				bool changed = !FTCompare.IsEqual(realValue, val);
				previous_real_val = realValue;
				realValue = val;
				return changed;
			}

			/// <summary>
			/// Any time below 0.01 counts as a change, so the first samples of a run are always
			/// recorded. Otherwise the value is compared with the last change, not with the
			/// previous value. Recording follows the same latency gate as RefreshValue.
			/// </summary>
			public override bool SetValue(double time, double val) {
				bool changed = time < 0.01 || !FTCompare.IsEqual(last_changed_val, val);
				if (changed) {
					last_changed_val = val;
				}
				previous_real_val = realValue;
				realValue = val;
				if (History != null) {
					if (changed || History.Count < 1 || LatencyMs == 0 || DateTime.Now.Ticks - lastRecordTicks > LatencyMs * 10000L) {
						if (LatencyMs > 0) {
							lastRecordTicks = DateTime.Now.Ticks;
						}
						Record(time, val);
					}
				}
				return changed;
			}

			/// <summary>
			/// A non-empty unit_str also switches the display unit to that unit, then converts the
			/// number from it into MoUnit. An empty unit_str stores the number as given.
			/// </summary>
			public override bool SetValue(double val, string unit_str) {
				if (!string.IsNullOrEmpty(unit_str)) {
					unit.SetUnit(unit_str);
					val = unit.Convert(val, MoUnit);
				}
				bool changed = !FTCompare.IsEqual(realValue, val);
				previous_real_val = realValue;
				realValue = val;
				return changed;
			}

			public override bool SetValue(int val, string unit_str) {
				return SetValue((double)val, unit_str);
			}

			/// <summary>
			/// Commas are replaced by dots and the text is parsed with the en-US format, so "1,5"
			/// becomes 1.5. Text that cannot be parsed leaves the value unchanged.
			/// </summary>
			public override void SetValue(string text, string unit_str) {
				try {
					SetValue(double.Parse(text.Replace(',', '.'), NumberFormat), unit_str);
				} catch { }
			}

			/// <summary>
			/// Converts like SetValue but leaves HasDisplayValue as it is; GetDisplayValueString
			/// uses this value only once that flag is set.
			/// </summary>
			public void SetDisplayValue(double val, string unit_str) {
				if (!string.IsNullOrEmpty(unit_str)) {
					unit.SetUnit(unit_str);
					val = unit.Convert(val, MoUnit);
				}
				displayValue = val;
			}

			public void SetDisplayValue(double val) {
				displayValue = val;
			}

			/// <summary>
			/// The unitless bound setters take model units; the unit_str overloads convert first
			/// and also switch the display unit.
			/// </summary>
			public override bool SetMinValue(double val) {
				bool changed = !FTCompare.IsEqual(min, val);
				min = val;
				return changed;
			}

			public override bool SetMinValue(double val, string unit_str) {
				if (!string.IsNullOrEmpty(unit_str)) {
					unit.SetUnit(unit_str);
					val = unit.Convert(val, MoUnit);
				}
				bool changed = !FTCompare.IsEqual(min, val);
				min = val;
				return changed;
			}

			public override bool SetSliderMinValue(double val, string unit_str) {
				if (!string.IsNullOrEmpty(unit_str)) {
					unit.SetUnit(unit_str);
					val = unit.Convert(val, MoUnit);
				}
				bool changed = !FTCompare.IsEqual(slider_min, val);
				slider_min = val;
				return changed;
			}

			public override bool SetMaxValue(double val) {
				bool changed = !FTCompare.IsEqual(max, val);
				max = val;
				return changed;
			}

			public override bool SetMaxValue(double val, string unit_str) {
				if (!string.IsNullOrEmpty(unit_str)) {
					unit.SetUnit(unit_str);
					val = unit.Convert(val, MoUnit);
				}
				bool changed = !FTCompare.IsEqual(max, val);
				max = val;
				return changed;
			}

			public override bool SetSliderMaxValue(double val, string unit_str) {
				if (!string.IsNullOrEmpty(unit_str)) {
					unit.SetUnit(unit_str);
					val = unit.Convert(val, MoUnit);
				}
				bool changed = !FTCompare.IsEqual(slider_max, val);
				slider_max = val;
				return changed;
			}

			public override bool SetStartValue(double val) {
				bool changed = !FTCompare.IsEqual(real_start_val, val);
				real_start_val = val;
				return changed;
			}

			public override bool SetStartValue(double val, string unit_str) {
				if (!string.IsNullOrEmpty(unit_str)) {
					unit.SetUnit(unit_str);
					val = unit.Convert(val, MoUnit);
				}
				bool changed = !FTCompare.IsEqual(real_start_val, val);
				real_start_val = val;
				return changed;
			}

			/// <summary>
			/// Converts to the display unit, rounds to 4 decimals above magnitude 1 and to 14
			/// otherwise, and formats with 5 significant digits. Scientific results are retried
			/// with 8 digits. Example: 1234567 gives "1.2346E+06" at G5 and "1234567" at G8, which
			/// is used.
			/// </summary>
			public override string GetValueString() {
				double value = MoUnit.Convert(realValue, unit);
				if (Math.Abs(value) > 1.0) {
					value = Math.Round(value, 4);
				} else {
					value = Math.Round(value, 14);
				}
				string text = string.Format(NumberFormat, "{0:G5}", value);
				if (text.Contains("E")) {
					string longer = string.Format(NumberFormat, "{0:G8}", value);
					if (!longer.Contains("E")) {
						text = longer;
					}
				}
				return text;
			}

			/// <summary>
			/// Formats displayValue with the same rounding, falling back to the live value while no
			/// display value is flagged.
			/// </summary>
			public string GetDisplayValueString() {
				if (!HasDisplayValue) {
					return GetValueString();
				}
				double value = MoUnit.Convert(displayValue, unit);
				if (Math.Abs(value) > 1.0) {
					value = Math.Round(value, 4);
				} else {
					value = Math.Round(value, 14);
				}
				string text = string.Format(NumberFormat, "{0:G5}", value);
				if (text.Contains("E")) {
					string longer = string.Format(NumberFormat, "{0:G8}", value);
					if (!longer.Contains("E")) {
						text = longer;
					}
				}
				return text;
			}

			/// <summary>
			/// Negative decimals are codes: −30 scales by magnitude (45.6 → "46", 4.56 → "4.6",
			/// 0.456 → "0.46"), −40 and −41 give lower- and upper-case hex, and other negatives use
			/// general format. Otherwise decimals+1 significant digits are used, retried with
			/// decimals+4 when scientific. Example: 1234.567 with 2 gives "1.23E+03", then
			/// "1234.57".
			/// </summary>
			private string FormatValue(double val, int decimals) {
				double value = MoUnit.Convert(val, unit);
				if (decimals < 0) {
					if (decimals == -30) {
						if (Math.Abs(value) >= 10.0) {
							return string.Format(NumberFormat, "{0:G}", Math.Round(value));
						}
						if (Math.Abs(value) >= 1.0) {
							return string.Format(NumberFormat, "{0:F1}", Math.Round(value, 1));
						}
						return string.Format(NumberFormat, "{0:F2}", Math.Round(value, 2));
					}
					if (decimals == -40) {
						return string.Format(NumberFormat, "{0:x}", (long)Math.Round(value));
					}
					if (decimals == -41) {
						return string.Format(NumberFormat, "{0:X}", (long)Math.Round(value));
					}
					return string.Format(NumberFormat, "{0:G}", value);
				}
				if (Math.Abs(value) > Math.Pow(10.0, -decimals)) {
					value = Math.Round(value, decimals);
				}
				value = Math.Round(value, Math.Max(14, decimals + 1));
				string text = string.Format(NumberFormat, "{0:G" + (decimals + 1) + "}", value);
				if (text.Contains("E")) {
					string longer = string.Format(NumberFormat, "{0:G" + (decimals + 4) + "}", Math.Round(value, decimals + 5));
					if (!longer.Contains("E")) {
						text = longer;
					}
				}
				return text;
			}

			public override string GetValueString(int decimals) {
				return FormatValue(realValue, decimals);
			}

			public string GetDisplayValueString(int decimals) {
				return FormatValue(displayValue, decimals);
			}

			/// <summary>
			/// Near-zero values print "0". Values that round to zero at this precision print
			/// "&lt;0" or "&gt;0". Others print up to decimals fraction digits without trailing
			/// zeros. Example with 2 decimals: 0.004 → "&gt;0", −0.003 → "&lt;0", 3.10 → "3.1".
			/// Negative decimals use the instrument format, and errors fall back to GetValueString.
			/// </summary>
			public override string GetQVValueString(int decimals) {
				try {
					double value = MoUnit.Convert(realValue, unit);
					if (decimals < 0) {
						return GetMeasuringInstrumentValueString(decimals);
					}
					double rounded = Math.Round(value, decimals);
					if (Math.Abs(value) < 1e-07) {
						return "0";
					}
					if (rounded == 0.0 && value < 0.0) {
						return "<0";
					}
					if (rounded == 0.0 && value > 0.0) {
						return ">0";
					}
					string format = "{0:#########0";
					if (decimals > 0) {
						format += ".";
						for (int i = 0; i < decimals; i++) {
							format += "#";
						}
					}
					format += "}";
					return string.Format(NumberFormat, format, value);
				} catch {
					return GetValueString(decimals);
				}
			}

			/// <summary>
			/// For decimals ≥ 0, that many digits are spread between the integer and fraction
			/// parts. Example with 3: 123.456 has three integer digits, so it prints "123"; 1.234
			/// prints "1.23"; 0.5 prints "0.500". Values with more than 12 integer digits use
			/// general format.
			/// </summary>
			public override string GetMeasuringInstrumentValueString(int decimals) {
				try {
					double value = MoUnit.Convert(realValue, unit);
					if (decimals < 0) {
						if (decimals == -30) {
							if (Math.Abs(value) >= 10.0) {
								return string.Format(NumberFormat, "{0:G}", Math.Round(value));
							}
							if (Math.Abs(value) >= 1.0) {
								return string.Format(NumberFormat, "{0:F1}", Math.Round(value, 1));
							}
							return string.Format(NumberFormat, "{0:F2}", Math.Round(value, 2));
						}
						if (decimals == -40) {
							return string.Format(NumberFormat, "{0:x}", (long)Math.Round(value));
						}
						if (decimals == -41) {
							return string.Format(NumberFormat, "{0:X}", (long)Math.Round(value));
						}
						return string.Format(NumberFormat, "{0:G}", value);
					}
					double rounded = Math.Round(value, decimals);
					if (Math.Abs(value) < 1e-08) {
						return "0";
					}
					if (rounded == 0.0 && value < 0.0) {
						return "<0";
					}
					if (rounded == 0.0 && value > 0.0) {
						return ">0";
					}
					int digits = (int)Math.Ceiling(Math.Log10(Math.Abs(rounded)));
					if (digits > 12) {
						return string.Format(NumberFormat, "{0:G" + decimals + "}", value);
					}
					if (digits < 0) {
						digits = 0;
					}
					decimals -= digits;
					if (decimals < 0) {
						decimals = 0;
					}
					return string.Format(NumberFormat, "{0:F" + decimals + "}", value);
				} catch {
					return GetValueString(decimals);
				}
			}

			/// <summary>
			/// Formats the stored model-unit value without conversion; the extra decimals argument
			/// is ignored by the format string.
			/// </summary>
			public override string GetMoUnitValueString(int decimals) {
				if (decimals < 0) {
					return string.Format(NumberFormat, "{0:G}", realValue);
				}
				double value = realValue;
				if (Math.Abs(value) > Math.Pow(10.0, -decimals)) {
					value = Math.Round(value, decimals);
				}
				return string.Format(NumberFormat, "{0:G" + (decimals + 1) + "}", value, decimals);
			}

			/// <summary>
			/// −1 selects 8 significant digits for both bounds.
			/// </summary>
			public override string GetMinMaxString(string unit_str) {
				return GetMinMaxString(unit_str, -1);
			}

			/// <summary>
			/// Converts min and max from model units into unit_str and joins them as "min .. max".
			/// </summary>
			public override string GetMinMaxString(string unit_str, int decimals) {
				if (decimals < 0) {
					return string.Format(NumberFormat, "{0:G8} .. {1:G8}", MoUnit.GetUnitValue(min, unit_str), MoUnit.GetUnitValue(max, unit_str));
				}
				return string.Format(NumberFormat, "{0:G" + (decimals + 1) + "} .. {1:G" + (decimals + 1) + "}", MoUnit.GetUnitValue(min, unit_str), MoUnit.GetUnitValue(max, unit_str));
			}

			/// <summary>
			/// Converts the slider bound into unit_str. With decimals ≥ 0 it is rounded and printed
			/// with decimals+1 significant digits.
			/// </summary>
			public override string GetSliderMinString(string unit_str, int decimals) {
				if (decimals < 0) {
					return string.Format(NumberFormat, "{0:G}", MoUnit.GetUnitValue(slider_min, unit_str));
				}
				return string.Format(NumberFormat, "{0:G" + (decimals + 1) + "}", Math.Round(MoUnit.GetUnitValue(slider_min, unit_str), decimals));
			}

			public override string GetSliderMaxString(string unit_str, int decimals) {
				if (decimals < 0) {
					return string.Format(NumberFormat, "{0:G}", MoUnit.GetUnitValue(slider_max, unit_str));
				}
				return string.Format(NumberFormat, "{0:G" + (decimals + 1) + "}", Math.Round(MoUnit.GetUnitValue(slider_max, unit_str), decimals));
			}

			public override double GetMoUnitValue() { return realValue; }

			/// <summary>
			/// Scales the raw model value with an SI prefix and 5 significant digits. Example: 4700
			/// → "4.7k", 3.3e-9 → "3.3n". Zero, negative values and values below 1e-15 return
			/// default_val_str.
			/// </summary>
			public string GetPrefixedValueString(string default_val_str) {
				try {
					if (realValue >= 1e+15) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue / 1e+15) + "P";
					if (realValue >= 1e+12) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue / 1e+12) + "T";
					if (realValue >= 1e+09) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue / 1e+09) + "G";
					if (realValue >= 1e+06) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue / 1e+06) + "M";
					if (realValue >= 1000.0) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue / 1000.0) + "k";
					if (realValue >= 1.0) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue);
					if (realValue >= 0.001) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue * 1000.0) + "m";
					if (realValue >= 1e-06) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue * 1e+06) + Encoding.Unicode.GetString(new byte[] { 0xBC, 0x03 });
					if (realValue >= 1e-09) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue * 1e+09) + "n";
					if (realValue >= 1e-12) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue * 1e+12) + "p";
					if (realValue >= 1e-15) return string.Format(SharedResources.NumberFormat, "{0:G5}", realValue * 1e+15) + "f";
				} catch { }
				return default_val_str;
			}

			/// <summary>
			/// An empty unit string returns the raw model value; otherwise the value is converted
			/// from MoUnit. The bound getters below follow the same rule.
			/// </summary>
			public override double GetValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? realValue : MoUnit.GetUnitValue(realValue, unit_str);
			}
			public override double GetPreviousValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? previous_real_val : MoUnit.GetUnitValue(previous_real_val, unit_str);
			}
			public override double GetMoUnitMinValue() { return min; }
			public override double GetMinValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? min : MoUnit.GetUnitValue(min, unit_str);
			}
			public override double GetMoUnitMaxValue() { return max; }
			public override double GetMaxValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? max : MoUnit.GetUnitValue(max, unit_str);
			}
			public override double GetSliderMoUnitMinValue() { return slider_min; }
			public override double GetSliderMinValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? slider_min : MoUnit.GetUnitValue(slider_min, unit_str);
			}
			public override double GetSliderMoUnitMaxValue() { return slider_max; }
			public override double GetSliderMaxValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? slider_max : MoUnit.GetUnitValue(slider_max, unit_str);
			}

			/// <summary>
			/// A value above max on a parameter named "spec_heat" is first divided by 1e6, and then
			/// the value is clamped to min..max. Example with max 10: 4e6 becomes 4 and is kept,
			/// while 4e8 becomes 400 and is clamped to 10.
			/// </summary>
			public void ClampValue() {
				if (realValue > max && name == "spec_heat") {
					realValue /= 1e+06;
				}
				if (realValue < min) {
					realValue = min;
				}
				if (realValue > max) {
					realValue = max;
				}
			}

			/// <summary>
			/// Fixed en-US format without user overrides, so parsing and formatting always use a
			/// dot decimal separator whatever the machine's culture.
			/// </summary>
			public static NumberFormatInfo NumberFormat = new CultureInfo("en-US", false).NumberFormat;
		}

		public class FTParameterInt : FTParameter
		{
			public int IntValue;
			public int min;
			public int max;
			public int slider_min;
			public int slider_max;
			public int int_start_val;
			public int previous_int_val;
			/// <summary>
			/// Set by the untimed setters; the next RefreshValue or timed set uses it to record the
			/// old value as a step.
			/// </summary>
			public bool Changed = false;

			public FTParameterInt(string slotName, string old_slot_name, int val, int minValue, int maxValue, int start_value) {
				name = slotName;
				OldName = old_slot_name;
				IntValue = val;
				min = slider_min = minValue;
				max = slider_max = maxValue;
				int_start_val = start_value;
				HasStartValue = true;
			}

			public FTParameterInt(string slotName, string old_slot_name, int val, int minValue, int maxValue) {
				name = slotName;
				OldName = old_slot_name;
				IntValue = val;
				min = slider_min = minValue;
				max = slider_max = maxValue;
			}

			/// <summary>
			/// After an untimed change, the old value is recorded 1e-09 before time so that the
			/// history draws a vertical step. Example: 0 set to 1 and refreshed at t=2 records
			/// (2−1e-09, 0) and then (2, 1). The current value is recorded on every refresh, and
			/// RecordValue drops the repeats.
			/// </summary>
			public override void RefreshValue(double time) {
				if (Changed) {
					Changed = false;
					if (History != null && time > 1e-09) {
						Record(time - 1e-09, previous_int_val);
					}
				}
				previous_int_val = IntValue;
				if (History != null) {
					Record(time, IntValue);
				}
			}

			public override bool HasChanged() {
				try {
					if (IntValue != previous_int_val) {
						return true;
					}
				} catch { }
				return false;
			}

			public override void ResetChanged() {
				try { previous_int_val = IntValue; } catch { }
			}

			/// <summary>
			/// Equal only for integer parameters with the same unit class, unit string and value.
			/// </summary>
			public override bool ValueEqual(FTParameter p) {
				try {
					if (p is FTParameterInt && unit.GetType() == p.unit.GetType()) {
						FTParameterInt other = (FTParameterInt)p;
						if (IntValue != other.IntValue || unit.GetUnitString() != other.unit.GetUnitString()) {
							return false;
						}
						return true;
					}
				} catch { }
				return false;
			}

			public override bool SetValue(FTParameter p) {
				try {
					if (p is FTParameterInt && unit.GetType() == p.unit.GetType()) {
						FTParameterInt other = (FTParameterInt)p;
						if (IntValue != other.IntValue || unit.GetUnitString() != other.unit.GetUnitString()) {
							previous_int_val = IntValue;
							IntValue = other.IntValue;
							unit.SetUnit(other.unit.GetUnitString());
							return true;
						}
					}
				} catch { }
				return false;
			}

			/// <summary>
			/// Times below 0.01 count as changes. A pending untimed change is written first, and
			/// then the step before the new value, so the history shows square edges.
			/// </summary>
			public override bool SetValue(double time, int val) {
				bool changed = time < 0.01 || IntValue != val;
				if (Changed) {
					Changed = false;
					if (History != null && time > 1e-09) {
						Record(time - 1e-09, previous_int_val);
					}
				}
				previous_int_val = IntValue;
				IntValue = val;
				if (History != null) {
					if (changed && time > 1e-09) {
						Record(time - 1e-09, previous_int_val);
					}
					Record(time, val);
				}
				return changed;
			}

			/// <summary>
			/// Passes unit_str to SetUnit even when it is empty; the number itself is stored
			/// without conversion.
			/// </summary>
			public override bool SetValue(int val, string unit_str) {
				bool changed = IntValue != val;
				unit.SetUnit(unit_str);
				previous_int_val = IntValue;
				IntValue = val;
				if (changed) {
					Changed = true;
				}
				return changed;
			}

			public override bool SetValue(int val) {
				bool changed = IntValue != val;
				previous_int_val = IntValue;
				IntValue = val;
				if (changed) {
					Changed = true;
				}
				return changed;
			}

			/// <summary>
			/// Rounds with Math.Round's default to-even rule, so 2.5 becomes 2 and 3.5 becomes 4.
			/// </summary>
			public override bool SetValue(double val, string unit_str) {
				int rounded = (int)Math.Round(val);
				bool changed = IntValue != rounded;
				unit.SetUnit(unit_str);
				previous_int_val = IntValue;
				IntValue = rounded;
				if (changed) {
					Changed = true;
				}
				return changed;
			}

			public override bool SetValue(double val) {
				int rounded = (int)Math.Round(val);
				bool changed = IntValue != rounded;
				previous_int_val = IntValue;
				IntValue = rounded;
				if (changed) {
					Changed = true;
				}
				return changed;
			}

			/// <summary>
			/// Parses with the current culture; unparsable text leaves the value unchanged.
			/// </summary>
			public override void SetValue(string text, string unit_str) {
				try { SetValue(int.Parse(text), unit_str); } catch { }
			}

			public override string GetValueString() { return IntValue.ToString(); }

			/// <summary>
			/// Uses the same hex codes as the real parameter, −40 for lower case and −41 for upper
			/// case; any other value gives plain decimal.
			/// </summary>
			public override string GetValueString(int decimals) {
				if (decimals == -40) {
					return string.Format("{0:x}", IntValue);
				}
				if (decimals == -41) {
					return string.Format("{0:X}", IntValue);
				}
				return IntValue.ToString();
			}

			/// <summary>
			/// The current value is converted through unit, while the bound getters below convert
			/// through MoUnit.
			/// </summary>
			public override double GetValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? IntValue : unit.GetUnitValue(IntValue, unit_str);
			}
			public override double GetPreviousValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? previous_int_val : unit.GetUnitValue(previous_int_val, unit_str);
			}
			public override string GetMinMaxString(string unit_str, int decimals) { return GetMinMaxString(unit_str); }
			/// <summary>
			/// Prints "(min .. max)" in parentheses with no unit conversion and ignores decimals.
			/// </summary>
			public override string GetMinMaxString(string unit_str) { return string.Format("({0:D} .. {1:D})", min, max); }
			public override double GetMoUnitMinValue() { return min; }
			public override double GetMinValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? min : MoUnit.GetUnitValue(min, unit_str);
			}
			public override double GetMoUnitMaxValue() { return max; }
			public override double GetMaxValue(string unit_str) {
				return string.IsNullOrEmpty(unit_str) ? max : MoUnit.GetUnitValue(max, unit_str);
			}
		}

		public class FTParameterString : FTParameter
		{
			public string StringValue;
			public string string_start_val;

			public FTParameterString(string slotName, string old_slot_name, string val) {
				name = slotName;
				OldName = old_slot_name;
				StringValue = val;
			}

			public FTParameterString(string slotName, string old_slot_name, string val, string start_value) {
				name = slotName;
				OldName = old_slot_name;
				StringValue = val;
				string_start_val = start_value;
				HasStartValue = true;
			}

			public override void RefreshValue(double time) { SetValue(time, StringValue); }

			/// <summary>
			/// Reports a change only when the new string differs by ordinal comparison.
			/// </summary>
			public override bool SetValue(string val) {
				if (StringValue != val) {
					StringValue = val;
					return true;
				}
				return false;
			}

			/// <summary>
			/// With a mapping, the first name whose number equals val is chosen; no match keeps the
			/// old text. Example: {"ON":1, "OFF":0} and val 1 give "ON". Without a mapping, 0 gives
			/// "OPEN" and any other number gives "CLOSED".
			/// </summary>
			public override bool SetValue(int val, string unit_str) {
				string old = StringValue;
				if (mo_value_mapping != null) {
					foreach (string key in mo_value_mapping.Keys) {
						if (mo_value_mapping[key] == val) {
							StringValue = key;
							break;
						}
					}
				} else {
					StringValue = val == 0 ? "OPEN" : "CLOSED";
				}
				return old != StringValue;
			}

			/// <summary>
			/// Maps val the same way and records the raw integer, not the name, into the history.
			/// </summary>
			public override bool SetValue(double time, int val) {
				string old = StringValue;
				if (mo_value_mapping != null) {
					foreach (string key in mo_value_mapping.Keys) {
						if (mo_value_mapping[key] == val) {
							StringValue = key;
							break;
						}
					}
				} else {
					StringValue = val == 0 ? "OPEN" : "CLOSED";
				}
				if (History != null) {
					Record(time, val);
				}
				return old != StringValue;
			}

			/// <summary>
			/// Stores the text as given; the unit is ignored.
			/// </summary>
			public override void SetValue(string text, string unit_str) { StringValue = text; }

			public override string GetValueString() { return StringValue; }
		}

		public class FTParameterBool : FTParameter
		{
			public bool BoolValue;
			public bool bool_start_val;

			public FTParameterBool(string slotName, string old_slot_name, bool val) {
				name = slotName;
				OldName = old_slot_name;
				BoolValue = val;
			}

			public FTParameterBool(string slotName, string old_slot_name, bool val, bool start_value) {
				name = slotName;
				OldName = old_slot_name;
				BoolValue = val;
				bool_start_val = start_value;
				HasStartValue = true;
			}

			public bool GetBool() { return BoolValue; }

			/// <summary>
			/// Stores the new value and reports whether it changed, without touching the history.
			/// </summary>
			public override bool SetValue(bool val) {
				bool changed = BoolValue != val;
				BoolValue = val;
				return changed;
			}

			/// <summary>
			/// Records 0 and 1. A change also writes the old state 1e-09 earlier. Example: false to
			/// true at t=3 records (3−1e-09, 0) and then (3, 1). Times below 0.01 always count as
			/// changes.
			/// </summary>
			public override bool SetValue(double time, bool val) {
				bool changed = time < 0.01 || BoolValue != val;
				bool old = BoolValue;
				BoolValue = val;
				if (History != null) {
					if (changed && time > 1e-09) {
						Record(time - 1e-09, old ? 1 : 0);
					}
					Record(time, val ? 1 : 0);
				}
				return changed;
			}

			/// <summary>
			/// bool.Parse accepts "true" and "false" in any letter case; other text leaves the
			/// value unchanged.
			/// </summary>
			public override void SetValue(string text, string unit_str) {
				try { SetValue(bool.Parse(text)); } catch { }
			}

			public override string GetValueString() { return BoolValue.ToString(); }
		}

		public class FTSlot
		{
			public string name;
			public SlotType type;
			/// <summary>
			/// Typed views of Values[0]: a getter throws on an empty list or a value of another
			/// type. A setter replaces the single value when there is exactly one, and otherwise
			/// clears the list and adds the value, so a list slot collapses to one entry.
			/// </summary>
			public int IntValue {
				get { return (int)Values[0]; }
				set { if (Values.Count == 1) { Values[0] = value; } else { Values.Clear(); Values.Add(value); } }
			}
			public double RealValue {
				get { return (double)Values[0]; }
				set { if (Values.Count == 1) { Values[0] = value; } else { Values.Clear(); Values.Add(value); } }
			}
			public string StringValue {
				get { return (string)Values[0]; }
				set { if (Values.Count == 1) { Values[0] = value; } else { Values.Clear(); Values.Add(value); } }
			}
			public bool BoolValue {
				get { return (bool)Values[0]; }
				set { if (Values.Count == 1) { Values[0] = value; } else { Values.Clear(); Values.Add(value); } }
			}
			public FTClass ClassValue {
				get { return (FTClass)Values[0]; }
				set { if (Values.Count == 1) { Values[0] = value; } else { Values.Clear(); Values.Add(value); } }
			}
			/// <summary>
			/// Holds one value for scalar slots and several strings for list slots built by
			/// AddSlotString.
			/// </summary>
			public ArrayList Values = new ArrayList();
			public FTSlot(string slotName) { name = slotName; }
			/// <summary>
			/// The FTClass setters use INT, STRING and BOOLEAN; the slot getters accept only STRING
			/// and BOOLEAN.
			/// </summary>
			public enum SlotType
			{
				INT = 0,
				FLOAT = 1,
				STRING = 2,
				BOOLEAN = 3,
				SYMBOL = 4,
				OBJECT = 5
			}
		}
	}

	/// <summary>
	/// Flat row describing one parameter of a class for listing and searching.
	/// </summary>
	public class ParameterEntry
	{
		public string Key;
		public string ClassTitle;
		public string ParameterName;
		public string DisplayName;
		public string DialogGroup;
		public bool Visible;
		public int SortOrder;

		/// <summary>
		/// A null dialog group is stored as an empty string, so SearchText and ToString never meet
		/// null here.
		/// </summary>
		public ParameterEntry(string key, FTClass.FTParameter p, FTClass owner, string dialog_group, bool visible) {
			Key = key;
			ClassTitle = owner.Title;
			ParameterName = p.name;
			DisplayName = p.display_name;
			DialogGroup = dialog_group ?? "";
			Visible = visible;
			SortOrder = p.SortOrder;
		}

		/// <summary>
		/// Joins display name, class title and group with spaces; a null part becomes empty in the
		/// concatenation.
		/// </summary>
		public string SearchText { get { return DisplayName + " " + ClassTitle + " " + DialogGroup; } }

		/// <summary>
		/// Translates the display name, with ", group" added when the group is not blank.
		/// </summary>
		public override string ToString() {
			if (string.IsNullOrWhiteSpace(DialogGroup)) {
				return SharedResources.TransProg(DisplayName, true);
			}
			return SharedResources.TransProg(DisplayName + ", " + DialogGroup, true);
		}
	}

	/// <summary>
	/// Holds a check's type, the model object names it concerns, its message and its condition
	/// text.
	/// </summary>
	public class FTCheck
	{
		public string CheckType;
		public List<string> ModelObjects;
		public string Message;
		public string condition;

		public FTCheck(string ct, List<string> mo, string message, string cd) {
			CheckType = ct;
			ModelObjects = mo;
			Message = message;
			condition = cd;
		}

		/// <summary>
		/// Shows the message translated through SharedResources.TransProg.
		/// </summary>
		public override string ToString() { return SharedResources.TransProg(Message); }
	}
}
}
