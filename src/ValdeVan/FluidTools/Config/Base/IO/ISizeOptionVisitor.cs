using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Visit overload for size options.
    /// </summary>
    public interface ISizeOptionVisitor : IGenericOptionVisitor, _f5889_
    {
        void Visit(SizeOption option);
    }
}
