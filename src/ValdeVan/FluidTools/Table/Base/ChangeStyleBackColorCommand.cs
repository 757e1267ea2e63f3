using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Xml.Serialization;

namespace ValdeVan.FluidTools.Table.Base
{
	/// <summary>
	/// Changes one named style's fill colour; cells using that style whose own fill differs from
	/// the default are reset to the default on Execute, so the style colour shows through, and
	/// restored on Undo.
	/// </summary>
	public class ChangeStyleBackColorCommand : ITableCommand, IUndoableCommand
	{
		// Declare variables.
		private readonly Table2D m_Table;
		private readonly string m_StyleName;
		private readonly int m_OldColor;
		private readonly int m_NewColor;
		private readonly List<MemberHolder> m_CellsWithIndividualFillColors = new List<MemberHolder>();

		/// <summary>
		/// Creates a <see cref="ChangeStyleBackColorCommand"/>, which changes the background color of the given style.
		/// </summary>
		/// <param name="table">The <see cref="Table2D"/> which owns the style.</param>
		/// <param name="styleName">The name of the style, that should be changed.</param>
		/// <param name="argbColor">An ARGB-Encoded <see cref="int"/> which holds the new color value.</param>
		/// <returns>The ready to <see cref="Execute"/> Command, or <c>null</c> if the <see cref="ChangeStyleBackColorCommand"/> couldn't be created.</returns>
		public static ChangeStyleBackColorCommand Create(Table2D table, string styleName, int argbColor)
		{
			try
			{
				if (table != null && !string.IsNullOrEmpty(styleName))
				{
					return new ChangeStyleBackColorCommand(table, styleName, argbColor);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ChangeStyleBackColorCommand.Create: " + ex.Message);
			}

			return null;
		}

		// Private constructor, to allow parameter checks.
		private ChangeStyleBackColorCommand(Table2D table, string styleName, int argbColor)
		{
			this.m_Table = table;
			this.m_StyleName = styleName;
			this.m_NewColor = argbColor;

			var style = m_Table.GetStyle(this.m_StyleName);
			if (style != null)
			{
				// The colour the style has now, so Undo can put it back.
				m_OldColor = style.FillColor.ToArgb();
			}
			else
			{
				// With no such style yet, Undo restores the default fill, since Execute will
				// create the style.
				m_OldColor = CellStyle.DefaultStyle.FillColor.ToArgb();
			}

			// Snapshot the cells with an individual fill before Execute runs; collecting later
			// would miss the values Execute resets.
			for(int rowIdx = 0; rowIdx < table.Rows.Count; rowIdx++)
			{
				var row = table.Rows[rowIdx];
				if (!row.HasCellStyle(styleName))
				{
					continue;
				}

				for(int colIdx = 0; colIdx < table.Columns.Count; colIdx++)
				{
					// Sub cells of a merged range are skipped so each merged block is recorded
					// once, through its main cell.
					if (table.IsSubCell(rowIdx, colIdx))
					{
						continue;
					}

					var cell = table.GetMainCell(rowIdx, colIdx);
					if (HasIndividualFillColor(cell))
					{
						m_CellsWithIndividualFillColors.Add(new MemberHolder(cell.Row, cell.Column, cell.CellStyle.FillColor.ToArgb()));
					}
				}
			}
		}

		private bool HasIndividualFillColor(CellBase cell)
		{
			// A cell counts as individually filled only when it has its own style and its fill
			// differs from the default's ARGB value.
			if (cell != null && cell.HasCellStyle && cell.CellStyle.FillColor.ToArgb() != CellStyle.DefaultStyle.FillColor.ToArgb())
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		#region CommandBase implementation

		/// <summary>
		/// Changes the background color for the cell style with name of the <see cref="ChangeStyleBackColorCommand"/>
		/// </summary>
		/// <returns><c>True</c>, if the style was changed, <c>false</c>, if it wasn't.</returns>
		public bool Execute()
		{
			try
			{
				CellStyle style = m_Table.GetStyle(m_StyleName);
				if (style == null)
				{
					style = m_Table.CreateStyle(m_StyleName);
				}
				style.FillColor = Color.FromArgb(m_NewColor);

				foreach(var cellBg in m_CellsWithIndividualFillColors)
				{
					var cell = m_Table.GetMainCell(cellBg.Row, cellBg.Column);
					// Only cells with their own style are reset; the snapshot taken at
					// construction decides which cells are touched.
					if (cell != null && cell.HasCellStyle)
					{
						cell.CellStyle.FillColor = CellStyle.DefaultStyle.FillColor;
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ChangeStyleBackColorCommand.Execute: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Recovers the orignal background color in the cell style with name of the <see cref="ChangeStyleBackColorCommand"/>
		/// </summary>
		public void Undo()
		{
			try
			{
				var style = m_Table.GetStyle(m_StyleName);
				// Throws when the style is missing; the catch below then skips restoring the
				// cells.
				style.FillColor = Color.FromArgb(m_OldColor);

				foreach(var cellBg in m_CellsWithIndividualFillColors)
				{
					var cell = m_Table.GetMainCell(cellBg.Row, cellBg.Column);
					if (cell != null)
					{
						// Restored through BackgroundColor rather than CellStyle, unlike the reset
						// in Execute.
						cell.BackgroundColor = Color.FromArgb((int) cellBg.Value);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in ChangeStyleBackColorCommand.Undo: " + ex.Message);
			}
		}

		#endregion CommandBase implementation
	}
}
