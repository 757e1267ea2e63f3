using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// A collection wrapper that passes through the classes of the original collection and
    /// prefixes property names with the level selector guessed from the object selection.
    /// </summary>
    public class FilteredObjectCollection : IFlexListClassProvider
    {
        #region member variables
        private IFlexListClassProvider m_OriginalCollection;
        private FlexListObjectSelectionCollection m_ObjectSelection;
        #endregion


        /// <summary>
        /// Both arguments may be null. Without an original collection nothing is yielded, and
        /// without a selection property names are left unchanged.
        /// </summary>
        public FilteredObjectCollection(IFlexListClassProvider originalCollection, FlexListObjectSelectionCollection objectSelection)
        {
            m_OriginalCollection = originalCollection;
            m_ObjectSelection = objectSelection;
        }

        /// <summary>
        /// Returns the classes of the original collection
        /// </summary>
        public IEnumerable<FlexListObjectClass> GetObjectClasses()
        {
            if (m_OriginalCollection != null)
            {
                foreach (FlexListObjectClass cls in m_OriginalCollection.GetObjectClasses())
                {
                    yield return cls;
                }
            }
        }


        /// <summary>
        /// Returns the list of properties for the given class
        /// </summary>
        public IEnumerable<FlexListProperty> GetProperties(string className)
        {
            // This is an iterator method, so this check and the lookup below run only when
            // enumeration starts, not at the call.
            if (m_OriginalCollection == null)
                yield break;

            // get the level selector (or null)
            string levelSelectorName = "";
            if (m_ObjectSelection != null)
                levelSelectorName = m_ObjectSelection.GuessLevelSelectorFor(className);

            // Properties are copied before renaming so that the original collection's objects keep
            // their names. With level selector "L", "Width" is returned as "L.Width".
            foreach (FlexListProperty property in m_OriginalCollection.GetProperties(className))
            {
                if (string.IsNullOrEmpty(levelSelectorName))
                {
                    yield return property;
                }
                else
                {
                    FlexListProperty propertyCopy = (FlexListProperty)property.CreateCopy();
                    propertyCopy.Name = levelSelectorName + "." + propertyCopy.Name;
                    yield return propertyCopy;
                }
            }
        }
    }
}
