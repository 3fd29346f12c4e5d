/*
 * Places the header images listed in a layout XML onto the page at absolute positions. For each
 * InvoiceLayout/Header/Image entry it joins the Name with the image root folder and skips files
 * that do not exist. It then converts Top, Left, Width and Height to points and adds the scaled
 * image to the document. Without a layout document nothing is drawn. The block reports zero height
 * because it does not shift the text flow.
 */
using System;
using System.IO;
using System.Xml;

using iTextSharp.text;
using iTextSharp.text.pdf;

using Galmelia.Engine.Invoice.BaseClasses;
using Galmelia.Engine.Invoice.Interfaces;

namespace Galmelia.Engine.Invoice {

    /// <summary>
    /// Draws header – the images of the invoice layout to pdf.
    /// </summary>
    public class InvoiceHeaderToPdfFormatter : InvoiceBlockPdfFormatter, IInvoiceHeaderFormatter
    {

        #region Variabled Declarations

        private Document m_Document;
        private PdfContentByte m_PdfContentByte;
        private InvoiceGenerationSettings m_Settings;
        private XmlDocument m_layOutXml;

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Zero, because the images are placed absolutely; InvoicePdfFormatter does not move its
        /// cursor after the header.
        /// </summary>
        public override float GetBlockHeightDrawn()
        {
            return 0;
        }

        #endregion

        #region Constructor & Public methods

        public InvoiceHeaderToPdfFormatter(Document document, PdfContentByte pdfContentByte, InvoiceGenerationSettings invoiceGenerationSettings,  XmlDocument layOutXml)
        {
            m_Document = document;
            m_PdfContentByte = pdfContentByte;
            m_Settings = invoiceGenerationSettings;
            m_layOutXml = layOutXml;
        }

        #endregion

        #region IInvoiceHeaderFormatter Members

        public void OutputData()
        {
            if (m_layOutXml == null)
            {
                return;
            }

            // On a layout document that was never loaded (empty layout string) this returns an
            // empty list, so the loop does nothing.
            XmlNodeList imageItems = m_layOutXml.SelectNodes("./InvoiceLayout/Header/Image");

            foreach (XmlNode imageNode in imageItems)
            {
                var img = imageNode.SelectSingleNode("Name").InnerText;
                // Path.Combine returns img unchanged when img is already a rooted path, and the
                // root folder is then ignored.
                img = Path.Combine(m_Settings.ImageRootFolder,  img);

                // Missing image files are skipped silently instead of failing the whole invoice.
                if (!System.IO.File.Exists(img))
                {
                    continue;
                }

                // The layout's Top is measured downward from the page top, while PDF y grows
                // upward. For example, on an 842-point page a Top of 40 gives y 802.
                // SetAbsolutePosition takes the lower-left corner, so this y is where the image's
                // bottom edge lands.
                var top = m_Document.GetTop(0) - Convert.ToDouble(imageNode.SelectSingleNode("Coordinates/Top").InnerText);
                var left = Convert.ToDouble(imageNode.SelectSingleNode("Coordinates/Left").InnerText);
                var width = Convert.ToDouble(imageNode.SelectSingleNode("Width").InnerText);
                var height = Convert.ToDouble(imageNode.SelectSingleNode("Height").InnerText);

                Image ImageLogo = Image.GetInstance(new Uri(img));
                // ScaleToFit keeps the aspect ratio, so the image fits inside Width by Height
                // rather than filling it exactly.
                ImageLogo.ScaleToFit((float)width, (float)height);
                ImageLogo.SetAbsolutePosition((float)left, (float)top);

                m_Document.Add(ImageLogo);

            }
        }

        #endregion
    }

}
