/*
 * Adds a Visit overload for StringDictionaryOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IStringDictionaryOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(StringDictionaryOption option);
    }
}
