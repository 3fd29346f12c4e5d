/*
 * Collection for the Windows service entries of the configuration file, accepting add, remove and
 * clear elements and keying each entry by its Name.
 */
namespace Galmelia.Monitoring.HealthCheck.Configuration
{
	using System.Configuration;

	public class WindowsServiceHealthCheckConfigurationCollection : ConfigurationElementCollection
	{
		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				return ConfigurationElementCollectionType.AddRemoveClearMap;
			}
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new WindowsServiceHealthCheckConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((WindowsServiceHealthCheckConfigurationElement)element).Name;
		}
	}
}
