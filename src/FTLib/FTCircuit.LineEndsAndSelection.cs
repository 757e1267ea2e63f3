using System;
using System.Collections.Generic;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Find the ends for a selected line
        /// </summary>
        /// <param name="line">Currently selected line</param>
        /// <param name="ident_width">Width of the currently selected ident</param>
        /// <param name="ident_height">Height of the currently selected ident</param>
        /// <param name="left_callout">Points for the callouts of horizontal alignment if any</param>
        /// <param name="right_callout">Points for the callouts of vertical alignment if any</param>
        /// <param name="grid_spacing">The grid changes must follow the grid</param>
        /// <param name="detect_dist">The max distance where connectors will be detected</param>
        /// <param name="ends_out_of_alignment">
        /// Indicates if the ends of the lines are out of alignment (helps during rubber band selection)
        /// </param>
        /// <param name="onGridMode">Used to determine the on grid mode to update the starting point</param>
        /// <returns>Returns true if anything is found</returns>
        public bool _f2ef0_(LineSegmentD line, ref double ident_width, ref double ident_height, out LineSegmentD[] left_callout, out LineSegmentD[] right_callout, double grid_spacing, double detect_dist, out bool ends_out_of_alignment, SnapModes onGridMode)
        {
            // Both outputs are set before the try block because any exception is swallowed below
            // and the method must still return with them assigned.
            left_callout = right_callout = null;

            // Track changes and detected alignment
            int changes = 0;

            try
            {
                List<FTConnector> connectors = new List<FTConnector>();
                double ref_dist = detect_dist;
                bool follow_grid = (onGridMode & SnapModes.Grid) == SnapModes.Grid;
                // If following the grid change detection distance to grid spacing
                if (follow_grid)
                    ref_dist = grid_spacing;
                // X and Y line adjustment and detection distances
                double x_dist = ref_dist;
                double y_dist = ref_dist;

                double grid_x_delta_line = 0;
                double grid_y_delta_line = 0;

                // If the line is vertical find connectors for the top or bottom of the line
                if (FTCompare.IsEqual(line.p1.X, line.p2.X))
                {
                    // Use a dictionary to prevent duplicates
                    Dictionary<double, double> top_edges = new Dictionary<double, double>();
                    Dictionary<double, double> bottom_edges = new Dictionary<double, double>();

                    // Set the reference
                    double reference = line.p1.X + ident_width - 5;

                    // Tallest and shortest
                    double top = Math.Min(line.p1.Y, line.p2.Y) - 5;
                    double bottom = Math.Max(line.p1.Y, line.p2.Y) - 5;

                    // Loop through the components and find the closest connector to move
                    foreach (FTComponent component in Components)
                    {
                        // A component inside a group takes its layer from the object returned by
                        // _f38b1_. Layers outside 0..255 are skipped. A null layer entry counts as
                        // visible, and only a non-null hidden layer is skipped.
                        int output_layer = component._f38b5_ ? component._f38b1_().GraphProps.layer : component.GraphProps.layer;
                        if (output_layer < 0 || output_layer > 255 ||
                            DrawingLayers.Layers[output_layer] != null && !DrawingLayers.Layers[output_layer].visible)
                            continue;

                        // If the component is just drawing annotation then skip it
                        if (component.ObjType == FTObject.ObjectType.NA)
                            continue;

                        // Get the distance from the reference
                        double dist;

                        // Get all the available connectors
                        foreach (FTConnector connector in component.GetAllConnectors(connectors))
                        {
                            // Get the distance from the reference
                            if ((dist = Math.Abs(connector.Origin.X - reference)) <= x_dist)
                                x_dist = dist;
                        }

                        // Get all the available connectors
                        foreach (FTConnector connector in component.GetAllConnectors(connectors))
                        {
                            // Check if there is an attached line
                            if (connector.line != null)
                            {
                                // Find the closest segment
                                foreach (LineSegmentD seg in connector.line)
                                {
                                    // Normalize the point
                                    seg.Offset(connector.Origin + new SizeD(5, 5));

                                    // If its vertical - only valid for vertical lines
                                    if (FTCompare.IsEqual(seg.p1.X, seg.p2.X))
                                    {
                                        // Only segments that this line reports for this X take
                                        // part, so a vertical run belonging to another line is not
                                        // matched.
                                        if (connector.line._f3480_(seg.p1.X))
                                        {
                                            // Restore
                                            seg.Offset(-5, -5);

                                            // Get the distance from the reference
                                            if ((dist = Math.Abs(seg.p1.X - reference)) <= x_dist)
                                                x_dist = dist;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // If on grid mode calculate how far off grid the line is
                    if ((onGridMode & SnapModes.Grid) == SnapModes.Grid)
                    {
                        if (grid_spacing > 0)
                        {
                            // Modulus the result and see how far away it is from the value that follows the grid
                            double offgrid = (reference + 5);
                            // This finds the nearest grid line. For example, reference + 5 = 103
                            // with spacing 10 rounds to 10, so on_grid = 3 and the line is moved
                            // by -3.
                            int offgrid_int = (int)Math.Round(offgrid / grid_spacing);
                            double on_grid = offgrid - (offgrid_int * grid_spacing);
                            double adjust;
                            // The grid is used only when it is strictly closer than the nearest
                            // connector or segment found so far. On a tie the connector wins.
                            if ((adjust = Math.Abs(on_grid)) < x_dist)
                            {
                                // Set the adjustments for modifying the line
                                changes++;
                                // Narrowing x_dist to the grid offset keeps connectors that are
                                // farther than the grid point out of the second pass.
                                x_dist = adjust;
                                grid_x_delta_line = -on_grid;
                            }
                        }
                    }


                    // Only if a connector was found
                    if (x_dist < ref_dist)
                    {
                        // This small slack keeps the exact nearest match inside the <= test, even
                        // after the 15-digit rounding used below.
                        x_dist += 1e-6;

                        // Loop through the components and find the closest connector to move
                        foreach (FTComponent component in Components)
                        {
                            int output_layer = component._f38b5_ ? component._f38b1_().GraphProps.layer : component.GraphProps.layer;
                            // This filter must stay identical to the first pass. Otherwise the
                            // measured nearest distance could come from a component that this pass
                            // no longer sees.
                            if (output_layer < 0 || output_layer > 255 ||
                                DrawingLayers.Layers[output_layer] != null && !DrawingLayers.Layers[output_layer].visible)
                                continue;

                            // If the component is just drawing annotation then skip it
                            if (component.ObjType == FTObject.ObjectType.NA)
                                continue;

                            // Get all the available connectors
                            foreach (FTConnector connector in component.GetAllConnectors(connectors))
                            {
                                // Get the distance from the reference
                                double dist = Math.Round(connector.Origin.X, 15);
                                if (Math.Abs(dist - reference) <= x_dist)
                                {
                                    // Set the delta
                                    grid_x_delta_line = dist - reference;

                                    // To get a bounding box we need to check both lists of values
                                    if (!top_edges.ContainsKey(dist) || connector.Origin.Y < top_edges[dist])
                                        top_edges[dist] = Math.Min(top, connector.Origin.Y);

                                    if (!bottom_edges.ContainsKey(dist) || connector.Origin.Y > bottom_edges[dist])
                                        bottom_edges[dist] = Math.Max(bottom, connector.Origin.Y);
                                }
                            }

                            // Get all the available connectors
                            foreach (FTConnector connector in component.GetAllConnectors(connectors))
                            {
                                // Check if there is an attached line
                                if (connector.line != null)
                                {
                                    double dist = Math.Round(connector.Origin.X, 15);
                                    double dist2 = Math.Round(connector.Origin.Y, 15);

                                    // Find the closest segment
                                    foreach (LineSegmentD seg in connector.line)
                                    {
                                        // Normalize the point
                                        seg.Offset(connector.Origin + new SizeD(5, 5));

                                        // If its vertical - only valid for vertical lines
                                        if (FTCompare.IsEqual(seg.p1.X, seg.p2.X))
                                        {
                                            if (connector.line._f3480_(seg.p1.X))
                                            {
                                                // Restore
                                                seg.Offset(-5, -5);

                                                // Get the distance from the reference
                                                dist = Math.Round(seg.p1.X, 15);
                                                if (Math.Abs(dist - reference) <= x_dist)
                                                {
                                                    // The bounding box for the point
                                                    double cur_top = Math.Min(seg.p1.Y, seg.p2.Y);
                                                    double cur_bottom = Math.Max(seg.p1.Y, seg.p2.Y);

                                                    // Set the delta
                                                    grid_x_delta_line = dist - reference;

                                                    // To get a bounding box we need to check both lists of values
                                                    if (!top_edges.ContainsKey(dist) || cur_top < top_edges[dist])
                                                        top_edges[dist] = Math.Min(top, cur_top);

                                                    if (!bottom_edges.ContainsKey(dist) || cur_bottom > bottom_edges[dist])
                                                        bottom_edges[dist] = Math.Max(bottom, cur_bottom);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Get the right callout
                        if (top_edges.Count > 0)
                        {
                            // There is one vertical guide for each distinct X. The +5 converts
                            // back to drawn centre coordinates.
                            right_callout = new LineSegmentD[top_edges.Count];
                            int i = 0;
                            foreach (double key in top_edges.Keys)
                            {
                                right_callout[i++] = new LineSegmentD(
                                    new PointD(key + 5, top_edges[key] + 5),
                                    new PointD(key + 5, bottom_edges[key] + 5)
                                    );
                            }
                        }

                        // Apply the displacement
                        ident_width += grid_x_delta_line;
                    }
                }

                // This is not an else-if. A zero-length line passes both tests and gets snapped on
                // both axes.
                if (FTCompare.IsEqual(line.p1.Y, line.p2.Y))
                {
                    // Use a dictionary to prevent duplicates
                    Dictionary<double, double> left_edges = new Dictionary<double, double>();
                    Dictionary<double, double> right_edges = new Dictionary<double, double>();

                    // Set the reference
                    double reference = line.p1.Y + ident_height - 5;

                    // Leftmost and rightmost
                    double left = Math.Min(line.p1.X, line.p2.X) - 5;
                    double right = Math.Max(line.p1.X, line.p2.X) - 5;

                    // Loop through the components and find the closest connector to move
                    foreach (FTComponent component in Components)
                    {
                        int output_layer = component._f38b5_ ? component._f38b1_().GraphProps.layer : component.GraphProps.layer;
                        if (output_layer < 0 || output_layer > 255 ||
                            DrawingLayers.Layers[output_layer] != null && !DrawingLayers.Layers[output_layer].visible)
                            continue;

                        // If the component is just drawing annotation then skip it
                        if (component.ObjType == FTObject.ObjectType.NA)
                            continue;

                        // Get the distance from the reference
                        double dist;

                        // Get all the available connectors
                        foreach (FTConnector connector in component.GetAllConnectors(connectors))
                        {
                            // Get the distance from the reference
                            if ((dist = Math.Abs(connector.Origin.Y - reference)) <= y_dist)
                                y_dist = dist;
                        }

                        // Get all the available connectors
                        foreach (FTConnector connector in component.GetAllConnectors(connectors))
                        {
                            // Check if there is an attached line
                            if (connector.line != null)
                            {
                                // Find the closest segment
                                foreach (LineSegmentD seg in connector.line)
                                {
                                    // Normalize the point
                                    seg.Offset(connector.Origin + new SizeD(5, 5));

                                    // If its horizontal - only valid for horizontal lines
                                    if (FTCompare.IsEqual(seg.p1.Y, seg.p2.Y))
                                    {
                                        if (connector.line._f3481_(seg.p1.Y))
                                        {
                                            // Restore
                                            seg.Offset(-5, -5);

                                            // Get the distance from the reference
                                            if ((dist = Math.Abs(seg.p1.Y - reference)) <= y_dist)
                                                y_dist = dist;
                                        }

                                    }
                                }
                            }
                        }
                    }


                    // If on grid mode calculate how far off grid the line is
                    if ((onGridMode & SnapModes.Grid) == SnapModes.Grid)
                    {
                        if (grid_spacing > 0)
                        {
                            // Modulus the result and see how far away it is from the value that follows the grid
                            double offgrid = (reference + 5);
                            // This is the same rounding as the vertical case, applied to Y. For
                            // example, 47 with spacing 10 gives on_grid = -3 and a delta of +3.
                            int offgrid_int = (int)Math.Round(offgrid / grid_spacing);
                            double on_grid = offgrid - (offgrid_int * grid_spacing);
                            double adjust;
                            // The grid replaces the nearest connector only when strictly closer.
                            if ((adjust = Math.Abs(on_grid)) < y_dist)
                            {
                                // Set the adjustments for modifying the line
                                changes++;
                                y_dist = adjust;
                                grid_y_delta_line = -on_grid;
                            }
                        }
                    }


                    // Only if a connector was found
                    if (y_dist < ref_dist)
                    {
                        // This is slack for the <= comparisons after rounding. It matches the
                        // vertical branch.
                        y_dist += 1e-6;

                        // Loop through the components and find the closest connector to move
                        foreach (FTComponent component in Components)
                        {
                            int output_layer = component._f38b5_ ? component._f38b1_().GraphProps.layer : component.GraphProps.layer;
                            if (output_layer < 0 || output_layer > 255 ||
                                DrawingLayers.Layers[output_layer] != null && !DrawingLayers.Layers[output_layer].visible)
                                continue;

                            // If the component is just drawing annotation then skip it
                            if (component.ObjType == FTObject.ObjectType.NA)
                                continue;

                            // Get all the available connectors
                            foreach (FTConnector connector in component.GetAllConnectors(connectors))
                            {
                                // Get the distance from the reference
                                double dist = Math.Round(connector.Origin.Y, 15);
                                if (Math.Abs(dist - reference) <= y_dist)
                                {
                                    // Set the delta
                                    grid_y_delta_line = dist - reference;

                                    // To get a bounding box we need to check both lists of values
                                    if (!left_edges.ContainsKey(dist) || connector.Origin.X < left_edges[dist])
                                        left_edges[dist] = Math.Min(left, connector.Origin.X);

                                    if (!right_edges.ContainsKey(dist) || connector.Origin.X > right_edges[dist])
                                        right_edges[dist] = Math.Max(right, connector.Origin.X);
                                }
                            }

                            // Get all the available connectors
                            foreach (FTConnector connector in component.GetAllConnectors(connectors))
                            {
                                // Check if there is an attached line
                                if (connector.line != null)
                                {
                                    double dist = Math.Round(connector.Origin.X, 15);
                                    double dist2 = Math.Round(connector.Origin.Y, 15);

                                    // Find the closest segment
                                    foreach (LineSegmentD seg in connector.line)
                                    {
                                        // Normalize the point
                                        seg.Offset(connector.Origin + new SizeD(5, 5));

                                        // If its horizontal - only valid for horizontal lines
                                        if (FTCompare.IsEqual(seg.p1.Y, seg.p2.Y))
                                        {
                                            if (connector.line._f3481_(seg.p1.Y))
                                            {
                                                // Restore
                                                seg.Offset(-5, -5);

                                                // Get the distance from the reference
                                                dist2 = Math.Round(seg.p1.Y, 15);
                                                if (Math.Abs(dist2 - reference) <= y_dist)
                                                {
                                                    // Bounding box of the line
                                                    double cur_left = Math.Min(seg.p1.X, seg.p2.X);
                                                    double cur_right = Math.Max(seg.p1.X, seg.p2.X);

                                                    // Set the delta
                                                    grid_y_delta_line = dist2 - reference;

                                                    // To get a bounding box we need to check both lists of values
                                                    if (!left_edges.ContainsKey(dist2) || cur_left < left_edges[dist2])
                                                        left_edges[dist2] = Math.Min(left, cur_left);

                                                    if (!right_edges.ContainsKey(dist2) || cur_right > right_edges[dist2])
                                                        right_edges[dist2] = Math.Max(right, cur_right);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Get the left callout
                        if (left_edges.Count > 0)
                        {
                            // The horizontal guides are stored in left_callout, one per distinct
                            // Y, shifted by +5 back to drawn centres.
                            left_callout = new LineSegmentD[left_edges.Count];
                            int i = 0;
                            foreach (double key in left_edges.Keys)
                            {
                                // left_edges and right_edges always receive the same keys, so the
                                // lookup on right_edges cannot miss.
                                left_callout[i++] = new LineSegmentD(
                                    new PointD(left_edges[key] + 5, key + 5),
                                    new PointD(right_edges[key] + 5, key + 5)
                                    );
                            }
                        }

                        // Apply the displacement
                        ident_height += grid_y_delta_line;
                    }
                }
            }
            catch
            {
            }

            // Indicate if all the sides are align
            ends_out_of_alignment = changes > 1;

            // A guide or any grid adjustment counts as a hit.
            return left_callout != null || right_callout != null || changes > 0;
        }

        /// <summary>
        /// Perform point input hit testing for an empty ident
        /// </summary>
        /// <param name="x">The X coordinate in the zoomed space</param>
        /// <param name="y">The Y coordinate in the zoomed space</param>      
        /// <param name="zoom">Zoom ratio used to apply "zoomless transform"</param>
        /// <param name="ident_width">Width of the currently selected ident</param>
        /// <param name="ident_height">Height of the currently selected ident</param>
        /// <param name="left_callout">Points for the callouts of horizontal alignment if any</param>
        /// <param name="right_callout">Points for the callouts of vertical alignment if any</param>
        /// <param name="grid_spacing">The grid changes must follow the grid</param>
        /// <param name="detect_dist">The max distance where connectors will be detected</param>
        /// <param name="ends_out_of_alignment">
        /// Indicates if the ends of the lines are out of alignment (helps during rubber band selection)
        /// </param>
        /// <param name="onGridMode">Used to determine the on grid mode to update the starting point</param>
        /// <param name="parent_id">ID passed on to the hit testing of the components</param>
        /// <param name="points">Optional points passed on to the hit testing of the components</param>
        /// <returns>Returns true if anything is found</returns>
        public bool _f2ef0_(double x, double y, double zoom, ref double ident_width, ref double ident_height, out LineSegmentD[] left_callout, out LineSegmentD[] right_callout, double grid_spacing, double detect_dist, out bool ends_out_of_alignment, SnapModes onGridMode, long parent_id, List<PointD> points = null)
        {
            // Get zoomless point
            PointD reference = new PointD(x / zoom, y / zoom);

            // Find height and width values
            FTComponent dummy = new FTComponent(FTObject.ObjectType.NA);
            dummy.GraphProps.AddLayer("default");

            dummy.GraphProps.Layers[0]._f36d1_ = new FTConnector[1];
            dummy.GraphProps.Layers[0]._f36d1_[0] = new FTConnector(FTObject.Domain.NA);
            dummy.GraphProps.Layers[0]._f36d1_[0].component = dummy;
            dummy.GraphProps.Layers[0]._f36d1_[0].layer = dummy.GraphProps.Layers[0];
            dummy.GraphProps.Layers[0]._f36d1_[0].GraphProps._f3997_ = new PointD(0, 0);
            dummy.GraphProps.Layers[0]._f36d1_[0].GraphProps.extent = new SizeD(10, 10);

            dummy.GraphProps.origin = reference;
            // The 12x12 box is centred on the point. With a reference of (50, 50), the origin
            // becomes (44, 44).
            dummy.GraphProps.extent = new SizeD(12, 12);
            dummy.GraphProps.origin.Offset(-dummy.GraphProps.extent.Width / 2, -dummy.GraphProps.extent.Height / 2);

            // The current and the saved origin and extent are set alike, so either one gives the
            // same position.
            dummy.GraphProps.originBeforeMove = dummy.GraphProps.origin;
            dummy.GraphProps.extentBeforeMove = dummy.GraphProps.extent;

            dummy.GraphProps.scaleXBeforeMove = dummy.GraphProps.scale_x;
            dummy.GraphProps.scaleYBeforeMove = dummy.GraphProps.scale_y;

            // Pass a dummy component
            List<FTComponent> dummies = new List<FTComponent>(1);
            dummies.Add(dummy);

            // Let the closest function do the hit testing
            bool result = this.FindConnectivity(dummies, ref ident_width, ref ident_height, out left_callout, out right_callout,
                grid_spacing, detect_dist, out ends_out_of_alignment, onGridMode, parent_id, points);

            // Remove the fractional part beyond four decimals of the zoomless position
            ident_width = ident_width - (((x / zoom) * 10000) - (int)((x / zoom) * 10000)) / 10000;
            ident_height = ident_height - (((y / zoom) * 10000) - (int)((y / zoom) * 10000)) / 10000;

            return result;
        }

        /// <summary>
        /// Backup the circuit 
        /// </summary>
        /// <param name="deep_copy">ID's or an actual clone</param>
        public void BackupForUndo(bool deep_copy)
        {
            try
            {
                // Do not push a value to the stack unless the state is none
                if (_f2d21_ != _f2d20_.None)
                    return;

                // Clone the circuit current state
                pending_undo_data = new PendingUndoData(this.Clone(deep_copy, false, true),
                    this._fea7_, this._f2e3b_, this._f2d07_, this._f2d08_);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Backup the circuit without a deep copy
        /// </summary>
        public void BackupForUndo()
        {
            // A shallow copy stores IDs rather than a full clone.
            this.BackupForUndo(false);
        }

        /// <summary>
        /// Clears the graphic flags of the components, their connectors and lines
        /// </summary>
        /// <param name="comps">the comps to unmark</param>
        /// <param name="keep_animated">whether or not to keep the animated highlight</param>
        public static void _f2f06_(ComponentList<FTComponent> comps, bool keep_animated = true)
        {
            List<FTConnector> connectors = new List<FTConnector>();

            // Clear the flags of every component
            foreach (FTComponent component in comps)
            {
                // Keep the animated highlight
                if (keep_animated &&
                    component.GraphProps.IsCompiled(FTComponent.ComponentGraphics.StateFlags.AnimatedHighlighted))
                {
                    // Ensure no conflicting flags
                    component.GraphProps.ResetCompiled();
                    // All flags are cleared first and the animated highlight is then set again, so
                    // it is the only flag that survives.
                    component.GraphProps.SetCompiled(FTComponent.ComponentGraphics.StateFlags.AnimatedHighlighted);
                }
                else
                {
                    // Ensure no conflicting flags
                    component.GraphProps.ResetCompiled();
                }

                // Get all the available connectors
                foreach (FTConnector connector in component.GetAllConnectors(connectors))
                {
                    // Check if there is an attached line
                    if (connector.line != null)
                    {
                        // Keep the animated highlight
                        if (keep_animated &&
                            connector.line.GraphProps.HasState(FTLine.LineGraphics.StateFlags.AnimatedHighlighted))
                        {
                            // Ensure no conflicting flags
                            connector.line.GraphProps._f3465_();
                            // Lines get the same keep-only-animated treatment as components. A
                            // line shared by two connectors is visited once from each side, which
                            // is harmless.
                            connector.line.GraphProps.SetState(FTLine.LineGraphics.StateFlags.AnimatedHighlighted);
                        }
                        else
                        {
                            // Ensure no conflicting flags
                            connector.line.GraphProps._f3465_();
                        }
                    }

                    // Keep the animated highlight
                    if (keep_animated &&
                        connector.GraphProps.HasState(FTConnector.ConnectorGraphics.StateFlags.AnimatedHighlighted))
                    {
                        // Ensure no conflicting flags
                        connector.GraphProps._f3465_();
                        connector.GraphProps.SetState(FTConnector.ConnectorGraphics.StateFlags.AnimatedHighlighted);
                    }
                    else
                    {
                        // Ensure no conflicting flags
                        connector.GraphProps._f3465_();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the graphic flags of all components
        /// </summary>
        /// <param name="keep_animated">whether or not to keep the animated highlight</param>
        public void _f2f06_(bool keep_animated = true)
        {
            // With no list given, this acts on every component in the circuit.
            _f2f06_(this.Components, keep_animated);
        }

        /// <summary>
        /// Clear the selection state of all components
        /// </summary>
        public void _f2f07_()
        {
            foreach (FTComponent component in Components)
                // Unselect the object
                component.GraphProps.SaveBeforeMove();
        }

        /// <summary>
        /// Fill the selection state - select all cmponents
        /// </summary>
        public void _f2f08_()
        {
            foreach (FTComponent component in Components)
                // Select the object
                component.GraphProps.RestoreBeforeMove();
        }

        /// <summary>
        /// Given a line, create an END component to cap off the end
        /// </summary>
        /// <param name="l">The line to cap</param>
        /// <param name="connector">The connector to connect to</param>
        /// <param name="parent_id">ID of the component looked up for the new END</param>
        /// <returns>The END component that caps the line</returns>
        public FTComponent _f2f09_(FTLine l, FTConnector connector, long parent_id)
        {
            try
            {
                // The point array to work with
                int num_pts = l.GraphProps.point.Count;
                // The line must have at least two points. With fewer, the exception is swallowed
                // and null is returned.
                PointD pts_0 = l.Point(num_pts - 2);
                PointD pts_1 = l.Point(num_pts - 1);

                // Drop a duplicated last point
                if (FTCompare.IsEqual(pts_0, pts_1) && num_pts > 2)
                {
                    // Remove the extra point (and reference the line again)
                    l.GraphProps.point.RemoveAt(num_pts - 1);
                    num_pts = l.GraphProps.point.Count;
                    pts_0 = l.Point(num_pts - 2); // second to last
                    pts_1 = l.Point(num_pts - 1); // last
                }

                // Create an end component
                FTComponent end = new FTComponent(FTObject.ObjectType.LineEnd, FindComponent(parent_id), true);

                // Add the component to the child collection
                this.Components.Add(end);

                // Same location position on X axis?
                if (Math.Abs(pts_0.X - pts_1.X) < 1)
                {
                    if (pts_1.Y < pts_0.Y)
                    {
                        // Up arrow
                        end.GraphProps.rotation = 180.0;
                    }

                    else
                    {
                        // Down arrow
                        end.GraphProps.rotation = 0.0;

                    }
                    // Position the component
                    end.GraphProps.origin = new PointD(connector.Origin.X + pts_0.X - 1, connector.Origin.Y + pts_1.Y - 1);
                }
                // Same location position on Y axis
                else if (Math.Abs(pts_0.Y - pts_1.Y) < 1)
                {
                    // Position the component

                    end.GraphProps.origin = new PointD(connector.Origin.X + pts_1.X - 1, connector.Origin.Y + pts_0.Y - 1);

                    if (pts_1.X < pts_0.X)
                    {
                        //Left Arrow
                        end.GraphProps.rotation = 270.0;
                    }
                    else
                    {
                        // Right Arrow
                        end.GraphProps.rotation = 90.0;
                    }
                }
                // Extend the line to the END
                l.GraphProps.point.Add(new PointD(end.GraphProps.origin.X - connector.Origin.X + 1, end.GraphProps.origin.Y - connector.Origin.Y + 1));

                // Arbitrary values for the END
                end.GraphProps.extent = new SizeD(12, 12);

                // Create the connectors for the END
                FTConnector start = new FTConnector(connector.domain);
                FTConnector final = new FTConnector(connector.domain);

                // Set the END layer
                if (end.GraphProps.Layers.Length < 1)
                {
                    end.GraphProps.AddLayer("connectors");
                }

                // Create the connections for this END
                end.AddConnector(end.GraphProps.Layers[0], start);
                end.AddConnector(end.GraphProps.Layers[0], final);

                // Map the connectors
                if (this._f12fb_ != null)
                {
                    start._f2d74_ = this._f2e78_(connector.domain, 0);
                    final._f2d74_ = this._f2e78_(connector.domain, 1);
                }
                start.GraphProps._f3997_ = final.GraphProps._f3997_ = new PointD(0, 0);
                start.GraphProps.extent = final.GraphProps.extent = new SizeD(10, 10);

                // The link is set on both sides. Only the start connector is joined, and the final
                // connector is left open.
                start.connection = connector;
                connector.connection = start;

                // Result
                return end;
            }
            catch
            {
            }
            // Null means the cap could not be built, and the caller must check for it.
            return null;
        }

        /// <summary>
        /// Delete a selection of components
        /// </summary>
        /// <param name="combine_tri_lines">Use the line cleanup algorithm on deletion</param>
        /// <param name="keep_lines">
        /// Keep the connected lines of the deleted components by capping them with END components
        /// </param>
        /// <param name="include_logo_box_comps">Not used</param>
        /// <returns>List of components selected</returns>
        public ComponentList<FTComponent> _f2f0a_(bool combine_tri_lines, bool keep_lines, bool include_logo_box_comps)
        {
            // Obtain the highlights
            ComponentList<FTComponent> goners = this.SelectedVisibleComponents();

            // Nothing to free
            if (goners.Count < 1)
                return null;

            List<FTConnector> connectors = new List<FTConnector>();

            // Setup a hash for speed
            Dictionary<FTObject, long> fast_ids = new Dictionary<FTObject, long>();

            // Collect every object that is removed
            foreach (FTComponent component in goners)
            {
                fast_ids[component] = component.ID;

                foreach (FTConnector connector in component.GetAllConnectors(connectors))
                {
                    fast_ids[connector] = connector.ID;

                    if (connector.line != null)
                        fast_ids[connector.line] = connector.line.ID;
                }
            }

            // Keep the lines of the deleted components in place
            try
            {
                if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
                {
                    if (keep_lines && FTLib.Options.ProgramOptions.KeepLinesOnDeleteComponentV7.Value)
                    {
                        // If the user is deleting a component the connections need to be removed
                        foreach (FTComponent component in goners)
                        {
                            // Only regular components
                            if (component.ObjType != FTObject.ObjectType.Component)
                                continue;

                            // Get existing connectors
                            List<FTConnector> all_connectors = component.GetConnectedConnectors();

                            // Remove the endpoints that are connected to this component
                            foreach (FTConnector c in all_connectors)
                            {
                                // Get the END connections
                                FTConnector final = c.connection;

                                // Are the endpoints even being removed as well
                                if (fast_ids.ContainsKey(final.component))
                                    continue;

                                // Get the lines from both ends
                                FTLine line = c.line;

                                // Move the line over to the other connector
                                if (line != null)
                                {
                                    // Create the points for the line
                                    List<PointD> coords = new List<PointD>();
                                    // The points are walked in reverse because the line is now
                                    // owned from the far end. Each point is made relative to that
                                    // connector's centre.
                                    for (int i = line._f3473_ - 1; i >= 0; i--)
                                    {
                                        // Get the transformed point
                                        PointD transformed = line._f347d_(i);
                                        // Make the point relative to the other connector
                                        coords.Add(transformed - final.Center);
                                    }

                                    line.GraphProps.point = coords;

                                    // Connect these
                                    line.connector = final;
                                    final.line = line;

                                    // Disconnect the outgoing line to the END
                                    c.line = null;
                                }
                                else
                                    line = final.line;

                                // If there is something to work with bring the END back
                                if (line != null)
                                {
                                    // A parent id of -1 is passed for the cap.
                                    FTComponent new_end = this._f2f09_(line, final, -1);
                                    if (new_end != null)
                                    {
                                        // Drop the connection
                                        c.connection = null;

                                        // Highlight this one
                                        new_end.SelectObject();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Search selection for triple lines
            if (combine_tri_lines)
            {
                // Coordinates
                foreach (FTComponent component in goners)
                {
                    try
                    {
                        // Find horizontal tris
                        for (int i = 0; i < 2; i++)
                        {
                            // Get the selected connectors
                            List<FTConnector> selected = component.GetConnectedConnectors();

                            // Find connectors on the same line
                            Dictionary<int, List<FTConnector>> same_coord = new Dictionary<int, List<FTConnector>>();
                            foreach (FTConnector ref_connect in selected)
                            {
                                double coordinate = (i != 0 ? ref_connect.Center.Y : ref_connect.Center.X);
                                // Rounding to whole units lets connectors that are not exactly
                                // level share a key.
                                int rounded = (int)Math.Round(coordinate);

                                // New hash table entry
                                if (!same_coord.ContainsKey(rounded))
                                    same_coord[rounded] = new List<FTConnector>(2 /* Start with two objects*/);

                                // Add it
                                same_coord[rounded].Add(ref_connect);
                            }

                            // Verify only 2 items per list
                            foreach (List<FTConnector> conn in same_coord.Values)
                            {
                                // Exactly two connectors on one coordinate are treated as a
                                // pass-through pair that can be joined once the component is
                                // removed.
                                if (conn.Count == 2)
                                {
                                    if (conn != null &&
                                        conn.Count == 2)
                                    {
                                        FTConnector start = conn[0];
                                        FTConnector final = conn[1];

                                        // Apply to a wire
                                        try
                                        {
                                            // Skip when only both connected components are instruments
                                            if (component.ObjType == FTObject.ObjectType._e159_ ||
                                                start.connection.component.ObjType != FTObject.ObjectType._e159_ ||
                                                final.connection.component.ObjType != FTObject.ObjectType._e159_)
                                            {
                                                // A ref component
                                                if (!fast_ids.ContainsKey(start.connection.component) &&
                                                    !fast_ids.ContainsKey(final.connection.component))
                                                {
                                                    // Two ends on the same component are not joined,
                                                    // since that would make a loop.
                                                    if (!ReferenceEquals(start.connection.component, final.connection.component))
                                                        component._f324c_(start, final);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }


            // Delete all the components
            foreach (FTComponent component in goners)
            {
                // If the component is lost its reference, then remove it
                if (component.label_component != null && !fast_ids.ContainsKey(component.label_component))
                    component.label_component = null;

                // If the component is lost its reference, then remove it
                if (component.parent_object != null && !fast_ids.ContainsKey(component.parent_object))
                    component.parent_object = null;

                // Get all the available connectors
                foreach (FTConnector connector in component.GetAllConnectors(connectors))
                {
                    // If the connector is lost its reference, then remove it
                    if (connector.label_component != null && !fast_ids.ContainsKey(connector.label_component))
                        connector.label_component = null;

                    // Check if there is an attached line
                    if (connector.connection != null)
                    {
                        // Is the connected component removed as well
                        bool not_found = fast_ids.ContainsKey(connector.connection.component);

                        if (not_found)
                        {
                            // Determine the references
                            FTLine c_line = connector.line;

                            if (c_line == null)
                                c_line = connector.connection.line;

                            // Was there a line
                            if (c_line != null)
                            {
                                // Find the layer within the drawing document
                                int output_layer = c_line.GraphProps.layer;
                                // When the line sits on an invalid or hidden layer, the link is
                                // broken even though the far side is deleted too.
                                if (output_layer < 0 || output_layer > 255 ||
                                    DrawingLayers.Layers[output_layer] != null && !DrawingLayers.Layers[output_layer].visible)
                                {
                                    // Layer is invalid or hidden
                                    not_found = false;
                                }
                            }

                            // Fast test
                            if (c_line != null)
                            {

                                // If the line is lost it reference then set to NULL
                                if (c_line.label_component != null && !fast_ids.ContainsKey(c_line.label_component))
                                    c_line.label_component = null;

                                // Check if there is an attribute
                                foreach (FTComponent.ComponentAttribute attr in c_line._f344f_)
                                {
                                    // If the connector is lost its reference, then remove it
                                    if (attr.text_component != null && !fast_ids.ContainsKey(attr.text_component))
                                        attr.text_component = null;
                                }
                            }
                        }

                        // Drop the other references
                        if (!not_found)
                        {
                            try
                            {
                                // Hide connectors mapped to GC_T_A
                                if (connector.component._f34ff_ && connector.MoGateMapping == "GC_T_A")
                                    connector.GraphProps.visible = false;
                                // Hide connectors mapped to GC_T_A
                                if (connector.connection.component._f34ff_ && connector.connection.MoGateMapping == "GC_T_A")
                                    connector.connection.GraphProps.visible = false;
                            }
                            catch
                            {
                            }

                            // Drop the line and the connection on both ends
                            if (connector.line != null)
                                connector.line = null;
                            else if (connector.connection.line != null)
                                connector.connection.line = null;

                            // The partner's back link is cleared first, while connector.connection
                            // still points to it.
                            connector.connection.connection = null;
                            connector.connection = null;
                        }
                    }
                    else
                        // Kill the lose end
                        if (connector.line != null)
                        connector.line = null;
                }

                // Check if there is an attribute
                foreach (FTComponent.ComponentAttribute attr in component._f344f_)
                {
                    // If the connector is lost its reference, then remove it
                    if (attr.text_component != null && !fast_ids.ContainsKey(attr.text_component))
                        attr.text_component = null;
                }
            }

            // The deleted components are returned with their internal links intact. The caller
            // removes them from the circuit.
            return goners;
        }

        /// <summary>
        /// Clear out the state variables without reseting on the entire program
        /// </summary>
        public void _ff36_()
        {
            List<FTConnector> connectors = new List<FTConnector>();

            foreach (FTComponent component in Components)
            {
                // Set the selection state
                component.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Normal;

                // Reset all the connectors
                foreach (FTConnector connector in component.GetAllConnectors(connectors))
                {
                    // Set the connection state
                    connector.GraphProps.state = FTConnector.ConnectorGraphics.State.Normal;

                    // Reset the attached line
                    if (connector.line != null)
                    {
                        // Set the connection state
                        connector.line.GraphProps.state = FTLine.LineGraphics.State.Normal;
                        // The value -1 marks the line as having no pending segment state after the
                        // reset.
                        connector.line.GraphProps._f196c_ = -1;
                    }
                }
            }
        }
    }
}
