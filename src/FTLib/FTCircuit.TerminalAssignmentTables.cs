/*
 * Builds terminal assignment tables for diagram components and refreshes circuit components that
 * ask for an update. The first method takes each component flagged as a terminal assignment
 * diagram and finds its terminal strip in uid_map. It builds one tab-separated text row per strip
 * terminal and fills an XML table template with those rows. The filled template is rendered
 * through FTTable.TableRenderer, imported as a circuit and handed to _f2f9b_. The second method
 * calls _f2fb1_ for each component whose text box needs an update and reports any change through
 * its ref flag. Both methods collect generated components in new_comps and append them to comps
 * only after the loop, so comps is never changed while it is being enumerated.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.Caching;

namespace FTLib
{
  public partial class FTCircuit
  {
    #region Methods

    /// <summary>
    /// Builds a terminal assignment table for each component that has a terminal assignment
    /// diagram, using the terminal strip named by reference_id in uid_map. The rendered parts are
    /// appended to comps, which is then returned.
    /// </summary>
    private static FTCircuit.ComponentList<FTComponent> _f2f8d_(
      FTCircuit.ComponentList<FTComponent> comps,
      FTCircuit ref_circ,
      FTProject prj,
      Hashtable uid_map,
      SharedResources.TranslationTable translations,
      BackgroundWorker worker)
    {
      /* Create new component to render the terminal assignment diagram */
      FTCircuit.ComponentList<FTComponent> new_comps = new FTCircuit.ComponentList<FTComponent>();
      // Any exception outside the per-component handler is swallowed, and comps is returned
      // without the new components appended.
      try
      {
        foreach (FTComponent comp in comps)
        {
          // A failure while building one table skips only that component. Components already
          // rendered into new_comps are kept.
          try
          {
            // Only text boxes flagged as terminal assignment diagrams that carry diagram
            // attributes are processed. Every other component passes through unchanged.
            if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsTerminalAssignmentDiagram && comp.GraphProps.text_box.TerminalAssignmentDiagram != null)
            {
              // Cancellation returns null rather than comps, so the caller must handle a null
              // result. The flag is checked once per diagram component, not once per terminal.
              if (worker != null && worker.CancellationPending) { return null; }

              FTCircuit.GenericAttribs tad = comp.GraphProps.text_box.TerminalAssignmentDiagram;
              // Holds one line per terminal. Each line starts with an eight-digit row number, and
              // its fields are separated by tabs.
              List<String> tat_content = new List<string>();

              /* iterate through all terminals of component's terminal strip */
              if (uid_map.ContainsKey(comp.GraphProps.text_box.TerminalAssignmentDiagram.reference_id))
              { /* find terminal strip for given component key */
                // The reference_id must map to an FTComponent. If it does not, no rows are
                // collected, but the template is still rendered, with an empty table.
                Object ts = uid_map[comp.GraphProps.text_box.TerminalAssignmentDiagram.reference_id];
                if (ts is FTComponent)
                {
                  FTComponent component = (FTComponent)ts;
                  // Row numbers start at 1 and advance only when a line is added. A terminal whose
                  // connlink has a null designation adds no line and uses no number.
                  int row = 1;
                  foreach (FTComponent.Symbol.Terminal term in component.TerminalStrip.terminals)
                  {
                    // Starts as ref_circ and is replaced through the out parameter when the
                    // terminal is found elsewhere in the project. The connector lookups further
                    // down then search the circuit that actually holds the terminal.
                    FTCircuit circuit = ref_circ;

                    /* lookup terminal in circuit of terminal strip */
                    FTComponent term_comp = ref_circ.FindComponent(term.terminal_id);
                    /* if not in same circuit lookup terminal in other circuits (in mulitpage format) */
                    if (term_comp == null && prj != null)
                    { term_comp = prj.FindComponent(term.terminal_id, out circuit); }

                    // Terminals found as _e15a_ objects get a full twelve-column row from their
                    // connlink. Terminals not found, or of any other type, get the two-column
                    // fallback line in the else branch.
                    if (term_comp != null && term_comp.ObjType == FTObject.ObjectType._e15a_)
                    {
                      var term_term_id = term_comp.connlink;

                      // All ten fields default to empty, so a missing or unresolved side still
                      // gives a row with the same number of columns.
                      string int_comp_id = "";
                      string int_comp_descr = "";
                      string int_comp_ext_descr = "";
                      string int_term_id = "";
                      string int_page_name = "";
                      string ext_comp_id = "";
                      string ext_comp_descr = "";
                      string ext_comp_ext_descr = "";
                      string ext_term_id = "";
                      string ext_page_name = "";

                      // The source object_id only has to appear somewhere in source.path. The
                      // first match fills the internal fields and breaks. If there is no match,
                      // the internal fields stay empty.
                      if (term_term_id.source.path != null)
                      {
                        foreach (long cid in term_term_id.source.path)
                        {
                          if (term_term_id.source.object_id == cid)
                          {
                            /* found internal connector */
                            int_comp_id = term_term_id.source.target;

                            // The circuit holding the terminal is searched first. uid_map is used
                            // as a fallback, and only when its entry is an FTConnector.
                            FTConnector int_term_comp_con = circuit._ff33_(term_term_id.source.object_id);
                            /* if not found in same circuit lookup connector in other circuits (in mulitpage format) */
                            if (int_term_comp_con == null && uid_map.ContainsKey(term_term_id.source.object_id) && uid_map[term_term_id.source.object_id] is FTConnector)
                            { int_term_comp_con = (FTConnector)uid_map[term_term_id.source.object_id]; }

                            if (int_term_comp_con != null)
                            {
                              /* get internal component */
                              FTComponent int_comp = int_term_comp_con.component;

                              if (int_comp != null)
                              {
                                // A component that belongs to a group is replaced by its group
                                // root, so identifier and descriptions come from the root.
                                if (int_comp._f38b5_)
                                {
                                  /* use parent component for groups */
                                  int_comp = int_comp.GetGroupRoot();
                                }

                                // The page and terminal column is source.terminal, a dot, then
                                // source.component. For example, "P2" and "K1" give "P2.K1". An
                                // empty source.terminal drops the dot and gives just "K1".
                                int_term_id = term_term_id.source.component;
                                int_page_name = term_term_id.source.terminal + ".";
                                if (String.IsNullOrEmpty(term_term_id.source.terminal))
                                { int_page_name = ""; }

                                // A linked _e15a_ part takes its designation, label and note from
                                // its own connlink. The note only replaces the empty default when
                                // it is non-empty.
                                if (int_comp.ObjType == FTObject.ObjectType._e15a_ && int_comp.connlink != null)
                                {
                                  int_comp_id = int_comp.connlink.designation;
                                  int_comp_descr = int_comp.connlink.display_label;
                                  if (!String.IsNullOrEmpty(int_comp.connlink.note))
                                  {
                                    int_comp_ext_descr = int_comp.connlink.note;
                                  }
                                }
                                else
                                {
                                  // Other parts use their designation, or the PotentialDesignation
                                  // attribute for circuit terminals. A null result becomes an
                                  // empty string so it can be concatenated into the row.
                                  int_comp_descr = int_comp.designation;
                                  if (int_comp.is_circuit_terminal)
                                  {
                                    int_comp_descr = int_comp.GetAttributeValue(FTConst.PotentialDesignation);
                                  }
                                  if (int_comp_descr == null) { int_comp_descr = ""; }

                                  // The extended description comes from _f2fa3_, which is given
                                  // uid_map and translations.
                                  int_comp_ext_descr = _f2fa3_(int_comp, uid_map, translations);
                                }
                              }
                            }

                            /* found internal connector */
                            break;
                          }
                        }
                      }

                      // The destination side mirrors the source side exactly, but fills the ext_
                      // fields used by columns 7 to 10.
                      if (term_term_id.destination.path != null)
                      {
                        foreach (long cid in term_term_id.destination.path)
                        {
                          if (term_term_id.destination.object_id == cid)
                          {
                            /* found external connector */
                            ext_comp_id = term_term_id.destination.target;

                            FTConnector term_comp_con = circuit._ff33_(term_term_id.destination.object_id);
                            /* if not found in same circuit lookup connector in other circuits (in mulitpage format) */
                            if (term_comp_con == null && uid_map.ContainsKey(term_term_id.destination.object_id) && uid_map[term_term_id.destination.object_id] is FTConnector)
                            { term_comp_con = (FTConnector)uid_map[term_term_id.destination.object_id]; }

                            if (term_comp_con != null)
                            {
                              /* get external component */
                              FTComponent ext_comp = term_comp_con.component;

                              if (ext_comp != null)
                              {
                                if (ext_comp._f38b5_)
                                {
                                  /* use parent component for groups */
                                  ext_comp = ext_comp.GetGroupRoot();
                                }

                                ext_term_id = term_term_id.destination.component;
                                ext_page_name = term_term_id.destination.terminal + ".";
                                if (String.IsNullOrEmpty(term_term_id.destination.terminal))
                                { ext_page_name = ""; }

                                if (ext_comp.ObjType == FTObject.ObjectType._e15a_ && ext_comp.connlink != null)
                                {
                                  ext_comp_id = ext_comp.connlink.designation;
                                  ext_comp_descr = ext_comp.connlink.display_label;
                                  if (!String.IsNullOrEmpty(ext_comp.connlink.note))
                                  {
                                    ext_comp_ext_descr = ext_comp.connlink.note;
                                  }
                                }
                                else
                                {
                                  ext_comp_descr = ext_comp.designation;
                                  if (ext_comp.is_circuit_terminal)
                                  {
                                    ext_comp_descr = ext_comp.GetAttributeValue(FTConst.PotentialDesignation);
                                  }
                                  if (ext_comp_descr == null) { ext_comp_descr = ""; }

                                  ext_comp_ext_descr = _f2fa3_(ext_comp, uid_map, translations);
                                }
                              }
                            }

                            /* found external connector */
                            break;
                          }
                        }
                      }

                      /* don't allow NULL values */
                      if (term_term_id.designation != null)
                      {
                        // Columns are: 0 row, 1 designation, 2 level, 3 internal id, 4 internal
                        // description, 5 internal extra description, 6 internal page.terminal, 7
                        // to 10 the same for the external side, 11 tooltip. For example, row 7
                        // starts "00000007". The tooltip is not passed through TrimTabs and is
                        // later parsed for link lines.
                        tat_content.Add(String.Format("{0:D8}", row++) + "\t" +
                          TrimTabs(term_term_id.designation) + "\t" +
                          TrimTabs(term_term_id.level.ToString()) + "\t" +
                          TrimTabs(int_comp_id) + "\t" +
                          TrimTabs(int_comp_descr) + "\t" +
                          TrimTabs(int_comp_ext_descr) + "\t" +
                          TrimTabs(int_page_name) + TrimTabs(int_term_id) + "\t" +
                          TrimTabs(ext_comp_id) + "\t" +
                          TrimTabs(ext_comp_descr) + "\t" +
                          TrimTabs(ext_comp_ext_descr) + "\t" +
                          TrimTabs(ext_page_name) + TrimTabs(ext_term_id) + "\t" +
                          term_term_id.tooltip);
                      }
                    }
                    else
                    {
                      // The fallback line has only the row number and the label, or "?" when the
                      // label is empty. With fewer than 11 columns, the template fills only the
                      // terminal identifier for it and clears the other cells.
                      String term_name = term.label;
                      if (String.IsNullOrEmpty(term_name)) { term_name = "?"; }
                      tat_content.Add(String.Format("{0:D8}\t", row++) + term_name);
                    }
                  }
                }
              }


              // By default every collected row is visible. row_count below receives the full count
              // before any paging narrows this window.
              int tat_start_row = 0;
              int tat_end_row = tat_content.Count - 1;
              // Set only when list_page_index selects a page. Together with an emptied list, it
              // triggers the empty placeholder after import.
              bool grouped = false;

              /* determine number of rows (in terminal assignment tool) */
              comp.GraphProps.text_box.TerminalAssignmentDiagram.row_count = tat_content.Count;

              /* skip and end rows based on groups */
              if (comp.GraphProps.text_box.TerminalAssignmentDiagram.rows_per_page > 0)
              {
                if (ref_circ.list_page_index > 0)
                {
                  // Rows are split into pages of rows_per_page rows, and list_page_index selects the page. With a
                  // size of 20 and list_page_index 2, rows 40..59 stay visible. A start index beyond the
                  // row count clears the content, and later an empty placeholder is created.
                  int tat_group_start_row = ref_circ.list_page_index * comp.GraphProps.text_box.TerminalAssignmentDiagram.rows_per_page;
                  // A start exactly equal to Count is not cleared. With 40 rows, a page size of 20
                  // and page 2, the start is 40 and the end 59, so all rows 0 to 39 stay in the
                  // table but are hidden.
                  if (tat_group_start_row > tat_content.Count)
                  { /* group above number of entries */
                    tat_content.Clear();
                  }
                  else
                  {
                    tat_start_row = tat_group_start_row;
                  }
                  grouped = true;
                }

                // The end is limited only when there are more rows than a page holds. For example,
                // 15 rows with a page size of 20 keep end 14, and 30 rows on page 1 give start 20
                // and end 39.
                if (tat_content.Count > comp.GraphProps.text_box.TerminalAssignmentDiagram.rows_per_page)
                {
                  tat_end_row = tat_start_row + comp.GraphProps.text_box.TerminalAssignmentDiagram.rows_per_page - 1;
                }
              }

              // Absolute values keep the expansion factors positive for mirrored components. The
              // same values are passed to _f2f9b_.
              double expansion_scale_x = Math.Abs(comp.GraphProps.scale_x);
              double expansion_scale_y = Math.Abs(comp.GraphProps.scale_y);

              // The default template is used unless the diagram names its own. If building that
              // path throws, the default filename is kept.
              string ct_filename = Path.Combine(SharedResources.TemplatePath, "terminal-assignment-diagram.xml");
              try
              {
                if (comp.GraphProps.text_box.TerminalAssignmentDiagram.template != null)
                { ct_filename = Path.Combine(SharedResources.TemplatePath, comp.GraphProps.text_box.TerminalAssignmentDiagram.template); }
              }
              catch { }

              /* render result with template */
              {
                FTCircuit ct_circ = null;
                // The project name is passed to TransDoc when "~" tokens in the template are
                // translated.
                string tat_project_name = ref_circ._f2e4f_(prj);

                // ct_row_ctrl is the tat_content index being written, or -1 outside the row block.
                // ct_row_idx is the current template line. ct_row_line is the index the loop
                // rewinds to so the row block repeats.
                int ct_row_ctrl = -1;
                int ct_row_idx = 0;
                int ct_row_line = -1;

                {
                  // The loop reads ctemp_lines[ct_row_idx] before its length check, so the
                  // template must have at least one line.
                  string[] ctemp_lines = SharedResources.ReadTemplateLines(ct_filename);

                  using (MemoryStream ctemp_ms = new MemoryStream())
                  {
                    using (StreamWriter ctemp = new StreamWriter(ctemp_ms))
                    {
                      // The template's own styles section is dropped. A generated one is written
                      // in its place just before the tables section.
                      bool in_style_section = false;
                      while (true)
                      {
                        string ctemp_line = ctemp_lines[ct_row_idx];

                        // The closing check must come first, so that the "</section>" line itself
                        // is skipped and the flag is cleared. Otherwise the whole remainder of the
                        // template would be skipped.
                        if (in_style_section && ctemp_line.Contains("</section>"))
                        {
                          in_style_section = false;
                          ct_row_idx++;
                          continue;
                        }

                        if (in_style_section || ctemp_line.Contains("<section type=\"styles\""))
                        {
                          in_style_section = true;
                          ct_row_idx++;
                          continue;
                        }

                        // Each "~word" token, including a bare "~", is replaced by its TransDoc
                        // translation for this project.
                        if (ctemp_line.Contains("~"))
                        {
                          MatchCollection style_matches = Regex.Matches(ctemp_line, @"(~\w*)");
                          foreach (Match m in style_matches)
                          {
                            if (m.Success && m.Groups.Count > 1)
                            {
                              ctemp_line = ctemp_line.Replace(m.Groups[1].ToString(), SharedResources.TransDoc(m.Groups[1].ToString(), tat_project_name, false));
                            }
                          }
                        }

                        // Writes two styles, "head" and "default", from the diagram's font and
                        // colors. Colors are ARGB as eight hex digits, so opaque red is
                        // "#FFFF0000". Height is fixed at 8, which matches the divisor used for
                        // expansion_scale.
                        if (ctemp_line.Contains("<section type=\"tables\""))
                        {
                          ctemp.WriteLine("<section type=\"styles\">");

                          StringBuilder sb = new StringBuilder();

                          ctemp.Write("<style name=\"head\" ");

                          sb.Append("font=\"" + comp.GraphProps.text_box.TerminalAssignmentDiagram.font_name + "\" ");
                          sb.Append("height=\"" + 8 + "\" ");
                          sb.Append("style=\"" + XMLInOut.FontStyleToString(comp.GraphProps.text_box.TerminalAssignmentDiagram.font_style) + "\" ");
                          sb.Append("color=\"" + String.Format("#{0:X8}", comp.GraphProps.text_box.TerminalAssignmentDiagram.fore_color.ToArgb()) + "\" ");
                          sb.Append("fill-color=\"" + String.Format("#{0:X8}", comp.GraphProps.text_box.TerminalAssignmentDiagram.header_bg_color.ToArgb()) + "\" ");
                          sb.Append("grid-color=\"" + String.Format("#{0:X8}", comp.GraphProps.text_box.TerminalAssignmentDiagram.frame_color.ToArgb()) + "\" ");
                          sb.Append("auto-wrap=\"true\" ");

                          ctemp.Write(sb);
                          ctemp.WriteLine("/>");

                          // The default style has the same font, color and grid color as the head
                          // style, but no fill color.
                          sb = new StringBuilder();

                          ctemp.Write("<style name=\"default\" ");

                          sb.Append("font=\"" + comp.GraphProps.text_box.TerminalAssignmentDiagram.font_name + "\" ");
                          sb.Append("height=\"" + 8 + "\" ");
                          sb.Append("style=\"" + XMLInOut.FontStyleToString(comp.GraphProps.text_box.TerminalAssignmentDiagram.font_style) + "\" ");
                          sb.Append("color=\"" + String.Format("#{0:X8}", comp.GraphProps.text_box.TerminalAssignmentDiagram.fore_color.ToArgb()) + "\" ");
                          sb.Append("grid-color=\"" + String.Format("#{0:X8}", comp.GraphProps.text_box.TerminalAssignmentDiagram.frame_color.ToArgb()) + "\" ");
                          sb.Append("auto-wrap=\"true\" ");

                          ctemp.Write(sb);
                          ctemp.WriteLine("/>");

                          ctemp.WriteLine("</section>");
                          ctemp.WriteLine(ctemp_line);

                          ct_row_idx++;
                          continue;
                        }

                        // For example, font_size 10 gives expansion_scale 1.25, so scale_x 2
                        // becomes exp-scale-x 2.5. leading_below 0.5 at that size gives cell-space
                        // 5.
                        if (ctemp_line.Contains("<table "))
                        {
                          SizeF ct_grid_size = new SizeF((float)comp.GraphProps.text_box.TerminalAssignmentDiagram.font_size, (float)comp.GraphProps.text_box.TerminalAssignmentDiagram.font_size);

                          double ct_grid_space_cell = comp.GraphProps.text_box.TerminalAssignmentDiagram.leading_below * ct_grid_size.Width;
                          double ct_grid_space_line = comp.GraphProps.text_box.TerminalAssignmentDiagram.leading_above * ct_grid_size.Height;
                          double expansion_scale = comp.GraphProps.text_box.TerminalAssignmentDiagram.font_size / 8.0;

                          // The numbers are formatted with the format provider
                          // SharedResources.NumberFormat rather than the thread culture.
                          ctemp_line = ctemp_line.Replace("<table ", "<table " + String.Format(SharedResources.NumberFormat, "exp-scale-x=\"{0}\" exp-scale-y=\"{1}\" line-space=\"{2}\" cell-space=\"{3}\" ",
                            expansion_scale_x * expansion_scale, expansion_scale_y * expansion_scale, ct_grid_space_line, ct_grid_space_cell));
                          ctemp.WriteLine(ctemp_line);

                          /* add internal links */
                          if (tat_content != null && tat_content.Count > 0)
                          {
                            ctemp.WriteLine("<links>");

                            // Keys are complete link lines. Rows whose tooltips produce the same
                            // link, with the same color, write it only once.
                            Hashtable link_done = new Hashtable();

                            {
                              // Holds the position sets of plug links already written. Each new
                              // link on the same level is checked against them for overlap.
                              List<LevelMap> linked = new List<LevelMap>(tat_content.Count);

                              bool need_overlap = false;

                              /* generate link lines */
                              for (int i = 0; i < tat_content.Count; i++)
                              {
                                string[] cols = tat_content[i].Split('\t');
                                if (cols.Length > 10)
                                {
                                  // The tooltip is split on the characters '-', '>', ' ', '(' and
                                  // ')'. The tokens then alternate between a level and a position
                                  // list. For example, "2 --> (3;5;)" gives level "2" and
                                  // positions "3;5;".
                                  string[] link_to_pins = cols[11].Split("--> ()".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                                  if (link_to_pins.Length > 1)
                                  {
                                    // Tokens are taken in pairs, and an odd trailing token is
                                    // ignored.
                                    for (int ltp = 0; ltp < link_to_pins.Length / 2; ltp++)
                                    {
                                      string track_pins = link_to_pins[2 * ltp + 1].TrimEnd(';');
                                      need_overlap = false;

                                      // A level that is not an integer throws. The per-component
                                      // handler catches this, so no table is produced for that
                                      // component.
                                      int track_level = Int32.Parse(link_to_pins[2 * ltp]);

                                      string link_line = "<link type=\"plug\" level=\"" + link_to_pins[2 * ltp] + "\"";

                                      // Level 0 gives a cable link with no level attribute. Cables
                                      // are neither checked for overlap nor recorded in linked.
                                      if (track_level == 0)
                                      {
                                        link_line = "<link type=\"cable\"";
                                      }
                                      else
                                      {
                                        // Collects this link's positions. A duplicate position is
                                        // recorded only once.
                                        LevelMap ctr = new LevelMap();
                                        ctr.level = track_level;
                                        foreach (string ltp_loop in track_pins.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                                        {
                                          int ltp_loop_val = Int32.Parse(ltp_loop);

                                          if (!ctr.levels.Contains(ltp_loop_val))
                                          {
                                            ctr.levels.Add(ltp_loop_val, true);
                                          }
                                          
                                          /* check if there are other links with same track level in range*/
                                          foreach (LevelMap l in linked)
                                          {
                                            // A position overlaps when it is not one of an earlier
                                            // same-level link's positions but lies strictly
                                            // between that link's MinLevel and MaxLevel. For
                                            // example, position 4 against an earlier level-1 link
                                            // with MinLevel 2 and MaxLevel 6 marks the new link
                                            // red.
                                            if (track_level == l.level && !l.levels.ContainsKey(ltp_loop_val))
                                            {
                                              if (ltp_loop_val > l.MinLevel && ltp_loop_val < l.MaxLevel)
                                              { need_overlap = true; }
                                            }
                                          }

                                        }

                                        // Added only after checking, so a link is never compared
                                        // with itself. Only the later of two overlapping links is
                                        // colored.
                                        linked.Add(ctr);
                                      }

                                      // The trailing ';' was trimmed from track_pins, so positions
                                      // are written as, for example, "3;5".
                                      link_line = link_line + " positions=\"" + track_pins + "\"";
                                      if (need_overlap)
                                      {
                                        link_line = link_line + " color=\"#FFFF0000\"";
                                      }
                                      link_line = link_line + " />";

                                      if (link_done.ContainsKey(link_line) == false)
                                      {
                                        ctemp.WriteLine(link_line);
                                        link_done.Add(link_line, true);
                                      }
                                    }
                                  }
                                }
                              }
                            }

                            ctemp.WriteLine("</links>");
                          }

                          ct_row_idx++;
                          continue;
                        }

                        /* find to be filled out row */
                        if (ct_row_line < 0 && ctemp_line.Contains("template=\"terminal-assignment-diagram\"") && tat_content != null && tat_content.Count > 0)
                        {
                          ct_row_ctrl = 0;
                          ct_row_line = ct_row_idx - 1;
                        }

                        if (ct_row_ctrl >= 0 && ctemp_line.Contains("</row"))
                        {
                          // With 3 rows, ctrl goes 0→1 and rewinds, then 1→2 and rewinds, then
                          // 2→3, which ends the block, and writing continues after the "</row"
                          // line.
                          if ((ct_row_ctrl = ct_row_ctrl + 1) >= tat_content.Count)
                          { ct_row_ctrl = -1; }
                          else
                          { ct_row_idx = ct_row_line; }
                        }

                        /* process row */
                        if (ct_row_ctrl >= 0)
                        {
                          /* adjust visibility of row based on group rows */
                          if (ctemp_line.Contains("<row"))
                          {
                            // Rows outside the page window are still written but marked invisible.
                            // For example, with start 20 and end 39, row 5 is hidden.
                            if (ct_row_ctrl < tat_start_row || ct_row_ctrl > tat_end_row)
                            {
                              ctemp_line = ctemp_line.Replace("<row", "<row visible=\"false\""); /* hide row */
                            }
                          }

                          /* extract terminal information */
                          string[] ct_row = System.Security.SecurityElement.Escape(tat_content[ct_row_ctrl]).Split('\t');
                          // The row is XML-escaped before splitting, so '&' and '<' become
                          // entities. Tabs are left alone, so the columns split exactly as they
                          // were built.
                          if (ct_row.Length > 1)
                          {
                            // "#" is the default placeholder. A var attribute names a different
                            // one. Replace changes every occurrence of it on the line.
                            String ct_name = "#";

                            if (ctemp_line.Contains("var=\""))
                            {
                              Match m = Regex.Match(ctemp_line, @"var\s*=\s*""(.*?)""");
                              if (m.Success && m.Groups.Count > 1)
                              { ct_name = m.Groups[1].ToString(); }
                            }

                            if (ctemp_line.Contains("content=\""))
                            {
                              if (ctemp_line.Contains("content=\"term-ident-and-level\""))
                              {
                                // The level is appended unless it is "1". For example, designation
                                // X1 at level 2 shows "X1 / 2". Fallback lines have no level, so
                                // they show only the label.
                                if (ct_row.Length > 2 && ct_row[2] != "1")
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[1] + " / " + ct_row[2]);
                                }
                                else
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[1]);
                                }
                              }
                              else if (ctemp_line.Contains("content=\"term-ident\""))
                              {
                                ctemp_line = ctemp_line.Replace(ct_name, ct_row[1]);
                              }

                              // Only full rows fill the remaining cells, by column offset.
                              // int-con-ident takes column 3, int-comp-descr takes column 5 (the
                              // extra description), and the external cells take columns 7 to 10.
                              if (ct_row.Length > 10)
                              {
                                if (ctemp_line.Contains("content=\"term-level\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[2]);
                                }
                                else if (ctemp_line.Contains("content=\"int-con-ident\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[3]);
                                }
                                else if (ctemp_line.Contains("content=\"int-comp-ident\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[4]);
                                }
                                else if (ctemp_line.Contains("content=\"int-comp-descr\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[5]);
                                }
                                else if (ctemp_line.Contains("content=\"int-page-path\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[6]);
                                }
                                else if (ctemp_line.Contains("content=\"ext-con-ident\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[7]);
                                }
                                else if (ctemp_line.Contains("content=\"ext-comp-ident\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[8]);
                                }
                                else if (ctemp_line.Contains("content=\"ext-comp-descr\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[9]);
                                }
                                else if (ctemp_line.Contains("content=\"ext-page-path\""))
                                {
                                  ctemp_line = ctemp_line.Replace(ct_name, ct_row[10]);
                                }

                              }
                              else
                              {
                                // Cells of fallback rows have their placeholder cleared to an
                                // empty string.
                                ctemp_line = ctemp_line.Replace(ct_name, "");
                              }

                              // The var attribute is removed after substitution, so it never
                              // reaches the renderer.
                              ctemp_line = Regex.Replace(ctemp_line, @"var\s*=\s*"".*?""", "");
                            }
                          }
                        }
                        else
                        {
                          /* check for terminal-strip-ident */
                          String ct_name = "#";

                          if (ctemp_line.Contains("var=\""))
                          {
                            Match m = Regex.Match(ctemp_line, @"var\s*=\s*""(.*?)""");
                            if (m.Success && m.Groups.Count > 1)
                            { ct_name = m.Groups[1].ToString(); }
                          }

                          if (ctemp_line.Contains("content=\""))
                          {
                            if (ctemp_line.Contains("content=\"term-strip-ident\""))
                            {
                              // Outside the row block, only the term-strip-ident cell is filled,
                              // with the escaped reference_name of the diagram.
                              ctemp_line = ctemp_line.Replace(ct_name, System.Security.SecurityElement.Escape(comp.GraphProps.text_box.TerminalAssignmentDiagram.reference_name));
                            }
                            ctemp_line = Regex.Replace(ctemp_line, @"var\s*=\s*"".*?""", "");
                          }
                        }

                        ctemp.WriteLine(ctemp_line);

                        // The loop ends after the last template line. Rewinds inside the row block
                        // keep it running until every row has been written.
                        if ((++ct_row_idx) >= ctemp_lines.Length)
                        { break; }
                      }

                      // The writer buffers text, so it must be flushed before the stream is
                      // rewound. Rendering happens inside the using block, because disposing the
                      // writer would also close the memory stream.
                      ctemp.Flush();

                      ctemp_ms.Position = 0;
                      {
                        FTTable.TableRenderer tr = new FTTable.TableRenderer();
                        // A null render result leaves ct_circ null, and then nothing is added for
                        // this component.
                        MemoryStream ctemp_ms_expanded = tr.Render(ctemp_ms, false);
                        if (ctemp_ms_expanded != null)
                        {
                          XMLInOut x = new XMLInOut(null);

                          x._f475c_ = true;
                          if (x.open_stream(ctemp_ms_expanded))
                          {
                            ct_circ = x.Import_FT2(null, null);
                          }
                        }
                      }
                    }
                  }
                }

                if (ct_circ != null)
                {
                  // When paging cleared the rows, the imported components are replaced by one
                  // _e15b_ group holding a single empty component. Both are added, with the group
                  // last.
                  if (grouped == true && tat_content.Count < 1)
                  {
                    /* create empty placeholder */
                    FTComponent ct_grp = new FTComponent(FTObject.ObjectType._e15b_);
                    ct_grp._f38a6_ = true;

                    FTComponent ct_cmp = new FTComponent(FTObject.ObjectType.Component);
                    ct_grp._f388a_ = new FTCircuit.ComponentList<FTComponent>(1, comps._fea7_);
                    ct_grp._f388a_.Add(ct_cmp);
                    ct_cmp.GroupParent = ct_grp;

                    ct_circ.Components = new FTCircuit.ComponentList<FTComponent>(2, comps._fea7_);
                    ct_circ.Components.Add(ct_cmp);
                    ct_circ.Components.Add(ct_grp);

                  }

                  // new_comps is handed to _f2f9b_ with the diagram component and both scales. It
                  // is the only list appended to comps afterwards.
                  _f2f9b_(ref_circ, new_comps, comp, expansion_scale_x, expansion_scale_y, ct_circ, false);
                }
              }
            }
          }
          catch { }
        }


        // Generated parts are appended only after the loop, so comps is not changed while it is
        // being enumerated.
        if (new_comps.Count > 0)
        {
          comps.AddRange(new_comps);
        }

      }
      catch { }
      // Returns the same list instance that was passed in, with any new components appended.
      return comps;
    }

    /// <summary>
    /// Walks comps and asks _f2fb1_ to rebuild components whose text box needs it. updated is only
    /// ever set to true, never reset, so the caller must initialise it. Returns comps with the new
    /// parts appended, or null on cancellation.
    /// </summary>
    private static FTCircuit.ComponentList<FTComponent> _f2fb0_(
      FTCircuit.ComponentList<FTComponent> comps,
      FTCircuit ref_circ,
      FTProject prj,
      Hashtable uid_map,
      SharedResources.TranslationTable translations,
      ref bool updated,
      BackgroundWorker worker)
    {
      /* real-time circuit creation */
      FTCircuit.ComponentList<FTComponent> new_comps = new FTCircuit.ComponentList<FTComponent>();
      // Exceptions outside the loop are swallowed, and comps is returned without the new
      // components appended.
      try
      {
        foreach (FTComponent comp in comps)
        {
          /* general solution for master-page-template-support */
          try
          {
            // A black text box whose _f388b_ has a non-transparent color is always flagged for
            // update, so it is rebuilt against that background on each pass.
            if (comp._f388b_ != null && FTCompare.ColorEqual(comp.GraphProps.text_box.color, Color.Black) && !FTCompare.ColorEqual(comp._f388b_.GraphProps.color, Color.Transparent))
            { /* Black is dependent on the master-page-template background color */
              comp.GraphProps.text_box._f35ad_.update = true; /* enforce update if master-page-template was loaded after the page-template */
            }

            // An update runs when it is requested, when the stored page value differs from list_page_index,
            // or when the component has no _f388b_ yet.
            if (comp.GraphProps.text_box != null
            && comp.GraphProps.text_box._f35ba_
            && comp.GraphProps.text_box._f35ad_ != null
            && (comp.GraphProps.text_box._f35ad_.update
            || comp.GraphProps.text_box._f35ad_._f2db6_ != ref_circ.list_page_index /* circuit was updated since last creation */
            || comp._f388b_ == null)
            )
            { /* request to update circuit component models */
              // Cancellation returns null before _f2fb1_ runs for this component.
              if (worker != null && worker.CancellationPending) { return null; }
              // _f2fb1_ receives the list's _fea7_ value and new_comps. A true result is recorded
              // through the ref flag.
              if (_f2fb1_(ref_circ, comp, comps._fea7_, new_comps, translations, prj))
              {
                updated = true;
              }
            }
          }
          catch { }
        }

        /* append new components */
        if (new_comps.Count > 0)
        {
          // Components built by _f2fb1_ are appended once, after the walk is finished.
          comps.AddRange(new_comps);
        }
      }
      catch { }
      // Returns the same list instance that was passed in.
      return comps;
    }
    #endregion
  }
}
