using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Galmelia.Tests.EngineService
{
    [Collection("EngineSettings")]
    public class EngineServiceTests
    {
        private const string TwoLineInvoice =
            "<iVATEngineInput><Supplier><Name>Acme</Name><Country>NL</Country></Supplier>" +
            "<Customer><Name>Kunde &amp; Sohn</Name><Country>DE</Country><VATNumberCustomer><VATNumber>DE1</VATNumber></VATNumberCustomer></Customer>" +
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
            using (EngineServiceHost engine = new EngineServiceHost())
            {
                XmlDocument webConfig = new XmlDocument();
                webConfig.Load(Path.Combine(engine.Site, "Web.config"));
                string key = webConfig.SelectSingleNode("//add[@key='SandBoxKey']/@value").Value;
                string document = String.Format(TwoLineInvoice, key);

                string reply = engine.Soap("AnalyseDocument", "<document>" + System.Security.SecurityElement.Escape(document) + "</document>");
                XmlDocument envelope = new XmlDocument();
                envelope.LoadXml(reply);
                XmlDocument response = new XmlDocument();
                response.LoadXml(envelope.GetElementsByTagName("AnalyseDocumentResult")[0].InnerText);

                Assert.Null(response.SelectSingleNode("//EngineException"));
                Assert.Equal(new[] { "0", "21" }, response.SelectNodes("/iVATEngineResponse/Item/AnalysisResult/VATRate").Cast<XmlNode>().Select(n => n.InnerText));
                Assert.Equal(new[] { "line-a.xml", "line-b.xml" }, Directory.GetFiles(Path.Combine(engine.Site, "App_Data", "Inbox")).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Contains("the customer Kunde & Sohn accounts", response.SelectSingleNode("//Mentioning/Text").InnerText);
                // The request and the response in one file, each entry ending in a blank line.
                string log = File.ReadAllText(Directory.GetFiles(Path.Combine(engine.Site, "App_Data", "SoapLog")).Single());
                Assert.Contains("line-a", log);
                Assert.Contains("</soap:Envelope>" + Environment.NewLine + Environment.NewLine + "****", log);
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
    }
}
