using System;
using System.Windows.Forms;

namespace FluidTools
{
    /// <summary>
    /// The program's start: opens the main window, with a file named on the command line.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }
}
