using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Visit overload for point options.
    /// </summary>
    public interface IPointOptionVisitor : IGenericOptionVisitor, _f5889_
    {
        void Visit(PointOption option);
    }
}
