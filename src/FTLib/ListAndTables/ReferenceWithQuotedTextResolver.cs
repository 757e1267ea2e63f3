/*
 * Builds a resolver that splits an attribute link on the project's prefix character and resolves
 * each piece on its own. Pieces wrapped in double quotes come back as their inner text. Other
 * pieces go to a wrapped base resolver, which the factory sets up as a ReferencesResolver for the
 * same project and circuit. Whitespace around each piece is kept in the output, and the results
 * are joined again with the same delimiter.
 */
using ValdeVan.Common;
using System;
using System.Diagnostics;

namespace FTLib.ListAndTables
{
  public abstract class ReferencesResolverFactory
  {
    public static IAttributeLinkResolver ResolverWithQuotedText(FTProject project, FTCircuit circuit)
    {
      // With no project the delimiter stays '\0', so an ordinary link holds no delimiter and is
      // resolved whole as one token.
      char delimiter = '\0';

      if (project != null)
        delimiter = project.GetPrefixChar();

      return new ReferenceWithQuotedTextResolver(new ReferencesResolver(project, circuit), delimiter);
    }
  }

  /// <summary>
  /// Extracts string constants from link.
  /// </summary>
  public class ReferenceWithQuotedTextResolver : IAttributeLinkResolver
  {
    private readonly IAttributeLinkResolver _baseResolver;
    private readonly char _delimiter;

    /// <summary>
    /// Creates instance of ReferenceWithQuotedTextResolver.
    /// </summary>
    public ReferenceWithQuotedTextResolver(IAttributeLinkResolver baseResolver, char delimiter)
    {
      _baseResolver = baseResolver;
      _delimiter = delimiter;
    }

    /// <summary>
    /// Resolves '\"A\";b;c"d"'
    /// </summary>
    /// <param name="attributeLinkWithFixedTexts"></param>
    /// <param name="componentId"></param>
    /// <returns>'<ConstA>;[b];[c];<ConstD>'</returns>
    public string ResolveAttributeLink(string attributeLinkWithFixedTexts, long componentId)
    {
      if (string.IsNullOrWhiteSpace(attributeLinkWithFixedTexts))
        return attributeLinkWithFixedTexts;

      try
      {
        // With no delimiter present, the whole link is trimmed and resolved as a single token.
        if (!attributeLinkWithFixedTexts.Contains(_delimiter.ToString()))
          return ResolveToken(attributeLinkWithFixedTexts.Trim(), componentId, out _);

        string answer = string.Empty;
        bool globalFirst = true;
        // Empty entries are dropped here, unlike in the componentIds overload, because no index
        // has to line up with the pieces.
        foreach (string part in StringHelper.QuotedSplit(attributeLinkWithFixedTexts, _delimiter, StringSplitOptions.RemoveEmptyEntries))
        {
          string resolvedPart = ResolveToken(part, componentId, out var dummy);

          // The delimiter goes only between pieces, so the output has no leading or trailing
          // delimiter.
          if (globalFirst)
            globalFirst = false;
          else
            answer += _delimiter;
          answer += resolvedPart;
        }
        return answer;
      }
      catch (Exception e)
      {
        Trace.WriteLine("Exception in ReferenceWithQuotedTextResolver.ResolveAttributeLink: " + e.Message);
      }
      // Reached only after an exception has been logged; callers get null, not a partial answer.
      return null;
    }

    public string ResolveAttributeLink(string attributeLinkWithFixedTexts, long[] componentIds, out bool resolved)
    {
      resolved = true;

      if (string.IsNullOrWhiteSpace(attributeLinkWithFixedTexts))
        return attributeLinkWithFixedTexts;

      try
      {
        string answer = string.Empty;
        if (!attributeLinkWithFixedTexts.Contains(_delimiter.ToString()))
        {
          var id = -1L;

          if (componentIds != null && componentIds.Length > 0)
            id = componentIds[0];

          answer = ResolveToken(attributeLinkWithFixedTexts.Trim(), id, out var res);

          if (!res)
            resolved = false;
        }
        else
        {
          int i = 0;
          var globalFirst = true;
          // StringSplitOptions.None keeps empty pieces, so piece i still pairs with
          // componentIds[i].
          foreach (string part in StringHelper.QuotedSplit(attributeLinkWithFixedTexts, _delimiter, StringSplitOptions.None))
          {
            // The id is chosen per piece: with ids {5,7} and three pieces, the pieces get 5, 7 and
            // then 5 again. A null or empty array gives -1.
            var id = -1L;
            if (componentIds != null && componentIds.Length > 0)
              if (componentIds.Length > i)
                id = componentIds[i];
              else
                id = componentIds[0];

            string resolvedPart = ResolveToken(part, id, out var res);
            // One unresolved piece marks the whole link unresolved, but its empty or whitespace
            // text is still joined into the answer.
            if (!res)
              resolved = false;

            if (globalFirst)
              globalFirst = false;
            else
              answer += _delimiter;
            answer += resolvedPart;
            i++;
          }
        }
        return answer;
      }
      catch (Exception e)
      {
        resolved = false;
        Trace.WriteLine("Exception in ReferenceWithQuotedTextResolver.ResolveAttributeLink: " + e.Message);
      }
      return null;
    }

    private string ResolveToken(string token, long componentId, out bool resolved)
    {
      resolved = false;

      // A blank token is returned unchanged and reported as unresolved.
      if (string.IsNullOrWhiteSpace(token))
        return token;

      // trim leadings and traillings with padding
      int beforeTrim = token.Length;
      // The trimmed padding is counted so it can be restored later: for `  "A" ` that is 2 leading
      // and 1 trailing, giving `  A `.
      token = token.TrimStart();
      int leadingPadding = beforeTrim - token.Length;

      beforeTrim = token.Length;
      token = token.TrimEnd();
      int trailingPadding = beforeTrim - token.Length;

      // resolving
      string result;
      // A token in double quotes is a literal, and its quotes are stripped without any lookup.
      if (token.StartsWith("\"")
        && token.EndsWith("\""))
      {
        result = token.Substring(1, token.Length - 2);
        resolved = true;
      }
      else
      {
        // A missing base resolver, or a null lookup result, yields an empty string and leaves
        // resolved false.
        result = _baseResolver?.ResolveAttributeLink(token, componentId);
        if (result == null)
          result = string.Empty;
        else
          resolved = true;
      }

      // restore padding
      if (leadingPadding > 0)
        result = result.PadLeft(result.Length + leadingPadding);
      if (trailingPadding > 0)
        result = result.PadRight(result.Length + trailingPadding);

      return result;
    }
  }
}
