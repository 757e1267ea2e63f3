/*
 * Adds a Visit overload for DatabaseStateListOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IDatabaseStateListOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(DatabaseStateListOption option);
    }
}
