using System;
using System.Xml;


namespace iVATEngineService
{
    /// <summary>
    /// Holds the response of analysing one item for VAT
    /// </summary>
    public class EngineItemAnalysisResponse
    {
        private XmlDocument m_EngineItemResponse = null;

        public EngineItemAnalysisResponse(String xmlData)
        {
            m_EngineItemResponse = new XmlDocument();
            // Throws at construction if the engine returned text that is not well-formed XML.
            m_EngineItemResponse.LoadXml(xmlData);
        }

        /// <summary>
        /// Gets the type of response that is returned
        /// </summary>
        public EngineItemAnalysisResultType ResponseType
        {
            get
            {
                // Re-evaluated on every read; throws ApplicationException when the root holds
                // neither UnknownFact nor AnalysisResult.
                return GetResponseType();
            }
        }

        public String UsedEngineVersion
        {
            get
            {
                XmlNode usedEngineVersionNode = m_EngineItemResponse.DocumentElement.SelectSingleNode(@"/iVATEngineItemResponse/UsedEngineVersion");
                if (usedEngineVersionNode != null)
                {
                    return usedEngineVersionNode.InnerText;
                }
                return null;
            }
        }

        /// <summary>
        /// Get reporting document
        /// </summary>
        /// <returns>Returns xml as string</returns>
        public String GetReportingDocument()
        {
            XmlNode reportingDocumentNode;

            if (ResponseType == EngineItemAnalysisResultType.AnalysisResult)
            {
                reportingDocumentNode = m_EngineItemResponse.DocumentElement.SelectSingleNode(@"/iVATEngineItemResponse/AnalysisResult/ReportingDocument");

                if (reportingDocumentNode != null)
                {
                    return reportingDocumentNode.OuterXml;
                }
            }

            return null;
        }

        /// <summary>
        /// Add reported with reference
        /// </summary>
        /// <param name="reportingReference">Reference to be added</param>
        public void AddReportedWithReference(String reportingReference)
        {
            if (ResponseType == EngineItemAnalysisResultType.AnalysisResult)
            {
                XmlNode reportedWithReferenceNode = m_EngineItemResponse.CreateElement("ReportedWithReference");
                reportedWithReferenceNode.InnerText = reportingReference;

                // Appended as the last child of AnalysisResult, after any ReportingDocument
                // already there.
                m_EngineItemResponse.DocumentElement.SelectSingleNode(@"/iVATEngineItemResponse/AnalysisResult").AppendChild(reportedWithReferenceNode);
            }
        }

        /// <summary>
        /// Gets response as xml
        /// </summary>
        /// <returns>returns response as string</returns>
        public String GetEngineResultAsXml()
        {
            return GetEngineResultAsXml(true);
        }

        /// <summary>
        /// Get engine result as xml with or without reporting document.
        /// Removes Reporting Document if includeRepoting document is false.
        /// </summary>
        /// <param name="includeReportingDocument">should the reporting document be a part of the output</param>
        /// <returns>Returns the AnalysisResult or UnknownFact element as xml text.</returns>
        public String GetEngineResultAsXml(bool includeReportingDocument)
        {
            XmlNode node;
            switch (this.ResponseType)
            {
                case EngineItemAnalysisResultType.AnalysisResult:
                    node = this.m_EngineItemResponse.DocumentElement.SelectSingleNode(@"/iVATEngineItemResponse/AnalysisResult");

                    if (node != null)
                    {
                        if (!includeReportingDocument)
                        {
                            // Works on a copy, so the held document keeps its reporting document
                            // for later calls.
                            node = node.CloneNode(true);
                            XmlNode reportingDocument = node.SelectSingleNode("ReportingDocument");

                            if (reportingDocument != null)
                            {
                                reportingDocument.ParentNode.RemoveChild(reportingDocument);
                            }
                        }

                        return node.OuterXml;
                    }

                    return String.Empty;

                case EngineItemAnalysisResultType.UnknownFact:
                    // UnknownFact is checked before AnalysisResult, so a response holding both is
                    // treated as an unknown fact.
                    return this.m_EngineItemResponse.DocumentElement.SelectSingleNode(@"/iVATEngineItemResponse/UnknownFact").OuterXml;

                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Sets the own vat code to the given xml document
        /// </summary>
        /// <param name="includeReportingDocument">if reporting document should be included</param>
        /// <param name="insertOwnVatCode">the country's own version of vat</param>
        public string GetEngineResultAsXml(bool includeReportingDocument, string insertOwnVatCode)
        {
            string returnDocument = string.Empty;
            if (this.ResponseType == EngineItemAnalysisResultType.AnalysisResult)
            {
                string inputDocument = this.GetEngineResultAsXml(includeReportingDocument);
                // The own VAT code is only inserted into analysis results; unknown-fact output is
                // returned as is.
                returnDocument = this.InsertOwnVATCode(inputDocument, insertOwnVatCode);
            }
            else
            {
                returnDocument = this.GetEngineResultAsXml(includeReportingDocument);
            }

            return returnDocument;
        }

        /// <summary>
        /// Inserts own vat code right after the countryname
        /// </summary>
        /// <param name="xmlDocument">The xml name to be edited</param>
        /// <param name="ownVatCode">teh country's own vat code which is going to be inserted</param>
        private string InsertOwnVATCode(string xmlDocument, string ownVatCode)
        {
            // A null code returns the input unchanged; an empty string still inserts an empty
            // OwnVATCode element.
            if (ownVatCode != null)
            {
                XmlDocument outputDocument = new XmlDocument();
                outputDocument.LoadXml(xmlDocument);
                XmlNode countryNode = outputDocument.SelectSingleNode("/AnalysisResult/Country");
                if (countryNode != null)
                {
                    XmlNode ownVatNode = outputDocument.CreateElement("OwnVATCode");
                    ownVatNode.InnerText = ownVatCode;
                    // Keeps OwnVATCode directly after Country: appended when Country is the last
                    // child, otherwise inserted before its next sibling.
                    if (countryNode.NextSibling == null)
                    {
                        countryNode.ParentNode.AppendChild(ownVatNode);
                    }
                    else
                    {
                        XmlNode nextSiblingNode = countryNode.NextSibling;
                        nextSiblingNode.ParentNode.InsertBefore(ownVatNode, nextSiblingNode);
                    }
                }

                // If Country is missing, the text is returned re-serialised but without
                // OwnVATCode.
                return outputDocument.InnerXml;
            }

            return xmlDocument;
        }

        /// <summary>
        /// Gets the responsetype of the enginerespone
        /// </summary>
        /// <returns>UnknownFact or AnalysisResult</returns>
        private EngineItemAnalysisResultType GetResponseType()
        {
            if (m_EngineItemResponse != null)
            {
                if (m_EngineItemResponse.DocumentElement.SelectSingleNode(@"/iVATEngineItemResponse/UnknownFact") != null)
                {
                    return EngineItemAnalysisResultType.UnknownFact;
                }
                if (m_EngineItemResponse.DocumentElement.SelectSingleNode(@"/iVATEngineItemResponse/AnalysisResult") != null)
                {
                    return EngineItemAnalysisResultType.AnalysisResult;
                }
            }

            throw new ApplicationException("Unknown engine response type");
        }
    }
}
