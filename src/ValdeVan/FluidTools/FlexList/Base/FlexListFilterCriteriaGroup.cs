/*
 * Holds an ordered list of child filters, which may be criteria or nested groups, and forms a tree
 * of filter conditions. Subclasses decide how the child results combine and which XML element name
 * is used. The base class supplies deep copying of children, saving children under one named
 * element, order-sensitive equality, and a depth-first walk that yields the criteria of the whole
 * tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace ValdeVan.FluidTools.FlexList.Base
{
  public abstract class FlexListFilterCriteriaGroup : IFlexListFilter, IEnumerable<FlexListFilterCriterion>
  {
    /// <summary>
    /// Order matters, because IsEqualTo compares children by position and SaveCriteria writes them
    /// in list order.
    /// </summary>
    public List<IFlexListFilter> Elements;

    public abstract bool MeetsCriteria(IFlexListObject testSubject);

    /// <summary>
    /// Save filter definition into an xml element
    /// </summary>
    public abstract XmlElement Save(XmlDocument doc);

    public FlexListFilterCriteriaGroup()
    {
      Elements = new List<IFlexListFilter>();
    }

    protected FlexListFilterCriteriaGroup(FlexListFilterCriteriaGroup filterGroup)
      : this()
    {
      // Each child is deep-copied through its own CreateCopy. If an exception occurs, the new
      // group keeps the children copied so far.
      try {        
        foreach (IFlexListFilter element in filterGroup.Elements)
        {
          Elements.Add(element.CreateCopy());
        }
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListFilterCriteriaGroup.ctor(FlexListFilterCriteriaGroup): " + ex.Message);
      }
    }

    protected XmlElement SaveCriteria(XmlDocument doc, string groupName)
    {
      // Returns null when there is no document or no element name.
      if (doc == null || String.IsNullOrEmpty(groupName))
      {
        return null;
      }

      XmlElement tmpElem = doc.CreateElement(groupName);

      try
      {
        foreach (IFlexListFilter criterion in Elements)
        {
          // Children are created in the same document as the group element, so AppendChild accepts
          // them. An exception stops the loop and returns the element filled up to that child.
          XmlElement newChild = criterion.Save(tmpElem.OwnerDocument);
          tmpElem.AppendChild(newChild);
        }
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListFilterCriteriaGroup.SaveCriteria: " + ex.Message);
      }

      return tmpElem;
    }

    public virtual bool IsEqualTo(IFlexListFilter other)
    {
      try
      {
        FlexListFilterCriteriaGroup otherGroup = other as FlexListFilterCriteriaGroup;
        if (otherGroup == null)
          return false;

        if (this == otherGroup)
          return true;

        // Equal groups must have equal children in the same order, so the same children in a
        // different order are unequal. Matching group kinds is left to the subclasses.
        if (Elements.Count != otherGroup.Elements.Count)
          return false;

        for (int i = 0; i < Elements.Count; i++)
        {
          if (!Elements[i].IsEqualTo(otherGroup.Elements[i]))
            return false;
        }
        
        return true;
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListFilterCriteriaGroup.IsEqualTo: " + ex.Message);
      }

      return false;      
    }

    #region Overridden members

    public abstract string CreateDescription(ref int criteriaCounter);

    public abstract IFlexListFilter CreateCopy();

    #endregion

    public virtual IEnumerator<FlexListFilterCriterion> GetEnumerator()
    {
      foreach (IFlexListFilter element in Elements) 
      {
        // Nested groups run this same enumerator, so the criteria come out depth-first in list
        // order.
        foreach (FlexListFilterCriterion criterion in element)
        {
          yield return criterion;
        }
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }  
}
