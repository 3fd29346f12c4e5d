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
    /// App.config; a body run in it reads its values with Arg(i).
    /// </summary>
    internal sealed class ConfiguredDomain : IDisposable
    {
        private readonly string m_ConfigFile = Path.GetTempFileName();

        public readonly AppDomain Domain;

        public ConfiguredDomain(string configXml, params object[] args)
        {
            File.WriteAllText(m_ConfigFile, configXml);
            Domain = AppDomain.CreateDomain("HealthCheckTest", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = m_ConfigFile });
            Domain.SetData("args", args);
        }

        public static void Run(string configXml, CrossAppDomainDelegate body, params object[] args)
        {
            using (ConfiguredDomain domain = new ConfiguredDomain(configXml, args))
            {
                domain.Domain.DoCallBack(body);
            }
        }

        public static T Arg<T>(int index)
        {
            return (T)((object[])AppDomain.CurrentDomain.GetData("args"))[index];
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
}
