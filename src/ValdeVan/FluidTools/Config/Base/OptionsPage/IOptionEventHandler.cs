namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
    /// <summary>
    /// Callbacks raised by option cells. The Before event fires ahead of the value change and the
    /// After event follows it.
    /// </summary>
    public interface IOptionEventHandler
    {
        void OptionCellCreated(object sender, _c354_ eventArgs);

        void OptionClicked(object sender, _c354_ eventArgs);

        void AfterOptionValueChanged(object sender, _c354_ eventArgs);

        void BeforeOptionValueChanged(object sender, _c354_ eventArgs);
    }
}
