/*
 * Extends IOptionVisitor with a generic Visit for any GenericOption<T>.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IGenericOptionVisitor : IOptionVisitor
    {
        void Visit<T>(GenericOption<T> option);
    }
}
