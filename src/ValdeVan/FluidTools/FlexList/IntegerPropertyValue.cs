/*
 * An integer kind of GenericPropertyValue. It keeps an int with its object IDs, writes it with the
 * invariant culture, and lets a filter criterion test it.
 */
using ValdeVan.FluidTools.FlexList.Base;
namespace ValdeVan.FluidTools.FlexList
{
    internal class IntegerPropertyValue : GenericPropertyValue<int>
    {
        public IntegerPropertyValue(int value, long objectID, string propertyName)
            : base(value, objectID, propertyName)
        { }

        public IntegerPropertyValue(int value, long[] ftObjectIDs, string propertyName)
            : base(value, ftObjectIDs, propertyName)
        { }

        protected IntegerPropertyValue(IntegerPropertyValue copy)
            : base(copy)
        { }

        public override IPropertyValue CreateCopy()
        {
            IPropertyValue copy = new IntegerPropertyValue(this);
            return copy;
        }

        /// <summary>
        /// int is a value type, so returning the argument is already a full copy.
        /// </summary>
        protected override int CreateCopyOf(int value)
        {
            int copy = value;
            return copy;
        }

        public override string GetValue()
        {
            int value = Value;
            // The invariant culture gives digits without group separators: -1234 becomes "-1234".
            string text = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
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
