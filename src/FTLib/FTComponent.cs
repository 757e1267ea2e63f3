/*
 * Holds the state of one circuit element and the connection logic that works on it. Most methods
 * walk the element's connectors through GetAllConnectors or GetConnectedConnectors, then follow
 * each connector's connection and line to a partner component. Some methods check how two
 * components are linked or count wire windings. Another joins two line segments into one polyline,
 * and a recursive pass copies terminal tricon_style across connected and same-comment terminals,
 * inverting lines and flagging other circuits through a shared touched_circuits dictionary. Many
 * methods catch every exception and return false or 0 instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using static FTLib.FTConst;

namespace FTLib
{
  /// <summary>
  /// A component is the central circuit element, representing all real components types and many graphical objects
  /// 
  /// </summary>
  public partial class FTComponent : FTObject, IEnumerable
  {
    // This part is not serialized
    public bool changed { get => _f34cd_; set => _f34cd_ = value; } // Only for components. Stays true for the lifetime of the component after deletion or modification
    /// <summary>
    /// The setter raises changed only when the new value differs, so assigning the current value
    /// again leaves the flag alone. Because _f34ce_ starts as null, the first non-null assignment
    /// always marks the component changed.
    /// </summary>
    public string _f2f1_{ get => _f34ce_; set { if(_f34ce_ != value) { changed = true; _f34ce_ = value; } } }

    /// <summary>
    /// Zero means unbound. Other members test for less than 1 and greater than 0, so a negative
    /// value also counts as unbound.
    /// </summary>
    public long master_device_id = 0; // Set if this component is an instance and is bound to a master device
    public string _f1ca5_;
    private FTConnector[] _f3958_;
    private FTConnector[] _f3574_;
    internal string _f3959_;
    public string _f3404_ 
    { 
      get 
      { 
         // A non-empty Name takes priority over MoName. In both cases '.' and '+' become '_',
         // so ID 12 with MoName "ET.Relay.K1" gives "O12_ET_Relay_K1". With neither set the result
         // is just "O12".
         if(!string.IsNullOrEmpty(Name))
            return "O" + ID.ToString() + "_" + Name.Replace(".", "_").Replace("+", "_");
        if(!string.IsNullOrEmpty(_f3406_.MoName))
            return "O" + ID.ToString() + "_" + _f3406_.MoName.Replace(".", "_").Replace("+", "_");
        return "O" + ID.ToString();
      } 
    }
    /// <summary>
    /// This is the backing field of the changed property. Writing it directly has the same effect
    /// as setting changed.
    /// </summary>
    public bool _f34cd_ = false;
    private string _f34ce_ = null;
    public string external_reference = null; // External reference identifier
    public bool _f34ee_ = false; // Helper for interpreters
    public bool is_circuit_terminal = false;  // Is this a circuit terminal?
    public TableInfo _f350c_ = null; // Circuit -> Delivery terminal assignments
    public string _f352a_ = null; // Link attribute name when this is a plug/socket
    /// <summary>
    /// -1 means no target; the value is valid only while master_device_id &gt; 0.
    /// </summary>
    public long _f3388_ = -1; // Actual or Proposed index of component being pointed to (MasterDevice for an instance), valid if master_device_id > 0
    public List<JumpLink> event_handlers = null;
    public FTCircuit.ComponentList<FTComponent> _f388a_ = null; // Used by stream
    public FTComponent GroupParent = null; // Parent object if this is a subcomponent (Connects items of a group with common electric connections)
    public FTComponent _f388b_ = null; // Literally the opposite
    /// <summary>
    /// Created on the first call to _f34db_. That method also writes this component's ID into each
    /// added member's _f388d_.
    /// </summary>
    public FTCircuit.ComponentList<FTComponent> _f388c_ = null; // If this component belongs to a group
    /// <summary>
    /// _f34d3_ returns false whenever this holds an ID of 1 or more, so any member added through
    /// _f34db_ stops counting as a strong signal-net connection.
    /// </summary>
    public long _f388d_ = 0;                              // If this component is subcomponent (Connected but non-autonomous), reference to the other one
    public List<FTComponent> _f388e_ = null; // If this component is a group component (Connects items of a group with common electric connections)
    FTComponent _f388f_ = null;
    public bool _f38a6_ = false;
    public bool _f38a7_ = false;
    public bool is_cross_reference_object = false;
    public bool _f38a9_ = false;
    public bool _f38aa_ = false;

    // General paramters
    public FTObject parent_object = null;   // Parent object for symbol components in schemtop section or other formula containing a @ZF, if zoneRef is set
    private string _f3405_ = null;
    public DetailedDesignation _f340c_ = new DetailedDesignation();
    private bool _f38f7_ = true;
    public ComponentGraphics GraphProps = new ComponentGraphics();
    public ComponentValues _e164_ = null;
    public ModelParameters _f3406_ = new ModelParameters();
    public MORelationship _f394c_ = null;
    public Dictionary<string, string> Slots = null;
    public DesignationPos _f3954_ = DesignationPos.NW;
    public DkiAttributes DKI = null;
    public TargetDesignation connlink = null;
    public Symbol TerminalStrip = null;
    public CableLinks _e160_ = null;
    public PinCrossRef _f3955_ = null;
    public WireGroup Cable = null;
    public PictureColumnHeader _f3956_ = null;
    public List<ComponentAttribute> UserAttributes = null;
    public FTComponent label_component = null;
    public List<FTComponent> _f395a_ = null;

    /// <summary>
    /// The "?"+ID designation is a placeholder. _f324c_ treats a line designation starting with "?"
    /// as unset.
    /// </summary>
    public FTComponent(ObjectType type)
    {
      ObjType = type;
      designation = "?" + ID.ToString();
      DKI = new DkiAttributes();
    }

    /// <summary>
    /// display_in_lists feeds display_in_parts_lists, which _f34d6_ consults only while _f35b6_ is
    /// set.
    /// </summary>
    public FTComponent(ObjectType type, FTComponent template, bool display_in_lists = true)
    {
      ObjType = type;
      display_in_parts_lists = display_in_lists;
      designation = "?" + ID.ToString();
      DKI = new DkiAttributes();
    }

    /// <summary>
    /// Rejects hidden-layer objects, subcomponents and _f38b5_ objects first. It also rejects DKI
    /// parts that have a domain but lack _f391c_. It then looks up _f38cb_ for up to three levels
    /// of group ancestors and decides from the visibility and type flags together with that group
    /// depth.
    /// </summary>
    public bool _f34d3_ // This object connects to signal net as strongly as its appearance. Currently used for connections between sections
    {
      get
      {
        try
        {
          if(GraphProps.layer <= 0 || _f388d_ >= 1 || _f38b5_)
            return false;
          if(DKI != null && !DKI._f391c_ && !string.IsNullOrEmpty(DKI.domain))
            return false;
          bool in_tcv_grp = false, in_subgroup = false;
          if(GroupParent != null)
          {
            // TerminatorGroupCache stores each ancestor's _f38cb_ keyed by that ancestor.
            // Components that share a group parent then reuse one lookup.
            if(TerminatorGroupCache.ContainsKey(GroupParent))
              in_tcv_grp = TerminatorGroupCache[GroupParent];
            else
            {
              in_tcv_grp = GroupParent._f38cb_;
              TerminatorGroupCache[GroupParent] = in_tcv_grp;
            }

            if(GroupParent.GroupParent != null)
            {
              if(TerminatorGroupCache.ContainsKey(GroupParent.GroupParent))
                in_subgroup = TerminatorGroupCache[GroupParent.GroupParent];
              else
              {
                in_subgroup = GroupParent.GroupParent._f38cb_;
                TerminatorGroupCache[GroupParent.GroupParent] = in_subgroup;
              }
              // When a third ancestor level exists, in_subgroup takes that level's value and drops
              // the grandparent's.
              if(GroupParent.GroupParent.GroupParent != null)
              {
                if(TerminatorGroupCache.ContainsKey(GroupParent.GroupParent.GroupParent))
                  in_subgroup = TerminatorGroupCache[GroupParent.GroupParent.GroupParent];
                else
                {
                  in_subgroup = GroupParent.GroupParent.GroupParent._f38cb_;
                  TerminatorGroupCache[GroupParent.GroupParent.GroupParent] = in_subgroup;
                }
              }
            }
          }
          if(_f34d6_ || _f38a6_ || ObjType == ObjectType.Cable || ObjType == ObjectType.connlink || ObjType == ObjectType.Connector || ObjType == ObjectType.Text)
          {
            // With fewer than three ancestor levels the return below is always reached. With three
            // levels it is reached only when _f38cd_ is set and one of the group flags is true.
            if(GroupParent == null || GroupParent.GroupParent == null || GroupParent.GroupParent.GroupParent == null ||
              (_f38cd_ && (in_tcv_grp || in_subgroup)))
              return (_f340c_.designation_id < 1 || _f38cd_ || GroupParent == null) || in_tcv_grp || DKI._f391c_;
          }
        }
        catch { }
        return false;
      }
    }
    /// <summary>
    /// Visible only when there is no zone parent (parent_object), the component is on a positive layer,
    /// it is not a circuit terminal or cross reference, and display_in_parts_lists allows it whenever _f35b6_ is
    /// set.
    /// </summary>
    public bool _f34d6_ => parent_object == null &&
      GraphProps.visible && GraphProps.layer > 0 && !_f395b_ && !is_circuit_terminal && !_f38aa_ && (
      ObjType == ObjectType.Component || _f38a6_ || ObjType == ObjectType.Text ||
      ObjType == ObjectType.Connector || _f34d7_) && (!_f35b6_ || display_in_parts_lists) && !is_cross_reference_object && !_f38b5_;
    public bool _f34d7_ => ObjType == ObjectType.Rectangle || ObjType == ObjectType.Ellipse || ObjType == ObjectType.Polygon || ObjType == ObjectType.ole || ObjType == ObjectType.Bitmap;
    public bool _f34d8_ => master_device_id < 1 && (!_f340c_.blueprint_object || _f340c_.designation_id < 1) && _f34d6_; // If true, this component must be displayed even if its designation is empty
    public bool _f34d9_ => _f34d6_ && _f3529_ && master_device_id > 0; // Actual device referenced by schematics device, master device
    public bool _f34da_ => _f34d6_ && _f340c_.blueprint_object && _f340c_.designation_id > 0; // Schematics device, virtual instance of master device
    /// <summary>
    /// Adds obj to this component's group list, creating the list if needed and skipping
    /// duplicates. Every call still stamps obj._f388d_ with this ID, even when obj is already in
    /// the list.
    /// </summary>
    public void _f34db_(FTComponent obj)
    {
      if(_f388c_ == null)
        _f388c_ = new FTCircuit.ComponentList<FTComponent> { obj };
      else if(!_f388c_.Contains(obj))
        _f388c_.Add(obj);
      obj._f388d_ = ID;
    }
    /// <summary>
    /// Checks only direct connector-to-connector pairing, testing every pair from both components.
    /// Connections that pass through a line to a third component do not count.
    /// </summary>
    public bool _f34dc_(FTComponent comp) // Returns true if components are connected
    {
      try
      {
        foreach(FTConnector con1 in GetAllConnectors())
          foreach(FTConnector con2 in comp.GetAllConnectors())
            if(con1.connection == con2)
              return true;
      }
      catch { }
      return false;
    }
    /// <summary>
    /// Looks only at electric connectors whose partner belongs to a connlink component. When comp
    /// is given, that connlink must also be directly connected to comp. Each connlink counts -1 if
    /// its _f2858_ flag is set, otherwise +1. For example, two links labelled "L1", one of them
    /// flagged, give 0 with wire_designation "L1".
    /// </summary>
    public int _f34dd_(FTComponent comp, out string wire_designation) // Returns plus-minus winding count and wire designation if all wires are the same
    {
      int wc = 0;
      HashSet<string> my_dess = new HashSet<string>();
      wire_designation = null;
      FTComponent opp = null;
      try
      {
        foreach(FTConnector con in this.GetAllConnectors())
        {
          if(con.domain == Domain.Electric && con.connection != null && (opp = con.connection.component) != null && opp.ObjType == ObjectType.connlink)
          {
            if(comp == null || comp._f34dc_(opp))
            {
              my_dess.Add(opp.connlink.label);
              if(opp.connlink._f2858_)
                wc--;
              else
                wc++;
            }
          }
          if(my_dess.Count == 1)
            wire_designation = my_dess.ElementAt(0);
        }
        return wc;
      }
      catch { }
      return 0;
    }
    /// <summary>
    /// For each connection (restricted to comp when it is non-null), counts -1 if this side's wire
    /// has _f2858_ set or the partner's wire exists without it, otherwise +1. A connection with no
    /// wire on either side counts +1.
    /// </summary>
    public int _f34df_(FTComponent comp) // Returns winding direction count
    {
      int wc = 0;
      try
      {
        foreach(FTConnector con in this.GetAllConnectors())
        {
          if(con.connection != null && (comp == null || con.connection.component == comp))
          {
            if((con.line != null && con.line.Wire != null && con.line.Wire._f2858_) ||
               (con.connection.line != null && con.connection.line.Wire != null && !con.connection.line.Wire._f2858_))
              wc--;
            else
              wc++;
          }
        }
        return wc;
      }
      catch { }
      return 0;
    }
    /// <summary>
    /// Decides whether the part is treated as a single contact. Only parts whose first connector is
    /// electric qualify. Relays, parts with has_kb_relationships and connlinks always qualify.
    /// </summary>
    public bool _f34e0_(bool reversed)
    {
      try
      {
        FTComponent my_comp = this;
        bool single_contact = false;
        // Only the first connected connector's domain is checked. A part whose first connected
        // connector is not electric returns false whatever its other connectors are.
        List<FTConnector> all_cons = my_comp.GetConnectedConnectors();
        if(all_cons != null && all_cons.Count > 0 && all_cons[0].domain == Domain.Electric)
        {
          if((my_comp._f394c_ != null && my_comp._f394c_.has_kb_relationships) || (my_comp._f3406_ != null && my_comp._f3406_.MoName != null && my_comp._f3406_.MoName.StartsWith("ET.Relay.")))
            single_contact = true;
          else if(my_comp.ObjType == ObjectType.connlink)
            single_contact = true;
          else
          {
            // _f39bc_ codes 8 and 2 are the codes that _f34e6_ pairs with INTT and INTB. Finding
            // both codes marks the part as a single contact.
            bool has_nc = false, has_no = false;
            foreach(FTConnector my_con in all_cons)
            {
              if(my_con._f39bc_() == 8)
                has_nc = true;
              if(my_con._f39bc_() == 2)
                has_no = true;
              if(has_nc && has_no) // If this part has connectors on the top as well as on the bottom, I assume it should be always on one side
              {
                single_contact = true;
                break;
              }
              // For a Connector object, reversed chooses which code ends the scan. With reversed
              // false, the first connector that reports 2 makes the result true; with reversed
              // true, a connector reporting 8 does.
              if(my_comp.ObjType == ObjectType.Connector && ((!reversed && has_no) || (reversed && has_nc))) // Intentionally reversed logic
              {
                single_contact = true;
                break;
              }
            }
          }
        }
        return single_contact;
      }
      catch { }
      return false;
    }
    /// <summary>
    /// Collects this component plus every top-level component whose center X lies strictly inside
    /// this component's horizontal span. Entries are mapped through GetGroupRoot and not repeated. The
    /// result is always true, even after an exception.
    /// </summary>
    public bool _f34e3_(FTCircuit circ, List<FTComponent> comps)
    {
      // comps is not cleared first, and this component's own root is appended even if already
      // present. Only the roots found later are checked for duplicates.
      comps.Add(this.GetGroupRoot());
      try
      {
        foreach(FTComponent c in circ.Components)
        {
          if(c.parent_object == null)
          {
            // The test is strict, so a component whose center X equals this origin X, or equals
            // origin X plus width, is left out. Child objects with a parent_object are skipped.
            if(c.GraphProps.center.X > this.GraphProps.origin.X && c.GraphProps.center.X < this.GraphProps.origin.X + this.GraphProps.extent.Width)
            {
              if(!comps.Contains(c.GetGroupRoot()))
                comps.Add(c.GetGroupRoot());
            }
          }
        }
      }
      catch { }
      return true;
    }

    /// <summary>
    /// con1 and con2 each need a connection. On each side, the line carrying points sits either on
    /// the connector itself or on its partner. The method builds one polyline from old_connection
    /// to new_connection, links those two partners to each other, and detaches con1 and con2. It
    /// returns false when either side has no connection or no line with points.
    /// </summary>
    public bool _f324c_(FTConnector con1, FTConnector con2) // Move first component's connection over to the other one
    {
      FTComponent comp = this;
      bool is_con1_new = false;
      bool is_con2_new = false;
      FTConnector old_connection = con1.connection;
      FTConnector new_connection = con2.connection;
      if(old_connection != null && new_connection != null)
      {
        FTLine old_line = old_connection.line;
        FTConnector old_line_conn = null, new_line_conn = null;
        String desig = null;
        if(con1.line != null && con1.line.GraphProps.point != null)
        {
          old_line_conn = con1;
          is_con1_new = true;
        }
        else if(old_connection.line != null && old_connection.line.GraphProps.point != null)
        {
          old_line_conn = old_connection;
        }

        if(old_line_conn == null)
          return false;
        desig = old_line_conn.line.designation;
        old_line = old_line_conn.line;

        if(con2.line != null && con2.line.GraphProps.point != null)
        {
          new_line_conn = con2;
        }
        else if(new_connection.line != null && new_connection.line.GraphProps.point != null)
        {
          new_line_conn = new_connection;
          is_con2_new = true;
        }
        if(new_line_conn == null)
          return false;
        // If the first line's designation is empty or still a "?" placeholder, the second line is
        // cloned instead, so the merged line keeps a real designation when one exists.
        if(string.IsNullOrEmpty(desig) || desig.StartsWith("?"))
        {
          desig = new_line_conn.line.designation;
          old_line = new_line_conn.line;
        }

        FTLine l1 = old_line_conn.line, l2 = new_line_conn.line;
        System.Drawing.Color old_line_color = l1.GraphProps.color;
        double old_line_thick = l1.GraphProps.thickness;
        LineStyle old_line_style = l1.GraphProps.style;
        int old_line_layer = l1.GraphProps.layer;
        if(l1 != null && l1.GraphProps.point != null && l2 != null && l2.GraphProps.point != null)
        {
          List<PointD> corners = new List<PointD>(l1.GraphProps.point.Count + l2.GraphProps.point.Count);
          // Points are stored relative to their owning connector and are rebased onto
          // old_connection's origin. For example, a point (10,0) on a line whose connector is at
          // (100,50), with old_connection at (80,50), becomes (30,0).
          double x1 = old_connection.Origin.X, y1 = old_connection.Origin.Y;
          double x0 = old_line_conn.Origin.X, y0 = old_line_conn.Origin.Y;
          foreach(var ori_p in l1.GraphProps.point)
            corners.Add(new PointD((ori_p.X + x0 - x1), (ori_p.Y + y0 - y1)));
          // A line that belongs to con1 is reversed, so the merged path runs consistently from
          // old_connection toward the junction.
          if(is_con1_new)
            corners.Reverse();
          var finpos1 = corners[corners.Count - 1];
          var finpos2 = is_con2_new ? l2.GraphProps.point[l2.GraphProps.point.Count - 1] : l2.GraphProps.point[0];
          finpos2.Offset(new_line_conn.Origin);
          finpos2.Offset(-x1, -y1);
          // When the two segment ends differ in both X and Y, one elbow point is added to keep the
          // path orthogonal. After a vertical last step, for example from (0,0) to (0,20), with
          // the other end at (40,35), the elbow is (0,35). If the ends share an axis, no point is
          // added.
          if(!FTCompare.IsEqual(finpos1.X, finpos2.X) && !FTCompare.IsEqual(finpos1.Y, finpos2.Y))
          {
            if(corners.Count > 1)
            {
              var prepfinpos1 = corners[corners.Count - 2];
              if(FTCompare.IsEqual(prepfinpos1.X, finpos1.X))
                corners.Add(new PointD(finpos1.X, finpos2.Y));
              else
                corners.Add(new PointD(finpos2.X, finpos1.Y));
            }
            else
            {
              corners.Add(new PointD(finpos2.X, finpos1.Y));
            }
          }
          var x2 = new_line_conn.Origin.X;
          var y2 = new_line_conn.Origin.Y;
          foreach(var ori_p in l2.GraphProps.point)
            corners.Add(new PointD((ori_p.X + x2 - x1), (ori_p.Y + y2 - y1)));
          if(is_con2_new)
            corners.Reverse(corners.Count - l2.GraphProps.point.Count, l2.GraphProps.point.Count);
          // Every old connection and line reference is cleared before the clone is attached. This
          // leaves the single merged line, owned by old_connection, as the only link between the
          // two partners.
          con1.connection = null;
          con2.connection = null;
          con1.line = null;
          con2.line = null;
          old_connection.line = null;
          new_connection.line = null;
          old_connection.line = old_line.Clone(true, true, false);
          old_connection.line.GraphProps.point = corners;
          old_connection.line.connector = old_connection;
          old_connection.connection = new_connection;
          new_connection.connection = old_connection;
          old_connection.line._f34a1_();
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Returns do_lock unchanged, so callers can use it as the "value differs" guard. As a side
    /// effect, when comp is not in circ but the project finds it in another circuit, that circuit
    /// loses its highlight and is marked changed. The circuit is also recorded in touched_circuits,
    /// so this happens at most once per circuit.
    /// </summary>
    private bool _f34e4_(bool do_lock, FTComponent comp, Dictionary<FTCircuit, bool> touched_circuits, FTCircuit circ, FTProject prj)
    {
      try
      {
        if(do_lock && !circ.Components.Contains(comp) && prj != null)
        {
          FTCircuit opp_coop;
          if(prj.FindComponent(comp.ID, out opp_coop) != null)
          {
            if(opp_coop != null && opp_coop != circ && !touched_circuits.ContainsKey(opp_coop))
            {
              touched_circuits[opp_coop] = true;
              opp_coop.SetHighlighted(false);
              opp_coop.SetChangedFlag();
              opp_coop.IsChanged = true;
            }
          }
        }
      }
      catch { }
      return do_lock;
    }

    /// <summary>
    /// Acts only on connectors whose _f39bc_ code equals line_dir. When this component's style
    /// matches tri_style_l, the line is inverted if it belongs to con2. When the style matches
    /// tri_style_r, the line is inverted if it belongs to con. The callers always pass two
    /// different styles, so at most one branch runs.
    /// </summary>
    private void _f34e5_(Dictionary<FTCircuit, bool> touched_circuits, FTCircuit circ, FTProject prj, FTConnector con, FTConnector con2, FTConnector line_con, int line_dir, ComponentGraphics.TriConStyle tri_style_l, ComponentGraphics.TriConStyle tri_style_r)
    {
      try
      {
        if(con._f39bc_() == line_dir)
        {
          if(GraphProps.tricon_style == tri_style_l)
          {
            // Example: with style INTL, code 4 and the line owned by the opposite connector,
            // is_inv becomes true.
            bool is_inv = con2 == line_con;
            // Lines flagged IsFluid keep inversion in their graphics. Other lines keep it on their
            // Wire.
            if(line_con.line.IsFluid)
            {
              _f34e4_(line_con.line.GraphProps._f3452_ != is_inv, line_con.component, touched_circuits, circ, prj);
              line_con.line.GraphProps._f3452_ = is_inv;
            }
            else
            {
              _f34e4_(line_con.line.Wire._f2858_ != is_inv, line_con.component, touched_circuits, circ, prj);
              line_con.line.Wire._f342a_(is_inv);
            }
          }
          if(GraphProps.tricon_style == tri_style_r)
          {
            bool is_inv = con == line_con;
            if(line_con.line.IsFluid)
            {
              _f34e4_(line_con.line.GraphProps._f3452_ != is_inv, line_con.component, touched_circuits, circ, prj);
              line_con.line.GraphProps._f3452_ = is_inv;
            }
            else
            {
              _f34e4_(line_con.line.Wire._f2858_ != is_inv, line_con.component, touched_circuits, circ, prj);
              line_con.line.Wire._f342a_(is_inv);
            }
          }
        }
      }
      catch { }
    }
    /// <summary>
    /// Runs a depth-first pass over components, and visited_pots ensures each one is processed
    /// once. Only circuit terminals do any work. First their line inversions are set from
    /// tricon_style. Then the style is copied to connected terminals and to twins in all_pots whose
    /// style lies on the same axis, recursing into each one that changed.
    /// </summary>
    public void _f34e6_(FTComponent[] all_pots, Dictionary<FTComponent, bool> visited_pots, Dictionary<FTCircuit, bool> touched_circuits, FTCircuit circ, FTProject prj)
    {
      try
      {
        if(visited_pots.ContainsKey(this))
          return;
        visited_pots[this] = true;
        if(this.is_circuit_terminal)
        {
          // First detect the line where it is connected
          foreach(var con in GetAllConnectors())
          {
            if(con.connection != null)
            {
              FTConnector opp_con = con.connection;
              FTConnector line_con = con.line != null ? con : opp_con;
              if(line_con.line != null)
              {
                // Codes 4 and 6 pair with the left and right styles, and codes 8 and 2 with top
                // and bottom. Each pair is passed twice with the roles swapped, so both facing
                // orientations are handled.
                _f34e5_(touched_circuits, circ, prj, con, opp_con, line_con, 4, ComponentGraphics.TriConStyle.INTL, ComponentGraphics.TriConStyle.INTR);
                _f34e5_(touched_circuits, circ, prj, con, opp_con, line_con, 6, ComponentGraphics.TriConStyle.INTR, ComponentGraphics.TriConStyle.INTL);
                _f34e5_(touched_circuits, circ, prj, con, opp_con, line_con, 8, ComponentGraphics.TriConStyle.INTT, ComponentGraphics.TriConStyle.INTB);
                _f34e5_(touched_circuits, circ, prj, con, opp_con, line_con, 2, ComponentGraphics.TriConStyle.INTB, ComponentGraphics.TriConStyle.INTT);
                // This local hides the changed property inside this block. It is true only when
                // both terminals use styles on the same axis; a pair such as INTL and INTT is left
                // alone.
                bool changed = false;
                if((GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTL || GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTR) &&
                  (opp_con .component .GraphProps .tricon_style == ComponentGraphics.TriConStyle.INTL || opp_con.component.GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTR))
                  changed = true;
                if((GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTT || GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTB) &&
                  (opp_con .component .GraphProps .tricon_style == ComponentGraphics.TriConStyle.INTT || opp_con.component.GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTB))
                  changed = true;

                if(changed)
                {
                  // The partner is updated and recursed into only when its style differs from this
                  // one. Equal styles therefore end the propagation along that path.
                  if(_f34e4_(opp_con.component.GraphProps.tricon_style != this.GraphProps.tricon_style, line_con.component, touched_circuits, circ, prj))
                  {
                    opp_con.component.GraphProps.tricon_style = this.GraphProps.tricon_style;
                    opp_con.component._f34e6_(all_pots, visited_pots, touched_circuits, circ, prj);
                    circ.SetChangedFlag();
                  }
                }
              }
            }
          }

          if(GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTL || GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTR || GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTT || GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTB)
          {
            // Now look for terminal twins -- the same symbol with different polarity
            string my_dess = GetAttributeComment(PotentialTarget);
            if(!string.IsNullOrEmpty(my_dess) )
            {
              var opp_coombattans = all_pots;
              // Every entry in all_pots is compared, including ones in other circuits. _f34e4_
              // then flags those circuits through touched_circuits.
              foreach(FTComponent coco in opp_coombattans)
              {
                if(coco != this && my_dess == coco.GetAttributeComment(PotentialTarget))
                {
                  bool changed = false;
                  if((GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTL || GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTR) &&
                    (coco.GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTL || coco.GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTR))
                    changed = true;
                  if((GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTT || GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTB) &&
                    (coco.GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTT || coco.GraphProps.tricon_style == ComponentGraphics.TriConStyle.INTB))
                      changed = true;

                  if(changed)
                  {
                    if(_f34e4_(coco.GraphProps.tricon_style != this.GraphProps.tricon_style, coco, touched_circuits, circ, prj))
                    {
                      coco.GraphProps.tricon_style = this.GraphProps.tricon_style;
                      coco._f34e6_(all_pots, visited_pots, touched_circuits, circ, prj);
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Copy this components attributes and name from a source attribute
    /// </summary>
    /// <param name="src_comp">Source object to copy from</param>
    /// <param name="copy_link_attribs"></param>
    /// <returns></returns>
    public bool _f34e9_(FTComponent src_comp, bool copy_link_attribs = false)
    {
      FTComponent my_comp = this;
      bool mod = false;
      try
      {
        if(!FTCompare.ComponentAttributesEqual(my_comp, src_comp, DKISymbolName))
        {
          mod = true;

          if(src_comp.DKI != null)
          {
            // With no DKI on this side, the whole source DKI is cloned. Otherwise part number,
            // description and the attribute list are merged into the existing object.
            if(my_comp.DKI == null)
              my_comp.DKI = src_comp.DKI.Clone(true);
            else
            {
              my_comp.DKI.part_nr = src_comp.DKI.part_nr;
              my_comp.DKI.description = src_comp.DKI.description;
              my_comp.DKI._f2e27_ = src_comp.DKI._f2e27_;

              if(src_comp.DKI._f3914_ != null)
              {
                if(my_comp.DKI._f3914_ == null)
                {
                  my_comp.DKI._f3914_ = new List<ComponentAttribute>(src_comp.DKI._f3914_.Count);
                  foreach(var attr in src_comp.DKI._f3914_)
                    my_comp.DKI._f3914_.Add(attr.Clone(true));
                }
                else
                {
                  var named_attribs = new HashSet<string>();
                  // Source attributes are set by id, except DKISymbolName, which keeps this
                  // component's own symbol.
                  foreach(var attr in src_comp.DKI._f3914_) // Replace or create attributes, which are defined by source
                  {
                    named_attribs.Add(attr.id);
                    if(attr.id != DKISymbolName)
                      my_comp.DKI.SetAttribute(attr.id, attr.name, attr.value, attr.comment);
                  }
                  // The count is compared after the set loop, so any attributes it added are
                  // included. For example, a target with {A,B,C,Sym} and a source with {A,B,Sym}
                  // gives 4 against 3, so C is removed.
                  if(src_comp.DKI._f3914_.Count != my_comp.DKI._f3914_.Count)
                  {
                    List<string> old_atts = new List<string>(my_comp.DKI._f3914_.Count);
                    foreach(var attr in my_comp.DKI._f3914_)
                      old_atts.Add(attr.id);
                    foreach(var attr in old_atts)
                    {
                      if(!named_attribs.Contains(attr) && attr != DKISymbolName)
                        my_comp.DKI._f3917_(attr);
                    }
                  }
                }
              }
              else
              {
                my_comp.DKI._f3914_ = null;
              }
            }
          }
          else
          {
            my_comp.DKI = null;
          }

          if(src_comp.UserAttributes != null)
          {
            if(my_comp.UserAttributes == null)
            {
              my_comp.UserAttributes = new List<ComponentAttribute>(src_comp.UserAttributes.Count);
              foreach(var attr in src_comp.UserAttributes)
                my_comp.UserAttributes.Add(attr.Clone(true));
            }
            else
            {
              var named_attribs = new HashSet<string>();
              foreach(var attr in src_comp.UserAttributes) // Replace or create attributes, which are defined by source
              {
                named_attribs.Add(attr.name);
                // User attributes are matched by name, while DKI attributes are matched by id.
                my_comp.SetAttribute(attr.name, attr.value, attr.comment);
              }
              if(src_comp.UserAttributes.Count != my_comp.UserAttributes.Count)
              {
                List<string> old_atts = new List<string>(my_comp.UserAttributes.Count);
                foreach(var attr in my_comp.UserAttributes)
                  old_atts.Add(attr.name);
                foreach(var attr in old_atts)
                {
                  if(!named_attribs.Contains(attr))
                    my_comp._f3449_(attr);
                }
              }
            }
          }
          else
          {
            my_comp.UserAttributes = null;
          }
        }
        // This comparison runs even when the attributes were equal, so a change only here still
        // sets mod.
        if(my_comp._f340c_.designating_system != src_comp._f340c_.designating_system ||
        my_comp._f340c_.blueprint_object != src_comp._f340c_.blueprint_object)
        {
          mod = true;
          my_comp._f340c_.designating_system = src_comp._f340c_.designating_system;
          my_comp._f340c_.blueprint_object = src_comp._f340c_.blueprint_object;
        }
        // Copied unconditionally and without setting mod, so a change to this value alone yields
        // false.
        my_comp._f3388_ = src_comp._f3388_;
        // Connectors are paired by the _f2d74_ ident. Source connectors with no _f39a5_ are
        // skipped, and a failure inside this loop does not discard mod.
        if(copy_link_attribs)
        {
          try
          {
            foreach(var opp_con in src_comp.GetAllConnectors())
            {
              var my_con = my_comp.FindConnectorByIdent(opp_con._f2d74_);
              if(my_con != null && opp_con._f39a5_ != null)
              {
                if(!FTCompare.ConnectorEqual(my_con, opp_con))
                {
                  mod = true;
                  my_con._f39a5_ = opp_con._f39a5_.Clone();
                }
              }
            }
          }
          catch { }
        }
        return mod;
      }
      catch { }
      // An exception outside the inner loop returns false, even if some attributes were already
      // copied.
      return false;
    }

    /// <summary>
    /// Maps the object type to a fixed key string. Any type not listed returns null.
    /// </summary>
    public string _f34ec_()
    {
      FTComponent my_comp = this;
      if(my_comp.ObjType == ObjectType.Table)
        return "compTerminalDiagram";
      else if(my_comp.ObjType == ObjectType.SimDiagram)
        return "compSimDiagram";
      else if(my_comp.ObjType == ObjectType.FuncDiagram)
        return "compFunctionalDiagram";
      else if(my_comp.ObjType == ObjectType.PartsList)
        return "compPartsList";
      else if(my_comp.ObjType == ObjectType.Rectangle)
        return "compRectangle";
      else if(my_comp.ObjType == ObjectType.Ellipse)
        return "compEllipse";
      else if(my_comp.ObjType == ObjectType.Text)
        return "compText";
      else if(my_comp.ObjType == ObjectType.Bitmap)
        return "compBitmap";
      else if(my_comp.ObjType == ObjectType.Polygon)
        return "dlg-polyline";
      return null;
    }

    /// <summary>
    /// Requires an exact MoName match, while the other checks in this group test prefixes.
    /// </summary>
    public bool _fec0_ => _f3406_.MoName != null && _f3406_.MoName == "Digital.Logo.Logobox";
    public bool _fec1_ => _f3406_.MoName != null && _f3406_.MoName.StartsWith("Grafcet.GrafcetPLC_");
    public bool _f34f0_ => _f3406_.MoName != null && _f3406_.MoName.StartsWith("ET.PLC.GrafcetIO_");
    public bool _f34f1_ => _f3406_.MoName != null && _f3406_.MoName.StartsWith("Grafcet.");
    public bool _f34f2_ => _f34fd_ || _f34ff_;
    public bool _f34f3_ => _f34fd_ || _f34ff_ || _f3500_;
    public bool _f34f4_ => _f3406_.MoName != null && _f3406_.MoName.StartsWith("ET.Sensor.Oscilloscope");
    /// <summary>
    /// Stops at the first connected connector whose partner component has _f34fe_ set. Errors count
    /// as not connected.
    /// </summary>
    public bool _f34f5_ // Connected to a terminal or plug connector
    {
      get
      {
        try
        {
          foreach(var con in GetConnectedConnectors())
          {
            if(con.connection != null && con.connection.component != null && con.connection.component._f34fe_)
              return true;
          }
        }
        catch { }
        return false;
      }
    }
    /// <summary>
    /// True as soon as one connected connector has _f3991_ set. An empty connector list or an
    /// exception gives false.
    /// </summary>
    public bool _f34f6_ // Connected to pilot wire
    {
      get
      {
        try
        {
          foreach(var con in GetConnectedConnectors())
          {
            if(con._f3991_)
              return true;
          }
        }
        catch { }
        return false;
      }
    }
  }
}
