/*
 * A literal-text fragment. Evaluation appends Text as a property value, and the fragment reports
 * itself as its own single sub-fragment. Empty is the shared instance the parser returns for empty
 * or unmatched text.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValdeVan.FluidTools.FlexList.Base
{
	internal class FlexListCellFragmentFixedText : IFlexListCellFragment
	{
		#region Member constants

		public static readonly FlexListCellFragmentFixedText Empty = new FlexListCellFragmentFixedText("");

		#endregion

		#region Accessors

		public string Text { get; set; }

		#endregion

		#region Constructors

		public FlexListCellFragmentFixedText(string text)
		{
			Text = text;
		}

		#endregion

		#region Public methods

		public void Evaluate(FlexListCellFragmentEvaluationParameters param, ref FlexListCellFragmentEvaluationResult result)
		{
			result.Append(FlexListPropertyValue.Create(Text));
		}

		public IEnumerable<IFlexListCellFragment> SubFragments
		{
			get
			{
				// Yielding itself lets the parser add this fragment directly when flattening.
				yield return this;
			}
		}

		#endregion

		#region Overridden methods

		public override string ToString()
		{
			return string.Format("FixedText'{0}'", Text ?? "null");
		}

		#endregion
	}
}
