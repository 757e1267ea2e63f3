using SharpShell.Interop;

namespace SharpShell
{
	/// <summary>
	/// Base class for servers that are initialised with a shell item.
	/// </summary>
	public abstract class InitializeWithItemServer : SharpShellServer, IInitializeWithItem {
		protected InitializeWithItemServer() {
		}

		public int Initialize(IShellItem shellItem, STGM accessMode) {
			Log(string.Format("Intiailising a shell item server with mode '{0}'.", accessMode));
			// The shell item is kept as given and the access mode is only recorded. Returning 0
			// reports success (S_OK).
			SelectedShellItem = shellItem;
			SelectedShellItemAccessMode = accessMode;
			return 0;
		}

		public IShellItem SelectedShellItem { get; private set; }

		public STGM SelectedShellItemAccessMode { get; private set; }
	}
}
