/*
 * Adds a Visit overload for RectangleOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IRectangleOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(RectangleOption option);
    }
}
