/*
 * Turns an ident code into one of three outputs: a bitmap, a temporary DXF file, or a circuit and
 * project with an optional temporary PDF. Each method checks _detect_HW first and reports failure
 * in the returned tuple instead of throwing, with a null first element and a message. The bitmap
 * and DXF paths both run GenerateIdentCodeCircuit, wrap the container in an FTCircuit, apply
 * _f3bf6_ and then AssignReferenceDesignations before rendering. The project path uses
 * GetIdentCodeProject and can render through SharedResources, which is shared state that is set
 * before drawing and cleared afterwards.
 */
using System;
using System.Drawing;
using imx;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;
using ValdeVan.FluidTools.Network;
using System.Threading.Tasks;
using FTPDFlib;
using System.Security.Policy;
using System.Runtime.InteropServices.ComTypes;

namespace FTLib
{
    public partial class FTIdentCode
    {
        /// <summary>
        /// Returns the image and a message. On success the message is whatever
        /// GenerateIdentCodeCircuit reported, so a non-null bitmap can come with non-empty text.
        /// </summary>
        public async Task<(Bitmap, string)> GenerateIdentCodeBitmapAsync(string ident_code, string display_ident_code, string? part_number, string? symbol_name, int w, int h, string? plan_type)
        {
            // This check sits outside the try, so an exception from _detect_HW is not turned into
            // a message here.
            if (!_detect_HW())
            {
                // Missing license!
                return (null, "Missing license!");
            }

            try
            {
                // PART 1 - Generating the circuit from the Ident Code
                (FTCircuit.ComponentList<FTComponent> Container, string PartNumber, string ErrorMessage) result = 
                    await GenerateIdentCodeCircuit(ident_code, display_ident_code, part_number, symbol_name, plan_type);
                // A null container is the generator's failure signal, and its message is passed
                // through unchanged.
                if (result.Container == null)
                {
                    // An internal error occured while creating component
                    return (null, result.ErrorMessage);
                }
                // The generator may return a different part number, and that value is the one used
                // for reference designations.
                part_number = result.PartNumber;
                FTCircuit circuit = new FTCircuit(null, result.Container);

                // Some additional graphical settings
                _f3bf6_(circuit);

                // PART 2 - Assigning reference designations
                await AssignReferenceDesignations(circuit, ident_code, display_ident_code, part_number, null);

                Bitmap img = circuit.GetBitmap(w, h, -1);

                // The generator's message is returned even though rendering succeeded.
                return (img, result.ErrorMessage);
            }
            catch
            {
                // An internal exception occurred.
                return (null, "Internal exception occurred.");
            }
        }

