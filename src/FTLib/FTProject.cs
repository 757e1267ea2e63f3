/*
 * Holds one project of circuit pages kept in a folder tree rooted at _f4252_, and provides
 * project-wide lookups, change tracking and repeated update passes over those pages. Most queries
 * walk the tree with foreach over FTCircuit and either return the first match or combine a
 * per-page flag; they swallow exceptions and fall back to null, false or an empty result. The
 * large update _f1de9_ rebuilds references and object IDs, then runs UpdateProjectCircuit again
 * and again until two passes in a row change nothing. After that it translates texts, relinks text
 * fields and refreshes lists. Position numbers are written through _f4285_, which stamps
 * components and records undo steps, and SetChangedFlag uses GetDependentCircs so that only the
 * pages affected by a change get flagged. Many readers and writers take the static SyncRoot lock,
 * which every project instance shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using System.Collections.Concurrent;
using FTLib.ListAndTables;
using ValdeVan.FluidTools.FlexList.Base.PosNo;
using System.Drawing.Drawing2D;
using ValdeVan.FluidTools.FlexList.Base;

namespace FTLib
{
    public partial class FTProject
    {
        /// <summary>
        /// Locker
        /// </summary>
        public static object SyncRoot = new object();
        public bool _f4250_ = false;

        public bool _f4251_ = false;
        /// <summary>
        /// Root of the folder tree. Every project-wide enumeration does foreach over this node to
        /// reach the pages. Most members check it for null first and then return false, null or an
        /// empty array; a project built from a file name alone starts without it.
        /// </summary>
        public FTTreeNode _f4252_ = null;

        /// <summary>
        /// Backing field for IsChanged. Setting it through the property to false also stamps
        /// _f427d_ and, with _f1de1_ set, clears each page's own flag.
        /// </summary>
        private bool is_changed = false;

        public bool _f4254_ = false;
        public bool _f14_ = false;
        /// <summary>
        /// Path of the project file. _f425f_ cuts it to its last part while _f1de0_ is zero or
        /// below, _f4265_ tests its ending, and relative page imports in _f184e_ and _f4297_ use
        /// its directory.
        /// </summary>
        public string file_name;
        public bool _f4255_ = false;
        public bool _f2db8_ = false;
        public bool _f1de1_ = true;
        public bool _f4256_ = false;
        public List<FTCircuit.PrintEntry> print_collection = null;
        public bool _fc69_ = false;
        public Dictionary<long, List<FTCircuit>> _f2047_ = null;
        public bool _f4257_ = false;
        public string _f1cba_ = null;
        public string _f32ec_ = null;
        public DateTime _f2e29_ = DateTime.UtcNow;
        public bool _f1e39_ = true;
        public bool _f4259_ = false;
        public bool _f425a_ = true;
        public int _f1d3d_ = -1;
        /// <summary>
        /// Only returned by GetPrefixChar, and only checked by _f2e8f_, while use_prefix is true;
        /// changing it has no effect while use_prefix is false.
        /// </summary>
        public char prefix_char = FTConst.ParamSeparatorChar;
        public bool use_prefix = false;
        public int _feab_ = 1;
        public int _feac_ = 0;
        public int _fead_ = 1;
        public long _f1de0_ = 0;
        public long _f2e1e_ = 0;
        public string _f2cfd_ = "";
        /// <summary>
        /// Position-number provider. When it is null, or its IsEnabled is false, _f4276_ and
        /// _f4277_ return false without touching any object. _f427b_ also reports true when it
        /// exists but does not have default settings.
        /// </summary>
        public StaticPosNoProvider PosNoProvider = null;
        
        /// <summary>
        /// Pairs a label with an interval string. Instances go into ReferenceTree.Intervals.
        /// </summary>
        public struct LabelInterval{
            public string label;
            public string interval;
            /// <summary>
            /// Both strings are stored exactly as given; either may be null or empty.
            /// </summary>
            public LabelInterval(string lbl, string v){
                label = lbl;
                interval = v;
            }
        }
        /// <summary>
        /// Node of the reference tree built by CollectReferences. Child nodes go into SubTrees and
        /// attributes into Attributes. Every constructor creates these lists, so callers can add to
        /// them without null checks.
        /// </summary>
        public class ReferenceTree{
            public string text;
            public string _fedd_;
            public string parent_text;
            public string location;
            public string lang;
            public string _f2e24_;
            public long ID;
            public List<FTComponent.ComponentAttribute> Attributes;
            public List<LabelInterval> Intervals;
            public List<ReferenceTree> SubTrees;

            /// <summary>
            /// None of the constructors set this field, so it stays null unless the code building
            /// the tree assigns it.
            /// </summary>
            public ReferenceTree ParentNode;
            
            /// <summary>
            /// Create an empty reference tree
            /// </summary>
            public ReferenceTree(){
                Attributes = new List<FTComponent.ComponentAttribute>();
                Intervals = new List<FTProject.LabelInterval>();
                SubTrees = new List<ReferenceTree>();
            }
            /// <summary>
            /// An empty or null descr is stored as null in _fedd_, so a reader only has to test
            /// _fedd_ for null. ID takes the given id, while location and _f2e24_ start as null.
            /// </summary>
            public ReferenceTree(string name, long id, string descr, string _lang){
                text = name;
                if(!string.IsNullOrEmpty(descr))
                    _fedd_ = descr;
                else
                    _fedd_ = null;
                lang = _lang;
                _f2e24_ = null;
                location = null;
                ID = id;
                Attributes = new List<FTComponent.ComponentAttribute>();
                Intervals = new List<FTProject.LabelInterval>();
                SubTrees = new List<ReferenceTree>();
            }
            /// <summary>
            /// Unlike the other constructor, the tooltip is stored in _fedd_ as given, even when
            /// empty. ID is 0 and no language, location or _f2e24_ is set.
            /// </summary>
            public ReferenceTree(string name, string tooltip){
                text = name;
                _fedd_ = tooltip;
                lang = null;
                location = null;
                _f2e24_ = null;
                ID = 0;
                Attributes = new List<FTComponent.ComponentAttribute>();
                Intervals = new List<FTProject.LabelInterval>();
                SubTrees = new List<ReferenceTree>();
            }
        }

        /// <summary>
        /// Callback signatures for the related-component step of _f1de9_. That step runs only when
        /// _f2507_ is true and both callbacks are given, and the unplaced-project variant is the
        /// one invoked with the IDs found.
        /// </summary>
        public delegate bool AddRelatedComponentsDelegate(FTProject Project, FTCircuit.ComponentList<FTComponent> inserted_comps, List<long> _f1af1_);
        public delegate void AddRelatedComponentsToUnplacedProjectDelegate(FTProject Project, FTCircuit.ComponentList<FTComponent> comp_copy, List<long> _f1af1_);

        /// <summary>
        /// A tree-based project starts with no file_name, so ToString returns an empty string when
        /// the tree text is empty.
        /// </summary>
        public FTProject(FTTreeNode tree){
            _f4252_ = tree;
        }
        /// <summary>
        /// A file-based project starts with no tree, so nearly every tree-walking member returns
        /// its empty result until _f4252_ is assigned.
        /// </summary>
        public FTProject(string file){
            file_name = file;
        }

        /// <summary>
        /// Returns the prefix character if one is used, otherwise '\0'
        /// </summary>
        public char GetPrefixChar(){
            // Returns the prefix character only while use_prefix is set. '\0' means "no prefix", so
            // callers must not treat it as a real character.
            if (use_prefix)
                return prefix_char;
            return '\0';
        }
        /// <summary>
        /// Returns the available file path referencing string
        /// </summary>
        public string _f425f_{
            // While _f1de0_ is zero or negative the path is cut to its last part, for example
            // "C:\p\a.prj" gives "a.prj"; for any positive _f1de0_ the whole file_name is
            // returned. If Path.GetFileName throws, the raw file_name is returned, and a null
            // file_name gives null.
            get{
                string name;
                try{
                    if (_f1de0_ <= 0)
                        name = Path.GetFileName(file_name);
                    else
                        name = file_name;
                }
                catch { name = file_name; }
                return name;
            }
        }
        /// <summary>
        /// Returns the path of a circuit in the folder tree as "text:id" parts
        /// </summary>
        public string[] _f4261_(FTCircuit circ)
        {
            // Builds the list leaf first: the page's own "_f2e24_:ID" entry, then one entry per
            // folder from its node up to the root, using the folder text or, when that is null,
            // the folder ID. Reverse then puts the root first, so page 7 in folder 3 under root 1
            // yields ["R:1", "F:3", "P:7"]. Any exception, for example with no tree, returns null.
            try
            {
                List<string> id_list = new List<string>();
                id_list.Add(circ._f2e24_ + ":" + circ.ID.ToString());
                FTTreeNode parent = _f4252_.FindCircuitNode(circ);
                while (parent != null)
                {
                    id_list.Add((parent.text != null ? parent.text : parent.ID.ToString()) + ":" + parent.ID.ToString());
                    parent = parent.Parent;
                }
                id_list.Reverse();
                return id_list.ToArray();
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Prefers the tree root text, then file_name, then an empty string, so the result is never
        /// null.
        /// </summary>
        public override string ToString(){
            string root_name;
            if (_f4252_ == null || string.IsNullOrEmpty(_f4252_.text))
                root_name = file_name != null ? file_name : "";
            else
                root_name = _f4252_.text;
            return root_name;
        }

        /// <summary>
        /// True if the project is a symbol library project
        /// </summary>
        public bool _f4265_
        {
            get
            {
                // Counts as a symbol library when _f4251_ is set or file_name ends with "sym5.lib"
                // in any letter case; ToLower follows the current culture.
                return _f4251_ || (file_name != null && file_name.ToLower().EndsWith("sym5.lib"));
            }
        }

        #region IsChanged
        public bool IsChanged{
            get { return is_changed; }
            set 
            {
                // Clearing the flag records the local time in _f427d_; setting it to true leaves
                // _f427d_ as it was.
                is_changed = value;
                if(!is_changed)
                    _f427d_ = DateTime.Now;
                try {
                    // With _f1de1_ set, clearing the project flag also clears IsChanged on every
                    // page. Exceptions from that walk are swallowed, and the project flag stays
                    // cleared either way.
                    if (!is_changed && _f1de1_ && _f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                            circ.IsChanged = false;
                    }
                }
                catch { }
            }
        }
        #endregion

        /// <summary>
        /// Create a new project with a copy of attached children for every circuit
        /// </summary>
        public FTProject Clone(bool _f52ee_){
            // MemberwiseClone copies every field reference. Only the tree is cloned deeply, so
            // lists such as print_collection and _f2047_, and the PosNoProvider provider, are shared
            // between the original and the clone.
            FTProject clone = (this as FTProject).MemberwiseClone() as FTProject;
            // _f52ee_ is handed to the tree clone unchanged; with no tree the clone simply shares
            // the null.
            if (_f4252_ != null)
                clone._f4252_ = _f4252_.Clone(_f52ee_);
            return clone;
        }

        /// <summary>
        /// Generate a new unique circuit name / page number that is not already used in this project
        /// </summary>
        public string _f4268_(FTTreeNode node, string default_nr)
        {
            try
            {
                FTCircuit ref_circ = null;
                // When the given folder holds no pages, the folder of the first regular page in
                // the project is used instead, including empty pages because skip_empty is false.
                // A null node throws here, and the catch then returns default_nr.
                if (node.Circuits == null || node.Circuits.Count < 1)
                {
                    FTCircuit[] circs = _f428d_(false);
                    if(circs != null && circs.Length > 0)
                        node = _f420e_(circs[0]);
                }

                // The search runs backwards, so the reference page is the last page in the folder
                // that is neither IsVirtualObjects nor _f2d04_.
                int index = node != null && node.Circuits != null ? node.Circuits.Count - 1 : -1;
                while (index >= 0)
                {
                    if (node.Circuits[index] != null && !node.Circuits[index].IsVirtualObjects && !node.Circuits[index]._f2d04_)
                    {
                        ref_circ = node.Circuits[index];
                        break;
                    }
                    index--;
                }

                int number = 0;
                string prefix = null;
                string suffix = null;
                int digits = 0;
                // TryGetCircuitNumber splits the reference label into prefix, number, suffix and digit width.
                // If it cannot, the numeric fallback below is used.
                bool numbers = ref_circ != null && ref_circ.TryGetCircuitNumber(this, out number, out prefix, out suffix, out digits);
                // Worked example: for a reference label "A09" split into prefix "A", number 9,
                // suffix "" and width 2, the loop tries "A10", "A11" and so on, padding to the
                // digit width, and stops at the first label that _f4293_ finds on no page.
                if (numbers)
                {
                    string new_label = "";

                    while (true)
                    {
                        number++;
                        string n = number.ToString();
                        while (n.Length < digits)
                            n = "0" + n;

                        new_label = prefix + n + suffix;
                        if (_f4293_(new_label) == null)
                            break;
                    }
                    return new_label;
                }
                else
                    return (_f4294_() + 1).ToString(); // old method which was not fully working for all label types
            }
            catch {}
            // Reached only after an exception, such as a null node.
            return default_nr;
        }

        /// <summary>
        /// Create a new filename
        /// </summary>
        public string _f1c87_(){
            // Counts up from 1 until "nonameN.circ" matches no page file name, with the ends_with
            // argument set to true; pages noname1 and noname2 give "noname3.circ".
            int i = 1;
            while (_f2dc7_("noname" + i.ToString() + ".circ", true))
                i++;
            return "noname" + i.ToString() + ".circ";
        }

        #region _f1de9_
        /// <summary>
        /// Updates the project objects and text fields
        /// </summary>
        public void _f1de9_(FTKB _f12fb_, Dictionary<string, List<XMLInOut.DkiDbStruct>> _f2227_, IFlexListAdapterFactory flexListAdapterFactory)
        {
            // Convenience overload: no related-component step, no cancellation and no progress
            // reporting.
            _f1de9_(_f12fb_, _f2227_, false, (AddRelatedComponentsDelegate)null, (AddRelatedComponentsToUnplacedProjectDelegate)null, default(CancellationToken), (CProgressDialog.SetProgressBarValueDelegate)null, flexListAdapterFactory);
        }

        /// <summary>
        /// Updates the project objects and text fields
        /// </summary>
        public void _f1de9_(FTKB _f12fb_, Dictionary<string, List<XMLInOut.DkiDbStruct>> _f2227_, bool _f2507_, AddRelatedComponentsDelegate _f103a_, AddRelatedComponentsToUnplacedProjectDelegate _f1e3a_, CancellationToken token, CProgressDialog.SetProgressBarValueDelegate set_progress_val, IFlexListAdapterFactory flexListAdapterFactory)
        {
            // The batched multi-task path is used only when Win.ApplicationProcessorCount()
            // reports more than two processors; otherwise one background task handles all pages
            // per pass.
            _f1de9_(Win.ApplicationProcessorCount() > 2, _f12fb_, _f2227_, _f2507_, _f103a_, _f1e3a_, token, set_progress_val, flexListAdapterFactory);
        }

        private bool _f1de9_(bool update_async, FTKB _f12fb_, Dictionary<string, List<XMLInOut.DkiDbStruct>> _f2227_, bool _f2507_, AddRelatedComponentsDelegate _f103a_, AddRelatedComponentsToUnplacedProjectDelegate _f1e3a_, CancellationToken token, CProgressDialog.SetProgressBarValueDelegate set_progress_val, IFlexListAdapterFactory flexListAdapterFactory)
        {
            // Does nothing without a tree. The result is false in every case, whatever was
            // changed, and any exception, including cancellation, ends the whole update silently.
            if (_f4252_ != null)
            {
                try
                {
                    // Built once before the passes, so every pass and the later text-link step see
                    // the component-to-page map as it was at the start.
                    Dictionary<long, FTCircuit> comp_circuits = GetComponentCircuits();
                    int circ_count = GetAllCircuits().Length;
                    // progress_total allows six units per page, and progress_count is not reset
                    // between passes. With 10 pages the bar shows 10*100/60 = 16 after the first
                    // pass, 33 after the second, and reaches the cap of 90 in the sixth pass.
                    int progress_total = circ_count * 6;
                    // progress_count is static, so this reset also affects any other update
                    // running at the same time, including one for another project.
                    progress_count = 0;
                    FTObject.IdTextDictionary references = null;
                    ReferenceTree ref_tree = null;
                    Hashtable object_ids = null;
                    bool unchanged_once = false;
                    // Each page's _f1973_ result is computed once, keyed by page ID, and reused by
                    // every pass and by the later text-link step.
                    Dictionary<long, FTComponent[]> circ_pot_tri_cons = new Dictionary<long, FTComponent[]>();
                    foreach (FTCircuit circ in _f4252_)
                        circ_pot_tri_cons[circ.ID] = circ._f1973_(FTObject.Domain.NA, false, -1, this);

                    // Up to 12 passes. References and object IDs are rebuilt from scratch at the
                    // start of each pass, for a fresh FTCircuit on _f12fb_, so each pass works
                    // from the designations and links left by the previous one.
                    for (int it = 0; it < 12; it++)
                    {
                        CollectReferences(new FTCircuit(_f12fb_), out ref_tree, out references, true, true, true, true, true, false, false, false, false);
                        object_ids = CollectObjectIDs(new FTCircuit(_f12fb_));
                        bool any_changed = false;
                        int added = 0;
                        if (!update_async)
                        {
                            // The lambda reads the loop variable it; because the wait completes
                            // before it changes, only the first pass runs with do_all_updates
                            // true. Wait with the token throws on cancellation, and the outer
                            // catch swallows that.
                            Task<bool> task = Task.Run(() => UpdateProjectCircuit(it == 0, _f12fb_, _f2227_, comp_circuits, references, ref_tree, object_ids, circ_pot_tri_cons, GetAllCircuits(), progress_total, this, set_progress_val, token));
                            task.Wait(token);
                            any_changed = task.Result;
                        }
                        else
                        {
                            // Pages are cut into batches of 16. The last batch is sent when added
                            // reaches circ_count, so 40 pages make tasks of 16, 16 and 8.
                            // Cancellation is also checked before each page is added.
                            List<Task<bool>> tasks = new List<Task<bool>>();
                            List<FTCircuit> batch = new List<FTCircuit>();
                            circ_count = GetAllCircuits().Length;
                            foreach (FTCircuit circ in _f4252_)
                            {
                                token.ThrowIfCancellationRequested();
                                batch.Add(circ);
                                added++;
                                if (batch.Count >= 16 || added >= circ_count)
                                {
                                    // The batch is copied to an array and a new list is started,
                                    // so each task owns its pages. references, ref_tree,
                                    // object_ids and comp_circuits are read by all tasks at the
                                    // same time.
                                    FTCircuit[] list = batch.ToArray();
                                    Task<bool> task = Task.Run(() => UpdateProjectCircuit(it == 0, _f12fb_, _f2227_, comp_circuits, references, ref_tree, object_ids, circ_pot_tri_cons, list, progress_total, this, set_progress_val, token));
                                    batch = new List<FTCircuit>();
                                    tasks.Add(task);
                                }
                            }
                            // WaitAll with the token throws on cancellation. Otherwise the pass
                            // counts as changed when any batch reported a change.
                            Task.WaitAll(tasks.ToArray(), token);
                            foreach (Task<bool> task in tasks)
                            {
                                if (task.Result)
                                {
                                    any_changed = true;
                                    break;
                                }
                            }
                        }

                        // Stops after two passes in a row without changes, and a changed pass
                        // resets the count. Example: changed, unchanged, changed, unchanged,
                        // unchanged stops after the fifth pass.
                        if (!any_changed)
                        {
                            if (unchanged_once)
                                break;
                            unchanged_once = true;
                        }
                        else
                            unchanged_once = false;
                    }
                    // From here on progress is set directly: 90 before translation, 90 to 95 while
                    // text links update, 95 to 100 while lists refresh, then 100.
                    set_progress_val?.Invoke(90);

                    List<Task> translation_tasks = new List<Task>();
                    foreach (FTCircuit circ in _f4252_)
                    {
                        // Runs only when _f2507_ is true and both callbacks are given, using the
                        // references of the last pass. Only the second callback is invoked, and
                        // only when UpdateCircuitReferences filled related_ids. A failure on one
                        // page is ignored and the next page continues.
                        if (_f2507_ && _f103a_ != null && _f1e3a_ != null)
                        {
                            try
                            {
                                List<long> related_ids = new List<long>();
                                FTCircuit.UpdateCircuitReferences(SharedResources.SymbolSpecification, circ.Components, circ, related_ids, this, references, ref_tree, object_ids, null);
                                if (related_ids.Count > 0)
                                    _f1e3a_.Invoke(this, circ.Components, related_ids);
                            }
                            catch { }
                        }
                        // The language list is looked up by the page language; a null dictionary
                        // or a missing key leaves it null, and null is passed on as is.
                        List<XMLInOut.DkiDbStruct> lang_db_list = null;
                        SharedResources.TranslationTable translations = null;
                        string lang = circ._f2e4f_(this);
                        if (_f2227_ != null && _f2227_.ContainsKey(lang))
                            lang_db_list = _f2227_[lang];
                        translations = SharedResources.GetTranslationTable(circ, this);
                        if (update_async)
                        {
                            // In the multi-task path each page's translation runs as its own task
                            // and the lambda asks for the page language again. All these tasks are
                            // awaited before text links are updated.
                            Task task = Task.Run(() => FTCircuit._f2f7f_(circ.Components, circ, this, lang_db_list, translations, circ._f2e4f_(this), null));
                            translation_tasks.Add(task);
                        }
                        else
                        {
                            string circ_lang = circ._f2e4f_(this);
                            FTCircuit._f2f7f_(circ.Components, circ, this, lang_db_list, translations, circ_lang, null);
                        }
                    }
                    if (translation_tasks.Count > 0)
                        Task.WaitAll(translation_tasks.ToArray());

                    try
                    {
                        int count = GetAllCircuits().Length;
                        int index = 0;
                        List<Task> link_tasks = new List<Task>();
                        // Text links are redone after translation, using the last pass's
                        // references and object IDs. Pages with no entry in circ_pot_tri_cons are
                        // skipped but still advance the progress value.
                        foreach (FTCircuit circ in _f4252_)
                        {
                            bool update_flag = true;
                            bool circ_changed = false;
                            bool other_changed;
                            if (circ_pot_tri_cons.ContainsKey(circ.ID))
                            {
                                FTComponent[] pot_tri_cons = circ_pot_tri_cons[circ.ID];
                                if (update_async)
                                {
                                    Task task = Task.Run(() => circ.Components = FTCircuit.UpdateTextLinks(circ.Components, circ, this, references, ref_tree, object_ids, comp_circuits, pot_tri_cons, _f12fb_, out bool link_found, out circ_changed, out other_changed, ref update_flag, (System.ComponentModel.BackgroundWorker)null));
                                    link_tasks.Add(task);
                                }
                                else
                                {
                                    circ.Components = FTCircuit.UpdateTextLinks(circ.Components, circ, this, references, ref_tree, object_ids, comp_circuits, pot_tri_cons, _f12fb_, out bool found, out circ_changed, out other_changed, ref update_flag, (System.ComponentModel.BackgroundWorker)null);
                                }
                            }
                            // Progress moves from 90 toward 95 in proportion to pages visited;
                            // with 20 pages the tenth page reports 90 + 9*5/20 = 92.
                            set_progress_val?.Invoke(Math.Min(100, 90 + (int)(index * 5f / count)));
                            index++;
                        }
                        if (link_tasks.Count > 0)
                            Task.WaitAll(link_tasks.ToArray());
                    }
                    catch { }
                    set_progress_val?.Invoke(95);

                    // The list refresh runs only when a factory is given. all_comps is the
                    // project-wide component array from the tree, replaced by an empty array when
                    // null, so _f2f98_ always gets an array.
                    if (flexListAdapterFactory != null)
                    {
                        try
                        {
                            int count = GetAllCircuits().Length;
                            int index = 0;
                            FTComponent[] all_comps = _f4252_._f2ff0_(null, true);
                            if (all_comps == null)
                                all_comps = new FTComponent[0];
                            foreach (FTCircuit circ in _f4252_)
                            {
                                circ.Components = FTCircuit._f2f98_(circ.Components, circ, this, all_comps, out bool list_changed, _f2227_, SharedResources.GetTranslationTable(circ, this), object_ids, FTLib.Options.ProgramOptions.ContactImageFontSize.Value, null, flexListAdapterFactory);
                                set_progress_val?.Invoke(Math.Min(100, 95 + (int)(index * 5f / count)));
                                index++;
                            }
                        }
                        catch { }
                    }
                    // ResetChangedFlag runs on every page only after all steps; an exception in an
                    // earlier step jumps to the outer catch and skips it.
                    foreach (FTCircuit circ in _f4252_)
                        circ.ResetChangedFlag();
                    set_progress_val?.Invoke(100);
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Updates the project objects and text fields of the given circuits
        /// </summary>
        /// <returns>true if at least one component was changed</returns>
        private static async Task<bool> UpdateProjectCircuit(bool do_all_updates, FTKB _f12fb_, Dictionary<string, List<XMLInOut.DkiDbStruct>> _f2227_, Dictionary<long, FTCircuit> _f2387_, FTObject.IdTextDictionary references, ReferenceTree ref_tree, 
            Hashtable _f1c6e_, Dictionary<long, FTComponent[]> circ_pot_tri_cons, FTCircuit[] circs, int _f426d_, FTProject prj, CProgressDialog.SetProgressBarValueDelegate set_progress_val, CancellationToken token)
        {
            // Collects whether any step on any page in circs reported a change. It is returned at
            // the end, or as far as it got when a step throws.
            bool any_changed = false;
            try {
                for (int j = 0; j < circs.Length; j++){
                    var circ = circs[j];
                    // Cancellation is checked once per page and returns false, even when earlier
                    // pages in the batch already changed.
                    if(token.IsCancellationRequested)
                        return false; // return if the user cancelled the operation

                    // These clean-up steps run only in the first pass, and before the _f2d04_
                    // check, so _f2d04_ pages get them too.
                    if (do_all_updates){
                        // REMOVE DUPLICATES: 
                        circ.Components = FTCircuit._f320b_(circ.Components, null);
                        // CLEAR ORPHANED OBJECTS:
                        circ.Components = FTCircuit._f320a_(circ.Components, circ._f12fb_, null);
                        // CLEAR EMPTY TEXT OBJECTS:
                        circ.Components = FTCircuit._f3209_(circ.Components, null);
                        // CLEAR OBJECT IDS
                        circ.Components = FTCircuit.ValidateComponents(circ.Components, circ, circ._f12fb_, null);
                    }
                    // _f2d04_ pages skip every remaining step, but they still count toward
                    // progress because the whole circs length is added at the end.
                    if (circ._f2d04_)
                        continue;

                    // A page missing from the precomputed map gets null here, and the later steps
                    // receive that null.
                    var pot_tri_cons = circ_pot_tri_cons.ContainsKey(circ.ID) ? circ_pot_tri_cons[circ.ID] : null;

                    // 0. clear component objects
                    List<XMLInOut.DkiDbStruct> lang_db_list = null;
                    SharedResources.TranslationTable translations = null;
                    string lang = circ._f2e4f_(prj);
                    if (_f2227_ != null && _f2227_.ContainsKey(lang))
                        lang_db_list = _f2227_[lang];
                    translations = SharedResources.GetTranslationTable(circ, prj);
                    bool cleared;
                    // SyncComponentChanges gets the page language, the language list and the
                    // translation table; its cleared output marks the pass as changed.
                    circ.Components = FTCircuit.SyncComponentChanges(circ.Components, circ, prj, lang, lang_db_list, translations, out cleared, null);
                    
                    if (cleared)
                        any_changed = true;

                    // 3. AUTO UPDATE CONTACT_TEXT
                    circ.Components = FTCircuit.RefreshCableReferences(circ.Components, circ, SharedResources.ConnectorsMissingReport, prj, _f1c6e_, ref any_changed, translations, null);

                    // 4. AUTO UPDATE MARKED OBJCTS LINK: 
                    circ.Components = FTCircuit.RefreshTerminalReferences(circ.Components, circ, SharedResources.ConnectorsMissingReport, prj, _f1c6e_, ref any_changed, translations, null);

                    // 5.1. AUTO UPDATE TEXT LINK FLAG 
                    circ.Components = FTCircuit.RefreshLineDesignations(circ.Components, circ, prj, ref any_changed, null);

                    // 5.2. REMOVE INVALID TEXT CONNECTIONS: 
                    circ.Components = FTCircuit._f315e_(circ.Components, circ, ref any_changed, null);

                    // 6. AUTO UPDATE CONTACT COUNT, POWER_CONTACT_FLAG:
                    circ.Components = FTCircuit._f316d_(circ.Components, circ, prj, _f1c6e_, references, ref_tree, pot_tri_cons, ref any_changed, (System.ComponentModel.BackgroundWorker)null);

                    // The language data is dropped here because none of the remaining steps on
                    // this page read it.
                    lang_db_list = null;
                    translations = null;
                    lang = null;

                    // 7. NEW CONTACT TEXT FORMATING:
                    circ.Components = FTCircuit._f2d7f_(circ.Components, circ, prj, out bool added, null);
                    if (added)
                        any_changed = true;

                    // AUTO UPDATE TEXT LINKS; COIL MATRIX
                    bool update_flag = true;
                    bool did_update;
                    // update the text links
                    circ.Components = FTCircuit.UpdateTextLinks(circ.Components, circ, prj, references, ref_tree, _f1c6e_, _f2387_, pot_tri_cons, _f12fb_, out did_update, out bool circ_changed, out bool other_changed, ref update_flag, (System.ComponentModel.BackgroundWorker)null);
                    if (did_update)
                        any_changed = true;
                    if (circ_changed)
                        circ.IsChanged = true;

                    // AUTO UPDATE JUMPER LABELS, AND REMOVE UNUSED:
                    circ.Components = FTCircuit._f31a9_(circ.Components, null);

                    // AUTO UPDATE PAGE CROSS REFERENCES
                    circ.Components = FTCircuit._f31d3_(circ.Components, out bool offsets_changed, null);
                    if (offsets_changed)
                        any_changed = true;
                    // AUTO UPDATE COLUMN-OFFSET OF CONTACTS, COILS, SWITCH JUMPER:
                    circ.Components = FTCircuit._f301b_(circ.Components, out bool columns_changed, null);
                    if (columns_changed)
                        any_changed = true;

                    // FUNCTION BOX CONNECTORS
                    circ.Components = FTCircuit._f2ff7_(circ.Components, circ, prj, pot_tri_cons, null, out bool connectors_changed);
                    if (connectors_changed)
                        any_changed = true;
                    
                    // update the drawing layer dependencies
                    circ.Components = FTCircuit._f321a_(circ.Components, circ._fea7_, null);

                    // collect drawing layers used by an object are visible
                    circ.binding_list = FTCircuit.ComputeBindingList(circ.Components, circ, prj, references, ref_tree, _f2387_, circ.DrawingLayers.Layers, circ.DrawingLayers._f1ae6_, (System.ComponentModel.BackgroundWorker)null);
                    pot_tri_cons = null;
                    circ = null;
                }
                // update the percentage on the multithreaded progress bar:
                if (set_progress_val != null)
                {
                    // The delegate object serves as the lock, so parallel batches add their page
                    // counts to the static progress_count one at a time. The value is divided by
                    // _f426d_ and capped at 90; with a zero _f426d_ the division throws and the
                    // catch returns any_changed as it stands.
                    lock (set_progress_val)
                    {
                        progress_count += circs.Length;
                        set_progress_val.Invoke(Math.Min(90, progress_count * 100 / _f426d_));
                    }
                }
            }
            catch { }

            return any_changed;
        }
        /// <summary>
        /// Static and shared by every project and every concurrent update; both update entry points
        /// set it to zero at their start.
        /// </summary>
        static int progress_count = 0;

        /// <summary>
        /// Updates the project objects and text fields
        /// </summary>
        public async void _f4295_() {
            // Reduced update: runs UpdateProjectCircuit on all pages with no knowledge base,
            // language data, progress reporting or cancellation. References and object IDs are
            // rebuilt for a fresh page with a null knowledge base before each pass.
            var comp_circuits = GetComponentCircuits();
            int circ_count = GetAllCircuits().Length;
            int progress_total = circ_count * 6;
            progress_count = 0;
            FTObject.IdTextDictionary references = null;
            ReferenceTree ref_tree = null;
            Hashtable object_ids = null;
            var circ_pot_tri_cons = new Dictionary<long, FTComponent[]>();
            foreach (FTCircuit circ in _f4252_) {
                circ_pot_tri_cons[circ.ID] = circ._f1973_(FTObject.Domain.NA, false, -1, this);
            }
            for (int it = 0; it < 12; ++it) {
                    
                CollectReferences(new FTCircuit((FTKB)null), out ref_tree, out references, true, true, true, true, true, false, false, false, false);
                object_ids = CollectObjectIDs(new FTCircuit((FTKB)null));

                bool anyChangedThisTime = await UpdateProjectCircuit(it == 0, null, null, comp_circuits, references, ref_tree,
                    object_ids, circ_pot_tri_cons, GetAllCircuits(), progress_total, this, null, default(CancellationToken));

                // Unlike _f1de9_, which waits for two quiet passes, this loop stops at the first
                // pass that reports no change, and it still stops after 12 passes.
                if (!anyChangedThisTime)
                    break;
            }
        }
        #endregion

        #region _f4275_
        /// <summary>
        /// Question text for assigning user defined position numbers, listing the product criteria
        /// </summary>
        public string _f4275_
        {
            get
            {
                // Starts with a line break so the list begins on its own line; each criterion's
                // field name is translated and indented by two spaces. In the translated question
                // "|" becomes a line break and "#Attributes#" is replaced by this list. A failure
                // while reading the criteria keeps the list built so far.
                string attributes = Environment.NewLine;
                try
                {
                    if (PosNoProvider != null)
                    {
                        foreach (ValdeVan.EvviVan.FlexList.Base.ProductCriterion criterion in PosNoProvider.ProductCriteria)
                            attributes = attributes + "  " + SharedResources.TransProg(criterion.FieldName) + Environment.NewLine;
                    }
                }
                catch { }
                return SharedResources.TransProg("~QuestionAssignUserDefinedPosNo").Replace("|", Environment.NewLine).Replace("#Attributes#", attributes);
            }
        }
        #endregion

        #region _f4276_
        /// <summary>
        /// Does nothing unless the FixedPosNumbers feature is on and an enabled PosNoProvider
        /// exists. The provider finds the objects that count as the same product as obj and gives
        /// each posNo; _f4287_ then writes them with circ as the undo reference. An empty result, a
        /// null result or any exception returns false.
        /// </summary>
        public bool _f4276_(FTObject obj, string posNo, FTCircuit circ, IFlexListObject _f35f3_)
        {
            try
            {
                if (!SharedResources.IsFeatureEnabled(SharedResources.Features.FixedPosNumbers))
                    return false;
                if (PosNoProvider != null && PosNoProvider.IsEnabled)
                {
                    Dictionary<long, StaticPosNoProvider.PosNoValue> pos_numbers = PosNoProvider.IdentifySameProductsToSetUserDefinedPosNo(obj.ID, posNo, _f35f3_);
                    if (pos_numbers != null && pos_numbers.Count > 0)
                        return _f4287_(pos_numbers, circ);
                }
            }
            catch { }
            return false;
        }
        #endregion

        #region _f4277_
        /// <summary>
        /// Components only; forwards with a null line list.
        /// </summary>
        public bool _f4277_(List<FTComponent> _f87f_, IFlexListObject _f35f3_)
        {
            return _f4277_(_f87f_, (List<FTLine>)null, _f35f3_);
        }

        /// <summary>
        /// Lines only; forwards with a null component list.
        /// </summary>
        public bool _f4277_(List<FTLine> Lines, IFlexListObject _f35f3_)
        {
            return _f4277_((List<FTComponent>)null, Lines, _f35f3_);
        }

        /// <summary>
        /// Splits a mixed array by type into components and lines; objects of other types are
        /// ignored. When nothing is left the provider is not called and false is returned. A null
        /// array throws and ends in the catch with false.
        /// </summary>
        public bool _f4277_(FTObject[] Objects, IFlexListObject _f35f3_)
        {
            try
            {
                List<FTComponent> comps = new List<FTComponent>();
                List<FTLine> lines = new List<FTLine>();
                foreach (FTObject obj in Objects)
                {
                    if (obj is FTComponent)
                        comps.Add(obj as FTComponent);
                    if (obj is FTLine)
                        lines.Add(obj as FTLine);
                }
                if (comps.Count + lines.Count > 0)
                    return _f4277_(comps, lines, _f35f3_);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Same feature and provider checks as _f4276_. Every line ID is passed, and component IDs
        /// only when master_device_id is below 1. The blanking is done before the provider call and
        /// stays even if the provider returns nothing. _f4287_ gets no undo reference, so no undo
        /// step is recorded here.
        /// </summary>
        public bool _f4277_(List<FTComponent> _f87f_, List<FTLine> Lines, IFlexListObject _f35f3_)
        {
            try
            {
                if (!SharedResources.IsFeatureEnabled(SharedResources.Features.FixedPosNumbers))
                    return false;
                if (PosNoProvider != null && PosNoProvider.IsEnabled)
                {
                    string pos_attribute = PosNoProvider.PosNoAttributeName;
                    List<long> ids = new List<long>();
                    if (_f87f_ != null)
                    {
                        foreach (FTComponent comp in _f87f_)
                        {
                            // Only components whose master_device_id is below 1 are renumbered. Their
                            // existing position attribute is blanked first, so the provider does
                            // not keep the old value.
                            if (comp.master_device_id < 1)
                            {
                                ids.Add(comp.ID);
                                if (!string.IsNullOrEmpty(pos_attribute) && !string.IsNullOrEmpty(comp.GetAttributeValue(pos_attribute)))
                                    comp.SetAttribute(pos_attribute, "", "");
                            }
                        }
                    }
                    if (Lines != null)
                    {
                        foreach (FTLine line in Lines)
                        {
                            ids.Add(line.ID);
                            if (!string.IsNullOrEmpty(pos_attribute) && !string.IsNullOrEmpty(line.GetAttributeValue(pos_attribute)))
                                line.SetAttribute(pos_attribute, "", "");
                        }
                    }
                    Dictionary<long, StaticPosNoProvider.PosNoValue> pos_numbers = PosNoProvider.DeterminePositionNumbersFor(ids.ToArray(), _f35f3_);
                    if (pos_numbers != null && pos_numbers.Count > 0)
                        return _f4287_(pos_numbers, null);
                }
            }
            catch { }
            return false;
        }
        #endregion

        #region _f1d71_
        /// <summary>
        /// Cleans up the project: deletes duplicated components and optionally closes empty pages
        /// </summary>
        public bool _f1d71_(bool remove_empty_pages, out List<FTCircuit> closed_circs)
        {
            // Created before anything else, so the caller always gets a list, empty when the
            // method returns false.
            closed_circs = new List<FTCircuit>();
            try
            {
                // SyncRoot is held for the whole clean-up, including the deletions, undo steps and
                // closing of pages.
                lock (SyncRoot)
                {
                    if (_f4252_ != null)
                    {
                        bool changed = false;
                        HashSet<FTCircuit> empty_circs = new HashSet<FTCircuit>();
                        HashSet<string> designations = new HashSet<string>();
                        // First walk: gathers the designations of placed components (layer above 0
                        // and not _f38aa_) that are not _f38a7_, from every page except _f2d04_
                        // ones. A placed _f38a7_ component whose designation is in this set counts
                        // as a duplicate below.
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (!circ._f2d04_)
                            {
                                foreach (FTComponent comp in circ.Components)
                                {
                                    if (comp.GraphProps.layer > 0 && !comp._f38aa_)
                                    {
                                        if (!comp._f38a7_)
                                            designations.Add(comp.designation);
                                    }
                                }
                            }
                        }
                        foreach (FTCircuit circ in _f4252_)
                        {
                            // Only non-_f2d04_ pages with _f2d05_ set are cleaned. The changed
                            // state is captured here and restored by ClearHighlighted at the end of the
                            // loop body.
                            if (!circ._f2d04_ && circ._f2d05_)
                            {
                                circ.SetHighlighted(false);
                                // Keyed by ID, so a component selected by several rules is deleted
                                // only once.
                                Dictionary<long, FTComponent> to_delete = new Dictionary<long, FTComponent>();
                                foreach (FTComponent comp in circ.Components)
                                {
                                    if (comp.GraphProps.layer > 0 && !comp._f38aa_)
                                    {
                                        if (comp._f38a7_ && designations.Contains(comp.designation))
                                            to_delete[comp.ID] = comp;
                                    }
                                }
                                bool has_duplicates = to_delete.Count > 0;
                                foreach (FTComponent comp in circ.Components)
                                {
                                    // Components whose parent_object is being deleted are removed with
                                    // it.
                                    if (comp.parent_object != null && to_delete.ContainsKey(comp.parent_object.ID))
                                        to_delete[comp.ID] = comp;
                                }
                                // Third rule: when this page has duplicates, every _f38a7_
                                // component on it is deleted, placed or not. Otherwise a _f38a7_
                                // component goes only when one of its connectors connects to a
                                // component already marked.
                                foreach (FTComponent comp in circ.Components)
                                {
                                    if (comp._f38a7_)
                                    {
                                        if (has_duplicates)
                                            to_delete[comp.ID] = comp;
                                        else
                                        {
                                            foreach (FTConnector conn in comp.GetAllConnectors())
                                            {
                                                if (conn.connection != null && conn.connection.component != null && to_delete.ContainsKey(conn.connection.component.ID))
                                                {
                                                    to_delete[comp.ID] = comp;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The deletions are wrapped in one undo step: a backup first, then
                                // the three clean-up passes and dependent-page flagging through
                                // SetChangedFlag, and the recorded step last.
                                if (to_delete.Count > 0)
                                {
                                    circ.BackupForUndo(true);
                                    changed = true;
                                    foreach (FTComponent comp in to_delete.Values)
                                        circ.Delete(comp);
                                    circ.Components = FTCircuit._f320b_(circ.Components, null);
                                    circ.Components = FTCircuit._f320a_(circ.Components, circ._f12fb_, null);
                                    circ.Components = FTCircuit._f3209_(circ.Components, null);
                                    SetChangedFlag(circ);
                                    circ.RecordUndoState("~MenuItemCleanUpProject", true, false, -1, false, false);
                                }
                                if (remove_empty_pages)
                                {
                                    // A page counts as empty when no component lies on a layer
                                    // above 0 without _f38aa_. The count runs after the deletions,
                                    // so a page emptied by this clean-up is closed as well. Only
                                    // pages with _f2d05_ set are considered.
                                    int placed = 0;
                                    foreach (FTComponent comp in circ.Components)
                                    {
                                        if (comp.GraphProps.layer > 0 && !comp._f38aa_)
                                            placed++;
                                    }
                                    if (placed < 1)
                                        empty_circs.Add(circ);
                                }
                                circ.ClearHighlighted();
                            }
                        }
                        if (remove_empty_pages)
                        {
                            // Empty pages are closed only after the walk, because _f4243_ removes
                            // them from the tree that was being enumerated. Their changed flags
                            // are cleared before removal.
                            foreach (FTCircuit circ in empty_circs)
                            {
                                changed = true;
                                closed_circs.Add(circ);
                                circ.IsChanged = false;
                                circ.ResetChangedFlag();
                                _f4243_(circ);
                            }
                        }
                        // The project flag is set only when something was deleted or a page was
                        // closed; it is never cleared here.
                        if (changed)
                            IsChanged = true;
                        return changed;
                    }
                }
            }
            catch { }
            return false;
        }
        #endregion

        #region properties - changed values
        /// <summary>
        /// This and the following flag properties are true as soon as one page in the tree has the
        /// matching flag, and false with no tree, with no pages, or after an exception during the
        /// walk.
        /// </summary>
        public bool _f2e7b_
        {
            get 
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e7b_) return true;
                        }
                    }
                } catch {}
                return false;
            }
        }
        public bool _f2e7c_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e7c_) return true;
                        }
                    }
                } catch {}
                return false;
            }
        }
        public bool _f2e81_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e81_) return true;
                        }
                    }
                } catch {}
                return false;
            }
        }
        public bool _f2e85_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e85_) return true;
                        }
                    }
                } catch {}
                return false;
            }
        }
        public bool _f2e88_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e88_) return true;
                        }
                    }
                } catch { }
                return false;
            }
        }
        public bool _f2e87_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e87_) return true;
                        }
                    }
                } catch { }
                return false;
            }
        }
        /// <summary>
        /// Reads has_jump_points on each page instead of a page property with the same name.
        /// </summary>
        public bool _f2e86_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ.has_jump_points) return true;
                        }
                    }
                } catch { }
                return false;
            }
        }
        public bool _f2e84_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e84_) return true;
                        }
                    }
                } catch { }
                return false;
            }
        }
        public bool _f2e80_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e80_) return true;
                        }
                    }
                } catch { }
                return false;
            }
        }
        public bool _f2e7f_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e7f_) 
                                return true;
                        }
                    }
                } catch { }
                return false;
            }
        }
        #endregion
        #region _f2e89_
        /// <summary>
        /// Returns the highest value any page reports for kb, but never less than 2; pages
        /// reporting 1 or 2 leave it at 2. After an exception part-way it keeps the highest value
        /// found so far.
        /// </summary>
        public int _f2e89_(FTKB kb)
        {
            int default_version = 2;
            try {
                if (_f4252_ != null)
                {
                    foreach (FTCircuit circ in _f4252_)
                    {
                        int v = circ._f2e89_(kb);
                        if (v > default_version)
                            default_version = v;
                    }
                }
            } catch { }
            return default_version;
        }
        #endregion

        #region _f427b_
        /// <summary>
        /// True when the provider exists without default settings, or the root has _f2e8a_ set
        /// without _f4207_, or any direct child folder in TreeNodes has _f2e8a_ set. Deeper folders
        /// are not checked.
        /// </summary>
        public bool _f427b_{
            get
            {
                try
                {
                    if (this.PosNoProvider != null && !this.PosNoProvider.HasDefaultSettings())
                        return true;
                    if (this._f4252_._f2e8a_ && !this._f4252_._f4207_)
                        return true;
                    else if (this._f4252_ != null && this._f4252_.TreeNodes != null)
                    {
                        foreach (FTTreeNode node in this._f4252_.TreeNodes)
                        {
                            if (node._f2e8a_)
                                return true;
                        }
                    }
                }
                catch { }
                return false;
            }
        }
        #endregion
        #region _f2e8b_
        public bool _f2e8b_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e8b_) 
                                return true;
                        }
                    }
                } catch {}
                return false;
            }
        }
        #endregion
        #region _f2e8f_
        public bool _f2e8f_{
            get
            {
                try{
                    // Checked only while a prefix is used (use_prefix), with the current prefix
                    // character.
                    if (use_prefix && _f4252_ != null){
                        // Each page is asked with the current prefix_char; the first page that
                        // reports true ends the walk.
                        foreach (FTCircuit circ in _f4252_){
                            if (circ._f2e8f_(prefix_char))
                                return true;
                        }
                    }
                }
                catch { }
                return false;
            }
        }
        #endregion
        #region _f2e8c_
        public bool _f2e8c_
        {
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e8c_) return true;
                        }
                    }
                } catch {}
                return false;
            }
        }
        #endregion
        #region _f2e8d_
        public bool _f2e8d_
        {
            get
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e8d_) return true;
                        }
                    }
                }
                catch { }
                return false;
            }
        }
        #endregion
        #region _f2e8e_
        public bool _f2e8e_
        {
            get
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2e8e_) return true;
                        }
                    }
                }
                catch { }
                return false;
            }
        }
        #endregion
        #region _f3252_
        public bool _f3252_
        {
            get
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f3252_) 
                                return true;
                        }
                    }
                }
                catch { }
                return false;
            }
        }
        #endregion
        #region _f2e91_
        public bool _f2e91_
        {
            get
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_){
                            if (circ._f2e91_)
                                return true;
                        }
                    }
                }
                catch { }
                return false;
            }
        }
        #endregion
        #region _f2e90_
        /// <summary>
        /// Reads has_connection_points on each page.
        /// </summary>
        public bool _f2e90_
        {
            get
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ.has_connection_points)
                                return true;
                        }
                    }
                }
                catch { }
                return false;
            }
        }
        #endregion
        #region _f427c_
        /// <summary>
        /// Reads _f2d1c_ on each page.
        /// </summary>
        public bool _f427c_{
            get
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ._f2d1c_) 
                                return true;
                        }
                    }
                } catch {}
                return false;
            }
        }
        #endregion
        #region _f427d_
        /// <summary>
        /// The time at which the changed flag of the project was last cleared
        /// </summary>
        public DateTime _f427d_{
            get;
            set;
        }
        #endregion

        #region _f427e_
        /// <summary>
        /// Unlike the flag properties, this walk has no try/catch, so an exception while
        /// enumerating the pages reaches the caller.
        /// </summary>
        public bool _f427e_(){
            if (_f4252_ != null){
                foreach (FTCircuit circ in _f4252_){
                    if (circ._f2e22_)
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region CollectObjectIDs
        public Hashtable CollectObjectIDs(FTCircuit ref_circ)
        {
            lock (SyncRoot)
            {
                // 10000 is only the initial capacity; the table grows as needed and is filled from
                // the whole tree first.
                Hashtable object_ids = new Hashtable(10000);

                try
                {
                    if (_f4252_ != null)
                    {
                        _f4252_.CollectObjectIDs(object_ids);
                    }
                    // ref_circ's own IDs are added only when its ID is not already a key. A null
                    // ref_circ throws inside the try, and the table is returned with just the
                    // tree's IDs.
                    if (!object_ids.Contains(ref_circ.ID))
                        ref_circ.CollectObjectIDs(object_ids);
                }
                catch { }
                return object_ids;
            }
        }
        #endregion

        #region CollectReferences
        public void CollectReferences(FTCircuit circ, out ReferenceTree ref_tree, out FTObject.IdTextDictionary references, bool _f32_, bool _f33_, bool _f34_, bool _f35_,
            bool add_attrib_links, bool add_labels, bool hierarchial_component_view, bool add_local_references, bool _f31_ = false){

            lock (SyncRoot)
            {
                try {
                    // On success both outputs are new objects built under SyncRoot. On any
                    // exception references is null and ref_tree is an empty tree, never null.
                    references = new FTObject.IdTextDictionary ();

                    // The root is a translated "~AttributeTree" node with ID 0; the folder tree's
                    // references become its first subtree.
                    ref_tree = new ReferenceTree(SharedResources.TransProg("~AttributeTree"), 0, null, null);
                    if (_f4252_ != null)
                    {
                        ref_tree.SubTrees.Add(_f4252_.AddReferences(circ, this, _f4252_.text, references, out bool found, _f32_, _f33_, _f34_, _f35_,
                            add_attrib_links, add_labels, hierarchial_component_view, add_local_references, _f31_));
                    }

                    // add circuit local references
                    if (_f4252_ == null || !_f2dc7_(circ))
                        ref_tree = FTTreeNode.AddCircuitReferences(circ, this, "", references, ref_tree, add_local_references,
                            _f32_, _f33_, _f34_, _f35_, add_attrib_links, add_labels, hierarchial_component_view, null, _f31_);
                    return;
                }
                catch { }
                references = null;
                ref_tree = new ReferenceTree();
            }
        }
        #endregion

        #region UpdateTextLinks
        public void UpdateTextLinks(FTKB _f183d_){
            try{
                if(_f4252_ != null){
                    foreach(FTCircuit circ in _f4252_){
                        bool update_flag = true;
                        // Runs the static link update on every page with no references, object IDs
                        // or precomputed lists, only the given knowledge base. The catch is
                        // outside the loop, so a failing page ends the update for the pages after
                        // it.
                        FTCircuit.UpdateTextLinks(circ.Components, circ, this, null, null, null, null, (FTComponent[])null, _f183d_, out bool found, out bool circ_changed, out bool other_changed, ref update_flag, (System.ComponentModel.BackgroundWorker)null);
                    }
                }
            }
            catch{}
        }
        #endregion
        #region _f427f_
        /// <summary>
        /// Must be called after project is loaded to make sure that circuit file names are unique
        /// </summary>
        public void _f427f_()
        {
            try
            {
                if (_f4252_ != null)
                {
                    // Two walks: the first records every page file name in lower case, and the
                    // second keeps the first page with each name and renames the later ones.
                    Hashtable existing_files = new Hashtable();

                    // collect all existing filenames
                    foreach (FTCircuit circ in _f4252_)
                    {
                        // ToLowerInvariant makes the comparison independent of the current
                        // culture; a page with a null file name throws and ends the whole check.
                        string key = circ.file_name.ToLowerInvariant();
                        if (!existing_files.ContainsKey(key))
                            existing_files.Add(key, circ);
                    }
                    // find double filenames
                    Hashtable added = new Hashtable();
                    foreach (FTCircuit circ in _f4252_)
                    {
                        string key = circ.file_name.ToLowerInvariant();
                        if (!added.ContainsKey(key))
                            added.Add(key, circ);
                        else
                        {
                            // rename the object
                            IsChanged = true;
                            int r = 1;
                            string new_fname;
                            string key2;
                            do
                            {
                                new_fname = Path.GetFileNameWithoutExtension(circ.file_name) + "_" + r.ToString() + Path.GetExtension(circ.file_name);
                                key2 = new_fname.ToLowerInvariant();
                                r++;
                            } while (existing_files.ContainsKey(key2));
                            circ.file_name = new_fname;
                            added.Add(key2, circ);
                            existing_files.Add(key2, circ);
                        }
                    }
                }
            }
            catch { }
        }
        #endregion

        #region _f184e_
        /// <summary>
        /// Updates the file_name of the circuit in the memory (Node Tree)
        /// </summary>
        public bool _f184e_(FTCircuit circ, string file_name, FTKB _f12fb_){

            if (_f4252_ != null)
            {
                int index;
                // The page is taken out of its folder, any page whose file name equals file_name
                // ignoring case is then removed from the tree through _f4283_, and the page goes
                // back at its old index. The result is true whenever circ was found in a folder.
                FTTreeNode parent = _f4252_.FindCircuitNode(circ, out index);
                if (parent != null){
                    parent.Circuits.Remove(circ);
                    _f4283_(file_name);
                    // Insert accepts an index equal to Count, so <= keeps a page that was last at
                    // the end. If removing the matching page shrank the folder below the old
                    // index, the page is added at the end.
                    if (index <= parent.Circuits.Count)
                        parent.Circuits.Insert(index, circ);
                    else
                        parent.Circuits.Add(circ);
                    return circ != null;
                }
            }
            return false;
        }

        public bool _f184e_(FTCircuit old_circ, FTCircuit _f4859_, FTKB _f12fb_)
        {
            int index;
            // Swaps old_circ for _f4859_ at the same index in the same folder. Any page sharing
            // old_circ's file name is removed as well before the insert.
            FTTreeNode parent = _f4252_.FindCircuitNode(old_circ, out index);
            if (parent != null)
            {
                parent.Circuits.Remove(old_circ);
                _f4283_(old_circ.file_name);
                parent.Circuits.Insert(index, _f4859_);
                    
                return _f4859_ != null;
            }
            return false;
        }

        public bool _f184e_(string _f1cb3_, string _f177c_, FTKB _f12fb_)
        {
            // Finds the page whose file name equals _f1cb3_ ignoring case, removes it, then reads
            // _f177c_ with Import_FT2 relative to the project directory. The method returns right
            // after the first match, so the tree is not enumerated again after the removal.
            foreach (FTCircuit old_circ in _f4252_)
            {
                if (_f1cb3_.ToUpperInvariant() == old_circ.file_name.ToUpperInvariant())
                {
                    FTTreeNode parent = _f4252_.FindCircuitNode(old_circ, out int index);
                    if (parent != null)
                    {
                        parent.Circuits.Remove(old_circ);
                        _f4283_(_f1cb3_);
                        XMLInOut xin = new XMLInOut(_f12fb_);
                        FTCircuit new_circ = xin.Import_FT2(_f177c_, Path.GetDirectoryName(file_name));
                        // If the import fails, an FTCircuit is built from the path instead, so a
                        // found page is always replaced and true is returned.
                        if (new_circ == null)
                            new_circ = new FTCircuit(_f177c_, _f12fb_);
                        if (new_circ != null)
                            parent.Circuits.Insert(index, new_circ);
                        return new_circ != null;
                    }
                }
            }
            return false;
        }

        public bool _f184e_(string file_name, FTKB _f12fb_)
        {
            // Reloads a page from its own path; _f4295_ uses it when the file watcher reports a
            // changed file.
            return _f184e_(file_name, file_name, _f12fb_);
        }
        #endregion

        #region _f4283_
        public bool _f4283_(string file_name)
        {
            if (_f4252_ != null)
            {
                // Removes only the first page whose file name matches ignoring case, and returns
                // straight away so the tree is not enumerated after the removal. A null file_name
                // throws to the caller.
                foreach (FTCircuit circ in _f4252_)
                {
                    if (file_name.ToUpperInvariant() == circ.file_name.ToUpperInvariant())
                    {
                        _f4252_._f4243_(circ);
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region _f4243_
        public bool _f4243_(FTCircuit circ)
        {
            if (_f4252_ != null)
            {
                // Removes circ only when the project contains it according to _f2dc7_.
                if (_f2dc7_(circ))
                {
                    return _f4252_._f4243_(circ);
                }
            }
            return false;
        }
        #endregion
        #region _f4247_
        public bool _f4247_(FTCircuit circ)
        {
            if (_f4252_ != null)
            {
                // Adds circ only when the project does not yet contain it, so this method never
                // adds the same page twice.
                if (!_f2dc7_(circ))
                    return _f4252_._f4247_(circ);
            }
            return false;
        }
        #endregion
        #region _f4244_
        public bool _f4244_(FTTreeNode node)
        {
            if (_f4252_ != null)
            {
                // Removes the folder only when _f4240_ reports it as present in the tree.
                if (_f4252_._f4240_(node, true))
                    return _f4252_._f4244_(node);
            }
            return false;
        }
        #endregion
        #region AddFolder
        public bool AddFolder(FTTreeNode node)
        {
            if (_f4252_ != null)
            {
                // Adds the folder only when _f4240_ reports it as not yet present.
                if (!_f4252_._f4240_(node, true))
                    return _f4252_.AddFolder(node);
            }
            return false;
        }
        #endregion

        #region GetObjectCircuits
        public Dictionary<long, FTCircuit> GetObjectCircuits()
        {
            // Maps every component ID, and the ID of every line attached to one of its connectors,
            // to its page. A later page overwrites an earlier one for the same ID, and an
            // exception leaves the map partly filled.
            Dictionary<long, FTCircuit> object_circuits = new Dictionary<long, FTCircuit>(10000);
            lock (SyncRoot)
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            foreach (FTComponent comp in circ.Components)
                            {
                                object_circuits[comp.ID] = circ;
                                FTConnector[] connectors = comp.GetAllConnectors();
                                foreach (FTConnector con in connectors)
                                {
                                    if (con.line != null)
                                        object_circuits[con.line.ID] = circ;
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            return object_circuits;
        }
        #endregion

        #region GetComponentCircuits
        public Dictionary<long, FTCircuit> GetComponentCircuits()
        {
            // Same walk as GetObjectCircuits but components only; lines are not included.
            Dictionary<long, FTCircuit> comp_circuits = new Dictionary<long, FTCircuit>(10000);
            lock (SyncRoot)
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            foreach (FTComponent comp in circ.Components)
                            {
                                comp_circuits[comp.ID] = circ;
                            }
                        }
                    }
                }
                catch { }
            }
            return comp_circuits;
        }
        #endregion

        #region GetAllComponentIDs
        /// <summary>
        /// Returns all components in the project by ID
        /// </summary>
        public Dictionary<long, FTComponent> GetAllComponentIDs()
        {
            // Each ID maps to the last component met with it in tree order.
            Dictionary<long, FTComponent> components = new Dictionary<long, FTComponent>(10000);
            lock (SyncRoot)
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            foreach (FTComponent c in circ.Components)
                            {
                                components[c.ID] = c;
                            }
                        }
                    }
                }
                catch { }
            }
            return components;
        }
        #endregion

        #region GetAllLineIDs
        /// <summary>
        /// Returns all lines in the project by ID
        /// </summary>
        public Dictionary<long, FTLine> GetAllLineIDs()
        {
            // A line reached through several connectors is stored once, under its own ID.
            Dictionary<long, FTLine> lines = new Dictionary<long, FTLine>(10000);
            lock (SyncRoot)
            {
                try {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            foreach (FTComponent c in circ.Components)
                            {
                                FTConnector[] connectors = c.GetAllConnectors();
                                foreach (FTConnector conn in connectors)
                                {
                                    if (conn.line != null)
                                        lines[conn.line.ID] = conn.line;
                                }
                            }
                        }
                    }
                } catch{}
            }
            return lines;
        }
        #endregion

        #region _f4284_
        /// <summary>
        /// Returns all components (no need to lock the project when traveering)
        /// </summary>
        public List<FTComponent> _f4284_(){
            // Copies the components into a new list under SyncRoot, so the caller can iterate the
            // copy while pages change; the components themselves are shared, not cloned.
            List<FTComponent> components = new List<FTComponent>(10000);
            lock (SyncRoot){
                try{
                    if (_f4252_ != null){
                        foreach (FTCircuit circ in _f4252_){
                            foreach (FTComponent c in circ.Components){
                                components.Add(c);
                            }
                        }
                    }
                }
                catch { }
            }
            return components;
        }
        #endregion

        #region _f4285_
        /// <summary>
        /// assign new position numbers 
        /// </summary>
        public bool _f4285_(Dictionary<long, List<StaticPosNoProvider.PosNoValue>> changes, bool force_pos_no_text, bool set_undo, FTCircuit reference_undo_circ, bool set_undo_for_ref_circ)
        {
            try
            {
                // changes maps object IDs to the attribute values to write. Only pages where a
                // value really changed land in changed_circ_ids; only those are flagged and get
                // recorded undo steps.
                HashSet<long> changed_circ_ids = new HashSet<long>();
                if (changes != null && changes.Count > 0){
                
                    HashSet<FTCircuit> changed_circs = new HashSet<FTCircuit>();
                    lock (SyncRoot){
                        // These maps are built while SyncRoot is already held, which works because
                        // the lock is reentrant for the same thread.
                        Dictionary<long, FTComponent> components = GetAllComponentIDs();
                        Dictionary<long, FTLine> lines = GetAllLineIDs();

                        Dictionary<long, FTCircuit> object_circuits = GetObjectCircuits();
                        Dictionary<FTCircuit, bool> prev_changed = new Dictionary<FTCircuit, bool>();

                        foreach (KeyValuePair<long, List<StaticPosNoProvider.PosNoValue>> kvp in changes){
                            long id = kvp.Key;
                            // IDs that are on no page according to GetObjectCircuits are skipped
                            // without notice.
                            if (object_circuits.ContainsKey(id)){
                                FTCircuit circ = object_circuits[id];
                                if (!changed_circs.Contains(circ)){
                                    if (!prev_changed.ContainsKey(circ)){
                                        // The previous changed state is recorded once per page,
                                        // before the flag is set. It decides later whether ClearHighlighted
                                        // restores the page.
                                        prev_changed[circ] = circ.SetHighlighted(false);
                                        circ.SetChangedFlag();
                                    }
                                    changed_circs.Add(circ);
                                    // A backup is taken once per page, for every page except
                                    // reference_undo_circ unless set_undo_for_ref_circ is true.
                                    if (set_undo && (circ != reference_undo_circ || set_undo_for_ref_circ))
                                        circ.BackupForUndo();
                                }
                                var pos = DesignationPos.NW;
                                List<FTCircuit.AttributeDisplay> auto_displays = circ.FindCircuitAutoAttributeDisplay(this);
                                if (auto_displays != null && this.PosNoProvider != null && !string.IsNullOrEmpty(this.PosNoProvider.PosNoAttributeName)){
                                    foreach (var display in auto_displays){
                                        if (display.attrib_name == this.PosNoProvider.PosNoAttributeName){
                                            pos = display.pos;
                                            break;
                                        }
                                    }
                                }
                                List<StaticPosNoProvider.PosNoValue> list = kvp.Value;

                                // A component found in the precomputed map is used directly;
                                // otherwise FindComponent searches every page.
                                FTComponent comp = components.ContainsKey(id) ? components[id] : FindComponent(id, out FTCircuit comp_circ);
                                if (comp != null){
                                    // The component is stamped with the current _f3386_ value.
                                    // GetDependentCircs compares this stamp through master_device_id links.
                                    comp._f3388_ = SharedResources.NextGroupId;
                                    FTComponent.ComponentAttribute old_ativutes = null;
                                    FTComponent.ComponentAttribute new_ativutes = null;
                                    foreach(StaticPosNoProvider.PosNoValue pnp in list){
                                        // A null value removes the attribute. The removed
                                        // attribute is kept, so a following set in the same list
                                        // can reuse its ID and text_component.
                                        if (pnp.Value == null) {
                                            old_ativutes = comp._f3420_(pnp.Name);
                                            if (comp._f3449_(pnp.Name))
                                                changed_circ_ids.Add(circ.ID);
                                        } else {
                                            // Values are written only when value or comment
                                            // differ, so writing the same number again leaves the
                                            // page unchanged. Example: the list [("PosNo", null),
                                            // ("PosNo", "12")] removes the old attribute, then
                                            // writes "12" and gives the new attribute the old
                                            // one's ID and text component.
                                            if (comp.GetAttributeValue(pnp.Name) != pnp.Value || comp.GetAttributeComment(pnp.Name) != pnp.Comment){
                                                comp.SetAttribute(pnp.Name, pnp.Value, pnp.Comment);
                                                changed_circ_ids.Add(circ.ID);
                                            }
                                            new_ativutes = comp._f3420_(pnp.Name);
                                            if (old_ativutes != null){
                                                new_ativutes.ID = old_ativutes.ID;
                                                if (old_ativutes.text_component != null && new_ativutes != null && new_ativutes.text_component == null)
                                                {
                                                    // text_component is moved, not copied, so it stays attached
                                                    // to one attribute only.
                                                    new_ativutes.text_component = old_ativutes.text_component;
                                                    old_ativutes.text_component = null;
                                                }
                                            }
                                        }
                                    }
                                }
                                else{
                                    // Objects that are not components are looked up as lines and
                                    // get the same remove-then-set handling, but without the
                                    // _f3388_ stamp.
                                    FTLine line = lines.ContainsKey(id) ? lines[id] : FindLineById(id, out FTCircuit line_circ);
                                    if (line != null){
                                        FTComponent.ComponentAttribute old_ativutes = null;
                                        FTComponent.ComponentAttribute new_ativutes = null;
                                        foreach (StaticPosNoProvider.PosNoValue pnp in list){
                                            if (pnp.Value == null) {
                                                old_ativutes = line._f3420_(pnp.Name);
                                                if (line._f3449_(pnp.Name))
                                                    changed_circ_ids.Add(circ.ID);
                                            } else {
                                                if (line.GetAttributeValue(pnp.Name) != pnp.Value || line.GetAttributeComment(pnp.Name) != pnp.Comment){
                                                    line.SetAttribute(pnp.Name, pnp.Value, pnp.Comment);
                                                    changed_circ_ids.Add(circ.ID);
                                                }
                                                new_ativutes = line._f3420_(pnp.Name);
                                                if (old_ativutes != null){
                                                    new_ativutes.ID = old_ativutes.ID;
                                                    if (old_ativutes.text_component != null && new_ativutes != null && new_ativutes.text_component == null)
                                                    {
                                                        new_ativutes.text_component = old_ativutes.text_component;
                                                        old_ativutes.text_component = null;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    
                        // When the reference page records its step first, every later page records
                        // against its PreviousLevelTimestamp, so all steps form one undo level.
                        // Without a reference page, the first changed page takes that role.
                        FTCircuit first_undo_circ = reference_undo_circ;
                        if (set_undo_for_ref_circ && reference_undo_circ != null)
                            reference_undo_circ.RecordUndoState("~ActionRenumberPositionNumbers", true, false, -1, false, false);
                
                        foreach (FTCircuit circ in changed_circs){
                            if (changed_circ_ids.Contains(circ.ID)){
                                SetChangedFlag(circ);

                                // change the undo id for the proper circuit (position numbers may be reference)
                                if (set_undo && (circ != reference_undo_circ || set_undo_for_ref_circ)){
                                    if (first_undo_circ == null){
                                        circ.RecordUndoState("~ActionRenumberPositionNumbers", true, false, -1, false, false);
                                        first_undo_circ = circ;
                                    }
                                    else
                                        circ.RecordUndoState("~ActionRenumberPositionNumbers", true, false, first_undo_circ.PreviousLevelTimestamp, false, false);
                                }
                                // Pages that were clean before and really changed are reset
                                // through ClearHighlighted after the undo step.
                                bool was_changed = prev_changed[circ];
                                if (!was_changed)
                                    circ.ClearHighlighted();
                            }
                            else{
                                // Pages that were backed up but did not change drop their pending
                                // undo entry.
                                if (set_undo)
                                    circ.ClearPendingUndo();
                            }
                        }
                    }
                    // IsChanged is set whenever changes was non-empty, even if no value differed;
                    // the return value tells whether any page changed.
                    IsChanged = true;
                    return changed_circ_ids.Count > 0;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// assign new position numbers
        /// </summary>
        public bool _f4287_(Dictionary<long, StaticPosNoProvider.PosNoValue> posNoToAssign, FTCircuit reference_undo_circ){
            // Wraps each single value in a one-item list. Undo is recorded only when
            // reference_undo_circ is given, and never on the reference page itself, since
            // set_undo_for_ref_circ is false.
            Dictionary<long, List<StaticPosNoProvider.PosNoValue>> changes = new Dictionary<long, List<StaticPosNoProvider.PosNoValue>>();
            foreach (long id in posNoToAssign.Keys)
            {
                changes[id] = new List<StaticPosNoProvider.PosNoValue>() { posNoToAssign[id]};
            }
            bool result = _f4285_(changes, false, reference_undo_circ != null, reference_undo_circ, false);
            return result;
        }
        #endregion

        #region GetChangedIDCircuits
        /// <summary>
        /// Returns a list of IDs which changed and their circuits
        /// </summary>
        public Dictionary<long, FTCircuit> GetChangedIDCircuits(FTCircuit changed_circ)
        {
            // Collects the IDs touched on changed pages, each mapped to its page. With a null
            // changed_circ every page is scanned; otherwise only changed_circ and pages whose
            // Changed is true.
            Dictionary<long, FTCircuit> id_circuits = new Dictionary<long, FTCircuit>(10000);
            lock (SyncRoot)
            {
                try {
                    if (_f4252_ != null)
                    {
                        Dictionary<long, long> replaced_ids = new Dictionary<long, long>();
                        List<FTConnector> track_conns = new List<FTConnector>();
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (changed_circ == null || changed_circ == circ || circ.Changed)
                            {
                                foreach (FTComponent comp in circ.Components)
                                {
                                    // For each changed component the component, its attributes,
                                    // its connectors, and their lines with those lines' attributes
                                    // are added.
                                    if (comp.changed)
                                    {
                                        id_circuits[comp.ID] = circ;
                                        if (replaced_ids.ContainsKey(comp.ID))
                                        {
                                            id_circuits[replaced_ids[comp.ID]] = circ;
                                        }
                                        foreach (FTComponent.ComponentAttribute attr in comp._f344f_)
                                        {
                                            id_circuits[attr.ID] = circ;
                                        }
                                        FTConnector[] connectors = comp.GetAllConnectors(track_conns);
                                        foreach (FTConnector con in connectors)
                                        {
                                            id_circuits[con.ID] = circ;
                                            if (con.line != null)
                                            {
                                                id_circuits[con.line.ID] = circ;
                                                foreach (FTComponent.ComponentAttribute attr in con.line._f344f_)
                                                {
                                                    id_circuits[attr.ID] = circ;
                                                }
                                            }
                                        }
                                    }
                                }
                                // deleted_ids are added as well, so references to removed objects
                                // still lead to the page they were removed from.
                                foreach (long layer_lock_id in circ.Components.deleted_ids)
                                {
                                    id_circuits[layer_lock_id] = circ;
                                }
                            }
                        }
                    }
                } catch{}
            }
            return id_circuits;
        }
        #endregion

        #region Changed
        public bool Changed()
        {
            // True when any page reports Changed; the walk runs under SyncRoot.
            lock (SyncRoot)
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ.Changed)
                                return true;
                        }
                    }
                }
                catch { }
            }
            return false;
        }
        #endregion

        #region SetChangedFlag
        public void SetChangedFlag(FTCircuit changed_circ)
        {
            if (_f4252_ != null)
            {
                if (changed_circ != null)
                {
                    // Only pages that depend on the changed page are flagged. deleted_ids is cleared
                    // on every page either way, but only when the dependency map is not null.
                    Dictionary<long, bool> dependent = GetDependentCircs(changed_circ);

                    if (dependent != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (dependent.ContainsKey(circ.ID))
                                circ.SetChangedFlag();
                            circ.Components.deleted_ids.Clear();
                        }
                    }
                }
                else
                    _f4252_.SetChangedFlag();
            }
        }
        #endregion

        #region GetDependentCircs
        public Dictionary<long, bool> GetDependentCircs(FTCircuit changed_circ)
        {
            // Builds the set of page IDs that must be flagged after changed_circ changed. Pages
            // become dependent through coil matrix groups, dialog text boxes linking changed IDs,
            // cable designations of changed components, tables and terminal strips reachable
            // through _f428a_, master_device_id links and _f3388_ stamps.
            Dictionary<long, bool> dependent = new Dictionary<long, bool>();
            lock (SyncRoot)
            {
                try
                {
                    if (_f4252_ != null)
                    {
                        // changed_ids is extended below with matrix components, so every later
                        // check treats them as changed too.
                        Dictionary<long, FTCircuit> changed_ids = GetChangedIDCircuits(changed_circ);
                        Dictionary<string, long> changed_cables = new Dictionary<string, long>();
                        Dictionary<long, long> ref_change_info = new Dictionary<long, long>();
                        foreach (FTCircuit circ in _f4252_)
                        {
                            foreach (FTComponent comp in circ.Components)
                            {
                                if (comp.changed && comp.master_device_id > 0)
                                {
                                    // Maps each changed component's master_device_id target to its _f3388_
                                    // stamp. Pages that hold the target component are compared
                                    // against it below.
                                    ref_change_info[comp.master_device_id] = comp._f3388_;
                                }
                                if (comp.changed && comp.Cable != null && !string.IsNullOrEmpty(comp.Cable._f390c_))
                                {
                                    // Maps the cable designation of each changed component to that
                                    // component's ID; a cable page with the same designation
                                    // becomes dependent below.
                                    changed_cables[comp.Cable._f390c_] = comp.ID;
                                }
                            }
                        }
                        // COIL MATRIX
                        // collect all matrix ids and set the main circuit as changed
                        Dictionary<string, List<long>> matrix_id_dp_list = new Dictionary<string, List<long>>();
                        foreach (FTCircuit circ in _f4252_)
                        {
                            foreach (FTComponent comp in circ.Components)
                            {
                                if (comp.is_circuit_terminal)
                                {
                                    // Every component with is_circuit_terminal and a non-empty _f3eee_ comment
                                    // is added to changed_ids. The group check below therefore
                                    // marks every page holding such a component as dependent.
                                    string id = comp.GetAttributeComment(FTConst.PotentialTarget);
                                    if (!string.IsNullOrEmpty(id))
                                    {
                                        if (!matrix_id_dp_list.ContainsKey(id))
                                            matrix_id_dp_list.Add(id, new List<long>(1));
                                        List<long> list = matrix_id_dp_list[id];
                                        list.Add(comp.ID);
                                        changed_ids[comp.ID] = circ;
                                    }
                                }
                            }
                        }
                        // set to changed
                        foreach (string key in matrix_id_dp_list.Keys)
                        {
                            // Every page holding a member of a group is marked dependent; the
                            // outer loop repeats the same inner work once per member.
                            foreach (long outer_id in matrix_id_dp_list[key])
                            {
                                foreach (long matrix_comp_id in matrix_id_dp_list[key])
                                {
                                    if (changed_ids.ContainsKey(matrix_comp_id))
                                    {
                                        FTCircuit matrix_circ = changed_ids[matrix_comp_id];
                                        if (matrix_circ != null && !dependent.ContainsKey(matrix_circ.ID))
                                            dependent[matrix_circ.ID] = true;
                                    }
                                }
                            }
                        }
                        // Dialog text boxes: a page not yet dependent becomes dependent when one
                        // of its dialog text elements links to any changed ID, and its scan stops
                        // at the first hit.
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (!dependent.ContainsKey(circ.ID))
                            {
                                bool has_changed_component = false;
                                foreach (FTComponent comp in circ.Components)
                                {
                                    if (comp.ObjType == FTObject.ObjectType.Text)
                                    {
                                        if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsDialogElement)
                                        {
                                            if (comp.GraphProps.text_box.attributeIds != null)
                                            {
                                                foreach (long link_id in comp.GraphProps.text_box.attributeIds)
                                                {
                                                    if (changed_ids.ContainsKey(link_id))
                                                    {
                                                        dependent[circ.ID] = true;
                                                        has_changed_component = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (has_changed_component)
                                        break;
                                }
                            }
                        }

                        // Check connection/cable tables
                        Dictionary<long, List<long>> comp_cable_list = new Dictionary<long, List<long>>();
                        // comp_cable_list maps table, cable, terminal strip and link components to
                        // the IDs they point at; cable_wire_comp_map maps each table cable ID back
                        // to the table component. Together they let _f428a_ follow chains of
                        // references.
                        Dictionary<long, long> cable_wire_comp_map = new Dictionary<long, long>();
                        foreach (FTCircuit c in _f4252_)
                        {
                            foreach (FTComponent comp in c.Components)
                            {
                                if (comp.ObjType == FTObject.ObjectType._e160_)
                                {
                                    if (comp._e160_ != null && comp._e160_.cables != null)
                                    {
                                        if (!comp_cable_list.ContainsKey(comp.ID))
                                            comp_cable_list[comp.ID] = new List<long>(comp._e160_.cables.Count);
                                        List<long> list = comp_cable_list[comp.ID];
                                        foreach (FTComponent.CableLinks.CableLink table_cable in comp._e160_.cables)
                                        {
                                            if (table_cable._fd30_ > 0)
                                            {
                                                list.Add(table_cable._fd30_);
                                                cable_wire_comp_map[table_cable._fd30_] = comp.ID;
                                            }
                                        }
                                    }
                                }
                                else if (comp.ObjType == FTObject.ObjectType.Cable)
                                {
                                    if(comp.Cable != null)
                                    {
                                        if (!string.IsNullOrEmpty(comp.Cable._f390c_) && changed_cables.ContainsKey(comp.Cable._f390c_))
                                        {
                                            dependent[c.ID] = true;
                                        }
                                        if (!comp_cable_list.ContainsKey(comp.ID))
                                            comp_cable_list[comp.ID] = new List<long>(comp.Cable.wires.Count);
                                        List<long> list = comp_cable_list[comp.ID];
                                        if (comp.Cable.wires != null)
                                        {
                                            foreach (FTComponent.WireGroup.WireGroupEntry wire in comp.Cable.wires)
                                            {
                                                if (wire._f3906_ > 0)
                                                {
                                                    list.Add(wire._f3906_);
                                                }
                                                if (wire._f3905_ > 0)
                                                {
                                                    list.Add(wire._f3905_);
                                                }
                                            }
                                        }
                                        if (comp.Cable.main_wire != null)
                                        {
                                            if (comp.Cable.main_wire._f3906_ > 0)
                                            {
                                                list.Add(comp.Cable.main_wire._f3906_);
                                            }
                                            if (comp.Cable.main_wire._f3905_ > 0)
                                            {
                                                list.Add(comp.Cable.main_wire._f3905_);
                                            }
                                        }
                                    }
                                } 
                                else if (comp.ObjType == FTObject.ObjectType.TerminalStrip)
                                {
                                    if (comp.TerminalStrip != null && comp.TerminalStrip.terminals != null)
                                    {
                                        if (!comp_cable_list.ContainsKey(comp.ID))
                                            comp_cable_list[comp.ID] = new List<long>(comp.TerminalStrip.terminals.Length);
                                        List<long> list = comp_cable_list[comp.ID];
                                        foreach (FTComponent.Symbol.Terminal terminal in comp.TerminalStrip.terminals)
                                        {
                                            if (terminal.terminal_id > 0)
                                            {
                                                list.Add(terminal.terminal_id);
                                            }
                                        }
                                    }
                                }
                                else if (comp.ObjType == FTObject.ObjectType._e15a_)
                                {
                                    if(comp.connlink != null)
                                    {
                                        if (comp.connlink.destination.object_id > 0 || comp.connlink.source.object_id > 0)
                                        {
                                            if (!comp_cable_list.ContainsKey(comp.ID))
                                                comp_cable_list[comp.ID] = new List<long>(2);
                                            List<long> list = comp_cable_list[comp.ID];
                                            if (comp.connlink.destination.object_id > 0)
                                            {
                                                list.Add(comp.connlink.destination.object_id);
                                            }
                                            if (comp.connlink.source.object_id > 0)
                                            {
                                                list.Add(comp.connlink.source.object_id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Table check: only pages not yet dependent are scanned. A table depends
                        // on the changed set through its cable map source or its terminal diagram
                        // reference, followed by _f428a_ up to ten levels deep. A table with a
                        // connection, cable or _f35ae_ list marks its page dependent whichever
                        // branch of its selection test is taken.
                        foreach (FTCircuit c in _f4252_)
                        {
                            if (!dependent.ContainsKey(c.ID))
                            {
                                foreach (FTComponent comp in c.Components)
                                {
                                    if (comp.ObjType == FTObject.ObjectType.Table)
                                    {
                                        if (comp.GraphProps.text_box != null)
                                        {
                                            if (comp.GraphProps.text_box.CableMap != null)
                                            {
                                                long ref_id = comp.GraphProps.text_box.CableMap.source_id;
                                                if (_f428a_(changed_ids, comp_cable_list, ref_id, 0))
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                            }
                                            if (comp.GraphProps.text_box.TerminalAssignmentDiagram != null)
                                            {
                                                long ref_id = comp.GraphProps.text_box.TerminalAssignmentDiagram.reference_id;
                                                if (_f428a_(changed_ids, comp_cable_list, ref_id, 0))
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                            }
                                            else if (comp.GraphProps.text_box.ConnectionList != null)
                                            {
                                                if(comp.GraphProps.text_box.ConnectionList.covered_circuits.selection == 0 && c.ID == changed_circ.ID)
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                                else if (comp.GraphProps.text_box.ConnectionList.covered_circuits.selection == FTCircuit.FlexListAttribs.CircuitSelection.user_select && comp.GraphProps.text_box.ConnectionList.covered_circuits.ContainsCircuit(changed_circ, this))
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                            }
                                            else if (comp.GraphProps.text_box.CableList != null)
                                            {
                                                if (comp.GraphProps.text_box.CableList.covered_circuits.selection == 0 && c.ID == changed_circ.ID)
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                                else if (comp.GraphProps.text_box.CableList.covered_circuits.selection == FTCircuit.FlexListAttribs.CircuitSelection.user_select && comp.GraphProps.text_box.CableList.covered_circuits.ContainsCircuit(changed_circ, this))
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }

                                            }
                                            else if (comp.GraphProps.text_box._f35ae_ != null)
                                            {
                                                if (comp.GraphProps.text_box._f35ae_.flexList.selection == 0 && c.ID == changed_circ.ID)
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                                else if (comp.GraphProps.text_box._f35ae_.flexList.selection == FTCircuit.FlexListAttribs.CircuitSelection.user_select && comp.GraphProps.text_box._f35ae_.flexList.ContainsCircuit(changed_circ, this))
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }

                                            }
                                        }
                                    }
                                    // check MultiCircuit
                                    try
                                    {
                                        // Multi-circuit check: the page is dependent when this
                                        // component is a table cable target whose table changed.
                                        // For terminal strips and _e160_ components, the page is
                                        // marked as soon as one of their own listed IDs is
                                        // positive and present in their list. A failure skips only
                                        // these checks for the component.
                                        if (cable_wire_comp_map.ContainsKey(comp.ID) && changed_ids.ContainsKey(cable_wire_comp_map[comp.ID]))
                                        {
                                            dependent[c.ID] = true;
                                        }
                                        // TerminalStrip
                                        if (comp.ObjType == FTObject.ObjectType.TerminalStrip && comp.TerminalStrip != null)
                                        {
                                            if (comp_cable_list.ContainsKey(comp.ID))
                                            {
                                                foreach (FTComponent.Symbol.Terminal term in comp.TerminalStrip.terminals)
                                                {
                                                    if (term.terminal_id > 0 && comp_cable_list[comp.ID].Contains(term.terminal_id))
                                                    {
                                                        dependent[c.ID] = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        if (comp.ObjType == FTObject.ObjectType._e160_ && comp._e160_ != null)
                                        {
                                            foreach (FTComponent.CableLinks.CableLink cable in comp._e160_.cables)
                                            {
                                                if (cable._fd30_ > 0 && comp_cable_list[comp.ID].Contains(cable._fd30_))
                                                {
                                                    dependent[c.ID] = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    catch { }

                                    // The page depends on a changed target of master_device_id.
                                    if (comp.master_device_id > 0) {
                                    
                                        if (changed_ids.ContainsKey(comp.master_device_id)) {
                                            dependent[c.ID] = true;
                                        }
                                    }

                                    // check change att info 
                                    if (ref_change_info.ContainsKey(comp.ID) && ref_change_info[comp.ID] > comp._f3388_){
                                        dependent[c.ID] = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            return dependent;
        }

        /// <summary>
        /// True when _f2fbf_, or any ID reached from it through comp_deps, is in _f2387_. Recursion
        /// gives up past depth 10, so cycles and very long chains end with false after eleven
        /// levels instead of looping.
        /// </summary>
        private static bool _f428a_(Dictionary<long, FTCircuit> _f2387_, Dictionary<long, List<long>> comp_deps, long _f2fbf_, int depth)
        {
            try
            {
                if (depth > 10)
                    return false;
                if (_f2387_.ContainsKey(_f2fbf_))
                    return true;
                else if (comp_deps.ContainsKey(_f2fbf_))
                {
                    foreach (long dep_id in comp_deps[_f2fbf_])
                    {
                        if (_f2387_.ContainsKey(dep_id))
                            return true;
                        else if (comp_deps.ContainsKey(dep_id))
                        {
                            if (_f428a_(_f2387_, comp_deps, dep_id, depth + 1))
                                return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }
        #endregion

        #region FindComponent
        /// <summary>
        /// Find a component in all circuits
        /// </summary>
        public FTComponent FindComponent(long id, out FTCircuit ref_circ)
        {
            // Returns the first match in tree order with its page; not found or any exception
            // gives null for both.
            try
            {
                if (_f4252_ != null)
                {
                    foreach (FTCircuit circ in _f4252_)
                    {
                        FTComponent comp = circ.FindComponent(id);
                        if (comp != null)
                        {
                            ref_circ = circ;
                            return comp;
                        }
                    }
                }
            }
            catch { }
            ref_circ = null;
            return null;
        }

        /// <summary>
        /// Searches for a component by name in all circuits
        /// </summary>
        public FTComponent FindComponent(string _f9c2_, out FTCircuit ref_circ)
        {
            // Same search by name; only trailing tab characters are removed before the page
            // search, and a null name ends in the catch with null.
            try
            {
                if (_f4252_ != null)
                {
                    // remove tab key
                    _f9c2_ = _f9c2_.TrimEnd(new char[] { '\t' });
                    foreach (FTCircuit circ in _f4252_)
                    {
                        FTComponent comp = circ.FindComponent(_f9c2_);
                        if (comp != null)
                        {
                            ref_circ = circ;
                            return comp;
                        }
                    }
                }
            }
            catch { }
            ref_circ = null;
            return null;
        }
        #endregion

        #region FindLineById
        public FTLine FindLineById(long id, out FTCircuit ref_circ)
        {
            // No try/catch here, unlike FindComponent, so an exception while walking reaches the
            // caller.
            if (_f4252_ != null)
            {
                foreach (FTCircuit circ in _f4252_)
                {
                    FTLine line = circ.FindLineById(id);
                    if (line != null)
                    {
                        ref_circ = circ;
                        return line;
                    }
                }
            }
            ref_circ = null;
            return null;
        }
        #endregion
        #region _f2f2d_
        public FTComponent _f2f2d_(long _fd30_, out FTCircuit ref_circ)
        {
            // First page whose _f2f2d_ finds the object wins; there is no try/catch.
            if (_f4252_ != null)
            {
                foreach (FTCircuit circ in _f4252_)
                {
                    FTComponent comp = circ._f2f2d_(_fd30_);
                    if (comp != null)
                    {
                        ref_circ = circ;
                        return comp;
                    }
                }
            }
            ref_circ = null;
            return null;
        }
        #endregion

        #region _f1f89_
        public FTComponent _f1f89_(string designation, out FTCircuit ref_circ)
        {
            if (_f4252_ != null)
            {
                // First page whose _f1f89_ finds the designation, with this project passed in,
                // wins.
                foreach (FTCircuit circ in _f4252_)
                {
                    FTComponent comp = circ._f1f89_(designation, this);
                    if (comp != null)
                    {
                        ref_circ = circ;
                        return comp;
                    }
                }
            }
            ref_circ = null;
            return null;
        }
        #endregion

        #region GetTerminalStripDesignations
        /// <summary>
        /// Returns all designations of all TerminalStrips in all circuits.
        /// Empty if none found or project has no circuits at all.
        /// </summary>
        public Dictionary<string, bool> GetTerminalStripDesignations()
        {
            // Keys are the designations of every component the tree's _f2fed_ returns, plus the
            // cm_id of each blueprint object, so both names count as taken. Values are always
            // true, so the dictionary serves as a set. A null designation throws and leaves the
            // entries collected so far.
            Dictionary<string, bool> str_designation_index = new Dictionary<string, bool>();
            try
            {
                FTComponent[] comp_list = null;
                if (_f4252_ != null)
                    comp_list = _f4252_._f2fed_();
                if(comp_list != null && comp_list.Length > 0)
                {
                    foreach(FTComponent comp in comp_list)
                    {
                        str_designation_index[comp.designation] = true;
                        if (comp._f340c_.blueprint_object)
                            str_designation_index[comp._f340c_.cm_id] = true;
                    }
                }
            }
            catch { }
            return str_designation_index;
        }
        #endregion

        #region GetCableBundleDesignations
        /// <summary>
        /// Returns all designations of all cable bundles in the whole project.
        /// Empty if none exist yet.
        /// </summary>
        public Dictionary<string, bool> GetCableBundleDesignations()
        {
            // Same as GetTerminalStripDesignations, but over the components returned by the tree's
            // _f2fef_.
            Dictionary<string, bool> str_designation_index = new Dictionary<string, bool>();
            try {
                FTComponent[] comp_list = null;
                if (_f4252_ != null)
                    comp_list = _f4252_._f2fef_();
                if (comp_list != null && comp_list.Length > 0)
                {
                    foreach (FTComponent comp in comp_list)
                    {
                        str_designation_index[comp.designation] = true;
                        if (comp._f340c_.blueprint_object)
                            str_designation_index[comp._f340c_.cm_id] = true;
                    }
                }
            }
            catch { }
            return str_designation_index;
        }
        #endregion

        #region _f2f2e_
        public FTComponent _f2f2e_(long _fd30_, out FTCircuit ref_circ)
        {
            // First page whose _f2f2e_ finds the object wins; there is no try/catch.
            if (_f4252_ != null)
            {
                foreach (FTCircuit circ in _f4252_)
                {
                    FTComponent comp = circ._f2f2e_(_fd30_);
                    if (comp != null)
                    {
                        ref_circ = circ;
                        return comp;
                    }
                }
            }
            ref_circ = null;
            return null;
        }
        #endregion

        #region _f1f8a_
        public FTComponent _f1f8a_(string designation, out FTCircuit ref_circ)
        {
            ref_circ = null;
            try
            {
                // A null designation returns null at once; otherwise the first page whose _f1f8a_
                // finds it wins.
                if (designation == null)
                    return null;
                if (_f4252_ != null)
                {
                    foreach (FTCircuit circ in _f4252_)
                    {
                        FTComponent comp = circ._f1f8a_(designation, this);
                        if (comp != null)
                        {
                            ref_circ = circ;
                            return comp;
                        }
                    }
                }
            }
            catch { }
            return null;
        }
        #endregion

        #region _f1f8b_
        public FTComponent[] _f1f8b_(string designation, out FTCircuit ref_circ)
        {
            ref_circ = null;
            try
            {
                // Collects matches from every page, and ref_circ is the first page with a match.
                // Returns an empty array when nothing matches, but null after an exception.
                List<FTComponent> comps = new List<FTComponent>();
                if (_f4252_ != null)
                {
                    foreach (FTCircuit circ in _f4252_)
                    {
                        FTComponent[] circ_comps = circ._f1f8b_(designation);
                        if (circ_comps != null && circ_comps.Length > 0)
                        {
                            if (ref_circ == null)
                                ref_circ = circ;
                            comps.AddRange(circ_comps);
                        }
                    }
                }
                return comps.ToArray();
            }
            catch { return null; }
        }
        #endregion

        #region _f2f34_
        /// <summary>
        /// First page whose _f2f34_ finds the ID wins; there is no try/catch.
        /// </summary>
        public FTObject _f2f34_(long id, out FTCircuit ref_circ){
            if (_f4252_ != null){
                foreach (FTCircuit circ in _f4252_){
                    FTObject obj = circ._f2f34_(id);
                    if (obj != null){
                        ref_circ = circ;
                        return obj;
                    }
                }
            }
            ref_circ = null;
            return null;
        }
        #endregion

        #region _f156b_
        /// <summary>
        /// Find a component atribue in all circuits
        /// </summary>
        public FTComponent.ComponentAttribute _f156b_(long id, out FTObject ref_obj, out FTCircuit ref_circ){
            // ref_obj is filled by each page's search and reset to null only when no page matches.
            if (_f4252_ != null){
                foreach (FTCircuit circ in _f4252_){
                    FTComponent.ComponentAttribute attrib = circ._f156b_(id, out ref_obj);
                    if (attrib != null){
                        ref_circ = circ;
                        return attrib;
                    }
                }
            }
            ref_obj = null;
            ref_circ = null;
            return null;
        }
        #endregion
        #region _f2f33_
        public FTConnector[] _f2f33_(long id, out FTCircuit ref_circ){
            ref_circ = null;
            try {
                if (_f4252_ != null){
                    // Gathers connectors from every page; ref_circ ends as the last page that
                    // returned a non-null array. Null when nothing was gathered.
                    List<FTConnector> conns = new List<FTConnector>();
                    foreach (FTCircuit circ in _f4252_){
                        FTConnector[] con_arr = circ._f2f33_(id);
                        if (con_arr != null){
                            conns.AddRange(con_arr);
                            ref_circ = circ;
                        }
                    }
                    return conns.Count > 0 ? conns.ToArray() : null;
                }
            } catch{}
            return null;
        }
        #endregion
        #region _ff33_
        /// <summary>
        /// First connector with the ID in tree order; the page is not reported by this overload.
        /// </summary>
        public FTConnector _ff33_(long id){
            if (_f4252_ != null){
                foreach (FTCircuit circ in _f4252_){
                    FTConnector con = circ._ff33_(id);
                    if (con != null){
                        return con;
                    }
                }
            }
            return null;
        }

        public FTConnector _ff33_(long id, out FTCircuit ref_circ)
        {
            if (_f4252_ != null)
            {
                foreach (FTCircuit circ in _f4252_)
                {
                    FTConnector con = circ._ff33_(id);
                    if (con != null)
                    {
                        ref_circ = circ;
                        return con;
                    }
                }
            }
            ref_circ = null;
            return null;
        }
        #endregion
        #region _f2f31_
        public FTComponent[] _f2f31_(long id, out FTCircuit ref_circ){
            ref_circ = null;
            try {
                if (_f4252_ != null){
                    // Same gathering as _f2f33_, but for components; ref_circ is the last page
                    // that returned a non-null array.
                    List<FTComponent> comps = new List<FTComponent>();
                    foreach (FTCircuit circ in _f4252_){
                        FTComponent[] comp_arr = circ._f2f31_(id);
                        if (comp_arr != null){
                            comps.AddRange(comp_arr);
                            ref_circ = circ;
                        }
                    }
                    return comps.Count > 0 ? comps.ToArray() : null;
                }
            } catch{}
            return null;
        }
        #endregion
        #region GetPositionSensorLabels
        public List<string> GetPositionSensorLabels()
        {
            try
            {
                // Null without a tree or after an exception, otherwise a list that may be empty;
                // labels from different pages are not deduplicated.
                if (_f4252_ != null)
                {
                    List<string> list = new List<string>();
                    foreach (FTCircuit circ in _f4252_)
                    {
                        List<string> labels = circ.GetPositionSensorLabels();
                        if (labels != null)
                        {
                            list.AddRange(labels);
                        }
                    }
                    return list;
                }
            }
            catch { }
            return null;
        }
        #endregion

        #region GetAllCircuits
        /// <summary>
        /// Returns all circuits in the project
        /// </summary>
        public FTCircuit[] GetAllCircuits()
        {
            // A snapshot array in tree order, taken without a lock; an empty array, never null,
            // when there is no tree.
            if (_f4252_ != null)
            {
                List<FTCircuit> circ_list = new List<FTCircuit>();
                foreach (FTCircuit circ in _f4252_)
                {
                    circ_list.Add(circ);
                }
                return circ_list.ToArray();
            }
            else
                return new FTCircuit[0];
        }
        #endregion
        #region _f326b_
        public HashSet<long> _f326b_()
        {
            // Each page adds its IDs into the same set, so IDs shared by several pages appear
            // once.
            HashSet<long> id_list = new HashSet<long>();
            try
            {
                if (_f4252_ != null)
                {
                    foreach (FTCircuit circ in _f4252_)
                    {
                        circ._f326c_(id_list);
                    }
                }
            }
            catch { }
            return id_list;
        }
        #endregion
        #region _f428d_
        /// <summary>
        /// Returns all regular circuits in the project, optionally skipping empty ones
        /// </summary>
        public FTCircuit[] _f428d_(bool skip_empty = true)
        {
            // _f4268_ calls this with skip_empty false to find the folder of the first regular
            // page.
            if (_f4252_ != null)
            {
                List<FTCircuit> circ_list = new List<FTCircuit>();
                foreach (FTCircuit circ in _f4252_)
                {
                    // Excludes IsVirtualObjects and _f2d04_ pages. Empty pages are dropped unless
                    // skip_empty is false.
                    if (!circ.IsVirtualObjects && !circ._f2d04_ && (!skip_empty || circ.Components.Count > 0))
                        circ_list.Add(circ);
                }
                return circ_list.ToArray();
            }
            else
                return new FTCircuit[0];
        }
        #endregion

        #region _f424f_
        public FTCircuit[] _f424f_()
        {
            // Forwarded to the tree; an empty array without one.
            if (_f4252_ != null)
                return _f4252_._f424f_();
            else
                return new FTCircuit[0];
        }
        #endregion
        #region _f428e_
        public FTCircuit[] _f428e_()
        {
            try
            {
                // The tree's pages followed by those from _f424f_, with no duplicate check; a
                // failure gives an empty array.
                List<FTCircuit> list = new List<FTCircuit>(GetAllCircuits());
                list.AddRange(_f424f_());
                return list.ToArray();
            }
            catch
            { }
            return new FTCircuit[0];
        }
        #endregion

        #region _f4290_
        /// <summary>
        /// Returns all circuit file names
        /// </summary>
        public string[] _f4290_()
        {
            // Null, not an empty array, when there is no tree; a page with a null file name
            // contributes null.
            if (_f4252_ != null)
            {
                List<string> circ_list = new List<string>();
                foreach (FTCircuit circ in _f4252_)
                {
                    circ_list.Add(circ.file_name);
                }
                return circ_list.ToArray();
            }
            else
                return null;
        }
        #endregion

        #region _f4291_
        public FTCircuit _f4291_(long id){
            // First page with the given ID in tree order, or null.
            if (_f4252_ != null)
            {
                foreach (FTCircuit circ in _f4252_)
                {
                    if (circ.ID == id)
                        return circ;
                }
            }
            return null;
        }

        public FTCircuit _f4291_(string file_name)
        {
            try
            {
                if (_f4252_ != null)
                {
                    foreach (FTCircuit circ in _f4252_)
                    {
                        // Compared with ToUpper in the current culture; pages without a file name
                        // are skipped, and a null argument ends in the catch with null.
                        if (!string.IsNullOrEmpty(circ.file_name) && circ.file_name.ToUpper() == file_name.ToUpper())
                            return circ;
                    }
                }
            } catch { }
            return null;
        }
        #endregion

        #region _f424d_
        public bool _f424d_(FTCircuit circ){
            // Forwarded to the tree; false without one.
            if (_f4252_ != null)
                return _f4252_._f424d_(circ);
            else
                return false;
        }
        #endregion
        #region _f424e_
        public bool _f424e_(FTCircuit circ){
            // Forwarded to the tree; false without one.
            if (_f4252_ != null)
                return _f4252_._f424e_(circ);
            else
                return false;
        }
        #endregion

        #region _f4292_
        public FTCircuit _f4292_(bool create)
        {
            try
            {
                // Returns the existing IsVirtualObjects page, or creates one only when asked and the
                // ObjectBrowser feature is on. The new file name is "0_" + description + ".circ".
                if (SharedResources.IsFeatureEnabled(SharedResources.Features.ObjectBrowser))
                {
                    if (_f4252_ != null)
                    {
                        foreach (FTCircuit circ in _f4252_)
                        {
                            if (circ.IsVirtualObjects)
                                return circ;
                        }
                    }
                    if (create)
                    {
                        // Creation runs under SyncRoot. The page gets an empty circuit number and
                        // a null _f1260_, and it is returned only when _f4247_ added it; otherwise
                        // the method ends with null.
                        lock (SyncRoot)
                        {
                            FTCircuit circ = new FTCircuit((FTKB)null);
                            circ.description = FTConst.VirtualObjects;
                            circ.file_name = "0_" + circ.description + ".circ";
                            circ.circuit_number = "";
                            circ._f1260_ = null;
                            if (_f4247_(circ))
                                return circ;
                        }
                    }
                }
            }
            catch { }
            return null;
        }
        #endregion

        #region _f4293_
        public FTCircuit _f4293_(string _fa79_)
        {
            if (_f4252_ != null)
            {
                foreach (FTCircuit circ in _f4252_)
                {
                    // Exact, case-sensitive match on circuit_number; _f4268_ takes a null result
                    // as proof that a new label is free.
                    if (circ.circuit_number == _fa79_)
                        return circ;
                }
            }
            return null;
        }
        #endregion

        #region _f4294_
        /// <summary>
        /// Highest circuit_number that parses as an int over regular pages, skipping _f2d04_ and
        /// IsVirtualObjects pages. Labels such as "12a" are ignored, and 0 is returned when none
        /// parse.
        /// </summary>
        public int _f4294_(){
            int page_nr = 0;
            try{
                if (_f4252_ != null){
                    foreach (FTCircuit circ in _f4252_){
                        if (circ._f2d04_ || circ.IsVirtualObjects)
                            continue;
                        if (!string.IsNullOrEmpty(circ.circuit_number)){
                            int nr;
                            if (int.TryParse(circ.circuit_number, out nr)){
                                if (nr > page_nr)
                                    page_nr = nr;
                            }
                        }
                    }
                }
            } catch{}
            return page_nr;
        }
        #endregion

        #region _f420c_
        public FTTreeNode _f420c_(long id)
        {
            if (_f4252_ != null)
            {
                // Forwarded to the tree; null without one.
                return _f4252_._f420c_(id);
            }
            return null;
        }
        #endregion

        #region _f420e_
        public FTTreeNode _f420e_(FTCircuit circ)
        {
            if (_f4252_ != null)
            {
                // Forwarded to the tree; null without one.
                return _f4252_._f420e_(circ);
            }
            return null;
        }
        #endregion

        #region _f4295_
        public bool _f4295_(FileSystemEventArgs e, FTKB ft_KB)
        {
            if (_f4252_ == null)
                return false;
            // Applies a file-watcher event to the tree. The flags are tested in the order Changed,
            // Deleted, Created, so an event carrying several flags is handled by the first that
            // matches.
            bool changed = false;
            string dir = Path.GetDirectoryName(e.FullPath);
            if ((e.ChangeType & WatcherChangeTypes.Changed) != 0)
            {
                // A changed file is reloaded from disk only while it still exists.
                if (File.Exists(e.FullPath))
                    changed = _f184e_(e.FullPath, ft_KB);
            }
            else if ((e.ChangeType & WatcherChangeTypes.Deleted) != 0)
            {
                // A deleted path first removes a matching page; if none matches, the folder found
                // for the path is removed from its parent's list.
                changed = _f4283_(e.FullPath);
                if (!changed)
                {
                    FTTreeNode node = _f4252_._f424c_(e.FullPath, file_name);
                    if (node != null)
                    {
                        changed = node.Parent.TreeNodes.Remove(node);
                    }
                }
            }
            else if ((e.ChangeType & WatcherChangeTypes.Created) != 0)
            {
                // A created file is added to the folder found for its directory, and only with a
                // project file name; a created directory just sets _f2db8_.
                if (File.Exists(e.FullPath) && file_name != null)
                {
                    FTTreeNode node = _f4252_._f424c_(dir, file_name);
                    if (node != null)
                    {
                        changed = node._f4247_(e.FullPath, ft_KB, (XMLInOut.AskForPasswordDelegate)null, (XMLInOut.ShowValidationMessagesDelegate)null) != null;
                    }
                }
                else if (Directory.Exists(e.FullPath) && file_name != null)
                {
                    _f2db8_ = true;
                }
            }
            return changed;
        }

        public bool _f4295_(string old_full_path, string new_full_path, FTKB ft_KB)
        {
            if (_f4252_ == null)
                return false;
            bool changed = false;
            string dir = Path.GetDirectoryName(new_full_path);

            // Rename: when the new file exists, the page with the old path is replaced by one read
            // from the new path. If nothing was replaced, _f2db8_ is set instead.
            if (File.Exists(new_full_path))
            {
                changed = _f184e_(old_full_path, new_full_path, ft_KB);
            }
            if (!changed)
                _f2db8_ = true;
            return changed;
        }
        #endregion

        #region _f4297_
        private void _f4297_(FTTreeNode node, FTCircuit.ComponentList<FTComponent> components, PageDivisionData pd, LayoutData fd){
            // Walks a folder and, recursively, only child folders with is_inherited set. Each
            // inherited page gets the drawing frame components.
            try{
                if (node.Circuits != null){
                    foreach (FTCircuit circ in node.Circuits){
                        if (circ._f2e2d_.is_inherited){
                            // reset circuit drawing and upate listsw  for 1x or 2x drawings
                            RectangleD fd_rect = circ.SetDrawingFrameComponents(components, fd.layout_options);

                            // update page divison if it has already been changed
                            if(pd != null && !FTCompare.PageDivisionEqual(pd, new PageDivisionData()))
                            {
                                if (circ.PageDivision.Mode == PageDivisionData.DivisionMode.Automatic) {
                                    circ._f2eb7_(pd, fd, -fd_rect.Left, -fd_rect.Top);
                                } else
                                    circ._f2e34_ = true;
                            }
                        }
                    }
                }
                if (node.TreeNodes != null){
                    foreach (FTTreeNode node2 in node.TreeNodes){
                        if (node2._f2e2d_.is_inherited)
                            _f4297_(node2, components, pd, fd);
                    }
                }
            }
            catch{}
        }
        #endregion

        #region _f4298_
        private void _f4298_(FTTreeNode node){
            // Same inherited walk as the other overload, but calls _f2ea0_(0) on the pages; there
            // is no try/catch.
            if (node.Circuits != null){
                foreach (FTCircuit circ in node.Circuits){
                    if (circ._f2e2d_.is_inherited){
                        circ._f2ea0_(0);
                    }
                }
            }
            if (node.TreeNodes != null){
                foreach (FTTreeNode node2 in node.TreeNodes){
                    if (node2._f2e2d_.is_inherited)
                        _f4298_(node2);
                }
            }
        }
        #endregion
        #region _f4297_
        public void _f4297_(FTTreeNode node, FTKB _f12fb_)
        {
            try
            {
                FTCircuit circ = null;
                string circ_file = node._f2e2d_.file_name;
                // Loads the page named in node._f2e2d_.file_name relative to the project
                // directory, and builds a page from that path when loading fails.
                circ = _f4299_(circ_file, _f12fb_, Path.GetDirectoryName(file_name));

                if (circ == null)
                    circ = new FTCircuit(circ_file, _f12fb_);

                // A page with components is applied to the subtree; a null or empty file name
                // resets the subtree through _f4298_; a named file giving an empty page changes
                // nothing.
                if (circ != null && circ.Components != null && circ.Components.Count > 0)
                {
                    PageDivisionData page_division = null;
                    if (circ.PageDivision != null) {
                        page_division = circ.PageDivision;
                    }
                    _f4297_(node, circ.Components, page_division, circ._f2e2d_);                    
                }
                else if (circ_file == null || circ_file.Length < 1)
                    _f4298_(node);
            }
            catch { }
        }
        #endregion
        #region _f4299_
        public static FTCircuit _f4299_(string _f102f_, FTKB _f12fb_, string _f1c73_){
            // Reads a page either from a project as "projectfile|pagefile" or from a plain page
            // file; a null or empty argument returns null.
            if (string.IsNullOrEmpty(_f102f_))
                return null;
            FTCircuit circ = null;
            try{
                XMLInOut xin = new XMLInOut(_f12fb_);
                xin._f475c_ = true;
                try{
                    // With "|" only the project route is tried: exactly two parts, an existing
                    // project file, and a project that contains the page. Anything else returns
                    // null, unless reading throws, in which case the whole string is tried as a
                    // plain file below.
                    if (_f102f_.Contains("|")){
                        string[] parts = _f102f_.Split(new char[] { '|' });
                        if (parts.Length == 2 && File.Exists(parts[0])){
                            FTProject tmp_proj = xin.XMLReadProject(parts[0], (FTCircuit[])null);
                            if (tmp_proj != null && tmp_proj._f4252_ != null && tmp_proj._f2dc7_(parts[1], false)){
                                circ = tmp_proj._f4252_.FindCircuitByFileName(parts[1]);
                                if (circ != null)
                                {
                                    return circ;
                                }
                            }
                        }
                        return null;
                    }
                }
                catch {}

                // The plain route needs an existing file and imports it relative to _f1c73_.
                if (_f102f_ != null && _f102f_.Length > 0 && File.Exists(_f102f_))
                {
                    circ = xin.Import_FT2(_f102f_, _f1c73_);
                    if (circ != null)
                    {
                        return circ;
                    }
                }
            }
            catch {}
            return null;
        }
        #endregion

        #region _f429a_
        private void _f429a_(FTTreeNode node, FTKB _f12fb_)
        {
            try
            {
                // Calls _f4297_ for node first, then for each direct child folder that does not
                // have is_inherited set.
                if (node != null)
                {
                    _f4297_(node, _f12fb_);
                    if (node.TreeNodes != null)
                    {
                        foreach (FTTreeNode node2 in node.TreeNodes)
                        {
                            // Child folders with is_inherited set were already handled by the recursion
                            // above, so only the others are processed here, one level deep.
                            if (!node2._f2e2d_.is_inherited)
                                _f4297_(node2, _f12fb_);
                        }
                    }
                }
            }
            catch { }
        }

        public void _f429a_(FTKB _f12fb_){
            // Starts at the tree root; with no tree the null is passed down and nothing happens.
            _f429a_(_f4252_, _f12fb_);
        }
        #endregion
        #region _f429b_
        public void _f429b_(FTTreeNode node, List<XMLInOut.DkiDbStruct> _f1860_, string _f25b1_)
        {
            try
            {
                // Fills data only on pages whose _f2275_ is still null, and descends only into
                // child folders whose _f2275_ is null, so branches already filled are skipped.
                if (node != null)
                {
                    // collect Component information from component Translations
                    if (node.Circuits != null)
                    {
                        foreach (FTCircuit circ in node.Circuits)
                        {
                            if (circ._f2275_ == null)
                                circ._f12da_(_f1860_, _f25b1_);
                        }
                    }
                    if (node.TreeNodes != null)
                    {
                        foreach (FTTreeNode node2 in node.TreeNodes)
                        {
                            if (node2._f2275_ == null)
                                _f429b_(node2, _f1860_, _f25b1_);
                        }
                    }
                }
            }
            catch { }
        }

        public void _f429b_(FTTreeNode node, SharedResources.TranslationTable translations)
        {
            try
            {
                // Same walk as the other overload, but tests _f2276_ and hands the translation
                // table and this project to each page.
                if (node != null)
                {
                    // collect Component information from component Translations
                    if (node.Circuits != null)
                    {
                        foreach (FTCircuit circ in node.Circuits)
                        {
                            if (circ._f2276_ == null)
                                circ._f12da_(translations, this);
                        }
                    }
                    if (node.TreeNodes != null)
                    {
                        foreach (FTTreeNode node2 in node.TreeNodes)
                        {
                            if (node2._f2276_ == null)
                                _f429b_(node2, translations);
                        }
                    }
                }
            }
            catch { }
        }
        #endregion

        #region _f2d92_
        public void _f2d92_(FTTreeNode node)
        {
            try
            {
                // Calls each page's _f2d92_ with this project and recurses into every child folder
                // without conditions.
                if (node != null)
                {
                    // collect references
                    if (node.Circuits != null)
                    {
                        foreach (FTCircuit circ in node.Circuits)
                        {
                            circ._f2d92_(this);
                        }
                    }
                    if (node.TreeNodes != null)
                    {
                        foreach (FTTreeNode node2 in node.TreeNodes)
                            _f2d92_(node2);
                    }
                }
            }
            catch { }
        }
        #endregion

        #region _f429c_
        public FTCircuit _f429c_(FTCircuit ref_circ, FTCircuit.ComponentList<FTComponent> Components)
        {
            try
            {
                if (_f4252_ != null && _f2dc7_(ref_circ))
                {
                    // Collects objects on the IsVirtualObjects page that components of ref_circ refer to.
                    // Nothing is collected when ref_circ is that page or is not in the project.
                    FTCircuit bookmarks_circ = _f4292_(false);
                    if (bookmarks_circ != null && bookmarks_circ != ref_circ)
                    {
                        HashSet<FTComponent> bookmarks = new HashSet<FTComponent>();
                        foreach (FTComponent comp in Components)
                        {
                            if (comp._f34da_){
                                // Items are matched by link name, by master_device_id, by cable designation
                                // or by _f1050_ designation, depending on the component kind.
                                FTComponent bkmkcomp = bookmarks_circ.FindComponent(comp._f340c_.designation_id);
                                if (bkmkcomp != null)
                                    bookmarks.Add(bkmkcomp);
                            }
                            else if (comp._f3529_){
                                FTComponent bkmkcomp = bookmarks_circ.FindComponent(comp.master_device_id);
                                if (bkmkcomp != null)
                                    bookmarks.Add(bkmkcomp);
                            }
                            else if (comp.ObjType == FTObject.ObjectType.Cable){
                                if (comp.Cable != null && !string.IsNullOrEmpty(comp.Cable._f390c_)){
                                    FTComponent comp2 = _f1f8a_(comp.Cable._f390c_, out FTCircuit ref_circ2);
                                    if (comp2 != null && ref_circ2 == bookmarks_circ)
                                        bookmarks.Add(comp2);
                                }
                            }
                            else if (comp.ObjType == FTObject.ObjectType._e15a_){
                                if (comp.connlink != null && !string.IsNullOrEmpty(comp.connlink.label)){
                                    FTComponent comp2 = _f1f89_(comp.connlink.label, out FTCircuit ref_circ2);
                                    if (comp2 != null && ref_circ2 == bookmarks_circ)
                                        bookmarks.Add(comp2);
                                }
                            }
                        }
                        // Returns a detached page holding clones of the found items, each with
                        // _f3962_ set, under the virtual page's description; the clones are not
                        // added to the project. The set ensures an item referred to several times
                        // is cloned once.
                        if (bookmarks.Count > 0){
                            FTCircuit parent = new FTCircuit(ref_circ._f12fb_);
                            parent.description = bookmarks_circ.description;
                            parent.Components = new FTCircuit.ComponentList<FTComponent>();
                            foreach (FTComponent comp in bookmarks){
                                FTComponent new_comp = comp.Clone(true, false, true);
                                new_comp._f3962_ = true;
                                parent.Components.Add(new_comp);
                            }
                            return parent;
                        }
                    }
                }
            }
            catch { }
            return null;
        }
        #endregion

        #region _f2dc7_
        public bool _f2dc7_(FTCircuit circ)
        {
            // Forwarded to the tree's membership test; false without a tree.
            if (_f4252_ != null && _f4252_._f2dc7_(circ))
                return true;
            return false;
        }

        public bool _f2dc7_(string file_name, bool ends_with = false)
        {
            // Forwarded with the ends_with flag; false without a tree.
            if (_f4252_ != null)
                return _f4252_._f2dc7_(file_name, ends_with);
            return false;
        }
        #endregion

        #region _f4291_
        public FTCircuit _f4291_(string circuit_number, string description)
        {
            try
            {
                // Exact match on both circuit number and description; the first match in tree
                // order wins, and a failure returns null.
                foreach (FTCircuit circ in GetAllCircuits())
                {
                    if (circ.circuit_number == circuit_number && circ.description == description)
                        return circ;
                }
            }
            catch { }
            return null;
        }
        #endregion
    }
}
