namespace FTLib
{
    /// <summary>Angle units; files carry them as the strings of FTConvert.GetUnitAngleStr.</summary>
    public enum FTUnitAngle : int
    {
        Unit_deg,
        Unit_rad
    }

    /// <summary>ApparentPower units; files carry them as the strings of FTConvert.GetUnitApparentPowerStr.</summary>
    public enum FTUnitApparentPower : int
    {
        Unit_va,
        Unit_kva
    }

    /// <summary>Area units; files carry them as the strings of FTConvert.GetUnitAreaStr.</summary>
    public enum FTUnitArea : int
    {
        Unit_mm2,
        Unit_cm2,
        Unit_in2
    }

    /// <summary>Capacitance units; files carry them as the strings of FTConvert.GetUnitCapacitanceStr.</summary>
    public enum FTUnitCapacitance : int
    {
        Unit_F,
        Unit_mF,
        Unit_uF,
        Unit_nF
    }

    /// <summary>Compressibility units; files carry them as the strings of FTConvert.GetUnitCompressibilityStr.</summary>
    public enum FTUnitCompressibility : int
    {
        Unit_MPa_min2_l2,
        Unit_bar_min2_l2,
        Unit_psi_min2_usgal2,
        Unit_psi_min2_ukgal2
    }

    /// <summary>Current units; files carry them as the strings of FTConvert.GetUnitCurrentStr.</summary>
    public enum FTUnitCurrent : int
    {
        Unit_A,
        Unit_mA,
        Unit_uA
    }

    /// <summary>Density units; files carry them as the strings of FTConvert.GetUnitDensityStr.</summary>
    public enum FTUnitDensity : int
    {
        Unit_kg_m3,
        Unit_lb_ft3
    }

    /// <summary>DragCoefficient units; files carry them as the strings of FTConvert.GetUnitDragCoefficientStr.</summary>
    public enum FTUnitDragCoefficient : int
    {
        Unit_N_s_m,
        Unit_lbf_s_in,
        Unit_lbf_s_ft
    }

    /// <summary>Dynamic units; files carry them as the strings of FTConvert.GetUnitDynamicStr.</summary>
    public enum FTUnitDynamic : int
    {
        Unit_m_ss,
        Unit_in_ss,
        Unit_ft_ss
    }

    /// <summary>DynamicViscosity units; files carry them as the strings of FTConvert.GetUnitDynamicViscosityStr.</summary>
    public enum FTUnitDynamicViscosity : int
    {
        Unit_N_m_s_rad,
        Unit_dN_m_s_rad,
        Unit_in_lb_s_rad,
        Unit_ft_lb_s_rad
    }

    /// <summary>Efficiency units; files carry them as the strings of FTConvert.GetUnitEfficiencyStr.</summary>
    public enum FTUnitEfficiency : int
    {
        Unit_precent
    }

    /// <summary>Flow units; files carry them as the strings of FTConvert.GetUnitFlowStr.</summary>
    public enum FTUnitFlow : int
    {
        Unit_l_min,
        Unit_us_gal_min,
        Unit_uk_gal_min,
        Unit_cfm,
        Unit_g_s,
        Unit_scfm
    }

    /// <summary>Force units; files carry them as the strings of FTConvert.GetUnitForceStr.</summary>
    public enum FTUnitForce : int
    {
        Unit_N,
        Unit_lbf,
        Unit_kN
    }

    /// <summary>Frequency units; files carry them as the strings of FTConvert.GetUnitFrequencyStr.</summary>
    public enum FTUnitFrequency : int
    {
        Unit_Hz,
        Unit_kHz
    }

    /// <summary>GravityAcceleration units; files carry them as the strings of FTConvert.GetUnitGravityAccelerationStr.</summary>
    public enum FTUnitGravityAcceleration : int
    {
        Unit_ms2
    }

    /// <summary>Inductance units; files carry them as the strings of FTConvert.GetUnitInductanceStr.</summary>
    public enum FTUnitInductance : int
    {
        Unit_H,
        Unit_mH,
        Unit_uH
    }

    /// <summary>Inertia units; files carry them as the strings of FTConvert.GetUnitInertiaStr.</summary>
    public enum FTUnitInertia : int
    {
        Unit_kg_m2,
        Unit_lb_ft2
    }

