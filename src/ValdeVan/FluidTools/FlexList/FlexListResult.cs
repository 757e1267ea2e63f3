/*
 * Wraps a FlexListView result table and offers null-tolerant queries and exports on it: emptiness
 * and position-data checks, export to a memory stream, export paging, collecting rows for an
 * online shopping basket, and appending a row. Most members catch exceptions, write the message to
 * Trace and fall back to false, null or the Exception status, so callers see failures only through
 * return values. HasPositionData and ToCirc call IsEmpty first and use Table only when it has rows
 * and columns.
 */
using ValdeVan.Common;
using ValdeVan.FluidTools.FlexList.Base;
using ValdeVan.FluidTools.Table.Base;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ValdeVan.FluidTools.FlexList
{
    public class FlexListResult
    {
        /// <summary>
        /// The outcome of GetLinesForOnlineShoppingBasket. Only OK comes with a filled line list;
        /// every other value leaves the lines null.
        /// </summary>
        public enum ShoppingBasketResult
        {
            OK = 0,
            InvalidArgument,
            Exception,
            PartNumberMissing,
            SupplierMissing,
        }

        public FlexListView Table
        {
            get;
            set;
        }

        /// <summary>
        /// True when Table is null or has no rows or no columns. If reading the counts throws, the
        /// exception is traced and the result is false, so such a table counts as not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                try
                {
                    bool tableMissing = Table == null;
                    if (tableMissing)
                    {
                        return true;
                    }

                    bool tableEmpty = Table.Rows.Count == 0 || Table.Columns.Count == 0;
                    if (tableEmpty)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Exception in FlexListResult.IsEmpty: " + ex.Message);
                }

                return false;
            }
        }

        /// <summary>
        /// Needs content and a position row, where a GetPositionRowIndex of -1 means there is none.
        /// Exceptions are traced and give false.
        /// </summary>
        public bool HasPositionData
        {
            get
            {
                try
                {
                    bool hasPositions = !IsEmpty && !(Table.GetPositionRowIndex() == -1);
                    if (hasPositions)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Exception in FlexListResult.HasPositionData: " + ex.Message);
                }

                return false;
            }
        }

        /// <summary>
        /// Returns null for an empty table or on any exception. RepeatRows is set to the header row
        /// count before the export, so exporting also changes the table's Display settings.
        /// </summary>
        public MemoryStream ToCirc(ref ToCircExportParams exportParams)
        {
            try
            {
                bool hasContent = !IsEmpty;
                if (hasContent)
                {
                    Table.Display.RepeatRows = Table.GetNumberOfHeaderRows();
                    return Table.ToCirc(ref exportParams);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FlexListResult.ToCirc: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Without a table the result is an empty array. Otherwise it sets RepeatRows as ToCirc
        /// does before asking the table for the start rows. Exceptions are not caught here and
        /// reach the caller.
        /// </summary>
        public int[] CalculateStartRowsForExportOf(int rowCount)
        {
            bool tableMissing = Table == null;
            int[] startRows;
            if (tableMissing)
            {
                startRows = new int[0];
            }
            else
            {
                Table.Display.RepeatRows = Table.GetNumberOfHeaderRows();
                startRows = Table.CalculateStartRowsForExportOf(rowCount);
            }

            return startRows;
        }

        /// <summary>
        /// Builds a header line from the definition's column headings, then one string array per
        /// table row from the position row on, keeping only the rows that IsValidPositionLine
        /// accepts. The definition finds the basket columns. The column count comes from the
        /// definition, and column i of each line is read from column i of the table.
        /// </summary>
        public ShoppingBasketResult GetLinesForOnlineShoppingBasket(FlexListDefinition definition, IContentTranslator translatorForHeaderLine, out List<string[]> lines, out int indexOfPartNumber, out int indexOfQuantityNumber, out int indexOfIdentCode1, out int indexOfIdentCode2, bool onlyDefaultSupplier)
        {
            // The out values start at -1 and null so that early returns hand back defined values.
            // Once IdentifyOnlineShoppingBasketColumns has run, the indices hold whatever it
            // reported, even if a later step fails.
            indexOfPartNumber = -1;
            indexOfQuantityNumber = -1;
            indexOfIdentCode1 = -1;
            indexOfIdentCode2 = -1;
            lines = null;
            try
            {
                bool definitionMissing = definition == null;
                if (definitionMissing)
                {
                    return ShoppingBasketResult.InvalidArgument;
                }

                bool tableMissing = Table == null;
                if (tableMissing)
                {
                    return ShoppingBasketResult.InvalidArgument;
                }

                int indexOfSupplier;
                bool columnsNotIdentified = !definition.IdentifyOnlineShoppingBasketColumns(out indexOfPartNumber, out indexOfSupplier, out indexOfQuantityNumber, out indexOfIdentCode1, out indexOfIdentCode2);
                // When identification fails, a missing part number is reported first, then a
                // missing supplier, and any other failure as Exception.
                if (columnsNotIdentified)
                {
                    bool partNumberMissing = indexOfPartNumber == -1;
                    if (partNumberMissing)
                    {
                        return ShoppingBasketResult.PartNumberMissing;
                    }

                    bool supplierMissing = indexOfSupplier == -1;
                    if (supplierMissing)
                    {
                        return ShoppingBasketResult.SupplierMissing;
                    }

                    return ShoppingBasketResult.Exception;
                }

                int columnCount = definition.View.Columns.Count;
                lines = new List<string[]>();
                string[] headerLine = new string[columnCount];
                for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    // A column that is not FlexListColumnProperties leaves a null heading, but the
                    // translator, when given, is still called for that entry.
                    FlexListColumnProperties columnProperties = definition.View.Columns[columnIndex] as FlexListColumnProperties;
                    if (columnProperties != null)
                    {
                        headerLine[columnIndex] = columnProperties.Heading;
                    }

                    if (translatorForHeaderLine != null)
                    {
                        headerLine[columnIndex] = translatorForHeaderLine.Translate(headerLine[columnIndex]);
                    }
                }

                lines.Add(headerLine);
                int positionRowIndex = Table.GetPositionRowIndex();
                // Starts at the row that GetPositionRowIndex reports, so rows before it never
                // reach the line list.
                for (int rowIndex = positionRowIndex; rowIndex < Table.Rows.Count; rowIndex++)
                {
                    string[] positionLine = new string[columnCount];
                    for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                    {
                        CellBase cell = Table.GetMainCell(rowIndex, columnIndex);
                        if (cell != null)
                        {
                            // A missing cell and null content both leave a null entry.
                            positionLine[columnIndex] = cell.Content?.ToString();
                        }
                    }

                    bool isValidLine = IsValidPositionLine(positionLine, indexOfPartNumber, indexOfSupplier, onlyDefaultSupplier);
                    if (isValidLine)
                    {
                        lines.Add(positionLine);
                    }
                }

                return ShoppingBasketResult.OK;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FlexListResult.GetLinesForOnlineShoppingBasket: " + ex.Message);
            }

            lines = null;
            return ShoppingBasketResult.Exception;
        }

        /// <summary>
        /// Rejects a line when either index is -1 or past the end of the line, or when the part
        /// number cell is null or empty. With onlyDefaultSupplier set, the trimmed supplier must be
        /// empty or equal the fixed default supplier name, ignoring case under the current culture.
        /// For example, a supplier of " other " trims to "other" and drops the line, while an empty
        /// supplier keeps it.
        /// </summary>
        private bool IsValidPositionLine(string[] positionLine, int indexOfPartNumber, int indexOfSupplier, bool onlyDefaultSupplier)
        {
            if (positionLine == null)
            {
                return false;
            }

            bool partNumberIndexInvalid = indexOfPartNumber == -1 || !(indexOfPartNumber < positionLine.Length);
            if (partNumberIndexInvalid)
            {
                return false;
            }

            bool supplierIndexInvalid = indexOfSupplier == -1 || !(indexOfSupplier < positionLine.Length);
            if (supplierIndexInvalid)
            {
                return false;
            }

            bool partNumberEmpty = string.IsNullOrEmpty(positionLine[indexOfPartNumber]);
            if (partNumberEmpty)
            {
                return false;
            }

            if (onlyDefaultSupplier)
            {
                string supplier = positionLine[indexOfSupplier]?.Trim();
                bool otherSupplier = !string.IsNullOrEmpty(supplier) && !string.Equals(supplier, "FESTO", StringComparison.CurrentCultureIgnoreCase);
                if (otherSupplier)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds one row at the end, built from cells by column index. Only non-null entries within
        /// the table's column count are kept, so extra cells are ignored and null entries leave
        /// gaps, and a null array still appends a row with no cells. Positions use the row count
        /// read before the insert, which is the index the new row gets. Without a table nothing
        /// happens, and exceptions are traced.
        /// </summary>
        public void AppendAdditionalRow(CellBase[] cells)
        {
            try
            {
                bool tableMissing = Table == null;
                if (tableMissing)
                {
                    return;
                }

                Dictionary<Position, CellBase> rowCells = new Dictionary<Position, CellBase>();
                int newRowIndex = Table.Rows.Count;
                for (int columnIndex = 0; columnIndex < Table.Columns.Count; columnIndex++)
                {
                    bool hasCell = cells != null && columnIndex < cells.Length && cells[columnIndex] != null;
                    if (hasCell)
                    {
                        rowCells.Add(new Position(newRowIndex, columnIndex), cells[columnIndex]);
                    }
                }

                Table.Rows.Insert(Table.Rows.Count, null, rowCells);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FlexListResult.AppendAdditionalRow: " + ex.Message);
            }
        }
    }
}
