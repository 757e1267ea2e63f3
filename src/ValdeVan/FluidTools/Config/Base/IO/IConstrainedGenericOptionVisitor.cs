/*
 * Adds a generic Visit for ConstrainedGenericOption<T>, where T must implement IComparable<T> so
 * values can be compared.
 */
using ValdeVan.FluidTools.Config.Base.Options;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    using System;

    public interface IConstrainedGenericOptionVisitor : IGenericOptionVisitor, IOptionVisitor
    {
        void Visit<T>(ConstrainedGenericOption<T> option) where T : IComparable<T>;
    }
}
