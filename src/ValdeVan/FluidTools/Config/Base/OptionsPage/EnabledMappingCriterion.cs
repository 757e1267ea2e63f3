/*
 * Parses and evaluates rules of the form "[!]Ident[:Value] [AND|OR [!]Ident[:Value]]" that decide
 * from current option values whether a condition holds. Create splits the text into a left
 * condition, an operator and an optional right condition. MeetsCriteria looks up each ident in an
 * options collection and compares the option's text value without regard to case. ToString writes
 * the rule back in the same form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Xml.Linq;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
  /// <summary/>
  public class EnabledMappingCriterion
  {
    /// <summary/>
    public String Ident { get; set; }
    /// <summary/>
    public String LeftIdent { get; set; }
    /// <summary/>
    public String LeftValue { get; set; }
    /// <summary/>
    public String RightIdent { get; set; }
    /// <summary/>
    public String RightValue { get; set; }

    #region Properties...
    /// <summary/>
    public bool LeftNegateResult { get; set; }
    /// <summary/>
    public bool RightNegateResult { get; set; }
    /// <summary/>
    public bool CombineWithAnd { get; set; }
    #endregion

    #region Methods...
    /// <summary/>
    public static EnabledMappingCriterion Create(String ident, String criterionString)
    {
      if (String.IsNullOrEmpty(ident) || String.IsNullOrEmpty(criterionString)) { return null; }
      try
      {
        EnabledMappingCriterion result = new EnabledMappingCriterion() { Ident = ident };
        // The text is split on single spaces, so "!OptA:false AND OptB" gives three tokens; with
        // two or fewer tokens the right side stays unset.
        string[] split = criterionString.Split(' ');
        if (split.Length > 0)
        {
          // A leading "!" sets negation and is removed before the ident is read.
          if (split[0].StartsWith(@"!")) { result.LeftNegateResult = true; split[0] = split[0].Remove(0, 1); }
          string[] leftCondition = split[0].Split(':');
          result.LeftIdent = leftCondition[0];
          // A bare ident means the option must read "true"; for example, "OptA" gives LeftIdent
          // OptA and LeftValue true.
          result.LeftValue = leftCondition.Length > 1 ? leftCondition[1] : @"true";
        }
        if (split.Length > 2)
        {
          // Any operator other than AND, in any letter case, means OR.
          result.CombineWithAnd = String.Equals(@"AND", split[1], StringComparison.OrdinalIgnoreCase);
          if (split[2].StartsWith(@"!")) { result.RightNegateResult = true; split[2] = split[2].Remove(0, 1); }
          string[] rightCondition = split[2].Split(':');
          result.RightIdent = rightCondition[0];
          result.RightValue = rightCondition.Length > 1 ? rightCondition[1] : @"true";
        }
        return result;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in EnabledMappingCriterion.Create: " + ex.Message); }
      return null;
    }
    /// <summary/>
    public bool MeetsCriteria(OptionsCollection options)
    {
      // With no options to check, the criterion counts as met.
      if (options == null || options.Count == 0) { return true; }
      try
      {
        bool leftResult = false;
        // This stays false when no right ident is set, so a single condition decides the result
        // only through the OR combination, which Create leaves in place unless the operator is
        // AND.
        bool rightResult = false;
        if (!String.IsNullOrEmpty(LeftIdent))
        {
          // check if our left condition is fulfilled
          IOption left = options[LeftIdent];
          string detail = OptionsPageInfo.ExtractOptionIdentLeaf(LeftIdent);
          // An indeterminate option is treated as reading "false", whatever its stored value.
          String leftValue = left.Indeterminate ? @"false" : left.GetValue(detail);
          leftResult = String.Equals(LeftValue, leftValue, StringComparison.OrdinalIgnoreCase);
          if (LeftNegateResult)
          {
            leftResult = !leftResult;
          }
        }
        if (!String.IsNullOrEmpty(RightIdent))
        {
          // check if our right condition is fulfilled
          IOption right = options[RightIdent];
          string detail = OptionsPageInfo.ExtractOptionIdentLeaf(RightIdent);
          String rightValue = right.Indeterminate ? @"false" : right.GetValue(detail);
          rightResult = String.Equals(RightValue, rightValue, StringComparison.OrdinalIgnoreCase);
          if (RightNegateResult)
          {
            rightResult = !rightResult;
          }
        }
        // Example: a true left result and a false right result give false with AND and true with
        // OR.
        if (CombineWithAnd) { return leftResult && rightResult; }
        return leftResult || rightResult;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in EnabledMappingCriterion.MeetsCriteria: " + ex.Message); }
      // Any failure while looking up or reading an option makes the criterion count as not met.
      return false;
    }
    /// <summary/>
    public override string ToString()
    {
      try
      {
        string result = LeftNegateResult ? @"!" : @"";
        result += LeftIdent;
        // The left value is always written, so "OptA" parsed by Create comes back out as
        // "OptA:true".
        result += @":" + LeftValue;
        if (!String.IsNullOrEmpty(RightIdent))
        {
          result += CombineWithAnd ? @" AND " : @" OR ";
          result += RightNegateResult ? @"!" : @"";
          result += RightIdent;
          result += @":" + RightValue;
        }
        return result;
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in EnabledMappingCriterion.ToString: " + ex.Message); }
      return base.ToString();
    }
    #endregion
  }
}
