/*
 * Models a table cell with its own style and borders, and checks XML against a schema. A
 * StyledCell keeps its position, spans, size limits and borders in a CellProperties object and
 * finds its table through its Pre element. Each read of CellStyle builds a new Style by merging
 * the table style, then the row style, then the local style. Style.Merge treats -1 sizes, a null
 * font name, Regular font style, Transparent colors, default alignment and false word wrap as
 * unset, so only set values override. DrawBorders works out each border's color against the grid
 * color and skips cells with a zero span or in an invisible row. SchemaValidator loads
 * circ_files.xsd from disk or from a compressed embedded resource, reads the whole stream, and
 * returns validation messages and any exception message as strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Data.OleDb;

namespace FTTable
{
	/// <summary>
	/// A table cell that carries its own position, span, size limits, borders and style.
	/// </summary>
	public class StyledCell : FTools.Element {
		#region Fields

		/// <summary>
		/// Holds position, spans, size limits, borders and options. The Properties setter replaces
		/// the whole object, so every forwarding property reads from whichever object is current.
		/// </summary>
		protected CellProperties m_properties = new CellProperties();
		/// <summary>
		/// Merged last in CellStyle, so its set values win over the table and row styles; null adds
		/// nothing.
		/// </summary>
		public Style LocalStyle = null;
		/// <summary>
		/// Only exposed through RowSettings. CellStyle and IsHiddenInTable ask the parent table for
		/// row data instead of reading this field.
		/// </summary>
		protected RowProperties m_rowproperties = null;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="StyledCell"/> class.
		/// </summary>
		public StyledCell() {
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the style of the cell, built from the table style, the row style and the local style.
		/// Setting it replaces the local style.
		/// </summary>
		public Style CellStyle {
			get {
				// A fresh Style on each read, so changing the returned object changes nothing
				// stored; to change the cell, assign through the setter, which stores LocalStyle.
				Style style = new Style(null);
				Table table = ParentTable;
				// Without a parent table only LocalStyle contributes.
				if (table != null) {
					style.Merge(table.CellStyle);
					// Order matters, because each Merge overwrites only values set in its
					// argument. Example: table font height 10, row height -1 (unset) and local 12
					// gives 12; with local also -1 the result is 10.
					style.Merge(table.GetRowStyle(Row));
				}
				style.Merge(LocalStyle);
				return style;
			}
			set {
				LocalStyle = value;
			}
		}

		public CellProperties Properties {
			get { return m_properties; }
			set { m_properties = value; }
		}

		public RowProperties RowSettings {
			get { return m_rowproperties; }
			set { m_rowproperties = value; }
		}

		public Table ParentTable {
			// Null when Pre is not a Table.
			get { return Pre as Table; }
		}

		public int Row {
			get { return Properties.Row; }
			set { Properties.Row = value; }
		}

		public int Column {
			get { return Properties.Column; }
			set { Properties.Column = value; }
		}

		public double PreferredWidth {
			get { return Properties.PreferredWidth; }
			set { Properties.PreferredWidth = value; }
		}

		public double PreferredHeight {
			get { return Properties.PreferredHeight; }
			set { Properties.PreferredHeight = value; }
		}

		public double MinimumWidth {
			get { return Properties.MinimumWidth; }
			set { Properties.MinimumWidth = value; }
		}

		public double MinimumHeight {
			get { return Properties.MinimumHeight; }
			set { Properties.MinimumHeight = value; }
		}

		/// <summary>
		/// Gets the width of the cell, summing the spanned columns when it spans more than one.
		/// </summary>
		public override double Width {
			get {
				// A single-column cell uses its own stored width; only spanning cells ask the
				// table, which must then be non-null.
				if (ColumnSpan == 1)
					return m_width;

				double width = 0d;
				// Sums the spanned columns starting at the cell's own column: Column 2 with
				// ColumnSpan 3 adds columns 2, 3 and 4.
				for (int column = Column; column < Column + ColumnSpan; column++)
					width += ParentTable.GetColumnWidth(column);
				return width;
			}
		}

		/// <summary>
		/// Gets the height of the cell, summing the spanned rows when it spans more than one.
		/// </summary>
		public override double Height {
			get {
				// As in Width: Row 1 with RowSpan 2 sums rows 1 and 2 from the table, while a span
				// of 1 uses the stored height.
				if (RowSpan == 1)
					return m_height;

				double height = 0d;
				for (int row = Row; row < Row + RowSpan; row++)
					height += ParentTable.GetRowHeight(row);
				return height;
			}
		}

		public int RowSpan {
			get { return Properties.RowSpan; }
			set { Properties.RowSpan = value; }
		}

		public int ColumnSpan {
			get { return Properties.ColumnSpan; }
			set { Properties.ColumnSpan = value; }
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Returns false only when the cell's row is marked as not visible in its table.
		/// </summary>
		protected bool IsHiddenInTable() {
			Table table = ParentTable;
			// A cell without a table counts as shown, so DrawBorders still draws it.
			if (table == null)
				return true;

			RowProperties rowProperties = table.GetRowProperties(Row);
			// A row without properties counts as visible; only an explicit Visible of false gives
			// false.
			if (rowProperties != null && !rowProperties.Visible)
				return false;

			return true;
		}
		#endregion

		#region Public Functions

		/// <summary>
		/// Draws the borders of the cell.
		/// </summary>
		/// <param name="style">Style giving the grid color for borders without an own color.</param>
		public void DrawBorders(Style style) {
			// A zero row or column span means the cell draws no borders at all.
			if (RowSpan == 0 || ColumnSpan == 0)
				return;

			if (!IsHiddenInTable())
				return;

			// Read once, since for spanning cells these getters sum table columns or rows, and all
			// four edges share the same extents.
			double width = Width;
			double height = Height;
			Color color;

			if (Properties.TopBorder != null) {
				// Black, the Border default, counts as no own color, so the style's grid color is
				// used, and a resulting Transparent skips the edge. Example: Black with a Gray
				// grid draws gray, Red draws red, and Black with a Transparent grid draws nothing.
				color = Properties.TopBorder.LineColor != Color.Black ? Properties.TopBorder.LineColor : style.GridColor;
				if (color != Color.Transparent)
					DrawLine(0d, 0d, width, 0d, 1d, DashStyle.Solid, color, 2);
			}

			if (Properties.LeftBorder != null) {
				// Same color rule as the top edge; this edge runs along x = 0.
				color = Properties.LeftBorder.LineColor != Color.Black ? Properties.LeftBorder.LineColor : style.GridColor;
				if (color != Color.Transparent)
					DrawLine(0d, 0d, 0d, height, 1d, DashStyle.Solid, color, 2);
			}

			if (Properties.RightBorder != null) {
				// Same color rule; this edge runs along x = width.
				color = Properties.RightBorder.LineColor != Color.Black ? Properties.RightBorder.LineColor : style.GridColor;
				if (color != Color.Transparent)
					DrawLine(width, 0d, width, height, 1d, DashStyle.Solid, color, 2);
			}

			if (Properties.BottomBorder != null) {
				// Same color rule; this edge runs along y = height.
				color = Properties.BottomBorder.LineColor != Color.Black ? Properties.BottomBorder.LineColor : style.GridColor;
				if (color != Color.Transparent)
					DrawLine(0d, height, width, height, 1d, DashStyle.Solid, color, 2);
			}
		}
		#endregion

		#region Nested Types

		/// <summary>
		/// Plain data holder behind the StyledCell properties. Spans start at 1 and size limits at
		/// -1, the value Style uses for an unset size.
		/// </summary>
		public class CellProperties {
			private int row;
			private int column;
			/// <summary>
			/// A span of 1 makes Width and Height use the stored size instead of summing table
			/// columns or rows.
			/// </summary>
			private int rowSpan = 1;
			private int columnSpan = 1;
			private double preferredWidth = -1d;
			private double preferredHeight = -1d;
			private double minimumWidth = -1d;
			private double minimumHeight = -1d;

			/// <summary>
			/// DrawBorders skips a null border and draws a non-null one.
			/// </summary>
			public Border TopBorder;
			public Border BottomBorder;
			public Border LeftBorder;
			public Border RightBorder;
			/// <summary>
			/// Starts with both Horizontal and Vertical set, since All is 3 = 1 | 2.
			/// </summary>
			public Flags Options = Flags.All;

			public CellProperties() {
			}

			public int Row {
				get { return row; }
				set { row = value; }
			}

			public int Column {
				get { return column; }
				set { column = value; }
			}

			public int RowSpan {
				get { return rowSpan; }
				set { rowSpan = value; }
			}

			public int ColumnSpan {
				get { return columnSpan; }
				set { columnSpan = value; }
			}

			public double PreferredWidth {
				get { return preferredWidth; }
				set { preferredWidth = value; }
			}

			public double PreferredHeight {
				get { return preferredHeight; }
				set { preferredHeight = value; }
			}

			public double MinimumWidth {
				get { return minimumWidth; }
				set { minimumWidth = value; }
			}

			public double MinimumHeight {
				get { return minimumHeight; }
				set { minimumHeight = value; }
			}
		}

		public class RowProperties {
			private string label;
			private Style rowStyle = null;
			/// <summary>
			/// Rows are visible unless set otherwise, so cells in rows with default properties are
			/// drawn.
			/// </summary>
			private bool visible = true;

			public RowProperties() {
			}

			public string Label {
				get { return label; }
				set { label = value; }
			}

			public Style RowStyle {
				get { return rowStyle; }
				set { rowStyle = value; }
			}

			public bool Visible {
				get { return visible; }
				set { visible = value; }
			}
		}

		public class Border {
			/// <summary>
			/// Black is the default and also what DrawBorders reads as no own color, so a border
			/// set to black is drawn in the grid color.
			/// </summary>
			private Color lineColor = Color.Black;

			public Border() {
			}

			public Color LineColor {
				get { return lineColor; }
				set { lineColor = value; }
			}
		}

		/// <summary>
		/// Field defaults act as the unset markers that Merge skips: null font name, -1 sizes,
		/// Regular font style, Transparent colors, default alignment and false word wrap.
		/// </summary>
		public class Style {
			private string name;
			private string fontName = null;
			private double fontHeight = -1d;
			private FontStyle fontStyle = FontStyle.Regular;
			private Color fontColor = Color.Transparent;
			private FTools.Element.TextElement.Alignment alignment = default(FTools.Element.TextElement.Alignment);
			private bool wordWrap = false;
			private double preferredWidth = -1d;
			private double preferredHeight = -1d;
			private double minimumWidth = -1d;
			private double minimumHeight = -1d;
			private double horizontalPadding = -1d;
			private double verticalPadding = -1d;
			private Color gridColor = Color.Transparent;
			private Color fillColor = Color.Transparent;
			private double marginTop = -1d;
			private double marginLeft = -1d;
			private double marginRight = -1d;
			private double marginBottom = -1d;
			private double lineSpace = -1d;
			private double cellSpace = -1d;

			/// <summary>
			/// The name is fixed here. CellStyle builds its result with a null name, and Merge
			/// never copies names.
			/// </summary>
			public Style(string name) {
				this.name = name;
			}

			public string Name {
				get { return name; }
			}

			public string FontName {
				get { return fontName; }
				set { fontName = value; }
			}

			public double FontHeight {
				get { return fontHeight; }
				set { fontHeight = value; }
			}

			public FontStyle FontStyle {
				get { return fontStyle; }
				set { fontStyle = value; }
			}

			public Color FontColor {
				get { return fontColor; }
				set { fontColor = value; }
			}

			public FTools.Element.TextElement.Alignment Alignment {
				get { return alignment; }
				set { alignment = value; }
			}

			public bool WordWrap {
				get { return wordWrap; }
				set { wordWrap = value; }
			}

			public double PreferredWidth {
				get { return preferredWidth; }
				set { preferredWidth = value; }
			}

			public double PreferredHeight {
				get { return preferredHeight; }
				set { preferredHeight = value; }
			}

			public double MinimumWidth {
				get { return minimumWidth; }
				set { minimumWidth = value; }
			}

			public double MinimumHeight {
				get { return minimumHeight; }
				set { minimumHeight = value; }
			}

			public double HorizontalPadding {
				get { return horizontalPadding; }
				set { horizontalPadding = value; }
			}

			public double VerticalPadding {
				get { return verticalPadding; }
				set { verticalPadding = value; }
			}

			public Color GridColor {
				get { return gridColor; }
				set { gridColor = value; }
			}

			public Color FillColor {
				get { return fillColor; }
				set { fillColor = value; }
			}

			public double MarginTop {
				get { return marginTop; }
				set { marginTop = value; }
			}

			public double MarginLeft {
				get { return marginLeft; }
				set { marginLeft = value; }
			}

			public double MarginRight {
				get { return marginRight; }
				set { marginRight = value; }
			}

			public double MarginBottom {
				get { return marginBottom; }
				set { marginBottom = value; }
			}

			public double LineSpace {
				get { return lineSpace; }
				set { lineSpace = value; }
			}

			public double CellSpace {
				get { return cellSpace; }
				set { cellSpace = value; }
			}

			/// <summary>
			/// Takes over every value that is set in the given style.
			/// </summary>
			/// <param name="styleToAdd">Style whose set values override this one's.</param>
			public void Merge(Style styleToAdd) {
				if (styleToAdd == null)
					return;

				if (styleToAdd.fontName != null)
					fontName = styleToAdd.fontName;
				// Sizes use -1 for unset, and any value above -0.5, such as 0 or 12, overrides; -1
				// never does.
				if (styleToAdd.fontHeight > -0.5)
					fontHeight = styleToAdd.fontHeight;
				// Regular counts as unset, so a merge never turns an inherited font style back to
				// Regular.
				if (styleToAdd.fontStyle != FontStyle.Regular)
					fontStyle = styleToAdd.fontStyle;
				if (styleToAdd.fontColor != Color.Transparent)
					fontColor = styleToAdd.fontColor;
				if (styleToAdd.alignment != default(FTools.Element.TextElement.Alignment))
					alignment = styleToAdd.alignment;
				// A merge can only switch word wrap on, never off.
				if (styleToAdd.wordWrap)
					wordWrap = true;
				if (styleToAdd.preferredWidth > -0.5)
					preferredWidth = styleToAdd.preferredWidth;
				if (styleToAdd.preferredHeight > -0.5)
					preferredHeight = styleToAdd.preferredHeight;
				if (styleToAdd.minimumWidth > -0.5)
					minimumWidth = styleToAdd.minimumWidth;
				if (styleToAdd.minimumHeight > -0.5)
					minimumHeight = styleToAdd.minimumHeight;
				if (styleToAdd.horizontalPadding > -0.5)
					horizontalPadding = styleToAdd.horizontalPadding;
				if (styleToAdd.verticalPadding > -0.5)
					verticalPadding = styleToAdd.verticalPadding;
				// Transparent marks an unset color, so a merged style cannot make an inherited
				// grid or fill color transparent.
				if (styleToAdd.gridColor != Color.Transparent)
					gridColor = styleToAdd.gridColor;
				if (styleToAdd.fillColor != Color.Transparent)
					fillColor = styleToAdd.fillColor;
				if (styleToAdd.marginTop > -0.5)
					marginTop = styleToAdd.marginTop;
				if (styleToAdd.marginLeft > -0.5)
					marginLeft = styleToAdd.marginLeft;
				if (styleToAdd.marginRight > -0.5)
					marginRight = styleToAdd.marginRight;
				if (styleToAdd.marginBottom > -0.5)
					marginBottom = styleToAdd.marginBottom;
				if (styleToAdd.lineSpace > -0.5)
					lineSpace = styleToAdd.lineSpace;
				if (styleToAdd.cellSpace > -0.5)
					cellSpace = styleToAdd.cellSpace;
			}
		}

		[System.Flags]
		public enum Flags : int {
			Horizontal = 1,
			Vertical = 2,
			All = 3,
		}

		public enum NextCellBehavior : int {
			Default = 0,
			ResizeNextProp = 1,
			ShiftNext = 2,
		}
		#endregion
	}
}

namespace FTValidate
{
    /// <summary>
    /// Collects schema validation messages for XML streams. The constructor's path names the folder
    /// whose kb subfolder is searched first for the schema.
    /// </summary>
    public class SchemaValidator {
		#region Fields

		private List<string> errors;
		private string path = null;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaValidator"/> class.
		/// </summary>
		/// <param name="resourcePath">The resource path.</param>
		public SchemaValidator(string resourcePath) {
			path = resourcePath;
			errors = null;
		}
		#endregion

		#region Public Functions

		/// <summary>
		/// Validates the elements in the given xml stream against the circ_files schema.
		///
		/// </summary>
		/// <param name="ms">XML stream to validate.</param>
		/// <returns>The validation errors found.</returns>
		public string[] Validate(MemoryStream ms) {

			// Rebuilt on every call, so messages from an earlier call are not carried over;
			// ValidationCallback appends to this same list.
			errors = new List<string>();

			// Any exception, such as a missing schema or XML that is not well-formed, ends
			// validation. Its message is returned after those already collected.
			try {
				// A null stream yields an empty array, the same as a valid document.
				if (ms == null)
					return errors.ToArray();

				// Rewinds so a stream the caller has just written is validated from its start.
				ms.Seek(0, SeekOrigin.Begin);

				// Example: a path of "data" gives data\kb\circ_files.xsd on Windows.
				string schemaFileName = Path.Combine(Path.Combine(path, "kb"), "circ_files.xsd");

				// When neither the file nor the resource opens, GetStream returns null.
				// XmlReader.Create then throws, and the catch records its message as an error.
				using (Stream schemaDoc = GetStream(schemaFileName)) {
					using (XmlReader schemaReader = XmlReader.Create(schemaDoc)) {

						XmlReaderSettings settings = new XmlReaderSettings();

						settings.IgnoreComments = true;
						settings.IgnoreProcessingInstructions = true;
						settings.IgnoreWhitespace = true;
						// The validating reader closes the caller's MemoryStream when disposed, so
						// the stream cannot be read again after Validate.
						settings.CloseInput = true;
						settings.ValidationType = ValidationType.Schema;
						// With a handler attached, validation errors are reported here and reading
						// continues instead of throwing.
						settings.ValidationEventHandler += ValidationCallback;

						// A null target namespace takes the namespace from the schema itself.
						// Compile runs before reading, so schema errors surface here and end in
						// the catch.
						settings.Schemas.Add(null, schemaReader);
						settings.Schemas.Compile();

						using (XmlReader rd = XmlReader.Create(ms, settings)) {
							rd.MoveToContent();
							// Validation happens only as nodes are read, so the loop must run to
							// the end; stopping early would miss errors in later elements.
							while (rd.Read()) { /* do nothing */ }
						}
					}
				}

			} catch (Exception ex) {
				// Appended after any validation messages collected before the failure.
				errors.Add(ex.Message);
			}

			return errors.ToArray();
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Callback used to validate the elements in an xml.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		private void ValidationCallback(object sender, ValidationEventArgs args) {
			// Creates the list if a callback arrives before Validate has set it.
			if (errors == null)
				errors = new List<string>();

			string s = args.Message;
			s += string.Format(" Line: {0} Position: {1}", args.Exception.LineNumber, args.Exception.LinePosition);
			errors.Add(s);
		}

		/// <summary>
		/// Opens the file if it exists, otherwise the compressed embedded resource of the same name.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns>The stream, or null when neither can be opened.</returns>
		private Stream GetStream(string fileName) {
			// A schema file on disk takes precedence over the embedded copy.
			if (File.Exists(fileName))
				return new FileStream(fileName, FileMode.Open, FileAccess.Read);

			try {
				// Example: ...\circ_files.xsd becomes the resource FTValidate.kb.circ_files.db,
				// which is stored gzip-compressed and decompressed as it is read.
				string resourceName = Path.GetFileNameWithoutExtension(fileName);
				resourceName += ".db";

				Assembly assembly = Assembly.GetExecutingAssembly();
				Stream resource = assembly.GetManifestResourceStream("FTValidate.kb." + resourceName);
				// When the resource is missing, the null stream makes the GZipStream constructor
				// throw, and the catch turns that into null.
				return new GZipStream(resource, CompressionMode.Decompress);
			} catch {
				return null;
			}
		}
		#endregion
	}
}
