/*
 * Turns a table selection and a set of border flags into per-side cell border changes, then
 * applies or reverts them as one undoable step. The constructor walks every position of every
 * selected range and sorts positions into four lists by the side that gets a border. For outer
 * edges it also adds the facing side of the neighbouring cell outside the range. It then moves
 * merged cells whose spanned edge would be only partly bordered into exclusion lists, which get a
 * transparent, zero-thickness border. Execute runs the resulting sub-commands in order, and Undo
 * reverts them backwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Xml.Serialization;

namespace ValdeVan.FluidTools.Table.Base
{
	public class AddBorderCommand : ITableCommand, IUndoableCommand
	{
		/// <summary>
		/// Sub-commands in execution order: up to four that set borders, then up to four that clear
		/// excluded merged cells.
		/// </summary>
		private readonly List<IUndoableCommand> m_ChangeCellBorderCommandList;

		/// <summary>
		/// Factory method, that checks the preconditions of the <see cref="AddBorderCommand"/>.
		/// </summary>
		/// <param name="table">The <see cref="Table2D"/>, which contains the selection.</param>
		/// <param name="border">The border to be added.</param>
		/// <param name="color">The color of the border.</param>
		/// <param name="thickness">The thickness of the border.</param>
		/// <returns>A ready to <see cref="Execute"/> <see cref="AddBorderCommand"/>, or <c>null</c>, if the command couldn't be created.</returns>
		public static IUndoableCommand Create(Table2D table, BorderFlags border, Color color, float thickness)
		{
			// Returns null when the table is null or the selection is empty, or when building the
			// sub-commands throws; the exception is only traced.
			try
			{
				if (table != null && !table.Selection.IsEmpty)
				{
					return new AddBorderCommand(table, border, color, thickness);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in AddBorderCommand.Create: " + ex.Message);
			}

			return null;
		}

		private AddBorderCommand(Table2D table, BorderFlags border, Color color, float thickness)
		{
			m_ChangeCellBorderCommandList = new List<IUndoableCommand>();

			// Each list holds positions whose named side is set. An outer edge is set on both
			// cells that share it, so a left border at column 3 also puts (row, 2) into rightCells
			// when that position is valid.
			var leftCells = new List<Position>();
			var rightCells = new List<Position>();
			var topCells = new List<Position>();
			var bottomCells = new List<Position>();

			foreach (var range in table.Selection.Ranges)
			{
				foreach (var pos in range.Area)
				{
					if ((border & BorderFlags.Left) == BorderFlags.Left)
					{
						if (pos.Column == range.Start.Column)
						{
							leftCells.Add(pos);

							var right = new Position(pos.Row, pos.Column - 1);
							if (table.IsValidPosition(right))
							{
								rightCells.Add(right);
							}
						}
					}

					if ((border & BorderFlags.Top) == BorderFlags.Top)
					{
						if (pos.Row == range.Start.Row)
						{
							topCells.Add(pos);

							var bottom = new Position(pos.Row - 1, pos.Column);
							if (table.IsValidPosition(bottom))
							{
								bottomCells.Add(bottom);
							}
						}
					}

					if ((border & BorderFlags.Right) == BorderFlags.Right)
					{
						if (pos.Column == range.End.Column)
						{
							rightCells.Add(pos);

							var left = new Position(pos.Row, pos.Column + 1);
							if (table.IsValidPosition(left))
							{
								leftCells.Add(left);
							}
						}
					}

					if ((border & BorderFlags.Bottom) == BorderFlags.Bottom)
					{
						if (pos.Row == range.End.Row)
						{
							bottomCells.Add(pos);

							var top = new Position(pos.Row + 1, pos.Column);
							if (table.IsValidPosition(top))
							{
								topCells.Add(top);
							}
						}
					}

					// In a range spanning columns 2 to 4, columns 2 and 3 get a right border and
					// columns 3 and 4 a left one, so each inner line is set on both adjoining
					// cells. A single-column range adds nothing here.
					if ((border & BorderFlags.InnerVertical) == BorderFlags.InnerVertical)
					{
						if (range.Start.Column != range.End.Column)
						{
							if (pos.Column < range.End.Column)
							{
								rightCells.Add(pos);
							}

							if (pos.Column > range.Start.Column)
							{
								leftCells.Add(pos);
							}
						}
					}

					// Same scheme as the inner vertical case, applied to rows with bottom and top
					// borders.
					if ((border & BorderFlags.InnerHorizontal) == BorderFlags.InnerHorizontal)
					{
						if (range.Start.Row != range.End.Row)
						{
							if (pos.Row < range.End.Row)
							{
								bottomCells.Add(pos);
							}

							if (pos.Row > range.Start.Row)
							{
								topCells.Add(pos);
							}
						}
					}
				}
			}

			// Order matters: the second call of each pair checks against the list the first call
			// just pruned. A merged cell dropped from leftCells can therefore also cause merged
			// cells in rightCells that face it to be dropped.
			var leftExclusionCells = RemoveExclusionCells(table, Side.Right, rightCells, Side.Left, leftCells);
			var rightExclusionCells = RemoveExclusionCells(table, Side.Left, leftCells, Side.Right, rightCells);
			var bottomExclusionCells = RemoveExclusionCells(table, Side.Top, topCells, Side.Bottom, bottomCells);
			var topExclusionCells = RemoveExclusionCells(table, Side.Bottom, bottomCells, Side.Top, topCells);

			// Add the cell border changes first.
			IUndoableCommand command = ChangeCellBorderCommand.Create(table, leftCells.ToArray(), Side.Left, color, thickness);
			// A null result from Create leaves that side out of the list.
			if (command != null)
			{
				m_ChangeCellBorderCommandList.Add(command);
			}
			command = ChangeCellBorderCommand.Create(table, rightCells.ToArray(), Side.Right, color, thickness);
			if (command != null)
			{
				m_ChangeCellBorderCommandList.Add(command);
			}
			command = ChangeCellBorderCommand.Create(table, topCells.ToArray(), Side.Top, color, thickness);
			if (command != null)
			{
				m_ChangeCellBorderCommandList.Add(command);
			}
			command = ChangeCellBorderCommand.Create(table, bottomCells.ToArray(), Side.Bottom, color, thickness);
			if (command != null)
			{
				m_ChangeCellBorderCommandList.Add(command);
			}

			// Then remove the borders from the excluded merged cells.
			command = ChangeCellBorderCommand.Create(table, leftExclusionCells.ToArray(), Side.Left, Color.Transparent, 0);
			// The exclusion lists hold no positions of the same-side addition lists, since
			// RemoveExclusionCells moved them out.
			if (command != null)
			{
				m_ChangeCellBorderCommandList.Add(command);
			}
			command = ChangeCellBorderCommand.Create(table, rightExclusionCells.ToArray(), Side.Right, Color.Transparent, 0);
			if (command != null)
			{
				m_ChangeCellBorderCommandList.Add(command);
			}
			command = ChangeCellBorderCommand.Create(table, bottomExclusionCells.ToArray(), Side.Bottom, Color.Transparent, 0);
			if (command != null)
			{
				m_ChangeCellBorderCommandList.Add(command);
			}
			command = ChangeCellBorderCommand.Create(table, topExclusionCells.ToArray(), Side.Top, Color.Transparent, 0);
			if (command != null)
			{
				m_ChangeCellBorderCommandList.Add(command);
			}
		}

		/// <summary>
		/// Moves every merged cell of cells whose spanned edge is not fully matched in
		/// neighbourCells, and returns the moved cells. For Right and Left, it checks each row of
		/// the main cell's RowSpan, at column minus one for Right and plus one for Left. For Bottom
		/// and Top, it checks each column of the ColSpan, at row minus one for Bottom and plus one
		/// for Top. Example: with Right, a cell at (2,4) in a main cell spanning rows 2 to 3 stays
		/// only if each valid position among (2,3) and (3,3) is in neighbourCells.
		/// </summary>
		private List<Position> RemoveExclusionCells(Table2D table, Side rightSide, List<Position> neighbourCells, Side leftSide, List<Position> cells)
		{
			var exclusionCells = new List<Position>();
			try
			{
				foreach(var cell in cells)
				{
					if(table.IsMergedCell(cell))
					{
						var mainCell = table.GetMainCell(cell);

						if(rightSide == Side.Right || rightSide == Side.Left)
						{
							// A merged cell spanning one row has a single neighbour on this side
							// and is never excluded.
							if(mainCell.RowSpan > 1)
							{
								var noChangeNeeded = true;

								for (int row = mainCell.Row; row < mainCell.Row + mainCell.RowSpan; row++)
								{
									Position neighbour;
									if (rightSide == Side.Right)
									{
										neighbour = new Position(row, cell.Column - 1);
									}
									else
									{
										neighbour = new Position(row, cell.Column + 1);
									}

									// Positions outside the table count as matched, so an edge on
									// the table border causes no exclusion.
									if (table.IsValidPosition(neighbour) && !neighbourCells.Contains(neighbour))
									{
										noChangeNeeded = false;
										break;
									}
								}

								if(!noChangeNeeded)
								{
									exclusionCells.Add(cell);
								}
							}
						}
						else
						{
							if(mainCell.ColSpan > 1)
							{
								var noChangeNeeded = true;

								for (int col = mainCell.Column; col < mainCell.Column + mainCell.ColSpan; col++)
								{
									Position neighbour;
									if (rightSide == Side.Bottom)
									{
										neighbour = new Position(cell.Row - 1, col);
									}
									else
									{
										neighbour = new Position(cell.Row + 1, col);
									}

									if (table.IsValidPosition(neighbour) && !neighbourCells.Contains(neighbour))
									{
										noChangeNeeded = false;
										break;
									}
								}

								if(!noChangeNeeded)
								{
									exclusionCells.Add(cell);
								}
							}
						}
					}
				}

				// Removal waits until after the scan, because a List cannot be changed while
				// foreach enumerates it.
				foreach(var exclusionCell in exclusionCells)
				{
					cells.Remove(exclusionCell);
				}
			}
			catch(Exception ex)
			{
				Trace.WriteLine("Exception in AddBorderCommand.Undo: " + ex.Message);
			}

			return exclusionCells;
		}

		#region CommandBase implementation

		/// <summary>
		/// Executes the <see cref="AddBorderCommand"/>.
		/// </summary>
		/// <returns><c>True</c>, if the borders were added, <c>false</c> if they weren't.</returns>
		public bool Execute()
		{
			// Sub-command return values are not checked, so only an exception yields false. When
			// that happens, the sub-commands that already ran stay applied.
			try
			{
				foreach (var command in m_ChangeCellBorderCommandList)
				{
					command.Execute();
				}

				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in AddBorderCommand.Execute: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Undoes the <see cref="AddBorderCommand"/>.
		/// </summary>
		public void Undo()
		{
			// An exception stops the loop, leaving the remaining sub-commands not undone; it is
			// only traced.
			try
			{
				// Undone in reverse order of execution, so the exclusion commands are undone before
				// the border commands.
				for (int i = m_ChangeCellBorderCommandList.Count - 1; i >= 0; i--)
				{
					m_ChangeCellBorderCommandList[i].Undo();
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in AddBorderCommand.Undo: " + ex.Message);
			}
		}

		#endregion CommandBase implementation
	}
}
