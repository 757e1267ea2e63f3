using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Xml.Serialization;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// Sets one fill colour on every selected cell, keeping each cell's earlier fill for Undo.
	/// </summary>
	public class ChangeBackgroundColorCommand : ITableCommand, IUndoableCommand
	{
		// Declare variables.
		private readonly Table2D m_Table;
		/// <summary>
		/// One entry per selected cell, built at construction; Execute and Undo use these positions
		/// instead of the live selection, so later selection changes have no effect.
		/// </summary>
		private readonly List<MemberHolder> m_PreviousCellValues = new List<MemberHolder>();
		private readonly int m_NewBackgroundColor;

		/// <summary>
		/// Creates a new <see cref="ChangeBackgroundColorCommand"/>, which changes the background color of the selected cells.
		/// </summary>
		/// <param name="table">The <see cref="Table2D"/> that owns the selected cells.</param>
		/// <param name="argbBackgroundColor">An ARGB-Encoded integer, which holds the new color value.</param>
		/// <returns>A ready to <see cref="Execute"/> command, or <c>null</c> if the command couldn't be created.</returns>
		public static ChangeBackgroundColorCommand Create(Table2D table, int argbBackgroundColor)
		{
			try
			{
				// An empty selection gives no command rather than one that does nothing.
				if (table != null && !table.Selection.IsEmpty)
				{
					return new ChangeBackgroundColorCommand(table, argbBackgroundColor);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ChangeBackgroundColorCommand.Create: " + ex.Message);
			}

			return null;
		}

		// Private constructor, for parameter checks.
		private ChangeBackgroundColorCommand(Table2D table, int argbBackgroundColor)
		{
			this.m_Table = table;
			this.m_NewBackgroundColor = argbBackgroundColor;

			foreach (var cell in table.Selection.Cells)
			{
				// Cells without their own fill are recorded with the default colour, so Undo sets
				// them to the default explicitly.
				if (cell.HasCellStyle && cell.CellStyle.FillColor.ToArgb() != CellStyle.DefaultStyle.FillColor.ToArgb())
				{
					m_PreviousCellValues.Add(new MemberHolder(cell.Row, cell.Column, cell.CellStyle.FillColor.ToArgb()));
				}
				else
				{
					m_PreviousCellValues.Add(new MemberHolder(cell.Row, cell.Column, CellStyle.DefaultStyle.FillColor.ToArgb()));
				}
			}
		}

		#region CommandBase implementation.

		/// <summary>
		/// Changes the background color of the cells in the <see cref="Table2D.Selection"/>.
		/// </summary>
		/// <returns><c>true</c>, if the selected cells were changed, <c>false</c> if they weren't.</returns>
		public bool Execute()
		{
			try
			{
				foreach (var cellBg in m_PreviousCellValues)
				{
					// Cells that no longer resolve to a main cell are skipped, in Execute and Undo
					// alike.
					var cell = m_Table.GetMainCell(cellBg.Row, cellBg.Column);
					if (cell != null)
					{
						cell.BackgroundColor = Color.FromArgb(m_NewBackgroundColor);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ChangeBackgroundColorCommand.Execute: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Recovers the orignal background color of the selected cells.
		/// </summary>
		public void Undo()
		{
			try
			{
				foreach (var cellBg in m_PreviousCellValues)
				{
					var cell = m_Table.GetMainCell(cellBg.Row, cellBg.Column);
					if (cell != null)
					{
						cell.BackgroundColor = Color.FromArgb((int) cellBg.Value);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ChangeBackgroundColorCommand.Undo: " + ex.Message);
			}
		}

		#endregion CommandBase implementation.
	}
}
