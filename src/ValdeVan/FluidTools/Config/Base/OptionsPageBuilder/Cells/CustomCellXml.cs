/*
 * Describes a custom cell. It only fixes the type attribute to "custom" and forwards the option
 * and column span to OptionCellXml, with no attributes of its own.
 */
namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells
{
    public class CustomCellXml : OptionCellXml
    {
        #region Construction


        public CustomCellXml(string option, int colSpan)
            : base("custom", option, colSpan)
        {
        }


        public CustomCellXml(string option)
            : this(option, 0)
        {
        }


        #endregion // Construction
    }
}
