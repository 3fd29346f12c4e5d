/*
 * Lays out the customer block of an invoice on a PDF page with iTextSharp, optionally followed by
 * a smaller fiscal-representative block. The ICustomerFormatter methods only store values.
 * OutputData does all the drawing: it first lays each block out in a dry run to count its lines,
 * then uses that count to size the column and draws the block for real. The shared coordinate
 * fields and m_TopCoord are rewritten along the way, so TopCoord must be set before OutputData.
 * GetBlockHeightDrawn is meaningful only after OutputData.
 */
using System;
using iTextSharp.text.pdf;
using Galmelia.Core;
using Galmelia.Engine.Invoice.Interfaces;
using iTextSharp.text;
using Galmelia.Core.Enums;
using iTextSharp.text.xml.xmp;
using Galmelia.Engine.Invoice.BaseClasses;

namespace Galmelia.Engine.Invoice
{
    public class CustomerToPdfFormatter : InvoiceBlockPdfFormatter, ICustomerFormatter, IInvoiceBlockFormatter
    {
        /// <summary>
        /// Leading in points for each block; it also turns a line count into a block height.
        /// </summary>
        private const int lineHeightCustomer = 15;
        private const int lineHeightRepresentative = 12;
        private String m_CustomerName = string.Empty;
        private String m_ContactPerson = string.Empty;
        private String m_StreetAndNumber = string.Empty;
        private String m_Zip = string.Empty;
        private String m_City = string.Empty;
        private Country m_Country = new Country(CountryValue.laNoCountry);
        private String m_VatNumber = string.Empty;

        /// <summary>
        /// Set only by AddSecondCustomerName. While false, OutputData draws just the customer
        /// column and the representative height stays 0.
        /// </summary>
        private bool m_DisplayFiscalRepresentative = false;
        private String m_SecondCustomerName = string.Empty;
        private String m_SecondStreetAndNumber = string.Empty;
        private String m_SecondZipAndCity = string.Empty;
        private Country m_SecondCountry = new Country(CountryValue.laNoCountry);
        private String m_SecondVATNumber = string.Empty;

        /// <summary>
        /// Both heights stay 0 until OutputData, and GetBlockHeightDrawn returns their sum.
        /// </summary>
        private float blockHeight = 0;
        private float blockHeightFiscalRepresentative = 0;

        private PdfContentByte m_PdfContentByte = null;
        private InvoiceGenerationSettings m_InvoiceGenerationSettings = null;

        // Declare here all columns coordinates so that all methods within
        // this class have access to them, instead of having to create them in each method
        private float _upperLeftCoord = 0;
        /// <summary>
        /// The measuring methods set these coordinates, and OutputData then reuses them after
        /// moving the bottom edge to the measured height.
        /// </summary>
        private float _upperTopCoord = 0;
        private float _lowerLeftCoord = 0;
        private float _lowerTopCoord = 0;

        /// <summary>
        /// Both arguments are required, since every layout step reads the page and the settings.
        /// </summary>
        public CustomerToPdfFormatter(PdfContentByte pdfContentByte, InvoiceGenerationSettings invoiceGenerationSettings)
        {
            if (pdfContentByte == null)
            {
                throw new ArgumentNullException("pdfContentByte", "No pdfContentByte found");
            }
            if (invoiceGenerationSettings == null)
            {
                throw new ArgumentNullException("invoiceGenerationSettings", "No settings found");
            }

            m_PdfContentByte = pdfContentByte;
            m_InvoiceGenerationSettings = invoiceGenerationSettings;
        }

        #region ICustomerFormatter Members

        public void AddCustomerName(string customerName)
        {
            m_CustomerName = customerName;
        }

        public void AddStreetAndNumber(string streetAndNumber)
        {
            m_StreetAndNumber = streetAndNumber;
        }

        public void AddZip(string zip)
        {
            m_Zip = zip;
        }

        public void AddCity(string city)
        {
            m_City = city;
        }

        public void AddCountry(Country country)
        {
            m_Country = country;
        }

        public void AddVATNumber(string vatNumber)
        {
            m_VatNumber = vatNumber;
        }

        public void AddSecondCustomerName(string customerName)
        {
            // A null or empty name leaves the flag false, and a later call with an empty name
            // clears it again.
            m_SecondCustomerName = customerName;

            // As soon as this method is called we should know, that there is a second customer
            // thus we can append fiscal representative block right away
            m_DisplayFiscalRepresentative = !string.IsNullOrEmpty(m_SecondCustomerName);
        }

        public void AddSecondStreetAndNumber(string streetAndNumber)
        {
            m_SecondStreetAndNumber = streetAndNumber;
        }

