/*
 * Collects pages and styles in memory and serialises them into one options document. The Add
 * methods only append to two lists, so nothing is written until WriteToStream or CreateXmlString
 * runs, and either can run repeatedly against the lists as they stand. WriteTo fixes the layout: a
 * root carrying version 0.2, one option-dialog section, a styles block, and then the pages in
 * insertion order. The public methods catch their exceptions, trace them, and report failure as
 * null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
    /// <summary>
    /// This class can create an Xml document which defines an options page
    /// to be presented in the options dialog.
    /// </summary>
    public class XmlBuilder
    {
        /// <summary>
        /// Pages are kept in insertion order with no duplicate check, so a page added twice is
        /// written twice.
        /// </summary>
        List<Page> _pages = new List<Page>();
        /// <summary>
        /// Styles are kept in insertion order, and each is wrapped in its own style element when
        /// written.
        /// </summary>
        List<Style> _styles = new List<Style>();


        #region Nested Types


        protected static class XmlTags
        {
            public static string Root = "fluidtools-options";
            public static string Section = "section";
            public static string Type = "type";
            public static string OptionDialog = "option-dialog";
            public static string Version = "version";
            public static string Version02 = "0.2";
            public static string Page = "page";
            public static string Styles = "styles";
            public static string Style = "style";
            public static string Ident = "ident";
        }



        #endregion // Nested Types

        public XmlBuilder()
        {
        }


        /// <summary>
        /// A null or empty ident returns null before any Page is built. Otherwise the new page is
        /// appended and returned so the caller can fill it.
        /// </summary>
        public Page AddPage(string ident)
        {
            if (String.IsNullOrEmpty(ident))
                return null;

            try
            {
                Page pageXml = new Page(ident);
                _pages.Add(pageXml);

                return pageXml;
            }
            catch (Exception e)
            {
                // Exceptions from the Page constructor or the list land here and are only traced.
                // The method then falls through to return null.
                Trace.WriteLine(
                    "Exception in XmlBuilder.AddPage(string): " + e.Message);
            }

            return null;
        }


        /// <summary>
        /// Accepts a page built elsewhere. Unlike AddStyle(Style), it checks only for null and
        /// reports nothing back.
        /// </summary>
        public void AddPage(Page page)
        {
            if (page == null)
                return;

            try
            {
                _pages.Add(page);

                return;
            }
            catch (Exception e)
            {
                Trace.WriteLine(
                    "Exception in XmlBuilder.AddPage(PageXml): " + e.Message);
            }
        }


        /// <summary>
        /// Adds a style to the XML
        /// </summary>
        public Style AddStyle(string ident)
        {
            // The ident is checked before a Style is constructed, so an empty ident adds nothing
            // and returns null.
            if (String.IsNullOrEmpty(ident))
                return null;

            try
            {
                Style styleXml = new Style(ident);
                _styles.Add(styleXml);

                return styleXml;
            }
            catch (Exception e)
            {
                Trace.WriteLine(
                    "Exception in XmlBuilder.AddStyle(string): " + e.Message);
            }

            return null;
        }


        /// <summary>
        /// Adds a style to the XML
        /// </summary>
        public bool AddStyle(Style style)
        {
            // A style with a null or empty Ident is refused with false. This matches the check
            // AddStyle(string) makes on its argument.
            if (style == null || String.IsNullOrEmpty(style.Ident))
                return false;

            try
            {
                _styles.Add(style);

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(
                    "Exception in XmlBuilder.AddStyle(Style): " + e.Message);
            }

            return false;
        }


        /// <summary>
        /// With null settings, XmlWriter.Create falls back to its default settings.
        /// </summary>
        public bool WriteToStream(Stream stream,
            XmlWriterSettings xmlWriterSettings = null)
        {
            if (stream == null)
                return false;
                   
            try
            {
                XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings);

                // The whole document is produced by WriteTo. Flush then pushes the writer's
                // buffered output into the stream before Close.
                WriteTo(writer);

                // Flush and close
                writer.Flush();
                // With default settings, closing the XmlWriter leaves the underlying stream open.
                // CreateXmlString depends on this to read its MemoryStream back afterwards.
                writer.Close();

                return true;
            }
            catch (Exception e)
            {
                // Errors raised while creating or writing are traced and turned into a false
                // result.
                Trace.WriteLine(
                    "Exception in XmlBuilder.WriteXmlToStream: " + e.Message);
            }

            return false;
        }

        public string CreateXmlString(XmlWriterSettings xmlWriterSettings = null)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    WriteToStream(ms, xmlWriterSettings);

                    // Writing leaves the stream position at the end. Rewinding to 0 lets ReadToEnd
                    // see the whole document instead of an empty string.
                    ms.Seek(0, SeekOrigin.Begin);

                    // UTF-8 is the encoding XmlWriter uses when no settings are given. When
                    // settings are passed, their Encoding is used, so the bytes are decoded the
                    // same way they were written.
                    System.Text.Encoding encoding =
                        System.Text.Encoding.UTF8;

                    if (xmlWriterSettings != null)
                        encoding = xmlWriterSettings.Encoding;

                    using (StreamReader sr = new StreamReader(ms, encoding))
                        return sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                // Any failure while writing or reading back is traced and yields null.
                Trace.WriteLine(
                    "Exception in XmlBuilder.CreateXmlString: " + e.Message);
            }

            return null;
        }


        /// <summary>
        /// Writes the full document to a writer the caller already created. It neither flushes nor
        /// closes the writer; WriteToStream does both after this returns.
        /// </summary>
        internal void WriteTo(XmlWriter writer)
        {
            writer.WriteStartDocument();

            writer.WriteStartElement(XmlTags.Root);
            // version="0.2" is written on the root of every document.
            writer.WriteAttributeString(XmlTags.Version, XmlTags.Version02);

            // Write <section type="option-dialog">
            writer.WriteStartElement(XmlTags.Section);
            writer.WriteAttributeString(XmlTags.Type, XmlTags.OptionDialog);

            // <styles>
            writer.WriteStartElement(XmlTags.Styles);


            // The styles element is written even when the list is empty, and it always comes
            // before the pages.
            foreach (Style styleXml in _styles)
            {
                writer.WriteStartElement(XmlTags.Style);
                // "ident" is passed as the name Style.WriteTo should use for the style's
                // identifier inside this element.
                styleXml.WriteTo(writer, XmlTags.Ident);
                writer.WriteEndElement();
            }

            // </styles>
            writer.WriteEndElement();


            // Pages are written inside the section after the styles block, and each one receives
            // the same true argument.
            foreach (Page pageXml in _pages)
                pageXml.WriteTo(writer, true);

            // WriteEndDocument closes every element still open, here the section and the root, so
            // no explicit end calls are needed for them.
            writer.WriteEndDocument();
        }
    }
}
