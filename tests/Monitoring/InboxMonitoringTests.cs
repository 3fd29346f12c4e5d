/*
 * Drives the inbox monitoring service end to end: each test writes its own listing file beside the
 * library, creates inbox folders under a temporary directory, starts the controller with a fake
 * service and waits for RCCL.exe to move documents into the matching -done folder. Dispose
 * restores the listing read when the instance was built and deletes the temporary directory. The
 * ReportingInbox table of the shared SQL Server fixture serves as a database inbox.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Schema;
using Galmelia.Data;
using Galmelia.Monitoring.Inbox;
using Galmelia.Tests.Data;
using Galmelia.Reporting.InboxMonitoringService;
using Microsoft.Win32;
using Xunit;

namespace Galmelia.Tests.Monitoring
{
    /// <summary>
    /// The service's jobs M1-M6 through InboxMonitoringServiceController and MonitoringManager, which
    /// read iVATInboxesListing.xml beside Galmelia.dll; RCCL.exe (the stand-in) is the target.
    /// </summary>
    [Collection("SqlServer")]
    public class InboxMonitoringTests : IDisposable
    {
        /// <summary>Like the service: Stop runs OnStop, which raises StopServiceRequested.</summary>
        private class FakeService : IMonitoringService
        {
            /// <summary>
            /// Counts only stops made through Stop, so a test can tell the controller stopping the
            /// service apart from RaiseStop, which acts like a stop from outside.
            /// </summary>
            public int Stops;
            public event EventHandler<EventArgs> StopServiceRequested;
            public void Stop() { Stops++; RaiseStop(); }
            public void RaiseStop() { if (StopServiceRequested != null) StopServiceRequested(this, EventArgs.Empty); }
        }

        /// <summary>
        /// The CodeBase URI is turned into a local path, giving the folder that holds the
        /// monitoring library and its listing file.
        /// </summary>
        private static readonly string BinDir = Path.GetDirectoryName(new Uri(typeof(MonitoringManager).Assembly.CodeBase).LocalPath);
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "inboxmon-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before any test overwrites the listing, so Dispose can put it back.
        /// </summary>
        private readonly string m_Shipped = File.ReadAllText(Path.Combine(BinDir, "iVATInboxesListing.xml"));

        private readonly SqlServerFixture m_Sql;

        public InboxMonitoringTests(SqlServerFixture sql)
        {
            m_Sql = sql;
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            File.WriteAllText(ListingPath, m_Shipped);
            Directory.Delete(m_Dir, true);
        }

        private static string ListingPath { get { return Path.Combine(BinDir, "iVATInboxesListing.xml"); } }

        /// <summary>
        /// Builds one instance body: RCCL.exe in BinDir gets the inbox folder and a sibling named
        /// inbox plus -done as quoted arguments, and one inbox folder has a single extension filter
        /// written without a dot. Only the inbox folder is created here.
        /// </summary>
        private string Instance(string inbox, string filter = "xml")
        {
            Directory.CreateDirectory(Path.Combine(m_Dir, inbox));
            return "<TargetApp><Name>RCCL.exe</Name><Path>" + BinDir + "</Path><Arguments>\"" + Path.Combine(m_Dir, inbox) + "\" \""
                + Path.Combine(m_Dir, inbox + "-done") + "\"</Arguments></TargetApp><InboxesListing><InboxFolder><Name>" + inbox
                + "</Name><Path>" + Path.Combine(m_Dir, inbox) + "</Path><Filters><Filter>" + filter + "</Filter></Filters></InboxFolder></InboxesListing>";
        }

        /// <summary>
        /// Each body gets its own Instance element under the InboxMonitoringService root.
        /// </summary>
        private static void WriteListing(params string[] instances)
        {
            File.WriteAllText(ListingPath, "<InboxMonitoringService><Instance>" + string.Join("</Instance><Instance>", instances) + "</Instance></InboxMonitoringService>");
        }

        private string Doc(string inbox, string name, string text = "<doc/>")
        {
            string path = Path.Combine(m_Dir, inbox, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Polls every 200 ms for at most the given seconds and checks once more after the loop, so
        /// the result is the condition's last value and not whether time ran out.
        /// </summary>
        private static bool Within(Func<bool> condition, int seconds = 40)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(200);
            return condition();
        }

        [Fact]
        public void M1_EveryInstanceStarts_OldFormatIsConverted_InvalidListingIsRefused()
        {
            WriteListing(Instance("a"), Instance("b"));
            string a = Doc("a", "a.xml"), b = Doc("b", "b.xml");
            FakeService service = new FakeService();
            new InboxMonitoringServiceController(service).Start();
            Assert.True(Within(() => !File.Exists(a) && !File.Exists(b)));
            Assert.True(File.Exists(Path.Combine(m_Dir, "b-done", "b.xml")));
            // Stopping here keeps these instances from running while the rest of the test rewrites
            // the listing.
            service.RaiseStop();

            // An instance body placed directly under the root, without an Instance element, is
            // still read as one instance, and Initialize saves the file in the wrapped form.
            File.WriteAllText(ListingPath, "<InboxMonitoringService>" + Instance("a") + "</InboxMonitoringService>");
            MonitoringManager manager = new MonitoringManager();
            manager.Initialize();
            Assert.Single(manager.MonitoringInstances);
            Assert.Contains("<Instance><TargetApp>", File.ReadAllText(ListingPath));

            // This listing, with no TargetApp, is refused by schema validation in the constructor,
            // before Start.
            File.WriteAllText(ListingPath, "<InboxMonitoringService><Instance><InboxesListing /></Instance></InboxMonitoringService>");
            Assert.Throws<XmlSchemaValidationException>(() => new InboxMonitoringServiceController(new FakeService()));
        }

        [Fact]
        public void M2_DocumentsAtStartAndArrivingLaterAreDrainedByTheTarget()
        {
            WriteListing(Instance("in"));
            string early = Doc("in", "early.xml");
            FakeService service = new FakeService();
            new InboxMonitoringServiceController(service).Start();
            Assert.True(Within(() => !File.Exists(early)));
            string late = Doc("in", "late.xml");
            Assert.True(Within(() => !File.Exists(late)));
            Assert.True(File.Exists(Path.Combine(m_Dir, "in-done", "late.xml")));
            // The target succeeded, so the controller never stopped the service.
            Assert.Equal(0, service.Stops);
            service.RaiseStop();
        }

        [Fact]
        public void M2_RejectedExtensionStartsNothing()
        {
            // The filter takes only .ready files; RCCL would fail on this unreadable .xml if started.
            WriteListing(Instance("in", "ready"));
            string bad = Doc("in", "bad.xml", "not xml");
            FakeService service = new FakeService();
            new InboxMonitoringServiceController(service).Start();
            // Seven seconds without a stop show that the .xml file did not start the target.
            Thread.Sleep(7000);
            Assert.Equal(0, service.Stops);
            // The upper-case extension still matches the filter ready.
            Doc("in", "go.READY");
            // Once started, the target is given the whole folder and so meets bad.xml too; its
            // failure stops the service once and bad.xml stays in place.
            Assert.True(Within(() => service.Stops == 1));
            Assert.True(File.Exists(bad));
        }

        [Fact]
        public void M3_RowInDatabaseInboxStartsTheTarget()
        {
            // The instance watches only the table; the folder RCCL is given holds a document it moves.
            string instance = Instance("staged");
            string doc = Doc("staged", "d.xml");
            // Keeps the TargetApp and the opening InboxesListing and puts a DatabaseInbox on
            // ReportingInbox where the folder was, so only a table row can start the target.
            WriteListing(instance.Substring(0, instance.IndexOf("<InboxFolder>"))
                + "<DatabaseInbox><Name>t</Name><ConnectionString>" + m_Sql.ConnectionString
                + "</ConnectionString><TableName>ReportingInbox</TableName></DatabaseInbox></InboxesListing>");
            // Rows left by other tests would start the target at once.
            EmptyTable();
            FakeService service = new FakeService();
            new InboxMonitoringServiceController(service).Start();
            Thread.Sleep(7000);
            Assert.True(File.Exists(doc));
            m_Sql.Insert("ReportingInbox", 1);
            try
            {
                Assert.True(Within(() => !File.Exists(doc)));
            }
            finally
            {
                service.RaiseStop();
                // Emptied even when the wait fails, so later tests start from an empty table.
                EmptyTable();
            }
        }

        /// <summary>The stand-in's database is shared with the other tests of the collection.</summary>
        private void EmptyTable()
        {
            using (DataAccessHelper helper = new DataAccessHelper(m_Sql.ConnectionString))
                helper.ExecuteNonQuery("DELETE FROM ReportingInbox", null);
        }

        [Fact]
        public void M4_TargetExitingNonZeroStopsMonitoringAndTheService()
        {
            // The other instance's target would succeed; it is stopped with the service.
            WriteListing(Instance("in"), Instance("other"));
            string bad = Doc("in", "bad.xml", "not xml");
            // The manager is built here so each instance's MonitoringStopped can be counted before
            // the controller starts it.
            MonitoringManager manager = new MonitoringManager();
            manager.Initialize();
            int stopped = 0;
            foreach (var instance in manager.MonitoringInstances)
                instance.MonitoringStopped += (s, e) => Interlocked.Increment(ref stopped);
            FakeService service = new FakeService();
            new InboxMonitoringServiceController(service, manager, null).Start();
            // One failing target stops the service once and stops both instances, while its
            // document stays in the inbox.
            Assert.True(Within(() => service.Stops == 1 && stopped == 2));
            Assert.True(File.Exists(bad));
        }

        [Fact]
        public void M5_ServiceStopStopsEveryInstance()
        {
            WriteListing(Instance("a"), Instance("b"));
            MonitoringManager manager = new MonitoringManager();
            manager.Initialize();
            int stopped = 0;
            foreach (var instance in manager.MonitoringInstances)
                instance.MonitoringStopped += (s, e) => Interlocked.Increment(ref stopped);
            FakeService service = new FakeService();
            new InboxMonitoringServiceController(service, manager, null).Start();
            // A stop from outside stops both instances before RaiseStop returns, since the count
            // is checked without waiting, and the controller does not call Stop on the service.
            service.RaiseStop();
            Assert.Equal(2, stopped);
            Assert.Equal(0, service.Stops);
        }

        [Fact]
        public void M6_ProjectInstallerRunsUnderInstallUtil()
        {
            // installutil reads an argument starting with '/' as an option, so the exe is named relative.
            foreach (string args in new[] { "", "/u " })
            {
                // Installs and then uninstalls with mono's installutil from BinDir; the captured
                // output becomes the failure message.
                Process p = Process.Start(new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + args + "\"Reporting Inbox Monitoring Service.exe\"")
                    { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = BinDir });
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, output);
            }
        }

        [Fact]
        public void Settings_PathFromRegistryOrLiteral_AndFilters()
        {
            const string key = @"Software\iVATTests\Monitoring";
            // The inbox path is stored under HKEY_CURRENT_USER and the target path under
            // HKEY_LOCAL_MACHINE.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                k.SetValue("Inbox", m_Dir);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                k.SetValue("Target", "/opt/rccl-lm");
            try
            {
                // The target's registry value is missing, so the literal Path /opt/rccl is used;
                // the folder's registry value exists and wins over /nowhere.
                MonitoringInstanceSettings settings = new MonitoringInstanceSettings(
                    "<Instance><TargetApp><Name>RCCL.exe</Name><Registry>HKEY_CURRENT_USER\\" + key + "\\Missing</Registry><Path>/opt/rccl</Path></TargetApp>"
                    + "<InboxesListing><InboxFolder><Name>r</Name><Registry>HKEY_CURRENT_USER\\" + key + "\\Inbox</Registry><Path>/nowhere</Path>"
                    + "<Filters><Filter>xml</Filter><Filter>txt</Filter></Filters></InboxFolder></InboxesListing></Instance>");
                Assert.Equal(Path.Combine("/opt/rccl", "RCCL.exe"), settings.TargetApplicationName);
                FolderInboxSettings folder = settings.InboxFolders[0];
                Assert.Equal(m_Dir, folder.Path);
                // With only a registry entry, the value under HKEY_LOCAL_MACHINE supplies the
                // folder for RCCL.exe.
                Assert.Equal(Path.Combine("/opt/rccl-lm", "RCCL.exe"), new MonitoringInstanceSettings(
                    "<Instance><TargetApp><Name>RCCL.exe</Name><Registry>HKEY_LOCAL_MACHINE\\" + key + "\\Target</Registry></TargetApp><InboxesListing /></Instance>").TargetApplicationName);

                InboxFolderMonitor monitor = new InboxFolderMonitor(folder.InboxName, folder.Path, folder.Filters);
                File.WriteAllText(Path.Combine(m_Dir, "a.dat"), "");
                // a.dat matches neither filter; b.TXT matches txt despite its case.
                Assert.False(monitor.InboxContainsDocuments());
                File.WriteAllText(Path.Combine(m_Dir, "b.TXT"), "");
                Assert.True(monitor.InboxContainsDocuments());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\iVATTests");
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\iVATTests");
            }
        }
    }
}
