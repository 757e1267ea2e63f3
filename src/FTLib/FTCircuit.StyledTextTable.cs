namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// The styled-text rows a text box may carry (FTComponent.RealExtent FTTextBox.StyledTextRows). Nothing in the first
		/// commit reads a member of it or fills it, so it has none (the plainest type the use needs).
		/// </summary>
		public class StyledTextTable { }
	}
}
