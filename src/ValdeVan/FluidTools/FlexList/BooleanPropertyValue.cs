/*
 * A boolean kind of GenericPropertyValue. It keeps a bool together with the object IDs it came
 * from, gives it as lower-case text, and hands itself to a filter criterion for matching.
 */
using ValdeVan.FluidTools.FlexList.Base;
using System;

namespace ValdeVan.FluidTools.FlexList
{
    internal class BooleanPropertyValue : GenericPropertyValue<bool>
    {
        public BooleanPropertyValue(bool value, long objectID, string propertyName)
            : base(value, objectID, propertyName)
        { }

        public BooleanPropertyValue(bool value, long[] ftObjectIDs, string propertyName)
            : base(value, ftObjectIDs, propertyName)
        { }

        protected BooleanPropertyValue(BooleanPropertyValue copy)
            : base(copy)
        { }

        public override IPropertyValue CreateCopy()
        {
            IPropertyValue copy = new BooleanPropertyValue(this);
            return copy;
        }

        /// <summary>
        /// bool is a value type, so returning the argument already gives the copy constructor an
        /// independent value.
        /// </summary>
        protected override bool CreateCopyOf(bool value)
        {
            bool copy = value;
            return copy;
        }

        public override string GetValue()
        {
            bool value = Value;
            // bool.ToString gives "True" or "False", and lower-casing turns this into "true" or
            // "false".
            string text = value.ToString().ToLowerInvariant();
            return text;
        }

        public override bool MeetsCriteria(FlexListFilterCriterion flexListFilterCriterion)
        {
            // A missing criterion counts as not met. Otherwise the criterion decides, receiving
            // this object as the value to test.
            bool meetsCriteria = flexListFilterCriterion != null ? flexListFilterCriterion.MeetsCriteria(this) : false;
            return meetsCriteria;
        }
    }
}
