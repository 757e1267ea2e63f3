namespace FTLib
{
	// A member XMLInOut.CircuitReader (the readable circuit reader) sets on a line parameter and that no piece holds under any name
	// (plain member of the type its use shows).
	public partial class FTKB
	{
		public partial class FTClass
		{
			public abstract partial class FTParameter
			{
				public string formula = null;   // the parameter's "formula" attribute in a circuit file (XMLInOut.CircuitReader)
			}
		}
	}
}
