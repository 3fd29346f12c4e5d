/*
 * Parses numbers written with either a dot or a comma as separator. The last dot or comma is taken
 * as the decimal point and rewritten to the current culture's separator. Every earlier dot or
 * comma is dropped as a thousands mark.
 */
using System;
using System.Threading;

namespace Galmelia.Common
{
	public static class StringToDouble
	{
		public static bool TryParse(string doubleAsString, out double value)
		{
			string text = CleanDoubleAsString(doubleAsString);
			return double.TryParse(text, out value);
		}

		public static double ConvertToDouble(string doubleAsString)
		{
			string s = CleanDoubleAsString(doubleAsString);
			return Convert.ToDouble(s);
		}

		private static string CleanDoubleAsString(string doubleAsString)
		{
			string numberDecimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			int num = -1;
			for (int i = 0; i < doubleAsString.Length; i++)
			{
				// The scan runs from the end, so in "1.234,56" the comma at index 5 is the decimal
				// point. A lone separator always counts as decimal, so "1,000" parses as one.
				int index = doubleAsString.Length - i - 1;
				char c = doubleAsString[index];
				if (c == '.' || c == ',')
				{
					num = index;
					break;
				}
			}
			if (num < 0)
			{
				return doubleAsString;
			}
			for (int j = 0; j < num; j++)
			{
				int index2 = num - j - 1;
				char c2 = doubleAsString[index2];
				if (c2 == '.' || c2 == ',')
				{
					doubleAsString = doubleAsString.Remove(index2, 1);
					// The "_" placeholder keeps indexes unchanged while scanning. The final
					// Replace also removes any "_" that was already in the input.
					doubleAsString = doubleAsString.Insert(index2, "_");
				}
			}
			doubleAsString = doubleAsString.Remove(num, 1);
			// "1.234,56" ends as "1234" plus the culture's separator plus "56".
			doubleAsString = doubleAsString.Insert(num, numberDecimalSeparator);
			doubleAsString = doubleAsString.Replace("_", string.Empty);
			return doubleAsString;
		}
	}
}
