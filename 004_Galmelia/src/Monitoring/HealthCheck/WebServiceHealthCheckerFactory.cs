/*
 * Builds web-service health checkers from the webservices entries of the configuration section,
 * which is read once in the constructor. Entries with an empty address, or with a type name that
 * does not resolve, are skipped. The others are created by reflection with their name and address.
 */
namespace Galmelia.Monitoring.HealthCheck
{
	using System;
	using System.Collections.Generic;
	using Galmelia.Monitoring.HealthCheck.BaseClasses;
	using Galmelia.Monitoring.HealthCheck.Configuration;

	public class WebServiceHealthCheckerFactory
	{

		private readonly HealthCheckConfigurationSection m_HealthCheckConfigurationSection;

		public WebServiceHealthCheckerFactory()
		{
			m_HealthCheckConfigurationSection = (HealthCheckConfigurationSection)System.Configuration.ConfigurationManager.GetSection("HealthCheckConfigurationSection");
		}

		public List<WebServiceHealthChecker> CreateWebServiceHealthCheckerFromConfiguration()
		{
			List<WebServiceHealthChecker> healthCheckers = new List<WebServiceHealthChecker>();

			foreach (WebServiceHealthCheckConfigurationElement configurationElement in m_HealthCheckConfigurationSection.WebServices)
			{
				if (!String.IsNullOrEmpty(configurationElement.Address))
				{
					// Type.GetType returns null unless the name is assembly-qualified or the type
					// lives in the calling assembly or mscorlib. A null result skips the entry.
					Type healthCheckerType = Type.GetType(configurationElement.TypeName);
					if (healthCheckerType != null)
					{

						// Throws, and no list is returned, unless the type has a public (string,
						// string) constructor and derives from WebServiceHealthChecker.
						WebServiceHealthChecker healthChecker = (WebServiceHealthChecker)Activator.CreateInstance(healthCheckerType, configurationElement.Name, configurationElement.Address);
						healthCheckers.Add(healthChecker);

					}
				}

			}

			return healthCheckers;
		}

	}
}
