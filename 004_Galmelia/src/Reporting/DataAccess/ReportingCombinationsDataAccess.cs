/*
 * Loads reporting combination rows for a reporter and its loaded descendants, optionally narrowed
 * by a field filter, and maps each row to a ReportingCombination. Columns are located by name, and
 * most nullable columns are replaced with fixed defaults so callers get a value. RefundDataAccess
 * calls it with a RefundVATCode filter to decide which invoice lines belong on a refund
 * declaration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Galmelia.Data;
using Galmelia.Data.Interfaces;

namespace Galmelia.Reporting.DataAccess
{
    /// <summary>
    /// A data access class used for working with Reporting Combinations
    /// </summary>
    public class ReportingCombinationsDataAccess
    {
        /// <summary>
        /// The connection string to the Power Suite database
        /// </summary>
        private string m_ConnectionString;

        /// <summary>
        /// Constructor accepting the connection string to the Power Suite database
        /// </summary>
        /// <param name="connectionString"></param>
        public ReportingCombinationsDataAccess(string connectionString)
        {
            m_ConnectionString = connectionString;
        }

        /// <summary>
        /// Search for Reporting Combinations based on the supplied fields. This will seach for UserId's that
        /// are linked with the supplied Reporter as well as any child reporters linked with the supplied
        /// Reporter.
        /// </summary>
        /// <param name="reporter">The Reporter who's combinations to search for</param>
        /// <param name="filter">An optional filter applied to the search</param>
        /// <returns></returns>
        public List<ReportingCombination> Find(Reporter reporter, IDataFieldFilter filter)
        {
            List<ReportingCombination> combinations = new List<ReportingCombination>();

            using (var dbHelper = new DataAccessHelper(m_ConnectionString))
            {
                ReporterDataAccess reporterDataAccess = new ReporterDataAccess(m_ConnectionString);
                // Passing true walks the reporter's ChildReporters recursively, so only children
                // already loaded on the Reporter object are included.
                string reporterIds = reporterDataAccess.FormatReporterIdAsSQL(reporter, true);

                // The reporter ids, for example "5, 7, 9", are placed directly inside the IN
                // clause, and any filter condition is appended after it with AND.
                string whereFilter = "select * from ReportingCombinations where UserID in (" + reporterIds + ") ";
                ArrayList dbParameters = new ArrayList();
                //Always apply filters, however be sure to apply this filter after the above built whereFilter variable so we have all where properly built
                dbParameters.Add(dbHelper.CreateDbDataParameter("UserId", DbType.String, reporterIds));

                //only include filter values if a non null filter is supplied
                if (filter != null)
                {
                    // The filter contributes both its SQL fragment and the parameter values that
                    // fragment refers to; with a null filter, every combination of the listed
                    // users is returned.
                    whereFilter += " AND " + filter.FormatAsSql();
                    filter.AddFieldValuesAsDbParameters(dbHelper, dbParameters);
                }

				using ( IDataReader dataReader = dbHelper.ExecuteReader(whereFilter, dbParameters) )
				{
					while ( dataReader.Read() )
					{
						ReportingCombination combination = new ReportingCombination();
						// Each column is resolved with GetOrdinal, so the mapping does not depend
						// on the column order that select * returns.
						combination.ID = dataReader.GetInt32(dataReader.GetOrdinal("ID"));
						combination.UserID = dataReader.GetInt32(dataReader.GetOrdinal("UserID"));
						combination.VATCode = dataReader.GetString(dataReader.GetOrdinal("VATCode"));
						combination.Country = dataReader.GetString(dataReader.GetOrdinal("Country"));
						combination.VATRate = dataReader.GetFloat(dataReader.GetOrdinal("VATRate"));
						combination.CombinationIDInvoice = dataReader.GetInt32(dataReader.GetOrdinal("CombinationID"));
						combination.CombinationIDCredit = dataReader.GetInt32(dataReader.GetOrdinal("CombinationIDCredit"));
						// Both Intrastat flags are true only when the stored value is exactly 1;
						// any other number gives false.
						combination.IntrastatIn = (dataReader.GetInt32(dataReader.GetOrdinal("IntrastatIncoming")) == 1);
						combination.IntrastatOut = (dataReader.GetInt32(dataReader.GetOrdinal("IntrastatOutgoing")) == 1);
						combination.ICListing = (dataReader.GetInt32(dataReader.GetOrdinal("QuarterlySalesListing")));
						combination.LineFlowType = (dataReader.GetString(dataReader.GetOrdinal("FlowType")));

						// iVATTransactionID and the other integer columns below (GoodType,
						// MainVATCode, VATRateType, ItemType, VATCodeFlow, RevisionCode,
						// FixedAsset and RefundVATCode) follow one pattern: the stored int, or 0
						// when null.
						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("iVATTransactionID")) )
						{
							combination.IVATTransactionID = dataReader.GetInt32(dataReader.GetOrdinal("iVATTransactionID"));
						}
						else
						{
							combination.IVATTransactionID = 0;
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("DeductibleVAT")) )
						{
							combination.DeductibleVAT = dataReader.GetDouble(dataReader.GetOrdinal("DeductibleVAT"));
						}
						else
						{
							// A null DeductibleVAT is read as 100, unlike the other numeric
							// columns, which default to 0.
							combination.DeductibleVAT = 100;
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("GoodType")) )
						{
							combination.GoodType = dataReader.GetInt32(dataReader.GetOrdinal("GoodType"));
						}
						else
						{
							combination.GoodType = 0;
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("MainVATCode")) )
						{
							combination.MainVATCode = dataReader.GetInt32(dataReader.GetOrdinal("MainVATCode"));
						}
						else
						{
							combination.MainVATCode = 0;
						}

						// The default start date is OADate 0, the OLE Automation base date, and it
						// is kept when the column is null.
						combination.StartDate = DateTime.FromOADate(0);

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("StartDate")) )
						{
							combination.StartDate = dataReader.GetDateTime(dataReader.GetOrdinal("StartDate"));
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("VATRateType")) )
						{
							combination.VATRateType = dataReader.GetInt32(dataReader.GetOrdinal("VATRateType"));
						}
						else
						{
							combination.VATRateType = 0;
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("ItemType")) )
						{
							combination.ItemType = dataReader.GetInt32(dataReader.GetOrdinal("ItemType"));
						}
						else
						{
							combination.ItemType = 0;
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("VATCodeFlow")) )
						{
							combination.VATCodeFlow = dataReader.GetInt32(dataReader.GetOrdinal("VATCodeFlow"));
						}
						else
						{
							combination.VATCodeFlow = 0;
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("ExtraReports")) )
						{
							combination.ExtraReports = dataReader.GetString(dataReader.GetOrdinal("ExtraReports"));
						}
						else
						{
							combination.ExtraReports = "";
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("RevisionCode")) )
						{
							combination.RevisionVATCodeTaxBConvertedToVAT = dataReader.GetInt32(dataReader.GetOrdinal("RevisionCode"));
						}
						else
						{
							combination.RevisionVATCodeTaxBConvertedToVAT = 0;
						}
						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("FixedAsset")) )
						{
							combination.FixedAsset = dataReader.GetInt32(dataReader.GetOrdinal("FixedAsset"));
						}
						else
						{
							combination.FixedAsset = 0;
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("RefundVATCode")) )
						{
							combination.RefundVATCode = dataReader.GetInt32(dataReader.GetOrdinal("RefundVATCode"));
						}
						else
						{
							combination.RefundVATCode = 0;
						}

						// Refund_Type is stored as text and converted to an int. A null value
						// stays -1, and Convert.ToInt32 throws on non-numeric text such as "abc",
						// which the catch also turns into -1; "2" gives 2.
						combination.RefundType = -1;
						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("Refund_Type")) )
						{
							try
							{
								combination.RefundType = Convert.ToInt32(dataReader.GetString(dataReader.GetOrdinal("Refund_Type")));
							}
							catch
							{
								combination.RefundType = -1;
							}
						}

						if ( !dataReader.IsDBNull(dataReader.GetOrdinal("VATCodeForVATUnit")) )
						{
							try
							{
								combination.VATCodeForVATUnit = dataReader.GetInt32(dataReader.GetOrdinal("VATCodeForVATUnit"));
								// Any value other than 0 or 1 is collapsed to 0, and a read
								// failure gives -1. When the column is null, nothing is assigned
								// here.
								if ( combination.VATCodeForVATUnit != 0 &&
									combination.VATCodeForVATUnit != 1 )
								{
									combination.VATCodeForVATUnit = 0;
								}
							}
							catch
							{
								combination.VATCodeForVATUnit = -1;
							}
						}

						combinations.Add(combination);
					}
				}
                // Returning inside the using block still disposes the helper after the list is
                // complete; an empty list means no rows matched.
                return combinations;
            }
        }
    }
}
