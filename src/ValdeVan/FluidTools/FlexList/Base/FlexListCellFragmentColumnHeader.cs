/*
 * Resolves a cell fragment to the heading of a view column whose 1-based number sits in square
 * brackets inside the property name. The constructor parses that number once and stores it
 * zero-based in ColumnIndex. GetPropertyValue looks the column up in the supplied collection and
 * returns an empty value when the name is empty, the collection is null, the index fails
 * IsValidColumn, or the lookup throws.
 */
using System;

namespace ValdeVan.FluidTools.FlexList.Base
{
	internal class FlexListCellFragmentColumnHeader : FlexListCellFragmentSimpleProperty
	{
		#region Accessors

		public int ColumnIndex { get; private set; }

		#endregion

		#region Constructors

		public FlexListCellFragmentColumnHeader(string propertyName) : base(propertyName)
		{
			IdentifyColumnIndex();
		}

		#endregion

		#region Overridden methods

		protected override IPropertyValue GetPropertyValue(IFlexListObject[] currentRowObjectList, int currentObjectIndex, Table.Base.ColumnCollection viewColumns, string dkiLanguage)
		{
			if (string.IsNullOrEmpty(PropertyName))
			{
				return FlexListPropertyValue.Empty;
			}

			if ((viewColumns == null) || (!viewColumns.IsValidColumn(ColumnIndex)))
			{
				return FlexListPropertyValue.Empty;
			}

			try
			{
				var header = ((FlexListColumnProperties)viewColumns[ColumnIndex]).Heading;
				return FlexListPropertyValue.Create(header);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentColumnHeader.GetPropertyValue: " + ex.Message);
				return FlexListPropertyValue.Empty;
			}
		}

		#endregion

		#region Private methods

		private void IdentifyColumnIndex()
		{
			try
			{
				ColumnIndex = -1;
				var first = PropertyName.IndexOf("[");
				var last = PropertyName.IndexOf("]");
				// For "Heading[3]", first is 7 and last is 9, so Substring(8, 1) gives "3" and
				// ColumnIndex becomes 2. Without brackets, Substring(0, -1) throws, and
				// ColumnIndex stays -1.
				if (Int32.TryParse(PropertyName.Substring(first + 1, last - first - 1), out var index))
				{
					ColumnIndex = index - 1;
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentColumnHeader.IdentifyColumnIndex: " + ex.Message);
			}
		}

		#endregion
	}
}
