using System;
using Galmelia.Engine.Invoice.BaseClasses;
using Galmelia.Engine.Invoice.Interfaces;
using Galmelia.Globalization;
using Galmelia.Core.Enums;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Galmelia.Engine.Invoice
{
    /// <summary>
    /// Formatter for Supplier block.
    /// The formatter performs all the work regarding output formatting to pdf. 
    /// </summary>
    public class SupplierToPdfFormatter : InvoiceBlockPdfFormatter, ISupplierFormatter
    {
        /// <summary>
        /// One constant gives both the leading passed to the column and the step used to work out
        /// the block height.
        /// </summary>
        const int lineHeightSupplier = 15;
        private PdfContentByte m_PdfContentByte;
        private InvoiceGenerationSettings m_InvoiceGenerationSettings;
        private float blockHeight;

        private string m_SupplierName = String.Empty;
        private string m_ContactName = String.Empty;
        private string m_StreetAndNumber = String.Empty;
        private string m_Zip = String.Empty;
        private string m_City = String.Empty;
        /// <summary>
        /// The country defaults to no country, so GetName still has an object to call when
        /// AddCountry is never used.
        /// </summary>
        private Core.Country m_Country = new Core.Country(Core.Enums.CountryValue.laNoCountry);
        private string m_VatNumber = String.Empty;
        private string m_TaxNumber = String.Empty;

        private float _documentHorizontalCenter;
        float _upperLeftCoord;
        float _upperTopCoord;
        float _lowerLeftCoord;
        float _lowerTopCoord;

        /// <summary>
        /// Constructor for the formatter
        /// </summary>
        public SupplierToPdfFormatter(PdfContentByte pdfContentByte, InvoiceGenerationSettings invoiceGenerationSettings)
        {
            //set up the instance variables. Sanitize inputs first
            if (pdfContentByte == null)
            {
                throw new ArgumentNullException("pdfContentByte", "No pdfContentByte found");
            }
            if (invoiceGenerationSettings == null){
                throw new ArgumentNullException("invoiceGenerationSettings", "No settings found");
            }
            m_PdfContentByte = pdfContentByte;
            m_InvoiceGenerationSettings = invoiceGenerationSettings;
        }

        #region ISupplierFormatter Members

        /// <summary>
        /// Keep the supplier name ready for output
        /// </summary>
        public void AddSupplierName(string supplierName)
        {
            m_SupplierName = supplierName;
        }

        /// <summary>
        /// Keep the street and number ready for output
        /// </summary>
        public void AddStreetAndNumber(string streetAndNumber)
        {
            m_StreetAndNumber = streetAndNumber;
        }

        /// <summary>
        /// Keep the Zip code ready for output
        /// </summary>
        public void AddZip(string zip)
        {
            m_Zip = zip;
        }

        /// <summary>
        /// Keep the city ready for output
        /// </summary>
        public void AddCity(string city)
        {
            m_City = city;
        }

        /// <summary>
        /// Keep the country ready for output
        /// </summary>
        public void AddCountry(Core.Country country)
        {
            m_Country = country;
        }

        /// <summary>
        /// Keep the VAT number ready for output
        /// </summary>
        public void AddVATNumber(string vatNumber)
        {
            m_VatNumber = vatNumber;
        }

        /// <summary>
        /// Keep the tax number ready for output
        /// </summary>
        public void AddTaxNumber(string taxNumber)
        {
            m_TaxNumber = taxNumber;
        }

        /// <summary>
        /// Keep the contact name
        /// </summary>
        /// <param name="contactName"></param>
        public void AddContactName(string contactName)
        {
            m_ContactName = contactName;
        }
        #endregion

        /// <summary>
        /// This measures the block with a dry run before anything is drawn, so OutputData can set
        /// the bottom edge from the real line count.
        /// </summary>
        private void DetermeBlockHeight()
        {
            //Calculate and prepare coördinates
            _documentHorizontalCenter = m_PdfContentByte.PdfDocument.GetRight(0) / 2;
            _upperLeftCoord = m_InvoiceGenerationSettings.DocumentLeftMargin;
            _upperTopCoord = m_TopCoord;
            // The column's second x edge sits one left margin short of the page centre, which
            // keeps the block in the left half.
            _lowerLeftCoord = _documentHorizontalCenter - m_InvoiceGenerationSettings.DocumentLeftMargin;
            // The bottom is 0 only while measuring, so the simulated run has the whole height
            // below the top to lay out in.
            _lowerTopCoord = 0;

            // Create a ColumnText object. Target canvas we are adding it to   
            ColumnText ct = new ColumnText(m_PdfContentByte);

            // Set the position where the text needs to be added   
            ct.SetSimpleColumn(_lowerLeftCoord, _lowerTopCoord, _upperLeftCoord, _upperTopCoord, lineHeightSupplier, Element.ALIGN_LEFT);

            AddSupplierDataToColumnText(ct);

            // Go(true) only simulates the layout, so nothing is drawn here and only LinesWritten
            // is used afterwards.
            ct.Go(true);

            // One extra line is added as spacing: 7 lines written give (7 + 1) * 15 = 120 points.
            blockHeight = (ct.LinesWritten + 1) * lineHeightSupplier;
        }

        /// <summary>
        /// The same ColumnText cannot be reused once Go has used its content, so this is called
        /// once for the measuring run and once for the drawing run.
        /// </summary>
        private void AddSupplierDataToColumnText(ColumnText aColumnText)
        {
            // prepare fonts we are going to use
            Font baseFontC8 = new Font(m_InvoiceGenerationSettings.Font, 10);
            // This is a separate Font object, so making it bold leaves baseFontC8 regular.
            Font baseFontC8Bold = new Font(m_InvoiceGenerationSettings.Font, 10);
            baseFontC8Bold.SetStyle("bold");

            String country;
            country = m_Country.GetName(m_InvoiceGenerationSettings.InvoiceLanguage.Value, m_InvoiceGenerationSettings.InvoiceTranslationFile);

            String leverancierString;
            // The heading is looked up by its Dutch key text in the translation file.
            leverancierString = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Leverancier", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
            
            // 'Supplier' heading text
            aColumnText.AddText(new Chunk(leverancierString + ":", baseFontC8Bold));
            // Each field ends with a newline so it takes its own line, and LinesWritten then
            // counts the fields.
            aColumnText.AddText(new Chunk(Environment.NewLine));

            // 'Supplier' data
            aColumnText.AddText(new Chunk(m_SupplierName, baseFontC8));
            aColumnText.AddText(new Chunk(Environment.NewLine));

            aColumnText.AddText(new Chunk(m_StreetAndNumber, baseFontC8));
            aColumnText.AddText(new Chunk(Environment.NewLine));

            aColumnText.AddText(new Chunk(m_Zip + " " + m_City, baseFontC8));
            aColumnText.AddText(new Chunk(Environment.NewLine));

            aColumnText.AddText(new Chunk(country, baseFontC8));
            aColumnText.AddText(new Chunk(Environment.NewLine));

            aColumnText.AddText(new Chunk(m_VatNumber, baseFontC8));
            aColumnText.AddText(new Chunk(Environment.NewLine));

            aColumnText.AddText(new Chunk(m_TaxNumber, baseFontC8));
        }

        /// <summary>
        /// Output the collected data with a iTextSharp.text.pdf.PdfContentByte the pdf formatter was init with.
        /// </summary>
        public void OutputData()
        {
            DetermeBlockHeight();
            // The bottom edge is moved up so the column is exactly the measured height below the
            // top.
            _lowerTopCoord = m_TopCoord - blockHeight;

            // Create a ColumnText object. Target canvas we are adding it to   
            ColumnText ct = new ColumnText(m_PdfContentByte);

            // Set the position where the text needs to be added   
            ct.SetSimpleColumn(_lowerLeftCoord, _lowerTopCoord, _upperLeftCoord, _upperTopCoord, lineHeightSupplier, Element.ALIGN_LEFT);

            AddSupplierDataToColumnText(ct);

            ct.Go();
        }

        /// <summary>
        /// Returns the actual height of the text block generated
        /// </summary>
        public override float GetBlockHeightDrawn()
        {
            return blockHeight;
        }
    }
}
