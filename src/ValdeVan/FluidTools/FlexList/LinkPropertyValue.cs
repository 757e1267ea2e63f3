/*
 * A link kind of StringPropertyValue. It stores the link as its string value with no object IDs
 * and reports its property name as its text and content info.
 */
using ValdeVan.Common;

using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList
{
    internal class LinkPropertyValue : StringPropertyValue
    {
        /// <summary>
        /// Passing null selects the long[] base constructor, so ObjectIds stays empty.
        /// </summary>
        public LinkPropertyValue(string link, string propertyName)
            : base(link, null, propertyName)
        { }

        /// <summary>
        /// Returns PropertyName, not the link held in Value.
        /// </summary>
        public override string GetValue()
        {
            string value = PropertyName;
            return value;
        }

        /// <summary>
        /// Skips the base version's object reference and translator and returns GetValue unchanged.
        /// An exception is traced and gives null.
        /// </summary>
        public override string CreateContentInfo(IContentTranslator translator)
        {
            string contentInfo;
            try
            {
                contentInfo = GetValue();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in LinkPropertyValue.CreateContentInfo: " + ex.Message);
                contentInfo = null;
            }

            return contentInfo;
        }
    }
}
