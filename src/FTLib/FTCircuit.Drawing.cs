/*
 * Draws a circuit's components, connectors and attached lines onto a Graphics surface at a given
 * offset and zoom. In PDF object-reference mode it draws nothing and instead records, for each
 * object ID, the export page it lands on. _f2f37_ makes one pass per ZLocation value and filters
 * components by layer visibility, snapping and view. For each remaining component it draws the
 * shapes with layer overrides, the selection overlay, the link arrow, the connectors and the
 * lines. _f2f3b_ builds the line-ID sets that make line drawing interrupt a first or last segment.
 * Shared state in SharedResources is changed under SharedResources.DrawLock during the call and
 * reset before it returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


#pragma warning disable 162


namespace FTLib
{
  public partial class FTCircuit
  {

    /// <summary>
    /// Returns true only when every ZLocation pass completes. It returns false when the worker asks
    /// for cancellation or when an exception leaves the inner block, since exceptions are
    /// swallowed. The offset is subtracted from component origins for drawing, and zoom scales
    /// every coordinate and pen width. The worker, when given, is polled once per drawable
    /// component.
    /// </summary>
    public bool _f2f37_(Graphics g, long view_id, SizeD offset, double zoom, bool show_selection, bool use_drawing_cache, FTProject prj, object dummy_sp, System.ComponentModel.BackgroundWorker worker)
    {
      // Stays false: success is reported only by the explicit return true at the end of the inner
      // block.
      bool rez = false;

      try
      {
        // Stock pens stay off for the whole call; the finally block turns them back on however the
        // method exits.
        SharedResources.UseStockPens = false;

        // This single options object is shared by every component in the pass. Line thickness,
        // colour and style are rewritten before each component's Draw, so no override carries over
        // from the previous component.
        FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions default_draw_params = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);

        default_draw_params._fea7_ = _fea7_;

        default_draw_params._f36ec_ = false; // use invert aware pen, we do NOT want to blend in the canvas

        // Saved so that the cancellation path, the success path and the exception path can each
        // put the flag back.
        bool old_force_white = SharedResources.OptionFlag7;

        // Computed once and reused when content-info attributes are resolved into text further
        // down.
        string page_root = _f2e4f_(prj);

        lock (SharedResources.DrawLock)
        {
          // Collects arrow nodes across all lines in the pass, but line drawing receives it only
          // when chess_board_dash is set; otherwise null is passed.
          HashSet<Point> drawn_arrow_nodes = new HashSet<Point>();

          // Without the drawing cache, OptionFlag7 is cleared for this pass and restored from
          // old_force_white on exit.
          if (use_drawing_cache == false)
            SharedResources.OptionFlag7 = false;

          // Für das PdfFont Characterizing muss der Drawing Engine Cache an den Canvas der FTCircuit Objekte gelegt werden, da hierfür eine Object/Page MAP verwendet wird,
          // wird für alle Komponenten diese ObjectRef als Referenz auf die Referenz des Cache-Canvas gelegt
          // alle weiteren Grafik-Objecte, die auf des DEng Cache-Canvas gezeichnet werden sind diesem Canvas selber als Referenz zugeordnet (DEng)
          try
          {
            bool object_ref_mode = SharedResources.OptionFlag8;
            // In object-reference mode the circuit's own ID is mapped to the current ExportCounter
            // page, as is done below for components.
            if (object_ref_mode)
            {
              bool has_circuit_refs = SharedResources.PDFObjectRefPages != null && SharedResources.PdfDocument != null;
              if (has_circuit_refs) SharedResources.PDFObjectRefPages[ID] = SharedResources.ExportCounter;
            }


            // Connector IDs must be unique. A duplicate makes Add throw, the empty catch swallows
            // it, and the map is left partly filled.
            Dictionary<long, FTConnector> connectorsById = new Dictionary<long, FTConnector>();

            try
            {
              List<FTConnector> conn_buffer = new List<FTConnector>();
              foreach (FTComponent c in Components)
              {
                foreach (FTConnector conn in c.GetAllConnectors(conn_buffer)) connectorsById.Add(conn.ID, conn);
              }
            }
            catch { }

            Dictionary<long, bool> interrupt_first_line_segment = null; Dictionary<long, bool> interrupt_last_line_segment = null;
            // Both dictionaries always come back non-null, and they are empty unless the Diagnosis
            // feature is enabled.
            _f2f3b_(out interrupt_first_line_segment, out interrupt_last_line_segment);

            // The four dash maps and chess_board_dash keep their null/false defaults unless the
            // project's connection style is not the default value.
            Dictionary<int, List<Point>> dashes_present_dl = null;
            Dictionary<int, List<Point>> dashes_present_lr = null;
            Dictionary<int, List<Point>> dashes_present_ur = null;
            Dictionary<int, List<Point>> dashes_present_ul = null;
            bool chess_board_dash = false;
            CircuitConnectionStyle cad_type = _f2e50_(prj);
            if (cad_type != default(CircuitConnectionStyle))
            {
              _f3154_(view_id, ref dashes_present_dl, ref dashes_present_lr, ref dashes_present_ur, ref dashes_present_ul, ref chess_board_dash);
            }


            // Enum.GetValues yields the values in ascending order of their underlying numbers.
            // Components in lower ZLocation groups are therefore drawn first and can be covered by
            // later groups.
            foreach (FTComponent.ComponentGraphics.ZLocation z_location in Enum.GetValues(typeof(FTComponent.ComponentGraphics.ZLocation)))
            {
              // Reused as the buffer for every GetAllConnectors call in this ZLocation pass.
              List<FTConnector> conn_list = new List<FTConnector>();
              foreach (FTComponent component in Components)
              {
                if (component.GraphProps.z_location != z_location) continue;
                // When _f38b5_ is set, the layer is taken from the component returned by _f38b1_()
                // rather than from this component.
                int layer = component._f38b5_ ? component._f38b1_().GraphProps.layer : component.GraphProps.layer;
                // The layer must lie in 0..255 to index DrawingLayers.Layers. A null entry counts
                // as visible with no overrides, while a non-null invisible entry hides the
                // component.
                if (layer < 0 || layer > 255 || (DrawingLayers.Layers[layer] != null && !DrawingLayers.Layers[layer].visible)) continue;
                if (component.GraphProps.snap_top != 0 || component.GraphProps.snap_bottom != 0) continue;
                if (_fea2_(component, view_id) == false) continue;

                // The cancellation exit repeats the normal cleanup: it restores OptionFlag7 and
                // calls _f2dae_, then reports false. The finally block still re-enables stock
                // pens.
                if (worker != null && worker.CancellationPending)
                {
                  SharedResources.OptionFlag7 = old_force_white;
                  _f2dae_();
                  return false;
                }

                // In PDF object-reference mode nothing is drawn. The component, its connectors,
                // their lines and the line and component attributes are mapped to the current page
                // instead, and the link lookups further down read from this map.
                bool use_opt = SharedResources.OptionFlag8 && SharedResources.PdfDocument != null;
                if (use_opt)
                {
                  bool has_component_refs = SharedResources.PDFObjectRefPages != null && SharedResources.PdfDocument != null;
                  if (has_component_refs)
                  {
                    SharedResources.PDFObjectRefPages[component.ID] = SharedResources.ExportCounter;
                    foreach (FTConnector conn in component.GetAllConnectors(conn_list))
                    {
                      SharedResources.PDFObjectRefPages[conn.ID] = SharedResources.ExportCounter;

                      if (conn.line != null)
                      {
                        SharedResources.PDFObjectRefPages[conn.line.ID] = SharedResources.ExportCounter;
                        foreach (FTComponent.ComponentAttribute attr in conn.line._f344f_)
                        {
                          SharedResources.PDFObjectRefPages[attr.ID] = SharedResources.ExportCounter;
                        }
                      }
                    }
                    foreach (FTComponent.ComponentAttribute attr in component._f344f_)
                    {
                      SharedResources.PDFObjectRefPages[attr.ID] = SharedResources.ExportCounter;
                    }
                  }
                }
                else
                {
                  // These sentinels (-1, Transparent, STY_NO_VALUE) mean no layer override; they
                  // are replaced only when the layer entry exists.
                  double line_thickness_override = -1;
                  Color color_override = Color.Transparent;
                  LineStyle line_style_override = LineStyle.STY_NO_VALUE;

                  if (DrawingLayers.Layers[layer] != null)
                  {
                    line_thickness_override = DrawingLayers.Layers[layer].stroke_width;
                    color_override = DrawingLayers.Layers[layer].color;
                    line_style_override = DrawingLayers.Layers[layer].stroke_style;
                  }

                  PointD origin = component.GraphProps.origin;
                  // The component's origin is shifted by offset only for drawing and must be
                  // restored afterwards. The restore happens further down, after the selection and
                  // arrow drawing. An exception before it is handled by the catch, which also
                  // restores it.
                  component.GraphProps.origin -= offset;

                  try
                  {
                    // The component counts as having nothing of its own to draw when it has no
                    // layers, or a single layer without primitives. It must also have no text box,
                    // not be _e15b_ or _ec8_, and not be a Bitmap. Only _e159_ components in that
                    // state get a marker here.
                    if ((component.GraphProps.Layers.Length < 1 || (component.GraphProps.Layers.Length < 2 && component.GraphProps.Layers[0].Primitives == null)) &&
                        (component.GraphProps.text_box == null && component.ObjType != FTObject.ObjectType._e15b_ && component.ObjType != FTObject.ObjectType._ec8_) &&
                        !(component.ObjType == FTObject.ObjectType.Bitmap))
                    {
                      if (component.ObjType == FTObject.ObjectType._e159_)
                      {
                        if (component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.Normal)
                        {
                          // The dot is centred in the extent. For a width of 15, center = (15 -
                          // 5.0625) / 2 = 4.96875, so the dot starts 4.97 units in from the origin
                          // and is then scaled by zoom.
                          double d = 5.0625;
                          double center = (component.GraphProps.extent.Width - d) / 2;

                          // The layer colour wins when it is not Transparent; otherwise the marker
                          // is black.
                          SolidBrush b = SharedResources.GetBrush(!FTCompare.ColorEqual(color_override, Color.Transparent) ? color_override : Color.Black);
                          FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.FillEllipse(g, b, (float)((component.GraphProps.origin.X + center) * zoom), (float)((component.GraphProps.origin.Y + center) * zoom), (float)(d * zoom), (float)(d * zoom));
                        }
                        else if (component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.Small)
                        {
                          double d = 3;
                          double center = (component.GraphProps.extent.Width - d) / 2;

                          SolidBrush b = SharedResources.GetBrush(!FTCompare.ColorEqual(color_override, Color.Transparent) ? color_override : Color.Black);
                          FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.FillEllipse(g, b, (float)((component.GraphProps.origin.X + center) * zoom), (float)((component.GraphProps.origin.Y + center) * zoom), (float)(d * zoom), (float)(d * zoom));
                        }
                        else if (component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.Circle)
                        {
                          Pen pen = SharedResources.GetPen(!FTCompare.ColorEqual(color_override, Color.Transparent) ? color_override : Color.Black);
                          // The circle is inset 3 units on every side, so its size is the extent
                          // minus 6 in each direction.
                          FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawEllipse(g, pen, (float)((component.GraphProps.origin.X + 3) * zoom), (float)((component.GraphProps.origin.Y + 3) * zoom), (float)((component.GraphProps.extent.Width - 6) * zoom), (float)((component.GraphProps.extent.Height - 6) * zoom));
                        }
                      }
                    }
                    else
                    {
                      // Only a positive layer stroke width overrides the thickness; zero or less
                      // resets the override to -1.
                      if (line_thickness_override > 0) default_draw_params.LineThicknessOverride = line_thickness_override; else default_draw_params.LineThicknessOverride = -1;

                      default_draw_params._f2268_ = color_override;
                      default_draw_params.LineStyleOverride = line_style_override;

                      try
                      {
                        // Link targets are resolved only while exporting to PDF, when the project
                        // has a circuit collection and the component has a text box.
                        bool resolve_links = SharedResources.PdfDocument != null && prj != null && prj._f4252_ != null && component.GraphProps.text_box != null;
                        if (resolve_links)
                        {
                          // The target page is reset to 0 first. Each later check that finds a
                          // match overwrites it, so the last matching rule in this block decides
                          // the page.
                          component.GraphProps.text_box._f35b1_ = 0;
                          bool is_linked_text = SharedResources.PDFObjectRefPages != null && component.ObjType == FTObject.ObjectType.Text && component.GraphProps.text_box != null && component.GraphProps.text_box.lines != null;
                          if (is_linked_text)
                          {
                            if (component.GraphProps.text_box.attributeIds != null && component.GraphProps.text_box.attributeIds.Length == 1)
                            {
                              if (SharedResources.PDFObjectRefPages.ContainsKey(component.GraphProps.text_box.attributeIds[0]))
                              {
                                component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[component.GraphProps.text_box.attributeIds[0]];
                              }
                            }


                            string link_refs = null;
                            string content_info = null;
                            try
                            {
                              link_refs = component.GetAttributeValue("link-refs");
                              content_info = component.GetAttributeValue("content-info");



                              // A link-refs value such as "O1234;extra" is split on ';', and the
                              // first field without its leading 'O' is parsed as 1234. A value
                              // that fails to parse skips this rule.
                              if (link_refs != null && link_refs.StartsWith("O"))
                              {
                                string[] tmp = link_refs.Split(";".ToCharArray());

                                long rel_id;
                                if (long.TryParse(tmp[0].Substring(1), out rel_id))
                                {

                                  if (SharedResources.PDFObjectRefPages.ContainsKey(rel_id))
                                  {
                                    component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[rel_id];
                                  }

                                  if (content_info != null)
                                  {
                                    FTCircuit owner_circuit;
                                    // The linked object is looked up across the project when one
                                    // is given, and only in this circuit otherwise.
                                    FTObject linked_object = prj == null ? _f2f34_(rel_id) : prj._f2f34_(rel_id, out owner_circuit);
                                    if (linked_object != null)
                                    {
                                      // Non-empty attribute text of the linked object replaces the
                                      // text box content through _f35b0_.
                                      string content_text = linked_object.GetUserAttributeText(page_root, content_info);
                                      if (!string.IsNullOrEmpty(content_text))
                                      {
                                        component.GraphProps.text_box._f35b0_ = content_text;
                                      }
                                    }
                                  }
                                }
                              }
                            }
                            catch { }



                            if (component.parent_object != null && component.parent_object is FTComponent)
                            {
                              FTComponent hostComponent = (FTComponent)component.parent_object;

                              if (hostComponent.ObjType == FTObject.ObjectType._e15a_ && hostComponent.connlink != null)
                              {
                                // The break ends only the inner loop over one circuit's
                                // components. A matching diagram in a later circuit can still
                                // overwrite the page.
                                foreach (FTCircuit circuit in prj._f4252_)
                                {
                                  foreach (FTComponent candidate in circuit.Components)
                                  {
                                    if (candidate.GraphProps.text_box != null && candidate.GraphProps.text_box.IsTerminalAssignmentDiagram && candidate.GraphProps.text_box.TerminalAssignmentDiagram != null)
                                    {
                                      if (hostComponent.connlink.label == candidate.GraphProps.text_box.TerminalAssignmentDiagram.reference_name && SharedResources.PDFObjectRefPages.ContainsKey(candidate.ID))
                                      {
                                        component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[candidate.ID];
                                        break;
                                      }
                                    }
                                  }
                                }
                              }
                              // Same scheme as above, matching the host cable's _f390c_ against a
                              // cable map's source_name.
                              if (hostComponent.ObjType == FTObject.ObjectType.Cable && hostComponent.Cable != null)
                              {
                                foreach (FTCircuit circuit in prj._f4252_)
                                {
                                  foreach (FTComponent candidate in circuit.Components)
                                  {
                                    if (candidate.GraphProps.text_box != null && candidate.GraphProps.text_box.IsCableMap && candidate.GraphProps.text_box.CableMap != null)
                                    {
                                      if (hostComponent.Cable._f390c_ == candidate.GraphProps.text_box.CableMap.source_name && SharedResources.PDFObjectRefPages.ContainsKey(candidate.ID))
                                      {
                                        component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[candidate.ID];
                                        break;
                                      }
                                    }
                                  }
                                }
                              }
                              // For an _e159_ host that is a circuit terminal, components returned
                              // by _f1973_ for the host ID are compared by their PotentialTarget
                              // comment. An equal, non-empty value with a recorded page sets the
                              // target.
                              if (hostComponent.ObjType == FTObject.ObjectType._e159_ && hostComponent.is_circuit_terminal)
                              {
                                string szpos = hostComponent.GetAttributeComment(FTConst.PotentialTarget);
                                if (string.IsNullOrEmpty(szpos) == false)
                                {
                                  FTComponent[] matched_jumpers = _f1973_(FTObject.Domain.NA, false, hostComponent.ID, prj);
                                  if (matched_jumpers != null)
                                  {
                                    foreach (FTComponent jumper in matched_jumpers)
                                    {
                                      string szpos2 = jumper.GetAttributeComment(FTConst.PotentialTarget);

                                      if (!string.IsNullOrEmpty(szpos2) && szpos == szpos2 && SharedResources.PDFObjectRefPages.ContainsKey(jumper.ID))
                                      {
                                        component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[jumper.ID];
                                      }
                                    }
                                  }
                                }
                              }
                              if (!string.IsNullOrEmpty(hostComponent.external_reference))
                              {
                                FTComponent[] matches = prj._f4252_.GetTriconnectorComponents(true);
                                // More than one match is required because the host itself is among
                                // the returned components.
                                if (matches != null && matches.Length > 1)
                                {
                                  string host_tag = hostComponent.external_reference;
                                  foreach (FTComponent other_device in matches)
                                  {
                                    if (hostComponent != other_device && other_device.external_reference == host_tag && SharedResources.PDFObjectRefPages.ContainsKey(other_device.ID))
                                    {
                                      component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[other_device.ID];
                                    }
                                  }
                                }
                              }
                              if (hostComponent.master_device_id > 0 && SharedResources.PDFObjectRefPages.ContainsKey(hostComponent.master_device_id))
                              {
                                component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[hostComponent.master_device_id];
                              }

                              FTCircuit found_circuit = this;
                              FTComponent[] host_matches = prj._f2f31_(hostComponent.ID, out found_circuit);
                              // The page from this lookup is taken only when exactly one match
                              // comes back.
                              if (host_matches != null && host_matches.Length == 1 && SharedResources.PDFObjectRefPages.ContainsKey(host_matches[0].ID))
                              {
                                component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[host_matches[0].ID];
                              }

                              FTConnector host_conn = hostComponent.FindVirtualConnector();
                              if (host_conn != null)
                              {
                                FTConnector[] conn_matches = prj._f2f33_(host_conn.ID, out found_circuit);
                                // Likewise for the host's virtual connector: a single matching
                                // connector gives the page of its owning component.
                                if (conn_matches != null && conn_matches.Length == 1 && SharedResources.PDFObjectRefPages.ContainsKey(conn_matches[0].component.ID))
                                {
                                  component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[conn_matches[0].component.ID];
                                }
                              }
                            }
                            if (component.parent_object != null && component.parent_object is FTConnector)
                            {
                              FTConnector host_conn = (FTConnector)component.parent_object;

                              // A text box hosted by a connector links to the page recorded for
                              // _f39a5_._f3989_, when that ID is positive and mapped.
                              if (host_conn._f39a5_ != null && host_conn._f39a5_._f3989_ > 0 && SharedResources.PDFObjectRefPages.ContainsKey(host_conn._f39a5_._f3989_))
                              {
                                component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[host_conn._f39a5_._f3989_];
                              }
                            }

                            // The group root's external reference is checked last, so a match here
                            // overrides every earlier rule.
                            FTComponent root_component = component.GetGroupRoot();

                            if (!string.IsNullOrEmpty(root_component.external_reference))
                            {
                              FTComponent[] devices_snap = prj._f4252_.GetTriconnectorComponents(true);
                              if (devices_snap != null && devices_snap.Length > 1)
                              {
                                string root_tag = root_component.external_reference;
                                foreach (FTComponent snap_device in devices_snap)
                                {
                                  if (root_component != snap_device && snap_device.external_reference == root_tag && SharedResources.PDFObjectRefPages.ContainsKey(snap_device.ID))
                                  {
                                    component.GraphProps.text_box._f35b1_ = SharedResources.PDFObjectRefPages[snap_device.ID];
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                      catch { }


                      // Regular layer drawing happens only when _f388b_ is null.
                      if (component._f388b_ == null)
                      {
                        if (component._f3406_ != null && component._f3406_.MoName != null && component._f3406_.MoName.StartsWith("ET.Source."))
                        {
                          // _f36f0_ is switched off just for components whose MoName starts with
                          // "ET.Source." and set back to true, so the shared options stay
                          // unchanged for the next component.
                          default_draw_params._f36f0_ = false;
                          component.GraphProps.Draw(g, zoom, new PointF(0, 0), default_draw_params);
                          default_draw_params._f36f0_ = true;
                        }
                        else
                        {
                          component.GraphProps.Draw(g, zoom, new PointF(0, 0), default_draw_params);
                        }
                      }

                      if (component._f34f1_)
                      {
                        // Components with _f34f1_ set render into the shared render context, which
                        // is drawn and cleared once after all ZLocation passes.
                        component._f373e_(g, null, SharedResources.RenderContext, zoom, _fea7_, new Point(0, 0), false, _f2d21_, _f2d11_, this, false);
                      }
                    }



                    // The selection overlay is drawn over the component's bounds at the shifted
                    // origin, before that origin is restored.
                    if (show_selection && component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected)
                    {
                      SolidBrush b = SharedResources.SelectionBrush;
                      Pen pen = SharedResources.SelectionPen;

                      Rectangle bounds = component.GraphProps._f357c_(0, 0, zoom);

                      // At 0 and 180 degrees the bounds are used as they are. At 90 and 270 the
                      // width and height are swapped around the same centre. For example, bounds
                      // (10, 20, 40, 10) become (25, 5, 10, 40), and both rectangles keep their
                      // centre at (30, 25).
                      if (FTCompare.IsEqual(component.GraphProps.rotation, 0) || FTCompare.IsEqual(component.GraphProps.rotation, 180))
                      {
                        g.FillRectangle(b, bounds);
                        g.DrawRectangle(pen, bounds);
                      }
                      else if (FTCompare.IsEqual(component.GraphProps.rotation, 90) || FTCompare.IsEqual(component.GraphProps.rotation, 270))
                      {
                        Rectangle tmp_rect = new Rectangle(bounds.X + (bounds.Width / 2) - (bounds.Height / 2), bounds.Y + (bounds.Height / 2) - (bounds.Width / 2), (bounds.Height), (bounds.Width));
                        g.FillRectangle(b, tmp_rect);
                        g.DrawRectangle(pen, tmp_rect);
                      }
                      else
                      {
                        // Any other angle is drawn as the rotated four-point polygon of the
                        // bounds.
                        Point[] points = FTObject.RotateRectangle(bounds, component.GraphProps.rotation);

                        points = FTObject.RotateRectangle(bounds, component.GraphProps.rotation);

                        g.FillPolygon(b, points);
                        g.DrawPolygon(pen, points);
                      }
                    }



                    if (component.ObjType == FTObject.ObjectType._e15a_ && component.connlink != null)
                    {
                      PointF[] arrow_head;
                      PointF[] arrow_shaft;
                      // GetArrowPoints returning false skips the arrow; on true, the shaft and
                      // head are drawn in the layer colour or in black.
                      if (GetArrowPoints(component, zoom, 0, 0, out arrow_head, out arrow_shaft))
                      {
                        Color arrow_color = Color.Black;

                        // The arrow pen width is the standard line width scaled by zoom.
                        Pen arrow_pen = SharedResources.GetPen(!FTCompare.ColorEqual(color_override, Color.Transparent) ? color_override : arrow_color, SharedResources.StandardLineWidth * zoom);
                        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, arrow_pen, arrow_shaft[0], arrow_shaft[1]);
                        FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.FillPolygon(g, SharedResources.GetBrush(!FTCompare.ColorEqual(color_override, Color.Transparent) ? color_override : arrow_color), arrow_head);
                      }
                    }


                    // The origin is restored before connectors and lines are drawn. From here on
                    // the offset is handed to line.Draw explicitly instead of being baked into the
                    // origin.
                    component.GraphProps.origin = origin;



                    foreach (FTConnector conn in component.GetAllConnectors(conn_list))
                    {
                      if (conn.GraphProps.visible) conn.Draw(g, zoom, new PointF(0, 0));

                      FTLine line = conn.line;

                      if (line != null && line.GraphProps.point != null)
                      {
                        int layer_l = line.GraphProps.layer;
                        // A line on an out-of-range or hidden layer is skipped, while the loop
                        // continues with the next connector.
                        if (layer_l < 0 || layer_l > 255 || (DrawingLayers.Layers[layer_l] != null && !DrawingLayers.Layers[layer_l].visible)) continue;

                        double line_thickness = line.GraphProps.thickness;
                        Color clr = line.GraphProps.color;
                        LineStyle line_style = line.GraphProps.style;

                        if (DrawingLayers.Layers[layer_l] != null)
                        {
                          FTCircuit.DrawingLayer line_def = DrawingLayers.Layers[layer_l];

                          // Each layer property overrides the line's own value only when it is
                          // set. Here a stroke width of 0 does count as an override, unlike the
                          // component rule above.
                          if (line_def.stroke_width >= 0)
                          {
                            line_thickness = line_def.stroke_width;
                          }
                          if (!FTCompare.ColorEqual(line_def.color, Color.Transparent))
                          {
                            clr = line_def.color;
                          }
                          if (line_def.stroke_style != LineStyle.STY_NO_VALUE)
                          {
                            line_style = line_def.stroke_style;
                          }
                        }

                        // The pen width is the line thickness times zoom, so a thickness of 0.5 at
                        // zoom 4 gives a 2-pixel pen.
                        Pen p = SharedResources.GetPen(zoom, clr, zoom * line_thickness, line_style);

                        // Line geometry is measured from the connector origin plus 5 in each
                        // direction. The offset is negated and scaled by zoom. The interrupt flags
                        // come only from key presence in the dictionaries built by _f2f3b_.
                        line.Draw(g, p, new SizeD(conn.Origin.X + 5, conn.Origin.Y + 5), 1, 1, zoom, _fea7_, new SizeD(offset.Width * -1 * zoom, offset.Height * -1 * zoom).ToSizeF(), -1,
                            show_selection && line.GraphProps.state == FTLine.LineGraphics.State.Selected ? SharedResources.SelectionBrush : null,
                            interrupt_first_line_segment.ContainsKey(line.ID), interrupt_last_line_segment.ContainsKey(line.ID),
                            false, dashes_present_dl, dashes_present_lr, dashes_present_ur, dashes_present_ul, chess_board_dash ? drawn_arrow_nodes : null);
                      }
                    }
                  }
                  catch
                  {
                    // After any exception the component's origin is restored and the loop
                    // continues with the next component; the remaining drawing for this component
                    // is skipped.
                    component.GraphProps.origin = origin;
                  }
                }
              }


              // The image overlay runs only when SaveMode1 or _f2cfe_ is set, and only in the
              // Foreground pass outside PDF object-reference mode.
              if (SharedResources.SaveMode1 || _f2cfe_)
              {
                try
                {
                  if (z_location == FTComponent.ComponentGraphics.ZLocation.Foreground && (SharedResources.OptionFlag8 == false || SharedResources.PdfDocument == null))
                  {
                    RectangleF clip = g.VisibleClipBounds;
                    if (SharedResources.PdfDocument != null) clip = new RectangleF(0, 0, (float)SharedResources.PdfDocument.CurrentPageWidth, (float)SharedResources.PdfDocument.CurrentPageHeight);
                    // The image is placed only when both the drawing surface and the circuit's
                    // real extent are large enough in both directions.
                    if (clip.Width > 200 && clip.Height > 200)
                    {
                      RectangleD realext = this.GetRealExtent();
                      if (realext.Width > 400 && realext.Height > 400)
                      {
                        // Bitmap(Type, string) loads the image from a manifest resource in this
                        // type's assembly, scoped by its namespace.
                        using (Bitmap src = new Bitmap(GetType(), "wm.png"))
                        {
                          float width = clip.Width;
                          float height = clip.Height;
                          float offset_x = 0f;
                          float offset_y = 0f;
                          // The ratio of image size to clip size picks which dimension is
                          // recomputed, and the matching offset moves the image by half the
                          // difference. With an 800x600 clip and a wider ratio, height becomes
                          // 600*800/600 = 800 and offset_y becomes (600-800)/2 = -100.
                          float src_width_zoom_factor = ((float)src.Width / clip.Width);
                          float src_height_zoom_factor = ((float)src.Height / clip.Height);

                          if (src_width_zoom_factor > src_height_zoom_factor)
                          {
                            height = (clip.Height * width / height);
                            offset_y = (clip.Height - height) / 2;
                          }
                          else
                          {
                            width = (clip.Width * height / width);
                            offset_x = (clip.Width - width) / 2;
                          }

                          if (SharedResources.PdfDocument != null)
                          {
                            // The PDF scale is OldDPI * 1.5 / 100, capped at zoom * 1.5. OldDPI
                            // 300 gives 4.5, and at zoom 2 the cap lowers it to 3.
                            double pdf_dpi = SharedResources.PdfDocument.OldDPI * 1.5 / 100.0;

                            if (pdf_dpi > zoom * 1.5)
                            {
                              pdf_dpi = zoom * 1.5;
                            }

                            using (Bitmap bmp = new Bitmap(src, src.Width, src.Height))
                            {
                              // The copy's resolution is set to the Graphics DPI before it is
                              // handed to the PDF document.
                              bmp.SetResolution(g.DpiX, g.DpiY);
                              SharedResources.PdfDocument.DrawImage(bmp, (offset_x * pdf_dpi), (offset_y * pdf_dpi), (int)(width * pdf_dpi), (int)(height * pdf_dpi));
                            }
                          }
                          else
                          {
                            double clip_zoom2 = 1;

                            // When the clip bounds do not start far into negative space, the image
                            // size is scaled by the larger ratio of full clip to visible clip.
                            if (g.ClipBounds.X > -100 && g.ClipBounds.Y > -100)
                            {
                              clip_zoom2 = Math.Max(g.ClipBounds.Width / g.VisibleClipBounds.Width, g.ClipBounds.Height / g.VisibleClipBounds.Height);
                            }

                            g.DrawImage(src, offset_x, offset_y, (int)(width * clip_zoom2), (int)(height * clip_zoom2));
                          }
                        }
                      }
                    }
                  }
                }
                catch { }
              }
            }



            // Wire guides are drawn once after every ZLocation pass, with the offset negated and
            // scaled like the line offsets.
            DrawWireGuides(g, new PointD(offset.Width * -1 * zoom, offset.Height * -1 * zoom), zoom);


            // Output gathered in the render context during the passes is drawn in one step and
            // then cleared, so the next call starts empty.
            if (SharedResources.RenderContext != null)
            {
              SharedResources.RenderContext.Draw(g, 0, 0, new RectangleD());
              SharedResources.RenderContext.Clear(true);
            }



            SharedResources.OptionFlag7 = old_force_white;
            _f2dae_();
            return true;

          }
          catch { }

          // This is reached only after an exception in the inner block. The cleanup is then
          // repeated and the method falls through to return false.
          SharedResources.OptionFlag7 = old_force_white;
          _f2dae_();
        }
      }
      catch { }
      finally
      {
        // Runs on every exit, including cancellation and swallowed exceptions.
        SharedResources.UseStockPens = true;
      }


      return rez;
    }


    /// <summary>
    /// Fills the two sets that make line drawing interrupt a line's first or last segment. Only
    /// keys matter, since every stored value is true. Work happens only with the Diagnosis feature.
    /// For each component with _e164_._f393d_ and _f3946_ set, the connector at index 0 is
    /// considered when it belongs to a component that is not _e159_. Its own line is marked for the
    /// first segment; failing that, the line of the connector it connects to is marked for the last
    /// segment.
    /// </summary>
    public void _f2f3b_(out Dictionary<long, bool> interrupt_first_line_segment, out Dictionary<long, bool> interrupt_last_line_segment)
    {
      interrupt_first_line_segment = new Dictionary<long, bool>();
      interrupt_last_line_segment = new Dictionary<long, bool>();

      try
      {
        if (SharedResources.IsFeatureEnabled(SharedResources.Features.Diagnosis))
        {
          // Built the same way as in _f2f37_. A duplicate connector ID throws and leaves the map
          // partly filled.
          Dictionary<long, FTConnector> connectorsById = new Dictionary<long, FTConnector>();

          try
          {
            List<FTConnector> conn_buffer = new List<FTConnector>();
            foreach (FTComponent c in Components)
            {
              foreach (FTConnector conn in c.GetAllConnectors(conn_buffer)) connectorsById.Add(conn.ID, conn);
            }
          }
          catch { }


          foreach (FTComponent component in Components)
          {
            try
            {
              if (component._e164_ == null || component._e164_._f393d_ == null) continue;

              // Components on hidden or out-of-range layers get no interruption, matching the
              // drawing filter.
              int layer = component._f38b5_ ? component._f38b1_().GraphProps.layer : component.GraphProps.layer;
              if (layer < 0 || layer > 255 || (DrawingLayers.Layers[layer] != null && !DrawingLayers.Layers[layer].visible)) continue;

              // IDs missing from the map give null. An ID array shorter than three entries throws
              // at the index lookups, and the per-component catch skips that component.
              FTConnector to_conn = connectorsById.ContainsKey(component._e164_._f393d_[0]) ? connectorsById[component._e164_._f393d_[0]] : null;

              if (to_conn != null && to_conn.component != null && to_conn.component.ObjType != FTObject.ObjectType._e159_)
              {
                FTConnector from_conn = connectorsById.ContainsKey(component._e164_._f393d_[1]) ? connectorsById[component._e164_._f393d_[1]] : null;
                FTConnector via_conn = connectorsById.ContainsKey(component._e164_._f393d_[2]) ? connectorsById[component._e164_._f393d_[2]] : null;

                // When _f3946_ is false, nothing is marked for this component.
                if (component._e164_._f3946_ && to_conn != null)
                {
                  if (to_conn.line != null)
                  {
                    interrupt_first_line_segment[to_conn.line.ID] = true;
                  }
                  else if (to_conn.connection != null && to_conn.connection.line != null)
                  {
                    interrupt_last_line_segment[to_conn.connection.line.ID] = true;
                  }
                }
              }
            }
            catch { }
          }
        }
      }
      catch
      {
      }
    }






  }




}
