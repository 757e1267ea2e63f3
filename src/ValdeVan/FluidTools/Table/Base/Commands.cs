/*
 * Undoable edits on the cells of a table: pasting a sub-table, clearing or replacing content,
 * replacing link references, changing the link flag, and setting, removing or embedding background
 * images. Each class follows one pattern. A static Create validates the arguments and returns null
 * on bad input or on any exception, which it logs to Trace. A private constructor records what
 * Undo needs, Execute applies the change and reports success, and Undo writes the recorded state
 * back. Several constructors read the old value when the command is built rather than at Execute,
 * so Undo restores the state seen at construction. DeleteContentCommand is assembled from
 * ChangeContentCommand and SwitchIsLinkCommand grouped by MacroCommand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ValdeVan.FluidTools.Table.Base
{
  public class InsertSubTableCommand : IUndoableCommand, ICommand 
  {
    private Table2D m_MasterTable;
    private Table2D m_SubTableToInsert;
    private Position m_InsertionPosition;
    private bool m_InsertContentOnly;

    /// <summary>
    /// Holds the table that InsertSubTable returned on the last Execute, which Undo pastes back at
    /// the same position. It stays null until a successful Execute.
    /// </summary>
    private Table2D m_PreservedCells;

    public static IUndoableCommand Create(Table2D masterTable, Table2D subTableToInsert, Position insertionPosition, bool insertContentOnly) 
    {
      try 
      {
        // Only the insertion position itself is validated; the size of the sub-table is not
        // checked before Execute.
        if(masterTable != null && 
           subTableToInsert != null && 
           masterTable.IsValidPosition(insertionPosition)) 
        {
          return new InsertSubTableCommand(masterTable, subTableToInsert, insertionPosition, insertContentOnly);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertSubTableCommand.Create: " + ex.Message);
      }
      return null;
    }

    private InsertSubTableCommand(Table2D masterTable, Table2D subTableToInsert, Position insertionPosition, bool insertContentOnly) 
    {
      m_MasterTable = masterTable;
      m_SubTableToInsert = subTableToInsert;
      m_InsertionPosition = insertionPosition;
      m_InsertContentOnly = insertContentOnly;
    }

    public bool Execute() 
    {
      try 
      {
        // A null return counts as failure: Execute returns false, and Undo later does nothing.
        m_PreservedCells = m_MasterTable.InsertSubTable(m_SubTableToInsert, m_InsertionPosition, m_InsertContentOnly);
        if(m_PreservedCells != null)
        {
          return true;
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertSubTableCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        if(m_PreservedCells != null)
        {
          // Content-only is always false here, whatever the original Execute used, so the
          // preserved table is inserted with the full flag.
          m_MasterTable.InsertSubTable(m_PreservedCells, m_InsertionPosition, false);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in InsertSubTableCommand.Undo: " + ex.Message);
      }
    }
  }

  public class DeleteContentCommand : IUndoableCommand, ICommand 
  {
    /// <summary>
    /// A single composite that holds every per-cell step, so the whole clear executes and undoes as
    /// one command.
    /// </summary>
    private readonly MacroCommand m_ChangeContentCommandMacro;

    public static DeleteContentCommand Create(Table2D table) 
    {
      try 
      {
        // Requires a non-null, non-empty selection; an empty selection yields null rather than a
        // command with no steps.
        if(table != null && 
           table.Selection != null && 
           !table.Selection.IsEmpty) 
        {
          return new DeleteContentCommand(table);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteContentCommand.Create(Table2D): " + ex.Message);
      }
      return null;
    }

    public static DeleteContentCommand Create(Table2D table, Position[] cellPositions) 
    {
      try 
      {
        // Requires at least one position; the positions themselves are not validated here.
        if(table != null && 
           cellPositions != null &&
           cellPositions.Length > 0) 
        {
          return new DeleteContentCommand(table, cellPositions);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteContentCommand.Create(Table2D, List<Position>): " + ex.Message);
      }
      return null;
    }

    /// <summary>
    /// Reads the selection's positions now, so later selection changes don't affect this command.
    /// For each position, a content change to null is queued. For cells whose IsLink is true, a
    /// SwitchIsLinkCommand follows, which will set the flag to false. For example, a plain cell
    /// plus a link cell gives three steps: null content, null content, link off.
    /// </summary>
    private DeleteContentCommand(Table2D table) 
    {
      List<IUndoableCommand> macroCommands = new List<IUndoableCommand>();
      foreach(Position position in table.Selection.Positions) 
      {
        macroCommands.Add(ChangeContentCommand.Create(table, position, null));
        if(table.GetMainCell(position).IsLink) 
        {
          macroCommands.Add(SwitchIsLinkCommand.Create(table, position));
        }
      }
      ICommand[] commands = macroCommands.ToArray();
      m_ChangeContentCommandMacro = MacroCommand.Create(commands);
    }
    /// <summary>
    /// Builds the same steps as the selection constructor, over the given positions in array order.
    /// </summary>
    private DeleteContentCommand(Table2D table, Position[] cellPositions) 
    {
      List<IUndoableCommand> macroCommands = new List<IUndoableCommand>();
      foreach(Position position in cellPositions) 
      {
        macroCommands.Add(ChangeContentCommand.Create(table, position, null));
        if(table.GetMainCell(position).IsLink) 
        {
          macroCommands.Add(SwitchIsLinkCommand.Create(table, position));
        }
      }
      ICommand[] commands = macroCommands.ToArray();
      m_ChangeContentCommandMacro = MacroCommand.Create(commands);
    }

    public bool Execute() 
    {
      try 
      {
        // Passes MacroCommand.Execute's result through unchanged.
        return m_ChangeContentCommandMacro.Execute();
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteContentCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try {
      m_ChangeContentCommandMacro.Undo();
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteContentCommand.Undo: " + ex.Message);
      }
    }
  }

  public class ChangeContentCommand : IUndoableCommand, ICommand 
  {
    private Table2D m_Table;
    private Position m_CellPosition;
    /// <summary>
    /// May be null, which is how DeleteContentCommand clears a cell.
    /// </summary>
    private object m_NewContent;
    object m_OldContent;

    public static ChangeContentCommand Create(Table2D table, Position cellPosition, object newContent) 
    {
      try 
      {
        if(table != null && table.IsValidPosition(cellPosition)) 
        {
          return new ChangeContentCommand(table, cellPosition, newContent);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in ChangeContentCommand.Create: " + ex.Message);
      }
      return null;
    }

    private ChangeContentCommand(Table2D table, Position cellPosition, object newContent) 
    {
      m_Table = table;
      m_CellPosition = cellPosition;
      m_NewContent= newContent;
      // Old content is read at construction. Undo writes this back regardless of what the cell
      // held just before Execute.
      m_OldContent = table.GetMainCell(cellPosition).Content;
    }

    public bool Execute() 
    {
      try 
      {
        CellBase cell = m_Table.GetMainCell(m_CellPosition);
        cell.Content = m_NewContent;
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in ChangeContentCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        CellBase cell = m_Table.GetMainCell(m_CellPosition);
        cell.Content = m_OldContent;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in ChangeContentCommand.Undo: " + ex.Message);
      }
    }
  }

  public class ChangeLinkReferencesCommand : IUndoableCommand, ICommand 
  {
    private Table2D m_Table;
    private Position m_CellPosition;
    private long[] m_NewLinkReferences;
    private long[] m_OldLinkReferences;

    public static ChangeLinkReferencesCommand Create(Table2D table, Position cellPosition, long[] newLinkReferences) 
    {
      try 
      {
        // Only a TextCell carries link references here, so Create refuses every other cell type.
        if(table != null && table.IsValidPosition(cellPosition) && table.GetMainCell(cellPosition) is TextCell) 
        {
          return new ChangeLinkReferencesCommand(table, cellPosition, newLinkReferences);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in ChangeLinkReferencesCommand.Create: " + ex.Message);
      }
      return null;
    }

    private ChangeLinkReferencesCommand(Table2D table, Position cellPosition, long[] newLinkReferences) 
    {
      m_Table = table;
      m_CellPosition = cellPosition;
      m_NewLinkReferences = newLinkReferences;
      // The old references come from GetLinkReferences at construction and may be null or empty.
      // In that case Undo leaves the cell with none.
      m_OldLinkReferences = ((TextCell)table.GetMainCell(cellPosition)).GetLinkReferences();
    }

    public bool Execute() 
    {
      try 
      {
        if(m_Table.GetMainCell(m_CellPosition) is TextCell textCell)
        {
          // All existing references are removed first. The new ones are then written at slots 0 to
          // n-1 in array order: for {7, 9}, SetLinkReference(0, 7) runs, then SetLinkReference(1,
          // 9). A null or empty array leaves the cell with no references.
          textCell.DeleteLinkReference();
          if(m_NewLinkReferences != null && m_NewLinkReferences.Length > 0)
          {
            for(int i = 0; i < m_NewLinkReferences.Length; i++)
            {
              textCell.SetLinkReference(i, m_NewLinkReferences[i]);
            }
          }
        }
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in ChangeLinkReferencesCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        if(m_Table.GetMainCell(m_CellPosition) is TextCell textCell)
        {
          textCell.DeleteLinkReference();
          if(m_OldLinkReferences != null && m_OldLinkReferences.Length > 0)
          {
            for(int i = 0; i < m_OldLinkReferences.Length; i++)
            {
              textCell.SetLinkReference(i, m_OldLinkReferences[i]);
            }
          }
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in ChangeLinkReferencesCommand.Undo: " + ex.Message);
      }
    }
  }

  public class SwitchIsLinkCommand : IUndoableCommand, ICommand 
  {
    private readonly Table2D m_Table;
    private readonly Position m_CellPosition;
    private readonly bool m_NewState;

    public static IUndoableCommand Create(Table2D table, Position cellPosition) 
    {
      try 
      {
        if(table != null && table.IsValidPosition(cellPosition)) 
        {
          return new SwitchIsLinkCommand(table, cellPosition);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SwitchIsLinkCommand.Create: " + ex.Message);
      }
      return null;
    }
    private SwitchIsLinkCommand(Table2D table, Position cellPosition) 
    {
      m_Table = table;
      m_CellPosition = cellPosition;
      // The target state is fixed at construction as the opposite of the current flag, so Execute
      // is not a toggle. Running it twice leaves the same state, and Undo always restores the
      // construction-time value. A cell with IsLink true gives m_NewState false.
      m_NewState = !table.GetMainCell(cellPosition).IsLink;
    }

    public bool Execute() 
    {
      try 
      {
        CellBase mainCell = m_Table.GetMainCell(m_CellPosition);
        mainCell.IsLink = m_NewState;
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SwitchIsLinkCommand.Execute: " + ex.Message);
      }
      return false;
    }
    public void Undo() 
    {
      try 
      {
        CellBase mainCell = m_Table.GetMainCell(m_CellPosition);
        mainCell.IsLink = !m_NewState;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SwitchIsLinkCommand.Undo: " + ex.Message);
      }
    }
  }

  public class SetBackgroundImageCommand : IUndoableCommand, ICommand 
  {
    private readonly Table2D m_Table;
    private readonly Position m_CellPosition;
    private readonly string m_ImageFileName;
    private readonly CellImage m_OldBackgroundImage;

    public static IUndoableCommand Create(Table2D table, Position cellPosition, string imageFileName) 
    {
      try 
      {
        // Each failed check returns null. File existence is tested only here, when the command is
        // created; Execute passes the name on without checking again.
        if(table == null) return null;
        if(!table.IsValidPosition(cellPosition)) return null;
        if(string.IsNullOrEmpty(imageFileName)) return null;
        if(!System.IO.File.Exists(imageFileName)) return null;

        return new SetBackgroundImageCommand(table, cellPosition, imageFileName);
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SetBackgroundImageCommand.Create: " + ex.Message);
      }
      return null;
    }

    private SetBackgroundImageCommand(Table2D table, Position cellPosition, string imageFileName) 
    {
      m_Table = table;
      m_CellPosition = cellPosition;
      m_ImageFileName = imageFileName;
      // The current image object, possibly null, is kept so that Undo can put that same object
      // back.
      m_OldBackgroundImage = table.GetMainCell(cellPosition).BackgroundImage;
    }

    public bool Execute() 
    {
      try 
      {
        m_Table.GetMainCell(m_CellPosition).SetBackgroundImage(m_ImageFileName);
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SetBackgroundImageCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        m_Table.GetMainCell(m_CellPosition).BackgroundImage = m_OldBackgroundImage;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SetBackgroundImageCommand.Undo: " + ex.Message);
      }
    }
  }

  public class SetAndEmbedBackgroundImageCommand : IUndoableCommand, ICommand 
  {
    private readonly Table2D m_Table;
    private readonly Position m_CellPosition;
    private readonly string m_ImageFileName;
    private readonly CellImage m_OldBackgroundImage;

    public static IUndoableCommand Create(Table2D table, Position cellPosition, string imageFileName) 
    {
      try 
      {
        if(table == null) return null;
        if(!table.IsValidPosition(cellPosition)) return null;
        if(string.IsNullOrEmpty(imageFileName)) return null;
        if(!System.IO.File.Exists(imageFileName)) return null;

        return new SetAndEmbedBackgroundImageCommand(table, cellPosition, imageFileName);
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SetAndEmbedBackgroundImageCommand.Create: " + ex.Message);
      }
      return null;
    }

    private SetAndEmbedBackgroundImageCommand(Table2D table, Position cellPosition, string imageFileName) 
    {
      m_Table = table;
      m_CellPosition = cellPosition;
      m_ImageFileName = imageFileName;
      m_OldBackgroundImage = table.GetMainCell(cellPosition).BackgroundImage;
    }

    public bool Execute() 
    {
      try 
      {
        // The embed call reads BackgroundImage after SetBackgroundImage, so it acts on the newly
        // set image, not the previous one.
        m_Table.GetMainCell(m_CellPosition).SetBackgroundImage(m_ImageFileName);
        m_Table.ImageManager.ChangeToEmbeddedImage(m_Table.GetMainCell(m_CellPosition).BackgroundImage);
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SetAndEmbedBackgroundImageCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        // Undo only reassigns the image object captured at construction.
        m_Table.GetMainCell(m_CellPosition).BackgroundImage = m_OldBackgroundImage;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in SetAndEmbedBackgroundImageCommand.Undo: " + ex.Message);
      }
    }
  }

  public class DeleteBackgroundImageCommand : IUndoableCommand, ICommand 
  {
    private readonly Table2D m_Table;
    private readonly Dictionary<Position, CellImage> m_PreservedCells;

    public static IUndoableCommand Create(Table2D table, Position cellPosition) 
    {
      try 
      {
        if(table != null && table.IsValidPosition(cellPosition)) 
        {
          List<Position> positions = new List<Position> { cellPosition };
          return new DeleteBackgroundImageCommand(table, positions);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteBackgroundImageCommand.Create: " + ex.Message);
      }
      return null;
    }

    public static IUndoableCommand Create(Table2D table) 
    {
      try 
      {
        if(table != null &&
           table.Selection != null &&
           !table.Selection.IsEmpty) 
        {
          // Copies the selection's positions into a new list so that the command keeps its own
          // set.
          List<Position> positions = new List<Position>(table.Selection.Positions);
          return new DeleteBackgroundImageCommand(table, positions);
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteBackgroundImageCommand.Create: " + ex.Message);
      }
      return null;
    }

    private DeleteBackgroundImageCommand(Table2D table, List<Position> cellPositions) 
    {
      m_Table = table;
      m_PreservedCells = new Dictionary<Position, CellImage>();
      // Each position's current image is stored, including null. A position appearing twice makes
      // Add throw, and Create logs the exception and returns null.
      foreach(Position position in cellPositions) 
      {
        m_PreservedCells.Add(position, table.GetMainCell(position).BackgroundImage == null ? null : table.GetMainCell(position).BackgroundImage);
      }
    }

    public bool Execute() 
    {
      try 
      {
        // RemoveBackgroundImage is called on every recorded position, including those whose stored
        // image was null.
        foreach(Position position in m_PreservedCells.Keys) 
        {
          m_Table.GetMainCell(position).RemoveBackgroundImage();
        }
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteBackgroundImageCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        // Every stored value is assigned back, so cells that had no image get null again.
        foreach(KeyValuePair<Position, CellImage> preservedImage in m_PreservedCells) 
        {
          m_Table.GetMainCell(preservedImage.Key).BackgroundImage = preservedImage.Value;
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in DeleteBackgroundImageCommand.Undo: " + ex.Message);
      }
    }
  }

  public class EmbedBackgroundImageCommand : IUndoableCommand, ICommand 
  {
    private readonly Table2D m_Table;
    private readonly Position m_CellPosition;

    public static IUndoableCommand Create(Table2D table, Position cellPosition) 
    {
      try 
      {
        if(table == null) return null;
        if(!table.IsValidPosition(cellPosition)) return null;
        // Embedding needs an existing image that does not yet report IsResource; otherwise Create
        // returns null.
        if(table.GetMainCell(cellPosition).BackgroundImage == null) return null;
        if(table.GetMainCell(cellPosition).BackgroundImage.IsResource) return null;

        return new EmbedBackgroundImageCommand(table, cellPosition);
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in EmbedBackgroundImageCommand.Create: " + ex.Message);
      }
      return null;
    }

    private EmbedBackgroundImageCommand(Table2D table, Position cellPosition) 
    {
      m_Table = table;
      m_CellPosition = cellPosition;
    }

    public bool Execute() 
    {
      try 
      {
        // The image is looked up again by position, so this acts on whatever image the cell holds
        // at Execute time.
        m_Table.ImageManager.ChangeToEmbeddedImage(m_Table.GetMainCell(m_CellPosition).BackgroundImage);
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in EmbedBackgroundImageCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try 
      {
        // Passes the cell's current image to ChangeToFileReferenceImage, again looked up by
        // position.
        m_Table.ImageManager.ChangeToFileReferenceImage(m_Table.GetMainCell(m_CellPosition).BackgroundImage);
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in EmbedBackgroundImageCommand.Undo: " + ex.Message);
      }
    }
  }
}
