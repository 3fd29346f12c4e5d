/*
 * Entity for one checked VAT number within a control run, with the name, address fields and
 * nullable ControlStatus for it. VATNumberControlHistoryID links it back to its run.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    using System;
    
    public class VATNumberControlHistoryDetail
    {
        public int VATNumberControlHistoryDetailID { get; set; }
        public int VATNumberControlHistoryID { get; set; }
        public string VATNumber { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public Nullable<short> ControlStatus { get; set; }
    
        public virtual VATNumberControlHistory VATNumberControlHistory { get; set; }
        /// <summary>
        /// These two properties are navigation properties of the detail's own type, so a detail can
        /// refer to other details.
        /// </summary>
        public virtual VATNumberControlHistoryDetail VATNumberControlHistoryDetail1 { get; set; }
        public virtual VATNumberControlHistoryDetail VATNumberControlHistoryDetail2 { get; set; }
    }
}
