/*
 * Looks up licence reference-code rows either by exact code or by code prefix, and maps each row
 * to a ReferenceCodeInfo. Each public method opens its own DataAccessHelper with the stored
 * connection string and runs a parameterised query. It disposes the reader and the helper before
 * returning. GetReferenceCodeInfo does the column-to-property mapping for both methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

using Galmelia.Data;
using Galmelia.Licensing.Sheriff.Data.Interfaces;
using Galmelia.Licensing.Sheriff.Service;


namespace Galmelia.Licensing.Sheriff.Data
{
	/// <summary>
	/// Reads licence reference codes from the "Client Ref Codes" table.
	/// </summary>
	public class SheriffDataModule : ISheriffDataAccess
	{

        public SheriffDataModule(string connectionString)
		{
            m_ConnectionString = connectionString;
        }

    #region Interface

        /// <summary>
        /// A null code is rejected with ArgumentNullException, and a code with no matching row
        /// returns null. Only the first row read is mapped, so any further rows with the same code
        /// are ignored.
        /// </summary>
        public ReferenceCodeInfo GetReferenceCode(string referenceCode)
        {
            if (referenceCode == null)
            {
                throw new ArgumentNullException("referenceCode", "No value specified for the referenceCode");
            }

            using (DataAccessHelper helper = new DataAccessHelper(m_ConnectionString))
            {
                // The table and column names are bracketed because they contain spaces. The code
                // goes in as a parameter instead of being joined into the SQL.
                string query = "SELECT [Client Ref Codes].* FROM [Client Ref Codes] WHERE ((([Client Ref Codes].[Client Reference Code])=@ReferenceCode));";

                ArrayList parameters = new ArrayList(1);

                parameters.Add(helper.CreateDbDataParameter("@ReferenceCode", DbType.String, referenceCode));

                using (IDataReader dataReader = helper.ExecuteReader(query, parameters))
                {
                    if (dataReader.Read())
                    {
                        ReferenceCodeInfo referenceCodeInfo = GetReferenceCodeInfo(dataReader);
                        return referenceCodeInfo;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns every row whose reference code starts with machineCode, in the order the reader
        /// yields them. No match gives an empty list, not null.
        /// </summary>
        public List<ReferenceCodeInfo> GetReferenceCodes(string machineCode)
        {
            if (machineCode == null)
            {
                throw new ArgumentNullException("machineCode", "No value specified for the machineCode");
            }

            var result = new List<ReferenceCodeInfo>();

            // An empty machineCode would leave the pattern as just "%", which matches every row,
            // so the empty list is returned without querying.
            if(machineCode == string.Empty)
            {
                return result;
            }

            string query = "SELECT [Client Ref Codes].* FROM [Client Ref Codes] WHERE ((([Client Ref Codes].[Client Reference Code]) like @ReferenceCode));";

            using (DataAccessHelper helper = new DataAccessHelper(m_ConnectionString))
            {
                ArrayList parameters = new ArrayList(1);
                
                // The appended % makes the LIKE a prefix match: "AB12" matches both "AB12-001" and
                // "AB12".
                parameters.Add(helper.CreateDbDataParameter("@ReferenceCode", DbType.String, machineCode + '%'));

                using (IDataReader dataReader = helper.ExecuteReader(query, parameters))
                {
                    while (dataReader.Read())
                    {
                        ReferenceCodeInfo referenceCodeInfo = GetReferenceCodeInfo(dataReader);
                        result.Add(referenceCodeInfo);
                    }
                }

                return result;
            }
        }

        #endregion      
        /// <summary>
        /// Reads the columns by name, so their order in the table does not matter, but each named
        /// column must exist. The typed getters need matching column types: the three date fields
        /// are read with GetString and so must be text. A NULL in any typed column makes the getter
        /// throw. Only "Extra Key" goes through DataReaderUtils instead.
        /// </summary>
        private ReferenceCodeInfo GetReferenceCodeInfo(IDataReader dataReader)
        {
            var returnValue = new ReferenceCodeInfo
                        {
                              ID                = dataReader.GetInt32(dataReader.GetOrdinal("ID"))
                            , ClientName        = dataReader.GetString(dataReader.GetOrdinal("Client Name"))
                            , ClientProgram     = dataReader.GetString(dataReader.GetOrdinal("Client Program"))
                            , ProductID         = dataReader.GetString(dataReader.GetOrdinal("Client Product ID"))
                            , ReferenceCode     = dataReader.GetString(dataReader.GetOrdinal("Client Reference Code"))
                            , ClientLicenceKey  = dataReader.GetString(dataReader.GetOrdinal("Client Licence Key"))
                            , DateStarted       = dataReader.GetString(dataReader.GetOrdinal("Date Started"))
                            , CodeTerminated    = dataReader.GetInt32(dataReader.GetOrdinal("Code Terminated"))
                            , DateTerminated    = dataReader.GetString(dataReader.GetOrdinal("Date Terminated"))
                            , UsersLimit        = dataReader.GetInt32(dataReader.GetOrdinal("Users Limit"))
                            , AccessLimit       = dataReader.GetInt32(dataReader.GetOrdinal("Access Limit"))
                            , ExtraKey          = DataReaderUtils.GetStringFromDataReader(dataReader, "Extra Key")
                            , Origin            = dataReader.GetInt32(dataReader.GetOrdinal("Origin"))
                            , DateModified      = dataReader.GetString(dataReader.GetOrdinal("DateModified"))
                            , AdminUser         = dataReader.GetInt32(dataReader.GetOrdinal("AdminUser"))
                        };                   
            return returnValue;
        }

		#region Private Variables		

		/// <summary>
		/// Assigned only in the constructor and read by each query method.
		/// </summary>
		private string m_ConnectionString;
		
		#endregion
	}
}
