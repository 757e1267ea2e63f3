/*
 * Adds a Visit overload for TemplateTreeOption to the generic option visitor.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface ITemplateTreeOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit(TemplateTreeOption option);
    }
}
