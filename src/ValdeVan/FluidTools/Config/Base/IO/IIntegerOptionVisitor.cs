/*
 * Extends the constrained generic option visitor with a Visit overload for IntegerOption.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IIntegerOptionVisitor : IConstrainedGenericOptionVisitor, IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(IntegerOption option);
    }
}
