/*
 * Computes the axis-aligned bounding box of a component's graphics and defines the text box and
 * small data classes those graphics use. GetRealExtent either unions the extents of nested
 * sub-graphics, or derives a local box from the text box or the visible layers. It then scales and
 * rotates that box, adds room for the ident label and margins, and shifts it by the component
 * origin. FTTextBox keeps its display lines, variable lines and attribute ids together. The
 * VariableLines setter re-pairs ids with lines by their text, and changes to TextLines drop the
 * render cache that matchCache checks.
 */
namespace FTLib
{
	using System;
	using System.Xml.Schema;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using ValdeVan.Common;

	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Runtime.ConstrainedExecution;

	public partial class FTComponent : FTObject, System.Collections.IEnumerable
	{
		public partial class ComponentGraphics
		{
			/// <summary>
			/// Works in local units centred on the component, with the text box or layers giving
			/// the unscaled box. Scale, rotation, ident space and margins follow, and only the last
			/// line converts the box to drawing coordinates.
			/// </summary>
			public RectangleD GetRealExtent(GraphicsLayer.DrawOptions options)
			{
				RectangleD rect = default(RectangleD);
				double left = 1e+12;
				double bottom = 1e+12;
				double right = -1e+12;
				double top = -1e+12;
				if (sub_graphics != null)
				{
					foreach (ComponentGraphics group in sub_graphics)
					{
						RectangleD groupRect = group.GetRealExtent(options);
						// A still-empty rect is replaced rather than combined, so the first group
						// starts the union. A group whose box has zero size is overwritten by the
						// next group.
						if (FTCompare.IsZero(rect.Width) && FTCompare.IsZero(rect.Height))
						{
							rect = groupRect;
						}
						else
						{
							rect.Combine(groupRect);
						}
					}
					// Sub-graphics results come back as their own GetRealExtent results; this
					// level adds no scaling, rotation, ident space, margins or origin shift.
					return rect;
				}

				if (text_box != null)
				{
					// The text box is centred on the local origin. For example, a 40 x 10 extent
					// gives left -20, bottom -5, right 20, top 5.
					double width = extent.Width;
					double height = extent.Height;
					left = -width / 2.0;
					bottom = -height / 2.0;
					right = left + width;
					top = bottom + height;
					// Measures the text at its drawn size by scaling its height by |scale_y| and
					// dividing the measured width by |scale_x| to return to local units. The zero
					// check on scale_x keeps that division defined.
					if (options.FitText && !FTCompare.IsZero(scale_x))
					{
						double savedHeight = text_box.height;
						text_box.height *= Math.Abs(scale_y);
						RectangleD textRect = text_box._f35c5_(new PointD(left, bottom));
						// The height is restored straight after measuring, so the temporary
						// scaling never leaks into later drawing.
						text_box.height = savedHeight;
						textRect.Width /= Math.Abs(scale_x);
						// The box only ever narrows to the text, on the side given by the
						// alignment. Example: width 40 and text width 30 centred give shift 5, so
						// left -15 and right 15.
						if (textRect.Width < width)
						{
							if (text_box.halign == _f354f_.Left)
							{
								right = left + textRect.Width;
							}
							else if (text_box.halign == _f354f_.Right)
							{
								left = right - textRect.Width;
							}
							else if (text_box.halign == _f354f_.Center)
							{
								double shift = (width - textRect.Width) / 2.0;
								left += shift;
								right -= shift;
							}
						}
					}
				}
				else
				{
					if (Layers != null)
					{
						bool anyPrimitives = false;
						// First pass: if any layer holds primitives, later layers with none are
						// skipped. If no layer holds any, every visible layer still contributes.
						for (int i = 0; i < Layers.Length; ++i)
						{
							if (Layers[i] != null && Layers[i].get_prim_count > 0)
							{
								anyPrimitives = true;
								break;
							}
						}
						for (int i = 0; i < Layers.Length; ++i)
						{
							var layer = Layers[i];
							if (layer == null || !layer.visible || (anyPrimitives && layer.get_prim_count <= 0))
							{
								continue;
							}
							// The layer named "CAM" counts only when the options ask for it.
							if (!options.IncludeCam && layer.name == "CAM")
							{
								continue;
							}
							RectangleD layerRect = layer.GetRealExtent(options);
							left = Math.Min(left, layerRect.X);
							bottom = Math.Min(bottom, layerRect.Y);
							right = Math.Max(right, layerRect.X + layerRect.Width);
							top = Math.Max(top, layerRect.Y + layerRect.Height);
						}
					}
					// Left still at the sentinel means no layer contributed, so the box collapses
					// to a zero-size point at the local origin.
					if (left >= 9.99999999999e+11)
					{
						left = right = bottom = top = 0.0;
					}
				}

				// Scaling is about the local origin. A negative factor swaps the sides, for
				// example scale_x -1 turns left -20 and right 20 into 20 and -20; the branches
				// below restore the order.
				left *= scale_x;
				bottom *= scale_y;
				right *= scale_x;
				top *= scale_y;
				// Rotation is skipped when rotation times PrecisionFactor truncates to zero, so a very
				// small product leaves the box unrotated.
				if ((int)(rotation * PrecisionFactor) != 0)
				{
					// Rotates all four corners and keeps their axis-aligned bounds, which also
					// sorts out any flip from negative scales. RotateCoordinate is called with 1
					// for the values kept as x and 0 for those kept as y.
					double x1 = FTObject.RotateCoordinate(1, rotation, left, bottom);
					double y1 = FTObject.RotateCoordinate(0, rotation, left, bottom);
					double x2 = FTObject.RotateCoordinate(1, rotation, right, top);
					double y2 = FTObject.RotateCoordinate(0, rotation, right, top);
					double x3 = FTObject.RotateCoordinate(1, rotation, right, bottom);
					double y3 = FTObject.RotateCoordinate(0, rotation, right, bottom);
					double x4 = FTObject.RotateCoordinate(1, rotation, left, top);
					double y4 = FTObject.RotateCoordinate(0, rotation, left, top);
					left = Math.Min(Math.Min(x1, x2), Math.Min(x3, x4));
					right = Math.Max(Math.Max(x1, x2), Math.Max(x3, x4));
					bottom = Math.Min(Math.Min(y1, y2), Math.Min(y3, y4));
					top = Math.Max(Math.Max(y1, y2), Math.Max(y3, y4));
				}
				else if (scale_x < 0.0 || scale_y < 0.0)
				{
					// Without rotation, a negative scale only needs each pair of sides swapped
					// back into min/max order.
					double minX = Math.Min(left, right);
					right = Math.Max(left, right);
					left = minX;
					double minY = Math.Min(bottom, top);
					top = Math.Max(bottom, top);
					bottom = minY;
				}
				// Reserves 25 units below the box for the ident label, but only when
				// label_origin.X has been moved above double.MinValue.
				if (options.IncludeIdent && label_origin.X > double.MinValue)
				{
					bottom -= 25.0;
				}
				// Adds a separate margin on each side from four fields, widening the box after
				// rotation.
				if (options.IncludeMargins)
				{
					left -= _f3557_;
					right += _f3558_;
					bottom -= _f3559_;
					top += _f355a_;
				}
				// Converts to drawing coordinates. Example: origin (100, 50), extent 40 x 10 and
				// local left -20, bottom -5 give X = -20 + 100 + 20 = 100 and Y = -5 + 50 + 5 =
				// 50.
				return new RectangleD(left + origin.X + extent.Width / 2.0, bottom + origin.Y + extent.Height / 2.0, right - left, top - bottom);
			}

