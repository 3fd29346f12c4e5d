/*
 * Parses the incoming XML text and lets DocumentsFactory pick the input document, response
 * document and operator from the root element. It then validates, prepares and analyses, in that
 * order, on the same input and response objects. A failure at any stage is written into a response
 * document and returned as text rather than thrown, except in GetDocumentReportStatus.
 * Report-status lookups and storage of processed documents go through EngineWarehouseDatamodule,
 * using the connection string from the service settings; a blank string skips the database.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml;
using Galmelia.Data;
using Galmelia.Diagnostics;
using System.Diagnostics;

namespace iVATEngineService
{
    /// <summary>
    /// The primary web service interface. Handles input and analyzes
    /// for vat value.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class EngineService : WebService
    {

        /// <summary>
        /// Determines the type of input (Item list or health check)
        /// Preprocesses and validates input and if it is a valid item list, it is then analysed for vat.
        /// </summary>
        /// <param name="document">Instance of iVATEngineInputDocument or health check file.</param>
        /// <returns>The output of the engine.</returns>
        [WebMethod]
        [SoapLogger]
        public string AnalyseDocument(string document)
        {
            try
            {
                HttpContext.Current.Trace.Write("iVATEngineService AnalyseDocument method call");
                XmlDocument inputDocument = new XmlDocument();

                try
                {
                    // With no resolver, external DTDs or entities referenced by the input are not
                    // fetched while loading.
                    inputDocument.XmlResolver = null;
                    // A bare ampersand is escaped; one that already starts an entity or character
                    // reference is left as it is, so "&amp;" in the input still reads "&".
                    document = System.Text.RegularExpressions.Regex.Replace(document, "&(?![A-Za-z_][\\w.-]*;|#[0-9]+;|#x[0-9A-Fa-f]+;)", "&amp;");
                    inputDocument.LoadXml(document);

                }
                catch (Exception e)
                {
                    // The root element is not known yet when loading fails, so the error always
                    // uses the item-analysis response format, even for a health-check request.
                    iVATEngineResponseDocument errorResponse = new iVATEngineResponseDocument();
                    errorResponse.AddEngineException("Failed to load xml document: invalid xml.\r\n" + e.ToString());

                    return errorResponse.ToString();
                }
                
                DocumentsFactory documentsFactory = new DocumentsFactory(inputDocument);

                // Both factory calls return null when the root is neither iVATEngineInput nor
                // EngineServiceHealthCheckFile, which the check below catches.
                IInputDocument inputdoc = documentsFactory.CreateInputDocument();
                IResponseDocument result = documentsFactory.CreateResponseDocument();

                if (inputdoc == null || result == null)
                {
                    String errorMessage = "Could not determine input document type for the inputted xml";
                    HttpContext.Current.Trace.Write(errorMessage);

                    iVATEngineResponseDocument errorResponse = new iVATEngineResponseDocument();
                    errorResponse.AddEngineException(errorMessage);

                    return errorResponse.ToString();
                }
                else
                {
                    try
                    {
                        // A failed validation returns before Prepare, so the preprocessors never
                        // change an invalid document; a health-check document always passes.
                        if (!inputdoc.Validate())
                        {
                            // The error is added to the response object matching the input type,
                            // so it comes back in that type's format.
                            result.AddEngineException(inputdoc.GetValidationErrorMessage());

                            return result.ToString();
                        }

                        // Prepare changes the loaded XmlDocument in place, so the operator below
                        // analyses the preprocessed item codes, not the original input.
                        inputdoc.Prepare();
                    }
                    catch (Exception exception)
                    {
                        HttpContext.Current.Trace.Write("iVATEngineService - PreProcess document: Exception occurred.\r\n" + exception.ToString());
                        result.AddEngineException("An exception was thrown while preprocessing the document: " + exception.ToString());

                        return result.ToString();
                    }

                    String returnValue = String.Empty;

                    try
                    {
                        // The using block disposes the operator even when AnalyseDocument throws;
                        // the catch below then adds the exception to the same result, which may
                        // already hold partial output.
                        using (IInputDocumentOperator operation = documentsFactory.CreateInputDocumentOperator())
                        {
                            operation.AnalyseDocument(inputdoc, result);
                        }

                        // The text is taken once and used for both the return value and the stored
                        // row, so the two always match.
                        returnValue = result.ToString();
                        // Stores the input text with the bare ampersands escaped above, not
                        // the preprocessed document; only successful analyses are stored, and
                        // storage failures are swallowed inside.
                        StoreDocumentData(System.DateTime.Now, document, returnValue);
                    }
                    catch (Exception ex)
                    {
                        HttpContext.Current.Trace.Write("iVATEngineService - AnalyseDocument (1): Exception occurred.\r\n" + ex.ToString());
                        result.AddEngineException("An exception was thrown in the \"AnalysisDocument\" method: " + ex.ToString());
                        returnValue = result.ToString();
                    }

                    // Only reached after a successful analysis or a handled analysis exception;
                    // earlier failures return above.
                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Trace.Write("iVATEngineService - AnalyseDocument: Unhandled exception occurred (1).\r\n" + ex.ToString());
                // This last-resort reply is plain text, not an XML response document, so callers
                // parsing the reply as XML will fail here.
                return "An exception occured when returning the results from the \"AnalysisDocument\" method: " + ex.ToString();
            }
        }

        /// <summary>
        ///  Gets the report status of a document: 1 if its file name is registered,
        ///  2 if it is found in the error log, otherwise 0
        /// </summary>
        /// <param name="documentReference">Filename without extension, eg. sv1234567890</param>
        [WebMethod]
        [SoapLogger]
        public int GetDocumentReportStatus(string documentReference)
        {
            try
            {
                string connectionString = iVATEngineServiceSettings.GetEngineWarehouseConnectionString();
                if (!string.IsNullOrWhiteSpace(connectionString))
                {
                    EngineWarehouseDatamodule engineWarehouseDatamodule = new EngineWarehouseDatamodule(connectionString);
                    // "sv1234567890" becomes "sv1234567890.xml"; the error-log lookup matches any
                    // document name ending in that text.
                    documentReference += ".xml";

                    // The register is checked first, so a file present in both tables reports 1.
                    if (engineWarehouseDatamodule.IsFileNameRegistered(documentReference))
                    {
                        return 1;

                    }
                    else if (engineWarehouseDatamodule.IsFileNameInErrorLog(documentReference))
                    {
                        return 2;
                    }
                }
                // Also returned when no connection string is configured, without querying the
                // database.
                return 0;
            }
            catch (Exception e)
            {
                Trace.WriteLine("iVATEngine service - IsDocumentReportedSuccesfully: " + e.ToString());
                // Unlike the other web methods, this one rethrows, so the caller gets a SOAP fault
                // instead of a status value.
                throw new ApplicationException("An unhandled exception occured while executing the 'IsDocumentReportedSuccesfully' method: " + e.ToString());
            }
        }

        /// <summary>
        /// Checks if the service is online.
        /// </summary>
        /// <returns>Returns the health check response with the engine version, 
        /// or an exception string.</returns>
        [WebMethod]
        [SoapLogger]
        public string HealthCheck()
        {
            try
            {
                HttpContext.Current.Trace.Write("iVATEngineService - HealthCheck: method call");
                iVATEngineHealthCheckResponseDocument healthCheckResponse = new iVATEngineHealthCheckResponseDocument();
                try
                {
                    // A failure here is recorded inside the response rather than thrown, so the
                    // health check still returns an XML document.
                    healthCheckResponse.GetEngineVersion();
                }
                catch (Exception ex)
                {
                    healthCheckResponse.AddEngineException("iVATEngine service - HealthCheck: " + ex.ToString());
                    HttpContext.Current.Trace.Write("iVATEngine service - HealthCheck: " + ex.ToString());
                }
                
                // Gives the exception document when one was added above, otherwise the normal
                // health-check response.
                return healthCheckResponse.ToString();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Trace.Write("iVATEngineService - HealthCheck: Unhandled exception occurred (1)" + ex.ToString());
                return "An exception occured when returning the results from the \"HealthCheck\" method: " + ex.ToString();
            }
        }

        /// <summary>
        /// The date comes from DateTime.Now at the call site, so rows carry the server's local
        /// time.
        /// </summary>
        private void StoreDocumentData(DateTime DateProcessed, string inputxml, string outputxml)
        {
            try
            {
                string connectionString = iVATEngineServiceSettings.GetEngineWarehouseConnectionString();
                // An empty connection string turns storage off; the analysis result is returned
                // either way.
                if (!string.IsNullOrEmpty(connectionString))
                {
                    EngineWarehouseDatamodule dbAccess = new EngineWarehouseDatamodule(connectionString);

                    dbAccess.StoreProcessedXMLFile(DateProcessed, inputxml, outputxml);
                }
            }
            catch (Exception ex)
            {
                // Storage errors are only traced, so a database outage never changes what
                // AnalyseDocument returns.
                Trace.WriteLine("Error storing input & output file in database: " + ex.ToString());
            }
        }

        /// <summary>
        /// Not marked as a WebMethod, so it is not offered through the SOAP interface; it deletes
        /// every row of EngineTransactionLog.
        /// </summary>
        public void ClearLogTable()
        {
            try
            {
                string connectionString = iVATEngineServiceSettings.GetEngineWarehouseConnectionString();
                if (!string.IsNullOrEmpty(connectionString))
                {
                    EngineWarehouseDatamodule dbAccess = new EngineWarehouseDatamodule(connectionString);

                    dbAccess.ClearEngineServiceHistory();
                }
            }
            catch (Exception ex)
            {
                // Errors are traced and not passed on, so a caller cannot tell whether the table
                // was cleared.
                Trace.WriteLine("Error clearing the database table: " + ex.ToString());
            }
        }
    }
}
