// Stand-in for SharpShell's SharpShellServer, the base of every shell extension server: only Log,
// which the base classes in src/SharpShell call. A server has no console in the shell, so its log
// goes to the trace listeners, each line headed by the server's type name.
using System.Diagnostics;

namespace SharpShell
{
    public abstract class SharpShellServer
    {
        protected void Log(string message)
        {
            Trace.WriteLine(GetType().Name + ": " + message);
        }
    }
}
