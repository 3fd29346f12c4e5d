/*
 * Draws the stored title as 20-point text centred across the page, with its baseline at the
 * inherited top coordinate.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using Galmelia.Engine.Invoice.BaseClasses;
using Galmelia.Engine.Invoice.Interfaces;

namespace Galmelia.Engine.Invoice
{
	/// <summary>
	/// Draws the title of the invoice to pdf.
	/// </summary>
	internal class InvoiceTitleToPdfFormatter : InvoiceBlockPdfFormatter, IInvoiceTitleFormatter
	{

		#region Variabled Declarations

		private readonly PdfContentByte m_PdfContentByte;
		private readonly InvoiceGenerationSettings m_InvoiceGenerationSettings;
		private string m_Title;

		#endregion

		#region Constructor & Public methods

		public InvoiceTitleToPdfFormatter(PdfContentByte pdfContentByte, InvoiceGenerationSettings invoiceGenerationSettings)
		{
			m_PdfContentByte = pdfContentByte;
			m_InvoiceGenerationSettings = invoiceGenerationSettings;
		}

		#endregion

		#region IInvoiceTitleFormatter Members

		public void SetTitle(string title)
		{
			m_Title = title;
		}

		public void OutputData()
		{
			// Half of the right edge; with zero margins on a 595-point page, x is 297.5.
			float middle = m_PdfContentByte.PdfDocument.GetRight(0) / 2;

			// Text operators must be wrapped between BeginText and EndText.
			m_PdfContentByte.BeginText();
			m_PdfContentByte.SetFontAndSize(m_InvoiceGenerationSettings.Font, 20);
			m_PdfContentByte.ShowTextAligned(PdfContentByte.ALIGN_CENTER, m_Title, middle, m_TopCoord, 0);
			m_PdfContentByte.EndText();
		}

		#endregion

		#region Overriden Methods

		public override float GetBlockHeightDrawn()
		{
			// Reports 10 points, so the next block starts 10 points below the title baseline even
			// though the font is 20 points.
			return 10;
		}

        #endregion

    }
}
