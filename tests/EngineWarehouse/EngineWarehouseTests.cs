using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading;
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

        // E1's store, through the running service: the start script deploys the site, its
        // Web.config is pointed at the stand-in, and the analysed document lands in the log.
        [Fact]
        public void AnalysedDocumentIsStoredThroughTheRunningService()
        {
            string site = Path.Combine(Path.GetTempPath(), "ivat-warehouse-" + Guid.NewGuid().ToString("N"));
            int port = FreePort();
            try
            {
                Assert.Equal(0, StartScript(site, port, ""));
                string webConfig = Path.Combine(site, "Web.config");
                XDocument configuration = XDocument.Load(webConfig);
                XElement[] settings = configuration.Descendants("add").ToArray();
                settings.Single(add => (string)add.Attribute("key") == "DbConnectionString").SetAttributeValue("value", m_Database.ConnectionString);
                string sandboxKey = (string)settings.Single(add => (string)add.Attribute("key") == "SandBoxKey").Attribute("value");
                configuration.Save(webConfig);
                m_Database.Insert("[invoice filenames register]", "sv-host.xml");

                // The host restarts the application for the changed Web.config; E4 answers 1 once it has.
                string status = "";
                for (int i = 0; i < 60 && !status.Contains(">1<"); i++)
                {
                    Thread.Sleep(500);
                    status = Soap(port, "GetDocumentReportStatus", "<documentReference>sv-host</documentReference>");
                }
                Assert.Contains("<GetDocumentReportStatusResult>1<", status);

                string invoice = "<iVATEngineInput><Supplier><Name>Acme</Name><Country>NL</Country></Supplier>" +
                    "<InvoiceProperties><DocumentType>2</DocumentType><InvoiceNumber>INV-STORED</InvoiceNumber><InvoiceDate>2026-12-01</InvoiceDate></InvoiceProperties>" +
                    "<Item><Properties><ItemClassificationCode>211</ItemClassificationCode></Properties><Conditions><CountryOperation>NL</CountryOperation></Conditions></Item>" +
                    "<SandboxKey>" + sandboxKey + "</SandboxKey></iVATEngineInput>";
                Assert.Contains("VATRate", Soap(port, "AnalyseDocument", "<document>" + SecurityElement.Escape(invoice) + "</document>"));

                Assert.Equal(1, m_Database.Scalar("SELECT count(*) FROM EngineTransactionLog WHERE InputXML LIKE '%INV-STORED%' AND OutputXML LIKE '%VATRate%'"));
            }
            finally
            {
                StartScript(site, port, "stop");
                Directory.Delete(site, true);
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

        private static string Soap(int port, string method, string body)
        {
            WebClient client = new WebClient();
            client.Headers["Content-Type"] = "text/xml; charset=utf-8";
            client.Headers["SOAPAction"] = "\"http://tempuri.org/" + method + "\"";
            return client.UploadString("http://127.0.0.1:" + port + "/EngineService.asmx",
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method + " xmlns=\"http://tempuri.org/\">" +
                body + "</" + method + "></soap:Body></soap:Envelope>");
        }

        private int StartScript(string site, int httpPort, string argument)
        {
            string engine = Path.Combine(m_Database.RepoRoot, "001_iVATEngineService");
            string configuration = Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')));
            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(engine, "start-engine-service.sh") + "\" " + argument);
            start.UseShellExecute = false;
            start.EnvironmentVariables["ENGINE_SITE_DIR"] = site;
            start.EnvironmentVariables["ENGINE_HTTP_PORT"] = httpPort.ToString();
            start.EnvironmentVariables["ENGINE_FASTCGI_PORT"] = FreePort().ToString();
            start.EnvironmentVariables["ENGINE_BIN_DIR"] = Path.Combine(engine, "bin", configuration, "net48");
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