			public RectangleD GetRealExtent()
			{
				// Builds options from seven true flags; margins are added only if the resulting
				// IncludeMargins is set.
				var options = new GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
				return GetRealExtent(options);
			}

			public RectangleD GetRealExtentWithMargins()
			{
				var options = new GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
				// IncludeMargins is forced on here, so this result is the default extent widened
				// by the four margin fields.
				options.IncludeMargins = true;
				return GetRealExtent(options);
			}

			/// <summary>
			/// Describes a set of selectable options, each with an id, default and current value,
			/// and a check flag.
			/// </summary>
			public class OptionSet
			{
				public string id;
				public string descr;
				public OptionSet.option[] options;

				public string type = "";

				public class option
				{
					public string id;
					public string descr;
					public string @default;
					public string value;
					public bool check;

					/// <summary>
					/// Shows an option by its description translated through
					/// SharedResources.TransProg, so list controls display the localized text.
					/// </summary>
					public override string ToString()
					{
						var loc = SharedResources.TransProg(descr);
						return loc;
					}

				}

			}

			/// <summary>
			/// Holds four box edges plus a toplevel flag.
			/// </summary>
			public class ExtentBounds
			{
				internal bool toplevel;
				internal double left;
				internal double bottom;
				internal double right;
				internal double top;
			}

