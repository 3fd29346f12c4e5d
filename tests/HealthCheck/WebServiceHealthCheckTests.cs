using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Galmelia.IvatEngineService;
using Galmelia.Monitoring.HealthCheck;
using Galmelia.Monitoring.HealthCheck.BaseClasses;
using Xunit;

namespace Galmelia.Tests.HealthCheck
{
    public class WebServiceHealthCheckTests : IClassFixture<EngineServiceHost>
    {
        private const string Config = @"<configuration>
  <configSections>
    <section name=""HealthCheckConfigurationSection"" type=""Galmelia.Monitoring.HealthCheck.Configuration.HealthCheckConfigurationSection, Galmelia"" />
  </configSections>
  <HealthCheckConfigurationSection>
    <webservices>
      <add name=""engine"" address=""{0}"" type=""Galmelia.Monitoring.HealthCheck.IvatEngineServiceHealthChecker, Galmelia"" />
      <add name=""down"" address=""http://127.0.0.1:{1}/EngineService.asmx"" type=""Galmelia.Monitoring.HealthCheck.IvatEngineServiceHealthChecker, Galmelia"" />
      <add name=""hung"" address=""http://127.0.0.1:{2}/EngineService.asmx"" type=""Galmelia.Monitoring.HealthCheck.IvatEngineServiceHealthChecker, Galmelia"" />
    </webservices>
  </HealthCheckConfigurationSection>
</configuration>";

        private readonly EngineServiceHost m_Engine;

        public WebServiceHealthCheckTests(EngineServiceHost engine)
        {
            m_Engine = engine;
        }

        [Fact]
        public void PoolChecksConfiguredServices()
        {
            // Takes connections and never answers.
            TcpListener hung = new TcpListener(IPAddress.Loopback, 0);
            hung.Start();
            using (ConfiguredDomain monitor = new ConfiguredDomain(string.Format(Config, m_Engine.Url, EngineServiceHost.FreePort(), ((IPEndPoint)hung.LocalEndpoint).Port)))
            {
                try
                {
                    monitor.Run(() =>
                    {
                        List<string> stopped = new List<string>(), timedOut = new List<string>();
                        ServicesHealthCheckerPool pool = new ServicesHealthCheckerPool();
                        List<WebServiceHealthChecker> checkers = new WebServiceHealthCheckerFactory().CreateWebServiceHealthCheckerFromConfiguration();
                        Assert.Equal(new[] { "engine", "down", "hung" }, checkers.ConvertAll(checker => checker.Name));
                        Assert.True(checkers[0].WebserviceCall());
                        Assert.False(checkers[1].WebserviceCall());
                        foreach (WebServiceHealthChecker checker in checkers)
                        {
                            checker.OnHealthCheckerStopped += sender => { lock (stopped) stopped.Add(sender.Name); };
                            checker.OnHealthCheckerTimeOut += sender => { lock (timedOut) timedOut.Add(sender.Name); };
                            pool.Add(checker);
                            checker.Start(3000);
                        }
                        Thread.Sleep(8000);
                        Assert.Equal(new[] { "down" }, stopped);
                        Assert.Equal(new[] { "hung" }, timedOut);
                    });
                }
                finally
                {
                    hung.Stop();
                }
            }
        }

        [Fact]
        public void ClientCallsEngineService()
        {
            Galmelia.IvatEngineService.EngineService client = new Galmelia.IvatEngineService.EngineService { Url = m_Engine.Url };
            XmlDocument response = new XmlDocument();
            response.LoadXml(client.AnalyseDocument("<iVATEngineInput><Supplier><Name>Acme</Name><Country>NL</Country></Supplier>" +
                "<Customer><Name>Kunde</Name><Country>DE</Country><VATNumberCustomer><VATNumber>DE1</VATNumber></VATNumberCustomer></Customer>" +
                "<InvoiceProperties><DocumentType>2</DocumentType><InvoiceNumber>INV-7</InvoiceNumber><InvoiceDate>2026-12-01</InvoiceDate></InvoiceProperties>" +
                "<Item><Properties><ItemClassificationCode>101</ItemClassificationCode></Properties><Conditions><ShipTo><CountryArrival>DE</CountryArrival></ShipTo></Conditions>" +
                "<OwnItemReference>line-a</OwnItemReference></Item><SandboxKey>123456</SandboxKey></iVATEngineInput>"));
            Assert.Equal("line-a", response.SelectSingleNode("/iVATEngineResponse/Item/OwnItemReference").InnerText);
            Assert.Equal("ReverseCharge", response.SelectSingleNode("/iVATEngineResponse/Item/AnalysisResult/VATRateType").InnerText);
            Assert.Equal(0, client.GetDocumentReportStatus("line-a"));
        }
    }
}
