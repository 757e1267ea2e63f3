using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Text;

namespace FTLib
{
    /// <summary>
    /// imports a dxf drawing file
    /// </summary>
    public partial class _c1d5_
    {
        /// <summary>
        /// Writes every character above 127 as "\U+" plus four lowercase hex digits, for example
        /// 'º' (0xBA) as "\U+00ba". Characters up to 127 are copied unchanged.
        /// </summary>
        private static string _f3b38_(string value) {
            var retstring = new StringBuilder();
            foreach (char character in value) {
                if (character > 127)
                    retstring.Append($"\\U+{((ushort)character).ToString("x4")}");
                else retstring.Append(character);
            }
            return retstring.ToString();
        }

        private static string _f3b3a_(string value) {
            var retstring = Regex.Replace(value, @"\\u(?<Value>[a-zA-Z0-9]{4})",
                    m =>
                    {
                        char character = (char)int.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber);
                        return character.ToString();
                    });

            return retstring;
        }

        /// <summary>
        /// Fills a layer name only if none is set yet. Every character other than an ASCII letter,
        /// digit or underscore becomes '_', so "Top Copper" becomes "Top_Copper". A missing layer
        /// or description falls back to the index as text.
        /// </summary>
        private static void _f3b3b_(FTCircuit._c15e_[] circuit_layers, string[] layerNames, int layerIndex) {
            if (layerNames[layerIndex] == null) {
                if (circuit_layers[layerIndex] != null && circuit_layers[layerIndex].description != null)
                    layerNames[layerIndex] = Regex.Replace(circuit_layers[layerIndex].description, "[^a-zA-Z_0-9]", "_");
                // need to sanitize layer names
                else layerNames[layerIndex] = layerIndex.ToString();
            }
        }

