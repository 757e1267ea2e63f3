using ValdeVan.FluidTools.Config.Base.IO;

namespace FTLib.Options
{
    /// <summary>
    /// Visitor of a <see cref="DrawingLayersOption"/>: the FTLib settings readers and writers
    /// implement it, and the option hands itself to it in Accept.
    /// </summary>
    public interface IDrawingLayersOptionVisitor : IOptionVisitor
    {
        void Visit(DrawingLayersOption option);
    }

    /// <summary>
    /// Visitor of an <see cref="AutoAttribDisplayOption"/>: the FTLib XML settings reader and writer
    /// implement it, and the option hands itself to it in Accept.
    /// </summary>
    public interface IAutoAttribDisplayOptionVisitor : IOptionVisitor
    {
        void Visit(AutoAttribDisplayOption option);
    }
}
