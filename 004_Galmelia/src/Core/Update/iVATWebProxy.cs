/*
 * A WebProxy built entirely from application settings. The address is made from the proxy host and
 * port setting, and credentials come from the chosen authentication type. Basic authentication
 * reads a user name, a password that is decrypted with iVATPasswordEncryption when possible, and
 * an optional domain.
 */
using System;
using System.Net;
using Galmelia.Core.Update.Enums;

namespace Galmelia.Core.Update
{
    public class iVATWebProxy : WebProxy
    {
        #region Private member variables
            private iVATPasswordEncryption ivatPas;
        #endregion
        #region Constructors & Destructors
        public iVATWebProxy(ProxyAuthenticationType authenticationType)
        {
            ivatPas = new iVATPasswordEncryption();
            string lHttpProxyServer = iVATApplicationSettings.getStringSetting(SettingsType.setHttpProxyServer);
            int lHttpProxyPort = iVATApplicationSettings.getIntegerSetting(SettingsType.setHttpProxyPort);
            lHttpProxyServer = lHttpProxyServer + ":" + lHttpProxyPort.ToString();
            if (lHttpProxyServer.IndexOf("http") < 0)
            {
                lHttpProxyServer = "http://" + lHttpProxyServer;
            }            
            Address = new Uri(lHttpProxyServer);
            BypassProxyOnLocal = false;
            string lUserName;
            string lPassword;
            NetworkCredential lNetworkCredential;
            string lUserDomain;
            switch (authenticationType)
            {
                case ProxyAuthenticationType.Basic:
                    lUserDomain = string.Empty;
                    lUserName = iVATApplicationSettings.getStringSetting(SettingsType.setHttpProxyUsername);
                    try
                    {
                        // Decrypt throws on text that is not Base64 or was not encrypted with the
                        // same key. The catch then uses the stored value as it is.
                        lPassword = ivatPas.Decrypt(iVATApplicationSettings.getStringSetting(SettingsType.setHttpProxyPassword));
                    }
                    catch
                    {
                        // the stored password is not encrypted
                        lPassword = iVATApplicationSettings.getStringSetting(SettingsType.setHttpProxyPassword);
                    }
                    lUserDomain = iVATApplicationSettings.getStringSetting(SettingsType.setHttpProxyUserDomain);
                    // The two-argument NetworkCredential is used when no domain is configured.
                    if (lUserDomain == string.Empty)
                    {
                        lNetworkCredential = new NetworkCredential(lUserName, lPassword);
                    }
                    else
                    {
                        lNetworkCredential = new NetworkCredential(lUserName, lPassword, lUserDomain);
                    }
                    Credentials = lNetworkCredential;
                    break;
                case ProxyAuthenticationType.NTLM:
                    // Uses the credentials of the current Windows user instead of any stored user
                    // name or password.
                    Credentials = CredentialCache.DefaultCredentials;
                    break;
                // Any other type sets no credentials, so the proxy is used without authentication.
                default:
                    break;
            }
        }
        #endregion
    }
}
