/*
 * Records one allowed IP address for a company, which it references through CompanyID.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    public class AllowedIPAddress
    {
        public int CompanyID { get; set; }
        public string IPAddress { get; set; }
        public virtual Company Company { get; set; }
    }
}
