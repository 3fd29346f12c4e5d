/*
 * Draws a bordered box 13 points high across the page width. The translated "Nummer" label and the
 * invoice number sit on the left, and the "Datum" label and the short date sit on the right. Date
 * and number are stored by the Add methods and written only when OutputData runs, at the inherited
 * top coordinate set by the caller. The reported height of 23 leaves a gap below the box for the
 * next block.
 */
using System;

using iTextSharp.text;
using iTextSharp.text.pdf;

using Galmelia.Engine.Invoice.BaseClasses;
using Galmelia.Engine.Invoice.Interfaces;

namespace Galmelia.Engine.Invoice {

    public class InvoiceInformationToPdfFormatter : InvoiceBlockPdfFormatter, IInvoiceInformationFormatter
    {

        #region Variabled Declarations

        private PdfContentByte m_PdfContentByte;
        private InvoiceGenerationSettings m_InvoiceGenerationSettings;
        private DateTime m_InvoiceDate;
        private string m_InvoiceNumber;

        #endregion

        #region Constructor & Public methods

        public InvoiceInformationToPdfFormatter(PdfContentByte pdfContentByte, InvoiceGenerationSettings invoiceGenerationSettings)
        {
            // Both dependencies are checked at the start, so a missing one fails at construction
            // rather than partway through drawing.
            if (pdfContentByte == null)
            {
                throw new ArgumentNullException("pdfContentByte", "InvoiceInformationToPdfFormatter - No pdfContentByte found");
            }

            if (invoiceGenerationSettings == null)
            {
                throw new ArgumentNullException("invoiceGenerationSettings", "No settings found");
            }

            m_PdfContentByte = pdfContentByte;
            m_InvoiceGenerationSettings = invoiceGenerationSettings;
        }

        #endregion

        #region IInvoiceInformationFormatter Members

        public void AddInvoiceDate(DateTime invoiceDate)
        {
            m_InvoiceDate = invoiceDate;
        }

        public void AddInvoiceNumber(string invoiceNumber)
        {
            m_InvoiceNumber = invoiceNumber;
        }

        public void OutputData()
        {
            // Used both as the font size and as the line leading.
            float scalarFont = 10;

            float left = m_InvoiceGenerationSettings.DocumentLeftMargin;
            float top = m_TopCoord;

            // With zero document margins and a 20-point left margin on a 595-point page, right is
            // 595 - 20 = 575, so the box spans x from 20 to 575.
            float right = m_PdfContentByte.PdfDocument.GetRight(0) - m_InvoiceGenerationSettings.DocumentLeftMargin;
            // The box is 13 points high; for example, a top of 632 gives a bottom of 619.
            float bottom = m_TopCoord-13;

            // The height passed is bottom - top = -13, which draws the rectangle downward from
            // top.
            m_PdfContentByte.Rectangle(left, top, right - left, bottom - top);
            m_PdfContentByte.Stroke();

            ColumnText leftText = new ColumnText(m_PdfContentByte);
            // The left text is inset 3 points from the left edge of the box.
            leftText.SetSimpleColumn(right, bottom, left + 3, top, scalarFont, Element.ALIGN_LEFT);

            // "Nummer" and "Datum" are Dutch keys looked up for the invoice language. If no number
            // was added, m_InvoiceNumber is null and concatenates as empty text.
            string numberString = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Nummer", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);

            leftText.AddText(new Chunk(numberString + @": " + m_InvoiceNumber, new Font(m_InvoiceGenerationSettings.Font, scalarFont)));

            leftText.Go();

            string dateString = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Datum", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
            // "d" selects the short date pattern of UICulture; a null UICulture falls back to the
            // current culture.
            string invoiceDate = dateString + @": " + m_InvoiceDate.ToString("d", m_InvoiceGenerationSettings.UICulture);

            ColumnText rightText = new ColumnText(m_PdfContentByte);
            // Mirrors the left column, with a 3-point inset from the right edge of the box.
            rightText.SetSimpleColumn(right - 3, bottom, left, top, scalarFont, Element.ALIGN_RIGHT);

            rightText.AddText(new Chunk(invoiceDate, new Font(m_InvoiceGenerationSettings.Font, scalarFont)));
            rightText.Go();
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// 23 is the 13-point box plus a 10-point gap before the next block.
        /// </summary>
        public override float GetBlockHeightDrawn()
        {
            return 23;
        }

        #endregion
    }
}
