/*
 * Reads service settings from the application's appSettings. For the reporting inbox folder and
 * the engine warehouse connection string, it falls back to a ReportingCheck registry key under
 * HKEY_LOCAL_MACHINE. Each getter is static and catches lookup exceptions, returning String.Empty
 * or true instead. A missing setting still comes back as null.
 */
using System;
using Microsoft.Win32;

namespace iVATEngineService
{
	public class iVATEngineServiceSettings
	{
		public iVATEngineServiceSettings()
		{
		}

		public static bool ValidateIncomingDocuments()
		{
			try 
			{
				// Convert.ToBoolean returns false for a missing setting. An unparsable value such
				// as "yes" throws and yields true.
				return Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["ValidateIncomingDocuments"]);
			}
			catch
			{
				return true;
			}

		}

		public static string ReportingCheckInbox()
		{
			string repInboxFolder;
			try 
			{
				repInboxFolder = System.Configuration.ConfigurationManager.AppSettings["RepCheckInboxFolder"];
			}
			catch
			{
				repInboxFolder = String.Empty;
			}

			// A missing or empty setting leads to the registry. If that key is absent, the null or
			// empty value is returned unchanged.
			if (String.IsNullOrEmpty(repInboxFolder))
			{

				using (RegistryKey hklmReportingCheckSettingsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\VAT Applications\\ReportingCheck\\Settings", false))
				{
					if (hklmReportingCheckSettingsKey != null)
					{
						try
						{
							// A registry value that is not a string fails the cast and gives
							// String.Empty, and a missing value gives null.
							repInboxFolder = (string)hklmReportingCheckSettingsKey.GetValue("Inbox Folder", null);
						}
						catch
						{
							repInboxFolder = String.Empty;
						}
					}
				}
			}

			return repInboxFolder;
		}

		public static string GetEngineWarehouseConnectionString()
		{
			string connectionString;
			try 
			{
				connectionString = System.Configuration.ConfigurationManager.AppSettings["DbConnectionString"];
			}
			catch
			{
				connectionString = String.Empty;
			}

			if (String.IsNullOrEmpty(connectionString))
			{

				using (RegistryKey hklmReportingCheckSettingsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\VAT Applications\\ReportingCheck\\Settings", false))
				{
					if (hklmReportingCheckSettingsKey != null)
					{
						try
						{
							connectionString = (string)hklmReportingCheckSettingsKey.GetValue("EngineWarehouse Connection String", null);
						}
						catch
						{
							connectionString = String.Empty;
						}
					}
				}
			}

			return connectionString;
		}

		public static string XMLSchemaFolder()
		{
			try 
			{
				return System.Configuration.ConfigurationManager.AppSettings["XMLSchemaFolder"];
			}
			catch
			{
				return String.Empty;
			}
		}

		public static string DefaultXMLEncoding()
		{
			try
			{
				return System.Configuration.ConfigurationManager.AppSettings["DefaultXMLEncoding"];
			}
			catch
			{
				return String.Empty;
			}
		}
	}
}
