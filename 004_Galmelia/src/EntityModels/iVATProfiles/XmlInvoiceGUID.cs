/*
 * Entity tying an invoice, by InvoiceID and its Invoice navigation property, to an xml invoice id
 * and GUID.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    using System;
    
    public class XmlInvoiceGUID
    {
        public int InvoiceID { get; set; }
        public int xmlInvoiceId { get; set; }
        public System.Guid xmlInvoiceGUID1 { get; set; }
    
        public virtual Invoice Invoice { get; set; }
    }
}