			public class Parameters
			{
				/// <summary>
				/// Links an attribute of one component to an attribute of a referenced component.
				/// </summary>
				public class Param
				{
					public string compId;
					public string tag;
					public FTKB.Attributes.AttrObj attrObj;
					public string refCompId;
					public string refTag;
					public long attributeId;

					/// <summary>
					/// Joins component id and tag with a dot, e.g. "K1" and "A1" give "K1.A1".
					/// </summary>
					public string ID
					{
						get
						{
							string id = compId + "." + tag;
							return id;
						}
					}

					public bool ReverseBusInParameters = false;

					/// <summary>
					/// The argument order differs from the fields: c_dsg/c_var give compId/tag,
					/// j_dsg/s_var give refCompId/refTag, s_id the attribute id.
					/// </summary>
					public Param(long s_id, string s_var, string j_dsg, string c_dsg, string c_var, bool input)
					{
						this.attributeId = s_id;
						this.compId = c_dsg;
						this.tag = c_var;
						this.refCompId = j_dsg;
						this.refTag = s_var;
						this.ReverseBusInParameters = input;
					}
				}

				public class Tab
				{
					public string tag;
					public string description;
					public string value;
					public bool display;

					/// <summary>
					/// sv becomes value and fs the tag, the reverse of their order in the field
					/// list; each new tab starts displayed.
					/// </summary>
					public Tab(string sv, string fs, string descr)
					{
						tag = fs;
						value = sv;
						description = descr;
						display = true;
					}
				}
			}

			public partial class FTTextBox
			{
				public FontStyle font_style;
				/// <summary>
				/// The text cache exists only when SharedResources.OptionFlag7 is set; with no
				/// cache, matchCache always returns false.
				/// </summary>
				/// <summary>
				/// Drawing cache of the box, as for the layers (GraphicsLayer); made only when SharedResources.OptionFlag7 is set.
				/// </summary>
				private DisplayList _fe7c_ = SharedResources.OptionFlag7 ? new DisplayList() : null;
				private TextCache text_cache = SharedResources.OptionFlag7 ? new TextCache() : null;
				public bool formula_mode = true;
				public bool WordWrap = false;
				public bool ellipsis = false;
				public string tag = null;
				public string[] lines = null;
				public string[] variableLines = null;
				public long[] attributeIds = null;
				public long[][] attributeIdLists = null;
				public string[] displayLines = null;
				public bool display = false;
				public FTCircuit.Connection conn = null;
				public FTCircuit.SelectedAttribsList PartsListSettings = null;
				public FTCircuit.GenericAttribs TerminalAssignmentDiagram = null;
				public FTCircuit.CircuitAttribs CableMap = null;
				public FTCircuit.FlexList _f35ae_ = null;
				public FTCircuit.Table _f35ad_ = null;
				// Link targets of the box in a PDF export: the page (set from SharedResources.PDFObjectRefPages, 0 = none)
				// and an external file; Draw hands them to SharedResources.ExportPageIndex / ExportFileName.
				public int _f35b1_ = 0;
				public string _f35b0_ = null;
				// Set by the circuit code on boxes whose background is filled with SharedResources' highlight colour.
				public bool _f35b2_ = false;
				// Measuring cache of the line drawing (GraphicPrimitive._f3644_ fills it; Clone starts a new one).
				public _s2b_ _f35c3_;
				// RTF renderer of an RTF box (IsRtf), made on first draw; Clone leaves the copy without one.
				public FTPreviewer _f35af_ = null;
				// Read and written as "auto-size" (written only when false): the box follows its text.
				public bool _f359d_ = true;
				// Read and written as "ident": the box's own translation-table ident.
				public string _f2276_ = null;
				public FTCircuit.CableList CableList = null;
				public FTCircuit.ConnectionList ConnectionList = null;
				public FTCircuit.SwitchingElementsTable SwitchingElementsTable = null;
				public FTCircuit.StyledTextTable StyledTextRows = null;
				public AttributeReference variableAttribute = null;
				public string variableName = null;
				public int variableIndex = 0;
				public string font_name = SharedResources.FontName;
				public double height = 12.0;
				public Color color = Color.Black;
				public Color backColor = Color.Transparent;
				public bool italic = false;
				public _f354f_ halign = _f354f_.Left;
				public _f3550_ valign = _f3550_.Top;
				public FTTextBox.TextType text_type = FTTextBox.TextType.Normal;

