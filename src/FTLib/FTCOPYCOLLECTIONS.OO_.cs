/*
 * Keeps a component's model parameters in a name-keyed dictionary, with typed lookups and setters.
 * FindParameter, the getters and all setters match a name first as a key and then against each
 * parameter's OldName. A nested _c1af_ rebuilds a version and two or three strings either from an
 * XOR-masked gzip byte block or from a NUL-separated string. The file also holds a comparer that
 * orders scale bands by the sum of their left and right edges. It also holds a class tying a
 * component to a Modelica class name, whose properties consult
 * SharedResources.SymbolSpecification.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace FTLib
{
	/// <summary>
	/// A FTComponent extension.
	/// </summary>
	public partial class FTComponent
	{
		#region Members and members as Properties
		public class ModelParameters // the component parameters collection defined in the modelica model
		{
			public string MoName;

			/// <summary>
			/// Matches only a whole dot-separated segment of MoName, e.g. MoName "A.B.C" gives true
			/// for "B" but false for "A.B"; a null or empty MoName gives false.
			/// </summary>
			public bool _f3843_(string cls)
			{
				try
				{
					if (!string.IsNullOrEmpty(MoName))
					{
						string[] words = MoName.Split('.');
						if (words != null)
							foreach (string c in words) if (c == cls) return true;
					}
				}
				catch { }
				return false;
			}

			public ModelParameters Clone()
			{
				// The dictionary is rebuilt with each parameter's own Clone, so edits to the
				// copy's parameters leave the original alone; _f3849_ is still shared.
				ModelParameters copy = (ModelParameters)MemberwiseClone();
				if (Parameter != null)
				{
					Dictionary<string, FTKB.FTClass.FTParameter> parameters = new Dictionary<string, FTKB.FTClass.FTParameter>(Parameter.Count);
					foreach (var key in Parameter.Keys) parameters.Add(key, Parameter[key].Clone());
					copy.Parameter = parameters;
				}
				return copy;
			}

			/// <summary>
			/// A key hit wins; otherwise the first parameter whose OldName equals name is returned,
			/// in dictionary order; a null Parameter gives null.
			/// </summary>
			public FTKB.FTClass.FTParameter FindParameter(string name)
			{
				try
				{
					if (Parameter != null)
					{
						if (Parameter.ContainsKey(name)) return Parameter[name];
						foreach (FTKB.FTClass.FTParameter p in Parameter.Values)
							if (p.OldName == name) return p;
					}
				}
				catch { }
				return null;
			}

			/// <summary>
			/// Unlike FindParameter, this matches OldName only and never tries the dictionary key.
			/// </summary>
			public FTKB.FTClass.FTParameter FindByLabel(string label)
			{
				try
				{
					if (Parameter != null)
					{
						foreach (FTKB.FTClass.FTParameter p in Parameter.Values)
						{
							if (p.OldName == label) return p;
						}
					}
				}
				catch { }
				return null;
			}

			public FTKB.FTClass.FTParameter FindByShortName(string code)
			{
				try
				{
					if (Parameter != null)
					{
						foreach (FTKB.FTClass.FTParameter p in Parameter.Values)
						{
							if (p.ShortName == code) return p;
						}
					}
				}
				catch { }
				return null;
			}

			public FTKB.FTClass.FTParameter FindByAlias(string @alias)
			{
				try
				{
					if (Parameter != null)
					{
						foreach (FTKB.FTClass.FTParameter p in Parameter.Values)
						{
							if (p._f1619_ == alias) return p;
						}
					}
				}
				catch { }
				return null;
			}

			/// <summary>
			/// Returns false both for a missing or non-bool parameter and for a stored false, so
			/// callers cannot tell these apart.
			/// </summary>
			public bool GetBoolValue(string name) // fetch a boolean parameter by name
			{
				FTKB.FTClass.FTParameter p = FindParameter(name);
				if (p != null && p is FTKB.FTClass.FTParameterBool)
					return ((FTKB.FTClass.FTParameterBool)p).BoolValue;
				else
					return default(bool);
			}

			public bool GetRealValue(string name, out double val) // fetch a real parameter by name
			{
				FTKB.FTClass.FTParameter p = FindParameter(name);
				if (p != null && p is FTKB.FTClass.FTParameterReal)
				{
					// The value is taken through GetMoUnitValue, not from the display value set by
					// SetRealDisplayValue.
					val = ((FTKB.FTClass.FTParameterReal)p).GetMoUnitValue();
					return true;
				}
				else
				{
					val = 0;
					return false;
				}
			}

			public bool GetIntValue(string name, out int val) // fetch an integer parameter by name
			{
				FTKB.FTClass.FTParameter p = FindParameter(name);
				if (p != null && p is FTKB.FTClass.FTParameterInt)
				{
					val = ((FTKB.FTClass.FTParameterInt)p).IntValue;
					return true;
				}
				else if (p != null && p is FTKB.FTClass.FTParameterString)
				{
					string s = ((FTKB.FTClass.FTParameterString)p).StringValue;
					if (!string.IsNullOrEmpty(s) && p.mo_value_mapping != null && p.mo_value_mapping.ContainsKey(s))
					{
						val = p.mo_value_mapping[s];
						return true;
					}
				}
				// Reached for a missing parameter, another type, or unmapped text; val is 0 and
				// the result is false.
				val = 0;
				return false;
			}

			public string GetStringValue(string name) // fetch a string parameter by name
			{
				FTKB.FTClass.FTParameter p = FindParameter(name);
				if (p != null && p is FTKB.FTClass.FTParameterString)
					return ((FTKB.FTClass.FTParameterString)p).StringValue;
				else
					return null;
			}

			public FTKB.FTClass.FTParameterReal SetRealDisplayValue(string name, bool val, double display_value) // update a real parameter by name
			{
				if (Parameter != null)
				{
					if (Parameter.ContainsKey(name))
					{
						FTKB.FTClass.FTParameter p = Parameter[name];
						// HasDisplayValue is set on the keyed parameter even when it is not real;
						// in that case the search goes on through the OldName scan.
						p.HasDisplayValue = val; // display enable
						if (p is FTKB.FTClass.FTParameterReal)
						{
							FTKB.FTClass.FTParameterReal real = (FTKB.FTClass.FTParameterReal)p;
							real.SetDisplayValue(display_value); // display unit value
							return real;
						}
					}
					// OldName fallback; a matching non-real item also gets HasDisplayValue set and
					// the scan continues.
					foreach (FTKB.FTClass.FTParameter item in Parameter.Values)
					{
						if (item.OldName == name)
						{
							item.HasDisplayValue = val; // display enable
							if (item is FTKB.FTClass.FTParameterReal)
							{
								FTKB.FTClass.FTParameterReal real = (FTKB.FTClass.FTParameterReal)item;
								real.SetDisplayValue(display_value); // display unit value
								return real;
							}
						}
					}
				}
				return null;
			}

			public FTKB.FTClass.FTParameter SetParameterValue(string name, bool val) // update a boolean parameter by name
			{
				if (Parameter != null)
				{
					if (Parameter.ContainsKey(name))
					{
						FTKB.FTClass.FTParameter p = Parameter[name];

						if (p is FTKB.FTClass.FTParameterBool)
						{
							p.SetValue(val);
							return p;
						}
					}
					foreach (FTKB.FTClass.FTParameter item in Parameter.Values)
					{
						if (item.OldName == name)
						{
							if (item is FTKB.FTClass.FTParameterBool)
							{
								item.SetValue(val);
								return item;
							}
						}
					}
				}
				return null;
			}

			public FTKB.FTClass.FTParameter SetParameterValue(string name, int val) // update an integer parameter by name
			{
				if (Parameter != null)
				{
					if (Parameter.ContainsKey(name))
					{
						FTKB.FTClass.FTParameter p = Parameter[name];

						// Integer and real parameters both accept an int, which is passed with an
						// empty second argument; a parameter of another type is skipped and the
						// OldName scan is tried.
						if (p is FTKB.FTClass.FTParameterInt || p is FTKB.FTClass.FTParameterReal)
						{
							p.SetValue(val, @"");
							return p;
						}
					}
					foreach (FTKB.FTClass.FTParameter item in Parameter.Values)
					{
						if (item.OldName == name)
						{
							if (item is FTKB.FTClass.FTParameterInt || item is FTKB.FTClass.FTParameterReal)
							{
								item.SetValue(val, @"");
								return item;
							}
						}
					}
				}
				return null;
			}

			public FTKB.FTClass.FTParameter SetParameterValue(string name, double val) // update a real parameter by name
			{
				if (Parameter != null)
				{
					if (Parameter.ContainsKey(name))
					{
						FTKB.FTClass.FTParameter p = Parameter[name];

						// Same rule as the int overload: int and real parameters both accept a
						// double.
						if (p is FTKB.FTClass.FTParameterInt || p is FTKB.FTClass.FTParameterReal)
						{
							p.SetValue(val, @"");
							return p;
						}
					}
					foreach (FTKB.FTClass.FTParameter item in Parameter.Values)
					{
						if (item.OldName == name)
						{
							if (item is FTKB.FTClass.FTParameterInt || item is FTKB.FTClass.FTParameterReal)
							{
								item.SetValue(val, @"");
								return item;
							}
						}
					}
				}
				return null;
			}

			public FTKB.FTClass.FTParameter SetParameterValue(string name, string val) // update a string parameter by name
			{
				if (Parameter != null)
				{
					if (Parameter.ContainsKey(name))
					{
						FTKB.FTClass.FTParameter p = Parameter[name];

						// Only string parameters are set; null is returned when neither the key
						// nor an OldName matches one.
						if (p is FTKB.FTClass.FTParameterString)
						{
							p.SetValue(val, @"");
							return p;
						}
					}

					foreach (FTKB.FTClass.FTParameter item in Parameter.Values)
					{
						if (item.OldName == name)
						{
							if (item is FTKB.FTClass.FTParameterString)
							{
								item.SetValue(val, "");
								return item;
							}
						}
					}
				}
				return null;
			}

			public bool _f1582_ = false;
			public bool _f3844_ = true;
			public bool _f1584_ = true;
			/// <summary>
			/// Null until assigned; every lookup and setter treats null as having no parameters.
			/// </summary>
			public Dictionary<string, FTKB.FTClass.FTParameter> Parameter = null;
			public FTComponent.ModelParameters._c1af_ _f3849_ = null;

			public class _c1af_
			{
				public int version;
				public string _f3845_;
				public string _f3846_;
				public string _f3847_;
				public byte[] binary;

				public _c1af_(byte[] ori_bytes, int v)
				{
					try
					{
						// The copy keeps ori_bytes unchanged, so binary below holds the
						// still-masked input.
						byte[] bytes = (byte[])ori_bytes.Clone();
						int len = bytes.Length;
						// The mask depends on the array length, so a block of another length is
						// unmasked differently; fewer than 9 bytes throws, and the catch resets
						// the fields.
						bytes[0] ^= (byte)(len % 255);
						bytes[1] ^= (byte)(len * 2 % 255);
						bytes[2] ^= (byte)(len * 3 % 255);
						bytes[3] ^= 125;
						bytes[4] ^= 200;
						bytes[8] ^= 88;
						for (int i = 9; i < len; i++)
							bytes[i] ^= (byte)(len * i % 255);

						using (MemoryStream input = new MemoryStream(bytes))
						using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress, false))
						using (MemoryStream output = new MemoryStream())
						{
							zip.CopyTo(output);
							// The unzipped UTF-8 text is split on NUL characters; at least two
							// parts set the two strings, the version and binary, and a third part
							// also sets _f3847_.
							string[] parts = Encoding.UTF8.GetString(output.ToArray()).Split('\0');
							if (parts.Length > 1)
							{
								_f3845_ = parts[0];
								_f3846_ = parts[1];
								version = v;
								binary = ori_bytes;
							}
							if (parts.Length > 2)
							{
								_f3847_ = parts[2];
							}
						}
					}
					catch
					{
						version = 0;
						_f3845_ = _f3846_ = null;
						binary = null;
					}
				}

				public _c1af_(string embed_str)
				{
					try
					{
						if (!string.IsNullOrEmpty(embed_str))
						{
							string[] parts = embed_str.Split('\0');
							// Only exactly three parts are used: a version number, then the two
							// strings; binary stays null here, and a version that is not an
							// integer ends in the catch.
							if (parts.Length == 3)
							{
								version = int.Parse(parts[0]);
								_f3845_ = parts[1];
								_f3846_ = parts[2];
							}
						}
					}
					catch
					{
						version = 0;
						_f3845_ = _f3846_ = null;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Compares the layout surfaces of the geometry of two terminals and returns an integer representing which one is furthest left
		/// If the first geometry is furthest left a negative value is returned
		/// ElseIf the second geometry is furthest left a positive value is returned
		/// ElseIf the geometries are at the same position (sum of each geometries left and right position is the same) a value of 0 is retuned.
		/// </summary>
		public class ScaleBandCenterComparer : IComparer<FTComponent.SecondLengthScaleBand>
		{
			public int Compare(FTComponent.SecondLengthScaleBand a, FTComponent.SecondLengthScaleBand b)
			{
				// Compares left plus right, which orders bands by their centre, e.g. a (0,10) has
				// sum 10 and b (4,8) has sum 12, so the result is -1.
				int c = System.Math.Sign((a.left + a.right) - (b.left + b.right));
				return c;
			}
		}

		#region class MORelationship (struct)
		public class MORelationship
		{
			#region Methods
			#endregion

			#region Members and members as Properties
			public string mo_class;	// modelica class name

			public bool manually_selected = false; // was manually selected in the KB or custom symbol editor
			public bool is_super_class = false; // is a super class, maybe not used anymore

			public bool _f3878_;
			public bool has_kb_relationships // does it have relationships declared in the KB
			{
				get
				{
					try
					{
						// The class name is upper-cased for the lookup; the result is true only
						// when an entry exists and its _f3d3a_ is non-null.
						if (mo_class != null && SharedResources.SymbolSpecification != null && SharedResources.SymbolSpecification.ContainsKey(mo_class.ToUpper()))
						{
							SymbolSpec ss = SharedResources.SymbolSpecification[mo_class.ToUpper()];
							if (ss._f3d3a_ != null) return true;
							return false;
						}
					}
					catch { }
					return false;
				}
			}

			public bool user_placed
			{
				get
				{
					try
					{
						// True for a manual selection, or for the one class name compared here
						// literally and case-sensitively.
						return manually_selected || (mo_class != null && mo_class == @"solenoid-coil");
					}
					catch
					{
						return false;
					}
				}
			} // is (partially) placed by the user
			public List<SymbolRequirement> symbol_requirements; // list of relationships

			/// <summary>
			/// Shallow copy: the relationship list symbol_requirements is shared with the original.
			/// </summary>
			public FTComponent.MORelationship Clone()
			{
				FTComponent.MORelationship copy = (FTComponent.MORelationship)MemberwiseClone();
				return copy;
			}

			#endregion
		}
		#endregion
	}
}
