/*
 * Holds a grid of cells, any of which may itself be a nested Table, and supports building the
 * grid, editing rows, columns, spans and sizes, loading it from XML, saving it back, and exporting
 * it as layered symbol graphics with text boxes. Cells live in the inherited m_succs list in
 * row-major order, so the cell at (row, column) sits at index row * m_columns + column, and every
 * structural edit must keep m_rows and m_columns in step with that list. Styles and links read
 * from XML are stored on the root table, which GetLinkTable finds. Per-row settings are stored on
 * each row's column-0 cell. After an edit, fixTable recomputes positions, spans and text layout,
 * and UpdateRenderings rebuilds the drawn lines. Loading runs readDocument, then fixTable, then
 * expandContacts.
 */
using System;
using System.Drawing;
using System.Runtime.Caching;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FTTable
{
	/// <summary>
	/// Represents a table object with edit functionality
	/// </summary>
	public class Table : Cell
	{
		/// <summary>
		/// The specific type of the table
		/// </summary>
		public enum _f65fe_
		{
			Default=0,
			/// <summary>
			/// readTable sets _e21d_ when the table element's type attribute is
			/// "full-contact-image", and the XML writer writes it back the same way. expandContacts
			/// turns contacts into rows only for tables of this type.
			/// </summary>
			_e21d_
		}

		#region Private variables
		/// <summary>
		/// Column count that, together with m_rows, defines how the flat cell list is indexed.
		/// While XML is read it starts at 0 and grows by one for each column element.
		/// </summary>
		private int m_columns;

		/// <summary>
		/// Grows by one for each row element while reading. The insert, delete and move methods
		/// change it before calling fixTable, so layout sees the new grid shape.
		/// </summary>
		private int m_rows;

		private _f65fe_ m_type = _f65fe_.Default;	//specific type
		
		/// <summary>
		/// Interior line settings. When one is null, UpdateRenderings draws no interior lines in
		/// that direction and the XML writer omits its element.
		/// </summary>
		private Border m_insideVertical;
		private Border m_insideHorizontal;

		/// <summary>
		/// Filled from the table element's id attribute. It stays empty when the file has none.
		/// </summary>
		private string m_id = "";
		#endregion

		#region Public exchange variables
		/// <summary>
		/// Scale factor for horizontal expansion caused by eg. updating the table's content. 
		/// The initial computation of the table has no effect on this factor. Default is 1.0.
		/// </summary>
		public double RelWidth = 1.0;

		/// <summary>
		/// Scale factor for vertical expansion caused by eg. updating the table's content. 
		/// The initial computation of the table has no effect on this factor. Default is 1.0.
		/// </summary>
		public double RelHeight = 1.0;

		/// <summary>
		/// Line spacing factor at table creation
		/// </summary>
		public double OffsetY = 0.0;
		/// <summary>
		/// Cell spacing factor at table creation
		/// </summary>
		public double OffsetX = 0.0;
		#endregion

		#region Temporary variables
		/// <summary>
		/// Raw width strings from the column elements, kept until computeColumnWidths turns them
		/// into absolute widths. A plain number is an absolute width; a value that starts with r or
		/// R is a relative share.
		/// </summary>
		private List<string> m_columnWidths = new List<string>();
		/// <summary>
		/// Row height that readRow uses when a row element has no height attribute, or has one that
		/// is not above 0.001.
		/// </summary>
		private double m_defaultRowHeight = 20.0;
		#endregion

		/// <summary>
		/// Reads in the table from an XML file
		/// </summary>
		/// <param name="filename">Source file</param>
		/// <returns>A table object or null if reading failed</returns>
		public static Table ReadFrom(string filename)
		{
			// Stays null when opening or parsing throws, because the empty catch swallows every
			// exception and the method then returns null.
			Table table = null;
			FileStream fs = null;
			try
			{
				fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
				table = ReadFrom(fs);
				fs.Close();
				// Clearing fs after the explicit close keeps the finally block from closing it
				// again. If an exception is thrown before this point, finally closes it instead.
				fs = null;
				if (table == null) return null;
			}
			catch {}
			finally
			{
				if (fs != null) fs.Close();
			}

			return table;
		}

		private Table()
		{
			// Default overall width for a table read from XML whose table element has no width
			// attribute. computeColumnWidths may still widen it or replace it.
			m_width = 200;
		}

		/// <summary>
		/// Creates a new, empty table
		/// </summary>
		/// <param name="rows">Number of rows</param>
		/// <param name="columns">Number of columns</param>
		/// <param name="width">Overall width of the table</param>
		/// <param name="height">Overall height of the table</param>
		public Table(int rows, int columns, double width, double height)
		{
			// Rows and columns must be set before initCells, which splits the overall size evenly
			// between them.
			m_rows = rows;
			m_columns = columns;
			m_width = width;
			m_height = height;

			// For example, the 250x250 default with 5 rows and 2 columns gives cells 125 wide and
			// 50 high, at x 0 and 125 and y 0, 50, 100, 150, 200.
			initCells();
		}

		/// <summary>
		/// Creates a new table from an existing cell. This constructor is used
		/// internally for cell merging. You should use cell manipulation methods
		/// to create/alter cells.
		/// </summary>
		/// <param name="row">Row in the parent table</param>
		/// <param name="column">Column in the parent table</param>
		public Table(int row, int column, double height)
		{
			// Used by readSubTable. Only position and height are set here; the table has zero rows
			// and columns and no cells until readTable and computeColumnWidths fill them in.
			Row = row;
			Column = column;
			m_height = height;
		}

		/// <summary>
		/// Creates a new (square) table with an overall size of 250x250.
		/// </summary>
		/// <param name="rows">Number of rows</param>
		/// <param name="columns">Number of columns</param>
		public Table(int rows, int columns) : this(rows, columns, 250, 250)
		{
		}

		/// <summary>
		/// Creates a new table from an existing cell. This constructor is used
		/// internally for cell merging. You should use cell manipulation methods
		/// to create/alter cells.
		/// </summary>
		/// <param name="rows">Number of subrows</param>
		/// <param name="columns">Number of subcolumns</param>
		/// <param name="parentTable">Table containing the cell</param>
		/// <param name="row">Row in the parent table</param>
		/// <param name="column">Column in the parent table</param>
		public Table(int rows, int columns, Table parentTable, int row, int column)
		{
			m_rows = rows;
			m_columns = columns;
			// The new table takes the size of the parent's column and row, so it exactly covers
			// the cell slot it takes over.
			m_width = parentTable.GetColumnWidth(column);
			m_height = parentTable.GetRowHeight(row);

			// The old cell's properties and position are copied before that cell leaves the
			// parent's list.
			Cell prevcell = parentTable.GetCell(row, column);
			Properties = prevcell.Properties;
			X = prevcell.X;
			Y = prevcell.Y;

			// Flat index of the replaced cell. For example, row 2, column 1 in a 3-column parent
			// gives 7. _f659a_ and then _f6599_ are called on the parent at that index, and only
			// afterwards is this table's own grid built.
			int idx = row * parentTable.Columns + column;
			parentTable._f659a_(idx);
			parentTable._f6599_(idx, this);

			initCells();
		}

		/// <summary>
		/// Gets the type of the table.
		/// </summary>
		public _f65fe_ Type {get{return m_type;}}

		/// <summary>
		/// Returns the root of this table, ie. the top-level table object.
		/// Primarily used internally.
		/// </summary>
		/// <returns>The topmost table object</returns>
		public Table GetLinkTable()
		{
			// Follows ParentTable links until it reaches a table without a parent. A top-level
			// table returns itself.
			Table current = this;
			Table newParent;
			while ((newParent = current.ParentTable) != null) current = newParent;
			return current;
		}

		/// <summary>
		/// Created on first use by _f6613_. GetStyle and _f6613_ both work on the root's copy, so a
		/// sub-table's own field stays unused by them.
		/// </summary>
		private Hashtable m_styles = null;

		/// <summary>
		/// Gets or sets the dictonary of table styles, using the 
		/// style name as a key. This member is valid only for a
		/// root table object.
		/// </summary>
		public Hashtable _f58f0_
		{
			get {return m_styles;}
			set {m_styles = value;}
		}

		/// <summary>
		/// Gets a specific style.
		/// </summary>
		/// <param name="name">Name of the style</param>
		/// <returns>The requested style object or null if the name does not exist</returns>
		public Style GetStyle(string name)
		{
			Table root = GetLinkTable();
			// Returns null when there is no style table or the name is null. For an unknown name,
			// the Hashtable indexer returns null for a missing key, so the result is null as well.
			return root.m_styles == null || name == null ? (Style) null : (Style) root.m_styles[name];
		}

		/// <summary>
		/// Adds or sets a style object to the root table's style hashtable.
		/// </summary>
		/// <param name="name">Name of the style</param>
		/// <param name="style">Style object</param>
		public void _f6613_(string name, Style style)
		{
			Table root = GetLinkTable();
			// Removing before adding lets a name be registered again and replace its old entry.
			// Hashtable.Add on its own throws for a duplicate key.
			if (root.m_styles == null) root.m_styles = new Hashtable();
			root.m_styles.Remove(name);
			root.m_styles.Add(name, style);
		}

		#region Link feature
		List<TerminalLink>  m_links = null;

		public List<TerminalLink> Links
		{
			// When no link has been added, a fresh empty list is returned on each call. Items
			// added to that list are not kept by the table.
			get {return m_links == null ? (new List<TerminalLink>(0)) : m_links;}
		}

		public void _f6614_(TerminalLink link)
		{
			if (m_links == null) m_links = new List<TerminalLink>();
			m_links.Add(link);
			// A Bridge link raises m_maxPlugLevel to the highest level seen so far. Any other link
			// type only increments the cable count.
			if (link.LinkType == TerminalLink.Type.Bridge)
			{
				if (link.Level > m_maxPlugLevel) m_maxPlugLevel = link.Level;
			}
			else
				++m_cableCount;
		}

		/// <summary>
		/// Starts at 4 and only grows, so BridgeCount reports at least 4. For example, bridge
		/// levels 2 and 6 leave it at 6.
		/// </summary>
		private int m_maxPlugLevel = 4;
		private int m_cableCount = 0;
		public int BridgeCount {get {return m_maxPlugLevel;}}
		public int CableCount {get {return m_cableCount;}}
		#endregion

		#region Contact feature
		/// <summary>
		/// Filled by readContact from the table's contacts element. expandContacts later turns each
		/// entry into a table row.
		/// </summary>
		private List<Contact> m_contacts = null;

		private int m_contactCount = 0;

		/// <summary>
		/// Gets a list of contacts
		/// </summary>
		public List<Contact> _f6616_ {get {return m_contacts;}}

		/// <summary>
		/// Adds a new contact. This method is primarily
		/// used internally for reading in a new table file.
		/// </summary>
		/// <param name="contact">A contact entry</param>
		public void _f6617_(Contact contact)
		{
			// The list is created on the first contact, and m_contactCount is incremented with
			// every addition.
			if (m_contacts == null) m_contacts = new List<Contact>();
			m_contacts.Add(contact);
			++m_contactCount;
		}

		#endregion

		#region Internal table management
		/// <summary>
		/// Initializes a new table with empty table cells
		/// and standard cell dimensions
		/// </summary>
		private void initCells()
		{
			// Each cell gets an equal share of the overall size, laid out left to right and top to
			// bottom. Cells go to _f6598_ in row-major order, which is the order GetCell indexes.
			// Width, Height, m_rows and m_columns must already be set.
			double height = Height / m_rows;
			double width = Width / m_columns;
			double x = 0, y = 0;

			for (int row = 0; row < m_rows; ++row)
			{
				// x restarts at the left edge for each row, while y accumulates the row heights.
				x = 0;
				for (int column = 0; column < m_columns; ++column)
				{
					Cell cell = new TextBoxCell(row, column);
					_f6598_(cell);
					cell.X = x;
					cell.Y = y;
					cell.Height = height;
					cell.Width = width;
					x += width;
				}
				y += height;
			}

			// Calls the base version, so the interior grid lines that this class's override draws
			// are not built here.
			base.UpdateRenderings();
		}
		#endregion

		#region Table query methods
		/// <summary>
		/// Gets the number of columns of the table
		/// </summary>
		public int Columns {get {return m_columns;}}

		/// <summary>
		/// Gets the number of rows of the table
		/// </summary>
		public int Rows {get {return m_rows;}}

		/// <summary>
		/// Gets the Id for FullContact images
		/// </summary>
		public string Id {get {return m_id;}}

		public string _f6619_(int row)
		{
			// Row labels live in the RowSettings of the row's column-0 cell. The result is null
			// when that cell has no settings object.
			Cell.RowProperties rowProps = GetCell(row, 0).RowSettings;
			return rowProps == null ? null : rowProps.Label;
		}

		public void _f661a_(int row, string value)
		{
			// The settings object is created on the column-0 cell when missing, so the label and
			// the style of a row share one object.
			Cell.RowProperties rowProps = GetCell(row, 0).RowSettings;
			if (rowProps == null)
			{
				rowProps = new Cell.RowProperties();
				GetCell(row, 0).RowSettings = rowProps;
			}
			rowProps.Label = value;
		}

		public Style GetRowStyle(int row)
		{
			Cell.RowProperties rowProps = GetCell(row, 0).RowSettings;
			return rowProps == null ? null : rowProps.RowStyle;
		}

		public void _f661c_(int row, Style style)
		{
			// Same on-demand creation as for labels, so setting a style keeps any label already
			// stored.
			Cell.RowProperties rowProps = GetCell(row, 0).RowSettings;
			if (rowProps == null)
			{
				rowProps = new Cell.RowProperties();
				GetCell(row, 0).RowSettings = rowProps;
			}
			rowProps.RowStyle = style;
		}

		public Cell.RowProperties GetRowProperties(int row)
		{
			// Null when the row has no settings. GetRowHeight and the XML writer read Visible
			// through this.
			Cell.RowProperties rowProps = GetCell(row, 0).RowSettings;
			return rowProps;
		}

		/// <summary>
		/// Gets or sets styling information for interior vertical borders.
		/// </summary>
		public Cell.Border _f661e_
		{
			get {return m_insideVertical;}
			set {m_insideVertical = value;}
		}

		/// <summary>
		/// Gets or sets styling information for interior horizontal borders.
		/// </summary>
		public Cell.Border _f661f_
		{
			get {return m_insideHorizontal;}
			set {m_insideHorizontal = value;}
		}
		#endregion;

		#region Table manipulation methods
		/// <summary>
		/// Gets a cell at the given position.
		/// </summary>
		/// <param name="row">Zero-based row index</param>
		/// <param name="column">Zero-based column index</param>
		/// <returns>A reference to the table cell.</returns>
		public Cell GetCell(int row, int column)
		{
			// Row-major lookup. For example, with 3 columns, (1, 2) maps to index 5. Callers must
			// pass indices inside the grid; none are checked here.
			return (Cell) m_succs[row * m_columns + column];
		}

		/// <summary>
		/// Gets the height of a specific row.
		/// </summary>
		/// <param name="row">Zero-based row index</param>
		/// <returns>The height in points.</returns>
		public double GetRowHeight(int row)
		{
			Cell.RowProperties rp = GetRowProperties(row);
			// A hidden row reports 0. Layout, sub-table sizing and scaling therefore treat it as
			// having no height, while its cells keep their stored height.
			if (rp != null && !rp.Visible) return 0;

			// The column-0 cell stands for the whole row. setRowHeight writes the same height to
			// every cell in a row, which keeps this valid.
			return m_succs[row * m_columns].m_height;
		}
		
		/// <summary>
		/// Gets the width of a specific column.
		/// </summary>
		/// <param name="column">Zero-based column index</param>
		/// <returns>The width in points.</returns>
		public double GetColumnWidth(int column)
		{
			// The row-0 cell at index column stands for the whole column. setColumnWidth keeps
			// every cell in a column equal.
			return m_succs[column].m_width;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Collects the cells of one row in column order. _f6643_ uses it to hold a row while the
		/// row is moved.
		/// </summary>
		private List<Cell> getRowCells(int row)
		{
			List<Cell> rowContent = new List<Cell>();

			for (int i = 0; i < m_columns; ++i)
				rowContent.Add(GetCell(row, i));
			return rowContent;
		}

		/// <summary>
		/// Collects the cells of one column from top to bottom. _f6645_ uses it to hold a column
		/// while the column is moved.
		/// </summary>
		private List<Cell> getColumnCells(int column)
		{
			List<Cell> columnContent = new List<Cell>();

			for (int i = 0; i < m_rows; ++i)
				columnContent.Add(GetCell(i, column));
			return columnContent;
		}

		/// <summary>
		/// Runs on sub-tables from their parent's fixTable. It scales the columns so their sum
		/// equals Width, then the rows so their sum equals Height, and skips a scale within 0.1
		/// percent of 1. For example, widths 100 and 100 with Width 300 give scale 1.5, so both
		/// become 150.
		/// </summary>
		private void fitToSize()
		{
			//compute current table width
			double currWidth = 0;
			for (int col = 0; col < Columns; ++col)
				currWidth += GetColumnWidth(col);

			double scale = Width / currWidth;
			if (Math.Abs(scale - 1.0f) > 0.001)
			{
				for (int col = 0; col < Columns; ++col)
					setColumnWidth(col, scale * GetColumnWidth(col));
			}

			// Heights are summed through GetRowHeight, so hidden rows add 0.
			double currHeight = 0.0;
			for (int row = 0; row < Rows; ++row)
				currHeight += GetRowHeight(row);

			scale = Height / currHeight;

			if (Math.Abs(scale - 1.0f) > 0.001)
			{
				for (int row = 0; row < Rows; ++row)
					setRowHeight(row, scale * GetRowHeight(row));
			}
			// Passing false lays out the rescaled cells without rebuilding renderings.
			fixTable(false);
		}

		/// <summary>
		/// Recomputes offsets based on a fixed cell width and height
		/// </summary>
		public void fixTable(bool updatePrimitives)
		{
			// The first pass walks the grid in row-major order, repairs spans, and assigns Row,
			// Column, X and Y from each cell's place. After this call those fields are correct
			// even for cells created with other indices, such as cells read from XML.
			double ypos = 0, xpos = 0;
			Cell cell = null;

			for (int row = 0; row < Rows; ++row)
			{
				xpos = 0;
				for (int column = 0; column < Columns; ++column)
				{
					cell = GetCell(row, column);

					//fix illegal subtable props
					if(cell.RowSpan == 0)
					{
						cell.RowSpan = cell.ColumnSpan = 1;
					}
					else
					{
						// Spans are clamped so they reach no further than the last row or column.
						// For example, rowspan 3 at row 4 of 5 rows becomes 1.
						if (cell.RowSpan > Rows - row) cell.RowSpan = Rows - row;
						if (cell.ColumnSpan > Columns - column) cell.ColumnSpan = Columns - column;
					}

					cell.Row = row;
					cell.Column = column;
					cell.X = xpos;
					cell.Y = ypos;
					xpos += GetColumnWidth(column);
				}
				ypos += GetRowHeight(row);
			}

			//modify own height and width if not in a subtable
			if (ParentTable == null)
			{
				m_width = xpos;
				m_height = ypos;
			}
			else
			{
				m_width = ParentTable.GetColumnWidth(Column);
				m_height = ParentTable.GetRowHeight(Row);
			}

			//fix merged cells' properties to treat them as
			//a single cell.
			foreach (Cell cell2 in _f658c_)
			{
				if (cell2.RowSpan > 1 || cell2.ColumnSpan > 1)
					_f662c_(cell2.Row, cell2.Column, cell2.RowSpan, cell2.ColumnSpan, false);

				if (cell2 is Table)
				{
					((Table) cell2).fitToSize();
				}
				else if (cell2 is TextBoxCell)
				{
                  	FTools.Element.TextElement textItem = ((TextBoxCell) cell2).TextData;
					Cell.Style style = cell2.CellStyle;
					double w = cell2.Width, h = cell2.Height;
					// Each margin resolves to the cell's value, then the style's value, then 0.
					// Values at or below -0.5 mean "not set".
					double ytop = cell2.MarginTop > -0.5 ? cell2.MarginTop : style.MarginTop > -0.5 ? style.MarginTop : 0;
					double xleft = cell2.MarginLeft > -0.5 ? cell2.MarginLeft : style.MarginLeft > -0.5 ? style.MarginLeft : 0;
					double xright = cell2.MarginRight > -0.5 ? cell2.MarginRight : style.MarginRight > -0.5 ? style.MarginRight : 0;
					double ybottom = cell2.MarginBottom > -0.5 ? cell2.MarginBottom : style.MarginBottom > -0.5 ? style.MarginBottom : 0;

					// When the margins leave 5 units or less, the text element collapses to 1x1 at
					// the cell origin. For example, height 20 with top 8 and bottom 8 gives 16,
					// which is more than 15, so it collapses. Otherwise it fills the inner area:
					// width 100 with left 5 and right 5 gives X 5 and width 90.
					if (ytop + ybottom > h - 5 || xleft + xright > w - 5)
					{
						textItem.X = 0;
						textItem.Y = 0;
						textItem.Width = textItem.Height = 1;
					}
					else
					{
						textItem.X = xleft;
						textItem.Y = ytop;
						textItem.Width = cell2.Width - xleft - xright;
						textItem.Height = cell2.Height - ytop - ybottom;
					}
				}
			}

			// Renderings are rebuilt only once, after every cell has been placed.
			if (updatePrimitives) UpdateRenderings();
		}
		
		private void expandContacts()
		{
			// Acts only on a single-row table that has contacts. Any other table just gets its
			// renderings rebuilt.
			if (m_contacts == null || m_contacts.Count == 0 || Rows != 1)
			{
				UpdateRenderings();
				return;
			}

			int row = 0;
			// Expansion happens only for the _e21d_ type with exactly three columns. The single
			// row serves as a template and is deleted at the end.
			if (Type == _f65fe_._e21d_ && Columns == 3)
			{
				TextBoxCell refNoItem;
				refNoItem = (TextBoxCell) GetCell(0, 0);

				// If cell (0,0) holds the text "link", contact cells go into column 2 and link
				// text into column 0; any other text swaps the two. The cast requires cell (0,0)
				// to be a TextBoxCell.
				int linkCol = refNoItem.Text == "link" ? 2 : 0;
				int pinCol = linkCol == 0 ? 2 : 0;

				//first column is mandatory and will contain text "link" or empty
				foreach (Contact contact in m_contacts)
				{
					// Each contact adds a row below the previous one. _f662f_ fills new rows with
					// TextBoxCells, so the cast at pinCol holds. That cell gets the contact's Link
					// as its text and LinkReferences as its Format.
					_f662f_(++row);
					_f662b_(contact, row, linkCol, false);

					refNoItem = (TextBoxCell) GetCell(row, pinCol);
					refNoItem.Text = contact.Link;
					refNoItem.Format = contact.LinkReferences;
					refNoItem.ClipText = true;
				}

				// Deletes template row 0. For example, two contacts produce rows 1 and 2, which
				// become rows 0 and 1. Passing false leaves the redraw to the call below.
				_f6635_(0, false);
			}

			UpdateRenderings();
		}

		/// <summary>
		/// Creates and adds a subtable to this table at the given position to
		/// another table cell.
		/// </summary>
		/// <param name="row">Parent row to merge</param>
		/// <param name="column">Parent column to merge</param>
		/// <param name="subRows">Number of subtable rows</param>
		/// <param name="subColumns">Number of subtable columns</param>
		/// <returns>The top table cell as new table object or null on error</returns>
		public Table _f6629_(int row, int column, int subRows, int subColumns)
		{
			// Only the target position is checked. subRows and subColumns go to the constructor
			// unchecked.
			if(row < 0 || row >= m_rows ||
				column >= m_columns || column < 0 )
			{
				return null;	//error, index out of bounds
			}

			// The constructor places the new table into this table's cell list at the target slot
			// and builds its grid.
			Table subTable = new Table(subRows, subColumns, this, row, column);
			UpdateRenderings();
			return subTable;
		}

		/// <summary>
		/// Insert a new cell with a text box cell, by extending the cell items' list.
		/// Method does not rearrange table cells. returns -1 of indices are out of range
		/// </summary>
		/// <param name="row">Row, indexed from 0</param>
		/// <param name="column">Column, indexed from 0</param>
		/// <returns>0 on success</returns>
		public int _f662a_(int row, int column)
		{
			// Returns -1 for an out-of-range position. The replacement keeps the old cell's
			// properties and position, and takes its height and width from the row and column
			// lookups so the grid stays aligned.
			if(row < 0 || row >= m_rows ||
				column >= m_columns || column < 0 )
				return -1;
			
			//get the cell to be substituted by the new one
			Cell previousCell = GetCell(row, column);

			//create new cell
			TextBoxCell newCell = new TextBoxCell(row, column);
			newCell.Properties = previousCell.Properties;
			newCell.X = previousCell.X;
			newCell.Y = previousCell.Y;
			newCell.Height = GetRowHeight(row);
			newCell.Width = GetColumnWidth(column);

			// The same index pattern as the sub-table constructor: _f659a_ and then _f6599_ at the
			// cell's flat index.
			int index = row * Columns + column;
			_f659a_(index);
			_f6599_(index, newCell);
			UpdateRenderings();
			return 0;
		}

		/// <summary>
		/// Set an existing table cell to a contact cell in place of the existing object,
		/// optionally redrawing the table.
		/// </summary>
		/// <param name="row">Specifies the row, starting from 0 as the top row</param>
		/// <param name="column">Specifies the column, starting from 0 as the left-most column</param>
		/// <param name="updatePrimitives">Optionaly updates the primitive array</param>
		/// <returns>The new cell, or null if the indices are out of range</returns>
		public ConnectorDescriptionCell _f662b_(Contact contact, int row, int column, bool updatePrimitives)
		{
			// Works like _f662a_, but with a ConnectorDescriptionCell. Row and Column are set
			// explicitly because its constructor takes only the contact. The redraw is optional so
			// that expandContacts can replace many cells and redraw once.
			if(row < 0 || row >= m_rows ||
				column >= m_columns || column < 0 )
				return null;
			//get the cell to be substituted by the new one
			Cell previousCell = GetCell(row, column);

			//create new cell
			ConnectorDescriptionCell newCell = new ConnectorDescriptionCell(contact);
			newCell.Row = row;
			newCell.Column = column;
			newCell.Properties = previousCell.Properties;
			newCell.X = previousCell.X;
			newCell.Y = previousCell.Y;
			newCell.Height = GetRowHeight(row);
			newCell.Width = GetColumnWidth(column);

			int index = row * Columns + column;
			_f659a_(index);
			_f6599_(index, newCell);

			if (updatePrimitives) UpdateRenderings();

			return newCell;
		}
		
		/// <summary>
		/// Set an existing table cell to a cell that contains the boundaries of other cells and reorganizes
		/// the other cells accordingly, optionally redrawing the table.
		/// </summary>
		/// <param name="row">Specifies the row, starting from 0 as the top row</param>
		/// <param name="column">Specifies the column, starting from 0 as the left-most column</param>
		/// <param name="colspan">Number of cells to span. Method fails if colspan/rowspan is larger than the table or equal to 0.</param>
		/// <param name="rowspan">Number of cells to span. Method fails if colspan/rowspan is larger than the table or equal to 0.</param>
		/// <param name="updatePrimitives">Whether to update the primitive list (extra cost)</param>
		/// <returns>0 on success, -1 if cell indices are out of range, -2 if row span is too large, -3 if col span is too large, -4 if span cells are not single cells</returns>
		public int _f662c_(int row, int column, int rowspan, int colspan, bool updatePrimitives)
		{
			// Validates the position first. For example, in a 4-row table, row 2 allows rowspan 1
			// or 2, and rowspan 3 returns -2.
			if(row < 0 || row >= m_rows ||
				column >= m_columns || column < 0 )

				return -1;	//cell indices out of range

			if(rowspan < 1 || rowspan > m_rows - row)
				return -2;	//invalid row span

			if(colspan < 1 || colspan > m_columns - column)
				return -3;	//invalid col span

			//do checks -- are neccessary cells present?
			for(int r = 0; r < rowspan; ++r)
				for(int c = 0; c < colspan; ++c)
				{
					// Each cell in the block has Options reset to Flags.All. Cells above the
					// block's last row are then masked with Flags.Vertical, and cells left of its
					// last column with Flags.Horizontal. hasVerticalLine and hasHorizontalLine
					// read these bits when interior lines are drawn.
					Cell cell = GetCell(row + r, column + c);
					cell.Properties.Options = Flags.All;

					if(r < rowspan - 1) cell.Properties.Options &= Flags.Vertical;
					if(c < colspan - 1) cell.Properties.Options &= Flags.Horizontal;

					// A cell that anchors an earlier merge first has that whole older block reset
					// to 1x1, so a new merge may overlap old ones. The cell is fetched again
					// because the inner loop reused the variable.
					if(cell.RowSpan > 1 || cell.ColumnSpan > 1)
					{
						int currRow = cell.RowSpan;
						int currCol =  cell.ColumnSpan;
						for(int r2 = 0; r2 < currRow; ++r2)
							for(int c2 = 0; c2 < currCol; ++c2)
							{
								cell = GetCell(row + r + r2, column + c + c2);
								cell.RowSpan = cell.ColumnSpan = 1;
							}

						cell = GetCell(row + r, column + c);
					}

					// A 0 span at this point means a covered cell whose anchor was not reset
					// earlier in this loop, for example one whose block starts outside this one.
					// Cells already visited in this call keep their new values when -4 is
					// returned.
					if( cell.RowSpan == 0 || cell.ColumnSpan == 0)
						//oh, oh! table odered in a wrong way!
						return -4;	//spanned cell not a single or previous overlapping cell

					// The top-left cell gets the spans and the rest get 0. For example, a 2x2
					// merge at (1,1) gives (1,1) rowspan and colspan 2, and gives (1,2), (2,1) and
					// (2,2) span 0.
					if(r == 0 && c == 0)
					{
						cell.RowSpan = rowspan;
						cell.ColumnSpan = colspan;
					}
					else
					{
						cell.RowSpan = cell.ColumnSpan = 0;
					}
				}

			if (updatePrimitives) UpdateRenderings();

			return 0;
		}

		/// <summary>
		/// Insert another row at the given position of the table and redraw the table cells.
		/// Currently no undo functionality present.
		/// </summary>
		/// <returns>0 on success</returns>
		public int _f662f_(int row)
		{
			//create temp table and copy heights
			List<Cell> rowContent = new List<Cell>();

			// New cells take the height of the row above, or of row 0 when inserting at the top.
			// Their widths follow the existing columns. They are built before m_rows grows because
			// the lookups read the old grid.
			double height = GetRowHeight(Math.Max(row - 1, 0));
			double width = Height;

			for (int i = 0; i < Columns; ++i)
			{
				Cell cell = new TextBoxCell(row, i);
				cell.Height = height;
				cell.Width = GetColumnWidth(i);
				rowContent.Add(cell);
			}

			//do insert, first increase number of rows
			++m_rows;

			// The new cells go to consecutive indices from row * Columns. For example, with 3
			// columns, inserting at row 2 uses 6, 7 and 8.
			int j = 0;
			foreach (Cell rowcell in rowContent)
				_f6599_(row * Columns + j++, rowcell);

			//fix table

			Table t = ParentTable == null ? this : ParentTable;
			t.fixTable(true);

			return 0;
		}

		/// <summary>
		/// Detaches the row properties from the first column
		/// and returns them.
		/// </summary>
		/// <returns>The row properties of all rows</returns>
		private Cell.RowProperties[] detachRowProperties()
		{
			// Column edits change which cell sits in column 0, so the row settings are lifted off
			// first and can go back onto the new column-0 cells.
			Cell.RowProperties[] rowProps = new Cell.RowProperties[Rows];
			for (int i = 0; i < Rows; ++i)
			{
				Cell cell = GetCell(i, 0);
				rowProps[i] = cell.RowSettings;
				cell.RowSettings = null;
			}
			return rowProps;
		}

		private void attachRowProperties(Cell.RowProperties[] props)
		{
			// props must have one entry per row. The column edits that use this leave the row
			// count unchanged.
			for (int i = 0; i < Rows; ++i)
				GetCell(i, 0).RowSettings = props[i];
		}

		/// <summary>
		/// Insert a table column at the given position and shift all further cells
		/// to the right.
		/// </summary>
		/// <returns>0 on success</returns>
		public int _f6634_(int column)
		{
			//create temp table and copy widths
			Cell.RowProperties[] rp = detachRowProperties();
			List<Cell> colContent = new List<Cell>();

			// The new column copies the width of the column to its left, or of column 0 when
			// inserting at the front. Each new cell takes its row's height.
			double width = GetColumnWidth(Math.Max(column - 1, 0));
			double height = Width;
			for (int i = 0; i < Rows; ++i)
			{
				Cell cell = new TextBoxCell(i, column);
				cell.Width = width;
				cell.Height = GetRowHeight(i);
				colContent.Add(cell);
			}

			//do insert, first increase number of columns
			++m_columns;

			// Indices use the new column count. Row r's cell goes to r * Columns + column, which
			// is correct once each earlier row already holds its extra cell. For example, going
			// from 2 to 3 columns and inserting at column 1 uses 1, 4 and 7.
			int r = 0;
			foreach (Cell colcell in colContent)
				_f6599_(r++ * Columns + column, colcell);

			//fix table
			Table t = ParentTable == null ? this : ParentTable;
			t.fixTable(true);
			// Row settings go back on after layout, onto whatever cell now sits in column 0.
			attachRowProperties(rp);

			return 0;
		}

		/// <summary>
		/// Delete a row
		/// </summary>
		/// <returns>0 on success, -1 if last row</returns>
		public int _f6635_(int row, bool updatePrimitives)
		{
			// Refuses to delete the only row and returns -1.
			if (Rows < 2) return -1;

			int cols = Columns;
			// All cells of the row share one start index, and _f659a_ is called there once per
			// column.
			int currPos = row * cols;

			//delete given cells
			for (int i = 0; i < cols; ++i) _f659a_(currPos);

			//move other cells up
			m_rows--;

			// Layout runs on the parent when this table is nested.
			Table t = ParentTable == null ? this : ParentTable;
			t.fixTable(updatePrimitives);

			return 0;
		}

		/// <summary>
		/// Delete a column
		/// </summary>
		/// <returns>0 on success, -1 if last column</returns>
		public int _f6637_(int column, bool updatePrimitives)
		{
			// Refuses to delete the only column and returns -1.
			if (Columns < 2) return -1;

			Cell.RowProperties[] rp = detachRowProperties();

			int cols = Columns;
			// The walk goes from the bottom row upward, so each computed index still names the
			// intended cell. For example, 3 rows and 4 columns, deleting column 1, visit 9, 5 and
			// then 1.
			int currPos = (Rows - 1) * cols + column;

			//delete given cells from bottom to top
			for (int i = Rows - 1; i >= 0; --i)
			{
				_f659a_(currPos);
				currPos -= cols;
			}

			//move other cells to the left
			m_columns--;
			Table t = ParentTable == null ? this : ParentTable;
			t.fixTable(updatePrimitives);
			attachRowProperties(rp);

			return 0;
		}

		/// <summary>
		/// Writes the width to every cell of the column, so the row-0 lookup in GetColumnWidth
		/// stays valid.
		/// </summary>
		private void setColumnWidth(int column, double width)
		{
			for (int i = 0; i < m_rows; ++i)
				GetCell(i, column).Width = width;
		}

		/// <summary>
		/// Multiplies every column width by scale. Unlike setTableHeightRel, font heights are left
		/// unchanged.
		/// </summary>
		public int setTableWidthRel(double scale, bool fixTable)
		{
			for (int column = 0; column < m_columns; ++column)
				setColumnWidth(column, scale * GetColumnWidth(column));
			if (fixTable) this.fixTable(true);
			return 0;
		}

		/// <summary>
		/// Adds a fixed amount to every row, nested tables first. Rows never go below 1: adding 4
		/// to a row of 20 gives 24, and adding -30 gives 1. Half the amount goes to each text
		/// cell's top margin and half to its bottom margin, with both clamped at 0.
		/// </summary>
		public void _f6639_(double addHeight)
		{
			foreach (Cell cell in _f658c_)
			{
				if (cell is Table)
					((Table) cell)._f6639_(addHeight);
			}
			for (int row = 0; row < m_rows; ++row)
			{
				double currHeight = GetRowHeight(row);
				setRowHeight(row, Math.Max(1, currHeight + addHeight));
				for (int column = 0; column < m_columns; ++column)
				{
					Cell cell = GetCell(row, column);
					if (cell is TextBoxCell)
					{
						TextBoxCell cell2 = (TextBoxCell) cell;
						cell2.MarginTop += 0.5 * addHeight; if (cell2.MarginTop < 0) cell2.MarginTop = 0;
						cell2.MarginBottom += 0.5 * addHeight; if (cell2.MarginBottom < 0) cell2.MarginBottom = 0;
					}
				}
			}
		}
		/// <summary>
		/// The width counterpart of _f6639_. Each column changes by a fixed amount with a minimum
		/// of 1, and half the amount goes to each text cell's left margin and half to its right
		/// margin.
		/// </summary>
		public void _f663a_(double addWidth)
		{
			foreach (Cell cell in _f658c_)
			{
				if (cell is Table)
					((Table) cell)._f663a_(addWidth);
			}
			for (int column = 0; column < m_columns; ++column)
			{
				double currWidth = GetColumnWidth(column);
				setColumnWidth(column, Math.Max(1, currWidth + addWidth));
				for (int row = 0; row < m_rows; ++row)
				{
					Cell cell = GetCell(row, column);
					if (cell is TextBoxCell)
					{
						TextBoxCell cell2 = (TextBoxCell) cell;
						cell2.MarginLeft += 0.5 * addWidth; if (cell2.MarginLeft < 0) cell2.MarginLeft = 0;
						cell2.MarginRight += 0.5 * addWidth; if (cell2.MarginRight < 0) cell2.MarginRight = 0;
					}
				}
			}
		}

		public int _f6638_(int column, double width, Cell.NextCellBehavior resizeMode)
		{
			// delta is measured against the current width and is reused below when neighbours
			// absorb the change.
			double delta = width - GetColumnWidth(column);
			if(ParentTable != null)
			{
				//recursive call if not the root table
				if (column == m_columns - 1)
				{
					// In a nested table, resizing the last column resizes the parent's last
					// spanned column instead. For example, a table at parent column 2 with
					// ColumnSpan 2 grows parent column 3 by delta.
					return ParentTable._f6638_(Column + ColumnSpan - 1, ParentTable.GetColumnWidth(Column + ColumnSpan - 1) + delta, resizeMode);
				}
				else if(resizeMode == Cell.NextCellBehavior.ShiftNext)
				{
					//not the root, no column shift is possible without
					//changing the overall dimensions. So use default :-(
					resizeMode = Cell.NextCellBehavior.Default;
				}
			}

			// ResizeNextProp on the last column rescales the whole table. For example, with Width
			// 300 and the last column going from 100 to 150, every column is multiplied by
			// 350/300. This happens before the width check below.
			if (resizeMode == Cell.NextCellBehavior.ResizeNextProp && column == m_columns - 1)
			{
				//do scaling and fix table offsets
				double currWidth = Width;
				double newWidth = currWidth - GetColumnWidth(column) + width;
				double scale = newWidth / currWidth;
				for (int col = 0; col < m_columns; ++col)
					setColumnWidth(col, scale * GetColumnWidth(col));
				fixTable(true);
				return 0;
			}

			// Returns -1 for a width of zero or less.
			if(width <= 0)
				return -1;	//width <= 0 not allowed

			//Get maximal width due to constraint table
			double maxWidth = double.MaxValue;
			// The last column has no neighbour to take space from, so it always uses Default with
			// no upper limit.
			if (column == m_columns - 1)
			{
				//last column can be only extended except for ResizeNextProp mode
				resizeMode = Cell.NextCellBehavior.Default;
			}
			else if (resizeMode == Cell.NextCellBehavior.Default)
			{
				//shift markup between cell boundaries
				maxWidth = GetColumnWidth(column) + GetColumnWidth(column + 1) - 1;
			}
			else if (resizeMode == Cell.NextCellBehavior.ResizeNextProp)
			{
				//shift markup between cell boundaries
				maxWidth = -1;
				for (int c = column; c < m_columns; ++c) maxWidth += GetColumnWidth(c);
			}

			if(width > maxWidth)
				return -2;	//width too large for offsetted cells

			//do resize
			if(resizeMode == Cell.NextCellBehavior.Default)
			{
				// The next column absorbs the change. For example, 100 to 150 with a neighbour of
				// 80 leaves the neighbour at 30.
				setColumnWidth(column, width);

				if(column != m_columns - 1) setColumnWidth(column + 1, GetColumnWidth(column + 1) - delta);
			}
			else if(resizeMode == Cell.NextCellBehavior.ShiftNext)
			{
				//only re-position column after shift further cells over to the right
				setColumnWidth(column, width);
			}
			else if (resizeMode == Cell.NextCellBehavior.ResizeNextProp)
			{
				//resize columns from column .. n-1 proportionally
				setColumnWidth(column, width);
				// Later columns shrink in proportion to their width. For example, with 100, 60 and
				// 40, setting the first to 120 gives delta 20 over 100, so the others become 48
				// and 32 and the total stays 200.
				double otherswidth = 0;
				for (int col = column + 1; col < m_columns; ++col)
					otherswidth += GetColumnWidth(col);
				for (int col = column + 1; col < m_columns; ++col)
				{
					double old = GetColumnWidth(col);
					double newWidth = old - old * delta / otherswidth;
					setColumnWidth(col, newWidth);
				}
			}
			fixTable(true);
			return 0;
		}

		/// <summary>
		/// Adds a share of each row's own height, nested tables first. For example, factor 0.1 on a
		/// row of 20 adds 2, so the row becomes 22 and each of the top and bottom margins gains 1.
		/// </summary>
		public void SetAdditionVerSpaceFactor(double addLineSpaceFactor)
		{
			foreach (Cell cell in _f658c_)
			{
				if (cell is Table)
					((Table) cell).SetAdditionVerSpaceFactor(addLineSpaceFactor);
			}
			for (int row = 0; row < m_rows; ++row)
			{
				double currHeight = GetRowHeight(row);
				double addHeight = currHeight * addLineSpaceFactor;
				setRowHeight(row, Math.Max(1, currHeight + addHeight));
				for (int column = 0; column < m_columns; ++column)
				{
					TextBoxCell cell = GetCell(row, column) as TextBoxCell;
					if (cell == null) continue;

					cell.MarginTop += 0.5 * addHeight; if (cell.MarginTop < 0) cell.MarginTop = 0;
					cell.MarginBottom += 0.5 * addHeight; if (cell.MarginBottom < 0) cell.MarginBottom = 0;
				}
			}
		}

		/// <summary>
		/// Column counterpart of SetAdditionVerSpaceFactor. For example, factor 0.5 on a column of
		/// 40 gives 60 and adds 10 to each side margin.
		/// </summary>
		public void SetAdditionHorSpaceFactor(double addCellSpaceFactor)
		{
			foreach (Cell cell in _f658c_)
			{
				if (cell is Table)
					((Table) cell).SetAdditionHorSpaceFactor(addCellSpaceFactor);
			}
			for (int column = 0; column < m_columns; ++column)
			{
				double currWidth = GetColumnWidth(column);
				double addWidth = currWidth * addCellSpaceFactor;
				setColumnWidth(column, Math.Max(1, currWidth + addWidth));
				for (int row = 0; row < m_rows; ++row)
				{
					TextBoxCell cell = GetCell(row, column) as TextBoxCell;
					if (cell == null) continue;

					cell.MarginLeft += 0.5 * addWidth; if (cell.MarginLeft < 0) cell.MarginLeft = 0;
					cell.MarginRight += 0.5 * addWidth; if (cell.MarginRight < 0) cell.MarginRight = 0;
				}
			}
		}

		/// <summary>
		/// Scales text heights through all nested tables. Cells without TextData are skipped.
		/// </summary>
		public void SetFontSizeFactor(double scale)
		{
			foreach (Cell cell in _f658c_)
			{
				if (cell is Table)
					((Table) cell).SetFontSizeFactor(scale);
				else if (cell is TextBoxCell)
				{
					TextBoxCell cell2 = (TextBoxCell) cell;
					if (cell2.TextData == null) continue;

					Style style = cell2.CellStyle;
					// The height used is the cell's own value, then the style's, then the default.
					// The result is written to the cell, so a height inherited from a style
					// becomes the cell's own. For example, a style height of 10 with scale 1.2
					// gives the cell 12.
					double fh = cell2.FontHeight > -0.5 ? cell2.FontHeight : style.FontHeight;
					if (fh < 0) fh = FTools.Element.TextElement.FONT_HEIGHT_DEFAULT;
					cell2.FontHeight = fh * scale;
				}
			}
		}

		/// <summary>
		/// Multiplies every row height by scale and scales text heights by the same factor.
		/// </summary>
		public int setTableHeightRel(double scale, bool fixTable)
		{
			for (int row = 0; row < m_rows; ++row)
				setRowHeight(row, scale * GetRowHeight(row));
			SetFontSizeFactor(scale);

			// Only the root also scales the "conn-descr" style, creating it when missing. A
			// negative font height is first replaced with the default and then scaled.
			if (ParentTable == null)
			{
				//also scale the table's default table font
				Style s = GetStyle("conn-descr");
				if (s == null)
				{
					s = new Style("conn-descr");
					_f6613_("conn-descr", s);
				}
				if (s.FontHeight < 0) s.FontHeight = FTools.Element.TextElement.FONT_HEIGHT_DEFAULT;
				s.FontHeight *= scale;
			}
			if (fixTable) this.fixTable(true);
			return 0;
		}

		/// <summary>
		/// Writes the height to every cell of the row, so the column-0 lookup in GetRowHeight stays
		/// valid.
		/// </summary>
		private void setRowHeight(int row, double height)
		{
			for (int i = 0; i < m_columns; ++i)
				GetCell(row, i).Height = height;
		}

		/// <summary>
		/// Row counterpart of _f6638_, with the same modes, return codes and forwarding from a
		/// nested table's last row to the parent's last spanned row.
		/// </summary>
		public int _f6641_(int row, double height, Cell.NextCellBehavior resizeMode)
		{
			double delta = height - GetRowHeight(row);
			if(ParentTable != null)
			{
				//recursive call if not the root table
				if (row == m_rows - 1)
				{
					return ParentTable._f6641_(Row + RowSpan - 1, ParentTable.GetRowHeight(Row + RowSpan - 1) + delta, resizeMode);
				}
				else if(resizeMode == Cell.NextCellBehavior.ShiftNext)
				{
					//not the root, no column shift is possible without
					//changing the overall dimensions. So use default :-(
					resizeMode = Cell.NextCellBehavior.Default;
				}
			}

			if (resizeMode == Cell.NextCellBehavior.ResizeNextProp && row == m_rows - 1)
			{
				//do scaling and fix table offsets
				double currHeight = Height;
				// For example, with Height 200 and the last row going from 50 to 100, every row is
				// multiplied by 250/200.
				double newHeight = currHeight - GetRowHeight(row) + height;
				double scale = newHeight / currHeight;
				for (int r = 0; r < m_rows; ++r)
					setRowHeight(r, scale * GetRowHeight(r));
				fixTable(true);
				return 0;
			}

			if(height <= 0)
				return -1;	//height <= 0 not allowed

			//Get maximal height due to constraint table
			double maxHeight = double.MaxValue;
			if (row == m_rows - 1)
			{
				//last row can be only extended except for ResizeNextProp mode
				resizeMode = Cell.NextCellBehavior.Default;
			}
			else if (resizeMode == Cell.NextCellBehavior.Default)
			{
				//shift markup between cell boundaries
				maxHeight = GetRowHeight(row) + GetRowHeight(row + 1) - 1;
			}
			else if (resizeMode == Cell.NextCellBehavior.ResizeNextProp)
			{
				//shift markup between cell boundaries
				maxHeight = -1;
				for (int r = row; r < m_rows; ++r) maxHeight += GetRowHeight(r);
			}

			if(height > maxHeight)
				return -2;	//height too large for offsetted cells

			//do resize
			if(resizeMode == Cell.NextCellBehavior.Default)
			{
				setRowHeight(row, height);

				if(row != m_rows - 1) setRowHeight(row + 1, GetRowHeight(row + 1) - delta);
			}
			else if(resizeMode == Cell.NextCellBehavior.ShiftNext)
			{
				//only re-position row after shift further cells downwords
				setRowHeight(row, height);
			}
			else if (resizeMode == Cell.NextCellBehavior.ResizeNextProp)
			{
				//resize rows from row .. n-1 proportionally
				setRowHeight(row, height);
				double othersheight = 0;
				for (int r = row + 1; r < m_rows; ++r)
					othersheight += GetRowHeight(r);
				for (int r = row + 1; r < m_rows; ++r)
				{
					double old = GetRowHeight(r);
					// Later rows shrink in proportion to their height, so the total of this row
					// and those after it stays the same.
					double newHeight = old - old * delta / othersheight;
					setRowHeight(r, newHeight);
				}
			}
			fixTable(true);
			return 0;
		}
		
		public int _f6643_(int rowFrom, int offset, bool updatePrimitives)
		{
			// The target row wraps around. For example, with 5 rows, row 4 with offset 1 goes to
			// 0, and row 0 with offset -1 goes to 4. For offsets no smaller than -Rows the result
			// stays within the grid.
			int rowTo = (rowFrom + offset + Rows) % Rows;
			if(rowTo == rowFrom) return 0;

			// The row's cells are collected before _f659a_ is called Columns times at the row's
			// start index.
			List<Cell> tmp = getRowCells(rowFrom);

			int idxfrom = rowFrom * Columns;
			for (int i = 0; i < Columns; ++i) _f659a_(idxfrom);

			// The index is computed after the removal, so rowTo counts positions in the final
			// order. For example, moving row 1 to row 3 of 5 gives the order 0, 2, 3, 1, 4. Row
			// settings travel with the moved column-0 cell.
			idxfrom = rowTo * Columns;		//inserted row
			foreach (Cell cell in tmp) _f6599_(idxfrom++, cell);

			fixTable(updatePrimitives);

			return 0;
		}

		public int _f6645_(int columnFrom, int offset, bool updatePrimitives)
		{
			// Moving a column changes which cell sits in column 0, so row settings are detached
			// and put back on every exit path.
			Cell.RowProperties[] rp = detachRowProperties();
			int columnTo = (columnFrom + offset + Columns) % Columns;
			if(columnTo == columnFrom) { attachRowProperties(rp); return 0; }

			List<Cell> tmp = getColumnCells(columnFrom);

			// Bottom-to-top, so each index still names a cell of the moved column.
			int idxPos = (Rows - 1) * Columns + columnFrom;
			for (int i = 0; i < Rows; ++i)
			{
				_f659a_(idxPos);
				idxPos -= Columns;
			}

			// Top-down with a step of Columns. This is correct because each earlier row already
			// holds its full count again when the next row's index is used.
			idxPos = columnTo;
			foreach (Cell cell in tmp)
			{
				_f6599_(idxPos, cell);
				idxPos += Columns;
			}
			// Layout runs only when updatePrimitives is set, unlike the row move, which always
			// runs fixTable.
			if (updatePrimitives) fixTable(true);
			attachRowProperties(rp);

			return 0;
		}
		
		private bool hasVerticalLine(int row, int column)
		{
			Cell cell = GetCell(row, column);
			// Reads the Vertical bit that _f662c_ keeps only on cells above the last row of a
			// merged block.
			return (cell.Properties.Options & Flags.Vertical) != 0;
		}

		private bool nextVerticalSegment(ref int row, int column, ref double y1, ref double y2)
		{
			// Skips rows without the bit, moving y1 down by their height. It then extends y2 over
			// the following rows that have the bit. For example, with heights 20, 20, 20 and the
			// bit on rows 1 and 2, the result is a segment from 20 to 60 and row ends at 3. The
			// next call starts from a row without the bit, so the caller sets y1 to y2 first.
			while (row < m_rows)
			{
				if (hasVerticalLine(row, column)) break;
				y1 += GetRowHeight(row++);
			}
			if (row == m_rows)
				return false;

			y2 = y1 + GetRowHeight(row++);
			while (row < m_rows)
			{
				if (!hasVerticalLine(row, column))
					break;
				y2 += GetRowHeight(row++);
			}
			return true;
		}

		private bool hasHorizontalLine(int row, int column)
		{
			Cell cell = GetCell(row, column);
			// Reads the Horizontal bit that _f662c_ keeps only on cells left of the last column of
			// a merged block.
			return (cell.Properties.Options & Flags.Horizontal) != 0;
		}

		private bool nextHorizontalSegment(int row, ref int column, ref double x1, ref double x2)
		{
			// Same scan as nextVerticalSegment, across the columns of one row, giving x1 and x2
			// for each run of cells that have the bit.
			while (column < m_columns)
			{
				if (hasHorizontalLine(row, column)) break;
				x1 += GetColumnWidth(column++);
			}
			if (column == m_columns)
				return false;

			x2 = x1 + GetColumnWidth(column++);
			while (column < m_columns)
			{
				if (!hasHorizontalLine(row, column))
					break;
				x2 += GetColumnWidth(column++);
			}
			return true;
		}
		#endregion

		#region Table drawing methods
		/// <summary>
		/// Prepares and initializes the drawing of the table
		/// within a document.
		/// </summary>
		public override void UpdateRenderings()
		{
			// Old primitives are cleared first. A cell covered by a merge draws nothing at all.
			ClearRenderings();

			if(RowSpan == 0 || ColumnSpan == 0)
			{
				//is merged cell, does not need to draw contents
				return;
			}

			//prepare borders around the table
			base.UpdateRenderings();

			Style style = CellStyle;

			//vertical borders
			if (m_insideVertical != null)
			{
				// A line color of Black means "use the style's grid color". A resulting
				// Transparent color suppresses the lines.
				Color c = m_insideVertical.LineColor != Color.Black ? m_insideVertical.LineColor : style.GridColor;
				if (c != Color.Transparent)
				{
					double x = 0;
					// Only the m_columns - 1 interior boundaries are walked. x is the right edge
					// of the current column.
					for (int column = 0; column < m_columns - 1; ++column)
					{
						int row = 0;
						double y2, y1 = y2 = 0;
						x += GetColumnWidth(column);
						while (nextVerticalSegment(ref row, column, ref y1, ref y2))
						{
							DrawLine(x, y1, x, y2,
								1,
								System.Drawing.Drawing2D.DashStyle.Solid, c, 2);
							// The next segment search continues below the end of this one.
							y1 = y2;
						}
					}
				}
			}

			//horizontal borders
			if (m_insideHorizontal != null)
			{
				// Same color rule as the vertical lines. Each interior horizontal boundary is
				// split into runs by nextHorizontalSegment.
				Color c = m_insideHorizontal.LineColor != Color.Black ? m_insideHorizontal.LineColor : style.GridColor;
				if (c != Color.Transparent)
				{
					double y = 0;
					for (int row = 0; row < m_rows - 1; ++row)
					{
						int column = 0;
						double x2, x1 = x2 = 0;
						y += GetRowHeight(row);
						while (nextHorizontalSegment(row, ref column, ref x1, ref x2))
						{
							DrawLine(x1, y, x2, y,
								1,
								System.Drawing.Drawing2D.DashStyle.Solid, c, 2);
							x1 = x2;
						}
					}
				}
			}

			//do prepare for all rows
			DrawBorders(style);
		}
		#endregion

		#region XML file reader methods
		private int readBorder(ref Border border, XmlReader reader)
		{
			// Border elements must be self-closing; any other form returns -1. A border is created
			// even when there is no color attribute.
			if (!reader.IsEmptyElement) return -1;

			border = new Border();

			string attrValue = reader.GetAttribute("color");
			if (attrValue != null)
			{
				attrValue = attrValue.Trim();
				if (attrValue != "") border.LineColor = FTools.Tools.String2Color(attrValue);
			}

			return 0;
		}

		private int readBorders(XmlReader reader)
		{
			// Reading pattern shared by the read methods: record the start depth, then read until
			// the end element at that same depth. Running out of input returns -1.
			int retVal = 0;
			if (reader.IsEmptyElement) return retVal;	//no children nodes
			
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;
				
				if(reader.NodeType == XmlNodeType.Element)
				{
					// top, left, bottom and right fill the table's outer borders in Properties.
					// The two inside names fill the interior line fields that UpdateRenderings
					// uses.
					if(reader.Name == "top")
					{
						retVal = readBorder(ref Properties.TopBorder, reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "left")
					{
						retVal = readBorder(ref Properties.LeftBorder, reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "bottom")
					{
						retVal = readBorder(ref Properties.BottomBorder, reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "right")
					{
						retVal = readBorder(ref Properties.RightBorder, reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "inside-vertical")
					{
						retVal = readBorder(ref m_insideVertical, reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "inside-horizontal")
					{
						retVal = readBorder(ref m_insideHorizontal, reader);
						if (retVal != 0) return retVal;
					}
				}
				if (!reader.Read()) return -1;
			} //while(true)

			//unreachable here
		}
		
		private int readColumn(XmlReader reader)
		{
			// Must be self-closing. Each column increments m_columns and appends one width string,
			// so the two stay the same length. A missing width becomes "r1", an equal relative
			// share.
			if (!reader.IsEmptyElement) return -1;

			++m_columns;
			string attrValue = reader.GetAttribute("width");
			if (attrValue == null)
				m_columnWidths.Add("r1");	//use relative sizes instead & fill 1
			else
				m_columnWidths.Add(attrValue);

			return 0;
		}

		private int readColumns(XmlReader reader)
		{
			int retVal = 0;
			if (reader.IsEmptyElement) return retVal;	//no children nodes
			
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;
				
				if(reader.NodeType == XmlNodeType.Element)
				{
					if(reader.Name == "column")
					{
						retVal = readColumn(reader);
						if (retVal != 0) return retVal;
					}
				}
				if (!reader.Read()) return -1;
			} //while(true)

			//unreachable here
		}
		
		private int readTextCell(ref Cell cell, int column, int row, double height, int colspan, int rowspan, XmlReader reader)
		{
			int depth = reader.Depth;

            // The cell is created first, so even an empty text element yields a grid cell.
            cell = new TextBoxCell(row, column);
			TextBoxCell tbc = (TextBoxCell) cell;
			cell.RowSpan = rowspan;
			cell.ColumnSpan = colspan;
			_f6598_(cell);
			cell.Height = height;

			if (reader.IsEmptyElement)
			{
				// A self-closing element honours only background-image. It then gets the text "."
				// and the font Arial.
				string attrValue = reader.GetAttribute("background-image");
				if (attrValue != null && !string.IsNullOrEmpty(attrValue))
				{
					tbc.TextData.LinkTarget = attrValue;
					tbc.Text = ".";
					tbc.FontName = "Arial";
				}
				//no text available
				return 0;
			}

			{
				// These attributes apply only to elements with content. A blank font name becomes
				// Arial, and a height of 0 or less is ignored.
				string attrValue = reader.GetAttribute("font");
				if (attrValue != null)
				{
					attrValue = attrValue.Trim();
					if (attrValue == "") attrValue = "Arial";
					tbc.FontName = attrValue;
				}

				attrValue = reader.GetAttribute("height");
				if (attrValue != null)
				{
					double dheight = FTools.Tools.String2Double(attrValue);
					if (dheight > 0) tbc.FontHeight = dheight;
				}
					
				attrValue = reader.GetAttribute("style");
				if (attrValue != null)
				{
					attrValue = attrValue.Trim();
					if (attrValue != "")
						tbc.FontStyle = FTools.Tools.String2FontStyle(attrValue);
				}

				attrValue = reader.GetAttribute("color");
				if (attrValue != null)
				{
					attrValue = attrValue.Trim();
					if (attrValue != "")
						tbc.FontColor = FTools.Tools.String2Color(attrValue);
				}

				attrValue = reader.GetAttribute("fill-color");
				if (attrValue != null)
				{
					attrValue = attrValue.Trim();
					if (attrValue != "")
						tbc.FillColor = FTools.Tools.String2Color(attrValue);
				}
					
				attrValue = reader.GetAttribute("halign");
				if (attrValue != null)
				{
					attrValue = attrValue.Trim();
					// Alignment bits are ORed into those already set on the text element.
					if (attrValue == "left")
						tbc.TextData.TextAlignment |= FTools.Element.TextElement.Alignment.Left;
					else if (attrValue == "center")
						tbc.TextData.TextAlignment |= FTools.Element.TextElement.Alignment.CenterH;
					else if (attrValue == "right")
						tbc.TextData.TextAlignment |= FTools.Element.TextElement.Alignment.Right;
				}

				attrValue = reader.GetAttribute("valign");
				if (attrValue != null)
				{
					attrValue = attrValue.Trim();
					if (attrValue == "top")
						tbc.TextData.TextAlignment |= FTools.Element.TextElement.Alignment.Top;
					else if (attrValue == "center")
						tbc.TextData.TextAlignment |= FTools.Element.TextElement.Alignment.CenterV;
					else if (attrValue == "bottom")
						tbc.TextData.TextAlignment |= FTools.Element.TextElement.Alignment.Bottom;
				}

				attrValue = reader.GetAttribute("auto-wrap");
				if (attrValue != null && attrValue.ToLower() == "true")
					tbc.TextData.WordWrap = true;

				attrValue = reader.GetAttribute("auto-size");
				if (attrValue != null && attrValue.ToLower() == "true")
					tbc.TextData.ClipText = true;

				attrValue = reader.GetAttribute("is-link");
				if (attrValue != null && attrValue.ToLower() == "true")
					tbc.TextData.IsLink = true;

				attrValue = reader.GetAttribute("background-image");
				if (attrValue != null)
				{
					if (!string.IsNullOrEmpty(attrValue))
					{
						tbc.TextData.LinkTarget = attrValue;
					}
				}

				// Margins are accepted only above -0.5, matching the "not set" convention used
				// during layout.
				double d = FTools.Tools.String2Double(reader.GetAttribute("margin-top"));
				if (d > -0.5) tbc.MarginTop = d;
				d = FTools.Tools.String2Double(reader.GetAttribute("margin-left"));
				if (d > -0.5) tbc.MarginLeft = d;
				d = FTools.Tools.String2Double(reader.GetAttribute("margin-right"));
				if(d > -0.5) tbc.MarginRight = d;
				d = FTools.Tools.String2Double(reader.GetAttribute("margin-bottom"));
				if (d > -0.5) tbc.MarginBottom = d;

				attrValue = reader.GetAttribute("content");
				if (attrValue != null) tbc.Content = attrValue;

				attrValue = reader.GetAttribute("var");
				if (attrValue != null) tbc.Variable = attrValue;

				attrValue = reader.GetAttribute("object-ids");
				if (attrValue != null)
				{
					if(!string.IsNullOrEmpty(attrValue))
					{
						tbc.TextData.DataField = attrValue;
					}
				}

				attrValue = reader.GetAttribute("content-info");
				if (attrValue != null)
				{
					if(!string.IsNullOrEmpty(attrValue))
					{
						tbc.TextData.DataSource = attrValue;
					}
				}

				// ReadString returns the element's text and moves the reader forward. The loop
				// then advances to the end element at the start depth.
				attrValue = reader.ReadString();
				if (attrValue != null)
					tbc.Text = attrValue;

				while (true)
				{
					if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
						return 0;
					if (!reader.Read()) return -1;
				}
			}
		}

		private int readSubTable(ref Cell cell, int column, int row, double height, int colspan, int rowspan, XmlReader reader)
		{
			// The sub-table is passed to _f6598_ before its contents are read, at the same point
			// readTextCell passes its cell. Its own columns, rows and styles are then read and its
			// widths computed.
			Table subTable = new Table(row, column, height);
			subTable.RowSpan = rowspan;
			subTable.ColumnSpan = colspan;
			_f6598_(subTable);
			int retVal = subTable.readTable(reader);
			if(retVal < 0) return retVal;

			// Widths come from the sub-table's own column list. Any error code from reading has
			// already returned above.
			retVal = subTable.computeColumnWidths();
			
			//create cell after having read in the values in a temporary
			//instance, since a 1x1 table causing a stack overflow
			//while trying to cast an uninitialized cell (cell pointer not
			//null in contrast to the standard constructor), e.g.
			//        <table type="table" version="1.2" width="400">
			//          <columns>
			//             <column width="r1"/>
			//          </columns>
			//          <rows>
			//             <row style="ok">
			//                 <cell colspan="1" rowspan="1">
			//                    <table width="400">
			//                    <columns>
			//                         <column width="400"/>
			//                     </columns>
			//                     </table>
			//                 </cell>
			//             </row>
			//           </rows>
			//        </table>
			cell = subTable;
            return retVal;
		}

		private int readCellBorders(XmlReader reader, Cell.CellProperties cellProps)
		{
			int retVal = 0;
			// Same loop as readBorders, but it fills only the four outer sides of one cell, held
			// in a temporary properties object.
			if (reader.IsEmptyElement) return retVal;	//no children nodes
			
            int depth=reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;
					
				if(reader.NodeType == XmlNodeType.Element)
				{
					if(reader.Name == "top")
					{
						retVal = readBorder(ref cellProps.TopBorder, reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "left")
					{
						retVal = readBorder(ref cellProps.LeftBorder, reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "bottom")
					{
						retVal = readBorder(ref cellProps.BottomBorder, reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "right")
					{
						retVal = readBorder(ref cellProps.RightBorder, reader);
						if (retVal != 0) return retVal;
					}
				}
				if (!reader.Read()) return -1;
			} //while(true)
		}

		private int readLinkCell(ref Cell cell, int column, int row, double height, int colspan, int rowspan, XmlReader reader)
		{
			int retVal = 0;

			string attrValue = reader.GetAttribute("type");
			// A trimmed "plug" type makes a Bridge link cell. Anything else, including a missing
			// type, makes a Cable link cell.
			cell = new LinkCell(attrValue != null && attrValue.Trim() == "plug" ? TerminalLink.Type.Bridge : TerminalLink.Type.Cable);
			cell.Row = row;
			cell.Column = column;
			cell.RowSpan = rowspan;
			cell.ColumnSpan = colspan;
			_f6598_(cell);
			cell.Height = height;

			if(reader.IsEmptyElement) return retVal;

			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;

				if (!reader.Read()) return -1;
			}
		}

		private int readContacts(XmlReader reader)
		{
			int retVal = 0;
			if (reader.IsEmptyElement) return retVal;	//no children nodes
			
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;
				
				if(reader.NodeType == XmlNodeType.Element)
				{
					if(reader.Name == "contact")
					{
						retVal = readContact(reader);
						if (retVal != 0) return retVal;
					}
				}
				if (!reader.Read()) return -1;
			} //while(true)
		}

		private int readContact(XmlReader reader)
		{
			int retVal = 0;

			// "make" and "break" map to their types. Any other value, or a missing one, means
			// Changeover.
			string type = reader.GetAttribute("type");

			string pin1 = reader.GetAttribute("pin1");
			// An empty attribute becomes a one-character string holding '\0', while a missing
			// attribute stays null. The writer skips only null values.
			if (pin1 == "") pin1 = "" + '\0';

			string pin2 = reader.GetAttribute("pin2");
			if (pin2 == "") pin2 = "" + '\0';

			string pin3 = reader.GetAttribute("pin3");
			if (pin3 == "") pin3 = "" + '\0';

			string link = reader.GetAttribute("link");
			if (link == "") link = "" + '\0';

			string refs = reader.GetAttribute("link-refs");

			Contact c = new Contact(
				type == "make" ? Contact.Type.Make :
				type == "break" ? Contact.Type.Break : Contact.Type.Changeover,
				pin1, pin2, pin3, link, refs);
			_f6617_(c);

			if (reader.IsEmptyElement) return retVal;	//no children nodes
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;

				if (!reader.Read()) return -1;
			} //while(true)
		}

		private int readCell(int row, ref int column, double height, Cell.RowProperties rowProps, XmlReader reader)
		{
			//set default parameters
			int colspan = 1, rowspan = 1;

			string attrValue = reader.GetAttribute("colspan");
			if (attrValue != null)
			{
				int v = FTools.Tools.String2Int(attrValue);
				if (v > 0) colspan = v;
			}

			attrValue = reader.GetAttribute("rowspan");
			if (attrValue != null)
			{
				int v = FTools.Tools.String2Int(attrValue);
				if (v > 0) rowspan = v;
			}

			//if no child nodes available, create empty table cell
			Cell cell = null;
			Cell.CellProperties cellProps = new Cell.CellProperties();

			if (!reader.IsEmptyElement)
			{
				int retVal, depth = reader.Depth;

				while (true)
				{
					if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
						break;
				
					if(reader.NodeType == XmlNodeType.Element)
					{
						if(reader.Name == "text")
						{
							retVal = readTextCell(ref cell, column, row, height, colspan, rowspan, reader);
						    if (retVal != 0) return retVal;
						}
						else if(reader.Name == "table")
						{
							retVal = readSubTable(ref cell, column, row, height, colspan, rowspan, reader);
						    if (retVal != 0) return retVal;
						}
						else if(reader.Name == "borders")
						{
							retVal = readCellBorders(reader, cellProps);
						    if (retVal != 0) return retVal;
						}
						else if(reader.Name == "link-cell")
						{
							retVal = readLinkCell(ref cell, column, row, height, colspan, rowspan, reader);
						    if (retVal != 0) return retVal;
						}
					}
					if (!reader.Read()) return -1;
				} //while(true)
			} //if(isEmptyElement)

			// Without a text, table or link-cell child, an empty text cell is made, so every cell
			// element fills one grid slot.
			if (cell == null)
			{
				//create empty table cell
				cell = new TextBoxCell(row, column);
				cell.RowSpan = rowspan;
				cell.ColumnSpan = colspan;
				_f6598_(cell);
				cell.Height = height;
			}

			//first set the per-cell options
			if (cellProps.TopBorder != null) cell.Properties.TopBorder = cellProps.TopBorder;
			if (cellProps.LeftBorder != null) cell.Properties.LeftBorder = cellProps.LeftBorder;
			if (cellProps.RightBorder != null) cell.Properties.RightBorder = cellProps.RightBorder;
			if (cellProps.BottomBorder != null) cell.Properties.BottomBorder = cellProps.BottomBorder;

			//set the row options at the first element, only
			if (column == 0)
				cell.RowSettings = rowProps;

			// column advances once per cell element regardless of colspan, so each row lists one
			// cell element per grid column, covered cells included.
			++column;
			return 0;
		}

		private int readRow(ref int row, XmlReader reader)
		{
			// A self-closing row element is rejected with -1.
			if (reader.IsEmptyElement) return -1;

			Cell.RowProperties rowProps = null;
			Style style = null;

			string attrValue = reader.GetAttribute("style");
			if (attrValue != null)
			{
				attrValue = attrValue.Trim();
				// The style is looked up on the root, so a styles section must come before the
				// table in the document. An unknown name adds no row settings.
				style = GetStyle(attrValue);
				if (style != null)
				{
					rowProps = new Cell.RowProperties();
					rowProps.RowStyle = style;
				}
			}

			attrValue = reader.GetAttribute("visible");
			if (attrValue != null)
			{
				attrValue = attrValue.Trim();
				if (attrValue == "false")
				{
					if (rowProps == null) rowProps = new Cell.RowProperties();
					rowProps.Visible = false;
				}
			}

			// For example, height "0" or a missing attribute leaves the 20 default, and "35" gives
			// 35.
			double height = m_defaultRowHeight;
			attrValue = reader.GetAttribute("height");
			if (attrValue != null)
			{
				double d = FTools.Tools.String2Double(attrValue);
				if (d > 0.001) height = d;
			}

			attrValue = reader.GetAttribute("template");
			if (attrValue != null)
			{
				if (rowProps == null) rowProps = new Cell.RowProperties();
				rowProps.Label = attrValue;
			}

			int retVal = 0;
			int column = 0;
			int depth = reader.Depth;
			
			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;
					
				if(reader.NodeType == XmlNodeType.Element)
				{
                  	if(reader.Name == "cell")
					{
						retVal = readCell(row, ref column, height, rowProps, reader);
						if (retVal != 0) return retVal;
					}
				}
				if (!reader.Read()) return 0;
			}
		}

		private int readRows(XmlReader reader)
		{
			int retVal = 0;
			if (reader.IsEmptyElement) return retVal;	//no children nodes

			// Cells are created with row 0 throughout. fixTable later assigns each cell's Row from
			// its position in the list.
			int row = 0;
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;
					
				if(reader.NodeType == XmlNodeType.Element)
				{
					if(reader.Name == "row")
					{
						retVal = readRow(ref row, reader);
						if (retVal != 0) return retVal;
						// The row count grows only after a row has been read without error.
						++m_rows;
					}
				}
				if (!reader.Read()) return -1;
			} //while(true)
		}

		private int readLink(XmlReader reader)
		{
			int retVal = 0;
			TerminalLink.Type type = TerminalLink.Type.Cable;

			int level = 0;
			string attrValue = reader.GetAttribute("type");
			if (attrValue != null && attrValue.Trim() == "plug") type = TerminalLink.Type.Bridge;

			attrValue = reader.GetAttribute("level");
			if (attrValue != null && attrValue.Trim() != "")
			{
				level = FTools.Tools.String2Int(attrValue);
				// A negative level becomes 1, and a missing or blank level stays 0.
				if (level < 0) level = 1;
			}

			Color c = Color.Black;
			attrValue = reader.GetAttribute("color");
			if (attrValue != null && attrValue.Trim() != "")
			{
				c = FTools.Tools.String2Color(attrValue);
			}

			attrValue = reader.GetAttribute("positions");
			if (attrValue != null)
			{
				// positions is split on the shared delimiters and parsed as integers. A link is
				// created only when at least one entry remains, and it is stored on the root
				// table.
				string[] positions = attrValue.Split(FTools.Tools.STRING_DELIMITERS, StringSplitOptions.RemoveEmptyEntries);
				List<int> porder = null;
				foreach (string column in positions)
				{
					if (porder == null) porder = new List<int>(positions.Length);
					porder.Add(FTools.Tools.String2Int(column));
				}
				if (porder != null)
				{
					TerminalLink link =
						type == TerminalLink.Type.Cable ? new TerminalLink(c, porder) :
						new TerminalLink(level, c, porder);
					GetLinkTable()._f6614_(link);
				}
			}

			if (reader.IsEmptyElement) return retVal;	//no children nodes
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;

				if (!reader.Read()) return -1;
			} //while(true)
		}

		private int readLinks(XmlReader reader)
		{
			int retVal = 0;
			if (reader.IsEmptyElement) return retVal;	//no children nodes
			
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;
				
				if(reader.NodeType == XmlNodeType.Element)
				{
					if(reader.Name == "link")
					{
						retVal = readLink(reader);
						if (retVal != 0) return retVal;
					}
				}
				if (!reader.Read()) return -1;
			} //while(true)
		}

		private int readStyle(XmlReader reader)
		{
			Style style = null;
			// A style without a name is skipped. A named style is registered before its attributes
			// are filled, and the same object is updated afterwards.
			string attrValue = reader.GetAttribute("name");
			if (attrValue != null)
			{
				attrValue = attrValue.Trim();
                style = new Style(attrValue);
				_f6613_(attrValue, style);

				attrValue = reader.GetAttribute("font");
				if (attrValue != null)
				{
					style.FontName = attrValue;
				}
				attrValue = reader.GetAttribute("height");
				if (attrValue != null)
				{
					style.FontHeight = FTools.Tools.String2Double(attrValue);
				}
				attrValue = reader.GetAttribute("style");
				if (attrValue != null)
				{
					style.FontStyle = FTools.Tools.String2FontStyle(attrValue);
				}
				attrValue = reader.GetAttribute("color");
				if (attrValue != null)
				{
					style.FontColor = FTools.Tools.String2Color(attrValue);
				}
				attrValue = reader.GetAttribute("margin-top");
				if (attrValue != null)
				{
					style.MarginTop = FTools.Tools.String2Double(attrValue);
				}
				attrValue = reader.GetAttribute("margin-left");
				if (attrValue != null)
				{
					style.MarginLeft = FTools.Tools.String2Double(attrValue);
				}
				attrValue = reader.GetAttribute("margin-right");
				if (attrValue != null)
				{
					style.MarginRight = FTools.Tools.String2Double(attrValue);
				}
				attrValue = reader.GetAttribute("margin-bottom");
				if (attrValue != null)
				{
					style.MarginBottom = FTools.Tools.String2Double(attrValue);
				}
				attrValue = reader.GetAttribute("line-space");
				if (attrValue != null)
				{
					style.LineSpace = FTools.Tools.String2Double(attrValue);
				}
				attrValue = reader.GetAttribute("cell-space");
				if (attrValue != null)
				{
					style.CellSpace = FTools.Tools.String2Double(attrValue);
				}
				attrValue = reader.GetAttribute("grid-color");
				if (attrValue != null)
				{
					style.GridColor = FTools.Tools.String2Color(attrValue);
				}
				attrValue = reader.GetAttribute("fill-color");
				if (attrValue != null)
				{
					style.FillColor = FTools.Tools.String2Color(attrValue);
				}
				
				attrValue = reader.GetAttribute("halign");
				if (attrValue != null)
				{
					attrValue = attrValue.Trim();
					if (attrValue == "left")
						style.Alignment |= FTools.Element.TextElement.Alignment.Left;
					else if (attrValue == "center")
						style.Alignment |= FTools.Element.TextElement.Alignment.CenterH;
					else if (attrValue == "right")
						style.Alignment |= FTools.Element.TextElement.Alignment.Right;
				}

				attrValue = reader.GetAttribute("valign");
				if (attrValue != null)
				{
					attrValue = attrValue.Trim();
					if (attrValue == "top")
						style.Alignment |= FTools.Element.TextElement.Alignment.Top;
					else if (attrValue == "center")
						style.Alignment |= FTools.Element.TextElement.Alignment.CenterV;
					else if (attrValue == "bottom")
						style.Alignment |= FTools.Element.TextElement.Alignment.Bottom;
				}

				attrValue = reader.GetAttribute("auto-wrap");
				if (attrValue != null && attrValue.ToLower() == "true")
					style.WordWrap = true;
			}

			if (reader.IsEmptyElement) return 0;

			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;

				if (!reader.Read()) return -1;
			} //while(true)
		}

		private int readStyles(XmlReader reader)
		{
			int retVal = 0;
			// Reads style children until the end of the styles section, at the depth where the
			// section started.
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;
				
				if(reader.NodeType == XmlNodeType.Element)
				{
                  	if(reader.Name == "style")
					{
						retVal = readStyle(reader);
						if (retVal != 0) return retVal;
					}
				}
				if (!reader.Read()) return -1;
			}
		}

		
		private int readTable(XmlReader reader)
		{
			int retVal = 0;
			// The style name is resolved through the root's styles, so those must already have
			// been read.
			string attrValue = reader.GetAttribute("style");
			if (attrValue != null)
			{
				attrValue = attrValue.Trim();
				CellStyle = GetStyle(attrValue);
			}

			attrValue = reader.GetAttribute("id");
			if (attrValue != null)
				m_id = attrValue;

			attrValue = reader.GetAttribute("type");
			if (attrValue != null && attrValue == "full-contact-image")
				m_type = _f65fe_._e21d_;

			attrValue = reader.GetAttribute("width");
			if (attrValue != null)
			{
				double w = FTools.Tools.String2Double(attrValue);
				// A width that parses as NaN leaves the current width in place.
				if(!double.IsNaN(w))
					m_width = w;
			}

			attrValue = reader.GetAttribute("exp-scale-x");
			if (attrValue != null)
			{
				double w = FTools.Tools.String2Double(attrValue);
				if (!double.IsNaN(w))
					RelWidth = w;
			}

			attrValue = reader.GetAttribute("exp-scale-y");
			if (attrValue != null)
			{
				double w = FTools.Tools.String2Double(attrValue);
				if (!double.IsNaN(w))
					RelHeight = w;
			}

			attrValue = reader.GetAttribute("line-space");
			if (attrValue != null)
			{
				double w = FTools.Tools.String2Double(attrValue);
				OffsetY = w;
			}

			attrValue = reader.GetAttribute("cell-space");
			if (attrValue != null)
			{
				double w = FTools.Tools.String2Double(attrValue);
				OffsetX = w;
			}

			// Child sections may come in any order. Column widths are computed by the caller after
			// this returns, so columns must have been read by then.
			int depth = reader.Depth;

			while (true)
			{
				if(reader.NodeType == XmlNodeType.EndElement && depth == reader.Depth)
					return 0;

				if(reader.NodeType == XmlNodeType.Element)
				{
					if(reader.Name == "borders")
					{
						retVal = readBorders(reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "columns")
					{
						retVal = readColumns(reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "rows")
					{
						retVal = readRows(reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "links")
					{
						retVal = readLinks(reader);
						if (retVal != 0) return retVal;
					}
					else if(reader.Name == "contacts")
					{
						retVal = readContacts(reader);
						if (retVal != 0) return retVal;
					}
				}
				if (!reader.Read()) return -1;
			}	//while(true)
		}


		/// <summary>
		/// Turns the width strings into absolute widths. For example, "100", "r1" and "r2" with
		/// width 400 give fixed 100 and 3 relative shares; 300 divided by 3 is 100, so the widths
		/// are 100, 100 and 200.
		/// </summary>
		private int computeColumnWidths()
		{
			double fixedWidth = 0;			//width of cells with absolute widths
			double relSumWidth = 0;			//sum of relative widths (1r+2r+...)
			double[] relWidths = new double[m_columns];

			int col = 0;
			foreach (string spos in m_columnWidths)
			{
				// An empty entry counts as one relative share.
				string sposTrim = spos.Trim();
				if (sposTrim != null && sposTrim.Length > 0)
				{
					double rw;
					if(sposTrim[0] == 'r' || sposTrim[0] == 'R')
					{
						rw = FTools.Tools.String2Double(sposTrim.Substring(1));
						// A share of 0.01 or less, or one that does not parse as positive, becomes
						// 1.
						rw = (rw > 0.01 ? rw : 1);
						// A negative entry marks a relative column until its absolute width is
						// known.
						relWidths[col] = -rw;	//relative widths by negative value, in idx...
						relSumWidth += rw;
					}
					else
					{
						rw = FTools.Tools.String2Double(sposTrim);
						// An absolute width of 0.1 or less is treated as one relative share.
						if (rw > 0.1)
						{
							fixedWidth += rw;
							relWidths[col] = rw;
						}
						else
						{
							//undefined absolute width is treated
							//as relative width of 1
							++relSumWidth;
							relWidths[col] = -1;
						}
					}
				}
				else
				{
					++relSumWidth;
					relWidths[col] = -1;
				}

				++col;
			}

			//set relative widths
			if (relSumWidth > 0.001)
			{
				//clipping
				if (m_width < fixedWidth + 20) m_width = fixedWidth + 20;

				double relArea = m_width - fixedWidth;
				double relColWidth = relArea / relSumWidth;
				for (col = 0; col < m_columns; ++col)
				{
					if (relWidths[col] < 0)
						relWidths[col] = -relWidths[col] * relColWidth;	//re-adjust to absolute widths
				}
			}
			else
			{
				// With only absolute columns, the table width becomes their sum. For example, 100
				// and 150 give 250.
				m_width = fixedWidth;
			}

			//set in real world
			for (col = 0; col < m_columns; ++col)
			{
                // relWidths has m_columns entries, and readColumn keeps that count equal to the
                // number of width strings.
                setColumnWidth(col, relWidths[col]);
			}
			return 0;
		}

		/// <summary>
		/// Reads a table file, used internally by ReadFrom(Stream).
		/// </summary>
		/// <param name="reader">Active XML reader object</param>
		/// <returns>0 on OK</returns>
		private int readDocument(XmlReader reader)
		{
			int retVal = 0;
					
			// Only the first table element is read. Elements before it are scanned in document
			// order.
			while(!reader.EOF)
			{
				if(reader.MoveToContent() != XmlNodeType.Element)
				{
					reader.Read();
					continue;
				}
				else if (reader.Name == "section")
				{
					string attrValue = reader.GetAttribute("type");
					// A section of another type is entered with a single Read, so its children are
					// scanned too. That is how a table inside a tables section is found.
					if (attrValue == null || attrValue.Trim() != "styles")
					{
						reader.Read();
						continue;
					}

					retVal = readStyles(reader);
					if (retVal != 0) return retVal;
					continue;
				}
				else if(reader.Name == "table")
				{
					retVal = readTable(reader);
					if (retVal != 0) return retVal;
					// Returns right after the first table, so later elements are not read.
					retVal = computeColumnWidths();
					return retVal;
				}
				reader.Read();
			}

			return 0;
		}

		/// <summary>
		/// Reads a table from an XML stream
		/// </summary>
		/// <param name="stream">Data source</param>
		/// <returns>A valid table object or null on error</returns>
		public static Table ReadFrom(Stream stream)
		{
			// The private constructor supplies the default width of 200 for files without one.
			Table table = new Table();

			XmlReader reader = null;
			try
			{
				reader = XmlReader.Create(stream);

				// Any exception while reading, or a nonzero return code from readDocument, yields null.
				if (table.readDocument(reader) != 0) return null;
				// Layout runs first, then expandContacts, which may add rows and finally rebuilds
				// renderings.
				table.fixTable(false);
				table.expandContacts();
			}
			catch
			{
				table = null;
			}
			finally
			{
				if (reader != null) reader.Close();
			}

			return table;
		}
		#endregion

		#region XML output methods

		private void writeBorder(XmlWriter writer, Border border, string pos)
		{
			// A null border writes nothing, and a Black line color is not written.
			if (border != null)
			{
				writer.WriteStartElement(pos);
                  	if(border.LineColor != Color.Black)
                  	{
                    	writer.WriteAttributeString("color", FTools.Tools.Color2String(border.LineColor));
                 	}
				writer.WriteEndElement();
			}
		}

		private void writeStyle(XmlWriter writer, Style style)
		{
			// Values at or below -0.5, Transparent colors and a zero font style are left out, so
			// reading the file back leaves them unset.
			writer.WriteStartElement("style");
				writer.WriteAttributeString("name", style.Name);
				if (style.FontName != null)
				{
                    	writer.WriteAttributeString("font", style.FontName);
				}
				if(style.FontHeight > -0.5)
				{
					writer.WriteAttributeString("height", FTools.Tools.Double2String(style.FontHeight));
				}
				if((uint) style.FontStyle != 0)
				{
					writer.WriteAttributeString("style",
                                 FTools.Tools.FontStyle2String(style.FontStyle));
				}
				if(style.FontColor != Color.Transparent)
				{
                    writer.WriteAttributeString("color",
                        FTools.Tools.Color2String(style.FontColor));
				}
				if(style.MarginTop > -0.5)
				{
					writer.WriteAttributeString("margin-top", FTools.Tools.Double2String(style.MarginTop));
				}
				if(style.MarginLeft > -0.5)
				{
					writer.WriteAttributeString("margin-left", FTools.Tools.Double2String(style.MarginLeft));
				}
				if(style.MarginRight > -0.5)
				{
					writer.WriteAttributeString("margin-right", FTools.Tools.Double2String(style.MarginRight));
				}
				if(style.MarginBottom > -0.5)
				{
					writer.WriteAttributeString("margin-bottom", FTools.Tools.Double2String(style.MarginBottom));
				}
				if(style.LineSpace > -0.5)
				{
					writer.WriteAttributeString("line-space", FTools.Tools.Double2String(style.LineSpace));
				}
				if(style.CellSpace > -0.5)
				{
					writer.WriteAttributeString("cell-space", FTools.Tools.Double2String(style.CellSpace));
				}
                	if(style.GridColor != Color.Transparent)
				{
                    writer.WriteAttributeString("grid-color",
                        FTools.Tools.Color2String(style.GridColor));
				}
                	if(style.FillColor != Color.Transparent)
				{
                    writer.WriteAttributeString("fill-color",
                        FTools.Tools.Color2String(style.FillColor));
				}
				if ((style.Alignment & FTools.Element.TextElement.Alignment.Left) != 0)
					writer.WriteAttributeString("halign", "left");
				if ((style.Alignment & FTools.Element.TextElement.Alignment.CenterH) != 0)
					writer.WriteAttributeString("halign", "center");
				if ((style.Alignment & FTools.Element.TextElement.Alignment.Right) != 0)
					writer.WriteAttributeString("halign", "right");
				
				if ((style.Alignment & FTools.Element.TextElement.Alignment.Top) != 0)
					writer.WriteAttributeString("valign", "top");
				if ((style.Alignment & FTools.Element.TextElement.Alignment.CenterV) != 0)
					writer.WriteAttributeString("valign", "center");
				if ((style.Alignment & FTools.Element.TextElement.Alignment.Bottom) != 0)
					writer.WriteAttributeString("valign", "bottom");

				if (style.WordWrap)
					writer.WriteAttributeString("auto-wrap", "true");

			writer.WriteEndElement();
		}
		
		private void writeStyles(XmlWriter writer)
		{
			writer.WriteStartElement("section");
				writer.WriteAttributeString("type", "styles");

				// Hashtable enumeration order is unspecified, so styles may appear in any order in
				// the file.
				foreach (DictionaryEntry entry in m_styles)
				{
					writeStyle(writer, (Style) entry.Value);
				}
			writer.WriteEndElement();
		}

		private void writeLink(XmlWriter writer, TerminalLink link)
		{
			writer.WriteStartElement("link");
			if(link.LinkType == TerminalLink.Type.Cable)
			{
				writer.WriteAttributeString("type", "cable");
			}
			else
			{
				writer.WriteAttributeString("type", "plug");
				// Only plug links carry a level.
				writer.WriteAttributeString("level", link.Level.ToString());
			}

			// Terminals are joined with ";". For example, 1, 3 and 4 give "1;3;4". No attribute is
			// written when there are none.
			string pos = null;
			foreach (int p in link.Terminals)
			{
				if (pos == null) pos = "" + p;
				else pos += (";" + p);
			}
			if (pos != null) writer.WriteAttributeString("positions", pos);

			writer.WriteEndElement();
		}

		private void writeLinks(XmlWriter writer)
		{
			writer.WriteStartElement("links");
			foreach (TerminalLink link in m_links)
			{
				writeLink(writer, link);
			}
			writer.WriteEndElement();
		}

		private void writeContact(XmlWriter writer, Contact contact)
		{
			writer.WriteStartElement("contact");
			writer.WriteAttributeString("type",
				contact.ContactType == Contact.Type.Break ? "break" : contact.ContactType == Contact.Type.Make ? "make" : "changeover");
			// Null labels are skipped. readContact turns an empty attribute into a '\0' string, so
			// such labels are written back.
			if (contact.Label1 != null) writer.WriteAttributeString("pin1", contact.Label1);
			if (contact.Label2 != null) writer.WriteAttributeString("pin2", contact.Label2);
			if (contact.Label3 != null) writer.WriteAttributeString("pin3", contact.Label3);
			if (contact.Link != null) writer.WriteAttributeString("link", contact.Link);
			if (contact.LinkReferences != null) writer.WriteAttributeString("link-refs", contact.LinkReferences);

			writer.WriteEndElement();
		}

		private void writeContacts(XmlWriter writer)
		{
			writer.WriteStartElement("contacts");
			foreach (Contact contact in m_contacts)
			{
				writeContact(writer, contact);
			}
			writer.WriteEndElement();
		}

		public int _f66a7_(XmlWriter writer, string id, string parent, double width)
		{
			// The root wraps its output in a fluidtools element with the styles section and a
			// tables section. Nested tables are written inside their cell element with a null id,
			// a null parent and width -1, so no width attribute is written for them.
			bool isroot = ParentTable == null;

			//if root table, create enclosing element
			if(isroot)
			{
				writer.WriteStartElement("fluidtools");
				if (m_styles != null && m_styles.Count > 0) writeStyles(writer);
				writer.WriteStartElement("section");
				writer.WriteAttributeString("type", "tables");
			}

			writer.WriteStartElement("table");
			if (m_type == _f65fe_._e21d_)
			{
				writer.WriteAttributeString("type", "full-contact-image");
			}
			if(LocalStyle != null && LocalStyle.Name != null)
			{
				writer.WriteAttributeString("style", LocalStyle.Name);
			}
			if(id != null)
			{
				writer.WriteAttributeString("id", id);
			}
			if(parent != null)
			{
				writer.WriteAttributeString("parent", parent);
			}
			if(width > 0)
			{
				writer.WriteAttributeString("width", FTools.Tools.Double2String(width));
			}

			if (m_links != null)
			{
				writeLinks(writer);
			}

			if (m_contacts != null)
			{
				writeContacts(writer);
			}

			if (Properties.TopBorder != null || Properties.LeftBorder != null || Properties.RightBorder != null || Properties.BottomBorder != null ||
				m_insideVertical != null || m_insideHorizontal != null)
			{
				writer.WriteStartElement("borders");
					writeBorder(writer, Properties.TopBorder, "top");
					writeBorder(writer, Properties.LeftBorder, "left");
					writeBorder(writer, Properties.BottomBorder, "bottom");
					writeBorder(writer, Properties.RightBorder, "right");
					writeBorder(writer, m_insideVertical, "inside-vertical");
					writeBorder(writer, m_insideHorizontal, "inside-horizontal");
				writer.WriteEndElement();
			}
			writer.WriteStartElement("columns");

			for (int column = 0; column < Columns; ++column)
			{
				writer.WriteStartElement("column");
					// Widths are written as absolute numbers, so reading the file back produces
					// absolute columns.
					writer.WriteAttributeString("width", FTools.Tools.Double2String(GetColumnWidth(column)));
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			writer.WriteStartElement("rows");
			
			for (int row = 0; row < Rows; ++row)
			{
				string template = _f6619_(row);
				Style style = GetRowStyle(row);
				Cell.RowProperties rowProps = GetRowProperties(row);

				writer.WriteStartElement("row");
					if(style != null)
					{
						writer.WriteAttributeString("style", style.Name);
					}
					// The stored height, as GetRowHeight gives 0 for a hidden row.
					writer.WriteAttributeString("height", FTools.Tools.Double2String(m_succs[row * m_columns].m_height));
					if (template != null)
					{
						writer.WriteAttributeString("template", template);
					}
					if (rowProps != null && !rowProps.Visible)
						writer.WriteAttributeString("visible", "false");

					for (int column = 0; column < Columns; ++column)
					{
						writer.WriteStartElement("cell");
							Cell cell = GetCell(row, column);
							// Spans of 1 are omitted. Covered cells write span 0.
							if (cell.ColumnSpan != 1)
								writer.WriteAttributeString("colspan", cell.ColumnSpan.ToString());
							if (cell.RowSpan != 1)
								writer.WriteAttributeString("rowspan", cell.RowSpan.ToString());
							
							if (cell is Table)
							{
								((Table) cell)._f66a7_(writer, null, null, -1);
							}
							else if (cell is TextBoxCell)
							{
								TextBoxCell tb = (TextBoxCell) cell;

								//output border, if it exists
								Cell.CellProperties cprops = tb.Properties;
								if (cprops.TopBorder != null || cprops.LeftBorder != null || cprops.RightBorder != null || cprops.BottomBorder != null)
								{
									writer.WriteStartElement("borders");
										writeBorder(writer, cprops.TopBorder, "top");
										writeBorder(writer, cprops.LeftBorder, "left");
										writeBorder(writer, cprops.BottomBorder, "bottom");
										writeBorder(writer, cprops.RightBorder, "right");
									writer.WriteEndElement();
								}

								writer.WriteStartElement("text");

								if(tb.FontName != null)
								{
                                    	writer.WriteAttributeString("font", tb.FontName);
								}
								if(tb.FontHeight > -0.5)
								{
									writer.WriteAttributeString("height", FTools.Tools.Double2String(tb.FontHeight));
								}
								if((uint) tb.FontStyle != 0)
								{
									writer.WriteAttributeString("style",
                                                 FTools.Tools.FontStyle2String(tb.FontStyle));
								}
							if(tb.FontColor != Color.Transparent)
							{
                                    writer.WriteAttributeString("color",
                                        FTools.Tools.Color2String(tb.FontColor));
							}
							if(tb.FillColor != Color.Transparent)
							{
                                    writer.WriteAttributeString("fill-color",
                                        FTools.Tools.Color2String(tb.FillColor));
							}
								if(tb.Content != null && tb.Content != "")
								{
									writer.WriteAttributeString("content", tb.Content);
								}
								if(tb.Variable != null && tb.Variable != "")
								{
									writer.WriteAttributeString("var", tb.Variable);
								}
							// For each axis, only the first matching bit is written, checked left,
							// center, right and top, center, bottom.
							FTools.Element.TextElement.Alignment ta = tb.Alignment;
							if ((ta & FTools.Element.TextElement.Alignment.Left) != 0)
								writer.WriteAttributeString("halign", "left");
							else if ((ta & FTools.Element.TextElement.Alignment.CenterH) != 0)
								writer.WriteAttributeString("halign", "center");
							else if ((ta & FTools.Element.TextElement.Alignment.Right) != 0)
								writer.WriteAttributeString("halign", "right");

							if ((ta & FTools.Element.TextElement.Alignment.Top) != 0)
								writer.WriteAttributeString("valign", "top");
							else if ((ta & FTools.Element.TextElement.Alignment.CenterV) != 0)
								writer.WriteAttributeString("valign", "center");
							else if ((ta & FTools.Element.TextElement.Alignment.Bottom) != 0)
								writer.WriteAttributeString("valign", "bottom");

							if (tb.WordWrap)
								writer.WriteAttributeString("auto-wrap", "true");
							if (tb.ClipText)
								writer.WriteAttributeString("auto-size", "true");
							if (tb.IsLink)
								writer.WriteAttributeString("is-link", "true");

							if(tb.MarginTop > -0.5)
							{
								writer.WriteAttributeString("margin-top", FTools.Tools.Double2String(tb.MarginTop));
							}
							if(tb.MarginLeft > -0.5)
							{
								writer.WriteAttributeString("margin-left", FTools.Tools.Double2String(tb.MarginLeft));
							}
							if(tb.MarginRight > -0.5)
							{
								writer.WriteAttributeString("margin-right", FTools.Tools.Double2String(tb.MarginRight));
							}
							if(tb.MarginBottom > -0.5)
							{
								writer.WriteAttributeString("margin-bottom", FTools.Tools.Double2String(tb.MarginBottom));
							}
							if (tb.LinkTarget != null)
							{
								writer.WriteAttributeString("background-image", tb.LinkTarget);
							}
								// The text is written as element content, which readTextCell reads
								// back with ReadString.
								writer.WriteValue(tb.Text);

							writer.WriteEndElement();
							}
							else if (cell is LinkCell)
							{
								writer.WriteStartElement("link-cell");
								writer.WriteAttributeString("type",
									((LinkCell) cell).Type == TerminalLink.Type.Cable ? "cable" : "plug");
								writer.WriteEndElement();
							}
							else if (cell is ConnectorDescriptionCell)
							{
								Contact specs = ((ConnectorDescriptionCell) cell).Contact;
								writer.WriteStartElement("contact");
									// The contact type is the lowercased enum name.
									writer.WriteAttributeString("type", specs.ContactType.ToString().ToLower());
									if (specs.Label1 != null && specs.Label1 != "")
										writer.WriteAttributeString("pin1", specs.Label1);
									if (specs.Label2 != null && specs.Label2 != "")
										writer.WriteAttributeString("pin2", specs.Label2);
									if (specs.Label3 != null && specs.Label3 != "")
										writer.WriteAttributeString("pin3", specs.Label3);

									if (specs.LinkReferences != null && specs.LinkReferences != "")
										writer.WriteAttributeString("link-refs", specs.LinkReferences);
								writer.WriteEndElement();
							}
						writer.WriteEndElement();
					}
				writer.WriteEndElement();
			}

			// Closes the rows and table elements. A root table also closes its section and
			// fluidtools elements.
			writer.WriteEndElement();
			writer.WriteEndElement();
			if(isroot)
			{
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			return 0;
		}

		public int _f66a7_(Stream stream)
		{
			int result = 0;
			XmlWriter writer = null;
			try
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.CheckCharacters = false;
				// With CloseOutput set, closing the writer also closes the stream. Any exception
				// makes the result -1.
				settings.CloseOutput = true;
				writer = XmlWriter.Create(stream, settings);

				result = _f66a7_(writer, null, null, Width);

				writer.Close();
			}
			catch { result = -1; }
			finally
			{
				if (writer != null) writer.Close();
			}

			return result;
		}

		private static void writeSymbolStart(XmlWriter writer, double width, double height,
			string symbolIdent)
		{
			// Leaves the symbol element open so that layer elements can be written inside it.
			// writeSymbolEnd closes it.
			writer.WriteStartElement("symbol");
			writer.WriteAttributeString("ident", symbolIdent);
			writer.WriteAttributeString("width", FTools.Tools.Double2String(width));
			writer.WriteAttributeString("height", FTools.Tools.Double2String(height));
		}

		private static void writeSymbolEnd(XmlWriter writer)
		{
			writer.WriteEndElement();
		}

		private static void writeLayerPrimitives(XmlWriter writer, FTools.Element obj,
			double offsetX, double offsetY, ref int layer, ref int nextLayer, ref int layerMax)
		{
			// Offsets accumulate down the element tree. Child elements are visited before this
			// element's own primitives.
			offsetX += obj.X;
			offsetY += obj.Y;

			foreach (FTools.Element sub in obj._f658c_)
				writeLayerPrimitives(writer, sub, offsetX, offsetY, ref layer, ref nextLayer, ref layerMax);

			foreach (FTools.Element.BaseElement primitive in obj._f658d_)
			{
				if(!(primitive is FTools.Element.TextElement))
                {
					// The primitive's Margin value is used as its layer number. Primitives on the
					// current layer are written now. For the others, the largest number is
					// recorded in layerMax and the smallest number above the current layer in
					// nextLayer. Text primitives are skipped here because they are written as
					// separate symbols.
					if (layer == primitive.Margin)
					{
						primitive._f6591_(writer, offsetX, offsetY);
					}
					else
					{
						if (primitive.Margin > layerMax) layerMax = primitive.Margin;
						if (primitive.Margin > layer && primitive.Margin < nextLayer) nextLayer = primitive.Margin;
					}
				}
			}
		}

		private static void writeTextSymbols(XmlWriter writer, FTools.Element obj, ref int symbolNo,
			bool outputEmptyText = false)
		{
			// Traversal order and the empty-text rule match writeTextBoxes, so symbol number N
			// here matches the symbol-ref "symN" written there.
			foreach (FTools.Element sub in obj._f658c_)
				writeTextSymbols(writer, sub, ref symbolNo, outputEmptyText);

			foreach (FTools.Element.BaseElement primitive in obj._f658d_)
			{
				if (primitive is FTools.Element.TextElement)
				{
					FTools.Element.TextElement textitem = (FTools.Element.TextElement) primitive;
					if (!outputEmptyText && (textitem.Text == null || textitem.Text.Trim() == "")) continue;

					// Each text gets its own symbol, sized to the element that owns the text.
					writeSymbolStart(writer, obj.Width, obj.Height, "sym" + (symbolNo++));
					{
						writer.WriteStartElement("symbol-layer");
						primitive._f6591_(writer, 0, 0);
						writer.WriteEndElement();
					}
					writeSymbolEnd(writer);
				}
			}
		}

		private static void writeTextBoxes(XmlWriter writer, FTools.Element obj,
			double offsetX, double offsetY, ref int objectNo, ref int symbolNo, bool outputEmptyText = false)
		{
			offsetX += obj.X;
			offsetY += obj.Y;

			// Same traversal as writeTextSymbols. Each non-empty text becomes a text box at its
			// absolute position, built from the summed offsets plus the text's own X and Y.
			foreach (FTools.Element sub in obj._f658c_)
				writeTextBoxes(writer, sub, offsetX, offsetY, ref objectNo, ref symbolNo, outputEmptyText);

			foreach (FTools.Element.BaseElement primitive in obj._f658d_)
			{
				if (primitive is FTools.Element.TextElement)
				{
					FTools.Element.TextElement textitem = (FTools.Element.TextElement) primitive;
					if (!outputEmptyText && (textitem.Text == null || textitem.Text.Trim() == "")) continue;

					writer.WriteStartElement("text-box");
					writer.WriteAttributeString("ident", "O" + (objectNo++));
					writer.WriteAttributeString("x1", FTools.Tools.Double2String(offsetX + textitem.X));
					writer.WriteAttributeString("y1", FTools.Tools.Double2String(offsetY + textitem.Y));
					writer.WriteAttributeString("width", FTools.Tools.Double2String(textitem.Width));
					writer.WriteAttributeString("height", FTools.Tools.Double2String(textitem.Height));
					writer.WriteAttributeString("symbol-ref", "sym" + (symbolNo++));
					writer.WriteAttributeString("auto-size", textitem.ClipText ? "true" : "false");
					writer.WriteAttributeString("is-link", textitem.IsLink ? "true" : "false");
					if (textitem.WordWrap)
						writer.WriteAttributeString("auto-wrap", "true");
					if (textitem.LinkTarget != null)
						writer.WriteAttributeString("bg-image", textitem.LinkTarget);
					writer.WriteAttributeString("parts-list", "false");
					if (textitem.Format != null && textitem.Format != "")
						writer.WriteAttributeString("link-refs", textitem.Format);

					// A user-data element is written only when the text has a data field or a data
					// source.
					if (!string.IsNullOrEmpty(textitem.DataField) || !string.IsNullOrEmpty(textitem.DataSource))
					{
						writer.WriteStartElement("user-data");
						if (!string.IsNullOrEmpty(textitem.DataField))
						{
							writer.WriteStartElement("attribute");
							writer.WriteAttributeString("name", "link-refs");
							writer.WriteAttributeString("value", textitem.DataField);
							writer.WriteEndElement();
						}
						if (!string.IsNullOrEmpty(textitem.DataSource))
						{
							writer.WriteStartElement("attribute");
							writer.WriteAttributeString("name", "content-info");
							writer.WriteAttributeString("value", textitem.DataSource);
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Output a table as XML file.
		/// </summary>
		/// <returns>0 on success, -1 on error.</returns>
		public int WriteTo(Stream stream, bool outputEmptyText = false)
		{
			int ret = 0;
			XmlWriter writer = null;
			double oldX = X, oldY = Y;
			try
			{
				// Selection is cleared and renderings are rebuilt, so the exported primitives
				// reflect the current layout.
				UnselectAll();
				UpdateRenderings();

				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.CheckCharacters = false;
				writer = XmlWriter.Create(stream, settings);

				writer.WriteStartElement("fluidtools");
				writer.WriteAttributeString("creator", "FluidTools-Table-Module");
				writer.WriteStartElement("section");
				writer.WriteAttributeString("type", "symbol-graphics");

				//first, calculate symbols from root, start with zero offset
				// The root is moved temporarily to (0,0) so that its own X and Y do not shift the
				// accumulated offsets. The position is restored after the writer is closed, or on an error.
				X = Y = 0;

				writeSymbolStart(writer, Width, Height, "sym0");

				int nextLayer = int.MaxValue;
				int currLayer = 1, layerMax = 1;

				// Writes one layer element per layer number, starting at 1. For example, with
				// Margin values 1, 2 and 5, the passes write layers 1, 2 and 5, and the loop stops
				// once currLayer reaches layerMax. If every value is 1 or less, one pass is made.
				for (;;)
				{
					nextLayer = int.MaxValue;
					writer.WriteStartElement("symbol-layer");
					writer.WriteAttributeString("ident", "l" + currLayer);
						// Graphics are centred: the root starts at minus half its width and
						// height. Text boxes start at 0 instead.
						writeLayerPrimitives(writer, this, -Width / 2, -Height / 2, ref currLayer, ref nextLayer, ref layerMax);
					writer.WriteEndElement();
	
					if(currLayer == layerMax) break;
					currLayer = nextLayer;
				}

				writeSymbolEnd(writer);
			
				// sym0 is the table graphics, so text symbols are numbered from 1.
				int symbolno = 1;
				writeTextSymbols(writer, this, ref symbolno, outputEmptyText);
				
				writer.WriteEndElement();
				writer.WriteStartElement("section");
				writer.WriteAttributeString("type", "circuit-objects");
				writer.WriteStartElement("macro");
				writer.WriteAttributeString("ident", "O1");
				writer.WriteAttributeString("x1", "0");
				writer.WriteAttributeString("y1", "0");
				writer.WriteAttributeString("width", FTools.Tools.Double2String(Width));
				writer.WriteAttributeString("height", FTools.Tools.Double2String(Height));

				//first draw table graphics
				writer.WriteStartElement("component");
				writer.WriteAttributeString("ident", "O2");
				writer.WriteAttributeString("x1", "0");
				writer.WriteAttributeString("y1", "0");
				writer.WriteAttributeString("width", FTools.Tools.Double2String(Width));
				writer.WriteAttributeString("height", FTools.Tools.Double2String(Height));
				writer.WriteAttributeString("symbol-ref", "sym0");
				writer.WriteEndElement();

				//draw text boxes next
				int currobjno = 3;
				// Restarting at 1 makes each text box reference the symbol that writeTextSymbols
				// wrote for the same text.
				symbolno = 1;
				writeTextBoxes(writer, this, 0, 0, ref currobjno, ref symbolno, outputEmptyText);

				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();

				// The writer is closed before the root's position is restored. On an error, the
				// catch restores the position instead.
				writer.Close();

				X = oldX; Y = oldY;
			}
			catch
			{
				ret = -1;
				X = oldX; Y = oldY;
			}
			finally
			{
				if (writer != null) writer.Close();
			}

			return ret;
		}
		#endregion

	}
}
