/*
 * A double kind of GenericPropertyValue. It keeps a number together with its object IDs, writes it
 * with the invariant culture, and lets a filter criterion test it.
 */
using ValdeVan.FluidTools.FlexList.Base;
using System.Globalization;

namespace ValdeVan.FluidTools.FlexList
{
    internal class DoublePropertyValue : GenericPropertyValue<double>
    {
        public DoublePropertyValue(double value, long objectID, string propertyName)
            : base(value, objectID, propertyName)
        { }

        public DoublePropertyValue(double value, long[] ftObjectIDs, string propertyName)
            : base(value, ftObjectIDs, propertyName)
        { }

        protected DoublePropertyValue(DoublePropertyValue copy)
            : base(copy)
        { }

        public override IPropertyValue CreateCopy()
        {
            IPropertyValue copy = new DoublePropertyValue(this);
            return copy;
        }

        /// <summary>
        /// double is a value type, so returning the argument is already a full copy.
        /// </summary>
        protected override double CreateCopyOf(double value)
        {
            double copy = value;
            return copy;
        }

        public override string GetValue()
        {
            double value = Value;
            // The invariant culture keeps the dot as decimal separator, so 3.5 gives "3.5" even
            // where the current culture uses a comma.
            string text = value.ToString(CultureInfo.InvariantCulture);
            return text;
        }

        public override bool MeetsCriteria(FlexListFilterCriterion flexListFilterCriterion)
        {
            // A null criterion yields false. Otherwise the criterion receives this object and
            // decides.
            bool meetsCriteria = flexListFilterCriterion != null ? flexListFilterCriterion.MeetsCriteria(this) : false;
            return meetsCriteria;
        }
    }
}
