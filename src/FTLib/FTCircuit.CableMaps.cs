/*
 * Builds cable-map tables for a circuit. For each component whose text box is a cable map, it
 * gathers one tab-separated row per wire of the cables linked to the map's source component, then
 * sorts and pages those rows and writes them into a copy of the cable-map.xml template. The filled
 * template is rendered by FTTable.TableRenderer and read back as a circuit through
 * XMLInOut.Import_FT2. That circuit goes with the map component to _f2f9b_, and whatever it
 * collects is appended to the input list after the loop. Rows and the id-reordering helper share
 * one designation key, in which a single digit run is passed through _f2fb8_. Failures are
 * swallowed per map, so one broken map does not stop the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Returns comps extended in place with any components produced for its cable maps, or null
        /// when the worker reports cancellation. ref_circ is searched first for wires and its
        /// list_page_index picks the page. prj widens the wire search to the whole project.
        /// objects_by_id resolves ids to components, connectors and, under a negated component id,
        /// circuits.
        /// </summary>
        private static FTCircuit.ComponentList<FTComponent> _f2fb9_(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ,
           FTProject prj, System.Collections.Hashtable objects_by_id, SharedResources.TranslationTable translations, System.ComponentModel.BackgroundWorker worker)
        {
            // This outer catch stops any failure outside the per-map handler from escaping, and
            // comps is then returned as it stands.
            try
            {
                // The red brush's ARGB value marks the wire-number header cell when the cable
                // declares fewer wires than there are rows on the page.
                System.Drawing.Color warn_color = SharedResources.RedBrush.Color;
                int warn_argb = warn_color.ToArgb();
                // _f2f9b_ fills this list, and it is added to comps only after the loop, so the
                // list being enumerated is never changed during enumeration.
                FTCircuit.ComponentList<FTComponent> comp_list_add = new FTCircuit.ComponentList<FTComponent>();

                // Make sure Cable lists are created
                foreach (FTComponent comp in comps)
                {
                    // An exception while building one map abandons that map only, and the loop
                    // moves on to the next component.
                    try
                    {
                        // Only text boxes flagged as cable maps and carrying a CableMap are
                        // processed; all other components pass through untouched.
                        if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsCableMap &&
                             comp.GraphProps.text_box.CableMap != null)
                        {
                            // Cancellation is checked once per cable map, not per wire, so a map
                            // that has already started runs to the end.
                            if (worker != null && worker.CancellationPending)
                                return null;
                            FTCircuit.CircuitAttribs cableMap = comp.GraphProps.text_box.CableMap;

                            // Header values default to empty strings and zero wires. A map whose
                            // source id is unset or does not resolve to a component still renders,
                            // with blank header cells and no rows.
                            int _num_fields = 0;
                            string ctype = "";
                            string comp_desc = "";
                            string _cable_len = "";
                            string _c_size = "";
                            // Holds one tab-separated string per wire. Field 0 is the sort key,
                            // and fields 1 to 9 feed the row cells of the template.
                            List<string> list = new List<string>();
                            // Stays null unless the source resolves, and the wire-number colouring
                            // checks it before reading the source's wire count.
                            FTComponent mpComponent = null;
                            // A source_id of zero or less means the map has no source, which
                            // leaves the row list empty.
                            if (comp.GraphProps.text_box.CableMap.source_id > 0)
                            {
                                object obj = objects_by_id[comp.GraphProps.text_box.CableMap.source_id];
                                // Ids that resolve to anything other than a component are ignored,
                                // just like missing ids.
                                if (obj != null && obj is FTComponent) // A component with Cable
                                {
                                    mpComponent = (FTComponent)obj;

                                    // source_name is overwritten from the source designation on
                                    // every build, so the cable-ident header follows the current
                                    // designation.
                                    cableMap.source_name = mpComponent.designation;
                                    // This count is shown as the wire number and is later compared
                                    // with the number of rows on the page.
                                    _num_fields = mpComponent._e160_._f2450_;
                                    ctype = mpComponent._f395c_(FTConst.DKICableType);
                                    comp_desc = mpComponent.DKI._f3912_(translations);
                                    _cable_len = mpComponent._f395c_(FTConst.DKICableLength);
                                    _c_size = mpComponent._f395c_(FTConst.DKICableCrossSection);
                                    // Each cable link names another object through _fd30_. Only
                                    // ids present in objects_by_id that resolve to a component
                                    // contribute wires.
                                    foreach (FTComponent.CableLinks.CableLink cpCab in mpComponent._e160_.cables)
                                    {
                                        long cid = cpCab._fd30_;
                                        if (objects_by_id.ContainsKey(cid))
                                        {
                                            obj = objects_by_id[cid];
                                            if (obj is FTComponent) // A component with Cable
                                            {
                                                FTComponent cpComponent = (FTComponent)obj;

                                                int num_wire = 1;
                                                // One row is added per wire entry of the linked
                                                // component, whether or not its line can be found.
                                                foreach (FTComponent.WireGroup.WireGroupEntry wire in cpComponent.Cable.wires)
                                                {
                                                    // ref_circ2 starts as ref_circ and is replaced by
                                                    // the circuit in which the project search finds the
                                                    // line. It later supplies the page identity and
                                                    // connector lookups, so these follow the wire's own
                                                    // circuit.
                                                    FTCircuit ref_circ2 = ref_circ;
                                                    FTLine _ol = ref_circ.FindLineById(wire._f196b_);
                                                    // The project-wide search runs only when the line is
                                                    // not in ref_circ and a project is given.
                                                    if (_ol == null && prj != null)
                                                        _ol = prj.FindLineById(wire._f196b_, out ref_circ2);

                                                    // A line found nowhere produces the error row in the
                                                    // else branch instead of a data row.
                                                    if (_ol != null)
                                                    {
                                                        string _fid = ref_circ2.circuit_number;
                                                        // Page identity falls back from circuit_number to the
                                                        // description, then to an empty string, so the value
                                                        // is never null.
                                                        if (string.IsNullOrEmpty(_fid))
                                                            _fid = ref_circ2.description;
                                                        if (string.IsNullOrEmpty(_fid))
                                                            _fid = "";

                                                        string x_btarget = "";
                                                        string xln_comp_desc = "";
                                                        string _page_path = "";
                                                        string _new_lines = "";
                                                        string _conn_dsc = "";
                                                        bool x_bwire = false;
                                                        // This is the default connector for the first end:
                                                        // the line's own connector when _f2858_ is set,
                                                        // otherwise the connector it is connected to. It
                                                        // also seeds the second-end connector below.
                                                        FTConnector _close = _ol.Wire._f2858_ ? _ol.connector : _ol.connector.connection;

                                                        // If the first end's target_id appears in its
                                                        // _f342e_ id list, the connector is looked up by
                                                        // that id instead.
                                                        if (_ol.Wire.FirstEnd._f342e_ != null)
                                                        {
                                                            foreach (long _in in _ol.Wire.FirstEnd._f342e_)
                                                            {
                                                                if (_ol.Wire.FirstEnd.target_id == _in)
                                                                {
                                                                    x_bwire = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        if (x_bwire)
                                                        {
                                                            // The lookup tries ref_circ2 first and then
                                                            // objects_by_id. If both fail, _close ends up null
                                                            // and every first-end field stays empty, even when
                                                            // the default connector existed.
                                                            _close = ref_circ2._ff33_(_ol.Wire.FirstEnd.target_id);
                                                            if (_close == null && objects_by_id.ContainsKey(_ol.Wire.FirstEnd.target_id))
                                                            {
                                                                if (objects_by_id[_ol.Wire.FirstEnd.target_id] is FTConnector)
                                                                {
                                                                    _close = (FTConnector)objects_by_id[_ol.Wire.FirstEnd.target_id];
                                                                }
                                                            }
                                                        }
                                                        if (_close != null)
                                                        {
                                                            FTComponent _xln_c = _close.component;
                                                            // A circuit stored under the negated component id
                                                            // supplies the page path. For an _f2e25_ of 5 the
                                                            // prefix is "5.", and an empty _f2e25_ gives no
                                                            // prefix.
                                                            if (objects_by_id.ContainsKey(-_xln_c.ID) && objects_by_id[-_xln_c.ID] is FTCircuit)
                                                            {
                                                                // A failure while reading the page path leaves the
                                                                // path fields empty, but the rest of the row is
                                                                // still built.
                                                                try
                                                                {
                                                                    FTCircuit _cct = (FTCircuit)objects_by_id[-_xln_c.ID];

                                                                    _page_path = _cct._f2e25_ + ".";
                                                                    if (string.IsNullOrEmpty(_cct._f2e25_))
                                                                        _page_path = "";

                                                                    // The text before the first tab of _f2f1_ is kept
                                                                    // only when _f2f1_ contains a tab. For example,
                                                                    // "A1\tB" gives "A1", which is appended directly
                                                                    // after the page path in field 5, as in "5.A1".
                                                                    if (_xln_c._f2f1_ != null && _xln_c._f2f1_.Contains("\t"))
                                                                        _new_lines = _xln_c._f2f1_.Split("\t".ToCharArray())[0];
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                            if (_xln_c != null)
                                                            {
                                                                // Components flagged this way are replaced by the
                                                                // component returned from GetGroupRoot before their
                                                                // description is read.
                                                                if (_xln_c._f38b5_)
                                                                    _xln_c = _xln_c.GetGroupRoot();
                                                                // Field 3 comes from _f38af_ of the possibly
                                                                // replaced component, and field 4 is the text
                                                                // _f2fa3_ builds from it with the translations.
                                                                xln_comp_desc = _xln_c._f38af_();
                                                                _conn_dsc = _f2fa3_(_xln_c, objects_by_id, translations);
                                                                // The target text is taken only when a connector was
                                                                // resolved, so an unresolved end leaves field 2
                                                                // empty as well.
                                                                x_btarget = _ol.Wire.FirstEnd.target;
                                                            }
                                                        }

                                                        // The second-end fields mirror the first-end ones
                                                        // and fill fields 6 to 9 of the row.
                                                        string x_atarget = "";
                                                        string _sdescr = "";
                                                        string _conn_d_sc = "";
                                                        string _page_pth = "";
                                                        string _new_lns = "";
                                                        {
                                                            FTLine _l2 = _ol;
                                                            {
                                                                bool _to1 = false;
                                                                {
                                                                    // Without an override, the second end's connector is
                                                                    // the one on the other side of the first end's
                                                                    // connector, or null when the first end had none.
                                                                    FTConnector _cl = _close != null ? _close.connection : null;
                                                                    {
                                                                        if (_l2.Wire.SecondEnd._f342e_ != null)
                                                                        {
                                                                            foreach (long _in in _l2.Wire.SecondEnd._f342e_)
                                                                            {
                                                                                if (_l2.Wire.SecondEnd.target_id == _in)
                                                                                {
                                                                                    _to1 = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                        // This override follows the same rule as the first
                                                                        // end, using SecondEnd's target_id and _f342e_ list.
                                                                        if (_to1)
                                                                        {
                                                                            _cl = ref_circ2._ff33_(_l2.Wire.SecondEnd.target_id);
                                                                            if (_cl == null && objects_by_id.ContainsKey(_l2.Wire.SecondEnd.target_id))
                                                                            {
                                                                                if (objects_by_id[_l2.Wire.SecondEnd.target_id] is FTConnector)
                                                                                {
                                                                                    _cl = (FTConnector)objects_by_id[_l2.Wire.SecondEnd.target_id];
                                                                                }
                                                                            }
                                                                        }
                                                                        if (_cl != null)
                                                                        {
                                                                            FTComponent _c2 = _cl.component;
                                                                            // Page path and _f2f1_ prefix are read exactly as
                                                                            // for the first end and end up in field 9.
                                                                            if (objects_by_id.ContainsKey(-_c2.ID) && objects_by_id[-_c2.ID] is FTCircuit)
                                                                            {
                                                                                try
                                                                                {
                                                                                    FTCircuit _cct = (FTCircuit)objects_by_id[-_c2.ID];

                                                                                    _page_pth = _cct._f2e25_ + ".";
                                                                                    if (string.IsNullOrEmpty(_cct._f2e25_))
                                                                                        _page_pth = "";

                                                                                    if (_c2._f2f1_ != null && _c2._f2f1_.Contains("\t"))
                                                                                        _new_lns = _c2._f2f1_.Split("\t".ToCharArray())[0];
                                                                                }
                                                                                catch
                                                                                {
                                                                                }
                                                                            }
                                                                            if (_c2 != null)
                                                                            {
                                                                                if (_c2._f38b5_)
                                                                                    _c2 = _c2.GetGroupRoot();
                                                                                _sdescr = _c2._f38af_();
                                                                                _conn_d_sc = _f2fa3_(_c2, objects_by_id, translations);
                                                                                x_atarget = _l2.Wire.SecondEnd.target;
                                                                            }
                                                                        }
                                                                        // Rows are added only for lines that have a
                                                                        // designation; a found wire whose line has none adds
                                                                        // nothing to the list.
                                                                        if (_ol.designation != null)
                                                                        {
                                                                            string _dsg = _ol.designation;
                                                                            try
                                                                            {
                                                                                // The pattern splits a designation into the text
                                                                                // before the digits, the single digit run, and the
                                                                                // text after. For example, W12a gives W, 12 and a;
                                                                                // the digits go through _f2fb8_ and the three pieces
                                                                                // are rejoined into the sort key.
                                                                                Match m = Regex.Match(_ol.designation, @"^(?<pre>[^\d]*)(?<d>\d+)(?<post>[^\d]*)$");
                                                                                if (m.Groups.Count == 4)
                                                                                {
                                                                                    _dsg = m.Groups[1]?.ToString()
                                                                                        + _f2fb8_(m.Groups[2].ToString())
                                                                                        + m.Groups[3]?.ToString();
                                                                                }
                                                                            }
                                                                            catch
                                                                            {
                                                                                // A failing match or a failing _f2fb8_ call falls
                                                                                // back to the raw designation as the key.
                                                                                _dsg = _ol.designation;
                                                                            }

                                                                            // Fields by index: 0 key, 1 designation, 2 first-end
                                                                            // target, 3 and 4 first-end component text, 5
                                                                            // first-end page path plus prefix, 6 second-end
                                                                            // target, 7 and 8 second-end component text, 9
                                                                            // second-end page path plus prefix. The template
                                                                            // step splits on tabs and reads these indices, so
                                                                            // this order must match it.
                                                                            list.Add(_dsg + "\t" +
                                                                                 TrimTabs(_ol.designation) + "\t" + TrimTabs(x_btarget) + "\t" + TrimTabs(xln_comp_desc) + "\t" + TrimTabs(_conn_dsc) + "\t" +
                                                                                 TrimTabs(_page_path) + TrimTabs(_new_lines) + "\t" + TrimTabs(x_atarget) + "\t" + TrimTabs(_sdescr) + "\t" +
                                                                                 TrimTabs(_conn_d_sc) + "\t" + TrimTabs(_page_pth) + TrimTabs(_new_lns));
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // this is an error condition, the wire is not in the circuit
                                                        string target = "-";

                                                        // An error row carries only a fixed key and a dash,
                                                        // so after sorting all such rows sit together.
                                                        // Having fewer than ten fields, each one puts the
                                                        // dash in the conductor cell and blanks every other
                                                        // cell.
                                                        list.Add((string.Format("zz{0:D8}", 99999999)) +
                                                             "\t" + target);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The default string comparison is applied to the whole row, so the
                            // key in field 0 decides the order and the later fields only break
                            // ties.
                            list.Sort();

                            // Set when rows of earlier pages were removed. If that leaves the list
                            // empty, it triggers the placeholder group after import.
                            bool _cable_list_pruned = false;
                            // at this point we have list with a sortable list of wires that extend from the cable
                            // that being formatted, now we need to prune and sub-component the list
                            comp.GraphProps.text_box.CableMap.row_count = list.Count;
                            // row_count has just received the full row count, taken before paging.
                            // A rows_per_page of zero or less disables paging, so every row is
                            // shown.
                            if (comp.GraphProps.text_box.CableMap.rows_per_page > 0)
                            {
                                // Page index 0 needs no leading removal. For page index 2 with 20
                                // rows per page, st_pos is 40: a 30-row list is cleared, and a
                                // 50-row list keeps rows 40 to 49.
                                if (ref_circ.list_page_index > 0)
                                {
                                    // this is the second or more page of the cable map
                                    int st_pos = ref_circ.list_page_index
                                         * comp.GraphProps.text_box.CableMap.rows_per_page;
                                    if (st_pos > list.Count)
                                        list.Clear();
                                    else
                                        list.RemoveRange(0, st_pos);
                                    _cable_list_pruned = true;
                                }
                                // Trims the list to one page; for example, a 50-row list on page 0
                                // with 20 rows per page keeps the first 20.
                                if (list.Count > comp.GraphProps.text_box.CableMap.rows_per_page)
                                    list.RemoveRange(comp.GraphProps.text_box.CableMap.rows_per_page,
                                         list.Count - comp.GraphProps.text_box.CableMap.rows_per_page);
                            }

                            {
                                // Absolute values are used so that a mirrored component still
                                // yields positive table scales.
                                double _scale_x = Math.Abs(comp.GraphProps.scale_x);
                                double _scale_y = Math.Abs(comp.GraphProps.scale_y);
                                string template_path = System.IO.Path.Combine(SharedResources.TemplatePath, "cable-map.xml");

                                FTCircuit ret_circ = null;
                                // file_path is passed to the translation of ~ tokens found in the
                                // template.
                                string file_path = ref_circ._f2e4f_(prj);
                                // templ_display_num is the index of the row being written, or -1
                                // outside the repeated row block.
                                int templ_display_num = -1;
                                int _next_temp_in_file = 0;
                                // templ_line_start is the index one before the template row line,
                                // and the row block jumps back to it.
                                int templ_line_start = -1;
                                string[] file = SharedResources.ReadTemplateLines(template_path);

                                // The edited template is built in memory and handed straight to
                                // the renderer.
                                using (System.IO.MemoryStream outMS = new System.IO.MemoryStream())
                                using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(outMS))
                                {
                                    // in_style marks lines of the template's own styles section.
                                    // These lines are dropped, so the styles written below are the
                                    // only ones in the output.
                                    bool in_style = false;
                                    while (true)
                                    {
                                        String line = file[_next_temp_in_file];

                                        // The closing tag of the styles section is dropped as
                                        // well; because the check requires in_style, a </section>
                                        // anywhere else is kept.
                                        if (in_style && line.Contains("</section>"))
                                        {
                                            in_style = false;
                                            _next_temp_in_file++;
                                            continue;
                                        }

                                        if (in_style || line.Contains("<section type=\"styles\""))
                                        {
                                            in_style = true;
                                            _next_temp_in_file++;
                                            continue;
                                        }

                                        // Only the first ~word token on a line is translated, but
                                        // every occurrence of that token on the line is replaced.
                                        if (line.Contains("~"))
                                        {
                                            Match mt = Regex.Match(line, @"(~\w*)");
                                            if (mt.Success && mt.Groups.Count > 1)
                                            {
                                                line = line.Replace(mt.Groups[1].ToString(), SharedResources.TransDoc(mt.Groups[1].ToString(), file_path, false));
                                            }
                                        }

                                        // A new styles section is written just before the tables
                                        // section: "head" for header cells with the header
                                        // background fill, and "default" for body cells without a
                                        // fill. Colours are written as #AARRGGBB, so opaque black
                                        // becomes #FF000000.
                                        if (line.Contains("<section type=\"tables\""))
                                        {
                                            outfile.WriteLine("<section type=\"styles\">");

                                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                            sb.Append("font=\"" + cableMap.font_name + "\" ");
                                            // The font height is fixed at 8; the actual map font
                                            // size is applied to the table through exp-scale
                                            // below.
                                            sb.Append("height=\"8\" ");
                                            sb.Append("style=\"" + XMLInOut.FontStyleToString(cableMap.font_style) + "\" ");
                                            sb.Append("color=\"" + string.Format("#{0:X8}", cableMap.fore_color.ToArgb()) + "\" ");
                                            sb.Append("fill-color=\"" + string.Format("#{0:X8}", cableMap.header_bg_color.ToArgb()) + "\" ");
                                            sb.Append("grid-color=\"" + string.Format("#{0:X8}", cableMap.frame_color.ToArgb()) + "\" ");
                                            sb.Append("auto-wrap=\"true\" ");

                                            outfile.WriteLine("<style name=\"head\" " + sb.ToString() + "/>");

                                            sb = new System.Text.StringBuilder();
                                            sb.Append("font=\"" + cableMap.font_name + "\" ");
                                            sb.Append("height=\"8\" ");
                                            sb.Append("style=\"" + XMLInOut.FontStyleToString(cableMap.font_style) + "\" ");
                                            sb.Append("color=\"" + string.Format("#{0:X8}", cableMap.fore_color.ToArgb()) + "\" ");
                                            sb.Append("grid-color=\"" + string.Format("#{0:X8}", cableMap.frame_color.ToArgb()) + "\" ");
                                            sb.Append("auto-wrap=\"true\" ");
                                            outfile.WriteLine("<style name=\"default\" " + sb.ToString() + "/>");
                                            outfile.WriteLine("</section>");
                                            outfile.WriteLine(line);
                                            _next_temp_in_file++;
                                            continue;
                                        }

                                        // Every <table element gets scaling and spacing derived
                                        // from the map. With font_size 10, leading_above 1.2 and
                                        // scale_y 1, exp-scale-y is 1.25 and line-space is 12.
                                        if (line.Contains("<table "))
                                        {
                                            System.Drawing.SizeF font_size = new System.Drawing.SizeF((float)cableMap.font_size, (float)cableMap.font_size);

                                            // font_size is used for both width and height, so
                                            // cell-space is leading_below times font_size and
                                            // line-space is leading_above times font_size.
                                            double f_font_width = cableMap.leading_below * font_size.Width;
                                            double f_font_height = cableMap.leading_above * font_size.Height;
                                            double _ex_scale = cableMap.font_size / 8.0;

                                            // The four numbers are formatted with
                                            // SharedResources.NumberFormat rather than by a plain
                                            // ToString.
                                            line = line.Replace("<table ", "<table " + string.Format(SharedResources.NumberFormat,
                                                 "exp-scale-x=\"{0}\" exp-scale-y=\"{1}\" line-space=\"{2}\" cell-space=\"{3}\" ",
                                                      _scale_x * _ex_scale, _scale_y * _ex_scale, f_font_height, f_font_width));
                                            outfile.WriteLine(line);
                                            _next_temp_in_file++;
                                            continue;
                                        }

                                        // The first line marked template="cable-map" starts the
                                        // repeated row block, but only when there are rows. With
                                        // no rows, the block is written once and handled like
                                        // header lines.
                                        if (templ_line_start < 0 && line.Contains("template=\"cable-map\"") && list != null && list.Count > 0)
                                        {
                                            templ_display_num = 0; // found the template - note the display number
                                            // The index is set one before the template line
                                            // because the increment at the end of the loop follows
                                            // the jump, so the next line read is the template line
                                            // itself.
                                            templ_line_start = _next_temp_in_file - 1;
                                        }

                                        // At a </row line the row index advances first. If rows
                                        // remain, the read position jumps back so the block
                                        // repeats for the next row; otherwise repetition ends.
                                        // With 3 rows the block is written 3 times.
                                        if (templ_display_num >= 0 && line.Contains("</row"))
                                        {
                                            if (++templ_display_num >= list.Count)
                                                templ_display_num = -1;
                                            else
                                                _next_temp_in_file = templ_line_start;
                                        }

                                        if (templ_display_num >= 0)
                                        {
                                            // The row is XML-escaped before it is split, so values
                                            // containing <, > or & cannot break the template.
                                            // Escaping leaves tabs alone, so the field indices
                                            // still line up.
                                            string[] add_text = System.Security.SecurityElement.Escape(list[templ_display_num]).Split("\t".ToCharArray());
                                            // Every row built above has at least two fields, so
                                            // this check passes for both data rows and error rows.
                                            if (add_text.Length > 1)
                                            {
                                                // The placeholder to replace defaults to # and can
                                                // be renamed per cell with a var attribute.
                                                string match_sub = "#";
                                                if (line.Contains("var=\""))
                                                {
                                                    Match match = Regex.Match(line, @"var\s*=\s*\""(.*?)\""");
                                                    if (match.Success && match.Groups.Count > 1)
                                                    {
                                                        match_sub = match.Groups[1].ToString();
                                                    }
                                                }

                                                if (line.Contains("content=\""))
                                                {
                                                    // The conductor cell needs only field 1, so error
                                                    // rows fill it too.
                                                    if (line.Contains("content=\"wire-conductor-ident\""))
                                                    {
                                                        line = line.Replace(match_sub, add_text[1]);
                                                    }
                                                    // Full data rows have ten fields. Shorter rows blank
                                                    // the placeholder in every other content cell.
                                                    if (add_text.Length > 9)
                                                    {
                                                        if (line.Contains("content=\"int-con-ident\""))
                                                        {
                                                            line = line.Replace(match_sub, add_text[2]);
                                                        }
                                                        else if (line.Contains("content=\"int-comp-ident\""))
                                                        {
                                                            line = line.Replace(match_sub, add_text[3]);
                                                        }
                                                        else if (line.Contains("content=\"int-comp-descr\""))
                                                        {
                                                            line = line.Replace(match_sub, add_text[4]);
                                                        }
                                                        else if (line.Contains("content=\"int-page-path\""))
                                                        {
                                                            line = line.Replace(match_sub, add_text[5]);
                                                        }
                                                        else if (line.Contains("content=\"ext-con-ident\""))
                                                        {
                                                            line = line.Replace(match_sub, add_text[6]);
                                                        }
                                                        else if (line.Contains("content=\"ext-comp-ident\""))
                                                        {
                                                            line = line.Replace(match_sub, add_text[7]);
                                                        }
                                                        else if (line.Contains("content=\"ext-comp-descr\""))
                                                        {
                                                            line = line.Replace(match_sub, add_text[8]);
                                                        }
                                                        else if (line.Contains("content=\"ext-page-path\""))
                                                        {
                                                            line = line.Replace(match_sub, add_text[9]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        line = line.Replace(match_sub, "");
                                                    }
                                                    // The var attribute is stripped once it has been
                                                    // used, so it does not appear in the line sent to
                                                    // the renderer.
                                                    line = Regex.Replace(line, @"var\s*=\s*\"".*?\""", "");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Lines outside the row block are header lines. They
                                            // take values for the whole cable, with the same
                                            // placeholder and var handling as rows.
                                            string match_sub = "#";
                                            if (line.Contains("var=\""))
                                            {
                                                Match match = Regex.Match(line, @"var\s*=\s*\""(.*?)\""");
                                                if (match.Success && match.Groups.Count > 1)
                                                {
                                                    match_sub = match.Groups[1].ToString();
                                                }
                                            }

                                            if (line.Contains("content=\""))
                                            {
                                                if (line.Contains("content=\"cable-ident\""))
                                                {
                                                    // Only the cable name is escaped here; the other
                                                    // header values are inserted as they are.
                                                    line = line.Replace(match_sub, System.Security.SecurityElement.Escape(cableMap.source_name));
                                                }
                                                if (line.Contains("content=\"cable-type\""))
                                                {
                                                    line = line.Replace(match_sub, ctype);
                                                }
                                                if (line.Contains("content=\"comp-descr\""))
                                                {
                                                    line = line.Replace(match_sub, comp_desc);
                                                }
                                                if (line.Contains("content=\"cross-section\""))
                                                {
                                                    line = line.Replace(match_sub, _c_size);
                                                }
                                                if (line.Contains("content=\"cable-len\""))
                                                {
                                                    line = line.Replace(match_sub, _cable_len);
                                                }
                                                // The declared wire count fills the wire-number
                                                // cell.
                                                if (line.Contains("content=\"wire-number\""))
                                                {
                                                    line = line.Replace(match_sub, _num_fields.ToString());
                                                    // The cell gets the warning colour when the source
                                                    // declares fewer wires than the list holds. After
                                                    // paging the list holds only this page's rows, so 4
                                                    // declared wires against 5 rows on the page triggers
                                                    // it.
                                                    if (mpComponent != null && mpComponent._e160_._f2450_ < list.Count)
                                                    {
                                                        // Add color
                                                        line = line.Replace("<text ", string.Format("<text fill-color=\"#{0:X8}\" ", warn_argb));
                                                    }
                                                }

                                                line = Regex.Replace(line, @"var\s*=\s*\"".*?\""", "");
                                            }
                                        }
                                        outfile.WriteLine(line);
                                        // Each line is written once per pass, and the loop ends
                                        // after the last template line.
                                        if (++_next_temp_in_file >= file.Length)
                                            break;
                                    }

                                    // Flushing and rewinding let the renderer read the whole
                                    // edited template from its start.
                                    outfile.Flush();

                                    outMS.Position = 0;

                                    FTTable.TableRenderer _t = new FTTable.TableRenderer();
                                    // The renderer returns a stream that XMLInOut reads back as a
                                    // circuit. A null stream or a failed open leaves ret_circ
                                    // null, and this map then produces no components.
                                    MemoryStream exp_in = _t.Render(outMS, false);
                                    if (exp_in != null)
                                    {
                                        XMLInOut _io = new XMLInOut(null);
                                        _io._f475c_ = true;
                                        if (_io.open_stream(exp_in))
                                        {
                                            ret_circ = _io.Import_FT2(null, null);
                                        }
                                    }
                                }

                                if (ret_circ != null)
                                {
                                    // The imported components are replaced with exactly two: an
                                    // empty component, and a group of type _e15b_ with _f38a6_ set
                                    // that holds that component as its only child.
                                    if (_cable_list_pruned && list.Count < 1)
                                    {
                                        // the page lies past the end of the list: add a placeholder group so it is not empty
                                        FTComponent _nsp = new FTComponent(FTObject.ObjectType._e15b_) { _f38a6_ = true };
                                        FTComponent _nc = new FTComponent(FTObject.ObjectType.Component);

                                        // Both new lists take comps._fea7_ as their second
                                        // argument, matching the list the map component came from.
                                        _nsp._f388a_ = new ComponentList<FTComponent>(1, comps._fea7_);
                                        _nsp._f388a_.Add(_nc);
                                        _nc.GroupParent = _nsp;

                                        ret_circ.Components = new ComponentList<FTComponent>(2, comps._fea7_);
                                        ret_circ.Components.Add(_nc);
                                        ret_circ.Components.Add(_nsp);
                                    }

                                    // comp_list_add is handed on only at this call, so anything
                                    // appended to comps after the loop comes from _f2f9b_,
                                    // together with the map component and its absolute scales.
                                    _f2f9b_(ref_circ, comp_list_add, comp, _scale_x, _scale_y, ret_circ, false);
                                }
                            }
                        }
                    }
                    catch { }
                }
                // Additions from all maps are appended in one step, after the loop has finished.
                if (comp_list_add.Count > 0)
                    comps.AddRange(comp_list_add);
            }
            catch { }

            // Cancellation has already returned null at this point; otherwise the same comps
            // instance is returned.
            return comps;
        }

        /// <summary>
        /// Reorders ids by designation and returns the same array; the sort is in place, so the
        /// caller's array changes too. Components use the digit-run key also used for cable rows,
        /// lines use their raw designation, and any other id gets a null key, which the default
        /// comparer places before all strings.
        /// </summary>
        private static long[] _f2fc8_(long[] ids, System.Collections.Hashtable objects_by_id)
        {
            // Any exception, including one caused by a null ids array, is swallowed, and ids is
            // returned as it stands.
            try
            {
                // The keys are kept in a parallel array, index for index with ids, so Array.Sort
                // can move both together.
                string[] _desigs = new string[ids.Length];
                for (int c = 0; c < ids.Length; c++)
                {
                    if (objects_by_id.ContainsKey(ids[c]))
                    {
                        if (objects_by_id[ids[c]] is FTComponent)
                        {
                            FTComponent _nc = (FTComponent)objects_by_id[ids[c]];
                            string _desig = _nc.designation;
                            try
                            {
                                // This is the same split as for cable rows: the text around the
                                // single digit run is kept and the digits go through _f2fb8_.
                                Match m = Regex.Match(_nc.designation, @"^(?<pre>[^\d]*)(?<d>\d+)(?<post>[^\d]*)$");
                                if (m.Groups.Count == 4)
                                {
                                    _desig = m.Groups[1]?.ToString()
                                        + _f2fb8_(m.Groups[2].ToString())
                                        + m.Groups[3]?.ToString();
                                }
                            }
                            catch
                            {
                                // A failure falls back to the raw designation as the key.
                                _desig = _nc.designation;
                            }

                            _desigs[c] = _desig;
                        }
                        else if (objects_by_id[ids[c]] is FTLine)
                        {
                            // Lines are keyed by their designation unchanged, without the
                            // digit-run transform.
                            FTLine _nl = (FTLine)objects_by_id[ids[c]];
                            string _desig = _nl.designation;
                            _desigs[c] = _desig;
                        }
                    }
                }
                // Sorts the keys and moves ids identically. Array.Sort is not stable, so ids with
                // equal keys have no guaranteed relative order.
                Array.Sort(_desigs, ids);
            }
            catch
            {
            }
            return ids;
        }
    }
}
