/*
 * Entity Framework DbContext for the iVATProfiles database. Each DbSet property exposes one entity
 * type's table for querying, adding and saving. The model comes from the configured connection,
 * not from these classes.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public class iVATProfilesEntities : DbContext
    {
        /// <summary>
        /// The "name=" form makes Entity Framework look up the connection string named
        /// iVATProfilesEntities in the application configuration; if no such entry exists, creating
        /// the context fails instead of falling back to a database by convention.
        /// </summary>
        public iVATProfilesEntities()
            : base("name=iVATProfilesEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building the model by Code First
            // conventions. The model must instead come from the metadata named in the connection
            // string, so a plain connection string makes the context fail on first use.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<AllowedIPAddress> AllowedIPAddresses { get; set; }
        public virtual DbSet<Company> Companies { get; set; }
        public virtual DbSet<CompanyInvoiceNumber> CompanyInvoiceNumbers { get; set; }
        public virtual DbSet<CompanyMentioning> CompanyMentionings { get; set; }
        public virtual DbSet<CRUserSetting> CRUserSettings { get; set; }
        public virtual DbSet<ExpertInvoice> ExpertInvoices { get; set; }
        public virtual DbSet<ExpertInvoicesDetail> ExpertInvoicesDetails { get; set; }
        public virtual DbSet<InvoiceLine> InvoiceLines { get; set; }
        public virtual DbSet<Invoice> Invoices { get; set; }
        public virtual DbSet<Profile> Profiles { get; set; }
        public virtual DbSet<RegisteredReferenceCode> RegisteredReferenceCodes { get; set; }
        public virtual DbSet<Role> Roles { get; set; }
        public virtual DbSet<VATNumberControlHistory> VATNumberControlHistories { get; set; }
        public virtual DbSet<VATNumberControlHistoryDetail> VATNumberControlHistoryDetails { get; set; }
        public virtual DbSet<XmlInvoiceGUID> XmlInvoiceGUIDS { get; set; }
        public virtual DbSet<DatabaseState> DatabaseStates { get; set; }
        public virtual DbSet<User> Users { get; set; }
    }
}
