// Stand-in for the Softing OPC toolbox (namespace Softing.OPCToolbox): the result codes, qualities,
// states and the value type that src/cOPCDAReadWrite.cs uses. Only the members it calls, plus the
// error codes the stand-in's item store (ItemStore.cs) hands back.
using System;

namespace Softing.OPCToolbox
{
    /// <summary>OPC quality of a value.</summary>
    public enum EnumQuality
    {
        GOOD = 0xC0,
        QUALITY_NOT_SET = 0xFFFF
    }

    /// <summary>Result codes (HRESULTs): negative ones are failures.</summary>
    public enum EnumResultCode
    {
        S_OK = 0,
        S_FALSE = 1,
        E_FAIL = unchecked((int)0x80004005),
        E_BADTYPE = unchecked((int)0xC0040004),
        E_BADRIGHTS = unchecked((int)0xC0040006),
        E_UNKNOWNITEMID = unchecked((int)0xC0040007)
    }

    public static class ResultCode
    {
        public static bool FAILED(int result)
        {
            return result < 0;
        }
    }

    /// <summary>Connection state of a session, subscription or item.</summary>
    public enum EnumObjectState
    {
        DISCONNECTED,
        CONNECTED,
        ACTIVATED
    }

    public enum EnumAccessRights
    {
        READABLE = 1,
        WRITEABLE = 2,
        READWRITEABLE = 3
    }

    public enum EnumOPCSpecification
    {
        DA30 = 3
    }

    /// <summary>A value with its quality and time stamp.</summary>
    public class ValueQT
    {
        public ValueQT(object data, EnumQuality quality, DateTime timeStamp)
        {
            Data = data;
            Quality = quality;
            TimeStamp = timeStamp;
        }

        public object Data { get; private set; }

        public EnumQuality Quality { get; private set; }

        public DateTime TimeStamp { get; private set; }
    }
}
