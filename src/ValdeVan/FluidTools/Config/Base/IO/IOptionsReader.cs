/*
 * Declares loading option values into an OptionsCollection, with a settable AppName and a bool
 * result.
 */
using ValdeVan.FluidTools.Config.Base.Options;
using System.Xml.Serialization;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public interface IOptionsReader
    {
        string AppName { get; set; }
        bool LoadValuesInto(OptionsCollection options);
    }
}
