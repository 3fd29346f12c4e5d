/*
 * COM-visible interface with a settable connection string and GetRefund. GetRefund takes a
 * reporter id, a country code, a date range and an XML string, and returns a string.
 */
using System;
using System.Runtime.InteropServices;

namespace Galmelia.Reporting
{
    [ComVisible(true)]
    [Guid("323441D7-A669-49b3-84E6-71803303788A")]
    public interface IReportingCalculator
    {
        string ConnectionString { get; set; }
        string GetRefund(int reporterId, string countryCode, DateTime startDate, DateTime endDate, string additionalInfoXml);
    }
}
