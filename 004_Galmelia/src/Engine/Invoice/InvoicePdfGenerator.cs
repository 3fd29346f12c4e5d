/*
 * COM-visible entry point that turns an invoice XML string into PDF bytes. SetTranslationFile must
 * be called first, because DrawPdf reads the translation file for the page-number labels and the
 * blocks use it for their own labels. DrawPdf fills the shared settings, opens an iTextSharp
 * document over a memory stream and can embed the source XML as an attachment. It then builds one
 * block per invoice part, wires them into an InvoicePdfFormatter and runs Draw. The settings
 * object lives as long as the generator and is overwritten on every call.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Galmelia.Engine.Invoice.Interfaces;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;

namespace Galmelia.Engine.Invoice
{
    /// <summary>
    /// The fixed GUID gives the class a stable COM identity.
    /// </summary>
    [Guid("C6659361-1625-4746-931C-36014B146678")]
    [ComVisible(true)]
    public class InvoicePdfGenerator : IInvoicePdfGenerator
    {
        #region Private Fields

        TranslationFile m_TranslationFile;
        InvoiceGenerationSettings m_Settings;

        #endregion

        #region Constructor & Public methods


        public InvoicePdfGenerator()
        {
            m_Settings = new InvoiceGenerationSettings();
        }

        public int PrintHi(string name)
        {
            return 99;
        }

        #endregion

        #region IInvoicePdfGenerator Members

        /// <summary>
        /// Loads the translation file from filePath and stores it in the settings, where the blocks
        /// read it.
        /// </summary>
        public void SetTranslationFile(string filePath)
        {
            m_TranslationFile = new TranslationFile(filePath);
            m_Settings.InvoiceTranslationFile = m_TranslationFile;
        }

        public byte[] DrawPdf(string invoiceXml, string isoLanguageName, CultureInfo uiCulture, string invoiceLayoutXml, string imageRootFolder, bool attachInvoiceXml = true)
        {
            XmlDocument invoiceXmlDocument = new XmlDocument();
            invoiceXmlDocument.XmlResolver = null;
            // A null resolver keeps the parser from resolving external DTDs or entities. Malformed
            // XML throws here, before any PDF is created.
            invoiceXmlDocument.LoadXml(invoiceXml);

            var isoLangName = isoLanguageName;

            // Maps the ISO name to the internal language value, which is used both for the
            // settings and for the page-number labels below.
            LanguageValue galmeliaLang = IsoLanguageConverter.ConvertToGalmeliaLanguage(isoLangName);
            m_Settings.InvoiceLanguage = new Language(galmeliaLang);
            m_Settings.UICulture = uiCulture;
            m_Settings.ImageRootFolder = imageRootFolder;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Disposing the Document closes it, which writes the PDF's final structure into
                // the stream. That is why ToArray is called only after this using block ends.
                using (Document document = new Document())
                {
                    // The writer has to be attached before Open so that the output goes to
                    // memoryStream.
                    PdfWriter writer = PdfWriter.GetInstance(document, memoryStream);

                    // add page number footer helper Page1/2

                    PageNumbersEventHelper pageNumbersPageEvent = new PageNumbersEventHelper(invoiceXml);
                    // Page and invoice labels are translated from Dutch keys; if
                    // SetTranslationFile was never called, this throws.
                    pageNumbersPageEvent.PageText = m_Settings.InvoiceTranslationFile.GetStringFromDutchKeyText("pagina", galmeliaLang);
                    pageNumbersPageEvent.InvoiceNumberText = m_Settings.InvoiceTranslationFile.GetStringFromDutchKeyText("Factuur", galmeliaLang);
			        writer.PageEvent  = pageNumbersPageEvent;
                    document.AddAuthor(@"Example Software - www.example-software.example");
                    // Zero margins make the GetTop, GetRight and GetBottom offsets relative to the
                    // page edges, which all of the layout arithmetic assumes.
                    document.SetMargins(0, 0, 0, 0);

                    // Must come before DirectContent is used and before any drawing.
                    document.Open();

                    PdfContentByte cb = writer.DirectContent;

                    // Arial from the Windows fonts folder, falling back to the winnt folder when
                    // c:\windows does not exist.
                    var fontLocation = @"c:\windows\fonts\arial.ttf";
                    if (!Directory.Exists(@"c:\windows"))
                    {
                        fontLocation = @"c:\winnt\fonts\arial.ttf";
                    }

                    // IDENTITY_H with embedding lets Unicode text be shown in this font, and the
                    // font is stored inside the PDF.
                    BaseFont font = BaseFont.CreateFont(fontLocation, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

                    m_Settings.Font = font;
                    m_Settings.DocumentLeftMargin = 20f;
                    m_Settings.DocumentTopMargin = 80f;
                    // With zero margins this is 70 points above the page bottom.
                    m_Settings.TopCoordinateFooter = document.GetBottom(m_Settings.DocumentLeftMargin + 50);

                    if (attachInvoiceXml)
                    {
                        // The array is sized at two bytes per character, and BlockCopy copies the
                        // serialized XML's UTF-16 code units byte for byte.
                        byte[] bytes = new byte[invoiceXmlDocument.InnerXml.Length * 2];
                        Buffer.BlockCopy(invoiceXmlDocument.InnerXml.ToCharArray(), 0, bytes, 0, bytes.Length);

                        // The bytes are embedded as an attachment named Invoice.xml.
                        PdfFileSpecification pdfFileSpec = PdfFileSpecification.FileEmbedded(writer, "", "Invoice.xml", bytes);
                        pdfFileSpec.AddDescription("Invoice XML File", false);
                        writer.AddFileAttachment(pdfFileSpec);
                    }

                    // The formatter receives the raw layout string and parses it itself.
                    InvoicePdfFormatter formatter = new InvoicePdfFormatter(document, writer, cb, m_Settings, invoiceLayoutXml);
                    
                    /* header block */
                    InvoiceHeaderBlock m_InvoiceHeader = new InvoiceHeaderBlock(invoiceXmlDocument);
                    formatter.InvoiceHeader = m_InvoiceHeader;

                    /* title block */
                    InvoiceTitleBlock title = new InvoiceTitleBlock(invoiceXmlDocument, m_Settings);
                    formatter.InvoiceTitle = title;

                    /* supplier block */
                    SupplierBlock supplier = new SupplierBlock(invoiceXmlDocument);
                    formatter.Supplier = supplier;

                    /* customer block */
                    CustomerBlock customer = new CustomerBlock(invoiceXmlDocument);
                    formatter.Customer = customer;

                    /* invoice/information number and date block */
                    InvoiceInformationBlock information = new InvoiceInformationBlock(invoiceXmlDocument);
                    formatter.InvoiceInformation = information;

                    /* invoice body block */
                    InvoiceBodyBlock body = new InvoiceBodyBlock(invoiceXmlDocument, m_Settings);
                    formatter.InvoiceBody = body;

                    /* footer block */
                    InvoiceFooterBlock footer = new InvoiceFooterBlock(invoiceXmlDocument);
                    formatter.InvoiceFooter = footer;

                    // Draws all the blocks in order. The document is still open here, and the
                    // bytes are complete only after the using block closes it.
                    formatter.Draw();
                }
                return memoryStream.ToArray();
            }
        }

        #endregion
    }

}
