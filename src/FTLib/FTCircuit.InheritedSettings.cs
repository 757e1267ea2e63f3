/*
 * Edits the connections between the circuit's components and works out circuit settings that may
 * be inherited from the project tree. _f2db0_, _f2db3_ and _f2db5_ join, remove or move components
 * on existing lines through the lines' _f34b2_ and the components' _f324c_. The last two run under
 * a lock on the circuit. _f2e3f_ re-routes every line attached to a component and its
 * sub-components in three passes. The methods marked Inherit share one pattern: the circuit's own
 * value wins unless its inherit flag is set; otherwise the circuit's node in prj._f4252_ is asked,
 * and a fixed default is used when the project, tree or node is missing. The description,
 * display-name and basic-unit members keep the raw and translated names and the component list's
 * scale in step.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing.Drawing2D;
namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Returns true when either phase below made a connection. cons stays null unless the first
        /// phase joins at least one connector pair; it then holds each pair with the line it
        /// joined. Each phase swallows its own exceptions, so a throwing phase keeps whatever it
        /// had already done.
        /// </summary>
        public bool _f2db0_(Color color, double thickness, LineStyle style, out List<Connection> cons)
        {
            bool flag = false;
            cons = null;
            try
            {
                // Maps each segment from _f347e_(i) to its line and index, for i from 1 to
                // Count-1, so a line with n points adds n-1 entries. A key equal to one already
                // stored overwrites that entry.
                Hashtable horiz_segs = new Hashtable(Components.Count);
                // The same list object is passed to every GetAllConnectors call in this phase.
                List<FTConnector> cons1 = new List<FTConnector>();
                foreach (FTComponent comp in Components)
                {
                    foreach (FTConnector con in comp.GetAllConnectors(cons1))
                        // Collect all horizontal and vertical line segments
                        if (null != con.connection && null != con.line && null != con.line.GraphProps.point)
                            for (int i = 1; i < con.line.GraphProps.point.Count; i++)
                                horiz_segs[con.line._f347e_(i)] = new LineSegmentRef(con.line, i);
                }
                foreach (FTComponent comp in Components) // Look for two-connector hinge component with the same connection type
                    if (FTComponent.ComponentGraphics.HighlightState.Selected == comp.GraphProps.state)
                    {
                        for (int v = 0; v < 2; ++v) // Go vertical, then horizontal
                        {
                            List<FTConnector> cc = comp.GetFlaggedConnectors();
                            Dictionary<int, List<FTConnector>> ands = new Dictionary<int, List<FTConnector>>(2);
                           
                            foreach (FTConnector c in cc) // Group connectors by x (or y) position
                            {
                                // Pass v = 0 keys on the rounded X of each connector centre, and
                                // pass v = 1 on the rounded Y. For example, centres at X 99.6 and
                                // 100.4 both round to 100 and fall into one group.
                                var or = (0 != v) ? (int)Math.Round(c.Center.Y) : (int)Math.Round(c.Center.X);
                                if (!ands.ContainsKey(or)) ands[or] = new List<FTConnector>(2);
                                ands[or].Add(c);
                            }
                            foreach (List<FTConnector> cs in ands.Values) // Just connect when exactly two on the same x/y position
                                if (2 == cs.Count)
                                {
                                    
                                    FTConnector con1 = cs[0], con2 = cs[ 1];
                                    if (con1.domain ==  con2.domain)
                                    {
                                        PointD p1 = con1.Center, p2 = con2.Center;
                                        // seg1 and seg2 are not reset inside the key loop. Each
                                        // keeps its latest match, so the test below fires as soon
                                        // as both have been found, possibly on different keys.
                                        LineSegmentRef seg1  = default(LineSegmentRef), seg2  = default(LineSegmentRef);
                                        foreach (LineSegmentD h in horiz_segs.Keys)
                                        { 
                                            PointD p; 
                                            // A horizontal segment matches a connector when their
                                            // Y values are nearly equal and the connector's X lies
                                            // between the segment's end X values, ends included.
                                            if (h.IsHorizontal) // Look for line segments  vertically aligned with the connectors 
                                            {   p = h.p1; 
                                                if (IsNearlyEqual(p.Y, p1.Y) && p1.X >= Math.Min(h.p1.X, h.p2.X) && p1.X <= Math.Max(h.p2.X, h.p1.X)) seg1 = (LineSegmentRef)horiz_segs[h];
                                                p = h.p1; 
                                                if (IsNearlyEqual(p.Y, p2.Y) && p2.X >= Math.Min(h.p1.X, h.p2.X) && p2.X <= Math.Max(h.p2.X, h.p1.X)) seg2 = (LineSegmentRef)horiz_segs[h]; 
                                            }
                                            else  // Look for horizontally aligned segments 
                                            {
                                                // Any other segment matches on nearly equal X, with
                                                // the connector's Y inside the segment's Y range,
                                                // ends included.
                                                p = h.p1; 
                                                if (IsNearlyEqual(p.X, p1.X) && p1.Y >= Math.Min(h.p1.Y, h.p2.Y) && p1.Y <= Math.Max(h.p2.Y, h.p1.Y)) seg1 = (LineSegmentRef)horiz_segs[h];
                                                p = h.p1; 
                                                if (IsNearlyEqual(p.X, p2.X) && p2.Y >= Math.Min(h.p1.Y, h.p2.Y) && p2.Y <= Math.Max(h.p2.Y, h.p1.Y)) seg2 = (LineSegmentRef)horiz_segs[h];
                                            }
                                            // Both connectors must lie on the same line. Neither
                                            // the line's own connector nor that connector's
                                            // partner may belong to comp, so a component is not
                                            // joined onto its own wiring.
                                            if (null != seg1.line && null != seg2.line && seg1.line == seg2.line && seg1.line.connector.component != comp && seg1.line.connector.connection.component != comp)
                                                if (con1.domain == seg1.line.connector.domain)
                                                {
                                                    // _f34b2_ does the joining with both segment indices
                                                    // and the given colour, thickness and style. Its
                                                    // result alone decides whether the pair is recorded.
                                                    if (seg1.line._f34b2_(this, comp, con1, con2, seg1.segment_index, seg2.segment_index, color, thickness, style))
                                                    {
                                                        flag = true;
                                                        if (null == cons) cons = new List<Connection>(); cons.Add(new Connection() { con1 = con1, con2 = con2, line = seg1.line });
                                                    }
                                                    // The key loop ends after the first line of the same
                                                    // domain is tried, whether or not _f34b2_ succeeded.
                                                    // A matching line of another domain leaves the
                                                    // search running.
                                                    break;
                                                }
                                        }
                                    }
                                }
                        }
                    }
            }
            catch{;}
           
            // Connects any pipe and component
            if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7)) try
                {
                    List<FTConnector> cons1 = new List<FTConnector>();
                    List<FTComponent> deletes = new List<FTComponent>();
                    foreach (FTComponent comp in Components)
                        if (FTComponent.ComponentGraphics.HighlightState.Selected == comp.GraphProps.state)
                        {
                           
                            foreach (FTConnector c in comp.GetAllConnectors(cons1))
                                if (null == c.connection) // Looking for connectors with no connection
                                {
                                    // _f39b8_ yields candidate connectors for c. Only a result of
                                    // exactly two is used, and its first entry is taken as the
                                    // pipe's line-end connector.
                                    List<FTConnector> b = c._f39b8_(Components);
                                    if (null != b && 2 == b.Count) // Between the 2 connectors of a pipe linend
                                    {
                                        FTConnector pipe = b[0];
                                        // The line end must share c's domain, have ObjType LineEnd
                                        // and not be selected; a selected line end is left
                                        // untouched.
                                        if (c.domain == pipe.domain && FTObject.ObjectType.LineEnd == pipe.component.ObjType && FTComponent.ComponentGraphics.HighlightState.Selected != pipe.component.GraphProps.state)
                                            // Find out the other connector of the pipe
                                        {// and if it is not selected
                                            // The connector at the pipe's far end is linked both
                                            // ways to c in place of the line end. The line end's
                                            // line is cleared and its component is queued for
                                            // removal.
                                            FTConnector other_comp = pipe.connection;
                                            other_comp.connection = c;
                                            c.connection = other_comp;
                                            pipe.line = null;
                                            deletes.Add(pipe.component);
                                            flag = true;
                                        }
                                    }
                                }
                        }
                    // Removal waits until the loop over Components has finished, so the list is
                    // not changed while it is being enumerated. flag may already be true from the
                    // first phase; an empty deletes list then removes nothing.
                    if (flag) foreach (FTComponent comp in deletes) Components.Remove(comp);
                }
                catch{;}
            return flag;
        }
        /// <summary>
        /// Removes a component that sits between exactly two connected connectors once term._f324c_
        /// accepts the pair, together with every component that _f395f_ lists for it. Returns false
        /// when term is no longer in the circuit, has a different number of connections, is
        /// refused, or an exception is thrown.
        /// </summary>
        public bool _f2db3_(FTComponent term)
        {
            try
            {
                // Locking on the circuit serializes this edit with any other code that locks the
                // same object.
                lock (this)
                {
                    if (Components.Contains(term)) // Circuits may change in idle-event
                    {
                        List<FTConnector> cc = term.GetConnectedConnectors();
                        if (2 == cc.Count)
                        {
                            FTConnector c1 = cc[0], c2 = cc[1];
                            if (term._f324c_(c1, c2))
                            {
                                List<FTComponent> rem = term._f395f_();
                                foreach (FTComponent c in rem)
                                {
                                    Components.Remove(c); // Need to delete the components related to the line
                                }
                                // term itself is removed last, after its related components.
                                Components.Remove(term);
                                return true;
                            }
                        }
                    }
                }
            }
            catch{;}
            return false;
        }
        /// <summary>
        /// Moves a component onto segment segment_index of line. The component must still be in the
        /// circuit and have more than one connected connector, including one whose _f39bc_() is 4
        /// and one whose value is 6; if several match, the last of each wins. Returns the result of
        /// line._f34b2_, or false on any failed check or exception.
        /// </summary>
        public bool _f2db5_(FTComponent tri, PointD new_center, FTLine line, int segment_index)
        {
            try
            {
                lock (this)
                {
                    LineSegmentD seg = line._f347e_(segment_index);
                    // Only a horizontal segment is accepted; anything else returns before the
                    // component is touched.
                    if (false == seg.IsHorizontal) return false;
                    if (Components.Contains(tri)) // Circuits may change in idle-event
                    {
                        List<FTConnector> cc = tri.GetConnectedConnectors();
                        if (cc.Count > 1)
                        {
                            FTConnector c1 = null, c2 = null;
                            foreach (FTConnector c in cc)
                                if (4 == c._f39bc_()) c1 = c; else if (6 == c._f39bc_()) c2 = c;
                            if (null != c1 && null != c2)
                            {
                                if (tri._f324c_(c1, c2))
                                {
                                    // The new origin is the centre minus half the extent. For
                                    // example, centre (100, 50) with extent 20 by 10 gives origin
                                    // (90, 45).
                                    tri.GraphProps.origin = new PointD(new_center.X - (tri.GraphProps.extent.Width / 2), new_center.Y - (tri.GraphProps.extent.Height / 2));
                                    // Each connected connector's line gets _f34a1_ after the
                                    // origin change and before the join, using the partner's line
                                    // when the connector has none itself.
                                    foreach (FTConnector c in cc)
                                    {
                                        if (null != c.line)
                                            c.line._f34a1_();
                                        else if (null != c.connection && null != c.connection.line)
                                            c.connection.line._f34a1_();
                                    }
                                    // The same index is passed twice because both connectors go
                                    // onto the one segment, and the line's own colour, thickness
                                    // and style are reused.
                                    return line._f34b2_(this, tri, c1, c2, segment_index, segment_index, line.GraphProps.color, line.GraphProps.thickness, line.GraphProps.style);
                                }
                            }
                        }
                    }
                }
            }
            catch{;}
            return false;
        }
        
        /// <summary>
        /// Recomputes _f29b0_ from the raw text _f2e1f_: through FTTreeNode._f4202_ when the
        /// project uses a prefix, else from the translation table, else null. Returns true only
        /// when the value changed; string != compares contents, so an equal new string counts as
        /// unchanged. Any exception returns false.
        /// </summary>
        public bool _f2e20_(SharedResources.TranslationTable translations, FTProject prj)
        {
            try
            {
                string old_description  = _f29b0_;
                if ( null != prj && prj.use_prefix)
                {
                    _f29b0_ = FTTreeNode._f4202_(prj, _f2e1f_, translations);
                }
                else if (!string.IsNullOrEmpty(_f2e1f_) && null != translations && translations.Texts.ContainsKey(_f2e1f_))
                {
                    _f29b0_ = translations.Texts[_f2e1f_];
                }
                else
                {
                    _f29b0_ = null;
                }
                return old_description != _f29b0_;
            }
            catch{}
            return false;
        }
        public string description { 
            get { 
                try 
                {
                    // Non-empty raw text wins. Otherwise the file name without folder and
                    // extension is used; for example, a path ending in Pump.dat gives Pump.
                    return (null != _f2e1f_ && _f2e1f_.Length > 0) ? _f2e1f_ : Path.GetFileNameWithoutExtension(file_name);
                    
                } 
                catch
                {
                }
                // Reached only when Path.GetFileNameWithoutExtension throws on a path it rejects;
                // the full file_name is then returned.
                return file_name;
            }
            set
            {
                // Setting stores the same text as both the raw and the translated value, so a
                // later _f2e20_ may replace the translated one.
                _f2e1f_ = value;
                _f29b0_ = value;
            }
            
        }
        public string _f2e24_ {
            get {
                // Virtual-object circuits show the program translation of the raw text and skip
                // the numbering below.
                if (IsVirtualObjects) return SharedResources.TransProg(_f2e1f_);
                // Tabs are trimmed from both ends only. With circuit_number "3" and _f29b0_
                // "\tPump", the result is "3  Pump", with two spaces.
                string disp = (!string.IsNullOrEmpty(_f29b0_)) ? _f29b0_.Trim('\t') : description;
                if (!string.IsNullOrEmpty(circuit_number))
                {
                    disp = circuit_number + "  " + disp;
                }
                return disp;
            }
        }

        public string _f2e25_ {
            get {
                // Returns the circuit number when set, else the description, and an empty string
                // rather than null when both are empty.
                if (!string.IsNullOrEmpty(circuit_number))
                {
                    return circuit_number;
                }
                return (!string.IsNullOrEmpty(description)) ? description : "";
            }
        }

        public string password
        {
            get
            {
                string pass = _f2e26_;
                return pass;
            }
            set
            {
                // The stored value is replaced only while the current password differs from
                // SharedResources.DerivedKey1. Once it equals that value, further assignments are
                // ignored.
                if (password != SharedResources.DerivedKey1) _f2e26_ = value;
            }
        }
        public bool _f2e3c_ {
            get
            {
                // True when _f2275_ is null or empty; _f2e4d_ and _f2e4e_ use it to choose between
                // own values and project lookup.
                return string.IsNullOrEmpty(_f2275_);
            }
        }
        public  double _fea7_
        {
            // The value lives in the component list. Without one, the getter reports 1.0 and the
            // setter does nothing.
            get { return null != Components ? Components._fea7_ : 1.0; }
            set { if (null != Components) Components._fea7_ = value;}
        }
        public void CollectObjectIDs(Hashtable _f1c6e_)
        {
            // Fills the table with ID-to-object entries: first the circuit itself, then each user
            // attribute and component adds its own. One connector list is shared by every
            // component call.
            _f1c6e_[ID] = this;
            if (null != UserAttributes)
                foreach (var a in UserAttributes) 
                    a.CollectObjectIDs(_f1c6e_, this);
            if (null != Components)
            {
                List<FTConnector> cons = new List<FTConnector>();
                foreach (FTComponent c in Components)
                    c.CollectObjectIDs(_f1c6e_, this, cons);
            }
        }
        public Hashtable CollectObjectIDs()
        {
            // _f2e1d_ is passed as the table's initial capacity.
            Hashtable ht = new Hashtable(_f2e1d_);
            CollectObjectIDs(ht);
            return ht;
        }
        public void _f2e3f_(List<RectangleD> _fea5_, SetStatusTextDelegate _f1c25_, FTComponent comp) // Sets all attached lines' position and angle
        {
            // An exception anywhere stops the remaining passes and the recursion for this call.
            try
            {
                // Lines are added to _fea5_ only while it holds fewer than 200 rectangles. The
                // count is checked again before each connector, so growth stops near the cap.
                if (null != _fea5_ && _fea5_.Count < 200) foreach (FTConnector con in comp.GetAllConnectors())
                    {
                        if (_fea5_.Count < 200 && null != con.connection && null != con.line && null != con.line.GraphProps.point)
                        {
                            con.line._f3486_(_fea5_);
                        }
                    }
                foreach (FTConnector self in comp.GetAllConnectors())
                {
                    // First pass, from this side: dx and dy are the difference between the two
                    // connectors' offsets of Origin from _f39c7_. For example, self Origin X 100
                    // with _f39c7_ X 4, and partner Origin X 200 with _f39c7_ X 6, give dx = 96 -
                    // 194 = -98. _f39e3_ runs only when the line's last point, offset by the
                    // connector origin, is not already on the partner's origin.
                    FTConnector line = self;
                    if (null != line.connection && null != line.line && null != line.line.GraphProps.point)
                    {
                        PointD sc = self._f39c7_, cc = line.connection._f39c7_, lp = line.line.GraphProps.point[line.line.GraphProps.point.Count - 1];
                        double dx = -sc.X + self.Origin.X - (line.connection.Origin.X - cc.X);
                        double dy = -sc.Y + self.Origin.Y - ( line.connection.Origin.Y - cc.Y);
                        lp.Offset(line.Origin);
                        if (!FTCompare.IsEqual(lp, line.connection.Origin))
                            line._f39e3_(self, dx, dy);
                    }
                }
                foreach (FTConnector self2 in comp.GetAllConnectors())
                {
                    // The second pass does the same from the partner's side, for lines owned by
                    // the connected connector whose end is not on self2's origin.
                    FTConnector line2 = self2.connection;
                    if (null != line2 && null != line2.line && null != line2.line.GraphProps.point)
                    {
                        PointD sc2 = self2._f39c7_, cc2 = line2._f39c7_, lp2 = line2.line.GraphProps.point[line2.line.GraphProps.point.Count - 1];
                        double dx2 = -sc2.X + self2.Origin.X - (line2.Origin.X - cc2.X);
                        double dy2 = -sc2.Y + self2.Origin.Y - (line2.Origin.Y - cc2.Y);
                        lp2.Offset(line2.Origin);
                        if (!FTCompare.IsEqual(lp2, self2.Origin))
                            line2._f39e3_(self2, dx2, dy2);
                    }
                }
                
                foreach (FTConnector self2 in comp.GetAllConnectors())
                {
                    // The third pass re-routes each line this component owns. It refreshes the
                    // line, routes it with _f3a01_ against the rectangles _f3236_ returns for the
                    // connector and parent ID, refreshes again, then records the line in _fea5_
                    // under the same cap.
                    if (null != self2.connection && null != self2.line && null != self2.line.GraphProps.point)
                    {
                        self2.line._f34a1_();
                        // A component without _f3891_ uses parent ID 0.
                        long parent_id = (null == comp._f3891_) ? 0 : comp._f3891_.ID;
                        List<RectangleD> rc = _f3236_(self2, false, false, parent_id);
                        self2._f3a01_(_f1c25_, rc);
                        self2.line._f34a1_();
                        if (null != _fea5_ && _fea5_.Count < 200) self2.line._f3486_(_fea5_);
                    }
                }
                // Sub-components are handled recursively with the same rectangle list and status
                // delegate, so the 200 cap applies to the whole tree.
                if (null != comp._f388a_ && comp._f388a_.Count > 0)
                    foreach (FTComponent sub in comp._f388a_) _f2e3f_(_fea5_, _f1c25_, sub);
            }
            catch { }
        }
        public static void _f2e45_(ComponentList<FTComponent> Components, ref Dictionary<int, List<FTConnector>> con_cols, ref Dictionary<FTConnector, PointD> con_origins)
        {
            try
            {
                // Both dictionaries are cleared first, so afterwards they hold only the visible
                // connectors of this call, indexed by origin and by 16-unit column.
                con_cols.Clear();
                con_origins.Clear();
                List<FTConnector> cons = new List<FTConnector>();
                foreach (FTComponent c in Components)
                {
                    foreach (FTConnector con in c.GetAllConnectors(cons))
                    {
                         if (con.GraphProps.visible)
                        {
                            PointD p = con.Origin;
                            // Dictionary.Add throws if a connector comes twice; the catch then
                            // leaves both dictionaries partly filled.
                            con_origins.Add(con, p);
                            // Math.Round rounds halves to even. X 24 gives 1.5 and column 2, X 40
                            // gives 2.5 and also column 2, and X 56 gives 3.5 and column 4.
                            int col = (int)(Math.Round(p.X / 16.0));
                            if (con_cols.ContainsKey(col)) con_cols[col].Add(con); else con_cols[col] = new List<FTConnector> { con };
                        }
                    }
                }
            
            }
            catch{}
        }
        /// <summary>
        /// Uses the circuit's own layers unless their _f2da2_ flag is set. The fallback is
        /// SharedResources.CircuitSettings.
        /// </summary>
        public LayerSettings _f2e46_(FTProject prj) // Inherit
        {
            if (!this.DrawingLayers._f2da2_)
                return this.DrawingLayers;
            if (null == prj || null == prj._f4252_)
                return SharedResources.CircuitSettings;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return SharedResources.CircuitSettings;
            return frprj._f421f_;
        }
        /// <summary>
        /// _f2d24_ gates this method as well as _f2e48_ and _f2e4c_. The fallback is
        /// SharedResources.CustomTemplateFileName2.
        /// </summary>
        public string _f2e47_(FTProject prj) // Inherit
        {
            if (!this._f2d24_)
                return this._f2273_;
            if (null == prj || null == prj._f4252_)
                return SharedResources.CustomTemplateFileName2;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return SharedResources.CustomTemplateFileName2;
            return frprj._f4220_;
        }
        /// <summary>
        /// Same _f2d24_ gate as _f2e47_; the default is SharedResources.InitialTemplateMode.
        /// </summary>
        public bool _f2e48_(FTProject prj) // Inherit
        {
            if (!this._f2d24_)
                return this._f24fb_;
            if (null == prj || null == prj._f4252_)
                return SharedResources.InitialTemplateMode;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return SharedResources.InitialTemplateMode;
            return frprj._f4221_;
        }
        public string _f2e49_(FTProject prj, FTComponent.DesignatingSystem system) // Inherit
        {
            // Picks one field of the resolved DesignationFormat: Standard gives fluidic, Electric
            // gives electric, and any other system gives utility.
            DesignationFormat fmt = this.FindDesignationFormat(prj);
            if (system == FTComponent.DesignatingSystem.Standard)
                return fmt.fluidic;
            else if (system == FTComponent.DesignatingSystem.Electric)
                return fmt.electric;
            return fmt.utility;
            
        }
        /// <summary>
        /// Unlike FindDesignationFormat, this returns null instead of a default when inheritance is
        /// off or no node is found.
        /// </summary>
        public FTTreeNode _f2e4a_(FTProject prj) // Inherit
        {
            if (!this._f2d23_.inherit)
                return null;
            if (null == prj || null == prj._f4252_)
                return null;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return null;
            return frprj._f422a_();
        }
        public DesignationFormat FindDesignationFormat(FTProject prj) // Inherit
        {
            if (!this._f2d23_.inherit)
                return this._f2d23_;
            // Inheriting without a reachable node gives a new DesignationFormat(true).
            if (null == prj || null == prj._f4252_)
                return new DesignationFormat(true);
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return new DesignationFormat(true);
            return frprj._f4222_;
        }
        /// <summary>
        /// Null when _f2d24_ is off or no node is found; otherwise whatever _f422b_ returns.
        /// </summary>
        public FTTreeNode _f2e4c_(FTProject prj) // Inherit
        {
            if (!this._f2d24_)
                return null;
            if (null == prj || null == prj._f4252_)
                return null;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return null;
            return frprj._f422b_();
        }
        public string _f2e4d_(FTProject prj) // Inherit
        {
            // The own _f2277_ is returned when set, and also, even if null, whenever _f2275_ is
            // non-empty; only with both unset is the project asked. On the fallback lines _f2e3c_
            // has just tested true, so the default there is SharedResources.UserValue4.
            if (null != this._f2277_ || !this._f2e3c_)
                return this._f2277_;
            if (null == prj || null == prj._f4252_)
                return this._f2e3c_ ? SharedResources.UserValue4 : "";
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return this._f2e3c_ ? SharedResources.UserValue4 : "";
            return frprj._f4224_();
        }
        public string _f2e4e_(FTProject prj) // Inherit
        {
            // Same rule as _f2e4d_, applied to _f2276_ with SharedResources.UserValue3 as the
            // default.
            if (null != this._f2276_ || !this._f2e3c_)
                return this._f2276_;
            if (null == prj || null == prj._f4252_)
                return this._f2e3c_ ? SharedResources.UserValue3 : "";
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return this._f2e3c_ ? SharedResources.UserValue3 : "";
            return frprj._f4225_();
        }
        public string _f2e4f_(FTProject prj) // Inherit
        {
            // Any non-null own _f2275_ wins, even an empty one; only null falls through to the
            // project or to SharedResources.UserValue1.
            if (null != this._f2275_)
                return this._f2275_;
            if (null == prj || null == prj._f4252_)
                return SharedResources.UserValue1;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return SharedResources.UserValue1;
            return frprj._f4226_();
        }
        public List<FTCircuit.AttributeDisplay> FindCircuitAutoAttributeDisplay(FTProject prj) // Inherit
        {
            // Every failed lookup gives the circuit's own _f2d2e_ list, the same as when _f2d2f_
            // is off.
            if (!this._f2d2f_)
                return this._f2d2e_;
            if (null == prj || null == prj._f4252_)
                return this._f2d2e_;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return this._f2d2e_;
            return frprj.FindNodeAutoAttributeDisplay();
        }
        public FTCircuit.CircuitConnectionStyle _f2e50_(FTProject prj) // Inherit
        {
            // The own _f2e39_ is both the non-inherited value and the fallback.
            if (!this._f2e3a_)
                return this._f2e39_;
            if (null == prj || null == prj._f4252_)
                return this._f2e39_;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return this._f2e39_;
            return frprj._f4227_();
        }
        public double _f2e51_(FTProject prj) // Inherit
        {
            // Falls back to the circuit's own _fea7_, which is 1.0 without a component list.
            if (!this._f2e3e_ || null == prj || null == prj._f4252_)
                return this._fea7_;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return this._fea7_;
            return frprj._f4228_();
        }
        public string _f2e52_(FTProject prj)
        {
            // A non-null own _f125e_ wins; otherwise the node's _f422c_ value, or null when no
            // node is found.
            if (null != this._f125e_)
                return this._f125e_;
            if (null == prj || null == prj._f4252_)
                return null;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return null;
            return frprj._f422c_();
        }

        public string _f2e53_(FTProject prj)
        {
            // Same rule for _f1260_, via _f422d_.
            if (null != this._f1260_)
                return this._f1260_;
            if (null == prj || null == prj._f4252_)
                return null;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return null;
            return frprj._f422d_();
        }

        public string _f2e54_(FTProject prj)
        {
            // Same rule for _f125f_, via _f422e_.
            if (null != this._f125f_)
                return this._f125f_;
            if (null == prj || null == prj._f4252_)
                return null;
            FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
            if (null == frprj)
                return null;
            return frprj._f422e_();
        }

        public bool _f2e55_(FTProject prj, bool overwrite_inherit = false) // Inherit
        {
            try
            {
                // overwrite_inherit forces the project lookup even when _f2d25_ is off. A missing
                // project, tree or node, or any exception, gives false.
                if (!overwrite_inherit && !this._f2d25_)
                    return this._f2d26_;
                if (null == prj || null == prj._f4252_)
                    return false;
                FTTreeNode frprj = prj._f4252_.FindCircuitNode(this);
                if (null == frprj)
                    return false;
                return frprj._f2e55_();
            }
            catch{}
            return false;
        }
        public static bool SetBasicUnit(ComponentList<FTComponent> comps, double new_basic_unit, bool scale_font_size = false)
        {
            // Scales by new unit over old unit; for example, old 2.0 and new 3.0 give a factor of
            // 1.5. Only components on a layer above 0 are scaled and then updated with _f2dae_.
            // Returns false, changing nothing, when comps is null or the unit is unchanged within
            // FTCompare.IsEqual.
            double old_basic_unit = null != comps ? comps._fea7_ : 1.0;
            if (null != comps && !FTCompare.IsEqual(new_basic_unit, old_basic_unit))
            {
                double scale = new_basic_unit / old_basic_unit;
                foreach (FTComponent comp in comps)
                {
                    if (comp.GraphProps.layer > 0)
                    {
                        comp.GraphProps.ScaleGraphics(scale, scale_font_size, true);
                        comp._f2dae_();
                    }
                }
                comps._fea7_ = new_basic_unit;
                return true;
            }
            return false;
            
        }
        public bool SetBasicUnit(double new_basic_unit, bool scale_font_size = false)
        {
            // Compares against the circuit's current unit, so it returns true even without a
            // component list; in that case the static overload is skipped and the _fea7_ setter
            // does nothing.
            if (!FTCompare.IsEqual(new_basic_unit, _fea7_))
            {
                if (null != Components) SetBasicUnit(Components, new_basic_unit, scale_font_size);
                _fea7_ = new_basic_unit;
                return true;
            }
            return false;
        }
        public void _f12da_(List<XMLInOut.DkiDbStruct> _f1860_, string _f25b1_)
        {
            // A null list returns with no change. Otherwise _f2e58_ applies the list to all
            // components with a null last argument, and the circuit is marked changed.
            if (null == _f1860_) return;
            _f2e58_(Components, _f1860_, _f25b1_, null);
            SetChangedFlag();
        }
    }
}
