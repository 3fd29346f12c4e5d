/*
 * Entity for one user account, exposed by the Users set of iVATProfilesEntities. It holds login
 * data, personal and culture settings, a current profile id and demo-account fields. It also holds
 * virtual navigation properties to Company, CRUserSetting, Profile and the Roles collection.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    using System;
    using System.Collections.Generic;
    
    public class User
    {
        public User()
        {
            // Roles starts as an empty HashSet so roles can be added to a new user before it is
            // saved.
            this.Roles = new HashSet<Role>();
        }
    
        public int UserID { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public int CompanyID { get; set; }
        public string Culture { get; set; }
        public string NumberGroupSeparator { get; set; }
        /// <summary>
        /// The nullable date, int, bool and Guid properties here map columns that may hold no
        /// value; read HasValue before Value, since Value on an empty one throws
        /// InvalidOperationException.
        /// </summary>
        public Nullable<System.DateTime> DatePasswordGranted { get; set; }
        public Nullable<System.DateTime> PasswordExpiryDate { get; set; }
        public string FixedUserMentioning { get; set; }
        public Nullable<int> ItemNotesVisible { get; set; }
        public Nullable<int> DataManagementRights { get; set; }
        public int CurrentProfileID { get; set; }
        public Nullable<int> OriginalExpertUserID { get; set; }
        public Nullable<int> OriginalInvoiceUserID { get; set; }
        public Nullable<bool> EmailConfirmed { get; set; }
        public Nullable<System.DateTime> DemoAccountActivationDate { get; set; }
        public Nullable<int> DemoAccountDaysAllowed { get; set; }
        public Nullable<System.Guid> DemoAccountActivationCode { get; set; }
        public string Salt { get; set; }
    
        public virtual Company Company { get; set; }
        public virtual CRUserSetting CRUserSetting { get; set; }
        public virtual Profile Profile { get; set; }
        public virtual ICollection<Role> Roles { get; set; }
    }
}
