
/*
 * Draws Grafcet decorations (frames, texts and markers) for a component, and loads its symbol
 * picture from the knowledge base. The drawing method first checks that the Grafcet feature is
 * enabled and that _f34f1_ is set. It then draws one branch for each of the flags _f34fe_,
 * _f34fd_, _f34ff_ and _f3501_, reading values from _f3406_. Each shape goes into the display list
 * when one is supplied, and onto the Graphics object otherwise. The picture method replaces layer
 * 0's primitives with a shifted clone from the knowledge base, sets DisplayMode, and may add
 * hidden auxiliary layers copied from SharedResources.DefaultComponent5. Both methods swallow
 * exceptions, so a failure stops the remaining work without reporting it.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Compression;
using System.Linq;


namespace FTLib {
  public partial class FTComponent : FTObject, IEnumerable {
    /// <summary>
    /// Counts the characters before the first NUL, so p must point into a NUL-terminated buffer;
    /// for "RE" followed by NUL the result is 2.
    /// </summary>
    private static unsafe int _f135d_(char* p) {
      int n = 0;
      while(*p++ != 0)  n++;
      return n;
    }
    /// <summary>
    /// Accepts only ASCII letters, digits and the four symbols @ $ _ . so a NUL or a space returns
    /// false.
    /// </summary>
    private static bool _f3747_(char c) {
      if(c >= 'a' && c <= 'z')  return true;
      if(c >= 'A' && c <= 'Z')  return true;
      if(c >= '0' && c <= '9')  return true;
      return c == '@' || c == '$' || c == '_' || c == '.';
    }
    /// <summary>
    /// Matches text that starts with "RE" or "FE" and is not followed by an identifier character:
    /// "RE", "RE x" and "FE(" match, "REX" does not. The length check keeps p[1] inside the string,
    /// and p[2] is at worst the terminating NUL, which _f3747_ rejects.
    /// </summary>
    private static unsafe bool is_key_word(char* p) {
      if(_f135d_(p) > 1 && *p == 'R' && p[1] == 'E' && !_f3747_(p[2]))  return true;
      if(_f135d_(p) > 1 && *p == 'F' && p[1] == 'E' && !_f3747_(p[2]))  return true;
      return false;
    }
    /// <summary>
    /// The address difference in bytes is cast to int and then halved because a char is two bytes;
    /// for example, q being 6 bytes past new_start gives 3.
    /// </summary>
    private static unsafe int char_diff(char* q, char* new_start) {
      return (int)((ulong)q - (ulong)new_start) / 2;
    }

    /// <summary>
    /// Starts from the group root's real extent and combines into it the extent of every component
    /// returned by _f395f_ for each entry of the root's _f38b4_, so the result covers the root and
    /// all of those components.
    /// </summary>
    public RectangleD _f37db_() {
      RectangleD extent = GetGroupRoot().GraphProps.GetRealExtent();
      foreach(FTComponent cond in GetGroupRoot()._f38b4_) {
        foreach(FTComponent lk in cond._f395f_()) {
          RectangleD r2 = lk.GraphProps.GetRealExtent();
          extent.Combine(r2);
        }
      }
      return extent;
    }

    /// <summary>
    /// Renders the component's Grafcet decorations. Each shape goes into _fe7c_ when it is non-null
    /// and onto g otherwise. Any exception stops the remaining drawing silently.
    /// </summary>
    public void _f373e_(Graphics g, FTKB.FTClass _f1378_, DisplayList _fe7c_, double zoom, double _f1c62_, System.Drawing.Point _fe36_, bool is_screen, FTCircuit._f2d20_ _f2d21_, FTCircuit.MasterDescription gfc_display, FTCircuit circ, bool _ff21_) {
      try {
        if(SharedResources.IsFeatureEnabled(SharedResources.Features.Grafcet) && _f34f1_) {
          // Device-space bounding box: origin and size times zoom, plus the _fe36_ offset.
          // Example: origin (10,20), extent 30x40, zoom 2 and offset (5,5) give (25,45) with size
          // 60x80.
          RectangleD b = new RectangleD(
            GraphProps.origin.X * zoom + _fe36_.X,
            GraphProps.origin.Y * zoom + _fe36_.Y,
            GraphProps.extent.Width * zoom,
            GraphProps.extent.Height * zoom
            );
          if(_f34fe_) {
            // actionType selects the shape. 6 draws a frame; 2, 3, 5 and 1 call _f3734_ with
            // different point sets; 5 and 1 also draw a condition text.
            int actionType = 0;_f3406_.GetIntValue("actionType", out actionType);
            int active = 0;
            _f3406_.GetIntValue("active", out active);
            // The pen colour comes from _f372f_ with the active state and black, and the line
            // width grows with zoom.
            Pen pen = SharedResources.GetPen(_f372f_(active, Color.Black), SharedResources.StandardLineWidth * zoom);
            double rotation = GraphProps.rotation;
            double scale_x = GraphProps.scale_x;
            double scale_y = GraphProps.scale_y;
            double center_x = b.Center.X;
            double center_y = b.Center.Y;
            // A rotation that compares as zero keeps an axis-aligned rectangle; any other rotation
            // draws the rotated corners as a polyline.
            bool use_transform = !FTCompare.IsZero(rotation);
            if(actionType == 6) {
              // The padding 4/|scale| is multiplied back by scale in r, so it adds 4*zoom in
              // total. Example: b.Width 60, scale_x 2, zoom 1 gives w 62 and a rectangle 124 wide
              // centred on b.
              double w = b.Width + 4.0 / Math.Abs(scale_x) * zoom;
              double h = b.Height + 4.0 / Math.Abs(scale_y) * zoom;
              RectangleD r = new RectangleD(center_x - (w / 2) * scale_x, center_y - (h / 2) * scale_y, w * scale_x, h * scale_y);
              if(use_transform) {
                PointD[] corners = RotateRectangle(r, rotation);
                // The first corner is repeated so the polyline closes the frame.
                PointF[] pt_polygon = new PointF[]{
                  corners[0].ToPointF(),
                  corners[1].ToPointF(),
                  corners[2].ToPointF(),
                  corners[3].ToPointF(),
                  corners[0].ToPointF(),
                };
                if(_fe7c_ != null)  _fe7c_.AddPolyline(pen, pt_polygon);
                else  g.DrawLines(pen, pt_polygon);
              } else {
                if(_fe7c_ != null)  _fe7c_.AddRectangle(pen, r.ToRectangle());
                else  g.DrawRectangle(pen, r.ToRectangle());
              }
            }
            // Types 2 and 3 mirror each other vertically: the points have negative or positive Y,
            // and -0.5 or 0.5 is passed.
            if(actionType == 2) {
              _f3734_(g, _fe7c_, b, 0, -0.5, 
                new PointD(-5, -7), 
                new PointD(0, -14), 
                new PointD(5, -7)
                , zoom, _fe36_, is_screen, _ff21_
                );
            }
            if(actionType == 3) {
              _f3734_(g, _fe7c_, b, 0, 0.5, 
                new PointD(-5, 7), 
                new PointD(0, 14),
                new PointD(5, 7)
                , zoom, _fe36_, is_screen, _ff21_
                );
            }
            if(actionType == 5) {
              _f3734_(g, _fe7c_, b, 8, -0.5, 
                new PointD(0, -7), 
                new PointD(-8, -11),
                new PointD(0, -14)
                , zoom, _fe36_, is_screen, _ff21_
                );
            }
            // Type 1 passes the same offset and factor as type 5, but with three default points.
            if(actionType == 1) {
              _f3734_(g, _fe7c_, b, 8, -0.5, 
                new PointD(), 
                new PointD(),
                new PointD()
                , zoom, _fe36_, is_screen, _ff21_
                );
            }
            if(actionType == 5 || actionType == 1) {
              string condition = _f3406_.GetStringValue("condition");
              // cond-descr replaces condition in two cases: in Description mode when cond-descr is
              // non-empty, or in any mode other than LikeProduct when show-cond-descr is set. In
              // the second case an empty cond-descr suppresses the text.
              bool has_cond_descr = gfc_display == FTCircuit.MasterDescription.Description && !string.IsNullOrEmpty(_f3406_.GetStringValue("cond-descr"));
              if(!has_cond_descr && gfc_display != FTCircuit.MasterDescription.LikeProduct && _f3406_.GetBoolValue("show-cond-descr")) has_cond_descr = true;
              if(has_cond_descr) condition = _f3406_.GetStringValue("cond-descr");
              if(!string.IsNullOrEmpty(condition)) {
                // The text anchor lies half the width plus 10/|scale_x| to the left of the centre,
                // and half the height plus 4/|scale_y| above it.
                _f3730_(g, _fe7c_, zoom, _f1c62_, _fe36_, condition, 
                  new PointD(-GraphProps.extent.Width / 2 + 10 / Math.Abs(scale_x), -GraphProps.extent.Height / 2 - 4 / Math.Abs(scale_y))
                  , ComponentGraphics._f354f_.Left, ComponentGraphics._f3550_.Bottom, Color.Transparent, false, true);
              }
            }
            // Uses the same replacement rule for alloc-descr. Without a description, type 6 builds
            // "G<sub-grafcet> { <steps> }" and the other types use VAR. Types 2 to 5 append the
            // allocation, so VAR "X" with allocation "1" becomes "X := 1".
            string variable = _f3406_.GetStringValue("allocation");
            bool has_alloc_descr = gfc_display == FTCircuit.MasterDescription.Description && !string.IsNullOrEmpty(_f3406_.GetStringValue("alloc-descr"));
            if(!has_alloc_descr && gfc_display != FTCircuit.MasterDescription.LikeProduct && _f3406_.GetBoolValue("show-alloc-descr")) has_alloc_descr = true;
            if(has_alloc_descr) variable = _f3406_.GetStringValue("alloc-descr");
            else if(actionType == 6) variable = "G" + _f3406_.GetStringValue("sub-grafcet") + " { " + _f3406_.GetStringValue("steps") + " }";
            else {
              string var_name = _f3406_.GetStringValue("VAR");
              if(actionType == 2 || actionType == 3 || actionType == 4 || actionType == 5)
                var_name += " := " + variable;
              variable = var_name;
            }
            // When _ff21_ is set, the current value is appended with three significant digits.
            // Zero is tagged FALSE and one TRUE: 1 gives " (1 / TRUE)" and 0.25 gives " (0.25)".
            if(_ff21_) {
              double value;
              if(_f3406_.GetRealValue("value", out value)) {
                string suffix = "";
                if(FTCompare.IsZero(value))  suffix = " / FALSE";
                if(FTCompare.IsEqual(value, 1.0f))  suffix = " / TRUE";
                variable += string.Format(SharedResources.NumberFormat, " ({0:G3}" + suffix + ")", value);
              }
            }
            if(!string.IsNullOrEmpty(variable)) {
              _f3730_(g, _fe7c_, zoom, _f1c62_, _fe36_, variable, 
                new PointD(-GraphProps.extent.Width / 2 + 4 / Math.Abs(scale_x), 0)
                , ComponentGraphics._f354f_.Left, ComponentGraphics._f3550_.Center, Color.Transparent, false, true
                );
            }
          }
          if(_f34fd_) {
            int active = 0;
            _f3406_.GetIntValue("active", out active);
            Pen pen = SharedResources.GetPen(_f372f_(active, Color.Black), SharedResources.StandardLineWidth * zoom);
            double rotation = GraphProps.rotation;
            double scale_x = GraphProps.scale_x;
            double scale_y = GraphProps.scale_y;
            double center_x = b.Center.X;
            double center_y = b.Center.Y;
            bool use_transform = !FTCompare.IsZero(rotation);

            string symbol = _f3406_.GetStringValue("name");
            // Null strings become empty so that the concatenation and the Contains checks below
            // cannot throw.
            if(symbol == null)  symbol = "";
            string flags = _f3406_.GetStringValue("flags");
            if(flags == null)  flags = "";
            // Only one prefix is applied, with mentry taking precedence over mexit and mexit over
            // macro. Name "3" with flags "macro" gives "M3".
            if(flags.Contains("mentry"))  symbol = "E" + symbol;
            else if(flags.Contains("mexit"))  symbol = "S" + symbol;
            else if(flags.Contains("macro"))  symbol = "M" + symbol;
            if(!string.IsNullOrEmpty(symbol))  _f3730_(g, _fe7c_, zoom, _f1c62_, _fe36_, symbol, 
              new PointD()
              , ComponentGraphics._f354f_.Center, ComponentGraphics._f3550_.Bottom, Color.Transparent
              );
            // The "alink" flag adds a "*" 15 units left of the left edge, with 14*zoom passed as
            // an extra argument.
            if(flags.Contains("alink")) {
              _f3730_(g, _fe7c_, zoom, _f1c62_, 14 * zoom, _fe36_, "*", 
                new PointD(-GraphProps.extent.Width / 2 - 15, 0)
                , ComponentGraphics._f354f_.Center, ComponentGraphics._f3550_.Center, Color.Transparent, Color.Black, false, false, false
                );
            }
            if(active == 1) {
              _f373d_(g, _fe7c_, b, 0, 0.25, 4, zoom, _fe36_, is_screen, _ff21_);
            }
            // The initial-step frame uses the same padded geometry as the type 6 frame above.
            if(flags.Contains("initial")) {
              double w = b.Width + 4.0 / Math.Abs(scale_x) * zoom;
              double h = b.Height + 4.0 / Math.Abs(scale_y) * zoom;
              RectangleD r = new RectangleD(center_x - (w / 2) * scale_x, center_y - (h / 2) * scale_y, w * scale_x, h * scale_y);
              if(use_transform) {
                PointD[] corners = RotateRectangle(r, rotation);
                PointF[] pt_polygon = new PointF[]{
                  corners[0].ToPointF(),
                  corners[1].ToPointF(),
                  corners[2].ToPointF(),
                  corners[3].ToPointF(),
                  corners[0].ToPointF(),
                };
                if(_fe7c_ != null)  _fe7c_.AddPolyline(pen, pt_polygon);
                else  g.DrawLines(pen, pt_polygon);
              } else {
                if(_fe7c_ != null)  _fe7c_.AddRectangle(pen, r.ToRectangle());
                else  g.DrawRectangle(pen, r.ToRectangle());
              }
            }
          }
          if(_f34ff_) {
            string symbol = _f3406_.GetStringValue("name");
            if(!string.IsNullOrEmpty(symbol)) {
              // Trim removes all outer parentheses before the text is wrapped again, so "T1",
              // "(T1)" and "((T1))" all display "(T1)".
              symbol = symbol.Trim(new char[]{'(', ')'});
              _f3730_(g, _fe7c_, zoom, _f1c62_, _fe36_, "(" + symbol + ")", 
                new PointD(-GraphProps.extent.Width / 2 - 4, 0)
                , ComponentGraphics._f354f_.Right, ComponentGraphics._f3550_.Center, Color.Transparent, true, false
                );
            }
            string cond = _f3406_.GetStringValue("condition");
            // Uses the same description rule as the condition text of types 5 and 1.
            bool has_cond_descr = gfc_display == FTCircuit.MasterDescription.Description && !string.IsNullOrEmpty(_f3406_.GetStringValue("cond-descr"));
            if(!has_cond_descr && gfc_display != FTCircuit.MasterDescription.LikeProduct && _f3406_.GetBoolValue("show-cond-descr")) has_cond_descr = true;
            if(has_cond_descr) cond = _f3406_.GetStringValue("cond-descr");
            if(!string.IsNullOrEmpty(cond)) {
              _f3730_(g, _fe7c_, zoom, _f1c62_, _fe36_, cond, 
                new PointD(GraphProps.extent.Width / 2 + 4, 0)
                , ComponentGraphics._f354f_.Left, ComponentGraphics._f3550_.Center, Color.Transparent, true, true
                );
            }
            // The target info is anchored 8 units below the bottom edge and centred horizontally.
            string target = _f3406_.GetStringValue("target-info");
            if(!string.IsNullOrEmpty(target)) {
              _f3730_(g, _fe7c_, zoom, _f1c62_, _fe36_, target, 
                new PointD(0, GraphProps.extent.Height / 2 + 8)
                , ComponentGraphics._f354f_.Center, ComponentGraphics._f3550_.Top, Color.Transparent, false, false
                );
            }
          }
          if(_f3501_) {
            string phase = _f3406_.GetStringValue("name");
            if(!string.IsNullOrEmpty(phase)) {
              // The phase name is padded with spaces and placed at the left of the bottom edge.
              // Color.White is passed here and for the ActivatedByStep text below.
              _f3730_(g, _fe7c_, zoom, _f1c62_, _fe36_, " G" + phase + " ", 
                new PointD(-GraphProps.extent.Width / 2 + 10, GraphProps.extent.Height / 2)
                , ComponentGraphics._f354f_.Left, ComponentGraphics._f3550_.Center, Color.White
                );
            }
            string main_step = _f394d_("ActivatedByStep");
            if(!string.IsNullOrEmpty(main_step)) {
              _f3730_(g, _fe7c_, zoom, _f1c62_, _fe36_, main_step + " ", 
                new PointD(-GraphProps.extent.Width / 2 + 10, -GraphProps.extent.Height / 2)
                , ComponentGraphics._f354f_.Left, ComponentGraphics._f3550_.Center, Color.White
                );
            }
          }
        }
      } catch {
      }
    }

    // =============================================================
    // =============================================================
    // =============================================================
    public void _f37dc_(FTKB _f12fb_, double _f1c62_, bool _ff21_) {
      // get generic picture from the knowledge base
      try {
        // Later code indexes Layers[0], so a default layer is created when none exists.
        if(GraphProps.Layers.Length < 1)  GraphProps.AddLayer("default");

        string picture = _f3406_.GetStringValue("picture");

        // When _ff21_ is set, an unchanged picture compared with the stored prev_picture returns
        // early; a changed picture is recorded before the reload. A null picture skips this check.
        if(_ff21_ && picture != null) {
          if(GetAttributeValue("prev_picture") == picture)  return;
          SetAttribute("prev_picture", picture, "");
        }

        if(_f12fb_ != null)  {
          // The class is looked up by the component's Name. When no class is found, both the
          // primitives and DisplayMode stay as they are.
          FTKB.FTClass comp = _f12fb_.GetClassByAlias(Name);
          if(comp != null) {
            // An empty picture parameter falls back to the class Symbol.
            if(string.IsNullOrEmpty(picture))  picture = comp.Symbol;

            if(!_ff21_) {
              // pneumatic actuator pictures depend on parameter values
            if(_f3406_.MoName != null && _f3406_.MoName == "Pneu.ValveGroup.TAA_FS4") {
              int id;
              // initialPosNo 1 selects the alternate picture; any other value, or a missing one,
              // keeps the default. The TAB branch does the same with 2.
              if((_f3406_.GetIntValue("initialPosNo", out id) && id == 1))  picture = "pg1b.pic";
              else  picture = "pg1.pic";
            } else if(_f3406_.MoName != null && _f3406_.MoName == "Pneu.ValveGroup.TAB_FS4") {
              int id;
              if((_f3406_.GetIntValue("initialPosNo", out id) && id == 2))  picture = "pg2b.pic";
              else  picture = "pg2.pic";
            } else if(_f3406_.MoName != null && _f3406_.MoName == "Pneu.Actuator.SemiRotaryMotor2") {
              double start_in;
              if(_f3406_.GetRealValue("motor.xStartIn", out start_in)) {
                double max_in;
                if(_f3406_.GetRealValue("motor.xMaxIn", out max_in)) {
                  // A start position below half the maximum selects one picture and any other
                  // position the second. If either value is missing, the picture stays as it was.
                  if(start_in < max_in / 2)  picture = "par1o.pic"; else  picture = "par1u.pic";
                }
              }

              // Adds a hidden "TRI" layer filled with a copy of the same-named layer of
              // DefaultComponent5, when that layer exists, and offsets its reference by -4.
              var t = GraphProps.AddLayer("TRI");
              FTComponent s = SharedResources.DefaultComponent5;
              if(s != null) {
                var st = s.GraphProps.FindLayer("TRI");
                if(st != null)  t.SetPrimitives(st.Clone(true, true).Primitives);
              }
              t.reference_x = -4;
              t.visible = false;
            } else if(_f3406_.MoName != null && _f3406_.MoName == "Pneu.Sensor.Flowmeter") {
              var t = GraphProps.AddLayer("VOLM");
              FTComponent s = SharedResources.DefaultComponent5;
              if(s != null) {
                var st = s.GraphProps.FindLayer("VOLM");
                if(st != null)  t.SetPrimitives(st.Clone(true, true).Primitives);
              }
              string m = this._f394d_("MEASURE_VOL");
              // VOLM is visible only when MEASURE_VOL starts with T, ignoring case: "true" or "T"
              // show it, while an empty value hides it.
              t.visible = !string.IsNullOrEmpty(m) && m.ToUpper().StartsWith("T");
            }
            }

            // A null picture skips the template and ends in BinaryInput display mode.
            if(_f3406_.MoName != null && _f3406_.MoName == "Mech.FS3.DistanceRule")  picture = null;
            if(picture != null) {
              // Only the first comma-separated name is used, trimmed: "a.pic, b.pic" gives
              // "a.pic".
              if(picture.Contains(",")) {
                var parts = picture.Split(new char[]{','});
                picture = parts[0].Trim();
              }
              // Component keys are compared in upper case. A missing key leaves the current
              // primitives and DisplayMode unchanged.
              if(_f12fb_.Components.ContainsKey(picture.ToUpper())) {
                var t = _f12fb_.Components[picture.ToUpper()].Clone(true, true, false);
                if(!FTCompare.IsEqual(_f1c62_, 1))  t.GraphProps.ScaleGraphics(_f1c62_, true, false);
                // By default the shift centres the size difference, so a template 40 wide on a
                // component 30 wide gives dx 5. When layer 0 has connectors, the shift instead
                // uses the template origin minus half its extent, minus the first connector's
                // _f3997_.
                double dx = (t.GraphProps.extent.Width - GraphProps.extent.Width) / 2;
                double dy = (t.GraphProps.extent.Height - GraphProps.extent.Height) / 2;
                if(GraphProps.Layers[0]._f36f3_ > 0) {
                  FTConnector c = GraphProps.Layers[0]._f36d1_[0];
                  dx = t.GraphProps.origin.X - t.GraphProps.extent.Width / 2 - c.GraphProps._f3997_.X;
                  dy = t.GraphProps.origin.Y - t.GraphProps.extent.Height / 2 - c.GraphProps._f3997_.Y;
                }
                // The cloned layer is moved by (-dx,-dy), and its primitives replace those of
                // layer 0.
                ComponentGraphics.GraphicsLayer layer = t.GraphProps.Layers[0]; layer._f36ba_(-dx, -dy); GraphProps.Layers[0].SetPrimitives(layer.Primitives);
                GraphProps.DisplayMode = ComponentGraphics.SignalHighlight.Normal;
              }
            } else GraphProps.DisplayMode = ComponentGraphics.SignalHighlight.BinaryInput;
            if(GraphProps.Layers != null && GraphProps.Layers.Length > 0) {
              // A hidden CAM layer is added only for components with an "actuated" parameter, and
              // only once, because an existing CAM layer skips the block. The component named
              // "hupe" uses the SND symbol anchored at the right edge instead of ARROW at the
              // left.
              if(_f3406_.FindParameter("actuated") != null && GraphProps.FindLayer("CAM") == null) {
                double ref_x = -GraphProps.extent.Width / 2;
                double ref_factor = -0.5;
                string symbol_layer = "ARROW";
                if(Name != null && Name == "hupe") {
                  symbol_layer = "SND";
                  ref_x = GraphProps.extent.Width / 2;
                  ref_factor = -0.5;
                }
                var t = GraphProps.AddLayer("CAM");
                FTComponent s = SharedResources.DefaultComponent5;
                if(s != null) {
                  var st = s.GraphProps.FindLayer(symbol_layer);
                  if(st != null)  t.SetPrimitives(st.Clone(true, true).Primitives);
                }
                // The reference is the anchor minus half the layer width: extent width 20 with a
                // layer 6 wide gives -10 - 3 = -13.
                t.reference_x = ref_x + ref_factor * t.GetRealExtent().Width;
                t.visible = false;
              }
            }
          }
        } else GraphProps.DisplayMode = ComponentGraphics.SignalHighlight.BinaryInput;
      } catch {
        // Any exception falls back to BinaryInput mode. Layers already changed before the failure
        // stay changed.
        GraphProps.DisplayMode = ComponentGraphics.SignalHighlight.BinaryInput;
      }
    }
  }
}
