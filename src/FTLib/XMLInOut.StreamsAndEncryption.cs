using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Security.Cryptography;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Key (32 bytes) and IV (16 bytes) are taken in that order from one PasswordDeriveBytes
        /// sequence. The salt is fixed, so one password always yields the same pair, and that is
        /// what lets _f2cf5_ read what CreateCryptoStream wrote. Swapping the two GetBytes calls
        /// changes both values, and existing files no longer decrypt.
        /// </summary>
        private static RijndaelManaged _f2cf3_(string password) {
            RijndaelManaged rijndaelCSP = new RijndaelManaged();
            byte[] salt = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt);
            rijndaelCSP.Key = pdb.GetBytes(32);
            rijndaelCSP.IV = pdb.GetBytes(16);
            return rijndaelCSP;
        }

        /// <summary>
        /// The read side of CreateCryptoStream. The returned stream carries rijndaelCSP along with
        /// the transform, and closing it is left to the caller.
        /// </summary>
        private static AesCryptoHashStream _f2cf5_(Stream inputStream, String password) {
            RijndaelManaged rijndaelCSP = _f2cf3_(password);
            ICryptoTransform Decryptor = rijndaelCSP.CreateDecryptor(rijndaelCSP.Key, rijndaelCSP.IV);
            return new AesCryptoHashStream(inputStream, Decryptor, CryptoStreamMode.Read, rijndaelCSP);
        }

        private static AesCryptoHashStream CreateCryptoStream(Stream outputStream, String password) {
            RijndaelManaged rijndaelCSP = _f2cf3_(password);
            ICryptoTransform Encryptor = rijndaelCSP.CreateEncryptor(rijndaelCSP.Key, rijndaelCSP.IV);
            return new AesCryptoHashStream(outputStream, Encryptor, CryptoStreamMode.Write, rijndaelCSP);
        }

        /// <summary>
        /// Returns a reader over a plain XML, gzip, or encrypted gzip file, or null. Every
        /// exception is swallowed and also ends in null.
        /// </summary>
        public static System.Xml.XmlReader _f4777_(string filename, bool close_input) {
            try {
                XMLInOut ixio = new XMLInOut(null);
                ixio.input = null;
                ixio.password = null;
                if (filename != null && File.Exists(filename)) {
                    if (ixio.IsEncryptedFluidFile(filename)) {
                        // The key is assigned inside the call, so the one accepted by _f476d_
                        // stays in ixio.password for the decryption below. If both keys fail, null
                        // is returned.
                        if (!ixio._f476d_(filename, ixio.password = SharedResources.DerivedKey1)) {
                            if (!ixio._f476d_(filename, ixio.password = SharedResources.DerivedKey2)) {
                                return null;
                            }
                        }
                    }

                    try {
                        string line = string.Empty;
                        using (StreamReader sr = new StreamReader(filename)) {
                            line = sr.ReadLine();
                        }

                        // The first text line decides the format: "<?xml" (any case) is plain XML,
                        // and anything else is binary. For an empty file ReadLine gives null, the
                        // call throws, and the catch leaves input null.
                        if (line.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase)) {
                            ixio.input = XmlReader.Create(filename);
                        } else {
                            AesCryptoHashStream cs = null;
                            GZipStream gzipstream = null;

                            // This stream is not in a using block because the returned reader
                            // keeps reading from it. It is closed here only on the failure paths.
                            FileStream filestream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

                            // Decryption is tried only when a key was accepted and the header
                            // check passes. Otherwise the file has to be raw gzip.
                            if (!string.IsNullOrEmpty(ixio.password) && ReadEncryptedFileHeader(filestream)) {
                                cs = XMLInOut._f2cf5_(filestream, ixio.password);
                                gzipstream = new GZipStream(cs.cs, CompressionMode.Decompress);
                            } else {
                                if (!IsGZipStream(filestream)) {
                                    filestream.Close();
                                    return null;
                                }

                                gzipstream = new GZipStream(filestream, CompressionMode.Decompress);
                            }

                            XmlReaderSettings xset = new XmlReaderSettings();
                            // close_input decides whether disposing the returned reader also
                            // closes the gzip stream and the file under it.
                            xset.CloseInput = close_input;

                            try {
                                ixio.input = XmlReader.Create(gzipstream, xset);
                            }
                            catch {
                                // If Create throws, input stays null, and the file handle is
                                // released before null is returned.
                                filestream.Close();
                            }
                        }
                    }
                    catch {
                    }

                }
                return ixio.input;
            }
            catch {
            }
            return null;
        }

        public static byte[] _f4779_(string filename, String password) {
            bool highCompression;
            return _f4779_(filename, password, out highCompression);
        }

        /// <summary>
        /// Loads the whole file into memory, decrypted and decompressed as needed, and returns null
        /// on any failure. highCompression comes from the gzip header and is false otherwise.
        /// </summary>
        public static byte[] _f4779_(string filename, String password, out bool highCompression) {
            FileStream fs = null;

            highCompression = false;

            try {
                // Below the processor-speed threshold, only names ending in "img.db" are loaded
                // here; every other file gives null. A null filename throws at ToLower, and the
                // outer catch returns null.
                if (Win.ApplicationProcessorSpeed() < 1000000000 && !filename.ToLower().EndsWith("img.db")) {
                    return null;
                }

                if (filename != null && File.Exists(filename)) {
                    string line = string.Empty;

                    char[] chars = new char[2];

                    // The first text line picks the format, as in _f4777_. An empty file gives a
                    // null line, which throws and ends in null.
                    using (StreamReader sr = new StreamReader(filename)) {
                        line = sr.ReadLine();
                    }

                    using (fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, 1000000)) {
                        if (fs != null && fs.CanRead) {
                            if (line.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase)) {
                                int len = 0;
                                // Plain XML is returned byte for byte. Only a read that fills the
                                // whole array is accepted; a short read falls through to null.
                                byte[] res = new byte[fs.Length];

                                try {
                                    len = fs.Read(res, 0, res.Length);
                                }
                                catch {
                                    len = 0;
                                }
                                if (len == res.Length) {
                                    return res;
                                }
                            } else {


                                long totalLen = 0;

                                List<byte[]> bufferlist = new List<byte[]>();
                                byte[] b = null;
                                int bLen = 0;

                                AesCryptoHashStream cs = null;
                                GZipStream gzipstream = null;

                                MemoryStream s = null;

                                try {
                                    int BUFFSIZE = 1000000;
                                    // The chunk size starts at the compressed length and is at
                                    // least BUFFSIZE. A 300,000-byte file decompresses in
                                    // 1,000,000-byte chunks, and a 5,000,000-byte file in
                                    // 5,000,000-byte chunks.
                                    long nBytesToDecompress = fs.Length;
                                    
                                    if (password != null && password.Length > 0 && ReadEncryptedFileHeader(fs)) {

                                        cs = XMLInOut._f2cf5_(fs, password);
                                        gzipstream = new GZipStream(cs.cs, CompressionMode.Decompress);
                                    } else {

                                        // The first two gzip bytes 1F 8B read little-endian as
                                        // 0x8B1F. Byte 8 is the gzip extra-flags field, where 2
                                        // marks maximum compression. Position goes back to 0 so
                                        // GZipStream sees the full header. A file that is neither
                                        // encrypted nor gzip leaves gzipstream null, so totalLen
                                        // stays 0 and null is returned.
                                        byte[] buffer0 = new byte[9];
                                        fs.Read(buffer0, 0, 9);
                                        fs.Position = 0;
                                        if (BitConverter.ToUInt16(buffer0, 0) == 0x8B1F) { // zipped
                                            if (buffer0[8] == 2) {
                                                highCompression = true;
                                            }

                                            gzipstream = new GZipStream(fs, CompressionMode.Decompress);
                                        }
                                    }

                                    if (gzipstream != null) {
                                        if (nBytesToDecompress < BUFFSIZE) {
                                            nBytesToDecompress = BUFFSIZE;
                                        }

                                        // A chunk that is filled only partly means the stream has
                                        // ended. If the data ends exactly on a chunk boundary, one
                                        // more pass reads 0 bytes and stops without adding a
                                        // chunk.
                                        while (1 == 1) {
                                            byte[] buffer = new byte[nBytesToDecompress];
                                            int len = 0;
                                            int n;
                                            // Read may return fewer bytes than asked for, so it is
                                            // repeated until the chunk is full or 0 comes back.
                                            while (len < buffer.Length && (n = gzipstream.Read(buffer, len, buffer.Length - len)) > 0) {
                                                len += n;
                                            }
                                            if (len > 0) {
                                                totalLen += len;
                                                bufferlist.Add(buffer);
                                                // b and bLen keep the last non-empty chunk and its
                                                // fill, so the join below copies only the used part
                                                // of that chunk.
                                                bLen = len;
                                                b = buffer;
                                            }
                                            if (len < buffer.Length) {
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch {
                                    // Any failure during decompression discards the chunks already
                                    // read, so null is returned rather than partial data.
                                    totalLen = 0;
                                }

                                if (s != null) {
                                    s.Close();
                                    s.Dispose();
                                }

                                // The file stream itself is closed by the enclosing using.
                                if (gzipstream != null) {
                                    gzipstream.Close();
                                    gzipstream.Dispose();
                                }

                                if (cs != null) {
                                    cs.Close();
                                    cs.Dispose();
                                }

                                if (totalLen > 0) {
                                    try {
                                        // Every chunk except the last is full, because the loop
                                        // stops at the first short one. Chunks of 1,000,000 +
                                        // 1,000,000 + 250,000 used bytes give totalLen 2,250,000.
                                        // b1 != b compares references, so only the last chunk is
                                        // copied with bLen.
                                        byte[] buffer = new byte[totalLen];
                                        int destPos = 0;

                                        foreach (byte[] b1 in bufferlist) {
                                            if (b1 != b) {
                                                Buffer.BlockCopy(b1, 0, buffer, destPos, b1.Length);
                                                destPos += b1.Length;
                                            } else {                        // last buffer
                                                Buffer.BlockCopy(b1, 0, buffer, destPos, bLen);
                                            }
                                        }

                                        return buffer;
                                    }
                                    catch {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Because CloseInput is set, disposing input also closes ms.
        /// </summary>
        public bool open_stream(System.IO.Stream ms) {
            if (ms != null) {
                XmlReaderSettings xset = new XmlReaderSettings();
                xset.CloseInput = true;
                try {
                    if (ms != null) {
                        input = XmlReader.Create(ms, xset);
                    }
                }
                catch {
                }

                return input != null;
            }

            return false;
        }

        /// <summary>
        /// MemoryStream arguments bind to this overload rather than the Stream one; the behaviour
        /// is the same.
        /// </summary>
        public bool open_stream(MemoryStream ms) {
            if (ms != null) {
                XmlReaderSettings xset = new XmlReaderSettings();
                xset.CloseInput = true;

                try {
                    input = XmlReader.Create(ms, xset);
                }
                catch {
                }

                return input != null;
            }

            return false;
        }

        /// <summary>
        /// Data starting with the gzip magic 1F 8B is decompressed while it is read; any other data
        /// is read as XML directly. Two bytes or fewer return false.
        /// </summary>
        public bool open_stream(byte[] all) {
            if (all != null && all.Length > 2) {
                if (all[0] == 0x1f && all[1] == 0x8b) {
                    MemoryStream ms = new MemoryStream(all, 0, all.Length, false);
                    GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress);

                    // The GZipStream is typed as Stream, so the general overload takes it.
                    // Disposing the reader then closes gzip and, through it, ms.
                    return open_stream(gzip);
                } else {
                    MemoryStream ms = new MemoryStream(all, 0, all.Length, false);
                    return open_stream(ms);
                }
            }

            return false;
        }

        /// <summary>
        /// Tries the in-memory load first, which also sets high_compression. If that gives nothing,
        /// it streams the file with the same format detection as _f4777_, using this instance's
        /// password.
        /// </summary>
        private bool OpenInput(string filename) {
            input = null;

            if (filename != null && File.Exists(filename)) {
                try {

                    byte[] data = _f4779_(filename, password, out high_compression);
                    if (data != null && open_stream(data)) {
                        return true;
                    }

                    string line = string.Empty;

                    using (StreamReader sr = new StreamReader(filename)) {
                        line = sr.ReadLine();
                    }

                    if (line.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase)) {
                        input = XmlReader.Create(filename);
                    } else {
                        AesCryptoHashStream cs = null;
                        GZipStream gzipstream = null;

                        FileStream filestream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

                        if (password != null && password.Length > 0 && ReadEncryptedFileHeader(filestream)) {
                            cs = XMLInOut._f2cf5_(filestream, password);
                            gzipstream = new GZipStream(cs.cs, CompressionMode.Decompress);
                        } else {
                            // A file that is neither decryptable with this password nor gzip is
                            // rejected.
                            if (!IsGZipStream(filestream)) {
                                filestream.Close();
                                return false;
                            }

                            gzipstream = new GZipStream(filestream, CompressionMode.Decompress);
                        }

                        XmlReaderSettings xset = new XmlReaderSettings();
                        xset.CloseInput = true;

                        try {
                            input = XmlReader.Create(gzipstream, xset);
                        }
                        catch {
                            filestream.Close();
                        }
                    }
                }
                catch {
                }
            }

            return input != null;
        }

        /// <summary>
        /// The inverse of _f4780_. Any other code gives an empty string, which _f4780_ maps back to
        /// 0.
        /// </summary>
        public static string _f477f_(int alignment) {
            switch (alignment) {
                case 4:
                    return "L";
                case 6:
                    return "R";
                case 8:
                    return "T";
                case 2:
                    return "B";
                case 7:
                    return "TL";
                case 9:
                    return "TR";
                case 1:
                    return "BL";
                case 3:
                    return "BR";
            }

            return "";
        }

        /// <summary>
        /// Matching is case-sensitive. Null or unknown text gives 0, because a switch on a null
        /// string goes to the default.
        /// </summary>
        private static int _f4780_(string alignment) {
            switch (alignment) {
                case "L":
                    return 4;
                case "R":
                    return 6;
                case "T":
                    return 8;
                case "B":
                    return 2;
                case "TL":
                    return 7;
                case "TR":
                    return 9;
                case "BL":
                    return 1;
                case "BR":
                    return 3;
            }

            return 0;
        }

        /// <summary>
        /// Every value not listed, auto included, is written as _f4585_.
        /// </summary>
        public static string _f4781_(DesignationPos value) {
            if (value == DesignationPos.NE) {
                return "NE";
            } else if (value == DesignationPos.NW) {
                return "NW";
            } else if (value == DesignationPos.SE) {
                return "SE";
            } else if (value == DesignationPos.SW) {
                return "SW";
            } else if (value == DesignationPos.N) {
                return "N";
            } else if (value == DesignationPos.E) {
                return "E";
            } else if (value == DesignationPos.S) {
                return "S";
            } else if (value == DesignationPos.W) {
                return "W";
            } else {                        // auto
                return _f4585_;
            }
        }

        /// <summary>
        /// Like every XMLWriteAttribute overload here, this returns false instead of throwing when
        /// the writer fails. output has to be inside a start element for attributes to be written.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, DesignationPos value) {
            try {
                output.WriteStartAttribute(internal_name);
                output.WriteValue(_f4781_(value));
                output.WriteEndAttribute();

                return true;
            } catch {
            }
            return false;
        }

        /// <summary>
        /// WriteValue formats the double by XML Schema rules, which do not depend on culture.
        /// _f4785_ and the array overload use number_format with "G" instead.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, double value) {
            try {
                output.WriteStartAttribute(internal_name);
                output.WriteValue(value);
                output.WriteEndAttribute();
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, bool value) {
            try {
                output.WriteAttributeString(internal_name, value ? _f4516_ : _f4517_);
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The number is appended to the attribute name: name "p" with num 3 gives attribute "p3".
        /// </summary>
        private bool _f4785_(string internal_name, int num, double value) {    // number at the end of name, value
            try {
                output.WriteAttributeString(internal_name + num.ToString(), String.Format(number_format, "{0:G}", value));
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Values are space-separated, and the trailing space is trimmed. An empty array writes an
        /// empty attribute, and a null array returns false.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, double[] value_array) {
            try {
                StringBuilder sb = new StringBuilder();

                foreach (double value in value_array) {
                    sb.Append(String.Format(number_format, "{0:G}", value) + " ");
                }
                output.WriteAttributeString(internal_name, sb.ToString().TrimEnd(new char[] { ' ' }));
            } catch {
                return false;
            }
            return true;
        }

        private bool XMLWriteAttribute(string internal_name, int value) {
            try {
                output.WriteAttributeString(internal_name, value.ToString());
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always eight hex digits, with negative values in two's complement: -16777216 gives
        /// "#FF000000".
        /// </summary>
        private bool _f4788_(string internal_name, int value, int digits) {       // ARGB format
            try {
                output.WriteAttributeString(internal_name, String.Format("#{0:X8}", value));
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ToArgb puts alpha first, so Color.Red is written as "#FFFF0000".
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, Color col) {            // ARGB format
            return _f4788_(internal_name, col.ToArgb(), 8);
        }

        /// <summary>
        /// The flat end and flat join flags go out as separate attributes, before the mask is
        /// applied. After masking, a base style that matches none of the four writes no
        /// internal_name attribute but still returns true.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, LineStyle value) {
            try {
                if ((value & LineStyle.STY_FLAT_END) == LineStyle.STY_FLAT_END) {
                    output.WriteAttributeString("line-end", "flat");
                }

                if ((value & LineStyle.STY_FLAT_JOIN) == LineStyle.STY_FLAT_JOIN) {
                    output.WriteAttributeString("line-join", "flat");
                }

                value = value & LineStyle.STY_BITMASK;

                if (value == LineStyle.STY_STDLINE) {
                    output.WriteAttributeString(internal_name, _f4518_);
                } else if (value == LineStyle.STY_DOT) {
                    output.WriteAttributeString(internal_name, _f4519_);
                } else if (value == LineStyle.STY_DASH) {
                    output.WriteAttributeString(internal_name, _f451a_);
                } else if (value == LineStyle.STY_DASHDOT) {
                    output.WriteAttributeString(internal_name, _f451b_);
                }
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Directions are written as degrees counter-clockwise from E: N is 90, W is 180, S is 270.
        /// An unlisted value writes nothing.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection value) {
            try {
                if (value == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.E) {
                    output.WriteAttributeString(internal_name, "0");
                } else if (value == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.NE) {
                    output.WriteAttributeString(internal_name, "45");
                } else if (value == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.N) {
                    output.WriteAttributeString(internal_name, "90");
                } else if (value == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.NW) {
                    output.WriteAttributeString(internal_name, "135");
                } else if (value == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.W) {
                    output.WriteAttributeString(internal_name, "180");
                } else if (value == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.SW) {
                    output.WriteAttributeString(internal_name, "225");
                } else if (value == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.S) {
                    output.WriteAttributeString(internal_name, "270");
                } else if (value == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.SE) {
                    output.WriteAttributeString(internal_name, "315");
                }
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The stored text is the enum member name in lower case, so renaming a member changes what
        /// gets written.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, FTComponent.ComponentGraphics.TriConStyle style) {
            try {
                output.WriteAttributeString(internal_name, style.ToString().ToLower());
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any value other than All or None is written as _f4538_.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, FTCircuit.ApplyScope flag) {
            try {
                if (flag == FTCircuit.ApplyScope.All) {
                    output.WriteAttributeString(internal_name, _f453a_);
                } else if (flag == FTCircuit.ApplyScope.None) {
                    output.WriteAttributeString(internal_name, _f4537_);
                } else {
                    output.WriteAttributeString(internal_name, _f4538_);
                }
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every style other than Arc writes _f4537_, the same text that ApplyScope.None uses.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, FTCircuit.CircuitConnectionStyle style) {
            try {
                if (style == FTCircuit.CircuitConnectionStyle.Arc) {
                    output.WriteAttributeString(internal_name, _f455e_);
                } else {
                    output.WriteAttributeString(internal_name, _f4537_);
                }
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any value other than Description or LikeProduct is written as _f4538_.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, FTCircuit.MasterDescription flag) {
            try {
                if (flag == FTCircuit.MasterDescription.Description) {
                    output.WriteAttributeString(internal_name, _f4612_);
                } else if (flag == FTCircuit.MasterDescription.LikeProduct) {
                    output.WriteAttributeString(internal_name, _f4539_);
                } else {
                    output.WriteAttributeString(internal_name, _f4538_);
                }
            } catch {
                return false;
            }

            return true;
        }


        /// <summary>
        /// An unlisted location writes no attribute but returns true.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, FTComponent.ComponentGraphics.ZLocation value) {
            try {
                if (value == FTComponent.ComponentGraphics.ZLocation.Foreground) {
                    output.WriteAttributeString(internal_name, _f469a_);
                } else if (value == FTComponent.ComponentGraphics.ZLocation.Symbols) {
                    output.WriteAttributeString(internal_name, _f469c_);
                } else if (value == FTComponent.ComponentGraphics.ZLocation.Background) {
                    output.WriteAttributeString(internal_name, _f469b_);
                }
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitLength value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitLengthStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitArea value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitAreaStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitCurrent value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitCurrentStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitVoltage value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitVoltageStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitResistance value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitResistanceStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitCapacitance value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitCapacitanceStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitFrequency value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitFrequencyStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitPower value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitPowerStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitApparentPower value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitApparentPowerStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitReactivePower value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitReactivePowerStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitTemperature value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitTemperatureStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitTime value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitTimeStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitResistivity value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitResistivityStr(value));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, FTUnitVoltageContactRate value) {
            try {
                output.WriteAttributeString(internal_name, FTConvert.GetUnitVoltageContactRateStr(value));
            } catch {
                return false;
            }

            return true;
        }
        
        private bool XMLWriteAttribute(string internal_name, int[] value_array) {
            try {
                StringBuilder sb = new StringBuilder();

                foreach (int value in value_array) {
                    sb.Append(value.ToString() + " ");
                }
                output.WriteAttributeString(internal_name, sb.ToString().TrimEnd(new char[] { ' ' }));
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, long value) {
            try {
                output.WriteAttributeString(internal_name, value.ToString());
            } catch {
                return false;
            }

            return true;
        }

        private bool XMLWriteAttribute(string internal_name, long[] value_array) {
            try {
                StringBuilder sb = new StringBuilder();

                foreach (long value in value_array) {
                    sb.Append(value.ToString() + " ");
                }
                output.WriteAttributeString(internal_name, sb.ToString().TrimEnd(new char[] { ' ' }));
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each inner array is bracketed and space-separated, with no separator between groups:
        /// {{1,2},{3}} gives "[1 2][3]", and an empty inner array gives "[]".
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, long[][] val_array) {
            try {
                StringBuilder sb = new StringBuilder();

                foreach (long[] value_array in val_array) {
                    sb.Append("[");

                    int index = 0;
                    foreach (long value in value_array) {
                        sb.Append(value.ToString());
                        if (++index < value_array.Length) {
                            sb.Append(" ");
                        }
                    }

                    sb.Append("]");
                }

                output.WriteAttributeString(internal_name, sb.ToString().TrimEnd(new char[] { ' ' }));
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Regular (no bits set) has its own token. Otherwise the flags are listed in the fixed
        /// order bold, italic, strikeout, underline, joined by commas without spaces.
        /// Bold|Underline gives _f451d_ + "," + _f4520_.
        /// </summary>
        public static string FontStyleToString(System.Drawing.FontStyle value) {
            try {
                StringBuilder sb = new StringBuilder();

                if (value == System.Drawing.FontStyle.Regular) {
                    sb.Append(_f451c_);
                } else {

                    if ((value & System.Drawing.FontStyle.Bold) != 0) {
                        sb.Append(_f451d_);
                    }

                    if ((value & System.Drawing.FontStyle.Italic) != 0) {
                        if (sb.Length > 0) {
                            sb.Append(",");
                        }
                        sb.Append(_f451e_);
                    }

                    if ((value & System.Drawing.FontStyle.Strikeout) != 0) {
                        if (sb.Length > 0) {
                            sb.Append(",");
                        }
                        sb.Append(_f451f_);
                    }

                    if ((value & System.Drawing.FontStyle.Underline) != 0) {
                        if (sb.Length > 0) {
                            sb.Append(",");
                        }
                        sb.Append(_f4520_);
                    }
                }

                return sb.ToString();
            } catch {
            }

            return string.Empty;
        }

        private bool XMLWriteAttribute(string internal_name, System.Drawing.FontStyle value) {
            try {
                output.WriteAttributeString(internal_name, FontStyleToString(value));
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An unlisted mode writes no attribute but returns true.
        /// </summary>
        private bool XMLWriteAttribute(string internal_name, RepairLists.RepairListSet.RepairList.RepairMode value) {
            try {
                if (value == RepairLists.RepairListSet.RepairList.RepairMode.None) {
                    output.WriteAttributeString(internal_name, _f4537_);
                } else if (value == RepairLists.RepairListSet.RepairList.RepairMode.Manual) {
                    output.WriteAttributeString(internal_name, _f47e0_);
                } else if (value == RepairLists.RepairListSet.RepairList.RepairMode.Automatic) {
                    output.WriteAttributeString(internal_name, _f47e1_);
                }
            } catch {
                return false;
            }

            return true;
        }
    }
}
