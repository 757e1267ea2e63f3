using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Visit overload for rectangle options.
    /// </summary>
    public interface IRectangleOptionVisitor : IGenericOptionVisitor, _f5889_
    {
        void Visit(RectangleOption option);
    }
}
