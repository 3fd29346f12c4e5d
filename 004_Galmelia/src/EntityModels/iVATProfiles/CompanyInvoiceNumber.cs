/*
 * Stores an invoice number for a combination of company, person and invoice type. CompanyID links
 * it to the Company.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    public class CompanyInvoiceNumber
    {
        public int CompanyID { get; set; }
        public int PersonID { get; set; }
        public int InvoiceType { get; set; }
        public string InvoiceNumber { get; set; }
        public virtual Company Company { get; set; }
    }
}
