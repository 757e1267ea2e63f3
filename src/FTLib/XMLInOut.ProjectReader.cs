/*
 * Reads projects, directory trees of circuit files and clipboard content from XML through the
 * shared XmlReader field input. Each entry point either opens input or uses one already open, and
 * always closes and nulls it in a finally block. XMLReadProject walks the root element accepted by
 * IsFT2Tag and copies its attributes onto an FTProject. It hands the circuit section to _f490d_,
 * then runs post-passes that rebuild parts-list circuit ids, re-point text variables, wait on
 * queued _f4273_ tasks and remap imported ids through comp_id_mapping, attrib_id_mapping,
 * link_mapping and circuit_mapping. Most failures are caught and become null, 0 or a skipped item
 * rather than exceptions.
 */
#region Using directives
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Threading;
using System.Threading.Tasks;

using SM = System.Windows.Forms;
using SD = System.Drawing;
using WF = System.Windows.Forms;

using ValdeVan.FluidTools.FlexList.Base;


using FTComponentList = System.Collections.Generic.List<FTLib.FTComponent>;
using FTComponentAttributeList = System.Collections.Generic.List<FTLib.FTComponent.ComponentAttribute>;
using FTThreadList = System.Collections.Generic.List<System.Threading.Thread>;
using FTTreeNodeList = System.Collections.Generic.List<FTLib.FTTreeNode>;
using StaticPosNoSerializer = ValdeVan.FluidTools.FlexList.Base.PositionNumbers.StaticPosNoSerializer;
using System.ComponentModel;
using System.IO.Compression;
#endregion

namespace FTLib {
    public partial class XMLInOut {

