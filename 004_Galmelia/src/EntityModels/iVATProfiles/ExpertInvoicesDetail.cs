/*
 * One box value of an expert invoice for a given country and currency. ExpertInvoiceID, which may
 * be empty, links it to its ExpertInvoice.
 */
using System;

namespace Galmelia.EntityModels.iVATProfiles
{
    public class ExpertInvoicesDetail
    {
        public int ExpertInvoicesDetailsID { get; set; }
        public Nullable<int> ExpertInvoiceID { get; set; }
        public string Country { get; set; }
        public string Box_Name { get; set; }
        public Nullable<double> Box_Value { get; set; }
        public Nullable<double> Box_Type { get; set; }
        public string Currency { get; set; }
        public virtual ExpertInvoice ExpertInvoice { get; set; }
    }
}
