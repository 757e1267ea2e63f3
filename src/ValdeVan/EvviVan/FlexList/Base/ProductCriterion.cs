using System;
using System.Diagnostics;

namespace ValdeVan.EvviVan.FlexList.Base
{
    /// <summary>
    /// This class is used for binding a FlexList's criteria to the product list UI.
    /// </summary>
    public class ProductCriterion
    {
        /// <summary>
        /// Null or empty means the default header derived from FieldName is used.
        /// </summary>
        private string _columnHeader;

        public double ColumnWidth { get; set; } = 100;

        /// <summary>
        /// Field name that will be queried against.
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// The text that is shown in the column header.
        /// </summary>
        public string ColumnHeader
        {
            get { return !String.IsNullOrEmpty(_columnHeader) ? _columnHeader : GetDefaultColumnHeader(); }
            // Assigning text equal to the current default clears the override, so the header
            // follows later FieldName changes.
            set { if (String.Equals(value, GetDefaultColumnHeader(), StringComparison.Ordinal)) _columnHeader = null; else _columnHeader = value; }
        }
        /// <summary>
        /// This indicates whether the column header should be the default format string.
        /// </summary>
        public bool IsDefaultColumnHeader
        {
            // True after assigning null, empty or the default text.
            get { return String.IsNullOrEmpty(_columnHeader); }
        }

        /// <summary>
        /// Indicates whether the selected element *has* to possess the field in the first place. IF this is false,
        /// elements missing the field will still show up.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Tests for equality with another criterion.
        /// </summary>
        public bool IsEqualTo(ProductCriterion other, bool ignoreRequiredness)
        {
            try
            {
                if (other == null) return false;
                if (this == other) return true;

                if (!String.Equals(FieldName, other.FieldName, StringComparison.Ordinal)) return false;
                // Compares the effective headers, so a stored override equal to the other's
                // default still counts as equal.
                if (!String.Equals(ColumnHeader, other.ColumnHeader, StringComparison.Ordinal)) return false;
                if (!ignoreRequiredness) if (IsRequired != other.IsRequired) return false;
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in ProductCriterion.IsEqualTo: " + e.Message);
            }

            return false;
        }

        public override string ToString()
        {
            string propertyName = FieldName;
            return propertyName;
        }

        private string GetDefaultColumnHeader()
        {
            // With FieldName "Size": "combine(user-attribute[Size];dki-attribute[Size])".
            string formatString = String.Format("combine(user-attribute[{0}];dki-attribute[{0}])", FieldName);
            return formatString;
        }
    }
}
