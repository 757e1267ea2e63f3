// Types of FileDictionary's two properties (CircuitImportDxf.cs). The first commit holds neither
// class and uses no member of them: FileDictionary only stores what a caller sets there.
namespace FTLib.Controls
{
	/// <summary>The preview control shown beside a FileDictionary's file dialog.</summary>
	public class _f40c5_
	{
	}
}

namespace FTLib.OS
{
	/// <summary>The operating-system dialog a FileDictionary is shown through.</summary>
	public class _f3b7f_
	{
	}
}
