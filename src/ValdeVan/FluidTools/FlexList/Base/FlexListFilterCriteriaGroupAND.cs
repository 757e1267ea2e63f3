/*
 * Combines child filters with a logical AND, so a subject passes only when every child accepts it.
 * The group also builds a parenthesised text description, saves its children under the "and"
 * element, and counts as equal only to another AND group whose children are equal in the same
 * order.
 */
using System;
using System.Diagnostics;
using System.Xml;

namespace ValdeVan.FluidTools.FlexList.Base
{  
  public class FlexListFilterCriteriaGroupAND : FlexListFilterCriteriaGroup
  {
    /// <summary>
    /// Name of the XML element written by Save.
    /// </summary>
    public static string XmlTag = "and";

    public FlexListFilterCriteriaGroupAND()
    {
    }

    protected FlexListFilterCriteriaGroupAND(FlexListFilterCriteriaGroupAND filterGroup)
      : base(filterGroup)
    {
    }

    #region Overriden members

    /// <summary>
    /// Returns 'true' if testSubject meets all the conditions of contained filters, and 'false' otherwise.
    /// </summary>
    public override bool MeetsCriteria(IFlexListObject testSubject)
    {
      try
      {
        // Stops at the first child that rejects the subject. An empty group accepts every subject.
        foreach (IFlexListFilter curElem in this.Elements)
        {
          if (!curElem.MeetsCriteria(testSubject))
          {
            return false;
          }
        }

        return true;
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListFilterCriteriaGroupAND.MeetsCriteria: " + ex.Message);
      }

      // An exception makes the subject fail the filter.
      return false;     
    }

    /// <summary>
    /// The counter is passed by reference into every child, so numbering continues across nested
    /// groups. For children described as A and B the result is "(A AND B)", and an empty group
    /// gives "()". The length check adds " AND " before every part except the first non-empty one.
    /// </summary>
    public override string CreateDescription(ref int criteriaCounter)
    {
      string result = "(";

      foreach (IFlexListFilter curElem in this.Elements)
      {
        if (result.Length > 1)
        {
          result += " AND ";
        }
        result += curElem.CreateDescription(ref criteriaCounter);
      }

      result += ")";

      return result;
    }

    public override IFlexListFilter CreateCopy()
    {
      IFlexListFilter result = new FlexListFilterCriteriaGroupAND(this);
      return result;
    }

    public override XmlElement Save(XmlDocument doc)
    {
      XmlElement result = SaveCriteria(doc, XmlTag);
      return result;
    }

    /// <summary>
    /// Returns 'true' is objects are of the same type and contain the same contained filters ( base.IsEqualTo(other) ), and 'false' otherwise.
    /// </summary>
    public override bool IsEqualTo(IFlexListFilter other)
    {
      try
      {
        // An OR group or any other kind with the same children is not equal.
        FlexListFilterCriteriaGroupAND otherGroup = other as FlexListFilterCriteriaGroupAND;
        if (otherGroup == null)
          return false;

        if (this == otherGroup)
          return true;

        return base.IsEqualTo(otherGroup);        
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListFilterCriteriaGroupAND.IsEqualTo: " + ex.Message);
      }

      return false;
    }

    #endregion
  }
}
