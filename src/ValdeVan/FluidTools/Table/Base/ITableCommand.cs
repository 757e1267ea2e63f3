/*
 * Declares a table command with a single Execute method that returns a bool.
 */
namespace ValdeVan.FluidTools.Table.Base
{

    public interface ITableCommand
    {
        bool Execute();
    }
}
