using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Galmelia.Core;
using Galmelia.Core.Enums;
using Galmelia.Data;

namespace Galmelia.Reporting.DataAccess
{
    /// <summary>
    /// A Data Access class used for working with Reporter objects
    /// </summary>
    public class ReporterDataAccess
    {
        #region Private Methods

        /// <summary>
        /// The connection string to the Power Suite database
        /// </summary>
        private string m_ConnectionString;

        /// <summary>
        /// Walks the tree depth first and puts ", " before every ID, so the result is meant to be
        /// appended directly after the root ID. For example, root 5 with children 7 (which has
        /// child 9) and 8 gives "5, 7, 9, 8". ChildReporters must form a tree; a reporter that can
        /// reach itself makes this recurse without end.
        /// </summary>
        private string FormatChildReporterIdsAsSql(Reporter reporter)
        {
            string ids = string.Empty;
            for (int i = 0; i < reporter.ChildReporters.Count; i++)
            { 
                ids = ids + ", " + reporter.ChildReporters[i].ID;
                ids+= FormatChildReporterIdsAsSql(reporter.ChildReporters[i]);
                
            }
            
            return ids;
        }
        #endregion

        #region Constructors
        public ReporterDataAccess(string connectionString)
        {
            m_ConnectionString = connectionString;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Get all Reporters and child Reporters of a root Reporter. Returns a comma separated list of ids.
        /// </summary>
        /// <param name="reporter">The root reporter</param>
        /// <param name="includeChildReporters">Include child reporters in the comma separated list.</param>
        /// <returns>A comma separated list of ids.</returns>
        public string FormatReporterIdAsSQL(Reporter reporter, bool includeChildReporters)
        {
            // The ID is an integer, so the text has only digits and can go straight into an SQL IN
            // list.
            string ids = reporter.ID.ToString();
            if (includeChildReporters)
            {
                ids += FormatChildReporterIdsAsSql(reporter);


            }

            return ids;
        }

        /// <summary>
        /// Reads all VAT Numbers linked with a reporter.
        /// </summary>
        /// <param name="reporter"></param>
        private void ReadVATNumbers(Reporter reporter)
        {
            using (var dbHelper = new DataAccessHelper(m_ConnectionString))
            {
                string sqlFetchVATnumbers = "Select [VAT Number], [Country], [VAT Number Type], [Name Representative], [Address Representative], [ZIP Representative], [City Representative] " +
                                            " From [VAT Numbers] " +
											" Where ([Company ID]=@ID);";

                ArrayList vatNumberDbParameters = new ArrayList();
                vatNumberDbParameters.Add(dbHelper.CreateDbDataParameter("@ID", DbType.Int32, reporter.ID));

                using (IDataReader dataReader = dbHelper.ExecuteReader(sqlFetchVATnumbers, vatNumberDbParameters))
                {
                    while (dataReader.Read())
                    {
                        string vatNumber = dataReader.GetStringFromDataReader("VAT Number");
                        // A blank country, or one that cannot be parsed, leaves laNoCountry.
                        Country country = new Country(CountryValue.laNoCountry);
                        if (!string.IsNullOrEmpty(dataReader.GetStringFromDataReader("Country").Trim()))
                        {
                            try
                            {
                                country = new Country(dataReader.GetStringFromDataReader("Country"));
                                //VAT number should be stored without country
                                if (vatNumber.StartsWith(country.GetISOCode()))
                                {
                                    vatNumber = vatNumber.Substring(2, vatNumber.Length - 2);
                                }
                            }
                            catch { }
                        }
                        VATNumber vatNumberObj = new VATNumber(country, vatNumber);
                        // GetInt16 needs a non-null smallint column. The value is cast to the enum
                        // without any range check.
                        vatNumberObj.VATNrType = new VATNumberType((VATNumberTypeValue)dataReader.GetInt16(2));
                        vatNumberObj.VATNrNameRepresentative = dataReader.GetStringFromDataReader("Name Representative");
                        vatNumberObj.VATNrAddressRepresentative = dataReader.GetStringFromDataReader("Address Representative");
                        vatNumberObj.VATNrZipRepresentative = dataReader.GetStringFromDataReader("ZIP Representative");
                        vatNumberObj.VATNrCityRepresentative = dataReader.GetStringFromDataReader("City Representative");

                        reporter.VATNumbers.Add(vatNumberObj);
                    }
                }
            }

        }

        /// <summary>
        /// Reads a reporter from a database reader
        /// </summary>
        /// <param name="dataReader">The data reader</param>
        /// <param name="childReporters">List of child reporters</param>
        /// <returns>A reporter</returns>
        private Reporter ReadReporterFromDataReader(IDataReader dataReader, List<Reporter> childReporters)
        {
            // The reader must have every column named here. Country is never null: a blank value
            // becomes laNoCountry.
            Reporter reporter = new Reporter(dataReader.GetIntegerFromDataReader("ID"), childReporters);
            reporter.Name = dataReader.GetStringFromDataReader("Name");
            reporter.Code = dataReader.GetStringFromDataReader("Code");
            reporter.Address = dataReader.GetStringFromDataReader("Address");
            reporter.HouseNumber = dataReader.GetStringFromDataReader("HouseNumber");
            reporter.ZIP = dataReader.GetStringFromDataReader("ZIP");
            reporter.City = dataReader.GetStringFromDataReader("City");
            if (!string.IsNullOrEmpty(dataReader.GetStringFromDataReader("Country").Trim()))
            {
                reporter.Country = new Country(dataReader.GetStringFromDataReader("Country"));
            }
            else
            {
                reporter.Country = new Country(CountryValue.laNoCountry);
            }
            reporter.Telephone = dataReader.GetStringFromDataReader("Telephone");
            reporter.Fax = dataReader.GetStringFromDataReader("Fax");
            reporter.Email = dataReader.GetStringFromDataReader("Email");
            reporter.RegisterOfCommerce = dataReader.GetStringFromDataReader("Register Of Commerce");
            return reporter;
        }

        /// <summary>
        /// Finds a specific Reporter. Optionally will look for any child Reporters that are linked with the Reporter.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="includeChildReporters"></param>
        /// <returns></returns>
        public Reporter FindReporter(int id, bool includeChildReporters)
        {
            Reporter reporter = null;

            using (var dbHelper = new DataAccessHelper(m_ConnectionString))
            {
                string sql = " Select ID, Code, Name, Address, HouseNumber, ZIP, City, Country, Telephone, Fax, Email, [Register Of Commerce] " +
                             " From Companies " +
                             " Where ID = @ID";

                ArrayList commandParameters = new ArrayList();
                commandParameters.Add(dbHelper.CreateDbDataParameter("@ID", DbType.Int32, id));

                // Children are loaded recursively before the reporter's own row, and each call
                // opens its own connection. When there are no children the list stays null, not
                // empty. A child ID with no Companies row adds a null entry.
                List<Reporter> childReporters = null;
                if (includeChildReporters)
                {
                    //Find all Child Reporters
                    List<int> childReporterIds = GetChildReporterIds(id);
                    if (childReporterIds.Count > 0)
                    {
                        childReporters = new List<Reporter>();
                        for (int i = 0; i < childReporterIds.Count; i++)
                        {
                            Reporter childReporter = FindReporter(childReporterIds[i], includeChildReporters);
                            childReporters.Add(childReporter);
                        } 
                    }
                }

                using (IDataReader dataReader = dbHelper.ExecuteReader(sql, commandParameters))
                {
                    if (dataReader.Read())
                    {
                        reporter = ReadReporterFromDataReader(dataReader, childReporters);
                    }
                }


                // VAT numbers are read only when the row was found. An unknown ID returns null.
                if (reporter != null)
                {
                    ReadVATNumbers(reporter);
                }
            }


            return reporter;
        }

        /// <summary>
        /// Gets all child Reporter Ids of a given Reporter Id
        /// </summary>
        /// <param name="reporterId">The reporter Id to search for child reporter ids</param>
        /// <returns>A list of child reporter ids. Can be an empty list</returns>
        private List<int> GetChildReporterIds(int reporterId)
        {
            List<int> results = new List<int>();

            using (var dbHelper = new DataAccessHelper(m_ConnectionString))
            {
                string sql = "select DivID from companycombinations where CompID = @CompID";
                ArrayList commandParameters = new ArrayList();
                commandParameters.Add(dbHelper.CreateDbDataParameter("@CompID", DbType.Int32, reporterId));
                using (IDataReader dataReader = dbHelper.ExecuteReader(sql, commandParameters))
                {
                    while (dataReader.Read())
                    {
                        results.Add(dataReader.GetInt32(0));
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Gets all Reporters that have ReporterType = 1 which specifies a root reporter
        /// E.G. they are not child reporters of another Reporter; once they are retreived they have
        /// the property ChildReporters set which in turn has all children stored in it.
        /// </summary>
        /// <returns>All root Reporters. Can return an empty list if no Reporters are present in Power Suite.</returns>
        public List<Reporter> GetAll()
        {
            List<Reporter> reporters = new List<Reporter>();
            using(var dbHelper = new DataAccessHelper(m_ConnectionString))
            {
                string sql = " Select ID, Code, Name, Address, HouseNumber, ZIP, City, Country, Telephone, Fax, Email, [Register Of Commerce] " +
                             " from Companies where ReporterType = 1";
                using (IDataReader dataReader = dbHelper.ExecuteReader(sql, null))
                {
                    while (dataReader.Read())
                    {
                        // Root reporters are created with no child list. Their VAT numbers are
                        // read after the reader is closed, because ReadVATNumbers opens its own
                        // connection.
                        Reporter reporter = ReadReporterFromDataReader(dataReader, null);
                        reporters.Add(reporter);
                    }
                }
            }
            for (int i = 0; i < reporters.Count; i++)
            {
                ReadVATNumbers(reporters[i]);
            }
            return reporters;
        }

        

        /// <summary>
        /// Get all used countries. or each reporter include also sub companies.
        /// </summary>
        /// <param name="reporter"></param>
        /// <param name="includeChildReporters"></param>
        /// <returns></returns>
        public List<Country> GetAllReportableCountries(Reporter reporter, bool includeChildReporters)
        {
            List<Country> results = new List<Country>();

            using (var dbHelper = new DataAccessHelper(m_ConnectionString))
            {
                // DISTINCT and ORDER BY give each country once, sorted. Country codes that fail to
                // parse are skipped silently. A single reporter is passed as a parameter, while
                // the tree of IDs is placed inline in the SQL.
                string strSQL = "SELECT DISTINCT [VAT Numbers].Country FROM [VAT Numbers] ";
                ArrayList commandParameters = new ArrayList();
                if (!includeChildReporters)
                {
                    strSQL += "WHERE (([VAT Numbers].[Company ID]) = @CompanyID) ";
                    commandParameters.Add(dbHelper.CreateDbDataParameter("@CompanyID", DbType.Int32, reporter.ID));
                }
                else
                {
                    strSQL += "WHERE (([VAT Numbers].[Company ID]) IN (" + FormatReporterIdAsSQL(reporter, includeChildReporters) + ")) ";
                }
                strSQL += "ORDER BY [VAT Numbers].Country ";


                using (IDataReader dataReader = dbHelper.ExecuteReader(strSQL, commandParameters))
                {
                    while (dataReader.Read())
                    {
                        try
                        {
                            Country country = new Country(dataReader.GetString(0));
                            results.Add(country);
                        }
                        catch
                        {
                        }

                    }
                }
            }
            return results;
        }

        #endregion
    }
}
