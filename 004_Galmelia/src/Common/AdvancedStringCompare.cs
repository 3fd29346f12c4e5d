/*
 * Fuzzy match used for names and addresses. Both strings are reduced to ASCII letters and digits
 * and upper-cased. Each distinct character of the first string is then counted wherever it occurs
 * in the second, and the total must reach a length-dependent share of the first string's length.
 * Order and position are ignored, and the test is asymmetric.
 */
using System;
using System.Text.RegularExpressions;

namespace Galmelia.Common
{
	internal sealed class AdvancedStringCompare
	{
		public static bool Compare_Strings_Advanced(string string1, string string2)
		{
			string1 = CleanString(string1).ToUpper();
			string2 = CleanString(string2).ToUpper();
			// If exactly one side is empty the result is false; if both are empty it is true,
			// because the threshold is then 0.
			if ((string.IsNullOrEmpty(string1) || string.IsNullOrEmpty(string2)) && string1 != string2)
			{
				return false;
			}
			int length = string1.Length;
			int num = GetPercentage(length);
			// Integer division truncates: "ACME" (4 characters, 70%) needs 4*70/100 = 2. Against
			// "Acma Corp" it counts A 2, C 2, M 1, E 0 = 5, so it matches.
			num = length * num / 100;
			int num2 = 0;
			char[] array = RemoveDuplicateChars(string1);
			for (int i = 0; i < array.Length; i++)
			{
				num2 += CountOccurencesOfChar(string2, array[i]);
			}
			return num2 >= num;
		}

		private static string CleanString(string aString)
		{
			return Regex.Replace(aString, "[^a-zA-Z0-9]+", string.Empty);
		}

		private static int GetPercentage(int aLength)
		{
			switch (aLength)
			{

			case 0:
				return 100;
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
				return 70;
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
				return 80;
			default:
				return 90;
			}
		}

		/// <summary>
		/// Keeps each character once, in order of first appearance: "ABBA" gives A, B. Without
		/// this, repeated letters in the first string would count the second string's letters more
		/// than once.
		/// </summary>
		private static char[] RemoveDuplicateChars(string key)
		{
			int length = key.Length;
			char[] array = new char[length];
			int num = 0;
			char[] array2 = new char[length];
			int num2 = 0;
			string text = key;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				bool flag = false;
				for (int j = 0; j < num; j++)
				{
					if (c == array[j])
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					array[num] = c;
					num++;
					array2[num2] = c;
					num2++;
				}
			}
			return new string(array2, 0, num2).ToCharArray();
		}

		private static int CountOccurencesOfChar(string instance, char c)
		{
			int num = 0;
			string text = instance;
			for (int i = 0; i < text.Length; i++)
			{
				char c2 = text[i];
				if (c == c2)
				{
					num++;
				}
			}
			return num;
		}
	}
}
