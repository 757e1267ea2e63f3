/*
 * Reads application settings from an older registry layout and serves them through the lookups and
 * list visits that RegistrySettingsReader defines. GetRegistryValue takes a setting name and
 * chooses where that value lives under m_RegistryPath: the \Default, \Professional,
 * \ComponentLibrary or \DataBase subkey, or the path itself. A few names are read under another
 * value name, and two values are rewritten on the way out. The three Visit overloads fill list
 * options by walking numbered child keys: Tab0, Tab1, … under a key named by the option's Ident,
 * and Db0, … and Trans0, … under the shared DataBase key. Each Visit empties or creates the
 * option's list before reading, and any exception is written to trace and swallowed, keeping
 * whatever entries were read before it.
 */
using System;
using System.Collections.Generic;
using ValdeVan.FluidTools.Config.Base.Options;
using Microsoft.Win32;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Changes only where values are looked up and how list options are read. The base class
    /// supplies m_RegistryPath, the two-argument GetRegistryValue and OpenSubKeyForReading, and
    /// every read in this class goes through them.
    /// </summary>
    public class LegacyRegistrySettingsReader : RegistrySettingsReader
    {
        /// <summary>
        /// The registry path is passed unchanged to the base class. Every lookup below builds on it
        /// as m_RegistryPath, either alone or with a subkey suffix.
        /// </summary>
        protected internal LegacyRegistrySettingsReader(string registryPath)
            : base(registryPath)
        {
        }

        /// <summary>
        /// Maps one setting name to a registry location and returns the value found there, or
        /// whatever the two-argument overload yields when nothing is stored. Most names are read
        /// unchanged from the subkey chosen by their case group. A few are read under a different
        /// value name, and SimOutputInterval and UnitSystem are reshaped before they are returned.
        /// </summary>
        protected override object GetRegistryValue(string name)
        {
            // The case labels fall through in groups, so a name anywhere inside a group is read
            // from that group's subkey. A new setting must be added to the group whose subkey
            // stores it; otherwise it drops to the default branch and is read from m_RegistryPath
            // itself.
            switch (name)
            {
                    // ToolStrip 1 - File
                case "ToolStripFileEditX":
                case "ToolStripFileEditY":
                    // ToolStrip 2 - Transform
                case "ToolStripAlignTransformX":
                case "ToolStripAlignTransformY":
                    // ToolStrip 3 - View
                case "ToolStripViewX":
                case "ToolStripViewY":
                    // ToolStrip 4 - Help
                case "ToolStripHelpX":
                case "ToolStripHelpY":
                    // ToolStrip 5 - Draw
                case "ToolStripDrawX":
                case "ToolStripDrawY":
                    // ToolStrip 6 - Pen brush
                case "ToolStripPenBrushX":
                case "ToolStripPenBrushY":
                    // ToolStrip 7 - Snap
                case "ToolStripSnapX":
                case "ToolStripSnapY":
                    // ToolStrip 8 - Layer
                case "ToolStripLayerX":
                case "ToolStripLayerY":
                    // ToolStrip 9 - Dimension
                case "ToolStripDimensionX":
                case "ToolStripDimensionY":
                    // ToolStrip 10 - Simulate
                case "ToolStripSimulateX":
                case "ToolStripSimulateY":
                    // ToolStrip 11 - Diagnosis
                case "ToolStripDiagnosisX":
                case "ToolStripDiagnosisY":
                    // Options page "Frame editor"
                case "FrameDesignationText":
                    // Options page "Language"
                case "LanguageProgram":
                case "LanguageProductCatalogue":
                    // Options page "Valves"
                case "RenderMode":
                case "ValveActPosCompat":
                    // Options page "Insert symbols"
                case "PasteStickToMouse":
                    // Options page "Component libary"
                case "ShowComponentTooltip":
                    // Options page "Insert text"
                case "SmartTextMove":
                case "ProtectConnectorTexts":
                    // Options page "Files"
                case "AutoReloadFile":
                    // Options pag "Start up"
                case "ScreenResolution":
                case "IDC":
                case "AutoScaleMinSize":
                case "AutoScaleMode":
                case "CloseTextboxOnEnter":
                case "EnableDefineConnectors":
                    // Options page "General"
                case "OldReferenceStandard":
                    // Options page "Special options"
                case "ShowDiagnosisToolStrip":
                    // Options page "The expert"
                case "ExpertMode":
                    // Options page "Drawing"
                case "SimDebug":
                    // Options page "Simulation"
                case "NoDiagramSamples":
                    // Options page "Simulation"
                case "SimSlowMotionFactor":
                case "SimSyncScreen":
                    // Options page "Colors grafcet"
                case "GrafcetMode":
                case "GrafcetEnableMonitoring":
                case "GrafcetColorStepActive":
                case "GrafcetColorTransitionEnabled":
                case "GrafcetColorActionActive":
                case "GrafcetColorActionWaiting":
                case "GrafcetColorActionCondFalse":
                    // Options page "Colors functions"
                case "LineColorHydNoPress":
                case "LineColorHydPress":
                case "LineColorHydVapor":
                case "LineColorPneuNoPress":
                case "LineColorPneuPress":
                case "LineColorPneuVacuum":
                case "LineColorElNoCurrent":
                case "LineColorElCurrent":
                case "LineColorDigiLo":
                case "LineColorDigiHi":
                    // Options page "Colors functions"
                case "ElLineColorBasedOnPot":
                    // Options page "Colors functions"
                case "IdealLines":
                    // Options page "Colors functions"
                case "EnableSound":
                    // Options page "Sounds options"
                case "SoundBuzzer":
                case "SoundCylinder":
                case "SoundRelay":
                case "SoundSwitch":
                case "SoundValve":
                    // Options page "Measurment"
                case "IgnoreValueRange":
                    // Options page "DDE"
                case "EnableDDEConnection":
                case "DDEServerName":
                    // Options page "Simulation params"
                case "PhysicalEnvironmentAmbientTempValue":
                case "PhysicalEnvironmentAmbientTempUnit":
                case "PhysicalEnvironmentAtmosPressValue":
                case "PhysicalEnvironmentAtmosPressUnit":
                case "PhysicalFluidInitTempValue":
                case "PhysicalFluidInitTempUnit":
                case "PhysicalFluidDensity40Value":
                case "PhysicalFluidDensity40Unit":
                case "PhysicalFluidDensity100Value":
                case "PhysicalFluidDensity100Unit":
                case "PhysicalFluidKinVisco40Value":
                case "PhysicalFluidKinVisco40Unit":
                case "PhysicalFluidKinVisco100Value":
                case "PhysicalFluidKinVisco100Unit":
                case "PhysicalFluidSpecHeatValue":
                case "PhysicalFluidSpecHeatUnit":
                case "PhysicalFluidBulkModSimValue":
                case "PhysicalFluidBulkModSimUnit":
                    // Options page "Show/hide attributes"
                case "ShowActuatedCloserAsOpener":
                    // Options page "Dialogs"
                case "HideDlgHelpButton":
                case "ModelessDialogs":
                    // Options page "Display attributes"
                case "Show_F":
                case "Show_v":
                case "Show_a":
                case "Show_O":
                case "Show_q":
                case "Show_p":
                case "Show_U":
                case "Show_I":
                case "Show_D":
                    // Options page "Display attributes"
                case "Default_F_unit":
                case "Default_m_unit":
                case "Default_v_unit":
                case "Default_a_unit":
                case "Default_p_unit":
                case "Default_q_pneu_unit":
                case "Default_q_hyd_unit":
                case "Default_U_unit":
                case "Default_I_unit":
                case "Default_Vol_unit":
                case "Default_rpm_unit":
                case "Default_Per_unit":
                    // Options page "Animation"
                case "ShowFlowDirection":
                case "ShowFlowAnimation":
                    // Options page "Attributes"
                case "Show_units":
                case "NumberOfDecimals":
                    // Options page "General"
                case "OpenFilesMaximized":
                case "ShowConnectorSnap":
                    // Options page "Drawing area"
                case "ShowPageBorders":
                    // Options page "Grid"
                case "SnapToGrid":
                case "GridWidth":
                case "GridUnit":
                case "ShowGrid":
                case "GridStyle":
                    // Options page "Directories"
                case "FolderLocationCircuits":
                case "FolderLocationProjects":
                case "FolderLocationLibraries":
                case "FolderLocationDrawingFrames":
                case "FolderLocationListsAndTables":
                case "FolderLocationPresentations":
                case "FolderLocationDida":
                    // Options page "File handling"
                case "CompressFiles":
                case "CreateBackupFiles":
                case "WriteLockFiles":
                case "SaveNewProjectAsSingleFile":
                    // Options page "File handling"
                case "CreateFolderForNewProjects":
                    // Options page "File handling"
                case "InheritFromGlobalOptions":
                    // Options page "File handling"
                case "SpecialPrinterPropsDialog":
                    // Options page "General"
                case "EnableZalleviaOnlineServices":
                    // More legacies - percieved not-storable-in-professional-settings
                case "WindowMaximized":
                // Window geometry, search box, dock, insert and printer margin values from here
                // down are read from the same \Default subkey as the options-page names above.
                // Only the grouping comment separates the two sets.
                case "WindowX":
                case "WindowY":
                case "WindowWidth":
                case "WindowHeight":
                case "FuzzySearch":
                case "InsertBoxSearchColmn1":
                case "InsertBoxSearchColmn2":
                case "InsertBoxSearchColmn3":
                case "InsertBoxMaximized":
                case "InsertBoxX":
                case "InsertBoxY":
                case "InsertBoxWidth":
                case "InsertBoxHeight":
                case "InsertBoxShoppingBasketMaximized":
                case "InsertBoxShoppingBasketX":
                case "InsertBoxShoppingBasketY":
                case "InsertBoxShoppingBasketWidth":
                case "InsertBoxShoppingBasketHeight":
                case "SearchBoxMaximized":
                case "SearchBoxX":
                case "SearchBoxY":
                case "SearchBoxWidth":
                case "SearchBoxHeight":
                case "ComponentLibraryTopMost":
                case "ComponentLibraryDock":
                case "ComponentLibrarySymbolSize":
                case "ProjectTreeX":
                case "ProjectTreeY":
                case "ProjectTreeWidth":
                case "ProjectTreeHeight":
                case "ProjectTreeDock":
                case "LeftDockWidth":
                case "RightDockWidth":
                case "LeftDockActiveTab":
                case "RightDockActiveTab":
                case "ZoomKey":
                case "ReverseMouseWheelDirection":
                case "ShowInternalConnectorDesignation":
                case "IgnoreLinkLabelCase":
                case "AutoInsertFontSize":
                case "AutoInsertTypeString":
                case "SetTypeAttribAsIdentCode":
                case "AutoInsertMaxCount":
                case "InsertFluidDrawSymbolInsteadOfCatalogSymbol":
                case "AutoInsertAttribute":
                case "ProductSubSet":
                case "PrinterMarginLeft":
                case "PrinterMarginTop":
                case "PrinterMarginRight":
                case "PrinterMarginBottom":
                case "PartsListExportHeader":
                case "PartsListExportQuotation":
                case "PartsListExportDelimiter":
                    // Every name in the long group above is read under its own value name from
                    // m_RegistryPath + "\\Default". For example, path P and name "GridWidth"
                    // become the lookup (P\Default, GridWidth).
                    return GetRegistryValue(m_RegistryPath + "\\Default", name);

                // Read from the same \Default subkey, but the text of the value has every comma
                // replaced by a dot, so "0,25" comes back as the string "0.25". A value stored as
                // a number also comes back as a string, namely its ToString text.
                case "SimOutputInterval":
                    {
                        var tmp = GetRegistryValue(m_RegistryPath + "\\Default", name);
                        if (tmp != null)
                            return tmp.ToString().Replace(',', '.');

                        // When no value is found, null is returned here with no default, unlike
                        // UnitSystem below.
                        return null;
                    }

                case "UnitSystem":
                    {
                        // The cast with as turns any non-string value, such as a number stored as
                        // DWORD, into null, so that value takes the same path as a missing one.
                        var tmp = GetRegistryValue(m_RegistryPath + "\\Default", name) as string;
                        if (tmp != null)
                        {
                            // Each of the five recognised short names gets the prefix
                            // "UnitSystem"; for example, "ImperialUK" becomes
                            // "UnitSystemImperialUK". The comparisons are exact and
                            // case-sensitive, so "metricbar" matches none of them.
                            if (tmp == "MetricMPa")
                                return "UnitSystemMetricMPa";
                            if (tmp == "MetricBar")
                                return "UnitSystemMetricBar";
                            if (tmp == "ImperialUS")
                                return "UnitSystemImperialUS";
                            if (tmp == "ImperialUK")
                                return "UnitSystemImperialUK";
                            if (tmp == "UserDefined")
                                return "UnitSystemUserDefined";
                        }

                        // A missing, non-string or unrecognised value falls back to
                        // UnitSystemMetricMPa, so this case never returns null.
                        return "UnitSystemMetricMPa";
                    }

                // These four names are read from \Default under shorter value names that drop the
                // "Window" part: ComponentLibraryWindowX reads ComponentLibraryX, and so on. Each
                // case names its own value, so the X, Y, Width and Height mappings must be kept in
                // step by hand.
                case "ComponentLibraryWindowX":
                    return GetRegistryValue(m_RegistryPath + "\\Default", "ComponentLibraryX");
                case "ComponentLibraryWindowY":
                    return GetRegistryValue(m_RegistryPath + "\\Default", "ComponentLibraryY");
                case "ComponentLibraryWindowWidth":
                    return GetRegistryValue(m_RegistryPath + "\\Default", "ComponentLibraryWidth");
                case "ComponentLibraryWindowHeight":
                    return GetRegistryValue(m_RegistryPath + "\\Default", "ComponentLibraryHeight");

                    // Options page "Automatic updates"
                case "AutomaticUpdates":
                    // Options page "Add ons"
                case "EnableAddOns":
                    // Options page "Drawing frame editor"
                case "DrawingFrameEditor":
                    // Options page "UnplacedObjects"
                case "UnplacedObjects":
                    // Options page "DesignationFormatString"
                case "DesignationFormatStringFluidic":
                    // Options page "DesignationFormatString"
                case "DesignationFormatStringElectric":
                    // Options page "DesignationFormatString"
                case "DesignationFormatStringUserDefined":
                    // Options page "DesignationAutoEnumeration"
                case "AutoDesignationEnumeration":
                    // Options page "DesignationAutoEnumeration"
                case "AutoDesignationConsiderProject":
                    // Options page "ReferenceFormatString"
                case "ReferenceFormatString":
                    // Options page "ParamWindow"
                case "ReferenceSuppressInherited":
                    // Options page "Frame designations"
                case "FrameFluidicDesignationText":
                    // Options page "Frame designations"
                case "FrameElectricDesignationText":
                    // Options page "Frame designations"
                case "FrameUserDefinedDesignationText":
                    // Options page "Language"
                case "LanguageCustom":
                    // Options page "Language"
                case "TranslationTable":
                    // Options page "General"
                case "ShowRulers":
                    // Options page "Drawing area"
                case "ShowPageSplitters":
                    // Options page "Insert auto symbols"
                case "AutoLineDirection":
                    // Options page "Snap mode"
                case "SnapToEndPoint":
                    // Options page "Snap mode"
                case "SnapToMidPoint":
                    // Options page "Snap mode"
                case "SnapToCenter":
                    // Options page "Snap mode"
                case "SnapToIntersection":
                    // Options page "Snap mode"
                case "SnapToConnector":
                    // Options page "Directories"
                case "FolderLocationCustomDataBases":
                    // Options page "Directories"
                case "FolderLocationCustomTranslationTables":
                    // Options page "Dimensioning"
                case "ShowDimensionUnit":
                    // Options page "Dimensioning"
                case "AutoDimensioning":
                    // Options page "Dimensioning"
                case "DimensionUnit":
                    // Options page "Dimensioning"
                case "DimensionDecimals":
                    // Options page "Dimensioning"
                case "DimensionDefaultLayer":
                    // Options page "Dimensioning"
                case "DimensionScale":
                    // Options page "Strict connections"
                case "StrictConnections":
                    // Options page "Auto connect"
                case "EnableAutoConnect":
                    // Options page "Auto connect"
                case "AutoConnectPneumaticHorizontal":
                    // Options page "Auto connect"
                case "AutoConnectPneumaticVertical":
                    // Options page "Auto connect"
                case "AutoConnectElectricHorizontal":
                    // Options page "Auto connect"
                case "AutoConnectElectricVertical":
                    // Options page "Auto connect"
                case "AutoConnectHydraulicHorizontal":
                    // Options page "Auto connect"
                case "AutoConnectHydraulicVertical":
                    // Options page "Auto connect"
                case "AutoConnectDigitalHorizontal":
                    // Options page "Auto connect"
                case "AutoConnectDigitalVertical":
                    // Options page "Auto connect"
                case "AutoConnectGrafcetHorizontal":
                    // Options page "Auto connect"
                case "AutoConnectGrafcetVertical":
                    // Options page "Identification labels"
                case "ComponentIDFontSize":
                    // Options page "Identification labels"
                case "LineIDFontSize":
                    // Options page "Identification labels"
                case "ConnectorIDFontSize":
                    // Options page "Identification labels"
                case "TerminalIDFontSize":
                    // Options page "Text font size"
                case "DefaultTextFontSize":
                    // Options page "Text font size"
                case "CrossReferenceFontSize":
                    // Options page "Text font size"
                case "DimensionFontSize":
                    // Options page "Text font size"
                case "PartsListFontSize":
                    // Options page "Text font size"
                case "TerminalAssignmentDiagFontSize":
                    // Options page "Text font size"
                case "CableMapFontSize":
                    // Options page "Text font size"
                case "CableListFontSize":
                    // Options page "Text font size"
                case "TubeListFontSize":
                    // Options page "Text font size"
                case "WiringListFontSize":
                    // Options page "Text font size"
                case "ContactImageFontSize":
                    // Options page "Document warnings"
                case "MessageDrawingWarningDuplicatedIdentificationLabels":
                    // Options page "Document warnings"
                case "MessageDrawingWarningDuplicatedCrossReferenceLabels":
                    // Options page "Document warnings"
                case "MessageDrawingWarningUnresolvedObjectLinks":
                    // Options page "Document warnings"
                case "MessageDrawingWarningSuperimposedObjects":
                    // Options page "Document warnings"
                case "MessageDrawingWarningSuperimposedLines":
                    // Options page "Document warnings"
                case "MessageDrawingWarningLinesThroughConnectors":
                    // Options page "Document warnings"
                case "MessageDrawingWarningOpenPneumaticConnectors":
                    // Options page "Document warnings"
                case "MessageDrawingWarningOpenHydraulicConnectors":
                    // Options page "Document warnings"
                case "MessageDrawingWarningOpenElectricConnectors":
                    // Options page "Document warnings"
                case "MessageDrawingWarningOpenDigitalConnectors":
                    // Options page "Document warnings"
                case "MessageDrawingWarningObjectsOutsideDrawingArea":
                    // Options page "Document warnings"
                case "MessageDrawingWarningCyclicObjectReferences":
                    // Options page "Document warnings"
                case "MessageDrawingWarningIncompatibleConnections":
                    // Options page "Document warnings"
                case "MessageDrawingWarningAmbiguousTerminalStripReferences":
                    // Options page "Document warnings"
                case "MessageDrawingWarningUnassignedTerminals":
                    // Options page "Document warnings"
                case "MessageDrawingWarningUnassignedCables":
                    // Options page "Document warnings"
                case "MessageDrawingWarningMissingTranslationTexts":
                    // Options page "Document warnings"
                case "MessageDrawingWarningTranslatedNumbers":
                    // Options page "Document warnings"
                case "MessageDrawingWarningDigitalOutputsConnected":
                    // Options page "Document warnings"
                case "MessageDrawingWarningDigitalLoops":
                    // Options page "Document warnings"
                case "MessageDrawingWarningGrafcetConnections":
                    // Options page "Document warnings"
                case "MessageDrawingWarningGrafcetSyntax":
                    // Options page "Document warnings"
                case "MessageDrawingWarningInvalidParameterSet":
                    // Options page "Document warnings"
                case "MessageDrawingWarningCorrectedParameterSet":
                    // Options page "Document warnings"
                case "EnableBackgroundCheck":
                    // Options page "Export PDF"
                case "ExportPDFLinks":
                    // Every name in the group ending here is read from m_RegistryPath +
                    // "\\Professional" under the same value name. A name cannot sit in both this
                    // group and a \Default group, because a C# switch rejects duplicate case
                    // labels at compile time.
                    return GetRegistryValue(m_RegistryPath + "\\Professional", name);

                // The component library's selected tab and show-all flag live in their own
                // ComponentLibrary subkey, under the short value names SelectedTab and
                // ShowAllSymbols.
                case "ComponentLibrarySelectedTab":
                    return GetRegistryValue(m_RegistryPath + "\\ComponentLibrary", "SelectedTab");
                case "ComponentLibraryShowAllSymbols":
                    return GetRegistryValue(m_RegistryPath + "\\ComponentLibrary", "ShowAllSymbols");
                // The last selected database and translation table are both read from the DataBase
                // subkey. It is the same key whose Db and Trans child keys the Visit overloads
                // below walk.
                case "LastSelectedDataBase":
                    return GetRegistryValue(m_RegistryPath + "\\DataBase", "DataBase");
                case "LastSelectedTranslationTable":
                    return GetRegistryValue(m_RegistryPath + "\\DataBase", "TranslationTable");

                // Any name not listed above is read directly from m_RegistryPath with no subkey,
                // so an unknown or misspelt name ends up here rather than raising an error.
                default:
                    return GetRegistryValue(m_RegistryPath, name);
            }
        }

        /// <summary>
        /// Rebuilds the option's list of ComponentLibraryState entries, one for each child key
        /// Tab0, Tab1, … of the key named by option.Ident under m_RegistryPath. Unlike the two
        /// database visits, every tab that is read adds an entry, even one without a FileName
        /// value.
        /// </summary>
        public override void Visit(ComponentLibraryStateListOption option)
        {
            try
            {
                // The list is created when absent and cleared otherwise, so an existing instance
                // is reused and earlier entries are dropped before anything is read. When the key
                // is missing, the option ends with an empty list.
                if (option.Value == null)
                    option.Value = new List<ComponentLibraryState>();
                else
                    option.Value.Clear();

                // The key name comes from option.Ident, whereas the other two visits use the fixed
                // name DataBase.
                using (var key = OpenSubKeyForReading(m_RegistryPath, option.Ident))
                {
                    if (key == null)
                         return;

                    // SubKeyCount decides how many TabN names are tried. For a key with three
                    // child keys, Tab0, Tab1 and Tab2 are opened, so tabs are expected to be
                    // numbered from zero without gaps.
                    for (var index = 0; index < key.SubKeyCount; index++)
                    {
                        var state = new ComponentLibraryState();

                        var tabKeyName = "Tab" + index;

                        // Opened read-only for its whole subtree. The using disposes each tab key
                        // before the next index is tried, and any exception raised while reading
                        // it ends the whole loop through the outer catch.
                        using (var tabKey = key.OpenSubKey(tabKeyName, RegistryKeyPermissionCheck.ReadSubTree))
                        {
                            // nameof yields the plain text "FileName", so the registry value name
                            // follows the property name, and renaming the property changes which
                            // value is read.
                            var fileNameValue = tabKey.GetValue(nameof(ComponentLibraryState.FileName));

                            // Without a FileName value, FileName is not assigned here, but the
                            // state is still added below.
                            if (fileNameValue != null)
                                state.FileName = fileNameValue.ToString();

                            // Both Folders and its child Expanded are optional. When either is
                            // absent, the tab gets no expanded folders and reading carries on.
                            using (var foldersKey = tabKey.OpenSubKey("Folders"))
                            {
                                    if (foldersKey != null)
                                    {
                                        using (var expandedKey = foldersKey.OpenSubKey("Expanded"))
                                        {
                                            if (expandedKey != null)
                                            {
                                                // Values are fetched by the built names Folder1 …
                                                // FolderN, with N taken from ValueCount, so folder
                                                // numbering is one-based while tab numbering is
                                                // zero-based. With ValueCount 2, the names Folder1
                                                // and Folder2 are tried. Values under other names
                                                // raise the count but are never read themselves.
                                                for (var folderIndex = 0; folderIndex < expandedKey.ValueCount; folderIndex++)
                                                {
                                                    var folderValue = expandedKey.GetValue("Folder" + (folderIndex + 1));

                                                    // The text of each folder value found is added to
                                                    // m_RemoveCluster. A built name with no value is
                                                    // skipped without stopping the loop.
                                                    if (folderValue != null) 
                                                        state.m_RemoveCluster.Add(folderValue.ToString());
                                                }
                                            }
                                        }
                                    }
                            }

                            // Entries are added in TabN order, so list position follows the tab
                            // index for as long as no exception cuts the loop short.
                            option.Value.Add(state);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is traced and the exception is not rethrown, so the visit
                // returns normally with the tabs added before the failure.
                System.Diagnostics.Trace.WriteLine("Exception in LegacyRegistrySettingsReader.Visit(ComponentLibraryStateListOption): " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the list of DatabaseState entries from the child keys Db0, Db1, … of the
        /// DataBase key under m_RegistryPath. An entry is added only when its child key exists and
        /// holds a FileName value.
        /// </summary>
        public override void Visit(DatabaseStateListOption option)
        {
            try
            {
                // Same reset as in the component library visit: the list is emptied before
                // reading, so a missing DataBase key leaves an empty list.
                if (option.Value == null)
                    option.Value = new List<DatabaseState>();
                else
                    option.Value.Clear();

                using (var key = OpenSubKeyForReading(m_RegistryPath, "DataBase"))
                {
                    if (key == null)
                        return;

                    // SubKeyCount counts every child of DataBase, Trans keys included, so it only
                    // bounds the indices tried. With children Db0, Db1 and Trans0 the count is 3,
                    // so Db0, Db1 and Db2 are tried, and the missing Db2 is skipped by the null
                    // check below.
                    for (var index = 0; index < key.SubKeyCount; index++)
                    {
                        var tabKeyName = "Db" + index;

                        using (var tabKey = key.OpenSubKey(tabKeyName, RegistryKeyPermissionCheck.ReadSubTree))
                        {
                            if (tabKey != null)
                            {
                                // The value name comes from ComponentLibraryState.FileName through
                                // nameof, which gives the text "FileName". Database and
                                // translation table entries are read under that same name.
                                var fileNameValue = tabKey.GetValue(nameof(ComponentLibraryState.FileName));

                                // Child keys without a FileName value are dropped rather than
                                // added as empty entries.
                                if (fileNameValue != null)
                                {
                                    var state = new DatabaseState
                                    {
                                        FileName = fileNameValue.ToString()
                                    };

                                    option.Value.Add(state);
                                }
                            }
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {
                // As in the other visits, the error is traced and swallowed, and the list keeps
                // the databases read before it.
                System.Diagnostics.Trace.WriteLine("Exception in LegacyRegistrySettingsReader.DatabaseStateListOption: " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the TranslationTableState list in the same way, from the child keys Trans0,
        /// Trans1, … of the same DataBase key the database visit reads.
        /// </summary>
        public override void Visit(TranslationTableStateListOption option)
        {
            try
            {
                if (option.Value == null)
                    option.Value = new List<TranslationTableState>();
                else
                    option.Value.Clear();

                using (var key = OpenSubKeyForReading(m_RegistryPath, "DataBase"))
                {
                    if (key == null)
                        return;

                    // The bound again counts every child of DataBase. With Db0, Db1 and Trans0
                    // present, Trans0, Trans1 and Trans2 are tried, and only Trans0 yields an
                    // entry.
                    for (var index = 0; index < key.SubKeyCount; index++)
                    {
                        var tabKeyName = "Trans" + index;

                        using (var tabKey = key.OpenSubKey(tabKeyName, RegistryKeyPermissionCheck.ReadSubTree))
                        {
                            if (tabKey != null)
                            {
                                var fileNameValue = tabKey.GetValue(nameof(ComponentLibraryState.FileName));

                                // Only child keys with a FileName value produce an entry, and the
                                // text of that value becomes the state's FileName.
                                if (fileNameValue != null)
                                {
                                    var state = new TranslationTableState
                                    {
                                        FileName = fileNameValue.ToString()
                                    };

                                    option.Value.Add(state);
                                }
                            }
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {
                // Traced and swallowed; the entries read before the failure stay in option.Value.
                System.Diagnostics.Trace.WriteLine("Exception in LegacyRegistrySettingsReader.TranslationTableStateListOption: " + e.Message);
            }
        }
    }
}
