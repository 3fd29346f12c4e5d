using System.IO;
using System.Text.RegularExpressions;

namespace Galmelia.Build
{
	public class AssemblyInfoParser
	{
		private string m_AssemblyInfoPath;

		public AssemblyInfoParser(string assemblyInfoPath)
		{
			m_AssemblyInfoPath = assemblyInfoPath;
		}

		public string GetAssemblyVersion()
		{
			string text = File.ReadAllText(m_AssemblyInfoPath);
			// The group is greedy, so everything up to the last quote-and-parenthesis on the
			// matched line is captured. A line commented out with // is skipped. With no match, an
			// empty string is returned.
			Match match = Regex.Match(text, "(?<!//.*)assembly: AssemblyVersion\\(\"(?<Number>.*)\"\\)");
			return match.Groups["Number"].Value;
		}

		public void ChangeBuildNumber(string newBuildNumber)
		{
			string text = File.ReadAllText(m_AssemblyInfoPath);
			// Replaces any argument, quoted or not, outside lines commented out with //. The file
			// version is written as the same string, so both attributes stay equal.
			text = Regex.Replace(text, "(?<!//.*)assembly: AssemblyVersion\\(.*\\)", $"assembly: AssemblyVersion(\"{newBuildNumber}\")");
			text = Regex.Replace(text, "(?<!//.*)assembly: AssemblyFileVersion\\(.*\\)", $"assembly: AssemblyFileVersion(\"{newBuildNumber}\")");
			File.WriteAllText(m_AssemblyInfoPath, text);
		}
	}
}
