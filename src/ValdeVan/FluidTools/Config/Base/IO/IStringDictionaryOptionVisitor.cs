using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Visit overload for string dictionary options.
    /// </summary>
    public interface IStringDictionaryOptionVisitor : IGenericOptionVisitor, _f5889_
    {
        void Visit(StringDictionaryOption option);
    }
}
