/*
 * Adds a Visit overload for PointOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IPointOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(PointOption option);
    }
}