				public FTTextBox.TextFrameStyle FrameStyle { get; set; } = FTTextBox.TextFrameStyle.None;

				/// <summary>
				/// Holds the valid flag and bitmap that TextLines and invalidateCache reset and
				/// matchCache tests.
				/// </summary>
				private RenderCache cache = default(RenderCache);

				/// <summary>
				/// Besides dropping the cache, flags an attached connection for update so it is
				/// redrawn as well.
				/// </summary>
				public void invalidateCache()
				{
					cache.valid = false;
					if (conn != null)
					{
						conn.update = true;
					}
				}

				public bool matchCache(double zoom, double mx, double my, double rot, Color color)
				{
					// A hit needs a valid cache and equal zoom, both offsets, colour and rotation
					// within FTCompare's tolerance; any change forces a re-render.
					var rv = (text_cache != null && cache.valid && FTCompare.IsEqual(text_cache.zoom, zoom) && FTCompare.IsEqual(text_cache.mx, mx) && FTCompare.IsEqual(text_cache.my, my) && FTCompare.ColorEqual(text_cache.color, color) && FTCompare.IsEqual(text_cache.rot, rot));
					return rv;
				}
				public FTTextBox()
				{

				}
				/// <summary>
				/// First builds the box with the default text font, then replaces font name, size
				/// and style with the settings of the chosen font category. A category not listed
				/// keeps the default font.
				/// </summary>
				public FTTextBox(string[] lines, FTTextBox._f35b5_ font, double rot, Color col, _f354f_ hadj, _f3550_ vadj, FTTextBox.TextType type)
					: this(lines, FTLib.Options.Settings.DefaultTextFont.Value, FTLib.Options.Settings.DefaultTextFontSize.Value, (System.Drawing.FontStyle)FTLib.Options.Settings.DefaultTextFontStyle.Value, rot, col, hadj, vadj, type)
				{
					switch (font)
					{
						case _f35b5_._f65d_:
							this.font_name = FTLib.Options.Settings.ConnectorIDFont.Value;
							this.height = FTLib.Options.Settings.ConnectorIDFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.ConnectorIDFontStyle.Value;
							break;
						case _f35b5_._e18b_:
							this.font_name = FTLib.Options.Settings.LineIDFont.Value;
							this.height = FTLib.Options.Settings.LineIDFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.LineIDFontStyle.Value;
							break;
						case _f35b5_._e18c_:
							this.font_name = FTLib.Options.Settings.ComponentIDFont.Value;
							this.height = FTLib.Options.Settings.ComponentIDFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.ComponentIDFontStyle.Value;
							break;
						case _f35b5_._e18d_:
							this.font_name = FTLib.Options.Settings.TerminalIDFont.Value;
							this.height = FTLib.Options.Settings.TerminalIDFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.TerminalIDFontStyle.Value;
							break;
						case _f35b5_._e18e_:
							this.font_name = FTLib.Options.Settings.AutoInsertFont.Value;
							this.height = FTLib.Options.Settings.AutoInsertFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.AutoInsertFontStyle.Value;
							break;
						case _f35b5_._e18f_:
							this.font_name = FTLib.Options.Settings.DefaultTextFont.Value;
							this.height = FTLib.Options.Settings.DefaultTextFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.DefaultTextFontStyle.Value;
							break;
						case _f35b5_._e190_:
							this.font_name = FTLib.Options.Settings.CrossReferenceFont.Value;
							this.height = FTLib.Options.Settings.CrossReferenceFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.CrossReferenceFontStyle.Value;
							break;
						case _f35b5_.Dimension:
							this.font_name = FTLib.Options.Settings.DimensionFont.Value;
							this.height = FTLib.Options.Settings.DimensionFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.DimensionFontStyle.Value;
							break;
						case _f35b5_._e160_:
							this.font_name = FTLib.Options.Settings.CableIDFont.Value;
							this.height = FTLib.Options.Settings.CableIDFontSize.Value;
							this.font_style = (FontStyle)FTLib.Options.Settings.CableIDFontStyle.Value;
							break;
					}
				}
				/// <summary>
				/// Chains with ADJ_NONE and then overwrites both alignments with the values given.
				/// It also creates the data object that table-like text types need.
				/// </summary>
				public FTTextBox(string[] lines, string font_name, double h, FontStyle style, double rot, Color col, _f354f_ hadj, _f3550_ vadj, FTTextBox.TextType type)
					: this(lines, font_name, h, style, rot, col, ADJUSTMENTTYPE.ADJ_NONE, ADJUSTMENTTYPE.ADJ_NONE, type)
				{
					this.halign = hadj;
					this.valign = vadj;
					if (type == FTTextBox.TextType.TerminalAssignmentDiagram)
					{
						this.TerminalAssignmentDiagram = new FTCircuit.GenericAttribs();
					}
					else if (type == FTTextBox.TextType.CableMap)
					{
						this.CableMap = new FTCircuit.CircuitAttribs();
					}
					else if (type == FTTextBox.TextType.SwitchingElementsTable)
					{
						this.SwitchingElementsTable = new FTCircuit.SwitchingElementsTable();
					}
				}
				/// <summary>
				/// Base constructor: sets lines through TextLines so the render cache is reset,
				/// then font, colour, alignment and type.
				/// </summary>
				public FTTextBox(string[] lines, string font_name, double h, FontStyle style, double rot, Color col
					, ADJUSTMENTTYPE hadj, ADJUSTMENTTYPE vadj, FTTextBox.TextType type)
				{
					this.TextLines = lines;
					// For any type but Normal, VariableLines starts as a separate array with the
					// same strings, so replacing an entry in one leaves the other unchanged. A
					// null or empty array is shared as is.
					if (type != FTTextBox.TextType.Normal)
					{
						if (this.TextLines != null && this.TextLines.Length > 0)
						{
							this.VariableLines = new string[this.TextLines.Length];
							for (int i = 0; i < this.TextLines.Length; ++i)
							{
								this.VariableLines[i] = this.TextLines[i];
							}
						}
						else
						{
							this.VariableLines = this.TextLines;
						}
					}
					this.font_name = font_name;
					this.height = h;
					this.font_style = style;
					this.color = col;
					this.halign = ComponentGraphics.ToHorizontalAdjustment(hadj);
					this.valign = ComponentGraphics.ToVerticalAdjustment(vadj);
					this.text_type = type;
					if (type == FTTextBox.TextType.PartsList)
					{
						PartsListSettings = new FTCircuit.SelectedAttribsList();
					}
				}

