/*
 * Holds one component's drawing state and the operations that reshape it. That state covers layers
 * of graphic primitives, an optional text box, scale, rotation, docking and a bitmask of compiled
 * flags. The two text-box methods each pick a reference point on the component and one on the text
 * rectangle from alignment settings. They rotate both points when rotation is non-zero, shift
 * origin by the difference, then overwrite extent with the text size. The layer methods grow,
 * shrink, search and merge the Layers array, and RemoveConnectorGraphics scans the first layer for
 * primitive patterns drawn at a connector point. ScaleGraphics and Offset change position and
 * size, and Offset recurses into the nested graphics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
    public partial class FTComponent : FTObject, IEnumerable
    {
        #region Graphics

        public partial class ComponentGraphics
        {
            // Nested graphics that follow this one when it is moved
            public ArrayList sub_graphics = null;

            public ComponentGraphics parent_graphics = null;

            /// <summary>
            /// scale_x and scale_y multiply the half-width and half-height when GetTextBounds and
            /// CenterTextBox place their edge reference points; at 1.0 those points lie exactly on
            /// the rectangle edges.
            /// </summary>
            public double scale_x = 1.0;
            public double scale_y = 1.0;
            public double scale_dash = 1.0;
            public double scale_line = 1.0;
            public double orig_scale_x = 1.0;
            public double orig_scale_y = 1.0;
            /// <summary>
            /// Both text-box methods test this with FTCompare.IsZero, and any non-zero value
            /// switches them from plain translation to rotating their reference points.
            /// </summary>
            public double rotation = 0.0;
            public double rotation_offset = 0.0;
            public Color color = Color.Transparent;
            public bool visible = true;

            public int layer = 1;
            public System.Collections.Generic.List<GraphicsLayer> animation_layers = null;



            #region Product label properties

            /// <summary>
            /// Both coordinates start at Double.MinValue rather than zero, so a stored (0,0) stays
            /// distinguishable from the initial value.
            /// </summary>
            public PointD label_origin = new PointD(Double.MinValue, Double.MinValue);
            public LabelItem[] label_items = null;

            #endregion Product label properties

            public FTCircuit.StateDiagram circuit_item = null;


            public System.Collections.Generic.List<string> tags = null;

            #region TriCon collections/properties

            public TriConStyle tricon_style = TriConStyle.Normal;

            #endregion TriCon collections/properties

            #region connector graphics data
            private SignalHighlight connector_mode = SignalHighlight.Normal;
            public int repick_index = 0;

            #region Graphic layering (z-axis) data
            public ZLocation z_location = ZLocation.Symbols;
            public _f3551_ z_order = _f3551_.None;
            public JointData z_anchor = null;

            #endregion Graphic layering (z-axis) data
            #endregion connector graphics data

            public ADJUSTMENTTYPE dock = ADJUSTMENTTYPE.ADJ_NONE;
            public int snap_left = 0;
            public int snap_top = 0;
            public int snap_right = 0;
            public int snap_bottom = 0;


            private HighlightState last_state = HighlightState.Normal;
            public HighlightState draw_state = HighlightState.Normal;

            #region compiled flag variables

            /// <summary>
            /// Bitmask combined from StateFlags values cast to int, with OR to set, AND with NOT to
            /// clear and AND with a mask to keep; the values therefore behave as bit flags.
            /// </summary>
            private int compiled_flags = 0;
            // timestamp of compile
            public long compile_time = -1;

            #endregion compiled flag variables

            #region Graphic primitives
            /// <summary>
            /// RemoveConnectorGraphics always works on Layers[0], and MergeLayers falls back to it,
            /// so which layer sits first matters.
            /// </summary>
            public GraphicsLayer[] Layers = null;

            #endregion Graphic primitives
            public FTTextBox text_box = null;

            public bool complete = true;

            public bool display_only = false;

            public bool io_cluster = false;

            public bool long_format = false;

            public bool hex_marked = false;

            public ComponentGraphics()
            {
                // An empty array rather than null lets FindLayer, AddLayer and ScaleGraphics see
                // zero layers; Layers[0] still throws on it, and RemoveConnectorGraphics and
                // MergeLayers absorb that in their catch blocks.
                Layers = new GraphicsLayer[0];
            }

            /// <summary>
            /// Instantiate a new graphics layer and append to layer collections
            /// </summary>
            /// <param name="name"></param>
            /// <returns></returns>
            public GraphicsLayer AddLayer(string name)
            {
                // The new layer always goes last, so the indexes of existing layers never change.
                GraphicsLayer ret = new GraphicsLayer();
                ret.name = name;
                // The constructor sets an empty array, so this branch is taken only if null was
                // assigned after construction.
                if (Layers == null)
                {
                    Layers = new GraphicsLayer[1];
                    Layers[0] = ret;
                }
                else
                {
                    // Each call rebuilds the array one slot larger and copies every existing entry
                    // into it.
                    GraphicsLayer[] temp = new GraphicsLayer[Layers.Length +1];
                    Layers.CopyTo(temp, 0);
                    Layers = temp;
                    Layers[Layers.Length - 1] = ret;
                }
                return ret;
            }

            #region Adjustable text box

            /// <summary>
            /// Return the text box bounds, moving the origin so the text box keeps its alignment to the component
            /// </summary>
            /// <returns></returns>
            public RectangleD GetTextBounds()
            {
                // Without a text box, the component's own origin and extent are the text bounds.
                if (text_box == null)
                {
                    return new RectangleD(origin, extent);
                }

                try
                {
                    // When _f359d_ is false and displayLines exists, the bounds are returned as
                    // they stand, without any alignment shift.
                    if (!text_box._f359d_ && text_box.displayLines != null)
                    {
                        return new RectangleD(origin, extent);
                    }

                    // origin and extent are changed in place further down, so each call starts
                    // from the values the previous call left.
                    PointD tb_origin = origin;
                    double sx = scale_x;
                    double sy = scale_y;

                    // Document the center of the component
                    double x = origin.X;
                    double y = origin.Y;
                    // x0 and y0 are the centre of the component; t_o_x and t_o_y below are the
                    // centre of a text rectangle placed at the same origin.
                    double x0 = x + extent.Width / 2.0;
                    double y0 = y + extent.Height / 2.0;

                    // Document the center of the text box
                    RectangleD t_ext = text_box._f35c5_(tb_origin);
                    // _f35c5_ supplies only the text size here; the text rectangle is assumed to
                    // start at the component origin before shifting.
                    double t_o_x = x + t_ext.Width / 2.0;
                    double t_o_y = y + t_ext.Height / 2.0;
                    // yo is the component's vertical reference and ya the text's. Both stay 0.0 if
                    // valign matches none of the three cases, and then there is no vertical shift.
                    double yo = 0.0;
                    double ya = 0.0;

                    // adjust the y origin per the y-alignment setting. top = move up, bottom = move down, center = don't move
                    if (text_box.valign == _f3550_.Center)
                    {
                        yo = y0;
                        ya = t_o_y;
                    }
                    else if (text_box.valign == _f3550_.Top)
                    {
                        // With origin y 0, height 40, text height 20 and sy 1, yo = 0 + 20 - 20 =
                        // 0 and ya = 0 + 10 - 10 = 0, so the tops already line up and nothing
                        // moves.
                        yo = y + y0 - extent.Height / 2.0 * sy;
                        ya = y + t_o_y - t_ext.Height / 2.0 * sy;
                    }
                    else if (text_box.valign == _f3550_.Bottom)
                    {
                        yo = y + y0 + extent.Height / 2.0 * sy;
                        ya = y + t_o_y + t_ext.Height / 2.0 * sy;
                    }

                    // Horizontal counterpart of yo and ya. A halign value outside the three cases
                    // leaves both at 0.0 and causes no horizontal shift.
                    double xo = 0.0;
                    double xa = 0.0;

                    // adjust the x origin per the x-alignment setting. left = move left, right = move right, center = don't move
                    if (text_box.halign == _f354f_.Center)
                    {
                        xo = x0;
                        xa = t_o_x;
                    }
                    else if (text_box.halign == _f354f_.Right)
                    {
                        xo = x + x0 + extent.Width / 2.0 * sx;
                        xa = x + t_o_x + t_ext.Width / 2.0 * sx;
                    }
                    else if (text_box.halign == _f354f_.Left)
                    {
                        xo = x + x0 - extent.Width / 2.0 * sx;
                        xa = x + t_o_x - t_ext.Width / 2.0 * sx;
                    }

                    // adjust the origin for rotation...
                    if (FTCompare.IsZero(rotation))
                    {
                        // no rotation we're done - move via translation
                        origin.X = origin.X - (xa - xo);
                        // Centre case traced: origin (0,0), extent 100 x 40 and text 60 x 20 give
                        // xo 50, xa 30, yo 20 and ya 10, so origin becomes (20,10) and the text
                        // sits centred in the component.
                        origin.Y = origin.Y - (ya - yo);
                    }
                    else
                    {
                        // rotate both reference points about their own centers, then move by the difference
                        double dxe = FTObject.RotateCoordinate(1, rotation, xo - x0, yo - y0) + x0;
                        // The call with first argument 1 is used as the x component and the one
                        // with 0 as the y component. Each reference point is rotated about its own
                        // rectangle's centre before the difference is taken.
                        double dye = FTObject.RotateCoordinate(0, rotation, xo - x0, yo - y0) + y0;
                        double dxa = FTObject.RotateCoordinate(1, rotation, xa - t_o_x, ya - t_o_y) + t_o_x;
                        double dya = FTObject.RotateCoordinate(0, rotation, xa - t_o_x, ya - t_o_y) + t_o_y;
                        origin.X = origin.X - (dxa - dxe);
                        origin.Y = origin.Y - (dya - dye);
                    }

                    // Return the offset target as the location of the text box...
                    extent.Height = t_ext.Height;
                    // From here on extent holds the text size, not the component size.
                    extent.Width = t_ext.Width;
                }
                catch
                {
                }
                // An exception inside the try keeps whatever origin and extent values were already
                // assigned and returns them.
                return new RectangleD(origin, extent);
            }

            /// <summary>
            /// Center the text box relative to the center of the component
            /// </summary>
            /// <param name="text_rect">Text rectangle</param>
            /// <returns></returns>
            public RectangleD CenterTextBox(RectangleD text_rect)
            {
                // Unlike GetTextBounds, alignment here comes from flags on the text box's attached
                // tables rather than from valign and halign.
                double sx = scale_x;
                double sy = scale_y;
                double left_0 = origin.X;
                double top_0 = origin.Y;
                // left_t and top_t are the component centre, and left_tr and top_tr the centre of
                // text_rect placed at the same origin.
                double left_t = left_0 + extent.Width / 2.0;
                double top_t = top_0 + extent.Height / 2.0;
                double left_tr = left_0 + text_rect.Width / 2.0;
                double top_tr = top_0 + text_rect.Height / 2.0;
                double y_hat = 0.0; // no y offset until computed
                double y_tr = 0.0;

                bool SmLabel = false;
                try
                {
                    // True when any attached table has show_in_cc_fg set, or _f35ae_ reports
                    // ShowInFrameForeground. A null text_box throws inside the try and is treated
                    // as false.
                    bool LabelOut130 =
                        (this.text_box.TerminalAssignmentDiagram != null && this.text_box.TerminalAssignmentDiagram.show_in_cc_fg)
                        || (this.text_box.CableList != null && this.text_box.CableList.show_in_cc_fg)
                        || (this.text_box.CableMap != null && this.text_box.CableMap.show_in_cc_fg)
                        || (this.text_box.SwitchingElementsTable != null && this.text_box.SwitchingElementsTable.show_in_cc_fg)
                        || (this.text_box.ConnectionList != null && this.text_box.ConnectionList.show_in_cc_fg)
                        || (this.text_box._f35ae_ != null && this.text_box._f35ae_.definition.View.Display.ShowInFrameForeground)
                        || (this.text_box._f35ad_ != null && this.text_box._f35ad_.show_in_cc_fg);
                    SmLabel = LabelOut130;
                }
                catch
                {
                    SmLabel = false;
                }
                // A true flag uses the bottom edges as vertical references, and false uses the top
                // edges.
                if (SmLabel)
                {
                    y_hat = top_0 + top_t + extent.Height / 2.0 * sy;
                    y_tr = top_0 + top_tr + text_rect.Height / 2.0 * sy;
                }
                else
                {
                    // With origin (0,0), height 40, text height 20 and sy 1, both references come
                    // to 0, so the text top stays on the component top.
                    y_hat = top_0 + top_t - extent.Height / 2.0 * sy;
                    y_tr = top_0 + top_tr - text_rect.Height / 2.0 * sy;
                }

                // adjust the x origin per the x-alignment setting
                double x_hat = 0.0; // no x offset until computed
                double x_tr = 0.0;

                bool LabelOut130Dn = false;
                try
                {
                    // The same test as above, but on header_visible and HeaderVisible; it picks
                    // right edges when true and left edges when false.
                    bool LabelOut130 =
                        (this.text_box.TerminalAssignmentDiagram != null && this.text_box.TerminalAssignmentDiagram.header_visible)
                        || (this.text_box.CableList != null && this.text_box.CableList.header_visible)
                        || (this.text_box.CableMap != null && this.text_box.CableMap.header_visible)
                        || (this.text_box.SwitchingElementsTable != null && this.text_box.SwitchingElementsTable.header_visible)
                        || (this.text_box.ConnectionList != null && this.text_box.ConnectionList.header_visible)
                        || (this.text_box._f35ae_ != null && this.text_box._f35ae_.definition.View.Display.HeaderVisible)
                        || (this.text_box._f35ad_ != null && this.text_box._f35ad_.header_visible);
                    LabelOut130Dn = LabelOut130;
                }
                catch
                {
                    LabelOut130Dn = false;
                }
                if (LabelOut130Dn)
                {
                    // With both flags true, extent 100 x 40 and text 60 x 20 at origin (0,0),
                    // x_hat is 100, x_tr 60, y_hat 40 and y_tr 20. Origin becomes (40,20), so the
                    // text's bottom-right corner meets the component's at (100,40).
                    x_hat = left_0 + left_t + extent.Width / 2.0 * sx;
                    x_tr = left_0 + left_tr + text_rect.Width / 2.0 * sx;
                }
                else
                {
                    x_hat = left_0 + left_t - extent.Width / 2.0 * sx;
                    x_tr = left_0 + left_tr - text_rect.Width / 2.0 * sx;
                }

                // No rotation means the difference of the reference points is applied directly to
                // origin.
                if (FTCompare.IsZero(rotation))
                {
                    // no rotation we're done - move via translation
                    origin.X = origin.X - (x_tr - x_hat);
                    origin.Y = origin.Y - (y_tr - y_hat);
                }
                else
                {
                    // rotate both reference points about their own centers, then move by the difference
                    double dxe = FTObject.RotateCoordinate(1, rotation, x_hat - left_t, y_hat - top_t) + left_t;
                    // Each reference point is rotated about its own rectangle's centre, as in
                    // GetTextBounds.
                    double dye = FTObject.RotateCoordinate(0, rotation, x_hat - left_t, y_hat - top_t) + top_t;
                    double dxa = FTObject.RotateCoordinate(1, rotation, x_tr - left_tr, y_tr - top_tr) + left_tr;
                    double dya = FTObject.RotateCoordinate(0, rotation, x_tr - left_tr, y_tr - top_tr) + top_tr;

                    origin.X = origin.X - (dxa - dxe);
                    origin.Y = origin.Y - (dya - dye);
                }

                // Return the offset target as the location of the text box...
                extent.Width = text_rect.Width;
                // origin and extent now describe the text rectangle, so a later call starts from
                // these values.
                extent.Height = text_rect.Height;

                // Return the rectangle we just computed as the new bounding box
                RectangleD textBox = new RectangleD(origin, extent);
                return textBox;
            }

            #endregion Adjustable text box

            #region Compiled flag setters/getters

            /// <summary>
            /// Test if the compiled flag was set
            /// </summary>
            /// <param name="state">The flag being tested</param>
            /// <returns>True if the flag is set, otherwise false</returns>
            public bool IsCompiled(StateFlags state)
            {
                // Every bit in state must be set: with flags 0b0110, state 0b0010 gives true and
                // 0b0011 gives false. A state of 0 always gives true.
                return (compiled_flags & (int)state) == (int)state;
            }
            /// <summary>
            /// Test if the compiled flag was set
            /// </summary>
            /// <param name="states">Multiple flags to be tested</param>
            /// <returns>True if one or more of the flags are set, otherwise false</returns>
            public bool IsCompiled(StateFlags[] states)
            {
                // Returns true on the first flag that is set; an empty array returns false.
                foreach(StateFlags state in states)
                    if (IsCompiled(state))
                        return true;
                return false;
            }
            /// <summary>
            /// Set the given compiled flag
            /// </summary>
            /// <param name="state"> The flag being set</param>
            public void SetCompiled(StateFlags state)
            {
                // Leaves compile_time unchanged; only the overload that takes a timestamp records
                // one.
                compiled_flags |= (int)state;
            }
            public bool NothingCompiled
            {
                // True only when no bit at all is set, whichever StateFlags values were used.
                get{return compiled_flags==0;}
            }
            /// <summary>
            /// Set the given compiled flag and record the instant it occurs
            /// </summary>
            /// <param name="state">The flag being set</param>
            /// <param name="timestamp">The instant the flag is being set. Flag is not set if given timestamp is zero.</param>
            public void SetCompiled(StateFlags state, long timestamp)
            {
                // A timestamp of 0 leaves both compile_time and the flags unchanged; any other
                // value, negative included, sets both.
                if (timestamp != 0)
                {
                    compile_time = timestamp;
                    compiled_flags |= (int)state;
                }
            }

            /// <summary>
            /// Remove the given compiled flag
            /// </summary>
            /// <param name="state">The flag being removed</param>
            public void ClearCompiled(StateFlags state)
            {
                // Clears only the bits of state; other flags and compile_time stay as they are.
                compiled_flags &= ~(int)state;
            }

            public void MaskCompiled(int mask)
            {
                // Keeps only the bits that are also set in mask; a mask of 0 clears every flag.
                compiled_flags &= mask;
            }

            public void ResetCompiled()
            {
                // Clears the flags but leaves compile_time at its last recorded value.
                compiled_flags = 0;
            }

            #endregion Compiled flag setters/getters

            #region Graphics layers

            /// <summary>
            /// Find the primitives drawn for the given connector in the first layer and remove them
            /// </summary>
            /// <param name="con">The connector whose graphics are searched</param>
            /// <param name="test_only">Only report whether such primitives exist</param>
            /// <returns>True if primitives were found (and removed unless only testing)</returns>
            public bool RemoveConnectorGraphics(FTConnector con, bool test_only)
            {
                // Any exception, including an empty Layers array or a too-short coordinate array,
                // ends the search with false.
                try
                {
                    // Coordinates are compared within this tolerance instead of for exact
                    // equality.
                    const double tol = 0.0001;
                    // _f3997_ is the point on the connector that the primitives are matched
                    // against.
                    PointD pt = con.GraphProps._f3997_;
                    List<GraphicsLayer.GraphicPrimitive> found = new List<GraphicsLayer.GraphicPrimitive>();
                    GraphicsLayer layer = Layers[0];
                    GraphicsLayer.GraphicPrimitive.ShapeType poly = GraphicsLayer.GraphicPrimitive.ShapeType.Polyline;
                    GraphicsLayer.GraphicPrimitive.ShapeType line = GraphicsLayer.GraphicPrimitive.ShapeType.Line;
                    GraphicsLayer.GraphicPrimitive.ShapeType rect = GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle;

                    // Each index is tried as the start of a single blind-plug line and as the
                    // start of the five-primitive patterns.
                    for (int i = 0; i < layer.get_prim_count; i++)
                    {
                        // The scan stops at the first start index that produced a match, so at
                        // most one group is collected.
                        if (found.Count > 0)
                            break;

                        GraphicsLayer.GraphicPrimitive prim = layer.Primitives[i];

                        // single lines ending in a blind plug at the connector point
                        if (prim.shape_type == line)
                        {
                            // A blind-plug cap on _f345b_ is paired with the line's first
                            // endpoint, and one on _f345a_ with its second.
                            if (prim._f345b_ == LineEndCap.CAP_BLIND_PLUG0 || prim._f345b_ == LineEndCap.CAP_BLIND_PLUG1)
                            {
                                if (Math.Abs(prim.x1 - pt.X) < tol && Math.Abs(prim.y1 - pt.Y) < tol)
                                {
                                    // The far end must lie beyond the connector point, on the same
                                    // side of zero. With pt (-5,0), x1 -5, y1 0 and x2 -10, the x
                                    // test passes because -5 > -10, while the y test fails since
                                    // pt.Y is 0.
                                    if ((pt.X < 0.0 && pt.X > prim.x2) || (pt.X > 0.0 && pt.X < prim.x2))
                                        found.Add(prim);
                                    if ((pt.Y < 0.0 && pt.Y > prim.y2) || (pt.Y > 0.0 && pt.Y < prim.y2))
                                        found.Add(prim);
                                }
                            }
                            // Mirror of the test above, with the endpoints swapped.
                            if (prim._f345a_ == LineEndCap.CAP_BLIND_PLUG0 || prim._f345a_ == LineEndCap.CAP_BLIND_PLUG1)
                            {
                                if (Math.Abs(prim.x2 - pt.X) < tol && Math.Abs(prim.y2 - pt.Y) < tol)
                                {
                                    if ((pt.X < 0.0 && pt.X > prim.x1) || (pt.X > 0.0 && pt.X < prim.x1))
                                        found.Add(prim);
                                    if ((pt.Y < 0.0 && pt.Y > prim.y1) || (pt.Y > 0.0 && pt.Y < prim.y1))
                                        found.Add(prim);
                                }
                            }
                        }

                        // This bound makes `i + 4` the last index the five-primitive patterns
                        // read. Start positions with fewer than five primitives left are skipped.
                        if (i < layer.get_prim_count - 4)
                        {
                            // polyline, three lines and a rectangle of 18 x 9 or 16 x 32
                            if (PrimitivesMatch(layer, i, poly, line, line, line, rect))
                            {
                                // In this pattern the rectangle is the fifth primitive, and its
                                // size must match one of the two listed pairs.
                                GraphicsLayer.GraphicPrimitive box = layer.Primitives[i + 4];
                                bool sized = (Math.Abs(box.w - 18.0) < tol && Math.Abs(box.h - 9.0) < tol)
                                    || (Math.Abs(box.w - 16.0) < tol && Math.Abs(box.h - 32.0) < tol);
                                // The polyline's second vertex must share the connector's y or x
                                // coordinate before the containment test.
                                if (sized && prim._f3600_.Length > 1
                                    && (Math.Abs(prim._f3601_[1] - pt.Y) < tol || Math.Abs(prim._f3600_[1] - pt.X) < tol))
                                {
                                    // The rectangle is inflated by 2.0, 2.0 before testing, so a
                                    // connector point on its edge still counts as inside.
                                    RectangleD bounds = new RectangleD(box.x1, box.y1, box.w, box.h);
                                    bounds.Inflate(2.0, 2.0);
                                    if (bounds.Contains(pt))
                                        AddPrimitives(found, layer, i, 5);
                                }
                            }

                            // polyline, three lines and an outline polyline of known size
                            if (PrimitivesMatch(layer, i, poly, line, line, line, poly))
                            {
                                // Same sequence of kinds as the rectangle pattern, but ending with
                                // a polyline outline whose side lengths are checked instead.
                                GraphicsLayer.GraphicPrimitive outline = layer.Primitives[i + 4];
                                // The length guards keep the index reads below in range; the
                                // outline needs at least five x values.
                                if (prim._f3600_.Length > 1 && outline._f3600_.Length > 4)
                                {
                                    bool sized = false;
                                    // The outline counts as sized if two adjacent side lengths are
                                    // 9 and 18, 18 and 9, or 24 and 12, whichever way round the
                                    // checks read them.
                                    if (Math.Abs(Math.Abs(outline._f3601_[0] - outline._f3601_[1]) - 9.0) < tol
                                        && Math.Abs(Math.Abs(outline._f3600_[1] - outline._f3600_[2]) - 18.0) < tol)
                                        sized = true;
                                    if (Math.Abs(Math.Abs(outline._f3601_[1] - outline._f3601_[2]) - 18.0) < tol
                                        && Math.Abs(Math.Abs(outline._f3600_[0] - outline._f3600_[1]) - 9.0) < tol)
                                        sized = true;
                                    if (Math.Abs(Math.Abs(outline._f3601_[1] - outline._f3601_[2]) - 24.0) < tol
                                        && Math.Abs(Math.Abs(outline._f3600_[0] - outline._f3600_[1]) - 12.0) < tol)
                                        sized = true;

                                    if (sized && (Math.Abs(prim._f3601_[1] - pt.Y) < tol || Math.Abs(prim._f3600_[1] - pt.X) < tol))
                                    {
                                        // The bounding box is built from every vertex of the
                                        // outline. The loop reads _f3601_ at the same index as
                                        // _f3600_, so both arrays must be at least as long.
                                        double min_x = outline._f3600_[0];
                                        double max_x = outline._f3600_[0];
                                        double min_y = outline._f3601_[0];
                                        double max_y = outline._f3601_[0];
                                        for (int k = 0; k < outline._f3600_.Length; k++)
                                        {
                                            if (outline._f3600_[k] < min_x)
                                                min_x = outline._f3600_[k];
                                            if (outline._f3600_[k] > max_x)
                                                max_x = outline._f3600_[k];
                                            if (outline._f3601_[k] < min_y)
                                                min_y = outline._f3601_[k];
                                            if (outline._f3601_[k] > max_y)
                                                max_y = outline._f3601_[k];
                                        }
                                        // This box is inflated the same way as in the rectangle
                                        // pattern before the connector point is tested.
                                        RectangleD bounds = new RectangleD(min_x, min_y, max_x - min_x, max_y - min_y);
                                        bounds.Inflate(2.0, 2.0);
                                        if (bounds.Contains(pt))
                                            AddPrimitives(found, layer, i, 5);
                                    }
                                }
                            }

                            // three lines followed by two polylines
                            if (PrimitivesMatch(layer, i, line, line, line, poly, poly)
                                && Math.Abs(layer.Primitives[i + 1].y1 - layer.Primitives[i + 1].y2) - 6.0 < tol)
                            {
                                // Here the fourth primitive supplies the vertical extent and the
                                // fifth the horizontal one. The match also requires the second
                                // primitive's vertical span to be below 6.0 plus the tolerance.
                                GraphicsLayer.GraphicPrimitive side = layer.Primitives[i + 3];
                                GraphicsLayer.GraphicPrimitive cap = layer.Primitives[i + 4];
                                if (side._f3601_.Length > 1 && cap._f3600_.Length > 3
                                    && (Math.Abs(side._f3601_[1] - pt.Y) < tol || Math.Abs(cap._f3600_[3] - pt.X) < tol))
                                {
                                    // Width is cap x[2] minus cap x[3], and height is side y[0]
                                    // minus side y[1].
                                    RectangleD bounds = new RectangleD(cap._f3600_[2], side._f3601_[1], cap._f3600_[2] - cap._f3600_[3], side._f3601_[0] - side._f3601_[1]);
                                    bounds.Inflate(2.0, 2.0);
                                    if (bounds.Contains(pt))
                                        AddPrimitives(found, layer, i, 5);
                                }
                            }

                            // polyline, three lines and a polyline
                            if (PrimitivesMatch(layer, i, poly, line, line, line, poly)
                                && Math.Abs(layer.Primitives[i + 2].y1 - layer.Primitives[i + 2].y2) - 6.0 < tol)
                            {
                                // Like the previous pattern, but the first polyline supplies the
                                // vertical extent, and the span check is on the third primitive.
                                GraphicsLayer.GraphicPrimitive cap = layer.Primitives[i + 4];
                                if (prim._f3601_.Length > 1 && cap._f3600_.Length > 3
                                    && (Math.Abs(prim._f3601_[1] - pt.Y) < tol || Math.Abs(cap._f3600_[3] - pt.X) < tol))
                                {
                                    RectangleD bounds = new RectangleD(cap._f3600_[2], prim._f3601_[1], cap._f3600_[2] - cap._f3600_[3], prim._f3601_[0] - prim._f3601_[1]);
                                    bounds.Inflate(2.0, 2.0);
                                    if (bounds.Contains(pt))
                                        AddPrimitives(found, layer, i, 5);
                                }
                            }
                        }
                    }

                    // test_only reports a match without changing the layer.
                    if (found.Count > 0)
                    {
                        if (test_only)
                            return true;
                        // _f359f_ is called on the first layer before _f3723_ receives the
                        // collected primitives. The result of _f3723_ becomes the return value.
                        Layers[0]._f359f_();
                        return Layers[0]._f3723_(found);
                    }
                }
                catch
                {
                }
                return false;
            }

            /// <summary>
            /// Compares the kinds one by one against the primitives starting at start. The caller's
            /// bound keeps start + 4 inside the array.
            /// </summary>
            private static bool PrimitivesMatch(GraphicsLayer layer, int start, params GraphicsLayer.GraphicPrimitive.ShapeType[] kinds)
            {
                for (int k = 0; k < kinds.Length; k++)
                    if (layer.Primitives[start + k].shape_type != kinds[k])
                        return false;
                return true;
            }

            /// <summary>
            /// Adds count consecutive primitives, so a five-primitive pattern is collected as a
            /// whole.
            /// </summary>
            private static void AddPrimitives(List<GraphicsLayer.GraphicPrimitive> found, GraphicsLayer layer, int start, int count)
            {
                for (int k = 0; k < count; k++)
                    found.Add(layer.Primitives[start + k]);
            }

            /// <summary>
            /// Merge all layers into the named layer (or the first layer)
            /// </summary>
            /// <param name="target_layer_name">Name of the layer that receives all primitives and connectors</param>
            /// <returns>The merged layer, or null on failure</returns>
            public GraphicsLayer MergeLayers(string target_layer_name)
            {
                try
                {
                    // A null name or an unknown name both fall back to the first layer.
                    GraphicsLayer target = null;
                    if (target_layer_name != null)
                        target = FindLayer(target_layer_name);
                    if (target == null)
                        target = Layers[0];

                    List<GraphicsLayer.GraphicPrimitive> prims = new List<GraphicsLayer.GraphicPrimitive>();
                    List<FTConnector> connectors = new List<FTConnector>();
                    // The target is part of Layers too, so it is visited and passed a zero offset.
                    foreach (GraphicsLayer item in Layers)
                    {
                        // Each layer gets the difference of its reference point from the target's.
                        // A layer at reference_x 10 merged into one at 4 is passed 6.
                        item._f36ba_(item.reference_x - target.reference_x, item.reference_y - target.reference_y);
                        if (item.get_prim_count > 0)
                            prims.AddRange(item.Primitives);
                        if (item._f36d1_ != null)
                        {
                            connectors.AddRange(item._f36d1_);
                            item._f36d0_ = null;
                        }
                    }
                    // All other layers are dropped, leaving the target as the only entry.
                    Layers = new GraphicsLayer[] { target };
                    // Primitives keep layer order: those of the first layer first, whether or not
                    // it is the target.
                    target.SetPrimitives(prims.ToArray());
                    target._f36d1_ = connectors.ToArray();
                    return target;
                }
                catch
                {
                    // Any exception returns null, and Layers may already have been partly changed.
                    return null;
                }
            }

            /// <summary>
            /// Scale the layers, the text box and the graphics position and size
            /// </summary>
            public void ScaleGraphics(double scale, bool scale_font_size, bool scale_line_segments)
            {
                // Exactly 1.0 returns without invalidating the text box cache.
                if (scale == 1.0)
                    return;

                if (Layers != null)
                {
                    // scale_line_segments is passed on unchanged to each layer's _f3700_.
                    foreach (GraphicsLayer item in Layers)
                        item._f3700_(scale, scale_line_segments);
                }
                if (text_box != null)
                {
                    // The font height is scaled only on request, but the text cache is invalidated
                    // whenever a text box exists.
                    if (scale_font_size)
                        text_box.height *= scale;
                    text_box.invalidateCache();
                }
                // Position and size scale about (0,0): origin (3,4) at scale 2 becomes (6,8).
                origin.X *= scale;
                origin.Y *= scale;
                extent.Width *= scale;
                extent.Height *= scale;
                // extentBeforeMove is replaced by the already scaled extent, while
                // originBeforeMove is multiplied in place.
                extentBeforeMove = extent;
                originBeforeMove.X *= scale;
                originBeforeMove.Y *= scale;
            }

            /// <summary>
            /// Move the graphics and all nested graphics by the given offset
            /// </summary>
            /// <param name="dx"></param>
            /// <param name="dy"></param>
            public void Offset(double dx, double dy)
            {
                // Only origin moves; extent and the layer primitives stay as they are.
                origin.X += dx;
                origin.Y += dy;

                // Each nested graphics object gets the same offset and passes it on to its own
                // nested graphics.
                if (this.sub_graphics != null)
                    foreach (ComponentGraphics _graph in sub_graphics)
                    {
                        _graph.Offset(dx, dy);
                    }
            }

            /// <summary>
            /// Find a layer by name, ignoring case
            /// </summary>
            public GraphicsLayer FindLayer(string name)
            {
                // Returns the first match in array order, so later layers with the same name are
                // never found.
                if (Layers != null)
                {
                    foreach (GraphicsLayer item in Layers)
                    {
                        // The comparison is ordinal and ignores case, so "Base" and "BASE" match
                        // the same layer.
                        if (item.name.Equals(name, StringComparison.OrdinalIgnoreCase))
                            return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Find the layer that holds the connector with the given id
            /// </summary>
            public GraphicsLayer FindLayer(long conID)
            {
                // Searches the connectors held in each layer's _f36d1_ and returns the first layer
                // containing the given ID.
                if (Layers != null)
                {
                    foreach (GraphicsLayer item in Layers)
                    {
                        if (item._f36d1_ != null)
                        {
                            foreach (FTConnector connector in item._f36d1_)
                            {
                                if (connector.ID == conID)
                                    return item;
                            }
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Remove the given layer
            /// </summary>
            /// <returns>True if the layer was found and removed</returns>
            public bool RemoveLayer(GraphicsLayer del_layer)
            {
                // A null layer or a null Layers array returns false without changing anything.
                if (del_layer == null)
                    return false;

                if (Layers != null)
                {
                    int index = -1;
                    // Equals finds only the first matching entry, so a duplicate later in the
                    // array remains.
                    for (int i = 0; i < Layers.Length; i++)
                    {
                        if (Layers[i].Equals(del_layer))
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index >= 0)
                    {
                        // The array is rebuilt one slot shorter, and the remaining layers keep
                        // their order.
                        GraphicsLayer[] temp = new GraphicsLayer[Layers.Length - 1];
                        int j = 0;
                        for (int k = 0; k < Layers.Length; k++)
                        {
                            if (k != index)
                                temp[j++] = Layers[k];
                        }
                        Layers = temp;
                        return true;
                    }
                }
                return false;
            }
            #endregion Graphics layers
        }

        #endregion Graphics
    }
}
