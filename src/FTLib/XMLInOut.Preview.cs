/*
 * Renders preview bitmaps of drawings, projects and plain images, and declares the shared static
 * tables and small helper types that the class's reading and writing code uses. The short
 * draw_FT_bitmap overloads forward to fuller ones with default arguments. The eight-parameter
 * version tries several sources in order and returns the first bitmap one of them produces: a .ct
 * circuit file, an embedded preview image, an import, a project (only when a feature flag is on),
 * a DXF file, a plain circuit, and finally an ordinary raster image. Projects are drawn by
 * _f49cc_, which either draws their single circuit or tiles up to sixteen usable circuits into one
 * grid. Failures inside these renderers are caught and turned into a null bitmap, so callers must
 * test the result rather than expect exceptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Globalization;
using System.ComponentModel;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Passes the caller's Graphics and size on, with force_width false and no
        /// BackgroundWorker.
        /// </summary>
        public Bitmap draw_FT_bitmap(string filename, System.Drawing.Graphics g, int w, int h)
        {
            Bitmap drawing = draw_FT_bitmap(filename, g, w, h, false, (System.ComponentModel.BackgroundWorker)null);
            return drawing;
        }
        /// <summary>
        /// Square preview: w is used as both width and height, force_width is true, and no Graphics
        /// or worker is passed.
        /// </summary>
        public Bitmap draw_FT_bitmap(string filename, int w)
        {
            Bitmap drawing = draw_FT_bitmap(filename, (System.Drawing.Graphics)null, w, w, true, (System.ComponentModel.BackgroundWorker)null);
            return drawing;
        }
        /// <summary>
        /// Renders from an in-memory file image with no file name. The project read along the way
        /// is discarded, and any exception becomes a null result. With no file name, the
        /// eight-parameter version can fall through to reading the bytes as a project when the
        /// FluidDrawV6 feature is on.
        /// </summary>
        public Bitmap draw_FT_bitmap(byte[] bytes, int w)
        {
            FTProject preview_prj;
            Bitmap drawing;
            try
            {
                drawing = draw_FT_bitmap(null, null, w, w, true, out preview_prj, null, bytes);
            }
            catch
            {
                drawing = null;
            }
            return drawing;
        }

        /// <summary>
        /// Tries each source in turn and returns the first bitmap produced. preview_prj is assigned
        /// only on the project path and stays null otherwise.
        /// </summary>
        public Bitmap draw_FT_bitmap(string filename, System.Drawing.Graphics g, int w, int h, bool force_width, out FTProject preview_prj, System.ComponentModel.BackgroundWorker worker, byte[] bytes = null)
        {
            preview_prj = null;
            // Both the file name and the byte array are absent, so no loader is attempted.
            bool noInput = string.IsNullOrEmpty(filename) && bytes == null;
            if (noInput)
            {
                return null;
            }
            try
            {
                // When bytes are given, open_stream must accept them before any loader runs; a
                // false result ends with null.
                bool invalidBytes = bytes != null && !open_stream(bytes);
                if (invalidBytes)
                {
                    return null;
                }
                FTCircuit circ = null;
                bool circuitLoaded = false;
                // Only a .ct extension, in any letter case, is tried as a circuit first. A circuit
                // that loads with no components counts as not loaded, so the other sources still
                // get a chance.
                bool isCircuitFile = filename != null && Path.GetExtension(filename).ToLowerInvariant() == ".ct";
                if (isCircuitFile)
                {
                    try
                    {
                        circ = new FTCircuit(filename, _f12fb_);
                        circuitLoaded = circ != null && circ.Components.Count > 0;
                    }
                    catch
                    {
                        circ = null;
                    }
                }
                // Reached for every name that is not .ct, for byte input, and for .ct files that
                // failed to load or were empty.
                if (!circuitLoaded)
                {
                    Bitmap embedded = ReadPreviewImage(filename);
                    bool hasEmbedded = embedded != null;
                    if (hasEmbedded)
                    {
                        // An embedded preview is used only when a positive size is requested and
                        // the stored image is at least that large in both directions. For example,
                        // a 400×300 image serves a 200×100 request and is stretched to exactly
                        // 200×100 without keeping its aspect. A smaller preview is discarded, and
                        // the code goes on to load the drawing itself.
                        bool largeEnough = w > 0 && h > 0 && embedded.Width >= w && embedded.Height >= h;
                        if (largeEnough)
                        {
                            Bitmap scaled = new Bitmap(embedded, w, h);
                            // The scaled bitmap is a separate image, so the source can be freed
                            // before returning.
                            embedded.Dispose();
                            return scaled;
                        }
                        embedded.Dispose();
                    }
                    // Import_FT2's result decides the later branches: a null circuit lets the
                    // project, DXF and plain-circuit loaders run.
                    circ = Import_FT2(filename, null, null, false, worker);
                    bool isV6 = SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6);
                    if (isV6)
                    {
                        bool noCircuit = circ == null;
                        if (noCircuit)
                        {
                            // For byte input, open_stream is called again and must succeed before
                            // the project is read.
                            bool invalidProjectBytes = bytes != null && !open_stream(bytes);
                            if (invalidProjectBytes)
                            {
                                return null;
                            }
                            // With no file name, the default extension .prj makes the input count
                            // as a project.
                            string ext = filename != null ? Path.GetExtension(filename).ToLowerInvariant() : ".prj";
                            bool isProject = ext == ".prj" || ext == ".fdprj" || ext == ".fsweb" || ext == ".fdpjt" || ext == ".fsprj" || ext == ".fspjt" || ext == ".circ";
                            if (isProject)
                            {
                                // The project is read with an empty circuit array and drawn by
                                // _f49cc_, and it is also handed back to the caller through
                                // preview_prj.
                                preview_prj = XMLReadProject(filename, new FTCircuit[0]);
                                return _f49cc_(g, w, h, force_width, preview_prj, worker);
                            }
                        }
                    }
                    // DXF import is tried only when no earlier step produced a circuit.
                    bool isDxf = circ == null && filename != null && Path.GetExtension(filename).ToLowerInvariant() == ".dxf";
                    if (isDxf)
                    {
                        DXF importer = new DXF(null, null);
                        circ = importer.Open(filename, _f12fb_, 4.0, true, true, false);
                    }
                    // Last circuit attempt: build the circuit straight from the file. An exception
                    // here or in Import_FT2 reaches the outer handler and yields null, so the
                    // raster-image fallback is not tried in that case.
                    bool loadPlain = circ == null && filename != null;
                    if (loadPlain)
                    {
                        circ = new FTCircuit(filename, _f12fb_);
                    }
                }
                // A circuit counts only if it has components; otherwise the raster-image fallback
                // below is tried.
                bool hasComponents = circ != null && circ.Components.Count > 0;
                if (hasComponents)
                {
                    // A failure while swapping text lines is ignored, so the circuit is still
                    // drawn.
                    try
                    {
                        foreach (FTComponent component in circ.Components)
                        {
                            // Parts-list text boxes that have variableLines get those lines copied
                            // into lines before drawing. This changes the loaded components
                            // themselves, not a copy.
                            bool useAltText = component.GraphProps.text_box != null && component.GraphProps.text_box.IsPartsList && component.GraphProps.text_box.variableLines != null;
                            if (useAltText)
                            {
                                component.GraphProps.text_box.lines = component.GraphProps.text_box.variableLines;
                            }
                        }
                    }
                    catch
                    {

                    }
                    return circ.GetBitmap(g, w, h, 0.0, force_width, 0, worker);
                }
                // Final fallback: read the file as an ordinary image.
                bool hasFile = filename != null;
                if (hasFile)
                {
                    try
                    {
                        // The source image is disposed at the end of the using block; the returned
                        // bitmap is a separate scaled copy.
                        using (Bitmap bmp = new Bitmap(filename))
                        {
                            bool validImage = bmp != null && bmp.Width > 0 && bmp.Height > 0;
                            if (validImage)
                            {
                                // Fits the image inside w×h while keeping its aspect. Non-positive
                                // sizes skip the fit, which also avoids dividing by zero.
                                bool hasSize = w > 0 && h > 0;
                                if (hasSize)
                                {
                                    // Width limits the fit when the width ratio is the larger one.
                                    // Example: a 400×200 image in 100×100 gives ratios 4 and 2, so
                                    // h = 200*100/400 = 50 and the result is 100×50. A 200×400
                                    // image instead gives w = 200*100/400 = 50. The integer
                                    // division truncates.
                                    bool widthLimited = (double)bmp.Width / w > (double)bmp.Height / h;
                                    if (widthLimited)
                                    {
                                        h = bmp.Height * w / bmp.Width;
                                    }
                                    else
                                    {
                                        w = bmp.Width * h / bmp.Height;
                                    }
                                }
                                Bitmap picture = new Bitmap(bmp, w, h);
                                return picture;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
            }
            // Reached when every loader failed or threw.
            return null;
        }

        /// <summary>
        /// Draws a project preview: a single circuit is drawn directly, and several are tiled into
        /// a near-square grid of at most sixteen cells. Returns null when the project or its
        /// circuit collection is null, when there are no circuits, when none pass the filter, or on
        /// any exception.
        /// </summary>
        public Bitmap _f49cc_(Graphics g, int w, int h, bool force_width, FTProject preview_prj, BackgroundWorker worker)
        {
            try
            {
                bool hasCircuits = preview_prj != null && preview_prj._f4252_ != null;
                if (hasCircuits)
                {
                    // The count comes from AllCircuits, while the loops enumerate _f4252_ itself.
                    int count = preview_prj._f4252_.AllCircuits.Count;
                    if (count == 1)
                    {
                        // Returns the bitmap of the first circuit enumerated; the loop never
                        // reaches a second item.
                        foreach (FTCircuit circuit in preview_prj._f4252_)
                        {
                            return circuit.GetBitmap(g, w, h, 0.0, force_width, 0, worker);
                        }
                    }
                    else if (count > 1)
                    {
                        // count is reused to count the circuits that pass the filter.
                        count = 0;
                        List<FTCircuit> circuits = new List<FTCircuit>();
                        foreach (FTCircuit circuit in preview_prj._f4252_)
                        {
                            // A circuit is tiled only if _f2d04_ is false, it is not
                            // IsVirtualObjects, its _f2e2c_ is the Circuit default view, and its
                            // real extent is wider than 10.0.
                            bool usable = !circuit._f2d04_ && !circuit.IsVirtualObjects && circuit._f2e2c_ == FTCircuit.DefaultView.Circuit && circuit.GetRealExtent().Width > 10.0;
                            if (usable)
                            {
                                circuits.Add(circuit);
                                bool enough = count++ > 16;
                                if (enough)
                                {
                                    break;
                                }
                            }
                        }
                        // No more than sixteen tiles are drawn, however many circuits were
                        // collected.
                        int tileCount = Math.Min(count, 16);
                        bool none = count < 1;
                        if (none)
                        {
                            return null;
                        }
                        // Columns are the rounded-up square root of the tile count, and rows cover
                        // the rest. Example: 5 tiles give cols = ceil(2.24) = 3 and rows =
                        // ceil(5/3) = 2; 16 tiles give a 4×4 grid.
                        int cols = (int)Math.Ceiling(Math.Sqrt(tileCount));
                        int rows = (int)Math.Ceiling((double)tileCount / cols);
                        List<Bitmap> tiles = new List<Bitmap>();
                        // One pixel per cell is held back. Example: w = 300 and h = 200 with a 3×2
                        // grid give tiles of 99×99.
                        int tileWidth = w / cols - 1;
                        int tileHeight = h / rows - 1;
                        foreach (FTCircuit circuit in circuits)
                        {
                            tiles.Add(circuit.GetBitmap(g, tileWidth, tileHeight, 0.0, force_width, 0, worker));
                            // Stops once tileCount tiles have been rendered.
                            bool full = --tileCount < 1;
                            if (full)
                            {
                                break;
                            }
                        }
                        // The caller owns the returned bitmap; each tile is disposed after it is
                        // drawn onto it.
                        Bitmap bitmap = new Bitmap(w, h);
                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            int x = 0;
                            int y = 0;
                            foreach (Bitmap tile in tiles)
                            {
                                // A tile that is null or fails to draw is skipped, but its cell is
                                // still advanced, so later tiles keep their grid positions.
                                try
                                {
                                    bool hasTile = tile != null;
                                    if (hasTile)
                                    {
                                        graphics.DrawImage(tile, x, y);
                                        tile.Dispose();
                                    }
                                }
                                catch
                                {
                                }
                                x += tileWidth;
                                // Wraps when the next cell would pass the right edge. With
                                // 99-pixel tiles in a 300-wide image, x reaches 297 after three
                                // tiles and 297 + 99 > 300, so the fourth tile starts at x = 0, y
                                // = 99.
                                bool nextRow = x + tileWidth > w;
                                if (nextRow)
                                {
                                    x = 0;
                                    y += tileHeight;
                                }
                            }
                            // Dark gray lines, three pixels wide, are drawn over the tiles between
                            // columns and between rows, one pixel past each cell boundary.
                            using (Pen pen = new Pen(Color.DarkGray, 3f))
                            {
                                for (int col = 1; col < cols; col++)
                                {
                                    graphics.DrawLine(pen, new Point(col * tileWidth + 1, 0), new Point(col * tileWidth + 1, h));
                                }
                                for (int row = 1; row < rows; row++)
                                {
                                    graphics.DrawLine(pen, new Point(0, row * tileHeight + 1), new Point(w, row * tileHeight + 1));
                                }
                            }
                        }
                        return bitmap;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Sized preview with a BackgroundWorker passed through, no Graphics and no forced width.
        /// </summary>
        public Bitmap draw_FT_bitmap(string filename, int w, int h, System.ComponentModel.BackgroundWorker worker)
        {
            Bitmap drawing = draw_FT_bitmap(filename, (System.Drawing.Graphics)null, w, h, false, worker);
            return drawing;
        }
        /// <summary>
        /// Passes -1 for both width and height, so no explicit size is requested.
        /// </summary>
        public Bitmap draw_FT_bitmap(string filename, System.Drawing.Graphics g)
        {
            Bitmap drawing = draw_FT_bitmap(filename, g, -1, -1, false, (System.ComponentModel.BackgroundWorker)null);
            return drawing;
        }
        /// <summary>
        /// Sized preview with neither Graphics nor worker.
        /// </summary>
        public Bitmap draw_FT_bitmap(string filename, int w, int h)
        {
            Bitmap drawing = draw_FT_bitmap(filename, (System.Drawing.Graphics)null, w, h, false, (System.ComponentModel.BackgroundWorker)null);
            return drawing;
        }

/// <summary>
/// Public, writable static table of keyword strings. Inserting or removing an entry shifts every
/// later entry, so any code that refers to entries by position depends on this exact order.
/// </summary>
public static string[] stat_str = new string[]{
			"prog-strings","dki-lang-strings","sym-strings","fs-sym-strings","lang-ids",
			"true","false",
			"solid","dot","dash","dashdot",
			"regular","bold","italic","strikeout","underline",
			"anchor","position",
			"left","center","right","top","baseline","bottom",
			"pneumatic","hydraulic","fluidic","electric","electric-label","prop-electric-label","digital","grafcet","mechanical","mechanical-label","user-defined",
			"designation-format-strings","cross-reference","format-string","none","individual","formula","all",
			"arrow1","arrow2","arrow3","ortho0","ortho1","ortho2","line","small",
			"x1","y1","x2","y2","pen-width","color","step","range","skip","display-descr","display-id","display-qv",
			"grid-color","style","start-cap","end-cap",
			"rect","width","height","fill-color","color-depth","header-fill-color",
			"circle","marker",
			"cx","cy","r",
			"arc","start","end","ellipse","rx","ry","rotation","ellipse-arc",
			"polyline","points",
			"text","text-id","font","Arial","halign","valign","stretch",
			"connector","component","quantity","dialog-column",
			"text-box","group","macro","type","vars",
			"symbol-specification","unplaced-symbols-map","required-symbol",
			"contact-image-map","contact","contact-symbol","pin1","pin2","pin3",
			"level","process-id","preview-images",
			"label","default","ref-x","ref-y","scale-x","scale-y","offset-x","offset-y",
			"symbol-layer","symbol-graphics","symbol-ref","line-ref","link-refs",
			"circuit-objects","global-objects",
			"fluidtools","fluidtools2","fluidtools3","creator","version","db-version","file-id","section",
			"symbol","img","src","dest","symbol-index","layer-index","single-symbol-index","symbol-kit-index","layer-configuration-index","export-configuration-index",
			"layers","single-symbols","symbol-kits","keywords","link","cable",
			"db-src","parent-object","parent-ref",
			"display-values","primary-object","primary-ref",
			"user-level","logo-box-ref",
			"simulation-properties","auto-step","output-interval","slow-motion-factor","sync-screen","ideal-lines",
			"grafcet-properties","grafcet-mode","grafcet-enable-monitoring",
			"grafcet-color-step-active","grafcet-color-transition-enabled","grafcet-color-action-active","grafcet-color-action-waiting","grafcet-color-action-cond-false",
			"physical-env-properties",
			"physical-fluid-properties","line-color-hyd-no-press","line-color-hyd-press","line-color-hyd-vapor",
			"line-color-pneu-no-press","line-color-pneu-press","line-color-pneu-vacuum",
			"line-color-el-no-current","line-color-el-current",
			"el-line-color-based-on-pot","line-color-digi-lo","line-color-digi-hi",
			"clipboard-data",
			"ident","internal-ID","user-ident",
			"object-ref","display-ref","con-ref","connect","con1","con2",
			"library-classes","class","mo-name","parameter",
			"const","static","attribute","attributes",
			"value","value-ref","direction","min","max","max-lines","state",
			"output","discrete","alias",
			"controller-min","controller-max","slider-min","slider-max",
			"name","layer","display-name","group-name","var-name","domain","output-type","link-type","con-type","link-descr",
			"default-id","compat-outputs",
			"dki-data","user-data",
			"part-number","symbol-name","designation","diagram-index",
			"refresh-latency","compat-factor","suppress-inherited",
			"detailed-designation","installation-id","circuit-id","component-id","location-id","designating-system","prefix","postfix","classification-data",
			"is-secondary-element","is-contact-actuator","designation-pos",
			"comp-type",
			"link-props",
			"inherit-designation",
			"description",
			"circuits","file","template","file-ref","count","total-count",
			"drawing-frame","page-division",
			"col-tab-stops","col-descriptions","row-tab-stops","row-descriptions",
			"properties",
			"is-link","is-pcs","subset-id",
			"frame","comment","read-only","inherit",
			"frame-fluidic","frame-electric","frame-user-defined","frame-free-input",
			"drawing-layers","drawing-layer","layer-ref","editable","visible","selected","selected-segment","preserve-layer",
			"property-set","property-sets",
			"export-configuration","export-configurations","layer-configurations",
			"default_text_arrangement","dxf-x-offset","dxf-y-offset","fixed-x-offset","add-x-offset","fixed-y-offset","rel-y-offset","cell-correction",
			"configuration","settings",
			"terminal-assignment-diagram","switching-elements-table",
			"text-mapping",
			"parts-list","table","is-table","list-hidden",
			"func-diag","state-diag",
			"dimension","terminal","term-ref","term-strip-ref","terminal-data","terminal-strip","terminal-strip-data",
			"cable-bundle","cable-bundle-data","cable-ref","cable-data",
			"state-diag-data",
			"cable-map","cable-list","tube-list","wiring-list",
			"wire","wires","wire-ref","wire-data",
			"mode","list-all","list-selected","list-designation",
			"terminator","blind-plug","exhaust","silencer",
			"display-options","default-view",
			"event-handlers","event","left-mouse-click","left-mouse-dbl-click","right-mouse-click","right-mouse-dbl-click","mouse-over",
			"goto-object","goto-page","object-properties","page-properties",
			"display-tool-tip","display-switching-elements","display-connector-descriptions","display-grafcet-descriptions",
			"page-ref","page-number","action",
			"diagram-data",
			"binary-data","binary-ref","binary","binary-png","bin","size","base64","binhex",
			"drawing-size","unit","variable","mo-unit","landscape","auto-size","auto-wrap","auto-scroll",
			"list-price","item","packing-unit",
			"xdki","language","custom-language","translation-table",
			"x-price","x-min","x-max","x-step","x-name","x-unit","z-location",
			"foreground","background","symbols","accumulated-list","sort-mode","number","reference-label","display-back-ref","display-ref-location",
			"sorted-column","sort-order","descending",
			"pic-name","page-header",
			"line-space","cell-space","repeat-header","fixed-width",
			"basic-length","basic-unit-scale","M",
			"maintain-aspect","manual-aspect","manual-aspect-w2h","scale-percent","scale-pixel","scale-mm",
			"strain-line-caps","strain-text",
			"round-line-ends","override-text-settings","override-line-settings","short-connector-pins","transparent-bg",
			"pixel-w","pixel-h","mm-w","mm-h","resolution",
			"export-formats","export_con_d","export_con_e","export_con_p","export_con_h","export_con_m","export_con_el",
			"smart-text-placement","int-target","ext-target","target","comp-ref",
			"reverse-orientation","straight-line",
			"display-direction","length","cross-section","is-wiring","layout-flags","accessories","display-current-paths",
			"rotational",
			"fluidtools4","fluidtools5","(","custom-part-numbers",
			"zallevia","custom",
			"is-hatch-line","hatching","hatch-angle","hatch-color","hatch-spacing","hatch-style","hatch-thickness","filled-pie",
			"fluidtools6",
			"is-sym-kit","valid",
			"fluidtools7",
			"ref-links",
			"auto-designation","connectors-pos","margins","drawing-frame-data","user-attribs-override-catalog-data",
			"is-designation","model-ref","show-contact-number",
			"stepwise-control","connector-pin","embedded","model",
			"virtual-meter","virtual-meter-data","display-unit","display-var","interval",
			"gradient-angle","rotational-label","fill-color2","regional-decimal-separator",
			"list-definitions","list-definition","list-ref","flex-list",
			"font-scale","old","line-stretch","anchor-ref","skip-i-o",
			"static-table-definitions","static-table","table-definition",
			"display-reference-arrow","snap_left","snap_top","snap_right","snap_bottom","arrow1r","arrow2r","arrow3r","auto-flow-direction","reverse-flow-direction",
			"fluidtools8",
			"abs-font-size","grafcet-pause-on-action-failed","grafcet-sound_on-action-failed",
			"hatching2","hatch2-angle","hatch2-color","hatch2-spacing","hatch2-style","hatch2-thickness","hatch-scale-invariant","hatch-rotation-invariant",
			"fluidtools9",
			"origin","line-jump-style","inherit-line-jump-style","creation-date","exclude-global-objects","display-level","suppress-all-inherited","pole",
			"single","export_con_esp","position-numbers","auto-attrib-display","show",
			"rounded-rect","stadium",
			"fluidtools-profile","ribbon",
			"options","comp-lib","contact-connection",
			"text-alignment","text-pos-x","text-pos-y","multi-link-refs","line-token-delimiter","simulate-single-pages","template-version","connect-to","custom-value","custom-unit","zallevia-lib",
			"enumerate-lines-by-components","opc-dde-settings","integer-opc-node-ids","verbose-opc-node-ids",
			"imx-requirements",
			"mechanical1d",
			"inherit-verbose-variable","verbose-variable",
			"digital-port-start-num","easy-port-digital-start-num","easy-port-analog-start-num",
			"number-before-component",
			"circuits-tp","src-text","macro-scale-x","macro-scale-y","skip-for-line-designation"};

        /// <summary>
        /// Public and writable, so a change affects every instance.
        /// </summary>
        public static int _f2224_ = 16;
        /// <summary>
        /// 256 integer entries, all zero until filled.
        /// </summary>
        private static int[] _f4752_ = new int[256];
        /// <summary>
        /// Built with useUserOverride false, so the user's regional settings cannot change it; the
        /// decimal separator is always '.'.
        /// </summary>
        private static NumberFormatInfo number_format = new CultureInfo("en-US", false).NumberFormat;
        /// <summary>
        /// Two-level lookups shared by every instance: an outer string selects an inner map from
        /// strings to integers (enumerations) or to replacement strings (aliases). Both start
        /// empty.
        /// </summary>
        public static Dictionary<string, Dictionary<string, int>> enumerations = new Dictionary<string, Dictionary<string, int>>();
        public static Dictionary<string, Dictionary<string, string>> aliases = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Plain record of one window's layout: file, position, size, window-state flags and zoom.
        /// </summary>
        public class LayoutWindow
        {
            public string file;
            public int _f2229_;
            public System.Drawing.Point position;
            public System.Drawing.Size size;
            public bool maximized;
            public bool minimized;
            public bool topmost;
            public int zoom;
            public int _f1a5b_;
            public int _f1a5c_;
        }

        /// <summary>
        /// Pairs a CryptoStream with a RijndaelManaged instance, so that closing or disposing the
        /// wrapper also clears the algorithm.
        /// </summary>
        public class AesCryptoHashStream : IDisposable
        {
            RijndaelManaged _f4776_ = null;
            public CryptoStream cs = null;
            public AesCryptoHashStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode, RijndaelManaged aesAlg)
            {
                _f4776_ = aesAlg;
                cs = new CryptoStream(stream, transform, mode);
            }
            /// <summary>
            /// The finalizer only clears the algorithm; it does not touch the CryptoStream.
            /// </summary>
            ~AesCryptoHashStream()
            {
                bool hasAlgorithm = _f4776_ != null;
                if (hasAlgorithm)
                {
                    _f4776_.Clear();
                    _f4776_ = null;
                }
            }
            /// <summary>
            /// Clears the algorithm at most once, because the field is set to null afterwards, then
            /// disposes the stream and ignores any exception it raises.
            /// </summary>
            public void Dispose()
            {
                bool hasAlgorithm = _f4776_ != null;
                if (hasAlgorithm)
                {
                    _f4776_.Clear();
                    _f4776_ = null;
                }
                try
                {
                    cs.Dispose();
                }
                catch { }
            }
            /// <summary>
            /// Same as Dispose but closes the stream instead; calling both is harmless for the
            /// algorithm, because the null check skips the second Clear.
            /// </summary>
            public void Close()
            {
                bool hasAlgorithm = _f4776_ != null;
                if (hasAlgorithm)
                {
                    _f4776_.Clear();
                    _f4776_ = null;
                }
                try
                {
                    cs.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Pairs a connector with a string identifier.
        /// </summary>
        struct _s5b_
        {
            public FTConnector con;
            public string _f4801_;
            public _s5b_(FTConnector c, string id)
            {
                con = c;
                _f4801_ = id;
            }
        }

        /// <summary>
        /// A component attribute together with its owning component and a string identifier.
        /// </summary>
        struct _s5c_
        {
            public FTComponent comp;
            public FTComponent.ComponentAttribute attrib;
            public string _f4801_;
            public _s5c_(FTComponent c, FTComponent.ComponentAttribute a, string id)
            {
                comp = c;
                attrib = a;
                _f4801_ = id;
            }
        }

        /// <summary>
        /// A component with a numeric identifier.
        /// </summary>
        struct _s5d_
        {
            public FTComponent comp;
            public long _f4801_;
            public _s5d_(FTComponent c, long id)
            {
                comp = c;
                _f4801_ = id;
            }
        }

        /// <summary>
        /// A line attribute with a name and a string identifier. The constructor takes the line
        /// before the name.
        /// </summary>
        struct _s5e_
        {
            public string _f4802_;
            public FTLine line;
            public FTComponent.ComponentAttribute attrib;
            public string _f4801_;
            public _s5e_(FTLine l, string name, FTComponent.ComponentAttribute a, string id)
            {
                line = l;
                _f4802_ = name;
                attrib = a;
                _f4801_ = id;
            }
        }

        /// <summary>
        /// Holds an object, an attribute name and layout values: offsets, rotation, horizontal and
        /// vertical alignment, frame style, height and two further offsets.
        /// </summary>
        public class _c26d_
        {
            public FTObject obj;
            public string attrib;
            public double x_offset,
                          y_offset, rotation;
            public FTComponent.ComponentGraphics._f354f_ halign;
            public FTComponent.ComponentGraphics._f3550_ valign;
            public double height;
            public FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle _f2d28_;
            public double _f4811_,
                          _f4812_;
            /// <summary>
            /// Typed views of obj: each returns null when obj is not of that type.
            /// </summary>
            public FTComponent comp { get { return obj is FTComponent ? (FTComponent)obj : null; } }
            public FTLine line { get { return obj is FTLine ? (FTLine)obj : null; } }
            public FTConnector con { get { return obj is FTConnector ? (FTConnector)obj : null; } }
            /// <summary>
            /// Parameter order differs from field order: x_ins and y_ins, stored in _f4811_ and
            /// _f4812_, come before the frame style and the height.
            /// </summary>
            public _c26d_(FTObject c, string a, double x_off, double y_off, double r, FTComponent.ComponentGraphics._f354f_ ha, FTComponent.ComponentGraphics._f3550_ va, double x_ins, double y_ins, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle fs, double h)
            {
                obj = c;
                attrib = a;
                x_offset = x_off;
                y_offset = y_off;
                rotation = r;
                halign = ha;
                valign = va;
                _f2d28_ = fs;
                height = h;
                _f4811_ = x_ins;
                _f4812_ = y_ins;
            }
        }

        /// <summary>
        /// Connector with a designation string and a height.
        /// </summary>
        public class ConnectorText
        {
            public FTConnector con;
            public string designation;
            public double height;
            public ConnectorText(FTConnector c, string d, double h)
            {
                con = c;
                designation = d;
                height = h;
            }
        }

        /// <summary>
        /// Links two components through one connector on each.
        /// </summary>
        class FluidDrawJoint
        {
            public FTComponent comp1, comp2;
            public FTConnector con1, con2;
            public FluidDrawJoint(FTComponent _comp1, FTComponent _comp2, FTConnector _con1, FTConnector _con2)
            {
                comp1 = _comp1;
                comp2 = _comp2;
                con1 = _con1;
                con2 = _con2;
            }
        }

        /// <summary>
        /// Settings profile: display properties plus a Settings map keyed by _f483d_, filled in the
        /// constructor with one _c271_ entry for every enum value except None.
        /// </summary>
        public class _c270_
        {
            public Properties _f484b_ = new Properties();
            public Dictionary<_f483d_, _c271_> Settings = new Dictionary<_f483d_, _c271_>();
            public _c270_(string title=null)
            {
                _f484b_.Title = title;
                // The first three element names come from static fields; the other four are fixed
                // strings.
                Settings[_f483d_.Menu] = new _c271_(_f483d_.Menu, _f4731_);
                Settings[_f483d_.Options] = new _c271_(_f483d_.Options, _f4732_);
                Settings[_f483d_.ComponentLibrary] = new _c271_(_f483d_.ComponentLibrary, _f4733_);
                Settings[_f483d_._e206_] = new _c271_(_f483d_._e206_, "comp-params");
                Settings[_f483d_.Templates] = new _c271_(_f483d_.Templates, "templates");
                Settings[_f483d_._e207_] = new _c271_(_f483d_._e207_, "exercise-circs");
                Settings[_f483d_.TreeNodeTabs] = new _c271_(_f483d_.TreeNodeTabs, "treenode-tabs");
            }

            public static string _f483c_ = "~OptionUserDefined";

            public class _c271_
            {
                public _f483d_ setting;
                public string _f483e_;
                public string _f12d0_;
                public string _f483f_;
                /// <summary>
                /// changed is true only when both strings are non-blank and
                /// FTCompare.XmlStringEqual reports them different; a blank side always reads as
                /// unchanged.
                /// </summary>
                public bool changed { get { return !string.IsNullOrWhiteSpace(_f12d0_) && !string.IsNullOrWhiteSpace(_f483f_) && !FTCompare.XmlStringEqual(_f12d0_, _f483f_); } }
                /// <summary>
                /// Both flags start true.
                /// </summary>
                public bool save = true;
                public bool _f1e5d_ = true;
                public _c271_(_f483d_ _setting, string _xml_element_name)
                {
                    setting = _setting;
                    _f483e_ = _xml_element_name;
                }
            }

            public enum _f483d_ { None, Menu, Options, ComponentLibrary, _e206_, Templates, _e207_, TreeNodeTabs }

            public class Properties
            {
                public string _f4840_;
                public string Title;
                public string _f4841_
                {
                    get { return _f4840_; }
                    set { _f4840_ = value; }
                }
                public string _f4842_
                {
                    // Display text: the translated Title when one is set, otherwise _f4841_.
                    get { return !string.IsNullOrWhiteSpace(Title) ? SharedResources.TransProg(Title, true) : _f4841_; }
                }
                public string _f4843_ = null;
                public bool _f4844_ = true;
                /// <summary>
                /// Three password holders, each created with a fixed title string.
                /// </summary>
                public _c272_ Edit = new _c272_("~MenuItemEditProfile"),
                              Load = new _c272_("~MenuItemLoadProfile"),
                              _f4848_ = new _c272_("~OptionUnloadProfile");

                public class _c272_
                {
                    string _f4845_;
                    string _f4846_;
                    public string Title;
                    public string _f4847_
                    {
                        get { return _f4846_; }
                        set { _f4846_ = value; }
                    }
                    /// <summary>
                    /// Setting Password also replaces _f4847_ with a value derived from it,
                    /// overwriting anything set through _f4847_ directly. Setting _f4847_ leaves
                    /// Password alone.
                    /// </summary>
                    public string Password
                    {
                        get { return _f4845_; }
                        set { _f4845_ = value; _f4846_ = _c225_._f3f1b_(value); } // calculate password key from password
                    }
                    public _c272_(string title)
                    {
                        Title = title;
                    }
                }
                /// <summary>
                /// Parses a colon-separated string. The first token becomes Edit's key. The second
                /// and third tokens are converted with _c226_._f1bb8_ using that key and assigned
                /// as the Load and _f4848_ passwords, so Edit's key must be set first. Missing
                /// tokens leave those passwords unchanged, and any exception stops parsing with
                /// earlier assignments kept.
                /// </summary>
                public void _f4849_(string str_toks)
                {
                    try
                    {
                        string[] toks = FTConvert._f406d_(str_toks).Split(new char[] { ':' });
                        Edit._f4847_ = toks[0];
                        if (toks.Length > 1)
                        {
                            Load.Password = _c226_._f1bb8_(FTConvert._f406d_(toks[1]), Edit._f4847_);
                        }
                        if (toks.Length > 2)
                        {
                            _f4848_.Password = _c226_._f1bb8_(FTConvert._f406d_(toks[2]), Edit._f4847_);
                        }
                    }
                    catch { }
                }
                /// <summary>
                /// Returns the display text, so anything that shows the object through ToString
                /// shows that text.
                /// </summary>
                public override string ToString()
                {
                    return _f4842_;
                }
            }
        }

        /// <summary>
        /// Associates a file name with its list of DkiDbStruct entries. ToString shows the file
        /// name without extension, or a fixed translated catalogue label when file_name is null.
        /// </summary>
        public class DkiDbFile
        {
            public string file_name=null;
            public List<DkiDbStruct> list=null;
            public DkiDbFile(string file, List<DkiDbStruct> l)
            {
                file_name = file;
                list = l;
            }
            public override string ToString()
            {
                return file_name != null ? Path.GetFileNameWithoutExtension(file_name) : "Zallevia " + SharedResources.TransProg("~LabelProductCatalogue");
            }
        }

        public partial class DkiDbStruct
        {
            public string _f3911_;
            private string _f4876_;

            /// <summary>
            /// Keeps the raw value along with derived forms. Example: "ab-12/x" is stored as is,
            /// _f4877_ becomes "AB-12/X" and _f4878_ becomes "AB12X". _f4878_ is written only when
            /// a separator is present, and a null value updates only the raw field.
            /// </summary>
            public string partno
            {
                get { return _f4876_; }
                set
                {
                    _f4876_ = value;
                    // pre-capitalize part numbers, as well as their variant without "/" or "-"
                    bool hasValue = _f4876_ != null;
                    if (hasValue)
                    {
                        _f4877_ = _f4876_.ToUpperInvariant();
                        bool hasSeparators = _f4877_.IndexOfAny(@"-/".ToCharArray()) >= 0;
                        if (hasSeparators)
                        {
                            _f4878_ = _f4877_.Replace("-", "").Replace("/", "");
                        }
                    }
                }
            }

            private string _f4877_;

            /// <summary>
            /// Upper-case form of the part number, set by the partno setter.
            /// </summary>
            public string _f2831_
            {
                get { return _f4877_; }
            }

            /// <summary>
            /// Part number without '-' or '/', set only by the partno setter.
            /// </summary>
            public string _f4879_
            {
                get { return _f4878_; }
            }

            private string _f487a_;
            private string _f487b_;

            public List<_c274_> _f16f7_;

            private string _f487e_;

            private string _f4880_;

            public double list_price,
                          _f4884_;
            public string _f4885_;
            public string _f4886_;

            public double _f4887_,
                          _f4888_,
                          _f4889_;

            public string _f488a_;
            private string _f3937_;
            private string _f488b_;

            private double _f488f_;

            private string _f4890_;
            private string _f4892_;

            private string _f4893_;

            private string _f4897_;
            private string _f4898_;
            public string quantity_unit;
            public bool _f1e91_;
            public bool _f489c_;
            public uint _f489d_;
            public uint count;
            public double _f18c6_;

            public string _f18c8_;
            public string ident1;
            public string ident2;
            public double _f489e_;
            public int _f489f_;
            public string image;
            /// <summary>
            /// Reference fields such as subset_ids, _f1e99_ and _f16f7_ stay null until assigned.
            /// </summary>
            public List<int> subset_ids;
            public string accessory_part_nos;
            public List<string[]> _f1e99_;
            /// <summary>
            /// Color fields hold Color.Empty until assigned.
            /// </summary>
            public Color color;
            public Color _f2dd5_;
            public Color color_s;
            public Color bg_color_s;

            public string _f48a1_;

            public string info_id_s;

        }
    }
}
