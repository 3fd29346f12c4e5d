using System.Text.RegularExpressions;

namespace Galmelia.Build
{
	public class AssemblyVersion
	{
		private string m_AssemblyVersionAsString;

		private Match m_VersionMatch;

		public int MajorNumber => GetPartOfVersionNumber("MajorNumber");

		public int MinorNumber => GetPartOfVersionNumber("MinorNumber");

		public int BuildNumber => GetPartOfVersionNumber("BuildNumber");

		public int PrivateNumber => GetPartOfVersionNumber("PrivateNumber");

		public AssemblyVersion(string assemblyVersionAsString)
		{
			m_AssemblyVersionAsString = assemblyVersionAsString;
			// Each part may be any run of digits, including none. With fewer or more than four
			// parts, or any other character, nothing matches, and every property read then throws
			// a FormatException from int.Parse on an empty group.
			m_VersionMatch = Regex.Match(m_AssemblyVersionAsString, "^(?<MajorNumber>[0-9]*)\\.(?<MinorNumber>[0-9]*)\\.(?<BuildNumber>[0-9]*)\\.(?<PrivateNumber>[0-9]*$)");
		}

		private int GetPartOfVersionNumber(string versionNumberPart)
		{
			return int.Parse(m_VersionMatch.Groups[versionNumberPart].Value);
		}

		public void IncrementPrivateNumber()
		{
			int num = GetPartOfVersionNumber("PrivateNumber");
			num++;
			m_AssemblyVersionAsString = $"{GetPartOfVersionNumber("MajorNumber")}.{GetPartOfVersionNumber("MinorNumber")}.{GetPartOfVersionNumber("BuildNumber")}.{num}";
			m_VersionMatch = new AssemblyVersion(m_AssemblyVersionAsString).m_VersionMatch;
		}

		public override string ToString()
		{
			return m_AssemblyVersionAsString;
		}
	}
}
