namespace FTLib
{
    /// <summary>
    /// Unit system of the program options; the options store it by member name
    /// (see LegacyRegistrySettingsReader: MetricMPa, MetricBar, ImperialUS, ImperialUK, UserDefined).
    /// FTKB.FTClass.ApplyUnitSystem sets the parameter units from it.
    /// </summary>
    public enum _f33c5_
    {
        UnitSystemMetricMPa,
        UnitSystemMetricBar,
        UnitSystemImperialUS,
        UnitSystemImperialUK,
        UnitSystemUserDefined
    }
}
