/*
 * Wraps one engine input XML document and answers typed queries about it through fixed XPath paths
 * under the iVATEngineInput root. The three-argument constructor supplies the validators and
 * pre-processors that Prepare and Validate use. Prepare splits long item classification codes into
 * separate elements and then runs each pre-processor on the document. Validate stops at the first
 * failing validator and keeps that validator's message. DecomposeIntoSingleItemLineDocuments
 * copies the document once per Item into new wrappers that have no validators or pre-processors,
 * and ValidateAgainstXmlSchema checks the document against iVATEngineInput.xsd in the configured
 * schema folder.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Diagnostics;

namespace iVATEngineService
{
    /// <summary>
    /// iVATEngineInputDocumentField
    /// </summary>
    public struct iVATEngineInputDocumentField
    {
        public iVATEngineInputDocumentFieldType FieldType;
        /// <summary>
        /// IsNull is true only when the requested element is absent, and FieldValue is then null.
        /// An element that is present but empty gives IsNull false with an empty FieldValue.
        /// </summary>
        public bool IsNull;
        public string FieldValue;

        public iVATEngineInputDocumentField(iVATEngineInputDocumentFieldType fieldType, bool isNull, string fieldValue)
        {
            this.FieldType = fieldType;
            this.IsNull = isNull;
            this.FieldValue = fieldValue;
        }
    }

    /// <summary>
    /// iVATEngineInputDocument
    /// </summary>
    public class iVATEngineInputDocument : IInputDocument
    {
        /// <summary>
        /// Every query reads this document directly, and Prepare and the pre-processors edit it in
        /// place, so later queries see their changes.
        /// </summary>
        XmlDocument m_Document;
      
        /// <summary>
        /// iVATEngineInputDocument
        /// </summary>
        /// <param name="document"></param>
        public iVATEngineInputDocument(XmlDocument document)
        {
            // Only the constructor rejects null; the Document setter accepts it, after which
            // queries that read DocumentElement outside a try block throw NullReferenceException.
            if(document == null)
            {
                throw new ArgumentNullException("A null reference was passed for the xml document");
            }
            m_Document = document;
        }

        /// <summary>
        /// iVATEngineInputDocument
        /// </summary>
        /// <param name="document"></param>
        /// <param name="engineInputValidators"></param>
        /// <param name="engineInputPreProcessors"></param>
        public iVATEngineInputDocument(XmlDocument document, IEngineInputValidator[] engineInputValidators, IEngineInputPreProcessor[] engineInputPreProcessors)
            : this(document)
        {
            // Neither array is checked for null. With the single-argument constructor both stay
            // null, and Prepare and Validate then throw NullReferenceException when they read
            // Length.
            m_EngineInputValidators = engineInputValidators;
            m_PreProcessors = engineInputPreProcessors;
        }

        /// <summary>
        /// Document
        /// </summary>
        public XmlDocument Document
        {
            get { return m_Document; }
            set { m_Document = value; }
        }

        /// <summary>
        /// GetFieldValue
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public iVATEngineInputDocumentField GetFieldValue(iVATEngineInputDocumentFieldType fieldType)
        {
            XmlNode fieldNode;

            switch (fieldType)
            {
                case iVATEngineInputDocumentFieldType.documentType:
                    // Paths start with "/", so they are evaluated from the document root whatever
                    // node SelectSingleNode is called on, and only the first match is read.
                    fieldNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/InvoiceProperties/DocumentType");
                    break;
                case iVATEngineInputDocumentFieldType.invoiceNumber:
                    fieldNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/InvoiceProperties/InvoiceNumber");
                    break;
                case iVATEngineInputDocumentFieldType.callerReferenceId:
                    fieldNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/CallerReferenceID");
                    break;
                default:
                    // Only documentType, invoiceNumber and callerReferenceId are handled; any
                    // other field type throws instead of returning a null field.
                    throw new NotImplementedException("Application logic not yet available for retrieving value of " + fieldType.ToString());
            }
            return CreateInputField(fieldType, fieldNode);
        }

        /// <summary>
        /// GetFieldValue
        /// </summary>
        /// <param name="fieldType"></param>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        public iVATEngineInputDocumentField GetFieldValue(iVATEngineInputDocumentFieldType fieldType, int itemIndex)
        {
            if (fieldType == iVATEngineInputDocumentFieldType.vatRate)
            {
                // XPath positions start at 1, so itemIndex 1 selects the first Item. An index of
                // 0, or one past the last Item, selects nothing and yields a field with IsNull
                // true.
                XmlNode fieldNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/Item[" + itemIndex.ToString() + "]/Properties/VATRate");
                return CreateInputField(fieldType, fieldNode);
            }
            throw new NotImplementedException("Application logic not yet available for retrieving value of " + fieldType.ToString());
        }

        /// <summary>
        /// Both GetFieldValue overloads share this method, so an absent element is reported the
        /// same way for every field type.
        /// </summary>
        private iVATEngineInputDocumentField CreateInputField(iVATEngineInputDocumentFieldType fieldType, XmlNode fieldNode)
        {
            if (fieldNode == null)
            {
                return new iVATEngineInputDocumentField(fieldType, true, null);
            }
            return new iVATEngineInputDocumentField(fieldType, false, fieldNode.InnerText);
        }

        /// <summary>
        /// SendToReporting
        /// </summary>
        public bool SendToReporting
        {
            // Re-reads the document on every access; MustSendToReporting decides how the element's
            // text is read.
            get { return MustSendToReporting(); }
        }

        /// <summary>
        /// ReportingDateToUse
        /// </summary>
        public string ReportingDateToUse
        {
            get { return GetReportingDate(); }
        }

        private string GetReportingDate()
        {
            // A missing ReportingDate element or any exception while reading gives an empty
            // string; the text is returned as found, with no date parsing.
            string reportingDateToUse = String.Empty;

            try
            {
                XmlNode reportingDateNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/ReportingDate");

                if (reportingDateNode != null)
                {
                    reportingDateToUse = reportingDateNode.InnerText;
                }
            }
            catch 
            {
                reportingDateToUse = String.Empty;
            }

            return reportingDateToUse;
        }

        /// <summary>
        /// OwnItemReference
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string OwnItemReference(int index)
        {
            // index is a one-based XPath position, as in GetFieldValue. A missing Item or a
            // missing OwnItemReference returns null, while an empty element returns an empty
            // string.
            XmlNode ownItemReferenceNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/Item[" + index.ToString() + "]/OwnItemReference");

            if (ownItemReferenceNode != null)
            {
                return ownItemReferenceNode.InnerText;
            }
            return (string)null;
        }

        /// <summary>
        /// OwnReference
        /// </summary>
        public string OwnReference
        {
            get
            {
                XmlNode ownReferenceNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/OwnReference");

                if (ownReferenceNode != null)
                {
                    return ownReferenceNode.InnerText;
                }
                return (string)null;
            }
        }

        /// <summary>
        /// IncludeReportingIndicationInResponse
        /// </summary>
        public bool IncludeReportingIndicationInResponse
        {
            get
            {
                XmlNode indicationNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/IncludeReportingIndicationInResponse");

                bool boolResult = false;

                if (indicationNode != null)
                {
                    // TryParse accepts only "true" or "false" in any letter case, with surrounding
                    // whitespace. Any other text, such as "1", leaves boolResult false instead of
                    // throwing.
                    Boolean.TryParse(indicationNode.InnerText, out boolResult);
                }
                return boolResult;
            }
        }

        /// <summary>
        /// ValidateAgainstXmlSchema
        /// </summary>
        /// <returns></returns>
        public bool ValidateAgainstXmlSchema()
        {
            return IsValidEngineInputDocument();    
        }

        /// <summary>
        /// Each DecomposeIntoSingleItemLineDocuments call replaces this list with a new one and
        /// returns it, so a caller holding an earlier result keeps the old list.
        /// </summary>
        List<iVATEngineInputDocument> m_singleItemLineDocuments;

        /// <summary>
        /// DecomposeIntoSingleItemLineDocuments
        /// </summary>
        /// <returns></returns>
        public List<iVATEngineInputDocument> DecomposeIntoSingleItemLineDocuments()
        {
            m_singleItemLineDocuments = new List<iVATEngineInputDocument>();

            // The "//" form counts Item children of an iVATEngineInput element found anywhere in
            // the document.
            int lineCount = m_Document.SelectNodes("//iVATEngineInput/Item").Count;

            if (lineCount <= 0)
            {
                System.Diagnostics.Trace.WriteLine("Decompose finished: no lines found");
                return m_singleItemLineDocuments;
            }
           
            // A single Item needs no splitting, so the wrapper gets a plain copy and m_Document
            // itself is never handed out.
            if (lineCount == 1)
            {
                    XmlDocument tempDoc = CloneDocument(m_Document);

                    m_singleItemLineDocuments.Add(new iVATEngineInputDocument(tempDoc));

                    System.Diagnostics.Trace.WriteLine("Decompose successfully: 1 line found");

                    return m_singleItemLineDocuments;
            }

            // The work happens on a copy, so removing the Item elements below leaves m_Document
            // untouched.
            XmlDocument documentClone = CloneDocument(m_Document);

            XmlNodeList items = documentClone.SelectNodes("//iVATEngineInput/Item");

            //Removing Node Item 
            foreach (XmlNode item in items)
            {
                // After this loop the clone's root keeps every child except the Item elements, and
                // items still holds the detached Item nodes that the next loop reads.
                item.ParentNode.RemoveChild(item);
            }
         
            foreach (XmlNode itemNode in items)
            {
                // Each iteration starts again from the item-free root, so no two line documents
                // share nodes. For example, three Items yield three documents, each holding the
                // shared elements plus one Item, in source order.
                XmlNode clonedDoc = documentClone.DocumentElement.Clone();

                XmlDocument temp = new XmlDocument();
                XmlNode tempEngineInputNode = temp.CreateElement("iVATEngineInput");
                temp.AppendChild(tempEngineInputNode);
                // Only the root's children are copied through InnerXml, so attributes of the
                // source root element are not carried over.
                tempEngineInputNode.InnerXml = clonedDoc.InnerXml;

                XmlNode itemNodeTemp = temp.CreateElement("Item");
                // Likewise only the Item's children are copied, and attributes on the original
                // Item element are not carried into the new one.
                itemNodeTemp.InnerXml = itemNode.InnerXml;

                try
                {
                    XmlNode newNode = temp.SelectSingleNode("/iVATEngineInput/Customer");
                    // The Item goes directly after the Customer element; if there is no Customer,
                    // InsertAfter with a null reference node puts the Item first under the root. A
                    // failure is only traced, and the document is still added without its Item.
                    temp.SelectSingleNode("/iVATEngineInput").InsertAfter(itemNodeTemp, newNode);
                }
                catch
                {
                    Trace.WriteLine("Error inserting Item node into document");
                }

                // The single-argument constructor leaves these documents without validators or
                // pre-processors.
                m_singleItemLineDocuments.Add(new iVATEngineInputDocument(temp));
            }

            Trace.WriteLine("Decompose completed successfully: " + m_singleItemLineDocuments.Count + " lines");

            return m_singleItemLineDocuments;
        }

        private XmlDocument CloneDocument(XmlDocument sourceDocument)
        {
            // Rebuilds the root under the fixed name iVATEngineInput from the source root's inner
            // XML, so the copy shares no nodes with the source but keeps neither the source root's
            // own name nor its attributes.
            XmlNode cloned = sourceDocument.DocumentElement.Clone();
            XmlDocument temp = new XmlDocument();
            XmlNode tempEngineInputNode = temp.CreateElement("iVATEngineInput");
            temp.AppendChild(tempEngineInputNode);
            tempEngineInputNode.InnerXml = cloned.InnerXml;

            return temp;
        }

        private bool m_DocumentValidated;

        private bool IsValidEngineInputDocument()
        {          
          // The flag starts true and only the validation handler clears it, so the result is false
          // as soon as at least one validation event is raised.
          m_DocumentValidated = true;
          string schemaFilePath = Path.Combine(iVATEngineServiceSettings.XMLSchemaFolder(), "iVATEngineInput.xsd");
          if(File.Exists(schemaFilePath))
          {

            m_Document.Schemas.Add(String.Empty, schemaFilePath);
            // Validate reports problems through the handler rather than by throwing. The handler
            // does not tell warnings from errors, so a warning also makes the result false.
            m_Document.Validate(new ValidationEventHandler(XmlDocumentValidationEventHandler));
            return m_DocumentValidated;
          }
          else
          {
            // A missing schema file counts as an invalid document.
            return false;
          }
        }

        private void XmlDocumentValidationEventHandler(object sender, EventArgs args)
        {
          m_DocumentValidated = false;
          return;
        }

        private bool MustSendToReporting()
        {
            bool mustSendToReporting = false;

            try
            {
                if (m_Document.DocumentElement != null)
                {
                    XmlNode sendToSpyNode = m_Document.DocumentElement.SelectSingleNode("/iVATEngineInput/SendToReporting");

                    if (sendToSpyNode != null)
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any case, with
                        // surrounding whitespace. Other text throws FormatException, which the
                        // catch turns into false, matching how
                        // IncludeReportingIndicationInResponse treats unparsable text.
                        mustSendToReporting = System.Convert.ToBoolean(sendToSpyNode.InnerText);
                    }
                }
            }
            catch
            {
                mustSendToReporting = false;
            }

            return mustSendToReporting;
        }

        #region IInputDocument

        IEngineInputPreProcessor[] m_PreProcessors;

        /// <summary>
        /// Prepare
        /// </summary>
        public void Prepare()
        {
            // Codes are split and cut before the pre-processors run, so every pre-processor sees
            // codes of at most three characters plus any VATRateCode and DeductibleVAT elements
            // derived from them.
            CheckExtendeItemClassificationCode(m_Document);

            for (int i = 0; i < m_PreProcessors.Length; i++)
            {
                m_PreProcessors[i].Execute(m_Document);
            }
        }

        /// <summary>
        /// Each ItemClassificationCode longer than three characters has its fourth character moved
        /// into AdditionalProperties/PropertiesPerCountry/VATRateCode. When the fifth and sixth
        /// characters parse as an integer, they are copied into DeductibleVAT, and the code is then
        /// cut to its first three characters. Example: "123A45" gives VATRateCode "A",
        /// DeductibleVAT "45" and code "123"; "123A4" gives only VATRateCode "A", because the
        /// DeductibleVAT step needs at least six characters.
        /// </summary>
        private void CheckExtendeItemClassificationCode(XmlDocument aDocument)
        {
            XmlNodeList itemClassificationCodeNodes = aDocument.SelectNodes("/iVATEngineInput/Item/Properties/ItemClassificationCode");

            foreach (XmlNode itemClassificationNode in itemClassificationCodeNodes)
            {
                if (itemClassificationNode.InnerText.Length > 3)
                {
                    char additionalProperty = itemClassificationNode.InnerText[3];

                    // The paths are relative to the item's Properties, so elements the item already
                    // holds are reused and only missing ones are created.
                    XmlNode additionalPropertiesNode = itemClassificationNode.ParentNode.SelectSingleNode("AdditionalProperties");
                    if (additionalPropertiesNode == null)
                    {
                        additionalPropertiesNode = aDocument.CreateElement("AdditionalProperties");
                        // A new AdditionalProperties element is placed directly after the code
                        // element.
                        itemClassificationNode.ParentNode.InsertAfter(additionalPropertiesNode, itemClassificationNode);
                    }

                    XmlNode propertiesPerCountryNode = itemClassificationNode.ParentNode.SelectSingleNode("AdditionalProperties/PropertiesPerCountry");
                    if (propertiesPerCountryNode == null)
                    {
                        propertiesPerCountryNode = aDocument.CreateElement("PropertiesPerCountry");
                        additionalPropertiesNode.AppendChild(propertiesPerCountryNode);
                    }

                    XmlNode vatRateCodeNode = itemClassificationNode.ParentNode.SelectSingleNode("AdditionalProperties/PropertiesPerCountry/VATRateCode");
                    if (vatRateCodeNode == null)
                    {
                        vatRateCodeNode = aDocument.CreateElement("VATRateCode");
                        propertiesPerCountryNode.AppendChild(vatRateCodeNode);
                    }
                    // An existing VATRateCode has its text overwritten, so running this again does
                    // not add a second element.
                    vatRateCodeNode.InnerText = additionalProperty.ToString();

                }

                if (itemClassificationNode.InnerText.Length > 5)
                {

                    // Substring(4, 2) takes the fifth and sixth characters. int.TryParse also
                    // accepts forms such as " 5" or "-5", and the raw two characters, not the
                    // parsed n, are stored, so "07" stays "07".
                    String deductibleVAT = itemClassificationNode.InnerText.Substring(4, 2);

                    int n;
                    bool isNumeric = int.TryParse(deductibleVAT, out n);
                    if (isNumeric)
                    {
                        XmlNode deductibleVATNode = itemClassificationNode.ParentNode.SelectSingleNode("DeductibleVAT");
                        if (deductibleVATNode == null)
                        {
                            deductibleVATNode = aDocument.CreateElement("DeductibleVAT");
                            // Inserting directly after the code puts DeductibleVAT ahead of any
                            // AdditionalProperties created earlier for the same code, giving the
                            // order code, DeductibleVAT, AdditionalProperties.
                            itemClassificationNode.ParentNode.InsertAfter(deductibleVATNode, itemClassificationNode);
                        }

                        deductibleVATNode.InnerText = deductibleVAT;
                    }
                }

                if (itemClassificationNode.InnerText.Length > 3)
                {
                    // The cut comes last because both checks above read the full text; doing it
                    // first would leave nothing past the third character. A later Prepare call
                    // therefore finds only three-character codes and changes nothing here.
                    itemClassificationNode.InnerText = itemClassificationNode.InnerText.Substring(0, 3);
                }
            }
        }

        IEngineInputValidator[] m_EngineInputValidators;
        string m_ValidationErrorMessage;

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Validators run in array order, and the first failure ends the loop, so later
            // validators do not run and only that failure's message is kept; an empty array
            // returns true.
            for (int i = 0; i < m_EngineInputValidators.Length; i++)
            {
                IEngineInputValidator engineInputValidator = m_EngineInputValidators[i];

                if (!engineInputValidator.Validate(m_Document))
                {
                    // The message is set only on failure and is not cleared by a later successful
                    // call, so it stays null until some Validate call fails.
                    m_ValidationErrorMessage = engineInputValidator.GetErrorMessage();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// GetValidationErrorMessage
        /// </summary>
        /// <returns></returns>
        public string GetValidationErrorMessage()
        {
            return m_ValidationErrorMessage;
        }

        #endregion IInputDocument

    }
}
