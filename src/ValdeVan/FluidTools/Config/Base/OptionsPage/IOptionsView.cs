/*
 * Declares a view that returns an option's cell by ident and refreshes all options, a single
 * option, or a list of idents.
 */
using System.Collections.Generic;
namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
    public interface IOptionsView
    {
        object GetOptionCell(string ident);
        void UpdateOptionsView();
        void UpdateOptionsView(string optionIdent);
        void UpdateOptionsView(System.Collections.Generic.List<string> optionIdentList);
    }
}
