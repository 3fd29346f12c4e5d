// A caller of the iVAT profiles Entity Framework context (job L10). With the database at the
// address of App.config's "iVATProfilesEntities" connection string, it saves a company with a user
// and a profile, reads them back through the navigation properties in a new context, then tries to
// save a company without its required name.
using System;
using System.Data.Entity.Validation;
using System.Linq;
using Galmelia.EntityModels.iVATProfiles;

namespace ProfilesExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // A new login each run, so the example can run again on the same database.
            string login = "user" + DateTime.Now.Ticks;
            using (iVATProfilesEntities db = new iVATProfilesEntities())
            {
                Company company = new Company { CompanyName = "Example company" };
                Profile profile = new Profile { ProfileName = "Default" };
                company.Profiles.Add(profile);
                company.Users.Add(new User { Login = login, Profile = profile });
                db.Companies.Add(company);
                db.SaveChanges();
                Console.WriteLine("saved: company " + company.CompanyID + ", profile " + profile.ProfileID + ", user " + login);
            }
            using (iVATProfilesEntities db = new iVATProfilesEntities())
            {
                User user = db.Users.Single(u => u.Login == login);
                Console.WriteLine("read back: user " + user.Login + " of " + user.Company.CompanyName + " with profile " +
                    user.Profile.ProfileName + "; the company has " + user.Company.Profiles.Count + " profile(s), " +
                    user.Company.Users.Count + " user(s)");
            }
            using (iVATProfilesEntities db = new iVATProfilesEntities())
            {
                db.Companies.Add(new Company());
                try
                {
                    db.SaveChanges();
                }
                catch (DbEntityValidationException e)
                {
                    Console.WriteLine("company without a name: " + e.GetType().Name + ": " +
                        e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage);
                }
            }
        }
    }
}
