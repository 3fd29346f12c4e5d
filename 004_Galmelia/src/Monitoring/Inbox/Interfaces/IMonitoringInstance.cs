/*
 * Monitoring that is started and stopped explicitly and reports failure or stopping through two
 * generic EventHandler events.
 */
using System;

namespace Galmelia.Monitoring.Inbox.Interfaces
{
    public interface IMonitoringInstance
    {
        void StartMonitoring();
        void StopMonitoring();

        event EventHandler<InboxMonitorFailedEventArgs> InboxMonitorFailed;
        event EventHandler<MonitoringStoppedEventArgs> MonitoringStopped;
    }
}
