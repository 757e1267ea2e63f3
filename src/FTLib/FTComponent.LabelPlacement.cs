/*
 * Places a component's labels and designation text, and reads labelled ranges from its parameters.
 * One group of overloads turns a compass position into text alignments and an anchor on the
 * component's extent. It then pushes a 100 by 20 candidate box clear of label, equipotential-part
 * and attribute-text extents, for up to 101 passes. Another overload describes the component and
 * its connectors to a text-position manager, held in idp and created under syncLock. It turns the
 * manager's chosen position into an absolute point and alignments, and falls back to the
 * parameterless overload when any of this fails. The remaining members find cross-reference
 * sub-parts, build scale band arrays from parameters such as label1, x11 and x12, and answer
 * group-membership and class-name questions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Diagnostics;

namespace FTLib
{
    public partial class FTComponent : FTLib.FTObject, IEnumerable
    {
        /// <summary>
        /// Horizontal alignment is Left for E, NE and SE (text starts at the anchor), Right for W,
        /// NW and SW, and Center for N and S. Vertical alignment is Bottom for NW, N and NE, Top
        /// for SW, S and SE, and Center for W and E. Each position then picks a relative point on
        /// the extent, push offsets and start offsets for the search overload. Any value not
        /// matched by the listed cases, E included, takes the final branch.
        /// </summary>
        public PointD _f346f_(FTLib.DesignationPos pos, out FTLib.FTComponent.ComponentGraphics._f354f_ h_align, out FTLib.FTComponent.ComponentGraphics._f3550_ v_align)
        {
            h_align = FTLib.FTComponent.ComponentGraphics._f354f_.Center;
            v_align = FTLib.FTComponent.ComponentGraphics._f3550_.Center;
            if (pos == FTLib.DesignationPos.E || pos == FTLib.DesignationPos.NE || pos == FTLib.DesignationPos.SE)
            {
                h_align = FTLib.FTComponent.ComponentGraphics._f354f_.Left;
            }
            if (pos == FTLib.DesignationPos.W || pos == FTLib.DesignationPos.NW || pos == FTLib.DesignationPos.SW)
            {
                h_align = FTLib.FTComponent.ComponentGraphics._f354f_.Right;
            }
            if (pos == FTLib.DesignationPos.NW || pos == FTLib.DesignationPos.N || pos == FTLib.DesignationPos.NE)
            {
                v_align = FTLib.FTComponent.ComponentGraphics._f3550_.Bottom;
            }
            if (pos == FTLib.DesignationPos.SW || pos == FTLib.DesignationPos.S || pos == FTLib.DesignationPos.SE)
            {
                v_align = FTLib.FTComponent.ComponentGraphics._f3550_.Top;
            }
            // gap is how far past an obstacle's edge the search moves the label vertically. W and
            // E push by gap + 10 = 14 instead.
            double gap = 4.0;
            PointD result;
            if (pos == FTLib.DesignationPos.NW)
            {
                // NW anchors at the extent's top-left corner with start offset (-5, +5). y_dir -1
                // sends the box upward, ending gap before an obstacle's top edge. x_dir is 0 in
                // every case here, so only y ever moves.
                result = this._f346f_(0.0, 0.0, -5.0, -gap, 0, -1, -5.0, 5.0);
            }
            else if (pos == FTLib.DesignationPos.SW)
            {
                // SW anchors at the bottom-left corner with start offset (-5, -5). y_dir 1 places
                // the label gap past an obstacle's bottom edge.
                result = this._f346f_(0.0, 1.0, -5.0, gap, 0, 1, -5.0, -5.0);
            }
            else if (pos == FTLib.DesignationPos.NE)
            {
                // NE mirrors NW on the right: top-right corner, start offset (+5, +5), upward
                // push.
                result = this._f346f_(1.0, 0.0, 5.0, -gap, 0, -1, 5.0, 5.0);
            }
            else if (pos == FTLib.DesignationPos.SE)
            {
                // SE mirrors SW on the right: bottom-right corner, start offset (+5, -5), downward
                // push.
                result = this._f346f_(1.0, 1.0, 5.0, gap, 0, 1, 5.0, -5.0);
            }
            else if (pos == FTLib.DesignationPos.N)
            {
                // N anchors at the top edge midpoint and starts 10 units up in y, with no x
                // offset.
                result = this._f346f_(0.5, 0.0, 0.0, -gap, 0, -1, 0.0, -10.0);
            }
            else if (pos == FTLib.DesignationPos.S)
            {
                // S anchors at the bottom edge midpoint and starts gap (4) units down in y.
                result = this._f346f_(0.5, 1.0, 0.0, gap, 0, 1, 0.0, gap);
            }
            else if (pos == FTLib.DesignationPos.W)
            {
                // W anchors at the left edge midpoint, starts 5 units left, and pushes downward by
                // 14 when blocked.
                result = this._f346f_(0.0, 0.5, -5.0, gap + 10.0, 0, 1, -5.0, 0.0);
            }
            else
            {
                // E anchors at the right edge midpoint, starts 5 units right, and pushes downward
                // by 14 when blocked.
                result = this._f346f_(1.0, 0.5, 5.0, gap + 10.0, 0, 1, 5.0, 0.0);
            }
            return result;
        }

        /// <summary>
        /// Passes the push offsets as the start offsets too, so the search begins where a push
        /// would leave it. Example: rel (1, 0.5) with offsets (5, 4) starts 5 right of and 4 below
        /// the right edge midpoint.
        /// </summary>
        public PointD _f346f_(double rel_x, double rel_y, double x_offset, double y_offset, int x_dir, int y_dir)
        {
            PointD result = this._f346f_(rel_x, rel_y, x_offset, y_offset, x_dir, y_dir, x_offset, y_offset);
            return result;
        }
        /// <summary>
        /// Searches for a label position near this component that avoids other text. Each pass
        /// rebuilds the candidate box from the current x and y and tests it against every obstacle.
        /// Every hit moves x and y to the far side of that obstacle's extent and forces another
        /// pass. The result is the last position tried, whether or not it is still blocked.
        /// </summary>
        public PointD _f346f_(double rel_x, double rel_y, double x_offset, double y_offset, int x_dir, int y_dir, double start_x_offset, double start_y_offset)
        {
            RectangleD realExtent = GraphProps.GetRealExtent();

            // Anchor example: extent X 100, Width 40, rel_x 0.5 and start_x_offset 0 give x = 120.
            double x = realExtent.X + realExtent.Width * rel_x + start_x_offset;
            double y = realExtent.Y + realExtent.Height * rel_y + start_y_offset;
            bool done = false;
            long attempts = 0L;
            // attempts is compared before it is incremented, so the body runs at most 101 times
            // (attempts 0 to 100).
            while (!done && attempts++ <= 100L)
            {
                // Each pass starts out assuming success. Any overlap found below sets done to
                // false and forces another pass.
                done = true;
                // rel_x sets where the 100-wide box sits around x. At rel_x 0 it spans x-100 to x,
                // at 1 it spans x to x+100, and at 0.5 it spans x-50 to x+50. The box starts at y
                // and is 20 tall.
                RectangleD rectangle = new RectangleD(x - 100.0 * (1.0 - rel_x), y, 100.0, 20.0);
                if (y_dir < 0)
                {
                    // For an upward search the box covers y-20 to y, above the anchor.
                    rectangle.Offset(0.0, -rectangle.Height);
                }

                if (label_component != null)
                {
                    // realExtent is reused for the label_component object here, so after the first pass it
                    // no longer holds this component's extent.
                    realExtent = label_component.GraphProps.GetRealExtent();
                    if (realExtent.IntersectsWith(rectangle))
                    {
                        // x_dir 0 leaves x unchanged. A positive x_dir puts x past the obstacle's
                        // right edge plus x_offset; a negative one puts it at the obstacle's left
                        // edge plus x_offset.
                        if (x_dir > 0)
                        {
                            x = realExtent.X + realExtent.Width + x_offset;
                        }
                        else if (x_dir < 0)
                        {
                            x = realExtent.X + x_offset;
                        }

                        // Example: obstacle Y 50 and Height 20 with y_dir 1 and y_offset 4 give y
                        // = 74. With y_dir -1 and y_offset -4, y becomes 46.
                        if (y_dir > 0)
                        {
                            y = realExtent.Y + realExtent.Height + y_offset;
                        }
                        else if (y_dir < 0)
                        {
                            y = realExtent.Y + y_offset;
                        }

                        done = false;
                    }
                }

                // When _f38a8_ is set, the parts listed by the object from _f3829_ are obstacles
                // too. Either being null skips this step.
                if (_f38a8_)
                {
                    FTComponent equipotential = _f3829_();
                    if (equipotential != null && equipotential._f388c_ != null)
                    {
                        foreach (FTLib.FTComponent part in equipotential._f388c_)
                        {
                            MoveOutOfOverlap(x_offset, y_offset, x_dir, y_dir, ref x, ref y, ref done, rectangle, part);
                        }
                    }
                }

                // Attribute text components are the last obstacles checked. Every test in a pass
                // uses the box built at the start of that pass, so when several obstacles overlap
                // it, the last one to push decides x and y for the next pass.
                foreach (FTLib.FTComponent.ComponentAttribute componentAttribute in _f344f_)
                {
                    bool has_text = componentAttribute.text_component != null;
                    if (has_text)
                    {
                        MoveOutOfOverlap(x_offset, y_offset, x_dir, y_dir, ref x, ref y, ref done, rectangle, componentAttribute.text_component);
                    }
                }
            }
            PointD result = new PointD(x, y);
            return result;
        }

        /// <summary>
        /// Same push rule as the inline label_component check. ok is only ever set to false here, never
        /// back to true, so the caller's pass result holds until the next pass starts.
        /// </summary>
        private static void MoveOutOfOverlap(double x_offset, double y_offset, int x_dir, int y_dir, ref double x, ref double y, ref bool ok, RectangleD rect, FTLib.FTComponent attrib_text)
        {
            RectangleD realExtent = attrib_text.GraphProps.GetRealExtent();
            if (realExtent.IntersectsWith(rect))
            {
                if (x_dir > 0)
                {
                    x = realExtent.X + realExtent.Width + x_offset;
                }
                else if (x_dir < 0)
                {
                    x = realExtent.X + x_offset;
                }
                if (y_dir > 0)
                {
                    y = realExtent.Y + realExtent.Height + y_offset;
                }
                else if (y_dir < 0)
                {
                    y = realExtent.Y + y_offset;
                }
                ok = false;
            }
        }

        /// <summary>
        /// Asks the text-position manager where the designation goes, relative to the component,
        /// and returns it in absolute coordinates with matching alignments. gate_name receives the
        /// chosen candidate's label, possibly renamed. Any exception, an empty result, or a NaN
        /// coordinate leads to the parameterless overload instead.
        /// </summary>
        public FTLib.PointD _f346f_(FTLib.FTKB kb, FTLib.FTConnector con, out FTLib.FTComponent.ComponentGraphics._f354f_ h_align, out FTLib.FTComponent.ComponentGraphics._f3550_ v_align, ref string gate_name, bool consider_exceptions, double range)
        {
            h_align = FTLib.FTComponent.ComponentGraphics._f354f_.Center;
            v_align = FTLib.FTComponent.ComponentGraphics._f3550_.Center;
            try
            {
                // syncLock keeps creation of idp to one thread at a time. The shared buffer is
                // rewound before construction so the manager reads it from the beginning, and
                // rewound again afterwards for its next reader.
                lock (syncLock)
                {
                    if (FTLib.SharedResources.BufferStream != null)
                    {
                        FTLib.SharedResources.BufferStream.Position = 0L;
                    }
                    if (idp == null)
                    {
                        idp = new FTDomainTools.FTTextPositionManager(FTLib.SharedResources.BufferStream);
                    }
                    if (FTLib.SharedResources.BufferStream != null)
                    {
                        FTLib.SharedResources.BufferStream.Position = 0L;
                    }
                }

                FTDomainTools.FTTextPositionManager.FTComponent ftComponent = new FTDomainTools.FTTextPositionManager.FTComponent();
                // The domain stays 0 unless the _f340c_ object is a blueprint object under the
                // electric designating system.
                ftComponent.domain = 0;
                if (_f340c_ != null && _f340c_.blueprint_object && _f340c_.designating_system == DesignatingSystem.Electric)
                {
                    ftComponent.domain = FTDomainTools.FTTextPositionManager.Domain.E;
                }

                // Width and height are taken from the unrotated extent. They offset every
                // connector position below and place the "_N" symbol default.
                ftComponent.width = GraphProps.extent.Width;
                ftComponent.height = GraphProps.extent.Height;
                ftComponent.ID = ID;
                ftComponent.symbolName = DKI.sym_name;
                // Strips the two-character "_N" suffix before the symbol name is sent to the
                // manager, e.g. "VALVE_N" becomes "VALVE". The full name is still checked again
                // further down.
                if (ftComponent.symbolName != null && ftComponent.symbolName.EndsWith("_N"))
                {
                    ftComponent.symbolName = DKI.sym_name.Substring(0, ftComponent.symbolName.Length - 2);
                }

                // Connectors are only described when con is given; otherwise
                // ftComponent.connectors is never assigned.
                if (con != null)
                {
                    List<FTDomainTools.FTTextPositionManager.FTConnector> list = new List<FTDomainTools.FTTextPositionManager.FTConnector>();
                    foreach (FTComponent.ComponentGraphics.GraphicsLayer componentGraphicsLayer in GraphProps.Layers)
                    {
                        if (componentGraphicsLayer._f36d1_ != null)
                        {
                            foreach (FTLib.FTConnector connector in componentGraphicsLayer._f36d1_)
                            {
                                // Skips a connector whose _f39a5_ exists with _f3986_ set; a null
                                // _f39a5_ counts as included.
                                if (connector._f39a5_ == null || !connector._f39a5_._f3986_)
                                {
                                    FTDomainTools.FTTextPositionManager.FTConnector ident_connector = new FTDomainTools.FTTextPositionManager.FTConnector();
                                    ident_connector.ID = connector.ID;
                                    // Domain mapping: Electric becomes E, both label domains
                                    // become Other, Hydraulic becomes H, and every other domain
                                    // becomes P.
                                    if (connector.domain == FTLib.FTObject.Domain.Electric)
                                    {
                                        ident_connector.domain = FTDomainTools.FTTextPositionManager.Domain.E;
                                    }
                                    else if (connector.domain == FTLib.FTObject.Domain.ElectricLabel)
                                    {
                                        ident_connector.domain = FTDomainTools.FTTextPositionManager.Domain.Other;
                                    }
                                    else if (connector.domain == FTLib.FTObject.Domain.PropElectricLabel)
                                    {
                                        ident_connector.domain = FTDomainTools.FTTextPositionManager.Domain.Other;
                                    }
                                    else if (connector.domain == FTLib.FTObject.Domain.Hydraulic)
                                    {
                                        ident_connector.domain = FTDomainTools.FTTextPositionManager.Domain.H;
                                    }
                                    else
                                    {
                                        ident_connector.domain = FTDomainTools.FTTextPositionManager.Domain.P;
                                    }
                                    // Connector coordinates are shifted by half the component's
                                    // size plus the layer's reference point. Example: connector X
                                    // 10, width 40 and reference_x 3 give x = 33.
                                    ident_connector.x = connector.GraphProps._f3997_.X + ftComponent.width / 2.0 + (double)componentGraphicsLayer.reference_x;
                                    ident_connector.y = connector.GraphProps._f3997_.Y + ftComponent.height / 2.0 + (double)componentGraphicsLayer.reference_y;
                                    // An explicit _f2d74_ mapping always wins. Otherwise a mapping
                                    // is derived from the layer name, compared upper-cased, but
                                    // only for P and H connectors. E, Other and unlisted layer
                                    // names get no mapping.
                                    if (!string.IsNullOrEmpty(connector._f2d74_))
                                    {
                                        ident_connector.MoGateMapping = connector._f2d74_;
                                    }
                                    else if (ident_connector.domain == FTDomainTools.FTTextPositionManager.Domain.P)
                                    {
                                        if (componentGraphicsLayer.name.ToUpper() == "EXTSUPL")
                                        {
                                            ident_connector.MoGateMapping = "SEL";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "EXTSUPR")
                                        {
                                            ident_connector.MoGateMapping = "SER";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "APNEUL")
                                        {
                                            ident_connector.MoGateMapping = "PL";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "APNEUR")
                                        {
                                            ident_connector.MoGateMapping = "PR";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "APNEUEML")
                                        {
                                            ident_connector.MoGateMapping = "PL";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "APNEUEMR")
                                        {
                                            ident_connector.MoGateMapping = "PR";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "PLAIREXL")
                                        {
                                            ident_connector.MoGateMapping = "PLE";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "PLAIREXR")
                                        {
                                            ident_connector.MoGateMapping = "PRE";
                                        }
                                    }
                                    else if (ident_connector.domain == FTDomainTools.FTTextPositionManager.Domain.H)
                                    {
                                        if (componentGraphicsLayer.name.ToUpper() == "EXTSUPL")
                                        {
                                            ident_connector.MoGateMapping = "SEL";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "EXTSUPR")
                                        {
                                            ident_connector.MoGateMapping = "SER";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "AHYDL")
                                        {
                                            ident_connector.MoGateMapping = "HL";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "AHYDR")
                                        {
                                            ident_connector.MoGateMapping = "HR";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "AHYDEML")
                                        {
                                            ident_connector.MoGateMapping = "HL";
                                        }
                                        else if (componentGraphicsLayer.name.ToUpper() == "AHYDEMR")
                                        {
                                            ident_connector.MoGateMapping = "HR";
                                        }
                                    }
                                    list.Add(ident_connector);
                                }
                            }
                        }
                    }
                    ftComponent.connectors = list.ToArray();
                }

                // The manager returns candidate positions relative to the component; the first one
                // is the default choice.
                FTDomainTools.FTTextPositionManager.FTTextPosition[] array = idp.determineTextPositions(ftComponent, range, consider_exceptions);
                if (array != null && array.Length != 0)
                {
                    FTDomainTools.FTTextPositionManager.FTTextPosition ftconnection = array[0];
                    // For "_N" symbols the default becomes horizontally centred and bottom-aligned
                    // at (width/2 - 4, -4), e.g. (16, -4) for width 40. A candidate matched by ID
                    // below replaces this override.
                    if (DKI.sym_name != null && DKI.sym_name.EndsWith("_N"))
                    {
                        ftconnection.alignment = FTDomainTools.FTTextPositionManager.Alignment.CenterH | FTDomainTools.FTTextPositionManager.Alignment.Bottom;
                        ftconnection.x = ftComponent.width / 2.0 - 4.0;
                        ftconnection.y = -4.0;
                    }

                    // With more than one candidate, the one whose ID equals con.ID is preferred.
                    // If none matches, the default stays.
                    if (con != null && array.Length > 1)
                    {
                        foreach (FTDomainTools.FTTextPositionManager.FTTextPosition candidate in array)
                        {
                            if (candidate.ID == con.ID)
                            {
                                ftconnection = candidate;
                                break;
                            }
                        }
                    }

                    // A NaN in either coordinate skips straight to the fallback at the end.
                    if (!double.IsNaN(ftconnection.x) && !double.IsNaN(ftconnection.y))
                    {
                        // The chosen position is relative, so the component origin is added when
                        // the result is returned.
                        double x = GraphProps.origin.X;
                        double y = GraphProps.origin.Y;

                        try
                        {
                            // A positive _f39ab_ replaces the manager's position and alignment
                            // with ones derived from con itself.
                            if (con != null && con._f39ab_ > 0)
                            {
                                // con.Center is read while the component's rotation is zeroed,
                                // then the rotation is put back. The offset is therefore taken in
                                // unrotated coordinates, relative to the origin.
                                double rotation = GraphProps.rotation;
                                GraphProps.rotation = 0.0;
                                ftconnection.x = con.Center.X + (double)con._f39ac_.X - x;
                                ftconnection.y = con.Center.Y + (double)con._f39ac_.Y - y;
                                GraphProps.rotation = rotation;
                                // _f39ab_ is read as a 3 by 3 grid. 1, 4 and 7 give Left; 3, 6 and
                                // 9 give Right; other values give CenterH. 1 to 3 add Bottom; 7 to
                                // 9 add Top; other values add CenterV. Example: 3 gives
                                // Right|Bottom and 5 gives CenterH|CenterV.
                                switch (con._f39ab_)
                                {
                                    case 1:
                                    case 4:
                                    case 7:
                                        ftconnection.alignment = FTDomainTools.FTTextPositionManager.Alignment.Left;
                                        break;
                                    case 3:
                                    case 6:
                                    case 9:
                                        ftconnection.alignment = FTDomainTools.FTTextPositionManager.Alignment.Right;
                                        break;
                                    default:
                                        ftconnection.alignment = FTDomainTools.FTTextPositionManager.Alignment.CenterH;
                                        break;
                                }
                                switch (con._f39ab_)
                                {
                                    case 1:
                                    case 2:
                                    case 3:
                                        ftconnection.alignment |= FTDomainTools.FTTextPositionManager.Alignment.Bottom;
                                        break;
                                    case 7:
                                    case 8:
                                    case 9:
                                        ftconnection.alignment |= FTDomainTools.FTTextPositionManager.Alignment.Top;
                                        break;
                                    default:
                                        ftconnection.alignment |= FTDomainTools.FTTextPositionManager.Alignment.CenterV;
                                        break;
                                }
                            }
                        }
                        catch
                        {
                        }

                        // Left is tested before Right, and Top before Bottom, so a value carrying
                        // both flags of a pair takes the first one. Right shifts the origin x by
                        // -12 and centred text by -6. Bottom shifts y by -10 and centred text by
                        // -5. Example: origin (200, 100), relative (8, 0) and Right|Bottom give
                        // (196, 90).
                        if ((ftconnection.alignment & FTDomainTools.FTTextPositionManager.Alignment.Left) == FTDomainTools.FTTextPositionManager.Alignment.Left)
                        {
                            h_align = FTLib.FTComponent.ComponentGraphics._f354f_.Left;
                        }
                        else if ((ftconnection.alignment & FTDomainTools.FTTextPositionManager.Alignment.Right) == FTDomainTools.FTTextPositionManager.Alignment.Right)
                        {
                            x -= 12.0;
                            h_align = FTLib.FTComponent.ComponentGraphics._f354f_.Right;
                        }
                        else
                        {
                            x -= 6.0;
                            h_align = FTLib.FTComponent.ComponentGraphics._f354f_.Center;
                        }
                        if ((ftconnection.alignment & FTDomainTools.FTTextPositionManager.Alignment.Top) == FTDomainTools.FTTextPositionManager.Alignment.Top)
                        {
                            v_align = FTLib.FTComponent.ComponentGraphics._f3550_.Top;
                        }
                        else if ((ftconnection.alignment & FTDomainTools.FTTextPositionManager.Alignment.Bottom) == FTDomainTools.FTTextPositionManager.Alignment.Bottom)
                        {
                            y -= 10.0;
                            v_align = FTLib.FTComponent.ComponentGraphics._f3550_.Bottom;
                        }
                        else
                        {
                            y -= 5.0;
                            v_align = FTLib.FTComponent.ComponentGraphics._f3550_.Center;
                        }

                        // gate_name is overwritten only when the candidate has a label; otherwise
                        // the caller's value is kept.
                        if (!string.IsNullOrEmpty(ftconnection.label))
                        {
                            gate_name = ftconnection.label;
                            try
                            {
                                // With OptionFlag19 set and a symbol specification for _f3959_
                                // that maps this label, the mapped name replaces it. Any lookup
                                // failure leaves the label as it is.
                                if (FTLib.SharedResources.OptionFlag19 && !string.IsNullOrEmpty(gate_name) && _f3959_ != null && FTLib.SharedResources.SymbolSpecification.TryGetValue(_f3959_, out SymbolSpec sym_spec) && sym_spec.connector_mapping != null && sym_spec.connector_mapping.TryGetValue(gate_name, out string mapped_name))
                                {
                                    gate_name = mapped_name;
                                }
                            }
                            catch
                            {
                            }
                        }

                        return new PointD(x + ftconnection.x, y + ftconnection.y);
                    }
                }
            }
            catch
            {
            }
            // Reached after any exception, a null or empty candidate array, or a NaN coordinate.
            return this._f346f_();
        }

        /// <summary>
        /// Searches this component and then its children, depth first, for a text part of a
        /// cross-reference. Returns the first match in child order, or null.
        /// </summary>
        private FTLib.FTComponent FindCrossReferencePart(bool get_target)
        {
            // Only a dialog-element text box with at least one variable line qualifies, and only
            // its first line is checked.
            if (this.GraphProps.text_box != null && this.GraphProps.text_box.IsDialogElement && this.GraphProps.text_box.variableLines != null && this.GraphProps.text_box.variableLines.Length != 0)
            {
                if (get_target)
                {
                    // A target matches the line "Target", or a line ending in either the location
                    // or the description reference constant. A reference matches only the exact
                    // line "Reference".
                    if (this.GraphProps.text_box.variableLines[0] == "Target" || this.GraphProps.text_box.variableLines[0].EndsWith(FTConst.DotRefLocation) || this.GraphProps.text_box.variableLines[0].EndsWith(FTConst.DotRefDescription))
                    {
                        return this;
                    }
                }
                else if (this.GraphProps.text_box.variableLines[0] == "Reference")
                {
                    return this;
                }
            }
            if (this._f388a_ != null && this._f388a_.Count > 0)
            {
                // Children are searched before the positional fallback below, so a match anywhere
                // deeper takes precedence.
                foreach (FTComponent child in this._f388a_)
                {
                    FTComponent found = child.FindCrossReferencePart(get_target);
                    if (found != null)
                    {
                        return found;
                    }
                }
                // Fallback for a cross-reference object with exactly three children: child 1 is
                // the reference and child 2 the target, and both must have text boxes. Child 0 is
                // not considered.
                if (this.is_cross_reference_object && this._f388a_.Count == 3)
                {
                    FTComponent reference_part = this._f388a_[1];
                    FTComponent target_part = this._f388a_[2];
                    if (reference_part.GraphProps.text_box != null && target_part.GraphProps.text_box != null)
                    {
                        return get_target ? target_part : reference_part;
                    }
                }
            }
            return null;
        }

        public FTLib.FTComponent _f3833_()
        {
            // Finds the reference part of a cross-reference.
            FTLib.FTComponent result = this.FindCrossReferencePart(false);
            return result;
        }

        public FTLib.FTComponent _f3834_()
        {
            // Finds the target part of a cross-reference.
            FTLib.FTComponent result = this.FindCrossReferencePart(true);
            return result;
        }

        /// <summary>
        /// Collects labelled ranges from parameters label1..label6 and from slots. Returns an empty
        /// array unless _f389f_ is set, and sorts the result with ScaleBandCenterComparer.
        /// </summary>
        public FTLib.FTComponent.SecondLengthScaleBand[] _f3835_(bool mo_units)
        {
            List<FTLib.FTComponent.SecondLengthScaleBand> list = new List<FTLib.FTComponent.SecondLengthScaleBand>();
            // An unset _f389f_ yields an empty array, not null.
            if (!this._f389f_)
            {
                return list.ToArray();
            }
            // Parameter bands need _f3406_ with a non-null MoName; the slot bands below are read
            // either way.
            if (this._f3406_ != null && this._f3406_.MoName != null)
            {
                // Parameters are probed for label1 to label6 only. A band is added only when its
                // label text is non-empty and both ends are real parameters.
                for (int i = 1; i <= 6; i++)
                {
                    string label_key = "label" + i.ToString();
                    string label_text = this._f3406_.GetStringValue(label_key);
                    if (!string.IsNullOrEmpty(label_text))
                    {
                        string left_key = "x" + i.ToString() + "1";
                        string right_key = "x" + i.ToString() + "2";
                        double left = 0.0;
                        double right = 0.0;
                        FTLib.FTUnitLength unit_length = FTLib.FTUnitLength.Unit_mm;
                        FTLib.FTKB.FTClass.FTParameter left_param = this._f3406_.FindParameter(left_key);
                        if (left_param != null && left_param is FTLib.FTKB.FTClass.FTParameterReal)
                        {
                            // mo_units picks the MoUnit value and unit; otherwise the parameter's
                            // own unit is used. The right end is read in whichever unit the left
                            // used, so both ends share the recorded unit.
                            if (mo_units)
                            {
                                left = ((FTLib.FTKB.FTClass.FTParameterReal)left_param).GetMoUnitValue();
                                unit_length = FTConvert.GetFTUnitLength(left_param.MoUnit.GetUnitString());
                            }
                            else
                            {
                                left = ((FTLib.FTKB.FTClass.FTParameterReal)left_param).GetValue(left_param.unit.GetUnitString());
                                unit_length = FTConvert.GetFTUnitLength(left_param.unit.GetUnitString());
                            }
                            FTLib.FTKB.FTClass.FTParameter right_param = this._f3406_.FindParameter(right_key);
                            if (right_param != null && right_param is FTLib.FTKB.FTClass.FTParameterReal)
                            {
                                right = ((FTLib.FTKB.FTClass.FTParameterReal)right_param).GetValue(FTConvert.GetUnitLengthStr(unit_length));
                                // The ends are put in ascending order when both are non-negative:
                                // left 30 with right 10 becomes 10 to 30. A negative end leaves
                                // the order untouched.
                                if (left >= 0.0 && right >= 0.0 && right < left)
                                {
                                    double swap = right;
                                    right = left;
                                    left = swap;
                                }
                                list.Add(new FTLib.FTComponent.SecondLengthScaleBand
                                {
                                    number = i,
                                    label = label_text,
                                    left = left,
                                    right = right,
                                    unit = unit_length
                                });
                            }
                        }
                    }
                }
            }

            if (this.Slots != null)
            {
                try
                {
                    int j = 0;
                    while (true)
                    {
                        string s_text = "label" + j.ToString();
                        string s_left = "pos_l_" + j.ToString();
                        string s_right = "pos_r_" + j.ToString();
                        string s_pos = "pos" + j.ToString();
                        // j is incremented before any use, so slot index 0 is stored with number
                        // 1.
                        j++;
                        // A band needs both the pos and label slots. Indices 0 to 5 are always
                        // probed; from index 6 on, the first missing pair ends the scan.
                        if (this.Slots.ContainsKey(s_pos) && this.Slots.ContainsKey(s_text))
                        {
                            string slot_text = this.Slots[s_text];
                            if (!string.IsNullOrEmpty(slot_text))
                            {
                                double slot_left_pos = -1.0;
                                double slot_right_pos = -1.0;
                                double slot_mid_pos = -1.0;
                                if (this.Slots.ContainsKey(s_pos))
                                {
                                    // double.Parse follows the current culture. An unparsable
                                    // value throws to the empty catch below, which ends the scan
                                    // but keeps the bands already added.
                                    slot_mid_pos = double.Parse(this.Slots[s_pos]);
                                }
                                if (this.Slots.ContainsKey(s_left))
                                {
                                    slot_left_pos = double.Parse(this.Slots[s_left]);
                                }
                                if (this.Slots.ContainsKey(s_right))
                                {
                                    slot_right_pos = double.Parse(this.Slots[s_right]);
                                }
                                // A missing or negative end falls back to the pos value.
                                if (slot_left_pos < 0.0)
                                {
                                    slot_left_pos = slot_mid_pos;
                                }
                                if (slot_right_pos < 0.0)
                                {
                                    slot_right_pos = slot_mid_pos;
                                }
                                // Equal ends collapse to the pos value when it is non-negative.
                                // Example: pos_l 5, pos_r 5 and pos 12 give 12 to 12.
                                if (FTCompare.IsEqual(slot_left_pos, slot_right_pos) && slot_mid_pos >= 0.0)
                                {
                                    slot_left_pos = (slot_right_pos = slot_mid_pos);
                                }
                                if (slot_left_pos >= 0.0 && slot_right_pos >= 0.0 && slot_right_pos < slot_left_pos)
                                {
                                    double swap = slot_right_pos;
                                    slot_right_pos = slot_left_pos;
                                    slot_left_pos = swap;
                                }
                                // Slot bands set no unit, so they keep SecondLengthScaleBand's
                                // default unit.
                                list.Add(new FTLib.FTComponent.SecondLengthScaleBand
                                {
                                    number = j,
                                    label = slot_text,
                                    left = slot_left_pos,
                                    right = slot_right_pos
                                });
                            }
                        }
                        else if (j > 6)
                        {
                            break;
                        }
                    }
                }
                catch
                {
                }
            }

            FTLib.FTComponent.SecondLengthScaleBand[] array = new FTLib.FTComponent.SecondLengthScaleBand[list.Count];
            list.CopyTo(array);
            // Parameter bands and slot bands are merged and then ordered by
            // ScaleBandCenterComparer.
            Array.Sort<FTLib.FTComponent.SecondLengthScaleBand>(array, new FTLib.FTComponent.ScaleBandCenterComparer());
            return array;
        }

        public int _f383b_()
        {
            // Counts the consecutive parameters label1, label2 and so on, and returns the last
            // index found. Example: label1, label2 and label4 give 2. A null _f3406_ throws to the
            // catch and yields 0.
            int result = 0;
            try
            {
                for (int i = 1; ; i++)
                {
                    string label_key = "label" + i.ToString();
                    if (this._f3406_.FindParameter(label_key) != null)
                    {
                        result = i;
                    }
                    else
                    {
                        break;
                    }
                }
                return result;
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Same range reading as _f3835_ but up to the counted number of labels and with FTUnitAngle
        /// units. Returns empty unless _f3895_ is set.
        /// </summary>
        public FTLib.FTComponent.ScaleBand[] _f383c_(bool mo_units)
        {
            List<FTLib.FTComponent.ScaleBand> list = new List<FTLib.FTComponent.ScaleBand>();
            // An unset _f3895_ yields an empty array.
            if (!this._f3895_)
            {
                return list.ToArray();
            }
            if (this._f3406_ != null)
            {
                // _f383b_ is called again on every loop test, so the bound is recounted on each
                // iteration.
                for (int i = 1; i <= this._f383b_(); i++)
                {
                    string label_key = "label" + i.ToString();
                    string label_text = this._f3406_.GetStringValue(label_key);
                    if (!string.IsNullOrEmpty(label_text))
                    {
                        string left_key = "x" + i.ToString() + "1";
                        string right_key = "x" + i.ToString() + "2";
                        double left = 0.0;
                        double right = 0.0;
                        // The default degree unit is always replaced, since a band is only added
                        // after the left parameter has been read.
                        FTLib.FTUnitAngle unit = FTLib.FTUnitAngle.Unit_deg;
                        FTLib.FTKB.FTClass.FTParameter left_param = this._f3406_.FindParameter(left_key);
                        if (left_param != null && left_param is FTLib.FTKB.FTClass.FTParameterReal)
                        {
                            if (mo_units)
                            {
                                left = ((FTLib.FTKB.FTClass.FTParameterReal)left_param).GetMoUnitValue();
                                unit = FTConvert.GetFTUnitAngle(left_param.MoUnit.GetUnitString());
                            }
                            else
                            {
                                left = ((FTLib.FTKB.FTClass.FTParameterReal)left_param).GetValue(left_param.unit.GetUnitString());
                                unit = FTConvert.GetFTUnitAngle(left_param.unit.GetUnitString());
                            }
                            FTLib.FTKB.FTClass.FTParameter right_param = this._f3406_.FindParameter(right_key);
                            if (right_param != null && right_param is FTLib.FTKB.FTClass.FTParameterReal)
                            {
                                // The right end is converted into the left end's angle unit before
                                // the two are ordered and stored.
                                right = ((FTLib.FTKB.FTClass.FTParameterReal)right_param).GetValue(FTConvert.GetUnitAngleStr(unit));
                                if (left >= 0.0 && right >= 0.0 && right < left)
                                {
                                    double swap = right;
                                    right = left;
                                    left = swap;
                                }
                                list.Add(new FTLib.FTComponent.ScaleBand
                                {
                                    number = i,
                                    label = label_text,
                                    left = left,
                                    right = right,
                                    unit = unit
                                });
                            }
                        }
                    }
                }
                return list.ToArray();
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds length bands from the label parameters, gated by _f3894_. It counts them with
        /// _f383b_ like _f383c_, reads no slots, and returns them in parameter order, unsorted.
        /// </summary>
        public FTLib.FTComponent.LengthScaleBand[] _f383d_(bool mo_units)
        {
            List<FTLib.FTComponent.LengthScaleBand> list = new List<FTLib.FTComponent.LengthScaleBand>();
            if (!this._f3894_)
            {
                return list.ToArray();
            }
            if (this._f3406_ != null)
            {
                for (int i = 1; i <= this._f383b_(); i++)
                {
                    string label_key = "label" + i.ToString();
                    string label_text = this._f3406_.GetStringValue(label_key);
                    if (!string.IsNullOrEmpty(label_text))
                    {
                        string left_key = "x" + i.ToString() + "1";
                        string right_key = "x" + i.ToString() + "2";
                        double left = 0.0;
                        double right = 0.0;
                        // The default millimetre unit is replaced whenever a band is added,
                        // because adding one requires a real left parameter.
                        FTLib.FTUnitLength unit_length = FTLib.FTUnitLength.Unit_mm;
                        FTLib.FTKB.FTClass.FTParameter left_param = this._f3406_.FindParameter(left_key);
                        if (left_param != null && left_param is FTLib.FTKB.FTClass.FTParameterReal)
                        {
                            if (mo_units)
                            {
                                left = ((FTLib.FTKB.FTClass.FTParameterReal)left_param).GetMoUnitValue();
                                unit_length = FTConvert.GetFTUnitLength(left_param.MoUnit.GetUnitString());
                            }
                            else
                            {
                                left = ((FTLib.FTKB.FTClass.FTParameterReal)left_param).GetValue(left_param.unit.GetUnitString());
                                unit_length = FTConvert.GetFTUnitLength(left_param.unit.GetUnitString());
                            }
                            FTLib.FTKB.FTClass.FTParameter right_param = this._f3406_.FindParameter(right_key);
                            if (right_param != null && right_param is FTLib.FTKB.FTClass.FTParameterReal)
                            {
                                // The right end is read in the left end's length unit, so both
                                // ends of a band share one unit.
                                right = ((FTLib.FTKB.FTClass.FTParameterReal)right_param).GetValue(FTConvert.GetUnitLengthStr(unit_length));
                                if (left >= 0.0 && right >= 0.0 && right < left)
                                {
                                    double swap = right;
                                    right = left;
                                    left = swap;
                                }
                                list.Add(new FTLib.FTComponent.LengthScaleBand
                                {
                                    number = i,
                                    label = label_text,
                                    left = left,
                                    right = right,
                                    unit = unit_length
                                });
                            }
                        }
                    }
                }
                return list.ToArray();
            }
            return list.ToArray();
        }

        public RectangleD _f383e_()
        {
            // Returns the bounding box of all connector origins, shifted by 5 in both X and Y. The
            // ±1000 seeds are replaced by the first connector. With no connectors the result is
            // (1005, 1005) with width and height -2000.
            double min_x = 1000.0;
            double min_y = 1000.0;
            double max_x = -1000.0;
            double max_y = -1000.0;
            foreach (FTLib.FTConnector connector in this.GetAllConnectors())
            {
                if (connector.Origin.X < min_x)
                {
                    min_x = connector.Origin.X;
                }
                if (connector.Origin.X > max_x)
                {
                    max_x = connector.Origin.X;
                }
                if (connector.Origin.Y < min_y)
                {
                    min_y = connector.Origin.Y;
                }
                if (connector.Origin.Y > max_y)
                {
                    max_y = connector.Origin.Y;
                }
            }
            RectangleD result = new RectangleD(min_x + 5.0, min_y + 5.0, max_x - min_x, max_y - min_y);
            return result;
        }

        public bool _f3890_(FTLib.FTComponent group)
        {
            try
            {
                // Walks up GroupParent and returns true when group is any ancestor. A top-level
                // component matches only a null group, so a null group returns true once the walk
                // reaches the top. Any exception returns false.
                bool is_top_level = this.GroupParent == null;
                return is_top_level ? (group == null) : ((object)this.GroupParent == (object)group || this.GroupParent._f3890_(group));
            }
            catch
            {
            }
            return false;
        }

        public FTLib.FTComponent _f3891_
        {
            get
            {
                return this._f388f_;
            }
            // The setter stores the value first. For classes whose name contains either of the two
            // marker substrings, it then sets the "location" parameter to 1 for a non-null value
            // and 0 for null. Failures there are ignored and the stored value is kept.
            set
            {
                this._f388f_ = value;
                try
                {
                    if (this._f3406_ != null && this._f3406_.MoName != null && (this._f3406_.MoName.Contains("Digital.Logo.Switch") || this._f3406_.MoName.Contains("Digital.Logo.OutputQ")))
                    {
                        this._f3406_.SetParameterValue("location", (value != null) ? 1 : 0);
                    }
                }
                catch
                {
                }
            }
        }

        public bool _f3892_
        {
            get
            {
                // True only when this component has a class name that starts with the
                // "ET.IO.MultiPin" prefix.
                return this._f3406_ != null && this._f3406_.MoName != null && this._f3406_.MoName.StartsWith("ET.IO.MultiPin");
            }
        }
    }
}
