/*
 * Builds a generated symbol circuit from function, submodule, part number and plan type, then
 * either wraps it in a project, optionally based on a template file and its frame, or renders it
 * as an SVG string; a third method fetches a part number from a material service. Both generators
 * start from GenerateIdentCodeCircuit, pass the circuit through _f3bf6_ and
 * AssignReferenceDesignations, and report failure through the Error element of the returned tuple
 * rather than by throwing. The SVG path draws through static state in SharedResources (SVG
 * builder, render context, zoom, option flag), so it sets that state before drawing and resets it
 * afterwards. The part-number lookup caches the service pair in _f3be2_ and _f3be3_ across calls.
 */
using ValdeVan.FluidTools.Network;
using System;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FTLib
{
    public partial class FTIdentCode
    {
        /// <summary>
        /// Returns the temp .fdprj path, the circuit, the project and the error text; when
        /// CheckT2R_ fails or no circuit is generated only the error is set, and any exception
        /// yields the fixed internal-exception message. The path is written only when
        /// save_single_file is true.
        /// </summary>
        public async Task<(string Str, FTCircuit Circ, FTProject proj, string Error)> GenerateFdSymbolStream(string func, string submodule, string part_number, string symbol_name, string plan_type,  string AppName, string remark, string prj_template, bool save_single_file, string title, string lang)
        {
            try
            {
                if (!CheckT2R_())
                {
                    return (null, null, null, "Missing license!");
                }

                var cresult = await GenerateIdentCodeCircuit(func, submodule, part_number, symbol_name, plan_type);
                var clist = cresult.Item1;
                var user_part_number = cresult.Item2;
                var error = cresult.Item3;
                // The part number resolved by circuit generation replaces the caller's value, so
                // AssignReferenceDesignations below uses the resolved one.
                part_number = user_part_number;
                if (clist == null)
                {
                    return (null, null, null, error);
                }

                string current_prj_file = null;

                FTCircuit circ = new FTCircuit(ftkb, clist);
                circ.Components = circ.Clone(true, true, true);
                circ.description = "";
                if (plan_type == null)
                {
                    // A null plan type falls back to _f3bdc_ before splitting.
                    plan_type = _f3bdc_;
                }
                // Plan types may be separated by comma, semicolon, space, tab or slash; e.g. "A;B"
                // with both keys in DomainStringText gives "textA, textB" once the trailing ", "
                // is trimmed, and empty entries from doubled separators just miss the lookup.
                string[] plan_types = plan_type.Split(",; \t/".ToCharArray());
                for (int pt = 0; pt < plan_types.Length; pt++)
                {
                    string plt = plan_types[pt];
                    if (DomainStringText.TryGetValue(plt, out string ptv))
                    {
                        circ.description += SharedResources.TransLang(ptv, lang) + ", ";
                    }
                }
                circ.description = circ.description.TrimEnd(", ".ToCharArray());
                // When no key matched, the raw plan_type string becomes the description.
                if (string.IsNullOrEmpty(circ.description))
                {
                    circ.description = plan_type;
                }

                circ._f2624_.SetDefault();
                circ._f2624_.landscape = true;
                _f3bf6_(circ);

                circ.file_name = "sym.circ";
                circ._f2e2d_.is_inherited = true; // dirty

                string shead = SharedResources.GetTempFileName();
                // Only the temp name is used, with its extension switched to fdprj; this is the
                // path returned and the one the single-file save writes to.
                shead = Path.ChangeExtension(shead, "fdprj");
                FTProject proj = null;

                // The extent is taken before any template frame is applied, so the shift below is
                // computed from the circuit's original placement.
                var bbox = circ.GetRealExtent();
                // if base template passed as parameter use it
                if (!string.IsNullOrEmpty(prj_template))
                {
                    var stprj = await GetFileStreamAsync(prj_template);
                    if (stprj != null)
                    {
                        // The template stream is copied to a temp file for XMLReadProject and
                        // deleted right after reading; if the stream cannot be opened, proj stays
                        // null and a new project is built below.
                        string sprj = _f3be6_(stprj, "fsprj");
                        XMLInOut xio = new XMLInOut(ftkb);
                        proj = xio.XMLReadProject(sprj, null);
                        File.Delete(sprj);
                        proj._f4252_._f2275_ = lang;
                    }
                }
                if (proj == null)
                {
                    proj = new FTProject(shead);
                    proj._f4252_ = new FTTreeNode(null);
                    proj._f4252_.text = circ.description;
                    proj._f4252_._f2275_ = lang;
                }
                else
                {
                    // With a template, the circuit shares the template root's _f2e2d_ object; its
                    // file_name, if set, is resolved against the template's directory.
                    circ._f2e2d_ = proj._f4252_._f2e2d_;
                    if (!string.IsNullOrEmpty(proj._f4252_._f2e2d_.file_name))
                    {
                        var type_filename = Path.Combine(Path.GetDirectoryName(prj_template), Path.GetFileName(proj._f4252_._f2e2d_.file_name));
                        var stfrm = await GetFileStreamAsync(type_filename);
                        if (stfrm != null)
                        {
                            current_prj_file = _f3be6_(stfrm, "frm");

                            var proj_frm = FTProject._f4299_(current_prj_file, ftkb, Path.GetDirectoryName(current_prj_file));
                            if (proj_frm != null)
                            {
                                // When the frame file loads, the temp copy's path is stored and
                                // the circuit takes the frame's _f2624_ and PageDivision,
                                // replacing the defaults set earlier.
                                circ._f2e2d_.file_name = proj._f4252_._f2e2d_.file_name = current_prj_file;

                                circ._f2e2d_ = proj._f4252_._f2e2d_;
                                circ._f2624_ = proj_frm._f2624_;
                                circ.PageDivision = proj_frm.PageDivision;


                            }
                        }
                    }

                    // try to align in frame (only if block pitch column is missing) => shift/expand to right
                    var border1 = circ._f2e2d_.CalcBorderMargin();
                    double border1_block_pitch = border1.Item1;
                    double border = border1_block_pitch;

                    // The horizontal offset is the block pitch margin plus 96, added after shift_x
                    // moves the left edge to 0.
                    border += 96;
                    double shift_x = -bbox.Left;
                    double component_block_pitch = 250;
                    // Centres the symbol on the page dimension picked by landscape: with 800,
                    // height 60 and top 100, shift_y = 400 - 30 - 100 = 270, placing the top at
                    // 370 and the centre at 400.
                    double shift_y = ((circ._f2624_.landscape ? circ._f2624_.WidthPx : circ._f2624_.HeightPx) / 2) - bbox.Height / 2 - bbox.Top;
                    if (bbox.Height > 100)
                        shift_y = ((circ._f2624_.landscape ? circ._f2624_.WidthPx : circ._f2624_.HeightPx)) - bbox.Height - bbox.Top - component_block_pitch;

                   
                    // Components move only when border is positive, and only those with layer
                    // above 0; layer 0 components keep their place.
                    if (border > 0)
                    {
                        foreach (FTComponent cmp in circ.Components)
                        {
                            if (cmp.GraphProps.layer > 0)
                            {
                                cmp.GraphProps.origin.X += shift_x + border;
                                cmp.GraphProps.origin.Y += shift_y;
                            }
                        }
                    }
                    circ._f2e2d_.is_inherited = true;
                }
                proj._f4252_._f4247_(circ);

                if (title != null)
                {
                    proj._f4252_.text = title;
                }

                // add current date for service symbols
                proj._f4252_._f422f_("~FrmAttDrawDate", DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString("00") + "-" + DateTime.Now.Day.ToString("00"), "");

                // calculate the part number designation and component id
                await AssignReferenceDesignations(circ, func, submodule, part_number, proj);

                proj.UpdateTextLinks(ftkb);
                int c_id = 1;
                // Circuit numbers start at 1 and count only circuits that are neither
                // IsVirtualObjects nor _f2d04_; the others are left unchanged here.
                foreach (FTCircuit circ1 in proj._f4252_)
                {
                    if (!circ1.IsVirtualObjects && !circ1._f2d04_) // not isometry or internal symbols
                    {
                        circ1.circuit_number = c_id++.ToString();
                    }
                }

                if (save_single_file)
                {
                    // we rebuild the project so clear the undo/redo grid
                    proj._f4295_();

                    XMLInOut xio = new XMLInOut(ftkb);
                    xio.program_name = AppName; // artnam
                    xio.file_version = remark; // remark
                    xio._f495c_(shead, proj, false, null);
                }
                // The temporary frame copy is removed whether or not the project was saved.
                if (current_prj_file != null)
                {
                    File.Delete(current_prj_file);
                }
                return (shead, circ, proj, error);
            }
            catch
            {

            }
            return (null, null, null, "An internal exception occurred.");
        }

        /// <summary>
        /// Returns SVG markup for the symbol drawn at scale times 10; the project returned by
        /// AssignReferenceDesignations is not used further here.
        /// </summary>
        public async Task<(string Str, string Error)> GenerateScaleableFdSymbolStream(string func, string submodule, string part_number, string symbol_name, string plan_type, string AppName, string remark, double scale)
        {
            try
            {
                if (!CheckT2R_())
                {
                    return (null, "Missing license!");
                }

                var cresult = await GenerateIdentCodeCircuit(func, submodule, part_number, symbol_name, plan_type);
                var clist = cresult.Item1;
                var user_part_number = cresult.Item2;
                var error = cresult.Item3;
                part_number = user_part_number;
                if (clist == null)
                {
                    return (null, error);
                }

                FTCircuit circ = new FTCircuit(null, clist);
                FTIdentCode._f3bf6_(circ);
                var proj = await AssignReferenceDesignations(circ, func, submodule, part_number);

                try
                {
                    var rect = circ.GetRealExtent();
                    // Components are moved so the extent starts at 0,0, and the extent is measured
                    // again for the size computation.
                    foreach (FTComponent cmp in circ.Components)
                    {
                        cmp.GraphProps.origin.X -= rect.X;
                        cmp.GraphProps.origin.Y -= rect.Y;
                    }
                    rect = circ.GetRealExtent();

                    double defScale = 10;
                    double thin_lw = 1f / defScale;

                    scale *= defScale;
                    var svg_scale = scale;

                    SharedResources.SVG = new StringBuilder();
                    SharedResources.ExportScaleX = thin_lw;
                    SharedResources.SVG.AppendLine("<?xml version=\"1.0\" standalone=\"no\" ?>");
                    SharedResources.SVG.AppendLine("<!-- Creator: " + AppName + " " + remark + " -->");
                    // Width and height are the extent times scale times ExportScaleX plus 10,
                    // truncated: with caller scale 2, scale becomes 20 and ExportScaleX is 0.1, so
                    // a 150-wide extent gives 150 * 2 + 10 = 310.
                    SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<svg width=\"{0:G}\" height=\"{1:G}\" version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", (int)(((rect.X + rect.Width) * scale * SharedResources.ExportScaleX) + defScale), (int)(((rect.Y + rect.Height) * scale * SharedResources.ExportScaleX) + defScale)));

                    var saved_svg_flag = SharedResources.OptionFlag7;
                    // OptionFlag7 is saved and set for the drawing below, then restored once
                    // drawing is done.
                    SharedResources.OptionFlag7 = true;
                    if (SharedResources.RenderContext == null)
                    {
                        SharedResources.RenderContext = new DisplayList();
                    }
                    // A 1000x100 bitmap is created only when neither a reference device nor a
                    // background image exists, so Graphics always has a surface to come from.
                    if (SharedResources.reference_device == null && SharedResources.BackgroundImage == null)
                        SharedResources.BackgroundImage = new Bitmap(1000, 100);

                    using (var graphics = SharedResources.reference_device == null ? Graphics.FromImage(SharedResources.BackgroundImage) : SharedResources.reference_device.CreateGraphics())
                    {
                        circ._f2dae_();
                        SharedResources.RenderContext.l_trans_x = SharedResources.RenderContext.l_text_scale = 1;
                        SharedResources.ZoomPercent = 100;
                        // svg_scale equals scale here, so ZoomFactor is 1 and the scaling is
                        // carried by zoom alone.
                        SharedResources.ZoomFactor = svg_scale / scale;
                        SharedResources.RenderContext.zoom = svg_scale;
                        circ._f2f37_(graphics, -1, new SizeD(0, 0), SharedResources.RenderContext.zoom, false, true, null);
                        if (SharedResources.RenderContext != null)
                            SharedResources.RenderContext.Clear(true);
                    }
                    SharedResources.OptionFlag7 = saved_svg_flag;
                    // RenderContext is cleared so the next call creates a fresh DisplayList.
                    SharedResources.RenderContext = null;

                    SharedResources.SVG.AppendLine("</svg>");
                    var str = SharedResources.SVG.ToString();
                    return (str, error);

                }
                catch
                {

                }
                finally
                {
                    // The shared builder is released on both success and failure, after the markup
                    // string has been taken.
                    SharedResources.SVG = null;
                }
            }
            catch
            {

            }
            return (null, "Internal exception occurred.");
        }

        /// <summary>
        /// Returns the material service's part number, or null when no service pair is available or
        /// any step throws.
        /// </summary>
        public async Task<string> GetPartNumberForFd(string func, string submodule)
        {
            try
            {
                string app_functionality_id = "YOUR_APP_FUNCTIONALITY_ID";
                // AttributeValueService is set up again on each call; the first resolver answers
                // only AppFunctionalityId, compared case-insensitively, and the second answers
                // null for every key.
                AttributeValueService.Initialize((svalue) =>
                    {
                        if (svalue.Equals("AppFunctionalityId", StringComparison.OrdinalIgnoreCase))
                            return app_functionality_id;
                        else
                            return null;
                    }, (svalue) =>
                    {
                        return null;
                    });

                if (_f3be2_ == null || _f3be3_ == null)
                {
                    var uurl = await AttributeValueService.GetAttributeAsync("MaterialInformationServiceProd").ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(uurl))
                    {
                        // The attribute value holds two parts separated by '|'; a value with no
                        // '|' leaves the cache empty and the method returns null, and parts past
                        // the second are ignored.
                        var splits = uurl.Split('|');
                        if (splits.Length > 1)
                        {
                            _f3be2_ = splits[0];
                            _f3be3_ = splits[1];
                        }
                    }
                }

                // Once both parts are cached the attribute is not queried again, but the material
                // service is initialized on every call.
                if (!string.IsNullOrWhiteSpace(_f3be2_) && !string.IsNullOrWhiteSpace(_f3be3_))
                {
                    MaterialInformationService.Initialize(_f3be2_, _f3be3_);

                    var str = await MaterialInformationService.GetPartNumberFor(func, submodule).ConfigureAwait(false);
                    return str;
                }
            }
            catch
            {

            }
            return null;
        }

    }

}
