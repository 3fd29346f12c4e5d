/*
 * Reads and writes persons, their per-country local settings, VAT numbers and US nexus records,
 * plus project rows, in a persons database reached over OLE DB, either an Access file or SQL
 * Server depending on configuration. Person IDs below iVATLinkedBaseID are keys of the local TB
 * tables, while IDs above it stand for rows of an external Companies table shifted by that
 * constant; GetPerson maps both kinds into the same Person object. Each method that touches the
 * database opens and closes its own connection via GetConnectionString, so no connection or
 * transaction is shared between calls. Multi-table writes (UpdatePerson, DeletePerson,
 * DeleteAllPersons) run inside a single transaction, and UpdatePerson rewrites child rows by
 * deleting and reinserting them. List methods return DataViews, DataTables or XML built for
 * binding.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using Galmelia.Globalization;
using Galmelia.Data;
using System.Collections.Generic;
using Galmelia.Core;
using System.Text;
using CountryValue = Galmelia.Core.Enums.CountryValue;
using USStateValue = Galmelia.Core.Enums.USStateValue;
using VATNumberTypeValue = Galmelia.Core.Enums.VATNumberTypeValue;
using LanguageValue = Galmelia.Globalization.Enums.LanguageValue;
using ConvertEx = Galmelia.Common.ConvertEx;

namespace Galmelia.Engine.Persons
{
    // Klasse voor het uitvoeren van SQL-opdrachten van persoonsgerelateerde zaken
    public class PersonDataModule
    {
        /// <summary>
        /// Boundary between the two person ID ranges. IDs from 1 to one below this value are
        /// TBPERSONS keys; an ID above it is this constant plus an ID from the external Companies
        /// table, so company 42 is handled as person 1000000042. The constant itself falls in
        /// neither range, and GetPerson(int, Person) returns false for it. SuggestPersons writes
        /// the same number literally into its SQL, so the two must be kept equal.
        /// </summary>
        private const int iVATLinkedBaseID = 1000000000;
        /// <summary>
        /// Explicit connection string. When it is non-empty, GetConnectionString returns it for
        /// both provider modes. When it is empty, the string is rebuilt from the DataFolder and
        /// DataBaseType app settings on every call.
        /// </summary>
        private string m_ConnectionString = String.Empty;

        /// <summary>
        /// Takes the "Persons" entry from the configuration's connection strings if there is one;
        /// otherwise the field stays empty and GetConnectionString falls back to building a string
        /// from app settings.
        /// </summary>
        public PersonDataModule()
        {
            if (System.Configuration.ConfigurationManager.ConnectionStrings["Persons"] != null)
            {
                m_ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["Persons"].ConnectionString;
            }
        }

        public PersonDataModule(string connectionString)
        {
            // A null argument is stored as an empty string, so GetConnectionString can test Length
            // without a null check and falls back to the app settings.
            if (connectionString != null)
            {
                m_ConnectionString = connectionString;
            }
            else
            {
                m_ConnectionString = String.Empty;
            }
        }

        public Person GetPerson(int PersonID)
        {
            // The bool result of the lookup is dropped, so the caller always gets a Person object
            // and cannot tell from the return value whether the ID was found.
            Person PersonValue = new Person();
            GetPerson(PersonID, PersonValue);
            return PersonValue;
        }

        /// <summary>
        /// Gets the person with the specified name and project ID from the database.
        /// </summary>
        /// <param name="personName">Name of the person.</param>
        /// <param name="projectId">The project ID.</param>
        /// <returns></returns>
        public Person GetPerson(string personName, int projectId)
        {
            // As with the ID overload, the found/not-found result is discarded and a Person object
            // is always returned.
            Person result = new Person();
            GetPerson(personName, projectId, result);
            return result;
        }

        /// <summary>
        /// Gets the person with the specified name and project ID from the database.
        /// </summary>
        /// <param name="personName">Name of the person.</param>
        /// <param name="projectId">The project ID ( = -1 for all projects!).</param>
        /// <returns></returns>
        public bool GetPerson(string personName, int projectId, Person personValue)
        {            
            // A project ID of -1 switches the search from local persons in one project to the
            // external Companies table, where only rows with deleted = 0 and CompanyType = 0
            // count. In both branches only the first matching row is used, and the ID found is
            // handed to GetPerson(int, Person), which fills personValue and supplies the return
            // value.
            if (projectId != -1)
            {
                const string sqlGetPerson = "SELECT TBPERSONS.PRS_ID " +
                                            "FROM TBPROJECT INNER JOIN TBPERSONS ON TBPROJECT.PRJ_ID = TBPERSONS.PRS_ProjectID " +
                                            "WHERE ((TBPROJECT.PRJ_ID)=@ProjectID) and (TBPERSONS.PRS_Name=@Name);";

                // The false flag asks GetConnectionString for the SQL Server form without a
                // Provider keyword, which differs from the OleDbConnection calls elsewhere; with
                // Access, or with an explicit connection string, both flags give the same string.
                using (DataAccessHelper dataAccess = new DataAccessHelper(this.GetConnectionString(false)))
                {
                    int personId = -1;

                    ArrayList queryParameters = new ArrayList();
                    queryParameters.Add(dataAccess.CreateDbDataParameter("ProjectID", DbType.Int32, projectId));
                    queryParameters.Add(dataAccess.CreateDbDataParameter("Name", DbType.AnsiString, personName));

                    using (IDataReader dataReader = dataAccess.ExecuteReader(sqlGetPerson, queryParameters))
                    {
                        if (dataReader.Read())	// should only run once
                        {
                            personId = Int32.Parse(dataReader["PRS_ID"].ToString());
                        }
                        // An ID of -1 (no row) or 0 skips the full load, so the method falls
                        // through to return false and leaves personValue unchanged.
                        if (personId > 0)
                        {
                            return this.GetPerson(personId, personValue);
                        }
                    }
                }
            }
            else
            {
                const string sqlGetPerson = "SELECT ID FROM iVATLinked.dbo.Companies " +
                                            "WHERE (Name=@Name) and deleted = 0 and CompanyType = 0;";

                using (DataAccessHelper dataAccess = new DataAccessHelper(this.GetConnectionString(false)))
                {
                    int personId = -1;

                    ArrayList queryParameters = new ArrayList();
                    queryParameters.Add(dataAccess.CreateDbDataParameter("Name", DbType.AnsiString, personName));

                    using (IDataReader dataReader = dataAccess.ExecuteReader(sqlGetPerson, queryParameters))
                    {
                        if (dataReader.Read())	// should only run once
                        {
                            personId = Int32.Parse(dataReader["ID"].ToString());
                        }
                        if (personId > 0)
                        {
                            // The external company ID is shifted into the high range so that
                            // GetPerson(int, Person) takes its external branch; company ID 7
                            // becomes 1000000007.
                            return this.GetPerson(iVATLinkedBaseID + personId, personValue);
                        }
                    }
                }

            }

            // Reached when no row matched or the matched ID was not positive; personValue has not
            // been touched in that case.
            return false;
        }
        
        private int GetMaxIDForDatabaseTable(string databaseTable, string maxIDColumn, string conditions)
        {
            // Returns the highest value of one column, optionally restricted by a raw WHERE
            // fragment, or 0 when the table or the filtered set is empty. Callers add 1 to get the
            // next key: with a current maximum of 57 the new ID is 58, and on an empty table it is
            // 1.
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();
                try
                {
                    OleDbCommand myCommand = myConnection.CreateCommand();
                    // For "TBPERSONS", "PRS_ID" and an empty condition the text is SELECT
                    // max(TBPERSONS.PRS_ID) as MaxID FROM TBPERSONS; a non-empty condition adds
                    // WHERE (condition); and the condition text is inserted as given.
                    string ResultSql = "SELECT max(" + databaseTable + "." + maxIDColumn.ToString() + ") as MaxID ";
                    ResultSql = ResultSql + "FROM " + databaseTable;
                    if (conditions != "")
                        ResultSql = ResultSql + " WHERE (" + conditions + ");";
                    myCommand.CommandText = ResultSql;
                    OleDbDataReader Reader = myCommand.ExecuteReader();
                    Reader.Read();
                    try
                    {
                        // An aggregate query returns one row even on an empty table, with a NULL
                        // value, so the IsDBNull test is what produces 0 in that case.
                        if (Reader.HasRows)
                        {
                            if (!Reader.IsDBNull(0))
                                return Reader.GetInt32(0);
                            else
                                return 0;
                        }
                        else
                            return 0;
                    }
                    finally
                    {
                        Reader.Close();
                    }
                }
                finally
                {
                    myConnection.Close();
                }
            }
        }

        public bool GetPerson(int personID, Person personValue)
        {
            // A null personValue, an ID of 0 or less, or an ID equal to iVATLinkedBaseID all fall
            // through to the final return false. IDs between 1 and iVATLinkedBaseID minus 1 load
            // from TBPERSONS and its child tables, and larger IDs load from the external tables.
            if (personValue != null)
            {
                if (personID > 0 && personID < iVATLinkedBaseID)
                {
                    using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
                    {
                        myConnection.Open();
                        try
                        {
                            OleDbCommand myCommand = myConnection.CreateCommand();

                            // The object is cleared before the query, so a failed or empty read
                            // leaves it in its cleared state rather than holding data from an
                            // earlier person.
                            personValue.ClearAllData();
                            personValue.SetAllVATInfoAvailable(true);

                            string SQLStr = "Select * From TBPERSONS Where PRS_ID=" + personID.ToString() + ";";
                            myCommand.CommandText = SQLStr;

                            OleDbDataReader Reader = myCommand.ExecuteReader();
                            try
                            {
                                if (Reader.HasRows)
                                {
                                    Reader.Read();
                                    personValue.PersonID = DataReaderUtils.GetIntegerFromDataReader(Reader, "PRS_ID");
                                    personValue.Code = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_Code");
                                    personValue.PersonName = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_Name");
                                    personValue.StreetAndNumber = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_Address");
                                    personValue.ZIP = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_Zip");
                                    personValue.City = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_City");

                                    //While I import the database,I can't set it different than 0.But when this happens, you
                                    //must not include it.)
                                    int stateValue = DataReaderUtils.GetIntegerFromDataReader(Reader, "PRS_USState");
                                    // A stored state of 0 or less is mapped to usNoState instead
                                    // of being cast directly, so rows without a state always get
                                    // the explicit no-state value.
                                    if (stateValue > 0)
                                    {
                                        USState personUSState = new USState((USStateValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "PRS_USState"));
                                        personValue.US_State = personUSState;
                                    }
                                    else
                                    {
                                        USState personUSState = new USState(USStateValue.usNoState);
                                        personValue.US_State = personUSState;
                                    }
                                    // The integer column is cast to CountryValue with no range
                                    // check; values outside the enum are kept as they are.
                                    personValue.Country = new Country((CountryValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "PRS_Country"));

                                    Country MOSSCountry = new Country(CountryValue.laNoCountry);
                                    // The MOSS country is stored as text (UpdatePerson writes its
                                    // ISO code). If reading or converting it throws, the
                                    // laNoCountry default set just above is kept.
                                    try
                                    {
                                        MOSSCountry = new Country(DataReaderUtils.GetStringFromDataReader(Reader, "PRS_OptedForMOSSCountry"));
                                    }
                                    catch (Exception) { }
                                    personValue.MOSSCountry = MOSSCountry;

                                    personValue.FaxNumber = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_Fax");
                                    personValue.TelephoneNumber = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_Tel");
                                    personValue.Email = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_Email");
                                    personValue.RegisterOfCommerce = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_RegCommerce");
                                    personValue.BancAccountNumber = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_BancAcount");
                                    // The start date is stored as an OLE Automation day number,
                                    // the form UpdatePerson writes with ToOADate, and FromOADate
                                    // turns it back into a DateTime; 0.0 maps to the OLE base
                                    // date.
                                    double dateValue = DataReaderUtils.GetDoubleFromDataReader(Reader, "PRS_StartDate");
                                    personValue.SetStartDate(DateTime.FromOADate(dateValue));
                                    personValue.PersonType = new SpecialInfo((Engine.Persons.Enums.SpecialInfoValue)(DataReaderUtils.GetIntegerFromDataReader(Reader, "PRS_SpecialInfo")));

                                    personValue.IBAN = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_IBAN");
                                    personValue.BIC = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_BIC");
                                    personValue.ContactPerson = DataReaderUtils.GetStringFromDataReader(Reader, "PRS_ContactPerson");
                                }
                                else
                                    return false;
                            }
                            catch (System.Exception)
                            {
                                // Any exception while mapping the TBPERSONS row makes the whole
                                // load return false; the finally below still closes the reader and
                                // the outer finally closes the connection.
                                return false;
                            }
                            finally
                            {
                                Reader.Close();
                            }

                            // Every CountryValue first gets default local settings: person type
                            // cleared, type count 0, full deduction, fixed-percentage mixed
                            // deduction at 100.0, and threshold and option off. The TBLOCALINFO
                            // loop below then overrides only those countries that have a row, and
                            // UpdatePerson writes a row only when a country differs from these
                            // defaults.
                            foreach (int countryIndex in Enum.GetValues(typeof(CountryValue)))
                            {
                                Country Country = new Country((CountryValue)countryIndex);
                                personValue.ClearPersonTypePerCountry(Country);
                                personValue.SetNumberPersonTypePerCountry(Country, 0);

                                personValue.SetDeductionType(Country, new DeductionType(Engine.Persons.Enums.DeductionTypeValue.saFull));
                                personValue.SetMixedDeductionType(Country, new MixedDeductionType(Engine.Persons.Enums.MixedDeductionTypeValue.sgFixedPercentage));
                                personValue.SetFixedDeductionRate(Country, 100.0);

                                personValue.SetTreshold(Country, false);
                                personValue.SetOption(Country, false);
                            }

                            // Rows are ordered by country ID. When two rows share a country, the
                            // later row overwrites the settings of the earlier one.
                            SQLStr = "Select * From TBLOCALINFO Where INF_PersonID=" + personID.ToString() + " ORDER BY TBLOCALINFO.INF_CountryID;";
                            myCommand.CommandText = SQLStr;
                            Reader = myCommand.ExecuteReader();
                            try
                            {
                                while (Reader.Read())
                                {
                                    Country country = new Country((CountryValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "INF_CountryID"));

                                    personValue.SetNumberPersonTypePerCountry(country, DataReaderUtils.GetIntegerFromDataReader(Reader, "INF_SpecialInfo"));
                                    personValue.SetTreshold(country, Reader.GetBoolean(Reader.GetOrdinal("INF_Treshold")));
                                    personValue.SetOption(country, Reader.GetBoolean(Reader.GetOrdinal("INF_Option")));
                                    personValue.SetDeductionType(country, new DeductionType((Engine.Persons.Enums.DeductionTypeValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "INF_DeductionType")));
                                    personValue.SetMixedDeductionType(country, new MixedDeductionType((Engine.Persons.Enums.MixedDeductionTypeValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "INF_MixedDeductionType")));
                                    // The float column is widened to double and rounded to two
                                    // decimals, so a stored 33.333 becomes 33.33 and float noise
                                    // such as 21.1000003 becomes 21.1.
                                    double doubleValue = Convert.ToDouble(DataReaderUtils.GetFloatFromDataReader(Reader, "INF_DeductionPercentage"));
                                    doubleValue = Math.Round(doubleValue, 2);
                                    personValue.SetFixedDeductionRate(country, doubleValue);
                                }
                            }
                            finally
                            {
                                Reader.Close();
                            }

                            // Every country first gets an unused VAT record with a monthly report
                            // frequency; only countries with a TBVATNUMBERS row below are then
                            // marked as used.
                            foreach (int countryIndex in Enum.GetValues(typeof(CountryValue)))
                            {
                                Country Country = new Country((CountryValue)countryIndex);

                                VATNumberInfo VATNumberInfoRecord = new VATNumberInfo();
                                VATNumberInfoRecord.CountryUsed = false;
                                personValue.SetVATNumberInfo(Country, VATNumberInfoRecord);
                                personValue.SetVATReportFrequency(Country, new VATReturnFrequency(Engine.Persons.Enums.VATReturnFrequencyValue.bfMonthly));
                            }

                            SQLStr = "Select * From TBVATNUMBERS Where VAT_PersonID=" + personID.ToString() + ";";
                            myCommand.CommandText = SQLStr;
                            Reader = myCommand.ExecuteReader();
                            try
                            {
                                while (Reader.Read())
                                {
                                    int countryValue = DataReaderUtils.GetIntegerFromDataReader(Reader, "VAT_CountryID");
                                    // Rows whose country ID is not a defined CountryValue are
                                    // skipped entirely, so they leave the unused default record of
                                    // the previous loop in place.
                                    if (Enum.IsDefined(typeof(CountryValue), countryValue))
                                    {
                                        Country vatNumberCountry = new Country((CountryValue)countryValue);
                                        VATNumberInfo VATNumberInfoRecord = new VATNumberInfo();
                                        Core.VATNumber vatNumber = null;
                                        // If the stored text cannot be turned into a VATNumber,
                                        // the exception is swallowed and null is passed to Assign,
                                        // so a bad number does not stop the other columns from
                                        // loading.
                                        try
                                        {
                                            vatNumber = new Core.VATNumber(DataReaderUtils.GetStringFromDataReader(Reader, "VAT_VATNumber"));
                                        }
                                        catch { }
                                        VATNumberInfoRecord.VATRegistrationNumber.Assign(vatNumber);

                                        VATNumberInfoRecord.CountryUsed = true;
                                        VATNumberInfoRecord.VATNumberType = new VATNumberType((VATNumberTypeValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "VAT_Type"));
                                        VATNumberInfoRecord.Name = DataReaderUtils.GetStringFromDataReader(Reader, "VAT_Name");
                                        VATNumberInfoRecord.Address1 = DataReaderUtils.GetStringFromDataReader(Reader, "VAT_Address1");
                                        VATNumberInfoRecord.Address2 = DataReaderUtils.GetStringFromDataReader(Reader, "VAT_Address2");
                                        VATNumberInfoRecord.Address3 = DataReaderUtils.GetStringFromDataReader(Reader, "VAT_Address3");
                                        VATNumberInfoRecord.TaxNumber = DataReaderUtils.GetStringFromDataReader(Reader, "VAT_TaxNumber");
                                        // FiscalUnity is set only when the column is not NULL, and
                                        // then only a stored 1 counts as true; a NULL leaves
                                        // whatever the new VATNumberInfo holds.
                                        if (!Reader.IsDBNull(Reader.GetOrdinal("FiscalUnity")))
                                        {
                                            VATNumberInfoRecord.FiscalUnity = DataReaderUtils.GetIntegerFromDataReader(Reader, "FiscalUnity") == 1;
                                        }
                                        personValue.SetVATNumberInfo(vatNumberCountry, VATNumberInfoRecord);
                                        // The report frequency is stored per country and is read
                                        // only for countries that have a VAT row; the others keep
                                        // the monthly default.
                                        personValue.SetVATReportFrequency(vatNumberCountry, new VATReturnFrequency((Engine.Persons.Enums.VATReturnFrequencyValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "VAT_ReportFreq")));
                                    }
                                }
                            }
                            finally
                            {
                                Reader.Close();
                            }

                            // Each TBNEXUS row becomes one InfoNexus record passed to SetNexus;
                            // UpdatePerson later looks these up by US state abbreviation.
                            SQLStr = "Select * From TBNEXUS Where NEX_PersonID=" + personID.ToString() + ";";
                            myCommand.CommandText = SQLStr;
                            Reader = myCommand.ExecuteReader();
                            while (Reader.Read())
                            {
                                InfoNexus nexusRecord = new InfoNexus();
                                nexusRecord.NexusID = DataReaderUtils.GetStringFromDataReader(Reader, "NEX_Nexus");
                                nexusRecord.NexusTypeValue = (Engine.Persons.Enums.NexusTypeValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "Nex_Type");
                                nexusRecord.USState = new USState((USStateValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "NEX_StateID"));
                                nexusRecord.Name = DataReaderUtils.GetStringFromDataReader(Reader, "NEX_Name");
                                nexusRecord.Address1 = DataReaderUtils.GetStringFromDataReader(Reader, "NEX_Address1");
                                nexusRecord.Address2 = DataReaderUtils.GetStringFromDataReader(Reader, "NEX_Address2");
                                nexusRecord.Address3 = DataReaderUtils.GetStringFromDataReader(Reader, "NEX_Address3");

                                personValue.SetNexus(nexusRecord);
                            }
                        }

                        finally
                        {
                            myConnection.Close();
                        }
                        // A failed TBPERSONS read has already returned false above.
                        return true;
                    }
                }
                else
                {
                    // IDs above the offset are company rows in the external tables; this branch
                    // builds a Person from the fewer columns those tables have and fills the rest
                    // with fixed values.
                    if (personID > iVATLinkedBaseID)
                    {
                        using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
                        {
                            myConnection.Open();
                            try
                            {
                                OleDbCommand myCommand = myConnection.CreateCommand();

                                personValue.ClearAllData();
                                personValue.SetAllVATInfoAvailable(true);

                                // The offset is removed again to get the company key, e.g. person
                                // 1000000042 reads company 42.
                                string SQLStr = "Select * From iVATLinked.dbo.Companies Where ID=" + (personID - iVATLinkedBaseID).ToString() + ";";
                                myCommand.CommandText = SQLStr;

                                OleDbDataReader Reader = myCommand.ExecuteReader();
                                try
                                {
                                    if (Reader.HasRows)
                                    {
                                        Reader.Read();
                                        // The offset is added back so the loaded PersonID stays in
                                        // the high range, and a later GetPerson call with this ID
                                        // returns to this branch.
                                        personValue.PersonID = DataReaderUtils.GetIntegerFromDataReader(Reader, "ID") + iVATLinkedBaseID;
                                        personValue.Code = DataReaderUtils.GetStringFromDataReader(Reader, "Name");
                                        personValue.PersonName = DataReaderUtils.GetStringFromDataReader(Reader, "Name");
                                        personValue.StreetAndNumber = DataReaderUtils.GetStringFromDataReader(Reader, "Street");
                                        personValue.ZIP = DataReaderUtils.GetStringFromDataReader(Reader, "ZIP");
                                        personValue.City = DataReaderUtils.GetStringFromDataReader(Reader, "City");

                                        //While I import the database,I can't set it different than 0.But when this happens, you
                                        //must not include it.)
                                        USState personUSState = new USState(USStateValue.usNoState);
                                        personValue.US_State = personUSState;
                                        Country personCountry;
                                        // The Country column holds a code string; if the Country
                                        // constructor or the read throws, the person gets
                                        // laNoCountry instead of failing the load.
                                        try
                                        {
                                            personCountry = new Country(DataReaderUtils.GetStringFromDataReader(Reader, "Country"));
                                        }
                                        catch
                                        {
                                            personCountry = new Country(CountryValue.laNoCountry);
                                        }
                                        personValue.Country = personCountry;
                                        Country MOSSCountry = new Country(CountryValue.laNoCountry);
                                        personValue.MOSSCountry = MOSSCountry;
                                        personValue.FaxNumber = String.Empty;
                                        personValue.TelephoneNumber = String.Empty;
                                        personValue.Email = String.Empty;
                                        personValue.RegisterOfCommerce = String.Empty;
                                        personValue.BancAccountNumber = String.Empty;
                                        // The external table has no start date column, so the
                                        // current moment is used; each load therefore yields a
                                        // different start date.
                                        personValue.SetStartDate(DateTime.Now);
                                        personValue.PersonType = new SpecialInfo(Engine.Persons.Enums.SpecialInfoValue.siNone);

                                        personValue.IBAN = String.Empty;
                                        personValue.BIC = String.Empty;
                                        personValue.ContactPerson = String.Empty;
                                    }
                                    else
                                        return false;
                                }
                                finally
                                {
                                    Reader.Close();
                                }

                                // Same default VAT records as the local branch: unused, monthly.
                                // Rows read below do not set a frequency, so every used country
                                // also keeps monthly.
                                foreach (int countryIndex in Enum.GetValues(typeof(CountryValue)))
                                {
                                    Country Country = new Country((CountryValue)countryIndex);

                                    VATNumberInfo VATNumberInfoRecord = new VATNumberInfo();
                                    VATNumberInfoRecord.CountryUsed = false;
                                    personValue.SetVATNumberInfo(Country, VATNumberInfoRecord);
                                    personValue.SetVATReportFrequency(Country, new VATReturnFrequency(Engine.Persons.Enums.VATReturnFrequencyValue.bfMonthly));
                                }

                                // Only VAT numbers not marked deleted are loaded, keyed by the
                                // company ID without the offset.
                                SQLStr = "Select * From iVATLinked.dbo.VATNumbers Where Deleted = 0 and CompanyID=" + (personID - iVATLinkedBaseID).ToString() + ";";
                                myCommand.CommandText = SQLStr;

                                Reader = myCommand.ExecuteReader();
                                try
                                {
                                    while (Reader.Read())
                                    {
                                        string vatNumber = string.Empty;
                                        try
                                        {
                                            // A read failure leaves vatNumber empty; the country
                                            // prefix check below then does not apply, and the
                                            // VATNumber constructor receives the empty string.
                                            vatNumber = DataReaderUtils.GetStringFromDataReader(Reader, "VATNumber");
                                        }
                                        catch
                                        {
                                        }

                                        Country vatNumberCountry;
                                        try
                                        {
                                            //iVATLinked has a bug yet that uvs2009810 gets the country code qq. 
                                            //For this purpose there is an workaround in Galmelia.
                                            string myCountry = DataReaderUtils.GetStringFromDataReader(Reader, "Country");
                                            // When the country column is empty, the country is
                                            // taken from the first two characters (the prefix) of
                                            // the VAT number. This applies only when the number is
                                            // longer than 2 characters.
                                            if (String.IsNullOrEmpty(myCountry) && !String.IsNullOrEmpty(vatNumber) && vatNumber.Length > 2)
                                            {
                                                myCountry = vatNumber.Substring(0, 2);
                                            }
                                            // Any exception from reading the column or building
                                            // the Country falls to the catch, which uses
                                            // laNoCountry.
                                            vatNumberCountry = new Country(myCountry);
                                        }
                                        catch
                                        {
                                            vatNumberCountry = new Country(CountryValue.laNoCountry);
                                        }
                                        VATNumberInfo VATNumberInfoRecord = new VATNumberInfo();
                                        Core.VATNumber myVatNumber = null;
                                        try
                                        {
                                            // As in the local branch, a number that cannot be
                                            // parsed leaves myVatNumber null, which is passed to
                                            // Assign without stopping the load.
                                            myVatNumber = new Core.VATNumber(vatNumber);
                                        }
                                        catch
                                        {
                                        }
                                        VATNumberInfoRecord.VATRegistrationNumber.Assign(myVatNumber);

                                        VATNumberInfoRecord.CountryUsed = true;
                                        //TypeeN have a different palace.
                                        VATNumberInfoRecord.VATNumberType = new VATNumberType((VATNumberTypeValue)(DataReaderUtils.GetIntegerFromDataReader(Reader, "VATNumberType") + 1));
                                        // The representative columns fill Name, Address1 and
                                        // Address3; Address2 is not assigned and keeps the value
                                        // the new VATNumberInfo starts with.
                                        VATNumberInfoRecord.Name = DataReaderUtils.GetStringFromDataReader(Reader, "NameRepr");
                                        VATNumberInfoRecord.Address1 = DataReaderUtils.GetStringFromDataReader(Reader, "StreetRepr");
                                        VATNumberInfoRecord.Address3 = DataReaderUtils.GetStringFromDataReader(Reader, "CityRepr");
                                        VATNumberInfoRecord.TaxNumber = DataReaderUtils.GetStringFromDataReader(Reader, "TaxNumber");
                                        //there is no permission to check the belonging of the fiscal unities at iVATlinked, so I make false to it.
                                        VATNumberInfoRecord.FiscalUnity = false;
                                        // Several VAT rows that resolve to the same country
                                        // overwrite one another, so the last row read for that
                                        // country wins.
                                        personValue.SetVATNumberInfo(vatNumberCountry, VATNumberInfoRecord);
                                    }
                                }
                                finally
                                {
                                    Reader.Close();
                                }

                                // Called only in the external branch; the local branch does not
                                // change the enabled status of the fields.
                                personValue.SetAllFieldsEnabledStatus(true);
                            }

                            finally
                            {
                                myConnection.Close();
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the PersonID for the person with the specified name and project ID.
        /// </summary>
        /// <param name="projectID">The project ID.</param>
        /// <param name="personName">Name of the person.</param>
        /// <returns></returns>
        public int GetPersonID(int projectID, string personName)
        {
            // Returns -1 when no person with this exact name exists in the project; with several
            // matches the first row's ID is taken, and the order is not set by the query.
            int personID = -1;

            using (DataAccessHelper dataAccess = new DataAccessHelper(this.GetConnectionString(true)))
            {
                StringBuilder sqlSb = new StringBuilder();
                sqlSb.Append("SELECT TBPERSONS.PRS_ID  ");
                sqlSb.Append("FROM TBPERSONS ");
                sqlSb.Append("WHERE (((TBPERSONS.PRS_ProjectID)=@ProjectID) AND ");
                sqlSb.Append("((TBPERSONS.PRS_Name)= @PersonName));");

                ArrayList queryParameters = new ArrayList();
                queryParameters.Add(dataAccess.CreateDbDataParameter("@ProjectID", DbType.Int32, projectID));
                queryParameters.Add(dataAccess.CreateDbDataParameter("@PersonName", DbType.AnsiString, personName));

                using (IDataReader datareader = dataAccess.ExecuteReader(sqlSb.ToString(), queryParameters))
                {
                    if (datareader.Read())
                    {
                        personID = (Int32)datareader.GetInt32(0);
                    }
                }
            }

            return personID;
        }


        /// <summary>
        /// Finds the specified personName in any of the projects  the specified projectIDs.
        /// </summary>
        /// <param name="projectIds">The project ids.</param>
        /// <param name="personName">Name of the person.</param>
        /// <returns>The project ID where the person was found first. -1 if the person could not be found.</returns>
        public int FindPersonNameInProjects(int[] projectIds, string personName)
        {
            // Returns the first project in array order in which the name exists, not the person
            // ID. An empty array or no match gives -1, and each project costs one GetPersonID
            // query.
            for (int i = 0; i < projectIds.Length; i++)
            {
                int personID = GetPersonID(projectIds[i], personName);
                if (personID > 0)
                {
                    return projectIds[i];
                }
            }
            return -1;
        }

        private bool ProjectExists(int projectId)
        {
            // ExecuteScalar yields null when no project row matches, which gives false; a row with
            // ID 0 or less also gives false.
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();

                OleDbCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandText = "Select PRJ_ID from TBProject where PRJ_ID=" + projectId.ToString();
                object res = myCommand.ExecuteScalar();
                if ((res != null) && ((Int32)res > 0))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public void UpdatePerson(Person PersonValue, int UseProjectID, out int PersonID, out int Result)
        {
            // The out values start as -1 and grNOT_OK and are replaced only after a successful
            // commit; a null person returns with these values and no database call.
            PersonID = -1;
            Result = (int)GeneralReturnValues.grNOT_OK;
            if (PersonValue != null)
            {
                using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
                {
                    myConnection.Open();

                    try
                    {
                        // All statements below share this transaction, so a failure in any child
                        // table rolls back the TBPERSONS changes as well. GetMaxIDForDatabaseTable
                        // opens its own connection for the new IDs.
                        OleDbTransaction myTransaction = myConnection.BeginTransaction();

                        try
                        {
                            OleDbCommand myCommand = myConnection.CreateCommand();
                            myCommand.Transaction = myTransaction;

                            int personID = -1;
                            int projectID = -1;

                            personID = PersonValue.PersonID;

                            if (UseProjectID != -1)
                                projectID = UseProjectID;

                            string SQLStr;
                            bool personExists = false;
                            // Existence is checked by ID only. A PersonID of 0 or less, or one
                            // with no TBPERSONS row, leads to an insert of a new row; an existing
                            // person keeps its project, since UseProjectID is used only in that
                            // insert.
                            if (personID > 0)
                            {
                                String sqlStr = "SELECT TBPERSONS.PRS_ID " +
                                                "FROM TBPERSONS " +
                                                "WHERE (((TBPERSONS.PRS_ID)=" + personID.ToString() + "));";

                                myCommand.CommandText = sqlStr;
                                using (OleDbDataReader aReader = myCommand.ExecuteReader())
                                {
                                    if (aReader.HasRows)
                                    {
                                        personExists = true;
                                    }
                                    aReader.Close();
                                }
                            }

                            if (!personExists)
                            {
                                // The new key is the global maximum plus 1 and is written back
                                // into PersonValue.PersonID, so callers see the new ID on the
                                // object as well as in the out parameter.
                                personID = GetMaxIDForDatabaseTable("TBPERSONS", "PRS_ID", "") + 1;
                                PersonValue.PersonID = personID;

                                // PRS_LocalID is numbered per project: if project 5 already has
                                // local IDs up to 12, the new person gets 13 whatever its global
                                // PRS_ID is.
                                int personLocalID = GetMaxIDForDatabaseTable("TBPERSONS", "PRS_LocalID", "TBPERSONS.PRS_ProjectID = " + projectID.ToString()) + 1;

                                SQLStr = "Insert Into TBPERSONS (PRS_ID, PRS_LocalID, PRS_ProjectID, PRS_StartDate) ";
                                // Only the key columns and start date go into the insert; the
                                // UPDATE below fills the rest for new and existing rows alike. The
                                // start date is truncated to a whole OLE Automation day, so
                                // 45000.75 is stored as 45000 and the time of day is dropped.
                                SQLStr = SQLStr + "Values (" + personID.ToString() + ", " + personLocalID.ToString() + ", " + projectID.ToString() + ", " + ((int)PersonValue.GetStartDate().ToOADate()).ToString() + ");";
                                myCommand.CommandText = SQLStr;
                                myCommand.ExecuteNonQuery();
                            }

                            // Text values pass through ConvertEx.ConvertToSQLHarmlessString before
                            // being put between quotes; enum values are written as their integers,
                            // matching the casts GetPerson uses when reading.
                            SQLStr = "Update TBPERSONS Set PRS_Name = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.PersonName) + "', ";
                            SQLStr = SQLStr + "PRS_Code = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.Code) + "', ";
                            SQLStr = SQLStr + "PRS_Address = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.StreetAndNumber) + "', ";
                            SQLStr = SQLStr + "PRS_ZIP = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.ZIP) + "', ";
                            SQLStr = SQLStr + "PRS_City = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.City) + "', ";
                            SQLStr = SQLStr + "PRS_USState = " + ((int)PersonValue.US_State.Value).ToString() + ", ";
                            SQLStr = SQLStr + "PRS_Country = " + ((int)PersonValue.Country.Value).ToString() + ", ";
                            SQLStr = SQLStr + "PRS_RegCommerce = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.RegisterOfCommerce) + "', ";
                            SQLStr = SQLStr + "PRS_Tel = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.TelephoneNumber) + "', ";
                            SQLStr = SQLStr + "PRS_Fax = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.FaxNumber) + "', ";
                            SQLStr = SQLStr + "PRS_Email = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.Email) + "', ";
                            SQLStr = SQLStr + "PRS_SpecialInfo = " + ((int)PersonValue.PersonType.Value).ToString() + ", ";
                            SQLStr = SQLStr + "PRS_BancAcount = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.BancAccountNumber) + "', ";
                            // The MOSS country is saved as its ISO code string, which GetPerson
                            // turns back into a Country. IBAN, BIC and ContactPerson are appended
                            // only when non-empty, so an empty value on the Person leaves the
                            // stored column as it was.
                            SQLStr = SQLStr + "PRS_OptedForMOSSCountry = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.MOSSCountry.GetISOCode()) + "'";
                            //add new columns for sepa
                            if (!String.IsNullOrEmpty(PersonValue.IBAN))
                                SQLStr = SQLStr + ", PRS_IBAN = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.IBAN) + "'";
                            if (!String.IsNullOrEmpty(PersonValue.BIC))
                                SQLStr = SQLStr + ", PRS_BIC = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.BIC) + "'";
                            if (!String.IsNullOrEmpty(PersonValue.ContactPerson))
                                SQLStr = SQLStr + ", PRS_ContactPerson = '" + ConvertEx.ConvertToSQLHarmlessString(PersonValue.ContactPerson) + "'";
                            SQLStr = SQLStr + " Where PRS_ID = " + personID.ToString() + ";";
                            myCommand.CommandText = SQLStr;
                            myCommand.ExecuteNonQuery();
                            // Local info is replaced wholesale: all rows of the person are deleted
                            // first, then one row is inserted for each country that needs one, so
                            // countries reset to defaults lose their row.
                            SQLStr = "Delete from TBLOCALINFO where (INF_PersonID = " + personID.ToString() + ");";
                            myCommand.CommandText = SQLStr;
                            myCommand.ExecuteNonQuery();
                            foreach (int countryIndex in Enum.GetValues(typeof(CountryValue)))
                            {
                                Country Country = new Country((CountryValue)countryIndex);
                                // A row is needed only when a country differs from the defaults
                                // GetPerson sets before reading TBLOCALINFO: a non-zero type
                                // count, threshold or option on, or a deduction type or mixed
                                // deduction type other than full and fixed percentage.
                                if (PersonValue.GetNumberPersonTypePerCountry(Country) != 0 ||
                                    PersonValue.GetTreshold(Country) ||
                                    PersonValue.GetOption(Country) ||
                                    PersonValue.GetDeductionType(Country).Value != Engine.Persons.Enums.DeductionTypeValue.saFull || 
                                    PersonValue.GetMixedDeductionType(Country).Value != Engine.Persons.Enums.MixedDeductionTypeValue.sgFixedPercentage)
                                {
                                    // The row is first inserted with threshold and option at 0 and
                                    // then updated by person and country, so all values are
                                    // written by the UPDATE that follows.
                                    SQLStr = "Insert Into TBLOCALINFO (INF_PersonID, INF_CountryID, INF_Treshold, INF_Option) ";
                                    SQLStr = SQLStr + "Values (" + personID.ToString() + ", " + ((int)Country.Value).ToString() + ", 0, 0);";
                                    myCommand.CommandText = SQLStr;
                                    myCommand.ExecuteNonQuery();
                                    SQLStr = "Update TBLOCALINFO Set INF_SpecialInfo = " + PersonValue.GetNumberPersonTypePerCountry(Country).ToString() + ", ";
                                    if (PersonValue.GetTreshold(Country))
                                    {
                                        SQLStr = SQLStr + "INF_Treshold = 1, ";
                                    }
                                    else
                                    {
                                        SQLStr = SQLStr + "INF_Treshold = 0, ";
                                    }
                                    if (PersonValue.GetOption(Country))
                                    {
                                        SQLStr = SQLStr + "INF_Option = 1, ";
                                    }
                                    else
                                    {
                                        SQLStr = SQLStr + "INF_Option = 0, ";
                                    }

                                    SQLStr = SQLStr + "INF_DeductionType = " + ((int)PersonValue.GetDeductionType(Country).Value).ToString() + ", ";
                                    SQLStr = SQLStr + "INF_MixedDeductionType = " + ((int)PersonValue.GetMixedDeductionType(Country).Value).ToString() + ", ";
                                    // The rate is formatted with two decimals by
                                    // ConvertEx.DoubleToSQLStr, matching the rounding GetPerson
                                    // applies when reading the value back.
                                    SQLStr = SQLStr + "INF_DeductionPercentage = " + ConvertEx.DoubleToSQLStr(PersonValue.GetFixedDeductionRate(Country), 2) + " ";
                                    SQLStr = SQLStr + "Where (INF_PersonID = " + personID.ToString() + ") ";
                                    SQLStr = SQLStr + "And (INF_CountryID = " + ((int)Country.Value).ToString() + ");";
                                    myCommand.CommandText = SQLStr;
                                    myCommand.ExecuteNonQuery();
                                }
                            }

                            // VAT numbers are also deleted and rewritten. A row is added for every
                            // country whose GetVATNumberInfo2 result is not null; countries
                            // without a record end up with no row.
                            SQLStr = "Delete from TBVATNUMBERS where (VAT_PERSONID = " + personID.ToString() + ");";
                            myCommand.CommandText = SQLStr;
                            myCommand.ExecuteNonQuery();
                            foreach (int countryIndex in Enum.GetValues(typeof(CountryValue)))
                            {
                                Country Country = new Country((CountryValue)countryIndex);
                                VATNumberInfo VATNumberInfoRecord = PersonValue.GetVATNumberInfo2((int)Country.Value);
                                if (VATNumberInfoRecord != null)
                                {
                                    SQLStr = "Insert Into TBVATNUMBERS (VAT_PersonID, VAT_CountryID) ";
                                    SQLStr = SQLStr + "Values (" + personID.ToString() + ", " + ((int)Country.Value).ToString() + ");";
                                    myCommand.CommandText = SQLStr;
                                    myCommand.ExecuteNonQuery();
                                    SQLStr = "Update TBVATNUMBERS Set VAT_VATNumber = '" + ConvertEx.ConvertToSQLHarmlessString(VATNumberInfoRecord.VATRegistrationNumber.VATNrValue) + "', ";
                                    SQLStr = SQLStr + "VAT_Type = " + ((int)VATNumberInfoRecord.VATNumberType.Value()).ToString() + ", ";
                                    SQLStr = SQLStr + "VAT_Name = '" + ConvertEx.ConvertToSQLHarmlessString(VATNumberInfoRecord.Name) + "', ";
                                    SQLStr = SQLStr + "VAT_TaxNumber = '" + ConvertEx.ConvertToSQLHarmlessString(VATNumberInfoRecord.TaxNumber) + "', ";
                                    if (VATNumberInfoRecord.FiscalUnity)
                                    {
                                        SQLStr = SQLStr + "FiscalUnity = 1, ";
                                    }
                                    else
                                    {
                                        SQLStr = SQLStr + "FiscalUnity = 0, ";
                                    }

                                    SQLStr = SQLStr + "VAT_Address1 = '" + ConvertEx.ConvertToSQLHarmlessString(VATNumberInfoRecord.Address1) + "', ";
                                    SQLStr = SQLStr + "VAT_Address2 = '" + ConvertEx.ConvertToSQLHarmlessString(VATNumberInfoRecord.Address2) + "', ";
                                    SQLStr = SQLStr + "VAT_Address3 = '" + ConvertEx.ConvertToSQLHarmlessString(VATNumberInfoRecord.Address3) + "', ";
                                    // The report frequency comes from the person's per-country
                                    // setting, not from the VAT record, and GetPerson reads it
                                    // back into the same per-country setting.
                                    SQLStr = SQLStr + "VAT_ReportFreq = " + ((int)PersonValue.GetVATReportFrequency(Country).Value).ToString() + " ";
                                    SQLStr = SQLStr + "Where (VAT_PersonID = " + personID.ToString() + ") And (VAT_CountryID = " + ((int)Country.Value).ToString() + ");";
                                    myCommand.CommandText = SQLStr;
                                    myCommand.ExecuteNonQuery();
                                }
                            }

                            // Nexus rows are rebuilt from the states that have a record. Only
                            // person, state and nexus type are written; the other NEX_ columns
                            // that GetPerson reads are not set here.
                            SQLStr = "Delete from TBNEXUS where (NEX_PERSONID = " + personID.ToString() + ");";
                            myCommand.CommandText = SQLStr;
                            myCommand.ExecuteNonQuery();
                            foreach (int usStateIndex in Enum.GetValues(typeof(USStateValue)))
                            {
                                // Enum value 0 is skipped, so no nexus row is written for it.
                                if (usStateIndex != 0)
                                {
                                    USState usState = new USState((USStateValue)usStateIndex);
                                    InfoNexus nexusRecord = PersonValue.GetNexus(usState.GetAbbrev());
                                    if (nexusRecord != null)
                                    {
                                        SQLStr = "Insert Into TBNEXUS (NEX_PersonID, NEX_StateID, NEX_Type) ";
                                        SQLStr = SQLStr + "Values (" + personID.ToString() + ", " + ((int)usStateIndex).ToString() + ", " + ((int)nexusRecord.NexusTypeValue).ToString() + ");";
                                        myCommand.CommandText = SQLStr;
                                        myCommand.ExecuteNonQuery();
                                    }
                                }
                            }

                            // The commit comes after every child table is rewritten; only then are
                            // the out parameters set to the person's ID and grOK.
                            myTransaction.Commit();
                            PersonID = personID;
                            Result = (int)GeneralReturnValues.grOK;
                        }
                        catch (Exception e)
                        {
                            // The transaction is rolled back and the exception rethrown, so on
                            // failure the caller gets the exception and none of the statements
                            // stay applied.
                            myTransaction.Rollback();
                            throw e;
                        }
                    }
                    finally
                    {
                        myConnection.Close();
                    }
                }
            }
        }

        public void DeletePerson(Person PersonValue)
        {
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();
                try
                {
                    // The person row and its rows in the four child tables are deleted in one
                    // transaction. Any failure, including a null PersonValue, is caught, rolled
                    // back and not reported, so the method returns normally whether or not
                    // anything was deleted.
                    OleDbTransaction myTransaction = myConnection.BeginTransaction();
                    try
                    {
                        OleDbCommand myCommand = myConnection.CreateCommand();
                        myCommand.Transaction = myTransaction;

                        string SQLStr;
                        int personID = PersonValue.PersonID;

                        // Person
                        SQLStr = "Delete from TBPERSONS where (PRS_ID = " + personID.ToString() + ");";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();
                        // LocalInfo
                        SQLStr = "Delete from TBLOCALINFO where (INF_PersonID = " + personID.ToString() + ");";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();
                        // VATNumbers
                        SQLStr = "Delete from TBVATNUMBERS where (VAT_PersonID = " + personID.ToString() + ");";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();
                        // Nexus
                        SQLStr = "Delete from TBNEXUS where (NEX_PersonID = " + personID.ToString() + ");";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();
                        // ExtraInfo
                        SQLStr = "Delete from TBEXTRAINFO where (EXT_PersonID = " + personID.ToString() + ");";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();

                        myTransaction.Commit();
                    }                    
                    catch
                    {
                        // The exception is swallowed after the rollback; callers cannot tell a
                        // failed delete from a successful one.
                        myTransaction.Rollback();
                    }
                }
                finally
                {
                    myConnection.Close();
                }
            }
        }

        public void DeleteAllPersons(int projectID)
        {
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();
                try
                {
                    OleDbTransaction myTransaction = myConnection.BeginTransaction();
                    try
                    {
                        OleDbCommand myCommand = myConnection.CreateCommand();
                        myCommand.Transaction = myTransaction;

                        // Child tables are cleared first because each of these deletes selects its
                        // person IDs from TBPersons; deleting TBPERSONS earlier would leave those
                        // subqueries empty and the child rows in place.
                        string SQLStr = "delete from TBLOCALINFO where INF_PersonID in (select PRS_ID from TBPersons where PRS_ProjectID = " + projectID.ToString() + ")";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();

                        SQLStr = "delete from TBEXTRAINFO where EXT_PersonID in (select PRS_ID from TBPersons where PRS_ProjectID = " + projectID.ToString() + ")";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();

                        SQLStr = "delete from TBNEXUS where NEX_PersonID in (select PRS_ID from TBPersons where PRS_ProjectID = " + projectID.ToString() + ")";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();

                        SQLStr = "delete from TBVATNUMBERS where VAT_PersonID in (select PRS_ID from TBPersons where PRS_ProjectID = " + projectID.ToString() + ")";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();

                        SQLStr = "Delete from TBPERSONS where (PRS_ProjectID = " + projectID.ToString() + ");";
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();

                        // The project row goes last, after all of its persons. As in DeletePerson,
                        // a failure rolls everything back and is not reported to the caller.
                        SQLStr = "Delete from TBPROJECT where PRJ_ID = " + projectID;
                        myCommand.CommandText = SQLStr;
                        myCommand.ExecuteNonQuery();

                        myTransaction.Commit();
                    }
                    catch
                    {
                        myTransaction.Rollback();
                    }
                }
                finally
                {
                    myConnection.Close();
                }
            }
        }

        public void MovePersonsToNewProject(int oldProjectID, int newProjectID)
        {
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();
                try
                {
                    OleDbCommand myCommand = myConnection.CreateCommand();
                    // Only PRS_ProjectID changes; child rows are keyed by person ID and follow
                    // automatically, and PRS_LocalID values stay as they were. No transaction is
                    // used because it is a single statement.
                    string SQLStr =    "UPDATE TBPERSONS " +
                                        "SET TBPERSONS.PRS_ProjectID = " + newProjectID.ToString() + " " +
                                        "WHERE (((TBPERSONS.PRS_ProjectID)=" + oldProjectID.ToString() + "));";
                    myCommand.CommandText = SQLStr;
                    myCommand.ExecuteNonQuery();
                }
                finally
                {
                    myConnection.Close();
                }
            }
        }

        public IList GetAllPersonCountries(int ProjectID)
        {
            // Returns one Country per distinct country integer among the project's persons; the
            // query sets no order.
            ArrayList countries = new ArrayList();
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();
                try
                {
                    OleDbCommand myCommand = myConnection.CreateCommand();
                    //SQL opstellen

                    string SQLStr =    "select distinct PRS_Country from TBPersons where PRS_ProjectID = " + ProjectID;
                    myCommand.CommandText = SQLStr;
                    using (OleDbDataReader Reader = myCommand.ExecuteReader())
                    {
                        while (Reader.Read())
                        {
                            Country country = new Country((CountryValue)DataReaderUtils.GetIntegerFromDataReader(Reader, "PRS_Country"));
                            countries.Add(country);
                        }
                    }
                }
                finally
                {
                    myConnection.Close();
                }
            }
            return countries;
        }

        /// <summary>
        /// Gets the project names.
        /// </summary>
        /// <param name="ProjectNames">The project names.</param>
        public void FillInProjectNames(SortedList ProjectNames)
        {
            // Adds one entry per project to the caller's list, keyed by project ID; rows with an
            // ID of 0 or less are left out.
            OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true));
            OleDbCommand myCommand = myConnection.CreateCommand();
            myConnection.Open();
            try
            {                
                string SQLStr = "SELECT PRJ_Name, PRJ_ID From TBPROJECT;";
                myCommand.CommandText = SQLStr;
                using (OleDbDataReader Reader = myCommand.ExecuteReader())
                {
                    while (Reader.Read())
                    {
                        int Index = DataReaderUtils.GetIntegerFromDataReader(Reader, "PRJ_ID");
                        string Name = DataReaderUtils.GetStringFromDataReader(Reader, "PRJ_Name");
                        // SortedList.Add throws on a key already in the list, so the list passed
                        // in must not already hold any of these project IDs.
                        if (Index > 0)
                            ProjectNames.Add(Index, Name);
                    }
                }
            }
            finally
            {
                myConnection.Close();
            }
        }

        public ICollection FillInProjectNames()
        {
            // Both columns are strings, so the ID is stored as text. SortedList keeps its keys in
            // ascending order, which gives rows ordered by project ID.
            DataTable sourceTemplate = new DataTable();
            sourceTemplate.Columns.Add(new DataColumn("ProjectName", typeof(string)));
            sourceTemplate.Columns.Add(new DataColumn("ProjectIndex", typeof(string)));

            SortedList Result = new SortedList();
            FillInProjectNames(Result);
            for (int ii = 0; ii < Result.Count; ii++)
            {
                string name = Result.GetByIndex(ii).ToString();
                string index = Result.GetKey(ii).ToString();

                DataRow row = sourceTemplate.NewRow();
                row[0] = name;
                row[1] = index;
                sourceTemplate.Rows.Add(row);
            }
            DataView dataResult = new DataView(sourceTemplate);
            return dataResult;
        }

        /// <summary>
        /// Gets the name of the project for the specified ID.
        /// </summary>
        /// <param name="projectID">The project ID.</param>
        /// <returns></returns>
        public string GetProjectNameForID(int projectID)
        {
            OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true));
            OleDbCommand myCommand = myConnection.CreateCommand();
            myConnection.Open();
            try
            {
                string SQLStr = "Select PRJ_NAME From TBPROJECT Where PRJ_ID=" + projectID.ToString();
                myCommand.CommandText = SQLStr;
                // ExecuteScalar returns null when no project has this ID, so the method returns
                // null in that case.
                return (string)myCommand.ExecuteScalar();
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Gets the ID of the project for the specified personID.
        /// </summary>
        /// <param name="personId">personID.</param>
        /// <returns></returns>
        public int GetProjectIdForPersonId(int personId)
        {
            OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true));
            OleDbCommand myCommand = myConnection.CreateCommand();
            myConnection.Open();
            try
            {
                // The inner join also requires the project row to exist, so a person whose project
                // is gone gives -1 just like an unknown person.
                string sqlCmd = "SELECT TBPROJECT.PRJ_ID " +
                                "FROM TBPROJECT " +
                                "INNER JOIN TBPERSONS ON TBPROJECT.PRJ_ID = TBPERSONS.PRS_ProjectID " +
                                "WHERE (((TBPERSONS.PRS_ID)=" + personId + "));";
                myCommand.CommandText = sqlCmd;

                OleDbDataReader myReader = myCommand.ExecuteReader();
                if (!myReader.HasRows)
                {
                    return -1;
                }
                myReader.Read();
                return myReader.GetInt32(0);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Adds the new project.
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <returns></returns>
        public int AddNewProject(string Name)
        {
            // The next project ID is the current maximum plus 1, so it is 1 on an empty table. The
            // lookup and the insert use separate connections.
            int ProjectID = GetMaxIDForDatabaseTable("TBProject", "PRJ_ID", "") + 1;
            if (ProjectID > 0)
            {
                OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true));
                OleDbCommand myCommand = myConnection.CreateCommand();
                myConnection.Open();
                try
                {
                    string SQLStr =    "Insert Into TBPROJECT (PRJ_ID, PRJ_Name) ";
                    SQLStr = SQLStr + "Values (" + ProjectID.ToString() + ", '" + ConvertEx.ConvertToSQLHarmlessString(Name) + "');";
                    myCommand.CommandText = SQLStr;
                    myCommand.ExecuteNonQuery();
                }
                finally
                {
                    myConnection.Close();
                }
            }
            return ProjectID;
        }

        public string GetConnectionString(bool UseSQlProvider)
        {
            // A configured or passed-in connection string takes priority and is returned for both
            // values of UseSQlProvider.
            if (m_ConnectionString.Length > 0)
                return m_ConnectionString;
            string path = String.Empty;
            // The DataFolder setting should end with a path separator, since the Access file path
            // is appended to it directly.
            if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings.Get("DataFolder")))
                path = System.Configuration.ConfigurationManager.AppSettings.Get("DataFolder");
            else
                path = @"c:\program files\VAT Applications\GalmeliaData\";
            int DataBaseType = GetDatabaseType();
            switch (DataBaseType)
            {
                case (int)DataBaseValues.daAccess:
                    return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + @"Persons\GalmeliaPersons.mdb;Persist Security Info=False";
                case (int)DataBaseValues.daSQLServer:

                    // OleDbConnection requires a Provider keyword, so the OLE DB methods ask for
                    // true; the false form leaves the provider out and is used by the name lookup
                    // in GetPerson(string, int, Person).
                    if (UseSQlProvider)
                    {
                        return "Provider=SQLOLEDB;Data Source=localhost;Initial Catalog=GalmeliaPersons;Integrated Security=SSPI;";
                    }
                    return "Data Source=localhost;Initial Catalog=GalmeliaPersons;Integrated Security=SSPI;";
            }
            // A database type that matches neither case gives an empty string, which makes the
            // connection fail when it is opened.
            return "";
        }

        private int GetDatabaseType()
        {
            // A missing DataBaseType setting converts to 0, and a non-numeric value throws when it
            // is converted.
            return Convert.ToInt16(System.Configuration.ConfigurationManager.AppSettings.Get("DataBaseType"));
        }

        /// <summary>
        /// Check het overzicht  op gelijke BTW-nummers
        /// </summary>
        /// <returns>Een string met alle gevonden fouten</returns>
        public string CheckForEqualVATNumbers()
        {
            // Lists pairs of persons in the same project that hold the same VAT number for the
            // same country, one line per pair; with no pairs it returns a fixed message instead.
            string foefjes = "";
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                OleDbCommand myCommand = myConnection.CreateCommand();
                myConnection.Open();
                try
                {

                    string sSQLString = "";
                    int DataBaseType = GetDatabaseType();
                    switch (DataBaseType)
                    {
                        case (int)DataBaseValues.daAccess:
                            sSQLString =    "SELECT TBVATNUMBERS.VAT_VATNumber, TBPERSONS.PRS_Name, TBPERSONS_1.PRS_Name AS Expr1, TBPROJECT.PRJ_NAME ";
                            sSQLString = sSQLString + "FROM TBVATNUMBERS AS TBVATNUMBERS_1 INNER JOIN TBPERSONS AS TBPERSONS_1 ON TBVATNUMBERS_1.VAT_PersonID = ";
                            sSQLString = sSQLString + "TBPERSONS_1.PRS_ID, TBPROJECT INNER JOIN (TBPERSONS INNER JOIN TBVATNUMBERS ON TBPERSONS.PRS_ID = ";
                            sSQLString = sSQLString + "TBVATNUMBERS.VAT_PersonID) ON TBPROJECT.PRJ_ID = TBPERSONS.PRS_ProjectID ";
                            sSQLString = sSQLString + "WHERE (((TBVATNUMBERS.VAT_VATNumber)=[TBVATNUMBERS_1].[VAT_VATNumber]) AND ";
                            // Requiring the first person ID to be strictly greater than the second
                            // keeps a row from matching itself and lists each pair once: persons 5
                            // and 9 sharing a number give one row, with person 9's name first.
                            sSQLString = sSQLString + "((TBVATNUMBERS.VAT_PersonID)>[TBVATNUMBERS_1].[VAT_PersonID]) AND ";
                            sSQLString = sSQLString + "((TBVATNUMBERS.VAT_CountryID)=[TBVATNUMBERS_1].[VAT_CountryID]) AND ";
                            sSQLString = sSQLString + "((TBPERSONS.PRS_ProjectID)=[TBPERSONS_1].[PRS_ProjectID]));";
                            break;
                        case (int)DataBaseValues.daSQLServer:
                            sSQLString =    "SELECT TBVATNUMBERS.VAT_VATNumber, TBPERSONS.PRS_Name, TBPERSONS_1.PRS_Name AS Expr1, TBPROJECT.PRJ_NAME ";
                            sSQLString = sSQLString + "FROM TBVATNUMBERS INNER JOIN ";
                            // Same conditions as the Access query, written as explicit joins; a
                            // database type matching neither case leaves the command text empty.
                            sSQLString = sSQLString + "TBVATNUMBERS TBVATNUMBERS_1 ON TBVATNUMBERS.VAT_PersonID > TBVATNUMBERS_1.VAT_PersonID AND ";
                            sSQLString = sSQLString + "TBVATNUMBERS.VAT_CountryID = TBVATNUMBERS_1.VAT_CountryID AND ";
                            sSQLString = sSQLString + "TBVATNUMBERS.VAT_VATNumber = TBVATNUMBERS_1.VAT_VATNumber INNER JOIN ";
                            sSQLString = sSQLString + "TBPERSONS ON TBVATNUMBERS.VAT_PersonID = TBPERSONS.PRS_ID INNER JOIN ";
                            sSQLString = sSQLString + "TBPERSONS TBPERSONS_1 ON TBVATNUMBERS_1.VAT_PersonID = TBPERSONS_1.PRS_ID AND ";
                            sSQLString = sSQLString + "TBPERSONS.PRS_ProjectID = TBPERSONS_1.PRS_ProjectID INNER JOIN ";
                            sSQLString = sSQLString + "TBPROJECT ON TBPERSONS.PRS_ProjectID = TBPROJECT.PRJ_ID;";
                            break;
                    }

                    myCommand.CommandText = sSQLString;
                    OleDbDataReader Reader = myCommand.ExecuteReader();
                    // Each matching row adds one line ending in CRLF, holding the number, both
                    // person names and the project name.
                    if (Reader.HasRows)
                    {
                        while (Reader.Read())
                        {
                            foefjes = foefjes + "BTW Nummer: " + Reader.GetString(Reader.GetOrdinal("VAT_VATNumber")) + " - " + Reader.GetString(Reader.GetOrdinal("PRS_Name")) + " en " +
                                Reader.GetString(Reader.GetOrdinal("Expr1")) + " - Dossier: " + Reader.GetString(Reader.GetOrdinal("PRJ_NAME")) + "\r\n";
                        }
                    }
                    else
                    {
                        foefjes = "Er werden geen fouten gevonden in de databank";
                    }

                    return foefjes;
                }
                finally
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Gets the VAT numbers for the specified project ID from the database.
        /// </summary>
        /// <param name="projectId">The project ID.</param>
        /// <returns></returns>
        public List<string> GetVATNumbers(int projectId)
        {
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();
                try
                {                    
                    // The numbers of all persons in the project, ordered by person ID; the
                    // fallback empty list below is used only when Fill produces no table.
                    string sqlString = "SELECT TBVATNUMBERS.VAT_VATNumber ";
                    sqlString += "FROM TBPERSONS INNER JOIN TBVATNUMBERS ON TBPERSONS.PRS_ID = TBVATNUMBERS.VAT_PersonID ";
                    sqlString += "WHERE (((TBPERSONS.PRS_ProjectID)=" + projectId.ToString() + "))";
                    sqlString += "ORDER BY TBPERSONS.PRS_ID;";

                    DataSet ds = new DataSet();
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlString, myConnection);
                    da.Fill(ds);

                    if (ds.Tables.Count > 0)
                    {
                        List<string> vatNumbers = new List<string>(ds.Tables[0].Rows.Count);
                        foreach (DataRow dataRow in ds.Tables[0].Rows)
                        {
                            vatNumbers.Add((string)dataRow.ItemArray[0]);
                        }
                        return vatNumbers;
                    }
                }
                finally
                {
                    myConnection.Close();
                }
            }
            return new List<string>(0); ;            
        }

        /// <summary>
        /// Gets the VAT numbers and address details for the specified project ID from the database.
        /// </summary>
        /// <param name="projectId">The project ID.</param>
        /// <returns></returns>
        public List<VATNumber> GetVATNumbers_And_Details(int projectId)
        {
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();
                try
                {
                    string sqlString = "SELECT TBVATNUMBERS.VAT_VATNumber, VAT_Name, VAT_Address1, VAT_Address2, VAT_Address3 ";
                    sqlString += "FROM TBPERSONS INNER JOIN TBVATNUMBERS ON TBPERSONS.PRS_ID = TBVATNUMBERS.VAT_PersonID ";
                    sqlString += "WHERE (((TBPERSONS.PRS_ProjectID)=" + projectId.ToString() + "))";
                    sqlString += "ORDER BY TBPERSONS.PRS_ID, TBVATNUMBERS.VAT_VATNumber;";

                    DataSet ds = new DataSet();
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlString, myConnection);
                    da.Fill(ds);

                    if (ds.Tables.Count > 0)
                    {
                        List<VATNumber> vatNumbers = new List<VATNumber>(ds.Tables[0].Rows.Count);
                        foreach (DataRow dataRow in ds.Tables[0].Rows)
                        {
                            // The detail columns are mapped in order: VAT_Name to the name
                            // representative, VAT_Address1 to the address, VAT_Address2 to the zip
                            // and VAT_Address3 to the city representative.
                            VATNumber number = new VATNumber((string)dataRow.ItemArray[0]);
                            //"VAT_Name, VAT_Address1, VAT_Address2, VAT_Address3 
                            number.VATNrNameRepresentative = (string)dataRow.ItemArray[1];
                            number.VATNrAddressRepresentative = (string)dataRow.ItemArray[2];
                            number.VATNrZipRepresentative = (string)dataRow.ItemArray[3];
                            number.VATNrCityRepresentative = (string)dataRow.ItemArray[4];

                            vatNumbers.Add(number);
                        }
                        return vatNumbers;
                    }
                }
                finally
                {
                    myConnection.Close();
                }
            }
            return new List<VATNumber>(0);
        }


        [Obsolete("Gebruik de gelijknamige functie hierboven. Het resultaat daarvan is veel gemakkelijker te databinden (Kees - 29/01/2009)")]
        public void GetVATNumbers(int projectID, ref object[,] VATNumbers)
        {
            using (OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true)))
            {
                myConnection.Open();
                try
                {
                    // The array is replaced by one with a row per VAT number: column 0 holds the
                    // person ID and column 1 a VATNumber built from the stored text. If Fill
                    // yields no table, the array passed in is left unchanged.
                    string SQLStr = "SELECT TBPERSONS.PRS_ProjectID, TBVATNUMBERS.VAT_VATNumber, TBPERSONS.PRS_ID ";
                    SQLStr = SQLStr + "FROM TBPERSONS INNER JOIN TBVATNUMBERS ON TBPERSONS.PRS_ID = TBVATNUMBERS.VAT_PersonID ";
                    SQLStr = SQLStr + "WHERE (((TBPERSONS.PRS_ProjectID)=" + projectID.ToString() + "))";
                    SQLStr = SQLStr + "ORDER BY TBPERSONS.PRS_ID;";
                    DataSet ds = new DataSet();
                    OleDbDataAdapter da = new OleDbDataAdapter(SQLStr, myConnection);
                    da.Fill(ds);

                    if (ds.Tables.Count > 0)
                    {
                        DataTable tbPersons = ds.Tables[0];
                        int intRowCount = tbPersons.Rows.Count;
                        VATNumbers = new object[intRowCount, 2];

                        int j = 0;
                        foreach (DataRow tbPersonRow in ds.Tables[0].Rows)
                        {
                            VATNumber aNr = new VATNumber(tbPersonRow.ItemArray[1].ToString());

                            VATNumbers.SetValue(tbPersonRow.ItemArray[2], j, 0);
                            VATNumbers.SetValue(aNr, j, 1);

                            j++;
                        }
                    }
                }
                finally
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Creates the XML list of persons for the contributor module.
        /// </summary>
        /// <param name="projectID"></param>
        /// <param name="maxItems"></param>
        /// <param name="searchTerm"></param>
        /// <returns></returns>
        public string GetPersonsList(int projectID, int maxItems, string searchTerm, bool includeTutorial)
        {
            // Runs FillInPersons without a country filter and writes each row as an Entity
            // element, giving, for example, an EntityList with one Entity whose Name is the
            // escaped person name and whose ID is 12. Text goes through ConvertEx.CheckXMLData,
            // and no XML declaration is added.
            DataView dataResult = (DataView)FillInPersons(searchTerm, projectID, maxItems, includeTutorial);
            DataTable dt = dataResult.Table;
            string xmlString = "<EntityList>";
            for (int i = 1; i <= dt.Rows.Count; ++i)
            {
                DataRow itemInfo = dt.Rows[i - 1];
                xmlString += "<Entity>";
                xmlString += "<Name>";
                xmlString += ConvertEx.CheckXMLData(itemInfo.ItemArray.GetValue(0).ToString()); // Name
                xmlString += "</Name>";
                xmlString += "<ID>";
                xmlString += ConvertEx.CheckXMLData(itemInfo.ItemArray.GetValue(1).ToString()); // ID
                xmlString += "</ID>";
                xmlString += "</Entity>";
            }
            xmlString += "</EntityList>";

            return xmlString;
        }
        
        /// <summary>
        /// Gets the persons for the specified project ID from the database.
        /// </summary>
        /// <param name="TextToSearch">The text to search.</param>
        /// <param name="ProjectID">The project ID.</param>
        /// <param name="MaxItems">The max items.</param>
        /// <returns></returns>
        public ICollection FillInPersons(string TextToSearch, int ProjectID, int MaxItems, bool includeTutorial)
        {
            // A country ID of -1 turns off the country filter in the full overload, which applies
            // it only for values of 0 or more.
            return FillInPersons(-1, TextToSearch, ProjectID, MaxItems, includeTutorial);
        }        

        /// <summary>
        /// Gets the persons for the specified project ID from the database.
        /// </summary>
        /// <param name="CountryID">The country ID.</param>
        /// <param name="TextToSearch">The text to search.</param>
        /// <param name="ProjectID">The project ID.</param>
        /// <param name="MaxItems">The max items.</param>
        /// <param name="includeTutorial">if set to <c>true</c> the results will be extended with persons from the tutorial database.</param>
        /// <returns></returns>        
        public ICollection FillInPersons(int CountryID, string TextToSearch, int ProjectID, int MaxItems, bool includeTutorial)
        {
            string SQLStr = "";
            DataTable sourceTemplate = new DataTable();
            sourceTemplate.Columns.Add(new DataColumn("PersonName", typeof(string)));
            sourceTemplate.Columns.Add(new DataColumn("PersonIndex", typeof(string)));
            
            OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true));
            OleDbCommand myCommand = myConnection.CreateCommand();
            myConnection.Open();
            try
            {
                // Both database branches build the same SQL. With project 7, tutorial included, a
                // search text and country 3, it reads WHERE ((PRS_ProjectID=7) OR
                // (PRS_ProjectID=1)) And (PRS_Name Like ?) And (PRS_Country=3) ORDER BY PRS_Name.
                // A project ID of -1 uses 1=1 to match every project.
                int DataBaseType = GetDatabaseType();
                switch (DataBaseType)
                {
                    case (int)DataBaseValues.daAccess:
                        SQLStr = "SELECT PRS_Name, PRS_ID From TBPERSONS";
                        if (ProjectID != -1)
                            SQLStr = SQLStr + " WHERE ((PRS_ProjectID=" + ProjectID.ToString() + ")";
                        else
                            SQLStr = SQLStr + " WHERE ((1=1)";
                        // The tutorial condition sits inside the same parentheses as the project
                        // filter, so the name and country filters apply to tutorial persons too.
                        if (includeTutorial)
                            SQLStr = SQLStr + " OR (PRS_ProjectID=1)";
                        SQLStr = SQLStr + ")";
                        if (TextToSearch != "")
                        {
                            // OLE DB binds parameters by position, so the ? takes the single added
                            // parameter whatever its name; the text is wrapped in % on both sides,
                            // so it matches anywhere in the name.
                            SQLStr = SQLStr + " And (PRS_Name Like ?)";
                            myCommand.Parameters.AddWithValue("@SearchText", "%" + TextToSearch + "%");
                        }
                        if (CountryID >= 0)
                            SQLStr = SQLStr + " And (PRS_Country=" + CountryID.ToString() + ")";
                        SQLStr = SQLStr + " ORDER BY PRS_Name;";
                        break;
                    case (int)DataBaseValues.daSQLServer:
                        SQLStr = "SELECT PRS_Name, PRS_ID From TBPERSONS";
                        if (ProjectID != -1)
                            SQLStr = SQLStr + " WHERE ((PRS_ProjectID=" + ProjectID.ToString() + ")";
                        else
                            SQLStr = SQLStr + " WHERE ((1=1)";
                        if (includeTutorial)
                            SQLStr = SQLStr + " OR (PRS_ProjectID=1)";
                        SQLStr = SQLStr + ")";
                        if (TextToSearch != "")
                        {
                            SQLStr = SQLStr + " And (PRS_Name Like ?)";
                            myCommand.Parameters.AddWithValue("@SearchText", "%" + TextToSearch + "%");
                        }
                        if (CountryID >= 0)
                            SQLStr = SQLStr + " And (PRS_Country=" + CountryID.ToString() + ")";
                        SQLStr = SQLStr + " ORDER BY PRS_Name;";
                        break;
                }
                myCommand.CommandText = SQLStr;
                using (OleDbDataReader Reader = myCommand.ExecuteReader())
                {
                    if (Reader.HasRows)
                    {
                        // j is one more than the number of rows added, so the loop stops once
                        // exactly MaxItems rows are in the table; with MaxItems 3 it breaks after
                        // the third row. A MaxItems of 0 or less reads every row.
                        int j = 1;
                        while (Reader.Read())
                        {
                            j++;
                            string PersonName = Reader.GetString(Reader.GetOrdinal("PRS_Name"));
                            int PersonIndex = Reader.GetInt32(Reader.GetOrdinal("PRS_ID"));

                            DataRow row = sourceTemplate.NewRow();
                            row[0] = PersonName;
                            row[1] = PersonIndex.ToString();
                            sourceTemplate.Rows.Add(row);
                            if (MaxItems > 0)
                            {
                                if (j > MaxItems)
                                    break;
                            }
                        }
                    }
                    Reader.Close();
                }
            }
            finally
            {
                myConnection.Close();
            }

            DataView dataResult = new DataView(sourceTemplate);
            return dataResult;
        }

        /// <summary>
        /// Suggests the persons which names start with the specified search term.
        /// </summary>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="projectId">The project id.</param>
        /// <param name="maxCount">The maximum count.</param>
        /// <returns></returns>
        public DataTable SuggestPersons(string searchTerm, int projectId, int maxCount)
        {
            // Wraps the single project ID in a one-element array for the overload that accepts
            // several projects.
            return SuggestPersons(searchTerm, new int[1] { projectId }, maxCount);
        }

        /// <summary>
        /// Suggests the persons which names start with the specified search term.
        /// </summary>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="projectIds">The project ids.</param>
        /// <param name="maxCount">The maximum count.</param>
        /// <returns></returns>
        public DataTable SuggestPersons(string searchTerm, int[] projectIds, int maxCount)
        {
            using (DataAccessHelper dataAccess = new DataAccessHelper(GetConnectionString(true)))
            {
                StringBuilder sqlSb = new StringBuilder();

                // Local persons from the listed projects are unioned with active external
                // companies whose names match, and the combined set is ordered by name. The
                // project IDs are integers written into the IN list.
                sqlSb.Append("Select * From ");
                sqlSb.Append("((SELECT TBPERSONS.PRS_Name, TBPERSONS.PRS_ID ");
                sqlSb.Append("From TBPERSONS inner join TBPROJECT ON (TBPERSONS.PRS_ProjectID = TBPROJECT.PRJ_ID)  ");
                sqlSb.Append("WHERE ((TBPROJECT.PRJ_ID in (");
                for (int i = 0; i < projectIds.Length; i++)
                {
                    if (i > 0)
                    {
                        sqlSb.Append(",");
                    }
                    sqlSb.Append(projectIds[i].ToString());
                }
                sqlSb.Append(")) And (TBPERSONS.PRS_Name Like @SearchTerm))) ");
                sqlSb.Append("Union ");
                // External company IDs are shifted by the same 1000000000 as iVATLinkedBaseID, so
                // a selected ID can be passed straight to GetPerson; the union takes its column
                // names from the first select, which is why the outer query orders by PRS_Name.
                sqlSb.Append("(SELECT Name, 1000000000+ID ");
                sqlSb.Append("From iVATLinked.dbo.Companies ");
                sqlSb.Append("WHERE Name Like @SearchTerm and deleted = 0 and CompanyType = 0 )) Temp ");
                sqlSb.Append("Order By PRS_Name ");

                ArrayList queryParameters = new ArrayList();
                // The search term is passed unchanged to both LIKE conditions, so any wildcard has
                // to be part of the term itself.
                queryParameters.Add(dataAccess.CreateDbDataParameter("@SearchTerm", DbType.AnsiString, searchTerm));

                DataSet dataSet = new DataSet();
                dataAccess.FillDataSet(sqlSb.ToString(), queryParameters, dataSet);

                return dataSet.Tables[0];
            }
        }

        /// <summary>
        /// Suggests the persons based on a vat number.
        /// </summary>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="projectIds">The project ids.</param>
        /// <returns></returns>
        public DataTable SuggestPersonsByVatNumber(string searchTerm, int[] projectIds)
        {
            using (DataAccessHelper dataAccess = new DataAccessHelper(GetConnectionString(true)))
            {
                StringBuilder sqlSb = new StringBuilder();
                // Returns name and VAT number pairs for persons in the listed projects whose
                // number matches the LIKE term; as in SuggestPersons, wildcards must be part of
                // the term.
                sqlSb.Append("SELECT     TBPERSONS.PRS_Name, TBVATNUMBERS.VAT_VATNumber ");
                sqlSb.Append("FROM         TBPERSONS INNER JOIN ");
                sqlSb.Append("TBPROJECT ON TBPERSONS.PRS_ProjectID = TBPROJECT.PRJ_ID INNER JOIN ");
                sqlSb.Append("TBVATNUMBERS ON TBPERSONS.PRS_ID = TBVATNUMBERS.VAT_PersonID ");
                sqlSb.Append(" WHERE ((TBPROJECT.PRJ_ID in (");
                for (int i = 0; i < projectIds.Length; i++)
                {
                    if (i > 0)
                    {
                        sqlSb.Append(",");
                    }
                    sqlSb.Append(projectIds[i].ToString());
                }
                sqlSb.Append(")) And  (TBVATNUMBERS.VAT_VATNumber LIKE @VATNumber)) ORDER BY TBPERSONS.PRS_Name;");

                ArrayList queryParameters = new ArrayList();
                queryParameters.Add(dataAccess.CreateDbDataParameter("@VATNumber", DbType.AnsiString, searchTerm));

                DataSet dataSet = new DataSet();
                dataAccess.FillDataSet(sqlSb.ToString(), queryParameters, dataSet);

                return dataSet.Tables[0];
            }
        }

        /// <summary>
        /// Gets the commissioner countries for the specified project ID from the database. 
        /// </summary>
        /// <param name="ProjectID">The project ID.</param>
        /// <param name="MaxItems">The max items.</param>
        /// <param name="SearchText">The search text.</param>
        /// <param name="Sorted">if set to <c>true</c> the result will be sorted.</param>
        /// <param name="language">The language.</param>
        /// <param name="File">The file.</param>
        /// <param name="includeTutorial">if set to <c>true</c> persons from the tutorial project will be included.</param>
        /// <returns></returns>        
        public ICollection FillInPersonCountries(int ProjectID, int MaxItems, string SearchText, bool Sorted, LanguageValue language, TranslationFile File, bool includeTutorial)
        {
            string SQLStr = "";
            string CountryName;
            Country country;
            // Builds a list of the distinct countries of the persons that match the filter, shown
            // as translated country names with their country IDs, and headed by an all-entries row
            // with ID -1. The filter SQL follows the same pattern as FillInPersons, without a
            // country condition.
            DataTable sourceTemplate = new DataTable();
            sourceTemplate.Columns.Add(new DataColumn("PersonCountryName", typeof(string)));
            sourceTemplate.Columns.Add(new DataColumn("PersonCountryIndex", typeof(string)));

            OleDbConnection myConnection = new OleDbConnection(GetConnectionString(true));
            OleDbCommand myCommand = myConnection.CreateCommand();
            myConnection.Open();
            try
            {
                int DataBaseType = GetDatabaseType();
                switch (DataBaseType)
                {
                    case (int)DataBaseValues.daAccess:
                        SQLStr = "SELECT distinct PRS_COUNTRY From TBPERSONS";
                        if (ProjectID != -1)
                        {
                            SQLStr = SQLStr + " WHERE ((PRS_ProjectID=" + ProjectID.ToString() + ")";
                        }
                        else
                        {
                            SQLStr = SQLStr + " WHERE ((1=1)";
                        }
                        if (includeTutorial)
                            SQLStr = SQLStr + " OR (PRS_ProjectID = 1)";
                        SQLStr = SQLStr + ")";
                        if (SearchText != "")
                        {
                            SQLStr = SQLStr + " And (PRS_Name Like ?)";
                            myCommand.Parameters.AddWithValue("@SearchText", "%" + SearchText + "%");
                        }
                        SQLStr = SQLStr + ";";
                        break;
                    case (int)DataBaseValues.daSQLServer:
                        SQLStr = "SELECT distinct PRS_COUNTRY From TBPERSONS";
                        if (ProjectID != -1)
                        {
                            SQLStr = SQLStr + " WHERE ((PRS_ProjectID=" + ProjectID.ToString() + ")";
                        }
                        else
                        {
                            SQLStr = SQLStr + " WHERE ((1=1)";
                        }
                        if (includeTutorial)
                            SQLStr = SQLStr + " OR (PRS_ProjectID = 1)";
                        SQLStr = SQLStr + ")";


                        if (SearchText != "")
                        {
                            SQLStr = SQLStr + " And (PRS_Name Like ?)";
                            myCommand.Parameters.AddWithValue("@SearchText", "%" + SearchText + "%");
                        }
                        SQLStr = SQLStr + ";";
                        break;
                }
                myCommand.CommandText = SQLStr;
                OleDbDataReader Reader = myCommand.ExecuteReader();
                if (Reader.HasRows)
                {
                    // As in FillInPersons, j counts rows read, not rows added, so rows skipped as
                    // duplicate names still count towards MaxItems.
                    int j = 1;
                    while (Reader.Read())
                    {
                        j++;
                        int intCountryValue = Reader.GetInt32(Reader.GetOrdinal("PRS_COUNTRY"));
                        CountryValue countryValue = (CountryValue)intCountryValue;
                        country = new Country(countryValue);
                        CountryName = country.GetName(language, File);

                        // Rows are de-duplicated by translated name; single quotes are doubled for
                        // the DataTable.Select filter, so a name containing an apostrophe matches
                        // correctly. Two country codes that translate to the same name keep only
                        // the first.
                        string Filtering1 = ("PersonCountryName = '" + (CountryName ?? String.Empty).Replace("'", "''") + "'");
                        DataRow[] Rows = sourceTemplate.Select(Filtering1);
                        if (Rows.Length == 0)
                        {
                            DataRow row = sourceTemplate.NewRow();
                            row[0] = CountryName;
                            row[1] = country.GetCountryID().ToString();
                            sourceTemplate.Rows.Add(row);
                        }
                        if (MaxItems > 0)
                        {
                            if (j > MaxItems)
                            {
                                break;
                            }
                        }
                    }
                    // The all-entries row, with the translated "ALLES" text in brackets and ID -1,
                    // is inserted at position 0 whether or not any countries were found, so the
                    // list always starts with it.
                    DataRow placeholder = sourceTemplate.NewRow();
                    placeholder[0] = "[" + File.GetStringFromDutchKeyText("ALLES", language) + "]";
                    placeholder[1] = "-1";
                    sourceTemplate.Rows.InsertAt(placeholder, 0);
                }
                else
                {
                    DataRow placeholder = sourceTemplate.NewRow();
                    placeholder[0] = "[" + File.GetStringFromDutchKeyText("ALLES", language) + "]";
                    placeholder[1] = "-1";                    
                    sourceTemplate.Rows.InsertAt(placeholder, 0);
                }
            }
            finally
            {
                myConnection.Close();
            }

            DataView dataResult = new DataView(sourceTemplate);
            return dataResult;
        }

    }
}
