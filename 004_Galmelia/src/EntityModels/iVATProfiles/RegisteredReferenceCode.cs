/*
 * Entity pairing a reference code with an optional company; a null CompanyID leaves Company unset.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    using System;
    
    public class RegisteredReferenceCode
    {
        public string ReferenceCode { get; set; }
        public Nullable<int> CompanyID { get; set; }
    
        public virtual Company Company { get; set; }
    }
}
