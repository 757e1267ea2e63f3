/*
 * A shared base for typed property values that holds a value, the positive object IDs it belongs
 * to, and a property name, and turns them into text. Subclasses supply GetValue, the CreateCopyOf
 * hook used by the copy constructor, and matching against a filter criterion. The base builds
 * object references such as "O12" from the IDs, and its content info prefers that reference over
 * the value whenever IDs exist.
 */
using ValdeVan.FluidTools.FlexList.Base;
using ValdeVan.Common;

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList
{
    /// <summary>
    /// This is a typed value together with the model objects it was read from. ObjectIds never
    /// returns null: when no IDs are set, it returns an empty array.
    /// </summary>
    internal abstract class GenericPropertyValue<T> : IPropertyValue
    {
        public T Value
        {
            get;
            set;
        }

        /// <summary>
        /// Null when no valid IDs were given, and the getter turns that into a new empty array on
        /// each read.
        /// </summary>
        private long[] _objectIDs;

        public long[] ObjectIds
        {
            get
            {
                return _objectIDs ?? new long[0];
            }

            set
            {
                _objectIDs = value;
            }
        }

        public string PropertyName
        {
            get;
            set;
        }

        public GenericPropertyValue(T value, long objectID, string propertyName)
        {
            Value = value;
            // IDs of 0 or below mean no object, and ObjectIds then stays empty.
            bool hasObjectID = objectID > 0;
            if (hasObjectID)
            {
                ObjectIds = new long[]
                {
                    objectID,
                };
            }

            PropertyName = propertyName;
        }

        /// <summary>
        /// IDs of 0 or below are dropped. If none remain, ObjectIds stays empty instead of holding
        /// an empty stored array.
        /// </summary>
        public GenericPropertyValue(T value, long[] ftObjectIDs, string propertyName)
        {
            Value = value;
            bool hasObjectIDs = ftObjectIDs != null;
            if (hasObjectIDs)
            {
                // For {5, 0, -3, 7}, the list keeps 5 and 7 in their original order.
                List<long> validObjectIDs = new List<long>(ftObjectIDs.Length);
                foreach (long objectID in ftObjectIDs)
                {
                    bool isInvalid = objectID <= 0;
                    if (isInvalid)
                    {
                        continue;
                    }

                    validObjectIDs.Add(objectID);
                }

                {
                    bool hasValidObjectIDs = validObjectIDs.Count > 0;
                    if (hasValidObjectIDs)
                    {
                        ObjectIds = validObjectIDs.ToArray();
                    }
                }
            }

            PropertyName = propertyName;
        }

        /// <summary>
        /// Value goes through the subclass's CreateCopyOf hook, while the ID array reference is
        /// taken over as it is, so both objects share one array. A source without IDs gives the
        /// copy a stored empty array.
        /// </summary>
        protected GenericPropertyValue(GenericPropertyValue<T> copy)
        {
            Value = CreateCopyOf(copy.Value);
            ObjectIds = copy.ObjectIds;
            PropertyName = copy.PropertyName;
        }

        public abstract IPropertyValue CreateCopy();

        protected abstract T CreateCopyOf(T value);

        /// <summary>
        /// With IDs, the result is the object reference plus "." and PropertyName: IDs {12} and the
        /// name "Length" give "O12.Length", or just "O12" when the name is empty. Without IDs it is
        /// GetValue, passed through the translator if one is given. Exceptions are traced and give
        /// null. LinkPropertyValue overrides this method.
        /// </summary>
        public virtual string CreateContentInfo(IContentTranslator translator)
        {
            string contentInfo;
            try
            {
                bool hasObjectIDs = ObjectIds.Length != 0;
                if (hasObjectIDs)
                {
                    contentInfo = string.Format("{0}{1}{2}", CreateObjectReference(), string.IsNullOrEmpty(PropertyName) ? "" : ".", PropertyName);
                }
                else if (translator != null)
                {
                    contentInfo = translator.Translate(GetValue());
                }
                else
                {
                    contentInfo = GetValue();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in GenericPropertyValue.CreateContentInfo: " + ex.Message);
                contentInfo = null;
            }

            return contentInfo;
        }

        /// <summary>
        /// Empty text without IDs, "O12" for a single ID, and for several a bracketed list: {12,
        /// 34} joins to "12;O34" and is wrapped as "[O12;O34]".
        /// </summary>
        public string CreateObjectReference()
        {
            bool noObjectIDs = ObjectIds.Length == 0;
            string reference;
            if (noObjectIDs)
            {
                reference = string.Empty;
            }
            else
            {
                bool singleObjectID = ObjectIds.Length == 1;
                if (singleObjectID)
                {
                    reference = string.Format("O{0}", ObjectIds[0]);
                }
                else
                {
                    reference = string.Concat(new object[]
                    {
                        "[O",
                        string.Join(";O", Array.ConvertAll<long, string>(ObjectIds, (item) => item.ToString())),
                        "]",
                    });
                }
            }

            return reference;
        }

        public abstract string GetValue();

        /// <summary>
        /// The interface's display value is the object reference, not the value, so a value without
        /// IDs displays as an empty string.
        /// </summary>
        string IPropertyValue.GetDisplayValue()
        {
            return CreateObjectReference();
        }

        public abstract bool MeetsCriteria(FlexListFilterCriterion flexListFilterCriterion);
    }
}
