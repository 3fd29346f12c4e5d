using System;
using Galmelia.Reporting.DataAccess;
using Galmelia.Core;
using System.Runtime.InteropServices;

namespace Galmelia.Reporting
{
	/// <summary>
	/// This reporting calculator is used by the CO.
	/// </summary>
	[ComVisible(true), Guid("333441D7-A669-49b3-84E6-71803303788B")]
	public class ReportingCalculator : IReportingCalculator
	{
		#region private variables

		private string m_ConnectionString;

		#endregion

		public ReportingCalculator()
		{

		}

		public ReportingCalculator(string connectionString)
		{
			m_ConnectionString = connectionString;
		}

		public string ConnectionString
		{
			get { return m_ConnectionString; }
			set { m_ConnectionString = value; }
		}

		/// <summary>
		/// Gets a refund declaration and serializes it in XML.
		/// </summary>
		public string GetRefund(int reporterId, string countryCode, DateTime startDate, DateTime endDate, string additionalInfoXml)
		{
			//Create data access layer.
			RefundDataAccess refundDataAccess = new RefundDataAccess(m_ConnectionString);
			// The reporter and refund are loaded with the same connection string, which must be
			// set before this call.
			Period period = new Period(startDate, endDate);

			//Get the reporter
			ReporterDataAccess da = new ReporterDataAccess(m_ConnectionString);
			Reporter reporter = da.FindReporter(reporterId, false);

			//Find refund in database
			Country c = new Country(countryCode);
			Refund refundDeclaration = refundDataAccess.GetRefundDeclaration(reporter, c, period);

			//Save to xml.
			RefundXmlSerializer serializer = new RefundXmlSerializer(reporter, refundDeclaration);
			return serializer.Write();
		}

		public string SaveRefund(int reporterId, string countryCode, DateTime startDate, DateTime endDate, string additionalInfoXml)
		{

			//Create data access layer.
			RefundDataAccess refundDataAccess = new RefundDataAccess(m_ConnectionString);
			Period period = new Period(startDate, endDate);

			//Get the reporter
			ReporterDataAccess da = new ReporterDataAccess(m_ConnectionString);
			Reporter reporter = da.FindReporter(reporterId, false);

			//Find refund in database
			Country c = new Country(countryCode);
			Refund refundDeclaration = refundDataAccess.GetRefundDeclaration(reporter, c, period);

			// For NL the refund is still loaded, but an empty string is returned instead of XML;
			// the country code is compared without regard to case.
			if(countryCode.ToUpper() =="NL")
			{
				return string.Empty;
			}

			//Save to xml.
			RefundXmlSerializer serializer2 = new RefundXmlSerializer(reporter, refundDeclaration);
			return serializer2.Write();
		}
	}
}
