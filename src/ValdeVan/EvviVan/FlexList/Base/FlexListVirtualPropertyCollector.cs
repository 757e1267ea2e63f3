/*
 * Wraps another class provider, passing its object classes and properties through unchanged, and
 * derives a set of virtual properties from it. GetVirtualProperties scans every class's
 * properties, keeps the first property seen for each non-empty name, and then yields only those
 * named with the dki-attribute or user-attribute prefix. GetUserAttributeDisplayNames narrows that
 * result further.
 */
using ValdeVan.FluidTools.FlexList.Base;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValdeVan.EvviVan.FlexList.Base
{
    internal class FlexListVirtualPropertyCollector : IFlexListClassProvider
    {
        private IFlexListClassProvider _baseCollector;

        public FlexListVirtualPropertyCollector(IFlexListClassProvider baseCollector)
        {
            _baseCollector = baseCollector;
        }

        public IEnumerable<FlexListProperty> GetVirtualProperties()
        {
            Dictionary<String, FlexListProperty> uniqueSharedVirtualProperties = new Dictionary<string, FlexListProperty>();
            foreach (FlexListObjectClass objectClass in _baseCollector.GetObjectClasses())
            {
                foreach (FlexListProperty property in _baseCollector.GetProperties(objectClass.Name))
                {
                    if (property == null) continue;
                    if (String.IsNullOrEmpty(property.Name)) continue;
                    // The first occurrence wins. If a later class declares the same name, its
                    // property, including its DisplayName, is ignored.
                    if (!uniqueSharedVirtualProperties.ContainsKey(property.Name)) uniqueSharedVirtualProperties[property.Name] = property;
                }
            }

            foreach (FlexListProperty property in uniqueSharedVirtualProperties.Values)
            {
                if (!property.Name.StartsWith("dki-attribute") && !property.Name.StartsWith("user-attribute")) continue;
                yield return property;
            }
        }
        internal IEnumerable<string> GetUserAttributeDisplayNames()
        {
            // Builds on the deduplicated, prefix-filtered set, so a user-attribute name shared by
            // several classes yields only one display name.
            foreach (FlexListProperty property in GetVirtualProperties())
            {
                if (!property.Name.StartsWith("user-attribute")) continue;
                yield return property.DisplayName;
            }
        }
        public IEnumerable<FlexListObjectClass> GetObjectClasses()
        {
            return _baseCollector.GetObjectClasses();
        }

        public IEnumerable<FlexListProperty> GetProperties(String objectClassName)
        {
            return _baseCollector.GetProperties(objectClassName);
        }
    }
}
