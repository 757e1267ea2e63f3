/*
 * Holds the export and import settings for DXF output and writes the first DXF sections into a
 * shared list of strings. The constructor creates that list and adjusts the default text scale,
 * width ratio, insert offsets, text layer and block Z-scale flag from two registry subkeys.
 * WriteHeader and WriteTables each append one finished section string to the list.
 * LineEndCapInsert returns, without storing it, an INSERT entity that places a line-end block.
 * RotateCoordinate returns one component of a rotated point.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FTLib;

namespace FTLib
{
    public partial class DXF
    {
        const int EntityLimit = 10000;

        /// <summary>
        /// Export text scale; registry percentages multiply it. The import default is 1/0.9, the
        /// reciprocal of this value.
        /// </summary>
        private double textScale = 0.90;
        private double importTextScale = 1.1111111111111112;
        private double textWidthRatio = 0.75;
        /// <summary>
        /// Extra text insert offsets, read from registry strings; both stay 0 unless parsing
        /// succeeds.
        /// </summary>
        private double textInsertOffsetX = 0.0;
        private double textInsertOffsetY = 0.0;
        private double importTextWidthRatio = 0.75;
        /// <summary>
        /// Created by the constructor. WriteHeader and WriteTables each add one complete section
        /// string to it.
        /// </summary>
        private List<string> output = null;

        /// <summary>
        /// Multiplies every value written by WriteHeader, but no coordinate in LineEndCapInsert.
        /// </summary>
        private double X_WEIGHT = 0.25;
        private double MIN_X = 0;
        private double MIN_Y = 0;
        private double MAX_X = 0;
        private double MAX_Y = 0;
        /// <summary>
        /// Always written to the LAYER table by WriteTables, with the negated pen colour.
        /// </summary>
        private string connectionLayer = "CONNECTIONS";
        /// <summary>
        /// Null means WriteTables adds no separate text layer. A blank registry value is turned
        /// back into null.
        /// </summary>
        private string textLayer = null;
        private bool insertBlockZScale = false;
        private bool flagA = true;
        private bool flagB = true;
        private bool flagC = true;
        private bool flagD = false;

        ArrayList pendingItems = null;
        id_block cur_block = null;

        int countA = 0;
        int countB = 0;
        double[] valuesA = null;
        double[] valuesB = null;
        double[] valuesC = null;
        int[] indicesA = null;
        int[] indicesB = null;
        int[] indicesC = null;
        int[] indicesD = null;
        bool flagE = true;

        double valueX = 0.0;
        double valueY = 0.0;

        bool flagF = false;

        /// <summary>
        /// Either key may be null, which skips that group of settings and keeps its defaults.
        /// </summary>
        public DXF(string exportRegKey, string importRegKey)
        {
            output = new List<string>();

            if (exportRegKey != null)
            {
                Microsoft.Win32.RegistryKey key1 = Win32.OpenSubKey(exportRegKey);
                // A null key also leaves every export default unchanged.
                if (key1 != null)
                {
                    // Each value is read in its own try, so a value that is missing or stored with
                    // another type resets nothing else. For example, a string in place of an int
                    // fails the cast, and only that setting keeps its default.
                    try
                    {
                        textLayer = (string)key1.GetValue("DXFTextLayer", textLayer);
                    }
                    catch { }
                    try
                    {
                        // Stored as a percentage. For 120, the result is 0.90 × 1.2 ≈ 1.08. The
                        // division is done in float, so the factor carries float precision.
                        textScale *= ((int)key1.GetValue("DXFTextScale", 100)) / 100.0f;
                    }
                    catch { }
                    try
                    {
                        textWidthRatio *= ((int)key1.GetValue("DXFTextWidthRatio", 100)) / 100.0f;
                    }
                    catch { }

                    // Commas become dots, so "1,5" parses as 1.5 under numberFormat. Both offsets
                    // share one try: if Y fails after X parsed, X keeps its new value and Y stays
                    // 0.
                    try
                    {
                        textInsertOffsetX = Double.Parse(((string)key1.GetValue("DXFTextInsertOffsetX", "0")).Replace(",", "."), numberFormat);
                        textInsertOffsetY = Double.Parse(((string)key1.GetValue("DXFTextInsertOffsetY", "0")).Replace(",", "."), numberFormat);
                    }
                    catch { }

                    try
                    {
                        // The default is the current value's text, "False". TryParse sets the
                        // field to false for any text it cannot parse.
                        Boolean.TryParse((string)key1.GetValue("DXFInsertBlockZScale", insertBlockZScale.ToString()), out insertBlockZScale);
                    }
                    catch { }

                    key1.Close();
                }

                // Whitespace counts as no layer, so WriteTables does not emit a nameless text
                // layer.
                if (string.IsNullOrWhiteSpace(textLayer))
                {
                    textLayer = null;
                }
            }

            if (importRegKey != null)
            {
                Microsoft.Win32.RegistryKey key2 = Win32.OpenSubKey(importRegKey);
                if (key2 != null)
                {
                    try
                    {
                        // Same percentage rule as export. A stored 90 gives about 1.1111 × 0.9 ≈
                        // 1.0.
                        importTextScale *= ((int)key2.GetValue("DXFTextScale", 100)) / 100.0f;
                    }
                    catch { }
                    try
                    {
                        importTextWidthRatio *= ((int)key2.GetValue("DXFTextWidthRatio", 100)) / 100.0f;
                    }
                    catch { }
                    key2.Close();
                }
            }
        }

        /// <summary>
        /// Rotates (x, y) counterclockwise by angleDegrees. which == 1 returns the new x, and any
        /// other value returns the new y. For example, at 90° the point (1, 0) gives about 0 for
        /// which 1 (cos 90° is only nearly zero in floating point) and 1 otherwise.
        /// </summary>
        public static double RotateCoordinate(int which, double angleDegrees, double x, double y)
        {
            double sin = System.Math.Sin(angleDegrees * Math.PI / 180);
            double cos = System.Math.Cos(angleDegrees * Math.PI / 180);

            double result;

            if (which == 1)
            {
                result = (x * cos) - (y * sin);
            }
            else
            {
                result = (x * sin) + (y * cos);
            }
            return result;
        }

        /// <summary>
        /// Appends a HEADER section holding the drawing limits and extents. All numbers are
        /// formatted with numberFormat.
        /// </summary>
        void WriteHeader(double minX, double maxX, double minY, double maxY, double paper_w, double paper_h)
        {
            // Header limits and extents are multiplied by X_WEIGHT: a paper width of 1000 becomes
            // 250 with the default 0.25. The lower paper limit is fixed at the origin.
            string str = String.Format(numberFormat,
                     "  0\nSECTION\n" +
                     "  2\nHEADER\n" +
                     "  9\n$LIMMIN\n" +
                     " 10\n0\n" +
                     " 20\n0\n" +
                     "  9\n$LIMMAX\n" +
                     " 10\n{0}\n" +
                     " 20\n{1}\n" +
                     "  9\n$EXTMIN\n" +
                     " 10\n{2}\n" +
                     " 20\n{3}\n" +
                     "  9\n$EXTMAX\n" +
                     " 10\n{4}\n" +
                     " 20\n{5}\n" +
                     "  0\nENDSEC",
                     paper_w * X_WEIGHT, paper_h * X_WEIGHT,
                     minX * X_WEIGHT, minY * X_WEIGHT,
                     maxX * X_WEIGHT, maxY * X_WEIGHT
                     );
            output.Add(str);
        }

        /// <summary>
        /// Appends a TABLES section. It holds a fixed LTYPE table with four line types (CONTINUOUS,
        /// DASHED, DOT, DASHDOT), then a LAYER table. layers must not be null, because its Length
        /// is read.
        /// </summary>
        void WriteTables(string pen, string[] layers)
        {
            string str = String.Format(numberFormat,
                     "  0\nSECTION\n" +
                     "  2\nTABLES\n" +
                     "  0\nTABLE\n" +
                     "  2\nLTYPE\n" +
                     " 70\n9\n" +
                     "  0\nLTYPE\n" +
                     "  2\nCONTINUOUS\n" +
                     " 70\n64\n" +
                     "  3\nSolid line\n" +
                     " 72\n65\n" +
                     " 73\n0\n" +
                     " 40\n0\n" +
                     "  0\nLTYPE\n" +
                     "  2\nDASHED\n" +
                     " 70\n64\n" +
                     "  3\n__ __ __ __ __ __ __ __ __\n" +
                     " 72\n65\n" +
                     " 73\n2\n" +
                     " 40\n0.75\n" +
                     " 49\n0.5\n" +
                     " 49\n-0.25\n" +
                     "  0\nLTYPE\n" +
                     "  2\nDOT\n" +
                     " 70\n64\n" +
                     "  3\n...........................\n" +
                     " 72\n65\n" +
                     " 73\n2\n" +
                     " 40\n0.25\n" +
                     " 49\n0\n" +
                     " 49\n-0.25\n" +
                     "  0\nLTYPE\n" +
                     "  2\nDASHDOT\n" +
                     " 70\n64\n" +
                     "  3\n__ . __ . __ . __ . __ . __ . \n" +
                     " 72\n65\n" +
                     " 73\n4\n" +
                     " 40\n1\n" +
                     " 49\n0.5\n" +
                     " 49\n-0.25\n" +
                     " 49\n0\n" +
                     " 49\n-0.25\n" +
                     "  0\nENDTAB\n" +
                     "  0\nTABLE\n" +
                     "  2\nLAYER\n" +
                     " 70\n10\n"
                     );

            // Nulls and repeated names are skipped, and first-seen order is kept. Contains makes
            // this a linear search per layer.
            List<string> already = new List<string>(layers.Length);
            foreach (string layer in layers)
            {
                if (layer != null && !already.Contains(layer))
                {
                    // pen goes in verbatim as the group 62 colour number of every caller-supplied
                    // layer.
                    str += "  0\nLAYER\n  2\n" + layer + "\n 70\n0\n 62\n" + pen + "\n  6\nCONTINUOUS\n";
                    already.Add(layer);
                }
            }

            // The connection and text layers get the colour negated. In DXF, a negative layer
            // colour marks the layer as off.
            str += "  0\nLAYER\n  2\n" + connectionLayer +
                 "\n 70\n0\n 62\n-" + pen + "\n  6\nCONTINUOUS\n";
            if (textLayer != null)
            {
                str += "  0\nLAYER\n  2\n" + textLayer +
                        "\n 70\n0\n 62\n-" + pen + "\n  6\nCONTINUOUS\n";
            }
            str +=
                         "  0\nENDTAB\n" +
                         "  0\nENDSEC";

            output.Add(str);
        }

        /// <summary>
        /// Builds an INSERT for the block that matches cap. With reverse it is placed at the start
        /// point (x1, y1); otherwise it is placed at the end point (x2, y2). Any other cap value
        /// returns an empty string.
        /// </summary>
        string LineEndCapInsert(LineEndCap cap, string layer,
                       double offsetX, double offsetY,
                       double x1, double y1,
                       double x2, double y2, bool reverse)
        {
            string ret = "";
            double angle = 0.0;
            // Lines that FTCompare.IsEqual treats as vertical get an exact ±90°. Downward lines
            // (y1 > y2) get -90.
            if (FTCompare.IsEqual(x1, x2))
            {
                angle = y1 > y2 ? -90.0 : 90.0;
            }
            else
            {
                // Equal to atan2(y2 - y1, x2 - x1) in degrees. For (0,0)→(1,1): -atan2(-1, 1) =
                // -(-45°) = 45°.
                angle = -Math.Atan2(-y2 + y1, x2 - x1) * 180.0 / Math.PI;
            }

            // Blind plug blocks use one name for both ends. Only the insertion point differs, and
            // the rotation is the same line angle either way.
            if (cap == LineEndCap.CAP_BLIND_PLUG0)
            {
                if (reverse)
                {
                    // offsetY is subtracted for the same Y flip as the angle. Point coordinates
                    // here are not multiplied by X_WEIGHT, unlike the header values.
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCBP0",
                        x1 + offsetX, y1 - offsetY, angle);
                }
                else
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCBP0",
                        x2 + offsetX, y2 - offsetY, angle);
                }
            }
            else if (cap == LineEndCap.CAP_BLIND_PLUG1)
            {
                if (reverse)
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCBP1",
                        x1 + offsetX, y1 - offsetY, angle);
                }
                else
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCBP1",
                        x2 + offsetX, y2 - offsetY, angle);
                }
            }
            else if (cap == LineEndCap.CAP_BLIND_PLUG2)
            {
                if (reverse)
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCBP2",
                        x1 + offsetX, y1 - offsetY, angle);
                }
                else
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCBP2",
                        x2 + offsetX, y2 - offsetY, angle);
                }
            }
            else if (cap == LineEndCap.CAP_ARROW1)
            {
                // Arrow blocks have a separate reversed block, named with an R suffix, used when
                // the start point is drawn.
                if (reverse)
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCA1R",
                        x1 + offsetX, y1 - offsetY, angle);
                }
                else
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCA1",
                        x2 + offsetX, y2 - offsetY, angle);
                }
            }
            else if (cap == LineEndCap.CAP_ARROW2)
            {
                if (reverse)
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCA2R",
                        x1 + offsetX, y1 - offsetY, angle);
                }
                else
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCA2",
                        x2 + offsetX, y2 - offsetY, angle);
                }
            }
            else if (cap == LineEndCap.CAP_ARROW3)
            {
                if (reverse)
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCA3R",
                        x1 + offsetX, y1 - offsetY, angle);
                }
                else
                {
                    ret = String.Format(numberFormat,
                    "  0\nINSERT\n  8\n" + layer + "\n  2\n{0}\n 10\n{1}\n 20\n{2}\n 50\n{3}",
                        "LCA3",
                        x2 + offsetX, y2 - offsetY, angle);
                }
            }

            // Still "" when cap matched no branch, so callers can append it without a null check.
            return ret;
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        double PassThrough(double x)
        {
            double result = x;
            return result;
        }
    }
}
