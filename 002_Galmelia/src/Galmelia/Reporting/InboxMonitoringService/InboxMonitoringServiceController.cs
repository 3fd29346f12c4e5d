/*
 * Runs the inbox monitoring instances of a MonitoringManager and ties their lifetime to the
 * hosting service. Start subscribes to each instance's events and starts it. A stop request from
 * the service stops every instance. When an instance reports that it stopped while no service stop
 * is in progress, the service is asked to stop. Two flags and a shared stopped-instance counter
 * keep these two directions from calling back into each other.
 */
using System;
using System.Diagnostics;

using Galmelia.Diagnostics;
using Galmelia.Monitoring.Inbox;
using Galmelia.Monitoring.Inbox.Interfaces;
using Galmelia.Monitoring.HealthCheck.Client;


namespace Galmelia.Reporting.InboxMonitoringService
{
    public class InboxMonitoringServiceController
    {
		private IMonitoringService m_MonitoringService;
		private MonitoringManager m_MonitoringManager;
		private TraceSource m_TraceSource;
		
		/// <summary>
		/// Set when stopping begins on the service side, so instance stop events then don't ask the
		/// service to stop again.
		/// </summary>
		private bool m_MonitoringServiceStopping;
		private bool m_InboxMonitorsManagerStopped;
		/// <summary>
		/// Incremented atomically by MonitoringStopped handlers and compared with the instance
		/// count.
		/// </summary>
		private int m_StoppedInstances;

		public InboxMonitoringServiceController(IMonitoringService monitoringService)
		{
			m_TraceSource = TraceSourceSingleton.GetInstance("InboxMonitoringService");
			
			m_MonitoringService = monitoringService;
			m_MonitoringService.StopServiceRequested += StopMonitoringService;

			m_MonitoringManager = new MonitoringManager();
			m_MonitoringManager.Initialize();	
		}

        public InboxMonitoringServiceController(IMonitoringService monitoringService,
            MonitoringManager monitoringManager,
            WindowsServiceHealthCheckerClient serviceHealthCheckClient)
            : this(monitoringService)
        {
            // Replaces the manager that the chained constructor created and initialized; Start and
            // both stop paths use this one.
            m_MonitoringManager = monitoringManager;
        }

		public void Start()
		{
			try
			{
				// An exception stops the loop, so later instances are never started; the started
				// ones are stopped and the exception fails the service's start.
				foreach (IMonitoringInstance monitoringInstance in m_MonitoringManager.MonitoringInstances)
				{
					monitoringInstance.InboxMonitorFailed += InboxMonitorFailed;
					monitoringInstance.MonitoringStopped += InboxMonitoringStopped;
					monitoringInstance.StartMonitoring();
				}
			}
			catch (Exception exception)
			{
                m_TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to start monitoring instance " + exception.Message);
				// Also sets the stopping flag, so stop events from instances don't call Stop on
				// the service while the exception propagates.
				StopMonitoringService(this, EventArgs.Empty);
				throw;
			}
        }

		private void StopMonitoringService(object sender, EventArgs e)
		{		
			// Set before any instance is stopped, so MonitoringStopped events raised during this
			// loop don't call back into the service's Stop.
			m_MonitoringServiceStopping = true;			
			if (!m_InboxMonitorsManagerStopped)
			{
				foreach (IMonitoringInstance monitoringInstance in m_MonitoringManager.MonitoringInstances)
				{
					// Each stop is guarded on its own, so one failing instance doesn't keep the
					// rest from being stopped.
					try
					{
						monitoringInstance.StopMonitoring();
					}
					catch
					{
						
					}
				}
			}
		}

		private void InboxMonitoringStopped(object sender, MonitoringStoppedEventArgs e)
		{
			// Once every instance reports it has stopped, a later service stop request skips
			// stopping the instances.
			m_InboxMonitorsManagerStopped = System.Threading.Interlocked.Increment(ref m_StoppedInstances) >= m_MonitoringManager.MonitoringInstances.Count;
			
			// Example: with three instances, if one stops on its own, the counter reaches 1 and
			// the whole service is stopped.
			if (!m_MonitoringServiceStopping)
			{
				m_MonitoringService.Stop();
			}
		}

		private void InboxMonitorFailed(object sender, InboxMonitorFailedEventArgs e)
		{
			
		}

        private void OnServiceLifeBeat(object state)
        {
        }
	}
}
