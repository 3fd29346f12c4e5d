/*
 * Lays out the body of an invoice PDF: a table of numbered item lines, discounts, VAT subtotals,
 * invoice totals and several kinds of notes, placed band by band with page breaks. Callers queue
 * lines with AddInvoiceLineData, may set the currency shown in the column headings with
 * SetCurrency, and then call OutputData once. OutputData builds one PdfPTable with 7 or 8 columns,
 * adds the header rows, and then walks the queued lines in order. A dedicated Add… method appends
 * each line's rows to that same table. WriteLines then draws only the rows added since its
 * previous call, starting a new page through the owning InvoicePdfFormatter when the band would
 * reach the footer. The fields m_LineVerticalPosition, m_LinesDrawn and m_InvoiceLinesIterator
 * carry the layout state between those calls.
 */
using System;
using System.Collections.Generic;
using Galmelia.Engine.Invoice.BaseClasses;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using Galmelia.Core;
using Galmelia.Core.Enums;
using Galmelia.Engine.Invoice.Interfaces;
using Galmelia.Engine.Invoice.Enums;

namespace Galmelia.Engine.Invoice
{
    /// <summary>
    /// Every row-building method must add cells whose colspans add up to GetColumnCount(), so that
    /// each logical line fills whole table rows. A left-bordered cell from FormatTotalsCell always
    /// closes the row, which keeps the vertical line before the totals column unbroken down the
    /// page.
    /// </summary>
    public class InvoiceBodyToPdfFormatter : InvoiceBlockPdfFormatter, IInvoiceBodyFormatter
    {
        
        /// <summary>
        /// The owning formatter, used here only to start a new page when the next band of rows
        /// would reach the footer.
        /// </summary>
        private InvoicePdfFormatter         m_InvoiceFormatter;
        private InvoiceGenerationSettings   m_InvoiceGenerationSettings;
        /// <summary>
        /// The real output target; rows are drawn on m_PdfWriter.DirectContent at absolute
        /// coordinates rather than added to the document flow.
        /// </summary>
        private Document                    m_Document;
        private PdfWriter                   m_PdfWriter;
        /// <summary>
        /// Lines are rendered in the order they were added, so the caller controls where totals,
        /// notes and stamps appear.
        /// </summary>
        private List<InvoiceLineData>       m_InvoiceLines;
        /// <summary>
        /// Set by CalculateIsReductionColumnVisible and read by GetColumnCount; every colspan and
        /// width array depends on it, so it must be computed before any cell is added.
        /// </summary>
        private bool                        m_DisplayReductionColumn;
        /// <summary>
        /// Ensures that only the first user note line is preceded by a blank spacer row.
        /// </summary>
        private bool                        isFirstUserMentioningAdded = false;
        /// <summary>
        /// Starts true so that only the first additional note line gets a blank spacer row;
        /// AddAdditionalMentioningsInvoiceLineData clears it after each call.
        /// </summary>
        private bool isFirstAdditionalMentioning = true;

        /// <summary>
        /// Top draws a band right where the previous one ended; Bottom first pads with blank rows
        /// so the band lands just above the footer.
        /// </summary>
        private enum Align { Top, Bottom };
        /// <summary>
        /// Only used to label the amount columns in the header; it defaults to euro in the
        /// constructor.
        /// </summary>
        private Currency m_Currency;

        /// <summary>
        /// Kept as a field rather than a loop local so that NextLineHasTotalsForCurrency2 can peek
        /// at the line after the one being rendered.
        /// </summary>
        private int m_InvoiceLinesIterator;

        /// <summary>
        /// A PDF y coordinate, where larger values are higher on the page; it decreases by each
        /// drawn band's height and is reset to the top margin after a page break.
        /// </summary>
        private float m_LineVerticalPosition;
        private int m_LinesDrawn;         // how many rows of the invoice lines table are drawn (used to spread them clean over pages)

        /// <summary>
        /// Only stores collaborators; nothing is drawn until OutputData runs.
        /// </summary>
        public InvoiceBodyToPdfFormatter(InvoicePdfFormatter invoicePdfFormatter,
                                            Document document, 
                                                PdfWriter pdfWriter, 
                                                InvoiceGenerationSettings invoiceGenerationSettings)
        {
            m_InvoiceFormatter = invoicePdfFormatter;
            m_InvoiceGenerationSettings = invoiceGenerationSettings;
            m_Document = document;
            m_PdfWriter = pdfWriter;
            m_InvoiceLines = new List<InvoiceLineData>();
            // The euro default stays in effect unless SetCurrency is called before OutputData.
            m_Currency = new Currency(CurrencyValue.cuEUR
                );
        }

        /// <summary>
        /// The single entry point that draws the body; it must run after all lines are queued,
        /// because the reduction column decision scans the whole list up front.
        /// </summary>
        public void OutputData()
        {
            // Drawing starts at m_TopCoord on the current page; every later row position is
            // derived from this by subtracting band heights.
            m_LineVerticalPosition = m_TopCoord;
            // Only the header rows are added here; they are drawn together with the first line's
            // rows in that line's WriteLines call, because m_LinesDrawn is still zero then.
            PdfPTable invoiceLinesTable = CreateInvoiceLinesPdfTable();
            AddInvoiceLinesHeader(invoiceLinesTable);
            AddInvoiceLinesData(invoiceLinesTable);
        }

        /// <summary>
        /// Builds an empty table with the current column layout; FillPageWithEmptyRows also uses it
        /// to get a table with identical widths for its padding rows.
        /// </summary>
        private PdfPTable CreateInvoiceLinesPdfTable()
        {
            // This must come before GetColumnCount so that the column count, widths and later
            // colspans all agree.
            CalculateIsReductionColumnVisible();
            PdfPTable invoiceLinesTable = new PdfPTable(GetColumnCount());
            invoiceLinesTable.DefaultCell.HorizontalAlignment = Element.ALIGN_CENTER;
            invoiceLinesTable.DefaultCell.BorderWidth = 0F;
            float[] values;
            // Widths are relative and sum to 100 in both layouts. The 8-column layout narrows the
            // description-side columns to make room for the reduction percentage.
            if (m_DisplayReductionColumn)
                values = new float[8] { 4, 15, 13, 11, 12, 15, 15, 15 };
            else
                values = new float[7] { 4, 16, 16, 16, 16, 16, 16 };
            invoiceLinesTable.SetWidths(values);
            // The table spans from the document's right bound less twice the left margin and is
            // drawn at x = left margin. For example, a right bound of 595 and a margin of 30 give
            // 535 points, so in the 7-column layout the number column gets 4% (21.4) and each
            // other column gets 85.6.
            invoiceLinesTable.TotalWidth = m_Document.GetRight(0) - (2*m_InvoiceGenerationSettings.DocumentLeftMargin);
            return invoiceLinesTable;
        }

