using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Galmelia.Data;
using Xunit;

namespace Galmelia.Tests.Data
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free loopback port with a new database file made from
    /// the shipped schema scripts, and stops it after the tests of the collection.
    /// </summary>
    public sealed class SqlServerFixture : IDisposable
    {
        private static readonly string[] Scripts =
        {
            "001_iVATEngineService/src/EngineWarehouse.sql",
            "004_Galmelia/src/Diagnostics/UserActivity.sql",
            "004_Galmelia/src/Licensing/Sheriff/Data/ClientRefCodes.sql",
            "004_Galmelia/src/Monitoring/Inbox/ReportingInbox.sql"
        };

        private readonly string m_DatabaseFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly SqlServer.TdsServer m_Server;

        public SqlServerFixture()
        {
            RepoRoot = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(RepoRoot, "iVAT.slnx")))
            {
                RepoRoot = Path.GetDirectoryName(RepoRoot.TrimEnd('/'));
            }
            m_Server = new SqlServer.TdsServer(m_DatabaseFile, 0);
            foreach (string script in Scripts)
            {
                m_Server.RunScript(Path.Combine(RepoRoot, script));
            }
            m_Server.Start();
            ConnectionString = "Data Source=127.0.0.1," + m_Server.Port + ";Initial Catalog=iVAT;User ID=sa;Password=sa";
        }

        public string ConnectionString { get; private set; }

        public string RepoRoot { get; private set; }

        public void Insert(string table, params object[] values)
        {
            using (DataAccessHelper helper = new DataAccessHelper(ConnectionString))
            {
                ArrayList parameters = new ArrayList();
                string names = "";
                for (int i = 0; i < values.Length; i++)
                {
                    names += (i > 0 ? ", " : "") + "@p" + i;
                    parameters.Add(new SqlParameter("@p" + i, values[i]));
                }
                helper.ExecuteNonQuery("INSERT INTO " + table + " VALUES (" + names + ")", parameters);
            }
        }

        public object Scalar(string query)
        {
            return Row(query)[0];
        }

        public object[] Row(string query)
        {
            using (DataAccessHelper helper = new DataAccessHelper(ConnectionString))
            {
                DataSet set = new DataSet();
                helper.FillDataSet(query, null, set);
                return set.Tables[0].Rows[0].ItemArray;
            }
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            m_Server.Dispose();
            File.Delete(m_DatabaseFile);
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
