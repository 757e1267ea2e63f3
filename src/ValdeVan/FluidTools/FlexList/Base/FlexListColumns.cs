using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

using ValdeVan.Common;

namespace ValdeVan.FluidTools.FlexList.Base
{
	/// <summary>
	/// "Or"-Criteria-Filter - meets criteria if any returned by any criteria group
	/// </summary>
	public class FlexListFilterCriteriaGroupOR : FlexListFilterCriteriaGroup
	{
		/// <summary>
		/// Default Ctor
		/// </summary>
		public FlexListFilterCriteriaGroupOR() : base() { }

		/// <summary>
		/// Copy ctor
		/// </summary>
		/// <param name="filterGroup"></param>
		protected FlexListFilterCriteriaGroupOR(FlexListFilterCriteriaGroupOR filterGroup)
			: base(filterGroup)
		{ }

		#region FlexListFilterCriteriaGroup members
		/// <summary>
		/// Checks given object against all OR criteria in group<br/>
		/// <b>TestSubject</b>.MeetsCriteria will be called for each <b>this[]</b> item.
		/// </summary>
		/// <param name="testSubject"></param>
		/// <returns><b>true</b> for the first passing criteria criterion<br/><b>false</b> if all criteria do not evaluate true.</returns>
		public override bool MeetsCriteria(IFlexListObject testSubject)
		{
			try
			{
				// Stops at the first criterion that passes; an empty group always returns false.
				foreach (IFlexListFilter Criterion in Elements)
					if (Criterion.MeetsCriteria(testSubject))
						return true;
			}
			catch (Exception ex) { Trace.WriteLine("Exception in FlexListFilterCriteriaGroupOR.MeetsCriteria: " + ex.Message); }
			// An exception in any criterion is traced and counts as not met.
			return false;
		}

		/// <summary>
		/// Builds a Filter definition string made up of all contained criteria joined with " OR " on each level.
		/// </summary>
		/// <param name="criteriaCounter">Unique running index for named parameters</param>
		/// <returns>String for transmission to FlexList server</returns>
		public override string CreateDescription(ref int criteriaCounter)
		{
			// Starts with "(" so Length > 1 marks that a criterion was already appended. Example:
			// two criteria a and b give "(a OR b)"; an empty group gives "()".
			string FilterDefinition = "(";

			foreach (IFlexListFilter Criterion in Elements)
			{
				if (FilterDefinition.Length > 1)
					FilterDefinition += " OR ";
				// criteriaCounter is passed by ref so nested criteria keep numbering their named
				// parameters without clashes.
				FilterDefinition += Criterion.CreateDescription(ref criteriaCounter);
			}

			FilterDefinition += ")";

			return FilterDefinition;
		}

		/// <summary>
		/// Returns a copy of this criteria group.
		/// </summary>
		/// <returns>new criteria</returns>
		public override IFlexListFilter CreateCopy()
		{
			return new FlexListFilterCriteriaGroupOR(this);
		}

		/// <summary>
		/// Saves the definition of this Filter criteria as an XML element
		/// </summary>
		/// <param name="doc">Calling document</param>
		/// <returns>XML element</returns>
		public override XmlElement Save(XmlDocument doc)
		{
			// Saved with the type descriptor "or", which identifies this group type in the XML.
			XmlElement FilterElement = SaveCriteria(doc, TypeDescriptor);
			return FilterElement;
		}

		/// <summary>
		/// Type specific compare needs overriding in each derived class.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public override bool IsEqualTo(IFlexListFilter other)
		{
			try
			{
				FlexListFilterCriteriaGroupOR OtherFilterCriterium = other as FlexListFilterCriteriaGroupOR;

				// Only another OR group can be equal; an AND group with the same criteria is not.
				if (OtherFilterCriterium == null)
					return false;

				// Same reference is equal without comparing the criteria.
				if (this == OtherFilterCriterium)
					return true;

				// Compares the contained criteria through the base group.
				return base.IsEqualTo(OtherFilterCriterium);
			}
			catch (Exception ex) { Trace.WriteLine("Exception in FlexListFilterCriteriaGroupOR.IsEqualTo: " + ex.Message); }
			// Any exception in the comparison is traced and counts as not equal.
			return false;
		}

		#endregion

		#region Member variables
		/// <summary>
		/// Descriptor text transmitted as Filter type
		/// </summary>
		public static string TypeDescriptor = "or";
		
		#endregion
	}

	/// <summary>
	/// Stores table columns and provides the routine to build the columns FlexList info.
	/// </summary>
	public class FlexListPropertiesCollection : ICollection<FlexListProperty>
	{
		/// <summary>
		/// Ctor
		/// </summary>
		public FlexListPropertiesCollection()
		{ }

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="initialProperties"></param>
		public FlexListPropertiesCollection(IEnumerable<FlexListProperty> initialProperties)
		{
			// A null source gives an empty collection; items are added through Add, so duplicate
			// names collapse to the first.
			if (initialProperties != null)
				foreach (FlexListProperty Property in initialProperties)
					Add(Property);
		}

