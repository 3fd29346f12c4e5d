namespace Galmelia.Monitoring.HealthCheck.Configuration
{
	using System.Configuration;

	/// <summary>
	/// One windows service whose health checker may be enabled, keyed by its name.
	/// </summary>
	public class WindowsServiceHealthCheckConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("name", IsRequired = true, IsKey = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		[ConfigurationProperty("enabled", DefaultValue = false)]
		public bool Enabled
		{
			get { return (bool)this["enabled"]; }
			set { this["enabled"] = value; }
		}
	}
}
