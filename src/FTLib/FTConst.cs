/*
 * Holds the program's shared text keys and settings as static members. These are tilde-prefixed
 * keys for catalog, view and parts-list attributes, dotted variants of some of them, title-block
 * placeholders, designation and cross-reference templates with their use flags, help topic ids,
 * and a table from configuration layer codes to text keys. Apart from the const members, every
 * value is a public static field that any code can reassign at run time. Fields built from other
 * fields are computed once when the type initializes, in declaration order, so later changes to a
 * source field do not reach them. IsWebLink is the only method and classifies a key by its prefix.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FTLib
{
    public static class FTConst
    {
        public static string Zallevia = "Zallevia";

        /// <summary>
        /// As const members, this and ScaleFactor are copied into each calling assembly at compile
        /// time, so changing either one needs those callers rebuilt as well.
        /// </summary>
        public const float DefaultFloatValue = 0.0f;
        public const double ScaleFactor = 1.016;

        #region Demo File names: Libraries and Prefix for Translation Tables

        public static string DemoLibraryName = "aslib6";
        /// <summary>
        /// Computed once from DemoLibraryName, giving "aslib6.mo" here and "aslib6.enc" below.
        /// Assigning a new DemoLibraryName later leaves both file names as they were.
        /// </summary>
        public static string DemoLibraryMoFile = DemoLibraryName + ".mo";
        public static string DemoLibraryEncFile = DemoLibraryName + ".enc";

        #endregion Demo File names: Libraries and Prefix for Translation Tables

        public static string UpdateDate = "update-date";
        /// <summary>
        /// Gives update-date=" with the opening quote included, so the attribute's value begins
        /// right after this text and the closing quote has to be found separately.
        /// </summary>
        public static string UpdateDateAttribute = UpdateDate + "=\"";
        public static char ParamSeparatorChar = '&';
        /// <summary>
        /// The string form of ParamSeparatorChar, taken once at initialization. The two only stay
        /// in step if neither is reassigned on its own.
        /// </summary>
        public static string ParamSeparator = ParamSeparatorChar.ToString();//"&";
        public static string CaretHash = "^#";

        #region Inject link to excel DKI Catalogs

        /// <summary>
        /// Every key from here through DKIWebSpareParts is the member name with a leading "~", for
        /// example "~DKIPartNumber".
        /// </summary>
        public static string FTParam = @"~FTParam";
        public static string FTPUnit = @"~FTPUnit";
        public static string FTPName = @"~FTPName";
        public static string FTPVar = @"~FTPVar";
        public static string KeyNone = @"~KeyNone";
        public static string KeyControl = @"~KeyControl";
        public static string KeyShift = @"~KeyShift";
        public static string Words = @"~Words";
        public static string TextID = @"~TextID";
        public static string PosNo = @"~PosNo";
        public static string DKISupplier = @"~DKISupplier";
        public static string Products = @"~Products";
        public static string DKISymbolName = @"~DKISymbolName";
        public static string DKIPartNumber = @"~DKIPartNumber";
        public static string DKICustomPartNumber = @"~DKICustomPartNumber";
        public static string DKIType = @"~DKIType";
        public static string DKIProductName = @"~DKIProductName";
        public static string DKIRemark = @"~DKIRemark";
        public static string DKIDescription = @"~DKIDescription";
        public static string LabelNumberOfWires = @"~LabelNumberOfWires";
        public static string DKIPackagingUnit = @"~DKIPackagingUnit";
        public static string DKIArticleDesignation = @"~DKIArticleDesignation";
        public static string DKIOther = @"~DKIOther";
        public static string DKIUnit = @"~DKIUnit";
        public static string DKIIdentCode1 = @"~DKIIdentCode1";
        public static string DKIIdentCode2 = @"~DKIIdentCode2";
        public static string DKIxStroke = @"~DKIxStroke";
        /// <summary>
        /// All seven web keys begin with "~DKIWeb", the prefix IsWebLink tests, so a new web key
        /// needs that prefix to be treated as a link.
        /// </summary>
        public static string DKIWebDocuments = @"~DKIWebDocuments";
        public static string DKIWebDataSheet = @"~DKIWebDataSheet";
        public static string DKIWebAccessories = @"~DKIWebAccessories";
        public static string DKIWebCAD = @"~DKIWebCAD";
        public static string DKIWebPartImagePhoto = @"~DKIWebPartImagePhoto";
        public static string DKIWebPartImageSymbol = @"~DKIWebPartImageSymbol";
        public static string DKIWebPartImageLineDraw = @"~DKIWebPartImageLineDraw";
        public static string DKIWebSpareParts = @"~DKIWebSpareParts";
        public static string UriPrefix = @"uri::";
        /// <summary>
        /// Computed once as "URI::". IsWebLink tests only the lower-case UriPrefix with a
        /// case-sensitive StartsWith, so a key beginning with "URI::" is not a web link there.
        /// </summary>
        public static string UriPrefixUpper = UriPrefix.ToUpper();

        /// <summary>
        /// Returns true for a non-empty key that starts with "~DKIWeb" or "uri::". For example,
        /// "~DKIWebCAD" gives true, while "~DKIPartNumber", an empty string and null give false.
        /// The null check comes first, so StartsWith never runs on null, and the catch turns any
        /// other exception into false.
        /// </summary>
        public static bool IsWebLink(string key)
        {
            try
            {
                return string.IsNullOrEmpty(key) == false && (key.StartsWith(@"~DKIWeb") || key.StartsWith(FTConst.UriPrefix));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Delimited by "$" on both sides, unlike the "~" keys and the "%" placeholders.
        /// </summary>
        public static string SvgAnimation = @"$SVG_ANIMATION$";

        // 1. View-2 Tables relations
        public static string ColumnHeaderFindTarget = "~ColumnHeaderFindTarget";
        public static string TitleLocation = "~TitleLocation";
        public static string TabConnectionLabels = "~TabConnectionLabels";
        public static string ColumnHeaderNumberOfItems = "~ColumnHeaderNumberOfItems";
        public static string ColumnHeaderLineSourceComponent = "~ColumnHeaderLineSourceComponent";
        public static string ColumnHeaderLineSourceConnector = "~ColumnHeaderLineSourceConnector";
        public static string ColumnHeaderLineTargetComponent = "~ColumnHeaderLineTargetComponent";
        public static string ColumnHeaderLineTargetConnector = "~ColumnHeaderLineTargetConnector";
        public static string TargetIDFrom = "~TargetIDFrom";
        public static string TargetIDTo = "~TargetIDTo";

        // 2. View-1 Parts
        public static string ColumnHeaderItemPos = "~ColumnHeaderItemPos";
        // DKI Part list
        public static string DKIListPriceUnitEUR = "~DKIListPriceUnitEUR";
        public static string DKICableType = "~DKICableType";
        public static string DKICableCrossSection = "~DKICableCrossSection";
        public static string DKICableLength = "~DKICableLength";
        public static string DKITubeCrossSection = "~DKITubeCrossSection";
        public static string DKITubeLength = "~DKITubeLength";
        // 3. View-3 Virtual Components
        // ObjectID
        public static string ObjectID = "~ObjectID";
        /// <summary>
        /// Each Dot field is "." plus the key declared just above it, here ".~ObjectID". Static
        /// initializers run in textual order, so moving a Dot field above its key would build it
        /// from null and leave just ".".
        /// </summary>
        public static string DotObjectID = "." + ObjectID;
        /// <summary>
        /// The member name has a leading underscore but the value does not: it is
        /// "~ObjectsToBePlaced".
        /// </summary>
        public static string _ObjectsToBePlaced = "~ObjectsToBePlaced";
        public static string VirtualObjects = "~VirtualObjects";
        // RefLocation    
        public static string RefLocation = "~RefLocation";
        public static string DotRefLocation = "." + RefLocation;
        // RefDesription
        public static string RefDescription = "~RefDescription";
        public static string DotRefDescription = "." + RefDescription;
        // TerminalDesignation
        public static string TerminalDesignation = "~TerminalDesignation";
        public static string DotTerminalDesignation = "." + TerminalDesignation;
        // TerminalStripDesignation
        public static string TerminalStripDesignation = "~TerminalStripDesignation";
        public static string DotTerminalStripDesignation = "." + TerminalStripDesignation;
        // TerminalLevel
        public static string TerminalLevel = "~TerminalLevel";
        public static string DotTerminalLevel = "." + TerminalLevel;
        // GroupName (terminal group attribute, FTCircuit.ConnectorSearch; its value shows nowhere in the files: "~" + name like the terminal attributes above)
        public static string GroupName = "~GroupName";
        // CableBundleDesignation    
        public static string CableBundleDesignation = "~CableBundleDesignation";
        public static string DotCableBundleDesignation = "." + CableBundleDesignation;
        // PotentialDesignation
        public static string PotentialDesignation = "~PotentialDesignation";
        public static string DotPotentialDesignation = "." + PotentialDesignation;
        // PotentialTarget        
        public static string PotentialTarget = "~PotentialTarget";
        /// <summary>
        /// Like the other Dot fields, this is computed once, so reassigning PotentialTarget
        /// afterwards leaves it at ".~PotentialTarget".
        /// </summary>
        public static string DotPotentialTarget = "." + PotentialTarget;

        /// <summary>
        /// Unlike the keys around it, this value has no leading "~".
        /// </summary>
        public static string SupplierName = "SupplierName";

        #endregion Inject link to excel DKI Catalogs

        /// <summary>
        /// Plain display text rather than a tilde key.
        /// </summary>
        public static string QuickSearchTitle = "Zallevia Quick Search";
        /// <summary>
        /// Four bracketed segments, each made of a separator character followed by a placeholder
        /// between percent signs. The Use flags below all start false.
        /// </summary>
        public static string DesignationFormat = "[=%IN%][+%LC%][-%CM%][:%CN%]";
        /// <summary>
        /// Both fields copy the primary template once at initialization, so a later change to
        /// DesignationFormat does not carry over to the secondary or tertiary template.
        /// </summary>
        public static string DesignationFormatSecondary = DesignationFormat;
        public static string DesignationFormatTertiary = DesignationFormat;
        public static bool UseInstallation = false;
        public static bool UseLocation = false;
        public static bool UseComponent = false;
        public static bool UseConnection = false;
        /// <summary>
        /// Three bracketed segments: the first starts with "/", the second with ".", and the third
        /// has no separator before its placeholder.
        /// </summary>
        public static string CrossReferenceFormat = "[/%PN%][.%RW%][%CL%]";
        public static bool UseCrossReference = false;
        public static string ChangeoverState = "changeover";
        public static string ReadyState = "ready";
        /// <summary>
        /// Holds the same text as ReadyState but is a separate field, so reassigning ReadyState
        /// does not change the default.
        /// </summary>
        public static string DefaultState = "ready";

        /// <summary>
        /// Topic ids are lower-case words joined by hyphens. As consts, they are fixed at compile
        /// time in every caller.
        /// </summary>
        public const string TopicWelcome = "welcome";
        public const string TopicFluidsimInstallation = "fluidsim-installation";
        public const string TopicLicenseManager = "license-manager";
        public const string TopicTutorialPneu = "tutorial-pneu";
        public const string TopicTutorialHyd = "tutorial-hyd";
        public const string TopicTutorialEt = "tutorial-et";
        public const string TopicDidaPneu = "dida-pneu";
        public const string TopicDidaHyd = "dida-hyd";
        public const string TopicDidaAutoLs3 = "dida-auto-ls3";
        public const string TopicDidaHydTransVideos = "dida-hyd-trans-videos";
        public const string TopicCompLibPneu = "comp-lib-pneu";
        public const string TopicCompLibHyd = "comp-lib-hyd";
        public const string TopicCompLibEt = "comp-lib-et";
        public const string TopicCompLibAll = "comp-lib-all";
        public const string TopicMdidaMeclab = "mdida-meclab";

        /// <summary>
        /// Title Block Set Properties for Page
        /// </summary>
        public static string TitleBlockPageNumber = "%PageNumber";
        /// <summary>
        /// Each placeholder is "%" plus a name, with no closing sign, so "%PageFileDate" is also
        /// the start of "%PageFileDateTime". Text replacement has to handle the longer placeholder
        /// first, or "%PageFileDateTime" would be split into a date followed by "Time".
        /// </summary>
        public static string TitleBlockPageDescription = "%PageDescription";
        public static string TitleBlockPageCircuit = "%PageCircuit";
        public static string TitleBlockPageLocation = "%PageLocation";
        public static string TitleBlockPageInstallation = "%PageInstallation";
        public static string TitleBlockPageFileDateTime = "%PageFileDateTime";
        public static string TitleBlockPageFileName = "%PageFileName";
        public static string TitleBlockPageFullFilePath = "%PageFullFilePath";
        public static string TitleBlockProjectFullFilePath = "%ProjectFullFilePath";
        public static string TitleBlockPageFileDate = "%PageFileDate";
        public static string TitleBlockPageFileTime = "%PageFileTime";
        public static string TitleBlockTotalPages = "%TotalPages";
        public static string TitleBlockParentDescription = "%ParentDescription";
        public static string TitleBlockProjectDescription = "%ProjectDescription";
        public static string TitleBlockUserName = "%UserName";

        /// <summary>
        /// Maps layer codes to text keys. A few values, such as those of CT_T_2_1, APNEUEML and
        /// AHYDEML, join two keys with " / ". Values may repeat (AMANL9 and AMANL10 carry the same
        /// texts as AMANL7 and AMANL8), but keys must be unique: a duplicate key makes the
        /// initializer throw and the whole type fail to initialize. Lookups are case-sensitive, so
        /// "AMECHL3a" and "AMECHL3A" are different keys. Because the dictionary is public and
        /// mutable, entries can be changed at run time.
        /// </summary>
        public static Dictionary<string, string> confLayerMapping = new Dictionary<string, string>()
                    {
                        {"CT_S_0", "~CylinderTypeRodless"},
                        {"CT_S_1", "~CylinderTypePistonRod"},
                        {"CT_S_2", "~CylinderTypeThroughPistonRod"},

                        {"CT_T_1", "~CylinderTypeTwinCylinder"},
                        {"CT_T_2_1", "~CylinderTypeTwinCylinder / ~CylinderTypeThroughPistonRod"},

                        {"CT_T_2_2", "~CylinderTypeTwinCylinderWithEndPlates"},

                        {"PS_1", "~PistonTypeWithoutSensing"},
                        {"PS_2", "~PistonTypeWithMagnetForSensing"},
                        {"PS_3", "~PistonTypeWithMagneticForceTransmission"},
                        {"PS_4", "~PistonTypeWithSlideWithoutSensing"},
                        {"PS_5", "~PistonTypeWithSlideWithSensing"},
                        {"PS_6", "~PistonTypeWithMagneticSlideWithSensing"},

                        {"PRS_1", "~PistonRodTypeStandard"},
                        {"PRS_2", "~PistonRodTypeHollow"},
                        {"PRS_3", "~PistonRodTypeEndPositionLockingRetracted"},
                        {"PRS_4", "~PistonRodTypeEndPositionLockingExtended"},
                        {"PRS_5", "~PistonRodTypeClampingCartridge"},
                        {"PRS_6", "~PistonRodTypeEndPositionLockingBothEnds"},
                        {"PRS_7", "~PistonRodTypeGuideRail"},

                        {"AMANL1", "~ValveActuationManualOverride"},
                        {"AMANL2", "~ValveActuationManualOverrideWithDetent"},
                        {"AMANL3", "~ValveActuationManualOverridePushbutton"},
                        {"AMANL4", "~ValveActuationManualOverridePushbuttonWithDetent"},
                        {"AMANL5", "~ValveActuationManualOverrideLever"},
                        {"AMANL6", "~ValveActuationManualOverrideLeverWithDetent"},
                        {"AMANL7", "~ValveActuationManualOverridePedal"},
                        {"AMANL8", "~ValveActuationManualOverridePedalWithDetent"},
                        {"AMANL9", "~ValveActuationManualOverridePedal"},
                        {"AMANL10", "~ValveActuationManualOverridePedalWithDetent"},

                        {"AMECHL1", "~ValveActuationMechanicallyByStem"},
                        {"AMECHL2", "~ValveActuationMechanicallyByRollerPlunger"},
                        {"AMECHL3", "~ValveActuationMechanicallyByRollerLever"},
                        {"AMECHL3a", "~ValveActuationMechanicallyByRollerLeverExtended"},
                        {"AMECHL3b", "~ValveActuationMechanicallyByRollerLeverRetracted"},
                        {"AMECHL4", "~ValveActuationMechanicallyGeneral"},
                        {"AMECHL5", "~ValveActuationMechanicallyByMagnet"},
                        {"AMECHL6", "~ValveActuationPiezoresistive"},

                        {"APNEUL", "~ValveActuationPneumatically"},
                        {"AEML", "~ValveActuationElectrically"},
                        {"APNEUEML", "~ValveActuationPneumatically / ~ValveActuationElectrically"},
                        {"AHYDL", "~ValveActuationHydraulically"},
                        {"AHYDEML", "~ValveActuationHydraulically / ~ValveActuationElectrically"},
                    };

        // Parts-list (BOM) column heading keys (FTCircuit.AttributeTexts/.BindingList, XMLInOut.CircuitReader): like PosNo, the member name with a leading "~".
        public static string Designation = @"~Designation";
        public static string Quantity = @"~Quantity";
        public static string TotalQuantity = @"~TotalQuantity";
        public static string Number = @"~Number";
        public static string Position = @"~Position";
        public static string Article = @"~Article";
        /// <summary>
        /// This value is "~Description", a different key from DKIDescription ("~DKIDescription"),
        /// which ATTR_DESCRIPTION below copies.
        /// </summary>
        public static string Description = @"~Description";
        public static string Manufacturer = @"~Manufacturer";
        public static string DefaultArticle = @"~DefaultArticle";
        public static string DefaultDescription = @"~DefaultDescription";
        public static string LocFunc = @"~LocFunc";
        public static string DTDI = @"~DTDI";
        public static string DT = @"~DT";
        public static string DI = @"~DI";
        public static string Location = @"~Location";
        public static string Function = @"~Function";
        public static string TypeField = @"~TypeField";
        public static string DkiField1 = @"~DkiField1";
        public static string DkiField2 = @"~DkiField2";
        public static string DkiField3 = @"~DkiField3";

        // Attribute keys of XMLInOut.CircuitReader. Part number and description are the device data's DKI keys above.
        public static string ATTR_PART_NUMBER = DKIPartNumber;
        /// <summary>
        /// Both are copied once at initialization, after the DKI fields they read. Each starts
        /// equal to its DKI key but does not follow later reassignments of it.
        /// </summary>
        public static string ATTR_DESCRIPTION = DKIDescription;
        // Their values show nowhere in the files: the member name with a leading "~" (the pattern of FTConst's other text ids).
        public static string ATTR_CABLE_COUNT = @"~ATTR_CABLE_COUNT";
        public static string ATTR_HIDDEN = @"~ATTR_HIDDEN";
        // Default of a designation style's use-style flag (XMLInOut.CircuitReader); FTCircuit.FileProperties.cs's use_style defaults to false too.
        public static bool DEFAULT_USE_STYLE = false;
    }
}
