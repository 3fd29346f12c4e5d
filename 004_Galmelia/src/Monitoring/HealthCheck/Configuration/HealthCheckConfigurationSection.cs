/*
 * Exposes the health-check configuration section as two keyed collections: web services under the
 * webservices element and Windows services under windowsservices. Both are read through the base
 * indexer, so the configuration system builds and fills them from the config file. Each uses add,
 * clear and Remove as its item element names.
 */
namespace Galmelia.Monitoring.HealthCheck.Configuration
{
	using System.Configuration;

	public class HealthCheckConfigurationSection : ConfigurationSection
	{

		#region Fields

		private WebServiceHealthCheckConfigurationElement m_WebServiceHealthCheckConfigurationElement;

		private WindowsServiceHealthCheckConfigurationElement m_WindowsServiceHealthCheckConfigurationElement;         
		#endregion


		#region Constructors

		public HealthCheckConfigurationSection()
			: base()
		{
			m_WebServiceHealthCheckConfigurationElement = new WebServiceHealthCheckConfigurationElement();
			m_WindowsServiceHealthCheckConfigurationElement = new WindowsServiceHealthCheckConfigurationElement();
			
		}

		#endregion


		#region Properties


		[ConfigurationProperty("webservices", IsDefaultCollection = false)]
		[ConfigurationCollection(typeof(WebServiceHealthCheckConfigurationCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "Remove")]       
		public virtual WebServiceHealthCheckConfigurationCollection WebServices
		{
			
			get
			{
				// The cast works because the configuration system stores the value under this key
				// with the collection type taken from this property's declaration.
				WebServiceHealthCheckConfigurationCollection elementsCollection = (WebServiceHealthCheckConfigurationCollection)base["webservices"];
				return elementsCollection;
			}
		}

		[ConfigurationProperty("windowsservices", IsDefaultCollection = false)]
		[ConfigurationCollection(typeof(WebServiceHealthCheckConfigurationCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "Remove")]
		public virtual WindowsServiceHealthCheckConfigurationCollection WindowsServices
		{
			
			get
			{
				// The lookup key must match the name in this property's ConfigurationProperty
				// attribute. Renaming one without the other breaks the read.
				WindowsServiceHealthCheckConfigurationCollection elementsCollection = (WindowsServiceHealthCheckConfigurationCollection)base["windowsservices"];
				return elementsCollection;
			}
		}
		#endregion
	}
}
