/*
 * Delegate type that builds an IServiceHealthChecker from an address and a checker name.
 */
using Galmelia.Monitoring.HealthCheck.Interfaces;

namespace Galmelia.Monitoring.HealthCheck.Client
{
    public delegate IServiceHealthChecker HookUpWindowsServiceHealthChecker(string address, string checkerName);
}
