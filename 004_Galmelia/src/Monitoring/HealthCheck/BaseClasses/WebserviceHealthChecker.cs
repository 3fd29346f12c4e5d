/*
 * Polls a web service on a fixed interval: a subclass supplies the probe in WebserviceCall, and
 * each timer tick disposes the timer, runs the probe asynchronously and waits for it up to the
 * same timeout. A timely true result re-arms a new timer. A false result or an exception calls
 * Stop, which raises OnHealthCheckerStopped. A probe that outlasts the timeout raises
 * OnHealthCheckerTimeOut and leaves the timer disposed. Stop and the re-arm step share
 * m_TimerLock. Pulse, StopWithError and TraceEvent throw NotSupportedException.
 */
namespace Galmelia.Monitoring.HealthCheck.BaseClasses
{
	using System;
	using System.Diagnostics;
	using System.Threading;

	using Galmelia.Monitoring.HealthCheck.Interfaces;




	public abstract class WebServiceHealthChecker : IServiceHealthChecker
	{
		/// <summary>
		/// Wraps the abstract probe so it can run through BeginInvoke and EndInvoke, which lets the
		/// tick wait on it with a time limit.
		/// </summary>
		private delegate bool ExecuteWebserviceCall();


		#region Fields
		private readonly string m_Name;
		private readonly string m_Address;
		private readonly ExecuteWebserviceCall m_ExecuteWebServiceCall;

		private Timer m_Timer;
		private bool m_Stopped;
		private readonly object m_TimerLock = new object();

		private int m_TimeOut;

		private readonly TraceSource m_TraceSource;

		#endregion


		#region Constructors
		public WebServiceHealthChecker(string name, string address)
		{
			m_Name = name;
			m_Address = address;
			m_TraceSource = Diagnostics.TraceSourceSingleton.GetInstance("Galmelia.Monitoring");
			m_ExecuteWebServiceCall = WebserviceCall;
		}
		#endregion


		#region Properties

		public abstract bool WebserviceCall();


		public string Name
		{
			get { return m_Name; }
		}


		public string Address
		{
			get { return m_Address; }
		}
		#endregion

		#region IServiceHealthChecker Members


		public event HealthCheckerStopped OnHealthCheckerStopped;

		public event HealthCheckerTimeOut OnHealthCheckerTimeOut;


		public void Start(int timeOut)
		{
			m_TimeOut = timeOut;
			m_Stopped = false;
			// The timeout is both due time and period, so 5000 ms puts the first probe 5 s after
			// Start. Each tick disposes this timer before probing, so later probes are scheduled
			// only by the new timer made after a successful call.
			m_Timer = new Timer(TimerTick, null, timeOut, timeOut);
		}


		private void TimerTick(object state)
		{
			StopTimer();

			if (m_ExecuteWebServiceCall == null)
			{
				Stop();
				return;
			}

			StartWebServiceCall();
		}

		private void StartWebServiceCall()
		{
			IAsyncResult iAR = m_ExecuteWebServiceCall.BeginInvoke(null, null);
			// Blocks the timer's pool thread for at most m_TimeOut. With 5000 ms, a probe still
			// running after 5 s counts as a timeout, and no new timer is created.
			iAR.AsyncWaitHandle.WaitOne(m_TimeOut, false);

			if (!iAR.IsCompleted)
			{
				if (OnHealthCheckerTimeOut != null)
					OnHealthCheckerTimeOut(this);

				return;
			}

			try
			{
				var Result = m_ExecuteWebServiceCall.EndInvoke(iAR);
				if (!Result)
				{
					// Webservice call returned with unexpected result, stop this healthchecker.
					Stop();
					return;
				}
			}
			catch (Exception)
			{
				// Webservice threw an exception. Stop this healthchecker.
				Stop();
				return;
			}

			lock (m_TimerLock)
			{
				// A Stop from another thread during the call leaves the checker stopped.
				if (!m_Stopped)
					m_Timer = new Timer(TimerTick, null, m_TimeOut, m_TimeOut);
			}
		}
		private void StopTimer()
		{
			lock (m_TimerLock)
			{
				if (m_Timer != null)
				{
					m_Timer.Dispose();
					m_Timer = null;
				}
			}
		}

		public void Pulse()
		{
			throw new NotSupportedException();
		}

		public void Stop()
		{
			lock (m_TimerLock)
			{
				m_Stopped = true;
				StopTimer();
			}

			if (OnHealthCheckerStopped != null)
				OnHealthCheckerStopped(this);
		}

		public void StopWithError(string errorMessage)
		{
			throw new NotSupportedException();
		}

		public void TraceEvent(TraceEventType traceEventType, string message)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
