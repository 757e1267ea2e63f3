/*
 * Detects gzip-compressed streams and saves or loads an XmlDocument either as plain XML or as
 * gzip-compressed XML. Load rewinds the stream and asks IsGZipCompressed whether the first two
 * bytes are the gzip signature. It then reads through a GZipStream or reads directly, and reports
 * which it did through its out parameter. Save writes to a file, optionally through a GZipStream,
 * so its output can be read back by Load. All three methods report failure by returning false, and
 * they log any exception they catch through Trace.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace ValdeVan.Common.Extensions
{
    public static class StreamExtensions
    {
        static public bool IsGZipCompressed( this Stream stream )
        {
            try
            {
                if ( stream is null )
                    return false;
                // The gzip header is a 2 byte field at the begining
                // of the compressed stream.

                if ( !stream.CanRead )
                    return false;

                // The check seeks to the start and back, so a stream that cannot seek is reported
                // as not compressed, and Load then reads it as plain XML.
                if ( !stream.CanSeek )
                    return false;

                // GZIP: 0x1f8b  ->  0x8b1f -> 35615 LittleEndian mode
                ushort zl_header = 35615;
                var    buf       = new byte[2];

                // Lets remember where we are in the stream.
                var savedPos = stream.Position;

                // Seek to the begining of the stream and
                // try to read the first two bytes.
                stream.Seek( 0, SeekOrigin.Begin );
                // A stream shorter than two bytes leaves zeros in the buffer, so it never matches
                // the signature.
                stream.Read( buf, 0, 2 );

                // restore the desired stream position.
                stream.Seek( 0, SeekOrigin.Begin );
                stream.Position = savedPos;

                // BitConverter uses the machine's byte order; on a little-endian machine the bytes
                // 0x1f 0x8b read as 35615.
                return BitConverter.ToUInt16( buf, 0 ) == zl_header;
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in StreamExtensions.IsGZipCompressedStream: " + e.Message );
            }

            return false;
        }
    }

    public static class XmlDocumentExtensions
    {
        /// <summary>
        /// Save the xml file to a file either compressed or not
        /// </summary>
        public static bool Save( this XmlDocument xmlDocument, string fileName, bool compressed )
        {
            try
            {
                if ( xmlDocument != null )
                {
                    // FileMode.Create replaces any existing file of that name.
                    using ( var fileStream = new FileStream( fileName, FileMode.Create, FileAccess.Write ) )
                    {
                        if ( compressed )
                        {
                            // Disposing the GZipStream at the end of this inner block writes out
                            // the compressed data before the file stream is closed.
                            using ( var compressionStream = new GZipStream( fileStream, CompressionMode.Compress ) )
                            {
                                xmlDocument.Save( compressionStream );
                            }
                        }
                        else
                        {
                            xmlDocument.Save( fileStream );
                        }
                    }

                    return true;
                }
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in XmlDocumentExtensions.Save: " + e.Message );
            }

            return false;
        }

        public static bool Load( this XmlDocument xmlDocument, Stream stream, out bool compressed )
        {
            compressed = false;

            if ( xmlDocument is null || stream is null )
                return false;

            try
            {
                // rewind to stream position 0
                if ( stream.CanSeek && stream.Position != 0 )
                    stream.Seek( 0, SeekOrigin.Begin );

                if ( stream.IsGZipCompressed() )
                {
                    compressed = true;
                    // leaveOpen is true, so disposing the decompressor does not close the caller's
                    // stream.
                    using ( var decompressedStream = new GZipStream( stream, CompressionMode.Decompress, true ) )
                    {
                        xmlDocument.Load( decompressedStream );
                    }
                }
                else
                {
                    xmlDocument.Load( stream );
                }

                return true;
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in XmlDocumentExtensions.Load: " + e.Message );
            }

            return false;
        }
    }
}
