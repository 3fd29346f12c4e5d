/*
 * Blocks until a remote health-checker factory at the given address hands back a checker, retrying
 * once a second.
 */
using System.Runtime.Remoting;
using System.Threading;
using Galmelia.Monitoring.HealthCheck.Client;
using Galmelia.Monitoring.HealthCheck.Interfaces;

namespace Galmelia.Monitoring.HealthCheck.Client
{
    public class ServiceHealthCheckerSearcher
    {
        /// <summary>
        /// Never returns null. A null result or a RemotingException leads to a one-second sleep and
        /// another attempt, with no limit on attempts. Other exceptions propagate.
        /// </summary>
        public virtual IServiceHealthChecker StartSearchForWindowsServiceHealthChecker(string address, string checkerName)
        {
            while (true)
            {
                var result = SearchForWindowsServiceHealthChecker(address, checkerName);
                if (result != null)
                {
                    return result;
                }

                Thread.Sleep(1000);
            }
        }

        private IServiceHealthChecker SearchForWindowsServiceHealthChecker(string address, string checkerName)
        {
            try
            {
                var newType = typeof(WindowsServiceHealthCheckerFactory);

                // Connect only builds a proxy. The server is first reached by the next call, which
                // is where an unreachable address raises RemotingException.
                var newObject = (WindowsServiceHealthCheckerFactory)RemotingServices.Connect(newType, address);
                var returnValue = newObject.CreateWindowsServiceHealthChecker(checkerName);
                return returnValue;
            }
            catch (RemotingException)
            {
                return null;
            }
        }
    }
}