        /// <summary>
        /// Converts the %% control codes in text. The order matters: "%%%" becomes "%" before the
        /// %%c, %%u and %%o passes run, so "%%%c" ends up as "%c" and not as "%Ø". Underline and
        /// overline codes are removed, not rendered.
        /// </summary>
        private string _f3b4d_(string str) {
            try {
                while (str.IndexOf("%%d") >= 0)
                    str = str.Replace("%%d", "º");
                while (str.IndexOf("%%p") >= 0)
                    str = str.Replace("%%p", "±");
                while (str.IndexOf("%%%") >= 0)
                    str = str.Replace("%%%", "%");
                while (str.IndexOf("%%c") >= 0)
                    str = str.Replace("%%c", "Ø");
                while (str.IndexOf("%%u") >= 0)
                    str = str.Replace("%%u", "");
                while (str.IndexOf("%%o") >= 0)
                    str = str.Replace("%%o", "");
                // Only the first "%%" left over is looked at. If the three characters after it
                // parse as a byte (0 to 255), every "%%" plus those same digits is replaced. Other
                // numeric codes stay as they are.
                int i;
                if ((i = str.IndexOf("%%")) >= 0) {
                    // Substring throws when fewer than three characters follow the "%%". The empty
                    // catch then keeps the string as converted so far.
                    try {
                        string t = str.Substring(i + 2, 3);
                        if (byte.TryParse(t, out var b))
                            str = str.Replace("%%" + t, FTConvert._f4065_(b));
                    } catch { }
                }
            } catch { }
            return str;
        }
        /// <summary>
        /// Turns one parsed entity into an object in cur_block. Returns false when an exception is
        /// thrown or a polyline ends with more than _f3ae0_ points. It returns true otherwise,
        /// including when the block limit stops a new block.
        /// </summary>
        private bool _f3b4f_(_f3b3c_ obj,
            double[] x, double[] y, double[] angles, double[] r, int[] flags,
            Color color, string layer, string text, string name,
            LineStyle lineStyle, _f3b3d_ textStyle, string styleName) {
            #region translate dxf items to objects

            try {
                switch (obj) {
                    case _f3b3c_.OBJ_OTHER:
                        break;
                    default:
                        // This counts every entity except OBJ_OTHER, including vertices, sequence
                        // ends and block ends.
                        _f3b44_++;

                        _c1d7_ o = null;

                        // A vertex belongs to the object added last to the current block, so its
                        // polyline must come right before it. Vertices beyond _f3ae0_ are dropped.
                        if (obj == _f3b3c_.OBJ_VERTEX) {
                            o = (_c1d7_)cur_block._f1ea1_[cur_block._f1ea1_.Count - 1];
                            if (o._f3b3e_ >= _f3ae0_) break;
                            if ((flags[0] & 16) == 16)
                                break;
                            // A vertex with bit 128 set and bit 64 clear only carries four index
                            // values. They go into the index scratch arrays and add no point.
                            if (((flags[0] & 128) == 128) && !((flags[0] & 64) == 64)) {
                                int idx = o._f3b50_++;
                                _f3b48_[idx] = flags[1];
                                _f3b49_[idx] = flags[2];
                                _f3b4a_[idx] = flags[3];
                                _f3b4b_[idx] = flags[4];

                                break;
                            }
                            // Points are collected in shared scratch arrays and copied into the
                            // object when SEQEND arrives.
                            long idxr = o._f3b3e_++;
                            _f3b45_[idxr] = x[0];
                            _f3b46_[idxr] = y[0];
                            _f3b47_[idxr] = r[2];
                            break;
                        }
                        // Ends a POLYLINE. It copies the scratch points into arrays sized to the
                        // real count.
                        if (obj == _f3b3c_.OBJ_SEQEND) {
                            o = (_c1d7_)cur_block._f1ea1_[cur_block._f1ea1_.Count - 1];
                            int numv = o._f3b3e_;
                            if (!(o.obj == _f3b3c_.OBJ_POLYLINE)) break;
                            // A closed polyline (bit 1) gets its first point appended again. For
                            // example, 3 vertices give _f3b3e_ = 4.
                            if ((o.flags[0] & 1) == 1) {
                                _f3b45_[numv] = _f3b45_[0];
                                _f3b46_[numv] = _f3b46_[0];
                                _f3b47_[numv] = _f3b47_[0];
                                numv = ++o._f3b3e_;
                            }
                            // One slot more than the stored count is allocated. In the example
                            // above numv becomes 5, and the last slot takes whatever the scratch
                            // arrays hold at index 4.
                            numv++; // increment for end vertex
                            if (numv > _f3ae0_) return false;
                            o.x = new double[numv];
                            o.y = new double[numv];
                            o.r = new double[numv];
                            for (int j = 0; j < numv; ++j) {
                                o.x[j] = _f3b45_[j];
                                o.y[j] = _f3b46_[j];
                                o.r[j] = _f3b47_[j];
                            }
                            // Index data is copied only for polylines with bit 64 set, matching
                            // where the scratch index arrays were allocated.
                            if ((o.flags[0] & 64) == 64) {
                                long qq = o._f3b50_;
                                o.c1 = new int[qq];
                                o.c2 = new int[qq];
                                o._f1b96_ = new int[qq];
                                o._f1b9e_ = new int[qq];
                                for (int j = 0; j < qq; ++j) {
                                    o.c1[j] = _f3b48_[j];
                                    o.c2[j] = _f3b49_[j];
                                    o._f1b96_[j] = _f3b4a_[j];
                                    o._f1b9e_[j] = _f3b4b_[j];
                                }

                                // The scratch index arrays are released here. They are allocated
                                // again when the next polyline with bit 64 starts.
                                _f3b48_ = null;
                                _f3b49_ = null;
                                _f3b4a_ = null;
                                _f3b4b_ = null;
                            }

                            break;
                        }
                        if (obj == _f3b3c_.OBJ_ENDBLK) {
                            // Block end resets the stored origin, so entities after the block are
                            // not related to its base point.
                            _f3b57_ = _f3b58_ = 0.0; // for drawings with extremely large and incorrect data block coordinates
                            break;
                        }
                        o = new _c1d7_();
                        cur_block._f3b42_++;
                        o.obj = obj;
                        // Bit 1 of flags[7] chooses which of the two visibility settings applies.
                        // Either way, the object is only hidden, never dropped.
                        if ((flags[7] & 1) == 1) {
                            if (!_f3add_)
                                o.hidden = true;
                        }
                        else {
                            if (!_f3ade_)
                                o.hidden = true;
                        }

                        switch (obj) {
                            case _f3b3c_.OBJ_BLOCK:
                                // Once _f3ae0_ blocks exist, no new block is made. Later entities
                                // keep going into the last block, and the call still reports
                                // success.
                                if (_f3b43_++ >= _f3ae0_) return true;
                                cur_block = new _c1d8_();
                                _f2c8f_.Add(cur_block);
                                cur_block.name = name;
                                cur_block._f3b42_ = 0;
                                // The block origin is also kept in _f3b57_/_f3b58_ until ENDBLK
                                // clears it.
                                cur_block.x = _f3b57_ = x[0];
                                cur_block.y = _f3b58_ = y[0];
                                break;
                            case _f3b3c_.OBJ_LAYER:
                                o.flags = new int[1];
                                o.flags[0] = flags[0];
                                o.color = color;
                                o._f3b3f_ = lineStyle;
                                o.name = name;
                                cur_block._f1ea1_.Add(o);
                                break;
                            case _f3b3c_.OBJ_LINE: {
                                    o.x = new double[2];
                                    o.y = new double[2];
                                    o._f3b3e_ = 2;
                                    o.x[0] = x[0];
                                    o.x[1] = x[1];
                                    o.y[0] = y[0];
                                    o.y[1] = y[1];
                                    o.color = color;
                                    // STY_NOLINE means "by layer": the style comes from the LAYER
                                    // entry of that name in the TABLES block. So layers have to be
                                    // read before the entities that use them.
                                    if (lineStyle == LineStyle.STY_NOLINE && _f3b5a_(layer) != null) // by layer definition
                                        lineStyle = _f3b5a_(layer)._f3b3f_;
                                    o._f3b3f_ = lineStyle;
                                    o.layer = layer;
                                    cur_block._f1ea1_.Add(o);
                                    break;
                                }

                            case _f3b3c_.OBJ_CIRCLE: {
                                    o.x = new double[1];
                                    o.y = new double[1];
                                    o.r = new double[1];
                                    o._feff_ = new double[2];
                                    o._f3b3e_ = 1;
                                    o.x[0] = x[0];
                                    o.y[0] = y[0];
                                    o.r[0] = r[0];
                                    o._feff_[0] = 0;
                                    o._feff_[1] = 360;
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && _f3b5a_(layer) != null) // by layer definition
                                        lineStyle = _f3b5a_(layer)._f3b3f_;
                                    o._f3b3f_ = lineStyle;
                                    o.layer = layer;
                                    cur_block._f1ea1_.Add(o);
                                    break;
                                }

                            case _f3b3c_.OBJ_ARC: {
                                    o.x = new double[1];
                                    o.y = new double[1];
                                    o.r = new double[1];
                                    o._feff_ = new double[2];
                                    o._f3b3e_ = 1;
                                    o.x[0] = x[0];
                                    o.y[0] = y[0];
                                    o.r[0] = r[0];
                                    o._feff_[0] = angles[0];
                                    o._feff_[1] = angles[1];
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && _f3b5a_(layer) != null) // by layer definition
                                        lineStyle = _f3b5a_(layer)._f3b3f_;
                                    o._f3b3f_ = lineStyle;
                                    o.layer = layer;
                                    cur_block._f1ea1_.Add(o);
                                    break;
                                }

                            case _f3b3c_.OBJ_POLYLINE: {
                                    // The point scratch arrays are shared by all polylines. They
                                    // are only reallocated when missing or smaller than _f3ae0_.
                                    if (_f3b45_ == null || _f3b45_.Length < _f3ae0_) {
                                        _f3b45_ = new double[_f3ae0_];
                                        _f3b46_ = new double[_f3ae0_];
                                        _f3b47_ = new double[_f3ae0_];
                                    }
                                    // Bit 64 marks a polyline whose vertices carry index records.
                                    // Room for _f3ae0_ of them is reserved.
                                    if ((flags[0] & 64) == 64) {
                                        if (o.c1 == null) {
                                            o._f37bc_ = _f3ae0_;
                                            _f3b48_ = new int[o._f37bc_];
                                            _f3b49_ = new int[o._f37bc_];
                                            _f3b4a_ = new int[o._f37bc_];
                                            _f3b4b_ = new int[o._f37bc_];
                                        }
                                    }
                                    o.flags = new int[1];
                                    o._f3b3e_ = 0;
                                    o._f3b50_ = 0;
                                    // Whether r[0] is kept depends on _f3b4c_. Otherwise it is 0.
                                    if (_f3b4c_) o._f74c_ = r[0];
                                    else o._f74c_ = 0.0;
                                    o.flags[0] = flags[0];
                                    // A closed polyline adds one more to the entity count, for its
                                    // closing segment.
                                    if ((flags[0] & 1) == 1) _f3b44_++;
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && _f3b5a_(layer) != null) // by layer definition
                                        lineStyle = _f3b5a_(layer)._f3b3f_;
                                    o._f3b3f_ = lineStyle;
                                    o.layer = layer;
                                    cur_block._f1ea1_.Add(o);
                                    break;
                                }

                            case _f3b3c_.OBJ_LWPOLYLINE: {
                                    // The full length of the scratch arrays is taken as the vertex
                                    // count. The caller must therefore fill them with exactly this
                                    // entity's points, not the _f3ae0_-sized buffers from
                                    // POLYLINE.
                                    int numv = _f3b45_.Length;
                                    // Closed (bit 1) adds a copy of the first point. For example,
                                    // 4 points give 5. The r array is allocated but left at zero.
                                    if ((flags[0] & 1) == 1) numv++;
                                    o.x = new double[numv];
                                    o.y = new double[numv];
                                    o.r = new double[numv];
                                    for (int j = 0; j < numv; ++j) {
                                        if (j < _f3b45_.Length) {
                                            o.x[j] = _f3b45_[j];
                                            o.y[j] = _f3b46_[j];
                                        }
                                        else {
                                            o.x[j] = _f3b45_[0];
                                            o.y[j] = _f3b46_[0];
                                        }
                                    }
                                    o.flags = new int[1];
                                    o._f3b3e_ = numv;
                                    o._f3b50_ = 0;
                                    if (_f3b4c_) o._f74c_ = r[0];
                                    else o._f74c_ = 0.0;
                                    o.flags[0] = flags[0];
                                    if ((flags[0] & 1) == 1) _f3b44_++;
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && _f3b5a_(layer) != null) // by layer definition
                                        lineStyle = _f3b5a_(layer)._f3b3f_;
                                    o._f3b3f_ = lineStyle;
                                    o.layer = layer;
                                    cur_block._f1ea1_.Add(o);
                                    break;
                                }

