/*
 * Declares a manager that executes commands, raises CommandExecuted, and offers undo and redo,
 * each with a check for whether it is possible.
 */
using System;
using ValdeVan.FluidTools.Table.Base;

namespace ValdeVan.FluidTools.Table.Base
{
    public interface ITableCommandManager
    {
        event EventHandler CommandExecuted;
        void ExecuteCommand(ITableCommand command);
        void Undo();
        void Redo();        
        bool CanUndo();
        bool CanRedo();        
    }
}
