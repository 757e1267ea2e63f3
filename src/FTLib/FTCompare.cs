/*
 * Static helpers that decide equality or sort order for values used across the application. They
 * cover natural-order designation and label keys, version strings, tolerance-based number, point,
 * size, angle and color checks, and field-by-field equality for project objects such as layers,
 * component values, graphics primitives, catalogs and connectors. The object comparers nest:
 * CatalogEqual calls CatalogSectionEqual for each list, which calls CatalogColumnEqual for each
 * item; ComponentGraphicsEqual goes through PrimitivesEqual to PrimitiveEqual; LayerSettingsEqual
 * uses LayerEqual; XmlSettingsEqual uses XmlStringEqual. Many of these wrap their work in a
 * catch-all and return false or 0 on any exception, so null or mismatched input reads as unequal.
 * The geometry routines build segment and quadrilateral tests from slope-intercept coefficients,
 * and NormalizeLabel memoizes its results in the shared LabelCache.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;

namespace FTLib
{
    /// <summary>
    /// Contains static functions used to compare values of different
    /// data types.
    /// </summary>
    public static partial class FTCompare
    {
        /// <summary>
        /// Natural-order comparison for designation strings. Every run of digits is widened to a
        /// fixed ten-digit field, so a plain text comparison then orders numbers by value instead
        /// of by their first character.
        /// </summary>
        public static class DesignationComparer
        {
            /// <summary>
            /// compare to designation strings taking into account
            /// the position date intedded for numbers
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns></returns>
            public static int Compare(string x, string y)
            {
                // Both strings go through PadNumbers and are then compared case-insensitively. For
                // example "m10" against "M2" becomes "m0000000010" against "M0000000002", which
                // returns a positive value, so M2 sorts first. A null argument comes back from
                // PadNumbers as null, and string.Compare sorts null before any string.
                int ret = string.Compare(PadNumbers(x), PadNumbers(y), true);
                return ret;
            }

            /// <summary>
            /// pad a string to 10 spaces inpcasee numerical digits are found
            /// for natural sort order comparison of designation strings
            /// </summary>
            /// <param name="str"></param>
            /// <returns></returns>
            private static string PadNumbers(string str)
            {
                try
                {
                    // start is the position in str, as rewritten so far, from which the next digit
                    // run is searched. Everything before it is either original text or an already
                    // padded number.
                    int start = 0;
                    int index;
                    // Searches only the tail after start, so the index is relative to start. Only
                    // ASCII digits begin a run, and the loop ends when IndexOfAny returns -1
                    // because no digit is left.
                    while (0 <= (index = str.Substring(start).IndexOfAny("0123456789".ToCharArray())))
                    {
                        int length = 0;
                        // Measures the length of the digit run by walking forward until a
                        // non-digit or the end of the string is reached.
                        while (start + index + length < str.Length && char.IsDigit(str.Substring(start)[index + length]))
                            length++;
                        // Leading zeros are lost here, so "A007" and "A7" pad to the same text and
                        // compare as equal. A run larger than int.MaxValue makes int.Parse throw,
                        // and control goes to the catch block.
                        int my_number = int.Parse(str.Substring(start).Substring(index, length));
                        // Replaces the digit run with its value formatted to exactly ten digits.
                        // For example "X12Y" becomes "X0000000012Y". Ten digits hold any
                        // non-negative int, so every replacement has the same width.
                        str = str.Substring(0, start + index) + my_number.ToString("0000000000") + str.Substring(start + index + length);
                        // Moves start past the ten inserted digits, so the padded number is not
                        // scanned a second time.
                        start += index + 10;
                    }
                    return str;
                }
                catch
                {
                    // str has already been reassigned for every run processed before the failure.
                    // The caller therefore receives a partly padded string, or the null that was
                    // passed in.
                    return str;
                }
            }
        }

        /// <summary>
        /// compare 2 version string of the form 1.2.3.4
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static int CompareVersions(string v1, string v2)
        {
            try
            {
                // A null or empty version on either side counts as equal to anything, and 0 is
                // returned.
                if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                    return 0;
                string[] v1_aux = v1.Split('.');
                string[] v2_aux = v2.Split('.');
                for (int i = 0; i < Math.Min(v1_aux.Length, v2_aux.Length); i++)
                {
                    // Segments are first compared as text and parsed only when they differ. The
                    // result is the numeric difference, not -1/0/1: "1.10" against "1.9" returns
                    // 10 - 9 = 1. A segment pair such as "01" and "1" differs as text but parses
                    // to equal values, so 0 is returned at that segment without looking at the
                    // later ones. A non-numeric segment makes int.Parse throw, and 0 is returned.
                    if (v1_aux[i] != v2_aux[i])
                        return int.Parse(v1_aux[i]) - int.Parse(v2_aux[i]);
                }
                // With a shared prefix, the version with more segments ranks as newer:
                // "1.2" against "1.2.0" returns -1.
                return v1_aux.Length - v2_aux.Length;
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Determines if a string has any character in it
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool HasLetter(string str)
        {
            // Uses char.IsLetter, so letters from any script count, not only A–Z. A null string
            // throws inside the loop and the method reports false.
            try
            {
                for (int i = 0; i < str.Length; i++)
                {
                    if (char.IsLetter(str, i))
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Determines if a string has any digit in it
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool HasDigit(string str)
        {
            // Scans until the first character that char.IsDigit accepts. A null or empty string
            // gives false.
            try
            {
                for (int i = 0; i < str.Length; i++)
                {
                    if (char.IsDigit(str, i))
                        return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Determines if a string is a designation. This applies to
        /// strings with at least 2 characters and the first one being
        /// a letter or a letter bu without digits
        /// Examples: M2, MM3, J, K, MOVAC0001
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsDesignation(string str)
        {
            try
            {
                // Requires at least two characters, so single-character strings such as "J" give
                // false. Among longer strings, only those that contain digits but no letter are
                // rejected: "12" gives false, "M2" and "--" give true.
                return !string.IsNullOrEmpty(str) && 
                    str.Length > 1 && 
                    (HasLetter(str) || !HasDigit(str));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Used when building a list ordered by label, to normalize the
        /// labeld sot that they sort in a more logical order
        /// For example A1 comes before A10 and A10 before A2
        /// This function changes A10P1 to "A00000010P1"
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        public static string NormalizeLabel(string label)
        {
            // Null and empty labels both map to an empty string and are never placed in the cache.
            if (string.IsNullOrEmpty(label))
                return string.Empty;
            // Labels starting with "?" are returned unchanged and are not cached.
            if (label.StartsWith("?"))
                return label;

            string ret_value;
            // LabelCache is shared by every call. A hit returns the earlier result without running
            // the regex again.
            if (LabelCache.TryGetValue(label, out ret_value))
                return ret_value;

            string orig_label = label;

            try
            {
                // Keeps memory bounded by clearing the whole cache once it holds more than 100000
                // entries. It then refills as labels are seen again.
                if (LabelCache.Count > 100000)
                    LabelCache.Clear();
                // Splits the label into the text before the first digit run, the run itself, and
                // everything after it. Only the first run is padded, so in "A10P1" the "1" after P
                // is left as it is. A label with no digit fails the match and is cached unchanged,
                // keeping its original case.
                Match m = Regex.Match(label, @"^([^0-9]*)([0-9]+)(.*)$");
                if (m.Success && m.Groups.Count > 3)
                {
                    string pre = m.Groups[1].ToString();
                    string number = m.Groups[2].ToString();
                    string post = m.Groups[3].ToString();
                    int nr;
                    // The number is formatted to eight digits, and pre and post are upper-cased:
                    // "a10p1" becomes "A00000010P1". A run that does not fit in an int fails
                    // TryParse, and the label is stored unchanged. A number with more than eight
                    // digits prints at its full width.
                    if (int.TryParse(number, out nr))
                        label = (pre.ToUpper() + string.Format("{0:00000000}", nr) + post.ToUpper());
                }
            }
            catch { }

            // Caches under the original label, so later calls with the same raw text hit the
            // cache. A label is cached even when normalization left it unchanged.
            LabelCache[orig_label] = label;
            return label;
        }

        /// <summary>
        /// Serializes a tree node and its subtree into sb. The output holds the text, the tooltip,
        /// the hash code of the Tag, the image index, and then each child's own serialization
        /// joined with "|". ProjectTreeEqual compares two such strings, so any property written
        /// here takes part in tree equality.
        /// </summary>
        private static void AppendTreeNodeData(TreeNode t, StringBuilder sb, bool ignore_sort_order)
        {
            if (!string.IsNullOrEmpty(t.Text))
                sb.AppendLine(t.Text);
            if (!string.IsNullOrEmpty(t.ToolTipText))
                sb.AppendLine(t.ToolTipText);
            // Only the hash code of the tag is recorded, so tags count as equal when their
            // GetHashCode results match.
            if (t.Tag != null)
                sb.AppendLine(t.Tag.GetHashCode().ToString());
            sb.AppendLine(t.ImageIndex.ToString());
            if (t.Nodes != null)
            {
                // Each child is serialized into its own string first, so the set of children can
                // be sorted as whole strings before joining.
                List<string> nodes_list = new List<string>();
                foreach (TreeNode ch in t.Nodes)
                {
                    StringBuilder nodes_text = new StringBuilder();
                    AppendTreeNodeData(ch, nodes_text, ignore_sort_order);
                    nodes_list.Add(nodes_text.ToString());
                }
                //if ignore_sort_order is true it means we don't descriminate
                //nodes that are in different oreder which means we can sort
                //them and then join them as a string
                if (ignore_sort_order)
                    nodes_list.Sort();
                // The joined child strings are appended without a trailing line break, which keeps
                // sibling subtrees separated only by "|".
                sb.Append(string.Join("|", nodes_list.ToArray()));
            }
        }

        /// <summary>
        /// Compares 2 designation formats for equality
        /// </summary>
        /// <param name="format1"></param>
        /// <param name="format2"></param>
        /// <returns></returns>
        public static bool DesignationFormatEqual(DesignationFormat format1, DesignationFormat format2)
        {
            try
            {
                // Compares the six format settings exactly. A null argument throws on field
                // access, and the method reports false, even when both are null.
                if (format1.fluidic == format2.fluidic &&
                    format1.electric == format2.electric &&
                    format1.use_page == format2.use_page &&
                    format1.hose_use_page == format2.hose_use_page &&
                    format1.hose_use_plant == format2.hose_use_plant &&
                    format1.reset_mode == format2.reset_mode)
                    return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compare visibility settings of 2 FTCircuit.Layer objects
        /// default colors and custom color override
        /// </summary>
        /// <param name="layer1"></param>
        /// <param name="layer2"></param>
        /// <returns></returns>
        public static bool LayerEqual(FTCircuit.DrawingLayer layer1, FTCircuit.DrawingLayer layer2)
        {
            // Reference equality, which also covers both being null, returns true before any field
            // is read.
            if ((object)layer1 == (object)layer2)
                return true;
            try
            {
                // Exactly one null side makes the layers unequal.
                if (layer1 != null && layer2 == null ||
                    layer1 == null && layer2 != null)
                    return false;
                if (layer1 != null && layer2 != null)
                {
                    if (layer1.visible != layer2.visible)
                        return false;
                    if (!ColorEqual(layer1.color, layer2.color))
                        return false;
                    // A null description and an empty description count as equal. Any other
                    // difference in description makes the layers unequal.
                    if (layer1.description != layer2.description &&
                        (!string.IsNullOrEmpty(layer1.description) || !string.IsNullOrEmpty(layer2.description)))
                        return false;
                    if (layer1.editable != layer2.editable)
                        return false;
                    if (layer1.stroke_style != layer2.stroke_style)
                        return false;
                    if (!IsEqual(layer1.stroke_width, layer2.stroke_width))
                        return false;
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compares different parts of a device or page tab
        /// </summary>
        /// <param name="tab1"></param>
        /// <param name="tab2"></param>
        /// <param name="compare_inherit"></param>
        /// <param name="compare_default_layer"></param>
        /// <returns></returns>
        public static bool LayerSettingsEqual(FTCircuit.LayerSettings tab1, FTCircuit.LayerSettings tab2, bool compare_inherit, bool compare_default_layer)
        {
            if ((object)tab1 == (object)tab2)
                return true;
            try
            {
                // The two flags choose which groups of fields take part. compare_default_layer
                // covers new_object_layer and _f2da1_, and compare_inherit covers _f2da2_. _f1ae6_
                // and the layer arrays are compared in every case. A null tab on only one side
                // throws here, and false is returned.
                if (compare_default_layer && tab1.new_object_layer != tab2.new_object_layer)
                    return false;
                if (compare_default_layer && tab1._f2da1_ != tab2._f2da1_)
                    return false;
                if (tab1._f1ae6_ != tab2._f1ae6_)
                    return false;
                if (compare_inherit && tab1._f2da2_ != tab2._f2da2_)
                    return false;
                // A null Layers array matches only another null array.
                if (tab1.Layers != null && tab2.Layers == null ||
                    tab1.Layers == null && tab2.Layers != null)
                    return false;
                if (tab1.Layers != null && tab2.Layers != null)
                {
                    // Layers are matched by position, so the same layers in a different order
                    // compare as unequal.
                    if (tab1.Layers.Length != tab2.Layers.Length)
                        return false;
                    for (int i = 0; i < tab1.Layers.Length;i++)
                    {
                        FTCircuit.DrawingLayer l1 = tab1.Layers[i];
                        FTCircuit.DrawingLayer l2 = tab2.Layers[i];
                        if (!LayerEqual(l1, l2))
                            return false;
                    }
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Compare 2 tree node item recursively by comparing all of their properties
        /// important for sorting as well to detect re-sorts
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static bool ProjectTreeEqual(TreeNode t1, TreeNode t2, bool ignore_sort_order)
        {
            try
            {
                // Each tree is flattened into text by AppendTreeNodeData, and the two texts are
                // compared. When ignore_sort_order is true, children are sorted at every level
                // first, so reordered siblings still match.
                StringBuilder t1_data = new StringBuilder();
                StringBuilder t2_data = new StringBuilder();
                AppendTreeNodeData(t1, t1_data, ignore_sort_order);
                AppendTreeNodeData(t2, t2_data, ignore_sort_order);
                return t1_data.Equals(t2_data);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Compares all the attributes of 2 components. This is more
        /// aggresive that comparing for equality the XML blobs of the
        /// 2 components, because it indentifies and skips unimportant
        /// attrs
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static bool ComponentValuesEqual(FTComponent.ComponentValues v1, FTComponent.ComponentValues v2)
        {
            try
            {
                // Compares the component values field by field instead of as XML. Only the first
                // three entries of _f393d_ are checked, and an array shorter than three throws,
                // which reports false.
                if (v1._f393f_ != v2._f393f_)
                    return false;
                if (v1._f393d_[0] != v2._f393d_[0] ||
                    v1._f393d_[1] != v2._f393d_[1] ||
                    v1._f393d_[2] != v2._f393d_[2])
                    return false;
                if (v1.Domain != v2.Domain ||
                    v1._f3944_ != v2._f3944_)
                    return false;
                // _f394a_ is compared with the 0.0001 tolerance of IsEqual rather than exactly.
                if (!IsEqual(v1._f394a_, v2._f394a_))
                    return false;
                if (v1._f3942_ != v2._f3942_ ||
                    v1.ShowUnit != v2.ShowUnit ||
                    v1._f3943_ != v2._f3943_)
                    return false;
                // Units are compared by their string form, so two unit objects that print the same
                // text count as equal.
                if (v1.param.unit.GetUnitString() != v2.param.unit.GetUnitString())
                    return false;
                if (v1._f3948_ != v2._f3948_)
                    return false;
                if (v1._f3947_ != v2._f3947_)
                    return false;

                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compares 2 comp.graphics.attr objects
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool GraphicsAttrEqual(FTComponent.ComponentGraphics.GraphicsLayer.HatchingOptions a, FTComponent.ComponentGraphics.GraphicsLayer.HatchingOptions b)
        {
            // Both null, or the same object, gives true. If only one side is null, the next check
            // returns false before any field is read.
            if (a == b)
                return true;
            if (a == null || b == null)
                return false;

            try
            {
                // angle, spacing and thickness use the 0.0001 tolerance, colors are compared by
                // ARGB value, and the remaining fields are compared exactly.
                if (!IsEqual(a.angle, b.angle))
                    return false;
                if (!ColorEqual(a.col, b.col))
                    return false;
                if (!IsEqual(a.spacing, b.spacing))
                    return false;
                if (a.style != b.style)
                    return false;
                if (!IsEqual(a.thickness, b.thickness))
                    return false;
                if (a._f1213_ != b._f1213_)
                    return false;
                if (a._f1214_ != b._f1214_)
                    return false;
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compares 2 comp.gfx.prims individually
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static bool PrimitiveEqual(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p1, FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p2)
        {
            try
            {
                // A null primitive on either side throws on this first field access, and false is
                // returned.
                if (p1.shape_type != p2.shape_type)
                    return false;
                if (p1._f35f7_ != p2._f35f7_)
                    return false;
                if (p1._f35f8_ != p2._f35f8_)
                    return false;
                if (!ColorEqual(p1.color, p2.color))
                    return false;
                if (!ColorEqual(p1._f2dd5_, p2._f2dd5_))
                    return false;
                if (!ColorEqual(p1.bg_color2, p2.bg_color2))
                    return false;
                // Coordinates and the other numeric fields are matched within 0.0001 each, not
                // exactly.
                if (!IsEqual(p1.x1, p2.x1))
                    return false;
                if (!IsEqual(p1.y1, p2.y1))
                    return false;
                if (!IsEqual(p1.x2, p2.x2))
                    return false;
                if (!IsEqual(p1.y2, p2.y2))
                    return false;
                if (!IsEqual(p1.r1, p2.r1))
                    return false;
                if (!IsEqual(p1._f35f9_, p2._f35f9_))
                    return false;
                if (!IsEqual(p1._f35c9_, p2._f35c9_))
                    return false;
                if (!IsEqual(p1._f35fb_, p2._f35fb_))
                    return false;
                if (p1._f35fe_ != p2._f35fe_)
                    return false;
                // Each of the three arrays must be null on both sides or non-null on both sides.
                // Non-null arrays must have the same length and match element by element.
                if (p1._f3600_ != null && p2._f3600_ == null)
                    return false;
                if (p1._f3600_ == null && p2._f3600_ != null)
                    return false;
                if (p1._f3600_ != null && p2._f3600_ != null)
                {
                    if (p1._f3600_.Length != p2._f3600_.Length)
                        return false;
                    // _f3600_ and _f3601_ elements use the tolerance of IsEqual.
                    for (int i = 0; i < p1._f3600_.Length;i++)
                    {
                        if (!IsEqual(p1._f3600_[i], p2._f3600_[i]))
                            return false;
                    }
                }
                if (p1._f3601_ != null && p2._f3601_ == null)
                    return false;
                if (p1._f3601_ == null && p2._f3601_ != null)
                    return false;
                if (p1._f3601_ != null && p2._f3601_ != null)
                {
                    if (p1._f3601_.Length != p2._f3601_.Length)
                        return false;
                    for (int i = 0; i < p1._f3601_.Length; i++)
                    {
                        if (!IsEqual(p1._f3601_[i], p2._f3601_[i]))
                            return false;
                    }
                }
                if (p1._f2f81_ != null && p2._f2f81_ == null)
                    return false;
                if (p1._f2f81_ == null && p2._f2f81_ != null)
                    return false;
                if (p1._f2f81_ != null && p2._f2f81_ != null)
                {
                    if (p1._f2f81_.Length != p2._f2f81_.Length)
                        return false;
                    for (int i = 0; i < p1._f2f81_.Length; i++)
                    {
                        // _f2f81_ elements are compared with != and no tolerance.
                        if (p1._f2f81_[i] != p2._f2f81_[i])
                            return false;
                    }
                }
                return true;
            }
            catch { }
            return false;
        }


        /// <summary>
        /// compares 2 arrays of comp.gfx.prims
        /// </summary>
        /// <param name="p1s"></param>
        /// <param name="p2s"></param>
        /// <returns></returns>
        public static bool PrimitivesEqual(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] p1s, FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] p2s)
        {
            try
            {
                // Two null arrays are equal, and a single null array is not. Otherwise primitives
                // are matched by position through PrimitiveEqual.
                if (p1s == null && p2s == null)
                    return true;
                if (p1s == null || p2s == null)
                    return false;
                if (p1s.Length != p2s.Length)
                    return false;
                for (int i = 0;i < p1s.Length;i++)
                {
                    if (!PrimitiveEqual(p1s[i], p2s[i]))
                        return false;
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compares 2 page division data objects
        /// </summary>
        /// <param name="pd1"></param>
        /// <param name="pd2"></param>
        /// <returns></returns>
        public static bool PageDivisionEqual(PageDivisionData pd1, PageDivisionData pd2)
        {
            try
            {
                // Mode and CADLCompatibility must match exactly before the label and position
                // arrays are checked.
                if (pd1.Mode != pd2.Mode)
                    return false;
                if (pd1.CADLCompatibility != pd2.CADLCompatibility)
                    return false;
                // Each array is checked only when it is present on both sides. If either side is
                // null, that array's check is skipped, and the objects can still compare as equal.
                if (pd1.ColumnLabels != null && pd2.ColumnLabels != null)
                {
                    if (pd1.ColumnLabels.Length != pd2.ColumnLabels.Length)
                        return false;
                    for (int i = 0; i < pd1.ColumnLabels.Length;i++)
                    {
                        if (pd1.ColumnLabels[i] != pd2.ColumnLabels[i])
                            return false;
                    }
                }
                if (pd1.RowLabels != null && pd2.RowLabels != null)
                {
                    if (pd1.RowLabels.Length != pd2.RowLabels.Length)
                        return false;
                    for (int i = 0; i < pd1.RowLabels.Length; i++)
                    {
                        if (pd1.RowLabels[i] != pd2.RowLabels[i])
                            return false;
                    }
                }
                if (pd1.ColumnPositions != null && pd2.ColumnPositions != null)
                {
                    if (pd1.ColumnPositions.Length != pd2.ColumnPositions.Length)
                        return false;
                    for (int i = 0; i < pd1.ColumnPositions.Length; i++)
                    {
                        // Column and row positions use the 0.0001 tolerance, while labels are
                        // compared with string !=.
                        if (!IsEqual(pd1.ColumnPositions[i], pd2.ColumnPositions[i]))
                            return false;
                    }
                }
                if (pd1.RowPositions != null && pd2.RowPositions != null)
                {
                    if (pd1.RowPositions.Length != pd2.RowPositions.Length)
                        return false;
                    for (int i = 0; i < pd1.RowPositions.Length; i++)
                    {
                        if (!IsEqual(pd1.RowPositions[i], pd2.RowPositions[i]))
                            return false;
                    }
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Compare 2 strings for equality with optional 
        /// recognition that null strings and empty
        /// strings are equal
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="null_eq_epmpty"></param>
        /// <returns></returns>
        public static bool StringEqual(string a, string b, bool null_eq_epmpty = false)
        {
            if (a == b)
                return true;
            // Treats null and "" as the same value only when the flag is set. For example,
            // StringEqual(null, "") is false, but StringEqual(null, "", true) is true.
            if (null_eq_epmpty && string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
                return true;
            return false;
        }

        /// <summary>
        /// comare 2 arrays of strings
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool StringArrayEqual(string[] a, string[] b)
        {
            // The same array, or two nulls, is equal. Otherwise the lengths must match and the
            // elements are compared ordinally in order.
            if (a == b)
                return true;
            if (a == null || b == null)
                return false;
            if (a.Length != b.Length)
                return false;
            for (int i = 0;i < a.Length;i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// compares 2 strings containg XML data by normalizing both of them
        /// </summary>
        /// <param name="xml_str1"></param>
        /// <param name="xml_str2"></param>
        /// <returns></returns>
        public static bool XmlStringEqual(string xml_str1, string xml_str2)
        {
            try
            {
                // Equal strings, including two nulls, return at once. A single null throws at Trim
                // below, and false is returned.
                if (xml_str1 == xml_str2)
                    return true;

                // Leading and trailing whitespace is ignored. Each of the following stages removes
                // one more kind of difference and checks for equality again, so the costly XML
                // parse at the end runs only when the cheap stages did not settle the result.
                xml_str1 = xml_str1.Trim("\n\r\t ".ToCharArray());
                xml_str2 = xml_str2.Trim("\n\r\t ".ToCharArray());

                // Removes an XML declaration and any whitespace after it, wherever one occurs.
                xml_str1 = Regex.Replace(xml_str1, "<\\?xml.*?\\?>[\\s\\n\\r]*", "");
                xml_str2 = Regex.Replace(xml_str2, "<\\?xml.*?\\?>[\\s\\n\\r]*", "");

                if (xml_str1 == xml_str2)
                    return true;

                // file-id and creator-version attributes are removed with their quoted values, so
                // two files that differ only in these values still compare as equal.
                xml_str1 = Regex.Replace(xml_str1, "file-id=\".*?\"", "");
                xml_str2 = Regex.Replace(xml_str2, "file-id=\".*?\"", "");

                xml_str1 = Regex.Replace(xml_str1, "creator-version=\".*?\"", "");
                xml_str2 = Regex.Replace(xml_str2, "creator-version=\".*?\"", "");

                // The pattern matches any attribute name ending in "version", not just an
                // attribute named version. It is applied after creator-version has already been
                // removed.
                xml_str1 = Regex.Replace(xml_str1, "version=\".*?\"", "");
                xml_str2 = Regex.Replace(xml_str2, "version=\".*?\"", "");

                if (xml_str1 == xml_str2)
                    return true;

                // Drops whitespace between a closing ">" and the next "<", so indentation and line
                // breaks between tags do not count. Whitespace inside text content is left as it
                // is.
                xml_str1 = Regex.Replace(xml_str1, ">[\\s\\n\\r]*<", "><");
                xml_str2 = Regex.Replace(xml_str2, ">[\\s\\n\\r]*<", "><");

                if (xml_str1 == xml_str2)
                    return true;

                // Comments are removed non-greedily. Because "." does not match a newline by
                // default, a comment that spans lines stays in place.
                xml_str1 = Regex.Replace(xml_str1, "<!--.*?-->", "");
                xml_str2 = Regex.Replace(xml_str2, "<!--.*?-->", "");

                if (xml_str1 == xml_str2)
                    return true;

                // Parses each side, copies its first child node under a new "root" element, and
                // compares the serialized InnerXml. Both strings are then written by the same
                // XmlDocument serializer. A parse error throws, and false is returned.
                XmlDocument xml_doc1 = new XmlDocument();
                xml_doc1.LoadXml(xml_str1);
                XmlDocument new_xml_doc1 = new XmlDocument();
                XmlElement rootElement1 = new_xml_doc1.CreateElement("root");
                new_xml_doc1.AppendChild(rootElement1);
                // Only ChildNodes[0] is imported, so any later top-level nodes, such as a trailing
                // comment, are not part of the comparison.
                rootElement1.AppendChild(new_xml_doc1.ImportNode(xml_doc1.ChildNodes[0], true));
                xml_str1 = new_xml_doc1.InnerXml;

                XmlDocument xml_doc2 = new XmlDocument();
                xml_doc2.LoadXml(xml_str2);
                XmlDocument new_xml_doc2 = new XmlDocument();
                XmlElement rootElement2 = new_xml_doc2.CreateElement("root");
                new_xml_doc2.AppendChild(rootElement2);
                rootElement2.AppendChild(new_xml_doc2.ImportNode(xml_doc2.ChildNodes[0], true));
                xml_str2 = new_xml_doc2.InnerXml;

                // string.Compare without options uses a culture-sensitive comparison, not an
                // ordinal one.
                return string.Compare(xml_str1, xml_str2) == 0;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compares 2 object containing XML data by comparing their XML represenatation
        /// </summary>
        /// <param name="settings1"></param>
        /// <param name="settings2"></param>
        /// <returns></returns>
        public static bool XmlSettingsEqual(XMLInOut._c270_ settings1, XMLInOut._c270_ settings2)
        {
            try
            {
                // The same object, or two nulls, is equal. A single null throws on Settings, and
                // false is returned.
                if (settings1 == settings2)
                    return true;
                // Equal counts, together with finding each key of settings1 in settings2, mean
                // both hold the same keys. A missing key throws in the indexer, and false is
                // returned.
                if (settings1.Settings.Count != settings2.Settings.Count)
                    return false;
                foreach (XMLInOut._c270_._f483d_ field in settings1.Settings.Keys)
                {
                    XMLInOut._c270_._c271_ xinfo1 = settings1.Settings[field];
                    XMLInOut._c270_._c271_ xinfo2 = settings2.Settings[field];
                    if (xinfo1._f1e5d_ != xinfo2._f1e5d_)
                        return false;
                    if (xinfo1.save != xinfo2.save)
                        return false;
                    // The XML text of each entry goes through XmlStringEqual, so formatting,
                    // declarations and version attributes do not count as differences.
                    if (!XmlStringEqual(xinfo1._f12d0_, xinfo2._f12d0_))
                        return false;
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// more performant method of comparing 2 byte arrays
        /// </summary>
        /// <param name="buffer1"></param>
        /// <param name="buffer2"></param>
        /// <returns></returns>
        public static bool BytesEqual(byte[] buffer1, byte[] buffer2)
        {
            // Delegates to BufferEqual64.
            var ret = BufferEqual64(buffer1, buffer2);
            return ret;
        }

        /// <summary>
        /// Compares two byte arrays 8 bytes at a time, then the remaining bytes. Two null arrays
        /// are equal; one null array or different lengths are not.
        /// </summary>
        private static bool BufferEqual64(byte[] buffer1, byte[] buffer2)
        {
            if (buffer1 == buffer2)
                return true;
            if (buffer1 == null || buffer2 == null || buffer1.Length != buffer2.Length)
                return false;
            // For a 13-byte buffer, the first loop compares bytes 0–7 as one Int64, and the second
            // loop compares bytes 8–12 one by one.
            int i = 0;
            // i + 8 <= Length ensures each ToInt64 read lies fully inside the array.
            for (; i + 8 <= buffer1.Length; i += 8)
            {
                if (BitConverter.ToInt64(buffer1, i) != BitConverter.ToInt64(buffer2, i))
                    return false;
            }
            for (; i < buffer1.Length; i++)
            {
                if (buffer1[i] != buffer2[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the file date of 2 files
        /// </summary>
        /// <param name="file1"></param>
        /// <param name="file2"></param>
        /// <returns></returns>
        public static int FileDate(string file1, string file2)
        {
            // If either path is null or either file is missing, 0 is returned, the same result as
            // equal dates.
            if (file1 != null && file2 != null && File.Exists(file1) && File.Exists(file2))
            {
                // Identical path strings return 0 without touching the file system. The test is
                // ordinal, so different spellings of the same path still go on to compare dates.
                if (file1 == file2)
                {
                    return 0;
                }
                else
                {
                    FileInfo first_info = new FileInfo(file1);
                    FileInfo file_info = new FileInfo(file2);
                    // Returns a negative value when file1 was written before file2, 0 for equal
                    // timestamps, and a positive value when file1 is newer.
                    return first_info.LastWriteTime.CompareTo(file_info.LastWriteTime);
                }
            }
            return 0;
        }

        /// <summary>
        /// Compares the contents of 2 files. A simple met cannot be used
        /// by comparing just file date, since youre versioning system (like subversion)
        /// can change the file back to a previous state but with a new file date, and we
        /// still want to determine if the file is unchanged.
        /// </summary>
        /// <param name="file1"></param>
        /// <param name="file2"></param>
        /// <returns></returns>
        public static bool FileContentsEqual(string file1, string file2)
        {
            // If either path is null or either file is missing, the result is false.
            if (file1 != null && file2 != null && System.IO.File.Exists(file1) && System.IO.File.Exists(file2))
            {
                if (file1 == file2)
                {
                    return true;
                }
                else
                {
                    FileInfo first_info = new FileInfo(file1);
                    FileInfo file_info = new FileInfo(file2);
                    // Checks the sizes first, so files of different length are rejected without
                    // reading their contents.
                    if (first_info.Length != file_info.Length)
                    {
                        return false;
                    }
                    else
                    {
                        // Both files are read completely into memory before the byte comparison.
                        byte[] buffer1 = File.ReadAllBytes(file1);
                        byte[] buffer2 = File.ReadAllBytes(file2);
                        return BytesEqual(buffer1, buffer2);
                    }
                }
            }
            return false;
        }
 
        /// <summary>
        /// compares the contents of a byte array with the contents of a file
        /// </summary>
        /// <param name="b"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public static bool BytesEqualFile(byte[] b, string f)
        {
            // A null array, a null path or a missing file gives false.
            if (b != null && f != null && File.Exists(f))
            {
                FileInfo info = new FileInfo(f);
                // The length check avoids reading the file when the sizes already differ.
                if (b.Length != info.Length)
                    return false;
                byte[] buffer2 = File.ReadAllBytes(f);
                return BytesEqual(b, buffer2);
            }
            return false;
        }

        /// <summary>
        /// compares 2 export configurations
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static bool ExportConfigurationEqual(ExportConfiguration c1, ExportConfiguration c2)
        {
            // The == test catches the same object or two nulls. If only c1 is null, Equals is
            // called on null and throws, since no try block guards this method. Otherwise equality
            // is whatever ExportConfiguration.Equals decides.
            var ret = c1 == c2 || c1.Equals(c2);
            return ret;
        }

        /// <summary>
        /// Compares 2 doubles wiht a high preision 4 decimals
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool AbsEqual(double x, double y)
        {
            // Compares magnitudes only, so the sign is ignored: AbsEqual(2.5, -2.5) is true, and
            // AbsEqual(1.0, 1.00005) is also true.
            return Math.Abs(Math.Abs(x) - Math.Abs(y)) < 0.0001;
        }

        /// <summary>
        /// All IsEqual numeric overloads use a strict absolute tolerance of 0.0001 with no scaling
        /// for large values. For example, 1.00005 equals 1.0, but 1.0001 does not, since the
        /// difference is not below 0.0001.
        /// </summary>
        public static bool IsEqual(float x, float y)
        {
            return Math.Abs(x - y) < 0.0001; 
        }

        public static bool IsEqual(double x, double y)
        {
            return Math.Abs(x - y) < 0.0001;
        }

        /// <summary>
        /// The float is widened to double before subtracting, so 0.1f against 0.1, which differ by
        /// about 1.5e-9, count as equal.
        /// </summary>
        public static bool IsEqual(float x, double y)
        {
            return Math.Abs(x - y) < 0.0001;
        }

        public static bool IsEqual(double x, float y)
        {
            return Math.Abs(x - y) < 0.0001;
        }

        /// <summary>
        /// Compares two strings without regard to case; XMLInOut.CircuitWriter uses it for image file names
        /// that differ only in upper and lower case.
        /// </summary>
        public static bool IsEqual(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each coordinate must be within 0.0001 on its own, which forms a small square window
        /// rather than a circle.
        /// </summary>
        public static bool IsEqual(PointD a, PointD b)
        {
            return Math.Abs(a.X - b.X) < 0.0001 && Math.Abs(a.Y - b.Y) < 0.0001;
        }

        /// <summary>
        /// Width and height are each compared within 0.0001.
        /// </summary>
        public static bool IsEqual(SizeD a, SizeD b)
        {
            return Math.Abs(a.Width - b.Width) < 0.0001 && Math.Abs(a.Height - b.Height) < 0.0001;
        }

        /// <summary>
        /// Determines if a double is equals to zeor with 6 decimals precision
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static bool IsZero(double x)
        {
            // The zero test uses a tighter 0.000001 threshold than the 0.0001 used by IsEqual.
            return Math.Abs(x) < 0.000001;
        }

        /// <summary>
        /// Determines if a float is equals to zeor with 6 decimals precision
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static bool IsZero(float x)
        {
            return Math.Abs(x) < 0.000001;
        }

        /// <summary>
        /// Determines if a size is empty with 6 decimals precision
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsZero(SizeD s)
        {
            // A size counts as zero only when both width and height are below 0.000001 in
            // magnitude.
            return Math.Abs(s.Width) < 0.000001 && Math.Abs(s.Height) < 0.000001;
        }

        /// <summary>
        /// Determines if a point is empty with 6 decimals precision
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static bool IsZero(PointD p)
        {
            return Math.Abs(p.X) < 0.000001 && Math.Abs(p.Y) < 0.000001;
        }

        /// <summary>
        /// compares 2 double within a give n precision
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static bool NearlyEqual(double x, double y, double precision)
        {
            // Unlike IsEqual, this uses an inclusive bound: NearlyEqual(1.0, 1.5, 0.5) is true.
            return Math.Abs(x - y) <= precision;
        }

        /// <summary>
        /// compares 2 points wiht from given precision
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static bool NearlyEqual(PointD a, PointD b, double precision)
        {
            // Measures straight-line distance, so (0,0) and (0.6,0.8) are within a precision of 1,
            // even though they lie outside a 0.7 square window on each axis.
            return Distance(a, b) <= precision;
        }

        public static bool NearlyEqual(SizeD a, SizeD b, double precision)
        {
            // Uses a strict per-axis bound, unlike the inclusive bound of the double and point
            // overloads.
            return Math.Abs(a.Width - b.Width) < precision && Math.Abs(a.Height - b.Height) < precision;
        }

        /// <summary>
        /// compare colors
        /// </summary>
        /// <param name="col1"></param>
        /// <param name="col2"></param>
        /// <returns></returns>
        public static bool ColorEqual(System.Drawing.Color col1, System.Drawing.Color col2)
        {
            // Color == also compares names and known-color state, so Color.Red and
            // Color.FromArgb(255, 255, 0, 0) are unequal under ==. The ToArgb fallback makes them
            // equal here.
            return col1 == col2 || col1.ToArgb() == col2.ToArgb();
        }

        /// <summary>
        /// returns true if a color is equlas to Color.Tansparent
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public static bool IsTransparent(System.Drawing.Color col)
        {
            // Matches Color.Transparent's ARGB value, which has a white color part. Another fully
            // transparent color, such as FromArgb(0, 0, 0, 0), is therefore not reported as
            // transparent.
            return col == System.Drawing.Color.Transparent || col.ToArgb() == System.Drawing.Color.Transparent.ToArgb();
        }

        /// <summary>
        /// returns trie if a color is equal to Color.Black
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public static bool IsBlack(System.Drawing.Color col)
        {
            // Compares by ARGB, so a constructed opaque black matches Color.Black even though ==
            // between the two gives false.
            return col == System.Drawing.Color.Black || col.ToArgb() == System.Drawing.Color.Black.ToArgb();
        }

        /// <summary>
        /// Compares two angles (floats values) as being equals by 
        /// normalizing them to 0 - 360
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool AngleEqual(double x, double y)
        {
            // The remainder keeps the sign of the input, so -10 % 360 is -10, and the while loops
            // lift it to 350. 370 reduces to 10, so AngleEqual(370, 10) is true.
            x %= 360;
            y %= 360;
            while (x < 0) x += 360;
            while (x > 360) x -= 360;
            while (y < 0) y += 360;
            while (y > 360) y -= 360;
            // Angles are compared around the circle, so 0 and 360 count as equal. A NaN or
            // infinite angle is never equal to anything.
            double diff = Math.Abs(x - y);
            return diff < 0.0001 || 360 - diff < 0.0001;
        }

        /// <summary>
        /// compare 2 title blocks
        /// </summary>
        /// <param name="tb1"></param>
        /// <param name="tb2"></param>
        /// <returns></returns>
        public static bool TitleBlockEqual(FTCircuit.SelectedAttribsList tb1, FTCircuit.SelectedAttribsList tb2)
        {
            // Compares every title-block setting exactly, with colors compared by ARGB. No try
            // block guards this method, so a null argument throws to the caller. Fields compared
            // with != use whatever equality their own types define.
            if (!ColorEqual(tb1.frame_color, tb2.frame_color))
                return false;
            if (!ColorEqual(tb1.header_bg_color, tb2.header_bg_color))
                return false;
            if (!ColorEqual(tb1.fore_color, tb2.fore_color))
                return false;
            if (tb1.show_first_column != tb2.show_first_column)
                return false;
            if (tb1.leading_below != tb2.leading_below)
                return false;
            if (tb1.leading_above != tb2.leading_above)
                return false;
            if (tb1.list_mode != tb2.list_mode)
                return false;
            if (tb1.selection != tb2.selection)
                return false;
            if (tb1.font_name != tb2.font_name)
                return false;
            if (tb1.font_size != tb2.font_size)
                return false;
            if (tb1.font_style != tb2.font_style)
                return false;
            if (tb1.selected_attribs != tb2.selected_attribs)
                return false;
            if (tb1.circuit_ids != tb2.circuit_ids)
                return false;
            if (tb1.header_texts != tb2.header_texts)
                return false;
            if (tb1.parts_list_column_width != tb2.parts_list_column_width)
                return false;
            if (tb1.header_on != tb2.header_on)
                return false;
            if (tb1.wrap_text != tb2.wrap_text)
                return false;
            if (tb1.group_rows != tb2.group_rows)
                return false;
            if (tb1.sort_column != tb2.sort_column)
                return false;
            if (tb1.sort_descending != tb2.sort_descending)
                return false;
            if (tb1.show_in_cc_fg != tb2.show_in_cc_fg)
                return false;
            if (tb1.header_visible != tb2.header_visible)
                return false;
            if (tb1.rows_per_page != tb2.rows_per_page)
                return false;
            if (tb1.user_attribs_override_catalog_data != tb2.user_attribs_override_catalog_data)
                return false;
            return true;
        }

        /// <summary>
        /// compare 2 catalog column objects
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static bool CatalogColumnEqual(RepairLists.RepairListSet.RepairList.RepairItem c1, RepairLists.RepairListSet.RepairList.RepairItem c2)
        {
            try
            {
                // Two nulls are equal, and exactly one null is not.
                if (c1 == null && c2 == null)
                    return true;
                if (c1 == null)
                    return false;
                if (c2 == null)
                    return false;
                // ID, Type, Designation, Description and Reference are compared as exact values.
                if (c1.ID != c2.ID)
                    return false;
                if (c1.Type != c2.Type)
                    return false;
                if (c1.Designation != c2.Designation)
                    return false;
                if (c1.Description != c2.Description)
                    return false;
                if (c1.Reference != c2.Reference)
                    return false;
                if (c1.Attributes != null && c2.Attributes == null)
                    return false;
                if (c1.Attributes == null && c2.Attributes != null)
                    return false;
                if (c1.Attributes != null && c2.Attributes != null)
                {
                    if (c1.Attributes.Count != c2.Attributes.Count)
                        return false;

                    // With equal counts, finding every name of c1 in c2 means both hold the same
                    // attribute names. Values are then compared by their string form.
                    foreach (FTKB.FTClass.FTParameter prop1 in c1.Attributes.Values)
                    {
                        if (!c2.Attributes.ContainsKey(prop1.name))
                            return false;
                        FTKB.FTClass.FTParameter prop2 = c2.Attributes[prop1.name];
                        // Parameters are equal when GetValueString returns the same text, whatever
                        // their internal representation.
                        if (prop1.GetValueString() != prop2.GetValueString())
                            return false;
                    }
                }
                return true;
            }
            catch 
            { 
            }
            return false;
        }

        public static bool CatalogSectionEqual(RepairLists.RepairListSet.RepairList c1, RepairLists.RepairListSet.RepairList c2)
        {
            try
            {
                if (c1 == null && c2 == null)
                    return true;
                if (c1 == null)
                    return false;
                if (c2 == null)
                    return false;
                // The list header fields must match exactly, with colors compared by ARGB.
                if (c1.Title != c2.Title)
                    return false;
                if (c1.Subtitle != c2.Subtitle)
                    return false;
                if (c1.Mode != c2.Mode)
                    return false;
                if (c1.Comment != c2.Comment)
                    return false;
                if (c1.Visible != c2.Visible)
                    return false;
                if (c1.Enabled != c2.Enabled)
                    return false;
                if (c1.ExpirySeconds != c2.ExpirySeconds)
                    return false;
                if (c1.HighlightSeconds != c2.HighlightSeconds)
                    return false;
                if (!ColorEqual(c1.HighlightColor, c2.HighlightColor))
                    return false;
                if (!ColorEqual(c1.RepairedColor, c2.RepairedColor))
                    return false;
                // Items are matched by position through CatalogColumnEqual. A null Items
                // collection throws, and false is returned.
                if (c1.Items.Count != c2.Items.Count)
                    return false;
                for (int i = 0; i < c1.Items.Count; i++)
                {
                    if (!CatalogColumnEqual(c1.Items[i], c2.Items[i]))
                        return false;
                }
                return true;
            }
            catch { }
            return false;
        }

        public static bool CatalogEqual(RepairLists.RepairListSet c1, RepairLists.RepairListSet c2)
        {
            try
            {
                if (c1 == null && c2 == null)
                    return true;
                if (c1 == null)
                    return false;
                if (c2 == null)
                    return false;
                // The set-level flags, password and name are compared before walking the lists.
                // Each list is then compared in order through CatalogSectionEqual.
                if (c1.ReadOnly != c2.ReadOnly)
                    return false;
                if (c1.Password != c2.Password)
                    return false;
                if (c1.Enabled != c2.Enabled)
                    return false;
                if (c1.Name != c2.Name)
                    return false;
                if (c1.Lists.Count != c2.Lists.Count)
                    return false;
                for (int i = 0; i < c1.Lists.Count; i++)
                {
                    if (!CatalogSectionEqual(c1.Lists[i], c2.Lists[i]))
                        return false;
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Compares 2 connectors
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static bool ConnectorEqual(FTConnector c1, FTConnector c2)
        {
            try
            {
                // Only the _f39a5_ data block takes part in the comparison. Two connectors that
                // both have null data are equal, and a null connector throws, which gives false.
                if (c1._f39a5_ == null && c2._f39a5_ != null)
                    return false;
                if (c1._f39a5_ != null && c2._f39a5_ == null)
                    return false;
                if (c1._f39a5_ != null && c2._f39a5_ != null)
                {
                    FTConnector.ConnectorData cdata1 = c1._f39a5_;
                    FTConnector.ConnectorData cdata2 = c2._f39a5_;
                    Type t = typeof(FTConnector.ConnectorData);
                    // Reflection reads every public field of ConnectorData, so a field added to
                    // that type joins the comparison without changes here. Non-public fields are
                    // skipped.
                    foreach (System.Reflection.FieldInfo fi in t.GetFields())
                    {
                        object v1 = fi.GetValue(cdata1);
                        object v2 = fi.GetValue(cdata2);
                        if (v1 != null && v2 == null || v1 == null && v2 != null)
                            return false;
                        // Uses object.Equals on the boxed values. Value-type fields compare by
                        // value, while fields of reference types without their own Equals, such as
                        // arrays, compare by reference.
                        if (v1 != null && v2 != null && !v1.Equals(v2))
                            return false;
                    }
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compares the component.DKI.attibutes data
        /// </summary>
        /// <param name="dki1"></param>
        /// <param name="dki2"></param>
        /// <returns></returns>
        public static bool DkiAttributesEqual(FTComponent.DkiAttributes dki1, FTComponent.DkiAttributes dki2)
        {
            try
            {
                // A null _f3914_ on either side throws on Count, and false is returned.
                if (dki1._f3914_.Count != dki2._f3914_.Count)
                    return false;
                bool same_attrs = true;
                // The fast path compares values by position. Equal lists in the same order finish
                // here without any lookups by id.
                for (int i = 0; i < dki1._f3914_.Count; i++)
                {
                    // user attributes may have extra properties assiciated with
                    // them. if some of them are not equal let's consider
                    // the attributes not equal. later we can discriminate
                    // if we need to go as far as comparing the full XML
                    if (dki1._f3914_[i].value != dki2._f3914_[i].value)
                    {
                        same_attrs = false;
                        break;
                    }
                }
                // After a positional mismatch, each attribute of dki1 is looked up by id in dki2.
                // The same attributes in a different order therefore still count as equal.
                if (!same_attrs)
                {
                    if (dki1._f3914_ != null)
                    {
                        foreach (FTComponent.ComponentAttribute attr1 in dki1._f3914_)
                        {
                            if (dki2.GetAttributeValue(attr1.id) != attr1.value)
                                return false;
                        }
                    }
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compare all of the user-attributes from the associated DKI like
        /// REF, XLOC, YLOCT and also the DKI.attributes
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static bool ComponentAttributesEqual(FTComponent c1, FTComponent c2, string exclude_attrib = null)
        {
            try
            {
                // _f3957_ and DKI._f3913_ must match exactly before any attribute is examined. A
                // null DKI throws, and false is returned.
                if (c1._f3957_ != c2._f3957_ || c1.DKI._f3913_ != c2.DKI._f3913_)
                    return false;
                if (c1.UserAttributes != null)
                {
                    bool same_attrs = true;
                    // The user-attribute check, like the DKI check below, first compares by
                    // position and falls back to lookups by name only when a value differs. A c2
                    // list shorter than c1's throws in the positional loop, and false is returned.
                    for (int i = 0; i < c1.UserAttributes.Count; i++)
                    {
                        // we skip attributed exlcuced
                        if (exclude_attrib != null && exclude_attrib == c1.UserAttributes[i].name)
                            continue;
                        // user attributes may have extra properties assiciated with
                        // them. if some of them are not equal let's consider
                        // the attributes not equal. later we can discriminate
                        // if we need to go as far as comparing the full XML
                        if (c1.UserAttributes[i].value != c2.UserAttributes[i].value)
                        {
                            same_attrs = false;
                            break;
                        }
                    }
                    if (!same_attrs)
                    {
                        // The fallback walks c1's attributes and looks each one up by name on c2,
                        // so it examines only names that c1 carries. The excluded name is skipped
                        // in both passes.
                        foreach (FTComponent.ComponentAttribute attr1 in c1.UserAttributes)
                        {
                            // attribute excluded
                            if (exclude_attrib != null && exclude_attrib == attr1.name)
                                continue;
                            if (c2.GetAttributeValue(attr1.name) != attr1.value)
                                return false;
                        }
                    }
                }
                {
                    // user attributes may have extra properties assiciated with
                    // them. if some of them are not equal let's consider
                    // the attributes not equal. later we can discriminate
                    // if we need to go as far as comparing the full XML
                    if (c1.DKI._f3914_ != null)
                    {
                        bool same_attrs = true;
                        for (int i = 0; i < c1.DKI._f3914_.Count; i++)
                        {
                            // For DKI attributes, exclude_attrib matches either the name or the id
                            // of an attribute.
                            if (exclude_attrib != null && (exclude_attrib == c1.DKI._f3914_[i].name || exclude_attrib == c1.DKI._f3914_[i].id))
                                continue;
                            if (c1.DKI._f3914_[i].value != c2.DKI._f3914_[i].value)
                            {
                                same_attrs = false;
                                break;
                            }
                        }
                        if (!same_attrs)
                        {
                            if (c1.DKI._f3914_ != null)
                            {
                                foreach (FTComponent.ComponentAttribute attr1 in c1.DKI._f3914_)
                                {
                                    if (exclude_attrib != null && (exclude_attrib == attr1.name || exclude_attrib == attr1.id))
                                        continue;
                                    // DKI attributes are looked up by id, whereas user attributes
                                    // above are looked up by name.
                                    if (c2.DKI.GetAttributeValue(attr1.id) != attr1.value)
                                        return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// compares the componets by comparing the gfx representaiton of them
        /// also accounting for thin schemes
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static bool ComponentGraphicsEqual(FTComponent t1, FTComponent t2)
        {
            try
            {
                // Two nulls are equal, and exactly one null is not.
                if (t1 == null && t2 == null)
                    return true;
                if (t1 == null)
                    return false;
                if (t2 == null)
                    return false;

                // When both components name the same non-empty symbol, the drawings are not
                // compared. The result is true if t2 is the shared Fitting instance, or if the two
                // extent widths differ by less than 4 units. If neither holds, the full graphics
                // comparison below still runs.
                if (t1.DKI != null && t2.DKI != null && !string.IsNullOrEmpty(t1.DKI.sym_name) && !string.IsNullOrEmpty(t2.DKI.sym_name) && t1.DKI.sym_name == t2.DKI.sym_name)
                {
                    //account for thin and non thin schemes
                    if ((object)t2 == (object)SharedResources.Fitting)
                        return true;
                    if (Math.Abs(t1.GraphProps.extent.Width - t2.GraphProps.extent.Width) < 4)
                        return true;
                }

                // Layers are matched by position. The primitive counts must agree before the
                // primitive arrays are compared one by one.
                if (t1.GraphProps.Layers.Length != t2.GraphProps.Layers.Length)
                    return false;
                for (int i = 0; i < t1.GraphProps.Layers.Length; i++)
                {
                    if (t1.GraphProps.Layers[i].get_prim_count != t2.GraphProps.Layers[i].get_prim_count)
                        return false;
                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] p1s = t1.GraphProps.Layers[i].Primitives;
                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] p2s = t2.GraphProps.Layers[i].Primitives;
                    if (!PrimitivesEqual(p1s, p2s))
                        return false;
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// distance between 2 points
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static double Distance(PointD p1, PointD p2)
        {
            // Euclidean distance. For example, (0,0) to (3,4) gives 5.
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }
        /// <summary>
        /// distance between 2 points squared
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static double DistanceSquared(PointD p1, PointD p2)
        {
            // Skips the square root, which makes it cheaper for comparing distances against each
            // other or against a squared limit.
            return (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
        }

        public static double Distance(System.Drawing.Point p1, System.Drawing.Point p2)
        {
            // The differences and squares are computed in int arithmetic before the result is
            // converted for Math.Sqrt.
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }

        public static double Distance(System.Drawing.PointF p1, System.Drawing.PointF p2)
        {
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }
 
        /// <summary>
        /// distance from point to line
        /// </summary>
        /// <param name="p"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public static double Distance(PointD p, LineSegmentD l)
        {
            // Returns the perpendicular distance to the infinite line through the two endpoints,
            // not to the segment itself.
            double x1 = l.p1.X; double y1 = l.p1.Y;
            double x2 = l.p2.X; double y2 = l.p2.Y;
            double x0 = p.X; double y0 = p.Y;
            double A = x2 - x1;
            double B = y2 - y1;
            // Uses |B·x0 − A·y0 − x1·B + y1·A| / √(A² + B²). For the line (0,0)–(4,0) and the
            // point (2,3): A = 4, B = 0, giving |−12| / 4 = 3. A zero-length segment gives 0/0,
            // which is NaN.
            double d = Math.Abs(B * x0 - A * y0 - x1 * B + y1 * A) / Math.Sqrt(B * B + A * A);
            return d;
        }

        /// <summary>
        /// width of segment from point to lin, between P1 and Line
        /// </summary>
        /// <param name="p"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public static double SegmentDistance(PointD p, LineSegmentD l)
        {
            // After the swap, d1 is the distance to the farther endpoint and d2 the distance to
            // the nearer one.
            double d1 = Distance(p, l.p1);
            double d2 = Distance(p, l.p2);
            if (d1 < d2)
            {
                double d = d1;
                d1 = d2;
                d2 = d;
            }
            double d3 = Distance(l.p1, l.p2);
            // If d1² > d3² + d2², the angle at the nearer endpoint is obtuse, the foot of the
            // perpendicular falls outside the segment, and the nearer endpoint distance is the
            // answer. For the segment (0,0)–(4,0) and the point (6,0): 36 > 16 + 4, so 2 is
            // returned.
            if (d1 * d1 > d3 * d3 + d2 * d2)
                return Math.Min(d1, d2);

            // The foot lies on the segment, so the perpendicular distance to the line applies. For
            // the point (2,3), 13 > 16 + 13 is false, and the result is 3.
            double x1 = l.p1.X; double y1 = l.p1.Y;
            double x2 = l.p2.X; double y2 = l.p2.Y;
            double x0 = p.X; double y0 = p.Y;
            double A = x2 - x1;
            double B = y2 - y1;
            double d0 = Math.Abs(B * x0 - A * y0 - x1 * B + y1 * A) / Math.Sqrt(B * B + A * A);
            return d0;
        }

        /// <summary>
        /// Determines if 2 segments are intersecting
        /// </summary>
        /// <param name="p1a"></param>
        /// <param name="p1b"></param>
        /// <param name="p2a"></param>
        /// <param name="p2b"></param>
        /// <returns></returns>
        public static bool SegmentsIntersect(PointD p1a, PointD p1b, PointD p2a, PointD p2b)
        {
            //A1X + B1Y = C1
            //A2X + B2Y = C2

            double m1 = (p1a.Y - p1b.Y) / (p1a.X - p1b.X);
            // Describes the first segment as y = m1·x + b1. For a vertical first segment, m1 is
            // infinite or NaN, and only the second branch below avoids using it.
            double b1 = p1a.Y - m1 * p1a.X;

            // A vertical second segment is tested by evaluating the first line at its x and
            // checking that point against both segments' ranges.
            if (IsEqual(p2a.X, p2b.X))
            {
                double y = p2a.X * m1 + b1;
                return
                    Math.Min(p1a.X, p1b.X) <= p2a.X && Math.Max(p1a.X, p1b.X) >= p2a.X &&
                    y >= Math.Min(p2a.Y, p2b.Y) && y <= Math.Max(p2a.Y, p2b.Y);
            }

            double m2 = (p2a.Y - p2b.Y) / (p2a.X - p2b.X);
            double b2 = p2a.Y - m2 * p2a.X;

            // A vertical first segment is handled the same way, using the second line's
            // coefficients.
            if (IsEqual(p1a.X, p1b.X))
            {
                double y = p1a.X * m2 + b2;
                return
                    Math.Min(p2a.X, p2b.X) <= p1a.X && Math.Max(p2a.X, p2b.X) >= p1a.X &&
                    y >= Math.Min(p1a.Y, p1b.Y) && y <= Math.Max(p1a.Y, p1b.Y);
            }

            // Parallel lines intersect only when they coincide and an endpoint of the first
            // segment falls within the second segment's x range.
            if (IsEqual(m1, m2))
                return
                    IsEqual(b1, b2) &&
                    (p1a.X >= Math.Min(p2a.X, p2b.X) && p1a.X <= Math.Max(p2a.X, p2b.X) ||
                     p1b.X >= Math.Min(p2a.X, p2b.X) && p1b.X <= Math.Max(p2a.X, p2b.X));

            // Solves m1·x + b1 = m2·x + b2 for x and checks that x lies in both x ranges. For
            // example, (0,0)–(2,2) against (0,2)–(2,0) gives m1 = 1, b1 = 0, m2 = −1, b2 = 2, x =
            // 1, and the result is true.
            double x = (b2 - b1) / (m1 - m2);
            return
                x >= Math.Min(p1a.X, p1b.X) && x <= Math.Max(p1a.X, p1b.X) &&
                x >= Math.Min(p2a.X, p2b.X) && x <= Math.Max(p2a.X, p2b.X);
        }

        /// <summary>
        /// The same as SegmentsIntersect but wiht more precalc values
        /// </summary>
        /// <param name="p1a"></param>
        /// <param name="p1b"></param>
        /// <param name="m1"></param>
        /// <param name="b1"></param>
        /// <param name="p2a"></param>
        /// <param name="p2b"></param>
        /// <param name="m2"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        public static bool SegmentsIntersect(
            PointD p1a,
            PointD p1b, 
            double m1, double b1, 
            PointD p2a, 
            PointD p2b, double m2, double b2)
        {
            // Same test as the four-point overload, with the slopes and intercepts supplied by the
            // caller, as from LineCoefficients. This lets QuadsIntersect compute each side once
            // and reuse it across its sixteen side pairs.
            if (IsEqual(p2a.X, p2b.X))
            {
                double y = p2a.X * m1 + b1;
                return
                    Math.Min(p1a.X, p1b.X) <= p2a.X && Math.Max(p1a.X, p1b.X) >= p2a.X &&
                    y >= Math.Min(p2a.Y, p2b.Y) && y <= Math.Max(p2a.Y, p2b.Y);
            }

            if (IsEqual(p1a.X, p1b.X))
            {
                double y = p1a.X * m2 + b2;
                return
                    Math.Min(p2a.X, p2b.X) <= p1a.X && Math.Max(p2a.X, p2b.X) >= p1a.X &&
                    y >= Math.Min(p1a.Y, p1b.Y) && y <= Math.Max(p1a.Y, p1b.Y);
            }

            if (IsEqual(m1, m2))
                return
                    IsEqual(b1, b2) &&
                    (p1a.X >= Math.Min(p2a.X, p2b.X) && p1a.X <= Math.Max(p2a.X, p2b.X) ||
                    p1b.X >= Math.Min(p2a.X, p2b.X) && p1b.X <= Math.Max(p2a.X, p2b.X));

            double x = (b2 - b1) / (m1 - m2);
            return
                x >= Math.Min(p1a.X, p1b.X) && 
                x <= Math.Max(p1a.X, p1b.X) &&
                x >= Math.Min(p2a.X, p2b.X) && 
                x <= Math.Max(p2a.X, p2b.X); 
        }

        /// <summary>
        /// The same as SegmentsIntersect but wiht more precalc values
        /// </summary>
        /// <param name="p1a"></param>
        /// <param name="p1b"></param>
        /// <param name="m1"></param>
        /// <param name="b1"></param>
        /// <param name="p2a"></param>
        /// <param name="p2b"></param>
        /// <returns></returns>
        public static bool SegmentsIntersect(
            PointD p1a, 
            PointD p1b, 
            double m1, double b1,
            PointD p2a,
            PointD p2b)
        {
            // This overload treats the second segment as axis-aligned. A vertical one is handled
            // here, and any other is taken as horizontal at p2a.Y, so p2b.Y is never read.
            // QuadIntersectsRect passes rectangle sides, which fit this.
            if (IsEqual(p2a.X, p2b.X))
            {
                double y = p2a.X * m1 + b1;
                return
                    Math.Min(p1a.X, p1b.X) <= p2a.X && Math.Max(p1a.X, p1b.X) >= p2a.X &&
                    y >= Math.Min(p2a.Y, p2b.Y) && y <= Math.Max(p2a.Y, p2b.Y);
            }

            // First segment vertical: the horizontal second segment crosses it when its x range
            // covers p1a.X and its y, p2a.Y, lies within the first segment's y range.
            if (IsEqual(p1a.X, p1b.X))
                return
                    Math.Min(p2a.X, p2b.X) <= p1a.X && Math.Max(p2a.X, p2b.X) >= p1a.X &&
                    p2a.Y >= Math.Min(p1a.Y, p1b.Y) && p2a.Y <= Math.Max(p1a.Y, p1b.Y);

            // A horizontal first segment overlaps only when it is on the same y and one of its
            // endpoints falls within the second segment's x range.
            if (IsEqual(m1, 0f))
                    return
                    IsEqual(b1, p2a.Y) &&
                    (p1a.X >= Math.Min(p2a.X, p2b.X) && p1a.X <= Math.Max(p2a.X, p2b.X) ||
                    p1b.X >= Math.Min(p2a.X, p2b.X) && p1b.X <= Math.Max(p2a.X, p2b.X));

            // Finds where the first line reaches y = p2a.Y. For example, p1 (0,0)–(4,4) with m1 =
            // 1, b1 = 0 against p2 (1,2)–(5,2) gives x = 2, which lies in both ranges, so the
            // result is true.
            double x = (p2a.Y - b1) / m1;
            return
                x >= Math.Min(p1a.X, p1b.X) && 
                x <= Math.Max(p1a.X, p1b.X) && 
                x >= Math.Min(p2a.X, p2b.X) && 
                x <= Math.Max(p2a.X, p2b.X);
        }

        private static void LineCoefficients(PointD point1, PointD point2, out double m, out double b)
        {
            // Within the 0.0001 tolerance, a vertical pair gets m = b = 0. Callers tell vertical
            // segments apart by their x coordinates, not by these values. For (0,1)–(2,5): m = 2,
            // b = 1.
            if (!IsEqual(point1.X, point2.X))
            {
                m = (point1.Y - point2.Y) / (point1.X - point2.X);
                b = point1.Y - m * point1.X;
            }
            else
                m = b = 0;
        }

        /// <summary>
        /// returns true if 2 quadrilateras intersect
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static bool QuadsIntersect(PointD[] p1, PointD[] p2)
        {
            // Both arrays are read as four vertices in order, with sides 0–1, 1–2, 2–3 and 3–0.
            // Fewer than four points throws, since no try block guards this method. Each side's
            // coefficients are computed once here.
            double m1a, b1a; LineCoefficients(p1[0], p1[1], out m1a, out b1a);
            double m3a, b3a; LineCoefficients(p1[1], p1[2], out m3a, out b3a);
            double m4a, b4a; LineCoefficients(p1[2], p1[3], out m4a, out b4a);
            double m5a, b5a; LineCoefficients(p1[3], p1[0], out m5a, out b5a);

            // Coefficients for the sides of p2, reused across all the side-pair tests below.
            double m1b, b1b; LineCoefficients(p2[0], p2[1], out m1b, out b1b);
            double m2b, b2b; LineCoefficients(p2[1], p2[2], out m2b, out b2b);
            double m3b, b3b; LineCoefficients(p2[2], p2[3], out m3b, out b3b);
            double m4b, b4b; LineCoefficients(p2[3], p2[0], out m4b, out b4b);

            //check all side pairs for intesection
            if (
                SegmentsIntersect(p1[0], p1[1], m1a, b1a, p2[0], p2[1], m1b, b1b) ||
                SegmentsIntersect(p1[0], p1[1], m1a, b1a, p2[1], p2[2], m2b, b2b) ||
                SegmentsIntersect(p1[0], p1[1], m1a, b1a, p2[2], p2[3], m3b, b3b) ||
                SegmentsIntersect(p1[0], p1[1], m1a, b1a, p2[3], p2[0], m4b, b4b) ||

                SegmentsIntersect(p1[1], p1[2], m3a, b3a, p2[0], p2[1], m1b, b1b) ||
                SegmentsIntersect(p1[1], p1[2], m3a, b3a, p2[1], p2[2], m2b, b2b) ||
                SegmentsIntersect(p1[1], p1[2], m3a, b3a, p2[2], p2[3], m3b, b3b) ||
                SegmentsIntersect(p1[1], p1[2], m3a, b3a, p2[3], p2[0], m4b, b4b) ||

                SegmentsIntersect(p1[2], p1[3], m4a, b4a, p2[0], p2[1], m1b, b1b) ||
                SegmentsIntersect(p1[2], p1[3], m4a, b4a, p2[1], p2[2], m2b, b2b) ||
                SegmentsIntersect(p1[2], p1[3], m4a, b4a, p2[2], p2[3], m3b, b3b) ||
                SegmentsIntersect(p1[2], p1[3], m4a, b4a, p2[3], p2[0], m4b, b4b) ||

                SegmentsIntersect(p1[3], p1[0], m5a, b5a, p2[0], p2[1], m1b, b1b) ||
                SegmentsIntersect(p1[3], p1[0], m5a, b5a, p2[1], p2[2], m2b, b2b) ||
                SegmentsIntersect(p1[3], p1[0], m5a, b5a, p2[2], p2[3], m3b, b3b) ||
                SegmentsIntersect(p1[3], p1[0], m5a, b5a, p2[3], p2[0], m4b, b4b))
                return true;

            //if no collsion check containment - p2 coount be in p1 or p1 in p2 we should check that too 

            bool all = false;
            // The flags record whether a test segment from one quad's first vertex to a corner of
            // the other crossed a side of the other not touching that corner. For a convex quad, a
            // segment from an inside point to a corner crosses no other side, so the flag stays
            // false when the point lies inside.
            bool anyp = false;

            double new_m, new_b;
            // Tests p2[0] against p1, one corner at a time. Each segment is checked only against
            // the two sides of p1 that do not meet that corner, and the first crossing found ends
            // the search.
            LineCoefficients(p2[0], p1[0], out new_m, out new_b);
            if (SegmentsIntersect(p2[0], p1[0], new_m, new_b, p1[1], p1[2], m3a, b3a) ||
                SegmentsIntersect(p2[0], p1[0], new_m, new_b, p1[2], p1[3], m4a, b4a))
                all = true;

            if (!all)
            {
                LineCoefficients(p2[0], p1[1], out new_m, out new_b);
                if (SegmentsIntersect(p2[0], p1[1], new_m, new_b, p1[2], p1[3], m4a, b4a) ||
                    SegmentsIntersect(p2[0], p1[1], new_m, new_b, p1[3], p1[0], m5a, b5a))
                    all = true;
            }
            if (!all)
            {
                LineCoefficients(p2[0], p1[2], out new_m, out new_b);
                if (SegmentsIntersect(p2[0], p1[2], new_m, new_b, p1[0], p1[1], m1a, b1a) ||
                    SegmentsIntersect(p2[0], p1[2], new_m, new_b, p1[3], p1[0], m5a, b5a))
                    all = true;
            }
            if (!all)
            {
                LineCoefficients(p2[0], p1[3], out new_m, out new_b);
                if (SegmentsIntersect(p2[0], p1[3], new_m, new_b, p1[0], p1[1], m1a, b1a) ||
                    SegmentsIntersect(p2[0], p1[3], new_m, new_b, p1[1], p1[2], m3a, b3a))
                    all = true;
            }

            // Repeats the same test with p1[0] against the sides of p2.
            LineCoefficients(p1[0], p2[0], out new_m, out new_b);
            if (SegmentsIntersect(p1[0], p2[0], new_m, new_b, p2[1], p2[2], m2b, b2b) ||
                SegmentsIntersect(p1[0], p2[0], new_m, new_b, p2[2], p2[3], m3b, b3b))
                anyp = true;

            if (!anyp)
            {
                LineCoefficients(p1[0], p2[1], out new_m, out new_b);
                if (SegmentsIntersect(p1[0], p2[1], new_m, new_b, p2[2], p2[3], m3b, b3b) ||
                    SegmentsIntersect(p1[0], p2[1], new_m, new_b, p2[3], p2[0], m4b, b4b))
                    anyp = true;
            }
            if (!anyp)
            {
                LineCoefficients(p1[0], p2[2], out new_m, out new_b);
                if (SegmentsIntersect(p1[0], p2[2], new_m, new_b, p2[0], p2[1], m1b, b1b) ||
                    SegmentsIntersect(p1[0], p2[2], new_m, new_b, p2[3], p2[0], m4b, b4b))
                    anyp = true;
            }
            if (!anyp)
            {
                LineCoefficients(p1[0], p2[3], out new_m, out new_b);
                if (SegmentsIntersect(p1[0], p2[3], new_m, new_b, p2[0], p2[1], m1b, b1b) ||
                    SegmentsIntersect(p1[0], p2[3], new_m, new_b, p2[1], p2[2], m2b, b2b))
                    anyp = true;
            }
            // Returns false only when both searches found a crossing, that is, when neither first
            // vertex was judged to be inside the other quad. If either one is inside, the quads
            // count as overlapping.
            return !all || !anyp;
        }

        /// <summary>
        /// returns true if 2 qudrilateras intersect
        /// </summary>
        /// <param name="p"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        public static bool QuadIntersectsRect(PointD[] p, RectangleD r)
        {
            // Builds the rectangle's corners in order top-left, top-right, bottom-right,
            // bottom-left. The containment test after them returns true at once when all four quad
            // vertices lie within the rectangle's bounds, edges included.
            PointD pr1 = new PointD(r.Left, r.Top);
            PointD pr2 = new PointD(r.Left + r.Width, r.Top);
            PointD pr3 = new PointD(r.Left + r.Width, r.Top + r.Height);
            PointD pr4 = new PointD(r.Left, r.Top + r.Height);

            //test all points for containment
            if (p[0].X >= pr1.X && p[1].X >= pr1.X && p[2].X >= pr1.X && p[3].X >= pr1.X &&
                p[0].X <= pr2.X && p[1].X <= pr2.X && p[2].X <= pr2.X && p[3].X <= pr2.X &&
                p[0].Y >= pr1.Y && p[1].Y >= pr1.Y && p[2].Y >= pr1.Y && p[3].Y >= pr1.Y &&
                p[0].Y <= pr3.Y && p[1].Y <= pr3.Y && p[2].Y <= pr3.Y && p[3].Y <= pr3.Y)
                return true;

            //test if any side of p intersect with any side of r
            double m1a, b1a; LineCoefficients(p[0], p[1], out m1a, out b1a);
            // Coefficients for the quad's sides. The rectangle's sides are axis-aligned, so the
            // six-argument SegmentsIntersect needs no coefficients for them.
            double m3a, b3a; LineCoefficients(p[1], p[2], out m3a, out b3a);
            double m4a, b4a; LineCoefficients(p[2], p[3], out m4a, out b4a);
            double m5a, b5a; LineCoefficients(p[3], p[0], out m5a, out b5a);
            // Sixteen side-pair tests, one for each quad side against each rectangle side. The
            // first crossing returns true.
            if (SegmentsIntersect(p[0], p[1], m1a, b1a, pr1, pr2) ||
                SegmentsIntersect(p[0], p[1], m1a, b1a, pr2, pr3) ||
                SegmentsIntersect(p[0], p[1], m1a, b1a, pr3, pr4) ||
                SegmentsIntersect(p[0], p[1], m1a, b1a, pr4, pr1) ||

                SegmentsIntersect(p[1], p[2], m3a, b3a, pr1, pr2) ||
                SegmentsIntersect(p[1], p[2], m3a, b3a, pr2, pr3) ||
                SegmentsIntersect(p[1], p[2], m3a, b3a, pr3, pr4) ||
                SegmentsIntersect(p[1], p[2], m3a, b3a, pr4, pr1) ||

                SegmentsIntersect(p[2], p[3], m4a, b4a, pr1, pr2) ||
                SegmentsIntersect(p[2], p[3], m4a, b4a, pr2, pr3) ||
                SegmentsIntersect(p[2], p[3], m4a, b4a, pr3, pr4) ||
                SegmentsIntersect(p[2], p[3], m4a, b4a, pr4, pr1) ||

                SegmentsIntersect(p[3], p[0], m5a, b5a, pr1, pr2) ||
                SegmentsIntersect(p[3], p[0], m5a, b5a, pr2, pr3) ||
                SegmentsIntersect(p[3], p[0], m5a, b5a, pr3, pr4) ||
                SegmentsIntersect(p[3], p[0], m5a, b5a, pr4, pr1))
                return true;

            // A quad collapsed into a line, with coincident vertex pairs, has no inside. If none
            // of its sides crossed the rectangle, it cannot contain it, so false is returned
            // before the containment test.
            if (IsEqual(p[0], p[1]) && IsEqual(p[2], p[3]))
                return false;
            if (IsEqual(p[0], p[3]) && IsEqual(p[1], p[2]))
                return false;

            //no intersection above so check if one is inside the other

            bool all = false;
            // Tests whether the rectangle's top-left corner lies inside the quad, using the
            // corner-to-vertex crossing test from QuadsIntersect. If no crossing is found, the
            // corner counts as inside and the shapes overlap.
            double new_m, new_b;
            LineCoefficients(pr1, p[0], out new_m, out new_b);
            if (SegmentsIntersect(pr1, p[0], new_m, new_b, p[1], p[2], m3a, b3a) ||
                SegmentsIntersect(pr1, p[0], new_m, new_b, p[2], p[3], m4a, b4a))
                all = true;
            if (!all)
            {
                LineCoefficients(pr1, p[1], out new_m, out new_b);
                if (SegmentsIntersect(pr1, p[1], new_m, new_b, p[2], p[3], m4a, b4a) ||
                    SegmentsIntersect(pr1, p[1], new_m, new_b, p[3], p[0], m5a, b5a))
                    all = true;
            }
            if (!all)
            {
                LineCoefficients(pr1, p[2], out new_m, out new_b);
                if (SegmentsIntersect(pr1, p[2], new_m, new_b, p[0], p[1], m1a, b1a) ||
                    SegmentsIntersect(pr1, p[2], new_m, new_b, p[3], p[0], m5a, b5a))
                    all = true;
            }
            if (!all)
            {
                LineCoefficients(pr1, p[3], out new_m, out new_b);
                if (SegmentsIntersect(pr1, p[3], new_m, new_b, p[0], p[1], m1a, b1a) ||
                    SegmentsIntersect(pr1, p[3], new_m, new_b, p[1], p[2], m3a, b3a))
                    all = true;
            }

            return !all;
        }

        /// <summary>
        /// Determines if a matrix is the identity matrix
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public static bool IsIdentity(Matrix m)
        {
            // Compares the six elements exactly, with no tolerance: m11 = 1, m12 = 0, m21 = 0, m22
            // = 1, dx = 0, dy = 0. Each Elements access returns a new array copy.
            return m.Elements[0] == 1 && m.Elements[1] == 0 && m.Elements[2] == 0 && m.Elements[3] == 1 && m.Elements[4] == 0 && m.Elements[5] == 0;
        }

        /// <summary>
        /// Shared memo for NormalizeLabel, mapping each raw label to its normalized form. It is
        /// filled on every miss and cleared all at once once it grows past 100000 entries.
        /// </summary>
        private static Dictionary<string, string> LabelCache = new Dictionary<string, string>();
    }
}
