/*
 * Groups several commands into one undoable unit. Create accepts an array only if it holds at
 * least one non-null entry. Execute runs the entries in array order and records each one that
 * succeeds and is undoable. Undo reverts those recorded entries in reverse order.
 */
using System;
using System.Collections.Generic;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.Table.Base
{
	#region Macro

	public class MacroCommand : IUndoableCommand, ICommand
	{
		private MacroCommand( ICommand[] commands )
		{
			m_CommandList = commands;
		}

		/// <summary>
		/// Returns null when the array is null or every entry is null. The array reference itself
		/// is kept, so later changes to the caller's array affect what Execute runs.
		/// </summary>
		public static MacroCommand Create( ICommand[] commands )
		{
			try
			{
				if(commands != null)
				{
					bool commandFound = false;
					foreach(ICommand command in commands )
					{
						if(command != null)
						{
							commandFound = true;
							break;
						}
					}
					if(commandFound)
					{
						return new MacroCommand( commands );
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in MacroCommand.Create: " + ex.Message );
			}
			return null;
		}

		public bool Execute()
		{
			try
			{
				// Recreated on each run, so Undo reverts only the most recent Execute. An entry
				// that returns false or is not undoable is left out, and the macro still returns
				// true unless an exception escapes.
				m_DoneCommands = new List<IUndoableCommand>();
				for(int i = 0; i < m_CommandList.Length; i++ )
				{
					if(m_CommandList[i] != null )
					{
						bool commandResult = m_CommandList[i].Execute();
						if(commandResult)
						{
							// add to Undo list
							if(m_CommandList[i] is IUndoableCommand)
							{
								m_DoneCommands.Add( (IUndoableCommand)m_CommandList[i] );
							}
						}
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in MacroCommand.Execute: " + ex.Message );
			}
			return false;
		}

		public void Undo()
		{
			try
			{
				if(m_DoneCommands != null)
				{
					// Reverse order undoes later commands before the earlier ones they may have
					// built on.
					for(int i = m_DoneCommands.Count - 1; i >= 0; i-- )
					{
						if(m_DoneCommands[i] != null)
						{
							m_DoneCommands[i].Undo();
						}
					}
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine( "Exception in MacroCommand.Undo: " + ex.Message );
			}
		}
		
		private ICommand[] m_CommandList;
		private List<IUndoableCommand> m_DoneCommands;
	}

	#endregion
}
