using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Galmelia.Build;
using Microsoft.Build.Framework;
using Xunit;

namespace Galmelia.Tests.Build
{
    // The engine file lies at a path relative to the current directory, which these tests change.
    [CollectionDefinition("BuildTasks", DisableParallelization = true)]
    public class BuildTasksCollection
    {
    }

    [Collection("BuildTasks")]
    public class BuildTaskTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public BuildTaskTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string AssemblyInfo(string version)
        {
            string path = Path.Combine(folder, "AssemblyInfo.cs");
            File.WriteAllText(path, "using System.Reflection;\n\n[assembly: AssemblyTitle(\"iVATEngineService\")]\n"
                + "[assembly: AssemblyVersion(\"" + version + "\")]\n[assembly: AssemblyFileVersion(\"" + version + "\")]\n");
            return path;
        }

        private static string Versions(string path)
        {
            AssemblyInfoParser parser = new AssemblyInfoParser(path);
            string text = File.ReadAllText(path);
            Assert.Contains("[assembly: AssemblyFileVersion(\"" + parser.GetAssemblyVersion() + "\")]", text);
            return parser.GetAssemblyVersion();
        }

        [Fact]
        public void IncrementBuildNumberAddsOneToTheFourthPart()
        {
            IncrementBuildNumberTask task = new IncrementBuildNumberTask { BuildEngine = new BuildEngine(), AssemblyInfoPath = AssemblyInfo("2.4.17.9") };
            Assert.True(task.Execute());
            Assert.Equal("2.4.17.10", Versions(task.AssemblyInfoPath));

            // A commented sample attribute before the real one, as in the default AssemblyInfo.cs, is skipped.
            File.WriteAllText(task.AssemblyInfoPath, "// [assembly: AssemblyVersion(\"1.0.*\")]\n" + File.ReadAllText(task.AssemblyInfoPath));
            Assert.True(task.Execute());
            Assert.Equal("2.4.17.11", Versions(task.AssemblyInfoPath));
            Assert.StartsWith("// [assembly: AssemblyVersion(\"1.0.*\")]\n", File.ReadAllText(task.AssemblyInfoPath));
        }

        [Fact]
        public void UpdateEngineServiceVersionCopiesTheEngineFileVersionWhenItDiffers()
        {
            // The task reads C:\Code\Galmelia\iVATEngine\ivatserver.exe, a name relative to the current
            // directory here. Mono with MONO_IOMAP=all checks it as C:/Code/Galmelia/iVATEngine/ivatserver.exe
            // and then opens the name itself, which only a program outside Mono's path mapping can create.
            string engine = Path.Combine(Path.GetDirectoryName(new Uri(typeof(BuildTaskTests).Assembly.CodeBase).LocalPath), "IvatServer.dll");
            string engineFolder = Path.Combine(folder, "C:", "Code", "Galmelia", "iVATEngine");
            Directory.CreateDirectory(engineFolder);
            File.Copy(engine, Path.Combine(engineFolder, "ivatserver.exe"));
            ProcessStartInfo copy = new ProcessStartInfo("cp", "\"" + engine + "\" 'C:\\Code\\Galmelia\\iVATEngine\\ivatserver.exe'");
            copy.UseShellExecute = false;
            copy.WorkingDirectory = folder;
            using (Process process = Process.Start(copy))
            {
                process.WaitForExit();
            }
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            try
            {
                UpdateEngineServiceVersionTask task = new UpdateEngineServiceVersionTask { BuildEngine = new BuildEngine(), AssemblyInfoPath = AssemblyInfo("2.5.1.9") };
                Assert.True(task.Execute());
                Assert.Equal("1.0.0.0", Versions(task.AssemblyInfoPath));

                // Major, minor and build equal: the fourth part alone does not cause a rewrite.
                AssemblyInfo("1.0.0.9");
                Assert.True(task.Execute());
                Assert.Equal("1.0.0.9", Versions(task.AssemblyInfoPath));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
        }

        [Fact]
        public void XmlModifySetsTheSelectedNodeAndFailsWhenNothingIsSelected()
        {
            string path = Path.Combine(folder, "Web.config");
            File.WriteAllText(path, "<configuration><appSettings><add key=\"Url\"><value>http://old</value></add></appSettings></configuration>");
            XmlModifyTask task = new XmlModifyTask { BuildEngine = new BuildEngine(), FileName = path, SearchXmlElement = "/configuration/appSettings/add[@key='Url']/value", SetValue = "http://new" };
            Assert.True(task.Execute());
            Assert.Contains("<value>http://new</value>", File.ReadAllText(path));

            task.SearchXmlElement = "/configuration/appSettings/add[@key='Missing']";
            ArgumentException error = Assert.Throws<ArgumentException>(() => task.Execute());
            Assert.Contains("/configuration/appSettings/add[@key='Missing']", error.Message);
        }

        [Fact]
        public void AssemblyInfoWithoutAVersionGivesAnEmptyVersionAndFailsTheIncrement()
        {
            string path = Path.Combine(folder, "AssemblyInfo.cs");
            File.WriteAllText(path, "[assembly: AssemblyTitle(\"x\")]\n");
            Assert.Equal("", new AssemblyInfoParser(path).GetAssemblyVersion());
            IncrementBuildNumberTask task = new IncrementBuildNumberTask { BuildEngine = new BuildEngine(), AssemblyInfoPath = path };
            Assert.Throws<FormatException>(() => task.Execute());
        }

        private class BuildEngine : IBuildEngine
        {
            public bool ContinueOnError => false;
            public int LineNumberOfTaskNode => 0;
            public int ColumnNumberOfTaskNode => 0;
            public string ProjectFileOfTaskNode => "";
            public void LogErrorEvent(BuildErrorEventArgs e) { }
            public void LogWarningEvent(BuildWarningEventArgs e) { }
            public void LogMessageEvent(BuildMessageEventArgs e) { }
            public void LogCustomEvent(CustomBuildEventArgs e) { }
            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) => false;
        }
    }
}
