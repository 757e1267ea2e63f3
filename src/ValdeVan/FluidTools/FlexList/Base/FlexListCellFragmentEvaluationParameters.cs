/*
 * Carries the row's objects, the current object index, view columns, a flag and a language into
 * fragment evaluation.
 */
namespace ValdeVan.FluidTools.FlexList.Base
{
	internal class FlexListCellFragmentEvaluationParameters
	{
		#region Accessors

		public IFlexListObject[] Objects { get; set; }

		public int ObjectIndex { get; set; }
		public Table.Base.ColumnCollection ViewColumns { get; set; }
		public bool Flag { get; set; }
		public string Language { get; set; }

		#endregion
	}
}
