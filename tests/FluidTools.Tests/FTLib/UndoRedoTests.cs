using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    public class UndoRedoTests
    {
        [Fact]
        public void RecordedChangeIsUndoneAndRedone()
        {
            var circ = new FTCircuit((FTKB)null);
            circ.Components.Add(FTLibTestData.Component("P1", "pump", "P"));
            // nothing pending: nothing is recorded
            Assert.Equal(-1, circ.RecordUndoState("Add", true));

            circ.BackupForUndo(true);                                   // snapshot before the change
            circ.Components.Add(FTLibTestData.Component("A1", "cyl", "A"));
            // The first recorded change gives 1, and its name is kept at index 0.
            Assert.Equal(1, circ.RecordUndoState("Add", true));
            Assert.Equal("Add", circ.GetOperationName(0));
            Assert.Equal(2, circ.Components.Count);

            // Restoring level 0 returns the circuit to its single pump.
            Assert.Equal(0, circ.RestoreLevel(0));               // undo
            Assert.Single(circ.Components);
            Assert.Equal("P1", circ.Components[0].designation);

            // Redoing level 1 returns 1 and brings both components back.
            Assert.Equal(1, circ.RedoLevel(1));                  // redo
            Assert.Equal(2, circ.Components.Count);
            Assert.Equal(-1, circ.RedoLevel(2));                 // nothing further to redo

            // a new change after an undo drops the redo branch
            circ.RestoreLevel(0);
            circ.BackupForUndo(true);
            circ.Components.Clear();
            Assert.Equal(1, circ.RecordUndoState("Delete", true));
            // The earlier level 2 is gone after the new change.
            Assert.Equal(-1, circ.RedoLevel(2));
            Assert.Empty(circ.Components);
        }
    }
}
