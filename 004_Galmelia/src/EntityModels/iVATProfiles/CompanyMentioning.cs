/*
 * A piece of text belonging to a company: a short description plus the full mentioning text, with
 * CompanyID linking to the Company.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    public class CompanyMentioning
    {
        public int CompanyMentioningID { get; set; }
        public int CompanyID { get; set; }
        public string ShortDescription { get; set; }
        public string MentioningText { get; set; }
        public virtual Company Company { get; set; }
    }
}
