/*
 * Rewrites a company reporting XML string into a person XML string in two passes. First, plain
 * string replacements rename Company to Person, CompanyDetails to PersonalInfo, ZIP to PostalCode
 * and Email to E-Mail. Then the text is parsed with XmlDocument, the ID under PersonalInfo is
 * removed, and each VATNrDetails block under VATNumbers is flattened into a run of sibling
 * elements before all VATNrDetails nodes are deleted. The XPath queries use the new names, so the
 * string pass must run before parsing.
 */
using System;
using System.Linq;
using System.Xml;

namespace Galmelia.Core
{
    public class ReportingCompanyXmlToPersonXmlConverter
    {
        #region constructors
        public ReportingCompanyXmlToPersonXmlConverter()
        {
        }

        #endregion

        public string ConvertToPersonXml(string reportingCompanyXml)
        {
            string xmlDocument = reportingCompanyXml;
            // The replacements are ordinal and match only bare tags. A root written as <Company
            // id="1"> keeps its opening name while its closing tag becomes </Person>, and LoadXml
            // then throws XmlException.
            xmlDocument = xmlDocument.Replace("<Company>", "<Person>");
            xmlDocument = xmlDocument.Replace("</Company>", "</Person>");
            xmlDocument = xmlDocument.Replace("<CompanyDetails>", "<PersonalInfo>");
            xmlDocument = xmlDocument.Replace("</CompanyDetails>", "</PersonalInfo>");
            xmlDocument = xmlDocument.Replace("<ZIP>", "<PostalCode>");
            xmlDocument = xmlDocument.Replace("</ZIP>", "</PostalCode>");
            xmlDocument = RenameNode(xmlDocument, "Email", "E-Mail");

            //Make xmlDocument to an XML-document
            XmlDocument reportingXmlDoc = new XmlDocument();
            // LoadXml throws XmlException if the input is not well formed or the renaming left
            // mismatched tags, and nothing in this method catches it.
            reportingXmlDoc.LoadXml(xmlDocument);
            RemoveXmlNode(reportingXmlDoc, "/Person/PersonalInfo/ID");

            // Every new element is appended to vatNumbersNode, after the existing VATNrDetails
            // children that are removed at the end.
            XmlNode vatNumbersNode = reportingXmlDoc.SelectSingleNode("/Person/VATNumbers");
            XmlNodeList vatNrDetails = reportingXmlDoc.SelectNodes("/Person/VATNumbers/VATNrDetails");
            foreach (XmlNode vatNrDetail in vatNrDetails)
            {
                // Every lookup except Country is dereferenced below without a null check. Each
                // VATNrDetails must therefore contain VATNumber, VATNumberType,
                // VATReturnFrequency, NameRepresentative, AddressRepresentative, ZIPRepresentative
                // and CityRepresentative, or a NullReferenceException escapes.
                XmlNode vatNumberNode = vatNrDetail.SelectSingleNode("./VATNumber");
                XmlNode vatNumberType = vatNrDetail.SelectSingleNode("./VATNumberType");
                XmlNode reportingVATFrequency = vatNrDetail.SelectSingleNode("./VATReturnFrequency");
                XmlNode reportingName = vatNrDetail.SelectSingleNode("./NameRepresentative");
                XmlNode reportingAddress1 = vatNrDetail.SelectSingleNode("./AddressRepresentative");
                XmlNode reportingAddress2 = vatNrDetail.SelectSingleNode("./ZIPRepresentative");
                XmlNode reportingAdress3 = vatNrDetail.SelectSingleNode("./CityRepresentative");
                XmlNode reportingCountry = vatNrDetail.SelectSingleNode("./Country");
                
                // Seven elements are appended for each detail, in the order VATNumber, Name,
                // Address1, Address2, Address3, VATNumberType, VATFrequency. With two details, the
                // first block's seven are followed by the second's, and only their order groups
                // them.
                XmlNode PersonNumberNode = reportingXmlDoc.CreateElement("VATNumber");
                PersonNumberNode.InnerText = vatNumberNode.InnerText;
                vatNumbersNode.AppendChild(PersonNumberNode);

                XmlNode PersonName = reportingXmlDoc.CreateElement("Name");
                PersonName.InnerText = reportingName.InnerText;
                vatNumbersNode.AppendChild(PersonName);

                XmlNode PersonAddress1 = reportingXmlDoc.CreateElement("Address1");
                PersonAddress1.InnerText = reportingAddress1.InnerText;
                vatNumbersNode.AppendChild(PersonAddress1);

                XmlNode PersonAddress2 = reportingXmlDoc.CreateElement("Address2");
                PersonAddress2.InnerText = reportingAddress2.InnerText;
                vatNumbersNode.AppendChild(PersonAddress2);

                XmlNode PersonAddress3 = reportingXmlDoc.CreateElement("Address3");
                PersonAddress3.InnerText = reportingAdress3.InnerText;
                vatNumbersNode.AppendChild(PersonAddress3);

                XmlNode PersonNumberType = reportingXmlDoc.CreateElement("VATNumberType");
                PersonNumberType.InnerText = vatNumberType.InnerText;
                vatNumbersNode.AppendChild(PersonNumberType);

                XmlNode PersonFrequency = reportingXmlDoc.CreateElement("VATFrequency");
                // The numeric code is translated into a word, so "1" becomes "Quarterly".
                PersonFrequency.InnerText = TranslateVATFrequency(reportingVATFrequency.InnerText);
                vatNumbersNode.AppendChild(PersonFrequency);

                // Country is optional. When it is present, a separate XmlAttribute carrying the
                // same value is created for each of the seven new elements; when it is absent,
                // none of them gets the attribute.
                if (reportingCountry != null)
                {
                    XmlAttribute countryAttribute = reportingXmlDoc.CreateAttribute("Country");
                    countryAttribute.InnerText = reportingCountry.InnerText;
                    PersonNumberNode.Attributes.Append(countryAttribute);
                    
                    countryAttribute = reportingXmlDoc.CreateAttribute("Country");
                    countryAttribute.InnerText = reportingCountry.InnerText;
                    PersonName.Attributes.Append(countryAttribute);
                    
                    countryAttribute = reportingXmlDoc.CreateAttribute("Country");
                    countryAttribute.InnerText = reportingCountry.InnerText;
                    PersonAddress1.Attributes.Append(countryAttribute);
                    
                    countryAttribute = reportingXmlDoc.CreateAttribute("Country");
                    countryAttribute.InnerText = reportingCountry.InnerText;
                    PersonAddress2.Attributes.Append(countryAttribute);
                    
                    countryAttribute = reportingXmlDoc.CreateAttribute("Country");
                    countryAttribute.InnerText = reportingCountry.InnerText;
                    PersonAddress3.Attributes.Append(countryAttribute);
                    
                    countryAttribute = reportingXmlDoc.CreateAttribute("Country");
                    countryAttribute.InnerText = reportingCountry.InnerText;
                    PersonNumberType.Attributes.Append(countryAttribute);
                    
                    countryAttribute = reportingXmlDoc.CreateAttribute("Country");
                    countryAttribute.InnerText = reportingCountry.InnerText;
                    PersonFrequency.Attributes.Append(countryAttribute);
                }
            }

            // Removing the VATNrDetails nodes only after the loop keeps the source values readable
            // while the new elements are built.
            RemoveXmlNode(reportingXmlDoc, "/Person/VATNumbers/VATNrDetails");
            // InnerXml returns the whole document as unindented text, including any XML
            // declaration from the input.
            return reportingXmlDoc.InnerXml;
        }

