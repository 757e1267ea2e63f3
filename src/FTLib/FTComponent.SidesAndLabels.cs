/*
 * Lays out the side parts of a composed component symbol (pilot, actuators, spring, supply and
 * exhaust layers) and creates text labels for components and their connectors. GetSideLayout turns
 * the set of present side parts into integer slot offsets and scale factors. ComposeSide then
 * applies those to graphics layers appended to a shared list, in half-height and
 * three-quarter-width steps, and passes connectors back by ref. The label methods get a position
 * in one of three ways: from symbol-file offsets, from the component's own placement method, or
 * from a side-based fallback. They then build a Text component, link it to its parent connector or
 * component, and size it to its text. Two properties test the object's tee style against fixed
 * sets.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections;
using System.IO.Compression;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Web;
using System.Drawing;
using Microsoft.Win32;

namespace FTLib

{
    /// <summary>
    /// Describes the detailed information about the component
    /// </summary>
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        /// <summary>
        /// Computes slot offsets for the actuator, spring and manual layers of one side, and their
        /// scale factors; the results are only meaningful when passed unchanged into ComposeSide.
        /// Every output starts at 0, and every scale at 1.0, before the branches below raise them.
        /// Example without pilot, with act_elpneu, has_offset and act_mech present: spring 1, mech
        /// 2, manual 3, all x slots 0.
        /// </summary>
        private static void GetSideLayout(bool has_offset, FTComponent pilot, FTComponent act_man, FTComponent act_elpneu, FTComponent act_mech, out int act_elpneu_y_pos, out int spring_y_pos, out int act_mech_y_pos, out int act_man_y_pos, out int act_elpneu_x_pos, out int act_mech_x_pos, out int act_man_x_pos, out double act_mech_xy_scal, out double act_man_xy_scal)
        {
            act_elpneu_y_pos = 0;
            spring_y_pos = 0;
            act_mech_y_pos = 0;
            act_man_y_pos = 0;
            act_elpneu_x_pos = 0;
            act_mech_x_pos = 0;
            act_man_x_pos = 0;
            act_mech_xy_scal = 1.0;
            act_man_xy_scal = 1.0;

            // Without a pilot the parts stack downward below the el/pneu actuator; has_offset only
            // has an effect in this branch.
            if (pilot == null)
            {
                if (act_elpneu != null)
                {
                    spring_y_pos = spring_y_pos + 1;
                    act_man_y_pos = act_man_y_pos + 1;
                    act_mech_y_pos = act_mech_y_pos + 1;
                }
                if (has_offset)
                {
                    act_man_y_pos = act_man_y_pos + 1;
                    act_mech_y_pos = act_mech_y_pos + 1;
                }
                // A mechanical actuator pushes only the manual one further down; it never moves
                // the spring here.
                if (act_mech != null)
                {
                    act_man_y_pos = act_man_y_pos + 1;
                }
            }
            else
            {
                // Have pilot
                act_elpneu_x_pos = act_elpneu_x_pos + 1;
                // With a pilot, every actuator shifts one slot outward along x, and the el/pneu
                // actuator stays at y slot 0. Example with all three actuators present: spring 3,
                // manual 2, mech 1.
                act_man_x_pos = act_man_x_pos + 1;
                act_mech_x_pos = act_mech_x_pos + 1;
                if (act_elpneu != null)
                {
                    spring_y_pos = spring_y_pos + 1;
                    act_man_y_pos = act_man_y_pos + 1;
                    act_mech_y_pos = act_mech_y_pos + 1;
                }
                if (act_mech != null)
                {
                    spring_y_pos = spring_y_pos + 1;
                    act_man_y_pos = act_man_y_pos + 1;
                }
                if (act_man != null)
                {
                    spring_y_pos = spring_y_pos + 1;
                }
                // With a pilot the spring always sits at least one slot down, even when no
                // actuator is present.
                if (spring_y_pos < 1)
                {
                    spring_y_pos = spring_y_pos + 1;
                }
            }

            // Any x slot is 1 whenever a pilot exists, so both scales end at 0.75 in that case;
            // without a pilot a part shrinks when it was moved or when the other mechanical/manual
            // part exists.
            if (act_man_y_pos > 0 || act_man_x_pos > 0 || act_mech != null)
            {
                act_man_xy_scal = 0.75;
            }
            if (act_mech_y_pos > 0 || act_mech_x_pos > 0 || act_man != null)
            {
                act_mech_xy_scal = 0.75;
            }
        }

        /// <summary>
        /// Appends one side's layers in a fixed order to layers. The dom body comes first when dir
        /// &gt; 0 and last when dir &lt; 0, so the ordering mirrors per side. Only AppendBody
        /// advances x. Each y slot moves a layer up by height/2, and each x slot moves it by
        /// dir·0.75·width. Example: height 40, spring_y_pos 2 gives reference_y −40; width 40, x
        /// slot 1, dir −1 gives reference_x −30. Connector refs keep the caller's values when their
        /// actuator is absent.
        /// </summary>
        private void ComposeSide(double dir, double width, double height, FTComponent pilot, FTComponent ext_3, FTComponent extv_1, FTComponent extv_2, FTComponent extsup, FTComponent pl_air_ex, FTComponent pl_air_ex2, FTComponent dom, FTComponent act_man, FTComponent act_elpneu, FTComponent act_mech, int act_elpneu_y_pos, int spring_y_pos, int act_mech_y_pos, int act_man_y_pos, int act_elpneu_x_pos, int act_mech_x_pos, int act_man_x_pos, double act_mech_xy_scal, double act_man_xy_scal, FTComponent spring, List<ComponentGraphics.GraphicsLayer> layers, ref double x, ref FTConnector mech, ref FTConnector el, ref FTConnector pneu, ref FTConnector hyd)
        {
            if (dom != null && dir > 0.0)
            {
                if (spring != null)
                {
                    // The ext_3 layer precedes the body only when a spring is drawn on this side.
                    AppendAligned(layers, ext_3, x);
                }
                // min_branch is a fresh zero for each call and its updated value is not used
                // afterwards.
                int min_branch = 0; 
                AppendBody(dom, layers, ref x, ref min_branch);
            }

            if (pilot != null)
            {
                AppendAligned(layers, pilot, x);
            }

            if (act_elpneu != null)
            {
                // The el, pneu and hyd connectors are all taken from this one layer, so they are
                // overwritten only when an el/pneu actuator exists.
                ComponentGraphics.GraphicsLayer elpneu_layer = AppendAligned(layers, act_elpneu, x);
                el = elpneu_layer.FindConnector(Domain.ElectricLabel);
                pneu = elpneu_layer.FindConnector(Domain.Pneumatic);
                hyd = elpneu_layer.FindConnector(Domain.Hydraulic);
                elpneu_layer.reference_y -= (height / 2.0) * act_elpneu_y_pos;
                elpneu_layer.reference_x += dir * ((width * 3.0 / 4.0) * act_elpneu_x_pos);
            }

            if (act_mech != null)
            {
                ComponentGraphics.GraphicsLayer mech_layer = AppendAligned(layers, act_mech, x);
                mech = mech_layer.FindConnector(Domain.MechanicalLabel);
                mech_layer.reference_y -= (height / 2.0) * act_mech_y_pos;
                mech_layer.reference_x += dir * ((width * 3.0 / 4.0) * act_mech_x_pos);
                // Scaling is applied after the offset, so the slot position does not depend on the
                // scale factor.
                _f380b_(act_mech_xy_scal, mech_layer);
            }
            if (act_man != null)
            {
                ComponentGraphics.GraphicsLayer man_layer = AppendAligned(layers, act_man, x);
                man_layer.reference_y -= (height / 2.0) * act_man_y_pos;
                man_layer.reference_x += dir * ((width * 3.0 / 4.0) * act_man_x_pos);
                _f380b_(act_man_xy_scal, man_layer);
            }

            if (spring != null)
            {
                ComponentGraphics.GraphicsLayer spring_layer = AppendAligned(layers, spring, x);
                spring_layer.reference_y -= (height / 2.0) * spring_y_pos;
                // The spring depth picks the extension: slot 3 or more uses extv_2, slot 2 uses
                // extv_1, and slot 0 or 1 draws none.
                if (spring_y_pos > 2)
                {
                    AppendAligned(layers, extv_2, x);
                }
                else
                {
                    if (spring_y_pos > 1)
                    {
                        AppendAligned(layers, extv_1, x);
                    }
                }
            }

            if (extsup != null)
            {
                ComponentGraphics.GraphicsLayer supply_layer;
                FTConnector supply_con;

                // The supply layer is appended like the others; the connector looked up from it is
                // not passed back to the caller.
                supply_layer = AppendAligned(layers, extsup, x);
                supply_con = supply_layer.FindConnector(Domain.Pneumatic);
            }

            if (pl_air_ex != null)
            {
                AppendAligned(layers, pl_air_ex, x);
            }
            if (pl_air_ex2 != null)
            {
                AppendAligned(layers, pl_air_ex2, x);
            }

            // On the negative side, ext_3's first layer is added as a clone without AppendAligned,
            // so it is not placed at x before the body.
            if (dom != null && dir < 0.0)
            {
                if (spring != null)
                {
                    layers.Add(ext_3.GraphProps.Layers[0].Clone(true, true));
                }
                int min_branch = 0;
                AppendBody(dom, layers, ref x, ref min_branch);
            }
        }

        /// <summary>
        /// Stores the scale in both _f247_ and _f248_ of the layer. When the scale differs from
        /// 1.0, every primitive is replaced by a clone. For line primitives that start at the
        /// origin and run vertically (x1 = x2 = 0, y1 = 0), y2 is divided by the scale. Example:
        /// scale 0.75 and y2 30 give y2 40.
        /// </summary>
        private static void _f380b_(double act_xy_scal, FTComponent.ComponentGraphics.GraphicsLayer layer)
        {
            layer._f247_ = act_xy_scal;
            layer._f248_ = act_xy_scal;

            if (!FTCompare.IsEqual(act_xy_scal, 1.0f))
            {

                // The array is sized from get_prim_count and filled in enumeration order before
                // SetPrimitives swaps the whole set.
                ComponentGraphics.GraphicsLayer.GraphicPrimitive[] prims = new ComponentGraphics.GraphicsLayer.GraphicPrimitive[layer.get_prim_count];
                int index = 0;
                foreach (ComponentGraphics.GraphicsLayer.GraphicPrimitive current in layer.Primitives)
                {
                    prims[index] = current.Clone();
                    if (current.shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line && FTCompare.IsEqual(prims[index].x1, prims[index].x2) && FTCompare.IsZero(prims[index].x1) && FTCompare.IsZero(prims[index].y1))
                    {
                        prims[index].y2 /= act_xy_scal;
                    }
                    index++;
                }
                layer.SetPrimitives(prims);
            }
        }

        /// <summary>
        /// Get the x,y position of connector and figure out which side it is on.
        /// </summary>
        /// <param name="comp">Must not be null</param>
        /// <param name="con">Connection point for which to get pos (may be null)</param>
        /// <param name="h_align">out: Text alignment.</param>
        /// <param name="v_align">out: Text vertical</param>
        /// <returns></returns>
        private static PointD _f346f_(FTComponent comp, FTConnector con, out ComponentGraphics._f354f_ h_align, out ComponentGraphics._f3550_ v_align, double scale, FTKB kb)
        {
            // Tries three ways in order, each one used only if the one before it fails. First, a
            // per-connector offset from the symbol specification, keyed by the upper-cased symbol
            // name and _f2d74_. Second, the component's own instance placement. Third, a
            // side-based placement around the connector origin. Exceptions in the first two are
            // swallowed and lead to the next way.
            PointD pd;

            try
            {
                // Logic to use descriptor text offsets from symbol file
                if (con != null && !string.IsNullOrEmpty(con._f2d74_) && !string.IsNullOrEmpty(comp.DKI.sym_name))
                {
                    string sym_key = comp.DKI.sym_name.ToUpper();
                    if (SharedResources.SymbolSpecification != null && SharedResources.SymbolSpecification.ContainsKey(sym_key))
                    {
                        SymbolSpec sym_spec = SharedResources.SymbolSpecification[sym_key];
                        if (sym_spec.con_descr_pos != null && sym_spec.con_descr_pos.ContainsKey(con._f2d74_.ToUpper()))
                        {
                            ConnectorTextPos descr_pos = sym_spec.con_descr_pos[con._f2d74_.ToUpper()];

                            FTComponent.ComponentGraphics._f354f_ spec_h_align = descr_pos.halign;
                            FTComponent.ComponentGraphics._f3550_ spec_v_align = descr_pos.valign;
                            h_align = spec_h_align;
                            v_align = spec_v_align;
                            // Starts from the connector centre and moves left by 10 (Right) or 5
                            // (Center), and up by 10 (Bottom) or 5 (Center), before adding the
                            // spec offset. Example: centre (100,50), Right/Bottom, offset (2,3)
                            // gives (92,43).
                            double x = con.Center.X;
                            double y = con.Center.Y;

                            if (spec_h_align == FTComponent.ComponentGraphics._f354f_.Right)
                            {
                                x -= 10.0;
                            }
                            else
                            {
                                if (spec_h_align == FTComponent.ComponentGraphics._f354f_.Center)
                                {
                                    x -= 5.0;
                                }
                            }

                            if (spec_v_align == FTComponent.ComponentGraphics._f3550_.Bottom)
                            {
                                y -= 10.0;
                            }
                            else
                            {
                                if (spec_v_align == FTComponent.ComponentGraphics._f3550_.Center)
                                {
                                    y -= 5.0;
                                }
                            }

                            PointD result_point = new PointD(x + descr_pos._f3d37_.X, y + descr_pos._f3d37_.Y);

                            return result_point;   // Early exit;
                        }
                    }
                }
            }
            catch
            {
            }

            try
            {
                string con_name = "?";
                // The instance overload fills both alignments and the name; con_name starts as "?"
                // and its result is dropped.
                PointD result_point = comp._f346f_(kb, con, out h_align, out v_align, ref con_name, true, scale);
                return result_point;
            }
            catch
            {
            }

            // Centre/centre at the connector origin is what remains when the side matches none of
            // the four branches.
            h_align = FTComponent.ComponentGraphics._f354f_.Center;
            v_align = FTComponent.ComponentGraphics._f3550_.Center;

            FTConnector.Pos pos = con._f39c9_();
            double x2 = con.Origin.X;
            double y2 = con.Origin.Y;
            // The connector's _f3997_ offset is rotated back by the component rotation, so the
            // sign tests below use the unrotated direction from the component.
            double temp_x = FTObject.RotateCoordinate(1, -comp.GraphProps.rotation, con.GraphProps._f3997_.X, con.GraphProps._f3997_.Y);
            double temp_y = FTObject.RotateCoordinate(0, -comp.GraphProps.rotation, con.GraphProps._f3997_.X, con.GraphProps._f3997_.Y);
            // Left and Right move the label 5 units horizontally away from the pin, with text
            // aligned toward it. They then shift it 10 units vertically, with the sign chosen by
            // temp_y.
            if (pos == FTConnector.Pos.Left)
            {
                // Place Label to the Left
                h_align = FTComponent.ComponentGraphics._f354f_.Right;
                x2 -= 5;

                // Moves the label a bit above or below the port pin.
                if (temp_y < 0)
                {
                    v_align = FTComponent.ComponentGraphics._f3550_.Bottom;
                    y2 += 10;
                }
                else
                {
                    v_align = FTComponent.ComponentGraphics._f3550_.Bottom;
                    y2 -= 10;
                }
            }
            else if (pos == FTConnector.Pos.Right)
            {
                // Place Label to the Right
                h_align = FTComponent.ComponentGraphics._f354f_.Left;
                x2 += 5;

                // Moves the label a bit above or below the port pin.
                if (temp_y < 0)
                {
                    v_align = FTComponent.ComponentGraphics._f3550_.Bottom;
                    y2 += 10;
                }
                else
                {
                    v_align = FTComponent.ComponentGraphics._f3550_.Bottom;
                    y2 -= 10;
                }
            }

            // Top and Bottom move the label 5 units vertically away from the pin. They then shift
            // it 10 units to the left when temp_x is negative, else to the right. Because pos
            // holds one value, at most one of the two chains applies.
            if (pos == FTConnector.Pos.Top)
            {
                v_align = FTComponent.ComponentGraphics._f3550_.Bottom;
                y2 -= 5;
                if (temp_x < 0)
                {
                    h_align = FTComponent.ComponentGraphics._f354f_.Right;
                    x2 -= 10;
                }
                else
                {
                    // Put Label to right of connection port
                    h_align = FTComponent.ComponentGraphics._f354f_.Left;
                    x2 += 10;
                }
            }
            else
            {
                if (pos == FTConnector.Pos.Bottom)
                {
                    v_align = FTComponent.ComponentGraphics._f3550_.Top;
                    y2 += 5;
                    if (temp_x < 0)
                    {
                        h_align = FTComponent.ComponentGraphics._f354f_.Right;
                        x2 -= 10;
                    }
                    else
                    {
                        // Put Label to right of connection port
                        h_align = FTComponent.ComponentGraphics._f354f_.Left;
                        x2 += 10;
                    }
                }
            }

            pd = new PointD(x2, y2);

            return pd;
        }


        // Kind of messy, but inserts new labels after component changed.
        public static FTComponent _f380c_(FTCircuit circ, FTConnector con, string new_designation, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frame_style, bool display_checked, bool reserved, bool framed, double text_height = 0.0)
        {
            // Sets a connector's new designation and brings its label in line. An existing label
            // is found again by ID and has its text and visibility updated, and in that case null
            // is returned. Otherwise a new Text label is created only when it is to be shown, and
            // that label is returned. Any exception returns null, but changes made before the
            // exception stay in place.
            FTComponent result;

            try
            {
                FTComponent t = null;

                // The designation is stored even when the label ends up hidden or is not created.
                con.designation = new_designation;

                // Deal with visibility
                bool show_label = display_checked && (con.designation != null) && (con.designation.Length > 0);

                // Check for existing/duplicate label
                bool insert_new_label = false;
                // A component label is used when the connector's _f39a5_ has _f3986_ set; the
                // existing label is then read from the component instead of the connector.
                bool is_component_label = (con._f39a5_ != null) && con._f39a5_._f3986_;
                FTComponent t_orig = is_component_label ? con.component.label_component : con.label_component;
                // The single text line is the designation path followed by FTConst.DotObjectID;
                // component labels omit the connector part.
                string[] label_text = new string[1];

                if (is_component_label)
                {
                    con.component.designation = new_designation;
                    con.component._f340c_.blueprint_object = false;

                    // Label only contains component designation
                    label_text[0] = con.component.designation + FTConst.DotObjectID;
                }
                else
                {
                    // Label is connection
                    label_text[0] = con.component.designation + "." + con.designation + FTConst.DotObjectID;
                }

                // Resolve reference FTComponent.
                if (t_orig != null)
                {
                    // The stored reference may be stale; locate the actual hosting component by ID.
                    FTComponent t2 = circ.FindComponent(t_orig.ID);
                    // Visibility is written only under the Individual apply scope, while _f3544_
                    // always follows show_label.
                    if (t2 != null)
                    {
                        t2.GraphProps.text_box.variableLines = label_text;

                        if (circ._f2d0e_ == FTCircuit.ApplyScope.Individual)
                        {
                            t2.GraphProps.visible = show_label;
                        }

                        t2.GraphProps._f3544_ = show_label;
                    }
                    else
                    {
                        // Have old reference to label, but cannot find actual component
                        insert_new_label = show_label;
                    }
                }
                else
                {
                    // First time creating it
                    insert_new_label = show_label;
                }


                if (insert_new_label)
                {
                    // A new label gets a 10×10 extent and the host's drawing layer when _f2da1_ is
                    // set, otherwise the circuit's new-object layer.
                    t = new FTComponent(ObjectType.Text, con.component._f388f_, false);
                    ComponentGraphics._f354f_ h_align = FTComponent.ComponentGraphics._f354f_.Right;
                    FTComponent.ComponentGraphics._f3550_ v_align = FTComponent.ComponentGraphics._f3550_.Center;
                    t.GraphProps.extent.Width = 10.0;
                    t.GraphProps.extent.Height = 10.0;
                    t.GraphProps.layer = circ.DrawingLayers._f2da1_ ? con.component.GraphProps.layer : circ.DrawingLayers.new_object_layer;
                    if (is_component_label)
                    {
                        // Passing a null connector skips the symbol-spec lookup, so the position
                        // comes from the component's own placement.
                        t.GraphProps.origin = _f346f_(con.component, null, out h_align, out v_align, circ._fea7_, circ._f12fb_);

                        t.GraphProps.text_box = new ComponentGraphics.FTTextBox(label_text, ComponentGraphics.FTTextBox._f35b5_._f65d_, 0.0, Color.Black, h_align, v_align, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                        if (text_height > 0)
                        {
                            t.GraphProps.text_box.height = text_height;
                        }
                        con.component.label_component = t;
                        t.parent_object = con.component;

                        // A Default frame style is resolved by the framed flag: Rect when set,
                        // None otherwise; explicit styles pass through unchanged.
                        if (frame_style == ComponentGraphics.FTTextBox.TextFrameStyle.Default)
                        {
                            if (framed)
                            {
                                frame_style = ComponentGraphics.FTTextBox.TextFrameStyle.Rect;
                            }
                            else
                            {
                                frame_style = ComponentGraphics.FTTextBox.TextFrameStyle.None;
                            }
                        }

                        t.GraphProps.text_box.FrameStyle = frame_style;
                    }
                    else
                    {
                        t.GraphProps.origin = _f346f_(con.component, con, out h_align, out v_align, circ._fea7_, circ._f12fb_);
                        t.GraphProps.text_box = new ComponentGraphics.FTTextBox(label_text, ComponentGraphics.FTTextBox._f35b5_._e18c_, 0.0, Color.Black, h_align, v_align, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);

                        if (text_height > 0)
                        {
                            t.GraphProps.text_box.height = text_height;
                        }

                        con.label_component = t;
                        t.parent_object = con;

                    }

                    // The label is added to the circuit before being moved. The host's before-move
                    // rotation and scales are reset to identity so that _f38b9_ applies the host's
                    // full scale and rotation about its centre. Example: origin (0,0), extent
                    // 40×20 gives centre (20,10).
                    circ.Components.Add(t);
                    circ._f2f07_();
                    con.component.GraphProps.rotationBeforeMove = 0.0;
                    con.component.GraphProps.scaleXBeforeMove = 1.0;
                    con.component.GraphProps.scaleYBeforeMove = 1.0;

                    double centerX = con.component.GraphProps.origin.X + con.component.GraphProps.extent.Width / 2.0;
                    double centerY = con.component.GraphProps.origin.Y + con.component.GraphProps.extent.Height / 2.0;
                    t._f38b9_(con.component, con.component.GraphProps.scale_x, con.component.GraphProps.scale_y, con.component.GraphProps.rotation, centerX, centerY, false, false);

                    // After the transform, the displayed lines become just the connector
                    // designation, and the text bounds are recomputed from them.
                    t.GraphProps.text_box.lines = new string[] { con.designation };
                    t.GraphProps.GetTextBounds();
                }

                result = t;      
            }
            catch
            {
                result = null;
            }
            return result;
        }


        /// <summary>
        /// Builds labels for visible connectors that have no label and are not component-label
        /// connectors. A connector also needs _f2d74_ and at least one name source (symbol name,
        /// MoName or its own designation). The labels are linked to their connectors and returned,
        /// but not added to any circuit here. display sets each label's _f3544_.
        /// </summary>
        public FTComponent[] _f380e_(bool display, double scale, FTKB kb, HashSet<long> old_con_ids)
        {
            // Creates connector labels with display set to the argument's value.
            FTCircuit.ComponentList<FTComponent> list = new FTCircuit.ComponentList<FTComponent>();     // List of labels
            foreach (FTConnector connector in this.GetAllConnectors())
            {
                if (connector.GraphProps.visible)
                {
                    if (connector.label_component == null && (connector._f39a5_ == null || !connector._f39a5_._f3986_))
                    {
                        // The connector needs _f2d74_ plus a symbol name, a model name or its own
                        // designation before any label is tried.
                        if (!string.IsNullOrEmpty(connector._f2d74_) && (!string.IsNullOrEmpty(this.DKI.sym_name) || !string.IsNullOrEmpty(this._f3406_.MoName) || !string.IsNullOrEmpty(connector.designation)))
                        {
                            string designation = "";

                            FTComponent.ComponentGraphics._f354f_ h_align = FTComponent.ComponentGraphics._f354f_.Right;
                            FTComponent.ComponentGraphics._f3550_ v_align = FTComponent.ComponentGraphics._f3550_.Center;
                            PointD label_pos = connector.Center;

                            bool custom_position = true;
                            // When a model name and Name are both set, the label is centered on
                            // the pin, offset by −5,−5 so a 10-unit box sits centered. In that
                            // case the host transform is not applied below.
                            if (!string.IsNullOrEmpty(_f3406_.MoName) && !string.IsNullOrEmpty(this.Name))
                            {
                                // Do custom 'default' name positioning.
                                label_pos.Offset(-5, -5);
                                h_align = FTComponent.ComponentGraphics._f354f_.Center;
                                v_align = FTComponent.ComponentGraphics._f3550_.Center;
                            }
                            else
                            {
                                custom_position = false;
                                // Besides the position, this call supplies a designation through
                                // the ref argument, used below when the connector has none.
                                label_pos = _f346f_(kb, connector, out h_align, out v_align, ref designation, true, scale);
                            }

                            // Label for single pin
                            if (string.IsNullOrEmpty(connector.designation))
                            {
                                // This fills in the connector's designation even if the label is
                                // then skipped by the next check.
                                connector.designation = designation;
                            }

                            // No label is made for an empty or "?" designation, or for connector
                            // IDs listed in old_con_ids; a null set disables that filter.
                            if ((!string.IsNullOrEmpty(connector.designation) && connector.designation != "?" && (old_con_ids == null || !old_con_ids.Contains(connector.ID))))
                            {
                                FTComponent connector_label = new FTComponent(ObjectType.Text, this._f3891_, false);
                                connector_label.GraphProps.extent.Width = 10.0;
                                connector_label.GraphProps.extent.Height = 10.0;
                                connector_label.GraphProps.layer = this.GraphProps.layer;
                                connector_label.GraphProps.origin = label_pos;
                                connector_label.GraphProps.state = this.GraphProps.state;
                                connector_label.GraphProps._f3544_ = display;

                                // The variable text carries the host designation, the connector
                                // designation and FTConst.DotObjectID; the displayed lines are
                                // replaced at the end.
                                string[] label_text = new string[] { this.designation + "." + connector.designation + FTConst.DotObjectID };

                                connector_label.GraphProps.text_box = new ComponentGraphics.FTTextBox(label_text, ComponentGraphics.FTTextBox._f35b5_._e18c_, 0.0, Color.Black, h_align, v_align, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);

                                connector.label_component = connector_label;
                                connector_label.parent_object = connector;

                                list.Add(connector_label);
                                // Only computed positions follow the host transform. Host and
                                // label are first saved with SaveBeforeMove, then the host's
                                // before-move values are set to identity so its full rotation and
                                // scale are applied about its centre.
                                if (!custom_position)
                                {
                                    GraphProps.SaveBeforeMove();
                                    connector_label.GraphProps.SaveBeforeMove();
                                    GraphProps.rotationBeforeMove = 0.0;
                                    GraphProps.scaleXBeforeMove = 1.0;
                                    GraphProps.scaleYBeforeMove = 1.0;

                                    double centerX = GraphProps.origin.X + GraphProps.extent.Width / 2.0;
                                    double centerY = GraphProps.origin.Y + GraphProps.extent.Height / 2.0;
                                    connector_label._f38b9_(this, GraphProps.scale_x, GraphProps.scale_y, GraphProps.rotation, centerX, centerY, false, false);

                                }
                                connector_label.GraphProps.text_box.lines = new string[] { connector.designation };
                                connector_label.GraphProps.GetTextBounds();
                                // The label copies the host's visibility, separately from its
                                // _f3544_ display flag.
                                connector_label.GraphProps.visible = GraphProps.visible;
   
                            }
                        }
                    }
                }
            }
            return list.ToArray();
        }


        // Inserts the designation label of a component.
        public FTComponent _f3425_(FTComponent insert_comp, FTCircuit circ, bool frame_flag, FTProject prj)
        {
            FTComponent result;

            try
            {
                if (insert_comp == null)
                {
                    insert_comp = this;
                }

                // The frame style is worked out first because both the auto-attribute path and the
                // plain label path use it.
                FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frame_style = circ._f316c_(frame_flag, prj);

                if (object.ReferenceEquals(insert_comp, this))
                {
                    foreach (FTCircuit.AttributeDisplay auto_attr in circ.FindCircuitAutoAttributeDisplay(prj))
                    {
                        if (auto_attr.attrib_name == FTConst.ObjectID && !auto_attr.is_user_attrib)
                        {
                            FTComponent attr_label = circ._f2d3e_(insert_comp, auto_attr.attrib_name, auto_attr.is_user_attrib, true, true, false, true, false, frame_style, auto_attr.pos, insert_comp);
                            if (SharedResources.IsFeatureEnabled(SharedResources.Features.DetailedDesignation))
                            {
                                // The master device link is set only when the DetailedDesignation
                                // feature is on and the circuit holds virtual objects.
                                if (circ.IsVirtualObjects)
                                {
                                    attr_label.master_device_id = insert_comp.ID;
                                }
                            }
                            return attr_label;
                        }
                    }
                }

                FTComponent.ComponentGraphics._f354f_ h_align = FTComponent.ComponentGraphics._f354f_.Center;
                FTComponent.ComponentGraphics._f3550_ v_align = FTComponent.ComponentGraphics._f3550_.Center;
                FTComponent label = new FTComponent(ObjectType.Text, insert_comp._f388f_, false);
                string con_name = "?";
                // con_name starts as "?" and its result is not used; the null connector gives a
                // component-level position.
                label.GraphProps.origin = insert_comp._f346f_(circ._f12fb_, null, out h_align, out v_align, ref con_name, true, circ._fea7_);
                label.GraphProps.extent.Width = 10.0;
                label.GraphProps.extent.Height = 10.0;
                label.GraphProps.layer = circ.DrawingLayers._f2da1_ ? insert_comp.GraphProps.layer : circ.DrawingLayers.new_object_layer;

                string[] label_text = new string[1];
                // The text and attributeIds come from this component even when a different
                // insert_comp hosts the label.
                label_text[0] = designation + "." + FTConst.ObjectID;
                label.GraphProps.text_box = new ComponentGraphics.FTTextBox(label_text, ComponentGraphics.FTTextBox._f35b5_._f65d_, 0.0, Color.Black, h_align, v_align, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                label.GraphProps.text_box.FrameStyle = frame_style;
                label.GraphProps.text_box.attributeIds = new long[] { ID };
                circ.Components.Add(label);

                // The label is linked back only when it labels this component; for another
                // insert_comp it is added to the circuit without a link.
                if (object.ReferenceEquals(insert_comp, this))
                {
                    label_component = label;
                    label.parent_object = insert_comp;
                }
                circ._f2f07_();
                // The before-move values of insert_comp are reset to identity, so _f38b9_ applies
                // its full scale and rotation about its centre.
                insert_comp.GraphProps.rotationBeforeMove = 0.0;
                insert_comp.GraphProps.scaleXBeforeMove = 1.0;
                insert_comp.GraphProps.scaleYBeforeMove = 1.0;

                double centerX = insert_comp.GraphProps.origin.X + insert_comp.GraphProps.extent.Width / 2.0;
                double centerY = insert_comp.GraphProps.origin.Y + insert_comp.GraphProps.extent.Height / 2.0;
                label._f38b9_(insert_comp, insert_comp.GraphProps.scale_x, insert_comp.GraphProps.scale_y, insert_comp.GraphProps.rotation, centerX, centerY, false, false);

                result = label;
            }
            catch
            {
                result = null;
            }
            return result;
        }


        /// <returns>True if this is a connector drawn in one of the three-way tee styles</returns>
        public bool _f3011_
        {
            get
            {
                FTComponent.ComponentGraphics.TriConStyle style = GraphProps.tricon_style;
                // True only when ObjType is _e159_ and the tee style is one of the sixteen
                // three-letter N/S/E/W orderings listed; any other type gives false whatever its
                // style.
                return this.ObjType == FTComponent.ObjectType._e159_ && (style == FTComponent.ComponentGraphics.TriConStyle.SNW || style == FTComponent.ComponentGraphics.TriConStyle.SNE || style == FTComponent.ComponentGraphics.TriConStyle.SWE || style == FTComponent.ComponentGraphics.TriConStyle.SEW || style == FTComponent.ComponentGraphics.TriConStyle.NSW || style == FTComponent.ComponentGraphics.TriConStyle.NSE || style == FTComponent.ComponentGraphics.TriConStyle.NWE || style == FTComponent.ComponentGraphics.TriConStyle.NEW || style == FTComponent.ComponentGraphics.TriConStyle.WES || style == FTComponent.ComponentGraphics.TriConStyle.WEN || style == FTComponent.ComponentGraphics.TriConStyle.WSN || style == FTComponent.ComponentGraphics.TriConStyle.WNS || style == FTComponent.ComponentGraphics.TriConStyle.EWS || style == FTComponent.ComponentGraphics.TriConStyle.EWN || style == FTComponent.ComponentGraphics.TriConStyle.ESN || style == FTComponent.ComponentGraphics.TriConStyle.ENS);
            }
        }

        /// <summary>
        /// True only when ObjType is _e159_ and the tee style is one of the four BR styles (BRE,
        /// BRN, BRS, BRW); no style is in both this set and the set above.
        /// </summary>
        public bool _f3810_
        {
            get
            {
                FTComponent.ComponentGraphics.TriConStyle style = GraphProps.tricon_style;
                return this.ObjType == FTComponent.ObjectType._e159_ && (style == FTComponent.ComponentGraphics.TriConStyle.BRE || style == FTComponent.ComponentGraphics.TriConStyle.BRN || style == FTComponent.ComponentGraphics.TriConStyle.BRS || style == FTComponent.ComponentGraphics.TriConStyle.BRW);
            }
        }


    }
}
