/*
 * Declares the contracts of the flex list. Objects expose named property values, sub-objects
 * chosen by a request, and the classes they support. Property values are tied to object IDs and
 * can be tested against a filter criterion and shown. Filters are built from criteria, can be
 * described and saved to XML, and sit alongside a provider of classes and their properties and a
 * collection-changed notification.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public interface IFlexListObject
    {
        FlexListObjectClass ObjectClass { get; }
        object WrappedObject { get; }
        IPropertyValue GetPropertyValue(string propertyName, string dkiLanguage);
        IEnumerable<FlexListProperty> GetSupportedProperties();
        IEnumerable<IFlexListObject> GetAllSubObjectsOf(FlexListObjectRequest selectParam);
        IEnumerable<FlexListObjectClass> GetSupportedSubClasses();
        IFlexListObject GetDummyObjectFor(FlexListObjectRequest selectParam);
        void Initialize();
    }

    public interface IPropertyValue
    {
        long[] ObjectIds { get; set; }
        string PropertyName { get; set; }
        string GetValue();
        bool MeetsCriteria(FlexListFilterCriterion flexListFilterCriterion);
        string CreateContentInfo(IContentTranslator translator);
        string GetDisplayValue();
    }
    
    public interface IFlexListFilter : IEnumerable<FlexListFilterCriterion>
    {
        bool MeetsCriteria(IFlexListObject testSubject);
        /// <summary>
        /// The counter is passed by ref, so any change made while building the description is
        /// visible to the caller afterwards.
        /// </summary>
        string CreateDescription(ref int criteriaCounter);
        XmlElement Save(XmlDocument doc);
        IFlexListFilter CreateCopy();
        bool IsEqualTo(IFlexListFilter other);
    }
    public interface IFlexListClassProvider
    {
        IEnumerable<FlexListObjectClass> GetObjectClasses();
        IEnumerable<FlexListProperty> GetProperties(string className);
    }

    public interface INotifyFlexListCollectionChanged
    {
        event EventHandler CollectionChanged;
    }
}
