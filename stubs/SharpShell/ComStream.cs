// Stand-in for SharpShell.Helpers.ComStream: a System.IO.Stream that reads, writes and seeks the COM
// IStream the shell hands an InitializeWithStreamServer.
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace SharpShell.Helpers
{
    public class ComStream : Stream
    {
        private const int STATFLAG_NONAME = 1;

        private readonly IStream comStream;

        public ComStream(IStream comStream)
        {
            this.comStream = comStream;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get
            {
                STATSTG statstg;
                comStream.Stat(out statstg, STATFLAG_NONAME);
                return statstg.cbSize;
            }
        }

        public override long Position
        {
            get { return Seek(0, SeekOrigin.Current); }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override void Flush()
        {
            comStream.Commit(0);
        }

        public override unsafe int Read(byte[] buffer, int offset, int count)
        {
            byte[] target = offset == 0 ? buffer : new byte[count];
            int read = 0;
            comStream.Read(target, count, (IntPtr)(&read));
            if (target != buffer)
                Array.Copy(target, 0, buffer, offset, read);
            return read;
        }

        public override unsafe long Seek(long offset, SeekOrigin origin)
        {
            // SeekOrigin's Begin, Current and End are STREAM_SEEK_SET, _CUR and _END.
            long position = 0;
            comStream.Seek(offset, (int)origin, (IntPtr)(&position));
            return position;
        }

        public override void SetLength(long value)
        {
            comStream.SetSize(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            byte[] source = buffer;
            if (offset != 0)
            {
                source = new byte[count];
                Array.Copy(buffer, offset, source, 0, count);
            }
            comStream.Write(source, count, IntPtr.Zero);
        }
    }
}
