using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using IvatServer;
using Galmelia;
using iVATEngineService;

namespace iVATEngineService
{
    /// <summary>
    /// This is the real implementation of the document operator
    /// </summary>
    public class iVATEngineInputDocumentOperator : IInputDocumentOperator, IDisposable
    {
        private IComIvatEngineFactory m_EngineFactory;
        private string m_InboxFolderPath;
        private bool m_Disposed;

        //to store the engine responses in (for each single item invoice)
        private SortedDictionary<int, iVATEngineResponseItem> m_EngineResponseItems;

        /// <summary>
        /// One factory per operator; engines are created from it per line.
        /// </summary>
        public iVATEngineInputDocumentOperator()
        {
            m_InboxFolderPath = String.Empty;
            this.m_EngineFactory = new ComIvatEngineFactoryClass();
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~iVATEngineInputDocumentOperator()
        {
            Dispose();
        }

        /// <summary>
        /// releases the iVAT engine factory
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated calls no-ops, including the call from the finalizer.
            lock (this)
            {
                if (!m_Disposed)
                {
                    if (m_EngineFactory != null && System.Runtime.InteropServices.Marshal.IsComObject(m_EngineFactory))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_EngineFactory);
                    m_EngineFactory = null;
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void AnalyseDocument(IInputDocument inputDocument, IResponseDocument responseDocument)
        {
            // An argument of another type becomes null here. A null response document throws, and
            // a null input document ends in the catch-all.
            StartDocumentAnalysis(inputDocument as iVATEngineInputDocument, responseDocument as iVATEngineResponseDocument);
        }

        /// <summary>
        /// starts the execution of the document and adds the iVAT Engine results to the response document
        /// </summary>
        private void StartDocumentAnalysis(iVATEngineInputDocument inputDocument, iVATEngineResponseDocument engineResponseDocument)
        {
            if (engineResponseDocument == null)
            {
                // This is thrown before the try, so it reaches the caller instead of becoming an
                // engine exception.
                throw new ArgumentNullException("A null reference was passed in for the \"engineResponse parameter\"");
            }
            try
            {
                if (iVATEngineServiceSettings.ValidateIncomingDocuments())
                {
                    Trace.WriteLine("Start validating incoming document");
                    if (!inputDocument.ValidateAgainstXmlSchema())
                    {
                        engineResponseDocument.AddEngineException("Document did not validate against the \"iVATEngineInput\" schema");
                        return;
                    }
                }

                Trace.WriteLine("Start decomposing iVATEngineInput document");
                List<iVATEngineInputDocument> lineItemInputDocuments = inputDocument.DecomposeIntoSingleItemLineDocuments();
                // An empty decomposition gives only an engine exception and no response items.
                if (lineItemInputDocuments.Count <= 0)
                {
                    engineResponseDocument.AddEngineException("No data found in document");
                    return;
                }

                string iVATEngineInputOwnReference = inputDocument.OwnReference;
                // The invoice number is read once from the whole document and reused for every
                // line.
                string invoiceNumber = inputDocument.GetFieldValue(iVATEngineInputDocumentFieldType.invoiceNumber).FieldValue;

                // The dictionary is an instance field and is replaced on every call, so an
                // instance handles one analysis at a time.
                m_EngineResponseItems = new SortedDictionary<int, iVATEngineResponseItem>();

                //execute iVAT Engine on all invoice line items
                for (int i = 0; i < lineItemInputDocuments.Count; i++)
                {
                    ExecuteAnalysisInEngineProxy(inputDocument, lineItemInputDocuments[i], i, iVATEngineInputOwnReference, invoiceNumber);
                }

                // This relies on every line adding exactly one entry keyed 0..n-1, which the
                // success, mismatch and catch paths all do. That lets the items be read back in
                // line order.
                for (int i = 0; i < m_EngineResponseItems.Count; i++)
                {
                    engineResponseDocument.EngineResponseItems.Add(m_EngineResponseItems[i]);
                }
            }
            catch
            {
                // Any failure outside the per-line handling, such as in validation or
                // decomposition, becomes this single message. Items already copied to the response
                // stay there.
                engineResponseDocument.AddEngineException("Could not process your request: internal error. ");
            }
        }

        /// <summary>
        /// executes the analysis returning the EngineResponseItem
        /// </summary>
        private void ExecuteAnalysisInEngineProxy(iVATEngineInputDocument inputDocument, iVATEngineInputDocument inputItemLineDocument, int lineNumber, string ownReference, string invoiceNumber)
        {
            int count_lineNr = lineNumber;
            lineNumber++;
            XmlDocument engineResponseDocument = null;
            string userReferenceFirstChoice = null;
            string userReferenceSecondChoice = null;

            try
            {
                /*The user reference should be the ownReferenceNumber of the InvoiceItem.
                If not found the ownReferenceNumber of the iVATEngineInput document with the line number appended*/

                // Try to get the InvoiceItem.Ownreference for this lineNumber (1 == InvoiceItem)
                userReferenceFirstChoice = inputItemLineDocument.OwnItemReference(1);
                userReferenceSecondChoice = userReferenceFirstChoice;

                if ((userReferenceFirstChoice == null) && (ownReference != null))
                {
                    userReferenceFirstChoice = ownReference + "_(" + lineNumber + ")";
                    userReferenceSecondChoice = ownReference;
                }

                iVATEngineProxy iVATEngineProxy;
                try
                {
                    ComIvatEngine iVATEngine;
                    m_EngineFactory.CreateIvatEngine(out iVATEngine);

                    // wrap in proxy
                    iVATEngineProxy = new iVATEngineProxy(iVATEngine);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Failed to create iVATEngineProxy \r\n" + ex.ToString());
                    throw;
                }

                //and add a rating response item when successfully executed
                string callerOwnVatCode = null;
                // Each line gets its own engine from the factory, and disposing the proxy releases
                // it before the next line.
                using (iVATEngineProxy)
                {
                    //the object will be disposed after execution, which will release the underlying Com object
                    Trace.WriteLine("Submitting input document to the iVAT engine. User's reference: '" + userReferenceFirstChoice + "'");
                    iVATEngineProxy.SetInvoice(inputItemLineDocument.Document, lineNumber);
                    Trace.WriteLine("Getting response from the iVAT engine");
                    engineResponseDocument = iVATEngineProxy.GetXmlResponse();

                    // check if a callerReferenceId was passed in the request and get the callers own vat code from
                    // ivat engine if possible
                    if (!inputDocument.GetFieldValue(iVATEngineInputDocumentFieldType.callerReferenceId).IsNull)
                    {
                        string callerReferenceId = inputDocument.GetFieldValue(iVATEngineInputDocumentFieldType.callerReferenceId).FieldValue;
                        // This must stay inside the using block because it needs the live engine.
                        callerOwnVatCode = iVATEngineProxy.GetOwnVATCode(callerReferenceId);
                    }
                }

                EngineItemAnalysisResponse itemResponse = new EngineItemAnalysisResponse(engineResponseDocument.InnerXml);

                UserSubmittedValuesComparer comparer = new UserSubmittedValuesComparer();
                ValuesComparerResult comparerResult = comparer.CheckForMismatches(inputItemLineDocument, engineResponseDocument);
                // A mismatch returns before the reporting step, so no reporting document is
                // written for that line.
                if (comparerResult.ResultType == ValuesComparerResultType.checkedAndNotEqual)
                {
                    Trace.WriteLine("Mismatches found between the submitted user data and the engine calculated values");
                    iVATEngineResponseItem responseItem = new iVATEngineResponseItem(userReferenceSecondChoice, invoiceNumber, lineNumber);
                    responseItem.AddEngineException(comparerResult.Message);

                    // one of the checked elements from input document is not equal with the value from the iVAT Engine
                    // add the mismatch as the response for this line
                    m_EngineResponseItems.Add(count_lineNr, responseItem);
                    return;
                }

                if (itemResponse.ResponseType == EngineItemAnalysisResultType.AnalysisResult)
                {
                    Trace.WriteLine("AnalysisResult found");
                    // Only analysis results are saved for reporting. Other response types are
                    // returned without a file.
                    if (inputDocument.SendToReporting)
                    {
                        // save the reporting document to a location so it will be picked up by the
                        // ivat reporting service.
                        string savedDocumentName = SaveReportingDocumentToInbox(itemResponse.GetReportingDocument(), userReferenceFirstChoice, lineNumber, inputDocument.ReportingDateToUse);
                        itemResponse.AddReportedWithReference(savedDocumentName);
                    }
                }

                iVATEngineResponseItem responseObject = new iVATEngineResponseItem(userReferenceSecondChoice, invoiceNumber, lineNumber);
                responseObject.EngineItemResponseDocument = itemResponse;
                responseObject.OwnVatCode = callerOwnVatCode;
                responseObject.IncludeReportingDocument = inputDocument.IncludeReportingIndicationInResponse;
                m_EngineResponseItems.Add(count_lineNr, responseObject);
                Trace.WriteLine("Response added to Result");
            }
            catch (Exception ex)
            {
                // A failed line still adds an entry under its index, so the ordered read-back
                // finds every key. The reference here is null if the failure came before it was
                // assigned.
                iVATEngineResponseItem responseObject = new iVATEngineResponseItem(userReferenceSecondChoice, invoiceNumber, lineNumber);
                responseObject.AddEngineException("An exception occured while processing this line. \r\n" + ex.ToString());
                m_EngineResponseItems.Add(count_lineNr, responseObject);
            }
        }

        /// <summary>
        /// Saves the reporting document to the inbox folder where
        /// a reporting notification will be created.
        /// </summary>
        /// <returns>the name of the saved file without extension</returns>
        private string SaveReportingDocumentToInbox(string reportingDocumentXml, string userReference, int lineNumber, string ReportingDateToUse)
        {
            //get the inbox folder path
            if (String.IsNullOrEmpty(m_InboxFolderPath))
            {
                // The setting is read on first use and cached for later lines.
                m_InboxFolderPath = iVATEngineServiceSettings.ReportingCheckInbox();
            }

            if (!Directory.Exists(m_InboxFolderPath))
            {
                // This throws into the per-line catch, so the line is answered with an exception.
                throw new DirectoryNotFoundException("Could not find inbox folder");
            }

            XmlDocument reportingDocument = new XmlDocument();
            reportingDocument.LoadXml(reportingDocumentXml);

            //add xmldeclaration
            XmlNode firstChild = reportingDocument.SelectSingleNode("/ReportingDocument");

            // The declaration is added only when the root is ReportingDocument.
            if (firstChild != null)
            {
                XmlDeclaration xd = reportingDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
                reportingDocument.InsertBefore(xd, firstChild);
            }

            // The date is overridden only when a value is given and the element exists.
            if (!String.IsNullOrEmpty(ReportingDateToUse))
            {
                XmlNode transactionDate = reportingDocument.SelectSingleNode("/ReportingDocument/TransactionDate");
                if (transactionDate != null)
                {
                    transactionDate.InnerText = ReportingDateToUse;
                }
            }

            //create filename
            string filename = CreateFileName(m_InboxFolderPath, reportingDocument, userReference, lineNumber);

            string filePath = Path.Combine(m_InboxFolderPath, filename) + ".xml";

            // The user reference becomes part of the name, so any name that resolves outside the
            // inbox is rejected.
            if (!IsInsideFolder(m_InboxFolderPath, filePath))
            {
                throw new ArgumentException("The file name does not resolve to a location inside the inbox folder: " + filename);
            }

            // An existing file is never overwritten. A name clash makes this line fail instead.
            if (File.Exists(filePath))
            {
                throw new Exception("The file already exists: " + filePath);
            }
            else
            {
                //save the document to the inbox folder
                reportingDocument.Save(filePath);
            }
            return filename;
        }

        /// <summary>
        /// Checks whether the given file path resolves to a location inside the given folder.
        /// </summary>
        private static bool IsInsideFolder(string folderPath, string filePath)
        {
            string fullFolder = Path.GetFullPath(folderPath);
            // The trailing separator stops "C:\inbox" from matching "C:\inbox2\file.xml".
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullFolder += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(filePath).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates the file name for the reporting document to save.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="reportingDocument"></param>
        /// <param name="userReference"></param>
        /// <param name="lineNumber"></param>
        /// <returns></returns>
        private string CreateFileName(string filePath, XmlDocument reportingDocument, string userReference, int lineNumber)
        {
            string filename = String.Empty; // must have as it may not be set in all code paths 

            bool appendDateTimeString = false;
            bool appendLineNumber = false;
            // A blank or whitespace-only reference counts as missing.
            if (userReference != null && userReference.Trim() != String.Empty)
            {
                filename = userReference;

                // test if there is already a file with that name
                // if so then append date time to ensure name is unique
                if (File.Exists(Path.Combine(filePath, userReference) + ".xml"))
                {
                    filename += "_";
                    appendDateTimeString = true;
                }
            }
            else
            {
                // With no reference, the name is the invoice number plus "_", the time stamp and
                // "_(n)". If there is no invoice number, it is only the stamp and "_(n)".
                appendDateTimeString = true;
                appendLineNumber = true;

                if (reportingDocument.DocumentElement.SelectSingleNode("/ReportingDocument/InvoiceProperties/InvoiceNumber") != null)
                {
                    filename = reportingDocument.DocumentElement.SelectSingleNode("/ReportingDocument/InvoiceProperties/InvoiceNumber").InnerText;
                }
                if (filename != String.Empty)
                {
                    // invoiceNumber has a value
                    filename += "_";
                }
            }

            // if the filename is possibly not unique append date and time and if single line invoice the line number
            if (appendDateTimeString)
            {
                filename += DateTime.Now.ToString("yyyyMMdd_HHmmssfff");
            }

            if (appendLineNumber)
            {
                filename += "_(" + lineNumber + ")";
            }

            return filename;
        }
    }
}
