/*
 * Outcome of a table operation: Success is zero, and each failure reason is nonzero.
 */
namespace ValdeVan.FluidTools.Table.Base
{
    public enum TableOperationResult
    {
        Success = 0,
        InvalidArguments,
        InvalidInsertionPosition,
        NotEnoughSpaceAtTarget,
        NotPossibleWithMergedCells
    };
}
