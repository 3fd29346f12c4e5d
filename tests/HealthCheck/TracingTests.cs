using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Galmelia.Diagnostics;
using Xunit;

namespace Galmelia.Tests.HealthCheck
{
    public class TracingTests
    {
        private const string Config = @"<configuration>
  <system.diagnostics>
    <trace autoflush=""true"" />
    <sources>
      <source name=""Galmelia.Tests"" switchValue=""All"">
        <listeners>
          <add name=""file"" type=""Galmelia.Diagnostics.TextWriterTraceListenerWithTime, Galmelia"" initializeData=""{0}"" />
          <add name=""mail"" type=""Galmelia.Diagnostics.SmtpTraceListener, Galmelia"" initializeData=""Server=127.0.0.1;Sender=monitor@localhost;Recipient=admin@localhost;Subject=Galmelia trace"" />
        </listeners>
      </source>
    </sources>
  </system.diagnostics>
  <system.net>
    <mailSettings><smtp><network host=""127.0.0.1"" port=""{1}"" /></smtp></mailSettings>
  </system.net>
</configuration>";

        [Fact]
        public void TraceLineLandsTimestampedInFileAndAsMail()
        {
            using (SmtpSink smtp = new SmtpSink())
            {
                string log = Path.Combine(smtp.Folder, "trace.log");
                using (ConfiguredDomain program = new ConfiguredDomain(string.Format(Config, log, smtp.Port)))
                {
                    program.Run(() =>
                    {
                        TraceSource source = TraceSourceSingleton.GetInstance("Galmelia.Tests");
                        Assert.Same(source, TraceSourceSingleton.GetInstance("GALMELIA.TESTS"));
                        source.TraceEvent(TraceEventType.Warning, 7, "inbox folder missing");
                        source.Close();
                    });
                }

                Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d  Galmelia.Tests Warning: 7 : inbox folder missing\r?$", RegexOptions.Multiline), File.ReadAllText(log));
                string mail = Assert.Single(smtp.Mails());
                Assert.Contains("Subject: Galmelia trace", mail);
                Assert.Contains("To: admin@localhost", mail);
                Assert.Contains("Galmelia.Tests Warning: 7 : inbox folder missing", mail);
            }
        }
    }
}
