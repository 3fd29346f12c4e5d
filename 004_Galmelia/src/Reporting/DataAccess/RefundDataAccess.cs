/*
 * Builds a VAT refund declaration for one reporter and its child reporters, for a given refund
 * country and period. GetRefundDeclaration loads the reporting combinations flagged for refund and
 * reads every invoice line in the period. It keeps only lines whose VAT code, user and country
 * match one of those combinations through FindReportingCombination. Each kept line becomes a
 * RefundLine with supplier details, amounts in the declaration currency where possible, a
 * deduction percentage and the combination's refund type. All lines are wrapped in one Refund.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using Galmelia.Core;
using Galmelia.Core.Enums;
using Galmelia.Data;

namespace Galmelia.Reporting.DataAccess
{
    public class RefundDataAccess
    {
        /// <summary>
        /// The connection string to the Power Suite database
        /// </summary>
        private string m_ConnectionString;

        public RefundDataAccess(string connectionString)
        {
            m_ConnectionString = connectionString;
        }

        /// <summary>
        /// Linear search that returns the first combination whose VAT code matches ignoring case,
        /// whose user id is equal, and whose country text equals the ISO code of the given country.
        /// It returns null when none matches, which tells the caller to drop the invoice line.
        /// </summary>
        private ReportingCombination FindReportingCombination(List<ReportingCombination> reportingCombinations, string vatCode, int userId, Country country)
        {
            foreach (var reportingCombination in reportingCombinations)
            {
                if (string.Compare(reportingCombination.VATCode, vatCode, StringComparison.OrdinalIgnoreCase) == 0 && 
					reportingCombination.UserID == userId && 
					reportingCombination.Country == country.GetISOCode() )
                {
                    return reportingCombination;
                }
            }
            return null;
        }

        public Refund GetRefundDeclaration(Reporter reporter, Country refundCountry, Period refundPeriod)
        {
            List<RefundLine> refundLines = new List<RefundLine>();

            using (var dbHelper = new DataAccessHelper(m_ConnectionString))
            {
                var reporterDataAccess = new ReporterDataAccess(m_ConnectionString);
                // With children included, the list holds the reporter id followed by the ids of
                // every child already loaded in ChildReporters, recursively, for example "5, 7,
                // 9". It is placed straight inside the IN clause below.
                var reporterIds = reporterDataAccess.FormatReporterIdAsSQL(reporter, true);

                ReportingCombinationsDataAccess reportingCombinationsDataAccess = new ReportingCombinationsDataAccess(m_ConnectionString);
                // Passed to the combinations query so that only rows with RefundVATCode equal to 1
                // come back.
                var refundVATCodeFilter = new EqualsDataFieldFilter("RefundVATCode", 1, DbType.Int32);
                // Only find reporting combinations that have vat code marked as being used for refund declaration
                List<ReportingCombination> refundVATCodes = reportingCombinationsDataAccess.Find(reporter, refundVATCodeFilter);

                // The reader below reads columns by position, so indexes 0 to 21 follow this
                // column order. Both dates are inclusive bounds, and only document types 1 and 3
                // are read.
                string sqlFetchInvoices = "SELECT Companies.Name, Companies.Address, Companies.ZIP, Companies.City, [Invoice Properties].[VAT Number Used By Supplier], Companies.Country, [Invoice Properties].[Invoice Date], [Invoice Properties].[Invoice Number], [Invoice Lines].[Value Taxable Basis], [Invoice Lines].[Value Taxable Basis 2], [Invoice Lines].[Value VAT], [Invoice Lines].[Value VAT 2], [Invoice Lines].[Value Deductible VAT], [Invoice Lines].[Value Deductible VAT 2], [Invoice Lines].LineVATCode, [Invoice Properties].DocumentType, [Invoice Properties].Currency, [Invoice Properties].[Extra Currency], Documents.[User ID], [Invoice Properties].[Supplier ID], [Invoice Properties].SupplierInvoiceNumber, [Invoice Lines].Description FROM Companies INNER JOIN ((Documents INNER JOIN [Invoice Properties] ON Documents.ID = [Invoice Properties].[Document ID]) INNER JOIN [Invoice Lines] ON [Invoice Properties].ID = [Invoice Lines].[Invoice properties ID]) ON Companies.ID = [Invoice Properties].[Supplier ID] WHERE (((Documents.[User ID]) IN (" + reporterIds + ")) AND (((Documents.[Transaction Date])>= @StartDate ) AND ((Documents.[Transaction Date])<= @EndDate )) AND ([Invoice Properties].DocumentType IN (1, 3)))";
                ArrayList fetchInvoicesDbParameters = new ArrayList();
                fetchInvoicesDbParameters.Add(dbHelper.CreateDbDataParameter("@StartDate", DbType.DateTime, refundPeriod.StartDate));
                fetchInvoicesDbParameters.Add(dbHelper.CreateDbDataParameter("@EndDate", DbType.DateTime, refundPeriod.EndDate));

                using (IDataReader dataReader = dbHelper.ExecuteReader(sqlFetchInvoices, fetchInvoicesDbParameters))
                {
                    while (dataReader.Read())
                    {
                        int userId = dataReader.GetInt32(18);

                        string vatCode = dataReader.GetString(14);

                        // The refund country is applied only here, through the combination match,
                        // and not in the SQL.
                        ReportingCombination reportingCombination = FindReportingCombination(refundVATCodes, vatCode, userId, refundCountry);

                        if (reportingCombination != null)
                        {
                            RefundLine refundLine = new RefundLine();
                            refundLine.SupplierName = dataReader.GetString(0);
                            // Null parts become empty strings, so a row with a null address, ZIP
                            // 1234 and city X yields " 1234 X", with a leading space.
                            refundLine.SupplierAddress = string.Format("{0} {1} {2}", dataReader.IsDBNull(1) ? string.Empty : dataReader.GetString(1),
                               dataReader.IsDBNull(2) ? string.Empty : dataReader.GetString(2), 
                               dataReader.IsDBNull(3) ? string.Empty : dataReader.GetString(3) );

                            if (!string.IsNullOrEmpty(dataReader.GetStringFromDataReader("Country").Trim()))
                            {
                                refundLine.SupplierCountry = new Country(dataReader.GetString(5));
                            }
                            // A stored supplier VAT number takes priority. If it cannot be parsed,
                            // the exception is swallowed and the line has no VAT number; the code
                            // does not fall back to the supplier lookup in that case.
                            if (!dataReader.IsDBNull(4) && dataReader.GetString(4) != string.Empty)
                            {
                                try
                                {
                                    refundLine.SupplierVATNumber = new VATNumber(dataReader.GetString(4));
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // The fallback loads the supplier as a reporter without children
                                // and asks for its VAT number in the supplier country. Any
                                // exception from that is swallowed, including the one raised when
                                // the supplier is not found and FindReporter returns null.
                                var supplier = reporterDataAccess.FindReporter(dataReader.GetInt32(19), false);
                                
                                if (refundLine.SupplierCountry != null && refundLine.SupplierCountry.Value != CountryValue.laNoCountry)
                                {
                                    try
                                    {
                                        VATNumber supplierVAT = supplier.GetVATNumber(refundLine.SupplierCountry);
                                        refundLine.SupplierVATNumber = supplierVAT;
                                    }
                                    catch
                                    { 
                                        //Not able to determine the supplier vat number based on the country, just ignore it
                                    }
                                }
                            }
                            refundLine.InvoiceDate = dataReader.GetDateTime(6);
                            refundLine.InvoiceNumber = dataReader.GetString(7);
                            // The declaration currency follows the refund country. When the
                            // invoice currency text equals it exactly, the primary amounts at
                            // indexes 8, 10 and 12 are used; otherwise the second amounts at 9, 11
                            // and 13 are used, with the extra currency from index 17.
                            Currency refundDeclarationCurrency = new Currency(Currency.CountryToCurrencyValue(refundCountry.Value));
                            if (refundDeclarationCurrency.AsText() == dataReader.GetString(16))
                            {
                                //Invoice was issued in the same currency as the one the Refund declaration should be filled
                                refundLine.TaxableBasis = dataReader.GetDouble(8);
                                refundLine.VAT = dataReader.GetDouble(10);
                                refundLine.VATDeductible = dataReader.GetDouble(12);
                                refundLine.Currency = new Currency(dataReader.GetString(16));
                                
                            }
                            else
                            {
                                refundLine.TaxableBasis = dataReader.GetDouble(9);
                                refundLine.VAT = dataReader.GetDouble(11);
                                refundLine.VATDeductible = dataReader.GetDouble(13);
                                refundLine.Currency = new Currency(dataReader.GetString(17));

                            }
                            try
                            {
                                // A zero VAT amount gives 0 rather than a division by zero;
                                // otherwise, for example, 21 deductible out of 42 VAT gives 50.
                                if (refundLine.VAT == 0)
                                {
                                    refundLine.PercentageDeduction = 0;
                                }
                                else
                                {
                                    refundLine.PercentageDeduction = (refundLine.VATDeductible / refundLine.VAT) * 100;
                                }
                            }
                            catch
                            {
                                refundLine.PercentageDeduction = 0;
                            }
                            
                            //Reporting Combinations holds the code -1 for Product for compatibility, 
                            //but this code is not valid in the refund declaration, 
                            //therefore it needs to be converted to code 0
                            refundLine.SetNatureGoodsService(reportingCombination.RefundType);
                            refundLine.VATCode = dataReader.GetString(14);
                            if (!dataReader.IsDBNull(20))
                            {
                                refundLine.SupplierInvoiceNumber = dataReader.GetString(20);
                            }
                            refundLine.Description = dataReader.GetString(21);
                            refundLines.Add(refundLine);
                        }
                    }
                }
            }
            // When no invoice line matches a combination, the Refund is built with an empty list.
            return new Refund(refundCountry, refundPeriod, refundLines);
        }
    }
}
