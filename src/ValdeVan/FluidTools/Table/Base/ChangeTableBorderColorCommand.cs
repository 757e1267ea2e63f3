using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// Sets one border colour across the table; the earlier table, row style, cell style and
	/// per-cell border values are kept for Undo.
	/// </summary>
	public class ChangeTableBorderColorCommand : ITableCommand, IUndoableCommand
	{
		// Declare variables.
		private readonly Table2D m_Table;
		/// <summary>
		/// Keyed by style name, so rows sharing a style are stored once and the last row seen wins.
		/// </summary>
		private readonly Dictionary<string, int> m_PreviousRowStyle = new Dictionary<string, int>();
		private readonly List<MemberHolder> m_PreviousCellStyle = new List<MemberHolder>();
		private readonly List<MemberHolder> m_PreviousCellBorder = new List<MemberHolder>();
		private readonly int m_PreviousTableColor;
		private readonly int m_NewColor;

		/// <summary>
		/// Creates a new <see cref="ChangeTableBorderColorCommand"/>, that changes the border color of all styles, and any tableCell with individual border color.
		/// </summary>
		/// <param name="table">The table that owns all styles</param>
		/// <param name="argbColor">The new color value.</param>
		/// <returns>A ready to <see cref="Execute"/> command. or <c>null</c>, if the command couldn't be created.</returns>
		public static ChangeTableBorderColorCommand Create(Table2D table, int argbColor)
		{
			try
			{
				if (table != null)
				{
					return new ChangeTableBorderColorCommand(table, argbColor);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ChangeTableBorderColorCommand.Create: " + ex.Message);
			}

			return null;
		}

		// Private constructor for parameter checks.
		private ChangeTableBorderColorCommand(Table2D table, int argbColor)
		{
			this.m_Table = table;
			this.m_NewColor = argbColor;

			m_PreviousTableColor = table.CellStyle.BorderColor.ToArgb();

			// Rows can only have a style, no individual cell values.
			foreach (var row in table.Rows)
			{
				// Only named row styles are kept; Undo looks them up
				// again by name.
				if(row.CellStyle != null && !string.IsNullOrEmpty(row.CellStyle.Name))
				{
					m_PreviousRowStyle[row.CellStyle.Name] = row.CellStyle.BorderColor.ToArgb();
				}
			}

			// Cells can have individual values.
			foreach (var cell in table.MainCells)
			{
				if(cell.HasCellStyle)
				{
					// Remember the individual value of custom style.
					m_PreviousCellStyle.Add(new MemberHolder(cell.Row, cell.Column, cell.CellStyle.BorderColor.ToArgb()));
				}

				// Cells with no border side are not recorded, so Undo leaves them as
				// ApplyUniformStyle left them.
				if(cell.Borders.HasLeftBorder || cell.Borders.HasRightBorder || cell.Borders.HasTopBorder || cell.Borders.HasBottomBorder)
				{
					// Remember the individual borders if at least on border exists.
					m_PreviousCellBorder.Add(new MemberHolder(cell.Row, cell.Column, cell.Borders.CreateCopy()));
				}
			}
		}

		#region CommandBase implementation.

		/// <summary>
		/// Changes the color of the border for all cells and all styles to the new color. This includes the border on every side.
		/// </summary>
		/// <returns><c>True</c>, if the style was changed on all cells, <c>false</c>, if it wasn't.</returns>
		public bool Execute()
		{
			try
			{
				var borderStyle = new StyleChangeParams()
				{
					BorderColor = Color.FromArgb(m_NewColor)
				};

				// One uniform style carries the colour to the whole table, so Execute needs none
				// of the recorded values.
				m_Table.ApplyUniformStyle(borderStyle);

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ChangeTableBorderColorCommand.Execute: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Recovers the orignal border color in all cells.
		/// </summary>
		public void Undo()
		{
			try
			{
				// The table style is restored first, then row styles, then cell styles, then
				// per-cell borders, from broad to narrow.
				m_Table.CellStyle.BorderColor = Color.FromArgb(m_PreviousTableColor);

				foreach(var row in m_PreviousRowStyle)
				{
					var style = m_Table.GetStyle(row.Key);
					if(style != null)
					{
						style.BorderColor = Color.FromArgb(row.Value);
					}
				}

				foreach(var cell in m_PreviousCellStyle)
				{
					var modelCell = m_Table.GetMainCell(cell.Row, cell.Column);
					if (modelCell != null)
					{
						// Assumes the cell still has its own style; if not, the catch ends the
						// whole Undo.
						modelCell.CellStyle.BorderColor = Color.FromArgb((int)cell.Value);
					}
				}

				foreach(var cell in m_PreviousCellBorder)
				{
					var modelCell = m_Table.GetMainCell(cell.Row, cell.Column);
					if(modelCell != null && cell.Value is CellBorderCollection border)
					{
						// Explicitly declare all four cases, instead of iterating over thos four values.
						if(border.HasLeftBorder)
						{
							// A fresh copy is assigned each time so the stored snapshot stays
							// untouched if Undo runs again.
							modelCell.Borders.Left = border.Left.CreateCopy();
						}
						if (border.HasRightBorder)
						{
							modelCell.Borders.Right = border.Right.CreateCopy();
						}
						if (border.HasTopBorder)
						{
							modelCell.Borders.Top = border.Top.CreateCopy();
						}
						if (border.HasBottomBorder)
						{
							modelCell.Borders.Bottom = border.Bottom.CreateCopy();
						}
					}
				}
			}
			catch(Exception ex)
			{
				Trace.WriteLine("Exception in ChangeTableBorderColorCommand.Undo: " + ex.Message);
			}
		}

		#endregion CommandBase implementation.
	}
}
