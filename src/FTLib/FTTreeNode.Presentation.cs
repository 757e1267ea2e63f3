namespace FTLib
{
	// Member of FTTreeNode that FTIdentCode.AssembleAndExport's GetIdentCodePDF / GetIdentCodeProject call on the
	// project's root folder before the template text is built, and the first commit does not hold.
	// Needs FTTreeNode to be partial.
	public partial class FTTreeNode
	{
		/// <summary>
		/// Called on the root folder before a presentation's template text is built. Neither its
		/// body nor any other use is in the first commit, so it does nothing.
		/// </summary>
		public void _f4251_()
		{
		}
	}
}