        public void AddSecondZipAndCity(string zip)
        {
            m_SecondZipAndCity = zip;
        }

        public void AddSecondCountry(Country country)
        {
            m_SecondCountry = country;
        }

        public void AddSecondVATNumber(string vatNumber)
        {
            m_SecondVATNumber = vatNumber;
        }

        public void AddContactName(string contactName)
        {
            m_ContactPerson = contactName;
        }

        #endregion


        /// <summary>
        /// The column runs horizontally between half the page's right edge and the right edge less
        /// the left margin. Its bottom is set to 0, so the dry run never runs out of vertical room.
        /// </summary>
        private void DetermeBlockHeight()
        {
            _upperLeftCoord = m_PdfContentByte.PdfDocument.GetRight(0) / 2;
            _upperTopCoord = m_TopCoord;
            _lowerLeftCoord = m_PdfContentByte.PdfDocument.GetRight(0) - m_InvoiceGenerationSettings.DocumentLeftMargin;
            _lowerTopCoord = 0;

            // Now try to fill up the block to see how many lines will be required
            ColumnText aColumnText = new ColumnText(m_PdfContentByte);
            aColumnText.SetSimpleColumn(_lowerLeftCoord, _lowerTopCoord, _upperLeftCoord, _upperTopCoord, lineHeightCustomer, Element.ALIGN_LEFT);

            AddCustomerDataToColumnText(aColumnText);

            // Go(true) lays the text out without drawing it, so LinesWritten can be read. Example:
            // 6 lines gives (6 + 1) * 15 = 105 points; the extra line adds spacing.
            aColumnText.Go(true);
            
            // Remember how many lines were written in the column to adjust the block height
            blockHeight = (aColumnText.LinesWritten + 1) * lineHeightCustomer;
        }

        /// <summary>
        /// Reads m_TopCoord, which OutputData has already moved below the customer text, and counts
        /// lines at the 12-point leading.
        /// </summary>
        private void DetermeBlockHeightFiscalRepresentative()
        {
            _upperLeftCoord = m_PdfContentByte.PdfDocument.GetRight(0) / 2;
            _upperTopCoord = m_TopCoord;
            _lowerLeftCoord = m_PdfContentByte.PdfDocument.GetRight(0) - m_InvoiceGenerationSettings.DocumentLeftMargin;
            _lowerTopCoord = 0;

            // Now try to fill up the block to see how many lines will be required
            ColumnText aColumnText = new ColumnText(m_PdfContentByte);
            aColumnText.SetSimpleColumn(_lowerLeftCoord, _lowerTopCoord, _upperLeftCoord, _upperTopCoord, lineHeightRepresentative, Element.ALIGN_LEFT);

            AddFiscalRepresentativeToColumnText(aColumnText);

            aColumnText.Go(true);
            
            // Remember how many lines were written in the column to adjust the block height
            blockHeightFiscalRepresentative = (aColumnText.LinesWritten + 1) * lineHeightRepresentative;
        }

        /// <summary>
        /// Each ColumnText is used for one Go, so this content is added twice: once to measure and
        /// once to draw. The contact line appears only when it is non-empty, which changes the line
        /// count by one.
        /// </summary>
        private void AddCustomerDataToColumnText(ColumnText aColumnText)
        {
            String countryName = m_Country.GetName(m_InvoiceGenerationSettings.InvoiceLanguage.Value, m_InvoiceGenerationSettings.InvoiceTranslationFile);

            Font normalFont = new Font(m_InvoiceGenerationSettings.Font, 10);
            // Same size as the normal font; the bold style alone marks the heading.
            Font bigFont = new Font(m_InvoiceGenerationSettings.Font, 10);
            bigFont.SetStyle("bold");

            // Try to obtain Customer text
            String customerText = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Klant", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);

            // Write Customer text
            aColumnText.AddText(new Chunk(customerText + ":", bigFont));
            aColumnText.AddText(new Chunk(Environment.NewLine));

            aColumnText.AddText(new Chunk(m_CustomerName, normalFont));
            aColumnText.AddText(new Chunk(Environment.NewLine));
            if (!string.IsNullOrEmpty(m_ContactPerson))
            {
                aColumnText.AddText(new Chunk(m_ContactPerson, normalFont));
                aColumnText.AddText(new Chunk(Environment.NewLine));
            }
            aColumnText.AddText(new Chunk(m_StreetAndNumber, normalFont));
            aColumnText.AddText(new Chunk(Environment.NewLine));
            aColumnText.AddText(new Chunk(m_Zip + " " + m_City, normalFont));
            aColumnText.AddText(new Chunk(Environment.NewLine));
            aColumnText.AddText(new Chunk(countryName, normalFont));
            aColumnText.AddText(new Chunk(Environment.NewLine));
            aColumnText.AddText(new Chunk(m_VatNumber, normalFont));
        }

