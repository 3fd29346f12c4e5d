using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Galmelia.Diagnostics;
using Galmelia.IvatEngineService;
using Galmelia.Monitoring.HealthCheck;
using Galmelia.Monitoring.HealthCheck.BaseClasses;
using Galmelia.Monitoring.HealthCheck.Client;
using Galmelia.Monitoring.HealthCheck.Interfaces;

namespace HealthCheckExample
{
	/// <summary>
	/// Runs the health checks App.config lists: the engine service over SOAP, and the heartbeat of a
	/// Windows service over .NET Remoting; then writes one trace line to the log file and the mail.
	/// </summary>
	class Program
	{
		/// <summary>
		/// Hands the found checker to the client and prints what the checker reports.
		/// </summary>
		class ReportingSearcher : ServiceHealthCheckerSearcher
		{
			public override IServiceHealthChecker StartSearchForWindowsServiceHealthChecker(string address, string checkerName)
			{
				IServiceHealthChecker checker = base.StartSearchForWindowsServiceHealthChecker(address, checkerName);
				Console.WriteLine("{0}: checker found at {1}", checkerName, address);
				Report(checker);
				return checker;
			}
		}

		static void Report(IServiceHealthChecker checker)
		{
			checker.OnHealthCheckerStopped += sender => Console.WriteLine("{0}: stopped", sender.Name);
			checker.OnHealthCheckerTimeOut += sender => Console.WriteLine("{0}: timed out", sender.Name);
		}

		static void Main(string[] args)
		{
			// L2 and L11: the web services of the configuration, each polled every 5 seconds.
			ServicesHealthCheckerPool pool = new ServicesHealthCheckerPool();
			foreach (WebServiceHealthChecker webServiceChecker in new WebServiceHealthCheckerFactory().CreateWebServiceHealthCheckerFromConfiguration())
			{
				bool answered = webServiceChecker.WebserviceCall();
				Console.WriteLine("{0} at {1}: health check {2}", webServiceChecker.Name, webServiceChecker.Address, answered ? "ok" : "failed");
				if (answered)
					Console.WriteLine("{0}: status of report EXAMPLE-1 is {1}", webServiceChecker.Name, new EngineService { Url = webServiceChecker.Address }.GetDocumentReportStatus("EXAMPLE-1"));
				Report(webServiceChecker);
				pool.Add(webServiceChecker);
				webServiceChecker.Start(5000);
			}

			// L3, the monitoring host's part: the checker factory on a free loopback TCP port.
			TcpChannel channel = new TcpChannel(new Hashtable { { "port", 0 }, { "bindTo", "127.0.0.1" } }, null, null);
			ChannelServices.RegisterChannel(channel, false);
			RemotingServices.Marshal(new WindowsServiceHealthCheckerFactory(), "WindowsServiceHealthCheckerFactory");
			string address = ((ChannelDataStore)channel.ChannelData).ChannelUris[0] + "/WindowsServiceHealthCheckerFactory";

			// L3, the Windows service's part: a heartbeat every half second for 6 seconds, then none.
			WindowsServiceHealthCheckerClient client = new WindowsServiceHealthCheckerClient(new ReportingSearcher());
			client.StartHealthChecker(address, "Reporting Inbox Monitoring Service", 2000);
			for (int i = 0; i < 12; i++)
			{
				client.PulseHealthChecker();
				Thread.Sleep(500);
			}
			Console.WriteLine("Reporting Inbox Monitoring Service: pulses end");
			Thread.Sleep(5000);

			// L4: one line to HealthCheckExample.log and one mail to the SMTP server.
			TraceSource traceSource = TraceSourceSingleton.GetInstance("Galmelia.Monitoring");
			traceSource.TraceEvent(TraceEventType.Information, 0, "Health check example done");
			traceSource.Close();
			Console.WriteLine("Trace line written");
		}
	}
}
