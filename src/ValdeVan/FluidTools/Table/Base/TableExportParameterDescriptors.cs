using System;
using System.Text;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.Table.Base
{
  /// <summary>
  /// Description text exporter parameter.
  /// </summary>
  public class TextTableExportParams
  {
    /// <summary>
    /// Gets or sets a value indicating whether to include headers.
    /// </summary>
    /// <value>
    ///   <c>true</c> if we are using headers; otherwise, <c>false</c>.
    /// </value>
    public bool IncludetableHeaders { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether quotes should be quoted.
    /// </summary>
    /// <value>
    ///   <c>true</c> if we are quoting quotes; otherwise, <c>false</c>.
    /// </value>
    public bool QuoteQuotes { get; set; }

    /// <summary>
    /// Gets or sets the delimiter, e.g. ';'.
    /// </summary>
    /// <value>
    /// The delimiter.
    /// </value>
    public string Delimiter { get; set; }

    /// <summary>
    /// Gets or sets the encoding.
    /// </summary>
    /// <value>
    /// The encoding.
    /// </value>
    public Encoding Encoding { get; set; }

    /// <summary>
    /// Gets or sets the name of the file.
    /// </summary>
    /// <value>
    /// The name of the file.
    /// </value>
    public String FileName { get; set; }

    /// <summary>
    /// The content translator to use.
    /// </summary>
    public IContentTranslator Translator { get; set; }
    /// <summary>
    /// The assemblies references resolver to use.
    /// </summary>
    /// <value>
    /// The references resolver.
    /// </value>
    public IAttributeLinkResolver ReferencesResolver { get; set; }

    /// <summary>
    /// Read by derived exporters that otherwise start below the header rows; false by default.
    /// </summary>
    public bool ExportAllRows { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="TextTableExportParams"/> class.
    /// </summary>
    public TextTableExportParams()
    {
      // Defaults give a semicolon-separated export with headers and doubled quotes in the system's
      // default ANSI encoding.
      this.IncludetableHeaders = true;
      this.QuoteQuotes = true;
      this.Delimiter = ";";
      this.Encoding = Encoding.Default;
      // A null file name and a null translator are the default; this setup leaves the references
      // resolver null as well.
      this.FileName = null;
      this.Translator = null;
    }
  }

  /// <summary>
  /// Parameters for the export to service circular (ToCirc).
  /// </summary>
  public class ToCircExportParams
  {
    /// <summary>
    /// Gets or sets the start row index for export.
    /// </summary>
    /// <value>
    /// The start row.
    /// </value>
    public int StartRow { get; set; }

    /// <summary>
    /// Gets or sets the number of exported rows.
    /// </summary>
    /// <value>
    /// The number of exported rows.
    /// </value>
    public int NumberOfExportedRows { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ToCircExportParams"/> class.
    /// </summary>
    public ToCircExportParams()
    {
      // Both values start at zero, as the export parameters set no row range by default.
      this.StartRow = 0;
      this.NumberOfExportedRows = 0;
    }
  }
}