        /// <summary>
        /// Only queues the line; duplicates are kept and rendered twice.
        /// </summary>
        public void AddInvoiceLineData(InvoiceLineData invoiceLineData)
        {
            m_InvoiceLines.Add(invoiceLineData);
        }

        /// <summary>
        /// Only affects the header labels, so it has to be called before OutputData.
        /// </summary>
        public void SetCurrency(Currency currency)
        {
            m_Currency = currency;
        }
        
        /// <summary>
        /// The reduction column is shown when at least one item of any line has type Reduction; the
        /// scan returns at the first hit, and an empty list leaves the column hidden.
        /// </summary>
        private void CalculateIsReductionColumnVisible()
        {
            foreach (var invoiceLine in m_InvoiceLines)
            {
                foreach (var invoiceLineDataItem in invoiceLine.Items)
                {
                    if (invoiceLineDataItem.DataItemType == InvoiceLineDataItemType.Reduction)
                    {
                        m_DisplayReductionColumn = true;
                        return;
                    }
                }
            }
            m_DisplayReductionColumn = false;
        }

        /// <summary>
        /// Produces two header rows: a number cell with the description heading spanning the rest,
        /// and then the column headings whose count matches GetColumnCount().
        /// </summary>
        private void AddInvoiceLinesHeader(PdfPTable invoiceLinesTable)
        {
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);

            // Heading texts are Dutch keys passed through TranslateString, so the printed words
            // follow the invoice language.
            PdfPCell header = new PdfPCell(new Phrase(TranslateString("Nr"), font));
            header.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(header);

            // The trailing newline and space make this heading two text lines tall, so the first
            // header row gets extra height.
            header = new PdfPCell(new Phrase(" " + TranslateString("Omschrijving") + Environment.NewLine + " " , font));
            // The number cell plus this span fill the first header row: 1 + (7 − 1) = 7 columns,
            // or 8 with the reduction column.
            header.Colspan = GetColumnCount() - 1;
            header.HorizontalAlignment = Element.ALIGN_LEFT;
            invoiceLinesTable.AddCell(header);

            //totals
            header = new PdfPCell(new Phrase(string.Empty, font));
            header.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(header);

            header = new PdfPCell(new Phrase(TranslateString("Aantal"), font));
            header.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(header);

            // Each amount heading shows the currency text on a second line, taken from m_Currency
            // as it is at this moment.
            header = new PdfPCell(new Phrase(TranslateString("Eenheidsprijs") + Environment.NewLine  + String.Format("({0})",m_Currency.AsText()), font));
            header.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(header);
            // The reduction heading is the only conditional cell, which keeps the second header
            // row at exactly GetColumnCount() cells.
            if (m_DisplayReductionColumn)
            {
                header = new PdfPCell(new Phrase(TranslateString("Korting") + " (%)", font));
                header.BorderWidth = 0.5F;
                invoiceLinesTable.AddCell(header);
            }

            header = new PdfPCell(new Phrase(TranslateString("BTW") + " (%)", font));
            header.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(header);

            header = new PdfPCell(new Phrase(TranslateString("excl. BTW") + Environment.NewLine + String.Format("({0})", m_Currency.AsText()), font));
            header.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(header);

            header = new PdfPCell(new Phrase(TranslateString("Bedrag BTW") + Environment.NewLine + String.Format("({0})", m_Currency.AsText()), font));
            header.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(header);

            header = new PdfPCell(new Phrase(TranslateString("Totalen") + Environment.NewLine + string.Format("({0})", m_Currency.AsText()), font));
            header.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(header);
        }

