/*
 * Chooses the invoice title from the DocumentType element and passes it to a title formatter. The
 * type is read as an integer and mapped to a Dutch translation key, which is translated into the
 * invoice language. Draw only continues for an IInvoiceTitleFormatter; any other formatter raises
 * ArgumentException.
 */
using System;
using System.Xml;
using Galmelia.Engine.Invoice.Interfaces;
using Galmelia.Globalization;

namespace Galmelia.Engine.Invoice
{
    public class InvoiceTitleBlock : IInvoiceBlock
    {
        #region Variabled Declarations

        private readonly XmlDocument m_InvoiceXmlDocument;
        private readonly InvoiceGenerationSettings m_InvoiceGenerationSettings;

        #endregion

        #region Constructor & Public Methods

        public InvoiceTitleBlock(XmlDocument invoiceXmlDocument, InvoiceGenerationSettings invoiceGenerationSettings)
        {
            m_InvoiceXmlDocument = invoiceXmlDocument;
            m_InvoiceGenerationSettings = invoiceGenerationSettings;
        }

        #endregion

        #region IInvoiceBlock Members

        public void Draw(IInvoiceBlockFormatter formatter)
        {
            if (formatter is IInvoiceTitleFormatter)
            {
                Draw(formatter as IInvoiceTitleFormatter);
            }
            else
            {
                throw new ArgumentException("Formatter is of wrong type. Expected to receive an IInvoiceTitleFormatter.", "formatter");
            }
        }

        #endregion

        #region Private Methods

        private void Draw(IInvoiceTitleFormatter invoiceTitleFormatter)
        {
            // Starts empty, then takes the raw DocumentType text. That text is kept only for an
            // integer that has no case below.
            string title = string.Empty;

            XmlNode documentTypeNode = m_InvoiceXmlDocument.SelectSingleNode("/iVATInvoice/InvoiceProperties/DocumentType");
            if (documentTypeNode != null)
            {
                title = documentTypeNode.InnerText;
            }

            // A missing element or non-integer text leaves temp at 0, which selects the "Factuur"
            // key. For example, "abc" gives Factuur, "13" gives "Credit nota", and "7" keeps the
            // raw text "7".
            int temp = 0;
            if (documentTypeNode != null && int.TryParse(documentTypeNode.InnerText, out temp) == false)
            {
                temp = 0;
            }

            TranslationFile translationfile = m_InvoiceGenerationSettings.InvoiceTranslationFile;

            // Codes 0 and 12 share a key, and so do codes 2 and 13.
            switch (temp)
            {
                case 0:
                case 12:
                    title = translationfile.GetStringFromDutchKeyText("Factuur", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
                    break;
                case 2:
                case 13:
                    title = translationfile.GetStringFromDutchKeyText("Credit nota", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
                    break;
                case 4:
                    title = translationfile.GetStringFromDutchKeyText("Stuk overbrenging", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
                    break;
                case 10:
                    title = translationfile.GetStringFromDutchKeyText("Pro forma", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
                    break;
            }

            // The title is set before OutputData because the formatter draws only what it has
            // stored.
            invoiceTitleFormatter.SetTitle(title);
            invoiceTitleFormatter.OutputData();
        }

        #endregion
    }
}