        #region ------- XML INPUT ------
        /// <summary>
        /// Returns how many nested elements named _f459a_ with _f4576_ equal to _f4613_ sit inside
        /// the first such section under the root. It outputs the count that section declares in its
        /// _f4618_ attribute. For example, a section declaring 5 that holds 3 nested circuit
        /// elements sets total_circuits to 5 and returns 3. Any exception returns 0, and the reader
        /// is closed in every case.
        /// </summary>
        public int XMLCountProjectCircuits(string filename, out int total_circuits) {
            total_circuits = 0;
            try {
                // The file is opened only when no reader is open, so a reader set up beforehand is
                // read from where it stands.
                if (filename != null && input == null) {
                    if (!OpenInput(filename))
                        return 0;
                }
                int current_circuit = 0;
                while(input.Read()) {
                    if (input.NodeType == XmlNodeType.Element && IsFT2Tag()) {
                        while (input.Read()) {
                            if (input.NodeType == XmlNodeType.Element) {
                                // The first matching element is the outer section, and only its
                                // declared count is taken here. Its children are counted in the
                                // loop below.
                                if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4613_) {
                                    total_circuits = ReadIntegerAttribute(_f4618_, total_circuits);
                                    while (input.Read()) {
                                        if (input.NodeType == XmlNodeType.Element) {
                                            // Each nested match is counted once and then handed to
                                            // SkipElement, so its content is not scanned by this
                                            // loop.
                                            if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4613_) {
                                                ++current_circuit;
                                                SkipElement();
                                            }
                                            else if (!input.IsEmptyElement) {
                                                // Other non-empty elements are skipped the same way.
                                                // An empty element has no content to pass over.
                                                SkipElement();
                                            }
                                        }
                                        else if (input.NodeType == XmlNodeType.EndElement) {
                                            // The end tag of the outer section stops the count.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Returns after the first root element even when no section was found, in
                        // which case the count is still 0.
                        return current_circuit;
                    }
                    else if(input.NodeType == XmlNodeType.EndElement)
                        break;
                }
            }
            catch {
            }
            finally {
                //! close file
                input?.Close();
                // Nulling input matters, because the open check above tests input == null. A
                // reader left here would be reused by the next call.
                input = null;
            }
            return 0;
        }
        /// <summary>
        /// Builds an FTProject from the root element's attributes and the circuit section. It
        /// returns null when the file is missing, opening fails, no circuit data was produced, an
        /// exception escapes the inner block, or cancellation was requested. read_flag, read_mode,
        /// read_level, read_options and set_progress_val are passed through to _f490d_ unchanged.
        /// </summary>
        public FTProject XMLReadProject(string filename, FTCircuit[] currently_opened_cts, Dictionary<string, FTCircuit> sym_lib_graphics, CProgressDialog.SetProgressBarValueDelegate set_progress_val, bool read_flag, int read_mode = 2, int read_level = 0, ProgressCounter read_options = null ) {
            // A null filename is accepted only when a reader is already open. Otherwise the file
            // has to exist.
            if (input == null && (filename == null || !File.Exists(filename)))
                return null;
            FTProject project = new FTProject(filename);
            try {
                if (filename != null && input == null) {
                    // The password is asked for before the file is opened, and only when a
                    // callback is set and IsEncryptedFluidFile accepts the file.
                    if (FTFileEncrypted != null && IsEncryptedFluidFile(filename)) {
                        password = FTFileEncrypted(this, filename);
                    }
                    if (!OpenInput(filename))
                        return null;
                }
                try {

                    // The four maps are cleared per read, so ids from an earlier project cannot
                    // leak into this project's remapping passes below.
                    comp_id_mapping.Clear();
                    attrib_id_mapping.Clear();
                    link_mapping.Clear();
                    circuit_mapping.Clear();
                    // time_left defaults to 100 and is replaced by the section's _f4618_ attribute
                    // when present. current_cct and load_ok go to _f490d_ by ref, so the counter
                    // runs on across sections and _f490d_ can mark the load as failed.
                    int current_cct = 0, time_left = 100;
                    bool load_ok = true;
                    while (input.Read()) {
                        if (input.NodeType == XmlNodeType.Element && IsFT2Tag()) {
                            file_version = ReadString(_f4597_, "");
                            program_name = ReadString(_f4596_, "");

                            project._f4251_ = ReadBoolAttribute(_f473f_, false);
                            string fileornot = ReadString(_f4739_, null);
                            // Only a value of exactly one character is taken. Any other value, or
                            // a missing one, clears use_prefix.
                            if (fileornot != null && fileornot.Length == 1) {
                                project.prefix_char = fileornot[0];
                                project.use_prefix = true;
                            } else {
                                project.use_prefix = false;
                            }
                            project._f4257_ = ReadBoolAttribute(_f473a_, false);
                            project._feab_ = ReadIntegerAttribute(_f4748_, 1);
                            project._feac_ = ReadIntegerAttribute(_f4749_, 0);
                            project._fead_ = ReadIntegerAttribute(_f474a_, 1);
                            // When the attribute is missing, the current UTC time is used. This
                            // value is what the 120-day comparison further down measures against.
                            project._f2e29_= ReadDateTime(_f4724_, DateTime.UtcNow);

                            if (sym_lib_graphics != null) {
                                format_version = ReadString(_f473b_, "");
                                // Parsed with number_format so the decimal separator does not depend on
                                // the user's locale. A version below 1.1 sets the flag on both the
                                // reader and the project, and only when a symbol library is given.
                                if (double.TryParse(format_version, NumberStyles.Float, number_format, out double override_version) && override_version < 1.1) {
                                    legacy_format = project._f4259_ = true;
                                }
                            }
                            project._f1cba_ = file_version;
                            project._f32ec_ = program_name;

                            while (input.Read()) {
                                if (input.NodeType == XmlNodeType.Element) {
                                    // ReadOuterXml consumes the whole element and leaves the
                                    // reader after it, so no SkipElement is needed. The markup is
                                    // re-encoded to UTF-8 bytes for StaticPosNoSerializer, and a
                                    // failure leaves PosNoProvider as it was.
                                    if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f472b_) {
                                        //! component class
                                        try {
                                            string wtf = input.ReadOuterXml();
                                            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(wtf))) {
                                                StaticPosNoSerializer comps = new StaticPosNoSerializer();
                                                project.PosNoProvider = comps.LoadFromXmlStream(memoryStream, FTConst.PosNo);
                                            }
                                        }
                                        catch {
                                        }
                                    } else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4613_) {
                                        //! circuit data
                                        time_left = ReadIntegerAttribute(_f4618_, time_left);
                                        // Each matching section overwrites _f4252_, so with
                                        // several sections only the last result is kept.
                                        // Path.GetDirectoryName gives the folder that _f490d_
                                        // receives alongside the opened circuits and symbol
                                        // graphics.
                                        project._f4252_ = _f490d_(null, Path.GetDirectoryName(filename), currently_opened_cts, sym_lib_graphics, set_progress_val, time_left, ref current_cct, ref load_ok, read_flag, read_mode, read_level, read_options);
                                    } else if (!IsFT2Tag()) {
                                        SkipElement();
                                    }
                                } else if (input.NodeType == XmlNodeType.EndElement)
                                    break;
                            }
                        } else if (input.NodeType == XmlNodeType.EndElement)
                            break;
                    }
                    // This is the value as left by _f490d_, and it also gates the _f427f_ call and
                    // the id remapping below.
                    project._f1de1_ = load_ok;
                    try {
                        if (project._f4252_ != null) {
                            // Rebuilds _f2dc3_ from the _f2dc4_ keys. A circuit is added when
                            // either of its two keys, from GetDottedPagePath or GetDottedPath, appears in the
                            // list. A failing lookup skips only that circuit.
                            foreach (FTCircuit ct in project._f4252_) {
                                if (ct.PartsListSettings.titles != null) {
                                    ct.PartsListSettings.circuit_ids = (new List<long>());
                                    foreach (FTCircuit ctx in project._f4252_) {
                                        try {
                                            if (ct.PartsListSettings.titles.Contains(project._f4252_.GetDottedPagePath(ctx))) {
                                                ct.PartsListSettings.circuit_ids.Add(ctx.ID);
                                            }
                                            else if (ct.PartsListSettings.titles.Contains(project._f4252_.GetDottedPath(ctx))) {
                                                ct.PartsListSettings.circuit_ids.Add(ctx.ID);
                                            }
                                        }
                                        catch {
                                        }
                                    }
                                }
                            }
                        }
                    } catch { }
                    // For each circuit, collects the ids and names of its user attributes. Then,
                    // for each single-line text variable on layer 0 whose last segment names one
                    // of them, it re-points the line to this circuit. For example, with root text
                    // "Proj", a circuit at dotted path "Proj.Page2" owning attribute Voltage turns
                    // "Proj.Page1.Voltage" into "Proj.Page2.Voltage". A host outside "Proj." or
                    // without an inner dot is left alone.
                    try {
                        if (project._f4252_ != null) {
                            foreach (FTCircuit hwlib in project._f4252_) {
                                try {
                                    string filename_relative = project._f4252_.GetDottedPath(hwlib);
                                    if (hwlib.UserAttributes != null && hwlib.UserAttributes.Count > 0) {
                                        HashSet<string> set_of_hw_attrib_names = new HashSet<string>();
                                        foreach (FTComponent.ComponentAttribute attrib in hwlib.UserAttributes) {
                                            if (!string.IsNullOrEmpty(attrib.id)) {
                                                set_of_hw_attrib_names.Add(attrib.id);
                                            }
                                            if (!string.IsNullOrEmpty(attrib.name)) {
                                                set_of_hw_attrib_names.Add(attrib.name);
                                            }
                                        }
                                        // Each component is checked in its own try, so one bad
                                        // text box does not stop the rest of the circuit.
                                        foreach (FTComponent comp in hwlib.Components) {
                                            try {
                                                if (comp.GraphProps.layer == 0 && comp.ObjType == FTObject.ObjectType.Text && comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsDialogElement) { // text variable
                                                    if (comp.GraphProps.text_box.variableLines != null && comp.GraphProps.text_box.variableLines.Length == 1 && !string.IsNullOrEmpty(comp.GraphProps.text_box.variableLines[0])) { // single entry
                                                        int lastDot = comp.GraphProps.text_box.variableLines[0].LastIndexOf('.');
                                                        if (lastDot > 0) { // there is a dot not at the beginning
                                                            string attribname = comp.GraphProps.text_box.variableLines[0].Substring(lastDot + 1);
                                                            if (set_of_hw_attrib_names.Contains(attribname)) {
                                                                string attribhost = comp.GraphProps.text_box.variableLines[0].Substring(0, lastDot);
                                                                // A variable that already points at this circuit is
                                                                // left unchanged.
                                                                if (attribhost != filename_relative) {
                                                                    int lastOperatingDataDot = attribhost.LastIndexOf('.');
                                                                    if (lastOperatingDataDot > 0) {
                                                                        if (attribhost.StartsWith(project._f4252_.text + ".")) {
                                                                            comp.GraphProps.text_box.variableLines[0] = filename_relative + "." + attribname;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            } catch {
                                            }
                                        }
                                    }
                                } catch {
                                }
                            }
                        }
                    } catch {
                    }

                    if (project._f4252_ == null) {
                        return null;
                    } else {
                        // Waits for every queued circuit task, honouring cancellation_token. Each
                        // result is then attached to the tree node recorded for that task in
                        // _f4270_. A cancelled wait throws, which reaches the catch below and
                        // returns null.
                        if (_f4273_.Count > 0) {
                            Task[] tasks = _f4273_.ToArray();
                            Task.WaitAll(tasks, cancellation_token);
                            foreach (Task<FTCircuit> task in _f4273_) {
                                FTTreeNode node = _f4270_[task];
                                node._f4247_(task.Result);
                            }
                        }
                        // _f427f_ is called only when loading succeeded.
                        if (load_ok) {
                            project._f427f_();
                        }
                        if (load_ok) {
                            try {
                                foreach (FTCircuit circ in project._f4252_) {
                                    // Circuits with _f2d04_ set are left out of the id remapping.
                                    if (!circ._f2d04_) {
                                        RemapImportedIds(circ);
                                    }
                                }
                            } catch { }
                        }
                        if (filename != null) {
                            DateTime all_files = File.GetLastWriteTimeUtc(filename);
                            // Stores the file's last write time in UTC as a Windows file-time tick
                            // count.
                            project._f1de0_ = all_files.ToFileTime();
                        }
                        // The password comes from the FTFileEncrypted callback above, or from one
                        // already set on the reader. It is always stored on the root node. It is
                        // copied onto every circuit only when it equals one of the two shared
                        // keys.
                        if (password != null && project._f4252_ != null) {
                            project._f4252_.password = password;
                            if (password == SharedResources.DerivedKey1 || password == SharedResources.DerivedKey2) {
                                foreach (FTCircuit circ in project._f4252_) {
                                    circ.password = password;
                                }
                            }
                            // With SaveMode2 set, more than 120 days between now and
                            // project._f2e29_ sets _f14_ on every circuit. For example, a value
                            // 200 days old sets the flag, and one 30 days old does not.
                            if (SharedResources.SaveMode2) {
                                DateTime now = DateTime.Now;
                                TimeSpan te = now.Subtract(project._f2e29_);
                                if (te.TotalDays > 120) {
                                    foreach (FTCircuit circ in project._f4252_) {
                                        circ._f14_ = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch {
                    // Any exception in the read or in the post-passes that were not caught locally
                    // yields null. The finally block still closes the reader.
                    return null;
                }
                finally {
                    //! close file
                    input.Close();
                    input = null;
                }
                // Cancellation is checked after the reader is closed, so a cancelled read returns
                // null even when parsing finished.
                if (cancellation_token.IsCancellationRequested)
                    return null;
                return project;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Rewrites ids inside one circuit's components after a read. Text dialog elements get
        /// their id arrays from link_mapping, and each id is mapped through MapLinkedId. Parts
        /// lists and tables have their circuit ids translated through circuit_mapping. Negative
        /// cable and terminal references are resolved through comp_id_mapping. Each component is
        /// handled in its own try.
        /// </summary>
        void RemapImportedIds(FTCircuit circ) {
            // The attribute map is checked before the component map, so an old id found in both
            // resolves to the attribute. Without read_ids or _f4758_, a hit counts only if the text
            // entry contains the attribute's id (its name when id is null) or the component's
            // designation. An id found in neither map becomes -1 in that case, and otherwise keeps
            // its old value.
            long MapLinkedId(FTComponent comp, string str, long linked_id) {
                try {
                    if (attrib_id_mapping.TryGetValue(linked_id, out FTComponent.ComponentAttribute attr)) {
                        // A null attribute id and name, or a null text entry, makes Contains
                        // throw. The catch then returns the old id.
                        if (read_ids || _f4758_ || str.Contains(attr.id ?? attr.name)) {
                            return attr.ID;
                        }
                    } else if (comp_id_mapping.TryGetValue(linked_id, out FTComponent an_comp)) {
                        if (read_ids || _f4758_ || str.Contains(an_comp.designation)) {
                            return an_comp.ID;
                        }
                    } else if (!read_ids && !_f4758_) {
                        return -1L;
                    }
                } catch {
                }
                return linked_id;
            }
            int i;
            try {
                foreach (FTComponent comp in circ.Components) {
                    try {
                        if (
                               comp.ObjType == FTObject.ObjectType.Text
                            && comp.GraphProps.text_box != null
                            && comp.GraphProps.text_box.IsDialogElement
                            && comp.GraphProps.text_box.attributeIds != null
                            && comp.GraphProps.text_box.attributeIds.Length != 0
                            && link_mapping.ContainsKey(comp)
                        ) {
                            // The array is replaced by the link_mapping entry for this component
                            // before mapping. Only indices present in both arrays are mapped. For
                            // example, with 3 variable lines and 2 ids, indices 0 and 1 are mapped
                            // and nothing beyond them is touched.
                            comp.GraphProps.text_box.attributeIds = link_mapping[comp]; // fix value list
                            for (i = 0; i < Math.Min(comp.GraphProps.text_box.variableLines.Length, comp.GraphProps.text_box.attributeIds.Length); i++) {
                                long tmp = comp.GraphProps.text_box.attributeIds[i];
                                comp.GraphProps.text_box.attributeIds[i] = MapLinkedId(comp, comp.GraphProps.text_box.variableLines[i], tmp);
                                try {
                                    // Every id in the sub-list at index i is checked against the
                                    // same text line i. A failure here skips only that sub-list.
                                    if (
                                            comp.GraphProps.text_box.attributeIdLists != null
                                        &&  comp.GraphProps.text_box.attributeIdLists.Length > i
                                        &&  comp.GraphProps.text_box.attributeIdLists[i].Length != 0
                                    ) {
                                        for (int k = 0; k < comp.GraphProps.text_box.attributeIdLists[i].Length; k++) {
                                            long tmp2 = comp.GraphProps.text_box.attributeIdLists[i][k];
                                            comp.GraphProps.text_box.attributeIdLists[i][k] = MapLinkedId(comp, comp.GraphProps.text_box.variableLines[i], tmp2);
                                        }
                                    }
                                } catch {
                                }
                            }
                        } else if (comp.ObjType == FTObject.ObjectType._ec8_ && comp.GraphProps.text_box != null && comp.GraphProps.text_box.PartsListSettings != null) {
                            try {
                                if (comp.GraphProps.text_box.PartsListSettings.titles != null && comp.GraphProps.text_box.PartsListSettings.circuit_ids != null) {
                                    List<long> new_ids = new List<long>();
                                    foreach (long old_id in comp.GraphProps.text_box.PartsListSettings.circuit_ids) {
                                        // Only positive ids found in circuit_mapping survive the
                                        // translation.
                                        if (old_id > 0 && circuit_mapping.ContainsKey(old_id)) {
                                            new_ids.Add(circuit_mapping[old_id]);
                                        }
                                    }
                                    // The new list is kept only if its length still matches the
                                    // titles, so titles and ids stay paired by position. For
                                    // example, 3 titles with 2 surviving ids clears the list to
                                    // null instead.
                                    if (new_ids.Count == comp.GraphProps.text_box.PartsListSettings.titles.Count) {
                                        comp.GraphProps.text_box.PartsListSettings.circuit_ids = new_ids;
                                    } else {
                                        comp.GraphProps.text_box.PartsListSettings.circuit_ids = null;
                                    }
                                }
                            } catch {
                                comp.GraphProps.text_box.PartsListSettings.circuit_ids = null;
                            }
                        } else if (comp.ObjType == FTObject.ObjectType.Table && comp.GraphProps.text_box != null) {
                            if (comp.GraphProps.text_box.CableList != null) {
                                RemapDisplayFileList(comp.GraphProps.text_box.CableList.covered_circuits);
                            }
                            if (comp.GraphProps.text_box.ConnectionList != null) {
                                RemapDisplayFileList(comp.GraphProps.text_box.ConnectionList.covered_circuits);
                            }
                            if (comp.GraphProps.text_box._f35ae_ != null) {
                                RemapDisplayFileList(comp.GraphProps.text_box._f35ae_.flexList);
                            }
                        } else if (comp.ObjType == FTObject.ObjectType._e160_ && comp._e160_ != null && comp._e160_.cables != null) {
                            foreach (FTComponent.CableLinks.CableLink cable_ref in comp._e160_.cables) {
                                // A negative value holds the negated old id. It is replaced only
                                // when that id maps to a Cable. For example, -42 with
                                // comp_id_mapping[42] being a cable of ID 1007 becomes 1007.
                                // Positive values are left as they are.
                                if (cable_ref._fd30_ < 0 && comp_id_mapping.ContainsKey(-cable_ref._fd30_) && comp_id_mapping[-cable_ref._fd30_].ObjType == FTObject.ObjectType.Cable) {
                                    cable_ref._fd30_ = comp_id_mapping[-cable_ref._fd30_].ID;
                                }
                            }
                        } else if (comp.ObjType == FTObject.ObjectType.TerminalStrip && comp.TerminalStrip != null && comp.TerminalStrip.terminals != null) {
                            foreach (FTComponent.Symbol.Terminal t_ref in comp.TerminalStrip.terminals) {
                                // Same rule for terminals: a negative terminal_id is resolved only
                                // when the mapped component is a connlink.
                                if (t_ref.terminal_id < 0 && comp_id_mapping.ContainsKey(-t_ref.terminal_id) && comp_id_mapping[-t_ref.terminal_id].ObjType == FTObject.ObjectType.connlink) {
                                    t_ref.terminal_id = comp_id_mapping[-t_ref.terminal_id].ID;
                                }
                            }
                        }
                    } catch {
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// Translates a display list's circuit ids through circuit_mapping with the same positional
        /// rule as the parts lists above. It keeps positive mapped ids, and sets the list to null
        /// when the count no longer matches the titles or an exception occurs. A list with no ids
        /// is left untouched.
        /// </summary>
        void RemapDisplayFileList(FTCircuit.FlexListAttribs display_file_list) {
            try {
                if (display_file_list.titles != null && display_file_list.circuit_ids != null && display_file_list.circuit_ids.Count > 0) {
                    List<long> new_ids = new List<long>();
                    foreach (long old_id in display_file_list.circuit_ids) {
                        if (old_id > 0 && circuit_mapping.ContainsKey(old_id)) {
                            new_ids.Add(circuit_mapping[old_id]);
                        }
                    }
                    if (new_ids.Count == display_file_list.titles.Count) {
                        display_file_list.circuit_ids = new_ids;
                    } else {
                        display_file_list.circuit_ids = null;
                    }
                }
            } catch {
                display_file_list.circuit_ids = null;
            }
        }

        /// <summary>
        /// No progress callback and read_flag false. The read mode, level and options keep their
        /// defaults.
        /// </summary>
        public FTProject XMLReadProject(string filename, FTCircuit[] currently_opened_cts, Dictionary<string, FTCircuit> sym_lib_graphics) {
            return XMLReadProject(filename, currently_opened_cts, sym_lib_graphics, null, false);
        }

        /// <summary>
        /// Same as the overload above, with no symbol library graphics. Because of that, the format
        /// version is not checked.
        /// </summary>
        public FTProject XMLReadProject(string filename, FTCircuit[] currently_opened_cts) {
            return XMLReadProject(filename, currently_opened_cts, null, null, false);
        }


        /// <summary>
        /// Builds a tree node for one directory. Its caption is the folder name, its circuits are
        /// loaded from the files inside, and child nodes are made by recursing into subdirectories.
        /// count is shared by ref across the whole recursion, so progress covers all folders. It
        /// returns null for a missing directory or on cancellation.
        /// </summary>
        public FTTreeNode XMLReadCircuitTree(string path, CProgressDialog.SetProgressBarValueDelegate set_progress_val, int total_files, ref int count, BackgroundWorker worker) {
            try {
                if (worker != null && worker.CancellationPending)
                    return null;
                if (cancellation_token.IsCancellationRequested)
                    return null;
                if (!Directory.Exists(path)) {
                    return null;
                }
                FTTreeNode new_node = new FTTreeNode(null);
                new_node.text = Path.GetFileName(path);
                try {
                    string[] files = Directory.GetFiles(path);
                    new_node.Circuits = new List<FTCircuit>(files.Length);
                    foreach (string file in files) {
                        // Reset for every file, so each loader starts without the previous file's
                        // header values.
                        program_name = null;
                        file_version = null;
                        if (worker != null && worker.CancellationPending)
                            return null;
                        if (set_progress_val != null) {
                            // Reports when count is 0, 10, 20 and so on before the increment. The
                            // percentage uses the incremented count. For example, with total_files
                            // 50 and count 10, count becomes 11 and 22 is reported. A total below
                            // 1 reports 0.
                            if ((count++) % 10 == 0) {
                                int per_cent = (total_files < 1 ? 0 : (count * 100 / total_files));
                                set_progress_val(per_cent);
                            }
                        }

                        FTCircuit[] circuits = null;
                        // Extensions are compared in upper case, so ".ct" and ".CT" load the same
                        // way.
                        string extension = Path.GetExtension(file).ToUpperInvariant();
                        if (extension == ".CT") {
                            //! circuit file
                            circuits = new FTCircuit[1];
                            circuits[0] = new FTCircuit(file, _f12fb_);
                        } else if (extension == ".FDPRJ") {
                            // Runs the full project read, which opens and closes the shared reader
                            // itself.
                            FTProject proj = XMLReadProject(file, null);
                            if (proj != null) {
                                circuits = proj.GetAllCircuits();
                            }
                        } else if (extension == ".CIRC" || extension == ".XML") {
                            FTCircuit circ = Import_FT2(file, null);
                            if (circ != null) {
                                circuits = new FTCircuit[1] { circ };
                            }
                        }
                        if (circuits != null) {
                            foreach (FTCircuit c in circuits) {
                                // A file named dirinfo, in any case and with any supported
                                // extension, only supplies the node's caption from its
                                // description. Its circuits are not added to the node.
                                if (string.Compare(Path.GetFileNameWithoutExtension(file), "dirinfo", true) == 0) {
                                    if (c.description != null && c.description.Length > 0) {
                                        new_node.text = c.description;
                                    }
                                } else {
                                    // Every other circuit is set to basic unit 1.0 before being
                                    // attached to the node.
                                    c.SetBasicUnit(1.0, false);
                                    new_node._f4247_(c);
                                }
                            }
                        }
                    }
                } catch {
                }
                try {
                    string[] sub_directories = Directory.GetDirectories(path);
                    new_node.TreeNodes = new FTTreeNodeList(sub_directories.Length);
                    foreach (string sub_dir in sub_directories) {
                        // A null sub-node, for example from a cancelled or missing folder, is left
                        // out, and this node is still returned with the children gathered so far.
                        FTTreeNode sub_node = XMLReadCircuitTree(sub_dir, set_progress_val, total_files, ref count, worker);
                        if (sub_node != null) {
                            new_node.TreeNodes.Add(sub_node);
                            sub_node.Parent = new_node;
                        }
                    }
                } catch {
                }
                return new_node;
            } catch {
            }
            return null;
        }
        #endregion -------------------

        #region ------- XML CLIPBOARD ------
        /// <summary>
        /// Any exception from the clipboard is reported as no data.
        /// </summary>
        public bool XMLClipboardHasData() {
            try {
                return System.Windows.Forms.Clipboard.ContainsData(FTClipBoardDataFormat);
            } catch {
            }
            return false;
        }

        /// <summary>
        /// Returns one component list per circuit found on the clipboard, each scaled to
        /// new_basic_scale. It returns null without any fallback when there is no data, when the
        /// text is shorter than 5 characters, or when an import returns null. When nothing is
        /// found, including after an exception, it retries with the older layout reader.
        /// </summary>
        public List<FTCircuit.ComponentList<FTComponent>> XMLReadClipboardComponents(double new_basic_scale) {
            if (!XMLClipboardHasData())
                return null;

            List<FTCircuit.ComponentList<FTComponent>> circ_list = new List<FTCircuit.ComponentList<FTComponent>>();

            try {
                string push = (string)System.Windows.Forms.Clipboard.GetData(FTClipBoardDataFormat);
                if (push == null || push.Length < 5)
                    return null;
                // Only text starting with an XML declaration replaces input. Otherwise the reader
                // is left as it is.
                if (push.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase)) {
                    StringReader stringReader = new StringReader(push);
                    input = XmlReader.Create(stringReader);
                }
                try { // close the reader on exit
                    // children of root are circuits (biggest object saved to clipboard is complete circuit)
                    while (input.Read()) {
                        if (input.NodeType == XmlNodeType.Element && IsFT2Tag()) {
                            while (input.Read()) {
                                if (input.NodeType == XmlNodeType.Element) {
                                    if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f45ce_) {
                                        // Both flags are set before any import. _f4758_ is also
                                        // read later by MapLinkedId to accept mapped ids without
                                        // checking the text.
                                        _f4763_ = true; // clipboard import
                                        _f4758_ = ReadIntegerAttribute(_f4582_, 0) == SharedResources.Statistic3;
                                        // <Component ... />
                                        if (push.Contains(_f458d_)) {
                                            // Reads on to the end of the input. Import_FT2 is
                                            // called each time the current node is named _f4614_,
                                            // so several circuits can be collected. End tags do
                                            // not stop this loop.
                                            while (input.Read()) {
                                                if (input.Name == _f4614_) {
                                                    FTCircuit circuit = Import_FT2(null, null);
                                                    if (circuit == null)
                                                        return null;
                                                    circuit.SetBasicUnit(new_basic_scale, false);
                                                    circ_list.Add(new FTCircuit.ComponentList<FTComponent>(circuit.Components));
                                                    // The name is emptied after the component list has
                                                    // been taken from the circuit.
                                                    circuit.file_name = ""; // so close document doesn't ask to save this :- (
                                                }
                                            }
                                        }
                                    }
                                    else {
                                        SkipElement();
                                    }
                                }
                                else if (input.NodeType == XmlNodeType.EndElement)
                                    break;
                            }
                        }
                        else if (input.NodeType == XmlNodeType.EndElement)
                            break;
                    }
                }
                finally {
                    // close reader
                    input.Close();
                    input = null;
                }
            }
            catch {
            }
            if (circ_list.Count > 0) {
                return circ_list;
            } else {
                // The older reader fetches and parses the clipboard again from the start.
                return XMLReadClipboardComponentsBeforeV62(new_basic_scale);
            }
        }

        /// <summary>
        /// Older clipboard layout: Import_FT2 is called once per matching section, directly at the
        /// reader's position, instead of once per _f4614_ element. Unlike the newer reader, it
        /// returns an empty list rather than null when nothing was found or an exception occurred.
        /// </summary>
        public List<FTCircuit.ComponentList<FTComponent>> XMLReadClipboardComponentsBeforeV62(double new_basic_scale) {
            if (!XMLClipboardHasData())
                return null;
            List<FTCircuit.ComponentList<FTComponent>> circ_list = new List<FTCircuit.ComponentList<FTComponent>>();
            try {
                string push = (string)System.Windows.Forms.Clipboard.GetData(FTClipBoardDataFormat);
                if (push == null || push.Length < 5)
                    return null;
                if (push.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase)) {
                    StringReader stringReader = new StringReader(push);
                    input = XmlReader.Create(stringReader);
                }
                try { // close the reader on exit
                    // children of root are circuits (biggest object saved to clipboard is complete circuit)
                    while (input.Read()) {
                        if (input.NodeType == XmlNodeType.Element && IsFT2Tag()) {
                            while (input.Read()) {
                                if (input.NodeType == XmlNodeType.Element) {
                                    if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f45ce_) {
                                        _f4763_ = true; // clipboard import
                                        _f4758_ = ReadIntegerAttribute(_f4582_, 0) == SharedResources.Statistic3;
                                        // <Component ... />
                                        if (push.Contains(_f458d_)) {
                                            FTCircuit circuit = Import_FT2(null, null);
                                            if (circuit == null)
                                                return null;
                                            circuit.SetBasicUnit(new_basic_scale, false);
                                            circ_list.Add(new FTCircuit.ComponentList<FTComponent>(circuit.Components));
                                            circuit.file_name = ""; // so close document doesn't ask to save this :- (
                                        }
                                    }
                                    else {
                                        SkipElement();
                                    }
                                }
                                else if (input.NodeType == XmlNodeType.EndElement)
                                    break;
                            }
                        }
                        else if (input.NodeType == XmlNodeType.EndElement)
                            break;
                    }
                }
                finally {
                    // close reader
                    input.Close();
                    input = null;
                }
            }
            catch {
            }
            // No further fallback here, so an empty list means the clipboard held nothing
            // importable in either layout.
            return circ_list;
        }
        #endregion ---------------------
    }
}