        /// <summary>
        /// Dispatches each queued line by type to its row builder and then draws the rows it added.
        /// Only InvoiceTotal lines are written with Bottom alignment.
        /// </summary>
        private void AddInvoiceLinesData(PdfPTable invoiceLinesTable)
        {
            // Resetting the shared iterator matters because NextLineHasTotalsForCurrency2 reads it
            // while a line is being built.
            m_InvoiceLinesIterator = 0;
            for (;m_InvoiceLinesIterator < m_InvoiceLines.Count; m_InvoiceLinesIterator++)
            {
                InvoiceLineData invoiceLine = m_InvoiceLines[m_InvoiceLinesIterator];
                switch (invoiceLine.LineType)
                {
                    case InvoiceLineDataType.Item:
                        AddItemInvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.Disconto:
                        AddDiscontoInvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.VATRateTotal:
                        AddVATRateTotalsInvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.VATRateTotalCurrency2:
                        AddVATRateTotalsCurrency2InvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.InvoiceTotal:
                        AddInvoiceTotalsInvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Bottom);
                        break;
                    case InvoiceLineDataType.TransactionDate:
                        AddTransactionDateInvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.ReferenceInvoiceNumber:
                        AddReferenceInvoiceNumberLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.Mentionings:
                        AddMentioningsInvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.AdditionalMentionings:
                        AddAdditionalMentioningsInvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.UserMentionings:
                        AddUserMentioningsInvoiceLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.CarProperties:
                        AddCarPropertiesLineData(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    case InvoiceLineDataType.BEExportStamp:
                        AddBEExportStamp(invoiceLinesTable, invoiceLine);
                        WriteLines(invoiceLinesTable, Align.Top);
                        break;
                    // Line types without a case add no rows and trigger no drawing.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Draws only the rows added since the previous call and keeps them together as one band.
        /// It first measures the band on a throwaway in-memory PDF; if the band would reach the
        /// footer, it starts a new page before drawing for real.
        /// </summary>
        private void WriteLines(PdfPTable pdfpTable, Align align)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The scratch document and writer exist only so WriteSelectedRows can lay out the
                // rows and give the copied table a real TotalHeight without drawing anything on
                // the real page.
                Document writeRowsDocument = new Document();
                PdfWriter writer = PdfWriter.GetInstance(writeRowsDocument, memoryStream);
                writeRowsDocument.Open();
                try
                {
                    // The rows are deleted from a copy so that the original table keeps every row;
                    // later calls still address new rows by index from m_LinesDrawn.
                    PdfPTable tempTable = new PdfPTable(pdfpTable);
                    // Removing the first m_LinesDrawn rows leaves only the new band. For example,
                    // with 2 header rows and 2 item rows already drawn and 2 more just added, 4
                    // deletions leave the 2 new rows.
                    for (int i = 0; i < m_LinesDrawn; i++)
                    {
                        tempTable.DeleteRow(0);
                    }

                    // Writing to the scratch writer is what computes the band's row heights. This
                    // call has no visible output.
                    tempTable.WriteSelectedRows(0, -1, m_InvoiceGenerationSettings.DocumentLeftMargin, m_LineVerticalPosition, writer.DirectContent);

                    // The band moves to a new page when its bottom would touch or pass the
                    // footer's top. It is never split across pages.
                    if ((m_LineVerticalPosition - tempTable.TotalHeight) <= m_InvoiceGenerationSettings.TopCoordinateFooter)
                    {
                        m_InvoiceFormatter.NewPage();
                        m_LineVerticalPosition = m_Document.GetTop(m_InvoiceGenerationSettings.DocumentTopMargin);
                    }

                    // Padding is applied after any page break, so the invoice totals end up just
                    // above the footer of the page they are actually printed on.
                    if (align == Align.Bottom)
                    {
                        FillPageWithEmptyRows(pdfpTable);
                    }

                    // Draws the same new rows on the real page at the current position; passing -1
                    // as the end row means through the last row.
                    pdfpTable.WriteSelectedRows(m_LinesDrawn, -1, m_InvoiceGenerationSettings.DocumentLeftMargin, m_LineVerticalPosition, m_PdfWriter.DirectContent);

                    // The height measured on the scratch copy is reused as the distance moved
                    // down.
                    m_LineVerticalPosition -= tempTable.TotalHeight;

                    // After this line every row in the table counts as drawn, including the header
                    // rows, so the next call starts after them.
                    m_LinesDrawn = pdfpTable.Rows.Count;
                }
                finally
                {
                    // Closing in finally releases the scratch document even if layout throws; its
                    // bytes in the memory stream are discarded.
                    writeRowsDocument.Close();
                }
            }
        }

        /// <summary>
        /// Pushes the pending band down by drawing blank rows until only about enough room for that
        /// band is left above the footer.
        /// </summary>
        private void FillPageWithEmptyRows(PdfPTable pdfpTable)
        {
            // The number of rows in the band about to be drawn, which is used to estimate how much
            // room it needs.
            int linesToTop = pdfpTable.Rows.Count - m_LinesDrawn;
            // A separate table with the same columns holds one blank row that can be drawn
            // repeatedly without adding rows to the main table.
            PdfPTable emptyLineTable = CreateInvoiceLinesPdfTable();
            InsertEmptyLine(emptyLineTable);

            // The reserve assumes 15 points per pending row plus one extra row. For example, with
            // the footer top at 100 and 4 pending rows, blank rows are drawn while the position is
            // above 175.
            while ((m_LineVerticalPosition) > (m_InvoiceGenerationSettings.TopCoordinateFooter + ((linesToTop * 15) + 15)))
            {
                emptyLineTable.WriteSelectedRows(0, 1, m_InvoiceGenerationSettings.DocumentLeftMargin, m_LineVerticalPosition, m_PdfWriter.DirectContent);
                m_LineVerticalPosition -= emptyLineTable.TotalHeight;
            }
        }
        
        /// <summary>
        /// An item takes two rows: the line number with the description across the middle columns,
        /// and then quantity, price, optional reduction, VAT rate, the amounts and the line total.
        /// </summary>
        private void AddItemInvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);

            // The alignment is set on the table's DefaultCell, so it stays in effect for the later
            // line types that add plain phrases without setting it themselves.
            invoiceLinesTable.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;

            string value = GetLineDataItemValue(InvoiceLineDataItemType.LineNumber, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(value, font));

            value = GetLineDataItemValue(InvoiceLineDataItemType.Description, invoiceLine);
            PdfPCell cell = new PdfPCell(new Phrase(value, font));
            // The number cell, this span and the closing totals cell make exactly one row: 1 + (n
            // − 2) + 1 = n.
            cell.Colspan = GetColumnCount() - 2;
            cell.BorderWidth = 0;
            invoiceLinesTable.AddCell(cell);

            // This empty totals cell ends the first row and keeps the totals column's left border
            // running past the description.
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            // The second row begins with a blank under the line number column.
            invoiceLinesTable.AddCell(new Phrase (string.Empty, font));


            value = GetLineDataItemValue(InvoiceLineDataItemType.Quantity, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase (value, font));

            // Everything from the price onward is right-aligned, as amounts are; this setting
            // carries over to the next line types.
            invoiceLinesTable.DefaultCell.HorizontalAlignment = Element.ALIGN_RIGHT;

            value = GetLineDataItemValue(InvoiceLineDataItemType.Price, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(value, font));

            // The value is read even when the column is hidden, but a cell is added only when the
            // column exists, which keeps the cell count equal to the column count.
            value = GetLineDataItemValue(InvoiceLineDataItemType.Reduction, invoiceLine);
            if (m_DisplayReductionColumn)
            {
                invoiceLinesTable.AddCell(new Phrase(value, font));
            }
            
            value = GetLineDataItemValue(InvoiceLineDataItemType.VATRate, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(value, font));

            value = GetLineDataItemValue(InvoiceLineDataItemType.VATAmountExclVAT, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(value, font));

            value = GetLineDataItemValue(InvoiceLineDataItemType.VATAmount, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(value, font));

            value = GetLineDataItemValue(InvoiceLineDataItemType.Total, invoiceLine);
            cell = new PdfPCell(new Phrase(value, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);
            
        }

