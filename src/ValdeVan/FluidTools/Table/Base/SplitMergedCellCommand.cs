using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// Splits one merged cell, keeping a copy of it so Undo can set it back.
	/// </summary>
	public class SplitMergedCellCommand : ITableCommand, IUndoableCommand
	{
		// Declare variables.
		private Table2D m_Table;
		private Position m_Position;
		private CellBase m_PreservedCell;

		/// <summary>
		/// Factory method for the command.
		/// </summary>
		/// <param name="table">The owning <see cref="Table2D"/>.</param>
		/// <param name="position">The position of the merged cell.</param>
		/// <returns>A ready to use <see cref="SplitMergedCellCommand"/> or <c>null</c>, if the command couldn't be created.</returns>
		public static IUndoableCommand Create(Table2D table, Position position)
		{
			try
			{
				// Only a valid main cell that is currently merged qualifies; anything else gives
				// null.
				if (table != null && table.IsValidMainCell(position) && table.GetMainCell(position).IsMergedCell)
				{
					return new SplitMergedCellCommand(table, position);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in SplitMergedCellCommand.Create: " + ex.Message);
			}

			return null;
		}

		// Private constructor, to facilitate parameter checks.
		private SplitMergedCellCommand(Table2D table, Position position)
		{
			this.m_Table = table;
			this.m_Position = position;
		}

		/// <summary>
		/// Executes the <see cref="SplitMergedCellCommand"/>, by splitting the merged cell at the given position.
		/// </summary>
		/// <returns><c>True</c>, if the cells were split. <c>false</c> if they weren't</returns>
		public bool Execute()
		{
			try
			{
				// The copy must be taken before Split, which changes the cell at this position.
				m_PreservedCell = m_Table.GetMainCell(m_Position).CreateCopy();
				m_Table.Split(m_Position, null);

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in SplitMergedCellCommand.Execute: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Undoes the <see cref="SplitMergedCellCommand"/>, by merging the formerly split cells.
		/// </summary>
		public void Undo()
		{
			try
			{
				// Undo restores only the saved main cell; the cells Split created are not
				// recorded.
				m_Table.SetCell(m_Position, m_PreservedCell);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in SplitMergedCellCommand.Undo: " + ex.Message);
			}
		}
	}
}
