using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Client;
using Xunit;

namespace FluidTools.Tests.Opc
{
    // Each test uses servers of its own: cOPCDAReadWrite keeps its connections in static tables.
    public class OpcReadWriteTests
    {
        [Fact]
        public void ValueWrittenThroughOneSessionIsReadBackSyncAndAsync()
        {
            // The item must exist before an instance is constructed; the late-item test below
            // shows that an instance built first does not connect.
            ItemStore.AddItem("Test.RoundTrip", "Level", 0.0, EnumAccessRights.READWRITEABLE);
            // With the three-argument constructor, false gives a cache key ending in "SC" and true
            // one ending in "AC", as the sharing test checks.
            using (var writer = new cOPCDAReadWrite("Test.RoundTrip", "Level", false))
            using (var reader = new cOPCDAReadWrite("Test.RoundTrip", "Level", true))
            {
                // SetValueActive returns the confirmed item, and the test compares its Value text;
                // the other instance then reads the same text back.
                Assert.Equal("2.5", writer.SetValueActive("2.5", true).Value);
                Assert.Equal("2.5", reader.GetValue(false));

                cOPCDAReadWrite.ItemValue read = null;
                // The asynchronous read answers through EventReadCompleted, so the handler stores
                // the item before it sets the event, and Wait(5000) makes the test fail rather
                // than hang if no answer comes.
                var done = new ManualResetEventSlim();
                reader.EventReadCompleted += (sender, e) => { read = e.Item; done.Set(); };
                reader.GetValueAsync();
                Assert.True(done.Wait(5000));
                Assert.Equal("2.5", read.Value);
                Assert.Equal(EnumQuality.GOOD, read.Quality);
            }
        }

        [Fact]
        public void WriteOfTextTheConverterRewritesIsConfirmedAndReadBack()
        {
            ItemStore.AddItem("Test.Converted", "Level", 0.0, EnumAccessRights.READWRITEABLE);
            ItemStore.AddItem("Test.Converted", "Running", false, EnumAccessRights.READWRITEABLE);
            using (var level = new cOPCDAReadWrite("Test.Converted", "Level", false))
            using (var running = new cOPCDAReadWrite("Test.Converted", "Running", false))
            {
                // The comma text "2,75" is expected to be confirmed and stored as "2.75", in
                // point-decimal form.
                Assert.Equal("2.75", level.SetValueActive("2,75", true).Value);
                Assert.Equal("2.75", level.GetValue(false));
                // A trailing ".0" is expected to be dropped: "3.0" is confirmed as "3".
                Assert.Equal("3", level.SetValueActive("3.0", true).Value);
                // The Boolean item confirms "true" as "True", both before and after ForcedDataType
                // is set to Bool.
                Assert.Equal("True", running.SetValueActive("true", true).Value);
                Assert.Equal("True", running.GetValue(false));
                running.ForcedDataType = cOPCDAReadWrite.DataType.Bool;
                Assert.Equal("False", running.SetValueActive("false", true).Value);
            }
        }

        [Fact]
        public void InstancesShareOneSessionPerUrlItemAndModeUntilTheLastIsDisposed()
        {
            ItemStore.AddItem("Test.Shared", "Speed", 0, EnumAccessRights.READWRITEABLE);
            var first = new cOPCDAReadWrite("Test.Shared", "Speed", true);
            var second = new cOPCDAReadWrite("opcda:///Test.Shared", "Speed", true);
            var synchronous = new cOPCDAReadWrite("Test.Shared", "Speed", false);
            DaSession session = first.Session;
            Assert.Same(session, second.Session);
            Assert.Same(first.ItemArray, second.ItemArray);
            Assert.NotSame(session, synchronous.Session);
            // The key uses the prefixed URL, and the cache holds the first instance created for
            // it.
            Assert.Same(first, cOPCDAReadWrite.ConnectionCache["opcda:///Test.Shared|Speed|AC"]);

            // Disposing the first (twice) leaves the session to the second.
            first.Dispose();
            // A second Dispose of the same instance must change nothing: the key stays, and second
            // still writes through the shared session.
            first.Dispose();
            Assert.True(cOPCDAReadWrite.ConnectionCache.ContainsKey("opcda:///Test.Shared|Speed|AC"));
            Assert.Equal("7", second.SetValueActive("7", true).Value);

            second.Dispose();
            // Only disposing the last instance on a key removes that key and disconnects the
            // session.
            Assert.False(cOPCDAReadWrite.ConnectionCache.ContainsKey("opcda:///Test.Shared|Speed|AC"));
            Assert.Equal(EnumObjectState.DISCONNECTED, session.CurrentState);
            // The SC session does not depend on the disconnected AC one and still reads the value
            // written through it.
            Assert.Equal("7", synchronous.GetValue(false));
            synchronous.Dispose();
            Assert.False(cOPCDAReadWrite.ConnectionCache.ContainsKey("opcda:///Test.Shared|Speed|SC"));
        }

