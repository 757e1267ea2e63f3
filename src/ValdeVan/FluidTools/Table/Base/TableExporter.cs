/*
 * Exports a Table2D either as a circuit XML stream or as a delimited text file. On the circuit
 * path the table is serialized to XML and parsed into an FTTable.Table. Link references are then
 * copied into its text-box cells, and display scale, spacing and font factors are applied. The
 * result is written back out as an XmlDocument, optionally rewritten so that macros become groups
 * and text boxes with background images become background components. Last, the document is
 * re-emitted with a binary-data section in front of the original content. ToCircExportParams is
 * passed by ref because the conversion step stores NumberOfExportedRows in it, and every later
 * step reads that value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.Table.Base
{
	public class TableExporter
	{
		/// <summary>
		/// Element and attribute names of the circuit XML. CreateBinaryDataSection writes its
		/// section through these constants, while the XPath and attribute strings further down
		/// spell the same names out literally.
		/// </summary>
		private static class XmlTags
		{
			public const string Root = "fluidtools";
			public const string Section = "section";
			public const string Type = "type";

			public const string CircuitObjects = "circuit-objects";
			public const string SymbolGraphics = "symbol-graphics";
			public const string BinaryData = "binary-data";

			public const string Macro = "macro";
			public const string Group = "group";
			public const string TextBox = "text-box";
			public const string BackgroundImage = "bg-image";

			public const string Component = "component";
			public const string AutoSize = "auto-size";
			public const string IsLink = "is-link";
			public const string SymbolReference = "symbol-ref";

			public const string Symbol = "symbol";
			public const string Ident = "ident";
			public const string Width = "width";
			public const string Height = "height";

			public const string Image = "img";
			public const string X1 = "x1";
			public const string Y1 = "y1";
			public const string BinaryReference = "binary-ref";
			public const string Source = "src";
			public const string SymbolLayer = "symbol-layer";
			public const string ImageSizeMode = "bg-image-size-mode";
            public const string Text = "text";
            public const string ZLocation = "z-location";
        }



        /// <summary>
        /// Table may be null; both export methods then return null or false instead of throwing.
        /// </summary>
        public TableExporter(Table2D table)
		{
			Table = table;
		}

		public Table2D Table { get; protected set; }


		/// <summary>
		/// Returns a stream rewound to position 0 that the caller owns. It is null when Table is
		/// null, when the table has neither rows nor columns, or when any step throws. It is a
		/// fixed error circuit when the conversion yields no FTTable.
		/// </summary>
		public System.IO.MemoryStream ExportAsClassicFTTableCirc(ref ToCircExportParams exportParams, bool isPrintScaled = true, bool convertMacroToGroup = false, bool convertTextBoxBackgroundImages = true)
		{
			try
			{
				if (Table == null)
					return null;

				// Only a table with zero rows and zero columns stops here; one with columns but no
				// rows goes on to conversion.
				if (Table.Rows.Count == 0 && Table.Columns.Count == 0)
					return null;

				// This call must stay first, because it sets exportParams.NumberOfExportedRows,
				// which the link patching and CreateResultCircFile both use to compute row ranges.
				FTTable.Table marcusHelper = ConvertTable2DtoFTTable(Table, ref exportParams);
				if (marcusHelper == null)
				{
					// A null conversion still gives the caller a drawable circuit that shows an
					// error text, rather than null.
					return CreateErrorCircStream();
				}

				AddInternalLinkReferencesToFTTable(Table, ref marcusHelper, exportParams);
				
				FixFTTableDimensions(exportParams, ref marcusHelper);
				
				XmlDocument fromCircDoc = ReadCircFileFromMemoryOnly(marcusHelper, isPrintScaled);
				if (convertMacroToGroup)
				{
					// Renaming runs before the background-image step, whose XPath matches both
					// group and macro parents, so either order of conversions finds the text
					// boxes.
					ConvertMacroToGroup(fromCircDoc);
				}

				if (convertTextBoxBackgroundImages)
				{
					ConvertTextBoxBackgroundImages(fromCircDoc, this.Table);
				}

				return CreateResultCircFile(fromCircDoc, this.Table, exportParams);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TableExporter.ExportAsClassicFTTableCirc: " + ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Writes one line per row from the start row on and overwrites FileName. Returns false on
		/// null table or parameters, an empty file name, or any exception.
		/// </summary>
		public virtual bool ExportAsCsv(TextTableExportParams parameters)
		{
			try
			{
				if (Table == null || parameters == null)
					return false;

				if (string.IsNullOrEmpty(parameters.FileName))
					return false;

				List<string> lines = new List<string>();

				int startRow = DetermineStartRowForCsvExport(parameters);
				for (int row = startRow; row < Table.Rows.Count; row++)
				{
					string line = "";
					bool isFirstInLine = true;
					for (int column = 0; column < Table.Columns.Count; column++)
					{
						if (!Table.Columns[column].Visible)
						{
							continue;
						}

						// The delimiter goes before every field except the first visible one, so
						// hidden leading columns produce no leading delimiter.
						if (!isFirstInLine)
						{
							line += parameters.Delimiter;
						}
						else
						{
							isFirstInLine = false;
						}

						string content = "";
						// Sub-cells of a merged area keep an empty, unquoted field, so every row
						// has the same number of fields.
						if (!Table.IsSubCell(row, column))
						{
							content = DetermineEffectiveCellContent(Table, row, column, parameters.ReferencesResolver, parameters.Translator);
							if (!string.IsNullOrEmpty(content))
							{
								// "\r\n" is replaced first so it becomes one space, not two:
								// "a\r\nb" gives "a b", and every row stays on one physical line.
								content = content.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
							}

							// Quoting also applies to empty cells, which become "" here, unlike
							// sub-cells.
							if (parameters.QuoteQuotes)
							{
								// Quotes inside the content are doubled, so the quoted field reads
								// back as one value.
								content = '\"' + content.Replace("\"", "\"\"") + '\"';
							}
						}

						line += content;
					}

					lines.Add(line);
				}

				File.WriteAllLines(parameters.FileName, lines.ToArray(), parameters.Encoding);
				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TableExporter.ExportAsCsv: " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// XmlDocument offers no insert-at-write step, so the root element is rewritten by hand:
		/// same name and attributes, then the binary-data section as its first child, then the
		/// original children. XmlWriter.Create on a stream leaves it open by default, so the stream
		/// stays usable after the using block.
		/// </summary>
		private static MemoryStream CreateResultCircFile(XmlDocument circDoc, Table2D table, ToCircExportParams exportParams)
		{
			MemoryStream ms = new MemoryStream();

			System.Xml.XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
			using (XmlWriter writer = System.Xml.XmlWriter.Create(ms, settings))
			{
				writer.WriteStartDocument();

				XmlElement rootOldCircDoc = circDoc.DocumentElement;
				writer.WriteStartElement(rootOldCircDoc.Name);

				foreach (XmlAttribute docAttr in rootOldCircDoc.Attributes)
				{
					writer.WriteAttributeString(docAttr.Name, docAttr.Value);
				}
				// With no exported rows there can be no embedded images, so no binary-data section
				// is written.
				if (exportParams.NumberOfExportedRows > 0)
				{
					CreateBinaryDataSection(writer, table, exportParams.StartRow, exportParams.NumberOfExportedRows);
				}

				// WriteContentTo writes only the children, because the root was already opened
				// above; WriteEndDocument closes that open root.
				rootOldCircDoc.WriteContentTo(writer);

				writer.WriteEndDocument();
			}

			ms.Flush();
			ms.Position = 0L;

			return ms;
		}

		/// <summary>
		/// Serializes the rows from StartRow on, limited by Display.NumberOfRows and with
		/// RepeatRows header rows, and parses the XML back as an FTTable. The row count actually
		/// written is stored back into exportParams. Derived classes may override this.
		/// </summary>
		protected virtual FTTable.Table ConvertTable2DtoFTTable(Table2D table, ref ToCircExportParams exportParams)
		{
			using (MemoryStream fm = new MemoryStream())
			{
				int numberOfExportedRows;
				XmlDocument circDoc = table.CreateXmlDocument(true, true, exportParams.StartRow, table.Display.NumberOfRows, table.Display.RepeatRows, out numberOfExportedRows, false);
				exportParams.NumberOfExportedRows = numberOfExportedRows;

				circDoc.Save(fm);
				fm.Flush();
				fm.Position = 0L;
				return FTTable.Table.ReadFrom(fm);
			}
		}

		/// <summary>
		/// Copies the link-reference string of each linking text cell in the exported rows into the
		/// Format of the matching FTTable text-box cell. An exception is traced and stops the loop,
		/// so cells visited before it stay patched.
		/// </summary>
		private static void AddInternalLinkReferencesToFTTable(Table2D table, ref FTTable.Table marcusTable, ToCircExportParams exportParams)
		{
			try
			{
				// The exported row count includes the repeated header rows. Example: StartRow 10,
				// NumberOfExportedRows 6, RepeatRows 2 gives body rows 10..13, across all columns.
				Range exportRange = new Range(exportParams.StartRow, 0, exportParams.StartRow + exportParams.NumberOfExportedRows - 1 - table.Display.RepeatRows, table.Columns.Count - 1);
				if (!table.IsValidRange(exportRange))
				{
					return;
				}

				foreach (Position cellPosition in exportRange.Area)
				{
					// A merged cell can be reached from several positions in the area.
					// GetCellPosition below maps every one of them to the same position, so
					// repeated visits target the same FTTable cell.
					TextCell tableCell = table.GetMainCell(cellPosition) as TextCell;
					if (tableCell == null)
						continue;

					if (!tableCell.IsLink)
						continue;

					if (!tableCell.HasLinkReference)
						continue;

					Position tableMainCellPosition;
					if (!table.GetCellPosition(tableCell, out tableMainCellPosition))
						continue;

					// FTTable columns skip hidden ones and FTTable rows start after the header
					// rows. Example: cell (12, 5) with two hidden columns before it, StartRow 10,
					// RepeatRows 2 maps to (12-10+2, 5-2) = (4, 3).
					int hiddenColumnsCount = -1 * table.Columns.GetNumberOfHiddenColumnsBetween(0, tableMainCellPosition.Column);
					Position marcusPosition = tableMainCellPosition.Offset(-1 * exportParams.StartRow + table.Display.RepeatRows, hiddenColumnsCount);
                    FTTable.Cell marcusCell = marcusTable.GetCell(marcusPosition.Row, marcusPosition.Column);
                    FTTable.TextBoxCell marcusTextBoxCell = marcusCell as FTTable.TextBoxCell;
					// FTTable cells of any other kind are left as they are.
					if (marcusTextBoxCell != null)
					{
						marcusTextBoxCell.Format = tableCell.GetLinkReferencesAsString();
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TableExporter.AddInternalLinkReferencesToFTTable: " + ex.Message);
			}
		}

		/// <summary>
		/// Applies only the factors that differ from their neutral values (scale 1, extra spacing
		/// 0, font factor 1), using exact floating-point comparison. Scales are taken as absolute
		/// values, so a mirrored table keeps its size.
		/// </summary>
		private void FixFTTableDimensions(ToCircExportParams exportParams, ref FTTable.Table marcusTable)
		{
			bool needToFix = false;

			if (Math.Abs(Table.Display.ScaleX) != 1.0)
			{
				marcusTable.setTableWidthRel(Math.Abs(Table.Display.ScaleX), false);
				needToFix = true;
			}

			if (Math.Abs(Table.Display.ScaleY) != 1.0)
			{
				marcusTable.setTableHeightRel(Math.Abs(Table.Display.ScaleY), false);
				needToFix = true;
			}

			if (Table.Display.AdditionalLineSpaceFactor != 0.0)
			{
				marcusTable.SetAdditionVerSpaceFactor(Table.Display.AdditionalLineSpaceFactor);
				needToFix = true;
			}

			if (Table.Display.AdditionalCellSpaceFactor != 0.0)
			{
				marcusTable.SetAdditionHorSpaceFactor(Table.Display.AdditionalCellSpaceFactor);
				needToFix = true;
			}

			if (Table.Display.FontSizeFactor != 1.0)
			{
				marcusTable.SetFontSizeFactor(Table.Display.FontSizeFactor);
				needToFix = true;
			}

			if (needToFix)
			{
				// The table is fixed once, after all factors are set, and only if at least one of
				// them changed.
				marcusTable.fixTable(true);
			}
		}



		/// <summary>
		/// Round-trips the FTTable through a memory stream so the later steps can edit it as XML;
		/// ScalePrint is passed to WriteTo.
		/// </summary>
		private static XmlDocument ReadCircFileFromMemoryOnly(FTTable.Table marcusTable, bool ScalePrint)
		{
			XmlDocument circDoc = new XmlDocument();

			using (MemoryStream fm = new MemoryStream())
			{
				marcusTable.WriteTo(fm, ScalePrint);
				fm.Position = 0;
				circDoc.Load(fm);
			}

			return circDoc;
		}


		/// <summary>
		/// The path starts at the fluidtools root, so only the first macro directly under the
		/// circuit-objects section is renamed; its attributes and children are kept.
		/// </summary>
		private static void ConvertMacroToGroup(XmlDocument circDoc)
		{
			string xpath = "fluidtools/section[@type='circuit-objects']/macro";
			XmlNode macroNode = circDoc.SelectSingleNode(xpath);
			if (macroNode != null)
			{
				RenameXmlNode(macroNode, "group");
			}
		}


		/// <summary>
		/// DOM nodes cannot be renamed in place, so a new element with copied attributes and
		/// deep-cloned children replaces the old one at the same position. Returns the new element,
		/// or null if the node, its owner document or its parent is missing, or if an exception
		/// occurs.
		/// </summary>
		private static System.Xml.XmlNode RenameXmlNode(XmlNode xmlNode, string targetName)
		{
			try
			{
				if (xmlNode == null)
					return null;

				if (xmlNode.OwnerDocument == null)
					return null;

				if (xmlNode.ParentNode == null)
					return null;

				XmlElement renamedNode = xmlNode.OwnerDocument.CreateElement(targetName);

				foreach (XmlAttribute attr in xmlNode.Attributes)
				{
					renamedNode.SetAttribute(attr.Name, attr.Value);
				}

				// Clones are appended because appending an original child would move it out of the
				// ChildNodes collection that is being enumerated.
				foreach (XmlNode child in xmlNode.ChildNodes)
				{
					renamedNode.AppendChild(child.CloneNode(deep: true));
				}

				xmlNode.ParentNode.ReplaceChild(renamedNode, xmlNode);

				return renamedNode;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TableExporter.RenameXmlNode: " + ex.Message);
			}

			return null;
		}

        /// <summary>
        /// Each text box with a bg-image attribute directly inside a group or macro becomes a
        /// component placed in the background. The text element in its symbol's layer is replaced
        /// by an img element sized from the actual image, so the image is drawn as symbol graphics
        /// instead of a text-box background.
        /// </summary>
        private static void ConvertTextBoxBackgroundImages(XmlDocument circDoc, Table2D table)
        {
            string xpath = "fluidtools/section[@type='circuit-objects']/*[self::group or self::macro]/text-box[@bg-image]";
            XmlNodeList textBoxBackgroundImageNodes = circDoc.SelectNodes(xpath);
            foreach(XmlNode nd in textBoxBackgroundImageNodes)
            {
                XmlNode newTextBoxBackgroundImageNode = RenameXmlNode(nd, "component");
                string backgroundImageRef = newTextBoxBackgroundImageNode.GetAttributeAsString("bg-image", "");
                string symbolRef = newTextBoxBackgroundImageNode.GetAttributeAsString("symbol-ref", "");
                // A missing size mode defaults to Zoom; the string and ImageAlignment are
                // converted by explicit casts.
                string sizeMode = newTextBoxBackgroundImageNode.GetAttributeAsString("bg-image-size-mode", (string)ImageAlignment.Zoom);

                newTextBoxBackgroundImageNode.Attributes.RemoveNamedItem("auto-size");
                newTextBoxBackgroundImageNode.Attributes.RemoveNamedItem("is-link");
                newTextBoxBackgroundImageNode.Attributes.RemoveNamedItem("bg-image");
                newTextBoxBackgroundImageNode.AddAttribute("z-location", "background");

                string symbolXPath = "fluidtools/section[@type='symbol-graphics']/symbol[@ident='" + symbolRef + "']";
                XmlNode symbolNode = circDoc.SelectSingleNode(symbolXPath);
                if (symbolNode != null)
                {
                    double symbolWidth = symbolNode.GetAttributeAsDouble("width", 0.0);
                    double symbolHeight = symbolNode.GetAttributeAsDouble("height", 0.0);
                    XmlElement imageNode = circDoc.CreateElement("img");

                    // References that start with "bin" are treated as embedded resources
                    // identified by ident; all others are treated as file paths.
                    CellImage img = new CellImage() { IsResource = backgroundImageRef.StartsWith("bin"), SizeMode = (ImageAlignment)sizeMode};
                    if(img.IsResource)
                    {
                        img.ResourceIdent = backgroundImageRef;
                    }
                    else
                    {
                        img.FilePath = backgroundImageRef;
                    }

                    Size imgSize;
                    // The symbol size is truncated to whole pixels for the request, so 120.7 × 40
                    // asks for 120 × 40. The returned image is disposed once its size has been
                    // read.
                    using (Image curImg = table.ImageManager.GetImage(img, new Size((int)symbolWidth, (int)symbolHeight)))
                    {
                        imgSize = curImg.Size;
                    }

                    // The image is centered on the symbol origin: a width of 121 gives x1 = -60.5.
                    imageNode.AddAttribute("x1", -imgSize.Width / 2.0);
                    imageNode.AddAttribute("y1", -imgSize.Height / 2.0);
                    imageNode.AddAttribute("width", imgSize.Width);
                    imageNode.AddAttribute("height", imgSize.Height);

                    if (img.IsResource)
                    {
                        imageNode.AddAttribute("binary-ref", backgroundImageRef);
                    }
                    else
                    {
                        imageNode.AddAttribute("src", backgroundImageRef);
                    }

                    // Only the first text element under a symbol-layer is replaced; if there is
                    // none, the img element is never attached.
                    XmlNode tbNode = symbolNode.SelectSingleNode("symbol-layer/text");
                    if(tbNode != null)
                    {
                        tbNode.ParentNode.ReplaceChild(imageNode, tbNode);
                    }
                    
                }
            }
        }

		/// <summary>
		/// Collects the resource idents of embedded background images in the header rows and in the
		/// exported body rows, and writes them into one binary-data section. An ident used by
		/// several cells is added once per cell.
		/// </summary>
		private static void CreateBinaryDataSection(XmlWriter writer, Table2D _table, int _startRow, int _numberOfRows)
		{
			try
			{
				if (writer == null || _table == null)
					return;

				List<string> imageKeys = new List<string>();

				// add header binaries
				List<Range> _rangesForEmbeddedImages = new List<Range>();
				if (_table.Display.RepeatRows > 0)
				{
					// The header rows 0..RepeatRows-1 are always scanned, whatever StartRow is,
					// since they are part of every export.
					_rangesForEmbeddedImages.Add(new Range(0, 0, _table.Display.RepeatRows - 1, _table.Columns.Count - 1));
				}
				_rangesForEmbeddedImages.Add(new Range(_startRow, 0, _startRow + _numberOfRows - 1 - _table.Display.RepeatRows, _table.Columns.Count - 1));
				foreach (Range curRange in _rangesForEmbeddedImages)
				{
					// Every main cell is tested against each range, so the cost is the number of
					// ranges times the number of cells.
					foreach (CellBase c in _table.MainCells)
					{
						if (c.BackgroundImage != null && c.BackgroundImage.IsResource && curRange.Contains(c.Position))
						{
							imageKeys.Add(c.BackgroundImage.ResourceIdent);
						}
					}
				}

				// With no embedded images no section element is written at all.
				if (imageKeys.Count > 0)
				{
					writer.WriteStartElement(XmlTags.Section);
					writer.WriteAttributeString(XmlTags.Type, XmlTags.BinaryData);
					_table.ImageManager.AppendEmbeddedImages(writer, imageKeys.ToArray());
					writer.WriteEndElement();
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in TableExporter.CreateBinaryDataSection: " + ex.Message);
			}
		}

		/// <summary>
		/// Builds a fixed 400×50 circuit: a macro holding an empty background component and a text
		/// box whose symbol draws a filled rectangle with the message. The color is formatted as
		/// #AARRGGBB hex with alpha first, and the StreamWriter's default UTF-8 matches the
		/// declared encoding.
		/// </summary>
		private MemoryStream CreateErrorCircStream()
		{
			System.Drawing.Color exceptionBackgroundColor = System.Drawing.Color.FromArgb(50, 249, 96, 11);
			string exceptionBackgroundColorString = String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", exceptionBackgroundColor.A, exceptionBackgroundColor.R, exceptionBackgroundColor.G, exceptionBackgroundColor.B);
			string exceptionTextContent = "Error in list evaluation";
			string circText = @"<?xml version=""1.0"" encoding=""utf-8""?>
<fluidtools creator=""FluidTools-Table-Module"">
  <section type=""symbol-graphics"">
	<symbol ident=""sym0"" width=""400"" height=""50"">
	  <symbol-layer ident=""l1"" />
	</symbol>
	<symbol ident=""sym1"" width=""400"" height=""50"">
	  <symbol-layer>
		<rect x1=""-200"" y1=""-25"" width=""400"" height=""50"" fill-color=""" + exceptionBackgroundColorString + @""" />
		<text x1=""-200"" y1=""-10"" font=""Arial"" height=""10"" color=""#FF000000"">" + exceptionTextContent + @"</text>
	  </symbol-layer>
	</symbol>
  </section>
  <section type=""circuit-objects"">
	<macro ident=""O1"" x1=""0"" y1=""0"" width=""400"" height=""50"">
	  <component ident=""O2"" x1=""0"" y1=""0"" width=""400"" height=""50"" symbol-ref=""sym0"" />
	  <text-box ident=""O3"" x1=""0"" y1=""0"" width=""400"" height=""50"" symbol-ref=""sym1"" auto-size=""false"" is-link=""false"" parts-list=""false"" auto-wrap=""true"" />
	</macro>
  </section>
</fluidtools>";
			MemoryStream ms = new MemoryStream();
			StreamWriter writer = new StreamWriter(ms);
			writer.Write(circText);
			writer.Flush();
			ms.Position = 0L;

			return ms;
		}

		/// <summary>
		/// Excluding headers skips exactly one row, row 0; derived classes can override this for
		/// other header layouts.
		/// </summary>
		protected virtual int DetermineStartRowForCsvExport(TextTableExportParams parameters)
		{
			int startRow = 0;
			if (!parameters.IncludetableHeaders)
			{
				startRow += 1;
			}

			return startRow;
		}

		/// <summary>
		/// Non-text cells give an empty string. The lines of a text cell are joined with
		/// Environment.NewLine, which ExportAsCsv then flattens, so ["a","b"] ends up as "a b".
		/// </summary>
		private string DetermineEffectiveCellContent(Table2D table, int row, int column, IAttributeLinkResolver referencesResolver, IContentTranslator translator)
		{
			if (!(table.GetMainCell(row, column) is TextCell tableCell))
			{
				return "";
			}

			string[] effectiveCellContent = tableCell.DetermineEffectiveCellContent(referencesResolver, translator, false);
			if (effectiveCellContent == null)
				return "";

			return String.Join(Environment.NewLine, effectiveCellContent);
		}
	}
}
