/*
 * Lays out a whole invoice by running each block with a matching PDF formatter in a fixed order:
 * header, title, supplier, customer, information, body, footer. A running y coordinate starts at
 * the title position read from the layout XML. Each block's reported height is subtracted from it,
 * so every block begins below the previous one. Supplier and customer start at the same y, and the
 * cursor drops to whichever of them ends lower. All seven block properties must be set before
 * Draw, because each step calls its block without a null check.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Galmelia.Engine.Invoice.Interfaces;

namespace Galmelia.Engine.Invoice
{

    public class InvoicePdfFormatter : IInvoiceFormatter
    {
        #region Variabled Declarations

        private List<IInvoiceBlock> m_InvoiceBlocks;

        private readonly Document m_Document;
        private readonly PdfWriter m_PdfWriter;
        private PdfContentByte m_PdfContentByte;
        private InvoiceGenerationSettings m_InvoiceGenerationSettings;
        /// <summary>
        /// Parsed layout. It stays an empty document when no layout string was given, and the
        /// header and title lookups then find no entries.
        /// </summary>
        private XmlDocument InvoiceLayoutXml;

        private InvoiceHeaderBlock m_InvoiceHeader;
        private InvoiceTitleBlock m_InvoiceTitle;
        private CustomerBlock m_Customer;
        private SupplierBlock m_Supplier;
        private InvoiceInformationBlock m_InvoiceInformation;
        private InvoiceBodyBlock m_InvoiceBody;
        private InvoiceFooterBlock m_InvoiceFooter;

        /// <summary>
        /// Running y of the next block's top, in PDF points measured up from the page bottom.
        /// </summary>
        private float _topCoord;
        /// <summary>
        /// Shared top of the supplier and customer blocks, which sit side by side.
        /// </summary>
        private float entitiesTopCoord;

        #endregion

        #region Constructor & Public Propeties

        public InvoicePdfFormatter(Document document, PdfWriter pdfWriter, PdfContentByte pdfContentByte, InvoiceGenerationSettings invoiceGenerationSettings, string invoiceLayout)
        {
            m_Document = document;
            m_PdfWriter = pdfWriter;
            m_PdfContentByte = pdfContentByte;
            m_InvoiceGenerationSettings = invoiceGenerationSettings;
            m_InvoiceBlocks = new List<IInvoiceBlock>();

            InvoiceLayoutXml = new XmlDocument();
            // A null resolver keeps the layout parse from fetching external DTDs or entities.
            InvoiceLayoutXml.XmlResolver = null;
            // An empty layout is allowed; LoadXml is skipped and the document is left without a
            // root element.
            if (!string.IsNullOrEmpty(invoiceLayout))
            {
                InvoiceLayoutXml.LoadXml(invoiceLayout);
            }
        }

        public InvoiceTitleBlock InvoiceTitle
        {
            set { m_InvoiceTitle = value; }
        }

        public CustomerBlock Customer
        {
            set { m_Customer = value; }
        }

        public SupplierBlock Supplier
        {
            set { m_Supplier = value; }
        }

        public InvoiceInformationBlock InvoiceInformation
        {
            set { m_InvoiceInformation = value; }
        }

        public InvoiceBodyBlock InvoiceBody
        {
            set { m_InvoiceBody = value; }
        }

        public InvoiceFooterBlock InvoiceFooter
        {
            set { m_InvoiceFooter = value; }
        }

        public InvoiceHeaderBlock InvoiceHeader
        {
            set { m_InvoiceHeader = value; }
        }

        #endregion

        #region Public Member Methods

        public void Add(IInvoiceBlock invoiceBlock)
        {
            m_InvoiceBlocks.Add(invoiceBlock);
        }

        /// <summary>
        /// Draws the footer on the current page before starting a new one, so every page ended here
        /// gets its footer. Draw adds the last page's footer itself.
        /// </summary>
        public void NewPage()
        {
            DrawFooter();
            m_Document.NewPage();
        }

        /// <summary>
        /// The order matters: title sets _topCoord, supplier records entitiesTopCoord, customer
        /// reads it, and information and body continue from the lowered cursor. Example on an
        /// 842-point page: the title is at 762, which leaves 752. A supplier of height 100 and a
        /// customer of height 120 leave min(652, 632) = 632. The information block lowers it to 609
        /// for the body.
        /// </summary>
        public void Draw()
        {

            DrawHeader();
            DrawTitle();
            DrawSupplier();
            DrawCustomer();
            DrawInformation();
            DrawBody();
            DrawFooter();
        }

        #endregion

        #region Private Methods

        private void DrawHeader()
        {
            InvoiceBlockPdfFormatter headerFormatter = new InvoiceHeaderToPdfFormatter(m_Document, m_PdfContentByte, m_InvoiceGenerationSettings, InvoiceLayoutXml);
            // The cursor is not moved after the header.
            m_InvoiceHeader.Draw(headerFormatter as IInvoiceHeaderFormatter);
        }

        private void DrawTitle()
        {
            // With no layout entry this is 842 - 80 = 762 on an 842-point page.
            _topCoord = Get_Title_Top_Cord();

            InvoiceBlockPdfFormatter titleFormatter = new InvoiceTitleToPdfFormatter(m_PdfContentByte, m_InvoiceGenerationSettings);
            titleFormatter.TopCoord = _topCoord;
            
            m_InvoiceTitle.Draw(titleFormatter as IInvoiceBlockFormatter);

            // The title reports 10, so the supplier and customer start 10 points below the title
            // baseline.
            _topCoord -= titleFormatter.GetBlockHeightDrawn();
        }

        private void DrawSupplier()
        {
            // Stored before the supplier lowers _topCoord, so the customer can start at the same
            // height.
            entitiesTopCoord = _topCoord;

            InvoiceBlockPdfFormatter supplierFormatter = new SupplierToPdfFormatter(m_PdfContentByte, m_InvoiceGenerationSettings);
            supplierFormatter.TopCoord = entitiesTopCoord;

            m_Supplier.Draw(supplierFormatter as IInvoiceBlockFormatter);

            _topCoord -= supplierFormatter.GetBlockHeightDrawn();
        }

        private void DrawCustomer()
        {
            InvoiceBlockPdfFormatter customerFormatter = new CustomerToPdfFormatter(m_PdfContentByte, m_InvoiceGenerationSettings);
            customerFormatter.TopCoord = entitiesTopCoord;
            m_Customer.Draw(customerFormatter as ICustomerFormatter);

            // Keeps the lower of the two bottoms, so the next block clears both the supplier and
            // the customer.
            _topCoord = Math.Min(_topCoord, entitiesTopCoord - customerFormatter.GetBlockHeightDrawn());

        }

        private void DrawInformation()
        {
            InvoiceBlockPdfFormatter informationFormatter = new InvoiceInformationToPdfFormatter(m_PdfContentByte, m_InvoiceGenerationSettings);
            informationFormatter.TopCoord = _topCoord;
            m_InvoiceInformation.Draw(informationFormatter as IInvoiceInformationFormatter);

            _topCoord -= informationFormatter.GetBlockHeightDrawn(); 
        }

        private void DrawBody()
        {
            // Unlike the other formatters, the body formatter receives this object and the writer,
            // which gives it access to NewPage.
            InvoiceBlockPdfFormatter formatter = new InvoiceBodyToPdfFormatter(this, m_Document, m_PdfWriter, m_InvoiceGenerationSettings);
            formatter.TopCoord = _topCoord;

            m_InvoiceBody.Draw(formatter as IInvoiceBodyFormatter);
        }

        /// <summary>
        /// A new formatter is built on every call, so each footer drawn through NewPage gets its
        /// values from the block again.
        /// </summary>
        private void DrawFooter()
        {
            InvoiceBlockPdfFormatter formatter = new InvoiceFooterToPdfFormatter(m_Document, m_PdfContentByte, m_InvoiceGenerationSettings);
            m_InvoiceFooter.Draw(formatter as IInvoiceFooterFormatter);
        }

        /// <summary>
        /// Reads InvoiceLayout/Title/Coordinates/Top as points below the page top, with a default
        /// of 80. A non-integer value makes Convert.ToInt32 throw; the exception is swallowed and
        /// 80 remains. Example: a Top of 100 on an 842-point page gives 742.
        /// </summary>
        private float Get_Title_Top_Cord()
        {
            int topCoord = 80;

            try
            {
                if (InvoiceLayoutXml != null)
                {
                    XmlNode titleTopCoordNode = InvoiceLayoutXml.SelectSingleNode("./InvoiceLayout/Title/Coordinates/Top");
                    if (titleTopCoordNode != null)
                    {
                        topCoord = Convert.ToInt32(titleTopCoordNode.InnerText);
                    }
                }
            }
            catch
            {
            }

            // With zero margins, GetTop(0) is the page height.
            float top = m_PdfContentByte.PdfDocument.GetTop(0) - topCoord;
            return top;
        }

        #endregion
    }
}
