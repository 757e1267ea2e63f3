/*
 * Sets one side of the border (left, top, right or bottom) to a given color and thickness on a set
 * of cells, with undo. The constructor records the prior border of that side for each position
 * that passes IsValidPosition, using CreateCopy. Execute and Undo then walk only those recorded
 * positions, so rejected positions are ignored throughout. The side chosen at construction governs
 * all three steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace ValdeVan.FluidTools.Table.Base
{
  public class ChangeCellBorderCommand : IUndoableCommand, ICommand
  {
    private readonly Table2D m_Table;
    private readonly Side m_Side;
    private readonly Color m_Color;
    private readonly float m_Thickness;
    public static IUndoableCommand Create(Table2D table, Position[] cellPositions, Side side, Color color, float thickness) 
    {
      try 
      {
        if(table != null &&
           cellPositions != null)
        {
          return new ChangeCellBorderCommand(table, cellPositions, side, color, thickness);
        }
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in ChangeCellBorderCommand.Create: " + ex.Message);
      }
      return null;
    }

    /// <summary>
    /// Keys are the accepted positions, and values are the snapshots Undo restores. A position
    /// listed twice makes Add throw, and Create then logs the exception and returns null.
    /// </summary>
    private readonly Dictionary<Position, CellBorder> m_PreservedBorderValues = new Dictionary<Position, CellBorder>();

    private ChangeCellBorderCommand(Table2D table, Position[] cellPositions, Side side, Color color, float thickness) 
    {
      m_Table     = table;
      m_Side      = side;
      m_Color     = color;
      m_Thickness = thickness;

      foreach(Position position in cellPositions) 
      {
        if(table.IsValidPosition(position))
        {
          CellBase cell = table.GetMainCell(position);
          CellBorder borderStorage;
          // An undefined Side value throws here, which also ends with Create returning null.
          switch(side) 
          {
            case Side.Left   : borderStorage = cell.Borders.Left.CreateCopy();   break;
            case Side.Top    : borderStorage = cell.Borders.Top.CreateCopy();    break;
            case Side.Right  : borderStorage = cell.Borders.Right.CreateCopy();  break;
            case Side.Bottom : borderStorage = cell.Borders.Bottom.CreateCopy(); break;
            default: throw new ArgumentOutOfRangeException("side", side, null);
          }
          m_PreservedBorderValues.Add(position, borderStorage);
        }
      }
    }

    public bool Execute() 
    {
      try {
        foreach(KeyValuePair<Position, CellBorder> storage in m_PreservedBorderValues) 
        {
          CellBase cell = m_Table.GetMainCell(storage.Key);
          // A new CellBorder is built for every cell, so no two cells receive the same border
          // instance.
          CellBorder border = new CellBorder(m_Color, m_Thickness);
          switch(m_Side) 
          {
            case Side.Left   : cell.Borders.Left   = border; break;
            case Side.Top    : cell.Borders.Top    = border; break;
            case Side.Right  : cell.Borders.Right  = border; break;
            case Side.Bottom : cell.Borders.Bottom = border; break;
            default: throw new ArgumentOutOfRangeException();
          }
        }
        return true;
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in ChangeCellBorderCommand.Execute: " + ex.Message);
      }
      return false;
    }

    public void Undo() 
    {
      try {
        // Each recorded cell gets its stored snapshot back on the command's side only; the other
        // three sides are never touched by this command.
        foreach(KeyValuePair<Position, CellBorder> storage in m_PreservedBorderValues) 
        {
          CellBase cell = m_Table.GetMainCell(storage.Key);
          switch(m_Side) 
          {
            case Side.Left   : cell.Borders.Left   = storage.Value; break;
            case Side.Top    : cell.Borders.Top    = storage.Value; break;
            case Side.Right  : cell.Borders.Right  = storage.Value; break;
            case Side.Bottom : cell.Borders.Bottom = storage.Value; break;
            default: throw new ArgumentOutOfRangeException();
          }
        }
      }
      catch(Exception ex) 
      {
        Trace.WriteLine("Exception in ChangeCellBorderCommand.Undo: " + ex.Message);
      }
    }
  }
}
