#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Decorator for a FlexList collection that filters out properties not used in the FlexList's view
    /// </summary>
    public class FlexListUsedPropertiesFilter : IFlexListClassProvider
    {
        private readonly IFlexListClassProvider _originalCollection; // Original collection
        private readonly FlexListDefinition _flexListDefinition; // Parent FlexList definition
        private string[] _positionRows; // Position rows from view

        /// <summary>
        /// Creates a view filter for the original collection
        /// </summary>
        /// <param name="originalCollection">Collection to filter</param>
        /// <param name="flexlistDefinition">Parent FlexList definition with view info</param>
        public FlexListUsedPropertiesFilter(IFlexListClassProvider originalCollection, FlexListDefinition flexlistDefinition)
        {
            _originalCollection = originalCollection;
            _flexListDefinition = flexlistDefinition;
            Init();
        }

        /// <summary>
        /// Initializes the list of visible property paths from FlexList view
        /// </summary>
        private void Init()
        {
            try
            {
                // Cleared first so that if the template cannot be read, the rows stay null and the
                // filter passes no properties.
                _positionRows = null;

                if (_flexListDefinition != null)
                {
                    _positionRows = _flexListDefinition.View.GetPositionRowTemplate();
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced and not rethrown, so construction still succeeds.
                Trace.WriteLine($"Exception in FlexListUsedPropertiesFilter.Init: {ex.Message}");
            }
        }

        /// <summary>
        /// Enumerates FlexList objects (unchanged from original collection)
        /// </summary>
        public IEnumerable<FlexListObjectClass> GetObjectClasses()
        {
            if (_originalCollection == null)
                yield break;

            // Objects pass through unfiltered; only the property list is narrowed.
            foreach (var @object in _originalCollection.GetObjectClasses())
                yield return @object;
        }

        /// <summary>
        /// Enumerates only visible properties from FlexList view
        /// </summary>
        public IEnumerable<FlexListProperty> GetProperties(string typeName)
        {
            if (_originalCollection == null)
                yield break;

            foreach (var @property in _originalCollection.GetProperties(typeName))
            {
                // The original order is kept; only unused properties are dropped.
                if (!IsPropertyUsedLocally(property))
                    continue;

                yield return property;
            }
        }

        /// <summary>
        /// Checks if property is present in FlexList view
        /// </summary>
        private bool IsPropertyUsedLocally(FlexListProperty property)
        {
            if (property == null || string.IsNullOrEmpty(property.Name))
                return false;

            if (_flexListDefinition == null)
                return false;

            // With no template rows, every property is filtered out, so the preview shows none.
            if (_positionRows == null || _positionRows.Length == 0)
                return false;

            //cycle through position rows
            foreach (var positionRow in _positionRows)
            {
                if (string.IsNullOrEmpty(positionRow))
                    continue;

                int iPosition = 0;

                do
                {
                    iPosition = positionRow.IndexOf(property.Name, iPosition);

                    if (iPosition != -1)
                    {
                        // Any occurrence at the start of a row, or after any character other than
                        // '.', counts as used, including one inside a longer word.
                        if (iPosition == 0)
                            return true;

                        // A match right after '.' is a member of another path, so it is skipped
                        // and the search resumes one character later. For example, with the row
                        // "Order.Name" and the property "Name", the match at index 6 follows '.'
                        // and is not counted.
                        if (positionRow[iPosition - 1] != '.')
                            return true;

                        iPosition++;
                    }

                } while (iPosition != -1 && iPosition < positionRow.Length);
            }

            return false;
        }
    }
}
