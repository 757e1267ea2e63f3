/*
 * Describes which objects to fetch: a class name, an optional list of circuit ids and a flag to
 * leave out global objects. CircuitIDs is null when no ids are given, and ToString formats the
 * request for tracing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class FlexListObjectRequest
    {
        public string ObjectClass
        {
            get;
            set;
        }

        public List<long> CircuitIDs
        {
            get;
            set;
        }

        public bool ExcludeGlobalObjects
        {
            get;
            set;
        }

        public FlexListObjectRequest(string objectClass)
        {
            ObjectClass = objectClass;
            CircuitIDs = null;
        }

        public FlexListObjectRequest(string objectClass, long[] circuitIDs, bool excludeGlobalObjects)
            : this(objectClass)
        {
            // A null array leaves CircuitIDs null; otherwise the ids are copied into a new list.
            if (circuitIDs != null)
            {
                CircuitIDs = new List<long>(circuitIDs);
            }
            ExcludeGlobalObjects = excludeGlobalObjects;
        }

        public FlexListObjectRequest(string objectClass, List<long> circuitIDs, bool excludeGlobalObjects)
            : this(objectClass)
        {
            // Unlike the array overload, the given list is kept by reference, so later changes
            // made by the caller show up in the request.
            CircuitIDs = circuitIDs;
            ExcludeGlobalObjects = excludeGlobalObjects;
        }

        /// <summary>
        /// Example: class "Pipe", ids 5 and 7 and a false flag give "ObjectClass: 'Pipe';
        /// CircuitIDs {5 7}; Globals: False"; a null or empty list prints "{}".
        /// </summary>
        public override string ToString()
        {
            string idList = "{";
            if (CircuitIDs != null && CircuitIDs.Count > 0)
            {
                idList += string.Join(" ", Array.ConvertAll<long, string>(CircuitIDs.ToArray(), item => item.ToString()));

            }
            idList += "}";

            string result = string.Format("ObjectClass: '{0}'; CircuitIDs {1}; Globals: {2}", ObjectClass ?? "null", idList, ExcludeGlobalObjects);
            return result;
        }
    }
}
