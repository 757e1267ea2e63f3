using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;
using FTIdent;
using ValdeVan.FluidTools.Network;
using System.Runtime.InteropServices;

namespace FTLib
{
    public partial class FTIdentCode
    {
        #region FTProf

        /// <summary>
        /// Library names for the two import sets below: the _32 imports bind the first name and the
        /// _64 imports bind the second, so a caller can pick the set that matches the process
        /// bitness.
        /// </summary>
        const string FTPROF_API_DLL_1 = "ftprof32.dll";
        const string FTPROF_API_DLL_2 = "ftprof64.dll";

        /// <summary>
        /// Short codes. Five of them (EFS, ELU, MF0, MFS, PIM) are also the keys of
        /// DomainStringText, while ALL, EF1 and 99 have no entry there.
        /// </summary>
        public const string _f3bd7_ = "ALL";
        public const string _f3bd8_ = "EF1";
        public const string _f3bd9_ = "EFS";
        public const string _f3bda_ = "ELU";
        public const string _f3bdb_ = "MF0";
        public const string _f3bdc_ = "MFS";
        public const string _f3bdd_ = "PIM";
        public const string _f3bde_ = "99";

        /// <summary>
        /// Binds getLicenseInfoQuick from the 64-bit library. serverNameOrIp is marshalled as an
        /// ANSI C string, the counts, state and serial come back through out parameters, and the
        /// int return value is whatever the native function returns.
        /// </summary>
        [DllImport(FTPROF_API_DLL_2, EntryPoint = "getLicenseInfoQuick", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLicenseInfo1_64(
            int product,				//Prduct to query 
            int reserved,               //Ignored in new version of this function
            [MarshalAs(UnmanagedType.LPStr)]
        string serverNameOrIp,		//NULL if local licensing otherwise Server name/IP address 
            out int totalLicenses,		//total licenses
            out int usedLicenses,		//total used licenses
            out uint licenseState,               //boolean indicating if the license was even found, and boolean indicating of the license is good (true) or expired (false)
            out uint Serial                  //If valid, or if found, the license serial number.
            );
        /// <summary>
        /// Same signature and marshalling as the quick import above, but bound to the
        /// getLicenseInfoAll entry point of the 64-bit library.
        /// </summary>
        [DllImport(FTPROF_API_DLL_2, EntryPoint = "getLicenseInfoAll", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLicenseInfo2_64(
            int product,				//Prduct to query 
            int reserved,               //Ignored in new version of this function
            [MarshalAs(UnmanagedType.LPStr)]
        string serverNameOrIp,		//NULL if local licensing otherwise Server name/IP address 
            out int totalLicenses,		//total licenses
            out int usedLicenses,		//total used licenses
            out uint licenseState,               //boolean indicating if the license was even found, and boolean indicating of the license is good (true) or expired (false)
            out uint Serial                  //If valid, or if found, the license serial number.
            );


        /// <summary>
        /// 32-bit counterpart of GetLicenseInfo1_64. It takes the same parameters but is loaded
        /// from the first library name.
        /// </summary>
        [DllImport(FTPROF_API_DLL_1, EntryPoint = "getLicenseInfoQuick", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLicenseInfo1_32(
            int product,				//Prduct to query 
            int reserved,               //Ignored in new version of this function
            [MarshalAs(UnmanagedType.LPStr)]
        string serverNameOrIp,		//NULL if local licensing otherwise Server name/IP address 
            out int totalLicenses,		//total licenses
            out int usedLicenses,		//total used licenses
            out uint licenseState,               //boolean indicating if the license was even found, and boolean indicating of the license is good (true) or expired (false)
            out uint Serial                  //If valid, or if found, the license serial number.
            );
        /// <summary>
        /// 32-bit counterpart of GetLicenseInfo2_64, bound to getLicenseInfoAll in the first
        /// library.
        /// </summary>
        [DllImport(FTPROF_API_DLL_1, EntryPoint = "getLicenseInfoAll", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLicenseInfo2_32(
            int product,				//Prduct to query 
            int reserved,               //Ignored in new version of this function
            [MarshalAs(UnmanagedType.LPStr)]
        string serverNameOrIp,		//NULL if local licensing otherwise Server name/IP address 
            out int totalLicenses,		//total licenses
            out int usedLicenses,		//total used licenses
            out uint licenseState,               //boolean indicating if the license was even found, and boolean indicating of the license is good (true) or expired (false)
            out uint Serial                  //If valid, or if found, the license serial number.
            );

        /// <summary>
        /// Both delegate types have the same parameter list as the imports, so any of the four
        /// imports can be assigned to either field below.
        /// </summary>
        delegate int GetLicenseInfo1_delegate(int product, int reserved, string serverNameOrIp, out int totalLicenses, out int usedLicenses, out uint licenseState, out uint Serial);
        delegate int GetLicenseInfo2_delegate(int product, int reserved, string serverNameOrIp, out int totalLicenses, out int usedLicenses, out uint licenseState, out uint Serial);
        /// <summary>
        /// Static, so one assignment serves all instances of FTIdentCode.
        /// </summary>
        static GetLicenseInfo1_delegate getLicenseInfo1;
        static GetLicenseInfo2_delegate getLicenseInfo2;
        #endregion

        /// <summary>
        /// Backing field for _f3be1_, also set by the public constructor. When true, _f13b5_
        /// prefixes design numbers with "%" before the lookup.
        /// </summary>
        private bool oldSymbols = false;
        public bool _f3be1_
        {
            get { return oldSymbols; }
            set { oldSymbols = value; }
        }

        public string _f3be2_ { get; set; } = null;
        public string _f3be3_ { get; set; } = null;
        public string _f3be4_ { get; set; } = null;
        public string _f3be5_ { get; set; } = null;

        /// <summary>
        /// Get-only. It is set solely by the internal constructor and stays null for objects built
        /// through the public one.
        /// </summary>
        private System.Func<string, Task<Stream>> GetFileStreamAsync { get; }
        /// <summary>
        /// Maps the domain codes to text keys that start with "~", the same style as the
        /// descriptions _f130c_ writes to connectors. MF0 and MFS both map to the pneumatic key.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> DomainStringText = new System.Collections.Generic.Dictionary<string, string>() {
            { "EFS", "~SymbolTypeElectric" },
            { "ELU", "~SymbolType2DConstruction" },
            { "MF0", "~SymbolTypePneumatic" },
            { "MFS", "~SymbolTypePneumatic" },
            { "PIM", "~SymbolTypeCatalog" }
        };
        /// <summary>
        /// These three references come from the public constructor. dbList is scanned linearly by
        /// the lookup methods; when it is null their foreach throws, the exception is caught, and
        /// they return null.
        /// </summary>
        private System.Collections.Generic.List<FTProject> symbolTrees = null;
        private FTKB ftkb = null;
        private System.Collections.Generic.List<XMLInOut.DkiDbStruct> dbList = null;

        /// <summary>
        /// Both properties have private setters, so only members of this partial class can change
        /// them; Success starts as true.
        /// </summary>
        public bool Success { get; private set; } = true;

        public string ErrorMessage { get; private set; }

        public AdoDb.LanguageInfo[] _f11be_ = null;
        AdoDb.LanguageInfo[] tableRows = null;

        /// <summary>
        /// FindCircuitByPartNumber fills PartNoCacheFD from "PF" codes and PartNoCacheDKI from "PD"
        /// codes. The key is the code without its prefix, and a later sheet with the same code
        /// overwrites an earlier entry.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, FTCircuit> PartNoCacheDKI = new System.Collections.Generic.Dictionary<string, FTCircuit>();
        internal System.Collections.Generic.Dictionary<string, FTCircuit> PartNoCacheFD = new System.Collections.Generic.Dictionary<string, FTCircuit>();
        internal System.Collections.Generic.Dictionary<string, FTCircuit> TypeCacheDKI = new System.Collections.Generic.Dictionary<string, FTCircuit>();
        internal System.Collections.Generic.Dictionary<string, FTCircuit> TypeCacheFD = new System.Collections.Generic.Dictionary<string, FTCircuit>();
        internal System.Collections.Generic.Dictionary<string, FTCircuit> SymNameCache = new System.Collections.Generic.Dictionary<string, FTCircuit>();

        FTIdent.IMX imx = null;
        private string AppName = "SymbolService";
        private string appVersion = "1.0";

        private bool useCaches = true;

        Dictionary<string, XMLInOut.DkiDbStruct> DbsCache = new Dictionary<string, XMLInOut.DkiDbStruct>();

        /// <summary>
        /// Stores the given references as they are. The lists are not copied, so later changes by
        /// the caller are visible through this object.
        /// </summary>
        public FTIdentCode(FTKB _FTKb, System.Collections.Generic.List<FTProject> _SymbolTrees, System.Collections.Generic.List<XMLInOut.DkiDbStruct> _db_list, bool old_symbols)
        {
            ftkb = _FTKb;
            symbolTrees = _SymbolTrees;
            dbList = _db_list;
            oldSymbols = old_symbols;
        }

        /// <summary>
        /// Sets only the stream provider. ftkb, symbolTrees and dbList keep their null defaults, so
        /// the dbList lookups on such an object return null.
        /// </summary>
        internal FTIdentCode(Func<string, Task<Stream>> _GetFileStreamAsync)
        {
            GetFileStreamAsync = _GetFileStreamAsync;
        }

        /// <summary>
        /// Copies the stream from its current position into a new temp file, renames the file to
        /// carry the extension, and makes sure the first line holds an XML declaration. For ext
        /// "xml" the result is the temp name plus ".xml". Any exception, such as an empty stream
        /// leaving no lines[0] or a rename target that already exists, makes the method return
        /// null.
        /// </summary>
        private string SaveStreamToTempFile(Stream stream, string ext)
        {
            try
            {
                string temp_file = SharedResources.GetTempFileName();
                // FileMode.Create truncates the file if the temp name already exists, so only the
                // stream content ends up in it.
                using (FileStream file_stream = new FileStream(temp_file, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(file_stream);
                }
                string file_path = temp_file + "." + ext;
                File.Move(temp_file, file_path);
                // The file is read back as lines and, only when needed, rewritten as UTF-8 with
                // Environment.NewLine line endings.
                string[] lines = File.ReadAllLines(file_path);
                // A plain substring test on the first line only: "<?xml" anywhere in that line
                // counts as present.
                if (!lines[0].Contains("<?xml"))
                {
                    // The declaration and the old first line go into the same array element,
                    // joined by a newline, so WriteAllLines writes them as two lines.
                    lines[0] = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + lines[0];
                    File.WriteAllLines(file_path, lines, Encoding.UTF8);
                }
                return file_path;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Prepares every circuit of prj against specs, whose keys are expected to be upper-case
        /// symbol names because lookups use ToUpper() of DKI.sym_name. It changes components,
        /// connectors and the looked-up SymbolSpec entries in place. The return value concatenates
        /// the messages of caught exceptions, each followed by " | ", and is empty when nothing was
        /// recorded.
        /// </summary>
        public static string _f130c_(FTProject prj, System.Collections.Generic.Dictionary<string, SymbolSpec> specs, bool convert_connector_descriptions = false)
        {
            // Collects exception messages across all passes, so one failing component or connector
            // doesn't stop the rest.
            string error_list = "";

            try
            {
                // Upper-case names of symbols whose spec has no type and which have at least one
                // ElectricSinglePole connector. The promotion pass below reads this set.
                System.Collections.Generic.HashSet<string> setup = new HashSet<string>();
                // Exceptions that escape this first pass are discarded without being added to
                // error_list.
                try
                {
                    foreach (FTCircuit scm in prj._f4252_)
                    {
                        System.Collections.Generic.List<FTConnector> connectorList = new List<FTConnector>();

                        foreach (FTComponent comp in scm.Components)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(comp.DKI.sym_name))
                                {
                                    // Upper-casing here means a spec stored under a lower-case key
                                    // is never matched.
                                    string design_number = comp.DKI.sym_name.ToUpper();

                                    if (specs.ContainsKey(design_number))
                                    {
                                        SymbolSpec doctype = specs[design_number];
                                        try
                                        {
                                            // Only specs that don't have a type yet take part in
                                            // this pass.
                                            if (string.IsNullOrEmpty(doctype.mo_class))
                                            {
                                                foreach (FTConnector con in comp.GetAllConnectors(connectorList))
                                                {
                                                    try
                                                    {
                                                        if (con.domain == FTObject.Domain.ElectricSinglePole)
                                                        {
                                                            // Added once per matching connector; the HashSet
                                                            // keeps a single entry however many connectors
                                                            // match.
                                                            setup.Add(design_number);
                                                            // Existing connector data is kept. Only connectors
                                                            // without data get a new ConnectorData with the
                                                            // "universal-interface-target" marker.
                                                            if (con._f39a5_ == null)
                                                            {
                                                                con._f39a5_ = new FTConnector.ConnectorData();
                                                                con._f39a5_._f154a_ = "universal-interface-target";
                                                            }
                                                        }
                                                    }
                                                    catch (Exception _exe)
                                                    {
                                                        error_list += _exe.Message + " | ";
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception _exe)
                                        {
                                            error_list += _exe.Message + " | ";
                                        }
                                    }
                                }
                            }
                            catch (Exception _exe)
                            {
                                error_list += _exe.Message + " | ";
                            }
                        }
                    }
                }
                catch
                {
                }
                try
                {
                    // Each mapping's entries are walked in order, and found is reset per mapping.
                    // After an entry whose SymbolName is in setup, every later entry with a
                    // ParentID other than "0" and an untyped spec is promoted. Example: entries A
                    // (in setup), B (parent "5"), C (parent "0") promote only B.
                    foreach (SharedResources.PartNoMapping val in SharedResources.PartNoRemapping.Values)
                    {
                        bool found = false;
                        foreach (SharedResources.PartNoMapping.MappingEntry sub_doc in val.Mappings)
                        {
                            if (!string.IsNullOrEmpty(sub_doc.SymbolName))
                            {
                                // The entry that is in setup is not promoted itself; it only turns
                                // on promotion for the entries after it.
                                if (setup.Contains(sub_doc.SymbolName))
                                {
                                    found = true;
                                }
                                else if (found && sub_doc.ParentID != "0")
                                {
                                    // SymbolName is used as it stands here, without ToUpper, so
                                    // the match depends on its case agreeing with the spec keys.
                                    if (specs.TryGetValue(sub_doc.SymbolName, out SymbolSpec doctype))
                                    {
                                        if (string.IsNullOrEmpty(doctype.mo_class))
                                        {
                                            // Only an empty type is filled. A spec that already
                                            // has a type keeps it.
                                            doctype.mo_class = "universal-interface";
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception _exe)
                {
                    error_list += _exe.Message + " | ";
                }

                // Main pass. It has to run after the type promotion above, because the type checks
                // further down read mo_class.
                foreach (FTCircuit scm in prj._f4252_)
                {
                    System.Collections.Generic.List<FTComponent> to_remove = new System.Collections.Generic.List<FTComponent>();
                    System.Collections.Generic.List<FTConnector> connectorList = new System.Collections.Generic.List<FTConnector>();

                    foreach (FTComponent comp in scm.Components)
                    {

                        try
                        {
                            if (!string.IsNullOrEmpty(comp.DKI.sym_name))
                            {
                                string design_number = comp.DKI.sym_name.ToUpper();
                                try
                                {
                                    // For these two names the spec is chosen from the circuit's
                                    // file name instead. Example: "abc_2.xml" gives "ABC_2", which
                                    // is cut at the first underscore to "ABC". If specs has "ABC",
                                    // that spec is used and recorded in _f3959_; otherwise the
                                    // original name stays. A null file_name throws here and is
                                    // logged.
                                    if (design_number == "CONFDV" || design_number == "CONFCYL")
                                    {
                                        // Get filename without extension and convert to uppercase
                                        string check_spec = System.IO.Path.GetFileNameWithoutExtension(scm.file_name).ToUpperInvariant();
                                        bool IsSpecialDrawingType = check_spec.Contains("_");
                                        if (IsSpecialDrawingType)
                                        {
                                            check_spec = check_spec.Remove(check_spec.IndexOf('_'));
                                        }
                                        if (specs.ContainsKey(check_spec))
                                        {
                                            design_number = check_spec;
                                            comp._f3959_ = design_number;
                                        }

                                    }

                                }
                                catch (Exception _exe)
                                {
                                    error_list += _exe.Message + " | ";
                                }
                                // Everything below in this iteration applies only to components
                                // that have a spec.
                                if (specs.ContainsKey(design_number))
                                {

                                    SymbolSpec doctype = specs[design_number];
                                    try
                                    {
                                        // The part of label_component with a positive width is hidden.
                                        // Zero-width ones keep their current visibility.
                                        if (comp.label_component != null && comp.label_component.GraphProps.extent.Width > 0)
                                        {
                                            comp.label_component.GraphProps.visible = false;
                                        }

                                    }
                                    catch (Exception _exe)
                                    {
                                        error_list += _exe.Message + " | ";
                                    }
                                    try
                                    {
                                        // Text positions are collected once per spec. After the
                                        // first component fills con_descr_pos, later components
                                        // with the same spec skip this block, unless the catch
                                        // below reset it to null.
                                        if (doctype.con_descr_pos == null)
                                        {
                                            foreach (FTConnector con in comp.GetAllConnectors(connectorList))
                                            {
                                                // A connector takes part only if it has both a label
                                                // component and an ident.
                                                if (con.label_component != null && con._f2d74_ != null)
                                                {
                                                    if (doctype.con_descr_pos == null || !doctype.con_descr_pos.ContainsKey(con._f2d74_.ToUpper()))
                                                    {
                                                        FTComponent text = con.label_component;
                                                        // Only labels with _f35b6_ set produce a position
                                                        // entry.
                                                        if (text._f35b6_)
                                                        {
                                                            ConnectorTextPos con_descr = new ConnectorTextPos();
                                                            PointD abs_org = con.Center;
                                                            // The offset is the label origin relative to the
                                                            // connector center, shifted to the alignment anchor.
                                                            // Example: origin (12,5), center (10,4), width 6,
                                                            // height 4: right alignment gives X 2+6=8, center
                                                            // gives 2+3=5, and bottom alignment gives Y 1+4=5.
                                                            con_descr._f3d37_ = new PointD(text.GraphProps.origin.X - abs_org.X, text.GraphProps.origin.Y - abs_org.Y);

                                                            FTComponent.ComponentGraphics.FTTextBox txtbox = text.GraphProps.text_box;
                                                            con_descr.halign = txtbox.halign;
                                                            if (con_descr.halign == FTComponent.ComponentGraphics._f354f_.Right)
                                                            { con_descr._f3d37_.X += text.GraphProps.extent.Width; }
                                                            else if (con_descr.halign == FTComponent.ComponentGraphics._f354f_.Center)
                                                            { con_descr._f3d37_.X += text.GraphProps.extent.Width / 2; }

                                                            con_descr.valign = txtbox.valign;
                                                            if (con_descr.valign == FTComponent.ComponentGraphics._f3550_.Bottom)
                                                            { con_descr._f3d37_.Y += text.GraphProps.extent.Height; }
                                                            else if (con_descr.valign == FTComponent.ComponentGraphics._f3550_.Center)
                                                            { con_descr._f3d37_.Y += text.GraphProps.extent.Height / 2; }

                                                            if (doctype.con_descr_pos == null)
                                                            {
                                                                // The dictionary is created with the comparer taken
                                                                // from comp.ConnectorCount.
                                                                doctype.con_descr_pos = new System.Collections.Generic.Dictionary<string, ConnectorTextPos>(comp.ConnectorCount);
                                                            }
                                                            // The key is the upper-case ident. Two connectors
                                                            // whose idents differ only in case make Add throw;
                                                            // the catch then drops the whole dictionary, and the
                                                            // next component with this spec tries again.
                                                            doctype.con_descr_pos.Add(con._f2d74_.ToUpper(), con_descr);
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception _exe)
                                    {
                                        doctype.con_descr_pos = null;
                                        error_list += _exe.Message + " | ";
                                    }
                                    try
                                    {
                                        // With conversion on and a mapping present, designations
                                        // are replaced, the originals are saved by connector ID,
                                        // and the first label line is updated. Otherwise any saved
                                        // originals are written back, so a later call with the
                                        // flag off restores the earlier designations. Exceptions
                                        // here are dropped without being logged.
                                        if (convert_connector_descriptions && doctype.connector_mapping != null)
                                        {
                                            foreach (FTConnector con in comp.GetAllConnectors(connectorList))
                                            {
                                                if (!string.IsNullOrEmpty(con.designation) && doctype.connector_mapping.TryGetValue(con.designation, out string new_designation))
                                                {
                                                    ori_con_designations[con.ID] = con.designation;
                                                    con.designation = new_designation;
                                                    if (con.label_component != null)
                                                    {
                                                        // Keeps the visible label text in step with the new
                                                        // designation by overwriting the first line of its
                                                        // text box.
                                                        con.label_component.GraphProps.text_box.lines[0] = con.designation;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (FTConnector con in comp.GetAllConnectors(connectorList))
                                            {
                                                if (ori_con_designations.TryGetValue(con.ID, out string old_designation))
                                                {
                                                    con.designation = old_designation;
                                                    if (con.label_component != null)
                                                    {
                                                        con.label_component.GraphProps.text_box.lines[0] = con.designation;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }

                                    {
                                        // Copies the spec data onto the component. The type
                                        // relationship is created only when the spec has a type,
                                        // and the designation is overridden only when the spec
                                        // gives one.
                                        if (!string.IsNullOrEmpty(doctype.mo_class))
                                        {
                                            comp._f394c_ = new FTComponent.MORelationship();
                                            comp._f394c_.mo_class = doctype.mo_class;
                                        }

                                        comp._f3954_ = doctype._f3954_;
                                        comp._f3878_ = doctype._f3d39_;

                                        if (!string.IsNullOrEmpty(doctype.designation))
                                        {
                                            comp.designation = doctype.designation;
                                        }
                                        // cm_id takes the designation after the possible override
                                        // above, so it matches what the component now shows.
                                        comp._f340c_.cm_id = comp.designation;
                                        comp._f340c_.designating_system = doctype.designating_system;
                                        comp._f340c_.blueprint_object = true;

                                        // When _f3878_ is set from the spec, display_in_parts_lists is always
                                        // cleared.
                                        if (comp._f3878_)
                                        {
                                            comp.display_in_parts_lists = false;
                                        }

                                        // These checks call EndsWith on mo_class, so a spec with a
                                        // null type throws here. The exception is caught by the
                                        // per-component handler and the rest of this block is
                                        // skipped for that component.
                                        if (doctype.mo_class.EndsWith("-contact") || doctype.mo_class.EndsWith("-interface") || doctype.mo_class.EndsWith("solenoid-coil") || doctype.mo_class.EndsWith("2d-socket") || doctype.mo_class.EndsWith("solenoid-valve-coil"))
                                        {
                                            // Contact types renumber all connectors A1, A2, ... in
                                            // the order GetAllConnectors returns them, overwriting
                                            // their existing idents.
                                            if (doctype.mo_class.EndsWith("-contact"))
                                            {
                                                int region_no = 1;
                                                foreach (FTConnector con in comp.GetAllConnectors(connectorList))
                                                {
                                                    con._f2d74_ = "A" + region_no.ToString();
                                                    region_no++;
                                                }
                                            }
                                            // When the component has no virtual connector, one is
                                            // chosen in this order: an "E" ElectricLabel connector
                                            // without data, then the hidden label connector, then
                                            // a new "E" label at (0,0) on the first layer. The
                                            // chosen connector's data is replaced with the contact
                                            // marker in every case.
                                            if (comp.FindVirtualConnector() == null)
                                            {
                                                FTConnector new_label = null;
                                                FTConnector check = comp.FindConnectorByIdent("E");
                                                if (check != null && check.domain == FTObject.Domain.ElectricLabel && check._f39a5_ == null)
                                                {
                                                    new_label = check;
                                                }
                                                if (new_label == null)
                                                {
                                                    check = comp.FindHiddenLabelConnector();
                                                    if (check != null)
                                                    {
                                                        new_label = check;
                                                    }
                                                }
                                                if (new_label == null)
                                                {
                                                    new_label = new FTConnector(FTObject.Domain.ElectricLabel);
                                                    new_label._f2d74_ = "E";
                                                    new_label.GraphProps._f3997_ = new PointD(0, 0);
                                                    comp.AddConnector(comp.GraphProps.Layers[0], new_label);
                                                }
                                                new_label._f39a5_ = new FTConnector.ConnectorData();
                                                new_label._f39a5_._f3986_ = true;
                                                new_label._f39a5_.description = "~ElectricContact";
                                            }
                                            {
                                                // Whatever FindVirtualConnector returns at this
                                                // point is hidden. The lookup is repeated because
                                                // the branch above may have changed the connectors.
                                                FTConnector bp_con = comp.FindVirtualConnector();
                                                if (bp_con != null)
                                                {
                                                    bp_con.GraphProps.visible = false;
                                                }
                                            }
                                        }
                                        // Exact match only: every ElectricLabel connector of a
                                        // "2d-object" gets fresh data with the "electric-plug"
                                        // marker, replacing any data it had.
                                        if (doctype.mo_class.Equals("2d-object"))
                                        {
                                            foreach (FTConnector con in comp.GetAllConnectors())
                                            {
                                                try
                                                {
                                                    if (con.domain == FTObject.Domain.ElectricLabel)
                                                    {
                                                        con._f39a5_ = new FTConnector.ConnectorData();
                                                        con._f39a5_._f154a_ = "electric-plug";
                                                    }
                                                }
                                                catch (Exception _exe)
                                                {
                                                    error_list += _exe.Message + " | ";
                                                }
                                            }
                                        }
                                        // Valves, motor controllers and motors get interface
                                        // markers on their electric connectors, and their
                                        // pneumatic connectors are counted per side.
                                        if (doctype.mo_class.EndsWith("-valve") || doctype.mo_class.StartsWith("motor-controller") || doctype.mo_class.EndsWith("-motor") ||
                                                (
                                                    String.IsNullOrEmpty(doctype.mo_class) && (doctype.designation == "Q" || doctype.designation == "QM") && doctype.requirements != null && doctype.requirements.Count > 0)
                                                )
                                        {
                                            int left_conns = 0;
                                            int right_conns = 0;
                                            foreach (FTConnector con in comp.GetAllConnectors(connectorList))
                                            {
                                                try
                                                {
                                                    // Label connectors are treated as valve coils when
                                                    // the type ends in "-valve" or when the owning
                                                    // component has _f38d1_ set.
                                                    if (con.domain == FTObject.Domain.ElectricLabel && (doctype.mo_class.EndsWith("-valve") || con.component._f38d1_ == true))
                                                    {
                                                        con._f39a5_ = new FTConnector.ConnectorData();
                                                        con._f39a5_._f154a_ = "solenoid-valve-coil-target";
                                                        // The side comes from the dominant axis of _f3997_:
                                                        // with the larger horizontal part, X<0 means left;
                                                        // otherwise Y>0 means left. Examples: (-3,1) is
                                                        // left, (1,3) is left, (2,-5) is right, and (2,2)
                                                        // falls to the Y test and is left.
                                                        bool isX = Math.Abs(con.GraphProps._f3997_.X) > Math.Abs(con.GraphProps._f3997_.Y);
                                                        if (isX && con.GraphProps._f3997_.X < 0 || !isX && con.GraphProps._f3997_.Y > 0)
                                                        {
                                                            // An existing ident is kept unless it is empty or
                                                            // contains "default.". Only those idents are
                                                            // replaced with LE or RE.
                                                            if (!String.IsNullOrEmpty(con._f2d74_) && !con._f2d74_.Contains("default."))
                                                            {
                                                                ;
                                                            }
                                                            else
                                                            {
                                                                con._f2d74_ = "LE";
                                                            }
                                                            con._f39a5_.description = "~ElectricValveActuation";
                                                            // _f398b_ records the side: true for left, false for
                                                            // right. The requirements below may override it.
                                                            con._f39a5_._f398b_ = true;
                                                        }
                                                        else
                                                        {
                                                            if (!String.IsNullOrEmpty(con._f2d74_) && !con._f2d74_.Contains("default."))
                                                            {
                                                                ;
                                                            }
                                                            else
                                                            {
                                                                con._f2d74_ = "RE";
                                                            }
                                                            con._f39a5_.description = "~ElectricValveActuation";
                                                            con._f39a5_._f398b_ = false;
                                                        }
                                                        try
                                                        {
                                                            // A requirement whose connector equals the ident
                                                            // (exact, case-sensitive) sets _f398b_ by whether
                                                            // its _f3d36_ starts with "L". If several
                                                            // requirements match, the last one wins.
                                                            if (doctype.requirements != null && doctype.requirements.Count > 0)
                                                            {
                                                                foreach (SymbolRequirement req in doctype.requirements)
                                                                {
                                                                    if (req.connector == con._f2d74_)
                                                                    {
                                                                        con._f39a5_._f398b_ = req._f3d36_.StartsWith("L");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception _exe)
                                                        {
                                                            error_list += _exe.Message + " | ";
                                                        }
                                                    }
                                                    else if (con.domain == FTObject.Domain.ElectricLabel && doctype.mo_class.StartsWith("motor-controller"))
                                                    {
                                                        con._f39a5_ = new FTConnector.ConnectorData();
                                                        con._f39a5_._f154a_ = "controller-interface-target";
                                                    }
                                                    else if (con.domain == FTObject.Domain.ElectricSinglePole && doctype.mo_class.StartsWith("motor-controller"))
                                                    {
                                                        con._f39a5_ = new FTConnector.ConnectorData();
                                                        con._f39a5_._f154a_ = "controller-interface-target";
                                                    }
                                                    else if (con.domain == FTObject.Domain.ElectricLabel && doctype.mo_class.EndsWith("-motor"))
                                                    {
                                                        con._f39a5_ = new FTConnector.ConnectorData();
                                                        con._f39a5_._f154a_ = "motor-interface-target";
                                                    }
                                                    else if (con.domain == FTObject.Domain.ElectricSinglePole && doctype.mo_class.EndsWith("-motor"))
                                                    {
                                                        con._f39a5_ = new FTConnector.ConnectorData();
                                                        con._f39a5_._f154a_ = "motor-interface-target";
                                                    }
                                                    else if (con.domain == FTObject.Domain.Pneumatic)
                                                    {
                                                        // Top and Right positions count as right. Every
                                                        // other position returned by _f39c9_ counts as left.
                                                        FTConnector.Pos con_pos = con._f39c9_();
                                                        if (con_pos == FTConnector.Pos.Top || con_pos == FTConnector.Pos.Right)
                                                        {
                                                            right_conns++;
                                                        }
                                                        else
                                                        {
                                                            left_conns++;
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }

                                            }
                                            // The counts are stored on the spec, so when several
                                            // components share a spec, the last one processed
                                            // decides the values.
                                            doctype._f3d3b_ = left_conns;
                                            doctype._f3d3c_ = right_conns;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception _exe)
                        {
                            error_list += _exe.Message + " | ";
                        }
                    }
                    try
                    {
                        foreach (FTComponent comp in to_remove)
                        {
                            scm.Components.Remove(comp);
                        }
                    }
                    catch (Exception _exe)
                    {
                        error_list += _exe.Message + " | ";
                    }

                    // For each component whose spec has text positions, this loop formats the
                    // offset of every matching connector as ";x,y;", rounded to one decimal with
                    // any comma turned into a dot. Example: (8.04, 3.5) gives ";8,3.5;" even in a
                    // culture with comma decimals.
                    foreach (FTComponent comp in scm.Components)
                    {
                        // Only null is excluded here, so an empty symbol name is upper-cased and
                        // looked up like any other key.
                        if (comp.DKI.sym_name != null)
                        {
                            string design_number = comp.DKI.sym_name.ToUpper();
                            if (specs.ContainsKey(design_number))
                            {
                                SymbolSpec doctype = specs[design_number];
                                if (doctype.con_descr_pos != null)
                                {
                                    System.Text.StringBuilder measure_list = new System.Text.StringBuilder();
                                    foreach (FTConnector con in comp.GetConnectorsInOrder(true, true, false))
                                    {
                                        if (con._f2d74_ != null && doctype.con_descr_pos.ContainsKey(con._f2d74_.ToUpper()))
                                        {
                                            ConnectorTextPos descr = doctype.con_descr_pos[con._f2d74_.ToUpper()];
                                            measure_list.Append($";{Math.Round(descr._f3d37_.X, 1).ToString().Replace(',', '.')},{Math.Round(descr._f3d37_.Y, 1).ToString().Replace(',', '.')};");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                {
                    // Adds an alias key+"_N" for every key, pointing at the same spec. Example:
                    // {"V1"} becomes {"V1","V1_N"}. The aliases are gathered in new_dict first
                    // because adding to specs while enumerating its Keys would throw. An existing
                    // "_N" key is overwritten, and a second call also adds "_N_N" keys.
                    System.Collections.Generic.Dictionary<string, SymbolSpec> new_dict = new System.Collections.Generic.Dictionary<string, SymbolSpec>(specs.Count);
                    foreach (string key in specs.Keys)
                    {
                        new_dict[key + "_N"] = specs[key];
                    }
                    foreach (var kvp in new_dict)
                    {
                        specs[kvp.Key] = kvp.Value;
                    }
                }

            }
            catch (Exception _exe)
            {
                // Catches anything the inner handlers let through, so the method always returns
                // the collected text instead of throwing.
                error_list += _exe.Message + " | ";
            }
            return error_list;
        }
        /// <summary>
        /// Returns true when the Ident lookup gives a non-empty string for the upper-case design
        /// number. Ident is created over X_VARIANTS.db in SharedResources.DatabasePath when it is
        /// null, and also on every call while that file doesn't exist. When _f3be1_ is set, a
        /// missing "%" prefix is added first. A null design number or any exception gives false.
        /// </summary>
        public bool _f13b5_(string designNumber)
        {
            try
            {
                string db_path = System.IO.Path.Combine(SharedResources.DatabasePath, "X_VARIANTS.db");
                if (Ident == null || !System.IO.File.Exists(db_path))
                {
                    Ident = new _c14d_(db_path, "ZalleviaSymbols", false);
                }

                if (oldSymbols && !string.IsNullOrEmpty(designNumber) && !designNumber.StartsWith("%"))
                    designNumber = "%" + designNumber;
                string arr = Ident._f2bd5_(designNumber.ToUpper());
                if (arr != null && arr.Length > 0)
                    return true;

            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Linear search of dbList for the first record whose type equals the argument exactly
        /// (case-sensitive). Returns null for empty input, no match or any exception.
        /// </summary>
        public XMLInOut.DkiDbStruct _f1e09_(string type)
        {
            try
            {
                if (string.IsNullOrEmpty(type))
                {
                    return null;
                }
                foreach (XMLInOut.DkiDbStruct db in dbList)
                {
                    if (db.type == type)
                    {
                        return db;
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// The part number is upper-cased and compared exactly with _f2831_, and the first matching
        /// record wins. Note that the flag passed to _f487f_ is the inverse of isFd. Empty input,
        /// no match or an exception gives null.
        /// </summary>
        public string _f3bf3_(string part_nr, bool isFd)
        {
            try
            {
                if (string.IsNullOrEmpty(part_nr))
                {
                    return null;
                }
                part_nr = part_nr.ToUpper();
                foreach (XMLInOut.DkiDbStruct db in dbList)
                {
                    if (db._f2831_ == part_nr)
                    {
                        return db._f487f_(!isFd);
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Same search as _f3bf3_, but returns the whole record instead of a derived string.
        /// </summary>
        public XMLInOut.DkiDbStruct _f1e08_(string part_nr)
        {
            try
            {
                if (string.IsNullOrEmpty(part_nr))
                {
                    return null;
                }
                part_nr = part_nr.ToUpper();
                foreach (XMLInOut.DkiDbStruct db in dbList)
                {
                    if (db._f2831_ == part_nr)
                    {
                        return db;
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Resolves the type through _f1e09_ and returns _f487c_ when isFd is true, otherwise the
        /// record's sym. Returns null when no record has this type.
        /// </summary>
        public string _f1e0a_(string type, bool isFd)
        {
            try
            {
                if (string.IsNullOrEmpty(type))
                {
                    return null;
                }
                XMLInOut.DkiDbStruct db = _f1e09_(type);
                if (db != null && db.type == type)
                {
                    if (isFd)
                    {
                        return db._f487c_;
                    }
                    return db.sym;
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Depth-first search: the circuits of this node first, then each child node in order. Each
        /// sheet description is upper-cased and split on ';', and a code is returned on a
        /// case-insensitive match of the whole code. Example: "pd123;X9" with isFd false and
        /// part_nr "x9" caches "123", then matches "X9". A null tree throws inside the try and
        /// yields null.
        /// </summary>
        private FTCircuit FindCircuitByPartNumber(string part_nr, FTTreeNode tree, bool isFd)
        {
            if (part_nr == null || part_nr.Length < 1)
            {
                return null;
            }
            try
            {
                if (tree.Circuits != null)
                {
                    foreach (FTCircuit sheet in tree.Circuits)
                    {
                        if (!string.IsNullOrEmpty(sheet.description))
                        {
                            string[] desig_codes = sheet.description.ToUpper().Split(";".ToCharArray());
                            foreach (string desig_code in desig_codes)
                            {
                                if (isFd)
                                {
                                    if (desig_code.StartsWith("PF"))
                                    {
                                        // Only codes seen before a match are cached, because the
                                        // early return stops the scan. The key is the code without
                                        // its two-letter prefix, already upper-case.
                                        PartNoCacheFD[desig_code.Substring(2)] = sheet;
                                    }
                                }
                                else
                                {
                                    if (desig_code.StartsWith("PD"))
                                    {
                                        PartNoCacheDKI[desig_code.Substring(2)] = sheet;
                                    }
                                }
                                // Compares the whole code, so "123" does not match the code
                                // "PD123". The comparison ignores case using the current culture.
                                if (String.Compare(desig_code, part_nr, true) == 0)
                                {
                                    return sheet;
                                }
                            }
                        }
                    }
                }
                if (tree.TreeNodes != null)
                {
                    foreach (FTTreeNode child_tree in tree.TreeNodes)
                    {
                        // The first child subtree that returns a circuit ends the search, so later
                        // subtrees are neither searched nor cached.
                        FTCircuit found = FindCircuitByPartNumber(part_nr, child_tree, isFd);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

    }
}
