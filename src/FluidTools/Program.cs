using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTLib;
using FTLib.Options;
using ValdeVan.FluidTools.Config.Base.IO;
using ValdeVan.FluidTools.Config.Base.Options;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FluidTools.Tests")]

namespace FluidTools
{
    /// <summary>
    /// The program's start: sets the library's folders, loads the settings and the knowledge base,
    /// and opens the main window, with a file named on the command line.
    /// </summary>
    internal static class Program
    {
        /// <summary>The knowledge base read at start from kb/ beside the program.</summary>
        internal static FTKB Kb;

        [STAThread]
        private static void Main(string[] args)
        {
            Start(Application.StartupPath);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, "FluidTools");
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }

        /// <summary>
        /// Sets the library's folders to the program's folder, loads the settings from the user's
        /// folder and the knowledge base from kb/.
        /// </summary>
        internal static void Start(string programFolder)
        {
            SharedResources.inst_path = programFolder;
            LoadSettings(Path.Combine(SharedResources.UserDataPath, "FluidTools" + FileExtensions.DotCfg));
            Kb = new XMLInOut().make_FT_KB(Path.Combine(SharedResources.KnowledgeBasePath, "fluidtools.xml"));
        }

        /// <summary>
        /// Loads the program and template options from the settings file; writes the defaults there
        /// when there is none. A file another program created is refused.
        /// </summary>
        internal static bool LoadSettings(string file)
        {
            var all = new OptionsCollection(ProgramOptions.All.Concat(TemplateOptions.All));
            var factory = new FTSettingsWriterReaderFactory();
            if (File.Exists(file))
            {
                IOptionsReader reader = factory.ReadFromXmlFile(file);
                reader.AppName = SharedResources.ApplicationName;
                return all.LoadValues(reader);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            IOptionsWriter writer = factory.WriteToXmlFile(file, false);
            writer.AppName = SharedResources.ApplicationName;
            return all.SaveValues(writer);
        }
    }
}
