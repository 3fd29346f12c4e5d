/*
 * Runs a caller-supplied download delegate, passing it a proxy chosen from the application
 * settings, and retries once with a Basic-authentication proxy when the server answers that proxy
 * authentication is required.
 */
using System;
using System.Net;
using Galmelia.Core.Update.Enums;

namespace Galmelia.Core.Update
{
    public class Downloader
    {
        #region private member vars
        private DownloadItemDelegate downloadItem;
        #endregion

        #region constructors
        public Downloader()
        {        
        }
        #endregion

        /// <summary>
        /// Returns true whenever it returns at all. A failed retry, a 401, any other HTTP status
        /// and any WebException other than a protocol error reach the caller as exceptions. A null
        /// delegate raises a NullReferenceException.
        /// </summary>
        public bool DownloadItem(DownloadItemDelegate downloadDelegate)
        {
            if (downloadDelegate != null)
            {
                downloadItem = downloadDelegate;
                bool Ok = false;
                iVATWebProxy webProxy = null;
                try
                {
                    // The first attempt uses an NTLM proxy only when ConnectViaProxy is true;
                    // otherwise the delegate receives null.
                    if (iVATApplicationSettings.ConnectViaProxy()) { webProxy = new iVATWebProxy(ProxyAuthenticationType.NTLM); }
                    downloadItem(webProxy);
                    Ok = true;
                }
                #region catches
                catch (WebException ex)
                {
                    if (WebExceptionStatus.ProtocolError == ex.Status) 
                    {
                        HttpWebResponse webResponse = (HttpWebResponse)ex.Response;
                        if (HttpStatusCode.Unauthorized == webResponse.StatusCode) // The server responded Unauthorized HTTPStatus.
                            throw ex;
                        if (HttpStatusCode.ProxyAuthenticationRequired == webResponse.StatusCode)
                        { // The proxy server requires authentication.
                            // The retry runs once and outside any try, so a second failure
                            // propagates to the caller.
                            webProxy = new iVATWebProxy(ProxyAuthenticationType.Basic);
                            downloadItem(webProxy);
                            Ok = true;
                        }
                        else throw ex;
                    }
                    else { throw ex; }
                }
                #endregion
                return Ok;
            }
            else throw new NullReferenceException("Downloader.DownloadItem: A null reference was passed as DownloadItemDelegate");
        }
    }
}