        [Fact]
        public void DisposingAnInstanceWhoseConnectFailedLeavesTheLaterSessionCached()
        {
            // No item exists yet, so this instance's connect fails; live, created after AddItem,
            // connects and is cached under the same SC key.
            var failed = new cOPCDAReadWrite("Test.Late", "Level", false);
            ItemStore.AddItem("Test.Late", "Level", 0, EnumAccessRights.READWRITEABLE);
            using (var live = new cOPCDAReadWrite("Test.Late", "Level", false))
            {
                // Disposing the failed instance must not remove the key that belongs to live's
                // session.
                failed.Dispose();
                Assert.True(cOPCDAReadWrite.ConnectionCache.ContainsKey("opcda:///Test.Late|Level|SC"));
                Assert.Equal("3", live.SetValueActive("3", true).Value);
            }
            Assert.False(cOPCDAReadWrite.ConnectionCache.ContainsKey("opcda:///Test.Late|Level|SC"));
        }

        [Fact]
        public void SecondInstanceOnASharedConnectionRaisesItsOwnEvents()
        {
            ItemStore.AddItem("Test.SecondEvents", "Level", 0, EnumAccessRights.READWRITEABLE);
            using (var first = new cOPCDAReadWrite("Test.SecondEvents", "Level", false))
            using (var second = new cOPCDAReadWrite("Test.SecondEvents", "Level", false))
            {
                // first and second share one SC connection, but the handler is on second only; the
                // assertion runs right after the write, so the event is expected to have fired
                // before SetValueActive returns.
                string changed = null;
                second.EventDataChanged += (sender, e) => changed = e.Item.Value;
                second.SetValueActive("4", true);
                Assert.Equal("4", changed);
            }
        }

        [Fact]
        public void AutoWritingRestartedAfterAnActiveWriteKeepsOnlyTheNewWorker()
        {
            ItemStore.AddItem("Test.Restarted", "Level", 0, EnumAccessRights.READWRITEABLE);
            using (var level = new cOPCDAReadWrite("Test.Restarted", "Level", false))
            {
                // Both fields are private and read by name: m_bkWorkerSet must hold a worker, and
                // _activeThreadAsync must settle at one.
                var worker = typeof(cOPCDAReadWrite).GetField("m_bkWorkerSet", BindingFlags.NonPublic | BindingFlags.Instance);
                var workers = typeof(cOPCDAReadWrite).GetField("_activeThreadAsync", BindingFlags.NonPublic | BindingFlags.Instance);
                level.AutoWriteSleepMs = 100;
                // The second argument goes true, false, true; within 2 s only one worker may
                // remain counted.
                level.SetValue("1", true);
                level.SetValue("2", false);
                level.SetValue("3", true);
                Assert.True(SpinWait.SpinUntil(() => (int)workers.GetValue(level) == 1, 2000));
                Assert.NotNull(worker.GetValue(level));
            }
        }

        [Fact]
        public void AutoReadingRecordsEachChangedValue()
        {
            ItemStore.AddItem("Test.Recorded", "Level", 0, EnumAccessRights.READWRITEABLE);
            using (var level = new cOPCDAReadWrite("Test.Recorded", "Level", false))
            {
                // A 10 ms interval lets the reader see each written value quickly.
                level.ReadIntervalMs = 10;
                level.AutoReadEnabled = true;
                foreach (string value in new[] { "1", "2" })
                {
                    level.SetValueActive(value, true);
                    // Each write waits until its value shows up in BufferedValues before the next
                    // one, so "1" is recorded before "2" is written; a timeout here only shows up
                    // in the final assertion.
                    SpinWait.SpinUntil(() => level.BufferedValues != null && level.BufferedValues.Any(v => v.Value == value), 5000);
                }
                level.AutoReadEnabled = false;
                // The "0" entries are the item's starting value, which may be buffered before the
                // first write; the rest must be exactly "1" then "2", in that order.
                Assert.Equal(new[] { "1", "2" }, level.BufferedValues.Select(v => v.Value).Where(v => v != "0"));
            }
        }

