/*
 * Adds a Visit overload for WindowStateListOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IWindowStateListOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(WindowStateListOption option);
    }
}
