/*
 * A string kind of GenericPropertyValue. It keeps text with its object IDs, returns it unchanged
 * as its value, and lets a filter criterion test it.
 */
using ValdeVan.FluidTools.FlexList.Base;
namespace ValdeVan.FluidTools.FlexList
{
    internal class StringPropertyValue : GenericPropertyValue<string>
    {
        public StringPropertyValue(string value, long objectID, string propertyName)
            : base(value, objectID, propertyName)
        { }

        public StringPropertyValue(string value, long[] ftObjectIDs, string propertyName)
            : base(value, ftObjectIDs, propertyName)
        { }

        protected StringPropertyValue(StringPropertyValue copy)
            : base(copy)
        { }

        public override IPropertyValue CreateCopy()
        {
            IPropertyValue copy = new StringPropertyValue(this);
            return copy;
        }

        /// <summary>
        /// Strings are immutable, so the copy constructor can share the same reference.
        /// </summary>
        protected override string CreateCopyOf(string value)
        {
            string copy = value;
            return copy;
        }

        public override string GetValue()
        {
            // Returns null when the value was constructed with null.
            string value = Value;
            return value;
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
