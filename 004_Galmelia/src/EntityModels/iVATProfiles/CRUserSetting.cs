/*
 * Stores per-user paging counts for the VAT return history and box details lists, keyed by UserID.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    public class CRUserSetting
    {
        public int UserID { get; set; }
        public int PagingCountVATReturnHistory { get; set; }
        public int BoxDetailsPagingCount { get; set; }
        public virtual User User { get; set; }
    }
}
