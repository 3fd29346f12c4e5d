/*
 * Holds a handle to a health checker found through a ServiceHealthCheckerSearcher and forwards
 * Pulse, Stop, StopWithError and TraceEvent to it. StartHealthChecker stores the address, name and
 * timeout, then starts the search asynchronously through a delegate. The completion callback keeps
 * the found checker and starts it with the stored timeout. When no checker is held, or a forwarded
 * call throws RemotingException, each forwarding method drops the handle and starts a new search,
 * so that call itself is not delivered. m_HealthCheckerSearchIsRunning keeps a new search from
 * being started while one is in flight.
 */
namespace Galmelia.Monitoring.HealthCheck.Client
{
	using System;
	using System.Diagnostics;
	using System.Runtime.Remoting;

	using Galmelia.Monitoring.HealthCheck.Interfaces;


	public class WindowsServiceHealthCheckerClient
	{

		#region Fields

		/// <summary>
		/// Kept in a field so the completion callback can call EndInvoke on the same delegate
		/// instance that began the search.
		/// </summary>
		private HookUpWindowsServiceHealthChecker m_HookUpWindowsServiceHealthChecker;

		private ServiceHealthCheckerSearcher m_ServiceHealthCheckerSearcher;

		/// <summary>
		/// Null until a search completes without error, and reset to null after a remoting failure.
		/// Every forwarding method branches on it.
		/// </summary>
		private IServiceHealthChecker m_ServiceHealthChecker;


		/// <summary>
		/// Stored by StartHealthChecker so that every later re-search, and the Start call in the
		/// callback, reuses the caller's values.
		/// </summary>
		int m_timeOut;

		string m_RemotingAddress;

		string m_Name;

		bool m_HealthCheckerSearchIsRunning = false;

		#endregion


		#region Public Methods


		public WindowsServiceHealthCheckerClient()
		{
			m_ServiceHealthCheckerSearcher = new ServiceHealthCheckerSearcher();
		}


		public WindowsServiceHealthCheckerClient(ServiceHealthCheckerSearcher healthCheckerSearcher)
		{
			m_ServiceHealthCheckerSearcher = healthCheckerSearcher;
		}


		public virtual void StartHealthChecker(string remotingAddress, string checkerName, int timeOut)
		{

			m_RemotingAddress = remotingAddress;
			m_Name = checkerName;
			m_timeOut = timeOut;

			StartSearchForServiceHealthChecker(remotingAddress, checkerName, timeOut);                      


		}

		#endregion


		#region Private Methods


		private void StartSearchForServiceHealthChecker(string remotingAddress, string checkerName, int timeOut)
		{
			if (!m_HealthCheckerSearchIsRunning)
			{
				m_HealthCheckerSearchIsRunning = true;

				m_HookUpWindowsServiceHealthChecker = new HookUpWindowsServiceHealthChecker(m_ServiceHealthCheckerSearcher.StartSearchForWindowsServiceHealthChecker);
				// The last argument is the async state, which the callback never reads. It takes
				// the timeout from m_timeOut instead.
				m_HookUpWindowsServiceHealthChecker.BeginInvoke(remotingAddress, checkerName, HookUpWindowsServiceHealthCheckerCompleted, timeOut);

			}
		}

		private void HookUpWindowsServiceHealthCheckerCompleted(IAsyncResult ar)
		{
			
			// If the search threw, EndInvoke rethrows here on the pool thread; no checker is kept
			// and the flag is cleared, so the next call starts a new search.
			try
			{
				m_ServiceHealthChecker = m_HookUpWindowsServiceHealthChecker.EndInvoke(ar);              
				// If Start throws, the catch below also discards the checker, so a later
				// forwarding call searches again.
				m_ServiceHealthChecker.Start(m_timeOut);
			}
			catch (Exception)
			{
				m_ServiceHealthChecker = null;
			}
			m_HealthCheckerSearchIsRunning = false;
			
		}


		/// <summary>
		/// Delivers a life beat to the remote checker. With no checker held, the beat is lost and
		/// only a search is started.
		/// </summary>
		public virtual void PulseHealthChecker()
		{
			if (m_ServiceHealthChecker != null)
			{
				
				try
				{

					m_ServiceHealthChecker.Pulse();

				}
				catch (RemotingException)
				{                    
					m_ServiceHealthChecker = null;
					StartSearchForServiceHealthChecker(m_RemotingAddress, m_Name, m_timeOut);
				}
			}
			else
			{
				StartSearchForServiceHealthChecker(m_RemotingAddress, m_Name, m_timeOut);
			}
		}


		public virtual void StopHealthChecker()
		{
			if (m_ServiceHealthChecker != null)
			{
				try
				{

					m_ServiceHealthChecker.Stop();
				}
				catch (RemotingException)
				{ 
					m_ServiceHealthChecker = null;
					StartSearchForServiceHealthChecker(m_RemotingAddress, m_Name, m_timeOut);                
				}
			}
			else
			{
				StartSearchForServiceHealthChecker(m_RemotingAddress, m_Name, m_timeOut);
			}

		}


		/// <summary>
		/// Same fallback as the other forwarders: a remoting failure discards the proxy and
		/// searches again instead of reporting the error.
		/// </summary>
		public virtual void StopHealthCheckerWithError(string errorMessage)
		{
			if (m_ServiceHealthChecker != null)
			{
				try
				{

					m_ServiceHealthChecker.StopWithError(errorMessage);
				}
				catch (RemotingException)
				{                    
					m_ServiceHealthChecker = null;
					StartSearchForServiceHealthChecker(m_RemotingAddress, m_Name, m_timeOut);
				}
			}
			else
			{
				StartSearchForServiceHealthChecker(m_RemotingAddress, m_Name, m_timeOut);
			}

		}


		public virtual void TraceEventOnHealthChecker(TraceEventType traceEventType, string message)
		{
			if (m_ServiceHealthChecker != null)
			{
				try
				{

					m_ServiceHealthChecker.TraceEvent(traceEventType, message);
				}
				catch (RemotingException)
				{
					m_ServiceHealthChecker = null;
					StartSearchForServiceHealthChecker(m_RemotingAddress, m_Name, m_timeOut);
				}
			}
			else
			{
				StartSearchForServiceHealthChecker(m_RemotingAddress, m_Name, m_timeOut);
			}
		}

		#endregion
	}

}
