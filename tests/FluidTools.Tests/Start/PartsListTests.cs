/*
 * Checks position numbers in the parts list MainForm.PartsList builds from the report file
 * lst/partslist.fdrpt. FourParts makes the parts, ProjectOf wraps a circuit in a one-node project,
 * and Numbers reads each list row as designation to position number. The tests compare those
 * numbers before and after saving and opening a circuit or a project, and after a part is added.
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
    /// <summary>Tools > Parts list: position numbers per product, kept by the project and the circuit file.</summary>
    public class PartsListTests : ProgramFolderTests
    {
        /// <summary>Four parts for the parts list; -V1 and -V3 have one part number.</summary>
        private static FTCircuit FourParts()
        {
            var circuit = new FTCircuit(Program.Kb);
            string[] partNumbers = { "P1", "P2", "P1", "P0" };
            for (int i = 0; i < partNumbers.Length; i++)
            {
                // display_in_parts_lists puts each part in the list; designations run -V1 to -V4.
                var part = new FTComponent(FTObject.ObjectType.Component) { designation = "-V" + (i + 1), display_in_parts_lists = true };
                // Parts at x 20, 60, 100 and 140, each 20 by 20, so none overlap.
                part.GraphProps.origin = new PointD(20 + 40 * i, 20);
                part.GraphProps.extent = new SizeD(20, 20);
                // Part number and supplier S are stored as DKI attributes, read when the list is
                // built.
                part.DKI.SetAttribute(FTConst.DKIPartNumber, FTConst.DKIPartNumber, partNumbers[i], "");
                part.DKI.SetAttribute(FTConst.DKISupplier, FTConst.DKISupplier, "S", "");
                circuit.Components.Add(part);
            }
            return circuit;
        }

        /// <summary>Designation to position number, as the list shows them.</summary>
        private static Dictionary<string, string> Numbers(FTProject project, FTCircuit circuit)
        {
            var table = MainForm.PartsList(project, circuit, MainForm.DataFile("lst", "partslist.fdrpt")).Table;
            // Rows before GetPositionRowIndex are skipped; column 1 is the key and column 0 the
            // number, and ToDictionary throws if a designation appears twice.
            return Enumerable.Range(table.GetPositionRowIndex(), table.Rows.Count - table.GetPositionRowIndex())
                .ToDictionary(r => (string)table.GetMainCell(r, 1).Content, r => (string)table.GetMainCell(r, 0).Content);
        }

        /// <summary>
        /// The tree node holds just the given circuit.
        /// </summary>
        private static FTProject ProjectOf(FTCircuit circuit) => new FTProject(new FTTreeNode(null) { Circuits = new List<FTCircuit> { circuit } });

        [Fact]
        public void PartsOfOnePartNumberShareOnePositionNumberAfterSaveAndOpen()
        {
            FTCircuit circuit = FourParts();
            var numbers = Numbers(ProjectOf(circuit), circuit);
            // -V1 and -V3 share part number P1, so they share one position number.
            Assert.Equal(numbers["-V1"], numbers["-V3"]);
            // P2, P1 and P0 must give three different non-empty numbers.
            Assert.Equal(3, new[] { numbers["-V1"], numbers["-V2"], numbers["-V4"] }.Where(n => n != "").Distinct().Count());

            Assert.True(MainForm.SaveCircuit(circuit, FileIn("a.circ"), null));
            FTCircuit opened = MainForm.OpenCircuit(FileIn("a.circ"), null);
            // A new project wraps the opened circuit, yet the numbers must match the ones before
            // saving.
            Assert.Equal(numbers, Numbers(ProjectOf(opened), opened));

            FTProject project = ProjectOf(FourParts());
            project._f4252_.text = "P";
            // The root text and _f1de1_ are set before saving, as in the project tree test.
            project._f1de1_ = true;
            numbers = Numbers(project, project.GetAllCircuits()[0]);
            Assert.True(MainForm.SaveProject(project, FileIn("p.fdprj")));
            FTProject openedProject = MainForm.OpenProject(FileIn("p.fdprj"), null);
            // The opened project must come with a PosNoProvider.
            Assert.NotNull(openedProject.PosNoProvider);
            Assert.Equal(numbers, Numbers(openedProject, openedProject.GetAllCircuits()[0]));
        }

        [Fact]
        public void APartAddedLaterLeavesTheGivenNumbers()
        {
            FTCircuit circuit = FourParts();
            var numbers = Numbers(ProjectOf(circuit), circuit);
            var added = new FTComponent(FTObject.ObjectType.Component) { designation = "-V0", display_in_parts_lists = true };
            added.DKI.SetAttribute(FTConst.DKIPartNumber, FTConst.DKIPartNumber, "A1", "");
            added.DKI.SetAttribute(FTConst.DKISupplier, FTConst.DKISupplier, "S", "");
            // Inserted at index 0, so -V0 comes first in the circuit's component list.
            circuit.Components.Insert(0, added);
            var after = Numbers(ProjectOf(circuit), circuit);
            // Every earlier part keeps its number even though -V0 now comes first.
            Assert.Equal(numbers, after.Where(n => n.Key != "-V0").ToDictionary(n => n.Key, n => n.Value));
            // -V0, with part number A1, must take none of the numbers given before.
            Assert.DoesNotContain(after["-V0"], numbers.Values);
        }
    }
}
