/*
 * Turns parsed DXF entity records into id_block and id_object entries. It also has helpers that
 * map record names, line type names and text style names to enums, rewrite text escapes and look
 * up layers. _f3b4f_ is the hub: BLOCK and SECTION records start a new block in pendingItems, and
 * each later entity is appended to cur_block. A polyline spans several calls: POLYLINE creates the
 * object and the scratch buffers, each VERTEX fills the buffers, and SEQEND copies them into the
 * object, so these records must come in that order. Layer lookups search the block named TABLES,
 * so layers must be parsed before the entities that refer to them.
 */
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
    public partial class DXF
    {
        /// <summary>
        /// Rewrites each character above 127 as \U+ and four lowercase hex digits of its UTF-16
        /// code unit, and leaves ASCII unchanged. For example é (0xE9) becomes \U+00e9. A character
        /// outside the basic plane comes out as two escapes, one per surrogate, because the loop
        /// walks code units.
        /// </summary>
        private static string hexrep(string value) {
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
        /// Fills a missing entry of layerNames in place. It uses the layer's description with every
        /// character other than a letter, digit or underscore turned into an underscore, so "Top
        /// Copper" becomes "Top_Copper". With no layer or no description it uses the index as text,
        /// such as "3". An entry that is already set is left unchanged, so repeated calls for one
        /// index do nothing more.
        /// </summary>
        private static void _f3b3b_(FTCircuit.DrawingLayer[] circuit_layers, string[] layerNames, int layerIndex) {
            if (layerNames[layerIndex] == null) {
                if (circuit_layers[layerIndex] != null && circuit_layers[layerIndex].description != null)
                    layerNames[layerIndex] = Regex.Replace(circuit_layers[layerIndex].description, "[^a-zA-Z_0-9]", "_");
                // need to sanitize layer names
                else layerNames[layerIndex] = layerIndex.ToString();
            }
        }

        /// <summary>
        /// Expands DXF percent codes in text: %%d, %%p and %%c become º, ± and Ø, %%% becomes a
        /// single percent sign, and %%u and %%o are removed. Any failure is swallowed, and the text
        /// is returned as far as it was converted.
        /// </summary>
        private string _f3b4d_(string str) {
            try {
                // Replace already swaps every occurrence, so the order of these steps decides the
                // result. %%d and %%p are handled before %%%, so %%%d becomes %º. %%% is collapsed
                // before %%c is looked for, so %%%c becomes %c.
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
                int i;
                // Only the first leftover %% is examined. For %%176 the three characters 176 parse
                // as a byte, and every copy of %%176 is replaced with FTConvert.asciiToUni's
                // result. For %%1a2 TryParse fails and the text stays. With fewer than three
                // characters after it, Substring throws and the inner catch leaves str as it is.
                if ((i = str.IndexOf("%%")) >= 0) {
                    try {
                        string t = str.Substring(i + 2, 3);
                        if (byte.TryParse(t, out var b))
                            str = str.Replace("%%" + t, FTConvert.asciiToUni(b));
                    } catch { }
                }
            } catch { }
            // If any step threw, str holds the replacements that finished before the failure.
            return str;
        }
        /// <summary>
        /// Turns one parsed entity into an object in cur_block. Returns false when an exception is
        /// thrown or a polyline ends with more than EntityLimit points. It returns true otherwise,
        /// including when the block limit stops a new block.
        /// </summary>
        private bool _f3b4f_(ObjType obj,
            double[] x, double[] y, double[] angles, double[] r, int[] flags,
            Color color, string layer, string text, string name,
            LineStyle lineStyle, TextType textStyle, string styleName) {
            #region translate dxf items to objects

            // Any exception here, such as an index past a scratch array or a VERTEX arriving when
            // cur_block.objs is empty, is caught below and turned into false.
            try {
                switch (obj) {
                    // Records that _f3b54_ could not name are ignored, and the call returns true.
                    case ObjType.OBJ_OTHER:
                        break;
                    default:
                        // countB counts every handled record, including ENDBLK, VERTEX and SEQEND.
                        // It is bumped once more for each POLYLINE or LWPOLYLINE with bit 1 of
                        // flags[0] set.
                        countB++;

                        id_object o = null;

                        // A vertex belongs to the object added last to the current block, so its
                        // polyline must come right before it. Vertices beyond EntityLimit are dropped.
                        if (obj == ObjType.OBJ_VERTEX) {
                            o = (id_object)cur_block.objs[cur_block.objs.Count - 1];
                            // For a polyline, o.x1 is the running vertex count. Once it reaches
                            // EntityLimit, further points are skipped, which keeps idxr inside the
                            // EntityLimit-long valuesA, valuesB and valuesC.
                            if (o.x1 >= EntityLimit) break;
                            // A vertex with bit 16 set is skipped entirely: it is neither counted
                            // nor stored.
                            if ((flags[0] & 16) == 16)
                                break;
                            // A vertex with bit 128 set and bit 64 clear is stored as the four
                            // index values flags[1] to flags[4] instead of a point, and o.y1
                            // counts these records. They go into indicesA to indicesD, which
                            // POLYLINE allocates when its own bit 64 is set.
                            if (((flags[0] & 128) == 128) && !((flags[0] & 64) == 64)) {
                                int idx = o.y1++;
                                indicesA[idx] = flags[1];
                                indicesB[idx] = flags[2];
                                indicesC[idx] = flags[3];
                                indicesD[idx] = flags[4];

                                break;
                            }
                            // The post-increment puts the first vertex at index 0. r[2] is kept
                            // next to the point in valuesC.
                            long idxr = o.x1++;
                            valuesA[idxr] = x[0];
                            valuesB[idxr] = y[0];
                            valuesC[idxr] = r[2];
                            break;
                        }
                        // SEQEND finishes the last object in the block and does nothing unless
                        // that object is a POLYLINE. With bit 1 set, point 0 is copied to slot
                        // numv and x1 grows, so three vertices become four and the last one equals
                        // the first.
                        if (obj == ObjType.OBJ_SEQEND) {
                            o = (id_object)cur_block.objs[cur_block.objs.Count - 1];
                            int numv = o.x1;
                            if (!(o.obj == ObjType.OBJ_POLYLINE)) break;
                            if ((o.flags[0] & 1) == 1) {
                                valuesA[numv] = valuesA[0];
                                valuesB[numv] = valuesB[0];
                                valuesC[numv] = valuesC[0];
                                numv = ++o.x1;
                            }
                            // numv then goes one past x1. A closed triangle gives x1 = 4 and numv
                            // = 5, and five scratch slots are copied into arrays of length 5. The
                            // call fails if that total is above EntityLimit.
                            numv++; // increment for end vertex
                            if (numv > EntityLimit) return false;
                            o.x = new double[numv];
                            o.y = new double[numv];
                            o.r = new double[numv];
                            for (int j = 0; j < numv; ++j) {
                                o.x[j] = valuesA[j];
                                o.y[j] = valuesB[j];
                                o.r[j] = valuesC[j];
                            }
                            // For a polyline with bit 64, the y1 index records collected by VERTEX
                            // are copied into c1, c2, n1 and n2. The index buffers are then
                            // dropped, so the next such polyline allocates fresh ones.
                            if ((o.flags[0] & 64) == 64) {
                                long qq = o.y1;
                                o.c1 = new int[qq];
                                o.c2 = new int[qq];
                                o.n1 = new int[qq];
                                o.n2 = new int[qq];
                                for (int j = 0; j < qq; ++j) {
                                    o.c1[j] = indicesA[j];
                                    o.c2[j] = indicesB[j];
                                    o.n1[j] = indicesC[j];
                                    o.n2[j] = indicesD[j];
                                }

                                indicesA = null;
                                indicesB = null;
                                indicesC = null;
                                indicesD = null;
                            }

                            break;
                        }
                        // ENDBLK, which also stands for ENDSEC, only clears the block origin kept
                        // in valueX and valueY. cur_block is not changed, so entities after it
                        // still go into the same block.
                        if (obj == ObjType.OBJ_ENDBLK) {
                            valueX = valueY = 0.0; // for drawings with extremely large and incorrect data block coordinates
                            break;
                        }
                        // Each remaining record gets a new id_object and bumps cur_block.pos, even
                        // when the object is never added. BLOCK is one such case, since it bumps
                        // the old block's pos before switching, and TEXT with empty text is
                        // another.
                        o = new id_object();
                        cur_block.pos++;
                        o.obj = obj;
                        // Visibility depends on bit 1 of flags[7]. With the bit set, the object is
                        // hidden unless flagB is true. With it clear, the object is hidden unless
                        // flagC is true.
                        if ((flags[7] & 1) == 1) {
                            if (!flagB)
                                o.hidden = true;
                        }
                        else {
                            if (!flagC)
                                o.hidden = true;
                        }

                        switch (obj) {
                            case ObjType.OBJ_BLOCK:
                                // Once EntityLimit blocks exist, no new block is made. Later entities
                                // keep going into the last block, and the call still reports
                                // success.
                                if (countA++ >= EntityLimit) return true;
                                // pendingItems keeps the blocks in creation order, and _f3b59_
                                // searches it by name.
                                cur_block = new id_block();
                                pendingItems.Add(cur_block);
                                cur_block.name = name;
                                cur_block.pos = 0;
                                // The block origin is also kept in valueX/valueY until ENDBLK
                                // clears it.
                                cur_block.x = valueX = x[0];
                                cur_block.y = valueY = y[0];
                                break;
                            // A LAYER record keeps only its flag word, color, line style and name,
                            // and FindDxfLayer later matches it by that name.
                            case ObjType.OBJ_LAYER:
                                o.flags = new int[1];
                                o.flags[0] = flags[0];
                                o.color = color;
                                o.LineStyle = lineStyle;
                                o.name = name;
                                cur_block.objs.Add(o);
                                break;
                            // The endpoints come from x[0], y[0] and x[1], y[1]. If the layer
                            // lookup finds nothing, STY_NOLINE is stored as it is.
                            case ObjType.OBJ_LINE: {
                                    o.x = new double[2];
                                    o.y = new double[2];
                                    o.x1 = 2;
                                    o.x[0] = x[0];
                                    o.x[1] = x[1];
                                    o.y[0] = y[0];
                                    o.y[1] = y[1];
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && FindDxfLayer(layer) != null) // by layer definition
                                        lineStyle = FindDxfLayer(layer).LineStyle;
                                    o.LineStyle = lineStyle;
                                    o.layer = layer;
                                    cur_block.objs.Add(o);
                                    break;
                                }

                            // A circle is stored in the same shape as an arc. Its z is fixed at 0
                            // and 360, where ARC uses angles[0] and angles[1].
                            case ObjType.OBJ_CIRCLE: {
                                    o.x = new double[1];
                                    o.y = new double[1];
                                    o.r = new double[1];
                                    o.z = new double[2];
                                    o.x1 = 1;
                                    o.x[0] = x[0];
                                    o.y[0] = y[0];
                                    o.r[0] = r[0];
                                    o.z[0] = 0;
                                    o.z[1] = 360;
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && FindDxfLayer(layer) != null) // by layer definition
                                        lineStyle = FindDxfLayer(layer).LineStyle;
                                    o.LineStyle = lineStyle;
                                    o.layer = layer;
                                    cur_block.objs.Add(o);
                                    break;
                                }

                            case ObjType.OBJ_ARC: {
                                    o.x = new double[1];
                                    o.y = new double[1];
                                    o.r = new double[1];
                                    o.z = new double[2];
                                    o.x1 = 1;
                                    o.x[0] = x[0];
                                    o.y[0] = y[0];
                                    o.r[0] = r[0];
                                    o.z[0] = angles[0];
                                    o.z[1] = angles[1];
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && FindDxfLayer(layer) != null) // by layer definition
                                        lineStyle = FindDxfLayer(layer).LineStyle;
                                    o.LineStyle = lineStyle;
                                    o.layer = layer;
                                    cur_block.objs.Add(o);
                                    break;
                                }

                            case ObjType.OBJ_POLYLINE: {
                                    // The point scratch arrays are shared by all polylines. They
                                    // are only reallocated when missing or smaller than EntityLimit.
                                    if (valuesA == null || valuesA.Length < EntityLimit) {
                                        valuesA = new double[EntityLimit];
                                        valuesB = new double[EntityLimit];
                                        valuesC = new double[EntityLimit];
                                    }
                                    // Bit 64 marks a polyline whose vertices carry index records.
                                    // Room for EntityLimit of them is reserved.
                                    if ((flags[0] & 64) == 64) {
                                        if (o.c1 == null) {
                                            o._f37bc_ = EntityLimit;
                                            indicesA = new int[o._f37bc_];
                                            indicesB = new int[o._f37bc_];
                                            indicesC = new int[o._f37bc_];
                                            indicesD = new int[o._f37bc_];
                                        }
                                    }
                                    // x1 and y1 start at zero and are advanced by each following
                                    // VERTEX record. The point arrays themselves are only built at
                                    // SEQEND.
                                    o.flags = new int[1];
                                    o.x1 = 0;
                                    o.y1 = 0;
                                    // Whether r[0] is kept depends on flagE. Otherwise it is 0.
                                    if (flagE) o.rot = r[0];
                                    else o.rot = 0.0;
                                    o.flags[0] = flags[0];
                                    if ((flags[0] & 1) == 1) countB++;
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && FindDxfLayer(layer) != null) // by layer definition
                                        lineStyle = FindDxfLayer(layer).LineStyle;
                                    o.LineStyle = lineStyle;
                                    o.layer = layer;
                                    cur_block.objs.Add(o);
                                    break;
                                }

                            case ObjType.OBJ_LWPOLYLINE: {
                                    // The full length of the scratch arrays is taken as the vertex
                                    // count. The caller must therefore fill them with exactly this
                                    // entity's points, not the EntityLimit-sized buffers from
                                    // POLYLINE.
                                    int numv = valuesA.Length;
                                    // With bit 1 set, one slot is added and filled from point 0,
                                    // so a closed shape of 4 points becomes 5 and ends where it
                                    // began. o.r stays all zero because valuesC is not read here.
                                    if ((flags[0] & 1) == 1) numv++;
                                    o.x = new double[numv];
                                    o.y = new double[numv];
                                    o.r = new double[numv];
                                    for (int j = 0; j < numv; ++j) {
                                        if (j < valuesA.Length) {
                                            o.x[j] = valuesA[j];
                                            o.y[j] = valuesB[j];
                                        }
                                        else {
                                            o.x[j] = valuesA[0];
                                            o.y[j] = valuesB[0];
                                        }
                                    }
                                    o.flags = new int[1];
                                    o.x1 = numv;
                                    o.y1 = 0;
                                    if (flagE) o.rot = r[0];
                                    else o.rot = 0.0;
                                    o.flags[0] = flags[0];
                                    if ((flags[0] & 1) == 1) countB++;
                                    o.color = color;
                                    if (lineStyle == LineStyle.STY_NOLINE && FindDxfLayer(layer) != null) // by layer definition
                                        lineStyle = FindDxfLayer(layer).LineStyle;
                                    o.LineStyle = lineStyle;
                                    o.layer = layer;
                                    cur_block.objs.Add(o);
                                    break;
                                }

                            case ObjType.OBJ_SOLID: {
                                    o.x = new double[4];
                                    o.y = new double[4];
                                    o.flags = new int[6];
                                    o.x1 = 4;
                                    o.x[0] = x[0];
                                    o.x[1] = x[1];
                                    o.x[2] = x[2];
                                    o.x[3] = x[3];
                                    o.y[0] = y[0];
                                    o.y[1] = y[1];
                                    o.y[2] = y[2];
                                    o.y[3] = y[3];
                                    // When a fourth corner is given (x[3] or y[3] nonzero), points
                                    // 2 and 3 are swapped, so corners A, B, C, D are stored as A,
                                    // B, D, C. With both zero, the fourth point stays at the
                                    // origin as copied.
                                    if (x[3] != 0 || y[3] != 0) {
                                        o.x[3] = x[2];
                                        o.y[3] = y[2];
                                        o.x[2] = x[3];
                                        o.y[2] = y[3];
                                    }
                                    // Only flags[5] is kept from the incoming flags. The other
                                    // five slots stay zero.
                                    o.flags[5] = flags[5];
                                    o.color = color;
                                    o.layer = layer;
                                    cur_block.objs.Add(o);
                                    break;
                                }

                            case ObjType.OBJ_TEXT:
                            case ObjType.OBJ_ATTRIB: {
                                    // Null or empty text creates no object. An ATTRIB with bit 1
                                    // of flags[0] set is dropped too, while TEXT ignores that bit.
                                    if (text != null && text.Length > 0) {
                                        if (obj == ObjType.OBJ_ATTRIB && ((flags[0] & 1) == 1)) //invisible
                                            break; // attribute tags

                                        // Each \U+ with four hex digits is decoded to one
                                        // character. The digits are split into two bytes, swapped
                                        // into little-endian order and read as UTF-16, so \U+00E9
                                        // gives bytes E9 00 and the character é. This reverses the
                                        // encoding that hexrep writes.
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

                                        // When flags[2] or flags[3] is nonzero, the second point
                                        // sets the anchor. For flags[2] of 3 or 5, x becomes the
                                        // midpoint of x[0] and x[1] and flags[2] is rewritten to
                                        // 1. For values below 3 or equal to 4, x becomes x[1], and
                                        // larger values keep x[0]. y always comes from y[1].
                                        // Example: x[0]=0, x[1]=10 and flags[2]=3 give x=5 and
                                        // flags[2]=1.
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
                                        // r holds the two values r[0] and r[1], and z holds one
                                        // angle. text gets the \U+ decoding above and then
                                        // _f3b4d_'s percent codes, while name only goes through
                                        // _f3b4d_.
                                        o.x = new double[1];
                                        o.y = new double[1];
                                        o.r = new double[2];
                                        o.z = new double[1];
                                        o.flags = new int[4];
                                        o.x1 = 1;
                                        o.x[0] = x[0];
                                        o.y[0] = y[0];
                                        o.r[0] = r[0];
                                        o.r[1] = r[1];
                                        o.z[0] = angles[0];
                                        o.flags[0] = flags[0];
                                        o.flags[1] = flags[1];
                                        o.flags[2] = flags[2];
                                        o.flags[3] = flags[3];
                                        o.color = color;
                                        o.textstyle = textStyle;
                                        o.layer = layer;
                                        o.text = _f3b4d_(text);
                                        o.name = _f3b4d_(name);
                                        o.textsizestr = styleName;
                                        cur_block.objs.Add(o);
                                    }
                                    break;
                                }

                            case ObjType.OBJ_INSERT: {
                                    o.x = new double[1];
                                    o.y = new double[1];
                                    o.flags = new int[7];
                                    o.r = new double[3];
                                    o.z = new double[1];
                                    o.x1 = 1;
                                    o.x[0] = x[0];
                                    o.y[0] = y[0];
                                    o.z[0] = angles[0];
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
                                    // Scale factors r[1] and r[2] of zero are stored as 1. A
                                    // negative flags[5] negates the insertion x coordinate, so x =
                                    // 5 becomes -5.
                                    if (o.r[1] == 0) o.r[1] = 1;
                                    if (o.r[2] == 0) o.r[2] = 1;
                                    if (o.flags[5] < 0) o.x[0] = -o.x[0];
                                    o.name = name;
                                    o.layer = layer;
                                    cur_block.objs.Add(o);
                                    break;
                                }
                        }
                        break;
                }
                // Reaching here counts as success, even for records that created nothing, such as
                // an invisible ATTRIB.
                return true;
            }
            catch { return false; }

            #endregion
        }

        /// <summary>
        /// Maps a DXF record name to an ObjType by exact, case-sensitive match, so "line" gives
        /// OBJ_OTHER. SECTION and ENDSEC reuse OBJ_BLOCK and OBJ_ENDBLK, so sections become blocks.
        /// Unknown names give OBJ_OTHER, which _f3b4f_ skips.
        /// </summary>
        private ObjType _f3b54_(string str) {
            if (str == "LINE")
                return ObjType.OBJ_LINE;
            if (str == "BLOCK")
                return ObjType.OBJ_BLOCK;
            if (str == "ENDBLK")
                return ObjType.OBJ_ENDBLK;
            if (str == "VERTEX")
                return ObjType.OBJ_VERTEX;
            if (str == "LWPOLYLINE")
                return ObjType.OBJ_LWPOLYLINE;
            if (str == "POLYLINE")
                return ObjType.OBJ_POLYLINE;
            if (str == "ARC")
                return ObjType.OBJ_ARC;
            if (str == "SOLID")
                return ObjType.OBJ_SOLID;
            if (str == "TEXT")
                return ObjType.OBJ_TEXT;
            if (str == "CIRCLE")
                return ObjType.OBJ_CIRCLE;
            if (str == "LAYER")
                return ObjType.OBJ_LAYER;
            if (str == "SECTION")
                return ObjType.OBJ_BLOCK;
            if (str == "ENDSEC")
                return ObjType.OBJ_ENDBLK;
            if (str == "ATTRIB")
                return ObjType.OBJ_ATTRIB;
            if (str == "ATTDEF")
                return ObjType.OBJ_ATTDEF;
            if (str == "SEQEND")
                return ObjType.OBJ_SEQEND;
            if (str == "INSERT")
                return ObjType.OBJ_INSERT;
            if (str == "TABLE")
                return ObjType.OBJ_TABLE;
            if (str == "EOF")
                return ObjType.OBJ_EOF;
            return ObjType.OBJ_OTHER;
        }
        /// <summary>
        /// Picks a line style from a line type name. Exact German and English names are tried
        /// first. Then come case-insensitive substring tests, in the order dotted, then dashed or
        /// hidden, then dash-dot, center or group. For example CENTER2 gives STY_DASHDOT, and an
        /// unmatched name such as CONTINUOUS gives STY_STDLINE.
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
        /// Only the exact name TXT counts as normal text. Anything else, including null or
        /// lowercase txt, gives TEXT_OTHER.
        /// </summary>
        private static TextType _f3b56_(string str) {
            if (str == "TXT")
                return TextType.TEXT_NORMAL;
            return TextType.TEXT_OTHER;
        }

        /// <summary>
        /// Returns the first block in pendingItems with the given name, or null. With duplicate
        /// names, the earliest block wins.
        /// </summary>
        private id_block _f3b59_(string name) {
            foreach (id_block block in pendingItems) {
                if (block.name == name)
                    return block;
            }
            return null;
        }

        /// <summary>
        /// Layers are searched only in the TABLES block, and the first LAYER object whose name
        /// matches is returned. A null name, or no TABLES block yet, gives null, and the entity
        /// cases above then keep their own line style.
        /// </summary>
        private id_object FindDxfLayer(string name) {
            id_block block = _f3b59_("TABLES");
            if (name != null && block != null)
                foreach (id_object o in block.objs) {
                    if (o.obj == ObjType.OBJ_LAYER)
                        if (o.name == name)
                            return o;
                }
            return null;
        }
    }
}
