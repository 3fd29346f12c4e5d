/*
 * An MSBuild task that copies the first three file-version parts of a fixed executable into an
 * AssemblyInfo file and sets the fourth part to 0. The file is rewritten only when major, minor or
 * build differ, so repeated builds against the same executable leave it, and any private number in
 * it, untouched.
 */
using Microsoft.Build.Utilities;
using System.Diagnostics;

namespace Galmelia.Build
{
	public class UpdateEngineServiceVersionTask : Task
	{
		private string m_AssemblyInfoPath = "C:\\Code\\Galmelia\\iVATEngine\\iVATEngineService\\iVATEngineService\\Properties\\AssemblyInfo.cs";

		public string AssemblyInfoPath
		{
			get
			{
				return m_AssemblyInfoPath;
			}
			set
			{
				m_AssemblyInfoPath = value;
			}
		}

		public override bool Execute()
		{
			FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo("C:\\Code\\Galmelia\\iVATEngine\\ivatserver.exe");
			AssemblyInfoParser assemblyInfoParser = new AssemblyInfoParser(m_AssemblyInfoPath);
			string assemblyVersion = assemblyInfoParser.GetAssemblyVersion();
			AssemblyVersion assemblyVersion2 = new AssemblyVersion(assemblyVersion);
			if (MustChangeAssemblyVersion(versionInfo, assemblyVersion2))
			{
				string newBuildNumber = versionInfo.FileMajorPart + "." + versionInfo.FileMinorPart + "." + versionInfo.FileBuildPart + ".0";
				assemblyInfoParser.ChangeBuildNumber(newBuildNumber);
			}
			return true;
		}

		private bool MustChangeAssemblyVersion(FileVersionInfo buildNumberProvider, AssemblyVersion target)
		{
			if (buildNumberProvider.FileMajorPart == target.MajorNumber && buildNumberProvider.FileMinorPart == target.MinorNumber)
			{
				return buildNumberProvider.FileBuildPart != target.BuildNumber;
			}
			return true;
		}
	}
}
