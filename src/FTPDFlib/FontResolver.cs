/*
 * Supplies PdfSharp with font file bytes: ResolveTypeface turns a family name and wanted style
 * into a comma-joined description, and PdfSharp later hands that description back to GetFont,
 * which returns the bytes. Both go through ResolveFont, which first checks the process-wide
 * MemoryCache, then runs an external helper that passes the face back through a named
 * memory-mapped file guarded by two named mutexes. It falls back to a GDI+ lookup of installed
 * families when the helper is absent, dies or fails. When GDI yields no bytes, TrueType files in
 * the font folders are scanned by reading their name and head tables directly.
 */
using PdfSharp.Fonts;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using System.Threading;
using System.IO.Compression;
using System.IO.MemoryMappedFiles;

namespace FTPDFlib
{
    /// <summary>
    /// Result of resolving one description: Data is null when nothing was found (the default
    /// value), and IsBold/IsItalic tell which styles the returned face really carries, so PdfSharp
    /// can be asked to simulate the rest.
    /// </summary>
    internal readonly struct ResolvedFont
    {
        public byte[] Data { get; }
        public bool IsBold{ get; }
        public bool IsItalic { get; }

        public ResolvedFont(in byte[] data, in bool is_bold, in bool is_italic)
        {
            Data= data;
            IsBold= is_bold;
            IsItalic= is_italic;
        }
    }

    /// <summary>
    /// Apart from fontsDir the resolver keeps no state; resolved faces live in the shared
    /// MemoryCache, keyed only by description.
    /// </summary>
    internal sealed class FontResolver : IFontResolver
    {
        /// <summary>
        /// Extra font folder, given to the helper and searched first by ResolveFontFile; ends with
        /// a separator when non-empty.
        /// </summary>
        private readonly string fontsDir;

        public FontResolver(in string fonts_dir)
        {
            this.fontsDir = fonts_dir;
            // Example: "fonts" becomes "fonts" plus the platform separator; a null or empty value
            // stays as given, so no extra folder is used later.
            if (!string.IsNullOrEmpty(fonts_dir) &&
                !fontsDir.EndsWith(Path.DirectorySeparatorChar.ToString()) &&
                !fontsDir.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                fontsDir += Path.DirectorySeparatorChar;
        }

        #region IFontResolver 成员

        /// <summary>
        /// If the requested family can't be resolved, the generic sans-serif family is tried with
        /// the same style flags, and null tells PdfSharp that no font exists. The returned
        /// description, not the original name, is the key that later reaches GetFont.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string font_with_face_name,
            bool want_bold, bool want_italic)
        {
            string face_desc = MakeFontDescription(font_with_face_name, want_bold, want_italic);
            ResolvedFont resolved_font = this.ResolveFont(face_desc);
            if (resolved_font.Data == null)
            {
                // GetName(0) gives the name of whichever family GDI+ maps to generic sans serif on
                // this machine.
                face_desc = MakeFontDescription(FontFamily.GenericSansSerif.GetName(0), want_bold, want_italic);
                resolved_font = this.ResolveFont(face_desc);
                if (resolved_font.Data == null)
                    return null; // Didn't find any font.
            }

            // Example: asking for bold italic and getting a face with IsBold true and IsItalic
            // false yields synthetic italic only.
            bool need_synthetic_bold = want_bold && !resolved_font.IsBold;
            bool need_synthetic_italic = want_italic && !resolved_font.IsItalic;

            // Return the face description. It's used later for the call to GetFont().
            return new FontResolverInfo(face_desc, need_synthetic_bold, need_synthetic_italic);
        }

