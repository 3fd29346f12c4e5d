using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Galmelia.Data;

namespace iVATEngineService
{
    public class EngineWarehouseDatamodule
    {
        private string m_connectionString;
        private static readonly object m_StoreLock = new object();

        public EngineWarehouseDatamodule(string connectionString)
        {
            this.m_connectionString = connectionString;
        }

        /// <summary>
        /// Determines is a filename has been registed in the
        /// register table
        /// </summary>
        /// <param name="fileName">filename for document.
        /// Example: sv12345678.xml</param>
        public bool IsFileNameRegistered(string fileName)
        {
            using (DataAccessHelper dataaccess = new DataAccessHelper(m_connectionString))
            {
                string sql = "select count(*) from [invoice filenames register] where FileName = @FileName";

                ArrayList dbDataParameterCollection = new ArrayList();
                dbDataParameterCollection.Add(dataaccess.CreateDbDataParameter("@FileName", DbType.String, fileName));

                // The cast assumes the provider returns COUNT(*) as a boxed int.
                return (int)(dataaccess.ExecuteScalar(sql, dbDataParameterCollection)) > 0;
            }
        }

        /// <summary>
        /// Determines is a filename has been registed in the
        /// error log table
        /// </summary>
        /// <param name="fileName">Partial filename for document.
        /// Example: sv12345678.xml</param>
        public bool IsFileNameInErrorLog(string fileName)
        {
            using (DataAccessHelper dataaccess = new DataAccessHelper(m_connectionString))
            {
                // The leading wildcard makes this a suffix match, so "sv1.xml" also matches a
                // stored "abcsv1.xml"; any "%" or "_" in the name acts as a wildcard.
                string sql = "select count(*) from [error log] where [Document Name]" + " like @DocumentName";

                ArrayList dbDataParameterCollection = new ArrayList();
                dbDataParameterCollection.Add(dataaccess.CreateDbDataParameter("@DocumentName", DbType.String, "%" + fileName));

                return (int)(dataaccess.ExecuteScalar(sql, dbDataParameterCollection)) > 0;
            }
        }

        /// <summary>
        /// Saves input and output document to Database
        /// </summary>
        public void StoreProcessedXMLFile(DateTime ProcesDate, string InputXML, string OutputXML)
        {
            lock (m_StoreLock)
            using (DataAccessHelper dataaccess = new DataAccessHelper(m_connectionString))
            {
                int maxid = 0;
                //Hämta högsta värdet på index i log kolumnen. 
                string sql = "SELECT MAX(ID) AS MaxID FROM EngineTransactionLog";
                using (IDataReader dataReader = dataaccess.ExecuteReader(sql, null))
                {
                    try
                    {
                        dataReader.Read();
                        // On an empty table MAX returns NULL, GetInt32 throws and the catch falls
                        // back to ID 1.
                        maxid = dataReader.GetInt32(dataReader.GetOrdinal("MaxID")) + 1;
                    }
                    catch
                    {
                        maxid = 1;
                    }
                }

                //Spara Loggposten i tabellen en EngineTransactionLog
                sql = "INSERT INTO EngineTransactionLog (ID, DateProcessed, InputXML, OutputXML) ";
                // The next ID is MAX+1 read in a separate statement; the lock keeps two concurrent
                // calls in this process from picking the same ID.
                sql+= "VALUES (@ID, @PDate, @InXML, @OutXML) ";
                
                ArrayList dbDataParameterCollection = new ArrayList();
                dbDataParameterCollection.Add( dataaccess.CreateDbDataParameter("@ID",DbType.Int32, maxid ));
                // Named "@Pdate" while the SQL uses "@PDate"; matching then depends on the
                // provider's name comparison.
                dbDataParameterCollection.Add(dataaccess.CreateDbDataParameter("@Pdate", DbType.DateTime, ProcesDate ));
                dbDataParameterCollection.Add(dataaccess.CreateDbDataParameter("@InXML",DbType.String, InputXML ));
                dbDataParameterCollection.Add(dataaccess.CreateDbDataParameter("@OutXML",DbType.String, OutputXML ));

                //Execute the query
                dataaccess.ExecuteNonQuery(sql, dbDataParameterCollection);
            }
        }

        public void ClearEngineServiceHistory()
        {
            using (DataAccessHelper dataaccess = new DataAccessHelper(m_connectionString))
            {
                //Sql command in GALMELIA server
                string sql = "DELETE FROM EngineTransactionLog";
                
                //Execute the query
                dataaccess.ExecuteNonQuery(sql, null);
            }
        }
    }
}
