using System.Collections.Generic;
using ValdeVan.FluidTools.FlexList.Base;

namespace FTLib.ListAndTables
{
  /// <summary>
  /// Makes the root object a flex list is evaluated on: for a circuit within its project, or for a
  /// circuit alone when there is no project.
  /// </summary>
  public interface IFlexListAdapterFactory
  {
    IFlexListObject _f5d8b_(FTProject prj, FTCircuit circ, Dictionary<string, List<XMLInOut.DkiDbStruct>> dbStructs);

    IFlexListObject _f5d8c_(FTCircuit circ, FTProject prj, Dictionary<string, List<XMLInOut.DkiDbStruct>> dbStructs);
  }
}
