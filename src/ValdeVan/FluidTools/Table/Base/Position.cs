/*
 * Immutable row/column pair used as a cell coordinate. It provides value equality, a hash suitable
 * for dictionary keys, row-major ordering and offset arithmetic.
 */
using System;

namespace ValdeVan.FluidTools.Table.Base
{
	public struct Position : IEquatable<Position>, IComparable<Position>
	{
		private readonly int m_Row;

		private readonly int m_Column;

		public int Row => m_Row;

		public int Column => m_Column;

		public Position(int row, int column)
		{
			m_Row = row;
			m_Column = column;
		}

		public bool Equals(Position other)
		{
			return Row == other.Row && Column == other.Column;
		}

		public override bool Equals(object obj)
		{
			return obj is Position && Equals((Position)obj);
		}

		/// <summary>
		/// Combines row and column with the 17/23 multiply-add pattern, so (1,2) and (2,1) hash
		/// differently: 392*23+2=9018 versus 393*23+1=9040.
		/// </summary>
		public override int GetHashCode()
		{
			int num = 17;
			num = num * 23 + Row.GetHashCode();
			return num * 23 + Column.GetHashCode();
		}

		public static bool operator !=(Position left, Position right)
		{
			return !left.Equals(right);
		}

		public static bool operator ==(Position left, Position right)
		{
			return left.Equals(right);
		}

		/// <summary>
		/// Negates both coordinates, so p.Offset(-q) undoes p.Offset(q).
		/// </summary>
		public static Position operator -(Position right)
		{
			return new Position(-right.Row, -right.Column);
		}

		public override string ToString()
		{
			return $"Position {Row}/{Column}";
		}

		public Position Offset(Position offset)
		{
			return new Position(Row + offset.Row, Column + offset.Column);
		}

		public Position Offset(int rowOffset, int columnOffset)
		{
			return new Position(Row + rowOffset, Column + columnOffset);
		}

		/// <summary>
		/// Row-major order: rows compare first and columns only break ties, so (1,5) sorts before
		/// (2,0).
		/// </summary>
		public int CompareTo(Position other)
		{
			if (m_Row == other.m_Row)
			{
				if (m_Column < other.m_Column)
				{
					return -1;
				}
				if (m_Column == other.Column)
				{
					return 0;
				}
				if (m_Column > other.Column)
				{
					return 1;
				}
			}
			else
			{
				if (m_Row < other.m_Row)
				{
					return -1;
				}
				return 1;
			}
			return 0;
		}
	}
}
