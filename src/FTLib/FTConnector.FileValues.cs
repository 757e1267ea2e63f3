namespace FTLib
{
    /// <summary>
    /// Connector values that only the circuit file's reader (XMLInOut.CircuitReader) and writer (XMLInOut.CircuitWriter)
    /// use and no other member holds.
    /// </summary>
    public partial class FTConnector
    {
        public string instance_name = null;    // reset to the connector name for SwitchConfigurator files
        public bool is_relative = false;       // placed relative to its component (mirrored graphics are written from a re-positioned clone)
        public bool needs_transform = false;   // legacy connectors still to be scaled to the circuit's line scale
            /// <summary>
        /// The connector's own rotation relative to its component (GraphProps._f3999_) is set back
        /// to none.
        /// </summary>
        public void ResetOrientation()
        {
            GraphProps._f3999_ = 0;
        }

        /// <summary>
        /// Scales the connector's position (GraphProps._f3997_) by the circuit's line scale; with
        /// scale_extent its extent too.
        /// </summary>
        public void Transform(double scale, bool scale_extent)
        {
            GraphProps._f3997_ = new PointD(GraphProps._f3997_.X * scale, GraphProps._f3997_.Y * scale);
            if (scale_extent)
                GraphProps.extent = new SizeD(GraphProps.extent.Width * scale, GraphProps.extent.Height * scale);
        }

        /// <summary>
        /// A connector placed relative to its component takes its place from it: the position
        /// becomes absolute (the component's origin added) and is_relative is cleared.
        /// </summary>
        public void UpdatePosition()
        {
            if (!is_relative || component == null || component.GraphProps == null)
                return;
            GraphProps._f3997_ = new PointD(GraphProps._f3997_.X + component.GraphProps.origin.X, GraphProps._f3997_.Y + component.GraphProps.origin.Y);
            is_relative = false;
        }
    }
}
