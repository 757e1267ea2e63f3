using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Visit overload for translation table state list options.
    /// </summary>
    public interface ITranslationTableStateListOptionVisitor : IGenericOptionVisitor, _f5889_
    {
        void Visit(TranslationTableStateListOption option);
    }
}
