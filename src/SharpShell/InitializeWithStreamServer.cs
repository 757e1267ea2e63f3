using System.Runtime.InteropServices.ComTypes;
using SharpShell.Helpers;
using SharpShell.Interop;

namespace SharpShell
{
	/// <summary>
	/// Base class for servers that are initialised with a stream.
	/// </summary>
	public abstract class InitializeWithStreamServer : SharpShellServer, IInitializeWithStream {
		protected InitializeWithStreamServer() {
		}

		public int Initialize(IStream pstream, uint grfMode) {
			Log("Intiailising a stream based server.");
			// The COM stream is wrapped in a ComStream, and grfMode is not kept. Returning 0
			// reports success (S_OK).
			SelectedItemStream = new ComStream(pstream);
			return 0;
		}

		public ComStream SelectedItemStream { get; private set; }
	}
}
