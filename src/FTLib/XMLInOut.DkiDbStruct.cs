/*
 * Keeps a record with part number, price and designation fields, in which several text properties
 * also store an uppercase copy and a copy without '-' and '/' for matching. The same file pairs
 * such a record with symbol mappings and component lists, turns added counts into a percentage
 * across threads, and models a tree of parameter groups. The derived copies change only when their
 * setter runs, and Init resets strings to "" and prices, counts and colors to fixed values.
 * XMLGroupInOut looks up parameters in its own group and then through its parent chain, and
 * searches its children depth first.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;


namespace FTLib
{
    using FTCircuitComponent = FTComponentLibrary.FTCircuitComponent;
    using FTCircuitComponentParameter = FTComponentLibrary.FTCircuitComponent.FTCircuitComponentParameter;
	public partial class XMLInOut
	{
		public partial class DkiDbStruct
		{
			/// <summary>
			/// A holder for four strings. ToString shows only _f4875_, and Clone makes a member
			/// copy; because strings are immutable, that copy is independent.
			/// </summary>
			public class _c274_
			{
				public string _f4874_;
                public string _f4875_;
                
				public _c274_()
				{
				}

				public _c274_(string key, string name, string ident1, string ident2)
				{
					_f4874_ = key;
					_f4875_ = name;
					this.ident1 = ident1;
					this.ident2 = ident2;
				}

				public override string ToString()
				{
					return _f4875_;
				}

				public _c274_ Clone()
				{
					return (_c274_)MemberwiseClone();
				}

				public string ident1;

				public string ident2;
			}

			/// <summary>
			/// _f487a_ keeps the value as given, and _f487b_ keeps an uppercase copy in the current
			/// culture, which _f487d_ returns. On null only _f487a_ changes, so _f487b_ keeps its
			/// earlier text.
			/// </summary>
			public string _f487c_
            {
                get
                {
                    return _f487a_;
                }
                set
                {
					_f487a_ = value;
					if (value != null)
						_f487b_ = value.ToUpper();
				}
            }
            public string _f487d_
            {
                get
                {
                    return _f487b_;
                }
            }

            private string _f4878_ = null;
			/// <summary>
			/// A null value clears both derived forms. Otherwise _f1e38_ returns the invariant
			/// uppercase text and _f4882_ returns the stripped form.
			/// </summary>
			public string sym
            {
                get
                {
                    return _f487e_;
                }
                set
                {
					_f487e_ = value;
					if (_f487e_ == null)
						_f4880_ = _f4881_ = null;
					else
					{
						_f4880_ = value.ToUpperInvariant();
						// The stripped form is stored only when '-' or '/' occurs, so "AB-1"
						// yields "AB1", while for "AB1" the stripped getter returns null.
						if (_f4880_.IndexOfAny(@"-/".ToCharArray()) >= 0)
							_f4881_ = _f4880_.Replace("-", "").Replace("/", "");
						else
							_f4881_ = null;
					}
                }
            }
			/// <summary>
			/// Passing true returns sym and passing false returns _f487c_. Both are the values as
			/// stored, not the uppercase copies.
			/// </summary>
			public string _f487f_(bool dki)
			{
				return dki ? sym : _f487c_;
			}
			public string _f1e38_
            {
                get
                {
                    return _f4880_;
                }
            }
			private string _f4881_ = null;
			public string _f4882_
			{
				get
				{
					return _f4881_;
				}
			}
			private string _f488d_ = null;
			/// <summary>
			/// This uses the same rule as sym, read through _f488c_ and _f488e_. For example,
			/// "ab/2" gives "AB/2" and "AB2". There is no null branch, so ToUpperInvariant is
			/// called on the value directly.
			/// </summary>
			public string type
            {
                get
                {
                    return _f3937_;
                }
                set
                {
					_f3937_ = value;
					_f488b_ = value.ToUpperInvariant();
					if (_f488b_.IndexOfAny("-/".ToCharArray()) >= 0)
						_f488d_ = _f488b_.Replace("-", "").Replace("/", "");
					else
						_f488d_ = null;
				}
            }
			public string _f488c_
            {
                get
                {
                    return _f488b_;
                }
            }
			public string _f488e_
            {
                get
                {
                    return _f488d_;
                }
            }
			/// <summary>
			/// The text copy uses the current culture's default double formatting, so 1.5 reads
			/// "1,5" under a culture with a decimal comma. packaging_unit_text only changes through
			/// this setter.
			/// </summary>
			public double packaging_unit
            {
                get
                {
                    return _f488f_;
                }
                set
                {
					_f488f_ = value;
					_f4890_ = value.ToString();
				}
            }
			public string packaging_unit_text
			{
				get
				{
					return _f4890_;
				}
			}
			private string _f4895_ = null;
			/// <summary>
			/// The uppercase and stripped forms are read through _f4894_ and _f4896_, with the same
			/// rule as type.
			/// </summary>
			public string article_designation
            {
                get
                {
                    return _f4892_;
                }
                set
                {
					_f4892_ = value;
					_f4893_ = value.ToUpperInvariant();
					if (_f4893_.IndexOfAny("-/".ToCharArray()) >= 0)
						_f4895_ = _f4893_.Replace("-", "").Replace("/", "");
					else
						_f4895_ = null;
				}
            }
			public string _f4894_
            {
                get
                {
                    return _f4893_;
                }
            }
			public string _f4896_
            {
                get
                {
                    return _f4895_;
                }
            }
			private string _f489a_ = null;
			/// <summary>
			/// The uppercase and stripped forms are read through _f4899_ and _f489b_, with the same
			/// rule as type.
			/// </summary>
			public string other_info
            {
                get
                {
                    return _f4897_;
                }
                set
                {
					_f4897_ = value;
					_f4898_ = value.ToUpperInvariant();
					if (_f4898_.IndexOfAny("-/".ToCharArray()) >= 0)
						_f489a_ = _f4898_.Replace("-", "").Replace("/", "");
					else
						_f489a_ = null;
				}
            }
			public string _f4899_
            {
                get
                {
                    return _f4898_;
                }
            }
			public string _f489b_
            {
                get
                {
                    return _f489a_;
                }
            }
			public bool _f1898_ = true;

			public void Init()
            {
				// The chained assignment runs right to left, so every listed member ends up as ""
				// and the setters of sym, type, article_designation and other_info also set their uppercase
				// copies to "".
				partno = sym = _f4885_ = _f4886_ = _f488a_ = type = article_designation = other_info = quantity_unit = _f18c8_ = ident1 = ident2 = _f48a1_ = info_id_s = "";
				_f16f7_ = null;
				_f1e91_ = true;
				list_price = -1;
				_f489f_ = 0;
				_f489d_ = 1;
				// Setting this through the property also sets packaging_unit_text to "1".
				packaging_unit = 1;
				subset_ids = null;
				image = null;
				accessory_part_nos = null;
				_f1e99_ = null;
				// The nested assignment gives color, _f2dd5_, color_s and bg_color_s the same
				// Color.Transparent value.
				color = (_f2dd5_ = (color_s = (bg_color_s = Color.Transparent)));
			}

            /// <summary>
            /// This is a shallow copy, so any member holding an object or a collection is shared
            /// with the source rather than duplicated.
            /// </summary>
            public DkiDbStruct Clone()
            {
				return (DkiDbStruct)MemberwiseClone();
            }
        }

        #region struct

		/// <summary>
		/// Pairs one DkiDbStruct with the _c276_ entries found for it, each holding a mapping entry
		/// and a component list. Both constructors start count at 1.
		/// </summary>
		public class _c275_{
			public DkiDbStruct DkiDbStruct = null;
			public List<_c276_> Symbols = new List<_c276_>();
			public uint count = 0;

			public class _c276_
			{
				public FTCircuit.ComponentList<FTComponent> _f48a2_ = null;//componnet
				public SharedResources.PartNoMapping.MappingEntry _c195_ = null;//symbol

				public _c276_(SharedResources.PartNoMapping.MappingEntry part_map_x, FTCircuit.ComponentList<FTComponent> component = null)
                {
					_c195_ = part_map_x;
					_f48a2_ = component;
				}
            }
			public _c275_(DkiDbStruct dki_db_struct, SharedResources.PartNoMapping.MappingEntry part_map_x = null, FTCircuit.ComponentList<FTComponent> component = null)
			{
				this.DkiDbStruct = dki_db_struct;
				
				// An entry is added only when both the mapping and the component list are given.
				// If either is missing, Symbols stays empty while count is still 1.
				if (part_map_x != null && component != null)
					Symbols.Add(new _c276_(part_map_x, component));

				count = 1;
			}
			public _c275_(DkiDbStruct dki_db_struct, List<_c276_> symbols)
			{
				this.DkiDbStruct = dki_db_struct;
				// The caller's list is stored, not copied, so later changes to that list show up
				// in Symbols.
				Symbols = symbols;

				count = 1;
			}

            public override string ToString()
			{
				// For example, partno "X1" with two entries gives "X1 2". With no record or an
				// empty partno, the result is the base type name.
				return DkiDbStruct != null && !string.IsNullOrEmpty(DkiDbStruct.partno) ?
					DkiDbStruct.partno + " " + Symbols.Count :
					base.ToString();
			}
		}
        #endregion

        #region 1 Viewer

		/// <summary>
		/// _f4914_ is the total, _f4915_ is the running sum and _f4916_ is the last percentage
		/// computed.
		/// </summary>
		public class ProgressCounter
		{
			public int _f4914_;
			public int _f4915_;
			public int _f4916_;

			public ProgressCounter(int total)
			{
				_f4914_ = total;
			}
			public int Add(int c, out bool refresh)
			{
				refresh = false;
				// The lock makes adding, computing the percentage and comparing it a single step
				// when several threads report. For example, with a total of 200, a sum of 3 gives
				// 1%, and adding 1 gives 4*100/200 = 2% with refresh true. A total of 0 throws
				// DivideByZeroException in integer division.
				lock (this)
				{
					_f4915_ += c;
					int n = (_f4915_ * 100) / _f4914_;
					if (_f4916_ != n)
						refresh = true;
					_f4916_ = n;
					return n;
				}
			}
		}

		#endregion
		#region 2 Search

		private partial class XMLGroupInOut
        {
            public string name;
            public string _f1f29_, _f1cae_;
            public XMLGroupInOut _f3c23_ = null;
            public List<XMLGroupInOut> _f497f_ = new List<XMLGroupInOut>();
            public List<FTCircuitComponentParameter> _f49d8_ = new List<FTCircuitComponentParameter>();

			ArrayList _f4980_ = new ArrayList();
			public XMLGroupInOut()
			{
				string[] names = { "WindowNo", "IconText", "MoName", "help_index", "display_name", "display_name_e"
						, "editable", "all_trans", "all_visual_params", "bitmap", "index_name" };
				_f4980_.AddRange(names);
			}

			/// <summary>
			/// Returns int_value of the first parameter with that name in this group only, or 0
			/// when none matches. A missing parameter and a stored 0 therefore look the same.
			/// </summary>
			private int getIntValue(string paramName)
			{
				foreach (FTCircuitComponentParameter b in _f49d8_)
				{
					if (b.name == paramName)
						return b.int_value;
				}
				return 0;
			}

			/// <summary>
			/// Reads element n of the first matching parameter's values and returns 0 for an index
			/// outside the list or a missing name. The break means later parameters with the same
			/// name are never tried.
			/// </summary>
			private int getIntValue(string paramName, int n)
			{
				foreach (FTCircuitComponentParameter b in _f49d8_)
				{
					if (b.name == paramName)
					{
						if (n >= 0 && n < b.values.Count)
							return (int)b.values[n];
						break;
					}
				}
				return 0;
			}

			/// <summary>
			/// Returns the number of values of the first matching parameter, or 0 when no parameter
			/// has that name.
			/// </summary>
			private int getCounter(string paramName)
			{
				foreach (FTCircuitComponentParameter b in _f49d8_)
				{
					if (b.name == paramName)
						return b.values.Count;
				}
				return 0;
			}

			/// <summary>
			/// Searches descendants depth first in pre-order, but not this group itself. A match
			/// inside the first child's subtree wins over a same-named later child.
			/// </summary>
			public XMLGroupInOut _f4983_(string childName)
			{
				if (_f497f_.Count > 0)
				{
					foreach (XMLInOut.XMLGroupInOut child in _f497f_)
					{
						if (child.name == childName)
							return child;
						XMLInOut.XMLGroupInOut found = child._f4983_(childName);
						if (found != null)
							return found;
					}
				}
				return null;
			}

			/// <summary>
			/// Looks through local parameters first and then recurses through _f3c23_, so a group's
			/// parameter hides a same-named one in any ancestor. It returns null once the root is
			/// passed without a match.
			/// </summary>
			private FTCircuitComponentParameter getParameter(string paramName)
			{
				foreach (FTCircuitComponentParameter param in _f49d8_)
				{
					if (paramName == param.name)
						return param;
				}
				if (_f3c23_ != null)
					return _f3c23_.getParameter(paramName);
				return null;
			}
		}
		
		#endregion
	}
}
