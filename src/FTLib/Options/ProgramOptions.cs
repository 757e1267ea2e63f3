using System.Drawing;
using ValdeVan.FluidTools.Config.Base.Options;

namespace FTLib.Options {

	/// <summary>
	/// Static holder for the program options that FTLib reads and the window layout files
	/// (XMLInOut.WindowLayoutAndTexts) read and write; ProgramOptionsEnumerable lists every public field as an option,
	/// the same pattern as TemplateOptions. Only the options FTLib's callers use; each ident is the
	/// member name. The defaults of the original program are not in the first commit: where the code
	/// shows one it is taken (text boxes: SharedResources.FontName, height 12.0 and FontStyle.Regular,
	/// as an FTTextBox starts; designations: the "A" / "W" that GetDefaultDesignation / _f340d_ fall
	/// back to; docks: the "None" that the layout reader gives a missing dock), else the type's plain
	/// default (false, 0, empty).
	/// </summary>
	public abstract class ProgramOptions {

		// Text boxes (FTTextBox by font type; FTCircuitManager, FTComponent.Attributes).
		public static readonly StringOption AutoInsertFont = new StringOption("AutoInsertFont", SharedResources.FontName);
		/// <summary>
		/// Each kind of text has a Font, Size and Style option. Style holds the FontStyle flags as
		/// an int, so Regular is 0 and a combination such as Bold with Italic fits one value.
		/// </summary>
		public static readonly DoubleOption AutoInsertFontSize = new DoubleOption("AutoInsertFontSize", 12.0);
		public static readonly IntegerOption AutoInsertFontStyle = new IntegerOption("AutoInsertFontStyle", (int)FontStyle.Regular);
		public static readonly StringOption CableIDFont = new StringOption("CableIDFont", SharedResources.FontName);
		public static readonly DoubleOption CableIDFontSize = new DoubleOption("CableIDFontSize", 12.0);
		public static readonly IntegerOption CableIDFontStyle = new IntegerOption("CableIDFontStyle", (int)FontStyle.Regular);
		public static readonly StringOption ComponentIDFont = new StringOption("ComponentIDFont", SharedResources.FontName);
		public static readonly DoubleOption ComponentIDFontSize = new DoubleOption("ComponentIDFontSize", 12.0);
		public static readonly IntegerOption ComponentIDFontStyle = new IntegerOption("ComponentIDFontStyle", (int)FontStyle.Regular);
		public static readonly StringOption ConnectorIDFont = new StringOption("ConnectorIDFont", SharedResources.FontName);
		public static readonly DoubleOption ConnectorIDFontSize = new DoubleOption("ConnectorIDFontSize", 12.0);
		public static readonly IntegerOption ConnectorIDFontStyle = new IntegerOption("ConnectorIDFontStyle", (int)FontStyle.Regular);
		public static readonly StringOption CrossReferenceFont = new StringOption("CrossReferenceFont", SharedResources.FontName);
		public static readonly DoubleOption CrossReferenceFontSize = new DoubleOption("CrossReferenceFontSize", 12.0);
		public static readonly IntegerOption CrossReferenceFontStyle = new IntegerOption("CrossReferenceFontStyle", (int)FontStyle.Regular);
		public static readonly StringOption DefaultTextFont = new StringOption("DefaultTextFont", SharedResources.FontName);
		public static readonly DoubleOption DefaultTextFontSize = new DoubleOption("DefaultTextFontSize", 12.0);
		public static readonly IntegerOption DefaultTextFontStyle = new IntegerOption("DefaultTextFontStyle", (int)FontStyle.Regular);
		public static readonly StringOption DimensionFont = new StringOption("DimensionFont", SharedResources.FontName);
		public static readonly DoubleOption DimensionFontSize = new DoubleOption("DimensionFontSize", 12.0);
		public static readonly IntegerOption DimensionFontStyle = new IntegerOption("DimensionFontStyle", (int)FontStyle.Regular);
		public static readonly StringOption LineIDFont = new StringOption("LineIDFont", SharedResources.FontName);
		public static readonly DoubleOption LineIDFontSize = new DoubleOption("LineIDFontSize", 12.0);
		public static readonly IntegerOption LineIDFontStyle = new IntegerOption("LineIDFontStyle", (int)FontStyle.Regular);
		public static readonly StringOption TerminalIDFont = new StringOption("TerminalIDFont", SharedResources.FontName);
		public static readonly DoubleOption TerminalIDFontSize = new DoubleOption("TerminalIDFontSize", 12.0);
		public static readonly IntegerOption TerminalIDFontStyle = new IntegerOption("TerminalIDFontStyle", (int)FontStyle.Regular);
		/// <summary>
		/// Contact images have a size option only, with no font or style of their own.
		/// </summary>
		public static readonly DoubleOption ContactImageFontSize = new DoubleOption("ContactImageFontSize", 12.0);

