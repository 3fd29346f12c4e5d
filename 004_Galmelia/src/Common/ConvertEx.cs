/*
 * Static helpers that turn strings and numbers into other forms, mostly for building SQL text and
 * XML content. The helpers wrapped in try catch every exception and return a fallback (0.0, false
 * or an empty string) instead of throwing.
 */
using System;
using System.Globalization;

namespace Galmelia.Common
{
	public class ConvertEx
	{
		public ConvertEx()
		{
		}

		public static double StringToFloat(string Value)
		{
			try
			{
				return Convert.ToDouble(Value);
			}
			catch
			{
				return 0.0;
			}
		}

		public static bool IsInteger(string Value)
		{
			try
			{
				// Values outside the Int32 range, or with a decimal part such as "1.5", give
				// false.
				Convert.ToInt32(Value);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static string DoubleToSQLStr(double aValue, int decimalCount)
		{
			try
			{
				string format = "";
				format = "0.";
				for (int num = 0; num < decimalCount; num++)
				{
					format += "0";
				}
				// The fixed en-US culture always uses a dot as the decimal separator: 3.14159 with
				// two decimals uses the format "0.00" and gives "3.14".
				return aValue.ToString(format, CultureInfo.CreateSpecificCulture("en-US"));
			}
			catch
			{
				return "";
			}
		}

		public static string DateTimeToSQLStr(DateTime aDateTime)
		{
			try
			{
				// The date is wrapped in # delimiters in year-month-day form, and the time of day
				// is dropped.
				string text = "#" + aDateTime.ToString("yyyy-MM-dd") + "#";
				return text;
			}
			catch
			{
				return "";
			}
		}

		public static string ConvertToSQLHarmlessString(string inputString)
		{
			if (inputString != null)
			{
				inputString = inputString.Replace("'", "''");
				// Quotes are doubled first, then each listed fragment is removed. Matching is
				// case-sensitive, so "DROP" stays while "drop" is removed.
				string[] array = new string[7] { "select", "drop", ";", "--", "insert", "delete", "xp_" };
				for (int i = 1; i <= array.Length; i++)
				{
					inputString = inputString.Replace(array[i - 1], "");
				}
				return inputString;
			}
			return "";
		}

		public static string CheckXMLData(string xmlData)
		{
			string text = xmlData;
			// The ampersand is escaped first so that the entities added afterwards are not escaped
			// a second time.
			text = text.Replace("&", "&amp;");
			text = text.Replace("<", "&lt;");
			text = text.Replace(">", "&gt;");
			text = text.Replace("\"", "&quot;");
			text = text.Replace("'", "&apos;");
			return text;
		}

		public static string DecodeXMLData(string xmlData)
		{
			string text = xmlData;
			// The ampersand is decoded last, so "&amp;lt;" turns into "&lt;" instead of "<".
			text = text.Replace("&lt;", "<");
			text = text.Replace("&gt;", ">");
			text = text.Replace("&quot;", "\"");
			text = text.Replace("&apos;", "'");
			text = text.Replace("&amp;", "&");
			return text;
		}
	}
}
