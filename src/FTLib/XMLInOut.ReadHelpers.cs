/*
 * Reads typed values from attributes of the current node of the XML reader `input`: jagged long
 * arrays, designation positions, booleans, colors, repair modes, text alignments, font styles and
 * binary blobs. Most readers fall back to a caller-supplied default when the attribute is absent
 * or cannot be parsed. The largest method walks the child elements of a graphics layer and builds
 * a primitive or a connector from each one it recognises. It collects primitives in the shared
 * list _f4765_ and hands them to the layer at the layer's end element. Text primitives that carry
 * an ID are recorded by index, so that after the loop each connector with a matching name writes
 * its ID into its text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Xml;
using static FTLib.FTComponent;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Parses an attribute made of bracketed groups of whitespace-separated integers into one
        /// row per group. For example, "[1 2] [3]" splits on the brackets into "1 2", " " and "3".
        /// The blank group gives no row, so the result is {{1,2},{3}}. Any token that fails
        /// long.Parse, including an overflowing one, discards all rows and returns default_value.
        /// </summary>
        private long[][] _f47d9_(string internal_name, long[][] default_value = null)
        {
            string attr_value = input.GetAttribute(internal_name);
            try
            {
                if (attr_value != null)
                {
                    // RemoveEmptyEntries drops the empty strings between adjacent brackets.
                    // Whitespace between groups still becomes an entry of its own, and the check
                    // at the token count filters it out.
                    string[] arrays = attr_value.Split("[]".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    long[][] values = new long[arrays.Length][];

                    int extractindex = 0;
                    foreach (string arrays_item in arrays)
                    {
                        // Tokens are separated by spaces or tabs. Repeated separators produce no
                        // empty tokens, so "1  2" gives two values.
                        string[] arrays_items = arrays_item.Split(" \t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (arrays_items.Length > 0)
                        {
                            long[] value = new long[arrays_items.Length];
                            for (int i = 0; i < arrays_items.Length; ++i)
                            {
                                value[i] = long.Parse(arrays_items[i]);
                            }
                            // A bracket group with only whitespace adds no row; the result is
                            // trimmed to the rows added.
                            values[extractindex++] = value;
                        }
                    }
                    if (extractindex < values.Length)
                        Array.Resize(ref values, extractindex);
                    return values;
                }
            }
            catch { }
            // Reached when the attribute is absent or when parsing threw.
            return default_value;
        }

        /// <summary>
        /// Maps a compass-style string to a DesignationPos without regard to case. The four
        /// two-letter directions are found by letter containment and tested in the order NE, NW,
        /// SE, SW, so "nw" gives NW. A value that contains N, E and W gives NE, because that test
        /// comes first. Single directions must match exactly after upper-casing. A value equal to
        /// _f4585_ in any case gives Default. A null or unmatched value returns default_value.
        /// </summary>
        public static DesignationPos _f47dc_(string value, DesignationPos default_value)
        {
            if (value != null)
            {
                value = value.ToUpper();
                try
                {
                    if (value.Contains("N") && value.Contains("E"))
                        return DesignationPos.NE;
                    else if (value.Contains("N") && value.Contains("W"))
                        return DesignationPos.NW;
                    else if (value.Contains("S") && value.Contains("E"))
                        return DesignationPos.SE;
                    else if (value.Contains("S") && value.Contains("W"))
                        return DesignationPos.SW;
                    else if (value == "N")
                        return DesignationPos.N;
                    else if (value == "E")
                        return DesignationPos.E;
                    else if (value == "S")
                        return DesignationPos.S;
                    else if (value == "W")
                        return DesignationPos.W;
                    else if (value == _f4585_.ToUpper())
                        return DesignationPos.Default;
                }
                catch { }
            }
            return default_value;
        }

        /// <summary>
        /// Reads the named attribute and resolves it through _f47dc_. An absent attribute returns
        /// default_value.
        /// </summary>
        private DesignationPos _f47dd_(string internal_name, DesignationPos default_value)
        {
            string attr_value = input.GetAttribute(internal_name);
            if (attr_value != null)
            {
                return _f47dc_(attr_value, default_value);
            }
            return default_value;
        }

        /// <summary>
        /// A present attribute yields true only when it equals _f4516_, ignoring case. Any other
        /// present value, including an empty one, yields false rather than default_value. The
        /// default applies only when the attribute is missing.
        /// </summary>
        private bool ReadBoolAttribute(string internal_name, bool default_value = false)
        {
            string attr_value = input.GetAttribute(internal_name);
            if (attr_value != null)
            {
                try
                {
                    return attr_value.ToLowerInvariant() == _f4516_.ToLowerInvariant();
                }
                catch { }
            }
            return default_value;
        }

        /// <summary>
        /// A value starting with "#" is parsed as hex, and any other value as a signed decimal
        /// integer. Color.FromArgb(int) takes the top byte as alpha. So "#FF000000" gives opaque
        /// black, while "#FF0000" gives 0x00FF0000, which is red with alpha 0. A parse failure,
        /// such as more than eight hex digits, returns default_value.
        /// </summary>
        private Color ReadColorAttribute(string internal_name, Color default_value)
        {
            string value = input.GetAttribute(internal_name);
            try
            {
                if (value != null)
                {
                    int i;
                    if (value.StartsWith("#"))
                        i = int.Parse(value.Substring(1), System.Globalization.NumberStyles.HexNumber);
                    else
                        i = int.Parse(value);
                    return Color.FromArgb((i));
                }
            }
            catch { }
            return default_value;
        }

        /// <summary>
        /// Compares the attribute exactly, with case, against the three mode names. A missing or
        /// unmatched value returns default_value.
        /// </summary>
        private RepairLists.RepairListSet.RepairList.RepairMode _f47e2_(string internal_name, RepairLists.RepairListSet.RepairList.RepairMode default_value)
        {
            string value = input.GetAttribute(internal_name);
            if (value != null)
            {
                if (value == _f4537_)
                    return RepairLists.RepairListSet.RepairList.RepairMode.None;
                else if (value == _f47e0_)
                    return RepairLists.RepairListSet.RepairList.RepairMode.Manual;
                else if (value == _f47e1_)
                    return RepairLists.RepairListSet.RepairList.RepairMode.Automatic;
            }
            return default_value;
        }

        /// <summary>
        /// Horizontal alignment from the attribute: Left, Center or Right by exact match, otherwise
        /// default_value.
        /// </summary>
        private FTComponent.ComponentGraphics._f354f_ _f47e3_(string internal_name, FTComponent.ComponentGraphics._f354f_ default_value)
        {
            string value = input.GetAttribute(internal_name);
            if (value != null)
            {
                if (value == _f4523_)
                    return FTComponent.ComponentGraphics._f354f_.Left;
                if (value == _f4524_)
                    return FTComponent.ComponentGraphics._f354f_.Center;
                if (value == _f4525_)
                    return FTComponent.ComponentGraphics._f354f_.Right;
            }
            return default_value;
        }

        /// <summary>
        /// Vertical alignment: Top, Center, Baseline or Bottom. _f4524_ is the same Center name as
        /// in the horizontal reader.
        /// </summary>
        private FTComponent.ComponentGraphics._f3550_ _f47e4_(string internal_name, FTComponent.ComponentGraphics._f3550_ default_value)
        {
            string value = input.GetAttribute(internal_name);
            if (value != null)
            {
                if (value == _f4526_)
                    return FTComponent.ComponentGraphics._f3550_.Top;
                if (value == _f4524_)
                    return FTComponent.ComponentGraphics._f3550_.Center;
                if (value == _f4527_)
                    return FTComponent.ComponentGraphics._f3550_.Baseline;
                if (value == _f4528_)
                    return FTComponent.ComponentGraphics._f3550_.Bottom;
            }
            return default_value;
        }

        /* FontStyle: Bold, Italic, Regular, Strikeout, Underline */
        private FontStyle ReadFontStyleAttribute(string internal_name, FontStyle default_value)
        {
            // Once the attribute exists, the result comes from _f47e6_, which starts at Regular.
            // So a present but unrecognised value yields Regular, not default_value. Only an
            // absent attribute or an exception gives the default.
            try
            {
                string attr_value = input.GetAttribute(internal_name);
                if (attr_value != null)
                {
                    return _f47e6_(attr_value);
                }
            }
            catch { }
            return default_value;
        }

        /* FontStyle: Bold, Italic, Regular, Strikeout, Underline */
        public static FontStyle _f47e6_(string value)
        {
            // Starts from Regular, which is zero, and ORs in a flag for each token that exactly
            // matches one of the four style names. For example, the bold and italic names
            // separated by a comma or a space give Bold | Italic. Empty tokens from repeated
            // separators match nothing. There is no Regular test, since OR-ing Regular would
            // change nothing.
            FontStyle fs = FontStyle.Regular;
            try
            {
                string[] texttoken = value.Split(new char[] { ',', ';', ' ', '.', ':', '\t' });
                foreach (string texttoken_item in texttoken)
                {
                    if (texttoken_item == _f451d_)
                    {
                        fs |= FontStyle.Bold;
                    }
                    if (texttoken_item == _f451e_)
                    {
                        fs |= FontStyle.Italic;
                    }
                    if (texttoken_item == _f451f_)
                    {
                        fs |= FontStyle.Strikeout;
                    }
                    if (texttoken_item == _f4520_)
                    {
                        fs |= FontStyle.Underline;
                    }
                }
            }
            catch { }
            return fs;
        }

        /// <summary>
        /// Reads the element content as Base64 or BinHex, by the type attribute, into the declared
        /// byte count. It returns null if the count is zero or less, the type is unknown, fewer
        /// bytes arrive, or reading throws. Once the content is read, the reader is on the node after
        /// the element.
        /// </summary>
        private byte[] _f47e7_()
        {
            byte[] m = null;
            try
            {
                m = null;
                // The byte count comes from the _f4681_ attribute and defaults to 0. With no count
                // the element content is not read and null is returned.
                int nm = ReadIntegerAttribute(_f4681_, 0);
                if (nm > 0)
                {
                    // An absent type attribute is taken as _f4682_, the Base64 form.
                    string type = ReadString(_f4576_, _f4682_);
                    m = new byte[nm];
                    if (type == _f4682_)
                    {
                        // The buffer is exactly nm bytes long. A return below nm means the content
                        // held fewer bytes than declared.
                        if (input.ReadElementContentAsBase64(m, 0, nm) != nm)
                        {
                            m = null;
                        }
                        // Reading on to the end leaves the reader after the element, as a short read does.
                        else while (input.ReadElementContentAsBase64(new byte[1], 0, 1) > 0) { }
                    }
                    else if (type == _f4683_)
                    {
                        if (input.ReadElementContentAsBinHex(m, 0, nm) != nm)
                        {
                            m = null;
                        }
                        else while (input.ReadElementContentAsBinHex(new byte[1], 0, 1) > 0) { }
                    }
                    else
                    {
                        m = null;
                    }
                }
            }
            catch
            {
                // Any exception, such as malformed Base64 or BinHex text, also yields null.
                m = null;
            }
            return m;
        }

        /// <summary>
        /// Reads the children of one graphics layer up to its end element. It fills new_layer with
        /// its name, reference point, primitives and connectors. It appends connector and
        /// sub-display-area pairs to _f48e9_, and resolves named images through the _f49d1_ map.
        /// </summary>
        private bool _f47e8_(FTComponent.ComponentGraphics graphics, FTComponent.ComponentGraphics.GraphicsLayer new_layer, List<_s5b_> _f48e9_, Dictionary<string, string> _f49d1_, Dictionary<string, string> old_designation_mapping)
        {
            // Maps a text ID to the index its text primitive will take in _f4765_. The relinking
            // step after the loop uses this map.
            Dictionary<string, int> connector_ids_to_prims = new Dictionary<string, int>();

            // _f4765_ is a field shared across calls, so it is cleared here before this layer's
            // primitives are collected.
            _f4765_.Clear();
            // The first end element met ends the layer. So each branch must consume any content of
            // its own element, through ReadElementContentAs... or SkipElement; otherwise that
            // element's end tag would stop the loop early.
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    // Each element starts a fresh primitive. It is kept only if its branch sets a
                    // shape type, which the check at the end of the element handling tests.
                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive s = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
                    ///layer 
                    if (input.Name == _f45ef_)
                    {
                        if (input.HasAttributes)
                        {
                            // The layer's own element supplies name, description and reference
                            // point. Missing values become "" and 0.
                            new_layer.name = ReadString(_f45ee_, "");
                            new_layer.description = ReadString(_f4612_, "");
                            new_layer.reference_x = ReadDoubleAttribute(_f4586_, 0d);
                            new_layer.reference_y = ReadDoubleAttribute(_f4587_, 0d);
                        }
                    }
                    /// polyline
                    else if (input.Name == _f4541_)
                    {
                        // These defaults are used as they stand when the polyline element has no
                        // attributes.
                        double linewidth = SharedResources.StandardLineWidth;
                        Color linecolor = Color.Black;
                        LineStyle linestyle = LineStyle.STY_STDLINE;
                        LineEndCap start_cap = LineEndCap.CAP_NONE;
                        LineEndCap end_cap = LineEndCap.CAP_NONE;
                        bool closed = false;
                        if (input.HasAttributes)
                        {
                            linewidth = ReadDoubleAttribute(_f4547_, SharedResources.StandardLineWidth);
                            linecolor = ReadColorAttribute(_f4548_, Color.Black);
                            linestyle = ReadLineStyle(_f4550_, LineStyle.STY_STDLINE);
                            start_cap = ReadLineEndCap(_f4551_, LineEndCap.CAP_NONE);
                            end_cap = ReadLineEndCap(_f4552_, LineEndCap.CAP_NONE);
                            closed = ReadBoolAttribute(_f46dc_, false);
                        }
                        if (!input.IsEmptyElement)
                        {
                            // A line in binary form is always two points. That is four doubles of
                            // 8 bytes, so nm is 32 bytes, read as BinHex text.
                            int num = 2 * 2; // coordinate_count;
                            if (num > 0)
                            {
                                int nm = num * 8;
                                byte[] m = new byte[nm];
                                if (input.ReadElementContentAsBinHex(m, 0, nm) == nm)
                                {
                                    // The decoded block holds both X values and then both Y
                                    // values. That is why the zero-length test compares arr[0]
                                    // with arr[1] and arr[2] with arr[3], and why AddLine receives
                                    // arr[0], arr[2], arr[1], arr[3].
                                    double[] arr = _f4925_(m, num, 0);
                                    if (!FTCompare.IsEqual(arr[0], arr[1]) || !FTCompare.IsEqual(arr[2], arr[3]))
                                        s.AddLine(arr[0], arr[2], arr[1], arr[3], linewidth, linecolor, linestyle, start_cap, end_cap, closed);
                                }
                            }
                        }
                        else if (input.HasAttributes)
                        {
                            // For an empty element the points come from attributes. The end point
                            // defaults to the start point, so a missing end gives a zero-length
                            // line, which is not added.
                            PointD p1 = ReadPointD(_f4543_, 0, _f4544_, 0);
                            PointD p2 = ReadPointD(_f4545_, p1.X, _f4546_, p1.Y);
                            if (!FTCompare.IsEqual(p1, p2))
                            {
                                s.AddLine(p1, p2, linewidth, linecolor, linestyle, start_cap, end_cap, closed);
                            }
                        }
                    }
                    /// rectangle = bounding box
                    else if ((input.Name == _f4553_) && input.HasAttributes)
                    {
                        // A rectangle with zero width or height is dropped.
                        PointD center = ReadPointD(_f4543_, 0, _f4544_, 0);
                        SizeD size = ReadPointF(_f4554_, 0, _f4555_, 0);
                        if (!FTCompare.IsZero(size.Width) && (!FTCompare.IsZero(size.Height)))
                        {
                            Color fc = ReadColorAttribute(_f4548_, Color.Black);
                            Color fillcolor = ReadColorAttribute(_f4556_, Color.Transparent);
                            // The gradient color defaults to the fill color, so a rectangle
                            // without the _f46fc_ attribute gets no visible gradient between two
                            // colors.
                            Color gc = ReadColorAttribute(_f46fc_, fillcolor);
                            s._f3606_(center, size, ReadDoubleAttribute(_f4547_, SharedResources.StandardLineWidth), fc, fillcolor, gc, ReadLineStyle(_f4550_, LineStyle.STY_STDLINE), ReadGratientDirection(_f46fa_, FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.None));
                        }
                    }
                    /// sub_image
                    else if (input.Name == _f459c_ && input.HasAttributes)
                    {
                        PointD center = ReadPointD(_f4543_, 0, _f4544_, 0);
                        SizeD size = ReadPointF(_f4554_, 0, _f4555_, 0);
                        if (!FTCompare.IsZero(size.Width) && (!FTCompare.IsZero(size.Height)))
                        {
                            bool internal_path = true;
                            string new_path = ReadString(_f459d_, "");
                            string old_path = ReadString(_f4721_, "");
                            // With no direct path, the image is looked up by name in _f49d1_ and
                            // marked as not internal. If neither source gives a path, no image
                            // primitive is added.
                            if (new_path.Length < 1)
                            {
                                internal_path = false;
                                string name = ReadString(_f467d_, "");
                                if ((_f49d1_ != null) && (name.Length > 0) && _f49d1_.ContainsKey(name))
                                {
                                    new_path = _f49d1_[name];
                                }
                            }
                            if (new_path.Length > 0)
                            {
                                s._f3607_(new_path, center, size, internal_path, old_path);
                            }
                        }
                    }
                    /// full_circle
                    else if ((input.Name == _f4559_) && input.HasAttributes)
                    {
                        // A full circle needs a nonzero diameter. Its last flag defaults to true.
                        PointD center = ReadPointD(_f455b_, 0, _f455c_, 0);
                        double diameter = ReadDoubleAttribute(_f455d_, 0);
                        if (!FTCompare.IsZero(diameter))
                        {
                            s._f3608_(center, diameter, ReadDoubleAttribute(_f4547_, SharedResources.StandardLineWidth), ReadColorAttribute(_f4548_, Color.Black), ReadColorAttribute(_f4556_, Color.Transparent), ReadLineStyle(_f4550_, LineStyle.STY_STDLINE), ReadBoolAttribute(_f46e3_, true));
                        }
                    }
                    /// arc
                    else if (input.Name == _f455e_ && input.HasAttributes)
                    {
                        PointD center = ReadPointD(_f455b_, 0, _f455c_, 0);
                        double diameter = ReadDoubleAttribute(_f455d_, 0);
                        double start_angle = ReadDoubleAttribute(_f455f_, 0);
                        double end_angle = ReadDoubleAttribute(_f4560_, 0);
                        while (start_angle > 360) start_angle -= 360;
                        while (end_angle    > 360) end_angle -= 360;

                        // The loops above subtract 360 until an angle is at most 360: 725 becomes
                        // 365, then 5. Negative angles and exactly 360 are left unchanged. For
                        // example, start 10 and end 370 both end up as 10, so that arc counts as
                        // having no sweep and is dropped, as is one with zero diameter.
                        if (!FTCompare.IsZero(diameter) && (!FTCompare.IsEqual(start_angle, end_angle)))
                        {
                            s._f360a_(center, diameter, start_angle, end_angle, ReadDoubleAttribute(_f4547_, SharedResources.StandardLineWidth), ReadColorAttribute(_f4548_, Color.Black), ReadColorAttribute(_f4556_, Color.Transparent), ReadLineStyle(_f4550_, LineStyle.STY_STDLINE), ReadLineEndCap(_f4551_, LineEndCap.CAP_NONE), ReadLineEndCap(_f4552_, LineEndCap.CAP_NONE), ReadBoolAttribute(_f46e3_, true));
                        }
                    }
                    /// ellipse
                    else if ((input.Name == _f4561_) && input.HasAttributes)
                    {
                        PointD center = ReadPointD(_f455b_, 0, _f455c_, 0);
                        double angle = ReadDoubleAttribute(_f4562_, 0);
                        double r1 = ReadDoubleAttribute(_f4563_, 0);
                        double r2 = ReadDoubleAttribute(_f4564_, 0);
                        // An ellipse with either radius zero is dropped.
                        if (!FTCompare.IsZero(r1) && (!FTCompare.IsZero(r2)))
                        {
                            s._f3609_(center, angle, r1, r2, ReadDoubleAttribute(_f4547_, SharedResources.StandardLineWidth), ReadColorAttribute(_f4548_, Color.Black), ReadColorAttribute(_f4556_, Color.Transparent), ReadLineStyle(_f4550_, LineStyle.STY_STDLINE), ReadBoolAttribute(_f46e3_, true));
                        }
                    }
                    /// elliptic arc
                    else if ((input.Name == _f4565_) && input.HasAttributes)
                    {
                        PointD center = ReadPointD(_f455b_, 0, _f455c_, 0);
                        double angle = ReadDoubleAttribute(_f4562_, 0);
                        double r1 = ReadDoubleAttribute(_f4563_, 0);
                        double r2 = ReadDoubleAttribute(_f4564_, 0);
                        double start_angle = ReadDoubleAttribute(_f455f_, 0);
                        double end_angle = ReadDoubleAttribute(_f4560_, 0);
                        while (start_angle > 360) start_angle -= 360;
                        while (end_angle > 360) end_angle -= 360;
                        // As with the circular arc, both angles are first reduced. The elliptic
                        // arc is then kept only with two nonzero radii and differing angles.
                        if (!FTCompare.IsZero(r1) && (!FTCompare.IsZero(r2)) && (!FTCompare.IsEqual(start_angle, end_angle)))
                        {
                            s._f360b_(center, angle, r1, start_angle, end_angle, ReadDoubleAttribute(_f4564_, 0), ReadDoubleAttribute(_f4547_, SharedResources.StandardLineWidth), ReadColorAttribute(_f4548_, Color.Black), ReadColorAttribute(_f4556_, Color.Transparent), ReadLineStyle(_f4550_, LineStyle.STY_STDLINE), ReadLineEndCap(_f4551_, LineEndCap.CAP_NONE), ReadLineEndCap(_f4552_, LineEndCap.CAP_NONE), ReadBoolAttribute(_f46e3_, true));
                        }
                    }
                    /// polygon
                    else if (input.Name == _f4566_ && input.HasAttributes)
                    {
                        double linewidth = ReadDoubleAttribute(_f4547_, SharedResources.StandardLineWidth);
                        Color linecolor = ReadColorAttribute(_f4548_, Color.Black);
                        Color fillcolor = ReadColorAttribute(_f4556_, Color.Transparent);
                        LineStyle linestyle = ReadLineStyle(_f4550_, LineStyle.STY_STDLINE);
                        LineEndCap start_cap = ReadLineEndCap(_f4551_, LineEndCap.CAP_NONE);
                        LineEndCap end_cap = ReadLineEndCap(_f4552_, LineEndCap.CAP_NONE);
                        if (!input.IsEmptyElement)
                        {
                            // In binary form the point count comes from the _f4617_ attribute.
                            // Each point takes two 8-byte doubles, so 3 points need 48 bytes. A
                            // count of zero or less reads nothing.
                            int count_of_points = ReadIntegerAttribute(_f4617_, 0);
                            if (count_of_points > 0)
                            {
                                int nm = count_of_points * 2 * 8;
                                byte[] m = new byte[nm];
                                if (input.ReadElementContentAsBinHex(m, 0, nm) == nm)
                                {
                                    if (count_of_points > 1)
                                    {
                                        // The first count_of_points doubles are the X values;
                                        // those from offset count_of_points are the Y values.
                                        double[] arr = _f4925_(m, count_of_points, 0);
                                        double[] arr2 = _f4925_(m, count_of_points, count_of_points);
                                        // A single point is never added. Two points are added only
                                        // if they differ in X or Y. Three or more points are
                                        // always added.
                                        if (count_of_points > 2 || !FTCompare.IsEqual(arr[0], arr[1]) || !FTCompare.IsEqual(arr2[0], arr2[1]))
                                            s._f3605_(arr, arr2, linewidth, linecolor, fillcolor, linestyle, start_cap, end_cap);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The attribute form is "x,y x,y ..." with single spaces. Each number
                            // is parsed with number_format and passed through
                            // CorrectForXmlImprecision.
                            string str_p = ReadString(_f4567_, "");
                            string[] points_ns = str_p.Split(new char[] { ' ' });
                            // Splitting an empty string still gives one entry, so a missing points
                            // attribute yields ptcount 1 and no polygon.
                            int ptcount = points_ns.Length;
                            if (ptcount > 1)
                            {
                                try
                                {
                                    PointD[] p = new PointD[ptcount];
                                    for (int i = 0; i < ptcount; ++i)
                                    {
                                        // A token that does not split into exactly two parts gets
                                        // no coordinates assigned. A number that fails to parse
                                        // throws, and the catch drops the whole polygon.
                                        string[] items = points_ns[i].Split(new char[] { ',' });
                                        if (items.Length == 2)
                                        {
                                            p[i].X = CorrectForXmlImprecision(double.Parse(items[0], number_format));
                                            p[i].Y = CorrectForXmlImprecision(double.Parse(items[1], number_format));
                                        }
                                    }
                                    if (ptcount > 2 || !FTCompare.IsEqual(p[0], p[1]))
                                        s._f3605_(p, linewidth, linecolor, fillcolor, linestyle, start_cap, end_cap);
                                }
                                catch { };
                            }
                        }
                    }
                    /// full_point
                    else if (input.Name == _f455a_ && input.HasAttributes)
                    {
                        // A point primitive takes its position, its color and an optional string
                        // whose default is null.
                        s._f360c_(ReadPointD(_f4543_, 0, _f4544_, 0), ReadColorAttribute(_f4548_, Color.Black), ReadString(_f4624_, null));
                    }
                    /// sub_text
                    else if ((input.Name == _f4568_) && input.HasAttributes)
                    {
                        try
                        {
                            string text_id = ReadString(_f45d4_, "");
                            s._f35fe_ = ReadBoolAttribute(_f46ee_, false);
                            if (text_id.Length > 0)
                            {
                                // The text will occupy index _f4765_.Count only if it is then
                                // added to the list. A duplicate text ID makes Dictionary.Add
                                // throw. The catch keeps the first mapping, so only the first text
                                // with that ID is relinked.
                                int prim_index = _f4765_.Count; // current index
                                connector_ids_to_prims.Add(text_id, prim_index);
                            }
                        }
                        catch { };
                        // AddText runs whether or not the try block above succeeded, so a text
                        // with a duplicate or empty ID is still drawn. It just takes no part in
                        // relinking.
                        s.AddText(ReadPointD(_f4543_, 0, _f4544_, 0), ReadString(_f456a_, _f456b_), ReadFontStyleAttribute(_f4550_, FontStyle.Regular), ReadDoubleAttribute(_f4555_, 10), _f47e3_(_f456c_, FTComponent.ComponentGraphics._f354f_.Left), _f47e4_(_f456d_, FTComponent.ComponentGraphics._f3550_.Center), ReadDoubleAttribute(_f4564_, 0), ReadDoubleAttribute(_f456e_, 1), ReadDoubleAttribute(_f4704_, 1), ReadColorAttribute(_f4548_, Color.Black), ReadColorAttribute(_f4556_, Color.Transparent), ReadStringArray(_f4568_, new string[] { "" }), 0);
                    }
                    /// connector 
                    else if (input.Name == _f456f_ && input.HasAttributes)
                    {
                        // An Electric connector whose _f4728_ attribute equals _f4729_ is narrowed
                        // to ElectricSinglePole.
                        FTObject.Domain connectorType = ReadCompLibType(_f4576_, FTObject.Domain.NA);
                        if (connectorType == FTObject.Domain.Electric && ReadString(_f4728_, "") == _f4729_)
                            connectorType = FTObject.Domain.ElectricSinglePole;

                        PointD center = ReadPointD(_f455b_, 0, _f455c_, 0);
                        double diameter = ReadDoubleAttribute(_f455d_, 0);
                        FTConnector connector = new FTConnector(connectorType);
                        // The connector is added to the layer's connectors, not to _f4765_.
                        new_layer.AddConnector(connector);
                        connector.GraphProps._f3997_ = new PointD(center.X, center.Y);
                        // The extent is twice the diameter on each side: a diameter of 3 gives a 6
                        // by 6 extent.
                        connector.GraphProps.extent = new SizeD(2 * diameter, 2 * diameter);
                        string name = ReadString(_f45cf_, null);
                        if (name != null)
                        {
                            connector.name = name;
                        }
                        string label = ReadString(_f4584_, null);
                        if (label != null)
                        {
                            connector.label = label;
                        }
                        string designation = ReadString(_f45fe_, null);
                        if (designation != null)
                        {
                            connector.designation = designation;
                        }
                        string fluid_array = ReadString(_f4735_, null);
                        if (fluid_array != null)
                        {
                            // When a fluid array is present, it is parsed by _f4780_, and the
                            // position stored with it comes from two further attributes.
                            connector._f39ab_ = _f4780_(fluid_array);
                            connector._f39ac_ = ReadPointD(_f4736_, 0, _f4737_, 0);
                        }
                        string sub_display_area = ReadString(_f45d3_, "");
                        if ((sub_display_area != null) && (sub_display_area.Length > 0))
                        {
                            // Connectors with a sub display area are paired with the area string
                            // in _f48e9_, for the caller to process after the layer is read.
                            _s5b_ sub_display_count = new _s5b_(connector, sub_display_area);
                            _f48e9_.Add(sub_display_count);
                        }

                        // The subtype attribute is read only when program_name is exactly "Symbol
                        // Editor". In any other program, connector data is not created here.
                        if (program_name == "Symbol Editor")
                        {
                            string subtype = ReadString(_f45f5_, null);
                            if (!string.IsNullOrEmpty(subtype))
                            {
                                connector._f39a5_ = new FTConnector.ConnectorData();
                                connector._f39a5_._f154a_ = subtype;
                            }
                        }
                        if (connector.domain == FTObject.Domain.Pneumatic)
                        {
                            // For pneumatic connectors _f39aa_ holds the negation of the _f46f2_
                            // attribute. With the attribute absent it defaults to true, so _f39aa_
                            // becomes false.
                            connector._f39aa_ = !ReadBoolAttribute(_f46f2_, true);
                        }

                        // Connectors are visible unless the attribute says otherwise. Only a true
                        // selected flag changes the state; false leaves it as constructed.
                        connector.GraphProps.visible = ReadBoolAttribute(_f462f_, true);
                        connector.GraphProps._f3999_ = ReadDoubleAttribute(_f4564_, 0);
                        bool selected = ReadBoolAttribute(_f4630_, false);
                        if (selected)
                        {
                            connector.GraphProps.state = FTConnector.ConnectorGraphics.State.Selected;
                        }
                        // The stored ID replaces the generated one only when read_ids is set;
                        // otherwise the connector keeps its new ID, which the relinking step then
                        // writes into the text.
                        if (read_ids)
                            connector.ID = ReadLongAttribute(_f45d0_, connector.ID);
                    }
                    else
                    {
                        // Unknown elements are passed to SkipElement so the reader stays in step with
                        // the document.
                        SkipElement();
                    }

                    if (s.shape_type != FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.None)
                    {
                        _f4765_.Add(s);
                    }
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                {
                    // Primitives are handed to the layer only when at least one was collected, so
                    // a layer with none keeps whatever primitives it already had.
                    if (_f4765_.Count > 0)
                    {
                        new_layer.SetPrimitives(_f4765_);
                    }
                    // The shared list is cleared before leaving. The loop then stops at this first
                    // end element.
                    _f4765_.Clear();
                    break;
                }
            }

            // Relinking runs after the loop so connectors declared after their text are also
            // found. It relies on the indices recorded into _f4765_ matching those of the layer's
            // primitives after SetPrimitives.
            if (connector_ids_to_prims.Count > 0) // if any sub_text in this layer
            {
                if (new_layer._f36d1_ != null)
                {
                    foreach (FTConnector connector in new_layer._f36d1_)
                    {
                        try
                        {
                            // A text's ID is matched against the connector's name. For example, a
                            // text recorded at index 2 under the name of a connector writes that
                            // connector's ID into primitive 2.
                            if ((connector.name != null) && connector_ids_to_prims.ContainsKey(connector.name))
                            {
                                int prim_index = connector_ids_to_prims[connector.name];
                                // The bounds check against the layer's primitive count skips any
                                // index that does not exist in the layer.
                                if ((prim_index >= 0) && (prim_index < new_layer.get_prim_count))
                                {
                                    new_layer.Primitives[prim_index]._f3fc_ = connector.ID; // relink to new ID
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            // The method returns true on every path. Faulty elements only lose their own primitive
            // or connector data.
            return true;
        }

    }
}
