/*
 * Provides connection queries, Grafcet classification flags, and low-level painting of text and
 * small symbols in the component's own frame. Connection queries walk GetConnectedConnectors. The
 * two graph walks recurse into neighbouring components and share one HashSet of visited IDs, so
 * cycles end. The _f3730_ overloads all funnel into the fifteen-argument _f3730_. That method
 * mirrors alignments for negative scale_x or scale_y, turns the text with GraphProps.rotation
 * around the component center, and paints into a DisplayList renderer when one is given, otherwise
 * directly onto the Graphics object. Several members wrap their work in catch-all blocks and
 * return a neutral value such as 0, false, null or a given default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
    public partial class FTComponent : FTObject, IEnumerable
    {
        /// <summary>
        /// Counts the connected connectors whose _f3991_ flag is set. If enumeration throws
        /// partway, the count gathered so far is returned rather than zero, so two flagged
        /// connectors found before the exception yield 2.
        /// </summary>
        public int _f34f7_
        {
            get
            {
                int count = 0;
                try
                {
                    foreach(FTConnector connector in GetConnectedConnectors())
                    {
                        if(connector._f3991_)
                        {
                            count++;
                        }
                    }
                }
                catch
                {
                }
                return count;
            }
        }

        /// <summary>
        /// Reports whether any connected connector with _f3991_ set answers _f39bc_() with the
        /// value expected for the component's rotation band and mirroring. The bands are (45,135),
        /// [135,225), [225,315) and the rest. The sign of scale_y (first and third bands) or
        /// scale_x (second and fourth) picks one side of the pair 2/8 or 6/4. Example: rotation 180
        /// with scale_x -1 needs _f39bc_() == 4. An exception yields false.
        /// </summary>
        public bool _f34f8_
        {
            get
            {
                try
                {
                    foreach(FTConnector connector in GetConnectedConnectors())
                    {
                        // The angle is re-read and normalized for each connector. Adding 360 only
                        // lifts negative angles, so -90 becomes 270 and lands in the third band.
                        double rotation = GraphProps.rotation;
                        while(rotation < 0)
                        {
                            rotation += 360;
                        }
                        if(rotation > 45 && rotation < 135)
                        {
                            if(GraphProps.scale_y >= 0)
                            {
                                if(connector._f3991_ && connector._f39bc_() == 2)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if(connector._f3991_ && connector._f39bc_() == 8)
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        if(rotation >= 135 && rotation < 225)
                        {
                            if(GraphProps.scale_x >= 0)
                            {
                                if(connector._f3991_ && connector._f39bc_() == 6)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if(connector._f3991_ && connector._f39bc_() == 4)
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        if(rotation >= 225 && rotation < 315)
                        {
                            if(GraphProps.scale_y >= 0)
                            {
                                if(connector._f3991_ && connector._f39bc_() == 8)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if(connector._f3991_ && connector._f39bc_() == 2)
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // Fallback band: rotation at most 45 or at least 315, which includes 0
                            // and exactly 45, since the first band requires strictly more than 45.
                            if(GraphProps.scale_x >= 0)
                            {
                                if(connector._f3991_ && connector._f39bc_() == 4)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if(connector._f3991_ && connector._f39bc_() == 6)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Depth-first search over connected neighbours. It returns true as soon as a connector
        /// with _f3991_ set either belongs to a component whose _f3878_ is false or leads to a
        /// component for which the same search succeeds. The visited set is created by the
        /// outermost call and passed down, so each component ID is entered once. An exception
        /// inside one call makes that call return false, and its caller moves on to the next
        /// connector.
        /// </summary>
        public bool _f34f9_(HashSet<long> visited_comps = null)
        {
            try
            {
                // Only the outermost call creates the set. A nested call that finds its ID already
                // present has been reached through a cycle or a second path, and it contributes
                // false.
                if(visited_comps == null)
                {
                    visited_comps = new HashSet<long>();
                }
                else
                if(visited_comps.Contains(ID))
                {
                    return false;
                }
                // Registering the ID before visiting neighbours stops the recursion from coming
                // straight back through the connector on the other side.
                visited_comps.Add(ID);
                foreach(FTConnector connector in GetConnectedConnectors())
                {
                    if(connector._f3991_)
                    {
                        // Short-circuit evaluation: when the connector's component lacks _f3878_,
                        // the recursion into the connected component is not entered at all.
                        if(!connector.component._f3878_ || connector.connection.component._f34f9_(visited_comps))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Collects this component and every component reachable through connected connectors with
        /// _f3991_ set, in depth-first pre-order, sharing one visited set so each ID appears once.
        /// A component already in the set returns null, which the caller skips. An exception also
        /// yields null for that call. Example: A linked to B, and B linked back to A, gives [A, B];
        /// the walk from B back into A returns null.
        /// </summary>
        public FTComponent[] _f34fa_(HashSet<long> visited_comps = null)
        {
            try
            {
                List<FTComponent> result = new List<FTComponent>();
                if(visited_comps == null)
                {
                    visited_comps = new HashSet<long>();
                }
                else
                if(visited_comps.Contains(ID))
                {
                    return null;
                }
                visited_comps.Add(ID);
                // Adding this component before recursing keeps the start component first in the
                // array.
                result.Add(this);
                foreach(FTConnector connector in GetConnectedConnectors())
                {
                    if(connector._f3991_)
                    {
                        FTComponent[] subComponents = connector.connection.component._f34fa_(visited_comps);
                        if(subComponents != null)
                        {
                            result.AddRange(subComponents);
                        }
                    }
                }
                return result.ToArray();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// True only when _f388b_ is set, the text box exists, and the text box reports itself as a
        /// switching elements table.
        /// </summary>
        public bool _f34fb_
        {
            get
            {
                return (_f388b_ != null && GraphProps.text_box != null &&
                    GraphProps.text_box.IsSwitchingElementsTable);
            }
        }

        /// <summary>
        /// Grafcet family test: a MoName starting with "Grafcet." qualifies unless ObjType is
        /// _e159_. The five properties after it match exact MoName values instead and skip the
        /// ObjType check.
        /// </summary>
        public bool _f34fc_
        {
            get
            {
                return (ObjType != ObjectType._e159_ && _f3406_.MoName != null &&
                    _f3406_.MoName.StartsWith("Grafcet."));
            }
        }

        public bool _f34fd_
        {
            get
            {
                return (_f3406_.MoName != null && _f3406_.MoName == "Grafcet.Step");
            }
        }

        public bool _f34fe_
        {
            get
            {
                return (_f3406_.MoName != null && _f3406_.MoName == "Grafcet.Action");
            }
        }

        public bool _f34ff_
        {
            get
            {
                return (_f3406_.MoName != null && _f3406_.MoName == "Grafcet.Transition");
            }
        }

        public bool _f3500_
        {
            get
            {
                return (_f3406_.MoName != null && _f3406_.MoName == "Grafcet.SyncRule");
            }
        }

        public bool _f3501_
        {
            get
            {
                return (_f3406_.MoName != null && _f3406_.MoName == "Grafcet.SubGrafcet");
            }
        }

        /// <summary>
        /// Scans every connector, not only connected ones, for the _f39aa_ flag. An exception is
        /// treated as false.
        /// </summary>
        public bool _f3509_
        {
            get
            {
                try
                {
                    foreach(FTConnector connector in GetAllConnectors())
                    {
                        if(connector._f39aa_)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        /// <summary>
        /// True when master_device_id is positive or _f1ca5_ is set.
        /// </summary>
        public bool _f3529_
        {
            get
            {
                return (master_device_id > 0 || _f1ca5_ != null);
            }
        }

        /// <summary>
        /// Formats the designation followed by the ID in parentheses; a designation X with ID 42
        /// gives "X (42)".
        /// </summary>
        public override string ToString()
        {
            string text = designation.ToString() + " (" + ID.ToString() + ")";
            return text;
        }

        /// <summary>
        /// Disposes the cached print image held by the text box's _f35af_ object when every link in
        /// that chain is present, then clears the reference.
        /// </summary>
        ~FTComponent()
        {
            if(GraphProps != null && GraphProps.text_box != null && GraphProps.text_box._f35af_ != null &&
                GraphProps.text_box._f35af_.cachedPrintImage != null)
            {
                GraphProps.text_box._f35af_.cachedPrintImage.Dispose();
                GraphProps.text_box._f35af_.cachedPrintImage = null;
            }
        }

        /// <summary>
        /// Yields two strings from the line attached to the component's single connection. The line
        /// is taken from the local connector, or from its counterpart when the local one has none.
        /// Returns false when there are zero or several connections, no line on either side, or an
        /// exception.
        /// </summary>
        public bool _f352b_(out string firstValue, out string secondValue)
        {
            // Both outputs are cleared first, so every false return leaves them null.
            firstValue = secondValue = null;
            try
            {
                List<FTConnector> connectors = GetConnectedConnectors();
                if(connectors != null && connectors.Count == 1) // only 1 connection
                {
                    FTLine line = connectors[0].line;
                    if(line == null)
                    {
                        line = connectors[0].connection.line;
                    }
                    if(line != null)
                    {
                        // The reversal flag comes from graphics props or wire data, depending on
                        // IsFluid. It is inverted again when the line belongs to this side's
                        // connector, so both ownerships yield the same end.
                        bool reversed = (line.IsFluid ?
                            line.GraphProps._f3452_ : line.Wire._f2858_);
                        if(connectors[0].line == line)
                        {
                            reversed = !reversed;
                        }
                        // An unreversed line yields the _f3408_/_f3409_ pair and a reversed one
                        // the _f340a_/_f340b_ pair. Example: a counterpart-owned line whose flag
                        // is false yields _f3408_ then _f3409_. The same line owned locally flips
                        // to reversed and yields _f340a_ then _f340b_.
                        if(!reversed)
                        {
                            firstValue = line._f3408_;
                            secondValue = line._f3409_;
                        }
                        else
                        {
                            firstValue = line._f340a_;
                            secondValue = line._f340b_;
                        }
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Real extent with all seven options and _f36e0_ enabled, widened by the extent of every
        /// connector's label_component object.
        /// </summary>
        public RectangleD _f372e_()
        {
            ComponentGraphics.GraphicsLayer.DrawOptions options = new ComponentGraphics.GraphicsLayer.DrawOptions(
                true, true, true, true, true, true, true);
            options._f36e0_ = true;
            // Label extents are measured with the default GetRealExtent options, not the options
            // built here.
            RectangleD extent = GraphProps.GetRealExtent(options);
            foreach(FTConnector connector in GetAllConnectors())
            {
                if(connector.label_component != null)
                {
                    extent.Combine(connector.label_component.GraphProps.GetRealExtent());
                }
            }
            return extent;
        }

        /// <summary>
        /// Looks up an ARGB integer stored under "color" plus the given number, so 2 reads
        /// "color2", and converts it with Color.FromArgb. A missing key or an exception returns
        /// defaultColor unchanged.
        /// </summary>
        public Color _f372f_(int enabled, Color defaultColor)
        {
            int argb;
            try
            {
                if(_f3406_.GetIntValue("color" + enabled.ToString(), out argb))
                {
                    return Color.FromArgb(argb);
                }
            }
            catch
            {
            }
            return defaultColor;
        }

        /// <summary>
        /// Convenience overload: font size 7 × zoom, black text, flip_text_pos true, no styling and
        /// no border.
        /// </summary>
        private void _f3730_(Graphics g, DisplayList renderer, double zoom, double scale, Point origin, string text,
            PointD offset, ComponentGraphics._f354f_ hAlign, ComponentGraphics._f3550_ vAlign, Color backColor)
        {
            _f3730_(g, renderer, zoom, scale, 7 * zoom, origin, text, offset, hAlign, vAlign, backColor,
                Color.Black, true, false, false);
        }

        /// <summary>
        /// Same defaults as the previous overload, but with a caller-chosen text color.
        /// </summary>
        private void _f3730_(Graphics g, DisplayList renderer, double zoom, double scale, Point origin, string text,
            PointD offset, ComponentGraphics._f354f_ hAlign, ComponentGraphics._f3550_ vAlign, Color backColor, Color foreColor)
        {
            _f3730_(g, renderer, zoom, scale, 7 * zoom, origin, text, offset, hAlign, vAlign, backColor, foreColor,
                true, false, false);
        }

        /// <summary>
        /// Lets the caller choose flip_text_pos and styled, while the text stays black at 7 × zoom.
        /// </summary>
        private void _f3730_(Graphics g, DisplayList renderer, double zoom, double scale, Point origin, string text,
            PointD offset, ComponentGraphics._f354f_ hAlign, ComponentGraphics._f3550_ vAlign, Color backColor,
            bool flip_text_pos, bool styled)
        {
            _f3730_(g, renderer, zoom, scale, 7 * zoom, origin, text, offset, hAlign, vAlign, backColor, Color.Black,
                flip_text_pos, styled, false);
        }

        /// <summary>
        /// Simpler text painter without rotation. The anchor is origin plus offset scaled by scale
        /// and zoom, independent of the component center, and only alignment mirroring for negative
        /// scale_x or scale_y is applied. It returns early without a Graphics object even when a
        /// renderer exists, because g is needed for fonts and measuring.
        /// </summary>
        private void _f3731_(Graphics g, DisplayList renderer, double zoom, double scale, double fontSize, Point origin,
            string text, PointD offset, ComponentGraphics._f354f_ hAlign, ComponentGraphics._f3550_ vAlign,
            Color backColor, Color foreColor)
        {
            if(g == null)
            {
                // can happen when the component has never been drawn (strange, but it happened)
                return;
            }
            try
            {
                offset = new PointD(offset.X * scale, offset.Y * scale);
                StringFormat format = new StringFormat();
                // A negative scale mirrors the component, so Left/Right (and below, Top/Bottom)
                // swap to keep the text on the same visual side. Center is left unchanged.
                if(GraphProps.scale_x < 0)
                {
                    if(hAlign == ComponentGraphics._f354f_.Left)
                    {
                        hAlign = ComponentGraphics._f354f_.Right;
                    }
                    else
                    if(hAlign == ComponentGraphics._f354f_.Right)
                    {
                        hAlign = ComponentGraphics._f354f_.Left;
                    }
                }
                if(GraphProps.scale_y < 0)
                {
                    if(vAlign == ComponentGraphics._f3550_.Top)
                    {
                        vAlign = ComponentGraphics._f3550_.Bottom;
                    }
                    else
                    if(vAlign == ComponentGraphics._f3550_.Bottom)
                    {
                        vAlign = ComponentGraphics._f3550_.Top;
                    }
                }
                // Maps the possibly swapped alignment onto StringFormat, so GDI+ places the text
                // relative to the anchor point.
                switch(hAlign)
                {
                    case ComponentGraphics._f354f_.Left:
                        format.Alignment = StringAlignment.Near;
                        break;
                    case ComponentGraphics._f354f_.Right:
                        format.Alignment = StringAlignment.Far;
                        break;
                    default:
                        format.Alignment = StringAlignment.Center;
                        break;
                }
                switch(vAlign)
                {
                    case ComponentGraphics._f3550_.Top:
                        format.LineAlignment = StringAlignment.Near;
                        break;
                    case ComponentGraphics._f3550_.Bottom:
                        format.LineAlignment = StringAlignment.Far;
                        break;
                    default:
                        format.LineAlignment = StringAlignment.Center;
                        break;
                }
                PointD position = new PointD(offset.X * zoom + origin.X, offset.Y * zoom + origin.Y);
                position.Offset(0, 1*zoom);
                Font font = SharedResources.GetFont(g, SharedResources.FontName, fontSize, FontStyle.Regular);
                SolidBrush brush = SharedResources.GetBrush(foreColor);
                System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                SizeF textSize = g.MeasureString(text, font, position.ToPointF(), format);
                PointF topLeft = position.ToPointF();
                // The background box must start at the text's top-left corner, so the anchor is
                // moved back by the full or half measured size. Example: Right alignment with a
                // 40-wide string at x=100 gives a box starting at x=60.
                if(hAlign == ComponentGraphics._f354f_.Center)
                {
                    topLeft.X -= textSize.Width / 2F;
                }
                else
                if(hAlign == ComponentGraphics._f354f_.Right)
                {
                    topLeft.X -= textSize.Width;
                }
                if(vAlign == ComponentGraphics._f3550_.Center)
                {
                    topLeft.Y -= textSize.Height / 2F;
                }
                else
                if(vAlign == ComponentGraphics._f3550_.Bottom)
                {
                    topLeft.Y -= textSize.Height;
                }
                // With a renderer, the background and text are queued into the display list;
                // otherwise they are painted immediately onto g.
                if(renderer != null)
                {
                    if(!FTCompare.IsTransparent(backColor))
                    {
                        Rectangle rect = new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)textSize.Width, (int)textSize.Height);
                        renderer.AddFilledRectangle(SharedResources.GetBrush(backColor), rect, matrix);
                    }
                    renderer.AddText(text, font, brush, position.X, position.Y, format, matrix, false);
                }
                else
                {
                    System.Drawing.Drawing2D.GraphicsState state = null;
                    // The Graphics state is saved only when a non-identity transform must be
                    // applied. It is restored afterwards so later drawing on g is unaffected.
                    if(!matrix.IsIdentity)
                    {
                        state = g.Save();
                        g.Transform = matrix;
                    }
                    try
                    {
                        if(!FTCompare.IsTransparent(backColor))
                        {
                            g.FillRectangle(SharedResources.GetBrush(backColor), topLeft.X, topLeft.Y,
                                textSize.Width, textSize.Height);
                        }
                        g.DrawString(text, font, brush, position.ToPointF(), format);
                    }
                    catch
                    {
                    }
                    if(state != null)
                    {
                        g.Restore(state);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Full text painter behind every _f3730_ overload. It scales the offset and adjusts
        /// alignment for mirroring and rotation. It places the anchor at the component center plus
        /// the offset, rotated with the component, then measures the text and paints an optional
        /// background and the text. flip_text_pos picks how angles between 90 and 270 are handled,
        /// styled enables the Grafcet string painter and enabled-state colors for transitions, and
        /// draw_border outlines the background.
        /// </summary>
        private void _f3730_(Graphics g, DisplayList renderer, double zoom, double scale, double fontSize, Point origin,
            string text, PointD offset, ComponentGraphics._f354f_ hAlign, ComponentGraphics._f3550_ vAlign,
            Color backColor, Color foreColor, bool flip_text_pos, bool styled, bool draw_border)
        {
            if(g == null && renderer == null)
            {
                // can happen when the component has never been drawn (strange, but it happened)
                return;
            }
            // The caller's alignments are kept because the background box is computed from them,
            // not from the remapped values that steer StringFormat. The sign of each scale mirrors
            // the box instead.
            ComponentGraphics._f354f_ origHAlign = hAlign;
            ComponentGraphics._f3550_ origVAlign = vAlign;
            try
            {
                offset = new PointD(offset.X * scale, offset.Y * scale);
                StringFormat format = new StringFormat();
                if(GraphProps.scale_x < 0)
                {
                    if(hAlign == ComponentGraphics._f354f_.Left)
                    {
                        hAlign = ComponentGraphics._f354f_.Right;
                    }
                    else
                    if(hAlign == ComponentGraphics._f354f_.Right)
                    {
                        hAlign = ComponentGraphics._f354f_.Left;
                    }
                }
                if(GraphProps.scale_y < 0)
                {
                    if(vAlign == ComponentGraphics._f3550_.Top)
                    {
                        vAlign = ComponentGraphics._f3550_.Bottom;
                    }
                    else
                    if(vAlign == ComponentGraphics._f3550_.Bottom)
                    {
                        vAlign = ComponentGraphics._f3550_.Top;
                    }
                }
                // rotation moves the anchor and background, while textRotation turns the glyphs.
                // They start equal and diverge only for transitions and for angles between 90 and
                // 270.
                double rotation = GraphProps.rotation;
                double textRotation = rotation;
                // Transitions turned into (45,135) or (225,315) get text turned 90 degrees less,
                // and their alignment is remapped. Example: rotation 90, scale_y 1 and centered
                // text give textRotation 0, vAlign Center and hAlign Left. Rotation 270 gives
                // textRotation 180, which the following step turns to 360.
                if(_f34ff_ && ((rotation > 45 && rotation < 135) || (rotation > 225 && rotation < 315)))
                {
                    textRotation -= 90;
                    if(textRotation < 0)
                    {
                        textRotation += 360;
                    }
                    if(hAlign == ComponentGraphics._f354f_.Center)
                    {
                        vAlign = ComponentGraphics._f3550_.Center;
                        if(rotation > 45 && rotation < 135)
                        {
                            hAlign = (GraphProps.scale_y > 0 ?
                                ComponentGraphics._f354f_.Left : ComponentGraphics._f354f_.Right);
                        }
                        else
                        {
                            hAlign = (GraphProps.scale_y > 0 ?
                                ComponentGraphics._f354f_.Right : ComponentGraphics._f354f_.Left);
                        }
                    }
                    else
                    {
                        // Non-centered text becomes horizontally centered. The former Left/Right
                        // choice decides Top or Bottom, with the mapping reversed between the two
                        // bands.
                        if(rotation > 45 && rotation < 135)
                        {
                            vAlign = (hAlign == ComponentGraphics._f354f_.Left ?
                                ComponentGraphics._f3550_.Bottom : ComponentGraphics._f3550_.Top);
                        }
                        else
                        {
                            vAlign = (hAlign == ComponentGraphics._f354f_.Left ?
                                ComponentGraphics._f3550_.Top : ComponentGraphics._f3550_.Bottom);
                        }
                        hAlign = ComponentGraphics._f354f_.Center;
                    }
                }
                // Text angled strictly between 90 and 270 is turned a further 180 degrees to stay
                // upright. For example, 180 becomes 360, which the modulo test below treats as no
                // rotation.
                if(textRotation > 90 && textRotation < 270)
                {
                    textRotation += 180;
                }
                // For the same range, the anchor handling depends on flip_text_pos. When true, 180
                // is added to rotation, so 180 becomes 360, which places the anchor as if
                // unrotated. When false, the rotated anchor is kept and both alignments are
                // swapped instead.
                if(rotation > 90 && rotation < 270)
                {
                    if(flip_text_pos)
                    {
                        rotation += 180;
                    }
                    else
                    {
                        if(hAlign == ComponentGraphics._f354f_.Left)
                        {
                            hAlign = ComponentGraphics._f354f_.Right;
                        }
                        else
                        if(hAlign == ComponentGraphics._f354f_.Right)
                        {
                            hAlign = ComponentGraphics._f354f_.Left;
                        }
                        if(vAlign == ComponentGraphics._f3550_.Top)
                        {
                            vAlign = ComponentGraphics._f3550_.Bottom;
                        }
                        else
                        if(vAlign == ComponentGraphics._f3550_.Bottom)
                        {
                            vAlign = ComponentGraphics._f3550_.Top;
                        }
                    }
                }
                switch(hAlign)
                {
                    case ComponentGraphics._f354f_.Left:
                        format.Alignment = StringAlignment.Near;
                        break;
                    case ComponentGraphics._f354f_.Right:
                        format.Alignment = StringAlignment.Far;
                        break;
                    default:
                        format.Alignment = StringAlignment.Center;
                        break;
                }
                switch(vAlign)
                {
                    case ComponentGraphics._f3550_.Top:
                        format.LineAlignment = StringAlignment.Near;
                        break;
                    case ComponentGraphics._f3550_.Bottom:
                        format.LineAlignment = StringAlignment.Far;
                        break;
                    default:
                        format.LineAlignment = StringAlignment.Center;
                        break;
                }
                // Anchor placement: the component center in screen space, plus the scaled offset
                // multiplied by scale_x, scale_y and zoom, then rotated about that center.
                // Example: center (10,20), zoom 2, origin (0,0), offset (5,0), scale 1 and scale_x
                // 1 give (30,40) before rotation.
                PointD center = new PointD(GraphProps.center.X * zoom + origin.X,
                    GraphProps.center.Y * zoom + origin.Y);
                PointD anchor = center;
                anchor.Offset(offset.X * GraphProps.scale_x * zoom, offset.Y * GraphProps.scale_y * zoom);
                anchor.RotateAt(center, rotation);
                anchor.Offset(0, 1*zoom);
                Font font = SharedResources.GetFont(g, SharedResources.FontName, fontSize, FontStyle.Regular);
                Color textColor;
                int enabledState;
                SolidBrush brush;
                // Styled transitions take their color from the integer "enabled" property through
                // _f372f_. When that property is absent, foreColor is kept.
                if(styled && _f34ff_)
                {
                    textColor = foreColor;
                    enabledState = 0;
                    if(_f3406_.GetIntValue("enabled", out enabledState))
                    {
                        textColor = _f372f_(enabledState, textColor);
                    }
                    brush = SharedResources.GetBrush(textColor);
                }
                else
                {
                    brush = SharedResources.GetBrush(foreColor);
                }
                System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                // The text matrix rotates by the negated textRotation about the anchor. It is left
                // as the identity for multiples of 360.
                if(!FTCompare.IsZero(textRotation % 360))
                {
                    matrix.RotateAt(-(float)textRotation, anchor.ToPointF(), System.Drawing.Drawing2D.MatrixOrder.Append);
                }
                SizeF textSize = g.MeasureString(text, font, anchor.ToPointF(), format);
                PointF topLeft = anchor.ToPointF();
                // dx and dy come from the original alignments and are multiplied by the sign of
                // each scale, so a mirrored box extends the other way and can have a negative
                // width or height. Example: original Right, width 40 and scale_x -1 give topLeft.X
                // = anchor.X + 40 and width -40.
                double dx = 0, dy = 0;
                if(origHAlign == ComponentGraphics._f354f_.Center)
                {
                    dx = -textSize.Width / 2F;
                }
                else
                if(origHAlign == ComponentGraphics._f354f_.Right)
                {
                    dx = -textSize.Width;
                }
                if(origVAlign == ComponentGraphics._f3550_.Center)
                {
                    dy = -textSize.Height / 2F;
                }
                else
                if(origVAlign == ComponentGraphics._f3550_.Bottom)
                {
                    dy = -textSize.Height;
                }
                topLeft.X += (int)(Math.Sign(GraphProps.scale_x) * dx);
                topLeft.Y += (int)(Math.Sign(GraphProps.scale_y) * dy);
                Rectangle textRect = new Rectangle((int)topLeft.X, (int)topLeft.Y,
                    (int)(Math.Sign(GraphProps.scale_x) * textSize.Width),
                    (int)(Math.Sign(GraphProps.scale_y) * textSize.Height));
                if(renderer != null)
                {
                    if(!FTCompare.IsTransparent(backColor))
                    {
                        // A component with a non-zero rotation gets its background as a polygon
                        // from RotateRectangle around the anchor; otherwise a rectangle is used.
                        if(!FTCompare.IsZero(rotation % 360))
                        {
                            Point[] corners = RotateRectangle(textRect, anchor, rotation);
                            renderer.AddFilledPolygon(SharedResources.GetBrush(backColor), corners);
                            if(draw_border)
                            {
                                renderer.AddPolygon(Pens.Black, corners);
                            }
                        }
                        else
                        {
                            // A negative width or height is folded back into a positive size from
                            // the opposite corner. Continuing the example, the box moves by -40 to
                            // anchor.X with width 40, covering text that the mirrored Left
                            // alignment starts at the anchor.
                            if(textRect.Width < 0)
                            {
                                textRect.Offset(textRect.Width, 0);
                                textRect.Width = -textRect.Width;
                            }
                            if(textRect.Height < 0)
                            {
                                textRect.Offset(0, textRect.Height);
                                textRect.Height = -textRect.Height;
                            }
                            renderer.AddFilledRectangle(SharedResources.GetBrush(backColor), textRect, matrix);
                            if(draw_border)
                            {
                                renderer.AddRectangle(Pens.Black, textRect);
                            }
                        }
                    }
                    renderer.AddText(text, font, brush, anchor.X, anchor.Y, format, matrix, styled);
                }
                else
                {
                    if(!FTCompare.IsTransparent(backColor))
                    {
                        if(!FTCompare.IsZero(rotation % 360))
                        {
                            Point[] corners = RotateRectangle(textRect, anchor, rotation);
                            g.FillPolygon(SharedResources.GetBrush(backColor), corners);
                            if(draw_border)
                            {
                                g.DrawPolygon(Pens.Black, corners);
                            }
                        }
                        else
                        {
                            if(textRect.Width < 0)
                            {
                                textRect.Offset(textRect.Width, 0);
                                textRect.Width = -textRect.Width;
                            }
                            if(textRect.Height < 0)
                            {
                                textRect.Offset(0, textRect.Height);
                                textRect.Height = -textRect.Height;
                            }
                            g.FillRectangle(SharedResources.GetBrush(backColor), textRect);
                            if(draw_border)
                            {
                                g.DrawRectangle(Pens.Black, textRect);
                            }
                        }
                    }
                    System.Drawing.Drawing2D.GraphicsState state = null;
                    if(!matrix.IsIdentity)
                    {
                        state = g.Save();
                        g.Transform = matrix;
                    }
                    try
                    {
                        // Styled text goes through DrawGrafcetString, which takes integer
                        // coordinates, so the anchor is rounded first.
                        if(styled)
                        {
                            ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawGrafcetString(g, text, font, brush, (int)Math.Round(anchor.X), (int)Math.Round(anchor.Y), format);
                        }
                        else
                        {
                            g.DrawString(text, font, brush, anchor.ToPointF(), format);
                        }
                    }
                    catch
                    {
                    }
                    if(state != null)
                    {
                        g.Restore(state);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Simplest overload: text centered both ways, on a background in the system Window color,
        /// black at 7 × zoom, passed through the first overload.
        /// </summary>
        private void _f3730_(Graphics g, DisplayList renderer, double zoom, double scale, Point origin, string text, PointD offset)
        {
            _f3730_(g, renderer, zoom, scale, origin, text, offset, ComponentGraphics._f354f_.Center, ComponentGraphics._f3550_.Center,
                Color.FromKnownColor(KnownColor.Window));
        }

        /// <summary>
        /// Paints a straight stroke 14 × zoom long plus a filled triangle whose corners t1, t2 and
        /// t3 are taken relative to the stroke start. Everything is mirrored by the signs of
        /// scale_x and scale_y and turned with GraphProps.rotation about rect.Center.
        /// </summary>
        public void _f3734_(Graphics g, DisplayList renderer, RectangleD rect, double abs_x_offset, double direction,
            PointD t1, PointD t2, PointD t3, double zoom, Point origin, bool is_screen, bool option)
        {
            double rotation = GraphProps.rotation;
            double scaleX = GraphProps.scale_x;
            double signX = Math.Sign(scaleX);
            double scaleY = GraphProps.scale_y;
            double signY = Math.Sign(scaleY);
            double centerX = rect.Center.X;
            double centerY = rect.Center.Y;
            bool rotated = !FTCompare.IsZero(rotation);
            Pen pen = SharedResources.GetPen(Color.Black, SharedResources.StandardLineWidth * zoom);
            SolidBrush brush = SharedResources.GetBrush(Color.Black);
            // The sign of direction alone decides which way the stroke runs, while its value also
            // scales how far the start sits from the center by rect.Height.
            double sign = (direction < 0 ? -1 : 1);
            // Start x steps half the width times scale_x from the center, then adds abs_x_offset
            // mirrored by the sign of scale_x and scaled by zoom. Example: center (50,50), width
            // 40, height 20, scale 1, zoom 1, abs_x_offset 5 and direction 0.5 give start (35,60)
            // and end (35,74).
            PointD start = new PointD(centerX - rect.Width / 2 * scaleX + abs_x_offset * signX * zoom,
                centerY + rect.Height * direction * scaleY);
            PointD end = new PointD(start.X, start.Y + sign * 14 * zoom * signY);
            PointD[] triangle = new PointD[3];
            // The triangle offsets are relative to start and flipped by the signs of the scales.
            // y1 and y2 reduce to t2.Y and t3.Y times signY, and x offsets are flipped by signX;
            // both are then scaled by zoom.
            double y0 = t1.Y * signY;
            double y1 = y0 + (t2.Y - t1.Y) * signY;
            double y2 = y0 + (t3.Y - t1.Y) * signY;
            triangle[0] = new PointD(start.X + t1.X * signX * zoom, start.Y + y0 * zoom);
            triangle[1] = new PointD(start.X + t2.X * signX * zoom, start.Y + y1 * zoom);
            triangle[2] = new PointD(start.X + t3.X * signX * zoom, start.Y + y2 * zoom);
            // When the component is turned, the triangle goes through RotatePoints and the stroke
            // through _f34cc_, both about rect.Center, so the two pieces stay attached.
            if(rotated)
            {
                triangle = RotatePoints(triangle, rect.Center, rotation);
                PointD[] rotatedLine = _f34cc_(start, end, rect.Center, rotation);
                start = rotatedLine[0];
                end = rotatedLine[1];
            }
            if(renderer != null)
            {
                renderer.AddLine(pen, start.ToPoint(), end.ToPoint());
            }
            else
            {
                g.DrawLine(pen, start.ToPoint(), end.ToPoint());
            }
            if(renderer != null)
            {
                renderer.AddFilledTriangle(brush, (int)Math.Round(triangle[0].X), (int)Math.Round(triangle[0].Y),
                    (int)Math.Round(triangle[1].X), (int)Math.Round(triangle[1].Y),
                    (int)Math.Round(triangle[2].X), (int)Math.Round(triangle[2].Y));
            }
            else
            {
                // The GDI+ path closes the triangle by repeating its first corner. The renderer
                // path takes the three corners rounded to integers.
                var points = new Point[4]
                {
                        triangle[0].ToPoint(),
                        triangle[1].ToPoint(),
                        triangle[2].ToPoint(),
                        triangle[0].ToPoint()
                };
                g.FillPolygon(brush, points);
            }
        }

        /// <summary>
        /// Paints a filled circle of radius r × zoom. The top-left of its bounding box is placed
        /// from rect.Center by fractions of the rectangle size times scale_x and scale_y, minus the
        /// radius. Example: width 100, rel_x1_offset 0.25, scale_x 1, r 3 and zoom 2 put the left
        /// edge at centerX + 19, with a diameter of 12.
        /// </summary>
        public void _f373d_(Graphics g, DisplayList renderer, RectangleD rect, double rel_x1_offset, double rel_y1_offset,
            double r, double zoom, Point origin, bool is_screen, bool option)
        {
            double rotation = GraphProps.rotation;
            double scaleX = GraphProps.scale_x;
            double scaleY = GraphProps.scale_y;
            double centerX = rect.Center.X;
            double centerY = rect.Center.Y;
            bool rotated = !FTCompare.IsZero(rotation);
            SolidBrush brush = SharedResources.GetBrush(Color.Black);
            PointD position = new PointD(centerX + rect.Width * rel_x1_offset * scaleX - r * zoom,
                centerY + rect.Height * rel_y1_offset * scaleY - r * zoom);
            // For a turned component, the computed top-left point is rotated about rect.Center
            // through RotatePoints before painting.
            if(rotated)
            {
                PointD[] rotatedPoints = RotatePoints(new PointD[] { position }, rect.Center, rotation);
                position = rotatedPoints[0];
            }
            if(renderer != null)
            {
                renderer.AddFilledEllipse(brush, position.ToPoint().X, position.ToPoint().Y, (int)(2 * r * zoom), (int)(2 * r * zoom));
            }
            else
            {
                g.FillEllipse(brush, position.ToPoint().X, position.ToPoint().Y, (int)(2 * r * zoom), (int)(2 * r * zoom));
            }
        }
    }
}
