/*
 * Converts an array of drawing-layer entries (aliased as LineTypeEntry) to and from a single
 * string for the component model. Entries are joined with '|', and each entry's six fields are
 * joined with ';' in the order description, line style, #AARRGGBB colour, stroke width, editable,
 * visible. A null array slot is written as "default" and read back as null. Numbers use the
 * invariant culture in both directions, and other types are passed to the TypeConverter base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using FTLib;
using static FTLib.FTCircuit;
using LineTypeEntry = FTLib.FTCircuit.DrawingLayer;


namespace FTLib
{
    public class LineTypeEntryConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            else
                return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            else
                return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string line = value as string;

            if (line == null)
                return base.ConvertFrom(context, culture, value);
            else
            {
                // Empty entries are dropped before the array is sized, so "a||b" yields two slots.
                string[] ml = ValdeVan.Common.DelimitedString
                    .Split(line, _entrySeparator, StringSplitOptions.RemoveEmptyEntries);
                LineTypeEntry[] list = new LineTypeEntry[ml.Length];
                for (int i = 0; i < ml.Length; i++)
                {
                    // A "default" entry in any letter case leaves its slot null, matching how
                    // ConvertTo writes null slots.
                    if (String.Equals("default", ml[i], StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    list[i] = new LineTypeEntry();
                    // Every non-default entry must have at least six columns; fewer throws
                    // IndexOutOfRangeException out of the converter.
                    string[] cols = ValdeVan.Common.DelimitedString.Split(ml[i], _columnSeparator, StringSplitOptions.None);
                    list[i].description = cols[0];
                    // The new entry's current stroke_style is passed as the fallback for
                    // LineStyleParse.
                    list[i].stroke_style = FT.LineStyleParse(cols[1], list[i].stroke_style);
                    int c;
                    // The '#' is stripped and the rest read as hex, so "#FF0000FF" gives opaque
                    // blue. A field that fails to parse here or below leaves the value the new
                    // entry already holds.
                    if (int.TryParse(
                            cols[2].Replace("#", ""),
                            System.Globalization.NumberStyles.HexNumber,
                            System.Globalization.CultureInfo.InvariantCulture, out c))
                    {
                        list[i].color = Color.FromArgb(c);
                    }
                    double w;
                    if (double.TryParse(cols[3], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out w))
                    {
                        list[i].stroke_width = w;
                    }
                    bool b;
                    // bool.TryParse accepts "True" and "False" in any case, which matches the
                    // bool.ToString output that ConvertTo writes.
                    if (bool.TryParse(cols[4], out b))
                    {
                        list[i].editable = b;
                    }
                    if (bool.TryParse(cols[5], out b))
                    {
                        list[i].visible = b;
                    }
                }

                return list;
            }

        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            LineTypeEntry[] lte = value as LineTypeEntry[];

            if (destinationType != typeof(string) || lte == null)
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            List<string> sl = new List<string>(lte.Length);
            for (int i = 0; i < lte.Length; ++i)
            {
                // Null slots are written as "default" so their position survives a round trip.
                if (lte[i] == null)
                    sl.Add("default");
                else
                    sl.Add(ValdeVan.Common.DelimitedString.Join(_columnSeparator,
                            lte[i].description ?? string.Empty,
                            FT.GetLineStyleText(lte[i].stroke_style),
                            string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}",
                                lte[i].color.A,
                                lte[i].color.R,
                                lte[i].color.G,
                                lte[i].color.B),
                            lte[i].stroke_width.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            lte[i].editable.ToString(),
                            lte[i].visible.ToString()));
            }


            string data = ValdeVan.Common.DelimitedString.Join(_entrySeparator, sl.ToArray());
            return data;
        }

        /// <summary>
        /// Both directions share these separators, so changing one changes the stored format.
        /// </summary>
        private static char _columnSeparator = ';';
        private static char _entrySeparator = '|';
    }
}
