/*
 * Exercises a circuit's undo history and the batch numbering of inserted components. The undo test
 * shows the call order the history needs: BackupForUndo takes a snapshot, the change is made, then
 * RecordUndoState commits it under an operation name. RestoreLevel and RedoLevel then move between
 * levels, returning the level reached or -1. The two _f2f14_ tests run a batch over a
 * ComponentList with different flags and check the designations it leaves.
 */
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
            // Recording after the snapshot returns 1, and the name passed is read back at index 0.
            Assert.Equal(1, circ.RecordUndoState("Add", true));
            Assert.Equal("Add", circ.GetOperationName(0));
            Assert.Equal(2, circ.Components.Count);

            // RestoreLevel(0) returns 0 and puts back the state from before A1 was added.
            Assert.Equal(0, circ.RestoreLevel(0));               // undo
            Assert.Single(circ.Components);
            Assert.Equal("P1", circ.Components[0].designation);

            Assert.Equal(1, circ.RedoLevel(1));                  // redo
            Assert.Equal(2, circ.Components.Count);
            Assert.Equal(-1, circ.RedoLevel(2));                 // nothing further to redo

            // a new change after an undo drops the redo branch
            circ.RestoreLevel(0);
            // After going back to level 0, the new backup and record reuse level 1 for Delete, so
            // the old redo is gone.
            circ.BackupForUndo(true);
            circ.Components.Clear();
            Assert.Equal(1, circ.RecordUndoState("Delete", true));
            Assert.Equal(-1, circ.RedoLevel(2));
            Assert.Empty(circ.Components);
        }

        [Fact]
        public void InsertedComponentsAreMarkedWhenOneHasAnEmptyDetailedDesignation()
        {
            // Marking on, auto designation off: the designated part without a detailed designation is
            // marked "?", and the batch goes on to mark the free part after it.
            var circ = new FTCircuit((FTKB)null);
            var designated = FTLibTestData.Component("K1", "relay");
            designated._f340c_.blueprint_object = true;
            var free = FTLibTestData.Component("K2", "relay");
            // The global option is switched on only around the batch and set back to false in
            // finally, even if the batch throws.
            global::FTLib.Options.Settings.AddQuotationMarkForFreeInput.Value = true;
            try
            {
                // The second argument is the only true flag in this call.
                circ._f2f14_(new FTCircuit.ComponentList<FTComponent> { designated, free }, true, false, false, false, false, null, false);
            }
            finally
            {
                global::FTLib.Options.Settings.AddQuotationMarkForFreeInput.Value = false;
            }
            Assert.StartsWith("?", designated._f340c_.cm_id);
            Assert.Equal("?K2", free.designation);
        }

        [Fact]
        public void PartUnderAnOwnerInTheSameBatchIsNumberedFirstWhenNumbersComeFirst()
        {
            var circ = new FTCircuit((FTKB)null);
            // The format uses %CM% for all three patterns; the boolean flags are given as they
            // stand.
            circ._f2d23_ = new DesignationFormat("%CM%", "%CM%", "%CM%", false, false, true, false, true);
            var owner = FTLibTestData.Component("K1", "relay");
            var part = FTLibTestData.Component("K", "relay");
            part._f340c_.blueprint_object = true;
            part._f340c_.cm_id = "K";
            // designation_id ties the part to the owner, which is in the same batch.
            part._f340c_.designation_id = owner.ID;
            // Here the third argument is the only true flag; the part's cm_id K must come out as
            // 1K, with the number before the letter.
            circ._f2f14_(new FTCircuit.ComponentList<FTComponent> { owner, part }, false, true, false, false, false, null, false);
            Assert.Equal("1K", part._f340c_.cm_id);
        }
    }
}
