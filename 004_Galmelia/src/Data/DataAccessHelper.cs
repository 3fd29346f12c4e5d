/*
 * Wraps one database connection and runs queries through it, choosing SQL Server, Access or Oracle
 * from the text of the connection string. The constructor fixes the provider and creates the
 * connection without opening it. Each execute method opens it on demand through OpenConnection and
 * leaves it open until Dispose. BeginTransaction stores a transaction that CreateDbCommand
 * attaches to every command created after it. ExecuteNonQuery, ExecuteReader and FillDataSet
 * rewrite parameter names to the provider's prefix, changing the query text to match, while
 * ExecuteScalar binds parameters exactly as they are given.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Collections;
using System.Text.RegularExpressions;

namespace Galmelia.Data
{
    public class DataAccessHelper : IDisposable
    {
        /// <summary>
        /// Set once in the constructor; every provider switch in this class branches on it.
        /// </summary>
        private readonly Enums.DatabaseType _databaseType;
        /// <summary>
        /// The connection string as it is actually used; for SQL Server and Oracle any Provider
        /// entry has been removed. DoBulkInsert also opens its own separate connection from it.
        /// </summary>
        private string _connectionstring;
        /// <summary>
        /// Created unopened in the constructor, opened on first use by OpenConnection, and disposed
        /// only in Dispose.
        /// </summary>
        private IDbConnection _dbConnection;
        /// <summary>
        /// The most recent transaction from BeginTransaction; it is attached to each command
        /// created afterwards and is cleared only by Dispose.
        /// </summary>
        private IDbTransaction _dbTransaction;

        public DataAccessHelper(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {

                // Detection is by case-insensitive substring: a string needs both "DATA SOURCE="
                // and "INITIAL CATALOG=" to count as SQL Server. For example, "Provider=p;Data
                // Source=s;Initial Catalog=c" is treated as SQL Server and stored as "Data
                // Source=s;Initial Catalog=c".
                if (connectionString.ToUpper().IndexOf("DATA SOURCE=") > -1 && connectionString.ToUpper().IndexOf("INITIAL CATALOG=") > -1)
                {
                    this._databaseType = Enums.DatabaseType.dt_SqlServer;
                    this._connectionstring = RemoveProviderParameter(connectionString);
                }
                else if (connectionString.ToUpper().IndexOf("MICROSOFT.JET.OLEDB") > -1)
                {
                    // The OLE DB string is kept whole because OleDbConnection needs its Provider
                    // entry.
                    this._databaseType = Enums.DatabaseType.dt_Access;
                    this._connectionstring = connectionString;
                }
                else
                {
                    // Any other non-empty string is taken to be Oracle, with no further check of
                    // its contents.
                    this._databaseType = Enums.DatabaseType.dt_Oracle;
                    this._connectionstring = RemoveProviderParameter(connectionString);
                }

                switch (this._databaseType)
                {
                    case Enums.DatabaseType.dt_Access:
                        this._dbConnection = new OleDbConnection(this._connectionstring);
                        break;
                    case Enums.DatabaseType.dt_SqlServer:
                        this._dbConnection = new SqlConnection(this._connectionstring);
                        break;
                    case Enums.DatabaseType.dt_Oracle:
                        this._dbConnection = new System.Data.OracleClient.OracleConnection(this._connectionstring);

                        break;                        
                    default:
                        throw new Exception("DataAccessHelper: Unknown databaseType");
                        
                }
            }
            else
            {
                // A null or empty string fails construction with a NullReferenceException, so no
                // instance ever has an empty connection string.
                this._connectionstring = String.Empty;
                throw new NullReferenceException("Empty connection string was passed");
            }
        }

        /// <summary>
        /// Only the connection is disposed; the transaction reference is dropped here without a
        /// commit or rollback. Callers have to dispose the helper, because the execute methods
        /// leave the connection open.
        /// </summary>
        public void Dispose()
        {
            this._dbTransaction = null;

            if (this._dbConnection != null)
            {
                this._dbConnection.Dispose();
            }
            this._dbConnection = null;
        }

        /// <summary>
        /// Opens the connection only when it is not already open, so calls made one after another
        /// reuse the same open connection. The null check fails only after Dispose.
        /// </summary>
        private void OpenConnection()
        {
            if (this._dbConnection == null)
            {
                throw new NullReferenceException ("DataAccessHelper - OpenConnection: No connection available");
            }

            if (this._dbConnection.State != ConnectionState.Open)
            {
                this._dbConnection .Open();
            }
        }

        /// <summary>
        /// Splits on ';', trims each entry, drops the entries that begin with "Provider", and joins
        /// the rest with ';' before removing the trailing separator. For example, "Provider=p; Data
        /// Source=s" becomes "Data Source=s". Empty entries are kept.
        /// </summary>
        private string RemoveProviderParameter(string connectionStr)
        {
            string strippedString = String.Empty;

            string[] keys = connectionStr.Split(';');

            foreach (string key in keys)
            {
                string trimmedKey = key.Trim();

                // The match is case-sensitive and anchored at the start, so an entry written as
                // "provider=" in lowercase is kept.
                if (trimmedKey.IndexOf("Provider") != 0)
                {
                    strippedString += trimmedKey + ';';
                }
            }

            if (strippedString.Length > 0)
            {
                strippedString = strippedString.Substring(0, strippedString.Length - 1);
            }

            return strippedString;
        }

        /// <summary>
        /// Opens the connection if needed and stores the new transaction for CreateDbCommand to
        /// use; the caller commits or rolls back through the returned object.
        /// </summary>
        public IDbTransaction BeginTransaction()
        {
            this.OpenConnection();
            if (this._dbConnection.State == ConnectionState.Open)
            {
                this._dbTransaction = this._dbConnection.BeginTransaction();
                return this._dbTransaction;
            }
            else
            {
                throw new Exception("No connection available for creating transaction");
            }
            

        }

        /// <summary>
        /// Creates the provider's own parameter class with the name exactly as given; the name is
        /// changed later by FormatQueryParameter if needed. Size is set only when dataLength is
        /// above zero, so zero or the -1 from the shorter overload keeps the provider's default
        /// size.
        /// </summary>
        public IDbDataParameter CreateDbDataParameter(string parameterName, DbType parameterType,
            int dataLength, Object parameterValue)
        {
            IDbDataParameter parameter = null;

            switch (this._databaseType)
            {
                case Enums.DatabaseType.dt_Access:
                    parameter = new System.Data.OleDb.OleDbParameter { ParameterName = parameterName, DbType = parameterType };
                    if (dataLength > 0)
                    {
                        parameter.Size = dataLength;
                    }
                    parameter.Value = parameterValue;

                    break;
                case Enums.DatabaseType.dt_SqlServer:
                    parameter = new System.Data.SqlClient.SqlParameter { ParameterName = parameterName, DbType = parameterType };
                    if (dataLength > 0)
                    {
                        parameter.Size = dataLength;
                    }
                    parameter.Value = parameterValue;

                    break;
                case Enums.DatabaseType.dt_Oracle:
                    parameter = ((IDbDataParameter)(new System.Data.OracleClient.OracleParameter { ParameterName = parameterName, DbType = parameterType }));
                    if (dataLength > 0)
                    {
                        parameter.Size = dataLength;
                    }
                    parameter.Value = parameterValue;

                    break;

                default:
                    throw new Exception("DataAccessHelper: Unknown databaseType");
                    

            }

            return parameter;
        }

        public IDbDataParameter CreateDbDataParameter(string parameterName, DbType parameterType, Object parameterValue)
        {
            return this.CreateDbDataParameter(parameterName, parameterType, -1, parameterValue);
        }

        /// <summary>
        /// Returns a new command of the provider's type, enlisted in the stored transaction if one
        /// exists; the caller sets the connection and the text.
        /// </summary>
        private IDbCommand CreateDbCommand()
        {
            switch (this._databaseType)
            {
                case Enums.DatabaseType.dt_Access:
                    IDbCommand oleDbCommand = new System.Data.OleDb.OleDbCommand();
                    if (this._dbTransaction != null)
                    {
                        oleDbCommand.Transaction = this._dbTransaction;
                    }
                    return oleDbCommand;
                    

                case Enums.DatabaseType.dt_SqlServer:
                    IDbCommand sqlCommand = new System.Data.SqlClient.SqlCommand();

                    if (this._dbTransaction != null)
                    {
                        sqlCommand.Transaction = this._dbTransaction;
                    }

                    return sqlCommand;

                case Enums.DatabaseType.dt_Oracle:
                    IDbCommand oracleCommand = new System.Data.OracleClient.OracleCommand();

                    if (this._dbTransaction != null)
                    {
                        oracleCommand.Transaction = this._dbTransaction;
                    }

                    return oracleCommand;

                default:
                    throw new Exception("DataAccessHelper: Unknown databaseType");
            }
        }

        /// <summary>
        /// Opens a separate connection from the connection string instead of using _dbConnection,
        /// so the copy does not take part in _dbTransaction. BatchSize equals the row count, which
        /// sends every row in one batch. Columns are mapped by identical name, so the destination
        /// table needs a column with each source column's name.
        /// </summary>
        public void DoBulkInsert(string destinationTable, DataTable aDataTable)
        {
            if (this._databaseType == Enums.DatabaseType.dt_SqlServer)
            {
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(this._connectionstring))
                {
                    bulkCopy.BatchSize = aDataTable.Rows.Count;
                    bulkCopy.DestinationTableName = destinationTable;

                    foreach (DataColumn column in aDataTable.Columns)
                    {
                        bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                    }

                    bulkCopy.WriteToServer(aDataTable);
                }
            }
            else
            {
                throw new Exception("DataAccessHelper: Bulk Copy only available for SQL Server");
            }
        }

        /// <summary>
        /// Opens the shared connection and returns an adapter whose select command has no
        /// transaction set, unlike commands from CreateDbCommand.
        /// </summary>
        public IDbDataAdapter CreateDataAdapter(string selectQuery)
        {
            if (selectQuery != null)
            {
                this.OpenConnection();

                switch (this._databaseType)
                {
                    case Enums.DatabaseType.dt_Access:
                        return new System.Data.OleDb.OleDbDataAdapter(selectQuery, this._dbConnection as OleDbConnection);

                    case Enums.DatabaseType.dt_SqlServer:
                        return new System.Data.SqlClient.SqlDataAdapter(selectQuery,
                            this._dbConnection as SqlConnection);

                    case Enums.DatabaseType.dt_Oracle:
                        return new System.Data.OracleClient.OracleDataAdapter(selectQuery,
                            this._dbConnection as System.Data.OracleClient.OracleConnection);

                    default:
                        throw new Exception("DataAccessHelper: Unknown databaseType");
                }
            }
            else
            {
                throw new NullReferenceException("A null reference was passed for the select query");
            }
        }

        /// <summary>
        /// Wraps a command from CreateDbCommand; its concrete type matches the provider, which is
        /// what the as-casts in each branch depend on.
        /// </summary>
        private IDbDataAdapter CreateDataAdapter(IDbCommand dbCommand)
        {
            if (dbCommand != null)
            {
                this.OpenConnection();

                switch (this._databaseType)
                {
                    case Enums.DatabaseType.dt_Access:
                        return new System.Data.OleDb.OleDbDataAdapter(dbCommand as System.Data.OleDb.OleDbCommand);
                    case Enums.DatabaseType.dt_SqlServer:
                        return new System.Data.SqlClient.SqlDataAdapter(dbCommand as System.Data.SqlClient.SqlCommand);
                    case Enums.DatabaseType.dt_Oracle:
                        return new System.Data.OracleClient.OracleDataAdapter(dbCommand as System.Data.OracleClient.OracleCommand);
                    default:
                        throw new Exception("DataAccessHelper: Unknown databaseType");
                }
            }
            else
            {
                throw new ArgumentNullException("A null reference was passed in for the dbCommand parameter");
            }
        }

        /// <summary>
        /// Parameters are added exactly as passed, with no type check and no renaming, so their
        /// names must already match the placeholders in sqlQuery. The result is the first column of
        /// the first row, or null when no row comes back.
        /// </summary>
        public object ExecuteScalar(string sqlQuery, ArrayList parameterCollection)
        {
            if (sqlQuery != null)
            {
                object result = null;

                this.OpenConnection();

                IDbCommand command = this.CreateDbCommand();

                if (command != null)
                {
                    command.Connection = this._dbConnection;
                    command.CommandText = sqlQuery;

                    if (parameterCollection != null)
                    {
                       

                        for (int i = 0; i < parameterCollection.Count; i++)
                        {
                            command.Parameters.Add(parameterCollection[i]);
                        }
                    }
                    

                    result = command.ExecuteScalar();
                }

                return result;

            }
            else
            {
                throw new NullReferenceException(this.GetNullQueryExceptionMessage());
            }
        }

        /// <summary>
        /// Returns the number of affected rows. CreateDbCommand never returns null, so the -1
        /// default is not returned by that path.
        /// </summary>
        public int ExecuteNonQuery(string sqlQuery, ArrayList parameterCollection)
        {
            if (sqlQuery != null)
            {
                int result = -1;

                this.OpenConnection();
                IDbCommand command = this.CreateDbCommand();
                if (command != null)
                {
                    command.Connection = this._dbConnection;

                    if (parameterCollection != null)
                    {
                       

                        // The query is passed by ref because renaming parameters can change its
                        // text.
                        this.AddDataParametersToDBCommand(command, ref sqlQuery, parameterCollection);
                    }
                    

                    // CommandText is assigned only after the rewrite; assigning it earlier would
                    // leave the old parameter names in the command.
                    command.CommandText = sqlQuery;
                    result = command.ExecuteNonQuery();
                }

                return result;

            }
            else
            {
                throw new NullReferenceException(this.GetNullQueryExceptionMessage());
            }
        }

        /// <summary>
        /// The reader is opened without a CommandBehavior, so closing it leaves the shared
        /// connection open. The caller owns the reader and must close it.
        /// </summary>
        public IDataReader ExecuteReader(string sqlQuery, ArrayList parameterCollection)
        {
            if (sqlQuery != null)
            {
                this.OpenConnection();

                IDbCommand command = this.CreateDbCommand();
                if (command != null)
                {
                    command.Connection = this._dbConnection;
                    if (parameterCollection != null)
                    {
                        this.AddDataParametersToDBCommand(command, ref sqlQuery, parameterCollection);
                    }

                    command.CommandText = sqlQuery;
                    IDataReader resultReader = command.ExecuteReader();

                    return resultReader;
                }
                else
                {
                    return null;
                }

            }
            else
            {
                throw new NullReferenceException(this.GetNullQueryExceptionMessage());
            }
        }

        /// <summary>
        /// Builds the command the same way ExecuteNonQuery does, including the stored transaction,
        /// then fills the caller's DataSet through a command-based adapter. A null query raises
        /// ArgumentNullException here, where the other execute methods raise
        /// NullReferenceException.
        /// </summary>
        public void FillDataSet(string query, ArrayList parameterCollection, DataSet fillDataSet)
        {
            if (query != null)
            {
                this.OpenConnection();

                IDbCommand dbCommand = this.CreateDbCommand();
                if (dbCommand != null)
                {
                    dbCommand.Connection = this._dbConnection;

                    if (parameterCollection != null)
                    {
                        this.AddDataParametersToDBCommand(dbCommand, ref query, parameterCollection);
                    }

                    dbCommand.CommandText = query;
                }
                IDbDataAdapter dataAdapter = this.CreateDataAdapter(dbCommand);

                dataAdapter.Fill(fillDataSet);
            }
            else
            {
                throw new ArgumentNullException("null reference for query paramater");
            }
        }

        /// <summary>
        /// Does nothing if any argument is null. For each element it rewrites the query and the
        /// parameter's name, then adds the parameter. An element that is not an IDbDataParameter
        /// throws after the earlier elements have already been added to the command.
        /// </summary>
        private void AddDataParametersToDBCommand(IDbCommand command, ref string query, ArrayList parameterCollection)
        {
            if ((command != null) && (query != null) && (parameterCollection != null))
            {
                for (int i = 0; i < parameterCollection.Count; i++)
                {
                    IDbDataParameter dataParameter = parameterCollection[i] as IDbDataParameter;

                    if (dataParameter == null)
                    {
                        throw new Exception("DataAccessHelper: The passed object was not of type IDbDataParameter");
                    }
                    else
                    {
                        this.FormatQueryParameter(ref query, dataParameter);
                        command.Parameters.Add(dataParameter);
                    }


                }
            }
        }

        public int SelectNewIdentity(string oracleSequenceName)
        {
            string identityQuery = string.Empty;

            switch (this._databaseType)
            {
                case Enums.DatabaseType.dt_Access:
                    identityQuery = "SELECT @@Identity";
                    break;

                case Enums.DatabaseType.dt_SqlServer:
                    identityQuery = "SELECT @@Identity";
                    break;

                case Enums.DatabaseType.dt_Oracle:
                    if (!String.IsNullOrEmpty(oracleSequenceName))
                    {
                        // The sequence name is concatenated into the SQL rather than bound as a
                        // parameter, so only letters, digits, '_', '$', '#' and '.' are accepted.
                        if (!Regex.IsMatch(oracleSequenceName, "^[A-Za-z0-9_$#.]+$"))
                        {
                            throw new Exception("DataAccessHelper: Invalid Oracle sequence name");
                        }

                        identityQuery = "SELECT " + oracleSequenceName + ".CURRVAL AS ID from DUAL";
                    }
                    else
                    {
                        throw new Exception("DataAccessHelper: No Oracle sequence name was passed");
                    }

                    break;
                default:
                    throw new Exception("DataAccessHelper: Unknown databaseType");
                   
            }


            object identity = this.ExecuteScalar(identityQuery, null);

            if (identity != null && identity != DBNull.Value)
            {
                return Int32.Parse(identity.ToString());
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Passes no sequence name, so this overload works only for Access and SQL Server; Oracle
        /// throws.
        /// </summary>
        public int SelectNewIdentity()
        {
            return this.SelectNewIdentity((string)null);
        }

        /// <summary>
        /// Wraps the input in '%' on both sides, so "abc" becomes "%abc%", while null or empty
        /// becomes "%", which matches every non-null value. Any '%' or '_' inside the input keeps
        /// its wildcard meaning.
        /// </summary>
        public string FormatLikeQueryClause(string likeClause)
        {
            switch (this._databaseType)
            {
                case Enums.DatabaseType.dt_Access:
                    if (string.IsNullOrEmpty(likeClause))
                    {
                        return "%";
                    }
                    else
                    {
                        return (string.Format("%{0}%", likeClause));
                    }

                case Enums.DatabaseType.dt_SqlServer:
                    if (string.IsNullOrEmpty(likeClause))
                    {
                        return "%";
                    }
                    else
                    {
                        return (string.Format("%{0}%", likeClause));
                    }

                case Enums.DatabaseType.dt_Oracle:
                    throw new NotImplementedException("Formatting of 'like' clause for Oracle not yet implemented ");
                default:
                    throw new Exception("DataAccessHelper: Unknown databaseType");
                    
            }
        }


        #region Helper Methods

        private string GetNullQueryExceptionMessage()
        {
            return "A null reference was passed for the sql query";
        }

        /// <summary>
        /// The query is rewritten only when the name appears in it; every occurrence of the name is
        /// replaced.
        /// </summary>
        private void FormatQueryParameter(ref string query, IDbDataParameter queryParameter)
        {
            // The names are compared ignoring case, and only the prefix can differ between them.
            // For example, on SQL Server, parameter ":Id" with query "WHERE Id = :Id" becomes
            // "@Id", and the query becomes "WHERE Id = @Id". If the query does not contain the
            // name, the parameter keeps its original name.
            string originalParamName = queryParameter.ParameterName;
            string formattedParamName = this.FormatDataParameterName(originalParamName);

            if (String.Compare(originalParamName, formattedParamName, true) != 0)
            {
                if (query.IndexOf(originalParamName) >= 0)
                {
                    query = query.Replace(originalParamName, formattedParamName);
                    queryParameter.ParameterName = formattedParamName;
                }
            }
        }

        /// <summary>
        /// Sets the parameters for Access and SQL Server to the form @paramname and for Oracle to the form :paramname
        /// </summary>
        private string FormatDataParameterName(string origParamName)
        {
            // Every ':' is removed for Access and SQL Server, and every '@' for Oracle, not just a
            // leading one, before the provider's prefix is added. For example, ":Id" becomes
            // "@Id", and on Oracle "@Id" becomes ":Id". A null or empty name is returned
            // unchanged.
            if (!String.IsNullOrEmpty(origParamName))
            {
                if (this._databaseType == Enums.DatabaseType.dt_Access || this._databaseType == Enums.DatabaseType.dt_SqlServer)
                {
                    origParamName = origParamName.Replace(":", String.Empty);

                    if (origParamName.IndexOf("@") != 0)
                    {
                        return "@" + origParamName;
                    }
                    else
                    {
                        return origParamName;
                    }
                }
                else if (this._databaseType == Enums.DatabaseType.dt_Oracle)
                {
                    origParamName = origParamName.Replace("@", String.Empty);

                    if (origParamName.IndexOf(":") != 0)
                    {
                        return ":" + origParamName;
                    }
                    else
                    {
                        return origParamName;
                    }
                }
                else
                {
                    throw new Exception("DataAccessHelper: Unknown DatabaseType");
                }
            }
            else
            {
                return origParamName;
            }
        }
        #endregion
    }
}
