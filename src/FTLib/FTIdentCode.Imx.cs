/*
 * Loads the lookup tables that FTIdent.IMX needs, asks it to build circuits for an ident code
 * pair, and turns those circuits into component lists. InitializeIMX opens each table through
 * _f13a4_, which reads a ".db" file either through the GetFileStreamAsync delegate or from
 * SharedResources.DatabasePath. It passes the tables, with the UTF-8 config text, to
 * FTIdent.IMX._f5716_. _f13ae_ creates the shared imx field on first use, sends caller and server
 * parameters, loads each returned circuit through a temporary file and stacks the circuits
 * vertically. _6aa1_ adds a label showing one chosen attribute of a component and fills in a
 * missing part number.
 */
using System;
using System.IO;
using System.IO.Compression;

using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.Caching;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace FTLib
{
    public partial class FTIdentCode
    {
        /// <summary>
        /// Every stream is disposed as soon as _f5716_ returns, so they are only readable during
        /// that call; a table that _f13a4_ could not open is passed as null.
        /// </summary>
        public async Task<FTIdent.IMX> InitializeIMX()
        {
            using (var circTypes = await _f13a4_("X_CIRCTYPES"))
            using (var class2Sym = await _f13a4_("X_CLASS2SYM"))
            using (var matId2Sym = await _f13a4_("X_MATID2SYM"))
            using (var obj2Main = await _f13a4_("X_OBJ2MAIN"))
            using (var sym2Conn = await _f13a4_("X_SYM2CONN"))
            using (var dock = await _f13a4_("X_DOCK"))
            using (var imxParts = await _f13a4_("X_IMXPARTS"))
            using (var symGroups = await _f13a4_("X_SYMGROUPS"))
            using (var config = new MemoryStream(Encoding.UTF8.GetBytes(_f134e_())))
            using (var partNumberMapping = await _f13a4_("X_PART_NUMBER_MAPPING"))
                return FTIdent.IMX._f5716_(circTypes, class2Sym, matId2Sym, obj2Main, sym2Conn, dock, imxParts, symGroups, config, partNumberMapping);
        }
        /// <summary>
        /// The extension is replaced, so "X_DOCK" becomes "X_DOCK.db". When GetFileStreamAsync is
        /// set, the disk is never consulted. A missing file or any exception yields null rather
        /// than an error.
        /// </summary>
        public async Task<Stream> _f13a4_(string file)
        {
            try
            {
                if (GetFileStreamAsync != null)
                    return await GetFileStreamAsync(Path.ChangeExtension(file, "db"));
                var path = Path.ChangeExtension(Path.Combine(SharedResources.DatabasePath, file), "db");
                if (File.Exists(path))
                {
                    // The bytes from XMLInOut._f4779_ are wrapped in a MemoryStream, so the caller
                    // gets a seekable stream that holds no file handle.
                    var data = XMLInOut._f4779_(path);
                    return new MemoryStream(data);
                }
                else path = null;
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Returns the circuits keyed by circuit name together with a message, which is empty on
        /// success. Any exception is swallowed and gives (null, null).
        /// </summary>
        public async Task<(Dictionary<string, FTCircuit.ComponentList<FTComponent>>, string)> _f13ae_(string _f13b0_, string _f13b1_, string part_number)
        {
            string message = "";
            _f13a5_();
            var circuits = new Dictionary<string, FTCircuit.ComponentList<FTComponent>>();
            // The working directory is saved here and restored in the finally block, so any change
            // made by the calls below does not outlast this method.
            var current_dir = Directory.GetCurrentDirectory();
            try
            {
                // The IMX instance is built once and then reused by later calls through the imx
                // field.
                if (imx == null)
                    imx = await InitializeIMX();
                var parameters = new Dictionary<string, string>();
                parameters["caller-name"] = AppName;
                parameters["caller-version"] = appVersion;
                parameters["db-version"] = SharedResources.StatusText;
                // When no part number is given, it is looked up from the two ident codes before
                // the request is sent.
                if (string.IsNullOrEmpty(part_number))
                    part_number = await GetMISPartNumber(_f13b0_, _f13b1_).ConfigureAwait(false);
                parameters["part-number"] = part_number;
                parameters["server-url"] = _f3be4_;
                parameters["api-key"] = _f3be5_;

                FTCircuit.ComponentList<FTComponent> allComponents = null;
                FTIdent.IMX._c320_ cs = null;
                // Null ident codes are sent as empty strings.
                cs = await imx.CreateCircuitAsync(_f13b0_ ?? "", _f13b1_ ?? "", _f3bd7_, default(CancellationToken), parameters);
                var circuitFiles = new Dictionary<string, string>();
                var notAvailable = false;
                if (cs != null && cs.Error == FTIdent.IMX._f571f_._e31e9_ && cs.Circuits != null)
                {
                    var rect = new RectangleD();
                    // y is the bottom of the last placed circuit. Each circuit is drawn 144 units
                    // below it, so the first one starts at 144 and the next at rect.Bottom + 144.
                    double y = 0;
                    foreach (var pp in cs.Circuits)
                    {
                        var circuitName = pp.Item1;
                        // The temporary file is named after the circuit, for example "A1" becomes
                        // "A1.circ" in the temp folder.
                        circuitFiles[circuitName] = Path.Combine(Path.GetTempPath(), circuitName + ".circ");
                        pp.Item5.Save(circuitFiles[circuitName]);
                        if (allComponents == null)
                            allComponents = new FTCircuit.ComponentList<FTComponent>();
                        var components = _f13aa_(ftkb, sym_lib_graphics, circuitFiles[circuitName], pp.Item1, pp.Item2, pp.Item3, pp.Item4, y + 144, out rect);
                        // A circuit that yields no components is skipped, which leaves its
                        // temporary file in place and does not move y.
                        if (components != null && components.Count > 0)
                        {
                            allComponents.AddRange(components);
                            // If a circuit name repeats, its components are appended to the
                            // existing list instead of replacing it.
                            if (!circuits.ContainsKey(circuitName))
                                circuits.Add(circuitName, new FTCircuit.ComponentList<FTComponent>());
                            circuits[circuitName].AddRange(components);
                            try { File.Delete(circuitFiles[circuitName]); }
                            catch {; }
                            y = rect.Bottom;
                        }
                    }
                    // allComponents is still null here when cs.Circuits is empty.
                    _f13a9_(allComponents);
                }
                else if (cs.Error == FTIdent.IMX._f571f_._e31e8_ || cs.Error == FTIdent.IMX._f571f_._e31e0_)
                    notAvailable = true;
                else if (!string.IsNullOrEmpty(cs._f5720_))
                    message = cs._f5720_;
                return (circuits, message);
            }
            catch {; }
            finally
            {
                Directory.SetCurrentDirectory(current_dir);
            }
            return (null, null);
        }
        /// <summary>
        /// Each failure inside is swallowed, so a partial update can remain. For example, a
        /// repeated attrib_name in desc makes Dictionary.Add throw and ends the method before any
        /// change is made.
        /// </summary>
        public async Task _6aa1_(FTIdent.IMX._c320_ cs, FTCircuit.ComponentList<FTComponent> _fd40_, int layer, FTComponent comp, string _f1e16_, string lang, List<FTCircuit.AttributeDisplay> desc = null)
        {
            try
            {
                Dictionary<string, FTCircuit.AttributeDisplay> shown = new Dictionary<string, FTCircuit.AttributeDisplay>();
                if (desc != null)
                    foreach (var d in desc)
                        if (d.show && !d.is_user_attrib)
                            shown.Add(d.attrib_name, d);
                var attrName = _f1e16_;
                var identValue = comp.DKI.GetAttributeValue(FTConst.DKIIdentCode1);
                // A non-empty ident code 1 is copied into the type attribute first, so the type
                // attribute is what the fallback chain below finds if the requested attribute is
                // absent.
                if (!string.IsNullOrEmpty(identValue))
                    comp.DKI.SetAttribute(FTConst.DKIType, SharedResources.TransDoc(FTConst.DKIType, lang), identValue, comp.DKI.GetAttributeComment(FTConst.DKIType));
                // Fallback order: the requested attribute, then type, then ident code 2, then
                // ident code 1. Part number is used last, and also when the attribute found so far
                // has an empty value. attrName tracks the name actually used, and it goes into the
                // label text.
                var attr = comp.DKI.GetAttribute(attrName);
                if (attr == null)
                    attr = comp.DKI.GetAttribute(attrName = FTConst.DKIType);
                if (attr == null)
                    attr = comp.DKI.GetAttribute(attrName = FTConst.DKIIdentCode2);
                if (attr == null)
                    attr = comp.DKI.GetAttribute(attrName = FTConst.DKIIdentCode1);
                if (attr == null || attr.value == null || attr.value.Length < 1)
                    attr = comp.DKI.GetAttribute(attrName = FTConst.DKIPartNumber);
                if (attr != null)
                {
                    var rpno = new FTComponent(FTObject.ObjectType.Text, null, true);
                    var fthAlign = FTComponent.ComponentGraphics._f3550_.Top;
                    var ftvAlign = FTComponent.ComponentGraphics._f354f_.Center;
                    rpno.GraphProps.origin = comp._f382d_();
                    rpno.GraphProps.extent.Width = 10;
                    rpno.GraphProps.extent.Height = 10f;
                    rpno.GraphProps.layer = layer;
                    rpno.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
                    string[] text = { comp.designation + "." + attrName };
                    double offset = 0;
                    // When the origin's Y is less than the Top of the component's bounds, the
                    // label is bottom-aligned and moved 10 up. Otherwise it is moved 20 down.
                    if (rpno.GraphProps.origin.Y < comp.GraphProps._f357b_().Top)
                    {
                        fthAlign = FTComponent.ComponentGraphics._f3550_.Bottom;
                        rpno.GraphProps.origin.Y -= 10;
                    }
                    else
                    {
                        offset = 20;
                        rpno.GraphProps.origin.Y += offset;
                    }
                    rpno.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(text, FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18e_, 0, Color.Black, ftvAlign, fthAlign, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                    rpno.GraphProps.text_box.attributeIds = new long[] { attr.ID };
                    _fd40_.Add(rpno);
                    attr.text_component = rpno;
                    rpno.parent_object = comp;
                }
                // An existing part number is never replaced.
                if (string.IsNullOrEmpty(comp.DKI.part_nr))
                {
                    var ident1 = comp.DKI.GetAttributeValue(FTConst.DKIIdentCode1);
                    var ident2 = comp.DKI.GetAttributeValue(FTConst.DKIIdentCode2);
                    string partNumber = "";
                    string altPartNumber = "";
                    if (attr != null)
                    {
                        partNumber = await GetMISPartNumber(ident1, ident2);
                        // altPartNumber is always empty here, so this retry runs whenever the
                        // lookup by ident codes found nothing, and it then uses the label
                        // attribute's value.
                        if (string.IsNullOrEmpty(partNumber) && string.IsNullOrEmpty(altPartNumber))
                            partNumber = await GetMISPartNumber(attr.value, "");
                    }
                    if (!string.IsNullOrEmpty(partNumber))
                    {
                        comp.DKI.part_nr = partNumber;
                        var dbEntry = _f1e08_(partNumber);
                        if (dbEntry != null)
                        {
                            // The ident overrides are written to a clone, so the entry returned by
                            // _f1e08_ is not changed.
                            dbEntry = dbEntry.Clone();
                            if (!string.IsNullOrEmpty(ident1))
                                dbEntry.ident1 = ident1;
                            if (!string.IsNullOrEmpty(ident2))
                                dbEntry.ident2 = ident2;
                            comp._f3448_(dbEntry, lang, false);
                        }
                    }
                }
            }
            catch {; }
        }
    }
}
