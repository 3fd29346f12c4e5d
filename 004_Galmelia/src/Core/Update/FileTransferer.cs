/*
 * Downloads a file through a WebRequest into a MemoryStream, optionally writing it out to a local
 * file, and raises onProgress with a percentage as bytes arrive. Both DownloadFile overloads go
 * through StartDownloadFile. It sends the request, through a proxy when the settings ask for one,
 * retries once with Basic proxy authentication on a 407 response, and turns failures into a false
 * result plus errorMsg. executeDownload runs the read loop and shares fTotalFileSize and
 * fFileSizeDownloaded with setProgress; both are reset at the start of each download.
 */
using System;
using System.Net;
using System.IO;

namespace Galmelia.Core.Update
{
    public class FileTransferer
    {
        /// <summary>
        /// Taken from the Content-Length header. A value of 0 means the size is unknown, and
        /// progress is then not reported.
        /// </summary>
        private int fTotalFileSize;
        private int fFileSizeDownloaded;

        public FileTransferer()
        {

        }

        public event Progress onProgress;

        /// <summary>
        /// Adds the chunk size to the running total and reports it as a whole percentage. For
        /// example, 999 bytes of a 2000-byte file gives 999*100/2000 = 49. The long cast keeps the
        /// multiplication from overflowing once more than about 21 million bytes have arrived.
        /// </summary>
        private void setProgress(int progressValue)
        {
            if (onProgress != null && fTotalFileSize > 0)
            {
                fFileSizeDownloaded = fFileSizeDownloaded + progressValue;
                int z = (int)(((long)fFileSizeDownloaded * 100) / fTotalFileSize);
                // Capped in case more bytes arrive than the header announced.
                if (z > 100) { z = 100; }
                onProgress(z);
            }
        }