		#region ICollection<FlexListProperty> Members

		/// <summary>
		/// ICollection member
		/// </summary>
		/// <param name="item"></param>
		public void Add(FlexListProperty item)
		{
			try
			{
				// Items with a null or empty Name are dropped without notice, so Count can be
				// lower than the number of items added.
				if (item == null || string.IsNullOrEmpty(item.Name))
					return;

				// The first property with a given name wins; later items with the same name are
				// ignored, not replaced.
				if (!m_PropertiesHash.ContainsKey(item.Name))
					m_PropertiesHash[item.Name] = item;
			}
			catch (Exception ex) { Trace.WriteLine("Exception in FlexListPropertiesCollection.Add: " + ex.Message); }
		}

		/// <summary>
		/// ICollection member
		/// </summary>
		public void Clear()
		{
			m_PropertiesHash.Clear();
		}

		/// <summary>
		/// ICollection member
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(FlexListProperty item)
		{
			try
			{
				if (item == null || string.IsNullOrEmpty(item.Name))
					return false;

				// Membership goes by Name only, so a different instance with the same name counts
				// as present.
				return m_PropertiesHash.ContainsKey(item.Name);
			}
			catch (Exception ex) { Trace.WriteLine("Exception in FlexListPropertiesCollection.Contains: " + ex.Message); }
			return false;
		}

		/// <summary>
		/// ICollection member
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayIndex"></param>
		public void CopyTo(FlexListProperty[] array, int arrayIndex)
		{
			(m_PropertiesHash.Values).CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// ICollection member
		/// </summary>
		public int Count
		{
			get { return m_PropertiesHash.Count; }
		}

		/// <summary>
		/// ICollection member
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// ICollection member
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Remove(FlexListProperty item)
		{
			try
			{
				if (item == null || string.IsNullOrEmpty(item.Name))
					return false;

				// Removes whatever entry has that name, even if it is a different instance.
				return m_PropertiesHash.Remove(item.Name);
			}
			catch (Exception ex) { Trace.WriteLine("Exception in FlexListPropertiesCollection.Remove: " + ex.Message); }
			return false;
		}

		#region IEnumerable<FlexListProperty> Members

		/// <summary>
		/// IEnumerable member
		/// </summary>
		/// <returns></returns>
		public IEnumerator<FlexListProperty> GetEnumerator()
		{
			// Dictionary value order is not guaranteed to be insertion order.
			IEnumerator<FlexListProperty> retVal = m_PropertiesHash.Values.GetEnumerator();
			return retVal;
		}

		#endregion

		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			System.Collections.IEnumerator retVal = GetEnumerator();
			return retVal;
		}
		#endregion

		/// <summary>
		/// Backing unique list
		/// </summary>
		private readonly Dictionary<string, FlexListProperty> m_PropertiesHash = new Dictionary<string, FlexListProperty>();

		#endregion
	}

	/// <summary>
	/// Collects all supported properties regarding the column definitions.<br/>
	/// Its usage prevents the collection of all supported properties for each displayed object instance.
	/// </summary>
	public class FlexListPropertiesCollector : IFlexListClassProvider
	{
		#region Constructor

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="objectSelectionCollection"></param>
		/// <param name="rootObject"></param>
		public FlexListPropertiesCollector(FlexListObjectSelectionCollection objectSelectionCollection, IFlexListObject rootObject)
		{
			// All collection happens in the constructor; the result does not follow later changes
			// to the selection or tree.
			Collect(objectSelectionCollection, rootObject);
		}

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="objectSelection"></param>
		/// <param name="rootObject"></param>
		public FlexListPropertiesCollector(FlexListObjectSelection objectSelection, IFlexListObject rootObject)
		{
			// Unlike the other constructor, failures here are traced and leave the result empty.
			try
			{
				FlexListObjectSelectionCollection ObjectSelectionCollection = new FlexListObjectSelectionCollection();
				ObjectSelectionCollection.Add(objectSelection);
				Collect(ObjectSelectionCollection, rootObject);
			}
			catch (Exception ex) { Trace.WriteLine("Exception in FlexListPropertiesCollector.ctor(objectSelection, rootObject): " + ex.Message); }
		}

		#endregion

		/// <summary>
		/// List of found object classes together with supported properties
		/// </summary>
		public Dictionary<FlexListObjectClass, FlexListPropertiesCollection> ObjectClassProperties
		{
			get { return m_ObjectClassProperties; }
		}

		/// <summary>
		/// Retrieves a list of all collected FlexListObjectClasses
		/// </summary>
		public IEnumerable<FlexListObjectClass> GetObjectClasses()
		{
			if (m_ObjectClassProperties != null)
				foreach (FlexListObjectClass OC in m_ObjectClassProperties.Keys)
					yield return OC;
		}