        /// <summary>
        /// Returns the path of a temporary DXF file and the generator's message. The caller
        /// receives the file location and is left to deal with the file.
        /// </summary>
        public async Task<(string, string)> GenerateIdentCodeDXFAsync(string ident_code, string display_ident_code, string? part_number, string? symbol_name, string? AppName, string? AppVersion, double scale, string? plan_type)
        {
            if (!_detect_HW())
            {
                // Missing license!
                return (null, "Missing license!");
            }

            try
            {
                // PART 1 - Generating the circuit from the Ident Code
                (FTCircuit.ComponentList<FTComponent> Container, string PartNumber, string ErrorMessage) result =
                    await GenerateIdentCodeCircuit(ident_code, display_ident_code, part_number, symbol_name, plan_type);
                if (result.Container == null)
                {
                    // An internal error occured while creating component
                    return (null, result.ErrorMessage);
                }
                part_number = result.PartNumber;
                FTCircuit circuit = new FTCircuit(null, result.Container);

                // Some additional graphical settings
                _f3bf6_(circuit);
                
                // PART 2 - Assigning reference designations
                await AssignReferenceDesignations(circuit, ident_code, display_ident_code, part_number, null);

                // Now preparing to export to DXF
                var GraphSettings = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
                // These two settings are copied from the circuit because the same GraphSettings
                // object is used both to measure the extent and to export. That keeps the measured
                // box consistent with the drawn output.
                GraphSettings._f36e9_ = true;
                GraphSettings._f36de_ = true;
                GraphSettings._fea7_ = circuit._fea7_;
                GraphSettings._f36ed_ = circuit._f2d0a_;

                // The extent is measured with the export options and then inflated by 4. Every
                // origin is shifted by the inflated box's corner, so if the corner is (6,16), a
                // component at (30,50) moves to (24,34).
                RectangleD tmp = circuit.GetRealExtent(-1, GraphSettings);
                tmp.Inflate(4, 4);
                foreach (FTComponent item in circuit.Components)
                {
                    item.GraphProps.origin.X -= tmp.X;
                    item.GraphProps.origin.Y -= tmp.Y;
                }
                tmp = circuit.GetRealExtent();

                DXF dxf = new DXF(null, null);
                string sfilename = SharedResources.GetTempFileName();
                // The temp name only gets its extension changed here.
                sfilename = Path.ChangeExtension(sfilename, "dxf");
                // The export uses a fixed scale of 1.0.
                if (dxf.ExportToDXF(sfilename, circuit, 1.0, GraphSettings, -1, false))
                    return (sfilename, result.ErrorMessage);

                // Internal error while saving DXF file
                return (null, "Internal error while saving DXF file.");
            }
            catch
            {
                // An internal exception occurred.
                return (null, "An internal exception occurred.");
            }
        }
        /// <summary>
        /// Returns the PDF path, circuit, project and message. The path is null unless a
        /// single-file PDF was requested and rendered.
        /// </summary>
        public async Task<(string, FTCircuit, FTProject, string)> GenerateIdentCodeProjectAsync(string ident_code, string display_ident_code, string? part_number, string? symbol_name, string? AppName, string? AppVersion, double scale, string? plan_type, bool save_single_file, string? dummy_path, string? lang, string? prj_template)
        {
            // The working directory is process-wide, so it is saved here and restored in the outer
            // finally on every exit.
            var currentPreviewpath = Directory.GetCurrentDirectory();

            // When the install folder exists but FontHelper.exe is not in it, the working
            // directory is switched to a fixed folder for the rest of this call.
            if (Directory.Exists(SharedResources.inst_path))
            {
                var finderpath = Path.Combine(SharedResources.inst_path, "FontHelper.exe");
                if (!File.Exists(finderpath))
                {
                    Directory.SetCurrentDirectory(@"F:\CallIdentCodeTestIMX");
                }
            }

            try
            {
                // Unlike the other two methods, the check is inside the try, so the finally still
                // restores the directory on this early return.
                if (!_detect_HW())
                {

                    // Missing license!
                    return (null, null, null, "Missing license!");
                }
                (string PDF_path, FTCircuit circuit, FTProject prj, string ErrorMessage) result =
                    await GetIdentCodeProject(ident_code, display_ident_code, part_number, symbol_name, AppName, AppVersion, plan_type, false, dummy_path, lang, prj_template);
                if (result.circuit == null)
                {
                    // An internal error occured while creating component
                    return (null, null, null, result.ErrorMessage);
                }

                // A PDF is produced only when a single file is requested and no project template
                // is given. Otherwise the branch at the else returns the circuit and project with
                // no path.
                if (save_single_file && string.IsNullOrEmpty(prj_template))
                {
                    FTCircuit circuit = result.circuit;
                    string sfilename = SharedResources.GetTempFileName();
                    sfilename = Path.ChangeExtension(sfilename, "pdf");

                    FTProject prj = result.prj;
                    prj._f4295_();

                    bool b_vertical_pages = false;
                    int dpi = 600;
                    try
                    {
                        RectangleD circuitExtent = circuit.GetRealExtent();  // enlarges a bit with the input / output labels which can be longer then the component
                        foreach (FTComponent item in circuit.Components)
                        {
                            // Subtracting the extent minus 2 leaves a 2-unit margin. For example,
                            // with extent X = 10 the origin drops by 8, so the left edge lands at
                            // 2.
                            item.GraphProps.origin.X -= circuitExtent.X - 2;
                            item.GraphProps.origin.Y -= circuitExtent.Y - 2;
                        }
                        circuitExtent = circuit.GetRealExtent();
                        // This is integer division: 600 / 100 gives 6, which is then stored as a
                        // double.
                        double  zoom = dpi / 100;  // FT pt diameter to 3mm
                        // For example, an extent width of 390 gives 390 * 3 = 1170, then 1170 / 13
                        // = 90, then 90 / 9 = 10 mm.
                        var w = circuitExtent.Width * 3 / 13 / 9;  // [mm], to match the max size of a component in the schematic of 13mm
                        var h = circuitExtent.Height * 3 / 13 / 9;  // [mm] , to match the max size of a component in the schematic of 13mm
                        string[] projectTextAllLines = new[] { prj._f4252_.text };
                        // The document is placed in SharedResources so that the render below can
                        // reach it there. It is cleared after saving and again in the finally.
                        SharedResources.PdfDocument = new FTPdfDoc(w, h, b_vertical_pages, AppName + " " + AppVersion, prj._f4252_.text,
                                                                null
                                                                );

                        SharedResources.PdfDocument.OldDPI = dpi;
                        SharedResources.PdfDocument.SetLineCap(System.Drawing.Drawing2D.LineCap.Round);
                        // An explicit export back color is used unless it is transparent.
                        // Otherwise the -1 arguments are passed to the fill setter.
                        if (!SharedResources.ExportBackColor.Equals(Color.Transparent))
                            SharedResources.PdfDocument.SetFillColor(SharedResources.ExportBackColor, true);
                        else  // default: print with background by copy color
                            SharedResources.PdfDocument.SetFillColor(-1, -1, -1, -1, true);  // from color

                        // When OptionFlag8 is set, no page is added and only the export counter is
                        // incremented.
                        if (SharedResources.OptionFlag8) // continuous print: don't render any page at all
                            SharedResources.ExportCounter++;
                        else
                            SharedResources.PdfDocument.AddPage(projectTextAllLines);

                        // OptionFlag7 is forced on for the render and put back to this saved value
                        // afterwards.
                        bool old__global_res__f32bd_ = SharedResources.OptionFlag7;

                        SharedResources.OptionFlag7 = true;
                        // A render context is created only if none exists, and it is set to null
                        // again after drawing.
                        if (SharedResources.RenderContext == null) SharedResources.RenderContext = new DisplayList();

                        // Without a reference device, text is measured on a 1000x100 bitmap that
                        // is created once and kept in BackgroundImage for later calls.
                        if (SharedResources.reference_device == null && SharedResources.BackgroundImage == null)
                        {
                            SharedResources.BackgroundImage = new Bitmap(1000, 100);
                        }
                        using (Graphics gr = SharedResources.reference_device == null ? Graphics.FromImage(SharedResources.BackgroundImage) :
                                                                            SharedResources.reference_device.CreateGraphics())  // for text width  with graphics unit world
                        {
                            circuit._f2dae_();  // update the selection

                            SharedResources.RenderContext.l_trans_x = 1;

                            SharedResources.RenderContext.l_text_scale = 1;
                            // With dpi 600 and zoom 6, a scale of 2 gives a ZoomFactor of 3.
                            // Because this is double division, a scale of 0 gives infinity rather
                            // than throwing.
                            SharedResources.ZoomPercent = dpi;
                            SharedResources.ZoomFactor = zoom / scale;  // if the circuit was scaled always zoom by default.
                            SharedResources.RenderContext.zoom = zoom;
                            // The circuit is drawn through the prepared Graphics at the render
                            // context's zoom.
                            circuit._f2f37_(gr, -1, new SizeD(0, 0), SharedResources.RenderContext.zoom, false, true, null, null, null);
                            if (SharedResources.RenderContext != null)
                                SharedResources.RenderContext.Clear(true);
                        }
                        SharedResources.OptionFlag7 = old__global_res__f32bd_;
                        SharedResources.RenderContext = null;

                        // A false result from Save becomes the PDF error message, after the shared
                        // document has been cleared.
                        bool b = SharedResources.PdfDocument.Save(sfilename, false);
                        SharedResources.PdfDocument = null;
                        if (!b) return (null, null, null, "Internal error while saving PDF file.");

                        return (sfilename, circuit, prj, result.ErrorMessage);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Clearing here covers the exception path as well. The empty catch above
                        // swallows the error, and control then falls through to the generic
                        // internal-exception result.
                        SharedResources.PdfDocument = null;
                    }
                }
                else
                {
                    // No file is written on this branch. The caller gets the generated circuit and
                    // project directly.
                    return (null, result.circuit, result.prj, result.ErrorMessage);
                }

                // An internal exception occurred.
                return (null, null, null, "An internal exception occurred.");
            }
            catch
            {
                // An internal exception occurred.
                return (null, null, null, "An internal exception occurred.");
            }
            finally
            { Directory.SetCurrentDirectory(currentPreviewpath); }
        }

    }
}
