/*
 * A COM persist-file base for shell servers. Load only records the given path in SelectedItemPath
 * for derived servers, saving does nothing, GetClassID reports the runtime type's GUID, and
 * GetCurFile yields null.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace SharpShell
{
	/// <summary>
	/// Base class for servers that are loaded through IPersistFile.
	/// </summary>
	public abstract class PersistFileServer : SharpShellServer, IPersistFile {
		protected PersistFileServer() {
		}

		void IPersistFile.GetClassID(out Guid pClassID) {
			pClassID = GetType().GUID;
		}

		int IPersistFile.IsDirty() {
			return 0;
		}

		void IPersistFile.Load(string pszFileName, int dwMode) {
			SelectedItemPath = pszFileName;
		}

		void IPersistFile.Save(string pszFileName, bool fRemember) {
		}

		void IPersistFile.SaveCompleted(string pszFileName) {
		}

		void IPersistFile.GetCurFile(out string ppszFileName) {
			ppszFileName = null;
		}

		public string SelectedItemPath { get; private set; }
	}
}
