using System;
using System.Collections.Generic;
using ValdeVan.Common;
using ValdeVan.FluidTools.FlexList.Base;
using ValdeVan.FluidTools.Zykloramic.Base;
using imx;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// implementation of <see cref="IFlexListPathEnumerator"/> that adds rather static information instead of runtime evaluated information
    /// to the original collection.
    /// </summary>
    public class FlexListStaticPathEnumerator : IFlexListPathEnumerator
    {
        #region Construction

        public FlexListStaticPathEnumerator(IFlexListPathEnumerator originalCollection)
        {
            m_OriginalCollection = originalCollection;
        }
        #endregion

        #region Methods
        public IEnumerable<FlexListObjectClass> GetObjectClasses()
        {
            // The general class always comes first, ahead of the wrapped classes, even when no
            // collection is wrapped.
            yield return m_GeneralObjectClass;
            if (m_OriginalCollection != null)
            {
                foreach (var objectClass in m_OriginalCollection.GetObjectClasses())
                {
                    yield return objectClass;
                }
            }
        }

        public IEnumerable<FlexListProperty> GetProperties(string objectClassName)
        {
            // Matched without regard to case; a wrapped class also named "general" has its
            // properties hidden.
            if (string.Equals(m_GeneralObjectClass.Name, objectClassName, StringComparison.OrdinalIgnoreCase))
            {
                foreach (var prop in m_GeneralProperties)
                {
                    yield return prop;
                }
                yield break;
            }
            if (m_OriginalCollection != null)
            {
                 foreach (var prop in m_OriginalCollection.GetProperties(objectClassName))
                {
                    yield return prop;
                }
            }
        }
        #endregion

        #region Fields

        private IFlexListPathEnumerator m_OriginalCollection;
        /// <summary>
        /// Shared by all instances; names starting with "~" are display keys handled elsewhere.
        /// </summary>
        private static FlexListObjectClass m_GeneralObjectClass = new FlexListObjectClass("general","~TabOptionsGeneral","");
        /// <summary>
        /// These names match keywords the property parser turns into special fragments, and
        /// "object-type" is answered by the simple property fragment, so renaming them breaks that
        /// link.
        /// </summary>
        private static List<FlexListProperty> m_GeneralProperties = new List<FlexListProperty>()
        {
            new FlexListProperty { Name = "row-id", DisplayName="~ColumnHeaderItemPos", Kind = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.PropertyValueType.Int},
            new FlexListProperty { Name = "quantity", DisplayName ="~ColumnHeaderNumberOfItems", Kind = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.PropertyValueType.Int},
            new FlexListProperty { Name = "object-type", DisplayName="~ObjectType", Kind = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.PropertyValueType.String }
        };
        #endregion
    }
}
