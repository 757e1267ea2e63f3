/*
 * Declares three small option interfaces: one accepts an option visitor, one exposes a list of
 * allowed values and their names, and one exposes an optional numeric minimum and maximum, each
 * also available as a string.
 */
using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public interface IVisitableByOptionVisitor
    {
        void Accept(IOptionVisitor visitor);
    }

    public interface IListBasedOption
    {
        System.Collections.Generic.List<string> GetValueRange();
        string GetValueRangeAsCommaSeparatedString();
        System.Collections.Generic.List<string> GetValueNames();
        string GetValueNamesAsCommaSeparatedString();
    }

    public interface IBoundedOption
    {
        bool HasMinimum();
        bool HasMaximum();
        double GetMinimum();
        double GetMaximum();
        string GetMinimumAsString();
        string GetMaximumAsString();
    }
}
