using System;
using System.Collections.Generic;
using System.Linq;
using ValdeVan.FluidTools.FlexList.Base;

namespace FTLib.ListAndTables
{
  /// <summary>
  /// The root a flex list starts from: the circuits of a project, or the one circuit when there is
  /// no project, and the parts-list objects on them by the object classes the list definitions
  /// select (StaticPosNoProvider's default list names all of them).
  /// </summary>
  public class FlexListRootAdapter : IFlexListObject
  {
    public const string MainComponent = "main-component";
    public const string SubComponent = "sub-component";
    public const string PneumaticLine = "pneumatic-line";
    public const string HydraulicLine = "hydraulic-line";
    public const string ElectricalLine = "electrical-line";
    public const string TerminalStrip = "terminal-strip";
    public const string Cable = "cable";

    public static readonly string[] ObjectClassNames = { MainComponent, SubComponent, PneumaticLine, HydraulicLine, ElectricalLine, TerminalStrip, Cable };

    private readonly FTProject project;
    private readonly FTCircuit circuit;
    private readonly FlexListObjectClass objectClass;

    public FlexListRootAdapter(FTProject prj, FTCircuit circ)
    {
      project = prj;
      circuit = circ;
      string name = prj != null ? "project" : "circuit";
      objectClass = new FlexListObjectClass(name, name, "");
    }

    public FlexListObjectClass ObjectClass
    {
      get { return objectClass; }
    }

    public object WrappedObject
    {
      get { return project != null ? (object)project : circuit; }
    }

    public IPropertyValue GetPropertyValue(string propertyName, string dkiLanguage)
    {
      return FlexListPropertyValue.PropertyNotFound;
    }

    public IEnumerable<FlexListProperty> GetSupportedProperties()
    {
      return Enumerable.Empty<FlexListProperty>();
    }

    public IEnumerable<IFlexListObject> GetAllSubObjectsOf(FlexListObjectRequest selectParam)
    {
      foreach (FTCircuit circ in GetCircuits(selectParam.CircuitIDs))
      {
        foreach (FTObject obj in GetObjects(circ, selectParam.ObjectClass))
        {
          yield return new FlexListObjectAdapter(this, obj, circ, project, selectParam.ObjectClass);
        }
      }
    }

    public IEnumerable<FlexListObjectClass> GetSupportedSubClasses()
    {
      return ObjectClassNames.Select(name => new FlexListObjectClass(name, name, ""));
    }

    public IFlexListObject GetDummyObjectFor(FlexListObjectRequest selectParam)
    {
      if (Array.IndexOf(ObjectClassNames, selectParam.ObjectClass) < 0)
        return null;
      return new FlexListObjectAdapter(this, null, null, project, selectParam.ObjectClass);
    }

    /// <summary>
    /// The adapters read the model on every request, so there is nothing to prepare.
    /// </summary>
    public void Initialize()
    {
    }

    /// <summary>
    /// The project's circuits, and the list's own circuit when the project does not hold it (as
    /// FTCircuit._f2fb4_ matches it); a null id list means all of them.
    /// </summary>
    private List<FTCircuit> GetCircuits(List<long> circuitIds)
    {
      List<FTCircuit> circuits = new List<FTCircuit>();
      if (project != null && project._f4252_ != null)
      {
        foreach (FTCircuit circ in project._f4252_)
          circuits.Add(circ);
      }
      if (circuit != null && !circuits.Contains(circuit))
        circuits.Add(circuit);
      if (circuitIds != null)
        circuits.RemoveAll(circ => !circuitIds.Contains(circ.ID));
      return circuits;
    }

    /// <summary>
    /// Components are classed as the drawing's selection filter classes them (FTCircuit._f2d34_),
    /// terminal strips by their type, lines by the medium of their connector.
    /// </summary>
    private static IEnumerable<FTObject> GetObjects(FTCircuit circ, string className)
    {
      if (circ.Components == null)
        yield break;
      switch (className)
      {
        case MainComponent:
        case SubComponent:
        case Cable:
          FTCircuit.ObjectTypes types = className == MainComponent ? FTCircuit.ObjectTypes.MainComponents :
            className == SubComponent ? FTCircuit.ObjectTypes.SubComponents : FTCircuit.ObjectTypes.Cables;
          foreach (FTComponent comp in circ.Components)
          {
            if (FTCircuit._f2d34_(comp, types, false, 0))
              yield return comp;
          }
          break;
        case TerminalStrip:
          foreach (FTComponent comp in circ.Components)
          {
            if (comp.ObjType == FTObject.ObjectType.TerminalStrip)
              yield return comp;
          }
          break;
        case PneumaticLine:
        case HydraulicLine:
        case ElectricalLine:
          FTObject.Domain domain = className == PneumaticLine ? FTObject.Domain.Pneumatic :
            className == HydraulicLine ? FTObject.Domain.Hydraulic : FTObject.Domain.Electric;
          // Lines hang on connectors; each is collected once, as ComputeBindingList does.
          List<FTLine> lines = new List<FTLine>();
          foreach (FTComponent comp in circ.Components)
          {
            foreach (FTConnector con in comp.GetAllConnectors())
            {
              if (con.line != null && !lines.Contains(con.line))
                lines.Add(con.line);
            }
          }
          foreach (FTLine line in lines)
          {
            if (line.connector != null && line.connector.domain == domain)
              yield return line;
          }
          break;
      }
    }
  }
}
