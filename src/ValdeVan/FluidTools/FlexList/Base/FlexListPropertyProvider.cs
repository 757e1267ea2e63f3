using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Lists the properties a class provider offers over all of its object classes, each property
    /// name once (the first class that offers it wins).
    /// </summary>
    public class FlexListPropertyProvider
    {
        private readonly IFlexListClassProvider m_ClassProvider;

        public FlexListPropertyProvider(IFlexListClassProvider classProvider)
        {
            m_ClassProvider = classProvider;
        }

        public IEnumerable<FlexListProperty> GetProperties()
        {
            if (m_ClassProvider == null)
                yield break;

            var names = new HashSet<string>();
            foreach (FlexListObjectClass objectClass in m_ClassProvider.GetObjectClasses())
            {
                foreach (FlexListProperty property in m_ClassProvider.GetProperties(objectClass.Name))
                {
                    if (property != null && names.Add(property.Name ?? ""))
                        yield return property;
                }
            }
        }

        /// <summary>
        /// The display names, which are the texts a list column carries as its heading.
        /// </summary>
        public IEnumerable<string> GetPropertyNames()
        {
            foreach (FlexListProperty property in GetProperties())
                yield return property.DisplayName;
        }
    }
}
