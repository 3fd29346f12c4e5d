/*
 * Pulls the supplier's bank and contact details out of the invoice XML and passes them to a footer
 * formatter, which renders them. The public Draw accepts any block formatter but only continues
 * for an IInvoiceFooterFormatter. The private overload calls every setter before OutputData,
 * because the formatter only holds the values until that call. Missing data never stops drawing: a
 * missing Supplier element or child element gives empty strings.
 */
using System;
using System.Xml;
using Galmelia.Engine.Invoice.Interfaces;

namespace Galmelia.Engine.Invoice
{

    /// <summary>
    /// Draws Footer Block to invoice
    ///
    /// </summary>
    public class InvoiceFooterBlock : IInvoiceBlock
    {

        #region Variabled Declarations

        /// <summary>
        /// Invoice XML passed to the constructor; it is read on every Draw and never changed.
        /// </summary>
        private XmlDocument m_invoiceXmlDocument;

        #endregion

        #region Constructor & Public Methods

        public InvoiceFooterBlock(XmlDocument invoiceXmlDocument)
        {
            m_invoiceXmlDocument = invoiceXmlDocument;
        }

        #endregion

        #region Private Methods

        private void Draw(IInvoiceFooterFormatter formatter)
        {
            // Absolute path from the document root. If there is no Supplier element this is null,
            // and every lookup below returns an empty string.
            XmlNode supplierNode = m_invoiceXmlDocument.SelectSingleNode("/iVATInvoice/Supplier");

            formatter.SetBancAccount(GetStringValueFromXmlNode(supplierNode, @"./BancAccountNumber"));
            formatter.SetIban(GetStringValueFromXmlNode(supplierNode, @"./IBAN"));
            formatter.SetBic(GetStringValueFromXmlNode(supplierNode, @"./BIC"));
            formatter.SetPhone(GetStringValueFromXmlNode(supplierNode, @"./TelephoneNumber"));
            formatter.SetFax(GetStringValueFromXmlNode(supplierNode, @"./FaxNumber"));
            formatter.SetRegisterOfCommerce(GetStringValueFromXmlNode(supplierNode, @"./RegOfCommerce"));
            formatter.SetEMail(GetStringValueFromXmlNode(supplierNode, @"./EmailAddress"));

            formatter.OutputData();
        }

        /// <summary>
        /// Returns the inner text of the first node that matches the relative XPath under xmlNode,
        /// or an empty string when xmlNode is null or nothing matches, so callers never get null.
        /// For example, a Supplier with an IBAN child holding "X" gives "X" for "./IBAN", and gives
        /// "" for "./BIC" when there is no BIC child.
        /// </summary>
        private string GetStringValueFromXmlNode(XmlNode xmlNode, string xPathQuery)
        {
            if (xmlNode != null)
            {
                XmlNode node = xmlNode.SelectSingleNode(xPathQuery) as XmlNode;

                if (node != null)
                {
                    return node.InnerText;
                }
            }

            return string.Empty;
        }

        #endregion

        #region IInvoiceBlock Members

        /// <summary>
        /// The type check lets the block implement IInvoiceBlock. A formatter of any other type
        /// raises ArgumentException and nothing is drawn.
        /// </summary>
        public void Draw(IInvoiceBlockFormatter formatter)
        {
            if (formatter is IInvoiceFooterFormatter)
            {
                Draw(formatter as IInvoiceFooterFormatter);
            }
            else
            {
                throw new ArgumentException("Formatter is of wrong type. Expected to receive an IInvoiceFooterFormatter.", "formatter");
            }
        }

        #endregion
    }
}
