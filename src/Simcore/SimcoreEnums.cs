namespace Simcore
{
    /// <summary>
    /// Integration method of a simulation run, handed to setSimOptions as a 32-bit integer
    /// (SimUnit.ToString and SimUnit.ToIntegratorMethod convert it to and from its name).
    /// </summary>
    public enum IntegratorMethod
    {
        AUTO = 0,
        FORWARD_EULER = 1,
        CVODE_BDF = 2,
        RADAU5 = 3,
        LSODE_BDF = 4,
        LSODE_ADAMS = 5,
        LSODA = 6,
        DASPK = 7,
        IDA = 8,
        DOPRI5 = 9,
        DOPRI853 = 10,
        CVODE_ADAMS = 11,
        TRAP_INLINED = 12,
        EULER_INLINED = 13
    }

    /// <summary>
    /// Negative return codes of the simulation core. InitOutput and SetVarsToWatch pass the core's
    /// result on as a ReturnCode; 0 and above mean success.
    /// </summary>
    public enum ReturnCode
    {
        /// <summary>The call was refused; getErrorString tells why.</summary>
        ERROR = -1,
        /// <summary>instantiateModel: the precompiled model was built for another simcore library.</summary>
        MODELGUIDS_NOT_IDENTICAL = -2
    }
}
