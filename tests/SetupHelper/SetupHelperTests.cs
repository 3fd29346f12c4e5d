/*
 * Install and StatusOf write and read lines of name, tab and status in the file named by
 * SCM_STATE_FILE, and Run starts the helper executable and returns its exit code, so each test
 * sets up services, runs one command and checks the code and the statuses left behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Galmelia.Tests.SetupHelper
{
    // Runs ReportingInboxMonitoringServiceSetupHelper.exe as its users do: from the service's
    // folder (a temporary one), with the service control manager stand-in's state file.
    public class SetupHelperTests : IDisposable
    {
        private const string Service = "iVAT Inbox Monitoring Service";
        private const string ConfigFile = "Reporting Inbox Monitoring Service.exe.config";
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string stateFile;

        public SetupHelperTests()
        {
            Directory.CreateDirectory(folder);
            stateFile = Path.Combine(folder, "services.txt");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private void Install(string name, string status)
        {
            File.AppendAllText(stateFile, name + "\t" + status + "\n");
        }

        /// <summary>
        /// Returns what follows the name and tab on the first line beginning with the exact name,
        /// or null when no line does; the match is case-sensitive.
        /// </summary>
        private string StatusOf(string name)
        {
            foreach (string line in File.ReadAllLines(stateFile))
            {
                if (line.StartsWith(name + "\t"))
                {
                    return line.Substring(name.Length + 1);
                }
            }
            return null;
        }

        private int Run(params string[] args)
        {
            string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SetupHelperTests).Assembly.CodeBase).LocalPath), "ReportingInboxMonitoringServiceSetupHelper.exe");
            // Each argument is wrapped in quotes so one with spaces stays a single argument; no
            // arguments give an empty command line.
            ProcessStartInfo info = new ProcessStartInfo(exe, string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            // RECONFIG works on the config file in this folder.
            info.WorkingDirectory = folder;
            info.EnvironmentVariables["SCM_STATE_FILE"] = stateFile;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void ServiceIsRunningStopsARunningServiceAndLeavesAStoppedOne()
        {
            Install("Other Service", "Running");
            Install(Service, "Running");
            // A running service is stopped with exit code 0, and the other service keeps its
            // status.
            Assert.Equal(0, Run("SERVICEISRUNNING"));
            Assert.Equal("Stopped", StatusOf(Service));
            Assert.Equal("Running", StatusOf("Other Service"));
            // Running the command on the already stopped service still gives 0.
            Assert.Equal(0, Run("SERVICEISRUNNING"));
            Assert.Equal("Stopped", StatusOf(Service));
        }

        [Fact]
        public void ServiceRestartStopsAndStartsTheService()
        {
            Install(Service, "Running");
            Assert.Equal(0, Run("SERVICERESTART"));
            Assert.Equal("Running", StatusOf(Service));
        }

        [Fact]
        public void ServiceRestartGivesOneWhenTheServiceDoesNotStopInTime()
        {
            Install(Service, "StopPending");
            // A service stuck in StopPending gives 1 and keeps its status.
            Assert.Equal(1, Run("SERVICERESTART"));
            Assert.Equal("StopPending", StatusOf(Service));
        }

        [Fact]
        public void ReconfigRewritesTheConfigFileInTheCurrentFolder()
        {
            Install(Service, "Running");
            // Without the config file RECONFIG gives 4; with it, the Reporting names in the key
            // and value become Monitoring names.
            Assert.Equal(4, Run("RECONFIG"));
            File.WriteAllText(Path.Combine(folder, ConfigFile), "<add key=\"Galmelia.Reporting.Inbox\" value=\"Galmelia.Reporting\" />");
            Assert.Equal(0, Run("RECONFIG"));
            Assert.Equal("<add key=\"Galmelia.Monitoring.Inbox\" value=\"Galmelia.Monitoring\" />", File.ReadAllText(Path.Combine(folder, ConfigFile)));
        }

        [Fact]
        public void WrongArgumentsGiveThreeAndAMissingServiceTwo()
        {
            // No Install has run yet, so the state file does not exist and the helper reports the
            // service missing with 2.
            Assert.Equal(2, Run("SERVICEISRUNNING"));
            // Service names are matched ignoring case and surrounding spaces.
            Install(" ivat inbox MONITORING service ", "Running");
            // No argument, two arguments or an unknown command each give 3; the command itself is
            // trimmed and matched ignoring case.
            Assert.Equal(3, Run());
            Assert.Equal(3, Run("SERVICEISRUNNING", "RECONFIG"));
            Assert.Equal(3, Run("STOP"));
            Assert.Equal(0, Run(" serviceIsRunning "));
            Assert.Equal("Stopped", StatusOf(" ivat inbox MONITORING service "));
        }
    }
}
