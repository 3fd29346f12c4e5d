/*
 * Renders the supplier footer as two centred lines of 8-point text in a fixed band near the bottom
 * of the page. The setters only store values in fields, and nothing is written until OutputData
 * runs, so every setter must be called first (InvoiceFooterBlock does this). The first line joins
 * the account number, IBAN, BIC and, when present, the register of commerce. The second line pairs
 * translated labels with phone, fax and e-mail. Because the footer sits at an absolute position,
 * it reports zero height to the layout flow.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Galmelia.Engine.Invoice.BaseClasses;
using Galmelia.Engine.Invoice.Interfaces;
using TI = Galmelia.Globalization;


namespace Galmelia.Engine.Invoice
{

    /// <summary>
    /// Draws footer – bank and contact details of the supplier to pdf.
    /// </summary>
    public class InvoiceFooterToPdfFormatter : InvoiceBlockPdfFormatter, IInvoiceFooterFormatter
    {
        #region Variabled Declarations

        /// <summary>
        /// Supplies the page geometry; its right and bottom edges bound the footer column.
        /// </summary>
        private Document m_Document;
        private PdfContentByte m_PdfContentByte;
        private InvoiceGenerationSettings m_Settings;

        /// <summary>
        /// Stored values. Each one is null until its setter runs, and string.Format prints null as
        /// empty text.
        /// </summary>
        private string m_BancAccount;
        private string m_Iban;
        private string m_Bic;
        private string m_Phone;
        private string m_Fax;
        private string m_RegisterOfCommerce;
        private string m_EMail;

        #endregion

        #region Constructor & Public methods


        public InvoiceFooterToPdfFormatter(Document document, PdfContentByte pdfContentByte, InvoiceGenerationSettings invoiceGenerationSettings)
        {
            m_Document = document;
            m_PdfContentByte = pdfContentByte;
            m_Settings = invoiceGenerationSettings;
        }

        #endregion

        #region IInvoiceFooterFormatter Members

        public void SetBancAccount(string bancAccount)
        {
            m_BancAccount = bancAccount;
        }

        public void SetIban(string iban)
        {
            m_Iban = iban;
        }

        public void SetBic(string bic)
        {
            m_Bic = bic;
        }

        public void SetPhone(string phone)
        {
            m_Phone = phone;
        }

        public void SetFax(string fax)
        {
            m_Fax = fax;
        }

        public void SetRegisterOfCommerce(string registerOfCommerce)
        {
            m_RegisterOfCommerce = registerOfCommerce;
        }

        public void SetEMail(string email)
        {
            m_EMail = email;
        }

        public void OutputData()
        {
            // Labels are printed even when values are empty. For example, account "123" with empty
            // IBAN and BIC gives "123 - IBAN :  - BIC : ".
            string generalInfoString = string.Format("{0} - IBAN : {1} - BIC : {2}", m_BancAccount, m_Iban, m_Bic);

            // Appended only when non-empty, so no trailing " - " separator appears.
            if (string.IsNullOrEmpty(m_RegisterOfCommerce) == false)
            {
                generalInfoString += @" - " + m_RegisterOfCommerce;
            }

            // The labels go through the translation file, so they follow the invoice language. The
            // values are printed exactly as given.
            string contactInfoString = string.Format("{0} : {1} - {2} : {3} - {4} : {5}", TranslateString("Tel."), m_Phone, TranslateString("Fax"), m_Fax, TranslateString("E-Mail"), m_EMail);

            // An 8-point Font built on the configured base font, used for both lines.
            Font smallerFont = new Font(m_Settings.Font);
            smallerFont.Size = 8f;

            ColumnText ct = new ColumnText(m_PdfContentByte);
            // The left margin is 20 and TopCoordinateFooter is 70 (set in InvoicePdfGenerator),
            // with zero document margins. The column therefore spans x from 20 to the page width
            // minus 20 (575 on a 595-point page) and y between 70 and 20. Leading is 15 and the
            // text is centred.
            ct.SetSimpleColumn(m_Settings.DocumentLeftMargin, m_Settings.TopCoordinateFooter, m_Document.GetRight(m_Settings.DocumentLeftMargin), m_Document.GetBottom(m_Settings.DocumentLeftMargin), 15, Element.ALIGN_CENTER);
            ct.AddText(new Chunk(generalInfoString, smallerFont));
            // The newline chunk breaks the text into the general line and the contact line.
            ct.AddText(new Chunk(Environment.NewLine, smallerFont));
            ct.AddText(new Chunk(contactInfoString, smallerFont));
            // Go lays the chunks into the column and writes them to the page.
            ct.Go();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Looks up translateThis as a Dutch key in the settings' translation file for the invoice
        /// language. InvoiceTranslationFile and InvoiceLanguage must both be set.
        /// </summary>
        private string TranslateString(string translateThis)
        {
            return m_Settings.InvoiceTranslationFile.GetStringFromDutchKeyText(translateThis, m_Settings.InvoiceLanguage.Value, false);
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Zero, because the footer is positioned absolutely and does not push any later block
        /// down.
        /// </summary>
        public override float GetBlockHeightDrawn()
        {
            return 0;
        }

        #endregion
    }
}
