/*
 * Reads the invoice date and number from the invoice XML and hands them to an information
 * formatter that draws them. Draw only continues for an IInvoiceInformationFormatter and otherwise
 * raises ArgumentException. A missing value, or a date that does not parse, is simply not passed
 * on, so the formatter keeps its defaults. OutputData is always called last.
 */
using System;
using System.Xml;
using Galmelia.Engine.Invoice.Interfaces;

namespace Galmelia.Engine.Invoice
{

    /// <summary>
    /// Draws the Information block of the invoice to a pdf.
    /// </summary>
    public class InvoiceInformationBlock : IInvoiceBlock
    {

        #region Variabled Declaration

        private XmlDocument m_InvoiceXmlDocument;

        #endregion

        #region Constructor & Puclic Methods

        public InvoiceInformationBlock(XmlDocument invoiceXmlDocument)
        {
            // A null document fails construction immediately with ArgumentNullException, instead
            // of failing later during drawing.
            if (invoiceXmlDocument == null)
            {
                throw new ArgumentNullException("invoiceXmlDocument", "No invoice data found");
            }

            m_InvoiceXmlDocument = invoiceXmlDocument;
        }

        #endregion

        #region Private Methods

        private void Draw(IInvoiceInformationFormatter formatter)
        {
            XmlNode invoiceDateNode = m_InvoiceXmlDocument.SelectSingleNode("/iVATInvoice/InvoiceProperties/InvoiceDate");

            if (invoiceDateNode != null)
            {
                DateTime invoiceDate;
                // TryParse uses the current culture. A date that cannot be parsed leaves the
                // formatter's date at DateTime.MinValue, which OutputData then prints.
                if (DateTime.TryParse(invoiceDateNode.InnerText, out invoiceDate))
                {
                    formatter.AddInvoiceDate(invoiceDate);
                }
            }

            // Without a leading slash the path is resolved from the document node, so it selects
            // the same element as the absolute path would.
            XmlNode invoiceNumberNode = m_InvoiceXmlDocument.SelectSingleNode("iVATInvoice/InvoiceProperties/InvoiceNumber");

            if (invoiceNumberNode != null)
            {
                formatter.AddInvoiceNumber(invoiceNumberNode.InnerText);
            }

            // Called whether or not any value was found, so the box and labels are drawn in every
            // case.
            formatter.OutputData();
        }

        #endregion

        #region IInvoiceBlock Members

        public void Draw(IInvoiceBlockFormatter formatter)
        {
            if (formatter is IInvoiceInformationFormatter)
            {
                Draw(formatter as IInvoiceInformationFormatter);
            }
            else
            {
                throw new ArgumentException("Formatter is of wrong type. Expected to receive an IInvoiceInformationFormatter.", "formatter");
            }
        }

        #endregion
    }
}
