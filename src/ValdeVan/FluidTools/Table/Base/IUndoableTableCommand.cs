/*
 * Extends ITableCommand with Undo, for commands that can be reversed.
 */
using ValdeVan.FluidTools.Table.Base;

namespace ValdeVan.FluidTools.Table.Base
{

    public interface IUndoableTableCommand : ITableCommand
    {
        void Undo();
    }
}
