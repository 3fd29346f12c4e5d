using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Galmelia.Monitoring.HealthCheck;
using Galmelia.Monitoring.HealthCheck.BaseClasses;
using Xunit;

namespace Galmelia.Tests.HealthCheck
{
    public class WebServiceHealthCheckTests
    {
        private const string Config = @"<configuration>
  <configSections>
    <section name=""HealthCheckConfigurationSection"" type=""Galmelia.Monitoring.HealthCheck.Configuration.HealthCheckConfigurationSection, Galmelia"" />
  </configSections>
  <HealthCheckConfigurationSection>
    <webservices>
      <add name=""down"" address=""http://127.0.0.1:{0}/EngineService.asmx"" type=""Galmelia.Monitoring.HealthCheck.IvatEngineServiceHealthChecker, Galmelia"" />
      <add name=""hung"" address=""http://127.0.0.1:{1}/EngineService.asmx"" type=""Galmelia.Monitoring.HealthCheck.IvatEngineServiceHealthChecker, Galmelia"" />
    </webservices>
  </HealthCheckConfigurationSection>
</configuration>";

        [Fact]
        public void PoolReportsFailureAndTimeOutOfConfiguredServices()
        {
            // Takes connections and never answers.
            TcpListener hung = new TcpListener(IPAddress.Loopback, 0);
            hung.Start();
            using (ConfiguredDomain monitor = new ConfiguredDomain(string.Format(Config, ConfiguredDomain.FreePort(), ((IPEndPoint)hung.LocalEndpoint).Port)))
            try
            {
                monitor.Run(() =>
                {
                    List<string> stopped = new List<string>(), timedOut = new List<string>();
                    ServicesHealthCheckerPool pool = new ServicesHealthCheckerPool();
                    List<WebServiceHealthChecker> checkers = new WebServiceHealthCheckerFactory().CreateWebServiceHealthCheckerFromConfiguration();
                    Assert.Equal(new[] { "down", "hung" }, checkers.ConvertAll(checker => checker.Name));
                    Assert.False(checkers[0].WebserviceCall());
                    foreach (WebServiceHealthChecker checker in checkers)
                    {
                        checker.OnHealthCheckerStopped += sender => { lock (stopped) stopped.Add(sender.Name); };
                        checker.OnHealthCheckerTimeOut += sender => { lock (timedOut) timedOut.Add(sender.Name); };
                        pool.Add(checker);
                        checker.Start(2000);
                    }
                    Thread.Sleep(6000);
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
}
