using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Internal;
using System.IO;
using System.Reflection;
using System.Web;
using Xunit;

namespace Galmelia.Tests.EngineService
{
    // Tests that change the engine service's app settings run one at a time.
    [CollectionDefinition("EngineSettings", DisableParallelization = true)]
    public class EngineSettingsCollection
    {
    }

    internal static class EngineSettings
    {
        public static readonly string RepoRoot = FindRepoRoot();

        public static string SiteFolder
        {
            get { return Path.Combine(RepoRoot, "001_iVATEngineService", "site"); }
        }

        private static readonly NameValueCollection AppSettings = InstallConfigSystem();

        // The service reads ConfigurationManager.AppSettings; the test host has no such keys, so
        // the tests set them in the collection the config system below hands out.
        public static void Set(string key, string value)
        {
            AppSettings[key] = value;
        }

        // EngineService writes to HttpContext.Current.Trace as it would inside its host.
        public static void FakeHttpContext()
        {
            HttpContext.Current = new HttpContext(new HttpRequest(String.Empty, "http://127.0.0.1/EngineService.asmx", String.Empty), new HttpResponse(TextWriter.Null));
        }

        // Under Mono the first HttpRequest (here or in any other test) starts System.Web's runtime,
        // which swaps in the web configuration system; outside a hosted site that fails on every
        // read, for every test. A client configuration system is put in instead, with appSettings
        // that the tests can set.
        private static NameValueCollection InstallConfigSystem()
        {
            new HttpRequest(String.Empty, "http://127.0.0.1/", String.Empty);
            FieldInfo field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)
                ?? typeof(ConfigurationManager).GetField("s_configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            IInternalConfigSystem clientConfigSystem = (IInternalConfigSystem)Activator.CreateInstance(
                typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
            NameValueCollection settings = new NameValueCollection((NameValueCollection)clientConfigSystem.GetSection("appSettings"));
            field.SetValue(null, new TestConfigSystem(clientConfigSystem, settings));
            return settings;
        }

        private class TestConfigSystem : IInternalConfigSystem
        {
            private readonly IInternalConfigSystem m_Inner;
            private readonly NameValueCollection m_AppSettings;

            public TestConfigSystem(IInternalConfigSystem inner, NameValueCollection appSettings)
            {
                m_Inner = inner;
                m_AppSettings = appSettings;
            }

            public bool SupportsUserConfig
            {
                get { return m_Inner.SupportsUserConfig; }
            }

            public object GetSection(string configKey)
            {
                return configKey == "appSettings" ? m_AppSettings : m_Inner.GetSection(configKey);
            }

            public void RefreshConfig(string sectionName)
            {
                m_Inner.RefreshConfig(sectionName);
            }
        }

        private static string FindRepoRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "iVAT.slnx")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            return folder;
        }
    }
}
