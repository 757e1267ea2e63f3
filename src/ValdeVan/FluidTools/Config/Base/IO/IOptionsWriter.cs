/*
 * Declares saving a sequence of options, configured by AppName, FileName and a SaveDefaultValues
 * flag, with a bool result.
 */
namespace ValdeVan.FluidTools.Config.Base.IO
{
    using ValdeVan.FluidTools.Config.Base.Options;
    using System.Collections.Generic;

    public interface IOptionsWriter
    {
        string AppName { get; set; }

        string FileName { get; set; }

        bool SaveDefaultValues { get; set; }

        bool SaveValuesFrom(IEnumerable<IOption> options);
    }
}
