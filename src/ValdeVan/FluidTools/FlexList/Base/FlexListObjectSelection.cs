/*
 * Describes a tree of object selections, each naming an object class with an optional filter and
 * child selections, and applies it to an object model. SelectObjects walks the tree from a root
 * object. At each level it fetches sub-objects of that level's class, filters them and nests the
 * matches under their parent object. GetObjectClassTree and EnumerateCriterionValues walk the same
 * tree to report class information and the values each property criterion could take. Changes to
 * the filter or to any sub-selection are raised as this object's PropertyChanged, so a change deep
 * in the tree reaches the top, and Save and Load write and read the tree as nested XML elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class FlexListObjectSelection : INotifyPropertyChanged
    {
        /// <summary>
        /// Element and attribute names shared by Save and Load; the two must agree for a saved tree
        /// to load back.
        /// </summary>
        private class XmlTags
        {
            public static string ObjectSelectionTag = "object-selection";
            public static string SubSelectionTag = "sub-selection";

            public static string ClassAttribute = "class";

            public static string filter = "filter";
            static internal string LogicAttribute = "logic";
        }
        /// <summary>
        /// Class name requested from the object model at this level; the parameterless constructor
        /// sets it to an empty string rather than null.
        /// </summary>
        public string ObjectClass { get; protected set; }

        private Filter _filter;
        public Filter Filter
        {
            get { return _filter; }
            set
            {
                // The old filter is unhooked before the swap and the new one hooked after, so only
                // the current filter feeds Filter_PropertyChanged. Assigning the same instance
                // unhooks and rehooks it, which leaves exactly one subscription.
                if (_filter != null)
                { _filter.PropertyChanged -= Filter_PropertyChanged; }

                SetField(ref _filter, value, nameof(Filter));

                if (_filter != null)
                { _filter.PropertyChanged += Filter_PropertyChanged; }
            }
        }

        public FlexListObjectSelectionCollection SubSelections { get; protected set; }

        /// <summary>
        /// Hooks the sub-selection list so any add, remove or nested change is raised as a
        /// SubSelections property change.
        /// </summary>
        public FlexListObjectSelection()
        {
            ObjectClass = "";
            SubSelections = new FlexListObjectSelectionCollection();
            SubSelections.CollectionChanged += OnCollectionChanged;
        }

        public FlexListObjectSelection(string objectClass) : this()
        {
            ObjectClass = objectClass;
        }
        /// <summary>
        /// Deep copy: the filter and each sub-selection are copied through CreateCopy, recursing
        /// down the tree. If a copy throws, the error is traced and the new object keeps whatever
        /// was copied before it.
        /// </summary>
        protected FlexListObjectSelection(FlexListObjectSelection objectSelection) : this(objectSelection.ObjectClass)
        {
            try
            {
                if (objectSelection.Filter != null) { Filter = objectSelection.Filter.CreateCopy(); }
                foreach (var subSelection in objectSelection.SubSelections)
                { SubSelections.Add(subSelection.CreateCopy()); }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelection.ctor(FlexListObjectSelection): " + exception.Message);
            }
        }

        public FlexListObjectSelection CreateCopy()
        {
            var copy = new FlexListObjectSelection(this);
            return copy;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }
        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs by the default equality
        /// comparer; returns whether a change happened.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return false; }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        void OnCollectionChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(SubSelections));
        }
        void Filter_PropertyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(Filter));
        }

        /// <summary>
        /// Builds a tree whose root holds this level's class information. When includeSubSelections
        /// is true, it adds one child per sub-selection, built the same way. Returns null if
        /// building throws, and null child results are skipped.
        /// </summary>
        public ISimpleTreeNode<FlexListObjectClass> GetObjectClassTree(IFlexListObject rootObject, bool includeSubSelections)
        {
            try
            {
                var objectClassInfo = GetObjectClassInfo(rootObject);
                ISimpleTreeNode<FlexListObjectClass> result = new SimpleTreeNode<FlexListObjectClass>(objectClassInfo);
                if (includeSubSelections)
                {
                    foreach (var subSelection in SubSelections)
                    {
                        var subSelectionResult = subSelection.GetObjectClassTree(rootObject, includeSubSelections);
                        if (subSelectionResult != null)
                        {
                            result.Children.Add(subSelectionResult);
                            subSelectionResult.Parent = result;
                        }
                    }
                }
                return result;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelection.GetObjectClassInfo: " + exception.Message);
            }
            return null;
        }
        /// <summary>
        /// Asks the root object for a dummy of this class to get its full class description. When
        /// the root is null, no dummy comes back or the call throws, it falls back to a description
        /// made from the class name alone, used for both of the first two arguments.
        /// </summary>
        FlexListObjectClass GetObjectClassInfo(IFlexListObject rootObject)
        {
            try
            {
                if (rootObject != null)
                {
                    var dummy = rootObject.GetDummyObjectFor(new FlexListObjectRequest(ObjectClass));
                    if (dummy != null) { return dummy.ObjectClass; }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelection.GetObjectClassInfo: " + exception.Message);
            }
            return new FlexListObjectClass(ObjectClass, ObjectClass, "");
        }

        /// <summary>
        /// One property criterion paired with the distinct values found for it; Values is null when
        /// no root object was given.
        /// </summary>
        public class CriterionValues
        {
            public FlexListFilterCriterion Criterion { get; set; }
            public List<string> Values { get; set; }
        }

        /// <summary>
        /// Yields, for every property criterion in this level's filter and then recursively for
        /// each sub-selection, the values that criterion could take. Results are produced lazily,
        /// so objects are only selected as the caller enumerates.
        /// </summary>
        public IEnumerable<CriterionValues> EnumerateCriterionValues(IFlexListObject rootObject, FlexListObjectSelection parentSelection = null)
        {
            // The path built here never carries this level's filter, so the values listed are not
            // narrowed by this selection's own criteria. At top level the path is a bare selection
            // of this class. Below it, a bare selection of this class is appended under the leaf
            // of a copy of the parent's path.
            var selection = parentSelection == null ? new FlexListObjectSelection(ObjectClass) : parentSelection.CreateCopy();
            // The parent's path is a single chain, so following the first sub-selection reaches
            // its deepest level, where this class is attached. For a tree A > B > C, the path used
            // for C is a bare A > B > C.
            if (parentSelection != null) { var leaf = selection; while (leaf.SubSelections.Count > 0) { leaf = leaf.SubSelections[0]; } leaf.SubSelections.Add(new FlexListObjectSelection(ObjectClass)); }

            if (Filter != null)
            {
                var criteria = Filter.Criteria;
                foreach (var criterion in criteria.Where(c=>c.IsProperty))
                {
                    if (criterion.IsProperty)
                    {
                        List<string> possibleValuesSorted = null;
                        if(rootObject != null)
                        {
                            var possibleValues = new HashSet<string>();

                            // Leaves of the selected tree are objects of this level's class,
                            // because SelectObjects drops objects whose sub-selections found
                            // nothing. The root node is skipped because it holds the root object
                            // itself, and it is a leaf when nothing matched.
                            var possibleObjects = selection.SelectObjects(rootObject);
                            foreach (var possibleObject in possibleObjects)
                            {
                                if (possibleObject.IsRoot) { continue; }
                                if (!possibleObject.IsLeaf) { continue; }
                                // Each node holds a one-element array, so Data[0] is the object.
                                // Empty values and duplicates are dropped and the rest sorted with
                                // the default string comparer, so objects with values "B", "A",
                                // "B" and "" give ["A", "B"].
                                var value = possibleObject.Data[0].GetPropertyValue(criterion.Property, null).GetValue();
                                if (!string.IsNullOrEmpty(value) && !possibleValues.Contains(value)) { possibleValues.Add(value); }
                            }
                            possibleValuesSorted = possibleValues.ToList();
                            possibleValuesSorted.Sort();
                        }

                        yield return new CriterionValues() { Criterion = criterion, Values = possibleValuesSorted };
                    }
                }
            }
            foreach (var subSelection in SubSelections)
            {
                // Passing the path built here lets each sub-selection extend it by one more level.
                var results = subSelection.EnumerateCriterionValues(rootObject, selection);
                foreach (var result in results) { yield return result; }
            }
        }

        /// <summary>
        /// Finds the given selection by reference anywhere below this one and returns a new chain
        /// from this level down to it. Ancestors on the chain carry copies of their filters and
        /// only the branch leading to the target. The target's own node is bare, with neither
        /// filter nor sub-selections, and the result is null when the target is not in this tree.
        /// </summary>
        internal FlexListObjectSelection FindPathTo(FlexListObjectSelection selectionToSearch)
        {
            if (this == selectionToSearch)
            { return new FlexListObjectSelection(ObjectClass); }

            foreach (var subSelection in SubSelections)
            {
                var subSelectionResult = subSelection.FindPathTo(selectionToSearch);
                if (subSelectionResult != null)
                {
                    var result = new FlexListObjectSelection(ObjectClass);
                    result.Filter = Filter?.CreateCopy();
                    result.SubSelections.Add(subSelectionResult);
                    return result;
                }
            }
            return null;
        }


        /// <summary>
        /// Returns a tree whose root holds rootObject and whose children are the sub-objects of
        /// this class that pass the filter, each nested with the matches of the sub-selections.
        /// Returns null only for a null root; if a step throws, the tree built so far is returned.
        /// </summary>
        public ISimpleTreeNode<IFlexListObject[]> SelectObjects(IFlexListObject rootObject, bool allowIncompleteSubSelections = false, bool ignoreFilter = false, long[] circuitIDs = null, bool excludeGlobalObjects = false)
        {
            if (rootObject == null) { return null; }
            ISimpleTreeNode<IFlexListObject[]> result = new SimpleTreeNode<IFlexListObject[]>(new IFlexListObject[] { rootObject });
            try
            {
                // circuitIDs and excludeGlobalObjects are passed unchanged to every level's
                // request.
                var objects = rootObject.GetAllSubObjectsOf(new FlexListObjectRequest(ObjectClass, circuitIDs, excludeGlobalObjects));
                foreach (var o in objects)
                {
                    if (o == null) { continue; }
                    if (ignoreFilter || (Filter == null || Filter.MeetsCriteria(o)))
                    {
                        // Without sub-selections, each passing object becomes a leaf child.
                        if (SubSelections.Count == 0)
                        { result.AddChild(new IFlexListObject[] { o }); }
                        else
                        {
                            ISimpleTreeNode<IFlexListObject[]> classObjectNode = new SimpleTreeNode<IFlexListObject[]>(new IFlexListObject[] { o });
                            foreach (var subSelection in SubSelections)
                            {
                                var subSelectionResult = subSelection.SelectObjects(o, allowIncompleteSubSelections, ignoreFilter, circuitIDs, excludeGlobalObjects);
                                // Each sub-selection's result root also holds o, so only its
                                // children are moved under classObjectNode, which avoids a
                                // duplicate level.
                                InsertSubresult(classObjectNode, subSelectionResult);
                            }
                            // An object is kept only if at least one sub-selection found something
                            // below it, unless incomplete results are allowed. With two
                            // sub-selections where one matches and one finds nothing, the object
                            // is still kept.
                            if (SubSelectionResultIsOk(classObjectNode) || allowIncompleteSubSelections)
                            {
                                result.Children.Add(classObjectNode);
                                classObjectNode.Parent = result;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelection.SelectObjects: " + exception.Message);
            }
            return result;
        }
        void InsertSubresult(ISimpleTreeNode<IFlexListObject[]> classObjectNode, ISimpleTreeNode<IFlexListObject[]> subSelectionResult)
        {
            if (SubSelectionResultIsOk(subSelectionResult))
            {
                if (subSelectionResult != null)
                {
                    foreach (var o in subSelectionResult.Children)
                    {
                        classObjectNode.Children.Add(o);
                        o.Parent = classObjectNode;
                    }
                }
            }
        }
        /// <summary>
        /// A result counts only if it has children, since a root with no matches is a leaf.
        /// </summary>
        bool SubSelectionResultIsOk(ISimpleTreeNode<IFlexListObject[]> subSelectionResult)
        {
            return subSelectionResult != null && !subSelectionResult.IsLeaf;
        }

        public System.Xml.XmlElement Save(System.Xml.XmlDocument doc)
        {
            var result = Save(doc, false);
            return result;
        }
        /// <summary>
        /// The top element is named object-selection and each nested one sub-selection, which is
        /// the name Load uses to find children. On an exception the partly filled element is still
        /// returned.
        /// </summary>
        System.Xml.XmlElement Save(System.Xml.XmlDocument doc, bool createSubSelection)
        {
            var result = doc.CreateElement(createSubSelection ? XmlTags.SubSelectionTag : XmlTags.ObjectSelectionTag);
            try
            {
                result.AddAttribute(XmlTags.ClassAttribute, ObjectClass);

                if (this.Filter != null)
                {
                    // The logic attribute is written only when non-empty; criterion elements are
                    // produced by each criterion's own Save.
                    var filterNode = doc.CreateElement(XmlTags.filter);
                    if (!string.IsNullOrEmpty(this.Filter.Logic))
                    {
                        filterNode.AddAttribute(XmlTags.LogicAttribute, this.Filter.Logic);
                    }
                    result.AppendChild(filterNode);

                    foreach (var filterCriterion in this.Filter.Criteria)
                    {
                        var filterCriterionNode = filterCriterion.Save(doc);
                        filterNode.AppendChild(filterCriterionNode);
                    }
                }

                if (SubSelections != null && SubSelections.Count > 0)
                {
                    foreach (var subSelection in SubSelections)
                    {
                        var subSelectionNode = subSelection.Save(doc, true);
                        result.AppendChild(subSelectionNode);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelection.Save: " + exception.Message);
            }
            return result;
        }
        /// <summary>
        /// Reads the class attribute, an optional filter child and every sub-selection child,
        /// loading each child recursively. Returns false for a null section or when reading throws.
        /// Without a filter element the current Filter is left as it is, and loaded sub-selections
        /// are added after any already present.
        /// </summary>
        public bool Load(XmlNode section)
        {
            try
            {
                if (section != null)
                {
                    ObjectClass = section.GetAttributeAsString(XmlTags.ClassAttribute, "");

                    var filterNodeName = XmlTags.filter;
                    var filterNode = section.SelectSingleNode(filterNodeName);
                    if (filterNode != null)
                    {
                        var logicType = filterNode.GetAttributeAsString(XmlTags.LogicAttribute, "");
                        var criteria = new List<FlexListFilterCriterion>();
                        foreach (XmlNode criterionNode in filterNode.ChildNodes)
                        {
                            var filterCriterion = new FlexListFilterCriterion();
                            // Criteria whose Load reports failure are left out of the filter
                            // rather than stopping the load.
                            var created = filterCriterion.Load(criterionNode);
                            if (created) { criteria.Add(filterCriterion); }
                        }
                        Filter = new Filter(logicType, criteria);
                    }

                    var nodeName = XmlTags.SubSelectionTag;
                    var subSectionNodes = section.SelectNodes(nodeName);
                    foreach (XmlNode subSectionNode in subSectionNodes)
                    {
                        var subSelection = new FlexListObjectSelection();
                        var created = subSelection.Load(subSectionNode);
                        if (created) { SubSelections.Add(subSelection); }
                    }
                    return true;
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelection.Load: " + exception.Message);
            }
            return false;
        }

        /// <summary>
        /// Compares structure: class names, filters, and sub-selections in order. The class check
        /// is skipped when either side has an empty class, so a selection with class "" matches one
        /// with class "Pipe" if the rest agrees. Filters must both be null or compare equal by
        /// Filter.IsEqualTo, and any exception yields false.
        /// </summary>
        public bool IsEqualTo(FlexListObjectSelection other)
        {
            try
            {
                if (other == null) { return false; }
                if (this == other) { return true; }

                if (!string.IsNullOrEmpty(ObjectClass) && !string.IsNullOrEmpty(other.ObjectClass))
                {
                    if (!string.Equals(ObjectClass, other.ObjectClass)) { return false; }
                }

                if (this.Filter == null && other.Filter != null) { return false; }
                if (this.Filter != null && other.Filter == null) { return false; }
                if (this.Filter != null && !this.Filter.IsEqualTo(other.Filter)) { return false; }

                if (SubSelections.Count != other.SubSelections.Count) { return false; }
                for (int index = 0; index < SubSelections.Count; index++)
                {
                    if (!SubSelections[index].IsEqualTo(other.SubSelections[index])) { return false; }
                }

                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelection.: " + exception.Message);
            }
            return false;
        }

    }
}
