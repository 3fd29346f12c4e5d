/*
 * Entity for a named role, linked many-to-many with users through Role.Users and User.Roles.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    using System.Collections.Generic;
    
    public class Role
    {
        public Role()
        {
            // Users starts empty so users can be attached before the role is saved.
            this.Users = new HashSet<User>();
        }
    
        public int RoleID { get; set; }
        public string RoleName { get; set; }
    
        public virtual ICollection<User> Users { get; set; }
    }
}
