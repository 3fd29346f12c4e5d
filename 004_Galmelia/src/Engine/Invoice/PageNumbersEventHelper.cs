using System;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Xml;

namespace Galmelia.Engine.Invoice
{
    /// <summary>
    /// This is a page event helper for the iText library.
    /// It writes the page number and the invoice number at the bottom of each page,
    /// and puts the total number of pages in a separate template next to the page number.
    /// </summary>
    public class PageNumbersEventHelper : PdfPageEventHelper
    {
        // We will put the final number of pages in a template.
        private PdfTemplate m_Template;
        private BaseFont m_BaseFont;
        private PdfContentByte m_Cb;

        private string m_InvoiceNumber;

        // Default text to be shown on pages.
        private string m_PageText;

        // Default text to be shown with the invoicenumber.
        private string m_InvoiceNumberText;

        // Default constructor.
        public PageNumbersEventHelper()
        {
            // InvoiceNumberText has no default, so it prints as an empty label before ": " unless
            // it is set.
            m_PageText = "Page";
        }

        public PageNumbersEventHelper(String invoiceXml)
            : this()
        {
            // load xml in an xml doc
            XmlDocument newInvoiceDoc = new XmlDocument();
            newInvoiceDoc.LoadXml(invoiceXml);

            // Load the node holding the invoice number
            XmlNode invoiceNumberNode = newInvoiceDoc.SelectSingleNode(@"/iVATInvoice/InvoiceProperties/InvoiceNumber");
            // Throws if the InvoiceNumber node is missing, because SelectSingleNode then returns
            // null.
            m_InvoiceNumber = invoiceNumberNode.InnerText;
        }

        public string PageText
        {
            get
            {
                return m_PageText;
            }

            set
            {
                m_PageText = value;
            }
        }

        public string InvoiceNumberText
        {
            get
            {
                return m_InvoiceNumberText;
            }

            set
            {
                m_InvoiceNumberText = value;
            }
        }

        /// <summary>
        /// Triggered when the Infrastructure is opening the PdfWriter. 
        /// Prepares the font, the content area and the template.
        /// </summary>
        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            // Create a base font to have our outcome;
            // Notice the encoding of 'Cp1252', 
            // Should we use Unicode this might need to be 'Identity-H'
            m_BaseFont = BaseFont.CreateFont(
                "Helvetica",
                "Cp1252",
                false
            );

            // Create a content table. This should be used as the save data content area.
            m_Cb = writer.DirectContent;

            // Create the template to write the numbers. 
            m_Template = m_Cb.CreateTemplate(80, 80);
        }

        /// <summary>
        /// At the very end of a page, write page numbers and place the template holding the total.
        /// </summary>
        /// <param name="writer">The pdfWriter provided by iText</param>
        /// <param name="document">The document provided by iText</param>
        public override void OnEndPage(PdfWriter writer, Document document)
        {
            // writer.PageNumber is the page just finished, so the first page prints as 1 here.
            int PageN = writer.PageNumber;
            String text = m_PageText + " " + PageN;
            String invoiceNumberText = String.Empty;

            // Without an invoice number the text stays empty, so nothing readable is written on
            // pages after the first.
            if (!String.IsNullOrEmpty(m_InvoiceNumber))
            {
                invoiceNumberText = m_InvoiceNumberText + ": " + m_InvoiceNumber;
            }

            // Show the text on every page with a fixed position text
            m_Cb.BeginText();
            // The size must match the one used in OnCloseDocument, or the "/ n" total will not
            // line up with "Page x".
            m_Cb.SetFontAndSize(m_BaseFont, 8);
            // Write "Page x".
            m_Cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, text, 300, 20, 0);
            // Write the invoice number.
            if (PageN > 1)
            {
                // The invoice number is left out on page 1 and written only from page 2 on.
                m_Cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, invoiceNumberText, 80, 20, 0);
            }
            m_Cb.EndText();

            // Add the template to the actual doc.
            m_Cb.AddTemplate(m_Template, 302.3f, 20);
        }

        /// <summary>
        /// At the very end of the complete document: finish the magic by writing the total number of pages in the template.
        /// </summary>
        /// <param name="writer">The pdfWriter provided by iText</param>
        /// <param name="document">The document provided by iText</param>
        public override void OnCloseDocument(PdfWriter writer, Document document)
        {
            //Write the contents
            m_Template.BeginText();
            m_Template.SetFontAndSize(m_BaseFont, 8);
            //Write the total count
            string Text = "/ " + (writer.PageNumber - 1).ToString();
            // The template is placed on every page before it is filled, so this one write shows
            // the total on all of them.
            m_Template.ShowTextAligned(PdfContentByte.ALIGN_LEFT, Text, 0, 0, 0);

            m_Template.EndText();
        }
    }
}
