using System;
using System.Collections.Generic;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Lists comp under its designation in the form the domain checker reads (SharedResources.FormatLabel,
        /// as XMLInOut._f4926_ writes it), so CheckWarnings can count components sharing one designation.
        /// A component already listed under that designation is not listed twice.
        /// </summary>
        private static void AddDesignation( Dictionary<string, ComponentList<FTComponent>> comps_with_same_designation,
            Dictionary<long, ComponentList<FTComponent>> comps_with_ids_for_text_matching, FTComponent comp )
        {
            if ( string.IsNullOrEmpty( comp.designation ) )
                return;
            var designation = SharedResources.FormatLabel( comp.designation );
            ComponentList<FTComponent> list;
            if ( !comps_with_same_designation.TryGetValue( designation, out list ) )
            {
                list = new ComponentList<FTComponent>();
                comps_with_same_designation.Add( designation, list );
            }
            if ( !list.Contains( comp ) )
                list.Add( comp );
        }

        /// <summary>
        /// Lists every designated line that hangs on a connector of comp under its designation (same form as
        /// AddDesignation). A line reached from both of its ends is listed once: the connectors already
        /// visited are kept in connected_connectors. When found_ids is given, the IDs of the lines found are
        /// added to it (the lines that may be marked).
        /// </summary>
        private static void CollectLineDesignations( FTComponent comp, Dictionary<string, List<FTLine>> lines_with_same_designation,
            List<FTConnector> connected_connectors, HashSet<long> found_ids )
        {
            foreach ( FTConnector conn in comp.GetAllConnectors() )
            {
                FTLine line = conn.line;
                if ( line == null || string.IsNullOrEmpty( line.designation ) )
                    continue;
                if ( conn.connection != null && connected_connectors.Contains( conn.connection ) )
                    continue;
                connected_connectors.Add( conn );
                var designation = SharedResources.FormatLabel( line.designation );
                List<FTLine> list;
                if ( !lines_with_same_designation.TryGetValue( designation, out list ) )
                {
                    list = new List<FTLine>();
                    lines_with_same_designation.Add( designation, list );
                }
                if ( !list.Contains( line ) )
                    list.Add( line );
                if ( found_ids != null )
                    found_ids.Add( line.ID );
            }
        }

        /// <summary>
        /// True when the ranges a1..a2 and b1..b2 (either order) share more than one point; ranges that
        /// only touch at an end do not overlap.
        /// </summary>
        private static bool RangesOverlap( double a1, double a2, double b1, double b2 )
        {
            return Math.Max( Math.Min( a1, a2 ), Math.Min( b1, b2 ) ) < Math.Min( Math.Max( a1, a2 ), Math.Max( b1, b2 ) );
        }

        /// <summary>
        /// True when the box of plot meets the drawn extent of one of comp's layers.
        /// </summary>
        private static bool IsCovering( FTComponent plot, FTComponent comp )
        {
            RectangleD plot_rect = plot.GraphProps._f357b_();
            foreach ( PointD[] quad in GetLayerQuads( comp ) )
            {
                if ( FTCompare.QuadIntersectsRect( quad, plot_rect ) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the line segment crosses the drawn extent of one of coverer's layers.
        /// </summary>
        private static bool IsCovering( LineSegmentD segment, FTComponent coverer )
        {
            foreach ( PointD[] quad in GetLayerQuads( coverer ) )
            {
                if ( segment.IntersectsWith( quad ) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The extents of comp's visible layers on the page, each as four corners: scaled, turned about the
        /// component's centre and moved to it, as ComponentGraphics.GetRealExtent places them (layers without
        /// primitives count only when no layer has any).
        /// </summary>
        private static List<PointD[]> GetLayerQuads( FTComponent comp )
        {
            var quads = new List<PointD[]>();
            var graph = comp.GraphProps;
            if ( graph == null || graph.Layers == null )
                return quads;
            bool any_primitives = false;
            foreach ( var layer in graph.Layers )
            {
                if ( layer != null && layer.get_prim_count > 0 )
                {
                    any_primitives = true;
                    break;
                }
            }
            var center = new PointD( graph.origin.X + graph.extent.Width / 2.0, graph.origin.Y + graph.extent.Height / 2.0 );
            foreach ( var layer in graph.Layers )
            {
                if ( layer == null || !layer.visible || ( any_primitives && layer.get_prim_count <= 0 ) )
                    continue;
                RectangleD r = layer.GetRealExtent();
                double x1 = r.X * graph.scale_x, x2 = ( r.X + r.Width ) * graph.scale_x;
                double y1 = r.Y * graph.scale_y, y2 = ( r.Y + r.Height ) * graph.scale_y;
                var page_rect = new RectangleD( Math.Min( x1, x2 ) + center.X, Math.Min( y1, y2 ) + center.Y, Math.Abs( x2 - x1 ), Math.Abs( y2 - y1 ) );
                quads.Add( FTObject.RotateRectangle( page_rect, center, graph.rotation ) );
            }
            return quads;
        }
    }
}
