/*
 * Holds the program-wide static state of the library and the helpers that read it: feature
 * switches, folder paths under the install folder, cached GDI+ pens, brushes and fonts, image
 * buffers shared by file content, id counters, recent-entry lists and the text translation layer.
 * Translation runs through language_list, one LanguageDictionary per language code, with
 * TransProg, TransDoc and TransLang all ending in TranslateText, while the TranslateControls
 * overloads walk forms, menus and grids and keep a control's untranslated key in its Tag. Custom
 * translation tables are loaded from XML files into TranslationFiles, cached by lowercased path
 * and dropped again when a FileSystemWatcher sees a file with that extension in the folder
 * written. Embedded templates are read through OpenResourceStream and
 * OpenCompressedResourceStream, which map a path under inst_path to a resource name, so inst_path
 * must be set before any path property or resource helper is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;

namespace FTLib
{
	public static class SharedResources
	{

		/// <summary>
		/// Taken by LoadTranslationTableFile around DataSet.ReadXml, so translation files are
		/// parsed one at a time through it.
		/// </summary>
		public static object XmlReadLock = new object();
		public static object sync_lock = new object(); // guards files written to the shared install folder (FTCircuit.Warnings: Modeling\labels.xml)
		public static bool OptionFlag1 = false;
		public static bool OptionFlag2 = false;
		public const MessageBoxIcon WarningIcon = MessageBoxIcon.Exclamation;
		/// <summary>
		/// Alpha 128 of 255, so this light gray is drawn at about half opacity.
		/// </summary>
		public static Color OverlayColor = Color.FromArgb(128, 192, 192, 192);
		public static CreateDrawingFrameBordersDelegate CreateDrawingFrameBorders = null;
		public static string StatusText;
		public const string PDFDebugOut = null;
		/// <summary>
		/// A value of zero or less leaves widths alone; a positive value makes GetPen use it times
		/// the zoom instead of the requested width and rescale dash patterns.
		/// </summary>
		public static double FixedPenWidth = -1;
		/// <summary>
		/// Lets GetPen hand out the shared System.Drawing.Pens objects for thin solid lines in a
		/// few named colours instead of cached pens.
		/// </summary>
		public static bool UseStockPens = true;
		public static bool OptionFlag3 = false;
		public static byte[] BinaryData = null;
		public static bool OptionFlag4 = false;
		public static bool OptionFlag5 = false;
		/// <summary>
		/// A compile-time mask: every flag of All except the five cleared here. IsFeatureEnabled
		/// consults it only after its fixed answers for AmericanDesignation and six other features.
		/// </summary>
		public const Features EnabledFeatures = Features.All & ~(Features.Simulation | Features.DebugMenu | Features.AutoDrawingFrameBorders | Features.Diagnosis | Features.Automotive);
		/// <summary>
		/// IsMenuFeatureEnabled returns true without reading this mask, so clearing Diagnosis here
		/// does not change its answer.
		/// </summary>
		public static MenuFeatures EnabledMenuFeatures = MenuFeatures.All & ~MenuFeatures.Diagnosis;
		public static Dictionary<string, bool> symbols_missing = new Dictionary<string, bool>();
		public static Dictionary<string, bool> connectors_missing = new Dictionary<string, bool>();
		public const double ScaleFactor1 = 1.0;
		public const double ScaleFactor2 = 1.64;
		public const double ScaleFactor3 = 1.31;
		public static string inst_path;
		public static double dpi_scale = 1.0;
		public static bool ShowHelpButton = true;
		public static bool ModelessDialogs = true;
		public static int BuildNumber = 0x2246;
		private static string encoded_application_id = "APP_ID_PLACEHOLDER";
		public static bool OptionFlag6 = false;
		public static bool OptionFlag7 = false;
		public static FTProject CurrentProject = null;
		public static FTPDFlib.FTPdfDoc PdfDocument = null;
		public static StringBuilder SVG = null;
		public static double ExportScaleX = 1.0;
		public static double ExportScaleY = 1.0;
		public static Dictionary<long, int> PDFObjectRefPages = null;
		public static int ExportPageIndex = 0;
		public static string ExportFileName = null;
		public static bool OptionFlag8 = false;
		public static int ExportCounter = 0;
		public static Color ExportBackColor = Color.Transparent;

		public static RenderLineCacheDelegate RenderLineCache = null;
		public static RenderLinesCacheDelegate RenderLinesCache = null;
		public static RenderFillTriangleCacheDelegate RenderFillTriangleCache = null;
		public static RenderRectangleCacheDelegate RenderRectangleCache = null;
		public static RenderFillRectangleCacheDelegate RenderFillRectangleCache = null;
		public static RenderAlphaRectangleCacheDelegate RenderAlphaRectangleCache = null;
		public static RenderFillPolygonCacheDelegate RenderFillPolygonCache = null;
		public static RenderEllipseCacheDelegate RenderEllipseCache = null;
		public static RenderFillEllipseCacheDelegate RenderFillEllipseCache = null;
		public static RenderAlphaEllipseCacheDelegate RenderAlphaEllipseCache = null;
		public static RenderTexteCacheDelegate RenderTextCache = null;
		public static RenderBitmapCacheDelegate RenderBitmapCache = null;
		public static DisposeTextureDelegate DisposeTexture = null;
		public static DisplayList RenderContext = null;
		public static Point ScrollOffset = new Point();
		public static int ZoomPercent = 100;
		public static double ZoomFactor = 1.0;
		public static Pen BlackPen = new Pen(Color.Black, 1);
		public static Pen RedPen = new Pen(Color.Red, 1);
		public static Pen GreenPen = new Pen(Color.Green, 1);
		public static Pen DarkGrayPen = new Pen(Color.DarkGray, 1);
		public static Pen LightGrayPen = new Pen(Color.FromArgb(0xEA, 0xEA, 0xEA), 1);
		public static Pen DarkOrangePen = new Pen(Color.DarkOrange, 1);
		public static Pen LightGreenPen = new Pen(Color.LightGreen, 1);
		public static Pen BluePen = new Pen(Color.Blue, 1);
		public static Pen SelectionPen = new Pen(Color.FromArgb(50, 105, 200), 1);
		public static SolidBrush WhiteBrush = new SolidBrush(Color.White);
		public static SolidBrush BlackBrush = new SolidBrush(Color.Black);
		public static SolidBrush BlueBrush = new SolidBrush(Color.Blue);
		public static SolidBrush RedBrush = new SolidBrush(Color.Red);
		public static SolidBrush LightGreenBrush = new SolidBrush(Color.LightGreen);
		public static SolidBrush DarkGrayBrush = new SolidBrush(Color.DarkGray);
		/// <summary>
		/// Alpha 70 over the same blue as SelectionPen, so a filled selection lets the drawing
		/// underneath show through.
		/// </summary>
		public static SolidBrush SelectionBrush = new SolidBrush(Color.FromArgb(70, 50, 105, 200));
		/// <summary>
		/// Alpha 128, so the highlight colour covers about half of what lies below it.
		/// </summary>
		public static SolidBrush HighlightBrush = new SolidBrush(Color.FromArgb(128, 255, 192, 000));
		public static SolidBrush DarkOrangeBrush = new SolidBrush(Color.DarkOrange);
		public static SolidBrush YellowBrush = new SolidBrush(Color.Yellow);
		public static SolidBrush LightYellowBrush = new SolidBrush(Color.FromArgb(255, 255, 127));
		public static SolidBrush PanelBrush = new SolidBrush(Color.FromArgb(0xD8, 0xDC, 0xE1));
		public static SolidBrush LightBlueBrush = new SolidBrush(Color.FromArgb(0xDC, 0xEB, 0xF6));
		public static int StyleIndex = 0;
		public static Pen OrangeMarkPen = new Pen(Color.FromArgb(219, 102, 13), 1);
		public static SolidBrush OrangeMarkBrush = new SolidBrush(Color.FromArgb(50, 249, 96, 11));
		public static Pen GrayMarkPen = new Pen(Color.FromArgb(96, 96, 96), 1);
		public static SolidBrush GrayMarkBrush = new SolidBrush(Color.FromArgb(50, 128, 128, 128));
		public static SolidBrush TooltipBrush = new SolidBrush(Color.FromArgb(255, 244, 191));
		public static SolidBrush LightBlueBrush2 = new SolidBrush(Color.FromArgb(0xDC, 0xEB, 0xF6));
		public static Pen LightBlueBorderPen = new Pen(Color.FromArgb(174, 199, 233));
		public static bool OptionFlag9 = true;
		public static bool[] FlagArray = null;
		public static Pen BlueMarkPen = new Pen(Color.FromArgb(0, 145, 220), 1);
		public static SolidBrush BlueMarkBrush = new SolidBrush(Color.FromArgb(50, 180, 235, 246));
		public static SolidBrush TranslucentWhiteBrush = new SolidBrush(Color.FromArgb(220, 255, 255, 255));

		public static object DrawLock = new object();
		public static object RenderLock = new object();
		public static ScrollableControl reference_device = null;
		public static Image BackgroundImage = null;
		public static int GridSize = 8;
		/// <summary>
		/// Built with useUserOverride false, so it keeps the en-US period as decimal separator
		/// whatever the user's regional settings are, giving the same number text on every machine.
		/// </summary>
		public static System.Globalization.NumberFormatInfo NumberFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
		public static bool OptionFlag10 = false;
		public static bool OptionFlag11 = false;
		public static double LineWidthFactor = 1.0;
		/// <summary>
		/// Read by GetPen only for pens wider than 1: true gives round or flat caps and joins
		/// chosen by the line style, false gives mitered joins with a short custom cap.
		/// </summary>
		public static bool RoundLineCaps = true;
		public static bool OptionFlag12 = false;

		public const double LayoutDefault1 = 0.0;
		public const double LayoutDefault2 = 0.0;
		public const double LayoutDefault3 = 0.5;
		public const double LayoutDefault4 = 0.5;
		public const double LayoutDefault5 = 3.0;
		public const double StandardLineWidth = 0.25;
		public const double LayoutDefault7 = -2.0;
		public const bool DebugMode = false;

		public static void DebugLog(string str)
		{
		}

		/// <summary>
		/// Returns a clone of the first component with ConnectorCount &gt; 0, rotated to portrait, or null
		/// on empty input or any failure.
		/// </summary>
		public static FTComponent CreateTerminalSymbol(FTCircuit term_circ)
		{

			// Every failure, including one from Clone or from the connector naming, is swallowed,
			// so callers only need to test the result for null.
			try
			{
				if (term_circ != null && term_circ.Components != null && term_circ.Components.Count > 0)
				{
					foreach (FTComponent comp in term_circ.Components)
					{
						if (comp.ConnectorCount > 0)
						{
							var clone = comp.Clone(true, true, true);

							double width = clone.GraphProps.extent.Width;
							double height = clone.GraphProps.extent.Height;

							// Only a landscape extent is turned: an extent of 40 by 20 makes layer
							// 0 receive _f3701_(270) and the extent become 20 by 40, while a
							// square or portrait extent is left as it is. Only layer 0 is passed
							// the 270; layers past index 0 are not touched here.
							if (width > height)
							{
								clone.GraphProps.Layers[0]._f3701_(270);
								clone.GraphProps.extent.Width = height;
								clone.GraphProps.extent.Height = width;
							}

							// Runs on the finished clone, after the extent swap, so the connector
							// chosen by its X position is taken from the clone as it is returned.
							SetTerminalConnectorName(clone);
							// The type is set to Component on the clone whatever type the source
							// object had.
							clone.ObjType = FTObject.ObjectType.Component;

							return clone;
						}
					}
				}
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Builds one part per variant from layers of the first component with ConnectorCount &gt; 0. It
		/// returns null if there are no variants, and an empty array if every variant fails.
		/// </summary>
		public static FTComponent[] CreateTerminalVariants(FTCircuit term_circ)
		{

			try
			{
				// Only the first component with connectors is used; if the circuit has no _f2d9e_
				// list, the loop moves on to later components, but the same circuit-level null
				// test fails for each of them, so the method ends with null.
				if (term_circ != null && term_circ.Components != null && term_circ.Components.Count > 0)
				{
					foreach (FTComponent comp in term_circ.Components)
					{
						if (comp.ConnectorCount > 0)
						{
							var list = new List<FTComponent>();
							comp.Clone(true, true, true);

							if (term_circ._f2d9e_ != null)
							{
								foreach (FTCircuit.SymbolVariant variant in term_circ._f2d9e_)
								{
									// Each variant has its own try, so a variant that throws is
									// dropped and the loop goes on with the next one.
									try
									{
										// Each part is a new component named after the variant's
										// description and built only from layers of the source
										// component; it is not a clone of that component.
										var part = new FTComponent(FTObject.ObjectType.Component);
										part.DKI.sym_name = variant.description;

										var layers = new List<FTComponent.ComponentGraphics.GraphicsLayer>();

										foreach (FTCircuit.SymbolVariant.LayerPlacement item in variant.layer_placements)
										{
											// Layers are looked up by the placement's _f2d9c_; a
											// placement whose layer is not found is skipped
											// without failing the variant, so a part can end up
											// with fewer layers than placements, or none.
											var layer = comp.GraphProps.FindLayer(item._f2d9c_);

											if (layer != null)
											{
												// The layer is cloned and made visible before the
												// placement calls, so the source component's layer
												// keeps its own state and visibility; the calls then
												// take the placement's _f247_ and _f248_, its
												// rotation, and its _fdcd_ and _fdce_ values, in
												// that order.
												var layer_clone = layer.Clone(true, true);
												layer_clone.visible = true;
												layers.Add(layer_clone);

												layer_clone._f3700_(item._f247_, item._f248_, false, true);
												layer_clone._f3701_(item.rotation);
												layer_clone._f36ba_(item._fdcd_, item._fdce_);
											}
										}

										part.GraphProps.Layers = layers.ToArray();

										// The extent is taken from GetRealExtent over the layers
										// as placed, not copied from the source component; only
										// its width and height are kept and its origin is dropped.
										RectangleD extent = part.GraphProps.GetRealExtent();
										part.GraphProps.extent = new SizeD(extent.Width, extent.Height);

										SetTerminalConnectorName(part);
										list.Add(part);
									}
									catch
									{
									}
								}

								// The list is returned as soon as the first component with
								// connectors has been handled, so later components are never
								// looked at.
								return list.ToArray();
							}
						}
					}
				}
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Gives the name "A" to one connector of the part: the pneumatic connector with the
		/// smallest _f3997_.X or, when there is none, the object returned by _f3969_(). Because the
		/// test is a strict less-than, the first of several connectors with equal X wins.
		/// Exceptions are swallowed, so a part may come back without the name.
		/// </summary>
		private static void SetTerminalConnectorName(FTComponent term_comp)
		{

			try
			{
				// Starting at double.MaxValue lets the first pneumatic connector with a finite X
				// take the place, after which only a smaller X replaces it.
				double min_x = double.MaxValue;
				FTConnector leftmost = null;

				foreach (FTConnector conn in term_comp.GetAllConnectors())
				{
					if (conn.domain == FTObject.Domain.Pneumatic)
					{
						double x = conn.GraphProps._f3997_.X;

						if (x < min_x)
						{
							min_x = x;
							leftmost = conn;
						}
					}
				}

				if (leftmost != null)
					leftmost._f2d74_ = "A";
				else
					term_comp._f3969_()._f2d74_ = "A";
			}
			catch
			{
			}
		}

		/// <summary>
		/// Each test (f &amp; X) == f holds when every bit of f lies inside X, which includes f ==
		/// None, so IsFeatureEnabled(Features.None) meets the first test and returns false.
		/// AmericanDesignation is reported off and the next six features on, whatever
		/// EnabledFeatures holds; any other value, including a combination of flags, needs all its
		/// bits in EnabledFeatures. For example Simulation | Tables returns false because
		/// Simulation is cleared there, while FluidDrawV7 returns true.
		/// </summary>
		public static bool IsFeatureEnabled(Features f)
		{

			if ((f & Features.AmericanDesignation) == f)
				return false;

			if ((f & Features.DrawingFrameEditor) == f)
				return true;
			if ((f & Features.NewFunctionalDiagramEditor) == f)
				return true;
			if ((f & Features.RenumberProjectDesignations) == f)
				return true;
			if ((f & Features.FlexList) == f)
				return true;
			if ((f & Features.ObjectBrowser) == f)
				return true;
			if ((f & Features.FluidDrawV6) == f)
				return true;

			return ((long)EnabledFeatures & (long)f) == (long)f;
		}

		public static bool IsExperimentalFeature(Features f)
		{

			return false;
		}

		public static bool IsMenuFeatureEnabled(MenuFeatures f)
		{

			return true;
		}

		/// <summary>
		/// Decodes encoded_application_id by four replacements applied in sequence. The order
		/// matters: "4" is turned into "-" before "q" is turned into "4", so a "4" produced from a
		/// "q" stays a "4" instead of becoming "-".
		/// </summary>
		public static string ApplicationId
		{
			get
			{

				string str = encoded_application_id;

				return str.Replace("4", "-").Replace("q", "4").Replace("t", "5").Replace("w", "b");
			}
		}

		public static double min_pen_width = 0.24;
		public static bool OptionFlag13 = true;
		public static string FontName = "Segoe UI";
		public static string FontNameSemibold = "Segoe UI Semibold";
		public static double FontScale = 0.6;
		public static bool UpperCaseLabels = false;
		public static IntPtr global_dlg_handle = IntPtr.Zero;
		public static IntPtr ParentHandle = IntPtr.Zero;
		public static string ExtraInfo = "";

		public static Icon ApplicationIcon = null;
		public static byte[] EncryptedFileHeader = { 0x46, 0x54, 0x45, 0x4E, 0x43, 0, 0, 0 };
		public static string LastFileName = null;

		public static FTComponent DefaultComponent1 = null;
		public static FTComponent DefaultComponent2 = null;
		public static FTComponent DefaultComponent3 = null;
		public static FTComponent DefaultComponent4 = null;
		public static FTComponent DefaultComponent5 = null;
		public static FTComponent DefaultComponent6 = null;
		public static FTComponent DefaultComponent7 = null;
		public static FTComponent DefaultComponent8 = null;
		public static FTComponent Fitting = null;
		public static FTComponent DefaultComponent9 = null;
		public static FTComponent DefaultComponent10 = null;
		public static FTProject SymbolTree = null;
		public static FTProject StandardSymbolTree = null;
		public static FTProject FullSymbolTree = null;
		public static Dictionary<string, PartNoMapping> PartNoRemapping = new Dictionary<string, PartNoMapping>();

		/// <summary>
		/// True while either SaveMode1 or SaveMode2 is set; DerivedKey1 and DerivedKey2 each read
		/// only their own flag.
		/// </summary>
		public static bool IsSaveModeActive { get { return SaveMode1 || SaveMode2; } }
		public static bool OptionFlag14 = false;
		public static bool VerifyFileWrite = true;
		public static bool SaveMode1 = false;
		public static bool SaveMode2 = false;

		public static int SaveCounter = 0;
		/// <summary>
		/// Computed once from the local clock when the class is initialised; it does not change if
		/// the program keeps running past a year end.
		/// </summary>
		public static int YearOffset = DateTime.Now.Year - 1965;
		public static string SavingText = "Saving";
		public static string CipherKey = "KEY_PLACEHOLDER";

		/// <summary>
		/// Builds a string from 15 pieces, for i from 1 to 15: the second character of
		/// XMLInOut.stat_str[i * 13], which reads entries 13, 26 and so on up to 195, except that
		/// at i = 9 SavingText is appended in place of entry 117 while SaveMode1 is set. stat_str
		/// must therefore hold at least 196 entries, each of at least two characters at the indices
		/// read, or the getter throws.
		/// </summary>
		public static string DerivedKey1
		{

			get
			{
				string str = "";
				for (int i = 1; i < 16; i++)
				{
					if (i == 9 && SaveMode1)
						str += SavingText;
					else
						str += XMLInOut.stat_str[i * 13].Substring(1, 1);

				}

				return str;
			}
		}


		/// <summary>
		/// Same scheme with the first character of entry i * 7 + 2, that is entries 9, 16 and so on
		/// up to 107, and SavingText in place of entry 65 at i = 9 while SaveMode2 is set.
		/// </summary>
		public static string DerivedKey2
		{

			get
			{
				string str = "";
				for (int i = 1; i < 16; i++)
				{
					if (i == 9 && SaveMode2)
						str += SavingText;
					else
						str += XMLInOut.stat_str[i * 7 + 2].Substring(0, 1);

				}

				return str;
			}
		}

		public static long Statistic1 = 0;
		public static long Statistic2 = 0;
		public static int Statistic3 = 0;
		public static bool OptionFlag15 = true;
		public static Dictionary<string, string> dida_net_HKLM_path = new Dictionary<string, string>();
		public static string RegistryBasePath;
		public static string dida_net_HKCU_path;
		private static string log_file_path;
		private static bool log_enabled;
		public const string ApplicationName = "FluidDraw";

		public static string SettingsValue1;
		public static string SettingsValue2;
		public static string SettingsValue3;
		public static string SettingsValue4;
		public static string SettingsValue5;
		public static string SettingsValue6;
		public static string SettingsValue7;
		public static string SettingsValue8;
		public static string SettingsValue9;

		/// <summary>
		/// Runs before the first use of any static member, after the field initialisers; the log
		/// path is placed in the temp folder and logging starts disabled.
		/// </summary>
		static SharedResources()
		{
			log_file_path = Path.Combine(Path.GetTempPath(), "fluiddraw6.log");
			log_enabled = false;
		}

		/// <summary>
		/// With the FluidDrawV7 flag on, which EnabledFeatures includes, this is the roaming
		/// application-data folder joined with "FluidDraw7"; otherwise it is joined with
		/// ApplicationName.
		/// </summary>
		public static string UserDataPath
		{
			get
			{
				return Path.Combine(AppDataPath, AppDataFolderName);
			}
		}

		public static string AppDataFolderName
		{
			get
			{
				return IsFeatureEnabled(Features.FluidDrawV7) ? "FluidDraw7" : ApplicationName;
			}
		}

		public static string AppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
		public static string CustomDbFileName = FTConst.DesignationFormatSecondary;
		public static string CustomLangFileName = FTConst.DesignationFormat;
		public static string CustomTemplateFileName = FTConst.DesignationFormatTertiary;
		public static string CustomTemplateFileName2 = FTConst.CrossReferenceFormat;
		public static bool InitialTemplateMode = FTConst.UseCrossReference;
		public static bool SymbolsMissingReport = FTConst.UseInstallation;
		public static bool ConnectorsMissingReport = FTConst.UseLocation;
		public static bool FullTableOutput = FTConst.UseComponent;
		public static bool ExtendedTableOutput = FTConst.UseConnection;

		public static FTCircuit.LayerSettings CircuitSettings = new FTCircuit.LayerSettings();
		public static bool OptionFlag16 = false;

		/// <summary>
		/// Fallback language for "~" keys in TranslateText and ReverseTranslate when the requested
		/// language has no entry.
		/// </summary>
		public static string StandardLanguage = "ENUS";

		public static List<XMLInOut.DkiDbStruct> DKIAccessoryDB = null;

		public static object AccessoryDbLock = new object();

		// The presentation style sheets and front page of FTIdentCode.AssembleAndExport (their texts are product data not in the first
		// commit, so the table and the template are empty): odt_styles holds the style-sheet texts by file name.
		public static Dictionary<string, string> odt_styles = new Dictionary<string, string>();
		public static string odtstyle_filename = null;
		public static string front_page_contents = string.Empty;
		public static string front_page_contents_filename = null;
		public enum OdtStyleTypes { None, PDFiCaseIkatHeader }

		/// <summary>
		/// The text with each entity "&amp;name;" whose name is a key of odt_styles (case ignored) replaced by that style
		/// sheet's text. The output settings and the style kinds are handed over as the first commit calls it.
		/// </summary>
		public static string CheckResourceFile(string text, OdtInputOutputs outputs, OdtStyleTypes style_type = OdtStyleTypes.None, bool header = false, OdtStyleTypes header_style = OdtStyleTypes.None)
		{
			// Null or empty text is returned unchanged without scanning the styles.
			if (string.IsNullOrEmpty(text)) return text;
			foreach (KeyValuePair<string, string> style in odt_styles)
			{
				// Each key is escaped so characters such as "." in a file name match literally,
				// and each "$" in the style text is doubled because Regex.Replace reads "$" in a
				// replacement as a group reference; a style text "a$1" is thus inserted as "a$1"
				// and not as the first group. A null style text inserts nothing. Styles are
				// applied one after another, so an entity inside one style's text can still be
				// replaced by a style processed later.
				text = System.Text.RegularExpressions.Regex.Replace(text, "&" + System.Text.RegularExpressions.Regex.Escape(style.Key) + ";", (style.Value ?? "").Replace("$", "$$"), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}
			return text;
		}

		/// <summary>
		/// Makes sure the accessory database list exists (empty when nothing has loaded it).
		/// </summary>
		public static void LoadDBsIfNull()
		{
			// Because the null test runs inside the lock, two callers cannot both create a list
			// with one of them losing its reference.
			lock (AccessoryDbLock)
			{
				if (DKIAccessoryDB == null) DKIAccessoryDB = new List<XMLInOut.DkiDbStruct>();
			}
		}

		public static bool OptionFlag17 = true;
		public static bool OptionFlag18 = false;
		public static string ExtraPath = null;
		/// <summary>Paths whose password prompt was cancelled or ignored (XMLInOut.ReadPreviewImage).</summary>
		public static string PasswordCancelledPath = null;
		public static string PasswordIgnoredPath = null;
		/// <summary>Valve composition mode of FTComponent.ComposeGraphics; nothing in the first commit sets it.</summary>
		public static bool GodMode = false;
		/// <summary>"Compact memory" switch of XMLInOut.CircuitWriter's file writer (off); nothing in the first commit sets it.</summary>
		public static bool CompactMemoryMode = false;
		/// <summary>Locale hashed into a new file id when set (XMLInOut.WriteHelpers); nothing in the first commit sets it.</summary>
		public static string fo_locale = null;
		/// <summary>An image already written to a temp file (XMLInOut.CircuitReader reuses its file name).</summary>
		public class CachedGraphic { public string file_name; }
		/// <summary>Nothing in the first commit fills an image cache, so every image is a miss and XMLInOut.CircuitReader writes it to its own temp file.</summary>
		public static CachedGraphic FindCachedGraphic(byte[] data) { return null; }

		/// <summary>
		/// Like the other folder properties it joins inst_path with a fixed name on every read, so
		/// it follows later changes to inst_path; a null inst_path makes Path.Combine throw
		/// ArgumentNullException.
		/// </summary>
		public static string BinPath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "bin");

				return str;
			}
		}

		public static string EnhancePath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "Enhance");

				return str;
			}
		}
		/// <summary>
		/// Nested inside BinPath, so it also depends on inst_path.
		/// </summary>
		public static string PpvPath
		{
			get
			{
				string str = System.IO.Path.Combine(BinPath, "ppv");

				return str;
			}
		}

		public static string ImagePath
		{
			get
			{
				string str = Path.Combine(inst_path, "img");
				return str;
			}
		}

		public static string DatabasePath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "db");

				return str;
			}
		}

		/// <summary>
		/// Default "DE"; TransProg, the control translation and GetHelpFileName all read it.
		/// </summary>
		public static string language_program = "DE";
		private static string language_document = "DE";
		public static string UserValue1 = "";
		public static string UserValue2 = "";
		public static string UserValue3 = "";
		public static string UserValue4 = "";
		public static Dictionary<string, bool> MissingText = new Dictionary<string, bool>();
		public static System.IO.MemoryStream BufferStream = null;

		/// <summary>
		/// Lines of embedded templates by lowercased name, filled by ReadTemplateLines; the
		/// dictionary itself is also the lock for template reads.
		/// </summary>
		public static Dictionary<string, string[]> TemplateFiles = new Dictionary<string, string[]>();
		/// <summary>
		/// Language tables of each translation file, keyed by lowercased path; the dictionary is
		/// also the lock shared by loads and by TranslationFileChanged.
		/// </summary>
		public static Dictionary<string, Dictionary<string, TranslationTable>> TranslationFiles = new Dictionary<string, Dictionary<string, TranslationTable>>();
		/// <summary>
		/// One watcher per lowercased folder and extension filter, created by
		/// GetTranslationTableFile.
		/// </summary>
		static private Dictionary<string, FileSystemWatcher> fwatchers = new Dictionary<string, FileSystemWatcher>();


		public static string PpxPath
		{
			get
			{
				string str = Path.Combine(inst_path, "ppx");

				return str;
			}
		}


		public static string ShowPath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "shw");

				return str;
			}
		}

		public static string CircuitFolderName
		{
			get
			{
				string str = "circ";

				return str;
			}
		}

		public static string CircuitTemplateFolderName
		{
			get
			{
				string str = "circ_tp";

				return str;
			}
		}

		/// <summary>
		/// Always the "circ" name from CircuitFolderName; the "circ_tp" name is not chosen here.
		/// </summary>
		public static string ActiveCircuitFolderName
		{
			get
			{

				string str = CircuitFolderName;

				return str;
			}
		}
		public static string CircuitPath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, ActiveCircuitFolderName);

				return str;
			}
		}

		public static string TemplatePath
		{
			get
			{
				string str = Path.Combine(inst_path, "tpl");
				return str;
			}
		}

		public static string KnowledgeBasePath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "kb");
				return str;
			}
		}

		public static string OptionsPath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "options");
				return str;
			}
		}

		public static string SoundPath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "snd");
				return str;
			}
		}

		public static string SymbolPath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "sym");
				return str;
			}
		}

		public static string ExtensionsPath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "Extensions");
				return str;
			}
		}

		public static string CpfPath
		{
			get
			{
				string str = System.IO.Path.Combine(inst_path, "cpf");
				return str;
			}
		}

		/// <summary>
		/// Prefers a folder for the feature level, "html_fd7" when FluidDrawV7 is on and "html_fd"
		/// otherwise, each only if it exists on disk; a missing folder falls back to "html", whose
		/// existence is not checked. Directory.Exists is queried on every read.
		/// </summary>
		public static string HtmlPath
		{
			get
			{
				if (IsFeatureEnabled(Features.FluidDrawV7))
				{
					string html_path = Path.Combine(inst_path, "html_fd7");
					if (Directory.Exists(html_path))
						return html_path;
				}
				else
				{
					string html_path = Path.Combine(inst_path, "html_fd");
					if (Directory.Exists(html_path))
						return html_path;
				}

				return Path.Combine(inst_path, "html");
			}
		}

		public static string HelpPath
		{
			get
			{
				string str = HtmlPath;

				return str;
			}
		}

		public static string LanguageDocument
		{

			get
			{

				return language_document;
			}
			set
			{

				language_document = value;
			}
		}

		/// <summary>
		/// Only the exact upper-case code "AR" counts; "ar" returns false.
		/// </summary>
		public static bool IsRightToLeftLanguage(string lang)
		{

			return lang == "AR";
		}

		/// <summary>
		/// ToUpper uses the current culture; a null label throws while UpperCaseLabels is set and
		/// is returned as null otherwise.
		/// </summary>
		public static string FormatLabel(string label)
		{

			return UpperCaseLabels ? label.ToUpper() : label;
		}

		/// <summary>
		/// Tries the file on disk first and returns it open for reading; the caller owns and must
		/// dispose the stream. Otherwise the part of file_name after the first inst_path.Length
		/// characters becomes a resource name of this assembly: inst_path "C:\App" and file_name
		/// "C:\App\tpl\a.txt" give "FTLib.tpl.a.txt". The prefix is cut by length only, so
		/// file_name must begin with inst_path; a shorter name or a null inst_path throws inside
		/// the try and gives null, as does a missing resource.
		/// </summary>
		public static Stream OpenResourceStream(string file_name)
		{

			if (File.Exists(file_name))
				return new FileStream(file_name, FileMode.Open, FileAccess.Read);

			try
			{

				string rel_path = file_name.Substring((SharedResources.inst_path).Length);

				// Adds the separator back when inst_path ended with one, so "C:\App\" and "C:\App"
				// lead to the same resource name.
				if (!rel_path.StartsWith(Path.DirectorySeparatorChar.ToString()))
					rel_path = Path.DirectorySeparatorChar + rel_path;

				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				var strm = assembly.GetManifestResourceStream("FTLib" + rel_path.Replace(Path.DirectorySeparatorChar, '.'));
				return strm;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Same name mapping with ".db" appended; the embedded resource holds gzip data that the
		/// returned GZipStream decompresses while it is read. A file found on disk is returned raw,
		/// not decompressed. A missing resource makes the GZipStream constructor throw on the null
		/// stream, which is caught, so the result is null.
		/// </summary>
		public static Stream OpenCompressedResourceStream(string file_name)
		{

			if (File.Exists(file_name))
				return new FileStream(file_name, FileMode.Open, FileAccess.Read);

			try
			{
				string rel_path = file_name.Substring((SharedResources.inst_path).Length) + ".db";

				if (!rel_path.StartsWith(Path.DirectorySeparatorChar.ToString()))
					rel_path = Path.DirectorySeparatorChar + rel_path;

				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				var strm = assembly.GetManifestResourceStream("FTLib" + rel_path.Replace(Path.DirectorySeparatorChar, '.'));
				System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(strm, System.IO.Compression.CompressionMode.Decompress);
				return gzip;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Files on disk are read in full on every call and not cached, using the name in its
		/// original case. Embedded templates are cached in TemplateFiles under the lowercased name
		/// after the first read, so later calls share the same array and callers must not change
		/// its elements. The lock on TemplateFiles covers both the cache and the disk read; null
		/// comes back for an empty name, a missing resource or any read error.
		/// </summary>
		public static string[] ReadTemplateLines(string file_name)
		{

			if (string.IsNullOrEmpty(file_name))
				return null;

			lock (TemplateFiles)
			{

				if (File.Exists(file_name))
					return File.ReadAllLines(file_name);

				// Lowercasing comes after the disk test, so the cache key and the resource lookup
				// both use the lowercased name.
				file_name = file_name.ToLower();

				var res = TemplateFiles.ContainsKey(file_name);

				if (res)
					return TemplateFiles[file_name];

				try
				{
					using (var stream = OpenCompressedResourceStream(file_name))
					{

						if (stream != null)
						{
							using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
							{

								if (reader != null)
								{
									List<string> list = new List<string>();
									string line = null;
									while ((line = reader.ReadLine()) != null)
										list.Add(line);

									reader.Close();
									stream.Close();

									var lines = list.ToArray();

									TemplateFiles.Add(file_name, lines);

									return lines;
								}
							}
						}
					}
				}
				catch
				{
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike ReadTemplateLines it caches nothing, so each call for an embedded template
		/// decompresses it again, though it takes the same lock. ReadBytes(2000000) returns at most
		/// 2,000,000 bytes; decompressed content beyond that is not returned, and shorter content
		/// gives a shorter array.
		/// </summary>
		public static byte[] ReadTemplateBytes(string file_name)
		{

			if (string.IsNullOrEmpty(file_name))
				return null;

			lock (TemplateFiles)
			{
				if (File.Exists(file_name))
					return File.ReadAllBytes(file_name);

				try
				{
					using (var stream = OpenCompressedResourceStream(file_name))
					{

						if (stream != null)
						{
							using (System.IO.BinaryReader reader = new BinaryReader(stream))
							{

								if (reader != null)
								{
									var bytes = reader.ReadBytes(2000000);
									return bytes;
								}
							}
						}
					}
				}
				catch
				{
				}
			}

			return null;
		}

		/// <summary>
		/// Nothing in this class assigns it; while it is null every translation call here returns
		/// its input unchanged.
		/// </summary>
		public static Dictionary<string, LanguageDictionary> language_list = null;

		/// <summary>
		/// Maps a text key to its translation for one language; language_list holds one per
		/// language code, read by TranslateText and the TranslateControls overloads.
		/// </summary>
		public class LanguageDictionary : Dictionary<string, string>
		{

			/// <summary>
			/// An entry with a null or empty value counts as missing, so such a key falls back like
			/// an absent one.
			/// </summary>
			public bool HasTranslation(string key)
			{

				var res = key != null && ContainsKey(key) && this[key] != null && this[key].Length > 0;

				return res;
			}

			/// <summary>
			/// Returns the key itself when there is no usable translation, so callers can assign
			/// the result without testing it.
			/// </summary>
			public string Translate(string text)
			{

				if (HasTranslation(text))
					text = this[text];

				return text;
			}
		}

		/// <summary>
		/// One language column of a translation file: Texts maps each text id to that column's
		/// cell, filled by LoadTranslationTableFile.
		/// </summary>
		public class TranslationTable
		{

			public string FileName;
			public string lang;
			public Dictionary<string, string> Texts;

			public TranslationTable()
			{

				Texts = new Dictionary<string, string>();
			}

			/// <summary>
			/// Pre-sizes Texts for the given number of rows.
			/// </summary>
			public TranslationTable(int count)
			{

				Texts = new Dictionary<string, string>(count);
			}
		}

		/// <summary>
		/// The text ids of one translation file, filled by GetTranslationIdents from a single
		/// language table.
		/// </summary>
		public class TranslationIdentList
		{

			public string FileName;
			public List<string> ids;

			public TranslationIdentList()
			{

				ids = new List<string>();
			}

			public TranslationIdentList(int count)
			{

				ids = new List<string>(count);
			}
		}

		/// <summary>
		/// Reads an XML translation file into a DataSet and turns the table named FTConst.Words
		/// into one TranslationTable per column other than FTConst.TextID, keyed by column name.
		/// Returns null when custom languages are off, the name is empty, the file is missing or
		/// reading fails; a Words table lacking the id column gives an empty dictionary.
		/// </summary>
		private static Dictionary<string, TranslationTable> LoadTranslationTableFile(string file_name)
		{

			if (!IsFeatureEnabled(Features.CustomLanguages))
				return null;

			Dictionary<string, TranslationTable> language_list = null;

			try
			{

				if (!string.IsNullOrEmpty(file_name) && File.Exists(file_name))
				{

					var dataset = new DataSet();

					lock (XmlReadLock)
					{
						// DTDs are ignored and no resolver is set, so the reader fetches no
						// external entities or schemas while loading.
						var settings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null };
						using (var xml_reader = System.Xml.XmlReader.Create(file_name, settings))
							dataset.ReadXml(xml_reader, System.Data.XmlReadMode.Auto);
					}

					var table = dataset.Tables[FTConst.Words];

					language_list = new Dictionary<string, TranslationTable>(table.Columns.Count - 1);

					if (table != null && table.Columns.Contains(FTConst.TextID))
					{

						int ident_column_index = -1;
						// One slot per column except the id column, filled in column order through
						// j.
						int[] lang_columns = new int[table.Columns.Count - 1];

						int j = 0;
						foreach (DataColumn col in table.Columns)
						{

							if (col.ColumnName == FTConst.TextID)
							{

								ident_column_index = col.Ordinal;
							}
							else
							{

								lang_columns[j++] = col.Ordinal;

								language_list[col.ColumnName] = new TranslationTable(table.Rows.Count);
								language_list[col.ColumnName].FileName = file_name;
								language_list[col.ColumnName].lang = col.ColumnName;
							}
						}

						if (ident_column_index < 0)
							return null;

						for (int i = 0; i < lang_columns.Length; i++)
						{

							var col_index = lang_columns[i];
							var lang = table.Columns[col_index].ToString();
							TranslationTable dictionary = language_list[lang];

							foreach (DataRow row in table.Rows)
							{

								// An empty cell is stored as the id followed by a tab, so id
								// "~Open" with an empty cell gives "~Open\t"; the tab makes it
								// differ from a cell whose text equals the id.
								var text = row[col_index].ToString();

								if (string.IsNullOrEmpty(text))
									text = row[ident_column_index].ToString() + "\t";

								// A duplicate id in a later row overwrites the earlier one.
								dictionary.Texts[row[ident_column_index].ToString()] = text;
							}
						}
					}
				}
			}
			catch
			{
				language_list = null;
			}

			return language_list;
		}

		/// <summary>
		/// Runs on a thread-pool thread when a watched file is written; it takes the same lock as
		/// GetTranslationTableFile and removes the cached tables of that file, matched by
		/// lowercased full path, so the next request reloads it. Files not in the cache are
		/// ignored.
		/// </summary>
		private static void TranslationFileChanged(object sender, FileSystemEventArgs e)
		{

			lock (TranslationFiles)
			{
				try
				{

					var full_path = e.FullPath.ToLower();

					if (TranslationFiles.ContainsKey(full_path))
						TranslationFiles.Remove(full_path);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Returns the language tables of a file from TranslationFiles or loads them, keyed by the
		/// lowercased path. When the file is not cached, does not exist and local_path is given,
		/// the same file name is looked for in local_path's folder: "D:\old\t.xml" with local_path
		/// "E:\prj\c.fdc" becomes "E:\prj\t.xml". Only successful loads are cached, so a missing or
		/// unreadable file is tried again on each call.
		/// </summary>
		private static Dictionary<string, SharedResources.TranslationTable> GetTranslationTableFile(string file_name, string local_path)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			if (string.IsNullOrEmpty(file_name))
				return null;

			Dictionary<string, SharedResources.TranslationTable> table = null;

			lock (SharedResources.TranslationFiles)
			{
				try
				{
					var full_path = file_name.ToLower();

					if (SharedResources.TranslationFiles.ContainsKey(full_path))
						table = SharedResources.TranslationFiles[full_path];
					else
					{

						if (local_path != null && !File.Exists(file_name))
						{
							file_name = Path.Combine(Path.GetDirectoryName(local_path), Path.GetFileName(file_name));
							full_path = file_name.ToLower();
						}

						if (SharedResources.TranslationFiles.ContainsKey(full_path))
							table = SharedResources.TranslationFiles[full_path];
						else
						{

							table = SharedResources.LoadTranslationTableFile(file_name);

							if (table != null)
								SharedResources.TranslationFiles[full_path] = table;

							// One watcher is created per folder and extension, keyed like
							// "e:\prj\*.xml", and it reports only last-write changes, which
							// TranslationFileChanged turns into cache removals.
							if (File.Exists(file_name))
							{

								// The folder is lowercased too, so the watcher key matches
								// whatever case the path was given in.
								var dirname = Path.GetDirectoryName(file_name).ToLower();
								var filter = "*" + Path.GetExtension(file_name).ToLower();
								var key = Path.Combine(dirname, filter);

								if (!string.IsNullOrEmpty(dirname) && Directory.Exists(dirname) && !fwatchers.ContainsKey(key))
								{
									var watcher = new FileSystemWatcher(dirname, filter);

									if (watcher != null)
									{
										watcher.NotifyFilter = NotifyFilters.LastWrite;
										watcher.Changed += TranslationFileChanged;
										watcher.EnableRaisingEvents = true;

										fwatchers.Add(key, watcher);
									}
								}
							}
						}
					}
				}
				catch
				{
					table = null;
				}
			}

			return table;
		}


		public static string[] GetTranslationLanguages(string file_name)
		{

			return GetTranslationLanguages(file_name, null);
		}

		/// <summary>
		/// Returns the language column names of the file, or null when it has none or custom
		/// languages are off.
		/// </summary>
		public static string[] GetTranslationLanguages(string file_name, string lacal_path)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			try
			{
				var table = GetTranslationTableFile(file_name, lacal_path);

				if (table != null && table.Keys.Count > 0)
				{
					string[] keys = new string[table.Keys.Count];
					table.Keys.CopyTo(keys, 0);

					return keys;
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Builds the language list offered for a file: first an entry for FTConst.TextID itself,
		/// then one per language column. Each language keeps the ident of the existing_infos entry
		/// with the same name, or its own name; its display name is the name translated into the
		/// program language and, when different, into the ident's language, joined as "X - Y".
		/// Returns null when the file has no languages.
		/// </summary>
		public static AdoDb.LanguageInfo[] GetTranslationLanguageInfos(string file_name, AdoDb.LanguageInfo[] existing_infos)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			try
			{

				var infos = new List<AdoDb.LanguageInfo>();

				// Uses the one-argument overload, so no local-folder fallback applies here.
				var idents = GetTranslationLanguages(file_name);

				if (idents != null && idents.Length > 0)
				{
					var dict = new Dictionary<string, string>(existing_infos != null ? existing_infos.Length : 0);
					if (existing_infos != null)
					{
						foreach (var info in existing_infos)
						{
							// A later duplicate name in existing_infos overwrites the earlier
							// ident.
							dict[info.name] = info.ident;
						}
					}

					AdoDb.LanguageInfo info3 = default(AdoDb.LanguageInfo);

					info3.name = info3.ident = FTConst.TextID;
					info3.displayName = TransProg(FTConst.TextID);

					infos.Add(info3);

					foreach (var name2 in idents)
					{

						AdoDb.LanguageInfo info = default(AdoDb.LanguageInfo);

						info.name = name2;

						info.ident = dict.ContainsKey(name2) ? dict[name2] : name2;

						var svalue1 = TransProg(info.name);
						var svalue2 = TransDoc(info.name, info.ident);

						if (svalue1 == svalue2)
						{

							info.displayName = svalue1;
						}
						else
						{

							info.displayName = svalue1 + " - " + svalue2;
						}

						infos.Add(info);
					}

					return infos.ToArray();
				}
			}
			catch
			{
			}

			return null;
		}


		/// <summary>
		/// Resolves what to pass to the three-string overload, in its order: the _f2e4d_ result as
		/// the file name, the table name as the language key, and the circuit's or project's file
		/// name as the folder for the fallback lookup. A set text_box._f2276_ on the component
		/// replaces the circuit's _f2e4e_ result. The project's file name is used only when _f4252_
		/// is set, _f1de1_ is true and _f2dc7_(circ) holds.
		/// </summary>
		public static SharedResources.TranslationTable GetTranslationTable(FTComponent comp, FTCircuit circ, FTProject prj)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			try
			{

				string sym_name = circ._f2e4d_(prj);
				string table_name = circ._f2e4e_(prj);

				if (comp.GraphProps.text_box != null && comp.GraphProps.text_box._f2276_ != null)
					table_name = comp.GraphProps.text_box._f2276_;

				string file_name = circ.file_name;

				if (prj != null && prj._f4252_ != null && prj._f1de1_ && prj._f2dc7_(circ))
					file_name = prj.file_name;

				return GetTranslationTable(sym_name, table_name, file_name);
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Same resolution as the component overload, without the text-box override.
		/// </summary>
		public static SharedResources.TranslationTable GetTranslationTable(FTCircuit circ, FTProject prj)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			try
			{

				string sym_name = circ._f2e4d_(prj);
				string circ_name = circ._f2e4e_(prj);

				string file_name = circ.file_name;

				if (prj != null && prj._f4252_ != null && prj._f1de1_ && prj._f2dc7_(circ))
					file_name = prj.file_name;

				return GetTranslationTable(sym_name, circ_name, file_name);
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Uses the project's file name whenever _f4252_ is set, without the two further tests of
		/// the circuit overloads.
		/// </summary>
		public static SharedResources.TranslationTable GetTranslationTable(FTTreeNode node, FTProject prj)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			try
			{

				var sym_name = node._f4224_();
				var circ_name = node._f4225_();

				var file_name = node.file_name;

				if (prj != null && prj._f4252_ != null)
					file_name = prj.file_name;

				return GetTranslationTable(sym_name, circ_name, file_name);
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Returns the table whose column name equals lang exactly, since the dictionary compares
		/// keys case-sensitively; null when either name is empty, the feature is off or no column
		/// matches.
		/// </summary>
		public static SharedResources.TranslationTable GetTranslationTable(string file_name, string lang, string local_path)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			SharedResources.TranslationTable dictionary = null;

			if (!string.IsNullOrEmpty(file_name) && !string.IsNullOrEmpty(lang))
			{
				try
				{
					var tables = SharedResources.GetTranslationTableFile(file_name, local_path);
					if (tables != null && tables.ContainsKey(lang))
					{

						dictionary = tables[lang];
					}
				}
				catch
				{

					dictionary = null;
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Passes the _f2e4d_ result as the translation file name and the circuit's or project's
		/// file name as the folder fallback, with the same project tests as GetTranslationTable.
		/// </summary>
		public static SharedResources.TranslationIdentList GetTranslationIdents(FTCircuit circ, FTProject prj)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			try
			{

				string sym_name = circ._f2e4d_(prj);

				string file_name = circ.file_name;

				if (prj != null && prj._f4252_ != null && prj._f1de1_ && prj._f2dc7_(circ))
					file_name = prj.file_name;

				return GetTranslationIdents(sym_name, file_name);
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Uses the project's file name whenever _f4252_ is set, as in the tree-node
		/// GetTranslationTable overload.
		/// </summary>
		public static SharedResources.TranslationIdentList GetTranslationIdents(FTTreeNode node, FTProject prj)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			try
			{

				string sym_name = node._f4224_();

				string file_name = node.file_name;

				if (prj != null && prj._f4252_ != null)
					file_name = prj.file_name;

				return GetTranslationIdents(sym_name, file_name);
			}
			catch
			{
			}

			return null;
		}

		public static SharedResources.TranslationIdentList GetTranslationIdents(string file_name, string local_path)
		{

			if (!IsFeatureEnabled(SharedResources.Features.CustomLanguages))
				return null;

			SharedResources.TranslationIdentList dictionary = null;

			if (!string.IsNullOrEmpty(file_name))
			{
				try
				{
					var tables = SharedResources.GetTranslationTableFile(file_name, local_path);
					if (tables != null && tables.Count > 0)
					{

						// The list keeps the order of that table's Texts keys, one entry per id,
						// and its FileName comes from the same table.
						dictionary = new SharedResources.TranslationIdentList();
						foreach (var lang in tables.Keys)
						{
							dictionary.FileName = tables[lang].FileName;
							foreach (var ident in tables[lang].Texts.Keys)
								dictionary.ids.Add(ident);

							// as they should be all equal, we only check first table
							break;
						}
					}
				}
				catch
				{

					dictionary = null;
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Opens the compiled help file for language_program from BinPath, falling back to
		/// "FluidDrawENGB.chm" when it is missing. On a UNC path or network drive, or when that
		/// cannot be determined, the file is first copied to the temp folder and opened from there;
		/// if the copy fails the temp path is used anyway. id picks the view: 0 contents, -1 index,
		/// -2 search, any other value the page "fd_&lt;id&gt;.htm", so 42 opens "fd_42.htm".
		/// </summary>
		private static void OpenHelp(Control owner, int id, string anchor)
		{

			try
			{
				string help_file = GetHelpFileName();
				string help_path = Path.Combine(BinPath, help_file);

				if (!File.Exists(help_path))
					help_path = Path.Combine(BinPath, "FluidDrawENGB.chm");

				bool network_path = false;

				try
				{
					// A path beginning with the separator is parsed as a URI; IsUnc is true for a
					// form such as "\\server\share\bin".
					if (BinPath.StartsWith(Path.DirectorySeparatorChar.ToString()))
					{
						var uri = new Uri(BinPath);
						if (uri.IsUnc)
							network_path = true;
					}

					if (!network_path)
					{
						// Local paths are judged by the type of the drive their root lies on.
						var drive = new DriveInfo(Directory.GetDirectoryRoot(BinPath));
						if (drive.DriveType == DriveType.Network)
							network_path = true;
					}
				}
				catch
				{
					// An error in either test counts as a network path, so the copy is attempted.
					network_path = true;
				}

				if (network_path)
				{
					string temp_path = Path.Combine(Path.GetTempPath(), help_file);

					try
					{
						File.Copy(help_path, temp_path, true);
					}
					catch
					{
					}

					help_path = temp_path;
				}

				if (id == 0)
				{

					Help.ShowHelp(owner, help_path, HelpNavigator.TableOfContents);
				}
				else
				if (id == -1)
				{
					Help.ShowHelp(owner, help_path, HelpNavigator.Index);
				}
				else
				if (id == -2)
				{

					Help.ShowHelp(owner, help_path, HelpNavigator.Find, string.Empty);
				}
				else
					Help.ShowHelp(owner, help_path, "fd_" + id + ".htm");
			}
			catch
			{
			}
		}

		/// <summary>
		/// Supplied from outside this class; OpenHelp(Form, ...) returns false while it is unset.
		/// </summary>
		public delegate bool OpenBrowserHelpDelegate(Form owner, string topic, string anchor, bool open_default);
		public static OpenBrowserHelpDelegate OpenBrowserHelp = null;

		public static Dictionary<string, string> HelpTopics = null;
		public static Dictionary<string, string> help_anchor_mapping = new Dictionary<string, string>();

		/// <summary>
		/// Returns true only when OpenBrowserHelp is set and returns true; an exception from it is
		/// swallowed and gives false.
		/// </summary>
		public static bool OpenHelp(Form owner, string topic, string anchor, bool open_default)
		{
			try
			{
				bool ok = OpenBrowserHelp != null && OpenBrowserHelp(owner, topic, anchor, open_default);
				if (ok)
					return true;

			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// A null topic makes ContainsKey throw, which is caught, so it returns false, as it does
		/// while HelpTopics is unset.
		/// </summary>
		public static bool HasHelpTopic(string topic)
		{
			try
			{
				bool ok = HelpTopics != null && HelpTopics.ContainsKey(topic);
				if (ok)
					return true;

			}
			catch
			{
			}

			return false;
		}

		public static bool OpenHelp(Form owner, string topic)
		{
			return OpenHelp(owner, topic, null, true);
		}

		public static void OpenHelp(Control owner, int id)
		{
			OpenHelp(owner, id, null);
		}

		/// <summary>
		/// Keyed by Form.Name, so forms sharing a name share one entry and the last
		/// ReplaceHelpButton call for that name decides the handler.
		/// </summary>
		private static Dictionary<string, System.ComponentModel.CancelEventHandler> HelpButtonHandler = new Dictionary<string, System.ComponentModel.CancelEventHandler>();

		/// <summary>
		/// Setting Cancel before calling the stored handler stops WinForms from entering its
		/// default context-help mode; forms without a stored handler get the default behaviour.
		/// </summary>
		private static void HelpButtonClickedHandler(object sender, System.ComponentModel.CancelEventArgs e)
		{

			try
			{
				if ((sender is Form) && HelpButtonHandler.ContainsKey(((Form)sender).Name))
				{

					e.Cancel = true;
					HelpButtonHandler[((Form)sender).Name](sender, e);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Moves help from an in-dialog button to the caption bar and, for modal dialogs, hides an
		/// Apply button, shifting the other buttons on the same row to close each gap. Calling it
		/// twice on one form shifts the buttons twice.
		/// </summary>
		public static void ReplaceHelpButton(Form form, Button help_button, System.ComponentModel.CancelEventHandler HelpButtonClicked)
		{

			try
			{
				bool show_help_button = ShowHelpButton;

				if (show_help_button)
				{

					// The border becomes FixedSingle and both boxes are turned off because
					// WinForms shows the caption help button only while the minimise and maximise
					// boxes are off.
					if (form.FormBorderStyle == FormBorderStyle.FixedToolWindow)
						form.FormBorderStyle = FormBorderStyle.FixedSingle;

					form.MinimizeBox = form.MaximizeBox = false;
					form.HelpButton = true;
					HelpButtonHandler[form.Name] = HelpButtonClicked;
					form.HelpButtonClicked += HelpButtonClickedHandler;

					// The gap is the hidden button's width plus both margins, e.g. 75 + 3 + 3 = 81
					// pixels, and each button on the same row (equal Top) that is not anchored
					// left moves right by it.
					int shift_distance = help_button.Width + help_button.Margin.Left + help_button.Margin.Right;

					help_button.Visible = false;
					foreach (Control ctrl in help_button.Parent.Controls)
						if (ctrl is Button && ctrl.Top == help_button.Top && !((ctrl.Anchor & AnchorStyles.Left) == AnchorStyles.Left))
							ctrl.Left += shift_distance;

				}

				if (!ModelessDialogs)
				{

					if (form.FormBorderStyle == FormBorderStyle.FixedToolWindow || form.FormBorderStyle == FormBorderStyle.FixedSingle)
						form.FormBorderStyle = FormBorderStyle.FixedDialog;

					if (!form.Visible)
					{
						form.ShowInTaskbar = false;
						form.ShowIcon = false;
					}

					Button apply = null;
					// Matching either Text or Tag finds the Apply button before and after
					// translation, since the control translation keeps the untranslated
					// "~ButtonApply" in Tag. If several match, the last one in the collection is
					// used.
					foreach (Control ctrl in help_button.Parent.Controls)
						if (ctrl is Button && ctrl.Top == help_button.Top && (ctrl.Text == "~ButtonApply" || ctrl.Tag is string && (string)ctrl.Tag == "~ButtonApply"))
							apply = (Button)ctrl;

					if (apply != null)
					{

						int shift_distance = apply.Width + apply.Margin.Left + apply.Margin.Right;

						apply.Visible = false;
						// Unlike the help-button shift, this moves every button on the row,
						// left-anchored or not, except the help button.
						foreach (Control ctrl in apply.Parent.Controls)
							if (ctrl != help_button && ctrl is Button && ctrl.Top == apply.Top)
								ctrl.Left += shift_distance;

					}

				}

			}
			catch
			{
			}
			// Outside the try, so a null form throws here; reading Handle also creates the window
			// handle if the form has none yet.
			global_dlg_handle = form.Handle;
		}

		/// <summary>
		/// Maps a bit depth to a pixel format: 16 gives RGB 565, 32 gives ARGB, and any unlisted
		/// depth gives Undefined.
		/// </summary>
		public static PixelFormat GetPixelFormat(int bits)
		{

			if (bits == 1)
				return PixelFormat.Format1bppIndexed;
			else if (bits == 4)
				return PixelFormat.Format4bppIndexed;
			else if (bits == 8)
				return PixelFormat.Format8bppIndexed;
			else if (bits == 16)
				return PixelFormat.Format16bppRgb565;
			else if (bits == 24)
				return PixelFormat.Format24bppRgb;
			else if (bits == 32)
				return PixelFormat.Format32bppArgb;

			return PixelFormat.Undefined;
		}

		/// <summary>
		/// Both 32-bit RGB and 32-bit ARGB give 32, while GetPixelFormat(32) returns only ARGB; any
		/// unlisted format, including other 16-bit layouts, gives 0.
		/// </summary>
		public static int GetBitsPerPixel(PixelFormat format)
		{

			if (format == PixelFormat.Format1bppIndexed)
				return 1;
			else if (format == PixelFormat.Format4bppIndexed)
				return 4;
			else if (format == PixelFormat.Format8bppIndexed)
				return 8;
			else if (format == PixelFormat.Format16bppRgb565)
				return 16;
			else if (format == PixelFormat.Format24bppRgb)
				return 24;
			else if (format == PixelFormat.Format32bppRgb)
				return 32;
			else if (format == PixelFormat.Format32bppArgb)
				return 32;

			return 0;
		}

		/// <summary>
		/// Like every TranslateControls overload, it does nothing unless language_list has a
		/// non-null dictionary for lang. The header text is replaced in place and its original is
		/// not kept, so a later translation into another language looks up the already translated
		/// text.
		/// </summary>
		static private void TranslateControls(DataGridViewColumn col, string lang)
		{
			try
			{

				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (dict.HasTranslation(col.HeaderText))
					col.HeaderText = dict.Translate(col.HeaderText);
			}
			catch
			{
			}
		}

		static private void TranslateControls(DataGridViewColumnCollection columns, string lang)
		{
			try
			{

				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				foreach (DataGridViewColumn col in columns)
				{

					TranslateControls(col, lang);
				}
			}
			catch
			{
			}
		}


		static private void TranslateControls(ColumnHeader col, string lang)
		{
			try
			{

				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (dict.HasTranslation(col.Text))
					col.Text = dict.Translate(col.Text);
			}
			catch
			{
			}
		}

		static private void TranslateControls(ListView.ColumnHeaderCollection columns, string lang)
		{
			try
			{

				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				foreach (ColumnHeader col in columns)
				{

					TranslateControls(col, lang);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Translates list view column headers in place into the program language; the originals
		/// are not kept.
		/// </summary>
		static public void TransProg(ListView.ColumnHeaderCollection columns)
		{

			TranslateControls(columns, language_program);
		}

		/// <summary>
		/// A string Tag with a translation is preferred over Text because after a first run Text
		/// holds the translated words and Tag the key: Text "~MenuOpen" becomes Tag "~MenuOpen"
		/// plus the translated Text, and a later change of language translates from the Tag.
		/// Submenu items are translated recursively with language_program, not with lang.
		/// </summary>
		static private void TranslateControls(ToolStripMenuItem item, string lang)
		{

			try
			{
				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (item.Tag != null && item.Tag is string && dict.HasTranslation((string)item.Tag))
				{

					item.Text = dict.Translate((string)item.Tag);
				}
				else
				if (dict.HasTranslation(item.Text))
				{

					// The original is stored only when Tag is empty, so a Tag set by other code is
					// not overwritten.
					if (item.Tag == null)
						item.Tag = item.Text;

					item.Text = dict.Translate(item.Text);
				}

				foreach (var subitem in item.DropDownItems)
				{

					if (subitem is ToolStripMenuItem)
						TranslateControls((ToolStripMenuItem)subitem, language_program);
				}

			}
			catch
			{
			}
		}

		/// <summary>
		/// Same Tag-then-Text rule as the menu item overload, without child items.
		/// </summary>
		static private void TranslateControls(ToolStripButton item, string lang)
		{

			try
			{
				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (item.Tag != null && item.Tag is string && dict.HasTranslation((string)item.Tag))
				{

					item.Text = dict.Translate((string)item.Tag);
				}
				else
				if (dict.HasTranslation(item.Text))
				{

					if (item.Tag == null)
						item.Tag = item.Text;

					item.Text = dict.Translate(item.Text);
				}

			}
			catch
			{
			}
		}

		static private void TranslateControls(ToolStripSplitButton item, string lang)
		{

			try
			{
				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (item.Tag != null && item.Tag is string && dict.HasTranslation((string)item.Tag))
				{

					item.Text = dict.Translate((string)item.Tag);
				}
				else
				if (dict.HasTranslation(item.Text))
				{

					if (item.Tag == null)
						item.Tag = item.Text;

					item.Text = dict.Translate(item.Text);
				}

			}
			catch
			{
			}
		}

		static private void TranslateControls(ToolStripDropDownButton item, string lang)
		{

			try
			{
				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (item.Tag != null && item.Tag is string && dict.HasTranslation((string)item.Tag))
				{

					item.Text = dict.Translate((string)item.Tag);
				}
				else
				if (dict.HasTranslation(item.Text))
				{

					if (item.Tag == null)
						item.Tag = item.Text;

					item.Text = dict.Translate(item.Text);
				}

			}
			catch
			{
			}
		}

		static private void TranslateControls(ToolStripLabel item, string lang)
		{

			try
			{
				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (item.Tag != null && item.Tag is string && dict.HasTranslation((string)item.Tag))
				{

					item.Text = dict.Translate((string)item.Tag);
				}
				else
				if (dict.HasTranslation(item.Text))
				{

					if (item.Tag == null)
						item.Tag = item.Text;

					item.Text = dict.Translate(item.Text);
				}

			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets each item's reading direction from IsRightToLeftLanguage and dispatches on its
		/// type; the tests are separate ifs, so an item goes through every overload whose type it
		/// derives from.
		/// </summary>
		static public void TranslateControls(ToolStripItemCollection menu_items)
		{
			try
			{
				if (language_list == null || !language_list.ContainsKey(language_program))
					return;

				var dict = language_list[language_program];

				if (dict == null)
					return;

				foreach (ToolStripItem item in menu_items)
				{
					if (SharedResources.IsRightToLeftLanguage(language_program))
						item.RightToLeft = RightToLeft.Yes;
					else
						item.RightToLeft = RightToLeft.No;

					if (item is ToolStripMenuItem)
						TranslateControls((ToolStripMenuItem)item, language_program);

					if (item is ToolStripButton)
						TranslateControls((ToolStripButton)item, language_program);

					if (item is ToolStripSplitButton)
						TranslateControls((ToolStripSplitButton)item, language_program);

					if (item is ToolStripDropDownButton)
						TranslateControls((ToolStripDropDownButton)item, language_program);

					if (item is ToolStripLabel)
						TranslateControls((ToolStripLabel)item, language_program);
				}

			}
			catch
			{
			}
		}

		/// <summary>
		/// Rebuilds the item list from the string items passed through TransProg, so any item that
		/// is not a string is removed. The selected index is set back afterwards; if the list
		/// became shorter the assignment throws and is swallowed. Items that no longer start with
		/// "~" come back unchanged from TransProg, so a second call leaves translated items as they
		/// are.
		/// </summary>
		static public void TranslateComboBox(ComboBox combo)
		{

			try
			{
				if (language_list == null || !language_list.ContainsKey(language_program))
					return;

				var dict = language_list[language_program];

				if (dict == null)
					return;

				var si = combo.SelectedIndex;

				List<string> list = new List<string>();

				foreach (var item in combo.Items)
				{

					if (item is string)
					{

						list.Add(TransProg((string)item));
					}
				}

				combo.Items.Clear();

				var collection = combo.Items;

				collection.AddRange(list.ToArray());

				combo.SelectedIndex = si;

			}
			catch
			{
			}
		}

		/// <summary>
		/// TransLang and TransDoc below do the same as each other for grids; only this overload
		/// fixes the language to language_program.
		/// </summary>
		static public void TransProg(DataGridViewColumnCollection columns)
		{

			TranslateControls(columns, language_program);
		}

		static public void TransLang(DataGridViewColumnCollection columns, string lang)
		{

			TranslateControls(columns, lang);
		}

		static public void TransDoc(DataGridViewColumnCollection columns, string lang)
		{

			TranslateControls(columns, lang);
		}

		/// <summary>
		/// The order differs from the tool strip overloads: a translatable Text is tried first,
		/// storing the original in an empty Tag, then a string Tag, then a Text starting with "~"
		/// goes through TransProg, which can fall back to StandardLanguage. A ComboBox's own text
		/// is skipped, but the children of every control, a ComboBox included, are walked
		/// recursively with the same lang.
		/// </summary>
		static private void TranslateControls(Control parent, string lang)
		{

			try
			{
				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (!(parent is ComboBox))
				{

					if (dict.HasTranslation(parent.Text))
					{
						if (parent.Tag == null)
							parent.Tag = parent.Text;

						parent.Text = dict.Translate(parent.Text);
					}
					else
					if (parent.Tag != null && parent.Tag is string && dict.HasTranslation((string)parent.Tag))
					{

						parent.Text = dict.Translate((string)parent.Tag);
					}
					else
					if (parent.Text.StartsWith("~"))
						parent.Text = TransProg(parent.Text);
				}

				foreach (Control subctrl in parent.Controls)
				{

					TranslateControls(subctrl, lang);
				}
			}
			catch
			{
			}
		}

		static public void TranslateControls(Control parent)
		{

			TranslateControls(parent, language_program);
		}

		/// <summary>
		/// The "~UserName" and "~Password" keys are filled from the "~LabelUserName" and
		/// "~LabelPassword" texts; every other key uses its own text id.
		/// </summary>
		public static Dictionary<string, string> GetCredentialsTranstations()
		{
			return new Dictionary<string, string>
			{
				{"~MessagePleaseEnterYourProxyCredentials", TransProg("~MessagePleaseEnterYourProxyCredentials")},
				{"~ProxyCredentials", TransProg("~ProxyCredentials")},
				{"~UserName", TransProg("~LabelUserName")},
				{"~Password", TransProg("~LabelPassword")},
				{"~RememberCredentials", TransProg("~RememberCredentials")},
				{"~ButtonOK", TransProg("~ButtonOK")},
				{"~ButtonCancel", TransProg("~ButtonCancel")}
			};
		}

		/// <summary>
		/// The caption is translated without keeping its original in Tag, then each direct child
		/// goes through the Control overload, which recurses.
		/// </summary>
		static private void TranslateControls(Form form, string lang)
		{

			try
			{
				if (language_list == null || !language_list.ContainsKey(lang))
					return;

				var dict = language_list[lang];

				if (dict == null)
					return;

				if (dict.HasTranslation(form.Text))
					form.Text = dict.Translate(form.Text);

				foreach (Control ctrl in form.Controls)
				{

					TranslateControls(ctrl, lang);

				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets the icon when one is assigned and turns on RightToLeftLayout, which WinForms
		/// applies only while RightToLeft is Yes, then translates. It stores the form's handle in
		/// global_dlg_handle, creating the handle if needed, and the handle of the first direct
		/// child TabControl in ParentHandle; without a TabControl, ParentHandle keeps its earlier
		/// value.
		/// </summary>
		static public void TranslateControls(Form form)
		{

			try
			{
				if (ApplicationIcon != null)
					form.Icon = ApplicationIcon;
			}
			catch
			{
			}

			form.RightToLeftLayout = true;

			TranslateControls(form, language_program);

			global_dlg_handle = form.Handle;

			foreach (Control ctrl in form.Controls)
				if (ctrl is TabControl)
				{
					ParentHandle = ctrl.Handle;
					break;
				}
		}

		/// <summary>
		/// Core of TransProg, TransLang and TransDoc. Only keys starting with "~" are looked up
		/// unless translate_plain_text is set, and a "~" key without a usable entry is tried once
		/// more in StandardLanguage; that nested call passes StandardLanguage as lang, so it does
		/// not recurse again. With lang "DE" and StandardLanguage "ENUS", a "~Key" missing in DE
		/// but present in ENUS gives the ENUS text, and missing in both gives "~Key" itself.
		/// </summary>
		static private string TranslateText(string text, string lang, bool translate_plain_text = false)
		{

			try
			{
				if (string.IsNullOrEmpty(text) || language_list == null || lang == null || !language_list.ContainsKey(lang))
					return text;

				var dict = language_list[lang];

				if (dict == null)
					return text;

				if (text.StartsWith("~") && dict.HasTranslation(text))
					return dict[text];

				if (translate_plain_text && dict.HasTranslation(text))
					return dict[text];


				// search in standard language
				try
				{
					if (text.StartsWith("~") && SharedResources.StandardLanguage != null && lang != SharedResources.StandardLanguage)
						text = SharedResources.TranslateText(text, SharedResources.StandardLanguage);
				}
				catch
				{
				}
			}
			catch
			{
			}

			return text;
		}

		/// <summary>
		/// Finds a "~" key whose value equals text, scanning keys in reverse order, so when several
		/// keys share a value the last in the dictionary's enumeration wins. The StandardLanguage
		/// retry happens only when text itself starts with "~".
		/// </summary>
		static public string ReverseTranslate(string text, string lang)
		{

			try
			{
				if (language_list == null || lang == null || !language_list.ContainsKey(lang))
					return text;

				var dict = language_list[lang];

				if (dict == null)
					return text;

				foreach (var key in dict.Keys.Reverse())
				{

					if (key.StartsWith("~") && dict[key] == text)
						return key;
				}

				// search in standard language
				try
				{
					if (text.StartsWith("~") && SharedResources.StandardLanguage != null && lang != SharedResources.StandardLanguage)
						text = SharedResources.ReverseTranslate(text, SharedResources.StandardLanguage);
				}
				catch
				{
				}
			}
			catch
			{
			}

			return text;
		}

		/// <summary>
		/// The code is compared upper-cased, so "pneu" and "Pneu" both match; an unknown code is
		/// returned unchanged and a null one, through the caught exception, as null.
		/// </summary>
		public static string GetTechnologyName(string technology)
		{

			try
			{

				string str2 = technology.ToUpper();
				if (str2 == "PNEU")
					return TransProg("~TechnologyPneumatics");
				else if (str2 == "HYD")
					return TransProg("~TechnologyHydraulics");
				else if (str2 == "ET")
					return TransProg("~TechnologyElectricsElectronics");

			}
			catch
			{
			}
			return technology;
		}

		static public string TransProg(string text)
		{

			return TranslateText(text, language_program);
		}

		/// <summary>
		/// part_string chooses TranslateParts for keys embedded in longer text instead of
		/// whole-string lookup; a null array throws inside the try and is returned as null.
		/// </summary>
		static public string[] TransProg(string[] texts, bool part_string)
		{

			try
			{
				// result list
				string[] result = new string[texts.Length];

				for (int i = 0; i < texts.Length; i++)
				{

					if (part_string)
						result[i] = TranslateParts(texts[i]);
					else
						result[i] = TranslateText(texts[i], language_program);
				}

				return result;
			}
			catch
			{
			}

			return texts;
		}

		/// <summary>
		/// Empty text skips TranslateParts even when part_string is set.
		/// </summary>
		static public string TransProg(string text, bool part_string)
		{

			try
			{

				if (part_string && !string.IsNullOrEmpty(text))
					return TranslateParts(text);
			}
			catch
			{
			}

			return TranslateText(text, language_program);
		}

		/// <summary>
		/// Replaces every "~word" inside a text, keeping at most one tab, space, bracket or quote
		/// on each side. The delimiters are optional, so "a~Key" also matches, and \w+ ends a key
		/// at the first non-word character: "Open (~Valve)." keeps "Open (", translates "~Valve"
		/// and keeps ").". Each key goes through TranslateText with language_program.
		/// </summary>
		private static string TranslateParts(string text)
		{

			try
			{

				var regex = new System.Text.RegularExpressions.Regex(@"(?<l>[\t \(']{0,1})(?<m>~\w+)(?<r>[\t \)']{0,1})");

				return regex.Replace(text, (m) =>
				{
					return m.Groups["l"].Value + TranslateText(m.Groups["m"].Value, language_program) + m.Groups["r"].Value;
				});

			}
			catch
			{
			}

			return TranslateText(text, language_program);
		}

		static public string TransProgText(string text)
		{

			var new_text = TranslateText(text, language_program);

			return new_text;
		}

		public static List<string> RecentEntries1 = new List<string>();
		public static List<string> RecentEntries2 = new List<string>();
		public static List<string> RecentEntries3 = new List<string>();
		public static Dictionary<string, SymbolSpec> SymbolSpecification = null;

		/// <summary>
		/// With language_program "DE" the name is "FluidDrawDE.chm".
		/// </summary>
		public static string GetHelpFileName()
		{

			var help_file = ApplicationName + language_program + ".chm";

			return help_file;
		}

		public static string TransLang(string text, string lang)
		{

			return TranslateText(text, lang);
		}

		public static string TransDoc(string text, string lang, bool translate_plain_text = false)
		{

			var new_text = TranslateText(text, lang, translate_plain_text);

			return new_text;
		}

		private static object object_id_lock = new object();
		/// <summary>
		/// Object ids start at 16, so the first NextObjectId returns 16; group ids start at 0 and
		/// serial numbers at 1. Each counter has its own lock and is post-incremented under it, so
		/// concurrent callers get distinct values.
		/// </summary>
		private static long object_id_counter = 16;
		private static object group_id_lock = new object();
		private static long group_id_counter = 0;
		private static object serial_lock = new object();
		private static long serial_counter = 1;

		public static long NextObjectId
		{
			get
			{
				lock (object_id_lock)
				{
					return object_id_counter++;
				}
			}
		}

		public static long NextGroupId
		{
			get
			{
				lock (group_id_lock)
				{
					return group_id_counter++;
				}
			}
		}

		/// <summary>
		/// Holds group_id_lock across fetching the id and tagging the components; Monitor locks are
		/// re-entrant, so the nested lock inside NextGroupId does not block. Every component gets
		/// the same new id in _f3388_, and an empty list still uses up one id.
		/// </summary>
		public static long AssignGroupId(FTCircuit.ComponentList<FTComponent> Components)
		{
			lock (group_id_lock)
			{
				long id = NextGroupId;

				foreach (FTComponent comp in Components)
					comp._f3388_ = id;

				return id;
			}
		}

		public static long NextSerialNumber
		{
			get
			{
				lock (serial_lock)
				{
					return serial_counter++;
				}
			}
		}

		/// <summary>
		/// Adds a trimmed entry at index 0. Entries that are empty after trimming, start with "~"
		/// or are already present (compared case-sensitively) are not added. The list is capped at
		/// 30: when an insert makes it 31 long, the item at index 30, the oldest, is removed.
		/// </summary>
		private static void AddRecentEntry(List<string> list, string str)
		{
			try
			{
				if (!string.IsNullOrEmpty(str))
				{
					str = str.Trim();

					if (!str.StartsWith("~") && !string.IsNullOrEmpty(str) && !list.Contains(str))
						list.Insert(0, str);

					if (list.Count > 30)
						list.RemoveRange(30, 1);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// All copies are removed first, so AddRecentEntry puts the text back at index 0 instead of
		/// skipping it as a duplicate.
		/// </summary>
		public static void MoveRecentEntryToTop(List<string> list, string Text)
		{
			try
			{
				while (list.Contains(Text))
					list.Remove(Text);

				AddRecentEntry(list, Text);
			}
			catch
			{
			}
		}

		public static void AddRecentEntry1(string str)
		{
			AddRecentEntry(RecentEntries1, str);
		}

		public static void AddRecentEntry2(string str)
		{
			AddRecentEntry(RecentEntries2, str);
		}

		public static void AddRecentEntry3(string str)
		{
			AddRecentEntry(RecentEntries3, str);
		}

		/// <summary>
		/// Values keep red in the lowest byte and blue in the third, as CO_LIGHTRED 0x0000FF and
		/// CO_LIGHTBLUE 0xFF0000 show; CO_TRANSPARENT and CO_BACKGROUND use bits above the 24
		/// colour bits.
		/// </summary>
		private enum DrawingColor
		{
			CO_BLACK = 0,
			CO_WHITE = 0x00FFFFFF,
			CO_DARKGRAY = 0x00808080,
			CO_LIGHTGRAY = 0x00C0C0C0,
			CO_DARKRED = 0x00000080,
			CO_LIGHTRED = 0x000000FF,
			CO_DARKORANGE = 0x00000080,
			CO_LIGHTORANGE = 0x00008080,
			CO_DARKYELLOW = 0x00008080,
			CO_LIGHTYELLOW = 0x0000FFFF,
			CO_DARKGREEN = 0x00008000,
			CO_LIGHTGREEN = 0x0000FF00,
			CO_DARKBLUE = 0x00800000,
			CO_LIGHTBLUE = 0x00FF0000,
			CO_DARKVIOLET = 0x00800080,
			CO_LIGHTVIOLET = 0x00A000A0,
			CO_MINT = 0x00FFFF00,
			CO_PINK = 0x00FF00FF,
			CO_BLUEGREEN = 0x00808000,
			CO_TRANSPARENT = 0x01000000,
			CO_BACKGROUND = 0x02000000,
		};

		/// <summary>
		/// Pairs each title-block variable from FTConst with the "~" text id of its description,
		/// which TransProg can turn into display text.
		/// </summary>
		public static List<PlaceholderVariable> PlaceholderVariables = new List<PlaceholderVariable>()
		{
				new PlaceholderVariable(FTConst.TitleBlockPageNumber, "~PageNumber"),
				new PlaceholderVariable(FTConst.TitleBlockPageDescription, "~DKIDescription"),
				new PlaceholderVariable(FTConst.TitleBlockPageInstallation, "~TitleInstallation"),
				new PlaceholderVariable(FTConst.TitleBlockPageCircuit, "~TitleCircuit"),
				new PlaceholderVariable(FTConst.TitleBlockPageLocation, "~TitleLocation"),
				new PlaceholderVariable(FTConst.TitleBlockPageFileName, "~LabelFileName"),
				new PlaceholderVariable(FTConst.TitleBlockPageFullFilePath, "~FullFilePath"),
				new PlaceholderVariable(FTConst.TitleBlockProjectFullFilePath, "~FullProjectPath"),
				new PlaceholderVariable(FTConst.TitleBlockPageFileDateTime, "~FileDateAndTime"),
				new PlaceholderVariable(FTConst.TitleBlockPageFileDate, "~FileDate"),
				new PlaceholderVariable(FTConst.TitleBlockPageFileTime, "~FileTime"),
				new PlaceholderVariable(FTConst.TitleBlockTotalPages, "~TotalPages"),
				new PlaceholderVariable(FTConst.TitleBlockProjectDescription, "~ProjectDescription"),
				new PlaceholderVariable(FTConst.TitleBlockParentDescription, "~ParentDescription"),
				new PlaceholderVariable(FTConst.TitleBlockUserName, "~LabelUserName"),
		};
		/// <summary>
		/// Returns a new array on each call, so callers may change it. The 15 base widths are
		/// multiplied by 6: 0.25 becomes 1.5, 1 becomes 6, and the first entry stays 0.
		/// GetThicknessList returns the same values.
		/// </summary>
		static public double[] thickness_list()
		{

			double[] thickness = new double[]
			{

				0,
				0.04,
				0.05,
				0.1,
				0.15,
				0.2,
				0.25,
				0.3,
				0.4,
				0.5,
				0.6,
				0.7,
				0.8,
				0.9,
				1,
			};

			for (int i = 0; i < thickness.Length; i++)
				thickness[i] *= 6.0;

			return thickness;
		}

		static public double[] GetThicknessList()
		{

			double[] thickness = new double[]
			{

				0,
				0.04,
				0.05,
				0.1,
				0.15,
				0.2,
				0.25,
				0.3,
				0.4,
				0.5,
				0.6,
				0.7,
				0.8,
				0.9,
				1,
			};

			for (int i = 0; i < thickness.Length; i++)
				thickness[i] *= 6.0;

			return thickness;
		}

		/// <summary>
		/// A new array of 17 opaque colours on each call, ending with white and black.
		/// </summary>
		static public Color[] GetStandardColors()
		{

			Color[] colors = new Color[]
			{

			 Color.FromArgb(128, 0, 0),
			Color.FromArgb(0, 128, 0),
			Color.FromArgb(0, 0, 128),
				Color.FromArgb(128, 128, 0),
				Color.FromArgb(128, 0, 128),
				Color.FromArgb(0, 128, 128),
				Color.FromArgb(128, 128, 128),
				Color.FromArgb(192, 192, 192),
				Color.FromArgb(255, 0, 0),
				Color.FromArgb(0, 255, 0),
				Color.FromArgb(0, 0, 255),
				Color.FromArgb(255, 255, 0),
				Color.FromArgb(255, 128, 0),
				Color.FromArgb(255, 0, 255),
				Color.FromArgb(0, 255, 255),
				Color.FromArgb(255, 255, 255),
				Color.FromArgb(0, 0, 0)
			};

			return colors;
		}

		/// <summary>
		/// Converts height by 100 / DPI, using the vertical resolution and the horizontal one when
		/// that is zero or less; at 96 DPI a height of 12 becomes 12.5, and a null g keeps height
		/// unchanged. Fonts are cached by name, style and converted height under a lock on
		/// font_cache and shared, so callers must not dispose them; ClearCaches does. A font that
		/// cannot be created gives null and is not cached.
		/// </summary>
		public static Font GetFont(Graphics g, string font_name, double height, FontStyle style)
		{

			lock (font_cache)
			{

				double height2 = g == null ? height : height * 100 / (g.DpiY > 0 ? g.DpiY : g.DpiX);

				foreach (var finfo in font_cache)
				{

					// Heights are compared with FTCompare.IsEqual rather than ==, so nearly equal
					// doubles reuse one entry.
					if (finfo.name == font_name && finfo.style == style && FTCompare.IsEqual(finfo.height, height2))
						return finfo.font;
				}

				try
				{
					var font = new Font(font_name, (float)height2, style);

					FontCacheEntry finfo;
					finfo.font = font;
					finfo.style = style;
					finfo.name = font_name;
					finfo.height = height2;
					font_cache.Add(finfo);

					return font;
				}
				catch
				{
				}

				return null;
			}
		}

		private struct FontCacheEntry
		{
			public Font font;
			public string name;
			public double height;
			public FontStyle style;
		}
		private static List<FontCacheEntry> font_cache = new List<FontCacheEntry>();

		/// <summary>
		/// Color equality also compares whether a colour is named, so Color.FromArgb(255, 0, 0, 0)
		/// is not == Color.Black though its ARGB value is the same. This maps such values to the
		/// named Black, White, Red and Transparent, so the == tests in GetPen and GetBrush can pick
		/// the stock objects.
		/// </summary>
		public static Color NormalizeColor(Color color)
		{

			if (color.ToArgb() == Color.Black.ToArgb())
				return Color.Black;

			if (color.ToArgb() == Color.White.ToArgb())
				return Color.White;

			if (color.ToArgb() == Color.Red.ToArgb())
				return Color.Red;

			if (color.ToArgb() == Color.Transparent.ToArgb())
				return Color.Transparent;

			return color;
		}

		/// <summary>
		/// Returns a shared pen: a stock pen for thin solid lines in a few named colours, otherwise
		/// an entry of pen_cache created on first request. Callers must not dispose it; ClearCaches
		/// disposes cached pens, after which earlier references are unusable. The width is
		/// line_width, or FixedPenWidth times zoom when FixedPenWidth is positive, raised to at
		/// least 0.1.
		/// </summary>
		public static Pen GetPen(double zoom, Color color, double line_width, LineStyle style)
		{

			LineStyle orig_style = style;

			// The end and join flags are read before masking, while the cache key keeps the
			// unmasked orig_style, so styles differing only in these flags get separate pens.
			bool flat_end = (style & LineStyle.STY_FLAT_END) == LineStyle.STY_FLAT_END;
			bool flat_join = (style & LineStyle.STY_FLAT_JOIN) == LineStyle.STY_FLAT_JOIN;

			style &= LineStyle.STY_BITMASK;

			Single width = (Single)line_width;
			if (FixedPenWidth > 0)
				width = (float)(FixedPenWidth * zoom);

			if (width < 0.1)
				width = 0.1f;

			// Only a solid style at width 1 or less qualifies, and only with UseStockPens on; the
			// colour must be == one of these named colours, which NormalizeColor helps ensure.
			if (width <= 1f && style == LineStyle.STY_STDLINE && UseStockPens)
			{

				if (color == Color.Black)
					return Pens.Black;
				if (color == Color.White)
					return Pens.White;
				if (color == Color.DarkGray)
					return Pens.DarkGray;
				if (color == Color.DarkRed)
					return Pens.DarkRed;
				if (color == Color.Red)
					return Pens.Red;
				if (color == Color.Orange)
					return Pens.Orange;
				if (color == Color.Black)
					return Pens.Black;
			}

			// The requested width is part of the key, as a fixed width divides the dashes by it.
			foreach (var finfo in pen_cache)
			{

				// Widths are compared in hundredths truncated to int, so 0.254 and 0.259 both key
				// as 25 and share a pen.
				if (finfo.color == color && finfo.width == (int)(width * 100)
									 && finfo.style == orig_style
									 && finfo.fixed_width == (int)(FixedPenWidth * 100)
									 && finfo.line_width == (int)(line_width * 100))
				{

					return finfo.pen;
				}
			}

			Pen pen = new Pen(color, width);

			// Caps and joins are set only for pens wider than 1; thinner pens keep the GDI+
			// defaults.
			if (width > 1f)
			{

				// With RoundLineCaps off, joins are mitered with limit 1.5 and both ends get a
				// custom cap built from a short line path with flat stroke caps, whatever the
				// style flags say.
				if (!RoundLineCaps)
				{
					pen.LineJoin = LineJoin.MiterClipped;
					pen.MiterLimit = 1.5f;
					pen.EndCap = LineCap.Custom;
					pen.StartCap = LineCap.Custom;

					GraphicsPath p1 = new GraphicsPath();
					p1.AddLine(new PointF(0f, 0f), new PointF(0f, 0.33f));
					CustomLineCap p1Cap = new CustomLineCap(null, p1);
					p1Cap.SetStrokeCaps(LineCap.Flat, LineCap.Flat);

					pen.CustomEndCap = p1Cap;
					pen.CustomStartCap = p1Cap;
				}
				else
				{

					// With RoundLineCaps on, STY_FLAT_JOIN chooses mitered joins and STY_FLAT_END
					// flat caps; without them both are round.
					if (flat_join)
						pen.LineJoin = LineJoin.MiterClipped;
					else
						pen.LineJoin = LineJoin.Round;

					if (!flat_end)
					{
						pen.StartCap = LineCap.Round;
						pen.EndCap = LineCap.Round;
					}
					else
					{
						pen.StartCap = LineCap.Flat;
						pen.EndCap = LineCap.Flat;
					}
				}
			}

			if (style != LineStyle.STY_STDLINE)
			{

				float[] dashValues = null;

				// GDI+ measures dash lengths in multiples of the pen width. STY_DIAGONAL sets no
				// dashes but replaces the pen's brush by a gradient from the line colour to light
				// gray from (0, 0) to (10, 10); any style not listed gets neither.
				switch (style)
				{

					case LineStyle.STY_DOT:
						{
							pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
							dashValues = new float[] { 3, 3 };
							break;
						}
					case LineStyle.STY_DASH:
						{
							pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
							dashValues = new float[] { 12, 3 };
							break;
						}
					case LineStyle.STY_DASHDOT:
						{
							pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
							dashValues = new float[] { 24, 3, 3, 3 };
							break;
						}
					case LineStyle.STY_DIAGONAL:
						{

							System.Drawing.PointF ps = new PointD(0, 0).ToPointF();
							System.Drawing.PointF pe = new PointD(10, 10).ToPointF();
							var m_Brush = new System.Drawing.Drawing2D.LinearGradientBrush(ps, pe, color, Color.LightGray);
							pen.Brush = m_Brush;

							break;
						}
				}

				if (dashValues != null)
				{

					// For pens thinner than 1 the pattern is multiplied by the width: STY_DASH
					// {12, 3} at width 0.5 becomes {6, 1.5}.
					if (width < 1f)
					{

						try
						{
							for (int i = 0; i < dashValues.Length; i++)
								dashValues[i] *= width;
						}
						catch
						{
						}
					}

					// With a fixed width the dashes are divided by the ratio of actual to
					// requested width. The zero width from the short overloads requests none, so
					// its dashes are left as they are.
					if (FixedPenWidth > 0 && line_width > 0)
					{
						// For example FixedPenWidth 2 at zoom 1 gives width 2; with a requested
						// line_width of 0.5 the ratio is 4, so STY_DASH {12, 3} becomes {3, 0.75}.
						try
						{
							for (int i = 0; i < dashValues.Length; i++)
								dashValues[i] /= (float)(width / line_width);
						}
						catch
						{
						}
					}

					pen.DashPattern = dashValues;
				}
			}

			PenCacheEntry finfo2;
			finfo2.pen = pen;
			finfo2.color = color;
			finfo2.width = (int)(width * 100);
			finfo2.fixed_width = (int)(FixedPenWidth * 100);
			finfo2.line_width = (int)(line_width * 100);
			finfo2.style = orig_style;
			// Every pen created past the stock shortcut is cached, including dashed pens and those
			// with gradient brushes; the cache only grows until ClearCaches empties it.
			pen_cache.Add(finfo2);

			return pen;
		}

		private struct PenCacheEntry
		{
			public Pen pen;
			public Color color;
			public int width;
			public int fixed_width;
			public int line_width;
			public LineStyle style;
		}
		private static List<PenCacheEntry> pen_cache = new List<PenCacheEntry>();

		public static Pen GetPen(Color color)
		{

			// Width 0 is raised to 0.1, so with UseStockPens a named colour here returns a stock
			// pen.
			return GetPen(1, color, 0, LineStyle.STY_STDLINE);
		}

		public static Pen GetPen(Color color, double width, LineStyle style)
		{

			return GetPen(1, color, width, style);
		}

		public static Pen GetPen(Color color, double width)
		{

			return GetPen(1, color, width, LineStyle.STY_STDLINE);
		}

		public static Pen GetPen(Color color, LineStyle style)
		{

			return GetPen(1, color, 0, style);
		}

		private struct BrushCacheEntry
		{
			public SolidBrush brush;
			public Color color;
		}
		private static List<BrushCacheEntry> brush_cache = new List<BrushCacheEntry>();

		/// <summary>
		/// Black and White come from the shared Brushes objects; other colours are cached by Color
		/// equality, so a named colour and the same ARGB value made with FromArgb get separate
		/// brushes unless NormalizeColor is applied first. Returned brushes are shared and must not
		/// be disposed by callers.
		/// </summary>
		public static SolidBrush GetBrush(Color color)
		{

			if (color == Color.Black)
				return (SolidBrush)Brushes.Black;

			if (color == Color.White)
				return (SolidBrush)Brushes.White;

			foreach (var finfo in brush_cache)
			{

				if (finfo.color == color)
					return finfo.brush;
			}

			var brush = new SolidBrush(color);

			BrushCacheEntry finfo2;
			finfo2.brush = brush;
			finfo2.color = color;
			brush_cache.Add(finfo2);

			return brush;
		}

		/// <summary>
		/// Disposes every cached pen, brush and font and empties the lists, so objects obtained
		/// earlier from GetPen, GetBrush or GetFont must not be used afterwards; stock pens and
		/// brushes are untouched. It then empties the file-name index of image buffers and forces a
		/// garbage collection.
		/// </summary>
		public static void ClearCaches()
		{

			foreach (var finfo in pen_cache)
				finfo.pen.Dispose();
			pen_cache.Clear();

			foreach (var finfo in brush_cache)
				finfo.brush.Dispose();
			brush_cache.Clear();

			foreach (var finfo in font_cache)
				finfo.font.Dispose();
			font_cache.Clear();

			ImageBufferList.Clear();

			System.GC.Collect();
		}

		/// <summary>
		/// ImageBufferList finds a buffer by file name; ImageBufferCache groups buffers by file
		/// length so content is only compared between files of equal size.
		/// </summary>
		private static Dictionary<string, ImageBuffer> ImageBufferList = new Dictionary<string, ImageBuffer>();
		private static Dictionary<long, List<ImageBuffer>> ImageBufferCache = new Dictionary<long, List<ImageBuffer>>();

		public static bool OptionFlag19 { get; set; } = false;

		public static bool StateFlag { get; internal set; }

		/// <summary>
		/// Returns the buffer registered under file_name, else an existing buffer whose file has
		/// identical contents, else, with create set, a new buffer for this file. Content matches
		/// are found by length first and then compared through FTCompare.FileContentsEqual, so two
		/// files with equal bytes share one buffer and the second name is not registered. Names of
		/// 512 characters or more, missing files and errors give null.
		/// </summary>
		public static ImageBuffer GetImageBuffer(string file_name, bool create)
		{

			lock (ImageBufferList)
			{
				try
				{
					if (ImageBufferList.ContainsKey(file_name))
						return ImageBufferList[file_name];

					if (file_name.Length < 512 && File.Exists(file_name))
					{
						var info = new FileInfo(file_name);

						if (ImageBufferCache.ContainsKey(info.Length))
						{
							foreach (var buffer in ImageBufferCache[info.Length])
							{
								if (FTCompare.FileContentsEqual(file_name, buffer.file_name))
									return buffer;
							}
						}

						// Without create the call only looks up and registers nothing.
						if (!create)
							return null;

						var new_buffer = new ImageBuffer(file_name, info.Length);
						ImageBufferList[file_name] = new_buffer;

						if (ImageBufferCache.ContainsKey(new_buffer.Length))
							ImageBufferCache[new_buffer.Length].Add(new_buffer);
						else
							ImageBufferCache[new_buffer.Length] = new List<ImageBuffer>() { new_buffer };

						return new_buffer;
					}
				}
				catch
				{
				}

				return null;
			}
		}

		/// <summary>
		/// Looks only for an existing buffer whose file content equals bytes and never creates one;
		/// a null array throws inside the try and gives null.
		/// </summary>
		public static ImageBuffer GetImageBuffer(byte[] bytes)
		{

			lock (ImageBufferList)
			{
				try
				{
					if (ImageBufferCache.ContainsKey(bytes.Length))
					{
						foreach (var buffer in ImageBufferCache[bytes.Length])
						{
							if (bytes.Length == buffer.Length && FTCompare.BytesEqualFile(bytes, buffer.file_name))
								return buffer;
						}
					}
				}
				catch
				{
				}

				return null;
			}
		}

		public static void ReleaseTempFile(string str, bool delete_file = false)
		{
		}

		/// <summary>
		/// Path.GetTempFileName creates an empty file and throws when it cannot. The fallback picks
		/// a GUID-named path that does not exist yet but, unlike that call, does not create the
		/// file.
		/// </summary>
		public static string GetTempFileName()
		{

			try
			{
				return Path.GetTempFileName();
			}
			catch
			{
			}

			string temp_path = Path.GetTempPath();
			string file_name = null;

			do
			{
				file_name = Path.Combine(temp_path, Guid.NewGuid().ToString());
			}
			while (File.Exists(file_name));

			return file_name;
		}

		/// <summary>
		/// Mappings of one symbol name kept sorted by AddMapping; the list is created on the first
		/// add, so until then HasMappings is false and Mappings yields nothing.
		/// </summary>
		public class PartNoMapping
		{

			public string SymbolName;

			public bool HasMappings
			{
				get
				{
					return mappings != null && mappings.Count > 0;
				}
			}

			public IEnumerable<MappingEntry> Mappings
			{
				get
				{
					if (mappings != null)
					{
						foreach (var mapping in mappings)
							yield return mapping;
					}
				}
			}

			/// <summary>
			/// Inserts before the first entry that should follow: a lower SortOrder comes first,
			/// and for an equal SortOrder the new entry goes before any entry whose ObjectNumber is
			/// greater or equal. With existing orders 1 and 3, adding order 2 inserts at index 1.
			/// Insert is followed by an immediate return, so the enumeration over Mappings does not
			/// go on after the list has changed.
			/// </summary>
			public void AddMapping(MappingEntry mapping)
			{

				try
				{
					// The first mapping only creates the list and falls through to Add.
					if (mappings == null)
					{
						mappings = new List<MappingEntry>();
					}
					else
					{
						int index = 0;

						foreach (var existing in Mappings)
						{
							if (mapping.SortOrder < existing.SortOrder || mapping.SortOrder == existing.SortOrder && !(mapping.ObjectNumber > existing.ObjectNumber))
							{
								mappings.Insert(index, mapping);
								return;
							}

							index++;
						}
					}

					mappings.Add(mapping);
				}
				catch
				{
				}
			}

			private List<MappingEntry> mappings = null;

			public PartNoMapping(string sym_name)
			{

				SymbolName = sym_name;
			}

			public class MappingEntry
			{

				public string SymbolName;
				public string Designation;
				public bool IsPrimary;
				public string ObjectID;
				public int ObjectNumber;
				public string ParentID;
				public int ParentNumber;
				public string Domain;

				/// <summary>
				/// Takes the first run of digits: "obj12x34" gives 12. No digits, or a run too
				/// large for int, gives 0.
				/// </summary>
				private int ExtractNumber(string input)
				{

					var match = System.Text.RegularExpressions.Regex.Match(input, @"\d+");
					int number;

					if (match.Success && int.TryParse(match.Value, out number))
						return number;

					return 0;
				}

				public int SortOrder = 0;
				public bool IsDefault = false;
				public bool Selected = false;

				/// <summary>
				/// SortOrder stays 0 when sort_order is not a whole number, and an entry with order
				/// 0 is marked default even if is_default is false.
				/// </summary>
				public MappingEntry(string sym_name, string designation, bool is_primary, string object_id, string parent_id, string sort_order, string domain, bool is_default = false)
				{

					SymbolName = sym_name;
					Designation = designation;
					IsPrimary = is_primary;
					ObjectID = object_id;
					ObjectNumber = ExtractNumber(object_id);
					ParentID = parent_id;
					ParentNumber = ExtractNumber(parent_id);
					Domain = domain;
					int.TryParse(sort_order, out SortOrder);
					IsDefault = is_default || SortOrder == 0;
				}

				/// <summary>
				/// MemberwiseClone copies every field, including Selected and IsDefault.
				/// </summary>
				public MappingEntry Clone()
				{

					return (MappingEntry)MemberwiseClone();
				}

				public override string ToString()
				{

					return SymbolName ?? "";
				}
			}
		}

		/// <summary>
		/// A title-block variable and the text id of its description, as listed in
		/// PlaceholderVariables.
		/// </summary>
		public struct PlaceholderVariable
		{
			public string @var;
			public string descr;

			public PlaceholderVariable(string v, string d)
			{
				@var = v;
				descr = d;
			}
		}

		public struct TextCacheEntry
		{
			public Font font;
			public string text;
			public int x;
			public int y;
			public Color color;
			public FTComponent.ComponentGraphics._f354f_ HorizontalAlignment;
			public FTComponent.ComponentGraphics._f3550_ VerticalAlignment;
		}

		/// <summary>
		/// Records a file holding image data and its length; GetImageBuffer registers it in
		/// ImageBufferList and ImageBufferCache.
		/// </summary>
		public class ImageBuffer
		{

			public string file_name;
			public long Length;

			public ImageBuffer(string file, long len)
			{

				file_name = file;
				Length = len;
			}

			/// <summary>
			/// When collected, removes its name from ImageBufferList and deletes the file only if
			/// it lies under the temp folder, so files elsewhere are kept. It runs on the finaliser
			/// thread and swallows errors.
			/// </summary>
			~ImageBuffer()
			{

				try
				{
					SharedResources.ImageBufferList.Remove(file_name);

					if (file_name.Length < 512 && File.Exists(file_name))
					{
						if (file_name.StartsWith(Path.GetTempPath()))
							File.Delete(file_name);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// 64-bit flags, one bit per feature from 1 up to AmericanDesignation at 2^42; All is 2^44
		/// - 1, setting bits 0 to 43, one bit more than the named flags use.
		/// </summary>
		public enum Features : long
		{
			None = 0L,
			ProductCatalog = 1L,
			CustomProductDataBase = 2L,
			CustomLanguages = 4L,
			Dimensioning = 8L,
			Terminals = 16L,
			PageDivider = 32L,
			PolyLines = 64L,
			DetailedDesignation = 128L,
			Tables = 256L,
			Cables = 512L,
			Reserved10 = 1024L,
			CrossReferences = 2048L,
			SwitchingElementsTable = 4096L,
			Potentials = 8192L,
			Snap = 16384L,
			Encryption = 32768L,
			BasicUnitLength = 65536L,
			Reserved17 = 131072L,
			TextSizes = 262144L,
			Reserved19 = 524288L,
			Simulation = 1048576L,
			Didactics = 2097152L,
			DefineAndDeleteConnector = 4194304L,
			ExpertModeSwitch = 8388608L,
			AdvancedPhysicalProperties = 16777216L,
			CurrentPathDisplay = 33554432L,
			DebugMenu = 67108864L,
			AutoDrawingFrameBorders = 134217728L,
			NewFunctionalDiagramEditor = 268435456L,
			Reserved29 = 536870912L,
			DrawingFrameEditor = 1073741824L,
			Grafcet = 2147483648L,
			Diagnosis = 4294967296L,
			ExtendedPartNumberMapping = 8589934592L,
			RenumberProjectDesignations = 17179869184L,
			ObjectBrowser = 34359738368L,
			FlexList = 68719476736L,
			Automotive = 137438953472L,
			FluidDrawV6 = 274877906944L,
			FixedPosNumbers = 549755813888L,
			FluidDrawV7 = 1099511627776L,
			WebLibraryView = 2199023255552L,
			AmericanDesignation = 4398046511104L,
			All = 17592186044415L,
		}

		/// <summary>
		/// All is 2^24 - 1, setting the lowest 24 bits, more than the eleven named flags use.
		/// </summary>
		public enum MenuFeatures : int
		{
			None = 0,
			FileEdit = 1,
			AlignTransform = 2,
			View = 4,
			Help = 8,
			Draw = 16,
			PenBrush = 32,
			Snap = 64,
			Dimension = 128,
			Simulate = 256,
			Layer = 512,
			Diagnosis = 1024,
			All = 16777215,
		}

	}
}
