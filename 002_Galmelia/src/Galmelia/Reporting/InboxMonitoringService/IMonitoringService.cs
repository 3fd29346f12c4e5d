/*
 * Contract for a host service: it raises a stop-request event and can be stopped.
 */
using System;

namespace Galmelia.Reporting.InboxMonitoringService
{
    
    public interface IMonitoringService
    {
        event EventHandler<EventArgs> StopServiceRequested;
        void Stop();
    }
}
