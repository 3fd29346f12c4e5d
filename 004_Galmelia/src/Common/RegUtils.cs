/*
 * Static helpers that read and write values under a registry subkey. A read of a missing value
 * first writes the given default and then reads the value again. Reads return -1 or an empty
 * string on any failure.
 */
using Microsoft.Win32;
using System.Data;
using System.Data.OleDb;

namespace Galmelia.Common
{
	public class RegUtils
	{
		public RegUtils()
		{
		}

		public static bool WriteSettingToRegistry(RegistryKey RootKey, string RegPath, string KeyName, object KeyValue)
		{
			try
			{
				// A missing subkey gives false rather than being created, and any exception, such
				// as a denied write, also gives false.
				using (RegistryKey registryKey = RootKey.OpenSubKey(RegPath, writable: true))
				{
					if (registryKey != null)
					{
						registryKey.SetValue(KeyName, KeyValue);
						return true;
					}
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		public static int ReadIntegerRegistrySetting(RegistryKey RootKey, string RegPath, string KeyName, int DefaultValue)
		{
			RegistryKey registryKey = RootKey.OpenSubKey(RegPath);
			try
			{
				// The value is read again after the default is written, so the result comes from
				// the registry. A missing subkey or a non-integer value ends in the catch and
				// returns -1.
				if (registryKey.GetValue(KeyName) == null)
				{
					WriteSettingToRegistry(RootKey, RegPath, KeyName, DefaultValue);
				}
				return (int)registryKey.GetValue(KeyName);
			}
			catch
			{
				return -1;
			}
		}

		public static string ReadStringRegistrySetting(RegistryKey RootKey, string RegPath, string KeyName, string DefaultValue)
		{
			RegistryKey registryKey = RootKey.OpenSubKey(RegPath);
			try
			{
				if (registryKey.GetValue(KeyName) == null)
				{
					WriteSettingToRegistry(RootKey, RegPath, KeyName, DefaultValue);
				}
				// A value of any registry type is returned through ToString.
				return registryKey.GetValue(KeyName).ToString();
			}
			catch
			{
				return "";
			}
		}
    }
}
