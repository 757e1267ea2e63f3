namespace FTLib
{
    // Members FTCircuit.ConnectorSearch (FindConnectedConnectors) and XMLInOut.CircuitReader read and no piece of FTConnector holds under any name.
    public partial class FTConnector
    {
        /// <summary>
        /// A connector inside a terminal group member that the connection search does not follow. Nothing in the first
        /// commit sets it.
        /// </summary>
        public bool is_internal = false;

        public partial class ConnectorGraphics
        {
            // Rotation of the connector's text in degrees (XMLInOut.CircuitReader takes it from the connector's text label when both
            // are unrotated); 0 = none. No other member holds it (_f3999_ is the terminal's own rotation).
            public double text_rotation = 0;
        }
    }
}
