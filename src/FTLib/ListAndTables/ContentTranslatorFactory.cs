using ValdeVan.Common;

namespace FTLib.ListAndTables
{
  /// <summary>
  /// Makes the translator a flex list of a circuit translates its cells with (FTCircuit._f2fb6_).
  /// </summary>
  public static class ContentTranslatorFactory
  {
    public static IContentTranslator GetTranslator(FTCircuit circ, FTProject prj = null)
    {
      return new CircuitContentTranslator(circ, prj);
    }
  }

  /// <summary>
  /// Translates over the circuit's (or its project's) translation table into the custom language,
  /// then "~" texts into the circuit's document language, as the circuit's texts are translated
  /// (FTCircuit._f2e62_ with the project's separator, SharedResources.TransDoc).
  /// </summary>
  public class CircuitContentTranslator : IContentTranslator
  {
    private readonly FTCircuit circuit;
    private readonly FTProject project;
    private SharedResources.TranslationTable table;

    public CircuitContentTranslator(FTCircuit circ, FTProject prj)
    {
      circuit = circ;
      project = prj;
      Refresh();
    }

    public bool IsEnabled
    {
      get { return table != null; }
    }

    public string TargetLanguage
    {
      get { return circuit._f2e4f_(project); }
    }

    public string CustomLanguage
    {
      get { return circuit._f2e4e_(project); }
    }

    public string ResolveTextId(string textId)
    {
      string text;
      if (table != null && textId != null && table.Texts.TryGetValue(textId, out text))
        return text;
      return null;
    }

    public string TranslateTildeText(string text)
    {
      return SharedResources.TransDoc(text, TargetLanguage, false);
    }

    public string Translate(string text)
    {
      return TranslateTildeText(FTCircuit._f2e62_(table, text, circuit._f2e60_(project)));
    }

    public void Refresh()
    {
      table = SharedResources.GetTranslationTable(circuit, project);
    }
  }
}
