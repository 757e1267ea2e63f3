using System.Collections.Generic;
using ValdeVan.FluidTools.FlexList.Base;

namespace FTLib.ListAndTables
{
  /// <summary>
  /// Makes the root object a flex list is evaluated on (FTProject._f1de9_, FTCircuit.FlexList.Evaluate).
  /// The parts database rows are not read here: the project update copies them into the components'
  /// and lines' DKI attributes (FTCircuit._f2f7f_) before the lists are built, and the adapters read
  /// those attributes.
  /// </summary>
  public class FlexListAdapterFactory : IFlexListAdapterFactory
  {
    public IFlexListObject _f5d8b_(FTProject prj, FTCircuit circ, Dictionary<string, List<XMLInOut.DkiDbStruct>> dbStructs)
    {
      return new FlexListRootAdapter(prj, circ);
    }

    public IFlexListObject _f5d8c_(FTCircuit circ, FTProject prj, Dictionary<string, List<XMLInOut.DkiDbStruct>> dbStructs)
    {
      return new FlexListRootAdapter(prj, circ);
    }
  }
}
