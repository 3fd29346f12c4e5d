using Galmelia.Monitoring.HealthCheck;

namespace Galmelia.Reporting.InboxMonitoringService
{
    /// <summary>
    /// Hookups the windows service healthchecker with outer world
    /// </summary>
    /// <param name="address">Address that the Wcf endpoint of the healthcheck will listen on.</param>
    /// <returns>Created healthchecker</returns>
    public delegate WindowsServiceHealthChecker HookUpWindowsServiceHealthChecker(string address);

}
