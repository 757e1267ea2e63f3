/*
 * Registers two writable items under one server name in ItemStore, builds a server URL from it,
 * and uses cOPCDAReadWrite against them. It writes and reads them synchronously, then does the
 * same asynchronously through completion events, then connects to an item and a server that are
 * not registered and prints what comes back.
 */
using System;
using System.Threading;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Client;

namespace OpcExample
{
    /// <summary>
    /// Writes two OPC DA items through cOPCDAReadWrite, reads them back synchronously and
    /// asynchronously, and tries an item and a server that do not exist. The OPC server is the
    /// in-process item store of the toolbox stand-in (stubs/OPCToolbox).
    /// </summary>
    static class Program
    {
        static int Main()
        {
            ItemStore.AddItem("Demo.Server.1", "Tank.Level", 0.0, EnumAccessRights.READWRITEABLE);
            // Tank.Level starts as a double and Pump.Speed as an int, so the two items begin with
            // different value types.
            ItemStore.AddItem("Demo.Server.1", "Pump.Speed", 0, EnumAccessRights.READWRITEABLE);
            Console.WriteLine("servers: " + string.Join(", ", cOPCDAReadWrite.BrowseServerProgIds()));
            // The URL returned here is reused for every connection below, including the
            // missing-item case.
            string url = cOPCDAReadWrite.NormalizeServerUrl("Demo.Server.1/{6E6170F0-FF2D-11D2-8087-00105AA8F840}", true);
            Console.WriteLine("url: " + url);

            // The third constructor argument is false for these instances and true in the
            // asynchronous block below, where only the completion events report results.
            using (var level = new cOPCDAReadWrite(url, "Tank.Level", false))
            using (var speed = new cOPCDAReadWrite(url, "Pump.Speed", false))
            {
                level.EventError += (sender, e) => Console.WriteLine("error in " + e.FunctionName + ": " + e.Error.Message);
                cOPCDAReadWrite.ItemValue written = level.SetValueActive("2.5", true);
                // SetValueActive can return null, so the result is printed only when one came
                // back.
                if (written != null)
                    Console.WriteLine("wrote " + written.Id + " = " + written.Value + " (" + written.Quality + ", " + written.ReadAttempts + " attempt)");
                speed.SetValue("1450", false);
                Console.WriteLine("read (sync): Tank.Level = " + level.GetValue(false) + ", Pump.Speed = " + speed.GetValue(false)
                    + " (" + speed.GetValueType().Name + ")");
            }

            using (var level = new cOPCDAReadWrite(url, "Tank.Level", true))
            {
                // Both handlers set this one event. Each WaitOne waits at most five seconds, so
                // the asynchronous write has completed or timed out before the read is started.
                var done = new AutoResetEvent(false);
                level.EventWriteCompleted += (sender, e) => { Console.WriteLine("write completed (async): " + e.Item.Id + " = " + e.Item.RawValue); done.Set(); };
                level.EventReadCompleted += (sender, e) => { Console.WriteLine("read completed (async): " + e.Item.Id + " = " + e.Item.Value + " (" + e.Item.Quality + ")"); done.Set(); };
                level.SetValueAsync("3.75");
                // The WaitOne result is ignored, so a timeout is not reported and the program
                // simply goes on.
                done.WaitOne(5000);
                level.GetValueAsync();
                done.WaitOne(5000);
            }

            // There are two failing targets: an unregistered item on the valid URL, and a server
            // name that was never registered.
            foreach (string[] target in new[] { new[] { url, "Tank.Missing" }, new[] { "opcda:///No.Such.Server", "Tank.Level" } })
            {
                using (var missing = new cOPCDAReadWrite(target[0], target[1], false))
                {
                    // The handler is attached before GetValue, so errors raised while reading are
                    // printed.
                    missing.EventError += (sender, e) => Console.WriteLine("error in " + e.FunctionName + ": " + e.Error.Message);
                    // A null value from GetValue is printed as "(none)".
                    Console.WriteLine(target[0] + " " + target[1] + ": connected " + missing.IsConnected + ", value " + (missing.GetValue(false) ?? "(none)"));
                }
            }
            // The exit code is 0 whatever the reads returned.
            return 0;
        }
    }
}
