/*
 * Holds two undoable commands for a Table2D. One switches a cell's background image between an
 * embedded resource and a file reference; the other replaces the whole table content with another
 * table's XML snapshot and can restore the previous one. Each static Create returns null instead
 * of a command when its preconditions fail. Exceptions are traced, and Execute then returns false.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.Table.Base
{
	public class DetachEmbeddedImageCommand : ICommand, IUndoableCommand
	{
		private readonly Table2D m_Table;
		private readonly Position m_CellPosition;

		/// <summary>
		/// A command is created only for a valid position whose main cell has an embedded
		/// (resource) background image.
		/// </summary>
		public static ICommand Create(Table2D table, Position cellPosition)
		{
			try
			{
				if (table == null) return null;
				if (!table.IsValidPosition(cellPosition)) return null;
				if (table.GetMainCell(cellPosition).BackgroundImage == null) return null;
				if (!table.GetMainCell(cellPosition).BackgroundImage.IsResource) return null;

				return new DetachEmbeddedImageCommand(table, cellPosition);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in DetachEmbeddedImageCommand.Create: " + ex.Message);
			}

			return null;
		}

		private DetachEmbeddedImageCommand(Table2D table, Position cellPosition)
		{
			m_Table = table;
			m_CellPosition = cellPosition;
		}

		public bool Execute()
		{
			try
			{
				// The cell is looked up again at execution time, so Execute and Undo act on
				// whatever image that position holds then.
				m_Table.ImageManager.ChangeToFileReferenceImage(m_Table.GetMainCell(m_CellPosition).BackgroundImage);
				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in DetachEmbeddedImageCommand.Execute: " + ex.Message);
			}

			return false;
		}

		public void Undo()
		{
			try
			{
				m_Table.ImageManager.ChangeToEmbeddedImage(m_Table.GetMainCell(m_CellPosition).BackgroundImage);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in DetachEmbeddedImageCommand.Undo: " + ex.Message);
			}
		}
	}

	public class ExchangeTableCommand : ICommand, IUndoableCommand
	{
		private readonly Table2D m_Table;
		private readonly System.Xml.XmlDocument m_TableDoc;
		private readonly System.Xml.XmlDocument m_NewTableDoc;

		public static ICommand Create(Table2D table, Table2D newTable)
		{
			try
			{
				if (table == null) return null;
				if (newTable == null) return null;

				return new ExchangeTableCommand(table, newTable);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in EmbedBackgroundImageCommand.Create: " + ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Both snapshots are taken here, so later edits to newTable do not affect Execute, and
		/// Undo restores the state as of creation, not as of Execute.
		/// </summary>
		private ExchangeTableCommand(Table2D table, Table2D newTable)
		{
			m_Table = table;
			m_TableDoc = table.CreateXmlDocument();
			m_NewTableDoc = newTable.CreateXmlDocument();
		}

		public bool Execute()
		{
			try
			{
				if (m_Table.Selection != null && !m_Table.Selection.IsEmpty)
					m_Table.Selection.Clear();

				// Returns the result of Load; in both directions, a non-empty selection is cleared
				// before loading.
				return m_Table.Load(m_NewTableDoc.DocumentElement);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in ExchangeTableCommand.Execute: " + ex.Message);
			}

			return false;
		}

		public void Undo()
		{
			try
			{
				if (m_Table.Selection != null && !m_Table.Selection.IsEmpty)
					m_Table.Selection.Clear();

				m_Table.Load(m_TableDoc.DocumentElement);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in ExchangeTableCommand.Undo: " + ex.Message);
			}
		}
	}
}
