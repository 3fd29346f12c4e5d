/*
 * Hands out Windows service health checkers by name. It uses the windowsservices configuration to
 * decide between a live checker, registered in a ServicesHealthCheckerPool, and a disabled one
 * that does nothing. Because InitializeLifetimeService returns null, the remoting lease on this
 * factory never expires.
 */
namespace Galmelia.Monitoring.HealthCheck
{
	using System;
	using System.Configuration;
	using System.Runtime.Remoting;

	using Galmelia.Monitoring.HealthCheck.Configuration;


	public class WindowsServiceHealthCheckerFactory : MarshalByRefObject
	{

		private readonly ServicesHealthCheckerPool m_Pool;
		private readonly HealthCheckConfigurationSection m_HealthCheckConfigurationSection;

		public WindowsServiceHealthCheckerFactory()
		{
			m_Pool = new ServicesHealthCheckerPool();

			m_HealthCheckConfigurationSection = (HealthCheckConfigurationSection)ConfigurationManager.GetSection("HealthCheckConfigurationSection");
		}

		public WindowsServiceHealthChecker CreateWindowsServiceHealthChecker(string name)
		{
			if (MustRunCheckerOnService(name))
			{
				WindowsServiceHealthChecker serviceHealthChecker = new WindowsServiceHealthChecker(name);            
				m_Pool.Add(serviceHealthChecker);
				return serviceHealthChecker;
			}

			return new WindowsServiceHealthCheckerDisabled(name);


		}

		private bool MustRunCheckerOnService(string name)
		{
			foreach (WindowsServiceHealthCheckConfigurationElement windowsServiceConfigElement in m_HealthCheckConfigurationSection.WindowsServices)
			{
				// The first case-insensitive name match decides, using its Enabled flag. A name
				// missing from configuration gets the disabled checker.
				if (String.Compare(name, windowsServiceConfigElement.Name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return windowsServiceConfigElement.Enabled;
				}
			}

			return false;
		}
	  
		#region Lease
		public override object InitializeLifetimeService()
		{
			return null;
		}
		#endregion
	}
}
