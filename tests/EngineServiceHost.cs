using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Galmelia.Tests
{
    /// <summary>
    /// The engine web service started by its script (nginx + fastcgi-mono-server4) on free loopback
    /// ports, in a site folder of its own, with the given warehouse connection string.
    /// </summary>
    public sealed class EngineServiceHost : IDisposable
    {
        public readonly string Site = Path.Combine(Path.GetTempPath(), "ivat-engine-test-" + Guid.NewGuid().ToString("N"));
        private readonly int m_Port = FreePort();
        private readonly string m_DbConnectionString;

        public string Url
        {
            get { return "http://127.0.0.1:" + m_Port + "/EngineService.asmx"; }
        }

        public EngineServiceHost()
            : this("")
        {
        }

        internal EngineServiceHost(string dbConnectionString)
        {
            m_DbConnectionString = dbConnectionString;
            if (Script("") != 0)
                throw new InvalidOperationException("the engine service did not start, see " + Site + "/logs");
        }

        /// <summary>
        /// Posts a SOAP call of the service and gives the reply envelope.
        /// </summary>
        public string Soap(string method, string body)
        {
            WebClient client = new WebClient();
            client.Headers["Content-Type"] = "text/xml; charset=utf-8";
            client.Headers["SOAPAction"] = "\"http://tempuri.org/" + method + "\"";
            return client.UploadString(Url,
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method + " xmlns=\"http://tempuri.org/\">" +
                body + "</" + method + "></soap:Body></soap:Envelope>");
        }

        private int Script(string argument)
        {
            // The tests run from tests/bin/CONFIGURATION/net48, the engine's assemblies are in
            // 001_iVATEngineService/bin/CONFIGURATION/net48.
            DirectoryInfo bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string root = bin.Parent.Parent.Parent.Parent.FullName;
            ProcessStartInfo start = new ProcessStartInfo("bash", "001_iVATEngineService/start-engine-service.sh " + argument) { UseShellExecute = false, WorkingDirectory = root };
            start.EnvironmentVariables["ENGINE_HTTP_PORT"] = m_Port.ToString();
            start.EnvironmentVariables["ENGINE_FASTCGI_PORT"] = FreePort().ToString();
            start.EnvironmentVariables["ENGINE_SITE_DIR"] = Site;
            start.EnvironmentVariables["ENGINE_BIN_DIR"] = Path.Combine(root, "001_iVATEngineService", "bin", bin.Parent.Name, "net48");
            start.EnvironmentVariables["ENGINE_DB_CONNECTION_STRING"] = m_DbConnectionString;
            using (Process script = Process.Start(start))
            {
                script.WaitForExit();
                return script.ExitCode;
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Script("stop");
            Directory.Delete(Site, true);
        }
    }
}
