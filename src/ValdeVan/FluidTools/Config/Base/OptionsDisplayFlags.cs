/*
 * Display flags for options: None, or ShowAllSettings as bit one.
 */
using System;
using ValdeVan.FluidTools.Config.Base;

namespace ValdeVan.FluidTools.Config.Base
{
    [Flags]
    public enum OptionsDisplayFlags
    {
        None = 0,
        ShowAllSettings = 1,
    }
}
