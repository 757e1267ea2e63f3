/*
 * Keeps a component's named user attributes, its string slots and the text components tied to it,
 * and rescales dimension-style graphics after a scale change. Attribute lookups scan
 * UserAttributes in order and stop at the first exact name match. _f3421_ ties a text component to
 * an attribute and sets its parent. _f395e_ builds the "~DimensionValueString" label through
 * _f3421_, and _f3927_ later moves that same label when the graphics are resized. Connector
 * changes and Clone clear the cached _f3958_ and _f3574_ fields, and ConnectorCount reads _f3574_
 * when it is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Linq;

namespace FTLib
{
    public partial class FTComponent : FTObject, IEnumerable
    {
        /// <summary>
        /// Works the ratio between the current scale and the scale before the move into the first
        /// layer's primitives, then puts the scale back to its pre-move values and resizes origin
        /// and extent around the centre. There are three primitive layouts: the last primitive is
        /// an arc, the third primitive is a line, or the third primitive is sized through w and h.
        /// For example, with scale_x 2 and scaleXBeforeMove 1 the ratio is 2, so a line x1 of 5
        /// becomes 10.
        /// </summary>
        public void _f3927_()   //przeskalowanie danych grafiki po skalowaniu
        {
            // Any exception ends the method silently, and every change made before it stays in
            // place.
            try
            {
                if (GraphProps.Layers != null && GraphProps.Layers.Length > 0)
                {
                    // The ratio can be negative when the scale flips, so it carries direction as
                    // well as size.
                    double scale_x = (GraphProps.scale_x) / (GraphProps.scaleXBeforeMove);
                    double scale_y = (GraphProps.scale_y) / (GraphProps.scaleYBeforeMove);

                    // Sizes, radii and arc angles use only these absolute ratios. The sign is
                    // handled separately, and only for y.
                    double abs_diff_x = Math.Abs(scale_x);
                    double abs_diff_y = Math.Abs(scale_y);

                    GraphProps.Layers[0] = GraphProps.Layers[0].Clone(true, false);
                    ComponentGraphics.GraphicsLayer.GraphicPrimitive[] graph_prim = GraphProps.Layers[0].Primitives;

                    if (graph_prim.Length > 0)
                    {
                        int last_index = graph_prim.Length - 1;

                        if (graph_prim[last_index].shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Arc)
                        {
                            // Only the sign of y is used, to mirror the arc angles when the shape
                            // is flipped vertically.
                            double sign_y = Math.Sign(scale_y);
                            //new points
                            if (graph_prim.Length > 1 && graph_prim[0].shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line)
                            {
                                //points
                                graph_prim[0].x1 = graph_prim[0].x1 * scale_x;
                                graph_prim[0].y1 = graph_prim[0].y1 * scale_y;
                                graph_prim[0].x2 = (graph_prim[0].x2 * scale_x);
                                graph_prim[0].y2 = (graph_prim[0].y2 * scale_y);
                            }
                            // Because the arc is the last primitive, the Length > 2 check keeps
                            // index 1 from being the arc itself, just as Length > 1 does for index
                            // 0 above.
                            if (graph_prim.Length > 2 && graph_prim[1].shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line)
                            {
                                //points
                                graph_prim[1].x1 = (graph_prim[1].x1 * scale_x);
                                graph_prim[1].y1 = (graph_prim[1].y1 * scale_y);
                                graph_prim[1].x2 = (graph_prim[1].x2 * scale_x);
                                graph_prim[1].y2 = (graph_prim[1].y2 * scale_y);
                            }

                            // Passes both the start angle (_f2eef_) and the end angle to
                            // GeometryMath.AngleFromRatio, each with both absolute ratios, so the
                            // angles follow an unequal stretch in x and y.
                            graph_prim[last_index]._f2eef_ = GeometryMath.AngleFromRatio(graph_prim[last_index]._f2eef_, abs_diff_x * 1.0, abs_diff_y * 1.0);
                            graph_prim[last_index].end = GeometryMath.AngleFromRatio(graph_prim[last_index].end, abs_diff_x * 1.0, abs_diff_y * 1.0);

                            // On a vertical flip each angle is mirrored and start and end swap:
                            // start 30 and end 90 become start 270 and end 330, so the sweep keeps
                            // its direction.
                            if (sign_y < 0.0)
                            {
                                double temp = graph_prim[last_index]._f2eef_;
                                graph_prim[last_index]._f2eef_ = 360.0 - graph_prim[last_index].end;
                                graph_prim[last_index].end = 360.0 - temp;
                            }
                            //Shifting of arc

                            if (graph_prim.Length > 2)
                            {

                                // same_y is true when both lines are horizontal and on one y.
                                // Parallel lines have no intersection, so in that case the centre
                                // is the midpoint of the two second endpoints instead. For
                                // example, ends at x 0 and x 10 on y 5 give the centre (5, 5).
                                bool same_y = Math.Abs(graph_prim[0].y1 - graph_prim[1].y1) < 0.00000001 && Math.Abs(graph_prim[0].y2 - graph_prim[0].y1) < 0.00000001 && Math.Abs(graph_prim[1].y2 - graph_prim[1].y1) < 0.00000001;
                                PointD mid;

                                if (same_y)
                                {

                                    mid = new PointD((graph_prim[0].x2 + graph_prim[1].x2) / 2.0,
                                                graph_prim[0].y2);
                                }
                                else
                                    mid = GeometryMath.IntersectLines(new LineSegmentD(graph_prim[0].x1, graph_prim[0].y1, graph_prim[0].x2, graph_prim[0].y2),
                                                new LineSegmentD(graph_prim[1].x1, graph_prim[1].y1, graph_prim[1].x2, graph_prim[1].y2));
                                // The chained assignment gives r1 and _f35f9_ the same value: the
                                // distance from the new centre to the first line's second
                                // endpoint.
                                graph_prim[last_index].r1 = graph_prim[last_index]._f35f9_ = FTCompare.Distance(mid, new PointD(graph_prim[0].x2, graph_prim[0].y2));
                                //draw
                                graph_prim[last_index].x1 = mid.X;
                                // The arc's x1 and y1 are moved to the computed centre so that it
                                // stays between the two lines.
                                graph_prim[last_index].y1 = mid.Y;
                            }
                            else
                            {
                                // With two or fewer primitives there are no two lines to measure
                                // against, so r1 is scaled by the absolute x ratio and _f35f9_ by
                                // the absolute y ratio. An r1 of 4 with a ratio of 1.5 becomes 6.
                                graph_prim[last_index].r1 = graph_prim[last_index].r1 * abs_diff_x;
                                graph_prim[last_index]._f35f9_ = graph_prim[last_index]._f35f9_ * abs_diff_y;
                            }
                        }
                        else if (graph_prim[2].shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line) //końcówki prefabrykowane
                        {
                            {
                                {
                                    // In this layout all three leading primitives are scaled as
                                    // lines, endpoint by endpoint.
                                    if (graph_prim.Length > 2)
                                    {

                                        graph_prim[0].x1 *= scale_x;
                                        graph_prim[0].x2 *= scale_x;
                                        graph_prim[0].y1 *= scale_y;
                                        graph_prim[0].y2 *= scale_y;

                                        graph_prim[1].x1 *= scale_x;
                                        graph_prim[1].x2 *= scale_x;
                                        graph_prim[1].y1 *= scale_y;
                                        graph_prim[1].y2 *= scale_y;

                                        graph_prim[2].x1 *= scale_x;
                                        graph_prim[2].x2 *= scale_x;
                                        graph_prim[2].y1 *= scale_y;
                                        graph_prim[2].y2 *= scale_y;
                                    }
                                }
                            }
                        }
                        else //cztery linie
                        {
                            // Here the third primitive is scaled through its x1/y1 position and
                            // its w/h size, not through a second endpoint.
                            if (graph_prim.Length > 2)
                            {
                                graph_prim[0].x1 *= scale_x;
                                graph_prim[0].x2 *= scale_x;
                                graph_prim[0].y1 *= scale_y;
                                graph_prim[0].y2 *= scale_y;

                                graph_prim[1].x1 *= scale_x;
                                graph_prim[1].x2 *= scale_x;
                                graph_prim[1].y1 *= scale_y;
                                graph_prim[1].y2 *= scale_y;

                                graph_prim[2].x1 *= scale_x;
                                graph_prim[2].w *= scale_x;
                                graph_prim[2].y1 *= scale_y;
                                graph_prim[2].h *= scale_y;
                            }
                        }

                        // The ratio is now part of the geometry, so the scale goes back to its
                        // pre-move values; otherwise the ratio would be applied twice.
                        GraphProps.scale_x = GraphProps.scaleXBeforeMove;
                        GraphProps.scale_y = GraphProps.scaleYBeforeMove;
                        GraphProps.Layers[0]._f359f_();

                        // These are read before origin and extent change below, and the label
                        // placement at the end measures from them.
                        PointD __loc_origin__ = GraphProps.origin;
                        SizeD __loc_extent__ = GraphProps.extent;

                        // Grows the box around its centre. With width 10 and ratio 2, origin.X
                        // moves by 5 − 10 = −5 and the width becomes 20, so the centre stays at
                        // the old origin.X + 5.
                        GraphProps.origin.X += GraphProps.extent.Width / 2.0 - (GraphProps.extent.Width / 2.0) * abs_diff_x;
                        GraphProps.origin.Y += GraphProps.extent.Height / 2.0 - (GraphProps.extent.Height / 2.0) * abs_diff_y;
                        
                        GraphProps.extent.Width *= abs_diff_x;
                        GraphProps.extent.Height *= abs_diff_y;

                        // Rotation is cleared and the scale set to 1 only while GetRealExtent
                        // measures the unrotated, unscaled footprint. All three values are
                        // restored right after the measurement.
                        double realRot = GraphProps.rotation;
                        double realSx = GraphProps.scale_x;
                        double realSy = GraphProps.scale_y;

                        GraphProps.rotation = 0.0;
                        GraphProps.scale_x = 1.0;
                        GraphProps.scale_y = 1.0;
                        RectangleD takenSpace = GraphProps.GetRealExtent();

                        GraphProps.scale_x = realSx;
                        GraphProps.scale_y = realSy;
                        GraphProps.rotation = realRot;

                        // The difference between the nominal extent and the space the graphics
                        // actually take.
                        double extentWidthDiff = GraphProps.extent.Width - takenSpace.Width;
                        double extentHeightDiff = GraphProps.extent.Height - takenSpace.Height;

                        // When the difference is beyond FTCompare.IsZero, the graphics are shifted
                        // and the extent is replaced by the measured size, with the centre kept.
                        // For example, extent width 20, measured width 16 and origin.X equal to
                        // takenSpace.X give a shift of 2; origin.X then moves 2 and the width
                        // becomes 16, so the centre stays at origin + 10.
                        if (!FTCompare.IsZero(extentWidthDiff) || !FTCompare.IsZero(extentHeightDiff))
                        {
                            double originShiftX = GraphProps.origin.X - takenSpace.X, originShiftY = GraphProps.origin.Y - takenSpace.Y;
                            GraphProps._f357a_(extentWidthDiff / 2.0 + originShiftX, extentHeightDiff / 2.0 + originShiftY, false);
                            GraphProps.origin.X += extentWidthDiff / 2.0;
                            GraphProps.origin.Y += extentHeightDiff / 2.0;
                            GraphProps.extent = takenSpace.Extent;
                        }

                        // The label linked to "~DimensionValueString", which _f395e_ creates, has
                        // to follow the resized graphics.
                        FTComponent _loc_comp_ = _f344d_("~DimensionValueString");
                        if (_loc_comp_ != null && GraphProps.Layers != null && GraphProps.Layers.Length > 0)
                        {
                            // Calls _f3824_ with the negated rotation about the old centre. The
                            // last call in this block uses the positive rotation about the new
                            // centre, so the work in between is done with rotation removed.
                            _loc_comp_._f3824_(-GraphProps.rotation, __loc_origin__.X + __loc_extent__.Width / 2.0, __loc_origin__.Y + __loc_extent__.Height / 2.0, true);
                            // Decides whether the label is measured from the old top edge or the
                            // old bottom edge, using the label's vertical midpoint against each
                            // edge. The label then keeps its offset from that edge.
                            if (Math.Abs(__loc_origin__.Y - _loc_comp_.GraphProps.origin.Y + _loc_comp_.GraphProps.extent.Height / 2.0) < Math.Abs(__loc_origin__.Y + __loc_extent__.Height - _loc_comp_.GraphProps.origin.Y + _loc_comp_.GraphProps.extent.Height / 2.0))
                            {
                                // yLoc is where the top edge would be after scaling about the
                                // centre alone. Shifting the label by origin.Y − yLoc applies the
                                // extra extent correction made above.
                                double yLoc = __loc_origin__.Y + __loc_extent__.Height / 2.0 - (__loc_extent__.Height / 2.0) * abs_diff_y;
                                _loc_comp_._f3824_(GraphProps.rotation, __loc_origin__.X + __loc_extent__.Width / 2.0, __loc_origin__.Y + __loc_extent__.Height / 2.0, true);
                                _loc_comp_._f3824_(-GraphProps.rotation, GraphProps.origin.X + GraphProps.extent.Width / 2.0, GraphProps.origin.Y + GraphProps.extent.Height / 2.0, true);
                                _loc_comp_.GraphProps.origin.Y -= yLoc - GraphProps.origin.Y;
                            }
                            else
                            {
                                // The same idea for the bottom edge: yLoc is the scaled bottom,
                                // and the label moves by the final bottom edge minus yLoc.
                                double yLoc = __loc_origin__.Y + __loc_extent__.Height / 2.0 + (__loc_extent__.Height / 2.0) * abs_diff_y;
                                _loc_comp_._f3824_(GraphProps.rotation, __loc_origin__.X + __loc_extent__.Width / 2.0, __loc_origin__.Y + __loc_extent__.Height / 2.0, true);
                                _loc_comp_._f3824_(-GraphProps.rotation, GraphProps.origin.X + GraphProps.extent.Width / 2.0, GraphProps.origin.Y + GraphProps.extent.Height / 2.0, true);
                                _loc_comp_.GraphProps.origin.Y -= yLoc - GraphProps.origin.Y - GraphProps.extent.Height;
                            }
                            // Applies the positive rotation again about the new centre, pairing
                            // with the negated call above.
                            _loc_comp_._f3824_(GraphProps.rotation, GraphProps.origin.X + GraphProps.extent.Width / 2.0, GraphProps.origin.Y + GraphProps.extent.Height / 2.0, true);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the column label and the row label of the page grid cell holding the component,
        /// joined by a tab. The reference point is the centre, but text boxes use the left or right
        /// edge and the top or bottom edge according to their alignment. A null divider, or a point
        /// outside every span, leaves that part empty, so the result is at least "\t". Each axis
        /// has its own try, so a failure on one axis leaves the other intact.
        /// </summary>
        public static string _f3932_(FTComponent comp, PageDivisionData divider)
        {
            string horizontal = String.Empty, vertical = String.Empty;

            if (divider != null)
            {
                try
                {
                    double middleX = comp.GraphProps.origin.X + comp.GraphProps.extent.Width / 2.0;
                    if (comp.ObjType == ObjectType.Text && comp.GraphProps.text_box != null)
                    {
                        if (comp.GraphProps.text_box.halign == ComponentGraphics._f354f_.Left)
                            middleX = comp.GraphProps.origin.X;
                        else if (comp.GraphProps.text_box.halign == ComponentGraphics._f354f_.Right)
                            middleX = comp.GraphProps.origin.X + comp.GraphProps.extent.Width;
                    }

                    // Label i−1 belongs to the span between positions i−1 and i, and both bounds
                    // count as inside. A point on a shared boundary therefore gets the earlier
                    // label: with positions {0, 100, 200} and labels {"1", "2"}, x 100 gives "1".
                    for (int i = 1; i < divider.ColumnPositions.Length; i++)
                    {
                        if (middleX >= divider.ColumnPositions[i - 1] && middleX <= divider.ColumnPositions[i])
                        {
                            horizontal = divider.ColumnLabels[i - 1];
                            break;
                        }
                    }
                }
                catch
                { }

                try
                {
                    double middleY = comp.GraphProps.origin.Y + comp.GraphProps.extent.Height / 2.0;
                    if (comp.ObjType == ObjectType.Text && comp.GraphProps.text_box != null)
                    {
                        if (comp.GraphProps.text_box.valign == ComponentGraphics._f3550_.Top)
                            middleY = comp.GraphProps.origin.Y;
                        else if (comp.GraphProps.text_box.valign == ComponentGraphics._f3550_.Bottom)
                            middleY = comp.GraphProps.origin.Y + comp.GraphProps.extent.Height;
                    }

                    for (int i = 1; i < divider.RowPositions.Length; i++)
                    {
                        if (middleY >= divider.RowPositions[i - 1] && middleY <= divider.RowPositions[i])
                        {
                            vertical = divider.RowLabels[i - 1];
                            break;
                        }
                    }
                }
                catch
                {
                }
            }

            string _ret_ = horizontal + "\t" + vertical;
            return _ret_;
        }

        /// <summary>
        /// Recomputes the grid location and stores it in _f2f1_. Returns true when the stored value
        /// was null or different, and false when it is unchanged. The first call always returns
        /// true.
        /// </summary>
        public bool _f3935_(PageDivisionData _f5bd8_, string description)
        {
            string str = _f3932_(this, _f5bd8_);
            if (_f2f1_ == null || _f2f1_ != str)
            {
                _f2f1_ = str;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no Slots dictionary, when the key is missing, or when the
        /// lookup throws.
        /// </summary>
        public string _f394d_(string slot)
        {
            try
            {
                if (Slots != null && Slots.ContainsKey(slot))
                    return Slots[slot];
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Creates the dictionary on first use and overwrites an existing key. A null key throws
        /// inside Dictionary, the exception is caught, and nothing is stored.
        /// </summary>
        public void _f394e_(string slot, string str)
        {
            try
            {
                if (Slots == null)
                    Slots = new Dictionary<string, string>();
                if (Slots.ContainsKey(slot))
                    Slots[slot] = str;
                else
                    Slots.Add(slot, str);
            }
            catch { }
        }

        /// <summary>
        /// Setting creates the MORelationship if needed. Reading never creates one and gives false
        /// when there is none.
        /// </summary>
        public bool _f3878_
        {
            set
            {
                if (_f394c_ == null)
                    _f394c_ = new MORelationship();
                _f394c_._f3878_ = value;
            }
            get
            {
                return (_f394c_ != null && _f394c_._f3878_);
            }
        }

        /// <summary>
        /// Only components whose DKI.sym_name is "CONFDV" yield anything: the names of their layers
        /// that start with "B". If an exception occurs, the list is cleared, so the caller gets an
        /// empty array rather than a partial one.
        /// </summary>
        public string[] _f394f_()
        {
            List<string> _ret_ = new List<string>();
            try
            {
                if (DKI.sym_name == "CONFDV")
                {
                    foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                    {
                        if (layer.name.StartsWith("B"))
                            _ret_.Add(layer.name);
                    }
                }
            }
            catch
            {
                _ret_.Clear();
            }
            return _ret_.ToArray();
        }

        /// <summary>
        /// Returns true at the first FTParameterReal whose popup is "slider", "wheel" or "scope",
        /// provided "use_F_const" is absent or GetBoolValue returns true for it. Any exception
        /// gives false.
        /// </summary>
        public bool _f3952_()       //czy symbol ma parametry wartociowane slide bar/scope etc
        {
            try
            {
                if (_f3406_ != null && _f3406_.Parameter != null)
                {
                    foreach (FTKB.FTClass.FTParameter param in _f3406_.Parameter.Values)
                    {
                        if (param.popup != null && (param.popup == "slider" || param.popup == "wheel" || param.popup == "scope") && param is FTKB.FTClass.FTParameterReal)
                        {
                            if (!_f3406_.Parameter.ContainsKey("use_F_const") || _f3406_.GetBoolValue("use_F_const"))
                                return true;
                        }
                    }
                }
            }
            catch
            { }
            return false;
        }

        ////Attributes
        public int _f3957_
        {
            // Zero when the attribute list has never been created.
            get { return UserAttributes == null ? 0 : UserAttributes.Count; }
        }

        /// <summary>
        /// Updates the first attribute whose name matches exactly, or appends a new one, and
        /// returns it either way. The list is created with capacity 1 on first use, and the scan is
        /// skipped then because the list is empty.
        /// </summary>
        public ComponentAttribute SetAttribute(string name_str, string _f3925_, string _f4e24_)
        {
            if (UserAttributes == null)
                UserAttributes = new List<ComponentAttribute>(1);
            else
            {
                foreach (ComponentAttribute attr in UserAttributes)
                {
                    if (attr.name == name_str)
                    {
                        attr.value = _f3925_;
                        attr.comment = _f4e24_;
                        return attr;
                    }
                }
            }

            ComponentAttribute ca = new ComponentAttribute(name_str, _f3925_, _f4e24_);
            UserAttributes.Add(ca);
            return ca;
        }

        /// <summary>
        /// The _f3884_ flag is set on both a new attribute and an existing one. _f344a_ later
        /// removes every attribute that has this flag.
        /// </summary>
        public ComponentAttribute SetAttribute(string name_str, string _f3925_, string _f4e24_, bool _f3884_)
        {
            ComponentAttribute ca = SetAttribute(name_str, _f3925_, _f4e24_);
            if (ca != null)
                ca._f3884_ = _f3884_;
            return ca;
        }

        /// <summary>
        /// Stores the translation in _f3880_ on the new or the updated attribute.
        /// </summary>
        public ComponentAttribute SetAttribute(string name_str, string _f3925_, string _f4e24_, string translation)
        {
            ComponentAttribute ca = SetAttribute(name_str, _f3925_, _f4e24_);
            if (ca != null)
                ca._f3880_ = translation;
            return ca;
        }

        public bool _f395b_     //if type of component is pipe
        {
            get { return DKI != null && DKI.sym_name == "900001"; }
        }

        /// <summary>
        /// Checks the component's own attributes first and falls back to DKI when the value is null
        /// or empty. Any exception, including a null DKI, gives null.
        /// </summary>
        public string _f395c_(string name_str)
        {
            try
            {
                string value = GetAttributeValue(name_str);
                if (string.IsNullOrEmpty(value))
                    value = DKI.GetAttributeValue(name_str);
                return value;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Unlike _f395c_, this falls back to DKI only when no own attribute exists; an own
        /// attribute with an empty value is still returned.
        /// </summary>
        public ComponentAttribute _f341f_(string name_str)
        {
            try
            {
                ComponentAttribute value = _f3420_(name_str);
                if (value == null)
                    value = DKI.GetAttribute(name_str);
                return value;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Comparison is exact and case-sensitive, and only the first matching attribute counts.
        /// GetAttributeComment and _f344d_ below follow the same rule.
        /// </summary>
        public string GetAttributeValue(string name_str)
        {
            if (UserAttributes != null)
            {
                foreach (ComponentAttribute attr in UserAttributes)
                {
                    if (attr.name == name_str)
                        return attr.value;
                }
            }
            return null;
        }

        public string GetAttributeComment(string name_str)
        {
            if (UserAttributes != null)
            {
                foreach (ComponentAttribute attr in UserAttributes)
                {
                    if (attr.name == name_str)
                        return attr.comment;
                }
            }
            return null;
        }

        public FTComponent _f344d_(string name_str)
        {
            if (UserAttributes != null)
            {
                foreach (ComponentAttribute attr in UserAttributes)
                {
                    if (attr.name == name_str)
                        return attr.text_component;
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses the designation attribute by object type: the cable bundle for Cable, the
        /// terminal strip for connlink, and the potential for _e159_ only when is_circuit_terminal
        /// is set. Any other type gives null.
        /// </summary>
        public ComponentAttribute _f395d_()     //global number
        {
            try
            {
                if (ObjType == ObjectType.Cable)
                    return _f3420_(FTConst.CableBundleDesignation);
                else if (ObjType == ObjectType.connlink)
                    return _f3420_(FTConst.TerminalStripDesignation);
                else if (ObjType == ObjectType._e159_ && is_circuit_terminal)
                    return _f3420_(FTConst.PotentialDesignation);
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Returns the attribute object itself, so callers can change its value or text component
        /// in place.
        /// </summary>
        public ComponentAttribute _f3420_(string name_str)
        {
            if (UserAttributes != null)
            {
                foreach (ComponentAttribute attr in UserAttributes)
                {
                    if (attr.name == name_str)
                        return attr;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches _f344f_ rather than UserAttributes, and matches either the name or a non-null
        /// id. Returns -1 when nothing matches.
        /// </summary>
        public long _f344e_(string name_str)
        {
            foreach (ComponentAttribute attr in _f344f_)
            {
                if (attr.name == name_str || (attr.id != null && attr.id == name_str))
                    return attr.ID;
            }
            return -1;
        }

        /// <summary>
        /// Links the text to the first attribute with the given name and makes this component its
        /// parent. When no attribute matches it returns false and text_comp is not touched.
        /// </summary>
        public bool _f3421_(string name_str, FTComponent text_comp)
        {
            if (UserAttributes != null)
            {
                foreach (ComponentAttribute attr in UserAttributes)
                {
                    if (attr.name == name_str)
                    {
                        attr.text_component = text_comp;
                        text_comp.parent_object = this;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the existing "~DimensionValueString" label, or builds one centred on the
        /// graphics and offset by the third primitive. For a line that offset is y1 in the
        /// direction of the y scale sign. For an arc it is the point at the middle angle of the
        /// arc.
        /// </summary>
        public FTComponent _f395e_()
        {
            FTComponent _ret_ = this;
            FTComponent lbl = _ret_._f344d_("~DimensionValueString");
            if (lbl != null)
                return lbl;

            double middle_x = _ret_.GraphProps.origin.X + _ret_.GraphProps.extent.Width / 2.0;
            double middle_y = _ret_.GraphProps.origin.Y + _ret_.GraphProps.extent.Height / 2.0;
            double _s_y = Math.Sign(_ret_.GraphProps.scale_y);
            double dx = 0.0, dy = 0.0;
            // The offset is read from the third primitive; with fewer the label stays at the middle.
            if (_ret_.GraphProps.Layers != null && _ret_.GraphProps.Layers.Length > 0 && _ret_.GraphProps.Layers[0].get_prim_count > 2)
            {
                ComponentGraphics.GraphicsLayer.GraphicPrimitive[] prims = _ret_.GraphProps.Layers[0].Primitives;
                if (prims[2].shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line)
                {
                    dy = prims[2].y1 * _s_y;
                    if (prims.Length > 2 && prims[2].y1 < 0.0)
                        _s_y *= -1.0;
                }
                else
                {
                    // When the start angle is not below the end angle the arc wraps past 360:
                    // start 300 and end 60 give (300 + 60 + 360) / 2 = 360.
                    double middle_point_angle = prims[2]._f2eef_ < prims[2].end ? (prims[2]._f2eef_ + prims[2].end) / 2.0 : (prims[2]._f2eef_ + prims[2].end + 360.0) / 2.0;
                    PointD middle_point = prims[2].GetRaw(middle_point_angle, 1.0, 1.0);
                    dy = (middle_point.Y + prims[2].y1) * _s_y;
                    // Because dy already includes _s_y, dy * _s_y has the sign of the raw offset,
                    // so _s_y flips when the arc's middle point lies at a negative y.
                    _s_y *= Math.Sign(dy * _s_y);
                    dx = middle_point.X + prims[2].x1;
                }
            }
            lbl = new FTComponent(ObjectType.Text, _f388f_, false);
            ComponentGraphics._f354f_ align_x = ComponentGraphics._f354f_.Center;
            ComponentGraphics._f3550_ align_y = ComponentGraphics._f3550_.Center;
            double dim_font_size = FTLib.Options.ProgramOptions.DimensionFontSize.Value;
            // The vertical offset also depends on the dimension font size: with size 3.9, 3.9 ×
            // 2/3 = 2.6 and 3.9 / 2.6 = 1.5, so the label moves +1.1 when _s_y is 1 and −4.1 when
            // it is −1.
            lbl.GraphProps.origin = new PointD((middle_x + dx), middle_y + dy + dim_font_size * 2.0 / 3.0 * _s_y - dim_font_size / 2.6);
            lbl.GraphProps.extent.Width = 10.0;
            lbl.GraphProps.extent.Height = 10.0;
            lbl.GraphProps.layer = _ret_.GraphProps.layer;
            // The text is the owner's designation and the attribute name joined by a dot.
            lbl.GraphProps.text_box = new ComponentGraphics.FTTextBox(new string[] { _ret_.designation + ".~DimensionValueString" }, ComponentGraphics.FTTextBox._f35b5_.Dimension, 0.0, Color.Black, align_x, align_y, ComponentGraphics.FTTextBox.TextType._e186_);

            // Linking succeeds only if the owner already has a "~DimensionValueString" attribute.
            // Otherwise the label is returned unlinked, and a later call builds another one.
            _ret_._f3421_("~DimensionValueString", lbl);
            // Calls _f3824_ with the owner's rotation about the owner's centre, as _f3927_ does
            // with its last call.
            lbl._f3824_(_ret_.GraphProps.rotation, middle_x, middle_y, false);

            return lbl;
        }

        /// <summary>
        /// Returns right after Remove, because changing the list would break the running foreach on
        /// its next step.
        /// </summary>
        public bool _f3449_(string name_str)
        {
            if (UserAttributes != null)
            {
                foreach (ComponentAttribute attr in UserAttributes)
                {
                    if (attr.name == name_str)
                    {
                        UserAttributes.Remove(attr);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every attribute whose _f3884_ is set. After each removal the scan breaks and
        /// starts again, since a List cannot be changed while it is being enumerated. Returns true
        /// if at least one attribute was removed.
        /// </summary>
        public bool _f344a_()
        {
            bool _ret_ = false;
            if (UserAttributes != null)
            {
                bool change = false;
                do
                {
                    change = false;
                    foreach (ComponentAttribute atr in UserAttributes)
                    {
                        if (atr._f3884_)
                        {
                            UserAttributes.Remove(atr);
                            _ret_ = change = true;
                            break;
                        }
                    }
                }
                while (change);
            }
            return _ret_;
        }


        /// <summary>
        /// The new state is stored before the anchored-text check, so an anchored text (a Text with
        /// _f388d_ &gt; 0) still takes the state but passes it on to nothing unless
        /// select_objects_of_anchored is true. Supplements in _f395a_ get the state directly. The
        /// label, the attribute texts and the connector labels get it through _f38c1_, with false
        /// as the last argument.
        /// </summary>
        public void _f346e_(ComponentGraphics.HighlightState new_state, FTCircuit.ObjectTypes sel_types, bool selection_active_layer_only, int new_object_layer, bool select_objects_of_anchored = false)
        {
            GraphProps.state = new_state;
            if (!select_objects_of_anchored && ObjType == ObjectType.Text && _f388d_ > 0)
                return; // dont select anchored texts
            else
            {
                if (label_component != null)
                    label_component._f38c1_(new_state, sel_types, selection_active_layer_only, new_object_layer, false);     // supplements

                if (_f395a_ != null)
                {
                    foreach (FTComponent o in _f395a_)
                        o.GraphProps.state = new_state;
                }

                foreach (ComponentAttribute attr in _f344f_)
                {
                    if (attr.text_component != null)
                    {
                        attr.text_component._f38c1_(new_state, sel_types, selection_active_layer_only, new_object_layer, false);
                    }
                }

                foreach (FTConnector con in GetAllConnectors())
                {
                    if (con.label_component != null)
                    {
                        con.label_component._f38c1_(new_state, sel_types, selection_active_layer_only, new_object_layer, false);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the dependent components in this order: label, supplements, attribute texts,
        /// connector labels. With remove_relation each one's parent link and the owner's reference
        /// to it are cleared, so a second call finds nothing. If an exception occurs, the items
        /// gathered so far are returned.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> _f3450_(bool remove_relation = false)
        {
            FTCircuit.ComponentList<FTComponent> _ret_ = new FTCircuit.ComponentList<FTComponent>();
            try
            {
                if (label_component != null)
                {
                    _ret_.Add(label_component);
                    if (remove_relation)
                    {
                        label_component.parent_object = null;
                        label_component = null;
                    }
                }
                if (_f395a_ != null)
                {
                    foreach (FTComponent supp in _f395a_)
                    {
                        _ret_.Add(supp);
                        if (remove_relation)
                            supp.parent_object = null;
                    }
                    if (remove_relation)
                        _f395a_.Clear();
                }

                foreach (ComponentAttribute attr in _f344f_)
                {
                    if (attr.text_component != null)
                    {
                        _ret_.Add(attr.text_component);
                        if (remove_relation)
                        {
                            attr.text_component.parent_object = null;
                            attr.text_component = null;
                        }
                    }
                }

                foreach (FTConnector con in GetAllConnectors())
                {
                    if (con.label_component != null)
                    {
                        _ret_.Add(con.label_component);
                        if (remove_relation)
                        {
                            con.label_component.parent_object = null;
                            con.label_component = null;
                        }
                    }
                }
            }
            catch
            { }
            return _ret_;
        }

        /// <summary>
        /// Collects the same set as _f3450_ without detaching anything, and also adds, recursively,
        /// the dependants of every component in _f388a_.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> _f395f_()
        {
            FTCircuit.ComponentList<FTComponent> _ret_ = new FTCircuit.ComponentList<FTComponent>();
            try
            {
                if (label_component != null)
                    _ret_.Add(label_component);

                if (_f395a_ != null)
                {
                    foreach (FTComponent supp in _f395a_)
                        _ret_.Add(supp);
                }

                foreach (ComponentAttribute attr in _f344f_)
                {
                    if (attr.text_component != null)
                    {
                        _ret_.Add(attr.text_component);
                    }
                }

                foreach (FTConnector con in GetAllConnectors())
                {
                    if (con.label_component != null)
                    {
                        _ret_.Add(con.label_component);
                    }
                }

                if (_f388a_ != null)
                {
                    foreach (FTComponent angloid in _f388a_)
                    {
                        _ret_.AddRange(angloid._f395f_());
                    }
                }
            }
            catch
            { }
            return _ret_;
        }

        /// <summary>
        /// MemberwiseClone copies only the references, so every field not replaced below is shared
        /// with the source. This includes UserAttributes, DKI and the other model parts when
        /// _f43c0_ is false. The cached _f3958_ and _f3574_ are cleared so that the clone rebuilds
        /// them.
        /// </summary>
        public FTComponent Clone(bool copy_primitives, bool _f52ee_, bool _f43c0_)     //_f52ee_ determines whether new ID should be given to primitives 
        {
            FTComponent _result_ = (FTComponent)MemberwiseClone();

            _result_._f3958_ = null;
            _result_._f3574_ = null;

            // With _f52ee_ the clone gets a new object id from SharedResources.NextObjectId and an
            // empty TableInfo in place of the shared one.
            if (_f52ee_)
            {
                _result_.ID = SharedResources.NextObjectId;
                if (_f350c_ != null)
                    _result_._f350c_ = new TableInfo();
            }

            _result_._f340c_ = _f340c_.Clone();

            _result_.GraphProps = GraphProps.Clone(copy_primitives, _f52ee_);

            // Only with _f43c0_ are DKI, _f3406_, the optional connection, strip and cable parts,
            // each user attribute and _f394c_ cloned one by one.
            if (_f43c0_)
            {
                _result_.DKI = DKI.Clone(_f52ee_);
                _result_._f3406_ = _f3406_.Clone();
                if (connlink != null)
                    _result_.connlink = connlink.Clone();
                if (TerminalStrip != null)
                    _result_.TerminalStrip = TerminalStrip.Clone();
                if (_e160_ != null)
                    _result_._e160_ = _e160_.Clone();
                if (Cable != null)
                    _result_.Cable = Cable.Clone();

                if (UserAttributes != null)
                {
                    _result_.UserAttributes = new List<ComponentAttribute>(UserAttributes.Count);
                    foreach (ComponentAttribute original in UserAttributes)
                    {
                        _result_.UserAttributes.Add(original.Clone(_f52ee_));
                    }
                }
                if (_f394c_ != null)
                {
                    _result_._f394c_ = _f394c_.Clone();
                }
            }

            if (_e164_ != null)
                _result_._e164_ = _e164_.Clone();

            // This also changes the source: source and clone each point to the other through
            // _f34bf_.
            _f34bf_ = _result_;
            _result_._f34bf_ = this;

            // Every connector reached through the clone's graphics is assigned to the clone as its
            // owning component.
            foreach (FTConnector con in _result_.GetAllConnectors())
            {
                con.component = _result_;
            }

            _result_.changed = false;

            return _result_;
        }

        public int ConnectorCount
        {
            get
            {
                // Uses the cached array when it is set. AddConnector, _f3968_ and Clone clear it,
                // and then the connectors of every layer are counted.
                if (_f3574_ != null)
                    return _f3574_.Length;
                else
                {
                    int count = 0;
                    if (GraphProps != null && GraphProps.Layers != null)
                    {
                        foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                        {
                            if (layer._f36d1_ != null)
                            {
                                foreach (FTConnector con in layer._f36d1_)
                                    count++;
                            }
                        }
                    }
                    return count;
                }
            }
        }

        public bool _f3961_
        {
            get
            {
                // True when either _f3897_ or _f389d_ is set.
                if (_f3897_)
                    return true;
                if (_f389d_)
                    return true;
                return false;
            }
        }

        public bool _f3962_ { get; set; }       //flaga do zaznaczania gdy jest potrzeba

        public bool _f1d82_
        {
            get
            {
                try
                {
                    // True only for a width below 16 whose first layer has exactly two primitives.
                    // Missing layers throw, the exception is caught, and the result is false.
                    if (GraphProps.extent.Width < 16 && (GraphProps.Layers[0].get_prim_count == 2))
                        return true;
                }
                catch
                { }
                return false;
            }
        }

        public int _f3967_(Domain _f2081_)
        {
            int _ret_ = 0;
            // Counts the connectors whose domain equals the one passed in.
            foreach (FTConnector con in GetAllConnectors())
            {
                if (con.domain == _f2081_)
                    _ret_++;
            }
            return _ret_;
        }

        public bool AddConnector(ComponentGraphics.GraphicsLayer layer, FTConnector con)
        {
            // The caches are cleared before anything else, even when the add then fails.
            _f3958_ = null;
            _f3574_ = null;
            try
            {
                // The layer has to be one of this component's own layers, compared by reference.
                // Otherwise the result is false. con.component is set only when the layer accepts
                // the connector.
                foreach (ComponentGraphics.GraphicsLayer cc in GraphProps.Layers)
                {
                    if (cc == layer)
                    {
                        if (layer.AddConnector(con))
                        {
                            con.component = this;
                            return true;
                        }
                        else
                            return false;
                    }
                }
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Unlinks the connector in both directions, removes it from its layer's array and clears
        /// its owner. Returns false only when an exception occurs, so it still returns true for a
        /// connector that was not in the array.
        /// </summary>
        public bool _f3968_(FTConnector con)
        {
            _f3958_ = null;
            _f3574_ = null;
            try
            {
                ComponentGraphics.GraphicsLayer layer = con.layer;
                // The peer's back-reference is cleared first, because con.connection itself is
                // cleared further down.
                if (con.connection != null)
                    con.connection.connection = null;
                if (layer._f36d1_ != null)
                {
                    List<FTConnector> conn_list = new List<FTConnector>(layer._f36d1_.Length);
                    conn_list.AddRange(layer._f36d1_);
                    conn_list.Remove(con);
                    // An empty array is stored as null, not as a zero-length array. ConnectorCount
                    // and the other layer scans check for that null.
                    if (conn_list.Count == 0)
                        layer._f36d1_ = null;
                    else
                    {
                        layer._f36d1_ = new FTConnector[conn_list.Count];
                        conn_list.CopyTo(layer._f36d1_);
                    }
                    conn_list = null;
                }

                con.connection = null;
                con.component = null;
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Returns the first free connector in GetAllConnectors order, or null when every connector
        /// is in use.
        /// </summary>
        public FTConnector _f3969_()
        {
            foreach (FTConnector con in GetAllConnectors())
            {
                if (con.IsFree)
                    return con;
            }
            return null;
        }
    }
}
