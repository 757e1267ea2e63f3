using System.Collections.Generic;

namespace FTLib
{
    /// <summary>
    /// Specification of one symbol as XMLInOut.XMLReadSymbolSpecs reads it from the symbol
    /// specification file (SharedResources.SymbolSpecification is keyed by its name).
    /// </summary>
    public class SymbolSpec
    {
        /// <summary>
        /// Connector remapping of older symbols, "symbol.connector" to the connector that replaces
        /// it. Nothing adds entries yet.
        /// </summary>
        public static Dictionary<string, string> CompatConnectionMapping = new Dictionary<string, string>();

        public string name;
        public FTComponent.DesignatingSystem designating_system;
        public string mo_class;
        public string designation;
        public string _f16b7_;
        public string _f3d38_;
        public Dictionary<string, string> connector_mapping;
        public bool _f3d39_;
        public DesignationPos _f3954_;
        public string connectors;
        public List<SymbolRequirement> requirements;
        public List<SymbolElement> _f3d3a_;
        public Dictionary<string, ConnectorTextPos> con_descr_pos;
        public int _f3d3b_;
        public int _f3d3c_;
    }

    /// <summary>
    /// A symbol the specified symbol requires, with the connector it is joined at.
    /// </summary>
    public class SymbolRequirement
    {
        public string mo_class;
        public string symbol;
        public string connector;
        public int count;
        public string _f3d36_;
    }

    /// <summary>
    /// An element of the symbol with its type and up to three pins.
    /// </summary>
    public class SymbolElement
    {
        public string type;
        public string pin1;
        public string pin2;
        public string pin3;
    }

    /// <summary>
    /// Position and alignment of a connector's description text.
    /// </summary>
    public class ConnectorTextPos
    {
        public PointD _f3d37_;
        public FTComponent.ComponentGraphics._f354f_ halign;
        public FTComponent.ComponentGraphics._f3550_ valign;
    }
}
