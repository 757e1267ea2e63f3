using System;

namespace FTLib
{
	public static partial class FTCompare
	{
		/// <summary>
		/// True when text holds one of the placeholder variables (SharedResources.PlaceholderVariables,
		/// e.g. FTConst.TitleBlockPageNumber), which are replaced by their values when displayed.
		/// </summary>
		public static bool IsPlaceholder(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			foreach (SharedResources.PlaceholderVariable placeholder in SharedResources.PlaceholderVariables)
			{
				if (!string.IsNullOrEmpty(placeholder.@var) && text.IndexOf(placeholder.@var, StringComparison.Ordinal) >= 0)
					return true;
			}
			return false;
		}
	}
}
