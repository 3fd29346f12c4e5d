/*
 * An expert invoice with an optional date and profile, plus its invoice and history stored as XML.
 * It holds a set of detail rows, each of which points back to it.
 */
using System;
using System.Collections.Generic;

namespace Galmelia.EntityModels.iVATProfiles
{
    public class ExpertInvoice
    {
        /// <summary>
        /// Starts the detail set empty, so details can be added without a null check.
        /// </summary>
        public ExpertInvoice()
        {
            this.ExpertInvoicesDetails = new HashSet<ExpertInvoicesDetail>();
        }

        public int ExpertInvoiceID { get; set; }
        public Nullable<System.DateTime> InvoiceDate { get; set; }
        public string InvoiceXML { get; set; }
        public string HistoryXML { get; set; }
        public string Description { get; set; }
        public Nullable<int> ProfileID { get; set; }
        public virtual Profile Profile { get; set; }
        public virtual ICollection<ExpertInvoicesDetail> ExpertInvoicesDetails { get; set; }
    }
}
