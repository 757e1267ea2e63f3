/*
 * Stores where a component's graphics sit and how large they are, snapshots them before a move so
 * the move can be undone, and lists, searches and sorts the component's connectors. Connectors
 * live in the graphics layers' _f36d1_ collections; GetAllConnectors gathers them into an array
 * cached in _f3574_, and most lookups here walk that cached array, so a cache reset is needed
 * after connectors are added. SaveBeforeMove and RestoreBeforeMove are meant to be called as a
 * pair around an interactive change, and they cover the graphics, their layers and each
 * connector's line. CollectConnectedComponents walks connections, lines, dependents and group
 * parents to find every component reachable from this one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FTLib
{
    /// <summary>
    /// Electrical components are located on drawing level or inside a group.
    /// </summary>
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        public class RulerInfo
        {
            public long Id;
            public double Offset;
            public FTComponent[] rulers;
        }

        public static Dictionary<FTComponent, bool> TerminatorGroupCache = new Dictionary<FTComponent, bool>();

        public partial class ComponentGraphics
        {
            public const double STRETCH_MINIMUM = 0.01; // minimum 1 % of original size
            public const double STRETCH_MAXIMUM = 100; // maximum 10000 % of original size
            public PointD origin;
            public PointD originBeforeMove; // origin saved before movement
            public SizeD extent;
            public SizeD extentBeforeMove; // size saved before movement
            public double scaleXBeforeMove = 1.0; // scale_x saved before movement
            public double scaleYBeforeMove = 1.0; // scale_y saved before movement
            public double rotationBeforeMove = 0.0; // rotation saved before movement
            private RectangleD elementBounds;
            public const int DefaultSize = 18;
            /// <summary>
            /// Factors are multiplied by this and cast to int before they are compared, so a scale
            /// of 1.0 gives 100 and a rotation under 0.01 degree gives 0.
            /// </summary>
            public const int PrecisionFactor = 100;

            /// <summary>
            /// Compares the name with each defined FontStyle value's ToString, case-sensitively, so
            /// only single names such as "Bold" match; a combined value written as "Bold, Italic"
            /// is not among the values Enum.GetValues yields and falls back to Regular, as does
            /// null or any unknown text.
            /// </summary>
            public static FontStyle ParseFontStyle(string name)
            {
                foreach (FontStyle style in Enum.GetValues(typeof(FontStyle)))
                    if (style.ToString() == name)
                        return style;
                return FontStyle.Regular;
            }

            /// <summary>
            /// Finds the _f354f_ value whose ToString equals the text exactly (case-sensitive); any
            /// other text, including null, gives _f354f_.None rather than throwing.
            /// </summary>
            public static _f354f_ ParseHorizontalAdjustment(string adj_str)
            {
                foreach (_f354f_ a in Enum.GetValues(typeof(_f354f_)))
                    if (a.ToString() == adj_str)
                        return a;
                return _f354f_.None;
            }

            /// <summary>
            /// Same exact-name lookup as the horizontal parse but for _f3550_, with _f3550_.None as
            /// the result for unknown or null text.
            /// </summary>
            public static _f3550_ ParseVerticalAdjustment(string adj_str)
            {
                foreach (_f3550_ a in Enum.GetValues(typeof(_f3550_)))
                    if (a.ToString() == adj_str)
                        return a;
                return _f3550_.None;
            }

            /// <summary>
            /// Maps only ADJ_LEFT and ADJ_RIGHT to their own values; every other ADJUSTMENTTYPE,
            /// vertical ones such as ADJ_TOP included, ends up as Center.
            /// </summary>
            private static _f354f_ ToHorizontalAdjustment(ADJUSTMENTTYPE adj)
            {
                _f354f_ result = _f354f_.Center;
                if (adj == ADJUSTMENTTYPE.ADJ_LEFT)
                    result = _f354f_.Left;
                if (adj == ADJUSTMENTTYPE.ADJ_RIGHT)
                    result = _f354f_.Right;
                if (adj == ADJUSTMENTTYPE.ADJ_CENTER)
                    result = _f354f_.Center;
                return result;
            }

            /// <summary>
            /// Maps ADJ_TOP, ADJ_BASELINE and ADJ_BOTTOM; everything else, ADJ_CENTER and
            /// horizontal values such as ADJ_LEFT included, keeps the Center default.
            /// </summary>
            private static _f3550_ ToVerticalAdjustment(ADJUSTMENTTYPE adj)
            {
                _f3550_ result = _f3550_.Center;
                if (adj == ADJUSTMENTTYPE.ADJ_TOP)
                    result = _f3550_.Top;
                if (adj == ADJUSTMENTTYPE.ADJ_BASELINE)
                    result = _f3550_.Baseline;
                if (adj == ADJUSTMENTTYPE.ADJ_BOTTOM)
                    result = _f3550_.Bottom;
                return result;
            }

            /// <summary>
            /// Midpoint of the box from origin and extent: origin (10, 20) with extent (30, 40)
            /// gives (25, 40); bottom and right are the far edges, here 60 and 40.
            /// </summary>
            public PointD center { get { return new PointD(origin.X + extent.Width / 2, origin.Y + extent.Height / 2); } }
            public double bottom { get { return origin.Y + extent.Height; }  }
            public double right { get { return origin.X + extent.Width; } }
            /// <summary>
            /// Same midpoint computed from the snapshot taken by SaveBeforeMove, so it reflects the
            /// last saved pose, not the current one.
            /// </summary>
            public PointD centerBeforeMove {  get  { return new PointD(originBeforeMove.X + extentBeforeMove.Width / 2, originBeforeMove.Y + extentBeforeMove.Height / 2); } }

            /// <summary>
            /// Snapshots origin, extent, scales, rotation and highlight state, then walks each
            /// layer to save its reference point and each of its connectors' state; for connectors
            /// with a line that has points, it also copies the line's _f196c_ into _f3453_ and lets
            /// the line run _f34b7_. RestoreBeforeMove reads exactly these fields back, so it only
            /// gives the pre-move pose if this ran first; otherwise the scale and rotation defaults
            /// of 1.0 and 0.0 come back.
            /// </summary>
            public void SaveBeforeMove() // save origin & extent before movement
            {
                originBeforeMove = origin;
                extentBeforeMove = extent;
                scaleXBeforeMove = scale_x;
                scaleYBeforeMove = scale_y;
                _f3454_ = state;
                rotationBeforeMove = rotation;
                foreach (ComponentGraphics.GraphicsLayer layer in Layers)
                {
                    // reference_x goes into _f36d3_ while reference_y uses the plainly named
                    // field; RestoreBeforeMove reads both back in the same pairing.
                    layer._f36d3_ = layer.reference_x;
                    layer.reference_y_before_move = layer.reference_y;
                    if (layer._f36d1_ != null)
                        foreach (FTConnector con in layer._f36d1_)
                        {
                            con.GraphProps._f3454_ = con.GraphProps.state;
                            // Lines without a point collection are skipped here and in
                            // RestoreBeforeMove alike, so their state is neither saved nor
                            // restored.
                            if (con.line != null && con.line.GraphProps.point != null)
                            {
                                con.line.GraphProps._f3453_ = con.line.GraphProps._f196c_;
                                con.line.GraphProps._f3454_ = con.line.GraphProps.state;
                                con.line._f34b7_();
                            }
                        }
                }
            }

            /// <summary>
            /// Writes back every value SaveBeforeMove stored, layer reference points and connector
            /// and line states included, and calls the line's _f34b6_ where the save called
            /// _f34b7_; the saved copies are left in place, so restoring twice gives the same
            /// result.
            /// </summary>
            public void RestoreBeforeMove() // restore old origin & extent
            {
                extent = extentBeforeMove;
                origin = originBeforeMove;
                scale_x = scaleXBeforeMove;
                scale_y = scaleYBeforeMove;
                rotation = rotationBeforeMove;
                state = _f3454_;
                foreach (ComponentGraphics.GraphicsLayer layer in Layers)
                {
                    layer.reference_x = layer._f36d3_;
                    layer.reference_y = layer.reference_y_before_move;
                    if (layer._f36d1_ != null)
                        foreach (FTConnector con in layer._f36d1_)
                        {
                            con.GraphProps.state = con.GraphProps._f3454_;
                            if (con.line != null && con.line.GraphProps.point != null)
                            {
                                con.line.GraphProps.state = con.line.GraphProps._f3454_;
                                con.line._f34b6_();
                            }
                        }
                }
            }

            public double NormalizedRotation // value from 0 to just under 360 degrees
            {
                get
                {
                    // Folds any angle into the range by whole turns: -90 becomes 270 and 725
                    // becomes 5, while exactly 360 becomes 0.
                    double angle = rotation;
                    while (angle < 0)
                        angle += 360;
                    while (angle >= 360)
                        angle -= 360;
                    return angle;
                }
            }

            private HighlightState _f3549_ = HighlightState.Normal; // backing field of state (FTConnector's graphics has the same pair)
            public HighlightState _f3454_ = HighlightState.Normal; // state saved before movement
            public bool _f3544_ = true;  // "visible" of a label owned by a connector (written instead of visible)
            public bool _f3ff_ = false;  // "show-contact-number"

            public HighlightState state
            {
                get { return _f3549_; }
                set { _f3549_ = value; }
            }

            /// <summary>
            /// The setter does nothing when the mode is unchanged; only a change into BinaryOutput
            /// makes each layer run _f359f_, and a change to any other mode just stores the value.
            /// </summary>
            public SignalHighlight DisplayMode
            {
                get { return connector_mode; }
                set
                {
                    if (connector_mode != value)
                    {
                        connector_mode = value;
                        if (connector_mode == SignalHighlight.BinaryOutput)
                            if (Layers != null && Layers.Length > 0)
                                foreach (GraphicsLayer layer in Layers)
                                   layer._f359f_();
                    }
                }
            }

            /// <summary>
            /// Joint data of the graphics, made on the first write of a Joint property.
            /// </summary>
            public class JointData
            {
                public bool _f3552_;   // JointActive
                public double _f3553_; // JointValue1
                public double _f3554_; // JointValue2
                public double _f3555_; // JointValue3
                public double _f3556_; // JointValue4
            }

            /// <summary>
            /// Stays null until a Joint property is written, so graphics that never use joints
            /// carry no JointData; every getter treats null as inactive with zero values.
            /// </summary>
            private JointData _f355d_ = null;

            /// <summary>
            /// Writing JointActive always creates the data, even when false is written, whereas the
            /// value setters below create it only for a nonzero value.
            /// </summary>
            public bool JointActive { get { return _f355d_ != null && _f355d_._f3552_; } set { if (_f355d_ == null) _f355d_ = new JointData(); _f355d_._f3552_ = value; } }
            /// <summary>
            /// A zero write is ignored entirely, so after JointValue1 = 5 and then JointValue1 = 0
            /// the getter still returns 5; the same holds for JointValue2 to JointValue4.
            /// </summary>
            public double JointValue1 { get { return _f355d_ == null ? 0 : _f355d_._f3553_; } set { if (value != 0) { if (_f355d_ == null) _f355d_ = new JointData(); _f355d_._f3553_ = value; } } }
            public double JointValue2 { get { return _f355d_ == null ? 0 : _f355d_._f3554_; } set { if (value != 0) { if (_f355d_ == null) _f355d_ = new JointData(); _f355d_._f3554_ = value; } } }
            public double JointValue3 { get { return _f355d_ == null ? 0 : _f355d_._f3555_; } set { if (value != 0) { if (_f355d_ == null) _f355d_ = new JointData(); _f355d_._f3555_ = value; } } }
            public double JointValue4 { get { return _f355d_ == null ? 0 : _f355d_._f3556_; } set { if (value != 0) { if (_f355d_ == null) _f355d_ = new JointData(); _f355d_._f3556_ = value; } } }

            /// <summary>
            /// Follows parent_graphics upward by recursion until a graphics object with no parent
            /// is reached; a top-level graphics object returns itself.
            /// </summary>
            public ComponentGraphics GetRootGraphics()
            {
                if (parent_graphics == null)
                    return this;
                return parent_graphics.GetRootGraphics();
            }
        }
    
        private static FTDomainTools.FTTextPositionManager idp = null;
        private static object syncLock = new object();
        private static long sequence = 0L;

        /// <summary>
        /// Returns the cached array at once when it exists, in which case the passed list is
        /// neither cleared nor filled; otherwise the list serves only as a scratch buffer and the
        /// result is a fresh array copied from it. Callers share the cached array, so changing its
        /// elements is seen by every later caller until the cache is reset.
        /// </summary>
        public FTConnector[] GetAllConnectors(List<FTConnector> list)
        {
            if (_f3574_ != null)
                return _f3574_;
            if (list != null)
                list.Clear();
                
            else
                list = new List<FTConnector>();
            try
            {
                // Text objects cache an empty array, so they never report connectors even if their
                // layers hold some.
                if (ObjType == ObjectType.Text)
                    return (_f3574_ = list.ToArray());
                if (GraphProps != null && GraphProps.Layers != null)
                    foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                        if (layer._f36d1_ != null)
                            foreach (FTConnector con in layer._f36d1_)
                                list.Add(con);
            }
            catch { }
            // Any exception during the walk is swallowed and whatever was collected up to that
            // point is cached as the result.
            return _f3574_ = list.ToArray();
        }

        /// <summary>
        /// Works like GetAllConnectors but keeps only connectors whose _f39a5_ is set, and caches
        /// them separately in _f3958_.
        /// </summary>
        public FTConnector[] GetInfoConnectors(List<FTConnector> list)
        {
            if (_f3958_ != null)
                return _f3958_;
            if (list != null)
                list.Clear();
            else
                list = new List<FTConnector>();
            try
            {
                if (ObjType == ObjectType.Text)
                    return (_f3958_ = list.ToArray());
                if (GraphProps != null && GraphProps.Layers != null)
                    foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                        if (layer._f36d1_ != null)
                            foreach (FTConnector con in layer._f36d1_)
                                if (con._f39a5_ != null)
                                    list.Add(con);
            }
            catch { }
            return _f3958_ = list.ToArray();
        }
        /// <summary>
        /// Not cached: each call refills and returns the given list itself (or a new one when
        /// null), so the caller's list is the result; Text objects get it back empty.
        /// </summary>
        public List<FTConnector> GetSortedConnectors(List<FTConnector> list)
        {
            if (list != null)
                list.Clear();
            else
                list = new List<FTConnector>();
            try
            {
                if (ObjType == ObjectType.Text)
                    return list;
                if (GraphProps != null && GraphProps.Layers != null)
                {
                    foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                    {
                        if (layer._f36d1_ != null)
                            foreach (FTConnector con in layer._f36d1_)
                                list.Add(con);
                    }
                   
                    // Ordering comes from ConnectorGridColumnComparer; an exception there is
                    // swallowed and leaves the list partly or wholly unsorted.
                    if (list.Count > 0)
                        list.Sort(new FTCircuit.ConnectorGridColumnComparer());
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// The cache test here only skips a call; GetAllConnectors(null) checks it again and builds
        /// it when missing.
        /// </summary>
        public FTConnector[] GetAllConnectors()
        {
            if (_f3574_ != null)
                return _f3574_;
            return GetAllConnectors(null);
        }

        /// <summary>
        /// Keeps IDs of connectors whose IsFree is true; the set collapses connectors sharing an ID
        /// into one entry.
        /// </summary>
        public HashSet<long> GetFlaggedConnectorIds()
        {
            HashSet<long> ids = new HashSet<long>();
            foreach (FTConnector con in GetAllConnectors())
                if (con.IsFree)
                    ids.Add(con.ID);
            return ids;
        }

        public List<FTConnector> GetFlaggedConnectors()
        {
            List<FTConnector> result = new List<FTConnector>();
            foreach (FTConnector con in GetAllConnectors())
                if (con.IsFree)
                    result.Add(con);
            return result;
        }

        public List<FTConnector> GetConnectedConnectors()
        {
            List<FTConnector> result = new List<FTConnector>();
            foreach (FTConnector con in GetAllConnectors())
                if (con.connection != null)
                    result.Add(con);
            return result;
        }

        /// <summary>
        /// Each kind number present among the connectors clears its flag, and the first kind still
        /// absent wins in the order 6, 4, 2, 8. With connectors of kinds 6 and 4 only, 2 is
        /// returned; with no connectors, 6. When all four kinds are present, or an exception
        /// occurs, the result is 5.
        /// </summary>
        public int GetPreferredConnectorKind()
        {
            try
            {
                bool bSingle = true, bLineH = true, bLineV = true, bTP = true;
                foreach (FTConnector con in GetAllConnectors())
                {
                    if (con._f39bc_() == 4)
                        bSingle = false;
                    if (con._f39bc_() == 6)
                        bLineH = false;
                    if (con._f39bc_() == 8)
                        bLineV = false;
                    if (con._f39bc_() == 2)
                        bTP = false;
                }
                if (bLineH)
                    return 6;
                if (bSingle)
                    return 4;
                if (bTP)
                    return 2;
                if (bLineV)
                    return 8;
            }
            catch {}
            return 5;
        }

        /// <summary>
        /// Answers only for a connector that belongs to this component and has a gate mapping;
        /// anything else gets an empty list. A null gal_cons means every connected connector
        /// counts.
        /// </summary>
        public List<FTConnector> GetGateConnectors(FTConnector con, List<string> gal_cons)
        {
            if (con.MoGateMapping != null && con.component == this)
            {
                if (gal_cons == null)
                    return GetConnectedConnectors();
                foreach (string str in gal_cons)
                {
                    // Each string is one group of mapping names separated by spaces or tabs. With
                    // groups "1 2" and "3 4" and a connector mapped "3", the result is every
                    // connected connector mapped "3" or "4", the given connector included when
                    // connected; only the first group holding the mapping is used.
                    List<string> cons = new List<string>(str.Split(" \t".ToCharArray()));
                    if (cons.Contains(con.MoGateMapping))
                    {
                        List<FTConnector> res = new List<FTConnector>();
                        foreach (FTConnector other in GetAllConnectors())
                            if (other.connection != null && other.MoGateMapping != null && cons.Contains(other.MoGateMapping))
                                res.Add(other);
                        return res;
                    }
                }     
            }
            return new List<FTConnector>();
        }

        /// <summary>
        /// Gives the domain of the first connector in cache order, or Domain.NA when the component
        /// has none.
        /// </summary>
        public Domain GetFirstConnectorType()
        {
            foreach (FTConnector con in GetAllConnectors())
                return con.domain;
            return Domain.NA;
        }

        /// <summary>
        /// Returns the connectors sorted by position, row-wise by default and column-wise when
        /// american_standard is set; virtual inherited connectors (those whose _f39a5_._f3986_ is
        /// true) are left out unless list_also_virtual_inherited_cons is set.
        /// </summary>
        public FTConnector[] GetConnectorsInOrder(bool list_also_virtual_inherited_cons, bool normal_position, bool american_standard = false)
        {
            double store_rotation = GraphProps.rotation;
            double store_orientation_x = GraphProps.scale_x;
            double store_orientation_y = GraphProps.scale_y;
            // With normal_position the rotation and scales are set to neutral values for the
            // duration of the sort; because the catch swallows any failure before the restore
            // below, the saved values are always written back.
            if (normal_position)
            {
                GraphProps.rotation = 0;
                GraphProps.scale_x = GraphProps.scale_y = 1;
            }
            List<FTConnector> result = new List<FTConnector>();
            try
            {
                foreach (FTConnector connector in GetAllConnectors())
                    if (list_also_virtual_inherited_cons || (connector._f39a5_ == null || !connector._f39a5_._f3986_))
                        result.Add(connector);
                if (american_standard)
                    result.Sort(new FTCircuit.ConnectorColumnComparer());
                else
                    result.Sort(new FTCircuit.ConnectorRowComparer());
                               
            }
            catch { }
            if (normal_position)
            {
                GraphProps.rotation = store_rotation;
                GraphProps.scale_x = store_orientation_x;
                GraphProps.scale_y = store_orientation_y;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Depth-first walk keyed by component ID that follows direct connections, lines on both
        /// ends of each connector, the dependents from _f395f_, _f388c_ and _f388a_, and the group
        /// parent.
        /// </summary>
        internal void CollectConnectedComponents(Dictionary<long, FTComponent> visited_comps) // forms a map to the components
        {
            try
            {
                // Checking and recording the ID before recursing keeps cycles, such as two
                // components connected to each other, from recursing forever; two components with
                // the same ID are counted once.
                if (visited_comps.ContainsKey(ID)) // ignore already visited component
                    return;
                visited_comps[ID] = this;
                foreach (FTConnector connector in GetAllConnectors())
                {
                    if (connector.connection != null && connector.connection.component != null) // go to target connection for visiting.
                        connector.connection.component.CollectConnectedComponents(visited_comps);
                    if (connector.line != null)
                    {
                        FTCircuit.ComponentList<FTComponent> lineComps = connector.line._f3450_();
                        if (lineComps != null) // go to additional line connections for visiting.
                        {
                            foreach (FTComponent comp in lineComps)
                                comp.CollectConnectedComponents(visited_comps);
                        }
                    }
                    if (connector.connection != null && connector.connection.line != null)
                    {
                        FTCircuit.ComponentList<FTComponent> lineComps = connector.connection.line._f3450_();
                        if (lineComps != null) // go to additional line connections for visiting.
                        {
                            foreach (FTComponent comp in lineComps)
                                comp.CollectConnectedComponents(visited_comps);
                        }
                    }
                }
                // An exception anywhere ends this component's walk silently, so the map may hold
                // only part of the reachable set.
                FTCircuit.ComponentList<FTComponent> dependents = _f395f_();
                if (dependents != null) // other dependent components 
                    foreach (FTComponent d in dependents)
                        d.CollectConnectedComponents(visited_comps);
                if (_f388c_ != null) // other dependent components 
                    foreach (FTComponent d in _f388c_)
                        d.CollectConnectedComponents(visited_comps);
                if (_f388a_ != null) // other dependent components 
                    foreach (FTComponent d in _f388a_)
                        d.CollectConnectedComponents(visited_comps);
                if (this.GroupParent != null)
                    this.GroupParent.CollectConnectedComponents(visited_comps);
            }
            catch { } // fail silently
        }

        /// <summary>
        /// Builds a fresh visited map for each call and returns its components in no guaranteed
        /// order; null comes back only if an exception escapes the walk.
        /// </summary>
        public List<FTComponent> CollectConnectedComponents() 
        {
            try
            {
                var visited_comps = new Dictionary<long, FTComponent>(); // set of visited components
                this.CollectConnectedComponents(visited_comps);
                return new List<FTComponent>(visited_comps.Values);
            }
            catch { } // fail silently
            return null;
        }

        /// <summary>
        /// Expects exactly "layer.connector": "Body.X1" looks for connector X1 in layer Body, while
        /// a name with no dot or with two dots, such as "A.B.C", returns null. It scans the layers
        /// directly rather than the connector cache.
        /// </summary>
        public FTConnector FindConnectorByLayerName(string name)
        {
            string[] parts = name.Split(".".ToCharArray());
            if (parts.Length == 2)
            {
                string layerName = parts[0], conName = parts[1];
                foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                    if (layer._f36d1_ != null && layer.name == layerName)
                        foreach (FTConnector con in layer._f36d1_)
                            if (con.name == conName)
                                return con;
            }
            return null;
        }

        /// <summary>
        /// Compares the identifier with _f2d74_ by exact, case-sensitive string equality and
        /// returns the first match.
        /// </summary>
        public FTConnector FindConnectorByIdent(string con_ident)
        {
            foreach (FTConnector con in GetAllConnectors())
                if (con._f2d74_ == con_ident)
                    return con;
            return null;
        }

        /// <summary>
        /// The first connector whose _f39a5_._f3986_ is true counts as the virtual one; GetFreePort
        /// and DisconnectHiddenPorts do nothing without it.
        /// </summary>
        public FTConnector FindVirtualConnector()
        {
            foreach (FTConnector con in GetAllConnectors())
                if (con._f39a5_ != null && con._f39a5_._f3986_)
                    return con;
            return null;
        }

        /// <summary>
        /// Matches only hidden electric-label connectors that have no _f39a5_ at all.
        /// </summary>
        public FTConnector FindHiddenLabelConnector()
        {
            foreach (FTConnector con in GetAllConnectors())
                if (con._f39a5_ == null && !con.GraphProps.visible && con.domain == Domain.ElectricLabel)
                    return con;
            return null;
        }

        public FTConnector FindConnectorBySignal(string signal)
        {
            // The null-conditional chain yields null both for a connector without _f39a5_ and for
            // one with no signal name, so a null signal argument matches the first such connector.
            foreach (FTConnector con in GetAllConnectors())
                if (con?._f39a5_?._f154a_ == signal)
                    return con;
            return null;
        }

        /// <summary>
        /// Picks a hidden, unconnected contact port on the requested side (dir &lt;= 0 for left,
        /// dir &gt; 0 for right), creating two hidden ports when the component has none; without a
        /// virtual connector it returns null.
        /// </summary>
        public FTConnector GetFreePort(double dir)
        {
            try
            {
                if(FindVirtualConnector() == null)
                    return null;
                // Mirroring and a rotation strictly between 90 and 270 each flip the side, so both
                // together cancel: dir 1 with scale_x -1 and rotation 180 stays 1.
                if (GraphProps.scale_x < 0)
                    dir = -dir;
                if (GraphProps.rotation > 90 && GraphProps.rotation < 270)
                    dir = -dir;
                FTConnector left = null, right = null;
                bool hasPorts = false;
                // A free port with X <= 0 counts as left, otherwise right, and one on the
                // requested side is returned as soon as it is seen; every hidden contact port,
                // connected or not, sets hasPorts.
                foreach (FTConnector port in GetAllConnectors())
                    if (port.domain == Domain.ContactConnection && !port.GraphProps.visible)
                    {
                        if (port.connection == null)
                        {
                            if (port.GraphProps._f3997_.X <= 0)
                                left = port;
                            else
                                right = port;
                            if (dir <= 0 && left != null)
                                return left;
                            if (dir > 0 && right != null)
                                return right;
                        }
                        hasPorts = true;
                    }
                // When no free port lies on the requested side, the last free left port wins over
                // any right one; if every hidden port is connected, null is returned, since
                // hasPorts blocks creation.
                if (left != null)
                    return left;
                if (right != null)
                    return right;
                if (!hasPorts) // no ports => create hidden standard ports
                {
                    var con = FindVirtualConnector();
                    var bodyg = GraphProps.FindLayer(con.ID);
                    if (bodyg != null)
                    {
                        // Both connector caches are cleared before adding ports so that the
                        // recursive call below sees M1 and M2 instead of the old array.
                        this._f3958_ = this._f3574_ = null;
                        var m1 = new FTConnector(Domain.ContactConnection);
                        var m2 = new FTConnector(Domain.ContactConnection);
                        bodyg.AddConnector(m1);
                        bodyg.AddConnector(m2);
                        // User-placed components get the ports at the left and right edges (half
                        // the width either side), offset by the layer's reference point; otherwise
                        // both sit at the negated reference point.
                        if (this._f394c_ != null && this._f394c_.user_placed)
                        {
                            m1.GraphProps._f3997_=new PointD(-GraphProps.extent.Width / 2- bodyg.reference_x, -bodyg.reference_y);
                            m2.GraphProps._f3997_ =new PointD(GraphProps.extent.Width / 2-bodyg.reference_x, -bodyg.reference_y);
                        }
                        else
                            m1.GraphProps._f3997_ =m2.GraphProps._f3997_ =new PointD(-bodyg.reference_x, -bodyg.reference_y);
                        m1.component =m2.component =this;
                        m1.GraphProps.extent =m2.GraphProps.extent =new SizeD(10, 10);
                        m1.GraphProps.visible =m2.GraphProps.visible =false;
                        m1._f2d74_ = "M1";
                        m2._f2d74_ = "M2";
                        // The second call finds the new hidden ports, so hasPorts is true and no
                        // further ports are created.
                        return GetFreePort(dir);
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Only components with a virtual connector are affected; each hidden contact port that has
        /// a connection gets _f39d1_ called on it, visible ports are left as they are.
        /// </summary>
        public void DisconnectHiddenPorts() // disconnects all hidden ports
        {
            if (FindVirtualConnector() == null)
                return;
            foreach (FTConnector con in GetAllConnectors())
                if (con.domain == Domain.ContactConnection && con.connection != null && !con.GraphProps.visible)
                    con._f39d1_();
        }

        /// <summary>
        /// A virtual connector is always included, while a connector with a signal name is included
        /// only when visible, so hidden signal connectors are skipped.
        /// </summary>
        public List<FTConnector> GetSignalConnectors()
        {
            List<FTConnector> result = new List<FTConnector>();
            foreach (FTConnector con in GetAllConnectors())
                if (con._f39a5_ != null && (con._f39a5_._f154a_ != null || con._f39a5_._f3986_) && (con.GraphProps.visible || con._f39a5_._f3986_))
                    result.Add(con);
            return result;
        }

        /// <summary>
        /// Unlike GetSignalConnectors this ignores visibility, so it can return true while
        /// GetSignalConnectors returns an empty list for a component whose only signal connectors
        /// are hidden.
        /// </summary>
        public bool HasSignalConnectors()
        {
            foreach (FTConnector con in GetAllConnectors())
                if (con._f39a5_ != null && (con._f39a5_._f154a_ != null || con._f39a5_._f3986_))
                    return true;
            return false;
        }

        /// <summary>
        /// Looks up the connector with identifier "GC_T_A", and only when _f34ff_ is set; otherwise
        /// null.
        /// </summary>
        public FTConnector GetAnalogueTextConnector()
        {
            if (_f34ff_)
                return FindConnectorByIdent("GC_T_A");
            return null;
        }

        /// <summary>
        /// to compute auto/standard designation
        /// </summary>
        public static string GetDefaultDesignation(ObjectType type)
        {
            // Chooses the option per object type, the US variant when OptionFlag19 is set; _e160_
            // and Cable share the cable designation, and every type not named falls to the symbol
            // group designation.
            string ret = "A";
            try
            {
                switch (type)
                {
                    case ObjectType._e160_:
                        if (SharedResources.OptionFlag19)
                            ret = Options.ProgramOptions.DefaultCableDesignationUS.Value;
                        else
                            ret = Options.ProgramOptions.DefaultCableDesignation.Value;
                        break;
                    case ObjectType.Cable:
                        if (SharedResources.OptionFlag19)
                            ret = Options.ProgramOptions.DefaultCableDesignationUS.Value;
                        else
                            ret = Options.ProgramOptions.DefaultCableDesignation.Value;
                        break;
                    case ObjectType.TerminalStrip:
                        if (SharedResources.OptionFlag19)
                            ret = Options.ProgramOptions.DefaultTerminalStripDesignationUS.Value;
                        else
                            ret = Options.ProgramOptions.DefaultTerminalStripDesignation.Value;
                        break;
                    case ObjectType._e159_:
                        if (SharedResources.OptionFlag19)
                            ret = Options.ProgramOptions.DefaultPneumaticDistributorDesignationUS.Value;
                        else
                            ret = Options.ProgramOptions.DefaultPneumaticDistributorDesignation.Value;
                        break;
                    default: // symbols
                        if (SharedResources.OptionFlag19)
                            ret = Options.ProgramOptions.DefaultSymbolGroupDesignationUS.Value;
                        else
                            ret = Options.ProgramOptions.DefaultSymbolGroupDesignation.Value;
                        break;
                }
                // Without the EN81346_2 option only the first letter is kept, so "XD" becomes "X".
                if (!Options.ProgramOptions.ReferenceDesignationEN81346_2.Value)
                    ret = ret.Substring(0, 1);
            }
            catch { }
            // Any exception leaves ret at its last value, and a null or blank result falls back to
            // "A".
            if (string.IsNullOrWhiteSpace(ret))
                ret = "A";
            return ret;
        }

        /// <summary>
        /// Reads ObjType inside a try; if that fails, the designation of ObjectType.Component is
        /// used instead.
        /// </summary>
        public string GetDefaultDesignation()
        {
            try
            {
                return GetDefaultDesignation(ObjType);
            }
            catch { }
            return GetDefaultDesignation(ObjectType.Component);
        }

        /// <summary>
        /// Adds one entry per connector that has a line, in connector order, so a line reached from
        /// two connectors of this component appears twice; an exception ends the collection with
        /// what was gathered so far.
        /// </summary>
        public List<FTLine> GetAllLines(List<FTLine> list)
        {
            if (list != null)
                list.Clear();
            else
                list = new List<FTLine>();
            try
            {
                foreach (FTConnector connector in this.GetAllConnectors())
                    if (connector.line != null)
                        list.Add(connector.line);
            }
            catch { }
            return list;
        }

        /// <summary>
        /// clears the connector cache
        /// </summary>
        public void ResetConnectorCache()
        {
            // Only the all-connectors array is dropped, and the next GetAllConnectors call
            // rebuilds it; the array held in _f3958_ for GetInfoConnectors is left as it is.
            _f3574_ = null;
        }
    }
}
