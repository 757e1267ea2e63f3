/*
 * Builds a generic tree of nodes, each holding a value, a parent link and a collection of
 * children. The constructor fills Children through the overridable SetupChildren, and AddChild
 * creates nodes through the overridable CreateChild, which links each new node to its parent.
 * Enumerating a node yields the node and then all its descendants, depth first.
 * SortableSimpleTreeNode overrides both factories so that children sit in a List and the children
 * at a chosen depth can be sorted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.Common
{
    // Sehr einfache Baumimplementierung, die Knoten hinzufügen und auflisten kann.
    // Vorsicht: Die Liste der Kindknoten ist nicht sortiert!
    public class SimpleTreeNode<T> : ISimpleTreeNode<T>
    {
        public T Data { get; set; }
        public ISimpleTreeNode<T> Parent { get; set; }
        public ICollection<ISimpleTreeNode<T>> Children { get; set; }

        //==================================================================================
        // 
        //==================================================================================

        public bool IsRoot
        {
            get
            {
                var ret = Parent is null;
                return ret;
            }
        }

        //------------------------------------------------------------------------------
        public bool IsLeaf
        {
            get
            {
                var ret = 0 == Children.Count;
                return ret;
            }
        }

        //------------------------------------------------------------------------------
        public int Level
        {
            get
            {
                if ( IsRoot )
                    return 0;

                // Walks up the parent chain: the root is level 0, its children are level 1, and so
                // on.
                return Parent.Level + 1;
            }
        }

        public SimpleTreeNode( T data )
        {
            Data = data;
            Children = SetupChildren();
        }

        /// <summary>
        /// Called from the base constructor before any derived constructor body runs, so an
        /// override must not depend on fields that such a body sets.
        /// </summary>
        protected virtual ICollection<ISimpleTreeNode<T>> SetupChildren()
        {
            ICollection<ISimpleTreeNode<T>> ret = new LinkedList<ISimpleTreeNode<T>>();
            return ret;
        }

        public ISimpleTreeNode<T> AddChild( T data )
        {
            var n = CreateChild( data );
            Children.Add( n );
            return n;
        }

        protected virtual ISimpleTreeNode<T> CreateChild( T data )
        {
            // Setting Parent here is what makes IsRoot and Level correct for the new node.
            var ret = new SimpleTreeNode<T>( data ) { Parent = this };
            return ret;
        }

        /// <summary>
        /// Gibt eine textuelle Repräsentation der Daten dieses Knotens zurück.
        /// </summary>
        public override string ToString()
        {
            var str = Data is null ? "[data null]" : Data.ToString();
            return str;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            var ret = GetEnumerator();
            return ret;
        }

        public System.Collections.Generic.IEnumerator<ISimpleTreeNode<T>> GetEnumerator()
        {
            // Pre-order walk: a root A with children B and D, where B has the child C, yields A,
            // B, C, D. An element at depth d is passed up through d nested iterators.
            yield return this;

            foreach ( var directChild in Children )
            {
                foreach ( var anyChild in directChild )
                {
                    yield return anyChild;
                }
            }
        }
    }

    /// <summary>
    /// Baumknoten, dessen Kindknoten sortiert werden können.
    /// </summary>
    /// <typeparam name="T">Datentyp der im Baum gespeichert wird.</typeparam>
    public class SortableSimpleTreeNode<T> : SimpleTreeNode<T>
    {
        public SortableSimpleTreeNode(T data)
            : base(data)
        {
        }

        //------------------------------------------------------------------------------
        protected override ICollection<ISimpleTreeNode<T>> SetupChildren()
        {
            ICollection<ISimpleTreeNode<T>> ret = new List<ISimpleTreeNode<T>>();
            return ret;
        }

        //------------------------------------------------------------------------------
        protected override ISimpleTreeNode<T> CreateChild(T data)
        {
            var ret = new SortableSimpleTreeNode<T>(data) { Parent = this };
            return ret;
        }

        /// <summary>
        /// Level 0 sorts this node's own children, and a higher level recurses that many steps
        /// down, so level 1 sorts each child's children. A negative level, a null comparer or a
        /// children collection that is not a List does nothing.
        /// </summary>
        public void SortChildren(int level, IComparer<ISimpleTreeNode<T>> comparer)
        {
            try
            {
                if (level < 0 || comparer is null)
                    return;

                if (Children is List<ISimpleTreeNode<T>> list)
                {
                    if (level == 0)
                    {
                        list.Sort(comparer);
                    }
                    else
                    {
                        // The cast expects every child to be a SortableSimpleTreeNode, as
                        // CreateChild makes them; any other child type throws, and the catch below
                        // logs the exception.
                        foreach (var child in list)
                        {
                            ( (SortableSimpleTreeNode<T>)child ).SortChildren( level - 1, comparer);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Trace.WriteLine("Exception in SortableSimpleTreeNode.SortChildren: " + e.Message);
            }
        }

    }
}
