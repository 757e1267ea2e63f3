using System;

namespace FTLib
{
	/// <summary>
	/// FTComponent extension
	/// Handle jump or goto links.
	/// </summary>
	public partial class FTComponent
	{
		#region Class
		/// <summary>
		/// One jump-link menu entry: link target type, object string and action. The action alone
		/// decides the menu text.
		/// </summary>
		public class JumpLink
		{
			public _f387c_ _f387e_;
			public string obj;
			public _f387d_ _f51c_;

			public JumpLink(_f387c_ t, string o, _f387d_ a)
			{
				_f387e_ = t;
				_f51c_ = a;
				obj = o;
			}

			public enum _f387c_
			{
				None = 0,
				_e194_,
				_e195_,
				_e196_,
				_e197_,
				_e198_
			}

			public enum _f387d_
			{
				None = 0,
				_e199_,
				_e19a_,
				_e19b_,
				_e19c_,
				_e19d_
			}

			/// <summary>
			/// Actions without a label, including None, give an empty string.
			/// </summary>
			public override string ToString()
			{
				switch (_f51c_)
				{
					case _f387d_._e199_:
						return @"Goto Object";
					case _f387d_._e19a_:
						return @"Goto Page";
					case _f387d_._e19b_:
						return @"Object Properties...";
					case _f387d_._e19c_:
						return @"Page Properties...";
					case _f387d_._e19d_:
						return @"Display Tool Tip";
				}
				return @"";
			}
		}
		#endregion
	}
}
