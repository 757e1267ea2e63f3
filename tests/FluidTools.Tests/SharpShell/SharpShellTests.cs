/*
 * Drives the SharpShell server base classes through their COM interfaces, as the shell would.
 * Empty subclasses make the abstract servers constructible, MemoryIStream stands in for the
 * shell's IStream, and LogListener collects trace lines. The tests check that each server keeps
 * the path, item, mode or stream it was given, logs it, and passes reads, seeks and writes through
 * to the shell's stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using global::SharpShell;
using global::SharpShell.Interop;
using Xunit;

namespace FluidTools.Tests.SharpShell
{
    public class SharpShellServerTests
    {
        /// <summary>
        /// The server classes are empty subclasses that exist only so the base behaviour can be
        /// instantiated.
        /// </summary>
        class FileServer : InitializeWithFileServer { }

        class ItemServer : InitializeWithItemServer { }

        class StreamServer : InitializeWithStreamServer { }

        /// <summary>
        /// The Guid attribute is the class id that GetClassID must report.
        /// </summary>
        [Guid("0F4D5B1E-6A2C-4E8B-9D3F-71C2A5B8E904")]
        class PersistServer : PersistFileServer { }

        /// <summary>
        /// Used only as an object whose identity the item server must keep.
        /// </summary>
        class ShellItem : IShellItem { }

        /// <summary>The shell's side of a stream: an IStream over a MemoryStream.</summary>
        class MemoryIStream : IStream
        {
            /// <summary>
            /// Public so the test can seed the bytes and then inspect what the server wrote.
            /// </summary>
            public readonly MemoryStream Stream = new MemoryStream();

            /// <summary>
            /// The byte count read is written through pcbRead, as IStream.Read requires.
            /// </summary>
            public void Read(byte[] pv, int cb, IntPtr pcbRead) { Marshal.WriteInt32(pcbRead, Stream.Read(pv, 0, cb)); }
            public void Write(byte[] pv, int cb, IntPtr pcbWritten) { Stream.Write(pv, 0, cb); }
            /// <summary>
            /// The COM seek origins 0, 1 and 2 match SeekOrigin Begin, Current and End, so the cast
            /// maps them directly, and the new position goes back through plibNewPosition.
            /// </summary>
            public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { Marshal.WriteInt64(plibNewPosition, Stream.Seek(dlibMove, (SeekOrigin)dwOrigin)); }
            public void SetSize(long libNewSize) { Stream.SetLength(libNewSize); }
            /// <summary>
            /// Only cbSize is filled, so a caller of Stat learns the length and nothing else.
            /// </summary>
            public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) { pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { cbSize = Stream.Length }; }
            public void Commit(int grfCommitFlags) { }
            public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
            public void Revert() { throw new NotSupportedException(); }
            public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
            public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
            public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
        }

        class LogListener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { }
            /// <summary>
            /// Only WriteLine is recorded, under a lock because tracing can come from any thread.
            /// </summary>
            public override void WriteLine(string message) { lock (Lines) Lines.Add(message); }
        }

        [Fact]
        public void FileAndItemServersRecordWhatTheShellGaveAndLogIt()
        {
            var log = new LogListener();
            // Trace.Listeners is process-wide, so the listener is removed in finally to keep other
            // tests' trace output out of it.
            Trace.Listeners.Add(log);
            try
            {
                var fileServer = new FileServer();
                // 0 is S_OK.
                Assert.Equal(0, ((IInitializeWithFile)fileServer).Initialize("/tmp/pump.ftc", STGM.STGM_READWRITE));
                Assert.Equal("/tmp/pump.ftc", fileServer.SelectedItemPath);
                Assert.Equal(STGM.STGM_READWRITE, fileServer.SelectedItemStorageMedium);

                var item = new ShellItem();
                var itemServer = new ItemServer();
                Assert.Equal(0, ((IInitializeWithItem)itemServer).Initialize(item, STGM.STGM_SHARE_EXCLUSIVE));
                Assert.Same(item, itemServer.SelectedShellItem);
                Assert.Equal(STGM.STGM_SHARE_EXCLUSIVE, itemServer.SelectedShellItemAccessMode);
            }
            finally
            {
                Trace.Listeners.Remove(log);
            }
            // The messages must match exactly, including the leading class name of the server.
            Assert.Contains("FileServer: Intiailising a file based server for '/tmp/pump.ftc' with mode 'STGM_READWRITE'.", log.Lines);
            Assert.Contains("ItemServer: Intiailising a shell item server with mode 'STGM_SHARE_EXCLUSIVE'.", log.Lines);
        }

        [Fact]
        public void StreamServerReadsSeeksAndWritesTheShellsStream()
        {
            var shellStream = new MemoryIStream();
            // Twelve ASCII bytes are written and the stream is rewound, so the server sees them
            // from the start.
            shellStream.Stream.Write(Encoding.ASCII.GetBytes("pump circuit"), 0, 12);
            shellStream.Stream.Position = 0;
            var server = new StreamServer();
            Assert.Equal(0, ((IInitializeWithStream)server).Initialize(shellStream, 0));

            Stream stream = server.SelectedItemStream;
            Assert.Equal(12, stream.Length);
            var buffer = new byte[8];
            // Reads four bytes into buffer[2..5], which become "pump".
            Assert.Equal(4, stream.Read(buffer, 2, 4));
            Assert.Equal("pump", Encoding.ASCII.GetString(buffer, 2, 4));
            stream.Position = 5;
            // Bytes 2 to 5 of "xxCIRC" ("CIRC") overwrite positions 5 to 8, so the position ends
            // at 9 and the shell's bytes read "pump CIRCuit".
            stream.Write(Encoding.ASCII.GetBytes("xxCIRC"), 2, 4);
            Assert.Equal(9, stream.Position);
            Assert.Equal("pump CIRCuit", Encoding.ASCII.GetString(shellStream.Stream.ToArray()));
        }

        [Fact]
        public void PersistFileServerKeepsThePathAndReportsItsClassIdButNoCurrentFile()
        {
            var server = new PersistServer();
            IPersistFile persistFile = server;
            persistFile.Load("/tmp/pump.ftc", 0);
            Guid classId;
            string currentFile;
            persistFile.GetClassID(out classId);
            // GetCurFile gives null even after Load, while the loaded path is still kept.
            persistFile.GetCurFile(out currentFile);
            Assert.Equal("/tmp/pump.ftc", server.SelectedItemPath);
            Assert.Equal(new Guid("0F4D5B1E-6A2C-4E8B-9D3F-71C2A5B8E904"), classId);
            Assert.Null(currentFile);
            Assert.Equal(0, persistFile.IsDirty());
        }
    }
}
