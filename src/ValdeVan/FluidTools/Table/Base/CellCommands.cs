/*
 * Undoable row and column edits for a Table2D: inserting or deleting one row or column at a given
 * index. Each command is built only through its static Create. Create checks the table and the
 * index, and it returns null when they don't fit or when an exception occurs; exceptions are also
 * logged to Trace. Execute and Undo both act on the stored index. When several of these commands
 * are undone, they must run in reverse order of execution, so that each index again names the same
 * row or column. The delete commands keep what they remove so that Undo can put it back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ValdeVan.FluidTools.Table.Base
{
  public class InsertRowCommand : IUndoableCommand, ICommand
  {
    private readonly Table2D m_Table;
    private readonly int              m_RowIndex;
    private readonly IRowProperties m_RowProperties;

    public static InsertRowCommand Create(Table2D table, int rowIndex, IRowProperties rowProperties) 
    {
      try 
      {
        // The index may equal Rows.Count. For a table with 3 rows, 0 through 3 pass, with 3 being
        // the slot after the last row, while -1 or 4 make Create return null.
        if(table != null &&
           rowIndex >= 0 && 
           rowIndex <= table.Rows.Count) 
        {
          return new InsertRowCommand(table, rowIndex, rowProperties);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertRowCommand.Create: " + ex.Message);
      }
      return null;
    }

    private InsertRowCommand(Table2D table, int rowIndex, IRowProperties rowProperties) 
    {
      m_Table    = table;
      m_RowIndex = rowIndex;
      // Properties are optional. When given, the command stores what CreateCopy returns instead of
      // the caller's instance. With null the field stays null, and null is what Execute passes to
      // Insert.
      if(rowProperties != null) 
      {
        m_RowProperties = rowProperties.CreateCopy();
      }
    }

    public bool Execute() 
    {
      try 
      {
        m_Table.Rows.Insert(m_RowIndex, m_RowProperties);
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertRowCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        // This removes whatever row sits at the stored index now. That is the inserted row only if
        // no other edit has shifted the rows since Execute.
        m_Table.Rows.RemoveAt(m_RowIndex);
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertRowCommand.Undo: " + ex.Message);
      }
    }
  }

  public class InsertColumnCommand : IUndoableCommand, ICommand
  {
    private readonly Table2D m_Table;
    private readonly int m_ColumnIndex;

    public static InsertColumnCommand Create(Table2D table, int columnIndex) 
    {
      try 
      {
        if(table != null &&
           columnIndex >= 0 &&
           columnIndex <= table.Columns.Count) 
        {
          return new InsertColumnCommand(table, columnIndex);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertColumnCommand.Create: " + ex.Message);
      }
      return null;
    }

    private InsertColumnCommand(Table2D table, int columnIndex) 
    {
      m_Table       = table;
      m_ColumnIndex = columnIndex;
    }

    public bool Execute() 
    {
      try 
      {
        // Columns are always inserted with null properties; only row insertion takes properties.
        m_Table.Columns.Insert(m_ColumnIndex, null);
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertColumnCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        m_Table.Columns.RemoveAt(m_ColumnIndex);
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertColumnCommand.Undo: " + ex.Message);
      }
    }
  }

  public class DeleteRowCommand : IUndoableCommand, ICommand
  {
    private readonly Table2D m_Table;
    private readonly int m_RowIndex;
    private IRowProperties m_RowContent;
    private Dictionary<Position, CellBase> m_PreservedCells;

    public static DeleteRowCommand Create(Table2D table, int rowIndex) 
    {
      try 
      {
        // Deleting needs at least two rows, so a one-row table makes Create return null and the
        // last row can never be removed this way.
        if(table != null &&
           table.Rows.IsValid(rowIndex) &&
           table.Rows.Count > 1)
        {
          return new DeleteRowCommand(table, rowIndex);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteRowCommand.Create: " + ex.Message);
      }
      return null;
    }

    private DeleteRowCommand(Table2D table, int rowIndex) 
    {
      m_Table    = table;
      m_RowIndex = rowIndex;
    }

    public bool Execute() 
    {
      try 
      {
        // Checked again at execution because the table may have shrunk since Create. If it now has
        // one row, or the index is past the end, nothing is removed and false is returned.
        if(m_Table.Rows.Count > 1 && m_RowIndex < m_Table.Rows.Count)
        {
          // The row's properties are read before removal. A fresh dictionary is handed to RemoveAt
          // on every Execute, and Undo later gives that same instance to Insert.
          m_RowContent = m_Table.Rows[m_RowIndex];
          m_PreservedCells = new Dictionary<Position, CellBase>();
          m_Table.Rows.RemoveAt(m_RowIndex, m_PreservedCells);
          return true;
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteRowCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        // Reinserts at the original index with the properties and dictionary stored by Execute. If
        // Execute never succeeded, both are still null.
        m_Table.Rows.Insert(m_RowIndex, m_RowContent, m_PreservedCells);
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteRowCommand.Undo: " + ex.Message);
      }
    }
  }

  public class DeleteColumnCommand : IUndoableCommand, ICommand
  {
    private readonly Table2D m_Table;
    private readonly int m_ColumnIndex;
    private IColumnProperties m_ColumnContent;
    private Dictionary<Position, CellBase> m_PreservedCells;

    public static DeleteColumnCommand Create(Table2D table, int columnIndex) 
    {
      try 
      {
        // Same rule as for rows: the index must pass IsValidColumn and at least two columns must
        // exist.
        if(table != null &&
           table.Columns.IsValidColumn(columnIndex) &&
           table.Columns.Count > 1) 
        {
          return new DeleteColumnCommand(table, columnIndex);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteColumnCommand.Create: " + ex.Message);
      }
      return null;
    }

    private DeleteColumnCommand(Table2D table, int columnIndex) 
    {
      m_Table       = table;
      m_ColumnIndex = columnIndex;
    }

    public bool Execute() 
    {
      try 
      {
        // Re-checked for the same reason as in DeleteRowCommand.Execute: the column count may have
        // changed since Create.
        if(m_Table.Columns.Count > 1 && m_ColumnIndex < m_Table.Columns.Count) 
        {
          m_ColumnContent = m_Table.Columns[m_ColumnIndex];
          m_PreservedCells = new Dictionary<Position, CellBase>();
          m_Table.Columns.RemoveAt(m_ColumnIndex, m_PreservedCells);
          return true;
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteColumnCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        m_Table.Columns.Insert(m_ColumnIndex, m_ColumnContent, m_PreservedCells);
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteColumnCommand.Undo: " + ex.Message);
      }
    }
  }
}