        [Fact]
        public void AutoReadingStopsWhenDisposed()
        {
            ItemStore.AddItem("Test.AutoDisposed", "Level", 0, EnumAccessRights.READWRITEABLE);
            var level = new cOPCDAReadWrite("Test.AutoDisposed", "Level", false);
            level.ReadIntervalMs = 10;
            level.AutoReadEnabled = true;
            level.Dispose();
            // The first pause lets any tick that was already running finish before the handler is
            // attached; the 200 ms that follow span about twenty 10 ms intervals, in which no
            // error may arrive.
            Thread.Sleep(50);
            int errors = 0;
            level.EventError += (sender, e) => Interlocked.Increment(ref errors);
            Thread.Sleep(200);
            Assert.Equal(0, errors);
        }

        [Fact]
        public void NormalizeServerUrlDropsTheClassIdAndAddsOrRemovesThePrefixOnce()
        {
            // Everything from the slash on is dropped, and the prefix is added once.
            Assert.Equal("opcda:///Demo.Server.1", cOPCDAReadWrite.NormalizeServerUrl("Demo.Server.1/{6E6170F0-FF2D-11D2-8087-00105AA8F840}", true));
            Assert.Equal("opcda:///Demo.Server.1", cOPCDAReadWrite.NormalizeServerUrl("opcda:///Demo.Server.1", true));
            // With false the prefix is removed, as is any text after the slash.
            Assert.Equal("Demo.Server.1", cOPCDAReadWrite.NormalizeServerUrl("opcda:///Demo.Server.1/{x}", false));
            Assert.Null(cOPCDAReadWrite.NormalizeServerUrl(null, true));
        }

        [Fact]
        public void ErrorsWaitForTheFirstHandlerWhenBufferedAndNameTheirFunction()
        {
            ItemStore.AddItem("Test.Errors", "Count", 0, EnumAccessRights.READWRITEABLE);
            var errors = new List<string>();
            // The connect fails in the constructor, before any handler is attached, yet the
            // expected list starts with that error, so with these arguments the error is held
            // until the first EventError handler is added.
            using (var noServer = new cOPCDAReadWrite("Test.NoServer", "Count", true, true, false, true))
            {
                // LogEnabled is turned off for this instance only.
                noServer.LogEnabled = false;
                noServer.EventError += (sender, e) => errors.Add(e.FunctionName + ": " + e.Error.Message);
                Assert.Null(noServer.GetValue(false));
            }
            // The constructor reports under the class name with the cache key in its message; that
            // key ends in "SC" here, although the third argument is true.
            Assert.Equal(new[] { "cOPCDAReadWrite: Failed creating connection: opcda:///Test.NoServer|Count|SC",
                                 "GetValue: Trying reading with closed connection." }, errors);

            errors.Clear();
            // The server exists but "Missing" was never registered, so reads and writes fail as
            // not readable or not writable rather than as connect errors.
            using (var noItem = new cOPCDAReadWrite("Test.Errors", "Missing", false))
            using (var count = new cOPCDAReadWrite("Test.Errors", "Count", false))
            {
                noItem.EventError += (sender, e) => errors.Add(e.FunctionName + ": " + e.Error.Message);
                count.EventError += (sender, e) => errors.Add(e.FunctionName + ": " + e.Error.Message);
                Assert.Null(noItem.GetValue(false));
                Assert.Null(noItem.SetValueActive("1", true));
                // Text that cannot be converted raises two errors from one call: first from
                // GetTypedObject, then the refusal from SetValueActive. The messages are matched
                // exactly as spelled.
                Assert.Null(count.SetValueActive("one", true));
            }
            Assert.Equal(new[] { "GetValue: Item is not readable.", "SetValueActive: Item is not writable.",
                                 "GetTypedObject: Input string was not in a correct format.",
                                 "SetValueActive: Value is not valide! Won't write value!" }, errors);
        }
    }
}
