/*
 * Models one connection line of a circuit drawing: a polyline stored as points relative to its
 * owning connector, plus designation text, list flags, a DKI attribute block, user attributes and
 * the label text components that display them. Designation and location strings are built from the
 * two connected components, and the domain predicates and the Grafcet/digital direction checks
 * read the owning connector and its partner. Geometry helpers turn the relative points into
 * absolute ones, find segments, snapshot and restore points, and tidy the path into horizontal and
 * vertical runs through _f34a1_, which every split method calls after rewiring connectors. Draw
 * converts the points to screen coordinates, inserts crossing hops, and renders through
 * SharedResources.RenderContext when it is set, otherwise through the Graphics object. The split
 * methods cut the point list at a segment, end this line at one connector, build a second line for
 * the tail and re-place display objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FTLib
{
    public partial class FTLine : FTObject, System.Collections.IEnumerable
    {
        /// <summary>
        /// Both list-display flags take the arguments only when FluidDrawV7 is enabled; otherwise
        /// they are forced to false. Every new line gets a placeholder designation and its own DKI
        /// block, so code that reads designation or DKI right after construction sees non-null
        /// values.
        /// </summary>
        public FTLine(bool pl = false, bool tlwl = false)
            : base()
        {

            if (!SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
            {
                pl = tlwl = false;
            }

            display_in_parts_lists = pl;
            display_in_tube_or_wiring_lists = tlwl;
            // The "?" prefix marks a designation nobody has set yet; _f3489_ and the split methods
            // test for it. Because designation_str is non-null from here on, the designation
            // getter returns this placeholder and only builds a connector-based name after
            // designation is set to null. Example: ID 57 gives "?57".
            designation_str = "?" + ID.ToString();
            ObjType = ObjectType.Line;


            // _f3448_ writes into DKI without a null check, so a line created here always has one;
            // Clone may replace the instance.
            DKI = new FTComponent.DkiAttributes();
        }

        /// <summary>
        /// Backing store for designation. Null means the getter builds a name from the connectors
        /// on the next read and then caches it here.
        /// </summary>
        private string designation_str;

        /// <summary>
        /// The constructor forces this to false unless FluidDrawV7 is enabled; Clone copies it
        /// through MemberwiseClone.
        /// </summary>
        public bool display_in_tube_or_wiring_lists = false;

        public string _f3404_
        {
            get // use this to obtain a unique string each connection line (by adding the id to this string, for example)
            {
                // The suffix is added only when _f3406_ exists and its MoName is non-empty.
                // Example: ID 42 with MoName "V1.a+b" returns "O42_V1_a_b"; with no MoName it
                // returns "O42". The ID prefix keeps results apart between lines even when MoName
                // repeats.
                if (_f3406_ != null 
                    && !string.IsNullOrEmpty(_f3406_.MoName))
                {
                    return ("O" + ID.ToString()
                        // the following conversion is because some circuit designers don't use valid xml element names
                        + "_" + _f3406_.MoName
                            .Replace(@".", @"_")
                            .Replace(@"+", @"_"));
                }
                return @"O" + ID.ToString();
            }
        }

        /// <summary>
        /// Returns the designation getter's result, so it can be null for a line without
        /// designation and partner, and reading it may cache a built designation.
        /// </summary>
        public override string ToString()
        {
            string str = designation;
            return (str);
        }

        /// <summary>
        /// Returns designation of wireline. If no designation is set the designation will
        /// be contructed out of the 2 concatened connector designations.
        /// </summary>
        public string designation
        {
            // Builds component.connector_component.connector from this line's connector and its
            // partner when designation_str is null, taking a connector's _f2d74_ when its
            // designation is null or empty. Example: component V1 with connector designation "1"
            // and partner component C2 whose connector has no designation but _f2d74_ "P" gives
            // "V1.1_C2.P". The result is cached, so later rewiring does not change it until
            // designation is set to null again.
            get
            {
                if (designation_str != null) return designation_str;
                // Without a connector or a connected partner there is nothing to build from; the
                // getter returns null and caches nothing.
                if (connector != null && connector.connection != null)
                {
                    FTConnector con = connector;
                    FTConnector con_con = con.connection;
                    FTComponent comp = con.component;
                    FTComponent comp_con = con_con.component;
                    string str1 = ((con.designation != null && con.designation.Length > 0) ?
                        comp.designation + "." + con.designation : comp.designation + "." + con._f2d74_);
                    string str2 = ((con_con.designation != null && con_con.designation.Length > 0) ?
                        comp_con.designation + "." + con_con.designation : comp_con.designation + "." + con_con._f2d74_);
                    // The assignment stores the built string in designation_str before returning
                    // it, which is what makes later reads cheap and stable.
                    return (designation_str = str1 + "_" + str2);
                }
                return (null);
            }
            set
            {
                // Setting null re-enables building from the connectors on the next read; any other
                // value, including one starting with "?", is returned unchanged.
                designation_str = value;
            }
        }        

        public string _f340d_()
        {            
            // Uses the connector's domain, or default(Domain) when there is no connector, and
            // leaves the choice to the static overload.
            string des = _f340d_(connector != null ? connector.domain : default(Domain));            
            return (des);
        }

        public static string _f340d_(Domain _f2081_)
        {
            // Chooses the default designation prefix for a line of the given domain from
            // ProgramOptions, taking the US variant when OptionFlag19 is set. Domains other than
            // pneumatic, hydraulic and electric get "W" with the flag set and "WP" without it.
            // Unless ReferenceDesignationEN81346_2 is on, only the first character is kept, so
            // "WP" becomes "W".
            string des = "W";
            try
            {                
                switch (_f2081_)
                {
                    case Domain.Pneumatic:
                        if (SharedResources.OptionFlag19) des = Options.ProgramOptions.DefaultPneumaticLineDesignationUS.Value;
                        else des = Options.ProgramOptions.DefaultPneumaticLineDesignation.Value;
                        break;
                    case Domain.Hydraulic:
                        if (SharedResources.OptionFlag19) des = Options.ProgramOptions.DefaultHydraulicLineDesignationUS.Value;
                        else des = Options.ProgramOptions.DefaultHydraulicLineDesignation.Value;
                        break;
                    case Domain.Electric:
                        if (SharedResources.OptionFlag19) des = Options.ProgramOptions.DefaultElectricLineDesignationUS.Value;
                        else des = Options.ProgramOptions.DefaultElectricLineDesignation.Value;
                        break;
                    default:
                        if (SharedResources.OptionFlag19) des = "W"; //we should never get here with EU white cables!
                        else des = "WP";
                        break;
                }                
                // Truncation runs after the switch, so it applies to option values as well as to
                // the fixed defaults.
                if (! Options.ProgramOptions.ReferenceDesignationEN81346_2.Value)
                {                    
                    // An empty option value makes Substring throw; the empty catch keeps the empty
                    // string, and the blank check below then turns it into "W".
                    des = des.Substring(0, 1);
                }
            }
            catch
            { }            
            // Final guard: a null, empty or whitespace prefix from any option or path is replaced
            // by "W", so callers get at least one character.
            if (string.IsNullOrWhiteSpace(des))
            {
                des = "W";
            }
            return (des);
        }

        /// <summary>
        /// Fills the four location fields _f3408_ to _f340b_ from the component and connector
        /// designations at both ends of the connection between src_con and _f2fde_. Returns true
        /// once they are written, false when _f2fde_ or its component is missing or any step
        /// throws. _f251_ is only ever set to true, when at least one of the four strings changed,
        /// so the caller must initialise it and can gather changes over many lines.
        /// </summary>
        public bool _f340e_(FTConnector src_con, FTConnector _f2fde_, FTCircuit circ, FTProject prj, ref bool _f251_)
        {
            try
            {                
                FTConnector con1 = src_con;
                FTConnector con2 = _f2fde_;
                FTComponent cmp1 = con1.component;
                // Nothing is written when the target connector or its component is missing; the
                // method then returns false.
                if (con2 != null && con2.component != null)
                {                    
                    FTComponent cmp2 = con2.component;
                    
                    // Components with the _f38b5_ flag are replaced by GetGroupRoot() before their
                    // designation is read.
                    cmp1 = cmp1._f38b5_ ? cmp1.GetGroupRoot() : cmp1;
                    cmp2 = cmp2._f38b5_ ? cmp2.GetGroupRoot() : cmp2;

                    // Both circuits start as circ; with a project, FindComponent supplies the
                    // circuit holding each component, so each end is formatted against its own
                    // circuit.
                    FTCircuit con1_cir = circ;
                    FTCircuit con2_cir = circ;
                    if (prj != null)
                    {
                        prj.FindComponent(cmp1.ID, out con1_cir);
                        prj.FindComponent(cmp2.ID, out con2_cir);
                    }

                    bool display_directly;
                    // The formatted designation is used only when this line has a _f340c_ and the
                    // component's own _f340c_ is marked blueprint_object; the formatting uses this
                    // line's _f319f_ flag. Otherwise the component's plain designation is taken.
                    string comp_des1 = _f340c_ != null && cmp1._f340c_.blueprint_object ?
                        cmp1._f341a_(_f340c_._f319f_, con1_cir, circ, prj, out display_directly) : cmp1.designation;
                    string comp_des2 = _f340c_ != null && cmp2._f340c_.blueprint_object ?
                        cmp2._f341a_(_f340c_._f319f_, con2_cir, circ, prj, out display_directly) : cmp2.designation;
                    
                    // Connector designations are taken as they are, without the _f2d74_ fallback
                    // that the designation getter applies.
                    string con_des1 = con1.designation;
                    string con_des2 = con2.designation;

                    // Components with the is_circuit_terminal flag use the stored attribute value instead of a
                    // computed designation.
                    if (cmp1.is_circuit_terminal)
                    {
                        comp_des1 = cmp1.GetAttributeValue(FTConst.PotentialDesignation);
                    }
                    if (cmp2.is_circuit_terminal)
                    {
                        comp_des2 = cmp2.GetAttributeValue(FTConst.PotentialDesignation);
                    }                     

                    // The previous values are kept so the change flag is set only when something
                    // actually differs.
                    string old_loc = _f3408_;
                    string old_sheetnr = _f3409_;
                    string old_next_loc = _f340a_;
                    string old_next_sheetnr = _f340b_;                   

                    // swap both ends for turned lines
                    bool turned = false;
                    // A line counts as turned when GraphProps._f3452_ is set, which _f3425_ does
                    // when the connector lies right of or below its partner, or when the Wire
                    // properties are reversed.
                    turned = GraphProps._f3452_ || (Wire != null && Wire._f2858_);

                    if(! turned)
                    {
                        // keep
                        _f3408_ = (comp_des1 != null ? comp_des1 : "");
                        // Null parts become empty strings, so this method stores no null and the
                        // comparison with the old values stays simple.
                        _f3409_ = (con_des1 != null ? con_des1 : "");
                        _f340a_ = (comp_des2 != null ? comp_des2 : "");
                        _f340b_ = (con_des2 != null ? con_des2 : "");
                    }
                    else
                    {
                        // turn
                        _f3408_ = (comp_des2 != null ? comp_des2 : "");
                        _f3409_ = (con_des2 != null ? con_des2 : "");
                        _f340a_ = (comp_des1 != null ? comp_des1 : "");
                        _f340b_ = (con_des1 != null ? con_des1 : "");
                    }

                    // String != compares content, so rebuilding an identical value does not count
                    // as a change.
                    if (old_loc != _f3408_
                        || old_sheetnr != _f3409_
                        || old_next_loc != _f340a_
                        || old_next_sheetnr != _f340b_)
                    {
                        _f251_ = true;
                    }

                    // Success is reported even when nothing changed; whether something changed is
                    // reported only through _f251_.
                    return (true);
                }                

            }
            catch
            { }                          
            return (false);
        }

        /// <summary>
        /// true if connector and connection have an electric I/O
        /// </summary>
        public bool IsElectric
        {
            get
            {
                // Like the other domain predicates below, this reads only the domain of this
                // line's own connector; a line without a connector belongs to no domain.
                return (connector != null && connector.domain == Domain.Electric);
            }
        }

        /// <summary>
        /// indicates single pole wireline
        /// </summary>
        public bool IsSinglePole
        {
            get
            {
                // ElectricSinglePole is a separate domain value, so a single-pole line is not
                // IsElectric and _f34b8_ does not treat it as electric.
                return (connector != null && connector.domain == Domain.ElectricSinglePole);
            }
        }

        /// <summary>
        /// true if connector and connection have a pneumatic I/O
        /// </summary>
        public bool IsPneumatic
        {
            get
            {
                return (connector != null && connector.domain == Domain.Pneumatic);
            }
        }

        /// <summary>
        /// true if connector and connection have a hydraulic I/O
        /// </summary>        
        public bool IsHydraulic
        {
            get
            {
                return (connector != null && connector.domain == Domain.Hydraulic);
            }
        }

        /// <summary>
        /// true if connector and connection have fluidic I/Os
        /// </summary>
        public bool IsFluid
        {
            get
            {
                // Combines the two fluid predicates; _f34b8_ checks it before the electric one
                // when choosing a format flag.
                return (IsPneumatic || IsHydraulic);
            }
        }

        /// <summary>
        /// true if connector and connection have a digital I/O
        /// </summary>
        public bool _f3438_
        {
            get
            {
                return (connector != null && connector.domain == Domain.Digital);
            }
        }

        /// <summary>
        /// true if connector and connection have a Grafcet I/O
        /// </summary>
        public bool _f3439_
        {
            get
            {
                return (connector != null && connector.domain == Domain.Grafcet);
            }
        }

        /// <summary>
        /// true if connector and connection have a rotational I/O
        /// </summary>
        public bool _f343a_
        {
            get
            {
                // _f34a8_ refuses to split lines for which this is true.
                return (connector != null && connector.domain == Domain.Rotational);
            }
        }

        /// <summary>
        /// true if connector and connection have a mechanical I/O
        /// </summary>
        public bool _f343b_
        {
            get
            {
                return (connector != null && connector.domain == Domain.Mechanical);
            }
        }

        /// <summary>
        /// true if connector and connection have a one-dimensional mechanical I/O
        /// </summary>
        public bool _f343c_
        {
            get
            {
                return (connector != null && connector.domain == Domain.Mechanical1d);
            }
        }

        /// <summary>
        /// true if connector and connection have a ContactConnection consumer/provider as I/O
        /// </summary>
        public bool _f343d_
        {
            get
            {
                return (connector != null && connector.domain == Domain.ContactConnection);
            }
        }

        /// <summary>
        /// Check if there is a chain of terminate on digital line 
        /// </summary>
        private bool ReachesDigitalTerminal(FTConnector con, Dictionary<long, bool> visited)
        {
            // Depth-first search from con for a component with _f34fd_ set. It steps from a
            // connector to its partner, and only at components of type _e159_ does it fan out to
            // the partners of that component's other connectors; at any other component the single
            // onward step leads back to an already visited connector, so the walk ends there.
            // visited is keyed by connector ID and guards against cycles. Any exception ends the
            // search of that branch with false.
            try
            {
                // Marking before recursing stops the partner from walking straight back into this
                // connector.
                visited[con.ID] = true;
                if (con.component != null)
                {
                    // The test is on con's own component, so the starting connector's component
                    // can satisfy the search.
                    if (con.component._f34fd_) return true; //Digital::Terminal;
                    if (con.connection != null
                        && !visited.ContainsKey(con.connection.ID)
                        && ReachesDigitalTerminal(con.connection, visited)) return true;

                    if (con.component.ObjType == ObjectType._e159_) //mixer
                    {
                        foreach (FTConnector mixer_con in con.component.GetAllConnectors())
                        {
                            // The entry connector is skipped; its partner was already handled by
                            // the step above.
                            if (mixer_con == con) continue;
                            if (mixer_con.connection != null
                                && !visited.ContainsKey(mixer_con.connection.ID)
                                && ReachesDigitalTerminal(mixer_con.connection, visited)) return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        private bool ReachesDigitalTerminal(FTConnector con)
        {
            // Each query gets a fresh visited set, so one call never suppresses another.
            return (ReachesDigitalTerminal(con, new Dictionary<long, bool>()));
        }

        private bool ReachesGrafcetTerminal(FTConnector con, Dictionary<long, bool> visited)
        {
            // Same search as ReachesDigitalTerminal, but a component matches when either _f34ff_
            // or _f3500_ is set.
            try
            {
                visited[con.ID] = true;
                if (con.component != null)
                {

                    if (con.component._f34ff_
                        || con.component._f3500_) return true; //Grafcet::Start or Grafcet::Terminate
                    if (con.connection != null
                        && !visited.ContainsKey(con.connection.ID)
                        && ReachesGrafcetTerminal(con.connection, visited)) return true;

                    if (con.component.ObjType == ObjectType._e159_) //mixer
                    {
                        foreach (FTConnector mixer_con in con.component.GetAllConnectors())
                        {
                            if (mixer_con == con) continue;
                            if (mixer_con.connection != null
                                && !visited.ContainsKey(mixer_con.connection.ID)
                                && ReachesGrafcetTerminal(mixer_con.connection, visited)) return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        private bool ReachesGrafcetTerminal(FTConnector con)
        {
            return (ReachesGrafcetTerminal(con, new Dictionary<long, bool>()));
        }

        /// <summary>
        /// true if this is the wrong direction for Grafcet::Terminate or Digital::Terminate
        /// </summary>
        public bool _f3440_
        {
            get
            {
                // True only when every test passes: neither end is an _e159_ component with
                // _f34f5_, the ends are not both _f34fd_ or both _f34ff_, both ends are in the
                // Grafcet domain with _f34f2_ on this side and _f34f3_ on the partner side (an
                // _e159_ component satisfies either), _f39bc_ rules out 2 here and 8 at the
                // partner for components other than _e159_, this component's center has the
                // smaller Y, and a Grafcet start or terminate is reachable. Any exception, such as
                // a partner without a component, gives false.
                try
                {
                    if (connector == null || connector.connection == null || connector.component == null) return false;
                    if (connector.component.ObjType == ObjectType._e159_
                        && connector.component._f34f5_) return false; //Digital::Mixer
                    if (connector.connection.component.ObjType == ObjectType._e159_
                        && connector.connection.component._f34f5_) return false; //Digital::Mixer
                    if (connector.component._f34fd_
                        && connector.connection.component._f34fd_) return false; //Digital::Terminate
                    if (connector.component._f34ff_
                        && connector.connection.component._f34ff_) return false; //Grafcet::Terminate

                    bool db = connector.domain == Domain.Grafcet
                        && (connector.component._f34f2_
                        || (connector.component.ObjType == ObjectType._e159_)); //mixer

                    bool dc = connector.connection.domain == Domain.Grafcet
                        && (connector.connection.component._f34f3_
                        || (connector.connection.component.ObjType == ObjectType._e159_)); //mixer

                    // part of digital loop?
                    bool in_loop = (connector._f39bc_() != 2 || connector.component.ObjType == ObjectType._e159_) //mixer
                        && (connector.connection._f39bc_() != 8 || connector.connection.component.ObjType == ObjectType._e159_); //mixer

                    // The flag tests use the non-short-circuit &, but the graph search sits last
                    // behind &&, so it runs only when all cheaper tests have passed.
                    return (db & dc & in_loop && (connector.component.GraphProps.center.Y
                        < connector.connection.component.GraphProps.center.Y)
                        && ReachesGrafcetTerminal(connector));
                    
                }
                catch
                { }
                return (false);
            }
        }

        /// <summary>
        /// true if this is the wrong direction for Grafcet::Terminate or Digital::Terminate
        /// </summary>
        public bool _f3445_
        {
            get
            {
                // Mirror of _f3440_: the roles of _f34f2_ and _f34f3_ and of the _f39bc_ values 2
                // and 8 are swapped, this component's center must have the larger Y, and the
                // search looks for a digital terminal instead. Draw calls both checks and uses the
                // result to choose the arrow direction.
                try
                {
                    if (connector == null || connector.connection == null || connector.component == null) return false;
                    if (connector.component.ObjType == ObjectType._e159_
                        && connector.component._f34f5_) return false; //Digital::Mixer
                    if (connector.connection.component.ObjType == ObjectType._e159_
                        && connector.connection.component._f34f5_) return false; //Digital::Mixer
                    if (connector.component._f34fd_
                        && connector.connection.component._f34fd_) return false; //Digital::Terminate
                    if (connector.component._f34ff_
                        && connector.connection.component._f34ff_) return false; //Grafcet::Terminate

                    bool dq = (connector.domain == Domain.Grafcet
                        && (connector.component._f34f3_
                        || (connector.component.ObjType == ObjectType._e159_))); //mixer

                    bool dr = connector.connection.domain == Domain.Grafcet
                        && (connector.connection.component._f34f2_
                        || (connector.connection.component.ObjType == ObjectType._e159_)); //mixer

                    // part of digital loop?
                    bool in_loop = (connector._f39bc_() != 8 || connector.component.ObjType == ObjectType._e159_) //mixer
                        && (connector.connection._f39bc_() != 2 || connector.connection.component.ObjType == ObjectType._e159_); //mixer

                    return (dq & in_loop & dr && (connector.component.GraphProps.center.Y
                        > connector.connection.component.GraphProps.center.Y)
                        && ReachesDigitalTerminal(connector));
                    
                }
                catch
                {
                }
                return (false);
            }
        }

        public void _f3448_(XMLInOut.DkiDbStruct dbs, string lang, bool _f2278_)
        {
            // Copies one database record into this line's attributes, with display names
            // translated for lang through SharedResources.TransDoc. Standard fields go into DKI;
            // extra name/value pairs from dbs._f1e99_ become user attributes. When the record has
            // a part number or type, the user attribute of the same name is removed, leaving the
            // DKI value as the only one. _f2278_ decides whether the list price is written.
            FTLine line = this;

            line.DKI._f1c1c_ = dbs._f3911_;

            line.DKI.part_nr = dbs.partno;
            // The part number is written even when empty; only the removal of the same-named user
            // attribute depends on it having content.
            line.DKI.SetAttribute(FTConst.DKIPartNumber, SharedResources.TransDoc(FTConst.DKIPartNumber, lang, false), dbs.partno, "");
            if (!string.IsNullOrEmpty(dbs.partno)) line._f3449_(FTConst.DKIPartNumber);
            // A custom part number is taken only when the list holds exactly one entry; with none
            // or several the attribute is left as it was.
            if (dbs._f16f7_ != null && dbs._f16f7_.Count == 1)
            {
                line.DKI.SetAttribute(FTConst.DKICustomPartNumber, SharedResources.TransDoc(FTConst.DKICustomPartNumber, lang, false), dbs._f16f7_[0].ToString(), "");
            }
            if (!dbs._f1e91_)
            {
                line.DKI.SetAttribute("~DKIAmountOfItems", SharedResources.TransDoc("~DKIAmountOfItems", lang, false), dbs.count.ToString(), "");
            }
            if (dbs.ident1 != null && dbs.ident1.Length > 0)
            {
                line.DKI.SetAttribute(FTConst.DKIIdentCode1, SharedResources.TransDoc(FTConst.DKIIdentCode1, lang, false), dbs.ident1, "");
            }
            if (_f2278_)
            {
                // FloatFormat.Price receives the translated ~DKIOnRequest text together with the
                // price.
                line.DKI.SetAttribute(FTConst.DKIListPriceUnitEUR, SharedResources.TransDoc(FTConst.DKIListPriceUnitEUR, lang, false), FloatFormat.Price(dbs.list_price, SharedResources.TransDoc("~DKIOnRequest", lang, false)), "");
            }
            line.DKI.SetAttribute(FTConst.DKIType, SharedResources.TransDoc(FTConst.DKIType, lang, false), dbs.type, "");
            if (!string.IsNullOrEmpty(dbs.type)) line._f3449_(FTConst.DKIType);


            line.DKI.SetAttribute(FTConst.DKIArticleDesignation, SharedResources.TransDoc(FTConst.DKIArticleDesignation, lang, false), dbs.article_designation, "");
            line.DKI.SetAttribute(FTConst.DKIOther, SharedResources.TransDoc(FTConst.DKIOther, lang, false), dbs.other_info, "");

            // When the record carries no _f1c1c_ value, a fixed supplier name is stored as a user
            // attribute rather than in DKI.
            if (line.DKI._f1c1c_ == null)
            {
                line.SetAttribute(FTConst.DKISupplier, "Zallevia", "");
            }
            // Each extra item is expected as a name/value pair; null items and items with fewer
            // than two entries are skipped, and an exception on one item does not stop the others.
            if (dbs._f1e99_ != null && dbs._f1e99_.Count > 0)
            {
                foreach (string[] item in dbs._f1e99_)
                {
                    if ((item != null) && (item.Length > 1))
                    {
                        try
                        {
                            if (!FTConst.IsWebLink(item[0]))
                            {
                                // The last argument sets _f3884_ for every name except the listed
                                // supplier, description, cable and tube fields, so _f344a_ can
                                // later remove these record attributes while keeping those
                                // standard ones.
                                line.SetAttribute(item[0], item[1], "", item[0] != FTConst.DKISupplier
                                    && item[0] != FTConst.DKIDescription
                                    && item[0] != FTConst.DKICableCrossSection
                                    && item[0] != FTConst.DKICableLength
                                    && item[0] != FTConst.DKICableType
                                    && item[0] != FTConst.DKITubeCrossSection
                                    && item[0] != FTConst.DKITubeLength);
                            }
                            else
                            {
                                // Web-link names are stored with UriPrefixUpper as comment and
                                // _f3884_ set; a leading UriPrefix is stripped from the name
                                // first, so the attribute name holds only the remainder.
                                if (item[0].StartsWith(FTConst.UriPrefix))
                                {
                                    line.SetAttribute(item[0].Substring(FTConst.UriPrefix.Length), item[1], FTConst.UriPrefixUpper, true);
                                }
                                else
                                {
                                    line.SetAttribute(item[0], item[1], FTConst.UriPrefixUpper, true);
                                }
                            }
                        }
                        catch
                        { }
                    }
                }
            }
        }

        public FTComponent.ComponentAttribute SetAttribute(string name_str, string _f3925_, string _f4e24_)
        {            
            // Insert-or-update by exact, case-sensitive name. An existing attribute keeps its
            // identity, its text component and its other settings; only value and comment are
            // replaced. With duplicate names only the first is updated.
            if (UserAttributes == null)
            {
                // UserAttributes stays null until the first attribute is set here, which is why
                // every reader checks it for null.
                UserAttributes = new List<FTComponent.ComponentAttribute>(1);
            }
            else
            {
                foreach (FTComponent.ComponentAttribute curr in UserAttributes)
                {
                    if (curr.name == name_str)
                    {
                        curr.value = _f3925_;
                        curr.comment = _f4e24_;
                        return (curr);
                    }
                }
            }
            FTComponent.ComponentAttribute ret = new FTComponent.ComponentAttribute(name_str, _f3925_, _f4e24_);
            UserAttributes.Add(ret);
            return (ret);
        }

        public FTComponent.ComponentAttribute SetAttribute(string name_str, string _f3925_, string _f4e24_, bool _f3884_)
        {
            // Delegates the insert-or-update, then sets _f3884_, the flag _f344a_ uses to pick
            // attributes for removal.
            FTComponent.ComponentAttribute ret = SetAttribute(name_str, _f3925_, _f4e24_);
            if (ret != null)
            {
                ret._f3884_ = _f3884_;
            }
            return (ret);
        }

        public bool _f3449_(string name_str)
        {            
            // Removes the first user attribute with the given name and reports whether one
            // existed. Returning right after Remove leaves the foreach before its enumerator
            // advances again, which would throw once the list has changed.
            if (UserAttributes != null)
            {
                foreach (FTComponent.ComponentAttribute curr in UserAttributes)
                {
                    if (curr.name == name_str)
                    {
                        UserAttributes.Remove(curr);
                        return (true);
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Removes all user defined attributes that "is_doc_comment" is true. 
        /// </summary>
        /// <returns>True if attributes are found and removed</returns>
        public bool _f344a_()
        {
            // Removes every user attribute whose _f3884_ flag is set. A foreach cannot continue
            // after Remove, so each pass removes at most one match and breaks out, and the
            // do-while repeats passes until one finds nothing. Example: three flagged attributes
            // take four passes.
            bool ret = false;
            if (UserAttributes != null)
            {
                bool done = false;
                do
                {
                    done = false;
                    foreach (FTComponent.ComponentAttribute ua in UserAttributes)
                    {
                        if (ua._f3884_)
                        {
                            UserAttributes.Remove(ua);
                            ret = done = true;
                            break;
                        }
                    }
                } while (done);
            }
            return (ret);
        }

        public string GetAttributeValue(string name_str)
        {
            // Searches user attributes only, not DKI. Null means not found or a stored null value;
            // the caller cannot tell these apart.
            if (UserAttributes != null)
            {
                foreach (FTComponent.ComponentAttribute ca in UserAttributes)
                {
                    if (ca.name == name_str)
                    {
                        return (ca.value);
                    }
                }
            }
            return (null);            
        }

        public string GetAttributeComment(string name_str)
        {
            // Same lookup as GetAttributeValue, returning the comment instead.
            if (UserAttributes != null)
            {
                foreach (FTComponent.ComponentAttribute ca in UserAttributes)
                {
                    if (ca.name == name_str)
                    {
                        return (ca.comment);
                    }
                }
            }
            return (null);
        }

        public FTComponent _f344d_(string name_str)
        {
            // Returns the text component shown for the first user attribute with that name, or
            // null.
            if (UserAttributes != null)
            {
                foreach (FTComponent.ComponentAttribute ca in UserAttributes)
                {
                    if (ca.name == name_str)
                    {
                        return (ca.text_component);
                    }
                }
            }
            return (null);
        }

        public long _f344e_(string name_str)
        {
            // Searches DKI attributes before user attributes, matching either the name or a
            // non-null id, and returns the attribute's ID or -1. Because DKI comes first, a DKI
            // attribute wins when both lists hold the same name, the reverse of _f341f_.
            foreach (FTComponent.ComponentAttribute ca in _f344f_)
            {
                if (ca.name == name_str || (ca.id != null && ca.id == name_str))
                {
                    return (ca.ID);
                }
            }
            return (-1);
        }


        public FTComponent.ComponentAttribute[] _f344f_
        {
            get
            {
                // Builds a new array on every read: DKI._f3914_ entries first, then
                // UserAttributes. Callers get a snapshot, so changing either list while iterating
                // the result does not disturb their loop, but each read allocates, including the
                // reads inside _f346f_'s placement loop.
                List<FTComponent.ComponentAttribute> all = new List<FTComponent.ComponentAttribute>();
                if (DKI != null && DKI._f3914_ != null)
                {
                    foreach (FTComponent.ComponentAttribute ca in DKI._f3914_)
                    {
                        all.Add(ca);
                    }
                }
                if (UserAttributes != null)
                {
                    foreach (FTComponent.ComponentAttribute ca in UserAttributes)
                    {
                        all.Add(ca);
                    }
                }
                return (all.ToArray());
            }
        }

        public FTCircuit.ComponentList<FTComponent> _f3450_()
        {
            // Gathers the line label followed by every attribute text component. An exception
            // leaves the items already added in the returned list.
            FTCircuit.ComponentList<FTComponent> ret = new FTCircuit.ComponentList<FTComponent>();
            try
            {
                if (label_component != null)
                {
                    ret.Add(label_component);
                }
                foreach (FTComponent.ComponentAttribute ca in _f344f_)
                {
                    if (ca.text_component != null)
                    {
                        ret.Add(ca.text_component);
                    }
                }
            }
            catch
            { }
            return (ret);
        }

        /// <summary>
        /// Holds the two cable ends and a reversal flag. The ends themselves never trade places;
        /// FirstEnd and SecondEnd swap which one they expose while reversed is set, and _f340e_
        /// treats a reversed Wire as a turned line.
        /// </summary>
        public class CableLineProps //cableline props
        {
            /// <summary>
            /// Reverse this cableline
            /// </summary>
            public void Reverse()
            {
                // Toggles, so two calls cancel out; _f342a_ sets the flag to a given value
                // instead.
                reversed = !reversed;
            }

            public void _f342a_(bool val)
            {
                reversed = val;
            }

            /// <summary>
            /// Copies this object recursively using the shallow copy method
            /// </summary>
            /// <returns>New object copy</returns>
            public CableLineProps Clone()
            {
                // MemberwiseClone copies reversed and position; the ends are cloned separately so
                // the copy does not share them with the original.
                CableLineProps ret = (CableLineProps)MemberwiseClone();
                ret.first_end = first_end.Clone();
                ret.second_end = second_end.Clone();
                return (ret);
            }

            /// <summary>
            /// True if this cableline is reversed
            /// </summary>
            public bool _f2858_
            {
                get
                {
                    return (reversed);
                }
            }

            private bool reversed = false;

            public int position;

            /// <summary>
            /// One end of a cable line; strings and numbers copy with MemberwiseClone, and only the
            /// long array needs its own copy.
            /// </summary>
            public class CableLineEnd
            {
                /// <summary>
                /// Copies this object recursively using the shallow copy method
                /// </summary>
                /// <returns>New object copy</returns>
                public CableLineEnd Clone()
                {
                    CableLineEnd ret = (CableLineEnd)MemberwiseClone();
                    if (_f342e_ != null)
                    {
                        // The array is cloned so edits to one copy's _f342e_ do not show in the
                        // other; a null array stays null.
                        ret._f342e_ = (long[])_f342e_.Clone();
                    }
                    return (ret);
                }

                public string target;
                public long target_id;
                public string _f342b_;
                public string _f342c_;
                public string target_reference;
                public long[] _f342e_;
            }

            /// <summary>
            /// Both ends exist from construction, which Clone relies on when it calls Clone on
            /// them.
            /// </summary>
            private CableLineEnd first_end = new CableLineEnd();
            private CableLineEnd second_end = new CableLineEnd();

            public CableLineEnd FirstEnd
            {
                get
                {
                    // Example: after one Reverse call FirstEnd returns second_end and SecondEnd
                    // returns first_end.
                    return (reversed ? second_end : first_end);
                }
            }
            public CableLineEnd SecondEnd
            {
                get
                {
                    return (reversed ? first_end : second_end);
                }
            }

        }

        /// <summary>
        /// _f340e_ reads Wire._f2858_ to decide whether to store the line ends swapped; Clone gives
        /// the copy its own instance.
        /// </summary>
        public CableLineProps Wire = new CableLineProps();

        public partial class LineGraphics
        {
            public enum State
            {
                Normal = 0,
                Selected,
                _f12ac_,
                _f12ab_
            }

            /// <summary>
            /// Single-bit values, so several states combine in the flags field and HasState can
            /// test them separately.
            /// </summary>
            public enum StateFlags
            {
                None = 0x0,
                CompIntersect = 0x1,
                ConIntersect = 0x2,
                _f3f7d_ = 0x4,
                AnimatedHighlighted = 0x8,
                DigitalOutputsConnected = 0x10,
                DigitalLoop = 0x20,
                IncompatibleConnection = 0x40,
                _ec1_ = 0x80,
                Repaired = 0x100,
                IncorrectDefect = 0x200,
                DoubleIds = 0x400
            }

            /// <summary>
            /// State of this object
            /// </summary>
            public State state
            {
                get { return _f3451_; }
                // Changing the state through this setter also clears _f196c_, the segment Draw and
                // _f346f_ treat as picked; writing _f3451_ directly keeps it.
                set 
                {
                    _f3451_ = value;
                    _f196c_ = -1;
                }
            }
            /// <summary>
            /// Copies this object recursively using the shallow copy method
            /// </summary>
            /// <returns>New object copy</returns>
            public LineGraphics Clone()
            {
                // The point list is copied into a new list, so moving points in the copy leaves
                // the original's points alone. The snapshot _f3459_ is cleared, so the copy has
                // none until _f34b7_ runs on it; _f3487_, _f3475_ and _f347f_ need that first.
                LineGraphics ret = (LineGraphics)MemberwiseClone();
                if (point != null)
                {
                    ret.point = new List<PointD>(point);
                }
                ret._f3459_ = null;
                return (ret);
            }

            /// <summary>
            /// Tests for state given
            /// </summary>
            public bool HasState(StateFlags state)
            {
                // All bits of the given value must be set. Example: with flags 0x3,
                // HasState(CompIntersect) is true and HasState(DigitalLoop) is false.
                // HasState(None) is always true because its mask is zero.
                return ((flags & (int)state) == (int)state);
            }

            /// <summary>
            /// Tests for states given; true if any combined state is true
            /// </summary>
            public bool HasState(StateFlags[] states)
            {
                // True if any single entry is set; an empty array gives false.
                foreach (StateFlags state in states)
                {
                    if (HasState(state))
                    {
                        return (true);
                    }
                }
                return (false);
            }
            

            /// <summary>
            /// On true no flags are set
            /// </summary>
            public bool NoStateSet
            {
                get
                {
                    return (flags == 0);
                }
            }

            /// <summary>
            /// Sets state
            /// </summary>
            public void SetState(StateFlags state)
            {
                // Bitwise OR, so setting a state that is already set changes nothing.
                flags |= (int)state;
            }

            /// <summary>
            /// Sets state with extended properties
            /// </summary>
            public void SetState(StateFlags state, int line_segment, long _f3039_)
            {
                // Does nothing, not even set the flag, when _f3039_ is 0; otherwise records
                // _f3039_ in _f345d_ and the segment in _f345e_ before setting the flag. The
                // recorded values belong to the latest call, whichever flag it set.
                if (_f3039_ != 0)
                {
                    _f345d_ = _f3039_;
                    _f345e_ = line_segment;
                    flags |= (int)state;
                }
            }

            /// <summary>
            /// Resets state
            /// </summary>
            public void ResetState(StateFlags state)
            {
                // Clears only the given bits; all other states stay.
                flags &= ~((int)state);
            }

            /// <summary>
            /// Resets state by user provided bitmask
            /// </summary>
            public void _f3464_(int _f1b54_)
            {
                // Keeps only the bits that are also set in the mask. Example: flags 0x9 with mask
                // ~0x8 leaves 0x1.
                flags &= _f1b54_;
            }

            /// <summary>
            /// Resets all states
            /// </summary>
            public void _f3465_()
            {
                flags = 0;
            }

            /// <summary>
            /// Backing field of state; it is public, so writing it directly skips the _f196c_
            /// reset.
            /// </summary>
            public State _f3451_ = State.Normal;
            /// <summary>
            /// Turned marker: _f3425_ sets it when the connector lies right of or below its
            /// partner, and _f340e_ then stores the line ends swapped.
            /// </summary>
            public bool _f3452_ = false;
            /// <summary>
            /// Picked segment index, -1 for none. Valid values are 1 to point.Count - 1, where
            /// segment i runs from point i-1 to point i; Draw and _f346f_ ignore anything outside
            /// that range.
            /// </summary>
            public int _f196c_ = -1;
            public int _f3453_ = -1;            
            public State _f3454_ = State.Normal;
            /// <summary>
            /// Private bit set of StateFlags values, changed only through SetState, ResetState,
            /// _f3464_ and _f3465_.
            /// </summary>
            private int flags = (int)StateFlags.None;
            public int layer = 1;

            /// <summary>
            /// When true, Draw draws one straight segment from the first to the last point and adds
            /// no crossing hops or per-segment highlights.
            /// </summary>
            public bool _f3458_ = false;
            /// <summary>
            /// Points relative to the connector: _f347c_ adds the connector origin, _f347d_ also
            /// half the connector extent. The split methods start a new line with (0,0) at its
            /// connector.
            /// </summary>
            public List<PointD> point = null;
            /// <summary>
            /// Snapshot of point made by _f34b7_ and restored by _f34b6_; _f3487_ compares against
            /// it, and _f347f_, _f3475_, _f3480_ and _f3481_ read it. Null until the first
            /// snapshot.
            /// </summary>
            public PointD[] _f3459_ = null;
            public LineStyle style = LineStyle.STY_STDLINE;
            public Color color = Color.Black;
            public double thickness = SharedResources.StandardLineWidth;
            /// <summary>
            /// Start and end caps; Draw renders them only when FluidDrawV6 is enabled and the cap
            /// is not CAP_NONE.
            /// </summary>
            public LineEndCap _f345a_ = LineEndCap.CAP_NONE;
            public LineEndCap _f345b_ = LineEndCap.CAP_NONE;

            /// <summary>
            /// Set together by the extended SetState overload; -1 and 0 until then.
            /// </summary>
            public long _f345d_ = -1;
            public int _f345e_ = 0;
        }

        /// <summary>
        /// Clone replaces this with GraphProps.Clone, so a copied line gets its own point list.
        /// </summary>
        public LineGraphics GraphProps = new LineGraphics();

        public bool display_in_parts_lists = false;

        /// <summary>
        /// Its fields are value types, so the shallow MemberwiseClone already gives an independent
        /// copy.
        /// </summary>
        public class _c19e_
        {
            /// <summary>
            /// Copies this object recursively using the shallow copy method
            /// </summary>
            /// <returns>New object copy</returns>
            public _c19e_ Clone()
            {
                _c19e_ ret = (_c19e_)MemberwiseClone();
                return (ret);
            }

            public enum _f346b_
            {
                _e158_ = 0,
                Wire
            }

            public int level = 1;

            public _f346b_ type
            {
                // Derived from level: values below 1 mean Wire, anything else _e158_. Example:
                // level 0 gives Wire, the default 1 gives _e158_.
                get
                {
                    if (level < 1)
                        return _f346b_.Wire;
                    else return _f346b_._e158_;
                }
            }

            public bool _f346c_ = false;
        }

        /// <summary>
        /// Null by default; Clone copies it only when set.
        /// </summary>
        public _c19e_ _f346d_ = null;

        /// <summary>
        /// Bounding box & attributes display object
        /// </summary>
        public FTComponent label_component = null;

        /// <summary>
        /// Orders points along the direction from start to end. Each axis gets +1 when start has
        /// the smaller coordinate on it and -1 otherwise, equal coordinates included; Compare sums
        /// the signed differences. Example: start (0,0), end (10,-10) gives x_dir 1 and y_dir -1;
        /// comparing (2,-2) with (5,-5) yields (2-5) + (2-5) = -6, so the point nearer the start
        /// sorts first.
        /// </summary>
        public class PointDirectionComparer : IComparer<Point>
        {
            public PointDirectionComparer(PointF start, PointF end)
            {                
                x_dir = ((start.X < end.X) ? 1 : -1);
                y_dir = ((start.Y < end.Y) ? 1 : -1);
            }

            public int Compare(Point a, Point b)
            {                
                int result = a.X * x_dir - b.X * x_dir + (a.Y * y_dir - b.Y * y_dir);
                return (result);
            }

            private int x_dir;
            private int y_dir;
        }


        /// <summary>
        /// Read by _f3404_ for its MoName; Clone copies it only when _f43c0_ is set, otherwise the
        /// copy shares the same instance.
        /// </summary>
        public FTComponent.ModelParameters _f3406_ = null;

        public bool _f2f1d_ = false;

        public bool _f3407_ = false;

        /// <summary>
        /// location
        /// </summary>
        public string _f3408_ = "";
        /// <summary>
        /// sheetnr
        /// </summary>
        public string _f3409_ = "";
        /// <summary>
        /// next location
        /// </summary>
        public string _f340a_ = "";
        /// <summary>
        /// next sheetnr
        /// </summary>
        public string _f340b_ = "";

        /// <summary>
        /// Created only if FluidDrawV7 is enabled when the line is constructed; otherwise null. The
        /// methods that read blueprint_object check it for null first, while the
        /// FormatDesignation-based _f341a_ overloads need it to be present.
        /// </summary>
        public FTComponent.DetailedDesignation _f340c_ = SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7) ? new FTComponent.DetailedDesignation() : null;

        /// <summary>
        /// Null until the first SetAttribute call; every reader in this class checks for null.
        /// </summary>
        public List<FTComponent.ComponentAttribute> UserAttributes = null;


        public FTComponent.DkiAttributes DKI = null;

        public string _f3417_(FTCircuit ref_circ, FTProject prj)
        {
            try
            {
                // Returns the stored in_id only for a blueprint line that does not inherit it; in
                // every other case the circuit supplies the value. ref_circ must be non-null,
                // because the fallback call is outside the try.
                if (_f340c_ != null && _f340c_.blueprint_object && !_f340c_.inherited_in)
                {
                    return (_f340c_.in_id);                    
                }
            }
            catch
            { }
            return (ref_circ._f2e52_(prj));            
        }

        public string _f3418_(FTCircuit ref_circ, FTProject prj)
        {            
            try
            {
                // Same rule as _f3417_, for circ_id with inherited_circ and the circuit's _f2e53_.
                if (_f340c_ != null && _f340c_.blueprint_object && !_f340c_.inherited_circ)
                {
                    return (_f340c_.circ_id);                    
                }                    
            }            
            catch
            { }
            return (ref_circ._f2e53_(prj));            
        }

        public string _f3419_(FTCircuit ref_circ, FTProject prj)
        {          
            try
            {
                // Same rule as _f3417_, for loc_id with inherited_loc and the circuit's _f2e54_.
                if (_f340c_ != null && _f340c_.blueprint_object && !_f340c_.inherited_loc)
                {                    
                    return (_f340c_.loc_id);
                }
            }
            catch
            { }
            return (ref_circ._f2e54_(prj));            
        }


        public string _f341a_(DesignationFormat _f3188_,
            string _f341b_,
            string src_inherited_circ_id,
            string src_inherited_loc_id,
            string _f341c_,
            string disp_inherited_circ_id,
            string disp_inherited_loc_id,
            string circuit_number)
        {
            // Formats with this line's own _f319f_ flag and null as the last argument; the
            // overload at the end of the class takes the flag as a parameter and passes an empty
            // string instead. The ref arguments are local copies, so any change FormatDesignation
            // makes to them stays inside this call.
            string des = this._f340c_.FormatDesignation(_f3188_,
                this._f340c_._f319f_,
                ref _f341b_,
                ref src_inherited_circ_id,
                ref src_inherited_loc_id,
                _f341c_,
                disp_inherited_circ_id,
                disp_inherited_loc_id,
                circuit_number,
                null);
            return (des);
        }


        public string _f341a_(DesignationFormat _f3188_, 
            string _f238e_,
            string _f1130_, 
            string _f1131_, 
            string circuit_number)
        {

            // Under FluidDrawV7 the three strings are passed as both the source and the display
            // values; without the feature the plain designation is returned.
            if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
            {
                return (this._f341a_(_f3188_,
                    _f238e_,
                    _f1130_,
                    _f1131_,
                    _f238e_,
                    _f1130_,
                    _f1131_,
                    circuit_number));
            }
            return (designation);
        }

        public string _f341d_() //for wirelist
        {
            try
            {
                // Joins the four location fields into location:sheet/next location:next sheet for
                // wire lists. The colon appears only between a non-empty location and its sheet
                // number, and an empty sheet number is left out entirely. Example: "A1", "3", "",
                // "5" gives "A1:3/5"; "A1", "", "B2", "7" gives "A1/B2:7".
                string start_loc = _f3408_;               
                string start_sheetnr = (!string.IsNullOrEmpty(start_loc) ? ":" + _f3409_ : _f3409_); //circuit sheetnr w/o location
                if (string.IsNullOrEmpty(_f3409_)) start_sheetnr = "";
                string end_loc = _f340a_;
                string end_sheetnr = (!string.IsNullOrEmpty(end_loc) ? ":" + _f340b_ : _f340b_); //circuit sheetnr w/o location
                if (string.IsNullOrEmpty(_f340b_)) end_sheetnr = "";
                var d = start_loc + start_sheetnr + "/" + end_loc + end_sheetnr;
                return (d);
            }
            catch
            {
            }
            return (designation);
        }

        public bool _f341e_(FTKB _f12fb_)
        {            
            // Returns false for any argument.
            return (false);
        }


        /// <summary>
        /// Retrieves a list of currently shown named or identified values
        /// </summary>
        /// <returns>List of name-value pairs; can never be null</returns>
        public List<FTCircuit.AttributeDisplay> GetShownAttributes()
        {
            // Lists the attributes whose text component is visible, identifying each by id when it
            // has one and by name otherwise; the boolean after the identifier is false for an id
            // and true for a name. The frame style and a compass position derived from the text
            // box alignment go with each entry. An exception stops the loop and returns what was
            // gathered.
            List<FTCircuit.AttributeDisplay> ret = new List<FTCircuit.AttributeDisplay>();
            try
            {
                foreach (FTComponent.ComponentAttribute ca in _f344f_)
                {
                    if (ca.text_component != null && ca.text_component.GraphProps.visible)
                    {
                        FTComponent.ComponentGraphics._f354f_ adjX = ca.text_component.GraphProps.text_box.halign;
                        FTComponent.ComponentGraphics._f3550_ adjY = ca.text_component.GraphProps.text_box.valign;
                        // Alignment pairs map to compass points: Left/Bottom to SW, Right/Top to
                        // NE, Center/Top to N and so on. Center/Center, and any pair not listed,
                        // keeps Default.
                        DesignationPos pos = DesignationPos.Default;
                        if (adjX == FTComponent.ComponentGraphics._f354f_.Left && adjY == FTComponent.ComponentGraphics._f3550_.Bottom)
                        {
                            pos = DesignationPos.SW;
                        }
                        if (adjX == FTComponent.ComponentGraphics._f354f_.Left && adjY == FTComponent.ComponentGraphics._f3550_.Top)
                        {
                            pos = DesignationPos.NW;
                        }
                        if (adjX == FTComponent.ComponentGraphics._f354f_.Left && adjY == FTComponent.ComponentGraphics._f3550_.Center)
                        {
                            pos = DesignationPos.W;
                        }
                        if (adjX == FTComponent.ComponentGraphics._f354f_.Right && adjY == FTComponent.ComponentGraphics._f3550_.Bottom)
                        {
                            pos = DesignationPos.SE;
                        }
                        if (adjX == FTComponent.ComponentGraphics._f354f_.Right && adjY == FTComponent.ComponentGraphics._f3550_.Top)
                        {
                            pos = DesignationPos.NE;
                        }
                        if (adjX == FTComponent.ComponentGraphics._f354f_.Right && adjY == FTComponent.ComponentGraphics._f3550_.Center)
                        {
                            pos = DesignationPos.E;
                        }
                        if (adjX == FTComponent.ComponentGraphics._f354f_.Center && adjY == FTComponent.ComponentGraphics._f3550_.Bottom)
                        {
                            pos = DesignationPos.S;
                        }
                        if (adjX == FTComponent.ComponentGraphics._f354f_.Center && adjY == FTComponent.ComponentGraphics._f3550_.Top)
                        {
                            pos = DesignationPos.N;
                        }
                        FTCircuit.AttributeDisplay curr = null;
                        if (ca.id != null)
                        {
                            curr = new FTCircuit.AttributeDisplay(true, ca.id, false, ca.text_component.GraphProps.text_box.FrameStyle, pos);
                        }
                        else if (ca.name != null)
                        {
                            curr = new FTCircuit.AttributeDisplay(true, ca.name, true, ca.text_component.GraphProps.text_box.FrameStyle, pos);
                        }


                        ret.Add(curr);
                    }
                }
            }
            catch
            {
            }
            return (ret);
        }


        /// <summary>
        /// Returns identified component attribute
        /// </summary>
        /// <param name="name_str">Name or ID to search for (case sensitive)</param>
        /// <returns>Returns null on failure to find.</returns>
        public FTComponent.ComponentAttribute _f341f_(string name_str)
        {
            try
            {
                // Looks in user attributes first and falls back to DKI, so a user attribute hides
                // a DKI attribute of the same name. _f3420_ matches names only. Exceptions, for
                // example from a null DKI, give null.
                var attr = _f3420_(name_str);
                if (attr == null)
                    attr = DKI.GetAttribute(name_str);

                return (attr);
            }
            catch
            {
            }
            return (null);
        }

        /// <summary>
        /// Retrieves named or identified user values
        /// </summary>
        /// <param name="name_str">Name or ID to search for (must be a real name)</param>
        /// <returns>Returns null on failure to find.</returns>
        public FTComponent.ComponentAttribute _f3420_(string name_str)
        {
            // Returns the first user attribute whose name matches exactly; ids are not compared.
            if (UserAttributes != null)
            {
                foreach (FTComponent.ComponentAttribute ca in UserAttributes)
                {
                    if (ca.name == name_str)
                    {
                        return (ca);
                    }
                }
            }
            return (null);
        }


        /// <summary>
        /// Identifies a named or identified user values
        /// </summary>
        /// <param name="name_str">ID or Name to identify</param>
        /// <returns>True if name_str was found</returns>
        public bool _f3421_(string name_str, FTComponent text_comp)
        {
            // Binds text_comp to the first user attribute with that name and records this line as
            // the text component's parent_object. DKI attributes are not searched.
            if (UserAttributes != null)
            {
                foreach (FTComponent.ComponentAttribute ca in UserAttributes)
                {
                    if (ca.name == name_str)
                    {
                        ca.text_component = text_comp;
                        text_comp.parent_object = this;
                        return (true);
                    }
                }
            }
            return (false);
        }


        public void CollectObjectIDs(System.Collections.Hashtable _f1c6e_, FTCircuit containing_circ)
        {
            // Registers this line under ID and its containing circuit under -ID in one table, then
            // lets every DKI and user attribute register itself with this line as owner. Example:
            // a line with ID 17 stores table[17] = line and table[-17] = circuit.
            _f1c6e_[ID] = this;
            _f1c6e_[-ID] = containing_circ;
            if (DKI != null && DKI._f3914_ != null)
            {
                foreach (FTComponent.ComponentAttribute ca in DKI._f3914_)
                {
                    ca.CollectObjectIDs(_f1c6e_, this);
                }
            }
            if (UserAttributes != null)
            {
                foreach (FTComponent.ComponentAttribute ca in UserAttributes)
                {
                    ca.CollectObjectIDs(_f1c6e_, this);
                }
            }
        }

        public void _f3422_(System.Collections.Hashtable _f1c6e_, FTCircuit containing_circ)
        {
            // Same registration as CollectObjectIDs, reaching the same attributes in the same
            // order through the combined _f344f_ array.
            _f1c6e_[ID] = this;
            _f1c6e_[-ID] = containing_circ;
            foreach (FTComponent.ComponentAttribute ca in _f344f_)
            {
                ca.CollectObjectIDs(_f1c6e_, this);
            }
        }

        public FTComponent _f3425_(FTCircuit circ, bool _f1086_, FTProject prj, bool create_text = true)
        {
            // Creates the text component that labels this line and sets the turned marker _f3452_.
            // The origin comes from _f346f_, honouring a picked segment in _f196c_, one unit off
            // the line. With create_text the component is configured, added to circ, made
            // label_component and shifted by _f3426_; without it the component is returned bare
            // and added nowhere. Any exception, for example a line without connector, gives null.
            try
            {
                FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frame_style = circ._f316c_(_f1086_, prj);
                FTComponent text_comp = new FTComponent(FTObject.ObjectType.Text, connector.component._f3891_, false);
                FTComponent.ComponentGraphics._f354f_ text_pos;
                double rotation;
                text_comp.GraphProps.origin = _f346f_(out text_pos, out rotation, this.GraphProps._f196c_, 1);
                if (create_text)
                {
                    // The alignment returned by _f346f_ is replaced by Center for the created
                    // text.
                    text_pos = FTComponent.ComponentGraphics._f354f_.Center;
                    text_comp.GraphProps.extent.Width = 10;
                    text_comp.GraphProps.extent.Height = 10;
                    // With _f2da1_ set the label shares the line's layer; otherwise it goes on the
                    // circuit's layer for new objects.
                    text_comp.GraphProps.layer = circ.DrawingLayers._f2da1_ ? this.GraphProps.layer : circ.DrawingLayers.new_object_layer;
                    text_comp.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[] { designation + "." + FTConst.ObjectID},
                    FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18b_, 0, Color.Black, text_pos,
                    FTComponent.ComponentGraphics._f3550_.Top, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                    text_comp.GraphProps.text_box.FrameStyle = frame_style;
                    // Both ID fields name only this line, tying the text box to it.
                    text_comp.GraphProps.text_box.attributeIds = new long[] { this.ID };
                    text_comp.GraphProps.text_box.attributeIdLists = new long[][] { new long[] { this.ID } };
                    circ.Components.Add(text_comp);
                    this.label_component = text_comp;
                    text_comp.parent_object = this;
                    text_comp.GraphProps.rotation = rotation;
                }
                // _f346f_ returns rotation 90 for a vertical segment and 0 otherwise, so rotation
                // > 1 selects the vertical test. The marker is set when the connector's center has
                // a Y (vertical) or X (horizontal) more than 1 greater than the partner's; nothing
                // here clears it.
                if (rotation > 1) //vertical connection
                {
                    if (this.connector.Center.Y > connector.connection.Center.Y + 1)
                    {
                        GraphProps._f3452_ = true;
                    }
                }
                else
                {
                    if (this.connector.Center.X > connector.connection.Center.X + 1) //horizontal connection
                    {
                        GraphProps._f3452_ = true;
                    }
                }
                // _f3426_ runs after the origin is set because it shifts the label relative to
                // that origin.
                if (create_text)
                {
                    _f3426_();
                }
                return (text_comp);
            }
            catch
            {
            }
            return (null);
        }

        public void _f3426_()
        {
            try
            {
                // Moves the label beside the line: it decides whether the label is on a horizontal
                // or vertical run, then shifts a 0/180-degree label up, or a 90/270-degree label
                // left, by its height minus 2 and sets bottom alignment. Example: height 10 moves
                // the origin by 8. Each call shifts again, so it belongs once after every
                // placement, as in _f3425_ and RepositionDisplayObjects.
                if (this.label_component != null)
                {
                    bool horizontal = false, vertical = false;
                    // A straight connection between connector centers at the same Y or X decides
                    // directly; any other shape is decided by the segment the label lies on.
                    if (FTCompare.IsEqual(con.Center.Y, con.connection.Center.Y))
                    {
                        horizontal = true;
                    }
                    else if (FTCompare.IsEqual(con.Center.X, con.connection.Center.X))
                    {
                        vertical = true;
                    }
                    else
                    {
                        PointD center = label_component.GraphProps.center;
                        for (int i = 1; i < GraphProps.point.Count; i++)
                        {
                            LineSegmentD l = _f347e_(i);
                            // A segment counts as horizontal when its ends differ by less than 1
                            // in Y; the label center must lie strictly within its X span and less
                            // than 10 units from it. The vertical test mirrors this.
                            if (Math.Abs(l.p1.Y - l.p2.Y) < 1
                                && (center.X > Math.Min(l.p1.X, l.p2.X) && center.X < Math.Max(l.p1.X, l.p2.X))
                                && Math.Abs(center.Y - l.p1.Y) < 10)
                            {
                                horizontal = true;
                                break;
                            }
                            if (Math.Abs(l.p1.X - l.p2.X) < 1
                                && (center.Y > Math.Min(l.p1.Y, l.p2.Y) && center.Y < Math.Max(l.p1.Y, l.p2.Y))
                                && Math.Abs(center.X - l.p1.X) < 10)
                            {
                                vertical = true;
                                break;
                            }
                        }
                    }
                    if (horizontal || vertical)
                    {
                        double rotation = label_component.GraphProps.rotation;
                        if ((horizontal && (FTCompare.IsZero(rotation)
                            || FTCompare.IsEqual(rotation, 180f))))
                        {
                            label_component.GraphProps.origin.Y -= label_component.GraphProps.extent.Height - 2;
                        }
                        else if ((vertical && (FTCompare.IsEqual(rotation, 90f)
                        || FTCompare.IsEqual(rotation, 270f))))
                        {
                            label_component.GraphProps.origin.X -= label_component.GraphProps.extent.Height - 2;
                        }
                        // Bottom alignment is set whenever an orientation was found, even when the
                        // rotation did not call for a shift.
                        label_component.GraphProps.text_box.valign = FTComponent.ComponentGraphics._f3550_.Bottom;
                    }
                }
            }
            catch
            { }
        }        

        public FTComponent _f3467_(int line_segment, Dictionary<FTComponent, bool> tri_done)
        {
            // Selects the _e159_ components that continue this line in a straight direction from
            // the given segment, and follows them into attached lines. A tee at this line's start
            // is considered only for segment 1 and one at the far end only for the last segment,
            // and only when its center lies within 4 units of the segment's axis. Returns the
            // first component found, or null.
            try
            {
                // Segment numbers start at 1, since segment i runs from point i-1 to point i; 0
                // and negatives name no segment.
                if (line_segment < 1) return (null);
                LineSegmentD l = _f347e_(line_segment);
                bool horizontal = l.IsHorizontal;
                List<FTConnector> con_list = new List<FTConnector>(2);
                if (connector.component.ObjType == ObjectType._e159_
                    && line_segment == 1
                    && !tri_done.ContainsKey(connector.component))
                {
                    // For a horizontal segment the tee center must be within 4 units of the
                    // segment's Y; for a vertical one, of its X.
                    if (horizontal && Math.Abs(connector.component.GraphProps.center.Y - _f347d_(line_segment - 1).Y) < 4)
                    {
                        con_list.Add(connector);

                    }
                    else if (!horizontal && Math.Abs(connector.component.GraphProps.center.X - _f347d_(line_segment - 1).X) < 4)
                    {
                        con_list.Add(connector);
                    }
                }
                if (connector.connection.component.ObjType == ObjectType._e159_
                    && line_segment == GraphProps.point.Count - 1
                    && !tri_done.ContainsKey(connector.connection.component))
                {
                    // The segment's start point is used; along a horizontal or vertical segment
                    // both ends share the tested coordinate.
                    if (horizontal && Math.Abs(connector.connection.component.GraphProps.center.Y - _f347d_(line_segment - 1).Y) < 4)
                    {
                        con_list.Add(connector.connection);

                    }
                    else if (!horizontal && Math.Abs(connector.connection.component.GraphProps.center.X - _f347d_(line_segment - 1).X) < 4)
                    {
                        con_list.Add(connector.connection);
                    }
                }
                if (con_list.Count > 0)
                {
                    foreach (FTConnector con in con_list)
                    {
                        FTComponent comp = con.component;
                        comp.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
                        // tri_done records each visited tee: true means selected, false means
                        // reached through a perpendicular line and left unselected. Either value
                        // blocks later visits, because only ContainsKey is tested.
                        if (tri_done.ContainsKey(comp))
                        {
                            tri_done[comp] = true;
                        }
                        else
                        {
                            tri_done.Add(comp, true);
                        }

                        foreach (FTConnector con2 in comp.GetAllConnectors())
                        {
                            if (con2.connection != null)
                            {
                                if (con2.connection.component.ObjType == ObjectType._e159_
                                    && !tri_done.ContainsKey(con2.connection.component))
                                {
                                    LineSegmentD other_line = default(LineSegmentD);
                                    int other_line_seg = 0;
                                    // A connector either owns its line, whose first segment then
                                    // touches the tee, or the line belongs to its partner, whose
                                    // last segment is the end touching the tee.
                                    FTLine other_line_obj = con2.line;
                                    if (other_line_obj != null) other_line = other_line_obj._f347e_(other_line_seg = 1);
                                    if (other_line_obj == null)
                                    {
                                        other_line_obj = con2.connection.line;
                                        other_line = other_line_obj._f347e_(other_line_seg = other_line_obj.GraphProps.point.Count - 1);                                        
                                    }
                                    // Skipping this line stops the walk from recursing straight
                                    // back into its caller.
                                    if (other_line_obj != null && other_line_obj != this)
                                    {
                                        bool line_or = other_line.IsHorizontal;
                                        // Only lines running the same way as this segment continue
                                        // the chain; a perpendicular one records the next tee as
                                        // false so it is not selected.
                                        if (horizontal == line_or)
                                        {
                                            other_line_obj._f3467_(other_line_seg, tri_done);
                                        }
                                        else
                                        {
                                            tri_done.Add(con2.connection.component, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The first found component is returned even when both ends matched.
                    return (con_list[0].component);
                }
            }
            catch
            {
            }
            return (null);
        }

        public void _f346e_(FTLine.LineGraphics.State new_state)
        {
            // Applies the state to the line and mirrors it to its label and all attribute text
            // components: Selected stays Selected, every other line state shows as Normal. Going
            // through the state setter also clears the picked segment.
            this.GraphProps.state = new_state;            
            FTComponent.ComponentGraphics.HighlightState comp_state = new_state == FTLine.LineGraphics.State.Selected ?
                FTComponent.ComponentGraphics.HighlightState.Selected : FTComponent.ComponentGraphics.HighlightState.Normal;
            if (label_component != null)
            {
                label_component.GraphProps.state = comp_state;
            }            
            foreach (FTComponent.ComponentAttribute ca in _f344f_)
            {
                if (ca.text_component != null)
                {
                    ca.text_component.GraphProps.state = comp_state;
                }
            }
        }

        public PointD _f346f_(out FTComponent.ComponentGraphics._f354f_ adj, out double rotation, int _f196c_, double distance)
        {
            // Computes where a label for this line goes and returns the anchor, with rotation 90
            // and Left alignment for a vertical segment, 0 and Center otherwise. The segment is
            // _f196c_ when it lies in 1 to point.Count - 1, else the longest segment, the first
            // one on ties. Without a segment of positive length the connector origin is returned.
            LineSegmentD longest_element = default(LineSegmentD);
            double length = -1;
            int gap = 1;
            adj = FTComponent.ComponentGraphics._f354f_.Center;
            rotation = 0;
            if (_f196c_ > 0 && _f196c_ < GraphProps.point.Count)
            {
                longest_element = _f347e_(_f196c_);
                length = longest_element.Length;
            }
            else
            {
                for (int i = 1; i < GraphProps.point.Count; i++)
                {
                    LineSegmentD elem = _f347e_(i);
                    if (length < 0 || elem.Length > length)
                    {
                        length = elem.Length;
                        longest_element = elem;
                    }
                }
            }
            double x = connector.Origin.X, y = connector.Origin.Y;
            if (length > 0)
            {
                // A two-point line puts the label a quarter of the way from its start, any other
                // line at the segment middle. Example: segment (0,0)-(40,0) on a two-point line
                // gives (10,0); on a longer line the same segment gives (20,0).
                if (GraphProps.point.Count < 3)
                {
                    x = longest_element.p1.X * 3 + longest_element.p2.X;
                    x /= 4;
                    y = longest_element.p1.Y * 3 + longest_element.p2.Y;
                    y /= 4;
                }
                else
                {
                    x = (longest_element.p1.X + longest_element.p2.X);
                    x /= 2;
                    y = (longest_element.p1.Y + longest_element.p2.Y);
                    y /= 2;
                }
                // Vertical segments push the anchor right by distance, then further right past any
                // existing label or attribute text whose extent meets a 30 by 100 probe box at the
                // anchor; the loop repeats until a whole pass finds no overlap, since clearing one
                // box can land the anchor on another. gap leaves 1 unit of space.
                if (longest_element.IsVertical)
                {                    
                    rotation = 90;
                    adj = FTComponent.ComponentGraphics._f354f_.Left;
                    x += distance;
                    bool ok = false; //check for already existing connection lines at that pos
                    while (!ok)
                    {
                        ok = true;
                        if (label_component != null)
                        {
                            RectangleD rtmp = label_component.GraphProps.GetRealExtent();
                            if (rtmp.IntersectsWith(new RectangleD(x, y - 50, 30, 100)))
                            {
                                x = rtmp.X + rtmp.Width + gap;
                                ok = false;
                            }
                        }
                        foreach (FTComponent.ComponentAttribute ca in _f344f_)
                        {
                            if (ca.text_component != null)
                            {
                                RectangleD rtmp = ca.text_component.GraphProps.GetRealExtent();
                                if (rtmp.IntersectsWith(new RectangleD(x, y - 50, 30, 100)))
                                {
                                    x = rtmp.X + rtmp.Width + gap;
                                    ok = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Horizontal and sloped segments do the same downwards, with a 100 by 30 probe
                    // box.
                    y += distance;
                    bool ok = false; //check for already existing connection lines at that pos
                    while (!ok)
                    {
                        ok = true;
                        if (label_component != null)
                        {
                            RectangleD rtmp = label_component.GraphProps.GetRealExtent();
                            if (rtmp.IntersectsWith(new RectangleD(x - 50, y, 100, 30)))
                            {
                                y = rtmp.Y + rtmp.Height + gap;
                                ok = false;
                            }
                        }
                        foreach (FTComponent.ComponentAttribute ca in _f344f_)
                        {
                            if (ca.text_component != null)
                            {
                                RectangleD rtmp = ca.text_component.GraphProps.GetRealExtent();
                                if (rtmp.IntersectsWith(new RectangleD(x - 50, y, 100, 30)))
                                {
                                    y = rtmp.Y + rtmp.Height + gap;
                                    ok = false;
                                }
                            }
                        }
                    }
                }
            }
            return (new PointD(x, y));
            
        }

        public void SelectObject()
        {
            // Goes through the state setter, so the picked segment _f196c_ is cleared as well.
            GraphProps.state = FTLine.LineGraphics.State.Selected;            
        }

        //IEnumerable interface
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Yields one LineSegmentD per consecutive pair of raw, relative points, lazily as the
            // caller iterates; unlike _f347e_, no connector offset is added. Fewer than two points
            // yield nothing.
            if (GraphProps.point != null && GraphProps.point.Count > 1)
            {
                for (int i = 1; i < GraphProps.point.Count; i++)
                {
                    PointD p1 = this.Point(i - 1);                    
                    PointD p2 = this.Point(i);
                    object li = new LineSegmentD(p1,p2);
                    yield return li;
                }
            }            
        }

        

        public bool _f3472_
        {
            get
            {
                try
                {
                    // True when there are at least two points, that is, at least one segment.
                    return (GraphProps.point != null && GraphProps.point.Count > 1);
                }
                catch
                { }
                return (false);
            }
        }

        public int _f3473_
        {
            get
            {
                try
                {
                    // Point count when there are at least two points, else 0;
                    // RepositionDisplayObjects uses it as the loop bound over segments.
                    return (GraphProps.point != null && GraphProps.point.Count > 1 ? GraphProps.point.Count : 0);
                }
                catch
                { }
                return (0);
            }
        }

        public PointD Point(int index)
        {            
            // Raw point relative to the connector, with no offset; an index outside the list
            // throws.
            PointD pd = GraphProps.point[index];            
            return (pd);
        }

        public PointD _f3474_(int index)
        {            
            // Raw snapshot point; requires a snapshot made by _f34b7_.
            PointD pd = GraphProps._f3459_[index];            
            return (pd);
        }

        public PointD[] _f3475_()
        {
            // Converts the whole snapshot to absolute coordinates through _f347f_; it requires
            // _f3459_ to exist.
            PointD[] ret = new PointD[GraphProps._f3459_.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = _f347f_(i);
            }
            return (ret);
        }

        public static LineSegmentD _f3476_(PointD obj_center, PointD[] points_array, out int index)
        {
            // Finds the segment of points_array nearest to obj_center. A vertical segment whose Y
            // span contains the center, or a horizontal one whose X span does, is measured with
            // FTCompare.Distance to the segment; any other segment by the nearer of its two ends.
            // The first smallest distance wins, and index gets that segment's end index, 1 to
            // Length - 1. With no points or a single point, index stays -1.
            index = -1;
            try
            {
                if (points_array != null && points_array.Length > 0)
                {
                    LineSegmentD ret = default(LineSegmentD);
                    double dist = -1;
                    for (int i = 1; i < points_array.Length; i++)
                    {
                        PointD p1 = points_array[i - 1];
                        PointD p2 = points_array[i];
                        LineSegmentD obj_dist = new LineSegmentD(p1, p2);
                        double tmp;
                        if (obj_dist.IsVertical && (obj_center.Y >= Math.Min(p1.Y, p2.Y)
                            && obj_center.Y <= Math.Max(p1.Y, p2.Y)))
                        {
                            tmp = FTCompare.Distance(obj_center, obj_dist);
                        }
                        else if (obj_dist.IsHorizontal && ((obj_center.X >= Math.Min(p1.X, p2.X)
                            && obj_center.X <= Math.Max(p1.X, p2.X))))
                        {
                            tmp = FTCompare.Distance(obj_center, obj_dist);
                        }
                        else
                        {
                            tmp = Math.Min(FTCompare.Distance(p1, obj_center), FTCompare.Distance(p2, obj_center));
                        }
                        if (dist < 0 || tmp < dist)
                        {
                            dist = tmp;
                            ret = obj_dist;
                            index = i;
                        }
                    }
                    return (ret);
                }
            }
            catch
            { }
            return (new LineSegmentD());
        }

        private double WeightedCenter(bool calc_x)
        {
            // Averages the X of vertical segments (calc_x) or the Y of horizontal ones, each
            // weighted by its squared length, so long runs dominate. Example: vertical segments at
            // X 0 with length 10 and at X 20 with length 30 give (0*100 + 20*900) / 1000 = 18.
            // With segments but none of the wanted orientation the division is 0/0 and the result
            // is NaN, as double division does not throw. Lines with fewer than two points use the
            // connector center; an exception gives 0.
            try
            {
                if (GraphProps.point != null && GraphProps.point.Count > 1)
                {
                    double total_len_fac = 0, center = 0;
                    for (int i = 1; i < GraphProps.point.Count; i++)
                    {
                        LineSegmentD seg = this._f347e_(i);
                        if ((calc_x && seg.IsVertical)
                            || (!calc_x && seg.IsHorizontal))
                        {
                            double len = seg.Length;
                            total_len_fac += len * len;
                            center += (!calc_x ? seg.p1.Y : seg.p1.X) * len * len;
                        }
                    }
                    return (center / total_len_fac);
                }
                else if (connector != null)
                {
                    return (!calc_x ? connector.Center.Y : connector.Center.X);
                }
            }
            catch
            { }
            return (0);
        }

        public double _f347a_
        {            
            get
            {
                // Squared-length weighted X of the vertical runs.
                return (WeightedCenter(true));
            }
        }


        public double _f347b_
        {            
            get
            {
                // Squared-length weighted Y of the horizontal runs.
                return (WeightedCenter(false));
            }
        }

        public PointD _f347c_(int index)
        {            
            // Stored point plus the connector origin, without the half-extent shift _f347d_ adds.
            PointD pd = GraphProps.point[index];
            pd.Offset(connector.Origin);
            return pd;
        }

        public PointD _f347d_(int index)
        {            
            // Absolute point: connector origin plus the stored point plus half the connector
            // extent. Example: origin (100,50), extent 10 by 10 and point (20,0) give (125,55).
            // _f347e_ and most geometry here use this form.
            PointD pd = GraphProps.point[index];
            pd.Offset(connector.Origin);
            pd.Offset(connector.GraphProps.extent.Width / 2, connector.GraphProps.extent.Height / 2);
            return pd;
        }

        public LineSegmentD _f347e_(int index)
        {
            // Segment index runs from point index-1 to point index in absolute coordinates, so
            // valid values are 1 to point.Count - 1.
            PointD p1 = this._f347d_(index - 1);
            PointD p2 = this._f347d_(index);
            return (new LineSegmentD(p1, p2));
        }

        public PointD _f347f_(int index)
        {
            // Like _f347d_ but for the snapshot, and anchored at connector._f39c7_ instead of
            // Origin.
            PointD pd = GraphProps._f3459_[index];
            pd.Offset(connector._f39c7_);
            pd.Offset(connector.GraphProps.extent.Width / 2, connector.GraphProps.extent.Height / 2);
            return pd;
        }

        /// <summary>
        /// True when some snapshot segment lies on the vertical x, both of its ends equal to x
        /// within FTCompare tolerance.
        /// </summary>
        public bool _f3480_(double x)
        {
            //optimized for vertical lines
            if (GraphProps._f3459_ == null)
            {
                return (true);//deleted or changing objects stay visible
            }
            for (int i = 1; i < GraphProps._f3459_.Length; i++)
            {
                PointD p1 = this._f347f_(i - 1);
                PointD p2 = this._f347f_(i);
                if (FTCompare.IsEqual(x, p1.X) && FTCompare.IsEqual(x, p2.X))
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Horizontal counterpart of _f3480_, testing segments that lie on y.
        /// </summary>
        public bool _f3481_(double y)
        {
            //optimized for horizontal lines
            if (GraphProps._f3459_ == null)
            {
                return (true);//deleted or changing objects stay visible
            }
            for (int i = 1; i < GraphProps._f3459_.Length; i++)
            {
                PointD p1 = this._f347f_(i - 1);
                PointD p2 = this._f347f_(i);
                if (FTCompare.IsEqual(y, p1.Y) && FTCompare.IsEqual(y, p2.Y))
                {
                    return (true);
                }
            }
            return (false);
        }

        public void _f3482_(double _f247_, double _f248_)
        {
            // Scales every relative point by separate X and Y factors into a new list. Because
            // points are relative, the connector keeps its place and the path stretches around it.
            // Example: factors 2 and 0.5 turn (10,8) into (20,4).
            List<PointD> np = new List<PointD>(GraphProps.point.Count);
            foreach (PointD p in GraphProps.point)
            {
                np.Add(new PointD(p.X * _f247_, p.Y * _f248_));
            }
            GraphProps.point = np;
        }

        public void _f3482_(double scale)
        {
            // Uniform scaling through the two-factor overload.
            _f3482_(scale, scale);
        }

        public void _f3484_(double _f1080_, double _f72d_)
        {            
            // Same computation as the two-factor _f3482_, also replacing the list with a new one.
            List<PointD> np = new List<PointD>(GraphProps.point.Count);
            foreach (PointD p in GraphProps.point)
            {
                np.Add(new PointD(p.X * _f1080_, p.Y * _f72d_));
            }
            GraphProps.point = np;
        }

        public void _f3485_(double deg)
        {            
            // Replaces each relative point by the values FTObject.RotateCoordinate returns for
            // deg, with first argument 1 for the new X and 0 for the new Y; since points are
            // relative, the connector is the fixed point.
            List<PointD> np = new List<PointD>(GraphProps.point.Count);
            foreach (PointD p in GraphProps.point)
            {
                double x = FTObject.RotateCoordinate(1, deg, p.X, p.Y);
                double y = FTObject.RotateCoordinate(0, deg, p.X, p.Y);                
                np.Add(new PointD(x, y));
            }
            GraphProps.point = np;
        }

        public FTLine Clone(bool _f52ee_, bool _f43c0_, bool keep_display_object)
        {
            // Copies the line with MemberwiseClone, then gives the copy its own GraphProps, Wire
            // and _f346d_. _f52ee_ gives the copy a fresh ID and, unless keep_display_object,
            // drops its label. _f43c0_ deep-copies DKI, _f3406_ and the user attributes, clearing
            // their text components unless keep_display_object; without it those stay shared with
            // the original.
            FTLine ret = (FTLine)MemberwiseClone();
            if (_f52ee_)
            {
                ret.ID = SharedResources.NextObjectId;
                if (!keep_display_object)
                {
                    ret.label_component = null;
                }
            }
            ret.GraphProps = GraphProps.Clone();
            // _f340c_ is cloned only under FluidDrawV7; otherwise the copy shares whatever
            // instance the original holds.
            if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
            {
                if (_f340c_ != null)
                {
                    ret._f340c_ = _f340c_.Clone();
                }
            }
            if (_f43c0_)
            {
                if (DKI != null)
                {
                    ret.DKI = DKI.Clone(_f52ee_);
                    try
                    {
                        // Clearing the text components keeps a copied attribute from pointing at a
                        // label that belongs to the original line.
                        if (!keep_display_object && ret.DKI != null && ret.DKI._f3914_ != null)
                        {
                            foreach (FTComponent.ComponentAttribute ca in ret.DKI._f3914_)
                            {
                                ca.text_component = null;
                            }
                        }
                    }
                    catch
                    { }
                }
                if (_f3406_ != null)
                {
                    ret._f3406_ = _f3406_.Clone();
                }
                if (UserAttributes != null)
                {
                    ret.UserAttributes = new List<FTComponent.ComponentAttribute>(UserAttributes.Count);
                    foreach (FTComponent.ComponentAttribute ca in UserAttributes)
                    {
                        ret.UserAttributes.Add(ca.Clone(_f52ee_));
                    }
                    try
                    {
                        if (!keep_display_object && ret.UserAttributes != null)
                        {
                            foreach (FTComponent.ComponentAttribute ca in ret.UserAttributes)
                            {
                                ca.text_component = null;
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            // The copy starts without a connector; the split methods assign one right after
            // cloning.
            ret.connector = null;
            if (_f346d_ != null)
            {
                ret._f346d_ = _f346d_.Clone();
            }
            if (Wire != null)
            {
                ret.Wire = Wire.Clone();
            }
            // Original and copy are linked both ways through _f34bf_; a later clone of the same
            // original overwrites the original's link.
            _f34bf_ = ret;
            ret._f34bf_ = this;
            return (ret);
        }

        public void _f3486_(List<RectangleD> _fea5_)
        {
            // Appends one rectangle per segment: the segment's bounding box grown by 2 on every
            // side, placed at connector origin plus 5. Example: origin (100,50) and points
            // (0,0),(20,0) add (103,53,24,4). A null list is ignored.
            if (_fea5_ == null)
            {
                return;
            }
            double ox = connector.Origin.X + 5;
            double oy = connector.Origin.Y + 5;
            for (int i = 1; i < GraphProps.point.Count; i++)
            {
                PointD p1 = Point(i - 1);
                PointD p2 = Point(i);
                double x = Math.Min(p1.X, p2.X);
                double y = Math.Min(p1.Y, p2.Y);
                double width = Math.Abs(p1.X - p2.X);
                double height = Math.Abs(p1.Y - p2.Y);
                _fea5_.Add(new RectangleD(ox + x - 2, oy + y - 2, width + 4, height + 4));
            }
        }

        public bool _f3487_()
        {
            // True when the current points differ from the snapshot in count or in any point.
            // Requires a snapshot from _f34b7_.
            if (GraphProps.point.Count != GraphProps._f3459_.Length)
            {
                return (true);
            }
            for (int i = 0; i < GraphProps._f3459_.Length; i++)
            {
                if (!FTCompare.IsEqual(Point(i), GraphProps._f3459_[i]))
                {
                    return (true);
                }
            }
            return (false);
        }

        private bool SegmentsOverlap(PointD pn0, PointD pn1, PointD pm0, PointD pm1)
        {
            // True when the vertical segment pn0-pn1 and the horizontal segment pm0-pm1 come
            // within 8 units of crossing, checked on X and then on Y for either segment direction.
            // Any other orientation pair gives false, which is why _f34a1_ calls it with both
            // argument orders. Example: n (10,0)-(10,20) and m (5,15)-(30,15): 5-8 ≤ 10 and 30 ≥
            // 2, then 0-8 ≤ 15 and 20 ≥ 7, so true.
            const double range = 8;
            if (FTCompare.IsEqual(pn0.X, pn1.X) && FTCompare.IsEqual(pm0.Y, pm1.Y))
            {
                if ((pm0.X - range <= pn0.X && pm1.X >= pn0.X - range)
                    || (pm0.X >= pn0.X - range && pm1.X - range <= pn0.X))
                {
                    return ((pn0.Y - range <= pm0.Y && pn1.Y >= pm0.Y - range)
                        || (pn0.Y >= pm0.Y - range && pn1.Y - range <= pm0.Y));
                }
            }
            return (false);
        }

        public bool _f3489_
        {
            get
            {
                try
                {
                    // True when the line has no usable designation: without a blueprint _f340c_,
                    // an empty designation or one still carrying the "?" placeholder; as a
                    // blueprint line, an empty or "?"-prefixed cm_id. Reading designation may
                    // build and cache one from the connectors. When _f340c_ is null and the
                    // designation is valid, the second test throws and the catch returns false.
                    if ((_f340c_ == null || !_f340c_.blueprint_object) && (string.IsNullOrEmpty(designation) || designation.StartsWith("?")))
                    {
                        return (true);
                    }
                    if (_f340c_.blueprint_object && (string.IsNullOrEmpty(_f340c_.cm_id) || _f340c_.cm_id.StartsWith("?")))
                    {
                        return (true);
                    }
                }
                catch
                { }
                return (false);
            }
        }

        /// <summary>
        /// Backing field of connector; _f3426_ reads it directly.
        /// </summary>
        private FTConnector con = null;

        public FTConnector connector
        {
            // Plain accessor: setting it changes neither the partner connector nor the connector's
            // own line reference.
            get
            {
                return (con);
            }
            set
            {
                con = value;
            }
        }

        /// <summary>
        /// Renders the line in screen space and returns true when it completes. Points become
        /// (offset + p) * scale * zoom + _fe36_, rounded; ends at circle-style _e159_ components
        /// are pulled back; with intersection tables, crossing hops are inserted; then the path
        /// goes to SharedResources.RenderContext when set, else to g. Grafcet direction arrows, end
        /// caps, _fede_ highlights and the red picked segment are drawn after the line.
        /// </summary>
        public bool Draw(Graphics g, Pen pen, SizeD offset, double _f356f_, double _f3570_, double zoom, double _f1c62_, SizeF _fe36_, int segment_index, SolidBrush _fede_,
            bool interrupt_first_line_segment,
            bool interrupt_last_line_segment,
            bool supprerss_flow_dir,
            Dictionary<int, List<Point>> line_intersection_points_px1,
            Dictionary<int, List<Point>> line_intersection_points_px2,
            Dictionary<int, List<Point>> line_intersection_points_py1,
            Dictionary<int, List<Point>> line_intersection_points_py2,
            HashSet<Point> DonePoints
        ) 
        {
            // Any segment_index outside 1 to point.Count - 1 becomes -1; only positive values
            // switch to the selection pen and draw the red segment.
            if (segment_index <= 0 || segment_index >= GraphProps.point.Count) 
            {
                segment_index = -1;
            }
            PointF[] screen_points = new PointF[GraphProps.point.Count];
            int i = 0;
            double contUp = 0, contDown = 0;
            try
            {
                // A line ending at a circle-style _e159_ component is shortened at that end. Both
                // amounts use this line's own connector width: width 10 gives 10/4 + 0.75 = 3.25
                // model units, scaled and zoomed when applied.
                if (connector.component != null && connector.component.ObjType == ObjectType._e159_
                        && connector.component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.Circle)
                {
                    contUp = (connector.GraphProps.extent.Width / 4 + 0.75);
                }
                if (connector.connection != null && connector.connection.component != null
                        && connector.connection.component.ObjType == ObjectType._e159_
                        && connector.connection.component.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.Circle)
                {
                    contDown = (connector.GraphProps.extent.Width / 4 + 0.75);                    
                }
            }
            catch
            { }
            foreach (PointD p in GraphProps.point)
            {
                // Example: offset (0,0), point (20,10), scale 1, zoom 2 and _fe36_ (5,5) give the
                // screen point (45,25).
                screen_points[i++] = new PointF(((float)Math.Round((offset.Width + p.X) * _f356f_ * zoom + _fe36_.Width, 0)),
                    ((float)Math.Round((offset.Height + p.Y) * _f3570_ * zoom + _fe36_.Height,0)));
            }

            if (screen_points.Length > 1)
            {                
                if (contUp > 0)
                {
                    // The start moves along the first segment's direction, or along the
                    // first-to-last direction for a straight _f3458_ line, so it stays on the
                    // drawn path.
                    double angle = GraphProps._f3458_ ?
                    Math.Atan2(screen_points[screen_points.Length - 1].Y - screen_points[0].Y,
                    screen_points[screen_points.Length - 1].X - screen_points[0].X) :
                    Math.Atan2(screen_points[1].Y - screen_points[0].Y, screen_points[1].X - screen_points[0].X);
                    double x = Math.Cos(angle) * contUp,
                        y = Math.Sin(angle) * contUp;
                    screen_points[0].X += (float)Math.Round(x * _f356f_ * zoom, 0);
                    screen_points[0].Y += (float)Math.Round(y * _f3570_ * zoom, 0);
                }
                if (contDown > 0)
                {
                    // The end moves back along the last segment, hence the subtraction.
                    double angle = GraphProps._f3458_ ?
                    Math.Atan2(-screen_points[0].Y + screen_points[screen_points.Length - 1].Y, -screen_points[0].X + screen_points[screen_points.Length - 1].X) :
                    Math.Atan2(screen_points[screen_points.Length - 1].Y - screen_points[screen_points.Length - 2].Y, screen_points[screen_points.Length - 1].X - screen_points[screen_points.Length - 2].X);
                    double x = Math.Cos(angle) * contDown,
                        y = Math.Sin(angle) * contDown;
                    screen_points[screen_points.Length - 1].X -= (float)Math.Round(x * _f356f_ * zoom, 0);
                    screen_points[screen_points.Length - 1].Y -= (float)Math.Round(y * _f3570_ * zoom, 0);
                }
                // Crossing hops are built only when the px1 table has entries; the other three
                // tables are then read for matching keys as well.
                if (line_intersection_points_px1 != null && line_intersection_points_px1.Count > 0)
                {
                    const int hrange = 6;
                    const int wrange = 6;
                    List<PointF> new_points = new List<PointF>(screen_points.Length);
                    // A straight _f3458_ line keeps only its two ends and gets no hops.
                    if (GraphProps._f3458_)
                    {

                        new_points.Add(screen_points[0]);
                        new_points.Add(screen_points[screen_points.Length - 1]);
                    }
                    else
                    {
                        for (int it = 0; it < screen_points.Length - 1; it++)
                        {
                            new_points.Add(screen_points[it]);
                            //check if this line segment has to be sliced because of intersections
                            List<Point> points_to_check = null;
                            // Segments are taken in absolute model coordinates from _f347d_ to
                            // look up and test crossing points; the vertices drawn remain the
                            // screen points computed above.
                            PointD _p1 = _f347d_(it), _p2 = _f347d_(it + 1);
                            LineSegmentD line_seg = new LineSegmentD(_p1, _p2);
                            // Horizontal segments are always checked; vertical ones only when
                            // DonePoints is supplied.
                            if (line_seg.IsHorizontal || DonePoints != null)
                            {
                                if (line_seg.IsHorizontal)
                                {
                                    // Tables are keyed by the rounded Y of a horizontal segment,
                                    // or the rounded X of a vertical one, and the neighbouring
                                    // keys one above and below are tried too. The x1/y1 table
                                    // serves segments running toward larger coordinates, the x2/y2
                                    // table the others.
                                    int key = (int)Math.Round(line_seg.p1.Y, 0);
                                    bool forward = line_seg.p1.X < line_seg.p2.X;
                                    if (line_intersection_points_px1.ContainsKey(key))
                                    {
                                        points_to_check = forward ?
                                            line_intersection_points_px1[key] :
                                            line_intersection_points_px2[key];
                                    }
                                    else if (line_intersection_points_px1.ContainsKey(key + 1))
                                    {
                                        points_to_check = forward ?
                                            line_intersection_points_px1[key + 1] :
                                            line_intersection_points_px2[key + 1];
                                    }
                                    else if (line_intersection_points_px1.ContainsKey(key - 1))
                                    {
                                        points_to_check = forward ?
                                            line_intersection_points_px1[key - 1] :
                                            line_intersection_points_px2[key - 1];
                                    }
                                }
                                else if (line_seg.IsVertical)
                                {
                                    int key = (int)Math.Round(line_seg.p1.X, 0);
                                    bool forward = line_seg.p1.Y < line_seg.p2.Y;
                                    if (line_intersection_points_py1.ContainsKey(key))
                                    {
                                        points_to_check = forward ?
                                            line_intersection_points_py1[key] :
                                            line_intersection_points_py2[key];
                                    }
                                    else if (line_intersection_points_py1.ContainsKey(key + 1))
                                    {
                                        points_to_check = forward ?
                                            line_intersection_points_py1[key + 1] :
                                            line_intersection_points_py2[key + 1];
                                    }
                                    else if (line_intersection_points_py1.ContainsKey(key - 1))
                                    {
                                        points_to_check = forward ?
                                            line_intersection_points_py1[key - 1] :
                                            line_intersection_points_py2[key - 1];
                                    }
                                }
                                if (points_to_check != null && points_to_check.Count > 0)
                                {
                                    // -1000 marks that no arc point was accepted yet, tested as
                                    // below -100; the values carry over between crossing points on
                                    // the same segment.
                                    double last_x = -1000, last_y = -1000;
                                    foreach (Point p in points_to_check)
                                    {
                                        // Only crossing points within 2 units of this segment get
                                        // a hop.
                                        if (FTCompare.SegmentDistance(new PointD((PointF)p), line_seg) < 2)
                                        {
                                            // DonePoints is shared by the caller across segments
                                            // and lines, so each crossing point receives at most
                                            // one hop.
                                            if (DonePoints != null)
                                            {
                                                if (DonePoints.Contains(p)) continue;
                                                DonePoints.Add(p);
                                            }
                                            

                                            PointD pp = new PointD((float)Math.Round(p.X * _f356f_ * zoom + _fe36_.Width, 0),
                                                (float)Math.Round(p.Y * _f3570_ * zoom + _fe36_.Height, 0));

                                            List<PointF> tmp = new List<PointF>();
                                            if (line_seg.IsHorizontal)
                                            {
                                                // offs shifts the hop so its 6-unit half width stays
                                                // inside the segment. Example: segment X 0 to 40
                                                // with a crossing at X 3 gives 3 - 6 = -3 < 0, so
                                                // offs = 3 and the arc is centred at X 6.
                                                double offs = 0;
                                                double start_x = Math.Min(line_seg.p1.X, line_seg.p2.X);
                                                double end_x = Math.Max(line_seg.p1.X, line_seg.p2.X);
                                                if (p.X - wrange < start_x)
                                                {
                                                    offs = start_x - (p.X - wrange);
                                                }
                                                if (p.X + wrange > end_x)
                                                {
                                                    offs = end_x - (p.X + wrange);
                                                }
                                                // pol makes the arc follow the drawing direction: a
                                                // segment drawn toward smaller X starts the arc at
                                                // cos 0 = +1, on its larger-X side.
                                                double pol = line_seg.p1.X > line_seg.p2.X ? 1 : -1;
                                                // Steps the angle by 1/zoom radians and clamps the
                                                // last step to exactly π, so the arc ends back on
                                                // the line. Example: zoom 1 gives angles 0, 1, 2, 3
                                                // and π, five points; -sin makes the hop bulge
                                                // toward smaller screen Y.
                                                for (double angle = 0; angle < Math.PI + 0.999 / zoom; angle += (1 / zoom))
                                                {
                                                    if (angle > Math.PI)
                                                    {
                                                        angle = Math.PI;
                                                    }
                                                    double arc_x = pol * Math.Cos(angle);
                                                    double arc_y = -Math.Sin(angle);
                                                    PointF arc_point = new PointD(pp.X + (offs + arc_x * wrange) * _f356f_ * zoom,
                                                        pp.Y + arc_y * hrange * _f3570_ * zoom).ToPointF();                                                    
                                                    // Points are accepted only while they keep advancing
                                                    // in the drawing direction, which drops any step
                                                    // that would turn back.
                                                    if (last_x < -100 || arc_point.X * pol < last_x * pol)
                                                    {
                                                        tmp.Add(arc_point);
                                                        last_x = arc_point.X;
                                                    }
                                                }
                                                new_points.AddRange(tmp);
                                            }
                                            else if (line_seg.IsVertical)
                                            {
                                                double offs = 0;
                                                double start_y = Math.Min(line_seg.p1.Y, line_seg.p2.Y);
                                                double end_y = Math.Max(line_seg.p1.Y, line_seg.p2.Y);
                                                if (p.Y - hrange < start_y)
                                                {
                                                    offs = start_y - (p.Y - hrange);
                                                }
                                                if (p.Y + hrange > end_y)
                                                {
                                                    offs = end_y - (p.Y + hrange);
                                                }
                                                double pol = line_seg.p1.Y > line_seg.p2.Y ? 1 : -1;
                                                const double start_angle = Math.PI / 2;
                                                // Vertical hops start at π/2, so the cosine runs 0
                                                // to -1 to 0 and the hop bulges toward smaller X;
                                                // pol orders the points along the segment's drawing
                                                // direction.
                                                for (double angle = start_angle; angle < Math.PI + start_angle + 0.999 / zoom; angle += (1 / zoom))
                                                {
                                                    if (angle > Math.PI + start_angle)
                                                    {
                                                        angle = Math.PI + start_angle;
                                                    }
                                                    double arc_x = Math.Cos(angle);
                                                    double arc_y = pol * Math.Sin(angle);
                                                    PointF arc_point = new PointD(pp.X + arc_x * wrange * _f356f_ * zoom,
                                                        pp.Y + (offs + arc_y * hrange) * _f3570_ * zoom).ToPointF();
                                                    if (last_y < -100 || arc_point.Y * pol < last_y * pol)
                                                    {
                                                        tmp.Add(arc_point);
                                                        last_y = arc_point.Y;
                                                    }
                                                }
                                                new_points.AddRange(tmp);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Each loop pass adds only a segment's start and its hops, so the final
                        // vertex is appended here.
                        new_points.Add(screen_points[screen_points.Length - 1]);
                    }
                    screen_points = new_points.ToArray();
                }

                if (SharedResources.RenderContext == null)
                {
                    for (int ii = 0; ii < screen_points.Length; ii++)
                    {
                        screen_points[ii] = new PointF(screen_points[ii].X + 0, screen_points[ii].Y + 0);
                    }
                }
                if (GraphProps._f3458_)
                {
                    if (SharedResources.RenderContext != null)
                    {
                        // When RenderContext is present it receives the drawing instead of g;
                        // exceptions from g are swallowed and Draw carries on with the next step.
                        SharedResources.RenderContext.AddPolyline((segment_index > 0 ? SharedResources.SelectionPen : pen),
                            new PointF[] { screen_points[0], screen_points[screen_points.Length - 1] });
                    }
                    else
                    {
                        try
                        {
                            g.DrawLines((segment_index > 0 ? SharedResources.SelectionPen : pen),
                                new PointF[] { screen_points[0], screen_points[screen_points.Length - 1] });
                        }
                        catch
                        { }
                    }
                    if (_fede_ != null)
                    {
                        // Highlight width is half the zoomed thickness plus 2, and the pen is
                        // twice that wide, semi-transparent with alpha 120. Example: thickness 1
                        // at zoom 2 gives w = 3 and a 6-pixel pen.
                        int w = (int)(GraphProps.thickness * zoom / 2) + 2;
                        Pen highlight_pen = SharedResources.GetPen(Color.FromArgb(120, 50, 105, 200), 2 * w);
                        if (SharedResources.RenderContext != null)
                        {
                            SharedResources.RenderContext.AddLine(highlight_pen,
                                screen_points[0], screen_points[screen_points.Length - 1]);
                        }
                        else
                        {
                            try
                            {
                                g.DrawLine(highlight_pen,
                                            screen_points[0], screen_points[screen_points.Length - 1]);
                            }
                            catch
                            { }
                        }
                    }
                    if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6))
                    {
                        if (screen_points.Length > 1)
                        {
                            if (GraphProps._f345a_ != LineEndCap.CAP_NONE)
                            {
                                int last_index = screen_points.Length - 1;
                                // The cap angle is the direction from the other end toward this
                                // end, in degrees and negated before it is passed to _f1fb3_.
                                double angle = -(Math.Atan2(screen_points[0].Y - screen_points[last_index].Y, screen_points[0].X - screen_points[last_index].X) * (180 / Math.PI));
                                FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive._f1fb3_(g, pen, pen.Color, new PointD(screen_points[0]), GraphProps._f345a_, 1, 1, 1, 1, (double)pen.Width, zoom, angle, 0, 0, false, false, _f1c62_);
                            }

                            if (GraphProps._f345b_ != LineEndCap.CAP_NONE)
                            {
                                int last_index = screen_points.Length - 1;
                                double angle = -(Math.Atan2(screen_points[last_index].Y - screen_points[0].Y, screen_points[last_index].X - screen_points[0].X) * (180 / Math.PI));
                                FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive._f1fb3_(g, pen, pen.Color, new PointD(screen_points[last_index]), GraphProps._f345b_, 1, 1, 1, 1, (double)pen.Width, zoom, angle, 0, 0, false, false, _f1c62_);
                            }
                        }
                    }                    
                }
                else
                {
                    if (SharedResources.RenderContext != null)
                    {
                        SharedResources.RenderContext.AddPolyline((segment_index > 0 ? SharedResources.SelectionPen : pen),
                            screen_points);
                    }
                    else
                    {
                        try
                        {
                            g.DrawLines((segment_index > 0 ? SharedResources.SelectionPen : pen),
                                screen_points);
                        }
                        catch
                        { }
                    }
                    // The custom-dash pen's DashOffset is set back to 0, so the next draw with
                    // this pen starts its pattern at the beginning.
                    try
                    {
                        if (pen.DashStyle == System.Drawing.Drawing2D.DashStyle.Custom)
                        {
                            pen.DashOffset = 0;
                        }
                    }
                    catch
                    { }
                    if (SharedResources.IsFeatureEnabled(SharedResources.Features.Grafcet))
                    {
                        try
                        {
                            // Arrows appear only when the Grafcet feature is enabled and one of
                            // the two direction checks is true.
                            bool wrong_up = this._f3440_; //wrongdir
                            bool wrong_down = this._f3445_; //wrongdir
                            if (wrong_up || wrong_down)
                            {
                                // yf picks the vertical segments that get an arrow: for wrong_down
                                // those whose Y decreases from point i-1 to i, for wrong_up those
                                // whose Y increases. The triangle always has its tip toward
                                // smaller Y, ai above the segment middle, with a base 3*ai further
                                // down and 2*ai wide. Example: thickness 1 at zoom 1 gives ai = 5,
                                // a tip at (x, y) and base corners at (x-5, y+15) and (x+5, y+15).
                                int yf = wrong_down ? 1 : -1;
                                SolidBrush arrow_brush = SharedResources.GetBrush(pen.Color);
                                int ai = (int)((GraphProps.thickness + 3) * zoom) + 1;
                                for (i = 1; i < GraphProps.point.Count; i++)
                                {
                                    PointD p = Point(i - 1), p2 = Point(i);
                                    if (FTCompare.IsEqual(p.X, p2.X) && p.Y * yf > p2.Y * yf)
                                    {
                                        // Arrow positions use the raw points with offset, scale
                                        // and zoom, not the hop-adjusted screen points.
                                        float x = (float)Math.Round(p.X, 1); x = (float)((offset.Width + x) * _f356f_ * zoom + _fe36_.Width);
                                        float y = (float)Math.Round((p.Y + p2.Y) / 2, 1); y = (float)((offset.Height + y) * _f3570_ * zoom + _fe36_.Height) - ai;
                                        PointF[] trippoints = new PointF[4];
                                        trippoints[0] = new PointF(x, y);
                                        trippoints[1] = new PointF(x - ai, y + 3 * ai);
                                        trippoints[2] = new PointF(x + ai, y + 3 * ai);
                                        trippoints[3] = trippoints[0];
                                        if (SharedResources.RenderContext != null)
                                        {
                                            SharedResources.RenderContext.AddFilledPolygon(arrow_brush, trippoints);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                g.FillPolygon(arrow_brush, trippoints);
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6))
                    {
                        if (screen_points.Length > 1)
                        {
                            if (GraphProps._f345a_ != LineEndCap.CAP_NONE)
                            {
                                // On a polyline each cap follows its own end segment rather than
                                // the first-to-last direction.
                                double angle = -(Math.Atan2(screen_points[0].Y - screen_points[1].Y, screen_points[0].X - screen_points[1].X) * (180 / Math.PI));
                                FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive._f1fb3_(g, pen, pen.Color, new PointD(screen_points[0]), GraphProps._f345a_, 1, 1, 1, 1, (double)pen.Width, zoom, angle, 0, 0, false, false, _f1c62_);
                            }

                            if (GraphProps._f345b_ != LineEndCap.CAP_NONE)
                            {
                                int last_index = screen_points.Length - 1;
                                double angle = -(Math.Atan2(screen_points[last_index].Y - screen_points[last_index - 1].Y, screen_points[last_index].X - screen_points[last_index - 1].X) * (180 / Math.PI));
                                FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive._f1fb3_(g, pen, pen.Color, new PointD(screen_points[last_index]), GraphProps._f345b_, 1, 1, 1, 1, (double)pen.Width, zoom, angle, 0, 0, false, false, _f1c62_);
                            }
                        }
                    }
                    if (_fede_ != null)
                    {
                        Rectangle[] rects = new Rectangle[GraphProps.point.Count];
                        // Each segment's screen box is grown by w on every side so the highlight
                        // covers the line's thickness.
                        int w = (int)(GraphProps.thickness * zoom / 2) + 2;
                        for (i = 1; i < GraphProps.point.Count; i++)
                        {
                            double x = Math.Min(screen_points[i - 1].X, screen_points[i].X);
                            double y = Math.Min(screen_points[i - 1].Y, screen_points[i].Y);
                            double width = Math.Abs(screen_points[i - 1].X - screen_points[i].X);
                            double height = Math.Abs(screen_points[i - 1].Y - screen_points[i].Y);
                            rects[i - 1] = new Rectangle((int)x - w, (int)y - w, (int)width + w * 2, (int)height + w * 2);
                        }
                        if (SharedResources.RenderContext != null)
                        {
                            foreach (Rectangle rect in rects)
                            {
                                SharedResources.RenderContext.AddFilledRectangle(_fede_, rect);
                            }
                        }
                        else
                        {
                            g.FillRectangles(_fede_, rects);
                        }
                        // The picked segment _f196c_ gets a second, fixed semi-transparent blue
                        // box, computed from the raw points rather than the screen points.
                        if (GraphProps._f196c_ > 0 && GraphProps._f196c_ < GraphProps.point.Count)
                        {
                            _fede_ = SharedResources.GetBrush(Color.FromArgb(120, 50, 105, 200));
                            Rectangle rr = new Rectangle();
                            PointD pd1 = Point(GraphProps._f196c_ - 1);
                            PointD pd2 = Point(GraphProps._f196c_);
                            double x = Math.Min(pd1.X, pd2.X);
                            double y = Math.Min(pd1.Y, pd2.Y);
                            double width = Math.Abs(pd1.X - pd2.X);
                            double height = Math.Abs(pd1.Y - pd2.Y);
                            rr = new Rectangle((int)((offset.Width + x) * _f356f_ * zoom
                                + _fe36_.Width) - w, (int)((offset.Height + y) * _f3570_ * zoom + _fe36_.Height) - w,
                                (int)(width * _f356f_ * zoom) +
                                w * 2, (int)(height * _f3570_ * zoom) + w * 2);
                            if (SharedResources.RenderContext != null)
                            {
                                SharedResources.RenderContext.AddFilledRectangle(_fede_, rr);
                            }
                            else
                            {
                                g.FillRectangle(_fede_, rr);
                            }
                        }
                    }
                    // The segment given by segment_index is drawn in red on top of everything
                    // else.
                    if (segment_index > 0)
                    {
                        if (SharedResources.RenderContext != null)
                        {
                            SharedResources.RenderContext.AddLine(SharedResources.RedPen,
                                screen_points[segment_index - 1], screen_points[segment_index]);
                        }
                        else
                        {
                            try
                            {
                                g.DrawLine(SharedResources.RedPen,
                                    screen_points[segment_index - 1], screen_points[segment_index]);
                            }
                            catch
                            { }
                        }
                    }
                }
            }
            return (true);
        }

        //helper methode to define outer start and en points
        public static void _f34a0_(
            double zoom,
            bool interrupt_first_line_segment, bool interrupt_last_line_segment, PointF[] screen_point,
            out PointF start_p, out PointF end_p)
        {
            // Pulls the first and/or last point inward by 12 * zoom * dpi_scale pixels along its
            // end segment, never past the neighbouring point. The direction comes from the first
            // axis whose difference exceeds 1 pixel; an end segment shorter than that leaves the
            // point unchanged. Example: first points (0,0),(100,0) at zoom 1 and dpi_scale 1 give
            // start (12,0); with (5,0) as second point the start stops at (5,0).
            start_p = screen_point[0]; end_p = screen_point[screen_point.Length - 1];
            if (interrupt_first_line_segment && screen_point.Length > 1)
            {
                if (screen_point[0].X < screen_point[1].X - 1)
                {
                    start_p.X = (float)Math.Min(screen_point[0].X + 12 * zoom * SharedResources.dpi_scale, screen_point[1].X);
                }
                else if (screen_point[0].X > screen_point[1].X + 1)
                {
                    start_p.X = (float)Math.Max(screen_point[0].X - 12 * zoom * SharedResources.dpi_scale, screen_point[1].X);
                }
                else if (screen_point[0].Y < screen_point[1].Y - 1)
                {
                    start_p.Y = (float)Math.Min(screen_point[0].Y + 12 * zoom * SharedResources.dpi_scale, screen_point[1].Y);
                }
                else if (screen_point[0].Y > screen_point[1].Y + 1)
                {
                    start_p.Y = (float)Math.Max(screen_point[0].Y - 12 * zoom * SharedResources.dpi_scale, screen_point[1].Y);
                }
            }
            if (interrupt_last_line_segment && screen_point.Length > 1)
            {
                int it = screen_point.Length - 1;
                if (screen_point[it - 1].X < screen_point[it].X - 1)
                {
                    end_p.X = (float)Math.Max(screen_point[it].X - 12 * zoom * SharedResources.dpi_scale, screen_point[it - 1].X);
                }
                else if (screen_point[it - 1].X > screen_point[it].X + 1)
                {
                    end_p.X = (float)Math.Min(screen_point[it].X + 12 * zoom * SharedResources.dpi_scale, screen_point[it - 1].X);
                }
                else if (screen_point[it - 1].Y < screen_point[it].Y - 1)
                {
                    end_p.Y = (float)Math.Max(screen_point[it].Y - 12 * zoom * SharedResources.dpi_scale, screen_point[it - 1].Y);
                }
                else if (screen_point[it - 1].Y > screen_point[it].Y + 1)
                {
                    end_p.Y = (float)Math.Min(screen_point[it].Y + 12 * zoom * SharedResources.dpi_scale, screen_point[it - 1].Y);
                }
            }
        }

        public bool _f34a1_()
        {
            // Tidies the path into horizontal and vertical runs ending at the partner connector,
            // repeating until a pass changes nothing or about a hundred passes have run. Each pass
            // squares diagonal segments, aligns near-equal coordinates at the end, adds a dog-leg
            // to reach the partner, drops points inside straight runs, and replaces detours
            // between overlapping segments with one corner. Returns true if any pass changed
            // something; an exception returns false and keeps what was already changed.
            bool ret = false;
            int stop = 0;
            try
            {
                while (true)
                {
                    bool changes = false;
                    //make done-lines vertical or horizontal
                    List<PointD> new_points = new List<PointD>(GraphProps.point.Count);
                    new_points.Add(GraphProps.point[0]);
                    // Each diagonal segment is squared by copying one coordinate of its start into
                    // its end, along the axis with the smaller difference. Example: (0,0)-(3,10)
                    // becomes (0,0)-(0,10). The start used is the stored point, not the corrected
                    // end of the previous segment.
                    for (int i = 0; i < GraphProps.point.Count - 1; i++)
                    {
                        PointD p1 = this.Point(i);
                        PointD p2 = this.Point(i + 1);
                        if (p1.X != p2.X && p1.Y != p2.Y)
                        {
                            if (Math.Abs(p1.X - p2.X) < Math.Abs(p1.Y - p2.Y))
                            {
                                //vertical line
                                p2.X = p1.X;
                            }
                            else
                            {
                                //horizontal line
                                p2.Y = p1.Y;
                            }
                        }
                        new_points.Add(p2);
                    }
                    // Walking back from the end, coordinates that differ by less than 0.01 are
                    // made equal by moving the earlier point; the walk stops at the first pair
                    // that needs no fix, and point 0 is never moved by it.
                    for (int i = new_points.Count - 1; i > 1; i--)
                    {
                        PointD curr = new_points[i];
                        PointD prev = new_points[i - 1];
                        if (curr.X != prev.X
                            && Math.Abs(curr.X - prev.X) < 0.01)
                        {
                            new_points[i - 1] = new PointD(curr.X, prev.Y); //vertical
                        }
                        else if (curr.Y != prev.Y
                            && Math.Abs(curr.Y - prev.Y) < 0.01)
                        {
                            new_points[i - 1] = new PointD(prev.X, curr.Y); //horizontal
                        }
                        else
                        {
                            break;
                        }
                    }
                    PointD last_point = new_points[new_points.Count - 1];
                    //lead the line end to the connected connector
                    if (connector.connection != null
                        && !FTCompare.IsEqual(connector.Center + new SizeD(last_point), connector.connection.Center))
                    {
                        double tmp = connector.connection.Center.Y - connector.Center.Y;
                        new_points.Add(new PointD(last_point.X, tmp));
                        new_points.Add(new PointD(connector.connection.Center.X - connector.Center.X, tmp));
                        changes = ret = true;
                    }
                    GraphProps.point = new_points;
                    //remove points inside straight runs
                    new_points = new List<PointD>(GraphProps.point.Count);
                    new_points.Add(GraphProps.point[0]);
                    PointD last = this.Point(0);
                    bool fixchanges = false;
                    double range = 0;
                    // With range 0 the tolerance is 0.1: a point is dropped when it lines up in X,
                    // or in Y, with both the last kept point and the next point. last advances
                    // only on kept points, so a long straight run collapses to its two ends.
                    for (int i = 1; i < GraphProps.point.Count - 1; i++)
                    {
                        PointD p = this.Point(i), next = this.Point(i + 1);
                        if (Math.Abs(last.X - p.X) < range * 2 + 0.1
                            && Math.Abs(p.X - next.X) < range * 2 + 0.1)
                        {
                            //point in vertical run is dropped
                        }
                        else if (Math.Abs(last.Y - p.Y) < range * 2 + 0.1
                          && Math.Abs(p.Y - next.Y) < range * 2 + 0.1)
                        {
                            continue;
                        }
                        else
                        {
                            new_points.Add(last = p);
                        }
                    }
                    new_points.Add(GraphProps.point[GraphProps.point.Count - 1]);
                    if (GraphProps.point.Count != new_points.Count)
                    {
                        ret = fixchanges = true;
                    }
                    GraphProps.point = new_points;
                    /////////////
                    // remove unneccesary double horizontal or vertical segments, make nicer lines
                    bool merged = false;
                    // For each segment p1 and each segment p2 at least two further on, an
                    // overlapping vertical/horizontal pair is joined: the points between them are
                    // replaced by one corner at the vertical segment's X and the horizontal one's
                    // Y. Example: (0,0),(0,20),(10,20),(10,15),(-10,15) becomes
                    // (0,0),(0,15),(-10,15). The loop continues on the shortened list.
                    for (int p1 = 1; p1 < GraphProps.point.Count; p1++)
                    {
                        int p2 = p1 + 2;
                        while (p2 < GraphProps.point.Count)
                        {
                            PointD pp1 = this.Point(p1 - 1);
                            PointD pp2 = this.Point(p1);
                            PointD pp3 = this.Point(p2 - 1);
                            PointD pp4 = this.Point(p2);
                            if (SegmentsOverlap(pp1, pp2, pp3, pp4))
                            {
                                PointD corner = new PointD(pp1.X, pp3.Y);
                                GraphProps.point.RemoveRange(p1, p2 - p1);
                                GraphProps.point.Insert(p1, corner);
                                ret = merged = true;
                            }
                            else if (SegmentsOverlap(pp3, pp4, pp1, pp2))
                            {
                                PointD corner = new PointD(pp3.X, pp1.Y);
                                GraphProps.point.RemoveRange(p1, p2 - p1);
                                GraphProps.point.Insert(p1, corner);
                                ret = merged = true;
                            }
                            p2++;
                        }
                    }

                    // The pass counter ends the loop after about a hundred passes even if merges
                    // keep changing the list.
                    if (stop++ > 100) return (ret);
                    if (!(changes || fixchanges || merged))
                    {
                        break;
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return (ret);
        }

        /// <summary>
        /// Splits this line at segment segment_index by inserting a four-connector tee at (x, y). This
        /// line ends at con_b, and a new line runs from con_c to the former far end. Returns the
        /// tee, or null for rotational lines or when an exception occurs.
        /// </summary>
        public FTComponent _f34a8_(FTCircuit _fd92_, int segment_index, double x, double y, Color color, double thickness, LineStyle stroke_style, FTComponent.ComponentGraphics.TriConStyle _f2a31_, bool make_detailed_id)
        {
            try
            {
                // The tee is a 12 by 12 _e159_ component placed at the split coordinate minus 6
                // along the segment and 1 short of the segment across it, with four connectors all
                // given offset (0,0) and extent 10 by 10. Its domain is this connector's, or the
                // partner's when that is NA.
                if (_f343a_)
                {
                    return (null);
                }
                PointD p1 = this.Point(segment_index - 1);
                PointD p2 = this.Point(segment_index);
                // A segment counts as vertical when its Y extent exceeds its X extent.
                bool vertical = Math.Abs(p1.X - p2.X) < Math.Abs(p1.Y - p2.Y);

                FTConnector first_con = connector, second_con = first_con.connection;
                Domain type = first_con.domain;
                if (type == Domain.NA)
                    type = second_con.domain;
                FTComponent tri = new FTComponent(ObjectType._e159_, connector.component._f3891_, true);
                tri.GraphProps.layer = _fd92_.DrawingLayers._f2da1_ ? GraphProps.layer : _fd92_.DrawingLayers.new_object_layer;
                tri._f3406_.MoName = FTObject.GetMultiPinName(tri.ObjType, type);
                tri.display_in_parts_lists = false;
                // With make_detailed_id and the AutoDesignationEnumPneumaticDistributors option,
                // fluid tees get a blueprint designation: cm_id is first set from the tee's
                // designation, then replaced by GetDefaultDesignation after the designating system
                // is set to Standard.
                if (make_detailed_id
                    && Options.ProgramOptions.AutoDesignationEnumPneumaticDistributors.Value)
                {
                    if (type == Domain.Hydraulic || type == Domain.Pneumatic)
                    {
                        tri._f340c_.blueprint_object = true;                        
                        tri._f340c_.cm_id = tri.designation;
                        tri._f340c_.designating_system = FTComponent.DesignatingSystem.Standard;
                        tri._f340c_.cm_id = tri.GetDefaultDesignation();
                    }
                }
                _fd92_.Components.Add(tri);
                if (vertical)
                {
                    tri.GraphProps.origin = new PointD(first_con.Origin.X - 1 + p1.X, y - 6);
                }
                else
                {
                    tri.GraphProps.origin = new PointD(x - 6, first_con.Origin.Y - 1 + p1.Y);
                }
                tri.GraphProps.extent = new SizeD(12, 12);
                FTConnector con_a = new FTLib.FTConnector(type);
                FTConnector con_b = new FTLib.FTConnector(type);
                FTConnector con_c = new FTLib.FTConnector(type);
                FTConnector con_d = new FTLib.FTConnector(type);
                if (tri.GraphProps.Layers.Length < 1) tri.GraphProps.AddLayer("connectors");
                tri.AddConnector(tri.GraphProps.Layers[0], con_a);
                tri.AddConnector(tri.GraphProps.Layers[0], con_b);
                tri.AddConnector(tri.GraphProps.Layers[0], con_c);
                tri.AddConnector(tri.GraphProps.Layers[0], con_d);
                if (_fd92_._f12fb_ != null)
                {
                    // Connector names come from the circuit only when its _f12fb_ is set, one per
                    // index 0 to 3.
                    con_a._f2d74_ = _fd92_._f2e78_(type, 0);
                    con_b._f2d74_ = _fd92_._f2e78_(type, 1);
                    con_c._f2d74_ = _fd92_._f2e78_(type, 2);
                    con_d._f2d74_ = _fd92_._f2e78_(type, 3);
                }
                con_a.GraphProps._f3997_ = con_b.GraphProps._f3997_ = con_c.GraphProps._f3997_ = con_d.GraphProps._f3997_ = new PointD(0, 0);
                con_a.GraphProps.extent = con_b.GraphProps.extent = con_c.GraphProps.extent = con_d.GraphProps.extent = new SizeD(10, 10);
                /////////////////////////////////////////////////
                PointD[] old_points = new PointD[GraphProps.point.Count];
                // The old points are saved before truncation because the tail from segment_index
                // on becomes the new line.
                GraphProps.point.CopyTo(old_points);
                GraphProps.point.RemoveRange(segment_index, GraphProps.point.Count - segment_index);
                // This line now ends at con_a's position, relative to its own connector, but is
                // wired to con_b; the two were given the same offset and extent.
                GraphProps.point.Add(new PointD(con_a.Origin.X - first_con.Origin.X, con_a.Origin.Y - first_con.Origin.Y));
                first_con.connection = con_b;
                con_b.connection = first_con;
                // _f34a1_ runs after the rewiring because it routes the line end toward
                // connector.connection, now con_b.
                _f34a1_();
                /////////////////////////////////////////////////
                if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
                {
                    // Cloning with a new ID and copied attributes but no display objects keeps the
                    // attributes on both halves; the fallback copies only layer, color, thickness
                    // and style.
                    con_c.line = Clone(true, true, false);
                }
                else
                {
                    con_c.line = new FTLine(false, false);
                }
                con_c.line.connector = con_c;
                con_c.line.GraphProps.point = new List<PointD>(old_points.Length - segment_index + 1);
                con_c.line.GraphProps.point.Add(new PointD(0, 0));
                if (!SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
                {
                    con_c.line.GraphProps.layer = this.GraphProps.layer;
                    con_c.line.GraphProps.color = this.GraphProps.color;
                    con_c.line.GraphProps.thickness = this.GraphProps.thickness;
                    con_c.line.GraphProps.style = this.GraphProps.style;
                }
                // Tail points are translated so their absolute positions stay the same relative to
                // the new connector. Example: first_con origin (100,0), con_c origin (140,0) and
                // old point (60,20) give (20,20), still at X 160 absolute.
                double diff_x = first_con.Origin.X - con_c.Origin.X, diff_y = first_con.Origin.Y - con_c.Origin.Y;
                for (int j = segment_index; j < old_points.Length; j++)
                {
                    con_c.line.GraphProps.point.Add(new PointD(old_points[j].X + diff_x, old_points[j].Y + diff_y));
                }
                // The far connector is wired to con_c in both directions before the new line is
                // tidied, since _f34a1_ routes toward connector.connection.
                second_con.connection = con_c;
                con_c.connection = second_con;
                /////////////////////////////////////////////////
                con_c.line._f34a1_();
                tri.GraphProps.tricon_style = _f2a31_;
                /////////////////////////////////////////////////
                try
                {
                    if (label_component != null)
                    {
                        // The old label is removed from the circuit and dropped when the circuit's
                        // _f2f30_ returns something for this line's ID.
                        if (_fd92_._f2f30_(this.ID) != null)
                        {
                            _fd92_.Components.Remove(label_component);
                            label_component = null;
                        }
                    }
                }
                catch
                { }
                /////////////////////////////////////////////////
                if (!string.IsNullOrEmpty(designation) && !designation.StartsWith("?"))
                {
                    // A real designation, neither empty nor "?"-prefixed, is copied so both halves
                    // carry the same name.
                    con_c.line.designation = designation;
                }
                // Display objects nearest the cut segment are placed again on this line's
                // shortened geometry.
                RepositionDisplayObjects(segment_index, -1);
                return (tri);
            }
            catch
            {
            }
            return (null);
        }

        /// <summary>
        /// Display objects whose nearest segment is one of the changed segments are detached and
        /// placed again on that segment. Owners are recorded first because the placement reads
        /// _f344f_ and label_component, which must not see the object being moved.
        /// </summary>
        private void RepositionDisplayObjects(int first_segment, int second_segment = -1)
        {
            // Only this line's label and attribute texts are considered. After placement, objects
            // at 90 or 270 degrees are shifted by half their height minus half their width so the
            // rotated box sits centred on the anchor; an extent of 40 by 10 shifts by -15.
            try
            {
                List<FTComponent> moved = new List<FTComponent>();
                Dictionary<FTComponent, object> owners = new Dictionary<FTComponent, object>();
                Dictionary<FTComponent, int> segments = new Dictionary<FTComponent, int>();

                // The nearest segment is found with FTCompare.Distance from the object's center to
                // every current segment, the first smallest winning; a match is remembered in
                // segments for the placement step.
                bool IsOnChangedSegment(FTComponent disp_obj)
                {
                    try
                    {
                        int nearest = -1;
                        double dist = double.MaxValue;
                        PointD center = disp_obj.GraphProps.center;
                        for (int i = 1; i < _f3473_; i++)
                        {
                            double tmp = FTCompare.Distance(center, _f347e_(i));
                            if (tmp < dist)
                            {
                                dist = tmp;
                                nearest = i;
                            }
                        }
                        if (nearest == first_segment || nearest == second_segment)
                        {
                            segments[disp_obj] = nearest;
                            return (true);
                        }
                    }
                    catch
                    { }
                    return (false);
                }

                if (label_component != null && IsOnChangedSegment(label_component))
                {
                    moved.Add(label_component);
                    owners.Add(label_component, this);
                    label_component = null;
                }
                foreach (FTComponent.ComponentAttribute ca in _f344f_)
                {
                    if (ca.text_component != null && IsOnChangedSegment(ca.text_component))
                    {
                        moved.Add(ca.text_component);
                        owners.Add(ca.text_component, ca);
                        ca.text_component = null;
                    }
                }
                foreach (FTComponent comp in moved)
                {
                    FTComponent.ComponentGraphics._f354f_ adj;
                    double rotation;
                    // Placement uses distance 1 and the recorded segment, which _f346f_ honours
                    // when it lies in 1 to point.Count - 1.
                    comp.GraphProps.origin = _f346f_(out adj, out rotation, segments[comp], 1);
                    comp.GraphProps.rotation = rotation;
                    if (FTCompare.AngleEqual(comp.GraphProps.rotation, 90) || FTCompare.AngleEqual(comp.GraphProps.rotation, 270))
                    {
                        comp.GraphProps.origin.Offset(-comp.GraphProps.extent.Width / 2 + comp.GraphProps.extent.Height / 2, 0);
                    }
                    object owner;
                    if (owners.TryGetValue(comp, out owner))
                    {
                        FTLine line = owner as FTLine;
                        if (line != null)
                        {
                            line.label_component = comp;
                            // The label gets the same off-line shift _f3426_ gives a new label;
                            // attribute texts are not shifted.
                            line._f3426_();
                        }
                        else
                        {
                            FTComponent.ComponentAttribute ca = owner as FTComponent.ComponentAttribute;
                            if (ca != null)
                            {
                                ca.text_component = comp;
                            }
                        }
                    }
                }
            }
            catch
            { }
        }

        public FTComponent _f34ad_(FTCircuit _fd92_, int segment_index, double x, double y, Color color, double thickness, LineStyle style, FTComponent _f388f_)
        {
            // Splits this line at segment segment_index by inserting a junction created by the
            // circuit's _f2d75_ at the split point. This line ends at the junction's in-side
            // connector and a new line runs from its out-side connector to the former far end.
            // Returns the junction, or null after any exception, with changes made up to that
            // point kept.
            try
            {
                ///////////////////////////////
                //move the split point away from short line segments
                bool once = false;
                PointD p1, p2;
                bool vertical;
                // A split on a segment shorter than 6 units along its direction moves once to the
                // previous segment, or the next one for segment 1, and the split coordinate shifts
                // 6 units toward that segment's start, or onto the start when it is closer than 6.
                // The second pass only rereads the points and stops.
                while (true)
                {                    
                    p1 = this.Point(segment_index - 1);
                    p2 = this.Point(segment_index);
                    vertical = Math.Abs(p1.X - p2.X) < Math.Abs(p1.Y - p2.Y);
                    if (!once)
                    {
                        if (!vertical && Math.Abs(p1.X - p2.X) < 6)
                        {
                            if (segment_index > 1) segment_index--;
                            else segment_index++;
                            PointD seg_start = _f347d_(segment_index - 1);
                            double start_x = seg_start.X;
                            if (start_x > x && start_x - x > 6)
                            {
                                x += 6;
                            }
                            else if (start_x < x && x - start_x > 6)
                            {
                                x -= 6;
                            }
                            else
                            {
                                x = start_x;
                            }
                            once = true;
                        }
                        else if (vertical && Math.Abs(p1.Y - p2.Y) < 6)
                        {
                            if (segment_index > 1) segment_index--;
                            else segment_index++;
                            PointD seg_start = _f347d_(segment_index - 1);
                            double start_y = seg_start.Y;
                            if (start_y > y && start_y - y > 6)
                            {
                                y += 6;
                            }
                            else if (start_y < y && y - start_y > 6)
                            {
                                y -= 6;
                            }
                            else
                            {
                                y = start_y;
                            }
                            once = true;
                        }
                        else break;
                    }
                    else break;
                }
                FTConnector first_con = connector;
                FTConnector second_con = first_con.connection;
                FTObject.Domain type = first_con.domain;
                if (type == FTObject.Domain.NA) type = second_con.domain;
                double angle = 0;
                double nx, ny;
                // For a vertical segment the junction goes to X = connector origin X + p1.X - 1 +
                // 6 at the split Y; for a horizontal one to the split X + 6 at Y = connector
                // origin Y + p1.Y - 1, rotated by 90 degrees.
                if (vertical)
                {
                    nx = first_con.Origin.X - 1 + p1.X + 6;
                    ny = y;
                }
                else
                {
                    nx = x + 6;
                    ny = first_con.Origin.Y - 1 + p1.Y;
                    angle = 90;
                }
                FTComponent junction = _fd92_._f2d75_(type, nx, ny, angle, _f388f_);
                FTConnector junction_con1 = junction.GraphProps.Layers[0]._f36d1_[0];
                FTConnector junction_con2 = junction.GraphProps.Layers[0]._f36d1_[1];
                /////////////////////////////////////////////////
                FTConnector in_con = junction_con1, out_con = junction_con2;
                // When the segment runs toward smaller X or Y, the junction's two connectors swap
                // roles, so the line still enters through in_con.
                if (p1.X > p2.X || p1.Y > p2.Y)
                {
                    in_con = junction_con2;
                    out_con = junction_con1;
                }
                /////////////////////////////////////////////////
                PointD[] old_points = GraphProps.point.ToArray();
                // The tail was copied by ToArray before the list is truncated, so it survives for
                // the new line.
                GraphProps.point.RemoveRange(segment_index, GraphProps.point.Count - segment_index);
                PointD end_point = new PointD(in_con.Origin.X - first_con.Origin.X, in_con.Origin.Y - first_con.Origin.Y);
                GraphProps.point.Add(end_point);
                /////////////////////////////////////////////////
                if (GraphProps.point.Count > 3)//make junction gap at the line end, if the last line segments allow it
                {
                    // in_con's side sets ydir, the direction from which the last segment must
                    // approach; only then is the end rewritten. If the last segment is vertical
                    // and the one before is horizontal, the last three points become (A.X, end Y),
                    // the end's position and the end, A being the third-last point, which moves
                    // that horizontal run to the end's height so the line meets the junction
                    // horizontally; the horizontal case mirrors this. Requiring more than three
                    // points keeps point 0 out of the rewrite.
                    FTConnector.Pos pos = in_con._f39c9_();
                    double ydir = pos == FTConnector.Pos.Top || pos == FTConnector.Pos.Left ? 1 : -1;
                    int last = GraphProps.point.Count - 1;                    
                    if (FTCompare.IsEqual(GraphProps.point[last].X,
                        GraphProps.point[last - 1].X)
                        && ydir * GraphProps.point[last].Y <
                        ydir * GraphProps.point[last - 1].Y)
                    {
                        //the last line segment is vertical
                        if (GraphProps.point[last - 1].Y ==
                            GraphProps.point[last - 2].Y)
                        {
                            PointD corner1 = GraphProps.point[last - 1];
                            PointD corner2 = GraphProps.point[last - 2];
                            GraphProps.point.RemoveRange(last - 2, 3);
                            corner1.Y = corner2.Y = end_point.Y;
                            GraphProps.point.Add(corner2);
                            GraphProps.point.Add(corner1);
                            GraphProps.point.Add(end_point);
                        }
                    }
                    if (FTCompare.IsEqual(GraphProps.point[last].Y,
                        GraphProps.point[last - 1].Y)
                        && ydir * GraphProps.point[last].X <
                        ydir * GraphProps.point[last - 1].X)
                    {
                        //the last line segment is horizontal
                        if (GraphProps.point[last - 1].X ==
                            GraphProps.point[last - 2].X)
                        {
                            PointD corner1 = GraphProps.point[last - 1];
                            PointD corner2 = GraphProps.point[last - 2];
                            GraphProps.point.RemoveRange(last - 2, 3);
                            corner1.X = corner2.X = end_point.X;
                            GraphProps.point.Add(corner2);
                            GraphProps.point.Add(corner1);
                            GraphProps.point.Add(end_point);
                        }
                    }
                }
                first_con.connection = in_con;
                in_con.connection = first_con;
                _f34a1_();
                // Unlike _f34a8_, the new line is always a fresh FTLine copying color, thickness
                // and style, but not the layer or attributes.
                out_con.line = new FTLine(false, false);
                out_con.line.connector = out_con;
                out_con.line.GraphProps.point = new List<PointD>(old_points.Length - segment_index + 1);
                out_con.line.GraphProps.point.Add(new PointD(0, 0));
                out_con.line.GraphProps.color = this.GraphProps.color;
                out_con.line.GraphProps.thickness = this.GraphProps.thickness;
                out_con.line.GraphProps.style = this.GraphProps.style;
                double diff_x = first_con.Origin.X - out_con.Origin.X, diff_y = first_con.Origin.Y - out_con.Origin.Y;
                for (int j = segment_index; j < old_points.Length; j++)
                {
                    out_con.line.GraphProps.point.Add(new PointD(old_points[j].X + diff_x, old_points[j].Y + diff_y));
                }
                // The same rule at the start of the new line: if its first segment leaves
                // vertically and the next runs horizontally, points 1 and 2 move to Y 0, so the
                // line leaves the junction horizontally; the horizontal case sets X 0 instead.
                if (out_con.line.GraphProps.point.Count > 3)
                {
                    //make junction gap at the line start, if the first line segments allow it
                    FTConnector.Pos pos = out_con._f39c9_();                    
                    double ydir = pos == FTConnector.Pos.Top || pos == FTConnector.Pos.Left ? 1 : -1;
                    if (FTCompare.IsEqual(out_con.line.GraphProps.point[0].X,
                        out_con.line.GraphProps.point[1].X)
                        && ydir * out_con.line.GraphProps.point[0].Y <
                        ydir * out_con.line.GraphProps.point[1].Y)
                    {
                        //the first line segment is vertical
                        if (out_con.line.GraphProps.point[1].Y ==
                            out_con.line.GraphProps.point[2].Y)
                        {
                            PointD corner1 = out_con.line.GraphProps.point[1];
                            PointD corner2 = out_con.line.GraphProps.point[2];
                            out_con.line.GraphProps.point.RemoveRange(1, 2);
                            corner1.Y = corner2.Y = 0;
                            out_con.line.GraphProps.point.Insert(1, corner1);
                            out_con.line.GraphProps.point.Insert(2, corner2);
                        }
                    }
                    if (FTCompare.IsEqual(out_con.line.GraphProps.point[0].Y,
                        out_con.line.GraphProps.point[1].Y)
                        && ydir * out_con.line.GraphProps.point[0].X <
                        ydir * out_con.line.GraphProps.point[1].X)
                    {
                        //the first line segment is horizontal
                        if (out_con.line.GraphProps.point[1].X ==
                            out_con.line.GraphProps.point[2].X)
                        {
                            PointD corner1 = out_con.line.GraphProps.point[1];
                            PointD corner2 = out_con.line.GraphProps.point[2];
                            out_con.line.GraphProps.point.RemoveRange(1, 2);
                            corner1.X = corner2.X = 0;
                            out_con.line.GraphProps.point.Insert(1, corner1);
                            out_con.line.GraphProps.point.Insert(2, corner2);
                        }
                    }
                }
                // Rewiring comes before _f34a1_ so the new line is routed to the far connector.
                second_con.connection = out_con;
                out_con.connection = second_con;
                /////////////////////////////////////////////////
                out_con.line._f34a1_();
                /////////////////////////////////////////////////
                try
                {
                    if (label_component != null)
                    {
                        if (_fd92_._f2f30_(this.ID) != null)
                        {
                            _fd92_.Components.Remove(label_component);
                            label_component = null;
                        }
                    }
                }
                catch
                { }
                /////////////////////////////////////////////////
                if (!string.IsNullOrEmpty(designation) && !designation.StartsWith("?"))
                {
                    out_con.line.designation = designation;
                }
                // No display objects are re-placed here, unlike in _f34a8_ and _f34b2_.
                return (junction);
            }
            catch
            {
                return (null);
            }            
        }

        public bool _f34b2_(FTCircuit _fd92_, FTComponent comp, FTConnector con1, FTConnector con2, int _f1053_, int _ff4c_, Color color, double thickness, LineStyle style)
        {
            // Routes this line through an existing component: this line is cut at segment _f1053_
            // and ends at con1, and a clone of it starts at con2 and continues from segment _ff4c_
            // to the former far end; the points between the two segments are dropped. Both halves
            // are tidied and snapshotted, display objects on the cut segments are re-placed, and
            // true is returned, or false after any exception.
            try
            {
                // The segment numbers are put in increasing order, and the connectors swap along
                // with them.
                if (_f1053_ > _ff4c_)
                {
                    int tmp = _f1053_; _f1053_ = _ff4c_; _ff4c_ = tmp;
                    FTConnector tmpc = con1; con1 = con2; con2 = tmpc;
                }
                PointD p1 = this.Point(_f1053_ - 1);
                PointD p2 = this.Point(_f1053_);
                bool first_vertical = Math.Abs(p1.X - p2.X) < Math.Abs(p1.Y - p2.Y);
                PointD p3 = this.Point(_ff4c_ - 1);
                PointD p4 = this.Point(_ff4c_);
                bool second_vertical = Math.Abs(p3.X - p4.X) < Math.Abs(p3.Y - p4.Y);
                // When both segments run the same way, con1 becomes the connector the line reaches
                // first: for a segment running toward smaller Y, con1 must have the larger Y, and
                // the reverse. Mixed orientations keep the given order.
                if (first_vertical && second_vertical)
                {
                    if (p1.Y > p2.Y && con1.Origin.Y < con2.Origin.Y
                        || p1.Y < p2.Y && con1.Origin.Y > con2.Origin.Y)
                    {
                        FTConnector tmp = con1; con1 = con2; con2 = tmp;
                    }
                }
                else if (!first_vertical && !second_vertical)
                {
                    if (p1.X > p2.X && con1.Origin.X < con2.Origin.X
                        || p1.X < p2.X && con1.Origin.X > con2.Origin.X)
                    {
                        FTConnector tmp = con1; con1 = con2; con2 = tmp;
                    }
                }
                FTConnector start_con = connector, end_con = start_con.connection;
                PointD[] old_points = new PointD[GraphProps.point.Count];
                GraphProps.point.CopyTo(old_points);
                GraphProps.point.RemoveRange(_f1053_, GraphProps.point.Count - _f1053_);
                GraphProps.point.Add(new PointD(con1.Origin.X - start_con.Origin.X, con1.Origin.Y - start_con.Origin.Y));
                start_con.connection = con1;
                con1.connection = start_con;
                _f34a1_();
                // _f34b7_ snapshots the tidied points at once, so the snapshot readers see the new
                // geometry.
                _f34b7_();
                /////////////////////////////////////////////////
                con2.line = Clone(true, true, false);
                con2.line.connector = con2;
                con2.line.GraphProps.point = new List<PointD>(old_points.Length - _ff4c_ + 1);
                con2.line.GraphProps.point.Add(new PointD(0, 0));
                double diff_x = start_con.Origin.X - con2.Origin.X, diff_y = start_con.Origin.Y - con2.Origin.Y;
                for (int j = _ff4c_; j < old_points.Length; j++)
                {
                    con2.line.GraphProps.point.Add(new PointD(old_points[j].X + diff_x, old_points[j].Y + diff_y));
                }
                end_con.connection = con2;
                con2.connection = end_con;
                con2.line._f34a1_();
                try
                {
                    if (label_component != null)
                    {
                        if (_fd92_._f2f30_(this.ID) != null)
                        {
                            _fd92_.Components.Remove(label_component);
                            label_component = null;
                        }
                    }
                }
                catch
                { }

                con2.line._f34b7_(); 

                // Display objects nearest either cut segment number are placed again on this line.
                RepositionDisplayObjects(_f1053_, _ff4c_);
                return (true);
            }
            catch
            { }
            return(false);
        }

        public bool _f34b6_()
        {
            // Restores the points from the snapshot into the same list instance and returns true;
            // without a snapshot nothing changes and false is returned.
            if (GraphProps._f3459_ != null)
            {
                GraphProps.point.Clear();
                GraphProps.point.AddRange(GraphProps._f3459_);
                return (true);
            }
            return (false);
        }

        public bool _f34b7_()
        {
            // Copies the points into the snapshot, reusing the array when its length matches. A
            // one-point line gets its point duplicated first, giving one zero-length segment and
            // two points for the snapshot readers. Returns false only when there is no point list.
            if (GraphProps.point != null)
            {
                if (GraphProps.point.Count == 1) //avoid error with one-pointed lines
                {
                    GraphProps.point.Add(GraphProps.point[0]);
                }
                if (GraphProps._f3459_ == null || GraphProps._f3459_.Length != GraphProps.point.Count)
                {
                    GraphProps._f3459_ = new PointD[GraphProps.point.Count];
                }
                GraphProps.point.CopyTo(GraphProps._f3459_);
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Defines of IDS should be displayed according to EN 81346-2        
        /// </summary>
        /// <returns>True if IDs should be displayed directly, otherwise use toplevel properties</returns> 
        public bool _f34b8_(DesignationFormat _f3188_)
        {
            // Fluid lines use flag_fluidic, electric ones flag_electric, and every other domain,
            // single-pole electric included, flag_free. A null format or an exception gives false.
            try
            {
                if (_f3188_ != null)
                {
                    if (IsFluid) return (_f3188_.flag_fluidic);
                    if (IsElectric) return (_f3188_.flag_electric);
                    return (_f3188_.flag_free); //all others
                }
            }
            catch
            { }
            return (false);
        }

        public string _f341a_(bool _f319f_, FTCircuit src_circ, FTCircuit display_circ, FTProject prj, out bool _f124b_)
        {
            // Collects the source values from src_circ through _f3417_, _f3418_ and _f3419_, which
            // prefer this line's own stored ids, and the display values straight from
            // display_circ, then formats. _f124b_ reports the domain flag _f34b8_ picks from the
            // source circuit's format.
            DesignationFormat _f3188_ = src_circ.FindDesignationFormat(prj);
            string src_circuit_location = this._f3417_(src_circ, prj);
            string src_circuit_sheetnr = this._f3418_(src_circ, prj);
            string src_circuit_sheetpart = this._f3419_(src_circ, prj);
            _f124b_ = this._f34b8_(_f3188_);
            string disp_location = display_circ._f2e52_(prj);
            string disp_sheetnr = display_circ._f2e53_(prj);
            string disp_sheetpart = display_circ._f2e54_(prj);
            string circuit_number = src_circ.circuit_number;
            string des = _f341a_(
                _f3188_,
                _f319f_,
                src_circuit_location,
                src_circuit_sheetnr,
                src_circuit_sheetpart,
                disp_location,
                disp_sheetnr,
                disp_sheetpart,
                circuit_number);
            return (des);
        }

        public string _f341a_(DesignationFormat _f3188_,
            bool _f319f_,
            string _f341b_,
            string src_inherited_circ_id,
            string src_inherited_loc_id,
            string _f341c_,
            string disp_inherited_circ_id,
            string disp_inherited_loc_id,            
            string circuit_number)
        {
            // Same formatting as the earlier eight-string overload, but with the flag given
            // explicitly and an empty string as the last argument instead of null.
            string des = this._f340c_.FormatDesignation(_f3188_,
                _f319f_,
                ref _f341b_,
                ref src_inherited_circ_id,
                ref src_inherited_loc_id,
                _f341c_,
                disp_inherited_circ_id,
                disp_inherited_loc_id,
                circuit_number, "");
            return (des);
        }

    }
}
