/*
 * Extends the constrained generic option visitor with a Visit overload for MeasureOption.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IMeasureOptionVisitor : IConstrainedGenericOptionVisitor, IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(MeasureOption option);
    }
}
