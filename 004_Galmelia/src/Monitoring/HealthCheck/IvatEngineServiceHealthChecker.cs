/*
 * Probes an engine web service by sending a small XML document tagged with a fresh GUID. It
 * reports success only when the reply contains that document with the same ID.
 */
namespace Galmelia.Monitoring.HealthCheck
{
	using System;
	using System.Xml;
	using Galmelia.IvatEngineService;


	public class IvatEngineServiceHealthChecker : Galmelia.Monitoring.HealthCheck.BaseClasses.WebServiceHealthChecker
	{
		public IvatEngineServiceHealthChecker(string name, string address)
			: base(name, address)
		{ }

		public override bool WebserviceCall()
		{

			string healthGuid;
			EngineService engineService;
			string result;
			bool isSucceed;


			// Any error is caught and turned into false, which makes the base checker stop. That
			// covers a network failure, a service error and reply XML that does not parse.
			try
			{

				healthGuid = Guid.NewGuid().ToString();

				engineService = new EngineService();
				engineService.Url = Address;

				result = engineService.AnalyseDocument(String.Format(@"<EngineServiceHealthCheckFile><ID>{0}</ID></EngineServiceHealthCheckFile>", healthGuid));
				XmlDocument resultDocument = new XmlDocument();
				resultDocument.XmlResolver = null;

				resultDocument.LoadXml(result);

				isSucceed = resultDocument.SelectSingleNode(String.Format(@"/EngineServiceHealthCheckFile[ID=""{0}""]", healthGuid)) != null;
			}
			catch
			{
				isSucceed = false;
			}

			return isSucceed;

		}
	}
}
