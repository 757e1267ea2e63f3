/*
 * Keeps a two-dimensional grid of cells and supports copying, merging, splitting, restyling,
 * divider dragging and XML save and load for it. Cells live in a dictionary keyed by Position, and
 * a second dictionary maps each cell instance back to its position. A merged cell is stored once
 * at its top-left origin, and every other position it covers holds a SubCell whose Parent is that
 * origin. Row and column collections carry sizes and visibility, and named CellStyles sit in a
 * dictionary in which one name marks the table-wide style. Most public members catch exceptions,
 * write them to Trace and return false, null or an empty value instead of throwing.
 */
namespace ValdeVan.FluidTools.Table.Base
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;

	using System.Xml.Linq;
	using System.Xml;
	using System.Text.RegularExpressions;
	using ValdeVan.FluidTools;

	using System.Collections;
	using System.Diagnostics;
	using ValdeVan.Common.Extensions;
	using System.Linq;
	using ValdeVan.Common;

	/// <summary>
	///	Main table class
	///	
	/// A table cell will always be a CellBase. Where the Cell object is placed in the 
	/// row & column list defines the cell's postion.  Therefore File Insert/Delete Row or Column will insert/Delete
	/// either a row or column in both the table and the list this will keep everything in check
	/// </summary>
	public class Table2D : IDisposable, IVisitableByTableVisitor
	{
		/// <summary>
		/// Set in the constructor with the requested column count; the Columns getter builds an
		/// empty collection only if this is still null.
		/// </summary>
		private ColumnCollection m_Columns;
		private RowCollection m_Rows;
		private readonly CellReader m_CellReader;
		/// <summary>
		/// Backing field for Ident; the getter turns null into an empty string and stores it, so
		/// readers never see null.
		/// </summary>
		private string m_Ident;

		/// <summary>
		/// Identifies this table in a circuit.
		/// </summary>
		public string Ident { 
			get
			{
				return m_Ident ?? (m_Ident = "");
			}
			set
			{
				m_Ident = value;
			}
		}

		/// <summary>
		/// Name of this table.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Total width of all columns.
		/// </summary>
		public double TotalWidth
		{
			// Width and height are not cached here; each read asks the collections, so hiding or
			// resizing columns or rows shows up at once.
			get => Columns.SumOfWidths;
		}

		/// <summary>
		/// Total height of all rows.
		/// </summary>
		public double TotalHeight
		{
			get => Rows.Height;
		}

		/// <summary>
		/// Collection of all columns of this table.
		/// </summary>
		public ColumnCollection Columns
		{
			get
			{
				// Fallback that builds an empty collection with the stored column properties
				// implementation and zero columns when none exists yet.
				return m_Columns ?? (m_Columns = new ColumnCollection(this, m_ColumnPropertiesImplementation, 0));
			}
		}

		/// <summary>
		/// Collection of all rows of this table.
		/// </summary>
		public RowCollection Rows
		{
			get
			{
				return m_Rows ?? (m_Rows = new RowCollection(this, m_RowPropertiesImplementation, 0));
			}
		}

		/// <summary>
		/// Current selection. Uses positions relative to cells merge origin cell.
		/// </summary>
		public Selection Selection { get; private set; }

		/// <summary>
		/// Position-to-cell map. A position with no entry is still valid and gets a TextCell the
		/// first time GetMainCell asks for it. Entries can sit outside the current row and column
		/// bounds, which is why the enumerators below test IsValidPosition and
		/// RemoveNonAccessibleCells exists.
		/// </summary>
		private Dictionary<Position, CellBase> m_Cells = new Dictionary<Position, CellBase>();
		/// <summary>
		/// Reverse map from cell instance to position, used by GetCellPosition; AssignCellToArray
		/// is the one place that writes both maps together.
		/// </summary>
		private Dictionary<CellBase, Position> m_CellPositionsHash = new Dictionary<CellBase, Position>();
		private readonly IColumnProperties m_ColumnPropertiesImplementation;
		private readonly IRowProperties m_RowPropertiesImplementation;


		/// <summary>
		/// Holds image data for background images marked IsResource; it is cleared on load, written
		/// to the binary-data section on save, and disposed with the table.
		/// </summary>
		private ImageManager m_ImageManager = new ImageManager();
		public ImageManager ImageManager
		{
			get => m_ImageManager;
			set => m_ImageManager = value;
		}

		/// <summary>
		/// Named styles keyed by style name; m_CellStyleName below selects the one that acts as the
		/// table-wide style.
		/// </summary>
		private Dictionary<string, CellStyle> m_CellStyles = new Dictionary<string, CellStyle>();

		private string m_CellStyleName = "default";
		public CellStyle CellStyle
		{
			// If the selected style is missing, for example right after the dictionary is cleared,
			// reading CellStyle creates an empty style under that name. So the getter only returns
			// null if creation fails.
			get => GetStyle(m_CellStyleName) ?? CreateStyle(m_CellStyleName);
			set
			{
				// Null or unnamed styles are ignored without a message; otherwise the instance
				// itself is stored, replacing any style of that name, and becomes the table-wide
				// style.
				if (value == null || string.IsNullOrEmpty(value.Name))
				{
					return;
				}
				AddOrUpdateStyle(value);
				m_CellStyleName = value.Name;
			}
		}

		/// <summary>
		/// Yields only positions that have a stored entry, so positions never touched by
		/// GetMainCell are left out. Order follows dictionary enumeration, not row-major order.
		/// </summary>
		public IEnumerable<Position> MainCellPositions
		{
			get
			{
				foreach (KeyValuePair<Position, CellBase> iter in m_Cells)
				{
					if (!IsValidPosition(iter.Key))
					{
						continue;
					}
					if (iter.Value is SubCell)
					{
						continue;
					}
					yield return iter.Key;
				}
			}
		}
		/// <summary>
		/// Same filter as MainCellPositions but yields the cells; hidden columns are included,
		/// unlike VisibleMainCells.
		/// </summary>
		public IEnumerable<CellBase> MainCells
		{
			get
			{
				foreach (KeyValuePair<Position, CellBase> iter in m_Cells)
				{
					if (!IsValidPosition(iter.Key))
					{
						continue;
					}
					if (iter.Value is SubCell)
					{
						continue;
					}
					yield return iter.Value;
				}
			}
		}

		/// <summary>
		/// A cell counts as visible unless every column it spans is hidden.
		/// </summary>
		public IEnumerable<CellBase> VisibleMainCells
		{
			get
			{
				foreach (CellBase iter in MainCells)
				{
					if (IsCellVisible(iter))
					{
						yield return iter;
					}
				}
			}
		}

		public DisplayProperties Display { get; protected set; } = new DisplayProperties();

		/// <summary>
		/// Guards Dispose so the ImageManager is released at most once.
		/// </summary>
		private bool m_Disposed;

		/// <summary>
		/// Builds the grid and then touches every position once so each one holds a fresh TextCell.
		/// A null column implementation becomes ColumnProperties. For rows, the given
		/// implementation is not used directly: its Create(this) result is, so the row prototype is
		/// bound to this table. Example: new Table2D(2, 3) ends with six TextCells and a "default"
		/// style.
		/// </summary>
		public Table2D(int rows, int columns, IColumnProperties columnPropertiesImplementation, IRowProperties rowPropertiesImplementation)
		{
			m_CellReader = new CellReader();

			m_ColumnPropertiesImplementation = columnPropertiesImplementation ?? new ColumnProperties();
			m_Columns = new ColumnCollection(this, m_ColumnPropertiesImplementation, columns);

			m_RowPropertiesImplementation = rowPropertiesImplementation == null ?
				new RowProperties(this) :
				rowPropertiesImplementation.Create(this);
			m_Rows = new RowCollection(this, m_RowPropertiesImplementation, rows);

			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < columns; c++)
				{
					// GetMainCell finds no entry in the empty map, so it creates and registers a
					// TextCell here; the result is not needed.
					_ = GetMainCell(r, c);
				}
			}

			Name = string.Empty;
			// Must run after the collections exist; it reads CellStyle, which creates the
			// "default" style before setting Arial, black text and borders, a transparent fill and
			// size 10.
			SetDefaultCellStyle();

			Selection = new Selection(this);
		}

		public Table2D(int rows, int columns)
			: this(rows, columns, null, null)
		{
		}

		public Table2D()
			: this(0, 0, null, null)
		{
		}

		/// <summary>
		/// Copy constructor. The chained constructor first builds a same-sized grid of blank
		/// TextCells, and the body then overwrites it. Display, styles, images, row and column
		/// properties are taken via CreateCopy. Only non-SubCell entries are passed to SetCell,
		/// which copies them again and rebuilds the SubCells for merged ones.
		/// </summary>
		protected Table2D(Table2D table)
			: this(table.Rows.Count, table.Columns.Count,
			table.m_ColumnPropertiesImplementation,
			table.m_RowPropertiesImplementation)
		{
			m_Ident = table.Ident;
			Name = table.Name;
			Display = table.Display.CreateCopy();

			// Adds a copy of the source's table-wide style and selects its name. CopyStylesFrom
			// below then replaces that dictionary entry with another copy under the same name.
			CellStyle = table.CellStyle.CreateCopy();

			ImageManager = table.ImageManager.CreateCopy();

			CopyStylesFrom(table);

			for (int colIdx = 0; colIdx < Columns.Count; ++colIdx)
			{
				Columns[colIdx] = table.Columns[colIdx].CreateCopy();
			}

			for (int rowIdx = 0; rowIdx < Rows.Count; ++rowIdx)
			{
				Rows[rowIdx] = table.Rows[rowIdx].CreateCopy();
			}

			foreach (KeyValuePair<Position, CellBase> iter in table.m_Cells)
			{
				if (iter.Value is SubCell)
				{
					continue;
				}
				else
				{
					SetCell(iter.Key, iter.Value);
				}
			}
		}

		public Table2D CreateCopy()
		{
			// Copies are made with the base Table2D constructor, so the result is always a plain
			// Table2D even when called on a derived type.
			var copy = new Table2D(this);
			return copy;
		}


		/// <summary>
		/// Never returns null: if loading fails, the caller gets a table with zero rows and
		/// columns. Load(string) already catches its own exceptions and returns false, and that
		/// result is ignored here.
		/// </summary>
		public static Table2D CreateFromXmlFile(string filename)
		{
			var table = new Table2D(0, 0);
			try
			{
				table.Load(filename);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CreateFromXmlFile: " + ex.Message);
			}
			return table;
		}

		/// <summary>
		/// Builds the result with default row and column implementations, not this instance's. Null
		/// or empty XML, and XML that fails to parse, both give an empty 0x0 table.
		/// </summary>
		public Table2D CreateFromXmlString(string xml)
		{
			var table = new Table2D(0, 0);
			try
			{
				if (!string.IsNullOrEmpty(xml))
				{
					var xmlDoc = new XmlDocument();

					xmlDoc.LoadXml(xml);
					table.Load(xmlDoc.DocumentElement);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CreateFromXmlString: " + ex.Message);
			}
			return table;
		}

		/// <summary>
		/// Turns tab-separated lines into a table built with Create, so it shares this table's
		/// column and row implementations. Returns null for null or empty text and on failure.
		/// Example: "a\tb" + NewLine + "c" gives 2 rows and 2 columns; "c" lands at (1,0) and (1,1)
		/// stays an empty TextCell.
		/// </summary>
		public Table2D CreateFromClipboardText(string text)
		{
			try
			{
				Table2D table = null;
				if (!string.IsNullOrEmpty(text))
				{
					// Only the exact Environment.NewLine sequence counts as a row break here and
					// in the split below; text without a tab or that sequence becomes one 1x1
					// cell.
					var isTable = text.Contains("\t") || text.Contains(Environment.NewLine);
					if (isTable)
					{
						// Trimming line breaks from the end of the text removes a trailing line
						// break, so no empty last row is created.
						var rows = text.TrimEnd('\r', '\n').Split(new[] { Environment.NewLine }, StringSplitOptions.None);
						var noOfRows = rows.Length;
						var noOfCols = 1;
						foreach (var row in rows)
						{
							// Counts tabs by comparing lengths before and after removing them.
							// Example: "a\t\tb" is 4 characters, 2 after removal, so 3 columns.
							var currentCols = row.Length - row.Replace("\t", "").Length + 1;
							if (currentCols > noOfCols)
							{
								noOfCols = currentCols;
							}
						}

						// The widest line sets the column count; shorter lines leave their
						// trailing cells as blank TextCells.
						table = Create(noOfRows, noOfCols);

						for (var row = 0; row < rows.Length; row++)
						{
							var cols = rows[row].Split('\t');
							for (var col = 0; col < cols.Length; col++)
							{
								var cell = new TextCell
								{
									Content = cols[col]
								};

								// SetCell stores a copy of the TextCell, not the instance created
								// just above.
								table.SetCell(row, col, cell);
							}
						}
					}
					else
					{
						table = Create(1, 1);

						var cell = new TextCell
						{
							Content = text
						};

						table.SetCell(0, 0, cell);
					}
				}
				return table;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CreateFromClipboardText: " + ex.Message);
			}
			return null;
		}


		public Table2D Create(int rows, int columns)
		{
			try
			{
				// Uses this table's column and row implementations, so sub-tables and clipboard
				// tables keep the same derived row and column types; returns null if construction
				// throws.
				return new Table2D(rows, columns, m_ColumnPropertiesImplementation, m_RowPropertiesImplementation);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.Create: " + ex.Message);
			}
			return null;
		}

		public bool IsValidPosition(int row, int column)
		{
			try
			{
				// Bounds check only: whether the position holds a SubCell or no entry at all does
				// not matter here.
				return Rows.IsValid(row) && Columns.IsValidColumn(column);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.IsValidPosition: " + ex.Message);
			}
			return false;
		}

		public bool IsValidPosition(Position position)
		{
			var res = IsValidPosition(position.Row, position.Column);
			return res;
		}


		public bool IsValidRange(Range range)
		{
			var res = IsValidRange(range.StartRow, range.StartColumn, range.EndRow, range.EndColumn);
			return res;
		}

		public bool IsValidRange(int startRow, int startColumn, int endRow, int endColumn)
		{
			// Only the two corners are tested; because positions are checked per axis, this means
			// both ends lie inside the grid, and it does not check that the start is before the
			// end.
			var res = IsValidPosition(startRow, startColumn) && IsValidPosition(endRow, endColumn);
			return res;
		}

		public bool IsValidMainCell(int row, int column)
		{
			var res = IsValidMainCell(new Position(row, column));
			return res;
		}

		/// <summary>
		/// True for a valid position that either has no entry yet (it would become a TextCell on
		/// access) or holds something other than a SubCell.
		/// </summary>
		public bool IsValidMainCell(Position position)
		{
			try
			{
				if (!IsValidPosition(position))
				{
					return false;
				}
				if (!m_Cells.ContainsKey(position))
				{
					return true;
				}
				if (!(m_Cells[position] is SubCell))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.IsValidMainCell: " + ex.Message);
			}
			return false;
		}

		public bool IsSubCell(int row, int column)
		{
			var res = IsSubCell(new Position(row, column));
			return res;
		}

		public bool IsSubCell(Position position)
		{
			try
			{
				// Does not check bounds; a stale SubCell entry outside the grid still counts.
				if (m_Cells.ContainsKey(position) && m_Cells[position] is SubCell)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.IsSubCell: " + ex.Message);
			}
			return false;
		}

		public bool IsMergedCell(int row, int column)
		{
			var res = IsMergedCell(new Position(row, column));
			return res;
		}

		public bool IsMergedCell(Position position)
		{
			try
			{
				// Looks at the entry stored at that exact position without resolving a SubCell to
				// its parent; a position with no entry is never merged.
				if (m_Cells.ContainsKey(position) && m_Cells[position].IsMergedCell)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.IsMergedCell: " + ex.Message);
			}
			return false;
		}

		private bool IsCellVisible(CellBase cell)
		{
			// Example: a cell at column 2 with ColSpan 3 is invisible only if all three of columns
			// 2 to 4 are hidden; two hidden columns leave it visible.
			return Columns.GetNumberOfHiddenColumnsBetween(cell.Column, cell.Column + cell.ColSpan - 1) != cell.ColSpan;
		}

		public CellBase GetMainCell(int row, int column)
		{
			var res = GetMainCell(new Position(row, column));
			return res;
		}

		/// <summary>
		/// Returns the cell responsible for a position: a SubCell resolves to its Parent, and a
		/// missing or null entry is filled with a new TextCell that is registered in both maps. So
		/// even read-only callers can add entries. Invalid positions give null.
		/// </summary>
		public CellBase GetMainCell(Position position)
		{
			try
			{
				if (!IsValidPosition(position))
				{
					return null;
				}
				CellBase cell;
				if (m_Cells.TryGetValue(position, out cell))
				{
					if (cell != null)
					{
						return cell is SubCell ? (cell as SubCell).Parent : cell;
					}
				}

				cell = new TextCell();
				AssignCellToArray(position, cell);
				return cell;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.GetMainCell: " + ex.Message);
			}
			// On an exception the result is a SubCell with a null parent, not null, so callers
			// that only test for null will not notice the failure.
			return new SubCell(null);
		}


		/// <summary>
		/// Rejects null cells, SubCells, positions outside the grid, and merged cells whose span
		/// would run past the grid. Example: a cell with RowSpan 2 and ColSpan 3 at (4,1) needs
		/// (5,3) to be valid. The table keeps the result of newCell.CreateCopy(), not newCell
		/// itself.
		/// </summary>
		public bool SetCell(Position cellPosition, CellBase newCell)
		{
			try
			{
				if (newCell == null)
				{
					return false;
				}
				if (newCell is SubCell)
				{
					return false;
				}
				if (!IsValidPosition(cellPosition))
				{
					return false;
				}
				if (newCell.IsMergedCell &&
					!IsValidRange(cellPosition.Row, cellPosition.Column, cellPosition.Row + newCell.RowSpan - 1, cellPosition.Column + newCell.ColSpan - 1))
				{
					return false;
				}

				var assignedCell = newCell.CreateCopy();
				AssignCellToArray(cellPosition, assignedCell);

				// Runs after AssignCellToArray so the copy already belongs to this table when its
				// span is filled with SubCells pointing to it.
				if (assignedCell.IsMergedCell)
				{
					CreateSubCellsFor(assignedCell, null);
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.SetCell: " + ex.Message);
			}
			return false;
		}

		public bool SetCell(int row, int column, CellBase newCell)
		{
			var res = SetCell(new Position(row, column), newCell);
			return res;
		}

		/// <summary>
		/// Sets the owner, then writes both maps. The Remove before Add lets a cell already known
		/// at another position be moved without Dictionary.Add throwing on a duplicate key.
		/// </summary>
		private void AssignCellToArray(Position cellPosition, CellBase newCell)
		{
			try
			{
				newCell.OwnerTable = this;
				m_Cells[cellPosition] = newCell;
				m_CellPositionsHash.Remove(newCell);
				m_CellPositionsHash.Add(newCell, cellPosition);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.AssignCellToArray: " + ex.Message);
			}
		}


		internal void RemoveNonAccessibleCells()
		{
			try
			{
				// Entries are gathered first and removed afterwards, because removing from m_Cells
				// while enumerating it would throw.
				var removedKeys = new List<KeyValuePair<Position, CellBase>>();
				foreach (KeyValuePair<Position, CellBase> iter in m_Cells)
				{
					if (!IsValidPosition(iter.Key))
					{
						removedKeys.Add(iter);
					}
				}

				foreach (KeyValuePair<Position, CellBase> keyValue in removedKeys)
				{
					m_Cells.Remove(keyValue.Key);
					m_CellPositionsHash.Remove(keyValue.Value);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.RemoveNonAccessibleCells: " + ex.Message);
			}
		}

		/// <summary>
		///		Hook for derived classes.
		/// </summary>
		public virtual void AfterColumnRemoval(int columnIndexOfColumnThatWasRemoved)
		{
		}

		/// <summary>
		///		Hook for derived classes.
		/// </summary>
		public virtual void AfterColumnInsertion(int columnIndexOfNewColumn)
		{
		}

		internal void MoveCell(int sourceRow, int sourceColumn, int targetRow, int targetColumn)
		{
			// Overwrites whatever is at the target. Does nothing if either position is outside the
			// grid or the source has no entry.
			var sourcePosition = new Position(sourceRow, sourceColumn);
			var targetPosition = new Position(targetRow, targetColumn);

			if (!IsValidPosition(sourcePosition) || !IsValidPosition(targetPosition))
			{
				return;
			}
			if (!m_Cells.ContainsKey(sourcePosition))
			{
				return;
			}
			// The source entry is read and reassigned before it is removed; AssignCellToArray also
			// updates the reverse map to the target position.
			AssignCellToArray(targetPosition, m_Cells[sourcePosition]);
			m_Cells.Remove(sourcePosition);
		}

		/// <summary>
		/// Answers only for cells whose OwnerTable is this table; otherwise, or if the cell is not
		/// in the reverse map, returns false with position set to its default value.
		/// </summary>
		public bool GetCellPosition(CellBase cell, out Position position)
		{
			position = default(Position);
			try
			{
				if (cell == null || (cell.OwnerTable != this))
				{
					return false;
				}

				return m_CellPositionsHash.TryGetValue(cell, out position);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.GetCellPosition: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Collects the distinct lines of string content from visible, non-link main cells. Content
		/// is trimmed as a whole and split on NewLine with empty lines dropped, but each line keeps
		/// its own inner spaces. Example: "a " + NewLine + " b" yields "a " and " b". Returns an
		/// empty array on failure.
		/// </summary>
		public string[] GetAllFixedTexts()
		{
			try
			{
				var texts = new Dictionary<string, int>();

				foreach (CellBase cell in VisibleMainCells)
				{
					if (cell.IsLink)
					{
						continue;
					}

					var text = cell.Content as string;
					if (text == null)
					{
						continue;
					}

					var lines = text.Trim().Split(
						new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
					foreach (var line in lines)
					{
						// The dictionary is used only as a set of lines; the int value is never
						// read.
						if (!texts.ContainsKey(line))
						{
							texts.Add(line, 0);
						}
					}
				}

				var strings = new string[texts.Keys.Count];
				texts.Keys.CopyTo(strings, 0);
				return strings;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.GetAllFixedTexts: " + ex.Message);
			}
			return new string[0];
		}

		/// <summary>
		/// Only visible main cells are checked; a link cell in a hidden column keeps its flag even
		/// when empty.
		/// </summary>
		public void RemoveIsLinkFlagFromEmptyCells()
		{
			try
			{
				foreach (var cell in VisibleMainCells)
				{
					if (!cell.IsLink)
					{
						continue;
					}

					var text = cell.Content as string;
					// Non-string content counts as empty here, so such link cells also lose the
					// flag.
					if (text == null || string.IsNullOrEmpty(text.Trim()))
					{
						cell.IsLink = false;
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.RemoveIsLinkFlagFromEmptyCells: " + ex.Message);
			}
		}

		/// <summary>
		/// Rewrites link text in every linked TextCell, hidden ones included, using the old-to-new
		/// entries in the collection. Each line is one token, or several joined by
		/// multiTokenDelimiter. The stored object ID for each line or token is passed in, may be
		/// replaced, and is written back when the text changes. Content is rebuilt only if
		/// something changed.
		/// </summary>
		public void UpdateAttributeLinks(
			UpdatedAttributeLinkInfoCollection updatedAttributeInfoCollection, char multiTokenDelimiter = '\0')
		{
			try
			{
				if (updatedAttributeInfoCollection == null)
				{
					return;
				}

				if (updatedAttributeInfoCollection.IsEmpty)
				{
					return;
				}

				foreach (CellBase iter in MainCells)
				{
					if (!iter.IsLink)
					{
						continue;
					}

					var cell = iter as TextCell;
					if (cell == null)
					{
						continue;
					}

					var text = cell.Content as string;
					if (text == null)
					{
						continue;
					}
					var cellIsModified = false;
					// StringSplitOptions.None keeps empty lines so lineIndex stays aligned with
					// the per-line link references.
					var lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
					for (var lineIndex = 0; lineIndex < lines.Length; ++lineIndex)
					{
						if (string.IsNullOrWhiteSpace(lines[lineIndex]))
						{
							continue;
						}
						// With the default '\0' delimiter, a line counts as multi-token only if it
						// contains that character.
						if (!lines[lineIndex].Contains(multiTokenDelimiter.ToString()))
						{
							var objectId = cell.GetLinkReference(lineIndex);
							var correspondingUpdatedAttributeString =
								GetUpdatedAttributeString(updatedAttributeInfoCollection, lines[lineIndex].Trim(), ref objectId, out bool updated);
							if (updated)
							{
								lines[lineIndex] = correspondingUpdatedAttributeString;
								cell.SetLinkReference(lineIndex, objectId);
								cellIsModified = true;
							}
						}
						else
						{
							var tokens = ValdeVan.Common.StringHelper.QuotedSplit(lines[lineIndex], multiTokenDelimiter, StringSplitOptions.None);
							for(var tokenIndex = 0; tokenIndex < tokens.Length; ++tokenIndex)
							{
								var objectId = cell.GetLinkReference(lineIndex, tokenIndex);
								var correspondingUpdatedAttributeString =
									GetUpdatedAttributeString(updatedAttributeInfoCollection, tokens[tokenIndex], ref objectId, out bool updated);
								if (updated)
								{
									tokens[tokenIndex] = correspondingUpdatedAttributeString;
									cell.SetLinkReference(lineIndex, tokenIndex, objectId);
									cellIsModified = true;
								}
							}
							// Tokens are rejoined even when none changed; the result is written
							// back to the cell only when cellIsModified is set.
							lines[lineIndex] = string.Join(multiTokenDelimiter.ToString(), tokens);
						}
					}
					if (cellIsModified)
					{
						cell.Content = string.Join(Environment.NewLine, lines);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.UpdateAttributeLinks: " + ex.Message);
			}
		}

		/// <summary>
		/// 	Creates a sub-table which contains copies of the cells
		///		in this range as well as copies of the column and
		///		row properties which are located within the range.
		/// </summary>
		public Table2D GetSubTable(int startRow, int startColumn, int endRow, int endColumn)
		{
			// Builds a Range from the four indices and defers to GetSubTable(Range).
			var res = GetSubTable(new Range(startRow, startColumn, endRow, endColumn));
			return res;
		}

		/// <summary>
		///		Creates a sub-table which contains copies of the cells
		///		in this range as well as copies of the column and
		///		row properties which are located within the range.
		/// </summary>
		public Table2D GetSubTable(Range range)
		{
			// Returns null for an invalid range or on failure. The range is first widened so no
			// merged cell is cut. Example: asking for (0,0)-(0,0) where (0,0) is a 2x2 merge
			// origin gives a 2x2 sub-table. Row and column properties, cells and embedded images
			// follow in that order.
			try
			{
				if (IsValidRange(range))
				{
					var correctedRange = CorrectRangeSoThatItFullyContainsMergedCells(range);
					var copy = Create(correctedRange.RowCount, correctedRange.ColumnCount);

					CopyRowPropertiesTo(correctedRange, copy);
					CopyColumnPropertiesTo(correctedRange, copy);
					CopyCellsTo(correctedRange, copy);
					CopyEmbeddedImagesTo(copy);

					return copy;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.GetSubTable: " + ex.Message);
			}

			return null;
		}

		/// <summary>
		///		Inserts 'subTable' at 'insertionPosition' and returns a sub-table
		///		with the content that was replaced.
		/// </summary>
		public Table2D InsertSubTable(Table2D subTable, Position insertionPosition, bool insertContentOnly = false)
		{
			try
			{
				// The out parameter filled here is the check's insertContentOnly flag, despite the
				// local's name.
				Range actualInsertionRange;
				bool linkCorrectedForMergingPossiblyMovingSecondRange;
				// The replaced region is captured with GetSubTable before any cell is written, so
				// it reflects the content before insertion.
				if (CheckSubTableInsertion(subTable, insertionPosition, out actualInsertionRange, out linkCorrectedForMergingPossiblyMovingSecondRange) ==
					InsertionResult.Success)
				{
					var replacedTableContent = GetSubTable(actualInsertionRange);
					foreach (var p in subTable.MainCellPositions)
					{
						// Content-only mode copies just content, IsLink and BackgroundImage into
						// cells that already exist, keeping their spans, styles and borders. It
						// skips positions that fall outside the grid or on SubCells.
						if (insertContentOnly || linkCorrectedForMergingPossiblyMovingSecondRange)
						{
							if (IsValidMainCell(insertionPosition.Offset(p)))
							{
								var insertedInsertionCell = subTable.GetMainCell(p);
								var targetCell = GetMainCell(insertionPosition.Offset(p));
								targetCell.Content = insertedInsertionCell.CopyContent();
								targetCell.IsLink = insertedInsertionCell.IsLink;
								targetCell.BackgroundImage = insertedInsertionCell.BackgroundImage;
							}
						}
						else
						{
							// Full mode replaces whole cells, including spans, via SetCell, which
							// copies them and rebuilds SubCells.
							SetCell(insertionPosition.Offset(p), subTable.GetMainCell(p));
						}
					}
					return replacedTableContent;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.InsertSubTable: " + ex.Message);
			}

			return null;
		}

		/// <summary>
		/// The target range runs from insertionPosition over the sub-table's size. If it cuts
		/// through merged cells, or runs past the grid, insertion is still allowed when the
		/// sub-table has exactly one main cell, and then switches to content-only. Example: a 1x3
		/// sub-table merged into one cell, placed at the last column, shrinks to that single
		/// position and inserts content only.
		/// </summary>
		private InsertionResult CheckSubTableInsertion(Table2D subTable, Position insertionPosition,
			out Range insertionRange, out bool insertContentOnly)
		{
			insertContentOnly = false;
			insertionRange = new Range(insertionPosition, insertionPosition);
			if (subTable == null)
			{
				return InsertionResult.InvalidArguments;
			}
			if (!IsValidPosition(insertionPosition))
			{
				return InsertionResult.InvalidInsertionPosition;
			}

			var subTableCellCount = 0;
			// Counts only stored non-SubCell entries of the sub-table; a merged block counts once.
			foreach (var p in subTable.MainCellPositions)
			{
				++subTableCellCount;
			}

			// Example: a 2x3 sub-table at (4,5) gives the range (4,5)-(5,7).
			insertionRange = new Range(insertionPosition, insertionPosition.Offset(
				subTable.Rows.Count - 1, subTable.Columns.Count - 1));
			// This check runs before the bounds check, so a multi-cell sub-table that both crosses
			// a merge and overflows reports NotPossibleWithMergedCells.
			var correctedRange = CorrectRangeSoThatItFullyContainsMergedCells(insertionRange);
			if (insertionRange != correctedRange)
			{
				if (subTableCellCount == 1)
				{
					insertContentOnly = true;
				}
				else
				{
					return InsertionResult.NotPossibleWithMergedCells;
				}
			}
			if (!IsValidRange(insertionRange))
			{
				if (subTableCellCount == 1)
				{
					insertionRange = new Range(insertionPosition, insertionPosition);
					insertContentOnly = true;
				}
				else
				{
					return InsertionResult.NotEnoughSpaceAtTarget;
				}
			}
			return InsertionResult.Success;
		}

		/// <summary>
		///		Checks if 'subTable' can be inserted at 'insertionPosition' without loosing data.
		/// </summary>
		public InsertionResult CheckSubTableInsertion(Table2D subTable, Position insertionPosition)
		{
			// Public wrapper that discards the range and the content-only flag and returns only
			// the verdict.
			var res = CheckSubTableInsertion(subTable, insertionPosition, out _, out _);
			return res;
		}

		private void CopyRowPropertiesTo(Range range, Table2D subTable)
		{
			for (var row = range.Start.Row; row <= range.End.Row; ++row)
			{
				// Indices shift to start at zero. Example: rows 3 to 5 of this table become rows 0
				// to 2 of the sub-table.
				subTable.Rows[row - range.Start.Row] = Rows[row].CreateCopy();
			}
		}

		private void CopyColumnPropertiesTo(Range range, Table2D subTable)
		{
			for (var column = range.Start.Column; column <= range.End.Column; ++column)
			{
				subTable.Columns[column - range.Start.Column] = Columns[column].CreateCopy();
			}
		}

		private void CopyCellsTo(Range subTableRange, Table2D subTable)
		{
			// The range is already widened for merges, so every origin inside it brings its whole
			// span. SubCells are skipped because SetCell rebuilds them in the sub-table.
			foreach (var position in subTableRange.Area)
			{
				if (IsSubCell(position))
				{
					continue;
				}

				// GetMainCell may register a blank TextCell in this table for a position that had
				// no entry yet.
				subTable.SetCell(position.Offset(-subTableRange.Start), GetMainCell(position).CreateCopy());
			}
		}

		private void CopyEmbeddedImagesTo(Table2D subTable)
		{
			foreach (var cell in subTable.MainCells)
			{
				// Copies image data from this table's ImageManager under the same ResourceIdent,
				// so the sub-table's embedded references can be resolved on their own.
				if (cell.BackgroundImage != null && cell.BackgroundImage.IsResource)
				{
					subTable.ImageManager.InsertEmbeddedImage(
						this.ImageManager.GetImage(cell.BackgroundImage), cell.BackgroundImage.ResourceIdent);
				}
			}
		}

		/// <summary>
		/// 	Checks if this sub-range fully contains all merged cells which
		///		have their merge origin within this sub-range. If not it creates
		///		a new range which will do that.
		///		<returns>If the 'range' is correct it is returned, otherwise a new one which contains all merged cells.</returns>
		/// </summary>
		public Range CorrectRangeSoThatItFullyContainsMergedCells(Range range)
		{
			// Widens the range to the full extent of every main cell touching it. SubCells resolve
			// to their origin, so the range can grow up and left too. Widening can pull in further
			// merges, so the method repeats until the range no longer changes. Example:
			// (1,1)-(1,1) covered by a 2x2 origin at (0,0) becomes (0,0)-(1,1), and the next pass
			// returns it. On failure the input range is returned.
			try
			{
				int startRow = range.StartRow;
				int startColumn = range.StartColumn;
				int endRow = range.EndRow;
				int endColumn = range.EndColumn;
				foreach (Position position in range.Area)
				{
					var cell = GetMainCell(position);
					if (cell != null)
					{
						// Positions outside the grid give a null cell from GetMainCell and do not
						// widen the range.
						if (cell.Row < startRow)
						{
							startRow = cell.Row;
						}
						if (cell.Column < startColumn)
						{
							startColumn = cell.Column;
						}
						if (cell.Row + cell.RowSpan - 1 > endRow)
						{
							endRow = cell.Row + cell.RowSpan - 1;
						}
						if (cell.Column + cell.ColSpan - 1 > endColumn)
						{
							endColumn = cell.Column + cell.ColSpan - 1;
						}
					}
				}

				Range current = new Range(startRow, startColumn, endRow, endColumn);
				// The recursion ends only when Range.Equals reports the widened range equal to its
				// input.
				bool isEqual = range.Equals(current);
				if (isEqual)
				{
					return current;
				}
				return CorrectRangeSoThatItFullyContainsMergedCells(current);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CorrectRangeSoThatItFullyContainsMergedCells: " + ex.Message);
			}
			return range;
		}
		public bool IsEqualTo(Table2D table)
		{
			try
			{
				if (table == null)
				{
					return false;
				}
				if (table == this)
				{
					return true;
				}

				if (!string.Equals(Name, table.Name, StringComparison.Ordinal))
				{
					return false;
				}

				if (!Display.IsEqualTo(table.Display))
				{
					return false;
				}

				if (CellStyle == null && table.CellStyle != null)
				{
					return false;
				}

				if (CellStyle != null && !CellStyle.IsEqualTo(table.CellStyle))
				{
					return false;
				}

				if (m_CellStyles.Count != table.m_CellStyles.Count)
				{
					return false;
				}

				foreach (var name in m_CellStyles.Keys)
				{
					if (!table.m_CellStyles.ContainsKey(name))
					{
						return false;
					}

					if (!m_CellStyles[name].IsEqualTo(table.m_CellStyles[name]))
					{
						return false;
					}
				}

				if (!Rows.IsEqualTo(table.Rows))
				{
					return false;
				}

				if (!Columns.IsEqualTo(table.Columns))
				{
					return false;
				}

				for (var row = 0; row < Rows.Count; row++)
				{
					for (var column = 0; column < Columns.Count; column++)
					{
						var cell = GetMainCell(row, column);

						if (cell != null && !cell.IsEqualTo(table.GetMainCell(row, column), true))
						{
							return false;
						}
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.IsEqualTo: " + ex.Message);
			}
			return false;
		}

		public void CopyDisplayPropertiesFrom(Table2D other)
		{
			try
			{
				// A null source is ignored; otherwise Display becomes a copy, not a shared
				// instance.
				if (other != null)
				{
					Display = other.Display.CreateCopy();
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CopyDisplayPropertiesFrom: " + ex.Message);
			}
		}

		/// <summary>
		/// Always makes a new empty style, replacing any existing style of that name; an empty name
		/// gives null.
		/// </summary>
		public CellStyle CreateStyle(string name)
		{
			try
			{
				if (!string.IsNullOrEmpty(name))
				{
					var cellStyle = new CellStyle(name);

					if (m_CellStyles == null)
					{
						m_CellStyles = new Dictionary<string, CellStyle>();
					}

					m_CellStyles[name] = cellStyle;

					return cellStyle;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CreateStyle: " + ex.Message);
			}
			return null;
		}

		public CellStyle GetStyle(string name)
		{
			try
			{
				if (!string.IsNullOrEmpty(name) && m_CellStyles != null && m_CellStyles.ContainsKey(name))
				{
					return m_CellStyles[name];
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.GetStyle: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Stores the given instance itself, replacing any style of the same name; null or unnamed
		/// styles are ignored.
		/// </summary>
		public void AddOrUpdateStyle(CellStyle style)
		{
			try
			{
				if (m_CellStyles == null)
				{
					m_CellStyles = new Dictionary<string, CellStyle>();
				}

				if (style != null && !string.IsNullOrEmpty(style.Name))
				{
					m_CellStyles[style.Name] = style;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.AddOrUpdateStyle: " + ex.Message);
			}
		}

		public void CopyStylesFrom(Table2D other)
		{
			try
			{
				// Adds copies of every style in other, replacing same-named ones; styles present
				// only in this table remain. A null other is caught and traced.
				foreach (var style in other.m_CellStyles.Values)
				{
					AddOrUpdateStyle(style.CreateCopy());
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CopyStylesFrom: " + ex.Message);
			}
		}


		/// <summary>
		/// Writes the requested values into the table-wide style and resets the same properties on
		/// every other named style and on each main cell's own style to CellStyle.DefaultStyle's
		/// values. Border colors on cell borders are reset when border color is requested. Returns
		/// true if anything differs from before-copies taken first.
		/// </summary>
		public bool ApplyUniformStyle(StyleChangeParams styleChangeParams)
		{
			if (styleChangeParams == null)
			{
				return false;
			}
			try
			{
				bool changed = false;
				var beforeCopy = this.CellStyle.CreateCopy();

				if (styleChangeParams.ChangeFontColor)
				{
					this.CellStyle.FontColor = styleChangeParams.FontColor;
				}

				if (styleChangeParams.ChangeBorderColor)
				{
					this.CellStyle.BorderColor = styleChangeParams.BorderColor;
				}

				if (styleChangeParams.ChangeFontFamily)
				{
					this.CellStyle.FontFamily = styleChangeParams.FontFamily;
				}

				if (styleChangeParams.ChangeFontSize)
				{
					// Sizes within 0.1 are treated as equal, and then no size change and no
					// scaling happen at all.
					if (Math.Abs(this.CellStyle.FontSizeInCm - styleChangeParams.FontSize) > 0.1)
					{
						// Example: going from 10 to 12.5 gives factor 1.25, so with
						// ScaleRowsAndColumns a 0.8 row height becomes 1.0 and a 4 column width
						// becomes 5.
						var factor = styleChangeParams.FontSize / this.CellStyle.FontSizeInCm;
						this.CellStyle.FontSizeInCm = styleChangeParams.FontSize;

						if (styleChangeParams.ScaleRowsAndColumns)
						{
							foreach (var row in this.Rows)
							{
								row.Height *= factor;
							}

							foreach (var column in Columns)
							{
								column.Width *= factor;
							}
						}
					}
				}

				if (styleChangeParams.ChangeFontStyle)
				{
					this.CellStyle.FontStyle = styleChangeParams.FontStyle;
				}

				if (!beforeCopy.IsEqualTo(this.CellStyle))
				{
					changed = true;
				}

				foreach (var style in m_CellStyles)
				{
					// The table-wide style already got the requested values above, so it is
					// skipped here to keep them.
					if (string.Equals(style.Key, m_CellStyleName, StringComparison.Ordinal))
					{
						continue; // has already been processed.
					}

					if (style.Value == null)
					{
						continue;
					}
					var styleCopy = style.Value.CreateCopy();

					if (styleChangeParams.ChangeFontColor)
					{
						style.Value.FontColor =
							CellStyle.DefaultStyle.FontColor;
					}

					if (styleChangeParams.ChangeBorderColor)
					{
						style.Value.BorderColor =
							CellStyle.DefaultStyle.BorderColor;
					}

					if (styleChangeParams.ChangeFontFamily)
					{
						style.Value.FontFamily =
							CellStyle.DefaultStyle.FontFamily;
					}

					if (styleChangeParams.ChangeFontSize)
					{
						style.Value.FontSizeInCm =
							CellStyle.DefaultStyle.FontSizeInCm;
					}

					if (styleChangeParams.ChangeFontStyle)
					{
						style.Value.FontStyle =
							CellStyle.DefaultStyle.FontStyle;
					}

					if (!styleCopy.IsEqualTo(style.Value))
					{
						changed = true;
					}
				}

				foreach (var cell in this.MainCells)
				{
					if (cell.HasCellStyle)
					{
						// The copy taken before the reset is used below to decide whether this
						// cell's style really changed.
						var cellStyleCopy = cell.CellStyle.CreateCopy();

						if (styleChangeParams.ChangeFontColor)
						{
							cell.CellStyle.FontColor =
								CellStyle.DefaultStyle.FontColor;
						}

						if (styleChangeParams.ChangeBorderColor)
						{
							cell.CellStyle.BorderColor =
								CellStyle.DefaultStyle.BorderColor;
						}

						if (styleChangeParams.ChangeFontFamily)
						{
							cell.CellStyle.FontFamily =
								CellStyle.DefaultStyle.FontFamily;
						}

						if (styleChangeParams.ChangeFontSize)
						{
							cell.CellStyle.FontSizeInCm =
								CellStyle.DefaultStyle.FontSizeInCm;
						}

						if (styleChangeParams.ChangeFontStyle)
						{
							cell.CellStyle.FontStyle = CellStyle.DefaultStyle.FontStyle;
						}

						if (!cellStyleCopy.IsEqualTo(cell.CellStyle))
						{
							changed = true;
						}
					}
					// if the border colors or the border lines are different but the flag is set they must be setted to the default value
					if (styleChangeParams.ChangeBorderColor)
					{
						// Runs for every main cell, whether or not it has its own style, since
						// borders are kept on the cell.
						var bordersChanged = cell.Borders.ResetBorderColors();

						if (bordersChanged)
						{
							changed = true;
						}
					}
				}
				return changed;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.ApplyUniformStyle: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Adds each distinct effective font color, border color, family, size and style of all
		/// main cells to the lists, keeping entries already present. Border colors from cell
		/// borders are added too. Sizes are rounded to two decimals, so 10.001 and 10.004 count as
		/// one size, 10.0.
		/// </summary>
		public bool CollectUsedTableStyles(ref UsedTableStyles usedTableStyles)
		{
			try
			{
				foreach (var cell in this.MainCells)
				{
					var cellStyle = cell.GetEffectiveCellStyle();
					if (cellStyle == null)
					{
						continue;
					}

					if (!usedTableStyles.FontColors.Contains(cellStyle.FontColor))
					{
						usedTableStyles.FontColors.Add(cellStyle.FontColor);
					}

					if (!usedTableStyles.BorderColors.Contains(cellStyle.BorderColor))
					{
						usedTableStyles.BorderColors.Add(cellStyle.BorderColor);
					}

					if (!usedTableStyles.FontFamilies.Contains(cellStyle.FontFamily))
					{
						usedTableStyles.FontFamilies.Add(cellStyle.FontFamily);
					}

					var fontSizeRounded = Math.Round(cellStyle.FontSizeInCm, 2);
					if (!usedTableStyles.FontSizes.Contains(fontSizeRounded))
					{
						usedTableStyles.FontSizes.Add(fontSizeRounded);
					}

					if (!usedTableStyles.FontStyles.Contains(cellStyle.FontStyle))
					{
						usedTableStyles.FontStyles.Add(cellStyle.FontStyle);
					}

					var definedBorderColors = cell.Borders.GetUsedBorderColors();

					foreach (var color in definedBorderColors)
					{
						if (!usedTableStyles.BorderColors.Contains(color))
						{
							usedTableStyles.BorderColors.Add(color);
						}
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CollectUsedTableStyles: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Gathers the styles in use, and for each property with exactly one distinct value puts
		/// that value into the parameters passed to ApplyUniformStyle. Properties with zero or
		/// several values are left as a new StyleChangeParams has them. Rows and columns are never
		/// rescaled here.
		/// </summary>
		public bool UnifyStyles()
		{
			try
			{
				var usedStyles = new UsedTableStyles();
				if (!CollectUsedTableStyles(ref usedStyles))
				{
					return false;
				}

				var usedUniformStyle = new StyleChangeParams
				{
					ScaleRowsAndColumns = false
				};

				if (usedStyles.FontColors.Count == 1)
				{
					usedUniformStyle.FontColor = usedStyles.FontColors[0];
				}

				if (usedStyles.BorderColors.Count == 1)
				{
					usedUniformStyle.BorderColor = usedStyles.BorderColors[0];
				}

				if (usedStyles.FontFamilies.Count == 1)
				{
					usedUniformStyle.FontFamily = usedStyles.FontFamilies[0];
				}

				if (usedStyles.FontSizes.Count == 1)
				{
					usedUniformStyle.FontSize = usedStyles.FontSizes[0];
				}

				if (usedStyles.FontStyles.Count == 1)
				{
					usedUniformStyle.FontStyle = usedStyles.FontStyles[0];
				}

				return ApplyUniformStyle(usedUniformStyle);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.UnifyStyles: " + ex.Message);
			}
			return false;
		}


		/// <summary>
		/// Clears FilePath on embedded background images of visible main cells, so only the
		/// embedded data remains; images in hidden columns keep their path.
		/// </summary>
		public void EraseSourcePathsOfEmbeddedBackgroundImages()
		{
			try
			{
				foreach (CellBase cell in VisibleMainCells)
				{
					if (cell.BackgroundImage == null)
					{
						continue;
					}

					if (cell.BackgroundImage.IsResource)
					{
						cell.BackgroundImage.FilePath = null;
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.EraseSourcePathsOfEmbeddedBackgroundImages: " + ex.Message);
			}
		}

		/// <summary>
		///		Merges all cells within the specified range.
		/// </summary>
		public Dictionary<Position, CellBase> Merge(int startRow, int startColumn, int endRow, int endColumn)
		{
			// Builds a Range from the four indices and defers to Merge(Range).
			Dictionary<Position, CellBase> preservedCells = Merge(
				new Range(startRow, startColumn, endRow, endColumn));
			return preservedCells;
		}

		/// <summary>
		/// 	Merges all cells within the specified range.
		/// </summary>
		public Dictionary<Position, CellBase> Merge(Range range)
		{
			// Returns the main cells that the merge covers other than the origin, keyed by
			// position, as they were before being replaced. Split can put them back from this. The
			// origin takes outer borders only where they are uniform across the range, then is
			// resized and the rest of the range becomes SubCells.
			Dictionary<Position, CellBase> preservedCells = new Dictionary<Position, CellBase>();
			try
			{
				if (!IsValidRange(range))
				{
					return preservedCells;
				}
				var mergeOrigin = GetMainCell(range.Start);
				if (mergeOrigin == null)
				{
					return preservedCells;
				}
				if (!IsLeftBorderUniform(range))
				{
					mergeOrigin.Borders.Left = null;
				}
				if (!IsTopBorderUniform(range))
				{
					mergeOrigin.Borders.Top = null;
				}
				if (!IsBottomBorderUniform(range))
				{
					mergeOrigin.Borders.Bottom = null;
				}
				else
				{
					// With a uniform bottom edge, the bottom-left cell's border becomes the
					// origin's bottom, since the origin's own bottom edge lies inside the merged
					// area.
					var bottomLeftCell = GetMainCell(range.EndRow, range.StartColumn);
					if (bottomLeftCell != null)
					{
						mergeOrigin.Borders.Bottom = bottomLeftCell.Borders.Bottom;
					}
				}
				if (!IsRightBorderUniform(range))
				{
					mergeOrigin.Borders.Right = null;
				}
				else
				{
					// Likewise the top-right cell supplies the right border when the right edge is
					// uniform.
					var topRightCell = GetMainCell(range.StartRow, range.EndColumn);
					if (topRightCell != null)
					{
						mergeOrigin.Borders.Right = topRightCell.Borders.Right;
					}
				}
				mergeOrigin.Resize(range.RowCount, range.ColumnCount);
				CreateSubCellsFor(mergeOrigin, preservedCells);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.Merge: " + ex.Message);
			}
			return preservedCells;
		}

		/// <summary>
		/// A one-column range, or an origin that already spans exactly the range's width, counts as
		/// uniform. Otherwise every cell on the top row must have a top border equal to the
		/// origin's.
		/// </summary>
		private bool IsTopBorderUniform(Range range)
		{
			if (range.ColumnCount == 1)
			{
				return true;
			}
			var originCell = GetMainCell(range.Start);
			if (originCell == null)
			{
				return false;
			}
			if (range.ColumnCount == originCell.ColSpan)
			{
				return true;
			}
			var top = originCell.Borders.Top;
			foreach (Position position in range.TopRow)
			{
				var cell = GetMainCell(position);
				if (cell != null && !cell.Borders.Top.IsEqualTo(top))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Mirror of the top check for the left column, using the row count and RowSpan.
		/// </summary>
		private bool IsLeftBorderUniform(Range range)
		{
			if (range.RowCount == 1)
			{
				return true;
			}
			var originCell = GetMainCell(range.Start);
			if (originCell == null)
			{
				return false;
			}
			if (range.RowCount == originCell.RowSpan)
			{
				return true;
			}
			var left = originCell.Borders.Left;
			foreach (Position position in range.LeftColumn)
			{
				var cell = GetMainCell(position);
				if (cell != null && !cell.Borders.Left.IsEqualTo(left))
				{
					return false;
				}
			}
			return true;
		}

		private bool IsBottomBorderUniform(Range range)
		{
			if (range.ColumnCount == 1)
			{
				return true;
			}
			// The reference cell is the bottom-left one, because the bottom edge belongs to the
			// range's last row.
			var originCell = GetMainCell(range.EndRow, range.StartColumn);
			if (originCell == null)
			{
				return false;
			}
			if (range.ColumnCount == originCell.ColSpan)
			{
				return true;
			}
			var bottom = originCell.Borders.Bottom;
			foreach (Position position in range.BottomRow)
			{
				var cell = GetMainCell(position);
				if (cell != null && !cell.Borders.Bottom.IsEqualTo(bottom))
				{
					return false;
				}
			}
			return true;
		}

		private bool IsRightBorderUniform(Range range)
		{
			if (range.RowCount == 1)
			{
				return true;
			}
			// The reference cell is the top-right one, because the right edge belongs to the
			// range's last column.
			var originCell = GetMainCell(range.StartRow, range.EndColumn);
			if (originCell == null)
			{
				return false;
			}
			if (range.RowCount == originCell.RowSpan)
			{
				return true;
			}
			var right = originCell.Borders.Right;
			foreach (Position position in range.RightColumn)
			{
				var cell = GetMainCell(position);
				if (cell != null && !cell.Borders.Right.IsEqualTo(right))
				{
					return false;
				}
			}
			return true;
		}


		private void CreateSubCellsFor(CellBase mergedCell, Dictionary<Position, CellBase> preservedCells)
		{
			// The span comes from the cell's own Row, Column, RowSpan and ColSpan, so it must
			// already be registered at its position and resized.
			var mergeRange = new Range(mergedCell.Row, mergedCell.Column,	
				mergedCell.Row + mergedCell.RowSpan - 1,	mergedCell.Column + mergedCell.ColSpan - 1);
			foreach (var pos in mergeRange.Area)
			{
				if (pos != mergeRange.Start)
				{
					// When preservedCells is given, each covered main cell is recorded before
					// being replaced; GetMainCell also creates a blank TextCell for positions with
					// no entry, so those are recorded too.
					if (preservedCells != null && IsValidMainCell(pos))
					{
						preservedCells.Add(pos, GetMainCell(pos));
					}
					// Each covered position gets its own new SubCell whose parent is the merged
					// cell, replacing whatever was there.
					AssignCellToArray(pos, new SubCell(mergedCell));
				}
			}
		}

		/// <summary>
		/// Any position inside a merge works, since GetMainCell resolves it to the origin. The
		/// origin is resized to 1x1, and each formerly covered position gets the preserved cell if
		/// there is one, otherwise a new TextCell. Example: a 2x2 origin at (2,3) refills (2,4),
		/// (3,3) and (3,4).
		/// </summary>
		public bool Split(Position position, Dictionary<Position, CellBase> preservedCells)
		{
			try
			{
				if (!IsValidPosition(position))
				{
					return false;
				}
				CellBase cell = GetMainCell(position);
				Range range = new Range(cell.Row, cell.Column, cell.Row + cell.RowSpan - 1, cell.Column + cell.ColSpan - 1);
				List<Position> list = new List<Position>(range.Area);
				list.Remove(range.Start);
				cell.Resize(1, 1);
				foreach (Position subPosition in list)
				{
					CellBase newCell;
					if (preservedCells != null && preservedCells.ContainsKey(subPosition))
					{
						newCell = preservedCells[subPosition];
					}
					else
					{
						newCell = new TextCell();
					}
					// Without preserved cells, new cells take the origin's background and the
					// outer borders on the edges they sit on. In the 2x2 example, (2,4) gets top
					// and right, (3,3) left and bottom, and (3,4) right and bottom.
					if (preservedCells == null)
					{
						newCell.BackgroundColor = cell.BackgroundColor;
						if (subPosition.Column == range.Start.Column && cell.Borders.HasLeftBorder)
						{
							newCell.Borders.Left = cell.Borders.Left;
						}
						if (subPosition.Column == range.End.Column && cell.Borders.HasRightBorder)
						{
							newCell.Borders.Right = cell.Borders.Right;
						}
						if (subPosition.Row == range.Start.Row && cell.Borders.HasTopBorder)
						{
							newCell.Borders.Top = cell.Borders.Top;
						}
						if (subPosition.Row == range.End.Row && cell.Borders.HasBottomBorder)
						{
							newCell.Borders.Bottom = cell.Borders.Bottom;
						}
					}
					// SetCell stores a copy, so later changes to newCell or to a preserved
					// instance do not reach the table.
					SetCell(subPosition, newCell);
				}
				// The origin's bottom and right borders now belong to the cells along those edges,
				// so they are cleared when the span had more than one row or column.
				if (preservedCells == null)
				{
					if (range.End.Row - range.Start.Row > 0)
					{
						cell.Borders.Bottom = null;
					}
					if (range.End.Column - range.Start.Column > 0)
					{
						cell.Borders.Right = null;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.Split: " + ex.Message);
			}
			return false;
		}


		/// <summary>
		///		Point on Edge results.
		/// </summary>
		[Flags]
		public enum PointOnEdgeResult
		{
			None = 0,
			/// <summary>
			/// Bit flags; a point near both dividers returns NearVerticalEdge and
			/// NearHorizontalEdge combined.
			/// </summary>
			NearVerticalEdge = 0x1,
			NearHorizontalEdge = 0x2,
		}

		/// <summary>
		///		Checks if a mouse position is near a column or row divider.
		/// </summary>
		public virtual PointOnEdgeResult PointOnEdge(Point point, int epsilon)
		{
			// Returns None for a negative epsilon, for a point more than epsilon left of or above
			// the origin, and for an empty table; otherwise it combines the results of the column
			// and row divider lookups.
			try
			{
				if (epsilon < 0)
				{
					return PointOnEdgeResult.None;
				}
				if (point.X + epsilon < 0 || point.Y + epsilon < 0)
				{
					return PointOnEdgeResult.None;
				}
				if (Columns == null || Rows == null)
				{
					return PointOnEdgeResult.None;
				}
				if (Columns.Count == 0 || Rows.Count == 0)
				{
					return PointOnEdgeResult.None;
				}
				PointOnEdgeResult pointOnEdgeResult = PointOnEdgeResult.None;
				int columnDividerIndex = Columns.GetColumnFromPoint(point, epsilon);
				if (columnDividerIndex != -1)
				{
					pointOnEdgeResult = PointOnEdgeResult.NearVerticalEdge;
				}
				int rowDividerIndex = Rows.GetIndexOfRow(point, epsilon);
				if (rowDividerIndex != -1)
				{
					pointOnEdgeResult |= PointOnEdgeResult.NearHorizontalEdge;
				}
				return pointOnEdgeResult;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.PointOnEdge: " + ex.Message);
			}
			return PointOnEdgeResult.None;
		}

		/// <summary>
		///		Moves a column divider by the given amount, if and only if no
		///		column's width falls below ColumnProperties.MinimumWidth.
		/// </summary>
		public virtual bool MoveColumnDivider(Point point, int epsilon, int delta, bool maintainTableWidth)
		{
			try
			{
				// The index found is the column whose divider is under the point; delta is added
				// to that column's width.
				int dividerIndex = Columns.GetColumnFromPoint(point, epsilon);
				if (dividerIndex == -1)
				{
					return false;
				}
				IColumnProperties columnProperties = Columns[dividerIndex];
				double width = columnProperties.Width;
				// The result must stay strictly above MinimumWidth, while the neighbour below may
				// reach it exactly.
				if (width + (double)delta <= ColumnProperties.MinimumWidth)
				{
					return false;
				}
				int nextVisibleIndex = -1;
				for (int i = dividerIndex + 1; i < Columns.Count; i++)
				{
					if (Columns.IsValidColumn(i) && Columns[i].Visible)
					{
						nextVisibleIndex = i;
						break;
					}
				}

				// With maintainTableWidth and a visible column to the right, that column shrinks
				// by delta so the total stays the same. Example: widths 5 and 3 with delta 1
				// become 6 and 2. Without such a column, only this column changes and the table
				// grows.
				if (maintainTableWidth && Columns.IsValidColumn(nextVisibleIndex))
				{
					IColumnProperties nextColumnProperties = Columns[nextVisibleIndex];
					double nextWidth = nextColumnProperties.Width;
					if (nextWidth - (double)delta >= ColumnProperties.MinimumWidth)
					{
						columnProperties.Width = width + delta;
						nextColumnProperties.Width = nextWidth - delta;
					}
					else
					{
						return false;
					}
				}
				else
				{
					columnProperties.Width = width + (double)delta;
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.MoveColumnDivider: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		///		Moves a row divider by the given amount, if and only if no
		///		row's height falls below RowProperties.MinimumHeight.
		/// </summary>
		public virtual bool MoveRowDivider(Point point, int epsilon, int delta, bool maintainHeightOfHeader)
		{
			try
			{
				// Same scheme as MoveColumnDivider for rows; maintainHeightOfHeader plays the role
				// of maintainTableWidth.
				int dividerIndex = Rows.GetIndexOfRow(point, epsilon);
				if (dividerIndex == -1)
				{
					return false;
				}
				IRowProperties rowProperties = Rows[dividerIndex];
				double height = rowProperties.Height;
				if (height + (double)delta <= RowProperties.MinimumHeight)
				{
					return false;
				}
				int nextVisibleIndex = -1;
				for (int i = dividerIndex + 1; i < Rows.Count; i++)
				{
					if (Rows.IsValid(i) && Rows[i].Visible)
					{
						nextVisibleIndex = i;
						break;
					}
				}

				if (maintainHeightOfHeader && Rows.IsValid(nextVisibleIndex))
				{
					IRowProperties nextRowProperties = Rows[nextVisibleIndex];
					double nextHeight = nextRowProperties.Height;
					if (nextHeight - (double)delta >= RowProperties.MinimumHeight)
					{
						rowProperties.Height = height + (double)delta;
						nextRowProperties.Height = nextHeight - (double)delta;
					}
					else
					{
						return false;
					}
				}
				else
				{
					rowProperties.Height = height + (double)delta;
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.MoveRowDivider: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		///		Removes all cells and resets all row and column propertie.
		/// </summary>
		protected virtual void Clear()
		{
			// Resets rows, columns, styles, cells and display properties, but not the ImageManager
			// or the Selection; Load deals with those separately.
			try
			{
				Rows.Clear();
				Columns.Clear();

				if (m_CellStyles != null)
				{
					m_CellStyles.Clear();
				}
				else
				{
					m_CellStyles = new Dictionary<string, CellStyle>();
				}
				// Recreates the style under the current m_CellStyleName, which after an earlier
				// load may be a name other than "default".
				SetDefaultCellStyle();

				m_Cells.Clear();
				m_CellPositionsHash.Clear();
				Display = DisplayProperties.Default.CreateCopy();
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.Clear: " + ex.Message);
			}
		}

		/// <summary>
		/// Goes through the CellStyle getter, so the selected style is created first if the
		/// dictionary has none of that name.
		/// </summary>
		private void SetDefaultCellStyle()
		{
			this.CellStyle.FillColor = Color.Transparent;
			this.CellStyle.FontColor = Color.Black;
			this.CellStyle.BorderColor = Color.Black;
			this.CellStyle.FontFamily = "Arial";
			this.CellStyle.FontSizeInCm = 10.0;
			this.CellStyle.FontStyle = FontStyle.Regular;
			this.CellStyle.Autowrap = false;
		}


		/// <summary>
		/// Swaps a link token for its new text. Tokens in double quotes are fixed text and never
		/// change. Entries are looked up by object ID when it is positive, else by the trimmed
		/// text. The first entry whose old text ends the token and whose new text is not empty
		/// wins, and its ObjectID replaces objectId.
		/// </summary>
		private string GetUpdatedAttributeString(
			UpdatedAttributeLinkInfoCollection updatedAttributeInfoCollection, string token,
			ref long objectId, out bool updated)
		{
			updated = false;
			if (String.IsNullOrWhiteSpace(token))
			{
				return token;
			}
			var len = token.Length;
			var tokenWS = token.TrimStart();
			// Example: "  Pressure " gives startWSCount 2, then endWSCount 1 and tokenWS
			// "Pressure".
			var startWSCount = len - tokenWS.Length;

			len = tokenWS.Length;
			tokenWS = tokenWS.TrimEnd();
			var endWSCount = len - tokenWS.Length;

			// tokens enclosed within "" are fixed texts and are not updated
			if (tokenWS.StartsWith("\"") && tokenWS.EndsWith("\""))
			{
				return token;
			}

			List<UpdatedAttributeLinkInfo> infos;
			if (objectId > 0)
			{
				infos = updatedAttributeInfoCollection.GetEntriesFor(objectId);
			}
			else
			{
				infos = updatedAttributeInfoCollection.GetEntriesFor(tokenWS);
			}
			if (infos == null || infos.Count == 0)
			{
				return token;
			}

			UpdatedAttributeLinkInfo matchInfo = null;
			foreach (var info in infos)
			{
				if (tokenWS.EndsWith(info.OldTextualLink) && !string.IsNullOrEmpty(info.NewTextualLink))
				{
					matchInfo = info;
					break;
				}
			}
			if (matchInfo == null)
			{
				return token;
			}
			// The whole trimmed token is replaced, not only the matching suffix.
			var value = matchInfo.NewTextualLink;
			objectId = matchInfo.ObjectID;
			updated = true;

			// if the token contains whitespace at the start or end of the token (a multi token attribute link string)
			// which are not part of the actual attribute name, we have to preserve this whitespace
			if(startWSCount > 0)
			{
				// Example: new text "Flow" with counts 2 and 1 becomes "  Flow ", so the token
				// keeps its place between delimiters.
				value = value.PadLeft(value.Length + startWSCount);
			}
			if(endWSCount > 0)
			{
				value = value.PadRight(value.Length + endWSCount);
			}

			return value;
		}


		/// <summary>
		/// Uses the full defaults of CreateXmlDocument, so internal link references are included;
		/// returns an empty string on failure.
		/// </summary>
		public string WriteToString()
		{
			try
			{
				var xmlDoc = CreateXmlDocument();

				return xmlDoc.OuterXml;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.WriteToString(): " + ex.Message);
			}
			return "";
		}

		/// <summary>
		/// Exports all rows with the binary data section included; only hidden columns and link
		/// references are chosen by the caller.
		/// </summary>
		public string WriteToString(bool excludeHiddenColumns, bool exportInternalLinkReferences)
		{
			try
			{
				var xmlDoc = CreateXmlDocument(excludeHiddenColumns, false, 0, -1, 0, out int _,
					exportInternalLinkReferences);

				return xmlDoc.OuterXml;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.WriteToString(bool, bool, bool): " + ex.Message);
			}
			return "";
		}

		public XmlDocument CreateXmlDocument()
		{
			// Defaults: every row and column, binary data included, no repeated header rows and
			// internal link references exported.
			var xmlDoc = CreateXmlDocument(
				excludeHiddenColumns: false,
				doNotExportBinaryDataSection: false,
				startRow: 0,
				numberOfRows: -1,
				numberOfTopRowsToRepeat: 0,
				numberOfExportedRows: out _,
				exportInternalLinkReferences: true);
			return xmlDoc;
		}

		/// <summary>
		/// Writes an XML declaration and a root element named by XmlTags.Root carrying creator and
		/// version attributes. On failure the document may hold only the declaration.
		/// numberOfExportedRows reports how many row elements were written.
		/// </summary>
		public XmlDocument CreateXmlDocument(bool excludeHiddenColumns, bool doNotExportBinaryDataSection,
			int startRow, int numberOfRows, int numberOfTopRowsToRepeat, out int numberOfExportedRows, 
			bool exportInternalLinkReferences)
		{
			numberOfExportedRows = 0;
			var circDoc = new XmlDocument();

			try
			{
				var declNode = circDoc.CreateXmlDeclaration("1.0", "utf-8", null);
				circDoc.AppendChild(declNode);

				var tableNode = ToXmlElement(circDoc, XmlTags.Root,
					excludeHiddenColumns, doNotExportBinaryDataSection,
					startRow, numberOfRows, numberOfTopRowsToRepeat, out numberOfExportedRows,
					exportInternalLinkReferences);
				if (tableNode != null)
				{
					tableNode.AddAttribute(XmlTags.Creator, XmlTags.CreatorValue);
					tableNode.AddAttribute(XmlTags.Version, XmlTags.VersionValue);

					circDoc.AppendChild(tableNode);
				}

			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.SaveAsXmlDocument: " + ex.Message);
			}

			return circDoc;
		}

		public XmlElement ToXmlElement(XmlDocument doc, string tableNodeName)
		{
			var element = ToXmlElement(doc, tableNodeName, false);
			return element;
		}

		public XmlElement ToXmlElement(XmlDocument doc, string tableNodeName, bool exportInternalLinkReferences)
		{
			var element = ToXmlElement(doc, tableNodeName, false, false, 0, -1, 0, out _,
				exportInternalLinkReferences);
			return element;
		}

		/// <summary>
		/// Child sections go in a fixed order: display properties, styles, binary data (unless
		/// suppressed), tables, then any sections a derived class appends. The ident attribute is
		/// written only when Ident is not empty.
		/// </summary>
		private XmlElement ToXmlElement(XmlDocument doc, string tableNodeName, bool excludeHiddenColumns,
			bool doNotExportBinaryDataSection,
			int startRow, int numberOfRows, int numberOfTopRowsToRepeat, out int numberOfExportedRows,
			bool exportInternalLinkReferences)
		{
			numberOfExportedRows = 0;
			try
			{
				if (doc == null || string.IsNullOrEmpty(tableNodeName))
				{
					return null;
				}
				var tableNode = doc.CreateElement(tableNodeName);

				if (!string.IsNullOrEmpty(Ident))
				{
					tableNode.AddAttribute(XmlTags.Ident, Ident);
				}

				var displayPropsSection = CreateDisplayPropertiesSection(doc);
				if (displayPropsSection != null)
				{
					tableNode.AppendChild(displayPropsSection);
				}

				var stylesSection = CreateStylesSection(doc);
				if (stylesSection != null)
				{
					tableNode.AppendChild(stylesSection);
				}

				if (!doNotExportBinaryDataSection)
				{
					var binarySection = CreateBinaryDataSection(doc);
					if (binarySection != null)
					{
						tableNode.AppendChild(binarySection);
					}
				}

				var tablesSection = CreateTablesSection(doc, excludeHiddenColumns,
					startRow, numberOfRows, numberOfTopRowsToRepeat, out numberOfExportedRows,
					exportInternalLinkReferences);
				if (tablesSection != null)
				{
					tableNode.AppendChild(tablesSection);
				}

				AppendAdditionalSections(doc, tableNode, excludeHiddenColumns);

				return tableNode;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.ToXmlElement: " + ex.Message);
			}
			return null;
		}


		protected virtual void AppendAdditionalSections(XmlDocument circDoc, XmlNode tableNode, bool excludeHiddenColumns)
		{
		}

		private XmlElement CreateDisplayPropertiesSection(XmlDocument circDoc)
		{
			try
			{
				if (circDoc != null)
				{
					// Each attribute below is written only when it differs from
					// DisplayProperties.Default. Load falls back to the same defaults, so omitted
					// values read back unchanged.
					var displayPropsSection = circDoc.CreateElement(XmlTags.Section);
					displayPropsSection.AddAttribute(XmlTags.Type, XmlTags.DisplayProperties);

					if (this.Display.DrawingLayer != DisplayProperties.Default.DrawingLayer)
					{
						displayPropsSection.AddAttribute(XmlTags.DrawingLayer, this.Display.DrawingLayer);
					}

					var geometryNode = circDoc.CreateElement(XmlTags.Geometry);
					FillGeometryNode(geometryNode);
					// An empty geometry or appearance element is left out entirely.
					if (geometryNode.HasAttributes)
					{
						displayPropsSection.AppendChild(geometryNode);
					}

					var apperanceNode = circDoc.CreateElement(XmlTags.Apperance);
					FillApperanceNode(apperanceNode);
					if (apperanceNode.HasAttributes)
					{
						displayPropsSection.AppendChild(apperanceNode);
					}

					AppendAdditionalDisplayProperties(displayPropsSection);

					return displayPropsSection;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CreateDisplayPropertiesSection: " + ex.Message);
			}
			return null;
		}
		protected virtual void FillGeometryNode(XmlNode geometryNode)
		{
			if (Display.AnchorRight != DisplayProperties.Default.AnchorRight)
			{
				geometryNode.AddAttribute(XmlTags.AnchorRight, Display.AnchorRight);
			}

			if (Display.AnchorBottom != DisplayProperties.Default.AnchorBottom)
			{
				geometryNode.AddAttribute(XmlTags.AnchorBottom, Display.AnchorBottom);
			}

			if (Display.ScaleX != DisplayProperties.Default.ScaleX)
			{
				geometryNode.AddAttribute(XmlTags.ScaleX, Display.ScaleX);
			}

			if (Display.ScaleY != DisplayProperties.Default.ScaleY)
			{
				geometryNode.AddAttribute(XmlTags.ScaleY, Display.ScaleY);
			}

			if (Display.Rotation != DisplayProperties.Default.Rotation)
			{
				geometryNode.AddAttribute(XmlTags.Rotation, Display.Rotation);
			}
		}

		protected virtual void FillApperanceNode(XmlNode apperanceNode)
		{
			if (Display.NumberOfRows != DisplayProperties.Default.NumberOfRows)
			{
				apperanceNode.AddAttribute(XmlTags.NumberOfRows, Display.NumberOfRows);
			}

			if (Display.RowHeightForExport != DisplayProperties.Default.RowHeightForExport)
			{
				apperanceNode.AddAttribute(XmlTags.RowHeightForExport, Display.RowHeightForExport);
			}

			if (Display.RepeatRows != DisplayProperties.Default.RepeatRows)
			{
				apperanceNode.AddAttribute(XmlTags.RepeatRows, Display.RepeatRows);
			}

			if (Display.FontSizeFactor != DisplayProperties.Default.FontSizeFactor)
			{
				apperanceNode.AddAttribute(XmlTags.FontScale, Display.FontSizeFactor);
			}

			if (Display.AdditionalLineSpaceFactor != DisplayProperties.Default.AdditionalLineSpaceFactor)
			{
				apperanceNode.AddAttribute(XmlTags.LineSpace, Display.AdditionalLineSpaceFactor);
			}

			if (Display.AdditionalCellSpaceFactor != DisplayProperties.Default.AdditionalCellSpaceFactor)
			{
				apperanceNode.AddAttribute(XmlTags.CellSpace, Display.AdditionalCellSpaceFactor);
			}
		}

		/// <summary>
		///		Hook for derived classes.
		/// </summary>
		protected virtual void AppendAdditionalDisplayProperties(XmlNode displayPropertiesSection)
		{
		}

		private XmlElement CreateStylesSection(XmlDocument circDoc)
		{
			try
			{
				if (circDoc != null)
				{
					var stylesSection = circDoc.CreateElement(XmlTags.Section);
					stylesSection.AddAttribute(XmlTags.Type, XmlTags.Styles);

					foreach (var style in m_CellStyles.Values)
					{
						var styleXMLNode = circDoc.CreateElement(XmlTags.Style);
						// A style whose Save returns false is left out of the section without a
						// message.
						var saved = style.Save(styleXMLNode);
						if (saved)
						{
							stylesSection.AppendChild(styleXMLNode);
						}
					}

					return stylesSection;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CreateStylesSection: " + ex.Message);
			}
			return null;
		}

		private XmlElement CreateBinaryDataSection(XmlDocument circDoc)
		{
			try
			{
				if (circDoc != null)
				{
					var binarySection = circDoc.CreateElement(XmlTags.Section);
					binarySection.AddAttribute(XmlTags.Type, XmlTags.BinaryData);

					// get all background images of cells that are embedded into the table
					var embeddedImageReferences = new List<string>();
					// All main cells are scanned, hidden ones included, so the list can name the
					// same identifier more than once.
					foreach (var cell in MainCells)
					{
						if (cell.BackgroundImage != null && cell.BackgroundImage.IsResource)
						{
							embeddedImageReferences.Add(cell.BackgroundImage.ResourceIdent);
						}
					}
					this.ImageManager.AppendEmbeddedImages(binarySection, embeddedImageReferences.ToArray());

					return binarySection;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CreateBinaryDataSection: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Writes the table element with its name and table-wide style, then the column
		/// definitions, then the rows from up to two ranges: repeated top rows and the requested
		/// page. Rows already written are skipped. Example: 2 repeat rows and a page of rows 0 to 4
		/// write rows 0 to 4 once, so numberOfExportedRows is 5.
		/// </summary>
		private XmlElement CreateTablesSection(XmlDocument circDoc, bool excludeHiddenColumns,
			int startRow, int numberOfRows, int numberOfTopRowsToRepeat, out int numberOfExportedRows, 
			bool exportInternalLinkReferences)
		{
			numberOfExportedRows = 0;
			try
			{
				if (circDoc != null)
				{
					var tablesSection = circDoc.CreateElement(XmlTags.Section);
					tablesSection.AddAttribute(XmlTags.Type, XmlTags.Tables);

					var table = circDoc.CreateElement(XmlTags.Table);
					if (!string.IsNullOrEmpty(Name))
					{
						table.AddAttribute(XmlTags.TableName, Name);
					}

					if (this.CellStyle != null && !string.IsNullOrEmpty(this.CellStyle.Name))
					{
						table.AddAttribute(XmlTags.Style, this.CellStyle.Name);
					}

					tablesSection.AppendChild(table);

					List<Range> exportRanges = new List<Range>();
					if (numberOfTopRowsToRepeat > 0)
					{
						Range repeatRange = DetermineEffectiveExportRange(0, numberOfTopRowsToRepeat, true);
						// An invalid range comes back as the -1 sentinel from
						// DetermineEffectiveExportRange and fails these row checks, so it adds
						// nothing.
						if (Rows.IsValid(repeatRange.StartRow) && Rows.IsValid(repeatRange.EndRow))
						{
							exportRanges.Add(repeatRange);
						}
					}

					var range = DetermineEffectiveExportRange(startRow, numberOfRows, false);
					if (Rows.IsValid(range.StartRow) && Rows.IsValid(range.EndRow))
					{
						exportRanges.Add(range);
					}

					AppendBorders(circDoc, table);

					Columns.Save(table, excludeHiddenColumns);

					var rows = circDoc.CreateElement(XmlTags.Rows);
					table.AppendChild(rows);

					var exportedRows = new List<int>();
					foreach (var exportRange in exportRanges)
					{
						for (var row = exportRange.StartRow; row <= exportRange.EndRow; ++row)
						{
							if (Rows.IsValid(row) && !exportedRows.Contains(row))
							{
								AppendRow(rows, row, excludeHiddenColumns, exportInternalLinkReferences);
								++numberOfExportedRows;
								exportedRows.Add(row);
							}
						}
					}


					// The hook gets the page range, which may still be the -1 sentinel if the
					// start row was invalid.
					AppendAdditionalTableData(table, range.StartRow, range.EndRow);

					return tablesSection;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CreateTablesSection: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		///		Hook for derived classes.
		/// </summary>
		protected virtual void AppendAdditionalTableData(XmlNode tableNode, int startRow, int endRow)
		{
		}

		/// <summary>
		/// An invalid start gives the sentinel range (-1,0,-1,0). A count of zero or less, or one
		/// that runs past the end, exports up to the last row. Example: with 10 rows, start 8 and
		/// count 5, row 12 is invalid, so the range is 8 to 9. The result is widened for merged
		/// cells.
		/// </summary>
		protected virtual Range DetermineEffectiveExportRange(int startRow, int numberOfRows, bool areTopRowsToRepeat)
		{
			if (!Rows.IsValid(startRow))
			{
				return new Range(-1, 0, -1, 0);
			}
			var realStartRow = startRow;
			var realEndRow = Rows.Count - 1;
			if (numberOfRows > 0 && Rows.IsValid(realStartRow + numberOfRows - 1))
			{
				realEndRow = realStartRow + numberOfRows - 1;
			}

			Range exportRange =
				new Range(realStartRow, 0, realEndRow,
					Columns.Count > 0 ? Columns.Count - 1 : 0);
			var effectiveRange = CorrectRangeSoThatItFullyContainsMergedCells(exportRange);
			return effectiveRange;
		}


		/// <summary>
		/// Splits the rows into pages of numberOfRows and returns each page's first row. The
		/// repeated header rows are not included in any page. Example: 10 rows, RepeatRows 2 and
		/// pages of 4 give [2, 6]. Each page ends where its merge-widened range ends, so the loop
		/// always moves forward.
		/// </summary>
		public int[] CalculateStartRowsForExportOf(int numberOfRows)
		{
			List<int> startrows = new List<int>();

			try
			{
				var nextStartRow = 0;
				if (Display.RepeatRows > 0)
				{
					Range repeatEffectiveRange = DetermineEffectiveExportRange(0, Display.RepeatRows, true);

					// can happen if repeat rows is not 0, but the first rows have to be repeated rows
					// this will be the case if the nr of repeat rows is 3, but row 1 and 2 are merged
					if (IsValidRange(repeatEffectiveRange))
					{
						// Display.RepeatRows is changed permanently here when merged cells widen
						// the header range.
						Display.RepeatRows = repeatEffectiveRange.RowCount;
					}

					nextStartRow = Display.RepeatRows;
				}

				do
				{
					Range effectiveRange = DetermineEffectiveExportRange(nextStartRow, numberOfRows, false);

					if (IsValidRange(effectiveRange))
					{
						startrows.Add(nextStartRow);
						nextStartRow = effectiveRange.EndRow + 1;
					}
					else
					{
						break;
					}
				}
				while (nextStartRow < Rows.Count);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.CalculateStartRowsForExportOf: " + ex.Message);
			}
			return startrows.ToArray();
		}

		private void AppendBorders(XmlDocument circDoc, XmlNode table)
		{
			try
			{
				if (circDoc == null || table == null)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.AppendBorders: " + ex.Message);
			}
		}

		private void AppendRow(XmlNode rowsNode, int rowIndex, bool excludeHiddenColumns,
			bool exportInternalLinkReferences)
		{
			try
			{
				if (rowsNode == null)
				{
					return;
				}
				if (!Rows.IsValid(rowIndex))
				{
					return;
				}

				// If the row properties fail to save, the whole row, cells included, is left out.
				var row = rowsNode.OwnerDocument.CreateElement(XmlTags.Row);
				var saved = Rows[rowIndex].Save(row);
				if (!saved)
				{
					return;
				}

				rowsNode.AppendChild(row);

				var skipColumn = false;

				for (var column = 0; column < Columns.Count; ++column)
				{
					var pos = new Position(rowIndex, column);
					CellBase cell;
					if (!m_Cells.TryGetValue(pos, out cell))
					{
						// A position with no entry is written as a SubCell with no parent.
						cell = new SubCell(null);
					}

					var columnDelta = 0;
					if (excludeHiddenColumns)
					{
						// A cell spanning several columns is always written, with columnDelta set
						// to minus the number of hidden columns in its span. If its own column is
						// hidden, skipColumn makes the next SubCell reached in the single-span
						// branch be dropped once.
						if (cell.ColSpan > 1)
						{
							var numberOfHiddenColumnsWithinSpan = Columns.GetNumberOfHiddenColumnsBetween(column, column + cell.ColSpan - 1);
							if (numberOfHiddenColumnsWithinSpan > 0)
							{
								columnDelta = -numberOfHiddenColumnsWithinSpan;
							}
							if (!Columns[column].Visible)
							{
								skipColumn = true;
							}
						}
						else
						{
							if (cell is SubCell && skipColumn)
							{
								skipColumn = false;
								continue;
							}
							// Single-span cells in hidden columns are dropped.
							if (!Columns[column].Visible)
							{
								continue;
							}
						}
					}
					XmlElement cellNode = cell.Save(rowsNode.OwnerDocument, columnDelta,
						exportInternalLinkReferences);
					if (cellNode != null)
					{
						row.AppendChild(cellNode);
					}
				}


			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.AppendRow: " + ex.Message);
			}
		}
		public bool Load(string fileName)
		{
			try
			{
				if (string.IsNullOrEmpty(fileName))
				{
					return false;
				}

				// The file is opened read-only and closed when loading ends.
				using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					return Load(stream);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.Load(filename): " + ex.Message);
			}
			return false;
		}

		public bool Load(Stream stream)
		{
			try
			{
				var xmlDoc = new XmlDocument();
				if (!xmlDoc.Load(stream, out bool _))
				{
					return false;
				}

				// check if an tab definition exists within the file.
				// but as we do not have a unified FT XML schema and write table definition at different levels we
				// have to check for this in different ways
				// 1.Try: look for a tab definition which is wrapped within a table-definition tag
				XmlNode tableDefNode = xmlDoc.SelectSingleNode("//table-definition");
				// 2. try: look for a tab definition without the wrapping table-definition tag
				if (tableDefNode == null)
				{
					// Fallback search: any element anywhere with a tables section holding a table
					// that has at least one column and one row.
					tableDefNode = xmlDoc.SelectSingleNode("//*[section[@type='tables']/table[columns/column and rows/row]]");
				}
				if (tableDefNode != null)
				{	
					return Load(tableDefNode);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.Load(stream): " + ex.Message);
			}
			return false;
		}

		public bool Load(XmlNode tableNode)
		{
			try
			{
				if (tableNode == null)
				{
					return false;
				}
				// Clear runs first, so a load that fails partway leaves the table cleared or only
				// partly filled, not in its previous state.
				Clear();

				Ident = tableNode.GetAttributeAsString("ident", "");

				if (!LoadDisplayProperties(tableNode))
				{
					return false;
				}
				// Styles load before table data so the table's style name can be found, and images
				// load before cells.
				if (!LoadStyles(tableNode))
				{
					return false;
				}
				if (!LoadEmbeddedImages(tableNode.OwnerDocument))
				{
					return false;
				}
				if (!LoadTableData(tableNode))
				{
					return false;
				}
				if (!LoadAdditionalSections(tableNode))
				{
					return false;
				}
				// Cleared last, so that no selection from before the load remains.
				if (Selection != null)
				{
					Selection.Clear();
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.Load(XmlNode): " + ex.Message);
			}
			return false;
		}

		protected virtual bool LoadAdditionalSections(XmlNode tableNode)
		{
			bool res = true;
			return res;
		}

		private bool LoadDisplayProperties(XmlNode parentNode)
		{
			try
			{
				// A missing display-properties section is not an error; the values reset by Clear
				// stay.
				string xpath = "section[@type='" + XmlTags.DisplayProperties + "']";
				XmlNode displayPropsNode = parentNode.SelectSingleNode(xpath);
				if (displayPropsNode == null)
				{
					return true;
				}

				this.Display.DrawingLayer = displayPropsNode.GetAttributeAsInt(XmlTags.DrawingLayer, DisplayProperties.Default.DrawingLayer);
				XmlNode geometryNode = displayPropsNode.SelectSingleNode(XmlTags.Geometry);
				LoadGeometricProperties(geometryNode);

				XmlNode apperanceNode = displayPropsNode.SelectSingleNode(XmlTags.Apperance);
				LoadApperanceProperties(apperanceNode);

				return LoadAdditionalDisplayProperties(displayPropsNode);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.LoadStyles: " + ex.Message);
			}
			return false;
		}

		protected virtual void LoadGeometricProperties(XmlNode geometryNode)
		{
			if(geometryNode == null)
			{
				return;
			}
			// Each missing attribute falls back to the same DisplayProperties.Default value that
			// the save side compares against.
			this.Display.AnchorRight = geometryNode.GetAttributeAsBool(XmlTags.AnchorRight, DisplayProperties.Default.AnchorRight);
			this.Display.AnchorBottom = geometryNode.GetAttributeAsBool(XmlTags.AnchorBottom, DisplayProperties.Default.AnchorBottom);
			this.Display.ScaleX = geometryNode.GetAttributeAsDouble(XmlTags.ScaleX, DisplayProperties.Default.ScaleX);
			this.Display.ScaleY = geometryNode.GetAttributeAsDouble(XmlTags.ScaleY, DisplayProperties.Default.ScaleY);
			this.Display.Rotation = geometryNode.GetAttributeAsDouble(XmlTags.Rotation, DisplayProperties.Default.Rotation);
		}

		protected virtual void LoadApperanceProperties(XmlNode apperanceNode)
		{
			if(apperanceNode == null)
			{
				return;
			}
			this.Display.NumberOfRows = apperanceNode.GetAttributeAsInt(XmlTags.NumberOfRows, DisplayProperties.Default.NumberOfRows);
			this.Display.RowHeightForExport = apperanceNode.GetAttributeAsDouble(XmlTags.RowHeightForExport, DisplayProperties.Default.RowHeightForExport);
			this.Display.RepeatRows = apperanceNode.GetAttributeAsInt(XmlTags.RepeatRows, DisplayProperties.Default.RepeatRows);
			this.Display.FontSizeFactor = apperanceNode.GetAttributeAsDouble(XmlTags.FontScale, DisplayProperties.Default.FontSizeFactor);
			this.Display.AdditionalLineSpaceFactor = apperanceNode.GetAttributeAsDouble(XmlTags.LineSpace, DisplayProperties.Default.AdditionalLineSpaceFactor);
			this.Display.AdditionalCellSpaceFactor = apperanceNode.GetAttributeAsDouble(XmlTags.CellSpace, DisplayProperties.Default.AdditionalCellSpaceFactor);
		}


		/// <summary>
		///		Hook for derived classes.
		/// </summary>
		protected virtual bool LoadAdditionalDisplayProperties(XmlNode displayPropertiesNode)
		{
			bool res = true;
			return res;
		}

		private bool LoadStyles(XmlNode parentNode)
		{
			try
			{
				string xpath = "section[@type='styles']/style";
				XmlNodeList stylesNodes = parentNode.SelectNodes(xpath);
				if (stylesNodes == null)
				{
					return true;
				}

				foreach (XmlNode node in stylesNodes)
				{
					// Each style element is loaded into a new CellStyle and stored under the name
					// it reads. Elements whose Load returns false are skipped.
					CellStyle style = new CellStyle(null);
					if (style.Load(node))
					{
						AddOrUpdateStyle(style);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.LoadStyles: " + ex.Message);
			}
			return false;
		}

		private bool LoadEmbeddedImages(XmlDocument doc)
		{
			try
			{
				if (doc == null)
				{
					return false;
				}
				if (this.ImageManager == null)
				{
					return false;
				}
				// The old images are dropped even if the document has no binary-data section.
				this.ImageManager.Clear();

				// The search starts at the document root, not at the table node, so the first
				// binary-data section in the whole document is used.
				String xpath = "//section[@type='binary-data']";
				var binarySection = doc.SelectSingleNode(xpath);
				if (binarySection != null)
				{
					return this.ImageManager.LoadEmbeddedImages(binarySection);
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.LoadEmbeddedImages: " + ex.Message);
			}
			return false;
		}

		private bool LoadTableData(XmlNode parentNode)
		{
			try
			{
				string xpath = "section[@type='tables']/table";
				XmlNode tableNode = parentNode.SelectSingleNode(xpath);
				// A missing table element still counts as success and leaves the table empty.
				if (tableNode != null)
				{
					this.Name = tableNode.GetAttributeAsString("name", "");

					var style = GetStyle(tableNode.GetAttributeAsString("style", ""));
					if (style != null)
					{
						this.CellStyle = style;
					}
					else
					{
						// An unknown or missing style name keeps the current style name and resets
						// its values to the built-in defaults.
						SetDefaultCellStyle();
					}

					// Columns and rows load before the cells so SetCell can check positions
					// against the loaded sizes.
					if (!Columns.Load(tableNode))
					{
						return false;
					}

					if (!Rows.Load(tableNode))
					{
						return false;
					}

					if (!LoadCells(tableNode))
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.LoadTableData: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// A cell's position comes only from the order of row and cell elements. If CellReader
		/// yields null or a SubCell, or a span runs past the grid, SetCell refuses it and the
		/// position keeps what it had. So SubCells made for an earlier origin in the row stay in
		/// place.
		/// </summary>
		private bool LoadCells(XmlNode tableNode)
		{
			try
			{
				XmlNodeList rows = tableNode.SelectNodes("rows/row");
				for (var rowNr = 0; rowNr < rows.Count; rowNr++)
				{
					XmlNode xmlRow = rows[rowNr];

					string xpath = "cell";
					XmlNodeList cells = xmlRow.SelectNodes(xpath);
					if (cells != null && cells.Count > 0)
					{
						for (var colNr = 0; colNr < cells.Count; colNr++)
						{
							XmlNode cellNode = cells[colNr];
							CellBase cell = m_CellReader.CreateFromXML(cellNode);
							this.SetCell(rowNr, colNr, cell);
						}
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.LoadCells: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Missing, empty or unreadable files give false rather than an exception.
		/// </summary>
		public static bool ContainsValidTableDefinition(string fileName)
		{
			try
			{
				if (string.IsNullOrEmpty(fileName))
				{
					return false;
				}

				if (!File.Exists(fileName))
				{
					return false;
				}

				using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					return ContainsValidTableDefinition(stream);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.ContainsValidTableDefinition(fileName): " + ex.Message);
			}
			return false;
		}

		public static bool ContainsValidTableDefinition(Stream stream)
		{
			try
			{
				var xmlDoc = new XmlDocument();
				if (!xmlDoc.Load(stream, out bool _))
				{
					return false;
				}

				// Same test as the second search in Load(Stream); a document passes only if some
				// element holds a tables section whose table has columns and rows.
				String xpath = "//*[section[@type='tables']/table[columns/column and rows/row]]";
				var tablesNode = xmlDoc.SelectSingleNode(xpath);
				if (tablesNode == null)
				{
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.ContainsValidTableDefinition(stream): " + ex.Message);
			}
			return false;
		}
		public void Accept(ITableVisitor visitor)
		{
			// Double dispatch: the visitor receives this table, so it can call its Visit overload
			// for Table2D.
			visitor.Visit(this);
		}

		public virtual MemoryStream ToCirc(ref ToCircExportParams exportParams)
		{
			try
			{
				// Export is left to TableExporter; any exception is traced and turned into a null
				// result.
				var exporter = new TableExporter(this);
				return exporter.ExportAsClassicFTTableCirc(ref exportParams
					, true, false, true);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.ToCirc: " + ex.Message);
			}
			return null;
		}

		public virtual bool ToCsv(TextTableExportParams exportParams)
		{
			try
			{
				var exporter = new TableExporter(this);
				return exporter.ExportAsCsv(exportParams);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.ToCsv: " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Writes the table under a table-definition element, the form that Load(Stream) looks for
		/// first, and link references are left out by default. Disposing the writer flushes it; the
		/// stream stays open unless settings ask XmlWriter to close it.
		/// </summary>
		public bool WriteTo(Stream stream, XmlWriterSettings settings = null,
			bool exportInternalLinkReferences = false)
		{
			try
			{
				var doc = new XmlDocument();
				var e = ToXmlElement(doc, XmlTags.TableDefinition, exportInternalLinkReferences);
				if (e != null)
				{
					using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings))
					{
						e.WriteTo(xmlWriter);
					}
					return true;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Table2D.WriteTo(Stream): " + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Writes into the caller's writer without flushing or closing it.
		/// </summary>
		public bool WriteTo(XmlWriter writer, bool exportInternalLinkReferences = false)
		{
			try
			{
				var doc = new XmlDocument();
				var e = ToXmlElement(doc, XmlTags.TableDefinition, exportInternalLinkReferences);
				if (e != null)
				{
					e.WriteTo(writer);
					return true;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in Tabl2D.WriteTo(XmlWriter): " + ex.Message);
			}
			return false;
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Runs once: the flag stops a second Dispose, or the finalizer after Dispose, from
			// releasing the ImageManager again.
			if (!m_Disposed)
			{
				this.ImageManager.Dispose();

				m_Disposed = true;
			}
		}

		~Table2D()
		{
			this.Dispose(false);
		}
		
		/// <summary>
		/// Element and attribute names of the XML format. Some load code uses the same names as
		/// literal strings ("ident", "name", "style", and the styles and tables section paths), and
		/// those must be kept in step with these constants.
		/// </summary>
		private static class XmlTags
		{
			public const string Root = "fluidtools";
			public const string TableDefinition = "table-definition";
			public const string Creator = "creator";
			public const string CreatorValue = "FluidTools Tables";
			public const string Version = "version";
			public const string VersionValue = "1.0";
			public const string Section = "section";
			public const string Type = "type";
			public const string Styles = "styles";
			public const string Tables = "tables";
			public const string Table = "table";
			public const string TableName = "name";
			public const string Rows = "rows";
			public const string Row = "row";
			public const string Cell = "cell";
			public const string Style = "style";
			public const string Name = "name";
			public const string SymbolGraphics = "symbol-graphics";
			public const string Symbol = "symbol";
			public const string CircuitObjects = "circuit-objects";
			public const string Macro = "macro";
			public const string X1 = "x1";
			public const string Y1 = "y1";
			public const string Ident = "ident";
			public const string SymbolRef = "symbol-ref";
			public const string BinaryData = "binary-data";
			public const string TextBox = "text-box";
			public const string Value = "value";
			public const string Text = "text";
			public const string IsLink = "is-link";
			public const string Group = "group";
			public const string BackgroundImage = "bg-image";
			public const string Component = "component";
			public const string AutoSize = "auto-size";
			public const string Width = "width";
			public const string Height = "height";
			public const string ImageElement = "img";
			public const string BinaryRef = "binary-ref";
			public const string Source = "src";
			public const string SymbolLayer = "symbol-layer";
			public const string BackgroundImageSizeMode = "bg-image-size-mode";
			public const string UserData = "user-data";
			public const string attribute = "attribute";
			public const string name = "name";
			public const string value = "value";

			/// <summary>
			/// Attribute and element names for the display-properties section; each of these
			/// attributes is written only when its value differs from DisplayProperties.Default.
			/// </summary>
			internal static readonly string DisplayProperties = "display-properties";
			internal static readonly string DrawingLayer = "layer-ref";
			internal static readonly string Geometry = "geometry";
			internal static readonly string AnchorRight = "anchor-right";
			internal static readonly string AnchorBottom = "anchor-bottom";
			internal static readonly string ScaleX = "scale-x";
			internal static readonly string ScaleY = "scale-y";
			internal static readonly string Rotation = "rotation";
			internal static readonly string Apperance = "apperance";
			internal static readonly string NumberOfRows = "max-rows";
			internal static readonly string RowHeightForExport = "row-height-for-export";
			internal static readonly string RepeatRows = "repeat-rows";
			internal static readonly string FontScale = "font-scale";
			internal static readonly string LineSpace = "line-space";
			internal static readonly string CellSpace = "cell-space";
		}
	}
}
