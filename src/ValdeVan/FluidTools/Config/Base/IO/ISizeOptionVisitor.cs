/*
 * Adds a Visit overload for SizeOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface ISizeOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(SizeOption option);
    }
}
