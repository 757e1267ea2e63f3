/*
 * Wraps another class provider and puts a fixed "general" class in front of its classes. Property
 * requests for that class, matched ignoring case, are answered from a static list of three
 * entries. Every other class name is passed through to the wrapped provider. Both methods are lazy
 * iterators, so the wrapped provider is only asked when enumeration reaches it.
 */
using System;
using System.Collections.Generic;
using ValdeVan.Common;
using ValdeVan.FluidTools.FlexList.Base;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// implementation of <see cref="IFlexListClassProvider"/> that adds rather static information instead of runtime evaluated information
    /// to the original collection.
    /// </summary>
    public class FlexListStaticPathEnumerator : IFlexListClassProvider
    {
        #region Construction

        public FlexListStaticPathEnumerator(IFlexListClassProvider originalCollection)
        {
            m_OriginalCollection = originalCollection;
        }
        #endregion

        #region Methods
        public IEnumerable<FlexListObjectClass> GetObjectClasses()
        {
            yield return m_GeneralObjectClass;
            // A null wrapped provider is allowed; then only the general class is listed.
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
            if (string.Equals(m_GeneralObjectClass.Name, objectClassName, StringComparison.OrdinalIgnoreCase))
            {
                foreach (var prop in m_GeneralProperties)
                {
                    yield return prop;
                }
                // Stops here, so the wrapped provider is never asked about "general", even if it
                // has a class of that name.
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

        private IFlexListClassProvider m_OriginalCollection;
        /// <summary>
        /// Static, so one instance of this class and of the list below is shared by all
        /// enumerators.
        /// </summary>
        private static FlexListObjectClass m_GeneralObjectClass = new FlexListObjectClass("general","~TabOptionsGeneral","");
        /// <summary>
        /// The names match the keywords that the property parser and the simple property fragment
        /// treat specially: "row-id", "quantity" and "object-type".
        /// </summary>
        private static List<FlexListProperty> m_GeneralProperties = new List<FlexListProperty>()
        {
            new FlexListProperty { Name = "row-id", DisplayName="~ColumnHeaderItemPos", Type = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.DataType.Int},
            new FlexListProperty { Name = "quantity", DisplayName ="~ColumnHeaderNumberOfItems", Type = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.DataType.Int},
            new FlexListProperty { Name = "object-type", DisplayName="~ObjectType", Type = FlexListProperty.PropertyType.Simple, ValueType = FlexListProperty.DataType.String }
        };
        #endregion
    }
}
