/*
 * Health-checker contract with a Name, Start taking an int timeout, and Pulse, Stop and
 * StopWithError as its other controls. Two events, each passing the checker itself as sender,
 * signal that it stopped or timed out. TraceEvent takes a System.Diagnostics TraceEventType and a
 * message.
 */
using System.Diagnostics;

namespace Galmelia.Monitoring.HealthCheck.Interfaces
{
    public delegate void HealthCheckerStopped(IServiceHealthChecker sender);
    public delegate void HealthCheckerTimeOut(IServiceHealthChecker sender);
    public interface IServiceHealthChecker
    {
      string Name { get; }

        void Start(int timeOut);
        void Pulse();
        void Stop();
        void StopWithError(string errorMessage);
        void TraceEvent(TraceEventType traceEventType, string message);

        event HealthCheckerStopped OnHealthCheckerStopped;
        event HealthCheckerTimeOut OnHealthCheckerTimeOut;
    }
}
