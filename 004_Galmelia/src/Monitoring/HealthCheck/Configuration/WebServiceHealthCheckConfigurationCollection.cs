/*
 * Keeps web-service health-check entries keyed by their Address in an add/remove/clear map,
 * creating a WebServiceHealthCheckConfigurationElement for each entry read from configuration.
 * Typed indexers, plus Add, Remove, RemoveAt and Clear, wrap the protected base methods.
 */
namespace Galmelia.Monitoring.HealthCheck.Configuration
{
	using System.Configuration;

	public class WebServiceHealthCheckConfigurationCollection : ConfigurationElementCollection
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
			return new WebServiceHealthCheckConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			// Keying by address means two entries with the same address collide rather than
			// coexist.
			return ((WebServiceHealthCheckConfigurationElement)element).Address;
		}

		public WebServiceHealthCheckConfigurationElement this[int index]
		{
			get
			{               
				return (WebServiceHealthCheckConfigurationElement)BaseGet(index);
			}
			set
			{
				// Replaces in place: any element at the index is removed first, then the new one
				// is inserted at that same index.
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		new public WebServiceHealthCheckConfigurationElement this[string address]
		{
			get
			{
				return (WebServiceHealthCheckConfigurationElement)BaseGet(address);
			}
		}

		public int IndexOf(WebServiceHealthCheckConfigurationElement element)
		{
			return BaseIndexOf(element);
		}

		public void Add(WebServiceHealthCheckConfigurationElement element)
		{
			BaseAdd(element);
		}

		protected override void BaseAdd(ConfigurationElement element)
		{
			// Passing false makes adding an element whose address is already present not throw.
			BaseAdd(element, false);
		}

		public void Remove(WebServiceHealthCheckConfigurationElement element)
		{
			// Removes by address only when BaseIndexOf finds the given element. If it is not
			// found, nothing happens.
			if (BaseIndexOf(element) >= 0)
				BaseRemove(element.Address);
		}

		public void RemoveAt(int index)
		{
			BaseRemoveAt(index);
		}

		public void Remove(string address)
		{
			BaseRemove(address);
		}

		public void Clear()
		{
			BaseClear();
		}
	}
}