		/// <summary>
		/// Retrieves a list of all collected FlexListProperties for the object class having the given name
		/// </summary>
		public IEnumerable<FlexListProperty> GetProperties(string objectClass)
		{
			// A null or empty name yields nothing.
			if (string.IsNullOrEmpty(objectClass))
				yield break;

			if (m_ObjectClassProperties != null)
				foreach (KeyValuePair<FlexListObjectClass, FlexListPropertiesCollection> Pair in m_ObjectClassProperties)
					if (String.Equals(objectClass, Pair.Key.Name, StringComparison.OrdinalIgnoreCase))
						foreach (FlexListProperty Property in Pair.Value)
							yield return Property;
		}
		#region private Properties and Methods

		/// <summary>
		/// Performs the collection of supported properties regarding the column definitions.
		/// </summary>
		/// <param name="objectSelection"></param>
		/// <param name="rootObject"></param>
		private void Collect(FlexListObjectSelectionCollection objectSelection, IFlexListObject rootObject)
		{
			try
			{
				// Clearing first means a failed or skipped collect leaves an empty result, never
				// stale data.
				m_ObjectClassProperties.Clear();

				// Nothing is collected without a root, a selection and at least one selection
				// part.
				if (objectSelection == null || rootObject == null || objectSelection.Count == 0)
					return;

				// Dummies must run first: they create the per-class entries, and the object pass
				// only adds to existing entries.
				CollectPropertiesFromDummies(objectSelection, rootObject);
				CollectPropertiesFromObjects(objectSelection, rootObject);
			}
			catch (Exception ex) { Trace.WriteLine("Exception in FlexListPropertiesCollector.Collect: " + ex.Message); }
		}

		/// <summary>
		/// Part of the collection approach: Takes all known object classes and collects a dummies properties.
		/// </summary>
		/// <param name="objectSelection"></param>
		/// <param name="rootObject"></param>
		private void CollectPropertiesFromDummies(FlexListObjectSelectionCollection objectSelection, IFlexListObject rootObject)
		{
			// Create a list of unique object classes and retrieve the properties
			IList<string> ObjectClasses = objectSelection.GetDistinctListOfObjectClasses();
			// Get properties from dummies
			foreach (string Class in ObjectClasses)
			{
				// Classes with no dummy get no entry, so their objects are skipped in the object
				// pass.
				IFlexListObject ClassDummyObject = rootObject.GetDummyObjectFor(new FlexListObjectRequest(Class));
				if (ClassDummyObject != null)
					m_ObjectClassProperties.Add(ClassDummyObject.ObjectClass, new FlexListPropertiesCollection(ClassDummyObject.GetSupportedProperties()));
			}
		}

		/// <summary>
		/// Part of the collection approach: Goes through all objects and collects missing properties.
		/// </summary>
		/// <param name="objectSelection"></param>
		/// <param name="rootObject"></param>
		private void CollectPropertiesFromObjects(FlexListObjectSelectionCollection objectSelection, IFlexListObject rootObject)
		{
			// Get properties from all objects (so that missing properties will be added)
			foreach (FlexListObjectSelection ContentPart in objectSelection)
			{
				ISimpleTreeNode<IFlexListObject[]> Nodes = ContentPart.SelectObjects(rootObject, true, true, null, false);
				foreach (ISimpleTreeNode<IFlexListObject[]> Node in Nodes)
				{
					// Only Data[0] of each selected node is looked at.
					FlexListPropertiesCollection FlexListProperties = CollectPropertiesFromObjectsGetClassList(Node.Data[0].ObjectClass);
					// Objects of a class that had no dummy are skipped here.
					if (FlexListProperties == null)
						continue;

					CollectPropertiesFromObjectsCollectAllowedProperties(FlexListProperties, Node.Data[0].GetSupportedProperties());
				}
			}
		}

		/// <summary>
		/// Part of the collection approach: Returns the collected FlexListProperties object if it is in the column definition selection
		/// </summary>
		/// <param name="flexListObjectClass"></param>
		/// <returns></returns>
		private FlexListPropertiesCollection CollectPropertiesFromObjectsGetClassList(FlexListObjectClass flexListObjectClass)
		{
			FlexListPropertiesCollection Properties;
			if (m_ObjectClassProperties.TryGetValue(flexListObjectClass, out Properties))
				return Properties;
			return null;
		}

		/// <summary>
		/// Part of the collection approach: Adds newly found properties in an object to the list of allowed properties for this object.
		/// </summary>
		/// <param name="propertyList"></param>
		/// <param name="supportedProperties"></param>
		private void CollectPropertiesFromObjectsCollectAllowedProperties(FlexListPropertiesCollection propertyList, IEnumerable<FlexListProperty> supportedProperties)
		{
			// Analyze the object's supported properties and see if they're in the list of allowed ones
			foreach (FlexListProperty Property in supportedProperties)
			{
				// Add only if we couldn't find it in the list of allowed properties
				if (!propertyList.Contains(Property))
					propertyList.Add(Property);
			}
		}

		/// <summary>
		/// List of found object class names together with supported properties
		/// </summary>
		private Dictionary<FlexListObjectClass, FlexListPropertiesCollection> m_ObjectClassProperties = new Dictionary<FlexListObjectClass, FlexListPropertiesCollection>();
		#endregion
	}
}
