using SharpShell.Interop;

namespace SharpShell
{
	/// <summary>
	/// Base class for servers that are initialised with a file path.
	/// </summary>
	public abstract class InitializeWithFileServer : SharpShellServer, IInitializeWithFile {
		protected InitializeWithFileServer() {
		}

		public int Initialize(string pszFilePath, STGM grfMode) {
			// The mode is only recorded, not applied. Returning 0 reports success (S_OK) to the
			// shell.
			Log(string.Format("Intiailising a file based server for '{0}' with mode '{1}'.", pszFilePath, grfMode));
			SelectedItemPath = pszFilePath;
			SelectedItemStorageMedium = grfMode;
			return 0;
		}

		public string SelectedItemPath { get; private set; }

		public STGM SelectedItemStorageMedium { get; private set; }
	}
}
