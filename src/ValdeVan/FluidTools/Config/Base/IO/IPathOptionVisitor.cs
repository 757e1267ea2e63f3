/*
 * Adds a Visit overload for PathOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IPathOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(PathOption option);
    }
}
