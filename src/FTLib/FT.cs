/*
 * Reads and interprets legacy circuit files, and converts the file's line-style names and packed
 * colours. DetectLanguage reads the first line through CharsetGetLine, and it sets the static
 * _f3de1_ that later CharsetGetLine calls use to choose between the byte-remapping
 * java_string_decode and the _f3de2_ encoding. GetSchaltkreisInfo runs that header check, then
 * walks the records from LegacyCircuitReader to collect description texts and, if asked, a preview
 * bitmap; its overloads only open a file or memory stream and forward. The remap tables in
 * java_string_decode and lang_map in MapLanguageText are static and built on first use. The other
 * helpers fit an outline picture to a component, turn areas into cylinder diameters and load a
 * circuit from a file name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace FTLib
{
    public partial class FT
    {
        private static bool CharsetGetLine_java;

        /// <summary>
        /// Exact, case-sensitive match on the enum name; any other string, including null, gives
        /// default_value, which is STY_STDLINE unless the caller passes another.
        /// </summary>
        public static LineStyle LineStyleParse(string str, LineStyle default_value = LineStyle.STY_STDLINE)
        {
            LineStyle result;
            switch (str)
            {
            case "STY_NOLINE":
                result = LineStyle.STY_NOLINE;
                break;
            case "STY_STDLINE":
                result = LineStyle.STY_STDLINE;
                break;
            case "STY_DASH":
                result = LineStyle.STY_DASH;
                break;
            case "STY_DOT":
                result = LineStyle.STY_DOT;
                break;
            case "STY_DASHDOT":
                result = LineStyle.STY_DASHDOT;
                break;
            case "STY_XOR":
                result = LineStyle.STY_XOR;
                break;
            case "STY_STD_END_CORRECTION":
                result = LineStyle.STY_STD_END_CORRECTION;
                break;
            case "STY_NO_VALUE":
                result = LineStyle.STY_NO_VALUE;
                break;
            default:
                result = default_value;
                break;
            }
            return result;
        }

        /// <summary>
        /// Counterpart of LineStyleParse; a value not listed here, such as an out-of-range cast,
        /// comes back as "STY_STDLINE", so parsing that text gives STY_STDLINE rather than the
        /// original value.
        /// </summary>
        public static string GetLineStyleText(LineStyle style)
        {
            string result;
            switch (style)
            {
            case LineStyle.STY_NOLINE:
                result = "STY_NOLINE";
                break;
            case LineStyle.STY_STDLINE:
                result = "STY_STDLINE";
                break;
            case LineStyle.STY_DASH:
                result = "STY_DASH";
                break;
            case LineStyle.STY_DOT:
                result = "STY_DOT";
                break;
            case LineStyle.STY_DASHDOT:
                result = "STY_DASHDOT";
                break;
            case LineStyle.STY_XOR:
                result = "STY_XOR";
                break;
            case LineStyle.STY_STD_END_CORRECTION:
                result = "STY_STD_END_CORRECTION";
                break;
            case LineStyle.STY_NO_VALUE:
                result = "STY_NO_VALUE";
                break;
            default:
                result = "STY_STDLINE";
                break;
            }
            return result;
        }

        /// <summary>
        /// The low byte is red, the next is green and the third is blue; the top byte is ignored
        /// and alpha is always 255. Example: 0x00FF8000 gives r=0, g=128, b=255.
        /// </summary>
        public static Color GetColorFromFTInt(int col)
        {
            int r = col & 0xFF;
            int g = (col & 0xFF00) >> 8;
            int b = (col & 0xFF0000) >> 16;
            Color result = Color.FromArgb(255, r, g, b);
            return result;
        }

        /// <summary>
        /// Same unpacking with alpha from a, expected in 0..1: a=0.5 gives (byte)127.5 = 127.
        /// </summary>
        public static Color GetColorFromFTInt(int col, double a)
        {
            int r = col & 0xFF;
            int g = (col & 0xFF00) >> 8;
            int b = (col & 0xFF0000) >> 16;
            Color result = Color.FromArgb((byte)(a*255), r, g, b);
            return result;
        }

        /// <summary>
        /// On first call builds eight 256-entry tables: each row starts as the identity, is
        /// shuffled by swaps read from _f3dda_ and _f3ddb_, and then inverted into map_str_i.
        /// Decoding looks up every byte in the inverse row picked by the text length.
        /// </summary>
        public static string java_string_decode(byte[] str)
        {
            if (map_str == null)
            {
                map_str = new byte[8, 256];
                map_str_i = new byte[8, 256];
                for (int i = 0; i < 8; i++)
                {
                    for (int j = 0; j < 256; j++)
                    {
                        map_str[i, j] = (byte)j;
                        if (j >= 255)
                        {
                            break;
                        }
                    }
                    for (int k = 0; k <= 255; k++)
                    {
                        // Each entry is three decimal digit characters: "255" gives 2*100 + 5*10 +
                        // 5 = 255. The final "- 48L" subtracts '0' from the last digit.
                        long num = (long)(_f3dda_[i][3 * k] - '0') * 100L + (long)(_f3dda_[i][3 * k + 1] - '0') * 10L + (long)_f3dda_[i][3 * k + 2] - 48L;
                        long num2 = (long)(_f3ddb_[i][3 * k] - '0') * 100L + (long)(_f3ddb_[i][3 * k + 1] - '0') * 10L + (long)_f3ddb_[i][3 * k + 2] - 48L;
                        long num3 = num & 127L;
                        long num4 = num2 & 127L;
                        // A swap is skipped when either index's low seven bits equals one of the
                        // excluded codes, or when both indexes share the same low seven bits.
                        if (num3 != 92L && num4 != 92L && num3 != 34L && num4 != 34L && num3 != 32L && num4 != 32L && num3 != 26L && num4 != 26L && num3 != num4 && num3 != 0L && num3 != 10L && num3 != 13L && num4 != 0L && num4 != 10L && num4 != 13L)
                        {
                            // Only swaps are applied, so each row stays a permutation of 0..255
                            // and the inverse built below is well defined.
                            byte b = map_str[i, num];
                            map_str[i, num] = map_str[i, num2];
                            map_str[i, num2] = b;
                            if (k >= 255)
                            {
                                break;
                            }
                        }
                    }
                    for (int k = 0; k <= 255; k++)
                    {
                        // Inverts the row: if map_str[i,5] is 9, then map_str_i[i,9] becomes 5.
                        map_str_i[i, (int)map_str[i, k]] = (byte)k;
                        if (k >= 255)
                        {
                            break;
                        }
                    }
                }
            }
            // The length is the count of bytes before the first zero, so the array must contain a
            // zero byte after the text.
            int num5 = 0;
            while (str[num5] != 0)
            {
                num5++;
            }
            string text = "";
            for (int k = 0; k < num5; k++)
            {
                // The row is length mod 8, so the same byte decodes differently in a 10-byte text
                // (row 2) than in an 11-byte one (row 3). The caller's array is overwritten with
                // the decoded bytes.
                str[k] = map_str_i[num5 % 8, (int)str[k]];
                // Each decoded byte becomes the char with the same code, in the range U+0000 to
                // U+00FF.
                text += ((char)str[k]).ToString();
            }
            return text;
        }

        /// <summary>
        /// Reads one line of raw bytes. LF, CR or a zero byte ends it and is not stored, and any
        /// CR/LF bytes that follow are consumed too, so CRLF pairs and blank lines are skipped.
        /// ReadByte throws at end of stream if no terminator came first.
        /// </summary>
        public static string CharsetGetLine(BinaryReader fptr)
        {
            // The new array is zero-filled, so the byte after the last stored one is zero;
            // java_string_decode uses it to find the end.
            byte[] array = new byte[1000];
            int num = 0;
            byte b;
            while (true)
            {
                byte b2 = fptr.ReadByte();
                b = b2;
                if (b2 == 10 || b == 13 || b == 0)
                {
                    break;
                }
                array[num++] = b;
            }
            while (true)
            {
                // PeekChar returns -1 at end of stream, which casts to 255 and ends the loop.
                byte b3 = (byte)fptr.PeekChar();
                b = b3;
                if (b3 != 10 && b != 13)
                {
                    break;
                }
                fptr.ReadByte();
            }
            string result;
            // An empty line gives null, which DetectLanguage treats as failure.
            if (num < 1)
            {
                result = null;
            }
            else if (_f3de1_ == 2L)
            {
                // Mode 2, set by DetectLanguage, decodes the bytes through the remap tables.
                result = java_string_decode(array);
            }
            else if (_f3de1_ == 1L)
            {
                if ((array[0] & 128) != 0)
                {
                    result = _f3de2_.GetString(array, 0, num);
                }
                else
                {
                    result = _f3de2_.GetString(array, 0, num);
                }
            }
            else
            {
                // Any mode other than 2 or 1 also uses the _f3de2_ encoding.
                result = _f3de2_.GetString(array, 0, num);
            }
            return result;
        }

        /// <summary>
        /// Checks that the first line names the given kind, first in mode 2 and then, if needed, in
        /// mode 1 after a rewind. _f3de1_ stays at the mode of the last attempt, so the following
        /// CharsetGetLine calls read the rest of the file the same way.
        /// </summary>
        public static bool DetectLanguage(BinaryReader _pin_, string kind, bool message)
        {
            // Every call starts in mode 2, so a mode left by an earlier file does not carry over.
            _f3de1_ = 2L;
            string text;
            if ((text = CharsetGetLine(_pin_)) == null)
            {
                return false;
            }
            // Splitting on space, dot and colon leaves empty tokens where separators are adjacent,
            // and those count toward the lengths tested below.
            string[] array = text.Split(new char[]
            {
                ' ',
                '.',
                ':'
            });
            // Too few tokens fails at once, without trying mode 1.
            if (array.Length <= 2)
            {
                return false;
            }
            string a = array[1];
            // Mode 2 is accepted only with exactly eight tokens whose second is kind; anything
            // else falls back to mode 1.
            if (!(a == kind) || array.Length != 8)
            {
                _f3de1_ = 1L;
                // Rewinds so the same first line is read again with the plain encoding.
                _pin_.BaseStream.Seek(0L, SeekOrigin.Begin);
                if ((text = CharsetGetLine(_pin_)) == null)
                {
                    return false;
                }
                array = text.Split(new char[]
                {
                    ' ',
                    '.',
                    ':'
                });
                // Mode 1 is looser: at least eight tokens, with the second equal to kind.
                if (array.Length < 8)
                {
                    return false;
                }
                string a2 = array[1];
                if (!(a2 == kind))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the description fields only; no preview is built.
        /// </summary>
        public static FT.CircuitInfo GetSchaltkreisInfo(string filename)
        {
            Bitmap bitmap;
            FT.CircuitInfo result = GetSchaltkreisInfo(filename, out bitmap, false);
            return result;
        }

        public static FT.CircuitInfo GetSchaltkreisInfo(Stream stream)
        {
            Bitmap bitmap;
            FT.CircuitInfo result = GetSchaltkreisInfo(stream, out bitmap, false);
            return result;
        }

        /// <summary>
        /// A null array or any exception gives a default CircuitInfo.
        /// </summary>
        public static FT.CircuitInfo GetSchaltkreisInfo(byte[] bin_data)
        {
            try
            {
                if (bin_data != null)
                {
                    using (MemoryStream memoryStream = new MemoryStream(bin_data))
                    {
                        Bitmap bitmap;
                        FT.CircuitInfo result = GetSchaltkreisInfo(memoryStream, out bitmap, false);
                        return result;
                    }
                }
            }
            catch
            {
            }
            return default(FT.CircuitInfo);
        }

        /// <summary>
        /// Same as the file overload but asks for the preview picture as well.
        /// </summary>
        public static FT.CircuitInfo GetSchaltkreisInfo(string filename, out Bitmap preview)
        {
            FT.CircuitInfo result = GetSchaltkreisInfo(filename, out preview, true);
            return result;
        }

        /// <summary>
        /// Errors from opening the file are not caught here and reach the caller.
        /// </summary>
        public static FT.CircuitInfo GetSchaltkreisInfo(string filename, out Bitmap preview, bool get_preview)
        {
            FT.CircuitInfo result;
            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                result = GetSchaltkreisInfo(fileStream, out preview, get_preview);
            }
            return result;
        }

        /// <summary>
        /// Translates a known phrase into the language given by lang_id, using a table loaded once
        /// from lang_map.txt. An unknown phrase or language, null or empty text, or any exception
        /// returns text unchanged.
        /// </summary>
        public static string MapLanguageText(string text, string lang_id)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }
                // lang_map is assigned before the file is read, so later calls use whatever it
                // holds and never reload it, even if the resource was missing or loading threw.
                if (lang_map == null)
                {
                    lang_map = new Dictionary<int, Dictionary<string, string>>();
                    List<string> list = new List<string>();
                    using (Stream stream = SharedResources.OpenResourceStream(Path.Combine(SharedResources.KnowledgeBasePath, "lang_map.txt")))
                    {
                        if (stream != null)
                        {
                            Encoding encoding = FTConvert.GetEncodingFromLang(SharedResources.language_program, _f3de2_);
                            using (StreamReader streamReader = new StreamReader(stream, encoding))
                            {
                                if (streamReader != null)
                                {
                                    string item;
                                    while ((item = streamReader.ReadLine()) != null)
                                    {
                                        list.Add(item);
                                    }
                                    streamReader.Close();
                                }
                            }
                            stream.Close();
                        }
                    }
                    Dictionary<int, string> dictionary = new Dictionary<int, string>();
                    foreach (string text2 in list)
                    {
                        // A line starting with ';' ends a block of equivalent phrases. Every
                        // distinct pair of codes in the block is linked: with "049 Ventil" and
                        // "033 Distributeur", lang_map[49]["Distributeur"] = "Ventil" and
                        // lang_map[33]["Ventil"] = "Distributeur".
                        if (text2.StartsWith(";"))
                        {
                            foreach (int text3 in dictionary.Keys)
                            {
                                if (!lang_map.ContainsKey(text3))
                                {
                                    lang_map.Add(text3, new Dictionary<string, string>());
                                }
                                foreach (int text4 in dictionary.Keys)
                                {
                                    if (text4 != text3)
                                    {
                                        lang_map[text3][dictionary[text4]] = dictionary[text3];
                                    }
                                }
                            }
                            // Starts a fresh block, so phrases never link across blocks.
                            dictionary = new Dictionary<int, string>();
                        }
                        else if (text2.Length > 4)
                        {
                            int num;
                            // The first three characters are the numeric code; lines of four
                            // characters or fewer, or without a number, are ignored.
                            if (int.TryParse(text2.Substring(0, 3), out num))
                            {
                                // Substring(4) skips the code and one separator character: "049
                                // Ventil" gives "Ventil".
                                string text5 = text2.Substring(4).Trim(" \t".ToCharArray());
                                // A "?" entry is left out, so that language has no phrase in this
                                // block.
                                if (text5 != "?")
                                {
                                    dictionary[num] = text5;
                                }
                            }
                        }
                    }
                    // Flushes the last block, since the file need not end with a ';' line.
                    foreach (int text6 in dictionary.Keys)
                    {
                        if (!lang_map.ContainsKey(text6))
                        {
                            lang_map.Add(text6, new Dictionary<string, string>());
                        }
                        foreach (int text7 in dictionary.Keys)
                        {
                            if (text7 != text6)
                            {
                                lang_map[text6][dictionary[text7]] = dictionary[text6];
                            }
                        }
                    }
                }
                if (lang_map != null)
                {
                    // Maps lang_id to a table key; any id not listed, including null, keeps key 1.
                    int num2 = 1;
                    string text8 = lang_id;
                    string text9 = text8;
                    switch (text9)
                    {
                    case "DE":
                        num2 = 49;
                        break;
                    case "FR":
                        num2 = 33;
                        break;
                    case "ES":
                        num2 = 34;
                        break;
                    case "IT":
                        num2 = 39;
                        break;
                    case "PT":
                        num2 = 55;
                        break;
                    case "TR":
                        num2 = 90;
                        break;
                    }
                    if (lang_map.ContainsKey(num2) && lang_map[num2].ContainsKey(text))
                    {
                        return lang_map[num2][text];
                    }
                }
            }
            catch
            {
            }
            return text;
        }

        /// <summary>
        /// Checks the header and then scans records for description texts and, when get_preview is
        /// set, a preview picture. The lock serialises callers of this method, which rewrite the
        /// static _f3de1_ through DetectLanguage. The stream is always closed before returning,
        /// even if the caller owns it.
        /// </summary>
        public static FT.CircuitInfo GetSchaltkreisInfo(Stream fs, out Bitmap preview, bool get_preview)
        {
            lock (_f3c19_)
            {
                preview = null;
                FT.CircuitInfo result = default(FT.CircuitInfo);
                try
                {
                    BinaryReader binaryReader = new BinaryReader(fs);
                    // Tries the kinds "Schaltkreis4", "Schaltkreis2" and "Schaltkreis" in that
                    // order, rewinding before each retry because a check consumes the first line.
                    bool flag = DetectLanguage(binaryReader, "Schaltkreis4", false);
                    if (!flag)
                    {
                        fs.Position = 0L;
                        flag = DetectLanguage(binaryReader, "Schaltkreis2", false);
                        if (!flag)
                        {
                            fs.Position = 0L;
                            flag = DetectLanguage(binaryReader, "Schaltkreis", false);
                            if (!flag)
                            {
                                binaryReader.Close();
                                fs.Close();
                                return result;
                            }
                        }
                    }
                    Encoding encoding = FTConvert.GetEncodingFromLang(SharedResources.language_program, _f3de2_);
                    // Rewinds again so the record reader starts from the header line.
                    fs.Seek(0L, SeekOrigin.Begin);
                    LegacyCircuitReader decompress_buffer = new LegacyCircuitReader();
                    long length = binaryReader.BaseStream.Length;
                    byte[] array = new byte[length * 5L];
                    // Each call fills array with one record ending in a zero byte; the scan stops
                    // when it returns zero or less.
                    while (decompress_buffer.BReadFile(array, 4000, binaryReader, true) > 0)
                    {
                        int num = 0;
                        while (array[num] != 0)
                        {
                            num++;
                        }
                        string text = encoding.GetString(array, 0, num);
                        if (text.Length >= 1)
                        {
                            string[] array2 = text.Split(new char[]
                            {
                                ' '
                            });
                            // Without a preview nothing more is needed, so the scan ends here.
                            // With one, a further BReadFile call with a null buffer is made before
                            // the scan goes on.
                            if (array2[0] == "COMPRESS")
                            {
                                if (!get_preview)
                                {
                                    break;
                                }
                                decompress_buffer.BReadFile(null, 0, binaryReader, false);
                            }
                            else if (array2[0] == "COPREVIEW")
                            {
                                // The number after COPREVIEW is the pixel byte count; a missing or
                                // bad number throws, which is caught below and leaves preview null
                                // while keeping any fields already set.
                                int num2 = int.Parse(array2[1]);
                                if (num2 <= 0)
                                {
                                    continue;
                                }
                                // Reads four bytes, then the pixel bytes, then the next record,
                                // which must read "ENDCOPREVIEW" or the preview is dropped and the
                                // scan goes on.
                                decompress_buffer.BReadFile(array, 4, binaryReader, false);
                                byte[] array3 = new byte[num2];
                                decompress_buffer.BReadFile(array3, num2, binaryReader, false);
                                decompress_buffer.BReadFile(array, 4000, binaryReader, true);
                                num = 0;
                                while (array[num] != 0)
                                {
                                    num++;
                                }
                                text = _f3de2_.GetString(array, 0, num);
                                if (!(text == "ENDCOPREVIEW"))
                                {
                                    continue;
                                }
                                // The picture is taken as square with three bytes per pixel: 30000
                                // bytes gives 10000 pixels and a side of 100.
                                int num3 = (int)Math.Sqrt((double)(num2 / 3));
                                int num4 = num3;
                                byte[] array4 = new byte[num3 * num4 * 3];
                                for (int i = 0; i < num4; i++)
                                {
                                    // Rows are copied in reverse order: with side 100, source row
                                    // 0 becomes row 99.
                                    Buffer.BlockCopy(array3, i * num3 * 3, array4, (num4 - i - 1) * num3 * 3, num3 * 3);
                                }
                                preview = BitmapUtilities.GetBitmap(array4, num3, num4, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                                // Finding the preview ends the scan, so description records after
                                // it are not read.
                                break;
                            }
                            else if (array2[0] == "DESCR1")
                            {
                                // Substring(7) drops the six-letter tag and its space. A record of
                                // exactly "DESCR1" throws here, which the catch absorbs.
                                result._f3de8_ = text.Substring(7);
                            }
                            else if (array2[0] == "DESCR2")
                            {
                                result.descr2 = text.Substring(7);
                            }
                            else if (array2[0] == "DESCR3")
                            {
                                result.descr3 = text.Substring(7);
                                // DESCR3 is the last field read when no preview is wanted, so the
                                // scan stops.
                                if (!get_preview)
                                {
                                    break;
                                }
                            }
                            else if (array2[0] == "PAPER_SIZE" && !get_preview)
                            {
                                break;
                            }
                        }
                    }
                    binaryReader.Close();
                }
                catch
                {
                    preview = null;
                }
                fs.Close();
                return result;
            }
        }

        /// <summary>
        /// Fits a picture outline to the component. The picture's size comes from the bitmap, or
        /// from the current extent for SWF files or when loading fails. The component is then
        /// rescaled and re-centred, and a single primitive holding the picture replaces its
        /// graphics. Any failure is silently ignored.
        /// </summary>
        private static void LoadCircuit_applyOutline(string filename, FTComponent comp, string outline_file)
        {
            try
            {
                // With no separate outline file, filename itself is used; the equality test passed
                // to _f3607_ below is then true.
                if (outline_file == null)
                {
                    outline_file = filename;
                }
                FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] array = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[1];
                System.Drawing.Size size = comp.GraphProps.extent.ToSize();
                try
                {
                    // The SWF test uses filename, not outline_file.
                    if (Path.GetExtension(filename).ToUpper().EndsWith("SWF"))
                    {
                        comp.GraphProps._f3546_ = true;
                    }
                    else
                    {
                        Bitmap bitmap = new Bitmap(outline_file);
                        try
                        {
                            size = bitmap.Size;
                        }
                        finally
                        {
                            if (bitmap != null)
                            {
                                ((IDisposable)bitmap).Dispose();
                            }
                        }
                    }
                }
                catch
                {
                    size = comp.GraphProps.extent.ToSize();
                }
                // Scale maps the picture onto the old extent: extent 200x100 with a 400x50 picture
                // gives scale 0.5 and 2.
                comp.GraphProps.scale_x = comp.GraphProps.extent.Width / (double)size.Width;
                comp.GraphProps.scale_y = comp.GraphProps.extent.Height / (double)size.Height;
                // Shifts the origin by half the size difference so the centres stay put: width 200
                // to 400 moves X by 100 - 200 = -100.
                comp.GraphProps.origin.X = comp.GraphProps.origin.X + comp.GraphProps.extent.Width / 2.0 - size.Width / 2f;
                comp.GraphProps.origin.Y = comp.GraphProps.origin.Y + comp.GraphProps.extent.Height / 2.0 - size.Height / 2f;
                SizeD rect = new SizeD(size);
                // The primitive is placed with its centre at the component origin.
                array[0]._f3607_(outline_file, new PointD(-rect.Width / 2.0, -rect.Height / 2.0), rect, filename == outline_file, (string)null);
                comp.GraphProps.extent = new SizeD(size);
                comp.GraphProps._f36f8_(array, 0, 1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns circular areas into diameters with d = 2*sqrt(A/pi), rounded to five places; an
        /// area of pi gives 2. ak and ar are used when ak is positive, otherwise ak_r and ar_l.
        /// Exceptions are swallowed.
        /// </summary>
        private static void SetCylinderDiameters(FTComponent c, double ak, double ar, double ak_r, double ar_l)
        {
            try
            {
                if (ak > 0.0)
                {
                    c._f3406_.SetParameterValue("d_piston", Math.Round(Math.Sqrt(ak / Math.PI) * 2.0, 5));
                    if (ar > 0.0)
                    {
                        // The rod diameter comes from the area difference, so ak = 10 and ar = 6
                        // use 4.
                        double d = ak - ar;
                        c._f3406_.SetParameterValue("d_rod", Math.Round(Math.Sqrt(d / Math.PI) * 2.0, 5));
                    }
                }
                else if (ak_r > 0.0)
                {
                    c._f3406_.SetParameterValue("d_piston", Math.Round(Math.Sqrt(ak_r / Math.PI) * 2.0, 5));
                    if (ar_l > 0.0)
                    {
                        double num = ak_r - ar_l;
                        // When the two areas almost match (difference under 0.001), the fixed
                        // value 1.22993 is subtracted instead.
                        if (Math.Abs(num) < 0.001)
                        {
                            num = ak_r - 1.22993;
                        }
                        c._f3406_.SetParameterValue("d_rod", Math.Round(Math.Sqrt(num / Math.PI) * 2.0, 5));
                    }
                }
            }
            catch
            {
            }
        }

        private static FTComponent ApplyLabelParams(FTComponent comp, string label_param_str)
        {
            return null;
        }

        /// <summary>
        /// Loads a circuit from a file by opening it read-only and passing the stream to the stream
        /// overload with a null last argument. A missing file or any exception gives default
        /// circ_props and binSize, a new parts_list_options and a null result.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> LoadCircuit(
            string filename, 
            FTKB Kb, 
            FTCircuit.DrawingLayer[] layers, 
            out FT.CircuitInfo circ_props, 
            out PageSheetData binSize, 
            out FTCircuit.SelectedAttribsList parts_list_options, 
            Dictionary<string, FTComponent> part_dict)
        {
            try
            {
                if (File.Exists(filename))
                {
                    using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        var ret = LoadCircuit(fileStream, Kb, layers, out circ_props, out binSize, out parts_list_options, part_dict, null);
                        return ret;
                    }
                }
            }
            catch
            {
            }
            circ_props = default(FT.CircuitInfo);
            binSize = default(PageSheetData);
            parts_list_options = new FTCircuit.SelectedAttribsList();
            return null;
        }
    }
}
