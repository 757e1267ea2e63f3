/*
 * Declares a template entry with a display name and state flags, tooltip text and an availability
 * check relative to a base path, plus copying and equality.
 */
namespace ValdeVan.FluidTools.Config.Base.Templates
{
    public interface ITemplateItem
    {
        string DisplayName { get; set; }
        bool Available { get; set; }
        bool Expanded { get; set; }
        bool ReadOnly { get; set; }
        bool Hidden { get; set; }
        bool Fixed { get; set; }
        string CreateToolTipInfo(string basePath);
        ITemplateItem CreateCopy();
        bool IsEqualTo(ITemplateItem other);
        void CheckAvailability(string basePath);
    }
}
