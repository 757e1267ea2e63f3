using System.Collections.Generic;

namespace FTLib
{
    /// <summary>
    /// A circuit's fault scenario (the faults section XMLInOut.CircuitReader reads): its key, whether the
    /// circuit becomes read-only, and the faults, each with its targets (a component or line by
    /// id), the target's parameters and the settings to apply to them.
    /// </summary>
    public class FaultData
    {
        public class Scenario
        {
            public class Fault
            {
                public class Target
                {
                    public class Setting
                    {
                        public string ident = null;
                        public string value = null;
                        public string unit = null;
                    }

                    public long ID = 0;
                    public Dictionary<string, FTKB.FTClass.FTParameter> parameters = null;
                    public List<Setting> settings = null;
                }

                public List<Target> targets = new List<Target>();
            }

            public string key = null;
            public bool ReadOnly = false;
            public List<Fault> faults = new List<Fault>();
        }
    }
}
