/*
 * Gathers variable names from the components of a circuit or of all project pages, keeps an
 * ID-indexed component list, dissolves selected groups, collects selected object IDs and follows
 * stacked cylinder chambers across pages; it also declares small settings classes for printing,
 * attribute display, layers and symbol variants. _f61a_ and _f513_ first read names straight from
 * component attributes, then ask _f3269_ for one grafcet component ID and pass it to _f517_ for
 * this page or for every page, merging all results without duplicates. Each scan brackets its work
 * with SetHighlighted(false) and ClearHighlighted. The empty catch blocks mean a failure ends a
 * scan early and returns whatever was gathered up to that point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable 162

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// List of components that also keeps an ID index (ComponentDic) and a log of removed IDs
        /// (deleted_ids). The index only stays in step when items go through the Add, AddRange, Remove
        /// and RemoveRange declared here; calls through a List&lt;FTComponent&gt; reference skip
        /// it.
        /// </summary>
        public class ComponentList<T> : List<FTComponent>
        {
            /// <summary>
            /// Filled with the indexer, so a second item with an ID already present replaces the
            /// first entry instead of throwing; removing either of two such items then drops the
            /// key even though the other stays in the list.
            /// </summary>
            public Dictionary<long, FTComponent> ComponentDic = new Dictionary<long, FTComponent>();
            /// <summary>
            /// Defaults to 1.0; set from the bs argument, or copied from a
            /// ComponentList&lt;FTComponent&gt; source in the collection constructor.
            /// </summary>
            public double _fea7_ = 1.0;
            /// <summary>
            /// Grows on every Remove and in-range RemoveRange with component, attribute and
            /// connector IDs; duplicates are kept, and Remove clears it first once it holds more
            /// than 100000 entries.
            /// </summary>
            public List<long> deleted_ids = new List<long>();
            /// <summary>
            /// capacity only presizes the underlying list; the index and the deleted-ID log both
            /// start empty.
            /// </summary>
            public ComponentList(int capacity, double bs) : base(capacity){
                _fea7_ = bs;
            }
            /// <summary>
            /// Leaves _fea7_ at 1.0 and both the index and the log empty.
            /// </summary>
            public ComponentList ()
            {}
            /// <summary>
            /// The source is enumerated twice, once by the base copy and once by the indexing loop
            /// below.
            /// </summary>
            public ComponentList(IEnumerable<FTComponent> collection)
                : base(collection)
            {
                // The scale is only taken over when the source is another ComponentList<FTComponent>;
                // the ID index is built from any collection.
                if (collection is FTCircuit.ComponentList<FTComponent>)
                {
                    _fea7_ = (collection as FTCircuit.ComponentList<FTComponent>)._fea7_;
                }
                foreach (FTComponent comp in collection)
                {
                    // Indexer assignment, so duplicate IDs in the source keep the last component
                    // seen instead of throwing.
                    ComponentDic[comp.ID] = comp;
                }
            }
            /// <summary>
            /// Appends first, then indexes; like List.Add it accepts the same component twice,
            /// while the index holds one entry per ID.
            /// </summary>
            public void Add(FTComponent comp)
            {
                base.Add(comp);
                ComponentDic[comp.ID] = comp;
            }
            /// <summary>
            /// Answers from the ID index instead of scanning the list, so it is a dictionary
            /// lookup; a component added through a base List reference is not found.
            /// </summary>
            public bool Contains(FTComponent comp)
            {
                if (comp == null)
                    return false;
                FTComponent _comp;
                // Needs both a hit on the ID and the stored entry comparing equal with ==; another
                // object carrying the same ID gives false.
                return ComponentDic.TryGetValue(comp.ID, out _comp) && comp == _comp;
            }
            /// <summary>
            /// Copies the items through the base list, then indexes each one, so the last of
            /// several items with one ID ends up in the index.
            /// </summary>
            public void AddRange(IEnumerable<FTComponent> comps)
            {
                base.AddRange(comps);
                foreach (FTComponent c in comps)
                {
                    ComponentDic[c.ID] = c;
                }
            }
            /// <summary>
            /// Logs and unindexes before the base removal, so IDs are logged even when the item is
            /// not in the list; the return value is that of List.Remove.
            /// </summary>
            public new bool Remove(FTComponent item)
            {
                if (item == null)
                    return false;
                // Any exception while logging is swallowed, so the base removal below still runs
                // and the list stays consistent with the caller's request.
                try
                {
                    // Once the log exceeds 100000 IDs it is reset, and only this removal's IDs are
                    // added afterwards.
                    if (deleted_ids.Count > 100000)
                        deleted_ids.Clear();
                    FTComponent comp = item as FTComponent;
                    ComponentDic.Remove(comp.ID);
                    deleted_ids.Add(comp.ID);
                    // Attribute IDs are logged together with the component's own ID, so they are
                    // recorded as removed as well.
                    foreach (FTComponent.ComponentAttribute attrib in comp._f344f_)
                        deleted_ids.Add(attrib.ID);
                    // Connector IDs are logged after the attribute IDs, all under the one
                    // component removal.
                    foreach (FTConnector connector in comp.GetAllConnectors())
                        deleted_ids.Add(connector.ID);
                }
                catch
                { }
                return base.Remove(item);
            }
            public new void RemoveRange(int index, int count)
            {
                // IDs are logged and taken out of the index only when the range fits. The base
                // call still validates and throws for a bad range.
                if (index >= 0 && index < this.Count && !(index + count > this.Count))
                    for (int i = index; i < index + count; i++)
                    {
                        // Example: with Count 5, index 3 and count 2, items 3 and 4 are logged and
                        // unindexed; with count 3 nothing is logged and the base call throws.
                        deleted_ids.Add(this[i].ID);
                        ComponentDic.Remove(this[i].ID);
                    }
                base.RemoveRange(index, count);
            }
        }

        /// <summary>
        /// Find all variables inside a circuit and add them to a list.
        /// </summary>
        /// <param name="variables">output list</param>
        /// <param name="only_parameters">when true only parameter values will be added, when false all values will be added</param>
        /// <param name="onlyStates">when true only state variables will be added</param>
        private static void _f517_(FTCircuit circuit, Dictionary<string, string> variables, bool only_parameters, long controllerId, bool onlyStates,
            bool verbose_output)
        {
            // state_offset is the upper bound tested below on parameter._f153e_: with 1 only the
            // value 1 passes, with 2 the values 1 and 2 pass; 0 or less never passes.
            int state_offset = 1; if (onlyStates) state_offset = 2; // only state variables to be used?
            // SetHighlighted and ClearHighlighted bracket the scan. The catch below swallows all errors so the
            // closing call always runs.
            circuit.SetHighlighted(false); 
            // A failure anywhere in the loop ends the whole scan, but entries added to variables
            // before it stay.
            try
            {
                foreach (FTComponent comp in circuit.Components)
                {
                    // Without a controller ID, components whose designation starts with "?" are
                    // skipped unless _f34f0_ is set.
                    if (controllerId < 1 && comp.designation.StartsWith("?") && !comp._f34f0_) continue;
                    // With a controller ID, only that single component is scanned on each page.
                    if (controllerId > 0 && comp.ID != controllerId) continue; // check IDs
                    if (comp._f3406_ != null && comp._f3406_.Parameter != null)
                    {
                        foreach (var parameter in comp._f3406_.Parameter.Values)
                        {
                            // Because of the filter above, this branch is taken exactly when a
                            // controller ID was given; the else branch handles the whole-page
                            // scan.
                            if (comp.ID == controllerId) // check IDs
                            {
                                // For the controller, only_parameters keeps the Parameter and
                                // State kinds.
                                if (only_parameters && parameter.Kind != FTKB.FTClass.FTParameter.ParameterKind.Parameter
                                    && parameter.Kind != FTKB.FTClass.FTParameter.ParameterKind.State) continue;
                            }
                            else
                            {
                                // Elsewhere, only_parameters keeps Parameter kinds on ordinary
                                // components and State kinds on _f34f0_ components; with
                                // only_parameters false, every kind passes.
                                if (!comp._f34f0_ && only_parameters && parameter.Kind != FTKB.FTClass.FTParameter.ParameterKind.Parameter) continue;
                                if (comp._f34f0_ && only_parameters && parameter.Kind != FTKB.FTClass.FTParameter.ParameterKind.State) continue;
                            }

                            if (!string.IsNullOrEmpty(parameter.ShortName) && parameter._f153e_ > 0
                                && !(parameter._f153e_ > state_offset))
                            {
                                // A non-empty _f1619_ is used as the variable name and takes
                                // precedence over the designation-based name.
                                string label = parameter._f1619_;

                                // show 'mode' variables of down-stream components
                                if (string.IsNullOrEmpty(label) && parameter.name == "mode" && parameter.ShortName == "state")
                                {
                                    if (!string.IsNullOrEmpty(comp.designation) && !comp.designation.StartsWith("?"))
                                        label = comp.designation;
                                }
                                string varName, value;
                                // With a label, key and name start equal; verbose output appends
                                // the translated display name to the key only, never to the name.
                                if (!string.IsNullOrEmpty(label))
                                {
                                    varName = label;
                                    value = varName;
                                    if (verbose_output && !string.IsNullOrEmpty(parameter.display_name))
                                        value += " (" + SharedResources.TransProg(parameter.display_name, true) + ")";
                                }
                                else
                                {
                                    // _f34f0_ components contribute only labelled parameters.
                                    if (comp._f34f0_)
                                        continue;
                                    // The controller's parameters use the bare short name; others
                                    // use designation plus dot plus short name, e.g. designation
                                    // "K1" and short name "state" give "K1.state".
                                    if (controllerId > 0)
                                        varName = value = parameter.ShortName;
                                    else
                                    {
                                        varName = comp.designation + "." + parameter.ShortName;
                                        if (verbose_output)
                                        {
                                            // Verbose keys are tab-separated: circuit._f2e24_, the
                                            // designation with its DKI description in brackets
                                            // when present, then the short name, plus the display
                                            // name appended just below.
                                            value = circuit._f2e24_ + "\t" + comp.designation;
                                            if (!string.IsNullOrEmpty(comp.DKI.description))
                                                value += " (" + comp.DKI.description + ")";
                                            value += "\t" + parameter.ShortName;
                                        }
                                        else
                                            value = varName;
                                    }
                                    if (verbose_output)
                                    {
                                        if (!string.IsNullOrEmpty(parameter.display_name))
                                        {   // mode, state
                                            value += " (" + SharedResources.TransProg(parameter.display_name, true) + ")";
                                        }
                                    }
                                }
                                // The dictionary maps display text to variable name; the first
                                // entry for a given text wins, and one name can appear under
                                // several texts.
                                if (!variables.ContainsKey(value))
                                    variables.Add(value, varName);
                            }
                        }
                    }
                }
            }
            catch { }
            // Runs after the catch, so the highlight is cleared even when the scan fails.
            circuit.ClearHighlighted();
        }

        /// <summary>
        /// Find all class variables inside of a circuit. That are variables of composites .
        /// And add them to a list.
        /// </summary>
        public Dictionary<string, string> _f61a_(FTProject prj, bool _f512_, bool verbose_output)
        {
            // circuit is this, so the null checks below can never take their false branch.
            FTCircuit circuit = this;
            Dictionary<string, string> variables = new Dictionary<string, string>();
            try
            {
                if (circuit != null)
                {
                    circuit.SetHighlighted(false);
                    try
                    {
                        // Maps the "name" value of each _f3501_ component to its _f357c_
                        // rectangle; the first component with a given name keeps the entry.
                        Dictionary<string, Rectangle> boxes = new Dictionary<string, Rectangle>();
                        try
                        {
                            // find all boxes
                            foreach (FTComponent comp in circuit.Components)
                            {
                                // A failure here keeps the boxes found so far and still goes on to
                                // the name scan.
                                if (comp._f3501_)
                                {
                                    string val = comp._f3406_.GetStringValue("name");
                                    if (!string.IsNullOrEmpty(val))
                                    {
                                        if (!boxes.ContainsKey(val))
                                            boxes.Add(val, comp.GraphProps._f357c_());
                                    }
                                }
                            }
                        }
                        catch { }
                        foreach (FTComponent comp in circuit.Components)
                        {
                            // class component
                            if (comp._f34fd_)
                            {
                                // Class component: the name gets an "X" prefix, plus "G", the box
                                // name and a dot when a box encloses it; e.g. "Step1" inside box
                                // "Main" gives "GMain.XStep1", and outside any box "XStep1".
                                string val = comp._f3406_.GetStringValue("name");
                                if (!string.IsNullOrEmpty(val))
                                {
                                    //  find parent grafcet box
                                    val = "X" + val;
                                    string parent_grafcet = null;

                                    foreach (string boxName in boxes.Keys)
                                    {
                                        Rectangle box = boxes[boxName];
                                        // Rectangle.Contains(Rectangle) is true only when the
                                        // component rectangle lies entirely inside the box; with
                                        // nested boxes the first match in dictionary order wins.
                                        if (box.Contains(comp.GraphProps._f357c_()))
                                        {
                                            parent_grafcet = boxName;
                                            break;
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(parent_grafcet))
                                        val = "G" + parent_grafcet + "." + val;

                                    // Here key and value are the same string; the first occurrence
                                    // is kept.
                                    if (!variables.ContainsKey(val))
                                        variables.Add(val, val);
                                }
                                // action component
                            }
                            else if (comp._f34fe_)
                            {
                                // Action component: its "var" attribute is taken as it stands,
                                // with no prefix.
                                string val = comp._f3406_.GetStringValue("var");
                                if (!string.IsNullOrEmpty(val))
                                {   
                                    if (!variables.ContainsKey(val))
                                        variables.Add(val, val);
                                }

                                // grafcet interconnection component
                            }
                            else if (comp._f3501_)
                            {
                                string val = comp._f3406_.GetStringValue("name");
                                if (!string.IsNullOrEmpty(val))
                                {
                                    // The box itself is listed with an "XG" prefix, e.g. box
                                    // "Main" gives "XGMain".
                                    val = "XG" + val;
                                    // check if it exists, maybe it's already a class
                                    if (!variables.ContainsKey(val))
                                        variables.Add(val, val);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    circuit.ClearHighlighted();
                }
            }
            catch
            {
            }
            // Second stage: parameter variables are merged into the same dictionary, so names
            // gathered above keep their entries when _f517_ produces the same key.
            try
            {
                // find in all pages first
                if (prj != null && prj._f4252_ != null && prj._f2dc7_(circuit))
                {
                    // create circuit list to satisfy methods call
                    List<FTCircuit> pageList = new List<FTCircuit>();
                    // Copies the pages into a List<FTCircuit> because that is the parameter type
                    // _f3269_ takes.
                    foreach (FTCircuit page in prj._f4252_)
                        pageList.Add(page);
                    // work out the main controller component
                    long controllerId = _f3269_(pageList);
                    foreach (FTCircuit page in prj._f4252_)
                        _f517_(page, variables, false, controllerId, _f512_, verbose_output);
                }
                else
                {
                    // work out the main controller component
                    long controllerId = _f3269_(new List<FTCircuit>() { circuit });
                    // A controller ID of 0 makes _f517_ scan every component of the page instead
                    // of a single one.
                    _f517_(circuit, variables, false, controllerId, _f512_, verbose_output);
                }
            }
            catch
            {
            }
            // Keys are display texts, values are variable names; with verbose_output off the two
            // match for entries from the first stage.
            return variables;
        }

        /// <summary> gets the first suitable grafcet component for being the only component to show its parameters for </summary>
        /// <param name="prj_circs">all circuits</param>
        /// <returns>ID of the found grafcet component or 0 otherwise</returns>
        private long _f3269_(List<FTCircuit> prj_circs)
        {
            // Pages are searched in the order given, and within each page components in list
            // order; the first qualifying grafcet component wins.
            foreach (FTCircuit page in prj_circs)
            {
                foreach (FTComponent comp in page.Components)
                {
                    if (comp._f3406_ != null && comp._f3406_.MoName != null && comp._f3406_.MoName.StartsWith("ET.PLC.GrafcetPLC_"))
                    {
                        // A non-empty list ties the component to pages by circuit_number; an empty
                        // one ties it only to the page that holds it.
                        string relatedPages = comp._f3406_.GetStringValue("related_grafcet_pages");
                        if (!string.IsNullOrEmpty(relatedPages))
                        {
                            // Entries may be separated by comma, space or semicolon. Empty pieces
                            // from repeated separators never match a non-empty circuit_number.
                            string[] pageNames = relatedPages.Split(", ;".ToCharArray());
                            foreach (string pageName in pageNames)
                            {
                                // String == is an ordinal, case-sensitive match; e.g. "1, 3;5"
                                // splits into "1", "", "3" and "5", so a circuit_number of "3"
                                // matches.
                                if (pageName == circuit_number)
                                    return comp.ID;
                            }
                        }
                        else if (page == this) // this would work for only one grafcet
                            return comp.ID;
                    }
                }
            }
            // 0 means no grafcet component qualified; callers pass it on and _f517_ then scans all
            // components.
            return 0;
        }
        
        
        /// <summary>
        /// Find all variables inside a circuit and add them to a list.
        /// </summary>
        public List<string> _f513_(FTProject prj, bool _f512_, bool verbose_output)
        {
            // circuit is this, so the null check below always passes.
            FTCircuit circuit = this;
            List<string> variables = new List<string>();
            try
            {
                if (circuit != null)
                {
                    circuit.SetHighlighted(false);
                    try
                    {
                        // First stage collects the "var" attribute of action components, skipping
                        // duplicates with a linear List.Contains check.
                        foreach (FTComponent comp in circuit.Components)
                        {
                            // action components
                            if (comp._f34fe_)
                            {
                                string val = comp._f3406_.GetStringValue("var");
                                if (!string.IsNullOrEmpty(val))
                                {
                                    if (!variables.Contains(val))
                                        variables.Add(val);
                                }
                            }
                        }
                    }
                    catch { }
                    circuit.ClearHighlighted();
                }
            }
            catch { }
            // Second stage runs _f517_ with only_parameters true into a separate dictionary, then
            // adds its variable names, not its display keys.
            try
            {
                // find in all pages first
                Dictionary<string, string> variablesDic = new Dictionary<string, string>();
                // Same page choice as _f61a_: all project pages when _f2dc7_ accepts this circuit,
                // otherwise this circuit alone.
                if (prj != null && prj._f4252_ != null && prj._f2dc7_(circuit))
                {
                    // create circuit list to satisfy methods call
                    List<FTCircuit> pageList = new List<FTCircuit>();
                    foreach (FTCircuit page in prj._f4252_)
                        pageList.Add(page);
                    // work out the main controller component
                    long controllerId = _f3269_(pageList);
                    foreach (FTCircuit page in prj._f4252_)
                        _f517_(page, variablesDic, true, controllerId, _f512_, verbose_output);
                }
                else
                {
                    // work out the main controller component
                    long controllerId = _f3269_(new List<FTCircuit>() { circuit });
                    _f517_(circuit, variablesDic, true, controllerId, _f512_, verbose_output);
                }
                if (variablesDic.Count > 0)
                {
                    // Values come in dictionary enumeration order; two display texts that map to
                    // one name yield a single list entry.
                    foreach (string val in variablesDic.Values)
                    {
                        if (!variables.Contains(val))
                            variables.Add(val);
                    }
                }
            }
            catch
            {
            }
            // Returns what was gathered, even when a stage failed partway.
            return variables;
        }

        /// <summary> finds the class instance variables inside the given grafcet box </summary>
        /// <param name="_f23e_"> ID of the grafcet characterization </param>
        /// <param name="is_action"> is this an action or a transition? finds boxes inside action otherwise the boxes matching the given grafcet ID </param>
        public List<string> _f519_(long _f23e_, string parent, bool is_action)
        {
            // circuit is this, so the null check below always passes.
            FTCircuit circuit = this;
            List<string> variables = new List<string>();
            try
            {
                if (circuit != null)
                {
                    circuit.SetHighlighted(false);
                    try
                    {
                        // Box map built as in _f61a_: the first _f3501_ component with a given
                        // name keeps its rectangle.
                        Dictionary<string, Rectangle> boxes = new Dictionary<string, Rectangle>();
                        try
                        {
                            // find all boxes
                            foreach (FTComponent comp in circuit.Components)
                            {
                                if (comp._f3501_)
                                {
                                    string val = comp._f3406_.GetStringValue("name");
                                    if (!string.IsNullOrEmpty(val))
                                    {
                                        if (!boxes.ContainsKey(val))
                                            boxes.Add(val, comp.GraphProps._f357c_());
                                    }
                                }
                            }
                        }
                        catch { }

                        // For a transition, parent is replaced by the box enclosing component
                        // _f23e_; if no box encloses it, the caller's parent stays.
                        if (!is_action)
                        {
                            // find grafcet
                            FTComponent gComponent = circuit.FindComponent(_f23e_);
                            // Returns an empty list when _f23e_ is not on this circuit, clearing
                            // the highlight first because this early return skips the clearing
                            // call below.
                            if (gComponent == null)
                            {
                                circuit.ClearHighlighted();
                                return variables;
                            }
                            // find parent grafcet box
                            foreach (string boxName in boxes.Keys)
                            {
                                Rectangle box = boxes[boxName];
                                if (box.Contains(gComponent.GraphProps._f357c_()))
                                {
                                    parent = boxName;
                                    break;
                                }
                            }
                        }
                        foreach (FTComponent comp in circuit.Components)
                        {
                            // class component
                            if (comp._f34fd_)
                            {
                                // Class component names are returned bare, without the "X" or "G"
                                // prefixes that _f61a_ adds.
                                string val = comp._f3406_.GetStringValue("name");
                                if (!string.IsNullOrEmpty(val))
                                {
                                    // find parent grafcet box
                                    string parentBox = null;
                                    foreach (string boxName in boxes.Keys)
                                    {
                                        Rectangle box = boxes[boxName];
                                        if (box.Contains(comp.GraphProps._f357c_()))
                                        {
                                            parentBox = boxName;
                                            break;
                                        }
                                    }
                                    // Components outside every box are taken only when parent is
                                    // null or empty; boxed ones only when their box name equals
                                    // parent.
                                    if (string.IsNullOrEmpty(parentBox) && string.IsNullOrEmpty(parent))
                                    {
                                        if (!variables.Contains(val))
                                            variables.Add(val);
                                    }
                                    else if (parentBox == parent)
                                    {
                                        if (!variables.Contains(val))
                                            variables.Add(val);
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                    circuit.ClearHighlighted();
                }
            }
            catch { }
            return variables;
        }

        /// <summary>
        /// Dissolves every selected group that has members and no _f38aa_ flag: members are
        /// detached, cross-reference text and a composite's identity are carried over, then the
        /// group is deleted.
        /// </summary>
        public void _f10c6_()
        {
            try
            {
                List<FTComponent> list = GetSelectedGroups();
                if (list.Count > 0)
                {
                    foreach (FTComponent comp in list)
                    {
                        // Empty groups and groups with _f38aa_ set are left as they are.
                        if (comp._f388a_ != null && comp._f388a_.Count > 0 && !comp._f38aa_)
                        {
                            if (comp.is_cross_reference_object)
                            {
                                // Before ungrouping, the two parts of a cross-reference take their
                                // first text line as a "Reference" or "Target" attribute, and
                                // their text box shows that attribute as a dialog element.
                                FTComponent vcmp = comp._f3833_();
                                FTComponent tar = comp._f3834_();
                                if (vcmp != null)
                                {
                                    if (!vcmp.GraphProps.text_box.IsDialogElement)
                                    {
                                        // An empty string is stored when the text box has no
                                        // lines.
                                        string reference = vcmp.GraphProps.text_box != null && vcmp.GraphProps.text_box.lines != null && vcmp.GraphProps.text_box.lines.Length > 0 ? vcmp.GraphProps.text_box.lines[0] : "";
                                        vcmp.SetAttribute("Reference", reference, "");
                                        vcmp.GraphProps.text_box.variableLines = new string[] { "Reference" };
                                        vcmp.GraphProps.text_box.IsDialogElement = true;
                                    }
                                    // Label is only set when missing, so an existing label
                                    // survives ungrouping.
                                    if (vcmp.GetAttributeValue("Label") == null)
                                        vcmp.SetAttribute("Label", comp.external_reference, "");
                                }
                                if (tar != null)
                                {
                                    if (!tar.GraphProps.text_box.IsDialogElement)
                                    {
                                        string target = tar.GraphProps.text_box != null && tar.GraphProps.text_box.lines != null && tar.GraphProps.text_box.lines.Length > 0 ? tar.GraphProps.text_box.lines[0] : "";
                                        tar.SetAttribute("Target", target, "");
                                        tar.GraphProps.text_box.variableLines = new string[] { "Target" };
                                        tar.GraphProps.text_box.IsDialogElement = true;
                                    }
                                    if (tar.GetAttributeValue("Label") == null)
                                        tar.SetAttribute("Label", comp.external_reference, "");
                                }
                            }
                            // Every member loses both its group link and its parent graphics
                            // before the group is deleted.
                            foreach (FTComponent cmp in comp._f388a_)
                            {
                                cmp.GroupParent = null;
                                cmp.GraphProps.parent_graphics = null;
                                if (comp.is_cross_reference_object)
                                {
                                    if (cmp.GraphProps.text_box != null && cmp.GraphProps.text_box.IsDialogElement)
                                    {
                                        string v = cmp.GetAttributeValue("Reference");
                                        string t = cmp.GetAttributeValue("Target");
                                        // Only empty attributes get the translated placeholder; a
                                        // missing attribute (null) is left unset.
                                        if (v != null && v.Length < 1)
                                            cmp.SetAttribute("Reference", SharedResources.TransProg("~LabelText"), "Text");
                                        if (t != null && t.Length < 1)
                                            cmp.SetAttribute("Target", SharedResources.TransProg("~LabelTargetText"), "Target Text");
                                    }
                                }
                            }

                            // restore hidden com compostie reference device
                            if (comp.DKI != null)
                            {
                                try
                                {
                                    // Hands the group's identity back to the first attribute's
                                    // text component that has a text box; the break means at most
                                    // one composite is restored.
                                    foreach (FTComponent.ComponentAttribute attrib in comp.DKI)
                                    {
                                        if (attrib != null && attrib.text_component != null)
                                        {
                                            FTComponent composite = attrib.text_component;
                                            if (composite.GraphProps.text_box != null)
                                            {
                                                attrib.text_component = null;
                                                composite.DKI = comp.DKI;
                                                composite.UserAttributes = comp.UserAttributes;
                                                composite.display_in_parts_lists = comp.display_in_parts_lists;
                                                composite.designation = comp.designation;
                                                // A single variable line is rewritten to the
                                                // designation followed by FTConst.DotObjectID; any
                                                // other line count is left unchanged.
                                                if (composite.GraphProps.text_box.variableLines.Length == 1)
                                                    composite.GraphProps.text_box.variableLines[0] = composite.designation + FTConst.DotObjectID;
                                                composite.parent_object = null;
                                                try
                                                {
                                                    // The group's _f38b4_ members are hidden from parts
                                                    // lists, so that only the restored composite carries
                                                    // the entry.
                                                    foreach (FTComponent member in comp._f38b4_)
                                                        member.display_in_parts_lists = false;
                                                }
                                                catch { }
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch { }
                            }
                            // Called only after the members are detached; an exception for one
                            // group ends processing of the groups after it.
                            Delete(comp);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts from an empty set, so only this circuit's selection is returned.
        /// </summary>
        public HashSet<long> _f326b_()
        {
            HashSet<long> ids = new HashSet<long>();
            return _f326c_(ids);
        }

        /// <summary>
        /// Fills and returns the caller's set, so several pages can be gathered into one set of
        /// IDs.
        /// </summary>
        public HashSet<long> _f326c_(HashSet<long> AllSelectedObjectIDs)
        {
            try
            {
                foreach (FTComponent comp in this.Components)
                {
                    // Components count when their graphics state is Selected.
                    if (comp.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected)
                        AllSelectedObjectIDs.Add(comp.ID);
                    foreach (FTConnector connector in comp.GetAllConnectors())
                    {
                        // also look up the connectors line
                        if (connector.line != null && connector.line.GraphProps.state == FTLine.LineGraphics.State.Selected)
                            AllSelectedObjectIDs.Add(connector.line.ID);
                    }
                }
            }
            catch { }
            return AllSelectedObjectIDs;
        }

        /// <summary>
        /// Follows a cylinder pressure chamber to the chamber stacked onto it, identified by
        /// _f340c_._f14a5_, directly, through is_circuit_terminal components, or through terminated connectors
        /// on this or another page. Returns the last connector reached, or con itself when nothing
        /// stacks.
        /// </summary>
        public static FTConnector _f326d_(FTCircuit.ComponentList<FTComponent> comps, FTConnector con, 
            Dictionary<string, List<FTComponent>> pot_comps, FTProject prj, HashSet<long> _f2ff8_=null)
        {
            // robust for endless recursive calls
            FTConnector FindStackingConnector(long componentId, List<FTConnector> cons)
            {
                // Returns the first connector whose component, or that component's master device,
                // has the given ID; any exception gives null.
                try
                {
                    if (cons != null && cons.Count > 0)
                    {
                        foreach (FTConnector candidate in cons)
                        {
                            if (candidate.component.ID == componentId || candidate.component.master_device_id == componentId)
                                return candidate;
                        }
                    }
                }
                catch { }
                return null;
            }
            try
            {
                // only for (pneumatic) "Components.Cylinder" have stacking pressure chambers
                FTComponent comp = con.component;
                // Only components with a super class, a blueprint _f340c_, a positive
                // designation_id and exactly two connectors are followed; anything else returns
                // con unchanged.
                if (comp._f394c_ != null && comp._f394c_.is_super_class && comp._f340c_.blueprint_object
                    && comp._f340c_.designation_id > 0 && comp.ConnectorCount == 2)
                {
                    // _f2ff8_ holds the connector IDs already visited and is passed to every
                    // recursive call; e.g. with A stacked on B and B on A, the second visit to A
                    // returns A's connector instead of looping.
                    if (_f2ff8_ == null)
                        _f2ff8_ = new HashSet<long>();
                    else if (_f2ff8_.Contains(con.ID))
                        return con;
                    _f2ff8_.Add(con.ID);
                    // loop for all connected components and terminated connectors
                    foreach (FTConnector conn in comp.GetAllConnectors())
                    {
                        // Skips the connector the walk arrived on, so only the other of the two
                        // connectors is followed.
                        if (conn != con)
                        {
                            if (conn.connection != null)
                            {
                                // A direct connection to the component named by designation_id
                                // continues the walk from the connected connector.
                                if (conn.connection.component.ID == comp._f340c_.designation_id)
                                {
                                    return _f326d_(comps, conn.connection, pot_comps, prj, _f2ff8_);
                                }
                                if (conn.connection.component.is_circuit_terminal && pot_comps != null)
                                {
                                    FTConnector other = conn.connection;
                                    // A circuit terminal is resolved to its far end through
                                    // GetLastConnector, and the walk continues only when that end
                                    // is on the target component.
                                    other = FTCircuit.GetLastConnector(comps, pot_comps, other, prj);
                                    if (other.component.ID == comp._f340c_.designation_id)
                                        return _f326d_(comps, other, pot_comps, prj, _f2ff8_);
                                }
                            }
                            else
                            {
                                // An unconnected connector is matched against the candidates
                                // _f39b8_ finds among comps, this page's components.
                                List<FTConnector> conns = conn._f39b8_(comps);
                                FTConnector result = FindStackingConnector(comp._f340c_.designation_id, conns);
                                if (result != null)
                                    return _f326d_(comps, result, pot_comps, prj, _f2ff8_);

                                FTCircuit circ;
                                // look in the other pages
                                if (prj != null && prj._ff33_(conn.ID, out circ) != null && circ != null)
                                {
                                    conns = conn._f39b8_(circ.Components);
                                    result = FindStackingConnector(comp._f340c_.designation_id, conns);
                                    if (result != null)
                                        return _f326d_(comps, result, pot_comps, prj, _f2ff8_);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            // Also the result after any exception, so callers always get a connector back.
            return con;
        }
        /// <summary>
        /// Pairs a circuit with an optional component ID and designation; _fc7c_ stays -1 when no
        /// component is given.
        /// </summary>
        public class PrintEntry
        {
            public FTCircuit circ = null;
            public long _fc7c_ = -1;
            public string _f2d27_ = null;
            public PrintEntry(FTCircuit c, FTComponent comp)
            {
                circ = c;
                if (comp != null)
                {
                    _fc7c_ = comp.ID;
                    _f2d27_ = comp.designation;
                }
            }
            public PrintEntry(FTCircuit c, long logo, string _f9c2_)
            {
                circ = c;
                _fc7c_ = logo;
                _f2d27_ = _f9c2_;
            }
            public override string ToString()
            {
                // show the label of the controller and not the digital the controller
                string result = circ.ToString();
                // Example: an ID of 42 with designation "A1" gives the circuit text followed by "
                // [Digital-Modul: A1]"; an ID of 0 or less gives the circuit text alone.
                if (_fc7c_ > 0)
                {
                    result += " [Digital-Modul";
                    if (!string.IsNullOrEmpty(_f2d27_))
                        result += ": " + _f2d27_;
                    result += "]";
                }
                return result;
            }
        }
        public class AttributeDisplay
        {
            /// <summary>
            /// Builds a new list on each call holding the same two standard entries that open
            /// _f2d2d_.
            /// </summary>
            public static List<FTCircuit.AttributeDisplay> _f2d2a_()
            {
                return new List<FTCircuit.AttributeDisplay>() {
                    new FTCircuit.AttributeDisplay(true, FTConst.ObjectID, false, 
                        FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default, DesignationPos.Default),
                    new FTCircuit.AttributeDisplay(true, FTConst.DKIType, false, 
                        FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None, DesignationPos.Default)
            };
            }
            public bool _f2d2b_(FTCircuit.AttributeDisplay obj)
            {
                // A null argument always compares unequal.
                if (obj != null)
                {
                    FTCircuit.AttributeDisplay attrib1 = obj as FTCircuit.AttributeDisplay;
                    // Compares all settings including the name. Throws if obj is not a AttributeDisplay.
                    return show == attrib1.show && attrib_name == attrib1.attrib_name && _f2d28_ == attrib1._f2d28_ &&
                        is_user_attrib == attrib1.is_user_attrib && pos == attrib1.pos;
                }
                return false;
            }
            /// <summary> shows this attribute in the representation graphics </summary>
            public bool show = false;
            /// <summary> attribute 's name/ ID/ ref </summary>
            public string attrib_name = null;
            /// <summary> frame for the text </summary>
            public FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle _f2d28_ = FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
            /// <summary> user attribute is user or component attribute </summary>
            public bool is_user_attrib = false;
            /// <summary> displayed position in the graphics </summary>
            public DesignationPos pos = DesignationPos.S;

            /// <summary>
            /// Apart from the empty name, the field defaults apply: hidden, no frame and position
            /// S.
            /// </summary>
            public AttributeDisplay()
            {
                attrib_name = string.Empty;
            }

            public override string ToString()
            {
                // Example: a name "Remark" with pos S gives "Remark|S".
                return attrib_name + "|" + pos.ToString();
            }
            /// <summary> 
            /// Clone this object 
            /// </summary>
            /// <returns></returns>
            public AttributeDisplay Clone()
            {
                // A shallow copy is enough here because every field is a bool, string or enum
                // value.
                return this.MemberwiseClone() as AttributeDisplay;
            }

            /// <summary>
            /// Leaves show false, frame None and pos S, which is exactly the fallback test in
            /// _f2d2c_, so such entries count as default either way.
            /// </summary>
            public AttributeDisplay(string _attrib_name, bool _is_user_attrib)
            {
                attrib_name = _attrib_name;
                is_user_attrib = _is_user_attrib;
            }
            public AttributeDisplay(bool _show, string _attrib_name, bool _is_user_attrib, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle _frame_style, 
                DesignationPos _pos)
            {
                show = _show;
                is_user_attrib = _is_user_attrib;
                attrib_name = _attrib_name;
                _f2d28_ = _frame_style;
                pos = _pos;
            }
            /// <summary> 
            /// Gets whether the attribute has its default settings 
            /// </summary>
            public bool _f2d2c_
            {
                get
                {
                    // Builds a new defaults array on every read.
                    AttributeDisplay[] defaults = _f2d2d_();
                    if (defaults != null)
                    {
                        foreach (AttributeDisplay obj in defaults)
                        {
                            // The name check skips a full comparison; _f2d2b_ also needs
                            // is_user_attrib to match, so PosNo framed StadiumShape at SW is
                            // default only as a user attribute.
                            if (obj.attrib_name == attrib_name && _f2d2b_(obj))
                                return true;
                        }
                    }
                    // Fallback: any attribute that is hidden, unframed and at position S counts as
                    // default whatever its name.
                    return !show && _f2d28_ == FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None && pos == DesignationPos.S;
                }
            }

            /// <summary>
            /// DKICableLength and DKICableType appear twice, as a component attribute and as a user
            /// attribute, and are told apart only by is_user_attrib.
            /// </summary>
            public static AttributeDisplay[] _f2d2d_()
            {
                return new FTCircuit.AttributeDisplay[]{ 
                // standard
                new FTCircuit.AttributeDisplay(true, FTConst.ObjectID, false, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default, DesignationPos.Default),
                new FTCircuit.AttributeDisplay(true, FTConst.DKIType, false, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None, DesignationPos.Default),
                // invisible for backward compatibility
                new FTCircuit.AttributeDisplay(FTConst.DKIArticleDesignation, false),
                new FTCircuit.AttributeDisplay(FTConst.DKICableCrossSection, false),
                new FTCircuit.AttributeDisplay(FTConst.DKICableLength, false),
                new FTCircuit.AttributeDisplay(FTConst.DKICableType, false),
                new FTCircuit.AttributeDisplay(FTConst.DKICustomPartNumber, false),
                new FTCircuit.AttributeDisplay(FTConst.DKIDescription, false),
                new FTCircuit.AttributeDisplay(FTConst.DKIIdentCode1, false),
                new FTCircuit.AttributeDisplay(FTConst.DKIIdentCode2, false),
                new FTCircuit.AttributeDisplay(FTConst.DKIPartNumber, false),
                new FTCircuit.AttributeDisplay(FTConst.DKIRemark, false),
                new FTCircuit.AttributeDisplay(FTConst.DKISupplier, false),
                new FTCircuit.AttributeDisplay(FTConst.DKISymbolName, false), 
                // NAMUR labels
                new FTCircuit.AttributeDisplay(true, FTConst.PosNo, true, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.StadiumShape, DesignationPos.SW),
                new FTCircuit.AttributeDisplay(FTConst.DKICableLength, true),
                new FTCircuit.AttributeDisplay(FTConst.DKICableType, true)
            };
            }
        }

        /// <summary>
        /// A new layer starts with STY_NO_VALUE, width -1.0 and transparent color, visible and
        /// editable.
        /// </summary>
        public class DrawingLayer
        {
            public string description = null;
            public LineStyle stroke_style = LineStyle.STY_NO_VALUE;
            public double stroke_width = -1.0;
            public Color color = Color.Transparent;
            public bool visible = true;
            public bool editable = true;
            public DrawingLayer()
            { }
            public DrawingLayer Clone()
            {
                // MemberwiseClone copies each field, so the clone's fields can be changed without
                // touching the original.
                return this.MemberwiseClone() as DrawingLayer;
            }
        }
        public class CircuitTextComparer : IComparer<FTCircuit>
        {
            public int Compare(FTCircuit a, FTCircuit b)
            {
                // The boolean overload ignores case and uses the current culture, so "page 2" and
                // "Page 2" compare as equal (0).
                int nResult = String.Compare(a.ToString(), b.ToString(), true);  // CULTURE CHANGE OK
                return nResult;
            }
        }
        public class SymbolVariant
        {
            public string description = "";
            public string comment = "";
            public string _f2d93_ = "";
            public bool _f2d94_ = true;
            public double _f2d95_ = 0.0;
            public double _f2d96_ = 0.0;
            public double _f2d97_ = 0.5;
            public double _f2d98_ = 0.5;
            public double _f2d99_ = 3.0;
            public double _f2d9a_ = 0.25;
            public double _f2d9b_ = -2.0;
            public LayerPlacement[] layer_placements = null;

            public SymbolVariant(string descr)
            {
                description = descr;
            }
            public override string ToString()
            {
                return description;
            }
            /// <summary>
            /// The placements array is rebuilt with each entry cloned, so the copy's placements are
            /// independent; a null array stays null.
            /// </summary>
            public SymbolVariant Clone()
            {
                SymbolVariant clone = this.MemberwiseClone() as SymbolVariant;
                if (layer_placements != null)
                {
                    LayerPlacement[] items = new LayerPlacement[layer_placements.Length];
                    for (int i = 0; i < layer_placements.Length; i++)
                        items[i] = layer_placements[i].Clone();
                    clone.layer_placements = items;
                }
                return clone;
            }

            public class LayerPlacement
            {
                public string _f2d9c_;
                /// <summary> x-position on the drawing sheet in Millimeters (-1 = auto) </summary>
                public double _f247_;
                /// <summary> y-position on the drawing sheet in Millimeters (-1 = auto) </summary>
                public double _f248_;
                /// <summary>in Degrees</summary>
                public double rotation;
                /// <summary>in Degrees</summary>
                public double _fdcd_;
                /// <summary>in Degrees</summary>
                public double _fdce_;
                public Dictionary<string, string> TextMapping;
                public LayerPlacement Clone()
                {
                    // TextMapping is copied into a new dictionary below, so edits to the clone's
                    // mapping do not reach the original.
                    LayerPlacement clone = this.MemberwiseClone() as LayerPlacement;
                    if (TextMapping != null)
                    {
                        // The new dictionary is presized to the source count and uses the default
                        // key comparer.
                        Dictionary<string, string> mapping = new Dictionary<string, string>(TextMapping.Count);
                        foreach (string key in TextMapping.Keys)
                            mapping.Add(key, TextMapping[key]);
                        clone.TextMapping = mapping;
                    }
                    return clone;
                }
            }
        }
        public partial class LayerSettings
        {
            /// <summary>
            /// A const, so its value is copied into every place that references it at compile time.
            /// </summary>
            public const int _f2d9f_ = 256;
        }
    }
}