        /// <summary>
        /// Usually a cache hit, since ResolveTypeface already resolved this description; if the
        /// entry was evicted, the helper or GDI path runs again. Data is null when nothing was
        /// found.
        /// </summary>
        public byte[] GetFont(string face_desc)
        {
            ResolvedFont resolved_font = this.ResolveFont(face_desc);
            byte[] font_data = resolved_font.Data;
            return font_data;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Example: ("Arial", true, true) gives "Arial,bold,italic"; ResolveFontGdi later splits on
        /// commas to recover the family and these flags.
        /// </summary>
        private static string MakeFontDescription(in string font_name, in bool want_bold, in bool want_italic)
        {
            string result = font_name;
            if (want_bold)
                result += ",bold";
            if (want_italic)
                result += ",italic";

            return result;
        }

        /// <summary>
        /// Wraps one argument in double quotes with Windows command-line escaping: runs of
        /// backslashes are doubled only before a quote or the closing quote, and each embedded
        /// quote gets one extra backslash. Example: c:\dir\ becomes "c:\dir\\", so the last
        /// backslash does not escape the closing quote.
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in arg)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(ch);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Names of the mapping and the two mutexes shared with the helper; they reach it on its
        /// command line, so both sides use the same strings.
        /// </summary>
        private static readonly string makeFontDataMmapName = "fluid_draw_make_font_data_mmap";
        private static readonly string makeFontDataEntryMutexName = "fluid_draw_make_font_data_entry_mutex";
        private static readonly string makeFontDataExitMutexName = "fluid_draw_make_font_data_exit_mutex";

