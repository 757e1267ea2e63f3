/*
 * Acts as the shell host for four servers derived from SharpShell base classes. Main hands each
 * server what its COM initialisation interface expects: a path for the file and persist servers, a
 * ShellItem for the item server, and a MemoryIStream for the stream server. It then prints the
 * HRESULT and the properties the server kept. The trace listener is installed first, so the
 * servers' logging from these calls reaches the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using SharpShell;
using SharpShell.Interop;

namespace SharpShellExample
{
    // A small server of each kind, as a shell extension derives them.
    class CircuitFileServer : InitializeWithFileServer { }

    class CircuitItemServer : InitializeWithItemServer { }

    class CircuitStreamServer : InitializeWithStreamServer { }

    /// <summary>
    /// Only the persist server carries a Guid attribute, and Main prints the class id that
    /// GetClassID returns for it.
    /// </summary>
    [Guid("8C3A5E0B-3C52-4B7E-9C55-2E1B0D6A4F10")]
    class CircuitPersistServer : PersistFileServer { }

    /// <summary>The host's shell item (Windows Explorer would hand a COM object).</summary>
    class ShellItem : IShellItem
    {
        /// <summary>
        /// Main casts SelectedShellItem back to ShellItem to read this field, so that print depends
        /// on the server keeping the very object it was given.
        /// </summary>
        public string Path;
    }

    /// <summary>The host's IStream over a MemoryStream, as the shell hands a stream to a server.</summary>
    class MemoryIStream : IStream
    {
        /// <summary>
        /// The MemoryStream holds its own copy of the bytes given to the constructor, and every
        /// IStream call below works on it.
        /// </summary>
        private readonly MemoryStream stream;

        public MemoryIStream(byte[] data)
        {
            stream = new MemoryStream();
            stream.Write(data, 0, data.Length);
            // The position is rewound after the write; otherwise the first Read would start at the
            // end and return 0 bytes.
            stream.Position = 0;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = stream.Read(pv, 0, cb);
            // The count pointer is optional, so a zero pointer is skipped rather than written
            // through.
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            stream.Write(pv, 0, cb);
            // A MemoryStream write either stores all cb bytes or throws, so cb is reported as the
            // written count.
            if (pcbWritten != IntPtr.Zero) Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // The cast relies on STREAM_SEEK_SET, CUR and END being 0, 1 and 2, the same values as
            // SeekOrigin Begin, Current and End.
            long position = stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero) Marshal.WriteInt64(plibNewPosition, position);
        }

        public void SetSize(long libNewSize) { stream.SetLength(libNewSize); }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            // Only the size and the stream type are filled in; the name and times stay default
            // whatever grfStatFlag asks for.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { cbSize = stream.Length, type = 2 /* STGTY_STREAM */ };
        }

        /// <summary>
        /// A memory stream has nothing to flush, so Commit does nothing.
        /// </summary>
        public void Commit(int grfCommitFlags) { }

        /// <summary>
        /// The remaining IStream members are not supported and throw.
        /// </summary>
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }

        public void Revert() { throw new NotSupportedException(); }

        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }

        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }

        public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Does the shell host's part for the SharpShell base classes: initialises a server of each
    /// kind with a file, an item and a stream, loads one through IPersistFile, and prints what
    /// the servers recorded. Their log goes to the console.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            // Nothing here creates this file; the servers are only given its path.
            string file = Path.Combine(Path.GetTempPath(), "pump.ftc");

            var fileServer = new CircuitFileServer();
            // Each server is reached through the interface the shell would call, and the returned
            // HRESULT is printed as an integer.
            int hr = ((IInitializeWithFile)fileServer).Initialize(file, STGM.STGM_READWRITE | STGM.STGM_SHARE_EXCLUSIVE);
            Console.WriteLine("file server: " + hr + ", path " + fileServer.SelectedItemPath + ", mode " + fileServer.SelectedItemStorageMedium);

            var itemServer = new CircuitItemServer();
            hr = ((IInitializeWithItem)itemServer).Initialize(new ShellItem { Path = file }, STGM.STGM_READ);
            Console.WriteLine("item server: " + hr + ", item " + ((ShellItem)itemServer.SelectedShellItem).Path + ", mode " + itemServer.SelectedShellItemAccessMode);

            var streamServer = new CircuitStreamServer();
            // This interface takes the access mode as uint, hence the cast of the STGM value.
            hr = ((IInitializeWithStream)streamServer).Initialize(new MemoryIStream(Encoding.UTF8.GetBytes("<circuit name=\"pump\"/>")), (uint)STGM.STGM_READ);
            // Length is read before ReadToEnd within the same expression, and disposing the reader
            // also closes SelectedItemStream.
            using (var reader = new StreamReader(streamServer.SelectedItemStream))
                Console.WriteLine("stream server: " + hr + ", " + streamServer.SelectedItemStream.Length + " bytes: " + reader.ReadToEnd());

            var persistServer = new CircuitPersistServer();
            IPersistFile persistFile = persistServer;
            persistFile.Load(file, 0);
            Guid classId;
            string currentFile;
            persistFile.GetClassID(out classId);
            // GetCurFile may give null, which is printed as "(none)".
            persistFile.GetCurFile(out currentFile);
            Console.WriteLine("persist server: class " + classId + ", path " + persistServer.SelectedItemPath
                + ", dirty " + persistFile.IsDirty() + ", current file " + (currentFile ?? "(none)"));
            return 0;
        }
    }
}
