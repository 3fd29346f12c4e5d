/*
 * Maps update-setting kinds to values under HKLM "SOFTWARE\VAT Applications\Update", reads and
 * writes them, stores per-file version strings under its Log subkey, and checks whether a proxy is
 * configured. Each public getter and setter first calls getRegistryKey to get a subkey path and
 * value name, then opens that subkey with write access requested. The string and integer getters
 * also write: a missing value is created with an empty or zero default. The Log methods derive the
 * value name from the file type, and the proxy check reads the UpdateSettings values directly
 * instead of going through the enum mapping.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Galmelia.Core.Update
{
  public class iVATApplicationSettings
  {
    #region Update-Settings

    /// <summary>
    /// Resolves a setting kind to its subkey path and value name: the five proxy kinds share the
    /// UpdateSettings key, and setUpdateLogIvatServer points to the Log key. Any other kind leaves
    /// both outputs as empty strings, which callers pass to OpenSubKey unchanged.
    /// </summary>
    private static void getRegistryKey(Enums.SettingsType aSettingsType, out string key, out string keyValueName)
    {
      key = "";
      keyValueName = "";

      switch (aSettingsType)                                        
      {
        case Enums.SettingsType.setHttpProxyServer:
          key = getUpdateSettingsKeyName();                       
          keyValueName = "WebHttpProxy";                            
          break;

        case Enums.SettingsType.setHttpProxyPort:
          key = getUpdateSettingsKeyName(); 
          keyValueName = "WebHttpProxyPort";                        
          break;

        case Enums.SettingsType.setHttpProxyUsername:
          key = getUpdateSettingsKeyName();
          keyValueName = "WebHttpUserID";
          break;

        case Enums.SettingsType.setHttpProxyPassword:
          key = getUpdateSettingsKeyName();
          keyValueName = "WebHttpPassword";
          break;

        case Enums.SettingsType.setHttpProxyUserDomain:
          key = getUpdateSettingsKeyName();
          keyValueName = "WebHttpUserDomain";
          break;

        // This value name equals the one GetIvatFileVersionRegistryKey returns for the ivatServer
        // file type, so this kind reads and writes the version that saveIvatFileSettings stores
        // for that file.
        case Enums.SettingsType.setUpdateLogIvatServer:
          key = getUpdateLogSettingsKeyName();
          keyValueName = "ivatserver.exe";
          break;
        default:
          return;
      }
    }

    private static string getUpdateSettingsKeyName()                     // key for ivat download settings
    {
      return @"SOFTWARE\VAT Applications\Update\UpdateSettings\";
    }

    private static string getUpdateLogSettingsKeyName()
    {
      return @"SOFTWARE\VAT Applications\Update\Log\";
    }

    public static string GetSettingsRegistryDirectory()
    {
      return getUpdateSettingsKeyName();
    }
    
    /// <summary>
    /// Returns the stored string, or an empty string when the subkey is absent. For a missing user
    /// ID or password value, the older names WebHTTPProxyUserName and WebHTTPProxyPassWord are
    /// tried, and a hit is copied under the current name and returned. Any other missing value is
    /// created as an empty string. Example: if only WebHTTPProxyUserName = "svc" exists, asking for
    /// setHttpProxyUsername writes WebHttpUserID = "svc" and returns "svc".
    /// </summary>
    public static string getStringSetting(Enums.SettingsType aSettingsType)
    {
      string result = string.Empty;
      string key = string.Empty;
      string keyvalueName = string.Empty;
      getRegistryKey(aSettingsType, out key, out keyvalueName);

      using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(key, true))
      { 
        if (reg != null)
        {
          // The cast below requires a string-typed value; a value of any other kind throws.
          if (reg.GetValue(keyvalueName) != null)
          {
            result = (string)reg.GetValue(keyvalueName, "");
          }
          else
          {
            if (String.Compare(keyvalueName, "WebHttpUserID", true) == 0)
            {
              if (reg.GetValue("WebHTTPProxyUserName") != null)
              {
                result = (string)reg.GetValue("WebHTTPProxyUserName", "");
                reg.SetValue(keyvalueName, result);
                return result;
              }
            }
            else if (String.Compare(keyvalueName, "WebHttpPassword", true) == 0)
            {
              if (reg.GetValue("WebHTTPProxyPassWord") != null)
              {
                result = (string)reg.GetValue("WebHTTPProxyPassWord", "");
                reg.SetValue(keyvalueName, result);
                return result;
              }
            }
            // Reached for non-credential names and for credentials with no older value;
            // setStringSetting opens the same subkey again while this handle is still open.
            setStringSetting(aSettingsType, "");
          }
        }
      }                                                                                        
                                                                                    
      return result;
    }

    /// <summary>
    /// Writes nothing if the subkey does not exist, and never creates it; a .NET string is stored
    /// as a string value.
    /// </summary>
    public static void setStringSetting(Enums.SettingsType aSettingsType, string regValue)
    {
      // Summary:
      //    Inpterface method to set the value of a given Update Setiing.
      string key = string.Empty;
      string keyvalueName = string.Empty;
      getRegistryKey(aSettingsType, out key, out keyvalueName);

      using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(key, true))
      {                                                               
        if (reg != null)
        {
          reg.SetValue(keyvalueName, regValue);
        }
      }                                                            
    }

    /// <summary>
    /// Returns the stored integer, or 0 when the subkey or value is missing; a missing value is
    /// created as 0 so later reads find it. The cast needs a value that reads back as int (a
    /// DWORD), and other kinds throw.
    /// </summary>
    public static int getIntegerSetting(Enums.SettingsType aSettingsType)
    {
      int result = 0;

      string key = string.Empty;
      string keyvalueName = string.Empty;
      getRegistryKey(aSettingsType, out key, out keyvalueName);

      using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(key, true))
      {
        if (reg != null)
        {
          if (reg.GetValue(keyvalueName) != null)
          {
            result = (int)reg.GetValue(keyvalueName, 0);
          }
          else
          {
            reg.SetValue(keyvalueName, 0);
          }                                                                             
        }
      }

      return result;
    }

    public static void setIntegerSetting(Enums.SettingsType aSettingsType, int regValue)
    {
      string key = string.Empty;
      string keyvalueName = string.Empty;
      getRegistryKey(aSettingsType, out key, out keyvalueName);

      using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(key, true))
      {
        if (reg != null)
        {
          reg.SetValue(keyvalueName, regValue);
        }
      }
    }
    #endregion

    #region "Log Settings"

    /// <summary>
    /// Writes aFile.FileVersion in the Log subkey under the value name from
    /// GetIvatFileVersionRegistryKey; a null file or an absent subkey writes nothing.
    /// </summary>
    public static void saveIvatFileSettings(Update.BaseClasses.iVATDownloadFileDefault aFile)
    {
      // Summary:
      //    Method which saves the FileVersion of an ivatDownloadFile to the registry.
      // Parameters:
      //    aFile: The ivatDownload File whose FileVersion is to be saved.
      if (aFile != null)
      {
        string registrySubKey = @"SOFTWARE\VAT Applications\Update\Log";

        using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(registrySubKey, true))
        {
          if (reg != null)
          {
            //Update registry key file version
            reg.SetValue(GetIvatFileVersionRegistryKey(aFile), aFile.FileVersion);
          }
        }                                                       
      }  
    }

    public static void getIvatFileSettings(Update.BaseClasses.iVATDownloadFileDefault aFile)
    {
      // Summary:
      //    Method which loads the FileVersion of a given file from the registry.
      if (aFile != null)
      {
        string registrySubKey = @"SOFTWARE\VAT Applications\Update\Log";
      
        // Opened read-only, unlike the other accessors, so reading versions does not ask for write
        // access.
        using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(registrySubKey, false))
        {
          if (reg != null)
          {
            // When no value exists under that name, FileVersion becomes null instead of being left
            // unchanged.
            aFile.FileVersion = (string)reg.GetValue(GetIvatFileVersionRegistryKey(aFile));
          }
        }
      }
    }

    /// <summary>
    /// The listed types map to fixed names, some shaped like file names such as "ivatserver.exe".
    /// Any other type falls back to the file's UpdateFileName, and a null file gives an empty
    /// string. Two types that map to the same name share one stored version.
    /// </summary>
    private static string GetIvatFileVersionRegistryKey(Update.BaseClasses.iVATDownloadFileDefault aFile)
    {
      // Summary:
      //     Returns the name of the registry key for a file version, depending on the ivatDownloadFileType.
      // Parameter:
      //    aFile: the ivatDwonloadFileDefault whose file version's corresponding registry key is to be returned.
      // Return obj.:
      //    The name of the registry key for the file version of the given file.
      string result = "";

      if (aFile != null)
      {
        switch (aFile.FileType)
        {
          case Enums.ivatDownloadFileType.ivatAssistSt:
            result = "AssistSt";
            break;                                                                                  
          case Enums.ivatDownloadFileType.ivatTstrAssistSt:
            result = "TstrAssistSt";
            break;
          case Enums.ivatDownloadFileType.ivatTstrShrdAssistantSt:
            result = "TstrSharedAssistSt";
            break;
          case Enums.ivatDownloadFileType.ivatAssistStInt:
            result = "AssistStInt";
            break;
          case Enums.ivatDownloadFileType.ivatTstrAssistStInt:
            result = "TstrAssistStInt";
            break;
          case Enums.ivatDownloadFileType.ivatTstrShrdAssistantStInt:
              result = "TstrSharedAssistStInt";
            break;
          case Enums.ivatDownloadFileType.ivatServer:
              result = "ivatserver.exe";
              break;
          case Enums.ivatDownloadFileType.ivatAssistDBSrv:
            result = "assisdbsrv.exe";
            break;
          case Enums.ivatDownloadFileType.ivatTstrShared:
            result = "tstrshared.txt";
            break;
          case Enums.ivatDownloadFileType.vatExpertApp:
            result = "VATExpertUpdate";
            break;
          case Enums.ivatDownloadFileType.vatAssistantApp:
            result = "VATAssistantUpdate";
            break;

          // NSH
          case Enums.ivatDownloadFileType.nshIvatServer:
            result = "NetIvatserver.exe";
            break;
          case Enums.ivatDownloadFileType.nshAssistDBSrv:
            result = "NetAssisdbsrv.exe";
            break;
          case Enums.ivatDownloadFileType.nshTstrShared:
            result = "NetTstrhared.txt";
            break;

          // I2P
          case Enums.ivatDownloadFileType.nshInvoiceXML2PDF:
            result = "InvoiceXML2PDF.dll";
            break;

          // iVAT Update Tool
          case Enums.ivatDownloadFileType.uptUpdateTool:
            result = "GalmeliaUpdateTool";
            break;

          default:
            result = aFile.UpdateFileName;
            break;
        }//swich(ivatDownloadFileType)
      }//if(aFile != null)

      return result;
    }
    #endregion

    #region Auxiliary Methods
    /// <summary>
    /// Returns true only when the proxy value differs from the empty string and the port is
    /// non-zero. Example: WebHttpProxy "proxy" with WebHttpProxyPort 8080 gives true. If the port
    /// is missing, the int cast fails, GetProxySettings resets the port to 0, and the result is
    /// false.
    /// </summary>
    public static bool ConnectViaProxy()
    {
      string odinWebProxy = string.Empty;
      int odinWebPort = 0;
      string proxyUserName = string.Empty;
      string proxyPsw = string.Empty;
      string proxyDomain = string.Empty;
      GetProxySettings(ref odinWebProxy, ref odinWebPort, ref proxyUserName, ref proxyPsw, ref proxyDomain);

      if (odinWebProxy != string.Empty && odinWebPort != 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Reads all five proxy values from UpdateSettings with the key opened read-only. Any
    /// exception, such as an absent subkey or a port not stored as an integer, resets only the host
    /// and port. The user name, password and domain keep whatever was assigned before the failure.
    /// </summary>
    private static void GetProxySettings(ref string webProxy, ref int webPort, ref string proxyUserName, ref string proxyPsw, ref string proxyDomain)
    {
      try
      {
        string registrySubKey = @"SOFTWARE\VAT Applications\Update\UpdateSettings";
        using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(registrySubKey, false))
        {
          webProxy = (string)reg.GetValue("WebHttpProxy");
          // A missing value yields null, and unboxing null to int throws, which lands in the catch
          // below.
          webPort = (int)(reg.GetValue("WebHttpProxyPort")); // muss int sein sonst stürzt der SystemUpdate mit einer Exception ab wenn es nicht funktioniert!
          proxyUserName = (string)reg.GetValue("WebHttpUserID");
          proxyPsw = (string)reg.GetValue("WebHttpPassword");
          proxyDomain = (string)reg.GetValue("WebHttpUserDomain");
        } 
      }
      catch
      {
        webProxy = string.Empty;
        webPort = 0;
      }
    }
    #endregion
  }
}
