using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Galmelia.Data;
using Galmelia.Monitoring.Inbox;
using Xunit;

namespace Galmelia.Tests.Data
{
    [Collection("SqlServer")]
    public class DatabaseInboxTests
    {
        private readonly SqlServerFixture m_Database;

        public DatabaseInboxTests(SqlServerFixture database)
        {
            m_Database = database;
        }

        // M3: a monitoring instance whose only inbox is the table ReportingInbox starts its target,
        // the RCCL stand-in, once the table has a row; RCCL then drains the folder it is given.
        [Fact]
        public void RowsInTheInboxTableStartTheTargetApplication()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dbinbox-" + Guid.NewGuid().ToString("N"));
            string documents = Path.Combine(folder, "documents");
            Directory.CreateDirectory(documents);
            File.WriteAllText(Path.Combine(documents, "a.xml"), "<doc/>");
            using (DataAccessHelper helper = new DataAccessHelper(m_Database.ConnectionString))
            {
                helper.ExecuteNonQuery("DELETE FROM ReportingInbox", null);
            }
            MonitoringInstance instance = new MonitoringInstance(new MonitoringInstanceSettings(
                "<Instance><TargetApp><Name>RCCL.exe</Name><Path>" + AppDomain.CurrentDomain.BaseDirectory + "</Path><Arguments>\"" + documents + "\" \"" + Path.Combine(folder, "processed") + "\"</Arguments></TargetApp>" +
                "<InboxesListing><DatabaseInbox><Name>table</Name><ConnectionString>" + m_Database.ConnectionString + "</ConnectionString><TableName>ReportingInbox</TableName></DatabaseInbox></InboxesListing></Instance>"));
            try
            {
                instance.StartMonitoring();
                Thread.Sleep(7000);
                Assert.True(File.Exists(Path.Combine(documents, "a.xml")));

                m_Database.Insert("ReportingInbox", 1);
                Stopwatch watch = Stopwatch.StartNew();
                while (!File.Exists(Path.Combine(folder, "processed", "a.xml")) && watch.Elapsed.TotalSeconds < 30)
                {
                    Thread.Sleep(200);
                }
                Assert.True(File.Exists(Path.Combine(folder, "processed", "a.xml")));
            }
            finally
            {
                instance.StopMonitoring();
                Directory.Delete(folder, true);
            }
        }
    }
}