        #region Formatting of cells based on where they are located
        //Formatting of a cell which is holding totals amounts
        private void FormatTotalsCell(PdfPCell cell)
        {
            // Only the left border is drawn. Each row ending with such a cell produces one
            // continuous vertical line in front of the totals column.
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell.BorderWidthLeft = 0.5F;
            cell.BorderWidthTop = 0;
            cell.BorderWidthRight = 0;
            cell.BorderWidthBottom = 0;
        }
        #endregion

        /// <summary>
        /// Renders a payment discount as one row. The percentage label sits in the quantity column
        /// and the amount appears both under the amount-excluding-VAT heading and in the totals
        /// column.
        /// </summary>
        private void AddDiscontoInvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);

            invoiceLinesTable.DefaultCell.HorizontalAlignment = Element.ALIGN_LEFT;
            // The first cell leaves the line number column blank.
            invoiceLinesTable.AddCell(new Phrase(string.Empty,font));

            string discontoPercentage = GetLineDataItemValue(InvoiceLineDataItemType.DiscontoPercentage, invoiceLine);
            // A missing percentage item yields an empty string, so the label then ends in a bare
            // "%".
            string description = String.Format("{0} {1}%", TranslateString("Disconto"), discontoPercentage);

            invoiceLinesTable.AddCell(new Phrase(description, font));

            // The remaining plain cells are right-aligned; the empty one here sits under the unit
            // price heading.
            invoiceLinesTable.DefaultCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            invoiceLinesTable.AddCell(new Phrase(string.Empty, font));
            if (m_DisplayReductionColumn)
            {
                invoiceLinesTable.AddCell(new Phrase(string.Empty, font));//Reduction
            }
            invoiceLinesTable.AddCell(new Phrase(string.Empty, font)); //Vat


            // The same formatted amount fills the excl. VAT column and the totals column; the VAT
            // amount column stays blank.
            var discontoAmount = GetLineDataItemValue(InvoiceLineDataItemType.DiscontoAmount, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(discontoAmount, font));

            invoiceLinesTable.AddCell(new Phrase(string.Empty, font));

            PdfPCell cell = new PdfPCell(new Phrase(discontoAmount, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            
        }

        /// <summary>
        /// Renders one VAT-rate subtotal between blank spacer rows. When a second-currency subtotal
        /// follows, the trailing spacer is left to that line, so the two rows stay adjacent.
        /// </summary>
        private void AddVATRateTotalsInvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            // The blank row separates the subtotal from the lines above it.
            InsertEmptyLine(invoiceLinesTable);
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);

            // This cell takes its alignment from whatever the DefaultCell was last set to, which
            // is right after any item or discount line.
            invoiceLinesTable.AddCell(new Phrase (string.Empty , font));

            string percentage = GetLineDataItemValue(InvoiceLineDataItemType.VATRateTotalsPercentage, invoiceLine);
            string totalsAt = String.Format("{0} {1}% ", TranslateString("Totaal "), percentage);
            PdfPCell cell = new PdfPCell(new Phrase (totalsAt, font));
            // The bordered label spans the quantity and unit price columns; with the following
            // blanks, the row still adds up to n cells (1 + 2 + 1 [+1] + 3).
            cell.Colspan = 2;
            cell.BorderWidth = 0.5F;
            invoiceLinesTable.AddCell(cell);
            // This blank falls in the VAT rate column; in the 8-column layout the next blank fills
            // the reduction column first.
            invoiceLinesTable.AddCell(new Phrase (string.Empty));
            if (m_DisplayReductionColumn)
            {
                invoiceLinesTable.AddCell(new Phrase (string.Empty));
            }

            var VATRateTotalsAmountExclVAT = GetLineDataItemValue(InvoiceLineDataItemType.VATRateTotalsAmountExclVAT, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(VATRateTotalsAmountExclVAT, font));

            var VATRateTotalsAmountVAT = GetLineDataItemValue(InvoiceLineDataItemType.VATRateTotalsAmountVAT, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(VATRateTotalsAmountVAT, font));

            var VATRateTotalsTotalAmount = GetLineDataItemValue(InvoiceLineDataItemType.VATRateTotalsTotalAmount, invoiceLine);
            cell = new PdfPCell(new Phrase(VATRateTotalsTotalAmount, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);
            // Example: for lines [Item, VATRateTotal, VATRateTotalCurrency2] with the iterator at
            // 1, the next line is the second-currency subtotal, so no blank row is added here.
            if (!NextLineHasTotalsForCurrency2())
            {
                InsertEmptyLine(invoiceLinesTable);
            }
        }

        /// <summary>
        /// Looks one entry ahead in the queued lines through the shared iterator. At the last line
        /// the bounds check fails and the result is false.
        /// </summary>
        private bool NextLineHasTotalsForCurrency2()
        {
            bool retVal = false;
            // Count must exceed iterator + 1 for a next line to exist; for example, 3 lines and
            // iterator 2 gives false.
            if (m_InvoiceLines.Count > (m_InvoiceLinesIterator + 1))
            {
                var nextLine = m_InvoiceLines[m_InvoiceLinesIterator + 1];
                if (nextLine.LineType == InvoiceLineDataType.VATRateTotalCurrency2)
                {
                    return true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Adds the second-currency amounts under the excl. VAT and VAT columns of the subtotal
        /// just above, each shown as "(amount currency)", and then a spacer row.
        /// </summary>
        public void AddVATRateTotalsCurrency2InvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);
            
            PdfPCell cell = new PdfPCell(new Phrase(string.Empty, font));
            // This blank spans the first four columns; with the optional reduction blank and the
            // three cells that follow, the row fills n columns.
            cell.Colspan = 4;
            cell.BorderWidth = 0;
            invoiceLinesTable.AddCell(cell);

            // A missing Currency2 item gives an empty currency text, so the amounts are then shown
            // with only a trailing space inside the parentheses.
            if (m_DisplayReductionColumn)
            {
                invoiceLinesTable.AddCell(new Phrase(string.Empty));
            }

            var currencyValue = GetLineDataItemValue(InvoiceLineDataItemType.Currency2, invoiceLine);

            var VATRateTotalsAmountExclVAT = GetLineDataItemValue(InvoiceLineDataItemType.VATRateTotalsAmountExclVAT, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(String.Format("({0} {1})", VATRateTotalsAmountExclVAT, currencyValue), font));

            var VATRateTotalsAmountVAT = GetLineDataItemValue(InvoiceLineDataItemType.VATRateTotalsAmountVAT, invoiceLine);
            invoiceLinesTable.AddCell(new Phrase(String.Format("({0} {1})", VATRateTotalsAmountVAT, currencyValue), font));

            cell = new PdfPCell(new Phrase(string.Empty));
            FormatTotalsCell(cell);
            
            invoiceLinesTable.AddCell(cell);

            // This spacer replaces the one AddVATRateTotalsInvoiceLineData skipped when it saw
            // this line coming.
            InsertEmptyLine(invoiceLinesTable);

        }

        /// <summary>
        /// Renders the invoice total row, and optionally a second-currency row and the
        /// cash-discount rows. Which parts appear depends only on which data items the line
        /// carries, not on their values.
        /// </summary>
        private void AddInvoiceTotalsInvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);
            // Cash-discount rows are shown when an InvoiceTotalsDisconto item is present, even if
            // its value is empty.
            bool fromRenderOption = IsLineDataItemSubmitted(InvoiceLineDataItemType.InvoiceTotalsDisconto, invoiceLine);
            // Second-currency rows are added when a Currency2 item is present.
            bool invoiceLineCurrency2 = IsLineDataItemSubmitted(InvoiceLineDataItemType.Currency2, invoiceLine);
            string currencyValue = GetLineDataItemValue(InvoiceLineDataItemType.Currency2, invoiceLine);
            // The first row is a blank number cell, the "Totaal factuur" label over three columns,
            // an optional reduction blank and three amounts: 1 + 3 (+1) + 3 = n.
            PdfPCell cell = new PdfPCell(new Phrase(string.Empty, font));
            cell.BorderWidth = 0;
            invoiceLinesTable.AddCell(cell);

            cell = new PdfPCell(new Phrase(TranslateString("Totaal factuur"), font));
            cell.BorderWidth = 0;
            cell.Colspan = 3;
            invoiceLinesTable.AddCell(cell);

            if (m_DisplayReductionColumn)
            {
                cell = new PdfPCell(new Phrase(string.Empty, font));
                cell.BorderWidth = 0;
                invoiceLinesTable.AddCell(cell);
            }

            var invoiceTotalsAmountExclVAT = GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsAmountExclVAT, invoiceLine);
            cell = new PdfPCell(new Phrase(invoiceTotalsAmountExclVAT, font));
            cell.BorderWidth = 0;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            invoiceLinesTable.AddCell(cell);

            

            var invoiceTotalsAmountVAT = GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsAmountVAT, invoiceLine);
            cell = new PdfPCell(new Phrase(invoiceTotalsAmountVAT, font));
            cell.BorderWidth = 0;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            invoiceLinesTable.AddCell(cell);

            var invoiceTotalsTotalAmount = GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsTotalAmount, invoiceLine);
            cell = new PdfPCell(new Phrase(invoiceTotalsTotalAmount, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            // The second-currency row puts the three amounts under the same three columns as the
            // row above, each wrapped as "(amount currency)".
            if (invoiceLineCurrency2)
            {
                cell = new PdfPCell(new Phrase(string.Empty, font));
                cell.BorderWidth = 0;
                // n − 3 leaves room for exactly the three amount cells that follow.
                cell.Colspan = GetColumnCount() - 3;
                invoiceLinesTable.AddCell(cell);

                var invoiceTotalsAmountExclVATCurrency2 = GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsAmountExclVATCurrency2, invoiceLine);
                var value = string.Format("({0} {1})",invoiceTotalsAmountExclVATCurrency2, currencyValue);
                cell = new PdfPCell(new Phrase(value, font));
                cell.BorderWidth = 0;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                invoiceLinesTable.AddCell(cell);

                var invoiceTotalsAmountVATCurrency2 = GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsAmountVATCurrency2, invoiceLine);
                value = string.Format("({0} {1})", invoiceTotalsAmountVATCurrency2, currencyValue);
                cell = new PdfPCell(new Phrase(value, font));
                cell.BorderWidth = 0;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                invoiceLinesTable.AddCell(cell);
                
                var invoiceTotalsTotalAmountCurrency2 = GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsTotalAmountCurrency2, invoiceLine);
                value = string.Format("({0} {1})", invoiceTotalsTotalAmountCurrency2, currencyValue);
                cell = new PdfPCell(new Phrase(value, font));
                FormatTotalsCell(cell);
                invoiceLinesTable.AddCell(cell);
            }
            
            // The cash-discount part adds a labelled row with the discount amount and a row with
            // the amount payable in cash. Each is followed by its second-currency row when that
            // currency is present.
            if (fromRenderOption == true)
            {
                // In the 8-column layout a leading blank is needed, because the label spans a
                // fixed 6 columns and the totals cell takes the last one.
                if (m_DisplayReductionColumn)
                {
                    invoiceLinesTable.AddCell(new Phrase(string.Empty));
                }

                Phrase phrase = new Phrase(string.Format("{0} {1}%. {2}",
                TranslateString("Disconto"),
                GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsDisconto, invoiceLine),
                TranslateString(" Af te trekken bij contante betaling")),
                font);
                cell = new PdfPCell(phrase);
                cell.BorderWidth = 0;
                // A span of 6 plus the totals cell is 7 columns, which fills the 7-column layout
                // outright and the 8-column one together with the leading blank.
                cell.Colspan = 6;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                invoiceLinesTable.AddCell(cell);
                cell = new PdfPCell(new Phrase(GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsTotalAmountDisconto, invoiceLine), font));
                FormatTotalsCell(cell);
                invoiceLinesTable.AddCell(cell);

                // The second-currency discount row uses one wide blank and the totals cell, so
                // only the discount amount is repeated.
                if (invoiceLineCurrency2)
                {
                    cell = new PdfPCell(new Phrase(string.Empty, font));
                    cell.BorderWidth = 0;
                    // n − 1 plus the closing totals cell always makes exactly one full row.
                    cell.Colspan = GetColumnCount() - 1;
                    invoiceLinesTable.AddCell(cell);

                    var invoiceTotalsTotalAmountCurrency2 = GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsTotalAmountDiscontoCurrency2, invoiceLine);
                    var value = string.Format("({0} {1})",invoiceTotalsTotalAmountCurrency2, currencyValue);
                    cell = new PdfPCell(new Phrase(value, font));
                    FormatTotalsCell(cell);
                    invoiceLinesTable.AddCell(cell);
                    
                   
                }
                

                if (m_DisplayReductionColumn)
                {
                    invoiceLinesTable.AddCell(new Phrase(string.Empty));
                }

                // The cash-payable row repeats the same 6-column label pattern, with its amount in
                // the totals column.
                phrase = new Phrase(TranslateString("Te betalen bij contante betaling"), font);
                cell = new PdfPCell(phrase);
                cell.BorderWidth = 0;
                cell.Colspan = 6;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                invoiceLinesTable.AddCell(cell);
                cell = new PdfPCell(new Phrase(GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsIfPaymentInCash, invoiceLine), font));
                FormatTotalsCell(cell);
                invoiceLinesTable.AddCell(cell);
                if (invoiceLineCurrency2)
                {
                    cell = new PdfPCell(new Phrase(string.Empty, font));
                    cell.BorderWidth = 0;
                    cell.Colspan = GetColumnCount() - 1;
                    invoiceLinesTable.AddCell(cell);

                    var invoiceTotalsTotalAmountCurrency2 = GetLineDataItemValue(InvoiceLineDataItemType.InvoiceTotalsIfPaymentInCashCurrency2, invoiceLine);
                    var value = string.Format("({0} {1})",invoiceTotalsTotalAmountCurrency2, currencyValue);
                    cell = new PdfPCell(new Phrase(value, font));
                    FormatTotalsCell(cell);
                    invoiceLinesTable.AddCell(cell);
                }
               
            }
        }

        /// <summary>
        /// Prints the transaction date in bold over the full width, with two blank rows above it
        /// and one below.
        /// </summary>
        private void AddTransactionDateInvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            // Two spacer rows set the date apart from the block before it.
            InsertEmptyLine(invoiceLinesTable);
            InsertEmptyLine(invoiceLinesTable);
            
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);
            // SetStyle is applied to a separate Font instance, so the other lines' plain 10-point
            // fonts are unaffected.
            font.SetStyle("bold");
            PdfPCell cell = new PdfPCell(new Phrase(GetLineDataItemValue(InvoiceLineDataItemType.TransactionDate, invoiceLine), font));
            // The date spans everything except the totals column, which still gets its bordered
            // empty cell.
            cell.Colspan = GetColumnCount() - 1;
            cell.BorderWidth = 0;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);
            InsertEmptyLine(invoiceLinesTable);
        }

        /// <summary>
        /// Prints "Origineel factuurnummer: " in bold followed by the referenced number, and then a
        /// spacer row. When the value is missing or empty, no rows are added, so the following
        /// WriteLines call has no new rows to draw.
        /// </summary>
        private void AddReferenceInvoiceNumberLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);

            // The bold label and the plain number are combined as two chunks of one paragraph so
            // they share a single cell with different fonts.
            if (!string.IsNullOrEmpty(GetLineDataItemValue(InvoiceLineDataItemType.ReferenceInvoiceNumber, invoiceLine)))
            {
                Font boldFont = new Font(m_InvoiceGenerationSettings.Font, 10F);
                boldFont.SetStyle("bold");
                Chunk chunk1 = new Chunk(TranslateString("Origineel factuurnummer") + ": ", boldFont);
                Chunk chunk2 = new Chunk(GetLineDataItemValue(InvoiceLineDataItemType.ReferenceInvoiceNumber, invoiceLine), font);
                Paragraph p = new Paragraph();
                p.Add(chunk1);
                p.Add(chunk2);
                PdfPCell cell = new PdfPCell();
                cell.AddElement(p);
                cell.BorderWidth = 0;
                cell.Colspan = GetColumnCount() - 1;
                invoiceLinesTable.AddCell(cell);
                cell = new PdfPCell(new Phrase(string.Empty, font));
                FormatTotalsCell(cell);
                invoiceLinesTable.AddCell(cell);
                // The spacer keeps the reference apart from the next line.
                InsertEmptyLine(invoiceLinesTable);
            }
        }

        /// <summary>
        /// A note line is either a bold title row or a content row. A title row takes precedence,
        /// and the rest of that line's items are then ignored.
        /// </summary>
        private void AddMentioningsInvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            // When a title is present, it fills n − 1 columns and the method returns before the
            // country and text cells are built.
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);
            
            //title line
            if (!string.IsNullOrEmpty(GetLineDataItemValue(InvoiceLineDataItemType.MentioningTitle, invoiceLine)))
            {
                Font boldFont = new Font(m_InvoiceGenerationSettings.Font, 10F);
                boldFont.SetStyle("bold");
                PdfPCell cell = new PdfPCell(new Phrase(GetLineDataItemValue(InvoiceLineDataItemType.MentioningTitle, invoiceLine), boldFont));
                cell.BorderWidth = 0;
                cell.Colspan = GetColumnCount() - 1;
                invoiceLinesTable.AddCell(cell);
                PdfPCell cell2 = new PdfPCell(new Phrase(string.Empty, font));
                FormatTotalsCell(cell2);
                invoiceLinesTable.AddCell(cell2);
                return;
            }


            // The content row puts the country in the first two columns and the text in the next n
            // − 3, followed by the totals cell.
            PdfPCell cell1 = new PdfPCell(new Phrase(GetLineDataItemValue(InvoiceLineDataItemType.MentioningCountry, invoiceLine), font));
            cell1.BorderWidth = 0;
            cell1.Colspan = 2;
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            invoiceLinesTable.AddCell(cell1);

            //remark cell
            string value = string.Empty;

            // When a per-line reference text exists, it prefixes the note, separated by a colon
            // and spaces; otherwise only the note text is shown.
            if (!string.IsNullOrEmpty(GetLineDataItemValue(InvoiceLineDataItemType.MentioningInvoiceLineText, invoiceLine)))
            {
                value = GetLineDataItemValue(InvoiceLineDataItemType.MentioningInvoiceLineText, invoiceLine) + ":     ";
            }

            value += GetLineDataItemValue(InvoiceLineDataItemType.MentioningText, invoiceLine);

            cell1 = new PdfPCell(new Phrase(value, font));
            cell1.Colspan = GetColumnCount() - 3;
            cell1.BorderWidth = 0;
            invoiceLinesTable.AddCell(cell1);

            var cell2 = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell2);
            invoiceLinesTable.AddCell(cell2);

            
        }

        /// <summary>
        /// Works like AddMentioningsInvoiceLineData but without a country cell: the text spans n −
        /// 1 columns, and only the first such line gets a leading spacer.
        /// </summary>
        private void AddAdditionalMentioningsInvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            // The flag is cleared at the end of every call, so the spacer appears once per
            // OutputData run, before the first additional note.
            if (isFirstAdditionalMentioning)
            {
                InsertEmptyLine(invoiceLinesTable);
            }
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);

            // A non-empty title produces a bold title row; otherwise a content row is built from
            // the optional reference text and the note text.
            if (!string.IsNullOrEmpty(GetLineDataItemValue(InvoiceLineDataItemType.AdditionalMentioningTitle, invoiceLine)))
            {
                Font boldFont = new Font(m_InvoiceGenerationSettings.Font, 10F);
                boldFont.SetStyle("bold");
                PdfPCell cell = new PdfPCell(new Phrase(GetLineDataItemValue(InvoiceLineDataItemType.AdditionalMentioningTitle, invoiceLine), boldFont));
                cell.BorderWidth = 0;
                cell.Colspan = GetColumnCount() - 1;
                invoiceLinesTable.AddCell(cell);
                PdfPCell cell2 = new PdfPCell(new Phrase(string.Empty, font));
                FormatTotalsCell(cell2);
                invoiceLinesTable.AddCell(cell2);
            }
            else
            {
            //remark cell
            string value = string.Empty;

            // The same "reference:     text" composition as the regular note lines, with an empty
            // reference leaving only the text.
            if (!string.IsNullOrEmpty(GetLineDataItemValue(InvoiceLineDataItemType.AdditionalMentioningInvoiceLineText, invoiceLine)))
            {
                value = GetLineDataItemValue(InvoiceLineDataItemType.AdditionalMentioningInvoiceLineText, invoiceLine) + ":     ";
            }

            value += GetLineDataItemValue(InvoiceLineDataItemType.AdditionalMentioningText, invoiceLine);

            PdfPCell cell1 = new PdfPCell(new Phrase(value, font));
            cell1.BorderWidth = 0;
            cell1.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell1);

            var cell2 = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell2);
            invoiceLinesTable.AddCell(cell2);
            }
            // Cleared whichever branch ran, so a title line also counts as the first additional
            // note.
            isFirstAdditionalMentioning = false;
        }

        /// <summary>
        /// Prints one free-text note across the width. The first such line gets a spacer row before
        /// it, and an empty text is rendered as a blank row.
        /// </summary>
        private void AddUserMentioningsInvoiceLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            // This guard only switches once, so later user notes follow directly after one
            // another.
            if (!isFirstUserMentioningAdded)
            {
                InsertEmptyLine(invoiceLinesTable);
                isFirstUserMentioningAdded = true;
            }

            var userMentioningText = GetLineDataItemValue(InvoiceLineDataItemType.UserMentioningText, invoiceLine);

            // An empty or missing text still takes up one blank row, which lets callers insert
            // deliberate vertical gaps.
            if (string.IsNullOrEmpty(userMentioningText ))
            {
                InsertEmptyLine(invoiceLinesTable);
                return;
            }
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);


            PdfPCell cell1 = new PdfPCell(new Phrase(userMentioningText, font));
            cell1.BorderWidth = 0;
            cell1.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell1);

            var cell2 = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell2);
            invoiceLinesTable.AddCell(cell2);
        }

        /// <summary>
        /// Prints vehicle details as one "Label: value" row each, after a spacer. Seven rows are
        /// always added, and a registration plate row is added only when that item exists.
        /// </summary>
        private void AddCarPropertiesLineData(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            // Missing items print the label with an empty value, because GetLineDataItemValue
            // returns an empty string for them.
            InsertEmptyLine(invoiceLinesTable);

            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);
            var value = String.Format("{0}: {1}",TranslateString("Merk"), GetLineDataItemValue(InvoiceLineDataItemType.CarPropertiesBrand, invoiceLine));
            PdfPCell cell = new PdfPCell(new Phrase(value, font));
            cell.BorderWidth = 0;
            cell.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            value = String.Format("{0}: {1}", TranslateString("Model"), GetLineDataItemValue(InvoiceLineDataItemType.CarPropertiesType, invoiceLine));
            cell = new PdfPCell(new Phrase(value, font));
            cell.BorderWidth = 0;
            cell.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            value = String.Format("{0}: {1}", TranslateString("Cilinderinhoud"), GetLineDataItemValue(InvoiceLineDataItemType.CarPropertiesCylinderContent, invoiceLine));
            cell = new PdfPCell(new Phrase(value, font));
            cell.BorderWidth = 0;
            cell.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            value = String.Format("{0}: {1}", TranslateString("Motorsterkte"), GetLineDataItemValue(InvoiceLineDataItemType.CarPropertiesEnginePower, invoiceLine));
            cell = new PdfPCell(new Phrase(value, font));
            cell.BorderWidth = 0;
            cell.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            value = String.Format("{0}: {1}", TranslateString("Carrosseriemodel"), GetLineDataItemValue(InvoiceLineDataItemType.CarPropertiesBodyworkNumber, invoiceLine));
            cell = new PdfPCell(new Phrase(value, font));
            cell.BorderWidth = 0;
            cell.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            value = String.Format("{0}: {1}", TranslateString("Chassisnummer"), GetLineDataItemValue(InvoiceLineDataItemType.CarPropertiesChassisNumber, invoiceLine));
            cell = new PdfPCell(new Phrase(value, font));
            cell.BorderWidth = 0;
            cell.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            value = String.Format("{0}: {1}", TranslateString("Jaartal inschrijving"), GetLineDataItemValue(InvoiceLineDataItemType.CarPropertiesRegistrationYear, invoiceLine));
            cell = new PdfPCell(new Phrase(value, font));
            cell.BorderWidth = 0;
            cell.Colspan = GetColumnCount() - 1;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);

            // This check tests for the item's presence, so a present but empty plate value still
            // prints the label.
            if (IsLineDataItemSubmitted(InvoiceLineDataItemType.CarPropertiesRegistrationPlate, invoiceLine))
            {
                value = String.Format("{0}: {1}", TranslateString("Nummerplaat"), GetLineDataItemValue(InvoiceLineDataItemType.CarPropertiesRegistrationPlate, invoiceLine));
                cell = new PdfPCell(new Phrase(value, font));
                cell.BorderWidth = 0;
                cell.Colspan = GetColumnCount() - 1;
                invoiceLinesTable.AddCell(cell);
                cell = new PdfPCell(new Phrase(string.Empty, font));
                FormatTotalsCell(cell);
                invoiceLinesTable.AddCell(cell);
            }
        }

        /// <summary>
        /// Draws a boxed stamp as a nested 4-column table after two spacer rows. The stamp occupies
        /// the first four invoice columns, and blank cells fill the rest of the row.
        /// </summary>
        private void AddBEExportStamp(PdfPTable invoiceLinesTable, InvoiceLineData invoiceLine)
        {
            InsertEmptyLine(invoiceLinesTable);
            InsertEmptyLine(invoiceLinesTable);
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);

            // The inner table has three rows: "BE" (1) with the place (3), the number (2) with the
            // date (2), and the company name (3) with the licence number (1). Each row's spans add
            // up to 4.
            PdfPTable stampTable = new PdfPTable(4);
            // These are relative widths summing to 100 within the four columns the stamp occupies.
            int[] widthTable = {15, 35, 25, 25};
            stampTable.SetWidths(widthTable);

            PdfPCell cell = CreateBEExportStampCell(1, "BE", font);
            stampTable.AddCell(cell);

            cell = CreateBEExportStampCell(3, GetLineDataItemValue(InvoiceLineDataItemType.BEExportStampPlace, invoiceLine), font);
            stampTable.AddCell(cell);

            cell = CreateBEExportStampCell(2, GetLineDataItemValue(InvoiceLineDataItemType.BEExportStampNumber, invoiceLine), font);
            stampTable.AddCell(cell);

            cell = CreateBEExportStampCell(2, GetLineDataItemValue(InvoiceLineDataItemType.BEExportStampDate, invoiceLine), font);
            stampTable.AddCell(cell);

            cell = CreateBEExportStampCell(3, GetLineDataItemValue(InvoiceLineDataItemType.BEExportStampCompanyName, invoiceLine), font);
            stampTable.AddCell(cell);

            cell = CreateBEExportStampCell(1, GetLineDataItemValue(InvoiceLineDataItemType.BEExportStampLicenceNumber, invoiceLine), font);
            stampTable.AddCell(cell);

            // The outer row is the stamp over 4 columns, a blank over n − 5 and the totals cell: 4
            // + 2 + 1 = 7, or 4 + 3 + 1 = 8.
            var columnSpan = 4;
            var mainCell = new PdfPCell(stampTable);
            mainCell.BorderWidth = 0;
            mainCell.Colspan = columnSpan;
            invoiceLinesTable.AddCell(mainCell);

            mainCell = new PdfPCell(new Phrase(string.Empty, font));
            mainCell.BorderWidth = 0;
            mainCell.Colspan = GetColumnCount() - columnSpan - 1;
            invoiceLinesTable.AddCell(mainCell);

            mainCell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(mainCell);
            invoiceLinesTable.AddCell(mainCell);

        }

        /// <summary>
        /// Stamp cells keep PdfPCell's own default border, unlike the invoice cells, so every field
        /// appears boxed; the content is centred both ways with 5 points of padding.
        /// </summary>
        private PdfPCell CreateBEExportStampCell(int colspan, string cellValue, Font font)
        {
            return new PdfPCell(new Phrase(cellValue, font))
                {
                    Colspan = colspan,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Padding = 5
                };
        }



        
        /// <summary>
        /// Adds one blank full-width row. It is used as a spacer by many line types and by
        /// FillPageWithEmptyRows.
        /// </summary>
        private void InsertEmptyLine(PdfPTable invoiceLinesTable)
        {
            Font font = new Font(m_InvoiceGenerationSettings.Font, 10F);
            font.Color = BaseColor.WHITE;
            // A white "W" gives the row the height of a line of 10-point text while printing
            // nothing visible on a white page; an empty phrase would produce a lower row.
            PdfPCell cell = new PdfPCell(new Phrase("W", font));
            // The blank spans n − 1 columns, and the closing totals cell keeps the vertical line
            // continuous through the spacer.
            cell.Colspan = GetColumnCount() - 1;
            cell.BorderWidth = 0;
            invoiceLinesTable.AddCell(cell);
            cell = new PdfPCell(new Phrase(string.Empty, font));
            FormatTotalsCell(cell);
            invoiceLinesTable.AddCell(cell);
        }

        /// <summary>
        /// Returns 8 or 7 depending on the reduction flag; it is only meaningful after
        /// CalculateIsReductionColumnVisible has run.
        /// </summary>
        private int GetColumnCount()
        {
            if (m_DisplayReductionColumn)
                return 8;
            else
                return 7;
        }

        /// <summary>
        /// Returns the formatted value of the first item of the given type, or an empty string when
        /// the line has none. If the type appears more than once, only the first item counts.
        /// </summary>
        private string GetLineDataItemValue(InvoiceLineDataItemType dataItemType, InvoiceLineData invoiceLine)
        {
            foreach (InvoiceLineDataItem invoiceLineItem in invoiceLine.Items)
            {
                if (invoiceLineItem.DataItemType == dataItemType)
                {
                    return invoiceLineItem.FormattedValue;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Tests for the presence of an item type regardless of its value, which is how optional
        /// blocks such as cash discount, second currency and registration plate are switched on.
        /// </summary>
        private bool IsLineDataItemSubmitted(InvoiceLineDataItemType dataItemType, InvoiceLineData invoiceLine)
        {
            foreach (InvoiceLineDataItem invoiceLineItem in invoiceLine.Items)
            {
                if (invoiceLineItem.DataItemType == dataItemType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the Dutch key text in the invoice translation file for the configured invoice
        /// language; keys must match exactly, including the leading or trailing spaces some callers
        /// pass.
        /// </summary>
        private string TranslateString(string translateThis)
        {
            return m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText(translateThis, m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
        }
    }
}
