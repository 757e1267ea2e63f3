/*
 * Resolves one named property against the last object of the row's object list and appends its
 * value to the evaluation result. GetPropertyValue handles an empty name, a missing row and the
 * "object-type" keyword before asking the object itself. Evaluate then decides whether a missing
 * property shows its own name instead. Both lookup steps are virtual, so a subclass can choose
 * another object or another lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ValdeVan.Common;
using ValdeVan.FluidTools.Table.Base;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// A simple property fragment just forwards the object call to the primary object in list.
    /// </summary>
    internal class FlexListCellFragmentSimpleProperty : IFlexListCellFragment
    {
        #region Construction

        public string PropertyName { get; private set; }

        public FlexListCellFragmentSimpleProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        #endregion


        #region Methods

        public void Evaluate(FlexListCellFragmentEvaluationParameters param, ref FlexListCellFragmentEvaluationResult result)
        {
            try
            {
                if (param == null)
                {
                    return;
                }

                IPropertyValue value = GetPropertyValue(param.Objects, param.ObjectIndex, param.ViewColumns, param.Language);
                // When the object does not know the property and param.Flag is false, the property
                // name itself is shown, so "city" appears as the text "city".
                if (value == FlexListPropertyValue.PropertyNotFound && !param.Flag)
                {
                    result.Append(FlexListPropertyValue.Create(PropertyName));
                }
                else
                {
                    result.Append(value);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentSimpleProperty.Evaluate: " + ex.Message);
            }
        }
        public IEnumerable<IFlexListCellFragment> SubFragments
        {
            get { yield return this; }
        }

        protected virtual IPropertyValue GetPropertyValue(IFlexListObject[] currentRowObjectList, int currentObjectIndex, ColumnCollection viewColumns, string dkiLanguage)
        {
            if (String.IsNullOrEmpty(PropertyName))
            {
                // An empty name yields an empty value, not PropertyNotFound, so nothing is
                // printed.
                return FlexListPropertyValue.Empty;
            }
            if (currentRowObjectList == null || currentRowObjectList.Length == 0)
            {
                // No objects in the row counts as not found, so Evaluate falls back to printing
                // the name unless Flag is set.
                return FlexListPropertyValue.PropertyNotFound;
            }
            try
            {
                IFlexListObject obj = DetermineTheObjectToAsk(currentRowObjectList);
                if (obj == null)
                {
                    return FlexListPropertyValue.Empty;
                }
                // The keyword "object-type" is matched ignoring case and answered with the class
                // display name instead of a property lookup.
                if (String.Equals(PropertyName, "object-type", StringComparison.CurrentCultureIgnoreCase))
                {
                    return FlexListPropertyValue.Create(obj.ObjectClass.DisplayName);
                }
                IPropertyValue val = obj.GetPropertyValue(PropertyName, dkiLanguage);
                return val;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FlexListCellFragmentSimpleProperty.GetPropertyValue: " + ex.Message);
            }
            return FlexListPropertyValue.Empty;
        }

        protected virtual IFlexListObject DetermineTheObjectToAsk(IFlexListObject[] currentRowObjectList)
        {
            if (currentRowObjectList == null || currentRowObjectList.Length == 0)
            {
                return null;
            }
            // The last element is used: for three objects, the one at index 2.
            return currentRowObjectList[currentRowObjectList.Length-1];
        }

        #endregion

        #region Object overrides

        public override string ToString()
        {
            // Gives "Property'city'", or "Property'null'" when no name was given.
            return String.Format("Property'{0}'", PropertyName ?? "null" );
        }

        #endregion
    }
}
