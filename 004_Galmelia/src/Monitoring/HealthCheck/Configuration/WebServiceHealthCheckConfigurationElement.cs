namespace Galmelia.Monitoring.HealthCheck.Configuration
{
	using System.Configuration;

	/// <summary>
	/// One web service to check: its name, its address (the key in the collection) and the type
	/// name of the WebServiceHealthChecker that checks it.
	/// </summary>
	public class WebServiceHealthCheckConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("name", IsRequired = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		[ConfigurationProperty("address", IsRequired = true, IsKey = true)]
		public string Address
		{
			get { return (string)this["address"]; }
			set { this["address"] = value; }
		}

		[ConfigurationProperty("type", IsRequired = true)]
		public string TypeName
		{
			get { return (string)this["type"]; }
			set { this["type"] = value; }
		}
	}
}
