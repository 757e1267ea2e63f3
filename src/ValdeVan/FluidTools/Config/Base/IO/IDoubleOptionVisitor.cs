/*
 * Extends the constrained generic option visitor with a Visit overload for DoubleOption.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IDoubleOptionVisitor : IConstrainedGenericOptionVisitor, IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(DoubleOption option);
    }
}
