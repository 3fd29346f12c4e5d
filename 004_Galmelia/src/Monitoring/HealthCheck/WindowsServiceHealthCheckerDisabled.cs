/*
 * Stands in for a health checker when monitoring is off: Start, Pulse, Stop and StopWithError do
 * nothing, so no timer runs and no stop or timeout event is raised.
 */
namespace Galmelia.Monitoring.HealthCheck
{
	using System.Diagnostics;

	using Galmelia.Monitoring.HealthCheck.Interfaces;

	public class WindowsServiceHealthCheckerDisabled : WindowsServiceHealthChecker
	{
		
		private TraceSource m_TraceSource;

		public WindowsServiceHealthCheckerDisabled(string name)
			: base(name)
		{
			m_TraceSource = Diagnostics.TraceSourceSingleton.GetInstance("Galmelia.Monitoring");
		}


		public override void Start(int timeOut)
		{            
		}


		public override void Pulse()
		{            
		}

		public override void Stop()
		{            
		}

		public override void StopWithError(string errorMessage)
		{           
		}
	}
}