        /// <summary>
        /// Downloads serverFilePath into memory, then writes it to fileName, creating or
        /// overwriting that file. It returns false with errorMsg set when either the download or
        /// the file write fails.
        /// </summary>
        public bool DownloadFile(string fileName, string serverFilePath, ref string errorMsg)
        {
            bool downloadResult = false;
            try
            {
                // Stap 1 : Download bestand
                MemoryStream sourceMemoryStream = new MemoryStream();
                try
                {
                    // On failure, StartDownloadFile has already filled errorMsg. The early return
                    // still runs the finally block that closes the memory stream.
                    if (StartDownloadFile(ref sourceMemoryStream, serverFilePath, ref errorMsg))
                    {
                        // The write loop below never calls setProgress, so this reset only clears
                        // the count left from the download.
                        fFileSizeDownloaded = 0;

                        // Stap 2 : Bestand wegschrijven
                        using (System.IO.FileStream fs = new System.IO.FileStream(fileName, FileMode.Create))
                        {
                            int bytesRead = 0;
                            byte[] buffer = new byte[999];

                            // The download left the position at the end of the stream, so it is
                            // rewound before being copied out.
                            sourceMemoryStream.Position = 0;

                            // Read a chunk of bytes from memory stream then write them to file stream
                            do
                            {
                                bytesRead = sourceMemoryStream.Read(buffer, 0, buffer.Length);
                                fs.Write(buffer, 0, bytesRead);
                            } while (bytesRead != 0);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                finally
                {
                    sourceMemoryStream.Close();
                }
                downloadResult = true;
            }
            catch (Exception e)
            {
                errorMsg = "FileTransferer - DownloadFile(SaveToFile) : " + e.Message;
                downloadResult = false;
            }
            return downloadResult;

        }


        /// <summary>
        /// Downloads into a stream supplied by the caller, which keeps ownership of it. A null
        /// stream returns false without touching errorMsg.
        /// </summary>
        public bool DownloadFile(System.IO.MemoryStream aMemStream, string serverFilePath, ref string errorMsg)
        {
            bool downloadResult = false;
            try
            {
                if (aMemStream != null)
                {
                    downloadResult = StartDownloadFile(ref aMemStream, serverFilePath, ref errorMsg);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                errorMsg = "FileTransferer - DownloadFile(SaveToStream) : " + e.Message;
                downloadResult = false;
            }
            return downloadResult;
        }

        /// <summary>
        /// Makes the request and fills memStream, returning true on success. Every failure is
        /// caught here and reported through errorMsg, so callers only see a false result. A null
        /// stream returns false with errorMsg unchanged.
        /// </summary>
        private bool StartDownloadFile(ref MemoryStream memStream, string fromFilePath, ref string errorMsg)
        {
            bool downloadResult = false;

            if (memStream != null)
            {
                try
                {
                    try
                    {
                        WebRequest aWebrequest = WebRequest.Create(fromFilePath);
                        // When a proxy is configured, the first attempt authenticates to it with
                        // NTLM.
                        if (iVATApplicationSettings.ConnectViaProxy())
                        {
                            iVATWebProxy proxy = new iVATWebProxy(Galmelia.Core.Update.Enums.ProxyAuthenticationType.NTLM);
                            aWebrequest.Proxy = proxy;
                        }
                        executeDownload(ref memStream, aWebrequest, fromFilePath);
                        downloadResult = true;
                    }
                    catch (WebException we)
                    {
                        // The inner handler is only for the proxy retry; every other WebException,
                        // including a 401 response, is rethrown to the outer handlers, which build
                        // the error message.
                        if (WebExceptionStatus.ProtocolError == we.Status)
                        {
                            HttpWebResponse response = (HttpWebResponse)we.Response;

                            if (HttpStatusCode.Unauthorized == response.StatusCode)
                            {
                                throw we;
                            }
                            else if (HttpStatusCode.ProxyAuthenticationRequired == response.StatusCode)
                            {

                                // A 407 response triggers one retry on a fresh request with a
                                // Basic-authentication proxy, even if the first attempt used no
                                // proxy. An exception from this retry is caught by the outer
                                // handlers.
                                WebRequest aWebrequest = WebRequest.Create(fromFilePath);
                                iVATWebProxy proxy = new iVATWebProxy(Galmelia.Core.Update.Enums.ProxyAuthenticationType.Basic);
                                aWebrequest.Proxy = proxy;
                                executeDownload(ref memStream, aWebrequest, fromFilePath);
                                downloadResult = true;
                            }
                            else
                            {
                                downloadResult = false;
                                throw we;
                            }
                        }
                        else
                        {
                            downloadResult = false;
                            throw we;
                        }
                    }
                }
                catch (WebException e1)
                {
                    if (WebExceptionStatus.ProtocolError == e1.Status)
                    {
                        HttpWebResponse response = (HttpWebResponse)e1.Response;
                        // A 404 response gets its own message naming the requested path.
                        if (HttpStatusCode.NotFound == response.StatusCode)
                        {
                            errorMsg = "FileTransferer - StartDownloadFile : File not found: " + fromFilePath;
                            downloadResult = false;
                        }
                        else
                        {
                            errorMsg = "FileTransferer - StartDownloadFile : " + e1.Message;
                            downloadResult = false;
                        }
                    }
                    else
                    {
                        // Errors that are not HTTP protocol errors, such as timeouts or name
                        // resolution failures, include the WebExceptionStatus in the message.
                        errorMsg = "FileTransferer - StartDownloadFile : " + e1.Status.ToString() + " - " + e1.Message;
                        downloadResult = false;
                    }
                }
                catch (Exception e2)
                {
                    errorMsg = "FileTransferer - StartDownloadFile : " + e2.Message;
                    downloadResult = false;
                }
            }
            return downloadResult;
        }

        /// <summary>
        /// Sends the request and copies the response body into memStream in chunks, updating
        /// progress after each chunk.
        /// </summary>
        private void executeDownload(ref MemoryStream memStream, WebRequest aWebrequest, string fromFilePath)
        {
            // GetResponse sends the request to the server and returns the HTTP-headers and the webpage
            System.IO.Stream sourceFile = null;
            int bytesRead = 0;
            byte[] buffer = new byte[999];
            // Timeout is in milliseconds, so this is ten seconds.
            aWebrequest.Timeout = 10000;
            sourceFile = aWebrequest.GetResponse().GetResponseStream();
            string totalFileSize = aWebrequest.GetResponse().Headers.Get("Content-Length");
            fTotalFileSize = 0;
            // When the header is missing or empty, fTotalFileSize stays 0 and setProgress reports
            // nothing.
            if (totalFileSize != null && totalFileSize.Length > 0)
            {
                int progressvalue = Convert.ToInt32(totalFileSize);
                fTotalFileSize = progressvalue;
            }

            fFileSizeDownloaded = 0;
            do
            {
                bytesRead = sourceFile.Read(buffer, 0, buffer.Length);
                memStream.Write(buffer, 0, bytesRead);
                // The last pass reads 0 bytes, so it writes nothing and adds nothing to the
                // progress total.
                setProgress(bytesRead);
            } while (bytesRead != 0);
            
            sourceFile.Close();
        }

    }
}
