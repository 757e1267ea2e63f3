/*
 * Declares file-based template operations: checking, naming and renaming a template file,
 * rendering a preview bitmap at a given size, collecting TemplateInfo, and creating a new
 * TemplateFile.
 */
using System.Drawing;
using ValdeVan.FluidTools.Config.Base.Templates;

namespace ValdeVan.FluidTools.Config.Base.Templates
{
    public interface ITemplateItemService
    {
        bool IsValidTemplate(string fileName);
        string GetTemplateName(string fileName);
        bool RenameTemplate(string fileName, string name);
        Bitmap CreatePreview(string fileName, Size size);
        TemplateInfo CollectTemplateInfo(string fileName);
        bool Renamable(string fileName);
        bool CanCreateNewTemplate();
        TemplateFile CreateNewTemplate();
    }
}
