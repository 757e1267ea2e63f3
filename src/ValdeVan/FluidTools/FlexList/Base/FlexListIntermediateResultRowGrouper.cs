/*
 * Collapses intermediate result rows into one row per distinct combination of grouping-column
 * values. The template has one entry per column: an empty entry or "group" marks a key column,
 * while "count", "list", "sum", "min" or "max" aggregate that column over the group. Group
 * validates the input, finds the key columns, sorts rows into key buckets, and then builds one
 * output row per bucket. Every output cell also carries the object IDs of the rows that fed it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace ValdeVan.FluidTools.FlexList.Base
{
  public static class FlexListIntermediateResultRowGrouper
  {
    /// <summary>
    /// Captured once when the type is initialised and used by Min and Max, so a later change of the
    /// current culture does not apply.
    /// </summary>
    private static readonly CultureInfo m_Culture = CultureInfo.CurrentCulture;
    private static readonly CompareOptions m_Options = CompareOptions.None;

    /// <summary>
    /// Result of one aggregate: the displayed text, the value stored as ContentInfo, and the object
    /// IDs behind the cell.
    /// </summary>
    private class FunctionResult
    {
      public string Content { get; set; }
      public string InternalValue { get; set; }
      public long[] FTObjectIDs { get; set; }

      public FunctionResult() { }

      public FunctionResult(String content)
      {
        this.Content = content; 
      }

      public FunctionResult(string content, long[] ftObjectIDs) : this(content)
      {
        this.FTObjectIDs = ftObjectIDs;       
      }

      public FunctionResult(string content, long[] ftObjectIDs, string internalValue) : this(content, ftObjectIDs)
      {
        this.InternalValue = internalValue;
      }

      /// <summary>
      /// These are shared instances, so their InternalValue and FTObjectIDs are null and any cell
      /// built from them gets null info and IDs.
      /// </summary>
      public static readonly FunctionResult EmptyString = new FunctionResult("");
      public static readonly FunctionResult Zero = new FunctionResult("0");
    }

    #region Public interface
    public static List<FlexListIntermediateResultRow> Group(List<FlexListIntermediateResultRow> inputList, string[] functionsTemplate)
    {
      try
      {
        // Null input gives a new empty list. Empty input, a missing template or a template whose
        // width differs from the first row returns the input list unchanged.
        if (inputList == null)
          return new List<FlexListIntermediateResultRow>();

        if (inputList.Count == 0)
          return inputList;

        if (functionsTemplate == null || functionsTemplate.Length == 0)
          return inputList;

        if (inputList[0].Content.Length != functionsTemplate.Length)
          return inputList;

        // If the template has no key columns, every row gets the key "" and all rows collapse into
        // one output row.
        IList<int> groupColumns = CollectGroupColumns(functionsTemplate);        
        var groupedElements = PerformGrouping(inputList, groupColumns);
        
        return CreateGroupingResult(groupedElements, functionsTemplate, groupColumns);        
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListIntermediateResultRowGrouper.Group: " + ex.Message);
      }

      return new List<FlexListIntermediateResultRow>();            
    }    
    #endregion

    #region Implementation details

    /// <summary>
    /// The functionsTemplate parameter here holds key-column indices, not function names. Rows keep
    /// their input order within each bucket.
    /// </summary>
    private static IDictionary<string, IList<FlexListIntermediateResultRow>> PerformGrouping(IList<FlexListIntermediateResultRow> inputList, IList<int> functionsTemplate)
    {
      IDictionary<string, IList<FlexListIntermediateResultRow>> groupedElements = 
        new Dictionary<string, IList<FlexListIntermediateResultRow>>();
      
      try
      {
        foreach (FlexListIntermediateResultRow input in inputList)
        {
          String key = CreateKey(functionsTemplate, input.Content);

          IList<FlexListIntermediateResultRow> group;
          if (groupedElements.TryGetValue(key, out group))
          {
            group.Add(input);
          }
          else
          {
            groupedElements[key] = new List<FlexListIntermediateResultRow>() { input };
          }
        }
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListIntermediateResultRowGrouper.PerformGrouping: " + ex.Message);
      }

      return groupedElements;
    }

    private static IList<int> CollectGroupColumns(string[] functionsTemplate)
    {
      List<int> groupColumnNos = new List<int>();

      for (int i = 0; i < functionsTemplate.Length; i++)
      {
        // Example: the template {"group", "", "sum"} gives key columns [0, 1].
        if (String.IsNullOrEmpty(functionsTemplate[i]) ||
             String.Equals(functionsTemplate[i], "group", StringComparison.OrdinalIgnoreCase))
        {
          groupColumnNos.Add(i);
        }
      }

      return groupColumnNos;
    }

    private static List<FlexListIntermediateResultRow> CreateGroupingResult(
      IDictionary<string, IList<FlexListIntermediateResultRow>> groupedElements, 
      string[] functionsTemplate, 
      IList<int> groupColumns)
    {
      var result = new List<FlexListIntermediateResultRow>();

      try
      {
        foreach (var group in groupedElements.Values)
        {
          // The width of each output row is taken from the first row of its group.
          int columnCount = group[0].Content.Length;
          FlexListIntermediateResultRow newRow = new FlexListIntermediateResultRow(columnCount);

          for (int index = 0; index < columnCount; index++)
          {
            if (groupColumns.Contains(index))
            {
              // Every row in the group has the same value in a key column, because that value is
              // part of the key, so the first row's cell is used.
              newRow.Content[index] = group[0].Content[index];
              newRow.ContentInfo[index] = CreateGroupHintForColumn(index, group);

              // Aggregate objectIDs!
              List<long> distinctObjIDs = new List<long>();
              // Merges the IDs from all rows in the group, dropping duplicates and keeping the
              // order in which they are first seen.
              foreach (var groupedElement in group)
              {
                AddObjectIDsToList(distinctObjIDs, groupedElement.GetContentObjectIds(index));
              }
              newRow.ContentObjectIds[index] = distinctObjIDs.ToArray();
            }
            else
            {
              var groupFuncResult = CalculateGroupFunctionResult(functionsTemplate[index], index, group);
              newRow.Content[index] = groupFuncResult.Content;
              newRow.ContentInfo[index] = groupFuncResult.InternalValue;
              newRow.ContentObjectIds[index] = groupFuncResult.FTObjectIDs;
            }            
          }

          result.Add(newRow);
        }
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListIntermediateResultRowGrouper.CreateGroupingResult: " + ex.Message);
      }

      return result;
    }

    /// <summary>
    /// Builds the info text for a key column from the first row's template info. Each placeholder
    /// "|$i$|" is then replaced with the distinct object IDs of property i over all rows. For
    /// example, if property 0 has IDs {5} in one row and {5, 7} in another, "|$0$|" becomes
    /// "[O5;O7]". If the first row has no property values, the template info is returned without
    /// any replacement.
    /// </summary>
    private static string CreateGroupHintForColumn(int cellNo, IList<FlexListIntermediateResultRow> group)
    {
      try
      {
        string originalGroupHint = group[0].ContentInfo[cellNo];
        string result = group[0].EvaluationResults[cellNo].CreateTemplateInfoFrom(originalGroupHint);

        // overwrite lazy loading hints with already calculated string
        if (group[0].EvaluationResults[cellNo].PropertyValues == null ||
            group[0].EvaluationResults[cellNo].PropertyValues.Count == 0)
          return result;

        // The array size comes from the first row. A later row with more properties raises an
        // exception, which is caught, and the method then returns null.
        List<long>[] objectIDsPerPropertyIndex = new List<long>[group[0].EvaluationResults[cellNo].PropertyValues.Count];

        foreach (var row in group)
        {
          var lazyLoadCellProperties = row.EvaluationResults[cellNo].PropertyValues;
          if (lazyLoadCellProperties == null || lazyLoadCellProperties.Count == 0)
            continue;

          for (int propertyNo = 0; propertyNo < lazyLoadCellProperties.Count; propertyNo++)
          {
            // A property with no IDs in any row leaves its slot null, so its placeholder stays in
            // the text.
            if (lazyLoadCellProperties[propertyNo].ObjectIds.Length > 0)
            {
              if (objectIDsPerPropertyIndex[propertyNo] == null)
              {
                objectIDsPerPropertyIndex[propertyNo] = new List<long>();
              }

              foreach (var id in lazyLoadCellProperties[propertyNo].ObjectIds)
              {
                if (!objectIDsPerPropertyIndex[propertyNo].Contains(id))
                {
                  objectIDsPerPropertyIndex[propertyNo].Add(id);
                }
              }
            }
          }
        }

        for(int i = 0; i <  objectIDsPerPropertyIndex.Length; i++)
        {
          if (objectIDsPerPropertyIndex[i] == null)
            continue;

          string valuesFormatted = "[O" + String.Join(";O", Array.ConvertAll(objectIDsPerPropertyIndex[i].ToArray(), item => item.ToString())) + "]";
          result = result.Replace(String.Format("|${0}$|", i), valuesFormatted);
        }

        return result;
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListIntermediateResultRowGrouper.: " + ex.Message);
      }

      // On an exception the key cell's ContentInfo becomes null.
      return null;
    }

    private static FunctionResult CalculateGroupFunctionResult(string functionTemplateItem, int index, IList<FlexListIntermediateResultRow> groupedInputElements)
    {
      try
      {
        if (String.IsNullOrEmpty(functionTemplateItem))
          return FunctionResult.EmptyString;

        // Function names match without regard to case. Any name that is not recognised falls
        // through to an empty result with null info and IDs.
        if (String.Equals(functionTemplateItem, "count", StringComparison.OrdinalIgnoreCase))
        {
          return Count(index, groupedInputElements);
        }

        if (String.Equals(functionTemplateItem, "list", StringComparison.OrdinalIgnoreCase))
        {
          return List(index, groupedInputElements);
        }

        if (String.Equals(functionTemplateItem, "sum", StringComparison.OrdinalIgnoreCase))
        {
          return Sum(index, groupedInputElements);
        }

        if (String.Equals(functionTemplateItem, "min", StringComparison.OrdinalIgnoreCase))
        {
          return Min(index, groupedInputElements);
        }

        if (String.Equals(functionTemplateItem, "max", StringComparison.OrdinalIgnoreCase))
        {
          return Max(index, groupedInputElements);
        }        
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in FlexListIntermediateResultRowGrouper.CalculateGroupFunctionResult: " + ex.Message);
      }

      return FunctionResult.EmptyString;
    }

    private static FunctionResult Count(int index, IList<FlexListIntermediateResultRow> inputRows)
    {
      if (inputRows == null || inputRows.Count == 0)
        return FunctionResult.Zero;

      // Counts rows, including rows with an empty cell, not distinct values. IDs are collected
      // from every row.
      int numElements = inputRows.Count;
      List<long> ftObjectIDs = new List<long>();
      foreach (var row in inputRows)
      {
        AddObjectIDsToList(ftObjectIDs, row.GetContentObjectIds(index));
      }

      return new FunctionResult(numElements.ToString(), ftObjectIDs.ToArray());
    }

    private static FunctionResult List(int index, IList<FlexListIntermediateResultRow> inputRows)
    {
      if (inputRows == null || inputRows.Count == 0)
        return FunctionResult.EmptyString;

      string result = "";
      string internalResult = "";
      List<long> ftObjectIDs = new List<long>();

      foreach (var row in inputRows)
      {
        // Empty cells are skipped. For example, "a", "" and "b" give "a, b". The internal text
        // gets its own separators, so an empty info value can leave the two lists with different
        // numbers of entries.
        if (!String.IsNullOrEmpty(row.GetContent(index)))
        {
          if (!String.IsNullOrEmpty(result))
          {
            result += ", ";
          }
          if (!String.IsNullOrEmpty(internalResult))
          {
            internalResult += ", ";
          }
          result += row.GetContent(index);
          internalResult += row.GetContentInfo(index);
          AddObjectIDsToList(ftObjectIDs, row.GetContentObjectIds(index));
        }
      }
      return new FunctionResult(result, ftObjectIDs.ToArray(), internalResult);
    }

    private static FunctionResult Sum(int index, IList<FlexListIntermediateResultRow> inputRows)
    {
      if (inputRows == null || inputRows.Count == 0)
        return FunctionResult.Zero;

      double sum = 0.0;
      List<long> ftObjectIDs = new List<long>();

      foreach (var row in inputRows)
      {
         if (!String.IsNullOrEmpty(row.GetContent(index)))
         {
           double dummy;
           // Cells are parsed with the current culture but the total is written with the invariant
           // culture. Cells that do not parse add nothing, and their IDs are left out. For
           // example, "1.5", "x" and "2" give "3.5" when the current culture uses '.' as the
           // decimal mark.
           if (Double.TryParse(row.GetContent(index), out dummy))
           {
             sum += dummy;
             AddObjectIDsToList(ftObjectIDs, row.GetContentObjectIds(index));
           }
         }
      }

      return new FunctionResult(sum.ToString(CultureInfo.InvariantCulture), ftObjectIDs.ToArray());
    }

    private static FunctionResult Min(int index, IList<FlexListIntermediateResultRow> inputRows)
    {
      if (inputRows == null || inputRows.Count == 0)
        return FunctionResult.EmptyString;

      // Starts from the first row even if its cell is empty, and an empty current result is
      // replaced by the next non-empty cell. Only a strictly smaller value wins, so on a tie the
      // earliest row is kept. The IDs and info come from the winning row alone and are not merged.
      string result = inputRows[0].GetContent(index);
      string internalResult = inputRows[0].GetContentInfo(index);
      long[] ftObjectIDs = inputRows[0].GetContentObjectIds(index);

      for (int searchIndex = 1; searchIndex < inputRows.Count; searchIndex++)
      {
        if (String.IsNullOrEmpty(inputRows[searchIndex].GetContent(index)))
          continue;

        if (String.IsNullOrEmpty(result) || NaturalComparer.Compare(result, inputRows[searchIndex].GetContent(index), m_Culture, m_Options) > 0)
        {
          result = inputRows[searchIndex].GetContent(index);
          internalResult = inputRows[searchIndex].GetContentInfo(index);
          ftObjectIDs = inputRows[searchIndex].GetContentObjectIds(index);
        }
      }

      return new FunctionResult(result, ftObjectIDs, internalResult);
    }

    private static FunctionResult Max(int index, IList<FlexListIntermediateResultRow> inputRows)
    {
      if (inputRows == null || inputRows.Count == 0)
        return FunctionResult.EmptyString;

      string result = inputRows[0].GetContent(index);
      string internalResult = inputRows[0].GetContentInfo(index);
      long[] ftObjectIDs = inputRows[0].GetContentObjectIds(index);

      for (int searchIndex = 1; searchIndex < inputRows.Count; searchIndex++)
      {
        if (String.IsNullOrEmpty(inputRows[searchIndex].GetContent(index)))
          continue;

        // Mirrors Min, but a strictly larger value wins.
        if (String.IsNullOrEmpty(result) || NaturalComparer.Compare(result, inputRows[searchIndex].GetContent(index), m_Culture, m_Options) < 0)
        {
          result = inputRows[searchIndex].GetContent(index);
          internalResult = inputRows[searchIndex].GetContentInfo(index);
          ftObjectIDs = inputRows[searchIndex].GetContentObjectIds(index);
        }
      }

      return new FunctionResult(result, ftObjectIDs, internalResult);
    }

    private static void AddObjectIDsToList(List<long> objectIDs, long[] itemObjectIDs)
    {
      // Does nothing if either list is null. The Contains check keeps each ID once, in the order
      // it is first seen.
      if (itemObjectIDs != null && objectIDs != null)
      {
        foreach(var id in itemObjectIDs)
        {
          if (!objectIDs.Contains(id))
          {
            objectIDs.Add(id);
          }
        }
      }
    }

    /// <summary>
    /// Concatenates the key cells, each prefixed with its length, so ("ab","c") and ("a","bc") give
    /// different keys.
    /// </summary>
    private static string CreateKey(IList<int> functionsTemplate, string[] inputItem)
    {
      string key = "";

      try
      {
        foreach (var i in functionsTemplate)
        {
          // For key columns [0, 2] and the cells ("ab", "x", "c"), the key is "2:ab1:c". A null
          // cell gives "0:" just as "" does, so null and empty cells fall into the same group.
          key += (inputItem[i] ?? "").Length.ToString(CultureInfo.InvariantCulture) + ":" + inputItem[i];
        }
      }
      catch(Exception ex)
      {
        // An index past the row's width raises an exception, which is caught, and the partial key
        // built so far is returned.
        Trace.WriteLine("Exception in FlexListIntermediateResultRowGrouper.CreateKey: " + ex.Message);
      }

      return key;
    }

    #endregion
  }
}
