/*
 * Entity for one VAT number control run: the user, the time and a file name. Its per-number
 * results are held in VATNumberControlHistoryDetails.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    using System;
    using System.Collections.Generic;
    
    public class VATNumberControlHistory
    {
        public VATNumberControlHistory()
        {
            // The detail collection starts empty so result rows can be added before saving.
            this.VATNumberControlHistoryDetails = new HashSet<VATNumberControlHistoryDetail>();
        }
    
        public int VATNumberControlHistoryID { get; set; }
        public int UserID { get; set; }
        public System.DateTime ControlTime { get; set; }
        public string FileName { get; set; }
    
        public virtual ICollection<VATNumberControlHistoryDetail> VATNumberControlHistoryDetails { get; set; }
    }
}
