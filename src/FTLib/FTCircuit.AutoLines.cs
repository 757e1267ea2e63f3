/*
 * Draws automatic connection lines between aligned connectors and refreshes the line marks and
 * link data that the circuit's components keep. _f1039_ groups connectors into columns and rows.
 * It pairs neighbours where only one of the two components is selected, and it rejects any pair
 * whose corridor runs through another component's rectangle. It connects the candidates only when
 * there are between one and four of them. The static methods each take a component list and return
 * that same list, whether they finish, stop on cancellation or hit an exception. They set the
 * shared _f251_ flag and component.changed when they write new data. _f301b_ creates and flags the
 * _f346d_ holders on lines, and _f3023_ drops candidate links whose lines carry such a holder.
 * _f3023_ and _f3026_ look up an object in _f1c6e_ by its ID and look up that object's circuit by
 * the negated ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Builds a new ComponentList, adds nothing to it here, and returns whatever its ToArray
        /// gives.
        /// </summary>
        public FTComponent[] _f301d_ () {
            FTCircuit.ComponentList<FTComponent> _local2 = new FTCircuit.ComponentList<FTComponent> ();
            return ( _local2 ).ToArray ();
        }

        /// <summary>
        /// Same body as _f301d_: a freshly created ComponentList with nothing added, turned into an
        /// array.
        /// </summary>
        public FTComponent[] _f301e_ () {
            FTCircuit.ComponentList<FTComponent> _local2 = new FTCircuit.ComponentList<FTComponent> ();
            return ( _local2 ).ToArray ();
        }

        /// <summary>
        /// Each flag pair switches one domain on for vertical (_ver) or horizontal (_hor) pairing,
        /// and the el flags cover both Electric and ElectricSinglePole. Returns null when no
        /// component supplies an obstacle rectangle. Otherwise it returns the lines actually
        /// created, which is empty when five or more candidates were found or when an exception
        /// stopped the search before the connect step.
        /// </summary>
        public FTLine[] _f1039_ (bool pneu_hor, bool pneu_ver, bool el_hor, bool el_ver, bool hyd_hor, bool hyd_ver, bool digi_hor, bool digi_ver, bool gr_hor, bool gr_ver) {
            // Candidates are only collected during both scans and connected at the end. An
            // exception during a scan therefore leaves the circuit without any new line.
            List<ConnectionPath> lines_to_connect = new List<ConnectionPath> ();
            List<FTLine> lines_connected = new List<FTLine> ();
            try {
            // Obstacles come from components that have _f38d5_ set and that either are not of type
            // _e15b_ or have _f38a6_ set.
            List<RectangleD> inner_margins = new List<RectangleD> ();
            foreach ( FTComponent comp in Components ) {
                if ( comp.ObjType != FTObject.ObjectType._e15b_ || comp._f38a6_ ) {
                    if ( comp._f38d5_ ) {
                        RectangleD inner_margin = comp.GraphProps._f357e_ ();
                        // Each rectangle shrinks by 2 on every side, so a 40 by 30 box becomes 36
                        // by 26. A corridor passing within 2 units of the outline is not counted
                        // as a hit.
                        inner_margin.Inflate ( -2, -2 );
                        inner_margins.Add ( inner_margin );
                    }
                }
            }
            // Both sorted lists below read element 0 to compute middle, so they need at least one
            // rectangle. This is the only early return, and it yields null rather than an empty
            // array.
            if ( inner_margins.Count < 1 ) {
                return null;
            }
            // The tested corridor starts cable_length after the first connector and ends
            // cable_length before the second. The short stubs next to the two components are never
            // checked against obstacles.
            double cable_length = 10;
            if ( pneu_ver || el_ver || hyd_ver || digi_ver || gr_ver ) {
                // Columns are keyed by the rounded X, so connectors at 99.6 and 100.4 both fall
                // into column 100 and can be paired. The capacity of five per component only sizes
                // the dictionary.
                Dictionary<int,List<FTConnector>> xsorter = new Dictionary<int,List<FTConnector>> ( Components.Count * 5 );
                foreach ( FTComponent comp in Components ) {
                    // Only connectors returned by GetFlaggedConnectors and belonging to an enabled
                    // domain enter a column.
                    foreach ( FTConnector con in comp.GetFlaggedConnectors () ) {
                        if ( ( pneu_ver && con.domain == FTObject.Domain.Pneumatic ) || ( el_ver && con.domain == FTObject.Domain.Electric ) || ( el_ver && con.domain == FTObject.Domain.ElectricSinglePole ) || ( hyd_ver && con.domain == FTObject.Domain.Hydraulic ) || ( digi_ver && con.domain == FTObject.Domain.Digital ) || ( gr_ver && con.domain == FTObject.Domain.Grafcet ) ) {
                            PointD center = con.Center;
                            int x = (int) Math.Round ( center.X );
                            if ( !xsorter.ContainsKey ( x ) ) {
                                xsorter.Add ( x, new List<FTConnector> () );
                            }
                            xsorter[x].Add ( con );
                        }
                    }
                }
                {
                List<RectangleD> xmin = new List<RectangleD> ( inner_margins );
                List<RectangleD> xmax = new List<RectangleD> ( inner_margins );
                // xmin is ordered by LeftComparer and xmax by RightComparer. The early break in
                // the scan below depends on these orders matching the Left and Right tests.
                xmin.Sort ( new LeftComparer () );
                xmax.Sort ( new RightComparer () );
                    // Columns left of middle are checked against xmin and the rest against xmax.
                    // Each scan therefore starts from the side of the drawing nearer to the
                    // column.
                    int middle = (int) ( ( xmin[0].Left + xmax[0].Right ) / 2 );
                    foreach ( int x in xsorter.Keys ) {
                        List<FTConnector> col = xsorter[x];
                        // After ConnectorYComparer sorts the column, only neighbouring connectors are paired.
                        // A line never skips over a connector that lies between two others.
                        col.Sort ( new ConnectorYComparer () );
                        for ( int n = 1; n < col.Count; n++ ) {
                            FTConnector con1 = col[n - 1];
                            FTConnector con2 = col[n];
                            // A domain mismatch blocks the pair only while the StrictConnections
                            // option is on.
                            if ( con1.domain != con2.domain && FTLib.Options.ProgramOptions.StrictConnections.Value ) {
                                continue;
                            }
                            // Both components must have the same _f3891_ value.
                            if ( con1.component._f3891_ != con2.component._f3891_ ) {
                                continue;
                            }
                            // Together with the next test, this keeps only pairs where exactly one
                            // component is selected. Pairs with neither or both selected are
                            // skipped.
                            if ( con1.component.GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected && con2.component.GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected ) {
                                continue;
                            }
                            if ( con1.component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected && con2.component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected ) {
                                continue;
                            }
                            // A pair is skipped when either connector is already connected, when
                            // both connectors belong to one component, or when AreConnected
                            // reports the two components as already joined.
                            if ( con1.connection != null || con2.connection != null || con1.component == con2.component || AreConnected ( con1.component, con2.component ) ) {
                                continue;
                            }
                            // Two components that are both of type _e159_ are never joined.
                            if ( con1.component.ObjType == FTObject.ObjectType._e159_ && con2.component.ObjType == FTObject.ObjectType._e159_ ) {
                                continue;
                            }
                            FTConnector.Pos con1_pos = con1._f39c9_ ();
                            FTConnector.Pos con2_pos = con2._f39c9_ ();
                            // The upper connector must sit on the bottom or centre of its
                            // component, and the lower one on the top or centre. Facing connectors
                            // are required.
                            if ( !( ( con1_pos == FTConnector.Pos.Bottom || con1_pos == FTConnector.Pos.Center ) && ( con2_pos == FTConnector.Pos.Top || con2_pos == FTConnector.Pos.Center ) ) ) {
                                continue;
                            }
                            // Worked example: connectors at (100,100) and (100,160) give a
                            // corridor at x 99, y 110, 2 wide and 40 high. The strip covers the
                            // gap between the connectors minus 10 at each end.
                            RectangleD margin = new RectangleD ( x - 1, con1.Center.Y + cable_length, 2, con2.Center.Y - con1.Center.Y - 2 * cable_length );
                            bool margin_valid = true;
                            if ( x < middle ) {
                                foreach ( RectangleD mrd in xmin ) {
                                    if ( mrd.Left > margin.Right ) {
                                        break;
                                    }
                                    // One intersecting rectangle is enough to reject the pair.
                                    if ( mrd.IntersectsWith ( margin ) ) {
                                        margin_valid = false;
                                        break;
                                    }
                                }
                            } else {
                                foreach ( RectangleD mrd in xmax ) {
                                    if ( mrd.Right < margin.Left ) {
                                        break;
                                    }
                                    if ( mrd.IntersectsWith ( margin ) ) {
                                        margin_valid = false;
                                        break;
                                    }
                                }
                            }
                            if ( margin_valid ) {
                                // When the X values differ within the tolerance of
                                // FTCompare.IsEqual but still round to the same column, the line
                                // jogs sideways at half height. For a dx of 0.4 and a dy of 60,
                                // the points are (0,0), (0,30), (0.4,30), (0.4,60).
                                if ( !FTCompare.IsEqual ( con1.Center.X, con2.Center.X ) ) {
                                    // Offsets are relative to con1, so the final point equals con2
                                    // minus con1.
                                    double xdiff = con2.Center.X - con1.Center.X;
                                    double ydiff = con2.Center.Y - con1.Center.Y;
                                    lines_to_connect.Add ( new ConnectionPath {
                                        con1 = con1,
                                        con2 = con2,
                                        points = new PointD[]
                                        {
                                        new PointD(0,0),
                                        new PointD(0,ydiff/2),
                                        new PointD(xdiff,ydiff/2),
                                        new PointD(xdiff,ydiff)
                                        }
                                    }
                                    );
                                } else {
                                    // Aligned X values get a straight two-point line whose length
                                    // is the Y distance.
                                    lines_to_connect.Add ( new ConnectionPath {
                                        con1 = con1,
                                        con2 = con2,
                                        points = new PointD[]
                                        {
                                        new PointD( 0, 0 ),
                                        new PointD( 0, con2.Center.Y - con1.Center.Y )
                                        }
                                    }
                                    );
                                }
                            }
                        }
                    }
                }
            }
            if ( pneu_hor || el_hor || hyd_hor || digi_hor || gr_hor ) {
                // Rows repeat the column logic with X and Y swapped, keyed by the rounded Y of
                // each connector.
                Dictionary<int,List<FTConnector>> ysorter = new Dictionary<int,List<FTConnector>> ( Components.Count * 5 );
                foreach ( FTComponent comp in Components ) {
                    foreach ( FTConnector con in comp.GetFlaggedConnectors () ) {
                        if ( ( pneu_hor && con.domain == FTObject.Domain.Pneumatic ) || ( el_hor && con.domain == FTObject.Domain.Electric ) || ( el_hor && con.domain == FTObject.Domain.ElectricSinglePole ) || ( hyd_hor && con.domain == FTObject.Domain.Hydraulic ) || ( digi_hor && con.domain == FTObject.Domain.Digital ) || ( gr_hor && con.domain == FTObject.Domain.Grafcet ) ) {
                            PointD center = con.Center;
                            int y = (int) Math.Round ( center.Y );
                            if ( !ysorter.ContainsKey ( y ) ) {
                                ysorter.Add ( y, new List<FTConnector> () );
                            }
                            ysorter[y].Add ( con );
                        }
                    }
                }
                {
                List<RectangleD> ymin = new List<RectangleD> ( inner_margins );
                List<RectangleD> ymax = new List<RectangleD> ( inner_margins );
                // The Top and Bottom orders play the role that the Left and Right orders play for
                // columns. The early breaks in the row scan rely on them in the same way.
                ymin.Sort ( new TopComparer () );
                ymax.Sort ( new BottomComparer () );
                int middle = (int) ( ( ymin[0].Top + ymax[0].Bottom ) / 2 );
                    foreach ( int y in ysorter.Keys ) {
                        List<FTConnector> row = ysorter[y];
                        // After sorting by X, only neighbours in a row are paired, so a line never
                        // skips over a connector between two others.
                        row.Sort ( new ConnectorXComparer () );

                        for ( int n = 1; n < row.Count; n++ ) {
                            FTConnector con1 = row[n - 1];
                            FTConnector con2 = row[n];
                            if ( con1.domain != con2.domain && FTLib.Options.ProgramOptions.StrictConnections.Value ) {
                                continue;
                            }
                            if ( con1.component._f3891_ != con2.component._f3891_ ) {
                                continue;
                            }
                            if ( con1.component.GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected && con2.component.GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected ) {
                                continue;
                            }
                            if ( con1.component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected && con2.component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected ) {
                                continue;
                            }
                            // In the row pass, a pair is skipped when either connector already has
                            // a connection or when both connectors belong to one component.
                            if ( con1.connection != null || con2.connection != null || con1.component == con2.component ) {
                                continue;
                            }
                            if ( con1.component.ObjType == FTObject.ObjectType._e159_ && con2.component.ObjType == FTObject.ObjectType._e159_ ) {
                                continue;
                            }
                            FTConnector.Pos con1_pos = con1._f39c9_ ();
                            FTConnector.Pos con2_pos = con2._f39c9_ ();
                            // The left connector must be on the right side or centre of its
                            // component, and the right connector on the left side or centre.
                            if ( !( ( con1_pos == FTConnector.Pos.Right || con1_pos == FTConnector.Pos.Center ) && ( con2_pos == FTConnector.Pos.Left || con2_pos == FTConnector.Pos.Center ) ) ) {
                                continue;
                            }
                            // Worked example: connectors at (100,50) and (180,50) give a corridor
                            // at x 110, y 49, 60 wide and 2 high.
                            RectangleD margin = new RectangleD ( con1.Center.X + cable_length, y - 1, con2.Center.X - con1.Center.X - 2 * cable_length, 2 );
                            bool margin_valid = true;
                            if ( y < middle ) {
                                foreach ( RectangleD mrd in ymin ) {
                                    if ( mrd.Top > margin.Bottom ) {
                                        break;
                                    }
                                    if ( mrd.IntersectsWith ( margin ) ) {
                                        margin_valid = false;
                                        break;
                                    }
                                }
                            } else {
                                foreach ( RectangleD mrd in ymax ) {
                                    if ( mrd.Bottom < margin.Top ) {
                                        break;
                                    }
                                    if ( mrd.IntersectsWith ( margin ) ) {
                                        margin_valid = false;
                                        break;
                                    }
                                }
                            }
                            if ( margin_valid ) {
                                // Y values that round to the same row but differ beyond
                                // FTCompare.IsEqual produce a jog at half width. With an xdiff of
                                // 80 and a ydiff of 0.4, the points are (0,0), (40,0), (40,0.4),
                                // (80,0.4).
                                if ( !FTCompare.IsEqual ( con1.Center.Y, con2.Center.Y ) ) {
                                    double xdiff = con2.Center.X - con1.Center.X;
                                    double ydiff = con2.Center.Y - con1.Center.Y;
                                    ConnectionPath new_conn = new ConnectionPath ();
                                    new_conn.con1 = con1;
                                    new_conn.con2 = con2;
                                    new_conn.points = new PointD[] { new PointD ( 0, 0 ), new PointD ( xdiff / 2, 0 ), new PointD ( xdiff / 2, ydiff ), new PointD ( xdiff, ydiff ) };
                                    lines_to_connect.Add ( new_conn );
                                } else {
                                    lines_to_connect.Add ( new ConnectionPath {
                                        con1 = con1,
                                        con2 = con2,
                                        points = new PointD[]
                                        {
                                        new PointD( 0, 0 ),
                                        new PointD( con2.Center.X - con1.Center.X, 0 )
                                        }
                                    }
                                    );
                                }
                            }
                        }
                    }
                }
            }
                // Lines are created only for one to four candidates. With five or more, nothing is
                // connected and the result is an empty array.
                if ( lines_to_connect.Count > 0 ) {
                    if ( lines_to_connect.Count < 5 ) {
                        foreach ( ConnectionPath conn_data in lines_to_connect ) {
                            // A null result from Connect means that pair got no line and is left
                            // out of the result.
                            FTLine new_line = conn_data.con1.Connect ( conn_data.con2, conn_data.points, true, true );
                            if ( new_line != null ) {
                                // _f3452_ is set when con1 lies more than 1 unit below or right of
                                // con2. For example, con1 at Y 161 and con2 at Y 159.5 gives 161 >
                                // 160.5, so the flag is set.
                                if ( conn_data.con1.Center.Y > conn_data.con2.Center.Y + 1 ) {
                                    new_line.GraphProps._f3452_ = true;
                                }
                                if ( conn_data.con1.Center.X > conn_data.con2.Center.X + 1 ) {
                                    new_line.GraphProps._f3452_ = true;
                                }
                                // Every created line gets _f34a1_ called, and then the component
                                // of its connector is marked changed.
                                new_line._f34a1_ ();
                                new_line.connector.component.changed = true;
                                lines_connected.Add ( new_line );
                            }
                        }
                    }
                }
            } catch {
            }

            // Any exception thrown while connecting is swallowed, and the lines created before it
            // are still returned.
            return lines_connected.ToArray ();
        }

        /// <summary>
        /// Clears, then sets, the _f346c_ mark on lines attached to components in comps. _f251_ is
        /// reset to false on entry and turns true only when a line receives a new _f346d_ holder.
        /// </summary>
        public static ComponentList<FTComponent> _f301b_ ( ComponentList<FTComponent> comps, out bool _f251_, BackgroundWorker _f30eb_ ) {
            _f251_ = false;
            try {
                // This one list instance is passed to every GetAllConnectors call in both passes.
                List<FTConnector> connectors = new List<FTConnector> ();
                foreach ( FTComponent component in comps ) {
                    // The clearing pass visits only _e159_ components. It reaches a line through
                    // the connector itself or, failing that, through the connector at the other
                    // end.
                    if ( component.ObjType == FTObject.ObjectType._e159_ ) {
                        foreach ( FTConnector connector in component.GetAllConnectors ( connectors ) ) {
                            if ( connector.connection != null ) {
                                FTLine line = connector.line;
                                if ( line == null ) {
                                    line = connector.connection.line;
                                }
                                if ( line != null && line._f346d_ != null ) {
                                    line._f346d_._f346c_ = false;
                                }
                            }
                        }
                    }
                }
                // Marking runs after clearing, so a line that is cleared by one component and
                // marked by another ends up marked.
                foreach ( FTComponent component in comps ) {
                    if ( component._f3810_ ) {
                        // Cancellation is checked once per _f3810_ component. Returning here
                        // leaves the lines of the components processed so far marked and the rest
                        // cleared.
                        if ( _f30eb_ != null && _f30eb_.CancellationPending ) {
                            return comps;
                        }
                        foreach ( FTConnector connector in component.GetAllConnectors ( connectors ) ) {
                            if ( connector.connection != null ) {
                                int direction = connector._f39bc_ ();
                                // A direction value of 5 never marks a line.
                                bool mark_line = ( direction != 5 );
                                
                                // Each tricon style suppresses one further direction value: BRW
                                // suppresses 6, BRE 4, BRN 2 and BRS 8.
                                if ( component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.BRW && direction == 6 ) {
                                    mark_line = false;
                                } else if ( component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.BRE && direction == 4 ) {
                                    mark_line = false;
                                } else if ( component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.BRN && direction == 2 ) {
                                    mark_line = false;
                                } else if ( component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.BRS && direction == 8 ) {
                                    mark_line = false;
                                }
                                if ( mark_line ) {
                                    FTLine line = connector.line;
                                    if ( line == null ) {
                                        line = connector.connection.line;
                                    }
                                    if ( line != null ) {
                                        // Lines whose far end belongs to an _e15a_ component are
                                        // never marked.
                                        if ( connector.connection.component.ObjType != FTObject.ObjectType._e15a_ ) {
                                            // Only creating the holder reports a change. Setting
                                            // _f346c_ on an existing holder changes neither _f251_
                                            // nor component.changed.
                                            if ( line._f346d_ == null ) {
                                                line._f346d_ = new FTLine._c19e_ ();
                                                _f251_ = component.changed = true;
                                            }
                                            line._f346d_._f346c_ = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch {
            }
                // Exceptions are swallowed, and the same list is returned whether the method
                // finished, was cancelled or failed.
                return comps; 
            }

        /// <summary>
        /// For every _e15a_ component with a connlink, rebuilds its designation and fills the
        /// connlink source and destination from the connectors reachable through
        /// FindConnectedConnectors. _f251_ is passed by ref and is only ever set to true here,
        /// never reset.
        /// </summary>
        public static ComponentList<FTComponent> _f3023_ ( ComponentList<FTComponent> comps, FTCircuit circ, FTProject prj, Hashtable _f1c6e_, FTObject.IdTextDictionary references, PageDivisionData divider, FTComponent[] pot_tri_cons, ref bool _f251_, BackgroundWorker _f30eb_ ) {
            try {
            // conSorter is passed to every FindConnectedConnectors call and is cleared once per
            // link component, so entries never carry over between components.
            Dictionary<long,List<FTConnector>> conSorter = new Dictionary<long,List<FTConnector>> ( comps.Count * 5 );
            List<FTConnector> connectors = new List<FTConnector> ();
            foreach ( FTComponent component in comps ) {
                if ( component.ObjType == FTObject.ObjectType._e15a_ && component.connlink != null ) {
                    // Cancellation is checked per link component, and the components already
                    // processed keep their updates.
                    if ( _f30eb_ != null && _f30eb_.CancellationPending ) {
                        return comps;
                    }
                    conSorter.Clear ();
                    // The connector index picks the slot: index 0 uses FirstEnd and any later one
                    // uses SecondEnd. When _f2858_ is set, the start value is -1, so the first
                    // connector also uses SecondEnd.
                    int safety_level = 0;
                    // With the start at -1, the first connector fills destination, the second
                    // reaches 0 and fills source, and any later connector fills destination again.
                    if ( component.connlink._f2858_ ) {
                        safety_level = -1;
                    }
                    // Example: label K, designation 1 and level 2 give "K:1:2". A changed
                    // designation here does not set component.changed or _f251_.
                    string designation = component.connlink.label + ":" + component.connlink.designation + ":" + component.connlink.level.ToString ();
                    if ( component.designation != designation ) {
                        component.designation = designation;
                    }
                    foreach ( FTConnector connector in component.GetAllConnectors ( connectors ) ) {
                        bool unassigned = true;
                        if ( connector.connection != null ) {
                            // oem_safety_path and tri_cons_by_oem are rebuilt for each connected
                            // connector.
                            Dictionary<string,bool> oem_safety_path = new Dictionary<string,bool> ();
                            Dictionary<string,List<FTComponent>> tri_cons_by_oem = new Dictionary<string,List<FTComponent>> ();
                            // pot_tri_cons is fetched from circ._f1973_ the first time it is
                            // needed. Because the parameter itself is reassigned, later connectors
                            // and components reuse that array.
                            if ( pot_tri_cons == null ) {
                                pot_tri_cons = circ._f1973_ ( FTObject.Domain.NA, false, -1, prj );
                            }
                            if ( pot_tri_cons != null ) {
                                foreach ( FTComponent pot_tri_con in pot_tri_cons ) {
                                    // Candidates are grouped by the comment of their
                                    // PotentialTarget attribute. Components with a null or empty
                                    // comment are left out of every group.
                                    string oem = pot_tri_con.GetAttributeComment ( FTConst.PotentialTarget );
                                    if ( !string.IsNullOrEmpty ( oem ) ) {
                                        List<FTComponent> tri_cons = null;
                                        if ( tri_cons_by_oem.ContainsKey ( oem ) ) {
                                            tri_cons = tri_cons_by_oem[oem];
                                        } else {
                                            tri_cons_by_oem.Add ( oem, tri_cons = new List<FTComponent>(1) );
                                        }
                                        tri_cons.Add ( pot_tri_con );
                                    }
                                }
                            }
                            
                            List<FTConnector> safeties = FindConnectedConnectors ( connector, conSorter, oem_safety_path, tri_cons_by_oem, null, true, false, false, true );
                            if ( safeties.Count > 0 ) {
                                try {
                                    List<FTConnector> filtered = new List<FTConnector> ( safeties.Count );
                                    foreach ( FTConnector safetycon in safeties ) {
                                        if ( safetycon.component != null && safetycon.component.ObjType == FTObject.ObjectType._e15a_ ) {
                                            // && binds tighter than ||, so an _e15a_ match is
                                            // dropped when either the link's own line or the
                                            // match's line has an _f346d_ holder.
                                            if ( connector.line != null && connector.line._f346d_ != null || safetycon.line != null && safetycon.line._f346d_ != null ) {
                                                continue;
                                            }
                                        }
                                        filtered.Add ( safetycon );
                                    }
                                    // If the filter loop throws, safeties keeps the unfiltered
                                    // list, because it is only replaced after the loop completes.
                                    safeties = filtered;
                                } catch {
                                }

                                if ( safeties.Count > 0 ) {
                                    unassigned = false;
                                    FTConnector target_con = null;
                                    if ( safety_level == 0 ) {
                                        // A path of the wrong length is replaced by a new array of
                                        // zeros. Every position whose ID is not 0 then counts as a
                                        // change in the loop below.
                                        if ( component.connlink.source.path == null || component.connlink.source.path.Length != safeties.Count ) {
                                            component.connlink.source.path = new long[safeties.Count];
                                        }
                                        
                                        // path mirrors the order of safeties. A change at any
                                        // position sets both component.changed and _f251_.
                                        for ( int n = 0; n < component.connlink.source.path.Length; n++ ) {
                                            if ( component.connlink.source.path[n] != safeties[n].ID ) {
                                                component.changed = _f251_ = true;
                                                component.connlink.source.path[n] = safeties[n].ID;
                                            }
                                            // The target is chosen in this order: the safety whose
                                            // ID equals the stored object_id; otherwise, if only
                                            // one safety remains, that one regardless of
                                            // object_id; otherwise the pin lookup through
                                            // FindReferencedConnector.
                                            if ( component.connlink.source.object_id == safeties[n].ID ) {
                                                target_con = safeties[n];
                                            }
                                        }
                                        if ( safeties.Count == 1 ) {
                                            target_con = safeties[0];
                                        }
                                        if ( target_con == null && !string.IsNullOrEmpty ( component.connlink.source.pin ) ) {
                                            target_con = FindReferencedConnector ( _f1c6e_, references, component.connlink.source.pin, safeties );
                                        }
                                        if ( target_con != null ) {
                                            component.connlink.source.object_id = target_con.ID;
                                            component.connlink.source.target = target_con.designation;
                                            // object_id and target are always updated. pin,
                                            // component and terminal change only when the negated
                                            // ID maps to an FTCircuit in _f1c6e_.
                                            if ( _f1c6e_.ContainsKey ( -target_con.ID ) && _f1c6e_[-target_con.ID] is FTCircuit ) {
                                                FTCircuit target_circ = _f1c6e_[-target_con.ID] as FTCircuit;
                                                if ( target_circ != circ ) {
                                                    // A target in another circuit gets a reference from
                                                    // GetConnectorReference. A target in the same
                                                    // circuit gets a local form: component ID 42 gives
                                                    // "O42." followed by the connector's _f2d74_.
                                                    component.connlink.source.pin = GetConnectorReference ( prj, target_con, target_circ );
                                                } else {
                                                    component.connlink.source.pin = "O" + target_con.component.ID.ToString () + "." + target_con._f2d74_;
                                                }
                                                component.connlink.source.component = _f2fb7_ ( target_con.component, target_circ.PageDivision );
                                                component.connlink.source.terminal = target_circ._f2e25_;
                                            }
                                        }
                                    } else {
                                        // The destination branch mirrors the source branch step
                                        // for step.
                                        if ( component.connlink.destination.path == null || component.connlink.destination.path.Length != safeties.Count ) {
                                            component.connlink.destination.path = new long[safeties.Count];
                                        }
                                        
                                        for ( int n = 0; n < component.connlink.destination.path.Length; n++ ) {
                                            if ( component.connlink.destination.path[n] != safeties[n].ID ) {
                                                component.changed = _f251_ = true;
                                                component.connlink.destination.path[n] = safeties[n].ID;
                                            }
                                            if ( component.connlink.destination.object_id == safeties[n].ID ) {
                                                target_con = safeties[n];
                                            }
                                        }
                                        if ( safeties.Count == 1 ) {
                                            target_con = safeties[0];
                                        }
                                        if ( target_con == null && !string.IsNullOrEmpty ( component.connlink.destination.pin ) ) {
                                            target_con = FindReferencedConnector ( _f1c6e_, references, component.connlink.destination.pin, safeties );
                                        }
                                        if ( target_con != null ) {
                                            component.connlink.destination.object_id = target_con.ID;
                                            component.connlink.destination.target = target_con.designation;
                                            if ( _f1c6e_.ContainsKey ( -target_con.ID ) && _f1c6e_[-target_con.ID] is FTCircuit ) {
                                                FTCircuit target_circ = _f1c6e_[-target_con.ID] as FTCircuit;
                                                if ( target_circ != circ ) {
                                                    component.connlink.destination.pin = GetConnectorReference ( prj, target_con, target_circ );
                                                } else {
                                                    component.connlink.destination.pin = "O" + target_con.component.ID.ToString () + "." + target_con._f2d74_;
                                                }
                                                component.connlink.destination.component = _f2fb7_ ( target_con.component, target_circ.PageDivision );
                                                component.connlink.destination.terminal = target_circ._f2e25_;
                                            }
                                        }
                                    }
                                    
                                }
                            }
                        }
                        // A slot counts as unassigned when the connector has no connection or when
                        // no safety survived the filter. Only path and target are cleared;
                        // object_id and pin keep their values for a later match.
                        if ( unassigned ) {
                            if ( safety_level == 0 ) {
                                component.connlink.source.path = null;
                                component.connlink.source.target = null;
                            } else {
                                component.connlink.destination.path = null;
                                component.connlink.destination.target = null;
                            }
                        }
                        // The counter advances for every connector, connected or not. Which slot a
                        // connector fills therefore depends only on its position in the
                        // GetAllConnectors order.
                        safety_level++;
                    }
                }
            }
            } catch {
            }
            // Exceptions are swallowed, and the same list is returned in every case.
            return comps; 
            }

        /// <summary>
        /// For each blueprint object, keeps _f340c_._f1ca4_ in step with the designation of the
        /// component that designation_id points to. When that ID cannot be resolved, it finds an ID
        /// from the _f1ca4_ text instead.
        /// </summary>
        public static ComponentList<FTComponent> _f3026_ ( ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, Hashtable _f1c6e_, FTObject.IdTextDictionary references, ref bool _f251_, BackgroundWorker _f30eb_ ) {
            try {
            foreach ( FTComponent comp in comps ) {
                if ( comp._f340c_.blueprint_object ) {
                    if ( _f30eb_ != null && _f30eb_.CancellationPending ) {
                        return comps;
                    }
                    long safety_relay_id = comp._f340c_.designation_id;
                    // The first branch needs a positive ID that is present in _f1c6e_. An entry
                    // that is not an FTComponent leads to no change at all.
                    if ( safety_relay_id > 0 && _f1c6e_.ContainsKey ( safety_relay_id ) ) {
                        Object entry = _f1c6e_[safety_relay_id];
                        if ( entry is FTComponent ) {
                            FTComponent safety_relay = entry as FTComponent;
                            // The negated ID is expected to map to the circuit that holds the
                            // referenced component.
                            FTCircuit source_circ = (FTCircuit) _f1c6e_[-safety_relay_id];
                            if ( source_circ != null ) {
                                string source_designation = safety_relay.designation;
                                string new_designation = PrefixWithCircuitName ( ref_circ, prj, safety_relay, source_circ, source_designation );
                                // Only a differing designation is written, and only then are
                                // component.changed and _f251_ set.
                                if ( new_designation != comp._f340c_._f1ca4_ ) {
                                    comp._f340c_._f1ca4_ = new_designation;
                                    comp.changed = _f251_ = true;
                                }
                            }
                        }
                    } else {
                        // This branch runs when the ID is zero or less or is missing from _f1c6e_,
                        // and only when some _f1ca4_ text exists.
                        if ( !string.IsNullOrEmpty ( comp._f340c_._f1ca4_ ) ) {
                            // The lookup key is the current _f1ca4_ text followed by
                            // FTConst.DotObjectID.
                            Dictionary<long,string> safety_relays = references.GetValue ( comp._f340c_._f1ca4_ + FTConst.DotObjectID );
                            if ( safety_relays != null && safety_relays.Count > 0 ) {
                                FTComponent safety_component = null;
                                // The scan stops at the first matching component whose _f3529_ is
                                // false. If every match has _f3529_ set, the last match in key
                                // order is used.
                                foreach ( long key in safety_relays.Keys ) {
                                    if ( _f1c6e_.ContainsKey ( key ) && _f1c6e_[key] is FTComponent) {
                                        safety_component = _f1c6e_[key] as FTComponent;
                                        if ( !safety_component._f3529_ ) {
                                            break;
                                        }
                                    }
                                }
                                if ( safety_component != null ) {
                                    // Only designation_id is written here; changed and _f251_ stay
                                    // as they are. A later call can then take the first branch and
                                    // rewrite _f1ca4_ with the prefixed designation.
                                    comp._f340c_.designation_id = safety_component.ID;
                                }
                            }
                        }
                    }
                }
            }
            } catch {
            }
            // Exceptions are swallowed, and the same list is returned in every case.
            return comps; 
            }
    }
}
