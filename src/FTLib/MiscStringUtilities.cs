using System;
using System.Text;

namespace FTLib.Utilities
{
	/// <summary>String helpers that Util calls under Utilities.MiscStringUtilities.</summary>
	public static class MiscStringUtilities
	{
		/// <summary>The text's UTF-8 bytes in Base64 (Util.GetUserWSID encodes the user's SID with it).</summary>
		public static string Base64Encode(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}
	}
}
