/*
 * Holds the base class the program's test classes share and the tests of its basic jobs through
 * MainForm's static helpers. ProgramFolderTests gives each test instance a temp folder made before
 * Program.Start runs and deleted with all its contents on Dispose. StartTests builds its circuits
 * with SmallCircuit, then saves, opens, exports, checks, lists, copies or edits them and compares
 * counts or contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FluidTools;
using FTLib;
using Xunit;

namespace FluidTools.Tests.Start
{
    /// <summary>
    /// What the program's tests share: the program started as Main starts it, and a folder of their own
    /// for the files they write.
    /// </summary>
    public abstract class ProgramFolderTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test and each gets a fresh Guid, so no two tests share a
        /// folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ft-" + Guid.NewGuid().ToString("N"));

        protected ProgramFolderTests()
        {
            Directory.CreateDirectory(folder);
            // Started again for every test, from the test assembly's folder.
            Program.Start(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// The recursive delete removes every file the test wrote through FileIn.
        /// </summary>
        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Only joins the name to the folder; nothing is created.
        /// </summary>
        protected string FileIn(string name) => Path.Combine(folder, name);
    }

    /// <summary>The program's jobs through its own joins to the library, on its own data files.</summary>
    public class StartTests : ProgramFolderTests
    {
        /// <summary>Two pneumatic junctions joined by one line.</summary>
        private static FTCircuit SmallCircuit()
        {
            var circuit = new FTCircuit(Program.Kb);
            FTComponent a = circuit.AddJunction(FTObject.Domain.Pneumatic, 10, 10, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null);
            FTComponent b = circuit.AddJunction(FTObject.Domain.Pneumatic, 60, 10, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null);
            // The line from (0,0) to (50,0) spans the 50 between the junctions.
            a.GetAllConnectors()[0].Connect(b.GetAllConnectors()[0], new[] { new PointD(0, 0), new PointD(50, 0) }, false, false);
            return circuit;
        }

        [Fact]
        public void StartLoadsSettingsAndKnowledgeBase()
        {
            Assert.NotNull(Program.Kb);
            // After Start, a FluidTools.fdcfg settings file is in the user data folder.
            Assert.True(File.Exists(Path.Combine(SharedResources.UserDataPath, "FluidTools.fdcfg")));
        }

        [Fact]
        public void CircuitIsSavedAndOpenedAgainPlainAndEncrypted()
        {
            FTCircuit circuit = SmallCircuit();
            // A null password saves the circuit plain.
            Assert.True(MainForm.SaveCircuit(circuit, FileIn("a.circ"), null));
            Assert.Equal(circuit.Components.Count, MainForm.OpenCircuit(FileIn("a.circ"), null).Components.Count);
            Assert.True(MainForm.SaveCircuit(circuit, FileIn("b.circ"), "secret"));
            // OpenCircuit asks for the password through the callback, given the xml and file; it
            // returns the one used when saving.
            Assert.Equal(circuit.Components.Count, MainForm.OpenCircuit(FileIn("b.circ"), (xml, file) => "secret").Components.Count);
            File.WriteAllText(FileIn("bad.circ"), "no circuit");
            // Text that is no circuit makes OpenCircuit return null rather than throw.
            Assert.Null(MainForm.OpenCircuit(FileIn("bad.circ"), null));
        }

        [Fact]
        public void PdfExportWritesADocument()
        {
            Assert.True(MainForm.ExportPdf(SmallCircuit(), FileIn("a.pdf")));
            // A PDF file begins with the "%PDF" header.
            Assert.StartsWith("%PDF", File.ReadAllText(FileIn("a.pdf")));
        }

        [Fact]
        public void CheckFindsADuplicateDesignation()
        {
            FTCircuit circuit = SmallCircuit();
            foreach (FTComponent component in circuit.Components)
                component.designation = "1V1";
            List<string> found = MainForm.CheckCircuit(circuit, MainForm.DataFile("kb", "rules.xml"));
            // One summary entry gives the count of duplicated labels, here 2.
            Assert.Contains("~MessageDrawingWarningDuplicatedIdentificationLabels: 2", found);
            // Besides it, one "Duplicate designation" entry per part bearing 1V1.
            Assert.Equal(2, found.Count(f => f.StartsWith("Duplicate designation")));
        }

        [Fact]
        public void PartsListHasARowForTheLine()
        {
            FTCircuit circuit = SmallCircuit();
            var table = MainForm.PartsList(new FTProject(new FTTreeNode(null) { Circuits = new List<FTCircuit> { circuit } }), circuit, MainForm.DataFile("lst", "partslist.fdrpt")).Table;
            // Exactly one row after the position row index: the line, not the two junctions.
            Assert.Equal(1, table.Rows.Count - table.GetPositionRowIndex());
            // Column 2 of the last row names the line's kind.
            Assert.Equal("pneumatic-line", table.GetMainCell(table.Rows.Count - 1, 2).Content);
        }

        [Fact]
        public void ProjectTreeShowsBothCircuits()
        {
            // Both circuits sit in the one root node.
            var project = new FTProject(new FTTreeNode(null) { text = "P", Circuits = new List<FTCircuit> { SmallCircuit(), SmallCircuit() } }) { _f1de1_ = true };
            Assert.True(MainForm.SaveProject(project, FileIn("p.fdprj")));
            // The opened tree shows one node per circuit.
            Assert.Equal(2, MainForm.ProjectTree(MainForm.OpenProject(FileIn("p.fdprj"), null)._f4252_).Nodes.Count);
        }

        [Fact]
        public void CopyThenPasteBringsTheComponentsBack()
        {
            FTCircuit circuit = SmallCircuit();
            System.Windows.Forms.Clipboard.SetDataObject(MainForm.Copy(circuit));
            var target = new FTCircuit(Program.Kb);
            // Paste reads what Copy put on the clipboard into an empty circuit.
            MainForm.Paste(target);
            Assert.Equal(circuit.Components.Count, target.Components.Count);
        }

        [Fact]
        public void InsertIsUndoneAndRedone()
        {
            FTCircuit circuit = SmallCircuit();
            int count = circuit.Components.Count;
            // Edit runs the insertion so Undo and Redo can act on it.
            MainForm.Edit(circuit, () => circuit.AddJunction(FTObject.Domain.Pneumatic, 90, 10, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null));
            Assert.Equal(count + 1, circuit.Components.Count);
            // Undo removes the added junction.
            MainForm.Undo(circuit);
            Assert.Equal(count, circuit.Components.Count);
            // Redo brings it back.
            MainForm.Redo(circuit);
            Assert.Equal(count + 1, circuit.Components.Count);
        }
    }
}
