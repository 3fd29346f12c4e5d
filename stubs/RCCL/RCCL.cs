// Stand-in for RCCL, the reporting check command line that the Reporting Inbox Monitoring Service
// starts as its target application to drain an inbox folder.
// Usage: RCCL.exe INBOX [PROCESSED]  (PROCESSED defaults to the folder "processed" beside INBOX)
// Every .xml document (any case) in INBOX is read; a readable one is moved to PROCESSED. The first one that
// cannot be read ends the run with exit code 1 and stays in INBOX.
using System;
using System.IO;
using System.Xml;

namespace RCCL
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1 || !Directory.Exists(args[0]))
			{
				Console.Error.WriteLine("RCCL: inbox folder not given or not found");
				return 2;
			}
			string inbox = Path.GetFullPath(args[0]);
			string processed = args.Length > 1 ? args[1] : Path.Combine(Path.GetDirectoryName(inbox.TrimEnd('/', '\\')), "processed");
			Directory.CreateDirectory(processed);
			Console.WriteLine("RCCL: draining " + inbox);

			foreach (string file in Directory.GetFiles(inbox))
			{
				if (!string.Equals(Path.GetExtension(file), ".xml", StringComparison.OrdinalIgnoreCase))
					continue;
				try
				{
					new XmlDocument().Load(file);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("RCCL: cannot read " + file + ": " + e.Message);
					return 1;
				}
				string target = Path.Combine(processed, Path.GetFileName(file));
				File.Delete(target);
				File.Move(file, target);
				Console.WriteLine("RCCL: processed " + file);
			}
			return 0;
		}
	}
}
