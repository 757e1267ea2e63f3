/*
 * Declares a nested data holder with an integer count and two string fields, and no behaviour of
 * its own.
 */
namespace FTLib
{
	/// <summary>
	/// FTComponent extension
	/// </summary>
	public partial class FTComponent : FTObject
	{
		#region Class
		public class _c1b2_
		{
			public int count;
			public string sym_name,_f387f_;
		}
		#endregion
	}
}
