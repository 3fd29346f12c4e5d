/*
 * Header block that reads no invoice data. Draw checks that it received an IInvoiceHeaderFormatter
 * and then calls that formatter's OutputData, which draws the layout images. A formatter of any
 * other type raises ArgumentException.
 */
using System;
using System.Xml;
using Galmelia.Engine.Invoice.Interfaces;

namespace Galmelia.Engine.Invoice
{

    /// <summary>
    /// Draws the Header Block of the invoice.
    /// </summary>
    public class InvoiceHeaderBlock : IInvoiceBlock
    {

        #region Variabled Declarations

        private XmlDocument m_invoiceXmlDocument;

        #endregion

        #region Constructor & Public Methods

        public InvoiceHeaderBlock(XmlDocument invoiceXmlDocument)
        {
            m_invoiceXmlDocument = invoiceXmlDocument;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// No values are passed on; all of the content comes from the formatter's own layout XML.
        /// </summary>
        private void Draw(IInvoiceHeaderFormatter formatter)
        {
            formatter.OutputData();
        }

        #endregion

        #region IInvoiceBlock Members

        public void Draw(IInvoiceBlockFormatter formatter)
        {
            if (formatter is IInvoiceHeaderFormatter)
            {
                Draw(formatter as IInvoiceHeaderFormatter);
            }
            else
            {
                throw new ArgumentException("Formatter is of wrong type. Expected to receive an IInvoiceHeaderFormatter.", "formatter");
            }
        }

        #endregion
    }
}
