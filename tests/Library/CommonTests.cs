/*
 * Checks the Galmelia.Common helpers with fixed inputs: value conversion with SQL and XML quoting,
 * number parsing under changing cultures, a power function, and registry reads and writes under a
 * throwaway key of HKEY_CURRENT_USER.
 */
using System;
using System.Globalization;
using System.Threading;
using Galmelia.Common;
using Microsoft.Win32;
using Xunit;

namespace Galmelia.Tests.Library
{
    public class CommonTests
    {
        [Fact]
        public void ConvertExConvertsAndQuotes()
        {
            Assert.False(ConvertEx.IsInteger("12a"));
            // 1234.5678 rounded to 2 decimals gives "1234.57", written with a dot.
            Assert.Equal("1234.57", ConvertEx.DoubleToSQLStr(1234.5678, 2));
            Assert.Equal("#2024-03-01#", ConvertEx.DateTimeToSQLStr(new DateTime(2024, 3, 1)));
            // The quote is doubled, and the semicolon and the word drop are removed, which leaves
            // two spaces before table.
            Assert.Equal("O''Brien  table x", ConvertEx.ConvertToSQLHarmlessString("O'Brien; drop table x"));
            Assert.Equal("&lt;a b=&apos;&amp;&quot;&gt;", ConvertEx.CheckXMLData("<a b='&\">"));
            Assert.Equal("<a b='&\">", ConvertEx.DecodeXMLData("&lt;a b=&apos;&amp;&quot;&gt;"));
        }

        [Fact]
        public void NumberParsingFollowsTheCurrentCulture()
        {
            // The culture belongs to the thread, so the finally block restores it for the tests
            // that follow.
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(1.5, ConvertEx.StringToFloat("1,5"));
                Assert.Equal(1234.56, StringToDouble.ConvertToDouble("1.234,56"));
                // The SQL text keeps a dot even under de-DE.
                Assert.Equal("0.5", ConvertEx.DoubleToSQLStr(0.5, 1));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                // Under en-US the comma is a group separator, so "1,5" reads as 15, and unparsable
                // text gives 0 rather than an exception.
                Assert.Equal(15, ConvertEx.StringToFloat("1,5"));
                Assert.Equal(0, ConvertEx.StringToFloat("abc"));
                // StringToDouble still reads the European form as 1234.56 under en-US, unlike
                // StringToFloat, which follows the culture.
                Assert.True(StringToDouble.TryParse("1.234,56", out double value));
                Assert.Equal(1234.56, value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void PowerOfNegativeBaseTakesItsSignFromTheExponent()
        {
            // With a negative base, an odd exponent gives a negative result and an even one a
            // positive result, compared to 10 decimals.
            Assert.Equal(-8, MathEx.Power(-2, 3), 10);
            Assert.Equal(4, MathEx.Power(-2, 2), 10);
            // Zero to a negative power gives 0, and a fractional exponent on a negative base
            // throws exactly Exception.
            Assert.Equal(0, MathEx.Power(0, -1));
            Assert.Throws<Exception>(() => MathEx.Power(-2, 0.5));
        }

        [Fact]
        public void RegistrySettingsAreReadWhereTheyAreWritten()
        {
            string path = @"Software\GalmeliaTests" + Guid.NewGuid().ToString("N");
            Registry.CurrentUser.CreateSubKey(path).Close();
            try
            {
                Assert.True(RegUtils.WriteSettingToRegistry(Registry.CurrentUser, path, "Server", "localhost"));
                Assert.Equal("localhost", RegUtils.ReadStringRegistrySetting(Registry.CurrentUser, path, "Server", "none"));
                Assert.Equal(7, RegUtils.ReadIntegerRegistrySetting(Registry.CurrentUser, path, "Port", 7));
                // The read with default 7 left 7 in place, so a read with default 9 still gives 7.
                Assert.Equal(7, RegUtils.ReadIntegerRegistrySetting(Registry.CurrentUser, path, "Port", 9));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path);
            }
            // Once the key is gone, writing returns false, and the reads give -1 and an empty
            // string instead of their defaults.
            Assert.False(RegUtils.WriteSettingToRegistry(Registry.CurrentUser, path, "Server", "localhost"));
            Assert.Equal(-1, RegUtils.ReadIntegerRegistrySetting(Registry.CurrentUser, path, "Port", 7));
            Assert.Equal("", RegUtils.ReadStringRegistrySetting(Registry.CurrentUser, path, "Server", "none"));
        }
    }
}
