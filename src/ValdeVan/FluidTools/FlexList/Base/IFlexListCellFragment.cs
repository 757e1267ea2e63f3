/*
 * Declares an internal cell fragment that evaluates into a result passed by ref and exposes its
 * sub-fragments.
 */
namespace ValdeVan.FluidTools.FlexList.Base
{
    using ValdeVan.FluidTools.FlexList.Base;

    internal interface IFlexListCellFragment
    {
        void Evaluate(FlexListCellFragmentEvaluationParameters param, ref FlexListCellFragmentEvaluationResult result);

        System.Collections.Generic.IEnumerable<IFlexListCellFragment> SubFragments { get; }
    }
}
