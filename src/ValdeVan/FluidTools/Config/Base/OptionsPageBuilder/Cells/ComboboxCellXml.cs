/*
 * Describes a combobox cell. It only fixes the type attribute to "combobox" and forwards the
 * option and column span to OptionCellXml, adding no attributes of its own.
 */
namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class ComboboxCellXml : OptionCellXml
    {
        #region Construction


        public ComboboxCellXml(string option, int colSpan)
            : base("combobox", option, colSpan)
        {
        }

        public ComboboxCellXml(string option)
            : this(option, 0)
        {
        }


        #endregion // Construction
    }
}
