using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// Splits every merged cell found in the selection as one undoable step.
	/// </summary>
	public class SplitAllCommand : ITableCommand, IUndoableCommand
	{
		// Declare variables
		private List<IUndoableCommand> m_SplitCommandList;

		/// <returns>A ready to use <see cref="SplitAllCommand"/> or <c>null</c>, if the command couldn't be created.</returns>
		public static SplitAllCommand Create(Table2D table)
		{
			try
			{
				if (table != null && !table.Selection.IsEmpty)
				{
					return new SplitAllCommand(table);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in SplitAllCommand.Create: " + ex.Message);
			}

			return null;
		}

		private SplitAllCommand(Table2D table)
		{
			m_SplitCommandList = new List<IUndoableCommand>();

			// Positions that are not the main cell of a merged block give no command and are
			// skipped.
			foreach (var cell in table.Selection.Cells)
			{
				IUndoableCommand command = SplitMergedCellCommand.Create(table, new Position(cell.Row, cell.Column));
				if (command != null)
				{
					m_SplitCommandList.Add(command);
				}
			}
		}

		/// <summary>
		/// Executes the <see cref="SplitAllCommand"/>, by sequentially calling the <see cref="SplitMergedCellCommand"/>s.
		/// </summary>
		/// <returns><c>true</c>, if all the cells were split, <c>false</c> if they weren't.</returns>
		public bool Execute()
		{
			try
			{
				foreach (var command in m_SplitCommandList)
				{
					// Child results are ignored; only a throw makes this return false.
					command.Execute();
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in SplitCommand.Execute: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Undoes the <see cref="SplitAllCommand"/>, by sequentially calling the <see cref="SplitMergedCellCommand"/>s.
		/// </summary>
		public void Undo()
		{
			try
			{
				foreach (var command in m_SplitCommandList)
				{
					// Undone in execution order; a throw stops the rest from being restored.
					command.Undo();
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in SplitCommand.Undo: " + ex.Message);
			}
		}
	}
}
