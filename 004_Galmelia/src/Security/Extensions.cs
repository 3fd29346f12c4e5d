using System.Security;
using System.Net;

namespace Galmelia.Security
{
	#region Entering CryptoStrings through the gui

	public static class Extensions
	{

		/// <summary>
		/// Converts a securestring to a string.
		/// </summary>
		public static string ToPlainString(this SecureString secureStr)
		{
			// NetworkCredential copies the secure content into an ordinary managed string, which
			// stays in memory until collected.
			string plainStr = new NetworkCredential(string.Empty, secureStr).Password;
			return plainStr;
		}

		/// <summary>
		/// Converts a string to a securestring.
		/// </summary>
		public static SecureString ToSecureString(this string plainStr)
		{
			SecureString secStr = new SecureString();
			// Clearing a new instance leaves it empty; each character is then appended in order,
			// and a null input fails on ToCharArray.
			secStr.Clear();
			foreach (char c in plainStr.ToCharArray())
			{
				secStr.AppendChar(c);
			}
			return secStr;
		}


	}
	#endregion
}
