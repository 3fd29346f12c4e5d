using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Galmelia.Tests.HealthCheck
{
    /// <summary>
    /// A new application domain whose .config file holds the given text, as a program with that
    /// App.config.
    /// </summary>
    internal sealed class ConfiguredDomain : IDisposable
    {
        private readonly string m_ConfigFile = Path.GetTempFileName();

        public readonly AppDomain Domain;

        public ConfiguredDomain(string configXml)
        {
            File.WriteAllText(m_ConfigFile, configXml);
            Domain = AppDomain.CreateDomain("HealthCheckTest", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = m_ConfigFile });
        }

        public void Run(CrossAppDomainDelegate body)
        {
            Domain.DoCallBack(new Guarded { Body = body }.Run);
        }

        /// <summary>
        /// Carries a failure of the body back as text, since xunit's exceptions do not serialize.
        /// </summary>
        [Serializable]
        private class Guarded
        {
            public CrossAppDomainDelegate Body;

            public void Run()
            {
                try { Body(); }
                catch (Exception e) { throw new Exception(e.ToString()); }
            }
        }

        public void Dispose()
        {
            AppDomain.Unload(Domain);
            File.Delete(m_ConfigFile);
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Debian's aiosmtpd on a free loopback port, storing each mail it receives in a maildir.
    /// </summary>
    internal sealed class SmtpSink : IDisposable
    {
        private readonly Process m_Process;

        public readonly int Port = ConfiguredDomain.FreePort();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "smtpsink-" + Guid.NewGuid().ToString("N"));

        public SmtpSink()
        {
            Directory.CreateDirectory(Folder);
            m_Process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m aiosmtpd -n -l 127.0.0.1:{0} -c aiosmtpd.handlers.Mailbox {1}/mail", Port, Folder)) { UseShellExecute = false });
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("aiosmtpd did not start");
        }

        public string[] Mails()
        {
            string folder = Path.Combine(Folder, "mail", "new");
            return Directory.Exists(folder) ? Array.ConvertAll(Directory.GetFiles(folder), File.ReadAllText) : new string[0];
        }

        public void Dispose()
        {
            m_Process.Kill();
            m_Process.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The engine web service started by its script (nginx + fastcgi-mono-server4) on free loopback
    /// ports, in a site folder of its own.
    /// </summary>
    public sealed class EngineServiceHost : IDisposable
    {
        private readonly string m_Site = Path.Combine(Path.GetTempPath(), "ivat-engine-hc-" + Guid.NewGuid().ToString("N"));
        private readonly int m_Port = ConfiguredDomain.FreePort();

        public string Url
        {
            get { return "http://127.0.0.1:" + m_Port + "/EngineService.asmx"; }
        }

        public EngineServiceHost()
        {
            if (Script("") != 0)
                throw new InvalidOperationException("the engine service did not start, see " + m_Site + "/logs");
        }

        private int Script(string argument)
        {
            // The tests run from tests/bin/CONFIGURATION/net48, the engine's assemblies are in
            // 001_iVATEngineService/bin/CONFIGURATION/net48.
            DirectoryInfo bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string root = bin.Parent.Parent.Parent.Parent.FullName;
            ProcessStartInfo start = new ProcessStartInfo("bash", "001_iVATEngineService/start-engine-service.sh " + argument) { UseShellExecute = false, WorkingDirectory = root };
            start.EnvironmentVariables["ENGINE_HTTP_PORT"] = m_Port.ToString();
            start.EnvironmentVariables["ENGINE_FASTCGI_PORT"] = ConfiguredDomain.FreePort().ToString();
            start.EnvironmentVariables["ENGINE_SITE_DIR"] = m_Site;
            start.EnvironmentVariables["ENGINE_BIN_DIR"] = Path.Combine(root, "001_iVATEngineService", "bin", bin.Parent.Name, "net48");
            using (Process script = Process.Start(start))
            {
                script.WaitForExit();
                return script.ExitCode;
            }
        }

        public void Dispose()
        {
            Script("stop");
            Directory.Delete(m_Site, true);
        }
    }
}
