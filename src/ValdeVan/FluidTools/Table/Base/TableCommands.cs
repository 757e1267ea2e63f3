/*
 * Undoable table edits: row height, column width, cell alignment, font style flags, font size,
 * font family and font color. Each command has a private constructor reached only through a static
 * Create, which returns null when there is nothing to do or an exception occurs, so callers must
 * check for null. The constructor snapshots the old values at Create time, either by row or column
 * index or per selected cell as MemberHolder entries. Execute writes the new value and Undo writes
 * the snapshot back. Create, Execute and Undo catch exceptions and write them to the trace output,
 * so Execute signals failure only by returning false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValdeVan.Common;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Table.Base
{
	#region Resize

	public class RowResizeCommand : IUndoableCommand, ICommand
	{
		private Table2D m_Table;
		private int m_Row;
		private double m_OldSize;
		private double m_NewSize;

		/// <summary>
		/// Returns null for a null table, a negative height, a row the table does not report as
		/// valid, or a change under 0.01. For example, a row of height 20.0 with newHeight 20.005
		/// differs by 0.005 and yields no command, while a height of exactly 0 is accepted.
		/// </summary>
		public static RowResizeCommand Create( Table2D table, int row, double newHeight )
		{
			try
			{
				if(table == null )
				{
					return null;
				}
				if(newHeight < 0)
				{
					return null;
				}
				if(!table.Rows.IsValid( row ))
				{
					return null;
				}
				if(Math.Abs( table.Rows[row].Height - newHeight ) < 0.01)
				{
					return null;
				}

				return new RowResizeCommand( table, row, newHeight );
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in RowResizeCommand.Create: " + ex.Message );
			}
			return null;
		}

		private RowResizeCommand( Table2D table, int row, double newHeight )
		{
			m_Table = table;
			m_Row = row;
			// The old height is read once here, so Undo restores the value from creation time even
			// if the row changed between Create and Execute.
			m_OldSize = table.Rows[row].Height;
			m_NewSize = newHeight;
		}

		public bool Execute()
		{
			try
			{
				// The target is an absolute value, not a delta, so running Execute twice leaves
				// the same height.
				m_Table.Rows[m_Row].Height = m_NewSize;
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in RowResizeCommand.Execute: " + ex.Message );
			}
			return false;
		}

		public void Undo()
		{
			try
			{
				m_Table.Rows[m_Row].Height = m_OldSize;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in RowResizeCommand.Undo: " + ex.Message );
			}
		}
	}
	

	/// <summary>
	/// Mirrors RowResizeCommand for a column's width, with the same non-negative rule and 0.01
	/// no-change threshold. Validity is checked through IsValidColumn instead of IsValid.
	/// </summary>
	public class ColumnResizeCommand : IUndoableCommand, ICommand
	{
		private Table2D m_Table;
		private int m_Column;
		private double m_OldSize;
		private double m_NewSize;

		public static ColumnResizeCommand Create( Table2D table, int column, double newWidth )
		{
			try
			{
				if(table == null )
				{
					return null;
				}
				if(newWidth < 0)
				{
					return null;
				}
				if(!table.Columns.IsValidColumn( column ))
				{
					return null;
				}
				if(Math.Abs( table.Columns[column].Width - newWidth ) < 0.01)
				{
					return null;
				}

				return new ColumnResizeCommand( table, column, newWidth );
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ColumnResizeCommand.Create: " + ex.Message );
			}
			return null;
		}

		private ColumnResizeCommand( Table2D table, int column, double newWidth )
		{
			m_Table = table;
			m_Column = column;
			// Captured at construction like the row height, so Undo returns to the width seen at
			// Create time.
			m_OldSize = table.Columns[column].Width;
			m_NewSize = newWidth;
		}

		public bool Execute()
		{
			try
			{
				m_Table.Columns[m_Column].Width = m_NewSize;
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ColumnResizeCommand.Execute: " + ex.Message );
			}
			return false;
		}

		public void Undo()
		{
			try
			{
				m_Table.Columns[m_Column].Width = m_OldSize;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ColumnResizeCommand.Undo: " + ex.Message );
			}
		}
	}

	#endregion

	#region Alignment

	/// <summary>
	/// Immutable record of a cell position and its old value, boxed as object. Each Undo must cast
	/// Value back to exactly the type that was stored, since unboxing to another type throws. That
	/// exception is caught and logged, and it stops the restore loop for the remaining cells.
	/// </summary>
	struct MemberHolder
	{
		private readonly int m_Row;
		private readonly int m_Column;
		private readonly object m_Value;

		public int Row { get { return m_Row; } }
		public int Column { get { return m_Column; } }
		public object Value { get { return m_Value; } }
		
		public MemberHolder(int row, int column, object value)
		{
			m_Row = row;
			m_Column = column;
			m_Value = value;
		}
	}


	public class HorizontalAlignmentCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		/// <summary>
		/// One entry per cell in the selection at construction, so later selection changes do not
		/// alter which cells this command touches.
		/// </summary>
		private readonly List<MemberHolder> m_PreviousAlignments = new List<MemberHolder>();
		private readonly PositioningAlignment m_NewAlignment;

		public static HorizontalAlignmentCommand Create( Table2D table, PositioningAlignment newAlignment )
		{
			try
			{
				// Needs a non-empty selection; the alignment value itself is not checked.
				if(table != null && !table.Selection.IsEmpty)
				{
					return new HorizontalAlignmentCommand( table, newAlignment) ;
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in HorizontalAlignmentCommand.Create: " + ex.Message );
			}
			return null;
		}

		private HorizontalAlignmentCommand( Table2D table, PositioningAlignment newAlignment )
		{
			m_Table = table;
			m_NewAlignment = newAlignment;
			// Cells are stored by row and column, not by reference, so Execute and Undo look each
			// one up again through GetMainCell.
			foreach( CellBase cell in table.Selection.Cells )
			{
				m_PreviousAlignments.Add( new MemberHolder(cell.Row, cell.Column, cell.HorizontalAlignment));
			}
		}

		public bool Execute()
		{
			try
			{
				foreach( MemberHolder previousAlignment in m_PreviousAlignments )
				{
					CellBase cell = m_Table.GetMainCell( previousAlignment.Row, previousAlignment.Column );

					// Positions that no longer yield a cell are skipped, and the method still
					// returns true.
					if(cell != null )
					{
						cell.HorizontalAlignment = m_NewAlignment;
					}
				}
				// If an exception stops the loop, cells already changed stay changed and false is
				// returned, while Undo can still restore every captured cell.
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in HorizontalAlignmentCommand.Execute: " + ex.Message );
			}
			return false;

		}

		public void Undo()
		{
			try
			{
				foreach( MemberHolder previousAlignment in m_PreviousAlignments )
				{
					CellBase cell = m_Table.GetMainCell( previousAlignment.Row, previousAlignment.Column );

					if(cell != null )
					{
						// Each cell gets back its own captured value, so a selection that had
						// mixed alignments regains that mix.
						m_Table.GetMainCell( previousAlignment.Row, previousAlignment.Column ).HorizontalAlignment = (PositioningAlignment)previousAlignment.Value;
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in HorizontalAlignmentCommand.Undo: " + ex.Message );
			}
		}
	}

	/// <summary>
	/// Uses the same snapshot, apply and restore flow as HorizontalAlignmentCommand, but for
	/// VerticalAlignment.
	/// </summary>
	public class VerticalAlignmentCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		private readonly List<MemberHolder> m_PreviousAlignments = new List<MemberHolder>();
		private readonly VerticalAlignment m_NewAlignment;

		public static VerticalAlignmentCommand Create( Table2D table, VerticalAlignment newAlignment )
		{
			try
			{
				if(table != null && !table.Selection.IsEmpty)
				{
					return new VerticalAlignmentCommand( table, newAlignment) ;
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in VerticalAlignmentCommand.Create: " + ex.Message );
			}
			return null;
		}

		private VerticalAlignmentCommand( Table2D table, VerticalAlignment newAlignment )
		{
			m_Table = table;
			m_NewAlignment = newAlignment;
			foreach( CellBase cell in table.Selection.Cells )
			{
				// The value is boxed as VerticalAlignment, which is the type Undo casts back to.
				m_PreviousAlignments.Add( new MemberHolder(cell.Row, cell.Column, cell.VerticalAlignment));
			}
		}

		public bool Execute()
		{
			try
			{
				foreach( MemberHolder previousAlignment in m_PreviousAlignments )
				{
					CellBase cell = m_Table.GetMainCell( previousAlignment.Row, previousAlignment.Column );

					if(cell != null )
					{
						cell.VerticalAlignment = m_NewAlignment ;
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in VerticalAlignmentCommand.Execute: " + ex.Message );
			}
			return false;

		}

		public void Undo()
		{
			try
			{
				foreach ( MemberHolder previousAlignment in m_PreviousAlignments )
				{
					CellBase cell = m_Table.GetMainCell( previousAlignment.Row, previousAlignment.Column );

					if ( cell != null )
					{
						m_Table.GetMainCell( previousAlignment.Row, previousAlignment.Column ).VerticalAlignment = (VerticalAlignment) previousAlignment.Value;
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in VerticalAlignmentCommand.Undo: " + ex.Message );
			}
		}
	}

	#endregion

	#region Styles

	/// <summary>
	/// Toggles bold over the whole selection, taking the direction from the focus cell only. A
	/// mixed selection therefore becomes uniformly bold or uniformly not bold.
	/// </summary>
	public class BoldCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		private readonly List<MemberHolder> m_PreviousCellValues = new List<MemberHolder>();
		private readonly bool m_MakeBold;

		public static BoldCommand Create( Table2D table )
		{
			try
			{
				// FocusCell must be present because the constructor reads its style to choose
				// between setting and clearing.
				if(table != null && !table.Selection.IsEmpty && table.Selection.FocusCell != null)
				{
					return new BoldCommand( table) ;
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine( "Exception in BoldCommand.Create: " + ex.Message );
			}
			return null;
		}

		private BoldCommand( Table2D table )
		{
			m_Table = table;
			// Example: a focus cell with Bold|Italic makes m_MakeBold false. A selected cell with
			// Bold|Underline then becomes Underline, and a Regular cell stays Regular.
			if ( ( ( table.Selection.FocusCell.CellStyle.FontStyle & System.Drawing.FontStyle.Bold ) == System.Drawing.FontStyle.Bold ) )
			{
				m_MakeBold = false;
			}
			else
			{
				m_MakeBold = true;
			}
			foreach ( CellBase cell in table.Selection.Cells )
			{
				// The whole FontStyle is saved, not just the bold bit, so Undo restores every flag
				// as it was.
				m_PreviousCellValues.Add( new MemberHolder( cell.Row, cell.Column, cell.CellStyle.FontStyle ) );
			}
		}

		public bool Execute()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell == null )
					{
						continue;
					}

					if ( m_MakeBold )
					{
						// OR with Bold and AND with its complement change only the Bold bit and
						// keep the cell's other style flags.
						cell.CellStyle.FontStyle = cell.CellStyle.FontStyle | System.Drawing.FontStyle.Bold;
					}
					else
					{
						cell.CellStyle.FontStyle = cell.CellStyle.FontStyle & ~System.Drawing.FontStyle.Bold;
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in BoldCommand.Execute: " + ex.Message );
			}
			return false;

		}

		public void Undo()
		{
			
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						// Writes back the full saved FontStyle, which also reverts any other flag
						// changes made to this cell after the command ran.
						cell.CellStyle.FontStyle = (System.Drawing.FontStyle)previousValue.Value;
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in BoldCommand.Undo: " + ex.Message );
			}
		}
	}

	/// <summary>
	/// Same toggle pattern as BoldCommand for the Italic flag. The focus cell's Italic bit chooses
	/// set or clear for every selected cell, and Undo restores each cell's full saved FontStyle.
	/// </summary>
	public class ItalicCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		private readonly List<MemberHolder> m_PreviousCellValues = new List<MemberHolder>();
		private readonly bool m_MakeItalic;

		public static ItalicCommand Create( Table2D table )
		{
			try
			{
				if(table != null && !table.Selection.IsEmpty && table.Selection.FocusCell != null)
				{
					return new ItalicCommand( table) ;
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ItalicCommand.Create: " + ex.Message );
			}
			return null;
		}

		private ItalicCommand( Table2D table )
		{
			m_Table = table;
			// If the focus cell is already italic, Italic is cleared on every selected cell;
			// otherwise it is set on every selected cell.
			if ( ( ( table.Selection.FocusCell.CellStyle.FontStyle & System.Drawing.FontStyle.Italic ) == System.Drawing.FontStyle.Italic ) )
			{
				m_MakeItalic = false;
			}
			else
			{
				m_MakeItalic = true;
			}
			foreach ( CellBase cell in table.Selection.Cells )
			{
				m_PreviousCellValues.Add( new MemberHolder( cell.Row, cell.Column, cell.CellStyle.FontStyle ) );
			}
		}

		public bool Execute()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell == null )
					{
						continue;
					}

					if ( m_MakeItalic )
					{
						// Only the Italic bit changes; bold, underline and strikeout bits pass
						// through untouched.
						cell.CellStyle.FontStyle = cell.CellStyle.FontStyle | System.Drawing.FontStyle.Italic;
					}
					else
					{
						cell.CellStyle.FontStyle = cell.CellStyle.FontStyle & ~System.Drawing.FontStyle.Italic;
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ItalicCommand.Execute: " + ex.Message );
			}
			return false;

		}

		public void Undo()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						cell.CellStyle.FontStyle = (System.Drawing.FontStyle)previousValue.Value;
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ItalicCommand.Undo: " + ex.Message );
			}
		}
	}


	/// <summary>
	/// Same toggle pattern as BoldCommand for the Underline flag, decided by the focus cell and
	/// restored from each cell's full saved FontStyle.
	/// </summary>
	public class UnderlineCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		private readonly List<MemberHolder> m_PreviousCellValues = new List<MemberHolder>();
		private readonly bool m_MakeUnderline;

		public static UnderlineCommand Create( Table2D table )
		{
			try
			{
				if(table != null && !table.Selection.IsEmpty && table.Selection.FocusCell != null)
				{
					return new UnderlineCommand( table) ;
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine( "Exception in UnderlineCommand.Create: " + ex.Message );
			}
			return null;
		}

		private UnderlineCommand( Table2D table )
		{
			m_Table = table;
			// An underlined focus cell means remove Underline from the selection; otherwise add
			// it.
			if ( ( ( table.Selection.FocusCell.CellStyle.FontStyle & System.Drawing.FontStyle.Underline ) == System.Drawing.FontStyle.Underline ) )
			{
				m_MakeUnderline = false;
			}
			else
			{
				m_MakeUnderline = true;
			}
			foreach ( CellBase cell in table.Selection.Cells )
			{
				m_PreviousCellValues.Add( new MemberHolder( cell.Row, cell.Column, cell.CellStyle.FontStyle ) );
			}
		}

		public bool Execute()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell == null )
					{
						continue;
					}

					if ( m_MakeUnderline )
					{
						cell.CellStyle.FontStyle = cell.CellStyle.FontStyle | System.Drawing.FontStyle.Underline;
					}
					else
					{
						// Clearing a bit that is already clear leaves the style unchanged, so
						// cells without Underline are unaffected.
						cell.CellStyle.FontStyle = cell.CellStyle.FontStyle & ~System.Drawing.FontStyle.Underline;
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in UnderlineCommand.Execute: " + ex.Message );
			}
			return false;

		}

		public void Undo()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						cell.CellStyle.FontStyle = (System.Drawing.FontStyle)previousValue.Value;
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in UnderlineCommand.Undo: " + ex.Message );
			}
		}
	}

	/// <summary>
	/// Same toggle pattern as BoldCommand for the Strikeout flag, decided by the focus cell and
	/// restored from each cell's full saved FontStyle.
	/// </summary>
	public class StrikeoutCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		private readonly List<MemberHolder> m_PreviousCellValues = new List<MemberHolder>();
		private readonly bool m_MakeStrikeout;

		public static StrikeoutCommand Create( Table2D table )
		{
			try
			{
				if(table != null && !table.Selection.IsEmpty && table.Selection.FocusCell != null)
				{
					return new StrikeoutCommand( table) ;
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine( "Exception in StrikeoutCommand.Create: " + ex.Message );
			}
			return null;
		}

		private StrikeoutCommand( Table2D table )
		{
			m_Table = table;
			// A struck-out focus cell means remove Strikeout from the selection; otherwise add it.
			if ( ( ( table.Selection.FocusCell.CellStyle.FontStyle & System.Drawing.FontStyle.Strikeout ) == System.Drawing.FontStyle.Strikeout ) )
			{
				m_MakeStrikeout = false;
			}
			else
			{
				m_MakeStrikeout = true;
			}
			foreach ( CellBase cell in table.Selection.Cells )
			{
				m_PreviousCellValues.Add( new MemberHolder( cell.Row, cell.Column, cell.CellStyle.FontStyle ) );
			}
		}

		public bool Execute()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell == null )
					{
						continue;
					}

					if ( m_MakeStrikeout )
					{
						cell.CellStyle.FontStyle = cell.CellStyle.FontStyle | System.Drawing.FontStyle.Strikeout;
					}
					else
					{
						// Example: Strikeout|Bold becomes Bold, keeping the other flag.
						cell.CellStyle.FontStyle = cell.CellStyle.FontStyle & ~System.Drawing.FontStyle.Strikeout;
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in StrikeoutCommand.Execute: " + ex.Message );
			}
			return false;
		}

		public void Undo()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						cell.CellStyle.FontStyle = (System.Drawing.FontStyle)previousValue.Value;
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in StrikeoutCommand.Undo: " + ex.Message );
			}
		}

	}

	/// <summary>
	/// Sets one size on every selected cell. The emSize argument is written unchanged into
	/// FontSizeInCm and is not range-checked by Create.
	/// </summary>
	public class ChangeFontSizeCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		private readonly List<MemberHolder> m_PreviousCellValues = new List<MemberHolder>();
		private readonly double m_NewFontSize;

		public static ChangeFontSizeCommand Create( Table2D table, double emSize )
		{
			try
			{
				if(table != null && !table.Selection.IsEmpty)
				{
					return new ChangeFontSizeCommand(table, emSize );
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeFontSizeCommand.Create: " + ex.Message );
			}
			return null;
		}

		private ChangeFontSizeCommand( Table2D table, double emSize )
		{
			m_Table = table;
			m_NewFontSize = emSize;
			foreach ( CellBase cell in table.Selection.Cells )
			{
				// Old sizes are kept per cell, so Undo restores cells that had different sizes
				// individually.
				m_PreviousCellValues.Add( new MemberHolder( cell.Row, cell.Column, cell.CellStyle.FontSizeInCm ) );
			}
		}

		public bool Execute()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						cell.CellStyle.FontSizeInCm = m_NewFontSize ;
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeFontSizeCommand.Execute: " + ex.Message );
			}
			return false;

		}

		public void Undo()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						// The cast must match the type boxed in the constructor, or the restore
						// stops at this cell.
						cell.CellStyle.FontSizeInCm = (double)previousValue.Value;
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeFontSizeCommand.Undo: " + ex.Message );
			}
		}
	}

	/// <summary>
	/// Applies one font family name to every selected cell. The name is passed through unchecked,
	/// so null or an unknown name reaches CellStyle.FontFamily as it is.
	/// </summary>
	public class ChangeFontFamilyCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		private readonly List<MemberHolder> m_PreviousCellValues = new List<MemberHolder>();
		private readonly string m_NewFontFamily;

		public static ChangeFontFamilyCommand Create( Table2D table, string fontFamily )
		{
			try
			{
				if(table != null && !table.Selection.IsEmpty)
				{
					return new ChangeFontFamilyCommand(table, fontFamily );
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeFontFamilyCommand.Create: " + ex.Message );
			}
			return null;
		}

		private ChangeFontFamilyCommand( Table2D table, string fontFamily)
		{
			m_Table = table;
			m_NewFontFamily = fontFamily;
			foreach ( CellBase cell in table.Selection.Cells )
			{
				m_PreviousCellValues.Add( new MemberHolder( cell.Row, cell.Column, cell.CellStyle.FontFamily ) );
			}
		}

		public bool Execute()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						cell.CellStyle.FontFamily = m_NewFontFamily;
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeFontFamilyCommand.Execute: " + ex.Message );
			}
			return false;

		}

		public void Undo()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						// A cast to string also succeeds for a null value, so a cell that had no
						// family gets null back.
						cell.CellStyle.FontFamily = (string)previousValue.Value;
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeFontFamilyCommand.Undo: " + ex.Message );
			}
		}
	}

	/// <summary>
	/// Changes the font color of each selected cell, holding colors as ARGB integers both for the
	/// new value and for the snapshot.
	/// </summary>
	public class ChangeColorCommand : IUndoableCommand, ICommand
	{
		private readonly Table2D m_Table;
		private readonly List<MemberHolder> m_PreviousCellValues = new List<MemberHolder>();
		private readonly int m_NewColor;

		public static ChangeColorCommand Create( Table2D table, int argbColor )
		{
			try
			{
				if(table != null && !table.Selection.IsEmpty)
				{
					return new ChangeColorCommand(table, argbColor );
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeColorCommand.Create: " + ex.Message );
			}
			return null;
		}

		private ChangeColorCommand( Table2D table, int argbColor)
		{
			m_Table = table;
			m_NewColor = argbColor;
			foreach ( CellBase cell in table.Selection.Cells )
			{
				// ToArgb keeps only the 32-bit ARGB value, so Undo rebuilds an unnamed Color. For
				// example, Color.Red comes back with the same ARGB value but without its
				// known-color name.
				m_PreviousCellValues.Add( new MemberHolder( cell.Row, cell.Column, cell.FontColor.ToArgb() ) );
			}
		}

		public bool Execute()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						// Color.FromArgb reads the int as alpha in the top byte, then red, green
						// and blue, so an argbColor with alpha 0 yields a fully transparent color.
						cell.FontColor = Color.FromArgb(m_NewColor);
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeColorCommand.Execute: " + ex.Message );
			}
			return false;

		}

		public void Undo()
		{
			try
			{
				foreach ( MemberHolder previousValue in m_PreviousCellValues )
				{
					CellBase cell = m_Table.GetMainCell( previousValue.Row, previousValue.Column );

					if ( cell != null )
					{
						cell.FontColor = Color.FromArgb((int)previousValue.Value);
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in ChangeColorCommand.Undo: " + ex.Message );
			}
		}
	}
	#endregion
}
