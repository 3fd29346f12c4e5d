using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Xunit;

namespace Galmelia.Tests.EngineService
{
    [Collection("EngineSettings")]
    public class EngineServiceTests
    {
        private const string TwoLineInvoice =
            "<iVATEngineInput><Supplier><Name>Acme</Name><Country>NL</Country></Supplier>" +
            "<Customer><Name>Kunde</Name><Country>DE</Country><VATNumberCustomer><VATNumber>DE1</VATNumber></VATNumberCustomer></Customer>" +
            "<InvoiceProperties><DocumentType>2</DocumentType><InvoiceNumber>INV-7</InvoiceNumber><InvoiceDate>2026-12-01</InvoiceDate></InvoiceProperties>" +
            "<Item><Properties><ItemClassificationCode>101</ItemClassificationCode><Amounts><TotalAmountExclVAT>200</TotalAmountExclVAT></Amounts></Properties>" +
            "<Conditions><ShipTo><CountryArrival>DE</CountryArrival></ShipTo></Conditions><OwnItemReference>line-a</OwnItemReference></Item>" +
            "<Item><Properties><ItemClassificationCode>211</ItemClassificationCode></Properties>" +
            "<Conditions><CountryOperation>NL</CountryOperation></Conditions><OwnItemReference>line-b</OwnItemReference></Item>" +
            "<SandboxKey>{0}</SandboxKey><SendToReporting>true</SendToReporting></iVATEngineInput>";

        public EngineServiceTests()
        {
            EngineSettings.FakeHttpContext();
            EngineSettings.Set("ValidateIncomingDocuments", "true");
            EngineSettings.Set("XMLSchemaFolder", Path.Combine(EngineSettings.SiteFolder, "App_Data"));
            EngineSettings.Set("CheckSandBoxKey", "true");
            EngineSettings.Set("SandBoxKey", "k1");
        }

        // E1 from its host: the start script deploys the site, the SOAP call is answered with one
        // Item a line, the reporting documents land in the inbox and SoapLogger writes the messages.
        [Fact]
        public void AnalyseDocumentThroughTheHost()
        {
            string site = Path.Combine(Path.GetTempPath(), "ivat-engine-test-" + Guid.NewGuid().ToString("N"));
            string configuration = Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            int httpPort = FreePort();
            try
            {
                Assert.Equal(0, RunStartScript(site, httpPort, configuration, ""));
                XmlDocument webConfig = new XmlDocument();
                webConfig.Load(Path.Combine(site, "Web.config"));
                string key = webConfig.SelectSingleNode("//add[@key='SandBoxKey']/@value").Value;
                string document = String.Format(TwoLineInvoice, key);

                WebClient client = new WebClient();
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"http://tempuri.org/AnalyseDocument\"";
                string reply = client.UploadString("http://127.0.0.1:" + httpPort + "/EngineService.asmx",
                    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><AnalyseDocument xmlns=\"http://tempuri.org/\"><document>" +
                    System.Security.SecurityElement.Escape(document) + "</document></AnalyseDocument></soap:Body></soap:Envelope>");
                XmlDocument envelope = new XmlDocument();
                envelope.LoadXml(reply);
                XmlDocument response = new XmlDocument();
                response.LoadXml(envelope.GetElementsByTagName("AnalyseDocumentResult")[0].InnerText);

                Assert.Null(response.SelectSingleNode("//EngineException"));
                Assert.Equal(new[] { "0", "21" }, response.SelectNodes("/iVATEngineResponse/Item/AnalysisResult/VATRate").Cast<XmlNode>().Select(n => n.InnerText));
                Assert.Equal(new[] { "line-a.xml", "line-b.xml" }, Directory.GetFiles(Path.Combine(site, "App_Data", "Inbox")).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Contains("line-a", File.ReadAllText(Directory.GetFiles(Path.Combine(site, "App_Data", "SoapLog")).Single()));
            }
            finally
            {
                RunStartScript(site, httpPort, configuration, "stop");
                Directory.Delete(site, true);
            }
        }

        // E2
        [Fact]
        public void HealthCheckFileComesBack()
        {
            string file = "<EngineServiceHealthCheckFile><ID>" + Guid.NewGuid() + "</ID></EngineServiceHealthCheckFile>";
            Assert.Equal(file, new iVATEngineService.EngineService().AnalyseDocument(file));
        }

        // E3
        [Fact]
        public void HealthCheckGivesTheEngineVersion()
        {
            XmlDocument response = new XmlDocument();
            response.LoadXml(new iVATEngineService.EngineService().HealthCheck());
            Assert.False(String.IsNullOrEmpty(response.SelectSingleNode("/iVATEngineHealthCheckResponse/iVATEngineVersion").InnerText));
        }

        [Theory]
        [InlineData("<iVATEngineInput><Item>", "Failed to load xml document")]
        [InlineData("<Invoice/>", "Could not determine input document type")]
        [InlineData("<iVATEngineInput><InvoiceProperties><DocumentType>1</DocumentType></InvoiceProperties><Item><Properties><ItemClassificationCode>100</ItemClassificationCode></Properties></Item><SandboxKey>k2</SandboxKey></iVATEngineInput>", "Authentication failed.")]
        [InlineData("<iVATEngineInput><InvoiceProperties><DocumentType>1</DocumentType></InvoiceProperties><Item><Properties><ItemClassificationCode>100</ItemClassificationCode><Colour>red</Colour></Properties></Item><SandboxKey>k1</SandboxKey></iVATEngineInput>", "did not validate against")]
        public void RejectedDocumentsGiveAnEngineException(string document, string message)
        {
            XmlDocument response = new XmlDocument();
            response.LoadXml(new iVATEngineService.EngineService().AnalyseDocument(document));
            Assert.Contains(message, response.SelectSingleNode("/iVATEngineResponse/EngineException/Message").InnerText);
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static int RunStartScript(string site, int httpPort, string configuration, string argument)
        {
            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(EngineSettings.RepoRoot, "001_iVATEngineService", "start-engine-service.sh") + "\" " + argument);
            start.UseShellExecute = false;
            start.EnvironmentVariables["ENGINE_SITE_DIR"] = site;
            start.EnvironmentVariables["ENGINE_HTTP_PORT"] = httpPort.ToString();
            start.EnvironmentVariables["ENGINE_FASTCGI_PORT"] = FreePort().ToString();
            start.EnvironmentVariables["ENGINE_BIN_DIR"] = Path.Combine(EngineSettings.RepoRoot, "001_iVATEngineService", "bin", configuration, "net48");
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
