using Galmelia.Diagnostics;
using Galmelia.Tests.Data;
using Xunit;

namespace Galmelia.Tests.Diagnostics
{
    [Collection("SqlServer")]
    public class UserActivityLogTests
    {
        private readonly SqlServerFixture m_Database;

        public UserActivityLogTests(SqlServerFixture database)
        {
            m_Database = database;
        }

        [Fact]
        public void LogUserActivityWritesARow()
        {
            string settings = "<connectionStrings><add name=\"Logging\" connectionString=\"" + m_Database.ConnectionString + "\" /></connectionStrings>";

            bool logged = WebApplication.Run(settings, () => Logging.LogUserActivity(7, LoggingActivity.Login, LoggingActivitySubType.LoginFailed, "start.aspx", "wrong password"));

            Assert.True(logged);
            Assert.Equal(new object[] { 7, 1, 2, "start.aspx", "wrong password", "127.0.0.1" }, m_Database.Row("SELECT UserID, Activity, ActivitySubType, ActivityPage, Message, HostAddress FROM UserActivity WHERE ActivityDate IS NOT NULL"));
        }
    }
}
