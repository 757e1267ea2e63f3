using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace FTLib
{

    // Class containing methods related to FT Ident symbol block creation - used to parse ASCII formated codes into Circuit
    public partial class FTIdentCode
    {

        // Create set of Schematic components from their symbol designation print listing
        public FTCircuit.ComponentList<FTComponent> CreateSymbolSet(string symbol_list, bool set_used_layer_debug, out string warnings)
        {
            // Assigned before the try so that every return path, including the null returns, hands
            // back a defined string; each unresolved symbol later appends one line ending in
            // Environment.NewLine.
            warnings = "";
            // Every exception anywhere in the parse is swallowed by the catch at the end, so the
            // caller receives null and loses any components placed so far, but keeps whatever
            // warnings were appended before the failure.
            try
            {
                // A null or empty listing skips all work and falls through to the final return
                // null.
                if (!string.IsNullOrEmpty(symbol_list))
                {
                    // Sizes all per-slot arrays; slot indexes grow by each entry's count, so a row
                    // whose slots pass 1000 throws IndexOutOfRangeException, which the outer catch
                    // turns into a null result.
                    const int max_symbols = 1000;
                    // Accumulates the components of every entry, every attached symbol and every
                    // grouping composite across all rows and passes; this list is what the method
                    // returns.
                    FTCircuit.ComponentList<FTComponent> symbol_set = new FTCircuit.ComponentList<FTComponent>();
                    // Collects the name of each layer kept from a .sym file, each followed by ",
                    // ", only when set_used_layer_debug is true; it is stored later as a "Layers"
                    // attribute on the selected result.
                    StringBuilder layers = new StringBuilder();

                    // list lines: row:symbol#count{layers}[connector:symbol:side, ...] ...
                    // "__" continues the previous symbol
                    // first connector of an attached symbol is its fixed point
                    string[] key_list = symbol_list.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    // symbols are placed according to their row designation
                    // positions are cumulative
                    double[] r_x = new double[max_symbols];
                    // r_x and r_y are the mode-0 placement point of each slot; mode-0 rows also
                    // fill c_x (bottom y cursor read and grown by positive modes), c_y (top y
                    // cursor read and lowered by negative modes), l_y (x cursor advanced by
                    // unmatched positive-mode entries) and l_x (x anchor for negative modes).
                    // Slots never written stay 0.
                    double[] r_y = new double[max_symbols];
                    double[] c_x = new double[max_symbols];
                    double[] c_y = new double[max_symbols];
                    double[] l_x = new double[max_symbols];
                    double[] l_y = new double[max_symbols];

                    // Symbol intrinsic connector position dictionaries [ s# ]
                    Dictionary<string, double>[] r_d = new Dictionary<string, double>[max_symbols];
                    // Paired with r_d: for a slot, r_d maps a mechanical connector designation to
                    // its absolute X and b_d to its absolute Y, both written by mode-0 rows and
                    // read by positive-mode rows to put a symbol under the matching designation.
                    Dictionary<string, double>[] b_d = new Dictionary<string, double>[max_symbols];

                    // Cross-reference connector positions on adjacent symbols
                    Dictionary<string, PointD> cross_d = new Dictionary<string, PointD>();

                    // Pass index: the do-while at the end runs passes 0 to 4. This guarantees that
                    // all non-negative rows are laid out before any negative row, which reads l_x,
                    // c_y and cross_d entries written earlier.
                    int i = 0;
                    do
                    {

                        // consume body entries
                        foreach (string key in key_list)
                        {
                            // first pass ignores entries starting with '-'
                            if (i == 0 && key.StartsWith("-")) continue;

                            // later passes only take their own entries
                            if (i == 1 && !key.StartsWith("-1")) continue;

                            // Passes 2 to 4 likewise take only lines starting with "-2", "-3" and
                            // "-4". A line such as "-12:" also starts with "-1", so pass 1 takes
                            // it, and a line starting with '-' followed by anything else is never
                            // read.
                            if (i == 2 && !key.StartsWith("-2")) continue;

                            if (i == 3 && !key.StartsWith("-3")) continue;

                            if (i == 4 && !key.StartsWith("-4")) continue;

                            // parse symbol spec
                            int rc_sep = key.IndexOf(':');
                            // Requires at least one character before the first colon; a line
                            // without a colon, or starting with one, is skipped without a warning.
                            if (rc_sep > 0)
                            {
                                // Splits at the first colon only, so any later colons inside
                                // connector specs stay in the remainder.
                                string[] r_c_spec = new string[] { key.Substring(0, rc_sep), key.Substring(rc_sep + 1) };
                                int mode;
                                // The prefix becomes the row mode, for example "2:..." gives mode
                                // 2; a prefix that is not an integer skips the whole line.
                                if (r_c_spec.Length == 2 && (int.TryParse(r_c_spec[0], out mode)))
                                {
                                    // Entries are separated by spaces or tabs, so a layer or
                                    // connector list written with spaces is broken into separate
                                    // entries and its pieces are handled on their own.
                                    string[] symbol_entry = r_c_spec[1].Split("\t ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                                    // iterate though symbols in row
                                    int symbol_num = 0, symbol_count = 0;
                                    foreach (string sym_entry in symbol_entry)
                                    {
                                        // follow up symbol half: __
                                        if (mode != 0 && sym_entry.StartsWith("__"))
                                        {
                                            // keep track of symbol half status continuation
                                            if ((--symbol_count) < 1) symbol_num++;
                                            continue;
                                        }

                                        // Separates the designation from the rest; an entry with
                                        // no '#' or with more than one produces neither a symbol
                                        // nor a slot advance.
                                        string[] short_symbol = sym_entry.Split(new char[] { '#' });

                                        // retrieve symbol connectors
                                        string[] connector_entry = null;
                                        // Only an exact designation#rest split is processed
                                        // further; other entries are silently dropped.
                                        if (short_symbol.Length == 2)
                                        {
                                            // strip connector entries, keep it for later
                                            string[] body_of_symbol = short_symbol[1].Split(new char[] { '[' });
                                            // The connector list is taken only when there is
                                            // exactly one '['. Because it is stripped before the
                                            // braces are read, a layer list has to come before the
                                            // '['.
                                            if (body_of_symbol.Length == 2)
                                            {
                                                short_symbol[1] = body_of_symbol[0];
                                                // Drops trailing ']' characters and splits on
                                                // commas, each piece expected as
                                                // connector:symbol:side, for example "P1:S:R".
                                                connector_entry = body_of_symbol[1].TrimEnd(new char[] { ']' }).Split(new char[] { ',' });
                                            }

                                            // look at optional symbol layer spec list: {"layer1","layer2";"layer3"}
                                            Dictionary<string, bool> activated_symbol_layer_list = new Dictionary<string, bool>();
                                            // Text after '{' is the layer list, for example
                                            // "X#2{Base;Ports}" leaves the count text "2" and the
                                            // layer names "base" and "ports".
                                            if (short_symbol[1].Contains("{"))
                                            {
                                                string[] symbol_total_name = short_symbol[1].Split(new char[] { '{' });
                                                short_symbol[1] = symbol_total_name[0];
                                                if (short_symbol.Length > 1)
                                                {
                                                    // Layer names may be separated by ';', ',', space or
                                                    // tab; the closing brace is trimmed first.
                                                    string[] symbol_layer_ident_list = symbol_total_name[1].TrimEnd(new char[] { '}' }).Split(";, \t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                                    if (symbol_layer_ident_list.Length != 0)
                                                    {
                                                        foreach (string lid in symbol_layer_ident_list)
                                                        {
                                                            string layer_name = lid.Trim("'\" \t".ToCharArray()).ToLower();
                                                            // Repeated layer names are stored once.
                                                            if (!activated_symbol_layer_list.ContainsKey(layer_name))
                                                            {
                                                                activated_symbol_layer_list.Add(layer_name, true);
                                                            };
                                                        };
                                                    };
                                                };
                                            };

                                            // symbol count
                                            if (int.TryParse(short_symbol[1], out symbol_count))
                                            {

                                                // at least one symbol
                                                if (symbol_count < 1) symbol_count = 1;

                                                // instantiate from symbol file or built-in code
                                                string symbol_designation = short_symbol[0];
                                                // An entry starting with '#' has an empty
                                                // designation; it creates nothing, adds no warning
                                                // and does not advance symbol_num.
                                                if (!string.IsNullOrEmpty(symbol_designation))
                                                {
                                                    FTCircuit symbol = null;
                                                    // A symbol file is read only when the entry lists at
                                                    // least one layer; without a layer list the entry
                                                    // goes straight to CreateBuiltInSymbol.
                                                    if (symbol == null && (activated_symbol_layer_list.Count > 0))
                                                    {
                                                        // Default location is the "sym" folder under
                                                        // SharedResources.inst_path, named after the
                                                        // designation with a ".sym" extension.
                                                        string symfile = Path.Combine(SharedResources.inst_path, "sym\\" + symbol_designation + ".sym");
                                                        // When GetFileStreamAsync is set, the file comes
                                                        // from that delegate instead: the call blocks on
                                                        // Task.Result, and the stream is written to a
                                                        // temporary file whose path replaces the default
                                                        // one.
                                                        if (GetFileStreamAsync != null) { Task<Stream> cs_t = GetFileStreamAsync(symbol_designation + ".sym"); Stream fstream = cs_t.Result; symfile = SaveStreamToTempFile(fstream, "sym"); }
                                                        // A file that does not exist leaves symbol null, so
                                                        // the built-in lookup is tried next.
                                                        if (File.Exists(symfile))
                                                        {
                                                            // Imports the file into a circuit using ftkb.
                                                            XMLInOut sym_io = new XMLInOut(ftkb);
                                                            symbol = sym_io.Import_FT2(symfile, null);
                                                            // The temporary copy is removed only in the delegate
                                                            // case; a file under the install path is left in
                                                            // place.
                                                            if (GetFileStreamAsync != null) File.Delete(symfile);

                                                            // flip off all layers except specified list
                                                            if (symbol != null && symbol.Components != null && symbol.Components.Count == 1)
                                                            {
                                                                // Layer reduction is applied only when the import
                                                                // produced exactly one component; an import with
                                                                // several components is placed as loaded, with all
                                                                // its layers.
                                                                symbol.SetBasicUnit(1d, false);
                                                                symbol = _f3bf7_(symbol);
                                                                // The single imported component whose layers are
                                                                // filtered and which is then replaced by a clone.
                                                                FTComponent sym_c = symbol.Components[0];

                                                                // add stencil designation text, apply saved specification
                                                                try
                                                                {
                                                                    // When SharedResources.SymbolSpecification has an
                                                                    // entry for this designation, it names the component
                                                                    // and, for a designating system other than None,
                                                                    // marks it as a blueprint object and copies the
                                                                    // specification's designation into both designation
                                                                    // and cm_id. Any exception here is ignored and
                                                                    // placement goes on.
                                                                    if (SharedResources.SymbolSpecification != null && SharedResources.SymbolSpecification.ContainsKey(symbol_designation))
                                                                    {
                                                                        SymbolSpec _s_spec = SharedResources.SymbolSpecification[symbol_designation];
                                                                        FTComponent.DesignatingSystem des_type = _s_spec.designating_system;
                                                                        sym_c.DKI.sym_name = symbol_designation;
                                                                        // designation and cm_id receive the same value in
                                                                        // one chained assignment.
                                                                        if (des_type != FTComponent.DesignatingSystem.None) { sym_c._f340c_.designating_system = des_type; sym_c._f340c_.blueprint_object = true; sym_c.designation = sym_c._f340c_.cm_id = _s_spec.designation; }
                                                                    };
                                                                }
                                                                catch { }

                                                                // remove extra layers
                                                                List<FTComponent.ComponentGraphics.GraphicsLayer> used_layers = new List<FTComponent.ComponentGraphics.GraphicsLayer>();
                                                                // Keeps, in file order, only the layers whose
                                                                // lower-cased name was listed, and forces them
                                                                // visible; unlisted layers are not carried into the
                                                                // clone. If no name matches, the clone ends up with
                                                                // an empty layer array.
                                                                foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in sym_c.GraphProps.Layers)
                                                                {
                                                                    // Lower-cases the file layer name to compare it with
                                                                    // the lower-cased names from the braces.
                                                                    if (activated_symbol_layer_list.ContainsKey(layer.name.ToLower()))
                                                                    {
                                                                        if (!layer.visible) layer.visible = true;
                                                                        used_layers.Add(layer);
                                                                        if (set_used_layer_debug) layers.Append(layer.name + ", ");
                                                                    }
                                                                }

                                                                // clone and replace single symbol with specified layers
                                                                FTComponent loc_symbol = sym_c.Clone(false, false, false);
                                                                loc_symbol.GraphProps.Layers = used_layers.ToArray();
                                                                symbol.Components.Clear();
                                                                loc_symbol._f3812_(true, false, true);
                                                                symbol.Components.Add(loc_symbol);

                                                                // try to add symbol internal wires and text, not very robust
                                                                try { symbol.Components.AddRange(loc_symbol._f380e_(true, symbol._fea7_, ftkb, null)); } catch { }
                                                            };
                                                        };
                                                    }

                                                    // try built-in code symbol
                                                    if (symbol == null) symbol = CreateBuiltInSymbol(symbol_designation);

                                                    // symbol found, place it
                                                    if (symbol != null)
                                                    {
                                                        // The placed unit is a fresh clone of the whole
                                                        // circuit, so repeated entries of the same
                                                        // designation never share component objects.
                                                        FTCircuit.ComponentList<FTComponent> comp_set = symbol.Clone(true, true, true);
                                                        symbol_set.AddRange(comp_set);

                                                        // count components and designations
                                                        int snum = 0, dnum = 0;
                                                        foreach (var co in comp_set)
                                                        {
                                                            if (co.ObjType == FTObject.ObjectType.Component && co.parent_object == null)
                                                            {
                                                                snum++;
                                                                if (!string.IsNullOrEmpty(co.designation)) dnum++;
                                                            };
                                                        };

                                                        // connect composite with intrinsic connector
                                                        try
                                                        {
                                                            // Each connector spec attaches another built-in
                                                            // symbol to a named connector of this entry; the
                                                            // whole block's exceptions are ignored, which ends
                                                            // attachment for this entry at the failing spec.
                                                            if (connector_entry != null && connector_entry.Length > 0)
                                                            {
                                                                foreach (string c_self in connector_entry)
                                                                {
                                                                    // Specs without exactly three colon-separated parts
                                                                    // are skipped without a warning.
                                                                    string[] con_entry = c_self.Split(new char[] { ':' });
                                                                    if (con_entry.Length == 3)
                                                                    {
                                                                        // c_name is compared against each connector's
                                                                        // _f2d74_ value, s_name names the symbol to attach,
                                                                        // and c_pos is one of "R", "L", "B" or "T".
                                                                        string c_name = con_entry[0];
                                                                        string s_name = con_entry[1];
                                                                        string c_pos = con_entry[2];

                                                                        // get connection symbol
                                                                        FTCircuit con_symbol = CreateBuiltInSymbol(s_name);
                                                                        // A name starting with "0099" that has no built-in
                                                                        // symbol is retried without those four characters.
                                                                        if (con_symbol == null && s_name.StartsWith("0099"))
                                                                        {
                                                                            s_name = s_name.Substring(4);
                                                                            con_symbol = CreateBuiltInSymbol(s_name);
                                                                        };
                                                                        con_symbol = CreateBuiltInSymbol(s_name);

                                                                        // clone symbol, find riser connector, look for near enough top/bottom connector
                                                                        if (con_symbol != null)
                                                                        {
                                                                            // Set once an attachment is placed; it breaks all
                                                                            // three enclosing loops, so a connector spec
                                                                            // attaches at most once, to the first matching
                                                                            // connector found.
                                                                            bool found_connection = false;
                                                                            // Walks every component of this entry, including
                                                                            // attachments made by earlier specs, looking for a
                                                                            // connector whose _f2d74_ equals c_name.
                                                                            foreach (FTComponent cc in comp_set)
                                                                            {
                                                                                foreach (FTConnector cb in cc.GetAllConnectors())
                                                                                {
                                                                                    if (cb._f2d74_ == c_name)
                                                                                    {
                                                                                        // Each attachment gets its own clone of the
                                                                                        // connection symbol.
                                                                                        FTCircuit.ComponentList<FTComponent> con_sym_clone = con_symbol.Clone(true, true, true);

                                                                                        // rotate for connection
                                                                                        foreach (FTComponent cs in con_sym_clone)
                                                                                        {
                                                                                            // Rotates the clone about the host component's
                                                                                            // center: 180 degrees for "L", 270 for "B", 90 for
                                                                                            // "T"; "R" keeps the symbol unrotated.
                                                                                            if (c_pos == "L") cs._f3824_(180, cc.GraphProps.center.X, cc.GraphProps.center.Y, true);
                                                                                            if (c_pos == "B") cs._f3824_(270, cc.GraphProps.center.X, cc.GraphProps.center.Y, true);
                                                                                            if (c_pos == "T") cs._f3824_(90, cc.GraphProps.center.X, cc.GraphProps.center.Y, true);
                                                                                        };

                                                                                        // find fixed point
                                                                                        FTConnector fixed_point_connector = null;
                                                                                        // Extremes used to pick, among connectors of
                                                                                        // multi-connector parts, the one on the side facing
                                                                                        // the host.
                                                                                        double min_x = double.MaxValue;
                                                                                        double max_x = double.MinValue;
                                                                                        double min_y = double.MaxValue;
                                                                                        double max_y = double.MinValue;
                                                                                        foreach (FTComponent fs in con_sym_clone)
                                                                                        {
                                                                                            foreach (FTConnector ff in fs.GetAllConnectors())
                                                                                            {
                                                                                                // A component with a single connector takes that
                                                                                                // connector as its fixed point without any
                                                                                                // comparison.
                                                                                                if (fs.connector_count == 1)
                                                                                                {
                                                                                                    fixed_point_connector = ff;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // The connector offset is rotated by the component's
                                                                                                    // rotation so that the side comparisons below use
                                                                                                    // rotated coordinates.
                                                                                                    PointD cf = ff.GraphProps._f3997_; cf.RotateAt(new PointD(), fs.GraphProps.rotation);
                                                                                                    // "R" keeps the smallest rotated X, "L" the largest
                                                                                                    // X, "B" the smallest Y and "T" the largest Y.
                                                                                                    if (c_pos == "R" && cf.X < min_x) { min_x = cf.X; fixed_point_connector = ff; }
                                                                                                    if (c_pos == "L" && cf.X > max_x) { max_x = cf.X; fixed_point_connector = ff; }
                                                                                                    if (c_pos == "B" && cf.Y < min_y) { min_y = cf.Y; fixed_point_connector = ff; }
                                                                                                    if (c_pos == "T" && cf.Y > max_y) { max_y = cf.Y; fixed_point_connector = ff; }
                                                                                                }
                                                                                            }

                                                                                            // position symbol component
                                                                                            if (fixed_point_connector != null)
                                                                                            {
                                                                                                // Once a fixed point exists, the whole clone goes
                                                                                                // into symbol_set and comp_set, so it is grouped
                                                                                                // with the host, counted into snum and left out of
                                                                                                // the footprint through designation_id.
                                                                                                found_connection = true;
                                                                                                symbol_set.AddRange(con_sym_clone);
                                                                                                comp_set.AddRange(con_sym_clone);
                                                                                                // Moves the clone so that its fixed point lands on
                                                                                                // the host connector, for example host connector at
                                                                                                // (200,50) and fixed point at (10,20) give an offset
                                                                                                // of (190,30).
                                                                                                PointD offset = new PointD(cb.Center.X - fixed_point_connector.Center.X, cb.Center.Y - fixed_point_connector.Center.Y);
                                                                                                fs._f340c_.designation_id = cc.ID;
                                                                                                fs._f340c_.blueprint_object = true;
                                                                                                if (string.IsNullOrEmpty(fs._f340c_.cm_id)) fs._f340c_.cm_id = "?";
                                                                                                foreach (FTComponent slc in con_sym_clone)
                                                                                                {
                                                                                                    // Attached parts are not selectable on their own,
                                                                                                    // and each one adds to snum, so even a single host
                                                                                                    // with one attachment ends up grouped in a
                                                                                                    // composite.
                                                                                                    slc.Selectable = false;
                                                                                                    slc.GraphProps.origin.Offset(offset);
                                                                                                    snum++;
                                                                                                };
                                                                                                break;
                                                                                            };
                                                                                            if (found_connection) break;
                                                                                        };
                                                                                    };
                                                                                    if (found_connection) break;
                                                                                };
                                                                                if (found_connection) break;
                                                                            };
                                                                            // Reached when no connector carries that name or no
                                                                            // fixed point was found; the entry is still placed
                                                                            // without the attachment.
                                                                            if (!found_connection) warnings += "Unable to assign symbol: " + symbol_designation + " " + c_self + Environment.NewLine;
                                                                        }
                                                                        else
                                                                        {
                                                                            warnings += "Missing symbol: " + s_name + Environment.NewLine;
                                                                        }
                                                                    };
                                                                }
                                                            };
                                                        }
                                                        catch { };

                                                        // create dummy composite, to keep symbol composition together
                                                        FTComponent comp = snum < 2 ? comp_set[0] : new FTComponent(FTObject.ObjectType.Composite)
                                                        {
                                                            _f388a_ = new FTCircuit.ComponentList<FTComponent>(comp_set.Count, comp_set._fea7_)
                                                        };
                                                        // With two or more top-level parts, a new composite
                                                        // collects every ungrouped top-level component
                                                        // together with what _f3450_ returns for it; with
                                                        // fewer, comp is simply comp_set[0].
                                                        if (snum >= 2)
                                                        {
                                                            foreach (FTComponent c in comp_set)
                                                            {
                                                                if (c.parent_object == null && c.GroupParent == null)
                                                                {
                                                                    // The component itself is appended after the list
                                                                    // returned for it.
                                                                    FTCircuit.ComponentList<FTComponent> fan_com = c._f3450_();
                                                                    fan_com.Add(c);
                                                                    comp._f388a_.AddRange(fan_com);
                                                                }
                                                            }

                                                            // configure composite
                                                            symbol_set.Add(comp);
                                                            // The composite is added to the result before these
                                                            // two calls run on the list and on the composite, in
                                                            // this order.
                                                            FTCircuit._f3212_(symbol_set);
                                                            comp._f38bf_();
                                                        };
                                                        // Records the entry's designation on the unit that
                                                        // is positioned.
                                                        comp.DKI.sym_name = symbol_designation;

                                                        // look for best left/right positioning fit
                                                        double symbol_x_L = comp.GraphProps.origin.X + comp.GraphProps.extent.Width + 100;
                                                        // Start values lie outside the extent, with X_L 100
                                                        // right of it and X_R 100 left of it, so the first
                                                        // qualifying connector replaces both; afterwards X_L
                                                        // and X_R are the leftmost and rightmost connector
                                                        // X, and Y_B and Y_T the smallest and largest Y.
                                                        // With no qualifying connector they stay crossed and
                                                        // comp_width becomes negative.
                                                        double symbol_x_R = comp.GraphProps.origin.X - 100;
                                                        double symbol_y_B = comp.GraphProps.origin.Y + comp.GraphProps.extent.Height + 100;
                                                        double symbol_y_T = comp.GraphProps.origin.Y - 100;
                                                        // These also start at the far values and only
                                                        // decrease: x_l becomes the leftmost top-side
                                                        // connector on the top connector row, x_r the
                                                        // leftmost bottom-side connector on the bottom row,
                                                        // y_b the smallest Y of left-side connectors and y_t
                                                        // the smallest Y of right-side connectors.
                                                        double symbol_x_l = symbol_x_L;
                                                        double symbol_x_r = symbol_x_L;
                                                        double symbol_y_b = symbol_y_B;
                                                        double symbol_y_t = symbol_y_B;
                                                        double s_y_t = 10000, s_y_b = -10000;

                                                        // Components carrying a designation_id, meaning
                                                        // attachments, are left out so they do not widen the
                                                        // row bounds.
                                                        foreach (FTComponent c in comp_set)
                                                        {
                                                            if (c._f340c_.designation_id > 0) continue;
                                                            foreach (FTConnector f in c.GetAllConnectors())
                                                            {
                                                                if (f.Center.Y < s_y_t) s_y_t = f.Center.Y;
                                                                if (f.Center.Y > s_y_b) s_y_b = f.Center.Y;
                                                            };
                                                        }

                                                        // iterate over intrinsic symbol connectors, skip riser connectors
                                                        foreach (FTComponent c in comp_set)
                                                        {
                                                            // Grouped parts with fewer than two connectors are
                                                            // skipped when measuring.
                                                            if ((c.connector_count < 2) && (c.GroupParent != null)) continue;

                                                            // ignore attached symbols
                                                            if (c._f340c_.designation_id > 0) continue;

                                                            SizeD ext = c.GraphProps.extent;
                                                            // Default tolerance for classifying a connector's
                                                            // side; it is raised to 8 when the component has no
                                                            // left connector or no right connector, and the
                                                            // wider value is used only to reclassify connectors
                                                            // first reported as Center.
                                                            double left_space = 5;

                                                            // check symbol connectors are sane? fully left-right connected?
                                                            bool soft_left = false;
                                                            bool soft_right = false;
                                                            foreach (FTConnector f in c.GetAllConnectors())
                                                            {
                                                                // A component counts as left-right connected once
                                                                // one connector classifies as Left and another as
                                                                // Right.
                                                                FTConnector.Pos p = f._f39c9_(true, true);
                                                                if (p == FTConnector.Pos.Left)
                                                                    soft_left = true;
                                                                else if (p == FTConnector.Pos.Right)
                                                                    soft_right = true;
                                                                if (soft_left && soft_right) break;
                                                            };

                                                            // where not left-right, widen the tolerance
                                                            if (!soft_left || !soft_right) left_space = 8;

                                                            // loop once for each connector
                                                            foreach (FTConnector f in c.GetAllConnectors())
                                                            {
                                                                // mechanical connectors count only when named ...R or ...L
                                                                bool mech_stick = false;
                                                                // Mechanical connectors take part only when their
                                                                // _f2d74_ name ends in "R" or "L".
                                                                if (f.domain == FTObject.Domain.Mechanical && !string.IsNullOrEmpty(f._f2d74_))
                                                                {
                                                                    if (f._f2d74_.EndsWith("R")) mech_stick = true;
                                                                    if (f._f2d74_.EndsWith("L")) mech_stick = true;
                                                                };
                                                                // Only pneumatic and hydraulic connectors and these
                                                                // mechanical ones shape the footprint; every other
                                                                // connector is ignored.
                                                                if (f.domain != FTObject.Domain.Pneumatic && f.domain != FTObject.Domain.Hydraulic && !mech_stick) continue;

                                                                FTConnector.Pos p2 = f._f39c9_(true, true);
                                                                // A Center result is retried with the wider
                                                                // tolerance when the component lacks a left or right
                                                                // connector.
                                                                if (p2 == FTConnector.Pos.Center && left_space > 5) p2 = f._f39c9_(true, true, left_space);
                                                                // A connector that is still Center is treated as
                                                                // Bottom.
                                                                if (p2 == FTConnector.Pos.Center) p2 = FTConnector.Pos.Bottom;

                                                                // Every qualifying connector widens the X and Y
                                                                // extremes, whatever its side.
                                                                if (f.Center.X < symbol_x_L) symbol_x_L = f.Center.X;
                                                                if (f.Center.X > symbol_x_R) symbol_x_R = f.Center.X;
                                                                // where left/right, or the connector spans the symbol width
                                                                if ((p2 == FTConnector.Pos.Left) || ((ext.Width <= (f.GraphProps.extent.Width + 0.000001)))) if (f.Center.Y < symbol_y_b) symbol_y_b = f.Center.Y;
                                                                if ((p2 == FTConnector.Pos.Right) || ((ext.Width <= (f.GraphProps.extent.Width + 0.000001)))) if (f.Center.Y < symbol_y_t) symbol_y_t = f.Center.Y;
                                                                if (f.Center.Y < symbol_y_B) symbol_y_B = f.Center.Y;
                                                                if (f.Center.Y > symbol_y_T) symbol_y_T = f.Center.Y;
                                                                // Top connectors feed x_l and bottom connectors feed
                                                                // x_r only when they lie within 1 unit of the top or
                                                                // bottom connector row.
                                                                if ((p2 == FTConnector.Pos.Top) && (f.Center.X < symbol_x_l) && (Math.Abs(f.Center.Y - s_y_t) < 1)) symbol_x_l = f.Center.X;
                                                                if ((p2 == FTConnector.Pos.Bottom) && (f.Center.X < symbol_x_r) && (Math.Abs(f.Center.Y - s_y_b) < 1)) symbol_x_r = f.Center.X;
                                                            }
                                                        }

                                                        // cumulative symbol footprint space
                                                        double comp_width = symbol_x_R - symbol_x_L;
                                                        double comp_height = symbol_y_T - symbol_y_B;

                                                        // special center design names
                                                        string sym_designation = null;
                                                        PointD sym_location = new PointD();

                                                        // composite match with relative row placing, based on connector name
                                                        Dictionary<string, PointD>[] r_dd = null;
                                                        if (symbol_count > 0)
                                                        {
                                                            try
                                                            {
                                                                // One dictionary per slot of this entry, mapping
                                                                // mechanical connector designations to their
                                                                // unplaced centers; it is used only by mode-0 rows.
                                                                r_dd = new Dictionary<string, PointD>[symbol_count];
                                                                bool sym_found = false;
                                                                foreach (FTComponent c in comp_set)
                                                                {
                                                                    foreach (FTConnector f in c.GetAllConnectors())
                                                                    {
                                                                        // actuator cylinder designation
                                                                        if ((symbol_count > 0) && (f.domain == FTObject.Domain.Mechanical) && !string.IsNullOrEmpty(f.designation))
                                                                        {
                                                                            // Mode 0 buckets each designated mechanical
                                                                            // connector into a slot column; other modes keep
                                                                            // only the first designation as the connector to
                                                                            // align.
                                                                            if (mode == 0)
                                                                            {
                                                                                // Integer column from X over the slot width, for
                                                                                // example width 400 and count 2 give 200, so X 250
                                                                                // falls in column 1. X outside the range, or a slot
                                                                                // width below 1 that truncates to zero, throws, and
                                                                                // the catch then clears r_dd.
                                                                                int col_i = ((int)f.Center.X / (int)(comp_width / symbol_count));
                                                                                if (r_dd[col_i] == null) r_dd[col_i] = new Dictionary<string, PointD>();
                                                                                if (!r_dd[col_i].ContainsKey(f.designation)) r_dd[col_i].Add(f.designation, f.Center);
                                                                            }
                                                                            else
                                                                            {
                                                                                // Stops at the first designated mechanical
                                                                                // connector; its X becomes the x alignment point in
                                                                                // place of the top-side value.
                                                                                sym_designation = f.designation;
                                                                                sym_location = f.Center;
                                                                                symbol_x_l = f.Center.X;
                                                                                sym_found = true;
                                                                                break;
                                                                            }
                                                                        }

                                                                        // build mechanical cross-reference connector designator list
                                                                        if ((symbol_count > 0) && (f.domain == FTObject.Domain.Mechanical) && !string.IsNullOrEmpty(f._f2d74_))
                                                                        {
                                                                            // Mechanical names ending in "T" are stored under
                                                                            // "mode:slot:name", relative to x_r and the top row;
                                                                            // a name ending in "B" builds the key for row mode+1
                                                                            // with a trailing "T". So on row -2, slot 0, "P1B"
                                                                            // looks up "-1:0:P1T", which row -1 stored in an
                                                                            // earlier pass.
                                                                            if (f._f2d74_.EndsWith("T"))
                                                                            {
                                                                                string des_name = mode.ToString() + ":" + symbol_num.ToString() + ":" + f._f2d74_;
                                                                                cross_d[des_name] = new PointD(f.Center.X - symbol_x_r, f.Center.Y - s_y_t);
                                                                            }
                                                                            else if (f._f2d74_.EndsWith("B"))
                                                                            {
                                                                                sym_designation = (mode + 1).ToString() + ":" + symbol_num.ToString() + ":" + f._f2d74_.Substring(0, f._f2d74_.Length - 1) + "T";
                                                                                symbol_x_r = f.Center.X;
                                                                            }
                                                                        }
                                                                    }
                                                                    // Ends the component loop once a designation was
                                                                    // found in a non-zero mode.
                                                                    if (sym_found) break;
                                                                };
                                                            }
                                                            catch { r_dd = null; }
                                                        };

                                                        // match with next symbol row
                                                        double x, y;
                                                        // Mode 0 puts the leftmost connector on the slot's x
                                                        // cursor and the smallest left-side connector Y on
                                                        // its y cursor.
                                                        if (mode == 0)
                                                        {
                                                            // For example r_x 100 and symbol_x_L 20 give x 80.
                                                            x = r_x[symbol_num] - symbol_x_L;
                                                            y = r_y[symbol_num] - symbol_y_b;
                                                        }
                                                        else if (mode > 0)
                                                        {
                                                            // connect with the one above
                                                            if (sym_designation != null && r_d[symbol_num] != null && r_d[symbol_num].ContainsKey(sym_designation))
                                                            {
                                                                // Aligns the matched designation with the absolute
                                                                // position stored by the mode-0 row for this slot,
                                                                // for example a stored X of 300 with symbol_x_l 20
                                                                // gives x 280.
                                                                x = r_d[symbol_num][sym_designation] - symbol_x_l;
                                                                y = b_d[symbol_num][sym_designation] - symbol_y_B;
                                                            }
                                                            else
                                                            {
                                                                // Without a match the entry is put at the slot's x
                                                                // cursor, which then moves right by x_r minus x_l,
                                                                // and its smallest connector Y is put on the slot's
                                                                // bottom cursor.
                                                                x = l_y[symbol_num] - symbol_x_l;
                                                                l_y[symbol_num] += symbol_x_r - symbol_x_l;
                                                                y = c_x[symbol_num] - symbol_y_B;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // continue left to right, stack on top of symbol
                                                            if (sym_designation != null && cross_d.ContainsKey(sym_designation))
                                                            {
                                                                // A negative row shifts by the stored offset of the
                                                                // matching "T" connector and places its largest
                                                                // connector Y on the slot's top cursor, so the
                                                                // symbol sits above what was placed before.
                                                                x = l_x[symbol_num] + cross_d[sym_designation].X - symbol_x_r;
                                                                y = c_y[symbol_num] - symbol_y_T;
                                                            }
                                                            else
                                                            {
                                                                // Without a cross reference only the slot's x anchor
                                                                // and top cursor are used.
                                                                x = l_x[symbol_num] - symbol_x_r;
                                                                y = c_y[symbol_num] - symbol_y_T;
                                                            }
                                                        };
                                                        // The composite's graphics and then its contents are
                                                        // moved by the same x and y. Positive rows then move
                                                        // the slot's bottom cursor down by comp_height, and
                                                        // negative rows move its top cursor up by it.
                                                        comp.GraphProps.Offset(x, y);
                                                        comp._f38c6_(x, y);

                                                        // adjust relative cumulative space
                                                        if (mode == 0)
                                                        {
                                                            // The slot after this entry's slots gets a y cursor
                                                            // shifted by the rise from the left-side to the
                                                            // right-side connector, for example r_y 0, y_b 50
                                                            // and y_t 80 give 30, so the next entry lines up
                                                            // with this one's right connection.
                                                            r_y[symbol_num + symbol_count] = r_y[symbol_num] - symbol_y_b + symbol_y_t;

                                                            // advance positions for each symbol of the entry
                                                            for (int c = 0; c < symbol_count; c++)
                                                            {
                                                                // The footprint width is split evenly over the
                                                                // entry's slots, for example width 300 and count 3
                                                                // put each slot 100 further right.
                                                                r_x[symbol_num + c + 1] = r_x[symbol_num + c] + comp_width / symbol_count;
                                                                // The anchors for rows above and below are
                                                                // translated by the same offset used to place the
                                                                // entry.
                                                                l_y[symbol_num + c] = r_x[symbol_num + c] - symbol_x_L + symbol_x_r;
                                                                l_x[symbol_num + c] = r_x[symbol_num + c] - symbol_x_L + symbol_x_l;
                                                                // The bottom cursor starts at the placed largest
                                                                // connector Y and the top cursor at the placed
                                                                // smallest Y.
                                                                c_x[symbol_num + c] = r_y[symbol_num] - symbol_y_b + symbol_y_T;
                                                                c_y[symbol_num + c] = r_y[symbol_num] - symbol_y_b + symbol_y_B;

                                                                try
                                                                {
                                                                    // keep actuator positions, keyed by designation, for the next rows
                                                                    if (r_dd != null && r_dd[c] != null && r_dd[c].Keys.Count > 0)
                                                                    {
                                                                        r_d[symbol_num + c] = new Dictionary<string, double>(r_dd[c].Keys.Count);
                                                                        b_d[symbol_num + c] = new Dictionary<string, double>(r_dd[c].Keys.Count);
                                                                        foreach (string cylinder in r_dd[c].Keys)
                                                                        {
                                                                            // Turns stored centers into absolute positions using
                                                                            // the same translation as the placement of the
                                                                            // entry.
                                                                            r_d[symbol_num + c].Add(cylinder, r_x[symbol_num] - symbol_x_L + r_dd[c][cylinder].X);
                                                                            b_d[symbol_num + c].Add(cylinder, r_y[symbol_num] - symbol_y_b + r_dd[c][cylinder].Y);
                                                                        }
                                                                    }
                                                                }
                                                                catch { }
                                                            }
                                                        }
                                                        else if (mode > 0)
                                                        {
                                                            // push further down
                                                            for (int c = 0; c < symbol_count; c++) c_x[symbol_num + c] += comp_height;
                                                        }
                                                        else
                                                        {
                                                            // continue with column
                                                            for (int c = 0; c < symbol_count; c++) c_y[symbol_num + c] -= comp_height;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A missing main symbol aborts the whole listing:
                                                        // everything placed so far is dropped and null is
                                                        // returned with this warning last.
                                                        warnings += "Missing symbol: " + symbol_designation + Environment.NewLine;
                                                        return null;
                                                    };
                                                    // Moves past the slots this entry used, for example
                                                    // "A#2" at slot 0 makes the next entry start at slot
                                                    // 2.
                                                    symbol_num += symbol_count;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    while (++i < 5);

                    // finish the symbol set
                    if (symbol_set.Count > 0)
                    {
                        // add missing designations
                        foreach (FTComponent c in symbol_set)
                        {
                            // Blueprint objects without a cm_id, and any component without a
                            // designation, get "?" followed by their ID, so every returned
                            // component ends up designated.
                            if (c._f340c_.blueprint_object && (string.IsNullOrEmpty(c._f340c_.cm_id))) c._f340c_.cm_id = "?" + c.ID.ToString();
                            if (string.IsNullOrEmpty(c.designation)) c.designation = "?" + c.ID.ToString();
                        }

                        // single top level symbol is selected as is
                        int c_count = 0;
                        // Counts components whose _f38d5_ flag is set; with exactly one, every
                        // component is selected as it is and no outer composite is made.
                        foreach (FTComponent c in symbol_set) if (c._f38d5_) c_count++;
                        if (c_count == 1)
                        {
                            // The debug "Layers" attribute is written onto every component in this
                            // case.
                            foreach (FTComponent c in symbol_set)
                            {
                                c._f38c1_(FTComponent.ComponentGraphics.HighlightState.Selected, FTCircuit.ObjectTypes.All, false, 0, false);
                                if (set_used_layer_debug && layers.Length > 0) c.SetAttribute("Layers", layers.ToString(), "");
                            };
                        }
                        else
                        {
                            // Otherwise a new composite with _f38a6_ set will hold the ungrouped
                            // top-level components.
                            FTComponent comp = new FTComponent(FTObject.ObjectType.Composite); comp._f38a6_ = true;
                            FTCircuit.ComponentList<FTComponent> comps = new FTCircuit.ComponentList<FTComponent>();
                            foreach (FTComponent c in symbol_set)
                            {
                                if (c._f38d5_ && (c.GroupParent == null))
                                {
                                    // fit extent to real extent, keep first connector in place
                                    RectangleD rde = c.GraphProps.GetRealExtent();
                                    // When the real extent differs from the stored one, origin and
                                    // extent are reset to it and the layers are shifted so that
                                    // the first connector stays where it was; a component without
                                    // connectors keeps its old extent.
                                    if (!FTCompare.IsEqual(rde.Width, c.GraphProps.extent.Width) || (!FTCompare.IsEqual(rde.Height, c.GraphProps.extent.Height)))
                                    {
                                        FTConnector[] cons = c.GetAllConnectors();
                                        foreach (FTConnector f in cons)
                                        {
                                            // The first connector's center is read before the
                                            // origin changes, so the difference taken afterwards
                                            // is exactly the shift to undo.
                                            PointD f_center = f.Center;
                                            PointD delta_p = new PointD(rde.X, rde.Y);
                                            c.GraphProps.origin = delta_p;
                                            c.GraphProps.extent = new SizeD(rde.Width, rde.Height);
                                            // For example a center at (50,50) that reads (45,48)
                                            // after the reset gives a layer offset of (5,2).
                                            PointD offset = new PointD(f_center.X - f.Center.X, f_center.Y - f.Center.Y);
                                            foreach (FTComponent.ComponentGraphics.GraphicsLayer l in c.GraphProps.Layers)
                                            {
                                                l._f36ba_(offset.X, offset.Y);
                                            }
                                            break;
                                        }
                                    }
                                };
                                // Every ungrouped component enters the composite, whether or not
                                // its _f38d5_ flag is set.
                                if (c.GroupParent == null) comps.Add(c);
                            }
                            // An outer composite is built for several components, or for a single
                            // one that is not itself a composite; a single composite is left as it
                            // is.
                            if (comps.Count > 1 || comps.Count > 0 && comps[0].ObjType != FTObject.ObjectType.Composite)
                            {
                                // create designation composite
                                comp._f388a_ = comps;
                                comp._f38c1_(FTComponent.ComponentGraphics.HighlightState.Selected, FTCircuit.ObjectTypes.All, false, 0, false);
                                symbol_set.Add(comp);
                                FTCircuit._f3212_(symbol_set);
                                comp._f38bf_();
                                // Moves the outer composite so that its origin lies at (0,0).
                                comp.GraphProps.Offset(-comp.GraphProps.origin.X, -comp.GraphProps.origin.Y);
                                if (set_used_layer_debug && layers.Length > 0) comp.SetAttribute("Layers", layers.ToString(), "");
                            };
                        }

                        // Incremented once for each listing that produced components.
                        SharedResources.StyleIndex++;
                        // The returned list holds every placed component, attachment and
                        // composite, including the outer one.
                        return symbol_set;
                    };
                }
            }
            catch { }
            // Reached for an empty listing, a listing that produced no components, or any
            // exception.
            return null;
        }


    }

}
