/*
 * Named monitor that is started and stopped explicitly and raises OnDocumentReceive as a plain
 * EventHandler event.
 */
using System;

namespace Galmelia.Monitoring.Inbox.Interfaces
{
    public interface IAsynchronousInboxMonitor
    {
        string Name { get; set; }

        void StartMonitoring();
        void StopMonitoring();
        event EventHandler OnDocumentReceive;
    }
}
