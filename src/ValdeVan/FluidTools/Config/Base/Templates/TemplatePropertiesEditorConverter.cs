/*
 * Converts a TemplateTree to and from a string. The tree is written into an XML document under a
 * "template-tree" root, the document is serialized as text, and that text is encoded as UTF-16
 * bytes and then Base64. ConvertFrom runs the same steps backwards and rebuilds the tree through
 * XmlSettingsReader. Only string is handled as the other side of a conversion, and all other types
 * fall to the TypeConverter defaults.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
    public class TemplatePropertiesEditorConverter : TypeConverter
    {
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            if ( sourceType == typeof( string ) )
                return true;
            else
                return base.CanConvertFrom( context, sourceType );
        }

        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if ( destinationType == typeof( string ) )
                return true;
            else
                return base.CanConvertTo( context, destinationType );
        }

        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            if ( !( value is string base64Input ) )
                return base.ConvertFrom( context, culture, value );
            else
            {
                XmlDocument xmlDoc = DeserializeFromBase64String(base64Input);
                // The tree is read from the first child of the document element, below the wrapper
                // root that ConvertToXmlDoc creates.
                TemplateTree result = XmlSettingsReader.LoadTemplateTree( xmlDoc.DocumentElement.FirstChild );
                return result;
            }
        }

        public override object ConvertTo(
            ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            // A string target and a TemplateTree value are both required; anything else is left to
            // the base converter.
            if ( destinationType != typeof( string ) || !( value is TemplateTree templateTree ) )
                return base.ConvertTo( context, culture, value, destinationType );
            else
            {
                XmlDocument xmlDoc = ConvertToXmlDoc( templateTree );
                string xmlToString = SerializeToString( xmlDoc );
                return xmlToString;
            }
        }

        private static string SerializeToString( XmlDocument doc )
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            using ( XmlWriter xmlWriter = XmlWriter.Create( sb, settings ) )
                doc.WriteContentTo( xmlWriter );

            // UnicodeEncoding yields UTF-16 little-endian bytes, matching the string the XmlWriter
            // built in the StringBuilder; DeserializeFromBase64String loads these bytes back into
            // an XmlDocument.
            var encoding = new UnicodeEncoding();
            { 
                string base64String = Convert.ToBase64String( encoding.GetBytes(sb.ToString()) );
                return base64String;
            }
        }

        private static XmlDocument ConvertToXmlDoc( TemplateTree templateTree )
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement( "template-tree" );
            XmlSettingsWriter.WriteTemplateTreeOption( root, templateTree.Root, true, true );
            doc.AppendChild( (XmlNode) root );
            return doc;
        }

        private static XmlDocument DeserializeFromBase64String( string base64Input )
        {
            XmlDocument doc = new XmlDocument();
            // Convert.FromBase64String throws FormatException for text that is not valid Base64,
            // and nothing in this class catches it.
            byte[] buffer = Convert.FromBase64String( base64Input );
            using (MemoryStream stream = new MemoryStream(buffer))
                doc.Load((Stream)stream);
            {
                return doc;
            }
        }
    }
}
