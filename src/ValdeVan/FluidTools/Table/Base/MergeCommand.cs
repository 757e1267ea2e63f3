using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// Merges every selected range as one undoable step, using one MergeSingleRangeCommand per
	/// range.
	/// </summary>
	public class MergeCommand : ITableCommand, IUndoableCommand
	{
		/// <summary>
		/// The list of <see cref="MergeSingleRangeCommand"/>, that lead to the merges in this command.
		/// </summary>
		private readonly List<IUndoableCommand> m_SingleRangeCommandList;

		/// <summary>
		/// Factory method for the command.
		/// </summary>
		/// <param name="table">The owning <see cref="Table2D"/>.</param>
		/// <returns>A ready to use <see cref="MergeCommand"/> or <c>null</c>, if the command couldn't be created.</returns>
		public static MergeCommand Create(Table2D table)
		{
			try
			{
				// Checks the selection as a whole before any single range command is built.
				if (table != null && !table.Selection.IsEmpty && table.Selection.RangesCanBeMerged)
				{
					return new MergeCommand(table);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in MergeCommand.Create: " + ex.Message);
			}

			return null;
		}

		private MergeCommand( Table2D table )
		{
			m_SingleRangeCommandList = new List<IUndoableCommand>();

			foreach (var range in table.Selection.Ranges)
			{
				// Single-cell ranges give null here and are left out, so they are never merged or
				// undone.
				IUndoableCommand command = MergeSingleRangeCommand.Create(table, range);
				if (command != null)
				{
					m_SingleRangeCommandList.Add(command);
				}
			}
		}

		/// <summary>
		/// Executes the <see cref="MergeCommand"/>
		/// </summary>
		/// <returns><c>True</c>, if the cells where merged, <c>false</c>, if they weren't.</returns>
		public bool Execute()
		{
			try
			{
				foreach (var command in m_SingleRangeCommandList)
				{
					// The return values of the child commands are ignored; this returns true
					// unless one of them throws.
					command.Execute();
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in MergeCommand.Execute: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Undoes the <see cref="MergeCommand"/>, by splitting the merged cells again.
		/// </summary>
		public void Undo()
		{
			try
			{
				foreach (var command in m_SingleRangeCommandList)
				{
					// Undone in the same order as executed; a throw stops the remaining ranges
					// from being restored.
					command.Undo();
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in MergeCommand.Undo: " + ex.Message);
			}
		}
	}
}
