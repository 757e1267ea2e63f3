using ValdeVan.Common;
using FTLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FTLib.ListAndTables
{
  /// <summary>
  /// Resolves IEC link attribute names
  /// </summary>
  public class ReferencesResolver : IAttributeLinkResolver
  {
    private FTProject.ReferenceTree m_ReferenceTree;

    private Dictionary<long, FTCircuit> m_ComponentCircuits;
    private FTProject currentProject;
    private FTCircuit currentCircuit;

    /// <summary>
    /// ref hash table : IEC link name -> [FT id -> reference]
    /// </summary>
    private FTObject.IdTextDictionary m_ReferenceHashtable;

    /// <summary>
    /// ReferencesResolver c'tor
    /// </summary>
    /// <param name="currentProject">scheme's project</param>
    /// <param name="currentCircuit">scheme itself</param>
    public ReferencesResolver(FTProject currentProject, FTCircuit currentCircuit)
    {
      this.currentProject = currentProject;
      this.currentCircuit = currentCircuit;
    }

    /// <summary>
    /// Resolves attribute links
    /// </summary>
    /// <param name="attributeLink">IEC link name</param>
    /// <param name="componentId">FT id of a component</param>
    /// <returns>Returns a resolved reference</returns>
    public string ResolveAttributeLink(string attributeLink, long componentId)
    {
      // The reference table is built lazily on the first call; if building fails, every call
      // retries it and returns null until it succeeds.
      if (m_ReferenceHashtable == null && !CollectReferences())
        return null;
      try
      {
        var componentToReferenceMap = m_ReferenceHashtable.GetValue(attributeLink);

        if ((componentToReferenceMap != null) && (componentToReferenceMap.Count > 0))
        {
          // With exactly one component for this link name, that reference is returned whatever
          // componentId is passed, so an unknown or -1 id still resolves.
          if (componentToReferenceMap.Count == 1)
          {
            var keyValuePair = componentToReferenceMap.First();
            return keyValuePair.Value;
          }

          // With several components, only an exact id match resolves; otherwise the method falls
          // through to null.
          if (componentToReferenceMap.TryGetValue(componentId, out string res))
            return res;
        }
      }
      catch (Exception e)
      {
        Trace.WriteLine("Exception in ReferencesResolver.ResolveAttributeLink: " + e.Message);
      }
      return null;
    }

    public string ResolveAttributeLink(string attributeLink, long[] componentIds, out bool resolved)
    {
      resolved = false;

      try
      {
        // this logic is simplified and works only for direct refs (now there are no other and it is generally not necessary to go any deeper)

        long componentId = -1;
        // Only the first id is used; with a null or empty array the lookup uses -1, which only the
        // single-entry shortcut can satisfy.
        if (componentIds != null && componentIds.Length > 0)
          componentId = componentIds[0];

        var res = ResolveAttributeLink(attributeLink, componentId);

        // An empty resolved string counts as unresolved, the same as null.
        if (!string.IsNullOrEmpty(res))
          resolved = true;

        return res;
      }
      catch (Exception e)
      {
        Trace.WriteLine("Exception in ReferenceResolver.ResolveAttributeLink: " + e.Message);
      }
      return null;
    }

    /// <summary>
    /// Collects References in CurrentCircuit
    /// </summary>
    /// <returns></returns>
    public bool CollectReferences()
    {
      try
      {
        // The out parameters replace all three cached tables; allCircuits is discarded.
        return FTCircuit.CollectCircuitReferences(currentCircuit, currentProject, out m_ReferenceTree, out m_ReferenceHashtable,
          out var allCircuits, out m_ComponentCircuits, true);
      }
      catch (Exception e)
      {
        Trace.WriteLine("Exception in ReferencesResolver.CollectReferences: " + e.Message);
        // On failure the tables are reset so the next resolve attempt rebuilds them instead of
        // using partial results.
        m_ReferenceTree = null;
        m_ReferenceHashtable = null;
        m_ComponentCircuits = null;
        return false;
      }
    }
  }
}
