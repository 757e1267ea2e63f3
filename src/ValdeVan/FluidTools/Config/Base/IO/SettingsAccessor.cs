using System.IO;
using System.Xml;


namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Factory for settings readers and writers. Every method is virtual so a subclass can return
    /// other implementations.
    /// </summary>
    public class SettingsAccessor
    {
        #region Construction


        public SettingsAccessor()
        {
        }


        #endregion // Construction



        #region Reader 


        /// <summary>
        /// The reader gets the file name and no stream; the stream overload passes the reverse.
        /// </summary>
        public virtual SettingsReader ReadFromXmlFile(string fileName)
        {
            SettingsReader settingsReader =
                new XmlSettingsReader(fileName, null);

            return settingsReader;
        }


        public virtual SettingsReader ReadFromXmlStream(Stream stream)
        {
            SettingsReader settingsReader =
                new XmlSettingsReader(null, stream);

            return settingsReader;
        }


        public virtual SettingsReader ReadFromRegistry(string registryPath)
        {
            SettingsReader settingsReader = new RegistrySettingsReader(registryPath);
            return settingsReader;
        }


        public virtual SettingsReader ReadLegacySettingsFromRegistry(
            string registryPath)
        {
            SettingsReader settingsReader =
                new LegacyRegistrySettingsReader(registryPath);

            return settingsReader;
        }


        #endregion // Reader 



        #region Writer

        /// <summary>
        /// No file name and no overwrite flag here; the caller supplies the writer settings.
        /// </summary>
        public virtual SettingsWriter WriteToXmlStream(Stream stream, XmlWriterSettings settings)
        {
            SettingsWriter settingsWriter =
                new XmlSettingsWriter(null, stream, null, settings, false);

            return settingsWriter;
        }


        /// <summary>
        /// Uses indented output when the caller gives no settings.
        /// </summary>
        public virtual SettingsWriter WriteToXmlStream(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };

            SettingsWriter settingsWriter =
                new XmlSettingsWriter(null, stream, null, settings, false);

            return settingsWriter;
        }


        /// <summary>
        /// Writes into the caller's existing XmlWriter, so no writer settings apply.
        /// </summary>
        public virtual SettingsWriter WriteToXmlWriter(XmlWriter writer)
        {
            SettingsWriter settingsWriter =
                new XmlSettingsWriter(null, null, writer, null, false);

            return settingsWriter;
        }


        /// <summary>
        /// Overwrite is passed on to the writer; it is false on every other path here.
        /// </summary>
        public virtual SettingsWriter WriteToXmlFile(string fileName, bool overwrite)
        {
            SettingsWriter settingsWriter =
                new XmlSettingsWriter(fileName, null, null, null, overwrite);

            return settingsWriter;
        }



        /// <summary>
        /// As the parameter name says, the path is taken within HKCU.
        /// </summary>
        public virtual SettingsWriter WriteToRegistry(string registryPathWithinHKCU)
        {
            SettingsWriter settingsWriter =
                new RegistrySettingsWriter(registryPathWithinHKCU);

            return settingsWriter;
        }


        #endregion // Writer 
    }
}