        /// <summary>
        /// Returns a cached result when present; otherwise starts the helper with the mapping name,
        /// both mutex names, the quoted description and, if set, the font folder. The mapping
        /// layout read back is a 4-byte length, a bold flag at offset 4, an italic flag at offset 5
        /// and the font bytes from offset 6. Every outcome, including an empty one, is cached under
        /// the description, so a missing face is not looked up again on each call.
        /// </summary>
        private ResolvedFont ResolveFont(in string font_desc)
        {
            ResolvedFont rfont= new ResolvedFont();

            try
            {
                const string make_font_data_path = "./FontHelper.exe";

                // MemoryCache.Default is process-wide, so results are shared by every FontResolver
                // instance, including ones with a different fontsDir.
                object font_obj = MemoryCache.Default[font_desc];
                if (font_obj is ResolvedFont)
                {
                    rfont = (ResolvedFont)font_obj;
                    return rfont;
                }

                ProcessStartInfo pinfo = new ProcessStartInfo();
                pinfo.Arguments =
                    "\"" + makeFontDataMmapName + "\"" +
                    " \"" + makeFontDataEntryMutexName + "\"" +
                    " \"" + makeFontDataExitMutexName + "\"" +
                    " " + QuoteArgument(font_desc);
                pinfo.CreateNoWindow= true;
                pinfo.FileName = make_font_data_path;
                pinfo.UseShellExecute= false;

                // Without the helper the GDI path is taken, as when the helper dies.
                if (!File.Exists(pinfo.FileName))
                {
                    rfont = ResolveFontGdi(font_desc);
                    MemoryCache.Default[font_desc] = rfont;
                    return rfont;
                }

                // Added after the description, so the helper receives it as an optional fifth
                // argument.
                if (!string.IsNullOrEmpty(fontsDir))
                    pinfo.Arguments+= " " + QuoteArgument(fontsDir);

                // Created owned by this thread before the helper starts; it is released after the
                // view is opened or when the helper quits early.
                using (Mutex exit_mutex = new Mutex(initiallyOwned: true, makeFontDataExitMutexName))
                {
                    using (Process proc = Process.Start(pinfo))
                    {
                        // Premature process exit detection. The MMAP/sync protocol would not detect a dead process, because our
                        // exit mutex is named, and the original (hidden) process never released it (it was killed). Thus our
                        // mutex would be non-inited the second time we named it and it would wait for ever. To detect the hidden
                        // process death, we use a combination of polling for hidden pid death and checking the exit mutex.
                        Mutex entry_mutex;
                        // Busy-polls with no sleep or timeout until the helper creates the entry
                        // mutex; the loop ends only when the mutex appears or the process exits.
                        while (!Mutex.TryOpenExisting(makeFontDataEntryMutexName, out entry_mutex))
                        {
                            if (proc.HasExited)
                            {
                                // The helper died before the exchange, so the exit mutex is
                                // released and the GDI path supplies the result.
                                Trace.TraceError(string.Format("make_font_data process exited prematurely with error code {0}", proc.ExitCode));
                                exit_mutex.ReleaseMutex();
                                rfont = ResolveFontGdi(font_desc);
                                MemoryCache.Default[font_desc]= rfont;
                                return rfont;
                            }
                        }

                        using (entry_mutex)
                        {
                            // Acquire acceess to the mapping, wait for client's finishing access and then release the entry
                            // mutexes to allow the client. After that we acquire our exit mutex and wait for client's process
                            // exit, so we get the exit code.
                            entry_mutex.WaitOne();
                            entry_mutex.ReleaseMutex();                     

                            // The mapping is opened while this side still holds the exit mutex, so
                            // it still exists; the mutex is released only once the view is open.
                            using (var mmf = MemoryMappedFile.OpenExisting(makeFontDataMmapName))
                            {
                                using (MemoryMappedViewAccessor accessor= mmf.CreateViewAccessor())
                                {
                                    // Reltease our exit mutex to allow MMF deletion.
                                    exit_mutex.ReleaseMutex();

                                    // Read the return data,
                                    Int32 data_len = accessor.ReadInt32(0);
                                    bool is_bold = accessor.ReadBoolean(4);
                                    bool is_italic = accessor.ReadBoolean(5);
                                    // Example: a length of 1000 means bytes 6 to 1005 hold the
                                    // font file.
                                    byte[] font_data = new byte[data_len];
                                    accessor.ReadArray(6, font_data, 0, data_len);

                                    // Waiting is needed before ExitCode can be read; a non-zero
                                    // code discards the bytes already read and takes the GDI path
                                    // instead.
                                    proc.WaitForExit();
                                    if (proc.ExitCode != 0)
                                    {
                                        Trace.TraceError(string.Format("make_font_data process exited with error code {0}", proc.ExitCode));
                                        rfont = ResolveFontGdi(font_desc);
                                    }
                                    else
                                        rfont = new ResolvedFont(in font_data, is_bold, is_italic);
                                }
                            }
                        }
                    }
                }
                // Reached after the helper exchange, whether it succeeded or fell back to GDI.
                MemoryCache.Default[font_desc] = rfont;
                return rfont;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Gets the complete font file behind a GDI+ family and style: the font becomes an HFONT,
        /// it is selected into the DC of a 1x1 bitmap, and GetFontData is called first with a null
        /// buffer to learn the size, then with a buffer of that size. Any failure, including an
        /// exception, yields null, which ResolveFontGdi answers by searching font files.
        /// </summary>
        private static byte[] GetFontDataGdi(in FontFamily family, in FontStyle style)
        {
            try
            {
                // Don't ask me why GDI+ want's a graphics context to create a font.
                using (Graphics gfx = Graphics.FromImage(new Bitmap(1, 1)))
                {
                    // Doesn't matter, because we don't render and we don't need glyph metrics - PdfSharp supplies them.
                    // Cannot be zero or negative - GDI+ cannot deal with that.
                    const Int32 em_size = 8;

                    using (Font f = new Font(family, em_size, style))
                    {
                        // The guards delete the HFONT and release the HDC even on the early
                        // returns below; the inner DC guard is disposed first, so the font handle
                        // outlives the DC it is selected into.
                        using (RaiiGuard<IntPtr> h_font_guard = new RaiiGuard<IntPtr>(f.ToHfont(), new Action<IntPtr>((IntPtr h) => Interop.DeleteObject(h))))
                        {
                            using (RaiiGuard<IntPtr> h_dc_guard= new RaiiGuard<IntPtr>(gfx.GetHdc(), new Action<IntPtr>((IntPtr h_dc) => gfx.ReleaseHdc())))
                            {
                                UIntPtr h_old_font = Interop.SelectObject(h_dc_guard.Value, h_font_guard.Value);
                                // SelectObject returns the previously selected object, so zero or
                                // HGDI_ERROR means the font was not selected and GetFontData would
                                // read the wrong face.
                                if (h_old_font == UIntPtr.Zero || h_old_font == Interop.HGDI_ERROR)
                                {
                                    Trace.WriteLine("FontResolver.GetFontStream: SelectObject failed.");
                                    return null;
                                }

                                // Get the font data size.
                                uint font_data_size = Interop.GetFontData(h_dc_guard.Value, 0, 0, null, 0);
                                // uint.MaxValue is GDI_ERROR, the failure value GetFontData
                                // returns.
                                if (font_data_size == uint.MaxValue)
                                {
                                    Trace.WriteLine("FontResolver.GetFontStream: GetFontData failed.");
                                    return null;
                                }

                                // Get the complete font file
                                byte[] font_bytes = new byte[font_data_size];
                                if (Interop.GetFontData(h_dc_guard.Value, 0, 0, font_bytes, font_data_size) != font_data_size)
                                {
                                    Trace.WriteLine("FontResolver.GetFontStream: GetFontData did not return requested abount of bytes.");
                                    return null;
                                }

                                return font_bytes;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FontResolver.GetFontStream: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Splits the description back into the family name (the first part) and bold/italic flags,
        /// then looks for an installed family whose name matches, ignoring case. Example:
        /// "Arial,italic" gives family Arial, is_bold false, is_italic true and style Italic.
        /// IsBold and IsItalic are set from the request.
        /// </summary>
        private ResolvedFont ResolveFontGdi(in string face_desc)
        {
            string[] fds = face_desc.Split(new char[] { ',' });
            string family_name = fds[0];
            using (InstalledFontCollection ifc = new InstalledFontCollection())
            {
                foreach (FontFamily fam in ifc.Families)
                {
                    string fn = fam.GetName(0);
                    if (string.Compare(family_name, fn, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bool is_bold = Array.IndexOf(fds, "bold") != -1;
                        bool is_italic = Array.IndexOf(fds, "italic") != -1;
                        FontStyle style = FontStyle.Regular;
                        if (is_bold) style |= FontStyle.Bold;
                        if (is_italic) style |= FontStyle.Italic;
                        byte[]  font_data=  GetFontDataGdi(in fam, in style);
                        // Without GDI (Mono) the face is read from its file in the font folders.
                        if (font_data == null)
                            return ResolveFontFile(fn, is_bold, is_italic);
                        return new ResolvedFont(in font_data, in is_bold, in is_italic);
                    }
                }
            }
            // Reached only when no installed family matches; the font files are not searched in
            // this case.
            return new ResolvedFont();
        }

        /// <summary>
        /// Reads the face from a TrueType file of the font folders (the given one first): the file
        /// with the wanted style, else the regular one of the family, else null Data.
        /// </summary>
        private ResolvedFont ResolveFontFile(string family_name, bool want_bold, bool want_italic)
        {
            // Search order is the configured folder, the system font folder, then two common Unix
            // font folders; empty or absent entries are filtered out below.
            string[] folders = { fontsDir, Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                "/usr/share/fonts", "/usr/local/share/fonts" };
            string regular_path = null;
            foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
            {
                try
                {
                    // AllDirectories also covers nested per-family folders; an access error during
                    // enumeration ends that folder's loop through the catch below.
                    foreach (string path in Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories)
                        .Where(f => f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".otf", StringComparison.OrdinalIgnoreCase)))
                    {
                        string face_family;
                        bool is_bold, is_italic;
                        if (!ReadFontFace(path, out face_family, out is_bold, out is_italic) ||
                            string.Compare(family_name, face_family, StringComparison.OrdinalIgnoreCase) != 0)
                            continue;
                        // The first file, in enumeration order, whose family and both style bits
                        // match wins. Otherwise the first regular face seen is kept, so a bold
                        // request can return a regular face with IsBold false, and PdfSharp then
                        // simulates bold.
                        if (is_bold == want_bold && is_italic == want_italic)
                            return new ResolvedFont(File.ReadAllBytes(path), is_bold, is_italic);
                        if (!is_bold && !is_italic && regular_path == null)
                            regular_path = path;
                    }
                }
                catch (Exception ex)
                {
                    // A folder that cannot be read is skipped.
                    Trace.WriteLine("FontResolver.ResolveFontFile: " + folder + ": " + ex.Message);
                }
            }
            return regular_path == null ? new ResolvedFont() : new ResolvedFont(File.ReadAllBytes(regular_path), false, false);
        }

        /// <summary>
        /// Reads the Windows family name (name table, id 1) and the bold and italic bits of head's
        /// macStyle from a TrueType-outline font file; false for other files.
        /// </summary>
        private static bool ReadFontFace(string path, out string family, out bool is_bold, out bool is_italic)
        {
            family = null;
            is_bold = is_italic = false;
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                {
                    // Reads size bytes at position as a big-endian unsigned integer, the byte
                    // order of all SFNT fields. Example: bytes 0x00 0x0C give 12. At the end of
                    // the file ReadBytes returns fewer bytes, which gives a smaller value instead
                    // of an exception.
                    Func<long, int, long> read = (position, size) =>
                    {
                        reader.BaseStream.Position = position;
                        long value = 0;
                        foreach (byte b in reader.ReadBytes(size))
                            value = (value << 8) | b;
                        return value;
                    };
                    long name_table = -1, head_table = -1;
                    bool has_glyf = false;
                    // numTables sits at offset 4; 16-byte table records start at offset 12, tag
                    // first and table offset 8 bytes in. Example: record i = 2 starts at 44 and
                    // its offset field is at 52.
                    long table_count = read(4, 2);
                    for (int i = 0; i < table_count; i++)
                    {
                        long tag = read(12 + 16 * i, 4), offset = read(12 + 16 * i + 8, 4);
                        if (tag == 0x6E616D65) name_table = offset;         // "name"
                        else if (tag == 0x68656164) head_table = offset;    // "head"
                        else if (tag == 0x676C7966) has_glyf = true;        // "glyf"
                    }
                    // Requiring glyf limits matches to TrueType outlines; CFF-based .otf files
                    // have no glyf table and are rejected here.
                    if (name_table < 0 || head_table < 0 || !has_glyf)
                        return false;
                    // macStyle is at byte 44 of the head table; bit 0 is bold and bit 1 is italic.
                    long mac_style = read(head_table + 44, 2);
                    is_bold = (mac_style & 1) != 0;
                    is_italic = (mac_style & 2) != 0;
                    // The name table holds the record count at offset 2 and the string storage
                    // offset at 4, relative to the table start; 12-byte records follow from offset
                    // 6.
                    long record_count = read(name_table + 2, 2), strings = name_table + read(name_table + 4, 2);
                    for (int i = 0; i < record_count; i++)
                    {
                        long record = name_table + 6 + 12 * i;
                        // Platform 3 (Windows) names are UTF-16BE; US English is taken when present.
                        if (read(record, 2) != 3 || read(record + 6, 2) != 1)
                            continue;
                        // Inside a record, the platform is at 0, the language at 4, the name id at
                        // 6, the length at 8 and the string offset at 10.
                        int length = (int)read(record + 8, 2);
                        long offset = read(record + 10, 2), language = read(record + 4, 2);
                        reader.BaseStream.Position = strings + offset;
                        string name = Encoding.BigEndianUnicode.GetString(reader.ReadBytes(length));
                        // With no US English record, the first Windows family name found is kept.
                        if (family == null || language == 0x409)
                            family = name;
                    }
                    return family != null;
                }
            }
            catch (Exception ex)
            {
                // Unreadable or truncated files end here and are skipped by ResolveFontFile.
                Trace.WriteLine("FontResolver.ReadFontFace: " + path + ": " + ex.Message);
                return false;
            }
        }
        #endregion
    }
}
