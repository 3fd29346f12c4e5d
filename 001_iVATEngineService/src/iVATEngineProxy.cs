/*
 * Wraps one COM iVAT engine for a single invoice line. The constructor fixes the engine language,
 * SetInvoice rebuilds the line's input XML as an iVATInvoice document and submits it, and
 * GetXmlResponse then reads the engine's XML answer from that same engine and tidies its
 * mentioning texts. GetOwnVATCode and GetReportingDocument query the same engine instance.
 * Dispose, called directly or from the finalizer, releases the COM object in full, so no call may
 * follow it.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Diagnostics;
using IvatServer;

namespace iVATEngineService
{
    public class iVATEngineProxy : IDisposable
    {
        /// <summary>
        /// The COM engine this proxy owns; Dispose sets it to null only when it is a COM object.
        /// </summary>
        private IComIvatEngine m_engine;
        private bool m_Disposed;
        public iVATEngineProxy(IComIvatEngine ivatEngine)
        {
            m_engine = ivatEngine;

            Int32 outLanguage;
            // Fixed language value passed to the engine; the language the engine reports back in
            // outLanguage is not used.
            Int32 overriddenLanguage = 2;
            m_engine.SetLanguage(overriddenLanguage, out outLanguage);
        }

        public int SetInvoice(XmlDocument iVATEngineInputDocument, int lineNumber)
        {
            Trace.WriteLine("Starting to convert the inputted document to an iVATInvoice document");

            Int32 returnValue;
            // Only the root element's OuterXml is sent, so the string carries no XML declaration.
            string iVATEngineInvoiceXml = ConvertToInvoiceXml(iVATEngineInputDocument, lineNumber).DocumentElement.OuterXml;

            Trace.WriteLine("Submitting the iVATInvoice to the iVAT engine.");
            try
            {
                m_engine.SetXMLInvoice(iVATEngineInvoiceXml, out returnValue);
            }
            catch (COMException ex)
            {
                // On a COM failure the engine's own error message is traced as extra detail, and
                // the original COMException is then rethrown unchanged.
                Trace.WriteLine("COM exception catched: " + Environment.NewLine + ex);
                try
                {
                    string errorMessage;
                    m_engine.GetErrorMessage(out errorMessage);
                    Trace.WriteLine("Engine execution failed with the following error: " + errorMessage);
                }
                catch (Exception localEx)
                {
                    // A failure while reading the error message is only traced, so it cannot hide
                    // the original COM exception.
                    Trace.WriteLine("Failed to retrieve error message from engine: " + localEx.Message);
                }
                throw;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception catched when submitting invoice to the iVAT Engine:\r\n" + ex);
                throw;
            }
            return returnValue; ;
        }

        /// <summary>
        /// Submits raw XML as given, without the conversion, VATRate defaulting or invoice number
        /// suffix that SetInvoice applies.
        /// </summary>
        public int SetXmlInvoice(string xml)
        {
            Int32 returnValue;
            m_engine.SetXMLInvoice(xml, out returnValue);
            return returnValue;
        }

        public XmlDocument GetXmlResponse()
        {
            string resultResponse = String.Empty;
            Int32 result;
            try
            {
                // Engine call failures are traced and rethrown; the integer status in result is
                // not checked.
                m_engine.GetXMLResponse(out resultResponse, out result);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception catched when calling \"GetXMLResponse\" from the engine:\r\n" + ex);
                throw;
            }

            try
            {
                //construct and fill the result
                XmlDocument resultDoc = new XmlDocument();

                resultDoc.LoadXml(resultResponse);

                CleanUpResponseDocument(resultDoc);

                return resultDoc;
            }
            catch
            {
                // Any failure while loading or cleaning the response surfaces as this
                // ApplicationException, without the underlying exception attached.
                throw new ApplicationException("An error has occured when loading the xml response from the engine");
            }
        }

        public string GetOwnVATCode(string callerReferenceId)
        {
            try
            {
                int ownVatCodeId = TranslateCallerReferenceId(callerReferenceId);
                string ownVatCode = null;
                // A negative index means the caller id is not known; the engine is then not called
                // and null is returned.
                if (ownVatCodeId >= 0)
                {
                    m_engine.GetOwnVATCode(ownVatCodeId, out ownVatCode);
                }
                return ownVatCode;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception occured when calling \"GetXMLResponse\" from the engine:\r\n" + e);
                throw;
            }
        }

        private int TranslateCallerReferenceId(string callerReferenceId)
        {
            // Exactly one fixed caller id, compared ignoring case, maps to engine index 0; every
            // other value, including null, gives -1.
            if (String.Compare("SELVERA", callerReferenceId, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 0;
            }
            return -1;
        }

        private void CleanUpResponseDocument(XmlDocument responseDoc)
        {
            // clean up mentioning text nodes - no special characters or new lines etc
            foreach (XmlNode mentioningNode in responseDoc.SelectNodes("/iVATEngineItemResponse/AnalysisResult/Mentioning/Text"))
            {
                // Newlines become spaces and carriage returns are dropped, so "A\r\nB" ends up as
                // "A B".
                mentioningNode.InnerText = Regex.Replace(mentioningNode.InnerText, "\n", " ");
                mentioningNode.InnerText = Regex.Replace(mentioningNode.InnerText, "\r", String.Empty);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (!m_Disposed)
            {
                //Release the iVAT object
                if (Marshal.IsComObject(m_engine))
                {
                    // FinalReleaseComObject drops all runtime references at once, so any other
                    // wrapper of this same engine stops working afterwards.
                    Marshal.FinalReleaseComObject(m_engine);
                    if (m_engine != null)
                    {
                        m_engine = null;
                    }
                }

                m_Disposed = true;
                // Suppressing finalization stops the finalizer from running Dispose a second time.
                GC.SuppressFinalize(this);
            }
        }

        ~iVATEngineProxy()
        {
            Dispose();
        }
        #endregion

        /// <summary>
        /// Calls the engine directly with no tracing or error handling, unlike the other engine
        /// calls here.
        /// </summary>
        public String GetReportingDocument()
        {
            string result;
            m_engine.GetReportingDocument(out result);
            return result;
        }

        /// <summary>
        /// Converts the iVATEngineInputDocument into a iVATInvoice document
        /// which can be submitted to the iVAT Engine.
        /// </summary>
        /// <param name="aDocument"></param>
        /// <param name="lineNumber"></param>
        /// <returns></returns>
        private XmlDocument ConvertToInvoiceXml(XmlDocument aDocument, int lineNumber)
        {
            //initialize input document
            XmlDocument inputDocument = inputDocument = new XmlDocument();

            //create iVATInvoice element
            XmlNode ivatInvoiceElement = inputDocument.CreateElement("iVATInvoice");
            // The new iVATInvoice element becomes the root; the input's own root element is not
            // copied, only its children.
            inputDocument.AppendChild(ivatInvoiceElement);

            //add child nodes of iVATInvoice element from iVATEngine document
            // N.B But NOT theiVATEngineInput element itself
            ivatInvoiceElement.InnerXml = aDocument.DocumentElement.InnerXml;

            //Check if the ivat invoice "Item" element has an VATRate
            // - if not add it and set it to 0
            foreach (XmlNode itemPropertiesNode in inputDocument.SelectNodes("//iVATInvoice/Item/Properties"))
            {
                // Each Item/Properties element that has no VATRate receives one with the value 0.
                if (itemPropertiesNode.SelectSingleNode("./VATRate") == null)
                {
                    XmlNode newVatRateNode = inputDocument.CreateElement("VATRate");
                    newVatRateNode.InnerText = "0";
                    // When there is no Reduction element the reference node is null, and
                    // InsertBefore then appends VATRate as the last child.
                    itemPropertiesNode.InsertBefore(newVatRateNode, itemPropertiesNode.SelectSingleNode("./Reduction"));
                }
            }

            {	//Examine the classification code
                // Only the first Item's classification code is examined, even when several Item
                // elements exist.
                XmlNode classCodeNode = inputDocument.DocumentElement.SelectSingleNode("/iVATInvoice/Item/Properties/ItemClassificationCode");

                if (classCodeNode != null)
                {
                    string classCode = classCodeNode.InnerText;

                    // Truncate any excess description text
                    if (classCode != null && classCode.Length > 3)
                    {
                        // Only the first three characters are kept, so "123 Books" becomes "123"
                        // and parses to 123.
                        classCode = classCode.Substring(0, 3);
                    }

                    int classCodeVal = -1;

                    // A code that does not parse, such as "A12", adds no engine parameters and
                    // leaves any existing ones in place.
                    if (Int32.TryParse(classCode, out classCodeVal))
                    {
                        //check if additional engine parameters needs to be set based on the classification code.
                        AddEngineParametersForItemClassification(Convert.ToInt32(classCode), inputDocument);
                    }
                }
            }

            XmlNode invoiceNumberNode = inputDocument.DocumentElement.SelectSingleNode("/iVATInvoice/InvoiceProperties/InvoiceNumber");

            if (invoiceNumberNode != null)
            {
                invoiceNumberNode.InnerText = invoiceNumberNode.InnerText + "_" + lineNumber;
            }

            return inputDocument;
        }

        /// <summary>
        /// Set engine parameters if rules from the engine says so. This is to extend the specifik rules for the customer
        /// </summary>
        /// <param name="itemClassification">code that determines special cases for the engine</param>
        /// <param name="iVATInvoice">The iVATInvoice document that we are checking for special cases</param>
        private void AddEngineParametersForItemClassification(int itemClassification, XmlDocument iVATInvoice)
        {
            // Only the first Item's Properties element receives the engine parameters.
            XmlNode itemProperties = iVATInvoice.DocumentElement.SelectSingleNode("/iVATInvoice/Item/Properties");

            if (itemProperties == null)
            {
                throw new Exception("iVATEngineProxy - Invalid iVATInvoice document: required Properties element not found");
            }

            //check for the additional properties element
            XmlNode additionalPropertiesRoot = itemProperties.SelectSingleNode("./AdditionalProperties");
            if (additionalPropertiesRoot == null)
            {
                additionalPropertiesRoot = iVATInvoice.CreateElement("AdditionalProperties");
                XmlNode outOfVatNode = itemProperties.SelectSingleNode("./OutOfVAT");
                // AdditionalProperties is placed before OutOfVAT, or appended at the end when
                // OutOfVAT is absent.
                itemProperties.InsertBefore(additionalPropertiesRoot, outOfVatNode);
            }


            //get the additional paramters
            string parameterValue = String.Empty;
            EngineParameterType parameterType = EngineParameterType.engineParameter1;
            // The lookup returns both the value to write and which EngineParameter element should
            // hold it.
            ItemClassification.GetEngineParameterValue(itemClassification, out parameterValue, out parameterType);

            //remove old engine parameters not needed anymore - there needs to be only one engine that could have been set in the request
            for (int i = 0; i < 3; i++)
            {
                // EngineParameter1 through EngineParameter3 are all removed first, so at most one
                // of them remains after this method.
                XmlNode existingParamElement = additionalPropertiesRoot.SelectSingleNode("./EngineParameter" + (i + 1));
                if (existingParamElement != null)
                {
                    existingParamElement.ParentNode.RemoveChild(existingParamElement);
                }
            }

            XmlNode engineParameterNode = null;

            //setup the xmlnodes
            switch (parameterType)
            {
                case EngineParameterType.engineParameter1:
                    engineParameterNode = iVATInvoice.CreateElement("EngineParameter1");
                    break;
                case EngineParameterType.engineParameter2:
                    engineParameterNode = iVATInvoice.CreateElement("EngineParameter2");
                    break;
                case EngineParameterType.engineParameter3:
                    engineParameterNode = iVATInvoice.CreateElement("EngineParameter3");
                    break;
                // A parameter type outside the three known ones adds no node, but the old
                // parameters have already been removed.
                default:
                    break;
            }

            if (engineParameterNode != null)
            {
                engineParameterNode.InnerText = parameterValue;

                //add the node to the xmldocument
                XmlNode precountryNode = additionalPropertiesRoot.SelectSingleNode(".//PropertiesPerCountry[last()]");
                // With no PropertiesPerCountry element the parameter is appended last; otherwise
                // it goes directly after the last PropertiesPerCountry element.
                if (precountryNode == null)
                {
                    additionalPropertiesRoot.AppendChild(engineParameterNode);
                }
                else
                {
                    additionalPropertiesRoot.InsertAfter(engineParameterNode, precountryNode);
                }
            }
        }
    }
}
