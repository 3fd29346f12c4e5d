using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Galmelia.Data;
using Galmelia.Data.Interfaces;
using Galmelia.Monitoring.Inbox;
using Xunit;

namespace Galmelia.Tests.Data
{
    [Collection("SqlServer")]
    public class DataAccessHelperTests
    {
        private readonly SqlServerFixture m_Database;

        public DataAccessHelperTests(SqlServerFixture database)
        {
            m_Database = database;
        }

        [Fact]
        public void ReaderScalarNonQueryAndDataSetRunOnTheDatabase()
        {
            using (DataAccessHelper helper = new DataAccessHelper(m_Database.ConnectionString))
            {
                helper.ExecuteNonQuery("CREATE TABLE Items (ID int NOT NULL, Name nvarchar(50) NULL)", null);
                string insert = "INSERT INTO Items (ID, Name) VALUES (@ID, @Name)";
                Assert.Equal(1, helper.ExecuteNonQuery(insert, new ArrayList { helper.CreateDbDataParameter("@ID", DbType.Int32, 1), helper.CreateDbDataParameter("@Name", DbType.String, 50, "one") }));
                Assert.Equal(1, helper.ExecuteNonQuery(insert, new ArrayList { helper.CreateDbDataParameter("@ID", DbType.Int32, 2), helper.CreateDbDataParameter("@Name", DbType.String, "two") }));

                Assert.Equal(2, helper.ExecuteScalar("SELECT count(*) FROM Items", null));
                // An Oracle-style name is rewritten to '@' in the parameter and the query.
                using (IDataReader reader = helper.ExecuteReader("SELECT Name FROM Items WHERE ID = :ID", new ArrayList { helper.CreateDbDataParameter(":ID", DbType.Int32, 2) }))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("two", reader.GetString(0));
                    Assert.False(reader.Read());
                }
                DataSet set = new DataSet();
                helper.FillDataSet("SELECT ID, Name FROM Items WHERE ID >= @From ORDER BY ID", new ArrayList { helper.CreateDbDataParameter("@From", DbType.Int32, 1) }, set);
                Assert.Equal(new object[] { 1, "one", 2, "two" }, set.Tables[0].Rows.Cast<DataRow>().SelectMany(row => row.ItemArray));

                // A name used twice is rewritten in both places; a value is sent as its declared type.
                set = new DataSet();
                helper.FillDataSet("SELECT Name FROM Items WHERE ID = :ID OR ID + 1 = :ID ORDER BY ID", new ArrayList { helper.CreateDbDataParameter(":ID", DbType.Int32, 2) }, set);
                Assert.Equal(new object[] { "one", "two" }, set.Tables[0].Rows.Cast<DataRow>().Select(row => row[0]));
                Assert.Equal("42", helper.ExecuteScalar("SELECT @Code", new ArrayList { helper.CreateDbDataParameter("@Code", DbType.String, 42) }));
            }
        }

        [Fact]
        public void CommandsJoinTheTransactionThatIsRolledBackOrCommitted()
        {
            using (DataAccessHelper helper = new DataAccessHelper(m_Database.ConnectionString))
            {
                helper.ExecuteNonQuery("CREATE TABLE Ledger (ID int NOT NULL)", null);
                IDbTransaction transaction = helper.BeginTransaction();
                helper.ExecuteNonQuery("INSERT INTO Ledger (ID) VALUES (1)", null);
                transaction.Rollback();
                transaction = helper.BeginTransaction();
                helper.ExecuteNonQuery("INSERT INTO Ledger (ID) VALUES (2)", null);
                transaction.Commit();
            }
            Assert.Equal(2, m_Database.Scalar("SELECT sum(ID) FROM Ledger"));
        }

        [Fact]
        public void FiltersGiveTheWhereTextAndParametersThatSelectTheRows()
        {
            using (DataAccessHelper helper = new DataAccessHelper(m_Database.ConnectionString))
            {
                helper.ExecuteNonQuery("CREATE TABLE Invoices (Amount int NOT NULL, Customer nvarchar(50) NOT NULL)", null);
                foreach (object[] row in new[] { new object[] { 5, "Acme" }, new object[] { 10, "Bolt" }, new object[] { 20, "Acme" }, new object[] { 30, "Zed" }, new object[] { 30, "Xyz" } })
                {
                    m_Database.Insert("Invoices", row);
                }

                IDataFieldFilter filter = new OrCompositeDataFieldFilter(
                    new AndCompositeDataFieldFilter(new GreaterThenOrEqualsDataFieldFilter("Amount", 10, DbType.Int32), new SmallerThenDataFieldFilter("Amount", 30, DbType.Int32)),
                    new AndCompositeDataFieldFilter(new EqualsDataFieldFilter("Amount", 30, DbType.Int32), new StringPartiallyEqualsDataFieldFilter("Customer", "e")));
                string where = filter.FormatAsSql();
                Assert.Matches(@"^\(\(\(\( Amount >= @Amount\d+\) AND \( Amount < @Amount\d+\)\)\) OR \(\(\( Amount = @Amount\d+\) AND \( Customer like @Customer\d+\)\)\)\)$", where);

                ArrayList parameters = new ArrayList();
                filter.AddFieldValuesAsDbParameters(helper, parameters);
                Assert.Equal(new object[] { 10, 30, 30, "%e%" }, parameters.Cast<IDbDataParameter>().Select(parameter => parameter.Value));
                Assert.Equal(4, parameters.Cast<IDbDataParameter>().Select(parameter => parameter.ParameterName).Distinct().Count());

                DataSet set = new DataSet();
                helper.FillDataSet("SELECT Amount, Customer FROM Invoices WHERE" + where + " ORDER BY Amount", parameters, set);
                Assert.Equal(new object[] { 10, "Bolt", 20, "Acme", 30, "Zed" }, set.Tables[0].Rows.Cast<DataRow>().SelectMany(row => row.ItemArray));
            }
        }

        [Fact]
        public void ProviderFollowsTheConnectionString()
        {
            // SqlConnection rejects a Provider keyword, so it must have been stripped.
            Assert.IsType<SqlParameter>(new DataAccessHelper("Provider=SQLOLEDB;Data Source=127.0.0.1;Initial Catalog=x").CreateDbDataParameter("@a", DbType.Int32, 1));
            // Mono has no OLE DB, so the Access branch shows in the OleDbConnection it fails to make.
            Assert.Contains("OleDb", Assert.Throws<NotImplementedException>(() => new DataAccessHelper("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=x.mdb")).Message);
            Assert.Contains("Oracle", Assert.Throws<NotImplementedException>(() => new DataAccessHelper("Provider=MSDAORA;Data Source=orcl;User Id=x").FormatLikeQueryClause("a")).Message);
            Assert.Throws<NullReferenceException>(() => new DataAccessHelper(""));
        }

        [Fact]
        public void MissingTableGivesTheSqlExceptionTheInboxMonitorCatches()
        {
            using (DataAccessHelper helper = new DataAccessHelper(m_Database.ConnectionString))
            {
                Assert.Equal(208, Assert.Throws<SqlException>(() => helper.ExecuteScalar("SELECT count(ID) FROM NoSuchInbox", null)).Number);
            }
            Assert.False(new InboxDatabaseMonitor("missing", m_Database.ConnectionString, "NoSuchInbox").InboxContainsDocuments());
        }
    }
}