		// Default designations (FTComponent.GetDefaultDesignation, FTLine._f340d_).
		public static readonly StringOption DefaultCableDesignation = new StringOption("DefaultCableDesignation", "A");
		/// <summary>
		/// Each US option carries the same default as its plain twin, so either variant starts from
		/// the same letter.
		/// </summary>
		public static readonly StringOption DefaultCableDesignationUS = new StringOption("DefaultCableDesignationUS", "A");
		public static readonly StringOption DefaultTerminalStripDesignation = new StringOption("DefaultTerminalStripDesignation", "A");
		public static readonly StringOption DefaultTerminalStripDesignationUS = new StringOption("DefaultTerminalStripDesignationUS", "A");
		public static readonly StringOption DefaultPneumaticDistributorDesignation = new StringOption("DefaultPneumaticDistributorDesignation", "A");
		public static readonly StringOption DefaultPneumaticDistributorDesignationUS = new StringOption("DefaultPneumaticDistributorDesignationUS", "A");
		public static readonly StringOption DefaultSymbolGroupDesignation = new StringOption("DefaultSymbolGroupDesignation", "A");
		public static readonly StringOption DefaultSymbolGroupDesignationUS = new StringOption("DefaultSymbolGroupDesignationUS", "A");
		/// <summary>
		/// Lines start from "W", while cables, terminal strips, distributors and symbol groups
		/// above start from "A".
		/// </summary>
		public static readonly StringOption DefaultPneumaticLineDesignation = new StringOption("DefaultPneumaticLineDesignation", "W");
		public static readonly StringOption DefaultPneumaticLineDesignationUS = new StringOption("DefaultPneumaticLineDesignationUS", "W");
		public static readonly StringOption DefaultHydraulicLineDesignation = new StringOption("DefaultHydraulicLineDesignation", "W");
		public static readonly StringOption DefaultHydraulicLineDesignationUS = new StringOption("DefaultHydraulicLineDesignationUS", "W");
		public static readonly StringOption DefaultElectricLineDesignation = new StringOption("DefaultElectricLineDesignation", "W");
		public static readonly StringOption DefaultElectricLineDesignationUS = new StringOption("DefaultElectricLineDesignationUS", "W");
		/// <summary>
		/// All switches default to false, so each behaviour stays off until an options file turns
		/// it on.
		/// </summary>
		public static readonly BooleanOption ReferenceDesignationEN81346_2 = new BooleanOption("ReferenceDesignationEN81346_2", false);
		public static readonly BooleanOption AddQuotationMarkForFreeInput = new BooleanOption("AddQuotationMarkForFreeInput", false);
		public static readonly BooleanOption AutoDesignationEnumeration = new BooleanOption("AutoDesignationEnumeration", false);
		public static readonly BooleanOption AutoDesignationEnumLinesV7 = new BooleanOption("AutoDesignationEnumLinesV7", false);
		public static readonly BooleanOption AutoDesignationEnumPneumaticDistributors = new BooleanOption("AutoDesignationEnumPneumaticDistributors", false);
		public static readonly BooleanOption SkipSubObjectsForAutoLineDesignation = new BooleanOption("SkipSubObjectsForAutoLineDesignation", false);

