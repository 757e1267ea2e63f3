namespace FTLib
{
    /// <summary>
    /// Connector values that only the circuit file's reader (XMLInOut.13) and writer (XMLInOut.21)
    /// use and no other member holds.
    /// </summary>
    public partial class FTConnector
    {
        public string instance_name = null;    // reset to the connector name for SwitchConfigurator files
        public bool is_relative = false;       // placed relative to its component (mirrored graphics are written from a re-positioned clone)
        public bool needs_transform = false;   // legacy connectors still to be scaled to the circuit's line scale
    }
}