				/// <summary>
				/// Splits a line at c using StringHelper.QuotedSplit and returns, per part,
				/// [leading padding, trimmed text, trailing padding].
				/// </summary>
				public static string[][] SplitOnCharQuoted(string line, char c)
				{
					try
					{

						if (line.Contains(c))
						{
							var parts_ = new List<string[]>();
							var array1 = StringHelper.QuotedSplit(line, c, StringSplitOptions.None);
							foreach (var item in array1)
							{
								var part = item.TrimStart();
								// "{0,n}" pads an empty string to n spaces, so leading whitespace
								// of any kind is kept only as a count of spaces. For example, " b"
								// gives [" ", "b", ""].
								var left_space = string.Format("{0," + (item.Length - part.Length).ToString() + "}", "");
								var trimmedStr = part.TrimEnd();
								var right_space = string.Format("{0," + (part.Length - trimmedStr.Length).ToString() + "}", "");
								parts_.Add(new[] { left_space, trimmedStr, right_space });
							}

							return parts_.ToArray();
						}

						// With no separator, the whole line is one part, trimmed of spaces and
						// tabs, with empty padding.
						return new[] { new[] { "", line.Trim(" \t".ToCharArray()), "" } };
					}
					catch
					{

					}
					// Any failure, such as a null line, falls back to the untouched line as the
					// only part.
					return new[] { new[] { "", line, "" } };
				}
				public string[] TextLines
				{
					get
					{

						return lines;
					}
					set
					{
						// Only an identical single line is skipped. Any other assignment, even an
						// equal multi-line array, drops the cached bitmap and marks the cache
						// invalid.
						if (lines != null && value != null && lines.Length == value.Length)
						{
							if (lines.Length == 1 && lines[0] == value[0])
							{
								return;
							}
						}
						lines = value;
						if (cache.bitmap != null)
						{
							cache.bitmap.Dispose();
							cache.bitmap = null;
						}
						cache.valid = false;
					}
				}
				public string[] VariableLines
				{
					get
					{

						return variableLines;
					}
					// Keeps ids matched to lines by their text: old line-to-id maps are built, the
					// lines replaced, and each new line looked up. Example: old ["A","B"] with ids
					// [5,7] set to ["B","C"] gives [7,-1].
					set
					{
						Dictionary<string, long> della = null;
						try
						{
							if (AttributeIds != null && variableLines != null && AttributeIds.Length == variableLines.Length)
							{
								della = new Dictionary<string, long>(AttributeIds.Length);
								for (var i = 0; i < AttributeIds.Length; ++i)
								{
									// With duplicate old lines the last id wins.
									della[variableLines[i]] = AttributeIds[i];
								}
							}
						}
						catch
						{
						}
						Dictionary<string, long[]> dela = null;
						try
						{
							// Reading AttributeIdLists can build it from AttributeIds, so this map
							// exists whenever plain ids match the old lines.
							if (AttributeIdLists != null && variableLines != null && AttributeIdLists.Length == variableLines.Length)
							{
								dela = new Dictionary<string, long[]>(AttributeIdLists.Length);
								for (var i = 0; i < AttributeIdLists.Length; ++i)
								{
									dela[variableLines[i]] = AttributeIdLists[i];
								}
							}
						}
						catch
						{

						}

						variableLines = value;
						try
						{
							// A null or empty new value leaves both id arrays as they were.
							if (variableLines != null && variableLines.Length >= 1)
							{
								if (della != null)
								{
									AttributeIds = new long[variableLines.Length];
									for (int i = 0; i < variableLines.Length; ++i)
									{
										var v = variableLines[i];
										if (v != null && della.ContainsKey(v))
										{
											AttributeIds[i] = della[v];
										}
										else
										{
											// Lines with no earlier id get -1, and in the list
											// form the one-element list {-1}.
											AttributeIds[i] = -1;
										}
									}
								}
								else
								{
									AttributeIds = null;
								}
								if (dela != null)
								{
									AttributeIdLists = new long[variableLines.Length][];
									for (int i = 0; i < variableLines.Length; ++i)
									{
										var v = variableLines[i];
										if (v != null && dela.ContainsKey(v))
										{
											AttributeIdLists[i] = dela[v];
										}
										else
										{
											AttributeIdLists[i] = new long[] { -1 };
										}
									}
								}
								else
								{
									AttributeIdLists = null;
								}
							}
						}
						catch
						{
							// Any failure while re-pairing drops both id arrays rather than
							// keeping them out of step with the lines.
							AttributeIds = null;
							AttributeIdLists = null;
						}
					}
				}
				public long[] AttributeIds
				{
					get
					{

						return attributeIds;

					}
					set
					{
						attributeIds = value;
					}
				}
				public long[][] AttributeIdLists
				{
					get
					{
						// Built lazily from AttributeIds, e.g. [5,7] becomes [[5],[7]]. The result
						// is kept, so later changes to AttributeIds are not reflected until the
						// lists are set to null.
						if (attributeIdLists == null && AttributeIds != null)
						{
							attributeIdLists = new long[AttributeIds.Length][];
							for (var i = 0; i < AttributeIds.Length; ++i)
							{
								attributeIdLists[i] = new[] { AttributeIds[i] };
							}
						}
						return attributeIdLists;
					}
					set
					{
						attributeIdLists = value;
					}
				}
				public bool IsRtf
				{
					get
					{
						try
						{
							// A box counts as RTF only when it holds exactly one line that starts
							// with "{\rtf" and ends with "}".
							return (TextLines != null && TextLines.Length == 1 && TextLines[0] != null && TextLines[0].StartsWith(@"{\rtf") && TextLines[0].EndsWith("}"));
						}
						catch { }
						return false;
					}
				}
				public bool IsDialogElement
				{
					get
					{
						return text_type == TextType.DialogElement;
					}
					set
					{
						// Setting any of these type flags false resets text_type to Normal
						// whatever it was. For example, IsCableList = false on a parts list also
						// clears the parts list type.
						if (value)
						{
							text_type = TextType.DialogElement;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsPartsList
				{
					get
					{
						return text_type == TextType.PartsList;
					}
					set
					{
						if (value)
						{
							text_type = TextType.PartsList;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsTerminalAssignmentDiagram
				{
					get
					{
						return text_type == TextType.TerminalAssignmentDiagram;
					}
					set
					{
						if (value)
						{
							text_type = TextType.TerminalAssignmentDiagram;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsFlexList
				{
					get
					{
						return text_type == TextType.FlexList;
					}
					set
					{
						// Only the text type changes; the FlexList data field is left as it is.
						if (value)
						{
							text_type = TextType.FlexList;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsFlexListEmptyLine
				{
					get
					{
						return text_type == TextType.FlexListEmptyLine;
					}
					set
					{
						if (value)
						{
							text_type = TextType.FlexListEmptyLine;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsCableMap
				{
					get
					{
						return text_type == TextType.CableMap;
					}
					set
					{
						if (value)
						{
							text_type = TextType.CableMap;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsCableList
				{
					get
					{
						return text_type == TextType.CableList;
					}
					set
					{
						if (value)
						{
							text_type = TextType.CableList;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsConnectionList
				{
					get
					{
						return text_type == TextType.ConnectionList;
					}
					set
					{
						if (value)
						{
							text_type = TextType.ConnectionList;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsSwitchingElement
				{
					get
					{
						return text_type == TextType.SwitchingElement;
					}
					set
					{
						if (value)
						{
							text_type = TextType.SwitchingElement;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				public bool IsSwitchingElementsTable
				{
					get
					{
						return text_type == TextType.SwitchingElementsTable;
					}
					set
					{
						if (value)
						{
							text_type = TextType.SwitchingElementsTable;
						}
						else
						{
							text_type = TextType.Normal;
						}
					}
				}
				/// <summary>
				/// The frame flags only read FrameStyle; change the frame through the FrameStyle
				/// property.
				/// </summary>
				public bool IsRectFrame
				{
					get
					{
						return FrameStyle == TextFrameStyle.Rect;
					}
				}
				public bool IsEllipseFrame
				{
					get
					{
						return FrameStyle == TextFrameStyle.Ellipse;
					}
				}
				public bool IsStyledText
				{
					get
					{
						return FrameStyle == TextFrameStyle.StyledText;
					}
				}
				public bool IsStadiumShape
				{
					get
					{
						return FrameStyle == TextFrameStyle.StadiumShape;
					}
				}

				// Updates halign.
				public void SetHorizontalAdjustment(ADJUSTMENTTYPE adj)
				{
					halign = FTComponent.ComponentGraphics.ToHorizontalAdjustment(adj);
				}
			}
		}
	}
}
