/*
 * Declares callbacks for when an option's cell is created, when it is clicked, and before and
 * after its value changes.
 */
namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
    public interface IOptionEventHandler
    {
        void OptionCellCreated(object sender, OptionChangedEventArgs eventArgs);

        void OptionClicked(object sender, OptionChangedEventArgs eventArgs);

        void AfterOptionValueChanged(object sender, OptionChangedEventArgs eventArgs);

        void BeforeOptionValueChanged(object sender, OptionChangedEventArgs eventArgs);
    }
}
