/*
 * Marks drawing-check warnings on a circuit's components, connectors and lines by setting state
 * flags on their GraphProps, and each check runs only when its Checked switch in warnings is on. A
 * first pass indexes every connector's rounded and exact position into shared maps. A second pass
 * resets each object's states, keeping AnimatedHighlighted, and runs the per-connector checks.
 * Component, designation, cable, overlap and line-routing checks then follow in a fixed order,
 * reusing those maps and a cache of component bounds, and fold in project-wide data where prj and
 * prj._f4252_ exist. The input list is returned as given, worker cancellation returns null, and an
 * exception that escapes a check ends all remaining checks silently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Microsoft.Win32;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Returns comps unchanged when the sheet forbids editing, when all checks finish, or when
        /// one throws. It returns null as soon as worker reports cancellation, so callers must tell
        /// null apart from the list. page_rect is used only for its Width and Height, and the page
        /// is taken to start at 0,0.
        /// </summary>
        public static ComponentList<FTComponent> CheckWarnings( ComponentList<FTComponent> comps, FTCircuit ref_circ, FTDomainTools.ConnectivityRules kb, RectangleD page_rect,
            FTProject prj, DrawingChecks warnings, BackgroundWorker worker ) {
        // Builds a key that does not depend on direction from a line's two wire end targets, so a
        // wire from A to B and one from B to A compare equal. Null targets become empty strings.
        // Example: ends "K1:1" and "X2:3" give "K1:1:X2:3" in either order, while an end at "X2:4"
        // gives a different key.
        string LineKey(FTLine line) {
            var f = line.Wire.FirstEnd.target ?? "";
            var t = line.Wire.SecondEnd.target ?? "";
            return f.CompareTo( t ) <= 0 ? f + ":" + t : t + ":" + f;
        }
        // Every exception in the body lands in the empty catch at the end. A failure in one check
        // therefore skips all later checks, while states already set stay set.
        try
        {
          // A sheet whose style carries WBT_NOEDIT gets no checks at all, and its existing states
          // are not reset either.
          if ((ref_circ._f2624_.sheet_style & WriteBackToken.WBT_NOEDIT) != 0) return comps;

          // Keyed by the connector origin rounded to whole units, this map holds only visible,
          // unconnected pneumatic or hydraulic connectors of non-Plot components. A list of two or
          // more means free connectors touching at one point, and several checks below exempt such
          // a group.
          Dictionary<System.Drawing.Point, List<FTConnector>> free_pneu_hydro_connectors = new Dictionary<System.Drawing.Point, List<FTConnector>>( comps.Count );
          // Holds every visible connector by rounded position, whatever its domain or connection,
          // as the search space for the superimposed-connector check.
          Dictionary<System.Drawing.Point, List<FTConnector>> geometry_unused_connectors = new Dictionary<System.Drawing.Point, List<FTConnector>>( comps.Count );
          // Both maps are keyed by connector ID, and Add throws on a repeated ID, which ends the
          // run through the outer catch. The integer point serves map lookups and the double point
          // serves geometry.
          Dictionary<long, System.Drawing.Point> connector_to_point = new Dictionary<long, System.Drawing.Point>( comps.Count );
          Dictionary<long, PointD> connector_to_pointd = new Dictionary<long, PointD>( comps.Count );

          // A separate buffer list is passed to GetAllConnectors and _f38c9_ at each call site, so
          // a nested call never receives the list that an outer loop is iterating.
          List<FTConnector> all_conns = new List<FTConnector>(), all_conns2 = new List<FTConnector>(), all_conns3 = new List<FTConnector>();
          List<FTConnector> all_conns_at_same_pos_lst = null;
          List<FTConnector> all_conns_on_same_component = new List<FTConnector>();
          List<FTConnector> all_connectors_on_branches = new List<FTConnector>();
          List<FTConnector> all_conns_normal = new List<FTConnector>();
          List<FTConnector> all_conns_designation = new List<FTConnector>();
          List<FTConnector> all_conns_crossing = new List<FTConnector>();
          List<FTConnector> all_conns_lines = new List<FTConnector>();

          // AddDesignation fills comps_with_same_designation, which both the checker step and the
          // later wire-designation check read; lines_with_same_designation is filled only in that
          // later check.
          Dictionary<string, ComponentList<FTComponent>> comps_with_same_designation = new Dictionary<string, ComponentList<FTComponent>>();
          Dictionary<string, List<FTLine>> lines_with_same_designation = new Dictionary<string, List<FTLine>>();

          // The first pass only indexes and changes no states. It must finish before the second
          // pass, because neighbour lookups there need connectors of components later in the list.
          foreach( FTComponent comp in comps )
          {
            if ( worker != null && worker.CancellationPending ) return null;

            foreach( FTConnector conn in comp.GetAllConnectors( all_conns ) )
            {
              var point = conn.Origin;

              var point2 = point.ToPoint();

              connector_to_pointd.Add( conn.ID, point );
              connector_to_point.Add( conn.ID, point2 );

              // Plot components are left out, so their connectors never count as free fluid
              // connectors.
              if ( conn.GraphProps.visible && conn.connection == null && comp.ObjType != FTObject.ObjectType.Plot &&
                   ( conn.domain == FTObject.Domain.Pneumatic || conn.domain == FTObject.Domain.Hydraulic ) )
              {
                // Connectors that round to the same point share one list;
                // all_conns_at_same_pos_lst holds that list only long enough to append to it.
                if ( free_pneu_hydro_connectors.ContainsKey( point2 ) )
                {
                  all_conns_at_same_pos_lst = free_pneu_hydro_connectors[point2];
                }
                else
                {
                  all_conns_at_same_pos_lst = new List<FTConnector>();
                  free_pneu_hydro_connectors.Add( point2, all_conns_at_same_pos_lst );
                }
                all_conns_at_same_pos_lst.Add( conn );
              }
              // geometry warning messages connector is visible, but no line is connected
              // -> it's possible that another visible connector exists at this position
              // -> search for other only visible connectors
              if ( conn.GraphProps.visible )
              {
                if ( !geometry_unused_connectors.ContainsKey( point2 ) )
                  geometry_unused_connectors.Add( point2, new List<FTConnector>() );
                geometry_unused_connectors[point2].Add( conn );
              }
            }
          }

          // The second pass clears the previous warning states per component and connector and
          // then sets new ones, so every later check must run after this reset.
          foreach ( FTComponent comp1 in comps )
          {
            if ( worker != null && worker.CancellationPending ) return null;

            // Update animated highlighted status
            if ( comp1.GraphProps.IsCompiled( FTComponent.ComponentGraphics.StateFlags.AnimatedHighlighted ) )
            {
              // ResetCompiled drops the compiled component flags. AnimatedHighlighted is read
              // first and set again, so only that flag carries over from the previous run.
              comp1.GraphProps.ResetCompiled();
              comp1.GraphProps.SetCompiled( FTComponent.ComponentGraphics.StateFlags.AnimatedHighlighted );
            }
            else
            {
              comp1.GraphProps.ResetCompiled();
            }

            foreach ( FTConnector conn1 in comp1.GetAllConnectors( all_conns2 ) )
            {
              // The connector follows the same pattern: HasState is read before _f3465_, and
              // AnimatedHighlighted is set again afterwards if it was there, so that flag is kept
              // across the call.
              if ( conn1.GraphProps.HasState( FTConnector.ConnectorGraphics.StateFlags.AnimatedHighlighted ) )
              {
                conn1.GraphProps._f3465_();
                conn1.GraphProps.SetState( FTConnector.ConnectorGraphics.StateFlags.AnimatedHighlighted );
              }
              else
              {
                conn1.GraphProps._f3465_();
              }

              // The connector's attached line gets the same treatment, with AnimatedHighlighted
              // kept across _f3465_.
              if ( conn1.line != null )
              {
                if ( conn1.line.GraphProps.HasState( FTLine.LineGraphics.StateFlags.AnimatedHighlighted ) )
                {
                  conn1.line.GraphProps._f3465_();
                  conn1.line.GraphProps.SetState( FTLine.LineGraphics.StateFlags.AnimatedHighlighted );
                }
                else
                {
                  conn1.line.GraphProps._f3465_();
                }

              }

              // Open fluid connector check: a visible, unconnected pneumatic or hydraulic
              // connector is flagged unless the other free connectors at its rounded point all
              // share its domain.
              if ( warnings.OpenPneumatic.Checked || warnings.OpenHydraulic.Checked )
              {
                if ( conn1.GraphProps.visible && conn1.connection == null && comp1.ObjType != FTObject.ObjectType.Plot &&
                     ( conn1.domain == FTObject.Domain.Pneumatic || conn1.domain == FTObject.Domain.Hydraulic ) )
                {
                  // Containers are skipped, and so are connectors whose wire_info says they are
                  // not at the border; a connector with no wire_info is still checked.
                  if ( conn1.is_container ) continue;
                  if ( conn1.wire_info != null && !conn1.wire_info.connector_is_at_border ) continue;

                  var conn1pos = connector_to_point[conn1.ID];

                  // free_with_conn turns true only when every other connector in the list is
                  // non-null, of the same domain and unconnected; one mismatch breaks out with
                  // false. Example: conn1 alone at (120,40) leaves it false, so conn1 is flagged.
                  // With one other free pneumatic connector at that point it becomes true, and
                  // neither connector is flagged.
                  bool free_with_conn = false;
                  if ( free_pneu_hydro_connectors.ContainsKey( conn1pos ) )
                  {
                    all_conns_at_same_pos_lst = free_pneu_hydro_connectors[conn1pos];
                    foreach ( FTConnector conn2 in all_conns_at_same_pos_lst )
                    {
                      if ( conn2 == conn1 ) continue;
                      if ( conn2 == null || conn1.domain != conn2.domain || conn2.connection != null )
                      {
                        free_with_conn = false;
                        break;
                      }
                      free_with_conn = true;
                    }
                  }
                  if ( !free_with_conn )
                  {
                    // Each domain is flagged only when its own switch is on, even though either
                    // switch enters this block.
                    if ( warnings.OpenPneumatic.Checked && conn1.domain == FTObject.Domain.Pneumatic )
                      conn1.GraphProps.SetState( warnings.OpenPneumatic.ConnectorState );

                    if ( warnings.OpenHydraulic.Checked && conn1.domain == FTObject.Domain.Hydraulic )
                      conn1.GraphProps.SetState( warnings.OpenHydraulic.ConnectorState );
                  }
                }
              }

              // Runs the same open-connector neighbour test for electric, single-pole electric and
              // digital connectors. Containers and wire_info are not examined here.
              if ( warnings.OpenElectric.Checked || warnings.OpenDigital.Checked )
              {
                if ( conn1.GraphProps.visible && conn1.connection == null && comp1.ObjType != FTObject.ObjectType.Plot &&
                     ( conn1.domain == FTObject.Domain.Electric || conn1.domain == FTObject.Domain.ElectricSinglePole || conn1.domain == FTObject.Domain.Digital ) )
                {
                  var conn1pos = connector_to_point[conn1.ID];

                  bool free_with_conn = false;
                  if ( free_pneu_hydro_connectors.ContainsKey( conn1pos ) )
                  {
                    all_conns_at_same_pos_lst = free_pneu_hydro_connectors[conn1pos];
                    foreach ( FTConnector conn2 in all_conns_at_same_pos_lst )
                    {
                      if ( conn2 == conn1 ) continue;
                      if ( conn2 == null || conn1.domain != conn2.domain || conn2.connection != null )
                      {
                        free_with_conn = false;
                        break;
                      }
                      free_with_conn = true;
                    }
                  }
                  if ( !free_with_conn )
                  {
                    if ( warnings.OpenElectric.Checked && conn1.domain == FTObject.Domain.Electric )
                      conn1.GraphProps.SetState( warnings.OpenElectric.ConnectorState );
                    // ElectricSinglePole shares the OpenElectric switch and state.
                    if ( warnings.OpenElectric.Checked && conn1.domain == FTObject.Domain.ElectricSinglePole )
                      conn1.GraphProps.SetState( warnings.OpenElectric.ConnectorState );
                    if ( warnings.OpenDigital.Checked && conn1.domain == FTObject.Domain.Digital )
                      conn1.GraphProps.SetState( warnings.OpenDigital.ConnectorState );
                  }
                }
              }

              // A connector is incompatible when it is visible and wired to a connector of another
              // domain. It is also incompatible when it is unconnected and a free fluid connector
              // of another domain sits at its rounded point.
              if ( warnings.IncompatibleConnections.Checked )
              {
                bool conn_types_ok = true;
                if ( conn1.GraphProps.visible && conn1.connection != null && conn1.domain != conn1.connection.domain )
                {
                  conn_types_ok = false;
                }
                if ( conn1.connection == null )
                {
                  var conn1pos = connector_to_point[conn1.ID];

                  if ( free_pneu_hydro_connectors.ContainsKey( conn1pos ) )
                  {
                    all_conns_at_same_pos_lst = free_pneu_hydro_connectors[conn1pos];
                    foreach ( FTConnector conn2 in all_conns_at_same_pos_lst )
                    {
                      if ( conn2 == conn1 ) continue;
                      if ( conn2 != null && conn1.domain != conn2.domain )
                      {
                        conn_types_ok = false;
                        break;
                      }
                    }
                  }
                }
                // The warning spreads to both lines touching the pair: the connector's own line
                // and its partner's line.
                if ( !conn_types_ok )
                {
                  conn1.GraphProps.SetState( warnings.IncompatibleConnections.ConnectorState );
                  if ( conn1.line != null )
                  {
                    conn1.line.GraphProps.SetState( warnings.IncompatibleConnections.LineState );
                  }
                  if ( conn1.connection != null && conn1.connection.line != null )
                  {
                    conn1.connection.line.GraphProps.SetState( warnings.IncompatibleConnections.LineState );
                  }
                }
              }

              // Superimposed connectors: looks for visible connectors of other components lying
              // near, but not exactly on, this connector's rounded point.
              if ( warnings.SuperimposedObjects.Checked )
              {
                if ( conn1.GraphProps.visible )
                {
                  bool geomety_ok = true;
                  var origin = conn1.Origin;

                  var conn1pos = origin.ToPoint();

                  // A connector in a touching group of two or more free fluid connectors is left
                  // out here.
                  if ( !free_pneu_hydro_connectors.ContainsKey( conn1pos ) || !free_pneu_hydro_connectors[conn1pos].Contains( conn1 ) || free_pneu_hydro_connectors[conn1pos].Count < 2 )
                  {
                    // do not compare using doubles, use the rounded points.
                    for ( int x = conn1pos.X - 7; x <= conn1pos.X + 7; ++x )
                    {
                      // Scans an integer grid with offsets -7 to +7 on each axis around the point.
                      // The exact point is excluded, so connectors at the same rounded position
                      // are not reported by this loop.
                      for ( int y = conn1pos.Y - 7; y <= conn1pos.Y + 7; ++y )
                      {
                        System.Drawing.Point test_point = new System.Drawing.Point( x, y );
                        if ( test_point != conn1pos && FTCompare.Distance( test_point, conn1pos ) < 10 )
                        {
                          if ( geometry_unused_connectors.ContainsKey( test_point ) )
                          {
                            all_conns_at_same_pos_lst = geometry_unused_connectors[test_point];
                            foreach ( FTConnector conn2 in all_conns_at_same_pos_lst )
                            {
                              // A neighbour counts only when it is on a different component with
                              // the same GroupParent and is not connected to conn1. comp1._f38c9_
                              // with the neighbour's component must also be false.
                              if ( comp1 != conn2.component && comp1.GroupParent == conn2.component.GroupParent &&
                                   conn1.connection != conn2 && !comp1._f38c9_( conn2.component, all_conns3 ) )
                              {
                                System.Drawing.Point pos2 = conn2.Origin.ToPoint();
                                // The neighbour is likewise ignored when it belongs to a touching
                                // free fluid group at its own point.
                                if ( !free_pneu_hydro_connectors.ContainsKey( pos2 ) || !free_pneu_hydro_connectors[pos2].Contains( conn2 ) ||
                                     free_pneu_hydro_connectors[pos2].Count < 2 )
                                {
                                  // Plot connectors get no connector state, but their component
                                  // still receives the component state.
                                  if ( conn2.component.ObjType != FTObject.ObjectType.Plot )
                                    conn2.GraphProps.SetState( warnings.SuperimposedObjects.ConnectorState );
                                  conn2.component.GraphProps.SetCompiled( warnings.SuperimposedObjects.ComponentState );
                                  geomety_ok = false;
                                }
                              }
                            }
                          }
                        }

                      }
                    }
                    // conn1 and comp1 are marked once after the scan if any neighbour was
                    // reported.
                    if ( !geomety_ok )
                    {
                      if ( comp1.ObjType != FTObject.ObjectType.Plot )
                        conn1.GraphProps.SetState( warnings.SuperimposedObjects.ConnectorState );
                      comp1.GraphProps.SetCompiled( warnings.SuperimposedObjects.ComponentState );
                    }
                  }
                }
              }
            }
          }

          // Ambiguous label links: for each wire connector, compares the owner recorded on the
          // linked target component with the covering component's own identity.
          if ( warnings.AmbiguousLabelLinks.Checked )
          {
            Dictionary<long, FTComponent> comps_ids_list = null;
            foreach ( FTComponent coverer in comps )
            {
              // Thanks to the per-component try, one failing component is skipped without ending
              // the remaining checks; the cancellation return inside it still leaves the method.
              try
              {
                if ( worker != null && worker.CancellationPending ) return null;

                foreach ( FTConnector conn in coverer.GetWireConnectors() )
                {
                  // Wire connectors without wire_info, or with a non-positive target wire or
                  // component ID, carry no link and are skipped.
                  if ( conn.wire_info == null || conn.wire_info.other_wire_id <= 0 || conn.wire_info.other_component_id <= 0 )
                    continue;

                  // The ID map is built lazily on the first connector that needs it, so a circuit
                  // with no linked wire connectors never builds it. Project components from
                  // GetAllComponents(ref_circ.ID) overwrite local entries with the same ID.
                  if ( comps_ids_list == null )
                  {
                    comps_ids_list = new Dictionary<long, FTComponent>( comps.Count );
                    foreach ( FTComponent comp in comps )
                    {
                      comps_ids_list[comp.ID] = comp;
                    }
                    if ( prj != null && prj._f4252_ != null )
                    {
                      var extended_circ_list = prj._f4252_.GetAllComponents( ref_circ.ID );
                      if ( extended_circ_list != null )
                        foreach ( FTComponent comp in extended_circ_list )
                        {
                          comps_ids_list[comp.ID] = comp;
                        }
                    }
                  }

                  if ( comps_ids_list.ContainsKey( conn.wire_info.other_component_id ) )
                  {
                    var comp = comps_ids_list[conn.wire_info.other_component_id];
                    // The coverer is identified by its sub_project_id when that is positive, else
                    // by its own ID. Example: a coverer with ID 12 and sub_project_id 0, whose
                    // linked target has owner_id 40, is flagged; owner_id 12 or 0 is not.
                    var id = coverer.sub_project_id > 0 ? coverer.sub_project_id : coverer.ID;
                    if ( comp != null && comp.link.is_linked && comp.link.owner_id > 0 && comp.link.owner_id != id )
                    {
                      coverer.GraphProps.SetCompiled( warnings.AmbiguousLabelLinks.ComponentState );
                      conn.GraphProps.SetState( warnings.AmbiguousLabelLinks.ConnectorState );
                    }
                  }
                }
              }
              catch
              {
              }
            }
          }
          // Both checks share the designation index built here.
          if ( warnings.DuplicatedIds.Checked || warnings.AmbiguousTerminalStripReferences.Checked )
          {
            Dictionary<long, FTComponent> comps_ids_dict = new Dictionary<long, FTComponent>( comps.Count );
            ComponentList<FTComponent> comps_with_designation = new ComponentList<FTComponent>();
            Dictionary<long, ComponentList<FTComponent>> comps_with_ids_for_text_matching = new Dictionary<long, ComponentList<FTComponent>>();
            foreach ( FTComponent comp in comps )
            {
              comps_ids_dict.Add( comp.ID, comp );
              // Only top-level, non-cross-reference, non-copy, unlocked components other than text
              // blocks take part. comps_with_designation keeps the local ones for the scans below.
              if ( comp.GroupParent == null &&
                   !comp.is_cross_reference_object &&
                   !comp.is_copy &&
                   comp.ObjType != FTObject.ObjectType.TextBlock &&
                   !comp.is_locked )
              {
                comps_with_designation.Add( comp );
                AddDesignation( comps_with_same_designation, comps_with_ids_for_text_matching, comp );
              }
            }

            // Project components not already in comps are indexed too, so a designation used
            // elsewhere in the project counts as shared, but only local components are scanned and
            // reported.
            if ( prj != null && prj._f4252_ != null )
            {
              var extended_circ_list = prj._f4252_.GetAllComponents();
              if ( extended_circ_list != null )
                foreach ( FTComponent comp in extended_circ_list )
                {
                  if ( worker != null && worker.CancellationPending ) return null;

                  if ( !comps_ids_dict.ContainsKey( comp.ID ) &&
                       comp.GroupParent == null &&
                       !comp.is_cross_reference_object &&
                       !comp.is_copy &&
                       comp.ObjType != FTObject.ObjectType.TextBlock &&
                       !comp.is_locked )
                  {
                    AddDesignation( comps_with_same_designation, comps_with_ids_for_text_matching, comp );
                  }
                }
            }

            // found_comps is used as a set of components whose designation may be repeated; it is
            // handed to the connectivity checker.
            if ( warnings.DuplicatedIds.Checked )
            {
              Dictionary<FTComponent, bool> found_comps = new Dictionary<FTComponent, bool>( comps_with_designation.Count );
              foreach ( FTComponent comp in comps_with_designation )
              {
                if ( worker != null && worker.CancellationPending ) return null;

                if ( string.IsNullOrEmpty( comp.designation ) )
                  continue;

                // The component's designation is normalised by FormatLabel before lookup, while
                // connector designations in the else branch are looked up as they stand.
                var designation = SharedResources.FormatLabel( comp.designation );
                if ( comps_with_same_designation.ContainsKey( designation ) && comps_with_same_designation[designation].Count > 1 )
                {
                  var comp_list = comps_with_same_designation[designation];
                  foreach ( FTComponent comp_tmp in comp_list )
                  {
                    if ( !found_comps.ContainsKey( comp_tmp ) )
                    {
                      found_comps.Add( comp_tmp, true );
                    }
                  }
                }
                else
                {
                  // When the component's own designation is unique, the designations of its wired
                  // connectors are tried instead. Any shared one brings every component under that
                  // designation into the set.
                  foreach ( FTConnector conn_tmp in comp.GetAllConnectors( all_conns_normal ) )
                  {
                    if ( conn_tmp.wire_info != null && !string.IsNullOrEmpty( conn_tmp.designation ) &&
                         comps_with_same_designation.ContainsKey( conn_tmp.designation ) &&
                         comps_with_same_designation[conn_tmp.designation].Count > 1 )
                    {
                      var comp_list = comps_with_same_designation[conn_tmp.designation];
                      foreach ( FTComponent comp_tmp in comp_list )
                      {
                        if ( !found_comps.ContainsKey( comp_tmp ) )
                        {
                          found_comps.Add( comp_tmp, true );
                        }
                      }
                    }
                  }
                }
              }
              // Without a rules object or any candidates, the checker step is skipped; its own
              // catch keeps a failure there from ending the later checks.
              if ( kb != null && found_comps.Count > 0 )
              {
                try
                {
                  XMLInOut xml_io = new XMLInOut( null );
                  // A null serialisation result returns comps at once, which also skips every
                  // check after this one.
                  var comp_list_mem = xml_io._f4926_( new List<FTComponent>( found_comps.Keys ).ToArray(), worker );
                  if ( comp_list_mem == null )
                  {
                    return comps;
                  }
                  comp_list_mem.Position = 0;
                  // Under sync_lock, the serialised data is written to labels.xml in the
                  // installation's Modeling folder, and FileMode.Create replaces any earlier file.
                  // The position is reset before and after, so the checker reads the data from the
                  // start.
                  lock ( SharedResources.sync_lock )
                  {
                    var modeling_path = Path.Combine( SharedResources.inst_path, "Modeling" );
                    if ( Directory.Exists( modeling_path ) )
                    {
                      using ( var labels_xml_file = new FileStream( Path.Combine( modeling_path, "labels.xml" ), FileMode.Create, System.IO.FileAccess.Write ) )
                      {
                        comp_list_mem.WriteTo( labels_xml_file );
                        labels_xml_file.Close();
                      }
                      comp_list_mem.Position = 0;
                    }
                  }

                  FTDomainTools.CircuitChecker xref_adapter = new FTDomainTools.CircuitChecker();
                  // The checker queries run only when intitialize returns 0.
                  if ( xref_adapter.intitialize( comp_list_mem ) == 0 )
                  {

                    Dictionary<long, FTComponent> found_comps_ids = new Dictionary<long, FTComponent>();
                    // FindInvalidConnections yields connector IDs, and each is matched to a
                    // connector on a designated local component. When that connector's wire_info
                    // belongs_to_component, the owning component is marked; otherwise only the
                    // connector is marked.
                    var found_doubles_for_designations = xref_adapter.FindInvalidConnections( kb );
                    if ( found_doubles_for_designations != null && found_doubles_for_designations.Length > 0 )
                    {
                      Dictionary<long, FTConnector> all_geo_conns_ids = new Dictionary<long, FTConnector>();

                      foreach ( FTComponent comp in comps_with_designation )
                      {
                        foreach ( FTConnector conn in comp.GetAllConnectors( all_conns_designation ) )
                        {
                          // Add throws if two connectors share an ID; that lands in this block's
                          // catch and ends the checker step.
                          all_geo_conns_ids.Add( conn.ID, conn );
                        }
                      }

                      foreach ( long id in found_doubles_for_designations )
                      {
                        if ( all_geo_conns_ids.ContainsKey( id ) )
                        {
                          var conn = all_geo_conns_ids[id];
                          if ( conn != null )
                          {
                            if ( conn.wire_info != null && conn.wire_info.belongs_to_component )
                              conn.component.GraphProps.SetCompiled( warnings.DuplicatedIds.ComponentState );
                            else
                              conn.GraphProps.SetState( warnings.DuplicatedIds.ConnectorState );
                          }
                        }
                      }
                    }

                    // FindDuplicateDesignations yields component IDs. found_comps_ids is still
                    // empty here, so it is always filled from the designated local components
                    // before matching, and IDs of components outside comps mark nothing.
                    long[] found_doubles_for_texts = xref_adapter.FindDuplicateDesignations( kb );
                    if ( found_doubles_for_texts != null && found_doubles_for_texts.Length > 0 )
                    {
                      // find doubles only using texts
                      if ( found_comps_ids.Count < 1 )
                      {
                        foreach ( FTComponent comp in comps_with_designation )
                        {
                          found_comps_ids.Add( comp.ID, comp );
                        }
                      }
                      foreach ( long id in found_doubles_for_texts )
                      {
                        if ( found_comps_ids.ContainsKey( id ) )
                        {
                          var comp = found_comps_ids[id];
                          if ( comp != null )
                            comp.GraphProps.SetCompiled( warnings.DuplicatedIds.ComponentState );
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

            // An ID in the text-matching index that maps to more than one component counts as
            // ambiguous. The component with that ID and each listed component are marked only if
            // they are in comps.
            if ( warnings.AmbiguousTerminalStripReferences.Checked )
            {
              foreach ( long id in comps_with_ids_for_text_matching.Keys )
              {
                var comps_with_same = comps_with_ids_for_text_matching[id];
                if ( comps_with_same.Count > 1 )
                {
                  try
                  {
                    if ( comps_ids_dict.ContainsKey( id ) )
                    {
                      var ele = comps_ids_dict[id];
                      ele.GraphProps.SetCompiled( warnings.AmbiguousTerminalStripReferences.ComponentState );
                    }
                    foreach ( var industrial_ele in comps_with_same )
                    {
                      if ( comps_ids_dict.ContainsKey( industrial_ele.ID ) )
                      {
                        industrial_ele.GraphProps.SetCompiled( warnings.AmbiguousTerminalStripReferences.ComponentState );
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

          // Missing translations: compares each displayed line with its source line at the same
          // index; a text box whose two arrays differ in length is skipped.
          if ( warnings.MissingTranslations.Checked )
          {
            foreach ( FTComponent comp in comps )
            {
              if ( worker != null && worker.CancellationPending ) return null;

              try
              {
                if ( comp.GraphProps.text_box != null && comp.GraphProps.text_box.lines != null &&
                     comp.GraphProps.visible &&
                     comp.GraphProps.text_box.displayLines != null && comp.GraphProps.text_box.displayLines.Length == comp.GraphProps.text_box.lines.Length )
                {
                  for ( var i = 0; i < comp.GraphProps.text_box.displayLines.Length; i++ )
                  {
                    // A display line that ends with a tab, and equals the source once trailing
                    // tabs are trimmed, counts as untranslated. Example: source "Valve" shown as
                    // "Valve\t" is flagged, while "Ventil" is not. One hit suffices, hence the
                    // break.
                    if ( comp.GraphProps.text_box.displayLines[i] != null &&
                         comp.GraphProps.text_box.displayLines[i].EndsWith( "\t" ) &&
                         comp.GraphProps.text_box.displayLines[i].TrimEnd( '\t' ) == comp.GraphProps.text_box.lines[i] )
                    {
                      comp.GraphProps.SetCompiled( warnings.MissingTranslations.ComponentState );
                      break;
                    }
                  }
                }
              }
              catch
              {
              }
            }
          }
          // Flags any non-empty, non-placeholder source line whose display differs from it.
          // Example: source "Valve" shown as "Valve\t" differs, so one component can carry both
          // this state and the missing-translation state.
          if ( warnings.TranslatedNumbers.Checked )
          {
            foreach ( FTComponent comp in comps )
            {
              if ( worker != null && worker.CancellationPending ) return null;

              try
              {
                if ( comp.GraphProps.text_box != null && comp.GraphProps.text_box.lines != null &&
                     comp.GraphProps.visible &&
                     comp.GraphProps.text_box.displayLines != null && comp.GraphProps.text_box.displayLines.Length == comp.GraphProps.text_box.lines.Length )
                {
                  for ( var i = 0; i < comp.GraphProps.text_box.displayLines.Length; i++ )
                  {
                    string text = comp.GraphProps.text_box.lines[i];
                    if ( comp.GraphProps.text_box.displayLines[i] != text &&
                         !string.IsNullOrEmpty( text ) && !FTCompare.IsPlaceholder( text ) )
                    {
                      comp.GraphProps.SetCompiled( warnings.TranslatedNumbers.ComponentState );
                      break;
                    }
                  }
                }
              }
              catch
              {
              }
            }
          }

          // Unresolved links: protected text boxes are tested by their display lines, and bitmaps
          // by whether their image file exists.
          if ( warnings.UnresolvedLinks.Checked )
          {
            foreach ( FTComponent comp in comps )
            {
              if ( worker != null && worker.CancellationPending ) return null;

              try
              {
                if ( comp.GraphProps.text_box != null && comp.GraphProps.text_box.is_protected )
                {
                  if ( comp.GraphProps.visible && comp.GraphProps.text_box.displayLines != null )
                  {
                    for ( var i = 0; i < comp.GraphProps.text_box.displayLines.Length; i++ )
                    {
                      // A display line wrapped in angle brackets, such as "<Pump.Name>", is
                      // flagged; each such line sets the same state again.
                      if ( comp.GraphProps.text_box.displayLines[i] != null &&
                        comp.GraphProps.text_box.displayLines[i].StartsWith( "<" ) &&
                        comp.GraphProps.text_box.displayLines[i].EndsWith( ">" ) )
                      {
                        comp.GraphProps.SetCompiled( warnings.UnresolvedLinks.ComponentState );
                      }
                    }
                  }
                }
                else if ( comp.ObjType == FTObject.ObjectType.Bitmap )
                {
                  // Only a bitmap whose first layer-0 primitive is a filled rectangle with an
                  // image_link is checked; an empty Layers list throws into the per-component
                  // catch.
                  if ( comp.GraphProps.Layers[0].get_prim_count > 0 && comp.GraphProps.Layers[0].Primitives[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.FilledRectangle )
                  {
                    if ( comp.GraphProps.Layers[0].Primitives[0].image_link != null )
                    {
                      var image_path = comp.GraphProps.Layers[0].Primitives[0].image_link;
                      // A path with a single leading backslash is taken relative to the
                      // installation folder. Example: "\Images\a.png" becomes inst_path combined
                      // with "Images\a.png", while "\\host\share\a.png" stays as given.
                      if ( image_path != null && image_path.Length > 2 && image_path[0] == '\\' && image_path[1] != '\\' )
                      {
                        image_path = Path.Combine( SharedResources.inst_path, comp.GraphProps.Layers[0].Primitives[0].image_link.Substring( 1 ) );
                      }
                      if ( !File.Exists( image_path ) )
                      {
                        comp.GraphProps.SetCompiled( warnings.UnresolvedLinks.ComponentState );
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

          // A component is flagged when IsGroupStateChanged or IsVariantStateChanged reports a
          // change relative to ref_circ and prj.
          if ( warnings.CyclicReferences.Checked )
          {
            foreach ( FTComponent comp in comps )
            {
              if ( worker != null && worker.CancellationPending ) return null;

              try
              {
                if ( (comp.IsGroupStateChanged( ref_circ, prj ) || comp.IsVariantStateChanged( ref_circ, prj )) )
                {
                  comp.GraphProps.SetCompiled( warnings.CyclicReferences.ComponentState );
                }
              }
              catch
              {
              }
            }
          }

          // Caches component bounds from _f357b_ by ID for this check and for the two overlap
          // checks later, so each component's bounds are computed at most once.
          Dictionary<long, RectangleD> comps_geo = new Dictionary<long, RectangleD>( comps.Count );

          if ( warnings.OutsideDrawingArea.Checked )
          {
            foreach ( FTComponent comp in comps )
            {
              if ( worker != null && worker.CancellationPending ) return null;

              // Components with the Static z_order bit are never checked for leaving the page.
              if ( ( comp.GraphProps.z_order & FTComponent.ComponentGraphics._f3551_.Static ) != 0 )
              {
                // do nothing
              }
              else
              {
                if ( comp.GraphProps.visible )
                {
                  // Text components with no first display line are skipped.
                  if ( comp.GraphProps.text_box != null &&
                     ( comp.GraphProps.text_box.displayLines == null ||
                       comp.GraphProps.text_box.displayLines.Length < 1 ||
                       string.IsNullOrEmpty( comp.GraphProps.text_box.displayLines[0] ) ) )
                  {
                    continue;
                  }

                  RectangleD geo;
                  if ( comps_geo.ContainsKey( comp.ID ) )
                  {
                    geo = comps_geo[comp.ID];
                  }
                  else
                  {
                    comps_geo.Add( comp.ID, geo = comp.GraphProps._f357b_() );
                  }

                  // Bounds are shrunk before the test, so a slight overhang is tolerated.
                  // Components on a layer above 0 shrink by 1 per Inflate argument, and others by
                  // half their size capped at 20. Example: a 100 by 30 component gets arguments
                  // -20 and -15.
                  if ( comp.GraphProps.layer > 0 )
                  {
                    geo.Inflate( -1, -1 );
                  }
                  else
                  {
                    geo.Inflate( -System.Math.Min( System.Math.Abs( geo.Width / 2 ), 20 ), -System.Math.Min( System.Math.Abs( geo.Height / 2 ), 20 ) );
                  }

                  // With a non-zero rotation, the rotated corners from RotateRectangle are tested
                  // instead, and any corner off the page flags the component.
                  PointD[] p1_rot = null;
                  if ( !FTCompare.IsEqual( comp.GraphProps.rotation, 0f ) )
                  {
                    p1_rot = FTObject.RotateRectangle( geo, comp.GraphProps.rotation );
                  }

                  bool outside = false;
                  if ( p1_rot == null )
                  {
                    // The page spans 0,0 to page_rect.Width, page_rect.Height; only the page's
                    // size is used.
                    outside = geo.Left < 0 || geo.Top < 0 || geo.Left + geo.Width > page_rect.Width ||
                               geo.Top + geo.Height > page_rect.Height;
                  }
                  else
                  {
                    foreach ( PointD p in p1_rot )
                    {
                      if ( p.X < 0 || p.Y < 0 || p.X > page_rect.Width || p.Y > page_rect.Height )
                      {
                        outside = true;
                        break;
                      }
                    }
                  }

                  if ( outside )
                  {
                    // The warning goes to the group root, so the whole group is marked.
                    comp.GetGroupRoot().GraphProps.SetCompiled( warnings.OutsideDrawingArea.ComponentState );
                  }
                }
              }
            }
          }
          if ( warnings.UnassignedTerminals.Checked )
          {
            foreach ( FTComponent hyd_pnu_comp in comps )
            {
              if ( worker != null && worker.CancellationPending ) return null;

              // A hydraulic-pneumatic plug with a position below 1, or without a designation, is
              // unassigned.
              if ( hyd_pnu_comp.ObjType == FTObject.ObjectType.HydraulicPneumaticPlug && hyd_pnu_comp.plug != null )
              {
                if ( hyd_pnu_comp.plug.position < 1 ||
                     string.IsNullOrEmpty( hyd_pnu_comp.plug.designation ) )
                {
                  hyd_pnu_comp.GraphProps.SetCompiled( warnings.UnassignedTerminals.ComponentState );
                }
              }
            }
          }

          // Unassigned cables: a non-external cable in comps is flagged if its _f390c_ is empty.
          // It is also flagged unless some cable entry links to its ID without going over that
          // entry's _f2450_.
          if ( warnings.UnassignedCables.Checked )
          {
            FTComponent[] cable_entries = null;
            FTComponent[] cable_mounting_sockets = null;

            // When prj._f2dc7_(ref_circ) is true, entries and sockets come from the project
            // through _f4252_; otherwise they come from ref_circ alone.
            if ( prj != null && prj._f4252_ != null && prj._f2dc7_( ref_circ ) )
            {
              cable_entries = prj._f4252_._f2fef_();
            }
            else
            {
              cable_entries = ref_circ._f2fef_();
            }
            if ( prj != null && prj._f4252_ != null && prj._f2dc7_( ref_circ ) )
            {
              cable_mounting_sockets = prj._f4252_._f2ff0_( null, true );
            }
            else
            {
              cable_mounting_sockets = ref_circ._f2ff0_();
            }

            // table1 maps socket IDs to sockets; table2 collects the IDs of linked sockets that
            // have a wire list.
            Hashtable table1 = new Hashtable();
            if ( cable_mounting_sockets != null )
            {
              foreach ( FTComponent comp in cable_mounting_sockets )
              {
                table1[comp.ID] = comp;
              }
            }

            Hashtable table2 = new Hashtable();
            if ( cable_entries != null && table1.Count > 0 )
            {
              List<FTComponent> warning_cables = new List<FTComponent>();
              // Each entry sums the wire counts of its linked sockets. An entry with no _e160_, or
              // with a sum above _e160_._f2450_, goes to warning_cables. Example: an entry with
              // _f2450_ 4 linking sockets of 3 and 2 wires sums to 5 and is over.
              foreach ( FTComponent comp in cable_entries )
              {
                int use_quantity = 0;
                if ( comp._e160_ != null && comp._e160_.cables != null )
                {
                  foreach ( FTComponent.CableLinks.CableLink cable in comp._e160_.cables )
                  {
                    if ( table1.ContainsKey( cable._fd30_ ) )
                    {
                      FTComponent mount_sock = (FTComponent) table1[cable._fd30_];
                      if ( mount_sock.Cable != null && mount_sock.Cable.wires != null )
                      {
                        table2[cable._fd30_] = true;
                        use_quantity += mount_sock.Cable.wires.Count;
                      }
                    }
                  }
                }

                if ( comp._e160_ == null || use_quantity > comp._e160_._f2450_ )
                {
                  warning_cables.Add( comp );
                }
              }

              // Sockets linked from an over-used entry are removed from table2 even if another
              // entry also links them, so in the example both linked IDs leave table2.
              if ( warning_cables != null && warning_cables.Count > 0 )
              {
                foreach ( FTComponent comp in warning_cables )
                {
                  if ( comp._e160_ != null && comp._e160_.cables != null )
                  {
                    foreach ( FTComponent.CableLinks.CableLink cable in comp._e160_.cables )
                    {
                      if ( table2.ContainsKey( cable._fd30_ ) )
                      {
                        table2.Remove( cable._fd30_ );
                      }
                    }
                  }
                }
              }
            }

            // If table1 is empty, table2 stays empty, and every non-external cable component is
            // flagged.
            foreach ( FTComponent comp in comps )
            {
              if ( worker != null && worker.CancellationPending ) return null;

              if ( comp.ObjType == FTObject.ObjectType.Cable && comp.Cable != null && !comp.Cable.is_external )
              {
                if ( string.IsNullOrEmpty( comp.Cable._f390c_ ) || !table2.ContainsKey( comp.ID ) )
                {
                  comp.GraphProps.SetCompiled( warnings.UnassignedCables.ComponentState );
                }
              }
            }
          }

          // Superimposed components: compares each visible pair once, i before j, within the same
          // GroupParent.
          if ( warnings.SuperimposedObjects.Checked )
          {
            for ( int i = 0; i < comps.Count; i++ )
            {
              var comp1 = comps[i];
              if ( !comp1.GraphProps.visible )
                continue;

              if ( worker != null && worker.CancellationPending ) return null;

              // Plain graphics without a body, locked components and non-collidable components
              // take no part on either side of a pair.
              if ( ( comp1.ObjType != FTObject.ObjectType.Graphic || comp1.has_body ) &&
                   !comp1.is_locked &&
                   comp1.is_collidable )
              {
                RectangleD geo1;
                if ( comps_geo.ContainsKey( comp1.ID ) )
                {
                  geo1 = comps_geo[comp1.ID];
                }
                else
                {
                  comps_geo.Add( comp1.ID, geo1 = comp1.GraphProps._f357b_() );
                }

                // Plot bounds shrink by 6 per Inflate argument and other bounds by 1, so shapes
                // that only touch at their edges are not reported.
                if ( comp1.ObjType == FTObject.ObjectType.Plot )
                {
                  geo1.Inflate( -6, -6 );
                }
                else
                {
                  geo1.Inflate( -1, -1 );
                }

                PointD[] geo_p11 = null;
                if ( !FTCompare.IsEqual( comp1.GraphProps.rotation, 0f ) )
                {
                  geo_p11 = FTObject.RotateRectangle( geo1, comp1.GraphProps.rotation );
                }

                for ( int j = i + 1; j < comps.Count; j++ )
                {
                  var comp2 = comps[j];
                  if ( !comp2.GraphProps.visible )
                    continue;

                  if ( worker != null && worker.CancellationPending ) return null;

                  if ( comp1.GroupParent != comp2.GroupParent ) continue;

                  if ( ( comp2.ObjType != FTObject.ObjectType.Graphic || comp2.has_body ) &&
                       !comp2.is_locked &&
                       comp2.is_collidable )
                  {
                    RectangleD geo2;
                    if ( comps_geo.ContainsKey( comp2.ID ) )
                    {
                      geo2 = comps_geo[comp2.ID];
                    }
                    else
                    {
                      comps_geo.Add( comp2.ID, geo2 = comp2.GraphProps._f357b_() );
                    }

                    if ( comp2.ObjType == FTObject.ObjectType.Plot )
                    {
                      geo2.Inflate( -6, -6 );
                    }
                    else
                    {
                      geo2.Inflate( -1, -1 );
                    }

                    PointD[] geo_p22 = null;
                    if ( !FTCompare.IsEqual( comp2.GraphProps.rotation, 0f ) )
                    {
                      geo_p22 = FTObject.RotateRectangle( geo2, comp2.GraphProps.rotation );
                    }

                    // Chooses the intersection test by rotation: rectangle against rectangle, quad
                    // against quad, or a rotated quad against the other component's rectangle.
                    bool intersects = false;
                    if ( geo_p11 == null && geo_p22 == null )
                    {
                      intersects = geo1.IntersectsWith( geo2 );
                    }
                    else if ( geo_p11 != null && geo_p22 != null )
                    {
                      intersects = FTCompare.QuadsIntersect( geo_p11, geo_p22 );
                    }
                    else if ( geo_p11 != null && geo_p22 == null )
                    {
                      intersects = FTCompare.QuadIntersectsRect( geo_p11, geo2 );
                    }
                    else if ( geo_p11 == null && geo_p22 != null )
                    {
                      intersects = FTCompare.QuadIntersectsRect( geo_p22, geo1 );
                    }

                    if ( intersects )
                    {
                      // Components related by _f38c9_ are not reported. A plot paired with a body
                      // component is refined with IsCovering, in whichever order the two appear.
                      bool not_attached = !comp1._f38c9_( comp2, all_conns_on_same_component );
                      if ( not_attached )
                      {
                        if ( comp1.ObjType == FTObject.ObjectType.Plot && comp2.ObjType == FTObject.ObjectType.Component && comp2.GraphProps.Layers != null )
                        {
                          intersects = IsCovering( comp1, comp2 );
                        }
                        else
                        {
                          if ( comp2.ObjType == FTObject.ObjectType.Plot && comp1.ObjType == FTObject.ObjectType.Component && comp1.GraphProps.Layers != null )
                          {
                            intersects = IsCovering( comp2, comp1 );
                          }
                        }
                        if ( intersects )
                        {
                          // Parts sharing one group root are never reported against each other.
                          if ( comp1.is_part && comp2.is_part && comp1.GetGroupRoot() == comp2.GetGroupRoot() ) continue;

                          comp1.GraphProps.SetCompiled( warnings.SuperimposedObjects.ComponentState );
                          comp2.GraphProps.SetCompiled( warnings.SuperimposedObjects.ComponentState );
                        }
                      }
                    }
                  }
                }
              }
            }
          }

          // Wire designation check: lines are indexed by designation, from project components
          // first and from local components second.
          if ( warnings.DuplicatedIds.Checked )
          {
            try
            {
              List<FTConnector> connected_connectors = new List<FTConnector>();
              HashSet<long> found_in_circuit_id_wires = new HashSet<long>();

              if ( prj != null && prj._f4252_ != null )
              {
                var extended_circ_list = prj._f4252_.GetAllComponents( ref_circ.ID );
                if ( extended_circ_list != null )
                  foreach ( FTComponent comp in extended_circ_list )
                  {
                    if ( worker != null && worker.CancellationPending ) return null;
                    // For project components the last argument is null, while local components get
                    // the set. Only lines collected from comps are recorded in
                    // found_in_circuit_id_wires, and only those can be marked.
                    CollectLineDesignations( comp, lines_with_same_designation, connected_connectors, null );
                  }
              }

              foreach ( FTComponent comp in comps )
              {
                if ( worker != null && worker.CancellationPending ) return null;
                CollectLineDesignations( comp, lines_with_same_designation, connected_connectors, found_in_circuit_id_wires );
              }

              foreach ( string designation in lines_with_same_designation.Keys )
              {
                if ( worker != null && worker.CancellationPending ) return null;

                // When two or more lines share a designation, each local line is flagged if its
                // LineKey differs from that of any other line with that designation. Lines joining
                // the same two ends pass, and an exception while building keys counts as
                // different.
                if ( lines_with_same_designation[designation].Count > 1 )
                {
                  foreach ( FTLine line_ in lines_with_same_designation[designation] )
                  {
                    if ( found_in_circuit_id_wires.Contains( line_.ID ) )
                    {
                      bool not_same = false;
                      try
                      {
                        var str1 = LineKey( line_ );
                        foreach ( FTLine line_2 in lines_with_same_designation[designation] )
                        {
                          if ( line_ != line_2 )
                          {
                            var str2 = LineKey( line_2 );
                            if ( str1 != str2 ) // different connections
                            {
                              not_same = true;
                              break;
                            }
                          }
                        }
                      }
                      catch
                      {
                        not_same = true;
                      }
                      if ( not_same )
                      {
                        line_.GraphProps.SetState( warnings.DuplicatedIds.LineState );
                      }
                    }
                  }
                }
                // When a designation is used by both a line and a designated component, every
                // local line with it is flagged, and so is each such component that
                // ref_circ.FindComponent finds.
                if ( comps_with_same_designation.ContainsKey( designation ) ) // any connection with ambigous wire id?
                {
                  foreach ( FTLine line_ in lines_with_same_designation[designation] )
                  {
                    if ( found_in_circuit_id_wires.Contains( line_.ID ) )
                    {
                      line_.GraphProps.SetState( warnings.DuplicatedIds.LineState );
                    }
                  }
                  foreach ( FTComponent comp in comps_with_same_designation[designation] )
                  {
                    if ( ref_circ.FindComponent( comp.ID ) != null )
                      comp.GraphProps.SetCompiled( warnings.DuplicatedIds.ComponentState );
                  }
                }
              }
            }
            catch
            {
            }
          }

          // Line routing checks: each segment of a connected connector's line is tested against
          // other eligible components' bounds, against their connectors and against other lines.
          foreach ( FTComponent comp in comps )
          {
            if ( !comp.GraphProps.visible )
              continue;

            if ( worker != null && worker.CancellationPending ) return null;

            if ( comp.ObjType == FTObject.ObjectType.Graphic || comp.ConnectorCount <= 0 )
              continue;

            foreach ( FTConnector conn in comp.GetAllConnectors( all_connectors_on_branches ) )
            {
              if ( worker != null && worker.CancellationPending ) return null;

              // Only connectors with a partner and a line that has points take part.
              if ( conn.connection != null && conn.line != null && conn.line.GraphProps.point != null )
              {
                var geoPos = connector_to_point[conn.ID];
                var geoPos2 = connector_to_pointd[conn.ID];

                // conns is the touching free fluid group at this connector's point, if there is
                // one; its members are exempt from the lines-through-connectors test.
                var conns = free_pneu_hydro_connectors.ContainsKey( geoPos ) ? free_pneu_hydro_connectors[geoPos] : null;

                // 
                // check line segment 
                //
                for ( int i = 1; i < conn.line.GraphProps.point.Count; i++ )
                {
                  var p1 = conn.line.Point( i - 1 );
                  var p2 = conn.line.Point( i );
                  // A closed line tests only the segment from its first point to its last, and the
                  // break at the end of the loop stops it after one pass.
                  if ( conn.line.GraphProps.closed )
                  {
                    p1 = conn.line.Point( 0 );
                    p2 = conn.line.Point( conn.line.GraphProps.point.Count - 1 );
                  }
                  // Segments of length 0.9 or less are skipped.
                  if ( FTCompare.Distance( p1, p2 ) > 0.9 )
                  {
                    // Line points are relative to the connector's origin, so geoPos2 is added to
                    // them. The bounding rectangle is moved by 5 on each axis and widened by 1, so
                    // a straight segment still has area. Example: a connector at (100,50) with p1
                    // (0,0) and p2 (40,0) gives a rectangle at (105,55) of size 41 by 1.
                    var line1_rect = new RectangleD( geoPos2.X + System.Math.Min( p1.X, p2.X ) + 5,
                                                     geoPos2.Y + System.Math.Min( p1.Y, p2.Y ) + 5,
                                                     System.Math.Abs( p2.X - p1.X ) + 1,
                                                     System.Math.Abs( p2.Y - p1.Y ) + 1 );

                    //
                    // check coverers for bounding rectangle crossings
                    // 
                    foreach ( FTComponent coverer in comps )
                    {
                      if ( worker != null && worker.CancellationPending ) return null;

                      if ( !coverer.GraphProps.visible )
                        continue;

                      if ( coverer.ObjType == FTObject.ObjectType.Graphic || coverer.ConnectorCount <= 0 )
                        continue;

                      // A coverer must be visible, be non-graphic, have connectors and share
                      // comp's GroupParent.
                      if ( comp.GroupParent != coverer.GroupParent )
                        continue;

                      if ( warnings.SuperimposedObjects.Checked )
                      {
                        // A line crossing its own component or its partner's component is not
                        // reported.
                        if ( comp != coverer && conn.connection.component != coverer )
                        {
                          RectangleD geo1;
                          if ( comps_geo.ContainsKey( coverer.ID ) )
                          {
                            geo1 = comps_geo[coverer.ID];
                          }
                          else
                          {
                            comps_geo.Add( coverer.ID, geo1 = coverer.GraphProps._f357b_() );
                          }
                          // Coverer bounds shrink by 2 per Inflate argument, and rotations other
                          // than 0 and 180 use the rotated corners.
                          geo1.Inflate( -2, -2 );
                          bool intersects = false;

                          if ( !FTCompare.IsEqual( coverer.GraphProps.rotation, 0f ) &&
                               !FTCompare.IsEqual( coverer.GraphProps.rotation, 180f ) )
                          {
                            var p11 = FTObject.RotateRectangle( geo1, coverer.GraphProps.rotation );
                            intersects = FTCompare.QuadIntersectsRect( p11, line1_rect );
                          }
                          else
                          {
                            intersects = geo1.IntersectsWith( line1_rect );
                          }
                          // For a closed line, the rectangle hit is checked again against the
                          // exact segment.
                          if ( intersects && conn.line.GraphProps.closed )
                          {
                            var line2_rect = new LineSegmentD( geoPos2.X + p1.X + 5, geoPos2.Y + p1.Y + 5, geoPos2.X + p2.X + 5, geoPos2.Y + p2.Y + 5 );
                            if ( !FTCompare.IsEqual( coverer.GraphProps.rotation, 0f ) &&
                                 !FTCompare.IsEqual( coverer.GraphProps.rotation, 180f ) )
                            {
                              var p11 = FTObject.RotateRectangle( geo1, coverer.GraphProps.rotation );
                              intersects = line2_rect.IntersectsWith( p11 );
                            }
                            else
                            {
                              intersects = line2_rect.IntersectsWith( geo1 );
                            }
                          }

                          if ( intersects )
                          {
                            // A body component is further tested with IsCovering against
                            // _f347e_(i), and a false result clears the hit.
                            if ( coverer.ObjType == FTObject.ObjectType.Component && coverer.GraphProps.Layers != null )
                            {
                              intersects = IsCovering( conn.line._f347e_( i ), coverer );
                            }
                            if ( intersects )
                            {
                              conn.line.GraphProps.SetState( warnings.SuperimposedObjects.LineState );
                              coverer.GraphProps.SetCompiled( warnings.SuperimposedObjects.ComponentState );
                            }
                          }
                        }
                      }

                      if ( warnings.LinesThroughConnectors.Checked )
                      {
                        foreach ( FTConnector conn2 in coverer.GetAllConnectors( all_conns_crossing ) )
                        {
                          // A connector on the coverer, which may be comp itself, counts unless it
                          // is conn or its partner, is hidden, or sits on a plot or a line end.
                          if ( conn != conn2 && conn2.GraphProps.visible &&
                               conn.connection != conn2 &&
                               coverer.ObjType != FTObject.ObjectType.Plot && coverer.ObjType != FTObject.ObjectType.LineEnd )
                          {
                            // Connectors in a touching free fluid group at either end of the line
                            // are exempt.
                            if ( conns == null || !conns.Contains( conn2 ) )
                            {
                              bool exist = false;
                              var geoPos2b = connector_to_point[conn.connection.ID];
                              if ( free_pneu_hydro_connectors.ContainsKey( geoPos2b ) )
                              {
                                all_conns_at_same_pos_lst = free_pneu_hydro_connectors[geoPos2b];
                                exist = all_conns_at_same_pos_lst.Contains( conn2 );
                              }
                              if ( !exist )
                              {
                                var pos2 = connector_to_pointd[conn2.ID];
                                // Each connector is treated as a 10 by 10 box at its origin;
                                // overlap with the segment rectangle flags both the line and that
                                // connector.
                                RectangleD rect2 = new RectangleD( pos2.X, pos2.Y, 10, 10 );
                                bool intersects = rect2.IntersectsWith( line1_rect );
                                if ( intersects && conn.line.GraphProps.closed )
                                {
                                  var line2_rect = new LineSegmentD( geoPos2.X + p1.X + 5, geoPos2.Y + p1.Y + 5, geoPos2.X + p2.X + 5, geoPos2.Y + p2.Y + 5 );
                                  intersects = line2_rect.IntersectsWith( rect2 );
                                }
                                if ( intersects )
                                {
                                  conn.line.GraphProps.SetState( warnings.LinesThroughConnectors.LineState );
                                  conn2.GraphProps.SetState( warnings.LinesThroughConnectors.ConnectorState );
                                }
                              }
                            }
                          }
                        }
                      }

                      if ( warnings.SuperimposedLines.Checked )
                      {
                        // Superimposed lines: compares this segment with each segment of other
                        // connected, open lines reached through the coverer's connectors.
                        foreach ( FTConnector conn2 in coverer.GetAllConnectors( all_conns_lines ) )
                        {
                          if ( conn != conn2 && conn2.connection != null &&
                               conn2.line != null && conn2.line.GraphProps.point != null && !conn2.line.GraphProps.closed )
                          {
                            var pos2 = connector_to_pointd[conn2.ID];

                            for ( int j = 1; j < conn2.line.GraphProps.point.Count; j++ )
                            {
                              var p21 = conn2.line.Point( j - 1 );
                              var p22 = conn2.line.Point( j );
                              if ( FTCompare.Distance( p21, p22 ) > 0.9 )
                              {
                                // Two segments overlap when both are vertical, lie within 1.0 of
                                // each other in absolute X and have overlapping Y ranges; two
                                // horizontal segments are treated the same way with the axes
                                // swapped. This side uses the rounded geoPos, the other side the
                                // exact origin. Example: X 105 spanning Y 50 to 90 against X 105.4
                                // spanning Y 80 to 120 overlaps.
                                if ( ( FTCompare.IsEqual( p1.X, p2.X ) && FTCompare.IsEqual( p21.X, p22.X ) &&
                                       System.Math.Abs( geoPos.X + p1.X - ( pos2.X + p21.X ) ) < 1.0 &&
                                       RangesOverlap( geoPos.Y + p1.Y, geoPos.Y + p2.Y, pos2.Y + p21.Y, pos2.Y + p22.Y ) ) ||
                                     ( FTCompare.IsEqual( p1.Y, p2.Y ) && FTCompare.IsEqual( p21.Y, p22.Y ) &&
                                       System.Math.Abs( geoPos.Y + p1.Y - ( pos2.Y + p21.Y ) ) < 1.0 &&
                                       RangesOverlap( geoPos.X + p1.X, geoPos.X + p2.X, pos2.X + p21.X, pos2.X + p22.X ) ) )
                                {
                                  conn.line.GraphProps.SetState( warnings.SuperimposedLines.LineState );
                                  conn2.line.GraphProps.SetState( warnings.SuperimposedLines.LineState );
                                  // After one match, the rest of conn2's line is skipped.
                                  break;
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                  if ( conn.line.GraphProps.closed )
                    break;
                }
              }
            }
          }

          // Duplicated cross references: divided-page connections are grouped by link_name. A name
          // used more than twice flags each local holder, and a name used once gets LostLink
          // instead; a pair is left alone. Example: names A, A, A, B flag the three A's and mark B
          // as lost.
          if ( warnings.DuplicatedCrossReferences.Checked )
          {
            FTComponent[] devided_page_connections = null;
            if ( prj != null && prj._f4252_ != null && prj._f2dc7_( ref_circ ) )
            {
              devided_page_connections = prj._f4252_.GetDividedPageConnections( true );
            }
            else
            {
              devided_page_connections = ref_circ.GetDividedPageConnections();
            }

            var warning_list = new Dictionary<string, List<long>>();

            if ( devided_page_connections != null && devided_page_connections.Length > 0 )
            {
              foreach ( FTComponent devided_page_connection in devided_page_connections )
              {
                if ( !string.IsNullOrEmpty( devided_page_connection.link_name ) )
                {
                  if ( !warning_list.ContainsKey( devided_page_connection.link_name ) )
                  {
                    warning_list.Add( devided_page_connection.link_name, new List<long>( 1 ) );
                  }
                  List<long> ids = warning_list[devided_page_connection.link_name];
                  ids.Add( devided_page_connection.ID );
                }
              }
            }
            // comp_dict.Add throws on a repeated ID, which ends the run through the outer catch.
            Dictionary<long, FTComponent> comp_dict = new Dictionary<long, FTComponent>( comps.Count );
            foreach ( FTComponent comp_ in comps )
            {
              comp_dict.Add( comp_.ID, comp_ );
            }
            foreach ( List<long> ids in warning_list.Values )
            {
              if ( ids.Count > 2 )
              {
                foreach ( long id in ids )
                {
                  if ( comp_dict.ContainsKey( id ) )
                    comp_dict[id].GraphProps.SetCompiled( warnings.DuplicatedCrossReferences.ComponentState );
                }
              }
              else if ( ids.Count == 1 )
              {
                foreach ( long id in ids )
                {
                  if ( comp_dict.ContainsKey( id ) )
                    comp_dict[id].GraphProps.SetCompiled( FTComponent.ComponentGraphics.StateFlags.LostLink );
                }
              }
            }
          }
          // Sub-project links: the IDs gathered by CollectSubProjectIds from the project or from
          // ref_circ count as known, and a component pointing to a positive ID missing from that
          // set gets LostLink.
          if ( warnings.UnresolvedLinks.Checked )
          {
            HashSet<long> lost_sub_prj_ids = new HashSet<long>();
            if ( prj != null && prj._f4252_ != null && prj._f2dc7_( ref_circ ) )
              prj._f4252_.CollectSubProjectIds( lost_sub_prj_ids );
            else
              ref_circ.CollectSubProjectIds( lost_sub_prj_ids );
            if ( lost_sub_prj_ids != null )
            {
              foreach ( FTComponent comp_ in comps )
              {
                if ( comp_.sub_project_id > 0 && !lost_sub_prj_ids.Contains( comp_.sub_project_id ) )
                  comp_.GraphProps.SetCompiled( FTComponent.ComponentGraphics.StateFlags.LostLink );
              }
            }
          }
        }
        catch
        {
        }
        // The same list reference is returned, and every result lives in its members' GraphProps.
        return comps;
        }
    }
}