                            case _f3b3c_.OBJ_SOLID: {
                                    o.x = new double[4];
                                    o.y = new double[4];
                                    o.flags = new int[6];
                                    o._f3b3e_ = 4;
                                    o.x[0] = x[0];
                                    o.x[1] = x[1];
                                    o.x[2] = x[2];
                                    o.x[3] = x[3];
                                    o.y[0] = y[0];
                                    o.y[1] = y[1];
                                    o.y[2] = y[2];
                                    o.y[3] = y[3];
                                    // Solid corners come in crossing order (1-2-3-4 is drawn
                                    // 1-2-4-3). Swapping the third and fourth points puts them in
                                    // outline order. A fourth corner at (0,0) is treated as
                                    // absent, and the triangle is left as given.
                                    if (x[3] != 0 || y[3] != 0) {
                                        o.x[3] = x[2];
                                        o.y[3] = y[2];
                                        o.x[2] = x[3];
                                        o.y[2] = y[3];
                                    }
                                    o.flags[5] = flags[5];
                                    o.color = color;
                                    o.layer = layer;
                                    cur_block._f1ea1_.Add(o);
                                    break;
                                }

                            case _f3b3c_.OBJ_TEXT:
                            case _f3b3c_.OBJ_ATTRIB: {
                                    if (text != null && text.Length > 0) {
                                        // Invisible attributes hold only tags and produce no
                                        // object.
                                        if (obj == _f3b3c_.OBJ_ATTRIB && ((flags[0] & 1) == 1)) //invisible
                                            break; // attribute tags

                                        // Decodes \U+XXXX escapes. The hex is read high byte first
                                        // and swapped to the little-endian order Encoding.Unicode
                                        // expects. For example, "\U+00B1" gives bytes {0x00,0xB1},
                                        // swapped to {0xB1,0x00}, which is '±'.
                                        text = Regex.Replace(text, @"\\U\+(?<hex>[\da-fA-F]{4,4})",
                                                    m =>
                                                    {
                                                        string id = m.Groups["hex"].ToString();
                                                        int count = id.Length;
                                                        byte[] chars = new byte[count / 2];
                                                        for (int i = 0; i < count; i += 2)
                                                            chars[i / 2] = Convert.ToByte(id.Substring(i, 2), 16);

                                                        byte t1 = chars[0];
                                                        chars[0] = chars[1];
                                                        chars[1] = t1;

                                                        char[] character = System.Text.Encoding.Unicode.GetChars(chars);
                                                        return character[0].ToString();
                                                    });

                                        // With any alignment set, the second point is the anchor.
                                        // flags[2] values 3 and 5 use the midpoint of both x
                                        // values (x 0 and 10 give 5) and are stored as 1. Values
                                        // below 3 and 4 take x from the second point, and y always
                                        // comes from the second point.
                                        if (flags[2] != 0 || flags[3] != 0) {
                                            if (flags[2] == 3 || flags[2] == 5) {
                                                x[0] = (x[1] + x[0]) / 2;
                                                flags[2] = 1;
                                            }
                                            else {
                                                if (flags[2] < 3 || flags[2] == 4)
                                                    x[0] = x[1];
                                            }
                                            y[0] = y[1];
                                        }
                                        o.x = new double[1];
                                        o.y = new double[1];
                                        o.r = new double[2];
                                        o._feff_ = new double[1];
                                        o.flags = new int[4];
                                        o._f3b3e_ = 1;
                                        o.x[0] = x[0];
                                        o.y[0] = y[0];
                                        o.r[0] = r[0];
                                        o.r[1] = r[1];
                                        o._feff_[0] = angles[0];
                                        o.flags[0] = flags[0];
                                        o.flags[1] = flags[1];
                                        o.flags[2] = flags[2];
                                        o.flags[3] = flags[3];
                                        o.color = color;
                                        o._f3b40_ = textStyle;
                                        o.layer = layer;
                                        // The %% codes are converted only after the \U+ escapes,
                                        // so an escaped '%' can still form a code.
                                        o.text = _f3b4d_(text);
                                        o.name = _f3b4d_(name);
                                        o._f3b41_ = styleName;
                                        cur_block._f1ea1_.Add(o);
                                    }
                                    break;
                                }

