/*
 * Tests the managed Simcore wrapper around the native simulation core. It covers finding the core,
 * from the test domain and from a separate AppDomain without it, and parsing a simulation file
 * into a variable map, watch list, stop time and a flat list of input changes. It also runs a
 * model through Workspace and SimUnit while applying those changes at their times, and checks the
 * error texts the core reports. Workspaces are disposed with using; a SimUnit must be configured
 * with SetSimOptions and InitOutput before StartSimulation and ReadResults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Simcore;
using Xunit;

namespace FluidTools.Tests.Simcore
{
    public class SimcoreTests
    {
        /// <summary>
        /// A package Demo with one model, Tank, holding a Real level and a Real input inflow; the
        /// simulation file's map uses those two names.
        /// </summary>
        const string Model = "package Demo model Tank Real level; input Real inflow; end Tank; end Demo;";

        /// <summary>
        /// The watch entry ' level ' has spaces, so the parsed watch list shows names are trimmed.
        /// The second step lists index 1 before 0 and also has an integer input.
        /// </summary>
        const string SimFile =
            "<simulation>" +
            "<variable-mapping><var name='level'/><var name='inflow'/></variable-mapping>" +
            "<watch><var name=' level '/><var name='inflow'/></watch>" +
            "<schedule stop-time='2.0'>" +
            "<step time='0.5'><real-inputs><input index='1' value='2.5'/></real-inputs></step>" +
            "<step time='1.5'><real-inputs><input index='1' value='-1'/><input index='0' value='3'/></real-inputs>" +
            "<integer-inputs><input index='4' value='7'/></integer-inputs></step>" +
            "</schedule></simulation>";

        static string WriteTemp(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ValidWhenTheCoreAnswersAndNoWorkspaceWithoutIt()
        {
            // Here the native core is present, so Valid is true and a workspace is created.
            Assert.True(CppInterface.Valid);
            using (Workspace workspace = Workspace.CreateWorkspace())
                Assert.NotNull(workspace);

            // A domain that finds Simcore.dll but no native core: Valid stays false, no workspace.
            string dir = Path.Combine(Path.GetTempPath(), "simcore-absent-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (Type type in new[] { typeof(CppInterface), typeof(SimcoreTests) })
                File.Copy(type.Assembly.Location, Path.Combine(dir, Path.GetFileName(type.Assembly.Location)));
            AppDomain domain = AppDomain.CreateDomain("simcore-absent", null, new AppDomainSetup { ApplicationBase = dir });
            try
            {
                // DoCallBack runs the static method inside the other domain, and the result comes
                // back as a string through the domain's data slot.
                domain.DoCallBack(CreateWorkspaceWithoutCore);
                Assert.Equal("False|True", domain.GetData("result"));
            }
            finally
            {
                // The domain is unloaded before the directory is deleted, so the copied assemblies
                // are released first.
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        static void CreateWorkspaceWithoutCore()
        {
            // "False|True" means Valid is false and CreateWorkspace gave null.
            AppDomain.CurrentDomain.SetData("result", CppInterface.Valid + "|" + (Workspace.CreateWorkspace() == null));
        }

        [Fact]
        public void SimFileGivesTheVariablesAndTheChangeBlocksInOrder()
        {
            string simFile = WriteTemp(SimFile);
            double stopTime = 0;
            // The list starts with 99, which is absent from the result, showing that the list is
            // replaced rather than appended to.
            var inputChanges = new List<double> { 99 };
            string varsToWatch = null, mapData;
            Assert.True(Workspace.CreateDataFromSimFile(simFile, out mapData, ref stopTime, ref inputChanges, ref varsToWatch));
            // Each mapped name is followed by a newline, in file order.
            Assert.Equal("level" + Environment.NewLine + "inflow" + Environment.NewLine, mapData);
            Assert.Equal("level|inflow", varsToWatch);
            Assert.Equal(2.0, stopTime);
            // Each step becomes: time, count of reals, (id, value) pairs, count of ints, (id,
            // value) pairs. Step 0.5 gives 0.5, 1, 1, 2.5, 0; step 1.5 gives 1.5, 2, 1, -1, 0, 3,
            // 1, 4, 7.
            Assert.Equal(new double[] { 0.5, 1, 1, 2.5, 0, 1.5, 2, 1, -1, 0, 3, 1, 4, 7 }, inputChanges);

            int index = 0;
            int[] realIds = new int[0], intIds = new int[0], intValues = new int[0];
            double[] realValues = new double[0];
            // Reads one block starting at index, fills the four arrays, returns the block's time
            // and moves index past the block.
            Assert.Equal(0.5, Workspace.GetChangeValuesData(inputChanges, ref index, ref realIds, ref realValues, ref intIds, ref intValues));
            Assert.Equal(new[] { 1 }, realIds);
            Assert.Equal(new[] { 2.5 }, realValues);
            Assert.Empty(intIds);
            Assert.Equal(1.5, Workspace.GetChangeValuesData(inputChanges, ref index, ref realIds, ref realValues, ref intIds, ref intValues));
            Assert.Equal(new[] { 1, 0 }, realIds);
            Assert.Equal(new[] { -1.0, 3.0 }, realValues);
            Assert.Equal(new[] { 4 }, intIds);
            Assert.Equal(new[] { 7 }, intValues);
            // Once the list is used up it returns 1e99, a time no simulation reaches.
            Assert.Equal(1e99, Workspace.GetChangeValuesData(inputChanges, ref index, ref realIds, ref realValues, ref intIds, ref intValues));

            // Without a schedule, or without the file, the data is refused.
            File.WriteAllText(simFile, "<simulation><variable-mapping/></simulation>");
            // A file with no schedule is refused, and a missing file is refused as well.
            Assert.False(Workspace.CreateDataFromSimFile(simFile, out mapData, ref stopTime, ref inputChanges, ref varsToWatch));
            File.Delete(simFile);
            Assert.False(Workspace.CreateDataFromSimFile(simFile, out mapData, ref stopTime, ref inputChanges, ref varsToWatch));
        }

        [Fact]
        public void ResultLoopReportsEveryIntervalUpToTheEndWithTheChangedValues()
        {
            string simFile = WriteTemp(SimFile);
            double stopTime = 0;
            var inputChanges = new List<double>();
            string varsToWatch = null, mapData;
            Assert.True(Workspace.CreateDataFromSimFile(simFile, out mapData, ref stopTime, ref inputChanges, ref varsToWatch));
            File.Delete(simFile);

            using (Workspace workspace = Workspace.CreateWorkspace())
            {
                Assert.True(workspace.AddLibrary(Model, false));
                SimUnit unit = workspace.CreateSimUnit("Demo.Tank");
                Assert.True(unit.SetSimOptions(IntegratorMethod.RADAU5, 1e-6, 1e-6, 0.1, 0.5, stopTime));
                int intOffset, infoSize, realSize, intSize;
                IntPtr infoArray, realArray, intArray;
                // 0 is the success code here.
                Assert.Equal(0, (int)unit.InitOutput(4, 1, mapData, false, out intOffset, out infoArray, out infoSize, out realArray, out realSize, out intArray, out intSize));
                Assert.Equal(2, intOffset);
                Assert.True(unit.StartSimulation());

                // Apply the schedule's real inputs when their time is reached; read one row a call.
                int index = 0;
                int[] realIds = new int[0], intIds = new int[0], intValues = new int[0];
                double[] realValues = new double[0];
                // The first change is due at 0.5.
                double next = Workspace.GetChangeValuesData(inputChanges, ref index, ref realIds, ref realValues, ref intIds, ref intValues);
                var rows = new List<string>();
                int numOfOutputs = -1;
                double tOut = 0;
                int eventOccurred;
                double[] values = new double[2];
                while (true)
                {
                    // Changes are applied once output time has reached their time, and only the
                    // reals; the integer input at 1.5 is never passed.
                    if (next <= tOut)
                    {
                        Assert.True(unit.ChangeValues(ref tOut, realIds, realValues, null, null));
                        next = Workspace.GetChangeValuesData(inputChanges, ref index, ref realIds, ref realValues, ref intIds, ref intValues);
                    }
                    // A call that reports no outputs ends the loop.
                    Assert.True(unit.ReadResults(stopTime, 0, ref numOfOutputs, out tOut, out eventOccurred));
                    if (numOfOutputs == 0)
                        break;
                    Marshal.Copy(realArray, values, 0, 2);
                    // The first double of the info array is the output time; the two reals follow
                    // mapData order, level then inflow.
                    rows.Add(Marshal.PtrToStructure<double>(infoArray) + ":" + values[0] + "/" + values[1]);
                    numOfOutputs = 0;
                }
                // Trace: the 0.5 row comes before inflow is set to 2.5, so it reads 0/0. The 1 and
                // 1.5 rows show 2.5. At 1.5 level becomes 3 and inflow -1, which first appears at
                // 2.
                Assert.Equal(new[] { "0.5:0/0", "1:0/2.5", "1.5:0/2.5", "2:3/-1" }, rows);
                Assert.Equal(2.0, tOut);

                // A disposed unit refuses every call.
                unit.Dispose();
                // After Dispose every call fails instead of reaching the core.
                Assert.False(unit.ReadResults(stopTime, 0, ref numOfOutputs, out tOut, out eventOccurred));
                Assert.False(unit.StartSimulation());
                Assert.Equal(ReturnCode.ERROR, unit.InitOutput(4, 1, mapData, false, out intOffset, out infoArray, out infoSize, out realArray, out realSize, out intArray, out intSize));
            }
        }

        [Fact]
        public void RefusalsKeepTheCoresErrorText()
        {
            using (Workspace workspace = Workspace.CreateWorkspace())
            {
                // The unclosed model is rejected and the core's message is kept in
                // InternalErrorMessage.
                Assert.False(workspace.AddLibrary("model Broken Real x;", false));
                Assert.Contains("not closed", workspace.InternalErrorMessage);
                Assert.True(workspace.AddLibrary(Model, false));
                // The library loaded, but it has no Demo.Pump, so no unit is made and the message
                // names the class.
                Assert.Null(workspace.CreateSimUnit("Demo.Pump"));
                Assert.Equal("class 'Demo.Pump' is not loaded", workspace.InternalErrorMessage);

                // A model handed in as text is loaded and, once its unit is disposed, removed again.
                SimUnit unit = workspace.CreateSimUnit("Pump", "model Pump Real p; end Pump;");
                Assert.NotNull(unit);
                unit.Dispose();
                // Disposing the unit removed the Pump model that came in as text, so the name
                // alone no longer finds it.
                Assert.Null(workspace.CreateSimUnit("Pump"));
            }
        }
    }
}
