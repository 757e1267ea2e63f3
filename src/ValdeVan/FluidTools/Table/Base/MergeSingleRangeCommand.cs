using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// Merges one range, keeping the former main cell and the cells the merge replaced so Undo can
	/// put them back.
	/// </summary>
	public class MergeSingleRangeCommand : ITableCommand, IUndoableCommand
	{
		// Declare variables
		private readonly Table2D m_Table;
		private readonly Range m_Range;
		private CellBase m_PreservedMainCell;
		private Dictionary<Position, CellBase> m_PreservedCells;

		/// <summary>
		/// Factory method for the command.
		/// </summary>
		/// <param name="table">The owning <see cref="Table2D"/>.</param>
		/// <param name="range">The range which should be merged.</param>
		/// <returns>A ready to use <see cref="MergeSingleRangeCommand"/> or <c>null</c>, if the command couldn't be created.</returns>
		public static IUndoableCommand Create(Table2D table, Range range)
		{
			try
			{
				// A range whose start equals its end is one cell and gives no command.
				if (table != null && range.Start != range.End)
				{
					return new MergeSingleRangeCommand(table, range);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in MergeSingleRangeCommand.Create: " + ex.Message);
			}

			return null;
		}

		// Private constructor, to allow parameter checks.
		private MergeSingleRangeCommand(Table2D table, Range range)
		{
			this.m_Table = table;
			this.m_Range = range;
		}

		/// <summary>
		/// Executes the <see cref="MergeSingleRangeCommand"/> by merging the cell range.
		/// </summary>
		/// <returns><c>true</c>, if the range was merged, <c>false</c>, if it wasn't</returns>
		public bool Execute()
		{
			try
			{
				// A copy of the main cell is taken before Merge changes it; taking it afterwards
				// would store the merged state.
				m_PreservedMainCell = m_Table.GetMainCell(m_Range.Start).CreateCopy();
				// The cells Merge gives back, keyed by position, are the only record Undo has of
				// the covered cells.
				m_PreservedCells = m_Table.Merge(m_Range);

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in MergeSingleRangeCommand.Execute: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Undoes the <see cref="MergeSingleRangeCommand"/>, by restoring the main cell and the preserved cells of the range.
		/// </summary>
		public void Undo()
		{
			try
			{
				// The main cell is set first, then the covered cells. Undo before Execute finds
				// both snapshots null.
				m_Table.SetCell(m_Range.Start, m_PreservedMainCell);
				foreach(var kvp in m_PreservedCells)
				{
					m_Table.SetCell(kvp.Key, kvp.Value);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in MergeSingleRangeCommand.Undo: " + ex.Message);
			}
		}
	}
}
