/*
 * Authenticates a request by comparing the first SandboxKey element found anywhere in its XML with
 * the SandBoxKey app setting. Validate asks GetAuthKeyFromConfigFile for the expected key. That
 * key is non-empty only when CheckSandBoxKey parses as true and SandBoxKey is set. When the
 * expected key is empty, every document passes.
 */
using System;
using System.Xml;

namespace iVATEngineService
{
	public class SandboxKeyInputValidator : iVATEngineService.IEngineInputValidator
	{
		#region IEngineInputValidator Members

		public bool Validate(System.Xml.XmlDocument validateDocument)
        {
	        XmlNode sandBoxKeyNode = validateDocument.SelectSingleNode("//SandboxKey");            
            string key = GetAuthKeyFromConfigFile();

            if (String.IsNullOrEmpty(key))
            {
                return true;
            }

            // The match is exact and case-sensitive, and a missing or empty node fails whenever a
            // key is configured.
            if (sandBoxKeyNode != null && !String.IsNullOrEmpty(sandBoxKeyNode.InnerText) && Convert.ToString(sandBoxKeyNode.InnerText) == key)
            {
                return true;
            }

            return false;
        }

		public string GetErrorMessage()
		{
			return "Authentication failed.";
		}

		#endregion

        private bool IsAuthenticationEnabled()
        {
            return (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["CheckSandBoxKey"])) && bool.Parse(System.Configuration.ConfigurationManager.AppSettings["CheckSandBoxKey"]);
        }

        private string GetAuthKeyFromConfigFile()
        {
            if (IsAuthenticationEnabled() && !String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["SandBoxKey"]))
            {
                return System.Configuration.ConfigurationManager.AppSettings["SandBoxKey"].ToString();
            }

            return String.Empty;
        }	
	}
}
