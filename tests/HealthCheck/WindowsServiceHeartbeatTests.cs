using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Galmelia.Monitoring.HealthCheck;
using Galmelia.Monitoring.HealthCheck.Client;
using Galmelia.Monitoring.HealthCheck.Interfaces;
using Xunit;

namespace Galmelia.Tests.HealthCheck
{
    public class WindowsServiceHeartbeatTests
    {
        private const string Config = @"<configuration>
  <configSections>
    <section name=""HealthCheckConfigurationSection"" type=""Galmelia.Monitoring.HealthCheck.Configuration.HealthCheckConfigurationSection, Galmelia"" />
  </configSections>
  <HealthCheckConfigurationSection>
    <windowsservices>
      <add name=""Inbox Monitoring"" enabled=""true"" />
      <add name=""Setup Helper"" enabled=""false"" />
    </windowsservices>
  </HealthCheckConfigurationSection>
</configuration>";

        /// <summary>
        /// The searcher a client is given; it hands on the checker the remote factory returns and
        /// has the checker's events noted here, across the remoting boundary.
        /// </summary>
        private class WatchingSearcher : ServiceHealthCheckerSearcher
        {
            public readonly Events Seen = new Events();
            public IServiceHealthChecker Checker;

            public override IServiceHealthChecker StartSearchForWindowsServiceHealthChecker(string address, string checkerName)
            {
                try { Checker = base.StartSearchForWindowsServiceHealthChecker(address, checkerName); }
                catch (Exception) { Seen.Failed.Set(); throw; }
                Checker.OnHealthCheckerStopped += Seen.OnStopped;
                Checker.OnHealthCheckerTimeOut += Seen.OnTimeOut;
                Seen.Found.Set();
                return Checker;
            }
        }

        private class Events : MarshalByRefObject
        {
            public readonly ManualResetEvent Found = new ManualResetEvent(false);
            public readonly ManualResetEvent Failed = new ManualResetEvent(false);
            public readonly ManualResetEvent Stopped = new ManualResetEvent(false);
            public readonly ManualResetEvent TimedOut = new ManualResetEvent(false);

            public void OnStopped(IServiceHealthChecker sender) { Stopped.Set(); }
            public void OnTimeOut(IServiceHealthChecker sender) { TimedOut.Set(); }
        }

        [Fact]
        public void ClientPulsesRemoteCheckerWhichTimesOutWithoutPulses()
        {
            using (ConfiguredDomain host = new ConfiguredDomain(Config))
            {
                // The monitoring host's part: the factory marshalled on a free loopback TCP port.
                host.Run(() =>
                {
                    TcpChannel channel = new TcpChannel(new Hashtable { { "port", 0 }, { "bindTo", "127.0.0.1" } }, null, null);
                    ChannelServices.RegisterChannel(channel, false);
                    RemotingServices.Marshal(new WindowsServiceHealthCheckerFactory(), "WindowsServiceHealthCheckerFactory");
                    AppDomain.CurrentDomain.SetData("address", ((ChannelDataStore)channel.ChannelData).ChannelUris[0] + "/WindowsServiceHealthCheckerFactory");
                });
                string address = (string)host.Domain.GetData("address");
                Assert.StartsWith("tcp://127.0.0.1:", address);

                WatchingSearcher pulsed = new WatchingSearcher();
                WindowsServiceHealthCheckerClient client = new WindowsServiceHealthCheckerClient(pulsed);
                client.StartHealthChecker(address, "inbox monitoring", 1000);
                Assert.True(pulsed.Seen.Found.WaitOne(10000));
                Assert.True(RemotingServices.IsTransparentProxy(pulsed.Checker));
                for (int i = 0; i < 12; i++)
                {
                    client.PulseHealthChecker();
                    Thread.Sleep(250);
                }
                Assert.False(pulsed.Seen.TimedOut.WaitOne(0));
                client.StopHealthCheckerWithError("inbox folder missing");
                Assert.True(pulsed.Seen.Stopped.WaitOne(1000));

                WatchingSearcher silent = new WatchingSearcher();
                new WindowsServiceHealthCheckerClient(silent).StartHealthChecker(address, "Inbox Monitoring", 500);
                Assert.True(silent.Seen.TimedOut.WaitOne(5000));

                WatchingSearcher disabled = new WatchingSearcher();
                new WindowsServiceHealthCheckerClient(disabled).StartHealthChecker(address, "Setup Helper", 500);
                Assert.True(disabled.Seen.Found.WaitOne(10000));
                Assert.IsType<WindowsServiceHealthCheckerDisabled>(disabled.Checker);
                Assert.False(disabled.Seen.TimedOut.WaitOne(1500));
            }
        }

        [Fact]
        public void SearchWhereNothingListensLetsALaterSearchFindTheChecker()
        {
            int port = EngineServiceHost.FreePort();
            // Over HTTP the refused connection is a socket error (WebException), not a RemotingException.
            string address = "http://127.0.0.1:" + port + "/WindowsServiceHealthCheckerFactory";
            WatchingSearcher searcher = new WatchingSearcher();
            WindowsServiceHealthCheckerClient client = new WindowsServiceHealthCheckerClient(searcher);
            client.StartHealthChecker(address, "Inbox Monitoring", 1000);
            Assert.True(searcher.Seen.Failed.WaitOne(10000));

            using (ConfiguredDomain host = new ConfiguredDomain(Config))
            {
                host.Domain.SetData("port", port);
                host.Run(() =>
                {
                    ChannelServices.RegisterChannel(new HttpChannel(new Hashtable { { "port", AppDomain.CurrentDomain.GetData("port") }, { "bindTo", "127.0.0.1" } }, null, null), false);
                    RemotingServices.Marshal(new WindowsServiceHealthCheckerFactory(), "WindowsServiceHealthCheckerFactory");
                });
                for (int i = 0; i < 20 && !searcher.Seen.Found.WaitOne(500); i++)
                    client.PulseHealthChecker();
                Assert.True(searcher.Seen.Found.WaitOne(0));
                Assert.True(searcher.Seen.TimedOut.WaitOne(5000));
            }
        }
    }
}
