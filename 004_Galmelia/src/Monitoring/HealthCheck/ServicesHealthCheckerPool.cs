/*
 * Holds the health checkers passed to Add and drops each one when it raises its stopped or timeout
 * event. The list itself is the lock object for every change.
 */
namespace Galmelia.Monitoring.HealthCheck
{
	using System.Collections.Generic;

	using Galmelia.Monitoring.HealthCheck.Interfaces;
	using Galmelia.Monitoring.HealthCheck.BaseClasses;
	using System.Diagnostics;


	public class ServicesHealthCheckerPool
	{

		#region Fields

		private List<IServiceHealthChecker> m_HealthCheckersList;

		private TraceSource m_TraceSource;

		#endregion

		#region Constructors

		public ServicesHealthCheckerPool()
		{
			m_HealthCheckersList = new List<IServiceHealthChecker>();
			m_TraceSource = Diagnostics.TraceSourceSingleton.GetInstance("Galmelia.Monitoring");

		}
		#endregion


		#region Public Methods


		/// <summary>
		/// The checker is listed before the handlers are subscribed, so a handler that runs always
		/// finds the entry to remove. An event raised before the subscriptions are made is missed,
		/// and that entry stays in the list.
		/// </summary>
		public virtual void Add(IServiceHealthChecker serviceHealthChecker)
		{
			lock (m_HealthCheckersList)
			{
				m_HealthCheckersList.Add(serviceHealthChecker);
			}

			serviceHealthChecker.OnHealthCheckerTimeOut += new HealthCheckerTimeOut(ServicesHealthCheckerTimeOut);
			serviceHealthChecker.OnHealthCheckerStopped += new HealthCheckerStopped(ServicesHealthCheckerStopped);
		}

		#endregion


		#region Private Methods


		private void ServicesHealthCheckerStopped(IServiceHealthChecker sender)
		{
			lock (m_HealthCheckersList)
			{
				m_HealthCheckersList.Remove(sender);
			}
		}

		private void ServicesHealthCheckerTimeOut(IServiceHealthChecker sender)
		{
			lock (m_HealthCheckersList)
			{
				m_HealthCheckersList.Remove(sender);
			}
		}

		#endregion
	}
}
