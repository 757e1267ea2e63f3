/*
 * Declares a generic tree node that holds data, a parent and children, can be enumerated as nodes,
 * and adds a child built from a data value.
 */
using System.Collections.Generic;

namespace ValdeVan.Common
{
    public interface ISimpleTreeNode<T> : IEnumerable<ISimpleTreeNode<T>>
    {
        T Data { get; set; }
        ISimpleTreeNode<T> Parent { get; set; }
        ICollection<ISimpleTreeNode<T>> Children { get; set; }
        bool IsRoot { get; }
        bool IsLeaf { get; }
        int Level { get; }        
        ISimpleTreeNode<T> AddChild(T data);
        string ToString();
    }
}
