// Copies of FTCircuit's nested types that clash with the ones the build uses. Left out of the build
// (see README); kept here as they stood in the first commit:
// AttributeDisplay and SymbolVariant from FTCircuit.StateAndConstructors.cs (the build uses FTCircuit.ComponentList.cs's, which FTTreeNode calls),
// DefaultView from FTCircuit.HelperTypes.cs (the build uses FTCircuit.StateAndConstructors.cs's, the type of _f2e2c_).
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
	public partial class FTCircuit
	{
		public class AttributeDisplay  // Inter-circuit linkage
		{
			public string _f2048_;                                           // The linked component designation
			public Rectangle _f2049_ = new Rectangle();       // Rectangle of the linked component at the time it was last seen
			public string _f1150_;                                           // The linked circuit file name
			public FTCircuit _f204b_;                                    // The linked circuit
			public long _f204c_;
		}
		public class SymbolVariant
		{
			public bool _f2243_;
			public bool _f2244_;

			public bool _f2245_;
			public bool _f2246_;

			public List<CircuitTextComparer> _f2247_ = new List<CircuitTextComparer>();
		}
        public enum DefaultView { Circuit, Nodes };
	}
}