		// Editing and lists.
		public static readonly BooleanOption StrictConnections = new BooleanOption("StrictConnections", false);
		/// <summary>
		/// As everywhere here, the ident string matches the field name. Renaming a field does not
		/// change its ident, so keep both in step.
		/// </summary>
		public static readonly BooleanOption KeepLinesOnDeleteComponentV7 = new BooleanOption("KeepLinesOnDeleteComponentV7", false);
		public static readonly BooleanOption SaveImageSourcePath = new BooleanOption("SaveImageSourcePath", false);
		public static readonly BooleanOption DisplayLinesInPartsListsV7 = new BooleanOption("DisplayLinesInPartsListsV7", false);
		public static readonly BooleanOption DisplayLinesInTubeListsV7 = new BooleanOption("DisplayLinesInTubeListsV7", false);
		public static readonly BooleanOption DisplayLinesInWiringListsV7 = new BooleanOption("DisplayLinesInWiringListsV7", false);

		// Window layout (XMLInOut.WindowLayoutAndTexts reads and writes these).
		public static readonly RectangleOption Window = new RectangleOption("Window", Rectangle.Empty);
		public static readonly BooleanOption WindowMaximized = new BooleanOption("WindowMaximized", false);
		public static readonly RectangleOption ComponentLibraryWindow = new RectangleOption("ComponentLibraryWindow", Rectangle.Empty);
		/// <summary>
		/// Docks are kept as text. The default equals what the layout reader gives for a missing
		/// dock, so an unsaved value and an absent one read alike.
		/// </summary>
		public static readonly StringOption ComponentLibraryDock = new StringOption("ComponentLibraryDock", "None");
		public static readonly BooleanOption ComponentLibraryTopMost = new BooleanOption("ComponentLibraryTopMost", false);
		public static readonly IntegerOption ComponentLibrarySymbolSize = new IntegerOption("ComponentLibrarySymbolSize", 0);
		public static readonly RectangleOption ProjectTree = new RectangleOption("ProjectTree", Rectangle.Empty);
		public static readonly StringOption ProjectTreeDock = new StringOption("ProjectTreeDock", "None");
		public static readonly BooleanOption ProjectTreeTopMost = new BooleanOption("ProjectTreeTopMost", false);
		public static readonly RectangleOption ObjectBrowserTree = new RectangleOption("ObjectBrowserTree", Rectangle.Empty);
		public static readonly StringOption ObjectBrowserTreeDock = new StringOption("ObjectBrowserTreeDock", "None");
		public static readonly BooleanOption ObjectBrowserTreeTopMost = new BooleanOption("ObjectBrowserTreeTopMost", false);
		/// <summary>
		/// Dock widths and active tab indexes fall back to zero, the integer default.
		/// </summary>
		public static readonly IntegerOption LeftDockWidth = new IntegerOption("LeftDockWidth", 0);
		public static readonly IntegerOption LeftDockActiveTab = new IntegerOption("LeftDockActiveTab", 0);
		public static readonly IntegerOption RightDockWidth = new IntegerOption("RightDockWidth", 0);
		public static readonly IntegerOption RightDockActiveTab = new IntegerOption("RightDockActiveTab", 0);

		/// <summary>
		/// Declared last so that every option above is set when it is enumerated.
		/// </summary>
		public static readonly OptionsCollection All = new OptionsCollection(new ProgramOptionsEnumerable());

		/// <summary>
		/// The class is abstract and all its members are static, so this constructor only serves
		/// Settings deriving from it.
		/// </summary>
		protected ProgramOptions(){}
	}

	/// <summary>The same options under the name FTComponent.RealExtent and FTCircuitManager use.</summary>
	public abstract class Settings : ProgramOptions { }
}
