/*
 * Adds a Visit overload for ComponentLibraryStateListOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IComponentLibraryStateListOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(ComponentLibraryStateListOption option);
    }
}
