namespace ValdeVan.FluidTools.Config.Base.IO
{
    /// <summary>
    /// Base of every option visitor; an option hands itself to the typed Visit overload of the
    /// visitor interfaces derived from this one that the visitor implements.
    /// </summary>
    public interface IOptionVisitor
    {
    }
}
