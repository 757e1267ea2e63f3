using System;
using System.Collections;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Table.Base
{

  #region Command interface

  /// <summary>
  /// A command to be executed.
  /// </summary>
  public interface ICommand
  {
    /// <summary>
    /// Executes this command.
    /// </summary>
    /// <returns><c>true</c>, if commands succeeds, <c>false</c> otherwise.</returns>
    bool Execute();
  }

  #endregion


  #region Undoable Command interface

  /// <summary>
  /// A command to be executed that can be undone too.
  /// </summary>
  public interface IUndoableCommand : ICommand
  {
    /// <summary>
    /// Undoes this command.
    /// </summary>
    void Undo();
  }

  #endregion


  #region UndoableCommand base class

  /// <summary>
  /// Base of classes that run commands and keep their undo history.
  /// </summary>
  public abstract class UndoableCommand
  {
  }

  #endregion


  #region CommandManager class

  /// <summary>
  /// Manages a set of Execute-, Undo- and Redo-Commands.
  /// </summary>
  public class CommandManager : UndoableCommand
  {
    #region Backing private variables

    /// <summary>
    /// Stack with latest-first undo commands.
    /// </summary>
    private readonly Stack m_UndoStack = new Stack();

    /// <summary>
    /// Stack with latest-first redo commands.
    /// </summary>
    private readonly Stack m_RedoStack = new Stack();

    #endregion


    /// <summary>
    /// Executes the supplied command.
    /// </summary>
    /// <param name="command">Command to be executed.</param>
    public void ExecuteCommand(ICommand command)
    {
      try
      {
        // The redo history is cleared only when the command succeeded; a failed or null command
        // leaves redo available.
        if (Execute(command))
        {
          // Can't redo after a change has been made!
          m_RedoStack.Clear();
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in CommandManager.ExecuteCommand: " + ex.Message);
      }
    }


    /// <summary>
    /// Occurs when a command is successfully executed, undone or redone.
    /// </summary>
    public event EventHandler CommandExecuted;

    /// <summary>
    /// Raises the <see cref="CommandExecuted"/> event.
    /// This method is called only after a command was successfully executed, undone or redone.
    /// </summary>
    protected virtual void OnCommandExecuted()
    {
      EventHandler handler = CommandExecuted;
      handler?.Invoke(this, EventArgs.Empty);
    }


    /// <summary>
    /// Undoes the last executed command, if any.
    /// </summary>
    public void Undo()
    {
      if (!CanUndo())
        return;

      IUndoableCommand top = (IUndoableCommand)m_UndoStack.Pop();

      // The command moves to the redo stack only after its Undo has run, so an Undo that throws
      // leaves nothing for Redo to apply a second time.
      top.Undo();
      m_RedoStack.Push(top);
      OnCommandExecuted();
    }


    /// <summary>
    /// Redoes the last command that was undone.
    /// </summary>
    public void Redo()
    {
      if (!CanRedo())
        return;

      ICommand top = (ICommand)m_RedoStack.Pop();
      // Redo goes through Execute, which pushes an undoable command back onto the undo stack and
      // raises CommandExecuted only on success.
      Execute(top);
    }


    #region CanUndo() & CanRedo()

    /// <summary>
    /// Determines whether there is a command to undo.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if it's possible to undo at this moment; otherwise, <c>false</c>.
    /// </returns>
    public bool CanUndo()
    {
      bool returnValue = m_UndoStack.Count > 0;
      return returnValue;
    }

    /// <summary>
    /// Determines whether there is a command to redo.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if it's possible to redo at this moment; otherwise, <c>false</c>.
    /// </returns>
    public bool CanRedo()
    {
      bool returnValue = m_RedoStack.Count > 0;
      return returnValue;
    }

    #endregion


    #region Execute(command)

    /// <summary>
    /// Adds the specified command to the undo stack, if required for the
    /// specific command.
    /// </summary>
    /// <param name="command">Command to be executed.</param>
    private bool Execute(ICommand command)
    {
      if (command == null)
        return false;
      // A command that reports failure is not recorded and raises no event.
      if (!command.Execute())
        return false;
      // Commands that cannot be undone run but are never stored, so they leave no undo history.
      if (command is IUndoableCommand)
      {
        m_UndoStack.Push(command);
      }
      OnCommandExecuted();
      return true;
    }

    #endregion
  }

  #endregion
}
