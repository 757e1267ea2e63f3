/*
 * Runs one simulation of the Demo.Tank model. Main loads the model text into a workspace and shows
 * that a class the model lacks is refused. It then configures a SimUnit and has InitOutput hand
 * back unmanaged result buffers. In a loop it polls ReadResults, copies those buffers into managed
 * arrays, prints the new rows, and changes a value once past t = 1 before stopping.
 */
using System;
using System.Runtime.InteropServices;
using Simcore;

namespace SimcoreExample
{
    /// <summary>
    /// Runs a small model through Simcore's Workspace and SimUnit: create a workspace, load the
    /// model, set the options, start, read the results until the end (changing a value on the way)
    /// and print what came back. Without the real simcore library it runs on the stand-in in
    /// stubs/simcore, which has no solver: it reports the values that were set.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The package declares only Tank, so the Demo.Pump request below has nothing to match.
        /// </summary>
        const string Model =
            "package Demo\n" +
            "  model Tank\n" +
            "    Real level;\n" +
            "    input Real inflow;\n" +
            "  equation\n" +
            "    der(level) = inflow;\n" +
            "  end Tank;\n" +
            "end Demo;\n";

        static int Main()
        {
            Console.WriteLine("simcore library valid: " + CppInterface.Valid);
            using (Workspace workspace = Workspace.CreateWorkspace())
            {
                // Both a missing workspace and a failed load end with exit code 1; the message
                // says which of the two happened.
                if (workspace == null || !workspace.AddLibrary(Model, false))
                {
                    Console.WriteLine("cannot load the model: " + (workspace == null ? "no simcore library" : workspace.InternalErrorMessage));
                    return 1;
                }
                // Any unit returned here is discarded, since the call only shows the refusal.
                if (workspace.CreateSimUnit("Demo.Pump") == null)
                    Console.WriteLine("Demo.Pump refused: " + workspace.InternalErrorMessage);

                using (SimUnit unit = workspace.CreateSimUnit("Demo.Tank"))
                {
                    const double tEnd = 2.0;
                    // tEnd is passed both here and to ReadResults, so the options and the loop's
                    // end test agree on the end time.
                    unit.SetSimOptions(SimUnit.ToIntegratorMethod("DOPRI5"), 1e-6, 1e-6, 0.1, 0.5, tEnd);
                    unit.SetSimStartTime(0.0);
                    // The row print below takes column 0 as level and column 1 as inflow, the
                    // order named here.
                    unit.SetVarsToWatch("level|inflow");

                    int intOffset, infoSize, realSize, intSize;
                    IntPtr infoArray, realArray, intArray;
                    ReturnCode rc = unit.InitOutput(8, 2, "", false, out intOffset, out infoArray, out infoSize,
                                                    out realArray, out realSize, out intArray, out intSize);
                    // The offset is used as the number of reals in one row, which is the row
                    // stride into the real buffer.
                    int numReals = intOffset;
                    Console.WriteLine("InitOutput: " + (int)rc + ", " + numReals + " real outputs, buffer of " + realSize + " values");
                    Console.WriteLine("started: " + unit.StartSimulation());

                    // The managed copies are sized once from the buffer sizes InitOutput reported,
                    // and each pass copies whole buffers into them.
                    double[] times = new double[infoSize];
                    double[] reals = new double[realSize];
                    int numOfOutputs = -1;
                    bool changed = false;
                    double tOut;
                    int eventOccurred;
                    // The loop ends when ReadResults returns false, or at the break below.
                    while (unit.ReadResults(tEnd, 0.1, ref numOfOutputs, out tOut, out eventOccurred))
                    {
                        // A pass with no rows and tOut at or past tEnd means the run is over. With
                        // tEnd = 2.0, an empty read at t = 2.0 stops the loop.
                        if (numOfOutputs == 0 && tOut >= tEnd)
                            break;
                        Marshal.Copy(infoArray, times, 0, infoSize);
                        Marshal.Copy(realArray, reals, 0, realSize);
                        if (eventOccurred != 0)
                            Console.WriteLine("event: changed values reported");
                        // Row r reads reals[r * numReals] and the next slot; with numReals = 2,
                        // row 3 uses reals[6] and reals[7].
                        for (int row = 0; row < numOfOutputs; row++)
                            Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "t = {0:0.0}  level = {1}  inflow = {2}", times[row], reals[row * numReals], reals[row * numReals + 1]));
                        // release the rows read, then ask for the next ones
                        numOfOutputs = 0;

                        // changed is set only from ChangeValues' result, so a refused change is
                        // tried again on the next pass.
                        if (!changed && tOut >= 1.0)
                        {
                            double time = tOut;
                            // time goes by ref and is printed after the call, which shows the time
                            // the call left in it.
                            changed = unit.ChangeValues(ref time, new[] { 1 }, new[] { 2.5 }, null, null);
                            Console.WriteLine("ChangeValues(inflow = 2.5) at t = " + time.ToString(System.Globalization.CultureInfo.InvariantCulture) + ": " + changed);
                        }
                    }
                    Console.WriteLine("ended at t = " + tOut.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", stopped: " + unit.StopSimulation());
                }
            }
            return 0;
        }
    }
}
