using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Visit overload for database state list options.
    /// </summary>
    public interface IDatabaseStateListOptionVisitor : IGenericOptionVisitor, _f5889_
    {
        void Visit(DatabaseStateListOption option);
    }
}
