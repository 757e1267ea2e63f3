using System;

namespace FTLib
{
	// Members FTCircuit.Warnings (CheckWarnings) and .CloneAndSelection (Clone) read and no piece of FTConnector holds
	// under any name (plain members).
	public partial class FTConnector
	{
		/// <summary>
		/// Wire data of a connector: where the wire leads (other wire and component IDs) and how
		/// the connector sits (at the component's border, belonging to the component).
		/// </summary>
		public class WireInfo
		{
			public bool connector_is_at_border = false;
			public long other_wire_id = 0;
			public long other_component_id = 0;
			public bool belongs_to_component = false;
		}

		/// <summary>
		/// Link of a connector to a component and one of its connectors, by ID (Clone remaps both).
		/// </summary>
		public class ConnectorLink
		{
			public long component_id = 0;
			public long connector_id = 0;
		}

		public bool is_container = false;
		public WireInfo wire_info = null;
		public ConnectorLink link = null;
	}
}
