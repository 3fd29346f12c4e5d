using System;
using System.Linq;
using Galmelia.Tests.Data;
using iVATEngineService;
using Xunit;

namespace Galmelia.Tests.EngineWarehouse
{
    [Collection("SqlServer")]
    public class EngineWarehouseTests
    {
        private readonly SqlServerFixture m_Database;

        public EngineWarehouseTests(SqlServerFixture database)
        {
            m_Database = database;
        }

        private string Settings
        {
            get { return "<appSettings><add key=\"DbConnectionString\" value=\"" + m_Database.ConnectionString + "\" /></appSettings>"; }
        }

        [Fact]
        public void DocumentReportStatusIsOneWhenRegisteredTwoWhenInTheErrorLogElseZero()
        {
            m_Database.Insert("[invoice filenames register]", "sv100.xml");
            m_Database.Insert("[error log]", "failed sv200.xml");

            int[] status = WebApplication.Run(Settings, () => new[] { "sv100", "sv200", "sv300" }.Select(reference => new EngineService().GetDocumentReportStatus(reference)).ToArray());

            Assert.Equal(new[] { 1, 2, 0 }, status);
        }

        [Fact]
        public void ClearLogTableEmptiesTheTransactionLog()
        {
            EngineWarehouseDatamodule warehouse = new EngineWarehouseDatamodule(m_Database.ConnectionString);
            warehouse.StoreProcessedXMLFile(DateTime.Now, "<in/>", "<out/>");
            warehouse.StoreProcessedXMLFile(DateTime.Now, "<in/>", "<out/>");
            Assert.Equal(1, m_Database.Scalar("SELECT max(ID) - min(ID) FROM EngineTransactionLog WHERE InputXML = '<in/>'"));

            WebApplication.Run(Settings, () => { new EngineService().ClearLogTable(); return 0; });

            Assert.Equal(0, m_Database.Scalar("SELECT count(*) FROM EngineTransactionLog"));
        }
    }
}
