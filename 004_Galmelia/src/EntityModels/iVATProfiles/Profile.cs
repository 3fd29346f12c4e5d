/*
 * Entity Framework entity for one profile row of the iVATProfiles model, exposed by the Profiles
 * set of iVATProfilesEntities. It holds plain column values plus virtual navigation properties to
 * its Company, ExpertInvoices and Users.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    using System;
    using System.Collections.Generic;
    
    public class Profile
    {
        public Profile()
        {
            // Both collections start as empty HashSets, so code can add invoices or users to a
            // new, unsaved Profile without a null check.
            this.ExpertInvoices = new HashSet<ExpertInvoice>();
            this.Users = new HashSet<User>();
        }
    
        public int ProfileID { get; set; }
        public int CompanyID { get; set; }
        public string ProfileName { get; set; }
        public int PersonsProjectID { get; set; }
        public int ItemsProjectID { get; set; }
        public string Default_Currency { get; set; }
        public int Store_Situation { get; set; }
        public int NationalMentionings { get; set; }
        /// <summary>
        /// Entity_ID and OriginalExpertProfileID are nullable and may hold no value, unlike the int
        /// columns above.
        /// </summary>
        public Nullable<int> Entity_ID { get; set; }
        public bool ShowEngineVATCode { get; set; }
        public string LastInvoiceNumber { get; set; }
        public string SignWithCertificate { get; set; }
        public bool ShowTutorial { get; set; }
        public Nullable<int> OriginalExpertProfileID { get; set; }
        public bool SaveToInbox { get; set; }
        public string RequesterVATNumberVIES { get; set; }
    
        public virtual Company Company { get; set; }
        public virtual ICollection<ExpertInvoice> ExpertInvoices { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }
}
