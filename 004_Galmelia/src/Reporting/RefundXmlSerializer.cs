/*
 * Turns a Refund and its Reporter into a small report XML string and reads such a string back.
 * Write emits a Report element with the refund country, a Reporter element holding only its
 * country, and one Line element per refund line with a Supplier child; FormatRefundLine writes
 * each line. Read reverses this through ReadRefundLine and also picks up UserBox entries. Both
 * directions work on the two fields, which the constructor or properties set before Write and
 * which Read replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Galmelia.Core;
using System.IO;

namespace Galmelia.Reporting
{
    /// <summary>
    /// Serializes and deserializes a refundDeclaration (with RefundLines) to and from XML.
    /// </summary>
    public class RefundXmlSerializer
    {
        #region private variables

        /// <summary>
        /// Write reads both fields, so both must be set before it runs. Read replaces the refund,
        /// and it replaces the reporter only when the text contains a Reporter element.
        /// </summary>
        private Refund m_Refund;
        private Reporter m_Reporter;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves both fields null. Use this with Read, or set the properties before calling Write.
        /// </summary>
        public RefundXmlSerializer()
        {

        }

        public RefundXmlSerializer(Reporter reporter, Refund refund)
        {
            m_Reporter = reporter;
            m_Refund = refund;
        }

        #endregion

        #region Properties

        public Refund Refund
        {
            get { return m_Refund; }
            set { m_Refund = value; }
        }

        public Reporter Reporter
        {
            get { return m_Reporter; }
            set { m_Reporter = value; }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Read the properties of the Refund class from the given xml string.
        /// </summary>
        public void Read(string refundXmlString)
        {
            List<RefundLine> refundLine = new List<RefundLine>();
            XmlDocument xml = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the text are not fetched
            // while loading.
            xml.XmlResolver = null;
            xml.LoadXml(refundXmlString);
            //Get reporter
            XmlNode reporterNode = xml.SelectSingleNode("Report/Reporter");
            // Without a Reporter element, the reporter from before the call is kept unchanged.
            string country = string.Empty;
            if (reporterNode != null)
            {
                // The reporter read back has ID -1, and its country is the only field filled in.
                m_Reporter = new Reporter(-1);
                // A Reporter element must carry a Country attribute. The refund country is read
                // from the Report element below.
                country = reporterNode.Attributes["Country"].Value;
                m_Reporter.Country = new Country(country);
            }
            //Get RefundLines
            XmlNodeList refundLineNodes = xml.SelectNodes("Report/RefundLines/Line");
            // Lines are read in document order, so their order in the XML becomes their order in
            // the refund.
            foreach (XmlNode node in refundLineNodes)
            {
                RefundLine refundLineRead = ReadRefundLine(node);
                refundLine.Add(refundLineRead);
            }
            // Create the refund with the values type.
            Refund refund = new Refund(new Country(xml.DocumentElement.GetAttribute("Country")), new Period(DateTime.Now, DateTime.Now), refundLine);
            //read UserBoxes
            XmlNodeList userBoxNodes = xml.SelectNodes("Report/UserBoxes/UserBox");
            // The ID attribute is the key for each user box and its inner text is the value;
            // GetUserContentBoxValue in the formatter later looks values up by this key.
            foreach (XmlNode node in userBoxNodes)
            {
                refund.UserBoxes.Add(node.Attributes["ID"].Value, node.InnerText);
            }
            // The refund is assigned only after all parsing is done, so an exception earlier in
            // Read leaves the previous refund in place.
            m_Refund = refund;
        }


        /// <summary>
        /// Writes the refund declaration to a string.
        /// </summary>
        public string Write()
        {
            // No WriteStartDocument call is made, so the text has no XML declaration. Write emits
            // no UserBoxes element, so user box values are not carried in this text.
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
            xmlWriter.WriteStartElement("Report");
            {
                //Header
                xmlWriter.WriteAttributeString("ReportType", "VATRefund");
                // The refund country and the reporter country must both be set, because GetISOCode
                // is called on each of them.
                xmlWriter.WriteAttributeString("Country", m_Refund.Country.GetISOCode());
                xmlWriter.WriteStartElement("Reporter");
                {
                    xmlWriter.WriteAttributeString("Country", m_Reporter.Country.GetISOCode());
                }
                xmlWriter.WriteEndElement();
                //RefundLines
                xmlWriter.WriteStartElement("RefundLines");
                {
                    //WriteLine
                    for (int i = 0; i < m_Refund.Lines.Count; i++)
                    {
                        FormatRefundLine(m_Refund.Lines[i], xmlWriter);
                    }
                }
                xmlWriter.WriteEndElement();
            }
            //End General node
            xmlWriter.WriteEndElement();
            // The result is the accumulated text of the StringWriter.
            return stringWriter.ToString();
        }

        #endregion

        #region Private Function

        /// <summary>
        /// Writes the line fields as attributes of Line and the supplier fields as attributes of a
        /// Supplier child. The supplier VAT number and the supplier country must be set, because
        /// their members are read without a null check.
        /// </summary>
        private void FormatRefundLine(RefundLine line, XmlWriter writer)
        {
            writer.WriteStartElement("Line");
            {
                writer.WriteAttributeString("SupplierInvoiceNumber", line.SupplierInvoiceNumber);
                writer.WriteAttributeString("InvoiceNumber", line.InvoiceNumber);
                // Dates use the sortable "s" pattern and numbers the invariant culture, so the
                // text read back does not depend on the culture of the machine.
                writer.WriteAttributeString("InvoiceDate", line.InvoiceDate.ToString("s"));
                // Numbers use the invariant culture with no fixed format. For example, 12.5 is
                // written as "12.5", which ReadRefundLine parses back with the same culture.
                writer.WriteAttributeString("TaxableBasis", line.TaxableBasis.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("VAT", line.VAT.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("VATDeductible", line.VATDeductible.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Currency", line.Currency.GetCurrencyText());
                writer.WriteAttributeString("PercentageOfDeduction", line.PercentageDeduction.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("NatureOfGoodsServices", line.NatureGoodsService);
                writer.WriteAttributeString("VATCode", line.VATCode);
                writer.WriteAttributeString("Description",line.Description);
               

                writer.WriteStartElement("Supplier");
                {
                    writer.WriteAttributeString("Name", line.SupplierName);
                    writer.WriteAttributeString("VATNumber", line.SupplierVATNumber.VATNrValue);
                    writer.WriteAttributeString("Address", line.SupplierAddress);
                    writer.WriteAttributeString("Country", line.SupplierCountry.GetISOCode());
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Every Line attribute written by FormatRefundLine is required here. A missing one makes
        /// its Attributes lookup return null, and reading Value then throws.
        /// </summary>
        private RefundLine ReadRefundLine(XmlNode refundLineNode)
        {
            RefundLine refundLine = new RefundLine();
            refundLine.SupplierInvoiceNumber = refundLineNode.Attributes["SupplierInvoiceNumber"].Value;
            refundLine.InvoiceNumber = refundLineNode.Attributes["InvoiceNumber"].Value;
            // The date text is parsed with Convert.ToDateTime.
            refundLine.InvoiceDate = Convert.ToDateTime(refundLineNode.Attributes["InvoiceDate"].Value);
            refundLine.TaxableBasis = Convert.ToDouble(refundLineNode.Attributes["TaxableBasis"].Value, System.Globalization.CultureInfo.InvariantCulture);
            refundLine.VAT = Convert.ToDouble(refundLineNode.Attributes["VAT"].Value, System.Globalization.CultureInfo.InvariantCulture);
            refundLine.VATDeductible = Convert.ToDouble(refundLineNode.Attributes["VATDeductible"].Value, System.Globalization.CultureInfo.InvariantCulture);
            refundLine.Currency = new Currency(refundLineNode.Attributes["Currency"].Value);
            refundLine.PercentageDeduction = Convert.ToDouble(refundLineNode.Attributes["PercentageOfDeduction"].Value, System.Globalization.CultureInfo.InvariantCulture);
            refundLine.NatureGoodsService = refundLineNode.Attributes["NatureOfGoodsServices"].Value;
            refundLine.VATCode = refundLineNode.Attributes["VATCode"].Value;
            refundLine.Description = refundLineNode.Attributes["Description"].Value;
            XmlNode supplierNode = null;
            // Takes the first child named Supplier, compared in upper case. Further Supplier
            // children are ignored.
            foreach(XmlNode node in refundLineNode.ChildNodes)
            {
                if(node.Name.ToUpper() == "SUPPLIER")
                {
                    supplierNode = node;
                    break;
                }
            }
            //Get supplier
            if (supplierNode != null)
            {
                // Without a Supplier child, the supplier name, VAT number, address and country
                // stay at their defaults.
                refundLine.SupplierName = supplierNode.Attributes["Name"].Value;
                refundLine.SupplierVATNumber = new VATNumber(supplierNode.Attributes["VATNumber"].Value);
                refundLine.SupplierAddress = supplierNode.Attributes["Address"].Value;
                refundLine.SupplierCountry = new Country(supplierNode.Attributes["Country"].Value);
            }
            return refundLine;
        }
        #endregion

    }

}
