/*
 * Adds a Visit overload for TranslationTableStateListOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface ITranslationTableStateListOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(TranslationTableStateListOption option);
    }
}
