using Microsoft.Build.Utilities;

namespace Galmelia.Build
{
	public class IncrementBuildNumberTask : Task
	{
		private string m_AssemblyInfoPath;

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
			AssemblyInfoParser assemblyInfoParser = new AssemblyInfoParser(m_AssemblyInfoPath);
			string assemblyVersion = assemblyInfoParser.GetAssemblyVersion();
			AssemblyVersion assemblyVersion2 = new AssemblyVersion(assemblyVersion);
			assemblyVersion2.IncrementPrivateNumber();
			assemblyInfoParser.ChangeBuildNumber(assemblyVersion2.ToString());
			// A version without four numeric parts throws in IncrementPrivateNumber before
			// anything is written.
			return true;
		}
	}
}
