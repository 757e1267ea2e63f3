/*
 * Holds an export preset and a line style as plain public fields whose initialisers are the
 * defaults, so a freshly constructed object is the default preset. ExportConfiguration adds Clone,
 * which copies the preset and gives the copy its own font and format list, and Equals, which walks
 * the settings in a fixed order and returns false at the first difference. Several settings count
 * in Equals only while the flag that switches them on is set. Both types return their description
 * from ToString.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


namespace FTLib
{
    /// <summary>
    /// Mutable preset: callers read and write the fields directly, and the constructor sets only
    /// the description.
    /// </summary>
    public class ExportConfiguration
    {
        public string description = "";
        public bool aspect = true;
        public bool conservePosition = true;
        public bool selectBounds = false;
        public bool selectPage	 = false;

        public bool transparent = false;
        public bool printBG = true;
        public bool printBorder = true;
        public bool layerBG = false;

        public bool preserveSpline = true;
        public bool deconstruct = false;
        public bool outlineText = false;
        public bool mergeLayers = false;
        /// <summary>
        /// Starts at SharedResources.StandardLineWidth; Equals compares it through
        /// FTCompare.IsEqual rather than with ==.
        /// </summary>
        public double joint = SharedResources.StandardLineWidth;

        public bool export_con_d = true;
        public bool export_con_e = true;
        public bool export_con_esp = true;
        public bool export_con_p = true;
        public bool export_con_h = true;
        public bool export_con_m = true;
        public bool export_con_el = true;
        public bool export_con_wall = true;

        public int boundLayerID = 0;
        public int zoomMode = -1;
        public bool hideSheetId = true;
        /// <summary>
        /// width and height take part in Equals only while conservePosition is true.
        /// </summary>
        public int width = 100;
        public int height = 100;
        /// <summary>
        /// The selBound pair counts in Equals only when selectBounds is set, and the selMiniBound
        /// pair only when selectPage is set.
        /// </summary>
        public int selBoundLayerId = 0;
        public int selBoundDrawingId = 0;
        public int selMiniBoundLayerId = 0;
        public int selMiniBoundDrawingId = 0;
        public bool scalable = false;
        /// <summary>
        /// Equals looks at scale only when this preset's scalable is set, and it looks at scalable
        /// itself only when aspect is true.
        /// </summary>
        public int scale = 100;
        public int res = 300;
        public int pageSize = 24;
        public Color color = Color.Black;
        public Font font = null;

        /// <summary>
        /// Starts with a single "PNG" entry; Equals treats the list as unordered, so {"PNG","SVG"}
        /// equals {"SVG","PNG"}.
        /// </summary>
        public List<string> formats = new List<string>(new string[] { "PNG" });

        // Settings the export list file carries (XMLInOut.ClipboardAndListFiles reads, XMLInOut.ExportConfigAndLibrary writes them; only values that
        // differ from a new configuration's are written). Named after their file tags.
        public bool scale_percent = false;          // "scale-percent"
        public bool scale_pixel = false;            // "scale-pixel"
        public bool scale_mm = false;               // "scale-mm"
        public bool strain_line_caps = false;       // "strain-line-caps"
        public bool strain_text = false;            // "strain-text"
        public bool abs_font_size = false;          // "abs-font-size"
        public bool round_line_ends = false;        // "round-line-ends"
        public bool override_text_settings = false; // "override-text-settings"
        public bool override_line_settings = false; // "override-line-settings"
        public bool short_connector_pins = false;   // "short-connector-pins"
        public bool smart_text_placement = false;   // "smart-text-placement"
        public int scale_x = 0;                     // "scale-x"
        public int scale_y = 0;                     // "scale-y"
        public int pixel_width = 0;                 // "pixel-w"
        public int pixel_height = 0;                // "pixel-h"
        public int mm_width = 0;                    // "mm-w"
        public int mm_height = 0;                   // "mm-h"
        public int color_depth = 0;                 // "color-depth"

        /// <summary>
        /// Only the description comes from the caller; every other setting keeps its field default.
        /// </summary>
        public ExportConfiguration(string descr)
        {
            description = descr;
        }

        public override string ToString()
        {
            return description;
        }

        /// <summary>
        /// MemberwiseClone copies the value fields but shares the Font and List references, so both
        /// are replaced. Otherwise, changing the clone's formats or disposing its font would also
        /// hit the source. A clone compares equal to its source under Equals.
        /// </summary>
        public ExportConfiguration Clone()
        {
            ExportConfiguration clone = (ExportConfiguration)this.MemberwiseClone();
            if (font != null)
                clone.font = (Font)font.Clone();
            else
                clone.font = null;
            clone.formats = new List<string>(formats.Count);
            clone.formats.AddRange(formats);
            return clone;
        }

        /// <summary>
        /// Compares setting by setting and returns false at the first mismatch. Any exception, for
        /// example a null formats list on the other preset, is caught and also gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (!(obj is ExportConfiguration))
                    return false;
                ExportConfiguration conf = (ExportConfiguration)obj;

                if (aspect != conf.aspect)
                    return false;

                // Example: two presets with aspect off that differ only in scalable are equal.
                if (aspect && scalable != conf.scalable)
                    return false;

                if (conservePosition != conf.conservePosition)
                    return false;

                if (selectBounds != conf.selectBounds)
                    return false;

                if (selectPage != conf.selectPage)
                    return false;

                if (transparent != conf.transparent)
                    return false;

                if (printBG != conf.printBG)
                    return false;

                if (printBorder != conf.printBorder)
                    return false;

                if (layerBG != conf.layerBG)
                    return false;

                if (preserveSpline != conf.preserveSpline)
                    return false;

                if (deconstruct != conf.deconstruct)
                    return false;

                if (outlineText != conf.outlineText)
                    return false;

                if (mergeLayers != conf.mergeLayers)
                    return false;

                if (!FTCompare.IsEqual(joint, conf.joint))
                    return false;

                if (scalable && scale != conf.scale)
                    return false;

                if (conservePosition && width != conf.width)
                    return false;

                if (conservePosition && height != conf.height)
                    return false;

                if (selectBounds && selBoundLayerId != conf.selBoundLayerId)
                    return false;

                if (selectBounds && selBoundDrawingId != conf.selBoundDrawingId)
                    return false;

                if (selectPage && selMiniBoundLayerId != conf.selMiniBoundLayerId)
                    return false;

                if (selectPage && selMiniBoundDrawingId != conf.selMiniBoundDrawingId)
                    return false;

                if (res != conf.res)
                    return false;

                if (pageSize != conf.pageSize)
                    return false;

                if (!FTCompare.ColorEqual(color, conf.color))
                    return false;

                // A font on only one side makes the presets unequal. When both sides have a font,
                // only its size (through FTCompare.IsEqual), style and name are compared; other
                // Font properties are ignored.
                if ((font == null && conf.font != null) || (font != null && conf.font == null))
                    return false;
                else if (font != null && conf.font != null)
                {
                    if (!FTCompare.IsEqual(font.Size, conf.font.Size))
                        return false;
                    if (font.Style != conf.font.Style)
                        return false;
                    if (font.Name != conf.font.Name)
                        return false;
                }

                // Checking the count first turns the later containment loop into an
                // order-independent comparison of the two lists.
                if (formats.Count != conf.formats.Count)
                    return false;

                if (export_con_d != conf.export_con_d)
                    return false;

                if (export_con_e != conf.export_con_e)
                    return false;

                if (export_con_esp != conf.export_con_esp)
                    return false;

                if (export_con_p != conf.export_con_p)
                    return false;

                if (export_con_h != conf.export_con_h)
                    return false;

                if (export_con_m != conf.export_con_m)
                    return false;

                if (export_con_el != conf.export_con_el)
                    return false;

                if (hideSheetId != conf.hideSheetId)
                    return false;

                // Each format of this preset must occur somewhere in the other preset's list;
                // position does not matter.
                foreach (string format in formats)
                {
                    if (!conf.formats.Contains(format))
                        return false;
                }

                return true;
            }
            catch { }
            // Reached only after an exception in the comparisons above.
            return false;
        }
    };

    /// <summary>
    /// Named line appearance. Its defaults are a black standard-width STY_STDLINE line, transparent
    /// background colours and no end caps; ToString returns the description.
    /// </summary>
    public class LineStyleDef
    {
        public string description = "";
        public Color color = Color.Black;
        public Color bg_color = Color.Transparent;
        public Color bg_color2 = Color.Transparent;
        public double thickness = SharedResources.StandardLineWidth;
        public LineStyle style = LineStyle.STY_STDLINE;

        public LineEndCap start_linecap = LineEndCap.CAP_NONE;
        public LineEndCap end_linecap = LineEndCap.CAP_NONE;

        public LineStyleDef(string descr)
        {
            description = descr;
        }

        public override string ToString()
        {
            return description;
        }
    };
}
