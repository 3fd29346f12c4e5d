using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using Galmelia.EntityModels.iVATProfiles;
using SqlServer;
using Xunit;

namespace Galmelia.Tests.EntityModels
{
    /// <summary>
    /// The SQL Server stand-in on a free loopback port with the profiles schema, and the
    /// "iVATProfilesEntities" connection string a caller's config file holds for it.
    /// </summary>
    public class ProfilesDatabase : IDisposable
    {
        private readonly string m_DatabaseFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly TdsServer m_Server;

        public ProfilesDatabase()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "iVAT.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            m_Server = new TdsServer(m_DatabaseFile, 0);
            m_Server.RunScript(Path.Combine(root, "004_Galmelia/src/EntityModels/iVATProfiles/iVATProfiles.sql"));
            m_Server.Start();
            ConnectionStrings.Add(new ConnectionStringSettings("iVATProfilesEntities",
                "metadata=res://*/iVATProfiles.csdl|res://*/iVATProfiles.ssdl|res://*/iVATProfiles.msl;provider=System.Data.SqlClient;" +
                "provider connection string=\"Data Source=127.0.0.1," + m_Server.Port + ";Initial Catalog=iVATProfiles;User ID=ivat;Password=ivat\"",
                "System.Data.EntityClient"));
        }

        /// <summary>
        /// The port is known only at run time, so Entity Framework's DbContextInfo makes the
        /// contexts with these connection strings in place of the test assembly's config file.
        /// </summary>
        public readonly ConnectionStringSettingsCollection ConnectionStrings = new ConnectionStringSettingsCollection();

        public iVATProfilesEntities Open()
        {
            return (iVATProfilesEntities)new DbContextInfo(typeof(iVATProfilesEntities), ConnectionStrings).CreateInstance();
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            m_Server.Dispose();
            File.Delete(m_DatabaseFile);
        }
    }

    public class iVATProfilesEntitiesTests : IClassFixture<ProfilesDatabase>
    {
        private readonly ProfilesDatabase m_Database;

        public iVATProfilesEntitiesTests(ProfilesDatabase database)
        {
            m_Database = database;
        }

        [Fact]
        public void CompanyWithUserAndProfileIsReadBackThroughNavigation()
        {
            using (iVATProfilesEntities db = m_Database.Open())
            {
                Company company = new Company { CompanyName = "Acme" };
                Profile profile = new Profile { ProfileName = "Default" };
                company.Profiles.Add(profile);
                company.Users.Add(new User { Login = "jo", Profile = profile });
                db.Companies.Add(company);
                db.SaveChanges();
            }
            using (iVATProfilesEntities db = m_Database.Open())
            {
                User user = db.Users.Single(u => u.Login == "jo");
                Assert.Equal("Acme", user.Company.CompanyName);
                Assert.Equal("Default", user.Profile.ProfileName);
                Assert.Same(user.Profile, user.Company.Profiles.Single());
            }
        }

        [Fact]
        public void CompanyWithoutNameIsRefused()
        {
            using (iVATProfilesEntities db = m_Database.Open())
            {
                db.Companies.Add(new Company());
                DbEntityValidationException e = Assert.Throws<DbEntityValidationException>(() => db.SaveChanges());
                Assert.Equal("CompanyName", e.EntityValidationErrors.Single().ValidationErrors.Single().PropertyName);
            }
        }
    }
}
