/*
 * Specializes table export for a FlexListView so that a CSV export can begin at the view's current
 * position row.
 */
using ValdeVan.FluidTools.Table.Base;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace ValdeVan.FluidTools.FlexList.Base
{
    internal class FlexListExporter : TableExporter
    {
        public FlexListView FlexListView
        {
            // Null when the underlying table is not a FlexListView.
            get => this.Table as FlexListView;
        }

        public FlexListExporter(FlexListView flexListView)
            : base(flexListView)
        {
        }

        protected override int DetermineStartRowForCsvExport(TextTableExportParams parameters)
        {
            // Returns 0 when the view is null or every row is exported. Otherwise it returns the
            // view's position row index.
            return FlexListView == null ? 0 : (parameters.ExportAllRows ? 0 : FlexListView.GetPositionRowIndex());
        }
    }
}