    /// <summary>KinematicViscosity units; files carry them as the strings of FTConvert.GetUnitKinematicViscosityStr.</summary>
    public enum FTUnitKinematicViscosity : int
    {
        Unit_m2_s,
        Unit_mm2_s,
        Unit_ft2_s,
        Unit_in2_s,
        Unit_cSt
    }

    /// <summary>Mass units; files carry them as the strings of FTConvert.GetUnitMassStr.</summary>
    public enum FTUnitMass : int
    {
        Unit_kg,
        Unit_g,
        Unit_lbs
    }

    /// <summary>Power units; files carry them as the strings of FTConvert.GetUnitPowerStr.</summary>
    public enum FTUnitPower : int
    {
        Unit_w,
        Unit_kw,
        Unit_mw
    }

    /// <summary>Pressure units; files carry them as the strings of FTConvert.GetUnitPressureStr.</summary>
    public enum FTUnitPressure : int
    {
        Unit_bar,
        Unit_hPa,
        Unit_kPa,
        Unit_MPa,
        Unit_psi,
        Unit_inHg,
        Unit_mmHg
    }

    /// <summary>ReactivePower units; files carry them as the strings of FTConvert.GetUnitReactivePowerStr.</summary>
    public enum FTUnitReactivePower : int
    {
        Unit_var,
        Unit_kvar
    }

    /// <summary>Resistance units; files carry them as the strings of FTConvert.GetUnitResistanceStr.</summary>
    public enum FTUnitResistance : int
    {
        Unit_Ohm,
        Unit_kOhm,
        Unit_MOhm
    }

    /// <summary>Resistivity units; files carry them as the strings of FTConvert.GetUnitResistivityStr.</summary>
    public enum FTUnitResistivity : int
    {
        Unit_Ohm_mm2_m,
        Unit_uOhm_m
    }

    /// <summary>Rot units; files carry them as the strings of FTConvert.GetUnitRotStr.</summary>
    public enum FTUnitRot : int
    {
        Unit_Rot,
        Unit_rpm,
        Unit_Rot_s,
        Unit_rad_s
    }

    /// <summary>SpecificHeat units; files carry them as the strings of FTConvert.GetUnitSpecificHeatStr.</summary>
    public enum FTUnitSpecificHeat : int
    {
        Unit_J_kg_K,
        Unit_kJ_kg_K,
        Unit_btu_lb_r
    }

    /// <summary>Speed units; files carry them as the strings of FTConvert.GetUnitSpeedStr.</summary>
    public enum FTUnitSpeed : int
    {
        Unit_m_s,
        Unit_km_h,
        Unit_in_s,
        Unit_ft_s,
        Unit_mph
    }

    /// <summary>Temperature units; files carry them as the strings of FTConvert.GetUnitTemperatureStr.</summary>
    public enum FTUnitTemperature : int
    {
        Unit_K,
        Unit_F,
        Unit_C
    }

    /// <summary>Time units; files carry them as the strings of FTConvert.GetUnitTimeStr.</summary>
    public enum FTUnitTime : int
    {
        Unit_s,
        Unit_ms,
        Unit_min,
        Unit_h
    }

    /// <summary>Torque units; files carry them as the strings of FTConvert.GetUnitTorqueStr.</summary>
    public enum FTUnitTorque : int
    {
        Unit_N_m,
        Unit_dN_m,
        Unit_in_lb,
        Unit_ft_lb
    }

    /// <summary>ValveLeakageCoefficient units; files carry them as the strings of FTConvert.GetUnitValveLeakageCoefficientStr.</summary>
    public enum FTUnitValveLeakageCoefficient : int
    {
        Unit_l_min_bar,
        Unit_us_gal_min_psi,
        Unit_uk_gal_min_psi
    }

    /// <summary>Voltage units; files carry them as the strings of FTConvert.GetUnitVoltageStr.</summary>
    public enum FTUnitVoltage : int
    {
        Unit_V,
        Unit_mV,
        Unit_uV
    }

    /// <summary>VoltageContactRate units; files carry them as the strings of FTConvert.GetUnitVoltageContactRateStr.</summary>
    public enum FTUnitVoltageContactRate : int
    {
        Unit_V_us
    }

    /// <summary>Volume units; files carry them as the strings of FTConvert.GetUnitVolumeStr.</summary>
    public enum FTUnitVolume : int
    {
        Unit_l,
        Unit_cm3,
        Unit_dm3,
        Unit_US_gal,
        Unit_UK_gal,
        Unit_in3,
        Unit_ft3
    }

}
