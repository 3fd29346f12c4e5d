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
    }

    /// <summary>
    /// Debian's aiosmtpd on a free loopback port, storing each mail it receives in a maildir.
    /// </summary>
    internal sealed class SmtpSink : IDisposable
    {
        private readonly Process m_Process;

        public readonly int Port = EngineServiceHost.FreePort();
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
}
