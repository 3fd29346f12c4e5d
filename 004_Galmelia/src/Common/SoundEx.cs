/*
 * Builds Soundex-style phonetic keys: one variant uses English letter codes, the other first
 * rewrites Dutch letter pairs. Both map each A–Z letter to the digit at its position in a code
 * string and skip other characters. Runs of one digit are collapsed, the first digit is replaced
 * by the string's first character, and the key is padded with zeros to at least four characters
 * but never cut. A string with no letters makes Substring(1) throw.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Galmelia.Common
{
	internal class SoundEx
	{
		/// <summary>
		/// Collapses a run of two or more equal digits into one, so "2230" becomes "230".
		/// </summary>
		private static readonly Regex simplify = new Regex("(\\d)\\1*D?\\1+", RegexOptions.Compiled);

		public string SoundEx_English(string s)
		{
			s = s.ToUpper();
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				int num = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(s[i]);
				if (num >= 0)
				{
					stringBuilder.Append("01230120022455012623010202"[num]);
				}
			}
			string text = stringBuilder.ToString();
			text = simplify.Replace(text, "$1").Substring(1);
			text = $"{s[0]}{text}";
			return text.PadRight(4, '0');
		}

		public string SoundEx_Dutch(string s)
		{
			// Pair rewrites are applied to the upper-cased string before coding and can change the
			// first character kept in the key: "CHRIS" becomes "GGRIS" and its key starts with G.
			Dictionary<string, string> dictionary = new Dictionary<string, string>{{ "QU", "KW" }, { "SCH", "SEE" }, { "KS", "XX" }, { "KX", "XX" }, { "KC", "KK" }, { "CK", "KK" }, { "DT", "TT" }, { "TD", "TT" }, { "CH", "GG" }, { "SZ", "SS" }, { "IJ", "YY" } };
			s = s.ToUpper();
			foreach (KeyValuePair<string, string> item in dictionary)
			{
				s = s.Replace(item.Key, item.Value);
			}
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				int num = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(s[i]);
				if (num >= 0)
				{
					stringBuilder.Append("01230420002566012723044802"[num]);
				}
			}
			string text = stringBuilder.ToString();
			text = simplify.Replace(text, "$1").Substring(1);
			text = $"{s[0]}{text}";
			return text.PadRight(4, '0');
		}
	}
}