                            case _f3b3c_.OBJ_INSERT: {
                                    o.x = new double[1];
                                    o.y = new double[1];
                                    o.flags = new int[7];
                                    o.r = new double[3];
                                    o._feff_ = new double[1];
                                    o._f3b3e_ = 1;
                                    o.x[0] = x[0];
                                    o.y[0] = y[0];
                                    o._feff_[0] = angles[0];
                                    o.r[0] = r[0];
                                    o.r[1] = r[1];
                                    o.r[2] = r[2];
                                    o.flags[0] = flags[0];
                                    o.flags[1] = flags[1];
                                    o.flags[2] = flags[2];
                                    o.flags[3] = flags[3];
                                    o.flags[4] = flags[4];
                                    o.flags[5] = flags[5];
                                    o.flags[6] = flags[6];
                                    // A scale of 0 on either axis would collapse the insert, so it
                                    // is treated as 1.
                                    if (o.r[1] == 0) o.r[1] = 1;
                                    if (o.r[2] == 0) o.r[2] = 1;
                                    // A negative flags[5] mirrors the insertion point's x.
                                    if (o.flags[5] < 0) o.x[0] = -o.x[0];
                                    o.name = name;
                                    o.layer = layer;
                                    cur_block._f1ea1_.Add(o);
                                    break;
                                }
                        }
                        break;
                }
                return true;
            }
            catch { return false; }

            #endregion
        }

        /// <summary>
        /// Entity names are matched exactly and case-sensitively. Anything unknown becomes
        /// OBJ_OTHER, which creates no object.
        /// </summary>
        private _f3b3c_ _f3b54_(string str) {
            if (str == "LINE")
                return _f3b3c_.OBJ_LINE;
            if (str == "BLOCK")
                return _f3b3c_.OBJ_BLOCK;
            if (str == "ENDBLK")
                return _f3b3c_.OBJ_ENDBLK;
            if (str == "VERTEX")
                return _f3b3c_.OBJ_VERTEX;
            if (str == "LWPOLYLINE")
                return _f3b3c_.OBJ_LWPOLYLINE;
            if (str == "POLYLINE")
                return _f3b3c_.OBJ_POLYLINE;
            if (str == "ARC")
                return _f3b3c_.OBJ_ARC;
            if (str == "SOLID")
                return _f3b3c_.OBJ_SOLID;
            if (str == "TEXT")
                return _f3b3c_.OBJ_TEXT;
            if (str == "CIRCLE")
                return _f3b3c_.OBJ_CIRCLE;
            if (str == "LAYER")
                return _f3b3c_.OBJ_LAYER;
            // Sections are handled as blocks, so TABLES and other sections form named blocks that
            // later lookups can search.
            if (str == "SECTION")
                return _f3b3c_.OBJ_BLOCK;
            if (str == "ENDSEC")
                return _f3b3c_.OBJ_ENDBLK;
            if (str == "ATTRIB")
                return _f3b3c_.OBJ_ATTRIB;
            if (str == "ATTDEF")
                return _f3b3c_.OBJ_ATTDEF;
            if (str == "SEQEND")
                return _f3b3c_.OBJ_SEQEND;
            if (str == "INSERT")
                return _f3b3c_.OBJ_INSERT;
            if (str == "TABLE")
                return _f3b3c_.OBJ_TABLE;
            if (str == "EOF")
                return _f3b3c_.OBJ_EOF;
            return _f3b3c_.OBJ_OTHER;
        }
        /// <summary>
        /// Exact German and English names are checked first, then substrings ignoring case.
        /// "DOTTED" is tested before the dash patterns, so a name containing both is drawn dotted.
        /// Anything unmatched is a solid line.
        /// </summary>
        private static LineStyle _f3b55_(string str) {
            if (str == "GESTRICHELT" || str == "DASHED" || str == "HIDDEN" || str == "VERDECKT") return LineStyle.STY_DASH;
            else if (str == "STRICHPUNKTIERT" || str == "DASHDOT") return LineStyle.STY_DASHDOT;
            else if (str == "PUNKTIERT" || str == "DOT") return LineStyle.STY_DOT;
            else if (str.ToUpper().Contains("DOTTED")) return LineStyle.STY_DOT;
            else if (str.ToUpper().Contains("DASHED") || str.ToUpper().Contains("HIDDEN")) return LineStyle.STY_DASH;
            else if (str.ToUpper().Contains("DASHDOT") || str.ToUpper().Contains("CENTER") || str.ToUpper().Contains("GROUP")) return LineStyle.STY_DASHDOT;
            return LineStyle.STY_STDLINE;
        }
        /// <summary>
        /// Only the exact style name "TXT" counts as normal text.
        /// </summary>
        private static _f3b3d_ _f3b56_(string str) {
            if (str == "TXT")
                return _f3b3d_.TEXT_NORMAL;
            return _f3b3d_.TEXT_OTHER;
        }

        /// <summary>
        /// Returns the first block with that name, or null.
        /// </summary>
        private _c1d8_ _f3b59_(string name) {
            foreach (_c1d8_ block in _f2c8f_) {
                if (block.name == name)
                    return block;
            }
            return null;
        }

        /// <summary>
        /// Layers are searched only in the block named "TABLES". A null name or a missing TABLES
        /// block returns null. With duplicate layer names, the first one wins.
        /// </summary>
        private _c1d7_ _f3b5a_(string name) {
            _c1d8_ block = _f3b59_("TABLES");
            if (name != null && block != null)
                foreach (_c1d7_ o in block._f1ea1_) {
                    if (o.obj == _f3b3c_.OBJ_LAYER)
                        if (o.name == name)
                            return o;
                }
            return null;
        }
    }
}