        /// <summary>
        /// Opens with a newline to leave a blank line under the customer text, and closes with
        /// another; all text is 8-point.
        /// </summary>
        private void AddFiscalRepresentativeToColumnText(ColumnText aColumnText)
        {
            Font fontNormal = new Font(m_InvoiceGenerationSettings.Font, 8);

            aColumnText.AddText(new Chunk(Environment.NewLine));

            // Try to obtain fiscal representative text
            String fiscalRepresentativeText = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Fiscaal vertegenwoordiger", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);

            // Write fiscal representative text
            aColumnText.AddText(new Chunk(fiscalRepresentativeText, fontNormal));
            aColumnText.AddText(new Chunk(Environment.NewLine));

            aColumnText.AddText(new Chunk(m_SecondCustomerName, fontNormal));
            aColumnText.AddText(new Chunk(Environment.NewLine));
            aColumnText.AddText(new Chunk(m_SecondStreetAndNumber, fontNormal));
            aColumnText.AddText(new Chunk(Environment.NewLine));
            aColumnText.AddText(new Chunk(m_SecondZipAndCity, fontNormal));
            aColumnText.AddText(new Chunk(Environment.NewLine));
            aColumnText.AddText(new Chunk(m_SecondCountry.GetName(m_InvoiceGenerationSettings.InvoiceLanguage.Value, m_InvoiceGenerationSettings.InvoiceTranslationFile), fontNormal));
            aColumnText.AddText(new Chunk(Environment.NewLine));
            aColumnText.AddText(new Chunk(m_SecondVATNumber, fontNormal));
            aColumnText.AddText(new Chunk(Environment.NewLine));
        }

        #region IInvoiceBlockFormatter Members

        /// <summary>
        /// Measures, then draws the customer block, then optionally measures and draws the
        /// representative block. Because this rewrites m_TopCoord, calling it a second time without
        /// resetting TopCoord draws lower on the page.
        /// </summary>
        public void OutputData()
        {
            DetermeBlockHeight();

            // The bottom edge comes from the measured height, so the real Go has exactly the room
            // the dry run used.
            _lowerTopCoord = m_TopCoord - blockHeight;

            // Actually, write the contents of customer block to pdf
            ColumnText aColumnText = new ColumnText(m_PdfContentByte);
            aColumnText.SetSimpleColumn(_lowerLeftCoord, _lowerTopCoord, _upperLeftCoord, _upperTopCoord, lineHeightCustomer, Element.ALIGN_LEFT);

            AddCustomerDataToColumnText(aColumnText);
            aColumnText.Go();

            // Check if fiscal representative block needs to be displayed
            if (m_DisplayFiscalRepresentative)
            {
                // The representative block starts one customer line above the customer column's
                // bottom, taking over the spare line, so that line is removed from blockHeight.
                // Example: top 700 and height 105 give a bottom of 595, so blockHeight becomes 90
                // and the new top is 610.
                blockHeight = blockHeight - lineHeightCustomer;
                _upperTopCoord = _lowerTopCoord + lineHeightCustomer;
                
                // Assign to this field so that the fiscal representative block starts below the customer block
                m_TopCoord = _upperTopCoord;

                // Measures again from the moved top. Example: 7 lines gives (7 + 1) * 12 = 96, so
                // the bottom is 610 - 96 = 514.
                DetermeBlockHeightFiscalRepresentative();

                _lowerTopCoord = m_TopCoord - blockHeightFiscalRepresentative;

                // Actually, write the contents of fiscal representative block to pdf
                ColumnText aFiscalRepresentativeColumnText = new ColumnText(m_PdfContentByte);
                aFiscalRepresentativeColumnText.SetSimpleColumn(_lowerLeftCoord, _lowerTopCoord, _upperLeftCoord, _upperTopCoord, lineHeightRepresentative, Element.ALIGN_LEFT);
    
                AddFiscalRepresentativeToColumnText(aFiscalRepresentativeColumnText);
                aFiscalRepresentativeColumnText.Go();
            }
        }

        /// <summary>
        /// Example: 90 + 96 = 186, which equals the starting top of 700 minus the final bottom of
        /// 514.
        /// </summary>
        public override float GetBlockHeightDrawn()
        {
            return blockHeight + blockHeightFiscalRepresentative;
        }

        #endregion
    }
}
