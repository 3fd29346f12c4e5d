// Stand-in for the Windows service control manager as System.ServiceProcess.ServiceController
// exposes it (Mono on Linux throws NotImplementedException for GetServices and Status).
// The installed services are the lines of a text file, "service name<TAB>status", whose path the
// environment variable SCM_STATE_FILE gives; no file means no service is installed. Stop and Start
// write the new status there, Status and WaitForStatus read it back. A status only something else
// changes (StopPending, StartPending) stays until that happens, as with a real service.
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		StartPending = 2,
		StopPending = 3,
		Running = 4,
	}

	public class TimeoutException : SystemException
	{
		public TimeoutException(string message) : base(message)
		{
		}
	}

	public class ServiceController
	{
		private const string StateFileVariable = "SCM_STATE_FILE";

		public ServiceController()
		{
			ServiceName = "";
		}

		private ServiceController(string serviceName)
		{
			ServiceName = serviceName;
		}

		public string ServiceName { get; private set; }

		public ServiceControllerStatus Status
		{
			get
			{
				foreach (string[] entry in ReadEntries())
				{
					if (entry[0] == ServiceName)
					{
						return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), entry[1].Trim(), true);
					}
				}
				throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
			}
		}

		public static ServiceController[] GetServices()
		{
			string[][] entries = ReadEntries();
			ServiceController[] services = new ServiceController[entries.Length];
			for (int i = 0; i < entries.Length; i++)
			{
				services[i] = new ServiceController(entries[i][0]);
			}
			return services;
		}

		public void Stop()
		{
			WriteStatus(ServiceControllerStatus.Stopped);
		}

		public void Start()
		{
			WriteStatus(ServiceControllerStatus.Running);
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;
			while (Status != desiredStatus)
			{
				if (DateTime.UtcNow >= end)
				{
					throw new TimeoutException("Time out has expired and the operation has not been completed.");
				}
				Thread.Sleep(250);
			}
		}

		private static string StateFile()
		{
			return Environment.GetEnvironmentVariable(StateFileVariable);
		}

		private static string[][] ReadEntries()
		{
			string path = StateFile();
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return new string[0][];
			}
			return File.ReadAllLines(path).Select(line => line.Split('\t')).Where(entry => entry.Length == 2).ToArray();
		}

		private void WriteStatus(ServiceControllerStatus status)
		{
			string path = StateFile();
			string[] lines = File.ReadAllLines(path);
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i].Split('\t')[0] == ServiceName)
				{
					lines[i] = ServiceName + "\t" + status;
				}
			}
			File.WriteAllLines(path, lines);
		}
	}
}