        #region private methods

        /// <summary>
        /// Codes 0 to 3 map to Monthly, Quarterly, Other and Special. Any other number, and any
        /// text that int.Parse rejects such as "", "Q" or a value too large for int, leaves the
        /// code at 0 or outside that range, so the result is Monthly.
        /// </summary>
        private string TranslateVATFrequency(string reportingVATFrequency)
        {
            int reportingCode = 0;
            try
            {
                reportingCode = int.Parse(reportingVATFrequency);
            }
            catch
            {
            }
            switch (reportingCode)
            {
                case 0: return "Monthly";
                case 1: return "Quarterly";
                case 2: return "Other";
                case 3: return "Special";
                default: return "Monthly";
            }
        }

        private void MoveXmlNode(XmlDocument xmlDoc, string xPathQuery, XmlNode insertBeforeNode, string newNodeName)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xPathQuery);
            if (node != null)
            {
                string nodeName = newNodeName;
                if (nodeName == null) nodeName = node.Name;

                XmlNode newNode = xmlDoc.CreateElement(nodeName);
                newNode.InnerText = node.InnerText;

                xmlDoc.DocumentElement.InsertBefore(newNode, insertBeforeNode);
            }
        }

        /// <summary>
        /// Removes every node the XPath matches from its parent. A query that matches nothing
        /// leaves the document unchanged.
        /// </summary>
        private void RemoveXmlNode(XmlDocument xmlDoc, string xPathQuery)
        {
            XmlNodeList nodes = xmlDoc.SelectNodes(xPathQuery);

            foreach (XmlNode node in nodes.Cast<XmlNode>().ToList())
            {
                // SelectNodes is read lazily, so the nodes are copied to a list first; removing
                // nodes while looping over the live list would stop the loop early.
                node.ParentNode.RemoveChild(node);
            }
        }

        /// <summary>
        /// Plain ordinal text replacement of the opening and closing tag. "&lt;Email&gt;" becomes
        /// "&lt;E-Mail&gt;", but "&lt;Email type=\"x\"&gt;" keeps its old name while its closing
        /// tag is still renamed.
        /// </summary>
        private string RenameNode(string xmlDocument, string oldTagName, string newTagName)
        {
            string newXmlDocument = xmlDocument;
            newXmlDocument = newXmlDocument.Replace("<" + oldTagName + ">", "<" + newTagName + ">");
            newXmlDocument = newXmlDocument.Replace("</" + oldTagName + ">", "</" + newTagName + ">");
            return newXmlDocument;
        }

        #endregion
    }
}
