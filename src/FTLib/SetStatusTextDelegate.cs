namespace FTLib
{
    /// <summary>
    /// Shows a status text while lines are routed (FTConnector.Connect and FTCircuit's line placement
    /// take it and hand it on).
    /// </summary>
    public delegate void SetStatusTextDelegate(string text);
}
