/*
 * One line of an invoice, holding its taxable basis and custom data, linked to the Invoice through
 * InvoiceID.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    public class InvoiceLine
    {
        public int InvoiceLineID { get; set; }
        public int InvoiceID { get; set; }
        public string CustomInvoiceLineData { get; set; }
        public double TaxableBasis { get; set; }
        public virtual Invoice Invoice { get; set; }
    }
}
