/*
 * Declares an options page with a read-only Ident and a settable display name, description,
 * visibility and XML definition node.
 */
namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
    using System.Xml;

    public interface IOptionsPage
    {
        string Ident { get; }

        string DisplayName { get; set; }

        string Description { get; set; }

        bool Visible { get; set; }

        XmlNode DefinitionNode { get; set; }
    }
}
