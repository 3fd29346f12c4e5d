/*
 * Watches a Windows service through life beats. Start arms a timer whose period is the timeout,
 * Pulse sets a flag, and each tick reads and clears that flag. A tick that finds no beat since the
 * last one disposes the timer and raises OnHealthCheckerTimeOut. Stop and StopWithError dispose
 * the timer and raise OnHealthCheckerStopped. Whichever of a tick, Stop or StopWithError disposes
 * the timer first is the only one to raise its event. TraceEvent does nothing.
 */
namespace Galmelia.Monitoring.HealthCheck
{
	using System;
	using System.Diagnostics;
	using System.Runtime.Remoting;
	using System.Threading;
	using Galmelia.Monitoring.HealthCheck.Interfaces;

	public class WindowsServiceHealthChecker : MarshalByRefObject, IServiceHealthChecker
	{

		#region Fields

		private readonly object m_LifeBeatMonitoredLock = new object();

		private Timer m_Timer;
		private bool m_LifeBeatReceived;        
		private string m_Name;

		private TraceSource m_TraceSource;

		#endregion

		#region Properies


		public string Name
		{
			get { return m_Name; }
		}
		#endregion


		#region Constructors

		public WindowsServiceHealthChecker(string name)
		{
			m_Name = name;
			m_TraceSource = Diagnostics.TraceSourceSingleton.GetInstance("Galmelia.Monitoring");
		}

		#endregion


		#region IServiceHealthChecker Members


		public event HealthCheckerStopped OnHealthCheckerStopped;

		public event HealthCheckerTimeOut OnHealthCheckerTimeOut;


		public virtual void Start(int timeOut)
		{            
			m_LifeBeatReceived = false;
			lock (m_LifeBeatMonitoredLock)
			{
				m_Timer = new Timer(TimerTick, null, timeOut, timeOut);
			}
		}


		public virtual void Pulse()
		{
			lock (m_LifeBeatMonitoredLock)
			{
				m_LifeBeatReceived = true;
			}
		}

		public virtual void Stop()
		{
			// StopTimer finds no timer on a second Stop, so the stopped event fires only once.
			if (StopTimer())
			{

				if (OnHealthCheckerStopped != null)
					OnHealthCheckerStopped(this);
			}
		}

		private bool StopTimer()
		{
			lock (m_LifeBeatMonitoredLock)
			{
				if (m_Timer == null)
					return false;

				m_Timer.Dispose();
				m_Timer = null;
				return true;
			}
		}

		public virtual void StopWithError(string errorMessage)
		{
			if (StopTimer())
			{
				if (OnHealthCheckerStopped != null)
					OnHealthCheckerStopped(this);
			}
		}



		public void TraceEvent(TraceEventType traceEventType, string message)
		{
			
		}

		private void TimerTick(object state)
		{

			bool lifeBeatReceived;

			lock (m_LifeBeatMonitoredLock)
			{
				// Read and reset together, so a beat every 5 s keeps a 5000 ms timer alive. A
				// single beat covers only the period in which it arrived.
				lifeBeatReceived = m_LifeBeatReceived;
				m_LifeBeatReceived = false;
			}

			if (!lifeBeatReceived)
			{
				// The lock lets only one of this tick and Stop dispose the timer; a tick that finds
				// it already stopped raises no timeout.
				lock (m_LifeBeatMonitoredLock)
				{
					if (m_Timer == null)
						return;

					m_Timer.Dispose();
					m_Timer = null;
				}

				if (OnHealthCheckerTimeOut != null)
					OnHealthCheckerTimeOut(this);
			}

		}

		
		#endregion
	}
}
