/*
 * Factory that hands out a new options reader or writer on each call, built over an XML file, a
 * stream, an XmlWriter or a registry path. The accessor holds no state of its own, so its methods
 * can be called in any order and as often as needed. Every method is virtual, so a subclass can
 * return other reader or writer types. The XML readers and writers take several source arguments,
 * and each method fills the one that matches its name and passes null for the other sources.
 */
using System.IO;
using System.Xml;


namespace ValdeVan.FluidTools.Config.Base.IO
{
    public class SettingsAccessor
    {
        #region Construction


        public SettingsAccessor()
        {
        }


        #endregion // Construction



        #region Reader 


        public virtual IOptionsReader ReadFromXmlFile(string fileName)
        {
            // Null is passed as the stream argument, so the file name is the only source the
            // reader receives.
            IOptionsReader settingsReader =
                new XmlSettingsReader(fileName, null);

            return settingsReader;
        }


        public virtual IOptionsReader ReadFromXmlStream(Stream stream)
        {
            // Null is passed as the file name, so the stream is the only source the reader
            // receives.
            IOptionsReader settingsReader =
                new XmlSettingsReader(null, stream);

            return settingsReader;
        }


        public virtual IOptionsReader ReadFromRegistry(string registryPath)
        {
            IOptionsReader settingsReader = new RegistrySettingsReader(registryPath);
            return settingsReader;
        }


        /// <summary>
        /// Takes the same kind of path argument as ReadFromRegistry but builds a
        /// LegacyRegistrySettingsReader instead.
        /// </summary>
        public virtual IOptionsReader ReadLegacySettingsFromRegistry(
            string registryPath)
        {
            IOptionsReader settingsReader =
                new LegacyRegistrySettingsReader(registryPath);

            return settingsReader;
        }


        #endregion // Reader 



        #region Writer

        public virtual IOptionsWriter WriteToXmlStream(Stream stream, XmlWriterSettings settings)
        {
            // The caller's XmlWriterSettings are forwarded as given. The last argument is false,
            // the same slot that WriteToXmlFile fills from its overwrite parameter.
            IOptionsWriter settingsWriter =
                new XmlSettingsWriter(null, stream, null, settings, false);

            return settingsWriter;
        }


        public virtual IOptionsWriter WriteToXmlStream(Stream stream)
        {
            // Only Indent is set here, so every other XmlWriterSettings property keeps its
            // default. Use the other overload to control encoding or the XML declaration.
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };

            IOptionsWriter settingsWriter =
                new XmlSettingsWriter(null, stream, null, settings, false);

            return settingsWriter;
        }


        public virtual IOptionsWriter WriteToXmlWriter(XmlWriter writer)
        {
            // Null is passed for both the stream and the settings, so the caller's XmlWriter is
            // the only output given.
            IOptionsWriter settingsWriter =
                new XmlSettingsWriter(null, null, writer, null, false);

            return settingsWriter;
        }


        public virtual IOptionsWriter WriteToXmlFile(string fileName, bool overwrite)
        {
            // The overwrite flag is forwarded unchanged as the last argument, and no stream,
            // writer or settings are supplied.
            IOptionsWriter settingsWriter =
                new XmlSettingsWriter(fileName, null, null, null, overwrite);

            return settingsWriter;
        }



        public virtual IOptionsWriter WriteToRegistry(string registryPathWithinHKCU)
        {
            // The path is passed on unchanged to RegistrySettingsWriter, with no checks made here.
            IOptionsWriter settingsWriter =
                new RegistrySettingsWriter(registryPathWithinHKCU);

            return settingsWriter;
        }


        #endregion // Writer 
    }
}
