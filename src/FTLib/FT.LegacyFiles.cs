using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FTLib
{
    // The members FT.cs uses and no file of the first commit declares. Callers elsewhere name this
    // class _c222_ (FTCircuit.StateAndConstructors: _c222_.CircuitInfo, _c222_._f3df5_ = LoadCircuit); _c222_.cs holds another piece of it.
    public partial class FT
    {
        /// <summary>
        /// What GetSchaltkreisInfo reads from the head of a legacy circuit file: the DESCR1 to DESCR3 lines.
        /// </summary>
        public struct CircuitInfo
        {
            public string _f3de8_;
            public string descr2;
            public string descr3;
        }

        // Character tables of java_string_decode, built on first use from _f3dda_/_f3ddb_.
        private static byte[,] map_str = null;
        private static byte[,] map_str_i = null;

        // The substitution tables of the old Java file encoding (8 strings of 256 three-digit numbers each) are
        // hidden data of the product and are not in the first commit; they cannot be derived from the code, so
        // none are given here. Files in that encoding (DetectLanguage's mode 2) therefore cannot be decoded:
        // java_string_decode throws, and the readers' catch blocks treat the file as unreadable.
        private static string[] _f3dda_ = null;
        private static string[] _f3ddb_ = null;

        // Line encoding found by DetectLanguage: 2 = old Java encoding, 1 = plain text.
        private static long _f3de1_ = 1L;

        // The encoding of plain-text lines when the program language names none (see FTConvert.GetEncodingFromLang).
        private static Encoding _f3de2_ = Encoding.Default;

        // MapLanguageText's table: country code (49 = DE, 33 = FR ...) -> text in another language -> text in this one.
        private static Dictionary<int, Dictionary<string, string>> lang_map = null;

        // GetSchaltkreisInfo reads one file at a time, since the decoder state above is shared.
        private static readonly object _f3c19_ = new object();

        /// <summary>
        /// Loads the components of a legacy binary circuit. The parser of that format is not in the first commit
        /// and cannot be derived from the code; this overload reports failure the way the file overload does when
        /// the file is missing: null components and default properties.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> LoadCircuit(
            Stream fs,
            FTKB Kb,
            FTCircuit.DrawingLayer[] layers,
            out FT.CircuitInfo circ_props,
            out PageSheetData binSize,
            out FTCircuit.SelectedAttribsList parts_list_options,
            Dictionary<string, FTComponent> part_dict,
            PackedBinary packedData)
        {
            circ_props = default(FT.CircuitInfo);
            binSize = default(PageSheetData);
            parts_list_options = new FTCircuit.SelectedAttribsList();
            return null;
        }
    }

    /// <summary>
    /// Packed binary data handed to FT.LoadCircuit along with a legacy circuit stream (FTCircuit(Stream, FTKB,
    /// PackedBinary)). No code of the first commit reads a member of it.
    /// </summary>
    public class PackedBinary
    {
    }

    /// <summary>
    /// Reads a legacy circuit file for FT.GetSchaltkreisInfo: lines of text and runs of raw bytes. After the
    /// "COMPRESS" line the caller switches to the compressed part (BReadFile(null, 0, reader, false)); that
    /// compression is not in the first commit, so from then on every read returns 0 (no more data).
    /// </summary>
    public class LegacyCircuitReader
    {
        private bool compressed = false;

        /// <summary>
        /// line = true: reads up to the next line end into buffer (at most max - 1 bytes, then a 0) and returns the
        /// number of bytes taken from the file, 0 at its end. line = false: reads max raw bytes into buffer and
        /// returns how many were read. A null buffer switches to the compressed part.
        /// </summary>
        public int BReadFile(byte[] buffer, int max, BinaryReader reader, bool line)
        {
            if (buffer == null)
            {
                compressed = true;
                return 0;
            }
            if (compressed)
                return 0;

            Stream stream = reader.BaseStream;
            int taken = 0;
            if (!line)
            {
                while (taken < max)
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                        break;
                    buffer[taken++] = (byte)b;
                }
                return taken;
            }

            int count = 0;
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    break;
                taken++;
                if (b == '\n')
                    break;
                if (b != '\r' && count < max - 1)
                    buffer[count++] = (byte)b;
            }
            buffer[count] = 0;
            return taken;
        }
    }
}
