using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml.Linq;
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

        // E1's store, through the running service: the start script points Web.config at the
        // stand-in, and the analysed document lands in the log.
        [Fact]
        public void AnalysedDocumentIsStoredThroughTheRunningService()
        {
            using (EngineServiceHost engine = new EngineServiceHost(m_Database.ConnectionString))
            {
                m_Database.Insert("[invoice filenames register]", "sv-host.xml");
                Assert.Contains("<GetDocumentReportStatusResult>1<", engine.Soap("GetDocumentReportStatus", "<documentReference>sv-host</documentReference>"));

                string sandboxKey = (string)XDocument.Load(Path.Combine(engine.Site, "Web.config")).Descendants("add").Single(add => (string)add.Attribute("key") == "SandBoxKey").Attribute("value");
                string invoice = "<iVATEngineInput><Supplier><Name>Acme</Name><Country>NL</Country></Supplier>" +
                    "<InvoiceProperties><DocumentType>2</DocumentType><InvoiceNumber>INV-STORED</InvoiceNumber><InvoiceDate>2026-12-01</InvoiceDate></InvoiceProperties>" +
                    "<Item><Properties><ItemClassificationCode>211</ItemClassificationCode></Properties><Conditions><CountryOperation>NL</CountryOperation></Conditions></Item>" +
                    "<SandboxKey>" + sandboxKey + "</SandboxKey></iVATEngineInput>";
                Assert.Contains("VATRate", engine.Soap("AnalyseDocument", "<document>" + SecurityElement.Escape(invoice) + "</document>"));

                Assert.Equal(1, m_Database.Scalar("SELECT count(*) FROM EngineTransactionLog WHERE InputXML LIKE '%INV-STORED%' AND OutputXML LIKE '%VATRate%'"));
            }
        }

        [Fact]
        public void DocumentReportStatusIsOneWhenRegisteredTwoWhenInTheErrorLogElseZero()
        {
            m_Database.Insert("[invoice filenames register]", "sv100.xml");
            m_Database.Insert("[error log]", "failed sv200.xml");

            int[] status = WebApplication.Run(Settings, () => new[] { "sv100", "sv200", "sv300" }.Select(reference => new iVATEngineService.EngineService().GetDocumentReportStatus(reference)).ToArray());

            Assert.Equal(new[] { 1, 2, 0 }, status);
        }

        [Fact]
        public void ClearLogTableEmptiesTheTransactionLog()
        {
            EngineWarehouseDatamodule warehouse = new EngineWarehouseDatamodule(m_Database.ConnectionString);
            warehouse.StoreProcessedXMLFile(DateTime.Now, "<in/>", "<out/>");
            warehouse.StoreProcessedXMLFile(DateTime.Now, "<in/>", "<out/>");
            Assert.Equal(1, m_Database.Scalar("SELECT max(ID) - min(ID) FROM EngineTransactionLog WHERE InputXML = '<in/>'"));

            WebApplication.Run(Settings, () => { new iVATEngineService.EngineService().ClearLogTable(); return 0; });

            Assert.Equal(0, m_Database.Scalar("SELECT count(*) FROM EngineTransactionLog"));
        }
    }
}
