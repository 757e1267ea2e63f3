/*
 * Keeps an ordered list of object selections that reports every change through a single
 * CollectionChanged event. Adding, inserting or setting an item subscribes to its PropertyChanged,
 * and removing or clearing unsubscribes. Because of this, edits to a held selection, including
 * nested ones, are raised here too, though the event carries no details about what changed. The
 * remaining methods walk the held selection trees to build a class tree, list the distinct classes
 * in use and work out a level selector for a class.
 */
using ValdeVan.Common;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class FlexListObjectSelectionCollection : IList<FlexListObjectSelection>, INotifyFlexListCollectionChanged
    {
        /// <summary>
        /// Backing list; every mutation goes through the members below so that subscriptions stay
        /// matched to the items held.
        /// </summary>
        IList<FlexListObjectSelection> m_ObjectSelections;

        public FlexListObjectSelectionCollection()
        {
            m_ObjectSelections = new List<FlexListObjectSelection>();
        }

        #region IList<FlexListObjectSelection> Members

        public int IndexOf(FlexListObjectSelection item)
        {
            var result = m_ObjectSelections.IndexOf(item);
            return result;
        }

        public void Insert(int index, FlexListObjectSelection item)
        {
            m_ObjectSelections.Insert(index, item);
            item.PropertyChanged += new PropertyChangedEventHandler(selection_PropertyChanged);
            OnCollectionChanged();
        }

        public void RemoveAt(int index)
        {
            var item = m_ObjectSelections[index];
            m_ObjectSelections.RemoveAt(index);
            // A new delegate for the same instance method compares equal to the one added, so this
            // removes the earlier subscription.
            item.PropertyChanged -= new PropertyChangedEventHandler(selection_PropertyChanged);
            OnCollectionChanged();
        }

        public FlexListObjectSelection this[int index]
        {
            get
            {
                var result = m_ObjectSelections[index];
                return result;
            }
            set
            {
                // Both the outgoing and the incoming item may be null; only non-null ones are
                // unhooked or hooked.
                if (m_ObjectSelections[index] != null) { m_ObjectSelections[index].PropertyChanged -= new PropertyChangedEventHandler(selection_PropertyChanged); }
                m_ObjectSelections[index] = value;
                if (value != null) { m_ObjectSelections[index].PropertyChanged += new PropertyChangedEventHandler(selection_PropertyChanged); }
                OnCollectionChanged();
            }
        }

        public void Add(FlexListObjectSelection item)
        {
            m_ObjectSelections.Add(item);
            item.PropertyChanged += new PropertyChangedEventHandler(selection_PropertyChanged);
            OnCollectionChanged();
        }

        public void Clear()
        {
            // Handlers are removed before the list is emptied, since the items can no longer be
            // reached from here afterwards.
            for (int index = 0; index < m_ObjectSelections.Count; index++)
            { m_ObjectSelections[index].PropertyChanged -= new PropertyChangedEventHandler(selection_PropertyChanged); }
            m_ObjectSelections.Clear();
            OnCollectionChanged();
        }

        public bool Contains(FlexListObjectSelection item)
        {
            var result = m_ObjectSelections.Contains(item);
            return result;
        }

        public void CopyTo(FlexListObjectSelection[] array, int arrayIndex)
        {
            m_ObjectSelections.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                var result = m_ObjectSelections.Count;
                return result;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                var result = m_ObjectSelections.IsReadOnly;
                return result;
            }
        }

        public bool Remove(FlexListObjectSelection item)
        {
            var result = m_ObjectSelections.Remove(item);
            if (result) { item.PropertyChanged -= new PropertyChangedEventHandler(selection_PropertyChanged); }

            // The event is raised whether or not the item was found.
            OnCollectionChanged();
            return result;
        }

        public IEnumerator<FlexListObjectSelection> GetEnumerator()
        {
            var result = m_ObjectSelections.GetEnumerator();
            return result;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            var result = GetEnumerator();
            return result;
        }

        #endregion

        public event EventHandler CollectionChanged;
        protected virtual void OnCollectionChanged()
        {
            var handler = CollectionChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        void selection_PropertyChanged(object sender, EventArgs e)
        {
            OnCollectionChanged();
        }

        /// <summary>
        /// The returned root holds null and has one child per top-level selection, each a full
        /// class tree including sub-selections. Selections whose tree comes back null are skipped.
        /// </summary>
        public ISimpleTreeNode<FlexListObjectClass> GetObjectClassDefinitions(IFlexListObject rootObject)
        {
            ISimpleTreeNode<FlexListObjectClass> result = new SimpleTreeNode<FlexListObjectClass>(null);
            try
            {
                foreach (var selection in m_ObjectSelections)
                {
                    var subResult = selection.GetObjectClassTree(rootObject, true);
                    if (subResult !=null)
                    {
                        result.Children.Add(subResult);
                        subResult.Parent = result;
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelectionCollection.GetObjectClassDefinitions: " + exception.Message);
            }
            return result;
        }

        /// <summary>
        /// Walks every tree depth-first, parent before children, adding each class the first time
        /// it appears, compared case-sensitively. For trees A &gt; B and B &gt; C the result is A,
        /// B, C.
        /// </summary>
        public IList<string> GetDistinctListOfObjectClasses()
        {
            IList<string> result = new List<string>();
            try
            {
                foreach (var selection in m_ObjectSelections)
                {
                    SearchObjectClass(result, selection);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelectionCollection.GetDistinctListOfObjectClasses: " + exception.Message);
            }
            return result;
        }
        void SearchObjectClass(IList<string> objectClasses, FlexListObjectSelection selection)
        {
            if (!objectClasses.Contains(selection.ObjectClass))
            { objectClasses.Add(selection.ObjectClass); }
            foreach (var subSelection in selection.SubSelections)
            { SearchObjectClass(objectClasses, subSelection); }
        }

        public string GuessLevelSelectorFor(string objectClass)
        {
            try
            {
                foreach (var selection in m_ObjectSelections)
                {
                    var result = GuessLevelSelectorFor(selection, objectClass, 0, out string levelSelector);
                    if (result)
                    {
                        return levelSelector;
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in FlexListObjectSelectionCollection.GuessLevelSelectorFor: " + exception.Message);
            }
            return "";
        }

        /// <summary>
        /// Returns the first match depth-first. A match is a selection whose class equals
        /// objectClass ignoring case and that has sub-selections, and levelSelector is then "e["
        /// plus its depth, counting the top level as 0. For a tree A &gt; B &gt; C, asking for "b"
        /// gives "e[1]". Asking for C finds no match because C has no sub-selections, so the public
        /// overload returns an empty string.
        /// </summary>
        bool GuessLevelSelectorFor(FlexListObjectSelection selection, string objectClass, int currentLevel, out string levelSelector)
        {
            levelSelector = "";
            if (string.Equals(selection.ObjectClass, objectClass, StringComparison.OrdinalIgnoreCase))
            {
                if (selection.SubSelections.Count > 0)
                {
                    levelSelector = "e[" + currentLevel + "]";
                    return true;
                }
            }

            foreach (var subSelection in selection.SubSelections)
            {
                var result = GuessLevelSelectorFor(subSelection, objectClass, currentLevel + 1, out levelSelector);
                if (result) { return true; }
            }

            return false;
        }
    }
}
